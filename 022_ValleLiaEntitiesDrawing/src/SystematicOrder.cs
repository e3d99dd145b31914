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
    /// Marked serializable so the runtime can serialize the six list fields together with the base
    /// state.
    /// </summary>
    [Serializable]
    public class SystematicOrder : SystemEntity
    {

        /// <summary>
        /// This field may be null until it is set, read from the drawing or copied. The getters
        /// turn null into an empty array.
        /// </summary>
        string[] order;

        string[] ductOrder;

        string[] spiralDuctOrderForPrefabList;

        string[] spiralDuctOrderForStraightList;

        string[] spiralDuctOrderForJointList;

        string[] spiralDuctOrderForFlexibleDuctList;

        public SystematicOrder()
        {
        }

        public string[] Order
        {
            get
            {
                string[] temp_Order = order;
                if (temp_Order == null)
                {
                    return new string[0];
                }

                // The caller gets a copy, so editing the returned array never changes the stored
                // order; a list that was never set reads as an empty array, not null.
                string[] value = (string[])temp_Order.Clone();
                // GC.KeepAlive keeps this entity reachable until after the clone has been made.
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // Backup is called before the field is replaced, so whatever it records still sees
                // the old list. The incoming array is cloned, so later edits to the caller's array
                // do not reach this entity.
                Backup();
                // The value must not be null, because Clone is called on it directly.
                order = (string[])value.Clone();
                GC.KeepAlive(this);
            }
        }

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
        /// Builds a filtered view of Order for one numbering type. The stored list is never
        /// changed.
        /// </summary>
        public string[] GetOrder(string strNumberingType, string strPipeGroupType, string strPipeSingleType)
        {
            int index;
            List<string> strList = new List<string>();

            // Order never returns null, so this test always passes. Each use of Order inside the
            // loops builds a fresh copy of the whole array, so one call costs one copy per element
            // read.
            if (Order != null)
            {
                if (string.IsNullOrEmpty(strNumberingType))
                {
                    index = 0;
                    if (0 < Order.Length)
                    {
                        do
                        {
                            // With no numbering type, only the entries that contain neither the
                            // group type nor the single type are kept. Both arguments must be
                            // non-null here, because string.Contains throws ArgumentNullException
                            // on null.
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
                            // With a numbering type, only the entries that contain it are kept,
                            // and every occurrence of it is removed. For example, with the type
                            // "A", the entry "A-Pipe" comes back as "-Pipe".
                            if (Order[index].Contains(strNumberingType))
                            {
                                string value = "";
                                strList.Add(Order[index].Replace(strNumberingType, value));
                            }
                            index++;
                        }
                        while (index < Order.Length);
                    }
                }
            }

            // The result holds only entries that matched, in their stored order. It is empty when
            // nothing matches or when no order has been set.
            string[] temp_order = strList.ToArray();

            GC.KeepAlive(this);
            return temp_order;
        }

        public override string EntityType
        {
            get
            {
                // This name is what the entity reports as its type. It has to stay the same for
                // the entity to keep being identified as this type.
                return "Drawing.SystematicOrder.SystematicOrder";
            }
        }

        public override DbEntity Clone()
        {
            // The new entity is filled through Copy, so it gets separate arrays for every list.
            SystematicOrder systematicOrder = new SystematicOrder();
            systematicOrder.Copy(this);
            return systematicOrder;
        }

        public override void Copy(DbEntity sourceEntity)
        {
            // The base entity state is copied first. A source that is not a SystematicOrder copies
            // only that base state and leaves these lists as they were.
            base.Copy(sourceEntity);

            SystematicOrder sourceSystematicOrder = sourceEntity as SystematicOrder;
            if (sourceSystematicOrder != null)
            {
                // A null list in the source stays null in the target and does not become an empty
                // array. That matters because Write skips a null list entirely, while it writes an
                // empty list as a count of zero.
                string[] temp_array = sourceSystematicOrder.order;
                if (temp_array != null)
                {
                    // Only the array is cloned and the strings inside are shared. This is enough
                    // because strings cannot be changed.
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

                string[] array2 = sourceSystematicOrder.spiralDuctOrderForPrefabList;
                if (array2 != null)
                {
                    spiralDuctOrderForPrefabList = (string[])array2.Clone();
                }
                else
                {
                    spiralDuctOrderForPrefabList = null;
                }

                string[] array3 = sourceSystematicOrder.spiralDuctOrderForStraightList;
                if (array3 != null)
                {
                    spiralDuctOrderForStraightList = (string[])array3.Clone();
                }
                else
                {
                    spiralDuctOrderForStraightList = null;
                }

                string[] array4 = sourceSystematicOrder.spiralDuctOrderForJointList;
                if (array4 != null)
                {
                    spiralDuctOrderForJointList = (string[])array4.Clone();
                }
                else
                {
                    spiralDuctOrderForJointList = null;
                }

                string[] array5 = sourceSystematicOrder.spiralDuctOrderForFlexibleDuctList;
                if (array5 != null)
                {
                    spiralDuctOrderForFlexibleDuctList = (string[])array5.Clone();
                }
                else
                {
                    spiralDuctOrderForFlexibleDuctList = null;
                }
            }
        }

        public override void Read(DictionaryReader reader)
        {
            int index;

            string temp_Order = null;
            string temp_SpiralDuctOrderForJointList = null;
            string temp_SpiralDuctOrderForPrefabList = null;
            string temp_DuctOrder = null;
            string temp_SpiralDuctOrderForFlexibleDuctList = null;
            string temp_SpiralDuctOrderForStraightList = null;

            // The base entity data is read before the lists, in the same order that Write uses.
            base.Read(reader);
            string itemKeyName = "Item.";

            index = 0;
            // Each list is stored as a "<prefix>Count" entry followed by "<prefix>0", "<prefix>1",
            // and so on. These prefixes and the order of the sections must match Write exactly.
            reader.ReadInt32(itemKeyName + "Count", ref index);
            order = new string[index];
            int num14 = 0;
            if (0 < index)
            {
                do
                {
                    // The temporary is reset to "" before each read, so the value read for one
                    // element never leaks into the next.
                    temp_Order = "";
                    reader.ReadString(itemKeyName + num14, ref temp_Order);
                    order[num14] = temp_Order;
                    num14++;
                }
                while (num14 < index);
            }

            string ductItemKeyName = "DuctItem.";
            // The same index variable holds the count for every section. Each section resets it
            // to zero and then overwrites it with the count read for its own prefix, if present.
            index = 0;
            reader.ReadInt32(ductItemKeyName + "Count", ref index);
            ductOrder = new string[index];
            int num17 = 0;
            if (0 < index)
            {
                do
                {
                    temp_DuctOrder = "";
                    reader.ReadString(ductItemKeyName + num17, ref temp_DuctOrder);
                    ductOrder[num17] = temp_DuctOrder;
                    num17++;
                }
                while (num17 < index);
            }

            string spiralDuctItemKeyNameForPrefabList = "SpiralDuctForPrefabListItem.";
            index = 0;
            reader.ReadInt32(spiralDuctItemKeyNameForPrefabList + "Count", ref index);
            spiralDuctOrderForPrefabList = new string[index];
            int num20 = 0;
            if (0 < index)
            {
                do
                {
                    temp_SpiralDuctOrderForPrefabList = "";
                    reader.ReadString(spiralDuctItemKeyNameForPrefabList + num20, ref temp_SpiralDuctOrderForPrefabList);
                    spiralDuctOrderForPrefabList[num20] = temp_SpiralDuctOrderForPrefabList;
                    num20++;
                }
                while (num20 < index);
            }

            string spiralDuctItemKeyNameForStraightList = "SpiralDuctForStraightListItem.";
            index = 0;
            reader.ReadInt32(spiralDuctItemKeyNameForStraightList + "Count", ref index);
            spiralDuctOrderForStraightList = new string[index];
            int num23 = 0;
            if (0 < index)
            {
                do
                {
                    temp_SpiralDuctOrderForStraightList = "";
                    reader.ReadString(spiralDuctItemKeyNameForStraightList + num23, ref temp_SpiralDuctOrderForStraightList);
                    spiralDuctOrderForStraightList[num23] = temp_SpiralDuctOrderForStraightList;
                    num23++;
                }
                while (num23 < index);
            }

            string spiralDuctItemKeyNameForJointList = "SpiralDuctForJointListItem.";
            index = 0;
            reader.ReadInt32(spiralDuctItemKeyNameForJointList + "Count", ref index);
            spiralDuctOrderForJointList = new string[index];
            int num26 = 0;
            if (0 < index)
            {
                do
                {
                    temp_SpiralDuctOrderForJointList = "";
                    reader.ReadString(spiralDuctItemKeyNameForJointList + num26, ref temp_SpiralDuctOrderForJointList);
                    spiralDuctOrderForJointList[num26] = temp_SpiralDuctOrderForJointList;
                    num26++;
                }
                while (num26 < index);
            }

            string spiralDuctItemKeyNameForFlexibleDuctList = "SpiralDuctForFlexibleDuctListItem.";
            index = 0;
            reader.ReadInt32(spiralDuctItemKeyNameForFlexibleDuctList + "Count", ref index);
            spiralDuctOrderForFlexibleDuctList = new string[index];
            int num29 = 0;
            if (0 < index)
            {
                do
                {
                    temp_SpiralDuctOrderForFlexibleDuctList = "";
                    reader.ReadString(spiralDuctItemKeyNameForFlexibleDuctList + num29, ref temp_SpiralDuctOrderForFlexibleDuctList);
                    spiralDuctOrderForFlexibleDuctList[num29] = temp_SpiralDuctOrderForFlexibleDuctList;
                    num29++;
                }
                while (num29 < index);
            }
        }

        public override void Write(DictionaryWriter writer)
        {
            // The base entity data is written first, to match the order in Read.
            base.Write(writer);
            string[] array;
            int num3;
            string[] temp_order;
            int num6;
            string orderDuctItemValue;
            int num9;
            string[] ductOrderArray;
            int index5;
            string orderSpiralDuctOrderForPrefabListItemValue;
            int num12;
            string[] spiralDuctOrderForPrefabListArray;
            string orderSpiralDuctOrderForStraightItemValue;
            int num15;
            string[] spiralDuctOrderForStraightListArray;
            string orderSpiralDuctOrderForJointItemValue;
            int num18;
            string[] spiralDuctOrderForJointListArray;
            string orderSpiralDuctOrderForFlexibleDuctItemValue;
            int num21;
            string[] spiralDuctOrderForFlexibleDuctListArray;

            string itemKeyName = "Item.";
            array = order;
            int num2;
            // A null list writes neither its count nor its items. A list with no items writes only
            // a count of zero.
            if (array != null)
            {
                string temp_item;
                num2 = array.Length;
                // The count is written before the items because Read sizes the array from it
                // before it reads any item.
                writer.WriteInt32(itemKeyName + "Count", num2);
                num3 = 0;
                temp_order = order;
                if (0 < temp_order.Length)
                {
                    do
                    {
                        temp_item = temp_order[num3];
                        // Each key is the prefix followed by the zero-based index, for example
                        // "Item.0" and "Item.1".
                        writer.WriteString(itemKeyName + num3, temp_item);
                        num3++;
                        // The field is read again on every pass, so the loop condition always uses
                        // the current length of the stored array.
                        temp_order = order;
                    }
                    while (num3 < temp_order.Length);
                }
            }

            string ductItemKeyName = "DuctItem.";
            // The local variable names in the sections below do not match the lists they hold; go
            // by the field each one is assigned from.
            spiralDuctOrderForJointListArray = ductOrder;
            int num5;
            if (spiralDuctOrderForJointListArray != null)
            {
                num5 = spiralDuctOrderForJointListArray.Length;
                writer.WriteInt32(ductItemKeyName + "Count", num5);
                num6 = 0;
                ductOrderArray = ductOrder;
                if (0 < ductOrderArray.Length)
                {
                    do
                    {
                        orderDuctItemValue = ductOrderArray[num6];
                        writer.WriteString(ductItemKeyName + num6, orderDuctItemValue);
                        num6++;
                        ductOrderArray = ductOrder;
                    }
                    while (num6 < ductOrderArray.Length);
                }
            }

            string spiralDuctItemKeyNameForPrefabList = "SpiralDuctForPrefabListItem.";
            spiralDuctOrderForFlexibleDuctListArray = spiralDuctOrderForPrefabList;
            int num8;
            if (spiralDuctOrderForFlexibleDuctListArray != null)
            {
                num8 = spiralDuctOrderForFlexibleDuctListArray.Length;
                writer.WriteInt32(spiralDuctItemKeyNameForPrefabList + "Count", num8);
                num9 = 0;
                spiralDuctOrderForPrefabListArray = spiralDuctOrderForPrefabList;
                if (0 < spiralDuctOrderForPrefabListArray.Length)
                {
                    do
                    {
                        orderSpiralDuctOrderForPrefabListItemValue = spiralDuctOrderForPrefabListArray[num9];
                        writer.WriteString(spiralDuctItemKeyNameForPrefabList + num9, orderSpiralDuctOrderForPrefabListItemValue);
                        num9++;
                        spiralDuctOrderForPrefabListArray = spiralDuctOrderForPrefabList;
                    }
                    while (num9 < spiralDuctOrderForPrefabListArray.Length);
                }
            }

            string spiralDuctItemKeyNameForStraightList = "SpiralDuctForStraightListItem.";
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
            spiralDuctOrderForStraightListArray = spiralDuctOrderForJointList;
            if (spiralDuctOrderForStraightListArray != null)
            {
                num15 = spiralDuctOrderForStraightListArray.Length;
                writer.WriteInt32(spiralDuctItemKeyNameForJointList + "Count", num15);
                num18 = 0;
                spiralDuctOrderForJointListArray = spiralDuctOrderForJointList;
                if (0 < spiralDuctOrderForJointListArray.Length)
                {
                    do
                    {
                        orderSpiralDuctOrderForJointItemValue = spiralDuctOrderForJointListArray[num18];
                        writer.WriteString(spiralDuctItemKeyNameForJointList + num18, orderSpiralDuctOrderForJointItemValue);
                        num18++;
                        spiralDuctOrderForJointListArray = spiralDuctOrderForJointList;
                    }
                    while (num18 < spiralDuctOrderForJointListArray.Length);
                }
            }

            string spiralDuctItemKeyNameForFlexibleDuctList = "SpiralDuctForFlexibleDuctListItem.";
            spiralDuctOrderForPrefabListArray = spiralDuctOrderForFlexibleDuctList;
            if (spiralDuctOrderForPrefabListArray != null)
            {
                num12 = spiralDuctOrderForPrefabListArray.Length;
                writer.WriteInt32(spiralDuctItemKeyNameForFlexibleDuctList + "Count", num12);
                num21 = 0;
                spiralDuctOrderForFlexibleDuctListArray = spiralDuctOrderForFlexibleDuctList;
                if (0 < spiralDuctOrderForFlexibleDuctListArray.Length)
                {
                    do
                    {
                        orderSpiralDuctOrderForFlexibleDuctItemValue = spiralDuctOrderForFlexibleDuctListArray[num21];
                        writer.WriteString(spiralDuctItemKeyNameForFlexibleDuctList + num21, orderSpiralDuctOrderForFlexibleDuctItemValue);
                        num21++;
                        spiralDuctOrderForFlexibleDuctListArray = spiralDuctOrderForFlexibleDuctList;
                    }
                    while (num21 < spiralDuctOrderForFlexibleDuctListArray.Length);
                }
            }

            // This keeps the entity reachable until every list has been written.
            GC.KeepAlive(this);
        }

        public override bool GetParameter(string name, ref string value)
        {
            // No parameters are added for the lists; the call is passed straight to the base
            // class.
            bool result = base.GetParameter(name, ref value);
            
            return result;
        }

        public override bool SetParameter(string name, string value)
        {
            // Setting a parameter is handled only by the base class; the lists cannot be changed
            // through this path.
            bool result = base.SetParameter(name, value);

            return result;
        }

    }
}
