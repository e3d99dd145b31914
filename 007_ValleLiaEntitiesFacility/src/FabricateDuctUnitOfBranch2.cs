/*
 * Reads a duct joint with a start, a far end and one branch as three rectangles, and keeps their
 * sizes and offsets so that units can be compared and duplicated. The public constructor passes
 * the joint to the base, fills the fields in SetParameter, then applies the two "LR"
 * normalizations. SetParameter must run before them because they read length, branchOffsetX and
 * elbowType. IsEquals runs the base IsEqualsData, checks the type and elbowType, then compares the
 * fields with Calc.IsNearValue. Clone builds an empty instance and fills it through Copy.
 */
using ValleLia.Entities.Facility;
using ValleLia.Math;
namespace ValleLia.Entities.Facility
{
    public partial class FabricateDuctUnitOfBranch2 : FabricateDuctUnit
    {
        /// <summary>
        /// An empty unit for Clone, which fills it by Copy.
        /// </summary>
        FabricateDuctUnitOfBranch2()
        {
        }

        /// <summary>
        /// Width and height of chained item 1, the start rectangle, whose normal also seeds the
        /// axes used for every offset below.
        /// </summary>
        private double startWidth;
        private double startHeight;
        private double branchWidth;
        private double branchHeight;
        /// <summary>
        /// Measured with Point.Valvavan from the start center to chained item 2's center along the
        /// negated start normal; the LR normalizations mirror branchOffsetX against it.
        /// </summary>
        private double length;
        /// <summary>
        /// Branch center minus start center: X along the negated start normal, Y along vz and Z
        /// along vyNormal; for "LR" elbows X and Z are normalized after reading.
        /// </summary>
        private double branchOffsetX;
        private double branchOffsetY;
        private double branchOffsetZ;
        /// <summary>
        /// Read from data slot 0; "RR" and "SR" pick which extra fields IsEquals compares, and only
        /// "LR" triggers normalization.
        /// </summary>
        private string elbowType;
        /// <summary>
        /// Only "RR" units compare this value.
        /// </summary>
        private double insideCurveRadius;
        /// <summary>
        /// Only "SR" units compare lengthCX and lengthCY; each falls back to its cap when zero or
        /// above it.
        /// </summary>
        private double lengthCX;
        private double lengthCY;
        public FabricateDuctUnitOfBranch2(DuctJoint ductJoint)
              : base(ductJoint, true)
        {
            SetParameter(ductJoint);
            // StartEnd runs before BranchOffsetZ because it may rewrite branchOffsetX, which the Z
            // step tests for the centered case.
            NormarizationStartEnd();
            NormarizationBranchOffsetZ();
        }
        public override bool IsEquals(FabricateDuctUnit unit)
        {
            if (!IsEqualsData(unit)) return false;
            FabricateDuctUnitOfBranch2 du = unit as FabricateDuctUnitOfBranch2;
            if (null == du) return false;
            if (elbowType != du.elbowType) return false;
            // For elbow types other than "RR" and "SR", the radius and both lengths are ignored,
            // so units that differ only there still count as equal.
            if (elbowType == "RR")
            {
                if (!Calc.IsNearValue(insideCurveRadius, du.insideCurveRadius)) return false;
            }
            else if (elbowType == "SR")
            {
                if (!Calc.IsNearValue(lengthCX, du.lengthCX)) return false;
                if (!Calc.IsNearValue(lengthCY, du.lengthCY)) return false;
            }
            if (Calc.IsNearValue(startWidth, du.startWidth)
             && Calc.IsNearValue(startHeight, du.startHeight)
              && Calc.IsNearValue(branchWidth, du.branchWidth)
              && Calc.IsNearValue(branchHeight, du.branchHeight)
              && Calc.IsNearValue(length, du.length)
              && Calc.IsNearValue(branchOffsetX, du.branchOffsetX)
              && Calc.IsNearValue(branchOffsetY, du.branchOffsetY)
              && Calc.IsNearValue(branchOffsetZ, du.branchOffsetZ))
            {
                return true;
            }
            return false;
        }
        public override void Copy(FabricateDuctUnit ditem)
        {
            // The base part is copied even when ditem is another unit type, but the fields below
            // are copied only from a FabricateDuctUnitOfBranch2.
            base.Copy(ditem);
            FabricateDuctUnitOfBranch2 du = ditem as FabricateDuctUnitOfBranch2;
            if (null != du)
            {
                startWidth = du.startWidth;
                startHeight = du.startHeight;
                branchWidth = du.branchWidth;
                branchHeight = du.branchHeight;
                branchWidth = du.branchWidth;
                branchHeight = du.branchHeight;
                length = du.length;
                branchOffsetX = du.branchOffsetX;
                branchOffsetY = du.branchOffsetY;
                branchOffsetZ = du.branchOffsetZ;
                elbowType = du.elbowType;
                insideCurveRadius = du.insideCurveRadius;
                lengthCX = du.lengthCX;
                lengthCY = du.lengthCY;
            }
        }
        public override FabricateDuctUnit Clone()
        {
            // The parameterless constructor leaves every field at its default, so Copy has to
            // supply all of them.
            FabricateDuctUnitOfBranch2 du = new FabricateDuctUnitOfBranch2();
            du.Copy(this);
            return du;
        }
        private void SetParameter(DuctJoint ductJoint)
        {
            // Items 1, 2 and 3 give the start, the far end and the branch rectangles.
            var entity2 = ductJoint.get_ChainedItem(1);
            var entity3 = ductJoint.get_ChainedItem(2);
            var duct1 = ductJoint.get_ChainedItem(3);
            Rectangle rtCenter = entity2.GetRectangle();
            Rectangle toRtCenter = entity3.GetRectangle();
            Rectangle brunchRtCenter = duct1.GetRectangle();
            startWidth = rtCenter.Width;
            startHeight = rtCenter.Height;
            branchWidth = brunchRtCenter.Width;
            branchHeight = brunchRtCenter.Height;
            // vyNormal comes from vcDirection crossed with the branch normal, and vz from vyNormal
            // crossed with vcDirection, so the Y and Z offsets depend on which way the branch
            // faces.
            Point vcDirection = -rtCenter.Normal;
            Point vxNormal = Point.Cross(vcDirection , brunchRtCenter.Normal);
            Point vyNormal = vxNormal.UnitVector();
            Point vzNormal = Point.Cross(vyNormal, vcDirection);
            Point vz = vzNormal.UnitVector();

            Point c = toRtCenter.Center - rtCenter.Center;
            length = Point.Valvavan(c, vcDirection);

            Point bOffsetZ = brunchRtCenter.Center - rtCenter.Center;
            branchOffsetX = Point.Valvavan(bOffsetZ, vcDirection);

            Point bOffsetY = brunchRtCenter.Center - rtCenter.Center;
            branchOffsetY = Point.Valvavan(bOffsetY, vz);

            Point bOffsetX = brunchRtCenter.Center - rtCenter.Center;
            branchOffsetZ = Point.Valvavan(bOffsetX, vyNormal);
            // The casts expect slot 0 to hold a string and slots 2 to 6 to hold doubles.
            elbowType = (string)ductJoint.get_Data(0);
            double heightCY = (double)ductJoint.get_Data(6);
            // Example: with slot 5 at 300 and slot 6 at 200 the cap is 200, so a slot 2 value of 0
            // or 250 becomes 200, while 150 stays 150.
            double maxRC2 = System.Math.Min((double)ductJoint.get_Data(5), heightCY);
            double RC2 = (double)ductJoint.get_Data(2);
            double radiusCR = RC2;
            insideCurveRadius = RC2;
            if (radiusCR == 0.0 || radiusCR > maxRC2)
            {
                insideCurveRadius = maxRC2;
            }
            double widthCX = (double)ductJoint.get_Data(5);
            double lengthCX_set = (double)ductJoint.get_Data(3);
            double lengthCX2 = lengthCX_set;
            lengthCX = lengthCX_set;
            // Zero counts as unset, as does any value beyond slot 5; for example, slot 3 at 0 with
            // slot 5 at 400 gives lengthCX 400.
            if (lengthCX2 == 0.0 || lengthCX2 > widthCX)
            {
                lengthCX = widthCX;
            }
            double widthCY = (double)ductJoint.get_Data(6);
            double lengthCY_set = (double)ductJoint.get_Data(4);
            double lengthCY2 = lengthCY_set;
            lengthCY = lengthCY_set;
            if (lengthCY2 == 0.0 || lengthCY2 > widthCY)
            {
                lengthCY = widthCY;
            }
        }
        /// <summary>
        /// Runs both steps in the same order as the constructor.
        /// </summary>
        private void Normarization()
        {
            NormarizationStartEnd();
            NormarizationBranchOffsetZ();
        }
        private void NormarizationStartEnd()
        {
            // Example: with length 1000 and branchOffsetX 300 the end distance is 700, so an LR
            // unit becomes offset 700 with Z negated, and a unit measured from the other end
            // matches it.
            double offset = branchOffsetX;
            double offsetFromEnd = length - offset;
            if (elbowType == "LR" && offsetFromEnd > offset)
            {
                branchOffsetX = length - branchOffsetX;
                branchOffsetZ = branchOffsetZ * -1.0;
            }
        }
        private void NormarizationBranchOffsetZ()
        {
            // Example: with length 1000 and branchOffsetX 500 the branch is centered, so a Z of
            // -40 becomes 40; this also settles near-center values where the strict test in
            // StartEnd may or may not have flipped Z.
            double offsetX = branchOffsetX;
            double offsetFromEnd = length - offsetX;
            if (elbowType == "LR" && Calc.IsNearValue(offsetX, offsetFromEnd))
            {
                double offsetZ = branchOffsetZ;
                if (offsetZ < 0.0)
                {
                    branchOffsetZ = offsetZ * -1.0;
                }
            }
        }
    }
}
