/*
 * Connects a duct or pipe route to a machine, a sprinkler or a design symbol. Each method resolves
 * which route segment and which ports take part, and returns false for any case it cannot handle.
 * On success it builds a branch polyline and hands it to the container's CreateContainer, passing
 * the route ID and port numbers by ref. The machine case may instead defer to ConnectFent when the
 * port lies beyond the route's ends. Failures at the creation stage call CancelUpdateEntities
 * before returning false, and stand-off and flat-run lengths come from application settings with
 * fallback defaults.
 */
namespace ValleLia.Commands.Facility
{
    using System;
    using System.Collections.Generic;
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Entities;
    using ValleLia.Entities.Facility;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Math;
    using ValleLia.Tools;

    /// <summary>
    /// 機械・ルート間接続コマンド。
    /// </summary>
    public partial class Connect : FacilityCommand
    {
        /// <summary>
        /// ルートと機械を引込配管する。
        /// </summary>
        /// <param name="routeEntity">ダクト情報・配管情報など。</param>
        /// <param name="machine">機械情報。</param>
        /// <returns>( true :継続, false :中断 )</returns>
        private bool ConnectRouteAndMachine(FacilityEntity routeEntity, FacilityEntity machine)
        {
            // routeEntityTmp tracks the route segment actually used. For a SingleLine it is
            // replaced by the segment behind it; otherwise it stays the entity passed in.
            FacilityEntity routeEntityTmp = routeEntity;

            Line routeLine = new Line();
            // A SingleLine's start and end points give the overall line the port is tested
            // against. The segment under a given point is looked up later through
            // GetOnLinePointRouteEntity.
            SingleLine singleLine = routeEntity as SingleLine;
            if (singleLine != null)
            {
                routeLine.S = singleLine.StartPoint;
                routeLine.E = singleLine.EndPoint;
                routeEntityTmp = singleLine.GetRouteEntity() as FacilityEntity;
                if (routeEntityTmp == null)
                {
                    return false;
                }
            }
            else if (routeEntity.get_ChainedItem(1) != null && routeEntityTmp.get_ChainedItem(2) != null)
            {
                // Any other entity needs both end ports 1 and 2 to define its line; without them
                // control reaches the else below and the method stops.
                routeLine.S = routeEntityTmp.get_ChainedItem(1).Point;
                routeLine.E = routeEntityTmp.get_ChainedItem(2).Point;
            }
            else
            {
                return false;
            }

            // orgRouteCon receives the route-side port number through GetContainer and is passed
            // on to CreateContainer.
            short orgRouteCon = 0;

            // 機械の接続口取得
            short machineChainNo = this.GetConnectNo(routeEntityTmp, machine);
            // Zero means GetConnectNo found no usable machine port. Values below zero are not
            // refused here; they take the unnumbered-port branches further down.
            if (machineChainNo == 0)
            {
                Message.Stock.Error("接続可能な接続口を見つけることができませんでした");
                return false;
            }
            else
            {
                Point point;
                // The port centre is the point the branch must reach, and everything below
                // measures it against the route.
                Point machineConnectPoint = this.GetCenterPoint(machine, machineChainNo);

                // t is the port's position along the route line, 0 at S and 1 at E. For S=(0,0,0),
                // E=(1000,0,0) and a port at (400,300,0), t is 0.4, so a side branch is drawn. A t
                // of exactly 0, exactly 1 or outside that range skips this block and goes to the
                // end-connection path.
                double t = Line.GetProjectInterpolater(routeLine.S, routeLine.E, machineConnectPoint);
                if (t > 0.0 && t < 1.0)
                {
                    if (singleLine != null)
                    {
                        // ルートを得る
                        point = Line.Project(routeLine.S, routeLine.E, machineConnectPoint);
                        // For a SingleLine, the segment under the port's foot point is used, so
                        // the branch comes off the piece the port faces. That segment must itself
                        // be a route.
                        routeEntityTmp = singleLine.GetOnLinePointRouteEntity(point);
                        if (routeEntityTmp == null || !routeEntityTmp.IsRoute())
                        {
                            return false;
                        }
                    }

                    if (routeEntityTmp != null)
                    {
                        // The test line is narrowed to the chosen segment's own end ports before
                        // the overlap test.
                        routeLine.S = routeEntityTmp.get_ChainedItem(1).Point;
                        routeLine.E = routeEntityTmp.get_ChainedItem(2).Point;

                        // ルート内に機械が重なっている
                        if (routeLine.IsOnLine(machineConnectPoint))
                        {
                            return false;
                        }

                        bool valid = false;
                        // An external-reference substitute machine is accepted only when valid
                        // comes back true; other machines are refused on electric routes. valid is
                        // also passed to GetRoutePoints later.
                        if (IsExternalReferenceSubstituteEntity(machine, ref valid))
                        {
                            if (valid == false)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (routeEntityTmp.IsElectric())
                            {
                                return false;
                            }
                        }

                        // GetContainer may replace routeEntityTmp, machine and the port numbers
                        // through its ref parameters. The saved ID lets the next check continue
                        // only when the same segment is still the target; otherwise the method
                        // returns false.
                        uint tmpRouteID = routeEntityTmp.ID;
                        orgRouteCon = 0;
                        Container container = this.GetContainer(ref routeEntityTmp, ref machine, ref orgRouteCon, ref machineChainNo);
                        if (container != null && tmpRouteID == routeEntityTmp.ID)
                        {
                            string strTagName = "StaticSettings.Facility.SpacingLength";
                            // The stand-off length is 50 when the setting is missing. It places
                            // machineVP that far out along the port's direction; for example, a
                            // port at (0,0,0) facing (0,-1,0) gives machineVP (0,-50,0).
                            double length = ValleLia.Application.Settings.GetDouble(strTagName, 50.0);
                            Point vector = machine.get_ChainedItem(machineChainNo).Vector * length;
                            Point machineVP = machineConnectPoint + vector;
                            // A positive port number projects the stand-off point onto the route.
                            // Otherwise the port centre is projected onto the route segment, so the
                            // branch starts opposite the port centre.
                            double ip = (machineChainNo > 0) ? Line.GetProjectInterpolater(routeEntityTmp.get_ChainedItem(1).Point, routeEntityTmp.get_ChainedItem(2).Point, machineVP) : Line.GetProjectInterpolater(routeEntityTmp.get_ChainedItem(1).Point, routeEntityTmp.get_ChainedItem(2).Point, machineConnectPoint);
                            // routeIP, the branch's start on the segment, is found by linear
                            // interpolation between the segment's end ports with parameter ip.
                            Point routeIP = Line.Lerp(routeEntityTmp.get_ChainedItem(1).Point, routeEntityTmp.get_ChainedItem(2).Point, ip);
                            Point vecXY = routeEntityTmp.get_ChainedItem(2).Point - routeEntityTmp.get_ChainedItem(1).Point;

                            Point outVec;
                            // When the port sits over the route in plan view, the branch leaves
                            // vertically. outVec is then the Z axis, flipped so it points from
                            // routeIP toward machineVP. A route with zero plan length skips this
                            // and goes to the sideways case.
                            if (routeLine.IsOnLineXY(machineConnectPoint) && !routeLine.IsZeroLengthXY())
                            {
                                outVec = Point.ZVector;
                                Point wk = machineVP - routeIP;
                                if (outVec.ComponentsOfVector(wk) < 0)
                                {
                                    outVec.op_MultiplicationAssignment(-1.0);
                                }
                            }
                            else
                            {
                                // Otherwise the route direction, turned 90 degrees about Z, gives
                                // a horizontal normal that is flipped toward machineVP. For a
                                // route along X, (1000,0,0) becomes (0,1000,0), and a machine at
                                // negative Y flips it to (0,-1,0) after normalising.
                                vecXY.RotateZ(90.0);
                                Point direction = machineVP - routeIP;
                                if (vecXY.ComponentsOfVector(direction) < 0)
                                {
                                    vecXY.op_MultiplicationAssignment(-1.0);
                                }

                                // Zeroing Z keeps outVec horizontal. The IsEmpty check below
                                // covers the case where no horizontal direction results.
                                vecXY.Z = 0.0;
                                outVec = vecXY.UnitVector();
                            }

                            // With no numbered port the connection direction defaults to facing
                            // the route. A boxed diffuser or a chamber then recomputes its own
                            // connect point from that direction, and flexMode records this.
                            Point conVec = -outVec;
                            bool flexMode = false;
                            if (machineChainNo > 0)
                            {
                                conVec = machine.get_ChainedItem(machineChainNo).Vector;
                            }
                            else
                            {
                                Diffuser diffuser = machine as Diffuser;
                                if (diffuser != null && diffuser.IsEnabledHaveBox())
                                {
                                    Point conPoint = new Point();
                                    // GetConnectPoint picks the box's connect point for the given
                                    // direction, replacing the port centre used as the branch's
                                    // end point.
                                    machineConnectPoint = diffuser.GetConnectPoint(conVec, ref conPoint);
                                    flexMode = true;
                                }
                                else
                                {
                                    Chamber machineChamber = machine as Chamber;
                                    if (machineChamber != null)
                                    {
                                        Point p = new Point();
                                        machineConnectPoint = machineChamber.GetConnectPoint(conVec, ref p);
                                        flexMode = true;
                                    }
                                }
                            }

                            // An empty outVec first falls back to the reverse of the connection
                            // direction, unless that direction is vertical. In that case the
                            // larger plan component of machineVP - routeIP decides. A difference
                            // of (30,-80,0) makes Y win, so outVec becomes -Y; equal components
                            // choose Y.
                            if (outVec.IsEmpty())
                            {
                                Point zv = Point.ZVector;
                                if (!conVec.IsParallel(zv))
                                {
                                    outVec = -conVec;
                                }
                                else
                                {
                                    Point xv = Point.XVector;
                                    Point ptDir = machineVP - routeIP;
                                    double xvx = ptDir.ComponentsOfVector(xv);
                                    Point yv = Point.YVector;
                                    Point ptDirY = machineVP - routeIP;
                                    double yvy = ptDirY.ComponentsOfVector(yv);

                                    if (Math.Abs(xvx) > Math.Abs(yvy))
                                    {
                                        if (xvx < 0.0)
                                        {
                                            outVec = -Point.XVector;
                                        }
                                        else
                                        {
                                            outVec = Point.XVector;
                                        }
                                    }
                                    else if (yvy < 0.0)
                                    {
                                        outVec = -Point.YVector;
                                    }
                                    else
                                    {
                                        outVec = Point.YVector;
                                    }
                                }
                            }

                            bool merge = false;
                            // GetRoutePoints builds the branch polyline. It starts at routeIP
                            // leaving along outVec and ends at machineConnectPoint arriving along
                            // conVec, with zero lengths passed for both ends.
                            PointArray array = this.GetRoutePoints(routeIP, outVec, 0.0, machineConnectPoint, conVec, 0.0, flexMode, valid, ref merge);
                            // At least two points are needed for a run. A null or shorter result
                            // cancels pending updates and returns false further down.
                            if (array != null && 2 <= array.Count)
                            {
                                // The size comes from the route and machine pair; rectangular
                                // ducts set both saddle flags of the argument.
                                Size routeSize = this.GetSize(routeEntityTmp, machine);

                                CreateContainerArg arg = GetCreateContainerArg(routeSize);

                                if (routeEntityTmp.IsRectDuct())
                                {
                                    arg.UseSaddle = true;
                                    arg.TopUseSaddle = true;
                                }

                                var updatedEnts = new List<uint>();
                                container.CommandName = "Cmd.Facility.Connect";

                                uint id = routeEntityTmp.ID;
                                // CreateContainer takes the route ID and route-side port by ref,
                                // together with the machine ID and its port. A false result
                                // cancels pending updates and reports that the port offset is too
                                // small.
                                if (container.CreateContainer(arg, array, ref id, ref orgRouteCon, machine.ID, machineChainNo, updatedEnts) == false)
                                {
                                    this.CancelUpdateEntities();
                                    Message.Stock.Error("接続口のズレ幅が狭いため、結合できませんでした");
                                    return false;
                                }

                                // External-reference substitute machines get an extra connection
                                // correction once the run exists.
                                if (this.IsExternalReferenceSubstituteEntity(machine))
                                {
                                    container.ConnectionCorrectionForExternalReferences(machine.ID);
                                }

                                return true;
                            }

                            this.CancelUpdateEntities();
                            return false;
                        }

                        return false;
                    }

                    return true;
                }

                // Ports at or beyond the route ends connect to an end instead. For a SingleLine,
                // the segment nearest the port is chosen; it must be a route with at least one end
                // port marked ConnectEnd.
                if (singleLine != null)
                {
                    routeEntityTmp = singleLine.GetNearBasePointRouteEntity(machineConnectPoint);
                    if (routeEntityTmp == null ||
                        !routeEntityTmp.IsRoute() ||
                        (routeEntityTmp.get_ChainedItem(1) == null || !routeEntityTmp.get_ChainedItem(1).ConnectEnd) &&
                        (routeEntityTmp.get_ChainedItem(2) == null || !routeEntityTmp.get_ChainedItem(2).ConnectEnd))
                    {
                        return false;
                    }
                }

                // Entities that are not a SingleLine reach ConnectFent directly with the entity
                // given, without the free-end check.
                return this.ConnectFent(routeEntityTmp, machine, false);
            }
        }

        /// <summary>
        /// ルートとスプリンクラ ーを引込配管する。
        /// </summary>
        /// <param name="sprinklerEntity">スプリンクラ ー情報。</param>
        /// <param name="facilityEntity">ダクト情報・配管情報など。</param>
        /// <returns>( true :継続, false :中断 )</returns>
        private bool ConnectSprinkler(FacilityEntity sprinklerEntity, FacilityEntity facilityEntity)
        {
            // chainNo1 is the machine-side port and orgRoute the route-side port.
            // GetSprinklerChainNo sets orgRoute and routeEntity, and GetContainer may then change
            // both along with machine and chainNo1.
            short chainNo1 = 1;
            short orgRoute = 0;
            FacilityEntity routeEntity = facilityEntity;
            FacilityEntity machine = sprinklerEntity;

            short orgRouteCon = 0;
            // The sprinkler's port 1 is matched against facilityEntity. orgRouteCon keeps a port
            // number of facilityEntity itself, which is read later when routeEntity is a route but
            // facilityEntity is not.
            if (!this.GetSprinklerChainNo(sprinklerEntity.get_ChainedItem(1), ref routeEntity, ref orgRoute, ref orgRouteCon))
            {
                Message.Stock.Error("接続可能な接続口を見つけることができませんでした");
                return false;
            }
            else
            {
                Container container = this.GetContainer(ref routeEntity, ref machine, ref orgRoute, ref chainNo1);
                if (container == null)
                {
                    return false;
                }

                // If GetContainer hands back a non-sprinkler as machine, the two entities are
                // swapped, but only when routeEntity has no node in the container. The old machine
                // port then becomes orgRoute and the new machine side uses port 1. If routeEntity
                // already has a node, the connection is refused.
                if (!machine.IsPipe_Sprinkler())
                {
                    if (container.GetNode(routeEntity.ID) == null)
                    {
                        FacilityEntity tmp = machine;
                        machine = routeEntity;
                        routeEntity = tmp;
                        orgRoute = chainNo1;
                        chainNo1 = 1;
                    }
                    else
                    {
                        return false;
                    }
                }

                // Without a sized port on the machine side, no run can be sized, so the method
                // returns false at the end.
                if (machine.get_ChainedItem(chainNo1) != null &&
                    machine.get_ChainedItem(chainNo1).Size != null)
                {
                    // The run takes a copy of the machine port's size, parts are created for it,
                    // and error checking is switched off for this build.
                    var arg = GetCreateContainerArg(machine.get_ChainedItem(chainNo1).Size.Clone());
                    arg.CreatePartsFlag = true;
                    arg.Error = ErrorChakeMode.None;

                    ChainedItem routeChainItem = routeEntity.GetChainedItem(orgRoute);
                    // For an entity that is neither a machine nor a route, the route port's Point
                    // is set to its centre. When routeEntity is a route but facilityEntity is not,
                    // the centre of facilityEntity's port orgRouteCon is used instead.
                    if (!routeEntity.IsMachine() && !routeEntity.IsRoute())
                    {
                        Point routeCenterPoint = routeChainItem.CenterPoint;
                        routeChainItem.Point = routeCenterPoint;
                    }
                    else if (routeEntity.IsRoute() && !facilityEntity.IsRoute())
                    {
                        ChainedItem chainedItem = facilityEntity.GetChainedItem(orgRouteCon);
                        if (chainedItem != null)
                        {
                            Point centerPoint = chainedItem.CenterPoint;
                            routeChainItem.Point = centerPoint;
                        }
                    }

                    bool headHeightError = false;
                    // headHeightError is read only when fewer than two points come back, to choose
                    // the message explaining the refusal.
                    PointArray array = this.GetSprinklerRoutePoints(machine.GetChainedItem(chainNo1), routeChainItem, facilityEntity.IsRoute(), ref headHeightError);
                    if (array != null && 2 <= array.Count)
                    {
                        FacilityCommonAttribute attribute = container.CommonAttribute;
                        // The flexible parts subset and size are resolved in the route's parts
                        // language. A missing part or subset cancels pending updates and stops.
                        if (!this.SetSprinklerFlexPartsSubsetAndSize(routeEntity.PartsID.GetPartsLanguage(), attribute, arg, facilityEntity.IsRoute()))
                        {
                            this.CancelUpdateEntities();
                            Message.Error("部材または材料サブセットがないため、結合できません");
                            return false;
                        }

                        container.CommandName = "Cmd.Facility.Connect";
                        var updatedEnts = new List<uint>();
                        uint id = routeEntity.ID;
                        if (container.CreateContainer(arg, array, ref id, ref orgRoute, machine.ID, chainNo1, updatedEnts) == false)
                        {
                            this.CancelUpdateEntities();
                            Message.Stock.Error("接続口のズレ幅が狭いため、結合できませんでした");
                            return false;
                        }

                        return true;
                    }

                    this.CancelUpdateEntities();
                    // The head-height message is flushed at once, unlike the other stocked
                    // messages in these methods.
                    if (headHeightError)
                    {
                        Message.Stock.Error("現在のヘッド高さでは結合できません");
                        Message.Stock.Flush();
                    }

                    return false;
                }

                return false;
            }
        }

        /// <summary>
        /// ルートと設計シンボルを引込配管する。
        /// </summary>
        /// <param name="routeEntity">ダクト情報・配管情報など。</param>
        /// <param name="designSymbol">設計シンボル情報。</param>
        /// <returns>( true :継続, false :中断 )</returns>
        private bool ConnectRouteAndDesignSymbol(FacilityEntity routeEntity, FacilityEntity designSymbol)
        {
            // connectNo records which route ends are free: 1 for end 1, 2 for end 2 and 3 for
            // both. 0 means neither end can take a branch.
            short connectNo = 0;
            if (routeEntity.get_ChainedItem(1) != null && routeEntity.get_ChainedItem(2) != null)
            {
                if (routeEntity.get_ChainedItem(1).ConnectEnd)
                {
                    connectNo = (short)(connectNo + 1);
                }

                if (routeEntity.get_ChainedItem(2).ConnectEnd)
                {
                    connectNo = (short)(connectNo + 2);
                }

                if (connectNo == 0)
                {
                    return false;
                }

                Line line = new Line(routeEntity.get_ChainedItem(1).Point, routeEntity.get_ChainedItem(2).Point);
                // Port points are gathered for this route in the current viewport; with none there
                // is nothing to connect.
                PointArray designSymbolPortPoints = designSymbol.GetDesignSymbolPortPoints(routeEntity, base.CurrentViewport);

                // 差し込み口が存在しない
                if (designSymbolPortPoints == null || designSymbolPortPoints.Count == 0)
                {
                    return false;
                }
                else
                {
                    var box = designSymbol.GetBoundingBox(base.CurrentViewport);
                    Point normal = base.CurrentViewport.Normal;
                    var rect = box.GetRectangle(normal);

                    // A symbol whose bounding rectangle has no width or height in the view plane
                    // is refused, since its rectangle is used for the port directions below.
                    if (Calc.IsNearZero(rect.Width) || Calc.IsNearZero(rect.Height))
                    {
                        return false;
                    }

                    Point pointA = default(Point);
                    Point pointB = default(Point);
                    double scoreA = 0.0;
                    double scoreB = 0.0;
                    bool conA = false;
                    int i;
                    // The route line is converted to view coordinates so that ports can be tested
                    // against it as drawn.
                    Matrix transformMatrix = base.CurrentViewport.TransformMatrix;
                    Point pt = line.E * transformMatrix;
                    transformMatrix = base.CurrentViewport.TransformMatrix;
                    Line line2 = new Line(line.S * transformMatrix, pt);
                    // The first pass lets a port lying on the route in view decide the end
                    // directly. The end nearer the port gets score 1 and the other -1; for
                    // example, a port at view parameter 0.3 favours end 1. A second such port
                    // makes the choice ambiguous, and the method returns false.
                    for (i = 0; i < designSymbolPortPoints.Count; i++)
                    {
                        transformMatrix = base.CurrentViewport.TransformMatrix;
                        Point p = designSymbolPortPoints[i] * transformMatrix;
                        if (line2.IsOnLineXY(p))
                        {
                            if (conA)
                            {
                                return false;
                            }

                            pointA = designSymbolPortPoints[i];
                            pointB = designSymbolPortPoints[i];
                            scoreA = 1.0;
                            scoreB = 1.0;
                            if (line2.GetProjectInterpolaterXY(p) < 0.5)
                            {
                                scoreB = -1.0;
                            }
                            else
                            {
                                scoreA = -1.0;
                            }

                            conA = true;
                        }
                    }

                    // The second pass runs only when no port lies on the route. pointA is the port
                    // whose rectangle vector has the largest component from end 1 toward end 2,
                    // and pointB the one with the largest component the other way.
                    if (conA == false)
                    {
                        bool conB = false;
                        bool conK = false;
                        for (i = 0; i < designSymbolPortPoints.Count; i++)
                        {
                            Point portVector = rect.GetVector(designSymbolPortPoints[i]);
                            Point other = line.Vector;
                            double forward = portVector.ComponentsOfVector(other);
                            bool updateA = true;
                            // An earlier best is replaced only by a larger forward component, or
                            // by an equal one whose port is closer to the route line. The first
                            // port always sets it.
                            if (conB)
                            {
                                if (!(scoreA <= forward))
                                {
                                    updateA = false;
                                }
                                else if (scoreA == forward)
                                {
                                    Point newPort = designSymbolPortPoints[i];
                                    Point newProjected = line.Project(newPort);
                                    double newDistance = newProjected.Distance(newPort);
                                    Point oldProjected = line.Project(pointA);
                                    double oldDistance = oldProjected.Distance(pointA);
                                    if (!(oldDistance > newDistance))
                                    {
                                        updateA = false;
                                    }
                                }
                            }

                            if (updateA)
                            {
                                conB = true;
                                scoreA = forward;
                                pointA = designSymbolPortPoints[i];
                            }

                            Point ajj = -line.Vector;
                            double backward = portVector.ComponentsOfVector(ajj);
                            // The backward search mirrors the forward one, using continue to keep
                            // the current pointB.
                            if (conK)
                            {
                                if (!(scoreB <= backward))
                                {
                                    continue;
                                }

                                if (scoreB == backward)
                                {
                                    Point newPort = designSymbolPortPoints[i];
                                    Point newProjected = line.Project(newPort);
                                    double newDistance = newProjected.Distance(newPort);
                                    Point oldProjected = line.Project(pointB);
                                    double oldDistance = oldProjected.Distance(pointB);
                                    if (!(oldDistance > newDistance))
                                    {
                                        continue;
                                    }
                                }
                            }

                            conK = true;
                            scoreB = backward;
                            pointB = designSymbolPortPoints[i];
                        }

                        // Both values are measured in route lengths. A negative value means pointA
                        // projects before end 1, and a negative endValue means pointB projects
                        // beyond end 2.
                        double value = line.GetProjectInterpolater(pointA);
                        double endValue = 1.0 - line.GetProjectInterpolater(pointB);
                        // For a sprinkler, exactly one end is marked -1. When both ports or
                        // neither project outside, the end whose port is nearer in route lengths
                        // stays; otherwise the end whose port lies outside stays. Example: value
                        // -0.2 and endValue 0.1 keep end 1.
                        if (designSymbol.IsPipe_Sprinkler())
                        {
                            int startOutside = (value >= 0.0) ? 0 : 1;
                            int endOutside = (endValue < 0.0) ? 1 : 0;
                            if (startOutside == endOutside)
                            {
                                if (Math.Abs(value) < Math.Abs(endValue))
                                {
                                    scoreB = -1.0;
                                }
                                else
                                {
                                    scoreA = -1.0;
                                }
                            }
                            else if (value >= 0.0)
                            {
                                scoreA = -1.0;
                            }
                            else
                            {
                                scoreB = -1.0;
                            }
                        }
                        else
                        {
                            // For other symbols, any end whose port projects onto or inside the
                            // route from that end is marked -1, and both ends can be.
                            if (value >= 0.0)
                            {
                                scoreA = -1.0;
                            }

                            if (endValue >= 0.0)
                            {
                                scoreB = -1.0;
                            }
                        }
                    }

                    if (routeEntity != null)
                    {
                        Point point;
                        // A single free end is used as is; with both ends free, the higher score
                        // wins and ties go to end 2.
                        if (connectNo == 1)
                        {
                            point = pointA;
                        }
                        else if (connectNo == 2)
                        {
                            point = pointB;
                        }
                        else if (scoreA > scoreB)
                        {
                            connectNo = 1;
                            point = pointA;
                        }
                        else
                        {
                            connectNo = 2;
                            point = pointB;
                        }

                        // Only a non-sprinkler is refused when the chosen end is marked negative;
                        // a sprinkler may still connect.
                        if (designSymbol.IsPipe_Sprinkler() == false
                            && ((connectNo == 1 && scoreA < 0.0) || (connectNo == 2 && scoreB < 0.0)))
                        {
                            return false;
                        }

                        Container container = routeEntity.GetContainer();
                        if (container == null)
                        {
                            return false;
                        }

                        ContainerNode node = container.GetNode(routeEntity.ID);
                        if (node == null)
                        {
                            return false;
                        }

                        // A fresh common attribute takes the layer and purpose from the route and
                        // the parts subset from its node, then is filled from the route and marked
                        // Single.
                        container.CommonAttribute = new FacilityCommonAttribute();
                        uint layerid = routeEntity.LayerID;
                        container.CommonAttribute.LayerID = layerid;
                        layerid = routeEntity.PurposeID;
                        container.CommonAttribute.PurposeID = layerid;
                        layerid = node.PartsSubSetID;
                        container.CommonAttribute.PartsSubSetID = layerid;
                        this.SetEntityDataToCommonAttribute(container.CommonAttribute, routeEntity, 0u);
                        container.CommonAttribute.Single = true;
                        // The run keeps a copy of the route's size, and ducts set both saddle
                        // flags.
                        Size size = routeEntity.Size.Clone();

                        CreateContainerArg containerArg = GetCreateContainerArg(size);
                        if (routeEntity.IsDuct())
                        {
                            containerArg.UseSaddle = true;
                            containerArg.TopUseSaddle = true;
                        }

                        var updatedEntities = new List<uint>();

                        container.CommandName = "Cmd.Facility.Connect";

                        ChainedItem chainedItem = routeEntity.get_ChainedItem(connectNo);
                        // Only an end marked ConnectEnd can be extended; otherwise the method
                        // returns false.
                        if (chainedItem != null && chainedItem.ConnectEnd)
                        {
                            uint routeId = routeEntity.ID;
                            PointArray pointArray = new PointArray();
                            // The port point and projectedPoint are compared in view coordinates
                            // with the same view Z, so depth differences do not count.
                            Point viewPoint = point;
                            Point projectedPoint = chainedItem.Project(point);
                            Point viewProjectedPoint = projectedPoint;
                            transformMatrix = base.CurrentViewport.TransformMatrix;
                            viewProjectedPoint.op_MultiplicationAssignment(transformMatrix);
                            transformMatrix = base.CurrentViewport.TransformMatrix;
                            viewPoint.op_MultiplicationAssignment(transformMatrix);
                            viewPoint.Z = viewProjectedPoint.Z;
                            bool sameHeightFlag = false;
                            // When the port lines up with the end in the view, the run goes from
                            // the end to projectedPoint. If they also coincide in model space,
                            // sameHeightFlag is set, which later skips the sprinkler
                            // flexible-parts setup.
                            if (viewProjectedPoint.IsNear(viewPoint))
                            {
                                pointArray.Add(chainedItem.Point);
                                pointArray.Add(projectedPoint);
                                if (chainedItem.Point.IsNear(projectedPoint))
                                {
                                    sameHeightFlag = true;
                                }
                                else
                                {
                                    Point toProjected = projectedPoint - chainedItem.Point;
                                    double product = chainedItem.Vector.ComponentsOfVector(toProjected);
                                    // A projection behind the end is built twice. The first build
                                    // is a run from the end to one vector before projectedPoint,
                                    // with no target entity. Then the saved attribute is restored,
                                    // and the list becomes [projectedPoint - vector,
                                    // projectedPoint] for the final build. routeId and connectNo
                                    // carry over between the two calls by ref.
                                    if (product < 0.0)
                                    {
                                        Point item = pointArray[1] - chainedItem.Vector;
                                        pointArray[1] = item;
                                        FacilityCommonAttribute attribute = container.CommonAttribute.Clone();
                                        if (container.CreateContainer(containerArg, pointArray, ref routeId, ref connectNo, 0, 0, updatedEntities) == false)
                                        {
                                            this.CancelUpdateEntities();
                                            return false;
                                        }

                                        container.CommonAttribute = attribute;
                                        updatedEntities = new List<uint>();
                                        container.CommandName = "Cmd.Facility.Connect";

                                        pointArray.RemoveAt(0);
                                        pointArray.Add(projectedPoint);
                                        sameHeightFlag = true;
                                    }
                                }
                            }
                            else if (designSymbol.IsPipe_Sprinkler())
                            {
                                // For a sprinkler off the end's axis, the run goes flatLength (300
                                // by default) straight out of the end. It then crosses the view
                                // plane toward the symbol's base point, stopping short by the
                                // port's distance from that base. A flat point 1000 from the base
                                // with a port 50 from the base gives a last leg of 950.
                                Point basePoint = designSymbol.BasePoint;
                                Point offset = point - basePoint;
                                double portOffset = offset.Length();
                                point = designSymbol.BasePoint;
                                string strTagName = "StaticSettings.Facility.ConnectSprinklerFlatLength";
                                double flatLength = ValleLia.Application.Settings.GetDouble(strTagName, 300.0);
                                Point flatPoint = chainedItem.Vector * flatLength;
                                flatPoint.op_AdditionAssignment(chainedItem.Point);
                                pointArray.Add(chainedItem.Point);
                                pointArray.Add(flatPoint);
                                transformMatrix = base.CurrentViewport.TransformMatrix;
                                flatPoint.op_MultiplicationAssignment(transformMatrix);
                                transformMatrix = base.CurrentViewport.TransformMatrix;
                                point.op_MultiplicationAssignment(transformMatrix);
                                point.Z = flatPoint.Z;
                                offset = (point - flatPoint) * base.CurrentViewport.TransformReverseMatrix;
                                Point shortening = offset.UnitVector() * portOffset;
                                offset.op_SubtractionAssignment(shortening);
                                Point item2 = pointArray[1] + offset;
                                pointArray.Add(item2);
                            }
                            else
                            {
                                // Other symbols off the axis need projectedPoint ahead of the end.
                                // The run then jogs sideways by the view offset and continues
                                // parallel to reach projectedPoint + shift.
                                Point other2 = projectedPoint - chainedItem.Point;
                                double product2 = chainedItem.Vector.ComponentsOfVector(other2);
                                if (product2 < 0.0)
                                {
                                    return false;
                                }

                                Matrix transformReverseMatrix = base.CurrentViewport.TransformReverseMatrix;
                                Point shift = (viewPoint - viewProjectedPoint) * transformReverseMatrix;
                                pointArray.Add(chainedItem.Point);
                                Point item3 = chainedItem.Point + shift;
                                pointArray.Add(item3);
                                Point item4 = projectedPoint + shift;
                                pointArray.Add(item4);
                            }

                            // Sprinkler runs without sameHeightFlag take the symbol's port 1 size
                            // when present and need flexible parts; error checking is then
                            // switched off.
                            if (designSymbol.IsPipe_Sprinkler() && !sameHeightFlag)
                            {
                                if (designSymbol.get_ChainedItem(1) != null && designSymbol.get_ChainedItem(1).Size != null)
                                {
                                    containerArg.Size = designSymbol.get_ChainedItem(1).Size.Clone();
                                }
                                FacilityCommonAttribute attribute2 = container.CommonAttribute;
                                if (this.SetSprinklerFlexPartsSubsetAndSize(routeEntity.PartsID.GetPartsLanguage(), attribute2, containerArg, true) == false)
                                {
                                    this.CancelUpdateEntities();
                                    Message.Stock.Error("部材または材料サブセットがないため、結合できません");
                                    return false;
                                }

                                containerArg.Error = ErrorChakeMode.None;
                            }

                            // The final build attaches the run to the chosen route end and to the
                            // design symbol, using port number -1.
                            if (container.CreateContainer(containerArg, pointArray, ref routeId, ref connectNo, designSymbol.ID, -1, updatedEntities) == false)
                            {
                                this.CancelUpdateEntities();
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            return false;
        }
    }
}
