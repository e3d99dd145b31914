/*
 * Holds helpers and the property-set export settings for an IFC exporter. Constant builds and
 * checks the setting-file extension, and academic mode accepts one extra extension.
 * ExportSettings_Pset keeps a set of on/off flags, a name prefix and a list of user property-set
 * items. Its Load and Save read and write these as flat keys under a caller-supplied prefix
 * through a settings provider, and Load then migrates old item categories when the stored version
 * is older than the current one. UserPsetItem and UserPsetItemList support copying and lookup by
 * property-set name and item name.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime;
using System.Linq;

namespace ValleLia.Tools.IFCdirect
{
    public static class Constant
    {
        public const string SettingExtName = ".RebroIfcExportSetting";
        public const string AcademicSettingExtName = ".ARebroIfcExportSetting";
        /// <summary>
        /// Returns the academic extension when isAcademic is true and the regular one otherwise.
        /// </summary>
        public static string GetSettingFileExt(bool isAcademic)
        {
            if (isAcademic)
                return AcademicSettingExtName;
            return SettingExtName;
        }
        /// <summary>
        /// Compares without regard to case and accepts the extension with or without its leading
        /// valvavan. extName must not be null.
        /// </summary>
        public static bool ValidateFileExt(bool isAcademic, string extName)
        {
            string checkExt;
            // A leading dot is kept and a missing one is added, so "X" and ".X" both reach the
            // comparison as the same lower-case string.
            if (extName.StartsWith(@"."))
                checkExt = extName.ToLowerInvariant();
            else
                checkExt = ".".ToLowerInvariant() + extName.ToLowerInvariant();
            // Academic mode accepts either extension. Regular mode accepts only SettingExtName, so
            // an academic setting file fails validation when isAcademic is false.
            if (isAcademic)
            {
                if (checkExt == SettingExtName.ToLowerInvariant() || checkExt == AcademicSettingExtName.ToLowerInvariant())
                    return true;
            }
            else
            {
                if (checkExt == SettingExtName.ToLowerInvariant())
                    return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Four name strings that describe one user property-set entry; PsetName and ItemName together
    /// identify it in UserPsetItemList lookups.
    /// </summary>
    public class UserPsetItem
    {
        string _psetName;
        string _itemName;
        string _categoryName;
        string _propertyName;
        public string PsetName
        {
            get { return _psetName; }
            set { _psetName = value; }
        }
        public string ItemName
        {
            get { return _itemName; }
            set { _itemName = value; }
        }
        public string CategoryName
        {
            get { return _categoryName; }
            set { _categoryName = value; }
        }



        public string PropertyName
        {
            get { return _propertyName; }
            set { _propertyName = value; }
        }
        /// <summary>
        /// Copies all four names field by field; a null source leaves this item unchanged.
        /// </summary>
        public void Copy(UserPsetItem source)
        {
            if (source != null)
            {
                _psetName = source._psetName;
                _itemName = source._itemName;
                _categoryName = source._categoryName;
                _propertyName = source._propertyName;
            }
        }
        /// <summary>
        /// Strings are immutable, so the clone shares no mutable state with the original.
        /// </summary>
        public UserPsetItem Clone()
        {
            UserPsetItem newItem = new UserPsetItem();
            newItem.Copy(this);
            return newItem;
        }
    }
    [System.Reflection.DefaultMember("Item")]
    public class UserPsetItemList : List<UserPsetItem>
    {
        /// <summary>
        /// Replaces the contents with the items of source. The same UserPsetItem objects are added,
        /// not clones, so an edit made to an item through one list shows through the other. Clone
        /// and ExportSettings_Pset.Clone inherit this sharing.
        /// </summary>
        public void Copy(UserPsetItemList source)
        {
            this.Clear();
            foreach (UserPsetItem item in source)
            {
                this.Add(item);
            }
        }
        public UserPsetItemList Clone()
        {
            UserPsetItemList newItemList = new UserPsetItemList();
            newItemList.Copy(this);
            return newItemList;
        }
        /// <summary>
        /// Removes every item whose PsetName and ItemName both match by case-sensitive string
        /// equality. The matches are gathered first because removing from a List inside its own
        /// foreach would throw InvalidOperationException.
        /// </summary>
        public void Remove(string psetName, string itemName)
        {
            List<UserPsetItem> removeTarget = new List<UserPsetItem>();
            foreach (UserPsetItem item in this)
            {
                if (item.PsetName == psetName && item.ItemName == itemName)
                    removeTarget.Add(item);
            }
            foreach (UserPsetItem item in removeTarget)
                this.Remove(item);
        }
        /// <summary>
        /// Returns true when any item matches on both names; it compares the name values, not
        /// object identity.
        /// </summary>
        public bool Contains(string psetName, string itemName)
        {
            foreach (UserPsetItem item in this)
            {
                if (item.PsetName == psetName && item.ItemName == itemName)
                    return true;
            }
            return false;
        }


    }


    /// <summary>
    /// Holds the export flags and user items. Version tags the layout that Save writes, so Load can
    /// tell when stored item categories need migrating.
    /// </summary>
    public class ExportSettings_Pset
    {
        public const int Version = 1;
        /// <summary>
        /// Load and SetDefaultForIFCExport both default this prefix to the same string.
        /// </summary>
        public string PrefixRebroPset;
        public bool SaveRebroPset_PartsData;


        public bool SaveRebroPset_CustomProperty;

        public bool SaveRebroPset_Zone;

        public bool SaveRebroPset_System;

        /// <summary>
        /// 配光情報
        /// </summary>
        public bool SaveRebroPset_LightDistribution;

        public bool SaveRebroPset_Fabrication;

        public bool SaveRebroPset_FireCompartmentPenetration;

        /// <summary>
        /// 3Dリプロのインポート機能でないと使用不可能な,
        /// インポート時に取得した情報、もしくはリプロインポート時にバインドされた情報
        /// </summary>
        public bool SaveImportPset;

        /// <summary>
        /// リプロ概略照明設計における情報
        /// </summary>
        public bool SaveLuminousPlannerPset;
        /// <summary>
        /// This flag is paired with UserPsetList. Load defaults it to false but reads the list
        /// whatever the flag's value.
        /// </summary>
        public bool SaveUserPset;

        /// <summary>
        /// The constructor and Load each assign a new list here. Save and Clone dereference it, so
        /// it must not be null.
        /// </summary>
        public UserPsetItemList UserPsetList;

        public ExportSettings_Pset()
        {
            UserPsetList = new UserPsetItemList();
        }

        /// <summary>
        /// Renames one old category name to its current name during Load. Any other name, including
        /// the empty default, passes through unchanged.
        /// </summary>
        private string ConvertCategoryName(string categoryName)
        {
            if (categoryName == @"盤の情報")
                return @"親の盤情報 (2次側)";
            return categoryName;
        }
        /// <summary>
        /// Each field gets its default before it is passed by ref, so the default stays unless
        /// GetValue writes a value. Most flags default to true, while the luminous-planner and user
        /// flags default to false. Keys are customKey plus a dot and the field name: for customKey
        /// "Ifc", SaveUserPset is read from "Ifc.SaveUserPset".
        /// </summary>
        public void Load(SettingsProvider settingsProvider, string customKey)
        {
            PrefixRebroPset = "Rebro_";
            settingsProvider.GetValue(customKey + ".PrefixRebroPset", ref PrefixRebroPset);

            SaveRebroPset_PartsData = true;
            settingsProvider.GetValue(customKey + ".SaveRebroPset_PartsData", ref SaveRebroPset_PartsData);


            SaveRebroPset_CustomProperty = true;
            settingsProvider.GetValue(customKey + ".SaveRebroPset_CustomProperty", ref SaveRebroPset_CustomProperty);

            SaveRebroPset_Zone = true;
            settingsProvider.GetValue(customKey + ".SaveRebroPset_Zone", ref SaveRebroPset_Zone);

            SaveRebroPset_System = true;
            settingsProvider.GetValue(customKey + ".SaveRebroPset_System", ref SaveRebroPset_System);

            SaveRebroPset_LightDistribution = true;
            settingsProvider.GetValue(customKey + ".SaveRebroPset_LightDistribution", ref SaveRebroPset_LightDistribution);

            SaveRebroPset_Fabrication = true;
            settingsProvider.GetValue(customKey + ".SaveRebroPset_Fabrication", ref SaveRebroPset_Fabrication);

            SaveRebroPset_FireCompartmentPenetration = true;
            settingsProvider.GetValue(customKey + ".SaveRebroPset_FireCompartmentPenetration", ref SaveRebroPset_FireCompartmentPenetration);



            SaveImportPset = true;
            settingsProvider.GetValue(customKey + ".SaveImportPset", ref SaveImportPset);


            SaveLuminousPlannerPset = false;
            settingsProvider.GetValue(customKey + ".SaveLuminousPlannerPset", ref SaveLuminousPlannerPset);

            SaveUserPset = false;
            settingsProvider.GetValue(customKey + ".SaveUserPset", ref SaveUserPset);

            // The list is built separately and assigned only after the loop, so it replaces the
            // previous UserPsetList object instead of adding to it.
            UserPsetItemList userItemList = new UserPsetItemList();
            {
                // Items use indexed keys. With customKey "Ifc", the count is at
                // "Ifc.UserPsetList.Count" and the first item's names are at
                // "Ifc.UserPsetList.0.PsetName", "Ifc.UserPsetList.0.ItemName" and so on. A count
                // of 0 or less yields an empty list.
                string keyPrefix = customKey + @".UserPsetList.";
                int itemCount = 0;
                settingsProvider.GetValue(keyPrefix + @"Count", ref itemCount);

                for (int loop = 0; loop < itemCount; loop++)
                {
                    UserPsetItem item = new UserPsetItem();
                    string psetName = "";
                    settingsProvider.GetValue(keyPrefix + loop + ".PsetName", ref psetName);
                    item.PsetName = psetName;
                    string itemName = "";
                    settingsProvider.GetValue(keyPrefix + loop + ".ItemName", ref itemName);
                    item.ItemName = itemName;
                    string categoryName = "";
                    settingsProvider.GetValue(keyPrefix + loop + ".CategoryName", ref categoryName);
                    // The stored category is passed through ConvertCategoryName, so an old name is
                    // replaced as it is loaded.
                    item.CategoryName = ConvertCategoryName(categoryName);
                    string propertyName = "";
                    settingsProvider.GetValue(keyPrefix + loop + ".PropertyName", ref propertyName);
                    item.PropertyName = propertyName;

                    userItemList.Add(item);
                }
            }
            UserPsetList = userItemList;
            // version starts at 0, so unless GetValue writes a stored value it stays below Version
            // and the migration runs.
            int version = 0;
            settingsProvider.GetValue(customKey + ".ExportSettings_Pset.Version", ref version);
            // This comes after UserPsetList is assigned because the migration walks that field;
            // run any earlier, it would edit the list being replaced.
            if (version < Version)
            {
                ConvertPrpertyCategory2024();
            }
        }
        /// <summary>
        /// Writes the same keys that Load reads, plus the current Version, so a later Load skips
        /// the category migration. Items are written as Count followed by one indexed group per
        /// item, in list order.
        /// </summary>
        public void Save(SettingsProvider settingsProvider, string customKey)
        {
            settingsProvider.SetValue(customKey + ".ExportSettings_Pset.Version", Version);
            settingsProvider.SetValue(customKey + ".PrefixRebroPset", PrefixRebroPset);
            settingsProvider.SetValue(customKey + ".SaveRebroPset_PartsData", SaveRebroPset_PartsData);


            settingsProvider.SetValue(customKey + ".SaveRebroPset_CustomProperty", SaveRebroPset_CustomProperty);
            settingsProvider.SetValue(customKey + ".SaveRebroPset_Zone", SaveRebroPset_Zone);
            settingsProvider.SetValue(customKey + ".SaveRebroPset_System", SaveRebroPset_System);

            settingsProvider.SetValue(customKey + ".SaveRebroPset_LightDistribution", SaveRebroPset_LightDistribution);

            settingsProvider.SetValue(customKey + ".SaveRebroPset_Fabrication", SaveRebroPset_Fabrication);
            settingsProvider.SetValue(customKey + ".SaveRebroPset_FireCompartmentPenetration", SaveRebroPset_FireCompartmentPenetration);


            settingsProvider.SetValue(customKey + ".SaveImportPset", SaveImportPset);


            settingsProvider.SetValue(customKey + ".SaveLuminousPlannerPset", SaveLuminousPlannerPset);
            settingsProvider.SetValue(customKey + ".SaveUserPset", SaveUserPset);
            {
                string keyPrefix = customKey + @".UserPsetList.";
                // Only indices 0 to Count-1 are written, and Load reads back only that many, so
                // keys left by a longer earlier list are not read.
                int itemCount = UserPsetList.Count;
                settingsProvider.SetValue(keyPrefix + @"Count", itemCount);
                for (int loop = 0; loop < itemCount; loop++)
                {
                    UserPsetItem item = UserPsetList[loop];
                    settingsProvider.SetValue(keyPrefix + loop + ".PsetName", item.PsetName);
                    settingsProvider.SetValue(keyPrefix + loop + ".ItemName", item.ItemName);
                    settingsProvider.SetValue(keyPrefix + loop + ".CategoryName", item.CategoryName);
                    settingsProvider.SetValue(keyPrefix + loop + ".PropertyName", item.PropertyName);
                }
            }

        }
        /// <summary>
        /// MemberwiseClone copies every flag and the prefix reference. The list is then replaced by
        /// a new list, so adding or removing items on the clone leaves the original alone, though
        /// the items themselves are still shared.
        /// </summary>
        public ExportSettings_Pset Clone()
        {
            ExportSettings_Pset newObject = (ExportSettings_Pset)this.MemberwiseClone();
            newObject.UserPsetList = UserPsetList.Clone();
            return newObject;
        }

        /// <summary>
        /// Restores the same defaults that Load assigns before reading; UserPsetList is left as it
        /// is.
        /// </summary>
        public void SetDefaultForIFCExport()
        {
            PrefixRebroPset = "Rebro_";

            SaveRebroPset_PartsData = true;

            SaveRebroPset_CustomProperty = true;
            SaveRebroPset_Zone = true;
            SaveRebroPset_System = true;
            SaveRebroPset_LightDistribution = true;
            SaveRebroPset_Fabrication = true;
            SaveRebroPset_FireCompartmentPenetration = true;

            SaveImportPset = true;

            SaveLuminousPlannerPset = false;
            SaveUserPset = false;
        }

        private void Convert(int version)
        {
            if (version < 1)
            {
                ConvertPrpertyCategory2024();
            }

        }
        // シャフトと高さの切り出しで、ItemCategoryをフロアと高さからサイズとルートに変更した
        private void ConvertPrpertyCategory2024()
        {
            // リプロ定義可能なパラメータに存在しているものには、カテゴリを戻す。
            var propertyList2024 = new StringCollection();
            // StringCollection.Contains compares case-sensitively, so every character, including
            // full-width ones and brackets, must match the stored property name exactly.
            propertyList2024.AddRange(new string[]{
            "基準フロア",
            "シャフト",
            "高さ",
            "天端高さ",
            "天端高さ(上側)",
            "天端高さ(下側)",
            "下端高さ",
            "天端高さ(保温含む)",
            "下端高さ(保温含む)",
            "下端高さ(耐火被覆含む)",
            "基準フロア(上流側)",
            "高さ(上流側)",
            "天端高さ(上流側)",
            "下端高さ(上流側)",
            "天端高さ(保温含む)(上流側)",
            "下端高さ(保温含む)(上流側)",
            "基準フロア(下流側)",
            "高さ(下流側)",
            "天端高さ(下流側)",
            "下端高さ(下流側)",
            "天端高さ(保温含む)(下流側)",
            "下端高さ(保温含む)(下流側)",
            "梁下の高さ",
            "梁下の高さ(上側)",
            "梁下の高さ(下側)",
            "梁下の最低高さ",
            "梁下の最低高さ(上側)",
            "梁下の最低高さ(下側)",
            "高さ[ｍ]",
            "天端高さ[ｍ]",
            "下端高さ[ｍ]",
            "天端高さ(保温含む)[ｍ]",
            "下端高さ(保温含む)[ｍ]",
            "下端高さ(耐火被覆含む)[ｍ]",
            "ボックス天端高さ",
            "ボックス下端高さ",
            "FL高さ",
            "FL天端高さ",
            "FL下端高さ",
            "FL天端高さ(保温含む)",
            "FL下端高さ(保温含む)",
            "基準フロア高さ",
            "基準フロア天端高さ",
            "基準フロア下端高さ",
            "基準フロア天端高さ(保温含む)",
            "基準フロア下端高さ(保温含む)"});
            // Only items in category "サイズとルート" whose property is in the list move to "フロアと高さ"; all
            // other items keep their category. Items are edited in place, so any list sharing
            // these objects sees the change.
            foreach (UserPsetItem item in UserPsetList)
            {
                if (item.CategoryName == @"サイズとルート")
                {
                    if (propertyList2024.Contains(item.PropertyName))
                        item.CategoryName = @"フロアと高さ";
                }
            }
        }


    }
}
