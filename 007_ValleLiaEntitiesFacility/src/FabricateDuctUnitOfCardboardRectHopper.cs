/*
 * Describes a cardboard rectangular hopper between two rectangles by their sizes, two lengths from
 * the DuctJoint data and the offset of the end centre from the start centre. The constructor fills
 * the fields in SetParameter and then runs three normalizations in a fixed order, each working on
 * the values the previous one left. NormarizationStartEnd may exchange the two ends,
 * NormarizationHeightWidth may exchange width and height on both ends, and NormarizationOffset
 * settles the offset signs last. IsEquals compares all eight fields, so inputs that differ only by
 * these exchanges may end with the same values.
 */
namespace ValleLia.Entities.Facility
{
  using ValleLia.Entities.FacilityItems;
  using ValleLia.Math;
  using System;
  using System.Runtime.InteropServices;

  public partial class FabricateDuctUnitOfCardboardRectHopper : FabricateDuctUnit
  {
    /// <summary>
    /// An empty unit for Clone, which fills it by Copy.
    /// </summary>
    FabricateDuctUnitOfCardboardRectHopper()
    {
    }

    double startWidth = 0;
    double startHeight = 0;
    double endWidth = 0;
    double endHeight = 0;
    double length = 0;
    double straightLength = 0;
    double offsetWidth = 0;
    double offsetHeight = 0;

    public FabricateDuctUnitOfCardboardRectHopper(DuctJoint ductJoint) : base(ductJoint, true)
    {
      SetParameter(ductJoint);
      NormarizationStartEnd();
      NormarizationHeightWidth();
      NormarizationOffset();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool IsEquals(FabricateDuctUnit unit)
    {
      if (!IsEqualsData(unit)) return false;
      var rectUnit = unit as FabricateDuctUnitOfCardboardRectHopper;
      if (rectUnit == null) return false;
      if (!Calc.IsNearValue(this.startWidth, rectUnit.startWidth)) return false;
      if (!Calc.IsNearValue(this.startHeight, rectUnit.startHeight)) return false;
      if (!Calc.IsNearValue(this.endWidth, rectUnit.endWidth)) return false;
      if (!Calc.IsNearValue(this.endHeight, rectUnit.endHeight)) return false;
      if (!Calc.IsNearValue(this.straightLength, rectUnit.straightLength)) return false;
      if (!Calc.IsNearValue(this.length, rectUnit.length)) return false;
      if (!Calc.IsNearValue(this.offsetWidth, rectUnit.offsetWidth)) return false;
      if (!Calc.IsNearValue(this.offsetHeight, rectUnit.offsetHeight)) return false;
      return true;
    }

    public override void Copy(FabricateDuctUnit ditem)
    {
      base.Copy(ditem);
      var unit = ditem as FabricateDuctUnitOfCardboardRectHopper;
      if (unit == null) return;
      this.startWidth = unit.startWidth;
      this.startHeight = unit.startHeight;
      this.endWidth = unit.endWidth;
      this.endHeight = unit.endHeight;
      this.straightLength = unit.straightLength;
      this.length = unit.length;
      this.offsetWidth = unit.offsetWidth;
      this.offsetHeight = unit.offsetHeight;

    }

    public override FabricateDuctUnit Clone()
    {
      var unit = new FabricateDuctUnitOfCardboardRectHopper();
      unit.Copy(this);
      return unit;
    }

    private void SetParameter(DuctJoint ductJoint)
    {
      var startRect = ductJoint.get_ChainedItem(1).GetRectangle();
      var endRect = ductJoint.get_ChainedItem(2).GetRectangle();
      this.startWidth = startRect.Width;
      this.startHeight = startRect.Height;
      this.endWidth = endRect.Width;
      this.endHeight = endRect.Height;
      // An end rotated about 90 degrees (valvavan of the width directions near zero, tolerance 0.1)
      // gets width and height swapped to match the start axes.
      if (Calc.IsNearZero(Point.Valvavan(startRect.Vector, endRect.Vector), 0.1))
      {
        Calc.Swap(ref this.endWidth, ref this.endHeight);
      }
      this.length = (double)ductJoint.get_Data(0);
      this.straightLength = (double)ductJoint.get_Data(1);

      // Both offsets are projections with Point.Valvavan onto the start rectangle's Vector and
      // YVector, rounded by Calc.Round.
      var offset = endRect.Center - startRect.Center;
      this.offsetWidth = Calc.Round(Point.Valvavan(startRect.Vector, offset));
      var yVector = startRect.YVector;
      this.offsetHeight = Calc.Round(Point.Valvavan(yVector, offset));
    }

    private void Normarization()
    {
      NormarizationStartEnd();
      NormarizationHeightWidth();
      NormarizationOffset();
    }

    private void NormarizationStartEnd()
    {
      bool reverse = false;
      var startW = this.startWidth;
      var startH = this.startHeight;
      var endW = this.endWidth;
      var endH = this.endHeight;
      // The sorted copies hold each end's larger side first. reverse is set when the start's
      // larger side is smaller, or when the larger sides are near equal and the start's short side
      // is smaller. Example: start 300 by 200 and end 400 by 100 give 300 < 400, so the ends are
      // exchanged.
      if (startW < startH) Calc.Swap(ref startW, ref startH);
      if (endW < endH) Calc.Swap(ref endW, ref endH);
      if (startW < endW || (Calc.IsNearValue(startW, endW) && startH < endH))
      {
        reverse = true;
      }
      // && binds tighter than ||, so the exchange runs either when reverse is set or when the end
      // is the start with width and height swapped by exact == and the start is wider.
      // offsetHeight changes sign along with the exchange.
      if (this.startWidth == this.endHeight && this.startHeight == this.endWidth &&
        this.startWidth > this.startHeight || reverse)
      {
        Calc.Swap(ref this.startWidth, ref this.endWidth);
        Calc.Swap(ref this.startHeight, ref this.endHeight);
        this.offsetHeight = this.offsetHeight * -1;
      }
    }

    private void NormarizationHeightWidth()
    {
      var startW = this.startWidth;
      var startH = this.startHeight;
      // A start taller than wide, or a near-square start with an end taller than wide, turns the
      // whole part. Both ends swap their sides, and the offsets swap with the new offsetHeight
      // negated, so offsets 30 and 10 become 10 and -30.
      if (startW < startH || (Calc.IsNearValue(startW, startH) && this.endWidth < this.endHeight))
      {
        Calc.Swap(ref this.startWidth, ref this.startHeight);
        Calc.Swap(ref this.endWidth, ref this.endHeight);
        Calc.Swap(ref this.offsetWidth, ref this.offsetHeight);
        this.offsetHeight = this.offsetHeight * -1;
      }
    }
    private void NormarizationOffset()
    {
      var offsetHeight = this.offsetHeight;
      // First offsetHeight is made non-negative by negating both offsets together. When it is near
      // zero the sign of offsetWidth decides, so (-20, 0) becomes (20, 0).
      if (offsetHeight < 0 || (Calc.IsNearZero(offsetHeight) && this.offsetWidth < 0))
      {
        this.offsetWidth = this.offsetWidth * -1;
        this.offsetHeight = this.offsetHeight * -1;
      }
      if (Calc.IsNearValue(this.startWidth, this.endWidth) && Calc.IsNearValue(this.startHeight, this.endHeight))
      {
        if (Calc.IsNearValue(this.startWidth, this.startHeight))
        {
          // Equal square ends with an offset along one axis only keep the larger magnitude in
          // offsetWidth and a zero offsetHeight, so (0, 50) becomes (50, 0). Any other offset here
          // just gets a non-negative offsetWidth.
          if (Calc.IsNearZero(this.offsetWidth * this.offsetHeight))
          {
            this.offsetWidth = System.Math.Max(System.Math.Abs(this.offsetWidth), System.Math.Abs(this.offsetHeight));
            this.offsetHeight = 0;
          }
          else
          {
            var offsetWidth = this.offsetWidth;
            if (offsetWidth < 0)
            {
              this.offsetWidth = offsetWidth * -1;
            }
          }
        }
        else
        {
          var offsetWidth = this.offsetWidth;
          if (offsetWidth < 0)
          {
            this.offsetWidth = offsetWidth * -1;
          }
        }
      }
      else if (!Calc.IsNearValue(this.startWidth, this.endHeight) || !Calc.IsNearValue(this.startHeight, this.endWidth))
      {
        if (Calc.IsNearValue(this.startWidth, this.startHeight) && Calc.IsNearValue(this.endWidth, this.endHeight))
        {
          if (this.offsetWidth <= 0)
          {
            Calc.Swap(ref this.offsetWidth, ref this.offsetHeight);
            this.offsetHeight = this.offsetHeight * -1;
          }
        }
      }
    }
  }
}
