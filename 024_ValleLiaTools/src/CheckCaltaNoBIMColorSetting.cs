/*
 * Keeps an ordered list of named color entries under one property name, with lookup by position or
 * by name, adding, removing, merging and persistence. Most operations match entries by Name with
 * ordinal string equality and act on the first match; SetCheckCaltaNoBIMColorData and the string
 * indexer setter handle duplicate names differently. Persistence writes the property name and
 * entry count under a key prefix and hands each entry to CheckCaltaNoBIMColorData with the prefix
 * extended by its index. The file-based Load and Save wrap the same calls with an empty prefix
 * around a SettingsProvider that is read from or written to a file.
 */
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;

namespace ValleLia.Tools
{
    [Serializable]
    public class CheckCaltaNoBIMColorSetting : System.Collections.IEnumerable
    {
        string propertyName;

        /// <summary>
        /// Order matters here: Equals compares entries position by position, and Save numbers
        /// entries by their index in this list.
        /// </summary>
        List<CheckCaltaNoBIMColorData> colorDatas;

        /// <summary>
        /// Deep copy: every entry is copied into a new object, including entries that share a name,
        /// so later changes to the source do not reach this instance.
        /// </summary>
        public CheckCaltaNoBIMColorSetting(CheckCaltaNoBIMColorSetting source)
        {
            this.propertyName = source.propertyName;

            this.colorDatas = new List<CheckCaltaNoBIMColorData>();
            foreach (CheckCaltaNoBIMColorData data in source.colorDatas)
            {
                CheckCaltaNoBIMColorData work = new CheckCaltaNoBIMColorData();
                work.Copy(data);
                colorDatas.Add(work);
            }
        }

        /// <summary>
        /// Each candidate becomes an entry with that name and Color.Empty; duplicates in
        /// candidateList are kept because List.Add is called directly, bypassing the name check in
        /// Add.
        /// </summary>
        public CheckCaltaNoBIMColorSetting(string name, List<string> candidateList)
        {
            this.propertyName = name;
            this.colorDatas = new List<CheckCaltaNoBIMColorData>();
            foreach (string candidate in candidateList)
            {
                CheckCaltaNoBIMColorData work = new CheckCaltaNoBIMColorData(candidate);
                colorDatas.Add(work);
            }
        }

        public CheckCaltaNoBIMColorSetting(string name, string candidate)
        {
            this.propertyName = name;
            this.colorDatas = new List<CheckCaltaNoBIMColorData>();
            CheckCaltaNoBIMColorData work = new CheckCaltaNoBIMColorData(candidate);
            colorDatas.Add(work);
        }

        public CheckCaltaNoBIMColorSetting(string name)
        {
            this.propertyName = name;
            this.colorDatas = new List<CheckCaltaNoBIMColorData>();
        }

        public CheckCaltaNoBIMColorSetting()
        {
            this.colorDatas = new List<CheckCaltaNoBIMColorData>();
        }

        public string PropertyName { get => propertyName; set => propertyName = value; }

        /// <summary>
        /// Returns null instead of throwing for an index outside 0..Count-1.
        /// </summary>
        public CheckCaltaNoBIMColorData this[int index]
        {
            get
            {
                if (index >= 0 && index < colorDatas.Count)
                {
                    return colorDatas[index];
                }
                return null;
            }
        }

        public CheckCaltaNoBIMColorData this[string dataName]
        {
            // Returns the first entry whose Name equals dataName, or null when none does.
            get
            {
                foreach (CheckCaltaNoBIMColorData data in colorDatas)
                {
                    if (data.Name == dataName) { return data; }
                }
                return null;
            }
            // Replaces the first entry named dataName with value, or appends value when there is
            // none. Value is stored without any check, so its own Name need not match dataName or
            // differ from other entries.
            set
            {
                for (int i = 0; i < colorDatas.Count; i++)
                {
                    if (colorDatas[i].Name == dataName)
                    {
                        colorDatas[i] = value;
                        return;
                    }
                }
                colorDatas.Add(value);
            }
        }

        public int Count
        {
            get { return colorDatas.Count; }
        }

        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return colorDatas.GetEnumerator();
        }


        public override string ToString()
        {
            return propertyName;
        }

        /// <summary>
        /// Order-sensitive: two settings holding the same entries in a different order are not
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            CheckCaltaNoBIMColorSetting work = obj as CheckCaltaNoBIMColorSetting;

            if (work == null) { return false; }
            if (this.propertyName != work.propertyName) { return false; }
            if (this.Count != work.Count) { return false; }

            for (int i = 0; i < this.Count; i++)
            {
                if (!this.colorDatas[i].Equals(work.colorDatas[i])) { return false; }
            }

            return true;
        }

        public bool Contains(string name)
        {
            foreach (CheckCaltaNoBIMColorData data in this.colorDatas)
            {
                if (data.Name == name)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rejects null, and rejects a data object whose non-empty name is already present. Entries
        /// with a null or empty name are always accepted, so several unnamed entries can coexist.
        /// </summary>
        public bool Add(CheckCaltaNoBIMColorData data)
        {
            if (data == null) { return false; }

            if (!string.IsNullOrEmpty(data.Name))
            {
                if (Contains(data.Name))
                {

                    return false;
                }
            }

            this.colorDatas.Add(data);

            return true;
        }

        public void Clear()
        {
            this.colorDatas.Clear();
        }

        /// <summary>
        /// Only the first entry with that name is removed, and the result tells whether one was
        /// found.
        /// </summary>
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
            for (int i = 0; i < this.colorDatas.Count; i++)
            {
                if (this.colorDatas[i].Name == name)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// An index outside 0..Count-1 is silently ignored.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (index >= 0 && index < this.colorDatas.Count)
            {
                this.colorDatas.RemoveAt(index);
            }
        }

        /// <summary>
        /// For an existing name, only the color is overwritten, and only when overWrite is true;
        /// the existing entry object stays in place. A new name is added as a clone, so the two
        /// settings share no entry objects. Example: this holds A=red and setting holds A=blue,
        /// B=green. With overWrite false the result is A=red, B=green; with true it is A=blue,
        /// B=green.
        /// </summary>
        public void Marge(CheckCaltaNoBIMColorSetting setting, bool overWrite)
        {
            foreach (CheckCaltaNoBIMColorData data in setting)
            {
                if (this.Contains(data.Name))
                {
                    if (overWrite)
                    {
                        this[data.Name].Color = data.Color;
                    }
                }
                else
                {
                    this.Add(data.Clone());
                }
            }
        }

        /// <summary>
        /// Unlike the copy constructor, copies go through Add, so among entries sharing a non-empty
        /// name only the first survives in the clone.
        /// </summary>
        public virtual CheckCaltaNoBIMColorSetting Clone()
        {
            CheckCaltaNoBIMColorSetting ret = new CheckCaltaNoBIMColorSetting();

            ret.propertyName = this.propertyName;

            foreach (CheckCaltaNoBIMColorData data in this.colorDatas)
            {
                CheckCaltaNoBIMColorData work = new CheckCaltaNoBIMColorData();
                work.Copy(data);
                ret.Add(work);
            }

            return ret;
        }

        /// <summary>
        /// Entries with a null or empty name are skipped; the other names keep list order.
        /// </summary>
        public StringCollection GetUsingNames()
        {
            StringCollection ret = new StringCollection();

            foreach (CheckCaltaNoBIMColorData data in this.colorDatas)
            {
                if (!string.IsNullOrEmpty(data.Name))
                {
                    ret.Add(data.Name);
                }
            }

            return ret;
        }

        /// <summary>
        /// Every entry with a matching name gets data's color, not just the first. With addFlag
        /// true and no match, data itself is appended, not a copy, so later changes to that object
        /// show up in this setting. With addFlag false a missing name is ignored.
        /// </summary>
        public void SetCheckCaltaNoBIMColorData(CheckCaltaNoBIMColorData data, bool addFlag)
        {
            if (addFlag)
            {
                bool find = false;
                foreach (CheckCaltaNoBIMColorData work in this)
                {
                    if(work.Name == data.Name)
                    {
                        work.Color = data.Color;
                        find = true;
                    }
                }
                if (!find) { this.Add(data); }
            }
            else
            {
                foreach (CheckCaltaNoBIMColorData work in this)
                {
                    if (work.Name == data.Name)
                    {
                        work.Color = data.Color;
                    }
                }
            }
        }

        /// <summary>
        /// Any exception from opening, reading or loading makes the result false, and the finally
        /// block closes the stream on both paths. Entries read are appended to those already held,
        /// because Load(string, SettingsProvider) does not clear the list.
        /// </summary>
        public bool Load(string filename)
        {
            bool ret = true;
            FileStream fs = null;
            try
            {
                fs = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read);
                var settings = new SettingsProvider();
                settings.Read(fs);
                Load("", settings);
            }
            catch (Exception)
            {
                ret = false;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads "Name" and "Count" under key, then count entries, each under key plus its index
        /// plus a dot. With key "" that means "0.Name", "0.Color", "1.Name" and so on. A count of
        /// zero or less reads no entries. Entries are added without the duplicate check in Add, and
        /// the method always returns true.
        /// </summary>
        public bool Load(string key, SettingsProvider settings)
        {
            int count;
            int i;
            CheckCaltaNoBIMColorData data;
            string work = "";

            string name = key + "Name";
            settings.GetValue(name, ref work);
            this.propertyName = work;

            count = 0;
            string countKey = key + "Count";
            settings.GetValue(countKey, ref count);

            string propertyKey;
            for (i = 0; i < count; i++)
            {
                data = new CheckCaltaNoBIMColorData();
                propertyKey = (key + i) + ".";
                data.Load(propertyKey, settings);
                this.colorDatas.Add(data);
            }

            return true;
        }

        /// <summary>
        /// FileMode.Create creates or truncates the file. The SettingsProvider is filled completely
        /// before it is written, and any exception makes the result false.
        /// </summary>
        public bool Save(string filename)
        {
            bool ret = true;
            FileStream fs = null;
            try
            {
                fs = System.IO.File.Open(filename, FileMode.Create, FileAccess.Write);
                var settings = new SettingsProvider();
                Save("", settings);
                settings.Write(fs);
            }
            catch (Exception)
            {
                ret = false;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
            return ret;

        }

        /// <summary>
        /// Writes the layout that Load(string, SettingsProvider) reads back. With key "X.", the
        /// name goes to "X.Name", the count to "X.Count", and the first entry to "X.0.Name" and
        /// "X.0.Color".
        /// </summary>
        public void Save(string key, SettingsProvider settings)
        {
            int i;
            string work = this.propertyName;

            string name = key + "Name";
            settings.SetValue(name, work);

            int count = this.colorDatas.Count;
            string countKey = key + "Count";
            settings.SetValue(countKey, count);

            i = 0;
            foreach (CheckCaltaNoBIMColorData data in this.colorDatas)
            {
                string propertyKey = (key + i) + ".";
                data.Save(propertyKey, settings);
                i++;
            }
        }

        /// <summary>
        /// The returned list is new, so adding to or removing from it leaves this setting alone.
        /// The entries in it are the same objects, though, so changing an entry's color changes
        /// this setting.
        /// </summary>
        public List<CheckCaltaNoBIMColorData> GetColorDatas()
        {
            List<CheckCaltaNoBIMColorData> ret = new List<CheckCaltaNoBIMColorData>();

            foreach (CheckCaltaNoBIMColorData data in this)
            {
                ret.Add(data);
            }

            return ret;
        }
    }
}
