/*
 * Serves as the shared base for rectangular duct numbering items. Each item wraps a
 * FabricateDuctUnit held in a protected field, and both the duplicate checks and the pressure,
 * method, material and thickness getters read through that unit. The static CreateItem factory
 * looks up a facility entity in the database. It then picks the concrete item subclass from the
 * entity's route flag, the first letter of its parts shape type and its runtime type. Callers
 * therefore get a NumberingRectDuctItem without knowing which kind of duct part it is.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// ダクトのアイテム
    /// </summary>
    public abstract class NumberingRectDuctItem : NumberingItem
    {
        #region フィールド

        /// <summary>
        /// ダクトユニット
        /// </summary>
        protected FabricateDuctUnit fabricateDuctUnit;

        #endregion フィールド

        #region プロパティ

        /// <summary>
        /// 名称を返す
        /// </summary>
        public abstract String Name { get; }

        /// <summary>
        /// ベースの床プロパティ名を返す
        /// </summary>
        public abstract String BaseFloorName { get; }

        /// <summary>
        /// サイズ文字を返す
        /// </summary>
        public abstract string SizeText { get; }

        /// <summary>
        /// 用途名
        /// </summary>
        public abstract String PurposeName { get; }

        /// <summary>
        /// 必要物資の「Ｆ」の値を返す
        /// </summary>
        /// <remarks>
        /// 直管シールの必要数量取得で使用する
        /// </remarks>
        public abstract double FlangeSize { get; }

        #endregion プロパティ

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumberingRectDuctItem()
        {
        }

        #endregion コンストラクタ

        #region パブリックメソッド

        /// <summary>
        /// 重複してんなじゃねえか処理を回転付きで行う
        /// </summary>
        public override bool IsDuplicateFreeAdjustAngle(NumberingClassification numberingClassification, Point selfToBaseOffset, Matrix selfToPlaneMatrix, NumberingItem otherNumberingItem,
            Point otherToBaseOffset, Matrix otherToPlaneMatrix, List<Matrix> resultAdjustRotateMatrixList, NumberingDebugNotDuplicateDetailInfos debugNotDuplicateDetailInfos)
        {
            // Two items count as duplicates only when both are rect duct items and both carry a
            // unit. The answer then comes solely from FabricateDuctUnit.IsEquals, and nothing is
            // added to resultAdjustRotateMatrixList.
            var fabricateDuctUnit = this.fabricateDuctUnit;
            if (fabricateDuctUnit == null)
            {
                return false;
            }

            // An item of any other type, or null, fails the as-cast and is never a duplicate of a
            // duct item.
            var castOtherNumberingItem = otherNumberingItem as NumberingRectDuctItem;
            if (castOtherNumberingItem == null)
            {
                return false;
            }

            var otherFabricateDuctUnit = castOtherNumberingItem.fabricateDuctUnit;
            if (otherFabricateDuctUnit == null)
            {
                return false;
            }

            return fabricateDuctUnit.IsEquals(otherFabricateDuctUnit);
        }

        /// <summary>
        /// 重複してんなじゃねえか処理を回転ロック付きで行う
        /// </summary>
        public override bool IsDuplicateLockAdjustAngle(NumberingClassification numberingClassification, Point selfToBaseOffset, Matrix selfToPlaneMatrix, NumberingItem otherNumberingItem,
            Point otherToBaseOffset, Matrix otherToPlaneMatrix, Matrix adjustRotateMatrix, NumberingDebugNotDuplicateDetailInfos debugNotDuplicateDetailInfos)
        {
            // This is the same test as IsDuplicateFreeAdjustAngle. The given adjustRotateMatrix
            // does not change the outcome, which depends only on both units being present and
            // equal by IsEquals.
            var fabricateDuctUnit = this.fabricateDuctUnit;
            if (fabricateDuctUnit == null)
            {
                return false;
            }

            var castOtherNumberingItem = otherNumberingItem as NumberingRectDuctItem;
            if (castOtherNumberingItem == null)
            {
                return false;
            }

            var otherFabricateDuctUnit = castOtherNumberingItem.fabricateDuctUnit;
            if (otherFabricateDuctUnit == null)
            {
                return false;
            }

            return fabricateDuctUnit.IsEquals(otherFabricateDuctUnit);
        }

        /// <summary>
        /// 風圧クラスを返す
        /// </summary>
        public virtual String Pressure
        {
            get
            {
                // This getter and the ones below read straight through to the unit, so
                // fabricateDuctUnit must already be set. The duplicate checks above, by contrast,
                // test the unit for null before using it.
                return this.fabricateDuctUnit.DuctPressure;
            }
        }

        /// <summary>
        /// 加工方法を返す
        /// </summary>
        public virtual String Method
        {
            get
            {
                return this.fabricateDuctUnit.DuctMethod;
            }
        }

        /// <summary>
        /// 材質を返す
        /// </summary>
        public virtual String Material
        {
            get
            {
                return this.fabricateDuctUnit.DuctMaterial;
            }
        }

        /// <summary>
        /// 板厚を返す
        /// </summary>
        public virtual Double Thickness
        {
            get
            {
                return this.fabricateDuctUnit.DuctThickness;
            }
        }

        /// <summary>
        /// アイテムを返す
        /// </summary>
        public static NumberingRectDuctItem CreateItem(Database database, EntityKey entityKey, NumberingClassification numberingClassification)
        {
            // A key that is missing or is not a FacilityEntity yields null. So does any entity
            // that none of the branches below recognises.
            var facilityEntity = database.FindEntity(entityKey) as FacilityEntity;
            if (facilityEntity == null)
            {
                return null;
            }

            // Routes are checked first, so a route entity becomes a route item whatever its shape
            // type is.
            if (facilityEntity.IsRoute() == true)
            {
                return NumberingRectDuctRouteItem.Create(database, entityKey);
            }

            // 種別コードを取得
            var shapeType = facilityEntity.PartsShapeType;
            if (!String.IsNullOrEmpty(shapeType))
            {
                // Prefix S or B covers dampers, gaskets and hoppers. Within it the type tests run
                // in order, so a Damper never reaches the Gasket check. Air volume parts are given
                // the damper item class too.
                if (shapeType.StartsWith("S") || shapeType.StartsWith("B"))
                {
                    if (typeof(Damper).IsInstanceOfType(facilityEntity))
                    {
                        return NumberingRectDuctDamperItem.Create(database, entityKey);
                    }

                    if (typeof(AirVolume).IsInstanceOfType(facilityEntity))
                    {
                        return NumberingRectDuctDamperItem.Create(database, entityKey);
                    }

                    // パッキン
                    if (typeof(Gasket).IsInstanceOfType(facilityEntity))
                    {
                        return NumberingRectDuctGasketItem.Create(database, entityKey);
                    }

                    // An S or B part that is none of those types, and whose 動作タイプ property equals
                    // Wedge, becomes a bump hopper. Every other S or B part falls to the plain
                    // hopper item.
                    if (facilityEntity.GetPropertyValue("動作タイプ") == "Wedge")
                    {
                        return NumberingRectDuctBumpHopperItem.Create(database, entityKey);
                    }

                    return NumberingRectDuctHopperItem.Create(database, entityKey);
                }

                // The remaining prefixes map to one class each: C gives an edge flange, L an elbow
                // and X a cross. T, Y and W all produce the same tee item.
                if (shapeType.StartsWith("C"))
                {
                    return NumberingRectDuctEdgeFlangeItem.Create(database, entityKey);
                }

                if (shapeType.StartsWith("L"))
                {
                    return NumberingRectDuctElbowItem.Create(database, entityKey);
                }

                if (shapeType.StartsWith("T") || shapeType.StartsWith("Y") || shapeType.StartsWith("W"))
                {
                    return NumberingRectDuctTeeItem.Create(database, entityKey);
                }

                if (shapeType.StartsWith("X"))
                {
                    return NumberingRectDuctCrossItem.Create(database, entityKey);
                }
            }
            // Chamber is tested only after every prefix check has failed. It therefore applies to
            // chambers whose shape type is empty or starts with a letter that none of the checks
            // above matches.
            if (typeof(Chamber).IsInstanceOfType(facilityEntity))
            {
                return NumberingRectDuctChamberItem.Create(database, entityKey);
            }
            return null;
        }

        #endregion パブリックメソッド
    }
}
