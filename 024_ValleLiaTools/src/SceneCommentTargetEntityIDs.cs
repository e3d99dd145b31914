/*
 * Keeps entity IDs as a list of lists, where each Add call appends one new inner list. It exposes
 * them through a non-generic enumerator that yields each inner list as an object.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace ValleLia.Tools
{
    /// <summary>
    /// シーンコメントの参照対象となるエンティティIDのリストのリスト。
    /// </summary>
    public class SceneCommentTargetEntityIDs
    {
        /// <summary>
        /// シーンコメントの参照対象となるエンティティIDのリスト。
        /// </summary>
        private List<List<uint>> entities;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public SceneCommentTargetEntityIDs()
        {
            this.entities = new List<List<uint>>();
        }

        #region メソッド

        /// <summary>
        /// 追加を行う。
        /// </summary>
        /// <param name="entityID">エンティティIDを指定する。</param>
        public void Add(uint entityID)
        {
            // A single ID becomes its own one-element list, so Add(5) then Add(7) gives two inner
            // lists.
            var iList = new List<uint>();
            iList.Add(entityID);
            this.entities.Add(iList);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 追加を行う。
        /// </summary>
        /// <param name="entityIDs">エンティティIDのリストを指定する。</param>
        public void Add(List<uint> entityIDs)
        {
            // The elements are copied into a new list, so later changes to entityIDs do not affect
            // this object; entityIDs must not be null.
            this.entities.Add(new List<uint>(entityIDs));
            GC.KeepAlive(this);
        }

        #endregion

        #region 列挙

        /// <summary>
        /// エンティティIDのリストをすべて列挙する。
        /// </summary>
        /// <returns>エンティティIDのリストを列挙できる列挙子を返す。</returns>
        public IEnumerator GetEnumerator()
        {
            var result = this.entities.GetEnumerator();
            GC.KeepAlive(this);
            return result;
        }

        #endregion
    }
}
