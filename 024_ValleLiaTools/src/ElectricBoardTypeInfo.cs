/*
 * Holds the item definitions for an electric board type setting: primary items carry a title and
 * an id, and secondary items add an item type that sorts load-capacity groups and selects a
 * free-text variant. Each class persists itself in two ways, through SettingsProvider Load/Save
 * and through DictionaryReader/DictionaryWriter Read/Write. The storage names are built by
 * appending fixed suffixes such as "ItemTitle" and "ItemId" to a key prefix the caller supplies,
 * so the same prefix must be used to save and to load. Secondary items are built through
 * CreateInstance, which picks the subclass from the item type. The virtual Copy, Clone, Equals and
 * persistence methods let the subclasses extend the base fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;

namespace ValleLia.Tools
{
  /// <summary>
  /// A title/id pair. ToString returns only the title.
  /// </summary>
  [Serializable]
  public class ElectricBoardTypeSettingPrimaryItemInfo
  {
    private string itemTitle;
    private uint itemId;

    public ElectricBoardTypeSettingPrimaryItemInfo()
    {
    }

    public string ItemTitle
    {
      get
      {
        return this.itemTitle;
      }
      set
      {
        this.itemTitle = value;
      }
    }

    public uint ItemId
    {
      get
      {
        return this.itemId;
      }
      set
      {
        this.itemId = value;
      }
    }

    /// <summary>
    /// Copies both fields in place, and source must not be null. Both fields are a string and a
    /// value type, so nothing the two objects hold can be changed through the other.
    /// </summary>
    public void Copy(ElectricBoardTypeSettingPrimaryItemInfo source)
    {
      this.itemTitle = source.itemTitle;
      this.itemId = source.itemId;
    }

    public ElectricBoardTypeSettingPrimaryItemInfo Clone()
    {
      return new ElectricBoardTypeSettingPrimaryItemInfo()
      {
        itemTitle = this.itemTitle,
        itemId = this.itemId
      };
    }

    /// <summary>
    /// Compares the title with string != (ordinal) and then the id, so a null source throws at the
    /// first comparison. This is an overload and not an override of object.Equals, so code that
    /// uses default equality still compares references.
    /// </summary>
    public bool Equals(ElectricBoardTypeSettingPrimaryItemInfo source)
    {
      if (this.itemTitle != source.itemTitle)
      {
        GC.KeepAlive((object) this);
        return false;
      }
      return this.itemId == source.itemId;
    }

    /// <summary>
    /// Reads the title and id from names built as key + suffix. With key "Item0." the title name is
    /// "Item0.ItemTitle", the same name Save writes, since nameof(ItemTitle) yields "ItemTitle".
    /// The version argument is accepted but not used here.
    /// </summary>
    public void Load(SettingsProvider settingsProvider, string key, int version)
    {
      string empty = string.Empty;
      settingsProvider.GetValue(key + nameof (ItemTitle), ref empty);
      this.itemTitle = empty;
      uint id = 0;
      settingsProvider.GetValue(key + "ItemId", ref id);
      this.itemId = id;
      GC.KeepAlive((object) this);
    }

    public void Save(SettingsProvider settingsProvider, string key)
    {
      string itemTitle = this.itemTitle;
      settingsProvider.SetValue(key + "ItemTitle", itemTitle);
      uint itemId = this.itemId;
      settingsProvider.SetValue<uint>(key + "ItemId", itemId);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Uses the same name layout as Load but goes through DictionaryReader. The locals are seeded
    /// with "" and 0 before the by-ref reads.
    /// </summary>
    public void Read(DictionaryReader reader, string key)
    {
      string str = "";
      reader.ReadString(key + "ItemTitle", ref str);
      this.itemTitle = str;
      uint itemId = 0;
      reader.ReadUInt32(key + "ItemId", ref itemId);
      this.itemId = itemId;
    }

    public void Write(DictionaryWriter writer, string key)
    {
      writer.WriteString(key + "ItemTitle", this.itemTitle);
      writer.WriteUInt32(key + "ItemId", this.itemId);
      GC.KeepAlive((object) this);
    }

    public override string ToString()
    {
      return this.itemTitle;
    }
  }

  /// <summary>
  /// Adds an item type to the title/id pair. The type drives the load-capacity groupings below, and
  /// through CreateInstance it also decides whether the free-text subclass is used.
  /// </summary>
  [Serializable]
  public class ElectricBoardTypeSettingSecondaryItemInfo
  {
    private string itemTitle;
    private ElectricBoardTypeSettingSecondaryItemType itemType;
    private uint itemId;

    public ElectricBoardTypeSettingSecondaryItemInfo()
    {
    }

    public string ItemTitle
    {
      get
      {
        return this.itemTitle;
      }
      set
      {
        this.itemTitle = value;
      }
    }

    public ElectricBoardTypeSettingSecondaryItemType ItemType
    {
      get
      {
        return this.itemType;
      }
      set
      {
        this.itemType = value;
      }
    }

    public uint ItemId
    {
      get
      {
        return this.itemId;
      }
      set
      {
        this.itemId = value;
      }
    }

    /// <summary>
    /// True for the four all-sum load-capacity types, one per unit (kVA, VA, kW, W). Every other
    /// type, Free included, returns false.
    /// </summary>
    public bool LoadCapacityAllSumType
    {
      get
      {
        switch (this.itemType)
        {
          case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kVA:
          case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_VA:
          case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kW:
          case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_W:
            return true;
          default:
            return false;
        }
      }
    }

    /// <summary>
    /// Gives the same grouping for the individual types. The two sets share no member, so a type
    /// satisfies at most one of the two properties.
    /// </summary>
    public bool LoadCapacityIndividualType
    {
      get
      {
        switch (this.itemType)
        {
          case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_kVA:
          case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_VA:
          case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_kW:
          case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_W:
            return true;
          default:
            return false;
        }
      }
    }

    /// <summary>
    /// Virtual, so that subclasses can call this and then copy their own extra state.
    /// </summary>
    public virtual void Copy(ElectricBoardTypeSettingSecondaryItemInfo source)
    {
      this.itemTitle = source.itemTitle;
      this.itemType = source.itemType;
      this.itemId = source.itemId;
    }

    public virtual ElectricBoardTypeSettingSecondaryItemInfo Clone()
    {
      return new ElectricBoardTypeSettingSecondaryItemInfo()
      {
        itemTitle = this.itemTitle,
        itemType = this.itemType,
        itemId = this.itemId
      };
    }

    /// <summary>
    /// Title, type and id must all match. The subclasses add a type check, so a base item and a
    /// subclass item with the same fields compare equal when the base item calls and unequal when
    /// the subclass item calls.
    /// </summary>
    public virtual bool Equals(ElectricBoardTypeSettingSecondaryItemInfo source)
    {
      if (this.itemTitle != source.itemTitle)
      {
        GC.KeepAlive((object) this);
        return false;
      }
      return this.itemType.Equals((object) source.itemType) && this.itemId == source.itemId;
    }

    /// <summary>
    /// Reads the type as a string and converts it with StringConvert.ToEnum. The local starts as
    /// the name of the Free member, so that name stands unless GetValue writes another one. For
    /// settings older than version 3, two older names are mapped first: "OpeMaxCurrent" becomes
    /// "OpeMaxCurrentIndividual", and "CircuitNumberSubscript" becomes "CircuitNumberSubscriptKey".
    /// From version 3 on, the stored name is used as it is.
    /// </summary>
    public virtual void Load(SettingsProvider settingsProvider, string key, int version)
    {
      string empty = string.Empty;
      settingsProvider.GetValue(key + "ItemTitle", ref empty);
      this.itemTitle = empty;
      string str1 = ElectricBoardTypeSettingSecondaryItemType.Free.ToString();
      settingsProvider.GetValue(key + "ItemType", ref str1);
      string str2 = str1;
      if (version < 3)
      {
        if (str2 == "OpeMaxCurrent")
          str2 = "OpeMaxCurrentIndividual";
        if (str2 == "CircuitNumberSubscript")
          str2 = "CircuitNumberSubscriptKey";
      }
      this.itemType = StringConvert.ToEnum<ElectricBoardTypeSettingSecondaryItemType>(str2);
      uint id = 0;
      settingsProvider.GetValue(key + "ItemId", ref id);
      this.itemId = id;
      GC.KeepAlive((object) this);
    }

    public virtual void Save(SettingsProvider settingsProvider, string key)
    {
      string itemTitle = this.itemTitle;
      settingsProvider.SetValue(key + "ItemTitle", itemTitle);
      ElectricBoardTypeSettingSecondaryItemType itemType = this.itemType;
      settingsProvider.SetValue<ElectricBoardTypeSettingSecondaryItemType>(key + "ItemType", itemType);
      uint itemId = this.itemId;
      settingsProvider.SetValue<uint>(key + "ItemId", itemId);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Free is assigned before ReadEnum, so it stays the type unless the reader writes another one.
    /// </summary>
    public virtual void Read(DictionaryReader reader, string key)
    {
      string str = "";
      reader.ReadString(key + "ItemTitle", ref str);
      this.itemTitle = str;
      this.itemType = ElectricBoardTypeSettingSecondaryItemType.Free;
      reader.ReadEnum<ElectricBoardTypeSettingSecondaryItemType>(key + "ItemType", ref this.itemType);
      uint itemId = 0;
      reader.ReadUInt32(key + "ItemId", ref itemId);
      this.itemId = itemId;
    }

    public virtual void Write(DictionaryWriter writer, string key)
    {
      writer.WriteString(key + "ItemTitle", this.itemTitle);
      ElectricBoardTypeSettingSecondaryItemType itemType = this.itemType;
      writer.WriteEnum<ElectricBoardTypeSettingSecondaryItemType>(key + "ItemType", itemType);
      uint itemId = this.itemId;
      writer.WriteUInt32(key + "ItemId", itemId);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// The Free type gets the free-text subclass so that it can carry prepared text candidates, and
    /// every other type gets the base class. For example, CreateInstance("Note", Free, 5) returns
    /// an ElectricBoardTypeSettingSecondaryFreeTextItemInfo with those three fields set. No type
    /// maps to the combined-system-diagram subclass here.
    /// </summary>
    public static ElectricBoardTypeSettingSecondaryItemInfo CreateInstance(string itemTitle, ElectricBoardTypeSettingSecondaryItemType itemType, uint itemId)
    {
      ElectricBoardTypeSettingSecondaryItemInfo itemTypeSettingSecondaryItemInfo = itemType != ElectricBoardTypeSettingSecondaryItemType.Free ? new ElectricBoardTypeSettingSecondaryItemInfo() : (ElectricBoardTypeSettingSecondaryItemInfo) new ElectricBoardTypeSettingSecondaryFreeTextItemInfo();
      itemTypeSettingSecondaryItemInfo.itemTitle = itemTitle;
      itemTypeSettingSecondaryItemInfo.itemType = itemType;
      itemTypeSettingSecondaryItemInfo.itemId = itemId;
      return itemTypeSettingSecondaryItemInfo;
    }

    /// <summary>
    /// Uses an empty title, the Free type and id 0, so the result is a free-text item.
    /// </summary>
    public static ElectricBoardTypeSettingSecondaryItemInfo CreateInstance()
    {
      return ElectricBoardTypeSettingSecondaryItemInfo.CreateInstance("", ElectricBoardTypeSettingSecondaryItemType.Free, 0U);
    }
  }

  /// <summary>
  /// A Free-type item with a list of prepared text candidates. The list is created along with the
  /// object and is exposed only by reference, so callers edit it in place.
  /// </summary>
  [Serializable]
  public class ElectricBoardTypeSettingSecondaryFreeTextItemInfo : ElectricBoardTypeSettingSecondaryItemInfo
  {
    private List<string> preparedTextCandidates = new List<string>();

    public List<string> PreparedTextCandidates
    {
      get
      {
        return this.preparedTextCandidates;
      }
    }

    /// <summary>
    /// The base fields are always copied. The candidates are replaced only when source is also a
    /// free-text item; otherwise the current list stays as it was. Entries are copied one by one,
    /// so the two items never share a List instance.
    /// </summary>
    public override void Copy(ElectricBoardTypeSettingSecondaryItemInfo source)
    {
      base.Copy(source);
      if (!(source is ElectricBoardTypeSettingSecondaryFreeTextItemInfo freeTextItemInfo))
        return;
      this.preparedTextCandidates.Clear();
      this.preparedTextCandidates.AddRange((IEnumerable<string>) freeTextItemInfo.preparedTextCandidates);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Goes through Copy, so the candidate list is duplicated instead of shared.
    /// </summary>
    public override ElectricBoardTypeSettingSecondaryItemInfo Clone()
    {
      ElectricBoardTypeSettingSecondaryFreeTextItemInfo textItemInfo = new ElectricBoardTypeSettingSecondaryFreeTextItemInfo();
      textItemInfo.Copy((ElectricBoardTypeSettingSecondaryItemInfo) this);
      return (ElectricBoardTypeSettingSecondaryItemInfo) textItemInfo;
    }

    /// <summary>
    /// Equal only if the base fields match, source is also a free-text item, and both candidate
    /// lists hold the same strings in the same order (ordinal compare). For example, ["A","B"]
    /// against ["B","A"] fails at index 0.
    /// </summary>
    public override bool Equals(ElectricBoardTypeSettingSecondaryItemInfo source)
    {
      if (!base.Equals(source))
        return false;
      if (!(source is ElectricBoardTypeSettingSecondaryFreeTextItemInfo textItemInfo))
        return false;
      int count = textItemInfo.preparedTextCandidates.Count;
      if (this.preparedTextCandidates.Count != count)
      {
        GC.KeepAlive((object) this);
        return false;
      }
      int index = 0;
      if (0 < this.preparedTextCandidates.Count)
      {
        do
        {
          if (this.preparedTextCandidates[index] != textItemInfo.preparedTextCandidates[index])
            return false;
          ++index;
        }
        while (index < this.preparedTextCandidates.Count);
      }
      GC.KeepAlive((object) this);
      return true;
    }

    /// <summary>
    /// Reads the count from key + "PreparedTextCandidateCount", then that many entries named key +
    /// "PreparedTextCandidate.{i}.Text". With count 2 and key "S0." the names are
    /// "S0.PreparedTextCandidate.0.Text" and "S0.PreparedTextCandidate.1.Text". Entries are
    /// appended to the current list, so a new instance ends up with exactly count entries. A count
    /// of zero or less reads none.
    /// </summary>
    public override void Load(SettingsProvider settingsProvider, string key, int version)
    {
      base.Load(settingsProvider, key, version);
      int index2 = 0;
      settingsProvider.GetValue(key + "PreparedTextCandidateCount", ref index2);
      int index3 = 0;
      if (0 < index2)
      {
        do
        {
          string empty = string.Empty;
          string name = key + "PreparedTextCandidate." + index3.ToString() + ".Text";
          settingsProvider.GetValue(name, ref empty);
          this.preparedTextCandidates.Add(empty);
          ++index3;
        }
        while (index3 < index2);
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Writes the count and one name per candidate in the layout Load reads back. The index in each
    /// name is the position in the list, starting at 0.
    /// </summary>
    public override void Save(SettingsProvider settingsProvider, string key)
    {
      base.Save(settingsProvider, key);
      int count = this.preparedTextCandidates.Count;
      settingsProvider.SetValue<int>(key + "PreparedTextCandidateCount", count);
      int index = 0;
      if (0 < this.preparedTextCandidates.Count)
      {
        do
        {
          string preparedTextCandidate = this.preparedTextCandidates[index];
          string name = key + "PreparedTextCandidate." + index.ToString() + ".Text";
          settingsProvider.SetValue(name, preparedTextCandidate);
          ++index;
        }
        while (index < this.preparedTextCandidates.Count);
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Unlike Load, an entry is added only when ReadString returns true. A missing index is
    /// therefore skipped, and the list can end up shorter than the stored count.
    /// </summary>
    public override void Read(DictionaryReader reader, string key)
    {
      string str = (string) null;
      base.Read(reader, key);
      int index2 = 0;
      reader.ReadInt32(key + "PreparedTextCandidateCount", ref index2);
      int index3 = 0;
      if (0 < index2)
      {
        do
        {
          str = "";
          string name = key + "PreparedTextCandidate." + index3.ToString() + ".Text";
          if (reader.ReadString(name, ref str))
            this.preparedTextCandidates.Add(str);
          ++index3;
        }
        while (index3 < index2);
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Mirrors Save for the dictionary writer. The count is written with WriteInt32, matching the
    /// ReadInt32 in Read.
    /// </summary>
    public override void Write(DictionaryWriter writer, string key)
    {
      base.Write(writer, key);
      int count = this.preparedTextCandidates.Count;
      writer.WriteInt32(key + "PreparedTextCandidateCount", count);
      int index = 0;
      if (0 < this.preparedTextCandidates.Count)
      {
        do
        {
          string preparedTextCandidate = this.preparedTextCandidates[index];
          string name = key + "PreparedTextCandidate." + index.ToString() + ".Text";
          writer.WriteString(name, preparedTextCandidate);
          ++index;
        }
        while (index < this.preparedTextCandidates.Count);
      }
      GC.KeepAlive((object) this);
    }
  }

  /// <summary>
  /// Adds no fields. Copy and Clone keep this runtime type, and Equals also requires source to be
  /// of this type. The four persistence methods read and write nothing, so they store neither the
  /// title, the type nor the id of such an item.
  /// </summary>
  public class ElectricBoardTypeSettingSecondaryCombinedSystemDiagramItemInfo : ElectricBoardTypeSettingSecondaryItemInfo
  {
    public override void Copy(ElectricBoardTypeSettingSecondaryItemInfo source)
    {
      base.Copy(source);
    }

    public override ElectricBoardTypeSettingSecondaryItemInfo Clone()
    {
      ElectricBoardTypeSettingSecondaryCombinedSystemDiagramItemInfo diagramItemInfo = new ElectricBoardTypeSettingSecondaryCombinedSystemDiagramItemInfo();
      diagramItemInfo.Copy((ElectricBoardTypeSettingSecondaryItemInfo) this);
      return (ElectricBoardTypeSettingSecondaryItemInfo) diagramItemInfo;
    }

    public override bool Equals(ElectricBoardTypeSettingSecondaryItemInfo source)
    {
      return base.Equals(source) && source is ElectricBoardTypeSettingSecondaryCombinedSystemDiagramItemInfo;
    }

    public override void Load(SettingsProvider settingsProvider, string key, int version)
    {
    }

    public override void Save(SettingsProvider settingsProvider, string key)
    {
    }

    public override void Read(DictionaryReader reader, string key)
    {
    }

    public override void Write(DictionaryWriter writer, string key)
    {
    }
  }
}
