using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    using Arc = ValleLia.Math.Arc;
    using Bezier = ValleLia.Math.Bezier;
    using Connector = ValleLia.Primitives.Connector;
    using Line = ValleLia.Math.Line;
    using Matrix = ValleLia.Math.Matrix;
    using Point = ValleLia.Math.Point;
    using PointArray = ValleLia.Math.PointArray;
    using Polyline = ValleLia.Primitives.Polyline;
    using Primitive = ValleLia.Primitives.Primitive;
    using PrimitiveList = ValleLia.Primitives.PrimitiveList;

    /// <summary>
    /// The edit-interface methods at the end of the class (Move, Rotate, Scale, Reverse,
    /// ModifyOnPlane, ModifyOnAxis, ModifyAngle) call Backup and then write the backing fields
    /// directly. Unlike the property setters, they therefore do not re-project the end point or
    /// refresh hidden-line marks, except where they assign TypeOfRoute through its property.
    /// </summary>
    [Serializable]
    public class ElWireOfRegularType : ElWire, IMove, IRotate, IScale, IReverse, IModifyAngle, IModifyOnAxis, IModifyOnPlane, IBaseFloorName
    {
        /// <summary>
        /// Route shape between the two ends. Hill, Valley and Crank always enable both bends.
        /// HalfHill and HalfValley enable one bend, and the sign of the rise decides which end it
        /// is at. Straight enables none. The shared offset field holds a peak height for Hill and
        /// Valley but a fraction of the rise for Crank.
        /// </summary>
        public enum RouteType
        {
            /// <summary>
            /// GetMainLine returns the gapped start-to-end line for this shape, and GetArc leaves
            /// its arc height at 0.
            /// </summary>
            Straight,
            /// <summary>
            /// With a rise of 0 or more the bend sits at the start (IsEnableBend1), otherwise at
            /// the end; OffsetOfPeak reads 0 for this type.
            /// </summary>
            HalfHill,
            /// <summary>
            /// Mirror of HalfHill: the start bend is enabled only when the rise is negative, and
            /// GetArc builds its arc with the normal and side reversed.
            /// </summary>
            HalfValley,
            /// <summary>
            /// Two bends whose pass point distances along YVector add the display peak to the rise,
            /// for example rise 200 and peak 500 give 700 from the start.
            /// </summary>
            Hill,
            /// <summary>
            /// Like Hill, but the peak is applied in the negative YVector direction, for example
            /// distance -peak at the start when the rise is 0 or more.
            /// </summary>
            Valley,
            /// <summary>
            /// Two bends that split the rise: the start pass point takes fraction × rise and the
            /// end pass point (1 − fraction) × rise, so fraction 0.3 with rise 200 gives 60 and
            /// 140.
            /// </summary>
            Crank
        }
        /// <summary>
        /// Per-piece record built while GetPrimitivesCurve and GetPrimitivesPolyline cut the wire
        /// at hidden-line marks. Both the Start pair and the End pair are copied from the mark that
        /// closes the piece. A zero size means no tick line is drawn at that end, which is why the
        /// empty records added for unmarked cuts produce nothing.
        /// </summary>
        private class TagHiddenLineMarkCreateView
        {
            public bool IsDoubleLineStart;
            public bool IsDoubleLineEnd;
            public Point VectorStart;
            public Point VectorEnd;
            public double SizeStart;
            public double SizeEnd;
        }
        /// <summary>
        /// Backing field of the PenColor override; penWidth and cgColor below work the same way,
        /// and each is persisted under its own key.
        /// </summary>
        private short penColor;
        private short penWidth;
        private uint cgColor;
        /// <summary>
        /// Floor name passed to FloorHeightSetting when Interval converts the start point's Z into
        /// a height from that floor.
        /// </summary>
        private string baseFloorName;
        /// <summary>
        /// Backing field of TypeOfRoute; its default value is Straight, the enum's first member.
        /// </summary>
        private RouteType typeOfRoute;
        /// <summary>
        /// Chooses Bezier drawing (GetPrimitivesCurve, and Bezier-based GetLine, Lerp and
        /// GetProjectInterpolater) over polyline drawing.
        /// </summary>
        private bool isCurve;
        /// <summary>
        /// Number of parts that GetLine splits each of the two Bezier pieces into; GetLineCount
        /// reports twice this value in curve mode. Only the constructor, Copy and Read set it.
        /// </summary>
        private int divideCountOfBezier;
        /// <summary>
        /// Shared route parameter. For Hill and Valley it is a peak height in stored units that the
        /// pass-point code scales for display. For Crank it is a plain fraction of the rise, which
        /// RatioOfCrank shows multiplied by 100. OffsetOfPeak reports 0 for the half types whatever
        /// this field holds.
        /// </summary>
        private double offset;
        /// <summary>
        /// Lead-out angles in degrees at the start and end, converted with Angle.ToRadian where
        /// used; the setters round them and ModifyAngle clamps them to 15..135.
        /// </summary>
        private double angleS;
        private double angleE;
        /// <summary>
        /// Stored bend radius; it is passed unchanged to each polyline Connector and rescaled when
        /// StandardScale changes.
        /// </summary>
        private double bendRadius;
        /// <summary>
        /// Zero means paper mode, where stored lengths are divided by the drawing surface's
        /// TransformScale; any other value multiplies stored lengths for display.
        /// </summary>
        private double standardScale;
        /// <summary>
        /// Raw start and end without gaps; the setters run pointE through Plane.Project against
        /// pointS and the normal whenever one of them changes.
        /// </summary>
        private Point pointS;
        private Point pointE;
        /// <summary>
        /// Plane normal and in-plane wire direction; YVector is derived from both and serves as the
        /// axis for every sideways offset.
        /// </summary>
        private Point normal;
        private Point vector;
        /// <summary>
        /// Gaps in stored units by which GetStartPoint and GetEndPoint pull the drawn ends inward
        /// along Vector.
        /// </summary>
        private double gapS;
        private double gapE;
        /// <summary>
        /// Mark types drawn at the start of the first Connector and at the end of the last one; the
        /// enum's zero value turns IsEnableOmitS/E off.
        /// </summary>
        private ConnectorMark.Type omitMarkTypeS;
        private ConnectorMark.Type omitMarkTypeE;
        /// <summary>
        /// Only the Bezier divide count needs a non-default start value. Every other field keeps
        /// its default, so a new wire is Straight, not curved, and in paper mode because
        /// StandardScale is 0.
        /// </summary>
        public ElWireOfRegularType()
        {
            this.divideCountOfBezier = 24;
        }
        public Point StartPoint
        {
            get { return this.pointS; }
            // Changing the start re-runs the current end through Plane.Project with the new start
            // and the normal. The result is written to pointE directly, so the EndPoint setter's
            // own comparison and Backup are not triggered.
            set
            {
                if (this.pointS == value)
                {
                    return;
                }
                this.Backup();
                this.pointS = value;
                this.pointE = ValleLia.Math.Plane.Project(this.StartPoint,
                    this.Normal, this.pointE);
                return;
            }
        }
        public Point EndPoint
        {
            get { return this.pointE; }
            set
            {
                // The incoming end is projected first, so a value whose projection equals the
                // current end counts as no change and skips Backup.
                Point projectPoint = ValleLia.Math.Plane.Project(this.StartPoint,
                    this.Normal, value);
                if (this.pointE == projectPoint)
                {
                    return;
                }
                this.Backup();
                this.pointE = ValleLia.Math.Plane.Project(this.StartPoint,
                    this.Normal, value);
                return;
            }
        }
        public Point Vector
        {
            get { return this.vector; }
            // After the direction changes, StartPoint is reassigned, which does nothing because
            // the value is unchanged. EndPoint is then reassigned so the end goes through the
            // projection again.
            set
            {
                if (this.vector == value)
                {
                    return;
                }
                this.Backup();
                this.vector = value;
                this.StartPoint = this.pointS;
                this.EndPoint = this.pointE;
                return;
            }
        }
        /// <summary>
        /// Sideways axis: Point.Cross of Normal and Vector, scaled to unit length. Throughout the
        /// class, the Valvavan of EndPoint − StartPoint against this axis is called the rise here,
        /// and its sign decides on which side bends, peaks and arcs lie.
        /// </summary>
        public Point YVector
        {
            get
            {
                Point xVector = this.Vector;
                Point yVector = Point.Cross(this.Normal, xVector);
                return yVector.UnitVector();
            }
        }
        public double StandardScale
        {
            get { return this.standardScale; }
            // Rounds the new scale, then converts every length stored in scale-dependent units:
            // bend radius, the Hill/Valley offset, both gaps, and each hidden-line mark's size and
            // distance are all multiplied by scaleRatio.
            set
            {
                value = Math.Calc.RoundEntity(value);
                if (this.standardScale == value)
                {
                    return;
                }
                this.Backup();
                ValleLia.Drawing.Viewport currentViewport = this.CurrentViewport;
                // Lengths are rescaled only when an old scale exists and a viewport is available.
                // Leaving paper mode (old value 0), or having no viewport, just stores the new
                // value.
                if (this.StandardScale != 0 && currentViewport != null)
                {
                    double scaleRatio;
                    // Switching into paper mode uses TransformScale × old scale. Otherwise the
                    // ratio is old over new: going from 50 to 100 gives 0.5, so a bend radius of
                    // 10 becomes 5.
                    if (value == 0)
                    {
                        scaleRatio = currentViewport.TransformScale * this.StandardScale;
                    }
                    else
                    {
                        scaleRatio = this.StandardScale / value;
                    }
                    this.bendRadius = this.bendRadius * scaleRatio;
                    // Only Hill and Valley hold a length in offset; for Crank it is a fraction and
                    // is not rescaled.
                    if (this.TypeOfRoute == RouteType.Hill ||
                        this.TypeOfRoute == RouteType.Valley)
                    {
                        this.offset = this.offset * scaleRatio;
                    }
                    this.gapS = this.gapS * scaleRatio;
                    this.gapE = this.gapE * scaleRatio;
                    // Hidden-line marks keep their own sizes and distances, so they are rescaled
                    // by the same ratio.
                    short[] ids = this.GetHiddenLineMarkIDs();
                    for (int index = 0; index < ids.Length; index++)
                    {
                        short id = ids[index];
                        this.set_HiddenLineMarkSize(id, this.get_HiddenLineMarkSize(id) * scaleRatio);
                        this.set_HiddenLineMarkDistance(id, this.get_HiddenLineMarkDistance(id) * scaleRatio);
                    }
                }
                this.standardScale = value;
                return;
            }
        }
        /// <summary>
        /// Paper mode is simply StandardScale equal to 0; the setter goes through the StandardScale
        /// setter so that lengths are converted.
        /// </summary>
        public bool ScaleModePaper
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.StandardScale == 0; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (this.ScaleModePaper == value)
                {
                    return;
                }
                this.Backup();
                ValleLia.Drawing.Viewport currentViewport = this.CurrentViewport;
                // Turning paper mode off picks the scale that matches the current viewport
                // (TransformScale 0.02 gives 50) and falls back to 1 when there is no viewport.
                if (value)
                {
                    this.StandardScale = 0;
                }
                else if (currentViewport != null)
                {
                    this.StandardScale = 1 / currentViewport.TransformScale;
                }
                else
                {
                    this.StandardScale = 1;
                }
                return;
            }
        }
        /// <summary>
        /// Height of the start point relative to the base floor, as computed by
        /// FloorHeightSetting.GetReviceHeightFromFloor from the start Z and baseFloorName.
        /// </summary>
        public double Interval
        {
            get
            {
                Point point = this.StartPoint;
                string baseFloorName = this.baseFloorName;
                double reviceheightFromFloor;
                reviceheightFromFloor = this.FloorHeightSetting.GetReviceHeightFromFloor(point.Z, baseFloorName);
                return reviceheightFromFloor;
            }
            // Shifts the start Z by the difference between the requested value and the current
            // one: Z 3000, current Interval 500 and new value 800 give Z 3300. The StartPoint
            // setter then re-projects the end.
            set
            {
                this.Backup();
                Point point = this.StartPoint;
                point.Z = value - this.Interval + point.Z;
                this.StartPoint = point;
                return;
            }
        }
        public RouteType TypeOfRoute
        {
            get { return this.typeOfRoute; }
            // The previous IsEnableBend1 is captured before the type changes. If a start bend
            // appears, UpdateHiddenLineMarksByAddPoint(0, 0) runs; if it disappears,
            // UpdateHiddenLineMarksByDeletePoint(1) runs. Only the start bend is compared.
            set
            {
                if (this.typeOfRoute == value)
                {
                    return;
                }
                this.Backup();
                bool isEnableBend1 = this.IsEnableBend1;
                this.typeOfRoute = value;
                if (!isEnableBend1)
                {
                    if (this.IsEnableBend1)
                    {
                        this.UpdateHiddenLineMarksByAddPoint(0, 0);
                    }
                }
                else if (!this.IsEnableBend1)
                {
                    this.UpdateHiddenLineMarksByDeletePoint(1);
                }
                return;
            }
        }
        public bool IsCurve
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.isCurve; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (this.isCurve == value)
                {
                    return;
                }
                this.Backup();
                this.isCurve = value;
                this.ClearHiddenLineMark();
                return;
            }
        }
        /// <summary>
        /// Both the getter and the setter round with Calc.RoundEntity; the setter does not refresh
        /// hidden-line marks.
        /// </summary>
        public double BendRadius
        {
            get
            {
                double roundedRadius;
                double bendRadius = this.bendRadius;
                roundedRadius = Math.Calc.RoundEntity(bendRadius);
                return roundedRadius;
            }
            set
            {
                value = Math.Calc.RoundEntity(value);
                double bendRadius = this.bendRadius;
                if (bendRadius == Math.Calc.RoundEntity(value))
                {
                    return;
                }
                this.Backup();
                this.bendRadius = value;
                return;
            }
        }
        /// <summary>
        /// Setting an omit mark type only records it; it takes effect on the next GetPrimitives
        /// call. OmitMarkTypeE below behaves the same way.
        /// </summary>
        public ConnectorMark.Type OmitMarkTypeS
        {
            get { return this.omitMarkTypeS; }
            set
            {
                if (this.omitMarkTypeS == value)
                {
                    return;
                }
                this.Backup();
                this.omitMarkTypeS = value;
                return;
            }
        }
        public ConnectorMark.Type OmitMarkTypeE
        {
            get { return this.omitMarkTypeE; }
            set
            {
                if (this.omitMarkTypeE == value)
                {
                    return;
                }
                this.Backup();
                this.omitMarkTypeE = value;
                return;
            }
        }
        public double StartAngle
        {
            get { return this.angleS; }
            // The angle is rounded. A real change refreshes hidden-line marks because the start
            // pass point, and with it the legs, moves. The setter has no range limit, unlike
            // ModifyAngle.
            set
            {
                value = Math.Calc.RoundEntity(value);
                if (this.angleS == value)
                {
                    return;
                }
                this.Backup();
                this.angleS = value;
                this.UpdateHiddenLineMarks();
                return;
            }
        }
        public double EndAngle
        {
            get { return this.angleE; }
            // Same as StartAngle, for the end-side lead-out.
            set
            {
                value = Math.Calc.RoundEntity(value);
                if (this.angleE == value)
                {
                    return;
                }
                this.Backup();
                this.angleE = value;
                this.UpdateHiddenLineMarks();
                return;
            }
        }
        public double OffsetOfPeak
        {
            // The half types keep whatever offset holds but report 0, because their bend height
            // comes from the rise between the ends (see GetArc).
            get
            {
                if (this.TypeOfRoute != RouteType.HalfHill && this.TypeOfRoute != RouteType.HalfValley)
                {
                    return this.offset;
                }
                return 0;
            }
            set
            {
                value = Math.Calc.RoundEntity(value);
                if (this.offset == value)
                {
                    return;
                }
                this.Backup();
                this.offset = value;
                if (Math.Calc.IsNearZero(value))
                {
                    Point yVector = this.YVector;
                    Point point = this.StartPoint;
                    if (Math.Calc.IsNearZero(Point.Valvavan(this.EndPoint - point, yVector)))
                    {
                        this.TypeOfRoute = RouteType.Straight;
                    }
                    else if (this.TypeOfRoute == RouteType.Hill)
                    {
                        this.TypeOfRoute = RouteType.HalfHill;
                    }
                    else if (this.TypeOfRoute == RouteType.Valley)
                    {
                        this.TypeOfRoute = RouteType.HalfValley;
                    }
                }
                this.UpdateHiddenLineMarks();
                return;
            }
        }
        public double RatioOfCrank
        {
            // Shows the crank fraction as a percentage, so offset 0.25 reads as 25.
            get { return this.offset * 100; }
            set
            {
                // The percentage is rounded and then divided by 100, so 25 becomes 0.25. At 0 or
                // 100 one crank step has zero height, and the route falls back to a half type
                // chosen by the sign of the rise. This check runs whatever the current route is.
                value = Math.Calc.RoundEntity(value);
                double cross;
                double offset = value * 0.01;
                if (this.offset == offset)
                {
                    return;
                }
                this.Backup();
                this.offset = offset;
                Point yVector = this.YVector;
                Point point = this.StartPoint;
                cross = Point.Valvavan(this.EndPoint - point, yVector);
                if (Math.Calc.IsNearZero(this.offset))
                {
                    // Fraction 0 puts the whole rise on the end step: a positive rise gives
                    // HalfValley, otherwise HalfHill.
                    if (cross > 0)
                    {
                        this.TypeOfRoute = RouteType.HalfValley;
                    }
                    else
                    {
                        this.TypeOfRoute = RouteType.HalfHill;
                    }
                }
                else if (Math.Calc.IsNearValue(this.offset, 1))
                {
                    // Fraction 1 puts the whole rise on the start step, so the choice is mirrored.
                    if (cross <= 0)
                    {
                        this.TypeOfRoute = RouteType.HalfValley;
                    }
                    else
                    {
                        this.TypeOfRoute = RouteType.HalfHill;
                    }
                }
                this.UpdateHiddenLineMarks();
                return;
            }
        }
        public double StartGap
        {
            // Gaps are stored unrounded; a change refreshes hidden-line marks because the drawn
            // ends move.
            get { return this.gapS; }
            set
            {
                if (this.gapS == value)
                {
                    return;
                }
                this.Backup();
                this.gapS = value;
                this.UpdateHiddenLineMarks();
                return;
            }
        }
        public double EndGap
        {
            get { return this.gapE; }
            set
            {
                if (this.gapE == value)
                {
                    return;
                }
                this.Backup();
                this.gapE = value;
                this.UpdateHiddenLineMarks();
                return;
            }
        }
        /// <summary>
        /// True when the polyline has a bend at the start. Hill, Valley and Crank always bend
        /// there. HalfHill bends there when the rise is 0 or more, and HalfValley when it is
        /// negative, so HalfHill gives true with a rise of 200 and false with -200.
        /// </summary>
        public bool IsEnableBend1
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                if (this.TypeOfRoute != RouteType.Hill &&
                   this.TypeOfRoute != RouteType.Valley &&
                   this.TypeOfRoute != RouteType.Crank)
                {
                    Point yVector = this.YVector;
                    Point point = this.StartPoint;
                    double cross = Point.Valvavan(this.EndPoint - point, yVector);
                    if (this.TypeOfRoute == RouteType.HalfHill && cross >= 0)
                    {
                        return true;
                    }
                    else if (this.TypeOfRoute == RouteType.HalfValley && cross < 0)
                    {
                        return true;
                    }
                    return false;
                }

                return true;
            }
        }
        /// <summary>
        /// Mirror of IsEnableBend1, measured from the end with Valvavan(StartPoint − EndPoint,
        /// YVector). Together the two decide whether GetPoints returns 2, 3 or 4 points.
        /// </summary>
        public bool IsEnableBend2
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                if (this.TypeOfRoute != RouteType.Hill &&
                   this.TypeOfRoute != RouteType.Valley &&
                   this.TypeOfRoute != RouteType.Crank)
                {
                    Point yVector = this.YVector;
                    Point point = this.EndPoint;
                    double cross = Point.Valvavan(this.StartPoint - point, yVector);
                    if (this.TypeOfRoute == RouteType.HalfHill && cross >= 0)
                    {
                        return true;
                    }
                    else if (this.TypeOfRoute == RouteType.HalfValley && cross < 0)
                    {
                        return true;
                    }
                    return false;
                }

                return true;
            }
        }
        /// <summary>
        /// An omit mark is present when its type differs from the enum's zero value.
        /// </summary>
        public bool IsEnableOmitS
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.OmitMarkTypeS != 0; }
        }
        public bool IsEnableOmitE
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.OmitMarkTypeE != 0; }
        }
        /// <summary>
        /// Pass point near the start before the lead-out angle is applied: the gapped start moved
        /// along YVector by distance. The distance is also returned through the ref parameter for
        /// the angle step.
        /// </summary>
        private Point GetPassPoint1OffsetOnly(IDrawingSurface drawingSurface, ref double distance)
        {
            // The peak is converted to drawing length. Paper mode divides by TransformScale (5 /
            // 0.01 = 500), and model mode multiplies by StandardScale (5 × 100 = 500). Paper mode
            // without a surface keeps the raw value.
            double offset = this.OffsetOfPeak;
            if (this.StandardScale == 0 && drawingSurface != null)
            {
                offset = (offset / drawingSurface.TransformScale);
            }
            else if (this.StandardScale != 0)
            {
                offset = this.StandardScale * offset;
            }
            Point yVector = this.YVector;
            Point point = this.StartPoint;
            double cross = Point.Valvavan(
                this.EndPoint - point, yVector);
            // With a rise of 0 or more: Hill goes to rise + peak (200 + 500 = 700), HalfHill to
            // the rise, Valley to −peak, and Crank to the stored fraction × rise (0.3 × 200 = 60).
            // Straight and HalfValley stay at 0.
            if (cross >= 0)
            {
                if (this.TypeOfRoute == RouteType.Hill)
                {
                    distance = cross + offset;
                }
                else if (this.TypeOfRoute == RouteType.HalfHill)
                {
                    distance = cross;
                }
                else if (this.TypeOfRoute == RouteType.Valley)
                {
                    distance = -offset;
                }
                else if (this.TypeOfRoute == RouteType.Crank)
                {
                    distance = this.offset * cross;
                }
                else
                {
                    distance = 0;
                }
            }
            else if (this.TypeOfRoute == RouteType.Hill)
            {
                distance = offset;
            }
            else if (this.TypeOfRoute == RouteType.Valley)
            {
                distance = cross - offset;
            }
            else if (this.TypeOfRoute == RouteType.HalfValley)
            {
                distance = cross;
            }
            else if (this.TypeOfRoute == RouteType.Crank)
            {
                distance = this.offset * cross;
            }
            else
            {
                distance = 0;
            }
            Point point1 = this.YVector * distance;
            Point point2 = this.GetStartPoint(drawingSurface) + point1;
            return point2;
        }
        /// <summary>
        /// End-side counterpart, measured from the gapped end with Valvavan(StartPoint − EndPoint,
        /// YVector). The cases match the start side except Crank, which takes (1 − fraction) ×
        /// value so that both crank steps add up to the whole rise.
        /// </summary>
        private Point GetPassPoint2OffsetOnly(IDrawingSurface drawingSurface, ref double distance)
        {
            double offset = this.OffsetOfPeak;
            if (this.StandardScale == 0 && drawingSurface != null)
            {
                offset = (offset / drawingSurface.TransformScale);
            }
            else if (this.StandardScale != 0)
            {
                offset = this.StandardScale * offset;
            }
            Point yVector = this.YVector;
            Point point = this.EndPoint;
            double cross = Point.Valvavan(
                this.StartPoint - point, yVector);
            if (cross >= 0)
            {
                if (this.TypeOfRoute == RouteType.Hill)
                {
                    distance = cross + offset;
                }
                else if (this.TypeOfRoute == RouteType.HalfHill)
                {
                    distance = cross;
                }
                else if (this.TypeOfRoute == RouteType.Valley)
                {
                    distance = -offset;
                }
                else if (this.TypeOfRoute == RouteType.Crank)
                {
                    // A fraction of 0.3 with a value of 200 gives 140 here, matching the 60 at the
                    // start.
                    distance = (1 - this.offset) * cross;
                }
                else
                {
                    distance = 0;
                }
            }
            else if (this.TypeOfRoute == RouteType.Hill)
            {
                distance = offset;
            }
            else if (this.TypeOfRoute == RouteType.Valley)
            {
                distance = cross - offset;
            }
            else if (this.TypeOfRoute == RouteType.HalfValley)
            {
                distance = cross;
            }
            else if (this.TypeOfRoute == RouteType.Crank)
            {
                distance = (1 - this.offset) * cross;
            }
            else
            {
                distance = 0;
            }
            Point point1 = this.YVector * distance;
            Point point2 = this.GetEndPoint(drawingSurface) + point1;
            return point2;
        }
        /// <summary>
        /// Applies the start lead-out angle by sliding the offset-only point along Vector by
        /// |distance| / tan(angle). A distance of 100 at 45° moves it 100 forward, at 135° 100
        /// back, and near 90° hardly at all.
        /// </summary>
        private Point GetPassPoint1OffsetAngle(IDrawingSurface drawingSurface)
        {
            Point offsetOnly;
            double distance = 0;
            offsetOnly = this.GetPassPoint1OffsetOnly(drawingSurface, ref distance);
            double tangent = System.Math.Tan(ValleLia.Math.Angle.ToRadian(this.StartAngle));
            // A tangent near zero (angle near 0 or 180) would divide by zero, so the point is left
            // unshifted in that case.
            if (!Math.Calc.IsNearZero(tangent))
            {
                Point translation = this.Vector *
                    (System.Math.Abs(distance) / tangent);
                offsetOnly = offsetOnly + translation;
            }
            return offsetOnly;
        }
        /// <summary>
        /// End-side version; the slide runs along −Vector, so end angles are measured from the end
        /// back toward the start.
        /// </summary>
        private Point GetPassPoint2OffsetAngle(IDrawingSurface drawingSurface)
        {
            Point passPoint2OffsetOnly;
            double distance = 0;
            passPoint2OffsetOnly = this.GetPassPoint2OffsetOnly(drawingSurface, ref distance);
            double tangent = System.Math.Tan(ValleLia.Math.Angle.ToRadian(this.EndAngle));
            if (!Math.Calc.IsNearZero(tangent))
            {
                Point translation = -this.Vector *
                    (System.Math.Abs(distance) / tangent);
                passPoint2OffsetOnly = passPoint2OffsetOnly + translation;
            }
            return passPoint2OffsetOnly;
        }
        /// <summary>
        /// Final pass points for both bends. The offset-only points give a reference direction
        /// along the wire, and the angled points are compared against it. If the angle shifts make
        /// them overtake each other, both collapse to one shared point between them.
        /// </summary>
        private void GetPassPoints(IDrawingSurface drawingSurface, ref Point point1, ref Point point2)
        {
            double ratioS = 0;
            double distance = 0;
            Point tempPoint1 = this.GetPassPoint1OffsetOnly(drawingSurface, ref distance);
            Point tempPoint2 = this.GetPassPoint2OffsetOnly(drawingSurface, ref distance);
            Point vectorOffset;
            // When the un-angled pass points coincide (for example a Hill with zero rise between
            // the ends), the wire direction is used as the reference axis so the valvavan test below
            // still has a direction.
            if (tempPoint1.IsNear(tempPoint2))
            {
                vectorOffset = this.Vector;
            }
            else
            {
                vectorOffset = (tempPoint2 - tempPoint1).UnitVector();
            }
            // The reference is turned to point along Vector, so the later sign test asks whether
            // the end pass point is still ahead of the start pass point.
            if (Point.Valvavan(vectorOffset, this.Vector) < 0)
            {
                vectorOffset.Reverse();
            }

            Point point3 = this.GetPassPoint1OffsetAngle(drawingSurface);
            Point point4 = this.GetPassPoint2OffsetAngle(drawingSurface);
            // The angled points have crossed. The merge point is placed at ratioS along
            // point3→point4: point3's distance to the start divided by the sum of both lead-out
            // lengths, so 300 and 100 give 0.75. The ratio is 0 when point3 lies on the start and
            // 1 when point4 lies on the end.
            if (Point.Valvavan(point4 - point3, vectorOffset) < 0)
            {
                Point startPoint = this.StartPoint;
                Point endPoint = this.EndPoint;
                if (!startPoint.IsNear(point3) && !endPoint.IsNear(point4))
                {
                    double lengthAll = point4.Distance(this.GetEndPoint(drawingSurface)) +
                        point3.Distance(this.GetStartPoint(drawingSurface));
                    ratioS = point3.Distance(startPoint) / lengthAll;
                }
                else if (startPoint.IsNear(point3))
                {
                    ratioS = 0.0;
                }
                else if (endPoint.IsNear(point4))
                {
                    ratioS = 1.0;
                }
                Point crossPoint = Line.Lerp(point3, point4, ratioS);
                point1 = crossPoint;
                point2 = crossPoint;
            }
            else
            {
                point1 = point3;
                point2 = point4;
            }
        }
        /// <summary>
        /// Each of these two helpers runs the full GetPassPoints computation and keeps one of its
        /// results.
        /// </summary>
        private Point GetPassPoint1(IDrawingSurface drawingSurface)
        {
            Point point1 = new Point();
            Point point2 = new Point();
            this.GetPassPoints(drawingSurface, ref point1, ref point2);
            return point1;
        }
        private Point GetPassPoint2(IDrawingSurface drawingSurface)
        {
            Point point1 = new Point();
            Point point2 = new Point();
            this.GetPassPoints(drawingSurface, ref point1, ref point2);
            return point2;
        }
        /// <summary>
        /// Builds the four points of one Bezier spanning the whole wire (gapped start, two control
        /// points, gapped end). Through the refs it also returns the split point pointC and its
        /// parameter interpolaterC, which GetBeziers uses to cut the curve into two pieces.
        /// </summary>
        private PointArray GetBezierPoints(IDrawingSurface drawingSurface, ref Point pointC, ref double interpolaterC)
        {
            // The arcs GetArc builds for each bend are approximated by Beziers, and their C1–C2
            // lines later locate the control points.
            Arc startArc = this.GetArc(drawingSurface, false);
            Arc endArc = this.GetArc(drawingSurface, true);
            Point passPoint1 = new Point();
            Point passPoint2 = new Point();
            this.GetPassPoints(drawingSurface, ref passPoint1, ref passPoint2);
            // Actual lead-out angles of the final pass points, measured against Vector at the
            // start and −Vector at the end. They rotate the two lead-out directions vectorS and
            // vectorE.
            double angleS = Point.Angle(passPoint1 - this.GetStartPoint(drawingSurface), this.Vector);
            double angleE = Point.Angle(passPoint2 - this.GetEndPoint(drawingSurface), -this.Vector);
            Bezier startBezier = Bezier.GetApproximateBezier(startArc);
            Bezier endBezier = Bezier.GetApproximateBezier(endArc);
            Point vectorS = this.Vector;
            Point vectorE = -this.Vector;
            vectorS.RotateV(startArc.Normal, angleS);
            vectorE.RotateV(-endArc.Normal, angleE);
            Point crossPoint = new Point();
            Point controlPoint1 = new Point();
            Point controlPoint2 = new Point();
            // Intersections are computed in the plane frame from Matrix.ToPlane so that
            // GetCrossPointXY can work in XY. Results are mapped back with Matrix.FromPlane and
            // projected onto the plane through BasePoint.
            Matrix matrix = Matrix.ToPlane(this.Normal, this.Vector);
            // For Crank, the control points are simply the two pass points.
            if (this.TypeOfRoute == RouteType.Crank)
            {
                this.GetPassPoints(drawingSurface, ref controlPoint1, ref controlPoint2);
            }
            else
            {
                Point startPoint = this.GetStartPoint(drawingSurface);
                // controlPoint1 is where the start arc Bezier's C1–C2 line meets the start
                // lead-out ray; when the two do not meet, it falls back to the gapped start.
                if (Line.GetCrossPointXY(startBezier.C1 * matrix, startBezier.C2 * matrix,
                    startPoint * matrix, (startPoint + vectorS) * matrix, ref crossPoint))
                {
                    double cross = Point.Valvavan(this.YVector, this.EndPoint - this.StartPoint);
                    controlPoint1 = crossPoint * Matrix.FromPlane(this.Normal, this.Vector);
                    controlPoint1 = ValleLia.Math.Plane.Project(this.BasePoint, this.Normal, controlPoint1);
                    // For Hill with a positive rise, or Valley with a negative one, the control
                    // point is rescaled along vectorS. radiusLength = |rise| / sin(angleS), and
                    // ratio = (control distance − radiusLength) / (pass distance − radiusLength).
                    // With rise 200 at 30°, radiusLength is 400; a pass point at 600 and a control
                    // at 500 give ratio 0.5, so the control ends up 300 from the start.
                    if (this.TypeOfRoute == RouteType.Hill && cross > 0 ||
                        this.TypeOfRoute == RouteType.Valley && cross < 0)
                    {
                        Point passPoint = this.GetPassPoint1(drawingSurface);
                        double radiusLength = System.Math.Abs(cross) / System.Math.Sin(ValleLia.Math.Angle.ToRadian(angleS));
                        double length = passPoint.Distance(this.GetStartPoint(drawingSurface)) - radiusLength;
                        double ratio = (controlPoint1.Distance(this.GetStartPoint(drawingSurface)) - radiusLength) / length;
                        Point translation = vectorS * passPoint.Distance(this.GetStartPoint(drawingSurface)) * ratio;
                        controlPoint1 = this.GetStartPoint(drawingSurface) + translation;
                    }
                    else if (this.TypeOfRoute == RouteType.HalfHill && cross > 0 ||
                        this.TypeOfRoute == RouteType.HalfValley && cross < 0)
                    {
                        controlPoint2 = this.GetEndPoint(drawingSurface);
                    }
                }
                else
                {
                    controlPoint1 = this.GetStartPoint(drawingSurface);
                }
                Point endPoint = this.GetEndPoint(drawingSurface);
                // The end-side control point is found the same way using vectorE; the half-route
                // branch here resets controlPoint1 to the gapped start.
                if (Line.GetCrossPointXY(endBezier.C1 * matrix, endBezier.C2 * matrix,
                    endPoint * matrix, (endPoint + vectorE) * matrix, ref crossPoint))
                {
                    double cross = Point.Valvavan(this.YVector, this.EndPoint - this.StartPoint);
                    controlPoint2 = crossPoint * Matrix.FromPlane(this.Normal, this.Vector);
                    controlPoint2 = ValleLia.Math.Plane.Project(this.BasePoint, this.Normal, controlPoint2);
                    if (this.TypeOfRoute == RouteType.Hill && cross < 0 ||
                        this.TypeOfRoute == RouteType.Valley && cross > 0)
                    {
                        Point passPoint = this.GetPassPoint2(drawingSurface);
                        double radiusLength = System.Math.Abs(cross) / System.Math.Sin(ValleLia.Math.Angle.ToRadian(angleE));
                        double length = passPoint.Distance(this.GetEndPoint(drawingSurface)) - radiusLength;
                        double ratio = (controlPoint2.Distance(this.GetEndPoint(drawingSurface)) - radiusLength) / length;
                        Point translation = vectorE * passPoint.Distance(this.GetEndPoint(drawingSurface)) * ratio;
                        controlPoint2 = this.GetEndPoint(drawingSurface) + translation;
                    }
                    else if (this.TypeOfRoute == RouteType.HalfValley && cross > 0 ||
                        this.TypeOfRoute == RouteType.HalfHill && cross < 0)
                    {
                        controlPoint1 = this.GetStartPoint(drawingSurface);
                    }
                }
                else
                {
                    controlPoint2 = this.GetEndPoint(drawingSurface);
                }
            }
            PointArray dataPointsArray = new PointArray();
            dataPointsArray.Add(this.GetStartPoint(drawingSurface));
            dataPointsArray.Add(controlPoint1);
            dataPointsArray.Add(controlPoint2);
            dataPointsArray.Add(this.GetEndPoint(drawingSurface));
            // Crank splits at the stored fraction: pointC lies that fraction of the pass-point
            // distance past passPoint1 along Vector, so points 400 apart with fraction 0.25 give
            // 100.
            if (this.TypeOfRoute == RouteType.Crank)
            {
                interpolaterC = this.offset;
                Point crankPoint1 = new Point();
                Point crankPoint2 = new Point();
                this.GetPassPoints(drawingSurface, ref crankPoint1, ref crankPoint2);
                Point translation = this.Vector * crankPoint1.Distance(crankPoint2) * interpolaterC;
                pointC = crankPoint1 + translation;
            }
            else
            {
                // Other routes split where the whole Bezier, seen through the view matrix, has a
                // parameter returned by GetParallelInterpolatersXY for the viewed Vector. The
                // first such parameter strictly inside (0, 1) is used, otherwise the second,
                // otherwise 0.5. pointC is then evaluated on the untransformed Bezier.
                Matrix viewMatrix = Matrix.Identity;
                if (drawingSurface != null)
                {
                    viewMatrix = drawingSurface.TransformMatrix;
                }
                Bezier bezier1 = new Bezier();
                bezier1.S = dataPointsArray[0];
                bezier1.C1 = dataPointsArray[1];
                bezier1.C2 = dataPointsArray[2];
                bezier1.E = dataPointsArray[3];
                Bezier bezier2 = new Bezier();
                bezier2.S = dataPointsArray[0] * viewMatrix;
                bezier2.C1 = dataPointsArray[1] * viewMatrix;
                bezier2.C2 = dataPointsArray[2] * viewMatrix;
                bezier2.E = dataPointsArray[3] * viewMatrix;
                double[] interpolaters = bezier2.GetParallelInterpolatersXY(this.Vector * viewMatrix);
                if (interpolaters.Length >= 1 && !Math.Calc.IsNearZero(interpolaters[0]) &&
                    !Math.Calc.IsNearValue(interpolaters[0], 1) ||
                    interpolaters.Length >= 2 && !Math.Calc.IsNearZero(interpolaters[1]) &&
                    !Math.Calc.IsNearValue(interpolaters[1], 1))
                {
                    if (interpolaters.Length >= 1 && !Math.Calc.IsNearZero(interpolaters[0]) &&
                        !Math.Calc.IsNearValue(interpolaters[0], 1))
                    {
                        interpolaterC = interpolaters[0];
                    }
                    else
                    {
                        interpolaterC = interpolaters[1];
                    }
                }
                else
                {
                    interpolaterC = 0.5;
                }
                pointC = bezier1.Lerp(interpolaterC);
            }
            return dataPointsArray;
        }
        /// <summary>
        /// Returns the two Bezier pieces that make up the curved wire, joined at the split point,
        /// and returns the split parameter through divideInterpolator.
        /// </summary>
        private Bezier[] GetBeziers(IDrawingSurface drawingSurface, ref double divideInterpolator)
        {
            Bezier[] beziers = new Bezier[2];
            // Same display scale rule as the pass points: 1 / TransformScale in paper mode with a
            // surface, StandardScale in model mode, otherwise 1.
            double scaleDisplay = 1.0;
            if (drawingSurface != null && this.StandardScale == 0)
            {
                scaleDisplay = 1 / drawingSurface.TransformScale;
            }
            else if (this.StandardScale != 0)
            {
                scaleDisplay = this.StandardScale;
            }
            Point pointC = new Point();
            double interpolaterC = 0;
            PointArray bezierPoints = this.GetBezierPoints(drawingSurface, ref pointC, ref interpolaterC);

            Bezier bezierS = new Bezier();
            Bezier bezierE = new Bezier();
            divideInterpolator = interpolaterC;
            // Crank pieces are built directly. The start piece runs to pointC, with C2 three
            // quarters of the way from the first control point to pointC, so a control at (0,100)
            // and pointC at (100,100) give (75,100). The end piece mirrors this.
            if (this.TypeOfRoute == RouteType.Crank)
            {
                bezierS.S = bezierPoints[0];
                bezierS.C1 = bezierPoints[1];
                bezierS.C2 = bezierPoints[1] + (pointC - bezierPoints[1]) * 0.75;
                bezierS.E = pointC;

                bezierE.S = pointC;
                bezierE.C1 = bezierPoints[2] + (pointC - bezierPoints[2]) * 0.75;
                bezierE.C2 = bezierPoints[2];
                bezierE.E = bezierPoints[3];
            }
            else
            {
                // Other routes cut the single Bezier at the split parameter; the Trim(false)
                // result becomes the first piece and the Trim(true) result the second.
                Bezier bezier3rd = new Bezier();
                bezier3rd.S = bezierPoints[0];
                bezier3rd.C1 = bezierPoints[1];
                bezier3rd.C2 = bezierPoints[2];
                bezier3rd.E = bezierPoints[3];
                bezierS = bezier3rd.Trim(divideInterpolator, false);
                bezierE = bezier3rd.Trim(divideInterpolator, true);

                // With no rise the cut pieces are kept as they are; otherwise the split point and
                // its neighbouring control points are moved along YVector.
                double cross = Point.Valvavan(this.YVector, this.EndPoint - this.StartPoint);
                if (!Math.Calc.IsNearZero(cross))
                {
                    // offsetELine is the display peak minus the current Valvavan of the split
                    // point relative to a reference end, so a peak of 500 against a value of 350
                    // gives 150. For the half types OffsetOfPeak is 0, so the shift only cancels
                    // that value.
                    double offsetDisplay = this.OffsetOfPeak * scaleDisplay;
                    double offsetELine = 0;
                    // The reference end depends on the rise sign and the route family. Hill types
                    // use the end when the rise is positive and the start when it is negative;
                    // Valley types do the opposite and negate the peak.
                    if (cross > 0)
                    {
                        if (this.TypeOfRoute == RouteType.Hill ||
                            this.TypeOfRoute == RouteType.HalfHill)
                        {
                            Point returnPoint = bezierS.E - this.GetEndPoint(drawingSurface);
                            offsetELine = offsetDisplay - Point.Valvavan(this.YVector, returnPoint);
                        }
                        else if (this.TypeOfRoute == RouteType.Valley ||
                            this.TypeOfRoute == RouteType.HalfValley)
                        {
                            Point returnPoint = bezierS.E - this.GetStartPoint(drawingSurface);
                            offsetELine = -offsetDisplay - Point.Valvavan(this.YVector, returnPoint);
                        }
                    }
                    else if (cross < 0)
                    {
                        if (this.TypeOfRoute == RouteType.Hill ||
                            this.TypeOfRoute == RouteType.HalfHill)
                        {
                            Point returnPoint = bezierS.E - this.GetStartPoint(drawingSurface);
                            offsetELine = offsetDisplay - Point.Valvavan(this.YVector, returnPoint);
                        }
                        else if (this.TypeOfRoute == RouteType.Valley ||
                            this.TypeOfRoute == RouteType.HalfValley)
                        {
                            Point returnPoint = bezierS.E - this.GetEndPoint(drawingSurface);
                            offsetELine = -offsetDisplay - Point.Valvavan(this.YVector, returnPoint);
                        }
                    }
                    Point pointStart = new Point();
                    Point pointEnd = new Point();

                    this.GetPassPoints(drawingSurface, ref pointStart, ref pointEnd);
                    double angleS = Point.Angle(pointStart - this.GetStartPoint(drawingSurface), this.Vector);
                    double angleE = Point.Angle(pointEnd - this.GetEndPoint(drawingSurface), -this.Vector);
                    // With a start bend, the first piece's C1 is pulled back along the lead-out by
                    // |offsetELine| / sin(angleS), while C2 and E take the split shift. If that
                    // leaves C1 more than 60° off the lead-out direction (unit vectors more than 1
                    // apart), C1 is collapsed onto S.
                    if (this.IsEnableBend1)
                    {
                        Point directionS = pointStart - this.GetStartPoint(drawingSurface);
                        Point radianVectorS = directionS.UnitVector() * System.Math.Abs(offsetELine) /
                            System.Math.Sin(ValleLia.Math.Angle.ToRadian(angleS));
                        bezierS.C1 -= radianVectorS;
                        bezierS.C2 += this.YVector * offsetELine;
                        bezierS.E += this.YVector * offsetELine;
                        Point directionPass = (pointStart - bezierS.S).UnitVector();
                        Point directionControl = (bezierS.C1 - bezierS.S).UnitVector();
                        if (directionControl.Distance(directionPass) > 1)
                        {
                            bezierS.C1 = bezierS.S;
                        }
                    }
                    else
                    {
                        Point returnPoint = bezierS.S - bezierS.C1;
                        bezierS.C1 += this.YVector * Point.Valvavan(returnPoint, this.YVector);
                        bezierS.C2 += this.YVector * offsetELine;
                        bezierS.E += this.YVector * offsetELine;
                    }

                    // The second piece mirrors the first: S and C1 take the split shift, and C2 is
                    // handled against the end lead-out.
                    if (this.IsEnableBend2)
                    {
                        bezierE.S += this.YVector * offsetELine;
                        bezierE.C1 += this.YVector * offsetELine;
                        Point directionE = pointEnd - this.GetEndPoint(drawingSurface);
                        Point radianVectorE = directionE.UnitVector() * System.Math.Abs(offsetELine) /
                            System.Math.Sin(ValleLia.Math.Angle.ToRadian(angleE));
                        bezierE.C2 -= radianVectorE;
                        Point directionPass = (pointEnd - bezierE.E).UnitVector();
                        Point directionControl = (bezierE.C2 - bezierE.E).UnitVector();
                        if (directionControl.Distance(directionPass) > 1)
                        {
                            bezierE.C2 = bezierE.E;
                        }
                    }
                    else
                    {
                        bezierE.S += this.YVector * offsetELine;
                        bezierE.C1 += this.YVector * offsetELine;
                        Point returnPoint = bezierE.E - bezierE.C2;
                        bezierE.C2 += this.YVector * Point.Valvavan(returnPoint, this.YVector);
                    }
                }
            }
            beziers[0] = bezierS;
            beziers[1] = bezierE;
            return beziers;
        }

        /// <summary>
        /// Circular arc for one bend, used only as a guide for the control points in
        /// GetBezierPoints. The arc spans a width along the wire and a height across it, and its
        /// radius and sweep follow from those two values.
        /// </summary>
        private Arc GetArc(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool isEndArc)
        {
            double height = 0;
            bool isShiftReverse = false;
            bool isReverse = false;
            Point pointS = this.GetStartPoint(drawingSurface);
            Point pointE = this.GetEndPoint(drawingSurface);
            double cross = Point.Valvavan(this.GetEndPoint(drawingSurface) - this.GetStartPoint(drawingSurface),
                                     this.YVector);
            // Height by route: Crank uses fraction × |rise| at the start and (1 − fraction) ×
            // |rise| at the end, the half types the whole |rise|, Hill and Valley the
            // display-scaled peak, and Straight 0.
            if (this.TypeOfRoute != RouteType.Hill && this.TypeOfRoute != RouteType.Valley)
            {
                if (this.TypeOfRoute != RouteType.HalfHill && this.TypeOfRoute != RouteType.HalfValley)
                {
                    if (this.TypeOfRoute == RouteType.Crank)
                    {
                        double crossAbs = System.Math.Abs(cross);
                        if (isEndArc)
                        {
                            height = (1 - this.offset) * crossAbs;
                        }
                        else
                        {
                            height = this.offset * crossAbs;
                        }
                        // isReverse flips the arc's normal and side, and isShiftReverse chooses
                        // which endpoint is levelled. For Crank both start from the rise sign and
                        // are inverted for the end arc.
                        isReverse = cross < 0;
                        isShiftReverse = cross >= 0;
                        if (isEndArc)
                        {
                            isReverse = !isReverse;
                            isShiftReverse = !isShiftReverse;
                        }
                    }
                }
                else
                {
                    isReverse = this.TypeOfRoute == RouteType.HalfValley;
                    isShiftReverse = this.TypeOfRoute == RouteType.HalfValley;
                    height = System.Math.Abs(Point.Valvavan(pointE - pointS, this.YVector));
                }
            }
            else
            {
                height = this.OffsetOfPeak;
                if (drawingSurface != null && this.StandardScale == 0)
                {
                    height /= drawingSurface.TransformScale;
                }
                else if (this.StandardScale != 0)
                {
                    height = this.StandardScale * height;
                }
                isReverse = this.TypeOfRoute == RouteType.Valley;
                isShiftReverse = this.TypeOfRoute == RouteType.Valley;
            }
            // One endpoint is moved along YVector by the rise so that the width is measured along
            // the wire only; which one moves depends on isShiftReverse and the rise sign.
            if (isShiftReverse)
            {
                if (cross < 0)
                {
                    pointS = pointS + this.YVector * cross;
                }
                else
                {
                    pointE = pointE - this.YVector * cross;
                }
            }
            else if (cross >= 0)
            {
                pointS = pointS + this.YVector * cross;
            }
            else
            {
                pointE = pointE - this.YVector * cross;
            }
            Point xVector = (pointE - pointS).UnitVector();
            Point normal = this.Normal;
            Point yVector = Point.Cross(this.Normal, xVector).UnitVector();
            double width = pointE.Distance(pointS);
            // Width: Crank takes its side's fraction of the span, Hill and Valley half the span,
            // and the half types and Straight the whole span.
            if (this.TypeOfRoute != RouteType.Hill && this.TypeOfRoute != RouteType.Valley)
            {
                if (this.TypeOfRoute == RouteType.Crank)
                {
                    if (isEndArc)
                    {
                        width = (1 - this.offset) * width;
                    }
                    else
                    {
                        width = this.offset * width;
                    }
                }
            }
            else
            {
                width *= 0.5;
            }
            // Arc over a half-chord w with height h: chord = √(w²+h²) and radius = chord /
            // cos(asin(w/chord)) / 2, which equals (w²+h²)/(2h). With w 400 and h 200 the chord is
            // 447.2, the radius 500, the centre 300 from the chord line, and the half sweep
            // atan2(400, 300) = 53.13°. A height of 0 makes the cosine near 0 and the radius very
            // large.
            double chord = System.Math.Sqrt((width * width) + (height * height));
            double halfAngle = System.Math.Asin(width / chord);
            double radius = (chord / System.Math.Cos(halfAngle)) * 0.5;
            double centerDistance = radius - height;
            double sweepHalf = ValleLia.Math.Angle.ToDegree(System.Math.Atan2(width, centerDistance));
            if (isReverse)
            {
                yVector = -yVector;
                normal = -normal;
            }
            Arc arc = new Arc();
            // The centre is placed from a levelled endpoint for the half types, at width from the
            // matching end for each Crank arc, and midway between the ends for the rest, then
            // moved by centerDistance against yVector. arc.Vector is the unit direction from the
            // centre to the point chosen as the sweep start.
            if ((this.TypeOfRoute == RouteType.HalfHill && cross < 0) ||
                (this.TypeOfRoute == RouteType.HalfValley && cross > 0))
            {
                arc.Center = pointS - yVector * (System.Math.Abs(cross) + centerDistance);
                Point direction = this.GetEndPoint(drawingSurface) - arc.Center;
                arc.Vector = direction.UnitVector();
            }
            else if ((this.TypeOfRoute == RouteType.HalfHill && cross > 0) ||
                     (this.TypeOfRoute == RouteType.HalfValley && cross < 0))
            {
                arc.Center = pointE - yVector * (System.Math.Abs(cross) + centerDistance);
                Point direction = this.GetStartPoint(drawingSurface) + xVector * width * 2 - arc.Center;
                arc.Vector = direction.UnitVector();
            }
            else if (this.TypeOfRoute == RouteType.Crank)
            {
                if (isEndArc)
                {
                    arc.Center = pointE - xVector * width - yVector * centerDistance;
                    Point direction = pointE - arc.Center;
                    arc.Vector = direction.UnitVector();
                }
                else
                {
                    arc.Center = pointS + xVector * width - yVector * centerDistance;
                    Point direction = pointS + xVector * width * 2 - arc.Center;
                    arc.Vector = direction.UnitVector();
                }
            }
            else
            {
                arc.Center = (pointS + pointE) * 0.5 - yVector * centerDistance;
                Point direction = pointE - arc.Center;
                arc.Vector = direction.UnitVector();
            }
            // The arc starts at angle 0 on arc.Vector and sweeps twice the half angle.
            arc.Radius = radius;
            arc.Normal = normal;
            arc.StartAngle = 0;
            arc.SweepAngle = sweepHalf * 2;
            return arc;
        }

        /// <summary>
        /// Maps the name of a ConnectorMark.Type value to the key used with WiringMarkSetting for
        /// mark sizes, with unlisted names mapping to "Other". The result depends on the enum
        /// member names that ToString produces.
        /// </summary>
        private string GetMarkSizeKeyByType(string type)
        {
            if (type == "Arrow")
            {
                return "OmitMarkArrow";
            }
            else if (type == "Triangle" || type == "FillTriangle")
            {
                return "OmitMarkTriangle";
            }
            else if (type == "HalfArrow" || type == "ReverseHalfArrow")
            {
                return "OmitMarkHalfArrow";
            }
            else if (type == "HalfTriangle" || type == "ReverseHalfTriangle")
            {
                return "OmitMarkHalfTriangle";
            }
            else if (type == "Wave")
            {
                return "OmitMarkWave";
            }
            else if (type == "Cap" || type == "SquareCap")
            {
                return "EndThlowMark";
            }
            else if (type == "FillCircle")
            {
                return "ConnectMark";
            }
            else
            {
                return "Other";
            }
        }
        /// <summary>
        /// Curved drawing: walks the two Bezier pieces and the viewport's hidden-line marks in
        /// order, cutting out a gap around each mark. It then turns every piece into a curve
        /// Connector and adds short tick lines at the cut ends.
        /// </summary>
        private PrimitiveList GetPrimitivesCurve(IDrawingSurface drawingSurface,
                                                        double denominator,
                                                        double markDenominator)
        {
            Matrix matrix = Matrix.Identity;
            if (drawingSurface != null)
            {
                matrix = drawingSurface.TransformMatrix;
            }
            string markSizeKey1 = this.GetMarkSizeKeyByType(this.OmitMarkTypeS.ToString());
            string markSizeKey2 = this.GetMarkSizeKeyByType(this.OmitMarkTypeE.ToString());
            List<PointArray> beziersList = new List<PointArray>();
            List<TagHiddenLineMarkCreateView> tagHiddenLineMarkDataList = new List<TagHiddenLineMarkCreateView>();
            short[] hiddenLineMarkIDs;
            // Without a drawing surface there is no viewport, so no marks apply and the result is
            // one piece per Bezier.
            if (drawingSurface != null)
            {
                hiddenLineMarkIDs = this.GetHiddenLineMarkIDs(drawingSurface.ViewportID);
            }
            else
            {
                hiddenLineMarkIDs = new short[0];
            }

            HiddenLineMarkItem markItem = null;
            TagHiddenLineMarkCreateView tagViewData = null;
            int markCounter = 0;
            double divideInterpolator = 0;
            Bezier[] bezierS = this.GetBeziers(drawingSurface, ref divideInterpolator);
            PointArray dataPoints = null;
            int bezierIndex = 0;
            if (0 < bezierS.Length)
            {
                // Loop state: dataPoints is the open piece, bezierIndex the Bezier being walked,
                // markItem the mark that will close the piece, and markCounter the next mark ID to
                // fetch.
                do
                {
                    if (dataPoints == null)
                    {
                        dataPoints = new PointArray();
                        // A piece that opens after a mark starts past it by half the mark distance
                        // in drawing length, divided by the absolute Valvavan of the line's
                        // sideways unit vector with the mark vector (unchanged when that is near
                        // zero). Distance 2 at scale 100 with a value of 0.5 gives 200.
                        if (markItem != null)
                        {
                            Line realLine = this.GetLine(drawingSurface, markItem.MyLineNo);
                            Point lineLeftPointS = realLine.Lerp(markItem.PositionOfLine);
                            Point crossVector = Point.Cross(realLine.Vector, this.Normal);
                            double realSumX = System.Math.Abs(Point.Valvavan(crossVector.UnitVector(), markItem.Vector));
                            if (!Math.Calc.IsNearZero(realSumX))
                            {
                                realSumX = 1.0 / realSumX;
                            }
                            double distance = markItem.Distance * denominator;
                            Point roundPointS = lineLeftPointS + realLine.Vector * distance * 0.5 * realSumX;
                            dataPoints.Add(roundPointS);
                            // If that start already lies beyond the end of the first piece
                            // (projected parameter 1 or more), the walk continues on the second
                            // piece.
                            if (bezierIndex == 0)
                            {
                                Bezier tempBezierS2 = bezierS[0];
                                tempBezierS2.S *= matrix;
                                tempBezierS2.C1 *= matrix;
                                tempBezierS2.C2 *= matrix;
                                tempBezierS2.E *= matrix;
                                double checkPoint = tempBezierS2.GetProjectInterpolaterXY(roundPointS * matrix);
                                if (checkPoint >= 1)
                                {
                                    bezierIndex = 1;
                                }
                            }
                        }
                        else
                        {
                            dataPoints.Add(bezierS[bezierIndex].S);
                        }

                        // The next mark is fetched when the piece opens, and its vector and size
                        // are recorded as the tick data for this piece's boundary.
                        if (markCounter < hiddenLineMarkIDs.Length)
                        {
                            markItem = this.GetHiddenLineMarkItem(hiddenLineMarkIDs[markCounter]);
                            tagViewData = new TagHiddenLineMarkCreateView();
                            tagViewData.VectorStart = markItem.Vector;
                            tagViewData.SizeStart = markItem.Size;
                            markCounter = markCounter + 1;
                        }
                        else
                        {
                            markItem = null;
                        }
                    }
                    if (markItem != null)
                    {
                        Line realLine = this.GetLine(drawingSurface, markItem.MyLineNo);
                        double realSumY = 0;
                        Point lineLeftPointE = realLine.Lerp(markItem.PositionOfLine);
                        Point crossVector = Point.Cross(realLine.Vector, this.Normal);
                        double realSumX = System.Math.Abs(Point.Valvavan(crossVector.UnitVector(), markItem.Vector));
                        if (!Math.Calc.IsNearZero(realSumX))
                        {
                            realSumX = 1.0 / realSumX;
                        }
                        double distance = markItem.Distance * denominator;
                        // roundPointE is the point that lies the same gap before the mark, where
                        // this piece has to stop.
                        Point roundPointE = lineLeftPointE - realLine.Vector * distance * 0.5 * realSumX;
                        this.GetProjectInterpolater(drawingSurface, roundPointE, ref realSumY);
                        // If that stop lies past the split while the walk is still on the first
                        // piece, the first piece closes at its own end and the walk moves to the
                        // second. markCounter is stepped back so the same mark is fetched again
                        // for the next piece, and the empty tag draws no ticks.
                        if (realSumY > divideInterpolator && bezierIndex == 0)
                        {
                            Bezier tempBezierM = bezierS[0];
                            Bezier tempBezierS1 = tempBezierM;
                            tempBezierS1.S *= matrix;
                            tempBezierS1.C1 *= matrix;
                            tempBezierS1.C2 *= matrix;
                            tempBezierS1.E *= matrix;
                            double checkInterpolate = tempBezierS1.GetProjectInterpolaterXY(dataPoints[0] * matrix);
                            tempBezierM = tempBezierM.Trim(checkInterpolate, true);
                            dataPoints.Add(tempBezierM.C1);
                            dataPoints.Add(tempBezierM.C2);
                            dataPoints.Add(tempBezierM.E);

                            beziersList.Add(dataPoints);
                            dataPoints = null;
                            bezierIndex = 1;
                            markItem = null;
                            markCounter = markCounter - 1;
                            tagHiddenLineMarkDataList.Add(new TagHiddenLineMarkCreateView());
                        }
                        else
                        {
                            Bezier tempBezierM = bezierS[bezierIndex];
                            Bezier bezier1 = tempBezierM;
                            Bezier bezierView = tempBezierM;
                            bezierView.S *= matrix;
                            bezierView.C1 *= matrix;
                            bezierView.C2 *= matrix;
                            bezierView.E *= matrix;
                            // The current Bezier is trimmed from the piece start to the stop
                            // point, both located by projection in view space. A stop that lies
                            // before the start means the gap swallows the piece, so it is dropped
                            // and the next piece begins after this mark.
                            double checkinterpolate = bezierView.GetProjectInterpolaterXY(dataPoints[0] * matrix);
                            double checkInpolate0 = bezierView.GetProjectInterpolaterXY(roundPointE * matrix);
                            if (checkInpolate0 < checkinterpolate)
                            {
                                dataPoints = null;
                            }
                            else
                            {
                                bezier1.S *= matrix;
                                bezier1.C1 *= matrix;
                                bezier1.C2 *= matrix;
                                bezier1.E *= matrix;
                                checkinterpolate = bezier1.GetProjectInterpolaterXY(dataPoints[0] * matrix);
                                tempBezierM = tempBezierM.Trim(checkinterpolate, true);

                                bezier1 = tempBezierM;
                                bezier1.S *= matrix;
                                bezier1.C1 *= matrix;
                                bezier1.C2 *= matrix;
                                bezier1.E *= matrix;
                                checkInpolate0 = bezier1.GetProjectInterpolaterXY(roundPointE * matrix);
                                tempBezierM = tempBezierM.Trim(checkInpolate0, false);

                                dataPoints.Add(tempBezierM.C1);
                                dataPoints.Add(tempBezierM.C2);
                                dataPoints.Add(tempBezierM.E);
                                beziersList.Add(dataPoints);
                                dataPoints = null;
                                tagViewData.VectorEnd = markItem.Vector;
                                tagViewData.SizeEnd = markItem.Size;
                                tagHiddenLineMarkDataList.Add(tagViewData);
                                tagViewData = null;
                            }
                        }
                    }
                    else
                    {
                        Bezier tempBezierM = bezierS[bezierIndex];
                        Bezier tempBezierS1 = tempBezierM;
                        tempBezierS1.S *= matrix;
                        tempBezierS1.C1 *= matrix;
                        tempBezierS1.C2 *= matrix;
                        tempBezierS1.E *= matrix;
                        double checkInterpolate = tempBezierS1.GetProjectInterpolaterXY(dataPoints[0] * matrix);
                        tempBezierM = tempBezierM.Trim(checkInterpolate, true);
                        dataPoints.Add(tempBezierM.C1);
                        dataPoints.Add(tempBezierM.C2);
                        dataPoints.Add(tempBezierM.E);

                        beziersList.Add(dataPoints);
                        dataPoints = null;
                        bezierIndex = bezierIndex + 1;
                        tagHiddenLineMarkDataList.Add(new TagHiddenLineMarkCreateView());
                    }
                } while (bezierIndex < bezierS.Length);
            }
            // Each piece becomes a curve Connector with the wire's pens. The first piece gets the
            // start omit mark and the last gets the end omit mark, both sized from
            // WiringMarkSetting at markDenominator.
            PrimitiveList primitiveList = new PrimitiveList();
            int pieceIndex = 0;
            while (pieceIndex < beziersList.Count)
            {
                dataPoints = beziersList[pieceIndex];
                Connector connector = new Connector();
                connector.PenColor = this.PenColor;
                connector.PenWidth = this.PenWidth;
                connector.PenPattern = this.PenPattern;
                connector.CGColor = this.CGColor;
                connector.Normal = this.Normal;
                connector.TypeOfRoute = Connector.RouteType.Curve;
                connector.StandardScale = this.standardScale;
                foreach (Point dataPoint in dataPoints)
                {
                    connector.Add(dataPoint);
                }
                if (pieceIndex == 0)
                {
                    connector.MarkTypeS = this.OmitMarkTypeS;
                    connector.MarkSizeS.Length = base.WiringMarkSetting.GetMarkLength(markSizeKey1, markDenominator);
                    connector.MarkSizeS.Width = base.WiringMarkSetting.GetMarkWidth(markSizeKey1, markDenominator);
                    connector.MarkSizeS.Diameter = base.WiringMarkSetting.GetMarkDiameter(markSizeKey1, markDenominator);
                    // Mark sizes come out at markDenominator while the connector is drawn at
                    // denominator, so they are scaled by the ratio, for example 100 / 50 = 2.
                    if (denominator != markDenominator)
                    {
                        connector.MarkSizeS.Scale((float)(markDenominator / denominator));
                    }
                }
                if (pieceIndex == (beziersList.Count - 1))
                {
                    connector.MarkTypeE = this.OmitMarkTypeE;
                    connector.MarkSizeE.Length = base.WiringMarkSetting.GetMarkLength(markSizeKey2, markDenominator);
                    connector.MarkSizeE.Width = base.WiringMarkSetting.GetMarkWidth(markSizeKey2, markDenominator);
                    connector.MarkSizeE.Diameter = base.WiringMarkSetting.GetMarkDiameter(markSizeKey2, markDenominator);
                    if (denominator != markDenominator)
                    {
                        connector.MarkSizeE.Scale((float)(markDenominator / denominator));
                    }
                }
                // A piece that follows a cut gets a tick across its first point from the previous
                // tag, and a piece that ends at a mark gets one across its last point. Each tick
                // is the mark size in drawing length, centred on the point along the mark vector.
                if ((pieceIndex > 0) && (pieceIndex <= tagHiddenLineMarkDataList.Count))
                {
                    tagViewData = tagHiddenLineMarkDataList[pieceIndex - 1];
                    if (!Math.Calc.IsNearZero(tagViewData.SizeStart))
                    {
                        ValleLia.Primitives.Line primitiveLine2 = new ValleLia.Primitives.Line();
                        primitiveLine2.PenColor = this.PenColor;
                        primitiveLine2.PenWidth = this.PenWidth;
                        primitiveLine2.PenPattern = 1;
                        primitiveLine2.CGColor = this.CGColor;
                        double markSize = tagViewData.SizeStart * denominator;
                        primitiveLine2.Shape.S = dataPoints[0] + tagViewData.VectorStart * markSize * 0.5;
                        primitiveLine2.Shape.E = dataPoints[0] - tagViewData.VectorStart * markSize * 0.5;
                        primitiveList.Add(primitiveLine2);
                    }
                }
                if (pieceIndex < tagHiddenLineMarkDataList.Count)
                {
                    tagViewData = tagHiddenLineMarkDataList[pieceIndex];
                    if (!Math.Calc.IsNearZero(tagViewData.SizeEnd))
                    {
                        ValleLia.Primitives.Line primitiveLine = new ValleLia.Primitives.Line();
                        primitiveLine.PenColor = this.PenColor;
                        primitiveLine.PenWidth = this.PenWidth;
                        primitiveLine.PenPattern = 1;
                        primitiveLine.CGColor = this.CGColor;
                        double markSize = tagViewData.SizeEnd * denominator;
                        primitiveLine.Shape.S = dataPoints[dataPoints.Count - 1] + tagViewData.VectorEnd * markSize * 0.5;
                        primitiveLine.Shape.E = dataPoints[dataPoints.Count - 1] - tagViewData.VectorEnd * markSize * 0.5;
                        primitiveList.Add(primitiveLine);
                    }
                }
                primitiveList.Add(connector);
                pieceIndex++;
            }
            return primitiveList;
        }
        /// <summary>
        /// Polyline drawing: walks GetPoints in order and cuts the leg each mark sits on
        /// (MyLineNo), so a piece stops half the mark distance before the mark and the next starts
        /// half after it. It then builds polyline Connectors.
        /// </summary>
        private PrimitiveList GetPrimitivesPolyline(IDrawingSurface drawingSurface,
                                                           double denominator,
                                                           double markDenominator)
        {
            string markSizeKey1 = this.GetMarkSizeKeyByType(this.OmitMarkTypeS.ToString());
            string markSizeKey2 = this.GetMarkSizeKeyByType(this.OmitMarkTypeE.ToString());
            List<PointArray> lines = new List<PointArray>();
            List<TagHiddenLineMarkCreateView> hiddenLineMarkDataList = new List<TagHiddenLineMarkCreateView>();
            short[] hiddenLineMarkIDs;
            if (drawingSurface != null)
            {
                hiddenLineMarkIDs = this.GetHiddenLineMarkIDs(drawingSurface.ViewportID);
            }
            else
            {
                hiddenLineMarkIDs = new short[0];
            }

            HiddenLineMarkItem markItem = null;
            TagHiddenLineMarkCreateView tagViewData = null;
            int markCounter = 0;
            PointArray dataPoints = this.GetPoints(drawingSurface);
            PointArray points = null;
            int index3 = 0;
            if (0 < dataPoints.Count)
            {
                // index3 is the GetPoints index. It advances only when a point is added, so after
                // a cut the same point is processed again as part of the next piece.
                do
                {
                    Point roundPointE = dataPoints[index3];
                    if (points == null)
                    {
                        points = new PointArray();
                        if (markItem != null)
                        {
                            Line realLine = this.GetLine(drawingSurface, markItem.MyLineNo);
                            Point point = realLine.Lerp(markItem.PositionOfLine);
                            Point crossVector = Point.Cross(realLine.Vector, this.Normal);
                            double realSumX = System.Math.Abs(Point.Valvavan(crossVector.UnitVector(), markItem.Vector));
                            if (!Math.Calc.IsNearZero(realSumX))
                            {
                                realSumX = 1.0 / realSumX;
                            }
                            double opPoint = markItem.Distance * denominator;
                            Point roundPointE1 = point + realLine.Vector * opPoint * 0.5 * realSumX;
                            points.Add(roundPointE1);
                        }
                        if (markCounter < hiddenLineMarkIDs.Length)
                        {
                            markItem = this.GetHiddenLineMarkItem(hiddenLineMarkIDs[markCounter]);
                            tagViewData = new TagHiddenLineMarkCreateView();
                            tagViewData.VectorStart = markItem.Vector;
                            tagViewData.SizeStart = markItem.Size;
                            markCounter = markCounter + 1;
                        }
                        else
                        {
                            markItem = null;
                        }
                    }
                    if (markItem != null)
                    {
                        int lineNo = markItem.MyLineNo;
                        // A mark on leg n is handled once the walk reaches point n+1.
                        if (index3 > lineNo)
                        {
                            Line realLine = this.GetLine(drawingSurface, lineNo);
                            Point currentPoint = realLine.Lerp(markItem.PositionOfLine);
                            Point crossVector = Point.Cross(realLine.Vector, this.Normal);
                            double realSumY = System.Math.Abs(Point.Valvavan(crossVector.UnitVector(), markItem.Vector));
                            if (!Math.Calc.IsNearZero(realSumY))
                            {
                                realSumY = 1.0 / realSumY;
                            }
                            double opPoint = markItem.Distance * denominator;
                            Point roundPointS1 = currentPoint - realLine.Vector * opPoint * 0.5 * realSumY;
                            points.Add(roundPointS1);
                            bool isSameDirection = false;
                            // A two-point piece is dropped when its points coincide or when
                            // IsParallel against the leg reports the same direction; the walk then
                            // restarts after the current mark.
                            if (points.Count == 2)
                            {
                                Point firstPoint = points[0];
                                Point secondPoint = points[1];
                                if (firstPoint.IsNear(secondPoint) ||
                                    ((secondPoint - firstPoint).IsParallel(realLine.Vector, ref isSameDirection) && isSameDirection))
                                {
                                    points = null;
                                    continue;
                                }
                            }
                            lines.Add(points);
                            points = null;
                            tagViewData.VectorEnd = markItem.Vector;
                            tagViewData.SizeEnd = markItem.Size;
                            hiddenLineMarkDataList.Add(tagViewData);
                            tagViewData = null;
                            continue;
                        }
                    }
                    points.Add(roundPointE);

                    index3 = index3 + 1;
                } while (index3 < dataPoints.Count);
            }

            // Whatever is still open after the last point becomes the final piece.
            if (points != null)
            {
                lines.Add(points);
            }
            PrimitiveList primitiveList = new PrimitiveList();
            int index = 0;
            while (index < lines.Count)
            {
                points = lines[index];
                Connector connector = new Connector();
                connector.PenColor = this.PenColor;
                connector.PenWidth = this.PenWidth;
                connector.PenPattern = this.PenPattern;
                connector.CGColor = this.CGColor;
                connector.Normal = this.Normal;
                connector.TypeOfRoute = Connector.RouteType.Polyline;
                // Unlike curve connectors, polyline connectors also receive the stored bendRadius.
                connector.BendRadius = this.bendRadius;
                connector.StandardScale = this.standardScale;
                foreach (Point point in points)
                {
                    connector.Add(point);
                }
                if (index == 0)
                {
                    connector.MarkTypeS = this.OmitMarkTypeS;
                    connector.MarkSizeS.Length = base.WiringMarkSetting.GetMarkLength(markSizeKey1, markDenominator);
                    connector.MarkSizeS.Width = base.WiringMarkSetting.GetMarkWidth(markSizeKey1, markDenominator);
                    connector.MarkSizeS.Diameter = base.WiringMarkSetting.GetMarkDiameter(markSizeKey1, markDenominator);
                    if (denominator != markDenominator)
                    {
                        connector.MarkSizeS.Scale((float)(markDenominator / denominator));
                    }
                }
                if (index == (lines.Count - 1))
                {
                    connector.MarkTypeE = this.OmitMarkTypeE;
                    connector.MarkSizeE.Length = base.WiringMarkSetting.GetMarkLength(markSizeKey2, markDenominator);
                    connector.MarkSizeE.Width = base.WiringMarkSetting.GetMarkWidth(markSizeKey2, markDenominator);
                    connector.MarkSizeE.Diameter = base.WiringMarkSetting.GetMarkDiameter(markSizeKey2, markDenominator);
                    if (denominator != markDenominator)
                    {
                        connector.MarkSizeE.Scale((float)(markDenominator / denominator));
                    }
                }
                if (index > 0 && index <= hiddenLineMarkDataList.Count)
                {
                    tagViewData = hiddenLineMarkDataList[index - 1];
                    if (!Math.Calc.IsNearZero(tagViewData.SizeStart))
                    {
                        ValleLia.Primitives.Line primitiveLine2 = new ValleLia.Primitives.Line();
                        primitiveLine2.PenColor = this.PenColor;
                        primitiveLine2.PenWidth = this.PenWidth;
                        primitiveLine2.PenPattern = 1;
                        primitiveLine2.CGColor = this.CGColor;
                        double markSize = tagViewData.SizeStart * denominator;
                        primitiveLine2.Shape.S = points[0] + tagViewData.VectorStart * markSize * 0.5;
                        primitiveLine2.Shape.E = points[0] - tagViewData.VectorStart * markSize * 0.5;
                        primitiveList.Add(primitiveLine2);
                    }
                }
                if (index < hiddenLineMarkDataList.Count)
                {
                    tagViewData = hiddenLineMarkDataList[index];
                    if (!Math.Calc.IsNearZero(tagViewData.SizeEnd))
                    {
                        ValleLia.Primitives.Line primitiveLine = new ValleLia.Primitives.Line();
                        primitiveLine.PenColor = this.PenColor;
                        primitiveLine.PenWidth = this.PenWidth;
                        primitiveLine.PenPattern = 1;
                        primitiveLine.CGColor = this.CGColor;
                        double markSize = tagViewData.SizeEnd * denominator;
                        primitiveLine.Shape.S = points[points.Count - 1] + tagViewData.VectorEnd * markSize * 0.5;
                        primitiveLine.Shape.E = points[points.Count - 1] - tagViewData.VectorEnd * markSize * 0.5;
                        primitiveList.Add(primitiveLine);
                    }
                }
                primitiveList.Add(connector);
                index++;
            }
            return primitiveList;
        }
        /// <summary>
        /// Drawn start: StartPoint moved forward along Vector by the gap in drawing length. A gap
        /// of 2 becomes 100 at StandardScale 50, or 200 in paper mode with TransformScale 0.01.
        /// Paper mode without a surface uses the raw gap.
        /// </summary>
        public Point GetStartPoint(IDrawingSurface drawingSurface)
        {
            double startGap = this.StartGap;
            if (this.StandardScale == 0 && drawingSurface != null)
            {
                startGap /= drawingSurface.TransformScale;
            }
            else if (this.StandardScale != 0)
            {
                startGap = this.StandardScale * startGap;
            }
            Point point = this.Vector * startGap;
            return this.StartPoint + point;
        }
        /// <summary>
        /// Drawn end: EndPoint moved back along Vector by the end gap, converted the same way.
        /// </summary>
        public Point GetEndPoint(IDrawingSurface drawingSurface)
        {
            double endGap = this.EndGap;
            if (this.StandardScale == 0 && drawingSurface != null)
            {
                endGap /= drawingSurface.TransformScale;
            }
            else if (this.StandardScale != 0)
            {
                endGap = this.StandardScale * endGap;
            }
            Point point = this.Vector * endGap;
            return this.EndPoint - point;
        }
        /// <summary>
        /// Curved wires report the split point between the two Bezier pieces; polylines report the
        /// middle of the main line.
        /// </summary>
        public Point GetPassCenterPoint(IDrawingSurface drawingSurface)
        {
            double interpolate = 0;
            if (this.IsCurve)
            {
                return this.GetBeziers(drawingSurface, ref interpolate)[0].E;
            }
            Line tempLine = this.GetMainLine(drawingSurface);
            return tempLine.Middle;
        }
        /// <summary>
        /// The main line is the leg between the bends. It runs start to end for Straight, from the
        /// pass point to the unbent end for the half types, and from pass point 1 to pass point 2
        /// for Hill, Valley and Crank.
        /// </summary>
        public Line GetMainLine(IDrawingSurface drawingSurface)
        {
            if (this.TypeOfRoute != RouteType.Hill && this.TypeOfRoute != RouteType.Valley &&
                    this.TypeOfRoute != RouteType.Crank)
            {
                if (this.TypeOfRoute != RouteType.HalfHill && this.TypeOfRoute != RouteType.HalfValley)
                {
                    Point endPoint = this.GetEndPoint(drawingSurface);
                    Point startPoint = this.GetStartPoint(drawingSurface);
                    return new Line(startPoint, endPoint);
                }
                Point yVector = this.YVector;
                Point point = this.StartPoint;
                double distance = Point.Valvavan(this.EndPoint - point, yVector);
                if ((distance >= 0) && this.TypeOfRoute == RouteType.HalfHill ||
                    (distance < 0) && this.TypeOfRoute == RouteType.HalfValley)
                {
                    Point point2 = this.GetEndPoint(drawingSurface);
                    Point point1 = this.GetPassPoint1(drawingSurface);
                    return new Line(point1, point2);
                }
                Point passPoint2 = this.GetPassPoint2(drawingSurface);
                Point start = this.GetStartPoint(drawingSurface);
                return new Line(start, passPoint2);
            }
            Point returnPoint1 = this.GetPassPoint2(drawingSurface);
            Point returnPoint = this.GetPassPoint1(drawingSurface);
            return new Line(returnPoint, returnPoint1);
        }
        /// <summary>
        /// Start leg from the drawn start to pass point 1 when there is a start bend, otherwise the
        /// main line; GetEndLine mirrors this at the end.
        /// </summary>
        public Line GetStartLine(IDrawingSurface drawingSurface)
        {
            if (this.IsEnableBend1)
            {
                Point point = this.GetPassPoint1(drawingSurface);
                Point returnPoint1 = this.GetStartPoint(drawingSurface);
                return new Line(returnPoint1, point);
            }
            return this.GetMainLine(drawingSurface);
        }
        public Line GetEndLine(IDrawingSurface drawingSurface)
        {
            if (this.IsEnableBend2)
            {
                Point point = this.GetEndPoint(drawingSurface);
                Point returnPoint1 = this.GetPassPoint2(drawingSurface);
                return new Line(returnPoint1, point);
            }
            return this.GetMainLine(drawingSurface);
        }
        public Bezier GetBezier1(IDrawingSurface drawingSurface)
        {
            double interpolater = 0;
            return this.GetBeziers(drawingSurface, ref interpolater)[0];
        }
        public Bezier GetBezier2(IDrawingSurface drawingSurface)
        {
            double interpolater = 0;
            return this.GetBeziers(drawingSurface, ref interpolater)[1];
        }
        /// <summary>
        /// Decides whether a point, seen through the view matrix, is nearest the main line. The
        /// main line is tried first, then the start and end legs when they exist. A leg replaces
        /// the current choice when the current projection falls outside 0..1, or when the leg's
        /// projection lies inside and the leg is closer.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsNearMainLine(IDrawingSurface drawingSurface,
                                                Point point,
                                                ref double interpolater)
        {
            List<Line> mainLines = new List<Line>();
            mainLines.Add(this.GetMainLine(drawingSurface));
            if (this.IsEnableBend1)
            {
                mainLines.Add(this.GetStartLine(drawingSurface));
            }
            if (this.IsEnableBend2)
            {
                mainLines.Add(this.GetEndLine(drawingSurface));
            }
            Matrix matrix = Matrix.Identity;
            if (drawingSurface != null)
            {
                matrix = drawingSurface.TransformMatrix;
            }
            Point viewPoint = point * matrix;
            Line firstLine = new Line(mainLines[0].S * matrix, mainLines[0].E * matrix);
            double acqFirstLineLength = firstLine.DistanceXY(viewPoint);
            double ratio = firstLine.GetProjectInterpolaterXY(viewPoint);
            int counter = 0;
            int index = 1;
            if (1 < mainLines.Count)
            {
                do
                {
                    Line mainLineSelf = new Line(mainLines[index].S * matrix, mainLines[index].E * matrix);
                    double checkPoint = mainLineSelf.DistanceXY(viewPoint);
                    double returnValue = mainLineSelf.GetProjectInterpolaterXY(viewPoint);
                    if (ratio < 0 || ratio > 1 || returnValue >= 0 && returnValue <= 1 && checkPoint < acqFirstLineLength)
                    {
                        acqFirstLineLength = checkPoint;
                        ratio = returnValue;
                        counter = index;
                    }
                    index = index + 1;
                }
                while (index < mainLines.Count);
            }
            // Returns true only when the main line wins with an inside projection, and gives that
            // parameter. A winning leg with an inside projection returns false but keeps its
            // parameter; an outside projection gives 0.5 and false.
            if (ratio >= 0 && ratio <= 1)
            {
                interpolater = ratio;
                return counter == 0;
            }
            interpolater = 0.5;
            return false;
        }
        /// <summary>
        /// Polyline vertices: drawn start, pass point 1 when the start bends, pass point 2 when the
        /// end bends, and drawn end, so 2 to 4 points. GetLine numbers the legs by these points.
        /// </summary>
        public PointArray GetPoints(IDrawingSurface drawingSurface)
        {
            PointArray dataPoints = new PointArray();
            Point startPoint = this.GetStartPoint(drawingSurface);
            dataPoints.Add(startPoint);
            if (this.IsEnableBend1)
            {
                Point point = this.GetPassPoint1(drawingSurface);
                dataPoints.Add(point);
            }
            if (this.IsEnableBend2)
            {
                Point returnPoint = this.GetPassPoint2(drawingSurface);
                dataPoints.Add(returnPoint);
            }
            Point endPoint = this.GetEndPoint(drawingSurface);
            dataPoints.Add(endPoint);
            return dataPoints;
        }
        public override Point Normal
        {
            get
            {
                return this.normal;
            }
            // A new normal re-runs the end through Plane.Project with the start and the new
            // normal, and clears hidden-line marks.
            set
            {
                if (this.normal == value)
                {
                    return;
                }
                this.Backup();
                this.normal = value;
                this.pointE = ValleLia.Math.Plane.Project(this.StartPoint, this.Normal,
                                              this.pointE);
                this.ClearHiddenLineMark();
                return;
            }
        }
        /// <summary>
        /// Point at a parameter over the whole wire. In curve mode, parameters up to the split map
        /// to the first piece and the rest to the second: split 0.4 and parameter 0.7 give 0.5 on
        /// the second piece. The tangent is returned in vector, and lineNo is 0.
        /// </summary>
        public override Point Lerp(IDrawingSurface drawingSurface,
                                    double interpolater,
                                    ref Point vector,
                                    ref int lineNo)
        {
            double divideInterpolator = 0;
            Point point = new Point();
            if (this.IsCurve)
            {
                Bezier[] beziers = this.GetBeziers(drawingSurface, ref divideInterpolator);
                if (interpolater <= divideInterpolator)
                {
                    Bezier bezierS = beziers[0];
                    point = bezierS.Lerp(interpolater / divideInterpolator);
                    vector = bezierS.Tangent(interpolater / divideInterpolator);
                }
                else
                {
                    Bezier bezierE = beziers[1];
                    point = bezierE.Lerp((interpolater - divideInterpolator) / (1 - divideInterpolator));
                    vector = bezierE.Tangent((interpolater - divideInterpolator) / (1 - divideInterpolator));
                }
                lineNo = 0;
            }
            else
            {
                Line tempLine = this.GetMainLine(drawingSurface);
                point = tempLine.Lerp(interpolater);
                if (vector.IsEmpty())
                {
                    vector = this.Vector;
                }
                else
                {
                    vector = tempLine.Vector;
                }
                if (this.IsEnableBend1)
                {
                    lineNo = 1;
                }
                else
                {
                    lineNo = 0;
                }
            }
            return point;
        }
        /// <summary>
        /// Inverse of Lerp. For curves the point is first projected in view space onto the single
        /// Bezier to pick a piece, then onto that piece. The piece parameter t is mapped back as t
        /// × split on the first piece and split + t × (1 − split) on the second, so 0.4 and 0.5
        /// give 0.7.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetProjectInterpolater(IDrawingSurface drawingSurface,
                                                     Point point,
                                                     ref double interpolater)
        {
            double calcInterpolater;
            if (this.IsCurve)
            {
                Point pointC = new Point();
                double tempInter = 0;
                PointArray dataPointsArray = this.GetBezierPoints(drawingSurface, ref pointC, ref tempInter);
                Bezier bezier = new Bezier();
                Matrix matrix = Matrix.Identity;
                if (drawingSurface != null)
                {
                    matrix = drawingSurface.TransformMatrix;
                }
                bezier.S = dataPointsArray[0] * matrix;
                bezier.C1 = dataPointsArray[1] * matrix;
                bezier.C2 = dataPointsArray[2] * matrix;
                bezier.E = dataPointsArray[3] * matrix;
                double subInter = bezier.GetProjectInterpolaterXY(point * matrix);
                double divideInterpolator = 0;
                Bezier[] beziers = this.GetBeziers(drawingSurface, ref divideInterpolator);
                if (subInter < divideInterpolator)
                {
                    Bezier newBezier = new Bezier();
                    newBezier.S = beziers[0].S * matrix;
                    newBezier.C1 = beziers[0].C1 * matrix;
                    newBezier.C2 = beziers[0].C2 * matrix;
                    newBezier.E = beziers[0].E * matrix;
                    calcInterpolater = newBezier.GetProjectInterpolaterXY(point * matrix) * divideInterpolator;
                }
                else
                {
                    Bezier newBezierE = new Bezier();
                    newBezierE.S = beziers[1].S * matrix;
                    newBezierE.C1 = beziers[1].C1 * matrix;
                    newBezierE.C2 = beziers[1].C2 * matrix;
                    newBezierE.E = beziers[1].E * matrix;
                    calcInterpolater = newBezierE.GetProjectInterpolaterXY(point * matrix) * (1 - divideInterpolator) + divideInterpolator;
                }
            }
            else
            {
                // Polylines are projected onto the main line in model space.
                Line tempLine = this.GetMainLine(drawingSurface);
                Point projectPoint = tempLine.Project(point);
                calcInterpolater = tempLine.GetProjectInterpolater(projectPoint);
            }
            // The result is clamped to 0..1, and the method always reports success.
            if (calcInterpolater < 0)
            {
                calcInterpolater = 0;
            }
            else if (calcInterpolater > 1)
            {
                calcInterpolater = 1;
            }
            interpolater = calcInterpolater;
            return true;
        }
        /// <summary>
        /// Segment lineNo of the wire. For curves it takes consecutive points from dividing both
        /// pieces into divideCountOfBezier parts each, with the shared joint point removed once;
        /// for polylines it takes consecutive GetPoints entries. Callers must pass an index below
        /// GetLineCount.
        /// </summary>
        public override Line GetLine(IDrawingSurface drawingSurface, int lineNo)
        {
            if (this.IsCurve)
            {
                double interpolatorS = 0;
                Bezier[] beziers = this.GetBeziers(drawingSurface, ref interpolatorS);
                PointArray pointsArray1 = beziers[0].Divide(this.divideCountOfBezier);
                PointArray pointsArray2 = beziers[1].Divide(this.divideCountOfBezier);
                pointsArray2.RemoveAt(0);
                pointsArray1.Add(pointsArray2);
                Point pointE = pointsArray1[lineNo + 1];
                Point pointS = pointsArray1[lineNo];
                return new Line(pointS, pointE);
            }
            PointArray points = this.GetPoints(drawingSurface);
            Point endPoint = points[lineNo + 1];
            Point startPoint = points[lineNo];
            return new Line(startPoint, endPoint);
        }
        /// <summary>
        /// Curves report 2 × divideCountOfBezier segments (48 by default); polylines report 1 to 3
        /// legs, measured on the owner drawing surface.
        /// </summary>
        public override int GetLineCount()
        {
            if (this.IsCurve)
            {
                return this.divideCountOfBezier * 2;
            }
            return this.GetPoints(base.OwnerDrawingSurface).Count - 1;
        }
        /// <summary>
        /// Collects the base primitives and adds the wire pieces; nothing is drawn when the
        /// transformed normal has a Z near zero.
        /// </summary>
        public override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, double scale)
        {
            double displayDenominator;
            double markDenominator;
            PrimitiveList pList;
            Point normal = this.Normal;
            if (drawingSurface != null)
            {
                Matrix matrix = drawingSurface.TransformMatrix;
                normal = normal * matrix;
            }
            if (Math.Calc.IsNearZero(normal.Z))
            {
                return new PrimitiveList();
            }
            pList = base.GetPrimitives(drawingSurface, scale);
            // displayDenominator converts stored lengths for drawing: StandardScale in model mode,
            // else 1 / TransformScale of the layout's base viewport or of the surface, else 1 /
            // scale.
            if (this.StandardScale != 0)
            {
                displayDenominator = this.StandardScale;
            }
            else if (drawingSurface != null)
            {
                if (drawingSurface.Type == DrawingSurfaceType.Layout &&
                    drawingSurface.BaseViewport != null)
                {
                    displayDenominator = 1 / drawingSurface.BaseViewport.TransformScale;
                }
                else
                {
                    displayDenominator = 1 / drawingSurface.TransformScale;
                }
            }
            else
            {
                displayDenominator = 1 / scale;
            }
            // markDenominator follows the same surface rule but ignores StandardScale, so with
            // StandardScale 50 and TransformScale 0.01 it is 100 against a display value of 50.
            if (drawingSurface != null)
            {
                if (drawingSurface.Type == DrawingSurfaceType.Layout &&
                    drawingSurface.BaseViewport != null)
                {
                    markDenominator = 1 / drawingSurface.BaseViewport.TransformScale;
                }
                else
                {
                    markDenominator = 1 / drawingSurface.TransformScale;
                }
            }
            else
            {
                markDenominator = 1 / scale;
            }
            if (this.IsCurve)
            {
                pList.AddRange(this.GetPrimitivesCurve(drawingSurface,
                                                       displayDenominator,
                                                       markDenominator));
                // In EdgeCheck mode, the bend polyline behind the curve is added as a thin
                // patterned line.
                if ((drawingSurface != null) &&
                    (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.EdgeCheck))
                {
                    Polyline pathLine = new Polyline();
                    pathLine.PenColor = this.PenColor;
                    pathLine.PenWidth = 1;
                    pathLine.PenPattern = 24;
                    pathLine.CGColor = this.CGColor;
                    pathLine.Points.Add(this.GetStartPoint(drawingSurface));
                    if (this.IsEnableBend1)
                    {
                        pathLine.Points.Add(this.GetPassPoint1(drawingSurface));
                    }
                    if (this.IsEnableBend2)
                    {
                        pathLine.Points.Add(this.GetPassPoint2(drawingSurface));
                    }
                    pathLine.Points.Add(this.GetEndPoint(drawingSurface));
                    pList.Add(pathLine);
                }
            }
            else
            {
                pList.AddRange(this.GetPrimitivesPolyline(drawingSurface,
                                                          displayDenominator,
                                                          markDenominator));
            }
            return pList;
        }
        /// <summary>
        /// In curve mode marks are cleared instead of updated, so every setter that refreshes marks
        /// removes them from curved wires.
        /// </summary>
        public override void UpdateHiddenLineMarks()
        {
            if (this.IsCurve)
            {
                this.ClearHiddenLineMark();
            }
            else
            {
                base.UpdateHiddenLineMarks();
            }
        }
        public override string EntityType
        {
            get { return "Facility.ElWire.ElWireOfRegularType"; }
        }
        /// <summary>
        /// The pen width and colour setters below follow the same pattern: compare, call Backup,
        /// store.
        /// </summary>
        public override short PenColor
        {
            get { return this.penColor; }
            set
            {
                if (this.penColor == value)
                {
                    return;
                }
                this.Backup();
                this.penColor = value;
                return;
            }
        }
        public override short PenWidth
        {
            get { return this.penWidth; }
            set
            {
                if (this.penWidth == value)
                {
                    return;
                }
                this.Backup();
                this.penWidth = value;
                return;
            }
        }
        /// <summary>
        /// The pen pattern is read from the construct division setting for this entity's division
        /// ID, or 0 when that ID is not listed; there is no setter.
        /// </summary>
        public override short PenPattern
        {
            get
            {
                if (base.ConstructDivisionSetting.Infos.Contains(base.ConstructDivisionID))
                {
                    short outValue;
                    outValue = base.ConstructDivisionSetting.Infos[base.ConstructDivisionID].PatternID;
                    return outValue;
                }
                return 0;
            }
        }
        public override uint CGColor
        {
            get { return this.cgColor; }
            set
            {
                if (this.cgColor == value)
                {
                    return;
                }
                this.Backup();
                this.cgColor = value;
                return;
            }
        }
        /// <summary>
        /// Midpoint of the raw start and end. Setting it moves the start first, which re-projects
        /// the end, and then moves that end by the same offset.
        /// </summary>
        public override Point BasePoint
        {
            get
            {
                Point endPoint = this.EndPoint;
                Point returnPoint = (this.StartPoint + endPoint) * 0.5;
                return returnPoint;
            }
            set
            {
                if (this.BasePoint == value)
                {
                    return;
                }
                this.Backup();
                Point offset = value - this.BasePoint;
                this.StartPoint = this.StartPoint + offset;
                this.EndPoint = this.EndPoint + offset;
                return;
            }
        }
        public virtual string BaseFloorName
        {
            get { return this.baseFloorName; }
            set
            {
                if (this.baseFloorName == value)
                {
                    return;
                }
                this.Backup();
                this.baseFloorName = value;
                return;
            }
        }
        /// <summary>
        /// Clone copies through Copy, so the two always transfer the same fields.
        /// </summary>
        public override DbEntity Clone()
        {
            ElWireOfRegularType entity = new ElWireOfRegularType();
            entity.Copy(this);
            return entity;
        }
        /// <summary>
        /// The base part is copied first; the wire fields, divideCountOfBezier included, are copied
        /// only when the source has this type.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            ElWireOfRegularType type = sourceEntity as ElWireOfRegularType;
            if (type != null)
            {
                this.penColor = type.penColor;
                this.penWidth = type.penWidth;
                this.cgColor = type.cgColor;
                this.pointS = type.pointS;
                this.pointE = type.pointE;
                this.normal = type.normal;
                this.vector = type.vector;
                this.gapS = type.gapS;
                this.gapE = type.gapE;
                this.omitMarkTypeS = type.omitMarkTypeS;
                this.omitMarkTypeE = type.omitMarkTypeE;
                this.baseFloorName = type.baseFloorName;
                this.typeOfRoute = type.typeOfRoute;
                this.isCurve = type.isCurve;
                this.offset = type.offset;
                this.angleS = type.angleS;
                this.angleE = type.angleE;
                this.bendRadius = type.bendRadius;
                this.standardScale = type.standardScale;
                this.divideCountOfBezier = type.divideCountOfBezier;
            }
            return;
        }
        /// <summary>
        /// Read and Write handle the same keys in the same order; a new field needs an entry in
        /// both, and in Copy.
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            reader.ReadInt16("PenColor", ref this.penColor);
            reader.ReadInt16("PenWidth", ref this.penWidth);
            reader.ReadUInt32("CGColor", ref this.cgColor);
            reader.ReadString("BaseFloorName", ref this.baseFloorName);
            reader.ReadEnum<RouteType>("TypeOfRoute", ref this.typeOfRoute);
            reader.ReadBoolean("IsCurve", ref this.isCurve);
            reader.ReadPoint("PointS", ref this.pointS);
            reader.ReadPoint("PointE", ref this.pointE);
            reader.ReadVector("Normal", ref this.normal);
            reader.ReadVector("Vector", ref this.vector);
            reader.ReadDouble("GapS", ref this.gapS);
            reader.ReadDouble("GapE", ref this.gapE);
            reader.ReadEnum<ConnectorMark.Type>("OmitMarkTypeS",
                                                ref this.omitMarkTypeS);
            reader.ReadEnum<ConnectorMark.Type>("OmitMarkTypeE",
                                                ref this.omitMarkTypeE);
            reader.ReadDouble("Offset", ref this.offset);
            reader.ReadDouble("AngleS", ref this.angleS);
            reader.ReadDouble("AngleE", ref this.angleE);
            reader.ReadDouble("BendRadius", ref this.bendRadius);
            reader.ReadDouble("StandardScale", ref this.standardScale);
            reader.ReadInt32("DivideCountOfBezier", ref this.divideCountOfBezier);
            return;
        }
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            writer.WriteInt16("PenColor", this.penColor);
            writer.WriteInt16("PenWidth", this.penWidth);
            writer.WriteUInt32("CGColor", this.cgColor);
            writer.WriteString("BaseFloorName", this.baseFloorName);
            writer.WriteEnum<RouteType>("TypeOfRoute", this.typeOfRoute);
            writer.WriteBoolean("IsCurve", this.isCurve);
            writer.WritePoint("PointS", this.pointS);
            writer.WritePoint("PointE", this.pointE);
            writer.WriteVector("Normal", this.normal);
            writer.WriteVector("Vector", this.vector);
            writer.WriteDouble("GapS", this.gapS);
            writer.WriteDouble("GapE", this.gapE);
            writer.WriteEnum<ConnectorMark.Type>("OmitMarkTypeS",
                                                 this.omitMarkTypeS);
            writer.WriteEnum<ConnectorMark.Type>("OmitMarkTypeE",
                                                 this.omitMarkTypeE);
            writer.WriteDouble("Offset", this.offset);
            writer.WriteDouble("AngleS", this.angleS);
            writer.WriteDouble("AngleE", this.angleE);
            writer.WriteDouble("BendRadius", this.bendRadius);
            writer.WriteDouble("StandardScale", this.standardScale);
            writer.WriteInt32("DivideCountOfBezier", this.divideCountOfBezier);
            return;
        }
        /// <summary>
        /// Base parameters take priority. Names are normalised with GetParameterName; StartPoint
        /// and EndPoint report the gapped drawn points, and FloorHeight reports the rounded
        /// Interval.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            string parameterName = ValleLia.Math.StringConvert.GetParameterName(name);
            if (parameterName == "PenColor")
            {
                value = this.PenColor.ToString();
            }
            else if (parameterName == "PenWidth")
            {
                value = this.PenWidth.ToString();
            }
            else if (parameterName == "PenPattern")
            {
                value = this.PenPattern.ToString();
            }
            else if (parameterName == "CGColor")
            {
                value = this.CGColor.ToString();
            }
            else if (parameterName == "TypeOfRoute")
            {
                value = this.TypeOfRoute.ToString();
            }
            else if (parameterName == "IsCurve")
            {
                value = this.IsCurve.ToString();
            }
            else if (parameterName == "BendRadius")
            {
                value = this.BendRadius.ToString();
            }
            else if (parameterName == "StartAngle")
            {
                value = this.StartAngle.ToString();
            }
            else if (parameterName == "OffsetOfPeak")
            {
                value = this.OffsetOfPeak.ToString();
            }
            else if (parameterName == "RatioOfCrank")
            {
                value = this.RatioOfCrank.ToString();
            }
            else if (parameterName == "EndAngle")
            {
                value = this.EndAngle.ToString();
            }
            else if (parameterName == "StartGap")
            {
                value = this.StartGap.ToString();
            }
            else if (parameterName == "EndGap")
            {
                value = this.EndGap.ToString();
            }
            else if (parameterName == "OmitMarkTypeS")
            {
                value = this.OmitMarkTypeS.ToString();
            }
            else if (parameterName == "OmitMarkTypeE")
            {
                value = this.OmitMarkTypeE.ToString();
            }
            else if (parameterName == "ScaleModePaper")
            {
                value = this.ScaleModePaper.ToString();
            }
            else if (parameterName == "StandardScale")
            {
                value = this.StandardScale.ToString();
            }
            else if (parameterName == "BaseFloorName")
            {
                value = this.BaseFloorName;
            }
            else if (parameterName == "FloorHeight")
            {
                double outValue = Math.Calc.RoundEntity(this.Interval);
                value = outValue.ToString();
            }
            else if (parameterName == "BasePoint")
            {
                value = this.BasePoint.ToString();
            }
            else if (parameterName == "StartPoint")
            {
                value = this.GetStartPoint(base.OwnerDrawingSurface).ToString();
            }
            else if (parameterName == "EndPoint")
            {
                value = this.GetEndPoint(base.OwnerDrawingSurface).ToString();
            }
            else if (parameterName == "PassCenterPoint")
            {
                value = this.GetPassCenterPoint(base.OwnerDrawingSurface).ToString();
            }
            else
            {
                string paramName = ValleLia.Math.StringConvert.GetParameterName(name);
                // Indexed names. PassPoint(1 or 2) needs polyline mode and the matching bend.
                // OnLineLeft uses leg 0 and needs a start bend. OnLineRight uses the last leg: 2
                // with a start bend (start, pass 1, pass 2, end) or 1 without. OnLine picks a
                // Bezier piece by its parenthesis index in curve mode, or the main line otherwise,
                // at the bracket parameter.
                if (paramName == "PassPoint")
                {
                    if (this.IsCurve)
                    {
                        return false;
                    }
                    int numEl = ValleLia.Math.StringConvert.GetParameterParenthesisToInt(name, 0);
                    if (numEl == 1)
                    {
                        if (this.IsEnableBend1)
                        {
                            value = this.GetPassPoint1(base.OwnerDrawingSurface).ToString();
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if (numEl == 2)
                    {
                        if (this.IsEnableBend2)
                        {
                            value = this.GetPassPoint2(base.OwnerDrawingSurface).ToString();
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (paramName == "OnLineLeft")
                {
                    if (this.IsCurve)
                    {
                        return false;
                    }
                    if (!this.IsEnableBend1)
                    {
                        return false;
                    }
                    double interpolateR = ValleLia.Math.StringConvert.GetParameterBracketToDouble(name, 0);
                    Line realLineS = this.GetLine(base.OwnerDrawingSurface, 0);
                    value = realLineS.Lerp(interpolateR).ToString();
                }
                else if (paramName == "OnLineRight")
                {
                    if (this.IsCurve)
                    {
                        return false;
                    }
                    if (!this.IsEnableBend2)
                    {
                        return false;
                    }

                    double interpolateR = ValleLia.Math.StringConvert.GetParameterBracketToDouble(name, 0);
                    int lineNo;
                    if (this.IsEnableBend1)
                    {
                        lineNo = 2;
                    }
                    else
                    {
                        lineNo = 1;
                    }
                    Line realLineOut = this.GetLine(base.OwnerDrawingSurface, lineNo);
                    value = realLineOut.Lerp(interpolateR).ToString();
                }
                else if (paramName == "OnLine")
                {
                    double interpolater = ValleLia.Math.StringConvert.GetParameterBracketToDouble(name, 0);
                    if (this.IsCurve)
                    {
                        int numEl = ValleLia.Math.StringConvert.GetParameterParenthesisToInt(name, 0);
                        if (numEl >= 0 && numEl <= 1)
                        {
                            double divideInterpolator = 0;
                            Bezier[] beziers = this.GetBeziers(base.OwnerDrawingSurface, ref divideInterpolator);
                            value = beziers[numEl].Lerp(interpolater).ToString();
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        Line realLine = this.GetMainLine(base.OwnerDrawingSurface);
                        value = realLine.Lerp(interpolater).ToString();
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Names are matched exactly as given, without GetParameterName, and values go through the
        /// property setters, so rounding, route changes and mark refreshes all apply. Unknown names
        /// return false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }
            if (name == "PenColor")
            {
                var temp1 = ValleLia.Math.StringConvert.ToInt16(value);
                this.PenColor = temp1;
            }
            else if (name == "PenWidth")
            {
                var temp1 = ValleLia.Math.StringConvert.ToInt16(value);
                this.PenWidth = temp1;
            }
            else if (name == "CGColor")
            {
                var temp1 = ValleLia.Math.StringConvert.ToUInt32(value);
                this.CGColor = temp1;
            }
            else if (name == "TypeOfRoute")
            {
                var temp1 = ValleLia.Math.StringConvert.ToEnum<RouteType>(value);
                this.TypeOfRoute = temp1;
            }
            else if (name == "IsCurve")
            {
                var temp1 = ValleLia.Math.StringConvert.ToBoolean(value);
                this.IsCurve = temp1;
            }
            else if (name == "BendRadius")
            {
                var temp1 = ValleLia.Math.StringConvert.ToDouble(value);
                this.BendRadius = temp1;
            }
            else if (name == "OffsetOfPeak")
            {
                var temp1 = ValleLia.Math.StringConvert.ToDouble(value);
                this.OffsetOfPeak = temp1;
            }
            else if (name == "RatioOfCrank")
            {
                var temp1 = ValleLia.Math.StringConvert.ToDouble(value);
                this.RatioOfCrank = temp1;
            }
            else if (name == "StartAngle")
            {
                var temp1 = ValleLia.Math.StringConvert.ToDouble(value);
                this.StartAngle = temp1;
            }
            else if (name == "EndAngle")
            {
                var temp1 = ValleLia.Math.StringConvert.ToDouble(value);
                this.EndAngle = temp1;
            }
            else if (name == "StartGap")
            {
                var temp1 = ValleLia.Math.StringConvert.ToDouble(value);
                this.StartGap = temp1;
            }
            else if (name == "EndGap")
            {
                var temp1 = ValleLia.Math.StringConvert.ToDouble(value);
                this.EndGap = temp1;
            }
            else if (name == "OmitMarkTypeS")
            {
                var temp1 = ValleLia.Math.StringConvert.ToEnum<ValleLia.Drawing.ConnectorMark.Type>(value);
                this.OmitMarkTypeS = temp1;
            }
            else if (name == "OmitMarkTypeE")
            {
                var temp1 = ValleLia.Math.StringConvert.ToEnum<ValleLia.Drawing.ConnectorMark.Type>(value);
                this.OmitMarkTypeE = temp1;
            }
            else if (name == "ScaleModePaper")
            {
                var temp1 = ValleLia.Math.StringConvert.ToBoolean(value);
                this.ScaleModePaper = temp1;
            }
            else if (name == "StandardScale")
            {
                var temp1 = ValleLia.Math.StringConvert.ToDouble(value);
                this.StandardScale = temp1;
            }
            else if (name == "BaseFloorName")
            {
                this.BaseFloorName = value;
            }
            else if (name == "FloorHeight")
            {
                var temp1 = ValleLia.Math.StringConvert.ToDouble(value);
                this.Interval = temp1;
            }
            else if (name == "BasePoint")
            {
                Point point = Point.Parse(value);
                this.BasePoint = point;
            }
            else
            {
                return false;
            }
            return true;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CheckParameters(StringCollection errs)
        {
            // No parameter checks are made here; the result is always true.
            return true;
        }
        /// <summary>
        /// Lists the linkable parameters. StartAngle and EndAngle appear only when their bend
        /// exists, OffsetOfPeak only for Hill and Valley, and StandardScale only outside paper
        /// mode. GetPropertyIDs builds the same list.
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            var collection = base.GetParameterNamesOfParameterLink();
            collection.Add("Design.PenColor");
            collection.Add("Design.PenWidth");
            collection.Add("Design.CGColor");

            collection.Add("ElWire.OmitMarkTypeS");
            collection.Add("ElWire.OmitMarkTypeE");
            collection.Add("ElWire.IsCurve");
            collection.Add("ElWire.BendRadius");
            if (this.IsEnableBend1)
            {
                collection.Add("ElWire.StartAngle");
            }
            if (this.IsEnableBend2)
            {
                collection.Add("ElWire.EndAngle");
            }
            if (this.TypeOfRoute == RouteType.Hill ||
                this.TypeOfRoute == RouteType.Valley)
            {
                collection.Add("ElWire.OffsetOfPeak");
            }
            collection.Add("ElWire.ScaleModePaper");
            if (!this.ScaleModePaper)
            {
                collection.Add("ElWire.StandardScale");
            }
            collection.Add("ElWire.StartGap");
            collection.Add("ElWire.EndGap");

            collection.Add("FloorAndHeight.BaseFloorName");
            collection.Add("FloorAndHeight.FloorHeight");

            collection.Add("Geometry.BasePoint");
            return collection;
        }
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            var collection = base.GetPropertyIDs(arg);
            collection.Add("Design.PenColor");
            collection.Add("Design.PenWidth");
            collection.Add("Design.CGColor");

            collection.Add("ElWire.OmitMarkTypeS");
            collection.Add("ElWire.OmitMarkTypeE");
            collection.Add("ElWire.IsCurve");
            collection.Add("ElWire.BendRadius");
            if (this.IsEnableBend1)
            {
                collection.Add("ElWire.StartAngle");
            }
            if (this.IsEnableBend2)
            {
                collection.Add("ElWire.EndAngle");
            }
            if (this.TypeOfRoute == RouteType.Hill ||
                this.TypeOfRoute == RouteType.Valley)
            {
                collection.Add("ElWire.OffsetOfPeak");
            }
            collection.Add("ElWire.ScaleModePaper");
            if (!this.ScaleModePaper)
            {
                collection.Add("ElWire.StandardScale");
            }
            collection.Add("ElWire.StartGap");
            collection.Add("ElWire.EndGap");

            collection.Add("FloorAndHeight.BaseFloorName");
            collection.Add("FloorAndHeight.FloorHeight");

            collection.Add("Geometry.BasePoint");
            return collection;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            return base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2);
        }
        /// <summary>
        /// Draws the wire's primitives at the surface's TransformScale. When the transformed normal
        /// has a Z near zero, only a dummy point at BasePoint is added. In check mode every
        /// primitive's pen colour is replaced.
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
            {
                return null;
            }
            if (drawingSurface != null)
            {
                Point normal = this.Normal * drawingSurface.TransformMatrix;
                if (Math.Calc.IsNearZero(normal.Z))
                {
                    ValleLia.Primitives.Point point = new ValleLia.Primitives.Point();
                    point.Location = this.BasePoint;
                    point.AddDrawItemsToDummyPoint(drawEntity, drawingSurface);
                    return drawEntity;
                }
            }
            foreach (Primitive primitive in this.GetPrimitives(drawingSurface, drawingSurface.TransformScale))
            {
                if (this.CheckMode)
                {
                    primitive.SetPenColor(base.GetDisplayCheckColor());
                }
                primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }
            return drawEntity;
        }
        /// <summary>
        /// Snap points use the names GetParameter resolves: the ends and PassCenterPoint, then the
        /// Bezier pieces as on-line targets in curve mode, or the pass points and legs in polyline
        /// mode. Returns null when the transformed normal has a Z near zero.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            if (drawingSurface != null)
            {
                Point normal = this.Normal * drawingSurface.TransformMatrix;
                if (Math.Calc.IsNearZero(normal.Z))
                {
                    return null;
                }
            }
            SearchPoints searchPoints = new SearchPoints();
            searchPoints.AddPoint("StartPoint", this.GetStartPoint(drawingSurface), drawingSurface);
            searchPoints.AddPoint("EndPoint", this.GetEndPoint(drawingSurface), drawingSurface);
            if (this.IsCurve)
            {
                Bezier bezierS = this.GetBezier1(drawingSurface);
                Bezier bezierE = this.GetBezier2(drawingSurface);
                searchPoints.AddPoint("PassCenterPoint", bezierS.E, drawingSurface);
                searchPoints.AddOnLine(PrmName.get_OnLines(0), bezierS, drawingSurface);
                searchPoints.AddOnLine(PrmName.get_OnLines(1), bezierE, drawingSurface);
            }
            else
            {
                Line realLine = this.GetMainLine(drawingSurface);
                searchPoints.AddPoint("PassCenterPoint", realLine.Middle, drawingSurface);
                if (this.IsEnableBend1)
                {
                    Point passPoint1 = this.GetPassPoint1(drawingSurface);
                    searchPoints.AddPoint(PrmName.get_PassPoints(1), passPoint1, drawingSurface);
                    Line startLine = this.GetStartLine(drawingSurface);
                    searchPoints.AddOnLine("OnLineLeft", startLine, drawingSurface);
                }
                Line mainLine = this.GetMainLine(drawingSurface);
                searchPoints.AddOnLine("OnLine", mainLine, drawingSurface);
                if (this.IsEnableBend2)
                {
                    Point passPoint2 = this.GetPassPoint2(drawingSurface);
                    searchPoints.AddPoint(PrmName.get_PassPoints(2), passPoint2, drawingSurface);
                    Line endLine = this.GetEndLine(drawingSurface);
                    searchPoints.AddOnLine("OnLineRight", endLine, drawingSurface);
                }
            }
            return searchPoints;
        }
        /// <summary>
        /// Builds the edit handles: angle handles at the pass points, on-plane handles at the raw
        /// ends, a sideways-axis handle on the wire, article mark handles, and rotate and move
        /// handles at BasePoint.
        /// </summary>
        public override ValleLia.Drawing.Trackers CreateTrackers(IDrawingSurface drawingSurface, Point point)
        {
            Tracker baseTracker;
            Trackers trackers;
            if (drawingSurface != null)
            {
                Point normalM = this.Normal * drawingSurface.TransformMatrix;
                if (Math.Calc.IsNearZero(normalM.Z))
                {
                    return null;
                }
            }
            trackers = new Trackers();
            if (this.IsEnableBend1)
            {
                // The angle handle's rotation normal is flipped for Valley, and for Crank or
                // HalfValley when the rise is negative (&& binds before ||).
                double cross = Point.Valvavan(this.EndPoint - this.StartPoint, this.YVector);
                Point normal = this.Normal;
                if (cross < 0 &&
                    (this.TypeOfRoute == RouteType.Crank || this.TypeOfRoute == RouteType.HalfValley) ||
                    this.TypeOfRoute == RouteType.Valley)
                {
                    normal = -normal;
                }
                baseTracker = base.CreateModifyAngleTracker(drawingSurface, "StartPoint",
                    this.GetPassPoint1(drawingSurface), this.StartPoint, normal, this.Vector, 0.0);
                if (baseTracker != null)
                {
                    baseTracker.Mode = TrackerMode.Write;
                    baseTracker.ToolTipText = "引出し角度(始点)を変更します。";
                }
                trackers.Add(baseTracker);
            }
            // The end handle uses the reversed normal and −Vector, with the same flip rule
            // measured from the end.
            if (this.IsEnableBend2)
            {
                double cross = Point.Valvavan(this.StartPoint - this.EndPoint, this.YVector);
                Point normalS = -this.Normal;
                if (cross < 0 &&
                    (this.TypeOfRoute == RouteType.Crank || this.TypeOfRoute == RouteType.HalfValley) ||
                    this.TypeOfRoute == RouteType.Valley)
                {
                    normalS = -normalS;
                }
                baseTracker = base.CreateModifyAngleTracker(drawingSurface, "EndPoint",
                    this.GetPassPoint2(drawingSurface), this.EndPoint, normalS, -this.Vector, 0.0);
                if (baseTracker != null)
                {
                    baseTracker.Mode = TrackerMode.Write;
                    baseTracker.ToolTipText = "引出し角度(終点)を変更します。";
                }
                trackers.Add(baseTracker);
            }
            baseTracker = base.CreateModifyOnPlaneTracker(drawingSurface, "StartPoint", this.StartPoint, this.StartPoint, this.Normal, this.Vector);
            trackers.Add(baseTracker);
            baseTracker = base.CreateModifyOnPlaneTracker(drawingSurface, "EndPoint", this.EndPoint, this.EndPoint, this.Normal, this.Vector);
            trackers.Add(baseTracker);
            // In curve mode the axis handle sits at Lerp of the cursor's projected parameter. In
            // polyline mode it sits at the projected parameter on the main line, or at its middle
            // when IsNearMainLine returns false.
            if (this.IsCurve)
            {
                double checkInterpolater = 0;
                Point trackerPoint;
                Point tangent = new Point();
                int lineNo = 0;
                Point centerPoint = this.GetBezier1(drawingSurface).E;
                if (this.GetProjectInterpolater(drawingSurface, point, ref checkInterpolater))
                {
                    trackerPoint = this.Lerp(drawingSurface, checkInterpolater, ref tangent, ref lineNo);
                }
                else
                {
                    trackerPoint = centerPoint;
                }
                baseTracker = base.CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPoint", trackerPoint, centerPoint, this.YVector);
            }
            else
            {
                double interpolater = 0;
                if (!this.IsNearMainLine(drawingSurface, point, ref interpolater))
                {
                    interpolater = 0.5;
                }
                Line tempLine = this.GetMainLine(drawingSurface);
                Point linePoint = tempLine.Lerp(interpolater);
                baseTracker = base.CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPoint", linePoint, linePoint, this.YVector);
            }
            if (baseTracker != null)
            {
                baseTracker.Mode = TrackerMode.Write;
                baseTracker.ToolTipText = "電気配線の辺を移動します。";
            }
            trackers.Add(baseTracker);
            // Article mark handles are made only when the entity's article mark setting entry
            // exists; each sits at Lerp of the mark's stored position.
            if (base.ArticleMarkSetting.Infos[base.ArticleMarkInfoID] != null)
            {
                short[] markIDs = this.GetArticleMarkIDs();
                int index = 0;
                if (0 < markIDs.Length)
                {
                    do
                    {
                        short markId = markIDs[index];
                        Point articlePoint = this.Lerp(drawingSurface, this.get_ArticleMarkPosition(markId));
                        baseTracker = this.CreateArticleMarkModifyPointTracker(drawingSurface, markId, articlePoint);
                        if (baseTracker != null)
                        {
                            baseTracker.Mode = TrackerMode.Rotate;
                        }
                        trackers.Add(baseTracker);
                        index = index + 1;
                    }
                    while (index < markIDs.Length);
                }
            }
            baseTracker = base.CreateRotateTracker(drawingSurface, this.BasePoint, 90);
            if (baseTracker != null)
            {
                baseTracker.Mode = TrackerMode.Write;
            }
            trackers.Add(baseTracker);
            baseTracker = base.CreateMoveTracker(drawingSurface, this.BasePoint);
            if (baseTracker != null)
            {
                baseTracker.Mode = TrackerMode.Write;
            }
            trackers.Add(baseTracker);
            return trackers;
        }
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
        {
            return base.CreateBasicHiddenEntity(drawingSurface, 0f);
        }
        /// <summary>
        /// Shading output exists only when lines are requested. Primitives are built without a
        /// surface at the shading scale, so paper-mode lengths stay raw and both denominators
        /// become 1 / scale.
        /// </summary>
        public override ShadingEntity CreateShadingEntity(ValleLia.Shading.ShadingDocument shadingDocument)
        {
            ShadingCreateSettings shadingSettings = (ShadingCreateSettings)shadingDocument.Settings;
            if (!shadingSettings.CreateLine)
            {
                return null;
            }
            ShadingEntity basicShadingEntity = base.CreateBasicShadingEntity(shadingDocument);
            if (basicShadingEntity == null)
            {
                return null;
            }
            foreach (Primitive primitive in this.GetPrimitives(null, shadingSettings.Scale))
            {
                if (base.CheckMode)
                {
                    primitive.SetCGColor(base.GetDisplayCheckColor());
                }
                primitive.AddShadingItemsToShadingEntity(basicShadingEntity, shadingSettings);
            }
            return basicShadingEntity;
        }
        /// <summary>
        /// Flat box along Vector covering the drawn start to end, with Height and Depth 0; the
        /// pass-point offsets are not included.
        /// </summary>
        public override ValleLia.Math.Box GetBoundingBox()
        {
            IDrawingSurface drawingSurface = base.OwnerDrawingSurface;
            ValleLia.Math.Box box = new ValleLia.Math.Box();
            Point endPoint = this.GetEndPoint(drawingSurface);
            box.Center = (this.GetStartPoint(drawingSurface) + endPoint) * 0.5;
            box.Vector = this.Vector;
            box.Normal = this.Normal;
            Point startPoint = this.GetStartPoint(drawingSurface);
            box.Width = startPoint.Distance(this.GetEndPoint(drawingSurface));
            box.Height = 0;
            box.Depth = 0;
            return box;
        }
        /// <summary>
        /// Tests the polyline vertices from GetPoints against the clip box, for curved wires as
        /// well.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            return clipBox.Intersects(this.GetPoints(base.OwnerDrawingSurface), false);
        }
        /// <summary>
        /// Two wires count as near-shaped when they have the same type, pass the base check, and
        /// sit at the same absolute height: Interval plus the floor level when GetFloorLevel
        /// returns 0 or more, so 500 on a floor at 3000 gives 3500. They also need equal omit marks
        /// and the same curve mode.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShape(ValleLia.Entities.Entity entity)
        {
            ElWireOfRegularType kindOfElWire = entity as ElWireOfRegularType;
            if (kindOfElWire == null)
            {
                return false;
            }
            if (!base.IsNearShape(entity))
            {
                return false;
            }
            double interpolateThis = this.Interval;
            double floorLevel = 0;
            if (base.FloorHeightSetting.GetFloorLevel(this.BaseFloorName, ref floorLevel) >= 0)
            {
                interpolateThis = floorLevel + interpolateThis;
            }
            double keepPosition = kindOfElWire.Interval;
            floorLevel = 0;
            if (base.FloorHeightSetting.GetFloorLevel(kindOfElWire.BaseFloorName, ref floorLevel) >= 0)
            {
                keepPosition = keepPosition + floorLevel;
            }
            if (!Math.Calc.IsNearValue(interpolateThis, keepPosition))
            {
                return false;
            }
            if (this.OmitMarkTypeS != kindOfElWire.OmitMarkTypeS)
            {
                return false;
            }
            if (this.OmitMarkTypeE != kindOfElWire.OmitMarkTypeE)
            {
                return false;
            }
            if (this.IsCurve != kindOfElWire.IsCurve)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Moves both raw ends; the vector, normal and offset need no change.
        /// </summary>
        public virtual void Move(MoveArg arg)
        {
            this.Backup();
            this.pointS += arg.MoveVector;
            this.pointE += arg.MoveVector;
            return;
        }
        /// <summary>
        /// Rotates the ends about BasePoint, and turns the direction and normal by the same matrix.
        /// </summary>
        public virtual void Rotate(RotateArg arg)
        {
            this.Backup();
            this.vector *= arg.RotateMatrix;
            this.pointS -= arg.BasePoint;
            this.pointE -= arg.BasePoint;
            this.pointS *= arg.RotateMatrix;
            this.pointE *= arg.RotateMatrix;
            this.normal *= arg.RotateMatrix;
            this.pointS += arg.BasePoint;
            this.pointE += arg.BasePoint;
            return;
        }
        /// <summary>
        /// Scales the ends about BasePoint. A non-Crank offset is scaled as a length, while a Crank
        /// fraction is left alone; gaps and bend radius are not touched.
        /// </summary>
        public virtual void Scale(ScaleArg arg)
        {
            this.Backup();
            this.pointS -= arg.BasePoint;
            this.pointE -= arg.BasePoint;
            this.pointS *= arg.Scale;
            this.pointE *= arg.Scale;
            if (this.TypeOfRoute != RouteType.Crank)
            {
                this.offset = arg.Scale * this.offset;
            }
            this.pointS += arg.BasePoint;
            this.pointE += arg.BasePoint;
            return;
        }
        /// <summary>
        /// Mirrors the ends and the direction on the chosen axes about BasePoint, and reverses the
        /// normal with the parameterless Reverse.
        /// </summary>
        public virtual void Reverse(ReverseArg arg)
        {
            this.Backup();
            this.pointS -= arg.BasePoint;
            this.pointE -= arg.BasePoint;
            this.pointS.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.pointE.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.normal.Reverse();
            this.pointS += arg.BasePoint;
            this.pointE += arg.BasePoint;
            return;
        }
        /// <summary>
        /// Handles a drag of one raw end in the wire's frame (XValue along Vector, YValue along
        /// YVector). It then reclassifies the route by comparing the sideways drag with the old
        /// rise. Article mark points are captured first and written back at the end.
        /// </summary>
        public virtual void ModifyOnPlane(ModifyOnPlaneArg arg)
        {
            this.Backup();
            IDrawingSurface drawingSurface = base.OwnerDrawingSurface;
            PointArray markPoints = new PointArray(this.GetArticleMarkCount());
            short[] markIDs = this.GetArticleMarkIDs();
            int index = 0;
            if (0 < markIDs.Length)
            {
                do
                {
                    Point externalPoint = this.GetArticleMarkPoint(drawingSurface, markIDs[index]);
                    markPoints.Add(externalPoint);
                    index = index + 1;
                }
                while (index < markIDs.Length);
            }
            // checkInterpolater is the old rise. For Valley and HalfValley, both it and the target
            // are negated before the comparisons below, and for an end drag the rise is negated
            // again so that it is seen from the end.
            double checkInterpolater = Point.Valvavan(this.pointE - this.pointS, this.YVector);
            double targetNear = arg.YValue;
            if (this.TypeOfRoute == RouteType.Valley || this.TypeOfRoute == RouteType.HalfValley)
            {
                checkInterpolater = -checkInterpolater;
                targetNear = -targetNear;
            }
            if (arg.Name == "EndPoint")
            {
                checkInterpolater = -checkInterpolater;
            }
            if (arg.Name == "StartPoint")
            {
                Point translation = this.Vector * arg.XValue + this.YVector * arg.YValue;
                this.pointS += translation;
            }
            else if (arg.Name == "EndPoint")
            {
                Point translation = this.Vector * arg.XValue + this.YVector * arg.YValue;
                this.pointE += translation;
            }
            // If the drag puts the end behind the start along Vector, the direction and the normal
            // are both reversed.
            if (Point.Valvavan(this.EndPoint - this.StartPoint, this.Vector) < 0)
            {
                this.vector.Reverse();
                this.normal.Reverse();
            }
            if (this.TypeOfRoute != RouteType.Hill && this.TypeOfRoute != RouteType.Valley)
            {
                // Crank: minSelfDistance is the height of the step on the dragged side, fraction ×
                // rise at the start or (1 − fraction) × rise at the end.
                if (this.TypeOfRoute == RouteType.Crank)
                {
                    double minSelfDistance;
                    if (arg.Name == "StartPoint")
                    {
                        minSelfDistance = this.offset * checkInterpolater;
                    }
                    else
                    {
                        minSelfDistance = (1 - this.offset) * checkInterpolater;
                    }
                    if (checkInterpolater < 0)
                    {
                        // With a negative rise, a target equal to the step gives HalfHill and a
                        // target above it gives a new crank fraction. A target at or below it
                        // gives Hill, with the excess converted back to stored units (×
                        // TransformScale in paper mode, ÷ StandardScale otherwise).
                        if (Math.Calc.IsNearValue(targetNear, minSelfDistance))
                        {
                            this.offset = 0;
                            this.TypeOfRoute = RouteType.HalfHill;
                        }
                        else if (targetNear > minSelfDistance)
                        {
                            double checkPointY = -(minSelfDistance - targetNear);
                            double checkPointX = -(checkInterpolater - minSelfDistance);
                            if (arg.Name == "StartPoint")
                            {
                                this.offset = checkPointY / (checkPointX + checkPointY);
                            }
                            else
                            {
                                this.offset = checkPointX / (checkPointX + checkPointY);
                            }
                        }
                        else if (targetNear <= minSelfDistance)
                        {
                            double step2;
                            // The Hill peak is capped: a target beyond the rise uses the rise
                            // instead.
                            if (targetNear < checkInterpolater)
                            {
                                step2 = -(checkInterpolater - minSelfDistance);
                            }
                            else
                            {
                                step2 = -(targetNear - minSelfDistance);
                            }
                            if (this.StandardScale == 0 && drawingSurface != null)
                            {
                                step2 = drawingSurface.TransformScale * step2;
                            }
                            else if (this.StandardScale != 0)
                            {
                                step2 = step2 / this.StandardScale;
                            }
                            this.offset = step2;
                            this.TypeOfRoute = RouteType.Hill;
                        }
                    }
                    else if (Math.Calc.IsNearValue(targetNear, minSelfDistance))
                    {
                        this.offset = 0;
                        this.TypeOfRoute = RouteType.HalfValley;
                    }
                    else if (targetNear < minSelfDistance)
                    {
                        double returnValueX = minSelfDistance - targetNear;
                        double returnValueYConnect = checkInterpolater - minSelfDistance;
                        if (arg.Name == "StartPoint")
                        {
                            this.offset = returnValueX / (returnValueYConnect + returnValueX);
                        }
                        else
                        {
                            this.offset = returnValueYConnect / (returnValueYConnect + returnValueX);
                        }
                    }
                    else if (targetNear >= minSelfDistance)
                    {
                        double step1;
                        if (targetNear > checkInterpolater)
                        {
                            step1 = checkInterpolater - minSelfDistance;
                        }
                        else
                        {
                            step1 = targetNear - minSelfDistance;
                        }
                        if (this.StandardScale == 0 && drawingSurface != null)
                        {
                            step1 = drawingSurface.TransformScale * step1;
                        }
                        else if (this.StandardScale != 0)
                        {
                            step1 = step1 / this.StandardScale;
                        }
                        this.offset = step1;
                        this.TypeOfRoute = RouteType.Valley;
                    }
                }
                else if (this.TypeOfRoute == RouteType.HalfHill ||
                    this.TypeOfRoute == RouteType.HalfValley)
                {
                    if (Math.Calc.IsNearValue(targetNear, checkInterpolater))
                    {
                        this.TypeOfRoute = RouteType.Straight;
                    }
                    else if (checkInterpolater < 0 && targetNear < checkInterpolater ||
                             checkInterpolater >= 0 && targetNear > checkInterpolater)
                    {
                        if (this.TypeOfRoute == RouteType.HalfHill)
                        {
                            this.TypeOfRoute = RouteType.HalfValley;
                        }
                        else
                        {
                            this.TypeOfRoute = RouteType.HalfHill;
                        }
                    }
                }
            }
            else
            {
                // Hill and Valley: peakDisplay is the stored peak in drawing length, the inverse
                // of the conversion used when writing offset back.
                double peakDisplay = this.offset;
                if (this.StandardScale == 0 && drawingSurface != null)
                {
                    peakDisplay = peakDisplay / drawingSurface.TransformScale;
                }
                else if (this.StandardScale != 0)
                {
                    peakDisplay = this.StandardScale * peakDisplay;
                }
                // Negative rise: a target past the rise adds −rise to the peak, and a target up to
                // the peak adds −target, demoting to the half type when the result is zero. Beyond
                // the peak, a Crank is made from the two parts.
                if (checkInterpolater < 0)
                {
                    if (targetNear < checkInterpolater)
                    {
                        targetNear = -checkInterpolater;
                        if (this.StandardScale == 0 && drawingSurface != null)
                        {
                            targetNear = drawingSurface.TransformScale * targetNear;
                        }
                        else if (this.StandardScale != 0)
                        {
                            targetNear = targetNear / this.StandardScale;
                        }
                        this.offset = this.offset + targetNear;
                    }
                    else if (targetNear <= peakDisplay || Math.Calc.IsNearValue(targetNear, peakDisplay))
                    {
                        targetNear = -targetNear;
                        if (this.StandardScale == 0 && drawingSurface != null)
                        {
                            targetNear = drawingSurface.TransformScale * targetNear;
                        }
                        else if (this.StandardScale != 0)
                        {
                            targetNear = targetNear / this.StandardScale;
                        }
                        double newOffset = this.offset + targetNear;
                        this.offset = newOffset;
                        if (Math.Calc.IsNearZero(newOffset))
                        {
                            this.offset = 0;
                            if (this.TypeOfRoute == RouteType.Valley)
                            {
                                this.TypeOfRoute = RouteType.HalfValley;
                            }
                            else if (this.TypeOfRoute == RouteType.Hill)
                            {
                                this.TypeOfRoute = RouteType.HalfHill;
                            }
                        }
                    }
                    else if (targetNear > peakDisplay)
                    {
                        double bendValue = targetNear - peakDisplay;
                        double step = peakDisplay - checkInterpolater;
                        if (arg.Name == "StartPoint")
                        {
                            this.offset = bendValue / (step + bendValue);
                        }
                        else
                        {
                            this.offset = step / (step + bendValue);
                        }
                        this.TypeOfRoute = RouteType.Crank;
                    }
                }
                else
                {
                    // Positive rise: plusTargetNear is the top of the peak. A target between the
                    // rise and the top lowers the peak by the overshoot, demoting at zero. Beyond
                    // the top a Crank is made: peak 100, rise 200 and target 400 at the start give
                    // 100 / 200 = 0.5.
                    double plusTargetNear = peakDisplay + checkInterpolater;
                    if (targetNear > checkInterpolater &&
                        (targetNear <= plusTargetNear || Math.Calc.IsNearValue(targetNear, plusTargetNear)))
                    {
                        targetNear = -(targetNear - checkInterpolater);
                        if (this.StandardScale == 0 && drawingSurface != null)
                        {
                            targetNear = drawingSurface.TransformScale * targetNear;
                        }
                        else if (this.StandardScale != 0)
                        {
                            targetNear = targetNear / this.StandardScale;
                        }
                        double newOffset = this.offset + targetNear;
                        this.offset = newOffset;
                        if (Math.Calc.IsNearZero(newOffset))
                        {
                            this.offset = 0;
                            if (this.TypeOfRoute == RouteType.Valley)
                            {
                                this.TypeOfRoute = RouteType.HalfValley;
                            }
                            else if (this.TypeOfRoute == RouteType.Hill)
                            {
                                this.TypeOfRoute = RouteType.HalfHill;
                            }
                        }
                    }
                    else if (targetNear > plusTargetNear)
                    {
                        double insertKeyTargetNear = targetNear - peakDisplay - checkInterpolater;
                        if (arg.Name == "StartPoint")
                        {
                            this.offset = insertKeyTargetNear / (insertKeyTargetNear + peakDisplay);
                        }
                        else
                        {
                            this.offset = peakDisplay / (insertKeyTargetNear + peakDisplay);
                        }
                        this.TypeOfRoute = RouteType.Crank;
                    }
                }
            }
            // The mark points saved before the edit are written back here.
            index = 0;
            foreach (Point markPoint in markPoints)
            {
                this.SetArticleMarkPoint(drawingSurface, markIDs[index], markPoint);
                index = index + 1;
            }
            return;
        }
        /// <summary>
        /// Moves the main line sideways by arg.Value along YVector and derives a new route from
        /// where the moved line ends up relative to the raw ends.
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            this.Backup();
            IDrawingSurface drawingSurface = base.OwnerDrawingSurface;
            PointArray markPoints = new PointArray(this.GetArticleMarkCount());
            short[] markIDs = this.GetArticleMarkIDs();
            int index = 0;
            if (0 < markIDs.Length)
            {
                do
                {
                    Point point = this.GetArticleMarkPoint(drawingSurface, markIDs[index]);
                    markPoints.Add(point);
                    index = index + 1;
                }
                while (index < markIDs.Length);
            }
            Point viewerVector = this.YVector;
            Line mainLine = this.GetMainLine(drawingSurface);
            mainLine.Move(viewerVector * arg.Value);
            bool isOnEnd = false;
            bool isOnStart = false;
            double checkInterpolater = Point.Valvavan(this.EndPoint - this.StartPoint, viewerVector);
            // If the moved line passes through the start, the start step disappears: offset
            // becomes 0 and the route Straight, HalfValley or HalfHill by the rise sign.
            // Otherwise, a start bend that does not exist yet gets an angle, copied from the end
            // angle or set to 45°.
            if (Math.Calc.IsNearZero(mainLine.Distance(this.StartPoint)))
            {
                this.offset = 0;
                isOnStart = true;
                if (Math.Calc.IsNearZero(checkInterpolater))
                {
                    this.TypeOfRoute = RouteType.Straight;
                }
                else if (checkInterpolater > 0)
                {
                    this.TypeOfRoute = RouteType.HalfValley;
                }
                else
                {
                    this.TypeOfRoute = RouteType.HalfHill;
                }
            }
            else if (!this.IsEnableBend1)
            {
                if (this.IsEnableBend2)
                {
                    this.angleS = this.EndAngle;
                }
                else
                {
                    this.angleS = 45.0;
                }
            }
            // The same test at the end, with the half type chosen by the opposite sign.
            if (Math.Calc.IsNearZero(mainLine.Distance(this.EndPoint)))
            {
                this.offset = 0;
                isOnEnd = true;
                if (Math.Calc.IsNearZero(checkInterpolater))
                {
                    this.TypeOfRoute = RouteType.Straight;
                }
                else if (checkInterpolater < 0)
                {
                    this.TypeOfRoute = RouteType.HalfValley;
                }
                else
                {
                    this.TypeOfRoute = RouteType.HalfHill;
                }
            }
            else if (!this.IsEnableBend2)
            {
                if (this.IsEnableBend1)
                {
                    this.angleE = this.StartAngle;
                }
                else
                {
                    this.angleE = 45.0;
                }
            }
            // localSY and localEY are the Valvavan of the moved line's ends relative to the raw
            // ends. They are multiplied by TransformScale and, outside paper mode, divided by
            // TransformScale × StandardScale, which amounts to dividing by StandardScale.
            if (!isOnStart && !isOnEnd)
            {
                double localSY = Point.Valvavan(mainLine.S - this.StartPoint, viewerVector);
                double localEY = Point.Valvavan(mainLine.E - this.EndPoint, viewerVector);
                double temporaryS = drawingSurface.TransformScale * localSY;
                double temporaryE = drawingSurface.TransformScale * localEY;
                if (this.StandardScale != 0)
                {
                    temporaryS = temporaryS / (drawingSurface.TransformScale * this.StandardScale);
                    temporaryE = temporaryE / (drawingSurface.TransformScale * this.StandardScale);
                }
                // Both values 0 or more make a Hill and both negative make a Valley, with the peak
                // taken at the end that the rise sign selects. Mixed signs make a Crank whose
                // fraction is |localSY| / |rise|, so 50 of 200 gives 0.25.
                if (localSY >= 0 && localEY >= 0)
                {
                    if (checkInterpolater >= 0)
                    {
                        this.offset = temporaryE;
                    }
                    else
                    {
                        this.offset = temporaryS;
                    }
                    this.TypeOfRoute = RouteType.Hill;
                }
                else if (localSY < 0 && localEY < 0)
                {
                    if (checkInterpolater < 0)
                    {
                        this.offset = -temporaryE;
                    }
                    else
                    {
                        this.offset = -temporaryS;
                    }
                    this.TypeOfRoute = RouteType.Valley;
                }
                else
                {
                    this.offset = System.Math.Abs(localSY) / System.Math.Abs(checkInterpolater);
                    this.TypeOfRoute = RouteType.Crank;
                }
            }
            // Article mark points are written back only for polylines.
            if (!this.IsCurve)
            {
                index = 0;
                foreach (Point markPoint in markPoints)
                {
                    this.SetArticleMarkPoint(drawingSurface, markIDs[index], markPoint);
                    index = index + 1;
                }
            }
            return;
        }
        /// <summary>
        /// Sets one lead-out angle from a handle, clamped to 15..135 degrees (10 becomes 15 and 150
        /// becomes 135). The angle is written directly, without rounding or a hidden-line mark
        /// refresh, and article mark points are saved and written back around the change.
        /// </summary>
        public virtual void ModifyAngle(ModifyAngleArg arg)
        {
            this.Backup();
            IDrawingSurface drawingSurface = base.OwnerDrawingSurface;
            PointArray markPoints = new PointArray(this.GetArticleMarkCount());
            short[] markIDs = this.GetArticleMarkIDs();
            int index = 0;
            if (0 < markIDs.Length)
            {
                do
                {
                    Point point = this.GetArticleMarkPoint(drawingSurface, markIDs[index]);
                    markPoints.Add(point);
                    index = index + 1;
                }
                while (index < markIDs.Length);
            }
            double inputAngleValue = arg.Angle;
            if (inputAngleValue < 15)
            {
                inputAngleValue = 15;
            }
            else if (inputAngleValue > 135)
            {
                inputAngleValue = 135;
            }
            if (arg.Name == "StartPoint")
            {
                this.angleS = inputAngleValue;
            }
            else if (arg.Name == "EndPoint")
            {
                this.angleE = inputAngleValue;
            }
            index = 0;
            foreach (Point markPoint in markPoints)
            {
                this.SetArticleMarkPoint(drawingSurface, markIDs[index], markPoint);
                index = index + 1;
            }
            return;
        }
    }
}
