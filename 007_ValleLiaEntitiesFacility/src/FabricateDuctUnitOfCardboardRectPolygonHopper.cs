/*
 * Captures a cardboard hopper from a rectangle to a circle as the rectangle's width and height,
 * the circle's radius and the offset between the two chained items' points. SetParameter takes the
 * rectangular item as the start, and Normarization puts the longer side in startWidth and turns
 * the offset with it. IsEquals, Copy and Clone work on these five values on top of the base data.
 */
namespace ValleLia.Entities.Facility
{
  using ValleLia.Entities.FacilityItems;
  using ValleLia.Math;
  using System.Runtime.InteropServices;

  public partial class FabricateDuctUnitOfCardboardRectPolygonHopper : FabricateDuctUnit
  {
    double startWidth = 0.0;
    double startHeight = 0.0;
    double endRadius = 0.0;
    double offsetX = 0.0;
    double offsetY = 0.0;

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool IsEquals(FabricateDuctUnit unit)
    {
      if (!IsEqualsData(unit)) return false;
      var rectPolyUnit = unit as FabricateDuctUnitOfCardboardRectPolygonHopper;
      if (rectPolyUnit == null) return false;
      if (!Calc.IsNearValue(rectPolyUnit.startWidth, this.startWidth)) return false;
      if (!Calc.IsNearValue(rectPolyUnit.startHeight, this.startHeight)) return false;
      if (!Calc.IsNearValue(rectPolyUnit.endRadius, this.endRadius)) return false;
      if (!Calc.IsNearValue(rectPolyUnit.offsetX, this.offsetX)) return false;
      if (!Calc.IsNearValue(rectPolyUnit.offsetY, this.offsetY)) return false;
      return true;
    }

    public override void Copy(FabricateDuctUnit unit)
    {
      base.Copy(unit);
      var rectPolyUnit = unit as FabricateDuctUnitOfCardboardRectPolygonHopper;
      if (rectPolyUnit != null)
      {
        this.startWidth = rectPolyUnit.startWidth;
        this.startHeight = rectPolyUnit.startHeight;
        this.endRadius = rectPolyUnit.endRadius;
        this.offsetX = rectPolyUnit.offsetX;
        this.offsetY = rectPolyUnit.offsetY;
      }
    }

    public override FabricateDuctUnit Clone()
    {
      var unit = new FabricateDuctUnitOfCardboardRectPolygonHopper();
      unit.Copy(this);
      return unit;
    }

    private void SetParameter(DuctJoint ductJoint)
    {
      ChainedItem startItem = ductJoint.get_ChainedItem(1);
      ChainedItem endItem = ductJoint.get_ChainedItem(2);
      // When item 2 reports a rectangular duct size, items 1 and 2 trade roles, so GetRectangle
      // and GetCircle are called on the right items whichever order the chain holds them in.
      if (endItem.Size.IsRectDuctType())
      {
        startItem = ductJoint.get_ChainedItem(2);
        endItem = ductJoint.get_ChainedItem(1);
      }
      var startRect = startItem.GetRectangle();
      var endCircle = endItem.GetCircle();
      // The offset comes from the items' Point values rather than from rectangle centres, and it
      // is projected onto the start rectangle's Vector and YVector without rounding.
      var offset = endItem.Point - startItem.Point;
      this.startWidth = startRect.Width;
      this.startHeight = startRect.Height;
      this.endRadius = endCircle.Radius;
      this.offsetX = Point.Valvavan(startRect.Vector, offset);
      var yVector = startRect.YVector;
      this.offsetY = Point.Valvavan(yVector, offset);
    }

    private void Normarization()
    {
      // Example: a start of 200 by 300 with offsets (10, 20) becomes 300 by 200 with offsets (20,
      // -10).
      if (this.startWidth < this.startHeight)
      {
        Calc.Swap(ref this.startWidth, ref this.startHeight);
        Calc.Swap(ref this.offsetX, ref this.offsetY);
        this.offsetY = this.offsetY * -1;
      }
    }
  }
}
