/*
 * Keeps an ordered list of zone categories, each reached by position or by name, and stores it in
 * a SettingsProvider under "Zone.Categories.Count" and "Zone.Categories.{i}." keys; file, stream
 * and dictionary reads and writes all go through that. ToDataEdit wraps every category in a
 * ZoneCategoryEdit for editing, and FromDataEdit unwraps them and drops those marked Deleted.
 * While categories are wrapped, name lookups skip deleted ones and the rename helpers report old
 * and new names. Most members end with GC.KeepAlive(this), which keeps this instance reachable
 * until that point.
 */
using ValleLia.Math;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;

namespace ValleLia.Tools
{


    [Serializable]
    public class ZoneSetting:IEnumerable
    {

		/// <summary>
		/// Order matters here: Save numbers categories by position, Equals compares them position
		/// by position, and the int indexer addresses them by position.
		/// </summary>
		private List<ZoneCategory> zoneCategories;

        public ZoneSetting()
        {
            zoneCategories = new List<ZoneCategory>();
        }

        public ZoneCategory this[int index]
        {
            get
            {
                // An out-of-range index returns null instead of throwing.
                if (index >= 0 && index < zoneCategories.Count)
                {
                    ZoneCategory zoneCategory = zoneCategories[index];
                    GC.KeepAlive(this);
                    return zoneCategory;
                }
                else
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
            set
            {
                // The setter ignores an out-of-range index and a null value, so it never grows the
                // list.
                if (index >= 0 && index < zoneCategories.Count)
                {
                    if (value != null)
                    {
                        zoneCategories[index] = value;
                        GC.KeepAlive(this);
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        public ZoneData this[string categoryName, string dataName]
        {
            get
            {
                ZoneCategory zoneCategory = this[categoryName];
                if (zoneCategory == null) return null;
                ZoneData zoneData = zoneCategory[dataName];
                GC.KeepAlive(this);
                return zoneData;
            }
            set
            {
                // Setting a data value under a missing category first appends a new category with
                // that name, so this setter never fails for lack of a category.
                ZoneCategory zoneCategory = this[categoryName];
                if (zoneCategory == null)
                {
                    zoneCategory = new ZoneCategory(categoryName);
                    if (zoneCategory != null)
                    {
                        zoneCategories.Add(zoneCategory);
                        GC.KeepAlive(this);
                    }
                }
                zoneCategory[dataName] = value;
                GC.KeepAlive(this);
            }
        }

        public ZoneCategory this[string categoryName]
        {
            get
            {
                // Returns the first category with the name that is not a ZoneCategoryEdit marked
                // Deleted, so a deleted entry and a live one may share a name.
                foreach (ZoneCategory category in zoneCategories)
                {
                    if (category.Name == categoryName)
                    {
                        ZoneCategoryEdit categoryEdit = category as ZoneCategoryEdit;
                        if (categoryEdit != null && categoryEdit.Deleted)
                        {
                            continue;
                        }
                        GC.KeepAlive(this);
                        return category;
                    }
                }
                return null;
            }
            set
            {
                // A null value is ignored. Otherwise the first live category with the name is
                // replaced in place, or the value is appended if none exists.
                if (value != null)
                {
                    for (int index = 0; index < zoneCategories.Count; index++)
                    {
                        ZoneCategory category = zoneCategories[index];
                        if (category.Name == categoryName)
                        {
                            ZoneCategoryEdit categoryEdit = category as ZoneCategoryEdit;
                            if (categoryEdit != null && categoryEdit.Deleted)
                            {
                                continue;
                            }
                            zoneCategories[index] = value;
                            return;
                        }
                    }
                    zoneCategories.Add(value);
                    GC.KeepAlive(this);
                }
            }
        }

        public Int32 Count 
        {
            get 
            {
                Int32 count = zoneCategories.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        public virtual IEnumerator GetEnumerator()
        {
            IEnumerator enumerator = zoneCategories.GetEnumerator();
            GC.KeepAlive(this);
            return enumerator;
        }

        /// <summary>
        /// Two settings are equal when their counts match and each category equals the one at the
        /// same position by ZoneCategory.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            ZoneSetting zoneSetting = obj as ZoneSetting;
            if (zoneSetting == null) return false;
            if (this.Count != zoneSetting.Count)
            {
                GC.KeepAlive(this);
                return false;
            }
            for (Int32 i = 0; i < this.Count; i++)
            {
                if (!this[i].Equals(zoneSetting[i])) return false;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Copy clones each category through ZoneCategory.Clone, so the new setting does not share
        /// category objects with this one.
        /// </summary>
        public ZoneSetting Clone()
        {
            ZoneSetting zoneSetting = new ZoneSetting();
            zoneSetting.Copy(this);
            return zoneSetting;
        }

        public void Copy(ZoneSetting source)
        {
            // A null source leaves the current categories untouched.
            if (source != null)
            {
                zoneCategories.Clear();
                foreach (ZoneCategory zoneCategory in source.zoneCategories)
                {
                    zoneCategories.Add(zoneCategory.Clone());
                }
                GC.KeepAlive(this);
            }
        }

        public Boolean Contains(string categoryName, string name)
        {
            ZoneCategory zoneCategory = this[categoryName];
            if (zoneCategory == null) return false;
            Boolean contains = zoneCategory.Contains(name);
            GC.KeepAlive(this);
            return contains;
        }

        /// <summary>
        /// Unlike the name indexer, this also matches categories marked Deleted.
        /// </summary>
        public Boolean Contains(string categoryName)
        {
            foreach (ZoneCategory zoneCategory in zoneCategories)
            {
                if (zoneCategory.Name == categoryName)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends without checking for an existing category of the same name; the name indexer
        /// then finds the earlier one.
        /// </summary>
        public bool Add(String name)
        {
            ZoneCategory zoneCategory = new ZoneCategory(name);
            if (zoneCategory == null)
            {
                return false;
            }
            zoneCategories.Add(zoneCategory);
            GC.KeepAlive(this);
            return true;
        }

        public bool Add(ZoneCategory value)
        {
            if (value == null) return false;
            zoneCategories.Add(value);
            GC.KeepAlive(this);
            return true;
        }

        public bool Insert(Int32 index, String name)
        {
            ZoneCategory zoneCategory = new ZoneCategory(name);
            if (zoneCategory == null)
            {
                return false;
            }
            // List.Insert throws ArgumentOutOfRangeException for an index below zero or above
            // Count.
            zoneCategories.Insert(index, zoneCategory);
            GC.KeepAlive(this);
            return true;
        }

        public bool Insert(Int32 index, ZoneCategory value)
        {
            if(value == null) return false;
                zoneCategories.Insert(index, value);
            GC.KeepAlive(this);
            return true;
        }

        public void Clear()
        {
            zoneCategories.Clear();
            GC.KeepAlive(this);
        }

        public bool Remove(String name)
        {
            // IndexOf also matches deleted categories, so this can remove a deleted entry that
            // sits ahead of a live one with the same name.
            int index = this.IndexOf(name);
            if (index >= 0)
            {
                this.RemoveAt(index);
                return true;
            }
            return false;
        }

        public int IndexOf(String name)
        {
            for (int i = 0; i < this.zoneCategories.Count; i++)
            {
                if (this.zoneCategories[i].Name == name) return i;
            }
            GC.KeepAlive(this);
            return -1;
        }

        public void RemoveAt(Int32 index)
        {
            // An out-of-range index is ignored.
            if (index >= 0 && index < zoneCategories.Count)
            {
                zoneCategories.RemoveAt(index);
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        public void Marge(ZoneSetting zoneSetting, Boolean overWrite)
        {
			// A category from the other setting that matches a live category here by name is
			// merged into it with ZoneCategory.Marge and the overWrite flag. Any other category is
			// appended as a clone.
			foreach (ZoneCategory newCategory in zoneSetting)
			{
                ZoneCategory category = this[newCategory.Name];
                if (category != null)
                {
                    category.Marge(newCategory, overWrite);
                }
                else
                {
                    zoneCategories.Add(newCategory.Clone());
                }
			}
            GC.KeepAlive(this);
        }

        public Boolean Load(SettingsProvider settings)
        {
            // Existing categories are dropped before reading. categoryCount stays 0 unless
            // GetValue assigns it, and then the setting stays empty.
            zoneCategories.Clear();
            Int32 categoryCount = 0;
            settings.GetValue("Zone.Categories.Count", ref categoryCount);
            for (Int32 i = 0; i < categoryCount; i++)
            {
                ZoneCategory zoneCategory = new ZoneCategory();
                // Each category reads its own keys under a prefix holding its position, such as
                // "Zone.Categories.0.", matching what Save writes.
                zoneCategory.Load("Zone.Categories." + i + ".", settings);
                zoneCategories.Add(zoneCategory);
            }
            GC.KeepAlive(this);
            return true;
        }

        public Boolean Load(String filename)
        {
            Boolean result = true;
            FileStream stream = null;
            try
            {
                // Any exception while opening or reading makes this return false, and the stream
                // is closed either way. If the failure happens before Load(settings) runs, the
                // current categories are kept.
                stream = File.Open(filename, FileMode.Open, FileAccess.Read);
                Read(stream);
            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        public void Save(SettingsProvider settings)
        {
            Int32 categoryCount = zoneCategories.Count;
            // The count is written first and each category then saves under its position, so Load
            // gets back the same order.
            settings.SetValue<Int32>("Zone.Categories.Count", categoryCount);
            Int32 i = 0;
            foreach (ZoneCategory category in zoneCategories)
            {
                category.Save("Zone.Categories." + i + ".", settings);
                i++;
            }
            GC.KeepAlive(this);
        }

		public Boolean Save(String filename)
		{
            Boolean result = true;
            FileStream stream = null;
            try
            {
                // FileMode.Create replaces an existing file; any exception is reported by
                // returning false.
                stream = File.Open(filename, FileMode.Create, FileAccess.Write);
                Write(stream);
            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            GC.KeepAlive(this);
            return result;
        }

		public void Read(DictionaryReader reader)
		{
            SettingsProvider settings = new SettingsProvider();
            // Passes an empty prefix, so the keys are read exactly as Load(SettingsProvider)
            // expects.
            settings.Read(reader, "");
            Load(settings);
        }

		public void Read(Stream stream)
		{
            SettingsProvider settings = new SettingsProvider();
            settings.Read(stream);
            Load(settings);
        }

		public void Write(DictionaryWriter writer)
		{
            // Categories are first saved into a fresh provider, which is then written with an
            // empty prefix.
            SettingsProvider settings = new SettingsProvider();
            Save(settings);
            settings.Write(writer, "");
            GC.KeepAlive(this);
        }

		public void Write(Stream stream)
		{
            SettingsProvider settings = new SettingsProvider();
            Save(settings);
            settings.Write(stream);
            GC.KeepAlive(this);
        }

        public Color GetColor(string categoryName, string dataName)
        {
            // Returns Color.Empty when the category or the data entry is missing.
            ZoneData data = this[categoryName] != null ? this[categoryName][dataName] : null;
            if (data == null) return Color.Empty;
            Color color = data.Color;
            GC.KeepAlive(this);
            return color;
        }

        public ZoneData GetZoneData(string categoryName, string dataName)
        {
            ZoneCategory zoneCategory = this[categoryName];
            if (zoneCategory == null) return null;
            ZoneData zoneData = zoneCategory[dataName];
            GC.KeepAlive(this);
            return zoneData;
        }
        
        public ZoneCategory AddRoomCategory()
        {
            // Does not check for an existing room category; each call inserts another one at
            // position 0, and the name indexer then finds the newest first.
            ZoneCategory zoneCategory = new ZoneCategory("___ROOM___");
            if (zoneCategory != null)
            {
                zoneCategories.Insert(0, zoneCategory);
                GC.KeepAlive(this);
            }
            return zoneCategory;
        }

        public ZoneCategory GetRoomCategory()
        {
            return this["___ROOM___"];
        }

        public ZoneData GetRoomData(string roomName)
        {
            ZoneCategory category = this["___ROOM___"];
            if (category == null) return null;
            ZoneData zoneData = category[roomName];
            GC.KeepAlive(this);
            return zoneData;
        }

        public Boolean ContainsRoomData(string roomName)
        {
            ZoneCategory category = this["___ROOM___"];
            if (category == null) return false;
            Boolean contains = category.Contains(roomName);
            GC.KeepAlive(this);
            return contains;
        }

        public ZoneCategory AddBoardTerritoryCategory()
        {
            ZoneCategory zoneCategory = new ZoneCategory("___BOARDTERRITORY___");
            if (zoneCategory != null)
            {
                // This is also inserted at position 0, so whichever of the room and
                // board-territory categories was added last comes first.
                zoneCategories.Insert(0, zoneCategory);
                GC.KeepAlive(this);
            }
            return zoneCategory;
        }

        public ZoneCategory GetBoardTerritoryCategory()
        {
            return this["___BOARDTERRITORY___"];
        }

        /// <summary>
        /// Replaces the list with a new one in which each category, after its own ToDataEdit, is
        /// wrapped in a ZoneCategoryEdit. Enumerators taken earlier keep walking the old list.
        /// </summary>
        public void ToDataEdit()
        {
            List<ZoneCategory> zoneCategories = new List<ZoneCategory>();
            foreach (ZoneCategory category in this.zoneCategories)
            {
                category.ToDataEdit();
                ZoneCategoryEdit zoneCategory = new ZoneCategoryEdit(category);
                zoneCategories.Add(zoneCategory);
            }
            this.zoneCategories = zoneCategories;
        }

        public void FromDataEdit()
        {
            List<ZoneCategory> zoneCategories = new List<ZoneCategory>();
            foreach (ZoneCategory category in this.zoneCategories)
            {
                ZoneCategoryEdit categoryEdit = category as ZoneCategoryEdit;
                // Deleted categories are dropped here, so FromDataEdit is where deletions made
                // during editing take effect.
                if (categoryEdit != null && categoryEdit.Deleted) continue;
                category.FromDataEdit();
                ZoneCategory zoneCategory = new ZoneCategory(category);
                zoneCategories.Add(zoneCategory);
            }
            this.zoneCategories = zoneCategories;
        }

        public Dictionary<string, string> GetExchangeCategoryName()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (ZoneCategory zoneCategory in zoneCategories)
            {
                ZoneCategoryEdit zoneCategoryEdit = zoneCategory as ZoneCategoryEdit;
                // Maps OldName to Name for each wrapped category whose IsUpdateName returns true,
                // including ones marked Deleted. If an old name repeats, the later entry wins.
                if (zoneCategoryEdit != null && zoneCategoryEdit.IsUpdateName())
                {
                    dict[zoneCategoryEdit.OldName] = zoneCategoryEdit.Name;
                }

            }
            GC.KeepAlive(this);
            return dict;
        }
        
        public StringCollection GetCategoryUsingNames()
        {
            StringCollection names = new StringCollection();
            foreach (ZoneCategory zoneCategory in zoneCategories)
            {
                ZoneCategoryEdit zoneCategoryEdit = zoneCategory as ZoneCategoryEdit;
                if (zoneCategoryEdit != null && zoneCategoryEdit.Deleted)
                {
                    continue;
                }
                // Null or empty names are left out.
                if(!String.IsNullOrEmpty(zoneCategory.Name))
                {
                    names.Add(zoneCategory.Name);
                }
            }
            GC.KeepAlive(this);
            return names;
        }

        public Dictionary<string, ZoneCategoryEdit> GetCategoryEditDictionary()
        {
            Dictionary<string, ZoneCategoryEdit> dict = new Dictionary<string, ZoneCategoryEdit>();
            foreach (ZoneCategory zoneCategory in zoneCategories)
            {
                ZoneCategoryEdit zoneCategoryEdit = zoneCategory as ZoneCategoryEdit;
                // Entries are keyed by OldName when it is set, otherwise by Name. Plain
                // ZoneCategory entries and deleted ones are left out, and with duplicate keys the
                // later entry wins.
                if (zoneCategoryEdit == null || zoneCategoryEdit.Deleted) continue;
                if (!String.IsNullOrEmpty(zoneCategoryEdit.OldName))
                {
                    dict[zoneCategoryEdit.OldName] = zoneCategoryEdit;
                }
                else
                {
                    dict[zoneCategoryEdit.Name] = zoneCategoryEdit;
                }
            }
            GC.KeepAlive(this);
            return dict;
        }
        
        public Boolean GetNewName(string oldCategoryName, string oldName, ref string newCategoryName, ref string newName)
        {
            foreach (ZoneCategory zoneCategory in zoneCategories)
            {
                ZoneCategoryEdit zoneCategoryEdit = zoneCategory as ZoneCategoryEdit;
                if (zoneCategoryEdit == null || zoneCategoryEdit.Deleted) continue;
                if (String.IsNullOrEmpty(zoneCategoryEdit.OldName)) continue;
                // Only the first live wrapped category whose OldName equals oldCategoryName is
                // consulted, because the method returns from inside the loop.
                if (zoneCategoryEdit.OldName != oldCategoryName) continue; 
                
                string id = zoneCategoryEdit.GetNewName(oldName);
                // Returns false when neither the category name nor the data name differs from the
                // old one. The ref arguments are then left unchanged, as they are when no category
                // matches.
                if (zoneCategoryEdit.Name == oldCategoryName && id == oldName)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                newCategoryName = zoneCategoryEdit.Name;
                newName = id;
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
        
        public List<string> GetZoonNames()
        {
            List<string> list = new List<string>();
            foreach (ZoneCategory zoneCategory in zoneCategories)
            {
                // Room and board-territory categories are left out, but categories marked Deleted
                // are still listed.
                if (!zoneCategory.IsRoomCategory && !zoneCategory.IsBoardTerritoryCategory)
                {
                    list.Add(zoneCategory.Name);
                }
            }
            GC.KeepAlive(this);
            return list;
        }
    }
}
