/*
 * Defines the base for duct route items, adding a straight-run total length, a unit weight and a
 * notes list to NumberingRectDuctItem. The defaults here return 0, 0 and a new empty list. A
 * subclass that does not override them therefore reports no length, no weight and no notes.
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
    /// ダクトルートのItem
    /// </summary>
    public abstract class NumberingRectDuctRouteBaseItem : NumberingRectDuctItem
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumberingRectDuctRouteBaseItem()
        {
        }

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// 直管部の総延長
        /// </summary>
        public virtual Double LengthRealLines
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// 単位重量を返す
        /// </summary>
        public virtual Double UnitWeight
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// ノートを取得して返す
        /// </summary>
        public virtual List<String> GetNotes(Database database)
        {
            // A fresh list is built on each call, so a caller that adds to it does not affect
            // later calls.
            return new List<string>();
        }

        #endregion パブリックメソッド
    }
}
