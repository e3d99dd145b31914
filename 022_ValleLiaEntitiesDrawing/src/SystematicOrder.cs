/*
 * Holds six separate ordered lists of strings for a drawing entity and carries them through the
 * base entity's clone, copy, read and write steps. Each list is a private array that may be null.
 * Its property returns a copy and turns null into an empty array, and its setter calls Backup
 * before storing a copy of the new array. GetOrder filters the main list using substrings the
 * caller supplies. Read and Write map each list to a keyed section made of Prefix.Count followed
 * by Prefix.0, Prefix.1 and so on, and the parameter methods hand off entirely to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Databases;

namespace ValleLia.Entities.Drawing
{
    /// <summary>
    /// Because the class is marked Serializable, runtime serialization includes the six private
    /// arrays. Read and Write below handle the dictionary-based format separately.
    /// </summary>
    [Serializable]
    public class SystematicOrder : SystemEntity
    {

        /// <summary>
        /// Main list and the only one GetOrder filters. It is null after construction and stays
        /// null after Copy from a source whose list is null. After Read it is always a non-null
        /// array, possibly empty.
        /// </summary>
        string[] order;

        /// <summary>
        /// Second list, handled exactly like order in every method but never filtered.
        /// </summary>
        string[] ductOrder;

        /// <summary>
        /// This field and the three after it are four more independent lists. Each has its own
        /// property and its own key prefix in Read and Write.
        /// </summary>
        string[] spiralDuctOrderForPrefabList;

        string[] spiralDuctOrderForStraightList;

        string[] spiralDuctOrderForJointList;

        string[] spiralDuctOrderForFlexibleDuctList;

        /// <summary>
        /// Leaves all six arrays null. The getters still return empty arrays until a setter, Copy
        /// or Read fills them.
        /// </summary>
        public SystematicOrder()
        {
        }

        public string[] Order
        {
            get
            {
                // The field is read once into a local, so the null check and the clone work on the
                // same array.
                string[] temp_Order = order;
                if (temp_Order == null)
                {
                    // A null field gives a new empty array. Callers of this getter never see null.
                    return new string[0];
                }

                // Array.Clone makes a shallow copy. Since strings are immutable, editing the
                // returned array can never change the stored list.
                string[] value = (string[])temp_Order.Clone();
                // Keeps this instance reachable until the copy has been made.
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // Backup runs before the field is replaced. The value must be non-null: a null
                // array throws at the Clone below, after Backup has already run and before the
                // field changes.
                Backup();
                // Stores a copy, so later edits to the caller's array do not reach this entity.
                order = (string[])value.Clone();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same copy-on-get, copy-on-set pattern as Order, applied to ductOrder.
        /// </summary>
        public string[] DuctOrder
        {
            get
            {
                string[] temp_DuctOrder = ductOrder;
                if (temp_DuctOrder == null)
                {
                    return new string[0];
                }

                string[] value = (string[])temp_DuctOrder.Clone();
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                Backup();
                ductOrder = (string[])value.Clone();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same pattern as Order. This property and the three after it each guard one of the spiral
        /// duct lists.
        /// </summary>
        public string[] SpiralDuctOrderForPrefabList
        {
            get
            {
                string[] temp_SpiralDuctOrderForPrefabList = spiralDuctOrderForPrefabList;
                if (temp_SpiralDuctOrderForPrefabList == null)
                {
                    return new string[0];
                }

                string[] value = (string[])temp_SpiralDuctOrderForPrefabList.Clone();
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                Backup();
                spiralDuctOrderForPrefabList = (string[])value.Clone();
                GC.KeepAlive(this);
            }
        }

        public string[] SpiralDuctOrderForStraightList
        {
            get
            {
                string[] temp_SpiralDuctOrderForStraightList = spiralDuctOrderForStraightList;
                if (temp_SpiralDuctOrderForStraightList == null)
                {
                    return new string[0];
                }

                string[] value = (string[])temp_SpiralDuctOrderForStraightList.Clone();
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                Backup();
                spiralDuctOrderForStraightList = (string[])value.Clone();
                GC.KeepAlive(this);
            }
        }

        public string[] SpiralDuctOrderForJointList
        {
            get
            {
                string[] temp_SpiralDuctOrderForJointList = spiralDuctOrderForJointList;
                if (temp_SpiralDuctOrderForJointList == null)
                {
                    return new string[0];
                }

                string[] value = (string[])temp_SpiralDuctOrderForJointList.Clone();
                GC.KeepAlive(this);
                return value;
            }

            set
            {
                Backup();
                spiralDuctOrderForJointList = (string[])value.Clone();
                GC.KeepAlive(this);
            }
        }

        public string[] SpiralDuctOrderForFlexibleDuctList
        {
            get
            {
                string[] temp_SpiralDuctOrderForFlexibleDuctList = spiralDuctOrderForFlexibleDuctList;
                if (temp_SpiralDuctOrderForFlexibleDuctList == null)
                {
                    return new string[0];
                }

                string[] value = (string[])temp_SpiralDuctOrderForFlexibleDuctList.Clone();
                GC.KeepAlive(this);
                return value;
            }

            set
            {
                Backup();
                spiralDuctOrderForFlexibleDuctList = (string[])value.Clone();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Builds a filtered view of the main list. With no numbering type, it keeps the entries
        /// that contain neither pipe type. With a numbering type, it keeps only the entries that
        /// contain it and removes that text from them. The result is a new array, empty when
        /// nothing matches or the list is null.
        /// </summary>
        public string[] GetOrder(string strNumberingType, string strPipeGroupType, string strPipeSingleType)
        {
            int index;
            // Each reading of the Order property below makes a fresh copy of the array, so the
            // loops never touch the stored field directly.
            List<string> strList = new List<string>();

            if (Order != null)
            {
                // Both null and "" take this branch, so Replace below never receives an empty or
                // null search string.
                if (string.IsNullOrEmpty(strNumberingType))
                {
                    index = 0;
                    if (0 < Order.Length)
                    {
                        do
                        {
                            // For example, with group type "[G]" and single type "[S]", the list
                            // {"a[G]", "b", "c[S]"} gives {"b"}. An empty group or single type
                            // matches every entry and gives an empty result, while a null one
                            // makes Contains throw ArgumentNullException.
                            if (!Order[index].Contains(strPipeGroupType) && !Order[index].Contains(strPipeSingleType))
                            {
                                strList.Add(Order[index]);
                            }
                            index++;
                        }
                        while (index < Order.Length);
                    }
                }
                else
                {
                    index = 0;
                    if (0 < Order.Length)
                    {
                        do
                        {
                            // Matching is ordinal substring search, so the numbering type can
                            // appear anywhere in an entry, not only at its start.
                            if (Order[index].Contains(strNumberingType))
                            {
                                string value = "";
                                // Replace removes every occurrence. For example, numbering type
                                // "N:" turns "N:abcN:" into "abc", and an entry equal to "N:"
                                // becomes "".
                                strList.Add(Order[index].Replace(strNumberingType, value));
                            }
                            index++;
                        }
                        while (index < Order.Length);
                    }
                }
            }

            // Entries that pass the filter keep their original relative order.
            string[] temp_order = strList.ToArray();

            GC.KeepAlive(this);
            return temp_order;
        }

        /// <summary>
        /// Returns the same fixed identifier string for every instance.
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "Drawing.SystematicOrder.SystematicOrder";
            }
        }

        /// <summary>
        /// Creates a new instance and fills it through Copy, so the clone gets the base state and
        /// copies of all six arrays.
        /// </summary>
        public override DbEntity Clone()
        {
            SystematicOrder systematicOrder = new SystematicOrder();
            systematicOrder.Copy(this);
            return systematicOrder;
        }

        /// <summary>
        /// Replaces this entity's state with the source's. Arrays are copied, so the two entities
        /// never share an array afterward.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base state is copied first. If the source is not a SystematicOrder, only that base
            // state is copied and the six arrays here keep their current values.
            base.Copy(sourceEntity);

            SystematicOrder sourceSystematicOrder = sourceEntity as SystematicOrder;
            if (sourceSystematicOrder != null)
            {
                // Null is copied as null here, unlike the getters, which would turn it into an
                // empty array. The other five blocks follow the same rule.
                string[] temp_array = sourceSystematicOrder.order;
                if (temp_array != null)
                {
                    order = (string[])temp_array.Clone();
                }
                else
                {
                    order = null;
                }

                string[] array = sourceSystematicOrder.ductOrder;
                if (array != null)
                {
                    ductOrder = (string[])array.Clone();
                }
                else
                {
                    ductOrder = null;
                }

                string[] prefabOrder = sourceSystematicOrder.spiralDuctOrderForPrefabList;
                if (prefabOrder != null)
                {
                    spiralDuctOrderForPrefabList = (string[])prefabOrder.Clone();
                }
                else
                {
                    spiralDuctOrderForPrefabList = null;
                }

                string[] straightOrder = sourceSystematicOrder.spiralDuctOrderForStraightList;
                if (straightOrder != null)
                {
                    spiralDuctOrderForStraightList = (string[])straightOrder.Clone();
                }
                else
                {
                    spiralDuctOrderForStraightList = null;
                }

                string[] jointOrder = sourceSystematicOrder.spiralDuctOrderForJointList;
                if (jointOrder != null)
                {
                    spiralDuctOrderForJointList = (string[])jointOrder.Clone();
                }
                else
                {
                    spiralDuctOrderForJointList = null;
                }

                string[] flexibleOrder = sourceSystematicOrder.spiralDuctOrderForFlexibleDuctList;
                if (flexibleOrder != null)
                {
                    spiralDuctOrderForFlexibleDuctList = (string[])flexibleOrder.Clone();
                }
                else
                {
                    spiralDuctOrderForFlexibleDuctList = null;
                }
            }
        }

        /// <summary>
        /// Restores the six lists in the same order and with the same key prefixes that Write uses.
        /// Each list is rebuilt from its prefix's Count key and numbered item keys.
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            int index;

            string temp_Order = null;
            string temp_SpiralDuctOrderForJointList = null;
            string temp_SpiralDuctOrderForPrefabList = null;
            string temp_DuctOrder = null;
            string temp_SpiralDuctOrderForFlexibleDuctList = null;
            string temp_SpiralDuctOrderForStraightList = null;

            // Base fields are read before this class's keys.
            base.Read(reader);
            string itemKeyName = "Item.";

            index = 0;
            // Reads the length of the main list from "Item.Count", for example 2, and then reads
            // "Item.0" and "Item.1".
            reader.ReadInt32(itemKeyName + "Count", ref index);
            // Every field is replaced with a new array, even when the count stays 0, so Read never
            // leaves a list null. A negative count makes array creation throw OverflowException.
            order = new string[index];
            int itemIndex = 0;
            if (0 < index)
            {
                do
                {
                    // The temporary value is reset before each item is read. If the reader leaves
                    // it unchanged, that slot becomes "" rather than keeping the previous item.
                    temp_Order = "";
                    reader.ReadString(itemKeyName + itemIndex, ref temp_Order);
                    order[itemIndex] = temp_Order;
                    itemIndex++;
                }
                while (itemIndex < index);
            }

            string ductItemKeyName = "DuctItem.";
            // The same index variable holds the count for every section. Each section resets it
            // to zero and then overwrites it with the count read for its own prefix, if present.
            index = 0;
            reader.ReadInt32(ductItemKeyName + "Count", ref index);
            ductOrder = new string[index];
            int ductIndex = 0;
            if (0 < index)
            {
                do
                {
                    temp_DuctOrder = "";
                    reader.ReadString(ductItemKeyName + ductIndex, ref temp_DuctOrder);
                    ductOrder[ductIndex] = temp_DuctOrder;
                    ductIndex++;
                }
                while (ductIndex < index);
            }

            // Spiral duct prefab list, keyed "SpiralDuctForPrefabListItem.Count" and
            // "SpiralDuctForPrefabListItem.0" onward.
            string spiralDuctItemKeyNameForPrefabList = "SpiralDuctForPrefabListItem.";
            index = 0;
            reader.ReadInt32(spiralDuctItemKeyNameForPrefabList + "Count", ref index);
            spiralDuctOrderForPrefabList = new string[index];
            int prefabIndex = 0;
            if (0 < index)
            {
                do
                {
                    temp_SpiralDuctOrderForPrefabList = "";
                    reader.ReadString(spiralDuctItemKeyNameForPrefabList + prefabIndex, ref temp_SpiralDuctOrderForPrefabList);
                    spiralDuctOrderForPrefabList[prefabIndex] = temp_SpiralDuctOrderForPrefabList;
                    prefabIndex++;
                }
                while (prefabIndex < index);
            }

            // Straight list section, with the same layout under its own prefix.
            string spiralDuctItemKeyNameForStraightList = "SpiralDuctForStraightListItem.";
            index = 0;
            reader.ReadInt32(spiralDuctItemKeyNameForStraightList + "Count", ref index);
            spiralDuctOrderForStraightList = new string[index];
            int straightIndex = 0;
            if (0 < index)
            {
                do
                {
                    temp_SpiralDuctOrderForStraightList = "";
                    reader.ReadString(spiralDuctItemKeyNameForStraightList + straightIndex, ref temp_SpiralDuctOrderForStraightList);
                    spiralDuctOrderForStraightList[straightIndex] = temp_SpiralDuctOrderForStraightList;
                    straightIndex++;
                }
                while (straightIndex < index);
            }

            // Joint list section, with the same layout under its own prefix.
            string spiralDuctItemKeyNameForJointList = "SpiralDuctForJointListItem.";
            index = 0;
            reader.ReadInt32(spiralDuctItemKeyNameForJointList + "Count", ref index);
            spiralDuctOrderForJointList = new string[index];
            int jointIndex = 0;
            if (0 < index)
            {
                do
                {
                    temp_SpiralDuctOrderForJointList = "";
                    reader.ReadString(spiralDuctItemKeyNameForJointList + jointIndex, ref temp_SpiralDuctOrderForJointList);
                    spiralDuctOrderForJointList[jointIndex] = temp_SpiralDuctOrderForJointList;
                    jointIndex++;
                }
                while (jointIndex < index);
            }

            // Last section. Its prefix must match the one Write uses for the flexible duct list.
            string spiralDuctItemKeyNameForFlexibleDuctList = "SpiralDuctForFlexibleDuctListItem.";
            index = 0;
            reader.ReadInt32(spiralDuctItemKeyNameForFlexibleDuctList + "Count", ref index);
            spiralDuctOrderForFlexibleDuctList = new string[index];
            int flexibleIndex = 0;
            if (0 < index)
            {
                do
                {
                    temp_SpiralDuctOrderForFlexibleDuctList = "";
                    reader.ReadString(spiralDuctItemKeyNameForFlexibleDuctList + flexibleIndex, ref temp_SpiralDuctOrderForFlexibleDuctList);
                    spiralDuctOrderForFlexibleDuctList[flexibleIndex] = temp_SpiralDuctOrderForFlexibleDuctList;
                    flexibleIndex++;
                }
                while (flexibleIndex < index);
            }
        }

        /// <summary>
        /// Writes base fields, then the six lists in the same order Read expects. Each non-null
        /// list is written as a Count key followed by one string key per item.
        /// </summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            string[] array;
            int itemIndex;
            string[] temp_order;
            int ductIndex;
            string orderDuctItemValue;
            int prefabIndex;
            string[] ductOrderArray;
            int index5;
            string orderSpiralDuctOrderForPrefabListItemValue;
            int num12;
            string[] spiralDuctOrderForPrefabListArray;
            string orderSpiralDuctOrderForStraightItemValue;
            int jointCount;
            string[] spiralDuctOrderForStraightListArray;
            string orderSpiralDuctOrderForJointItemValue;
            int jointIndex;
            string[] spiralDuctOrderForJointListArray;
            string orderSpiralDuctOrderForFlexibleDuctItemValue;
            int flexibleIndex;
            string[] spiralDuctOrderForFlexibleDuctListArray;

            string itemKeyName = "Item.";
            // A null list writes no keys at all. Read presets its count to 0, so unless the reader
            // changes it, that list comes back as an empty array rather than null.
            array = order;
            int itemCount;
            if (array != null)
            {
                string temp_item;
                itemCount = array.Length;
                // For example, order {"A", "B"} writes Item.Count = 2, Item.0 = "A" and Item.1 =
                // "B".
                writer.WriteInt32(itemKeyName + "Count", itemCount);
                itemIndex = 0;
                temp_order = order;
                if (0 < temp_order.Length)
                {
                    do
                    {
                        temp_item = temp_order[itemIndex];
                        writer.WriteString(itemKeyName + itemIndex, temp_item);
                        itemIndex++;
                        // The field is read again on every pass, so the loop bound always comes
                        // from the field's current array.
                        temp_order = order;
                    }
                    while (itemIndex < temp_order.Length);
                }
            }

            string ductItemKeyName = "DuctItem.";
            // Despite its name, this local holds ductOrder.
            spiralDuctOrderForJointListArray = ductOrder;
            int ductCount;
            if (spiralDuctOrderForJointListArray != null)
            {
                ductCount = spiralDuctOrderForJointListArray.Length;
                writer.WriteInt32(ductItemKeyName + "Count", ductCount);
                ductIndex = 0;
                ductOrderArray = ductOrder;
                if (0 < ductOrderArray.Length)
                {
                    do
                    {
                        orderDuctItemValue = ductOrderArray[ductIndex];
                        writer.WriteString(ductItemKeyName + ductIndex, orderDuctItemValue);
                        ductIndex++;
                        ductOrderArray = ductOrder;
                    }
                    while (ductIndex < ductOrderArray.Length);
                }
            }

            string spiralDuctItemKeyNameForPrefabList = "SpiralDuctForPrefabListItem.";
            // Despite its name, this local holds the prefab list.
            spiralDuctOrderForFlexibleDuctListArray = spiralDuctOrderForPrefabList;
            int prefabCount;
            if (spiralDuctOrderForFlexibleDuctListArray != null)
            {
                prefabCount = spiralDuctOrderForFlexibleDuctListArray.Length;
                writer.WriteInt32(spiralDuctItemKeyNameForPrefabList + "Count", prefabCount);
                prefabIndex = 0;
                spiralDuctOrderForPrefabListArray = spiralDuctOrderForPrefabList;
                if (0 < spiralDuctOrderForPrefabListArray.Length)
                {
                    do
                    {
                        orderSpiralDuctOrderForPrefabListItemValue = spiralDuctOrderForPrefabListArray[prefabIndex];
                        writer.WriteString(spiralDuctItemKeyNameForPrefabList + prefabIndex, orderSpiralDuctOrderForPrefabListItemValue);
                        prefabIndex++;
                        spiralDuctOrderForPrefabListArray = spiralDuctOrderForPrefabList;
                    }
                    while (prefabIndex < spiralDuctOrderForPrefabListArray.Length);
                }
            }

            string spiralDuctItemKeyNameForStraightList = "SpiralDuctForStraightListItem.";
            // The local reused here now holds the straight list.
            spiralDuctOrderForJointListArray = spiralDuctOrderForStraightList;
            if (spiralDuctOrderForJointListArray != null)
            {
                index5 = spiralDuctOrderForJointListArray.Length;
                writer.WriteInt32(spiralDuctItemKeyNameForStraightList + "Count", index5);
                num12 = 0;
                spiralDuctOrderForStraightListArray = spiralDuctOrderForStraightList;
                if (0 < spiralDuctOrderForStraightListArray.Length)
                {
                    do
                    {
                        orderSpiralDuctOrderForStraightItemValue = spiralDuctOrderForStraightListArray[num12];
                        writer.WriteString(spiralDuctItemKeyNameForStraightList + num12, orderSpiralDuctOrderForStraightItemValue);
                        num12++;
                        spiralDuctOrderForStraightListArray = spiralDuctOrderForStraightList;
                    }
                    while (num12 < spiralDuctOrderForStraightListArray.Length);
                }
            }

            string spiralDuctItemKeyNameForJointList = "SpiralDuctForJointListItem.";
            // The local reused here now holds the joint list.
            spiralDuctOrderForStraightListArray = spiralDuctOrderForJointList;
            if (spiralDuctOrderForStraightListArray != null)
            {
                jointCount = spiralDuctOrderForStraightListArray.Length;
                writer.WriteInt32(spiralDuctItemKeyNameForJointList + "Count", jointCount);
                jointIndex = 0;
                spiralDuctOrderForJointListArray = spiralDuctOrderForJointList;
                if (0 < spiralDuctOrderForJointListArray.Length)
                {
                    do
                    {
                        orderSpiralDuctOrderForJointItemValue = spiralDuctOrderForJointListArray[jointIndex];
                        writer.WriteString(spiralDuctItemKeyNameForJointList + jointIndex, orderSpiralDuctOrderForJointItemValue);
                        jointIndex++;
                        spiralDuctOrderForJointListArray = spiralDuctOrderForJointList;
                    }
                    while (jointIndex < spiralDuctOrderForJointListArray.Length);
                }
            }

            string spiralDuctItemKeyNameForFlexibleDuctList = "SpiralDuctForFlexibleDuctListItem.";
            // The local reused here now holds the flexible duct list, and its length goes into the
            // counter reused for the count.
            spiralDuctOrderForPrefabListArray = spiralDuctOrderForFlexibleDuctList;
            if (spiralDuctOrderForPrefabListArray != null)
            {
                num12 = spiralDuctOrderForPrefabListArray.Length;
                writer.WriteInt32(spiralDuctItemKeyNameForFlexibleDuctList + "Count", num12);
                flexibleIndex = 0;
                spiralDuctOrderForFlexibleDuctListArray = spiralDuctOrderForFlexibleDuctList;
                if (0 < spiralDuctOrderForFlexibleDuctListArray.Length)
                {
                    do
                    {
                        orderSpiralDuctOrderForFlexibleDuctItemValue = spiralDuctOrderForFlexibleDuctListArray[flexibleIndex];
                        writer.WriteString(spiralDuctItemKeyNameForFlexibleDuctList + flexibleIndex, orderSpiralDuctOrderForFlexibleDuctItemValue);
                        flexibleIndex++;
                        spiralDuctOrderForFlexibleDuctListArray = spiralDuctOrderForFlexibleDuctList;
                    }
                    while (flexibleIndex < spiralDuctOrderForFlexibleDuctListArray.Length);
                }
            }

            // Keeps this instance reachable until every key has been written.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns whatever the base class returns. No list here is exposed by parameter name.
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            bool result = base.GetParameter(name, ref value);
            
            return result;
        }

        /// <summary>
        /// Defers entirely to the base class, so a named parameter never changes any of the six
        /// lists and never triggers Backup from this class.
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            bool result = base.SetParameter(name, value);

            return result;
        }

    }
}
