/*
 * Reads a duct joint that splits one start into two branches, and keeps the start size plus each
 * branch's size, angle, radii, split width and offsets so that units can be compared and
 * duplicated. The public constructor passes the joint to the base and fills the fields in
 * SetParameter. The start comes from chained item 3 and the branches from items 1 and 2, with
 * values also taken from numbered data slots. NormarizationStartEnd then decides, by a fixed order
 * of tests, which branch is stored first, and IsEquals compares the stored values with
 * Calc.IsNearValue. Clone builds an empty instance and fills it through Copy.
 */
using ValleLia.Entities.Facility;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
    public partial class FabricateDuctUnitOfSeparater : FabricateDuctUnit
    {
        /// <summary>
        /// An empty unit for Clone, which fills it by Copy.
        /// </summary>
        FabricateDuctUnitOfSeparater()
        {
        }

        private double startWidth;
        private double startHeight;
        private double branch1Width;
        private double branch1Height;
        /// <summary>
        /// Each branch angle is measured between that branch's normal and the negated start normal.
        /// </summary>
        private double branch1Angle;
        /// <summary>
        /// The inside radii are compared only when elbowType does not begin with 'L'; the outside
        /// radii are always compared.
        /// </summary>
        private double branch1InsideCurveRadius;
        private double branch1OutsideCurveRadius;
        /// <summary>
        /// The split widths come from GetSplitWidth(1) and GetSplitWidth(2).
        /// </summary>
        private double branch1SeparateWidth;
        private double branch2Width;
        private double branch2Height;
        private double branch2Angle;
        private double branch2InsideCurveRadius;
        private double branch2OutsideCurveRadius;
        private double branch2SeparateWidth;
        /// <summary>
        /// Each branch center minus the start center: X along the negated start normal, Y along vz
        /// and Z along vyNormal. Both branches use one frame built from branch 1's normal, and a
        /// swap negates Y and Z.
        /// </summary>
        private double branch1OffsetX;
        private double branch1OffsetY;
        private double branch1OffsetZ;
        private double branch2OffsetX;
        private double branch2OffsetY;
        private double branch2OffsetZ;
        /// <summary>
        /// Read from data slot 0; its first character decides whether the inside radii take part in
        /// IsEquals.
        /// </summary>
        private string elbowType;
        public FabricateDuctUnitOfSeparater(DuctJoint ductJoint)
              : base(ductJoint, true)
        {
            // SetParameter must run first because the ordering reads every branch field it sets.
            SetParameter(ductJoint);
            NormarizationStartEnd();
        }
        public override bool IsEquals(FabricateDuctUnit unit)
        {
            if (!IsEqualsData(unit)) return false;
            FabricateDuctUnitOfSeparater du = unit as FabricateDuctUnitOfSeparater;
            if (null == du) return false;
            if (elbowType != du.elbowType) return false;
            if (Calc.IsNearValue(startWidth, du.startWidth)
                && Calc.IsNearValue(startHeight, du.startHeight)
                && Calc.IsNearValue(branch1Width, du.branch1Width)
              && Calc.IsNearValue(branch1Height, du.branch1Height)
              && Calc.IsNearValue(branch1Angle, du.branch1Angle)
              && Calc.IsNearValue(branch1OutsideCurveRadius, du.branch1OutsideCurveRadius)
              && Calc.IsNearValue(branch1SeparateWidth, du.branch1SeparateWidth)
              && Calc.IsNearValue(branch2Width, du.branch2Width)
              && Calc.IsNearValue(branch2Height, du.branch2Height)
              && Calc.IsNearValue(branch2Angle, du.branch2Angle)
              && Calc.IsNearValue(branch2OutsideCurveRadius, du.branch2OutsideCurveRadius)
              && Calc.IsNearValue(branch2SeparateWidth, du.branch2SeparateWidth)
              && Calc.IsNearValue(branch1OffsetX, du.branch1OffsetX)
              && Calc.IsNearValue(branch1OffsetY, du.branch1OffsetY)
              && Calc.IsNearValue(branch1OffsetZ, du.branch1OffsetZ)
              && Calc.IsNearValue(branch2OffsetX, du.branch2OffsetX)
              && Calc.IsNearValue(branch2OffsetY, du.branch2OffsetY)
              && Calc.IsNearValue(branch2OffsetZ, du.branch2OffsetZ))
            {
                // The inside radii are checked only after all the other fields match, and are
                // skipped for elbow types beginning with 'L'.
                if (elbowType[0] != 'L')
                {
                    if (!Calc.IsNearValue(branch1InsideCurveRadius, du.branch1InsideCurveRadius)) return false;
                    if (!Calc.IsNearValue(branch2InsideCurveRadius, du.branch2InsideCurveRadius)) return false;
                }
                return true;
            }
            return false;
        }
        public override void Copy(FabricateDuctUnit ditem)
        {
            // The base part is copied even when ditem is another unit type, but the fields below
            // are copied only from a FabricateDuctUnitOfSeparater.
            base.Copy(ditem);
            FabricateDuctUnitOfSeparater du = ditem as FabricateDuctUnitOfSeparater;
            if (null != du)
            {
                startWidth = du.startWidth;
                startHeight = du.startHeight;
                branch1Width = du.branch1Width;
                branch1Height = du.branch1Height;
                branch1Angle = du.branch1Angle;
                branch1InsideCurveRadius = du.branch1InsideCurveRadius;
                branch1OutsideCurveRadius = du.branch1OutsideCurveRadius;
                branch1SeparateWidth = du.branch1SeparateWidth;
                branch2Width = du.branch2Width;
                branch2Height = du.branch2Height;
                branch2Angle = du.branch2Angle;
                branch2InsideCurveRadius = du.branch2InsideCurveRadius;
                branch2OutsideCurveRadius = du.branch2OutsideCurveRadius;
                branch2SeparateWidth = du.branch2SeparateWidth;
                branch1OffsetX = du.branch1OffsetX;
                branch1OffsetY = du.branch1OffsetY;
                branch1OffsetZ = du.branch1OffsetZ;
                branch2OffsetX = du.branch2OffsetX;
                branch2OffsetY = du.branch2OffsetY;
                branch2OffsetZ = du.branch2OffsetZ;
                elbowType = du.elbowType;
            }
        }
        public override FabricateDuctUnit Clone()
        {
            // The empty instance holds defaults until Copy fills every field.
            FabricateDuctUnitOfSeparater du = new FabricateDuctUnitOfSeparater();
            du.Copy(this);
            return du;
        }
        private void SetParameter(DuctJoint ductJoint)
        {
            var entity2 = ductJoint.get_ChainedItem(1);
            var entity3 = ductJoint.get_ChainedItem(2);
            var entity4 = ductJoint.get_ChainedItem(3);
            // Here the start rectangle is chained item 3, and items 1 and 2 are the two branches.
            Rectangle rtCenter = entity4.GetRectangle();
            Rectangle rtBrunch1 = entity2.GetRectangle();
            Rectangle rtBrunch2 = entity3.GetRectangle();

            startWidth = rtCenter.Width;
            startHeight = rtCenter.Height;
            branch1Width = rtBrunch1.Width;
            branch1Height = rtBrunch1.Height;
            Point startTocNormal = -rtCenter.Normal;
            branch1Angle = rtBrunch1.Normal.Angle(startTocNormal);

            branch2Width = rtBrunch2.Width;
            branch2Height = rtBrunch2.Height;
            Point startTocNormal2 = -rtCenter.Normal;
            branch2Angle = rtBrunch2.Normal.Angle(startTocNormal2);

            // The frame is seeded from branch 1's normal only: vyNormal is vcDirection crossed
            // with it, and vz is vyNormal crossed with vcDirection. Branch 2's offsets are
            // measured in the same frame.
            Point vcDirection = -rtCenter.Normal;
            Point vxNormal = Point.Cross(vcDirection, rtBrunch1.Normal);
            Point vyNormal = vxNormal.UnitVector();
            Point vzNormal = Point.Cross(vyNormal, vcDirection);
            Point vz = vzNormal.UnitVector();


            Point firstOffsetXrC = rtBrunch1.Center - rtCenter.Center;
            branch1OffsetX = Point.Valvavan(firstOffsetXrC, vcDirection);
            Point firstOffsetYrC = rtBrunch1.Center - rtCenter.Center;
            branch1OffsetY = Point.Valvavan(firstOffsetYrC, vz);
            Point firstOffsetZrC = rtBrunch1.Center - rtCenter.Center;
            branch1OffsetZ = Point.Valvavan(firstOffsetZrC, vyNormal);


            Point secondOffsetXrC = rtBrunch2.Center - rtCenter.Center;
            branch2OffsetX = Point.Valvavan(secondOffsetXrC, vcDirection);
            Point secondOffsetYrC = rtBrunch2.Center - rtCenter.Center;
            branch2OffsetY = Point.Valvavan(secondOffsetYrC, vz);
            Point secondOffsetZrC = rtBrunch2.Center - rtCenter.Center;
            branch2OffsetZ = Point.Valvavan(secondOffsetZrC, vyNormal);

            // Branch 1's inside radius comes from slot 3, capped at the smaller of slots 10 and
            // 11. Example: with slots 10 and 11 at 200 and 150, a request of 0 or 180 becomes 150,
            // while 100 stays 100.
            double heightCX2 = (double)ductJoint.get_Data(11);
            double maxRC1 = System.Math.Min((double)ductJoint.get_Data(10), heightCX2);
            double RC1 = (double)ductJoint.get_Data(3);
            double radiusCR1 = RC1;
            branch1InsideCurveRadius = RC1;
            if (radiusCR1 == 0.0 || radiusCR1 > maxRC1)
            {
                branch1InsideCurveRadius = maxRC1;
            }

            // Branch 2 follows the same rule, with slot 5 capped by slots 12 and 13.
            double heightCX4 = (double)ductJoint.get_Data(13);
            double maxRC2 = System.Math.Min((double)ductJoint.get_Data(12), heightCX4);
            double RC2 = (double)ductJoint.get_Data(5);
            double radiusCR2 = RC2;
            branch2InsideCurveRadius = RC2;
            if (radiusCR2 == 0.0 || radiusCR2 > maxRC2)
            {
                branch2InsideCurveRadius = maxRC2;
            }

            // The casts expect slot 0 to hold a string and the numbered slots to hold doubles.
            elbowType = (string)ductJoint.get_Data(0);
            branch1SeparateWidth = ductJoint.GetSplitWidth(1);
            branch2SeparateWidth = ductJoint.GetSplitWidth(2);

            // The outside-radius cap uses the already clamped inside radius and the split width,
            // so this block must follow both. The cap is the smallest of branch width plus slot
            // 10, slot 11 plus split width, and the larger of width and split width plus the
            // inside radius.
            double heightCX1 = (double)ductJoint.get_Data(10);
            double widthOffset1 = rtBrunch1.Width + heightCX1;
            double heightCX3 = (double)ductJoint.get_Data(11);
            double splitWidth1 = branch1SeparateWidth;
            double widthOffset2 = heightCX3 + splitWidth1;
            double maxDimW1 = branch1InsideCurveRadius;
            double maxDimB1 = System.Math.Max(rtBrunch1.Width, splitWidth1) + maxDimW1;



            double maxCRW1 = System.Math.Min(widthOffset1, widthOffset2);
            maxCRW1 = System.Math.Min(maxCRW1, maxDimB1);
            // Example: width 300, slot 10 at 200, slot 11 at 150, split 100 and inside radius 150
            // give min(500, 250, 450) = 250, so a slot 4 value of 0 or 400 becomes 250.
            double CRH1 = (double)ductJoint.get_Data(4);
            double CRr1 = CRH1;
            branch1OutsideCurveRadius = CRH1;
            if (CRr1 == 0.0 || CRr1 > maxCRW1)
            {
                branch1OutsideCurveRadius = maxCRW1;
            }

            // Branch 2 uses the same cap, built from slots 12 and 13, its own split width and its
            // clamped inside radius, with the request taken from slot 6.
            double heightCX12 = (double)ductJoint.get_Data(12);
            double widthOffset12 = rtBrunch2.Width + heightCX12;
            double heightCX13 = (double)ductJoint.get_Data(13);
            double splitWidth2 = branch2SeparateWidth;
            double widthOffset22 = heightCX13 + splitWidth2;
            double maxDimW2 = branch2InsideCurveRadius;
            double maxDimB2 = System.Math.Max(rtBrunch2.Width, splitWidth2) + maxDimW2;



            double maxCRW2 = System.Math.Min(widthOffset12, widthOffset22);
            maxCRW2 = System.Math.Min(maxCRW2, maxDimB2);
            double CRH2 = (double)ductJoint.get_Data(6);
            double CRr2 = CRH2;
            branch2OutsideCurveRadius = CRH2;
            if (CRr2 == 0.0 || CRr2 > maxCRW2)
            {
                branch2OutsideCurveRadius = maxCRW2;
            }
        }
        /// <summary>
        /// Runs the same single step as the constructor.
        /// </summary>
        private void Normarization()
        {
            NormarizationStartEnd();
        }
        private void NormarizationStartEnd()
        {
            // The tests run in a fixed priority: width, height, inside radius, outside radius,
            // angle, then split width. The first pair that differs decides, and a swap happens
            // when branch 1 holds the smaller value, so branch 1 ends with the larger one. For
            // example, widths 200 and 300 swap, while equal widths fall through to the heights.
            bool swapFlag = false;
            if (!Calc.IsNearValue(branch1Width, branch2Width))
            {
                swapFlag = (branch1Width < branch2Width);
            }
            else if (!Calc.IsNearValue(branch1Height, branch2Height))
            {
                swapFlag = (branch1Height < branch2Height);
            }
            else if (!Calc.IsNearValue(branch1InsideCurveRadius, branch2InsideCurveRadius))
            {
                swapFlag = (branch1InsideCurveRadius < branch2InsideCurveRadius);
            }
            else if (!Calc.IsNearValue(branch1OutsideCurveRadius, branch2OutsideCurveRadius))
            {
                swapFlag = (branch1OutsideCurveRadius < branch2OutsideCurveRadius);
            }
            else if (!Calc.IsNearValue(branch1Angle, branch2Angle))
            {
                swapFlag = (branch1Angle < branch2Angle);
            }
            else if (!Calc.IsNearValue(branch1SeparateWidth, branch2SeparateWidth))
            {
                swapFlag = (branch1SeparateWidth < branch2SeparateWidth);
            }
            else if (!Calc.IsNearZero(branch1OffsetZ) && branch1OffsetZ < 0.0 ||
                     Calc.IsNearZero(branch1OffsetZ) && !Calc.IsNearZero(branch2OffsetZ) && branch2OffsetZ < 0.0)
            {
                swapFlag = true;
            }
            // Every paired branch field is exchanged, and then Y and Z of both branches change
            // sign while X is kept. The start fields and elbowType are left untouched.
            if (swapFlag)
            {
                Calc.Swap(ref branch1Width, ref branch2Width);
                Calc.Swap(ref branch1Height, ref branch2Height);
                Calc.Swap(ref branch1Angle, ref branch2Angle);
                Calc.Swap(ref branch1InsideCurveRadius, ref branch2InsideCurveRadius);
                Calc.Swap(ref branch1OutsideCurveRadius, ref branch2OutsideCurveRadius);
                Calc.Swap(ref branch1SeparateWidth, ref branch2SeparateWidth);
                Calc.Swap(ref branch1OffsetX, ref branch2OffsetX);
                Calc.Swap(ref branch1OffsetY, ref branch2OffsetY);
                Calc.Swap(ref branch1OffsetZ, ref branch2OffsetZ);
                // Example: branch 1 with Y 10 and Z 40, and branch 2 with Y -10 and Z -60, end as
                // branch 1 with Y 10 and Z 60, and branch 2 with Y -10 and Z -40.
                branch1OffsetY = branch1OffsetY * -1.0;
                branch1OffsetZ = branch1OffsetZ * -1.0;
                branch2OffsetY = branch2OffsetY * -1.0;
                branch2OffsetZ = branch2OffsetZ * -1.0;
            }
        }
    }
}
