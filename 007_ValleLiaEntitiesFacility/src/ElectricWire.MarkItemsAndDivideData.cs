/*
 * Splits an electric wire's length by aggregate zones and defines the records that keep its
 * article marks and hidden-line marks. The small nested classes copy themselves deeply and
 * renumber or re-key their data when wire points or viewport IDs change. GetLinkedFacility and
 * UpdateStartPoint snap the wire's end points onto linked board facilities. The divide-data
 * methods walk each wire segment through a zone's nested levels and add plane lengths to the
 * zone's totals. Where a piece touches the wire's first or last point, they also add height and
 * extra lengths.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using Calc = ValleLia.Math.Calc;

namespace ValleLia.Entities.Facility
{
    public partial class ElectricWire : CommonEntity
        , ValleLia.Entities.IMove
        , ValleLia.Entities.IRotate
        , ValleLia.Entities.IScale
        , ValleLia.Entities.IReverse
        , ValleLia.Entities.IModifyPoint
        , IBaseFloorName
        , IDeleteRange
        , IRouteInfomation
    {
        /// <summary>
        /// A mark position paired with the index of the wire line it sits on; ArticleMarkPoints
        /// keeps that index in step when wire points are inserted or removed.
        /// </summary>
        public class TagArticleMarkPoint
        {
            public Point Point;
            public int LineNo;
        }

        /// <summary>
        /// Keyed by a short mark ID; every revision method edits the stored TagArticleMarkPoint
        /// objects in place rather than replacing entries.
        /// </summary>
        public class ArticleMarkPoints : Dictionary<short, TagArticleMarkPoint>
        {
            /// <summary>
            /// Shifts line numbers down after a point is removed: with index 3, LineNo 3 becomes 2
            /// and LineNo 5 becomes 4, while LineNo 2 stays, so marks on the removed line fall onto
            /// the previous one.
            /// </summary>
            public void RemovePointRevision(short index)
            {
                foreach(TagArticleMarkPoint tagInfo in Values)
                {
                    int index_ = tagInfo.LineNo;
                    if (index_ >= index)
                    {
                        tagInfo.LineNo = index_ - 1;
                    }
                }
            }

            public void AddPointRevision(short index, bool equalsToAdd)
            {
                foreach (TagArticleMarkPoint tagInfo in Values)
                {
                    int index_ = tagInfo.LineNo;
                    if (index_ > index)
                    {
                        tagInfo.LineNo = index_ + 1;
                    }
                    else if (equalsToAdd && (index_ == index))
                    {
                        tagInfo.LineNo = index_ + 1;
                    }
                }
            }

            /// <summary>
            /// Defaults to also moving marks that sit exactly on the insertion index.
            /// </summary>
            public void AddPointRevision(short index)
            {
                AddPointRevision(index, true);
            }

            /// <summary>
            /// Translates only the marks on the given line, so a moved line carries its marks with
            /// it; marks on other lines stay put.
            /// </summary>
            public void MoveLineRevision(short index, Point vector)
            {
                foreach (TagArticleMarkPoint tagInfo in Values)
                {
                    if (tagInfo.LineNo == index)
                    {
                        tagInfo.Point += vector;
                    }
                }
            }
        }

        /// <summary>
        /// Per-mark display settings; the three dictionaries are keyed by viewport ID, so each
        /// viewport can have its own scale and subscript offset.
        /// </summary>
        [Serializable]
        private class ArticleMarkItem
        {
            public short ID;
            public double Position;
            public bool Reverse;
            public bool SubscriptReverse;
            public Alignment SubscriptAlignment;
            public Dictionary<uint, double> Scales;
            public Dictionary<uint, double> SubscriptScales;
            public Dictionary<uint, Point> SubscriptOffsets;

            /// <summary>
            /// Scalar fields are assigned directly, and each dictionary is rebuilt, so later edits
            /// to the copy's dictionaries do not reach the source's dictionaries.
            /// </summary>
            public void Copy(ArticleMarkItem source)
            {
                this.ID = source.ID;
                this.Position = source.Position;
                this.Reverse = source.Reverse;
                this.SubscriptReverse = source.SubscriptReverse;
                this.SubscriptAlignment = source.SubscriptAlignment;
                
                Dictionary<uint, double> scales = source.Scales;
                this.Scales = new Dictionary<uint, double>();
                // A null source dictionary becomes an empty one here, so a copy never has null
                // dictionaries even when the source does.
                if(scales != null)
                {
                    foreach(uint key in scales.Keys)
                    {
                        this.Scales.Add(key, source.Scales[key]);
                    }
                }
                Dictionary<uint, double> subScales = source.SubscriptScales;
                this.SubscriptScales = new Dictionary<uint, double>();
                if (subScales != null)
                {
                    foreach (uint key in subScales.Keys)
                    {
                        this.SubscriptScales.Add(key, source.SubscriptScales[key]);
                    }
                }
                Dictionary<uint, Point> subOffsets = source.SubscriptOffsets;
                this.SubscriptOffsets = new Dictionary<uint, Point>();
                if (subOffsets != null)
                {
                    foreach (uint key in subOffsets.Keys)
                    {
                        Point point = source.SubscriptOffsets[key];
                        this.SubscriptOffsets.Add(key, point);
                    }
                }
            }

            /// <summary>
            /// Builds the clone through Copy, so it inherits the same null-to-empty rule.
            /// </summary>
            public ArticleMarkItem Clone()
            {
                ArticleMarkItem clone = new ArticleMarkItem();
                clone.Copy(this);
                return clone;
            }

            /// <summary>
            /// Re-keys the per-viewport data after entities are replaced. For example, Scales
            /// {10:2.0, 11:3.0}, Dictionary {10→20}, CopyViewportID 11 and ViewportSameNameIDs {30}
            /// give {20:2.0, 30:3.0}; key 11 is dropped because it has no mapping.
            /// </summary>
            public void ReplacedEntityID(ReplacedInformation info)
            {
                
                if (this.Scales != null)
                {
                    bool containsCopyViewportIDScale = false;
                    double copyViewportIDScale = 0.0;
                    // A fresh dictionary is filled, so any old key without an entry in
                    // info.Dictionary is discarded.
                    Dictionary<uint, double> scales = new Dictionary<uint, double>();
                    foreach (uint key in this.Scales.Keys)
                    {
                        // The copy-source value is looked up under the old key, before the mapping
                        // is applied.
                        if (key == info.CopyViewportID)
                        {
                            copyViewportIDScale = this.Scales[key];
                            containsCopyViewportIDScale = true;
                        }
                        if (info.Dictionary.ContainsKey(key))
                        {
                            scales[info.Dictionary[key]] = this.Scales[key];
                        }
                    }
                    // With CopyViewportID 0 nothing is propagated, and the result is just the
                    // mapped keys.
                    if (info.CopyViewportID != 0)
                    {
                        // If the source viewport had a value, it is copied to each non-zero
                        // same-name viewport, overwriting any mapped value. If it had none, those
                        // viewports lose their entries, so they fall back to whatever an absent
                        // key means to readers.
                        if (containsCopyViewportIDScale)
                        {
                            foreach (uint key in info.ViewportSameNameIDs)
                            {
                                if (key != 0)
                                    scales[key] = copyViewportIDScale;
                            }
                        }
                        else
                        {
                            foreach (uint key in info.ViewportSameNameIDs)
                            {
                                if ((key != 0) && (scales.ContainsKey(key)))
                                    scales.Remove(key);
                            }
                        }
                    }
                    // A null Scales stays null, because this whole block is skipped; only non-null
                    // dictionaries are rebuilt.
                    this.Scales = scales;
                }
                
                // The subscript scales follow the same mapping, copy and removal rules as Scales.
                if (this.SubscriptScales != null)
                {
                    bool containsCopyViewportIDScale = false;
                    double copyViewportIDScale = 0.0;
                    Dictionary<uint, double> scales = new Dictionary<uint, double>();
                    foreach (uint key in this.SubscriptScales.Keys)
                    {
                        if (key == info.CopyViewportID)
                        {
                            copyViewportIDScale = this.SubscriptScales[key];
                            containsCopyViewportIDScale = true;
                        }
                        if (info.Dictionary.ContainsKey(key))
                        {
                            scales[info.Dictionary[key]] = this.SubscriptScales[key];
                        }
                    }
                    if (info.CopyViewportID != 0)
                    {
                        if (containsCopyViewportIDScale)
                        {
                            foreach (uint key in info.ViewportSameNameIDs)
                            {
                                if (key != 0)
                                    scales[key] = copyViewportIDScale;
                            }
                        }
                        else
                        {
                            foreach (uint key in info.ViewportSameNameIDs)
                            {
                                if ((key != 0) && (scales.ContainsKey(key)))
                                    scales.Remove(key);
                            }
                        }
                   }
                    this.SubscriptScales = scales;
                }
                
                // Offsets are re-keyed the same way; an offset taken from the copy-source viewport
                // is applied to every non-zero same-name viewport.
                if (this.SubscriptOffsets != null)
                {
                    bool containsCopyViewportIDOffset = false;
                    Point copyViewportIDOffset = new Point();
                    Dictionary<uint, Point> subOffset = new Dictionary<uint, Point>();
                    foreach (uint key in this.SubscriptOffsets.Keys)
                    {
                        if (key == info.CopyViewportID)
                        {
                            copyViewportIDOffset = this.SubscriptOffsets[key];
                            containsCopyViewportIDOffset = true;
                        }
                        if (info.Dictionary.ContainsKey(key))
                        {
                            Point offset = this.SubscriptOffsets[key];
                            subOffset[info.Dictionary[key]] = offset;
                        }
                    }
                    if (info.CopyViewportID != 0)
                    {
                        if (containsCopyViewportIDOffset)
                        {
                            foreach (uint key in info.ViewportSameNameIDs)
                            {
                                if (key != 0)
                                    subOffset[key] = copyViewportIDOffset;
                            }
                        }
                        else
                        {
                            foreach (uint key in info.ViewportSameNameIDs)
                            {
                                if ((key != 0) && (subOffset.ContainsKey(key)))
                                    subOffset.Remove(key);
                            }
                        }
                    }
                    this.SubscriptOffsets = subOffset;
                }
            }
        }

        /// <summary>
        /// A record that ties an automatic hidden-line mark to a viewport, an entity, a line and
        /// mark index of this wire, and a line and ID on the other side; Copy transfers every
        /// field.
        /// </summary>
        [Serializable]
        private class AutoHiddenLineDiffItem
        {
            public short ID;
            public uint ViewportID;
            public uint EntityID;
            public int LineNo;
            public int MarkIndexOfLine;
            public int OtherLineNo;
            public short OtherID;
            public bool Exchange;

            public void Copy(AutoHiddenLineDiffItem source)
            {
                this.ID = source.ID;
                this.ViewportID = source.ViewportID;
                this.EntityID = source.EntityID;
                this.LineNo = source.LineNo;
                this.MarkIndexOfLine = source.MarkIndexOfLine;
                this.OtherLineNo = source.OtherLineNo;
                this.OtherID = source.OtherID;
                this.Exchange = source.Exchange;
            }

            public AutoHiddenLineDiffItem Clone()
            {
                var clone = new AutoHiddenLineDiffItem();
                clone.Copy(this);
                return clone;
            }
        }

        /// <summary>
        /// A hidden-line mark placed by hand within a rectangle. The viewport list is read through
        /// IsAllViewport, as ContainsViewportID shows.
        /// </summary>
        [Serializable]
        private class ManualHiddenLineItem
        {
            public short ID;
            public ValleLia.Math.Rectangle Range;
            public ValleLia.Drawing.ElectricWireMark.Type MarkType;
            public bool IsAllViewport;
            public UInt32Collection ViewportIDs;

            /// <summary>
            /// ViewportIDs is always rebuilt, and a null source list becomes an empty collection.
            /// </summary>
            public void Copy(ManualHiddenLineItem source)
            {
                ID = source.ID;
                Range = source.Range;
                MarkType = source.MarkType;
                IsAllViewport = source.IsAllViewport;
                ViewportIDs = new UInt32Collection();
                UInt32Collection viewportIDs = source.ViewportIDs;
                if (viewportIDs != null)
                {
                    ViewportIDs.AddRange(viewportIDs);
                }
            }

            public ManualHiddenLineItem Clone()
            {
                var clone = new ManualHiddenLineItem();
                clone.Copy(this);
                return clone;
            }

            /// <summary>
            /// A non-empty list acts as an exclusion list when IsAllViewport is true and as an
            /// inclusion list when it is false. With IsAllViewport true and IDs {5}, viewport 5
            /// gives false and viewport 6 gives true. With IsAllViewport false, only 5 gives true.
            /// </summary>
            public bool ContainsViewportID(uint viewportID)
            {
                var coll = ViewportIDs;
                if (coll != null && coll.Count > 0)
                {
                    var isAllViewport = IsAllViewport;
                    return !ViewportIDs.Contains(viewportID) == isAllViewport;
                }
                // With no IDs listed, the answer is just IsAllViewport, for every viewport.
                return IsAllViewport;
            }
        }

        /// <summary>
        /// Direction vectors and mark types for the two ends of a hidden-line mark, plus a flag for
        /// whether it is hidden.
        /// </summary>
        private class TagHiddenLineMarkCreateView
        {
            public Point VectorStart;
            public Point VectorEnd;
            public ValleLia.Drawing.ElectricWireMark.Type MarkTypeStart;
            public ValleLia.Drawing.ElectricWireMark.Type MarkTypeEnd;
            public bool HiddenFlag;
        }

        private partial class HiddenLineMarkViewItem
        {
            private ElectricWire sourceEntity;
            private ElectricWire otherEntity;
            private Point point;
            private Point vector;
            private Point tangent;
            private short id;
            private uint viewportID;
            private int lineNo;
            private int markIndexOfLine;
            private int otherLineNo;
            private double positionOfLine;
            private double positionOfOtherLine;
            private double distance;
            private ValleLia.Drawing.ElectricWireMark.Type markType;
            private bool nextArc;
        }

        /// <summary>
        /// Finds the facility at one end of the wire. When the match comes from a board-name
        /// search, it also extends pointArray, either inserting a point at the front or appending
        /// one at the end, so callers get a changed point list as a side effect.
        /// </summary>
        protected FacilityEntity GetLinkedFacility(bool start, PointArray pointArray)
        {
            // A direct linkage wins and is returned without touching pointArray.
            FacilityEntity facility = GetLinkageEntity(start);
            if (facility != null)
            {
                return facility;
            }
            ValleLia.Drawing.ElectricWireMark.Type omitMarkType;
            if (start)
            {
                omitMarkType = OmitMarkTypeS;
            }
            else
            {
                omitMarkType = OmitMarkTypeE;
            }
            // Without an omit mark at this end, the board-name search is not tried at all.
            if (omitMarkType == ValleLia.Drawing.ElectricWireMark.Type.None)
            {
                return null;
            }
            string text;
            if (start)
            {
                text = BoardNameS;
            }
            else
            {
                text = BoardNameE;
            }
            string board = text;
            // The per-end name may be a key that defers to the wire's own BoardName, so one name
            // can serve both ends.
            if(text == AutoBoardNameKey)
            {
                board = BoardName;
            }
            if(string.IsNullOrWhiteSpace(board))
            {
                // A blank name, whether null, empty or whitespace, means no board can be matched.
                return null;
            }
            var entities = Database.Entities;
            foreach(DbEntity entity in entities)
            {
                var type = entity.GetType();
                // The exact-type comparison means subclasses of Machine or UserPart are not
                // considered.
                if (type == typeof(Machine) || type == typeof(UserPart))
                {
                    var facilityEntity = entity as ValleLia.Entities.Facility.FacilityEntity;
                    if(facilityEntity != null && facilityEntity.IsElBoard())
                    {
                        if(facilityEntity.ElBoardName == board)
                        {
                            Point point;
                            if(start)
                            {
                                Point basePoint = facilityEntity.BasePoint;
                                Point normal = Normal;
                                // The first wire point is projected onto the plane through the
                                // board's base point with the wire's normal, and the projection
                                // becomes the new first point.
                                point = Plane.Project(pointArray[0], normal, basePoint);
                                pointArray.Insert(0, point);
                            }
                            else
                            {
                                var index = pointArray.Count - 1;
                                Point basePoint = facilityEntity.BasePoint;
                                Point normal = Normal;
                                point = Plane.Project(pointArray[index], normal, basePoint);
                                pointArray.Add(point);
                            }
                            // The scan stops at the first board with a matching name, so with
                            // duplicate names the one first in Database.Entities is used.
                            return facilityEntity;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the facility's ElExtraLength parameter as a number, and returns 0 for a null
        /// facility, a blank value or text that does not parse.
        /// </summary>
        protected double GetExtraLength(FacilityEntity facEntity)
        {
            if(facEntity == null)
            {
                return 0.0;
            }
            double result;
            string text = null;
            facEntity.GetParameter("ElExtraLength", ref text);
            if (string.IsNullOrWhiteSpace(text))
            {
                return 0.0;
            }
            // double.TryParse without a culture argument uses the current culture's number format.
            if (!double.TryParse(text, out result))
            {
                result = 0.0;
            }
            return result;
        }

        /// <summary>
        /// Returns a signed height difference from the wire's base point, where a facility above
        /// gives a positive value; a null facility gives 0.
        /// </summary>
        protected double GetDistanceZ(FacilityEntity facEntity)
        {
            if(facEntity == null)
            {
                return 0.0;
            }
            // Height-change symbols supply their connection height through a projection rather
            // than their own base point.
            if (IsHeightChangeSymbol(facEntity))
            {
                var point = ProjectForConnectedHeight(facEntity, BasePoint);
                return point.Z - BasePoint.Z;
            }
            var point2 = facEntity.BasePoint;
            return point2.Z - BasePoint.Z;
        }

        /// <summary>
        /// Recursive step for one segment ptS–ptE. zone[index] names the zone of this level and
        /// zone[zoneName] the sub-zone the piece must belong to. Matching pieces are either passed
        /// to the next level or, at the last level, added to the zone's totals. ptBegin and ptEnd
        /// are the whole wire's first and last points.
        /// </summary>
        private void GetElectricWireDivideData(Point ptS, Point ptE, Point ptBegin, Point ptEnd, AggregateZone zone, int index, bool isElHeight, bool isElExtraLength, DivideType type, bool isContainExternal, ZoneLinesCache zoneLinesCache)
        {
            PropertySaveZoneData data = null;
            FacilityEntity facility = null;
            FacilityEntity facility2 = null;
            string zoneName = zone[index];
            string target = zone[zoneName];
            ZoneLines zoneLines;
            // Cut lines are cached per zone name and segment, so several zones sharing a level
            // name cut the same segment only once.
            if (zoneLinesCache != null)
            {
                zoneLines = zoneLinesCache.Find(zoneName, ptS, ptE);
                if (zoneLines == null)
                {
                    zoneLines = GetZoneInnerLinesWithOutsideLine(zoneName, ptS, ptE, isContainExternal);
                    zoneLinesCache.Add(zoneName, ptS, ptE, zoneLines);
                }
            }
            else
            {
                zoneLines = GetZoneInnerLinesWithOutsideLine(zoneName, ptS, ptE, isContainExternal);
            }
            using (List<ZoneLine>.Enumerator enumerator = zoneLines.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ZoneLine current = enumerator.Current;
                    // A piece matches when its zone name equals the target, and an empty or null
                    // name on both sides also counts as a match; zero-length pieces are skipped.
                    if (((string.IsNullOrEmpty(current.ZoneName) && string.IsNullOrEmpty(target)) || current.ZoneName == target))
                    {
                        var line = current.Line;
                        if (!Calc.IsNearZero(line.Length()))
                        {
                            // Only the deepest level adds to the totals; earlier levels just
                            // narrow the segment further.
                            if(index == zone.Count - 1)
                            {
                                data = null;
                                // For a PropertySaveZone, each counted piece is also recorded with
                                // its endpoints and lengths in a PropertySaveZoneData.
                                PropertySaveZone psaveZone = zone as PropertySaveZone;
                                if(psaveZone != null)
                                {
                                    data = new PropertySaveZoneData();
                                    data.StartPoint = line.S;
                                    data.EndPoint = line.E;
                                }
                                // RightAngle measures the piece as an XY right-angle path, and
                                // other types use the straight length. A PropertySaveZone takes
                                // both branches, so its data records both lengths.
                                if (type == DivideType.RightAngle || data != null)
                                {
                                    var points = new PointArray();
                                    points.Add(line.S);
                                    points.Add(line.E);
                                    var len = points.GetRightAngleTotalLengthXY();
                                    zone.Sum += len;
                                    if(zone.ElectricWireInfo == null)
                                    {
                                        zone.ElectricWireInfo = new AggregateZoneElectricWireInfo();
                                    }
                                    var info = zone.ElectricWireInfo;
                                    info.LengthOfPlane += len;
                                    if(data != null)
                                    {
                                        data.RightAngleLength = len;
                                    }
                                }
                                if (type != DivideType.RightAngle || data != null)
                                {
                                    var len = line.Length();
                                    zone.Sum += len;
                                    if (zone.ElectricWireInfo == null)
                                    {
                                        zone.ElectricWireInfo = new AggregateZoneElectricWireInfo();
                                    }
                                    var info = zone.ElectricWireInfo;
                                    info.LengthOfPlane += len;
                                    if (data != null)
                                    {
                                        data.StraightLength = len;
                                    }
                                }
                                // A piece that neither starts at the wire's first point nor ends
                                // at its last point (tolerance 1e-3) gets no end allowances and
                                // only has its data recorded.
                                if(!ptBegin.IsNear(line.S, 1e-3) && !ptEnd.IsNear(line.E, 1e-3))
                                {
                                    if(data != null)
                                    {
                                        psaveZone.Add(data);
                                    }
                                }
                                else if(data != null || isElHeight || isElExtraLength)
                                {
                                    facility = null;
                                    facility2 = null;
                                    // End allowances are looked up only when a piece touches a
                                    // wire end and height, extra length or data recording is
                                    // wanted.
                                    GetLinkedFacilities(ref facility, ref facility2);
                                    if (ptBegin.IsNear(line.S, 1e-3))
                                    {
                                        if(isElHeight || data != null)
                                        {
                                            // The sum and LengthOfHeight get the absolute height
                                            // difference, while the data keeps the signed value,
                                            // so a facility 300 below adds 300 but records −300.
                                            var distanceZ = GetDistanceZ(facility);
                                            var len = System.Math.Abs(distanceZ);
                                            zone.Sum += len;
                                            if (zone.ElectricWireInfo == null)
                                            {
                                                zone.ElectricWireInfo = new AggregateZoneElectricWireInfo();
                                            }
                                            var info = zone.ElectricWireInfo;
                                            info.LengthOfHeight += len;
                                            if (data != null)
                                            {
                                                data.StartSectionDistanceLength = distanceZ;
                                            }

                                        }
                                        if(isElExtraLength || data != null)
                                        {
                                            var extraLen = GetExtraLength(facility);
                                            zone.Sum += extraLen;
                                            if (zone.ElectricWireInfo == null)
                                            {
                                                zone.ElectricWireInfo = new AggregateZoneElectricWireInfo();
                                            }
                                            var info = zone.ElectricWireInfo;
                                            info.LengthOfExtra += extraLen;
                                            if(data != null)
                                            {
                                                data.StartExtraLength = extraLen;
                                            }
                                        }
                                    }
                                    // This is a separate check from the start one, so a single
                                    // piece that spans the whole wire gets both start and end
                                    // allowances.
                                    if (ptEnd.IsNear(line.E, 1e-3))
                                    {
                                        if(isElHeight || data != null)
                                        {
                                            var distanceZ = GetDistanceZ(facility2);
                                            var len = System.Math.Abs(distanceZ);
                                            zone.Sum += len;
                                            if (zone.ElectricWireInfo == null)
                                            {
                                                zone.ElectricWireInfo = new AggregateZoneElectricWireInfo();
                                            }
                                            var info = zone.ElectricWireInfo;
                                            info.LengthOfHeight += len;
                                            if (data != null)
                                            {
                                                data.EndSectionDistanceLength = distanceZ;
                                            } 
                                        }
                                        if(isElExtraLength || data != null)
                                        {
                                            var extraLen = GetExtraLength(facility2);
                                            zone.Sum += extraLen;
                                            if (zone.ElectricWireInfo == null)
                                            {
                                                zone.ElectricWireInfo = new AggregateZoneElectricWireInfo();
                                            }
                                            var info = zone.ElectricWireInfo;
                                            info.LengthOfExtra += extraLen;
                                            if (data != null)
                                            {
                                                data.EndExtraLength = extraLen;
                                            }
                                        }
                                    }
                                    if(data != null)
                                    {
                                        psaveZone.Add(data);
                                    }
                                }


                            }
                            else
                            {
                                // Not the last level yet: the matching piece becomes the segment
                                // for the next zone level.
                                GetElectricWireDivideData(line.S, line.E, ptBegin, ptEnd, zone, index + 1, isElHeight, isElExtraLength, type, isContainExternal, zoneLinesCache);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entry point. Each consecutive point pair is run through every zone starting at level 0,
        /// and the results go into each zone's Sum and ElectricWireInfo. Null inputs, or fewer than
        /// two points, change nothing.
        /// </summary>
        private void GetElectricWireDivideData(AggregateZones zones, PointArray pointArray, bool isElHeight, bool isElExtraLength, DivideType type, bool isContainExternal)
        {
            if (zones != null && pointArray != null)
            {
                Point pointBegin = new Point();
                Point pointEnd = new Point();
                if(pointArray.Count > 0)
                {
                    pointBegin = pointArray[0];
                    pointEnd = pointArray[pointArray.Count - 1];
                }
                for(int i=1; i<pointArray.Count; ++i)
                {
                    // A new cache for each segment, because cached lines are only valid for the
                    // segment they were cut from.
                    var zonesCache = new ZoneLinesCache();
                    foreach (AggregateZone zone in zones)
                    {
                        Point item = pointArray[i];
                        Point item2 = pointArray[i - 1];
                        GetElectricWireDivideData(item2, item, pointBegin, pointEnd, zone, 0, isElHeight, isElExtraLength, type, isContainExternal, zonesCache);
                    }
                }
                // Keeps this wire reachable until the loop is done.
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Snaps the first point onto the plane through the facility's base point with the wire's
        /// normal; a null facility leaves the points unchanged, and a non-null one needs at least
        /// one point.
        /// </summary>
        protected void UpdateStartPoint(FacilityEntity facEntity, PointArray pointArray)
        {
            if (facEntity != null)
            {
                Point basePoint = facEntity.BasePoint;
                Point normal = Normal;
                var value = Plane.Project(pointArray[0], normal, basePoint);
                pointArray[0] = value;
            }
        }

        /// <summary>
        /// Returns one line primitive per wire line, with HideShowPart set, only when the
        /// application runs in debug mode; otherwise it returns an empty list.
        /// </summary>
        protected PrimitiveList GetPrimitives_DebugRealLines()
        {
            if(!ValleLia.Application.Debug)
            {
                return new PrimitiveList();
            }
            var primitives = new PrimitiveList();
            for(int i = 0; i < GetLineCount(); ++i)
            {
                var line = new ValleLia.Primitives.Line();
                var shape = GetLine(i);
                line.Shape = shape;
                line.HideShowPart = true;
                primitives.Add(line);
            }
            return primitives;
        }
    }
}
