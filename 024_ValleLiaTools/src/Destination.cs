/*
 * Models saved destination entries and groups of them, and round-trips them through a
 * SettingsProvider. Each DestinationData flattens to one '|'-separated string, prefixed with the
 * name of its group, under the key DestinationSettings plus a running number. Set(string) parses
 * that string back and hands the group name to the caller. DestinationSettingList owns an ordered
 * list of entries and writes them with consecutive numbers, so several groups can share one key
 * sequence. It picks an entry for a destination by preferring a path present in a given ID
 * collection, and entry equality is field by field rather than by reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public class DestinationData
    {
        private string destination;
        private string path;
        private string shapeType;
        private double height;
        private string name;
        private List<string> optionNames;
        private List<string> options;

        /// <summary>
        /// The lists are created before Clear runs, because Clear empties them; every string field
        /// starts as the empty string, not null.
        /// </summary>
        public DestinationData()
            : base()
        {
            optionNames = new List<string>();
            options = new List<string>();
            Clear();
        }

        public string Destination
        {
            get
            {
                return destination;
            }
            set
            {
                destination = value;
            }
        }
        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }
        public string ShapeType
        {
            get
            {
                return shapeType;
            }
            set
            {
                shapeType = value;
            }
        }
        public double Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        /// <summary>
        /// Read-only wrappers over the live lists; entries can only change through
        /// OptionNamesString, OptionsString, Copy or Set.
        /// </summary>
        public IList<string> OptionNames
        {
            get
            {
                return optionNames.AsReadOnly();
            }
        }
        public IList<string> Options
        {
            get
            {
                return options.AsReadOnly();
            }
        }
        public string OptionNamesString
        {
            get
            {
                if (optionNames.Count <= 0)
                {
                    return "";
                }
                string str = string.Join(",", optionNames);
                return str;
            }
            set
            {
                // Replaces the whole list: null or empty leaves it empty, otherwise every
                // comma-separated piece is kept, so "a,,b" gives three entries including an empty
                // one.
                optionNames.Clear();
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                string[] strsParam = value.Split(',');
                if (strsParam.Length >= 1)
                {
                     optionNames.AddRange(strsParam);
                }
            }
        }
        public string OptionsString
        {
            get
            {
                if (options.Count <= 0)
                {
                    return "";
                }
                string str = string.Join(",", options);
                return str;
            }
            set
            {
                options.Clear();
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                string[] strsParam = value.Split(',');
                if (strsParam.Length >= 1)
                {
                    options.AddRange(strsParam);
                }
            }
        }
        /// <summary>
        /// Produces destination|path|shapeType|height|name|optionNames|options, with each list
        /// comma-joined and height written by double.ToString. Set(SettingsProvider, ...) prepends
        /// the group name, which is why Set(string) reads the fields from index 1.
        /// </summary>
        public string SaveString
        {
            get
            {
                string param1 = "|";
                string param16 = destination + param1 + path + param1 + shapeType + param1 +
                    height.ToString() + param1 + name + param1 + OptionNamesString + param1 +
                    OptionsString;
                return param16;
            }
        }

        public void Clear()
        {
            destination = "";
            path = "";
            shapeType = "";
            height = 0;
            name = "";
            optionNames.Clear();
            options.Clear();
        }
        /// <summary>
        /// Copies the list contents into this object's own lists, so later changes to either
        /// object's options do not affect the other.
        /// </summary>
        public void Copy(DestinationData destinationData)
        {
            destination = destinationData.destination;
            path = destinationData.path;
            shapeType = destinationData.shapeType;
            height = destinationData.height;
            name = destinationData.name;
            optionNames.Clear();
            optionNames.AddRange(destinationData.optionNames);
            options.Clear();
            options.AddRange(destinationData.options);
        }
        public void Set(SettingsProvider settingsProvider, int count, string name)
        {
            string key = "DestinationSettings" + count;
            string vsParam = name + "|" + SaveString;
            settingsProvider.SetValue(key, vsParam);
        }
        public string Set(string value)
        {
            string[] split = value.Split('|');
            if (split == null)
            {
                return null;
            }
            else if (split.Length <= 5)
            {
                return null;
            }

            destination = StringConvert.RemoveReturnCode(split[1]);
            path = split[2];
            shapeType = split[3];
            height = StringConvert.ToDouble(split[4]);
            name = StringConvert.RemoveReturnCode(split[5]);
            if (split.Length > 7)
            {
                OptionNamesString = StringConvert.RemoveReturnCode(split[6]);
                OptionsString = StringConvert.RemoveReturnCode(split[7]);
            }
            
            return split[0];
        }

        /// <summary>
        /// Reads the entry stored at this number. A missing or empty value returns false and leaves
        /// name untouched. Otherwise name receives the parsed group name, which is null when the
        /// line has too few fields, and the result is true only when that name is non-empty.
        /// </summary>
        public bool Get(SettingsProvider settingsProvider, int count, ref string name)
        {
            string key = "DestinationSettings" + count;
            string value = settingsProvider[key];
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            string vsName = Set(value);
            name = vsName;
            if (!string.IsNullOrEmpty(vsName))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Only an empty or null destination counts as an error; the other fields are not checked.
        /// </summary>
        public bool IsError()
        {
            if (string.IsNullOrEmpty(destination))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Compares every field with exact string and double equality, and the lists element by
        /// element in order, so the same options in a different order are unequal. A null argument
        /// throws NullReferenceException.
        /// </summary>
        public bool IsEquals(DestinationData destinationData)
        {
            string vsParam = destinationData.destination;
            if (destination != vsParam)
            {
                return false;
            }
            string str = destinationData.path;
            if (path != str)
            {
                return false;
            }
            string vsParam1 = destinationData.shapeType;
            if (shapeType != vsParam1)
            {
                return false;
            }
            if (height != destinationData.height)
            {
                return false;
            }
            string vsParam2 = destinationData.name;
            if (name != vsParam2)
            {
                return false;
            }

            int count = destinationData.optionNames.Count;
            if (optionNames.Count != count)
            {
                return false;
            }
            for (int i = 0; i < optionNames.Count; i++)
            {
                if (optionNames[i] != destinationData.optionNames[i])
                {
                    return false;
                }
            }

            count = destinationData.options.Count;
            if (options.Count != count)
            {
                return false;
            }
            for (int i = 0; i < options.Count; i++)
            {
                if (options[i] != destinationData.options[i])
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Uses path as the joint key. When the settings are non-null and contain that joint, name
        /// becomes its Name, PopularName and PartsName joined by single spaces; otherwise name is
        /// left unchanged.
        /// </summary>
        public void ExchangeName(ExchangeNameSettings exNameSettings)
        {
            ExchangeNameSetting exNameSetting = null;
            if (exNameSettings != null)
            {
                string param1 = path;
                if (exNameSettings.ContainsJoint(param1))
                {
                    string param2 = path;
                    exNameSetting = exNameSettings.Joints[param2];
                }
            }
            
            if (exNameSetting != null)
            {
                name = exNameSetting.Name + " " + exNameSetting.PopularName + " " + exNameSetting.PartsName;
            }
        }
        
        /// <summary>
        /// An entry with no path shows a fixed placeholder even if it has a name.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(path))
            {
                return "なし";
            }
            return name;
        }
    }

    public class DestinationSettingList
    {
        private string name;
        private List<DestinationData> list;

        public DestinationSettingList()
        {
            list = new List<DestinationData>();
        }

        public List<DestinationData> List
        {
            get
            {
                return list;
            }
        }

        /// <summary>
        /// An out-of-range index returns null instead of throwing.
        /// </summary>
        public DestinationData this[int index]
        {
            get
            {
                if (index >= 0 && index < Count)
                {
                    return list[index];
                }
                return null;
            }
        }

        public int Count
        {
            get
            {
                if (list == null)
                {
                    return 0;
                }
                return list.Count;
            }
        }
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Appends copies of the other list's entries, so the two lists never share DestinationData
        /// objects; a null or empty list adds nothing.
        /// </summary>
        public void Add(DestinationSettingList list)
        {
            if (list != null && list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    DestinationData newDestinationData = new DestinationData();
                    newDestinationData.Copy(list[i]);
                    Add(newDestinationData);
                }
            }
        }
        /// <summary>
        /// Null entries are ignored, so the list never holds null and callers can index into it
        /// without null checks.
        /// </summary>
        public void Add(DestinationData data)
        {
            if (data != null)
            {
                list.Add(data);
            }
        }
        public void Insert(int index, DestinationData data)
        {
            if (data != null)
            {
                list.Insert(index, data);
            }
        }
        /// <summary>
        /// Matches by value through IsEquals, not by reference.
        /// </summary>
        public bool Contains(DestinationData data)
        {
            for (int i = 0; i < Count; i++)
            {
                if (list[i].IsEquals(data))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Removes only the first entry with that destination; later duplicates stay in the list.
        /// </summary>
        public void Remove(string destination)
        {
            for (int i = 0; i < Count; i++)
            {
                if (list[i].Destination == destination)
                {
                    list.RemoveAt(i);
                    break;
                }
            }
        }
        public void RemoveAt(int index)
        {
            if (index >=0 && index < Count)
            {
                list.RemoveAt(index);
            }
        }
        /// <summary>
        /// Chooses one entry among those whose destination matches, in this order of preference:
        /// the first with a non-empty path found in jointPartsID, then the first whose path is
        /// found at all, then the first with no option names or options, then simply the first
        /// match. It returns null when nothing matches. Example: with matches A (empty path, no
        /// options) and B (path J2, options x), IDs {J2} return B, while IDs {J9} return A through
        /// the third pass.
        /// </summary>
        public DestinationData Find(string destination, StringCollection jointPartsID)
        {
            List<DestinationData> matches = new List<DestinationData>();
            for (int i = 0; i < Count; i++)
            {
                if (list[i].Destination == destination)
                {
                    matches.Add(list[i]);
                }
            }

            for (int i = 0; i < matches.Count; i++)
            {
                if (string.IsNullOrEmpty(matches[i].Path))
                {
                    continue;
                }
                
                if (jointPartsID.Contains(matches[i].Path))
                {
                    return matches[i];
                }
            }

            // Repeats the check without skipping empty paths, so an entry with an empty path is
            // returned here only if jointPartsID contains that same empty value.
            for (int i = 0; i < matches.Count; i++)
            {
                if (jointPartsID.Contains(matches[i].Path))
                {
                    return matches[i];
                }
            }

            for (int i = 0; i < matches.Count; i++)
            {
                if (string.IsNullOrEmpty(matches[i].OptionNamesString) &&
                    string.IsNullOrEmpty(matches[i].OptionsString))
                {
                    return matches[i];
                }
            }

            if (matches.Count > 0)
            {
                return matches[0];
            }
            return null;
        }
        /// <summary>
        /// Plain lookup that returns the first entry with an equal destination, ignoring path and
        /// options.
        /// </summary>
        public DestinationData Find(string destination)
        {
            for (int i = 0; i < Count; i++)
            {
                if (list[i].Destination == destination)
                {
                    return list[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Writes the entries at count, count+1 and so on, and leaves count one past the last key
        /// written, so that calling it for several lists in turn gives each entry its own key. For
        /// example, lists of 2 and 3 entries starting at 0 use keys 0–4 and leave count at 5. The
        /// name is stored even when the list is empty.
        /// </summary>
        public void Set(SettingsProvider settingsProvider, string name, ref int count)
        {
            this.name = name;
            if (Count == 0)
            {
                return;
            }
            foreach (DestinationData destinationData in list)
            {
                destinationData.Set(settingsProvider, count, name);
                count ++;
            }
        }
        public void ExchangeName(ExchangeNameSettings exNameSettings)
        {
            foreach (DestinationData destinationData in list)
            {
                destinationData.ExchangeName(exNameSettings);
            }
        }
    }
}
