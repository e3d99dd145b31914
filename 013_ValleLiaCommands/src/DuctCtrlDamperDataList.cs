using System;
using System.Collections.Generic;
using ValleLia.Tools;
using Application = ValleLia.Application;

namespace ValleLia.Commands
{
    /// <summary>
    /// The named damper settings of one parts-tree language, kept in the user parameters under
    /// "DuctCtrlDamperDataList.&lt;language&gt;.". Names are unique; the user's entries are kept in
    /// the order last used, after the fixed ones.
    /// </summary>
    public class DuctCtrlDamperDataList
    {
        private const string KeyBase = "DuctCtrlDamperDataList.";

        private readonly List<DuctCtrlDamperData> list = new List<DuctCtrlDamperData>();

        public int Count
        {
            get { return list.Count; }
        }

        public DuctCtrlDamperData get_Data(int index)
        {
            return index >= 0 && index < list.Count ? list[index] : null;
        }

        /// <summary>The entry of that name; null when there is none.</summary>
        public DuctCtrlDamperData GetData(string name)
        {
            return list.Find(data => data.Name == name);
        }

        /// <summary>Puts the entry in the list, replacing the one of the same name.</summary>
        public void SetData(DuctCtrlDamperData data)
        {
            if (data == null || string.IsNullOrEmpty(data.Name))
            {
                return;
            }
            int index = list.FindIndex(item => item.Name == data.Name);
            if (index >= 0)
            {
                list[index] = data;
            }
            else
            {
                list.Add(data);
            }
        }

        /// <summary>Moves a user entry to the top of the user entries (just after the fixed ones).</summary>
        public void MoveToTopInCustomName(string name)
        {
            int index = list.FindIndex(item => item.Name == name && !item.Fixed);
            if (index < 0)
            {
                return;
            }
            DuctCtrlDamperData data = list[index];
            list.RemoveAt(index);
            int top = list.FindLastIndex(item => item.Fixed) + 1;
            list.Insert(top, data);
        }

        public string[] GetNameList()
        {
            return list.ConvertAll(data => data.Name).ToArray();
        }

        /// <summary>Reads the entries of the language; with none kept the list is empty.</summary>
        public void Load(SpotPartsTreeLanguage language)
        {
            list.Clear();
            string key = KeyBase + language.ToString() + ".";
            int count = Application.Parameters.GetInt32(key + "Count", 0);
            for (int i = 0; i < count; i++)
            {
                string itemKey = key + i + ".";
                DuctCtrlDamperData data = new DuctCtrlDamperData();
                data.Name = Application.Parameters.GetString(itemKey + "Name", string.Empty);
                data.TypeIndex = Application.Parameters.GetInt32(itemKey + "TypeIndex", 0);
                data.WingsTypeIndex = Application.Parameters.GetInt32(itemKey + "WingsTypeIndex", 0);
                data.LengthInRect = Application.Parameters.GetDouble(itemKey + "LengthInRect", 0);
                data.LengthInCircle = Application.Parameters.GetDouble(itemKey + "LengthInCircle", 0);
                data.Fixed = Application.Parameters.GetBoolean(itemKey + "Fixed", false);
                if (!string.IsNullOrEmpty(data.Name) && GetData(data.Name) == null)
                {
                    list.Add(data);
                }
            }
        }

        /// <summary>Keeps the entries as those of the language.</summary>
        public void Save(SpotPartsTreeLanguage language)
        {
            string key = KeyBase + language.ToString() + ".";
            Application.Parameters.set_Int32(key + "Count", list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                string itemKey = key + i + ".";
                DuctCtrlDamperData data = list[i];
                Application.Parameters.set_String(itemKey + "Name", data.Name);
                Application.Parameters.set_Int32(itemKey + "TypeIndex", data.TypeIndex);
                Application.Parameters.set_Int32(itemKey + "WingsTypeIndex", data.WingsTypeIndex);
                Application.Parameters.set_Double(itemKey + "LengthInRect", data.LengthInRect);
                Application.Parameters.set_Double(itemKey + "LengthInCircle", data.LengthInCircle);
                Application.Parameters.set_Boolean(itemKey + "Fixed", data.Fixed);
            }
        }
    }
}
