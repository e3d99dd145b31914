/*
 * Represents a spiral duct cap as a counting item. It keeps three values that callers set after
 * Create: a connect info, a parent-side connect info used when the route starts at a cap, and a
 * flag marking that start. The name and abbreviation prefer the design symbol name, and fall back
 * to the "名称" parameter when that name is null or empty. Two caps count as duplicates only when
 * they share a PartsID and the inherited attribute check also agrees.
 */
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// スパイラルダクトのキャップの集計アイテムクラス
    /// </summary>
    public class NumberingSpiralDuctCapItem : NumberingSpiralDuctJointBaseItem, INumberingCap
    {
        //---------------------------------------------------------------------
        // member variables
        //---------------------------------------------------------------------

        /// <summary>
        /// 起点をキャップとするならtrue
        /// </summary>
        bool isFirstCap;

        /// <summary>
        /// 継手情報
        /// </summary>
        NumberingConnectInfo connectInfo;

        /// <summary>
        /// 起点がキャップの場合の親方向の継手情報
        /// </summary>
        NumberingConnectInfo parentConnectInfoForFirstCap;

        /// <summary>
        /// インスタンスを作成する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="entityKey">エンティティキー</param>
        /// <returns>作成したインスタンスが返却される</returns>
        public static NumberingSpiralDuctCapItem Create(Database database, EntityKey entityKey)
        {
            // A key that does not resolve to a FacilityEntity gives null.
            FacilityEntity entity = database.FindEntity(entityKey) as FacilityEntity;
            if (entity == null)
            {
                return null;
            }
            NumberingSpiralDuctCapItem newItem = new NumberingSpiralDuctCapItem();
            // Every property of this class and of the joint base class reads sourceEntity.
            newItem.sourceEntity = entity;
            return newItem;
        }
        /// <summary>
        /// 継手情報
        /// </summary>
        public virtual NumberingConnectInfo ConnectInfo
        {
            get
            {
                // Null until SetConnectInfo is called.
                return connectInfo;
            }
        }
        /// <summary>
        /// 起点がキャップの場合の親方向の継手情報
        /// </summary>
        public virtual NumberingConnectInfo ParentConnectInfoForFirstCap
        {
            get
            {
                // Null until SetParentConnectInfoForFirstCap is called. It has meaning only for a
                // cap that starts the route.
                return parentConnectInfoForFirstCap;
            }
        }
        /// <summary>
        /// 起点をキャップとするならtrue
        /// </summary>
        public virtual bool IsFirstCap
        {
            get
            {
                // False by default. Only SetFirstCap changes it, and nothing here sets it back.
                return isFirstCap;
            }
        }
        /// <summary>
        /// 名称
        /// </summary>
        public override string Name
        {
            get
            {
                // The name is the abbreviation.
                return Abbreviation;
            }
        }
        /// <summary>
        /// 略号
        /// </summary>
        public override string Abbreviation
        {
            get
            {
                // The design symbol name wins whenever it is non-empty.
                string result = sourceEntity.DesignSymbolName;
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
                // Fallback for caps with no design symbol name: the entity's "名称" parameter.
                return sourceEntity.GetParameter("名称");
            }
        }
        /// <summary>
        /// 配管ルートの集計対象エンティティのエンティティキー
        /// </summary>
        public override EntityKey ItemKey
        {
            get
            {
                // A cap stands for exactly one entity, so its own key is the item key.
                return sourceEntity.EntityKey;
            }
        }
        /// <summary>
        /// 配管ルートを構成するエンティティのエンティティキーのリスト
        /// </summary>
        public override EntityKeySet EntityKeySet
        {
            get
            {
                // A new set holding only the cap's key is built on each read.
                EntityKeySet entityKeySet = new EntityKeySet();
                entityKeySet.Add(sourceEntity.EntityKey);
                return entityKeySet;
            }
        }
        /// <summary>
        /// 継手情報を設定する
        /// </summary>
        /// <param name="numberingConnectInfo">継手情報</param>
        public virtual void SetConnectInfo(NumberingConnectInfo numberingConnectInfo)
        {
            // Overwrites any earlier value; null is stored as given.
            connectInfo = numberingConnectInfo;
        }
        /// <summary>
        /// 起点がキャップの場合の親方向の継手情報を設定する
        /// </summary>
        /// <param name="numberingConnectInfo">起点がキャップの場合の親方向の継手情報</param>
        public virtual void SetParentConnectInfoForFirstCap(NumberingConnectInfo numberingConnectInfo)
        {
            // Overwrites any earlier value.
            parentConnectInfoForFirstCap = numberingConnectInfo;
        }
        /// <summary>
        /// 起点をキャップとする
        /// </summary>
        public virtual void SetFirstCap()
        {
            // One-way switch: once set, the cap stays marked as the route start.
            isFirstCap = true;
        }
        /// <summary>
        /// 判定属性値のみをチェックして重複判定を判定する
        /// </summary>
        /// <param name="numberingClassification">集計分類</param>
        /// <param name="otherNumberingItem">比較対象とする集計アイテム</param>
        /// <returns>重複している場合にはtrueが返却される</returns>
        public override bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification, NumberingItem otherNumberingItem)
        {
            // Only another cap can be a duplicate; other item types and null return false.
            NumberingSpiralDuctCapItem otherItem = otherNumberingItem as NumberingSpiralDuctCapItem;
            if (otherItem == null)
            {
                return false;
            }
            // Caps with different PartsID values never match, whatever their other attributes.
            if (this.sourceEntity.PartsID != otherItem.sourceEntity.PartsID)
            {
                return false;
            }
            // With matching PartsID, the inherited attribute comparison gives the final answer.
            return base.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem);
        }
    }
}
