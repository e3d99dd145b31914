/*
 * A named group of VizitProperty pairs, serialized as the group name, an Int32 count and then each
 * pair in list order.
 */
namespace ValleLia.Tools
{
  using System;
  using System.Collections.Generic;
  using System.IO;

  public class VizitPropertyGroup
  {
    private List<VizitProperty> vizitPropertyList;

    public string GroupName;

    /// <summary>
    /// Returns the live list, so callers add or remove pairs in place.
    /// </summary>
    public List<VizitProperty> VizitPropertyList => vizitPropertyList;

    public VizitPropertyGroup()
    {
      vizitPropertyList = new List<VizitProperty>();
    }

    public void Read(BinaryReader reader)
    {
      GroupName = reader.ReadString();

      // Cleared first so that reading replaces existing entries instead of appending to them; a
      // zero or negative count leaves the group empty.
      vizitPropertyList.Clear();

      int count = reader.ReadInt32();
      if (0 < count)
      {
        int remaining = count;
        do
        {
          VizitProperty local;

          local = new VizitProperty();
          local.Read(reader);
          vizitPropertyList.Add(local);
          remaining--;
        }
        while (remaining > 0);
      }
      GC.KeepAlive(this);
    }

    public void Write(BinaryWriter writer)
    {
      writer.Write(GroupName);
      writer.Write(vizitPropertyList.Count);
      int index = 0;
      if (0 < vizitPropertyList.Count)
      {
        do
        {
          vizitPropertyList[index].Write(writer);
          index++;
        } while (index < vizitPropertyList.Count);
      }
      GC.KeepAlive(this);
    }

  }
}
