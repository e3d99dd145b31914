using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    /// <summary>
    /// The loaded external references of a drawing: for each, its setting item and the database
    /// read from its file. A reference read from a foreign format (IFC) may keep a converted copy
    /// as a cache file (a drawing file named by a GUID), so it need not be converted again.
    /// </summary>
    public class ExternalReferenceDatabases : IEnumerable<ExternalReferenceDatabases.Item>
    {
        /// <summary>
        /// One loaded external reference.
        /// </summary>
        public class Item
        {
            public ExternalReferenceSetting.Item SettingItem;
            public Database Database;
            /// <summary>
            /// The GUID naming the cache file the database was read from or written to; null
            /// without one.
            /// </summary>
            public string CacheGUID;

            public Item(ExternalReferenceSetting.Item settingItem, Database database, string cacheGUID)
            {
                this.SettingItem = settingItem;
                this.Database = database;
                this.CacheGUID = cacheGUID;
            }

            public uint ID { get { return this.SettingItem.ID; } }
        }

        private List<Item> items;

        public ExternalReferenceDatabases()
        {
            this.items = new List<Item>();
        }

        public int Count { get { return this.items.Count; } }

        [IndexerName("Items")]
        public Item this[int index]
        {
            get { return this.items[index]; }
        }

        public Item get_Item(int index)
        {
            return this.items[index];
        }

        public void Add(ExternalReferenceSetting.Item settingItem, Database database)
        {
            this.Add(settingItem, database, null);
        }

        /// <summary>
        /// Adds the reference; one already loaded under the setting's ID is replaced.
        /// </summary>
        public void Add(ExternalReferenceSetting.Item settingItem, Database database, string cacheGUID)
        {
            Item item = new Item(settingItem, database, cacheGUID);
            int index = this.IndexOf(settingItem.ID);
            if (index >= 0)
            {
                this.items[index] = item;
            }
            else
            {
                this.items.Add(item);
            }
        }

        /// <summary>
        /// The reference with the external ID, or null.
        /// </summary>
        public Item Find(uint externalID)
        {
            int index = this.IndexOf(externalID);
            return (index >= 0) ? this.items[index] : null;
        }

        public bool Contains(uint externalID)
        {
            return this.IndexOf(externalID) >= 0;
        }

        public void RemoveAt(int index)
        {
            this.items.RemoveAt(index);
        }

        public void Remove(uint externalID)
        {
            int index = this.IndexOf(externalID);
            if (index >= 0)
            {
                this.items.RemoveAt(index);
            }
        }

        public void Clear()
        {
            this.items.Clear();
        }

        /// <summary>
        /// The databases by external ID.
        /// </summary>
        public Dictionary<uint, Database> GetDatabases()
        {
            Dictionary<uint, Database> databases = new Dictionary<uint, Database>();
            foreach (Item item in this.items)
            {
                databases[item.ID] = item.Database;
            }
            return databases;
        }

        /// <summary>
        /// Writes the reference's database to a new cache file and records its GUID in the item
        /// and its setting item (so the drawing's settings keep it). A cache file of an earlier
        /// conversion is deleted.
        /// </summary>
        public bool CreateCacheFile(uint externalID)
        {
            Item item = this.Find(externalID);
            if (item == null || item.Database == null)
            {
                return false;
            }
            string guid = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(CacheFolder);
            if (!item.Database.CacheSave(GetCacheRebFileName(guid)))
            {
                DeleteCacheFile(guid);
                return false;
            }
            if (!string.IsNullOrEmpty(item.CacheGUID))
            {
                DeleteCacheFile(item.CacheGUID);
            }
            item.CacheGUID = guid;
            item.SettingItem.CacheGUID = guid;
            return true;
        }

        /// <summary>
        /// Puts the references in the order of their setting items; references whose item the
        /// setting no longer holds come last.
        /// </summary>
        public void Sort(ExternalReferenceSetting setting)
        {
            List<Item> sorted = new List<Item>();
            foreach (ExternalReferenceSetting.Item settingItem in setting)
            {
                Item item = this.Find(settingItem.ID);
                if (item != null && !sorted.Contains(item))
                {
                    sorted.Add(item);
                }
            }
            foreach (Item item in this.items)
            {
                if (!sorted.Contains(item))
                {
                    sorted.Add(item);
                }
            }
            this.items = sorted;
        }

        public IEnumerator<Item> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private int IndexOf(uint externalID)
        {
            for (int i = 0; i < this.items.Count; i++)
            {
                if (this.items[i].SettingItem != null && this.items[i].SettingItem.ID == externalID)
                {
                    return i;
                }
            }
            return -1;
        }

        #region Cache files

        /// <summary>
        /// The folder of the cache files, under the user's local data.
        /// </summary>
        public static string CacheFolder
        {
            get { return Path.Combine(Application.Directories.LocalData, "ExternalReferenceCache"); }
        }

        public static string GetCacheRebFileName(string cacheGUID)
        {
            return Path.Combine(CacheFolder, cacheGUID + ".reb");
        }

        public static void DeleteCacheFile(string cacheGUID)
        {
            if (string.IsNullOrEmpty(cacheGUID))
            {
                return;
            }
            try
            {
                string fileName = GetCacheRebFileName(cacheGUID);
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Deletes the cache file when the source file was changed after it was written, so the
        /// source is converted again.
        /// </summary>
        public static void DeleteOldCacheFile(string cacheGUID, string sourceFileName)
        {
            if (string.IsNullOrEmpty(cacheGUID))
            {
                return;
            }
            string fileName = GetCacheRebFileName(cacheGUID);
            if (File.Exists(fileName) && File.Exists(sourceFileName) && File.GetLastWriteTimeUtc(sourceFileName) > File.GetLastWriteTimeUtc(fileName))
            {
                DeleteCacheFile(cacheGUID);
            }
        }

        /// <summary>
        /// Marks the cache file as used now.
        /// </summary>
        public static void UpdateCacheFileTime(string cacheGUID)
        {
            string fileName = GetCacheRebFileName(cacheGUID);
            if (File.Exists(fileName))
            {
                File.SetLastAccessTimeUtc(fileName, DateTime.UtcNow);
            }
        }

        #endregion
    }
}
