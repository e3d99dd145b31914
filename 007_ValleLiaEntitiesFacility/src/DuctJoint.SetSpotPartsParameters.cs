/*
 * Builds the three connection ends of a three-way duct joint from a settings source and stores the
 * joint's shape parameters, in four layouts. Each method reads three cross-section sizes, a width
 * and a height for each end. When the joint has no chained items yet, the method derives each
 * end's point and direction from PartsAlignmentInfo and from the per-end offsets and angles, then
 * passes the three ChainedItem objects to SetChainedItem. When chained items already exist, the
 * geometry is left alone; if isSetSize is true, only the six sizes are written back through
 * SetParameter. Every method then writes its remaining shape parameters, falling back to defaults
 * derived from the section sizes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Forms;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
  /// <summary>
  /// 	ダクト継手パーツ
  /// </summary>
  public partial class DuctJoint : DuctParts, IMeasure, IModifyOnAxis, IDordeNoExport, ISmokeExhaustDiffuser, IIFCExportInsulationThickness
  {
    #region パーツ系プロパティ

    /// <summary>
    /// ３方
    /// </summary>
    /// <param name="params"></param>
    /// <param name="isSetSize"></param>
    void SetSpotPartsParametersBranch3(SettingsProvider @params, bool isSetSize)
    {
      // Sizes fall back to 400 wide by 300 high. End 1 sits at the alignment point, end 2 runs
      // straight on the opposite direction, and end 3 is turned by "角度3".
      double h1 = @params.GetDouble("Duct_H1", 300.0);
      double w1 = @params.GetDouble("Duct_W1", 400.0);
      double h2 = @params.GetDouble("Duct_H2", 300.0);		// 断面;top、底は揃う
      double w2 = @params.GetDouble("Duct_W2", 400.0);
      double h3 = @params.GetDouble("Duct_H3", 300.0);
      double w3 = @params.GetDouble("Duct_W3", 400.0);
      var alignment = PartsAlignmentInfo;

      // Ends are generated only for a joint with no chain yet. An existing chain keeps its
      // geometry and at most receives the sizes.
      if (ChainedItems.Count == 0)
      {
        var angle = @params.GetDouble("角度", 90.0);
        var angle3 = @params.GetDouble("角度3", 90.0);
        // vec2 is the alignment direction turned by "角度" about the alignment's Y vector. It serves
        // only to decide, below, on which side of Normal the side offsets are measured.
        var mat = Matrix.RotationV(PartsAlignmentInfo.YVector, angle);
        var vec2 = PartsAlignmentInfo.Vector * mat;
        var rot = Matrix.RotationV(this.Normal, angle3);

        var align = @params.GetString("揃え(断面)2", "下端");
        double zDiff = @params.GetDouble("Z2(ずれ)", 0);		// Z1との差分

        // Converts the vertical offset into a centre-to-centre shift. With "下端" the bottoms line
        // up, so h1 = 300, h2 = 200 and Z2 = 0 give zDiff = -50. With "天端" the tops line up and
        // Z2's sign is flipped, giving +50. Any other value uses Z2 as it is.
        if (align == "下端") zDiff = zDiff - (h1 - h2) * 0.5;
        else if (align == "天端") zDiff = (h1 - h2) * 0.5 + (zDiff * -1);

        Point p = new ValleLia.Math.Point(), p1 = new ValleLia.Math.Point();

        // PartsAlign＞Yベクトル(上下)を取得してずれを加算する
        p += PartsAlignmentInfo.YVector * zDiff;

        double yDiff = @params.GetDouble("Y2(ずれ)", 0);		// Y1との差分
        double yDiff3 = @params.GetDouble("Y3(ずれ)", 0);		// Y1との差分

        // The sign of vec2 along Normal picks the side. When it is positive, w1 = 400, w2 = 300
        // and Y2 = 0 give yDiff = -50, and Y3 enters with the opposite sign to Y2. Otherwise the
        // mirrored formulas apply.
        if (alignment.Normal.ComponentsOfVector(vec2) > 0)
        {
          yDiff = (yDiff * -1) - (w1 - w2) * 0.5;
          yDiff3 = ((w1 - w3) * 0.5) + yDiff3;
        }
        else
        {
          yDiff = ((w1 - w2) * 0.5) + yDiff;
          yDiff3 = (yDiff3 * -1) - (w1 - w3) * 0.5;
        }

        // PartsAlign＞PartsAlign＞Normalベクトル(左右)を取得してずれを加算する
        p += alignment.Normal * yDiff;
        // The third end is shifted only sideways; p1 gets no vertical part, unlike p.
        p1 += alignment.Normal * yDiff3;

        var list = new ValleLia.Entities.FacilityItems.ChainedItems();

        var ci1 = new ChainedItem();
        ci1.Size = new Size();
        // The connection type comes from PartsSystemData. ci2 and ci3 start from ci1 via Copy and
        // then override size, direction, number and point.
        ci1.Size.Category = PartsSystemData["接続口種類"];
        ci1.Size.Value1 = w1;
        ci1.Size.Value2 = h1;
        // ci1 faces against the alignment direction from the alignment point itself, opposite to
        // ci2. It is the reference that offsets p and p1 are measured from.
        ci1.Vector = -PartsAlignmentInfo.Vector;
        ci1.Normal = PartsAlignmentInfo.YVector;
        ci1.No = 1;
        ci1.Point = PartsAlignmentInfo.Point;
        ci1.ConnectEnd = true;

        var ci2 = new ChainedItem();
        ci2.Copy(ci1);
        ci2.Size.Value1 = w2;
        ci2.Size.Value2 = h2;
        ci2.Vector = PartsAlignmentInfo.Vector;
        ci2.No = 2;
        // Unlike the other layouts, the point is shifted with += after Copy instead of being set
        // from PartsAlignmentInfo.Point plus the offset.
        ci2.Point += p;
        ci2.ConnectEnd = true;

        var ci3 = new ValleLia.Entities.FacilityItems.ChainedItem();
        ci3.Copy(ci1);
        ci3.Size.Value1 = w3;
        ci3.Size.Value2 = h3;
        // The direction and up vector come from the entity's own Vector and YVector rotated about
        // its Normal, not from PartsAlignmentInfo.
        ci3.Vector = Vector * rot;
        ci3.Normal = YVector * rot;
        ci3.No = 3;
        ci3.Point += p1;
        ci3.ConnectEnd = true;

        list.Add(ci1);
        list.Add(ci2);
        list.Add(ci3);

        // The list is handed over in numbering order 1, 2, 3.
        SetChainedItem(list);

      }
      else if (isSetSize)
      {
        // With existing ends, only the sizes are stored. These are the values read above, so
        // missing keys store the 400 and 300 defaults.
        SetParameter("Duct_W1", w1.ToString());
        SetParameter("Duct_H1", h1.ToString());
        SetParameter("Duct_W2", w2.ToString());
        SetParameter("Duct_H2", h2.ToString());
        SetParameter("Duct_W3", w3.ToString());
        SetParameter("Duct_H3", h3.ToString());
      }



      // The inner radius is passed on only when positive, so a zero or missing value makes no
      // SetParameter call for it.
      if (0.0 < @params.GetDouble("CurveRadiusOfInside", 0.0)) SetParameter("CurveRadiusOfInside", @params.GetString("CurveRadiusOfInside", "0.0"));
      SetParameter("Length", @params.GetString("Length", "900.0"));
      // Defaults follow the sections: LengthX is half of h3 and LengthZ half of h1, so 300-high
      // sections give 150 for each. DistributeSize defaults to half of w1.
      SetParameter("LengthX", @params.GetString("LengthX", (h3 * 0.5).ToString()));
      SetParameter("LengthZ", @params.GetString("LengthZ", (h1 * 0.5).ToString()));
      SetParameter("Distribution", @params.GetString("Distribution", "0"));
      SetParameter("DistributeSize", @params.GetString("DistributeSize", (w1 * 0.5).ToString()));
      // GC.KeepAlive keeps this instance reachable until all the parameters above are written.
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Splits one end into two ends turned by "Angle2" and "Angle3" from a common perpendicular.
    /// ci1 (number 3) sits at the alignment point. ci2 (number 1) and ci3 (number 2) are offset
    /// along Normal, and ci3 is also moved by the difference of the two elbow lengths. Sizes
    /// default to 300 square, and isAdjust records that sizes were written to an existing chain.
    /// </summary>
    void SetSpotPartsParametersSeparater(SettingsProvider @params, bool isSetSize)
    {
      double h1 = @params.GetDouble("Duct_H1", 300.0);
      double w1 = @params.GetDouble("Duct_W1", 300.0);
      double h2 = @params.GetDouble("Duct_H2", 300.0);		// 断面;下端のみ
      double w2 = @params.GetDouble("Duct_W2", 300.0);
      double h3 = @params.GetDouble("Duct_H3", 300.0);
      double w3 = @params.GetDouble("Duct_W3", 300.0);
      var alignment = PartsAlignmentInfo;
      bool isAdjust = false;

      if (ChainedItems.Count == 0)
      {
        var angle2 = @params.GetDouble("Angle2", 90.0);
        var angle3 = @params.GetDouble("Angle3", 90.0);
        Point p = new ValleLia.Math.Point();
        Point p1 = new ValleLia.Math.Point();
        // vec2 is the alignment direction reversed and turned 90 degrees about -Normal, and it
        // becomes ci1's direction. vec and vec3 are its reverse turned by -Angle2 and +Angle3
        // about Normal, so with both at the default 90 they point in opposite directions.
        var rot = Matrix.RotationV(-PartsAlignmentInfo.Normal, 90.0);
        var vec2 = PartsAlignmentInfo.Vector * -1 * rot;
        var mat = Matrix.RotationV(PartsAlignmentInfo.Normal, -angle2);
        var vec = -vec2 * mat;
        var mat2 = Matrix.RotationV(PartsAlignmentInfo.Normal, angle3);
        var vec3 = -vec2 * mat2;      

        var align = @params.GetString("揃え(断面)2", "下端");
        double zDiff = @params.GetDouble("Z2(ずれ)", 0);		// Z1との差分

        // Same alignment rule as the three-way layout, but the shift goes along Normal. For
        // example, h1 = 300, h2 = 250, "下端" and Z2 = 10 give 10 - 25 = -15.
        if (align == "下端") zDiff = zDiff - (h1 - h2) * 0.5;
        else if (align == "天端") zDiff = (h1 - h2) * 0.5 + (zDiff * -1);

        // PartsAlign＞Normalベクトル(左右)を取得してずれを加算する
        p += PartsAlignmentInfo.Normal * zDiff;

        // The third end has its own alignment key and offset, worked out against h3 the same way.
        align = @params.GetString("揃え(断面)3", "下端");
        zDiff = @params.GetDouble("Z3(ずれ)", 0);		// Z1との差分

        if (align == "下端") zDiff = zDiff - (h1 - h3) * 0.5;
        else if (align == "天端") zDiff = (h1 - h3) * 0.5 + (zDiff * -1);

        p1 += PartsAlignmentInfo.Normal * zDiff;

        var xDiffHalf = w3 * 0.5;
        // Each elbow length adds half of the matching width. With the default LengthX1 = w3/2 the
        // total is w3, so w3 = 400 and w2 = 300 give 400 and 300, and ci3 moves 100 against vec2.
        // Equal widths with the defaults give no shift.
        var xDiff = @params.GetDouble("LengthX1", xDiffHalf) + xDiffHalf;

        var xDiffHalf2 = w2 * 0.5;
        var xDiff2 = @params.GetDouble("LengthX2", xDiffHalf2) + xDiffHalf2;

        p1 -= vec2 * (xDiff - xDiff2);

        var list = new ValleLia.Entities.FacilityItems.ChainedItems();

        var ci1 = new ValleLia.Entities.FacilityItems.ChainedItem();
        ci1.Size = new Size();
        ci1.Size.Category = PartsSystemData["接続口種類"];
        ci1.Size.Value1 = w1;
        ci1.Size.Value2 = h1;
        ci1.Normal = PartsAlignmentInfo.Normal;
        ci1.Vector = vec2;
        // Numbers do not follow creation order: ci1 is end 3. The list below is filled as ci2,
        // ci3, ci1 so that it runs 1, 2, 3.
        ci1.No = 3;
        ci1.Point = PartsAlignmentInfo.Point;
        ci1.ConnectEnd = true;

        var ci2 = new ValleLia.Entities.FacilityItems.ChainedItem();
        ci2.Copy(ci1);
        ci2.Size.Value1 = w2;
        ci2.Size.Value2 = h2;
        ci2.Vector = vec;
        ci2.No = 1;
        // Here the point is assigned outright from the alignment point plus the offset.
        ci2.Point = PartsAlignmentInfo.Point + p;
        ci2.ConnectEnd = true;

        var ci3 = new ValleLia.Entities.FacilityItems.ChainedItem();
        ci3.Copy(ci1);
        ci3.Size.Value1 = w3;
        ci3.Size.Value2 = h3;
        ci3.Vector = vec3;
        ci3.No = 2;
        ci3.Point = PartsAlignmentInfo.Point + p1;
        ci3.ConnectEnd = true;

        list.Add(ci2);
        list.Add(ci3);
        list.Add(ci1);

        SetChainedItem(list);

      }
      else if (isSetSize)
      {
        // isAdjust becomes true only in this branch, and it triggers the SetSpotPartsAdjust "0"
        // write at the end.
        isAdjust = true;
        SetParameter("Duct_W1", w1.ToString());
        SetParameter("Duct_H1", h1.ToString());
        SetParameter("Duct_W2", w2.ToString());
        SetParameter("Duct_H2", h2.ToString());
        SetParameter("Duct_W3", w3.ToString());
        SetParameter("Duct_H3", h3.ToString());
      }


      // Each inner radius is stored only when positive.
      if (0.0 < @params.GetDouble("CurveRadiusOfInside1", 0.0)) SetParameter("CurveRadiusOfInside1", @params.GetString("CurveRadiusOfInside1", "0.0"));
      if (0.0 < @params.GetDouble("CurveRadiusOfInside2", 0.0)) SetParameter("CurveRadiusOfInside2", @params.GetString("CurveRadiusOfInside2", "0.0"));
      SetParameter("LengthX1", @params.GetString("LengthX1", (w3 * 0.5).ToString()));
      SetParameter("LengthY1", @params.GetString("LengthY1", (w3 * 0.5).ToString()));
      SetParameter("LengthX2", @params.GetString("LengthX2", (w2 * 0.5).ToString()));
      SetParameter("LengthY2", @params.GetString("LengthY2", (w2 * 0.5).ToString()));
      // ElbowType2 and DistributeSize2 are filled from the settings keys ElbowType and
      // DistributeSize, so the stored names differ from the names read.
      SetParameter("ElbowType2", @params.GetString("ElbowType", "RR"));
      SetParameter("Distribution", @params.GetString("Distribution", "0"));
      SetParameter("DistributeSize2", @params.GetString("DistributeSize", (w1 * 0.5).ToString()));
      if (isAdjust) SetParameter("SetSpotPartsAdjust", "0");
    }

    /// <summary>
    /// Places end 1 facing back from the alignment point and end 2 along the alignment direction
    /// turned by "角度" about Normal. End 3 is turned by "角度2" about the entity's YVector and moved
    /// back by a distance. LengthZ2 is a ratio defaulting to h1 / h2, and its sign chooses which
    /// way end 3 turns.
    /// </summary>
    void SetSpotPartsParametersSeparater2(SettingsProvider @params, bool isSetSize)
    {
      double h1 = @params.GetDouble("Duct_H1", 300.0);
      double w1 = @params.GetDouble("Duct_W1", 300.0);
      double h2 = @params.GetDouble("Duct_H2", 300.0);		// 断面;下端のみ
      double w2 = @params.GetDouble("Duct_W2", 300.0);
      double h3 = @params.GetDouble("Duct_H3", 300.0);
      double w3 = @params.GetDouble("Duct_W3", 300.0);
      // This is double division, so h2 = 0 yields infinity rather than an exception.
      var zRate = @params.GetDouble("LengthZ2", h1 / h2);
      var alignment = PartsAlignmentInfo;
      bool isAdjust = false;

      if (ChainedItems.Count == 0)
      {
        var angle = @params.GetDouble("角度", 90.0);
        var angle2 = @params.GetDouble("角度2", 90.0);
        // A negative ratio mirrors the third end: LengthZ2 = -1.5 with "角度2" at 90 becomes angle2
        // = -90 and zRate = 1.5. When ends are generated, this positive value is the one stored
        // later.
        if (zRate < 0)
        {
          angle2 = angle2 * -1;
          zRate = zRate * -1;
        }

        Point p = new ValleLia.Math.Point();
        Point p1 = new ValleLia.Math.Point();
        var rot = Matrix.RotationV(PartsAlignmentInfo.Normal, angle);
        var vec2 = PartsAlignmentInfo.Vector * rot;

        var align = @params.GetString("揃え(断面)2", "下端");
        double zDiff = @params.GetDouble("Z2(ずれ)", 0);		// Z1との差分

        if (align == "下端") zDiff = zDiff - (h1 - h2) * 0.5;
        else if (align == "天端") zDiff = (h1 - h2) * 0.5 + (zDiff * -1);

        // PartsAlign＞Normalベクトル(左右)を取得してずれを加算する
        p += PartsAlignmentInfo.Normal * zDiff;

        double yDiff = @params.GetDouble("Y3(ずれ)", 0);		// Y1との差分

        // Uses the entity's YVector. Y3 plus half the width difference sets the shift, so w1 =
        // 300, w3 = 200 and Y3 = 0 move the end 50 against YVector.
        p1 -= YVector * (yDiff + ((w1 - w3) * 0.5));

        double xDiffHalf = w2 * 0.5;
        double xDiff = @params.GetDouble("LengthX1", xDiffHalf) + xDiffHalf;

        double xDiffHalf2 = h3 * 0.5;
        double xDiff2 = @params.GetDouble("LengthX2", xDiffHalf2) + xDiffHalf2;
        // Distance defaults to the difference of two elbow lengths, each including half a section.
        // w2 = 300 and h3 = 300 with default lengths give 300 - 300 = 0. An explicit "Distance"
        // replaces that computation, and p1 moves back along the alignment direction by it.
        var dist = @params.GetDouble("Distance", xDiff - xDiff2);
        var vector = PartsAlignmentInfo.Vector * dist;
        p1 -= vector;

        var list = new ValleLia.Entities.FacilityItems.ChainedItems();

        var ci1 = new ValleLia.Entities.FacilityItems.ChainedItem();
        ci1.Size = new Size();
        ci1.Size.Category = PartsSystemData["接続口種類"];
        ci1.Size.Value1 = w1;
        ci1.Size.Value2 = h1;
        ci1.Normal = PartsAlignmentInfo.Normal;
        ci1.Vector = -PartsAlignmentInfo.Vector;
        ci1.No = 1;
        ci1.Point = PartsAlignmentInfo.Point;
        ci1.ConnectEnd = true;

        var ci2 = new ChainedItem();
        ci2.Copy(ci1);
        ci2.Size.Value1 = w2;
        ci2.Size.Value2 = h2;
        ci2.Vector = vec2;
        ci2.No = 2;
        ci2.Point = PartsAlignmentInfo.Point + p;
        ci2.ConnectEnd = true;

        var ci3 = new ValleLia.Entities.FacilityItems.ChainedItem();
        ci3.Copy(ci1);
        ci3.Size.Value1 = w3;
        ci3.Size.Value2 = h3;
        // ci3's normal is its direction turned a further 90 degrees about YVector, so both follow
        // angle2 and its sign.
        ci3.Normal = PartsAlignmentInfo.Vector * Matrix.RotationV(YVector, -angle2 - 90.0);
        ci3.Vector = PartsAlignmentInfo.Vector * Matrix.RotationV(YVector, -angle2);
        ci3.No = 3;
        ci3.Point = PartsAlignmentInfo.Point + p1;
        ci3.ConnectEnd = true;

        // Filled as ci2, ci3, ci1, so the list runs in numbering order 2, 3, 1.
        list.Add(ci2);
        list.Add(ci3);
        list.Add(ci1);

        SetChainedItem(list);

      }
      else if (isSetSize)
      {
        isAdjust = true;
        SetParameter("Duct_W1", w1.ToString());
        SetParameter("Duct_H1", h1.ToString());
        SetParameter("Duct_W2", w2.ToString());
        SetParameter("Duct_H2", h2.ToString());
        SetParameter("Duct_W3", w3.ToString());
        SetParameter("Duct_H3", h3.ToString());
      }

      if (0.0 < @params.GetDouble("CurveRadiusOfInside1", 0.0)) SetParameter("CurveRadiusOfInside1", @params.GetString("CurveRadiusOfInside1", "0.0"));
      if (0.0 < @params.GetDouble("CurveRadiusOfInside2", 0.0)) SetParameter("CurveRadiusOfInside2", @params.GetString("CurveRadiusOfInside2", "0.0"));
      SetParameter("LengthX1", @params.GetString("LengthX1", (w2 * 0.5).ToString()));
      SetParameter("LengthY1", @params.GetString("LengthY1", (w2 * 0.5).ToString()));
      SetParameter("LengthX2", @params.GetString("LengthX2", (h3 * 0.5).ToString()));
      // LengthZ2 is written from zRate rather than from the settings string.
      SetParameter("LengthZ2", zRate.ToString());
      SetParameter("ElbowType", @params.GetString("ElbowType", "RR"));
      // WidthDistribution defaults to the string form of false.
      SetParameter("WidthDistribution", @params.GetString("WidthDistribution", false.ToString()));
      SetParameter("Distribution", @params.GetString("Distribution", "0"));
      // DistributeSize1 is read from DistributeSize, defaulting to half of w1.
      SetParameter("DistributeSize1", @params.GetString("DistributeSize", (w1 * 0.5).ToString()));
      if (isAdjust) SetParameter("SetSpotPartsAdjust", "0");
    }

    /// <summary>
    /// Joins a straight run with a side end. ci2 (number 1) faces back and ci3 (number 2) faces
    /// forward along the alignment direction. ci1 (number 3) at the alignment point faces the
    /// alignment direction reversed and turned 90 degrees about -Normal. Sizes default to 400 by
    /// 300, and this method has no adjust flag.
    /// </summary>
    void SetSpotPartsParametersSeparater3(SettingsProvider @params, bool isSetSize)
    {
      double h1 = @params.GetDouble("Duct_H1", 300.0);
      double w1 = @params.GetDouble("Duct_W1", 400.0);
      double h2 = @params.GetDouble("Duct_H2", 300.0);		// 断面;下端のみ
      double w2 = @params.GetDouble("Duct_W2", 400.0);
      double h3 = @params.GetDouble("Duct_H3", 300.0);
      double w3 = @params.GetDouble("Duct_W3", 400.0);
      var alignment = PartsAlignmentInfo;
      
      if (ChainedItems.Count == 0)
      {
        Point p = new ValleLia.Math.Point();
        Point p1 = new ValleLia.Math.Point();

        var align = @params.GetString("揃え(断面)2", "下端");
        double zDiff = @params.GetDouble("Z2(ずれ)", 0);		// Z1との差分

        if (align == "下端") zDiff = zDiff - (h1 - h2) * 0.5;
        else if (align == "天端") zDiff = (h1 - h2) * 0.5 + (zDiff * -1);

        // PartsAlign＞Normalベクトル(左右)を取得してずれを加算する
        p += PartsAlignmentInfo.Normal * zDiff;

        // The third end uses its own alignment key and Z3 offset against h3.
        align = @params.GetString("揃え(断面)3", "下端");
        zDiff = @params.GetDouble("Z3(ずれ)", 0);		// Z1との差分

        if (align == "下端") zDiff = zDiff - (h1 - h3) * 0.5;
        else if (align == "天端") zDiff = (h1 - h3) * 0.5 + (zDiff * -1);

        p1 += PartsAlignmentInfo.Normal * zDiff;

        // vec is ci1's direction, and only the narrower of ends 2 and 3 slides along it by half
        // the width difference. For example, w2 = 300 and w3 = 400 move ci2 50 against vec. Equal
        // widths take the else branch with zero shift.
        var rot = Matrix.RotationV(-PartsAlignmentInfo.Normal, 90.0);
        var vec = PartsAlignmentInfo.Vector * -1 * rot;
        if (w3 > w2)
        {
          // 出力型
          p -= vec * (w3 - w2) * 0.5;
        }
        else
        {
          // 引込型
          p1 -= vec * (w2 - w3) * 0.5;
        }

        var list = new ValleLia.Entities.FacilityItems.ChainedItems();

        var ci1 = new ChainedItem();
        ci1.Size = new Size();
        ci1.Size.Category = PartsSystemData["接続口種類"];
        ci1.Size.Value1 = w1;
        ci1.Size.Value2 = h1;
        ci1.Normal = PartsAlignmentInfo.Normal;
        ci1.Vector = PartsAlignmentInfo.Vector * -1 * Matrix.RotationV(-ci1.Normal, 90.0);
        ci1.No = 3;
        ci1.Point = PartsAlignmentInfo.Point;
        ci1.ConnectEnd = true;

        var ci2 = new ChainedItem();
        ci2.Copy(ci1);
        ci2.Size.Value1 = w2;
        ci2.Size.Value2 = h2;
        ci2.Point = PartsAlignmentInfo.Point + p;
        ci2.Vector = -PartsAlignmentInfo.Vector;
        ci2.No = 1;
        ci2.ConnectEnd = true;

        var ci3 = new ChainedItem();
        ci3.Copy(ci1);
        ci3.Size.Value1 = w3;
        ci3.Size.Value2 = h3;
        ci3.Point = PartsAlignmentInfo.Point + p1;
        ci3.Vector = PartsAlignmentInfo.Vector;
        ci3.No = 2;
        ci3.ConnectEnd = true;

        // Added in creation order, so the list runs 3, 1, 2.
        list.Add(ci1);
        list.Add(ci2);
        list.Add(ci3);

        SetChainedItem(list);
      }
      else if (isSetSize)
      {
        SetParameter("Duct_W1", w1.ToString());
        SetParameter("Duct_H1", h1.ToString());
        SetParameter("Duct_W2", w2.ToString());
        SetParameter("Duct_H2", h2.ToString());
        SetParameter("Duct_W3", w3.ToString());
        SetParameter("Duct_H3", h3.ToString());
      }

      if (0.0 < @params.GetDouble("CurveRadiusOfInside1", 0.0)) SetParameter("CurveRadiusOfInside1", @params.GetString("CurveRadiusOfInside1", "0.0"));
      if (0.0 < @params.GetDouble("CurveRadiusOfInside2", 0.0)) SetParameter("CurveRadiusOfInside2", @params.GetString("CurveRadiusOfInside2", "0.0"));

      // LengthY1 and LengthY2 default to half of w2 and w3, and ElbowType2 again reads the
      // ElbowType key.
      SetParameter("Length", @params.GetString("Length", "900.0"));
      SetParameter("LengthY1", @params.GetString("LengthY1", (w2 * 0.5).ToString()));
      SetParameter("LengthY2", @params.GetString("LengthY2", (w3 * 0.5).ToString()));
      SetParameter("ElbowType2", @params.GetString("ElbowType", "RR"));
      
      GC.KeepAlive(this);
    }
    #endregion
    
  }
}
