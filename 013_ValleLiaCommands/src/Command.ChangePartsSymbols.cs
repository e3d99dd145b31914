/*
 * Swaps the parts definition behind a facility entity while carrying over values from the entity
 * and from the ChangePartsBackupInfo it is compared against. ChangeParts_SameEntityClass updates
 * an entity in place: type name, parameters, properties, parts codes, single/double setting, base
 * point and parametric values, then route reset, emergency lighting and insulation.
 * ChangeParts_CopyToNewEntity copies attributes from an old entity onto a new one, and
 * ChangeParts_ContainerReconnection puts the new entity into the old one's parent container or
 * detaches the old one. The other helpers redo design-symbol IDs and rotation angle, rescale
 * symbol subscripts and offsets, and turn an entity 90 degrees when IsLpLuminousSheetUpper2025
 * differs between old and new parts.
 */
#region

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using static ValleLia.Commands.Command.ChangePartsBackupInfo;
using Point = ValleLia.Math.Point;
#endregion

namespace ValleLia.Commands
{
    /// <summary>
    /// Command
    /// </summary>
    public abstract partial class Command
    {
        /// <summary>エンティティ更新</summary>
        /// <param name="isDesignSymbolMode">設計シンボルモード</param>
        /// <param name="fEntity">施設エンティティ</param>
        /// <param name="changePartsArg">部品情報</param>
        /// <param name="generatePartsArg">生成部品情報</param>
        /// <param name="backupInfo">部品差替情報</param>
        /// <param name="propertiesEdit">プロパティ</param>
        /// <param name="chainedItemsEdit">要素プロパティ</param>
        /// <param name="parametersEdit">パラメータ</param>
        /// <param name="newShapeType">図形タイプ</param>
        /// <param name="isChangeRevID">改正IDの判定有無</param>
        /// <param name="addExtendChainedItem">要素追加ならtrue、要素削除ならfalse</param>
        /// <param name="errorMessage">エラーメッセージ:エラー無しはnull、エラー有りはエラー文字列</param>
        /// <returns>成否</returns>
        private bool ChangeParts_SameEntityClass(
            bool isDesignSymbolMode,
            FacilityEntity fEntity,
            ChangePartsArg changePartsArg,
            GeneratePartsArg generatePartsArg,
            ChangePartsBackupInfo backupInfo,
            PartsDatas propertiesEdit,
            SettingsProvider chainedItemsEdit,
            SettingsProvider parametersEdit,
            string newShapeType,
            bool isChangeRevID,
            bool addExtendChainedItem,
            Dictionary<uint, List<uint>> mnlLinkList,
            ref ValueType errorMessage)
        {
            PartsFolder pf;

            // The parent folder of the new parts item decides the entity type name; when there is
            // no folder, the current type name is kept.
            pf = generatePartsArg.PartsItem.ParentFolder;
            if (pf != null && fEntity.EntityTypeName != pf.EntityTypeName)
            {
                fEntity.EntityTypeName = generatePartsArg.PartsItem.ParentFolder.EntityTypeName;
            }
            string customDefaultMatrix = null;
            ContainerNode.WorkFlag resetWorkFlag = 0;
            // The all-reset flag is set only when the new parts item lies in a different folder
            // from the backed-up parts ID; for the same folder resetWorkFlag stays 0.
            if (backupInfo.PartsID.FolderFullID == generatePartsArg.PartsItem.FolderFullID)
            {
            }
            else
            {
                resetWorkFlag |= ContainerNode.WorkFlag.e_Parts_ChangeParts_AllReset;
            }
            bool isJointConnectEnd = false;
            if (!string.IsNullOrEmpty(newShapeType)
                && newShapeType.StartsWith("B") // ｼﾞｮｲﾝﾄ種別がBの場合
                && fEntity is Joint)
            {
                // This is an assignment, not an OR, so for a joint whose new shape type starts
                // with "B" any all-reset flag set above is dropped and only the split reset
                // remains.
                resetWorkFlag = ContainerNode.WorkFlag.e_Parts_ChangeParts_SplitReset;
                ChainedItems chainedItems = backupInfo.ChainedItems;
                if (chainedItems != null
                    && chainedItems.ContainsKey((short)2))
                {
                    // isJointConnectEnd becomes true only when the backed-up chained items contain
                    // key 2 and that item's ConnectEnd is false; with no chained items or no key 2
                    // it stays false.
                    isJointConnectEnd = backupInfo.ChainedItems[2].ConnectEnd == false;
                }
            }
            // The edited parameters are applied before the property handling below, so the
            // property and parts-code steps see the updated parameters.
            fEntity.SetSpotPartsParameters(parametersEdit, true);

            // GetType() is compared for equality, so only these four exact types take this branch;
            // a subclass of any of them falls to the else branch.
            if (fEntity.GetType() == typeof(UserPart)
            || fEntity.GetType() == typeof(Machine)
            || fEntity.GetType() == typeof(AirVolume)
            || fEntity.GetType() == typeof(BoltHole)
            )
            {   // ユーザ部品、機器、風量測定箇所、ボルト穴のみ部品名と型番のプロパティを引き継ぐようにする
                // 元々プロパティを保有している施設エンティティ：
                // ・ユーザ部品
                // ・機器
                // ・風量測定点
                // ・ボルト穴

                String oldPartsName = "";
                // Both old values stay empty when propertiesEdit is null or the matching edit key
                // is missing, and the restore steps further down only run when the edit key is
                // present.
                String oldPartsNo = "";

                if (propertiesEdit != null)
                {
                    // The current name has to be read before SetPropertiesCache replaces the
                    // properties; the name is written back after the parts codes are set.
                    if (changePartsArg.EditCheckDataKeys.Contains("PartsName")) // 部品名編集あり
                    {
                        oldPartsName = fEntity.GetAggregateMachineName(true);
                    }
                    if (changePartsArg.EditCheckDataKeys.Contains("PartsNo")) // 型番編集あり
                    {
                        oldPartsNo = fEntity.GetAggregateModelNumber(true);
                    }
                    // プロパティどうし、属性名をキーとしている。プロパティ情報を引き継ぐ処理を実行
                    fEntity.SetPropertiesCache(propertiesEdit);
                }
                // The backed-up code is kept only when PartsCode was edited and the generated code
                // is empty. In every other case the generated code is used, even an empty one:
                // with no PartsCode edit key and an empty generated code, the entity ends up with
                // an empty code.
                if (changePartsArg.EditCheckDataKeys.Contains("PartsCode") && string.IsNullOrEmpty(generatePartsArg.PartsCode))
                {
                    fEntity.PartsCode = backupInfo.PartsCode;
                }
                else
                {
                    fEntity.PartsCode = generatePartsArg.PartsCode;
                }
                // Same rule as PartsCode, applied to the sub code.
                if (changePartsArg.EditCheckDataKeys.Contains("PartsSubCode") && string.IsNullOrEmpty(generatePartsArg.PartsSubCode))
                {
                    fEntity.PartsSubCode = backupInfo.PartsSubCode;
                }
                else
                {
                    fEntity.PartsSubCode = generatePartsArg.PartsSubCode;
                }
                if (changePartsArg.EditCheckDataKeys.Contains("PartsName")) // 部品名編集あり
                {
                    // Writes back the name read before SetPropertiesCache, so an edited name
                    // outlives the property copy.
                    fEntity.SetPropertyValue("名称", oldPartsName, true); // 名称を再設定
                }
                if (changePartsArg.EditCheckDataKeys.Contains("PartsNo")) // 型番編集あり
                {
                    fEntity.SetPropertyValue("型番", oldPartsNo, true); // 型番を再設定
                }

                // ●要素プロパティ差し替え
                if (chainedItemsEdit != null && chainedItemsEdit.Count > 0)
                {
                    // The chained item edits are applied as parameters one key at a time, only for
                    // the four entity types above.
                    foreach (string key in chainedItemsEdit.Keys)
                    {
                        fEntity.SetParameter(key, chainedItemsEdit[key]);
                    }
                }
            }
            else
            {
                // Types outside the four above only take a name in design symbol mode and electric
                // box properties; their parts codes and chained item edits are left as they are.
                if (propertiesEdit != null)
                {
                    if (isDesignSymbolMode)
                    {   // 設計シンボルモードの場合は名称を設定する
                        string partsName = propertiesEdit.GetValue("名称");
                        fEntity.SetPropertyValue("名称", partsName);
                    }
                    // The electric box copy runs when either the entity itself or the new parts
                    // folder reports an electric box.
                    if (fEntity.IsElBox() || (pf != null && pf.IsElBox))
                    {   // 電気情報ボックスのプロパティ引き継ぎ
                        ChangeParts_ChangeElectricAttributeForElBox(fEntity, generatePartsArg.PartsItem, propertiesEdit);
                    }
                }
            }

            // SingleType None leaves the single flag and the viewport IDs alone; Single or Double
            // sets the flag and then clears the viewport IDs.
            if (generatePartsArg.SingleType != SingleTypes.None)
            {   // 部品の変更で、呼ばれている場合のみ
                switch (generatePartsArg.SingleType) {
                    // 複線⇒単線指定の場合 .. 単線に書き換える
                    case SingleTypes.Single:
                        fEntity.Single = true;
                        break;
                    // 単線⇒複線指定の場合 .. 複線に書き換える
                    case SingleTypes.Double:
                        fEntity.Single = false;
                        break;
                }

                fEntity.ViewportIDClear();
            }

            // customDefaultMatrix here only receives the CellCrossPoint parameter text, which is
            // parsed as a point; when the parameter is missing, the base point is left unchanged.
            if (fEntity.IsPipe_PartsCell() && !backupInfo.IsDesignSymbol()) // 下地孔ならば
            { // 基点は、直角を保ちながら交点の垂線に合わせる
                if (fEntity.GetParameter("CellCrossPoint", ref customDefaultMatrix))
                {
                    Point crossPoint = Point.Parse(customDefaultMatrix);
                    Point normal = fEntity.Normal;
                    // Example: base point (0,0,10), projected point (0,0,0), MoveBasePoint
                    // (0,0,4): v = (0,0,10) − (0,0,4) = (0,0,6), so the new base point is
                    // (0,0,16).
                    Point pt1 = Plane.Project(fEntity.BasePoint, normal, crossPoint);
                    Point v = fEntity.BasePoint - pt1;
                    v -= backupInfo.MoveBasePoint;
                    Point pt2 = fEntity.BasePoint + v;
                    fEntity.BasePoint = pt2;
                }
            }

            // Backed-up parametric values are restored only when a parametric reset was not
            // requested, the target is parametric and the folder is the same as before.
            if (!changePartsArg.IsResetParametric && generatePartsArg.PartsItem.IsParametric)
            { // リセットしない指定且つ、変更先がパラメトリック部品の場合
                PartsID backupPartsID = backupInfo.PartsID;
                if (generatePartsArg.PartsItem.FolderFullID == backupPartsID.FolderFullID)
                {   // 変更前のフォルダと同じであれば、パラメトリック情報を設定
                    fEntity.SetSpotPartsParameters(backupInfo.ParametricValues, true);
                }
            }
            // A second route for the same restore: the old part is a structural bracket and the
            // sheet IDs match. When both conditions hold, the values are set twice.
            if (!changePartsArg.IsResetParametric && generatePartsArg.PartsItem.IsParametric && backupInfo.PartsID.IsStructuralBrackets())
            { // リセットしない指定且つ、変更先がパラメトリック部品、変更前の部品が構造用ブラケットの場合
                string backupSheetID = backupInfo.PartsID.SheetID;
                if (generatePartsArg.PartsItem.PartsID.SheetID == backupSheetID)
                { // 変更前の部品と同じであれば、パラメトリック情報を設定
                    fEntity.SetSpotPartsParameters(backupInfo.ParametricValues, true);
                }
            }

            bool isRevisionChanged = false;
            // isRevisionChanged is true only when revision checking was requested and the
            // backed-up revision ID differs from the new item's sheet revision ID.
            if (isChangeRevID)
            {   // 改正ID有り指定
                if (backupInfo.PartsRevisionID != generatePartsArg.PartsItem.SheetRevisionID)
                {
                    isRevisionChanged = true;
                }
            }

            // The last comparison reads as (old folder == new folder) == true. Chained sizes are
            // restored only for a machine whose size reset was not requested, whose revision is
            // unchanged and whose folder is the same.
            if (changePartsArg.IsResetChainedSize == false
                && fEntity.IsMachine() == true
                && isRevisionChanged == false
                && backupInfo.PartsID.FolderFullID == generatePartsArg.PartsItem.FolderFullID == true)
            {
                SettingsProvider sp_neces = new SettingsProvider();
                // Each string array gives the parameter key at index 0 and the value at index 2; a
                // key that comes back twice keeps its last value.
                foreach (string[] notReflectParam in GetChainedItemStrings(backupInfo.ChainedItems))
                {
                    sp_neces.set_String(notReflectParam[0], notReflectParam[2]);
                }
                if (sp_neces.Count > 0)
                {
                    foreach (string key in sp_neces.Keys)
                    {
                        fEntity.SetParameter(key, sp_neces[key]);
                    }
                }
            }

            // Route reset receives the work flag and joint end flag computed above; its result
            // decides whether the remaining steps run.
            bool rc = ChangeParts_SameEntityClass_ResetConnectingRoutes(
                    fEntity,
                    changePartsArg,
                    generatePartsArg,
                    backupInfo,
                    propertiesEdit,
                    chainedItemsEdit,
                    parametersEdit,
                    newShapeType,
                    isChangeRevID,
                    addExtendChainedItem,
                    resetWorkFlag,
                    isJointConnectEnd,
                    ref errorMessage);

            // UnfixedSize is cleared before rc is checked, so a failed route reset still leaves
            // the size marked as fixed.
            fEntity.UnfixedSize = false;

            // On failure, the emergency lighting and insulation steps below are skipped and
            // errorMessage keeps whatever the route reset wrote.
            if (rc == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            // 非常灯属性引き継ぎ
            ChangeParts_ChangeEmergencyLightingAttributes(
                changePartsArg.IsResetIllumination ? null : backupInfo,
                fEntity,
                generatePartsArg.PartsProperties,
                null);

            ChangeParts_ChangeEmergencyLightingManualed(
                backupInfo,
                generatePartsArg.PartsProperties,
                fEntity);

            // When the backup was a default-insulation entity and the updated entity no longer is,
            // SetDefInsulation(false) is called. When the backup was not and the updated entity
            // is, SetDefInsulation(true) is called. If both states match, nothing is called.
            if (backupInfo.IsDefInsulationEnt)
            {
                if (! fEntity.IsDefInsulationEnt())
                {
                    fEntity.SetDefInsulation(false);
                }
            }
            else
            {
                if (fEntity.IsDefInsulationEnt())
                {
                    fEntity.SetDefInsulation(true);
                }
            }

            GC.KeepAlive(this);
            return rc;
        }

        /// <summary>容器の再接続</summary>
        /// <param name="newFacilityEntity">生成済み施設エンティティ</param>
        /// <param name="fEntity">施設エンティティ</param>
        /// <param name="backupInfo">差替え情報</param>
        /// <param name="addExtendChainedItem">拡張要素の新規追加有無</param>
        private void ChangeParts_ContainerReconnection(FacilityEntity newFacilityEntity, FacilityEntity fEntity, ChangePartsBackupInfo backupInfo, bool addExtendChainedItem, ChangePartsArg changePartsArg)
        {
            // isDatSwitch is only assigned and used in the Construction case.
            bool isDatSwitch;

            // With no parent container nothing is replaced or removed; only the keep-alive call
            // runs.
            Container parentContainer = (Container)FindEntity(fEntity.ContainerID);
            if (parentContainer != null)
            {
                switch (backupInfo.ConnectedType)
                {
                    // Design connections: clearing the design symbol detaches the old entity.
                    // Otherwise, when no extended chained item is being added, the design symbol
                    // is replaced with the backed-up extended chained items, and a failed
                    // replacement detaches it. When a chained item is being added, the container
                    // is left as it is.
                    case ConnectedTypes.Design:
                        if (changePartsArg.IsClearDesignSymbol)
                        {
                            fEntity.RemoveContainer();
                        }
                        else if (addExtendChainedItem == false)
                        {
                            ChainedItems exChainedItems = backupInfo.ExChainedItems;
                            bool resultFlag = parentContainer.ReplacementDesignSymbol(fEntity.ID, exChainedItems, newFacilityEntity);
                            if (resultFlag == false)
                            {
                                fEntity.RemoveContainer();
                            }
                        }
                        break;

                    case ConnectedTypes.Construction:
                        // The replacement matrix stays identity unless chained items were backed
                        // up and the new entity's parts are in another folder; only a non-identity
                        // matrix rotates the new entity about its base point.
                        Matrix mtrRpl = Matrix.Identity;
                        if (backupInfo.ChainedItems != null && !backupInfo.PartsID.IsEqualFolder(newFacilityEntity.PartsID))
                        {
                            mtrRpl = backupInfo.ChainedItems.GetReplacementPartsMatrix(newFacilityEntity.ChainedItems);
                        }
                        Matrix mtr_default = Matrix.Identity;
                        if (!mtrRpl.Equals(mtr_default))
                        {
                            RotateArg ra = new RotateArg();
                            ra.BasePoint = newFacilityEntity.BasePoint;
                            ra.RotateMatrix = mtrRpl;
                            ra.Entities = null;
                            newFacilityEntity.Rotate(ra);
                        }

                        // Headers always switch data. Other types switch when the folder changes,
                        // and a UserPart in the same folder switches only when a revision ID reset
                        // was requested.
                        isDatSwitch = true;
                        if (!typeof(Header).IsInstanceOfType(newFacilityEntity))
                        {
                            isDatSwitch = !backupInfo.PartsID.IsEqualFolder(newFacilityEntity.PartsID);
                            if (!isDatSwitch && typeof(UserPart).IsInstanceOfType(newFacilityEntity))
                            {
                                isDatSwitch = changePartsArg.IsResetRevisionID;
                            }
                        }
                        Viewport viewport = this.database.CurrentViewport;
                        GC.KeepAlive(this);
                        bool isPasteMode = changePartsArg.IsPasteMode;
                        // A failed replacement in the container detaches the old entity instead.
                        if (!parentContainer.ReplacementPart(fEntity.ID, newFacilityEntity, viewport, isPasteMode, isDatSwitch))
                        {
                            fEntity.RemoveContainer();
                        }
                        break;

                    // Entities connected both ways are always detached, never replaced; other
                    // connection types leave the container untouched.
                    case ConnectedTypes.Both:
                        fEntity.RemoveContainer();
                        break;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>施設エンティティのコピー</summary>
        /// <param name="newFacilityEntity">生成済み施設エンティティ</param>
        /// <param name="fEntity">施設エンティティ</param>
        /// <param name="backupInfo">差替え情報</param>
        /// <param name="needChangeEntityType">エンティティタイプの変更有無</param>
        private void ChangeParts_CopyToNewEntity(FacilityEntity newFacilityEntity, FacilityEntity fEntity, ChangePartsBackupInfo backupInfo, bool needChangeEntityType, bool addExtendChainedItem, ChangePartsArg changePartsArg, GeneratePartsArg generatePartsArg)
        {
            // 非常灯属性引き継ぎ
            ChangeParts_ChangeEmergencyLightingAttributes(
                changePartsArg.IsResetIllumination ? null : backupInfo,
                newFacilityEntity,
                generatePartsArg.PartsProperties,
                fEntity);
            // The attributes step gets null instead of the backup when illumination reset was
            // requested, while the manual flag step always gets the backup.
            ChangeParts_ChangeEmergencyLightingManualed(
                backupInfo,
                generatePartsArg.PartsProperties,
                newFacilityEntity);

            // IsInstanceOfType is false for null, so these checks also keep the speaker calls from
            // running on a null entity.
            if (typeof(FacilityEntity).IsInstanceOfType(fEntity)
                && typeof(FacilityEntity).IsInstanceOfType(newFacilityEntity)
                && fEntity.IsSpeaker()
                && newFacilityEntity.IsSpeaker()
            )
            {   // スピーカー同士の場合はスピーカー設定を引き継ぐ
                newFacilityEntity.CopySpeakerSetting(fEntity);
            }

            // Custom properties and IFC information are copied only when the entity type changes.
            if (needChangeEntityType)
            {   // カスタムプロパティ情報設定（部品編集対応）
                CustomProperties backupCustomProperties = fEntity.GetCustomProperties();
                newFacilityEntity.SetCustomProperties(backupCustomProperties);

                // IFC情報設定（部品編集対応）
                IfcInformation backupIfcInformation = fEntity.GetIfcInformation();
                if (backupIfcInformation != null)
                {
                    // The IFC entity and type class come from the new entity's "Default" class for
                    // Ifc2x3, while the Revit family name, type name and unique ID are taken from
                    // the old entity's information.
                    IfcEntityClass iec = newFacilityEntity.GetIfcEntityClass("Default", IfcSchemaVersionInfo.Versions.Ifc2x3);
                    IfcInformation newIfcInformation = new IfcInformation();
                    newIfcInformation.RevitFamilyName = backupIfcInformation.RevitFamilyName;
                    newIfcInformation.RevitTypeName = backupIfcInformation.RevitTypeName;
                    newIfcInformation.RevitUniqueID = backupIfcInformation.RevitUniqueID;
                    newIfcInformation.SetIfcEntityClassAndTypeClass(iec.EntityClass, iec.TypeClass, IfcSchemaVersionInfo.Versions.Ifc2x3);
                    newFacilityEntity.SetIfcInformation(newIfcInformation);
                }
            }

            // ゾーン情報設定（部品編集対応）
            newFacilityEntity.SetZoneProperties(backupInfo.ZoneProperties);

            // 天井扇点検口対象室の引き継ぎ
            if (newFacilityEntity.IsEnableTargetRooms())
            {
                // Target rooms come from the backup only when the new entity accepts them;
                // otherwise the new entity's own value stays.
                newFacilityEntity.TargetRooms = backupInfo.TargetRooms;
            }
            // A board with a nonzero backed-up parent main line ID is registered first, and the ID
            // is written only if the registration succeeds. Every other entity, including a board
            // whose backed-up ID is 0, copies the circuit number info from the old entity instead.
            if (newFacilityEntity.IsElBoard() == true && backupInfo.ElParentMainLineID != 0)
            { // 引き継ぎが必要な場合
                if (AddBoardManagementInfo(newFacilityEntity.ID))
                {
                    newFacilityEntity.ElParentMainLineNumberID = backupInfo.ElParentMainLineID;
                }
            }
            else
            { // 引き継ぎ不要
                newFacilityEntity.CopyElCircuitNumberInfo(fEntity);
            }
            // Called with no argument, unlike the boolean form used in
            // ChangeParts_SameEntityClass.
            newFacilityEntity.SetDefInsulation();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Registers the board with the given entity ID in the drawing's board management info,
        /// as a board item under its board name linked to the entity, so that its parent main
        /// line can be set afterwards. True when the board is registered (also when it already
        /// was); false for no board or no board management info in the drawing.
        /// </summary>
        protected bool AddBoardManagementInfo(uint entityID)
        {
            // The as-cast yields null for an entity that is not a FacilityEntity, which is handled
            // like a missing entity.
            FacilityEntity board = this.FindEntity(entityID) as FacilityEntity;
            if (board == null || !board.IsElBoard())
            {
                GC.KeepAlive(this);
                return false;
            }
            ValleLia.Entities.Facility.ElectricBoardManagementInfo infoEntity = this.FindEntity(typeof(ValleLia.Entities.Facility.ElectricBoardManagementInfo)) as ValleLia.Entities.Facility.ElectricBoardManagementInfo;
            if (infoEntity == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            ValleLia.Tools.ElectricBoardManagementInfo info = infoEntity.GetElectricBoardManagementInfo();
            if (info == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            // The board is identified by its external ID together with its entity ID.
            EntityKey key = new EntityKey(board.ExternalID, board.ID);
            if (!info.ContainsBoardItems(key))
            {
                // A new board item named after the board is created and linked to the key only
                // when the key is not already present, so repeated calls do not add duplicates.
                uint boardID = info.AddBoardItem(board.ElBoardName);
                info.LinkEntityToBoardItem(key, boardID);
                // The changed info has to be stored back on the management entity; if that store
                // fails, the method returns false.
                if (!infoEntity.SetElectricBoardManagementInfo(info))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        #region ChangeParts_ChangeElectricAttributeForElBox
        /// <summary>電気情報ボックスのプロパティ引き継ぎ</summary>
        private void ChangeParts_ChangeElectricAttributeForElBox(FacilityEntity fEntity, PartsItem partsItem, PartsDatas propertiesEdit)
        {
            PartsData eData = null;

            // Each tuple holds a property key in Item1 and its default value in Item2; the same
            // keys are processed for every call with the same parts item.
            Tuple<string, string>[] properties = ChangeParts_GetElectricPropertyKeyAndDefaultValues(partsItem);
            for (int i = 0; i < properties.Length; i++)
            {
                Tuple<string, string> property = properties[i];
                // eData is reset on each pass so that a failed lookup cannot leave the previous
                // property's data behind.
                eData = null;
                if (propertiesEdit.TryGetData(property.Item1, ref eData))
                {   // プロパティが送られてきたのでその情報を設定する
                    // A property that was sent keeps its own unit and type.
                    fEntity.SetPropertyValue(eData.Key, eData.Value, eData.Unit, eData.Type);
                }
                else
                {   // プロパティが送られてこなかったので初期値を設定する
                    string unit = "";
                    // A property that was not sent gets its default value with an empty unit and
                    // the SystemOnly type.
                    fEntity.SetPropertyValue(property.Item1, property.Item2, unit, PartsDataTypes.SystemOnly);
                }
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region ChangeParts_SetDesignSymbolPartsItem
        /// <summary>
        /// 設計シンボル部品情報を付加する
        /// </summary>
        /// <param name="isResetParts">設計シンボル情報の編集不可</param>
        /// <param name="fEntity">施設エンティティ</param>
        /// <param name="changePartsArg">部品情報</param>
        /// <param name="generatePartsArg">生成部品情報</param>
        /// <param name="backupInfo">差替え情報</param>
        private void ChangeParts_SetDesignSymbolPartsItem(
            bool isResetParts,
            FacilityEntity fEntity,
            ChangePartsArg changePartsArg,
            GeneratePartsArg generatePartsArg,
            ChangePartsBackupInfo backupInfo)
        {
            // Clearing a design symbol skips the ID, revision, matrix and rotation angle updates
            // entirely.
            if (changePartsArg.IsClearDesignSymbol)
            {
                fEntity.ClearDesignSymbol(false);
            }
            else
            {
                String resDesignSymbolPartsID;
                String resDesignSymbolRevID;
                String resDesignSymbolDefaultMatrix;
                PartsItem designSymbolPartsItem = generatePartsArg.DesignSymbolPartsItem;
                if (designSymbolPartsItem != null)
                {   // 部品は変更されているので、部品から用意を行う
                    resDesignSymbolPartsID = designSymbolPartsItem.PartsID.FullID;
                    // The revision ID starts from the backed-up value. A new sheet revision ID
                    // replaces it only when the item needs revisions and either a revision ID
                    // reset was requested or the design symbol parts ID changed. An item that
                    // needs no revision gets an empty revision ID.
                    resDesignSymbolRevID = backupInfo.DesignSymbolPartsRevID;
                    if (generatePartsArg.DesignSymbolPartsItem.IsNeedRevision())
                    {
                        bool isDifferentParts = backupInfo.DesignSymbolPartsID != generatePartsArg.DesignSymbolPartsItem.PartsID.FullID;
                        if (changePartsArg.IsResetRevisionID || isDifferentParts)
                        {   // 改正IDリセット もしくは、設計シンボル部品が変更された場合は新しい値を採用する。
                            resDesignSymbolRevID = generatePartsArg.DesignSymbolPartsItem.SheetRevisionID;
                        }
                    }
                    else
                    {
                        resDesignSymbolRevID = "";
                    }
                    // With a new design symbol item, the default matrix text comes from that item;
                    // without one, the IDs and matrix are all taken from the backup.
                    resDesignSymbolDefaultMatrix = designSymbolPartsItem.GetDesignSymbolDefaultMatrix().ToString();
                }
                else
                {   // バックアップの値を採用する
                    resDesignSymbolPartsID = backupInfo.DesignSymbolPartsID;
                    resDesignSymbolRevID = backupInfo.DesignSymbolPartsRevID;
                    resDesignSymbolDefaultMatrix = backupInfo.DesignSymbolDefaultMatrix;
                }
                fEntity.DesignSymbolPartsID = resDesignSymbolPartsID;
                fEntity.DesignSymbolPartsRevID = resDesignSymbolRevID;
                fEntity.UpdateChainedItem_SingleLength();

                // The DefaultMatrix property is written only when the resolved matrix text is
                // non-empty.
                if (!string.IsNullOrEmpty(resDesignSymbolDefaultMatrix))
                {
                    fEntity.SetPropertyValue("DefaultMatrix", backupInfo.DesignSymbolDefaultMatrix, "", PartsDataTypes.SystemOnly);
                }
                // The rotation angle is recalculated after the new parts IDs are assigned, because
                // it reads the entity's parts ID and design symbol parts item.
                ChangeParts_SetDesignSymbolRotateAngle(fEntity, changePartsArg, generatePartsArg);
            }
        }
        #endregion

        #region ChangeParts_SetSymbolSubScript
        /// <summary>
        /// ｼﾝﾎﾞﾙ子添え時の各子添え位置データの再設定
        /// </summary>
        /// <param name="fEntity">施設エンティティ</param>
        /// <param name="changePartsArg">部品情報</param>
        /// <param name="generatePartsArg">生成部品情報</param>
        /// <param name="backupInfo">差替え情報</param>
        private void ChangeParts_SetSymbolSubScript(FacilityEntity fEntity, ChangePartsArg changePartsArg, GeneratePartsArg generatePartsArg, ChangePartsBackupInfo backupInfo)
        {
            // A requested reset replaces all subscript data; otherwise the scaling runs only when
            // the entity has at least one subscript.
            if (changePartsArg.IsResetSymbolSubScript)
            {
                fEntity.ResetSymbolSubScript();
            }
            else if (fEntity.SymbolSubScriptCount >= 1)
            {
                // scale = old single base scale (or 1 when the backup was not in single paper
                // mode), divided by the new one when the entity is in single paper mode. Example:
                // old 2 and new 4 gives 0.5; only the new in single paper mode with base scale 4
                // gives 0.25; neither gives 1.
                double scale = 1.0;
                // 置き換え前の単線設定のSizeFactorをscaleへ参照する
                if (backupInfo.SinglePaperMode)
                {
                    scale = backupInfo.SingleBaseScale;
                }

                // 置き換え後の単線設定がある場合、SizeFactorで割る
                if (fEntity.SinglePaperMode)
                {
                    scale = scale / fEntity.SingleBaseScale;
                }

                // Sizes are rescaled only when scale is not near 1.0, so the same settings on both
                // sides leave sizes untouched.
                if (!Calc.IsNearValue(scale, 1.0))
                {   // 大きさデータのみ
                    for (int i = 0; i < fEntity.SymbolSubScriptCount; i++)
                    {
                        double s = fEntity.get_SymbolSubScriptSize(i, 0u);
                        fEntity.SetSymbolSubScriptCommonSize(i, s * scale);
                    }
                }

                double customScale;
                bool isOffsetUpdated = false;
                // When the paper mode switches, offsets also pass through the viewport transform
                // scale: into single paper mode they are multiplied by TransformScale × scale, and
                // out of it by scale / TransformScale. Example: TransformScale 100 and scale 0.5
                // give 50 going in and 0.005 going out.
                if (backupInfo.SinglePaperMode != fEntity.SinglePaperMode)
                {
                    Viewport viewport = this.database.CurrentViewport;
                    GC.KeepAlive(this);
                    if (viewport != null)
                    {
                        if (fEntity.SinglePaperMode == true)
                        {
                            Viewport viewport2 = this.database.CurrentViewport;
                            GC.KeepAlive(this);
                            customScale = viewport2.TransformScale * scale;
                        }
                        else
                        {
                            Viewport viewport3 = this.database.CurrentViewport;
                            GC.KeepAlive(this);
                            customScale = scale / viewport3.TransformScale;
                        }
                        for (int j = 0; j < fEntity.SymbolSubScriptCount; j++)
                        {
                            Point pt = fEntity.get_SymbolSubScriptOffset(j, 0u) * customScale;
                            fEntity.SetSymbolSubScriptCommonOffset(j, pt);
                        }
                        // The flag stops the plain scale step below from scaling the offsets a
                        // second time.
                        isOffsetUpdated = true;
                    }
                }
                // This plain scale step also covers a mode switch with no current viewport.
                if (!isOffsetUpdated && !Calc.IsNearValue(scale, 1.0))
                {  // 位置データのみ
                    for (int k = 0; k < fEntity.SymbolSubScriptCount; k++)
                    {
                        Point pt = fEntity.get_SymbolSubScriptOffset(k, 0u) * scale;
                        fEntity.SetSymbolSubScriptCommonOffset(k, pt);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        #endregion

        #region ChangeParts_SetSymbolOffset

        /// <summary>
        /// Rescales the entity's single-line offset with the same scale and viewport-based
        /// customScale as ChangeParts_SetSymbolSubScript, but through one ScalingSingleOffset call
        /// instead of per-subscript offsets, and without the size step or the reset option.
        /// </summary>
        private void ChangeParts_SetSymbolOffset(FacilityEntity fEntity, ChangePartsBackupInfo backupInfo)
        {
            double scale = 1.0;
            // 置き換え前の単線設定のSizeFactorをscaleへ参照する
            if (backupInfo.SinglePaperMode)
            {
                scale = backupInfo.SingleBaseScale;
            }

            // 置き換え後の単線設定がある場合、sizeFactorで割る
            if (fEntity.SinglePaperMode)
            {
                scale = scale / fEntity.SingleBaseScale;
            }

            double customScale;
            bool isOffsetUpdated = false;
            if (backupInfo.SinglePaperMode != fEntity.SinglePaperMode)
            {
                Viewport viewport = this.database.CurrentViewport;
                GC.KeepAlive(this);
                if (viewport != null)
                {
                    if (fEntity.SinglePaperMode == true)
                    {
                        Viewport viewport2 = this.database.CurrentViewport;
                        GC.KeepAlive(this);
                        customScale = viewport2.TransformScale * scale;
                    }
                    else
                    {
                        Viewport viewport3 = this.database.CurrentViewport;
                        GC.KeepAlive(this);
                        customScale = scale / viewport3.TransformScale;
                    }
                    fEntity.ScalingSingleOffset(customScale);
                    isOffsetUpdated = true;
                }
            }
            // Without a mode switch and viewport, the offset is scaled only when scale is not near
            // 1.0.
            if (!isOffsetUpdated && !Calc.IsNearValue(scale, 1.0))
            {
                fEntity.ScalingSingleOffset(scale);
            }
            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// パナソニック製照明器具の上面2025対応、非対応間での入替判定と向きの調整
        /// </summary>
        /// <param name="fEntity">部品紐づけ済みのエンティティ</param>
        /// <param name="backupInfo">部品編集情報バックアップ用クラス</param>
        private void ChangeParts_ReviseBetweenLorvolin(FacilityEntity fEntity, ChangePartsBackupInfo backupInfo)
        {
            // new
            bool newIs2025Part = fEntity.PartsID.IsLpLuminousSheetUpper2025();
            // old
            bool oldIs2025Part = backupInfo.PartsID.IsLpLuminousSheetUpper2025();
            // eqAns
            int eqAns = oldIs2025Part == newIs2025Part ? 1 : 0;

            // eqAns is 1 when the old and new parts agree on IsLpLuminousSheetUpper2025; in that
            // case nothing is rotated.
            if (eqAns == 1)
            {
                GC.KeepAlive(this);
                return;
            }

            // フォルダでグループ編成されていない、単体要素であるものに絞る
            int bundles = fEntity.GetContainerNode()?.ParentNodeCount ?? 0;
            // A missing container node counts as zero. Only an entity with no parent and no branch
            // nodes is rotated; grouped entities keep their orientation.
            bundles += fEntity.GetContainerNode()?.BranchNodeCount ?? 0;
            if (bundles == 0)
            {
                RotateArg rotateArg = new RotateArg
                {
                    BasePoint = fEntity.BasePoint,
                    Entities = null,
                };
                // The early return above leaves only two cases. Old true and new false turns +90
                // degrees about the entity normal at its base point; old false and new true turns
                // −90 degrees.
                if (backupInfo.PartsID.IsLpLuminousSheetUpper2025() && !fEntity.PartsID.IsLpLuminousSheetUpper2025())
                {
                    rotateArg.RotateMatrix = Matrix.RotationV(fEntity.Normal, 90);
                }
                else
                {
                    rotateArg.RotateMatrix = Matrix.RotationV(fEntity.Normal, -90);
                }
                fEntity.Rotate(rotateArg);
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }

        #region ChangeParts_SetDesignSymbolRotateAngle
        /// <summary>
        /// Ｚ回転指定する設計シンボルの部品がＺ軸に依存しない記述だった場合の引継ぎ値再設定
        /// </summary>
        /// <param name="fEntity">施設エンティティ</param>
        /// <param name="changePartsArg">部品情報</param>
        /// <param name="generatePartsArg">生成部品情報</param>
        private void ChangeParts_SetDesignSymbolRotateAngle(FacilityEntity fEntity, ChangePartsArg changePartsArg, GeneratePartsArg generatePartsArg)
        {
            // Entities that do not implement IDesignSymbolRotateAngle are left unchanged.
            IDesignSymbolRotateAngle rotateAngle = fEntity as IDesignSymbolRotateAngle;
            if (rotateAngle != null)
            {
                if (fEntity.IsDesignSymbol() == false)
                {
                    // An entity that is not a design symbol has its angle reset to 0.
                    rotateAngle.DesignSymbolRotateAngle = 0;
                    GC.KeepAlive(this);
                }
                else
                {
                    PartsItem designSymbolPartsItem;
                    // The current angle is kept when no design symbol parts item is found.
                    double srcDesignSymbolRefAngle = rotateAngle.DesignSymbolRotateAngle;
                    designSymbolPartsItem = fEntity.GetDesignSymbolPartsItem();
                    if (designSymbolPartsItem != null)
                    {
                        double newDesignSymbolRefAngle = fEntity.PartsID.IsLpLuminousSheetUpper2025() ? -90 : 0;
                        double oldDesignSymbolRefPartsItem = designSymbolPartsItem.GetDesignSymbolRefPartsID().IsLpLuminousSheetUpper2025() ? -90 : 0;
                        // Each reference angle is −90 for parts where IsLpLuminousSheetUpper2025
                        // is true and 0 otherwise; the stored angle is Angle.Revise(old − new).
                        // Example: a reference part with −90 and an entity part with 0 give
                        // Angle.Revise(−90).
                        srcDesignSymbolRefAngle = Angle.Revise(oldDesignSymbolRefPartsItem - newDesignSymbolRefAngle);
                    }
                    rotateAngle.DesignSymbolRotateAngle = srcDesignSymbolRefAngle;
                    GC.KeepAlive(this);
                }
            }
        }
        #endregion
    }
}
