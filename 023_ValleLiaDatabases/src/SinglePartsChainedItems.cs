/*
 * List of SinglePartsChainedItem with a per-item Copy and Clone and the same Read/Write layout as
 * PartsChainedItems: a count under key + "Count" and each entry under key + index + ".". Read
 * appends without clearing, while Copy clears first.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    [Serializable()]
    [System.Reflection.DefaultMember("Item")]
    public class SinglePartsChainedItems : List<SinglePartsChainedItem>
    {
        public SinglePartsChainedItems()
        {
        }

        public SinglePartsChainedItems Clone()
        {
            SinglePartsChainedItems result = new SinglePartsChainedItems();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// Each entry is copied into a new instance, so the two lists share no items.
        /// </summary>
        public void Copy(SinglePartsChainedItems @base)
        {
            Clear();
            for (int i = 0; i < @base.Count; i++)
            {
                SinglePartsChainedItem item = @base[i];
                SinglePartsChainedItem newItem = new SinglePartsChainedItem();
                newItem.Copy(item);
                Add(newItem);
            }
        }
        public void Read(DictionaryReader reader, string key)
        {
            int count = 0;
            reader.ReadInt32(key + "Count", ref count);
            for (int i = 0; i < count; i++)
            {
                SinglePartsChainedItem item = new SinglePartsChainedItem();
                item.Read(reader, key + i + ".");
                Add(item);
            }
        }
        public void Write(DictionaryWriter writer, string key)
        {
            writer.WriteInt32(key + "Count", Count);
            for (int i = 0; i < Count; i++)
            {
                SinglePartsChainedItem item = this[i];
                item.Write(writer, key + i + ".");
            }
        }
    }
}
