using System;
using System.Collections.Generic;
using System.Reflection;

namespace ValleLia.Tools
{
    /// <summary>
    /// Display order of article mark IDs as a plain list of UInt32.
    /// </summary>
    [Serializable, DefaultMember("Item")]
    public class ArticleMarkOrder : List<UInt32>
    {
        public ArticleMarkOrder()
            : base()
        {
        }

        /// <summary>
        /// Swaps the first occurrence of id with the element before it. It does nothing when id is
        /// first or absent, because the loop starts at index 1.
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
        /// Swaps the first occurrence of id with the element after it. It does nothing when id is
        /// last or absent.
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
        /// Moves every listed ID that is present to position index as one block, keeping the
        /// relative order they had in this list. IDs not already in this list are not added.
        /// </summary>
        public void InsertOrders(UInt32Collection ids, Int32 index)
        {
            Int32 num;
            Int32 num2;
            UInt32Collection num3 = new UInt32Collection();
            num2 = index;
            num = 0;
            if (0 < this.Count)
            {
                do
                {
                    if (ids.Contains(this[num]))
                    {
                        num3.Add(this[num]);
                        // Each removal before the target shifts the target left by one. Example:
                        // [5,6,7,8] with ids {5,7} and index 3 gives target 1 and the result
                        // [6,5,7,8].
                        if (num2 > num)
                        {
                            num2--;
                        }
                        this.RemoveAt(num);
                        // Steps back so that the element shifted into this slot is examined next.
                        num--;
                    }
                    num++;
                }
                while (num < this.Count);
            }
            foreach (UInt32 num4 in num3)
            {
                // A target past the end is not clamped, so an index larger than the remaining
                // Count makes Insert throw.
                this.Insert(num2, num4);
                num2++;
            }
        }

        /// <summary>
        /// Keys are key+"OrderCount" and key+"Order"+i. The list is cleared even when setting is
        /// null.
        /// </summary>
        public Boolean Load(SettingsProvider setting, String key)
        {
            this.Clear();
            if (setting == null)
            {
                return false;
            }
            Int32 num3 = 0;
            setting.GetValue(key + "OrderCount", ref num3);
            Int32 index = 0;
            if (0 < num3)
            {
                do
                {
                    UInt32 num = 0;
                    String name = (key + "Order") + index;
                    setting.GetValue(name, ref num);
                    this.Add(num);
                    index++;
                }
                while (index < num3);
            }
            return true;
        }

        public Boolean Save(SettingsProvider setting, String key)
        {
            if (setting == null)
            {
                return false;
            }
            Int32 num2 = this.Count;
            String str = key + "OrderCount";
            setting.SetValue<Int32>(str, num2);
            Int32 index = 0;
            if (0 < this.Count)
            {
                do
                {
                    UInt32 num = this[index];
                    String name = (key + "Order") + index;
                    setting.SetValue<UInt32>(name, num);
                    index++;
                }
                while (index < this.Count);
            }
            return true;
        }

        /// <summary>
        /// Uses the same key names as Load but reads them through a DictionaryReader. key2 carries
        /// over between iterations.
        /// </summary>
        public void Read(DictionaryReader reader, String key)
        {
            this.Clear();
            Int32 num3 = 0;
            reader.ReadInt32(key + "OrderCount", ref num3);
            Int32 index = 0;
            UInt32 key2 = 0;
            if (0 < num3) 
            {
                do
                {
                    reader.ReadUInt32((key + "Order") + index, ref key2);
                    this.Add(key2);
                    index++;
                }
                while (index < num3);
            }
        }

        public void Write(DictionaryWriter writer, String key)
        {
            Int32 num2 = this.Count;
            writer.WriteInt32(key + "OrderCount", num2);
            Int32 index = 0;
            if (0 < this.Count)
            {
                do
                {
                    String name2 = "Order";
                    UInt32 num = this[index];
                    writer.WriteUInt32((key + name2) + index, num);
                    index++;
                }
                while (index < this.Count);
            }
        }
    }
}
