/*
 * One element's export properties: six identifying strings followed by a list of
 * VizitPropertyGroup. The binary layout is Category, Family, FamilyType, Level, Layer, InstanceID,
 * an Int32 group count, and then each group as its name, an Int32 count and that many name/value
 * pairs. Read and Write must stay in step field by field.
 */
namespace ValleLia.Tools
{
  using System.Collections.Generic;
  using System;
  using System.IO;

  public class VizitPropertyInfo
  {
    /// <summary>
    /// カテゴリ名
    /// </summary>
    public string Category;
    /// <summary>
    /// ファミリ名
    /// </summary>
    public string Family;
    /// <summary>
    /// ファミリタイプ名
    /// </summary>
    public string FamilyType;
    /// <summary>
    /// 図示レベル（LOD）
    /// </summary>
    public string Level;
    /// <summary>
    /// レイヤ名
    /// </summary>
    public string Layer;
    /// <summary>
    /// インスタンスID
    /// </summary>
    public string InstanceID;

    private List<VizitPropertyGroup> vizitPropertyGroupList;

    /// <summary>
    /// ビルトインパラメータ、またはローカルパラメータのリスト
    /// </summary>
    public List<VizitPropertyGroup> VizitPropertyGroupList => vizitPropertyGroupList;

    /// <summary>
    /// Strings start as "" because BinaryWriter.Write(string) throws ArgumentNullException on null,
    /// so assigning null to any of them makes Write fail.
    /// </summary>
    public VizitPropertyInfo()
    {
      this.Category = "";
      this.Family = "";
      this.FamilyType = "";
      this.Level = "";
      this.Layer = "";
      this.InstanceID = "";
      vizitPropertyGroupList = new List<VizitPropertyGroup>();
    }

    public void Read(BinaryReader reader)
    {
      this.Category = reader.ReadString();
      this.Family = reader.ReadString();
      this.FamilyType = reader.ReadString();
      this.Level = reader.ReadString();
      this.Layer = reader.ReadString();
      this.InstanceID = reader.ReadString();
      // Clearing first makes Read replace earlier groups; a count of zero or less reads no groups.
      this.vizitPropertyGroupList.Clear();
      int count = reader.ReadInt32();
      if (0 < count)
      {
        int remaining = count;
        do
        {
          VizitPropertyGroup local;
          local = new VizitPropertyGroup();
          local.Read(reader);
          this.vizitPropertyGroupList.Add(local);
          remaining--;
        }
        while (remaining > 0);
      }
      GC.KeepAlive(this);
    }

    public void Write(BinaryWriter writer)
    {
      writer.Write(Category);
      writer.Write(Family);
      writer.Write(FamilyType);
      writer.Write(Level);
      writer.Write(Layer);
      writer.Write(InstanceID);
      writer.Write(vizitPropertyGroupList.Count);

      int index = 0;
      if (0 < vizitPropertyGroupList.Count)
      {
        do
        {
          vizitPropertyGroupList[index].Write(writer);
          index++;
        } while (index < vizitPropertyGroupList.Count);
      }
      GC.KeepAlive(this);
    }
  }
}
