/*
 * Aggregates flow, option and display properties of a single-line route from the member entities
 * whose IDs are in OnLineIDs, each resolved through FindEntity. Numeric getters scan the members
 * and report the largest value among route entities, while setters push one value down to the
 * members. The option getters and setters share one member filter based on list position, route
 * status and the current viewport's single-mark display. The getters also treat a bend group as
 * one member. GetPrimitivesSingleLineFlexible converts BezierArea polylines into drawing
 * primitives, either a straight line for short runs or a chain of alternating cubic humps.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Entities.Facility
{
    public partial class SingleLine : FacilityEntity,IRoute
    {
        public String BaseFloorName2
        {
            // Scans OnLineIDs from the end, so the result comes from the last route member that
            // has both chained items 1 and 2; returns null when no member qualifies.
            get
            {
                FacilityEntity e;
                for (Int32 i = OnLineIDs.Count - 1; i >= 0; i--)
                {
                    e = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    // In Debug mode, logs a message for every ID that resolves to no facility
                    // entity, or to a route that lacks either chained item.
                    if (Debug && (e == null || (e.IsRoute() && (e.get_ChainedItem(2) == null || e.get_ChainedItem(1) == null))))
                    {
                        Message.Debug("SingleLine", "OnLineIDsに不正なIDが設定されています。k(ID =" + OnLineIDs[i] + ")");
                    }
                    if (e != null && (e.IsRoute() && (e.get_ChainedItem(2) != null && e.get_ChainedItem(1) != null)))
                    {
                        String ret = null;
                        // The value is read from the member's "BaseFloorName2_Flow" parameter, not
                        // from "BaseFloorName", which the setter writes.
                        e.GetParameter("BaseFloorName2_Flow", ref ret);
                        return ret;
                    }
                }
                // GC.KeepAlive keeps this instance reachable until this point of the accessor; the
                // same call closes the other accessors.
                GC.KeepAlive(this);
                return null;
            }
            set
            {
                // The work flag is fetched before any member is changed and is then passed to the
                // container for the first list entry.
                ContainerNode.WorkFlag remakeflag = GetContainerNodeWorkFlag("BaseFloorName");

                List<FacilityEntity> list = GetOnLineRouteToRouteList();
                // After the reversal, list[0] is the entry that was last in the route-to-route
                // list, and it is the one whose container is flagged.
                list.Reverse();
                if (list != null && list.Count > 0)
                {
                    // The first entry is always updated, but the remaining entries are updated
                    // only when its container is found, so a missing container leaves the rest
                    // unchanged.
                    list[0].SetParameter("BaseFloorName", value);
                    var container = FindEntity(list[0].ContainerID) as Container;
                    if (container != null )
                    {
                        container.SetRemakeFlagContainer(list[0].ID, remakeflag);
                        for (Int32 i = 1; i < list.Count; i++)
                        {
                            list[i].SetParameter("BaseFloorName", value);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        public override Boolean EnablePropertyInsulation
        {
            get
            {
                // Insulation can be edited only when the line is not electric, is not already
                // flagged as insulated, and is neither a refrigerant pipe nor a rectangular or
                // polygon cardboard duct.
                return IsElectric() == false && InsulationFlag == false && !IsRefrigerantPipe() && !IsRectCardboardDuct() && !IsPolygonCardboardDuct();
            }
        }


        public override Boolean IsShaft
        {
            get
            {
                // The shaft state is taken from the first route only; with no route the line
                // reports false.
                var e = GetFirstRoute();
                if (e != null)
                {
                    Boolean ret = e.IsShaft;
                    GC.KeepAlive(this);
                    return ret;
                }
                GC.KeepAlive(this);
                return false;
            }
            set
            {
                // Backup runs only when the value actually changes, and it runs before any member
                // is modified.
                if (IsShaft != value)
                {
                    Backup();

                    FacilityEntity e;
                    // Every member that resolves to a facility entity gets the new value, routes
                    // and non-routes alike.
                    foreach (UInt32 id in OnLineIDs)
                    {
                        e = FindEntity(id) as FacilityEntity;
                        if (e != null)
                        {
                            e.IsShaft = value;
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }
        
        public Double FlowVolume
        {
            get
            {
                // Reports the largest flow volume among route members, for example routes with 120
                // and 80 give 120; with no route members the result is 0, and negative values
                // never win over the starting 0.
                Double ret = 0;
                for (Int32 i = 0; i < OnLineIDs.Count; i++)
                {
                    var e = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (e != null && e.IsRoute())
                    {
                        ret = System.Math.Max(ret, e.FlowVolume);
                    }
                }
                GC.KeepAlive(this);
                return ret;
            }
        }

        public Double AirVolume
        {
            get
            {
                // Same maximum-over-routes rule as FlowVolume, applied to air volume.
                Double ret = 0;
                for (Int32 i = 0; i < OnLineIDs.Count; i++)
                {
                    var e = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (e != null && e.IsRoute())
                    {
                        ret = System.Math.Max(ret, e.AirVolume);
                    }
                }
                GC.KeepAlive(this);
                return ret;
            }
        }

        public Double FlowVelocity
        {
            get
            {
                // Only routes that are Pipe instances count; a line made only of ducts reports 0.
                Double ret = 0;
                for (Int32 i = 0; i < OnLineIDs.Count; i++)
                {
                    var e = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (e != null && e.IsRoute())
                    {
                        Pipe p = e as Pipe;
                        if (p != null)
                        {
                            ret = System.Math.Max(ret, p.FlowVelocity);
                        }
                    }
                }
                GC.KeepAlive(this);
                return ret;
            }
        }

        public Double AirVelocity
        {
            get
            {
                // Pipes contribute AirVelocity and ducts contribute AirCircleVelocity; the largest
                // of all these is returned.
                Double ret = 0;
                for (Int32 i = 0; i < OnLineIDs.Count; i++)
                {
                    var e = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (e != null && e.IsRoute())
                    {
                        Pipe p = e as Pipe;
                        if (p != null)
                        {
                            ret = System.Math.Max(ret, p.AirVelocity);
                        }
                        else
                        {
                            Duct d = e as Duct;
                            if (d != null)
                            {
                                ret = System.Math.Max(ret, d.AirCircleVelocity);
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return ret;
            }
        }

        public Double PressureLossUnit
        {
            get
            {
                // Both pipes and ducts contribute their own PressureLossUnit; other route types
                // are ignored.
                Double ret = 0;
                for (Int32 i = 0; i < OnLineIDs.Count; i++)
                {
                    var e = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (e != null && e.IsRoute())
                    {
                        Pipe p = e as Pipe;
                        if (p != null)
                        {
                            ret = System.Math.Max(ret, p.PressureLossUnit);
                        }
                        else
                        {
                            Duct d = e as Duct;
                            if (d != null)
                            {
                                ret = System.Math.Max(ret, d.PressureLossUnit);
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return ret;
            }
        }

        public Double PressureLossUnitHW
        {
            get
            {
                // Only pipes contribute, so a duct-only line reports 0.
                Double ret = 0;
                for (Int32 i = 0; i < OnLineIDs.Count; i++)
                {
                    var e = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (e != null && e.IsRoute())
                    {
                        Pipe p = e as Pipe;
                        if (p != null)
                        {
                            ret = System.Math.Max(ret, p.PressureLossUnitHW);
                        }
                    }
                }
                GC.KeepAlive(this);
                return ret;
            }
        }

        public Double FlowVolumeDistribution
        {
            get
            {
                // The getter reports the maximum over route members, but the setter below writes
                // to every resolved member, including non-routes.
                Double ret = 0;
                for (Int32 i = 0; i < OnLineIDs.Count; i++)
                {
                    var e = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (e != null && e.IsRoute())
                    {
                        ret = System.Math.Max(ret, e.FlowVolumeDistribution);
                    }
                }
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                for (Int32 i = 0; i < OnLineIDs.Count; i++)
                {
                    var e = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (e != null)
                    {
                        e.FlowVolumeDistribution = value;
                    }
                }
                GC.KeepAlive(this);
            }
        }

        public String NonAggregateOptionString
        {
            get
            {
                // Returns "True" or "False" when all counted members agree, an empty string when
                // they disagree, and an empty string when no member is counted.
                FacilityEntity e;
                String S = "";
                // Holds IDs already counted; a whole bend group is added at once, so other members
                // of that group are skipped later.
                List<UInt32> done = new List<UInt32>();
                Viewport everify = CurrentViewport;
                for (Int32 i = 0; i < OnLineIDs.Count; i++)
                {
                    e = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (e != null && !done.Contains(e.ID))
                    {
                        // A member is considered if it sits strictly inside the list or is a
                        // route; a non-route at either end, such as an end fitting, is skipped.
                        if ((i != 0 && i != OnLineIDs.Count - 1) || e.IsRoute())
                        {
                            // With a viewport, members that cannot be drawn as single lines there,
                            // or that show a single mark there, are skipped; without one, only the
                            // single-mark check applies.
                            if (everify != null)
                            {
                                if (!e.canSingleDepiction(everify) || e.IsShowSingleMark(everify.ID))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (e.IsShowSingleMark())
                                {
                                    continue;
                                }
                            }

                            var bendRouteEntities = e.GetBendRouteIDs();
                            if (bendRouteEntities != null) 
                            {
                                done.AddRange(bendRouteEntities);
                            }
                            else
                            {
                                done.Add(e.ID);
                            }

                            bool nonOption = (e as Entity).NonAggregateOption;

                            // The first counted member sets S; any later member with a different
                            // value ends the scan at once. For example, True, True, False returns
                            // "".
                            if (String.IsNullOrWhiteSpace(S))
                            {
                                S = nonOption.ToString();
                            }
                            else if (S != nonOption.ToString())
                            {
                                return "";
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return S;
            }
            set
            {
                // Null or empty input is ignored, so assigning the mixed-state "" back leaves
                // every member unchanged.
                if (String.IsNullOrEmpty(value))
                {
                    GC.KeepAlive(this);
                    return;
                }

                FacilityEntity e;
                Boolean setting = StringConvert.ToBoolean(value);

                Viewport everify = CurrentViewport;
                // Uses the same position, route and viewport filter as the getter but without the
                // bend-group list, so every qualifying member in a bend group is set.
                for (Int32 i = 0; i < OnLineIDs.Count; i++)
                {
                    e = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (e != null)
                    {
                        if ((i != 0 && i != OnLineIDs.Count - 1) || e.IsRoute())
                        {
                            if (everify != null)
                            {
                                if (!e.canSingleDepiction(everify) || e.IsShowSingleMark(everify.ID))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (e.IsShowSingleMark())
                                {
                                    continue;
                                }
                            }
                            (e as Entity).NonAggregateOption = setting;
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }


        public override String OptionNames
        {
            get
            {
                FacilityEntity e;
                // Joins the OptionNames of the counted members with commas, skipping empty values;
                // members are chosen by the same filter and bend-group rule as
                // NonAggregateOptionString.
                String S = "";
                List<UInt32> done = new List<UInt32>();
                Viewport everify = CurrentViewport;
                for (Int32 i = 0; i < OnLineIDs.Count; i++)
                {
                    e = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (e != null && !done.Contains(e.ID))
                    {
                        if ((i != 0 && i != OnLineIDs.Count - 1) || e.IsRoute())
                        {
                            if (everify != null)
                            {
                                if (!e.canSingleDepiction(everify) || e.IsShowSingleMark(everify.ID))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (e.IsShowSingleMark())
                                {
                                    continue;
                                }
                            }

                            var bendRouteEntities = e.GetBendRouteIDs();
                            if (bendRouteEntities != null) 
                            {
                                done.AddRange(bendRouteEntities);
                            }
                            else
                            {
                                done.Add(e.ID);
                            }

                            String option = e.OptionNames;
                            if (!String.IsNullOrEmpty(option))
                            {
                                if (!String.IsNullOrEmpty(S))
                                {
                                    S += ",";
                                }

                                S += option;
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return S;
            }
        }

        public override String Options
        {
            get
            {
                FacilityEntity e;
                // Builds the same comma-joined list as OptionNames, but from each member's Options
                // value.
                String S = "";
                List<UInt32> done = new List<UInt32>();
                Viewport everify = CurrentViewport;
                for (Int32 i = 0; i < OnLineIDs.Count; i++)
                {
                    e = FindEntity(OnLineIDs[i]) as FacilityEntity;
                    if (e != null && !done.Contains(e.ID))
                    {
                        if ((i != 0 && i != OnLineIDs.Count - 1) || e.IsRoute())
                        {
                            if (everify != null)
                            {
                                if (!e.canSingleDepiction(everify) || e.IsShowSingleMark(everify.ID))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (e.IsShowSingleMark())
                                {
                                    continue;
                                }
                            }

                            var bendRouteEntities = e.GetBendRouteIDs();
                            if (bendRouteEntities != null) 
                            {
                                done.AddRange(bendRouteEntities);
                            }
                            else
                            {
                                done.Add(e.ID);
                            }

                            String option = e.Options;
                            if (!String.IsNullOrEmpty(option))
                            {
                                if (!String.IsNullOrEmpty(S))
                                {
                                    S += ",";
                                }

                                S += option;
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return S;
            }
        }

        public override ViewportClip.CutTypes ClipCutType
        {
            get
            {
                // The line always reports the CUT_ALWAYS clip type, whatever its members are.
                return ViewportClip.CutTypes.CUT_ALWAYS;
            }
        }

        /// <summary>
        /// Each area yields one primitive keyed "bezier" plus a running counter, so keys stay
        /// unique across all areas. Areas with a negative start index, fewer than two points or
        /// equal start and end indices are skipped.
        /// </summary>
        protected Primitives.Primitives GetPrimitivesSingleLineFlexible(List<BezierArea> bezierAreas, IDrawingSurface drawingSurface, Double markLengthOrg,double markWidth)
        {
            Primitives.Bezier bezier;
            PointArray origins, actualOrigins;
            Int32 i, n, o, p, k;
            BezierArea dat;
            Int32 j;
            List<Double> dxs;
            Double dx, dt;
            Primitives.Line line;
            Int32 startPoint, endPoint, pointCount;
            Double dercalc, nx;

            Double dz, cn;

            Primitives.Primitives ps = new Primitives.Primitives();
            pointCount = 0;

            foreach (var it in bezierAreas)
            {
                dat = it;
                origins = dat.Points;
                startPoint = dat.MyPointS;
                endPoint = dat.MyPointE;

                if (startPoint < 0 || origins.Count < 2 || startPoint == endPoint)
                {
                    continue;
                }

                // dxs holds the XY length of each segment of the polyline, and dx holds their
                // total.
                dxs = new List<Double>(origins.Count);

                dx = 0;
                for (i = 0; i < origins.Count - 1; i++)
                {
                    dxs.Add(origins[i].DistanceXY(origins[i + 1]));
                    dx = dxs[i] + dx;
                }
                Double cs;
                // p is the number of wave intervals: the whole count of mark lengths that fit, at
                // least 1, rounded up to an even number. For example, dx 10 and mark 3 give n 3
                // and p 4.
                n = (Int32)(dx / markLengthOrg);
                p = (n != 0 ? n : 1);
                if (p % 2 != 0)
                {
                    p = p + 1;
                }

                // Runs shorter than two thirds of a mark length are drawn as one straight line
                // from the first point to the last point.
                if (dx < markLengthOrg / 1.5)
                {
                    line = new Primitives.Line();
                    line.Shape.S = origins[0] * drawingSurface.TransformReverseMatrix;
                    line.Shape.E = origins[origins.Count - 1] * drawingSurface.TransformReverseMatrix;
                    line.SetPenPattern(this.SinglePenPattern);

                    // In zone check mode, an area with a color overrides both the pen color and
                    // the CG color.
                    if (this.CheckModeSetting.IsZoneCheckMode() && !dat.Color.IsEmpty)
                    {
                        line.SetPenColor(dat.Color);
                        line.SetCGColor(dat.Color);
                    }

                    ps.Add("bezier" + pointCount, line);
                    pointCount+=1;
                }
                else
                {
                    // nx is the length of one wave interval. Variable o tracks the segment index,
                    // and dt tracks the length before that segment. i becomes the first interval
                    // to draw and j one past the last interval, both derived from MyPointS and
                    // MyPointE.
                    nx = dx / p;
                    i = -1;
                    j = -1;
                    o = 0;
                    dt = 0;
                    actualOrigins = new PointArray();
                    i = (startPoint != 0 ? i : 0);
                    actualOrigins.Add(origins[0]);
                    // Adds the p-1 interior points that split the polyline into equal lengths of
                    // nx. Together with the two end points, actualOrigins holds p+1 points.
                    for (k = 1; k < p; k++)
                    {
                        dercalc = k * nx;
                        if (dercalc > dxs[o] + dt)
                        {
                            // Moves o forward past every segment that ends before the target
                            // length. The first time o reaches endPoint, j records the interval
                            // after k.
                            do
                            {
                                dt = dxs[o] + dt;
                                o = o + 1;
                                if (endPoint <= o && j == -1)
                                {
                                    j = k + 1;
                                }
                            } while (o != dxs.Count && dercalc > dxs[o] + dt);
                        }

                        if (dercalc == dxs[o] + dt)
                        {
                            // While the target still lies before the start segment, i follows k,
                            // so drawing begins at the last division point before the start
                            // segment.
                            i = startPoint <= o ? i: k;
                            if (endPoint <= o && j == -1)
                            {
                                j = k + 1;
                            }
                            // A target that lands exactly on a segment end takes the original
                            // vertex; otherwise the point is placed dt-relative along the segment
                            // direction.
                            actualOrigins.Add(origins[o + 1]);
                        }
                        else
                        {
                            i = startPoint <= o ? i : k;
                            if (endPoint <= o && j == -1)
                            {
                                j = k + 1;
                            }
                            Math.Point segment = origins[o + 1] - origins[o];
                            actualOrigins.Add(origins[o] + segment.UnitVectorXY() * (dercalc - dt));
                        }
                    }
                    // With no usable end index, or when the end is the last vertex, the wave runs
                    // to the final point. For example, 3 points with lengths 6 and 4 and p 4 give
                    // j 5.
                    if (endPoint < 0 || j > p + 1 || dxs.Count == endPoint)
                    {
                        j = p + 1;
                    }

                    actualOrigins.Add(origins[origins.Count - 1]);

                    if (actualOrigins.Count == 0)
                    {
                        continue;
                    }

                    // After clamping, an empty interval range (i not below j) produces nothing for
                    // this area.
                    i = (i >= 0 ? i : 0);
                    if (j < 0)
                    {
                        j = actualOrigins.Count;
                    }

                    if (i >= j)
                    {
                        continue;
                    }

                    n = j - 1;

                    // 3等分で線をそれぞれ計算する。
                    cn = nx / 3d;
                    // The starting side of the wave depends on the parity of i, so the humps keep
                    // the same phase along the whole line, whichever interval drawing starts from.
                    if (i % 2 != 0)
                    {
                        cs = -1d;
                    }
                    else
                    {
                        cs = 1d;
                    }

                    dz = cs;
                    bezier = new Primitives.Bezier();
                    bezier.Points.Add(actualOrigins[i] * drawingSurface.TransformReverseMatrix);
                    Math.Point abc;
                    Math.Point mipoint;
                    // Each interval adds one cubic: control points at one third and two thirds of
                    // the chord, both shifted sideways by markWidth. The side flips with dz on the
                    // next interval, which makes the humps alternate. Following the earlier trace,
                    // i 0 and n 4 give 1+3*4 = 13 points.
                    for (p = i; p < n; p++)
                    {
                        mipoint = actualOrigins[p];
                        ValleLia.Math.Point vec = actualOrigins[p + 1] - mipoint;
                        abc = vec.UnitVectorXY() * cn;
                        var point = actualOrigins[p] + abc;
                        var dx1 = abc.UnitVectorXY();
                        dx1.RotateZ(-90);
                        
                        bezier.Points.Add((point +  dx1 * markWidth * dz) * drawingSurface.TransformReverseMatrix);
                        abc = abc * 2d;
                        point = actualOrigins[p] + abc;
                        bezier.Points.Add((point + dx1 * markWidth * dz) * drawingSurface.TransformReverseMatrix);
                        bezier.Points.Add(actualOrigins[p + 1] * drawingSurface.TransformReverseMatrix);
                        dz = dz * -1d;
                    }

                    // endPoint is clamped to the last vertex so origins[endPoint] below stays in
                    // range.
                    if (endPoint < 0 || endPoint >= origins.Count)
                    {
                        endPoint = origins.Count - 1;
                    }

                    // prgS is computed from the first wave chord and the true start vertex; prgE
                    // is computed in the same way from the last chord and the true end vertex.
                    var flatS = origins[startPoint];
                    var flatE = actualOrigins[i + 1];
                    var prgS = ValleLia.Math.Line.GetProjectInterpolaterXY(actualOrigins[i], flatE, flatS);

                    var flatS2 = origins[endPoint];
                    var flatE2 = actualOrigins[n];
                    var prgE = ValleLia.Math.Line.GetProjectInterpolaterXY(actualOrigins[n - 1], flatE2, flatS2);

                    // 始点部分の侵食部分をよける。
                    ValleLia.Math.Bezier ft = new ValleLia.Math.Bezier();
                    // When prgS lies in 0..1 and is not near zero, the first cubic is trimmed at
                    // that value, and its four points are written back in place.
                    if (prgS >= 0 && prgS <= 1 && !Math.Calc.IsNearZero(prgS) && bezier.GetBezier(0, ref ft))
                    {
                        ft = ft.Trim(prgS, true);
                        bezier.Points[0] = ft.S;
                        bezier.Points[1] = ft.C1;
                        bezier.Points[2] = ft.C2;
                        bezier.Points[3] = ft.E;
                    }
                    // lastCubic is the index of the last cubic, and its first point lies at lastCubic * 3. For
                    // example, 13 points hold 4 cubics, so lastCubic is 3 and the points used are 9 to
                    // 12.
                    var lastCubic = bezier.Points.Count / 3 - 1;
                    // The last cubic is trimmed with prgE in the same way, and its four points are
                    // replaced starting at lastCubic * 3.
                    if (prgE >= 0 && prgE <= 1 && !Math.Calc.IsNearValue(prgS, 1) && bezier.GetBezier(lastCubic, ref ft))
                    {
                        ft = ft.Trim(prgE, false);

                        var pos = lastCubic * 3;
                        bezier.Points[pos] = ft.S;
                        bezier.Points[pos + 1] = ft.C1;
                        bezier.Points[pos + 2] = ft.C2;
                        bezier.Points[pos + 3] = ft.E;
                    }

                    // A hidden area gets no paint and is excluded from the hidden-line and mesh
                    // handling by these flags.
                    if (dat.Hide)
                    {
                        bezier.Paint = 0;
                        bezier.NoneShowPart = false;
                        bezier.NoneHidePart = true;
                        bezier.HideShowPart = true;
                        bezier.HL_NoneHiddenLine = true;
                        bezier.HL_NoneHideMesh = true;
                        bezier.HL_NoneGapHideMesh = true;
                        bezier.HL_NoneCrossLineMesh = true;
                        bezier.HL_NoneHideMeshInEntity = true;
                        bezier.HL_NoneCrossLineMeshInEntity = true;
                        bezier.HL_NotHiddenInEntity = true;
                        bezier.AlwaysPaint = false;
                    }

                    // Applies the same zone check coloring as the straight-line case.
                    if (this.CheckModeSetting.IsZoneCheckMode() && !dat.Color.IsEmpty)
                    {
                        bezier.SetPenColor(dat.Color);
                        bezier.SetCGColor(dat.Color);
                    }

                    ps.Add("bezier" + pointCount, bezier);
                    pointCount+=1;
                }
            }
            GC.KeepAlive(this);
            return ps;
        }
    }
}
