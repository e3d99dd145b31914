/*
 * Sorts facility entities into pipe, rectangular duct or spiral duct, decides which of them take
 * part in numbering, and reads, renames and clears the name-and-number pairs stored on them for
 * each numbering classification. GetNumberingKind sorts entities by their type string through the
 * Is...Route and Is...Other lists, and for parts that can sit on either duct system the sizes of
 * the chained items decide. GetNumberingKey reads the pair from an entity's FabricateNumbering
 * info. The edit and delete methods scan every FacilityEntity in the database, filter by kind and
 * current pair, and write back a changed clone of the info. The creation methods hand block
 * building to NumberingBlock.Create, and CreateNumberingDictionary uses the same kind and key
 * filters to seed one block per connected group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Math;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 番地クラス
    /// </summary>
    public sealed class NumberingUtility
    {
        /// <summary>
        /// 個別名称プロパティ識別子
        /// </summary>
        public const string PropertyID_IndividualName = "Fabricate.NumberingIndividualName";

        /// <summary>
        /// 個別番号プロパティ識別子
        /// </summary>
        public const string PropertyID_IndividualNumber = "Fabricate.NumberingIndividualNumber";

        /// <summary>
        /// 加工単位名称プロパティ識別子
        /// </summary>
        public const string PropertyID_FabricateName = "Fabricate.NumberingFabricateName";

        /// <summary>
        /// 加工単位番号プロパティ識別子
        /// </summary>
        public const string PropertyID_FabricateNumber = "Fabricate.NumberingFabricateNumber";

        /// <summary>
        /// ユニット図名称プロパティ識別子
        /// </summary>
        public const string PropertyID_UnitName = "Fabricate.NumberingUnitName";

        /// <summary>
        /// ユニット図番号プロパティ識別子
        /// </summary>
        public const string PropertyID_UnitNumber = "Fabricate.NumberingUnitNumber";

        /// <summary>
        /// プレハブ図名称プロパティ識別子
        /// </summary>
        public const string PropertyID_PrefabName = "Fabricate.NumberingPrefabName";

        /// <summary>
        /// プレハブ図番号プロパティ識別子
        /// </summary>
        public const string PropertyID_PrefabNumber = "Fabricate.NumberingPrefabNumber";

        #region NumberingKind取得メソッド

        /// <summary>
        /// FacilityEntityからNumberingKindを取得する。
        /// </summary>
        /// <param name="facilityEntity">FacilityEntity</param>
        /// <returns>NumberingKind</returns>
        public static NumberingKind GetNumberingKind(FacilityEntity facilityEntity)
        {
            // The pipe lists are tested first, so a type string found there is always a pipe and
            // the duct lists are never consulted for it.
            string entityType = facilityEntity.EntityType;
            if (IsPipeRoute(entityType) || IsPipeOther(entityType)) 
            {
                return NumberingKind.Pipe;
            }

            // ShortPipe appears in both the rectangular and spiral route lists, and the damper,
            // air volume, canvas, silencer, silent elbow and edge woven wire types appear in both
            // "other" lists, so the type string alone cannot settle the duct system for them.
            if (IsRectDuctRoute(entityType) || IsRectDuctOther(entityType) ||
                IsSpiralDuctRoute(entityType) || IsSpiralDuctOther(entityType))
            {
                // For these in-line parts the duct system comes from the sizes of the chained
                // items rather than from the type; if a needed chained item or its size is null,
                // no return is reached in this branch and the method falls through to Unknown.
                if (facilityEntity is Damper ||
                    facilityEntity is AirVolume ||
                    facilityEntity is Canvas ||
                    facilityEntity is ShortPipe ||
                    facilityEntity is Silencer ||
                    facilityEntity is SilentElbow ||
                    entityType == FacilityEntity.TypeName_DuctJoint_EdgeWovenWire)
                {
                    if (entityType == FacilityEntity.TypeName_DuctJoint_EdgeWovenWire)
                    {
                        // The edge woven wire looks only at chained item 1: a rectangular-category
                        // size gives RectDuct, any other size gives SpiralDuct.
                        if (facilityEntity.ChainedItems[1] != null &&
                            facilityEntity.ChainedItems[1].Size != null)
                        {
                            return facilityEntity.ChainedItems[1].Size.IsRectDuctCategory()
                                ? NumberingKind.RectDuct : NumberingKind.SpiralDuct;
                        }
                    }
                    else
                    {
                        if (facilityEntity.ChainedItems[1] != null &&
                            facilityEntity.ChainedItems[1].Size != null &&
                            facilityEntity.ChainedItems[2] != null &&
                            facilityEntity.ChainedItems[2].Size != null)
                        {
                            // Either side being rectangular wins: item 1 round and item 2
                            // rectangular gives RectDuct, and only when both sizes are
                            // non-rectangular is the result SpiralDuct.
                            if (facilityEntity.ChainedItems[1].Size.IsRectDuctCategory() ||
                                facilityEntity.ChainedItems[2].Size.IsRectDuctCategory())
                            {
                                return NumberingKind.RectDuct;
                            }
                            else
                            {
                                return NumberingKind.SpiralDuct;
                            }
                        }
                    }
                }
                else
                {
                    // A type found in both duct lists that reaches this point (the object is none
                    // of the classes above) counts as rectangular, because the rectangular test
                    // comes first.
                    if (IsRectDuctRoute(entityType) || IsRectDuctOther(entityType))
                    {
                        return NumberingKind.RectDuct;
                    }
                    else
                    {
                        return NumberingKind.SpiralDuct;
                    }
                }
            }

            // Also reached by duct in-line parts whose chained items or sizes could not be read,
            // not only by types that appear in no list.
            return NumberingKind.Unknown;
        }

        /// <summary>
        /// 番地処理対象とすFacilityEntityかチェックする
        /// </summary>
        /// <param name="facilityEntity">対象FacilityEntity</param>
        /// <param name="numberingClassification">番地区分</param>
        /// <param name="isStopEntity">番地追加処理での走査打ち切りエンティティ判定</param>
        /// <returns>真：番地処理対象エンティティ、偽：番地処理外エンティティ</returns>
        internal static bool EnabledNumberingEntity(FacilityEntity facilityEntity, NumberingClassification numberingClassification, ref bool isStopEntity)
        {
            // The flag is reset first so the caller gets a value for this entity even when its ref
            // variable still holds true from an earlier call.
            isStopEntity = false;

            // Question parts, free joints, necks and separators are both excluded and marked as
            // points where a scan should stop.
            if (facilityEntity.IsQuestionParts() || 
                facilityEntity.IsFreeJoint() || 
                facilityEntity.IsNeck() ||
                facilityEntity is Separator)
            {
                isStopEntity = true;
                return false;
            }

            // Poly header parts are matched by their type string and handled the same way as the
            // parts above.
            if (facilityEntity.EntityType == "Facility.Joint.PolyHeaderParts")
            {
                isStopEntity = true;
                return false;
            }

            // A junction stays eligible only if a numbering item can be built from it for this
            // classification; a null item excludes it and marks it as a stop.
            if (facilityEntity.IsJunction())
            {
                EntityKey entityKey = new EntityKey(facilityEntity.ID);
                if (NumberingItem.CreateItem(
                    facilityEntity.Database, entityKey, numberingClassification, false) == null)
                {
                    isStopEntity = true;
                    return false;
                }
            }

            if (facilityEntity.IsRoute())
            {
                Pipe pipe = facilityEntity as Pipe;
                // Pipes and ducts are tested separately because each is cast to its own type to
                // read LengthRealLines.
                if (pipe != null)
                {
                    // A pipe that reports itself as a unit chart is excluded and also marks a
                    // stop.
                    if (pipe.IsUnitChart())
                    {
                        isStopEntity = true;
                        return false;
                    }
                    // Zero-length routes are excluded without setting the stop flag, so a caller
                    // that honours the flag is not told to stop at them.
                    if (Calc.IsNearZero(pipe.LengthRealLines))
                    {
                        return false;
                    }

                }
                else
                {
                    // A route that is neither a Pipe nor a Duct skips the length check and stays
                    // eligible.
                    Duct duct = facilityEntity as Duct;
                    if (duct != null)
                    {
                        if (Calc.IsNearZero(duct.LengthRealLines))
                        {
                            return false;
                        }
                    }
                }

            }

            // Everything not caught above, including non-route parts such as fittings, is
            // eligible.
            return true;
        }

        /// <summary>
        /// 番地処理対象とすFacilityEntityかチェックする
        /// </summary>
        /// <param name="facilityEntity">対象FacilityEntity</param>
        /// <param name="numberingClassification">番地区分</param>
        /// <returns>真：番地処理対象エンティティ、偽：番地処理外エンティティ</returns>
        internal static bool EnabledNumberingEntity(FacilityEntity facilityEntity, NumberingClassification numberingClassification)
        {
            // Overload for callers that do not need the stop flag; the flag is filled in and then
            // discarded.
            bool isStopEntity = false;
            return EnabledNumberingEntity(facilityEntity, numberingClassification, ref isStopEntity);
        }

        /// <summary>
        /// 構成主体エンティティ判定
        /// </summary>
        /// <param name="facilityEntity">対象FacilityEntity</param>
        /// <param name="numberingClassification">番地区分</param>
        /// <returns>真主体：偽非主体</returns>
        internal static bool IsKeyRouteEntity(FacilityEntity facilityEntity, NumberingClassification numberingClassification)
        {
            bool isStopEntity = false;
            // An entity is a main part only if it is eligible and is either a route or a nipple
            // accepted by IsNippleRouteEntity.
            if (EnabledNumberingEntity(facilityEntity, numberingClassification, ref isStopEntity))
            {
                if (facilityEntity.IsRoute())
                {
                    return true;
                }
                else if (IsNippleRouteEntity(facilityEntity, numberingClassification))
                {
                    return true;
                }
            }

            return false;
        }
       
        /// <summary>
        /// Accepts a nipple as a main part only for the Fabricate classification, and only when
        /// neither its parent node nor its first branch node is a non-nipple main part. Example: a
        /// nipple between two valves is accepted, because valves are not routes; a nipple attached
        /// to a pipe of nonzero length is rejected, since that pipe is a main part.
        /// </summary>
        internal static bool IsNippleRouteEntity(FacilityEntity facilityEntity, NumberingClassification numberingClassification)
        {
            if (numberingClassification != NumberingClassification.Fabricate)
            {
                return false;
            }
            if (!facilityEntity.IsNipple())
            {
                return false;
            }

            // Without a container node there are no neighbours to inspect, and the nipple is
            // rejected.
            ContainerNode containerNode = facilityEntity.GetContainerNode();
            if (containerNode == null)
            {
                return false;
            }

            // 親が主体であれば対象外
            if (containerNode.Parent != null)
            {
                // A neighbouring nipple is not checked through IsKeyRouteEntity, since that would
                // lead back here; it never counts as a main part for this test.
                FacilityEntity targetEntity = facilityEntity.Database.FindEntity(containerNode.Parent.ID) as FacilityEntity;
                // A non-nipple parent that is itself a main part claims the nipple, so the nipple
                // is not counted as a main part of its own.
                if (targetEntity != null && !targetEntity.IsNipple() &&
                    IsKeyRouteEntity(targetEntity, NumberingClassification.Fabricate))
                {
                    return false;
                }
            }

            // Only branch 0 is inspected; further branches of the node never affect the result.
            if (containerNode.BranchNodeCount >= 1 && containerNode.get_Branch(0) != null)
            {
                FacilityEntity targetEntity = facilityEntity.Database.FindEntity(containerNode.get_Branch(0).ID) as FacilityEntity;
                if (targetEntity != null && !targetEntity.IsNipple() &&
                    IsKeyRouteEntity(targetEntity, NumberingClassification.Fabricate))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 指定した種別とするFacilityEntityかチェックする
        /// </summary>
        /// <param name="facilityEntity">対象FacilityEntity</param>
        /// <param name="numberingKind">種別</param>
        /// <returns>真：指定種別、偽：指定種別外</returns>
        internal static bool IsTargetKindEntity(FacilityEntity facilityEntity, NumberingKind numberingKind)
        {
            // Uses the same type and chained-size rules as GetNumberingKind, so a duct in-line
            // part with unreadable sizes matches only Unknown.
            NumberingKind entityKind = GetNumberingKind(facilityEntity);
            return (numberingKind == entityKind) ? true : false;
        }
        #endregion

        #region NumberingKey取得メソッド
        /// <summary>
        /// Returns the name and number stored for the requested classification, or null when the
        /// entity carries no numbering interface or has no number for that classification; Unknown
        /// and any classification not listed below also give null, which the edit, delete and
        /// dictionary methods treat as "skip this entity".
        /// </summary>
        internal static NumberingKey GetNumberingKey(DbEntity entity,
            NumberingClassification numberingClassification)
        {
            IFabricateNumbering iNumbering = entity as IFabricateNumbering;
            if (iNumbering == null)
            {
                return null;
            }

            FabricateNumberingInfo numberingInfo = iNumbering.FabricateNumbering;
            switch (numberingClassification)
            {
                case NumberingClassification.Individual:
                    {
                        // Each case checks the matching Exist... method before reading the pair,
                        // so entities without a number in that classification never take part in a
                        // name match.
                        if (!numberingInfo.ExistIndividualNumbering())
                        {
                            return null;
                        }
                        return new NumberingKey(numberingInfo.IndividualName, numberingInfo.IndividualNumber);
                    }
                case NumberingClassification.Fabricate:
                    {
                        if (!numberingInfo.ExistFabricateNumbering())
                        {
                            return null;
                        }
                        return new NumberingKey(numberingInfo.FabricateName, numberingInfo.FabricateNumber);
                    }
                case NumberingClassification.Unit:
                    {
                        if (!numberingInfo.ExistUnitNumbering())
                        {
                            return null;
                        }
                        return new NumberingKey(numberingInfo.UnitName, numberingInfo.UnitNumber);
                    }
            }

            return null;
        }
        /// <summary>
        /// Overload that resolves the entity key first; a key that names no entity gives null
        /// rather than reaching the interface cast.
        /// </summary>
        internal static NumberingKey GetNumberingKey(Database database, EntityKey entityKey,
           NumberingClassification numberingClassification)
        {
            DbEntity entity = database.FindEntity(entityKey);
            if (entity == null)
            {
               return null;
            }

            return GetNumberingKey(entity, numberingClassification);
        }
        #endregion

        #region 番地エンティティ変更メソッド
        /// <summary>
        /// FacilityEntity番地名称変更
        /// </summary>
        internal static bool EditNumberingName(Database database, NumberingKind numberingKind,
            NumberingClassification numberingClassification, NumberingKey beforeNumberingKey, NumberingKey afterNumberingKey)
        {
            // Both keys must be non-null; an empty old or new name or an Unknown classification
            // rejects the request before any entity is touched.
            if (string.IsNullOrEmpty(beforeNumberingKey.Name) ||
                string.IsNullOrEmpty(afterNumberingKey.Name) ||
                numberingClassification == NumberingClassification.Unknown)
            {
                return false;
            }

            // Every FacilityEntity in the database is scanned, so the cost grows with the database
            // size rather than with the number of matches.
            DbEntities entities = database.FindEntities(typeof(FacilityEntity));
            if (entities == null ||
                entities.Count == 0)
            {
                return false;
            }

 
            foreach (DbEntity entity in entities)
            {
                FacilityEntity facilityEntity = entity as FacilityEntity;
                if (facilityEntity == null)
                {
                    continue;
                }
                if (numberingKind != GetNumberingKind(facilityEntity))
                {
                    continue;
                }
                NumberingKey numberingKey = GetNumberingKey(entity, numberingClassification);
                if (numberingKey == null)
                {
                    continue;
                }
                // Name and number must both match, so renaming A-1 to B-3 leaves an entity
                // numbered A-2 unchanged.
                if (numberingKey.Name != beforeNumberingKey.Name)
                {
                    continue;
                }
                if (numberingKey.Number != beforeNumberingKey.Number )
                {
                    continue;
                }

                // Any entity that produced a key already implements the interface, so this check
                // only guards the cast.
                IFabricateNumbering iNumbering = entity as IFabricateNumbering;
                if (iNumbering == null)
                {
                    continue;
                }
                // The info is cloned, changed and assigned back through the FabricateNumbering
                // property, so the entity receives the new value through its setter rather than by
                // an in-place edit of the returned object.
                FabricateNumberingInfo numberingInfo = iNumbering.FabricateNumbering.Clone();
                switch(numberingClassification)
                {
                    case NumberingClassification.Individual:
                        {
                            numberingInfo.IndividualName = afterNumberingKey.Name;
                            numberingInfo.IndividualNumber = afterNumberingKey.Number;
                            break;
                        }
                    case NumberingClassification.Fabricate:
                        {
                            numberingInfo.FabricateName = afterNumberingKey.Name;
                            numberingInfo.FabricateNumber = afterNumberingKey.Number;
                            break;
                        }
                    case NumberingClassification.Unit:
                        {
                            numberingInfo.UnitName = afterNumberingKey.Name;
                            numberingInfo.UnitNumber = afterNumberingKey.Number;
                            break;
                        }
                }
                iNumbering.FabricateNumbering = numberingInfo;
            }

            // Returns true once the inputs pass the checks, whether or not any entity matched.
            return true;
            
        }
        /// <summary>
        /// FacilityEntity番地名称変更
        /// </summary>
        /// <param name="database">Database</param>
        /// <param name="numberingKind">エンティティ種別</param>
        /// <param name="numberingClassification">番地種別</param>
        /// <param name="beforeName">変更前番地名称</param>
        /// <param name="afterName">変更後番地名称</param>
        /// <returns>真：成功、偽：失敗</returns>
        internal static bool EditNumberingName(Database database, NumberingKind numberingKind,
            NumberingClassification numberingClassification, string beforeName, string afterName)
        {
            // Same preconditions as the key-based overload, with the names passed directly.
            if (string.IsNullOrEmpty(beforeName) ||
                string.IsNullOrEmpty(afterName) ||
                numberingClassification == NumberingClassification.Unknown)
            {
                return false;
            }

            DbEntities entities = database.FindEntities(typeof(FacilityEntity));
            if (entities == null ||
                entities.Count == 0)
            {
                return false;
            }

            foreach (DbEntity entity in entities)
            {
                FacilityEntity facilityEntity = entity as FacilityEntity;
                if (facilityEntity == null)
                {
                    continue;
                }
                if (numberingKind != GetNumberingKind(facilityEntity))
                {
                    continue;
                }
                NumberingKey numberingKey = GetNumberingKey(entity, numberingClassification);
                if (numberingKey == null)
                {
                    continue;
                }
                // Only the name is compared, so every number under the old name is renamed: A-1
                // and A-2 become B-1 and B-2, keeping their numbers.
                if (numberingKey.Name != beforeName)
                {
                    continue;
                }
                IFabricateNumbering iNumbering = entity as IFabricateNumbering;
                if (iNumbering == null)
                {
                    continue;
                }

                // Only the name field of the chosen classification is changed; the pairs of the
                // other classifications in the info keep their values.
                FabricateNumberingInfo numberingInfo = iNumbering.FabricateNumbering.Clone();
                switch (numberingClassification)
                {
                    case NumberingClassification.Individual:
                        {
                            numberingInfo.IndividualName = afterName;
                            break;
                        }
                    case NumberingClassification.Fabricate:
                        {
                            numberingInfo.FabricateName = afterName;
                            break;
                        }
                    case NumberingClassification.Unit:
                        {
                            numberingInfo.UnitName = afterName;
                            break;
                        }
                }
                iNumbering.FabricateNumbering = numberingInfo;
            }

            return true;
        }

        /// <summary>
        /// FacilityEntity番地名称削除
        /// </summary>
        /// <param name="database">Database</param>
        /// <param name="numberingKind">エンティティ種別</param>
        /// <param name="numberingClassification">番地種別</param>
        /// <param name="numberingKey">削除番地</param>
        /// <returns>真：成功、偽：失敗</returns>
        internal static bool DeleteNumberingName(Database database, NumberingKind numberingKind,
            NumberingClassification numberingClassification, NumberingKey numberingKey)
        {
            // The key must be non-null and carry a non-empty name; its number is compared below
            // but not checked here.
            if (string.IsNullOrEmpty(numberingKey.Name) ||
                numberingClassification == NumberingClassification.Unknown)
            {
                return false;
            }

            DbEntities entities = database.FindEntities(typeof(FacilityEntity));
            if (entities == null ||
                entities.Count == 0)
            {
                return false;
            }

            foreach (DbEntity entity in entities)
            {
                FacilityEntity facilityEntity = entity as FacilityEntity;
                if (facilityEntity == null)
                {
                    continue;
                }
                if (numberingKind != GetNumberingKind(facilityEntity))
                {
                    continue;
                }
                NumberingKey entityKey = GetNumberingKey(entity, numberingClassification);
                if (entityKey == null)
                {
                    continue;
                }
                if (entityKey.Name != numberingKey.Name)
                {
                    continue;
                }
                // An exact name-and-number match is required, so deleting A-1 leaves an entity
                // numbered A-2 as it was.
                if (entityKey.Number != numberingKey.Number )
                {
                    continue;
                }

                IFabricateNumbering iNumbering = entity as IFabricateNumbering;
                if (iNumbering == null)
                {
                    continue;
                }
                // Clearing writes an empty name and number 0 for the chosen classification only;
                // unlike the name-only overload, linked texts are left in place.
                FabricateNumberingInfo numberingInfo = iNumbering.FabricateNumbering.Clone();
                switch (numberingClassification)
                {
                    case NumberingClassification.Individual:
                        {
                            numberingInfo.IndividualName = string.Empty;
                            numberingInfo.IndividualNumber = 0;
                            break;
                        }
                    case NumberingClassification.Fabricate:
                        {
                            numberingInfo.FabricateName = string.Empty;
                            numberingInfo.FabricateNumber = 0;
                            break;
                        }
                    case NumberingClassification.Unit:
                        {
                            numberingInfo.UnitName = string.Empty;
                            numberingInfo.UnitNumber = 0;
                            break;
                        }
                }
                iNumbering.FabricateNumbering = numberingInfo;
            }

            return true;
        }

        /// <summary>
        /// FacilityEntity番地名称削除
        /// </summary>
        /// <param name="database">Database</param>
        /// <param name="numberingKind">エンティティ種別</param>
        /// <param name="numberingClassification">番地種別</param>
        /// <param name="delName">配管・ダクト番地名称</param>
        /// <returns>真：成功、偽：失敗</returns>
        internal static bool DeleteNumberingName(Database database, NumberingKind numberingKind,
            NumberingClassification numberingClassification, string delName)
        {
            // Clears every number under the given name and also deletes linked numbering texts,
            // which the key-based overload does not do.
            if (string.IsNullOrEmpty(delName) ||
                numberingClassification == NumberingClassification.Unknown)
            {
                return false;
            }

            DbEntities entities = database.FindEntities(typeof(FacilityEntity));
            if (entities == null ||
                entities.Count == 0)
            {
                return false;
            }

            // Returns true after the scan whether or not any entity or text was changed.
            foreach (DbEntity entity in entities)
            {
                FacilityEntity facilityEntity = entity as FacilityEntity;
                if (facilityEntity == null)
                {
                    continue;
                }
                if (numberingKind != GetNumberingKind(facilityEntity))
                {
                    continue;
                }
                NumberingKey entityKey = GetNumberingKey(entity, numberingClassification);
                if (entityKey == null)
                {
                    continue;
                }
                if (entityKey.Name != delName)
                {
                    continue;
                }

                IFabricateNumbering iNumbering = entity as IFabricateNumbering;
                if (iNumbering == null)
                {
                    continue;
                }
                FabricateNumberingInfo numberingInfo = iNumbering.FabricateNumbering.Clone();
                switch (numberingClassification)
                {
                    case NumberingClassification.Individual:
                        {
                            numberingInfo.IndividualName = string.Empty;
                            numberingInfo.IndividualNumber = 0;
                            break;
                        }
                    case NumberingClassification.Fabricate:
                        {
                            numberingInfo.FabricateName = string.Empty;
                            numberingInfo.FabricateNumber = 0;
                            break;
                        }
                    case NumberingClassification.Unit:
                        {
                            numberingInfo.UnitName = string.Empty;
                            numberingInfo.UnitNumber = 0;
                            break;
                        }
                }
                iNumbering.FabricateNumbering = numberingInfo;

                // Linked entities are looked up by key, and only RouteInfomationText objects that
                // report themselves as fabricate texts are candidates for deletion.
                var linkedList = entity.GetLinkedList();
                if (linkedList != null)
                {
                    foreach (uint targkey in linkedList)
                    {
                        RouteInfomationText textEntity =
                            database.FindEntity(targkey) as RouteInfomationText;
                        if (textEntity != null && textEntity.IsFabricateText())
                        {
                            string stringformat = textEntity.StringFormat;
                            // A text is deleted only if its format string contains the name or
                            // number property ID of the classification being cleared; clearing
                            // Unit deletes a text formatted with the unit number ID but keeps one
                            // that shows only the individual name.
                            if (numberingClassification == NumberingClassification.Individual)
                            {
                                if (!stringformat.Contains(PropertyID_IndividualName) &&
                                   !stringformat.Contains(PropertyID_IndividualNumber))
                                {
                                    // This continue moves on to the next linked key, not to the
                                    // next database entity.
                                    continue;
                                }
                            }
                            else if (numberingClassification == NumberingClassification.Fabricate)
                            {
                                if (!stringformat.Contains(PropertyID_FabricateName) &&
                                  !stringformat.Contains(PropertyID_FabricateNumber))
                                {
                                    continue;
                                }
                            }
                            else if (numberingClassification == NumberingClassification.Unit)
                            {
                                if (!stringformat.Contains(PropertyID_UnitName) &&
                                  !stringformat.Contains(PropertyID_UnitNumber))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                // Any other classification leaves every linked text in place.
                                continue;
                            }

                            textEntity.Delete();
                        }
                    }
                }
          
            }

            return true;
        }

        #endregion

        #region NumberingKind取得メソッド
        /// <summary>
        /// 配管種別がパイプ配管主体のルートか判定
        /// </summary>
        /// <param name="entityType">PlantEntity種別文字列</param>
        /// <returns>真：パイプ配管主体ルートエンティティ、偽：パイプ配管主体ルート外</returns>
        internal static bool IsPipeRoute(string entityType)
        {
            // Route types that map to Pipe; together with IsPipeOther this is the full set of
            // types GetNumberingKind maps to Pipe.
            return (entityType == FacilityEntity.TypeName_Pipe_Pipe ||
                entityType == FacilityEntity.TypeName_Pipe_RefrigerantPipe ||
                entityType == FacilityEntity.TypeName_Pipe_FlexiblePipe);
        }

        /// <summary>
        /// 配管種別がパイプ配管主体としない雑管か判定
        /// </summary>
        /// <param name="entityType">PlantEntity種別文字列</param>
        /// <returns>真：パイプ配管主体外雑管、偽：パイプ配管主体外雑管以外</returns>
        internal static bool IsPipeOther(string entityType)
        {
            // Pipe fittings, bends, valves, meters, packings, welds and burrings that are numbered
            // with pipes but are not routes.
            return (entityType == FacilityEntity.TypeName_PipeBend_FlexiblePipeBend ||
                entityType == FacilityEntity.TypeName_PipeBend_RefrigerantPipeBend ||
                entityType == FacilityEntity.TypeName_Joint_Joint ||
                entityType == FacilityEntity.TypeName_Valve_Valve ||
                entityType == FacilityEntity.TypeName_Valve_SpecialJoint ||
                entityType == FacilityEntity.TypeName_SystemModule_Pipe ||
                entityType == FacilityEntity.TypeName_Valve_Gauge ||
                entityType == FacilityEntity.TypeName_Valve_MetalFitting ||
                entityType == FacilityEntity.TypeName_Valve_WaterMeter ||
                entityType == FacilityEntity.TypeName_Valve_GasMeter2 ||
                entityType == FacilityEntity.TypeName_Valve_Sprinkler ||
                entityType == FacilityEntity.TypeName_Packing_Packing ||
                entityType == FacilityEntity.TypeName_Packing_Weld ||
                entityType == FacilityEntity.TypeName_Burring_Burring);
        }

        internal static bool IsRectDuctRoute(string entityType)
        {
            // ShortPipe is listed here and in IsSpiralDuctRoute; for a ShortPipe object
            // GetNumberingKind settles the system from the chained sizes instead.
            return (entityType == FacilityEntity.TypeName_Duct_Duct ||
                entityType == FacilityEntity.TypeName_Duct_RectCardboardDuct ||
                entityType == FacilityEntity.TypeName_ShortPipe_ShortPipe);
        }

        internal static bool IsRectDuctOther(string entityType)
        {
            // Rectangular and cardboard duct fittings, chambers and in-line equipment; several
            // entries also appear in IsSpiralDuctOther and are resolved by chained sizes in
            // GetNumberingKind when the object is one of the in-line part classes.
            return (entityType == FacilityEntity.TypeName_DuctJoint_Elbow ||
                entityType == FacilityEntity.TypeName_DuctJoint_Branch ||
                entityType == FacilityEntity.TypeName_DuctJoint_Branch2 ||
                entityType == FacilityEntity.TypeName_DuctJoint_Branch3 ||
                entityType == FacilityEntity.TypeName_DuctJoint_Separater ||
                entityType == FacilityEntity.TypeName_DuctJoint_Separater2 ||
                entityType == FacilityEntity.TypeName_DuctJoint_Separater3 ||
                entityType == FacilityEntity.TypeName_DuctJoint_Separater4 ||
                entityType == FacilityEntity.TypeName_DuctJoint_Splitter ||
                entityType == FacilityEntity.TypeName_DuctJoint_Hopper ||
                entityType == FacilityEntity.TypeName_DuctJoint_CubeCylinderHopper ||
                entityType == FacilityEntity.TypeName_DodgeBeam_DodgeBeam ||
                entityType == FacilityEntity.TypeName_DuctJoint_S_Curve ||
                entityType == FacilityEntity.TypeName_DuctJoint_S_Curve2 ||
                entityType == FacilityEntity.TypeName_DuctJoint_BumpHopper ||
                entityType == FacilityEntity.TypeName_DuctJoint_CubeCylinderBumpHopper ||
                entityType == FacilityEntity.TypeName_DuctJoint_CardboardRectElbow ||
                entityType == FacilityEntity.TypeName_DuctJoint_CardboardRectS_Curve ||
                entityType == FacilityEntity.TypeName_DuctJoint_CardboardRectBranch ||
                entityType == FacilityEntity.TypeName_DuctJoint_CardboardRectHopper ||
                entityType == FacilityEntity.TypeName_Chamber_CardboardChamber ||
                entityType == FacilityEntity.TypeName_Chamber_CardboardBox ||
                entityType == FacilityEntity.TypeName_DuctJoint_CardboardRectPolygonHopper ||
                entityType == FacilityEntity.TypeName_DuctJoint_CardboardRectFlange ||
                entityType == FacilityEntity.TypeName_DuctJoint_CardboardRectEdgeFlange ||
                entityType == FacilityEntity.TypeName_DuctJoint_CardboardCollar ||
                entityType == FacilityEntity.TypeName_Chamber_Chamber ||
                entityType == FacilityEntity.TypeName_Chamber_Box ||
                entityType == FacilityEntity.TypeName_Chamber_ConnectingDuct ||
                entityType == FacilityEntity.TypeName_SilentElbow_SilentElbow ||
                entityType == FacilityEntity.TypeName_Silencer_Silencer ||
                entityType == FacilityEntity.TypeName_Damper_Damper ||
                entityType == FacilityEntity.TypeName_AirVolume_VAV ||
                entityType == FacilityEntity.TypeName_AirVolume_CAV ||
                entityType == FacilityEntity.TypeName_Canvas_Canvas ||
                entityType == FacilityEntity.TypeName_Gasket_Gasket ||
                entityType == FacilityEntity.TypeName_DuctJoint_EdgeFlange ||
                entityType == FacilityEntity.TypeName_DuctJoint_EdgeWovenWire ||
                entityType == FacilityEntity.TypeName_Joint_AirVolumeMeasurementPort);
        }

        internal static bool IsSpiralDuctRoute(string entityType)
        {
            // Round duct route types; the ShortPipe entry overlaps with IsRectDuctRoute.
            return (entityType == FacilityEntity.TypeName_Pipe_SpiralDuct ||
                entityType == FacilityEntity.TypeName_Pipe_CircleDuct ||
                entityType == FacilityEntity.TypeName_Pipe_PipeDuct ||
                entityType == FacilityEntity.TypeName_Pipe_FlexibleDuct ||
                entityType == FacilityEntity.TypeName_ShortPipe_ShortPipe);
        }

        internal static bool IsSpiralDuctOther(string entityType)
        {
            // Round duct fittings and in-line parts; entries shared with IsRectDuctOther reach the
            // chained-size test in GetNumberingKind when the object is one of the in-line part
            // classes.
            return (entityType == FacilityEntity.TypeName_PipeBend_FlexibleDuctBend ||
                entityType == FacilityEntity.TypeName_Joint_SpiralDuctJoint ||
                entityType == FacilityEntity.TypeName_DuctJoint_CircleElbow ||
                entityType == FacilityEntity.TypeName_DuctJoint_CircleBranch ||
                entityType == FacilityEntity.TypeName_DuctJoint_CircleHopper ||
                entityType == FacilityEntity.TypeName_SilentElbow_SilentElbow ||
                entityType == FacilityEntity.TypeName_Silencer_Silencer ||
                entityType == FacilityEntity.TypeName_Damper_Damper ||
                entityType == FacilityEntity.TypeName_AirVolume_VAV ||
                entityType == FacilityEntity.TypeName_AirVolume_CAV ||
                entityType == FacilityEntity.TypeName_Canvas_Canvas ||
                entityType == FacilityEntity.TypeName_DuctJoint_EdgeWovenWire ||
                entityType == FacilityEntity.TypeName_Joint_PipeDuctJoint ||
                entityType == FacilityEntity.TypeName_Valve_PipeDuctDamper);
        }
        #endregion

        #region 番地ブロック生成関連メソッド

        /// <summary>
        /// 番地アイテム生成メソッド(個別番地のみ生成)
        /// </summary>
        /// <param name="database">対象Database</param>
        /// <param name="baseEntityKey">起点エンティティ識別子</param>
        /// <returns>NumberingItem</returns>
        public static NumberingItem CreateNumberingItem(Database database, EntityKey baseEntityKey)
        {
            // Builds a block for the Individual classification with the separate-by-number
            // argument set to true and returns only its first item, or null when no block could be
            // built.
            NumberingBlock numberingBlock = NumberingBlock.Create(
                    database, baseEntityKey,
                    NumberingClassification.Individual, true);

            return numberingBlock?.FirstItem;
        }

        /// <summary>
        /// 番地ブロック生成メソッド
        /// </summary>
        /// <param name="database">対象Database</param>
        /// <param name="baseEntityKey">起点エンティティ識別子</param>
        /// <param name="numberingClassification">番地区分</param>
        /// <returns>NumberingBlock</returns>
        public static NumberingBlock CreateNumberingBlock(Database database,
            EntityKey baseEntityKey, NumberingClassification numberingClassification, bool isSeparateByNumber)
        {
            // Passes all arguments straight to NumberingBlock.Create and returns its result, null
            // included.
            NumberingBlock numberingBlock = NumberingBlock.Create(
                    database, baseEntityKey, numberingClassification, isSeparateByNumber);

            return numberingBlock ?? null;
        }

        /// <summary>
        /// 番地辞書生成
        /// </summary>
        /// <param name="database">Database</param>
        /// <param name="numberingKind">番地種別</param>
        /// <param name="numberingClassification">番地区分</param>
        public static NumberingDictionary CreateNumberingDictionary(Database database, NumberingKind numberingKind,
            NumberingClassification numberingClassification)
        {
            // First pass: collects every entity of the requested kind that has a number in this
            // classification, mapping its entity key to its name-and-number pair.
            Dictionary<EntityKey, NumberingKey> numberingItems = new Dictionary<EntityKey, NumberingKey>();
            foreach (DbEntity entity in database.FindEntities(typeof(FacilityEntity)))
            {
                FacilityEntity facilityEntity = entity as FacilityEntity;
                if (facilityEntity == null)
                {
                    continue;
                }
                if (numberingKind != GetNumberingKind(facilityEntity))
                {
                    continue;
                }
                NumberingKey numberingKey = GetNumberingKey(entity, numberingClassification);
                if (numberingKey == null)
                {
                    continue;
                }

                EntityKey entityKey = entity.EntityKey;
                numberingItems[entityKey] = numberingKey;
            }

            // Second pass: each entity not yet visited seeds a block, and every key in that block
            // is marked visited so a connected group is built only once. Example: E1, E2 and E3
            // lie in one block; if E1 comes first its block covers all three, and E2 and E3 are
            // skipped.
            EntityKeySet visitedEntityKeySet = new EntityKeySet();
            NumberingDictionary numberingDictionary = new NumberingDictionary();
            foreach (EntityKey entityKey in numberingItems.Keys)
            {
                if (!visitedEntityKeySet.Contains(entityKey))
                {
                    NumberingBlock numberingBlock = NumberingBlock.Create(
                        database, entityKey, numberingClassification, true);

                    // A null block adds nothing and marks nothing visited; the entity can still be
                    // covered by a block seeded from another entity later.
                    if (numberingBlock != null)
                    {
                        // The block is filed under the seed entity's pair; the pairs of the other
                        // members are not consulted here.
                        numberingDictionary.AddBlock(numberingItems[entityKey], numberingBlock);
                        visitedEntityKeySet.AddRange(numberingBlock.EntityKeySet);
                    }
                }
            }

            return numberingDictionary;
        }

        #endregion
    }
}
