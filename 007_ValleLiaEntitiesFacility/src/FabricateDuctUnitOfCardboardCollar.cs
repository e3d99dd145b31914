/*
 * Describes a cardboard collar duct unit by a single radius, read in SetParameter from the circle
 * on chained item 1 of a DuctJoint. IsEquals, Copy and Clone compare and transfer that radius on
 * top of the base data.
 */
namespace ValleLia.Entities.Facility
{
  using ValleLia.Entities.FacilityItems;
  using ValleLia.Math;
  using System.Runtime.InteropServices;

  public partial class FabricateDuctUnitOfCardboardCollar : FabricateDuctUnit
  {
    double radius = 0.0;

    /// <summary>
    /// Base data must match first. A unit of any other type is unequal, and the radii are compared
    /// through Calc.IsNearValue rather than with ==.
    /// </summary>
    [return:MarshalAs(UnmanagedType.U1)]
    public override bool IsEquals(FabricateDuctUnit unit)
    {
      if (!IsEqualsData(unit)) return false;
      var collar = unit as FabricateDuctUnitOfCardboardCollar;
      if (collar == null) return false;
      if (!Calc.IsNearValue(collar.radius, this.radius)) return false;
      return true;
    }

    public override void Copy(FabricateDuctUnit unit)
    {
      base.Copy(unit);
      var collar = unit as FabricateDuctUnitOfCardboardCollar;
      if (collar != null)
      {
        this.radius = collar.radius;
      }
    }

    public override FabricateDuctUnit Clone()
    {
      var unit = new FabricateDuctUnitOfCardboardCollar();
      unit.Copy(this);
      return unit;
    }

    private void SetParameter(DuctJoint ductJoint)
    {
      var item = ductJoint.get_ChainedItem(1).GetCircle();
      this.radius = item.Radius;
    }
  }
}
