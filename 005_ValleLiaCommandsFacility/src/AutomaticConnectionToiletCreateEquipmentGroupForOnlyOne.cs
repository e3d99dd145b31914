/*
 * Models a piping group built around a single equipment item, with a virtual main line point that
 * is set by hand and ways to find and rank the other groups it can join.
 * SetVirtualMainLineForOnlyOneEquipmentDirect has to succeed first: it fills
 * manualVirtualMainLinePoint, sets the activation flag and may change isCrossVector.
 * GetVirtualMainLine then turns that point into a zero-length line. GetEnabledConnectToGroupList
 * collects candidate groups from the systems. The nested comparers order those candidates by
 * whether the route passes over the stack, whether the rooms match, and distance. The
 * metal-fitting comparer first prefers groups whose parts subset sizes agree.
 */
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Facility
{
    public class AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne : AutomaticConnectionToiletCreateEquipmentGroup
    {
        /// <summary>
        /// In the code shown, this is written by SetVirtualMainLineForOnlyOneEquipmentDirect, and
        /// the vent subclass shifts it further; before that it holds its default value, so it is
        /// meaningful only while isActivatedVirtualMainLinePoint is true.
        /// </summary>
        protected Point manualVirtualMainLinePoint;
        protected bool isActivatedVirtualMainLinePoint;

        /// <summary>
        /// The group holds exactly one item, added here; every later geometry call reads it back
        /// through EquipmentItemForOnlyOne.
        /// </summary>
        public AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne(bool isCrossVector, AutomaticConnectionToiletCreateEquipmentItem equipmentItem)
          : base(isCrossVector)
        {
            this.AddItem(equipmentItem, false);
            return;
        }

        /// <summary>
        /// Same as the other constructor, with isCrossVector fixed to false.
        /// </summary>
        public AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne(AutomaticConnectionToiletCreateEquipmentItem equipmentItem)
          : base(false)
        {
            this.AddItem(equipmentItem, false);
            return;
        }

        public AutomaticConnectionToiletCreateEquipmentItem EquipmentItemForOnlyOne
        {
            get
            {
                // Indexes equipmentItems by this group's own groupID, so it returns the item
                // stored under that ID rather than whichever item happens to come first.
                return this.equipmentItems[this.groupID];
            }
        }

        public bool IsPipe_MetalFitting
        {
            get
            {
                // Items that are not sanitary items answer false instead of throwing.
                AutomaticConnectionToiletCreateEquipmentSanitaryItem sanitaryItem = this.EquipmentItemForOnlyOne as AutomaticConnectionToiletCreateEquipmentSanitaryItem;
                if (sanitaryItem == null)
                {
                    return false;
                }
                return sanitaryItem.IsPipe_MetalFitting;
            }
        }

        public override bool IsActivatedVirtualMainLinePoint
        {
            get
            {
                return this.isActivatedVirtualMainLinePoint;
            }
        }

        /// <summary>
        /// Start and end are the same point, because a single item gives a point and not a run.
        /// Example: stored point (100, 0, z), offset vector (0, 1, 0) and
        /// adjustVirtualMainLineOffset 50 give a line from (100, 50, z) to itself.
        /// </summary>
        public override Line GetVirtualMainLine(AutomaticConnectionToiletCreatePipingAttribute attribute)
        {
            Point a;
            Point point = this.manualVirtualMainLinePoint;
            point += this.GetVirtualMainLineOffsetVector(attribute) * this.adjustVirtualMainLineOffset;
            a = point;
            return new Line(a, a);
        }

        public List<AutomaticConnectionToiletCreateEquipmentGroup> GetEnabledConnectToGroupList(AutomaticConnectionToiletCreateAttribute attribute, List<AutomaticConnectionToiletCreateSystem> systemList, bool includeTrunkRoute)
        {
            List<AutomaticConnectionToiletCreateEquipmentGroup> groupList = new List<AutomaticConnectionToiletCreateEquipmentGroup>();
            foreach (AutomaticConnectionToiletCreateSystem system in systemList)
            {
                // Builds a piping attribute for each system from that system's UseType, so that
                // trunk-route lists and purpose checks use that system's settings.
                AutomaticConnectionToiletCreatePipingAttribute attribute2 = new AutomaticConnectionToiletCreatePipingAttribute(attribute, system.UseType);
                foreach (AutomaticConnectionToiletCreateEquipmentGroup group in (includeTrunkRoute ? system.GetEquipmentGroupListIncludeTrunkRoute(attribute2) : system.EquipmentGroupList))
                {
                    // Skips this group by ID, groups with no parent system, and every ForOnlyOne
                    // group, including subclasses such as the vent piping group, so a single item
                    // never connects to another single item.
                    if (((group.GroupID != this.groupID) && (group.ParentSystem != null)) && (!(group is AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne) && this.EnabledConnectGroupOfPurpose(group, attribute)))
                    {
                        groupList.Add(group);
                    }
                }
            }
            return groupList;
        }

        public List<AutomaticConnectionToiletCreateEquipmentGroup> GetEnabledConnectToGroupList(AutomaticConnectionToiletCreateAttribute attribute, AutomaticConnectionToiletCreateSystem systemItem, bool includeTrunkRoute)
        {
            // Wraps the single system in a list and reuses the list overload.
            List<AutomaticConnectionToiletCreateSystem> systemList = new List<AutomaticConnectionToiletCreateSystem> {
        systemItem
      };
            return this.GetEnabledConnectToGroupList(attribute, systemList, includeTrunkRoute);
        }

        public virtual bool SetVirtualMainLineForOnlyOneEquipmentDirect(AutomaticConnectionToiletCreatePipingAttribute attribute, Point verticalRoutePoint)
        {
            Point point3;
            Point point2;
            // The chained point and vector describe where and in which direction the item's outlet
            // leaves it.
            Point chainedPoint = this.EquipmentItemForOnlyOne.GetChainedPoint();
            Point chainedVector = this.EquipmentItemForOnlyOne.GetChainedVector();
            bool isCrossVector = this.isCrossVector;
            Point currentBaseVector = this.GetBaseVector(attribute);
            // A vertical outlet has no horizontal direction, so the perpendicular of the base
            // vector is used instead and isCrossVector keeps the group's current value.
            if (chainedVector.IsParallel(Point.ZVector))
            {
                chainedVector = currentBaseVector.Vertical();
            }
            else
            {
                // Pushes the point out by TakeoutDistance along the outlet. isCrossVector becomes
                // true when the absolute Point.Valvavan against BaseVector is at least the one
                // against CrossVector, so a tie also picks true.
                chainedPoint += chainedVector * attribute.TakeoutDistance;
                if (System.Math.Abs(Point.Valvavan(chainedVector, attribute.BaseVector)) >= System.Math.Abs(Point.Valvavan(chainedVector, attribute.CrossVector)))
                {
                    isCrossVector = true;
                }
                else
                {
                    isCrossVector = false;
                }
            }
            double baseFloorElevation = attribute.BaseFloorElevation;
            // Lifts the point to main route height above the base floor, so that the virtual point
            // sits on the main route level.
            chainedPoint.Z = attribute.MainRouteHeight + baseFloorElevation;
            Point point = new Point();
            // Tests whether, in XY, the line through chainedPoint along the base vector crosses
            // the line through verticalRoutePoint along the outlet direction.
            Point throughPoint = verticalRoutePoint + chainedVector;
            Point point4 = chainedPoint + currentBaseVector;
            if (!Line.GetCrossPointXY(chainedPoint, point4, verticalRoutePoint, throughPoint, ref point))
            {
                // If the two lines do not cross, it retries once with the perpendicular base
                // vector and the opposite isCrossVector. If that also fails it returns false, and
                // no field has been changed yet.
                isCrossVector = !isCrossVector ? true : false;
                currentBaseVector = currentBaseVector.Vertical();
                point2 = verticalRoutePoint + chainedVector;
                point3 = chainedPoint + currentBaseVector;
                if (!Line.GetCrossPointXY(chainedPoint, point3, verticalRoutePoint, point2, ref point))
                {
                    return false;
                }
            }
            // Fields are written only after a crossing is found, so a false return keeps the
            // previous point, flag and orientation.
            this.manualVirtualMainLinePoint = chainedPoint;
            this.isActivatedVirtualMainLinePoint = true;
            this.isCrossVector = isCrossVector;
            return true;
        }

        /// <summary>
        /// Ranks candidate groups for mainGroupItem. A negative result puts x before y.
        /// </summary>
        public class ConnectToGroupItemSortComparer : IComparer<AutomaticConnectionToiletCreateEquipmentGroup>
        {
            protected AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne mainGroupItem;
            protected AutomaticConnectionToiletCreateAttribute attribute;

            public ConnectToGroupItemSortComparer(AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne mainGroupItem, AutomaticConnectionToiletCreateAttribute attribute)
            {
                this.mainGroupItem = mainGroupItem;
                this.attribute = attribute;
                return;
            }

            /// <summary>
            /// distance is the XY distance from the item's takeout edge point to the line through
            /// the group's virtual main line point along its base vector. subDistance is the
            /// smaller absolute Point.Valvavan offset of the virtual line's two ends. For example,
            /// offsets of -3 and 5 give 3.
            /// </summary>
            public static void GetDistanceInfos(AutomaticConnectionToiletCreateAttribute attribute, AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne baseGroupItem, AutomaticConnectionToiletCreateEquipmentGroup groupItem, ref bool isPassOverVerticalPipe, ref bool isSameRoom, ref double distance, ref double subDistance)
            {
                double stackOffset;
                AutomaticConnectionToiletCreatePipingAttribute attribute2 = new AutomaticConnectionToiletCreatePipingAttribute(attribute, groupItem.ParentSystem.UseType);
                Point takeoutEdgePoint = baseGroupItem.EquipmentItemForOnlyOne.GetTakeoutEdgePoint(attribute2);
                Line virtualMainLine = groupItem.GetVirtualMainLine(attribute2);
                Point virtualMainLinePoint = groupItem.GetVirtualMainLinePoint(attribute2);
                Point baseVector = groupItem.GetBaseVector(attribute2);
                Point throughPoint = virtualMainLinePoint + baseVector;
                Line line3 = new Line(virtualMainLinePoint, throughPoint);
                distance = line3.DistanceXY(takeoutEdgePoint);
                double startOffset = Point.Valvavan(virtualMainLine.S - takeoutEdgePoint, baseVector);
                double endOffset = Point.Valvavan(virtualMainLine.E - takeoutEdgePoint, baseVector);
                // The offset of the parent system's vertical route, which is the stack, measured
                // the same way as the line ends.
                stackOffset = Point.Valvavan(groupItem.ParentSystem.VerticalRoute.BasePoint - takeoutEdgePoint, baseVector);
                subDistance = System.Math.Min(System.Math.Abs(startOffset), System.Math.Abs(endOffset));
                isPassOverVerticalPipe = false;
                // The pass-over test runs only when the stack offset is not near zero and the
                // trunk vector orientation matches the group's IsCrossVector. With the stack at
                // -10 and ends at -20 and -15, the far end -15 is below -10, so the result is
                // true. With the stack at 10 and ends at 12 and 20, the near end 12 is above 10,
                // which is also true.
                if (!Calc.IsNearZero(stackOffset) && (groupItem.ParentSystem.IsTrunkVectorIsBaseVector(attribute2) == groupItem.IsCrossVector))
                {
                    if (stackOffset < 0.0)
                    {
                        double farOffset = System.Math.Max(startOffset, endOffset);
                        if (!Calc.IsNearValue(farOffset, stackOffset) && (farOffset < stackOffset))
                        {
                            isPassOverVerticalPipe = true;
                        }
                    }
                    else
                    {
                        double nearOffset = System.Math.Min(startOffset, endOffset);
                        if (!Calc.IsNearValue(nearOffset, stackOffset) && (nearOffset > stackOffset))
                        {
                            isPassOverVerticalPipe = true;
                        }
                    }
                }
                // Trunk route groups, and pairs where both zones are null, count as the same room.
                // If exactly one zone is null, the result is false; otherwise ExternalID and ID
                // must both match.
                isSameRoom = false;
                if (!typeof(AutomaticConnectionToiletCreateEquipmentGroupForTrunkRoute).IsInstanceOfType(groupItem))
                {
                    if ((baseGroupItem.BelongZone != null) || (groupItem.BelongZone != null))
                    {
                        if ((baseGroupItem.BelongZone == null) || (groupItem.BelongZone == null))
                        {
                            return;
                        }
                        if (baseGroupItem.BelongZone.ExternalID != groupItem.BelongZone.ExternalID)
                        {
                            return;
                        }
                        if (baseGroupItem.BelongZone.ID != groupItem.BelongZone.ID)
                        {
                            return;
                        }
                    }
                }
                isSameRoom = true;
                return;
            }

            /// <summary>
            /// Both groups' geometry is computed again on every comparison. Groups that do not pass
            /// over the stack come first, then groups in the same room, then shorter distance, with
            /// subDistance breaking near-equal distances.
            /// </summary>
            public virtual int Compare(AutomaticConnectionToiletCreateEquipmentGroup x, AutomaticConnectionToiletCreateEquipmentGroup y)
            {
                double yDistance = 0.0;
                double xDistance = 0.0;
                double ySubDistance = 0.0;
                double xSubDistance = 0.0;
                bool xSameRoom = false;
                bool xPassesOver = false;
                bool ySameRoom = false;
                bool yPassesOver = false;
                GetDistanceInfos(this.attribute, this.mainGroupItem, x, ref xPassesOver, ref xSameRoom, ref xDistance, ref xSubDistance);
                GetDistanceInfos(this.attribute, this.mainGroupItem, y, ref yPassesOver, ref ySameRoom, ref yDistance, ref ySubDistance);
                if (xPassesOver != yPassesOver)
                {
                    if (xPassesOver)
                    {
                        return 1;
                    }
                    return -1;
                }
                if (xSameRoom != ySameRoom)
                {
                    // -1 puts x first when only x is in the same room; the sign is flipped when
                    // only y is.
                    int order = -1;
                    if (!xSameRoom)
                    {
                        order = -order;
                    }
                    return order;
                }
                // Near-equal distances fall through to subDistance, so a group whose virtual line
                // end lies closer along the base vector wins.
                if (Calc.IsNearValue(xDistance, yDistance))
                {
                    return xSubDistance.CompareTo(ySubDistance);
                }
                return xDistance.CompareTo(yDistance);
            }
        }

        /// <summary>
        /// Adds a size check before the base ordering, using fitting data from the document
        /// settings.
        /// </summary>
        public class ConnectToGroupItemSortComparerForMetalFitting : AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne.ConnectToGroupItemSortComparer
        {
            private SettingsProvider documentSettings;

            public ConnectToGroupItemSortComparerForMetalFitting(SettingsProvider documentSettings, AutomaticConnectionToiletCreateEquipmentGroupForOnlyOne mainGroupItem, AutomaticConnectionToiletCreateAttribute attribute)
                : base(mainGroupItem, attribute)
            {
                this.documentSettings = documentSettings;
            }

            public override int Compare(AutomaticConnectionToiletCreateEquipmentGroup x, AutomaticConnectionToiletCreateEquipmentGroup y)
            {
                // For each candidate, the parts subset size for the item's chained size and
                // category is compared with the one for the system's MainRouteSize with an empty
                // category. The group whose Value1 values match sorts first; when both match or
                // neither does, the base ordering decides.
                AutomaticConnectionToiletCreatePipingAttribute attribute = new AutomaticConnectionToiletCreatePipingAttribute(this.attribute, x.ParentSystem.UseType);
                Size partsSubSetSize = AutomaticConnectionToiletCreateEquipmentItem.GetPartsSubSetSize(this.documentSettings, x.ParentSystem.VerticalRoute, this.mainGroupItem.EquipmentItemForOnlyOne.GetChainedSize(), this.mainGroupItem.EquipmentItemForOnlyOne.GetChainedSizeCategory());
                double mainRouteSize = attribute.MainRouteSize;
                Size partsSubSetSize2 = AutomaticConnectionToiletCreateEquipmentItem.GetPartsSubSetSize(this.documentSettings, x.ParentSystem.VerticalRoute, mainRouteSize, "");
                bool xSizeMatches = Calc.IsNearValue(partsSubSetSize.Value1, partsSubSetSize2.Value1);
                AutomaticConnectionToiletCreatePipingAttribute attribute2 = new AutomaticConnectionToiletCreatePipingAttribute(this.attribute, y.ParentSystem.UseType);
                Size size = AutomaticConnectionToiletCreateEquipmentItem.GetPartsSubSetSize(this.documentSettings, y.ParentSystem.VerticalRoute, this.mainGroupItem.EquipmentItemForOnlyOne.GetChainedSize(), this.mainGroupItem.EquipmentItemForOnlyOne.GetChainedSizeCategory());
                double yMainRouteSize = attribute2.MainRouteSize;
                Size size2 = AutomaticConnectionToiletCreateEquipmentItem.GetPartsSubSetSize(this.documentSettings, y.ParentSystem.VerticalRoute, yMainRouteSize, "");
                if (xSizeMatches != Calc.IsNearValue(size.Value1, size2.Value1))
                {
                    if (xSizeMatches)
                    {
                        return -1;
                    }
                    return 1;
                }
                return base.Compare(x, y);
            }
        }
    }
}
