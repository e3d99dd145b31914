/*
 * Keeps an ordered list of ID/PropertyID string pairs. TryGetPropertyID and Find look pairs up by
 * ID. Clone, Copy and IsEqual work on the pairs in order, and Read/Write and Load/Save store them
 * under numbered keys below a caller-given prefix. The Convert methods rewrite PropertyID strings
 * between stored formats: ConvertToVer03 and ConvertToVer05 change them forward, while
 * DownConvertTo2025 removes the marker that ConvertToVer05 adds and keeps PropertyIDs unique.
 */
namespace ValleLia.Tools
{
    using ValleLia.Math;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    [Serializable]
    public class ExternalPropertyKey
    {
        public string ID;
        public string PropertyID;
    }

    [Serializable]
    public class ExternalPropertyKeys : List<ExternalPropertyKey>
    {
        /// <summary>
        /// Returns false and leaves propertyID untouched when no key has that ID; otherwise sets it
        /// from the first match.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetPropertyID(string id, ref string propertyID)
        {
            ExternalPropertyKey key = this.Find(id);
            if (key != null)
            {
                propertyID = key.PropertyID;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first key whose ID equals id by ordinal ==, or null.
        /// </summary>
        public ExternalPropertyKey Find(string id)
        {
            foreach (ExternalPropertyKey key in this)
            {
                if (key.ID == id)
                {
                    return key;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the GUID key only when the list is empty. Unlike
        /// ExternalPropertyItems.AddGuidItemIfNothing, it does not look for an existing GUID entry.
        /// </summary>
        public void AddGuidIfKeyNothing()
        {
            if (this.Count <= 0)
            {
                ExternalPropertyKey item = new ExternalPropertyKey();
                item.ID = "GUID";
                item.PropertyID = "Identification.GUID";
                base.Add(item);
            }
        }

        public ExternalPropertyKeys Clone()
        {
            ExternalPropertyKeys source = new ExternalPropertyKeys();
            source.Copy(this);
            return source;
        }

        /// <summary>
        /// Clears this list before reading source and adds new key objects. For that reason
        /// DownConvertTo2025 gathers its keys in a separate list before calling it.
        /// </summary>
        public void Copy(ExternalPropertyKeys source)
        {
            this.Clear();
            foreach (ExternalPropertyKey key in source)
            {
                ExternalPropertyKey item = new ExternalPropertyKey();
                item.ID = key.ID;
                item.PropertyID = key.PropertyID;
                base.Add(item);
            }
        }

        /// <summary>
        /// A null source equals only an empty list; otherwise IDs and PropertyIDs must match
        /// position by position.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEqual(ExternalPropertyKeys source)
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
                    string id = source[index].ID;
                    if (this[index].ID != id)
                    {
                        return false;
                    }
                    if (this[index].PropertyID != source[index].PropertyID)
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
        /// Key layout with key "Keys.": "Keys.Count", then "Keys.ID0" and "Keys.PropertyID0" for
        /// the first pair, and so on. Write, Load and Save use the same layout.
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
                    ExternalPropertyKey item = new ExternalPropertyKey();
                    reader.ReadString(key + "ID" + index, ref item.ID);
                    reader.ReadString(key + "PropertyID" + index, ref item.PropertyID);
                    base.Add(item);
                    index++;
                }
                while (index < count);
            }
        }

        public void Write(DictionaryWriter writer, string key)
        {
            int count = this.Count;
            writer.WriteInt32(key + "Count", count);
            int index = 0;
            if (0 < count)
            {
                do
                {
                    ExternalPropertyKey item = this[index];
                    string id = item.ID;
                    writer.WriteString(key + "ID" + index, id);
                    string propertyID = item.PropertyID;
                    writer.WriteString(key + "PropertyID" + index, propertyID);
                    index++;
                }
                while (index < count);
            }
        }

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
                    ExternalPropertyKey item = new ExternalPropertyKey();
                    settings.GetValue(key + "ID" + index, ref item.ID);
                    settings.GetValue(key + "PropertyID" + index, ref item.PropertyID);
                    base.Add(item);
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
                    ExternalPropertyKey item = this[index];
                    string id = item.ID;
                    settings.SetValue(key + "ID" + index, id);
                    string propertyID = item.PropertyID;
                    settings.SetValue(key + "PropertyID" + index, propertyID);
                    index++;
                }
                while (index < count);
            }
        }

        /// <summary>
        /// Renames the property ID "Route.Depth" to "FloorAndHeight.FloorHeight" on every key that
        /// has it and leaves the others as they are.
        /// </summary>
        public void ConvertToVer03()
        {
            foreach (ExternalPropertyKey key in this)
            {
                if (key.PropertyID == "Route.Depth")
                {
                    key.PropertyID = "FloorAndHeight.FloorHeight";
                }
            }
        }

        /// <summary>
        /// Inserts the marker "UnCategorizedKey__" after the "Custom.CustomProperty_" prefix:
        /// "Custom.CustomProperty_Width" becomes "Custom.CustomProperty_UnCategorizedKey__Width".
        /// startIndex is the 22-character prefix length, and the substring is the rest of the ID. A
        /// second call would insert the marker again.
        /// </summary>
        public void ConvertToVer05()
        {
            int startIndex = "Custom.CustomProperty_".Length;
            string prefix = "UnCategorizedKey" + "__";
            int index = 0;
            int count = this.Count;
            if (index < count)
            {
                do
                {
                    int length;
                    if (this[index].PropertyID.StartsWith("Custom.CustomProperty_"))
                    {
                        length = this[index].PropertyID.Length - startIndex;
                        this[index].PropertyID = "Custom.CustomProperty_" + prefix + this[index].PropertyID.Substring(startIndex, length);
                    }
                    index++;
                }
                while (index < count);
            }
        }

        /// <summary>
        /// Reverses ConvertToVer05: IDs that start with the 40-character prefix plus marker lose
        /// the marker, so "Custom.CustomProperty_UnCategorizedKey__Width" goes back to
        /// "Custom.CustomProperty_Width". This can leave two keys sharing a PropertyID, which the
        /// second pass resolves.
        /// </summary>
        public void DownConvertTo2025()
        {
            int index;
            int prefixLength = ("Custom.CustomProperty_" + "UnCategorizedKey" + "__").Length;
            for (index = 0; index < Count; ++index)
            {
                var ext = this[index];
                if (ext.PropertyID.StartsWith("Custom.CustomProperty_" + "UnCategorizedKey" + "__"))
                {
                    var length = ext.PropertyID.Length - prefixLength;
                    ext.PropertyID = "Custom.CustomProperty_" + ext.PropertyID.Substring(prefixLength, length);
                }
            }

            // Renames repeats in list order with a numeric suffix, so three keys with "A" become
            // "A", "A(2)" and "A(3)". Only IDs already seen are checked, so "A", "A", "A(2)"
            // become "A", "A(2)", "A(2)(2)". Copy then replaces the list with copies of these keys
            // in the same order.
            var collection = new ExternalPropertyKeys();
            var ids = new List<string>();
            foreach (ExternalPropertyKey key in this)
            {
                bool taken;
                var id = key.PropertyID;
                int i = 2;
                taken = ids.Contains(id);
                while (taken)
                {
                    id = string.Concat(key.PropertyID, "(", i, ")");
                    ++i;
                    taken = ids.Contains(id);
                }
                ids.Add(id);
                key.PropertyID = id;

                collection.Add(key);
            }
            Copy(collection);
        }
    }
}
