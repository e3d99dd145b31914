/*
 * Keeps an ordered list of external property items, each with an ID, name, stem code and two
 * flags, and moves it between instances and storage. Items are found by ID with linear scans. Copy
 * and Clone rebuild every item, so a copy shares no item objects with its source. IsEqual compares
 * two lists position by position. Read/Write use a dictionary reader and writer and Load/Save use
 * a SettingsProvider; both store the same numbered key layout below a caller-given prefix, with
 * the count first so reading knows how many items to rebuild.
 */
namespace ValleLia.Tools
{
    using ValleLia.Math;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    [Serializable]
    public class ExternalPropertyItem : IComparable
    {
        public bool Enabled;
        public string ID;
        public string Name;
        public string StemCode;
        public bool Loaded;

        /// <summary>
        /// Orders items by ID with string.CompareTo, which compares culture-sensitively. The cast
        /// throws InvalidCastException when o is not an ExternalPropertyItem, and a null o throws
        /// NullReferenceException at the ID access.
        /// </summary>
        public virtual int CompareTo(object o)
        {
            int result = this.ID.CompareTo(((ExternalPropertyItem) o).ID);
            GC.KeepAlive(this);
            return result;
        }
    }

    [Serializable]
    public class ExternalPropertyItems : List<ExternalPropertyItem>
    {
        /// <summary>
        /// Deep copy through Copy: changing a clone's fields does not affect this list's items.
        /// </summary>
        public ExternalPropertyItems Clone()
        {
            ExternalPropertyItems source = new ExternalPropertyItems();
            source.Copy(this);
            return source;
        }

        /// <summary>
        /// Clears this list first and leaves it empty when source is null; each item is rebuilt
        /// field by field. Because of the early Clear, passing this list itself as source ends with
        /// an empty list.
        /// </summary>
        public void Copy(ExternalPropertyItems source)
        {
            this.Clear();
            if (source != null)
            {
                int index = 0;
                int count = source.Count;
                if (index < count)
                {
                    do
                    {
                        ExternalPropertyItem item = new ExternalPropertyItem();
                        item.Enabled = source[index].Enabled;
                        item.Loaded = source[index].Loaded;
                        item.ID = source[index].ID;
                        item.Name = source[index].Name;
                        item.StemCode = source[index].StemCode;
                        this.Add(item);
                        index++;
                    }
                    while (index < count);
                }
            }
        }

        /// <summary>
        /// Returns the first item whose ID equals id by ordinal ==, or null.
        /// </summary>
        public ExternalPropertyItem Find(string id)
        {
            int index = 0;
            int count = this.Count;
            if (index < count)
            {
                while (true)
                {
                    if (this[index].ID == id)
                    {
                        return this[index];
                    }
                    index++;
                    if (index >= count)
                    {
                        break;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan as Find but returns the position, or -1 when absent. This string overload sits
        /// beside List's IndexOf(ExternalPropertyItem), which matches item references.
        /// </summary>
        public int IndexOf(string id)
        {
            int index = 0;
            int count = this.Count;
            if (index < count)
            {
                while (true)
                {
                    if (this[index].ID == id)
                    {
                        return index;
                    }
                    index++;
                    if (index >= count)
                    {
                        break;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Appends a GUID entry only when no item has ID "GUID", so repeated calls add at most one.
        /// The entry starts disabled, marked loaded, with a null StemCode.
        /// </summary>
        public void AddGuidItemIfNothing()
        {
            if (this.IndexOf("GUID") < 0)
            {
                ExternalPropertyItem item = new ExternalPropertyItem();
                item.Enabled = false;
                item.ID = "GUID";
                item.Name = "GUID";
                item.Loaded = true;
                this.Add(item);
            }
        }

        /// <summary>
        /// A null source equals only an empty list. Otherwise items are compared in order, so the
        /// same items in a different order are unequal. StemCode goes through
        /// StringConvert.IsEqualString while the other strings use ==.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEqual(ExternalPropertyItems source)
        {
            if (source == null)
            {
                return (this.Count == 0);
            }
            if (this.Count != source.Count)
            {
                return false;
            }
            int index = 0;
            int count = this.Count;
            if (index < count)
            {
                while (true)
                {
                    if (this[index].Enabled != source[index].Enabled)
                    {
                        return false;
                    }
                    if (this[index].Loaded != source[index].Loaded)
                    {
                        return false;
                    }
                    if (this[index].ID != source[index].ID)
                    {
                        return false;
                    }
                    if (this[index].Name != source[index].Name)
                    {
                        return false;
                    }
                    if (!StringConvert.IsEqualString(this[index].StemCode, source[index].StemCode))
                    {
                        return false;
                    }
                    index++;
                    if (index >= count)
                    {
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Key layout with key "Props.": "Props.Count", then "Props.Enabled0", "Props.ID0",
        /// "Props.Name0", "Props.StemCode0" and "Props.Loaded0" for item 0, and so on. The list is
        /// cleared first, and a count of zero or less leaves it empty.
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            this.Clear();
            int count = 0;
            reader.ReadInt32(key + "Count", ref count);
            int index = 0;
            if (0 < count)
            {
                do
                {
                    ExternalPropertyItem item = new ExternalPropertyItem();
                    reader.ReadBoolean(key + "Enabled" + index, ref item.Enabled);
                    reader.ReadString(key + "ID" + index, ref item.ID);
                    reader.ReadString(key + "Name" + index, ref item.Name);
                    reader.ReadString(key + "StemCode" + index, ref item.StemCode);
                    reader.ReadBoolean(key + "Loaded" + index, ref item.Loaded);
                    this.Add(item);
                    index++;
                }
                while (index < count);
            }
        }

        /// <summary>
        /// Writes the layout Read expects, count first. Save below writes the same layout to a
        /// SettingsProvider.
        /// </summary>
        public void Write(DictionaryWriter writer, string key)
        {
            int count = this.Count;
            writer.WriteInt32(key + "Count", count);
            int index = 0;
            if (0 < count)
            {
                do
                {
                    ExternalPropertyItem item = this[index];
                    bool enabled = item.Enabled;
                    writer.WriteBoolean(key + "Enabled" + index, enabled);
                    string id = item.ID;
                    writer.WriteString(key + "ID" + index, id);
                    string name = item.Name;
                    writer.WriteString(key + "Name" + index, name);
                    string stemCode = item.StemCode;
                    writer.WriteString(key + "StemCode" + index, stemCode);
                    bool loaded = item.Loaded;
                    writer.WriteBoolean(key + "Loaded" + index, loaded);
                    index++;
                }
                while (index < count);
            }
        }

        /// <summary>
        /// Mirrors Read against a SettingsProvider. Each field passed by ref keeps the new item's
        /// initial value (false or null) if the provider leaves it unchanged.
        /// </summary>
        public void Load(string key, SettingsProvider settings)
        {
            this.Clear();
            int count = 0;
            settings.GetValue(key + "Count", ref count);
            int index = 0;
            if (0 < count)
            {
                do
                {
                    ExternalPropertyItem item = new ExternalPropertyItem();
                    settings.GetValue(key + "Enabled" + index, ref item.Enabled);
                    settings.GetValue(key + "ID" + index, ref item.ID);
                    settings.GetValue(key + "Name" + index, ref item.Name);
                    settings.GetValue(key + "StemCode" + index, ref item.StemCode);
                    settings.GetValue(key + "Loaded" + index, ref item.Loaded);
                    this.Add(item);
                    index++;
                }
                while (index < count);
            }
        }

        public void Save(string key, SettingsProvider settings)
        {
            int count = this.Count;
            settings.SetValue<int>(key + "Count", count);
            int index = 0;
            if (0 < count)
            {
                do
                {
                    ExternalPropertyItem item = this[index];
                    bool enabled = item.Enabled;
                    settings.SetValue<bool>(key + "Enabled" + index, enabled);
                    string id = item.ID;
                    settings.SetValue(key + "ID" + index, id);
                    string name = item.Name;
                    settings.SetValue(key + "Name" + index, name);
                    string stemCode = item.StemCode;
                    settings.SetValue(key + "StemCode" + index, stemCode);
                    bool loaded = item.Loaded;
                    settings.SetValue<bool>(key + "Loaded" + index, loaded);
                    index++;
                }
                while (index < count);
            }
        }
    }
}
