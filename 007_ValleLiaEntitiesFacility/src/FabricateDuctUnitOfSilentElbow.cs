/*
 * Records the parameters of a silent elbow that a fabricated duct unit needs: its cross-section,
 * elbow type, curvature, straight length, insulation, curve radius and duct thickness. The public
 * constructor reads them from a SilentElbow once. IsEquals compares them within tolerance, and
 * Clone uses the private empty constructor and then Copy, which copies the base data before the
 * fields.
 */
using System;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class FabricateDuctUnitOfSilentElbow : FabricateDuctUnit
    {
        /// <summary>
        /// An empty unit for Clone, which fills it by Copy.
        /// </summary>
        FabricateDuctUnitOfSilentElbow()
        {
        }

        private double width;
        private double height;
        private string elbowType;
        private double curvature;
        private double straight;
        private double insulationThickness;
        private double curveRadius;

        public FabricateDuctUnitOfSilentElbow(SilentElbow silentElbow)
                       : base(silentElbow, true)
        {
            SetParameter(silentElbow);
        }

        /// <summary>
        /// The base data must match first, then the other unit must be of this type. The doubles
        /// are compared with IsNearValue tolerance and elbowType as an exact string.
        /// </summary>
        public override bool IsEquals(FabricateDuctUnit unit)
        {
            if(IsEqualsData(unit) == false) { return false; }

            var sp = unit as FabricateDuctUnitOfSilentElbow;
            if(sp == null) { return false; }

            if(elbowType == sp.elbowType &&
                 width.IsNearValue(sp.width) &&
                 height.IsNearValue(sp.height) &&
                 curvature.IsNearValue(sp.curvature) &&
                 straight.IsNearValue(sp.straight) &&
                 insulationThickness.IsNearValue(sp.insulationThickness) &&
                 curveRadius.IsNearValue(sp.curveRadius)) {
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// The fields are copied only when the source is also a silent elbow unit; any other unit
        /// type gets just the base copy.
        /// </summary>
        public override void Copy(FabricateDuctUnit ditem)
        {
            base.Copy(ditem);

            var item = ditem as FabricateDuctUnitOfSilentElbow;
            if(item != null) {
                width = item.width;
                height = item.height;
                straight = item.straight;
                curvature = item.curvature;
                elbowType = item.elbowType;
                insulationThickness = item.insulationThickness;
                curveRadius = item.curveRadius;
            }
        }

        public override FabricateDuctUnit Clone()
        {
            var unit = new FabricateDuctUnitOfSilentElbow();
            unit.Copy(this);
            return unit;
        }

        /// <summary>
        /// Width and height come from the rectangle of chained item 1, and data slots 0 to 3 give
        /// the elbow type, curvature, straight length and requested curve radius. The casts throw
        /// if a slot holds another type.
        /// </summary>
        private void SetParameter(Facility.SilentElbow silentElbow)
        {
            var rect1 = silentElbow.get_ChainedItem(1).GetRectangle();
            var rect2 = silentElbow.get_ChainedItem(2).GetRectangle();

            width = rect1.Width;
            height = rect1.Height;
            elbowType = (string)silentElbow.get_Data(0);
            curvature = (double)silentElbow.get_Data(1);
            straight = (double)silentElbow.get_Data(2);
            insulationThickness = silentElbow.InsulationThickness;
            curveRadius = (double)silentElbow.get_Data(3);

            // maxRadius starts as Point.Valvavan of the offset between the two rectangle centres
            // and the reversed normal of rectangle 1, then loses half the width, the straight
            // length and the insulation. For example, 1000 minus 200, 100 and 25 gives 675.
            Point axis = -rect1.Normal;
            var maxRadius = Point.Valvavan(rect2.Center - rect1.Center, axis);
            maxRadius = maxRadius - width * 0.5 - straight - insulationThickness;

            var radius = curveRadius;
            // A zero radius, or one above the limit, becomes maxRadius. With a limit of 675, both
            // 0 and 800 become 675, while 500 is kept.
            if(radius == 0.0 || maxRadius < radius) { curveRadius = maxRadius; }

            // Only rectangular elbows with T16 set get a duct thickness; all others store 0.
            if(silentElbow.T16 && silentElbow.ShapeType == Facility.SilentElbow.ElbowType.Rectangle) {
                ductThickness = silentElbow.GetDuctThicknessT16();
            }
            else { ductThickness = 0.0; }
        }
    }
}
