/*
 * Builds a comparable description of a bump-hopper duct joint. The constructor reads from the
 * DuctJoint the start and end section sizes, the length, tumor and short pipe length, a Y offset
 * and a Both flag, then normalises the sign of the offset. IsEquals and IsWedgeEquals first check
 * the base data through IsEqualsData and then the runtime type, and only after that compare every
 * field within Calc tolerance. Clone builds an empty instance through the private constructor and
 * fills it with Copy, so Copy must list the same fields that IsEquals compares.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;

namespace ValleLia.Entities.Facility
{
public partial class FabricateDuctUnitOfBumpHopper : FabricateDuctUnit
{
      /// <summary>
      /// An empty unit for Clone, which fills it by Copy.
      /// </summary>
      FabricateDuctUnitOfBumpHopper()
      {
      }

      /// <summary>
      /// Order matters here: SetParameter fills the raw fields, and NormarizationOffset then reads
      /// tumor and offsetY, so it has to run after them.
      /// </summary>
      public FabricateDuctUnitOfBumpHopper(DuctJoint ductJoint) : base(ductJoint, true)
      {
            SetParameter(ductJoint);
            NormarizationOffset();
      }
      /// <summary>
      /// Two units match only when all eight doubles are near each other under Calc.IsNearValue and
      /// typeBoth is identical. A new field must be added here and in Copy, or a clone will stop
      /// comparing equal to its source.
      /// </summary>
      private bool IsEquals(FabricateDuctUnitOfBumpHopper unitOfBumpHopper)
      {
            if (Calc.IsNearValue(startWidth, unitOfBumpHopper.startWidth) &&
                  Calc.IsNearValue(startHeight, unitOfBumpHopper.startHeight) &&
                  Calc.IsNearValue(endWidth, unitOfBumpHopper.endWidth) &&
                  Calc.IsNearValue(endHeight, unitOfBumpHopper.endHeight) &&
                  Calc.IsNearValue(length, unitOfBumpHopper.length) &&
                  Calc.IsNearValue(tumor, unitOfBumpHopper.tumor) &&
                  Calc.IsNearValue(shortPipeLength, unitOfBumpHopper.shortPipeLength) &&
                  Calc.IsNearValue(offsetY, unitOfBumpHopper.offsetY) &&
                  typeBoth == unitOfBumpHopper.typeBoth)
            {
                  return true;
            }
            return false;
      }
      public override bool IsEquals(FabricateDuctUnit unit)
      {
            if (IsEqualsData(unit) == false) { return false; }
            if ((unit is FabricateDuctUnitOfBumpHopper unitOfBumpHopper) == false) { return false; }
            return IsEquals(unitOfBumpHopper);
      }
      /// <summary>
      /// Matches only when the base data and the type agree and isParallel is true. With
      /// isInversion set, a unit whose tumor is not near zero never matches. When tumor is near
      /// zero, the inversion is ignored and the plain field comparison decides.
      /// </summary>
      public override bool IsWedgeEquals(FabricateDuctUnit ditem, bool isParallel, bool isInversion)
      {
            if (IsEqualsData(ditem) == false) { return false; }
            if ((ditem is FabricateDuctUnitOfBumpHopper itemOfBumpHoppet) == false) { return false; }
            if (isParallel == false) { return false; }
            if (isInversion && Calc.IsNearZero(tumor) == false)
            {
                  GC.KeepAlive(this);
                  return false;
            }
            return IsEquals(itemOfBumpHoppet);
      }
      /// <summary>
      /// The base part is always copied. The specific fields are copied only when ditem is also a
      /// bump hopper; otherwise they keep their current values.
      /// </summary>
      public override void Copy(FabricateDuctUnit ditem)
      {
            base.Copy(ditem);
            if ((ditem is FabricateDuctUnitOfBumpHopper unitOfBumpHopper) == false) { return; }
            startWidth = unitOfBumpHopper.startWidth; startHeight = unitOfBumpHopper.startHeight;
            endWidth = unitOfBumpHopper.endWidth; endHeight = unitOfBumpHopper.endHeight;
            length = unitOfBumpHopper.length;
            tumor = unitOfBumpHopper.tumor;
            shortPipeLength = unitOfBumpHopper.shortPipeLength;
            offsetY = unitOfBumpHopper.offsetY;
            typeBoth = unitOfBumpHopper.typeBoth;
      }
      public override FabricateDuctUnit Clone()
      {
            FabricateDuctUnitOfBumpHopper temp = new FabricateDuctUnitOfBumpHopper();
            temp.Copy(this);
            return temp;
      }

      private void SetParameter(DuctJoint ductJoint)
      {
            string bothType;
            Point dist, wide;
            Rectangle rect;
            // Chained item 1 supplies the start section and item 2 the end section.
            Rectangle rect1 = ductJoint.get_ChainedItem(1).GetRectangle();
            Rectangle rect2 = ductJoint.get_ChainedItem(2).GetRectangle();

            startWidth = rect1.Width; startHeight = rect1.Height;
            endWidth = rect2.Width; endHeight = rect2.Height;
            // If the end section is roughly perpendicular to the start (valvavan product within 0.1 of
            // zero), the end width and height are swapped into the start's axes.
            if (Calc.IsNearZero(Point.Valvavan(rect1.Vector, rect2.Vector), 0.1))
            {
                  Calc.Swap(ref endWidth, ref endHeight);
            }
            // Data slots 0, 1 and 2 hold the length, tumor and short pipe length; slot 6 is read
            // below for the Both flag.
            length = (double)ductJoint.get_Data(0); tumor = (double)ductJoint.get_Data(1);
            shortPipeLength = (double)ductJoint.get_Data(2);

            rect = ductJoint.GetBumpChainItem().GetRectangle();
            wide = rect1.YVector;
            // offsetY is the Valvavan value of the vector from the bump centre to the end centre
            // with the start section's YVector.
            dist = rect2.Center - rect.Center;
            offsetY = Point.Valvavan(dist, wide);

            bothType = "Both";
            typeBoth = (string)ductJoint.get_Data(6) == bothType;

            GC.KeepAlive(this);
      }

      private void Normarization()
      {
            NormarizationOffset();
      }
      /// <summary>
      /// offsetY is made non-negative only when tumor is near zero. For example, with tumor 0 an
      /// offsetY of -12 becomes 12, while with tumor 5 it stays -12.
      /// </summary>
      private void NormarizationOffset()
      {
            double temp;

            if (Calc.IsNearZero(tumor))
            {
                  temp = offsetY;
                  if (temp < 0)
                  {
                        offsetY = temp * -1;
                  }
            }
      }

      double startWidth, startHeight;
      double endWidth, endHeight;
      double length, tumor, shortPipeLength;
      double offsetY;
      bool typeBoth;
}
}
