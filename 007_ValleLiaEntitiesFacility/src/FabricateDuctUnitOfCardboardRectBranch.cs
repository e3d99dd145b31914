/*
 * Captures a cardboard rectangular branch from a DuctJoint: chained item 1 gives the base
 * rectangle and item 3 the branch rectangle, and the branch centre's offset from the base centre
 * is projected with Point.Valvavan onto two axes. The constructor runs SetParameter and then
 * NormarizationStartEnd, so branchOffsetX is already adjusted before any comparison. IsEquals
 * checks base data, type and the five dimensions. Clone builds an empty unit and fills it through
 * Copy.
 */
namespace ValleLia.Entities.Facility
{
  using ValleLia.Entities.FacilityItems;
  using ValleLia.Math;
  using System.Runtime.InteropServices;

  public partial class FabricateDuctUnitOfCardboardRectBranch : FabricateDuctUnit
  {
    /// <summary>
    /// An empty unit for Clone, which fills it by Copy.
    /// </summary>
    FabricateDuctUnitOfCardboardRectBranch()
    {
    }

    double startWidth = 0;
    double branchWidth = 0;
    double height = 0;
    double branchOffsetX = 0;
    double branchOffsetY = 0;

    public FabricateDuctUnitOfCardboardRectBranch(DuctJoint ductJoint) : base(ductJoint, true)
    {
      SetParameter(ductJoint);
      NormarizationStartEnd();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool IsEquals(FabricateDuctUnit unit)
    {
      if (!IsEqualsData(unit)) return false;
      var rectBranch = unit as FabricateDuctUnitOfCardboardRectBranch;
      if (rectBranch == null) return false;
      if (!Calc.IsNearValue(this.startWidth, rectBranch.startWidth)) return false;
      if (!Calc.IsNearValue(this.branchWidth, rectBranch.branchWidth)) return false;
      if (!Calc.IsNearValue(this.height, rectBranch.height)) return false;
      if (!Calc.IsNearValue(this.branchOffsetX, rectBranch.branchOffsetX)) return false;
      if (!Calc.IsNearValue(this.branchOffsetY, rectBranch.branchOffsetY)) return false;
      return true;
    }

    public override void Copy(FabricateDuctUnit ditem)
    {
      base.Copy(ditem);
      var unit = ditem as FabricateDuctUnitOfCardboardRectBranch;
      if (unit == null) return;
      this.startWidth = unit.startWidth;
      this.branchWidth = unit.branchWidth;
      this.height = unit.height;
      this.branchOffsetX = unit.branchOffsetX;
      this.branchOffsetY = unit.branchOffsetY;
    }

    public override FabricateDuctUnit Clone()
    {
      var unit = new FabricateDuctUnitOfCardboardRectBranch();
      unit.Copy(this);
      return unit;
    }

    private void SetParameter(DuctJoint ductJoint)
    {
      var baseRect = ductJoint.get_ChainedItem(1).GetRectangle();
      var startRect = ductJoint.get_ChainedItem(2).GetRectangle();
      var endRect = ductJoint.get_ChainedItem(3).GetRectangle();

      this.startWidth = baseRect.Width;
      this.branchWidth = endRect.Width;
      this.height = baseRect.Height;

      // branchOffsetX is taken along the reversed base normal. The axis for branchOffsetY is
      // Point.Cross of the reversed base normal and the branch normal, made a unit vector, crossed
      // again with the reversed base normal and made a unit vector.
      var startNormal = -baseRect.Normal;
      var endNormal = endRect.Normal;
      var sCrossPoint = Point.Cross(startNormal, endNormal);
      var bCrossPoint = Point.Cross(sCrossPoint.UnitVector(), startNormal);
      var yVector = bCrossPoint.UnitVector();
      var offset = endRect.Center - baseRect.Center;
      this.branchOffsetX = Point.Valvavan(offset, startNormal);
      var offset2 = endRect.Center - baseRect.Center;
      this.branchOffsetY = Point.Valvavan(offset2, yVector);
    }

    private void Normarization()
    {
      NormarizationStartEnd();
    }

    private void NormarizationStartEnd()
    {
      // span minus branchLeft equals branchWidth plus branchLeft, so the test holds whenever
      // branchWidth is positive. For example, branchWidth 200 and offset 50 give span 300, and
      // branchOffsetX becomes 250.
      var branchLeft = this.branchOffsetX;
      var span = this.branchWidth + branchLeft * 2;
      if (span - branchLeft > branchLeft)
      {
        this.branchOffsetX = span - branchLeft;
      }
    }
  }
}
