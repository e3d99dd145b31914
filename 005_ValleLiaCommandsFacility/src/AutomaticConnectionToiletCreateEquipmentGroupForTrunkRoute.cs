/*
 * Treats a trunk route as a group keyed by its vertical pipe's ID. It has no zone, and its virtual
 * main line always counts as active. The virtual main line is a single point at the pipe's base
 * point, raised to main route height above the base floor, and it is offset along the cross
 * vector.
 */
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;

namespace ValleLia.Commands.Facility
{
    public class AutomaticConnectionToiletCreateEquipmentGroupForTrunkRoute : AutomaticConnectionToiletCreateEquipmentGroup
    {
        private Pipe verticalRoute;

        public AutomaticConnectionToiletCreateEquipmentGroupForTrunkRoute(Pipe verticalRoute, bool isCrossVector)
          : base(isCrossVector)
        {
            this.verticalRoute = verticalRoute;
            // Taking the pipe's ID as groupID lets the GroupID self-exclusion in the connect lists
            // compare trunk routes by pipe.
            this.groupID = verticalRoute.ID;
            return;
        }

        public override Zone BelongZone
        {
            get
            {
                // No zone. GetDistanceInfos counts trunk route groups as the same room before it
                // looks at zones.
                return null;
            }
        }

        public override bool IsActivatedVirtualMainLinePoint
        {
            get
            {
                return true;
            }
        }

        public override Point GetVirtualMainLineOffsetVector(AutomaticConnectionToiletCreateAttribute attribute)
        {
            return this.GetCrossVector(attribute);
        }

        public override Line GetVirtualMainLine(AutomaticConnectionToiletCreatePipingAttribute attribute)
        {
            Point a;
            Point point = this.verticalRoute.BasePoint;
            double baseFloorElevation = attribute.BaseFloorElevation;
            // Only Z changes; X and Y stay at the pipe's base point, so the line is zero-length at
            // the stack.
            point.Z = attribute.MainRouteHeight + baseFloorElevation;
            a = point;
            return new Line(a, a);
        }
    }
}
