/*
 * Describes a cardboard rectangular S-curve by one cross-section taken from the start rectangle,
 * two lengths from the DuctJoint data and the rounded offset of the end centre from the start
 * centre. The constructor runs SetParameter and then NormarizationOffset, which folds the offset
 * signs so that mirrored offsets end with the same values. IsEquals compares all six fields after
 * the base data, and Copy and Clone transfer them.
 */
namespace ValleLia.Entities.Facility
{
  using ValleLia.Entities.FacilityItems;
  using ValleLia.Math;
  using System;
  using System.Runtime.InteropServices;

  public partial class FabricateDuctUnitOfCardboardRectSCurve : FabricateDuctUnit
  {
    /// <summary>
    /// An empty unit for Clone, which fills it by Copy.
    /// </summary>
    FabricateDuctUnitOfCardboardRectSCurve()
    {
    }

    double width = 0;
    double height = 0;
    double straightLength = 0;
    double offsetX = 0;
    double offsetY = 0;
    double length = 0;

    public FabricateDuctUnitOfCardboardRectSCurve(DuctJoint ductJoint) : base(ductJoint, true)
    {
      SetParameter(ductJoint);
      NormarizationOffset();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool IsEquals(FabricateDuctUnit unit)
    {
      if (!IsEqualsData(unit)) return false;
      var rectUnit = unit as FabricateDuctUnitOfCardboardRectSCurve;
      if (rectUnit == null) return false;
      if (!Calc.IsNearValue(this.width, rectUnit.width)) return false;
      if (!Calc.IsNearValue(this.height, rectUnit.height)) return false;
      if (!Calc.IsNearValue(this.straightLength, rectUnit.straightLength)) return false;
      if (!Calc.IsNearValue(this.offsetX, rectUnit.offsetX)) return false;
      if (!Calc.IsNearValue(this.offsetY, rectUnit.offsetY)) return false;
      if (!Calc.IsNearValue(this.length, rectUnit.length)) return false;
      return true;
    }

    public override void Copy(FabricateDuctUnit ditem)
    {
      base.Copy(ditem);
      var unit = ditem as FabricateDuctUnitOfCardboardRectSCurve;
      if (unit == null) return;
      this.width = unit.width;
      this.height = unit.height;
      this.straightLength = unit.straightLength;
      this.offsetX = unit.offsetX;
      this.offsetY = unit.offsetY;
      this.length = unit.length;
    }

    public override FabricateDuctUnit Clone()
    {
      var unit = new FabricateDuctUnitOfCardboardRectSCurve();
      unit.Copy(this);
      return unit;
    }

    private void SetParameter(DuctJoint ductjoint)
    {
      var startRect = ductjoint.get_ChainedItem(1).GetRectangle();
      var endRect = ductjoint.get_ChainedItem(2).GetRectangle();
      // Only the start rectangle's sizes are kept; endRect is read just for its centre.
      this.width = startRect.Width;
      this.height = startRect.Height;
      // get_Data(0) gives the length and get_Data(1) the straight length, the same order as in the
      // rectangular hopper.
      this.straightLength = (double)ductjoint.get_Data(1);
      this.length = (double)ductjoint.get_Data(0);

      var offset = endRect.Center - startRect.Center;
      this.offsetX = Calc.Round(Point.Valvavan(startRect.Vector, offset));
      var xLine = startRect.YVector;
      this.offsetY = Calc.Round(Point.Valvavan(xLine, offset));
    }

    private void Normarization()
    {
      NormarizationOffset();
    }

    private void NormarizationOffset()
    {
      var offsetY = this.offsetY;
      // offsetY is made non-negative by negating both offsets. When it is near zero, offsetX's
      // sign decides, so (-30, -40) becomes (30, 40) and (-30, 0) becomes (30, 0).
      if (offsetY < 0 || (Calc.IsNearZero(offsetY) && this.offsetX < 0))
      {
        this.offsetX = this.offsetX * -1;
        this.offsetY = this.offsetY * -1;
      }
      if (Calc.IsNearValue(this.width, this.height))
      {
        // A square section with an offset on one axis only keeps the larger magnitude in offsetX
        // and zeroes offsetY, so (0, 60) becomes (60, 0). Any other offset just gets a
        // non-negative offsetX.
        if (Calc.IsNearZero(this.offsetX * this.offsetY))
        {
          this.offsetX = System.Math.Max(System.Math.Abs(this.offsetX), System.Math.Abs(this.offsetY));
          this.offsetY = 0;
        }
        else
        {
          var offsetX = this.offsetX;
          if (offsetX < 0)
          {
            this.offsetX = offsetX * -1;
          }
        }
      }
      else
      {
        var offsetX = this.offsetX;
        if (offsetX < 0)
        {
          this.offsetX = offsetX * -1;
        }
      }
    }
  }
}
