/*
 * Models a duct part that drops under a beam: two ends (items[1] and items[2]) and a list of data
 * slots set a centre line made of an optional straight S1, a slope down, a straight run under the
 * beam, a slope back up and an optional straight S2. GetCenterLinesPoints turns the slots into
 * that line, and UnderBeamCenter takes the bottom middle of the under-beam run from it. The
 * edge-line getters, heights, search points, trackers and alignment points are then built from
 * UnderBeamCenter with W3 and H3 or with sizes taken from the ends. Named values go through
 * GetParameter and SetParameter: the height and flow-direction names first, then the base class,
 * then the private DodgeBeam helpers that read and write slots. Read and Write store the slots
 * under fixed keys, and GetPrimitives picks a full, a single-line or an error drawing. MoveCenter
 * and ModifyOnAxis hand the part to its container to be remade when it has one, and move it
 * directly otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 梁巻き
    /// </summary>
    [Serializable]
    public partial class DodgeBeam : DuctParts, IMeasure, IModifyOnAxis
    {
        /// <summary>
        /// Leaves the data and the chained items unset; Clone calls it and then fills the new part
        /// with Copy, and InitializeData or Read fill the slots.
        /// </summary>
        public DodgeBeam()
        {
        }

        /// <summary>
        /// The data slots of a dodge beam, in the order of GetDefaultData: L, S (the straight run
        /// under the beam, the length of the through hole, named Height here), the drop of the
        /// under-beam part (Z1), curvature, curvature at maximum, W3 and H3 of the part under the
        /// beam (the through hole's section), S1 and S2 at the ends, and A1 and A2, the slopes.
        /// </summary>
        public static class Index
        {
            public const int Length = 0;
            public const int Height = 1;
            public const int Difference = 2;
            public const int Curvature = 3;
            public const int CurvatureMax = 4;
            public const int PassWidth = 5;
            public const int PassHeight = 6;
            /// <summary>
            /// Slots 7 (display mark) and 8 (mark text size) have no constant here; Read and Write
            /// give their keys.
            /// </summary>
            public const int StartStraight = 9;
            public const int EndStraight = 10;
            /// <summary>
            /// Slot 11, the UseA flag, has no constant. Only when it is true do slots 12 and 13
            /// replace the even split of what L leaves after S, S1 and S2. Slot 14 holds the mark
            /// text colour.
            /// </summary>
            public const int StartCurveLength = 12;
            public const int EndCurveLength = 13;
        }

        /// <summary>
        /// Maps CEQ shape data onto the duct's named parameters, but only for items whose BECode is
        /// "0202" or "0203". It returns true for those and false for any other, which are left
        /// untouched. L is the distance between the two connect points along MajorVector, S comes
        /// from NC, W3 from WC, H3 from HC, the drop from ZA, S1 from NA and S2 from NB. The slopes
        /// are what is left on either side once LA marks where the under-beam run begins.
        /// </summary>
        public static bool CEQDuct_SetParameter(CEQItem item)
        {
            bool result = false;

            if (item.BECode == "0202" || item.BECode == "0203")
            {
                result = true;

                var ceqDuct = item.Duct;

                // Indexes 0 and 1 must both exist: connect 0 plays the part of end 1 and connect 1
                // that of end 2.
                var connectItems = item.Facility.ConnectItems;
                var distance = connectItems[1].Point - connectItems[0].Point;
                // ComponentsOfVector keeps only the part along MajorVector, so a sideways or
                // vertical offset between the ends does not add to L. The result is rounded to two
                // places.
                var length = Calc.Round(distance.ComponentsOfVector(item.Facility.MajorVector), 2);
                item.Duct.Parameters.set_Double("Length", length);
                // These three are fixed values for every matching item, not read from the shape
                // data.
                item.Duct.Parameters["Curvature"] = "1.0";
                item.Duct.Parameters["CurvatureMax"] = "True";
                item.Duct.Parameters["DisplayMark"] = "True";
                var nc = ceqDuct.ShapeDatas.get_Double("NC");
                item.Duct.Parameters.set_Double("StraightLength", nc);
                var w3Key = "Duct_W3";
                item.Duct.Parameters.set_Double(w3Key, ceqDuct.ShapeDatas.get_Double("WC"));
                var h3Key = "Duct_H3";
                item.Duct.Parameters.set_Double(h3Key, ceqDuct.ShapeDatas.get_Double("HC"));
                var z1 = ceqDuct.ShapeDatas.get_Double("ZA");
                item.Duct.Parameters.set_Double("HeightZ1_Z1", z1);
                double nb = ceqDuct.ShapeDatas.get_Double("NB");
                double na = ceqDuct.ShapeDatas.get_Double("NA");
                item.Duct.Parameters.set_Double("StraightLength1", na);
                item.Duct.Parameters.set_Double("StraightLength2", nb);
                double la = ceqDuct.ShapeDatas.get_Double("LA");
                // A1 runs from the end of S1 to LA, and A2 is whatever L leaves after LA, S and
                // S2. Example: L 2000, LA 800, NA 100, NC 400 and NB 100 give A1 = 800 - 100 = 700
                // and A2 = 2000 - 800 - 400 - 100 = 700.
                var lengthA1 = la - na;
                var lengthA2 = length - la - nc - nb;
                // A negative slope, from shape data that does not fit inside L, is clamped to zero
                // before it is passed on.
                if (lengthA1 < 0)
                    lengthA1 = 0;
                if (lengthA2 < 0)
                    lengthA2 = 0;
                // Only unequal slopes turn UseA on, and the comparison is exact. With the example
                // above both are 700, UseA is off and the part falls back to splitting the free
                // length evenly. Raising NB to 200 makes A2 600, which turns UseA on with 700 and
                // 600.
                if (lengthA1 != lengthA2)
                {
                    item.Duct.Parameters.set_Boolean("UseA", true);
                    item.Duct.Parameters.set_Double("LengthA1", lengthA1);
                    item.Duct.Parameters.set_Double("LengthA2", lengthA2);
                }
                else
                {
                    item.Duct.Parameters.set_Boolean("UseA", false);
                }

                // The node base point lies NC/2 + LA past connect 0 along MajorVector, that is S1
                // + A1 + S/2, the middle of the under-beam run. This matches the distance
                // SetChainedItemDodgeBeam pushes end 1 back from the point it is given. With the
                // example numbers it is 200 + 800 = 1000.
                var increment = item.Facility.MajorVector * (nc * 0.5 + la);
                Point point = item.Facility.ConnectItems[0].Point + increment;
                item.Facility.NodeBasePoint = point;
                // End 1 faces back against MajorVector and end 2 along it, so both connect vectors
                // point out of the part.
                Point point2 = item.Facility.MajorVector * -1.0;
                item.Facility.ConnectItems[0].Vector = point2;
                CEQFacilityItem facility = item.Facility;
                facility.ConnectItems[1].Vector = facility.MajorVector;
                var thickness2 = item.Duct.Thickness2;
                // T16 becomes "true" for a Thickness2 from 1.5 (or near it) up to but not
                // including 5.0. Outside that range the parameter is left as it was, not set to
                // false.
                if (thickness2 > 1.5 || Calc.IsNearValue(thickness2, 1.5))
                {
                    CEQDuctItem duct = item.Duct;
                    if (duct.Thickness2 < 5.0)
                        duct.Parameters["T16"] = "true";
                }
            }

            return result;
        }

        /// <summary>
        /// Moves the part so that UnderBeamCenter, the bottom middle of the under-beam run, lands
        /// on point. Inside a container the node is moved and the container remade with RemakeMove;
        /// a free part is moved by the same vector through Move.
        /// </summary>
        public void MoveCenter(Point point)
        {
            var container = FindEntity(ContainerID) as Container;
            // The vector is taken before anything moves, so it is the whole offset from the
            // current centre.
            var v = point - UnderBeamCenter;
            if (container != null)
            {
                container.NodeMoveOnlyContainer(this, v);
                container.ReplaceContainer(base.ID, ContainerNode.WorkFlag.RemakeMove);
            }
            else
            {
                MoveArg marg = new MoveArg();
                marg.MoveVector = v;
                this.Move(marg);
            }
        }

        /// <summary>
        /// Returns the centre line from one end up to the point level with UnderBeamCenter: from
        /// end 1 for portNo 1, from end 2 for portNo 2, and an empty array for any other port. The
        /// walk stops at the first segment onto which UnderBeamCenter projects strictly inside. A
        /// centre line of start, under start, under end and end therefore yields start, under start
        /// and the middle of the under-beam run. If no segment contains the projection strictly,
        /// every point is returned.
        /// </summary>
        public PointArray GetCenterLinesPointsToCenterPoint(int portNo)
        {
            if (1 <= portNo && portNo <= 2)
            {
                // UnderBeamCenter sits H3/2 below the under-beam centre line; projecting it onto a
                // segment brings it back onto the line.
                var stPoint = UnderBeamCenter;

                var centerLinesPoints = GetCenterLinesPoints();
                if (portNo == 2)
                {
                    // Reversing the points lets the same walk start from end 2.
                    centerLinesPoints.Reverse();
                }

                var centerLinesPoint = new PointArray();
                for (int i = 0; i < centerLinesPoints.Count; i++)
                {
                    if (i > 0)
                    {
                        var point2 = centerLinesPoints[i];
                        var point1 = centerLinesPoints[i - 1];
                        var line = new Line(point1, point2);
                        var projectPoint = line.Project(stPoint);
                        // A projection landing on either end of the segment is not taken. The
                        // search goes on to the next segment, and the corner itself is added as an
                        // ordinary point.
                        if (line.IsOnLine(projectPoint) && !line.S.IsNear(projectPoint) && !line.E.IsNear(projectPoint))
                        {
                            // The projected point ends the list; the segment's own end point is
                            // not added after it.
                            centerLinesPoint.Add(projectPoint);
                            break;
                        }
                    }

                    var point = centerLinesPoints[i];
                    centerLinesPoint.Add(point);
                }

                GC.KeepAlive(this);
                return centerLinesPoint;
            }
            else
            {
                return new PointArray();
            }
        }

        /// <summary>
        /// Z1 as shown to the user is the drop between the bottom of end 1 and the bottom of the
        /// under-beam run, while slot 2 holds the drop between their centre lines. The two differ
        /// by half of end 1's height less H3. Example: slot 2 = 300, an end-1 height of 500 and H3
        /// 300 give Z1 = 300 - 200/2 = 200, and the setter turns 200 back into 300.
        /// </summary>
        public double HightZ1
        {
            get
            {
                var dz1 = (double)this.get_Data(2);
                var height = this.get_ChainedItem(1).Size.Value2;
                var dh3 = height - H3;
                // When end 1's normal points downwards the slot is stored with the opposite sign,
                // so it is flipped here to keep Z1 in the same sense.
                if (this.get_ChainedItem(1).Normal.Z < -0.001)
                {
                    dz1 = -dz1;
                }

                return dz1 - dh3 * 0.5;
            }

            set
            {
                var height = this.get_ChainedItem(1).Size.Value2;
                var dh3 = height - H3;
                var dz1 = value + dh3 * 0.5;
                // The sign is flipped after the half height is added, the reverse order of the
                // getter, so a set followed by a get returns the same Z1.
                if (this.get_ChainedItem(1).Normal.Z < -0.001)
                {
                    dz1 = -dz1;
                }

                this.set_Data(2, dz1);
            }
        }

        /// <summary>
        /// Height of the under-beam run: slot 6 when it is above zero, otherwise the height of end
        /// 1. A zero or negative slot counts as not given.
        /// </summary>
        public double H3
        {
            get
            {
                double height = items[1].Size.Value2;
                if ((double)get_Data(6) > 0)
                    height = (double)get_Data(6);
                return height;
            }
        }

        /// <summary>
        /// Width of the under-beam run: slot 5 when it is above zero, otherwise the width of end 1.
        /// </summary>
        public double W3
        {
            get
            {
                double width = items[1].Size.Value1;
                if ((double)get_Data(5) > 0)// 直部販売幅指定有り
                    width = (double)get_Data(5);
                return width;
            }
        }

        /// <summary>
        /// Axial length of slope A1. Unless UseA is set, it is half of what L leaves after S, S1
        /// and S2, with S counted as zero when it is not positive or not shorter than L. Example: L
        /// 1820, S 500 and S1 = S2 = 0 give (1820 - 500) / 2 = 660. With more than 13 slots and
        /// slot 11 true, slot 12 is used as it stands.
        /// </summary>
        public double CurveLength1
        {
            get
            {
                var length = (double)this.data[0];
                var straightLength = (double)this.data[1];
                var straightLength1 = 0.0;
                var straightLength2 = 0.0;
                // Shorter data lists are accepted; a missing S1 or S2 counts as zero.
                if (this.data.Count > 9)
                {
                    straightLength1 = (double)data[9];
                }

                if (this.data.Count > 10)
                {
                    straightLength2 = (double)data[10];
                }

                if (length <= straightLength || straightLength <= 0)
                {
                    straightLength = 0.0;
                }

                System.Double curveLength = (length - straightLength - straightLength1 - straightLength2) * 0.5;
                // The slot count is checked before slot 11 is read, so a list of 13 slots or fewer
                // keeps the even split.
                if (this.data.Count > 13 && (bool)this.data[11])
                {
                    curveLength = (double)this.data[12];
                }

                GC.KeepAlive(this);
                return curveLength;
            }
        }

        /// <summary>
        /// Axial length of slope A2, worked out exactly as CurveLength1 but taking slot 13 when
        /// UseA is set; without UseA the two slopes are equal.
        /// </summary>
        public double CurveLength2
        {
            get
            {
                var length = (double)this.data[0];
                var straightLength = (double)this.data[1];
                var straightLength1 = 0.0;
                var straightLength2 = 0.0;
                if (this.data.Count > 9)
                {
                    straightLength1 = (double)data[9];
                }

                if (this.data.Count > 10)
                {
                    straightLength2 = (double)data[10];
                }

                if (length <= straightLength || straightLength <= 0)
                {
                    straightLength = 0.0;
                }

                System.Double curveLength = (length - straightLength - straightLength1 - straightLength2) * 0.5;
                if (this.data.Count > 13 && (bool)this.data[11])
                {
                    curveLength = (double)this.data[13];
                }

                GC.KeepAlive(this);
                return curveLength;
            }
        }

        /// <summary>
        /// The centre line from end 1 to end 2: S1 straight from end 1, the slope A1 down to the
        /// part under the beam, that part (what L leaves after S1, A1, A2 and S2), the slope A2 up
        /// and S2 straight into end 2. The part under the beam lies lower than end 1 by slot 2,
        /// measured between the centre lines against the end-1 normal. A zero S1 or S2 adds no point.
        /// </summary>
        public PointArray GetCenterLinesPoints()
        {
            var points = new PointArray();
            ChainedItem start = items[1];
            ChainedItem end = items[2];
            // Without both ends there is no frame to build in. The empty array makes
            // UnderBeamCenter fall back to BasePoint and both drawing methods return null.
            if (start == null || end == null)
            {
                return points;
            }

            // End vectors point out of the part, so end 1's vector is reversed to walk from end 1
            // towards end 2.
            var direction = -start.Vector;
            var normal = start.Normal;
            var length = (double)get_Data(0);
            var straightLength1 = data.Count > 9 ? (double)data[9] : 0.0;
            var straightLength2 = data.Count > 10 ? (double)data[10] : 0.0;
            var curveLength1 = CurveLength1;
            // Whatever the slopes and straights leave of L is the under-beam run. A negative
            // remainder, when UseA slopes are too long, becomes zero and the two under points
            // coincide. Example: L 1820 with A1 = A2 = 660 and no S1 or S2 leaves 500.
            var underLength = length - straightLength1 - straightLength2 - curveLength1 - CurveLength2;
            if (underLength < 0.0)
            {
                underLength = 0.0;
            }

            // The run starts S1 + A1 along the duct and slot 2 down against end 1's normal; a
            // negative slot 2 raises it instead.
            var underStart = start.Point + direction * (straightLength1 + curveLength1) - normal * (double)get_Data(2);
            var underEnd = underStart + direction * underLength;

            points.Add(start.Point);
            if (straightLength1 > 0.0)
            {
                points.Add(start.Point + direction * straightLength1);
            }

            points.Add(underStart);
            // The last point is taken where end 2's chained item lies, not derived from L, so the
            // slope after the run joins whatever gap is left up to end 2.
            points.Add(underEnd);
            if (straightLength2 > 0.0)
            {
                points.Add(end.Point - direction * straightLength2);
            }

            points.Add(end.Point);
            GC.KeepAlive(this);
            return points;
        }

        /// <summary>
        /// The middle of the bottom of the part under the beam: half way along it on the centre
        /// line, lowered by half of H3.
        /// </summary>
        public Point UnderBeamCenter
        {
            get
            {
                var points = GetCenterLinesPoints();
                // The under start is the third point when S1 adds one and the second otherwise,
                // matching the order in which GetCenterLinesPoints adds them.
                int index = (data.Count > 9 && (double)data[9] > 0.0) ? 2 : 1;
                // Too few points, as when an end is missing, give BasePoint instead.
                if (points.Count < index + 2)
                {
                    return BasePoint;
                }

                var center = (points[index] + points[index + 1]) * 0.5;
                // The point is lowered along end 1's normal by H3/2, so for a part whose normal
                // points up it is on the bottom face of the run.
                var result = center - items[1].Normal * (H3 * 0.5);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Gives a point on the top edge of the under-beam section, H3 above UnderBeamCenter along
        /// end 2's normal. It moves from the +YVector corner at interpolater 0 to the −YVector
        /// corner at 1, since Line.Lerp starts at its first argument. GetParameter reads it at 0.5,
        /// the middle of the edge.
        /// </summary>
        public Point get_OnLineTopOfUnderBeam(double interpolater)
        {
            var w3 = W3;
            var h3 = H3;
            var normalDepth = this.items[2].Normal * h3;
            var topCenter = UnderBeamCenter + normalDepth;
            var yVector = this.items[2].YVector;
            var dw3 = w3 * 0.5;
            var decrement = yVector * dw3;
            var startPoint = topCenter - decrement;
            var increment = this.items[2].YVector * dw3;
            var endPoint = topCenter + increment;
            var result = Line.Lerp(endPoint, startPoint, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Gives a point on the bottom edge at UnderBeamCenter's level, from the −YVector corner at
        /// 0 to the +YVector corner at 1. Together, the top, left, bottom and right getters walk
        /// round the section in one direction, the same directions CreateSearchPoints gives its
        /// four lines.
        /// </summary>
        public Point get_OnLineBottomOfUnderBeam(double interpolater)
        {
            var w3 = W3;

            double h = H3;

            var bottomCenter = UnderBeamCenter;
            var yVector = items[2].YVector;
            var dw3 = w3 * 0.5;
            var decrement = yVector * dw3;
            var startPoint = bottomCenter - decrement;
            var increment = items[2].YVector * dw3;
            var endPoint = bottomCenter + increment;
            var result = Line.Lerp(startPoint, endPoint, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Gives a point on the left edge, on the −YVector side, from the top corner at 0 down to
        /// the bottom corner at 1.
        /// </summary>
        public Point get_OnLineLeftOfUnderBeam(double interpolater)
        {
            var w3 = W3;

            double h3 = H3;

            var left1 = UnderBeamCenter;
            var yVector = items[2].YVector;
            var dw3 = w3 * 0.5;
            var yVectorPlus = yVector * dw3;
            var normal = items[2].Normal * h3;
            var startPoint = left1 + normal - yVectorPlus;
            var increment = items[2].YVector * dw3;
            var endPoint = left1 - increment;
            var result = Line.Lerp(startPoint, endPoint, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Gives a point on the right edge, on the +YVector side, from the bottom corner at 0 up to
        /// the top corner at 1.
        /// </summary>
        public Point get_OnLineRightOfUnderBeam(double interpolater)
        {
            var w3 = W3;

            double h3 = H3;

            var right1 = UnderBeamCenter;
            var yVector = items[2].YVector;
            var dw3 = w3 * 0.5;
            var yVectorPlus = yVector * dw3;
            var normal = items[2].Normal * h3;
            var startPoint = right1 + normal + yVectorPlus;
            var increment = items[2].YVector * dw3;
            var endPoint = right1 + increment;
            var result = Line.Lerp(endPoint, startPoint, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Works like the top edge, but lifted by the insulation thickness on top of H3. The width
        /// stays W3, so only the height grows with insulation.
        /// </summary>
        public Point get_OnLineTopOfUnderBeamWithInsulation(double interpolater)
        {
            var w3 = W3;

            var dh3 = H3;
            double normalDepth = InsulationThickness + dh3;

            var normal = items[2].Normal * normalDepth;
            var topCenter = UnderBeamCenter + normal;
            var yVector = items[2].YVector;
            var dw3 = w3 * 0.5;
            var decrement = yVector * dw3;
            var startPoint = topCenter - decrement;
            var increment = items[2].YVector * dw3;
            var endPoint = topCenter + increment;
            var result = Line.Lerp(endPoint, startPoint, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Indexer named OnLineBottomOfUnderBeamWithInsulation: the bottom edge lowered by the
        /// insulation thickness, running from −YVector to +YVector like the bare bottom edge.
        /// GetParameter reads it at 0.5 for the insulated heights.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("OnLineBottomOfUnderBeamWithInsulation")]
        public Point this[double interpolater]
        {
            get
            {
                var w3 = W3;

                var h3 = H3;

                var decrementOfNormal = this.items[2].Normal * InsulationThickness;
                var bottomCenter = UnderBeamCenter - decrementOfNormal;
                var yVector = this.items[2].YVector;
                var dw3 = w3 * 0.5;
                var decrementOfYVector = yVector * dw3;
                var startPoint = bottomCenter - decrementOfYVector;
                var increment = this.items[2].YVector * dw3;
                var endPoint = bottomCenter + increment;
                var result = Line.Lerp(startPoint, endPoint, interpolater);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Returns zero whatever the sizes of the part.
        /// </summary>
        public double SurfaceAreaReal
        {
            get
            {
                return (double)0;
            }
        }

        /// <summary>
        /// Replaces every slot with the list from GetDefaultData, including the text size and
        /// colour read from DrawingSettings.
        /// </summary>
        public override void InitializeData()
        {
            this.Data = GetDefaultData();
        }

        public override bool IsShowSingleMark()
        {
            return true;
        }

        /// <summary>
        /// Default slots in index order: L 1820, S 500, drop 300, curvature 1.0, curvature maximum
        /// off, W3 and H3 0 (so end 1's size is used), mark shown, mark text size from settings
        /// (100 if unset), S1 and S2 0, UseA off, A1 and A2 400, and mark text colour from settings
        /// (0 if unset). While UseA is off, the two 400s are ignored and each slope is (1820 - 500)
        /// / 2 = 660.
        /// </summary>
        public override List<object> GetDefaultData()
        {
            return DuctParts.GetDataList(1820.0, 500.0, 300.0, 1.0, false, 0.0, 0.0, true,
                this.DrawingSettings.GetDouble("StaticSettings.Facility.DuctPartsTextSize", 100.0), 0.0, 0.0, false, 400.0, 400.0,
                (short)this.DrawingSettings.GetInt16("StaticSettings.Facility.DuctPartsTextColor", (short)0));
        }

        /// <summary>
        /// Tells callers that ReverseEdgeLength can swap this part's end-related lengths.
        /// </summary>
        public override bool IsReverseEdgeLength()
        {
            return true;
        }

        /// <summary>
        /// Swaps the values tied to each end when the ends trade places: S1 with S2 and A1 with A2,
        /// written with set_DataOnly. The drop in slot 2 is measured from end 1, so it is shifted
        /// by the height difference between the ends. Example: a drop of 300 with GetHeight giving
        /// 3000 for end 1 and 2900 for end 2 becomes 300 + (2900 - 3000) = 200. The method returns
        /// true even when an end is missing and the drop is left alone.
        /// </summary>
        public override bool ReverseEdgeLength()
        {
            var edgeLengthS1 = (double)this.get_Data(9);
            var edgeLengthS2 = (double)this.get_Data(10);
            this.set_DataOnly(9, edgeLengthS2);
            this.set_DataOnly(10, edgeLengthS1);

            var lengthA1 = (double)this.get_Data(12);
            var lengthA2 = (double)this.get_Data(13);
            this.set_DataOnly(12, lengthA2);
            this.set_DataOnly(13, lengthA1);
            if (this.get_ChainedItem(1) != null && this.get_ChainedItem(2) != null)
            {
                var z1 = this.get_ChainedItem(1).GetHeight(2);
                var z2 = this.get_ChainedItem(2).GetHeight(2);
                var z1Height = (double)this.get_Data(2) + (z2 - z1);
                this.set_DataOnly(2, z1Height);
            }

            return true;
        }

        protected override bool IsReviceConnctType()
        {
            return true;
        }

        /// <summary>
        /// Starts from the base class flag. Only a RemakeUnconditional answer for the name "Length"
        /// is changed, to RemakeMove; other names and flags pass through unchanged.
        /// </summary>
        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
        {
            var result = base.GetContainerNodeWorkFlag(name);
            if (result == ContainerNode.WorkFlag.RemakeUnconditional)
            {
                // ダクト部材は芯が残っていれば移動する
                result = name == "Length" ? ContainerNode.WorkFlag.RemakeMove : result;
            }

            GC.KeepAlive(this);
            return result;
        }

        public override bool IsRealSizeSingle()
        {
            return true;
        }

        /// <summary>
        /// Gives the two neighbouring nodes in walking order. reverse is only ever set to true
        /// here: when the node walked from is end 1's neighbour and this part is the parent, or
        /// when it is end 2's neighbour and the part is not the parent. A true value passed in
        /// stays true. Without reverse the order is end 1's node, then end 2's.
        /// </summary>
        public override ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore, ref bool reverse)
        {
            // The chains are indexed by end number, 1 and 2.
            var chains = GetCEQNodeChains();
            if (nodeBefore != null)
            {
                if (chains[1].Node != null && chains[1].Node.ID == nodeBefore.ID)
                {
                    if (isParent)
                    {
                        reverse = true;
                    }
                }
                else if (chains[2].Node != null && chains[2].Node.ID == nodeBefore.ID)
                {
                    if (!isParent)
                    {
                        reverse = true;
                    }
                }
            }

            var nodes = new ContainerNode[2];
            if (!reverse)
            {
                nodes[0] = chains[1].Node;
                nodes[1] = chains[2].Node;
            }
            else
            {
                nodes[0] = chains[2].Node;
                nodes[1] = chains[1].Node;
            }

            GC.KeepAlive(this);
            return nodes;
        }

        /// <summary>
        /// Marks the part as an error part when its ends are kinked, the same test that makes
        /// GetPrimitives draw the question primitives.
        /// </summary>
        public override bool IsQuestionParts()
        {
            return IsKinkChainedItem(ChainedItems);
        }

        /// <summary>
        /// Fabrication of this part goes through a FabricateDuctUnitOfDodgeBeam built around it.
        /// </summary>
        public override FabricateDuctUnit GetFabricateDuctUnit()
        {
            return new FabricateDuctUnitOfDodgeBeam(this);
        }

        /// <summary>
        /// Returns three identification rows of (label, code, value): the part ID row under code
        /// "107" carrying EntityName, and the shape and direction rows, both with code "0" and the
        /// value "なし".
        /// </summary>
        public override List<Tuple<string, string, string>> GetFabricateDuctExportValues_PartsInfos()
        {
            var partsInfos = new List<Tuple<string, string, string>>();
            var valueKey = "107";
            var valueKeyBase = "部材ID";
            partsInfos.Add(new Tuple<string, string, string>(valueKeyBase, valueKey, EntityName));
            partsInfos.Add(new Tuple<string, string, string>("形状", "0", "なし"));
            partsInfos.Add(new Tuple<string, string, string>("向き", "0", "なし"));
            GC.KeepAlive(this);
            return partsInfos;
        }

        /// <summary>
        /// Returns fabrication rows of (name, value, unit), with the unit always empty. First come
        /// the six sizes from the ends, W3 and H3. Then S1, L1 (slope A1), S, S2, L2 (slope A2) and
        /// L, read back through GetParameter. Z1 and Z2 come last.
        /// </summary>
        public override List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters()
        {
            string w1Str;
            string h1Str;
            string w2Str;
            string h2Str;
            string w3Str;
            string h3Str;
            string length1Str = null;
            string length_A1Str = null;
            string straightLengthStr = null;
            string length2Str = null;
            string length_A2Str = null;
            string lengthStr = null;
            var parameters = new List<Tuple<string, string, string>>();

            //ダクトサイズ
            {
                var w1Double = this.get_ChainedItem(1).Size.Value1;
                var h1Double = this.get_ChainedItem(1).Size.Value2;
                var w2Double = this.get_ChainedItem(2).Size.Value1;
                var h2Double = this.get_ChainedItem(2).Size.Value2;
                var w3Double = W3;
                var h3Double = H3;

                {
                    var name = "W1";
                    string unit = "";
                    parameters.Add(new Tuple<string, string, string>(name, w1Double.ToString(), unit));
                    w1Str = w1Double.ToString();
                    name = "H1";
                    unit = "";
                    parameters.Add(new Tuple<string, string, string>(name, h1Double.ToString(), unit));
                    h1Str = h1Double.ToString();
                }
                {
                    var name = "W2";
                    string unit = "";
                    parameters.Add(new Tuple<string, string, string>(name, w2Double.ToString(), unit));
                    w2Str = w2Double.ToString();
                    name = "H2";
                    unit = "";
                    parameters.Add(new Tuple<string, string, string>(name, h2Double.ToString(), unit));
                    h2Str = h2Double.ToString();
                }
                {
                    var name = "W3";
                    string unit = "";
                    parameters.Add(new Tuple<string, string, string>(name, w3Double.ToString(), unit));
                    w3Str = w3Double.ToString();
                    name = "H3";
                    unit = "";
                    parameters.Add(new Tuple<string, string, string>(name, h3Double.ToString(), unit));
                    h3Str = h3Double.ToString();
                }

                // Each string starts empty, so a name GetParameter does not resolve still gives a
                // row, with an empty value.
                length1Str = "";
                this.GetParameter("EdgeLength1", ref length1Str);
                parameters.Add(new Tuple<string, string, string>("S1", length1Str, ""));
                length_A1Str = "";
                this.GetParameter("Length_A1", ref length_A1Str);
                parameters.Add(new Tuple<string, string, string>("L1", length_A1Str, ""));
                straightLengthStr = "";
                this.GetParameter("StraightLength", ref straightLengthStr);
                parameters.Add(new Tuple<string, string, string>("S", straightLengthStr, ""));
                length2Str = "";
                this.GetParameter("EdgeLength2", ref length2Str);
                parameters.Add(new Tuple<string, string, string>("S2", length2Str, ""));
                length_A2Str = "";
                this.GetParameter("Length_A2", ref length_A2Str);
                parameters.Add(new Tuple<string, string, string>("L2", length_A2Str, ""));
                lengthStr = "";
                this.GetParameter("Length", ref lengthStr);
                parameters.Add(new Tuple<string, string, string>("L", lengthStr, ""));

                // Z1 and Z2 are measured along end 1's vector crossed with its YVector, the
                // direction of the section height. start1 and end1 are the two end centres offset
                // by half of each end's height against that direction. Z1 runs from end 1's face
                // to UnderBeamCenter and Z2 from UnderBeamCenter to end 2's face, each rounded
                // with Calc.Round.
                var yVector = this.get_ChainedItem(1).YVector;
                var width = Point.Cross(this.get_ChainedItem(1).Vector, yVector);
                var decrement1 = width * this.get_ChainedItem(1).Size.Value2 * 0.5;
                var start1 = this.get_ChainedItem(1).CenterPoint - decrement1;
                var decrement2 = width * this.get_ChainedItem(2).Size.Value2 * 0.5;
                var end1 = this.get_ChainedItem(2).CenterPoint - decrement2;
                var under = UnderBeamCenter;
                var startToUnder = Point.ComponentsOfVector(under - start1, width);
                var z1 = Calc.Round(startToUnder);
                var z1Str = "";
                var z1Key = "Z1";
                parameters.Add(new Tuple<string, string, string>(z1Key, z1.ToString(), z1Str));
                var endToUnder = Point.ComponentsOfVector(end1 - under, width);
                var z2 = Calc.Round(endToUnder);
                var z2Str = "";
                var z2Key = "Z2";
                parameters.Add(new Tuple<string, string, string>(z2Key, z2.ToString(), z2Str));
            }
            GC.KeepAlive(this);
            return parameters;
        }

        /// <summary>
        /// Builds the fabrication size text as W×H for each end, with the end of larger area first.
        /// Example: end 1 400×300 and end 2 500×300 give "500W×300H 400W×300H"; equal areas keep
        /// end 1 first. The text is empty when any of the four size parameters cannot be read.
        /// </summary>
        public override string FabricateDuctUnitSizeText
        {
            get
            {
                string w1 = null;
                string h1 = null;
                string w2 = null;
                string h2 = null;
                if (this.GetParameter("Duct_W1", ref w1) && this.GetParameter("Duct_H1", ref h1) && this.GetParameter("Duct_W2", ref w2) && this.GetParameter("Duct_H2", ref h2))
                {
                    // Without both ends the area test is skipped and end 1 goes first.
                    if (this.get_ChainedItem(1) != null && this.get_ChainedItem(2) != null)
                    {
                        if (this.get_ChainedItem(1).Size.Area < this.get_ChainedItem(2).Size.Area)
                        {
                            var w = "W×";
                            var h = "H ";
                            var h2W = "H";
                            var text = w2 + w + h2 + h + w1 + w + h1 + h2W;
                            GC.KeepAlive(this);
                            return text;
                        }
                    }

                    {
                        var w = "W×";
                        var h = "H ";
                        var w2H = "H";
                        var text = w1 + w + h1 + h + w2 + w + h2 + w2H;
                        GC.KeepAlive(this);
                        return text;
                    }
                }

                GC.KeepAlive(this);
                return "";
            }
        }

        /// <summary>
        /// Builds default chained items only when there are none, so ends already set through
        /// SetChainedItem are kept.
        /// </summary>
        public override void CreateChainedItem()
        {
            if (this.items == null || this.items.Count == 0)
            {
                base.CreateChainedItem();
            }
        }

        /// <summary>
        /// Picks the drawing. For ends that are not kinked it is the full drawing, or the
        /// single-line one where canSingleDepiction allows it. An empty single-line result gets a
        /// dummy point at BasePoint so the part still shows. A null from either drawing, or kinked
        /// ends, give the question primitives.
        /// </summary>
        public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            Primitives.Primitives primitives = null;
            if (!IsKinkChainedItem(ChainedItems))
            {
                if (!canSingleDepiction(drawingSurface))
                {
                    // 本来の部材の表記

                    primitives = GetPrimitivesDodgeBeam(drawingSurface);
                }
                else
                {
                    // 簡略の部材の表記

                    primitives = GetPrimitivesSingleDodgeBeam(drawingSurface);
                    if (primitives != null)
                    {
                        if (primitives.Count == 0)
                        {
                            primitives.Add("point", GetDummyPointPrimitive(BasePoint));
                        }
                    }
                }
            }

            if (primitives == null)
            {
                GC.KeepAlive(this);
                // エラー部材の表記

                return this.GetQuestionPrimitives(drawingSurface);
            }

            return primitives;
        }

        public override string EntityType
        {
            get
            {
                return EntityTypeName;
            }
        }

        /// <summary>
        ///  ツールチップ表示のメッセージを取得します。
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                var message = "";

                // Outside plan mode the text is the base floor name, the bottom height with "mm"
                // removed, and "+" in front when that height is zero or more. The top height
                // follows in brackets after "天端", then the fabrication and extra text. Example:
                // bottom 2500 and top 2800 give "+2500(天端 2800)" after the floor name; a negative
                // bottom already carries its minus sign.
                if (!Application.PlanMode)
                {
                    var propertyInfo = ValleLia.Application.PropertyInfos["Route.BaseFloorName"];
                    message = GetPropertyText(propertyInfo);
                    var propertyInfoBottonHeight = ValleLia.Application.PropertyInfos["Route.BottomHeight"];
                    var bottonHeight = GetPropertyText(propertyInfoBottonHeight, "a").Replace("mm", "");
                    var propertyInfoTopHeight = ValleLia.Application.PropertyInfos["Route.TopHeight"];
                    var topHeight = GetPropertyText(propertyInfoTopHeight, "a").Replace("mm", "");
                    if (StringConvert.ToDouble(bottonHeight) >= 0)
                    {
                        message += "+" + bottonHeight + "(天端 " + topHeight + ")";
                    }
                    else
                    {
                        message += bottonHeight + "(天端 " + topHeight + ")";
                    }

                    message += GetFabricateToolTipText();

                    message += GetAddToolTipMessage();
                }

                // Debug text is appended whenever ExtendedInfoToolTip is on, in plan mode too.
                if (ValleLia.Application.PartsOptionSettings.ExtendedInfoToolTip)
                {
                    message += GetDebugToolTipMessage();
                }

                return message;
            }
        }

        public override bool HideAppellationInToolTipText
        {
            get
            {
                // The name is hidden exactly when the application is in plan mode, the same mode
                // in which ToolTipMessage leaves out the height text.
                bool result = Application.PlanMode;
                GC.KeepAlive(this);
                return result;
            }
        }

        public override string Appellation
        {
            get
            {
                // An unfixed size replaces the base appellation with a fixed name carrying a
                // bracketed note.
                if (UnfixedSize)
                {
                    return "梁巻き [サイズ未定]";
                }
                else
                {
                    return base.Appellation;
                }
            }
        }

        public override bool EnableAggregate
        {
            get
            {
                return false;
            }

        }

        /// <summary>
        /// A new part filled by Copy. Copy adds nothing to the base copy, so the slots and ends are
        /// copied however the base class copies them.
        /// </summary>
        public override DbEntity Clone()
        {
            DodgeBeam dodgeBeam;
            dodgeBeam = new DodgeBeam();
            dodgeBeam.Copy(this);
            return dodgeBeam;
        }

        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
        }

        /// <summary>
        /// Rebuilds the slots from stored keys. Each key that is found overwrites only its own
        /// slot; missing keys keep the defaults. Some keys differ from the parameter names: DuctW
        /// and DuctH fill W3 and H3 (slots 5 and 6), and A1 and A2 fill slots 12 and 13.
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            // These defaults match GetDefaultData, except that the text size and colour are the
            // plain constants 100 and 0 rather than values from DrawingSettings.
            data = DuctParts.GetDataList(1820.0, 500.0, 300.0, 1.0, false, 0.0, 0.0, true, 100.0, 0.0, 0.0, false, 400.0, 400.0, (short)0);
            var length = 0.0;
            if (reader.ReadDouble("Length", ref length))
            {
                data[0] = length;
            }

            var straightLength = 0.0;
            if (reader.ReadDouble("StraightLength", ref straightLength))
            {
                data[1] = straightLength;
            }

            var difference = 0.0;
            if (reader.ReadDouble("Difference", ref difference))
            {
                data[2] = difference;
            }

            var curvature = 0.0;
            if (reader.ReadDouble("Curvature", ref curvature))
            {
                data[3] = curvature;
            }

            var curvatureMax = false;
            if (reader.ReadBoolean("CurvatureMax", ref curvatureMax))
            {
                data[4] = curvatureMax;
            }

            var w3Value = 0.0;
            if (reader.ReadDouble("DuctW", ref w3Value))
            {
                data[5] = w3Value;
            }

            var h3Value = 0.0;
            if (reader.ReadDouble("DuctH", ref h3Value))
            {
                data[6] = h3Value;
            }

            var displayMark = false;
            if (reader.ReadBoolean("DisplayMark", ref displayMark))
            {
                data[7] = displayMark;
            }

            var markTextSize = 100.0;
            if (reader.ReadDouble("MarkTextSize", ref markTextSize))
            {
                data[8] = markTextSize;
            }
            var straightLength1Value = 0.0;
            if (reader.ReadDouble("StraightLength1", ref straightLength1Value))
            {
                data[9] = straightLength1Value;
            }

            var straightLength2Value = 0.0;
            if (reader.ReadDouble("StraightLength2", ref straightLength2Value))
            {
                data[10] = straightLength2Value;
            }

            var useA = false;
            if (reader.ReadBoolean("UseA", ref useA))
            {
                data[11] = useA;
            }

            var a1Value = 0.0;
            if (reader.ReadDouble("A1", ref a1Value))
            {
                data[12] = a1Value;
            }

            var a2Value = 0.0;
            if (reader.ReadDouble("A2", ref a2Value))
            {
                data[13] = a2Value;
            }

            short color = 0;
            if (reader.ReadInt16("MarkTextColor", ref color))
            {
                data[14] = color;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes each slot under the key Read expects and skips slots that are missing or null.
        /// The mark text size and colour are the exception: when absent, the current
        /// DrawingSettings value (or 100 and 0) is written, so the output always carries them.
        /// </summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            if (data.Count > 0 && data[0] != null)
            {
                double length = (double)data[0];
                writer.WriteDouble("Length", length);
            }

            if (data.Count > 1 && data[1] != null)
            {
                double straightLength = (double)data[1];
                writer.WriteDouble("StraightLength", straightLength);
            }

            if (data.Count > 2 && data[2] != null)
            {
                double difference = (double)data[2];
                writer.WriteDouble("Difference", difference);
            }

            if (data.Count > 3 && data[3] != null)
            {
                double curvature = (double)data[3];
                writer.WriteDouble("Curvature", curvature);
            }

            if (data.Count > 4 && data[4] != null)
            {
                // The boolean passes through a byte and back; the value written is the same true
                // or false.
                byte curvatureMax = (byte)((bool)data[4] ? 1 : 0);
                writer.WriteBoolean("CurvatureMax", (bool)(curvatureMax != 0));
            }

            if (data.Count > 5 && data[5] != null)
            {
                double w3Value = (double)data[5];
                writer.WriteDouble("DuctW", w3Value);
            }

            if (data.Count > 6 && data[6] != null)
            {
                double h3Value = (double)data[6];
                writer.WriteDouble("DuctH", h3Value);
            }

            if (data.Count > 7 && data[7] != null)
            {
                byte displayMark = (byte)((bool)data[7] ? 1 : 0);
                writer.WriteBoolean("DisplayMark", (bool)(displayMark != 0));
            }

            if (data.Count > 8 && data[8] != null)
            {
                double markTextSize = (double)data[8];
                writer.WriteDouble("MarkTextSize", markTextSize);
            }
            else
            {
                var settingKey = "StaticSettings.Facility.DuctPartsTextSize";
                var key = "MarkTextSize";
                writer.WriteDouble(key, this.DrawingSettings.GetDouble(settingKey, 100));
            }

            if (data.Count > 9 && data[9] != null)
            {
                double straightLength1Value = (double)data[9];
                writer.WriteDouble("StraightLength1", straightLength1Value);
            }

            if (data.Count > 10 && data[10] != null)
            {
                double straightLength2Value = (double)data[10];
                writer.WriteDouble("StraightLength2", straightLength2Value);
            }

            if (data.Count > 11 && data[11] != null)
            {
                byte useA = (byte)((bool)data[11] ? 1 : 0);
                writer.WriteBoolean("UseA", (bool)(useA != 0));
            }

            if (data.Count > 12 && data[12] != null)
            {
                double a1Value = (double)data[12];
                writer.WriteDouble("A1", a1Value);
            }

            if (data.Count > 13 && data[13] != null)
            {
                double a2Value = (double)data[13];
                writer.WriteDouble("A2", a2Value);
            }

            if (data.Count > 14 && data[14] != null)
            {
                short color = (short)data[14];
                writer.WriteInt16("MarkTextColor", color);
            }
            else
            {
                var settingKey = "StaticSettings.Facility.DuctPartsTextColor";
                var key = "MarkTextColor";
                writer.WriteInt16(key, this.DrawingSettings.GetInt16(settingKey, 0));
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Resolves a named value in three stages: the names handled here, then base.GetParameter,
        /// then GetParameterDodgeBeam for the part's own slots. Names in the first stage return
        /// true without asking the base class, so they take precedence over it.
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            if (name == "BaseFloorName")
            {
                value = this.get_BaseFloorName(1);
            }
            else if (name == "TopHeight")
            {
                // TopHeight compares the middles of the top and bottom edges of the under-beam
                // section, as heights above end 1's floor, and returns the higher. The answer is
                // therefore the upper face even when the section's normal points downwards.
                var c = get_OnLineTopOfUnderBeam(0.5);
                var z1 = GetReviceHeightFromFloor(c.Z, this.get_BaseFloorName(1));
                var d = get_OnLineBottomOfUnderBeam(0.5);
                var z2 = GetReviceHeightFromFloor(d.Z, this.get_BaseFloorName(1));
                if (z1 < z2)
                    value = Calc.RoundEntity(z2).ToString();
                else
                    value = Calc.RoundEntity(z1).ToString();
            }
            else if (name == "BottomHeight" || name == "Height")
            {
                // BottomHeight and Height return the lower of the same two heights.
                var c = get_OnLineTopOfUnderBeam(0.5);
                var z1 = GetReviceHeightFromFloor(c.Z, this.get_BaseFloorName(1));
                var d = get_OnLineBottomOfUnderBeam(0.5);
                var z2 = GetReviceHeightFromFloor(d.Z, this.get_BaseFloorName(1));
                if (z1 < z2)
                    value = Calc.RoundEntity(z1).ToString();
                else
                    value = Calc.RoundEntity(z2).ToString();
            }
            else if (name == "TopHeight_Meter")
            {
                // The metre variants take a single edge without comparing it with the other, and
                // divide by 1000 before rounding: 2800 gives 2.8.
                var c = get_OnLineTopOfUnderBeam(0.5);
                var z1 = GetReviceHeightFromFloor(c.Z, this.get_BaseFloorName(1));
                var z = Calc.RoundEntity(z1 * 0.001);
                value = z.ToString();
            }
            else if (name == "BottomHeight_Meter" || name == "Height_Meter")
            {
                var d = get_OnLineBottomOfUnderBeam(0.5);
                var z2 = GetReviceHeightFromFloor(d.Z, this.get_BaseFloorName(1));
                var z = Calc.RoundEntity(z2 * 0.001);
                value = z.ToString();
            }
            else if (name == "TopHeightWithInsulation")
            {
                // The insulated heights compare the insulated top edge with the indexer's
                // insulated bottom edge in the same way.
                var c = get_OnLineTopOfUnderBeamWithInsulation(0.5);
                var z1 = GetReviceHeightFromFloor(c.Z, this.get_BaseFloorName(1));
                var d = this[0.5];
                var z2 = GetReviceHeightFromFloor(d.Z, this.get_BaseFloorName(1));
                if (z1 < z2)
                    value = Calc.RoundEntity(z2).ToString();
                else
                    value = Calc.RoundEntity(z1).ToString();
            }
            else if (name == "BottomHeightWithInsulation")
            {
                var c = get_OnLineTopOfUnderBeamWithInsulation(0.5);
                var z1 = GetReviceHeightFromFloor(c.Z, this.get_BaseFloorName(1));
                var d = this[0.5];
                var z2 = GetReviceHeightFromFloor(d.Z, this.get_BaseFloorName(1));
                if (z1 < z2)
                    value = Calc.RoundEntity(z1).ToString();
                else
                    value = Calc.RoundEntity(z2).ToString();
            }
            else
            {
                // Only names the base class does not resolve reach the end-specific and flow names
                // below.
                if (base.GetParameter(name, ref value))
                {
                    return true;
                }

                if (name == "Height1")
                {
                    var z1 = this.get_Height(1);
                    value = Calc.RoundEntity(z1).ToString();
                }
                else if (name == "Height2")
                {
                    var z2 = this.get_Height(2);
                    value = Calc.RoundEntity(z2).ToString();
                }
                else if (name == "VerticalHeight1")
                {
                    // Here VerticalHeight1 gives the same value as Height1.
                    var h = this.get_Height(1);
                    var z1 = h;
                    value = Calc.RoundEntity(z1).ToString();
                }
                else if (name == "VerticalHeight2")
                {
                    var h = this.get_Height(2);
                    var z2 = h;
                    value = Calc.RoundEntity(z2).ToString();
                }
                else if (name == "TopHeight1")
                {
                    var topZ1 = this.get_TopHeight(1);
                    value = Calc.RoundEntity(topZ1).ToString();
                }
                else if (name == "TopHeight2")
                {
                    var topZ2 = this.get_TopHeight(2);
                    value = Calc.RoundEntity(topZ2).ToString();
                }
                else if (name == "BottomHeight1")
                {
                    var bottomZ1 = this.get_BottomHeight(1);
                    value = Calc.RoundEntity(bottomZ1).ToString();
                }
                else if (name == "BottomHeight2")
                {
                    var bottomZ2 = this.get_BottomHeight(2);
                    value = Calc.RoundEntity(bottomZ2).ToString();
                }
                else if (name == "TopHeight1WithInsulation")
                {
                    var topZ1WithInsulation = this.get_TopHeightWithInsulation(1);
                    value = Calc.RoundEntity(topZ1WithInsulation).ToString();
                }
                else if (name == "TopHeight2WithInsulation")
                {
                    var topZ2WithInsulation = this.get_TopHeightWithInsulation(2);
                    value = Calc.RoundEntity(topZ2WithInsulation).ToString();
                }
                else if (name == "BottomHeight1WithInsulation")
                {
                    var bottomZ1WithInsulation = this.get_BottomHeightWithInsulation(1);
                    value = Calc.RoundEntity(bottomZ1WithInsulation).ToString();
                }
                else if (name == "BottomHeight2WithInsulation")
                {
                    var bottomZ2WithInsulation = this.get_BottomHeightWithInsulation(2);
                    value = Calc.RoundEntity(bottomZ2WithInsulation).ToString();
                }
                else if (name == "BaseFloorName1")
                {
                    value = this.get_BaseFloorName(1);
                }
                else if (name == "BaseFloorName2")
                {
                    value = this.get_BaseFloorName(2);
                }
                else if (name == "Flange_w")
                {
                    double flangeAddWidth1 = 0.0;
                    double flangeThickness1 = 0.0;
                    double flangeWidth1 = 0.0;
                    // Flange_w and Flange_h come from end 1 only: Flange_w is the first size
                    // GetFlangeSize fills and Flange_h the second.
                    this.GetFlangeSize(this.get_ChainedItem(1), ref flangeAddWidth1, ref flangeThickness1, ref flangeWidth1);
                    var flangeW1 = flangeAddWidth1;
                    value = flangeW1.ToString();
                }
                else if (name == "Flange_t")
                {
                    // The flange thickness is the fixed text "3", not read from the ends.
                    value = "3";
                }
                else if (name == "Flange_h")
                {
                    double flangeAddWidth1 = 0.0;
                    double flangeThickness1 = 0.0;
                    double flangeWidth1 = 0.0;
                    this.GetFlangeSize(this.get_ChainedItem(1), ref flangeAddWidth1, ref flangeThickness1, ref flangeWidth1);
                    var flangeH1 = flangeThickness1;
                    value = flangeH1.ToString();
                }
                else if (name == "Height1_Flow")
                {
                    // Flow names map to end numbers by flow direction. When IsReverseFlowDirection
                    // is true, 1 means end 1; otherwise 1 and 2 swap, so Height1_Flow reads
                    // Height2. The inner call's result is not checked, and the method still
                    // returns true.
                    if (IsReverseFlowDirection())
                    {
                        this.GetParameter("Height1", ref value);
                    }
                    else
                    {
                        this.GetParameter("Height2", ref value);
                    }
                }
                else if (name == "Height2_Flow")
                {
                    if (IsReverseFlowDirection())
                    {
                        this.GetParameter("Height2", ref value);
                    }
                    else
                    {
                        this.GetParameter("Height1", ref value);
                    }
                }
                else if (name == "VerticalHeight1_Flow")
                {
                    if (IsReverseFlowDirection())
                    {
                        this.GetParameter("VerticalHeight1", ref value);
                    }
                    else
                    {
                        this.GetParameter("VerticalHeight2", ref value);
                    }
                }
                else if (name == "VerticalHeight2_Flow")
                {
                    if (IsReverseFlowDirection())
                    {
                        this.GetParameter("VerticalHeight2", ref value);
                    }
                    else
                    {
                        this.GetParameter("VerticalHeight1", ref value);
                    }
                }
                else if (name == "TopHeight1_Flow")
                {
                    if (IsReverseFlowDirection())
                    {
                        this.GetParameter("TopHeight1", ref value);
                    }
                    else
                    {
                        this.GetParameter("TopHeight2", ref value);
                    }
                }
                else if (name == "TopHeight2_Flow")
                {
                    if (IsReverseFlowDirection())
                    {
                        this.GetParameter("TopHeight2", ref value);
                    }
                    else
                    {
                        this.GetParameter("TopHeight1", ref value);
                    }
                }
                else if (name == "BottomHeight1_Flow")
                {
                    if (IsReverseFlowDirection())
                    {
                        this.GetParameter("BottomHeight1", ref value);
                    }
                    else
                    {
                        this.GetParameter("BottomHeight2", ref value);
                    }
                }
                else if (name == "BottomHeight2_Flow")
                {
                    if (IsReverseFlowDirection())
                    {
                        this.GetParameter("BottomHeight2", ref value);
                    }
                    else
                    {
                        this.GetParameter("BottomHeight1", ref value);
                    }
                }
                else if (name == "TopHeight1WithInsulation_Flow")
                {
                    if (IsReverseFlowDirection())
                    {
                        this.GetParameter("TopHeight1WithInsulation", ref value);
                    }
                    else
                    {
                        this.GetParameter("TopHeight2WithInsulation", ref value);
                    }
                }
                else if (name == "TopHeight2WithInsulation_Flow")
                {
                    if (IsReverseFlowDirection())
                    {
                        this.GetParameter("TopHeight2WithInsulation", ref value);
                    }
                    else
                    {
                        this.GetParameter("TopHeight1WithInsulation", ref value);
                    }
                }
                else if (name == "BottomHeight1WithInsulation_Flow")
                {
                    if (IsReverseFlowDirection())
                    {
                        this.GetParameter("BottomHeight1WithInsulation", ref value);
                    }
                    else
                    {
                        this.GetParameter("BottomHeight2WithInsulation", ref value);
                    }
                }
                else if (name == "BottomHeight2WithInsulation_Flow")
                {
                    if (IsReverseFlowDirection())
                    {
                        this.GetParameter("BottomHeight2WithInsulation", ref value);
                    }
                    else
                    {
                        this.GetParameter("BottomHeight1WithInsulation", ref value);
                    }
                }
                else if (name == "BaseFloorName1_Flow")
                {
                    if (IsReverseFlowDirection())
                    {
                        this.GetParameter("BaseFloorName1", ref value);
                    }
                    else
                    {
                        this.GetParameter("BaseFloorName2", ref value);
                    }
                }
                else if (name == "BaseFloorName2_Flow")
                {
                    if (IsReverseFlowDirection())
                    {
                        this.GetParameter("BaseFloorName2", ref value);
                    }
                    else
                    {
                        this.GetParameter("BaseFloorName1", ref value);
                    }
                }
                else
                {
                    // Anything still unknown goes to the slot getter, whose false answer is the
                    // only way this method reports failure.
                    return GetParameterDodgeBeam(name, ref value);
                }
            }

            return true;
        }

        /// <summary>
        /// name の値を value から設定します。
        /// </summary>
        /// <param name="name">ID を指定します。</param>
        /// <param name="value">値を含む文字列を指定します。</param>
        /// <returns>成功した場合は true、失敗した場合は false。</returns>
        public override bool SetParameter(string name, string value)
        {
            bool result;

            if (name == "TopHeight")
            {
                result = true;
                // TopHeight moves the whole part up or down: BasePoint shifts by the new value
                // less the current height of the middle of the top edge. Example: a top at 2800
                // and a value of 3000 raise BasePoint by 200. Unlike GetParameter, it does not
                // compare with the bottom edge.
                var c = this.get_OnLineTopOfUnderBeam(0.5);
                var z = this.GetReviceHeightFromFloor(c.Z, this.get_BaseFloorName(1));
                var v = new Point(0.0, 0.0, StringConvert.ToDouble(value) - z);
                var basePoint = this.BasePoint + v;
                this.BasePoint = basePoint;
            }
            else if (name == "BottomHeight" || name == "Height")
            {
                result = true;
                // BottomHeight and Height do the same with the middle of the bottom edge.
                var c = this.get_OnLineBottomOfUnderBeam(0.5);
                var z = this.GetReviceHeightFromFloor(c.Z, this.get_BaseFloorName(1));
                var v = new Point(0.0, 0.0, StringConvert.ToDouble(value) - z);
                var basePoint = this.BasePoint + v;
                this.BasePoint = basePoint;
            }
            else if (name == "Height1")
            {
                // End-specific heights go to the per-end setters with the end number 1 or 2.
                result = true;
                this.set_Height(1, StringConvert.ToDouble(value));
            }
            else if (name == "Height2")
            {
                result = true;
                this.set_Height(2, StringConvert.ToDouble(value));
            }
            else if (name == "TopHeight1")
            {
                result = true;
                this.set_TopHeight(1, StringConvert.ToDouble(value));
            }
            else if (name == "TopHeight2")
            {
                result = true;
                this.set_TopHeight(2, StringConvert.ToDouble(value));
            }
            else if (name == "BottomHeight1")
            {
                result = true;
                this.set_BottomHeight(1, StringConvert.ToDouble(value));
            }
            else if (name == "BottomHeight2")
            {
                result = true;
                this.set_BottomHeight(2, StringConvert.ToDouble(value));
            }
            else if (name == "TopHeight1WithInsulation")
            {
                result = true;
                this.set_TopHeightWithInsulation(1, StringConvert.ToDouble(value));
            }
            else if (name == "TopHeight2WithInsulation")
            {
                result = true;
                this.set_TopHeightWithInsulation(2, StringConvert.ToDouble(value));
            }
            else if (name == "BottomHeight1WithInsulation")
            {
                result = true;
                this.set_BottomHeightWithInsulation(1, StringConvert.ToDouble(value));
            }
            else if (name == "BottomHeight2WithInsulation")
            {
                result = true;
                this.set_BottomHeightWithInsulation(2, StringConvert.ToDouble(value));
            }
            else if (name == "Height1_Flow")
            {
                // Flow names pick the end exactly as in GetParameter and report true whatever the
                // inner call returns.
                result = true;
                if (this.IsReverseFlowDirection())
                {
                    this.SetParameter("Height1", value);
                }
                else
                {
                    this.SetParameter("Height2", value);
                }
            }
            else if (name == "Height2_Flow")
            {
                result = true;
                if (this.IsReverseFlowDirection())
                {
                    this.SetParameter("Height2", value);
                }
                else
                {
                    this.SetParameter("Height1", value);
                }
            }
            else if (name == "VerticalHeight1_Flow")
            {
                result = true;
                if (this.IsReverseFlowDirection())
                {
                    this.SetParameter("VerticalHeight1", value);
                }
                else
                {
                    this.SetParameter("VerticalHeight2", value);
                }
            }
            else if (name == "VerticalHeight2_Flow")
            {
                result = true;
                if (this.IsReverseFlowDirection())
                {
                    this.SetParameter("VerticalHeight2", value);
                }
                else
                {
                    this.SetParameter("VerticalHeight1", value);
                }
            }
            else if (name == "TopHeight1_Flow")
            {
                result = true;
                if (this.IsReverseFlowDirection())
                {
                    this.SetParameter("TopHeight1", value);
                }
                else
                {
                    this.SetParameter("TopHeight2", value);
                }
            }
            else if (name == "TopHeight2_Flow")
            {
                result = true;
                if (this.IsReverseFlowDirection())
                {
                    this.SetParameter("TopHeight2", value);
                }
                else
                {
                    this.SetParameter("TopHeight1", value);
                }
            }
            else if (name == "BottomHeight1_Flow")
            {
                result = true;
                if (this.IsReverseFlowDirection())
                {
                    this.SetParameter("BottomHeight1", value);
                }
                else
                {
                    this.SetParameter("BottomHeight2", value);
                }
            }
            else if (name == "BottomHeight2_Flow")
            {
                result = true;
                if (this.IsReverseFlowDirection())
                {
                    this.SetParameter("BottomHeight2", value);
                }
                else
                {
                    this.SetParameter("BottomHeight1", value);
                }
            }
            else if (name == "TopHeight1WithInsulation_Flow")
            {
                result = true;
                if (this.IsReverseFlowDirection())
                {
                    this.SetParameter("TopHeight1WithInsulation", value);
                }
                else
                {
                    this.SetParameter("TopHeight2WithInsulation", value);
                }
            }
            else if (name == "TopHeight2WithInsulation_Flow")
            {
                result = true;
                if (this.IsReverseFlowDirection())
                {
                    this.SetParameter("TopHeight2WithInsulation", value);
                }
                else
                {
                    this.SetParameter("TopHeight1WithInsulation", value);
                }
            }
            else if (name == "BottomHeight1WithInsulation_Flow")
            {
                result = true;
                if (this.IsReverseFlowDirection())
                {
                    this.SetParameter("BottomHeight1WithInsulation", value);
                }
                else
                {
                    this.SetParameter("BottomHeight2WithInsulation", value);
                }
            }
            else if (name == "BottomHeight2WithInsulation_Flow")
            {
                result = true;
                if (this.IsReverseFlowDirection())
                {
                    this.SetParameter("BottomHeight2WithInsulation", value);
                }
                else
                {
                    this.SetParameter("BottomHeight1WithInsulation", value);
                }
            }
            else
            {
                // Base names are tried before the slot setter, so a name both of them know is
                // handled by the base class.
                if (base.SetParameter(name, value))
                {
                    return true;
                }

                result = this.SetParameterDodgeBeam(name, value);
            }

            return result;
        }

        /// <summary>
        /// Lists the property IDs for this part on top of the base ones: the three pairs of sizes,
        /// flange, lengths, curvature, mark settings, the part's top and bottom heights and the
        /// per-end flow heights. Flange_w is left out when IsEdgeFlange or IsEdgeWovenWire is true.
        /// Insulated heights appear only for a non-zero insulation thickness. Vertical parts get
        /// the vertical end heights in place of the height, top and bottom ones.
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            var propaties = base.GetPropertyIDs(arg);
            propaties.Add("Route.Duct_W");
            propaties.Add("Route.Duct_H");
            propaties.Add("Route.Duct_W1");
            propaties.Add("Route.Duct_H1");
            propaties.Add("Route.Duct_W2");
            propaties.Add("Route.Duct_H2");
            propaties.Add("Route.Duct_W3");
            propaties.Add("Route.Duct_H3");
            if (!IsEdgeFlange() && !IsEdgeWovenWire())
            {
                propaties.Add("Duct.Flange_w");
            }
            propaties.Add("Duct.Flange_h");
            propaties.Add("Duct.Length_L");
            propaties.Add("Duct.StraightLength_S");
            propaties.Add("Duct.Difference");
            propaties.Add("Duct.Curvature");
            propaties.Add("Duct.CurvatureMax");
            propaties.Add("Duct.Length_A1");
            propaties.Add("Duct.Length_A2");
            propaties.Add("Duct.DisplayMark");
            propaties.Add("Duct.MarkTextSize");
            propaties.Add("Duct.MarkTextColor");
            propaties.Add("Route.TopHeight");
            propaties.Add("Route.BottomHeight");

            if (!Calc.IsNearZero(InsulationThickness))
            {
                propaties.Add("Route.TopHeightWithInsulation");
                propaties.Add("Route.BottomHeightWithInsulation");
            }

            propaties.Add("Duct.StraightLength1_L1");
            propaties.Add("Duct.StraightLength2_L2");
            propaties.Add("Duct.HeightZ1_Z1");
            propaties.Add("Route.BaseFloorName1_Flow");
            propaties.Add("Route.BaseFloorName2_Flow");

            if (this.IsVerticalParts())
            {
                propaties.Add("Route.VerticalHeight1_Flow");
                propaties.Add("Route.VerticalHeight2_Flow");
            }
            else
            {
                propaties.Add("Route.Height1_Flow");
                propaties.Add("Route.Height2_Flow");
                propaties.Add("Route.TopHeight1_Flow");
                propaties.Add("Route.TopHeight2_Flow");
                propaties.Add("Route.BottomHeight1_Flow");
                propaties.Add("Route.BottomHeight2_Flow");
                if (!Calc.IsNearZero(InsulationThickness))
                {
                    propaties.Add("Route.TopHeight1WithInsulation_Flow");
                    propaties.Add("Route.TopHeight2WithInsulation_Flow");
                    propaties.Add("Route.BottomHeight1WithInsulation_Flow");
                    propaties.Add("Route.BottomHeight2WithInsulation_Flow");
                }
            }
            GC.KeepAlive(this);
            return base.UnionExternalPartsPropertyIDs(propaties);
        }

        /// <summary>
        /// Groups parts by the folder of their part ID.
        /// </summary>
        public override string GetExpSelGroup()
        {
            string group = this.PartsID.FolderFullID;
            GC.KeepAlive(this);
            return group;
        }

        /// <summary>
        /// Builds the selection key from the full part ID, then L, then the duct width over ends 1
        /// and 2 from GetDuctW, then the height from GetDuctH, each preceded by a backslash.
        /// </summary>
        public override string GetExpSelItem()
        {
            var ductWCodes = new short[] { 1, 2 };
            var ductHCodes = new short[] { 1, 2 };
            var ductW = "";
            var ductWs = "\\";
            var ductH = "";
            var ductHs = "\\";
            var length = (double)this.get_Data(0);
            var lengths = "\\";

            return PartsID.FullID + lengths + length + ductWs + GetDuctW(ductW, ductWCodes) + ductHs + GetDuctH(ductH, ductHCodes);
        }

        /// <summary>
        /// Hidden-line entities made for this part are told not to cross lines inside the entity.
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            var hiddenEntity = base.CreateHiddenEntity(drawingSurface, gap);
            if (hiddenEntity != null)
                hiddenEntity.NotCrossLineInEntity = true;
            return hiddenEntity;
        }

        /// <summary>
        /// Adds four snap lines round the under-beam section, named like the OnLine parameters that
        /// GetParameterDodgeBeam answers. Only drawing surfaces get search points; any other
        /// surface gets null.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            if (drawingSurface.Type != DrawingSurfaceType.Drawing)
            {
                GC.KeepAlive(this);
                return null;
            }

            var searchPoints = base.CreateSearchPoints(drawingSurface);
            // Here the section defaults to the mean of the two ends' sizes, not end 1's size as in
            // W3 and H3; slots 5 and 6 still take over when above zero. Example: end widths 400
            // and 500 give 450.
            var dWidth2 = this.items[2].Size.Value1;
            var w31 = (this.items[1].Size.Value1 + dWidth2) * 0.5;
            var dhValue =this.items[2].Size.Value2;
            var h31 = (this.items[1].Size.Value2 + dhValue) * 0.5;
            if ((double)get_Data(5) > 0)// 直部販売幅指定有り
            {
                w31 = (double)get_Data(5);
            }

            if ((double)get_Data(6) > 0)
            {
                h31 = (double)get_Data(6);
            }

            var w3 = w31;
            var h3 = h31;
            // topCenter lies half way up the section, H3/2 above UnderBeamCenter. p2 and p3 are
            // H3/2 above it and p0 and p1 H3/2 below, with p0 and p2 on the +YVector side.
            var a = this.items[2].Normal * h3 * 0.5;
            var topCenter = this.UnderBeamCenter + a;
            var yVector = this.items[2].YVector;
            var dw3 = w3 * 0.5;
            var c = yVector * dw3;
            var b = h3 * 0.5;
            var d = this.items[2].Normal * b;
            var p3 = topCenter + d - c;
            var e = this.items[2].YVector * dw3;
            var f = this.items[2].Normal * b;
            var p2 = topCenter + f + e;
            var g = this.items[2].YVector * dw3;
            var h = this.items[2].Normal * b;
            var p1 = topCenter - h - g;
            var i = this.items[2].YVector * dw3;
            var j = this.items[2].Normal * b;
            var p0 = topCenter - j + i;
            // Each line runs in the same direction as the matching get_OnLine getter, so a
            // fraction along a snap line means the same point in both.
            var line = new Line(p2, p3);
            searchPoints.AddOnLine("OnLineTop" + "OfUnderBeam", line, drawingSurface);
            var line2 = new Line(p1, p0);
            searchPoints.AddOnLine("OnLineBottom" + "OfUnderBeam", line2, drawingSurface);
            var line3 = new Line(p3, p1);
            searchPoints.AddOnLine("OnLineLeft" + "OfUnderBeam", line3, drawingSurface);
            var line4 = new Line(p0, p2);
            searchPoints.AddOnLine("OnLineRight" + "OfUnderBeam", line4, drawingSurface);
            GC.KeepAlive(this);
            return searchPoints;
        }

        /// <summary>
        /// Builds the grips: the base trackers with their move grip placed at the middle of the
        /// under-beam section, the part's modify-on-axis trackers, two grips for the straight
        /// under-beam run and the offset trackers. Returns null when CheckParameters fails or end 1
        /// is missing.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            if (this.CheckParameters(null) == false)
            {
                return null;
            }

            if (this.get_ChainedItem(1) == null)
            {
                return null;
            }

            var vector = -this.get_ChainedItem(1).Vector;
            var normal = this.get_ChainedItem(1).Normal;

            var yVector = Point.Cross(vector, normal);
            yVector.UnitVector();

            var cp = UnderBeamCenter;

            var trackers = base.CreateTrackers(drawingSurface);

            foreach (var value in trackers.List)
            {
                // Only the first move tracker is changed. Field 4 of its '|'-separated command is
                // replaced by the new point so the command and the grip agree, which needs at
                // least five fields.
                if (!string.IsNullOrEmpty(value.Command) && value.Command.StartsWith("Cmd.Common.Move"))
                {
                    var increment = normal * (H3 * 0.5);
                    var point = cp + increment;

                    string[] tokens = value.Command.Split('|');
                    tokens[4] = point.ToString();
                    value.Command = string.Join("|", tokens);

                    value.Point = point;
                    break;
                }
            }

            // Modify-on-axis trackers are added with TrackerMode.NonMove.
            var trackers2 = this.CreateModifyOnAxisTrackers(drawingSurface);
            if (trackers2 != null && trackers2.Count > 0)
            {
                foreach (var value in trackers2.List)
                {
                    value.Mode = TrackerMode.NonMove;
                    trackers.Add(value);
                }
            }

            // The S grips sit S/2 on either side of the section middle along the duct.
            // StraightPointS faces back towards end 1 and StraightPointE towards end 2. Example: S
            // 500 puts them 250 each way.
            var straightLength = (double)data[1];
            var increment2 = normal * (H3 * 0.5);
            var mp = cp + increment2;
            var l = straightLength * 0.5;
            var dv1 = vector * l;
            var p0 = mp - dv1;
            var dv2 = vector * l;
            var p1 = mp + dv2;
            var vector2 = -vector;
            var tracker = this.CreateModifyOnAxisTracker(drawingSurface, "StraightPointS", p0, p0, vector2);
            if (tracker != null)
            {

                // The extra "|0.0|Non" fields are appended to the command each of these grips
                // runs.
                tracker.Command += "|0.0|Non";

                trackers.Add(tracker);
            }

            tracker = this.CreateModifyOnAxisTracker(drawingSurface, "StraightPointE", p1, p1, vector);
            if (tracker != null)
            {
                tracker.Command += "|0.0|Non";

                trackers.Add(tracker);
            }

            // The offset trackers are added last, after the S grips.
            this.OffsetPipeCreateTracker(trackers, drawingSurface);

            return trackers;
        }

        /// <summary>
        /// Debug text of the type name and the first slots with Japanese labels: total length,
        /// straight length, centre offset, curvature and its maximum flag, then W3, H3 and the mark
        /// flag when the list has at least seven slots.
        /// </summary>
        public override string ToString()
        {
            string message = EntityTypeName;
            message += ("(全長=" + this.data[0] + ",直部長さ=" + this.data[1] + ",芯ずれ=" + this.data[2] + ",曲率=" + this.data[3] + ",曲率最大="
                        + this.data[4]);
            if (this.data.Count >= 7)
            {

                message += ",直部幅" + this.data[5] + ",直部高さ" + this.data[6] + ",記号の表示" + this.data[7];

            }
            message += ")";
            GC.KeepAlive(this);
            return message;
        }

        /// <summary>
        /// A measure between two named points changes what it runs along by the change of the
        /// measured distance: along the duct the length L, against the end-1 normal the drop of
        /// the part under the beam. Other directions, or the same point twice, change nothing.
        /// </summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            if (arg.BasePointName == arg.MovePointName || items[1] == null)
            {
                return false;
            }

            string value = null;
            // Both named points are read through GetParameter and parsed as points; an unknown
            // name ends the measure with false.
            if (!GetParameter(arg.BasePointName, ref value))
            {
                return false;
            }

            var basePoint = Point.Parse(value);
            if (!GetParameter(arg.MovePointName, ref value))
            {
                return false;
            }

            var movePoint = Point.Parse(value);
            // The change is the measured distance along arg.Vector times AfterRate, less that
            // distance. Example: points 1000 apart with AfterRate 1.2 change the part by 200.
            var distance = System.Math.Abs((movePoint - basePoint).ComponentsOfVector(arg.Vector));
            var change = distance * arg.AfterRate - distance;
            if (Calc.IsNearZero(change))
            {
                return false;
            }

            // Axes are judged against end 1's normal (Z) and the duct direction (X), which is end
            // 1's vector reversed.
            switch (arg.GetAxisType(items[1].Normal, -items[1].Vector))
            {
                case MeasureArg.AxisTypes.AXIS_X:
                    var length = (double)get_Data(0) + change;
                    // A new L below GetMinimumLength is refused and nothing changes.
                    if (length < GetMinimumLength())
                    {
                        return false;
                    }

                    set_Data(0, length);
                    break;
                case MeasureArg.AxisTypes.AXIS_Z:
                    set_Data(2, (double)get_Data(2) + change);
                    break;
                default:
                    return false;
            }

            // The container is remade with Remake. Without a container the slot is changed but
            // nothing is moved.
            var container = FindEntity(ContainerID) as Container;
            if (container != null)
            {
                container.ReplaceContainer(ID, ContainerNode.WorkFlag.Remake);
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Applies a drag of an axis grip. For the straight-run grips StraightPointS and
        /// StraightPointE, arg.Value is added to L; for other grips it is taken as the new L. The
        /// difference from the old L is stored through a named Add… parameter. For the straight-run
        /// grips, the part is also shifted by half of that difference towards the dragged side.
        /// Example: L 1820 and a drag of 100 on StraightPointS give a change of 100 and a shift of
        /// 50 along end 1's vector.
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            var chainedItem = items[1];
            if (chainedItem == null)
            {
                GC.KeepAlive(this);
                return;
            }

            var isS = false;
            if (arg.Name == "StraightPointS" || arg.Name == "StraightPointE")
            {
                isS = true;
            }

            var totalLength = (double)this.data[0];
            var straightLength = (double)this.data[1];
            // The drag value is rounded to five places before use.
            var l = Calc.Round(arg.Value, 5);
            if (isS)
            {
                l = l + totalLength;
            }

            // A resulting length of 0.001 or less is ignored; a short one is raised to
            // GetMinimumLength.
            if (l <= 0.001)
            {
                GC.KeepAlive(this);
                return;
            }

            var minimum = GetMinimumLength();
            if (minimum > l)
                l = minimum;

            var edgeLength = l - totalLength;
            // A straight-run drag may not shrink S below zero: if S plus the change is negative,
            // the drag is cancelled.
            if (isS && edgeLength + straightLength < 0)
            {
                GC.KeepAlive(this);
                return;
            }

            var container = FindEntity(ContainerID) as Container;
            var key = "StaticSettings.Facility.NgOverLap";
            // With the NgOverLap setting on (its default) and a container, the change is capped by
            // the container's maximum straight length for the dragged end: 1 for the S-side grips
            // and 2 otherwise. A cap of 0.001 or less means no cap.
            if (this.DrawingSettings.GetBoolean(key, true) && container != null)
            {
                var no = 2;
                if (arg.Name == "EdgePointS" || arg.Name == "StraightPointS")
                {
                    no = 1;
                }

                var maxStraightLength = container.GetMaxStraightLength(this, no);
                if (0.001 < maxStraightLength && edgeLength > maxStraightLength)
                {
                    edgeLength = maxStraightLength;
                }
            }

            var moveVector = new Point(0, 0, 0);

            // Unknown grip names fall through to AddEdgeLength2. None of these keys is among the
            // names this class handles itself, so they reach base.SetParameter.
            var actionKey = "AddEdgeLength2";
            if (arg.Name == "EdgePointS")
            {
                actionKey = "AddEdgeLength1";
            }
            else if (arg.Name == "EdgePointE")
            {
                actionKey = "AddEdgeLength2";
            }
            else if (arg.Name == "StraightPointS")
            {
                actionKey = "AddStraightLength1";
            }
            else if (arg.Name == "StraightPointE")
            {
                actionKey = "AddStraightLength2";
            }

            // Edge grips keep a zero moveVector, so only the container remake or a zero Move
            // follows.
            if (isS)
            {
                if (arg.Name == "StraightPointS")
                {
                    moveVector = (chainedItem.Vector * edgeLength * 0.5);
                }
                else
                {
                    moveVector = (-chainedItem.Vector * edgeLength * 0.5);
                }
            }

            double lengthD = edgeLength;
            // The Add… parameter receives the change, not the new length.
            this.SetParameter(actionKey, lengthD.ToString());

            // Moves through the container when there is one and directly through Move otherwise,
            // as MoveCenter does.
            if (container != null)
            {
                container.NodeMoveOnlyContainer(this, moveVector);
                container.ReplaceContainer(base.ID, ContainerNode.WorkFlag.RemakeMove);
            }
            else
            {
                MoveArg marg = new MoveArg();
                marg.MoveVector = moveVector;
                this.Move(marg);
            }
        }

        /// <summary>
        /// Returns alignment points at the chosen height. Each end gives its centre and two side
        /// points half its width away along its YVector; the under-beam run gives its centre and
        /// two side points W3/2 away. Top lifts the ends by half their heights and the under-beam
        /// point by H3, from its bottom to its top. Boottom lowers the ends and leaves the
        /// under-beam point at its bottom. Any other height keeps the end centres and the
        /// under-beam bottom. Returns null without both ends.
        /// </summary>
        public override SpotCreateAlignmentItem[] GetAlignmentItems(Viewport viewport, string alignmentKey, SpotCreateAlignmentHeights alignmentHeight)
        {
            if (this.get_ChainedItem(1) != null && this.get_ChainedItem(2) != null)
            {
                var chainedLeft = this.get_ChainedItem(1).Point;
                var chainedRight = this.get_ChainedItem(2).Point;
                var under = UnderBeamCenter;
                var w3 = W3;
                double h3 = H3;
                if (alignmentHeight == SpotCreateAlignmentHeights.Top)
                {
                    var ds = this.get_ChainedItem(1).Normal * h3;
                    under = under + ds;
                    var size = this.get_ChainedItem(1).Size;
                    var d2 = this.get_ChainedItem(1).Normal * size.Value2 * 0.5;
                    chainedLeft = chainedLeft + d2;
                    var size2 = this.get_ChainedItem(2).Size;
                    // End 2 is raised along end 1's normal, as are all the vertical offsets here.
                    var d3 = this.get_ChainedItem(1).Normal * size2.Value2 * 0.5;
                    chainedRight = chainedRight + d3;
                }
                else if (alignmentHeight == SpotCreateAlignmentHeights.Boottom)
                {
                    var size = this.get_ChainedItem(1).Size;
                    var d2 = this.get_ChainedItem(1).Normal * size.Value2 * 0.5;
                    chainedLeft = chainedLeft - d2;
                    var size2 = this.get_ChainedItem(2).Size;
                    var d3 = this.get_ChainedItem(1).Normal * size2.Value2 * 0.5;
                    chainedRight = chainedRight - d3;
                }

                var d4 = this.get_ChainedItem(1).YVector * this.get_ChainedItem(1).Size.Value1 * 0.5;
                var chainedLeftPoint1 = chainedLeft + d4;
                var d5 = this.get_ChainedItem(1).YVector * this.get_ChainedItem(1).Size.Value1 * 0.5;
                var chainedLeftPoint0 = chainedLeft - d5;
                var d6 = this.get_ChainedItem(2).YVector * this.get_ChainedItem(2).Size.Value1 * 0.5;
                var chainedRightPoint0 = chainedRight - d6;
                var d7 = this.get_ChainedItem(2).YVector * this.get_ChainedItem(2).Size.Value1 * 0.5;
                var chainedRightPoint2 = chainedRight + d7;
                var d8 = this.get_ChainedItem(1).YVector * w3 * 0.5;
                var underPoint2 = under + d8;
                var d9 = this.get_ChainedItem(1).YVector * w3 * 0.5;
                var underPoint0 = under - d9;
                var points = new SpotCreateAlignmentItems();
                points.AddItem((int)SpotCreateAlignmentKind.SideLine, chainedLeftPoint0);
                points.AddItem((int)SpotCreateAlignmentKind.Center, chainedLeft);
                points.AddItem((int)SpotCreateAlignmentKind.SideLine, chainedLeftPoint1);
                points.AddItem((int)SpotCreateAlignmentKind.SideLine, chainedRightPoint0);
                // End 2's centre is added with kind 2, while end 1's uses
                // SpotCreateAlignmentKind.Center.
                points.AddItem(2, chainedRight);
                points.AddItem((int)SpotCreateAlignmentKind.SideLine, chainedRightPoint2);
                points.AddItem((int)SpotCreateAlignmentKind.SideLine, under);
                points.AddItem((int)SpotCreateAlignmentKind.SideLine, underPoint2);
                points.AddItem((int)SpotCreateAlignmentKind.SideLine, underPoint0);
                var result = points.ToArray();
                GC.KeepAlive(this);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Returns a box in the part's own orientation around its drawn primitives. It starts
        /// centred on BasePoint, re-centres on the first primitive counted and then grows to take
        /// in the eight corners of each primitive's box. Text counts only when its key starts with
        /// "NotSubScriptText", and keys starting with "Flange" are left out. With nothing counted,
        /// the box stays as created, centred on BasePoint.
        /// </summary>
        public override Box GetAlignmentBoundingBox(IDrawingSurface drawingSurface)
        {
            Box dBox;
            dBox = new Box();
            var normal = this.Normal;
            var vector = this.Vector;
            dBox.Normal = normal;
            dBox.Vector = vector;
            var center = this.BasePoint;
            dBox.Center = center;
            // The part is drawn in order to measure it, so the box follows the same drawing choice
            // as GetPrimitives, question primitives included.
            var primitives = this.GetPrimitives(drawingSurface);
            if (primitives != null)
            {
                var first = true;
                foreach (var key in primitives.Keys)
                {
                    var primitive = primitives[key];
                    var text = primitive as Text;
                    if (text != null)
                    {
                        if (!key.StartsWith("NotSubScriptText"))
                        {
                            continue;
                        }
                    }

                    if (key.StartsWith("Flange"))
                        continue;
                    var box = primitive.GetBoundingBox(normal, vector);
                    if (first)
                    {
                        dBox.Center = box.Center;
                        first = false;
                    }

                    for (var i = 0; i < 8; i++)
                    {
                        var point = box.get_Edge(i);
                        dBox.ExpandArea(point);
                    }
                }
            }

            GC.KeepAlive(this);
            return dBox;
        }

        /// <summary>
        /// Reads the part's own slots by name and returns false, leaving value unchanged, for names
        /// it does not know. GetUnfixedSizeText may change name before the comparisons.
        /// parameterName, taken before that, is used for the bracketed OnLine names and for the S1,
        /// S2 and slope names.
        /// </summary>
        private bool GetParameterDodgeBeam(string name, ref string value)
        {
            var parameterName = StringConvert.GetParameterName(name);
            var unfixedSizeText = this.GetUnfixedSizeText(ref name);
            // Several names share a slot: Length and Length_L read slot 0, and StraightLength and
            // StraightLength_S read slot 1.
            if (name == "Length" || name == "Length_L")
            {
                var v = (double)get_Data(0);
                value = v.ToString();
            }
            else if (name == "StraightLength" || name == "StraightLength_S")
            {
                var length = (double)get_Data(1);
                value = length.ToString();
            }
            else if (name == "Difference")
            {
                var difference = (double)get_Data(2);
                value = difference.ToString();
            }
            else if (name == "HeightZ1_Z1")
            {
                // HeightZ1_Z1 is Z1 as HightZ1 converts it, the bottom-to-bottom drop, not slot 2
                // itself.
                var z1 = this.HightZ1;
                value = z1.ToString();
            }
            else if (name == "Curvature")
            {
                var curvature = (double)get_Data(3);
                value = curvature.ToString();
            }
            else if (name == "CurvatureMax")
            {
                var curvatureMax = (bool)get_Data(4);
                value = curvatureMax.ToString();
            }
            else if (name == "DisplayMark")
            {
                var displayMark = (bool)get_Data(7);
                value = displayMark.ToString();
            }
            else if (name == "MarkTextSize")
            {
                // A short list falls back to the DrawingSettings text size (100 if unset), as
                // Write does.
                if (this.Data.Count > 8)
                {
                    double markTextSize = (double)this.get_Data(8);
                    value = markTextSize.ToString();
                }
                else
                {
                    var settingKey = "StaticSettings.Facility.DuctPartsTextSize";
                    var v = this.DrawingSettings.GetDouble(settingKey, 100.0);
                    value = v.ToString();
                }
            }
            else if (name == "MarkTextColor")
            {
                if (this.Data.Count > 14)
                {
                    short markTextColor = (short)get_Data(14);
                    value = markTextColor.ToString();
                }
                else
                {
                    var settingKey = "StaticSettings.Facility.DuctPartsTextColor";
                    var v = this.DrawingSettings.GetInt16(settingKey, 0);
                    value = v.ToString();
                }
            }
            else if (name == "Duct_W")
            {
                // The codes list the end numbers the size is taken from: {1, 2} for both ends, {1}
                // or {2} for one.
                var codes = new short[] { 1, 2 };
                var f = GetDuctW(unfixedSizeText, codes);
                value = f;
            }
            else if (name == "Duct_H")
            {
                var codes = new short[] { 1, 2 };
                var f = GetDuctH(unfixedSizeText, codes);
                value = f;
            }
            else if (name == "Duct_W1")
            {
                var codes = new short[] { 1 };
                var f = GetDuctW(unfixedSizeText, codes);
                value = f;
            }
            else if (name == "Duct_H1")
            {
                var codes = new short[] { 1 };
                var f = GetDuctH(unfixedSizeText, codes);
                value = f;
            }
            else if (name == "Duct_W2")
            {
                var codes = new short[] { 2 };
                var f = GetDuctW(unfixedSizeText, codes);
                value = f;
            }
            else if (name == "Duct_H2")
            {
                var codes = new short[] { 2 };
                var f = GetDuctH(unfixedSizeText, codes);
                value = f;
            }
            else if (name == "Duct_W3")
            {
                // An unfixed size shows its text in place of the number.
                if (!string.IsNullOrEmpty(unfixedSizeText))
                {
                    value = unfixedSizeText;
                }
                else
                {
                    // A zero slot stands for end 1's width, read through get_DuctW(1).
                    var w3 = (double)this.get_Data(5);
                    if (w3 == 0)
                    {
                        w3 = get_DuctW(1);
                    }
                    value = w3.ToString();
                }
            }
            else if (name == "Duct_H3")
            {
                if (!string.IsNullOrEmpty(unfixedSizeText))
                {
                    value = unfixedSizeText;
                }
                else
                {
                    var h3 = (double)get_Data(6);
                    if (h3 == 0)
                    {
                        h3 = get_DuctH(1);
                    }
                    value = h3.ToString();
                }
            }
            else if (parameterName == "OnLineTopOfUnderBeam")
            {
                // The fraction along the edge comes from the bracket in the name, and is 0 when
                // there is none.
                var f = StringConvert.GetParameterBracketToDouble(name, 0);
                var f2 = get_OnLineTopOfUnderBeam(f);
                value = f2.ToString();
            }
            else if (parameterName == "OnLineBottomOfUnderBeam")
            {
                var f = StringConvert.GetParameterBracketToDouble(name, 0);
                var f2 = get_OnLineBottomOfUnderBeam(f);
                value = f2.ToString();
            }
            else if (parameterName == "OnLineLeftOfUnderBeam")
            {
                var f = StringConvert.GetParameterBracketToDouble(name, 0);
                var f2 = get_OnLineLeftOfUnderBeam(f);
                value = f2.ToString();
            }
            else if (parameterName == "OnLineRightOfUnderBeam")
            {
                var f = StringConvert.GetParameterBracketToDouble(name, 0);
                var f2 = get_OnLineRightOfUnderBeam(f);
                value = f2.ToString();
            }
            else if (parameterName == "StraightLength1_L1" || parameterName == "StraightLength1" || parameterName == "EdgeLength1")
            {
                if (this.Data.Count > 9)
                {
                    var straightLength1 = (double)get_Data(9);
                    value = straightLength1.ToString();
                }
                else
                {
                    value = "0";
                }
            }
            else if (parameterName == "StraightLength2_L2" || parameterName == "StraightLength2" || parameterName == "EdgeLength2")
            {
                if (this.Data.Count > 10)
                {
                    var straightLength2 = (double)get_Data(10);
                    value = straightLength2.ToString();
                }
                else
                {
                    value = "0";
                }
            }
            else if (parameterName == "Length_A1" || parameterName == "Length_A2")
            {
                // Uses the same rule as CurveLength1 and CurveLength2, so both names share one
                // branch: L 1820 and S 500 give 660 for each unless UseA supplies slots 12 and 13.
                var length = (double)data[0];
                var straightLength = (double)data[1];
                var straightLength1 = 0.0;
                var straightLength2 = 0.0;
                if (data.Count > 9)
                {
                    straightLength1 = (double)data[9];
                }

                if (data.Count > 10)
                {
                    straightLength2 = (double)data[10];
                }

                if (length <= straightLength || straightLength <= 0)
                {
                    straightLength = 0.0;
                }
                System.Double lengthA1 = (length - straightLength - straightLength1 - straightLength2) * 0.5;
                var lengthA2 = lengthA1;
                if (data.Count > 13 && (bool)data[11])
                {
                    lengthA1 = (double)data[12];
                    lengthA2 = (double)data[13];
                }

                if (parameterName == "Length_A1")
                {
                    value = lengthA1.ToString();
                }
                else
                {
                    value = lengthA2.ToString();
                }
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the part's own slots by name and returns false for names it does not know.
        /// StraightLength is answered with false, so S is not set by name here. DuctW and Duct_W3
        /// both write slot 5, and DuctH and Duct_H3 slot 6. HeightZ1_Z1 goes through HightZ1, so a
        /// Z1 value is turned into a centre-line drop before it is stored.
        /// </summary>
        private bool SetParameterDodgeBeam(string name, string value)
        {
            bool result;
            if (name == "Length")
            {
                result = true;
                var l = StringConvert.ToDouble(value);
                set_Data(0, l);
            }
            else if (name == "StraightLength")
            {
                result = false;
            }
            else if (name == "Difference")
            {
                result = true;
                set_Data(2, StringConvert.ToDouble(value));
            }
            else if (name == "HeightZ1_Z1")
            {
                result = true;
                HightZ1 = StringConvert.ToDouble(value);
            }
            else if (name == "Curvature")
            {
                result = true;
                set_Data(3, StringConvert.ToDouble(value));
            }
            else if (name == "CurvatureMax")
            {
                result = true;
                set_Data(4, StringConvert.ToBoolean(value));
            }
            else if (name == "DuctW")
            {
                result = true;
                set_Data(5, StringConvert.ToDouble(value));
            }
            else if (name == "DuctH")
            {
                result = true;
                set_Data(6, StringConvert.ToDouble(value));
            }
            else if (name == "DisplayMark")
            {
                result = true;
                set_Data(7, StringConvert.ToBoolean(value));
            }
            else if (name == "MarkTextSize")
            {
                result = true;
                this.set_Data(8, StringConvert.ToDouble(value));
            }
            else if (name == "Duct_W")
            {
                result = true;
                // Duct_W and Duct_H set both ends to the same size.
                var d = StringConvert.ToDouble(value);
                set_DuctW(1, d);
                set_DuctW(2, d);
            }
            else if (name == "Duct_H")
            {
                result = true;
                var d = StringConvert.ToDouble(value);
                set_DuctH(1, d);
                set_DuctH(2, d);
            }
            else if (name == "Duct_W1")
            {
                result = true;
                set_DuctW(1, StringConvert.ToDouble(value));
            }
            else if (name == "Duct_H1")
            {
                result = true;
                set_DuctH(1, StringConvert.ToDouble(value));
            }
            else if (name == "Duct_W2")
            {
                result = true;
                set_DuctW(2, StringConvert.ToDouble(value));
            }
            else if (name == "Duct_H2")
            {
                result = true;
                set_DuctH(2, StringConvert.ToDouble(value));
            }
            else if (name == "Duct_W3")
            {
                result = true;
                set_Data(5, StringConvert.ToDouble(value));
            }
            else if (name == "Duct_H3")
            {
                result = true;
                set_Data(6, StringConvert.ToDouble(value));
            }
            else if (name == "StraightLength1_L1" || name == "StraightLength1" || name == "EdgeLength1")
            {
                result = true;
                // S1 and S2 each accept three names, the same ones GetParameterDodgeBeam reads.
                set_Data(9, StringConvert.ToDouble(value));
            }
            else if (name == "StraightLength2_L2" || name == "StraightLength2" || name == "EdgeLength2")
            {
                result = true;
                set_Data(10, StringConvert.ToDouble(value));
            }
            else if (name == "Length_A1")
            {
                result = true;
                set_Data(12, StringConvert.ToDouble(value));
            }
            else if (name == "Length_A2")
            {
                result = true;
                set_Data(13, StringConvert.ToDouble(value));
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Draws one slope of the single-line drawing as an S-curve from point1 to point2: an arc
        /// leaving point1, an optional straight, and an arc arriving at point2. Both arcs have
        /// radius wm·r, where wm is the wider of w1 and w2 and r the curvature. The sweep angle is
        /// chosen so that the slope covers length along the duct and y1 across it, y1 being
        /// point2's offset from point1 square to the duct. Returns false when the coefficient or
        /// the sine is zero; otherwise it draws something and returns true.
        /// </summary>
        private bool GetPrimitivesSingleScurve(Point point1, Point point2, double w1, double h1, double w2, double h2, double length, bool maxR, double r, string key, Primitives.Primitives prims)
        {
            var vector = get_ChainedItem(1).Vector;
            // v keeps only the part of point1 − point2 that is square to the duct axis, turned
            // into a unit vector pointing from point1 towards point2. normal is the axis of the
            // plane the arcs lie in.
            var v = point1 - point2;
            var c = vector * v.ComponentsOfVector(vector);
            v.op_SubtractionAssignment(c);
            v = -v.UnitVector();
            var normal = Point.Cross(v, vector);
            var normalMatrix = Matrix.ToPlane(normal, vector);
            var m = Matrix.FromPlane(normal, vector);
            var p1 = point1 * normalMatrix;
            var p2 = point2 * normalMatrix;
            // The radius scales with the wider of the two widths.
            var wm = System.Math.Max(w1, w2);
            var ym = Point.YVector;
            var b = p2 - p1;
            var yc = b.ComponentsOfVector(ym);
            var y1 = System.Math.Abs(yc);
            var s = length * 2;
            var yMinus = -y1;
            // With maxR, the curvature is set to the largest value whose arcs still fit. At that
            // value the discriminant below would be exactly zero; taking 0.001 off keeps it just
            // positive. Example: length 660 (s 1320), offset 300 and width 400 give r =
            // (1320²/1200 + 300)/1600 − 0.001 = 1.094, a radius of about 438, a sweep of about
            // 47.5° and a straight of about 22.
            if (maxR == true)
            {
                r = -((s * s / (yMinus * 4.0) - y1) / (wm + wm)) * 0.5 - 0.001;
            }

            // a, s and −y1 are the coefficients of a·t² + s·t − y1 = 0 for t = tan(sweep/2): two
            // arcs and a straight spanning s/2 along the duct and y1 across it. Example: length
            // 660 (s 1320), offset 300, width 400 and r 1 give a = 300 − 1600 = −1300, a
            // discriminant of 182400, t ≈ 0.343 and a sweep ≈ 37.9°.
            var a = y1 - (wm + wm) * (r * 2.0);
            // A zero leading coefficient would divide by zero below, so the call fails instead.
            if (Calc.IsNearZero(a))
            {
                GC.KeepAlive(this);
                return false;
            }

            var d = s * s - a * 4 * yMinus;
            if (Calc.IsNearZero(a) == false && d > 0 && Calc.IsNearZero(yMinus) == false)
            {
                var tt = (System.Math.Sqrt(d) - s) / (a * 2);
                var sweepAngle = System.Math.Atan(tt) * 2.0;
                if (Calc.IsNearZero(System.Math.Sin(sweepAngle)))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // lengthA is the slanted length of the slope's middle, and lengthC the straight
                // left between the arcs after the tangent lengths. Continuing the example: lengthA
                // ≈ 488.6 and lengthC ≈ 488.6 − 0.343·800 ≈ 214. Check: 800·sin 37.9° + 214·cos
                // 37.9° ≈ 660 along, and 800·(1 − cos 37.9°) + 214·sin 37.9° ≈ 300 across.
                var lengthA = y1 / System.Math.Sin(sweepAngle);
                var offsetH = wm * r;
                var p2PointZValue = offsetH;
                var p1PointZValue = offsetH;
                var lengthC = lengthA - System.Math.Tan(sweepAngle * 0.5) * (p1PointZValue + p2PointZValue);
                var arc1 = new Primitives.Arc();
                var v3Inc = v * p1PointZValue;
                var c0 = point1 + v3Inc;
                arc1.Shape.Center = c0;
                arc1.Shape.StartAngle = 0.0;
                arc1.Shape.SweepAngle = Angle.ToDegree(sweepAngle);
                arc1.Shape.Normal = normal;
                var vn = -v;
                arc1.Shape.Vector = vn;
                arc1.Shape.Radius = p1PointZValue;
                prims.Add(key + "arc1", arc1);
                // A straight of zero length is left out, and the two arcs meet directly.
                if (Calc.IsNearZero(lengthC) == false)
                {
                    // The straight starts where arc1 ends, in a direction turned by the sweep
                    // angle.
                    var m2 = Matrix.RotationV(arc1.Shape.Normal, arc1.Shape.SweepAngle + 90.0);
                    var v2Dec = -v * m2 * lengthC;
                    var pe1 = arc1.Shape.E + v2Dec;
                    var pma = arc1.Shape.E;
                    var lineKey = "line0";
                    prims.Add(key + lineKey, GetPrimitivesSingleLine(pma, pe1));
                }

                var arc2 = new Primitives.Arc();
                var v1Dec = v * p2PointZValue;
                var c1 = point2 - v1Dec;
                arc2.Shape.Center = c1;
                arc2.Shape.StartAngle = 0.0;
                arc2.Shape.SweepAngle = Angle.ToDegree(sweepAngle);
                arc2.Shape.Normal = normal;
                arc2.Shape.Vector = v;
                arc2.Shape.Radius = p2PointZValue;
                prims.Add(key + "arc2", arc2);

                GC.KeepAlive(this);
                return true;
            }

            // With no real angle (a discriminant that is not positive) or a near-zero offset, a
            // plain line joins the two points and the call still succeeds.
            var lineKeyB = "line";
            prims.Add(key + lineKeyB, GetPrimitivesSingleLine(point1, point2));
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Draws a section mark of width × height, scaled by the single-line scale and centred on
        /// center. With drop angles, each angle picks one rectangle side: (angle + 45) in quarter
        /// turns, modulo 4, so 100° gives side 1. Those sides are drawn with a gap. Without drop
        /// angles, a crossed section mark and the full rectangle are drawn.
        /// </summary>
        private Primitives.Primitives GetPrimitivesSingleVMark(double width, double height, Point center, Point normal, Point vector, IDrawingSurface drawingSurface, params double[] dropAngles)
        {
            var prim = new Primitives.Primitives();
            var points = new Point[4];
            var cross = Point.Cross(normal, vector);
            width = this.get_SingleScale(drawingSurface.ViewportID) * width;
            height = this.get_SingleScale(drawingSurface.ViewportID) * height;
            var hypotenuse = cross * height * 0.5;
            var halfWidth = vector * width * 0.5;
            var inc = new Point();
            inc = center - halfWidth - hypotenuse;
            points[0] = inc;
            hypotenuse = cross * height * 0.5;
            halfWidth = vector * width * 0.5;
            var inc2 = new Point();
            inc2 = center - halfWidth + hypotenuse;
            points[1] = inc2;
            hypotenuse = cross * height * 0.5;
            halfWidth = vector * width * 0.5;
            var inc3 = new Point();
            inc3 = center + halfWidth + hypotenuse;
            points[2] = inc3;
            hypotenuse = cross * height * 0.5;
            halfWidth = vector * width * 0.5;
            var inc4 = new Point();
            inc4 = center + halfWidth - hypotenuse;
            points[3] = inc4;
            if (dropAngles.Length > 0)
            {
                var querySelectionAngle = new Queue<int>();
                for (int j = 0; j < dropAngles.Length; j++)
                {
                    var angle = dropAngles[j];
                    // Each side number is queued once, however many angles fall on it.
                    var faceNum = (int)((Angle.Revise360(angle) + 45) / 90) % 4;
                    if (!querySelectionAngle.Contains(faceNum))
                        querySelectionAngle.Enqueue(faceNum);
                }

                // Side numbers belong to edges: 2 to corners 0–1, 3 to 1–2, 0 to 2–3 and 1 to 3–0.
                // The key suffixes 1 to 4 keep the four edges' keys apart.
                var prims = GetPrimitivesSingleLine(points[0], points[1], querySelectionAngle.Contains(2), drawingSurface.TransformScale);
                foreach (var keyValue in prims.Keys)
                    prim.Add(keyValue + "1", prims[keyValue]);
                var prims2 = GetPrimitivesSingleLine(points[1], points[2], querySelectionAngle.Contains(3), drawingSurface.TransformScale);
                foreach (var keyValue in prims2.Keys)
                    prim.Add(keyValue + "2", prims2[keyValue]);
                var prims3 = GetPrimitivesSingleLine(points[2], points[3], querySelectionAngle.Contains(0), drawingSurface.TransformScale);
                foreach (var keyValue in prims3.Keys)
                    prim.Add(keyValue + "3", prims3[keyValue]);
                var prims4 = GetPrimitivesSingleLine(points[3], points[0], querySelectionAngle.Contains(1), drawingSurface.TransformScale);
                foreach (var keyValue in prims4.Keys)
                    prim.Add(keyValue + "4", prims4[keyValue]);
            }
            else
            {
                var yDVector = Point.Cross(normal, vector);
                var prims5 = GetPrimitivesSectionMark(1, width, height, center, yDVector, vector, drawingSurface);
                foreach (var keyValue in prims5.Keys)
                    prim.Add(keyValue, prims5[keyValue]);
                var rectPrimitive = new Primitives.Rectangle();
                rectPrimitive.Shape.Center = center;
                rectPrimitive.Shape.Width = width;
                rectPrimitive.Shape.Height = height;
                rectPrimitive.Shape.Normal = normal;
                rectPrimitive.Shape.Vector = vector;
                prim.Add("rect", rectPrimitive);
            }

            GC.KeepAlive(this);
            return prim;
        }

        /// <summary>
        /// The sections along the centre line (GetCenterLinesPoints): the size of end 1 up to the
        /// slope A1, W3 x H3 under the beam, the size of end 2 from the slope A2 on.
        /// </summary>
        private void GetCenterLineSections(PointArray points, out double[] widths, out double[] heights)
        {
            widths = new double[points.Count];
            heights = new double[points.Count];
            // Index of the under start, worked out as in UnderBeamCenter.
            int underStart = (data.Count > 9 && (double)data[9] > 0.0) ? 2 : 1;
            for (int i = 0; i < points.Count; i++)
            {
                // Points before the under start are on end 1's side, and points after the
                // under-beam run on end 2's side.
                ChainedItem end = (i < underStart) ? items[1] : items[2];
                if (i == underStart || i == underStart + 1)
                {
                    widths[i] = W3;
                    heights[i] = H3;
                }
                else
                {
                    widths[i] = end.Size.Value1;
                    heights[i] = end.Size.Value2;
                }
            }
        }

        /// <summary>
        /// The dodge beam drawn in full: the section at every bend of the centre line and the four
        /// edges of the duct between them. Null when the centre line cannot be made.
        /// </summary>
        private Primitives.Primitives GetPrimitivesDodgeBeam(IDrawingSurface drawingSurface)
        {
            var points = GetCenterLinesPoints();
            // Fewer than four points only happens when an end is missing.
            if (points.Count < 4)
            {
                return null;
            }

            double[] widths;
            double[] heights;
            GetCenterLineSections(points, out widths, out heights);
            var yVector = items[1].YVector;
            var normal = items[1].Normal;
            var prims = new Primitives.Primitives();
            Point[] previous = null;
            for (int i = 0; i < points.Count; i++)
            {
                var halfWidth = yVector * (widths[i] * 0.5);
                var halfHeight = normal * (heights[i] * 0.5);
                // Corners go round each section in a fixed order (+Y top, −Y top, −Y bottom, +Y
                // bottom), so index j means the same corner in every section.
                var corners = new Point[]
                {
                    points[i] + halfWidth + halfHeight,
                    points[i] - halfWidth + halfHeight,
                    points[i] - halfWidth - halfHeight,
                    points[i] + halfWidth - halfHeight,
                };
                for (int j = 0; j < 4; j++)
                {
                    prims.Add("section" + i + "_" + j, GetPrimitivesSingleLine(corners[j], corners[(j + 1) % 4]));
                    // An edge joins matching corners of consecutive sections. Corners that
                    // coincide, where a segment has no length, add no edge.
                    if (previous != null && !previous[j].IsNear(corners[j]))
                    {
                        prims.Add("edge" + i + "_" + j, GetPrimitivesSingleLine(previous[j], corners[j]));
                    }
                }

                previous = corners;
            }

            GC.KeepAlive(this);
            return prims;
        }

        /// <summary>
        /// The dodge beam as a single line: straight S1, the slope A1 as an S-curve down to the
        /// part under the beam, straight along it, the slope A2 back up and straight S2. A slope
        /// with no drop is a straight line. Null when a slope cannot be drawn.
        /// </summary>
        private Primitives.Primitives GetPrimitivesSingleDodgeBeam(IDrawingSurface drawingSurface)
        {
            var points = GetCenterLinesPoints();
            if (points.Count < 4)
            {
                return null;
            }

            double[] widths;
            double[] heights;
            GetCenterLineSections(points, out widths, out heights);
            // Under start index, worked out as in GetCenterLineSections.
            int underStart = (data.Count > 9 && (double)data[9] > 0.0) ? 2 : 1;
            bool maxR = (bool)get_Data(4);
            double r = (double)get_Data(3);
            var prims = new Primitives.Primitives();
            var axis = items[1].Vector;
            for (int i = 0; i + 1 < points.Count; i++)
            {
                var from = points[i];
                var to = points[i + 1];
                if (from.IsNear(to))
                {
                    continue;
                }

                var offset = to - from;
                // Only the offset square to the duct counts. A segment is a slope when it leads
                // into or out of the under-beam run and actually drops.
                offset -= axis * offset.ComponentsOfVector(axis);
                bool slope = (i == underStart - 1 || i == underStart + 1) && !Calc.IsNearZero(offset.Length());
                if (!slope)
                {
                    prims.Add("line" + i, GetPrimitivesSingleLine(from, to));
                    continue;
                }

                // The slope into the run uses CurveLength1 and the slope out of it CurveLength2.
                // Example with no S1 or S2: the points are start, under start, under end and end;
                // segments 0 and 2 are slopes and segment 1 is the run.
                double length = (i == underStart - 1) ? CurveLength1 : CurveLength2;
                if (!GetPrimitivesSingleScurve(from, to, widths[i], heights[i], widths[i + 1], heights[i + 1], length, maxR, r, "curve" + i, prims))
                {
                    // A slope that cannot be drawn fails the whole drawing, and GetPrimitives then
                    // shows the question primitives.
                    return null;
                }
            }

            GC.KeepAlive(this);
            return prims;
        }

        private Primitive GetPrimitivesSingleLine(Point s, Point e)
        {
            var line = new Primitives.Line();
            line.Shape.S = s;
            line.Shape.E = e;
            return line;
        }

        /// <summary>
        /// Draws a line that, when bDiv is set, is split at its midpoint by a gap 4/scale long
        /// (2/scale on either side); a scale of 2 leaves a gap of 2. Otherwise it draws a single
        /// line keyed "line".
        /// </summary>
        private Primitives.Primitives GetPrimitivesSingleLine(Point s, Point e, bool bDiv, double scale)
        {
            var prim = new Primitives.Primitives();
            var voffset = new Point();
            var line1 = new Primitives.Line();
            line1.Shape.S = s;
            if (bDiv == true)
            {
                const double lg = 2.0;
                var length = lg / scale;
                voffset = (e - s) * 0.5;
                var voffsetu = voffset.UnitVector() * length;
                var p = s + voffset - voffsetu;
                line1.Shape.E = p;
                prim.Add("line1", line1);
                var line2 = new Primitives.Line();
                var voffsetu2 = voffset.UnitVector() * (length * 2.0);
                var p2 = line1.Shape.E + voffsetu2;
                line2.Shape.S = p2;
                line2.Shape.E = e;
                prim.Add("line2", line2);
            }
            else
            {
                line1.Shape.E = e;
                prim.Add("line", line1);
            }

            GC.KeepAlive(this);
            return prim;
        }

        /// <summary>
        /// Draws the part of the line from chain2's point towards chain1's point that lies outside
        /// a rectangle around chain1, as seen on the drawing surface. The rectangle is half
        /// chain1's width along its YVector and half its height along its normal, scaled by the
        /// single-line scale. A zero half-width falls back to chain1's SingleLength and a zero
        /// half-height to chain2's. Returns null when the line meets no edge at a positive ratio.
        /// </summary>
        private Primitive GetPrimitivesConnectChainSingle(ChainedItem chain1, ChainedItem chain2, IDrawingSurface drawingSurface)
        {
            var rects = new Point[4];
            var normal = chain1.YVector;
            var yVector = chain1.Normal;
            var w1 = chain1.Size.Value1 * 0.5;
            if (Calc.IsNearZero(w1))
            {
                w1 = chain1.SingleLength;
            }
            else
            {
                w1 = this.get_SingleScale(drawingSurface.ViewportID) * w1;
            }

            var h1 = chain1.Size.Value2 * 0.5;
            if (Calc.IsNearZero(h1))
            {
                h1 = chain2.SingleLength;
            }
            else
            {
                h1 = this.get_SingleScale(drawingSurface.ViewportID) * h1;
            }

            var pallet = yVector * h1;
            var chain = normal * w1;
            rects[0] = chain1.Point - chain - pallet;
            pallet = yVector * h1;
            chain = normal * w1;
            rects[1] = chain1.Point - chain + pallet;
            var yVector1 = yVector * h1;
            var y = normal * w1;
            rects[2] = chain1.Point + y + yVector1;
            var yVector2 = yVector * h1;
            var width1 = normal * w1;
            rects[3] = chain1.Point + width1 - yVector2;
            // Crossings are found in 2D, so the rectangle and both points are transformed by the
            // surface matrix first.
            var matrix = drawingSurface.TransformMatrix;
            var point2d1 = chain2.Point * matrix;
            var matrix2 = drawingSurface.TransformMatrix;
            var point3d1 = chain1.Point * matrix2;
            var point = 0;
            do
            {
                var matrix3 = drawingSurface.TransformMatrix;
                var width = rects[point] * matrix3;
                rects[point] = width;
                point = point + 1;
            } while (point < 4);

            var crossPoint = new Point();
            var nearestRatio = double.NaN;
            var i = 0;
            do
            {
                int j;
                if (i == 3)
                {
                    j = 0;
                }
                else
                {
                    j = i + 1;
                }

                // The first crossing found is kept. A later one replaces it only if it is nearer
                // to chain2 and lies between −5 and 5 along the line.
                if (Line.GetCrossPointXY(rects[i], rects[j], point2d1, point3d1, ref crossPoint))
                {
                    var d = Line.GetProjectInterpolaterXY(point2d1, point3d1, crossPoint);
                    if (double.IsNaN(nearestRatio) || (d < nearestRatio && d > -5.0 && d < 5.0))
                    {
                        nearestRatio = d;
                    }
                }

                i++;
            } while (i < 4);

            if (!double.IsNaN(nearestRatio) && nearestRatio > 0)
            {
                // The ratio from the 2D line is applied to the 3D points, with chain2 at 0 and
                // chain1 at 1.
                var pointP = Line.Lerp(chain2.Point, chain1.Point, nearestRatio);
                var line = GetPrimitivesSingleLine(chain2.Point, pointP);
                GC.KeepAlive(this);
                return line;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Draws section mark lines in a width × height box at center, in one of four styles: 1
        /// both diagonals, 2 one diagonal, 3 two lines parallel to one diagonal, and 4 one diagonal
        /// plus half of the other from the centre. Unknown types add nothing.
        /// </summary>
        private Primitives.Primitives GetPrimitivesSectionMark(int type, double width, double height, Point center, Point normal, Point yVector, IDrawingSurface drawingSurface)
        {
            var prim = new Primitives.Primitives();
            var dwidth = width;
            var dheight = height;
            var car = -yVector;
            var bar = normal;
            // The mark turns with the view. The angle between the screen X axis and −yVector picks
            // the axes: up to 45° as given, up to 135° swapped with width and height exchanged, up
            // to 225° both reversed, up to 315° swapped and reversed, and beyond that as given.
            var transformAngle = Point.Angle(ValleLia.Math.Point.XVector * drawingSurface.TransformReverseMatrix, -yVector);
            if (Angle.Revise(transformAngle) > 45)
            {
                if (Angle.Revise(transformAngle) <= 135)
                {
                    car = normal;
                    bar = yVector;
                    dwidth = height;
                    dheight = width;
                }
                else if (Angle.Revise(transformAngle) <= 225)
                {
                    car.op_MultiplicationAssignment(-1.0);
                    bar.op_MultiplicationAssignment(-1.0);
                }
                else if (Angle.Revise(transformAngle) <= 315)
                {
                    car = -normal;
                    bar = -yVector;
                    dwidth = height;
                    dheight = width;
                }
            }
            switch (type)
            {
                case 1:
                    {
                        var c2 = bar * dheight * 0.5;
                        var d2 = car * dwidth * 0.5;
                        var p2 = center - d2 - c2;
                        var a21 = bar * dheight * 0.5;
                        var b21 = car * dwidth * 0.5;
                        var p21 = center + b21 + a21;
                        var line2 = GetPrimitiveLine(p2, p21);
                        prim.Add("line2", line2);

                        var c1 = bar * dheight * 0.5;
                        var d1 = car * dwidth * 0.5;
                        var p1 = center + d1 - c1;
                        var a = bar * dheight * 0.5;
                        var b = car * dwidth * 0.5;
                        var p0 = center - b + a;
                        var line1 = GetPrimitiveLine(p0, p1);
                        prim.Add("line1", line1);

                        break;
                    }
                case 2:
                    {
                        var c1 = bar * dheight * 0.5;
                        var d1 = car * dwidth * 0.5;
                        var p1 = center + d1 - c1;
                        var a = bar * dheight * 0.5;
                        var b = car * dwidth * 0.5;
                        var p0 = center - b + a;
                        var line1 = GetPrimitivesSingleLine(p0, p1);
                        prim.Add("line1", line1);
                        break;
                    }
                case 3:
                    {
                        const double lg = 0.5;
                        var arlg = lg;
                        if (drawingSurface.TransformScale != 0)
                            arlg = lg / drawingSurface.TransformScale;

                        // Each type-3 line lies 0.5/scale from the diagonal (ph·cos and pw·sin of
                        // the diagonal's angle both give that distance). The lines are drawn only
                        // when the shifts fit inside the box.
                        if (!ValleLia.Math.Calc.IsNearZero(dwidth) && !ValleLia.Math.Calc.IsNearZero(dheight))
                        {
                            var tAngle = System.Math.Atan2(dheight, dwidth);
                            var pw = arlg / System.Math.Sin(tAngle);
                            var ph = arlg / System.Math.Cos(tAngle);
                            if (pw <= dwidth && ph <= dheight)
                            {
                                var c1 = bar * dheight * 0.5;
                                var d1 = car * dwidth * 0.5;
                                var p1 = center + d1 - c1 - car * pw;
                                var a = bar * dheight * 0.5;
                                var b = car * dwidth * 0.5;
                                var p0 = center - b + a - bar * ph;
                                var line1 = GetPrimitiveLine(p0, p1);
                                prim.Add("line1", line1);

                                var c2 = bar * dheight * 0.5;
                                var d2 = car * dwidth * 0.5;
                                var p2 = center + d2 - c2 + bar * ph;
                                var a2 = bar * dheight * 0.5;
                                var b2 = car * dwidth * 0.5;
                                var p21 = center - b2 + a2 + car * pw;
                                var line2 = GetPrimitiveLine(p21, p2);
                                prim.Add("line2", line2);
                            }
                        }

                        break;
                    }
                case 4:
                    {
                        var c1 = bar * dheight * 0.5;
                        var d1 = car * dwidth * 0.5;
                        var p1 = center + d1 - c1;
                        var a = bar * dheight * 0.5;
                        var b = car * dwidth * 0.5;
                        var p0 = center - b + a;
                        var line1 = GetPrimitivesSingleLine(p0, p1);
                        prim.Add("line1", line1);
                        var a2 = bar * dheight * 0.5;
                        var b2 = car * dwidth * 0.5;
                        var p2 = center + b2 + a2;
                        var line2 = GetPrimitivesSingleLine(center, p2);
                        prim.Add("line2", line2);
                        break;
                    }
            }

            GC.KeepAlive(this);
            return prim;
        }

        private Primitive GetPrimitiveLine(Point s, Point e)
        {
            var line = new Primitives.Line();
            line.Shape.S = s;
            line.Shape.E = e;
            return line;
        }

        /// <summary>
        /// Same as GetPrimitiveLine, but with pen pattern 4.
        /// </summary>
        private Primitive GetPrimitiveValvavanLine(Point s, Point e)
        {
            var line = new Primitives.Line();
            line.PenPattern = 4;
            line.Shape.S = s;
            line.Shape.E = e;
            return line;
        }

        /// <summary>
        /// Computes what GetPrimitivesSingleScurve would draw, without drawing it: the sweep angle
        /// in angle and the straight between the arcs in centerLength. Returns false where the
        /// drawing method would fail or fall back to a straight line. The angle is converted to
        /// degrees only on success.
        /// </summary>
        private bool GetScurveAngleAndCenterLength(Point point1, Point point2, double w1, double h1, double w2, double h2, double length, bool maxR, double r, ref double angle, ref double centerLength)
        {
            var vector = get_ChainedItem(1).Vector;
            var v = point1 - point2;
            var c = vector * v.ComponentsOfVector(vector);
            v.op_SubtractionAssignment(c);
            v = -v.UnitVector();
            var normal = Point.Cross(v, vector);
            var normalMatrix = Matrix.ToPlane(normal, vector);
            var m = Matrix.FromPlane(normal, vector);
            var p1 = point1 * normalMatrix;
            var p2 = point2 * normalMatrix;
            var wm = System.Math.Max(w1, w2);
            var ym = Point.YVector;
            var b = p2 - p1;
            var yc = b.ComponentsOfVector(ym);
            var y1 = System.Math.Abs(yc);
            var s = length * 2;
            var yMinus = -y1;
            if (maxR == true)
            {
                r = -((s * s / (yMinus * 4.0) - y1) / (wm + wm)) * 0.5 - 0.001;
            }

            var a = y1 - (wm + wm) * (r * 2.0);
            if (Calc.IsNearZero(a))
            {
                GC.KeepAlive(this);
                return false;
            }

            var d = s * s - a * 4 * yMinus;
            if (Calc.IsNearZero(a) == false && d > 0 && Calc.IsNearZero(yMinus) == false)
            {
                var tt = (System.Math.Sqrt(d) - s) / (a * 2);
                var sweepAngle = System.Math.Atan(tt) * 2.0;
                angle = sweepAngle;
                if (Calc.IsNearZero(System.Math.Sin(sweepAngle)))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                var lengthA = y1 / System.Math.Sin(angle);
                var offsetH = wm * r;
                var p2PointZValue = offsetH;
                var p1PointZValue = offsetH;
                centerLength = lengthA - System.Math.Tan(angle * 0.5) * (p1PointZValue + p2PointZValue);
                angle = Angle.ToDegree(angle);
                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Replaces the ends. Exactly two chains become this part's two ends, pushed outward from
        /// the points they give. Any other count leaves the part with no ends and only logs a debug
        /// message.
        /// </summary>
        public override void SetChainedItem(ChainedItems chains)
        {
            base.Backup();
            items = new ChainedItems();
            if (chains.Count == 2)
            {
                SetChainedItemDodgeBeam(chains[1], chains[2]);
            }
            else
            {
                Application.Message.Debug("Sato", "梁巻きのチェインアイテム設定がおかしい");
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gathers the part's settings for placing a like part, under the keys
        /// SetSpotPartsParameters reads. These are the six sizes (read with the
        /// FixedSizePropertyKey prefix), L, S1 and S2 as Length1 and Length2, S, Z1, curvature, A1,
        /// A2, UseA and T16.
        /// </summary>
        public override SettingsProvider GetSpotPartsParameters()
        {
            var param = new SettingsProvider();
            string s1 = null;

            s1 = null;
            if (this.GetParameter(FixedSizePropertyKey + "Duct_W1", ref s1))
            {
                param.set_String("Duct_W1", s1);
            }

            if (this.GetParameter(FixedSizePropertyKey + "Duct_H1", ref s1))
            {
                param.set_String("Duct_H1", s1);
            }

            if (this.GetParameter(FixedSizePropertyKey + "Duct_W2", ref s1))
            {
                param.set_String("Duct_W2", s1);
            }

            if (this.GetParameter(FixedSizePropertyKey + "Duct_H2", ref s1))
            {
                param.set_String("Duct_H2", s1);
            }

            if (this.GetParameter(FixedSizePropertyKey + "Duct_W3", ref s1))
            {
                param.set_String("Duct_W3", s1);
            }

            if (this.GetParameter(FixedSizePropertyKey + "Duct_H3", ref s1))
            {
                param.set_String("Duct_H3", s1);
            }

            if (this.GetParameter("Length", ref s1))
            {
                param.set_String("Length", s1);
            }

            if (this.GetParameter("StraightLength1_L1", ref s1))
            {
                param.set_String("Length1", s1);
            }

            if (this.GetParameter("StraightLength2_L2", ref s1))
            {
                param.set_String("Length2", s1);
            }

            if (this.GetParameter("StraightLength", ref s1))
            {
                param.set_String("StraightLength", s1);
            }

            if (this.GetParameter("HeightZ1_Z1", ref s1))
            {
                param.set_String("Z1", s1);
            }

            if (this.GetParameter("Curvature", ref s1))
            {
                param.set_String("Curvature", s1);
            }

            if (this.GetParameter("CurvatureMax", ref s1))
            {
                param.set_String("CurvatureMax", s1);
            }

            if (this.GetParameter("Length_A1", ref s1))
            {
                param.set_String("A1", s1);
            }

            if (this.GetParameter("Length_A2", ref s1))
            {
                param.set_String("A2", s1);
            }

            // UseA is only stored when the list has the A1 and A2 slots.
            if (this.data.Count > 13)
            {
                bool useA = (bool)this.data[11];
                param.set_String("UseA", useA.ToString());
            }

            var T16 = "T16";
            param.set_Boolean(T16, this.T16);
            GC.KeepAlive(this);
            return param;
        }

        /// <summary>
        /// Sets the part up from spot parameters and creates both ends when it has none. Sizes
        /// default to 400 × 300, W3 and H3 to 0, Z1 and Z2 to 400, curvature to 1 with the maximum
        /// on, A1 and A2 to 400, S1 and S2 to 0, S to 400 and L to 2000. The write order matters:
        /// S1, S2 and S come before the even slope split, and L comes last.
        /// </summary>
        public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
        {
            var param = @params;
            var a1Height = param.GetDouble("Duct_H1", 300.0);
            var a1Width = param.GetDouble("Duct_W1", 400.0);
            var a2Height = param.GetDouble("Duct_H2", 300.0);
            var a2Width = param.GetDouble("Duct_W2", 400.0);
            var w3Width = param.GetDouble("Duct_W3", 0.0);
            var h3Height = param.GetDouble("Duct_H3", 0.0);
            var y2Depth = param.GetDouble("Y2", 0.0);
            var z1Top = param.GetDouble("Z1", 400.0);
            var z2Top = param.GetDouble("Z2", 400.0);
            // End 1 sits at the alignment point facing back. End 2 faces forward and is offset Y2
            // sideways and by −H1/2 − Z1 + Z2 + H2/2 along the normal. Example: both ends 300 high
            // with Z1 = Z2 = 400 stay level, while Z2 = 500 raises end 2 by 100.
            if (this.ChainedItems.Count == 0)
            {
                var chainList = new ChainedItems();
                var a1Item = new ChainedItem();
                a1Item.Size = new Size();
                a1Item.Size.Category = this.get_PartsSystemData("接続口種類");
                a1Item.Size.Value1 = a1Width;
                a1Item.Size.Value2 = a1Height;
                a1Item.Vector = -this.PartsAlignmentInfo.Vector;
                a1Item.Normal = this.PartsAlignmentInfo.Normal;
                a1Item.No = 1;
                a1Item.Point = this.PartsAlignmentInfo.Point;
                a1Item.ConnectEnd = true;
                var a2Item = new ChainedItem();
                // End 2 starts as a copy of end 1 and then takes its own size, vector and number.
                a2Item.Copy(a1Item);
                a2Item.Size.Value1 = a2Width;
                a2Item.Size.Value2 = a2Height;
                a2Item.Vector = this.PartsAlignmentInfo.Vector;
                a2Item.No = 2;
                var p1 = base.YVector * y2Depth;
                var p0 = this.Normal * (-a1Height * 0.5 - z1Top + z2Top + a2Height * 0.5) + p1;
                a2Item.Point.op_AdditionAssignment(p0);
                chainList.Add(a1Item);
                chainList.Add(a2Item);
                this.SetChainedItem(chainList);
                var h3Key = "Duct_W3";
                this.SetParameter(h3Key, @params.GetString("Duct_W3", "0.0"));
                var w3Key = "Duct_H3";
                this.SetParameter(w3Key, @params.GetString("Duct_H3", "0.0"));

                // When end 1's normal points downwards and Z1 was given, its sign is flipped
                // before HeightZ1_Z1 stores it.
                if (a1Item.Normal.Z < -0.001 && @params.ContainsKey("Z1"))
                {
                    z1Top = -z1Top;
                }
            }
            else if (isSetSize == true)
            {
                var w3KeyS = "Duct_W1";
                SetParameter(w3KeyS, a1Width.ToString());
                var h3KeyS = "Duct_H1";
                SetParameter(h3KeyS, a1Height.ToString());
                var dw3KeyS = "Duct_W2";
                SetParameter(dw3KeyS, a2Width.ToString());
                var dh3KeyS = "Duct_H2";
                SetParameter(dh3KeyS, a2Height.ToString());
                var w3KeyD = "Duct_W3";
                SetParameter(w3KeyD, w3Width.ToString());
                var h3KeyD = "Duct_H3";
                SetParameter(h3KeyD, h3Height.ToString());
            }

            var flange_w1 = 0.0;
            var flange_w2 = 0.0;
            var flange_h1 = 0.0;
            var flange_h2 = 0.0;
            var fg11 = 0.0;
            var fg21 = 0.0;
            var fg22 = 0.0;
            // The flange sizes of each end bound the slopes below; a missing end leaves its flange
            // width at 0.
            if (get_ChainedItem(1) != null)
            {
                this.GetFlangeSize(get_ChainedItem(1), ref flange_w1, ref flange_h1, ref fg11);
            }

            if (get_ChainedItem(2) != null)
            {
                this.GetFlangeSize(get_ChainedItem(2), ref flange_w2, ref fg21, ref fg22);
            }

            var dz1Key = "HeightZ1_Z1";
            // Z1 goes through HeightZ1_Z1, so it is read as the bottom-to-bottom drop and
            // converted with the current H3 and end-1 height.
            SetParameter(dz1Key, z1Top.ToString());
            var curvatureKey = "Curvature";
            SetParameter(curvatureKey, @params.GetString("Curvature", "1"));
            var curvatureMaxKey = "CurvatureMax";
            SetParameter(curvatureMaxKey, @params.GetString("CurvatureMax", "true"));
            var a1 = (double)@params.GetDouble("A1", 400.0);
            var a2 = (double)@params.GetDouble("A2", 400.0);
            var length1 = (double)@params.GetDouble("Length1", 0.0);
            var length2 = (double)@params.GetDouble("Length2", 0.0);

            if (length1 < 0.0)
            {
                length1 = 0.0;
            }

            if (length2 < 0.0)
            {
                length2 = 0.0;
            }

            set_Data(9, length1);
            set_Data(10, length2);
            // S is written here so that the even split below sees it.
            set_Data(1, (double)@params.GetDouble("StraightLength", 400.0));


            // A slope is lengthened to at least the end's flange width less its straight. Example:
            // a flange of 50 with S1 0 keeps A1 at 400, while a flange of 500 makes it 500.
            var distanceA1 = flange_w1 - length1;
            if (distanceA1 - a1 > 0.0)
            {
                a1 = distanceA1;
            }

            var distanceA2 = flange_w2 - length2;
            if (distanceA2 - a2 > 0.0)
            {
                a2 = distanceA2;
            }

            var useA = (bool)@params.GetBoolean("UseA", false);
            set_Data(11, useA);
            // Without UseA, both slopes take the even split, which replaces the flange bound. The
            // split is computed from the L still held in slot 0, because the new L is written only
            // after it.
            if (!useA)
            {
                var length = (double)data[0];
                var straightLength = (double)data[1];
                var straightLength1 = 0.0;
                var straightLength2 = 0.0;
                if (data.Count > 9)
                {
                    straightLength1 = (double)data[9];
                }

                if (data.Count > 10)
                {
                    straightLength2 = (double)data[10];
                }

                a1 = (length - straightLength - straightLength1 - straightLength2) * 0.5;
                a2 = a1;
            }

            set_Data(12, a1);
            set_Data(13, a2);
            set_Data(0, @params.GetDouble("Length", 2000.0));
            // T16 defaults to false when absent.
            this.T16 = @params.GetBoolean("T16", false);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the two ends from the given chains. For ends that are not kinked, each one is
        /// pushed outward along its vector by its slope plus its straight plus half of S. Example:
        /// L 1820, S 500 and no S1 or S2 give slopes of 660, so each end moves 910, and two chains
        /// given at the same point end up 1820 apart. Kinked ends are added where they are.
        /// </summary>
        private void SetChainedItemDodgeBeam(ChainedItem chain1, ChainedItem chain2)
        {
            base.Backup();
            var length = (double)data[0];
            var straightLength = (double)data[1];
            var straightLength1 = 0.0;
            var straightLength2 = 0.0;
            if (this.data.Count > 9)
            {
                straightLength1 = (double)this.data[9];
            }

            if (this.data.Count > 10)
            {
                straightLength2 = (double)this.data[10];
            }

            // This is the same even split as in CurveLength1 and CurveLength2, taken from the
            // slots before the ends exist.
            if (length <= straightLength || straightLength <= 0)
            {
                straightLength = 0.0;
            }

            System.Double lengthA1 = (length - straightLength - straightLength1 - straightLength2) * 0.5;
            var lengthA2 = lengthA1;
            if (this.data.Count > 13 && (bool)this.data[11])
            {
                lengthA1 = (double)this.data[12];
                lengthA2 = (double)this.data[13];
            }

            var chainLeft = this.MakeChainedItem(1, chain1);
            var chainRight = this.MakeChainedItem(2, chain2);
            CircleToRectChainedItem(chainLeft, chainRight, null, null);
            var links = new ChainedItem[2];
            links[0] = chainLeft;
            links[1] = chainRight;
            if (IsKinkChainedItem(links) == false)
            {
                var t = straightLength * 0.5;
                var l = lengthA1 + straightLength1 + t;
                chainLeft.Length = l;
                Point increment = chainLeft.Vector * l;
                chainLeft.Point.op_AdditionAssignment(increment);
                var r = lengthA2 + straightLength2 + t;
                chainRight.Length = r;
                Point decrement = chainRight.Vector * r;
                chainRight.Point.op_AdditionAssignment(decrement);
            }

            this.items.Add(chainLeft);
            this.items.Add(chainRight);
            GC.KeepAlive(this);
        }
    }
}
