/*
 * Builds the roof or plane cover mesh of a rack and measures how much of the rack's axis falls
 * inside nested aggregate zones. It also tests connected ducts and racks against configured
 * minimum lengths, answers route-orientation and tracker queries, and fills the export record
 * array for the rack. Connection items 1 and 2 act as the two ends throughout. IsInversionRoute
 * decides, from their positions and item 1's vector, whether those ends run backwards, and the
 * cover builder, tracker point selection and export all use that result to flip or swap ends. Zone
 * measurement recurses level by level through an AggregateZone and shares one ZoneLinesCache
 * across every zone of a single call. Results accumulate in zone.Sum and, for PropertySaveZone, in
 * per-piece records. GC.KeepAlive(this) before most returns keeps the object reachable until the
 * method's work is done.
 */
using ValleLia.Drawing;
using System;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using System.Security.Policy;
using Line = ValleLia.Math.Line;
using Mesh = ValleLia.Math.Mesh;
using Point = ValleLia.Math.Point;
namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// ラック基幹クラス
    /// </summary>
    public partial class ElRack : ElRackParts, IModifyOnAxis, IRoute, IMeasureWHNotation, IDordeNoExport

    {

        private Primitive GetPrimitiveRackCover(Point s, Point e)
        {
            // The cover is oriented by the end sizes: when both ends have Value1 >= Value2, the
            // rack is taken as lying flat, so Normal is the up direction and YVector the side
            // direction; otherwise YVector is up and -Normal is sideways, and width and height
            // trade roles.
            ChainedItem cs = items[1];
            ChainedItem ce = items[2];
            bool axisZ = cs.Size.Value1 >= cs.Size.Value2 && ce.Size.Value1 >= ce.Size.Value2;


            double horizon = axisZ ? RackWidth : RackHeight;
            double vertical = axisZ ? RackHeight : RackWidth;
            Point TempVectorZ = axisZ ? base.Normal : base.YVector;
            Point TempVectorX = axisZ ? base.YVector : -base.Normal;

            // When the up vector's Z is below 0.001 on a non-vertical rack, both vectors are
            // negated together so the cover goes on the upper face while the side direction keeps
            // the same handedness relative to up.
            if (TempVectorZ.Z < 0.001 && !Vector.IsParallel(Point.ZVector)) { TempVectorZ *= -1; TempVectorX *= -1; }
            // On an inverted route only the side direction is flipped, so the corner order below
            // still winds the same way relative to the travel direction.
            if (IsInversionRoute())
            {
                TempVectorX *= -1;
            }
            // The bend-invert girder flag moves the cover to the opposite face by negating both
            // vectors.
            if (ElRackBendInvertGirderPosition)
            {
                TempVectorZ *= -1;
                TempVectorX *= -1;
            }

           
            // Xvector lifts the start and end from the axis to the top face (half the vertical
            // size). Zvector reaches half the horizontal size to either edge. MoveLing adds 0.001
            // along up so the cover lies just off that face rather than on it.
            Point Xvector = TempVectorZ * (vertical / 2);
            double ZvectXymov = horizon / 2;
            Point Zvector = TempVectorX * ZvectXymov;
            Point MoveLing = TempVectorZ * 0.001;
            // The roof ridge rises at 7 degrees over half the width. For example, a 200 wide rack
            // gives a half width of 100 and a ridge height of about 100 × 0.1228 = 12.28 above the
            // edges.
            double height = System.Math.Tan(Angle.ToRadian(7)) * ZvectXymov;
            Point Mvector = TempVectorZ * height;

            Point s0 = s + Xvector;
            Point e0 = e + Xvector;



            ValleLia.Math.PolygonMesh mesh = new ValleLia.Math.PolygonMesh();

            // The corners are start+side, start−side, end−side and end+side, and this order walks
            // once around the rectangle so the quads below are not self-crossing.
            ValleLia.Math.PolygonMesh.Vertex vS1 = mesh.AddVertex(s0 + Zvector + MoveLing, true);
            ValleLia.Math.PolygonMesh.Vertex vS2 = mesh.AddVertex(s0 - Zvector + MoveLing, true);
            ValleLia.Math.PolygonMesh.Vertex vE1 = mesh.AddVertex(e0 - Zvector + MoveLing, true);
            ValleLia.Math.PolygonMesh.Vertex vE2 = mesh.AddVertex(e0 + Zvector + MoveLing, true);

            // Plane gives one quad. Roof gives two quads that share the raised ridge edge along
            // the centerline, between vSR and vER. For any other cover type the mesh keeps its
            // four vertices but gets no faces. Every edge is flagged invisible, so only the
            // surfaces show.
            if (RackCoverType == RackCoverTypes.Plane)
            {
                mesh.AddFace(vS1, vS2, vE1, vE2, Mesh.FaceEdgeFlags.EdgeInvisible, Mesh.FaceEdgeFlags.EdgeInvisible, Mesh.FaceEdgeFlags.EdgeInvisible, Mesh.FaceEdgeFlags.EdgeInvisible);
            }
            else if (RackCoverType == RackCoverTypes.Roof)
            {
                ValleLia.Math.PolygonMesh.Vertex vSR = mesh.AddVertex(s0 + Mvector + MoveLing, true);
                ValleLia.Math.PolygonMesh.Vertex vER = mesh.AddVertex(e0 + Mvector + MoveLing, true);
                mesh.AddFace(vS1, vSR, vER, vE2, Mesh.FaceEdgeFlags.EdgeInvisible, Mesh.FaceEdgeFlags.EdgeInvisible, Mesh.FaceEdgeFlags.EdgeInvisible, Mesh.FaceEdgeFlags.EdgeInvisible);
                mesh.AddFace(vSR, vS2, vE1, vER, Mesh.FaceEdgeFlags.EdgeInvisible, Mesh.FaceEdgeFlags.EdgeInvisible, Mesh.FaceEdgeFlags.EdgeInvisible, Mesh.FaceEdgeFlags.EdgeInvisible);
            }
            // The math mesh is wrapped in a drawable primitive, and its shading alpha type is set
            // to Hide.
            ValleLia.Primitives.PolygonMesh pmsc = new ValleLia.Primitives.PolygonMesh();
            pmsc.SetShape(mesh);
            pmsc.ShadingAlphaType = ShadingSettings.AlphaTypes.Hide;
            pmsc.HL_NoneCrossLineMeshInEntity = true;
            GC.KeepAlive(this);
            return pmsc;
        }

        /// <summary>
        /// Looks up the neighbour on the given port. Only a straight rack shown as a Box is asked
        /// whether its ridge is hidden on this surface; every other case answers false.
        /// </summary>
        private bool IsHideRidge(short portno, IDrawingSurface drawingSurface)
        {
            ContainerNode node = GetPortNode(portno);
            if (node != null)
            {
                ElRackStraight rs = FindEntity(node.ID) as ElRackStraight;
                if (rs != null)
                {
                    if (rs.ShowType == ShowTypes.Box)
                    {
                        bool hs = rs.IsHideRidgeRack(drawingSurface);
                        GC.KeepAlive(this);
                        return hs;
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// AggregateZone再帰関数の処置内部関数
        /// </summary>
        /// <param name="line"></param>
        /// <param name="zone"></param>
        /// <param name="index"></param>
        private void GetAggregateElRackDivideData(Line line, AggregateZone zone, int index, ZoneLinesCache zoneLinesCache, bool isContainExternal)
        {
            // zone[index] is the zone name at this nesting level, and the string indexer supplies
            // the name that an inner line must carry to count as a match.
            string zoneName = zone[index];
            string lastName = zone[zoneName];

            // Results are cached by zone name plus the segment's two endpoints, so repeated
            // lookups for the same zone and segment during one aggregate pass are computed once. A
            // null cache means the lines are computed every time.
            ZoneLines zoneLines;
            if (zoneLinesCache != null)
            {
                zoneLines = zoneLinesCache.Find(zoneName, line.S, line.E);
                if (zoneLines == null)
                {
                    zoneLines = base.GetZoneInnerLinesWithOutsideLine(zoneName, line.S, line.E, isContainExternal);
                    zoneLinesCache.Add(zoneName, line.S, line.E, zoneLines);
                }
            }
            else
            {
                zoneLines = base.GetZoneInnerLinesWithOutsideLine(zoneName, line.S, line.E, isContainExternal);
            }

            int count = zoneLines.Count;
            if (count > 0)
            {
                //entity  zone 一致
                foreach (ZoneLine zoneLine in zoneLines)
                {
                    // A piece matches when its ZoneName equals lastName, with null and empty
                    // treated as the same.
                    if ((string.IsNullOrEmpty(zoneLine.ZoneName) && string.IsNullOrEmpty(lastName)) || zoneLine.ZoneName == lastName)
                    {
                        Line insectLine = zoneLine.Line;
                        // Zero-length pieces are dropped. A piece that survives is either narrowed
                        // further by recursing with it as the new line at the next level, or
                        // counted once the last level is reached.
                        if (Calc.IsNearZero(insectLine.Length()) == false)
                        {
                            if (index != zone.Count - 1)
                            {
                                GetAggregateElRackDivideData(insectLine, zone, index + 1, zoneLinesCache, isContainExternal);
                            }
                            else
                            {
                                // The last level adds each matching piece to the zone total. For
                                // example, pieces of 300 and 450 raise Sum by 750.
                                double cl = zone.Sum;
                                zone.Sum = insectLine.Length() + cl;

                                // A PropertySaveZone also keeps one record per piece. CenterLength
                                // is the piece measured on the input line, and RealLength is the
                                // piece bounded by the rack's own StartPoint and EndPoint.
                                PropertySaveZone z = zone as PropertySaveZone;
                                if (z != null)
                                {
                                    PropertySaveZoneData data = new PropertySaveZoneData();
                                    data.StartPoint = insectLine.S;
                                    data.EndPoint = insectLine.E;
                                    data.CenterLength = insectLine.Length();

                                    Line realLine = new Line(zoneLine.Line.S, zoneLine.Line.E);

                                    // The rack's ends are projected onto the piece. When they
                                    // overlap it, any piece end whose projection lies on the piece
                                    // is replaced by the rack point itself, so RealLength can
                                    // differ from CenterLength where the measuring line and the
                                    // rack's ends differ. With no overlap, Line.Empty is used.
                                    if (Line.IsCrossOverLine(realLine.S, realLine.E, realLine.Project(StartPoint), realLine.Project(EndPoint)))
                                    {
                                        if (realLine.IsOnLine(realLine.Project(StartPoint)))
                                        {
                                            realLine.S = StartPoint;
                                        }
                                        if (realLine.IsOnLine(realLine.Project(EndPoint)))
                                        {
                                            realLine.E = EndPoint;
                                        }
                                    }
                                    else
                                    {
                                        realLine = Line.Empty;
                                    }

                                    data.RealLength = realLine.Length();

                                    // A record is stored only when at least one of the two lengths
                                    // is not near zero.
                                    if (!Calc.IsNearZero(data.CenterLength) || !Calc.IsNearZero(data.RealLength))
                                    {
                                        z.Add(data);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 各エリアのラック長さをAggregateZonesを使って取得する
        /// </summary>
        /// <param name="zones"></param>
        private void GetAggregateElRackDivideData(AggregateZones zones, bool isLengthCenterElectric, bool isContainExternal)
        {
            // The measuring line is chosen first. With isLengthCenterElectric it is the node's
            // movement line, or, if there is no node, the line between the centers of items 1 and
            // 2. Otherwise it is StartPoint to EndPoint.
            ContainerNode node = GetContainerNode();

            Line line;

            if (isLengthCenterElectric)
            {
                if (node != null)
                {
                    line = node.Movement.GetLine();
                }
                else
                {
                    line = new Line(get_ChainedItem(1).CenterPoint, get_ChainedItem(2).CenterPoint);
                }
            }
            else
            {
                line = new Line(StartPoint, EndPoint);
            }


            // One cache is shared by all zones in this call, so zones that name the same inner
            // zone reuse its split lines.
            ZoneLinesCache zoneLinesCache = new ZoneLinesCache();
            foreach (AggregateZone zone in zones)
            {
                GetAggregateElRackDivideData(line, zone, 0, zoneLinesCache, isContainExternal);
            }

            GC.KeepAlive(this);

        }


        private bool IsZeroRackLengthByInsertTypeName()
        {
            // Returns true only when both ends exist, at least one has the insert type name "オス",
            // the primitive is not displayed, and both ends are connected.
            ChainedItem cs = items[1];
            ChainedItem ce = items[2];

            if (cs != null && ce != null)
            {
                if (cs.InsertTypeName == "オス" ||
                    ce.InsertTypeName == "オス")
                {
                    if (IsDisplayPrimitive() == false && IsBothConnect())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 取り合い接続されたバスダクトの寸法が、取り合い最短値に満たない場合には
        /// </summary>
        /// <returns></returns>
        private bool IsMinimumLengthElBusDuct()
        {
            // Returns false straight away when the busduct auto-division setting is off (it
            // defaults to on), when there is no parts subset, or when the rack counts as
            // zero-length by insert type.
            const string autoDeviSizeName = "StaticSettings.Facility.AutomaticDivisionElBusDuct";
            if (DrawingSettings.GetBoolean(autoDeviSizeName, true) == false)
            {
                GC.KeepAlive(this);
                return false;
            }  //自動分割の場合は何もしない
            PartsSubSet ps = GetPartsSubSet();
            if (ps == null) return false;
            if (IsZeroRackLengthByInsertTypeName() == true) return false;

            const string dataShortest = "StaticSettings.Facility.ShortestOthers";
            // The threshold starts from the shared "others" setting (default 0). Fixed-size
            // busducts replace it with an outdoor key (default 550) or an indoor key (default
            // 430). The IsElSchneiderBusduct branch reads its own key, which defaults to 0.
            double length = DrawingSettings.GetDouble(dataShortest,0);
            if (ps.IsElFixSizeBusduct())
            {
                if (ps.IsElOutdoorBusduct())
                {
                    const string data = "StaticSettings.Facility.ShortestKyodokytecOutdoors";
                    length = DrawingSettings.GetDouble(data,550);
                }
                else
                {
                    const string data = "StaticSettings.Facility.ShortestKyodokytec";
                    length = DrawingSettings.GetDouble(data, 430);
                }
            }
            else if (ps.IsElSchneiderBusduct())
            {
                const string dataSc = "StaticSettings.Facility.ShortestSchneider";
                length = DrawingSettings.GetDouble(dataSc,0);
            }

            GC.KeepAlive(this);

            // The result is true when the threshold exceeds RackLength by more than 0.001. For
            // example, with 430 a length of 429.9 gives true, while 430 gives false.
            return (length > RackLength + 0.001);
        }
        /// <summary>
        /// 取り合い接続された電気ラックの寸法が、取り合い最短値に満たない場合は
        /// </summary>
        /// <returns></returns>
        private bool IsMinimumLengthElRack()
        {
            // Same pattern as the busduct check, but for racks, with one threshold key defaulting
            // to 200.
            const string autoDeviSizeName = "StaticSettings.Facility.AutomaticDivisionElRack";
            if (DrawingSettings.GetBoolean(autoDeviSizeName, true) == false)
            { GC.KeepAlive(this);  return false; }  //自動分割の場合は何もしない
            PartsSubSet ps = GetPartsSubSet();
            if (ps == null) return false;

            const string dataSc = "StaticSettings.Facility.ShortestElRack";
            double length = DrawingSettings.GetDouble(dataSc, 200);

            GC.KeepAlive(this);

            return (length > RackLength + 0.001);
        }
        /// <summary>
        /// 取り合い接続された、電気ダクトの寸法が、取り合い最短値に満たない場合は
        /// </summary>
        /// <returns></returns>
        private bool IsMinimumLengthElDuct()
        {
            // Same pattern for ducts, with a threshold defaulting to 150.
            const string autoDeviSizeName = "StaticSettings.Facility.AutomaticDivisionElDuct";
            if (DrawingSettings.GetBoolean(autoDeviSizeName, true) == false)
            { GC.KeepAlive(this);  return false; }  //自動分割の場合は何もしない
            PartsSubSet ps = GetPartsSubSet();
            if (ps == null) return false;

            const string dataSc = "StaticSettings.Facility.ShortestElDuct";
            double length = DrawingSettings.GetDouble(dataSc,150);

            GC.KeepAlive(this);

            return (length > RackLength + 0.001);
        }
        /// <summary>
        /// 取り合い接続された、電気レースウェイの寸法が、取り合い最短値に満たない場合は
        /// </summary>
        /// <returns></returns>
        private bool IsMinimumLengthElRaceway()
        {
            // Same pattern for raceways, with a threshold defaulting to 150.
            const string autoDeviSizeName = "StaticSettings.Facility.AutomaticDivisionElRaceway";
            if (DrawingSettings.GetBoolean(autoDeviSizeName, true) == false)
            { GC.KeepAlive(this); return false; }  //自動分割の場合は何もしない
            PartsSubSet ps = GetPartsSubSet();
            if (ps == null) return false;

            const string dataSc = "StaticSettings.Facility.ShortestElRaceway";
            double length = DrawingSettings.GetDouble(dataSc,150);

            GC.KeepAlive(this);

            return (length > RackLength + 0.001);
        }
        /// <summary>
        /// エルバスダクトのアウト方向に行ったり来たりするジョイントの座標調整
        /// </summary>
        /// <param name="chains"></param>
        private void SetBusductSJoinerPoint(CEQExportChain[] chains)
        {
            // The loop runs exactly twice. With FI = 1 it checks the parent-side main node, and
            // with FI = 2 the branch-side main node, so FI also selects the export chain for that
            // end.
            ContainerNode parent = GetContainerNode();
            if (parent != null)
            {
                ContainerNode child = parent.GetMainNodeOfParentSide();
                int FI = 1;
                do
                {
                    if (child != null)
                    {
                        // Only a neighbour whose port 2 leads back to this rack is considered.
                        // Joints that are not a RectJoint, or that are busduct boxes, are skipped.
                        if (child.GetPortNo(parent) == 2)
                        {
                            RectJoint rectJoint = FindEntity(child.ID) as RectJoint;
                            if (rectJoint == null || rectJoint.IsRectJointBusductBox())
                            {
                                // A `continue` inside do-while goes straight to the FI < 3 test,
                                // so the child is reassigned here before it.
                                child = parent.GetMainNodeOfBranchSide();
                                FI++;
                                continue;
                            }
                            if (rectJoint.get_ChainedItem(1) != null && rectJoint.get_ChainedItem(2) != null)
                            {
                                // A joint whose two end vectors are parallel and whose ends have
                                // no offset along that vector doubles back on itself. The matching
                                // chain point is then pushed 50 along its own vector.
                                if (rectJoint.get_ChainedItem(1).Vector.IsParallel(rectJoint.get_ChainedItem(2).Vector))
                                {
                                    if ((rectJoint.get_ChainedItem(2).Point - rectJoint.get_ChainedItem(1).Point).ComponentsOfVector(rectJoint.get_ChainedItem(2).Vector).IsNearZero())
                                    {
                                        Point v = chains[FI].Item.Vector * 50;
                                        chains[FI].Item.Point += v;
                                    }
                                }
                            }
                        }
                    }
                    child = parent.GetMainNodeOfBranchSide();
                    FI++;
                } while (FI < 3);

                GC.KeepAlive(this);

            }
            return;
        }
        //エルバスサイドカバーサイズ
        public double GetBusductSideCoverSize()
        {
            // Only fixed-size busducts have a side cover. Its size is read from the property,
            // which defaults to "100"; every other rack returns 0.
            if (IsElFixSizeBusduct())
            {
                double value = GetPropertyValue("サイドカバーサイズ", "100").ToDouble();

                GC.KeepAlive(this);
                return value;
            }

            GC.KeepAlive(this);

            return 0;
        }





        public bool IsHideRidgePoint(Point point, IDrawingSurface drawingSurface)
        {
            // Hide areas are kept per viewport ID. The answer is false when there are no areas,
            // none for this viewport, or the list is null.
            if (HideAreas != null)
            {
                if (HideAreas.ContainsKey(drawingSurface.ViewportID))
                {
                    HideAreaList areaList = HideAreas[drawingSurface.ViewportID];
                    if (areaList != null)
                    {
                        bool flg = areaList.IsHide(point);
                        GC.KeepAlive(this);
                        return flg;
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }



        #region IRoute

        /// <summary>
        /// 取り合い数
        /// </summary>
        public override int GetElRackChainedCount()
        {
            // A rack always has exactly two connection ends, items 1 and 2.
            return 2;
        }

        public override bool IsSizeSwap()
        {
            // Returns true when the rack itself is not vertical but its YVector is, meaning the
            // section stands on its side and width and height are read swapped.
            bool result = Vector.IsParallel(Point.ZVector) == false && YVector.IsParallel(Point.ZVector) == true;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 水平状態かどうか
        /// </summary>
        /// <returns></returns>
        public override bool IsFlatRoute()
        {
            if (ChainedItems != null)
            {
                if (ChainedItems.Count > 1)
                {
                    // A route counts as flat when the Z values of ends 1 and 2 are nearly equal.
                    if (ChainedItems[1].Point.Z.IsNearValue(ChainedItems[2].Point.Z))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        public override bool IsVerticalRoute()
        {
            if (ChainedItems != null)
            {
                if (ChainedItems.Count > 1)
                {
                    // A route counts as vertical when the absolute Z of item 1's vector is nearly
                    // 1.
                    if ((System.Math.Abs(ChainedItems[1].Vector.Z)).IsNearValue(1))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }
        public bool IsInversionRoute(bool edgeChack)
        {
            if (ChainedItems != null)
            {
                if (ChainedItems.Count > 1)
                {
                    // temp points from end 2 to end 1. Coincident ends are never treated as
                    // inverted.
                    Point item0 = ChainedItems[2].Point;
                    Point temp = ChainedItems[1].Point - item0;

                    if (temp.IsNear())
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    // The route is inverted when item 1's vector has a negative component along
                    // end2→end1, meaning it faces toward end 2. For example, ends at (0,0,0) and
                    // (1000,0,0) with vector (1,0,0) give a component of -1, so the result is
                    // true.
                    if (temp.UnitVector().ComponentsOfVector(ChainedItems[1].Vector) < 0)
                    {
                        // With edgeChack set, a connected end on either side cancels the
                        // inversion.
                        if (edgeChack && (ChainedItems[1].ConnectEnd || ChainedItems[2].ConnectEnd))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsInversionRoute()
        {
            return IsInversionRoute(false);
        }

        ///配管作成用
        //0:取り合い座標なし
        //1:parent取り合い座標セット (出口座標)
        //2:child取り合い座標セット (出口座標)
        //-1:parent取り合い座標セット (入口座標)
        //-2:child取り合い座標セット (入口座標)
        public bool GetPipeCreateTrackerPoint(ref short no, ref Point point)
        {
            // Succeeds only when exactly one end is connected. no becomes 1 for end 1 or 2 for end
            // 2; this method sets only these two codes. The point is the connected end's point, or
            // the other end's point when the route is inverted. On failure, both refs are left
            // unchanged.
            ChainedItem cs = items[1];
            ChainedItem ce = items[2];
            if (cs != null && ce != null)
            {
                bool cskn = cs.ConnectEnd;
                bool cekn = ce.ConnectEnd;

                if (cskn != cekn)
                {
                    if (cskn && cekn == false)
                    {
                        no = 1;
                        if (IsInversionRoute())
                        {
                            point = ce.Point;
                        }
                        else
                        {
                            point = cs.Point;
                        }

                        return true;
                    }
                    else if (cskn == false && cekn)
                    {
                        no = 2;
                        if (IsInversionRoute())
                        {
                            point = cs.Point;
                        }
                        else
                        {
                            point = ce.Point;
                        }

                        return true;
                    }
                }
            }
            return false;

        }

        public string GetMoveTrackerCommand(IDrawingSurface drawingSurface)
        {
            string moveAngle = "";
            //↑右クリックメニューに命令送信するためのコマンドー
            //オリジナル記述-0105-1-|-0-|-180
            //ビュー軸処置記述   0                                 -180
            //以下のタイプを追加
            //Globalからのビュー軸処置
            //0---------------0-0-90

            ChainedItem cs = get_ChainedItem(1);
            ChainedItem ce = get_ChainedItem(2);
            // The axis comes from the node's movement line when a node exists; otherwise it runs
            // between the end centers.
            Line axisLine = new Line(cs.CenterPoint, ce.CenterPoint);

            ContainerNode selfNode = GetContainerNode();
            if (selfNode != null)
            {
                axisLine = selfNode.Movement.GetLine();
            }
            Matrix tempMat = drawingSurface.TransformMatrix;
            Matrix trnMat = drawingSurface.TransformReverseMatrix;

            Point trnUpZVec = Point.ZVector * trnMat;

            Viewport vp = Database.Viewports[drawingSurface.ViewportID];
            // Viewports whose base axis is Global measure the axis without the view transform.
            if (vp != null && vp.BaseAxis == ValleLia.Math.View.Axis.Global)
            {
                tempMat = Matrix.Identity;
            }

            Point tempVectorC = axisLine.Vector * tempMat;
            // An axis that looks vertical in the view yields the empty string. Otherwise the
            // command is "||" + (angle + 90) + "|" + second angle.
            if (tempVectorC.IsParallel(Point.ZVector) == false)
            {
                double mvangle = tempVectorC.AngleXY();
                double angleDeg2 = 180;

                // When the view's up is Z, the default second angle is 180. A parent route whose
                // direction differs supplies the angle instead, minus 90, so the first field
                // equals the parent's XY angle. When the view's up is not Z, the fields become 0
                // and 90. For example, an axis AngleXY of 30 with no parent override gives
                // "||120|180".
                if (trnUpZVec.IsParallel(Point.ZVector))
                {
                    ContainerNode nodeParent = GetContainerParentRouteNode();
                    if (nodeParent != null)
                    {
                        Point tempVectorP = nodeParent.Movement.Vector * tempMat;
                        if (tempVectorP.IsParallel(Point.ZVector) == false)
                        {
                            if (tempVectorP.IsNear(tempVectorC) == false)
                            {
                                mvangle = tempVectorP.AngleXY() - 90;
                            }
                        }
                    }
                }
                else
                {
                    mvangle = -90;
                    angleDeg2 = 90;
                }
                double angleDeg1 = mvangle + 90;
                moveAngle = "||" + angleDeg1.ToString() + "|" + angleDeg2.ToString();

            }

            GC.KeepAlive(this);

            return moveAngle;
        }
        #endregion



        #region CEQ

        /// <summary>
        /// ValvavanCAD文字列から国土形式文字列に変換
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static string GetCEQELWorkPurpose(string s)
        {
            // Maps the two named work types to "1" and "3"; any other text gives "9".
            switch (s)
            {
                case "蛍光灯":
                    return "1";
                case "コンセント":
                    return "3";
                default:
                    return "9";


            }
        }
        private static string GetCEQELFacilityPurpose(string s)
        {

            // Only codes "1" and "3" carry through unchanged; every other code, listed or not,
            // gives "".
            switch (s)
            {
                case "1":  //照明
                    return "1";
                case "2":   //情報
                    return "";
                case "3":   //動力
                    return "3";
                case "4":  //特別
                    return "";
                case "5":  //防災
                    return "";

            }
            return "";
        }
        /// <summary>
        /// JETRodのパラメータを書き換える
        /// </summary>
        /// <param name="item"></param>
        public static bool CEQElectric_SetParameter(CEQItem item)
        {
            bool flg = false;

            // Only the four listed BE codes are rewritten, and the return value tells the caller
            // whether one matched.
            if (item.BECode == "B0101" || item.BECode == "B0201" ||
                item.BECode == "C0101" || item.BECode == "D0101")
            {
                flg = true;
                CEQFacilityItem fc = item.Facility;

                // The base point becomes connect item 0. The major vector is recomputed from item
                // 0 to item 1 only when the points differ; otherwise the existing value is kept.
                // The two connect vectors then point outward in opposite directions along it.
                fc.NodeBasePoint = fc.ConnectItems[0].Point;
                CEQConnectItem[] CItems;
                CItems = item.Facility.ConnectItems;
                if (CItems[1].Point != CItems[0].Point)
                {
                    CItems = item.Facility.ConnectItems;
                    item.Facility.MajorVector = (CItems[1].Point - CItems[0].Point).UnitVector();
                }

                item.Facility.ConnectItems[0].Vector = item.Facility.MajorVector * -1;
                item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
            }
            return flg;
        }
        public override string[] GetCEQFormat(CEQExportFile ceqFile)
        {

            // Nothing is exported for a rack whose primitive is not displayed, or when the base
            // format is null.
            if (IsDisplayPrimitive() == false)
            {
                return null;
            }

            string[] format = GetCEQFormatBase(ceqFile);
            if (format == null) return null;


            string purpose = GetPurposeName();
            CEQExportChain[] chains = GetCEQExportChains(ceqFile);

            // The busduct joiner adjustment runs before the swap below, because it addresses
            // chains by the neighbour's side (1 = parent side, 2 = branch side).
            if (IsElBusduct())
            {
                SetBusductSJoinerPoint(chains);
            }
            // For an inverted route, chains 1 and 2 are swapped so the record runs from start to
            // end in travel direction, and every later field reads the swapped order.
            if (IsInversionRoute())
            {
                //方向をそろえる
                CEQExportChain chain = chains[1];
                chains[1] = chains[2];
                chains[2] = chain;
            }

            string[] beCode = GetCEQBeCode(ceqFile);
            format[4] = beCode[0];
            format[5] = beCode[1];
            string w = ("W=") + chains[1].Item.Size.W;
            format[6] = w;
            string h = ("H=") + chains[1].Item.Size.H;
            format[7] = h;
            bool reverseSize = false;
            // For D1 records, the orientation vector is Normal when Value1 >= Value2. Otherwise it
            // is YVector, the W and H labels trade values, and reverseSize is set for field 32.
            if (format[4] == "D1")
            {
                Point vector = new Point();
                if (chains[1].Item.Size.Value1 >= chains[1].Item.Size.Value2)
                {
                    vector = Normal;
                }
                else
                {
                    vector = YVector;
                    reverseSize = true;
                    string sh = ("H=") + chains[1].Item.Size.W;
                    format[6] = sh;
                    string sw = ("W=") + chains[1].Item.Size.H;
                    format[7] = sw;
                }
                // As in the cover builder, a non-vertical rack whose vector has Z below 0.001 is
                // flipped so it points upward.
                if (Point.ZVector.IsParallel(Vector) == false && vector.Z < 0.001)
                {
                    vector *= -1;
                }
                string v = "V=" + vector.ToCEQString();
                format[8] = v;
            }
            else
            {
                format[8] = "0";
            }


            format[9] = "0";
            format[10] = "0";
            format[11] = "0";
            format[11] = "0";
            format[12] = "0";
            format[13] = "0";
            format[14] = "0";
            format[15] = "0";
            format[16] = "0";
            format[17] = "0";
            format[18] = "0";
            format[19] = "0";
            format[20] = "0";
            format[21] = "0";
            format[22] = "0";
            format[23] = "0";
            format[24] = "";
            format[25] = "0";
            // Field 26 is the start point, fields 27 and 28 are the two chains, and field 31 is
            // the unit direction from chain 1 to chain 2.
            format[26] = GetCEQPoint(ceqFile, chains[1].Item.Point);
            format[27] = GetCEQFormatChains(ceqFile, chains[1]);
            format[28] = GetCEQFormatChains(ceqFile, chains[2]);
            format[29] = "0";
            format[30] = "0";
            Point dirV = (chains[2].Item.Point - chains[1].Item.Point).UnitVector();
            format[31] = dirV.ToCEQString();
            // Field 32 is chain 2's Normal or YVector, negated, depending on whether the sizes
            // were swapped above.
            if (reverseSize)
            {
                Point v3 = chains[2].Item.Normal * -1;
                format[32] = v3.ToCEQString();
            }
            else
            {
                Point v3 = chains[2].Item.YVector * -1;
                format[32] = v3.ToCEQString();
            }

            format[33] = GetCEQELWorkCode();
            format[34] = "0";
            format[35] = "0";
            // File versions below 7 write "0" in field 36; later versions leave it empty.
            if (ceqFile.FileVersion < 7)
            {
                format[36] = "0";
            }
            else
            {
                format[36] = "";
            }

            GC.KeepAlive(this);
            return format;
        }

        public override ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore, ref bool reverse)
        {

            // reverse is only ever set to true here, never reset, so a caller's true passes
            // through. It turns true when the previous node sits on chain 1 while walking from the
            // parent, or on chain 2 while walking from the child.
            CEQExportChain[] chains = GetCEQNodeChains();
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
                    if (isParent == false)
                    {
                        reverse = true;
                    }
                }
            }
            // The two neighbour nodes are returned in chain order, or in reverse order when
            // reverse is true.
            ContainerNode[] array = new ContainerNode[2];
            if (reverse == false)
            {
                array[0] = chains[1].Node;
                array[1] = chains[2].Node;
            }
            else
            {
                array[0] = chains[2].Node;
                array[1] = chains[1].Node;
            }

            GC.KeepAlive(this);

            return array;
        }
        #endregion
    }
}
