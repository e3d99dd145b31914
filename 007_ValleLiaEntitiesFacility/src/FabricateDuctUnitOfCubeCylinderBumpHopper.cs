/*
 * Builds a comparable description of a joint between a rectangular duct and a circular duct that
 * has a bump. The constructor takes whichever chained end is rectangular as the start and reads
 * the radius and centre point from the circular end. It takes the length, tumor and short pipe
 * length from the joint data, derives a Y offset, and then normalises the offset's sign. IsEquals
 * and IsWedgeEquals check the base data and the type before comparing fields within tolerance.
 * Clone relies on the private empty constructor followed by Copy.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;

namespace ValleLia.Entities.Facility
{
public partial class FabricateDuctUnitOfCubeCylinderBumpHopper : FabricateDuctUnit
{
      /// <summary>
      /// An empty unit for Clone, which fills it by Copy.
      /// </summary>
      FabricateDuctUnitOfCubeCylinderBumpHopper()
      {
      }

      /// <summary>
      /// SetParameter must fill tumor and offsetY before NormarizationOffset reads them.
      /// </summary>
      public FabricateDuctUnitOfCubeCylinderBumpHopper(DuctJoint ductJoint) : base(ductJoint, true)
      {
            SetParameter(ductJoint);
            NormarizationOffset();
      }

      /// <summary>
      /// All seven doubles must be near equal under Calc.IsNearValue; this class has no extra flag
      /// to compare.
      /// </summary>
      private bool IsEquals(FabricateDuctUnitOfCubeCylinderBumpHopper unitOfCubeCylinderBumpHopper)
      {
            if (Calc.IsNearValue(startWidth, unitOfCubeCylinderBumpHopper.startWidth) &&
                  Calc.IsNearValue(startHeight, unitOfCubeCylinderBumpHopper.startHeight) &&
                  Calc.IsNearValue(endRadius, unitOfCubeCylinderBumpHopper.endRadius) &&
                  Calc.IsNearValue(length, unitOfCubeCylinderBumpHopper.length) &&
                  Calc.IsNearValue(tumor, unitOfCubeCylinderBumpHopper.tumor) &&
                  Calc.IsNearValue(shortPipeLength, unitOfCubeCylinderBumpHopper.shortPipeLength) &&
                  Calc.IsNearValue(offsetY, unitOfCubeCylinderBumpHopper.offsetY))
            {
                  return true;
            }
            GC.KeepAlive(this);
            return false;
      }
      public override bool IsEquals(FabricateDuctUnit unit)
      {
            if (IsEqualsData(unit) == false) { return false; }
            if ((unit is FabricateDuctUnitOfCubeCylinderBumpHopper unitOfCubeCylinderBumpHopper) == false) { return false; }
            return IsEquals(unitOfCubeCylinderBumpHopper);
      }
      /// <summary>
      /// Needs matching base data, the same type and isParallel true. Under isInversion, only a
      /// unit whose tumor is near zero can go on to the field comparison.
      /// </summary>
      public override bool IsWedgeEquals(FabricateDuctUnit ditem, bool isParallel, bool isInversion)
      {
            if (IsEqualsData(ditem) == false) { return false; }
            if ((ditem is FabricateDuctUnitOfCubeCylinderBumpHopper itemOfBumpHoppet) == false) { return false; }
            if (isParallel == false) { return false; }
            if (isInversion && Calc.IsNearZero(tumor) == false)
            {
                  GC.KeepAlive(this);
                  return false;
            }
            return IsEquals(itemOfBumpHoppet);
      }
      public override void Copy(FabricateDuctUnit ditem)
      {
            // Only the base part is copied when ditem is another type; the radius and the other
            // specific fields keep their current values.
            base.Copy(ditem);
            if ((ditem is FabricateDuctUnitOfCubeCylinderBumpHopper unitOfCubeCylinderBumpHopper) == false) { return; }
            startWidth = unitOfCubeCylinderBumpHopper.startWidth; startHeight = unitOfCubeCylinderBumpHopper.startHeight;
            endRadius = unitOfCubeCylinderBumpHopper.endRadius;
            length = unitOfCubeCylinderBumpHopper.length;
            tumor = unitOfCubeCylinderBumpHopper.tumor;
            shortPipeLength = unitOfCubeCylinderBumpHopper.shortPipeLength;
            offsetY = unitOfCubeCylinderBumpHopper.offsetY;
      }
      public override FabricateDuctUnit Clone()
      {
            FabricateDuctUnitOfCubeCylinderBumpHopper temp = new FabricateDuctUnitOfCubeCylinderBumpHopper();
            temp.Copy(this);
            return temp;
      }

      private void SetParameter(DuctJoint ductjoint)
      {
            Rectangle rect1;
            Point centC;

            rect1 = new Rectangle(); centC = new Point();
            // The chained items may come in either order. When item 1 is a rectangular duct it
            // gives the start rectangle and item 2 gives the circle; otherwise the roles are
            // swapped. Either way, the same start rectangle, end radius and circle centre result.
            if (ductjoint.get_ChainedItem(1).Size.Type == SizeType.RectDuct)
            {
                  rect1 = ductjoint.get_ChainedItem(1).GetRectangle();
                  Circle circle2 = ductjoint.get_ChainedItem(2).GetCircle();
                  endRadius = circle2.Radius;
                  centC = ductjoint.get_ChainedItem(2).Point;
            }
            else
            {
                  rect1 = ductjoint.get_ChainedItem(2).GetRectangle();
                  Circle circle1 = ductjoint.get_ChainedItem(1).GetCircle();
                  endRadius = circle1.Radius;
                  centC = ductjoint.get_ChainedItem(1).Point;
            }
            startWidth = rect1.Width; startHeight = rect1.Height;
            // The short pipe length comes from data slot 3 here, not from slot 2 as in the
            // rectangular bump hopper.
            length = (double)ductjoint.get_Data(0);
            tumor = (double)ductjoint.get_Data(1);
            shortPipeLength = (double)ductjoint.get_Data(3);
            ductThickness = 0.0;

            // The offset is measured from the bump item's rectangle centre to the circular end's
            // point, as a Valvavan value along the start rectangle's YVector.
            Rectangle bumpRect = ductjoint.GetBumpChainItem().GetRectangle();
            Point yvec = rect1.YVector;
            Point dist = centC - bumpRect.Center;
            offsetY = Point.Valvavan(dist, yvec);
            GC.KeepAlive(this);
      }

      private void Normarization()
      {
            NormarizationOffset();
      }
      /// <summary>
      /// offsetY is made non-negative only when tumor is near zero. For example, tumor 0 with
      /// offsetY -8 gives 8, but tumor 5 keeps -8.
      /// </summary>
      private void NormarizationOffset()
      {
            if (Calc.IsNearZero(tumor))
            {
                  double temp = offsetY;
                  if (temp < 0)
                  {
                        offsetY = temp * -1;
                  }
            }
      }

      double startWidth, startHeight;
      double endRadius;
      double length, tumor, shortPipeLength;
      double offsetY;
}
}
