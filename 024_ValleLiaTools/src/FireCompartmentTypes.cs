/*
 * Holds the ordered list of fire-compartment division types that are available. Built-in kinds
 * come from a ValueList, and user-added types are kept as Other entries with their own names.
 * There are two persistence pairs. Save(provider, key) and Load(valueList, provider, key) store
 * every entry under a caller-chosen key. Save(provider) and Load(valueList, provider) store only
 * the user-added names under "FireCompartmentTypes." and rebuild the built-ins from the ValueList
 * each time. The lookup methods apply the same rule as FireCompartmentType.IsSameType: built-in
 * kinds match by kind alone, and Other matches by name.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public class FireCompartmentTypes
    {
        private List<FireCompartmentType> fireCompartmentTypes;

        /// <summary>
        /// Save(SettingsProvider) treats the first entries, up to this count, as built-ins and
        /// writes only what follows them. The list must therefore begin with the built-ins in that
        /// number, as Load(ValueList, SettingsProvider) builds it, for the stored user names to
        /// line up.
        /// </summary>
        public const int DEFAULT_TYPE_NUM = 9;//Enumで所有しているタイプの数
        public FireCompartmentTypes()
        {
            fireCompartmentTypes = new List<FireCompartmentType>();
        }

        public FireCompartmentType this[int index]
        {
            get
            {
                FireCompartmentType item = fireCompartmentTypes[index];
                GC.KeepAlive(this);
                return item;
            }
        }

        /// <summary>
        /// Returns the live list, so edits made through it are seen by every method here and by the
        /// next Save.
        /// </summary>
        public List<FireCompartmentType> Types
        {
            get
            {
                return fireCompartmentTypes;
            }
        }

        /// <summary>
        /// Shallow copy: the list is rebuilt, but it holds the same FireCompartmentType instances.
        /// Changing an element through one collection therefore also changes it in the other. A
        /// null source does nothing.
        /// </summary>
        public void Copy(FireCompartmentTypes fireCompartmentTypes)
        {
            if (fireCompartmentTypes != null)
            {
                this.fireCompartmentTypes.Clear();
                foreach (FireCompartmentType fireCompartmentType in fireCompartmentTypes.fireCompartmentTypes)
                {
                    this.fireCompartmentTypes.Add(fireCompartmentType);
                }
                GC.KeepAlive(this);
            }
        }

        public FireCompartmentTypes Clone()
        {
            FireCompartmentTypes fireCompartmentType = new FireCompartmentTypes();
            fireCompartmentType.Copy(this);
            return fireCompartmentType;
        }

        public void Clear()
        {
            fireCompartmentTypes.Clear();
            GC.KeepAlive(this);
        }

        public void Add(FireCompartmentType fireCompartmentType)
        {
            fireCompartmentTypes.Add(fireCompartmentType);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the first entry that matches. A built-in entry matches on kind alone, ignoring
        /// name. An Other entry matches only when the requested kind is Other and the name is
        /// equal. Returns null when nothing matches.
        /// </summary>
        public FireCompartmentType GetFireCompartmentType(FireCompartmentDivisionType type, string name)
        {
            FireCompartmentDivisionType type1;
            foreach (FireCompartmentType item in fireCompartmentTypes)
            {
                type1 = item.Type;
                if (type1 != FireCompartmentDivisionType.Other)
                {
                    if (type1 == type)
                    {
                        GC.KeepAlive(this);
                        return item;
                    }
                }
                else if (FireCompartmentDivisionType.Other == type && item.Name == name)
                {
                    GC.KeepAlive(this);
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Converts the kind string with StringConvert.ToEnum and then applies the enum-based
        /// lookup above.
        /// </summary>
        public FireCompartmentType GetFireCompartmentType(string type, string name)
        {
            FireCompartmentType fireCompartmentType = GetFireCompartmentType(StringConvert.ToEnum<FireCompartmentDivisionType>(type), name);
            GC.KeepAlive(this);
            return fireCompartmentType;
        }

        /// <summary>
        /// Matches on name alone, whatever the kind, and returns the first hit or null.
        /// </summary>
        public FireCompartmentType GetFireCompartmentType(string name)
        {
            foreach (FireCompartmentType item in fireCompartmentTypes)
            {
                if (item.Name == name)
                {
                    GC.KeepAlive(this);
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// User-added types are exactly the Other entries, and they are returned in list order in a
        /// new list. Removing items from that list does not affect this collection.
        /// </summary>
        public List<FireCompartmentType> GetUserAddedFireCompartmentTypes()
        {
            FireCompartmentType item;
            List<FireCompartmentType> fireCompartmentTypes = new List<FireCompartmentType>();
            foreach (FireCompartmentType fireCompartmentType in this.fireCompartmentTypes)
            {
                item = fireCompartmentType;
                if (item.Type != FireCompartmentDivisionType.Other)
                {
                    continue;
                }
                fireCompartmentTypes.Add(item);
            }
            GC.KeepAlive(this);
            return fireCompartmentTypes;
        }

        /// <summary>
        /// When no entry matches, the lookup yields null and List.IndexOf searches for null. That
        /// gives -1 unless a null entry was added.
        /// </summary>
        public int IndexOf(FireCompartmentDivisionType type, string name)
        {
            int index = fireCompartmentTypes.IndexOf(GetFireCompartmentType(type, name));
            GC.KeepAlive(this);
            return index;
        }

        public int IndexOf(FireCompartmentType fireCompartmentType)
        {
            int index = fireCompartmentTypes.IndexOf(fireCompartmentType);
            GC.KeepAlive(this);
            return index;
        }

        /// <summary>
        /// Clears the list, then reads key.Count entries. For example, with key "K", entry 0's kind
        /// comes from "K.FireCompartmentDivisionType.0". A built-in kind takes its display name
        /// from the ValueList, using the stored kind string. An Other entry reads
        /// "K.FireCompartmentDivisionName.0", and if that is empty it falls back to the ValueList's
        /// name for Other.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(ValueList fireCpmpartmentValueList, SettingsProvider settingsProvider, string key)
        {
            int index;
            string str;
            FireCompartmentDivisionType divisionType;
            string name;
            int count;
            string item;
            string str1 = null;
            item = null;
            fireCompartmentTypes.Clear();
            count = 0;
            string[] strArrays = new string[] { key, ".Count" };
            string str2 = string.Concat(strArrays);
            settingsProvider.GetValue(str2, ref count);
            index = 0;
            if (0 < count)
            {
                do
                {
                    int nameIndex;
                    int typeIndex = index;
                    str1 = "";
                    strArrays = new string[] { key, ".FireCompartmentDivisionType.", null, null };
                    strArrays[2] = typeIndex.ToString();
                    string generatedNameSlashed = string.Concat(strArrays);
                    settingsProvider.GetValue(generatedNameSlashed, ref str1);
                    str = str1;
                    divisionType = StringConvert.ToEnum<FireCompartmentDivisionType>(str);
                    if (divisionType != FireCompartmentDivisionType.Other)
                    {
                        name = fireCpmpartmentValueList.get_NameOfValue(str);
                    }
                    else
                    {
                        nameIndex = index;
                        item = "";
                        strArrays = new string[] { key, ".FireCompartmentDivisionName.", null, null };
                        strArrays[2] = nameIndex.ToString();
                        generatedNameSlashed = string.Concat(strArrays);
                        settingsProvider.GetValue(generatedNameSlashed, ref item);
                        name = item;
                        if (string.IsNullOrEmpty(name))
                        {
                            name = fireCpmpartmentValueList.get_NameOfValue(FireCompartmentDivisionType.Other.ToString());
                        }
                    }
                    fireCompartmentTypes.Add(new FireCompartmentType(divisionType, name));
                    index++;
                } while (index < count);
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Both arguments must be non-null. Otherwise it returns false before clearing, so the
        /// current list is kept. Value list items whose value converts to Other are skipped, so
        /// only built-ins come from the list. User-added Other names are then appended after them
        /// from the "FireCompartmentTypes" keys.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(ValueList fireCpmpartmentValueList, SettingsProvider settingsProvider)
        {
            if (fireCpmpartmentValueList != null && settingsProvider != null)
            {
                FireCompartmentDivisionType divisionType;
                ValueListItem valueListItem;
                string str = "FireCompartmentTypes";
                fireCompartmentTypes.Clear();
                using (List<ValueListItem>.Enumerator enumerator = fireCpmpartmentValueList.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        valueListItem = enumerator.Current;
                        divisionType = StringConvert.ToEnum<FireCompartmentDivisionType>(valueListItem.Value);
                        if (divisionType == FireCompartmentDivisionType.Other)
                        {
                            continue;
                        }
                        fireCompartmentTypes.Add(new FireCompartmentType(divisionType, valueListItem.Name));
                    }
                }
                GC.KeepAlive(this);
                return LoadUserAdded(settingsProvider, str);
            }
            return false;
        }

        /// <summary>
        /// Deletes every key starting with key + ".FireCompartmentDivision", which covers both the
        /// Type and Name keys, before writing. Without that step, a shorter list would leave old
        /// entries behind. Names are written only for Other entries, which matches what the keyed
        /// Load reads.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(SettingsProvider settingsProvider, string key)
        {
            int index;
            FireCompartmentDivisionType type;
            string str1;
            int count;
            string str2, str3, str4;
            string str5 = null;
            str3 = null;
            settingsProvider.RemoveStartsWith(string.Concat(key, ".FireCompartmentDivision"));
            count = fireCompartmentTypes.Count;
            string[] strArrays = new string[] { key, ".Count" };
            str2 = string.Concat(strArrays);
            settingsProvider.SetValue(str2, count);
            index = 0;
            if (0 < count)
            {
                do
                {
                    int nameIndex;
                    int typeIndex = index;
                    type = fireCompartmentTypes[index].Type;
                    str5 = type.ToString();
                    strArrays = new string[] { key, ".FireCompartmentDivisionType.", null, null };
                    strArrays[2] = typeIndex.ToString();
                    str4 = string.Concat(strArrays);
                    settingsProvider.SetValue(str4, str5);
                    if (fireCompartmentTypes[index].Type == FireCompartmentDivisionType.Other)
                    {
                        nameIndex = index;
                        str3 = fireCompartmentTypes[index].Name;
                        strArrays = new string[] { key, ".FireCompartmentDivisionName.", null, null };
                        strArrays[2] = nameIndex.ToString();
                        str1 = string.Concat(strArrays);
                        settingsProvider.SetValue(str1, str3);
                    }
                    index++;
                } while (index < count);
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Writes only entries after the built-ins. For example, 12 entries give Count 3, and the
        /// names at indexes 9 to 11 go to "FireCompartmentTypes.Name.0" to ".Name.2". With fewer
        /// than DEFAULT_TYPE_NUM entries the stored count is negative, and LoadUserAdded then reads
        /// nothing.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(SettingsProvider settingsProvider)
        {
            int index;
            string str = "FireCompartmentTypes";
            settingsProvider.RemoveStartsWith(string.Concat(str, "."));
            int count = fireCompartmentTypes.Count - FireCompartmentTypes.DEFAULT_TYPE_NUM;
            string str1, str2, str3;
            string str4 = string.Concat(str, ".Count");
            settingsProvider.SetValue(str4, count);
            if (count > 0)
            {
                index = FireCompartmentTypes.DEFAULT_TYPE_NUM;
                if (FireCompartmentTypes.DEFAULT_TYPE_NUM < fireCompartmentTypes.Count)
                {
                    do
                    {
                        // Only Other entries get a name key. Any other kind beyond the built-in
                        // range still counts toward Count, but its name slot stays unwritten.
                        if (fireCompartmentTypes[index].Type == FireCompartmentDivisionType.Other)
                        {
                            int nameIndex = index - FireCompartmentTypes.DEFAULT_TYPE_NUM;
                            str3 = fireCompartmentTypes[index].Name;
                            str2 = ".Name.";
                            str1 = string.Concat(string.Concat(str, str2), nameIndex.ToString());
                            settingsProvider.SetValue(str1, str3);
                        }
                        index++;
                    } while (index < fireCompartmentTypes.Count);
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Appends to the list and never clears it, which lets Load place these entries after the
        /// built-ins. Each stored name becomes an Other entry. Returns false without reading when
        /// the provider is null or the key is empty.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool LoadUserAdded(SettingsProvider settingsProvider, string key)
        {
            int index, count;
            string str1 = null;
            if (settingsProvider != null && !string.IsNullOrEmpty(key))
            {
                count = 0;
                string str2;
                string str = string.Concat(key, ".Count");
                settingsProvider.GetValue(str, ref count);
                index = 0;
                if (0 < count)
                {
                    do
                    {
                        int nameIndex = index;
                        str1 = "";
                        str2 = ".Name.";
                        str = string.Concat(string.Concat(key, str2), nameIndex.ToString());
                        settingsProvider.GetValue(str, ref str1);
                        string str3 = str1;
                        fireCompartmentTypes.Add(new FireCompartmentType(FireCompartmentDivisionType.Other, str3));
                        index++;
                    } while (index < count);
                }
                GC.KeepAlive(this);
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }
    }
}
