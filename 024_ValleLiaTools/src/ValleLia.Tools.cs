/*
 * Holds property-grid data, finds and selects language parts packs in subfolders, and provides a
 * name/value list. SpotPartsTreeLanguagePack reads its Enabled flag and root Path from settings.
 * CreateItems then scans each subfolder, parses its name and PartsPack.xml into an Item, sorts the
 * items by language, and enables only the newest supported pack for each ID. The static
 * CurrentVersion must be set before CreateItems, because the version checks read it. The path
 * getters return only enabled items for a language, with BASICS packs listed first in the tree
 * file list. ValueList is a list of name/value pairs searched linearly by name, value or index.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using ValleLia.Math;

namespace ValleLia.Tools {
  public class PropertyData {
    public PropertyInfo Info;
    public string Value;
    public bool ReadOnly;
    public Dictionary<EntityKey, PropertyInfo> PropertyInfoPerEntityKey;
  }

  [System.Reflection.DefaultMember("Item")]
  public class PropertyDataList : List<PropertyData> {
    /// <summary>
    /// Wraps the four values in a new PropertyData and appends it; the dictionary is stored by
    /// reference, not copied.
    /// </summary>
    public void Add(PropertyInfo info, string value, bool readOnly, Dictionary<EntityKey, PropertyInfo> propertyInfoPerEntityKey) {
      PropertyData x = new PropertyData();
      x.Info = info;
      x.Value = value;
      x.ReadOnly = readOnly;
      x.PropertyInfoPerEntityKey = propertyInfoPerEntityKey;
      this.Add(x);
    }

    /// <summary>
    /// Scans linearly by Info.ID and returns on the first match, so duplicate IDs can coexist in
    /// the list.
    /// </summary>
    public bool Contains(string id) {
      foreach (PropertyData x in this) {
        if (x.Info.ID == id) { return true; }
      }
      return false;
    }
  }

  public class SpotPartsTreeLanguagePack {
    List<Item> items_JP;
    List<Item> items_CN;
    List<Item> items_EN;
    /// <summary>
    /// Static, so every instance shares one current version; Item.IsSupportPackVersion reads this
    /// field directly.
    /// </summary>
    static string currentVersion;

    public bool Enabled;
    public string Path;

    public SpotPartsTreeLanguagePack() {
      items_JP = new List<Item>();
      items_CN = new List<Item>();
      items_EN = new List<Item>();
    }

    public static string CurrentVersion { set { currentVersion = value; } }
    public List<Item> Items_JP { get { return items_JP; } }
    public List<Item> Items_CN { get { return items_CN; } }
    public List<Item> Items_EN { get { return items_EN; } }

    public bool CreateItems() {
      ClearItems();
      // When the pack is disabled or no path is set, the lists stay empty and the call still
      // reports success; false comes back only when a set path does not exist.
      if (Enabled && !string.IsNullOrEmpty(Path)) {
        if (!System.IO.Directory.Exists(Path)) { return false; }

        Item item;

        string[] folders = System.IO.Directory.GetDirectories(Path);
        for (int index = 0; index < folders.Length; index++) {
          string folder = folders[index];
          // Folders whose name or PartsPack.xml fails to parse yield null and are skipped; items
          // whose language is not JP, CN or EN are dropped here.
          item = CreateItem(folder);
          if (item != null) {
            item.Enabled = false;
            // The trailing backslash lets callers append relative file names directly, as
            // GetSpotPartsTreeFilePathList does.
            item.Path = folder + "\\";
            if (item.Language == "JP") {
              items_JP.Add(item);
            } else if (item.Language == "CN") {
              items_CN.Add(item);
            } else if (item.Language == "EN") {
              items_EN.Add(item);
            }
          }
        }
        // Sorting must come first: SetEnableNewestPack keeps the earlier item when versions are
        // equal, so list order decides ties.
        items_JP.Sort();
        items_CN.Sort();
        items_EN.Sort();

        SetEnableNewestPack(items_JP);
        SetEnableNewestPack(items_CN);
        SetEnableNewestPack(items_EN);

        // CN and EN count as enabled only if a BASICS pack survived selection; otherwise all their
        // packs are switched off. JP is always in the list, so JP items keep the selection made
        // above.
        List<SpotPartsTreeLanguage> list = GetEnableLanguagePack();
        if (!list.Contains(SpotPartsTreeLanguage.JP)) {
          foreach (Item item2 in items_JP) { item2.Enabled = false; }
        }
        if (!list.Contains(SpotPartsTreeLanguage.CN)) {
          foreach (Item item2 in items_CN) { item2.Enabled = false; }
        }
        if (!list.Contains(SpotPartsTreeLanguage.EN)) {
          foreach (Item item2 in items_EN) { item2.Enabled = false; }
        }
        return true;
      } else {
        return true;
      }
    }

    public void ClearItems() {
      items_JP.Clear();
      items_CN.Clear();
      items_EN.Clear();
    }

    /// <summary>
    /// Returns the path of the first enabled BASICS item for the language, or null when none is
    /// enabled; any language other than EN and CN uses the JP list.
    /// </summary>
    public string GetBasicsPath(SpotPartsTreeLanguage language) {
      List<Item> items;
      if (language == SpotPartsTreeLanguage.EN) {
        items = items_EN;
      } else if (language == SpotPartsTreeLanguage.CN) {
        items = items_CN;
      } else {
        items = items_JP;
      }
      foreach (Item item in items) {
        if (item.Enabled && (item.ID == "BASICS")) { return item.Path; }
      }
      return null;
    }

    public List<string> GetPathList(SpotPartsTreeLanguage language) {
      List<string> paths = new List<string>();
      List<Item> items;
      if (language == SpotPartsTreeLanguage.EN) {
        items = items_EN;
      } else if (language == SpotPartsTreeLanguage.CN) {
        items = items_CN;
      } else {
        items = items_JP;
      }
      foreach (Item item in items) {
        if (item.Enabled) { paths.Add(item.Path); }
      }
      return paths;
    }

    /// <summary>
    /// Builds tree file paths in two passes so that enabled BASICS packs come before the others,
    /// and each pass keeps the sorted order. A folder path ending in a backslash becomes that
    /// folder plus Files\SpotPartsTree.xml.
    /// </summary>
    public List<string> GetSpotPartsTreeFilePathList(SpotPartsTreeLanguage language) {
      List<string> paths = new List<string>();
      List<Item> items;
      if (language == SpotPartsTreeLanguage.EN) {
        items = items_EN;
      } else if (language == SpotPartsTreeLanguage.CN) {
        items = items_CN;
      } else {
        items = items_JP;
      }
      foreach (Item item2 in items) {
        if (item2.Enabled && (item2.ID == "BASICS")) {
          paths.Add(item2.Path + "Files\\SpotPartsTree.xml");
        }
      }
      foreach (Item item2 in items) {
        if (item2.Enabled && (item2.ID != "BASICS")) {
          paths.Add(item2.Path + "Files\\SpotPartsTree.xml");
        }
      }
      return paths;
    }

    public List<SpotPartsTreeLanguage> GetEnableLanguagePack() {
      List<SpotPartsTreeLanguage> list = new List<SpotPartsTreeLanguage>();
      list.Add(SpotPartsTreeLanguage.JP);
      List<Item> items = items_CN;
      if (IsEnablePack(items)) { list.Add(SpotPartsTreeLanguage.CN); }
      items = items_EN;
      if (IsEnablePack(items)) { list.Add(SpotPartsTreeLanguage.EN); }
      return list;
    }

    public bool IsEnableLanguagePack(SpotPartsTreeLanguage language) {
      List<SpotPartsTreeLanguage> list = GetEnableLanguagePack();
      return list.Contains(language);
    }

    /// <summary>
    /// Reads the settings file first; if loading fails, the current Enabled and Path are left as
    /// they were.
    /// </summary>
    public bool Load(string filename) {
      ValleLia.Tools.SettingsProvider setting = new ValleLia.Tools.SettingsProvider();
      if (setting.Load(filename)) { return Load(setting); } else { return false; }
    }

    /// <summary>
    /// The locals start as false and null, and the properties get those values if GetValue leaves
    /// them unchanged; the method itself always returns true.
    /// </summary>
    public bool Load(SettingsProvider setting) {
      string svalue = null;
      bool value = false;

      setting.GetValue("SpotPartsTreeLanguagePack.Enabled", ref value);
      this.Enabled = value;
      svalue = null;
      setting.GetValue("SpotPartsTreeLanguagePack.Path", ref svalue);
      Path = svalue;
      return true;
    }

    /// <summary>
    /// Fills a fresh provider with only the two keys written below, then writes it to the file.
    /// </summary>
    public bool Save(string filename) {
      ValleLia.Tools.SettingsProvider setting = new ValleLia.Tools.SettingsProvider();
      if (Save(setting)) {
        return setting.Save(filename);
      } else {
        return false;
      }
    }

    public bool Save(SettingsProvider setting) {
      setting.SetValue("SpotPartsTreeLanguagePack.Enabled", Enabled);
      setting.SetValue("SpotPartsTreeLanguagePack.Path", Path);
      return true;
    }

    /// <summary>
    /// Folder names must split on '-' into exactly four parts: language, version, company and ID.
    /// Example: EN-3-X-EXTRA gives language EN, version 3, company X and ID EXTRA; a name with
    /// three or five parts is rejected.
    /// </summary>
    Item CreateItem(string folder) {
      Item item = new Item();

      string name = System.IO.Path.GetFileName(folder);
      string[] toks = name.Split('-');
      if (toks.Length != 4) { return null; }

      item.Language = toks[0];
      item.Version = toks[1];
      item.Company = toks[2];
      item.ID = toks[3];

      // The pack file needs a PartsPack element under its root with REV, NAME_JP and DATE
      // children; if any piece is missing, the folder is rejected.
      XmlDocument doc = Xml.OpenXmlDocument(System.IO.Path.Combine(folder, "PartsPack.xml"));
      if (doc == null) { return null; }
      XmlElement element = doc.DocumentElement;
      if (element == null) { return null; }
      element = element["PartsPack"];
      if (element == null) { return null; }
      XmlElement sub;

      sub = element["REV"];
      if (sub == null) { return null; }
      item.Revision = sub.InnerText;
      sub = element["NAME_JP"];
      if (sub == null) { return null; }
      item.Name = sub.InnerText;
      sub = element["DATE"];
      if (sub == null) { return null; }
      item.Date = sub.InnerText;

      // Empty tokens, such as those from a doubled dash, and empty element text also reject the
      // item.
      if (string.IsNullOrEmpty(item.Language)) { return null; }
      if (string.IsNullOrEmpty(item.Version)) { return null; }
      if (string.IsNullOrEmpty(item.Company)) { return null; }
      if (string.IsNullOrEmpty(item.ID)) { return null; }
      if (string.IsNullOrEmpty(item.Revision)) { return null; }
      if (string.IsNullOrEmpty(item.Name)) { return null; }
      if (string.IsNullOrEmpty(item.Date)) { return null; }

      return item;
    }

    bool IsEnablePack(List<Item> items) {
      foreach (Item item in items) {
        if (item.Enabled && (item.ID == "BASICS")) { return true; }
      }
      return false;
    }

    /// <summary>
    /// Every item is disabled first, then one winner per ID is re-enabled: the highest version
    /// among supported items. JP BASICS packs are skipped here, so this selection never enables
    /// them.
    /// </summary>
    void SetEnableNewestPack(List<Item> items) {
      Item item;
      Dictionary<string, Tuple<int, Item>> table = new Dictionary<string, Tuple<int, Item>>();
      int version;
      string key;

      foreach (Item item2 in items) {
        item = item2;
        version = StringConvert.ToInt32(item.Version);
        item.Enabled = false;
        if (!item.IsSupportPackVersion()) { continue; }
        if ((item.Language == "JP") && (item.ID == "BASICS")) { continue; }
        // The strict greater-than keeps the earlier item on equal versions. After sorting, that is
        // the one with the TALDEVIA company or the earlier date.
        if (!table.ContainsKey(item.ID) || (version > table[item.ID].Item1)) {
          key = item.ID;
          table[key] = new Tuple<int, Item>(version, item);
        }
      }
      foreach (Tuple<int, Item> item2 in table.Values) {
        item2.Item2.Enabled = true;
      }
    }

    public class Item : IComparable {
      public bool Enabled;
      public string Language;
      public string Version;
      public string Company;
      public string ID;
      public string Revision;
      public string Name;
      public string Date;
      public string Path;

      /// <summary>
      /// Unknown language codes map to JP, which matches the fallback used by the path getters.
      /// </summary>
      public SpotPartsTreeLanguage TreeLanguage {
        get {
          if (Language == "CN") { return SpotPartsTreeLanguage.CN; } else if (Language == "EN") { return SpotPartsTreeLanguage.EN; } else {
            return SpotPartsTreeLanguage.JP;
          }
        }
      }

      /// <summary>
      /// Orders items by language (JP, CN, EN, then others), then by ascending numeric version,
      /// then puts the TALDEVIA company first and other companies in string order. Next comes
      /// TALDEVIA BASICS before other IDs, then the date, then the name. A non-Item argument sorts
      /// after this one.
      /// </summary>
      public virtual int CompareTo(object obj) {
        Item item = obj as Item;
        if (item == null) { return -1; }

        // Language rank is JP 0, CN 1, EN 2 and anything else 3; a lower rank sorts first.
        int l1 = (Language == "JP") ? 0 : ((Language == "CN") ? 1 : ((Language == "EN") ? 2 : 3));
        int l2 = (item.Language == "JP") ? 0 : ((item.Language == "CN") ? 1 : ((item.Language == "EN") ? 2 : 3));
        if (l1 != l2) { return l1.CompareTo(l2); }

        int v1 = StringConvert.ToInt32(Version);
        int v2 = StringConvert.ToInt32(item.Version);
        if (v1 != v2) { return v1.CompareTo(v2); }

        if (Company != item.Company) {
          if (Company == "TALDEVIA") { return -1; }
          if (item.Company == "TALDEVIA") { return 1; }
          return Company.CompareTo(item.Company);
        }
        // Different IDs that are not TALDEVIA BASICS are not ordered by ID here; they fall through
        // to the date and name comparison.
        if (ID != item.ID) {
          if ((Company == "TALDEVIA") && (ID == "BASICS")) { return -1; }
          if ((item.Company == "TALDEVIA") && (item.ID == "BASICS")) { return 1; }
        }
        // Dates compare as up to three slash-separated numbers, and each missing part counts as 0.
        // Example: 3/4 against 3/4/1 compares 3=3, then 4=4, then 0<1, so the first sorts earlier.
        string[] ds1 = Date.Split('/');
        string[] ds2 = item.Date.Split('/');
        int d1, d2;
        for (int index = 0; index < 3; index++) {
          if (index < ds1.Length) { d1 = StringConvert.ToInt32(ds1[index]); } else { d1 = 0; }
          if (index < ds2.Length) { d2 = StringConvert.ToInt32(ds2[index]); } else { d2 = 0; }
          if (d1 != d2) { return d1.CompareTo(d2); }
        }
        // Name is the final tie-breaker and uses the default culture-sensitive string comparison.
        return Name.CompareTo(item.Name);
      }

      /// <summary>
      /// A pack is supported when its version is not above the current version, and BASICS packs
      /// must match it exactly. Example with current version 5: EXTRA version 4 passes, BASICS
      /// version 4 fails, and any version 6 fails.
      /// </summary>
      public bool IsSupportPackVersion() {
        if (string.IsNullOrEmpty(Version)) { return false; }
        int v2 = StringConvert.ToInt32(SpotPartsTreeLanguagePack.currentVersion);
        int v1 = StringConvert.ToInt32(Version);
        if (v1 > v2) { return false; }
        if ((ID == "BASICS") && (v1 != v2)) { return false; }
        return true;
      }
    };
  };

  public class ValueListItem {
    string name;
    string value;

    public ValueListItem(string n, string v) {
      name = n;
      value = v;
    }

    public ValueListItem() {}
    public string Name { get { return name; } set { name = value; } }
    public string Value { get { return value; } set { this.value = value; } }
    public override string ToString() { return name; }
  };

  /// <summary>
  /// Lookups are linear and return the first match, so duplicate names or values resolve to the
  /// earliest entry.
  /// </summary>
  public class ValueList : List<ValueListItem> {
    public ValueList() : base() {
    }

    public string ValueOfName(string name) { return get_ValueOfName(name); }
    public string NameOfValue(string value) { return get_NameOfValue(value); }
    public string ValueOfIndex(int index) { return get_ValueOfIndex(index); }
    /// <summary>
    /// Uses the string indexer below, which searches by value, not the int indexer inherited from
    /// List.
    /// </summary>
    public int IndexOfValue(string value) { return this[value]; }
    public int get_IndexOfValue(string value) { return this[value]; }

    public string get_ValueOfName(string name) {
      for (int index = 0; index < Count; index++) {
        if (this[index].Name == name) { return this[index].Value; }
      }
      return null;
    }

    public string get_NameOfValue(string value) {
      for (int index = 0; index < Count; index++) {
        if (this[index].Value == value) { return this[index].Name; }
      }
      return null;
    }

    /// <summary>
    /// Out-of-range indices return null instead of throwing, unlike the inherited indexer.
    /// </summary>
    public string get_ValueOfIndex(int index) {
      if ((index < 0) || (index >= Count)) { return null; }
      return this[index].Value;
    }

    public string get_NameOfIndex(int index) {
      if ((index < 0) || (index >= Count)) { return null; }
      return this[index].Name;
    }

    public int get_IndexOfName(string name) {
      for (int index = 0; index < Count; index++) {
        if (this[index].Name == name) { return index; }
      }
      return -1;
    }

    /// <summary>
    /// Overloads the inherited int indexer with a string key and returns the index of the first
    /// item whose Value matches, or -1 if none does.
    /// </summary>
    public int this[string value]
    {
      get {
        for (int index = 0; index < Count; index++) {
          if (this[index].Value == value) { return index; }
        }
        return -1;
      }
    }

    /// <summary>
    /// Clone builds new ValueListItem objects that hold the same name and value strings, so editing
    /// an item in the clone does not change the source.
    /// </summary>
    public ValueList Clone() {
      ValueList ret = new ValueList();
      ret.Copy(this);
      return ret;
    }

    /// <summary>
    /// Clears this list before copying, so its earlier contents are replaced rather than merged.
    /// </summary>
    public void Copy(ValueList source) {
      Clear();
      for (int index = 0; index < source.Count; index++) {
        this.Add(source[index].Name, source[index].Value);
      }
    }

    public bool ContainsName(string name) {
      for (int index = 0; index < this.Count; index++) {
        if (this[index].Name == name) { return true; }
      }
      return false;
    }

    public bool ContainsValue(string value) {
      for (int index = 0; index < this.Count; index++) {
        if (this[index].Value == value) { return true; }
      }
      return false;
    }

    public void Add(string name, string value) {
      ValueListItem item = new ValueListItem();
      item.Name = name;
      item.Value = value;
      this.Add(item);
    }

    /// <summary>
    /// Both arrays follow list order, so index i of GetNameArray and index i of GetValueArray
    /// belong to the same item.
    /// </summary>
    public string[] GetNameArray() {
      string[] list = new string[this.Count];
      for (int index = 0; index < this.Count; index++) {
        list[index] = this[index].Name;
      }
      return list;
    }

    public string[] GetValueArray() {
      string[] list = new string[this.Count];
      for (int index = 0; index < this.Count; index++) {
        list[index] = this[index].Value;
      }
      return list;
    }
  }
}
