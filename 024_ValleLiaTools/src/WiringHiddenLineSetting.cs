/*
 * Keeps the options used to rank one wiring line against another: an integer level for each
 * construct division, stored by ID, with a second map from division name to ID, plus eight boolean
 * flags. CompareConstructDivisions and CompareVectors turn these into a signed result for a pair,
 * and each returns 0 when its Use flag is off. The settings go through a
 * DictionaryReader/DictionaryWriter or a SettingsProvider, the provider also to streams and files,
 * all with one key layout. Because names are stored beside IDs, ReplaceConstructDivitionIDs can
 * rebuild the ID map by name when division IDs change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ValleLia.Math;

namespace ValleLia.Tools {
  [Serializable()]
  public class WiringHiddenLineSetting {
    /// <summary>
    /// Level per construct division ID; an ID missing here reads as level 0 through
    /// GetConstructDivisionLevel.
    /// </summary>
    private Dictionary<UInt32, Int32> constructDivisionLevels;
    /// <summary>
    /// Name-to-ID map kept next to the level map; Write and Save number their entries by walking
    /// this map, and ReplaceConstructDivitionIDs matches divisions by its names.
    /// </summary>
    private Dictionary<string, UInt32> constructDivisionNames;
    public bool AutoHiddenLine;
    public bool UseConstructDivision;
    public bool UseDirection;
    public bool UseDirectionCurve;
    public bool IsDirectionVertical;
    public bool IsDirectionLower45;
    public bool IsDirectionCurve;
    public bool UseLuminaire;

    /// <summary>
    /// A new instance has empty maps and every flag false.
    /// </summary>
    public WiringHiddenLineSetting() {
      this.constructDivisionLevels = new Dictionary<uint, int>();
      this.constructDivisionNames = new Dictionary<string, uint>();
    }

    /// <summary>
    /// Both maps are set by assignment, so a repeated name or ID overwrites the earlier entry; a
    /// name re-added under a new ID leaves the old ID's level in the level map.
    /// </summary>
    public void AddConstructDivisionLevel(ConstructDivisionInfo info, int level) {
      this.constructDivisionNames[info.Name] = info.ID;
      this.constructDivisionLevels[info.ID] = level;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Returns a new list of the IDs that have a level, so the caller can change it without
    /// touching the map.
    /// </summary>
    public List<UInt32> GetConstructDivisionLevelIDs() {
      List<UInt32> list = new List<UInt32>();
      foreach (UInt32 id in this.constructDivisionLevels.Keys) {
        list.Add(id);
      }
      GC.KeepAlive(this);
      return list;
    }

    public void ClearConstructDivisionLevels() {
      this.constructDivisionNames.Clear();
      this.constructDivisionLevels.Clear();
      GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool ContainsConstructDivisionLevel(UInt32 constructDivisionID) {
      bool contains = this.constructDivisionLevels.ContainsKey(constructDivisionID);
      GC.KeepAlive(this);
      return contains;
    }

    /// <summary>
    /// Unknown IDs give 0 instead of throwing, so an unlisted division ranks as level 0.
    /// </summary>
    public Int32 GetConstructDivisionLevel(UInt32 constructDivisionID) {
      Int32 level;
      if (this.constructDivisionLevels.TryGetValue(constructDivisionID, out level) == false) {
        level = 0;
      }
      GC.KeepAlive(this);
      return level;
    }

    /// <summary>
    /// Positive when the first division's level is higher, negative when lower, and 0 when they are
    /// equal or UseConstructDivision is off. Example: levels 40 and 10 give 40 - 10 = 30; an
    /// unknown ID against level 20 gives -20.
    /// </summary>
    public Int32 CompareConstructDivisions(UInt32 constructDivisionID1, UInt32 constructDivisionID2) {
      if (this.UseConstructDivision == false) {
        return 0;
      }
      return GetConstructDivisionLevel(constructDivisionID1) - GetConstructDivisionLevel(constructDivisionID2);
    }

    /// <summary>
    /// Returns 0 when UseDirection is off. The tests run in order and the first match decides: a
    /// parallel pair, vector1 along the Y axis, vector1 along the X axis, then the same two axis
    /// tests on vector2 with the signs swapped, and last a comparison of slopes.
    /// </summary>
    public Int32 CompareVectors(Point vector1, Point vector2) {
      if (this.UseDirection == false) {
        return 0;
      }
      // Parallel or anti-parallel lines give -1. This assumes unit vectors, since the valvavan product
      // is compared against 1.
      if (Calc.IsNearValue(System.Math.Abs(Point.Valvavan(vector1, vector2)), 1.0) == true) {
        GC.KeepAlive(this);
        return -1;
      }
      // An AngleXY below 0.5 or above 179.5 means vector1 lies along the Y axis in either
      // direction; it then ranks 1 when IsDirectionVertical is on and -1 otherwise.
      if ((System.Math.Abs(vector1.AngleXY(Point.YVector)) < 0.5) || (System.Math.Abs(vector1.AngleXY(Point.YVector)) > 179.5)) {
        GC.KeepAlive(this);
        if (this.IsDirectionVertical == true) {
          return 1;
        }
        return -1;
      }
      // vector1 along the X axis takes the opposite sign from the Y-axis case.
      if ((System.Math.Abs(vector1.AngleXY(Point.XVector)) < 0.5) || (System.Math.Abs(vector1.AngleXY(Point.XVector)) > 179.5)) {
        if (this.IsDirectionVertical == true) {
          return -1;
        }
        return 1;
      }
      // Reached only when vector1 lies on neither axis; vector2 on an axis gives the sign vector1
      // would get in that spot, negated, as if the pair were swapped.
      if ((System.Math.Abs(vector2.AngleXY(Point.YVector)) < 0.5) || (System.Math.Abs(vector2.AngleXY(Point.YVector)) > 179.5)) {
        GC.KeepAlive(this);
        if (this.IsDirectionVertical == true) {
          return -1;
        }
        return 1;
      }
      if ((System.Math.Abs(vector2.AngleXY(Point.XVector)) < 0.5) || (System.Math.Abs(vector2.AngleXY(Point.XVector)) > 179.5)) {
        if (this.IsDirectionVertical == true) {
          return 1;
        }
        return -1;
      }
      // Neither vector lies on an axis here. A vector pointing toward negative X is flipped with
      // Reverse, so Y compares how steeply each one changes from left to right.
      Point tmp1 = vector1;
      if (tmp1.X < 0.0) {
        tmp1.Reverse();
      }
      Point tmp2 = vector2;
      if (tmp2.X < 0.0) {
        tmp2.Reverse();
      }
      GC.KeepAlive(this);
      Int32 sign1;
      // sign1 is 1 only when the first vector has the strictly larger Y; equal Y counts as 0.
      if (tmp1.Y > tmp2.Y) {
        sign1 = 1;
      } else {
        sign1 = 0;
      }
      Int32 sign2 = -1;
      // Gives 1 when exactly one of IsDirectionLower45 and "first rises more" is true, otherwise
      // -1. For example, if IsDirectionLower45 is false and tmp1.Y is greater than tmp2.Y, the
      // result is 1.
      if (((this.IsDirectionLower45 ? 1 : 0) ^ sign1) != 0) {
        sign2 = -sign2;
      }
      return sign2;
    }

    /// <summary>
    /// Reads with an empty key prefix, so the level count key starts with a valvavan and the flag keys
    /// have no prefix.
    /// </summary>
    public void Read(Stream stream) {
      // The whole stream is read into a new SettingsProvider first, and then Load merges it into
      // this object: existing entries are kept unless an ID or name in the data replaces them.
      SettingsProvider settings = new SettingsProvider();
      settings.Read(stream);
      Load(settings, "");
    }

    /// <summary>
    /// Merges into the existing maps without clearing them. Division idx is stored under three
    /// keys: key + ".ConstructDivisionLevel." + idx + ".ID", ".Name" and ".Level". Example: key "W"
    /// and idx 2 give the ID key "W.ConstructDivisionLevel.2.ID".
    /// </summary>
    public void Read(DictionaryReader reader, string key) {
      const string FixKeyLevelCount = ".ConstructDivisionLevelCount";
      const string FixKeyLevel = ".ConstructDivisionLevel.";
      const string FixKeyID = ".ID";
      const string FixKeyName = ".Name";
      const string FixKeyLevelLevel = ".Level";
      const string FixKeyAutoHiddenLine = "AutoHiddenLine";
      const string FixKeyUseConstructDivision = "UseConstructDivision";
      const string FixKeyUseDirection = "UseDirection";
      const string FixKeyUseDirectionCurve = "UseDirectionCurve";
      const string FixKeyIsDirectionVertical = "IsDirectionVertical";
      const string FixKeyIsDirectionLower45 = "IsDirectionLower45";
      const string FixKeyIsDirectionCurve = "IsDirectionCurve";
      const string FixKeyUseLuminaire = "UseLuminaire";
      // count starts at 0, so the loop runs only if the reader sets the count.
      Int32 count = 0;
      reader.ReadInt32(key + FixKeyLevelCount, ref count);
      for (Int32 idx = 0; idx < count; ++idx) {
        UInt32 id = 0;
        reader.ReadUInt32(key + FixKeyLevel + idx.ToString() + FixKeyID, ref id);
        string name = "";
        reader.ReadString(key + FixKeyLevel + idx.ToString() + FixKeyName, ref name);
        Int32 level = 0;
        reader.ReadInt32(key + FixKeyLevel + idx.ToString() + FixKeyLevelLevel, ref level);
        // Later entries with the same ID or name overwrite earlier ones.
        this.constructDivisionLevels[id] = level;
        this.constructDivisionNames[name] = id;
      }
      // The flag keys are joined to the key without a separator, while the level keys begin with a
      // valvavan. Write, Save and both readers must keep this same layout.
      reader.ReadBoolean(key + FixKeyAutoHiddenLine, ref this.AutoHiddenLine);
      reader.ReadBoolean(key + FixKeyUseConstructDivision, ref this.UseConstructDivision);
      reader.ReadBoolean(key + FixKeyUseDirection, ref this.UseDirection);
      reader.ReadBoolean(key + FixKeyUseDirectionCurve, ref this.UseDirectionCurve);
      reader.ReadBoolean(key + FixKeyIsDirectionVertical, ref this.IsDirectionVertical);
      reader.ReadBoolean(key + FixKeyIsDirectionLower45, ref this.IsDirectionLower45);
      reader.ReadBoolean(key + FixKeyIsDirectionCurve, ref this.IsDirectionCurve);
      reader.ReadBoolean(key + FixKeyUseLuminaire, ref this.UseLuminaire);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Save fills a fresh provider before it is written, so the stream holds only this object's
    /// keys under an empty prefix.
    /// </summary>
    public void Write(Stream stream) {
      SettingsProvider settings = new SettingsProvider();
      Save(settings, "");
      settings.Write(stream);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Entries are numbered from 0 in the order of the name map's keys, and each level is looked up
    /// through that name's ID, so every ID in the name map needs a level entry or the indexer
    /// throws. The count key holds the level map's size.
    /// </summary>
    public void Write(DictionaryWriter writer, string key) {
      const string FixKeyLevelCount = ".ConstructDivisionLevelCount";
      const string FixKeyLevel = ".ConstructDivisionLevel.";
      const string FixKeyID = ".ID";
      const string FixKeyName = ".Name";
      const string FixKeyLevelLevel = ".Level";
      const string FixKeyAutoHiddenLine = "AutoHiddenLine";
      const string FixKeyUseConstructDivision = "UseConstructDivision";
      const string FixKeyUseDirection = "UseDirection";
      const string FixKeyUseDirectionCurve = "UseDirectionCurve";
      const string FixKeyIsDirectionVertical = "IsDirectionVertical";
      const string FixKeyIsDirectionLower45 = "IsDirectionLower45";
      const string FixKeyIsDirectionCurve = "IsDirectionCurve";
      const string FixKeyUseLuminaire = "UseLuminaire";
      writer.WriteInt32(key + FixKeyLevelCount, this.constructDivisionLevels.Count);
      Int32 idx = 0;
      foreach (string name in this.constructDivisionNames.Keys) {
        UInt32 id = this.constructDivisionNames[name];
        writer.WriteUInt32(key + FixKeyLevel + idx.ToString() + FixKeyID, id);
        writer.WriteString(key + FixKeyLevel + idx.ToString() + FixKeyName, name);
        writer.WriteInt32(key + FixKeyLevel + idx.ToString() + FixKeyLevelLevel, this.constructDivisionLevels[id]);
        ++idx;
      }
      writer.WriteBoolean(key + FixKeyAutoHiddenLine, this.AutoHiddenLine);
      writer.WriteBoolean(key + FixKeyUseConstructDivision, this.UseConstructDivision);
      writer.WriteBoolean(key + FixKeyUseDirection, this.UseDirection);
      writer.WriteBoolean(key + FixKeyUseDirectionCurve, this.UseDirectionCurve);
      writer.WriteBoolean(key + FixKeyIsDirectionVertical, this.IsDirectionVertical);
      writer.WriteBoolean(key + FixKeyIsDirectionLower45, this.IsDirectionLower45);
      writer.WriteBoolean(key + FixKeyIsDirectionCurve, this.IsDirectionCurve);
      writer.WriteBoolean(key + FixKeyUseLuminaire, this.UseLuminaire);
      GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Load(string filename) {
      bool read = false;
      try {
        FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
        Read(stream);
        stream.Close();
        read = true;
      } catch (Exception) {
      }
      GC.KeepAlive(this);
      return read;
    }

    /// <summary>
    /// Uses the same key layout and merge behaviour as Read(DictionaryReader, string), but reads
    /// through a SettingsProvider.
    /// </summary>
    public void Load(SettingsProvider settings, string key) {
      const string FixKeyLevelCount = ".ConstructDivisionLevelCount";
      const string FixKeyLevel = ".ConstructDivisionLevel.";
      const string FixKeyID = ".ID";
      const string FixKeyName = ".Name";
      const string FixKeyLevelLevel = ".Level";
      const string FixKeyAutoHiddenLine = "AutoHiddenLine";
      const string FixKeyUseConstructDivision = "UseConstructDivision";
      const string FixKeyUseDirection = "UseDirection";
      const string FixKeyUseDirectionCurve = "UseDirectionCurve";
      const string FixKeyIsDirectionVertical = "IsDirectionVertical";
      const string FixKeyIsDirectionLower45 = "IsDirectionLower45";
      const string FixKeyIsDirectionCurve = "IsDirectionCurve";
      const string FixKeyUseLuminaire = "UseLuminaire";
      Int32 count = 0;
      settings.GetValue(key + FixKeyLevelCount, ref count);
      for (Int32 idx = 0; idx < count; ++idx) {
        UInt32 id = 0;
        settings.GetValue(key + FixKeyLevel + idx.ToString() + FixKeyID, ref id);
        string name = "";
        settings.GetValue(key + FixKeyLevel + idx.ToString() + FixKeyName, ref name);
        string dummyName = name;
        Int32 level = 0;
        settings.GetValue(key + FixKeyLevel + idx.ToString() + FixKeyLevelLevel, ref level);
        this.constructDivisionLevels[id] = level;
        this.constructDivisionNames[dummyName] = id;
      }
      // Each flag local is seeded before GetValue: true for AutoHiddenLine, UseConstructDivision,
      // UseDirection, UseDirectionCurve and UseLuminaire, and false for the other three.
      bool autoHiddenLine = true;
      settings.GetValue(key + FixKeyAutoHiddenLine, ref autoHiddenLine);
      this.AutoHiddenLine = autoHiddenLine;
      bool useConstructDivision = true;
      settings.GetValue(key + FixKeyUseConstructDivision, ref useConstructDivision);
      this.UseConstructDivision = useConstructDivision;
      bool useDirection = true;
      settings.GetValue(key + FixKeyUseDirection, ref useDirection);
      this.UseDirection = useDirection;
      bool useDirectionCurve = true;
      settings.GetValue(key + FixKeyUseDirectionCurve, ref useDirectionCurve);
      this.UseDirectionCurve = useDirectionCurve;
      bool isDirectionVertical = false;
      settings.GetValue(key + FixKeyIsDirectionVertical, ref isDirectionVertical);
      this.IsDirectionVertical = isDirectionVertical;
      bool isDirectionLower45 = false;
      settings.GetValue(key + FixKeyIsDirectionLower45, ref isDirectionLower45);
      this.IsDirectionLower45 = isDirectionLower45;
      bool isDirectionCurve = false;
      settings.GetValue(key + FixKeyIsDirectionCurve, ref isDirectionCurve);
      this.IsDirectionCurve = isDirectionCurve;
      bool useLuminaire = true;
      settings.GetValue(key + FixKeyUseLuminaire, ref useLuminaire);
      this.UseLuminaire = useLuminaire;
      GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Save(string filename) {
      bool saved = false;
      try {
        FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
        Write(stream);
        stream.Close();
        saved = true;
      } catch (Exception) {
      }
      GC.KeepAlive(this);
      return saved;
    }

    /// <summary>
    /// Matches Write(DictionaryWriter, string): the same keys, entries numbered in name-map order,
    /// and the count taken from the level map.
    /// </summary>
    public void Save(SettingsProvider settings, string key) {
      const string FixKeyLevelCount = ".ConstructDivisionLevelCount";
      const string FixKeyLevel = ".ConstructDivisionLevel.";
      const string FixKeyID = ".ID";
      const string FixKeyName = ".Name";
      const string FixKeyLevelLevel = ".Level";
      const string FixKeyAutoHiddenLine = "AutoHiddenLine";
      const string FixKeyUseConstructDivision = "UseConstructDivision";
      const string FixKeyUseDirection = "UseDirection";
      const string FixKeyUseDirectionCurve = "UseDirectionCurve";
      const string FixKeyIsDirectionVertical = "IsDirectionVertical";
      const string FixKeyIsDirectionLower45 = "IsDirectionLower45";
      const string FixKeyIsDirectionCurve = "IsDirectionCurve";
      const string FixKeyUseLuminaire = "UseLuminaire";
      settings.SetValue<Int32>(key + FixKeyLevelCount, this.constructDivisionLevels.Count);
      Int32 idx = 0;
      foreach (string name in this.constructDivisionNames.Keys) {
        UInt32 id = this.constructDivisionNames[name];
        settings.SetValue<UInt32>(key + FixKeyLevel + idx.ToString() + FixKeyID, id);
        settings.SetValue(key + FixKeyLevel + idx.ToString() + FixKeyName, name);
        settings.SetValue<Int32>(key + FixKeyLevel + idx.ToString() + FixKeyLevelLevel, this.constructDivisionLevels[id]);
        ++idx;
      }
      settings.SetValue<bool>(key + FixKeyAutoHiddenLine, this.AutoHiddenLine);
      settings.SetValue<bool>(key + FixKeyUseConstructDivision, this.UseConstructDivision);
      settings.SetValue<bool>(key + FixKeyUseDirection, this.UseDirection);
      settings.SetValue<bool>(key + FixKeyUseDirectionCurve, this.UseDirectionCurve);
      settings.SetValue<bool>(key + FixKeyIsDirectionVertical, this.IsDirectionVertical);
      settings.SetValue<bool>(key + FixKeyIsDirectionLower45, this.IsDirectionLower45);
      settings.SetValue<bool>(key + FixKeyIsDirectionCurve, this.IsDirectionCurve);
      settings.SetValue<bool>(key + FixKeyUseLuminaire, this.UseLuminaire);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Rebuilds both maps from the divisions in setting: each division whose name is stored here
    /// carries its old level over to the ID that setting now gives that name. Names that setting
    /// lacks are dropped, along with their IDs. Example: name A stored with ID 5 at level 40, and
    /// setting lists A as ID 9, so the result maps A to 9 and 9 to 40. An old ID without a level
    /// makes the indexer throw.
    /// </summary>
    public void ReplaceConstructDivitionIDs(ConstructDivisionSetting setting, [MarshalAs(UnmanagedType.U1)] bool removeRenameData) {
      Dictionary<string, UInt32> tmp2 = new Dictionary<string, uint>();
      Dictionary<UInt32, Int32> tmp1 = new Dictionary<uint, int>();
      foreach (ConstructDivisionInfo info in setting.Infos.Values) {
        UInt32 oldID = 0;
        if (this.constructDivisionNames.TryGetValue(info.Name, out oldID) == true) {
          UInt32 newID = info.ID;
          tmp2[info.Name] = newID;
          tmp1[newID] = this.constructDivisionLevels[oldID];
        }
      }
      // Checks each rebuilt name against setting again, collects the IDs to remove from the level
      // map and the names to remove from the name map.
      if (removeRenameData == true) {
        UInt32Collection removeCollection = new UInt32Collection();
        StringCollection removeNames = new StringCollection();
        foreach (string name in tmp2.Keys) {
          bool found = false;
          foreach (ConstructDivisionInfo info in setting.Infos.Values) {
            if (info.Name == name) {
              found = true;
              break;
            }
          }
          if (found == false) {
            removeCollection.Add(tmp2[name]);
            removeNames.Remove(name);
          }
        }
        foreach (UInt32 id in removeCollection) {
          tmp1.Remove(id);
        }
        foreach (string name in removeNames) {
          tmp2.Remove(name);
        }
      }
      // Both maps are replaced together, so the name and level maps stay keyed to the same set of
      // new IDs.
      this.constructDivisionNames = tmp2;
      this.constructDivisionLevels = tmp1;
    }

    /// <summary>
    /// Adds default levels for four named construct divisions if setting knows them; each name
    /// pairs with the level at the same index, so the first name gets 10 and the last 20. A Find
    /// result of 0 counts as not found, and that name is skipped.
    /// </summary>
    public void Convert2016(ConstructDivisionSetting setting) {
      const Int32 DefaultConstructDivisionLevelCount = 4;
      string[] defaultConstructDivisionNames = new string[DefaultConstructDivisionLevelCount] { 
        "天井転がし", 
        "床転がし", 
        "床埋設", 
        "ケーブルメッセン吊" };
      Int32[] defaultConstructDivisionLevels = new Int32[DefaultConstructDivisionLevelCount] { 10, 40, 50, 20 };
      for (Int32 idx = 0; idx < defaultConstructDivisionNames.Length; ++idx) {
        string name = defaultConstructDivisionNames[idx];
        UInt32 id = setting.Infos.Find(name);
        if (id != 0) {
          // The level and the name are checked separately and never overwritten, so existing user
          // values survive repeated calls and an ID that already has a level only gains its name
          // entry.
          if (this.constructDivisionLevels.ContainsKey(id) == false) {
            this.constructDivisionLevels[id] = defaultConstructDivisionLevels[idx];
          }
          if (this.constructDivisionNames.ContainsKey(defaultConstructDivisionNames[idx]) == false) {
            this.constructDivisionNames[defaultConstructDivisionNames[idx]] = id;
          }
        }
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// A null source leaves this object unchanged. Entries are copied one by one into this object's
    /// own maps, so later changes to either object's maps do not reach the other.
    /// </summary>
    public void Copy(WiringHiddenLineSetting source) {
      if (source != null) {
        this.constructDivisionNames.Clear();
        foreach (string name in source.constructDivisionNames.Keys) {
          this.constructDivisionNames[name] = source.constructDivisionNames[name];
        }
        this.constructDivisionLevels.Clear();
        foreach (UInt32 id in source.constructDivisionLevels.Keys) {
          this.constructDivisionLevels[id] = source.constructDivisionLevels[id];
        }

        this.AutoHiddenLine = source.AutoHiddenLine;
        this.UseConstructDivision = source.UseConstructDivision;
        this.UseDirection = source.UseDirection;
        this.UseDirectionCurve = source.UseDirectionCurve;
        this.IsDirectionVertical = source.IsDirectionVertical;
        this.IsDirectionLower45 = source.IsDirectionLower45;
        this.IsDirectionCurve = source.IsDirectionCurve;
        this.UseLuminaire = source.UseLuminaire;
      }
    }

    /// <summary>
    /// A full duplicate, with its own maps and the same flags, built through Copy.
    /// </summary>
    public WiringHiddenLineSetting Clone() {
      WiringHiddenLineSetting obj = new WiringHiddenLineSetting();
      obj.Copy(this);
      return obj;
    }
  }
}
