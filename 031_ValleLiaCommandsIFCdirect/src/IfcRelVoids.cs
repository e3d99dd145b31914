/*
 * Indexes openings, and the fixtures that fill them, by the host element they cut. Each host
 * element's P21ID maps to an IfcRelVoidsItems list that holds the host entity, its shapes and one
 * IfcRelVoidsItem per opening. A second map goes from an opening's P21ID to the IDs of the hosts
 * it is registered under. A lookup by opening ID follows that second map to the hosts, then
 * searches each host's list for the item whose opening or fixture entity has that ID.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;

namespace ValleLia.Commands.IFCdirect
{
    // IfcRelVoidsItem
    // 開口のインスタンスを追加する場合より柔軟に対応できるように独立したクラスとして作っておく
    public class IfcRelVoidsItem
    {
        /// <summary>
        /// Back reference to the owning host list. AddItemOfOpening reads the host entity's P21ID
        /// through it, so this field and its host entity must be set before the item is registered.
        /// </summary>
        public IfcRelVoidsItems ifcRelVoidsItems;

#region 開口情報

        public Boolean isCreateOpening;
        public IfcEntity ifcRelVoidsElement;
        public IfcEntity ifcOpeningEntity;
        public IfcShapeItems ifcOpeningShapeItems;

        #endregion

#region 建具情報

        public Boolean isCreateFixture;
        public IfcEntity ifcRelFillsElement;
        public IfcEntity ifcFixtureEntity;
        public Fixture FixtureEntity;
        public IfcShapeItems ifcFixtureShapeItems;

#endregion
    }

    // IfcRelVoidsItems
    // Wallの数だけのコレクション
    // ここだけのことを考えてクラス設計したためIfcRelVoidsItemごとに存在しているEntityを一つのWallにまとめる必要がある
    [DefaultMember("Item")]
    public class IfcRelVoidsItems : List<IfcRelVoidsItem>
    {
        public IfcEntity ifcArchitectureEntity;
        public IfcShapeItems ifcArchitectureShapeItems;

        /// <summary>
        /// Searches the list in order. For each item the opening entity's P21ID is compared before
        /// the fixture entity's, using ordinal string equality, and the first match ends the
        /// search. An item with a null entity on one side can match only on the other side. Returns
        /// false, with item null, when nothing matches.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetValue(String p21ID, ref IfcRelVoidsItem item)
        {
            item = null;
            IfcRelVoidsItem voids;
            IfcEntity ifcOpeningEntity;
            IfcEntity ifcFixtureEntity;

            foreach (IfcRelVoidsItem voids2 in this)
            {
                voids = voids2;
                ifcOpeningEntity = voids.ifcOpeningEntity;
                if (ifcOpeningEntity != null && p21ID == ifcOpeningEntity.P21ID)
                {
                    item = voids;
                    break;
                }
                ifcFixtureEntity = voids.ifcFixtureEntity;
                if (ifcFixtureEntity != null && p21ID == ifcFixtureEntity.P21ID)
                {
                    item = voids;
                    break;
                }
            }

            GC.KeepAlive(this);

            return (item != null);
        }

    }

    // IfcRelVoids
    // 開口関連のデータをまとめておくクラス
    // Wallの具体的データと開口情報は辞書型の配列IfcRelVoidsItemsに格納
    // 開口IDは、辞書型の配列dictionaryOfOpeningに格納
    public class IfcRelVoids
    {
        private Dictionary<String, IfcRelVoidsItems> dictionaryOfFrame; /* Key: ArchitectureのP21ID Value: IfcRelVoidsItems */
        private Dictionary<String, StringCollection> dictionaryOfOpening; /* Key: 開口のP21ID Value: List of ArchitectureのP21ID */

        public IfcRelVoids()
        {
            dictionaryOfFrame = new Dictionary<String, IfcRelVoidsItems>();
            dictionaryOfOpening = new Dictionary<String, StringCollection>();
        }

        /// <summary>
        /// Returns the live key view of the host map, so it shows later additions and Clear without
        /// being fetched again; the same holds for Values.
        /// </summary>
        public Dictionary<String, IfcRelVoidsItems>.KeyCollection Keys
        {
            get
            {
                Dictionary<String, IfcRelVoidsItems>.KeyCollection keys;
                keys = dictionaryOfFrame.Keys;
                GC.KeepAlive(this);
                return keys;
            }
        }

        public Dictionary<String, IfcRelVoidsItems>.ValueCollection Values
        {
            get
            {
                Dictionary<String, IfcRelVoidsItems>.ValueCollection values;
                values = dictionaryOfFrame.Values;
                GC.KeepAlive(this);
                return values;
            }
        }


        /// <summary>
        /// Empties both maps together, so no opening is left pointing to a host that no longer
        /// exists.
        /// </summary>
        public void Clear()
        {
            dictionaryOfFrame.Clear();
            dictionaryOfOpening.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Stores or replaces the list for a host ID, so a second call with the same ID drops the
        /// earlier list.
        /// </summary>
        public void AddItemOfFrame(String p21ID, IfcRelVoidsItems items)
        {
            dictionaryOfFrame[p21ID] = items;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds the item's host ID to the opening's host list, creating the list on first use and
        /// skipping a host that is already listed. For example, an opening cutting two walls ends
        /// up holding both wall IDs, each once. Only the host ID is stored, never the item itself.
        /// </summary>
        public void AddItemOfOpening(String p21ID, IfcRelVoidsItem item)
        {
            StringCollection itemArray = null;
            if (dictionaryOfOpening.TryGetValue(p21ID, out itemArray) == false)
            {
                itemArray = new StringCollection();
                dictionaryOfOpening[p21ID] = itemArray;
            }
            String key = item.ifcRelVoidsItems.ifcArchitectureEntity.P21ID;
            if (itemArray.Contains(key) == false)
            {
                itemArray.Add(key);
            }

            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetValueOfFrame(String p21ID, ref IfcRelVoidsItems items)
        {
            Boolean result = dictionaryOfFrame.TryGetValue(p21ID, out items);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns false, with itemList null, only when the opening ID was never registered.
        /// Otherwise it returns true with a new list that holds, for each listed host, the first
        /// item in that host's list whose opening or fixture ID equals p21ID. Hosts missing from
        /// the frame map, or holding no match, add nothing, so the list can be empty while the
        /// result is true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean TryGetValueOfOpening(String p21ID, ref List<IfcRelVoidsItem> itemList)
        {
            itemList = null;
            IfcRelVoidsItems items = null;
            IfcRelVoidsItem item = null;
            StringCollection itemArray = null;
            if (dictionaryOfOpening.TryGetValue(p21ID, out itemArray))
            {
                itemList = new List<IfcRelVoidsItem>();
                foreach (String key in itemArray)
                {
                    items = null;
                    item = null;
                    if (dictionaryOfFrame.TryGetValue(key, out items) == true && items.TryGetValue(p21ID, ref item) == true)
                    {
                        itemList.Add(item);
                    }
                }
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
    }
}
