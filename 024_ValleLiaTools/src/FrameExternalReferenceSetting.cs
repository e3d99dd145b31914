/*
 * Keeps the settings of one external reference file: its name, cloud storage service and
 * identifier, three flags, and a map from a layout ID to a ReferenceLayout holding another ID and
 * a full name. Load reads fixed "FrameExternalReferenceSetting." keys. When the current or legacy
 * relative flag is set, Load then resolves the file name against a base folder and replaces the
 * service with the caller's, and finally rebuilds the map from an indexed list. Save writes the
 * same keys, turning the file name back into a relative path under the relative flag.
 * SetReferenceLayout, GetReferenceLayout and IsReference manage the map.
 */
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public partial class FrameExternalReferenceSetting
    {
        /// <summary>
        /// A map value: the ID and full name that a layout is linked to.
        /// </summary>
        public class ReferenceLayout
        {
            public uint ID;
            public string FullName;
        }

        /// <summary>
        /// Keyed by layout ID. The map is created once in the constructor and is only cleared
        /// afterwards, by Load and Initialize.
        /// </summary>
        private Dictionary<uint, ReferenceLayout> referenceLayouts;

        public string FileName;             // ファイル名
        public string CloudStorageService;  // クラウドストレージのサービス名
        public string CloudStorageIdentifier;// クラウドストレージのファイル識別子
        /// <summary>
        /// Drives Save's relative file name. Load also accepts the legacy "Relative" key for the
        /// same flag.
        /// </summary>
        public bool RelativePath;           // 相対パス存在フラグ
        public bool Embed;                  // 埋め込みフラグ
        /// <summary>
        /// Load falls back to true for this flag when its key is missing, while a new instance
        /// starts with false.
        /// </summary>
        public bool DeleteLayerEntity;      // 参照先の図形削除フラグ

        public FrameExternalReferenceSetting()
        {
            referenceLayouts = new Dictionary<uint, ReferenceLayout>();
        }

        public Dictionary<uint, ReferenceLayout> ReferenceLayouts
        {
            get
            {
                return referenceLayouts;
            }
        }

        /// <summary>
        /// True for any non-empty service name, whatever the name is.
        /// </summary>
        public bool IsCloudStorageFile
        {
            get
            {
                return (!string.IsNullOrEmpty(CloudStorageService));
            }
        }
        
        /// <summary>
        /// False for a null or empty service. Otherwise it is an exact, case-sensitive comparison
        /// with a single literal name.
        /// </summary>
        public bool IsDropboxFile
        {
            get
            {
                if (string.IsNullOrEmpty(CloudStorageService))
                {
                    return false;
                }
                return (CloudStorageService == "Dropbox");
            }
        }
        /// <summary>
        /// A fresh instance with its own empty map is created, and Copy is then run on it.
        /// </summary>
        public FrameExternalReferenceSetting Clone()
        {
            FrameExternalReferenceSetting retValue = new FrameExternalReferenceSetting();
            // 複製されたクラスを返す。
            retValue.Copy(this);
            return retValue;
        }

        /// <summary>
        /// The indexer adds a new entry or replaces an existing one for layoutID. A new
        /// ReferenceLayout is built each time, so the caller's values are stored rather than any
        /// object of theirs.
        /// </summary>
        public void SetReferenceLayout(uint layoutID, uint referenceLayoutID, string referenceLayoutFullName)
        {
            // referenceLayoutFullName[IN] レイアウト完全名
            ReferenceLayout item = new ReferenceLayout();
            item.ID = referenceLayoutID;
            item.FullName = referenceLayoutFullName;
            referenceLayouts[layoutID] = item;
            return;
        }

        /// <summary>
        /// A null layout removes the mapping, and removing a missing key is harmless. A non-null
        /// layout is copied through the overload above.
        /// </summary>
        public void SetReferenceLayout(uint layoutID, ReferenceLayout referenceLayout)
        {
            if (referenceLayout != null)
            {
                SetReferenceLayout(layoutID, referenceLayout.ID, referenceLayout.FullName);
            }
            else
            {
                // キーに対する値が存在する場合、削除する。
                referenceLayouts.Remove(layoutID);
            }
            return;
        }

        /// <summary>
        /// Returns the stored instance, so changing its fields changes the map. Returns null when
        /// the ID is absent.
        /// </summary>
        public ReferenceLayout GetReferenceLayout( uint layoutID)
        {
            if (referenceLayouts.ContainsKey(layoutID))
            {
                return referenceLayouts[layoutID];
            }
             return null;
        }

        public bool IsReference(uint layoutID)
        {
            return (referenceLayouts.ContainsKey(layoutID));
        }


        public void Load(SettingsProvider setting, string baseFolder, string service)
        {
            // 読み込み
            string key;
            string item;
            string ret = null;
            
            string referenceLayoutFullName = null;
            ReferenceLayout info;
            string referenceLayoutFullNameKey;
            uint referenceLayoutID = 0;
            string referenceLayoutIDKey;

            uint referenceLayoutKeyValue;
            int count;
            bool isRelativePath;
            string absolutePath;
            int i;

            string fileName = "";
            // Each value is seeded with its fallback and passed by ref: empty strings for the file
            // name and cloud fields, false for the first two flags.
            setting.GetValue("FrameExternalReferenceSetting.FileName", ref fileName);	// ファイル名
            FileName = fileName;
            
            ret = "";
            setting.GetValue("FrameExternalReferenceSetting.CloudStorageService", ref ret);// クラウドストレージのサービス名
            CloudStorageService = ret;
            
            referenceLayoutFullName = "";
            setting.GetValue("FrameExternalReferenceSetting.CloudStorageIdentifier", ref referenceLayoutFullName);// クラウドストレージのファイル識別子
            CloudStorageIdentifier = referenceLayoutFullName;
            
            bool f = false;
            setting.GetValue("FrameExternalReferenceSetting.RelativePath", ref f);		// 相対パス存在フラグ
            RelativePath = f;
            
            f = false;
            setting.GetValue("FrameExternalReferenceSetting.Embed", ref f);			// 埋め込みフラグ
            Embed = f;
            
            // Seeded with true, unlike the other flags.
            f = true;
            setting.GetValue("FrameExternalReferenceSetting.DeleteLayerEntity", ref f);// 参照先の図形削除フラグ
            DeleteLayerEntity = f;

            // 下位互換性維持のため
            isRelativePath = RelativePath;
            // The legacy key is seeded with the value just read, so when "Relative" is absent the
            // newer "RelativePath" flag decides. For example, RelativePath true with no "Relative"
            // key still resolves the path.
            setting.GetValue("FrameExternalReferenceSetting.Relative", ref isRelativePath);		// 相対パス存在フラグ
            if (isRelativePath)
            {
                // When the path resolves, FileName becomes absolute and the stored service is
                // replaced by the caller's service. When MakeAbsolutePath returns null, both stay
                // as read.
                absolutePath = StringConvert.MakeAbsolutePath(baseFolder, FileName);
                if (absolutePath != null)
                {
                    FileName = absolutePath;
                    CloudStorageService = service;
                }
            }
            
            // Earlier entries are cleared before the indexed list is read.
            referenceLayouts.Clear();

            count = 0;
            setting.GetValue("FrameExternalReferenceSetting.ReferenceLayout.Count", ref count);
            if (0 < count)
            {
                // Entry i lives under "FrameExternalReferenceSetting.ReferenceLayout." plus i. Its
                // ".LayoutID" value becomes the map key, ".ID" the stored ID, and ".FullName" the
                // full name.
                for (i = 0; i < count; i = i + 1)
                {
                    info = new ReferenceLayout();
                    key = i.ToString();
                    item = "FrameExternalReferenceSetting.ReferenceLayout." + key;

                    referenceLayoutKeyValue = 0;
                    referenceLayoutIDKey = item + ".LayoutID";
                    setting.GetValue(referenceLayoutIDKey, ref referenceLayoutKeyValue);

                    referenceLayoutID = 0;
                    referenceLayoutFullNameKey = item + ".ID";
                    setting.GetValue(referenceLayoutFullNameKey, ref referenceLayoutID);
                    info.ID = referenceLayoutID;

                    referenceLayoutFullName = "";
                    // The prefix variable is reused here for the FullName key, after the ID key
                    // was built from it.
                    item = item + ".FullName";
                    setting.GetValue(item, ref referenceLayoutFullName);
                    info.FullName = referenceLayoutFullName;

                    // The key is seeded with 0, so an entry without a LayoutID key lands under 0.
                    // When two entries share a LayoutID, the later index wins.
                    referenceLayouts[referenceLayoutKeyValue] = info;
                }
            }
            return;
        }

        /// <summary>
        /// Writes what Load reads. Under the relative flag the file name is kept relative to
        /// baseFolder, as Load resolves it against the folder it is given.
        /// </summary>
        public void Save(SettingsProvider setting, string baseFolder, string service)
        {
            // Both "RelativePath" and the legacy "Relative" key receive the same flag, so Load's
            // two checks agree. The service is written as held, but under the relative flag Load
            // replaces it with its own service argument.
            string fileName = RelativePath ? StringConvert.MakeRelativePath(baseFolder, FileName) : FileName;
            setting.SetValue("FrameExternalReferenceSetting.FileName", fileName);
            setting.SetValue("FrameExternalReferenceSetting.CloudStorageService", CloudStorageService);
            setting.SetValue("FrameExternalReferenceSetting.CloudStorageIdentifier", CloudStorageIdentifier);
            setting.SetValue("FrameExternalReferenceSetting.RelativePath", RelativePath);
            setting.SetValue("FrameExternalReferenceSetting.Relative", RelativePath);
            setting.SetValue("FrameExternalReferenceSetting.Embed", Embed);
            setting.SetValue("FrameExternalReferenceSetting.DeleteLayerEntity", DeleteLayerEntity);
            // Entries are numbered in dictionary enumeration order, not by layout ID. The count
            // written afterwards equals the number of entries written.
            int i = 0;
            foreach (KeyValuePair<uint, ReferenceLayout> pair in referenceLayouts)
            {
                string item = "FrameExternalReferenceSetting.ReferenceLayout." + i.ToString();
                setting.SetValue(item + ".LayoutID", pair.Key);
                setting.SetValue(item + ".ID", pair.Value.ID);
                setting.SetValue(item + ".FullName", pair.Value.FullName);
                i++;
            }
            setting.SetValue("FrameExternalReferenceSetting.ReferenceLayout.Count", i);
        }

        /// <summary>
        /// Empties the file name and cloud fields, clears RelativePath and Embed, and empties the
        /// map.
        /// </summary>
        public void Initialize()
        {
            FileName = "";
            CloudStorageService = "";
            CloudStorageIdentifier = "";
            RelativePath = false;
            Embed = false;
            referenceLayouts.Clear();

            return;
        }
    }
}
