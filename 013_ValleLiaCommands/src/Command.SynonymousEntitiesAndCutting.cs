/*
 * Widens an entity selection and builds cutting data for 2D export. IncludeSynonymousEntity swaps
 * single-line entities in a set for the route entities they lie on. It then optionally adds
 * bend-route members, zero-route dummy entities reached through container nodes, and single pipes
 * linked to route nodes; each pass gathers into a scratch set and merges afterwards. Export runs
 * from CreateCuttingLayoutInfoForExport2D, which builds one viewport record per layout viewport
 * through CreateCuttingViewportInfoForExport2D. That method calls CreateCuttingInfoForExport2D for
 * each entity to get its clipped cutting spaces, bucketed by sort number into eight lists appended
 * in bucket order.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Commands
{
    /// <summary>
    /// コマンド
    /// </summary>
    public abstract partial class Command
    {
        /// <summary>
        /// 閉路要素の送りルート要素を含めて、リストに含まれない要素をリストに追加する（回転、反転要素を含む）
        /// </summary>
        public void IncludeSynonymousEntity(DbEntities entities, bool isIncludeZeroRoute, bool isIncludeBendRoute, bool isIncludeSingleLine)
        {
            // includeEntities is the scratch set for every pass below. Each later pass clears it
            // first, so candidates from one pass never leak into the next merge.
            DbEntities includeEntities = new DbEntities();
            // Single lines are kept aside so they can be taken out of the caller's set only after
            // their route entities have been merged in.
            DbEntities singleLineEntities = new DbEntities();

            // 閉路リストへの追加
            foreach (DbEntity entity in entities.Values)
            {
                // Only SingleLine entities take part in this first pass. Every other entity stays
                // in the set and is examined by the later passes.
                SingleLine singleLine = entity as SingleLine;
                if (singleLine != null)
                {
                    singleLineEntities.Add(singleLine);

                    // A null OnLineIDs list means this single line adds no route entities, but it
                    // is still removed from the set further down.
                    if (singleLine.OnLineIDs != null)
                    {
                        for (int i = 0; i < singleLine.OnLineIDs.Count; i++)
                        {
                            // Skipping IDs already gathered avoids a second lookup and add when
                            // two single lines share route entities.
                            if (includeEntities.Contains(singleLine.OnLineIDs[i]) == false)
                            {
                                // IDs that do not resolve in the single line's database give null
                                // and are skipped.
                                DbEntity dbEntity = singleLine.Database.FindEntity(singleLine.OnLineIDs[i]);
                                if (dbEntity != null)
                                {
                                    // 閉路の始点と終点以外はすべて追加する
                                    if (i != 0 && i != singleLine.OnLineIDs.Count - 1)
                                    {
                                        // Example: with an OnLineIDs count of 4, indices 1 and 2
                                        // are added without further tests, while indices 0 and 3
                                        // must pass the route test in the else branch.
                                        includeEntities.Add(dbEntity);
                                    }
                                    // 閉路の始点と終点の場合は、給気・排気ルートの属性をもつもののみ追加
                                    else
                                    {
                                        // An endpoint that is not a FacilityEntity fails the cast
                                        // and is dropped. So is one whose IsRoute returns false.
                                        FacilityEntity entity2 = dbEntity as FacilityEntity;
                                        if (entity2 != null && entity2.IsRoute() == true)
                                        {
                                            includeEntities.Add(entity2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // 閉路要素がリストに存在しない場合は追加する
            foreach (DbEntity dbEntity in includeEntities.Values)
            {
                // The caller's set may already hold some of these route entities, so only IDs it
                // lacks are added.
                if (entities.Contains(dbEntity.ID) == false)
                {
                    entities.Add(dbEntity);
                }
            }

            // 単線要素をリストから削除する
            foreach (DbEntity dbEntity in singleLineEntities.Values)
            {
                // Removal comes after the merge, so the route entities a single line pointed to
                // stay in the set while the single line itself is taken out.
                if (entities.Contains(dbEntity.ID) == true)
                {
                    entities.Remove(dbEntity.ID);
                }
            }

            //----------------------------------
            // 回転送りルート
            //----------------------------------
            if (isIncludeBendRoute == true)
            {
                // The bend pass scans the set as it stands after the closed-path merge, so route
                // entities added above are also checked for bend routes.
                includeEntities.Clear();
                foreach (DbEntity dbEntity in entities.Values)
                {
                    if (includeEntities.Contains(dbEntity.ID) == false)
                    {
                        FacilityEntity facilityEntity = dbEntity as FacilityEntity;
                        if (facilityEntity != null)
                        {
                            // A null result from GetBendRouteEntities means the entity has no bend
                            // route, and it contributes nothing.
                            DbEntities bendRouteEntities = facilityEntity.GetBendRouteEntities();
                            if (bendRouteEntities != null)
                            {
                                foreach (DbEntity bendRouteEntity in bendRouteEntities)
                                {
                                    // 表示指定した要素に回転送りルートの要素が含まれない場合は、リストに追加する
                                    if (entities.Contains(bendRouteEntity.ID) == false && includeEntities.Contains(bendRouteEntity.ID) == false)
                                    {
                                        // Both containment checks keep a bend member reachable
                                        // from several entities from being gathered twice or
                                        // gathered when already present.
                                        includeEntities.Add(bendRouteEntity);
                                    }
                                }
                            }
                        }
                    }
                }

                // 送りルート要素がリストに存在しない場合は追加する
                foreach (DbEntity dbEntity in includeEntities.Values)
                {
                    // Merging happens only after the scan, so bend members found here are not
                    // themselves scanned for further bend routes in this pass.
                    if (entities.Contains(dbEntity.ID) == false)
                    {
                        entities.Add(dbEntity);
                    }
                }
            }

            //----------------------------------
            // ０送りルート
            //----------------------------------
            if (isIncludeZeroRoute == true)
            {
                // The zero-route pass scans the set including any bend members just merged.
                // Entities without a container node are passed over.
                includeEntities.Clear();
                foreach (DbEntity dbEntity in entities.Values)
                {
                    FacilityEntity facilityEntity = dbEntity as FacilityEntity;
                    if (facilityEntity != null)
                    {
                        ContainerNode node = facilityEntity.ContainerNode;
                        if (node != null)
                        {
                            // 分岐ノードの場合、分岐Ｔの送りルートが表示指定した要素に含まれない場合に追加する
                            if (node.IsWedgeNode() == true)
                            {
                                // For a wedge node the candidate is the node on its branch route.
                                // ID 0 is treated as a node with no backing entity and is skipped.
                                ContainerNode wedgeZeroRouteNode = node.GetWedgeBranchRouteNode();
                                if (wedgeZeroRouteNode != null && wedgeZeroRouteNode.ID != 0)
                                {
                                    // 指定した分岐Ｔの要素が表示要素に含まれない場合
                                    if (entities.Contains(wedgeZeroRouteNode.ID) == false)
                                    {
                                        // The cast gives null when the ID resolves to a missing or
                                        // non-facility entity, and the condition below then
                                        // rejects it.
                                        FacilityEntity wedgeZeroRouteEntity = facilityEntity.Database.FindEntity(wedgeZeroRouteNode.ID) as FacilityEntity;

                                        // 分岐ノードの反対側から分岐ノードへ至るノードを取得する
                                        ContainerNode nodeToBranch = wedgeZeroRouteNode.GetNodeToBranchingNodeOfOtherNodeSide(node);

                                        // 至るノードが存在しない、またはIDのない端点ノードの場合
                                        if (wedgeZeroRouteEntity != null && (nodeToBranch == null || (nodeToBranch.ID == 0 && nodeToBranch.NodeCount == 1)))
                                        {
                                            // 分岐送りルート要素が表示プリミティブ要素ではないかつ、リスト追加されていない場合は、リストに追加する
                                            if (wedgeZeroRouteEntity.IsDisplayPrimitive() == false && entities.Contains(wedgeZeroRouteEntity.ID) == false)
                                            {
                                                // Example: a wedge whose branch node has ID 42 and
                                                // is not in the set is added only under three
                                                // conditions. No node may lead back from the far
                                                // side, or that node is an end with ID 0 and
                                                // NodeCount 1. Entity 42 must also not be a display
                                                // primitive.
                                                includeEntities.Add(wedgeZeroRouteEntity);
                                            }
                                        }
                                    }
                                }
                            }
                            // 分岐ノード以外の場合
                            else if (node.NodeCount > 0)
                            {
                                // Each connection index of a non-wedge node is followed to its
                                // route. A null route, or a node list whose length is anything but
                                // two, gives no candidate for that index.
                                for (int i = 0; i < node.NodeCount; i++)
                                {
                                    List<ContainerNode> connectedNodes = node.GetNodesToRouteNode(i);

                                    ContainerNode routeDummyNode = null;
                                    if (connectedNodes != null)
                                    {
                                        // ルートのノードが２つの場合
                                        if (connectedNodes.Count == 2)
                                        {
                                            // ２つ目のノードを対象とする
                                            routeDummyNode = connectedNodes[1];
                                        }
                                    }

                                    // The second node of a two-node route is the candidate. It
                                    // must carry a non-zero ID to be looked up.
                                    if (routeDummyNode != null && routeDummyNode.ID != 0)
                                    {
                                        // 指定した要素がリスト追加されてない場合
                                        if (entities.Contains(routeDummyNode.ID) == false)
                                        {
                                            // As in the wedge case, a missing or non-facility
                                            // entity is dropped here.
                                            FacilityEntity routeDummyEntity = facilityEntity.Database.FindEntity(routeDummyNode.ID) as FacilityEntity;
                                            if (routeDummyEntity != null)
                                            {
                                                // 分岐送りルート要素が表示プリミティブ要素ではないかつ、リスト追加されていない場合は、リストに追加する
                                                if (routeDummyEntity.IsDisplayPrimitive() == false && entities.Contains(routeDummyEntity.ID) == false)
                                                {
                                                    // Display primitives are left out, so only
                                                    // non-primitive dummy route entities are gathered.
                                                    includeEntities.Add(routeDummyEntity);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // 送りルート要素がリストに存在しない場合は追加する
                foreach (DbEntity dbEntity in includeEntities.Values)
                {
                    // Candidates from every node were gathered before this merge, so the set was
                    // not changed while it was being scanned.
                    if (entities.Contains(dbEntity.ID) == false)
                    {
                        entities.Add(dbEntity);
                    }
                }
            }

            //----------------------------------
            // 接続管路(To:, From:で接続)
            //----------------------------------
            if (isIncludeSingleLine == true)
            {
                // This pass scans the set after the zero-route merge, so dummy route entities
                // added there can also bring in their single pipes.
                includeEntities.Clear();
                foreach (DbEntity dbEntity in entities.Values)
                {
                    FacilityEntity facilityEntity = dbEntity as FacilityEntity;
                    if (facilityEntity != null)
                    {
                        ContainerNode node = facilityEntity.ContainerNode;
                        if (node != null && node.Movement.IsRoute() == true)
                        {
                            // Connected single pipes are gathered only for nodes whose movement is
                            // a route. FindEntity may return null, and such a result is skipped.
                            for (int i = 0; i < node.SingleIDCount; i++)
                            {
                                // 単管路がリストに含まれない場合は、リストに追加する
                                if (includeEntities.Contains(node.get_SingleID(i)) == false)
                                {
                                    // The scratch-set check above filters pipes shared by several
                                    // route nodes. The merge below filters pipes already in the
                                    // caller's set.
                                    DbEntity singleEntity = facilityEntity.Database.FindEntity(node.get_SingleID(i));
                                    if (singleEntity != null)
                                    {
                                        includeEntities.Add(singleEntity);
                                    }
                                }
                            }
                        }
                    }
                }

                // 送りルート要素がリストに存在しない場合は追加する
                foreach (DbEntity dbEntity in includeEntities.Values)
                {
                    // Only pipes not already in the caller's set are added, so calling this method
                    // again on the same set adds no duplicates from this pass.
                    if (entities.Contains(dbEntity.ID) == false)
                    {
                        entities.Add(dbEntity);
                    }
                }
            }
            // KeepAlive keeps this command reachable until this point. The same call follows
            // database work throughout the file.
            System.GC.KeepAlive(this);
        }




        /// <summary>
        /// 閉路要素の送りルート要素を含めて、リストに含まれない要素をリストに追加
        /// 回転ルートの要素は追加しない
        /// </summary>
        public void IncludeSynonymousEntity(DbEntities entities, bool isIncludeZeroRoute)
        {
            // Through this overload bend routes are never expanded, while single pipes of route
            // nodes always are.
            IncludeSynonymousEntity(entities, isIncludeZeroRoute, false, true);
        }

        /// <summary>
        /// 閉路要素の送りルート要素を含めて、リストに含まれない要素をリストに追加
        /// 回転ルートの要素は追加しない
        /// </summary>
        public void IncludeSynonymousEntity(DbEntities entities)
        {
            // Same as passing true for zero routes, false for bend routes and true for single
            // pipes to the full overload.
            IncludeSynonymousEntity(entities, true, false, true);
        }






        /// <summary>
        /// モジュール常設備要素をリストに含める
        /// </summary>
        public void IncludeModuleEntity(uint externalID, UInt32Collection ids)
        {
            // Forwards to the command's database overload that takes externalID. What ends up in
            // ids is decided there.
            Database.IncludeModuleEntity(externalID, ids);
            System.GC.KeepAlive(this);
        }



        /// <summary>
        /// モジュール常設備要素をリストに含める
        /// </summary>
        public void IncludeModuleEntity(UInt32Collection ids)
        {
            // Same as the overload above but without an external ID.
            Database.IncludeModuleEntity(ids);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 回転送りルートの要素と、その接続管路を取得する
        /// </summary>
        /// <param name="entity">対象の要素</param>
        /// <returns>回転送りルートの要素（２つ未満の場合はnull）</returns>
        public static DbEntities GetBendRouteEntities(DbEntity entity)
        {
            FacilityEntity facilityEntity = null;
            SingleLine singleLine = entity as SingleLine;
            if (singleLine != null)
            {
                // A single line is replaced by the route from GetDoubleRoute, so asking about a
                // single line yields the bend route of the route it belongs to.
                facilityEntity = singleLine.GetDoubleRoute();
            }
            else
            {
                facilityEntity = entity as FacilityEntity;
            }

            // Null here comes from a non-facility entity, or from a single line with no double
            // route.
            if (facilityEntity == null)
            {
                return null;
            }

            DbEntities bendRouteEntities = facilityEntity.GetBendRouteEntities();
            // Fewer than two bend members counts as no bend route. Example: a count of 1 returns
            // null, just as a null set does.
            if (bendRouteEntities != null && bendRouteEntities.Count >= 2)
            {
                DbEntities resultEntities = new DbEntities();
                // Each bend member is added first and then followed by the single pipes of its
                // container node, so the result interleaves members with their pipes.
                foreach (DbEntity bendRouteEntity in bendRouteEntities.Values)
                {
                    resultEntities.Add(bendRouteEntity);

                    // 接続管路をリストに追加する
                    FacilityEntity routeEntity = bendRouteEntity as FacilityEntity;
                    if (routeEntity != null)
                    {
                        ContainerNode node = routeEntity.ContainerNode;
                        if (node != null && node.Movement.IsRoute() == true)
                        {
                            for (int i = 0; i < node.SingleIDCount; i++)
                            {
                                // Pipes already added through an earlier bend member are skipped.
                                if (resultEntities.Contains(node.get_SingleID(i)) == false)
                                {
                                    DbEntity singleEntity = routeEntity.Database.FindEntity(node.get_SingleID(i));
                                    if (singleEntity != null)
                                    {
                                        resultEntities.Add(singleEntity);
                                    }
                                }
                            }
                        }
                    }
                }
                // The result is a new set. The set returned by GetBendRouteEntities is only read.
                return resultEntities;
            }
            return null;
        }



        /// <summary>
        /// 指定したレイアウトの検査データをセットする
        /// </summary>
        /// <param name="layout">検査データを取得するレイアウト</param>
        /// <param name="export2DSettings">2D出力設定</param>
        /// <returns>検査データ</returns>
        protected CuttingLayoutInfoForExport2D CreateCuttingLayoutInfoForExport2D(Layout layout, Export2DSettings export2DSettings)
        {
            // The layout's draw mode is set to Normal before any viewport or entity cutting data
            // is built against it.
            layout.CreateDrawEntityMode = CreateDrawEntityMode.Normal;

            uint layoutEntityID = layout.ID;
            // The layout record is built from its database entity. If the layout ID resolves to
            // nothing, no export data is produced and null is returned.
            DbEntity layoutEntityEntity = Database.FindEntity(layoutEntityID);
            System.GC.KeepAlive(this);

            if (layoutEntityEntity == null)
            {
                return null;
            }

            // 検査データのインスタンス
            CuttingLayoutInfoForExport2D createCuttingLayoutInfoForExport2D = new CuttingLayoutInfoForExport2D(layoutEntityEntity);

            // ビューポート情報を後ろから順に入力
            for (int i = layout.ViewportList.Count - 1; i >= 0; i--)
            {
                // Viewports are visited from last to first, and each stored order is the list
                // count before the add. Example: with three viewports that all resolve, indices 2,
                // 1, 0 get orders 0, 1, 2. A viewport whose entity cannot be found is skipped and
                // takes no order.
                uint viewportID = layout.ViewportList[i].ViewportID;
                ValleLia.Entities.Drawing.Viewport viewportEntity = Database.FindEntity(viewportID) as ValleLia.Entities.Drawing.Viewport;
                System.GC.KeepAlive(this);
                if (viewportEntity != null)
                {
                    // ビューポートの順番を保存する
                    createCuttingLayoutInfoForExport2D.set_CuttingViewportOrder(viewportEntity.ID, createCuttingLayoutInfoForExport2D.CuttingViewportList.Count);

                    RectangleF range = viewportEntity.Range;
                    // The viewport entity's Range is passed as the background area. Entity
                    // clipping later reads the same Range again from the database.
                    createCuttingLayoutInfoForExport2D.CuttingViewportList.Add(CreateCuttingViewportInfoForExport2D(layout.ViewportList[i], viewportEntity, range, export2DSettings));
                }

            }

            // 出力順ごとの検査データのリスト
            List<CuttingInfoForExport2D>[] sortedInfoList = new List<CuttingInfoForExport2D>[8];
            // Eight buckets hold sort numbers 0 to 7. Records with a sort number of 8 or more are
            // dropped by the range check below.
            for (int i = 0; i < sortedInfoList.Length; i++)
            {
                sortedInfoList[i] = new List<CuttingInfoForExport2D>();
            }

            Type type = typeof(ValleLia.Entities.CommonEntity);
            // Only CommonEntity instances are scanned, and of those only ones that are not model
            // entities and whose LayoutID matches this layout.
            foreach (CommonEntity entity in Database.get_Entities(type))
            {
                // モデルの図形は除外し、対象レイアウトの図形のみ対象とする
                if (entity.IsModel == false)
                {
                    uint layoutID = layout.ID;
                    if (entity.LayoutID == layoutID)
                    {
                        // 検査順を取得する
                        int sortNo = entity.SortNoForExport2D;

                        // 検査データを取得する
                        CuttingInfoForExport2D cuttingInfoForExport2D = CreateCuttingInfoForExport2D(entity, layout, export2DSettings);

                        // A null result means no layer, no cutting spaces, or not exportable. Such
                        // entities are dropped unless their sort number is 6.
                        if (cuttingInfoForExport2D != null)
                        {
                            // 測長計と角度測長計の場合は検査順を４とする
                            if (entity is ValleLia.Entities.General.Measure || entity is ValleLia.Entities.General.AngleMeasure)
                            {
                                // Measures and angle measures go to bucket 4 whatever their own
                                // sort number, but only when they produced cutting data.
                                sortNo = 4;
                            }

                            // 検査順が範囲内の場合
                            if (sortNo < 8)
                            {
                                sortedInfoList[sortNo].Add(cuttingInfoForExport2D);
                            }
                        }
                        // 検査データがない場合も、検査順６の図形は追加する
                        else if (sortNo == 6)
                        {
                            // A sort-6 entity without cutting data still gets a record with no
                            // cutting spaces attached, so it keeps its place in the output order.
                            sortedInfoList[6].Add(new CuttingInfoForExport2D(entity));
                        }
                    }
                }
            }
            // Buckets 0 to 7 are appended in turn to give the final order. Example: sort numbers
            // 3, 1, 3 in scan order come out as 1, 3, 3, with the two 3s kept in scan order.
            for (int i = 0; i < sortedInfoList.Length; i++)
            {
                foreach (CuttingInfoForExport2D cuttingInfoForExport2D in sortedInfoList[i])
                {
                    createCuttingLayoutInfoForExport2D.AddCuttingInfo(cuttingInfoForExport2D);
                }
            }

            System.GC.KeepAlive(this);
            return createCuttingLayoutInfoForExport2D;
        }





        /// <summary>
        /// 指定したビューポートの検査データをセットする
        /// </summary>
        /// <param name="viewport">エンティティを取得するビューポート</param>
        /// <param name="viewportEntity">エンティティを取得するビューポートのエンティティ</param>
        /// <param name="range">切出範囲</param>
        /// <param name="export2DSettings">2D出力設定</param>
        /// <returns>検査データ</returns>
        private CuttingViewportInfoForExport2D CreateCuttingViewportInfoForExport2D(Drawing.Viewport viewport, ValleLia.Entities.Drawing.Viewport viewportEntity, RectangleF range, Export2DSettings export2DSettings)
        {
            // A null viewport entity gives no viewport record.
            if (viewportEntity == null)
            {
                return null;
            }

            CuttingViewportInfoForExport2D createCuttingViewportInfoForExport2D = new CuttingViewportInfoForExport2D(viewportEntity);

            // 検査エリアを取得する( viewportのrangeで指定したエリア。背景用）
            CuttingSpacesForExport2D cuttingSpacesForExport2D = new CuttingSpacesForExport2D();
            // The corners run right-top, left-top, left-bottom, right-bottom at Z 0, giving one
            // rectangle that covers the whole viewport range as its background area.
            PointArray infoPointForExport2D = new PointArray();
            infoPointForExport2D.Add(new Point(range.Right, range.Top, 0));
            infoPointForExport2D.Add(new Point(range.Left, range.Top, 0));
            infoPointForExport2D.Add(new Point(range.Left, range.Bottom, 0));
            infoPointForExport2D.Add(new Point(range.Right, range.Bottom, 0));
            cuttingSpacesForExport2D.Add(infoPointForExport2D);
            createCuttingViewportInfoForExport2D.CuttingSpaces = cuttingSpacesForExport2D;


            // 非背景として使用する場合True
            createCuttingViewportInfoForExport2D.NonBackground = viewportEntity.NonBackground;

            // 描画用の外接する矩形を更新
            createCuttingViewportInfoForExport2D.UpdateBoundingRange();

            // くり抜き範囲の検査データを作成する
            foreach (RectangleF hollowRange in viewportEntity.HollowRangeList)
            {
                // Each hollow range becomes its own record with no owning entity. It uses the same
                // corner order as the background area, and its bounding range is refreshed before
                // it is stored.
                CuttingInfoForExport2D hollowForExport2D = new CuttingInfoForExport2D(null);
                PointArray infoPointForExport2D2 = new PointArray();
                infoPointForExport2D2.Add(new Point(hollowRange.Right, hollowRange.Top, 0));
                infoPointForExport2D2.Add(new Point(hollowRange.Left, hollowRange.Top, 0));
                infoPointForExport2D2.Add(new Point(hollowRange.Left, hollowRange.Bottom, 0));
                infoPointForExport2D2.Add(new Point(hollowRange.Right, hollowRange.Bottom, 0));
                CuttingSpacesForExport2D cuttingSpacesForExport2D2 = new CuttingSpacesForExport2D();
                cuttingSpacesForExport2D2.Add(infoPointForExport2D2);
                hollowForExport2D.CuttingSpaces = cuttingSpacesForExport2D2;
                hollowForExport2D.UpdateBoundingRange();
                createCuttingViewportInfoForExport2D.HollowInfoList.Add(hollowForExport2D);
            }

            // 描画要素の作成モードを設定する
            viewport.CreateDrawEntityMode = CreateDrawEntityMode.Normal;

            // 外部参照しているデータベースのエンティティを外部参照用に移動して取得
            foreach (ExternalReferenceDatabases.Item item in Database.ExternalReferenceDatabases)
            {
                ExternalReferenceSetting.Item settingItem = item.SettingItem;
                // The referenced database's viewport is found by the ID held in the reference's
                // setting item.
                uint externalID = settingItem.ReferenceViewportID;

                // ビューポートに外部参照のIDを指定
                viewport.BeginExternal(item.Database.Viewports[externalID], settingItem);

                // The try/finally pairs each BeginExternal with EndExternal, so the viewport
                // leaves external mode even if building records throws.
                try
                {
                    // エンティティを外部参照する位置に移動する
                    export2DSettings.ExternalBasePoint = item.SettingItem.BasePoint;

                    // 出力順ごとの検査データのリスト
                    List<CuttingInfoForExport2D>[] sortedInfoList = new List<CuttingInfoForExport2D>[8];
                    // Each external reference gets fresh buckets, so its records stay grouped and
                    // follow those of earlier references.
                    for (int i = 0; i < sortedInfoList.Length; i++)
                    {
                        sortedInfoList[i] = new List<CuttingInfoForExport2D>();
                    }

                    // Entities here come from the command's own get_Entities, not from Database as
                    // in the main pass below.
                    foreach (Entity entity in get_Entities(typeof(Entity)))
                    {
                        // 出力対象外の図形は除外する
                        if (entity.IsEnableExport(viewport))
                        {
                            // 検査順を取得する
                            int sortNo = entity.SortNoForExport2D;

                            // 検査データを取得する
                            CuttingInfoForExport2D cuttingInfoForExport2D = CreateCuttingInfoForExport2D(entity, viewport, export2DSettings);

                            if (cuttingInfoForExport2D != null)
                            {
                                // 測長計と角度測長計の場合は検査順を４とする
                                if (entity is ValleLia.Entities.General.Measure || entity is ValleLia.Entities.General.AngleMeasure)
                                {
                                    sortNo = 4;
                                }

                                // 検査順が範囲内の場合
                                if (sortNo < 8)
                                {
                                    sortedInfoList[sortNo].Add(cuttingInfoForExport2D);
                                }
                            }
                            // 検査データがない場合も、検査順６の図形は追加する
                            else if (sortNo == 6)
                            {
                                sortedInfoList[6].Add(new CuttingInfoForExport2D(entity));
                            }
                        }

                        // The progress bar advances once for each scanned entity, including those
                        // not exported.
                        Application.ProgressBar.PerformStep();
                    }

                    // 外部参照の開始配列番号を保存
                    createCuttingViewportInfoForExport2D.set_FirstCuttingInfoOrderInExternal(settingItem.ID, createCuttingViewportInfoForExport2D.CuttingInfoList.Count);

                    // The start index is stored before appending, so it equals the number of
                    // records from earlier references. Example: if the first reference appended 12
                    // records, the second reference's start index is 12.
                    for (int i = 0; i < sortedInfoList.Length; i++)
                    {
                        foreach (CuttingInfoForExport2D cuttingInfoForExport2D in sortedInfoList[i])
                        {
                            createCuttingViewportInfoForExport2D.AddCuttingInfo(cuttingInfoForExport2D);
                        }
                    }
                }
                finally
                {
                    viewport.EndExternal();
                }
            }
            
            // 外部参照の基点を戻す
            export2DSettings.ExternalBasePoint = Point.Empty;


            // 出力順ごとの検査データのリスト
            List<CuttingInfoForExport2D>[] sortedInfoListMAIN = new List<CuttingInfoForExport2D>[8];
            // Main-database entities are bucketed the same way but after all external references,
            // so they come last in CuttingInfoList. This loop does not advance the progress bar.
            for (int i = 0; i < sortedInfoListMAIN.Length; i++)
            {
                sortedInfoListMAIN[i] = new List<CuttingInfoForExport2D>();
            }

            Type type = typeof(Entity);
            foreach (Entity entity in Database.get_Entities(type))
            {
                // 出力対象外の図形は除外する
                if (entity.IsEnableExport(viewport))
                {
                    // 検査順を取得する
                    int sortNo = entity.SortNoForExport2D;

                    // 検査データを取得する
                    CuttingInfoForExport2D cuttingInfoForExport2D = CreateCuttingInfoForExport2D(entity, viewport, export2DSettings);

                    if (cuttingInfoForExport2D != null)
                    {
                        // 測長計と角度測長計の場合は検査順を４とする
                        if (entity is ValleLia.Entities.General.Measure || entity is ValleLia.Entities.General.AngleMeasure)
                        {
                            sortNo = 4;
                        }

                        // 検査順が範囲内の場合
                        if (sortNo < 8)
                        {
                            sortedInfoListMAIN[sortNo].Add(cuttingInfoForExport2D);
                        }
                    }
                    // 検査データがない場合も、検査順６の図形は追加する
                    else if (sortNo == 6)
                    {
                        sortedInfoListMAIN[6].Add(new CuttingInfoForExport2D(entity));
                    }
                }
            }
            // Key 0 stores where the main database's records begin, after every external record.
            createCuttingViewportInfoForExport2D.set_FirstCuttingInfoOrderInExternal(0, createCuttingViewportInfoForExport2D.CuttingInfoList.Count);

            for (int i = 0; i < sortedInfoListMAIN.Length; i++)
            {
                foreach (CuttingInfoForExport2D cuttingInfoForExport2D in sortedInfoListMAIN[i])
                {
                    createCuttingViewportInfoForExport2D.AddCuttingInfo(cuttingInfoForExport2D);
                }
            }
            System.GC.KeepAlive(this);
            return createCuttingViewportInfoForExport2D;
        }





        /// <summary>
        /// 指定したエンティティの検査データをセットする
        /// </summary>
        /// <param name="entity">検査データを取得するエンティティ</param>
        /// <param name="drawingSurface">エンティティの描画面</param>
        /// <param name="export2DSettings">2D出力設定</param>
        /// <returns>検査データ</returns>
        private CuttingInfoForExport2D CreateCuttingInfoForExport2D(Entity entity,IDrawingSurface drawingSurface, Export2DSettings export2DSettings)
        {
            // 出力レイヤーを確認する
            Layer targetLayer = null;

            // 図形の画層を取得する
            if (entity.ExternalID == 0)
            {
                // ExternalID 0 means the entity belongs to the main database, so its layer is
                // looked up there.
                targetLayer = Database.Layers.FindLayer(entity.LayerID);
            }
            else
            {
                // An external entity's layer is looked up in its referenced database. An unknown
                // ExternalID leaves targetLayer null.
                ExternalReferenceDatabases.Item item = Database.ExternalReferenceDatabases.Find(entity.ExternalID);
                if (item != null)
                {
                    targetLayer = item.Database.Layers.FindLayer(entity.LayerID);
                }
            }

            // Without a layer the entity is not exported. The layer is used only for this check.
            if (targetLayer == null)
            {
                System.GC.KeepAlive(this);
                return null;
            }

            // 検査対象する要素の検査範囲（スペース）を取得する
            CuttingSpacesForExport2D cuttingSpacesForExport2D = entity.CreateCuttingSpacesForExport2D(drawingSurface, export2DSettings);
            // The entity builds its own cutting spaces for this surface. Null means it has nothing
            // to export.
            if (cuttingSpacesForExport2D == null)
            {
                System.GC.KeepAlive(this);
                return null;
            }

            // ビューポートの場合は、ビューポートの範囲が検査対象とする
            if (drawingSurface != null)
            {
                // localエンティティが非表示（検査対象外）の場合は、除外する。
                if (entity.IsEnableExport(drawingSurface) == false)
                {
                    System.GC.KeepAlive(this);
                    return null;
                }

                // Only viewport surfaces are clipped. Any other non-null surface, and a null
                // surface, keeps the spaces as the entity produced them.
                if (drawingSurface.Type == DrawingSurfaceType.Viewport)
                {
                    Drawing.Viewport viewport = (Drawing.Viewport)drawingSurface;
                    uint viewportID = viewport.ID;
                    // The clip rectangle comes from the viewport's database entity, so a surface
                    // whose ID has no Viewport entity gives no data.
                    DbEntity entity2 = Database.FindEntity(viewportID);
                    System.GC.KeepAlive(this);
                    ValleLia.Entities.Drawing.Viewport viewportEntity = entity2 as ValleLia.Entities.Drawing.Viewport;
                    if (viewportEntity == null)
                    {
                        return null;
                    }
                    // ビューポート範囲で切出す
                    RectangleF range = viewportEntity.Range;
                    Rectangle clipRange = new Rectangle(range);

                    // ビューポートがマージンクリップの場合は、マージン矩形で切り出し
                    if (entity.IsMarginClip(viewport))
                    {
                        // The margin rectangle replaces the viewport range as the clip area; the
                        // two are not combined.
                        RectangleF marginRange = viewportEntity.MarginRange;
                        Rectangle marginClipRange = new Rectangle(marginRange);
                        clipRange = marginClipRange;
                    }

                    // 範囲外の要素を切り出す
                    for (int i = cuttingSpacesForExport2D.Count - 1; i >= 0; i--)
                    {
                        // Walking from the end lets RemoveAt and the appended pieces leave the
                        // indices still to visit unchanged. Pieces go past the end and are not
                        // clipped a second time.
                        PointArray infopointArray = cuttingSpacesForExport2D[i];

                        // 検査範囲の点列から面を作成する
                        Polyface polyface = new Polyface();
                        // Each space becomes a planar face with X as its in-plane direction and Z
                        // as its normal, anchored at its first point, so a space needs at least
                        // one point.
                        polyface.Vector = Point.XVector;
                        polyface.Normal = Point.ZVector;
                        Point startPoint = infopointArray[0];
                        polyface.Point = startPoint;
                        polyface.SetPoints(infopointArray);


                        // 切出範囲で切出し、元の検査範囲を切出した結果に置き換える
                        List<Polyface> polyfaceList = polyface.ClipingRectangle(clipRange);
                        // A space entirely outside the clip rectangle yields no pieces and
                        // disappears. Otherwise one space is added per returned face.
                        cuttingSpacesForExport2D.RemoveAt(i);
                        foreach (Polyface polyface2 in polyfaceList)
                        {
                            cuttingSpacesForExport2D.Add(polyface2.GetPoints());
                        }
                    }

                    // 切出した結果、要素が存在しない場合は、nullを返し検査対象から除外する
                    if (cuttingSpacesForExport2D.Count <= 0)
                    {
                        System.GC.KeepAlive(this);
                        return null;
                    }
                }
            }

            // 検査結果作成
            CuttingInfoForExport2D cuttingInfoForExport2D = new ValleLia.Entities.CuttingInfoForExport2D(entity);
            // The spaces stored are the clipped ones when viewport clipping applied, otherwise
            // those the entity produced.
            cuttingInfoForExport2D.CuttingSpaces = cuttingSpacesForExport2D;

            // 描画用の外接する矩形を更新
            cuttingInfoForExport2D.UpdateBoundingRange();

            System.GC.KeepAlive(this);
            return cuttingInfoForExport2D;
        }




        /// <summary>
        /// 図形の色を設定する
        /// </summary>
        /// <param name="createEntity">作成した図形</param>
        /// <param name="penColor">色情報値</param>
        /// <param name="penPattern">パターン情報</param>
        /// <param name="penWidth">幅情報</param>
        private void SetEntityPenInfo(ValleLia.Entities.Entity createEntity, short penColor, short penPattern, short penWidth)
        {
            // Each pen field is filled only when it is 0, so values already set on the created
            // entity win. Example: PenColor 5, PenPattern 0 and PenWidth 0 with arguments 2, 1, 3
            // end as color 5, pattern 1, width 3.
            if (createEntity.PenColor == 0)
            {
                createEntity.PenColor = penColor;
            }

            if (createEntity.PenPattern == 0)
            {
                createEntity.PenPattern = penPattern;
            }

            if (createEntity.PenWidth == 0)
            {
                createEntity.PenWidth = penWidth;
            }

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 図形の色を設定する
        /// </summary>
        /// <param name="viewport">作成した対象のビューポート</param>
        /// <param name="createEntity">作成した図形</param>
        /// <param name="entity">参照する図形</param>
        private void SetEntityPenInfo(ValleLia.Drawing.Viewport viewport, ValleLia.Entities.Entity createEntity, ValleLia.Entities.Entity entity)
        {
            // The source entity's layer pen values for this viewport are read and applied to the
            // created entity only where its own fields are 0.
            SetEntityPenInfo(createEntity
                            ,entity.GetLayerPenColor(viewport)
                            ,entity.GetLayerPenPattern(viewport)
                            ,entity.GetLayerPenWidth(viewport));
            System.GC.KeepAlive(this);
        }





        /// <summary>
        /// 外部参照するエンティティを指定した位置に移動する
        /// </summary>
        /// <param name="item">外部参照タブ</param>
        /// <param name="moveEntity">移動する図形</param>
        private void MoveExternalReferenceEntity(ExternalReferenceDatabases.Item item,ValleLia.Entities.IMove moveEntity)
        {
            if (moveEntity != null)
            {
                // The move vector is the reference's base point itself, so the entity is shifted
                // by that offset. A null moveEntity is ignored.
                MoveArg moveArg = new MoveArg();
                moveArg.MoveVector = item.SettingItem.BasePoint;
                moveEntity.Move(moveArg);
                System.GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// 指定したビューポツトで、表示指定した２Ｄ以外のエンティティを分解可能か判定する
        /// </summary>
        /// <param name="viewport">判定するビューポツト</param>
        /// <param name="entity">判定するエンティティ</param>
        /// <returns>True 分解可能</returns>
        private bool CanExplode2DEntity(ValleLia.Drawing.Viewport viewport, ValleLia.Entities.Entity entity)
        {
            // A negative width or height in the draw range marks unusable 2D data, which is
            // rejected before any clip test.
            System.Drawing.RectangleF range = entity.GetDrawRange(viewport);

            // 無効な２Ｄデータの場合は、処理しない
            if (range.Width < 0 || range.Height < 0)
            {
                System.GC.KeepAlive(this);
                return false;
            }

      
            // 表示範囲外の場合は対象外とする
            if (viewport.IntersectsClipRange(range) == false)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            // 画像の場合は、裏面を表示しない設定で裏向きのものを除外する
            if (entity.GetType() == typeof(ValleLia.Entities.General.Image))
            {
                // The exact-type check means subclasses of Image skip the back-face test.
                ValleLia.Entities.General.Image image = (ValleLia.Entities.General.Image)entity;
                if (image.HideBack == true)
                {
                    // The image normal is taken into view space. A Z below 0.001 counts as facing
                    // away, which also rejects images seen edge-on. Example: Z 0.0005 is rejected,
                    // Z 0.5 passes.
                    Matrix matrix = viewport.TransformMatrix;
                    Point normal = image.Normal * matrix;
                    if (normal.Z < 0.001)
                    {
                        System.GC.KeepAlive(this);
                        return false;
                    }
                }
            }

            // Reaching here means the range is valid, it meets the viewport clip range, and the
            // entity is not a hidden back-facing image.
            return true;
        }

        /// <summary>
        /// 指定した要素がダミーの影響を受けた選択要素の場合（室内器具）
        /// </summary>
        /// <param name="externalID">外部参照でない図形の場合は、０を指定する</param>
        /// <param name="id">指定した要素のID</param>
        /// <returns>True　ダミーの選択要素</returns>
        protected bool IsDummySelectEntity(UInt32 externalID, UInt32 id)
        {
            // 外部参照の図形の場合は、外部参照データベースへ問い合わせる
            if (externalID == 0)
            {
                // External ID 0 sends the query to the main database.
                bool isDummySelectEntity = Database.IsDummySelectEntity(id);
                System.GC.KeepAlive(this);
                return isDummySelectEntity;
            }
            else
            {
                // An external ID with no matching reference is answered with false.
                ExternalReferenceDatabases.Item item = Database.ExternalReferenceDatabases.Find(externalID);
                System.GC.KeepAlive(this);
                if (item == null)
                {
                    return false;
                }
                bool isDummySelectEntity = item.Database.IsDummySelectEntity(id);
                System.GC.KeepAlive(this);
                return isDummySelectEntity;
            }
        }

        /// <summary>
        /// 指定した要素がダミーの影響を受けた選択要素の場合（室内器具）
        /// </summary>
        /// <param name="id">指定した要素のID</param>
        /// <returns>True　ダミーの選択要素</returns>
        protected bool IsDummySelectEntity(UInt32 id)
        {
            // This overload asks only the main database, like passing external ID 0 to the
            // overload above.
            bool isDummySelectEntity = Database.IsDummySelectEntity(id);
            System.GC.KeepAlive(this);
            return isDummySelectEntity;
        }
    }
}
