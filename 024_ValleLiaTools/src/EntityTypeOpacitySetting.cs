/*
 * Holds per-entity-type opacity values and per-category expand flags in two string-keyed
 * dictionaries. Lookups fall back to defaults for missing or empty keys: opacity 100, and not
 * expanded. Load refills both maps from a SettingsProvider by reading a count key and then the
 * indexed entries. The conversion method rewrites old type ids into newer ones by reading and
 * writing through the same accessors. Clone builds a new instance and fills it through Copy.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ValleLia.Tools
{
  public partial class EntityTypeOpacitySetting
  {
    /// <summary>
    /// Opacity per entity type id; an id absent from the map reads as 100.
    /// </summary>
    private Dictionary<string, short> entityTypeDictionary;
    /// <summary>
    /// Expand state per category name; an absent category reads as false.
    /// </summary>
    private Dictionary<string, bool> entityCategoryDictionary;

    public EntityTypeOpacitySetting()
    {
      this.entityTypeDictionary = new Dictionary<string, short>();
      this.entityCategoryDictionary = new Dictionary<string, bool>();
    }

    /// <summary>
    /// Returns 100 for a null or empty id without touching the dictionary. It also returns 100 for
    /// an unknown id, because TryGetValue sets res to 0 on a miss and the next line resets it.
    /// </summary>
    public short get_Opacity(string id)
    {
      short res = 100;
      if (string.IsNullOrEmpty(id))
      {
        GC.KeepAlive(this);
        return res;
      }
      if (!this.entityTypeDictionary.TryGetValue(id, out res))
        res = 100;
      GC.KeepAlive(this);
      return res;
    }

    /// <summary>
    /// Inserts or overwrites the value as given, with no range check. Unlike the getter there is no
    /// empty-id guard, so a null id throws ArgumentNullException from the dictionary.
    /// </summary>
    public void set_Opacity(string id, short opacity)
    {
      if (this.entityTypeDictionary.ContainsKey(id))
        this.entityTypeDictionary[id] = opacity;
      else
        this.entityTypeDictionary.Add(id, opacity);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// IndexerName exposes this indexer under the name IsExpand to languages that call indexers by
    /// name.
    /// </summary>
    [IndexerName("IsExpand")]
    public bool this[string category]
    {
      get
      {
        bool res = false;
        if (string.IsNullOrEmpty(category))
        {
          GC.KeepAlive(this);
          return res;
        }
        if (!this.entityCategoryDictionary.TryGetValue(category, out res))
          res = false;
        GC.KeepAlive(this);
        return res;
      }
      // Inserts or overwrites like set_Opacity; a null category throws from the dictionary.
      set
      {
        if (this.entityCategoryDictionary.ContainsKey(category))
          this.entityCategoryDictionary[category] = value;
        else
          this.entityCategoryDictionary.Add(category, value);
        GC.KeepAlive(this);
      }
    }

    public EntityTypeOpacitySetting Clone()
    {
      EntityTypeOpacitySetting TypeOpacitySetting = new EntityTypeOpacitySetting();
      TypeOpacitySetting.Copy(this);
      return TypeOpacitySetting;
    }

    /// <summary>
    /// Replaces the contents of both maps with persisted data. Entries are read by index from 0 to
    /// Count-1; with Count 2 the keys are EntityTypeOpacitySetting.id.0, .opacity.0, .id.1 and
    /// .opacity.1. A count of zero or less leaves the map empty, and a repeated id makes
    /// Dictionary.Add throw.
    /// </summary>
    public void Load(SettingsProvider settingsProvider)
    {
      this.entityTypeDictionary.Clear();
      int typeCount = 0;
      settingsProvider.GetValue("EntityTypeOpacitySetting.Count", ref typeCount);
      int index1 = 0;
      if (0 < typeCount)
      {
        do
        {
          string id = "";
          string key = "EntityTypeOpacitySetting.id." + index1.ToString();
          settingsProvider.GetValue(key, ref id);
          short res = 0;
          string key1 = "EntityTypeOpacitySetting.opacity." + index1.ToString();
          settingsProvider.GetValue(key1, ref res);
          this.entityTypeDictionary.Add(id, res);
          ++index1;
        }
        while (index1 < typeCount);
      }
      this.entityCategoryDictionary.Clear();
      int categoryCount = 0;
      settingsProvider.GetValue("EntityTypeOpacitySetting.EntityCategoryDictionary.Count", ref categoryCount);
      int index4 = 0;
      if (0 < categoryCount)
      {
        do
        {
          string category = "";
          settingsProvider.GetValue("EntityTypeOpacitySetting.EntityCategoryDictionary.Category." + index4.ToString(), ref category);
          // Seeded with true before the read, unlike the indexer's false default for unknown
          // categories.
          bool isExpand = true;
          string key = "EntityTypeOpacitySetting.EntityCategoryDictionary.IsExpand." + index4.ToString();
          settingsProvider.GetValue(key, ref isExpand);
          this.entityCategoryDictionary.Add(category, isExpand);
          ++index4;
        }
        while (index4 < categoryCount);
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Moves old type ids to their newer ids. Because get_Opacity returns 100 for missing ids, 100
    /// acts as "not customised" and is never copied over. Where several old ids merge into one, the
    /// largest value wins: with the four bracket ids stored as 30, 50, 20 and 60, SupportSteel
    /// becomes 60. If any of them is missing it contributes 100, so the maximum is at least 100,
    /// and at exactly 100 nothing is written.
    /// </summary>
    public void Convert2020To2020SP1()
    {
      short opacity1 = this.get_Opacity("Facility.Machine.Support");
      if (opacity1 != 100)
      {
        this.set_Opacity("Facility.Support.Support", opacity1);
        this.set_Opacity("Facility.UBolt.UBolt", opacity1);
      }
      short supportSteel = 0;
      short opacity2 = this.get_Opacity("General.Bracket.WallHorizonBracket");
      supportSteel = opacity2 > supportSteel ? opacity2 : supportSteel;
      short opacity3 = this.get_Opacity("General.Bracket.WallVerticalBracket");
      supportSteel = opacity3 > supportSteel ? opacity3 : supportSteel;
      short opacity4 = this.get_Opacity("General.Bracket.Counter");
      supportSteel = opacity4 > supportSteel ? opacity4 : supportSteel;
      short opacity5 = this.get_Opacity("General.Bracket.HandingHardware");
      supportSteel = opacity5 > supportSteel ? opacity5 : supportSteel;
      if (supportSteel != 100)
        this.set_Opacity("Facility.Support.SupportSteel", supportSteel);
      short steelPlate = 0;
      short opacity6 = this.get_Opacity("General.Plate.GussetPlate");
      steelPlate = opacity6 > steelPlate ? opacity6 : steelPlate;
      short opacity7 = this.get_Opacity("General.Plate.RibRectanglePlate");
      steelPlate = opacity7 > steelPlate ? opacity7 : steelPlate;
      short opacity8 = this.get_Opacity("General.Plate.RibTrianglePlate");
      steelPlate = opacity8 > steelPlate ? opacity8 : steelPlate;
      if (steelPlate != 100)
        this.set_Opacity("Facility.SteelPlate.SteelPlate", steelPlate);
      short opacity9 = this.get_Opacity("Facility.Machine.BoltHole");
      if (opacity9 != 100)
        this.set_Opacity("Facility.BoltHole.BoltHole", opacity9);
      // Old ids are removed whether or not they existed; Remove on a missing key just returns
      // false.
      this.entityTypeDictionary.Remove("Facility.Machine.Support");
      this.entityTypeDictionary.Remove("General.Bracket.WallHorizonBracket");
      this.entityTypeDictionary.Remove("General.Bracket.WallVerticalBracket");
      this.entityTypeDictionary.Remove("General.Bracket.Counter");
      this.entityTypeDictionary.Remove("General.Bracket.HandingHardware");
      this.entityTypeDictionary.Remove("General.Plate.GussetPlate");
      this.entityTypeDictionary.Remove("General.Plate.RibRectanglePlate");
      this.entityTypeDictionary.Remove("General.Plate.RibTrianglePlate");
      this.entityTypeDictionary.Remove("Facility.Machine.BoltHole");
      GC.KeepAlive(this);
    }
  }
}
