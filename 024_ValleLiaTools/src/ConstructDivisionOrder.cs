/*
 * Keeps an ordered list of uint ids and stores it as a count key plus one key per position,
 * through SettingsProvider (Load/Save) or DictionaryReader/Writer (Read/Write). Load and Read
 * clear the list before refilling it. UpOrder, DownOrder and InsertOrders rearrange ids in place.
 * Equals matches two orders position by position.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
  [Serializable]
  public class ConstructDivisionOrder : List<uint>
  {
    public ConstructDivisionOrder()
    {
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal bool Load(SettingsProvider setting, string key)
    {
      // Clearing comes before the null check, so a null provider leaves the list empty and returns
      // false.
      Clear();
      if (setting == null)
        return false;
      int i;
      int count = 0;
      setting.GetValue(key + "Count", ref count);
      // With key "Order." the keys read are "Order.Count", then "Order.0", "Order.1" and so on;
      // Save, Read and Write use the same layout.
      for (i = 0; i < count; i++)
      {
        UInt32 id = 0U;
        string k = key + i;
        setting.GetValue(k, ref id);
        Add(id);
      }
      return true;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal bool Save(SettingsProvider setting, string key)
    {
      if (setting == null)
        return false;
      int i;
      int count = Count;
      string k = key + "Count";
      setting.SetValue(k, count);
      for (i = 0; i < Count; i++)
      {
        uint id = this[i];
        k = key + i;
        setting.SetValue(k, id);
      }
      return true;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal bool Add(UInt32Collection setIDs)
    {
      foreach (uint id in setIDs)
        Add(id);
      return true;
    }
    internal void Read(DictionaryReader reader, string key)
    {
      Clear();
      int i;
      int count = 0;
      reader.ReadInt32(key + "Count", ref count);
      UInt32 id = 0U;
      for (i = 0; i < count; i++)
      {
        reader.ReadUInt32(key + i, ref id);
        Add(id);
      }
    }
    internal void Write(DictionaryWriter writer, string key)
    {
      int index;
      string k = "Count";
      writer.WriteInt32(key + k, Count);
      for (index = 0; index < Count; index++)
        writer.WriteUInt32(key + index, this[index]);
    }
    /// <summary>
    /// Swaps the first occurrence of id with its predecessor. The search starts at index 1, so an
    /// id already at the front, or one not present, leaves the list unchanged.
    /// </summary>
    public void UpOrder(uint id)
    {
      int index;
      for (index = 1; index < Count; index++)
      {
        if (this[index] == id)
          break;
      }
      if (index >= Count)
        return;
      int index1 = index - 1;
      uint id1 = this[index1];
      this[index1] = id;
      this[index] = id1;
    }
    /// <summary>
    /// Swaps the first occurrence with its successor. The search stops before the last slot, so the
    /// last element, a missing id or an empty list returns without change.
    /// </summary>
    public void DownOrder(uint id)
    {
      int index;
      for (index = 0; index < Count - 1; index++)
      {
        if (this[index] == id)
          break;
      }
      if (index >= Count - 1)
        return;
      int index1 = index + 1;
      uint id1 = this[index1];
      this[index1] = id;
      this[index] = id1;
    }
    /// <summary>
    /// Moves every element found in ids into one block starting at index, keeping their current
    /// relative order; index1 drops for each moved element that sat before it. Example:
    /// [10,20,30,40,50], ids {20,40}, index 3: removing 20 lowers index1 to 2, removing 40 does
    /// not, so [10,30,50] becomes [10,30,20,40,50].
    /// </summary>
    public void InsertOrders(UInt32Collection ids, int index)
    {
      UInt32Collection uint32Collection = new UInt32Collection();
      int index1 = index;
      int index2;
      for (index2 = 0; index2 < Count; ++index2)
      {
        if (ids.Contains(this[index2]))
        {
          uint32Collection.Add(this[index2]);
          if (index1 > index2)
            --index1;
          RemoveAt(index2);
          // Steps back so the element that shifted into this slot is checked next.
          --index2;
        }
      }
      foreach (uint id in uint32Collection)
      {
        Insert(index1, id);
        ++index1;
      }
    }
    public void Copy(ConstructDivisionOrder source)
    {
      Clear();
      AddRange(source);
    }
    public ConstructDivisionOrder Clone()
    {
      ConstructDivisionOrder constructDivisionOrder = new ConstructDivisionOrder();
      constructDivisionOrder.Copy(this);
      return constructDivisionOrder;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(object obj)
    {
      int i;
      ConstructDivisionOrder constructDivisionOrder = obj as ConstructDivisionOrder;
      if (constructDivisionOrder == null)
        return false;
      int count = Count;
      if (count != constructDivisionOrder.Count)
        return false;
      for (i = 0; i < count; i++)
      {
        if (this[i] != constructDivisionOrder[i])
          return false;
      }
      return true;
    }
  }
}
