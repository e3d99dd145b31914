/*
 * Represents a cardboard rectangular elbow by its start and end rectangles and by two straight
 * lengths from the DuctJoint data. The constructor runs SetParameter, which moves both rectangles
 * so the start centre is the origin and then transforms them with one matrix. It then runs
 * NormarizationOffset, which may pass both rectangles through Matrix.RotationX(180). IsEquals
 * compares centres with IsNear, sizes with IsEqualSize and lengths with Calc.IsNearValue.
 */
namespace ValleLia.Entities.Facility
{
  using ValleLia.Entities.FacilityItems;
  using ValleLia.Math;
  using System.Runtime.InteropServices;

  public partial class FabricateDuctUnitOfCardboardRectElbow : FabricateDuctUnit
  {
    /// <summary>
    /// An empty unit for Clone, which fills it by Copy.
    /// </summary>
    FabricateDuctUnitOfCardboardRectElbow()
    {
    }

    Rectangle startRect;
    Rectangle endRect;
    double straightLength1 = 0;
    double straightLength2 = 0;

    public FabricateDuctUnitOfCardboardRectElbow(DuctJoint ductJoint) : base(ductJoint, true)
    {
      SetParameter(ductJoint);
      NormarizationOffset();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool IsEquals(FabricateDuctUnit unit)
    {
      if (!IsEqualsData(unit)) return false;
      var teeUnit = unit as FabricateDuctUnitOfCardboardRectElbow;
      if (teeUnit == null) return false;
      if (!this.startRect.Center.IsNear(teeUnit.startRect.Center)) return false;
      if (!this.startRect.IsEqualSize(teeUnit.startRect)) return false;
      if (!this.endRect.Center.IsNear(teeUnit.endRect.Center)) return false;
      if (!this.endRect.IsEqualSize(teeUnit.endRect)) return false;
      if (!Calc.IsNearValue(this.straightLength1, teeUnit.straightLength1)) return false;
      if (!Calc.IsNearValue(this.straightLength2, teeUnit.straightLength2)) return false;
      return true;
    }

    public override void Copy(FabricateDuctUnit ditem)
    {
      base.Copy(ditem);
      var unit = ditem as FabricateDuctUnitOfCardboardRectElbow;
      if (unit != null)
      {
        this.startRect = unit.startRect;
        this.straightLength1 = unit.straightLength1;
        this.endRect = unit.endRect;
        this.straightLength2 = unit.straightLength2;
      }
    }

    public override FabricateDuctUnit Clone()
    {
      var unit = new FabricateDuctUnitOfCardboardRectElbow();
      unit.Copy(this);
      return unit;
    }

    private void SetParameter(DuctJoint ductJoint)
    {
      this.startRect = ductJoint.get_ChainedItem(1).GetRectangle();
      this.endRect = ductJoint.get_ChainedItem(2).GetRectangle();
      this.straightLength1 = (double)ductJoint.get_Data(0);
      this.straightLength2 = (double)ductJoint.get_Data(1);
      // Both rectangles are shifted by the same negated start centre, so their relative placement
      // is kept while the start centre becomes the origin.
      var offset = -this.startRect.Center;
      this.startRect += offset;
      this.endRect += offset;
      var startNormal = -this.startRect.Normal;
      var endNormal = -this.endRect.Normal;
      // The matrix is built by Matrix.ToPlane from the unit vector of Point.Cross of the two
      // reversed normals and from the reversed start normal. It is applied to both rectangles, so
      // IsEquals compares their centres in this shared frame.
      var crossPoint = Point.Cross(startNormal, endNormal);
      var mat = Matrix.ToPlane(crossPoint.UnitVector(), startNormal);
      this.startRect *= mat;
      this.endRect *= mat;
    }

    private void Normarization()
    {
      NormarizationOffset();
    }

    private void NormarizationOffset()
    {
      // An end centre with negative Y sends both rectangles through Matrix.RotationX(180), so the
      // Y sign of the end centre is settled before centres are compared.
      if (this.endRect.Center.Y < 0)
      {
        var mat = Matrix.RotationX(180);
        this.startRect *= mat;
        this.endRect *= mat;
      }
    }
  }
}
