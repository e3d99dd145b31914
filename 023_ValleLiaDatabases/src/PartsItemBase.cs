/*
 * Holds an item's ID and name, with member-wise copy and clone, and reads and writes both under a
 * key prefix: prefix "3." gives "3.ItemID" and "3.ItemName".
 */
using ValleLia.Tools;
using System;

namespace ValleLia.Databases
{
  [Serializable]
  public class PartsItemBase
  {
    public string ItemID;

    public string ItemName;

    public PartsItemBase Clone()
    {
      var clone = new PartsItemBase();

      clone.Copy(this);

      return clone;
    }

    public void Copy(PartsItemBase @base)
    {
      ItemID = @base.ItemID;

      ItemName = @base.ItemName;
    }
    public void ReadItemIndex(DictionaryReader reader, string key)
    {
      reader.ReadString(key + "ItemID", ref ItemID);
      reader.ReadString(key + "ItemName", ref ItemName);
    }
    public void WriteItemIndex(DictionaryWriter writer, string key)
    {
      string itemName = ItemName;
      writer.WriteString(key + "ItemID", ItemID);
      writer.WriteString(key + "ItemName", itemName);
    }
  }
}
