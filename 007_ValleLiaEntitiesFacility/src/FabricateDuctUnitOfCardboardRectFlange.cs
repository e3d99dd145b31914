/*
 * Holds a cardboard rectangular flange as a width and height taken in SetParameter from the
 * rectangle on chained item 1, and Normarization puts the larger side in width. IsEquals demands
 * matching base data, this exact type and both sizes through Calc.IsNearValue. Copy and Clone
 * transfer the two sizes.
 */
namespace ValleLia.Entities.Facility
{
  using ValleLia.Entities.FacilityItems;
  using ValleLia.Math;
  using System.Runtime.InteropServices;

  public partial class FabricateDuctUnitOfCardboardRectFlange : FabricateDuctUnit
  {
    double width = 0;
    double height = 0;

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool IsEquals(FabricateDuctUnit unit)
    {
      if (!IsEqualsData(unit)) return false;
      var rectFlange = unit as FabricateDuctUnitOfCardboardRectFlange;
      if (rectFlange == null) return false;
      if (!Calc.IsNearValue(rectFlange.width, this.width)) return false;
      if (!Calc.IsNearValue(rectFlange.height, this.height)) return false;
      return true;
    }

    public override void Copy(FabricateDuctUnit unit)
    {
      base.Copy(unit);
      var rectFlange = unit as FabricateDuctUnitOfCardboardRectFlange;
      if (rectFlange != null)
      {
        this.width = rectFlange.width;
        this.height = rectFlange.height;
      }
    }

    public override FabricateDuctUnit Clone()
    {
      var unit = new FabricateDuctUnitOfCardboardRectFlange();
      unit.Copy(this);
      return unit;
    }

    private void SetParameter(DuctJoint ductJoint)
    {
      var item = ductJoint.get_ChainedItem(1).GetRectangle();
      this.width = item.Width;
      this.height = item.Height;
    }

    private void Normarization()
    {
      // A 200 by 300 flange becomes 300 by 200, so both orientations end with the same pair.
      if (this.width < this.height)
      {
        Calc.Swap(ref this.width, ref this.height);
      }
    }
  }
}
