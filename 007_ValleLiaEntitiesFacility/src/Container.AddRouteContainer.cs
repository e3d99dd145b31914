/*
 * Joins a second facility entity to one connection of a first entity by adding a run of route
 * nodes to this container, or else declines or redirects the join. AddRouteContainer runs a chain
 * of refusal checks, then finds or builds the ContainerNode for the first entity. It settles
 * layer, purpose and parts subset, and derives a two-point run and a cross-section size from the
 * chained items of both entities. It then writes the container's shared CommonAttribute, builds a
 * CreateContainerArg and hands both to CreateContainer, whose resulting node drives follow-up
 * steps such as joint replacement, node realignment and default insulation. The ref addPoint
 * carries the picked point in and the resulting end point out. The returned ID is 0 for a refused
 * join, the first entity's own ID when nothing is built, or the ID of another entity that takes
 * the join.
 */
namespace ValleLia.Entities.Facility
{
    #region " Include "

    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Math;
    using ValleLia.Tools;
    using ValleLia.Entities.FacilityItems;
    #endregion

    /*********************************************************************//**
     * <summary>
     * 管理塊 の概要の説明です。
     * </summary>
     ************************************************************************/
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region " Functions "

        #region " IMove Member Functions "

        /// <summary>
        /// no selects the connection of fent: a negative value names none, 0 joins onto the run
        /// between fent's connections 1 and 2, and a positive number joins at one of its own
        /// connections. sizeFix lets the run take its size from addfent instead of fent, and
        /// spiralCollarHeightCheck enables the height test for spiral-duct saddle entries. selectID
        /// (fent.ID) is returned to decline without changes and 0 to refuse; errMsg is set only
        /// when no parts subset can be resolved near the end.
        /// </summary>
        public UInt32 AddRouteContainer(FacilityEntity fent, Int16 no, FacilityEntity addfent,
            [MarshalAs(UnmanagedType.U1)] Boolean sizeFix, [MarshalAs(UnmanagedType.U1)] Boolean spiralCollarHeightCheck
            , Viewport viewport, ref Point addPoint, ref String errMsg)
        {
            FacilityEntity af;
            ContainerNode cell = null;
            Boolean isCloseProcess = false;
            // isFirstRouteEntity is never changed, so the later test isRoute == isFirstRouteEntity
            // holds exactly when isRoute is true.
            Boolean isFirstRouteEntity = true;
            // Set only when both entities pass the IsSingle test for the viewport without being
            // real-size single, in plan mode and not electric; after creation it triggers
            // realignment of the new node along the main node's direction.
            Boolean isSelectSizeChange = false;
            // Cleared first so a caller reads null unless the parts subset lookup near the end
            // fails.
            errMsg = null;
            // A null addfent is left to the later check. Joining an entity to itself is refused
            // with 0.
            if (fent == null || (addfent != null && fent.ID == addfent.ID))
            {
                // GC.KeepAlive(this) keeps the container object reachable up to this point; the
                // same call precedes most returns in the method.
                GC.KeepAlive(this);
                return 0;
            }
            // A negative connection number names no connection point: two pipe cells are accepted
            // by returning fent's ID unchanged, and every other pair is refused with 0.
            if (no < 0)
            {
                if (fent.IsPipe_Cell() && addfent.IsPipe_Cell())
                {
                    UInt32 result = fent.ID;
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return 0;
            }
            // editZ keeps the picked height before addPoint is overwritten by projections; later
            // steps put it back onto the run's points where the height should follow the pick.
            Double editZ = addPoint.Z;
            Boolean isNotEquals = false;
            // Without a viewport, or with one on its default axis, the method works in world
            // coordinates with Z as the operation normal and an identity view matrix; any other
            // axis swaps in the viewport's normal and transform, so the projections below follow
            // what that view shows.
            Point operationNormal = Point.ZVector;
            Matrix viewMatrix = Matrix.Identity;
            if (viewport != null)
            {
                if (viewport.BaseAxis != ValleLia.Math.View.Axis.Default)
                {
                    operationNormal = viewport.Normal;
                    viewMatrix = viewport.TransformMatrix;
                }
            }
            // selectID is the value handed back whenever the join is declined without changing
            // anything.
            UInt32 selectID = fent.ID;
            // Set only in the spiral saddle path when the side run is horizontal and the test
            // collar overlaps the trunk; it later moves both run points to the picked height.
            Boolean isCalcFlangeSaddlePoint = false;
            // The join path needs fent's chained items, a non-null addfent and a fent that is not
            // a module; any other case drops to the final else and returns selectID untouched.
            if (fent.ChainedItems != null && addfent != null && fent.IsModule == false)
            {
                #region " Pipe Detail Suppoert "

                // A free-size pipe cell as addfent is declined before any other check.
                if (addfent.IsPipe_FreeSizeCell())
                {
                    GC.KeepAlive(this);
                    return selectID;
                }

                #region " チャンファ対応チェック "

                // The exact-type test admits only Chamber itself, not a subclass. A chamber joins
                // only when fent has connection no and that connection, turned into view
                // coordinates, is not parallel to Z; a connection pointing along the view
                // direction, such as an upward connection seen in a plan view, declines the join.
                if (typeof(Chamber) == addfent.GetType())
                {
                    #region " 配管要素 "

                    ChainedItem ci = fent.GetChainedItem(no);

                    Boolean isContinue = false;
                    if (ci != null)
                    {
                        // With no viewport or a default axis the matrix is identity, so the vector
                        // is tested in world coordinates.
                        Point anotherNormal = ci.Vector * viewMatrix;
                        if (Point.ZVector.IsParallel(anotherNormal) == false)
                        {
                            isContinue = true;
                        }
                    }
                    if (isContinue == false)
                    {
                        GC.KeepAlive(this);
                        return selectID;
                    }

                    #endregion
                }

                #endregion

                #region " 経路、取り合いチェック "

                // Machines skip the material test; any other fent must share its material with
                // addfent or the join is declined.
                if (fent.IsMachine() == false)
                {
                    if (fent.EqualsMaterial(addfent) == false)
                    {
                        GC.KeepAlive(this);
                        return selectID;
                    }
                }

                #endregion

                #region " ベーン軸流と直交取り出しの取り合いチェック "

                // When fent's shape type begins with "B", connection 1 cannot take a join; other
                // connection numbers carry on.
                String fentShapeType = fent.PartsShapeType;
                if (string.IsNullOrEmpty(fentShapeType) == false)
                {
                    if (fentShapeType.StartsWith("B"))
                    {
                        if (no == 1)
                        {
                            GC.KeepAlive(this);
                            return selectID;
                        }
                    }
                }

                #endregion

                #region " プラン取り合いチェック "

                // In plan mode each entity is checked on its own: if it can extend its chained
                // item in this viewport and is a design symbol, the join is declined.
                if (ValleLia.Application.PlanMode &&
                    fent.CanExtendChainedItem(viewport))
                {
                    if (fent.IsDesignSymbol())
                    {
                        GC.KeepAlive(this);
                        return selectID;
                    }
                }
                if (ValleLia.Application.PlanMode &&
                    addfent.CanExtendChainedItem(viewport))
                {
                    if (addfent.IsDesignSymbol())
                    {
                        GC.KeepAlive(this);
                        return selectID;
                    }
                }

                #endregion

                // layerID starts as fent's layer; it may be replaced by the common attribute's
                // layer when the first node is built here, or by addfent's layer further down.
                UInt32 layerID = fent.LayerID;
                ContainerNode node = null;
                // An empty container builds its first node from the common attribute for fent,
                // gives it fent's ID and hands fent the container's purpose, calling Backup before
                // any of that. An existing tree is searched by fent's ID instead. With no nodes
                // and no common attribute, node stays null and the check below returns selectID.
                if (this.Nodes == null)
                {
                    if (this.CommonAttribute != null)
                    {
                        Backup();
                        FacilityCommonAttribute attribute = this.CommonAttribute;
                        node = CreateNode(attribute.PurposeID, attribute.PartsSubSetID, fent);
                        if (node == null)
                        {
                            return selectID;
                        }
                        this.Nodes = node;
                        node.ID = fent.ID;
                        fent.PurposeID = this.CommonAttribute.PurposeID;
                        layerID = this.CommonAttribute.LayerID;
                    }
                }
                else
                {
                    node = GetNode(selectID);
                }
                if (node == null)
                {
                    // A node that was neither found by ID nor created ends the join with selectID.
                    return selectID;
                }
                // The purpose normally comes from fent's node; a fent that does not allow its own
                // purpose property takes the container's common purpose when one exists.
                UInt32 purposeID = node.PurposeID;
                if (fent.EnablePropertyPurpose == false)
                {
                    FacilityCommonAttribute common = this.CommonAttribute;
                    if (common != null)
                    {
                        purposeID = common.PurposeID;
                    }
                }
                // When IsReferLayerInfoForAddEntity answers true, layer and purpose are taken from
                // addfent's layer, but only if the database holds that layer; otherwise the
                // earlier values stay.
                if (IsReferLayerInfoForAddEntity(
                    fent, layerID, purposeID, addfent) == true)
                {
                    Layer layer1 = this.Database.Layers.FindLayer(addfent.LayerID);
                    if (layer1 != null)
                    {
                        layerID = layer1.ID;
                        purposeID = layer1.PurposeID;
                    }
                }

                // no1 is the working connection number, later passed by reference to
                // CreateContainer. points receives the run's start and end, one pair per path;
                // size holds the cross-section; isSaddle marks a "B" entry on a run and isRoute
                // any run entry that uses saddles; subsetID starts from fent's node.
                Int16 no1 = no;
                PointArray points = new PointArray();
                Size size = new Size();
                Boolean isSaddle = false;
                Boolean isRoute = false;
                UInt32 subsetID = node.PartsSubSetID;
                // Everything below runs only when fent is neither a measurement port nor the route
                // of one; otherwise control reaches the return of 0 at the end of this block.
                if (fent.IsAirVolumeMeasurementPort() == false 
                    && fent.IsAirVolumeMeasurementPortRoute(node) == false)
                {
                    #region " 計測ポイントの経路エンティティ取り合いなし "

                    // A measurement-port addfent may only join a fent whose exact type is Duct;
                    // any other fent is refused with 0.
                    if (addfent.IsAirVolumeMeasurementPort() == true
                        && typeof(Duct) != fent.GetType())
                    {
                        GC.KeepAlive(this);
                        return 0;
                    }

                    #endregion

                    #region " 経 路 取 り 合 い "

                    // Connection 0 is an entry onto fent's run itself. It needs fent's node to be
                    // a route, and addfent must not be electric, an edge flange or an edge woven
                    // wire, nor carry "Junction" as its "動作タイプ" parts data; any of these declines
                    // the join with selectID.
                    if (no1 == 0)
                    {
                        //経路フィール
                        if (node.Movement.IsRoute())
                        {
                            //除外部品
                            if (addfent.IsElectric() == false &&
                                addfent.IsEdgeFlange() == false &&
                                addfent.IsEdgeWovenWire() == false &&
                                    addfent.IsEqualsPartsData(
                                    "動作タイプ", "Junction") == false)
                            {
                                // Only the first letter of the shape type picks the case below, so
                                // the exact value "B-45" is recorded as isBranch beforehand. An
                                // empty shape type declines the join, which also keeps Substring
                                // from failing on an empty string.
                                String shapeType = addfent.PartsShapeType;
                                if (string.IsNullOrEmpty(shapeType) == true)
                                {
                                    GC.KeepAlive(this);
                                    return selectID;
                                }
                                Boolean isBranch = false;
                                if (shapeType == "B-45")
                                {
                                    isBranch = true;
                                }
                                shapeType = shapeType.Substring(0, 1);
                                // Shapes starting with T, X, S, L or J are declined; every other
                                // letter goes on to build the run entry.
                                switch (shapeType)
                                {
                                    case "T":           //レジューサ
                                    case "X":           //フレキシブル
                                    case "S":           //サドル
                                    case "L":           //エルボ
                                    case "J":           //ジョイント
                                        GC.KeepAlive(this);
                                        return selectID;
                                    default:
                                        // fent's connections 1 and 2 bound the trunk; both must
                                        // exist with a size, otherwise the join is declined.
                                        ChainedItem ci1 = fent.ChainedItems[1];
                                        ChainedItem ci2 = fent.ChainedItems[2];
                                        if (ci1 != null && ci1.Size != null &&
                                            ci2 != null && ci2.Size != null)
                                        {
                                            // The picked point is saved so that each decline in
                                            // this branch hands the caller back its original
                                            // point.
                                            Point oldAddPoint = addPoint;
                                            Point gap = new Point();
                                            // When the trunk runs along the operation normal, e.g.
                                            // a vertical duct in a plan view, addPoint is
                                            // projected straight onto the trunk axis in 3D to give
                                            // gap. The end point is gap plus ci1's side offset in
                                            // the direction of addfent's vector flattened onto the
                                            // plane across the trunk, or along X when addfent runs
                                            // parallel to the trunk and that plane gives no
                                            // direction.
                                            if (ci1.Vector.IsParallel(operationNormal))
                                            {
                                                // The factor 100 only places a second point on the
                                                // trunk axis so that the line through ci1.Point is
                                                // defined by two points.
                                                Point side = ci1.Vector * 100.0;
                                                Point ci1Point2 = ci1.Point + side;
                                                gap = Line.Project(ci1.Point, ci1Point2, addPoint);
                                                if (ci1.Vector.IsParallel(addfent.Vector) == false)
                                                {
                                                    Point ci1Point3 = gap + addfent.Vector;
                                                    Point ci1Side = Plane.Project(gap, ci1.Vector, ci1Point3) - gap;
                                                    Point sidePoint = ci1Side.UnitVector();
                                                    // GetSidePoint gives a point of ci1 in the chosen
                                                    // direction; subtracting ci1.Point leaves an offset
                                                    // that is then carried over to gap.
                                                    Point ci1SideEndPoint = ci1.GetSidePoint(sidePoint) - ci1.Point;
                                                    addPoint = gap + ci1SideEndPoint;
                                                }
                                                else
                                                {
                                                    Point sidePoint = Point.XVector;
                                                    Point ci1SideEndPoint = ci1.GetSidePoint(sidePoint) - ci1.Point;
                                                    addPoint = gap + ci1SideEndPoint;
                                                }
                                            }
                                            else
                                            {
                                                // Otherwise the projection is done on screen: trunk
                                                // and pick are moved into view coordinates, the pick
                                                // is projected onto the trunk in view XY, and the
                                                // ratio found there is used with Line.Lerp on the
                                                // world-space axis. gap thus lies on the real 3D
                                                // trunk at the spot seen in the view, even when the
                                                // view hides the depth.
                                                Point pt1 = ci1.Point * viewMatrix;
                                                Point ci1Point1 = ci1.Vector * 100;
                                                Point pt4 = (ci1.Point + ci1Point1) * viewMatrix;
                                                Point addPoint2 = addPoint * viewMatrix;
                                                addPoint2 = Line.ProjectXY(pt1, pt4, addPoint2);
                                                Point side = ci1.Vector * 100.0;
                                                Point ci1Point2 = ci1.Point + side;
                                                gap = Line.Lerp(
                                                    ci1.Point, ci1Point2, Line.GetProjectInterpolaterXY(pt1, pt4, addPoint2));
                                                // With addfent crossing the trunk, the end point is
                                                // where the line through the side point parallel to
                                                // the trunk meets the line from gap along the
                                                // operation normal, taken as the S point
                                                // GetCrossPoint returns; when no crossing is found
                                                // it falls back to gap plus the side offset.
                                                if (ci1.Vector.IsParallel(addfent.Vector) == false)
                                                {
                                                    Point ci1Point3 = gap + addfent.Vector;
                                                    Point ci1Side = Plane.Project(gap, ci1.Vector, ci1Point3) - gap;
                                                    Point sidePoint = ci1Side.UnitVector();
                                                    Point ci1SideEndPoint = ci1.GetSidePoint(sidePoint) - ci1.Point;
                                                    Line line = new Line();
                                                    Point ci2Point1 = gap + operationNormal;
                                                    Point ci2Point2 = ci1.Point + ci1SideEndPoint + ci1.Vector;
                                                    if (Line.GetCrossPoint(ci1.Point + ci1SideEndPoint, ci2Point2, gap,
                                                        ci2Point1, ref line) == true)
                                                    {
                                                        addPoint = line.S;
                                                    }
                                                    else
                                                    {
                                                        ci1SideEndPoint = ci1.GetSidePoint(sidePoint) - ci1.Point;
                                                        addPoint = gap + ci1SideEndPoint;
                                                    }
                                                }
                                                else
                                                {
                                                    // When addfent runs along the trunk, the side
                                                    // direction is built in the view plane: the trunk is
                                                    // flattened onto the plane across the operation
                                                    // normal, then crossed with that normal to get the
                                                    // in-plane perpendicular.
                                                    Point ci1Point3 = gap + ci1.Vector;
                                                    Point ci1Side = Plane.Project(gap, operationNormal, ci1Point3) - gap;
                                                    Point sidePoint = ci1Side.UnitVector();
                                                    sidePoint = Point.Cross(sidePoint, operationNormal);
                                                    sidePoint = sidePoint.UnitVector();
                                                    Point ci1SideEndPoint = ci1.GetSidePoint(sidePoint) - ci1.Point;
                                                    addPoint = gap + ci1SideEndPoint;
                                                }
                                            }
                                            // No side offset means no run to draw, so the pick is
                                            // restored and the join declined.
                                            if (gap.IsNear(addPoint))
                                            {
                                                addPoint = oldAddPoint;
                                                GC.KeepAlive(this);
                                                return selectID;
                                            }
                                            // A gap at either trunk end is allowed only for
                                            // entities with IsNoChangeInsertAngleEntity; the rest
                                            // are declined. Such an entity whose connection 1
                                            // points against ci1's or ci2's vector snaps addPoint
                                            // to that end and returns selectID without building;
                                            // any other direction goes on and builds from the end.
                                            if (gap.IsNear(ci1.Point) ||
                                                gap.IsNear(ci2.Point))
                                            {
                                                if (addfent.IsNoChangeInsertAngleEntity() == false)
                                                {
                                                    addPoint = oldAddPoint;
                                                    GC.KeepAlive(this);
                                                    return selectID;
                                                }
                                                ChainedItem ci = addfent.ChainedItems[1];
                                                if (ci != null)
                                                {
                                                    if (ci.Vector.IsSameDirection(-ci1.Vector))
                                                    {
                                                        addPoint = ci1.Point;
                                                        GC.KeepAlive(this);
                                                        return selectID;
                                                    }
                                                    if (ci.Vector.IsSameDirection(-ci2.Vector))
                                                    {
                                                        addPoint = ci2.Point;
                                                        GC.KeepAlive(this);
                                                        return selectID;
                                                    }
                                                }
                                            }

                                            // The run starts with the trunk's size, switched to
                                            // the swapped rectangular size when ci1 reports a size
                                            // swap.
                                            size.Copy(ci1.Size);
                                            if (ci1.IsSizeSwap(ci1) == true)
                                            {
                                                size.Copy(ci1.SwapRectDuctSize());
                                            }
                                            // For "B-45", gap slides along the trunk by the
                                            // current run length, backward when addfent's vector
                                            // has a positive component along ci1's vector and
                                            // forward otherwise. For example an offset of 200
                                            // straight across the trunk becomes a run 200 along
                                            // and 200 across, leaning the way addfent faces along
                                            // the trunk.
                                            if (shapeType == "B")
                                            {
                                                if (isBranch == true)
                                                {
                                                    if (ci1.Vector.ComponentsOfVector(addfent.Vector) > 0.0)
                                                    {
                                                        gap -= (ci1.Vector * (addPoint - gap).Length());
                                                    }
                                                    else
                                                    {
                                                        gap += (ci1.Vector * (addPoint - gap).Length());
                                                    }
                                                }

                                                // A "B" entry with a duct addfent needs fent to be
                                                // exactly a Duct; otherwise it is declined.
                                                if (addfent.IsDuct() == true && typeof(Duct) != fent.GetType())
                                                {
                                                    GC.KeepAlive(this);
                                                    return selectID;
                                                }

                                                // A "B" entry marks both saddle and route and takes
                                                // its size from addfent's connection 2. For
                                                // rectangular sizes the swap depends on orientation:
                                                // a vertical connection 2 swaps when the trunk's Y
                                                // vector is parallel to its normal, any other one
                                                // follows IsSizeSwap.
                                                isSaddle = true;
                                                isRoute = true;
                                                ci2 = addfent.ChainedItems[2];
                                                if (ci2 != null)
                                                {
                                                    Size size1 = ci2.Size;
                                                    if (size1 != null)
                                                    {
                                                        size.Copy(size1);
                                                        if (ci2.Size.IsRectDuctCategory() == true)
                                                        {
                                                            Boolean isSwap;
                                                            if (ci2.Vector.IsParallel(Point.ZVector) == true)
                                                            {
                                                                isSwap = ci1.YVector.IsParallel(ci2.Normal);
                                                            }
                                                            else
                                                            {
                                                                isSwap = ci2.IsSizeSwap(ci2);
                                                            }
                                                            if (isSwap == true)
                                                            {
                                                                size.Copy(ci2.SwapRectDuctSize());
                                                            }
                                                        }
                                                        // Spiral sizes switch the subset to the match found
                                                        // for the "スパイラルダクト系" category in the document's
                                                        // subset order; when none is found the node's subset
                                                        // stays.
                                                        if (ci2.Size.IsSpiralDuctCategory() == true)
                                                        {
                                                            #region " 高さ偏位防止 "

                                                            // With spiralCollarHeightCheck on and a horizontal
                                                            // run, a copy of addfent's connection 2 is aimed
                                                            // along the run, moved to the picked height with Z
                                                            // as its normal, and tested against the trunk; only
                                                            // an overlap keeps isCalcFlangeSaddlePoint set, so
                                                            // both run points later move to that height.
                                                            if (spiralCollarHeightCheck == true)
                                                            {
                                                                Point vector = addPoint - gap;

                                                                Point sideVector = vector.UnitVector();
                                                                if (Point.ZVector.IsVertical(sideVector) == true)
                                                                {
                                                                    isCalcFlangeSaddlePoint = true;
                                                                    ChainedItem ci3 = new ChainedItem();
                                                                    ci3.Copy(ci2);
                                                                    ci3.Vector = sideVector;
                                                                    ci3.Point.Z = editZ;
                                                                    ci3.Normal = Point.ZVector;
                                                                    if (ci1.IsLapOver_Part(ci3, 0.0) == false)
                                                                    {
                                                                        isCalcFlangeSaddlePoint = false;
                                                                    }
                                                                }
                                                            }

                                                            #endregion

                                                            PartsSubSetOrder pso =
                                                                new PartsSubSetOrder();
                                                            pso.Load(this.DocumentSettings);
                                                            UInt32 id1 =
                                                                GetSubsetToSizeCategory(
                                                                    FindEntities(typeof(PartsSubSet)),
                                                                    pso,
                                                                    "スパイラルダクト系",
                                                                    1);
                                                            if (id1 != 0)
                                                            {
                                                                subsetID = id1;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if (shapeType == "C" && addfent.IsPipe_Gauge())
                                            {
                                                isRoute = true;
                                                ci2 = addfent.ChainedItems[1];
                                                if (ci2 != null)
                                                {
                                                    Size size1 = ci2.Size;
                                                    if (size1 != null)
                                                    {
                                                        size.Copy(size1);
                                                        if (ci2.IsSizeSwap(ci2) == true)
                                                        {
                                                            size.Copy(ci2.SwapRectDuctSize());
                                                        }
                                                        if (ci2.IsPackingConnectType() == true)
                                                        {
                                                            Point vector = addPoint - gap;
                                                            Point sidePoint = vector.UnitVector();
                                                            sidePoint *= 80;
                                                            addPoint = addPoint + sidePoint;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (shapeType == "C")
                                            {
                                                if (sizeFix == true)
                                                {
                                                    ci2 = addfent.ChainedItems[1];
                                                    if (ci2 != null)
                                                    {
                                                        Size size1 = ci2.Size;
                                                        if (size1 != null)
                                                        {
                                                            size.Copy(size1);
                                                            if (ci2.IsSizeSwap(ci2) == true)
                                                            {
                                                                size.Copy(ci2.SwapRectDuctSize());
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                GC.KeepAlive(this);
                                                return selectID;
                                            }

                                            // gap on the trunk starts the run and the side point
                                            // ends it.
                                            points.Add(gap);
                                            points.Add(addPoint);
                                        }
                                        else
                                        {
                                            GC.KeepAlive(this);
                                            return selectID;
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                GC.KeepAlive(this);
                                return selectID;
                            }
                        }
                        else
                        {
                            GC.KeepAlive(this);
                            return selectID;
                        }
                    }

                    #endregion

                    #region " 取り出しの取り合いエンティティ "

                    // A positive connection number needs that connection to exist and fent's node
                    // not to be a route; otherwise the join is declined.
                    if (no1 != 0)
                    {
                        if (fent.GetChainedItem(no1) != null &&
                            node.Movement.IsRoute() == false)
                        {
                            #region " 端点でない"
                            // The end-join path runs when that connection is a connect end and the
                            // node cannot follow; any other case asks fent for a replacement route
                            // entity in the else branch further down.
                            if (fent.GetChainedItem(no1).ConnectEnd &&
                                node.Movement.CanFollow() == false)
                            {
                                ChainedItem ci = fent.GetChainedItem(no1);

                                #region 切り口合わせ
                                // Cut alignment applies to an "S" node with a notch movement and
                                // exactly one parent or branch node. A Notch-type addfent is
                                // declined. If the matching connections of both entities are
                                // flange types, the node is shifted by the offset from the
                                // connection's centre point to its point, trimmed, and selectID is
                                // returned without building a run.
                                String shapeType = "S";
                                if (node.ShapeType == shapeType)
                                    if (node.Movement.IsNotch())
                                        if ((node.ParentNodeCount + node.BranchNodeCount) == 1)
                                        {
                                            String motionType = null;
                                            if (addfent.GetPartsSystemData("動作タイプ", ref motionType) == true)
                                                if (motionType == "Notch")
                                                {
                                                    GC.KeepAlive(this);
                                                    return selectID;
                                                }

                                            if (addfent.ChainedItems != null)
                                            {
                                                String partsShapeType = addfent.PartsShapeType;
                                                // addfent's matching connection is 1 for a "C" shape
                                                // or when all its connections share one connect
                                                // type, and otherwise the one found facing against
                                                // ci.
                                                Int16 getNo = (Int16)1;
                                                if (partsShapeType != "C")
                                                {
                                                    if (addfent.ChainedItems.IsAllSameConnectType() == false)
                                                    {
                                                        getNo = addfent.ChainedItems.FindVector(-ci.Vector);
                                                    }
                                                }
                                                ChainedItem ciAdd = addfent.GetChainedItem(getNo);
                                                if (ciAdd != null)
                                                {
                                                    if (ci.IsFlangeConnectType() == true)
                                                    {
                                                        if (ciAdd.IsFlangeConnectType() == true)
                                                        {
                                                            Backup();

                                                            Point backPoint = ci.CenterPoint;
                                                            Point move1 = ci.Point - backPoint;
                                                            MoveNode(node, move1);
                                                            TrimNode(node);
                                                            return selectID;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                #endregion 切り口合わせ

                                // The end point snaps to fent's connection point, whatever was
                                // picked.
                                addPoint = ci.Point;

                                if (node.Movement.CanChangeParts() == true)
                                {
                                    #region " 正常時 "

                                    if (viewport != null)
                                    {
                                        {
                                            // isNotEquals is true when fent passes IsSingle for
                                            // this viewport without being real-size single, in
                                            // plan mode, and is not electric; when addfent passes
                                            // the same test too, isSelectSizeChange is set for the
                                            // realignment after creation.
                                            isNotEquals =
                                                (fent.IsSingle(viewport.ID) &&
                                                !fent.IsRealSizeSingle(viewport) &&
                                                ValleLia.Application.PlanMode &&
                                                !fent.IsElectric()) == true ? true : false;
                                        }
                                        {
                                            Boolean isAddEntSingle =
                                                (addfent.IsSingle(viewport.ID) &&
                                                !addfent.IsRealSizeSingle(viewport) &&
                                                ValleLia.Application.PlanMode &&
                                                !addfent.IsElectric()) == true ? true : false;
                                            if (isNotEquals == true)
                                            {
                                                if (isAddEntSingle == true)
                                                {
                                                    isSelectSizeChange = true;
                                                }
                                            }
                                        }
                                    }

                                    // The run starts at fent's base point projected onto the
                                    // connection and ends at the connection point. If the
                                    // connection is vertical and both points coincide, the start
                                    // moves 50 against the connection vector: for a connection at
                                    // (0,0,3000) pointing up, the start becomes (0,0,2950).
                                    Point entBasePoint = fent.BasePoint;
                                    Point tempPoint = ci.Project(entBasePoint);

                                    points.Add(tempPoint);
                                    points.Add(addPoint);

                                    if (ci.Vector.IsParallel(Point.ZVector) == true)
                                    {
                                        if (points.Count == 2)
                                        {
                                            Point p2 = points[1];
                                            Point p1 = points[0];
                                            if (p1.IsNear(p2))
                                            {
                                                Point move = ci.Vector * 50;
                                                move = points[0] - move;
                                                points[0] = move;
                                            }
                                        }                    
                                     }
                                    #endregion
                                }
                                else
                                {
                                    #region " ＣＥＬＬ室内の場合 "
                                    // A parts-cell addfent must have a connection facing against
                                    // ci; the first one found is used. Unless the cell is in auto
                                    // mode its height must match ci's, and it must carry a
                                    // "CellCrossPoint" parameter. The end point is ci's point plus
                                    // the horizontal offset from the cell's connection to that
                                    // cross point; a connection at (100,0,0) and cross point
                                    // (100,300,50) give an offset of (0,300,0).
                                    if (addfent.IsPipe_PartsCell() == true)
                                    {
                                        Point vectorHalfReverse = -ci.Vector;
                                        List<Int16> cellVectorNoList = addfent.ChainedItems.FindVectors(vectorHalfReverse);
                                        if (cellVectorNoList != null)
                                        {
                                            if (cellVectorNoList.Count > 0)
                                            {
                                                ChainedItem ciCell =
                                                    addfent.GetChainedItem(cellVectorNoList[0]);
                                                if (ciCell == null)
                                                {
                                                    GC.KeepAlive(this);
                                                    return selectID;
                                                }

                                                if (IsAutoModeCellParts(addfent) == false)
                                                {
                                                    if (Calc.IsNearValue(ci.Point.Z, ciCell.Point.Z) == false)
                                                    {
                                                        GC.KeepAlive(this);
                                                        return selectID;
                                                    }
                                                }
                                                //配管が入っており、エル位置で引いたほうが良い場合
                                                String cellCrossPointString = null;
                                                if (addfent.GetParameter(
                                                    "CellCrossPoint", ref cellCrossPointString) == false)
                                                {
                                                    GC.KeepAlive(this);
                                                    return selectID;
                                                }
                                                Point cellCrossPoint = Point.Parse(cellCrossPointString);
                                                Point move = cellCrossPoint - ciCell.Point;
                                                move.Z = 0;
                                                addPoint = ci.Point + move;
                                                points.Add(ci.Point);
                                                points.Add(addPoint);

                                            }
                                            else
                                            {
                                                GC.KeepAlive(this);
                                                return selectID;
                                            }

                                        }
                                        else
                                        {
                                            GC.KeepAlive(this);
                                            return selectID;
                                        }

                                    }
                                    else
                                    {
                                        // Any other addfent starts the run 50 back from the
                                        // connection against its vector and ends at the connection
                                        // point.
                                        Point offset = ci.Vector * 50.0;
                                        Point p = ci.Point - offset;
                                        points.Add(p);
                                        points.Add(addPoint);
                                    }
                                    #endregion
                                }

                                // The size comes from fent's connection, swapped when needed; a
                                // connection without a size declines the join.
                                Size ciSize = ci.Size;
                                if (ciSize == null)
                                {
                                    GC.KeepAlive(this);
                                    return selectID;
                                }
                                size.Copy(ciSize);
                                if (ci.IsSizeSwap(ci) == true)
                                {
                                    size.Copy(ci.SwapRectDuctSize());
                                }

                                // Under sizeFix, except for a poly header, the size is taken from
                                // addfent's connection facing against ci, else one facing the same
                                // way, else connection 1; a negative FindVector result means no
                                // match. ci refers to that addfent connection from here on.
                                if (sizeFix == true && addfent.IsPolyHeader() == false)
                                {
                                    Point vectorHalfReverse = -ci.Vector;
                                    Int16 changeNumber = addfent.ChainedItems.FindVector(vectorHalfReverse);
                                    if (changeNumber < 0)
                                        changeNumber = addfent.ChainedItems.FindVector(ci.Vector);
                                    if (changeNumber < 0)
                                        changeNumber = 1;
                                    ci = addfent.GetChainedItem(changeNumber);
                                    if (ci != null)
                                    {
                                        ciSize = ci.Size;
                                        if (ciSize != null)
                                        {
                                            size.Copy(ciSize);
                                            if (ci.IsSizeSwap(ci) == true)
                                            {
                                                size.Copy(ci.SwapRectDuctSize());
                                            }
                                        }
                                    }
                                }

                                // For nodes that cannot change parts, and for cube-cylinder canvas
                                // or hopper entities, the subset must suit the size. A rectangular
                                // size outside the subset's category takes a subset of that
                                // category from the order. Other non-circular, non-spiral sizes
                                // are looked up in the subset and switch when the lookup fails or
                                // differs. Circular or spiral sizes switch only when the subset is
                                // not already of the matching kind.
                                if (node.Movement.CanChangeParts() == false ||
                                    fent.IsCubeCylinderCanvas() == true ||
                                    fent.IsCubeCylinderHopper() == true)
                                {
                                    PartsSubSet pss = FindEntity(subsetID) as PartsSubSet;
                                    if (pss != null)
                                    {
                                        if (size.IsRectDuctCategory() == true &&
                                            pss.IsEqualsSizeCategory(size.Category) == false)
                                        {
                                            PartsSubSetOrder pso = new PartsSubSetOrder();

                                            pso.Load(this.DocumentSettings);
                                            //接続先情報を求める
                                            //--------------------------------
                                            UInt32 id1 = GetSubsetToSizeCategory(this.FindEntities(typeof(PartsSubSet)),
                                                pso, size.Category, 0);
                                            if (id1 != 0)
                                            {
                                                subsetID = id1;
                                            }
                                        }
                                        else if (size.IsCircleDuctCategory() == false &&
                                            size.IsSpiralDuctCategory() == false)
                                        {
                                            Size otherFixSize = new Size();
                                            otherFixSize.Copy(size);
                                            // otherFixSize is a copy handed to FindPipeSize and
                                            // afterwards compared with size using the document's
                                            // size table.
                                            PartsID findPartsID = pss.FindPipeSize(otherFixSize);
                                            if (findPartsID == null || findPartsID.IsEmpty() == true
                                                || size.IsEquals(otherFixSize, Size.GetSizeTable(this.DocumentSettings)) == false)
                                            {
                                                PartsSubSetOrder pso = new PartsSubSetOrder();

                                                pso.Load(this.DocumentSettings);
                                                //接続先情報を求める
                                                //--------------------------------
                                                UInt32 id1 =
                                                    GetSubsetToSizeCategory(
                                                    this.FindEntities(typeof(PartsSubSet)),
                                                    pso, size.Category, 0);
                                                if (id1 != 0)
                                                {
                                                    subsetID = id1;
                                                }
                                            }
                                        }
                                        else if (pss.IsCircleDuct() == false ||
                                            size.IsCircleDuctCategory() == false)
                                        {
                                            if (pss.IsSpiraDuct() == false ||
                                                size.IsSpiralDuctCategory() == false)
                                            {
                                                PartsSubSetOrder pso = new PartsSubSetOrder();

                                                pso.Load(this.DocumentSettings);
                                                DbEntities dbs = this.FindEntities(typeof(PartsSubSet));
                                                // A circular size takes the "円形ダクト系" subset from the
                                                // order, or else creates a circle-duct subset, adds
                                                // its name to the order and saves the order to the
                                                // document settings so later lookups can find it.
                                                if (size.IsCircleDuctCategory() == true)
                                                {
                                                    //接続先情報を求める
                                                    //--------------------------------
                                                    UInt32 id1 =
                                                    GetSubsetToSizeCategory(dbs,
                                                        pso, "円形ダクト系", 0);
                                                    if (id1 != 0)
                                                    {
                                                        subsetID = id1;
                                                    }
                                                    else
                                                    {
                                                        pss =
                                                            (PartsSubSet)this.CreateEntity(typeof(PartsSubSet));
                                                        pss.CreateCircleDuctPartsSubSet(
                                                            pss.GetCircleDuctPartsSubSetName(dbs));
                                                        pso.Add(pss.Name);
                                                        pso.Save(this.DocumentSettings);
                                                        subsetID = pss.ID;
                                                    }
                                                }
                                                else if (size.IsSpiralDuctCategory() == true)
                                                {
                                                    //接続先情報を求める
                                                    //--------------------------------
                                                    UInt32 id1 =
                                                    GetSubsetToSizeCategory(dbs,
                                                        pso, "スパイラルダクト系", 1);
                                                    if (id1 != 0)
                                                    {
                                                        subsetID = id1;
                                                    }
                                                    else
                                                    {
                                                        // With no spiral subset, the circular category is
                                                        // tried, then a newly created circle-duct subset;
                                                        // once one is found the size's category is rewritten
                                                        // to "円形ダクト系" so size and subset agree.
                                                        id1 =
                                                            GetSubsetToSizeCategory(dbs,
                                                                pso, "円形ダクト系", 0);
                                                        if (id1 == 0)
                                                        {
                                                            pss =
                                                                (PartsSubSet)this.CreateEntity(typeof(PartsSubSet));
                                                            pss.CreateCircleDuctPartsSubSet(
                                                                pss.GetCircleDuctPartsSubSetName(dbs));
                                                            pso.Add(pss.Name);
                                                            pso.Save(this.DocumentSettings);
                                                            id1 = pss.ID;
                                                        }
                                                        if (id1 != 0)
                                                        {
                                                            subsetID = id1;
                                                            size.Category = "円形ダクト系";
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion
                            else
                            {
                                // When the connection is not a connect end or the node can follow,
                                // GetReplaceRouteEntity may name a route entity to join instead;
                                // then addPoint moves to the point it returns and that entity's ID
                                // is returned. Otherwise the join is declined.
                                FacilityEntity tfent = fent as FacilityEntity;
                                Int16 routeNo = 0;
                                Point crossPoint = new Point();
                                Point routeAddPoint = new Point();
                                FacilityEntity routeEnt = null;

                                if (tfent.GetReplaceRouteEntity(no1,
                                    ref routeEnt, ref routeNo, ref crossPoint, ref routeAddPoint) == true)
                                {
                                    addPoint = routeAddPoint;
                                    UInt32 result = routeEnt.ID;
                                    GC.KeepAlive(this);
                                    return result;
                                }

                                GC.KeepAlive(this);
                                return selectID;
                            }
                        }
                        else
                        {
                            GC.KeepAlive(this);
                            return selectID;
                        }
                    }

                    #endregion

                    // Backup is called before the run points are settled, the common attribute is
                    // written and CreateContainer is called.
                    Backup();

                    // Non-route runs settle their end point here. A parts-cell addfent is moved
                    // instead: its base point shifts by the horizontal offset from the cell's base
                    // to the run's end, so cell base (0,0,0) and end (500,200,3000) move it by
                    // (500,200,0), and addPoint follows.
                    if (points.Count > 1)
                    {
                        if (isRoute == false)
                        {
                            if (addfent.IsPipe_PartsCell() == true)
                            {
                                Cell partsCell = addfent as Cell;
                                if (partsCell != null)
                                {
                                    Point addPoint2 = points[1];
                                    Point cellBase = partsCell.GetPartsCellBasePoint(viewport);
                                    addPoint2.Z = cellBase.Z;
                                    Point sideVector = addPoint2 - cellBase;
                                    addPoint = addfent.BasePoint + sideVector;
                                    addfent.BasePoint = addPoint;
                                }
                            }
                            else
                            {
                                Point addPoint1 = points[1];
                                addPoint1.Z = editZ;
                                Point sideVector = addPoint1 - points[0];
                                Point unit1 = sideVector.UnitVector();
                                //線分比較
                                sideVector = points[1] - points[0];
                                Point unit2 = sideVector.UnitVector();
                                if (unit2.IsNear(unit1) == true)
                                {
                                    if (addPoint1.IsNear(points[0]) == false)
                                    {
                                        points[1] = addPoint1;
                                    }
                                }

                                addPoint = points[1];
                            }
                        }
                        else
                        {
                            #region " 垂直エンティティ高さ調整 "
                            // Route runs take the picked height on both points only when the
                            // spiral saddle height test set the flag; the end becomes the new
                            // addPoint either way.
                            if (isCalcFlangeSaddlePoint == true)
                            {
                                Point addPoint1 = points[0];
                                addPoint1.Z = editZ;
                                points[0] = addPoint1;
                                addPoint1 = points[1];
                                addPoint1.Z = editZ;
                                points[1] = addPoint1;
                            }
                            #endregion
                            addPoint = points[1];
                        }
                    }

                    // The common attribute is created when missing and filled from the values
                    // chosen above plus fent's pen, paint and base floor and addfent's
                    // unfixed-size flag, before CreateContainer is called.
                    if (this.CommonAttribute == null)
                    {
                        this.CommonAttribute = new FacilityCommonAttribute();
                    }
                    this.CommonAttribute.PurposeID = purposeID;
                    this.CommonAttribute.PartsSubSetID = subsetID;
                    this.CommonAttribute.LayerID = layerID;
                    this.CommonAttribute.PenColor = fent.PenColor;
                    this.CommonAttribute.PenPattern = fent.PenPattern;
                    this.CommonAttribute.PenWidth = fent.PenWidth;
                    this.CommonAttribute.Paint = fent.Paint;
                    // Without a viewport the run is not treated as single-line.
                    this.CommonAttribute.Single = viewport != null && fent.IsSingle(viewport.ID);
                    this.CommonAttribute.BaseFloorName = fent.BaseFloorName;
                    this.CommonAttribute.UnfixedSize = addfent.UnfixedSize;
                    // Route entries swap the subset for its pipe-wedge subset for this size; a
                    // subset without one refuses the join with 0.
                    if (isRoute == true)
                    {
                        PartsSubSet pss = FindEntity(subsetID) as PartsSubSet;
                        if (pss != null)
                        {
                            //配管楔対応サブセットを求める
                            UInt32 result =
                                pss.GetPipeWedgeSubSet(size);
                            if (result == 0)
                            {
                                GC.KeepAlive(this);
                                return 0;
                            }
                            this.CommonAttribute.PartsSubSetID = result;
                        }
                    }
                    // Insulation is carried over from fent for saddle entries and for non-route
                    // fents; the list of viewports that show insulation is copied to an array, or
                    // left null when it is empty.
                    if (isSaddle == true || fent.IsRoute() == false)
                    {
                        this.CommonAttribute.InsulationThickness = fent.InsulationThickness;
                        this.CommonAttribute.InsulationBasicNotDisp = fent.InsulationBasicNotDisp;
                        this.CommonAttribute.IsAutoInsulation = fent.IsAutoInsulation;
                        UInt32[] ids;
                        if (fent.InsulationDispViewportIDCount() >= 1)
                        {
                            ids = fent.InsulationDispViewportIDs.ToArray();
                        }
                        else
                        {
                            ids = null;
                        }
                        this.CommonAttribute.InsulationDisplayViewIDs = ids;
                    }
                    // UseSaddle and TopUseSaddle both follow isRoute. The connection's reversed
                    // vector becomes the vertical vector. Under sizeFix a fent of exact type Valve
                    // or Joint whose connection size differs from the chosen size is refused with
                    // 0.
                    CreateContainerArg arg = new CreateContainerArg();
                    arg.Size = size;
                    arg.UseSaddle = isRoute;
                    arg.TopUseSaddle = isRoute;
                    arg.AlignmentV = 0;
                    arg.AlignmentH = 0;
                    arg.ConnectHeight = true;
                    arg.Direction = true;
                    arg.ShapePath = "";
                    ChainedItem connectItem = fent.GetChainedItem(no1);
                    if (connectItem != null)
                    {
                        Point vectorHalfReverse = -connectItem.Vector;
                        arg.VerticalVector = vectorHalfReverse;
                        if (sizeFix == true && connectItem.Size.IsEquals(size, Size.GetSizeTable(this.DocumentSettings)) == false)
                        {
                            if (fent.GetType() == typeof(Valve) ||
                                fent.GetType() == typeof(Joint))
                            {
                                GC.KeepAlive(this);
                                return 0;
                            }
                        }
                    }
                    // The subset is resolved by fent's parts language among the subsets
                    // FindPartsSubSetEntities returns, trying addfent's language when that gives 0
                    // and the two languages differ. If it is still 0 the caller gets an error
                    // message and 0.
                    DbEntities subSetEntities = FindPartsSubSetEntities(fent.PartsID.GetPartsLanguage(),
                        FindEntities(typeof(PartsSubSet)));
                    PartsSubSetOrder subSetOrder = new PartsSubSetOrder();
                    subSetOrder.Load(this.DocumentSettings);

                    // The search starts from the subset stored above, which may already be the
                    // pipe-wedge subset.
                    subsetID = CommonAttribute.PartsSubSetID;
                    subsetID = FindPartsSubSetByLanguage(fent.PartsID.GetPartsLanguage(),
                        FindEntity(subsetID), subSetEntities, subSetOrder);
                    if (subsetID == 0 &&
                        fent.PartsID.GetPartsLanguage() != addfent.PartsID.GetPartsLanguage())
                    {
                        subsetID = CommonAttribute.PartsSubSetID;
                        subsetID = FindPartsSubSetByLanguage(addfent.PartsID.GetPartsLanguage(),
                            FindEntity(subsetID), subSetEntities, subSetOrder);
                    }
                    if (subsetID == 0)
                    {
                        errMsg = "部材または材料サブセットがないため、接続できません";
                        GC.KeepAlive(this);
                        return 0;
                    }
                    this.CommonAttribute.PartsSubSetID = subsetID;
                    List<UInt32> additionParts = new List<UInt32>();
                    cell = null;

                    // resultUnitFormat starts as fent's ID and is passed by reference, so whatever
                    // CreateContainer leaves in it becomes the normal return value. fent is
                    // assigned to this container first when it belongs to none.
                    UInt32 resultUnitFormat = fent.ID;
                    if (fent.ContainerID == 0)
                    {
                        fent.ContainerID = this.ID;
                    }
                    List<UInt32> customerSideCrossingEntities = new List<UInt32>();
                    // CreateContainer builds the nodes from arg and the two points and reports the
                    // new node through cell; additionParts and customerSideCrossingEntities are
                    // handed in empty.
                    CreateContainer(arg, points, ref resultUnitFormat,
                        ref no1, 0, 0, additionParts, ref cell,
                        ref isCloseProcess, customerSideCrossingEntities);
                    if (cell != null)
                    {
                        // A saddle entry returns the new node's ID, but only when that ID resolves
                        // to a FacilityEntity in the database; otherwise 0.
                        if (isSaddle == true && cell.ID > 0)
                        {
                            if (FindEntity(cell.ID) is FacilityEntity)
                            {
                                UInt32 result = cell.ID;
                                GC.KeepAlive(this);
                                return result;
                            }
                            else
                            {
                                GC.KeepAlive(this);
                                return 0;
                            }
                        }
                        else if (isRoute == isFirstRouteEntity)
                        {
                            // In plan mode a route entry whose new entity is a question part gets
                            // the wedge socket folder parts with shape type "B-90" set on the node
                            // and a joint created from it, when that parts ID exists.
                            if (ValleLia.Application.PlanMode == true)
                            {
                                af = FindEntity(cell.ID) as FacilityEntity;
                                if (af != null)
                                {
                                    if (af.IsQuestionParts() == true)
                                    {
                                        PartsID partsID = PartsID.GetWedgeBlackSocketFolderPartsID();
                                        if (partsID != null)
                                        {
                                            cell.SetWorkPath(partsID.FolderFullID);
                                            cell.SetWorkShapeType("B-90"); 
                                            CreateJoint(cell, null, 0, null);
                                        }
                                    }
                                }
                            }
                        }
                        if (isSelectSizeChange == true)
                        {
                            // The single-line case realigns the new node against the main node.
                            // node1 is whichever of cell and the node on the main node's other
                            // side has a non-zero ID. The other moves along the main node's vector
                            // by the axial part of the distance between node1's reverse-route
                            // origin and its own origin, corrected by addfent's offset from its
                            // reverse-route origin; if it then sits on node1's origin it is nudged
                            // 0.2 against the connection vector, trimmed, and addPoint takes its
                            // origin.
                            ContainerNode mainNode = GetNode(resultUnitFormat);
                            if (mainNode != null)
                            {
                                ContainerNode newNode = mainNode.GetMainNodeOfOtherMainNodeSide(cell);
                                ContainerNode node1 = cell;
                                if (newNode != null)
                                {
                                    if (node1.ID == 0)
                                    {
                                        node1 = newNode;
                                        newNode = cell;
                                    }
                                    Point move1 = GetReverseRouteEntityOrignPoint(addfent, addfent.BasePoint);
                                    Point gap = new Point(0, 0, 0);
                                    if (move1.IsNear(addfent.BasePoint) == false)
                                    {
                                        gap = addfent.Vector * (addfent.BasePoint - move1).ComponentsOfVector(addfent.Vector);
                                    }
                                    Point move2 = GetReverseRouteEntityOrignPoint(node1,
                                        node1.Movement.OrignPoint) - (newNode.Movement.OrignPoint - gap);
                                    Point move3 = mainNode.Movement.Vector * (move2).ComponentsOfVector(mainNode.Movement.Vector);
                                    MoveNode(newNode, move3);

                                    if (newNode.Movement.OrignPoint.IsNear(node1.Movement.OrignPoint))
                                    {
                                        Point addV = (-connectItem.Vector) * 0.2;
                                        MoveNode(newNode, addV);
                                    }

                                    TrimNode(newNode);
                                    addPoint = newNode.Movement.OrignPoint;

                                }
                            }
                        }
                        // When the new node cannot change parts and fent's node is not a route,
                        // fent's node has its origin point replaced.
                        if (cell.Movement.CanChangeParts() == false)
                            if (node.Movement.IsRoute() == false)
                                ReplaceOrignPoint(node);
                        //保温をデフォルトで設定する
                        if (fent.IsDefInsulationEnt())
                        {
                            // Default insulation applies only when fent asks for it and the new
                            // entity resolves to a FacilityEntity whose shape type starts with
                            // "B".
                            FacilityEntity insulationEnt = FindEntity(cell.ID) as FacilityEntity;
                            if (insulationEnt != null)
                            {
                                if (insulationEnt.PartsShapeType.StartsWith("B"))
                                {
                                    //デフォルト保温形状はエルボまで
                                    SetCommonAttributeforInsulation(
                                    insulationEnt, fent, null);
                                }
                            }


                        }
                    }
                    // Reached after CreateContainer even when no node came back in cell.
                    return resultUnitFormat;
                }
                // Reached when fent is a measurement port or the route of one.
                GC.KeepAlive(this);
                return 0;
                #endregion
            }
            else
            {
                #region " 取り合いが無い場合の処理 "
                GC.KeepAlive(this);
                return selectID;
                #endregion
            }
        }

        #endregion

        #endregion
    }


}
