/*
 * Keeps an ordered list of mark ids and rearranges it. UpOrder and DownOrder swap one id with its
 * neighbour, and InsertOrders moves a set of ids as a block to a target slot. The list is saved
 * under key+"OrderCount" and key+"Order"+index, through SettingsProvider with Load/Save or through
 * DictionaryReader/DictionaryWriter with Read/Write. For key "G" the entries are "GOrderCount",
 * "GOrder0", "GOrder1" and so on.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ValleLia.Tools
{
    [Serializable, DefaultMember("Item")]
    public class ArticleMarkOrder : List<UInt32>
    {
        public ArticleMarkOrder()
            : base()
        {
        }

        /// <summary>
        /// The loop starts at 1, so the first element never moves. Only the first match swaps with
        /// the element before it, and an absent id changes nothing.
        /// </summary>
        public void UpOrder(UInt32 id)
        {
            for (Int32 index = 1; index < this.Count; index++)
            {
                if (this[index] == id)
                {
                    Int32 index1 = index - 1;
                    UInt32 key = this[index1];
                    this[index1] = id;
                    this[index] = key;
                    break;
                }
            }
        }

        /// <summary>
        /// The loop stops one short of the end, so the last element never moves. The first match
        /// swaps with the element after it.
        /// </summary>
        public void DownOrder(UInt32 id)
        {
            for (Int32 index = 0; index < this.Count - 1; index++)
            {
                if (this[index] == id)
                {
                    Int32 index1 = index + 1;
                    UInt32 key = this[index1];
                    this[index1] = id;
                    this[index] = key;
                    break;
                }
            }
        }

        /// <summary>
        /// Removes every listed id found here, keeping their current list order rather than their
        /// order in ids, then inserts them one after another at the target. Ids not in the list are
        /// ignored.
        /// </summary>
        public void InsertOrders(UInt32Collection ids, Int32 index)
        {
            Int32 position;
            Int32 target;
            UInt32Collection movedIds = new UInt32Collection();
            target = index;
            position = 0;
            if (0 < this.Count)
            {
                do
                {
                    if (ids.Contains(this[position]))
                    {
                        movedIds.Add(this[position]);
                        // Each removal before the target shifts the target left by one. Example:
                        // list [10,20,30,40], ids {20,40}, index 3. Removing 20 at position 1
                        // makes the target 2. 40 at position 2 is not before target 2, so the
                        // target stays at 2, and inserting gives [10,30,20,40].
                        if (target > position)
                        {
                            target--;
                        }
                        this.RemoveAt(position);
                        // Stepping back keeps position on the slot the next element has just moved
                        // into.
                        position--;
                    }
                    position++;
                }
                while (position < this.Count);
            }
            foreach (UInt32 id in movedIds)
            {
                // List.Insert throws when target is above Count, so index should be no larger than
                // the list length.
                this.Insert(target, id);
                target++;
            }
        }

        public Boolean Load(SettingsProvider setting, String key)
        {
            // Clearing comes first, so a null provider leaves the list empty and returns false.
            this.Clear();
            if (setting == null)
            {
                return false;
            }
            Int32 count = 0;
            setting.GetValue(key + "OrderCount", ref count);
            Int32 index = 0;
            if (0 < count)
            {
                do
                {
                    UInt32 id = 0;
                    String name = (key + "Order") + index;
                    setting.GetValue(name, ref id);
                    this.Add(id);
                    index++;
                }
                while (index < count);
            }
            return true;
        }

        public Boolean Save(SettingsProvider setting, String key)
        {
            if (setting == null)
            {
                return false;
            }
            Int32 count = this.Count;
            String str = key + "OrderCount";
            setting.SetValue<Int32>(str, count);
            Int32 index = 0;
            if (0 < this.Count)
            {
                do
                {
                    UInt32 id = this[index];
                    String name = (key + "Order") + index;
                    setting.SetValue<UInt32>(name, id);
                    index++;
                }
                while (index < this.Count);
            }
            return true;
        }

        public void Read(DictionaryReader reader, String key)
        {
            this.Clear();
            Int32 count = 0;
            reader.ReadInt32(key + "OrderCount", ref count);
            Int32 index = 0;
            UInt32 key2 = 0;
            if (0 < count) 
            {
                do
                {
                    reader.ReadUInt32((key + "Order") + index, ref key2);
                    this.Add(key2);
                    index++;
                }
                while (index < count);
            }
        }

        public void Write(DictionaryWriter writer, String key)
        {
            Int32 count = this.Count;
            writer.WriteInt32(key + "OrderCount", count);
            Int32 index = 0;
            if (0 < this.Count)
            {
                do
                {
                    String name2 = "Order";
                    UInt32 id = this[index];
                    writer.WriteUInt32((key + name2) + index, id);
                    index++;
                }
                while (index < this.Count);
            }
        }
    }
}
