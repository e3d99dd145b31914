/*
 * Groups equipment items under their item IDs and derives the geometry used to route a shared pipe
 * past them: bounding boxes, distances, and a virtual main line that runs along the group's base
 * vector. GetVirtualMainLine is the core: GetVirtualMainLineOffsetVector decides which side the
 * line lies on, and the projection, trunk-connection, distance and sorting methods all rebuild
 * that line from the current items. Items added as extras are skipped when the line's side and
 * anchor are chosen, but they still count toward its length. Groups can be chained through the
 * next-group link, and the line can be shifted by an accumulated offset.
 */
using ValleLia.Commands.Parts;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Commands.Facility
{
    public class AutomaticConnectionToiletCreateEquipmentGroup
    {
        /// <summary>
        /// Back-reference set through SetParentSystem; nothing in this class reads it except the
        /// ParentSystem property.
        /// </summary>
        protected AutomaticConnectionToiletCreateSystem parentSystem;
        /// <summary>
        /// Keyed by ItemID, so adding an item whose ID is already present replaces the earlier item
        /// rather than duplicating it.
        /// </summary>
        protected Dictionary<long, AutomaticConnectionToiletCreateEquipmentItem> equipmentItems;
        /// <summary>
        /// IDs of items added as extras. IDs are never removed, so an item added first as an extra
        /// stays marked even if it is added again normally.
        /// </summary>
        protected HashSet<long> isExtraIDs;
        /// <summary>
        /// Selects which attribute vector serves as this group's base vector: CrossVector when
        /// true, BaseVector otherwise.
        /// </summary>
        protected bool isCrossVector;
        /// <summary>
        /// Stays 0 until the first non-extra item is added; that item's ItemID then becomes the
        /// group ID.
        /// </summary>
        protected long groupID = 0L;
        protected AutomaticConnectionToiletCreateEquipmentGroup nextGroupItem = null;
        /// <summary>
        /// Running total from AddAdjustVirtualMainLineOffset, applied as a shift along the offset
        /// vector at the end of GetVirtualMainLine.
        /// </summary>
        protected double adjustVirtualMainLineOffset = 0;

        public AutomaticConnectionToiletCreateEquipmentGroup(bool isCrossVector)
        {
            this.equipmentItems = new Dictionary<long, AutomaticConnectionToiletCreateEquipmentItem>();
            this.isExtraIDs = new HashSet<long>();
            this.isCrossVector = isCrossVector;
        }
        public int EquipmentCount
        {
            get { return this.equipmentItems.Count; }
        }
        public bool IsCrossVector { get { return this.isCrossVector; } }

        public long GroupID { get { return this.groupID; } }
        public AutomaticConnectionToiletCreateEquipmentGroup NextGroupItem { get { return this.nextGroupItem; } }

        public bool ContainsEquipmentItemID(long equipmentItemID)
        {
            return this.equipmentItems.ContainsKey(equipmentItemID);
        }

        /// <summary>
        /// Taken from whichever item the dictionary enumerates first; an empty group yields null.
        /// </summary>
        public virtual Zone BelongZone { get { return this.equipmentItems.Count > 0 ? this.equipmentItems.Values.FirstOrDefault().BelongZone : null; } }
        /// <summary>
        /// Read from the first enumerated item like BelongZone; an empty group yields an empty
        /// string.
        /// </summary>
        public string PurposeTypeName { get { return this.equipmentItems.Count > 0 ? this.equipmentItems.Values.FirstOrDefault().PurposeTypeName : ""; } }

        public AutomaticConnectionToiletCreateSystem ParentSystem { get { return this.parentSystem; } }

        public void SetNextGroupItem(AutomaticConnectionToiletCreateEquipmentGroup nextGroupItem)
        {
            this.nextGroupItem = nextGroupItem;
        }

        /// <summary>
        /// Calls add up rather than replace: two calls with 50 and -20 leave a net shift of 30.
        /// </summary>
        public void AddAdjustVirtualMainLineOffset(double offset)
        {
            this.adjustVirtualMainLineOffset += offset;
        }

        public void SetParentSystem(AutomaticConnectionToiletCreateSystem parentSystem)
        {
            this.parentSystem = parentSystem;
        }
        /// <summary>
        /// Starts from the first item's box and expands it by every later box. An empty group
        /// returns a default-constructed Box.
        /// </summary>
        public Box GetBoundingBox()
        {
            Box boundingBox = new Box();
            bool firstenable = false;
            Box item;
            foreach (AutomaticConnectionToiletCreateEquipmentItem value in this.equipmentItems.Values)
            {
                item = value.GetBoundingBox();
                if (!firstenable)
                {
                    boundingBox = item;
                    firstenable = true;
                }
                else {
                    boundingBox.ExpandArea(item);
                }
            }
            return boundingBox;
        }

        /// <summary>
        /// The box is oriented by the base vector with a Z normal and grown from chained points
        /// instead of item boxes. It is then padded by 100 in Width and Height, so a single item
        /// gives a box with some extent rather than none.
        /// </summary>
        public Box GetBoundingBoxOfChainedItems(AutomaticConnectionToiletCreateAttribute attribute)
        {
            Box boundingBox = new Box();
            bool firstenable = false;
            Point item;
            boundingBox.Vector = this.GetBaseVector(attribute);
            boundingBox.Normal = Point.ZVector;
            foreach (AutomaticConnectionToiletCreateEquipmentItem value in this.equipmentItems.Values)
            {
                item = value.GetChainedPoint();
                if (!firstenable)
                {
                    boundingBox.Center = item;
                    firstenable = true;
                }
                else
                {
                    boundingBox.ExpandArea(item);
                }
            }

            boundingBox.Width += 100;
            boundingBox.Height += 100;

            return boundingBox;
        }

        /// <summary>
        /// An item counts when its Valvavan value is zero or more, so items lying exactly on the
        /// reference are included.
        /// </summary>
        public int GetEquipmentCountAtRegularVector(Point point,Point vector)
        {
            int count = 0;
            foreach (AutomaticConnectionToiletCreateEquipmentItem item in this.equipmentItems.Values)
            {
                if (Point.Valvavan(item.GetChainedPoint() - point, vector) >= 0) count++;
            }
            return count;
        }

        /// <summary>
        /// Returns the smallest XY distance from any item's chained point to the given point; an
        /// empty group returns 0.
        /// </summary>
        public double GetDistanceXY(Point point)
        {
            double distance = 0;
            double length;
            bool first = false;
            foreach(AutomaticConnectionToiletCreateEquipmentItem item in this.equipmentItems.Values)
            {
                Point start = item.GetChainedPoint();
                length = start.DistanceXY(point);
                if(!first || length < distance)
                {
                    distance = length;
                    first = true;
                }
            }
            return distance;
        }

        /// <summary>
        /// Keeps the signed value whose magnitude is smallest. For item values 5 and -3 the result
        /// is -3, so callers get both nearness and side.
        /// </summary>
        public double GetMinDistanceValvavan(Point point,Point vector)
        {
            double distance = 0;
            double length;
            bool first = false;
            foreach (AutomaticConnectionToiletCreateEquipmentItem item in this.equipmentItems.Values)
            {
                Point start = item.GetChainedPoint();
                length = Point.Valvavan(start - point, vector);
                if (!first || System.Math.Abs(length) < System.Math.Abs(distance))
                {
                    distance = length;
                    first = true;
                }
            }
            return distance;
        }
        public Point GetBaseVector(AutomaticConnectionToiletCreateAttribute attribute)
        {
            return this.isCrossVector ? attribute.CrossVector : attribute.BaseVector;
        }
        /// <summary>
        /// Returns the vertical of the base vector without orienting it, unlike
        /// GetVirtualMainLineOffsetVector, which may reverse it.
        /// </summary>
        public Point GetCrossVector(AutomaticConnectionToiletCreateAttribute attribute)
        {
            Point vector = this.GetBaseVector(attribute);

            return vector.Vertical();
        }

        /// <summary>
        /// Starts from the vertical of the base vector and flips it when needed so that it points
        /// toward the group's reference side. Only the first non-extra item serves as the anchor.
        /// </summary>
        public virtual Point GetVirtualMainLineOffsetVector(AutomaticConnectionToiletCreateAttribute attribute)
        {
            Point crossVector = this.GetBaseVector(attribute);

            Point offsetVec = crossVector.Vertical();

            double distance;

            AutomaticConnectionToiletCreateEquipmentItem terminalItem = null;

            foreach (AutomaticConnectionToiletCreateEquipmentItem item in this.equipmentItems.Values)
            {
                if (this.isExtraIDs.Contains(item.ItemID)) continue;

                terminalItem = item;
                break;
            }

            // With a zone, the side is judged from the centre of the zone's SimpleRange relative
            // to the anchor's chained point.
            Zone zone = this.BelongZone;
            if (zone != null)
            {
                Point zoneCenter = (zone.SimpleRange.Min + zone.SimpleRange.Max) * 0.5d;
                Point start = terminalItem.GetChainedPoint();
                distance = Point.Valvavan(zoneCenter - start, offsetVec);
            }
            else
            {
                // Without a zone, the side is judged from the anchor's bounding-box centre
                // relative to its entity base point.
                Box boundingBox = terminalItem.GetBoundingBox();
                Point boundingCenter = boundingBox.Center;
                Point e = terminalItem.EntityBasePoint;
                distance = Point.Valvavan(boundingCenter - e, offsetVec);

                // When the box centre coincides with the base point along the offset, the sign
                // would carry no information, so the chained point is tried instead.
                if (Calc.IsNearZero(distance))
                {
                    Point start = terminalItem.GetChainedPoint();
                    distance = Point.Valvavan(boundingCenter - start, offsetVec);
                }
            }
      

            // A negative value means the reference lies on the opposite side. For example, a value
            // of -12 reverses the vector in place, giving a result that points toward it.
            if (distance < 0)
            {
                offsetVec.Reverse();
            }
            return offsetVec;
        }

        public Point GetVirtualMainLinePoint(AutomaticConnectionToiletCreatePipingAttribute attribute)
        {
            Line vertualMainLine = this.GetVirtualMainLine(attribute);
            return vertualMainLine.Middle;

        }
        /// <summary>
        /// Builds a segment parallel to the base vector, placed beside the items on the offset side
        /// at main-route height, and long enough to span every item's takeout edge point.
        /// </summary>
        public virtual Line GetVirtualMainLine(AutomaticConnectionToiletCreatePipingAttribute attribute)
        {
            Point offsetVec = this.GetVirtualMainLineOffsetVector(attribute);
            AutomaticConnectionToiletCreateEquipmentItem startItem = null;
            double mindistance = 0, distance, maxdistance=0;
            foreach (AutomaticConnectionToiletCreateEquipmentItem item in this.equipmentItems.Values)
            {
                if (this.isExtraIDs.Contains(item.ItemID)) continue;
                distance = Point.Valvavan(item.GetTakeoutEdgePoint(attribute), offsetVec);
                // Despite its name, mindistance keeps the largest Valvavan value here, so
                // startItem is the non-extra item reaching farthest toward the offset side.
                if (startItem == null || distance > mindistance)
                {
                    startItem = item;
                    mindistance = distance;
                }
            }


            // Moving the anchor by EquipmentDistance along the offset vector keeps the line that
            // distance clear of the farthest item.
            Point offsetVecDist = offsetVec * attribute.EquipmentDistance;

            Point start = startItem.GetChainedPoint() + offsetVecDist;


            double floorElevatin = attribute.BaseFloorElevation;
            // Z is replaced outright, so the line's height depends only on the floor elevation
            // plus the main route height, not on any item.
            start.Z = attribute.MainRouteHeight + floorElevatin;


            Point vector = this.GetBaseVector(attribute);


            bool first = false;

            // This pass includes extra items. It reuses mindistance and maxdistance as the
            // smallest and largest position along the base vector, measured from start.
            foreach (AutomaticConnectionToiletCreateEquipmentItem item in this.equipmentItems.Values)
            {
                Point p = item.GetTakeoutEdgePoint(attribute);
                Point p2 = p - start;
                double dist = Point.Valvavan(p2, vector);
                if (!first)
                {
                    mindistance = dist;
                    maxdistance = dist;
                    first = true;
                }
                else
                {
                    if (dist < mindistance)
                    {
                        mindistance = dist;
                    }
                    if (dist > maxdistance)
                    {
                        maxdistance = dist;
                    }
                }
            }

            // S and E are start moved to the smallest and largest positions, so the segment just
            // covers all takeout edge points along the base vector.
            Line line = new Line();

            Point vec1 = vector * mindistance;

            Point vec2 = vector * maxdistance;

            line.S = start + vec1;

            line.E = start + vec2;

            Point offsetAdjustVec = offsetVec * this.adjustVirtualMainLineOffset;

            // The accumulated adjustment is applied last, shifting the whole finished line along
            // the oriented offset vector.
            line += offsetAdjustVec;

            return line;
        }
        public Point GetVirtualMainLineVector(AutomaticConnectionToiletCreatePipingAttribute attribute)
        {
            return this.GetBaseVector(attribute);
        }
        /// <summary>
        /// Projects in XY onto the infinite line through the virtual line's middle along the base
        /// vector, so the result can fall beyond the segment's ends.
        /// </summary>
        public Point GetVirtualMainLineProjectXY(AutomaticConnectionToiletCreatePipingAttribute attribute, Point point)
        {
            Point start = this.GetVirtualMainLinePoint(attribute);
            Point vec = this.GetBaseVector(attribute);
            Point end = start + vec;
            Point projectPoint = Line.ProjectXY(start, end, point);
            return projectPoint;
        }
        /// <summary>
        /// Extends the virtual main line to the trunk point's projection when that projection falls
        /// outside the segment; otherwise the line is returned unchanged.
        /// </summary>
        public Line GetVirtualMainLineToTrunkConnectPoint(AutomaticConnectionToiletCreatePipingAttribute attribute,Point trunkConnectPoint)
        {
            Line line = this.GetVirtualMainLine(attribute);
            Point projectPoint = this.GetVirtualMainLineProjectXY(attribute,trunkConnectPoint);
            if(!line.IsOnLineXY(projectPoint))
            {
                // A projection at or before S replaces S and then the ends are swapped. In both
                // branches the extended line therefore ends at the projected point.
                if(line.GetProjectInterpolaterXY(projectPoint) <= 0)
                {
                    line.S = projectPoint;
                    line.Swap();
                }
                else
                {
                    line.E = projectPoint;
                }
            }
            return line;
        }

        /// <summary>
        /// Returns the unsigned distance along the line's own direction from its middle to the
        /// trunk point. The out flag reports whether the trunk point is behind the middle. The
        /// other out value is the smaller gap, across the base vector, between the trunk point and
        /// either end.
        /// </summary>
        public double GetDistanceMainLineToTrunkConnectPoint(Point trunkConnectPoint,AutomaticConnectionToiletCreatePipingAttribute attribute,ref bool isInversionOfBaseVector,ref double distanceOfSubVector)
        {
            Point baseVector = this.GetBaseVector(attribute);
            Point vector = baseVector.Vertical();
            Line mainLine = this.GetVirtualMainLine(attribute);
            Point mainVec = mainLine.Vector;
            Point start = mainLine.Middle;
            double distance = Point.Valvavan(trunkConnectPoint - start, mainVec);

            double distanceStart = Point.Valvavan(trunkConnectPoint - mainLine.S, vector);
            double distanceEnd = Point.Valvavan(trunkConnectPoint - mainLine.E, vector);
            isInversionOfBaseVector = distance < 0 ? true : false;
            distanceOfSubVector = System.Math.Min(System.Math.Abs(distanceStart), System.Math.Abs(distanceEnd));
            return System.Math.Abs(distance);
        }
        /// <summary>
        /// Convenience overload for callers that need only the flag; the sideways distance is
        /// computed and discarded.
        /// </summary>
        public double GetDistanceMainLineToTrunkConnectPoint(Point trunkConnectPoint, AutomaticConnectionToiletCreatePipingAttribute attribute, ref bool isInversionOfBaseVector)
        {
            double distanceOfSubVector = default;
            return this.GetDistanceMainLineToTrunkConnectPoint(trunkConnectPoint, attribute, ref isInversionOfBaseVector, ref distanceOfSubVector);
        }

        /// <summary>
        /// Returns a new list, so sorting never reorders the group's own dictionary.
        /// </summary>
        public List<AutomaticConnectionToiletCreateEquipmentItem> GetSortedEquipmentItemList(AutomaticConnectionToiletCreatePipingAttribute attribute, Point trunkConnectPoint)
        {
            List<AutomaticConnectionToiletCreateEquipmentItem> list = new List<AutomaticConnectionToiletCreateEquipmentItem>();
            foreach (AutomaticConnectionToiletCreateEquipmentItem item in this.equipmentItems.Values)
            {
                list.Add(item);
            }
            list.Sort(new PipingSortComparer(this, attribute, trunkConnectPoint));
            return list;
        }
        /// <summary>
        /// Only sanitary items flagged IsPipe_MetalFitting are considered. The nearest one is
        /// chosen by the XY distance from its entity base point to the line through the virtual
        /// main line point along the base vector. Returns null when no item qualifies.
        /// </summary>
        public AutomaticConnectionToiletCreateEquipmentItem GetMinDistanceMetalFittingItem(AutomaticConnectionToiletCreatePipingAttribute attribute)
        {
            AutomaticConnectionToiletCreateEquipmentItem result = null;
            double distance, min = 0;
            Point mainStart = this.GetVirtualMainLinePoint(attribute);
            Point cross = this.GetBaseVector(attribute);
            Point start, end;

            foreach (AutomaticConnectionToiletCreateEquipmentItem item in this.equipmentItems.Values)
            {
                if (!(item is AutomaticConnectionToiletCreateEquipmentSanitaryItem sanitaryItem)) continue;
                if (!sanitaryItem.IsPipe_MetalFitting) continue;
                start = sanitaryItem.EntityBasePoint;
                end = mainStart + cross;
                distance = Line.DistanceXY(mainStart, end, start);
                if (result == null || distance < min)
                {
                    min = distance;
                    result = item;
                }
            }

            return result;
        }
        /// <summary>
        /// Every item is stored, whether extra or not; the flag only records the ID in the extra
        /// set and keeps the item from claiming the group ID.
        /// </summary>
        public void AddItem(AutomaticConnectionToiletCreateEquipmentItem equipmentItem, bool isExtraAdd)
        {
            this.equipmentItems[equipmentItem.ItemID] = equipmentItem;

            if (isExtraAdd && !this.isExtraIDs.Contains(equipmentItem.ItemID))
            {
                this.isExtraIDs.Add(equipmentItem.ItemID);
            }

            // An item whose ItemID is 0 leaves groupID at 0, so the next non-extra item claims it.
            if (this.groupID == 0L && !isExtraAdd)
            {
                this.groupID = equipmentItem.ItemID;
            }
        }
        public void AddItem(AutomaticConnectionToiletCreateEquipmentItem equipmentItem)
        {
            this.AddItem(equipmentItem, false);
        }
        /// <summary>
        /// The other group's own extra marks are not carried over; the isExtraAdd argument alone
        /// decides how each copied item is marked.
        /// </summary>
        public void MergeGroup(AutomaticConnectionToiletCreateEquipmentGroup equipmentGroup,bool isExtraAdd)
        {
            foreach (AutomaticConnectionToiletCreateEquipmentItem item in equipmentGroup.equipmentItems.Values)
            {
                this.AddItem(item,isExtraAdd);
            }
        }
        public void MergeGroup(AutomaticConnectionToiletCreateEquipmentGroup equipmentGroup)
        {
            this.MergeGroup(equipmentGroup,false);
        }

        /// <summary>
        /// Every item must accept the purpose; an empty group returns true.
        /// </summary>
        public bool EnabledConnectGroupOfPurpose(string purposeTypeName, AutomaticConnectionToiletCreateAttribute attribute)
        {
            foreach (AutomaticConnectionToiletCreateEquipmentItem item in this.equipmentItems.Values)
            {
                if (!item.EnabledConnectGroupOfPurpose(purposeTypeName, attribute)) return false;
            }
            return true;
        }

        /// <summary>
        /// Checks every pair of items across the two groups and stops at the first refusal; if
        /// either group is empty, the result is true.
        /// </summary>
        public bool EnabledConnectGroupOfPurpose(AutomaticConnectionToiletCreateEquipmentGroup groupItem, AutomaticConnectionToiletCreateAttribute attribute)
        {
            foreach (AutomaticConnectionToiletCreateEquipmentItem item in this.equipmentItems.Values)
            {
                foreach (AutomaticConnectionToiletCreateEquipmentItem item2 in groupItem.equipmentItems.Values)
                {
                    if (!item.EnabledConnectGroupOfPurpose(item2, attribute)) return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Always true here; being virtual, derived groups can return a different answer.
        /// </summary>
        public virtual bool IsActivatedVirtualMainLinePoint { get { return true; } }

        #region ComparerClass
        /// <summary>
        /// Orders items by their distance along the base vector from the trunk or vertical route
        /// point. It breaks ties by their position across the virtual main line.
        /// </summary>
        private class PipingSortComparer : IComparer<AutomaticConnectionToiletCreateEquipmentItem>
        {
            private AutomaticConnectionToiletCreateEquipmentGroup groupItem;
            private AutomaticConnectionToiletCreatePipingAttribute attribute;
            private Point verticalRoutePoint;
            public PipingSortComparer(AutomaticConnectionToiletCreateEquipmentGroup groupItem, AutomaticConnectionToiletCreatePipingAttribute attribute,Point verticalRoutePoint)
            {
                this.groupItem = groupItem;
                this.attribute = attribute;
                this.verticalRoutePoint = verticalRoutePoint;
            }
            public virtual int Compare(AutomaticConnectionToiletCreateEquipmentItem x,AutomaticConnectionToiletCreateEquipmentItem y)
            {
                Point vec = this.groupItem.GetBaseVector(this.attribute);
                double valvavanX = System.Math.Abs(Point.Valvavan(x.GetTakeoutEdgePoint(this.attribute) - this.verticalRoutePoint, vec));
                double valvavanY = System.Math.Abs(Point.Valvavan(y.GetTakeoutEdgePoint(this.attribute) - this.verticalRoutePoint, vec));
                // On a near-tie, the cross vector is turned to point toward the route point. The
                // virtual main line is rebuilt for every tied comparison.
                if(Calc.IsNearValue(valvavanX,valvavanY))
                {
                    Line line = this.groupItem.GetVirtualMainLine(this.attribute);
                    Point cross = this.groupItem.GetCrossVector(this.attribute);
                    if(Point.Valvavan(this.verticalRoutePoint - line.Middle,cross) < 0)
                    {
                        cross.Reverse();
                    }
                    double distx2line = Point.Valvavan(x.GetTakeoutEdgePoint(this.attribute) - line.Middle, cross);
                    double disty2line = Point.Valvavan(y.GetTakeoutEdgePoint(this.attribute) - line.Middle, cross);

                    // Arguments are compared in reverse order, so among tied items the one farther
                    // toward the route point's side sorts first.
                    return disty2line.CompareTo(distx2line);

                }
                // Otherwise the item nearer the route point along the base vector sorts first; for
                // example, distances 200 and 350 put the 200 item ahead.
                return valvavanX.CompareTo(valvavanY);
            }
        }
#endregion
    }
}
