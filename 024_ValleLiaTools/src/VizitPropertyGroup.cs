namespace ValleLia.Tools
{
  using System;
  using System.Collections.Generic;
  using System.IO;

  public class VizitPropertyGroup
  {
    private List<VizitProperty> vizitPropertyList;

    public string GroupName;

    public List<VizitProperty> VizitPropertyList => vizitPropertyList;

    public VizitPropertyGroup()
    {
      vizitPropertyList = new List<VizitProperty>();
    }

    public void Read(BinaryReader reader)
    {
      GroupName = reader.ReadString();

      vizitPropertyList.Clear();

      int num = reader.ReadInt32();
      if (0 < num)
      {
        int num1 = num;
        do
        {
          VizitProperty local;

          local = new VizitProperty();
          local.Read(reader);
          vizitPropertyList.Add(local);
          num1--;
        }
        while (num1 > 0);
      }
      GC.KeepAlive(this);
    }

    public void Write(BinaryWriter writer)
    {
      writer.Write(GroupName);
      writer.Write(vizitPropertyList.Count);
      int num = 0;
      if (0 < vizitPropertyList.Count)
      {
        do
        {
          vizitPropertyList[num].Write(writer);
          num++;
        } while (num < vizitPropertyList.Count);
      }
      GC.KeepAlive(this);
    }

  }
}
