/*
 * Holds the configuration for one external property source: its load status, where its file or URL
 * is (absolute, relative or in a cloud storage service), the property items and keys it supplies,
 * and a list of disabled entity strings. There are two parallel persistence paths. Read/Write use
 * DictionaryReader/DictionaryWriter, and Load/Save use SettingsProvider. Both store every field
 * under one key prefix and hand items and keys to their own collections under "Items." and "Keys."
 * sub-prefixes. Relative paths become absolute on input, and on output they are made relative
 * again only when the stored service matches the target's. SetLoaded reconciles the item list
 * against freshly loaded IDs.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
    [Serializable]
	public class ExternalPropertySetting
	{
		/// <summary>
		/// None through NoKeys take 0–4 implicitly, so the explicit 5–7 continue without a gap;
		/// only Disabled, Loaded, Error and NoKeys are tested by the Is* properties below.
		/// </summary>
		public enum ReferenceStatus
		{
			None,
			Disabled,
			Loaded,
			Error,
			NoKeys
			,
			// 呼び出し側が使う項目
			Normal = 5,
			Reference = 6,
			Unknown = 7,
		}
		/// <summary>
		/// Absolute and Relative count as files for IsFile unless a cloud storage service is set;
		/// only Relative lets Write and Save store the path relative to a base.
		/// </summary>
		public enum PathTypes
		{
			Absolute,
			Relative,
			URL
		}

		// Fields
		private ExternalPropertyItems items;
		private ExternalPropertyKeys keys;
		/// <summary>
		/// Read and Load skip empty strings and values already present, and they append to whatever
		/// the list already holds rather than clearing it first.
		/// </summary>
		private StringCollection disableEntities;
		public ReferenceStatus Status;
		public string Name;
		public ExternalPropertySetting.PathTypes PathType;
		public string Path;
		/// <summary>
		/// A non-empty value makes IsCloudStorageFile true and IsFile false; when a relative path
		/// is resolved on input, this is replaced by the caller's service.
		/// </summary>
		public string CloudStorageService;
		public string CloudStorageIdentifier;
		public ExternalPropertyCategoryType CategoryType;
		public bool NotOutput;

		// Methods
		public ExternalPropertySetting()
		{
			// The collections are created once here, and Copy fills them in place; only SetLoaded
			// swaps items for a new instance.
			items = new ExternalPropertyItems();
			keys = new ExternalPropertyKeys();
			disableEntities = new StringCollection();
			CategoryType = ExternalPropertyCategoryType.Custom;
			NotOutput = false;
		}

		// Properties
		public ExternalPropertyItems Items => items;
		public ExternalPropertyKeys Keys =>  keys;
		public StringCollection DisableEntities => disableEntities;
		public bool IsDisabled => Status == ReferenceStatus.Disabled;
		public bool IsLoaded => Status == ReferenceStatus.Loaded;
		public bool IsError => Status == ReferenceStatus.Error;
		public bool IsNoKey => Status == ReferenceStatus.NoKeys;
		/// <summary>
		/// Example: Relative with CloudStorageService "" gives true; the same with any service name
		/// set gives false.
		/// </summary>
		public bool IsFile => (PathType == PathTypes.Absolute || PathType == PathTypes.Relative) && IsCloudStorageFile == false;
		public bool IsAbsolute => PathType == PathTypes.Absolute;
        public bool IsRelative => PathType == PathTypes.Relative;
        public bool IsURL => PathType == PathTypes.URL;
        public bool IsCloudStorageFile {
			get 
			{
				bool result = string.IsNullOrEmpty(CloudStorageService) == false;
				GC.KeepAlive(this);
				return result;
			}
		}
		public bool IsDropboxFile
		{
			get
			{
				if (string.IsNullOrEmpty(CloudStorageService))
				{
					GC.KeepAlive(this);
					return false;
				}
				// An ordinal, case-sensitive comparison, unlike the case-insensitive service match
				// used in Write and Save.
				bool result = CloudStorageService == "Dropbox";
				GC.KeepAlive(this);
				return result;
			}
		}
		public bool IsBimXdURL
		{
			get
			{
				// The match ignores case under the current culture, and an index of 0 counts as no
				// match, so at least one character must come before the substring.
				bool result = Path.IndexOf("bimxd.jp/", StringComparison.CurrentCultureIgnoreCase) > 0;
				GC.KeepAlive(this);
				return result;
			}
		}



		/// <summary>
		/// Rebuilds items in the order of ids. An existing item with that ID is moved over;
		/// otherwise a new one gets Name equal to ID and is enabled unless listed in
		/// defaultOffPropertyItem (null means all enabled). Each is marked Loaded and takes a stem
		/// code when stemCodeDict has one, so stemCodeDict must be non-null.
		/// </summary>
		public void SetLoaded(List<string> ids, Dictionary<string, string> stemCodeDict, StringCollection defaultOffPropertyItem)
		{
			ExternalPropertyItems newItems = new ExternalPropertyItems();
			foreach (string id in ids)
			{
				int index = items.IndexOf(id);
				ExternalPropertyItem newItem;
				if (index >= 0)
				{
					newItem = items[index];
					// Removing the matched item keeps the leftover loop below from adding it
					// twice; a repeated id in ids finds nothing the second time and gets a fresh
					// item.
					items.RemoveAt(index);
				}
				else
				{
					newItem = new ExternalPropertyItem();
					newItem.Enabled = (defaultOffPropertyItem == null || defaultOffPropertyItem.Contains(id) == false);
					newItem.ID = id;
					newItem.Name = id;
				}
				newItem.Loaded = true;

				if (stemCodeDict.ContainsKey(id))
				{
					newItem.StemCode = stemCodeDict[id];
				}
                newItems.Add(newItem);
			}
            // Items not named in ids survive only if disabled or renamed (Name differs from ID);
            // they are marked unloaded and appended after the loaded ones. Example: old A
            // (enabled, Name A) and B (disabled), ids [C], giving C loaded, then B unloaded, and A
            // dropped.
            foreach (ExternalPropertyItem item in items)
            {
                if (item.Enabled == false 
                    || item.ID != item.Name)
                {
                    item.Loaded = false;
                    newItems.Add(item);
                }
            }
			items = newItems;
		}
		/// <summary>
		/// Returns, in list order, the ID of every item whose Enabled is false.
		/// </summary>
		public StringCollection GetDisabledItemIDs()
		{
			StringCollection collection = new StringCollection();
			foreach (ExternalPropertyItem item in items)
			{
				if (item.Enabled == false)
				{
					collection.Add(item.ID);
				}
			}
			GC.KeepAlive(this);
			return collection;
		}
        /// <summary>
        /// Only enabled items are mapped; if two share an ID, the indexer keeps the later Name.
        /// </summary>
        public Dictionary<string, string> GetToNameMap()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (ExternalPropertyItem item in items)
			{
				if (item.Enabled)
				{
					dictionary[item.ID] = item.Name;
				}
            }
            GC.KeepAlive(this);
			return dictionary;
        }
		/// <summary>
		/// Does nothing when any key exists. Otherwise it has keys add a GUID key, then disables an
		/// existing "GUID" item or asks items to add one.
		/// </summary>
		public void SetGUIDasKeyIfKeyNothing()
		{
			if (keys.Count > 0)
			{
				GC.KeepAlive(this);
				return;
			}
			keys.AddGuidIfKeyNothing();
			ExternalPropertyItem item = items.Find("GUID");
			if (item != null)
			{
				item.Enabled = false;
			}
			else
			{
				items.AddGuidItemIfNothing();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The clone gets its own collection instances, filled from this one's through Copy.
		/// </summary>
		public ExternalPropertySetting Clone()
		{
			ExternalPropertySetting newItem = new ExternalPropertySetting();
			newItem.Copy(this);
			return newItem;
		}

		/// <summary>
		/// Scalars are assigned directly, and the three collections copy the source into this
		/// instance's existing objects.
		/// </summary>
		public void Copy(ExternalPropertySetting source)
		{
			Status = source.Status;
			Name = source.Name;
			PathType = source.PathType;
			Path = source.Path;
			CloudStorageService = source.CloudStorageService;
			CloudStorageIdentifier = source.CloudStorageIdentifier;
			CategoryType = source.CategoryType;
			NotOutput = source.NotOutput;
			items.Copy(source.items);
			keys.Copy(source.keys);
			disableEntities.Copy(source.disableEntities);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Fields are checked in order, returning false at the first difference; strings use ==,
		/// which is ordinal and case-sensitive, so null and "" differ. Collections are compared
		/// last.
		/// </summary>
		public bool IsEqual(ExternalPropertySetting source)
		{
			
			if (Status != source.Status)
			{
				return false;
			}
			else if (Name != source.Name)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (PathType != source.PathType)
			{
				return false;
			}
			else if (Path != source.Path)
			{
				GC.KeepAlive(this);
				return false;
			}
			else if( CloudStorageService != source.CloudStorageService)
			{
				GC.KeepAlive(this);
				return false;
			}
			else if (CloudStorageIdentifier != source.CloudStorageIdentifier)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (CategoryType != source.CategoryType)
			{
				return false;
			}
			else if (NotOutput != source.NotOutput)
			{
				return false;
			}

			if (items.IsEqual(source.items) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			else if (keys.IsEqual(source.keys) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			else if (StringCollection.IsEqual(disableEntities, source.disableEntities) == false)
			{
				GC.KeepAlive(this);
				return false;
			}


			return true;
		}

		/// <summary>
		/// Field names are joined to key without a separator, so any dot must already end key.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			string value = null;
			reader.ReadEnum<ReferenceStatus>(key + "Status", ref Status);
			reader.ReadString(key + "Name", ref Name);
			reader.ReadEnum<PathTypes>(key + "PathType", ref PathType);
			reader.ReadString(key + "Path", ref Path);
			reader.ReadString(key + "CloudStorageService", ref CloudStorageService);
			reader.ReadString(key + "CloudStorageIdentifier", ref CloudStorageIdentifier);

			bool isRelative = false;
			// When Relative is true, the stored Path is relative to reader.BasePath and the
			// service comes from the reader, because Write leaves the service empty for relative
			// paths. If MakeAbsolutePath returns null, Path keeps the relative text as read.
			reader.ReadBoolean(key + "Relative", ref isRelative);
			if (isRelative)
			{
				string absolutePath = Path;
				string modifiedAbsolutePath = StringConvert.MakeAbsolutePath(reader.BasePath, absolutePath);
				if (modifiedAbsolutePath != null)
				{
					Path = modifiedAbsolutePath;
					CloudStorageService = reader.CloudStorageService;
				}
			}
			// CategoryType, NotOutput
			CategoryType = ExternalPropertyCategoryType.Custom;
			reader.ReadEnum<ExternalPropertyCategoryType>(key + "CategoryType", ref CategoryType);
			NotOutput = false;
			reader.ReadBoolean(key + "NotOutput", ref NotOutput);

			items.Read(reader, key + "Items.");
			keys.Read(reader, key + "Keys.");

			// Entries are named "DisableEnts0", "DisableEnts1" and so on, with no dot before the
			// index, unlike the ".Count" entry.
			int count = 0;
			reader.ReadInt32(key + "DisableEnts.Count", ref count);
			for (int i = 0; i < count; i++)
			{
				value = "";
				reader.ReadString(key + "DisableEnts" + i, ref value);
				if (string.IsNullOrEmpty(value) == false
					&& disableEntities.Contains(value) == false)
				{
					disableEntities.Add(value);
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Path is written relative only when PathType is Relative and both services are empty or
		/// equal ignoring case. Then service and identifier are written empty and Relative true.
		/// Example: service "X" on both sides and a path under BasePath is stored relative; with
		/// differing services the absolute path and service are kept.
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			string path = Path;
			bool isRelative = false;
			if (PathType == PathTypes.Relative
				&& ((string.IsNullOrEmpty(CloudStorageService) == true && string.IsNullOrEmpty(writer.CloudStorageService) == true)
				|| string.Equals(CloudStorageService, writer.CloudStorageService, StringComparison.OrdinalIgnoreCase)))
			{
				string relativePath = StringConvert.MakeRelativePath(writer.BasePath, path);
				if (relativePath != null)
				{
					path = relativePath;
					isRelative = true;
				}
			}

			writer.WriteEnum<ReferenceStatus>(key + "Status", Status);
			writer.WriteString(key + "Name", Name);
			writer.WriteEnum<PathTypes>(key + "PathType", PathType);
			writer.WriteString(key + "Path", path);
			writer.WriteString(key + "CloudStorageService", isRelative == false ? CloudStorageService : "");
			writer.WriteString(key + "CloudStorageIdentifier", isRelative == false ? CloudStorageIdentifier : "");
			writer.WriteBoolean(key + "Relative", isRelative);

			// CategoryType, NotOutput
			writer.WriteEnum<ExternalPropertyCategoryType>(key + "CategoryType", CategoryType);
			writer.WriteBoolean(key + "NotOutput", NotOutput);

			items.Write(writer, key + "Items.");
			keys.Write(writer, key + "Keys.");

			// The count is written after the entries and equals the number written.
			int count = 0;
			foreach (string value in this.disableEntities)
			{
				writer.WriteString(key + "DisableEnts" + count, value);
				count++;
			}
			writer.WriteInt32(key + "DisableEnts.Count", count);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Mirrors Read over SettingsProvider with explicit defaults: Status None, PathType
		/// Absolute, CategoryType Custom. Base path and service come from the arguments instead of
		/// a reader.
		/// </summary>
		public void Load(string key, SettingsProvider settings, string basePath, string service)
		{
			string value = null;
			Status = settings.GetEnum<ReferenceStatus>(key + "Status", ReferenceStatus.None);
			value = "";
			settings.GetValue(key + "Name", ref value);
			Name = value;
			PathType = settings.GetEnum<PathTypes>(key + "PathType", PathTypes.Absolute);
			value = null;
			settings.GetValue(key + "Path", ref value);
			Path = value;
			value = null;
			settings.GetValue(key + "CloudStorageService", ref value);
			CloudStorageService = value;
			value = null;
			settings.GetValue(key + "CloudStorageIdentifier", ref value);
			CloudStorageIdentifier = value;

			bool isRelative = false;
			settings.GetValue(key + "Relative", ref isRelative);
			if (isRelative)
			{
                string absolutePath = StringConvert.MakeAbsolutePath(basePath, Path);
                if (absolutePath != null)
				{
					Path = absolutePath;
					CloudStorageService = service;
				}
			}

			// CategoryType, NotOutput
			CategoryType = settings.GetEnum<ExternalPropertyCategoryType>(key + "CategoryType", ExternalPropertyCategoryType.Custom);
			NotOutput = false;
			settings.GetValue(key + "NotOutput", ref NotOutput);

			items.Load(key + "Items.", settings);
			keys.Load(key + "Keys.", settings);

			int count = 0;
			settings.GetValue(key + "DisableEnts.Count", ref count);
			for (int i = 0; i < count; i++)
			{
				value = "";
				settings.GetValue(key + "DisableEnts" + i, ref value);

				if (string.IsNullOrEmpty(value) == false
					&& disableEntities.Contains(value) == false)
				{
					disableEntities.Add(value);
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Mirrors Write over SettingsProvider, using the same rule for deciding when the path is
		/// stored relative.
		/// </summary>
		public void Save(string key, SettingsProvider settings, string basePath, string service)
		{
			string path = Path;
			bool isRelative = false;
			if (PathType == PathTypes.Relative
				&& ((string.IsNullOrEmpty(CloudStorageService) == true && string.IsNullOrEmpty(service) == true)
				|| string.Equals(CloudStorageService, service, StringComparison.OrdinalIgnoreCase)))
			{
				string relativePath = StringConvert.MakeRelativePath(basePath, path);
				if (relativePath != null)
				{
					path = relativePath;
					isRelative = true;
				}
			}

			settings.SetValue(key + "Status", Status);
			settings.SetValue(key + "Name", Name);
			settings.SetValue(key + "PathType", PathType);
			settings.SetValue(key + "Path", path);
			settings.SetValue(key + "CloudStorageService", isRelative == false ? CloudStorageService : "");
			settings.SetValue(key + "CloudStorageIdentifier", isRelative == false ? CloudStorageIdentifier : "");
			settings.SetValue(key + "Relative", isRelative);

			// CategoryType, NotOutput
			settings.SetValue(key + "CategoryType", CategoryType);
			settings.SetValue(key + "NotOutput", NotOutput);

			items.Save(key + "Items.", settings);
			keys.Save(key + "Keys.", settings);

			int count = 0;
			foreach (string value in this.disableEntities)
			{
				settings.SetValue(key + "DisableEnts" + count, value);
				count++;
			}
			settings.SetValue(key + "DisableEnts.Count", count);
			GC.KeepAlive(this);
		}



        /// <summary>
        /// Changes Status in place and leaves other categories and all other fields untouched.
        /// </summary>
        public void DownConvert_UnReferencePartsInfoSetting()
        {
            // 2023.3以前では、CategoryType="Parts"のものはStatusがDiabledという仕様
            // DownConvertの場合は、CategoryType="Parts"をStatus="Disabled"にする

            if (CategoryType == ExternalPropertyCategoryType.Parts)
			{
				Status = ExternalPropertySetting.ReferenceStatus.Disabled;
			}
		}

        /// <summary>
        /// Delegates entirely to keys; items, status and path are not changed.
        /// </summary>
        public void DownConvert_ConvertCustomPropertyID()
        {
            keys.DownConvertTo2025();

            GC.KeepAlive(this);
        }
    }



    /// <summary>
    /// A plain dictionary from a string to a StringCollection with no members of its own; the
    /// attribute names the indexer, "Item", as the default member.
    /// </summary>
    [global::System.Reflection.DefaultMember("Item")]
    public class LoadedExternalPropertyNames : Dictionary<string, StringCollection>
    {
    }
}
