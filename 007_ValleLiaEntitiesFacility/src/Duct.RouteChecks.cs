/*
 * Holds the route, display and linkage checks for a duct whose two route ends are the chained
 * items at index 1 and 2. IsInversionRoute compares item 1's direction with the line between the
 * two end points. IsDisplayPrimitive, GetPipeCreateTrackerPoint and GetPrimitivesOverLapCross use
 * that result together with each end's ConnectEnd flag to decide what to draw or where to put a
 * tracker. Other methods walk the container-node graph around the duct: to find the hidden side
 * from neighbouring duct joints, to collect diffusers reached through neck branches, and to decide
 * whether a neck shows a creation tracker. ReverseMeasure rewrites the link parameters of measure
 * entities so they still point at the same physical spots after the duct is reversed. Most methods
 * call GC.KeepAlive(this) just before returning, which keeps the instance reachable up to that
 * point.
 */
using System;
using System.Collections.Generic;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
	[Serializable]
	public partial class Duct : FacilityEntity, IMeasure, IMeasureWHNotation, IRoute, IReverse, IModifyOnAxis, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
    {

		#region ダクトルートチェック系
		/// <summary>
		/// ダクトルートが鉛直上方であるかの検査
		/// </summary>
		/// <returns></returns>
		public override bool IsVerticalRoute()
		{
            // Only the direction vector of chained item 1 is checked. A vector such as (0,0,-1)
            // has |Z| = 1 within the tolerance of Calc.IsNearValue, so a route going straight down
            // also counts as vertical. With fewer than two chained items the result is false.
            if(ChainedItems != null && ChainedItems.Count > 1)
            {
                // Taking the absolute value makes upward and downward routes give the same result.
                if(Calc.IsNearValue(System.Math.Abs(ChainedItems[1].Vector.Z), 1.0))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
		}
		/// <summary>
		/// ダクトルートが折り返しのルートであるか。
		/// </summary>
		/// <param name="edgeChack">Connect極に対しても判定する場合はtrue</param>
		/// <returns></returns>
		public bool IsInversionRoute(bool edgeChack)
		{
			// The Count > 1 guard is followed by reads of indices 1 and 2. point1 is item 1's
			// direction vector, not a position. v runs from item 2's point to item 1's point.
			if (ChainedItems != null && ChainedItems.Count > 1)
			{
				Point point1 = ChainedItems[1].Vector;
				Point point2 = ChainedItems[2].Point;
				Point v = ChainedItems[1].Point - point2;
				// When the two end points coincide there is no direction to compare against, so a
				// zero-length duct is never reported as inverted.
				if (v.IsNear())
				{
                    GC.KeepAlive(this);
                    return false;
                }
				Point unitVector = v.UnitVector();
                // The route counts as inverted when item 1's Vector has a negative component along
                // the unit vector from item 2's point to item 1's point. That means item 1's
                // direction disagrees with the order of the two end points.
                if(unitVector.ComponentsOfVector(point1) < 0.0)
                {
                    // With edgeChack set, an inverted route that touches a Connect end at either
                    // end is reported as not inverted. The parameterless overload passes false, so
                    // it ignores Connect ends.
                    if (edgeChack)
                    {
                        if (ChainedItems[1].ConnectEnd || ChainedItems[2].ConnectEnd)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
		}
        /// <summary>
		/// ダクトルートが折り返しのルート（Connect極は考慮外）であるか。
        /// </summary>
        /// <returns></returns>
        public bool IsInversionRoute()
        {
            // Callers in this class use this overload, so their inversion test does not consider
            // Connect ends by itself. They check ConnectEnd separately where they need it.
            return IsInversionRoute(false);
        }
        #endregion

        /// <summary>
        /// 配管、ダクトの描画チェック
        /// </summary>
        /// <param name="spaceCheck">直線長チェック</param>
        /// <returns></returns>
        public override bool IsDisplayPrimitive(bool spaceCheck)
        {
            // This method reads the items array, not ChainedItems. If either end item is missing
            // it returns true, so the duct is still drawn. A zero-length duct returns false.
            ChainedItem ci1 = items[1];
            ChainedItem ci2 = items[2];
            if (ci1 != null && ci2 != null)
            {
                double len = ci1.Point.Distance(ci2.Point);
                if (!Calc.IsNearZero(len))
                {
                    // A duct of nonzero length is hidden only when it is inverted and at least one
                    // of its ends is a Connect end. Every other duct of nonzero length is shown.
                    if (IsInversionRoute() && (ci1.ConnectEnd || ci2.ConnectEnd))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
		/// 配管作成用トラッカーの位置を取得
        /// </summary>
        /// <param name="no"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool GetPipeCreateTrackerPoint(ref short no, ref Point point)
        {
            // A position is produced only when exactly one end is a Connect end. When both or
            // neither are Connect ends, false is returned and the ref arguments are left
            // unchanged.
            ChainedItem ci1 = items[1];
            ChainedItem ci2 = items[2];
            if (ci1 != null && ci2 != null)
            {
                bool ce1 = ci1.ConnectEnd;
                bool ce2 = ci2.ConnectEnd;
                if (ce1 != ce2)
                {
                    // no is the index of the Connect end. The point normally belongs to that same
                    // end but moves to the opposite end when the route is inverted. Example: ce1 =
                    // true and ce2 = false on a normal route gives no = 1 and point = ci1.Point.
                    // On an inverted route it gives no = 1 and point = ci2.Point.
                    if (ce1 && !ce2)
                    {
                        no = 1;
                        if (IsInversionRoute())
                        {
                            point = ci2.Point;
                        }
                        else
                        {
                            point = ci1.Point;
                        }
                        return true;
                    }
                    else if (!ce1 && ce2)
                    {
                        no = 2;
                        if (IsInversionRoute())
                        {
                            point = ci1.Point;
                        }
                        else
                        {
                            point = ci2.Point;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// ドラッグ中のトラッカーに追加するアイコンの情報を取得
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        public string GetMoveTrackerCommand(IDrawingSurface drawingSurface)
        {
            // The empty string is returned when the duct, as seen in the view, runs parallel to
            // the Z axis, so no icon is added in that case.
            string cmd = "";
            ChainedItem ci1 = get_ChainedItem(1);
            ChainedItem ci2 = get_ChainedItem(2);
            // The line between the two end centres is only a fallback. When the duct has a
            // container node, that node's movement line replaces it.
            Point p1 = ci1.CenterPoint;
            Point p2 = ci2.CenterPoint;
            Line line1 = new Line(p1, p2);
            ContainerNode cn = GetContainerNode();
            if (cn != null)
            {
                line1 = cn.Movement.GetLine();
            }
            // tm maps world coordinates into view coordinates. norm is the view's Z axis carried
            // back into world coordinates, so it is parallel to world Z only when the view looks
            // along Z.
            Matrix tm = drawingSurface.TransformMatrix;
            Matrix itm = drawingSurface.TransformReverseMatrix;
            Point norm = Point.ZVector * itm;

            var vp = Database.Viewports[drawingSurface.ViewportID];
            // In a viewport whose base axis is XY, tm is replaced by the identity, so the
            // direction is measured in world XY rather than in transformed view coordinates.
            if (vp != null && vp.BaseAxis == ValleLia.Math.View.Axis.AxisXY)
            {
                tm = Matrix.Identity;
            }

            Point v1 = line1.Vector * tm;
            Point pz1 = Point.ZVector;
            if (!v1.IsParallel(pz1))
            {
                // By default the first angle is the duct's own angle in the XY plane and the
                // second angle is 180.
                double agl0 = v1.AngleXY();
                double agl2 = 180;
                Point pz2 = Point.ZVector;
                // When the view does not look along world Z, the angles are fixed at -90 and 90
                // whatever the duct's direction.
                if (!norm.IsParallel(pz2))
                {
                    agl0 = -90;
                    agl2 = 90;
                }
                else
                {
                    // In a view along Z, the parent route node's direction is used instead of the
                    // duct's own direction, but only when that direction is not parallel to Z and
                    // differs from the duct's direction. It is rotated by -90.
                    ContainerNode cnp = GetContainerParentRouteNode();
                    if (cnp != null)
                    {
                        Point v2 = cnp.Movement.Vector * tm;
                        Point pz3 = Point.ZVector;
                        if (!v2.IsParallel(pz3) && !v2.IsNear(v1))
                        {
                            agl0 = v2.AngleXY() - 90;
                        }
                    }
                }
                // The command has the form "||" + (agl0 + 90) + "|" + agl2. Example: a duct along
                // X in a plan view with no usable parent gives agl0 = 0 and the command
                // "||90|180". Any view not along Z gives "||0|90".
                double agl1 = agl0 + 90;
                string comma = "|";
                cmd = "||" + agl1 + comma + agl2;
            }
            GC.KeepAlive(this);
            return cmd;
        }

        /// <summary>
        /// 風速によるルートの色変えの確認
        /// </summary>
        /// <returns></returns>
        public bool CheckCalculation()
		{
            string xname;
			double maxvalue;
			// High-pressure duct folders use the "Hi" limit, with a default of 20. Every other
			// duct, including one with a null PartsID, uses the "Lo" limit, with a default of 15.
			if(PartsID != null && PartsID.IsHighPressureDuctFolder())
			{
				string namevelocity = "StaticSettings.Facility.Calculation.MaxVelocity.Duct.Hi";
				maxvalue = Application.Settings.GetDouble(namevelocity, 20);
			}
			else
			{
				string namevelocity = "StaticSettings.Facility.Calculation.MaxVelocity.Duct.Lo";
				maxvalue = Application.Settings.GetDouble(namevelocity, 15);
			}
			xname = "StaticSettings.Facility.Calculation.UseCircleSize";
			// The UseCircleSize setting, which defaults to true, chooses between the
			// round-equivalent velocity AirCircleVelocity and AirVelocity.
			if (Application.Settings.GetBoolean(xname, true))
			{
                // Reaching the limit already counts as failing. With the default low limit of 15,
                // a velocity of exactly 15.0 returns false, while 14.9 returns true.
                if ((AirCircleVelocity >= maxvalue))
                {
                    return false;
                }
			}
			else
			{
                if ((AirVelocity >= maxvalue))
                {
                    return false;
                }
			}
            return true;
        }

        /// <summary>
        /// サーチ名に応じた方向ベクトルの取得
        /// </summary>
        /// <param name="searchName">サーチ名</param>
        /// <returns></returns>
        public Point GetSearchPropertyNameVector(string searchName)
        {
            // A missing item 1 gives Point.Empty. searchName must not be null, because Contains is
            // called on it directly.
            ChainedItem ci = items[1];
            if (ci == null)
            {
                GC.KeepAlive(this);
                return Point.Empty;
            }
            // string.Contains is ordinal and case-sensitive. Only names containing "Right" or
            // "Left" with that exact casing get the item's YVector. Every other name gets its
            // Normal.
            if (!searchName.Contains("Right") && !searchName.Contains("Left"))
            {
                GC.KeepAlive(this);
                return ci.Normal;
            }
            GC.KeepAlive(this);
            return ci.YVector;
        }
        /// <summary>
        /// ダクトと接続口が接続できるかをBoxサイズで判断
        /// </summary>
        /// <param name="ductItem"></param>
        /// <param name="connectItem"></param>
        /// <returns></returns>
        public static bool CEQ_CanConnect(CEQItem ductItem, CEQConnectItem connectItem)
        {
            // The shape box is built only once, from the facility's data, and is stored back on
            // ductItem.Duct.ShapeBox so that later calls reuse it. Building it needs at least two
            // facility connect items, because the depth is the distance between connect items 0
            // and 1.
            if(ductItem.Duct.ShapeBox.IsEmpty())
            {
                ductItem.Duct.ShapeBox.Center = ductItem.Facility.ConnectItems[0].Point;
                ductItem.Duct.ShapeBox.Normal = ductItem.Facility.MajorVector;
                ductItem.Duct.ShapeBox.Vector = ductItem.Facility.MinorVector;
                // Width and height come from the shape data values "WA" and "HA". Connect item 0
                // becomes the box centre.
                ductItem.Duct.ShapeBox.Width = ductItem.Duct.ShapeDatas.get_Double("WA");
                ductItem.Duct.ShapeBox.Height = ductItem.Duct.ShapeDatas.get_Double("HA");
                var citems = ductItem.Facility.ConnectItems;
                ductItem.Duct.ShapeBox.Depth = citems[0].Point.Distance(citems[1].Point);
            }
            Box bx = ductItem.Duct.ShapeBox;
            // Only planes 2 to 5 of the box are tested. A plane counts only when the line from the
            // connect point along the connect vector crosses it at the connect point itself, so
            // the connect point must lie on one of those four faces.
            for(int pmn = 2; pmn < 6; pmn++)
            {
                Point p = new Point();
                Rectangle pl = bx.get_Plane(pmn);
                if(pl.GetCrossPoint(connectItem.Point, connectItem.Vector, ref p))
                {
                    // If the cross point is found but lies away from the connect point, the loop
                    // moves on to the next plane. false is returned only after all four planes
                    // fail.
                    if(connectItem.Point.IsNear(p))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// IFC出力時のshapeIDを取得
        /// </summary>
        /// <returns></returns>
        public override string GetIfcShapeID()
        {
            // The parts item is used only as a presence check. When it is missing, the ID is the
            // empty string.
            string shape = "";
            PartsItem pi = GetPartsItem();
            if (pi != null)
            {
                string comma = "|";
                string comma2 = "|";
                string comma3 = "|";
                // The parts of the ID are joined with "|". Example: sizes 300 and 200 with a real
                // length of 1500 give FullID followed by "|300|200|1500".
                shape = PartsID.FullID + comma3 + Size.Value1 + comma2 + Size.Value2 + comma + LengthRealLines;
            }
            GC.KeepAlive(this);
            return shape;
        }
        /// <summary>
        /// ダクト側面（うち色付き面の面合わせ・ラジアスを除く）が隠れる向きの取得
        /// </summary>
        /// <returns></returns>
        public EqualSideFlag GetEqualSide()
        {
            // parselist records the nodes already looked at, starting with this duct's own node.
            // Without a container node the result is always None.
            EqualSideFlag esi = EqualSideFlag.None;
            ContainerNode cni = ContainerNode;
            if (cni == null) return EqualSideFlag.None;
            List<ContainerNode> parselist = new List<ContainerNode>();
            parselist.Add(cni);

            if (cni.Parent != null)
            {
                // The first pass goes through the nodes found from the parent side. cni is
                // appended to the end of that list, so the loop breaks once it reaches this duct's
                // own node, which parselist already holds.
                List<ContainerNode> tlist = cni.Parent.GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(cni);
                if (tlist != null && tlist.Count > 0)
                {
                    // 調べる方向にダクトがある場合は調べない
                    tlist.Add(cni);
                    foreach (ContainerNode tn in tlist)
                    {
                        if (parselist.Contains(tn))
                        {
                            break;
                        }
                        if (tn.ID > 0)
                        {
                            // A node is a candidate when its shape type is "S(H)", or when it is a
                            // T whose port-1 or port-2 neighbour belongs to the same list. Nodes
                            // with an ID of 0 or less are recorded and skipped.
                            if (tn.Movement.ShapeType == "S(H)"
                                || (tn.IsShapeT() && (tlist.Contains(tn.GetNodeOfPortNoSide(1)) || tlist.Contains(tn.GetNodeOfPortNoSide(2)))))
                            {
                                // A candidate that resolves to a DuctJoint decides the result
                                // through its own GetEqualSide. The first non-None answer ends the
                                // pass. A joint that answers None is not added to parselist.
                                if (FindEntity(tn.ID) is DuctJoint connectjoint)
                                {
                                    esi = connectjoint.GetEqualSide();
                                    if (esi != EqualSideFlag.None)
                                    {
                                        break;
                                    }
                                    continue;
                                }
                                else
                                {
                                    // A candidate that is not a DuctJoint is recorded as visited
                                    // so that the second pass skips it.
                                    parselist.Add(tn);
                                    continue;
                                }
                            }
                        }
                        parselist.Add(tn);
                    }
                }
                // The second pass goes the other way, from this node away from its parent. It does
                // not run at all once the first pass has found a side, because of the esi check at
                // the top of the loop.
                List<ContainerNode> mlist = cni.GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(cni.Parent);
                if (mlist != null && mlist.Count > 0)
                {
                    // 調べる方向にダクトがある場合は調べない
                    foreach (ContainerNode tn in mlist)
                    {
                        if (esi != EqualSideFlag.None)
                        {
                            break;
                        }

                        // Nodes already seen in the first pass are skipped here rather than ending
                        // the loop, so the walk can carry on past them.
                        if (parselist.Contains(tn))
                        {
                            continue;
                        }
                        if (tn.ID > 0)
                        {
                            if (tn.Movement.ShapeType == "S(H)"
                                || (tn.IsShapeT() && (mlist.Contains(tn.GetNodeOfPortNoSide(1)) || mlist.Contains(tn.GetNodeOfPortNoSide(2)))))
                            {
                                if (FindEntity(tn.ID) is DuctJoint connectjoint)
                                {
                                    esi = connectjoint.GetEqualSide();
                                    if (esi != EqualSideFlag.None)
                                    {
                                        break;
                                    }
                                    continue;
                                }
                                else
                                {
                                    parselist.Add(tn);
                                    continue;
                                }
                            }
                        }
                        parselist.Add(tn);
                    }
                }
            }
            GC.KeepAlive(this);
            return esi;
        }

        /// <summary>
        /// フランジ付きダクトの判定
        /// </summary>
        /// <returns></returns>
        public bool IsFlangeDuct()
        {
            // PartsID must be non-null here, because it is dereferenced without a check.
            bool b = PartsID.IsFlangeDuct();
            GC.KeepAlive(this);
            return b;
        }
        /// <summary>
        /// 片引きダクトの判定
        /// </summary>
        /// <returns></returns>
        public bool IsTdcDuct()
        {
            bool b = PartsID.IsTdcDuct();
            GC.KeepAlive(this);
            return b;
        }

        /// <summary>
        /// 重なり交差表示のプリミティブを取得
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        public Primitives.Primitives GetPrimitivesOverLapCross(IDrawingSurface drawingSurface)
        {
            // Plan mode, a missing parts item, a parts item with neither parts nor property data,
            // or a missing end item all produce an empty collection.
            Primitives.Primitives primitives = new Primitives.Primitives();
            if (Application.PlanMode)
            {
                GC.KeepAlive(this);
                return primitives;
            }
            PartsItem pti = GetPartsItem();
            if (pti != null)
            {
                if (pti.Parts.Count > 0 || !(pti.IsEmptyPropertyDatas()))
                {
                    ChainedItem item1 = items[1];
                    ChainedItem item2 = items[2];
                    if (item1 != null && item2 != null)
                    {
                        bool inRoute = IsInversionRoute();
                        // For a vertical neck, overlap-cross primitives are drawn only when the
                        // route is inverted, and the length check below is not reached.
                        if (IsVerticalNeck(drawingSurface, item1, item2))
                        {
                            if (inRoute)
                            {
                                primitives = GetOverLapCrossPrimitives(drawingSurface);
                            }
                            return primitives;
                        }

                        Point np = item1.Point - item2.Point;
                        if (!Calc.IsNearZero(np.Length()))
                        {
                            if (inRoute)
                            {
                                // An inverted duct whose ends differ in ConnectEnd draws nothing,
                                // because IsDisplayPrimitive hides such ducts. An inverted duct
                                // with both or neither ends connected draws the overlap-cross
                                // primitives.
                                if (item1.ConnectEnd != item2.ConnectEnd)
                                {
                                    GC.KeepAlive(this);
                                    return primitives;
                                }
                                else
                                {
                                    primitives = GetOverLapCrossPrimitives(drawingSurface);
                                }
                            }
                            else
                            {
                                // A non-inverted duct draws them only when it is at minimum
                                // length, is not in initial point-creation mode and is not a neck.
                                // The flange type must also either be disabled or be something
                                // other than Flange0 for this viewport.
                                if (IsMinimumLengthDuct() && drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.InitCreatePoint && !IsNeck())
                                {
                                    if (!(EnablePropertyFlangeType) || get_FlangeType(drawingSurface.ViewportID) != FacilityEntity.FlangeTypeFlag.Flange0)
                                    {
                                        primitives = GetOverLapCrossPrimitives(drawingSurface);
                                    }
                                }
                            }
                            return primitives;
                        }
                        // A zero-length duct falls through to here and returns an empty
                        // collection.
                        GC.KeepAlive(this);
                        return primitives;
                    }
                    GC.KeepAlive(this);
                    return primitives;
                }
            }
            GC.KeepAlive(this);
            return primitives;
        }
        /// <summary>
        /// 垂直ダクトの単線表示プリミティブを取得
        /// （マーク非表示の縮尺では点表示、それ以外は断面マーク表示）
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="routenode"></param>
        /// <returns></returns>
        public Primitives.Primitives GetPrimitivesSingleVertical(IDrawingSurface drawingSurface, ContainerNode routenode)
        {
            // Missing parts data or a missing end item returns the question-mark primitives rather
            // than an empty collection. That lets the caller tell unusable data apart from a duct
            // that simply has nothing to draw.
            PartsItem pti = GetPartsItem();
            if (pti != null)
            {
                if (pti.Parts.Count > 0 || !(pti.IsEmptyPropertyDatas()))
                {
                    ChainedItem item1 = items[1];
                    ChainedItem item2 = items[2];
                    if (item1 != null && item2 != null)
                    {
                        Primitive pr;
                        // The view's Z axis is carried back into world coordinates. A duct drawn
                        // as a single point or mark must run along this viewing direction.
                        Point normalVector = Point.ZVector * drawingSurface.TransformReverseMatrix;
                        Primitives.Primitives primitives = new Primitives.Primitives();
                        // When single depiction is not allowed, the duct is a neck, or item 2's
                        // direction is not parallel to the viewing direction, an empty collection
                        // is returned.
                        if (canSingleDepiction(drawingSurface) && !IsNeck())
                        {
                            bool isVertical = false;
                            if (item2.Vector.IsParallel(normalVector, ref isVertical))
                            {
                                // At a scale where marks are hidden, a single dummy point at
                                // BasePoint is returned under the key "point". It is returned
                                // before SetPrimitiveDisp runs and is coloured only in zone-check
                                // mode.
                                if (IsHideMarkScale(drawingSurface, 1.0))
                                {
                                    pr = GetDummyPointPrimitive(BasePoint);
                                    if (CheckModeSetting.IsZoneCheckMode())
                                    {
                                        var color = GetDisplayCheckColor(BasePoint);
                                        pr.SetPenColor(color);
                                        pr.SetCGColor(color);
                                    }
                                    primitives.Add("point", pr);
                                    GC.KeepAlive(this);
                                    return primitives;
                                }
                                else
                                {
                                    // The flag set by the IsParallel call selects section mark 1
                                    // or section mark 2.
                                    if(isVertical)
                                    {
                                        CreateSectionMarkPrimitives(1, drawingSurface, primitives);
                                    }
                                    else
                                    {
                                        CreateSectionMarkPrimitives(2, drawingSurface, primitives);
                                    }
                                }
                                if (primitives != null && primitives.Count > 0)
                                {
                                    // Every section mark primitive goes through SetPrimitiveDisp
                                    // before it is returned.
                                    foreach (string key in primitives.Keys)
                                    {
                                        pr = primitives[key];
                                        SetPrimitiveDisp(drawingSurface, pr);
                                    }
                                }
                            }
                        }
                        GC.KeepAlive(this);
                        return primitives;
                    }
                    GC.KeepAlive(this);
                    return GetQuestionPrimitives(drawingSurface);
                }
            }
            GC.KeepAlive(this);
            return GetQuestionPrimitives(drawingSurface);
        }
        /// <summary>
        /// ネックの単線表示プリミティブを取得
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="clipCheck">クリッピング全体範囲チェックの場合はtrue</param>
        /// <returns></returns>
        public Primitives.Primitives GetPrimitivesSingleNeck(IDrawingSurface drawingSurface, bool clipCheck)
        {
            bool hideMask;
            ContainerNode cnode = null;
            hideMask = false;
            // This delegates to the general GetPrimitives with no container node and hideMask
            // false. The final argument is true. The ref outputs are discarded.
            return GetPrimitives(drawingSurface, ref cnode, clipCheck, ref hideMask, true);
        }

        /// <summary>
        /// 逆リンクの情報を付与
        /// </summary>
        public void ReverseMeasure()
        {
            Dictionary<string, string> revdic;
            string newname = null;
            int pid;
            DbEntity dbe;
            string reverse;
            double birv;
            string enstr;
            bool change;
            Dictionary<string, string> changedic;
            double bi1, bi2;
            int pid2;
            // Only entities in this duct's linked list are examined, and nothing is done when that
            // list is null.
            List<uint> list = GetLinkedList();
            if (list != null)
            {
                // revdic pairs each link-point name with its counterpart on the other end or side
                // of the duct.
                revdic = new Dictionary<string, string>();
                revdic["EdgePointS"] = "EdgePointE";
                revdic["FlowInPoint"] = "FlowOutPoint";
                revdic["UpperPoint1"] = "LowerPoint1";
                revdic["UpperPoint2"] = "LowerPoint2";
                revdic["UpperPoint3"] = "LowerPoint3";
                revdic["UpperPoint4"] = "LowerPoint4";
                revdic["RightPointOfUpper"] = "LeftPointOfLower";
                revdic["TopPointOfUpper"] = "TopPointOfLower";
                revdic["LeftPointOfUpper"] = "RightPointOfLower";
                revdic["BottomPointOfUpper"] = "BottomPointOfLower";
                revdic["OnLineRightCenter"] = "OnLineLeftCenter";
                revdic["OnLineRightOfUpper"] = "OnLineLeftOfLower";
                revdic["OnLineTopOfUpper"] = "OnLineTopOfLower";
                revdic["OnLineLeftOfUpper"] = "OnLineRightOfLower";
                revdic["OnLineBottomOfUpper"] = "OnLineBottomOfLower";
                revdic["OnLineRightCenterInsulation"] = "OnLineLeftCenterInsulation";
                revdic["OnLineTopOfUpperInsulation"] = "OnLineTopOfLowerInsulation";
                revdic["OnLineLeftOfUpperInsulation"] = "OnLineRightOfLowerInsulation";
                revdic["OnLineBottomOfUpperInsulation"] = "OnLineBottomOfLowerInsulation";
                changedic = new Dictionary<string, string>();
                // changedic holds every pair in both directions, so "FlowInPoint" maps to
                // "FlowOutPoint" and "FlowOutPoint" maps back to "FlowInPoint".
                foreach (string key in revdic.Keys)
                {
                    changedic[key] = revdic[key];
                    changedic[revdic[key]] = key;
                }
                // Backup runs once, before any linkage item is rewritten.
                Backup();
                foreach (uint id in list)
                {
                    dbe = FindEntity(id);
                    if (dbe != null)
                    {
                        if (dbe.EntityType == "General.Measure.Measure")
                        {
                            foreach (LinkageItem item in dbe.GetLinkageItems())
                            {
                                // Only linkage items that point at this duct and have a non-empty
                                // Parameter1 are rewritten.
                                if (item.ID == ID)
                                {
                                    if (!string.IsNullOrEmpty(item.Parameter1))
                                    {
                                        newname = null;
                                        change = false;
                                        reverse = ValleLia.Math.StringConvert.GetParameterName(item.Parameter1);
                                        // A base name that has no pair is kept as it is. It is
                                        // rewritten only if a parenthesised index or a bracket
                                        // part forces a change.
                                        if (changedic.TryGetValue(reverse, out newname))
                                        {
                                            change = true;
                                        }
                                        else
                                        {
                                            newname = reverse;
                                        }

                                        // A parenthesised index swaps 1 and 2 and leaves any other
                                        // value unchanged. The index is always appended again and
                                        // marks the link as changed.
                                        if (item.Parameter1.IndexOf("(") >= 0)
                                        {
                                            pid = ValleLia.Math.StringConvert.GetParameterParenthesisToInt(item.Parameter1, 0);
                                            if(pid == 1)
                                            {
                                                pid = 2;
                                            }
                                            else if(pid == 2)
                                            {
                                                pid = 1;
                                            }
                                            newname += ("(" + pid + ")");
                                            change = true;
                                        }
                                        if (item.Parameter1.IndexOf("[") >= 0)
                                        {
                                            pid2 = 0;
                                            // For "OnLineRidge" the first bracket holds an angle,
                                            // which is mirrored. If ReviseHalf(30) and Revise(30)
                                            // both give 30, then bi2 = 90 - 30 = 60, and the new
                                            // angle is Revise360(30 + 120) = 150. The ratio is
                                            // then read from the second bracket.
                                            if (reverse == "OnLineRidge")
                                            {
                                                bi1 = ValleLia.Math.StringConvert.GetParameterBracketToDouble(item.Parameter1, 0);
                                                birv = ValleLia.Math.Angle.ReviseHalf(bi1);
                                                if (birv > 0)
                                                {
                                                    bi2 = 90 - birv;
                                                }
                                                else
                                                {
                                                    bi2 = -90 - birv;
                                                }
                                                bi2 = ValleLia.Math.Angle.Revise(bi1) + bi2 * 2;
                                                enstr = "]";
                                                var ridgeAngle = ValleLia.Math.Angle.Revise360(bi2);
                                                var ridgeStart = "[";
                                                newname += (ridgeStart + ridgeAngle + enstr);
                                                pid2 = 1;
                                            }

                                            // The bracketed ratio is flipped to 1 minus its value,
                                            // so 0.25 becomes 0.75. This places the measure point
                                            // at the same spot when counted from the other end.
                                            bi2 = ValleLia.Math.StringConvert.GetParameterBracketToDouble(item.Parameter1, pid2);
                                            enstr = "]";
                                            var ratio = (1 - bi2);
                                            var ratioStart = "[";
                                            newname += (ratioStart + ratio + enstr);
                                        }
                                        else
                                        {
                                            // A link with no brackets and no renamed or reindexed
                                            // part is left untouched.
                                            if (!change)
                                            {
                                                continue;
                                            }
                                        }
                                        // The rewritten link is added under the original item name
                                        // with the original Parameter2, so only Parameter1
                                        // changes.
                                        dbe.AddLinkageItem(item.Name, this, newname, item.Parameter2);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// ダクト経路の連結ノードを辿って接続しているディフューザを抽出
        /// </summary>
        /// <returns></returns>
        public DbEntities GetConnectedDiffusers()
        {
            DbEntities list = new DbEntities();

            // A duct without a route node has no connected diffusers and gets an empty collection.
            ContainerNode routeNode = ContainerNode;
            if (routeNode == null)
            {
                return list;
            }
            ContainerNodeCollection nodeStock = new ContainerNodeCollection();
            nodeStock.Add(routeNode);
            ContainerNodeCollection neckNodes = new ContainerNodeCollection();
            // A walk starts only from a branch that is a wedge node and whose branch-side route
            // node belongs to a neck.
            for (int i = 0; i < routeNode.BranchNodeCount; ++i)
            {
                if (routeNode.get_Branch(i).IsWedgeNode() && routeNode.GetRouteNodeOfBranchSide(i) != null && IsNeck(routeNode.GetRouteNodeOfBranchSide(i)))
                {
                    neckNodes.Add(routeNode.get_Branch(i));
                }
            }
            foreach (ContainerNode neckNode in neckNodes)
            {
                ContainerNode containerNode = neckNode;
                ContainerNode up2node = routeNode;
                // nodeStock holds every node already visited, starting with the duct's own node. A
                // cycle in the graph therefore ends the walk instead of looping forever.
                while (containerNode != null && !nodeStock.Contains(containerNode))
                {
                    nodeStock.Add(containerNode);
                    // A "J" node ends the walk whatever it holds. It is added only when its
                    // entity's runtime type is exactly Diffuser, so subclasses do not match, and
                    // only when it is not already in the list.
                    if (containerNode.ShapeType == "J")
                    {
                        DbEntity end = FindEntity(containerNode.ID);
                        if (end == null || typeof(Diffuser) != ((object)end).GetType() || list.Contains(end.ID))
                        {
                            break;
                        }
                        list.Add(end);
                        break;
                    }
                    else
                    {
                        // up2node trails one step behind, so each step moves to the node on the
                        // far side of the current one from where the walk came. A null result ends
                        // the walk.
                        ContainerNode up1node = containerNode;
                        containerNode = containerNode.GetNodeToBranchingNodeOfOtherNodeSide(up2node);
                        up2node = up1node;
                    }
                }
            }
            GC.KeepAlive(this);
            return list;
        }
        /// <summary>
        /// T16を使うか
        /// </summary>
        /// <returns></returns>
        public override bool IsUseT16()
        {
            // T16 is used for every duct except rectangular cardboard ducts.
            return !IsRectCardboardDuct();
        }
        /// <summary>
        /// ネックの作成トラッカーを表示する場合は true
        /// </summary>
        /// <returns></returns>
        public bool IsNeckCreateTracker()
        {
            // Non-neck ducts and necks without a container node never show the tracker.
            if (!IsNeck())
            {
                return false;
            }
            ContainerNode containerNode = GetContainerNode();
            if (containerNode != null)
            {
                ContainerNode mainNodeOfParentSide = containerNode.GetMainNodeOfParentSide();
                // The tracker is shown when the main node on either the parent side or the branch
                // side is a junction and not a box node. The parent side is checked first.
                if (mainNodeOfParentSide != null && mainNodeOfParentSide.Movement.IsJunction() && !mainNodeOfParentSide.IsBoxNode())
                {
                    GC.KeepAlive(this);
                    return true;
                }
                ContainerNode mainNodeOfBranchSide = containerNode.GetMainNodeOfBranchSide();
                if (mainNodeOfBranchSide != null && mainNodeOfBranchSide.Movement.IsJunction() && !mainNodeOfBranchSide.IsBoxNode())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 接続アイテムがダクトの側面上に収まるかの確認
        /// </summary>
        /// <param name="item"></param>
        /// <param name="onPoint"></param>
        /// <returns></returns>
        public bool IsInSideDuctSurfaceToChainedItem(ChainedItem item, ref Point onPoint)
        {
            ContainerNode li = GetContainerNode();
            ChainedItem ci1 = GetChainedItem(1);
            ChainedItem ci2 = GetChainedItem(2);
            if (li != null && ci1 != null && ci2 != null)
            {
                bool isWedgeNode;
                Rectangle rect;
                // The duct's axis line comes from its route node. Each end is pulled to the
                // matching chained item's point unless the main node on that side is a chip, so
                // the line covers only the duct body next to non-chip neighbours.
                Line line = li.Movement.GetLine();
                if (li.GetMainNodeOfParentSide() != null && !li.GetMainNodeOfParentSide().Movement.IsChip())
                {
                    line.S = ci1.Point;
                }
                if (li.GetMainNodeOfBranchSide() != null && !li.GetMainNodeOfBranchSide().Movement.IsChip())
                {
                    line.E = ci2.Point;
                }

                // project1 is the item's point projected onto the duct axis, and it must fall on
                // that line. project2 is project1 projected back through the item.
                Point project1 = line.Project(item.Point);
                Point project2 = item.Project(project1);
                if (!line.IsOnLine(project1))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                Point vertical = new Point();
                Point ypy = ci1.YVector;
                double hw;
                double hwh;
                // The face is chosen from the item's direction. An item along YVector lies on the
                // face spanned by Normal, so the half-span is H/2 and the clearance uses W. An
                // item along Normal swaps the two. Any other direction fails.
                if (ypy.IsParallel(item.Vector))
                {
                    vertical = ci1.Normal;
                    hw = ci1.Size.H;
                    hwh = ci1.Size.W;
                }
                else if (ci1.Normal.IsParallel(item.Vector))
                {
                    vertical = ci1.YVector;
                    hw = ci1.Size.W;
                    hwh = ci1.Size.H;
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // line2 is a segment across the chosen face, centred on project1 and hw long.
                // Example: hw = 400 gives a segment from -200 to +200 along vertical.
                Line line2 = new Line();
                double length = hw * 0.5;
                Point p2t1 = vertical * length;
                Point p2t = project1 + p2t1;
                line2.S = p2t;
                Point p2b1 = vertical * length;
                Point p2b = project1 - p2b1;
                line2.E = p2b;
                // For a rectangular item, the four edge points of its rectangle are moved to
                // project2, and each one's projection onto line2 must fall on the segment.
                if (item.Size.IsRectDuctType())
                {
                    rect = item.GetRectangle();
                    rect.Center = project2;
                    for (int pn = 0; pn < 4; pn++)
                    {
                        Point prj2 = rect.get_Edge(pn);
                        Point prj = line2.Project(prj2);
                        if (!line2.IsOnLine(prj))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
                else
                {
                    // For a round item, the two points a radius either side of project2 along
                    // vertical must lie on line2. With a 400 face, a diameter of 300 (r = 150)
                    // fits, while a diameter of 500 (r = 250) fails.
                    double r = item.Size.Value1 * 0.5;
                    Point posP1 = vertical * r;
                    Point posP = project2 + posP1;
                    if (!line2.IsOnLine(posP))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    Point negP1 = vertical * r;
                    Point negP = project2 - negP1;
                    if (!line2.IsOnLine(negP))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                // onPoint is written before the last two checks, so the caller can receive a
                // position even when the method returns false.
                onPoint = project2;
                // An item closer to the axis point than half the other dimension fails. Example:
                // hwh = 300 means the item's point must be at least 150 away from onPoint.
                if (onPoint.Distance(item.Point) < hwh * 0.5)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                Point vh2 = onPoint - item.Point;
                // The last check requires the item's direction to point from its own point toward
                // onPoint, that is, toward the duct.
                isWedgeNode = item.Vector.IsSameDirection(vh2);
                GC.KeepAlive(this);
                return isWedgeNode;
            }
            return false;
        }

        /// <summary>
        /// DordeNo出力用の基点
        /// </summary>
        public virtual Point DordeNoBasePoint
        {
            get
            {
                Point p;
                // External entities are offset by ExternalBasePoint. All other entities use
                // BasePoint directly.
                if (IsExternal)
                {
                    var st = ExternalBasePoint;
                    p = BasePoint + st;
                }
                else
                {
                    p = BasePoint;
                }
                return p;
            }
        }
        /// <summary>
        /// DordeNo出力用のデータを取得
        /// </summary>
        /// <param name="type">DordeNo出力種別</param>
        /// <param name="exportCurrentLayout">出力対象レイアウト</param>
        /// <param name="exportCurrentViewport">出力対象ビューポート</param>
        /// <returns>出力用の配列</returns>
        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, ValleLia.Drawing.Layout exportCurrentLayout, ValleLia.Drawing.Viewport exportCurrentViewport)
        {
            // Only the plane-coordinate export type produces data, and every other type returns
            // null.
            switch (type)
            {
                case IDordeNoExport.DordeNoExportType.Export_PlaneCoordinate:
                    string[] array = new string[10];
                    array[0] = this.GUID;
                    array[1] = ((FacilityEntity)this).Appellation;
                    {
                        // Slot 3 is the purpose name, or an empty string when the duct has no
                        // purpose.
                        var purpose = GetPurpose();
                        if (purpose != null)
                        {
                            array[3] = purpose.Name;
                        }
                        else
                        {
                            array[3] = "";
                        }
                    }
                    array[4] = this.BaseFloorName;
                    return array;
                default:
                    return null;
            }
        }
        /// <summary>
        /// 継ぎ手配管判定
        /// </summary>
        /// <returns></returns>
        public override bool IsNeck()
        {
            // A duct counts as a neck only when its entity type name is exactly
            // "Facility.Duct.Neck".
            bool b = EntityTypeName == "Facility.Duct.Neck";
            GC.KeepAlive(this);
            return b;
        }
        /// <summary>
        /// 継ぎ手配管判定
        /// </summary>
        /// <param name="node">判定対象の経路ノード</param>
        /// <returns></returns>
        private bool IsNeck(ContainerNode node)
        {
            // A null node, a node with an ID of 0 or less, or an ID that does not resolve to a
            // FacilityEntity all count as not a neck. Otherwise the entity's own IsNeck decides.
            if (node != null && node.ID > 0)
            {
                FacilityEntity entity = FindEntity(node.ID) as FacilityEntity;
                if (entity == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                bool b = entity.IsNeck();
                GC.KeepAlive(this);
                return b;
            }
            GC.KeepAlive(this);
            return false;
        }
	}
}
