/*
 * Keeps an ordered list of PropertyImportSetting entries plus a format version number, and
 * persists them through SettingsProvider either directly or via a stream or file. Save(filename)
 * goes through Write and then Save(SettingsProvider), and Load(filename) goes through Read and
 * then Load(SettingsProvider), each using a fresh provider. Entries are stored under numbered
 * prefixes "Info0", "Info1" and so on, next to the "Version" and "InfosCount" keys. Loading data
 * whose version is below 3 moves certain key read infos to another category.
 * ConvertAddKeyGUIDVer02 is a separate public step for data older than version 2.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.IsolatedStorage;

namespace ValleLia.Tools {
public class PropertyImportSettings {
    /// <summary>
    /// Written by Save unless asVer1 is set; also the seed for the stored version in Load and the
    /// threshold below which ConvertPropertyVer03 runs.
    /// </summary>
    private const int LatestVersion = 3;
    private int version;
    private List<PropertyImportSetting> infos;

    public PropertyImportSettings() {
        this.infos = new List<PropertyImportSetting>();
        this.version = LatestVersion;
    }

    public int Version {
        get {
            return this.version;
        }
    }

    /// <summary>
    /// Returns the internal list itself, so callers that change it change this object.
    /// </summary>
    public List<PropertyImportSetting> Infos {
        get {
            return this.infos;
        }
    }

    public int Count {
        get {
            int result = this.infos.Count;
            GC.KeepAlive(this);
            return result;
        }
    }

    public PropertyImportSetting this[int index] {
        get {
            PropertyImportSetting result = this.infos[index];
            GC.KeepAlive(this);
            return result;
        }
        set {
            this.infos[index] = value;
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Builds a new collection of entry names in list order; duplicates and nulls are kept, and an
    /// empty list gives an empty collection.
    /// </summary>
    public StringCollection SettingNames {
        get {
            int fInd;
            StringCollection result = new StringCollection();
            
            fInd = 0;
            if (0 < this.infos.Count) {
                do {
                    result.Add(this.infos[fInd].SettingName);
                    fInd++;
                }
                while (fInd < this.infos.Count);
            }
            GC.KeepAlive(this);
            return result;
        }
    }

    public PropertyImportSettings Clone() {
        PropertyImportSettings result = new PropertyImportSettings();
        result.Copy(this);
        return result;
    }

    /// <summary>
    /// Takes the source's version and fills the list with new PropertyImportSetting instances set
    /// through each entry's Copy, so the two lists do not share entry objects.
    /// </summary>
    public void Copy(PropertyImportSettings source) {
        PropertyImportSetting propertyImportSetting = default(PropertyImportSetting);
        PropertyImportSetting current;
        List<PropertyImportSetting>.Enumerator enumerator;
        
        this.version = source.version;
        this.infos.Clear();
        enumerator = source.infos.GetEnumerator();
        if (enumerator.MoveNext()) {
            do {
                current = enumerator.Current;
                propertyImportSetting = new PropertyImportSetting();
                propertyImportSetting.Copy(current);
                this.infos.Add(propertyImportSetting);
            }
            while (enumerator.MoveNext());
        }
        GC.KeepAlive(this);
    }

    public void Add(PropertyImportSetting setting) {
        this.infos.Add(setting);
        GC.KeepAlive(this);
    }

    public void Insert(int index, PropertyImportSetting setting) {
        this.infos.Insert(index, setting);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Removes only the first entry for which setting.Equals returns true. No match leaves the list
    /// unchanged, and a null setting throws on the first comparison when the list is not empty.
    /// </summary>
    public void Remove(PropertyImportSetting setting) {
        int fInd;
        
        fInd = 0;
        while (fInd < this.infos.Count) {
            if (setting.Equals(this.infos[fInd])) {
                this.infos.RemoveAt(fInd);
                break;
            }
            fInd++;
        }
        GC.KeepAlive(this);
    }

    public void RemoveAt(int index) {
        this.infos.RemoveAt(index);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Returns false only for a null provider. The list is cleared and rebuilt from InfosCount
    /// entries, and a count of zero or less leaves it empty. The loaded version stays in the
    /// version field even after ConvertPropertyVer03 runs, so a later ConvertAddKeyGUIDVer02 call
    /// still sees the older number.
    /// </summary>
    public bool Load(SettingsProvider setting) {
        int fInd;
        PropertyImportSetting propertyImportSetting = default(PropertyImportSetting);
        if (setting == null) {
            return false;
        }
        int storedVersion = LatestVersion;
        setting.GetValue("Version", ref storedVersion);
        this.version = storedVersion;
        this.infos.Clear();
        int count = 0;
        setting.GetValue("InfosCount", ref count);
        fInd = 0;
        if (0 < count) {
            do {
                propertyImportSetting = new PropertyImportSetting();
                propertyImportSetting.Load(string.Concat("Info", fInd), setting);
                this.infos.Add(propertyImportSetting);
                fInd++;
            }
            while (fInd < count);
        }
        if (this.version < LatestVersion) {
            this.ConvertPropertyVer03();
        }
        return true;
    }

    /// <summary>
    /// Returns true whenever opening and reading raise no exception. Any exception, including a
    /// missing file, yields false, and the stream is closed in every case.
    /// </summary>
    public bool Load(string filename) {
        FileStream fileStream;
        bool result = true;
        
        fileStream = null;
        try {
            fileStream = File.Open(filename, FileMode.Open, FileAccess.Read);
            this.Read(fileStream);
        }
        catch (Exception) {
            result = false;
        }
        finally {
            if (fileStream != null) {
                fileStream.Close();
            }
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// With asVer1 the Version key is written as 1, otherwise 3, and the same flag is passed to
    /// each entry's Save. Entry i goes under prefix "Info" + i, matching what
    /// Load(SettingsProvider) reads.
    /// </summary>
    public bool Save(SettingsProvider setting, bool asVer1) {
        int fInd;
        if (setting == null) {
            return false;
        }
        int value;
        if (asVer1) {
            value = 1;
        }
        else {
            value = LatestVersion;
        }
        setting.SetValue("Version", value);
        int count = this.infos.Count;
        setting.SetValue("InfosCount", count);
        fInd = 0;
        List<PropertyImportSetting>.Enumerator enumerator = this.infos.GetEnumerator();
        if (enumerator.MoveNext()) {
            do {
                enumerator.Current.Save("Info" + fInd, setting, asVer1);
                fInd++;
            }
            while (enumerator.MoveNext());
        }
        GC.KeepAlive(this);
        return true;
    }

    /// <summary>
    /// FileMode.Create overwrites an existing file. The result is true only when Write finishes
    /// without an exception, and the stream is closed either way.
    /// </summary>
    public bool Save(string filename, bool asVer1) {
        FileStream fileStream;
        bool result = false;
        
        fileStream = null;
        try {
            fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
            this.Write(fileStream, asVer1);
            result = true;
        }
        catch (Exception) {
        }
        finally {
            if (fileStream != null) {
                fileStream.Close();
            }
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Parses the stream into a new provider, then returns the result of Load(SettingsProvider).
    /// </summary>
    public bool Read(Stream stream) {
        SettingsProvider settingsProvider;
        
        settingsProvider = new SettingsProvider();
        settingsProvider.Read(stream);
        GC.KeepAlive(this);
        return this.Load(settingsProvider);
    }

    /// <summary>
    /// Fills a new provider through Save and writes it to the stream only if Save succeeded.
    /// </summary>
    public bool Write(Stream stream, bool asVer1) {
        SettingsProvider settingsProvider;
        
        settingsProvider = new SettingsProvider();
        if (!this.Save(settingsProvider, asVer1)) {
            return false;
        }
        settingsProvider.Write(stream);
        GC.KeepAlive(this);
        return true;
    }

    /// <summary>
    /// Linear search with ordinal string equality; returns the first matching index, or -1 when
    /// none matches.
    /// </summary>
    public int IndexOf(string settingName) {
        int fInd;
        
        fInd = 0;
        while (fInd < this.infos.Count) {
            if (this.infos[fInd].SettingName == settingName) {
                return fInd;
            }
            fInd++;
        }
        GC.KeepAlive(this);
        return -1;
    }

    /// <summary>
    /// On a miss returns false and leaves the caller's setting untouched; on a hit hands back the
    /// stored entry itself, not a copy.
    /// </summary>
    public bool TryGetSetting(string settingName, ref PropertyImportSetting setting) {
        int index = this.IndexOf(settingName);
        if (index == -1) {
            return false;
        }
        PropertyImportSetting propertyImportSetting = this.infos[index];
        GC.KeepAlive(this);
        setting = propertyImportSetting;
        return true;
    }

    /// <summary>
    /// Does nothing unless the version field is below 2, and it leaves the version field unchanged.
    /// </summary>
    public void ConvertAddKeyGUIDVer02() {
        if (this.version < 2) {
            List<PropertyImportSetting>.Enumerator enumerator = this.infos.GetEnumerator();
            if (enumerator.MoveNext()) {
                do {
                    enumerator.Current.AddGUIDKeyReadInfo();
                }
                while (enumerator.MoveNext());
            }
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// For every entry, each read info is checked. If it is a key, its category equals the first
    /// literal below and its item is one of the listed names, its category is set to the second
    /// literal. All comparisons are exact string matches.
    /// </summary>
    private void ConvertPropertyVer03() {
        StringCollection stringCollection = new StringCollection();
        char[] separators = new char[1];
        separators[0] = '|';
        stringCollection.AddRange("基準フロア|シャフト|高さ|天端高さ|天端高さ(上側)|天端高さ(下側)|下端高さ|天端高さ(保温含む)|下端高さ(保温含む)|下端高さ(耐火被覆含む)|基準フロア(上流側)|高さ(上流側)|天端高さ(上流側)|下端高さ(上流側)|天端高さ(保温含む)(上流側)|下端高さ(保温含む)(上流側)|基準フロア(下流側)|高さ(下流側)|天端高さ(下流側)|下端高さ(下流側)|天端高さ(保温含む)(下流側)|下端高さ(保温含む)(下流側)|梁下の高さ|梁下の高さ(上側)|梁下の高さ(下側)|梁下の最低高さ|梁下の最低高さ(上側)|梁下の最低高さ(下側)|高さ[ｍ]|天端高さ[ｍ]|下端高さ[ｍ]|天端高さ(保温含む)[ｍ]|下端高さ(保温含む)[ｍ]|下端高さ(耐火被覆含む)[ｍ]|ボックス天端高さ|ボックス下端高さ|FL高さ|FL天端高さ|FL下端高さ|FL天端高さ(保温含む)|FL下端高さ(保温含む)|基準フロア高さ|基準フロア天端高さ|基準フロア下端高さ|基準フロア天端高さ(保温含む)|基準フロア下端高さ(保温含む)".Split(separators));
        List<PropertyImportSetting>.Enumerator enumerator = this.infos.GetEnumerator();
        if (enumerator.MoveNext()) {
            do {
                PropertyImportSetting current = enumerator.Current;
                for (int i = 0; i < current.ReadInfosCount; i++) {
                    PropertyImportReadInfo readInfo = current[i];
                    if (readInfo.IsKey && readInfo.PropertyCategory == "サイズとルート" && stringCollection.Contains(readInfo.PropertyItem)) {
                        readInfo.PropertyCategory = "フロアと高さ";
                    }
                }
            }
            while (enumerator.MoveNext());
        }
        GC.KeepAlive(this);
    }
}
}
