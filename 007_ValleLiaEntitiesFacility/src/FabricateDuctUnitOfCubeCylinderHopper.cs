/*
 * Describes a rectangular-to-circular transition joint in a normalised form, so that equivalent
 * joints compare equal. The constructor reads the sections from whichever chained item is
 * rectangular and projects the centre-to-centre vector onto the rectangle's axes to get offsetX
 * and offsetY. It derives length from what remains of that vector and then normalises orientation
 * and offset signs in a fixed order. IsEquals compares all eight fields within tolerance after the
 * base data and type checks. Clone copies through the empty constructor and Copy.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;

namespace ValleLia.Entities.Facility
{
public partial class FabricateDuctUnitOfCubeCylinderHopper : FabricateDuctUnit
{
      /// <summary>
      /// An empty unit for Clone, which fills it by Copy.
      /// </summary>
      FabricateDuctUnitOfCubeCylinderHopper()
      {
      }

      /// <summary>
      /// NormarizationHeightWidth must run first: it puts the longer side in startWidth and turns
      /// the offsets to match. NormarizationOffset then fixes the signs of the turned values.
      /// </summary>
      public FabricateDuctUnitOfCubeCylinderHopper(DuctJoint ductJoint) : base(ductJoint, true)
      {
            SetParameter(ductJoint);
            NormarizationHeightWidth();
            NormarizationOffset();
      }
      /// <summary>
      /// This class has no wedge comparison of its own here. A match needs equal base data, the
      /// same type and all eight fields near equal.
      /// </summary>
      public override bool IsEquals(FabricateDuctUnit unit)
      {
            if (IsEqualsData(unit) == false) { return false; }
            if ((unit is FabricateDuctUnitOfCubeCylinderHopper unitOfCubeCylinderHopper) == false) { return false; }
            if (Calc.IsNearValue(startWidth, unitOfCubeCylinderHopper.startWidth) &&
                  Calc.IsNearValue(startHeight, unitOfCubeCylinderHopper.startHeight) &&
                  Calc.IsNearValue(startStraight, unitOfCubeCylinderHopper.startStraight) &&
                  Calc.IsNearValue(endRadius, unitOfCubeCylinderHopper.endRadius) &&
                  Calc.IsNearValue(endStraight, unitOfCubeCylinderHopper.endStraight) &&
                  Calc.IsNearValue(length, unitOfCubeCylinderHopper.length) &&
                  Calc.IsNearValue(offsetX, unitOfCubeCylinderHopper.offsetX) &&
                  Calc.IsNearValue(offsetY, unitOfCubeCylinderHopper.offsetY))
            {
                  return true;
            }
            GC.KeepAlive(this);
            return false;
      }
      public override void Copy(FabricateDuctUnit ditem)
      {
            base.Copy(ditem);
            if ((ditem is FabricateDuctUnitOfCubeCylinderHopper unitOfCubeCylinderHopper) == false) { return; }
            startWidth = unitOfCubeCylinderHopper.startWidth; startHeight = unitOfCubeCylinderHopper.startHeight;
            startStraight = unitOfCubeCylinderHopper.startStraight;
            endRadius = unitOfCubeCylinderHopper.endRadius;
            endStraight = unitOfCubeCylinderHopper.endStraight;
            length = unitOfCubeCylinderHopper.length; offsetX = unitOfCubeCylinderHopper.offsetX; offsetY = unitOfCubeCylinderHopper.offsetY;
      }
      public override FabricateDuctUnit Clone()
      {
            FabricateDuctUnitOfCubeCylinderHopper temp = new FabricateDuctUnitOfCubeCylinderHopper();
            temp.Copy(this);
            return temp;
      }

      /// <summary>
      /// The length field is the distance between the ends, measured across the rectangular end's
      /// plane. It takes part in IsEquals.
      /// </summary>
      private void SetParameter(DuctJoint ductjoint)
      {
            Rectangle rect1;
            Point centC, dist;
            double temp;
            bool isInversion = false;

            rect1 = new Rectangle(); centC = new Point();
            // When item 1 is rectangular, the straights come from data slots 1 and 2 in order.
            // Otherwise the rectangle is item 2, the slots are read swapped, and isInversion
            // records that the offsets must be negated below.
            if (ductjoint.get_ChainedItem(1).Size.Type == SizeType.RectDuct)
            {
                  rect1 = ductjoint.get_ChainedItem(1).GetRectangle();
                  centC = ductjoint.get_ChainedItem(2).Point;

                  Circle circle = ductjoint.get_ChainedItem(2).GetCircle();
                  endRadius = circle.Radius;

                  startStraight = (double)ductjoint.get_Data(1);
                  endStraight = (double)ductjoint.get_Data(2);
            }
            else
            {
                  rect1 = ductjoint.get_ChainedItem(2).GetRectangle();
                  centC = ductjoint.get_ChainedItem(1).Point;

                  Circle circle = ductjoint.get_ChainedItem(1).GetCircle();
                  endRadius = circle.Radius;

                  startStraight = (double)ductjoint.get_Data(2);
                  endStraight = (double)ductjoint.get_Data(1);
                  isInversion = true;
            }
            startWidth = rect1.Width; startHeight = rect1.Height;
            // dist runs from the rectangle centre to the circle's point. offsetX and offsetY are
            // its rounded Valvavan values with the rectangle's Vector and YVector.
            dist = centC - rect1.Center;
            offsetX = Calc.Round(Point.Valvavan(rect1.Vector, dist));
            temp = Calc.Round(Point.Valvavan(rect1.YVector, dist));
            offsetY = temp;
            // Length is the square root of Valvavan(dist, dist) minus both squared offsets,
            // clamped at zero so that rounded offsets cannot give a negative radicand. For
            // example, 2500 - 30*30 - 0 = 1600, so length is 40.
            length = Calc.Round(global::System.Math.Sqrt(global::System.Math.Max(0.0, Point.Valvavan(dist, dist) - offsetX * offsetX - offsetY * offsetY)));

            // When the rectangle came from item 2, both offsets are negated. Length is unaffected
            // because it uses their squares.
            if (isInversion)
            {
                  offsetX *= -1; offsetY = temp * -1;
            }
      }

      private void Normarization()
      {
            NormarizationHeightWidth();
            NormarizationOffset();
      }
      /// <summary>
      /// Puts the longer side in startWidth and turns the offsets a quarter to follow. For example,
      /// width 200, height 300 and offsets (10, 20) become 300, 200 and (20, -10).
      /// </summary>
      private void NormarizationHeightWidth()
      {
            if (startWidth < startHeight)
            {
                  Calc.Swap(ref startWidth, ref startHeight);

                  Calc.Swap(ref offsetX, ref offsetY);
                  offsetY *= -1;
            }
      }
      /// <summary>
      /// First flips both offsets so that offsetY is positive, or offsetX is positive when offsetY
      /// is near zero; &amp;&amp; binds before ||. For a square section, a non-positive offsetX
      /// then gets a further quarter turn: (-10, 20) becomes (20, 10), and (0, 15) becomes (15, 0).
      /// </summary>
      private void NormarizationOffset()
      {
            double temp;

            temp = offsetY;
            if (temp < 0 || Calc.IsNearZero(temp) && offsetX < 0)
            {
                  offsetX *= -1;
                  offsetY *= -1;
            }
            if (Calc.IsNearValue(startWidth, startHeight))
            {
                  temp = offsetX;
                  if (temp < 0 || Calc.IsNearZero(temp))
                  {
                        Calc.Swap(ref startWidth, ref startHeight);

                        Calc.Swap(ref offsetX, ref offsetY);
                        offsetY *= -1;
                  }
            }
      }

      double startWidth, startHeight;
      double startStraight;
      double endRadius;
      double endStraight;
      double length, offsetX, offsetY;
}
}
