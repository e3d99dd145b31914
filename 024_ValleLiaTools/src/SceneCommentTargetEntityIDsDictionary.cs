/*
 * Groups entity IDs by an external ID. Each external ID maps to a SceneCommentTargetEntityIDs that
 * is created on the first Add for that ID. Contains searches every inner list of one external ID.
 * ToEnternalEntityPairs flattens all groups into (external ID, entity ID) pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
    /// <summary>
    /// シーンコメントの参照対象となるエンティティ情報。
    /// </summary>
    public class SceneCommentTargetEntityIDsDictionary
    {
        /// <summary>
        /// シーンコメントのリストが格納されたコレクションへの参照を保持する。
        /// </summary>
        private Dictionary<uint, SceneCommentTargetEntityIDs> container;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public SceneCommentTargetEntityIDsDictionary()
        {
            this.container = new Dictionary<uint, SceneCommentTargetEntityIDs>();
        }

        #region メソッド

        /// <summary>
        /// 追加を行う。
        /// </summary>
        /// <param name="externalID">外部IDを指定する。</param>
        /// <param name="entityID">エンティティIDを指定する。</param>
        public void Add(uint externalID, uint entityID)
        {
            // The group is created on first use, so an external ID never needs to be registered
            // before Add.
            if (!this.container.ContainsKey(externalID))
            {
                var commentSet = new SceneCommentTargetEntityIDs();
                this.container.Add(externalID, commentSet);
            }
            this.container[externalID].Add(entityID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 追加を行う。
        /// </summary>
        /// <param name="externalID">外部IDを指定する。</param>
        /// <param name="entityIDs">エンティティIDのリストを指定する。</param>
        public void Add(uint externalID, List<uint> entityIDs)
        {
            // Same as the single-ID Add, except the whole list becomes one inner list.
            if (!this.container.ContainsKey(externalID))
            {
                var commentSet = new SceneCommentTargetEntityIDs();
                this.container.Add(externalID, commentSet);
            }
            this.container[externalID].Add(entityIDs);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 外部IDとエンティティIDの組が含まれているかを判定する。
        /// </summary>
        /// <param name="externalID">外部IDを指定する。</param>
        /// <param name="entityID">エンティティIDを指定する。</param>
        /// <returns>含まれていれば、trueを返す。</returns>
        public bool Contains(uint externalID, uint entityID)
        {
            // An unknown external ID gives false without creating a group.
            if (!this.container.ContainsKey(externalID))
            {
                GC.KeepAlive(this);
                return false;
            }

            var entities = this.container[externalID];
            // The foreach casts each enumerated object to List<uint>, which is what
            // SceneCommentTargetEntityIDs stores. The search stops at the first inner list that
            // holds entityID.
            foreach (List<uint> entityIDs in entities)
            {
                if (entityIDs.Contains(entityID))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// シーンコメントの参照対象となるエンティティ情報を外部エンティティIDの組[リスト]に変換する。
        /// </summary>
        /// <returns>外部エンティティIDの組[リスト]を返す。</returns>
        public UInt32PairList ToEnternalEntityPairs()
        {
            var result = new UInt32PairList();

            // Pairs come out per external ID, then per inner list, then per entity ID, and
            // duplicates are kept: adding (1, 4) twice passes (1, 4) to result.Add twice.
            foreach (var externalID in this.container.Keys)
            {
                var entities = this.container[externalID];
                foreach (List<uint> entityIDs in entities)
                {
                    foreach (var entityID in entityIDs)
                    {
                        result.Add(externalID, entityID);
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        #endregion
    }
}
