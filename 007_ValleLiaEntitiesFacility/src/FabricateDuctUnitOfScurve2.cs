/*
 * Describes an S-curve duct between two rectangular sections in a canonical form. This lets joints
 * that differ only in which end comes first, by a quarter turn or by mirroring compare equal. The
 * constructor reads both sections, the straight lengths and the centre offset projected on the
 * start section's axes. It then runs four normalisations in a fixed order, each of which may swap
 * the ends, turn the offsets or flip their signs. IsEquals compares all nine fields within
 * tolerance after the base data and type checks, and Clone copies through the empty constructor
 * and Copy.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;

namespace ValleLia.Entities.Facility
{
public partial class FabricateDuctUnitOfScurve2 : FabricateDuctUnit
{
      /// <summary>
      /// An empty unit for Clone, which fills it by Copy.
      /// </summary>
      FabricateDuctUnitOfScurve2()
      {
      }

      /// <summary>
      /// The order is significant. The start/end and width/height steps rearrange sizes and
      /// offsets, the straight step breaks ties, and NormarizationOffset fixes the signs last so
      /// that no later swap undoes them.
      /// </summary>
      public FabricateDuctUnitOfScurve2(DuctJoint ductJoint) : base(ductJoint, true)
      {
            SetParameter(ductJoint);
            NormarizationStartEnd();
            NormarizationHeightWidth();
            NormarizationStraight();
            NormarizationOffset();
      }
      public override bool IsEquals(FabricateDuctUnit unit)
      {
            if (IsEqualsData(unit) == false) { return false; }
            if ((unit is FabricateDuctUnitOfScurve2 unitOfScurve) == false) { return false; }
            if (Calc.IsNearValue(startWidth, unitOfScurve.startWidth) &&
                  Calc.IsNearValue(startHeight, unitOfScurve.startHeight) &&
                  Calc.IsNearValue(startStraight, unitOfScurve.startStraight) &&
                  Calc.IsNearValue(endWidth, unitOfScurve.endWidth) &&
                  Calc.IsNearValue(endHeight, unitOfScurve.endHeight) &&
                  Calc.IsNearValue(endStraight, unitOfScurve.endStraight) &&
                  Calc.IsNearValue(length, unitOfScurve.length) &&
                  Calc.IsNearValue(offsetX, unitOfScurve.offsetX) &&
                  Calc.IsNearValue(offsetY, unitOfScurve.offsetY))
            {
                  return true;
            }
            GC.KeepAlive(this);
            return false;
      }
      public override void Copy(FabricateDuctUnit ditem)
      {
            base.Copy(ditem);
            if ((ditem is FabricateDuctUnitOfScurve2 unitOfScurve) == false) { return; }
            startWidth = unitOfScurve.startWidth; startHeight = unitOfScurve.startHeight;
            startStraight = unitOfScurve.startStraight; endWidth = unitOfScurve.endWidth; endHeight = unitOfScurve.endHeight; endStraight = unitOfScurve.endStraight;
            length = unitOfScurve.length; offsetX = unitOfScurve.offsetX; offsetY = unitOfScurve.offsetY;
      }
      public override FabricateDuctUnit Clone()
      {
            FabricateDuctUnitOfScurve2 temp = new FabricateDuctUnitOfScurve2();
            temp.Copy(this);
            return temp;
      }

      private void SetParameter(DuctJoint ductjoint)
      {
            double temp;
            Point dist, norm;

            Rectangle rect1 = ductjoint.get_ChainedItem(1).GetRectangle();
            Rectangle rect2 = ductjoint.get_ChainedItem(2).GetRectangle();

            startWidth = rect1.Width; startHeight = rect1.Height; endWidth = rect2.Width; endHeight = rect2.Height;
            // When the two section vectors are roughly perpendicular (valvavan product within 0.1 of
            // zero), the end rectangle is turned a quarter relative to the start. Swapping the end
            // width and height then expresses both sections in the start's axes.
            if (Calc.IsNearZero(Point.Valvavan(rect1.Vector, rect2.Vector), 0.1))
            {
                  Calc.Swap(ref endWidth, ref endHeight);
            }
            // Data slots 0, 1 and 2 give the length, the start straight and the end straight.
            length = (double)ductjoint.get_Data(0); startStraight = (double)ductjoint.get_Data(1); endStraight = (double)ductjoint.get_Data(2);

            // offsetX and offsetY are the rounded Valvavan values of the start-to-end centre
            // vector with the start section's Vector and YVector.
            dist = rect2.Center - rect1.Center;

            temp = Point.Valvavan(rect1.Vector, dist); offsetX = Calc.Round(temp);
            norm = rect1.YVector;
            temp = Point.Valvavan(norm, dist); offsetY = Calc.Round(temp);
            GC.KeepAlive(this);
      }

      private void Normarization()
      {
            NormarizationStartEnd();
            NormarizationHeightWidth();
            NormarizationStraight();
            NormarizationOffset();
      }
      /// <summary>
      /// Picks which end is the start by comparing sizes with each side sorted longest first. The
      /// end with the longer long side becomes the start, or on a tie the one with the longer short
      /// side. For example, start 200x400 and end 500x300 sort to 400x200 and 500x300, so the ends
      /// swap. The exact-match clause also swaps 400x200 with 200x400, where the sorted sizes tie.
      /// A swap exchanges the sizes and straights and negates offsetY.
      /// </summary>
      private void NormarizationStartEnd()
      {
            double start_width, start_height, end_width, end_height;

            bool is_swap = false;
            start_width = startWidth; start_height = startHeight;
            end_width = endWidth; end_height = endHeight;

            if (start_width < start_height)
            {
                  Calc.Swap(ref start_width, ref start_height);
            }
            if (end_width < end_height)
            {
                  Calc.Swap(ref end_width, ref end_height);
            }
            if ((start_width < end_width) ||
                  Calc.IsNearValue(start_width, end_width) && (start_height < end_height))
            {
                  is_swap = true;
            }
            if (((startWidth == endHeight) && (startHeight == endWidth) && startWidth > startHeight) || is_swap)
            {
                  Calc.Swap(ref startWidth, ref endWidth);
                  Calc.Swap(ref startHeight, ref endHeight);
                  Calc.Swap(ref startStraight, ref endStraight);
                  offsetY *= -1;
            }
      }
      /// <summary>
      /// Makes the start wide rather than tall, or, when the start is square, makes the end wide.
      /// Both sections turn together, and the offsets turn a quarter, so (x, y) becomes (y, -x).
      /// </summary>
      private void NormarizationHeightWidth()
      {
            double start_width, start_height;

            start_width = startWidth; start_height = startHeight;
            if (start_width < start_height || Calc.IsNearValue(start_width, start_height) && (endWidth < endHeight))
            {
                  Calc.Swap(ref startWidth, ref startHeight);
                  Calc.Swap(ref endWidth, ref endHeight);

                  Calc.Swap(ref offsetX, ref offsetY);
                  offsetY *= -1;
            }
      }
      /// <summary>
      /// Puts the longer straight at the start when the sizes cannot decide. With equal sections
      /// the ends swap outright and offsetY is negated. With sections turned a quarter against each
      /// other, only the straights swap and the offsets turn a quarter instead.
      /// </summary>
      private void NormarizationStraight()
      {
            if (Calc.IsNearValue(startWidth, endWidth) && Calc.IsNearValue(startHeight, endHeight))
            {
                        if (startStraight < endStraight)
                        {
                              Calc.Swap(ref startWidth, ref endWidth);
                              Calc.Swap(ref startHeight, ref endHeight);
                              Calc.Swap(ref startStraight, ref endStraight);
                              offsetY *= -1;
                        }
            }
            else if (Calc.IsNearValue(startWidth, endHeight) && Calc.IsNearValue(startHeight, endWidth))
            {
                  if (startStraight < endStraight)
                  {
                        Calc.Swap(ref startStraight, ref endStraight);
                        Calc.Swap(ref offsetX, ref offsetY);
                        offsetY *= -1;
                  }
            }
      }
      /// <summary>
      /// First makes offsetY positive, or offsetX positive when offsetY is near zero.
      /// </summary>
      private void NormarizationOffset()
      {
            if (offsetY < 0 || Calc.IsNearZero(offsetY) && offsetX < 0)
            {
                  offsetX *= -1;
                  offsetY *= -1;
            }
            // For equal sections, a negative offsetX is cleared by swapping the straights. When
            // the sections are also square and one offset is near zero, only the larger absolute
            // value is kept, in offsetX; for example, (0, 25) becomes (25, 0).
            if (Calc.IsNearValue(startWidth, endWidth) && Calc.IsNearValue(startHeight, endHeight))
            {
                  if (Calc.IsNearValue(startWidth, startHeight))
                  {
                        if (Calc.IsNearZero(offsetX * offsetY))
                        {
                              double temp_x, temp_y;

                              temp_y = offsetY; temp_x = offsetX;
                              offsetX = System.Math.Max(System.Math.Abs(temp_x), System.Math.Abs(temp_y)); offsetY = 0;
                        }
                        else if (offsetX < 0)
                        {
                              Calc.Swap(ref startStraight, ref endStraight);
                              offsetX *= -1;
                        }
                  }
                  else if (offsetX < 0)
                  {
                        Calc.Swap(ref startStraight, ref endStraight);
                        offsetX *= -1;
                  }
            }
            else if (Calc.IsNearValue(startWidth, endHeight) && Calc.IsNearValue(startHeight, endWidth))
            {
            }
            else if (Calc.IsNearValue(startWidth, startHeight) && Calc.IsNearValue(endWidth, endHeight))
            {
                  if (offsetX <= 0)
                  {
                        Calc.Swap(ref offsetX, ref offsetY);
                        offsetY *= -1;
                  }
            }
            GC.KeepAlive(this);
      }

      double startWidth, startHeight;
      double startStraight;
      double endWidth, endHeight;
      double endStraight;
      double length, offsetX, offsetY;
}
}
