/*
 * Answers questions about the container's facility nodes and entities during editing. It finds the
 * socket part for a route end, picks the wedge nearest a selected point, decides whether a part
 * may be divided automatically and with which lengths, and classifies parts and the active
 * command. Most node checks look up the node's FacilityEntity with FindFacilityEntity and then ask
 * it one predicate. Overloads that take a ref FacilityEntity reuse the passed entity when its ID
 * equals the node's ID; otherwise they look it up and hand the result back, so a caller can chain
 * several checks on one node with one lookup. Command checks compare the container's CommandName,
 * which may carry a key after the command name.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// 最終接続口の情報から「S」部材を検索し、
        /// 動作タイプがNotch以外ならその部材IDを返す
        /// </summary>
        /// <param name="routeNode"></param>
        /// <returns></returns>
        public ValleLia.Tools.PartsID GetSokketPartsID(ContainerNode routeNode)
        {
            // Each failed step returns null: a null node, no parts subset for the node's
            // PartsSubSetID, no facility entity for the node, or no chained item at port 1.
            // GC.KeepAlive(this) keeps the container reachable until that point on most return
            // paths here and in the methods below.
            if (routeNode == null)
            {
                return null;
            }
            PartsSubSet psub = this.FindPartsSubSet(routeNode.PartsSubSetID);
            if (psub == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            FacilityEntity fentity = this.FindFacilityEntity(routeNode);
            if (fentity == null)
            {
                return null;
            }
            ValleLia.Entities.FacilityItems.ChainedItem cLast = fentity.GetChainedItem(1);
            if (cLast == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            // Find does not get the entity's own chained items. It gets a new ChainedItems list
            // built from an item copied from port 1, with No set to 1 and then to 2 around the two
            // Add calls.
            ValleLia.Entities.FacilityItems.ChainedItems items =
                new ValleLia.Entities.FacilityItems.ChainedItems();
            ValleLia.Entities.FacilityItems.ChainedItem item = new ValleLia.Entities.FacilityItems.ChainedItem();
            item.Copy(cLast);
            item.No = 1;
            items.Add(item);
            item.No = 2;
            items.Add(item);
            bool isExtend = false;
            // Searches the subset for an "S" kind part that matches these items. isExtend is
            // required by Find's signature, and its value is not read afterwards.
            ValleLia.Tools.PartsID pidS = psub.Find("S",
                items, 0, false, true, ref isExtend);
            // A question parts ID means no definite part was found, so it is treated the same as
            // no match.
            if (pidS.IsQuestionPartsID())
            {
                GC.KeepAlive(this);
                return null;
            }
            // Null is also returned when the parts database has no item for the ID. Only a found
            // item whose 動作タイプ property is not "Notch" returns its ID, so Notch parts are filtered
            // out.
            ValleLia.Databases.PartsItem pi = this.GetPartsItem(pidS);
            if (pi != null)
            {
                // 動作タイプ=Notch以外のみ
                string actType = "Notch";
                if (pi.GetPropertyValue("動作タイプ") != actType)
                {
                    GC.KeepAlive(this);
                    return pidS;
                }
            }
            return null;
        }

        /// <summary>
        /// マウスで選択された位置に近いウェッジエンティティを返す
        /// selectViewMatrixは架空平面を取得するためのMatrixとする
        /// </summary>
        /// <param name="fentity"></param>
        /// <param name="selectPoint"></param>
        /// <param name="selectViewMatrix"></param>
        /// <param name="rev"></param>
        /// <returns></returns>
        public ValleLia.Databases.DbEntity GetNearestWedgeEntity_CutlengthM(FacilityEntity fentity,
            Point selectPoint, Matrix selectViewMatrix, ref bool rev)
        {
            // All comparisons happen in the plane given by selectViewMatrix. Each point is
            // transformed and its Z is set to 0, so distances and on-line tests are 2D. A null
            // fentity, a missing node or a non-route node gives null.
            if (fentity == null)
            {
                return null;
            }
            ContainerNode node = this.GetNode(fentity.ID);
            if (node == null || !node.IsRoute())
            {
                GC.KeepAlive(this);
                return null;
            }
            // These are the wedges on this route. If there are none, there is nothing to pick.
            List<ContainerNode> routeList = this.GetWedgeList(node);
            if (routeList == null || routeList.Count == 0)
            {
                GC.KeepAlive(this);
                return null;
            }
            // pa holds the wedge cross points in routeList order, then the route start, then the
            // route end, so any index below routeList.Count names a wedge. Example: with 3 wedges,
            // indices 0 to 2 are wedges, 3 is the start and 4 is the end.
            Point p = Point.Empty;
            PointArray pa = new PointArray();
            foreach (ContainerNode n in routeList)
            {
                p = n.GetWedgeCrossPoint() * selectViewMatrix;
                p.Z = 0.0;
                pa.Add(p);
            }
            Line line, line2;
            line2 = node.Movement.GetLine();
            Point ps = line2.S * selectViewMatrix;
            ps.Z = 0.0;
            pa.Add(ps);
            line = node.Movement.GetLine();
            Point pe = line.E * selectViewMatrix;
            pe.Z = 0.0;
            pa.Add(pe);
            // The pick point is moved into the view plane and projected onto the start–end line. A
            // click slightly off the route still maps to a position along it.
            Point selPoint = selectPoint * selectViewMatrix;
            selPoint.Z = 0.0;
            selPoint = Line.ProjectXY(ps, pe, selPoint);
            // If the route's ends coincide in the view plane, as when the route is seen end-on,
            // the pick cannot be placed along it and null is returned.
            if (!ps.IsNearXY(pe))
            {
                // If the projected pick is nearest the start or end point rather than a wedge, the
                // index is routeList.Count or more and nothing is returned.
                int no = pa.NearPointIndex(selPoint);
                if (no < routeList.Count)
                {
                    Point pw = routeList[no].GetWedgeCrossPoint();
                    p = pa[no];
                    // rev reports which side of the wedge was picked. It is true when the pick
                    // lies between the route start and the wedge, and false when it lies between
                    // the route end and the wedge. If the nearest wedge has the pick on neither
                    // segment, the result is null. rev is written only when an entity is returned.
                    if (Line.IsOnLineXY(ps, p, selPoint))
                    {
                        rev = true;
                        ValleLia.Databases.DbEntity w = base.FindEntity(routeList[no].ID);
                        GC.KeepAlive(this);
                        return w;
                    }
                    else if (Line.IsOnLineXY(pe, p, selPoint))
                    {
                        rev = false;
                        ValleLia.Databases.DbEntity w = base.FindEntity(routeList[no].ID);
                        GC.KeepAlive(this);
                        return w;
                    }
                }
            }
            GC.KeepAlive(this);
            return null;
        }


        /// <summary>
        /// 部材自動分割チェック
        /// </summary>
        /// <param name="node"></param>
        /// <param name="subset"></param>
        /// <param name="minimumLength"></param>
        /// <param name="minimumInterval"></param>
        /// <param name="roundpitch"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsAutomaticDivision( ContainerNode node, PartsSubSet subset,
            ref double minimumLength, ref double minimumInterval, ref double roundpitch )
        {
            // Returns whether automatic division is enabled for the node's kind. It also fills
            // minimumLength, minimumInterval and roundpitch from the drawing settings. Every path
            // assigns all three outputs, so the values the caller passed in are always
            // overwritten.
            bool ret;
            int p = 0;
            bool isELDuctBus = false;
            bool isELDuctRack = false;
            bool isELDuct = false;
            bool isELDuctRraceway = false;
            bool isDuct = false;
            // A node that is neither a route nor able to change parts takes its kind from its
            // connected route nodes. Any other node, including a null one, is passed to the kind
            // checks itself.
            if (node != null
                && node.Movement.IsRoute() == false
                && node.Movement.CanChangeParts() == false)
            {
                for (p = 0; p < node.ParentNodeCount + node.BranchNodeCount; p++)
                {
                    // Each neighbour overwrites all five flags. Once any flag is set, the loop
                    // stops at the top of the next pass, so the first non-null neighbour that
                    // matches any kind decides the result. Neighbours that come back null leave
                    // the flags unchanged.
                    if (isELDuctBus
                        || isELDuctRack
                        || isELDuct
                        || isELDuctRraceway
                        || isDuct)
                    {
                        break;
                    }
                    ContainerNode parentNode = node.GetRouteNode(p);
                    if (parentNode != null)
                    {
                        isELDuctBus = this.IsElBusDuctNode(parentNode, subset);
                        isELDuctRack = this.IsElRackNode(parentNode, subset);
                        isELDuct = this.IsElDuctNode(parentNode, subset);
                        isELDuctRraceway = this.IsElRacewayNode(parentNode, subset);
                        isDuct = this.IsDuctNode(parentNode, subset);
                    }
                }
            }
            else
            {
                isELDuctBus = this.IsElBusDuctNode(node, subset);
                isELDuctRack = this.IsElRackNode(node, subset);
                isELDuct = this.IsElDuctNode(node, subset);
                isELDuctRraceway = this.IsElRacewayNode(node, subset);
                isDuct = this.IsDuctNode(node, subset);
            }
            // ダクト
            if (isDuct == true)
            {
                // Kinds are tested in this order, so a node flagged as both duct and an electrical
                // kind is treated as a duct. Spiral duct subsets read their own minimum-length
                // key; both keys default to 200.0. The interval defaults to 100.0, and round pitch
                // is 0.
                ret = base.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
                if (subset != null && subset.IsSpiraDuct() == true)
                {
                    minimumLength = base.DrawingSettings.GetDouble("StaticSettings.Facility.SpiralDuctMinimumLength", 200.0);
                }
                else
                {
                    minimumLength = base.DrawingSettings.GetDouble("StaticSettings.Facility.DuctMinimumLength", 200.0);
                }
                minimumInterval = base.DrawingSettings.GetDouble("StaticSettings.Facility.DuctMinimumInterval", 100.0);
                roundpitch = 0.0;
            }
            else if (isELDuctBus)
            {
                ret = base.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", true);
                // Fixed-size bus ducts take the outdoor or indoor shortest length, with defaults
                // 550.0 and 430.0. Schneider bus ducts and all other bus ducts default to 0.0. A
                // null subset goes to the others key.
                if (subset != null && subset.IsElFixSizeBusduct() == true)
                {
                    // 室内か、室外か？
                    if (subset.IsElOutdoorBusduct() == true)
                    {
                        minimumLength = base.DrawingSettings.GetDouble(
                            "StaticSettings.Facility.ShortestKyodokytecOutdoors", 550.0 );
                    }
                    else
                    {
                        minimumLength = base.DrawingSettings.GetDouble(
                            "StaticSettings.Facility.ShortestKyodokytec", 430.0 );
                    }
                }
                else if (subset != null && subset.IsElSchneiderBusduct() == true)
                {
                    minimumLength = base.DrawingSettings.GetDouble("StaticSettings.Facility.ShortestSchneider", 0.0);
                }
                else
                {
                    minimumLength = base.DrawingSettings.GetDouble("StaticSettings.Facility.ShortestOthers", 0.0);
                }
                minimumInterval = 0.0;
                // 電線管ダクトからは、ラウンドピッチを使用しない。
                roundpitch = 0.0;
            }
            else if (isELDuctRack)
            {
                // Racks default to a 200.0 shortest length, with no interval and no round pitch.
                ret = base.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRack", true);
                minimumLength = base.DrawingSettings.GetDouble("StaticSettings.Facility.ShortestElRack", 200.0);
                minimumInterval = 0.0;
                // 電線管ダクトからは、ラウンドピッチを使用しない。
                roundpitch = 0.0;
            }
            else if (isELDuct)
            {
                // Electrical ducts and raceways (next branch) both default to a 150.0 shortest
                // length, and each has its own enable key.
                ret = base.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElDuct", true);
                minimumLength = base.DrawingSettings.GetDouble("StaticSettings.Facility.ShortestElDuct", 150.0);
                minimumInterval = 0.0;
                // 電線管ダクトからは、ラウンドピッチを使用しない。
                roundpitch = 0.0;
            }
            else if (isELDuctRraceway)
            {
                ret = base.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRaceway", true);
                minimumLength = base.DrawingSettings.GetDouble("StaticSettings.Facility.ShortestElRaceway", 150.0);
                minimumInterval = 0.0;
                // 電線管ダクトからは、ラウンドピッチを使用しない。
                roundpitch = 0.0;
            }
            else
            {
                // The node is not a divisible kind, so division is off and both lengths are 0.
                // This is the only path that sets roundpitch to 1.0 instead of 0.
                ret = false;
                minimumLength = 0.0;
                minimumInterval = 0.0;
                roundpitch = 1.0;
            }

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// コマンド名を判定する
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsEqualCommandName(string commandName)
        {
            // An empty key means any key suffix on the active command is accepted.
            return this.IsEqualCommandName(commandName, "");
        }


        /// <summary>
        /// コマンド名を判定する
        /// </summary>
        /// <param name="commandName"></param>
        /// <param name="keyName"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsEqualCommandName(string commandName, string keyName)
        {
            bool ret = false;
            // When no command is active, nothing matches.
            if (string.IsNullOrEmpty(this.CommandName))
            {
                GC.KeepAlive(this);
                return false;
            }
            string cmnd = this.CommandName;

            // CommandName is read as commandName, then one separator character, then a key. It is
            // split only when it is at least two characters longer than commandName; otherwise the
            // whole name is compared and the key stays empty. Example: for
            // "Cmd.Facility.PipingCreate" (25 characters) and a 30-character CommandName, the
            // first 25 characters are compared, le = 30 − 25 − 1 = 4, sic = 26, and the last 4
            // characters form the key, such as "side".
            string sts1 = cmnd;
            string stsa = "";
            if (cmnd.Length > commandName.Length + 1)
            {
                sts1 = this.CommandName.Substring(0, commandName.Length);
                int le = this.CommandName.Length - commandName.Length - 1;
                int sic = commandName.Length + 1;
                stsa = this.CommandName.Substring(sic, le);
            }
            // The separator character itself is never compared. A CommandName exactly one
            // character longer than commandName is compared whole, so it never matches. With a
            // keyName, the key must equal it exactly; with an empty keyName, only the name part
            // matters.
            if (sts1 == commandName)
            {
                if (string.IsNullOrEmpty(keyName) == true)
                {
                    ret = true;
                }
                else
                {
                    if (stsa == keyName)
                    {
                        ret = true;
                    }
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Creteコマンドか？
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCreateCommand()
        {
            // True for piping creation, branch creation, branch-point creation and connect. Each
            // is matched with any key, so "Cmd.Facility.PipingCreate" followed by "side" or "top"
            // still counts.
            bool ret = false;
            if (IsEqualCommandName("Cmd.Facility.PipingCreate") == true)
            {
                ret = true;
            }
            else if (IsEqualCommandName("Cmd.Facility.BranchCreate") == true)
            {
                ret = true;
            }
            else if (IsEqualCommandName("Cmd.Facility.BranchPointCreate") == true)
            {
                ret = true;
            }
            else if (IsEqualCommandName("Cmd.Facility.Connect") == true)
            {
                ret = true;
            }
            return ret;
        }


        /// <summary>
        /// 形状変形可能なルートか？
        /// </summary>
        /// <param name="routenode"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsShapeFlexibleRoute(ContainerNode routenode)
        {
            // Outside the create commands, no route is treated as shape-flexible. Inside them, the
            // node must be a route whose Movement reports IsShapeFlexible; a null node gives
            // false.
            if (IsCreateCommand() == false)
            {
                return false;
            }
            bool ret = false;
            ContainerNode parent = routenode;
            if (parent != null && parent.Movement.IsRoute())
            {
                if (parent.Movement.IsShapeFlexible() == true)
                {
                    ret = true;
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 側面配管用ルートチェック
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsSideRoute(ChainedItem item, ChainedItem mainRouteItem)
        {
            // The branch item must have a duct-category size, and the main route item must have a
            // rectangular-duct size. A null item or a null size on either gives false.
            if (item == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            Size size = item.Size;
            if (size == null || size.IsDuctCategory() == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (mainRouteItem == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            Size mainSize = mainRouteItem.Size;
            if (mainSize == null || mainSize.IsRectDuctCategory() == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Piping creation counts only with the "side" key, while branch and branch-point
            // creation count with any key. IsTopRoute makes the same size checks against other
            // commands, so the active command decides which of the two applies.
            if (IsEqualCommandName("Cmd.Facility.PipingCreate", "side") == false
                && IsEqualCommandName("Cmd.Facility.BranchCreate") == false
                && IsEqualCommandName("Cmd.Facility.BranchPointCreate") == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 天井配管用ルートチェック
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsTopRoute(ChainedItem item, ChainedItem mainRouteItem)
        {
            if (item == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            Size size = item.Size;
            if (size == null || size.IsDuctCategory() == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (mainRouteItem == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            Size mainSize = mainRouteItem.Size;
            if (mainSize == null || mainSize.IsRectDuctCategory() == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Piping creation counts only with the "top" key, and Connect counts with any key.
            // Under Connect, this is true while IsSideRoute is false for the same items.
            if (IsEqualCommandName("Cmd.Facility.PipingCreate", "top") == false
                && IsEqualCommandName("Cmd.Facility.Connect") == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ２段化モード化？
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsDoubleChangeCommand()
        {
            // This is an exact comparison, unlike IsEqualCommandName, so a key appended to
            // "DoubleChange" gives false.
            bool ret = this.CommandName == "DoubleChange";
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 製作機器の判定
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsInpreMachineNode(ContainerNode node, ref FacilityEntity fEntity)
        {
            // Only nodes that cannot turn but can change parts are considered. The passed fEntity
            // is reused when its ID matches the node; otherwise the lookup result replaces it and
            // is handed back to the caller, even when the machine test then fails.
            if (node != null && !node.Movement.CanTurn() && node.Movement.CanChangeParts())
            {
                FacilityEntity fent = fEntity;
                if (fent == null || fent.ID != node.ID)
                {
                    fEntity = this.FindFacilityEntity(node);
                }
                fent = fEntity;
                if (fent != null && fent.IsInpreMachine())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 製作機器の判定
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsInpreMachineNode(ContainerNode node)
        {
            // Starting from a null entity forces a fresh lookup, and the looked-up entity is
            // discarded afterwards. The other parameterless wrappers below follow the same
            // pattern.
            ValleLia.Entities.Facility.FacilityEntity fEntity = null;
            return this.IsInpreMachineNode(node, ref fEntity);
        }

        /// <summary>
        /// パイプスライス接続？
        /// </summary>
        /// <param name="fEntity"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCellParts(FacilityEntity fEntity)
        {
            // A null entity gives false; otherwise the entity's own pipe-cell check decides.
            if (fEntity == null)
            {
                return false;
            }
            bool check = fEntity.IsPipe_Cell();
            GC.KeepAlive(this);
            return check;
        }

        /// <summary>
        /// パイプスライス接続？
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCellParts(ContainerNode node, ref FacilityEntity fEntity)
        {
            // The entity is looked up only when fEntity is null or belongs to another node, and
            // the result is written back for later checks.
            if (node == null)
            {
                return false;
            }
            FacilityEntity fent = fEntity;
            if (fent == null || fent.ID != node.ID)
            {
                fEntity = this.FindFacilityEntity(node);
            }
            return this.IsCellParts(fEntity);
        }

        /// <summary>
        /// スライス「小」部材かどうか
        /// </summary>
        /// <param name="fEntity"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsSmallerCellParts(FacilityEntity fEntity)
        {
            if (fEntity == null)
            {
                return false;
            }
            // Only entities that are Cell instances can be small cells; any other entity type
            // gives false.
            Cell fent = fEntity as Cell;
            if (fent == null)
            {
                return false;
            }
            bool check = fent.IsSmallerCell();
            GC.KeepAlive(this);
            return check;
        }
        /// <summary>
        /// スライス「小」部材かどうか
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsSmallerCellParts(ContainerNode node, ref FacilityEntity fEntity)
        {
            if (node == null)
            {
                return false;
            }
            FacilityEntity fent = fEntity;
            if (fent == null || fent.ID != node.ID)
            {
                fEntity = this.FindFacilityEntity(node);
            }
            return this.IsSmallerCellParts(fEntity);
        }

        /// <summary>
        /// 部材接続？
        /// </summary>
        /// <param name="fEntity"></param>
        /// <returns></returns>

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsPartsCellParts(FacilityEntity fEntity)
        {
            if (fEntity == null)
            {
                return false;
            }
            Cell fent = fEntity as Cell;
            if (fent == null)
            {
                return false;
            }
            // Returns the Cell's IsPartsCell result; a non-Cell entity gives false.
            bool check = fent.IsPartsCell();
            GC.KeepAlive(this);
            return check;
        }

        /// <summary>
        /// 部材接続？
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsPartsCellParts(ContainerNode node, ref FacilityEntity fEntity)
        {
            if (node == null)
            {
                return false;
            }
            FacilityEntity fent = fEntity;
            if (fent == null || fent.ID != node.ID)
            {
                fEntity = this.FindFacilityEntity(node);
            }
            return this.IsPartsCellParts(fEntity);
        }

        /// <summary>
        /// 自由寸法接続？
        /// </summary>
        /// <param name="fEntity"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsFreeSizeCellParts(FacilityEntity fEntity)
        {
            if (fEntity == null)
            {
                return false;
            }
            Cell fent = fEntity as Cell;
            if (fent == null)
            {
                return false;
            }
            // Free size is the negation of IsPartsCell, but only for Cell entities. A non-Cell
            // entity is false for both this check and IsPartsCellParts, so the two are not exact
            // opposites.
            bool check = fent.IsPartsCell() == false;
            GC.KeepAlive(this);
            return check;
        }

        /// <summary>
        /// 自由寸法接続？
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsFreeSizeCellParts(ContainerNode node, ref FacilityEntity fEntity)
        {
            if (node == null)
            {
                return false;
            }
            FacilityEntity fent = fEntity;
            if (fent == null || fent.ID != node.ID)
            {
                fEntity = this.FindFacilityEntity(node);
            }
            return this.IsFreeSizeCellParts(fEntity);
        }

        /// <summary>
        /// 自動接続？
        /// </summary>
        /// <param name="fEntity"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsAutoModeCellParts(FacilityEntity fEntity)
        {
            if (fEntity == null)
            {
                return false;
            }
            Cell fent = fEntity as Cell;
            if (fent == null)
            {
                return false;
            }
            // The answer is the Cell's CellAutoMode flag, read as it stands.
            bool check = fent.CellAutoMode;
            GC.KeepAlive(this);
            return check;
        }

        /// <summary>
        /// 自動接続？
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsAutoModeCellParts(ContainerNode node, ref FacilityEntity fEntity)
        {
            if (node == null)
            {
                return false;
            }
            FacilityEntity fent = fEntity;
            if (fent == null || fent.ID != node.ID)
            {
                fEntity = this.FindFacilityEntity(node);
            }
            return this.IsAutoModeCellParts(fEntity);
        }

        /// <summary>
        /// パイプヘッダーか
        /// </summary>
        /// <param name="node"></param>
        /// <param name="fEntity"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsPolyHeaderParts(ContainerNode node, ref FacilityEntity fEntity)
        {
            if (node == null)
            {
                return false;
            }
            FacilityEntity fent = fEntity;
            if (fent == null || fent.ID != node.ID)
            {
                fEntity = this.FindFacilityEntity(node);
            }
            // Re-reads the cache after a possible lookup, so a node without an entity gives false.
            fent = fEntity;
            if (fent == null)
            {
                return false;
            }
            bool check = fent.IsPolyHeader();
            GC.KeepAlive(this);
            return check;
        }

        /// <summary>
        /// パイプヘッダーか
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsPolyHeaderParts(ContainerNode node)
        {
            ValleLia.Entities.Facility.FacilityEntity fEntity = null;
            return this.IsPolyHeaderParts(node, ref fEntity);
        }

        /// <summary>
        /// パイプヘッダーか
        /// </summary>
        /// <param name="node"></param>
        /// <param name="fEntity"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsPolyHeaderAndParts(ContainerNode node, ref FacilityEntity fEntity)
        {
            if (node == null)
            {
                return false;
            }
            FacilityEntity fent = fEntity;
            if (fent == null || fent.ID != node.ID)
            {
                fEntity = this.FindFacilityEntity(node);
            }
            fent = fEntity;
            if (fent == null)
            {
                return false;
            }
            // True when the entity is a poly header itself or reports IsPolyHeaderParts.
            if (fent.IsPolyHeader())
            {
                GC.KeepAlive(this);
                return true;
            }
            if (fEntity.IsPolyHeaderParts())
            {
                GC.KeepAlive(this);
                return true;
            }
            // On false, the cached entity is set to null, so the caller does not keep an entity
            // that failed. On the two early null returns, the cache holds whatever the lookup
            // produced.
            fEntity = null;
            return false;
        }


        /// <summary>
        /// チャンバならロット端面整形が可能
        /// </summary>
        /// <param name="node"></param>
        /// <param name="fEntity"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsChamberParts(ContainerNode node, ref FacilityEntity fEntity)
        {
            if (node == null)
            {
                return false;
            }
            FacilityEntity fent = fEntity;
            if (fent == null || fent.ID != node.ID)
            {
                fEntity = this.FindFacilityEntity(node);
            }
            fent = fEntity;
            if (fent == null)
            {
                return false;
            }
            // A chamber, a duct box or a connecting duct is accepted. The nested tests return
            // false only when all three fail.
            if (fent.IsChamber() == false)
            {
                if (fEntity.IsDuctBox() == false)
                {
                    if (fEntity.IsConnectingDuct() == false)
                    {
                        return false;
                    }
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// BEND1曲面部分の部材変更不可
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsPipeBendParts(ContainerNode node, ref FacilityEntity fEntity)
        {
            if (node == null)
            {
                return false;
            }
            FacilityEntity fent = fEntity;
            if (fent == null || fent.ID != node.ID)
            {
                fEntity = this.FindFacilityEntity(node);
            }
            fent = fEntity;
            if (fent == null)
            {
                return false;
            }
            // Returns the entity's IsPipeBend result after the usual cached lookup.
            bool check = fent.IsPipeBend();
            GC.KeepAlive(this);
            return check;
        }

        /// <summary>
        /// BEND1曲面部分の部材変更不可
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsPipeBendParts(ContainerNode node)
        {
            ValleLia.Entities.Facility.FacilityEntity fEntity = null;
            return this.IsPipeBendParts(node, ref fEntity);
        }


        /// <summary>
        /// 送りルートの長さ最大ダクト判定
        /// </summary>
        /// <param name="node"></param>
        /// <param name="fEntity"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsMaxCutLengthDuct(ContainerNode node, ref FacilityEntity fEntity, double maxLength)
        {
            if (node == null)
            {
                return false;
            }
            FacilityEntity fent = fEntity;
            if (fent == null || fent.ID != node.ID)
            {
                fEntity = this.FindFacilityEntity(node);
            }
            fent = fEntity;
            if (fent == null)
            {
                return false;
            }
            // The entity's "Length" parameter is read as text and converted to a number. The
            // result is true only when that number is near maxLength according to
            // Calc.IsNearValue, and false when the parameter is absent. Example: a Length of
            // "4000" with maxLength 4000.0 gives true.
            string p = null;
            if (fent.GetParameter("Length", ref p))
            {
                double p9 = StringConvert.ToDouble(p);
                bool check = ValleLia.Math.Calc.IsNearValue(maxLength, p9);
                GC.KeepAlive(this);
                return check;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 送りルートの長さ最大ダクト判定
        /// </summary>
        /// <param name="node"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsMaxCutLengthDuct(ContainerNode node, double maxLength)
        {
            ValleLia.Entities.Facility.FacilityEntity fEntity = null;
            return this.IsMaxCutLengthDuct(node, ref fEntity, maxLength);
        }

        /// <summary>
        /// ネックかどうか
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsNeck(ContainerNode node, ref FacilityEntity facilityEntity)
        {
            if (node == null)
            {
                return false;
            }
            FacilityEntity fent = facilityEntity;
            if (fent == null || fent.ID != node.ID)
            {
                facilityEntity = this.FindFacilityEntity(node);
            }
            fent = facilityEntity;
            // The looked-up entity stays in facilityEntity for the caller whether or not it is a
            // neck.
            if (fent != null && fent.IsNeck())
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// ネックかどうか
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsNeck(ContainerNode node)
        {
            ValleLia.Entities.Facility.FacilityEntity fEntity = null;
            return this.IsNeck(node, ref fEntity);
        }

        /// <summary>
        /// 可変寸法用ゼロ品なら置換変更を許可する
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsZeroParts(ContainerNode node, ref FacilityEntity facilityEntity)
        {
            if (node == null)
            {
                return false;
            }
            FacilityEntity fent = facilityEntity;
            if (fent == null || fent.ID != node.ID)
            {
                facilityEntity = this.FindFacilityEntity(node);
            }
            fent = facilityEntity;
            // The looked-up entity is written back whether or not it is a zero part, as in IsNeck.
            if (fent != null && fent.IsZeroParts())
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 可変寸法用ゼロ品なら置換変更を許可する
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsZeroParts(ContainerNode node)
        {
            ValleLia.Entities.Facility.FacilityEntity fEntity = null;
            return this.IsZeroParts(node, ref fEntity);
        }

        /// <summary>
        /// 問合せ品なら置換変更を許可する
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsQuestionParts(ContainerNode node)
        {
            if (node == null)
            {
                return false;
            }
            // This check has no cached overload, so it always looks up the entity.
            FacilityEntity fent = this.FindFacilityEntity(node);
            if (fent == null)
            {
                return false;
            }
            bool check = fent.IsQuestionParts();
            GC.KeepAlive(this);
            return check;
        }

        /// <summary>
        /// 単独表示か
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsSingleDisp(ContainerNode node, Viewport viewport)
        {
            // Uses the given viewport's ID, or the container's current viewport when viewport is
            // null.
            uint viewportID;
            if (viewport != null)
            {
                viewportID = viewport.ViewportID;
            }
            else
            {
                viewportID = this.CurrentViewportID;
            }
            FacilityEntity fent = this.FindFacilityEntity(node);
            int i = 0;
            // A node with no entity of its own uses the first connected route node that has one.
            // If none has one, the result is false.
            if (fent == null)
            {
                while (i < node.ParentNodeCount + node.BranchNodeCount)
                {
                    fent = this.FindFacilityEntity(node.GetRouteNode(i));
                    i++;
                    if (fent != null)
                    {
                        break;
                    }
                }
            }
            if (fent != null && fent.IsSingle(viewportID) == true)
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }


        /// <summary>
        /// ルートに沿って移動可能な継手か
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CanMoveAlongRouteJunction(ContainerNode node, ref FacilityEntity facilityEntity)
        {
            if (node == null)
            {
                return false;
            }
            // Only fixed junctions qualify, so route nodes and nodes whose parts can change are
            // rejected. The entity must also be one the route can push (IsMoveByRoute), and that
            // call fills facilityEntity.
            if (node.IsRoute())
            {
                GC.KeepAlive(this);
                return false;
            }
            if (node.Movement.CanChangeParts())
            {
                GC.KeepAlive(this);
                return false;
            }
            if (IsMoveByRoute(node, ref facilityEntity) == false)
            {
                return false;
            }
            // 1ルートの接続の場合は、接続口より方向を判定する
            Point prVector = Point.Empty;
            // With exactly one connection, the reference direction comes from the entity's chained
            // item at the port where that neighbour attaches, not from the neighbour's movement.
            if (node.ParentNodeCount + node.BranchNodeCount == 1 && facilityEntity != null)
            {
                short p1 = (short)node.GetPortNo(node.get_Node(0));
                ChainedItem ci = facilityEntity.GetChainedItem(p1);
                if (ci != null)
                {
                    prVector = ci.Vector;
                }
            }
            // If there is still no reference vector, the first route's direction becomes the
            // reference, and every later route must be parallel to it. Example: two routes on one
            // straight line can pass, while a perpendicular second route returns false.
            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
            {
                if (prVector.IsEmpty())
                {
                    prVector = node.GetRouteNode(i).Movement.Vector;
                }
                else
                {
                    Point vec = node.GetRouteNode(i).Movement.Vector;
                    // 平行でなければ常時変更不能
                    if (prVector.IsParallel(vec) == false)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }
            // facilityEntity is non-null here, because IsMoveByRoute returns true only after
            // finding it. The junction also needs its base point to lie on the extension of all
            // its chained item points.
            Point p = facilityEntity.BasePoint;
            bool CanMoveAlongRouteJunction = facilityEntity.ChainedItems.IsBasePointExtensionOfAllPoints(p);
            GC.KeepAlive(this);
            return CanMoveAlongRouteJunction;
        }

        /// <summary>
        /// ルートに沿って移動可能な継手か
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CanMoveAlongRouteJunction(ContainerNode node)
        {
            ValleLia.Entities.Facility.FacilityEntity fEntity = null;
            return this.CanMoveAlongRouteJunction(node, ref fEntity);
        }

        /// <summary>
        /// ダミー品かどうか
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsDummyJunction(ContainerNode node)
        {
            if (node == null)
            {
                return false;
            }
            // Uses the same fixed-junction gate as CanMoveAlongRouteJunction. A dummy entity then
            // counts only if it carries the ExternalReferenceSubstituteEntity property; a
            // non-dummy entity gives false.
            if (node.IsRoute())
            {
                GC.KeepAlive(this);
                return false;
            }
            if (node.Movement.CanChangeParts())
            {
                GC.KeepAlive(this);
                return false;
            }
            FacilityEntity fent = this.FindFacilityEntity(node);
            if (fent != null && fent.IsDummy())
            {
                bool check = fent.ContainsProperty("ExternalReferenceSubstituteEntity");
                GC.KeepAlive(this);
                return check;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 固定ルートでの設置角度を変更するか
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CanTiltJunction(ContainerNode node, ref FacilityEntity facilityEntity)
        {
            if (node == null)
            {
                return false;
            }
            if (node.IsRoute())
            {
                GC.KeepAlive(this);
                return false;
            }
            if (node.Movement.CanChangeParts())
            {
                GC.KeepAlive(this);
                return false;
            }
            // The gate is the same as in CanMoveAlongRouteJunction, but there is no parallel-route
            // test, so a junction whose routes meet at an angle can still pass.
            if (IsMoveByRoute(node, ref facilityEntity) == false)
            {
                return false;
            }
            FacilityEntity fent = facilityEntity;
            if (fent != null && fent.ChainedItems != null)
            {
                // The result depends only on whether the base point lies on the extension of all
                // chained item points.
                Point p = facilityEntity.BasePoint;
                bool CanTiltJunction = facilityEntity.ChainedItems.IsBasePointExtensionOfAllPoints(p);
                GC.KeepAlive(this);
                return CanTiltJunction;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 固定ルートでの設置角度を変更するか
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CanTiltJunction(ContainerNode node)
        {
            ValleLia.Entities.Facility.FacilityEntity fEntity = null;
            return CanTiltJunction(node, ref fEntity);
        }

        /// <summary>
        /// ルートで押し出せる品
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsMoveByRoute(ContainerNode node, ref FacilityEntity facilityEntity)
        {
            if (node == null)
            {
                return false;
            }
            // Same cached lookup with write-back as the other ref overloads. The junction checks
            // above rely on it to fill facilityEntity.
            FacilityEntity fent = facilityEntity;
            if (fent == null || fent.ID != node.ID)
            {
                facilityEntity = this.FindFacilityEntity(node);
            }
            fent = facilityEntity;
            if (fent == null)
            {
                return false;
            }
            bool check = fent.IsMoveByRoute();
            GC.KeepAlive(this);
            return check;
        }

        /// <summary>
        /// ルートで押し出せる品
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsMoveByRoute(ContainerNode node)
        {
            ValleLia.Entities.Facility.FacilityEntity fEntity = null;
            return this.IsMoveByRoute(node, ref fEntity);
        }
    }
}
