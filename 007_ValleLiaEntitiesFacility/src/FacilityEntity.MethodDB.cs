/*
 * Works out the processing-method DB values for a facility part: pipe expansion, threading
 * (clincher), bending, burring, welding, flare and grooving. It can also fill an optional posList
 * that pairs an entity or edge ID with the point where each value applies. The GetDefaultMethod*
 * methods derive values from the bend route around this entity and from the settings tables under
 * Application. The GetAllDefaultMethod* methods and GetMethodWeldDB first use a value stored in
 * methodDB and otherwise fall back to those defaults; a pipe bend hands the work to its first
 * connected route entity. The SetMethod*DB methods create methodDB on first use and fill it from a
 * log, so they decide which path the getters take.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 配管部品テーブルのエンティティのクラスです
    /// </summary>
    public abstract partial class FacilityEntity : PartsEntity,
                                           IMove,
                                           IRotate,
                                           IScale,
                                           IReverse,
                                           IDeleteRange,
                                           IModifyPieceMove,
                                           IModifyPieceRotate,
                                           IModifyPieceDelete,
                                           IContainerMove,
                                           IRouteInfomation,
                                           IBaseFloorName,
                                           IPrivateViewport,
                                           IElBoard,
                                           ISymbolSubscript,
                                           ISharedViewport
    {
        #region Method

        /// <summary>
        /// 拡管加工のＤＢ値を返します（管図参照）
        /// </summary>
        public List<double> GetDefaultMethodExpansion(List<KeyValuePair<uint, Point>> posList)
        {
            // edge1 and edge2 are written only through the ref argument of GetBendStartPoint and
            // GetBendEndPoint, and only when a position is recorded for that side.
            uint edge2 = 0;
            uint edge1 = 0;
            List<ContainerNode> list;
            ContainerNode node;
            int i;
            ContainerNode node2;
            ContainerNode node3;
            List<double> ret = new List<double>();

            // The caller's posList is emptied first, so that after the call it holds only points
            // added by this call, in the same order as the values in ret.
            if (posList != null) posList.Clear();

            // node is set only inside the loop and is never reset between the two passes. If the
            // end pass finds no qualifying end, the node chosen on the start pass is used again
            // for the end-side lookup.
            node = null;

            Container cont = null;
            // The container is looked up only for a positive ContainerID. Otherwise cont stays
            // null and the method returns the empty ret.
            if (this.ContainerID > 0)
            {
                cont = FindEntity(this.containerID) as Container;
            }

            if (cont != null)
            {
                // The loop below treats list[0] and the last element of these bend-route nodes as
                // the two candidate ends of the route.
                list = cont.GetBendRouteNodes(this);
                if (list != null)
                {
                    // This is the straight pipe with only an end bend. It applies to a single-node
                    // route that is a Pipe with near-zero bend length, whose chained items 1 and 2
                    // both exist, lie at nearly the same point and are not both of insert type
                    // "オス". That route yields no expansion value.
                    if (list.Count == 1)
                    {
                        Pipe pipe = FindEntity(list[0].ID) as Pipe;
                        //エンドベンドだけ直管
                        if (pipe != null && Calc.IsNearZero(pipe.BendLengthRealLines) && ChainedItems[1] != null && ChainedItems[2] != null &&
                            ChainedItems[1].Point.IsNear(ChainedItems[2].Point) &&
                            (ChainedItems[1].InsertTypeName != "オス" || ChainedItems[2].InsertTypeName != "オス"))
                        {
                            return ret;
                        }
                    }

                    // The loop has no exit condition of its own. The break at i == 1 makes it run
                    // exactly two passes: i = 0 for the start side, checked against
                    // ProcessingMethodS, and i = 1 for the end side, checked against
                    // ProcessingMethodE.
                    for (i = 0; ; i++)
                    {
                        node2 = list[0];
                        node3 = list[list.Count - 1];
                        // On the start pass an end qualifies when its Parent is not in the route
                        // list, and the first element is tried before the last. Example: with
                        // route nodes A, B, C where A's parent lies outside the list, A is chosen
                        // even if C would also qualify.
                        if (i == 0)
                        {
                            if (!list.Contains(node2.Parent))
                            {
                                node = node2;
                            }
                            else if (!list.Contains(node3.Parent))
                            {
                                node = node3;
                            }
                        }
                        else if (!list.Contains(node2.GetBranch(0)))
                        {
                            node = node2;
                        }
                        else if (!list.Contains(node3.GetBranch(0)))
                        {
                            node = node3;
                        }
                        if (node != null)
                        {
                            // The DB value is keyed by the PartsID of the entity at the chosen end
                            // node, not by this entity's own PartsID.
                            FacilityEntity entity = FindEntity(node.ID) as FacilityEntity;
                            if (entity != null)
                            {
                                string str = null;
                                if (i == 0)
                                {
                                    // Only a start-side parameter equal to "拡管加工" adds a value. A
                                    // missing parameter or any other text adds nothing for this
                                    // side.
                                    if (this.GetParameter("ProcessingMethodS", ref str))
                                    {
                                        if (str == "拡管加工")
                                        {
                                            ret.Add(ExpansionDBSettings.GetDB(entity.PartsID.FullID));

                                            if (posList != null)
                                            {
                                                // A point is recorded only when this object's
                                                // runtime type is exactly Pipe. For subclasses and
                                                // other types the DB value is still added but no
                                                // position, so ret and posList can differ in length.
                                                if (this.GetType() == typeof(Pipe))
                                                {
                                                    // GetBendStartPoint returns the bend start point and
                                                    // reports its edge ID through edge1; the pair is
                                                    // stored as (edge, point).
                                                    Point origin3 = ((Pipe)this).GetBendStartPoint(ref edge1);

                                                    KeyValuePair<uint, Point> valueB1 = new KeyValuePair<uint, Point>(edge1, origin3);
                                                    posList.Add(valueB1);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (this.GetParameter("ProcessingMethodE", ref str))
                                {
                                    // This is the end-side counterpart of the start branch above,
                                    // reading ProcessingMethodE and recording the bend end point
                                    // with edge2.
                                    if (str == "拡管加工")
                                    {
                                        ret.Add(ExpansionDBSettings.GetDB(entity.PartsID.FullID));
                                        if (posList != null)
                                        {
                                            if (this.GetType() == typeof(Pipe))
                                            {
                                                Point origin2 = ((Pipe)this).GetBendEndPoint(ref edge2);

                                                KeyValuePair<uint, Point> valueB2 = new KeyValuePair<uint, Point>(edge2, origin2);
                                                posList.Add(valueB2);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (i == 1)
                        {
                            break;
                        }
                    }
                }
            }
            // ret holds zero, one or two values, since each pass adds at most one.
            return ret;
        }

        /// <summary>
        /// Convenience overload that skips collecting positions by passing a null posList.
        /// </summary>
        public List<double> GetDefaultMethodExpansion()
        {
            return GetDefaultMethodExpansion(null);
        }

        /// <summary>
        /// クリンチャリングのＤＢ値を返します（管図参照）
        /// </summary>
        public List<double> GetDefaultMethodClincher(List<KeyValuePair<uint, Point>> posList)
        {
            // Follows the same two-pass end detection as GetDefaultMethodExpansion, including the
            // single straight-pipe early return. The difference is that each side matches the
            // processing method "ねじ切り加工" and reads its value from ClincherDBSettings.
            uint edge2 = 0;
            uint edge1 = 0;
            List<ContainerNode> list;
            ContainerNode node;
            int i;
            ContainerNode node2;
            ContainerNode node3;
            List<double> ret = new List<double>();

            // Clearing posList keeps its entries aligned with the values returned by this call
            // only.
            if (posList != null) posList.Clear();

            // As in the expansion method, node carries over from the start pass when the end pass
            // finds no end whose first branch leaves the route.
            node = null;

            Container cont = null;
            if (this.ContainerID > 0)
            {
                cont = FindEntity(this.containerID) as Container;
            }

            if (cont != null)
            {
                // The candidate ends are the first and last of these bend-route nodes, picked on
                // the start pass by Parent and on the end pass by GetBranch(0).
                list = cont.GetBendRouteNodes(this);
                if (list != null)
                {
                    if (list.Count == 1)
                    {
                        Pipe pipe = FindEntity(list[0].ID) as Pipe;
                        //エンドベンドだけ直管
                        if (pipe != null && Calc.IsNearZero(pipe.BendLengthRealLines) && ChainedItems[1] != null && ChainedItems[2] != null &&
                            ChainedItems[1].Point.IsNear(ChainedItems[2].Point) &&
                            (ChainedItems[1].InsertTypeName != "オス" || ChainedItems[2].InsertTypeName != "オス"))
                        {
                            return ret;
                        }
                    }

                    for (i = 0; ; i++)
                    {
                        node2 = list[0];
                        node3 = list[list.Count - 1];
                        if (i == 0)
                        {
                            if (!list.Contains(node2.Parent))
                            {
                                node = node2;
                            }
                            else if (!list.Contains(node3.Parent))
                            {
                                node = node3;
                            }
                        }
                        else if (!list.Contains(node2.GetBranch(0)))
                        {
                            node = node2;
                        }
                        else if (!list.Contains(node3.GetBranch(0)))
                        {
                            node = node3;
                        }
                        if (node != null)
                        {
                            // The clincher DB key is the FullID of the part at the chosen end
                            // node.
                            FacilityEntity entity = FindEntity(node.ID) as FacilityEntity;
                            if (entity != null)
                            {
                                string str = null;
                                if (i == 0)
                                {
                                    // The start side contributes only when ProcessingMethodS reads
                                    // "ねじ切り加工".
                                    if (this.GetParameter("ProcessingMethodS", ref str))
                                    {
                                        if (str == "ねじ切り加工")
                                        {
                                            ret.Add(ClincherDBSettings.GetDB(entity.PartsID.FullID));

                                            if (posList != null)
                                            {
                                                // As with expansion, only an entity whose runtime
                                                // type is exactly Pipe records the start point
                                                // together with its edge ID.
                                                if (this.GetType() == typeof(Pipe))
                                                {
                                                    Point origin3 = ((Pipe)this).GetBendStartPoint(ref edge1);

                                                    KeyValuePair<uint, Point> valueB1 = new KeyValuePair<uint, Point>(edge1, origin3);
                                                    posList.Add(valueB1);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (this.GetParameter("ProcessingMethodE", ref str))
                                {
                                    // The end side contributes only when ProcessingMethodE reads
                                    // "ねじ切り加工"; a Pipe then records its bend end point.
                                    if (str == "ねじ切り加工")
                                    {
                                        ret.Add(ClincherDBSettings.GetDB(entity.PartsID.FullID));
                                        if (posList != null)
                                        {
                                            if (this.GetType() == typeof(Pipe))
                                            {
                                                Point origin2 = ((Pipe)this).GetBendEndPoint(ref edge2);

                                                KeyValuePair<uint, Point> valueB2 = new KeyValuePair<uint, Point>(edge2, origin2);
                                                posList.Add(valueB2);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (i == 1)
                        {
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Convenience overload with no position output.
        /// </summary>
        public List<double> GetDefaultMethodClincher()
        {
            return GetDefaultMethodClincher(null);
        }

        /// <summary>
        /// 曲げ加工のＤＢ値を返します（管図参照）
        /// </summary>
        public List<double> GetDefaultMethodBend(List<KeyValuePair<uint, Point>> posList)
        {
            List<double> list = new List<double>();

            // posList is emptied up front, so a non-route entity or the early return hands back an
            // empty point list.
            if (posList != null) posList.Clear();

            // Only route entities produce bend values; any other entity returns the empty list.
            if (this.IsRoute())
            {
                DbEntities bendRouteEntities = GetBendRouteEntities();
                // The pattern match both checks that the single route entity is a Pipe and binds
                // it for the straight-pipe, end-bend-only test below.
                if (bendRouteEntities.Count == 1 && bendRouteEntities[0] is Pipe pipe)
                {
                    //エンドベンドだけ直管
                    if (Calc.IsNearZero(pipe.BendLengthRealLines) && ChainedItems[1] != null && ChainedItems[2] != null &&
                        ChainedItems[1].Point.IsNear(ChainedItems[2].Point) &&
                        (ChainedItems[1].InsertTypeName != "オス" || ChainedItems[2].InsertTypeName != "オス"))
                    {
                        return list;
                    }
                }
                
                // Adds one value per pipe bend found among the route entities. Every value comes
                // from BendDBSettings keyed by this entity's PartsID, so the entries are equal.
                // Example: a route with two bends yields two identical values, plus two positions,
                // each holding that bend's ID and BasePoint.
                foreach (DbEntity entity in bendRouteEntities.Values)
                {
                    FacilityEntity entity2 = entity as FacilityEntity;
                    if (entity2 != null)
                    {
                        if (entity2.IsPipeBend())
                        {
                            list.Add(ValleLia.Application.BendDBSettings.GetDB(this.PartsID.FullID));

                            if (posList != null)
                            {
                                Point basePointPosition = entity2.BasePoint;
                                KeyValuePair<uint, Point> value = new KeyValuePair<uint, Point>(entity2.ID, basePointPosition);
                                posList.Add(value);
                            }
                        }
                    }
                }
            }
            return list;
        }

        public List<double> GetDefaultMethodBend()
        {
            return GetDefaultMethodBend(null);
        }

        /// <summary>
        /// バリ取り加工のＤＢ値を返します（管図参照）
        /// </summary>
        public List<double> GetDefaultMethodBurring(List<KeyValuePair<uint, Point>> posList)
        {
            List<double> list = new List<double>();

            // posList is cleared so that its entries match this call's burring values only.
            if (posList != null) posList.Clear();

            // Burring values are collected only for route entities.
            if (this.IsRoute())
            {
                DbEntities entities = this.GetBendRouteEntities();
                if (entities.Count == 1 && entities[0] is Pipe pipe)
                {
                    //エンドベンドだけ直管
                    if (Calc.IsNearZero(pipe.BendLengthRealLines) && ChainedItems[1] != null && ChainedItems[2] != null &&
                        ChainedItems[1].Point.IsNear(ChainedItems[2].Point) &&
                        (ChainedItems[1].InsertTypeName != "オス" || ChainedItems[2].InsertTypeName != "オス"))
                    {
                        return list;
                    }
                }

                foreach (DbEntity entity in entities.Values)
                {
                    FacilityEntity entity2 = entity as FacilityEntity;
                    if (entity2 != null)
                    {
                        // For every route entity, its connected entities are checked for burring
                        // parts that hang off it.
                        List<FacilityEntity> connectEntity = entity2.GetConnectEntity(null, true, true);

                        for (int i = 0; i < connectEntity.Count; i++)
                        {
                            // Packing and weld entity types are skipped. A connected part counts
                            // only when the PartsID built from its sheet and folder IDs is a
                            // burring sheet.
                            if (connectEntity[i].EntityType != "Facility.Packing.Packing" &&
                                connectEntity[i].EntityType != "Facility.Packing.Weld" &&
                                new PartsID(connectEntity[i].PartsSheetID, connectEntity[i].PartsFolderID).IsBurringSheet())
                            {
                                ContainerNode node = entity2.GetContainerNode();
                                ContainerNode node2 = connectEntity[i].GetContainerNode();
                                // A value is added only when the connected part's wedge parent
                                // route node is this route entity's own node. Each burring is
                                // therefore counted once, against the route it branches from.
                                if (node.IsWedgeParentRouteNode(node2))
                                {
                                    ContainerNode branch = node2.GetWedgeParentRouteNode();
                                    if (node.ID == branch.ID)
                                    {
                                        // The key joins this route entity's folder path with the
                                        // part's fabricate size text. Example: folder "F" and size
                                        // text "S" give the key "F\S".
                                        list.Add(ValleLia.Application.BurringDBSettings.GetDB(entity2.PartsID.FolderFullID + @"\" + connectEntity[i].GetFabricateSizeText()));

                                        if (posList != null)
                                        {
                                            Point basePointPosition = connectEntity[i].BasePoint;
                                            // The stored ID is the route entity's, while the point
                                            // is the burring part's BasePoint.
                                            KeyValuePair<uint, Point> value = new KeyValuePair<uint, Point>(entity2.ID, basePointPosition);
                                            posList.Add(value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        public List<double> GetDefaultMethodBurring()
        {
            return GetDefaultMethodBurring(null);
        }

        /// <summary>
        /// 単管ベンド加工用の溶接DBをかえします
        /// </summary>
        public List<double> GetBendMethodWeldDB()
        {
            // Only a pipe bend has bend-specific weld values; any other entity gets null.
            if (this.IsPipeBend() == false)
            {
                return null;
            }

            List<double> list = null;

            // The bend's own weld data is not used. It borrows the weld values of its first
            // connected route entity.
            List<FacilityEntity> siblings = GetConnectEntity(null, true);

            for (int i = 0; i < siblings.Count; i++)
            {
                if (siblings[i].IsRoute() == false)
                {
                    continue;
                }

                // A fresh posList is passed only to satisfy the overload, and its contents are
                // discarded after the call.
                List<KeyValuePair<uint, Point>> posList = new List<KeyValuePair<uint, Point>>();

                // The call uses branch = false and isAll = true, so a stored weld override on that
                // route entity is returned as a single value.
                list = siblings[i].GetMethodWeldDB(false, true, posList);
                break;
            }

            // Stays null when no connected entity is a route.
            return list;
        }

        /// <summary>
        /// 溶接のDB値を取得
        /// </summary>
        public List<double> GetMethodWeldDB(bool branch,
            bool isAll)
        {
            // Convenience overload that collects no positions.
            return GetMethodWeldDB(branch, isAll, null);
        }

        /// <summary>
        /// 溶接のDB値を取得
        /// </summary>
        public List<double> GetMethodWeldDB(bool branch,
            bool isAll,
            List<KeyValuePair<uint, Point>> posList)
        {
            // posList is emptied even when a stored weld value is returned, so in that case the
            // caller gets an empty point list.
            if (posList != null) posList.Clear();

            List<double> list = new List<double>();
            // A weld value set from a log through SetMethodWeldDB takes precedence over the
            // computed default.
            if ((methodDB != null) && (methodDB.Weld != null))
            {
                // With a stored override and both flags false, the result is an empty list rather
                // than the stored value.
                if (isAll == false && branch == false)
                {
                    return list;
                }

                list.Add(StringConvert.ToDouble(methodDB.Weld));
                return list;
            }

            // Without a stored weld value, the default computation receives the same flags and
            // posList.
            list = GetDefaultMethodWeld(branch,
                                        isAll,
                                        posList);
            return list;
        }

        /// <summary>
        /// フレア加工のＤＢ値を管図値か、ない場合はデフォルト値を返します
        /// </summary>
        public List<double> GetAllDefaultMethodFlare(List<KeyValuePair<uint, Point>> posList)
        {
            // list stays null until a value is found, so callers must handle a null result.
            List<double> list = null;
            // For a pipe bend, the flare value comes from the first connected route entity rather
            // than from the bend itself.
            if (this.IsPipeBend())
            {
                var siblngs = this.GetConnectEntity(null, true);

                for (int i = 0; i < siblngs.Count; i++)
                {
                    if (siblngs[i].IsRoute())
                    {
                        // A stored flare value on the route neighbour wins and gives one converted
                        // value, and posList is left as the caller passed it.
                        if (siblngs[i].MethodDBFlare != null)
                        {
                            if (list == null)
                            {
                                list = new List<double>();
                            }
                            list.Add(StringConvert.ToDouble(siblngs[i].MethodDBFlare));
                        }
                        else
                        {
                            List<KeyValuePair<uint, Point>> posListB = new List<KeyValuePair<uint, Point>>();
                            // Without a stored value, the neighbour's default flare values are
                            // computed together with their positions into a separate list.
                            List<double> listB = siblngs[i].GetDefaultMethodFlare(posListB);  // 曲げ管のすぐ前後の管路を検出してそれぞれのDBを取得する

                            // On the route neighbour handled here list is still null. The
                            // neighbour's list object therefore becomes the result, and posList is
                            // replaced by its positions.
                            if (list == null)
                            {
                                list = listB;
                                if (posList != null)
                                {
                                    posList.Clear();
                                    posList.AddRange(posListB);
                                }
                            }
                            else
                            {
                                list.AddRange(listB);
                                if (posList != null)
                                {
                                    posList.AddRange(posListB);
                                }
                            }
                        }
                        // Only the first connected route entity is consulted. If there is none,
                        // the result is null and posList is not touched.
                        break;
                    }
                }
            }
            else
            {
                // For an entity that is not a bend, its own stored flare value wins and posList is
                // not touched. Otherwise the default fills posList.
                if (this.methodDB != null && this.methodDB.Flare != null)
                {
                    if (list == null)
                    {
                        list = new List<double>();
                    }
                    list.Add(StringConvert.ToDouble(this.methodDB.Flare));
                }
                else
                {
                    list = this.GetDefaultMethodFlare(posList);
                }
            }
            return list;
        }

        /// <summary>
        /// 溝切り加工のＤＢ値を管図値か、ない場合はデフォルト値を返します
        /// </summary>
        public List<double> GetAllDefaultMethodGrooving(List<KeyValuePair<uint, Point>> posList)
        {
            // Resolves the grooving value the same way as GetAllDefaultMethodFlare, using
            // MethodDBGrooving and methodDB.Grooving for the stored override and
            // GetDefaultMethodGrooving as the fallback.
            List<double> list = null;
            if (this.IsPipeBend())
            {
                // A pipe bend reads the value from its first connected route entity.
                var siblngs = this.GetConnectEntity(null, true);

                for (int i = 0; i < siblngs.Count; i++)
                {
                    if (siblngs[i].IsRoute())
                    {
                        // A stored grooving value on that neighbour gives a single converted value
                        // and leaves posList as passed.
                        if (siblngs[i].MethodDBGrooving != null)
                        {
                            if (list == null)
                            {
                                list = new List<double>();
                            }
                            list.Add(StringConvert.ToDouble(siblngs[i].MethodDBGrooving));
                        }
                        else
                        {
                            List<KeyValuePair<uint, Point>> posListB = new List<KeyValuePair<uint, Point>>();
                            List<double> listB = siblngs[i].GetDefaultMethodGrooving(posListB);  // 曲げ管のすぐ前後の管路を検出してそれぞれのDBを取得する

                            if (list == null)
                            {
                                // The neighbour's default list is returned directly, and posList
                                // is replaced with its positions.
                                list = listB;
                                if (posList != null)
                                {
                                    posList.Clear();
                                    posList.AddRange(posListB);
                                }
                            }
                            else
                            {
                                list.AddRange(listB);
                                if (posList != null)
                                {
                                    posList.AddRange(posListB);
                                }
                            }
                        }
                        break;
                    }
                }
            }
            else
            {
                // For an entity that is not a bend, its stored grooving value takes precedence
                // over the computed default.
                if (this.methodDB != null && this.methodDB.Grooving != null)
                {
                    if (list == null)
                    {
                        list = new List<double>();
                    }
                    list.Add(StringConvert.ToDouble(this.methodDB.Grooving));
                }
                else
                {
                    list = this.GetDefaultMethodGrooving(posList);
                }
            }
            return list;
        }

        /// <summary>
        /// 拡管加工のＤＢ値を管図値か、ない場合はデフォルト値を返します
        /// </summary>
        public List<double> GetAllDefaultMethodExpansion(List<KeyValuePair<uint, Point>> posList)
        {
            // Same resolution as for flare, with expansion data. A stored value gives one number,
            // and the default comes from the two-pass end detection in GetDefaultMethodExpansion.
            List<double> list = null;
            if (this.IsPipeBend())
            {
                // A pipe bend delegates to its first connected route entity; with none connected,
                // null is returned.
                var siblngs = this.GetConnectEntity(null, true);

                for (int i = 0; i < siblngs.Count; i++)
                {
                    if (siblngs[i].IsRoute())
                    {
                        if (siblngs[i].MethodDBExpansion != null)
                        {
                            if (list == null)
                            {
                                list = new List<double>();
                            }
                            list.Add(StringConvert.ToDouble(siblngs[i].MethodDBExpansion));
                        }
                        else
                        {
                            List<KeyValuePair<uint, Point>> posListB = new List<KeyValuePair<uint, Point>>();
                            // The route neighbour's expansion default is keyed by its own route
                            // ends, and a position is recorded only when that neighbour is exactly
                            // a Pipe.
                            List<double> listB = siblngs[i].GetDefaultMethodExpansion(posListB);  // 曲げ管のすぐ前後の管路を検出してそれぞれのDBを取得する

                            if (list == null)
                            {
                                list = listB;
                                if (posList != null)
                                {
                                    posList.Clear();
                                    posList.AddRange(posListB);
                                }
                            }
                            else
                            {
                                list.AddRange(listB);
                                if (posList != null)
                                {
                                    posList.AddRange(posListB);
                                }
                            }
                        }
                        // The loop ends at the first route neighbour, whether it had a stored
                        // value or not.
                        break;
                    }
                }
            }
            else
            {
                // For an entity that is not a bend, its stored expansion value wins and posList
                // stays untouched; otherwise GetDefaultMethodExpansion clears and fills posList.
                if (this.methodDB != null && this.methodDB.Expansion != null)
                {
                    if (list == null)
                    {
                        list = new List<double>();
                    }
                    list.Add(StringConvert.ToDouble(this.methodDB.Expansion));
                }
                else
                {
                    list = this.GetDefaultMethodExpansion(posList);
                }
            }
            return list;
        }

        /// <summary>
        /// クリンチャリングのＤＢ値を管図値か、ない場合はデフォルト値を返します
        /// </summary>
        public List<double> GetAllDefaultMethodClincher(List<KeyValuePair<uint, Point>> posList)
        {
            // Same resolution pattern, using MethodDBClincher and methodDB.Clincher for the
            // override and GetDefaultMethodClincher as the fallback.
            List<double> list = null;
            if (this.IsPipeBend())
            {
                var siblngs = this.GetConnectEntity(null, true);

                for (int i = 0; i < siblngs.Count; i++)
                {
                    if (siblngs[i].IsRoute())
                    {
                        if (siblngs[i].MethodDBClincher != null)
                        {
                            if (list == null)
                            {
                                list = new List<double>();
                            }
                            list.Add(StringConvert.ToDouble(siblngs[i].MethodDBClincher));
                        }
                        else
                        {
                            List<KeyValuePair<uint, Point>> posListB = new List<KeyValuePair<uint, Point>>();
                            // The neighbour's default holds at most two values, one for each route
                            // end whose processing method is "ねじ切り加工".
                            List<double> listB = siblngs[i].GetDefaultMethodClincher(posListB);  // 曲げ管のすぐ前後の管路を検出してそれぞれのDBを取得する

                            if (list == null)
                            {
                                list = listB;
                                if (posList != null)
                                {
                                    posList.Clear();
                                    posList.AddRange(posListB);
                                }
                            }
                            else
                            {
                                list.AddRange(listB);
                                if (posList != null)
                                {
                                    posList.AddRange(posListB);
                                }
                            }
                        }
                        // Only the first route neighbour contributes to the result.
                        break;
                    }
                }
            }
            else
            {
                // For an entity that is not a bend, a stored clincher value gives one converted
                // number without positions.
                if (this.methodDB != null && this.methodDB.Clincher != null)
                {
                    if (list == null)
                    {
                        list = new List<double>();
                    }
                    list.Add(StringConvert.ToDouble(this.methodDB.Clincher));
                }
                else
                {
                    list = this.GetDefaultMethodClincher(posList);
                }
            }
            return list;
        }

        /// <summary>
        /// 曲げ加工のＤＢ値を管図値か、ない場合はデフォルト値を返します
        /// </summary>
        public List<double> GetAllDefaultMethodBend(List<KeyValuePair<uint, Point>> posList)
        {
            // Same resolution pattern for bending, using MethodDBBend and methodDB.Bend for the
            // override and GetDefaultMethodBend as the fallback.
            List<double> list = null;
            if (this.IsPipeBend())
            {
                var siblngs = this.GetConnectEntity(null, true);

                for (int i = 0; i < siblngs.Count; i++)
                {
                    if (siblngs[i].IsRoute())
                    {
                        if (siblngs[i].MethodDBBend != null)
                        {
                            if (list == null)
                            {
                                list = new List<double>();
                            }
                            list.Add(StringConvert.ToDouble(siblngs[i].MethodDBBend));
                        }
                        else
                        {
                            List<KeyValuePair<uint, Point>> posListB = new List<KeyValuePair<uint, Point>>();
                            // The neighbour's default bend list has one equal value per pipe bend
                            // on its route, keyed by the neighbour's PartsID.
                            List<double> listB = siblngs[i].GetDefaultMethodBend(posListB);  // 曲げ管のすぐ前後の管路を検出してそれぞれのDBを取得する

                            if (list == null)
                            {
                                list = listB;
                                if (posList != null)
                                {
                                    posList.Clear();
                                    posList.AddRange(posListB);
                                }
                            }
                            else
                            {
                                list.AddRange(listB);
                                if (posList != null)
                                {
                                    posList.AddRange(posListB);
                                }
                            }
                        }
                        // The loop ends after the first route neighbour; a bend with no route
                        // neighbour yields null.
                        break;
                    }
                }
            }
            else
            {
                // For an entity that is not a bend, a stored bend value wins; otherwise the
                // default gives one entry per bend in this entity's own route.
                if (this.methodDB != null && this.methodDB.Bend != null)
                {
                    if (list == null)
                    {
                        list = new List<double>();
                    }
                    list.Add(StringConvert.ToDouble(this.methodDB.Bend));
                }
                else
                {
                    list = this.GetDefaultMethodBend(posList);
                }
            }
            return list;
        }

        /// <summary>
        /// バリ取り加工のＤＢ値を管図値か、ない場合はデフォルト値を返します
        /// </summary>
        public List<double> GetAllDefaultMethodBurring(List<KeyValuePair<uint, Point>> posList)
        {
            // Same resolution pattern for burring, using MethodDBBurring and methodDB.Burring for
            // the override and GetDefaultMethodBurring as the fallback.
            List<double> list = null;
            if (this.IsPipeBend())
            {
                var siblngs = this.GetConnectEntity(null, true);

                for (int i = 0; i < siblngs.Count; i++)
                {
                    if (siblngs[i].IsRoute())
                    {
                        if (siblngs[i].MethodDBBurring != null)
                        {
                            if (list == null)
                            {
                                list = new List<double>();
                            }
                            list.Add(StringConvert.ToDouble(siblngs[i].MethodDBBurring));
                        }
                        else
                        {
                            List<KeyValuePair<uint, Point>> posListB = new List<KeyValuePair<uint, Point>>();
                            // The neighbour's default burring values are built from the burring
                            // parts that branch off its route entities, paired with their base
                            // points.
                            List<double> listB = siblngs[i].GetDefaultMethodBurring(posListB);  // 曲げ管のすぐ前後の管路を検出してそれぞれのDBを取得する

                            if (list == null)
                            {
                                list = listB;
                                if (posList != null)
                                {
                                    posList.Clear();
                                    posList.AddRange(posListB);
                                }
                            }
                            else
                            {
                                list.AddRange(listB);
                                if (posList != null)
                                {
                                    posList.AddRange(posListB);
                                }
                            }
                        }
                        // Only the first connected route entity is consulted.
                        break;
                    }
                }
            }
            else
            {
                // For an entity that is not a bend, a stored burring value takes precedence;
                // otherwise the default fills posList.
                if (this.methodDB != null && this.methodDB.Burring != null)
                {
                    if (list == null)
                    {
                        list = new List<double>();
                    }
                    list.Add(StringConvert.ToDouble(this.methodDB.Burring));
                }
                else
                {
                    list = this.GetDefaultMethodBurring(posList);
                }
            }
            return list;
        }

        /// <summary>
        /// 加工方法のDBチェック
        /// </summary>
        public bool CheckFabricateDB()
        {
            // The check fails unless one of the branches below sets it.
            bool ret = false;

            // Only pipe or unit-chart entities can pass. EnablePropertyPipeFabricate passes them
            // at once, without the type checks that follow.
            if (IsPipe() || IsUnitChart())
            {
                if (EnablePropertyPipeFabricate)
                {
                    ret = true;
                }
                else
                {
                    // Poly headers and poly-header parts never pass unless
                    // EnablePropertyPipeFabricate is set.
                    if (IsPolyHeader() == false && IsPolyHeaderParts() == false)
                    {
                        // These tests compare exact runtime types, so subclasses of the listed
                        // classes do not match.
                        if (GetType() == typeof(Pipe))
                        {
                            // A Pipe passes only when both chained items 1 and 2 exist and
                            // IsInversionRoute is false.
                            if (((Pipe)this).GetChainedItem(1) != null &&
                            ((Pipe)this).GetChainedItem(2) != null &&
                            (((Pipe)this).IsInversionRoute() == false))
                            {
                                ret = true;
                            }
                        }
                        else if (GetType() == typeof(Joint) ||
                                 GetType() == typeof(Burring) ||
                                 GetType() == typeof(Packing) ||
                                 GetType() == typeof(PipeBend) ||
                                 GetType() == typeof(Separator))
                        {
                            // Joint, Burring, Packing, PipeBend and Separator pass without further
                            // conditions.
                            ret = true;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// ログから溶接DBをセットする
        /// </summary>
        public void SetMethodWeldDB(string value)
        {
            // methodDB is created on first use. Only the Weld entry changes here, and the other
            // stored values are kept.
            if (methodDB == null)
            {
                methodDB = new MethodDB();
            }
            // The string is stored as given and converted to a number only when read. Storing null
            // removes the override, so GetMethodWeldDB goes back to the computed default.
            methodDB.Weld = value;
        }

        /// <summary>
        /// ログからフレアDBをセットする
        /// </summary>
        public void SetMethodFlareDB(string value)
        {
            // Lazy creation as above; setting Flare to null makes GetAllDefaultMethodFlare fall
            // back to GetDefaultMethodFlare.
            if (methodDB == null)
            {
                methodDB = new MethodDB();
            }
            methodDB.Flare = value;
        }

        /// <summary>
        /// ログから溝切り加工方法DBをセット
        /// </summary>
        public void SetMethodGroovingDB(string value)
        {
            // Lazy creation as above; only the Grooving entry is replaced.
            if (methodDB == null)
            {
                methodDB = new MethodDB();
            }
            methodDB.Grooving = value;
        }

        /// <summary>
        /// ログから拡管DBをセットする
        /// </summary>
        public void SetMethodExpansionDB(string value)
        {
            // Lazy creation as above; a non-null Expansion makes GetAllDefaultMethodExpansion
            // return this single value and no positions.
            if (methodDB == null)
            {
                methodDB = new MethodDB();
            }
            methodDB.Expansion = value;
        }

        /// <summary>
        /// ログからクリンチャリングDBをセット
        /// </summary>
        public void SetMethodClincherDB(string value)
        {
            // Lazy creation as above; only the Clincher entry is replaced.
            if (methodDB == null)
            {
                methodDB = new MethodDB();
            }
            methodDB.Clincher = value;
        }

        /// <summary>
        /// ログから曲げDBをセットする
        /// </summary>
        public void SetMethodBendDB(string value)
        {
            // Lazy creation as above; a non-null Bend overrides the per-bend default list with one
            // value.
            if (methodDB == null)
            {
                methodDB = new MethodDB();
            }
            methodDB.Bend = value;
        }

        /// <summary>
        /// ログからバリ取り加工方法DBをセット
        /// </summary>
        public void SetMethodBurringDB(string value)
        {
            // Lazy creation as above; a non-null Burring makes GetAllDefaultMethodBurring return
            // this single value without positions.
            if (methodDB == null)
            {
                methodDB = new MethodDB();
            }
            methodDB.Burring = value;
        }

        #endregion Method
    }
}
