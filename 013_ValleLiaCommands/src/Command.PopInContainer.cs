/*
 * Helper methods of the command base class in three groups. The first rebuilds a changed part. It
 * re-links access doors to the new entity, builds the edited property, chained-item and parameter
 * sets from the new part's data with blanks filled from the entity being replaced, and decides the
 * emergency-lighting flags from light-distribution data plus per-part overrides. The second merges
 * a container's edge nodes into other containers: first through the selected entity's own
 * container, then repeatedly through any container whose route entities touch the remaining edge
 * nodes. The third picks a single replacement facility entity and records which viewports share
 * the current viewport's name.
 */
namespace ValleLia.Commands
{
    #region using 句

    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Entities.Drawing;
    using ValleLia.Entities.Facility;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Entities.General;
    using ValleLia.Forms;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Text;
    using ValleLia.Web;
    using Web = ValleLia.Web;
    using Point = ValleLia.Math.Point;
    using Line = ValleLia.Math.Line;

    #endregion
    /// <summary>
    /// コマンドの基本クラスです。
    /// </summary>
    public abstract partial class Command
    {

        #region プライベートメソッド

        #region ChangePartsに必要なメソッド
        /// <summary>
        /// Re-registers each saved linkage on its access door entity against fent, passing the
        /// linkage name and both parameters. A null or empty list returns before fent is read, so
        /// fent may be null only in that case.
        /// </summary>
        void ChangeParts_SetAccessDoorLink(List<AccessDoorLinkData> dataList, FacilityEntity fent)
        {
            if (dataList == null || dataList.Count == 0 ||
               fent.IsExternal)
            {
                return;
            }
            {
                // External entities are rejected first, so CanAccessDoorLink is asked only of
                // non-external entities.
                if (!fent.CanAccessDoorLink())
                {
                    return;
                }
                foreach (AccessDoorLinkData data in dataList)
                {
                    LinkageItem linkage = data.LinkageItem;
                    data.AccessDoorEnt.AddLinkageItem(linkage.Name,
                                                   fent,
                                                   linkage.Parameter1,
                                                   linkage.Parameter2);
                }
            }
        }
        /// <summary>
        /// Returns null when the generated part has no property set. Otherwise the result starts
        /// with the part's stem code as a system-only entry. It then takes each property with its
        /// unit, type, stem info code and stem-link flag after filtering and adjusting, and ends
        /// with the backed-up parts information unless parts information is being reset.
        /// </summary>
        PartsDatas ChangeParts_GetEditProperties(bool isDesignSymbolMode, FacilityEntity fEntity,
                                                 GeneratePartsArg generatePartsArg, ChangePartsBackupInfo backupInfos, Tools.StringCollection argEditCheckDataKeys, bool isResetPartsInformation)
        {
            var item = generatePartsArg.PartsItem;
            var retProperties = generatePartsArg.PartsProperties;
            if (retProperties == null)
            {
                return null;
            }
            var stemCode = item.GetPartsStemCode();
            var retData = new PartsDatas();
            // The stem code is written here and the loop skips any "PartsStemCode" key, so the
            // property set cannot replace it.
            retData.SetData("PartsStemCode", stemCode, "", PartsDataTypes.SystemOnly);
            string value = null;
            bool isStemLinkProperties = false;
            foreach (var key in retProperties.Keys)
            {
                value = retProperties.GetValue(key);
                var unit = retProperties.GetUnit(key);
                var stemInfoCode = retProperties.GetStemInfoCode(key);
                isStemLinkProperties = retProperties.GetIsStemLinkProperties(key);
                var type = retProperties.GetType(key);
                // When not resetting, a PartsInformation key survives only if
                // IsPartsInformationKey rejects it and it is 名称 or 型番. All other parts information
                // comes from the backup after the loop.
                if (!isResetPartsInformation)
                {
                    if (type == PartsDataTypes.PartsInformation)
                    {
                        if (IsPartsInformationKey(key))
                        {
                            continue;
                        }

                        if (key != "名称" && key != "型番")
                        {
                            continue;
                        }
                    }
                }

                if (key == "PartsStemCode")
                {
                    continue;
                }

                // The utilization factor is merged rather than replaced. The entity's current
                // value, or an empty factor when that parses to null, is overwritten by the edited
                // value when it parses, and the merged text is stored. An unparsable edit
                // therefore leaves the entity's factor unchanged.
                if (key == "Lp_UtilFactor")
                {
                    var utilFactorBase = UtilizationFactor.Parse(fEntity.GetPropertyValue("Lp_UtilFactor"));
                    var utilFactorEdit = UtilizationFactor.Parse(value);
                    if (utilFactorBase == null)
                    {
                        utilFactorBase = new UtilizationFactor();
                    }

                    if (utilFactorEdit != null)
                    {
                        utilFactorBase.Overwrite(utilFactorEdit);
                    }

                    value = utilFactorBase.ToString();
                }
                // A checked key with a null or empty value takes the replaced entity's current
                // parameter. Clearing a field keeps the old setting; it does not blank it. value
                // is reset first so the ref argument never starts as null.
                if (argEditCheckDataKeys.Contains(key) && String.IsNullOrEmpty(value))
                {
                    value = "";
                    fEntity.GetParameter(key, ref value);
                }
                else if (argEditCheckDataKeys.Contains("StemLink" + key))
                {
                    //変更前の部品のエンティティクラスを取得し、その設定を適用
                    bool basePropertiesStemLink = fEntity.GetPropertyIsStemLinkProperties(key);
                    // A "StemLink"-prefixed check key makes the stem-link flag follow the entity
                    // being replaced instead of the new part's property.
                    if (isStemLinkProperties != basePropertiesStemLink)
                    {

                        isStemLinkProperties = basePropertiesStemLink;
                    }
                }

                retData.SetData(key, value, unit, type, stemInfoCode, isStemLinkProperties);
            }
            // The backup entries are written after the loop, so for keys present in both, the
            // backup's value, unit, type and flags are the ones set last.
            if (!isResetPartsInformation)
            {
                foreach (string key in backupInfos.PartsInformationProperties.Keys)
                {
                    retData.SetData(key, backupInfos.PartsInformationProperties.GetValue(key),
                        backupInfos.PartsInformationProperties.GetUnit(key),
                        backupInfos.PartsInformationProperties.GetType(key),
                        backupInfos.PartsInformationProperties.GetStemInfoCode(key),
                        backupInfos.PartsInformationProperties.GetIsStemLinkProperties(key));
                }
            }
            return retData;
        }

        /// <summary>
        /// Returns null for null chained items. Otherwise it copies every chained-item string into
        /// a new provider. Checked keys whose value is null or empty are filled from the entity's
        /// current parameter, the same rule the property builder uses.
        /// </summary>
        SettingsProvider ChangeParts_GetEditChainedItems(FacilityEntity fEntity,
                                                        SettingsProvider chainedItems, Tools.StringCollection argEditCheckDataKeys)
        {
            if (chainedItems == null)
            {
                return null;
            }
            var retData = new SettingsProvider();
            string value = null;
            foreach (var key in chainedItems.Keys)
            {
                value = chainedItems.GetString(key, null);
                if (argEditCheckDataKeys.Contains(key) && String.IsNullOrEmpty(value))
                {
                    value = "";
                    fEntity.GetParameter(key, ref value);
                }

                retData.set_String(key, value);
            }
            return retData;
        }
        /// <summary>
        /// Returns null for null chained items. Otherwise it starts from the entity's spot-parts
        /// parameters, drops header leg positions, overlays the chained items, and finally removes
        /// any curve-radius key the chained items did not supply.
        /// </summary>
        SettingsProvider ChangeParts_GetEditParameters(FacilityEntity fEntity,
                                                        SettingsProvider chainedItems,  Tools.StringCollection argEditCheckDataKeys)
        {
            if (chainedItems == null)
            {
                return null;
            }
            var retData = fEntity.GetSpotPartsParameters();
            var ftype = fEntity.EntityType;
            // Header types remove 脚の位置0, 脚の位置1, … in order until the first missing index. For
            // example, with 0, 1 and 3 present, 0 and 1 are removed and 3 stays. Nothing is
            // removed when 脚の位置0 is absent.
            if (ftype.StartsWith("Facility.Header.")|| ftype == "Facility.Header")
            {
                int num = 0;
                var baseKey = "脚の位置" + num;
                if (retData.ContainsKey(baseKey))
                {
                    do
                    {
                        retData.Remove(baseKey);
                        num++;
                        baseKey = "脚の位置" + num;
                    }
                    while (retData.ContainsKey(baseKey));
                }
            }
            // Each radius name is set to null once chainedItems contains it. Names still non-null
            // after the loop are removed from the result, so a radius remains only if chainedItems
            // has that key.
            var currentRadius = "CurveRadiusOfInside";
            var beforeRadius = "CurveRadiusOfInside1";
            var afterRadius = "CurveRadiusOfInside2";
            string value = null;
            foreach (var key in chainedItems.Keys)
            {
                if (key == currentRadius)
                {
                    currentRadius = null;
                }

                if (key == beforeRadius)
                {
                    beforeRadius = null;
                }

                if (key == afterRadius)
                {
                    afterRadius = null;
                }

                value = chainedItems.GetString(key, null);

                // Checked parameters use the "Pram." prefix. A blank value for such a key is
                // skipped, so the entity's existing value stays. A radius key skipped here was
                // already cleared above, so it also stays.
                if (argEditCheckDataKeys.Contains("Pram." + key) && String.IsNullOrEmpty(value))
                {
                    continue;
                }

                retData.set_String(key, value);
            }
            if (currentRadius != null)
            {
                retData.Remove(currentRadius);
            }
            if (beforeRadius != null)
            {
                retData.Remove(beforeRadius);
            }
            if (afterRadius != null)
            {
                retData.Remove(afterRadius);
            }
            return retData;
        }
        /// <summary>
        /// Returns at once if the flag is already off. Otherwise the manual flag survives only when
        /// PartsID and DesignSymbolPartsID match the backup, both property sets yield
        /// emergency-lighting data, the illuminances are equal, and both sides have the same number
        /// of shape types with every new type found in the backup's list. Any failed check clears
        /// the flag.
        /// </summary>
        void ChangeParts_ChangeEmergencyLightingManualed(ChangePartsBackupInfo backupInfo,PartsDatas properties, FacilityEntity fEntity)
        {
            if (!fEntity.EmergencyLightingManualed)
            {
                return;
            }
            var partsID = backupInfo.PartsID;
            var designSymbolPartsID = backupInfo.DesignSymbolPartsID;
            if (partsID.IsEqual(fEntity.PartsID) && designSymbolPartsID == fEntity.DesignSymbolPartsID)
            {
                var srcEELItem = new EmergencyLightingItemList();
                // Both sides are read with noOptimized true, so they are compared without the
                // Optimized step.
                bool srcEEL = GetEmergencyLightingData(properties, srcEELItem, true);
                if (!srcEEL)
                {
                    fEntity.EmergencyLightingManualed = false;
                    return;
                }
                var dstEELItem = new EmergencyLightingItemList();
                bool dstEEL = GetEmergencyLightingData(backupInfo.LpLightingProperties, dstEELItem, true);
                if (!dstEEL)
                {
                    fEntity.EmergencyLightingManualed = false;
                    return;
                }
                float lx = srcEELItem.Illuminance;
                if (lx != dstEELItem.Illuminance)
                {
                    fEntity.EmergencyLightingManualed = false;
                    return;
                }

                var dstEELShapeTypes = dstEELItem.GetElectricLightShapeTypes();
                var srcEELShapeTypes = srcEELItem.GetElectricLightShapeTypes();

                if (dstEELShapeTypes.Count != srcEELShapeTypes.Count)
                {
                    fEntity.EmergencyLightingManualed = false;
                    return;
                }

                // A missing type clears the flag but the loop keeps running. Later iterations can
                // only clear it again, so the result is the same.
                foreach (string type in srcEELShapeTypes)
                {
                    if (!dstEELShapeTypes.Contains(type))
                    {
                        fEntity.EmergencyLightingManualed = false;
                    }
                }
            }
                else
                {
                    // A different part or design-symbol part always drops the manual flag.
                    fEntity.EmergencyLightingManualed = false;
                }

        }

        /// <summary>
        /// Decides the emergency-lighting status from the backup's flag when a backup exists.
        /// Without a backup, it uses whether the properties yield emergency-lighting data
        /// (optimized). A new placement with no old entity that is already flagged keeps the flag
        /// only if that status is true. In other cases a true status sets the flag and its
        /// settings. A false status with an old entity leaves the entity untouched.
        /// </summary>
        protected void ChangeParts_ChangeEmergencyLightingAttributes(ChangePartsBackupInfo backupInfo, FacilityEntity fEntity,
            PartsDatas properties, FacilityEntity oldfEntity)
        {
            var eelItem = new EmergencyLightingItemList();
            bool IsEmergencyLighting = false;
            if (backupInfo != null)
            {
                //光害エンティティから復帰
                if(backupInfo.LpIsEmergencyLighting)
                {
                    IsEmergencyLighting = true;
                }
            }else
            {
                //部品照合機能から復帰
                if (GetEmergencyLightingData(properties,eelItem, false))
                {
                    IsEmergencyLighting = true;
                }
                
            }
            //部品変更後の部品
            if (oldfEntity == null && fEntity.IsEmergencyLighting)
            {
                //置き換え元部品なし(新規設置)の非常照明部品
                if (!IsEmergencyLighting)
                {
                    //非常照明部品属性オフ
                    fEntity.IsEmergencyLighting = false;
                }
            }
            else if (IsEmergencyLighting)
            {
                //非常照明部品
                fEntity.IsEmergencyLighting = true;
                // Settings are copied only from an old entity that was itself emergency lighting.
                // Otherwise range color 0, width 1, normal paint and zero brightest, middle and
                // darkest patterns are applied.
                if (oldfEntity != null && oldfEntity.IsEmergencyLighting)
                {
                    //変更前の部品属性あり
                    fEntity.CopyEmergencyLightingSetting(oldfEntity);
                }
                else
                {
                    //変更前の部品は非常照明部品ではない
                    fEntity.EmergencyLightingRangeColor = 0;
                    fEntity.EmergencyLightingRangeWidth = 1;
                    fEntity.EmergencyLightingRangePaint = PaintFlags.Normal;
                    fEntity.EmergencyLightingBrightestPattern = 0;
                    fEntity.EmergencyLightingMiddlePattern = 0;
                    fEntity.EmergencyLightingDarkestPattern = 0;
                }
            }
        }

        /// <summary>
        /// 部品情報から非常照明軌跡データを取得します。
        /// </summary>
        /// <param name="properties">部品情報</param>
        /// <param name="itemList">非常照明設定軌跡リスト</param>
        /// <param name="noOptimized">軌跡に対して、最適化処理を行わないかどうか</param>
        protected bool GetEmergencyLightingData(PartsDatas properties, EmergencyLightingItemList itemList, bool noOptimized)
        {
            // Returns false when the properties, the database's light-distribution data, the
            // Lp_Key value or the matching data file is missing. On success the caller's list
            // receives the file's items with per-part overrides applied.
            if (properties == null)
            {
                return false;
            }
            var datas = this.database.LpLightDistributionDatas;
            if (datas == null)
            {
                return false;
            }
            var key = properties.GetValue("Lp_Key");
            if (String.IsNullOrEmpty(key) == true)
            {
                return false;
            }
            // Both the program standard and the common luminous planner directories are passed for
            // the lookup by key.
            var data = this.database.LpLightDistributionDatas.GetLightDistributionDataFromFile(
                              Application.Directories.Parts.ProgramLuminousPlannerStandard,
                              Application.Directories.Parts.CommonLuminousPlanner,
                              key);
            if (data == null)
            {
                return false;
            }
            var bItemList = new EmergencyLightingItemList();
            var rtn = data.GetEmergencyLightingData(bItemList);
            var diffItemList = new EmergencyLightingItemList();
            var dRtn = this.ChangeParts_GetEmergencyLightingDiffData(properties, diffItemList);
            // Fails on a negative override count (-1). It also fails when the file gave no
            // emergency-lighting data and the properties gave neither illuminance nor count (-2).
            // For example, if the file gave none but the properties hold illuminance 5, the diff
            // returns 0 and the method continues.
            if (dRtn == -1)
            {
                return false;
            }
            else if (rtn == false && dRtn == -2)
            {
                return false;
            }
            // Override items are applied over the file's list. A non-zero override illuminance
            // then replaces the list's illuminance.
            foreach (var item in diffItemList)
            {
                bItemList.Overwrite(item);
            }
            // The merge is built in a separate list and copied into itemList at the end, so the
            // caller's list receives only the finished result.
            itemList.Copy(bItemList);
            if (diffItemList.Illuminance != 0)
            {
                itemList.Illuminance = diffItemList.Illuminance;
            }
            if (noOptimized == false)
            {
                itemList.Optimized();
            }
            return true;
        }

        /// <summary>
        /// Reads per-part overrides into itemList after clearing it. Returns -2 when neither a
        /// valid illuminance nor a count is present, 0 when only a positive illuminance is present,
        /// the parsed count when it is zero or more, and -1 for a negative count. A count takes
        /// precedence over illuminance in the return value.
        /// </summary>
        int ChangeParts_GetEmergencyLightingDiffData(PartsDatas properties,
                                                     EmergencyLightingItemList itemList)
        {
            //disable -2
            //empty    0 > 0
            //error   -1 < 0

            itemList.Clear();

            var rtn = -2;

            {
                var value = properties.GetValue("Lp_EmergencyLighting.Illuminance", "");
                float f;
                // Only a positive numeric illuminance is taken. Zero, a negative value or text
                // leaves the return at -2 and the list's illuminance as cleared.
                if (String.IsNullOrEmpty(value) == false &&
                    float.TryParse(value, out f) == true &&
                    f > 0)
                {
                    itemList.Illuminance = f;
                    rtn = 0;
                }
            }

            {
                var value = properties.GetValue("Lp_EmergencyLighting.Count");
                int cnt;
                if (String.IsNullOrEmpty(value) == false &&
                    Int32.TryParse(value, out cnt) == true)
                {
                    if (cnt < 0)
                    {
                        return -1;
                    }
                    // Items are read from Lp_EmergencyLighting0 to Lp_EmergencyLighting{cnt-1},
                    // and entries that parse to null are skipped. For example, a count of 3 with
                    // item 1 unreadable adds 2 items but still returns 3.
                    for (int i = 0; i < cnt; i++)
                    {
                        var key = "Lp_EmergencyLighting" + i;
                        var item = EmergencyLightingItem.Parse(properties.GetValue(key, ""));
                        if (item == null)
                        {
                            continue;
                        }
                        itemList.Add(item);
                    }
                    return cnt;
                }
            }
            return rtn;
        }
        #endregion

        #region PopInContainerに必要なメソッド
        /// <summary>
        /// 配管付属物に位置するコンテナを検索します。
        /// </summary>
        /// <param name="edgeNodes">選択された付属物に設定されている端末節</param>
        protected bool PopInContainer(DbEntities popInEntities,DbEntities containerEntities,ref Container container, ref List<ContainerNode> edgeNodes, Drawing.Viewport viewport, SelectedPoint item, Point basePoint, bool isHeightEnable, bool isSizeChenge, ref bool popIn)
        {
            // Tries to merge the moving container into neighbouring containers and reports the
            // outcome through popIn and the ref container and edgeNodes. When sizes change,
            // `entities` collects the route facility entities of containerEntities that are not
            // exactly SingleLine. This set is handed to every PopInContainer call.
            DbEntities entities;
            //寸法変更(今回変更分は外す)
            entities = new DbEntities();
            if (isSizeChenge)
            {
                foreach (var entity in containerEntities.Values)
                {
                    var fEnt = entity as FacilityEntity;
                    if (fEnt != null)
                    {
                        if (fEnt.IsRoute() && typeof(SingleLine) != fEnt.GetType())
                        {
                            entities.Add(entity);
                        }
                    }
                }
            }

            //引出線を考慮したオフセット量
            Point mvector = new Point();

            bool decidedSide = false;

            //選択エンティティがコンテナの場合、端末節を次のコンテナソース側に押し出す
            var fent = item.Entity as FacilityEntity;

            // When the selected item carries no facility entity, FindEntity(item, 1) supplies one.
            // If neither yields one, the first stage is skipped.
            if (fent == null)
            {
                fent = FindEntity(item, 1) as FacilityEntity;
            }

            if (fent != null)
            {
                // The first stage runs only for an entity outside popInEntities whose own
                // container and container node can be found.
                if (popInEntities.Contains(fent.ID) == false)
                {
                    var containerID = fent.ContainerID;
                    var iContainer = this.database.FindEntity(containerID) as Container;
                    if (iContainer != null)
                    {
                        var iNode = fent.GetContainerNode(ref iContainer);
                        if (iNode != null)
                        {
                            // For a notched edge node, the container is first asked for pop-in
                            // edge nodes seeded with the entity of its first route node and an
                            // argument of 1.
                            if (iNode.Movement.IsNotch() && iNode.IsEdgeNode() == true)
                            {
                                //繋げ表示対応
                                DbEntities addEntites = new DbEntities();
                                var baseID = iNode.GetRouteNode(0).ID;
                                addEntites.Add(this.database.FindEntity(baseID));
                                iContainer.GetPopInContainerEgdeNodes(addEntites, 1);
                            }

                            // Only the first edge node serves as the reference for material
                            // category and direction.
                            ContainerNode edge = null;
                            if (edgeNodes != null && edgeNodes.Count > 0)
                            {
                                edge = edgeNodes[0];
                            }

                            if (edge != null)
                            {
                                var id = edge.PartsSubSetID;
                                var subSet = this.database.FindEntity(id) as PartsSubSet;
                                if (subSet != null)
                                {
                                    var checkID = iNode.PartsSubSetID;
                                    var checkSubSet = this.database.FindEntity(checkID) as PartsSubSet;
                                    // Merging through the selected entity's container is attempted
                                    // only when both part subsets share a material category.
                                    if (subSet.IsEqualsMaterialCategory(checkSubSet) == true)
                                    {
                                        var nodeArr = new List<ContainerNode>();
                                        // A route node is the sole candidate. Otherwise the
                                        // candidates are the container's route nodes picked by the
                                        // side vector of the edge's first node.
                                        if (iNode.IsRoute())
                                        {
                                            nodeArr.Add(iNode);
                                        }
                                        else
                                        {
                                            //引き出し線は用いないことを前提とする
                                            var posPoint = edge.GetVectorOfNodeSide(edge.get_Node(0));
                                            nodeArr = Container.GetRouteNodes(null, iNode, posPoint);
                                        }

                                        // Finds the edge node lying at the base point. It may be
                                        // null, which the height-enabled branch uses to skip the
                                        // position check.
                                        var cNodeArr = GetBasePointEdgeNode(edgeNodes, basePoint, viewport);
                                        ContainerNode pNode;
                                        for (int i = 0; i < nodeArr.Count; i++)
                                        {
                                            pNode = nodeArr[i];

                                            // With height disabled, each candidate first gets an
                                            // offset from BeforPopInContainer and the container is
                                            // moved by it. With height enabled, the check runs
                                            // without containerEntities and nothing is moved here.
                                            if (isHeightEnable == false)
                                            {
                                                if (container.BeforPopInContainer(pNode, cNodeArr,basePoint, viewport, containerEntities, ref mvector) == false) continue;
                                                container.MovePopInContainer(containerEntities, mvector); //マウスの動きにより、最後尾の配管ロケーション毎、これが動くため
                                            }
                                            else if (cNodeArr != null && container.BeforPopInContainer(pNode, cNodeArr, basePoint, viewport, null, ref mvector) == false) continue;
                                            // Edge nodes are re-read after positioning so the
                                            // target container sees current positions.
                                            edgeNodes = container.GetPopInContainerEgdeNodes(containerEntities);
                                            if (edgeNodes != null && edgeNodes.Count > 0)
                                            {
                                                // The first candidate that the selected entity's
                                                // container accepts ends the search. Its edge nodes
                                                // and the container itself replace the caller's.
                                                if (iContainer.PopInContainer(pNode.ID, container, edgeNodes, viewport, this.database.Parameters, entities) == true)
                                                {
                                                    edgeNodes = iContainer.GetPopInContainerEgdeNodes(containerEntities);
                                                    container = iContainer;
                                                    popIn = true;
                                                    decidedSide = true;
                                                    break;
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Second stage: each round searches for a container whose route entities touch the
            // current edge nodes and tries its route IDs in order. A success replaces container
            // and edgeNodes and starts another round, so chains of adjoining containers are
            // followed until no container accepts or no edge nodes remain.
            bool exec = true;

            if (edgeNodes != null)
            {
                while (edgeNodes.Count > 0 && exec == true)
                {
                    exec = false;
                    List<uint> routeIDs = null;
                    var oContainer = GetPopInContainerOnRouteEntity(edgeNodes, popInEntities, ref routeIDs);
                    if (oContainer != null && routeIDs != null)
                    {
                        foreach (var routeID in routeIDs)
                        {
                            // Unlike the first stage, the viewport is passed as null here.
                            if (oContainer.PopInContainer(routeID, container, edgeNodes, null, this.database.Parameters, entities))
                            {
                                edgeNodes = oContainer.GetPopInContainerEgdeNodes(containerEntities);
                                container = oContainer;
                                popIn = true;
                                decidedSide = true;
                                exec = true;
                                break;
                            }
                        }
                    }
                    if (edgeNodes == null) break;
                }
            }
            // When no merge happened in either stage, the offset applied during the candidate
            // search is reversed by moving the container by its negation.
            if (decidedSide == false)
            {
                mvector = -mvector;
                container.MovePopInContainer(containerEntities, mvector);
            }

            // The method returns true on every path; the caller reads the result from popIn and
            // the ref arguments.
            return true;
        }

        /// <summary>
        /// 端末節配列の中からbasePoinを持つ端末節を返す。
        /// </summary>
        /// <returns>端末節配列の中からbasePoinを持つ端末節</returns>
        protected ContainerNode GetBasePointEdgeNode(List<ContainerNode> edgeNodes, Point basePoint, Drawing.Viewport viewport)
        {
            // Each edge node offers candidate points: its movement origin, projections of its
            // entity's chained items that lie on the movement line, and the entity's base point.
            // The first edge node with any candidate near basePoint is returned, and null means
            // none matched.
            for (int i = 0; i < edgeNodes.Count; i++)
            {
                var edgeNode = edgeNodes[i];
                var paArr = new PointArray();
                paArr.Add(edgeNode.Movement.OrignPoint);
                var vec = edgeNode.Movement.Vector;
                // The origin plus the movement vector gives the second point of the line used for
                // projecting chained items.
                var towPoint = edgeNode.Movement.OrignPoint + vec;

                var line = new Line(edgeNode.Movement.OrignPoint, towPoint);
                var edgeNodeEnt = this.database.FindEntity(edgeNode.ID) as FacilityEntity;
                if (edgeNodeEnt != null && edgeNodeEnt.ChainedItems != null)
                {
                    foreach (var chItem in edgeNodeEnt.ChainedItems.Dictionary.Values)
                    {
                        // A chained item counts only if its projection is near the item itself,
                        // meaning the point already lies on the movement line.
                        var p = line.Project(chItem.Point);
                        if (p.IsNear(chItem.Point))
                        {
                            paArr.Add(p);
                        }
                    }
                    var orignPoint = edgeNodeEnt.BasePoint;
                    paArr.Add(orignPoint);
                }


                foreach (Point p in paArr)
                {
                    if (viewport != null)
                    {
                        var zAxis = Point.ZVector;
                        var normal = viewport.Normal;
                        // A viewport normal parallel to Z compares only X and Y, so differences in
                        // height are ignored. Other views, and no viewport, compare all three
                        // coordinates.
                        if (normal.IsParallel(zAxis) == true)
                        {
                            if (basePoint.IsNearXY(p))
                            {
                                return edgeNode;
                            }
                        }
                        else
                        {
                            if (basePoint.IsNear(p))
                            {
                                return edgeNode;
                            }
                        }
                    }
                    else
                    {
                        if (basePoint.IsNear(p))
                        {
                            return edgeNode;
                        }
                    }
                }
            }
            return null;
        }
        protected Container GetPopInContainerOnRouteEntity(List<ContainerNode> edgeNodes, DbEntities addEntites, ref List<uint> routeIDs)
        {
            // Scans database entities in enumeration order and returns the first container with
            // nodes whose route entities give a non-empty ID list for the edge nodes, setting
            // routeIDs to that list. If none qualifies, routeIDs is null and the result is null.
            var entitys = this.database.Entities;
            foreach (var entity in entitys)
            {
                var container = entity as Container;
                if (container != null && container.Nodes != null)
                {
                    var ids = container.GetPopInContainerOnRouteEntity(edgeNodes, addEntites);
                    if (ids != null && ids.Count > 0)
                    {
                        routeIDs = ids;
                        return container;
                    }
                }
            }
            routeIDs = null;
            return null;
        }

        #endregion

        #region 図記号化と図記号一式に必要なメソッド

        /// <summary>
        /// エンティティのコレクションから置き換えエンティティをひとつ選定して返します。
        /// </summary>
        /// <param name="entities">エンティティのコレクション</param>
        /// <param name="isCopy">コピー処理かどうか</param>
        protected FacilityEntity GetPopInFacilityEntity(DbEntities entities,
                                                                  bool isCopy)
        {
            // Counts every entity except system entities. Facility entities whose exact runtime
            // type is not Symbol are also remembered, the last one winning. A result comes back
            // only when the count is exactly one, that entity is the remembered facility entity,
            // and it sits in no container (ContainerID 0) unless isCopy is true.
            if (entities == null)
            {
                return null;
            }
            int cnt = 0;
            FacilityEntity retFent = null;
            foreach (var entity in entities.Values)
            {
                var fent = entity as FacilityEntity;
                // The type test is exact, so only objects whose runtime type is Symbol itself fall
                // to the else branch; subclasses are treated as facility entities.
                if (fent != null && fent.GetType() != typeof(Symbol))
                {
                    retFent = fent;
                    cnt++;
                }
                else
                {
                    if (!(entity is SystemEntity))
                    {
                        //SystemEntity以外のエンティティもカウントに含める
                        cnt++;
                    }
                }
            }
            // Example: one facility entity plus system entities gives a count of 1 and returns it.
            // Two facility entities give 2 and return null. One non-system non-facility entity
            // gives 1 but leaves retFent null, so null is returned.
            if (cnt == 1)
            {
                if (retFent != null)
                {
                    if (retFent.ContainerID == 0 || isCopy == true)
                    {
                        return retFent;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// エンティティのコレクションから置き換えエンティティをひとつ選定して返します。
        /// </summary>
        /// <param name="entities">エンティティのコレクション</param>
        protected FacilityEntity GetPopInFacilityEntity(DbEntities entities)
        {
            // Uses isCopy false, so an entity that belongs to a container is rejected.
            return this.GetPopInFacilityEntity(entities, false);
        }
 
        /// <summary>
        /// 置き換え情報に現時点(反映先)の図面ビューIDを設定する
        /// </summary>
        /// <param name="copyViewportID">コピー元の図面ビューID</param>
        /// <param name="viewport">反映先として現在表示している図面ビュー</param>
        /// <param name="samePlan">一系統図と一系統図の場合</param>
        protected void SetViewportIDsSameNameForCurrentViewport(ReplacedInformation replacedInfo, uint copyViewportID, Drawing.Viewport viewport, bool samePlan)
        {
            // The copy-source viewport ID is always recorded. Same-name IDs are collected only for
            // a current viewport with a non-zero ID.
            replacedInfo.CopyViewportID = copyViewportID;


            //図面ビュー同士の場合
            if (viewport != null && viewport.ID != 0)
            {
                #region[置き換え先に同名のビューポートを探して置き換え情報に設定]
                uint replaceViewportID;
                // In the same-plan case, nothing is added when the source ID maps to a replacement
                // viewport, the source ID equals the current viewport's ID, and the mapped
                // viewport has the same name.
                if (replacedInfo.Dictionary.TryGetValue(copyViewportID, out replaceViewportID))
                {
                    var replaceViewport = this.database.Viewports[replaceViewportID];
                    //一系統図と一系統図の場合に図面ビューID同士も図面名も同じであればSameNameIDsに入れない
                    if (samePlan && copyViewportID == viewport.ID && viewport.Name == replaceViewport.Name) return;
                }
                #endregion

                #region[置き換え先のビューポートIDをSameNameIDsに入れる]

                uint id = viewport.ID;  //コンバイラの気まぐれ対策
                // The current viewport's own ID is added first. Every viewport entity sharing its
                // name is then added, and the Contains checks keep each ID in the list once.
                if (!replacedInfo.ViewportSameNameIDs.Contains(id))
                {
                    id = viewport.ID;       //コンバイラの気まぐれ対策
                    replacedInfo.ViewportSameNameIDs.Add(id);
                }
                // Candidates come from all database entities of the viewport entity type; the cast
                // skips anything else.
                var viewports = this.database.FindEntities(typeof(Entities.Drawing.Viewport));
                foreach (var entity in viewports)
                {
                    var activeViewport = entity as Entities.Drawing.Viewport;
                    if (activeViewport != null)
                    {
                        var name = viewport.Name; //コンバイラの気まぐれ対策
                        if (activeViewport.Name == name && !replacedInfo.ViewportSameNameIDs.Contains(activeViewport.ID))
                        {
                            replacedInfo.ViewportSameNameIDs.Add(activeViewport.ID);
                        }
                    }
                }
                #endregion
            }
        }
        #endregion


        #endregion
    }
}
