/*
 * Holds outline view settings: a category display order, a user-defined order list and the set of
 * expanded node keys. The constructor builds the order once from a fixed list of category keys and
 * the index AggregateInfos gives each. Load and Save move the custom order and the expanded nodes
 * to and from a SettingsProvider under names built from a caller-given prefix, as a count entry
 * followed by numbered entries, so both must be called with the same prefix. The selected, first
 * and last node keys and the category key list are excluded from serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
    [Serializable]
    public class PartsOutlineSettings
    {
        [NonSerialized]
        List<string> categoryKeys;

        /// <summary>
        /// Returns the live list, so a caller's changes change this object's order.
        /// </summary>
        public List<string> CategoryOrders { get { return this.order; } }

        List<string> order = new List<string>();

        /// <summary>
        /// The setter copies the given items into the existing list instead of keeping the caller's
        /// list; a null value makes AddRange throw.
        /// </summary>
        public List<string> CustomOrderKeyList
        {
            get { return this.customOrderKeyList; }
            set
            {
                this.customOrderKeyList.Clear();
                this.customOrderKeyList.AddRange(value);
            }
        }
        List<string> customOrderKeyList = new List<string>();

        HashSet<string> expandNodeKeys;

        [NonSerialized]
        public string SelectedNodeKey;

        [NonSerialized]
        public string FirstNodeKey;

        [NonSerialized]
        public string LastNodeKey;

        /// <summary>
        /// With null aggregateInfos the category order stays empty.
        /// </summary>
        public PartsOutlineSettings(AggregateInfos aggregateInfos)
        {
            this.categoryKeys = new List<string>
            {
                // カテゴリキー
                // ソート順はAggregateInfos参照
                "Generator",     //0
                "CoolingTower",  //1
				"Fan",           //2
				"Pump",          //3
				"Mount",         //4
				"AHU",           //5
				"FCU",           //6
				"PAC",           //7
				"Tank",          //8
				"Sanitary",      //9
				"CollectingPipe",//10
				"WaterParts",    //11
				"HotWaterHeater",//12
				"DrainParts", //13
				"GasParts",      //14
				"GasMeter",      //15
				"FireParts", //16
				"Filtration", //17
				"Header",	//18
                "Luminaire",     //19
				"Outlet",        //20
				"Switch",        //21
				"ElectricalAppliances",	//22
				"Switchboard",	//23
				"Transformer",	//24
				"ElectricGenerator",	//25
				"MachineFoundation",	//26
				"Support",		//27
				"HangerBolt",	//28
				"MeterUnit",	//29
				"FireAlarmSystem",	//30
				"Speaker",		//31
				"RefrigerantPipeRack",	//32
				"PipeCover",	//33
				"PipeTrap",	//34
				"DiffuserCircle",	//35
				"DiffuserSquare",	//36
				"Etc",			//37
            };

            this.customOrderKeyList = new List<string>();

            if(aggregateInfos != null)
                this.InitializeOrder(aggregateInfos);
            this.expandNodeKeys = new HashSet<string>();
        }

        /// <summary>
        /// Asks AggregateInfos for each key's index, then lists the keys from the lowest to the
        /// highest index, skipping indexes with no key. When two keys get the same index the later
        /// key replaces the earlier: Generator 2, CoolingTower 0, Fan 2 gives the order
        /// CoolingTower, Fan.
        /// </summary>
        private void InitializeOrder(AggregateInfos aggregateInfos)
        {
            this.customOrderKeyList.Clear();
            this.order.Clear();

            var keyDict = new Dictionary<int, string>();
            int start = -1;
            int end = -1;

            foreach (var key in this.categoryKeys)
            {
                int index = aggregateInfos.GetOrderIndex(key);
                keyDict[index] = key;
                if(start < 0 || index < start)
                    start = index;
                if( end < 0 || index > end)
                    end = index;
            }

            // The order stays empty when either bound ends negative.
            if (start < 0 || end < 0)
                return;

            for (int index = start; index <= end; index++)
            {
                string key = null;
                if( keyDict.TryGetValue(index, out key) )
                    this.order.Add(key);
            }
        }

        /// <summary>
        /// Reads each count entry, then that many numbered entries; a missing count leaves 0 and
        /// nothing is read. Empty names are skipped. The custom order list is cleared first, but
        /// expanded keys are merged into the set already held, with duplicates ignored.
        /// </summary>
        public void Load(SettingsProvider settings, string key)
        {
            int cnt;
            int i;
            string orderKey;
            string nodeKey;

            orderKey = null;
            nodeKey = null;

            this.customOrderKeyList.Clear();
            cnt = 0;
            settings.GetValue(key + "CustomOrderKeyList.Count", ref cnt);

            for ( i = 0; i < cnt; i++ )
            {
                orderKey = "";
                string nodeKeyKey;
                nodeKeyKey = key + "CustomOrderKeyList." + i;
                settings.GetValue(nodeKeyKey, ref orderKey);

                var customKey = orderKey;
                if (!string.IsNullOrEmpty(customKey))
                {
                    if (this.customOrderKeyList == null)
                        this.customOrderKeyList = new List<string>();
                    this.customOrderKeyList.Add(customKey);
                }
            }

            cnt = 0;
            settings.GetValue(key + "ExpandNode.Count", ref cnt);
            for (var ix = 0; ix < cnt; ix++)
            {
                nodeKey = "";
                settings.GetValue(key + "ExpandNode." + ix + ".Key", ref nodeKey);

                var n = nodeKey;
                if (!string.IsNullOrEmpty(n) && !this.expandNodeKeys.Contains(n))
                {
                    this.expandNodeKeys.Add(n);
                }
            }
        }

        /// <summary>
        /// Removes any CategorySortOrder entry for each current category, then writes the custom
        /// order with its count or, when the list is empty, removes every entry under that prefix.
        /// Expanded nodes are always written with their count, even when it is zero.
        /// </summary>
        public void Save(SettingsProvider settings, string key)
        {
            foreach (var o in this.order)
            {
                var orderKey = key + "CategorySortOrder." + o;
                if (settings.ContainsKey(orderKey))
                    settings.Remove(orderKey);
            }

            if (this.customOrderKeyList != null && this.customOrderKeyList.Count > 0)
            {
                var cnt = this.customOrderKeyList.Count;
                settings.SetValue(key + "CustomOrderKeyList.Count", cnt);

                var i = 0;
                foreach (var c in this.customOrderKeyList)
                {
                    settings.SetValue(key + "CustomOrderKeyList." + i, c);
                    i++;
                }
            }
            else
            {
                settings.RemoveStartsWith(key + "CustomOrderKeyList.");
            }

            var cntExpand = this.expandNodeKeys.Count;
            settings.SetValue(key + "ExpandNode.Count", cntExpand);

            int ix = 0;
            foreach (var n in this.expandNodeKeys)
            {
                settings.SetValue(key + "ExpandNode." + ix + ".Key", n);
                ix++;
            }
        }

        /// <summary>
        /// Replaces the set with the given keys; duplicates in the list appear once.
        /// </summary>
        public void SetExpandNodes(System.Collections.Generic.List<string> list)
        {
            this.expandNodeKeys.Clear();
            foreach(var key in list)
            {
                if (!this.expandNodeKeys.Contains(key))
                    this.expandNodeKeys.Add(key);
            }
        }

        public bool IsExpand(string nodeKey)
        {
            return this.expandNodeKeys.Contains(nodeKey);
        }

        /// <summary>
        /// Copies the order, the custom list, the expanded keys and the first and selected node
        /// keys; LastNodeKey and the category key list keep their current values. The custom list
        /// becomes a new list, so later edits to either object's list leave the other's alone.
        /// </summary>
        public void Copy(PartsOutlineSettings source)
        {
            this.order.Clear();
            this.order.AddRange(source.order);

            this.customOrderKeyList = new List<string>(source.customOrderKeyList);

            this.expandNodeKeys.Clear();
            foreach(var key in source.expandNodeKeys)
            {
                this.expandNodeKeys.Add(key);
            }

            this.FirstNodeKey = source.FirstNodeKey;
            this.SelectedNodeKey = source.SelectedNodeKey;
        }
    }
}
