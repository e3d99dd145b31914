/*
 * Holds a part's ports as an ordered list of PartsChainedItem and copies, stores and resets them
 * as a group. Read and Write keep the count under key + "Count" and each item under key + index +
 * ".", while ZeroClear zeroes every item in place.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    [Serializable()]
    [System.Reflection.DefaultMember("Item")]
    public class PartsChainedItems : List<PartsChainedItem>
    {
        public PartsChainedItems()
        {
        }

        public PartsChainedItems Clone()
        {
            PartsChainedItems result = new PartsChainedItems();
            result.Copy(this);
            return result;
        }

        public void Copy(PartsChainedItems @base)
        {
            // Clearing first makes Copy replace the contents, and each entry becomes a new
            // PartsChainedItem, so no item is shared.
            Clear();
            for (int i = 0; i < @base.Count; i++)
            {
                PartsChainedItem item = @base[i];
                PartsChainedItem newItem = new PartsChainedItem();
                newItem.Copy(item);
                Add(newItem);
            }
        }
        public void Read(DictionaryReader reader, string key)
        {
            // Read appends to whatever the list already holds without clearing it; with key
            // "Ports." the second item is read under "Ports.1.".
            int count = 0;
            reader.ReadInt32(key + "Count", ref count);
            for (int i = 0; i < count; i++)
            {
                PartsChainedItem item = new PartsChainedItem();
                item.Read(reader, key + i + ".");
                Add(item);
            }
        }

        public void Write(DictionaryWriter writer, string key)
        {
            writer.WriteInt32(key + "Count", Count);
            for (int i = 0; i < Count; i++)
            {
                PartsChainedItem item = this[i];
                item.Write(writer, key + i + ".");
            }
        }
        public void ZeroClear()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].ZeroClear();
            }
        }
    }
}
