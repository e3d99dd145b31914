/*
 * Runs the end-connection check and keeps its exclusion data. Inspect takes the qualifying
 * entities of the current drawing and, port by port, searches candidates from the current and
 * external drawings gathered by GetEntitiesDictionary. GetReplacedInfoDictionary maps external
 * layer, purpose and parts-subset IDs onto the host drawing. Each port gets at most one partner,
 * which ReplaceDataCanConnectByDeleteZeroRoute may swap, and each reported end becomes one item on
 * the parts search panel. Excluded purposes are held in command and application settings, and
 * excluded entity pairs in the document settings; both sets load lazily on first use and share the
 * order-free pair key built by GetComboKey.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Layer = ValleLia.Entities.Drawing.Layer;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 端部チェッククラス
    /// </summary>
    public partial class ConnectInspect
    {
        /// <summary>
        /// The search list's error flags for the entity's connection error flags (the two enums
        /// give each kind its own bit).
        /// </summary>
        private static PartsSearchPanel.SearchItemOfConnectInspect.ConnectError ToConnectError(ContainerConnectedErrorSw error)
        {
            // Starts from None, so an error value with none of the seven tested flags maps to
            // None. Each set flag adds its counterpart on its own, so Position together with Size
            // gives Position together with Size.
            var result = PartsSearchPanel.SearchItemOfConnectInspect.ConnectError.None;
            if ((error & ContainerConnectedErrorSw.Position) != 0) result |= PartsSearchPanel.SearchItemOfConnectInspect.ConnectError.Position;
            if ((error & ContainerConnectedErrorSw.Purpose) != 0) result |= PartsSearchPanel.SearchItemOfConnectInspect.ConnectError.Purpose;
            if ((error & ContainerConnectedErrorSw.Size) != 0) result |= PartsSearchPanel.SearchItemOfConnectInspect.ConnectError.Size;
            if ((error & ContainerConnectedErrorSw.PartsSubSet) != 0) result |= PartsSearchPanel.SearchItemOfConnectInspect.ConnectError.PartsSubSet;
            if ((error & ContainerConnectedErrorSw.Proxy) != 0) result |= PartsSearchPanel.SearchItemOfConnectInspect.ConnectError.Proxy;
            if ((error & ContainerConnectedErrorSw.CellDepth) != 0) result |= PartsSearchPanel.SearchItemOfConnectInspect.ConnectError.CellDepth;
            if ((error & ContainerConnectedErrorSw.その他) != 0) result |= PartsSearchPanel.SearchItemOfConnectInspect.ConnectError.Other;
            return result;
        }

        /// <summary>チェック実行</summary>
        private void Inspect()
        {
            // Pairs pointing at entities that can no longer be found are pruned, and saved if any
            // went, before the scan starts reading the exclusion set.
            OptimizeExcludeEntityKeys();

            // Progress runs from 0 to 100. The first 10 covers building the entity lists below,
            // and the remaining 90 is spread over the source entities.
            ProgressBar.Start(true, Name, 0, 100, 1, 100);

            // For each port, minDistance and returnPort hold the chosen candidate's distance and
            // port. The free-parts branch also uses them as outputs of its position test.
            // distance2 and port hold each candidate's own results before it is chosen.
            double minDistance = 0;
            short returnPort = 0;
            double distance2 = 0;
            short port = 0;

            FacilityEntity currentEntity = null;
            ChainedItem currentChainedItem = null;

            FacilityEntity searchEntity = null;
            ChainedItem searchChainedItem = null;

            // The panel options say which unconnected ends to report, and they are inverted here
            // so that true means skip. If UnconnectedRoute is unchecked, unconnectedRoute is true
            // and unconnected route ends are not listed.
            bool unconnectedRoute = !(targetPanel.UnconnectedRoute);
            bool unconnectedJoint = !(targetPanel.UnconnectedJoint);
            bool unconnectedEquipment = !(targetPanel.UnconnectedEquipment);
            // Passed unchanged to every IsContainerConnectedEntityCombination call; a false result
            // drops the candidate before any position test.
            ushort combinationFlag = targetPanel.CombinationFlag;

            // The axial tolerance is used only when a route is involved, otherwise the axial
            // distance passed is 0. distanceOnAny is passed in every case.
            double distanceOnAxis = settingPanel.DistanceOnAxis;
            double distanceOnAny = settingPanel.DistanceOnAny;

            // Ends to check come only from the current drawing (external ID 0), in the scope
            // chosen on the main panel. Candidates come from every drawing enabled on the target
            // panel, keyed by external ID.
            DbEntities currentEntities = GetEntities(0u);
            DbEntitiesDictionary searchEntitiesDictionary = GetEntitiesDictionary();
            // Its keys cover those of searchEntitiesDictionary: 0 when the current drawing is on,
            // and every loaded external drawing when external drawings are on. The lookups below
            // by each candidate key therefore find an entry, and the current drawing maps to null.
            Dictionary<uint, ReplacedInformation> replacedInfoDictionary = GetReplacedInfoDictionary();

            // Keys of entities whose purpose is excluded, filled as they are met. Once added, an
            // entity is skipped both as a source and as a candidate without testing its purpose
            // again.
            EntityKeySet orgEntities = new EntityKeySet();

            // Order-free pairs already reported, so A to B followed later by B to A produces only
            // one item.
            HashSet<EntityKeyPair> checkedEntities = new HashSet<EntityKeyPair>();

            List<PartsSearchPanel.SearchItem> searchItemList = new List<PartsSearchPanel.SearchItem>();

            // With count 0 the loop body never runs, so the division below never meets zero. For
            // example, with 45 entities and i = 9 the bar is set to 9*90/45+10 = 28.
            int count = currentEntities.Count;
            int i = 0;
            ProgressBar.Set(10);
            foreach (DbEntity entity in currentEntities)
            {
                i++;

                // A true result from Set ends the whole scan. The items gathered so far are still
                // put on the list after the loop.
                if (ProgressBar.Set((i * 90 / count) + 10)) break;

                var key = entity.EntityKey;
                if (orgEntities.Contains(key)) continue;

                // Each source GetEntities can use adds only FacilityEntity objects, so this cast
                // matches what the collection holds.
                currentEntity = (FacilityEntity)entity;

                // An excluded source entity is recorded so that it is also skipped when it turns
                // up as a candidate.
                if (IsExcludePurpose(currentEntity))
                {
                    var key1 = currentEntity.EntityKey;
                    orgEntities.Add(key1);
                    continue;
                }

                // Free chained item parts are not walked port by port. Every candidate that passes
                // the filters gets its own item, and the continue at the end of this block skips
                // the per-port search.
                if (currentEntity.IsFreeChainedItemParts())
                {
                    foreach (var externalID in searchEntitiesDictionary.Keys)
                    {
                        // Cancel is tested at each nesting level so that every inner loop unwinds.
                        if (ProgressBar.IsCancel()) break;

                        // null for the current drawing, otherwise the ID mapping for this external
                        // drawing, handed to the error check below.
                        var replacedInfo = replacedInfoDictionary[externalID];
                        foreach (DbEntity item in searchEntitiesDictionary[externalID])
                        {
                            if (ProgressBar.IsCancel()) break;

                            var key2 = item.EntityKey;

                            if (orgEntities.Contains(key2)) continue;
                            // Pairs registered through AddExclude are skipped. The test uses the
                            // order-free pair key, so either order matches.
                            if (IsExcludeEntity(entity, item)) continue;

                            searchEntity = (FacilityEntity)item;

                            // A candidate with an excluded purpose is recorded once and skipped
                            // from then on.
                            if (IsExcludePurpose(searchEntity))
                            {
                                var key3 = searchEntity.EntityKey;
                                orgEntities.Add(key3);
                                continue;
                            }
                            if (!currentEntity.IsContainerConnectedEntityCombination(searchEntity, combinationFlag)) continue;

                            // Here only the candidate's kind chooses the axial tolerance; the free
                            // part itself is not tested for being a route.
                            double distance = searchEntity.IsRoute() ? distanceOnAxis : 0;
                            // returnPort and minDistance receive the candidate's matched port and
                            // distance. A negative distance adds the ずれ flag below.
                            if (!currentEntity.IsContainerConnectedPosition(null, distance, distanceOnAny, searchEntity, ref returnPort, ref minDistance)) continue;

                            var comboKey = GetComboKey(currentEntity, searchEntity);

                            // HashSet.Add returns false for a pair already reported from either
                            // side, so each pair yields at most one item.
                            if (!(checkedEntities.Add(comboKey))) continue;

                            // No chained item is passed for the free part. The candidate's drawing
                            // mapping goes along with the matched port.
                            ContainerConnectedErrorSw currentError = currentEntity.GetContainerConnectedError(null, searchEntity, returnPort, replacedInfo);
                            if (minDistance < 0) currentError |= ContainerConnectedErrorSw.ずれ;

                            // The candidate's point comes from its matched port. The free part's
                            // own point is derived from that port by
                            // GetChainedItem_FreeChainedItemParts.
                            var searchChainedItem1 = searchEntity.ChainedItems[returnPort];
                            var currentChainedItem2 = Container.GetChainedItem_FreeChainedItemParts(searchEntity, searchChainedItem1, currentEntity);

                            // A zero-size box centred on the end point: the chained item point
                            // plus the entity's ExternalBasePoint, oriented by the entity's normal
                            // and vector.
                            Box box = new Box();
                            var normal = currentEntity.Normal;
                            box.Normal = normal;
                            var vector = currentEntity.Vector;
                            box.Vector = vector;
                            var basePoint = currentEntity.ExternalBasePoint;
                            var point = currentChainedItem2.Point + basePoint;
                            box.Center = point;
                            box.Width = 0;
                            box.Height = 0;
                            box.Depth = 0;

                            var item1 = new PartsSearchPanel.SearchItemOfConnectInspect();

                            item1.ExternalID = currentEntity.ExternalID;
                            item1.ID = currentEntity.ID;
                            // PortNo is fixed at 0 for free parts, and the partner's port is kept
                            // in ConnectTargetPortNo.
                            item1.PortNo = 0;
                            item1.ConnectTargetExternalID = searchEntity.ExternalID;
                            item1.ConnectTargetID = searchEntity.ID;
                            item1.ConnectTargetPortNo = returnPort;
                            item1.Name1 = GetDisplayName(currentEntity);
                            item1.Name2 = GetDisplayName(searchEntity);
                            item1.ContentText = GetErrorText(searchEntity, currentError);
                            item1.PositionText = GetErrorPositionText(currentEntity, currentChainedItem2, searchEntity, searchChainedItem1);
                            // Only the first side is asked for the 媒介 and 桝 messages, so each
                            // appears once per item.
                            item1.Property1 = GetErrorDetailsText(currentEntity, currentChainedItem2, currentError, true);
                            item1.Property2 = GetErrorDetailsText(searchEntity, searchChainedItem1, currentError, false);
                            item1.Error = ToConnectError(currentError);
                            var basePoint1 = currentEntity.BasePoint;
                            item1.BasePoint = basePoint1;
                            item1.Box = box;
                            // A free part item always has a partner, so OtherPoints is always
                            // filled here with the partner's port point.
                            item1.OtherPoints = new PointArray();

                            var basePoint2 = searchEntity.ExternalBasePoint;
                            var point2 = searchChainedItem1.Point + basePoint2;
                            item1.OtherPoints.Add(point2);

                            item1.EntityName = currentEntity.EntityName;
                            item1.LayerName = currentEntity.LayerName;
                            item1.PurposeName = currentEntity.GetPurposeName();
                            item1.PartsCode = currentEntity.PartsCode;
                            item1.BaseFloorName = currentEntity.BaseFloor;

                            searchItemList.Add(item1);
                        }
                    }

                    // Free parts are done; the per-port walk below is skipped.
                    continue;
                }

                var isRoute = currentEntity.IsRoute();

                foreach (KeyValuePair<short, ChainedItem> pair in currentEntity.ChainedItems)
                {
                    if (ProgressBar.IsCancel()) break;

                    // Reset on every port, because ReplaceDataCanConnectByDeleteZeroRoute may have
                    // swapped currentEntity to another entity while handling the previous port.
                    currentEntity = (FacilityEntity)entity;
                    currentChainedItem = pair.Value;

                    // Only ports marked ConnectEnd are checked; other ports produce no item.
                    if (!(currentChainedItem.ConnectEnd)) continue;

                    // Per-port state is reset so that the previous port's result cannot carry
                    // over. minDistance starts at MaxValue, so the first candidate with errors
                    // beats it at any finite distance.
                    searchEntity = null;
                    returnPort = 0;
                    ContainerConnectedErrorSw error = 0;

                    minDistance = Double.MaxValue;

                    foreach (var externalID in searchEntitiesDictionary.Keys)
                    {
                        if (ProgressBar.IsCancel()) break;

                        var replacedInfo = replacedInfoDictionary[externalID];
                        foreach (DbEntity candidate in searchEntitiesDictionary[externalID])
                        {
                            if (ProgressBar.IsCancel()) break;

                            var key2 = candidate.EntityKey;
                            if (orgEntities.Contains(key2)) continue;
                            if (IsExcludeEntity(entity, candidate)) continue;

                            var entity2 = (FacilityEntity)candidate;
                            if (IsExcludePurpose(entity2))
                            {
                                var key1 = entity2.EntityKey;
                                orgEntities.Add(key1);
                                continue;
                            }

                            if (!currentEntity.IsContainerConnectedEntityCombination(entity2, combinationFlag)) continue;

                            double distance;
                            // The axial tolerance applies when either side is a route. Between two
                            // non-routes the axial distance is 0.
                            if (!isRoute && !entity2.IsRoute()) distance = 0;
                            else distance = distanceOnAxis;

                            // port and distance2 are this candidate's own results. They become
                            // returnPort and minDistance only if the candidate is chosen.
                            if (!currentEntity.IsContainerConnectedPosition(currentChainedItem, distance, distanceOnAny, entity2, ref port, ref distance2)) continue;

                            var error2 = currentEntity.GetContainerConnectedError(currentChainedItem, entity2, port, replacedInfo);
                            if (distance2 < 0) error2 |= ContainerConnectedErrorSw.ずれ;
                            // An error-free candidate is always taken. A candidate with errors is
                            // skipped if an error-free one is already held, or if it is not
                            // strictly nearer than the one held. Example: a Size error at 2 is
                            // taken, a Position error at 1 replaces it, an error-free one at 5
                            // replaces that, and a later candidate with errors at 0.5 is skipped.
                            if (error2 != 0 && ((searchEntity != null && error == 0) || distance2 >= minDistance)) continue;

                            searchEntity = entity2;
                            returnPort = port;
                            error = error2;
                            minDistance = distance2;
                            // An error-free match ends the scan of this external drawing only;
                            // later drawings are still scanned, and only another error-free
                            // candidate there replaces it.
                            if (error2 == 0) break;
                        }
                    }

                    // No partner was found. The end is reported as unconnected unless its kind is
                    // switched off or the entity alone is registered as excluded. Routes are
                    // tested first, then machines, and anything else counts as a joint.
                    if (searchEntity == null)
                    {
                        if (currentEntity.IsRoute())
                        {
                            if (unconnectedRoute) continue;
                        }
                        else if (currentEntity.IsMachine())
                        {
                            if (unconnectedEquipment) continue;
                        }
                        else
                        {
                            if (unconnectedJoint) continue;
                        }
                        // Single-entity exclusions match the key with an empty second half, as
                        // built by GetComboKey(DbEntity).
                        if (IsExcludeEntity(currentEntity)) continue;
                    }
                    else
                    {
                        var comboKey = GetComboKey(currentEntity, searchEntity);

                        // A pair found from both ends yields one item, from whichever end is met
                        // first.
                        if (!(checkedEntities.Add(comboKey))) continue;
                    }

                    // Stays null for an unconnected end. PositionText and Property2 then come back
                    // empty and OtherPoints is left unset.
                    searchChainedItem = null;
                    if (searchEntity != null)
                    {
                        // The port number goes in by ref so that the call can hand back the port
                        // of a replacing entity.
                        short inspectNo = currentChainedItem.No;
                        // Runs before the free-part test below, so if the partner is swapped, the
                        // port lookup uses the new partner and its port.
                        ReplaceDataCanConnectByDeleteZeroRoute(ref error, ref currentEntity, ref inspectNo, ref searchEntity, ref returnPort, replacedInfoDictionary[searchEntity.ExternalID]);
                        // A swapped source entity needs its own chained item, found by the port
                        // number the call returned.
                        if (!ReferenceEquals(currentEntity, entity)) currentChainedItem = currentEntity.GetChainedItem(inspectNo);

                        // A free-part partner has its point derived from this end; any other
                        // partner is read at the matched port.
                        if (searchEntity.IsFreeChainedItemParts())
                        {
                            searchChainedItem = Container.GetChainedItem_FreeChainedItemParts(currentEntity, currentChainedItem, searchEntity);
                        }
                        else
                        {
                            searchChainedItem = searchEntity.ChainedItems[returnPort];
                        }
                    }

                    // The same zero-size marker box as for free parts, centred on this port.
                    Box box = new Box();
                    var normal = currentEntity.Normal;
                    box.Normal = normal;
                    var vector = currentEntity.Vector;
                    box.Vector = vector;
                    var basePoint = currentEntity.ExternalBasePoint;
                    var point = currentChainedItem.Point + basePoint;
                    box.Center = point;
                    box.Width = 0;
                    box.Height = 0;
                    box.Depth = 0;

                    var item = new PartsSearchPanel.SearchItemOfConnectInspect();

                    item.ExternalID = currentEntity.ExternalID;
                    item.ID = currentEntity.ID;
                    // Unconnected ends carry target IDs 0 and port 0, and AddExclude later builds
                    // its pair key from these fields.
                    item.PortNo = currentChainedItem.No;
                    item.ConnectTargetExternalID = (searchEntity != null) ? searchEntity.ExternalID : 0u;
                    item.ConnectTargetID = (searchEntity != null) ? searchEntity.ID : 0u;
                    item.ConnectTargetPortNo = returnPort;
                    item.Name1 = GetDisplayName(currentEntity);
                    item.Name2 = GetDisplayName(searchEntity);
                    // An error-free partner gives empty ContentText, since GetErrorText adds no
                    // tags for a zero error. An unconnected end gives 【未接続】.
                    item.ContentText = GetErrorText(searchEntity, error);
                    item.PositionText = GetErrorPositionText(currentEntity, currentChainedItem, searchEntity, searchChainedItem);
                    item.Property1 = GetErrorDetailsText(currentEntity, currentChainedItem, error, true);
                    item.Property2 = GetErrorDetailsText(searchEntity, searchChainedItem, error, false);
                    item.Error = ToConnectError(error);
                    var basePoint1 = currentEntity.BasePoint;
                    item.BasePoint = basePoint1;
                    item.Box = box;
                    // The partner point is added only when a partner port exists; otherwise
                    // OtherPoints stays unset.
                    if (searchChainedItem != null)
                    {
                        item.OtherPoints = new PointArray();

                        var basePoint2 = searchEntity.ExternalBasePoint;
                        var point2 = searchChainedItem.Point + basePoint2;
                        item.OtherPoints.Add(point2);
                    }

                    item.EntityName = currentEntity.EntityName;
                    item.LayerName = currentEntity.LayerName;
                    item.PurposeName = currentEntity.GetPurposeName();
                    item.PartsCode = currentEntity.PartsCode;
                    item.BaseFloorName = currentEntity.BaseFloor;

                    searchItemList.Add(item);
                }
            }

            // The progress bar is closed before the results are shown, whether the scan ended
            // normally or by cancel.
            ProgressBar.End();

            PartsSearchPanel.SetList(searchItemList, true, false, true);
            // The same key is set again when AddExclude rebuilds the list.
            PartsSearchPanel.SearchKey = "[ルート端部の接続確認]";

            // The parts search bar command is invoked only when it is enabled and not checked, so
            // a bar already checked is left untouched.
            var status = new CommandStatus();
            Application.MainForm.OnCommandStatus("Main.PartsSearchBar", status);

            if ((status.Enabled) && (!status.Checked))
            {
                Application.MainForm.OnCommand("Main.PartsSearchBar");
            }
        }

        /// <summary>000ルートを削除することで接続できる場合、指摘内容を入れ替える。</summary>
        /// <param name="currentError">現在指摘</param>
        /// <param name="inspectFacilityEntity">指摘検査対象</param>
        /// <param name="inspectFacilityNo">指摘検査対象ポート番号</param>
        /// <param name="currentConnectEntity">接続個所</param>
        /// <param name="currentConnectNo">接続個所ポート番号</param>
        /// <param name="replacedInfo">差し替え先情報</param>
        private void ReplaceDataCanConnectByDeleteZeroRoute(ref ContainerConnectedErrorSw currentError, ref FacilityEntity inspectFacilityEntity, ref short inspectFacilityNo, ref FacilityEntity currentConnectEntity, ref short currentConnectNo, ReplacedInformation replacedInfo)
        {
            // Tries up to three swaps in order and stops at the first that applies. The first
            // replaces the partner, the second replaces the source end, and the third replaces
            // both. Each uses an entity that CanDeleteZeroRoute reports, and only a flange at port
            // 2 qualifies. When none applies, every ref argument comes back as passed in.
            FacilityEntity connectZeroRouteEntity = null;
            FacilityEntity inspectZeroRouteEntity = null;
            short connectPort = 0;
            short inspectPort = 0;

            // With no error, swapping is tried only between two routes neither of which is a
            // display primitive. A connection with any error always goes on to the swap attempts.
            if (currentError == 0)
            {
                if (inspectFacilityEntity.IsRoute() && currentConnectEntity.IsRoute())
                {
                    //指摘検査対象、接続先のいずれかが表示用エンティティの場合、入れ替えない。
                    if (inspectFacilityEntity.IsDisplayPrimitive() || currentConnectEntity.IsDisplayPrimitive())
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            //000ルートを削除して、入れ替える
            var container1 = currentConnectEntity.GetContainer();

            // First attempt: the partner's container reports an entity at the partner's port. Only
            // a flange at its port 2 is used, and only if the source end connects to that port
            // without error.
            connectZeroRouteEntity = null;
            if (container1 != null)
            {
                if (container1.CanDeleteZeroRoute(currentConnectEntity, currentConnectNo, ref connectZeroRouteEntity, ref connectPort))
                {
                    if (connectZeroRouteEntity.IsFlange() && connectPort == 2)
                    {
                        //フランジの場合、接続エラーを再評価し、エラーがなければ入れ替える
                        var error = inspectFacilityEntity.GetContainerConnectedError(inspectFacilityEntity.GetChainedItem(inspectFacilityNo), connectZeroRouteEntity, 2, replacedInfo);
                        // On success the partner becomes the flange with port 2 and the error is
                        // cleared; the source side is unchanged.
                        if (error == ContainerConnectedErrorSw.なし)
                        {
                            currentConnectEntity = connectZeroRouteEntity;
                            currentConnectNo = connectPort;
                            currentError = ContainerConnectedErrorSw.なし;
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }
            }

            // Second attempt, the mirror of the first. The source's own container is asked, and
            // its flange replaces the source end if the partner's port connects to it without
            // error.
            var container2 = inspectFacilityEntity.GetContainer();
            inspectZeroRouteEntity = null;
            if (container2 != null)
            {
                if (container2.CanDeleteZeroRoute(inspectFacilityEntity, inspectFacilityNo, ref inspectZeroRouteEntity, ref inspectPort))
                {
                    if (inspectZeroRouteEntity.IsFlange() && inspectPort == 2)
                    {
                        //フランジの場合、接続エラーを再評価し、エラーがなければ入れ替える
                        var error = currentConnectEntity.GetContainerConnectedError(currentConnectEntity.GetChainedItem(currentConnectNo), inspectZeroRouteEntity, 2, replacedInfo);
                        if (error == ContainerConnectedErrorSw.なし)
                        {
                            // The source end becomes the flange at port 2, which makes Inspect
                            // look up the source chained item again.
                            inspectFacilityEntity = inspectZeroRouteEntity;
                            inspectFacilityNo = inspectPort;
                            currentError = ContainerConnectedErrorSw.なし;
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }

                //現在の組み合わせが両方とも000ルートの場合
                if (inspectZeroRouteEntity != null && inspectPort > 0 && container1 != null && connectZeroRouteEntity != null && connectPort > 0 &&
                    inspectZeroRouteEntity.IsFlange() && inspectPort == 2 && connectZeroRouteEntity.IsFlange() && connectPort == 2)
                {
                    // Third attempt, reached only when neither single swap applied and the source
                    // has a container. The null and positive-port checks on the values left by
                    // both CanDeleteZeroRoute calls gate it. The two flanges become the pair if
                    // they connect without error, or if the original pair had no error; in that
                    // second case the flanges' own error is what gets reported.
                    var error = inspectZeroRouteEntity.GetContainerConnectedError(inspectZeroRouteEntity.GetChainedItem(inspectPort), connectZeroRouteEntity, 2, replacedInfo);
                    if (error == ContainerConnectedErrorSw.なし || currentError == ContainerConnectedErrorSw.なし)
                    {
                        inspectFacilityEntity = inspectZeroRouteEntity;
                        inspectFacilityNo = inspectPort;
                        currentConnectEntity = connectZeroRouteEntity;
                        currentConnectNo = connectPort;
                        currentError = error;
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }
        }

        /// <summary>検出結果から登録</summary>
        private void AddExclude()
        {
            // Acts only when the parts search panel holds end-connection results; otherwise
            // nothing happens.
            if (!(PartsSearchPanel.ConnectInspectMode))
            {
                GC.KeepAlive(this);
                return;
            }

            // Loaded lazily so that new pairs are added to the stored set, not to an empty one.
            if (excludeEntityKeys == null) LoadExcludeEntityKeys();

            //選択エンティティ
            var items = PartsSearchPanel.GetSelectedItems();
            // Each selected result adds its order-free pair key, so it is skipped on both sides in
            // later runs. Selected items of other types are ignored.
            for (int i = 0; i < items.Length; i++)
            {
                var item = items[i] as PartsSearchPanel.SearchItemOfConnectInspect;
                if (item != null)
                {
                    var comboKey = GetComboKey(item.ExternalID, item.ID, item.ConnectTargetExternalID, item.ConnectTargetID);
                    excludeEntityKeys.Add(comboKey);
                }
            }

            // Written to the document settings before the list is rebuilt.
            SaveExcludeEntityKeys();

            // The list is rebuilt without the selected items. Membership is tested by item
            // reference through the HashSet.
            var itemList = PartsSearchPanel.GetSearchItems(true);
            var includeItems = new List<PartsSearchPanel.SearchItem>();
            HashSet<PartsSearchPanel.SearchItem> selectedItemSet = new HashSet<PartsSearchPanel.SearchItem>(items);
            for (int i = 0; i < itemList.Count; i++)
            {
                if (!(selectedItemSet.Contains(itemList[i])))
                {
                    includeItems.Add(itemList[i]);
                }
            }

            PartsSearchPanel.SetList(includeItems, true, true, true);
            PartsSearchPanel.SearchKey = "[ルート端部の接続確認]";

            var status = new CommandStatus();
            Application.MainForm.OnCommandStatus("Main.PartsSearchBar", status);

            if ((status.Enabled) && (!status.Checked))
            {
                Application.MainForm.OnCommand("Main.PartsSearchBar");
            }
        }

        /// <summary>一つの図面内の対象エンティティを取得する</summary>
        /// <param name="externalID">外部ID</param>
        /// <returns>エンティティコレクション</returns>
        private DbEntities GetEntities(uint externalID)
        {
            // The scope follows the main panel and is applied the same way to the current drawing
            // and to each external drawing by ID. In selection mode with the Immediate argument,
            // the entities named in the previous result list are rechecked in place of the
            // selection. With no mode set, the result is empty.
            if (panel.IsAll)
            {
                GC.KeepAlive(this);
                return GetEntitiesFromDrawing(externalID);
            }
            else if (panel.IsCurrentView)
            {
                GC.KeepAlive(this);
                return GetEntitiesFromCurrentView(externalID);
            }
            else if (panel.IsSelectEntities)
            {
                if (immediateMode)
                {
                    return GetEntitiesFromResults(externalID);
                }
                return GetEntitiesFromSelectEntities(externalID);
            }

            return new DbEntities();
        }

        /// <summary>図面全体から対象エンティティを取得する</summary>
        /// <param name="externalID">外部ID</param>
        /// <returns>エンティティコレクション</returns>
        private DbEntities GetEntitiesFromDrawing(uint externalID)
        {
            // A drawing with no database gives an empty collection.
            DbEntities entities = new DbEntities();

            Database database = GetDatabase(externalID);
            if (database == null) return entities;

            foreach (DbEntity entity in database.get_Entities(typeof(FacilityEntity)))
            {
                // SingleLine entities are skipped here, while the view and selection scopes expand
                // them into their member entities.
                if (entity is SingleLine) continue;

                var e = entity as FacilityEntity;
                if (e == null) continue;

                // Only entities that report IsContainerConnectedEdgeEntity are collected; every
                // source applies this same filter.
                if (e.IsContainerConnectedEdgeEntity())
                {
                    entities.Add(entity);
                }
            }

            GC.KeepAlive(this);
            return entities;
        }

        /// <summary>カレントビューから対象エンティティを取得する</summary>
        /// <param name="externalID">外部ID</param>
        /// <returns>エンティティコレクション</returns>
        private DbEntities GetEntitiesFromCurrentView(uint externalID)
        {
            DbEntities entities = new DbEntities();

            // Without a current viewport there is nothing to scan.
            if (CurrentViewport == null) return entities;

            Database database = GetDatabase(externalID);
            if (database == null) return entities;

            foreach (DbEntity entity in FindViewportEntities(database, CurrentViewport))
            {
                var sl = entity as SingleLine;
                if (sl != null)  //一本引きの場合
                {
                    // A single-line entity stands for several facility entities. They are found by
                    // ID in its own database for the current viewport, and each is filtered and
                    // added once.
                    foreach (var id in sl.GetSingleLineIDs(this.CurrentViewportID))
                    {
                        var facility = sl.Database.FindEntity(id) as FacilityEntity;
                        if (facility == null) continue;

                        if (!(facility.IsContainerConnectedEdgeEntity())) continue;

                        // The ID check keeps an entity reached both directly and through a single
                        // line from being added twice.
                        if (!(entities.Contains(facility.ID)))
                        {
                            entities.Add(facility);
                        }
                    }
                    continue;
                }

                var f = entity as FacilityEntity;
                if (f == null) continue;
                if (!(f.IsContainerConnectedEdgeEntity())) continue;

                if (!(entities.Contains(f.ID)))
                {
                    entities.Add(f);
                }
            }

            GC.KeepAlive(this);
            return entities;
        }

        /// <summary>選択エンティティから対象エンティティを取得する</summary>
        /// <param name="externalID">外部ID</param>
        /// <returns>エンティティコレクション</returns>
        private DbEntities GetEntitiesFromSelectEntities(uint externalID)
        {
            DbEntities entities = new DbEntities();

            DbEntities memberEntities = null;
            // External ID 0 takes the current drawing's selection. Any other ID takes that
            // drawing's selected entities, and a drawing with no selection gives an empty set.
            if (externalID == 0)
            {
                memberEntities = selectEntity.GetEntities();
            }
            else if (!(selectEntity.GetExternalEntities().TryGetValue(externalID, out memberEntities)))
            {
                memberEntities = new DbEntities();
            }

            foreach (DbEntity entity in memberEntities)
            {
                // Single lines in the selection are expanded with the same viewport-based lookup
                // as in the current-view scope.
                var sl = entity as SingleLine;
                if (sl != null)  //一本引きの場合
                {
                    foreach (var id in sl.GetSingleLineIDs(this.CurrentViewportID))
                    {
                        var facility = sl.Database.FindEntity(id) as FacilityEntity;
                        if (facility == null) continue;

                        if (!(facility.IsContainerConnectedEdgeEntity())) continue;

                        if (!(entities.Contains(facility.ID)))
                        {
                            entities.Add(facility);
                        }
                    }
                    continue;
                }

                var f = entity as FacilityEntity;
                if (f == null) continue;
                if (!(f.IsContainerConnectedEdgeEntity())) continue;

                if (!(entities.Contains(f.ID)))
                {
                    entities.Add(f);
                }
            }

            GC.KeepAlive(this);
            return entities;
        }

        private DbEntities GetEntitiesFromResults(uint externalID)
        {
            var list = new DbEntities();

            // Each result item offers its source entity and its partner, each only if it belongs
            // to the requested drawing.
            foreach (var item in PartsSearchPanel.GetSearchItems(true))
            {
                var item2 = item as PartsSearchPanel.SearchItemOfConnectInspect;
                if (item2 == null) continue;

                var exID = item2.ExternalID;
                if (exID == externalID)
                {
                    // Entities that can no longer be found, or no longer qualify, are left out.
                    var entity2 = FindEntity(exID, item2.ID) as FacilityEntity;
                    if (entity2 == null) continue;

                    if (entity2.IsContainerConnectedEdgeEntity())
                    {
                        list.Add(entity2);
                    }
                }

                // Unconnected items have ConnectTargetID 0 and contribute only their source
                // entity.
                uint id2 = item2.ConnectTargetID;
                if (id2 != 0u)
                {
                    var exID2 = item2.ConnectTargetExternalID;
                    if (exID2 == externalID)
                    {
                        var entity = FindEntity(exID2, id2) as FacilityEntity;
                        if (entity != null)
                        {
                            if (entity.IsContainerConnectedEdgeEntity())
                            {
                                list.Add(entity);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return list;
        }

        /// <summary>アクティブな図面をもとに対象エンティティの辞書を取得する</summary>
        /// <returns>アクティブな図面の外部ID、エンティティコレクションの辞書</returns>
        private DbEntitiesDictionary GetEntitiesDictionary()
        {
            DbEntitiesDictionary entitiesDictionary = new DbEntitiesDictionary();

            // Key 0 is the current drawing. External drawings excluded on the target panel are
            // left out, and each included drawing is scanned with the same scope rules through
            // GetEntities.
            if (targetPanel.CurrentDrawing)
            {
                entitiesDictionary.Add(0u, GetEntities(0u));
            }

            if (targetPanel.ExternalDrawing)
            {
                foreach (ExternalReferenceDatabases.Item item in ExternalReferenceDatabases)
                {
                    if (targetPanel.IsExcludeExternalID(item.SettingItem.ID)) continue;

                    entitiesDictionary.Add(item.SettingItem.ID, GetEntities(item.SettingItem.ID));
                }
            }

            GC.KeepAlive(this);
            return entitiesDictionary;
        }

        /// <summary>アクティブな図面をもとにすげ替え先情報の辞書を取得する</summary>
        /// <returns>アクティブな図面の外部ID、すげ替え先情報の辞書</returns>
        private Dictionary<uint, ReplacedInformation> GetReplacedInfoDictionary()
        {
            Layer layer = null;
            Purpose purpose = null;
            PartsSubSet partsSubSet = null;

            Dictionary<uint, ReplacedInformation> replacedInfoDictionary = new Dictionary<uint, ReplacedInformation>();

            if (targetPanel.CurrentDrawing)
            {
                // The current drawing needs no mapping, so its entry is null and Inspect passes
                // that null on to the connection-error checks.
                replacedInfoDictionary.Add(0u, null);
            }

            if (targetPanel.ExternalDrawing)
            {
                // Host-drawing lookups by name. A layer's name includes its file name: file A and
                // layer P give the key A\P. Among duplicate names the first entity wins.
                Dictionary<string, Layer> layerDictionary = new Dictionary<string, Layer>();
                foreach (Layer dbLayer in Database.get_Entities(typeof(Layer)))
                {
                    string name = dbLayer.Filename + "\\" + dbLayer.Name;
                    if (layerDictionary.ContainsKey(name)) continue;

                    layerDictionary.Add(name, dbLayer);
                }

                Dictionary<string, Purpose> purposeDictionary = new Dictionary<string, Purpose>();
                foreach (Purpose dbPurpose in Database.get_Entities(typeof(Purpose)))
                {
                    string name = dbPurpose.Name;
                    if (purposeDictionary.ContainsKey(name)) continue;

                    purposeDictionary.Add(name, dbPurpose);
                }

                Dictionary<string, PartsSubSet> partsSubSetDictionary = new Dictionary<string, PartsSubSet>();
                foreach (PartsSubSet dbPartsSubSet in Database.get_Entities(typeof(PartsSubSet)))
                {
                    string name = dbPartsSubSet.Name;
                    if (partsSubSetDictionary.ContainsKey(name)) continue;

                    partsSubSetDictionary.Add(name, dbPartsSubSet);
                }

                foreach (ExternalReferenceDatabases.Item item in ExternalReferenceDatabases)
                {
                    var externalID = item.SettingItem.ID;
                    var db = item.Database;

                    var replacedInfo = new ReplacedInformation();
                    // Maps each external layer to a host layer. The search tries the layer's own
                    // name, then that name with (2), (3) and so on. It stops at the first
                    // compatible host layer, which gives that layer's ID, or at the first name the
                    // host lacks, which gives 0. Example: if the host has an incompatible A\P and
                    // a compatible A\P(2), the external layer maps to the ID of A\P(2).
                    foreach (Layer extLayer in db.get_Entities(typeof(Layer)))
                    {
                        string baseName = extLayer.Filename + "\\" + extLayer.Name;
                        string name = baseName;

                        int count = 1;
                        while (true)
                        {
                            if (!(layerDictionary.TryGetValue(name, out layer)))
                            {
                                replacedInfo.SetNewID(extLayer.ID, 0);
                                break;
                            }
                            if (IsCompatibleLayer(layer, extLayer))
                            {
                                replacedInfo.SetNewID(extLayer.ID, layer.ID);
                                break;
                            }
                            count++;
                            name = baseName + "(" + count + ")";
                        }
                    }

                    // Purposes follow the same name search, where compatible means an equal
                    // PurposeType.
                    foreach (Purpose extPurpose in db.get_Entities(typeof(Purpose)))
                    {
                        string baseName = extPurpose.Name;
                        string name = baseName;

                        int count = 1;
                        while (true)
                        {
                            if (!(purposeDictionary.TryGetValue(name, out purpose)))
                            {
                                replacedInfo.SetNewID(extPurpose.ID, 0);
                                break;
                            }
                            if (IsCompatiblePurpose(purpose, extPurpose))
                            {
                                replacedInfo.SetNewID(extPurpose.ID, purpose.ID);
                                break;
                            }
                            count++;
                            name = baseName + "(" + count + ")";
                        }
                    }

                    // IsCompatiblePartsSubSet accepts every pair. A parts subset therefore maps to
                    // the host subset with exactly the same name, or to 0 when there is none.
                    foreach (PartsSubSet extPartsSubSet in db.get_Entities(typeof(PartsSubSet)))
                    {
                        string baseName = extPartsSubSet.Name;
                        string name = baseName;

                        int count = 1;
                        while (true)
                        {
                            if (!(partsSubSetDictionary.TryGetValue(name, out partsSubSet)))
                            {
                                replacedInfo.SetNewID(extPartsSubSet.ID, 0);
                                break;
                            }
                            if (IsCompatiblePartsSubSet(partsSubSet, extPartsSubSet))
                            {
                                replacedInfo.SetNewID(extPartsSubSet.ID, partsSubSet.ID);
                                break;
                            }
                            count++;
                            name = baseName + "(" + count + ")";
                        }
                    }

                    // Every loaded external drawing gets an entry, including those excluded on the
                    // target panel.
                    replacedInfoDictionary.Add(externalID, replacedInfo);
                }
            }

            GC.KeepAlive(this);
            return replacedInfoDictionary;
        }

        /// <summary>レイヤの一致判定をする</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCompatibleLayer(Layer layer1, Layer layer2)
        {
            // Layers match when their categories agree and their purposes match. Both purposes
            // missing counts as a match and exactly one missing does not; otherwise the names must
            // be equal and IsCompatiblePurpose must accept them.
            if (layer1.LayerCategory != layer2.LayerCategory)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Each purpose is looked up in its own layer's database, since the two layers come
            // from different drawings.
            var purpose1 = layer1.Database.FindEntity(layer1.PurposeID) as Purpose;
            var purpose2 = layer2.Database.FindEntity(layer2.PurposeID) as Purpose;

            if (purpose1 == null)
            {
                if (purpose2 == null)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }
            if (purpose2 == null) return false;

            if (purpose1.Name != purpose2.Name)
            {
                GC.KeepAlive(this);
                return false;
            }

            return IsCompatiblePurpose(purpose1, purpose2);
        }

        /// <summary>用途の一致判定をする</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCompatiblePurpose(Purpose purpose1, Purpose purpose2)
        {
            // Only the purpose type is compared; names are matched by the caller.
            if (purpose1.PurposeType != purpose2.PurposeType)
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>部品名称の一致判定をする</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCompatiblePartsSubSet(PartsSubSet subset1, PartsSubSet subset2)
        {
            // Every pair is accepted, so name matching alone decides how parts subsets are mapped.
            return true;
        }

        /// <summary>エンティティの用途が対象外かどうかを返す</summary>
        /// <param name="entity">判定対象エンティティ</param>
        /// <returns>true :対象外、 false :対象</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsExcludePurpose(FacilityEntity entity)
        {
            // Loaded lazily so that the first purpose test sees the stored set.
            if (excludePurposes == null) LoadExcludePurposes();

            // Entities without a purpose property, or with no purpose set, are never excluded by
            // purpose.
            if (!(entity.EnablePropertyPurpose))
            {
                GC.KeepAlive(this);
                return false;
            }

            var purpose = entity.GetPurpose();
            if (purpose == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The set holds purpose type strings, matched exactly against PurposeType.
            bool isExclude = excludePurposes.Contains(purpose.PurposeType);
            GC.KeepAlive(this);
            return isExclude;
        }

        /// <summary>エンティティ同士の対象外かどうかを返す</summary>
        /// <param name="entity1">判定対象エンティティ</param>
        /// <param name="entity2">判定対象エンティティ</param>
        /// <returns>true :対象外、 false :対象</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsExcludeEntity(DbEntity entity1, DbEntity entity2)
        {
            if (excludeEntityKeys == null) LoadExcludeEntityKeys();
            // Uses the order-free key, so a pair registered as (A, B) also excludes (B, A).
            var key = GetComboKey(entity1, entity2);
            bool isExclude = excludeEntityKeys.Contains(key);

            GC.KeepAlive(this);
            return isExclude;
        }

        /// <summary>エンティティの対象外かどうかを返す</summary>
        /// <param name="entity">判定対象エンティティ</param>
        /// <returns>true :対象外、 false :対象</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsExcludeEntity(DbEntity entity)
        {
            if (excludeEntityKeys == null) LoadExcludeEntityKeys();
            // Matches only entries saved with an empty second key.
            var key = GetComboKey(entity);
            bool isExclude = excludeEntityKeys.Contains(key);

            GC.KeepAlive(this);
            return isExclude;
        }

        /// <summary>用途を読み出す</summary>
        private void LoadExcludePurposes()
        {
            // Any earlier set is replaced.
            excludePurposes = new HashSet<string>();
            //Cmd.Drawing.ConnectInspect.ExcludePurpose.の設定値を読み込む(.Countで個数)
            var settings = Settings;
            // Falls back to Application.Settings when the first store has no count key. The count
            // decides how many indexed entries are read: Count 2 reads ExcludePurpose.0 and
            // ExcludePurpose.1.
            if (!(settings.ContainsKey("Cmd.Drawing.ConnectInspect.ExcludePurpose.Count")))
            {
                settings = Application.Settings;
            }
            int count = settings.GetInt32("Cmd.Drawing.ConnectInspect.ExcludePurpose.Count", 0);
            for (int i = 0; i < count; i++)
            {
                var value = settings.GetString("Cmd.Drawing.ConnectInspect.ExcludePurpose." + i, "");
                // Entries that read back empty are skipped, so the set may hold fewer than Count
                // values.
                if (!(String.IsNullOrEmpty(value)))
                {
                    excludePurposes.Add(value);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>除外する用途を保存する</summary>
        private void SaveExcludePurposes()
        {
            //Cmd.Drawing.ConnectInspect.ExcludePurpose.の設定値を保存する(.Countで個数)
            Settings.RemoveStartsWith("Cmd.Drawing.ConnectInspect.ExcludePurpose.");
            // Old entries were removed first, so no index beyond the new count survives. Values
            // are written as 0 to Count-1 in the set's enumeration order.
            Settings.set_Int32("Cmd.Drawing.ConnectInspect.ExcludePurpose.Count", excludePurposes.Count);
            int i = 0;
            foreach (var value in excludePurposes)
            {
                Settings.set_String("Cmd.Drawing.ConnectInspect.ExcludePurpose." + i, value);
                i++;
            }

            // The same data also goes to Application.Settings, the store LoadExcludePurposes falls
            // back on.
            Application.Settings.RemoveStartsWith("Cmd.Drawing.ConnectInspect.ExcludePurpose.");
            Application.Settings.set_Int32("Cmd.Drawing.ConnectInspect.ExcludePurpose.Count", excludePurposes.Count);
            i = 0;
            foreach (var value in excludePurposes)
            {
                Application.Settings.set_String("Cmd.Drawing.ConnectInspect.ExcludePurpose." + i, value);
                i++;
            }

            GC.KeepAlive(this);
        }

        /// <summary>除外するエンティティキーペアを読み出す</summary>
        private void LoadExcludeEntityKeys()
        {
            // Pairs are read from the document settings, so each document keeps its own list.
            excludeEntityKeys = new HashSet<EntityKeyPair>();
            //ドキュメント設定のCmd.Drawing.ConnectInspect.ExcludeEntity.から1件ずつ追加する(.Countで個数)
            int count = DocumentSettings.GetInt32("Cmd.Drawing.ConnectInspect.ExcludeEntity.Count", 0);
            for (int i = 0; i < count; i++)
            {
                // Each index i has a First and a Second entry, such as ExcludeEntity.0First and
                // ExcludeEntity.0Second. An entry that is not present reads as EntityKey.Empty.
                var key1 = DocumentSettings.GetEntityKey("Cmd.Drawing.ConnectInspect.ExcludeEntity." + i + "First", EntityKey.Empty);
                var key2 = DocumentSettings.GetEntityKey("Cmd.Drawing.ConnectInspect.ExcludeEntity." + i + "Second", EntityKey.Empty);

                // Passing the keys through GetComboKey restores the order-free form even if a
                // stored pair is in the other order.
                var comboKey = GetComboKey(key1, key2);
                excludeEntityKeys.Add(comboKey);
            }

            GC.KeepAlive(this);
        }

        /// <summary>除外するエンティティキーペアを保存する</summary>
        private void SaveExcludeEntityKeys()
        {
            // The settings object is taken from the document settings entity, edited, assigned
            // back to the entity, and then FlushUpdateEntities is called.
            var entity = GetDocumentSettingsEntity();
            var settings = entity.Settings;
            // Old entries are removed first so that no index beyond the new count survives.
            settings.RemoveStartsWith("Cmd.Drawing.ConnectInspect.ExcludeEntity.");
            settings.set_Int32("Cmd.Drawing.ConnectInspect.ExcludeEntity.Count", excludeEntityKeys.Count);
            int i = 0;
            foreach (var key in excludeEntityKeys)
            {
                var key1 = key.First;
                settings.set_EntityKey("Cmd.Drawing.ConnectInspect.ExcludeEntity." + i + "First", key1);
                var key2 = key.Second;
                settings.set_EntityKey("Cmd.Drawing.ConnectInspect.ExcludeEntity." + i + "Second", key2);
                i++;
            }
            entity.Settings = settings;

            this.FlushUpdateEntities(true);
        }

        /// <summary>除外するエンティティキーペアを整理する</summary>
        private void OptimizeExcludeEntityKeys()
        {
            if (excludeEntityKeys == null) LoadExcludeEntityKeys();

            // The set is copied to an array so that entries can be removed during the loop.
            var excludeEntitiyKeyPairs = new EntityKeyPair[excludeEntityKeys.Count];
            excludeEntityKeys.CopyTo(excludeEntitiyKeyPairs, 0);

            bool updated = false;

            // A pair is dropped when either key is invalid. IsInvalidEntityKey counts keys it
            // cannot check as valid, so these stay.
            for (int i = 0; i < excludeEntitiyKeyPairs.Length; i++)
            {
                EntityKey key1 = excludeEntitiyKeyPairs[i].First;
                if (!(IsInvalidEntityKey(key1)))
                {
                    EntityKey key2 = excludeEntitiyKeyPairs[i].Second;
                    if (!(IsInvalidEntityKey(key2)))
                    {
                        continue;
                    }
                }
                excludeEntityKeys.Remove(excludeEntitiyKeyPairs[i]);
                updated = true;
            }

            // Saved only when something was removed.
            if (updated)
            {
                SaveExcludeEntityKeys();
            }
        }

        /// <summary>エンティティキーが無効かどうかを判定する</summary>
        /// <param name="key">エンティティキー</param>
        /// <returns>true :無効、 false :有効</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsInvalidEntityKey(EntityKey key)
        {
            // A key whose FullID is 0 counts as valid and is kept.
            if (key.FullID == 0ul)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (key.IsExternal)
            {
                // Built once per command instance: the IDs listed in the external reference
                // setting whose database is not loaded.
                if (unknownExternalIDs == null)
                {
                    unknownExternalIDs = new HashSet<uint>();
                    foreach (ExternalReferenceSetting.Item item in ExternalReferenceSetting)
                    {
                        var externalID = item.ID;
                        if (!(ExternalReferenceDatabases.Contains(externalID)))
                        {
                            unknownExternalIDs.Add(item.ID);
                        }
                    }
                }

                // Keys into such drawings cannot be looked up, so they count as valid and are
                // kept.
                if (unknownExternalIDs.Contains(key.ExternalID))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // Any other key is invalid when no entity is found for it.
            return (FindEntity(key) == null);
        }

        /// <summary>除外するエンティティキーペアを表示する</summary>
        private void ShowExcludeEntityDialog()
        {
            if (excludeEntityKeys == null) LoadExcludeEntityKeys();
            // Pairs that can no longer be found are pruned before the dialog is filled.
            OptimizeExcludeEntityKeys();

            var dialog = new ConnectInspectExcludeEntityDialog();

            // Entries whose first entity cannot be found are not shown. A pair is shown only when
            // both entities are found, and an entry whose second FullID is 0 is shown as a single
            // entity.
            foreach (var key in excludeEntityKeys)
            {
                var key1 = key.First;
                var entity = FindEntity(key1);
                if (entity == null) continue;

                if (key.Second.FullID != 0u)
                {
                    var key2 = key.Second;
                    var entity2 = FindEntity(key2);
                    if (entity2 != null)
                    {
                        var key3 = key.Second;
                        var key4 = key.First;
                        dialog.AddExclude(key4, GetDisplayName(entity), key3, GetDisplayName(entity2));
                    }
                }
                else
                {
                    var key5 = key.First;
                    dialog.AddExclude(key5, GetDisplayName(entity));
                }
            }

            if (ModalDialog.Show(dialog, "Cmd.Drawing.ConnectInspectExcludeEntityDialog.") != System.Windows.Forms.DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }

            // On OK the whole set is replaced by the dialog's keys and saved; cancel leaves it as
            // it was.
            excludeEntityKeys = new HashSet<EntityKeyPair>(dialog.GetExcludeEntityKeys());
            SaveExcludeEntityKeys();
        }

        /// <summary>メッセージ切替</summary>
        private void SetOperationMessage()
        {
            // The prompt follows the scope mode. With none of the three set, the previous message
            // stays.
            if (panel.IsAll)
            {
                OperationMessage = "[開始する]ボタンを押して、図面全体の端部に対して接続位置、サイズ、用途、材料を検査します。";
            }
            else if (panel.IsCurrentView)
            {
                OperationMessage = "[開始する]ボタンを押して、カレントビューの端部に対して接続位置、サイズ、用途、材料を検査します。";
            }
            else if (panel.IsSelectEntities)
            {
                OperationMessage = "要素を選択し、[開始する]ボタンを押します。選択した要素内の端部に対して接続位置、サイズ、用途、材料を検査します。";
            }
        }

        /// <summary>2つのキーの組み合わせキーを取得する</summary>
        /// <param name="key1">キー</param>
        /// <param name="key2">キー</param>
        /// <returns>組み合わせキー</returns>
        private EntityKeyPair GetComboKey(EntityKey key1, EntityKey key2)
        {
            // An empty second key keeps the pair as (key1, empty), the form that single-entity
            // exclusions use.
            if (key2.IsEmpty)
            {
                var comboKey = new EntityKeyPair(key1, key2);

                GC.KeepAlive(this);
                return comboKey;
            }
            // Otherwise the greater-or-equal key goes first, so (a, b) and (b, a) give the same
            // pair, and equal keys give (a, a).
            if (key1.CompareTo(key2) >= 0)
            {
                var comboKey = new EntityKeyPair(key1, key2);
                GC.KeepAlive(this);
                return comboKey;
            }
            else
            {
                var comboKey = new EntityKeyPair(key2, key1);
                GC.KeepAlive(this);
                return comboKey;
            }
        }

        /// <summary>2つのキーの組み合わせキーを取得する</summary>
        /// <param name="externalID1">外部ID</param>
        /// <param name="entityID1">エンティティID</param>
        /// <param name="externalID2">外部ID</param>
        /// <param name="entityID2">エンティティID</param>
        /// <returns>組み合わせキー</returns>
        private EntityKeyPair GetComboKey(uint externalID1, uint entityID1, uint externalID2, uint entityID2)
        {
            // Builds the keys from the IDs stored in a result item; an unconnected item passes
            // target IDs 0.
            EntityKey key1 = new EntityKey(externalID1, entityID1);
            EntityKey key2 = new EntityKey(externalID2, entityID2);

            var comboKey = GetComboKey(key1, key2);
            GC.KeepAlive(this);
            return comboKey;
        }

        /// <summary>エンティティキーの組み合わせキーを取得する</summary>
        /// <param name="externalID">外部ID</param>
        /// <param name="entityID">エンティティID</param>
        /// <returns>組み合わせキー</returns>
        private EntityKeyPair GetComboKey(uint externalID, uint entityID)
        {
            EntityKey key = new EntityKey(externalID, entityID);

            var comboKey = GetComboKey(key, EntityKey.Empty);

            GC.KeepAlive(this);
            return comboKey;
        }

        /// <summary>2つのエンティティの組み合わせキーを取得する</summary>
        /// <param name="entity1">エンティティ</param>
        /// <param name="entity2">エンティティ</param>
        /// <returns>組み合わせキー</returns>
        private EntityKeyPair GetComboKey(DbEntity entity1, DbEntity entity2)
        {
            // Entity keys already include the external ID, so the same entity ID in two drawings
            // gives different pairs.
            EntityKey key1 = entity1.EntityKey;
            EntityKey key2 = entity2.EntityKey;

            var comboKey = GetComboKey(key1, key2);
            GC.KeepAlive(this);
            return comboKey;
        }

        /// <summary>エンティティの組み合わせキーを取得する</summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>組み合わせキー</returns>
        private EntityKeyPair GetComboKey(DbEntity entity)
        {
            EntityKey key = entity.EntityKey;

            var comboKey = GetComboKey(key, EntityKey.Empty);

            GC.KeepAlive(this);
            return comboKey;
        }

        /// <summary>表示名を取得する。（外部参照時は外部図面名を併記）</summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>表示名</returns>
        private string GetDisplayName(DbEntity entity)
        {
            // Null yields an empty name, which is what the partner of an unconnected end shows.
            if (entity == null) return "";

            if (entity.IsExternal)
            {
                // An external entity is shown as its Appellation followed by its ExternalName in
                // 【】.
                var name = string.Format("{0} 【{1}】", entity.Appellation, entity.ExternalName);
                GC.KeepAlive(this);
                return name;
            }
            else
            {
                var name = entity.Appellation;
                GC.KeepAlive(this);
                return name;
            }
        }

        /// <summary>エラータイトルを取得する</summary>
        /// <param name="connectEntity">エンティティ</param>
        /// <param name="error">エラー</param>
        /// <returns>エラータイトル</returns>
        private string GetErrorText(FacilityEntity connectEntity, ContainerConnectedErrorSw error)
        {
            // A null partner means the end is unconnected.
            if (connectEntity == null) return "【未接続】";

            // Tags are appended in a fixed order: ずれ with サイズ gives 【ずれ】【サイズ】, and a zero error
            // gives an empty string.
            var message = "";

            if (error.HasFlag(ContainerConnectedErrorSw.ずれ))
            {
                message += "【ずれ】";
            }
            if (error.HasFlag(ContainerConnectedErrorSw.用途))
            {
                message += "【用途】";
            }
            if (error.HasFlag(ContainerConnectedErrorSw.サイズ))
            {
                message += "【サイズ】";
            }
            if (error.HasFlag(ContainerConnectedErrorSw.材料))
            {
                message += "【材料】";
            }
            if (error.HasFlag(ContainerConnectedErrorSw.媒介))
            {
                message += "【媒介】";
            }
            if (error.HasFlag(ContainerConnectedErrorSw.桝))
            {
                message += "【桝】";
            }
            if (error.HasFlag(ContainerConnectedErrorSw.その他))
            {
                message += "【その他】";
            }

            GC.KeepAlive(this);
            return message;
        }

        /// <summary>エラー詳細位置説明を取得する</summary>
        /// <param name="entity1">エンティティ</param>
        /// <param name="chainedItem1">チェインデータ</param>
        /// <param name="entity2">エンティティ</param>
        /// <param name="chainedItem2">チェインデータ</param>
        /// <returns>エラー詳細比較説明</returns>
        private string GetErrorPositionText(FacilityEntity entity1, ChainedItem chainedItem1, FacilityEntity entity2, ChainedItem chainedItem2)
        {
            // If any side is missing there is no position text.
            if (entity1 == null) return "";

            if (entity2 == null) return "";

            if (chainedItem1 == null) return "";

            if (chainedItem2 == null) return "";

            double distance2;
            double length;

            var p1 = chainedItem1.Point;
            var p2 = chainedItem2.Point;

            // Both port points are passed by ref, so the call may replace them before the offset
            // between them is measured.
            var vector = entity1.GetConnectedVectorAndPosition(chainedItem1, entity2, chainedItem2, ref p1, ref p2);

            var vectorPos = p2 - p1;

            // The offset is split like a right triangle. distance2 is reported as 離れ and the
            // remaining leg as ずれ. Example: an offset with squared length 25 and distance2 3 gives
            // length 4, so the text is ずれ 4mm、離れ 3mm.
            distance2 = Point.Valvavan(vector, vectorPos);
            length = System.Math.Sqrt(vectorPos.LengthSq() - distance2 * distance2);

            // Each part is shown only from 0.001 upward. A negative distance2 shows no 離れ, and
            // when both parts are below the limit the text is empty.
            if (length >= 0.001)
            {
                if (distance2 >= 0.001)
                {
                    var message = string.Format("ずれ {0}mm、離れ {1}mm", Round(length), Round(distance2));
                    GC.KeepAlive(this);
                    return message;
                }
                else
                {
                    var message = string.Format("ずれ {0}mm", Round(length));
                    GC.KeepAlive(this);
                    return message;
                }
            }
            else
            {
                if (distance2 >= 0.001)
                {
                    var message = string.Format("離れ {0}mm", Round(distance2));
                    GC.KeepAlive(this);
                    return message;
                }
            }

            GC.KeepAlive(this);
            return "";
        }

        /// <summary>エラー詳細説明を取得する</summary>
        /// <param name="entity">エンティティ</param>
        /// <param name="chainedItem">チェインデータ</param>
        /// <param name="error">エラー</param>
        /// <param name="includeMessage">詳細付加情報付きで返す場合はtrue</param>
        /// <returns>エラー詳細説明</returns>
        private string GetErrorDetailsText(FacilityEntity entity, ChainedItem chainedItem, ContainerConnectedErrorSw error, bool includeMessage)
        {
            // No entity, as on the partner side of an unconnected end, gives an empty string.
            if (entity == null) return "";

            // Values are taken per flag from this side's own data, so Property1 and Property2 show
            // the two sides of each mismatch next to each other.
            var list = new List<string>();

            //用途
            if (error.HasFlag(ContainerConnectedErrorSw.用途))
            {
                list.Add(entity.GetPurposeName());
            }

            //サイズ
            if (error.HasFlag(ContainerConnectedErrorSw.サイズ))
            {
                list.Add(chainedItem.Size.ToString());
            }

            //材料
            if (error.HasFlag(ContainerConnectedErrorSw.材料))
            {
                list.Add(entity.GetPartsSubSetName());
            }

            // Inspect sets includeMessage only for the first side, so these messages appear once
            // per item.
            if (includeMessage)
            {
                if (error.HasFlag(ContainerConnectedErrorSw.媒介))
                {
                    list.Add("媒介が必要なため接続できません。");
                }

                if (error.HasFlag(ContainerConnectedErrorSw.桝))
                {
                    list.Add("桝高さが維持できません。");
                }
            }

            // With the 用途 and サイズ flags set, the purpose name and the port size are joined by '、
            // '.
            string message = String.Join("、 ", list);
            GC.KeepAlive(this);
            return message;
        }

        /// <summary>小数点調整</summary>
        private double Round(double value)
        {
            // Near-zero values are shown as 0.
            if (Calc.IsNearZero(value))
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            // Place counts are tried from 1 upward, and the first rounded value that is not near
            // zero is returned. A value therefore gets more places only when fewer would round it
            // to near zero.
            for (int i = 1; ; i++)
            {
                var value2 = Calc.Round(value, i);
                if (!(Calc.IsNearZero(value2)))
                {
                    return value2;
                }
            }
        }
    }
}
