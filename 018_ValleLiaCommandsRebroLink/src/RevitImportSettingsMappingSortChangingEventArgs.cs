/*
 * Event arguments raised before the sort directions of the import-settings mapping change. They
 * carry the directions keyed by string and a Cancel flag that handlers can set.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.RebroLink
{
    public class RevitImportSettingsMappingSortChangingEventArgs : EventArgs
    {
        private Dictionary<string, string> sortDirections;
        public bool Cancel;

        /// <summary>
        /// 並べ替えの方向が変化する前のイベントの引数クラスのコンストラクタ
        /// </summary>
        /// <param name="sortDirections"></param>
        public RevitImportSettingsMappingSortChangingEventArgs(Dictionary<string, string> sortDirections)
        {
            // The dictionary is stored by reference, so handlers see and can change the caller's
            // own instance.
            this.sortDirections = sortDirections;
        }

        /// <summary> 
        /// 並べ替えの方向を取得する 
        /// </summary> 
        public Dictionary<string, string> SortDirections
        {
            get { return sortDirections; }
        }
    }
}
