/*
 * Wraps one facility entity from the database as a pipe cap entry for fabrication numbering, and
 * holds connection state that the numbering process fills in later. Create looks the entity up by
 * key and attaches it, and ItemKey and EntityKeySet both report that single entity's key. The two
 * connect-info slots and the first-cap flag stay null or false until their setters run, and the
 * matching properties return whatever was last stored. IsDuplicateAttributeOnly runs the base
 * comparison only for caps that share a PartsID.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// NumberingPipeCapItemです。
    /// </summary>
    public class NumberingPipeCapItem : NumberingPipeJointBaseItem, INumberingCap
    {
        #region メンバ変数

        /// <summary>
        /// ライン始点側のEndかの判定フラグです。
        /// </summary>
        private bool isFirstCap = false;

        /// <summary>
        /// ConnectInfo。
        /// </summary>
        private NumberingConnectInfo connectInfo = null;

        /// <summary>
        /// ライン始点側のEndの場合に、親とのConnectInfo。
        /// </summary>
        private NumberingConnectInfo parentConnectInfoForFirstCap = null;
        #endregion メンバ変数

        #region 静的メソッド

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        /// <param name="database">データベースです。</param>
        /// <param name="entityKey">アイテムの形状KEYです。</param>
        /// <returns>インスタンスです。</returns>
        public static NumberingPipeCapItem Create(Database database, EntityKey entityKey)
        {
            // The as-cast yields null both when the lookup finds nothing and when it finds an
            // entity that is not a FacilityEntity, so both cases end in the null return.
            FacilityEntity source = database.FindEntity(entityKey) as FacilityEntity;
            if (source == null)
            {
                return null;
            }

            // The instance comes from the parameterless constructor and gets its entity
            // afterwards. The other members read sourceEntity without a null check, so it must be
            // set before they are used.
            NumberingPipeCapItem ret = new NumberingPipeCapItem();
            ret.sourceEntity = source;

            return ret;
        }

        #endregion 静的メソッド

        #region プロパティ

        /// <summary>
        /// ConnectInfoを取得します
        /// </summary>
        public virtual NumberingConnectInfo ConnectInfo
        {
            get
            {
                return this.connectInfo;
            }
        }

        /// <summary>
        /// ライン始点側のEndの場合に、親とのConnectInfoを取得します
        /// </summary>
        public virtual NumberingConnectInfo ParentConnectInfoForFirstCap
        {
            get
            {
                return this.parentConnectInfoForFirstCap;
            }
        }

        /// <summary>
        /// ライン始点側のEndかを取得します。
        /// </summary>
        public virtual bool IsFirstCap
        {
            get
            {
                return this.isFirstCap;
            }
        }
        #endregion プロパティ

        #region ItemKey

        /// <summary>
        /// ItemKeyを取得します。
        /// </summary>
        public override EntityKey ItemKey
        {
            get
            {
                EntityKey ret = this.sourceEntity.EntityKey;

                return ret;
            }
        }

        #endregion ItemKey

        #region EntityKeySet

        /// <summary>
        /// EntityKeySetを取得します。
        /// </summary>
        public override EntityKeySet EntityKeySet
        {
            get
            {
                // A new set holding exactly one key is built on every read, so a caller that adds
                // to the returned set does not change what the next read returns.
                EntityKeySet ret = new EntityKeySet();

                EntityKey entityKey = this.sourceEntity.EntityKey;
                ret.Add(entityKey);

                return ret;
            }
        }

        #endregion EntityKeySet

        #region メソッド
        /// <summary>
        /// ConnectInfoを設定します。
        /// </summary>
        /// <param name="numberingConnectInfo">NumberingConnectInfoです。</param>
        public virtual void SetConnectInfo(NumberingConnectInfo numberingConnectInfo)
        {
            this.connectInfo = numberingConnectInfo;
        }

        /// <summary>
        /// ライン始点側のEndの場合に、親とのConnectInfoを設定します。
        /// </summary>
        /// <param name="numberingConnectInfo">NumberingConnectInfoです。</param>
        public virtual void SetParentConnectInfoForFirstCap(NumberingConnectInfo numberingConnectInfo)
        {
            // This slot is kept apart from the one stored by SetConnectInfo, so a first cap can
            // carry both its own connection and its connection to the parent.
            this.parentConnectInfoForFirstCap = numberingConnectInfo;
        }

        /// <summary>
        /// ライン始点側のEndとして、設定します。
        /// </summary>
        public virtual void SetFirstCap()
        {
            // The flag can only be turned on, because no member here sets it back to false, so
            // once called the instance reports IsFirstCap as true for good.
            this.isFirstCap = true;
        }

        /// <summary>
        /// 同じ部品かを判定します。
        /// </summary>
        /// <param name="numberingClassification">NumberingClassificationです。</param>
        /// <param name="otherNumberingItem">比較対象のNumberingItemです。</param>
        /// <returns>true:同じ部品 false:同じ部品でない</returns>
        public override bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification, NumberingItem otherNumberingItem)
        {
            // A null argument, or anything that is not a NumberingPipeCapItem or a subclass of it,
            // is rejected here. For example, comparing a cap with an elbow returns false without
            // reading either PartsID.
            NumberingPipeCapItem item = otherNumberingItem as NumberingPipeCapItem;
            if (item == null)
            {
                return false;
            }

            FacilityEntity thisEntity = this.sourceEntity;
            FacilityEntity thatEntity = item.sourceEntity;
            // Two caps with different PartsID values are never duplicates, whatever their other
            // attributes are, and the base comparison is reached only when the identifiers are
            // equal.
            if (thisEntity.PartsID != thatEntity.PartsID)
            {
                return false;
            }

            bool ret = base.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem);

            return ret;
        }

        #endregion メソッド

         /// <summary>
        /// 部品ブロック／部品製作リストの図番を取得する設定が有効かどうかを取得します。
        /// </summary>
        public override bool EnabledBlockFittingName
        {
            // Fixed at true for caps.
            get { return true; }
        }

    }
}
