/*
 * Holds one batch entry's settings and the file path it refers to, and moves both to and from a
 * SettingsProvider under a key prefix the caller supplies. DataLinkBatchItem owns an optional
 * DataLinkBatchFilePath and hands it equality, copying and persistence. The path's keys are nested
 * under the item prefix plus "FilePath.". A path flagged Relative is stored through
 * StringConvert.MakeRelativePath against documentPath and converted back with MakeAbsolutePath on
 * load, so Load and Save must get the same documentPath for a round trip to restore the value.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Tools
{
    [Serializable]
    public class DataLinkBatchFilePath
    {
        public bool Relative;
        public string Path;

        public bool IsEquals(DataLinkBatchFilePath other)
        {
            return DataLinkBatchFilePath.IsEquals(this, other);
        }

        /// <summary>
        /// Two nulls count as equal, and a null against a value counts as unequal; otherwise both
        /// the Relative flag and the path text must match, the text through
        /// StringConvert.IsEqualString.
        /// </summary>
        public static bool IsEquals(DataLinkBatchFilePath itemA, DataLinkBatchFilePath itemB)
        {
            if (itemA == null || itemB == null)
                return itemA == null && itemB == null;
            return itemA.Relative == itemB.Relative && StringConvert.IsEqualString(itemA.Path, itemB.Path);
        }

        /// <summary>
        /// source must be non-null; both fields are plain assignments, so the copy shares the path
        /// string, which is immutable.
        /// </summary>
        public void Copy(DataLinkBatchFilePath source)
        {
            this.Relative = source.Relative;
            this.Path = source.Path;
        }

        public DataLinkBatchFilePath Clone()
        {
            DataLinkBatchFilePath linkBatchFilePath = new DataLinkBatchFilePath();
            linkBatchFilePath.Copy(this);
            return linkBatchFilePath;
        }

        /// <summary>
        /// Reads key + "Relative" and key + "Path"; a missing key leaves the default false or empty
        /// string. Example: key "P." reads "P.Relative" and "P.Path".
        /// </summary>
        public void Load(SettingsProvider settingsProvider, string documentPath, string key)
        {
            bool relative = false;
            settingsProvider.GetValue(key + "Relative", ref relative);
            this.Relative = relative;
            string s = "";
            settingsProvider.GetValue(key + "Path", ref s);
            string str = s;
            if (this.Relative)
            {
                // When the conversion yields null or empty, the stored text is kept as it is
                // instead of clearing the path.
                string absolutePath = StringConvert.MakeAbsolutePath(documentPath, str);
                this.Path = string.IsNullOrEmpty(absolutePath) ? str : absolutePath;
            }
            else
                this.Path = s;
        }

        public void Save(SettingsProvider settingsProvider, string documentPath, string key)
        {
            settingsProvider.SetValue<bool>(key + "Relative", this.Relative);
            if (this.Relative)
            {
                // Falls back to writing Path unchanged when MakeRelativePath returns null or
                // empty, which mirrors the fallback in Load.
                string relativePath = StringConvert.MakeRelativePath(documentPath, this.Path);
                if (!string.IsNullOrEmpty(relativePath))
                    settingsProvider.SetValue(key + "Path", relativePath);
                else
                    settingsProvider.SetValue(key + "Path", this.Path);
            }
            else
                settingsProvider.SetValue(key + "Path", this.Path);
        }
    }

    [Serializable]
    public class DataLinkBatchItem
    {
        public bool Enable;
        public string TypeName;
        public bool LoadExcel;
        public DataLinkBatchFilePath FilePath;
        public bool UpdateElBoardCircuitEntities;

        /// <summary>
        /// FilePath starts non-null, but Load and Copy can set it to null, so callers must check it
        /// before use.
        /// </summary>
        public DataLinkBatchItem()
        {
            this.FilePath = new DataLinkBatchFilePath();
        }

        public bool IsEquals(DataLinkBatchItem other)
        {
            return DataLinkBatchItem.IsEquals(this, other);
        }

        /// <summary>
        /// FilePath goes through the static DataLinkBatchFilePath.IsEquals, so two items that both
        /// lack a path are equal on that field.
        /// </summary>
        public static bool IsEquals(DataLinkBatchItem itemA, DataLinkBatchItem itemB)
        {
            if (itemA == null || itemB == null)
                return itemA == null && itemB == null;
            return itemA.Enable == itemB.Enable
                && StringConvert.IsEqualString(itemA.TypeName, itemB.TypeName)
                && itemA.LoadExcel == itemB.LoadExcel
                && DataLinkBatchFilePath.IsEquals(itemA.FilePath, itemB.FilePath)
                && itemA.UpdateElBoardCircuitEntities == itemB.UpdateElBoardCircuitEntities;
        }

        /// <summary>
        /// Builds a separate DataLinkBatchFilePath instead of sharing the one in source, so later
        /// edits to one item's path do not show in the other; a null path stays null.
        /// </summary>
        public void Copy(DataLinkBatchItem source)
        {
            this.Enable = source.Enable;
            this.TypeName = source.TypeName;
            this.LoadExcel = source.LoadExcel;
            if (source.FilePath != null)
            {
                DataLinkBatchFilePath filePath = source.FilePath;
                DataLinkBatchFilePath linkBatchFilePath = new DataLinkBatchFilePath();
                linkBatchFilePath.Copy(filePath);
                this.FilePath = linkBatchFilePath;
            }
            else
                this.FilePath = null;
            this.UpdateElBoardCircuitEntities = source.UpdateElBoardCircuitEntities;
        }

        public DataLinkBatchItem Clone()
        {
            DataLinkBatchItem dataLinkBatchItem = new DataLinkBatchItem();
            dataLinkBatchItem.Copy(this);
            return dataLinkBatchItem;
        }

        /// <summary>
        /// The "IsFile" flag, not whether path keys exist, decides if FilePath is rebuilt; false
        /// leaves it null. Example: key "DataLinkBatchSetting.Item0." reads the path from
        /// "DataLinkBatchSetting.Item0.FilePath.Relative" and
        /// "DataLinkBatchSetting.Item0.FilePath.Path".
        /// </summary>
        public void Load(SettingsProvider settingsProvider, string documentPath, string key)
        {
            bool enable = false;
            settingsProvider.GetValue(key + "Enable", ref enable);
            this.Enable = enable;
            string s1 = "";
            settingsProvider.GetValue(key + "TypeName", ref s1);
            this.TypeName = s1;
            bool loadExcel = false;
            settingsProvider.GetValue(key + "LoadExcel", ref loadExcel);
            this.LoadExcel = loadExcel;
            bool isFile = false;
            settingsProvider.GetValue(key + "IsFile", ref isFile);
            if (isFile)
            {
                this.FilePath = new DataLinkBatchFilePath();
                this.FilePath.Load(settingsProvider, documentPath, key + "FilePath.");
            }
            else
                this.FilePath = null;
            bool updateEntities = false;
            // The stored key name is the short form "UpdateElCirEnts", and Save must use the
            // identical name for the value to load back.
            string s2 = key + "UpdateElCirEnts";
            settingsProvider.GetValue(s2, ref updateEntities);
            this.UpdateElBoardCircuitEntities = updateEntities;
        }

        public void Save(SettingsProvider settingsProvider, string documentPath, string key)
        {
            bool enable = this.Enable;
            settingsProvider.SetValue<bool>(key + "Enable", enable);
            string typeName = this.TypeName;
            settingsProvider.SetValue(key + "TypeName", typeName);
            bool loadExcel = this.LoadExcel;
            settingsProvider.SetValue<bool>(key + "LoadExcel", loadExcel);
            // IsFile records whether FilePath was null, so Load can restore null instead of
            // creating an empty path.
            if (this.FilePath != null)
            {
                settingsProvider.SetValue<bool>(key + "IsFile", true);
                this.FilePath.Save(settingsProvider, documentPath, key + "FilePath.");
            }
            else
                settingsProvider.SetValue<bool>(key + "IsFile", false);
            bool boardCircuitEntities = this.UpdateElBoardCircuitEntities;
            settingsProvider.SetValue<bool>(key + "UpdateElCirEnts", boardCircuitEntities);
        }
    }
}
