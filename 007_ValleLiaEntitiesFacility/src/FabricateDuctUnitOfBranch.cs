/*
 * Captures a branch duct joint as a fabrication unit made of scalar values. These are the sizes of
 * its start, end and branch faces, the end and branch center offsets in a frame built from the
 * start face, the branch angle, an inside curve radius and two split widths. The public
 * constructor fills these once through SetParameter. Clone builds an empty unit and fills it with
 * Copy. IsEqualsData compares every value within Calc.IsNearValue tolerance, but only after the
 * base comparison passes.
 */
using System;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

/// <summary>
/// ValleLia.Entities.Facility namespace
/// </summary>
namespace ValleLia.Entities.Facility
{
  /// <summary>
  /// Class for 'branch'.
  /// </summary>
  public partial class FabricateDuctUnitOfBranch : FabricateDuctUnit
  {
    /// <summary>
    /// An empty unit for Clone, which fills it by Copy.
    /// </summary>
    FabricateDuctUnitOfBranch()
    {
    }

    /// <summary>
    /// Face sizes, offsets and angle are set by SetParameter; offsets are measured from the start
    /// face center along the axes built there.
    /// </summary>
    double startWidth;
    double startHeight;
    double endWidth;
    double endHeight;
    double branchWidth;
    double branchHeight;
    double length;
    double endOffsetY;
    double endOffsetZ;
    double branchOffsetX;
    double branchOffsetY;
    double branchOffsetZ;
    double angle;
    double insideCurveRadius;
    // outside(endのみ)
    double endSeparateWidth;
    // outside(branchのみ)
    double branchSeparateWidth;

    /// <summary>
    /// Initializes a new instance of the <see cref="FabricateDuctUnitOfBranch" /> class.
    /// </summary>
    /// <param name="ductJoint"></param>
    public FabricateDuctUnitOfBranch(DuctJoint ductJoint) : base(ductJoint, true)
    {
      // Reads chained items 1, 2 and 3 of the joint as the start, end and branch faces.
      SetParameter(ductJoint);
    }

    /// <summary>
    /// Determines whether the specified unit is equals data.
    /// </summary>
    /// <param name="unit">The unit.</param>
    /// <returns>
    ///   <c>true</c> if the specified unit is equals data; otherwise, <c>false</c>.
    /// </returns>
    public override bool IsEqualsData(FabricateDuctUnit unit)
    {
      // Base data must match first, and a unit of another type then fails the cast and counts as
      // unequal.
      bool result = base.IsEqualsData(unit);

      if (!result)
      {
        return false;
      }

      FabricateDuctUnitOfBranch other = unit as FabricateDuctUnitOfBranch;

      if (other == null)
      {
        return false;
      }

      // Each of the 16 values is compared with tolerance, so tiny floating differences from
      // geometry do not break equality.
      if (Calc.IsNearValue(this.startWidth, other.startWidth) && Calc.IsNearValue(this.startHeight, other.startHeight) && Calc.IsNearValue(this.endWidth, other.endWidth) && Calc.IsNearValue(this.endHeight, other.endHeight) && Calc.IsNearValue(this.branchWidth, other.branchWidth) && Calc.IsNearValue(this.branchHeight, other.branchHeight) && Calc.IsNearValue(this.length, other.length) && Calc.IsNearValue(this.endOffsetY, other.endOffsetY) && Calc.IsNearValue(this.endOffsetZ, other.endOffsetZ) && Calc.IsNearValue(this.branchOffsetX, other.branchOffsetX) && Calc.IsNearValue(this.branchOffsetY, other.branchOffsetY) && Calc.IsNearValue(this.branchOffsetZ, other.branchOffsetZ) && Calc.IsNearValue(this.angle, other.angle) && Calc.IsNearValue(this.insideCurveRadius, other.insideCurveRadius) && Calc.IsNearValue(this.endSeparateWidth, other.endSeparateWidth) && Calc.IsNearValue(this.branchSeparateWidth, other.branchSeparateWidth))
      {
        return true;
      }
      GC.KeepAlive(this);
      return false;
    }

    /// <summary>
    /// Copies the specified ditem.
    /// </summary>
    /// <param name="ditem">The ditem.</param>
    public override void Copy(FabricateDuctUnit ditem)
    {
      // Base state is always copied. The branch values are copied only when ditem is a
      // FabricateDuctUnitOfBranch; otherwise they keep their current values.
      base.Copy(ditem);
      FabricateDuctUnitOfBranch src = ditem as FabricateDuctUnitOfBranch;

      if (src != null)
      {
        this.startWidth = src.startWidth;
        this.startHeight = src.startHeight;
        this.endWidth = src.endWidth;
        this.endHeight = src.endHeight;
        this.branchWidth = src.branchWidth;
        this.branchHeight = src.branchHeight;
        this.length = src.length;
        this.endOffsetY = src.endOffsetY;
        this.endOffsetZ = src.endOffsetZ;
        this.branchOffsetX = src.branchOffsetX;
        this.branchOffsetY = src.branchOffsetY;
        this.branchOffsetZ = src.branchOffsetZ;
        this.angle = src.angle;
        this.insideCurveRadius = src.insideCurveRadius;
        this.endSeparateWidth = src.endSeparateWidth;
        this.branchSeparateWidth = src.branchSeparateWidth;
      }
    }

    /// <summary>
    /// Clones this instance.
    /// </summary>
    /// <returns></returns>
    public override FabricateDuctUnit Clone()
    {
      // The empty constructor skips SetParameter, so no joint is needed; Copy supplies every
      // value.
      FabricateDuctUnitOfBranch unit = new FabricateDuctUnitOfBranch();
      unit.Copy(this);
      return unit;
    }

    /// <summary>
    /// Sets the parameter.
    /// </summary>
    /// <param name="ductJoint">The duct joint.</param>
    void SetParameter(DuctJoint ductJoint)
    {
      Rectangle startF = ductJoint.get_ChainedItem(1).GetRectangle();
      Rectangle endF = ductJoint.get_ChainedItem(2).GetRectangle();
      Rectangle branchF = ductJoint.get_ChainedItem(3).GetRectangle();
      this.startWidth = startF.Width;
      this.startHeight = startF.Height;
      this.endWidth = endF.Width;
      this.endHeight = endF.Height;
      this.branchWidth = branchF.Width;
      this.branchHeight = branchF.Height;
      // Local frame: X is the reversed start normal, Z is the unit cross of X and the branch
      // normal, and Y is the unit cross of Z and X.
      Point nrmlCH = -startF.Normal;
      Point crossRes = Point.Cross(nrmlCH, branchF.Normal);
      Point crossNorm = crossRes.UnitVector();
      Point crossRes2 = Point.Cross(crossNorm, nrmlCH);
      Point crossNorm2 = crossRes2.UnitVector();

      Point cen = endF.Center - startF.Center;
      // Each distance here is the Valvavan of a center difference from the start face against one
      // of those axes. length and the end offsets use the end face; the branch offsets use the
      // branch face.
      this.length = Point.Valvavan(cen, nrmlCH);

      Point cen2 = endF.Center - startF.Center;
      this.endOffsetY = Point.Valvavan(cen2, crossNorm2);

      Point cen3 = endF.Center - startF.Center;
      this.endOffsetZ = Point.Valvavan(cen3, crossNorm);

      Point cen4 = branchF.Center - startF.Center;
      this.branchOffsetX = Point.Valvavan(cen4, nrmlCH);

      Point cen5 = branchF.Center - startF.Center;
      this.branchOffsetY = Point.Valvavan(cen5, crossNorm2);

      Point cen6 = branchF.Center - startF.Center;
      this.branchOffsetZ = Point.Valvavan(cen6, crossNorm);

      Point bNorm = -startF.Normal;
      // Angle between the branch normal and the reversed start normal.
      this.angle = branchF.Normal.Angle(bNorm);
      // The inside radius comes from data slot 5, but a zero value, or one larger than the smaller
      // of slots 6 and 7, is replaced by that smaller value. Slots 5, 6 and 7 holding 0, 150 and
      // 100 give 100; a slot 5 value of 80 stays 80.
      double dis1 = (double)ductJoint.get_Data(7);
      double dis2 = (double)ductJoint.get_Data(6);
      double miDis = System.Math.Min(dis2, dis1);
      double miCR1 = (double)ductJoint.get_Data(5);
      double miCR2 = miCR1;
      double miCR3 = miCR1;
      this.insideCurveRadius = miCR1;

      if (miCR2 == 0.0 || miCR3 > miDis)
      {
        this.insideCurveRadius = miDis;
      }

      // Split widths are taken for chained items 2 and 3, matching the end-only and branch-only
      // fields.
      this.endSeparateWidth = ductJoint.GetSplitWidth(2);
      this.branchSeparateWidth = ductJoint.GetSplitWidth(3);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Normarizations this instance.
    /// </summary>
    void Normarization()
    {
    }
  }
}
