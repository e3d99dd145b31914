/*
 * Records a cardboard rectangular edge flange as the width and height of the rectangle on chained
 * item 1 of a DuctJoint, read once in the constructor. IsEquals requires matching base data, the
 * same type and both sizes through Calc.IsNearValue. Copy carries the two sizes only from a unit
 * of this type, and Clone fills an empty unit by Copy.
 */
namespace ValleLia.Entities.Facility
{
  using ValleLia.Entities.FacilityItems;
  using ValleLia.Math;
  using System.Runtime.InteropServices;

  public partial class FabricateDuctUnitOfCardboardRectEdgeFlange : FabricateDuctUnit
  {
    /// <summary>
    /// An empty unit for Clone, which fills it by Copy.
    /// </summary>
    FabricateDuctUnitOfCardboardRectEdgeFlange()
    {
    }

    double width = 0;
    double height = 0;

    public FabricateDuctUnitOfCardboardRectEdgeFlange(DuctJoint ductJoint) : base(ductJoint, true)
    {
      SetParameter(ductJoint);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool IsEquals(FabricateDuctUnit unit)
    {
      if (!IsEqualsData(unit)) return false;
      var rectFlange = unit as FabricateDuctUnitOfCardboardRectEdgeFlange;
      if (rectFlange == null) return false;
      if (!Calc.IsNearValue(this.width, rectFlange.width)) return false;
      if (!Calc.IsNearValue(this.height, rectFlange.height)) return false;
      return true;
    }

    public override void Copy(FabricateDuctUnit ditem)
    {
      base.Copy(ditem);
      var unit = ditem as FabricateDuctUnitOfCardboardRectEdgeFlange;
      if (unit == null) return;
      this.width = unit.width;
      this.height = unit.height;
    }

    public override FabricateDuctUnit Clone()
    {
      var unit = new FabricateDuctUnitOfCardboardRectEdgeFlange();
      unit.Copy(this);
      return unit;
    }

    /// <summary>
    /// No normalization follows, so width and height keep the rectangle's orientation: a 300 by 200
    /// flange and a 200 by 300 one compare unequal.
    /// </summary>
    private void SetParameter(DuctJoint ductJoint)
    {
      var item = ductJoint.get_ChainedItem(1).GetRectangle();
      this.width = item.Width;
      this.height = item.Height;
    }
  }
}
