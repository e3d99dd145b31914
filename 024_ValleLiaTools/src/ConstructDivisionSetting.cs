/*
 * Holds construct division entries keyed by uint id together with a separate id list giving their
 * sequence, and updates both when entries are added, removed, merged or cleared. Persistence goes
 * through SettingsProvider keys "Version", "Infos." and "Order." (optionally prefixed by a save
 * key) or through DictionaryReader/Writer, with file and stream overloads that wrap a temporary
 * SettingsProvider. The version read on load is kept in loadVersion so Convert can upgrade older
 * data afterwards, while every save writes version 2. AddRange, GetRange and Convert2016 move
 * entries between two settings, remapping names, ids and custom pattern numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
  [Serializable]
  public class ConstructDivisionSetting
  {
    /// <summary>
    /// Format version written by every Save and Write; Convert treats any lower loadVersion as old
    /// data.
    /// </summary>
    public const int Version = 2;

    /// <summary>
    /// Entries by id; they are also looked up by name through infos[name] and infos.Find.
    /// </summary>
    private ConstructDivisionInfos infos;

    /// <summary>
    /// Display sequence of entry ids; AddInfo, AddRange and Convert2016 append only non-zero ids
    /// returned by infos.Add.
    /// </summary>
    private ConstructDivisionOrder order;

    /// <summary>
    /// Version read by the last Load or Read; starts at 2 and is set to 2 by Convert after an
    /// upgrade.
    /// </summary>
    private int loadVersion;

    public ConstructDivisionSetting()
    {
      infos = new ConstructDivisionInfos();
      order = new ConstructDivisionOrder();
      loadVersion = 2;
    }

    public ConstructDivisionInfos Infos => infos;

    public ConstructDivisionOrder Order => order;

    public int LoadVersion => loadVersion;

    /// <summary>
    /// Returns entries in the sequence of order, resolving each id through infos; an entry whose id
    /// is not in order is left out.
    /// </summary>
    public List<ConstructDivisionInfo> GetInfoList()
    {
      List<ConstructDivisionInfo> list = new List<ConstructDivisionInfo>();
      List<UInt32> uint32List = new List<UInt32>();
      List<UInt32>.Enumerator enumerator = order.GetEnumerator();
      if (enumerator.MoveNext())
      {
        do
        {
          UInt32 id = enumerator.Current;
          ConstructDivisionInfo constructDivisionInfo = infos[id];
          list.Add(constructDivisionInfo);
          uint32List.Add(constructDivisionInfo.ID);
        }
        while (enumerator.MoveNext());
      }
      GC.KeepAlive(this);
      return list;
    }

    /// <summary>
    /// Unknown ids are ignored; otherwise the entry's ID is taken off order before the entry is
    /// dropped from infos.
    /// </summary>
    public void RemoveInfo(UInt32 id)
    {
      ConstructDivisionInfo constructDivisionInfo = infos[id];
      if (constructDivisionInfo == null)
      {
        GC.KeepAlive(this);
      }
      else
      {
        order.Remove(constructDivisionInfo.ID);
        infos.Remove(id);
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Returns the id from infos.Add; a zero id is returned as is without touching order, any other
    /// id is appended to the end of order.
    /// </summary>
    public UInt32 AddInfo(string name, short patternID, double height, [MarshalAs(UnmanagedType.U1)] bool linesFlag, double width, ConstructDivisionInfo.HeightType type, double floorHeight)
    {
      UInt32 id1 = infos.Add(name, patternID, height, linesFlag, width, type, floorHeight);
      if (id1 != 0U)
        order.Add(id1);
      GC.KeepAlive(this);
      return id1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetInfo(UInt32 id, string name, short patternID, double height, [MarshalAs(UnmanagedType.U1)] bool linesFlag, double width, ConstructDivisionInfo.HeightType type, double floorHeight)
    {
      // Updates the entry in place, so its id and its place in order stay the same; returns false
      // only when id is unknown.
      ConstructDivisionInfo constructDivisionInfo = infos[id];
      if (constructDivisionInfo == null)
        return false;
      constructDivisionInfo.Name = name;
      constructDivisionInfo.PatternID = patternID;
      constructDivisionInfo.LinesFlag = linesFlag;
      constructDivisionInfo.Width = width;
      constructDivisionInfo.Type = type;
      constructDivisionInfo.Height = height;
      constructDivisionInfo.FloorHeight = floorHeight;
      GC.KeepAlive(this);
      return true;
    }

    public void ClearInfos()
    {
      infos.Clear();
      order.Clear();
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Merges every entry of setting in the sequence of its order. A name with no match here is
    /// added and appended to order. On a name match, Overwrite copies the incoming values into the
    /// existing entry, Rename looks for a free or identical suffixed name, and other modes, or
    /// Rename with equal contents, keep the existing entry. replacedInfoIDs receives each source id
    /// mapped to the resulting id, with 0 mapped to 0.
    /// </summary>
    public void AddRange(ConstructDivisionSetting setting, ConstructDivisionSetting.AdditionMode additionMode, Int16Dictionary replacedCustomPatterns, UInt32Dictionary replacedInfoIDs)
    {
      if (replacedInfoIDs != null)
        replacedInfoIDs[0U] = 0U;
      List<UInt32>.Enumerator enumerator = setting.order.GetEnumerator();
      if (enumerator.MoveNext())
      {
        do
        {
          UInt32 index = enumerator.Current;
          ConstructDivisionInfo constructDivisionInfo1 = setting.infos[index].Clone();
          // Only pattern ids from 100 to 9999 are remapped; a custom pattern with no entry in the
          // map keeps its number.
          if (constructDivisionInfo1.PatternID >= 100 && constructDivisionInfo1.PatternID <= 9999)
          {
            Int16 ret1 = 1;
            if (replacedCustomPatterns != null && replacedCustomPatterns.TryGetValue(constructDivisionInfo1.PatternID, out ret1))
              constructDivisionInfo1.PatternID = ret1;
          }
          UInt32 key = infos.Find(constructDivisionInfo1.Name);
          if (key != 0U)
          {
            if (additionMode == ConstructDivisionSetting.AdditionMode.Overwrite)
              infos[key].Copy(constructDivisionInfo1);
            else if (additionMode == ConstructDivisionSetting.AdditionMode.Rename && !constructDivisionInfo1.EqualsInfo(infos[key]))
            {
              // Suffixes start at 2: for name "Wall" the tries are "Wall(2)", "Wall(3)" and so on,
              // ending at the first unused name or at one whose entry already equals the incoming
              // contents, which is then reused instead of adding a copy.
              int suffix = 1;
              string name;
              UInt32 id;
              while (true)
              {
                ++suffix;
                name = constructDivisionInfo1.Name + "(" + suffix + ")";
                id = infos.Find(name);
                if (id == 0U || infos[id].EqualsInfo(constructDivisionInfo1))
                  break;
              }
              if (id != 0U)
              {
                key = id;
              }
              else
              {
                UInt32 id1 = infos.Add(name, constructDivisionInfo1.PatternID, constructDivisionInfo1.Height, constructDivisionInfo1.LinesFlag, constructDivisionInfo1.Width, constructDivisionInfo1.Type, constructDivisionInfo1.FloorHeight);
                if (id1 != 0U)
                  order.Add(id1);
                GC.KeepAlive(this);
                key = id1;
              }
            }
          }
          else
          {
            double fh = constructDivisionInfo1.FloorHeight;
            ConstructDivisionInfo.HeightType ht = constructDivisionInfo1.Type;
            double width = constructDivisionInfo1.Width;
            bool lf = constructDivisionInfo1.LinesFlag;
            double h = constructDivisionInfo1.Height;
            short pid = constructDivisionInfo1.PatternID;
            string name = constructDivisionInfo1.Name;
            UInt32 id = infos.Add(name, pid, h, lf, width, ht, fh);
            if (id != 0U)
              order.Add(id);
            GC.KeepAlive(this);
            key = id;
          }
          // Maps the source id to the id now holding its contents; in Keep mode this is the
          // existing same-name entry, and it is 0 when infos.Add returned 0.
          if (replacedInfoIDs != null)
            replacedInfoIDs[index] = key;
        }
        while (enumerator.MoveNext());
      }
      GC.KeepAlive(this);
    }

    public void AddRange(ConstructDivisionSetting setting, ConstructDivisionSetting.AdditionMode additionMode, Int16Dictionary replacedCustomPatterns)
    {
      AddRange(setting, additionMode, replacedCustomPatterns, (UInt32Dictionary) null);
    }

    public void AddRange(ConstructDivisionSetting setting, ConstructDivisionSetting.AdditionMode additionMode)
    {
      AddRange(setting, additionMode, (Int16Dictionary) null, (UInt32Dictionary) null);
    }

    /// <summary>
    /// Builds a new setting holding clones of the requested entries. The order is copied whole and
    /// then pruned to ids in infoIDs, so the result keeps this setting's sequence rather than the
    /// sequence of infoIDs. Ids that are not in infos are skipped.
    /// </summary>
    public ConstructDivisionSetting GetRange(UInt32Collection infoIDs)
    {
      ConstructDivisionSetting constructDivisionSetting = new ConstructDivisionSetting();
      constructDivisionSetting.order.Copy(order);
      foreach (UInt32 infoId in infoIDs)
      {
        if (infos.Contains(infoId))
        {
          ConstructDivisionInfo info = infos[infoId];
          constructDivisionSetting.infos.Add(info.Clone());
        }
      }
      int index = 0;
      if (index < constructDivisionSetting.order.Count)
      {
        do
        {
          // The index advances only when the id is kept, because RemoveAt shifts the next id into
          // the current slot.
          if (!infoIDs.Contains(constructDivisionSetting.order[index]))
            constructDivisionSetting.order.RemoveAt(index);
          else
            ++index;
        }
        while (index < constructDivisionSetting.order.Count);
      }
      GC.KeepAlive(this);
      return constructDivisionSetting;
    }

    /// <summary>
    /// Stores the version as read, with no check, and loads infos without pattern tables; this
    /// overload returns true in every case.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(SettingsProvider setting)
    {
      int ret = 0;
      setting.GetValue("Version", ref ret);
      loadVersion = ret;
      infos.Load(setting, "Infos.", (CustomPatterns) null, (CustomPatterns) null, false);
      order.Load(setting, "Order.");
      GC.KeepAlive(this);
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(string filename)
    {
      FileStream fileStream = (FileStream) null;
      bool loaded = false;
      try
      {
        fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
        Read((Stream) fileStream);
        fileStream.Close();
        loaded = true;
      }
      catch (Exception)
      {
      }
      finally
      {
        fileStream?.Close();
      }
      GC.KeepAlive(this);
      return loaded;
    }

    /// <summary>
    /// Keys are prefixed by saveKey. Instead of reading a stored order, the ids that infos.Load
    /// reports in setIDs are appended to order in the reported sequence, without clearing order
    /// first.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(SettingsProvider setting, CustomPatterns patterns, string saveKey, Dictionary<UInt32, UInt32> usedNameIDs)
    {
      int ret = 0;
      string key = saveKey + "Version";
      setting.GetValue(key, ref ret);
      loadVersion = ret;
      UInt32Collection setIDs = new UInt32Collection();
      infos.Load(setting, saveKey + "Infos.", patterns, (CustomPatterns) null, true, usedNameIDs, setIDs);
      order.Add(setIDs);
      GC.KeepAlive(this);
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(string filename, CustomPatterns patterns, string saveKey, Dictionary<UInt32, UInt32> usedNameIDs)
    {
      FileStream fileStream = (FileStream) null;
      bool loaded = false;
      try
      {
        fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
        Read((Stream) fileStream, patterns, saveKey, usedNameIDs);
        fileStream.Close();
        loaded = true;
      }
      catch (Exception)
      {
      }
      finally
      {
        fileStream?.Close();
      }
      GC.KeepAlive(this);
      return loaded;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(SettingsProvider setting, CustomPatterns patterns)
    {
      int ret = 0;
      setting.GetValue("Version", ref ret);
      loadVersion = ret;
      // Lets infos.Load use patterns; the order is read from "Order." as in the other unprefixed
      // loads.
      infos.Load(setting, "Infos.", patterns, (CustomPatterns) null, true);
      order.Load(setting, "Order.");
      GC.KeepAlive(this);
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(string filename, CustomPatterns patterns)
    {
      FileStream fileStream = (FileStream) null;
      bool loaded = false;
      try
      {
        fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
        Read((Stream) fileStream, patterns);
        fileStream.Close();
        loaded = true;
      }
      catch (Exception)
      {
      }
      finally
      {
        fileStream?.Close();
      }
      GC.KeepAlive(this);
      return loaded;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(SettingsProvider setting, CustomPatterns patterns, CustomPatterns patternsFromFile)
    {
      int ret = 0;
      setting.GetValue("Version", ref ret);
      loadVersion = ret;
      // Passes both pattern tables to infos.Load; the order is read from "Order." as in the other
      // unprefixed loads.
      infos.Load(setting, "Infos.", patterns, patternsFromFile, true);
      order.Load(setting, "Order.");
      GC.KeepAlive(this);
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(string filename, CustomPatterns patterns, CustomPatterns patternsFromFile)
    {
      FileStream fileStream = (FileStream) null;
      bool loaded = false;
      try
      {
        fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
        Read((Stream) fileStream, patterns, patternsFromFile);
        fileStream.Close();
        loaded = true;
      }
      catch (Exception)
      {
      }
      finally
      {
        fileStream?.Close();
      }
      GC.KeepAlive(this);
      return loaded;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save(SettingsProvider setting)
    {
      // Writes the constant 2 rather than loadVersion.
      setting.SetValue("Version", 2);
      infos.Save(setting, "Infos.", (CustomPatterns) null, (CustomPatterns) null, false);
      order.Save(setting, "Order.");
      GC.KeepAlive(this);
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save(string filename)
    {
      FileStream fileStream = (FileStream) null;
      bool saved = false;
      try
      {
        // FileMode.Create replaces any existing file; exceptions are caught and give false.
        fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
        Write((Stream) fileStream);
        fileStream.Close();
        saved = true;
      }
      catch (Exception)
      {
      }
      finally
      {
        fileStream?.Close();
      }
      GC.KeepAlive(this);
      return saved;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save(SettingsProvider setting, CustomPatterns patterns, string saveKey)
    {
      string key = saveKey + "Version";
      setting.SetValue(key, 2);
      infos.Save(setting, saveKey + "Infos.", patterns, (CustomPatterns) null, true);
      order.Save(setting, saveKey + "Order.");
      GC.KeepAlive(this);
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save(SettingsProvider setting, CustomPatterns patterns)
    {
      setting.SetValue("Version", 2);
      infos.Save(setting, "Infos.", patterns, (CustomPatterns) null, true);
      order.Save(setting, "Order.");
      GC.KeepAlive(this);
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save(string filename, CustomPatterns patterns)
    {
      FileStream fileStream = (FileStream) null;
      bool saved = false;
      try
      {
        fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
        Write((Stream) fileStream, patterns);
        fileStream.Close();
        saved = true;
      }
      catch (Exception)
      {
      }
      finally
      {
        fileStream?.Close();
      }
      GC.KeepAlive(this);
      return saved;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save(SettingsProvider setting, CustomPatterns patterns, CustomPatterns patternsToFile)
    {
      setting.SetValue("Version", 2);
      infos.Save(setting, "Infos.", patterns, patternsToFile, true);
      order.Save(setting, "Order.");
      GC.KeepAlive(this);
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save(string filename, CustomPatterns patterns, CustomPatterns patternsToFile)
    {
      FileStream fileStream = (FileStream) null;
      bool saved = false;
      try
      {
        fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
        Write((Stream) fileStream, patterns, patternsToFile);
        fileStream.Close();
        saved = true;
      }
      catch (Exception)
      {
      }
      finally
      {
        fileStream?.Close();
      }
      GC.KeepAlive(this);
      return saved;
    }

    /// <summary>
    /// DictionaryReader counterpart of Load, using the prefixes "Version", "Infos." and "Order."
    /// after key; no pattern tables are involved.
    /// </summary>
    public void Read(DictionaryReader reader, string key)
    {
      int ret = 0;
      reader.ReadInt32(key + "Version", ref ret);
      loadVersion = ret;
      infos.Read(reader, key + "Infos.");
      order.Read(reader, key + "Order.");
      GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Read(Stream stream)
    {
      SettingsProvider setting = new SettingsProvider();
      setting.Read(stream);
      return Load(setting);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Read(Stream stream, CustomPatterns patterns, string saveKey, Dictionary<UInt32, UInt32> usedNameIDs)
    {
      SettingsProvider setting = new SettingsProvider();
      setting.Read(stream);
      return Load(setting, patterns, saveKey, usedNameIDs);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Read(Stream stream, CustomPatterns patterns)
    {
      SettingsProvider setting = new SettingsProvider();
      setting.Read(stream);
      return Load(setting, patterns);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Read(Stream stream, CustomPatterns patterns, CustomPatterns patternsFromFile)
    {
      SettingsProvider setting = new SettingsProvider();
      setting.Read(stream);
      return Load(setting, patterns, patternsFromFile);
    }

    public void Write(DictionaryWriter writer, string key)
    {
      writer.WriteInt32(key + "Version", 2);
      infos.Write(writer, key + "Infos.");
      order.Write(writer, key + "Order.");
      GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Write(Stream stream)
    {
      // Settings are gathered into the provider first and serialized to the stream afterwards; the
      // result is the one Save returned.
      SettingsProvider setting = new SettingsProvider();
      bool saved = Save(setting);
      setting.Write(stream);
      GC.KeepAlive(this);
      return saved;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Write(Stream stream, CustomPatterns patterns)
    {
      SettingsProvider setting = new SettingsProvider();
      bool saved = Save(setting, patterns);
      setting.Write(stream);
      GC.KeepAlive(this);
      return saved;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Write(Stream stream, CustomPatterns patterns, CustomPatterns patternsToFile)
    {
      SettingsProvider setting = new SettingsProvider();
      bool saved = Save(setting, patterns, patternsToFile);
      setting.Write(stream);
      GC.KeepAlive(this);
      return saved;
    }

    /// <summary>
    /// Replaces loadVersion and both collections with those of source; Clone calls this on a fresh
    /// instance.
    /// </summary>
    public void Copy(ConstructDivisionSetting source)
    {
      loadVersion = source.loadVersion;
      infos.Copy(source.infos);
      order.Copy(source.order);
      GC.KeepAlive(this);
    }

    public ConstructDivisionSetting Clone()
    {
      ConstructDivisionSetting constructDivisionSetting = new ConstructDivisionSetting();
      constructDivisionSetting.Copy(this);
      return constructDivisionSetting;
    }

    /// <summary>
    /// Equal when both the entries and the order match; loadVersion is not compared.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(object obj)
    {
      ConstructDivisionSetting constructDivisionSetting = obj as ConstructDivisionSetting;
      if (constructDivisionSetting == null)
        return false;
      if (!infos.Equals(constructDivisionSetting.infos))
      {
        GC.KeepAlive(this);
        return false;
      }
      if (!order.Equals(constructDivisionSetting.order))
      {
        GC.KeepAlive(this);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Upgrades data at a version below 2; at 2 or above nothing changes. Heights are taken from
    /// source by matching names, then every entry here gets LinesFlag false and Width 2.0, and
    /// loadVersion becomes 2, so a second call does nothing.
    /// </summary>
    public void Convert(ConstructDivisionSetting source, int version)
    {
      if (version >= 2)
        return;
      Dictionary<UInt32, ConstructDivisionInfo>.ValueCollection.Enumerator enumerator1 = source.infos.Values.GetEnumerator();
      if (enumerator1.MoveNext())
      {
        do
        {
          ConstructDivisionInfo current = enumerator1.Current;
          // A source entry whose name is absent here is skipped.
          ConstructDivisionInfo constructDivisionInfo = infos[current.Name];
          if (constructDivisionInfo != null)
            constructDivisionInfo.Height = current.Height;
        }
        while (enumerator1.MoveNext());
      }
      Dictionary<UInt32, ConstructDivisionInfo>.ValueCollection.Enumerator enumerator2 = infos.Values.GetEnumerator();
      if (enumerator2.MoveNext())
      {
        do
        {
          ConstructDivisionInfo current = enumerator2.Current;
          current.LinesFlag = false;
          current.Width = 2.0;
        }
        while (enumerator2.MoveNext());
      }
      loadVersion = 2;
    }

    /// <summary>
    /// Uses this instance's own loadVersion, so the upgrade applies to whatever version the last
    /// Load or Read stored.
    /// </summary>
    public void Convert(ConstructDivisionSetting source)
    {
      Convert(source, loadVersion);
    }

    /// <summary>
    /// Adds source entries whose names are missing here, walking source in its order and placing
    /// each new id right after the entry that preceded it in source, when that predecessor exists
    /// here by name. Example: source A,B,C and here A,X,C: B is appended to give A,X,C,B; A sits at
    /// index 0, not Count-2, so B moves to index 1, giving A,B,X,C; C already exists and is
    /// skipped.
    /// </summary>
    public void Convert2016(ConstructDivisionSetting source)
    {
      ConstructDivisionInfo constructDivisionInfo1 = null;
      List<UInt32>.Enumerator enumerator = source.order.GetEnumerator();
      if (enumerator.MoveNext())
      {
        do
        {
          UInt32 current = enumerator.Current;
          ConstructDivisionInfo info = source.infos[current];
          if (infos[info.Name] == null)
          {
            double fh = info.FloorHeight;
            ConstructDivisionInfo.HeightType ht = info.Type;
            double width = info.Width;
            bool lf = info.LinesFlag;
            double h = info.Height;
            short pid = info.PatternID;
            string name = info.Name;
            UInt32 id1 = infos.Add(name, pid, h, lf, width, ht, fh);
            if (id1 != 0U)
              order.Add(id1);
            GC.KeepAlive(this);
            if (constructDivisionInfo1 != null)
            {
              ConstructDivisionInfo constructDivisionInfo2 = infos[constructDivisionInfo1.Name];
              if (constructDivisionInfo2 != null)
              {
                int index = order.IndexOf(constructDivisionInfo2.ID);
                // Count-2 means the predecessor already sits just before the newly appended id, so
                // no move is needed.
                if (index != order.Count - 2)
                {
                  order.Remove(id1);
                  order.Insert(index + 1, id1);
                }
              }
            }
          }
          // The predecessor advances on every source entry, including ones already present here.
          constructDivisionInfo1 = info;
        }
        while (enumerator.MoveNext());
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Checks infos only, not order.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Contains(UInt32 id)
    {
      bool contains = infos.Contains(id);
      GC.KeepAlive(this);
      return contains;
    }

    /// <summary>
    /// AddRange tests only Overwrite and Rename, so Keep and the values from 3 on leave a same-name
    /// entry as it is there.
    /// </summary>
    public enum AdditionMode
    {
      Keep,
      Overwrite,
      Rename,
      // 呼び出し側が使う項目
      AllTable = 3,
      NotDuplicationIsNameAddition = 4,
      TargetLeaveBack = 5,
    }
  }
}
