/*
 * Holds one color-check entry per custom property ID. Each entry is a
 * CheckCustomPropertyColorSetting that maps data names to CheckCustomPropertyColorData. Lookups,
 * renames and removals scan the private list linearly by PropertyID, and the Add paths refuse a
 * second entry with an ID already present. Entries can be seeded from CustomPropertySettings and
 * merged back with it. The list is persisted to a SettingsProvider under indexed keys, and files
 * go through Read and Write, which wrap a fresh provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;

namespace ValleLia.Tools
{
    [Serializable]
    public class CheckCustomPropertyColorSettings : IEnumerable
    {
        /// <summary>
        /// Builds one entry per item of propertySettings, in enumeration order. Entries are
        /// appended straight to the list, without the duplicate-ID check that Add performs.
        /// </summary>
        public CheckCustomPropertyColorSettings(CustomPropertySettings propertySettings)
        {
            checkCustomPropertyColorSetting = new List<CheckCustomPropertyColorSetting>();

            foreach (CustomPropertySetting setting in propertySettings)
            {
                CheckCustomPropertyColorSetting cSetting = new CheckCustomPropertyColorSetting(setting);

                checkCustomPropertyColorSetting.Add(cSetting);
            }
        }

        public CheckCustomPropertyColorSettings()
        {
            checkCustomPropertyColorSetting = new List<CheckCustomPropertyColorSetting>();
        }

        /// <summary>
        /// Two-level access. The getter returns null when either the property entry or the data
        /// name is missing. The setter first creates a missing property entry with the (propertyID,
        /// dataName) constructor and adds it, then assigns the data.
        /// </summary>
        public CheckCustomPropertyColorData this[string propertyID, string dataName]
        {
            get
            {
                CheckCustomPropertyColorSetting setting = this[propertyID];

                if (setting == null) return null;

                CheckCustomPropertyColorData r = setting[dataName];

                return r;
            }
            set
            {
                CheckCustomPropertyColorSetting setting = this[propertyID];

                if (setting == null)
                {
                    setting = new CheckCustomPropertyColorSetting(propertyID, dataName);

                    this.Add(setting);
                }

                setting[dataName] = value;
            }
        }

        /// <summary>
        /// The getter returns the first entry whose PropertyID equals propertyID, or null. The
        /// setter ignores null and replaces in place the entry matched by the propertyID argument.
        /// Otherwise it falls back to Add, which checks value.PropertyID rather than the argument
        /// and may decline the value.
        /// </summary>
        public CheckCustomPropertyColorSetting this[string propertyID]
        {
            get
            {
                foreach (CheckCustomPropertyColorSetting setting in checkCustomPropertyColorSetting)
                {
                    if (setting.PropertyID == propertyID) return setting;
                }

                return null;
            }

            set
            {
                if (value == null) return;

                for (int i = 0; i < checkCustomPropertyColorSetting.Count; i++)
                {
                    if (checkCustomPropertyColorSetting[i].PropertyID == propertyID)
                    {
                        checkCustomPropertyColorSetting[i] = value;

                        return;
                    }
                }

                this.Add(value);
            }
        }

        // CheckCustomPropertyColorSettings ----
        private List<CheckCustomPropertyColorSetting> checkCustomPropertyColorSetting;

        public int Count
        {
            get { return checkCustomPropertyColorSetting.Count; }
        }

        public virtual IEnumerator GetEnumerator()
        {
            return checkCustomPropertyColorSetting.GetEnumerator();
        }

        /// <summary>
        /// Copy calls Clone on each entry, so the new collection does not share entry references
        /// with this one.
        /// </summary>
        public CheckCustomPropertyColorSettings Clone()
        {
            CheckCustomPropertyColorSettings r = new CheckCustomPropertyColorSettings();

            r.Copy(this);

            return r;
        }

        public void Copy(CheckCustomPropertyColorSettings source)
        {
            // A null source leaves the current contents untouched instead of clearing them.
            if (source == null) return;

            this.checkCustomPropertyColorSetting.Clear();

            foreach (CheckCustomPropertyColorSetting setting in source.checkCustomPropertyColorSetting)
            {
                this.checkCustomPropertyColorSetting.Add(setting.Clone());
            }
        }

        /// <summary>
        /// Returns false when there is no entry for the property. Otherwise it asks that entry
        /// whether it holds the data name.
        /// </summary>
        public bool Contains(string propertyName, string name)
        {
            CheckCustomPropertyColorSetting setting = this[propertyName];

            if (setting == null) return false;

            bool r = setting.Contains(name);

            return r;

        }
        public bool Contains(string propertyName)
        {
            foreach (CheckCustomPropertyColorSetting setting in checkCustomPropertyColorSetting)
            {
                if (setting.PropertyID == propertyName) return true;
            }

            return false;
        }

        public bool Add(string name)
        {
            CheckCustomPropertyColorSetting setting = new CheckCustomPropertyColorSetting(name);

            return Add(setting);
        }

        /// <summary>
        /// Returns false for null values and for IDs already present, so this path keeps at most
        /// one entry per PropertyID.
        /// </summary>
        public bool Add(CheckCustomPropertyColorSetting value)
        {
            if (value == null) return false;

            if (Contains(value.PropertyID)) return false;



            checkCustomPropertyColorSetting.Add(value);

            return true;
        }

        public void Clear()
        {
            checkCustomPropertyColorSetting.Clear();
        }

        public bool Remove(string name)
        {
            int index = IndexOf(name);

            if (index >= 0)
            {
                RemoveAt(index);

                return true;
            }

            return false;
        }

        public int IndexOf(string name)
        {
            for (int i = 0; i < checkCustomPropertyColorSetting.Count; i++)
            {
                if (checkCustomPropertyColorSetting[i].PropertyID == name)
                {
                    return i;
                }
            }

            return -1;
        }

        public void RemoveAt(int index)
        {
            if (index >= 0 && index < checkCustomPropertyColorSetting.Count)
            {
                checkCustomPropertyColorSetting.RemoveAt(index);
            }
        }

        /// <summary>
        /// Renames the first entry named oldName. Any entry already named newName is removed first,
        /// so the rename cannot leave two entries with one ID. That removal happens even when
        /// oldName is absent, in which case false is returned. Empty names and renaming to the same
        /// name return false with no change.
        /// </summary>
        public bool Rename(string oldName, string newName)
        {
            if (string.IsNullOrEmpty(oldName)) return false;
            if (string.IsNullOrEmpty(newName)) return false;
            if (oldName == newName) return false;

            if (Contains(newName))
            {
                int index = IndexOf(newName);

                if (index >= 0)
                {
                    RemoveAt(index);
                }
            }

            foreach (CheckCustomPropertyColorSetting setting in checkCustomPropertyColorSetting)
            {
                if (setting.PropertyID == oldName)
                {
                    setting.PropertyID = newName;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps only entries whose ID is in usedNames, and only the first entry for each such ID;
        /// names records the IDs already kept. Removing at i and then decrementing i re-examines
        /// the element that slid into slot i. Example: IDs [A, B, A] with usedNames {A} leave [A].
        /// </summary>
        public void RemoveUnusedProperty(StringCollection usedNames)
        {
            StringCollection names = new StringCollection();

            for (int i = 0; i < checkCustomPropertyColorSetting.Count; i++)
            {
                string name = checkCustomPropertyColorSetting[i].PropertyID;

                if (usedNames.Contains(name) && !names.Contains(name))
                {
                    names.Add(name);
                }
                else
                {
                    checkCustomPropertyColorSetting.RemoveAt(i);

                    i--;
                }
            }
        }

        /// <summary>
        /// Rebuilds the list around the properties in settings. First, c starts with one entry per
        /// property. Next, this instance's entries are merged into c with overWrite true. Finally,
        /// this list is cleared and refilled from c. The clear must follow the first merge, because
        /// c.Marge reads this list. Properties found only in this instance survive as clones.
        /// </summary>
        public void Marge(CustomPropertySettings settings)
        {
            CheckCustomPropertyColorSettings c = new CheckCustomPropertyColorSettings(settings);

            c.Marge(this, true);
            this.checkCustomPropertyColorSetting.Clear();

            Marge(c, true);
        }

        /// <summary>
        /// If an entry with the same ID exists, it absorbs the incoming one through its own Marge.
        /// Otherwise a clone is appended, so the caller's object is never stored.
        /// </summary>
        public void Marge(CheckCustomPropertyColorSetting settings, bool overWrite)
        {
            CheckCustomPropertyColorSetting setting = this[settings.PropertyID];

            if (setting != null)
            {
                setting.Marge(settings, overWrite);
            }
            else
            {
                this.checkCustomPropertyColorSetting.Add(settings.Clone());
            }
        }

        /// <summary>
        /// Applies the single-entry rule to each entry of settings, in order.
        /// </summary>
        public void Marge(CheckCustomPropertyColorSettings settings, bool overWrite)
        {
            foreach (CheckCustomPropertyColorSetting temp in settings)
            {
                CheckCustomPropertyColorSetting setting = this[temp.PropertyID];

                if (setting != null)
                {
                    setting.Marge(temp, overWrite);
                }
                else
                {
                    this.checkCustomPropertyColorSetting.Add(temp.Clone());
                }
            }
        }

        /// <summary>
        /// Returns Color.Empty when the property or the data name is missing, so callers can test
        /// IsEmpty instead of handling null.
        /// </summary>
        public Color GetColor(string propertyName, string dataName)
        {
            var data = this[propertyName];
            CheckCustomPropertyColorData d = data == null ? null : data[dataName];
            
            if (d == null) return Color.Empty;

            Color c = d.Color;

            return c;
        }

        public CheckCustomPropertyColorData GetCheckCustomPropertyColorData(string propertyName, string dataName)
        {
            CheckCustomPropertyColorSetting setting = this[propertyName];

            if (setting == null) return null;

            CheckCustomPropertyColorData r = setting[dataName];

            return r;
        }

        /// <summary>
        /// Only entries whose ID matches setting.PropertyID are updated; nothing is added when no
        /// entry matches. addFlag is passed through to each SetCheckCustomPropertyColorData call.
        /// </summary>
        public void SetCheckCustomPropertyColorSetting(CheckCustomPropertyColorSetting setting, bool addFlag)
        {
            foreach (CheckCustomPropertyColorSetting value in this)
            {
                if (value.PropertyID == setting.PropertyID)
                {
                    foreach (CheckCustomPropertyColorData d in setting)
                    {
                        value.SetCheckCustomPropertyColorData(d, addFlag);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the contents with the number of entries stored under
        /// key+"CheckCustomProperty.Categories.Count". Each entry is read from the sub-prefix
        /// key+"CheckCustomProperty.Categories.{i}.". Adding through Add drops any loaded entry
        /// whose ID repeats an earlier one. Returns true in every case.
        /// </summary>
        public bool Load(string key, SettingsProvider settings)
        {
            checkCustomPropertyColorSetting.Clear();

            int count = 0;

            string v;

            v = key + "CheckCustomProperty.Categories.Count";

            settings.GetValue(v, ref count);

            // When count is left at 0 the loop does nothing, and the list stays empty after the
            // Clear above.
            for (int i = 0; i < count; i++)
            {
                CheckCustomPropertyColorSetting value = new CheckCustomPropertyColorSetting();

                string subKey = ".";

                value.Load(key + "CheckCustomProperty.Categories." + i + subKey, settings);

                this.Add(value);
            }

            return true;
        }

        public bool Load(SettingsProvider settings)
        {
            return Load("", settings);
        }

        /// <summary>
        /// Returns false on any exception while opening or reading. The finally block closes the
        /// stream either way.
        /// </summary>
        public bool Load(string filename)
        {
            FileStream f0 = null;

            bool r = true;

            try
            {
                f0 = File.Open(filename, FileMode.Open, FileAccess.Read);

                Read(f0);
            }
            catch (Exception)
            {
                r = false;
            }
            finally
            {
                if (f0 != null)
                {
                    f0.Close();
                }
            }

            return r;
        }

        public void Save(string key, SettingsProvider settings)
        {
            // Every key under the prefix is removed first, the Count key included, so groups from
            // a longer earlier save do not linger. Example with key "" and three entries: groups 0
            // to 2 are written, and an old "CheckCustomProperty.Categories.3." group is gone.
            settings.RemoveStartsWith(key + "CheckCustomProperty.Categories.");

            string v;

            int count = checkCustomPropertyColorSetting.Count;

            v = key + "CheckCustomProperty.Categories.Count";

            settings.SetValue<int>(v, count);

            int index = 0;

            foreach (CheckCustomPropertyColorSetting value in checkCustomPropertyColorSetting)
            {
                string subKey = ".";

                value.Save(key + "CheckCustomProperty.Categories." + index + subKey, settings);

                index++;
            }
        }

        public void Save(SettingsProvider settings)
        {
            Save("", settings);
        }

        /// <summary>
        /// FileMode.Create truncates an existing file. Returns false on any exception and closes
        /// the stream in finally.
        /// </summary>
        public bool Save(string filename)
        {
            FileStream f0 = null;

            bool r = true;

            try
            {
                f0 = File.Open(filename, FileMode.Create, FileAccess.Write);

                Write(f0);
            }
            catch (Exception)
            {
                r = false;
            }
            finally
            {
                if (f0 != null)
                {
                    f0.Close();
                }
            }

            return r;
        }

        /// <summary>
        /// Loads with an empty key, the same key layout that Write produces.
        /// </summary>
        public void Read(Stream stream)
        {
            SettingsProvider settings = new SettingsProvider();

            settings.Read(stream);

            Load("", settings);
        }

        public void Write(Stream stream)
        {
            SettingsProvider settings = new SettingsProvider();

            Save("", settings);

            settings.Write(stream);
        }

        /// <summary>
        /// Never returns null. A missing property yields a new empty list; otherwise the list comes
        /// from the entry's GetColorDatas.
        /// </summary>
        public List<CheckCustomPropertyColorData> GetColorDatas(string propertyName)
        {
            List<CheckCustomPropertyColorData> r = new List<CheckCustomPropertyColorData>();

            CheckCustomPropertyColorSetting setting = this[propertyName];

            if (setting != null)
            {
                r = setting.GetColorDatas();
            }

            return r;
        }

        /// <summary>
        /// Collects distinct colors in first-seen order. List.Contains makes this quadratic in the
        /// number of data items.
        /// </summary>
        public List<Color> GetUsingColors(string propertyName)
        {
            List<Color> r = new List<Color>();

            List<CheckCustomPropertyColorData> datas = GetColorDatas(propertyName);

            foreach (CheckCustomPropertyColorData data in datas)
            {
                Color c = data.Color;

                if (!r.Contains(c))
                {
                    Color c0 = data.Color;

                    r.Add(c0);
                }
            }

            return r;
        }

        /// <summary>
        /// Strips the "UnCategorizedKey__" prefix from IDs. For example, "UnCategorizedKey__Width"
        /// has length 23 and the prefix length is 18, so Substring(18, 5) gives "Width". Other IDs
        /// and the entry order are unchanged. Stripped IDs are not checked against existing ones.
        /// </summary>
        public void DownConvertTo2025()
        {
            var headText = "UnCategorizedKey" + "__";

            var length = headText.Length;

            var newList = new List<CheckCustomPropertyColorSetting>();

            foreach (CheckCustomPropertyColorSetting setting in this.checkCustomPropertyColorSetting)
            {
                if (setting.PropertyID.StartsWith("UnCategorizedKey__"))
                {
                    var newLength = setting.PropertyID.Length - length;

                    setting.PropertyID = setting.PropertyID.Substring(length, newLength);
                }

                newList.Add(setting);
            }

            this.checkCustomPropertyColorSetting = newList;
        }
    }
}
