/*
 * A single-item group for vent piping that carries its own zone and a fixed offset vector. After
 * the base method places the virtual point, the point is moved by that vector times
 * EquipmentDistance. GetVirtualMainLine then applies the same vector again, scaled by
 * adjustVirtualMainLineOffset.
 */
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Commands.Facility
{
    public class AutomaticConnectionToiletCreateEquipmentGroupForVentPiping : AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne
    {
        private Point extraRouteOffsetVector;
        private Zone belongZone;

        public AutomaticConnectionToiletCreateEquipmentGroupForVentPiping(bool isCrossVector, AutomaticConnectionToiletCreateEquipmentItem equipmentItem, Point extraRouteOffsetVector, Zone belongZone)
            : base(isCrossVector, equipmentItem)
        {
            this.extraRouteOffsetVector = extraRouteOffsetVector;
            this.belongZone = belongZone;
        }

        public override Zone BelongZone
        {
            get
            {
                return this.belongZone;
            }
        }

        /// <summary>
        /// Replaces the attribute-based direction with the vector given at construction, for both
        /// the shift made in SetVirtualMainLineForOnlyOneEquipmentDirect and the one made in
        /// GetVirtualMainLine.
        /// </summary>
        public override Point GetVirtualMainLineOffsetVector(AutomaticConnectionToiletCreateAttribute attribute)
        {
            return this.extraRouteOffsetVector;
        }

        public override bool SetVirtualMainLineForOnlyOneEquipmentDirect(AutomaticConnectionToiletCreatePipingAttribute attribute, Point verticalRoutePoint)
        {
            // The shift below is applied only after a successful base placement, so a failure
            // leaves the point unshifted.
            if (!base.SetVirtualMainLineForOnlyOneEquipmentDirect(attribute, verticalRoutePoint))
            {
                return false;
            }
            // Example: vector (1, 0, 0) with EquipmentDistance 200 moves the stored point 200
            // along X.
            Point point = (this.GetVirtualMainLineOffsetVector(attribute) * attribute.EquipmentDistance);

            this.manualVirtualMainLinePoint += point;
            
            return true;
        }
    }
}
