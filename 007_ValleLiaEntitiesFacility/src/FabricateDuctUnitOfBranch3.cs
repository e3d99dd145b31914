/*
 * Reads a duct joint with a start, an end and a branch as three rectangles, and keeps their sizes,
 * offsets, branch angle, inside radius and split widths so that units can be compared and
 * duplicated. The public constructor passes the joint to the base and fills every field through
 * SetParameter. No normalization follows, so the offsets keep the ends and signs they were
 * measured with. IsEquals runs the base IsEqualsData, checks the exact type and elbowType, then
 * requires every numeric field to match under Calc.IsNearValue. Clone makes an empty instance and
 * fills it through Copy.
 */
using ValleLia.Entities.Facility;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
    public partial class FabricateDuctUnitOfBranch3 : FabricateDuctUnit
    {
        /// <summary>
        /// An empty unit for Clone, which fills it by Copy.
        /// </summary>
        FabricateDuctUnitOfBranch3()
        {
        }

        private double startWidth;
        private double startHeight;
        private double endWidth;
        private double endHeight;
        private double branchWidth;
        private double branchHeight;
        /// <summary>
        /// Measured with Point.Valvavan from the start center to the end center along the negated
        /// start normal.
        /// </summary>
        private double length;
        /// <summary>
        /// End center minus start center: Y along vyNormal and Z along vx.
        /// </summary>
        private double endOffsetY;
        private double endOffsetZ;
        /// <summary>
        /// Branch center minus start center: X along the negated start normal, Y along vyNormal and
        /// Z along vx.
        /// </summary>
        private double branchOffsetX;
        private double branchOffsetY;
        private double branchOffsetZ;
        private string elbowType;
        /// <summary>
        /// Angle between the branch normal and the negated start normal.
        /// </summary>
        private double angle;
        /// <summary>
        /// Taken from data slot 1 and clamped in SetParameter.
        /// </summary>
        private double insideCurveRadius;
        /// <summary>
        /// Split widths of chained items 2 and 3, from GetSplitWidth.
        /// </summary>
        private double endSeparateWidth;
        private double branchSeparateWidth;
        public FabricateDuctUnitOfBranch3(DuctJoint ductJoint) : base(ductJoint, true)
        {
            SetParameter(ductJoint);
        }
        public override bool IsEquals(FabricateDuctUnit unit)
        {
            // No field here depends on elbowType, so the inside radius is compared for every elbow
            // type.
            if (!IsEqualsData(unit)) return false;
            FabricateDuctUnitOfBranch3 du = unit as FabricateDuctUnitOfBranch3;
            if (null == du) return false;
            if (elbowType != du.elbowType) return false;
            if (Calc.IsNearValue(startWidth, du.startWidth)
                && Calc.IsNearValue(startHeight, du.startHeight)
                && Calc.IsNearValue(endWidth, du.endWidth)
                && Calc.IsNearValue(endHeight, du.endHeight)
                && Calc.IsNearValue(branchWidth, du.branchWidth)
                && Calc.IsNearValue(branchHeight, du.branchHeight)
                && Calc.IsNearValue(length, du.length)
                && Calc.IsNearValue(endOffsetY, du.endOffsetY)
                && Calc.IsNearValue(endOffsetZ, du.endOffsetZ)
                && Calc.IsNearValue(branchOffsetX, du.branchOffsetX)
                && Calc.IsNearValue(branchOffsetY, du.branchOffsetY)
                && Calc.IsNearValue(branchOffsetZ, du.branchOffsetZ)
                && Calc.IsNearValue(angle, du.angle)
                && Calc.IsNearValue(insideCurveRadius, du.insideCurveRadius)
                && Calc.IsNearValue(endSeparateWidth, du.endSeparateWidth)
                && Calc.IsNearValue(branchSeparateWidth, du.branchSeparateWidth))
            {
                return true;
            }
            return false;
        }

        public override void Copy(FabricateDuctUnit ditem)
        {
            // The base part is copied even for another unit type, but the fields below are copied
            // only from a FabricateDuctUnitOfBranch3.
            base.Copy(ditem);

            FabricateDuctUnitOfBranch3 du = ditem as FabricateDuctUnitOfBranch3;
            if (null != du)
            {
                startWidth = du.startWidth;
                startHeight = du.startHeight;
                endWidth = du.endWidth;
                endHeight = du.endHeight;
                branchWidth = du.branchWidth;
                branchHeight = du.branchHeight; ;
                length = du.length;
                endOffsetY = du.endOffsetY;
                endOffsetZ = du.endOffsetZ;
                branchOffsetX = du.branchOffsetX;
                branchOffsetY = du.branchOffsetY;
                branchOffsetZ = du.branchOffsetZ;
                elbowType = du.elbowType;
                angle = du.angle;
                insideCurveRadius = du.insideCurveRadius;
                endSeparateWidth = du.endSeparateWidth;
                branchSeparateWidth = du.branchSeparateWidth;
            }
        }

        public override FabricateDuctUnit Clone()
        {
            // Every field starts at its default until Copy fills it.
            FabricateDuctUnitOfBranch3 du = new FabricateDuctUnitOfBranch3();
            du.Copy(this);
            return du;
        }

        private void SetParameter(DuctJoint ductJoint)
        {
            // Items 1, 2 and 3 give the start, the end and the branch rectangles.
            var entity2 = ductJoint.get_ChainedItem(1);
            var entity3 = ductJoint.get_ChainedItem(2);
            var entity4 = ductJoint.get_ChainedItem(3);
            Rectangle rtCenter = entity2.GetRectangle();
            Rectangle rtLtoRx = entity3.GetRectangle();
            Rectangle rtBrunchLRx = entity4.GetRectangle();
            startWidth = rtCenter.Width;
            startHeight = rtCenter.Height;
            endWidth = rtLtoRx.Width;
            endHeight = rtLtoRx.Height;
            branchWidth = rtBrunchLRx.Width;
            branchHeight = rtBrunchLRx.Height;

            Point vcDirection = -rtCenter.Normal;
            // vyNormal comes from the branch normal crossed with vcDirection, and vx from
            // vcDirection crossed with vyNormal; the end and branch offsets share this frame.
            Point vzNormal = Point.Cross(rtBrunchLRx.Normal, vcDirection);
            Point vyNormal = vzNormal.UnitVector();
            Point vxNormal = Point.Cross(vcDirection, vyNormal);
            Point vx = vxNormal.UnitVector();

            Point c = rtLtoRx.Center - rtCenter.Center;
            length = Point.Valvavan(c, vcDirection);

            Point lxOffsetXrR = rtLtoRx.Center - rtCenter.Center;
            endOffsetY = Point.Valvavan(lxOffsetXrR, vyNormal);

            Point lxOffsetYrR = rtLtoRx.Center - rtCenter.Center;
            endOffsetZ = Point.Valvavan(lxOffsetYrR, vx);

            Point bOffsetZ = rtBrunchLRx.Center - rtCenter.Center;
            branchOffsetX = Point.Valvavan(bOffsetZ, vcDirection);

            Point bOffsetY = rtBrunchLRx.Center - rtCenter.Center;
            branchOffsetY = Point.Valvavan(bOffsetY, vyNormal);

            Point bOffsetX = rtBrunchLRx.Center - rtCenter.Center;
            branchOffsetZ = Point.Valvavan(bOffsetX, vx);
            Point startTocNormal = -rtCenter.Normal;
            angle = rtBrunchLRx.Normal.Angle(startTocNormal);

            // The cast expects slot 1 to hold a double.
            insideCurveRadius = (double)ductJoint.get_Data(1);

            // Example: with slot 4 at 250 and slot 5 at 180 the cap is 180, so a requested radius
            // of 0 or 200 becomes 180, and 120 stays 120.
            double maxRC = System.Math.Min((double)ductJoint.get_Data(4), (double)ductJoint.get_Data(5));

            double RC = insideCurveRadius;
            if (RC == 0.0 || RC > maxRC)
            {
                insideCurveRadius = maxRC;
            }

            endSeparateWidth = ductJoint.GetSplitWidth(2);
            branchSeparateWidth = ductJoint.GetSplitWidth(3);
        }
        private void Normarization()
        {

        }
    }
}
