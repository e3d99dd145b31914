// DataLinkSetting.cs

using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using ValleLia.Math;
using SpreadsheetGear;

namespace ValleLia.Tools
{
    [Serializable]
    public partial class DataLinkSetting
    {
        /// <summary>
        /// The Type property of this class only ever returns Unknown, Standard or DrawingMarker;
        /// ElectronicChart, Marker and MultiRows are never produced by it and can only reach this
        /// code as values that callers pass in, for example to DataLinkSettings.Filter.
        /// </summary>
        public enum TypeFlag
        {
            Unknown,    // 不明
            Standard,   // 標準[パーツ]
            DrawingMarker,  // 部品表[ドキュメント]
            // 呼び出し側が使う項目
            ElectronicChart = 3,
            Marker = 4,
            MultiRows = 5,
        }
        /// <summary>
        /// Set to DataLinkSettings.VersionValue for a new setting and replaced by the stored value
        /// on Read. Convert uses it to decide which upgrades to apply. Write never saves this
        /// field; it always saves the current VersionValue.
        /// </summary>
        private float version;     // バージョン
        private string name;        // 名前

        /// <summary>
        /// Always created by the constructor. The Type getter walks its AttrItemList, and
        /// IsEqualSearch compares its ElBoardLink.
        /// </summary>
        private DataLinkExcelSetting dataLinkExcel;

        /// <summary>
        /// Holds either an absolute path or a path relative to the document, depending on
        /// isExcelRelativePath; use GetExcelFullPath to get a usable path.
        /// </summary>
        private string excelFilePath;      // 読込・エクスポートするアイテムのフルパス
        /// <summary>
        /// When true, excelFilePath is resolved against the document's path by GetExcelFullPath,
        /// and SetExcelPath stores new paths in relative form.
        /// </summary>
        private bool isExcelRelativePath;
        private int saveFilterIndex;        // エクセル保存フィルタの選択数

        /// <summary>
        /// Its KeyPropertyIDs decide the value of Type, and IsEqualSearch compares it with
        /// IsEquals.
        /// </summary>
        private DataLinkRebro rebroSearchSetting;

        private bool isUsedSameExcel;   // 同じエクセルを使用するか
        private bool isSaveAll;     // どのエクセルでも一括保存するか

        private DataLinkValueOrder valueOrder;
        /// <summary>
        /// Null means there is no drawing marker order, and both Write overloads save that state as
        /// IsValidDrawingMarkerOrder = false. Any read of the DrawingMarkerOrder property replaces
        /// null with a new instance, so the next Write saves the flag as true.
        /// </summary>
        private DataLinkDrawingMarkerOrder drawingMarkerOrder;//部品表も含め、順序に関する設定

        /// <summary>
        /// The defaults here are not identical to those used by Read(SettingsProvider):
        /// isUsedSameExcel starts false here but true there.
        /// </summary>
        public DataLinkSetting()
        {
            dataLinkExcel = new DataLinkExcelSetting();
            rebroSearchSetting = new DataLinkRebro();
            this.isUsedSameExcel = false;   // 同じエクセルを使用するか
            this.isSaveAll = true;  // どのエクセルでも一括保存するか
            this.valueOrder = new DataLinkValueOrder();
            this.version = DataLinkSettings.VersionValue;
            this.drawingMarkerOrder = null;
            isExcelRelativePath = false;
        }
        /// <summary>
        /// The type is derived on every call from the Rebro key property IDs and the Excel
        /// attribute items; nothing is cached. Example traces: keys ["Parts.Name"] gives Standard
        /// at once. Keys ["Parts.PartsCode"] with all attribute items valid gives DrawingMarker,
        /// but with one invalid item gives Standard. No keys and an empty item list gives Unknown.
        /// </summary>
        public TypeFlag Type
        {
            get
            {
                TypeFlag result;

                // Shortcut: one key that is neither a "Marker." ID nor "Parts.PartsCode" is
                // Standard no matter what the attribute items hold.
                if (rebroSearchSetting.KeyPropertyIDs.Count == 1)
                {
                    if (!rebroSearchSetting.KeyPropertyID.StartsWith("Marker.")
                    && rebroSearchSetting.KeyPropertyID != "Parts.PartsCode")
                    {
                        return TypeFlag.Standard;
                    }
                }
                // Counts the attribute items whose IsValidStaticText is false. An empty list
                // counts as zero.
                int errCnt = 0;

                int lastIndex = dataLinkExcel.AttrItemList.Count;
                for (int n = 0; n < lastIndex; ++n)
                {
                    if (!(dataLinkExcel.AttrItemList[n].IsValidStaticText)) ++(errCnt);
                }
                // With at least one invalid item, the result is always DrawingMarker or Standard,
                // never Unknown. A "Marker." key wins; otherwise, including when there are no keys
                // at all, the result is Standard.
                if (0 < (errCnt))
                {
                    if (rebroSearchSetting.KeyPropertyIDs.Count > 0)
                    {
                        foreach (string s in rebroSearchSetting.KeyPropertyIDs)
                        {
                            if (s.StartsWith("Marker."))
                            {
                                return TypeFlag.DrawingMarker;
                            }
                        }
                        result = TypeFlag.Standard;
                        return result;
                    }
                    result = TypeFlag.Standard;
                    return result;
                }

                // All items are valid from here on. Any "Marker." key gives DrawingMarker.
                if (rebroSearchSetting.KeyPropertyIDs.Count > 0)
                {
                    foreach (string s in rebroSearchSetting.KeyPropertyIDs)
                    {
                        if (s.StartsWith("Marker."))
                        {
                            result = TypeFlag.DrawingMarker;
                            return result;
                        }
                    }
                    // Two or more keys, or a single key other than "Parts.PartsCode", gives
                    // Standard. Only a single "Parts.PartsCode" key falls through to
                    // DrawingMarker.
                    if (rebroSearchSetting.KeyPropertyIDs.Count >= 2
                    || rebroSearchSetting.KeyPropertyID != "Parts.PartsCode")
                    {
                        return TypeFlag.Standard;
                    }
                    result = TypeFlag.DrawingMarker;
                    return result;
                }
                // Reached only when there are no keys and no invalid attribute items.
                return TypeFlag.Unknown;
            }
        }
        public DataLinkExcelSetting ExcelSetting
        {
            get { return this.dataLinkExcel; }
            set { this.dataLinkExcel = value; }
        }
        public string ExcelFilePath
        {
            get { return this.excelFilePath; }
            set { this.excelFilePath = value; }
        }
        public bool IsExcelRelativePath
        {
            get { return isExcelRelativePath; }
            set { isExcelRelativePath = value; }
        }
        public int SaveFilterIndex
        {
            get { return this.saveFilterIndex; }
            set { this.saveFilterIndex = value; }
        }
        public DataLinkRebro RebroSearch
        {
            get { return this.rebroSearchSetting; }
            set { this.rebroSearchSetting = value; }
        }
        public DataLinkValueOrder ValueOrder
        {
            get { return this.valueOrder; }
            set { this.valueOrder = value; }
        }
        public bool IsUsedSameExcel
        {
            get { return this.isUsedSameExcel; }
            set { this.isUsedSameExcel = value; }
        }
        public bool IsSaveAll
        {
            get { return this.isSaveAll; }
            set { this.isSaveAll = value; }
        }
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        /// <summary>
        /// The getter creates a default instance when the field is null, so reading it changes what
        /// Write will save. Code that only needs to know whether an order exists should not use
        /// this property.
        /// </summary>
        public DataLinkDrawingMarkerOrder DrawingMarkerOrder
        {
            get { 
                if (drawingMarkerOrder == null)
                {
                    drawingMarkerOrder = new DataLinkDrawingMarkerOrder();
                }
                return drawingMarkerOrder;  }
            set { this.drawingMarkerOrder = value; }
        }
        /// <summary>
        /// This is the version the setting was loaded with, and it can be lower than
        /// DataLinkSettings.VersionValue. It is read-only; only the constructor, Copy and Read set
        /// it.
        /// </summary>
        public float Version
        {
            get { return this.version; }
        }

        /// <summary>
        /// Copies every field from source. The Excel and Rebro settings are taken from their Clone
        /// methods. The value order and the drawing marker order go into newly constructed objects
        /// filled by Copy, so this setting never holds the same instances as source.
        /// source.drawingMarkerOrder is read as a field, not through the property, so a null there
        /// stays null here and the source is not changed.
        /// </summary>
        public void Copy(DataLinkSetting source)
        {
            version = source.version;
            name = source.name;
            DataLinkExcelSetting dataLinkExcel = source.dataLinkExcel;
            this.dataLinkExcel = dataLinkExcel.Clone();
            this.excelFilePath = source.excelFilePath;
            this.isExcelRelativePath = source.isExcelRelativePath;
            this.saveFilterIndex = source.saveFilterIndex;
            DataLinkRebro rebroSearchSetting = source.rebroSearchSetting;
            this.rebroSearchSetting = rebroSearchSetting.Clone();
            this.isUsedSameExcel = source.isUsedSameExcel;   // 同じエクセルを使用するか
            this.isSaveAll = source.isSaveAll;  // どのエクセルでも一括保存するか
            DataLinkValueOrder valueOrder = source.valueOrder;
            DataLinkValueOrder dataLinkValueOrder = new DataLinkValueOrder();
            dataLinkValueOrder.Copy(valueOrder);
            this.valueOrder = dataLinkValueOrder;
            DataLinkDrawingMarkerOrder drawingMarkerOrder = source.drawingMarkerOrder;
            if (drawingMarkerOrder != null)
            {
                DataLinkDrawingMarkerOrder drawingMarkerOrder_s = drawingMarkerOrder;
                DataLinkDrawingMarkerOrder paramDrawingMarkerOrder = new DataLinkDrawingMarkerOrder();
                paramDrawingMarkerOrder.Copy(drawingMarkerOrder_s);
                this.drawingMarkerOrder = paramDrawingMarkerOrder;
            }
            else
            {
                this.drawingMarkerOrder = null;
            }
        }
        /// <summary>
        /// Starts from a fresh default instance, so every field comes from this object through
        /// Copy.
        /// </summary>
        public DataLinkSetting Clone()
        {
            DataLinkSetting setting = new DataLinkSetting();

            setting.Copy(this);
            return setting;
        }
        /// <summary>
        /// Loads one setting stored under the prefix key, for example key + "Name" and key +
        /// "Excel.". Each scalar is given a default right before the GetValue call that may
        /// overwrite it. Nested objects read their own sub-prefixes, and Convert then upgrades the
        /// data according to the loaded version.
        /// </summary>
        public void Read(SettingsProvider settingsProvider, string key)
        {
            string path = null;
            float version;

            version = 0F;
            // The stored version is needed before dataLinkExcel.Read, which receives it as an
            // argument, and before Convert.
            settingsProvider.GetValue(key + "Version", ref version);
            this.version = version;

            path = "";
            settingsProvider.GetValue(key + "Name", ref path);
            this.name = path;

            dataLinkExcel.Read(settingsProvider, key + "Excel.", version);

            path = "";
            settingsProvider.GetValue(key + "ExcelFileName", ref path);
            this.excelFilePath = path;

            this.isExcelRelativePath = false;
            settingsProvider.GetValue(key + "IsExcelRelativePath", ref isExcelRelativePath);

            this.saveFilterIndex = 0;

            settingsProvider.GetValue(key + "SaveFilterIndex", ref this.saveFilterIndex);

            rebroSearchSetting.Read(settingsProvider, key + "Rebro.");
            // The default here is true, unlike the constructor's false.
            this.isUsedSameExcel = true;

            settingsProvider.GetValue(key + "IsUsedSameExcel", ref this.isUsedSameExcel);
            this.isSaveAll = true;

            settingsProvider.GetValue(key + "IsSaveAll", ref this.isSaveAll);

            valueOrder.Read(settingsProvider, key + "ValueOrder.");

            // The flag written by Write tells whether a drawing marker order was saved. When it is
            // true, going through the property creates the instance if needed before reading into
            // it.
            bool isValid = false;
            settingsProvider.GetValue(key + "IsValidDrawingMarkerOrder", ref isValid);
            if (isValid)
            {
                string s = "DrawingMarkerOrder.";
                DrawingMarkerOrder.Read(settingsProvider, key + s);
            }
            else
            {
                this.drawingMarkerOrder = null;
            }
            // Convert has to run after every part has been read, because it upgrades the nested
            // settings using this.version.
            Convert();
        }
        /// <summary>
        /// Same key layout as the SettingsProvider overload, but the key comes first in the
        /// argument list. dataLinkExcel.Read gets no version here. name, excelFilePath,
        /// isUsedSameExcel and isSaveAll are not reset before reading, unlike in the other
        /// overload.
        /// </summary>
        public void Read(string key, DictionaryReader reader)
        {
            this.version = 0F;

            reader.ReadSingle(key + "Version", ref this.version);
            reader.ReadString(key + "Name", ref this.name);

            dataLinkExcel.Read(key + "Excel.", reader);
            reader.ReadString(key + "ExcelFileName", ref this.excelFilePath);

            this.isExcelRelativePath = false;
            reader.ReadBoolean(key + "IsExcelRelativePath", ref this.isExcelRelativePath);

            this.saveFilterIndex = 0;

            reader.ReadInt32(key + "SaveFilterIndex", ref this.saveFilterIndex);

            rebroSearchSetting.Read(key + "Rebro.", reader);

            reader.ReadBoolean(key + "IsUsedSameExcel", ref this.isUsedSameExcel);

            reader.ReadBoolean(key + "IsSaveAll", ref this.isSaveAll);

            valueOrder.Read(key + "ValueOrder.", reader);

            bool isValid = false;
            reader.ReadBoolean(key + "IsValidDrawingMarkerOrder", ref isValid);
            if (isValid)
            {
                string s = "DrawingMarkerOrder.";
                DrawingMarkerOrder.Read(key + s, reader);
            }
            else
            {
                this.drawingMarkerOrder = null;
            }
            Convert();
        }
        /// <summary>
        /// Writes the same keys that Read(SettingsProvider, key) expects. The version saved is the
        /// current VersionValue, not this.version, which matches data that Convert has already
        /// brought to the current format when it was read.
        /// </summary>
        public void Write(SettingsProvider settingsProvider, string key)
        {
            settingsProvider.SetValue(key + "Version", DataLinkSettings.VersionValue);
            settingsProvider.SetValue(key + "Name", this.name);
            dataLinkExcel.Write(settingsProvider, key + "Excel.");
            settingsProvider.SetValue(key + "ExcelFileName", this.excelFilePath);
            settingsProvider.SetValue(key + "IsExcelRelativePath", isExcelRelativePath);
            settingsProvider.SetValue(key + "SaveFilterIndex", this.saveFilterIndex);

            rebroSearchSetting.Write(settingsProvider, key + "Rebro.");
            settingsProvider.SetValue(key + "IsUsedSameExcel", this.isUsedSameExcel);
            settingsProvider.SetValue(key + "IsSaveAll", this.isSaveAll);

            valueOrder.Write(settingsProvider, key + "ValueOrder.");
            // The field is checked directly, so writing does not create a drawing marker order.
            if (drawingMarkerOrder != null)
            {
                settingsProvider.SetValue(key + "IsValidDrawingMarkerOrder", true);
                drawingMarkerOrder.Write(settingsProvider, key + "DrawingMarkerOrder.");
            }
            else
            {
                settingsProvider.SetValue(key + "IsValidDrawingMarkerOrder", false);
            }
        }
        /// <summary>
        /// Mirrors Write(SettingsProvider, key) with the same keys and order, for the
        /// DictionaryWriter format read by Read(string, DictionaryReader).
        /// </summary>
        public void Write(string key, DictionaryWriter writer)
        {
            writer.WriteSingle(key + "Version", DataLinkSettings.VersionValue);
            writer.WriteString(key + "Name", this.name);
            dataLinkExcel.Write(key + "Excel.", writer);
            writer.WriteString(key + "ExcelFileName", this.excelFilePath);
            bool isRelative = isExcelRelativePath;
            writer.WriteBoolean(key + "IsExcelRelativePath", isRelative);
            int filterIndex = this.saveFilterIndex;
            writer.WriteInt32(key + "SaveFilterIndex", filterIndex);
            rebroSearchSetting.Write(key + "Rebro.", writer);
            bool usedSameExcel;
            usedSameExcel = this.isUsedSameExcel;
            writer.WriteBoolean(key + "IsUsedSameExcel", usedSameExcel);
            bool saveAll;

            saveAll = this.isSaveAll;
            writer.WriteBoolean(key + "IsSaveAll", saveAll);

            valueOrder.Write(key + "ValueOrder.", writer);
            if (drawingMarkerOrder != null)
            {
                writer.WriteBoolean(key + "IsValidDrawingMarkerOrder", true);
                drawingMarkerOrder.Write(key + "DrawingMarkerOrder.", writer);
            }
            else
            {
                writer.WriteBoolean(key + "IsValidDrawingMarkerOrder", false);
            }
        }
        /// <summary>
        /// Only checks the file name extension, case-insensitively, against .csv, .xls, .xlsx and
        /// .xlsm; it does not check that the file exists. Examples: "Book.XLSX" gives true,
        /// "data.txt" gives false, and "Book" with no extension gives false.
        /// </summary>
        public bool IsExcelFilePathEnable()
        {
            if (string.IsNullOrEmpty(excelFilePath))
            {
                return false;
            }
            string ext = Path.GetExtension(excelFilePath);
            if (string.IsNullOrEmpty(ext))
            {
                return false;
            }
            ext = ext.ToLower();
            if (ext != ".csv")
            {
                if (ext != ".xls")
                {
                    if (ext != ".xlsx")
                    {
                        if (ext != ".xlsm")
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// A relative path is resolved against the document through GetFullPath; an absolute path
        /// is returned as stored.
        /// </summary>
        public string GetExcelFullPath(Document document)
        {
            if (isExcelRelativePath)
            {
                string result = GetFullPath(document, excelFilePath);

                return result;
            }

            return excelFilePath;
        }
        /// <summary>
        /// Falls back to returning path unchanged when the document has no path, when path is null
        /// or empty, or when MakeAbsolutePath returns an empty result.
        /// </summary>
        public static string GetFullPath(Document document, string path)
        {
            string docPath = GetDocumentPath(document);
            if (!string.IsNullOrEmpty(docPath))
            {
                if (!string.IsNullOrEmpty(path))
                {
                    String fullPath = StringConvert.MakeAbsolutePath(docPath, path);
                    if (!string.IsNullOrEmpty(fullPath))
                    {
                        return fullPath;
                    }
                }
            }
            return path;
        }
        /// <summary>
        /// Converts filename to the form selected by isExcelRelativePath (relative when true,
        /// absolute when false) before storing it. If the conversion fails, filename is stored as
        /// given. Set IsExcelRelativePath before calling this so the stored path matches the flag.
        /// </summary>
        public void SetExcelPath(Document document, string filename)
        {
            TryChangePath(document, ref filename, isExcelRelativePath);
            this.excelFilePath = filename;
        }
        /// <summary>
        /// Returns true and replaces path only when the document has a path and the conversion
        /// gives a non-empty result. Otherwise path is left untouched and false is returned.
        /// </summary>
        static public bool TryChangePath(Document document, ref string path, bool toRelative)
        {
            string docPath = GetDocumentPath(document);
            if (!string.IsNullOrEmpty(docPath))
            {
                if (toRelative)
                {
                    string relativePath = StringConvert.MakeRelativePath(docPath, path);
                    if (!string.IsNullOrEmpty(relativePath))
                    {
                        path = relativePath;
                        return true;
                    }
                }
                else
                {
                    string absPath = StringConvert.MakeAbsolutePath(docPath, path);
                    if (!string.IsNullOrEmpty(absPath))
                    {
                        path = absPath;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Resolves a relative Excel path to a full path first, then passes it to the string
        /// overload.
        /// </summary>
        public bool ExistsNotWorksheetInExcel(Document document)
        {
            return ExistsNotWorksheetInExcel(this.GetExcelFullPath(document));
        }
        /// <summary>
        /// A null argument or a different Type means the searches are not equal. Both branches
        /// compare the Rebro search settings. Only non-DrawingMarker types also compare
        /// ElBoardLink: if both are present they are compared with IsEqualsForSearch, if exactly
        /// one is present the result is false, and if both are absent they count as equal.
        /// </summary>
        public bool IsEqualSearch(DataLinkSetting setting)
        {
            if (setting == null)
            {
                return false;
            }
            if (Type != setting.Type)
            {
                return false;
            }
            if (Type == TypeFlag.DrawingMarker)
            {
                DataLinkRebro rebro = setting.rebroSearchSetting;
                if (!this.rebroSearchSetting.IsEquals(rebro))
                {
                    return false;
                }
            }
            else
            {
                DataLinkRebro rebro = setting.rebroSearchSetting;
                if (!this.rebroSearchSetting.IsEquals(rebro))
                {
                    return false;
                }
                DataLinkExcelSetting excelSetting = this.dataLinkExcel;
                // When either side has no Excel setting, the ElBoardLink comparison is skipped and
                // only the Rebro comparison decides.
                if (excelSetting != null && setting.dataLinkExcel != null)
                {
                    if (excelSetting.ElBoardLink != null && setting.dataLinkExcel.ElBoardLink != null)
                    {
                        excelSetting = setting.dataLinkExcel;
                        if (!this.dataLinkExcel.ElBoardLink.IsEqualsForSearch(excelSetting.ElBoardLink))
                        {
                            return false;
                        }
                    }
                    else if (this.dataLinkExcel.ElBoardLink != null || setting.dataLinkExcel.ElBoardLink != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Does nothing when there is no ElBoardLink.
        /// </summary>
        public void DownConvertForElBoardLinkTo2022()
        {
            DataLinkElBoardLink elBoardLink = dataLinkExcel.ElBoardLink;
            if (elBoardLink != null)
            {
                elBoardLink.DownConvertTo2022();
            }
        }
        /// <summary>
        /// Does nothing when there is no ElBoardLink.
        /// </summary>
        public void DownConvertForElBoardLinkTo2024()
        {
            DataLinkElBoardLink elBoardLink = dataLinkExcel.ElBoardLink;
            if (elBoardLink != null)
            {
                elBoardLink.DownConvertTo2024();
            }
        }
        /// <summary>
        /// Checks the Rebro search, then the value order, then the Excel setting, and stops at the
        /// first one that reports a custom property. The drawing marker order is not consulted.
        /// </summary>
        public bool IsContainCustomProperty()
        {
            if (this.rebroSearchSetting.IsContainCustomProperty())
            {
                return true;
            }
            if (this.valueOrder.IsContainCustomProperty())
            {
                return true;
            }
            if (this.dataLinkExcel.IsContainCustomProperty())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Upgrades data loaded from an older version in steps. A version below 5 runs both
        /// value-order conversions, 2024 first and then 2026. A version from 5 up to below 7 runs
        /// only the 2026 step. Version 7 runs neither. A missing version reads as 0 and gets every
        /// step.
        /// </summary>
        private void Convert()
        {
            rebroSearchSetting.Convert(this.version);
            dataLinkExcel.Convert(this.version);
            DataLinkValueOrder dataLinkValueOrder = this.valueOrder;
            DataLinkValueOrder valueOrder = dataLinkValueOrder;
            if (this.version < 5F)
            {
                valueOrder.ConvertPropertyIDsTo2024();
            }
            if (this.version < 7F)
            {
                valueOrder.ConvertPropertyIDsTo2026();
            }
        }
    }
    /// <summary>
    /// A named collection of DataLinkSetting objects, stored and loaded under one prefix, with a
    /// count followed by an indexed list of names.
    /// </summary>
    [Serializable]
    public class DataLinkSettings
    {
        /// <summary>
        /// Always written as the version by every Write, both here and in DataLinkSetting.
        /// DataLinkSetting.Convert compares loaded versions against 5 and 7.
        /// </summary>
        public const float VersionValue = 7F;
        /// <summary>
        /// The indexer setter, Copy and both Read overloads keep each value's Name equal to its
        /// key. Changes made through the Setting property do not.
        /// </summary>
        private Dictionary<string, DataLinkSetting> dataLinkSetting;
        private float version;
        /// <summary>
        /// Written only when it is non-empty.
        /// </summary>
        private string loadedShippingVersion;
        public DataLinkSettings()
        {
            this.dataLinkSetting = new Dictionary<string, DataLinkSetting>();
            this.version = VersionValue;
        }
        /// <summary>
        /// The getter returns null for an unknown key instead of throwing. The setter renames the
        /// value to the key before storing it, replacing any existing entry, so value must not be
        /// null.
        /// </summary>
        public DataLinkSetting this[string key]
        {
            get
            {
                if (dataLinkSetting.ContainsKey(key))
                {
                    DataLinkSetting setting = dataLinkSetting[key];

                    return setting;
                }
                return null;
            }
            set
            {
                value.Name = key;
                dataLinkSetting[key] = value;
            }
        }
        /// <summary>
        /// Exposes the live dictionary, not a copy.
        /// </summary>
        public Dictionary<string, DataLinkSetting> Setting
        {
            get { return this.dataLinkSetting; }
        }

        public float Version
        {
            get { return this.version; }
        }
        public string LoadedShippingVersion
        {
            get { return this.loadedShippingVersion; }
            set { this.loadedShippingVersion = value; }
        }
        public int Count()
        {
            int count = this.dataLinkSetting.Count;

            return count;
        }
        public void Clear()
        {
            this.dataLinkSetting.Clear();
        }

        /// <summary>
        /// Merges instead of replacing: entries already in this collection whose keys are absent
        /// from source are kept, and entries with the same key are overwritten by fresh copies. The
        /// version and shipping version are taken from source.
        /// </summary>
        public void Copy(DataLinkSettings source)
        {
            foreach (string name in source.dataLinkSetting.Keys)
            {
                DataLinkSetting source_setting = source.dataLinkSetting[name];
                DataLinkSetting setting = new DataLinkSetting();
                setting.Copy(source_setting);
                setting.Name = name;
                dataLinkSetting[name] = setting;
            }
            this.version = source.version;
            this.loadedShippingVersion = source.loadedShippingVersion;
        }
        /// <summary>
        /// The new collection starts empty, so Copy produces an exact copy, not a merge.
        /// </summary>
        public DataLinkSettings Clone()
        {
            DataLinkSettings settings = new DataLinkSettings();
            settings.Copy(this);

            return settings;
        }
        public bool Contains(string typeName)
        {
            bool contains;

            contains = dataLinkSetting.ContainsKey(typeName);
            return contains;
        }
        /// <summary>
        /// Adds a copy of every setting from settings and returns the keys actually used, in the
        /// order they were added. With isOverWrite, existing entries with the same key are
        /// replaced. Without it, the first free key among "A", "A(2)", "A(3)" and so on is chosen;
        /// if "A" and "A(2)" already exist, the copy goes in as "A(3)". The copy's Name stays the
        /// source name, not the suffixed key.
        /// </summary>
        public StringCollection AddRange(DataLinkSettings settings, bool isOverWrite)
        {
            StringCollection results = new StringCollection();

            foreach (string sourceKey in settings.dataLinkSetting.Keys)
            {
                string key;

                if (isOverWrite)
                {
                    key = sourceKey;
                }
                else
                {
                    int suffix = 1;
                    while (true)
                    {
                        key = sourceKey;
                        if (suffix > 1)
                        {
                            string closing = ")";
                            key = sourceKey + ("(" + suffix) + closing;
                        }
                        suffix = suffix + 1;
                        bool exists = dataLinkSetting.ContainsKey(key);

                        if (!exists)
                        {
                            break;
                        }
                    }
                }
                DataLinkSetting sourceSetting = settings[sourceKey];
                DataLinkSetting localSetting = new DataLinkSetting();
                localSetting.Copy(sourceSetting);
                dataLinkSetting[key] = localSetting;
                results.Add(key);

            }
            return results;
        }
        /// <summary>
        /// Works on a copy, so this collection is never changed. An entry is dropped, in this
        /// order, if skipHasNotWorksheetExcel is set and ExistsNotWorksheetInExcel is true, if its
        /// Type differs from typeFlag, or if its extension fails the extension filter.
        /// </summary>
        public DataLinkSettings Filter(Document document, DataLinkSetting.TypeFlag typeFlag, IEnumerable<string> fileExtensions, bool skipHasNotWorksheetExcel)
        {
            DataLinkSettings copiedSettings = new DataLinkSettings();
            copiedSettings.Copy(this);

            DataLinkSettings resultSettings = copiedSettings;

            // Null means no extension filter. Entries are normalised to a leading valvavan and lower
            // case, so "XLSX" becomes ".xlsx".
            HashSet<string> extSet = null;
            // An empty but non-null list keeps only entries whose path has no extension: any
            // extension is missing from the empty set, and entries without one are dropped only
            // when the set is non-empty.
            if (fileExtensions != null)
            {
                extSet = new HashSet<string>();
                foreach (string s in fileExtensions)
                {
                    string ext = s;
                    if (!ext.StartsWith("."))
                    {
                        ext = "." + ext;
                    }
                    extSet.Add(ext.ToLower());
                }
            }

            // Iterates over a snapshot of the keys, because removing from a Dictionary while
            // enumerating its Keys would throw InvalidOperationException.
            foreach (string key in new List<string>(resultSettings.dataLinkSetting.Keys))
            {
                if (skipHasNotWorksheetExcel && resultSettings[key].ExistsNotWorksheetInExcel(document))
                {
                    resultSettings.dataLinkSetting.Remove(key);
                    continue;
                }

                DataLinkSetting.TypeFlag resultType = resultSettings[key].Type;
                if (resultType != typeFlag)
                {
                    resultSettings.dataLinkSetting.Remove(key);
                    continue;
                }

                // Example: the list {"XLSX", "csv"} keeps "b.CSV", drops "a.xlsm", and drops an
                // entry with no extension.
                if (extSet != null)
                {
                    string ext = Path.GetExtension(resultSettings[key].ExcelFilePath);
                    if (!string.IsNullOrEmpty(ext))
                    {
                        if (!extSet.Contains(ext.ToLower()))
                        {
                            resultSettings.dataLinkSetting.Remove(key);
                        }
                    }
                    else if (extSet.Count > 0)
                    {
                        resultSettings.dataLinkSetting.Remove(key);
                    }
                }
            }
            return resultSettings;
        }
        /// <summary>
        /// Same as the four-argument overload with entries lacking a worksheet being skipped.
        /// </summary>
        public DataLinkSettings Filter(Document document, DataLinkSetting.TypeFlag typeFlag, IEnumerable<string> fileExtensions)
        {
            return Filter(document, typeFlag, fileExtensions, true);
        }
        /// <summary>
        /// Returns false on any exception, including a missing file. Read adds entries to the
        /// existing dictionary without clearing it, so loaded settings are merged into whatever is
        /// already held.
        /// </summary>
        public bool Load(string filename)
        {
            FileStream stream;
            bool result = false;

            try
            {
                stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                Read(stream);
                stream.Close();
                result = true;
            }
            catch (Exception)
            {
            }

            return result;
        }
        /// <summary>
        /// FileMode.Create replaces any existing file. Any exception is turned into a false return.
        /// </summary>
        public bool Save(string filename)
        {
            FileStream stream;
            bool result = false;

            try
            {
                stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
                Write(stream);
                stream.Close();
                result = true;
            }
            catch (Exception)
            {
            }

            return result;
        }
        /// <summary>
        /// Reads key + "TypeCount" names from key + "TypeName.0" onward, and loads each setting
        /// under key + name + ".". For example, with prefix "DataLinkSettings." the setting "Pipe"
        /// keeps its name under "DataLinkSettings.Pipe.Name". Empty names are skipped, existing
        /// entries are not cleared, and the result is always true.
        /// </summary>
        public bool Read(SettingsProvider settingsProvider, string key)
        {
            string localKey;
            int typeCount, i;
            DataLinkSetting setting;
            string value = null;
            float version = 0F;
            string shippingVersion = null;

            settingsProvider.GetValue(key + "Version", ref version);
            this.version = version;
            settingsProvider.GetValue(key + "LoadedShippingVer", ref shippingVersion);
            this.loadedShippingVersion = shippingVersion;

            typeCount = 0;
            settingsProvider.GetValue(key + "TypeCount", ref typeCount);
            if (0 < typeCount)
            {
                i = 0;
                if (0 < typeCount)
                {
                    do
                    {
                        value = "";
                        settingsProvider.GetValue(key + "TypeName." + i, ref value);
                        localKey = value;
                        if (!string.IsNullOrEmpty(localKey))
                        {
                            setting = new DataLinkSetting();
                            string v = ".";

                            setting.Read(settingsProvider, key + localKey + v);
                            setting.Name = localKey;
                            dataLinkSetting[localKey] = setting;
                        }
                        ++i;
                    } while (i < typeCount);
                }
            }
            return true;
        }
        /// <summary>
        /// Same layout and rules as the SettingsProvider overload, but read through a
        /// DictionaryReader.
        /// </summary>
        public bool Read(DictionaryReader reader, string key)
        {
            string local_key = null;
            this.version = 0F;

            reader.ReadSingle(key + "Version", ref this.version);

            this.loadedShippingVersion = null;

            reader.ReadString(key + "LoadedShippingVer", ref this.loadedShippingVersion);
            int typeCount = 0;

            reader.ReadInt32(key + "TypeCount", ref typeCount);
            if (0 < typeCount)
            {
                int i = 0;
                if (0 < typeCount)
                {
                    do
                    {
                        local_key = "";

                        reader.ReadString(key + "TypeName." + i, ref local_key);
                        if (!string.IsNullOrEmpty(local_key))
                        {
                            DataLinkSetting setting = new DataLinkSetting();

                            string v = ".";

                            setting.Read(key + local_key + v, reader);
                            setting.Name = local_key;
                            dataLinkSetting[local_key] = setting;
                        }
                        ++i;
                    } while (i < typeCount);
                }
            }
            return true;
        }
        /// <summary>
        /// Loads the whole provider from the stream first, then reads everything under the fixed
        /// root prefix "DataLinkSettings.", the same prefix Write(Stream) uses.
        /// </summary>
        public bool Read(Stream stream)
        {
            SettingsProvider p = new SettingsProvider();

            p.Read(stream);
            bool result = this.Read(p, "DataLinkSettings.");
            return result;
        }
        /// <summary>
        /// TypeCount is the dictionary count and one TypeName entry is written per key, so Read
        /// finds every name by index from 0 to TypeCount minus 1. The index order follows the
        /// dictionary's enumeration order.
        /// </summary>
        public bool Write(SettingsProvider settingsProvider, string key)
        {
            settingsProvider.SetValue(key + "Version", VersionValue);
            if (!string.IsNullOrEmpty(this.loadedShippingVersion))
            {
                settingsProvider.SetValue(key + "LoadedShippingVer", this.loadedShippingVersion);
            }

            int typeCount = dataLinkSetting.Count;
            settingsProvider.SetValue(key + "TypeCount", typeCount);

            int i = 0;
            foreach (string s in dataLinkSetting.Keys)
            {
                settingsProvider.SetValue(key + "TypeName." + i, s);
                string v = ".";

                dataLinkSetting[s].Write(settingsProvider, key + s + v);
                ++i;
            }
            return true;
        }
        /// <summary>
        /// Mirrors Write(SettingsProvider, key) with the same keys, for the DictionaryWriter format
        /// read by Read(DictionaryReader, key).
        /// </summary>
        public bool Write(DictionaryWriter writer, string key)
        {
            writer.WriteSingle(key + "Version", VersionValue);

            if (!string.IsNullOrEmpty(this.loadedShippingVersion))
            {
                writer.WriteString(key + "LoadedShippingVer", this.loadedShippingVersion);
            }
            Dictionary<string, DataLinkSetting> settings = this.dataLinkSetting;
            string countName = "TypeCount";
            int count = settings.Count;
            string countKey = key + countName;
            writer.WriteInt32(countKey, count);
            int i = 0;

            foreach (string s in dataLinkSetting.Keys)
            {
                writer.WriteString(key + "TypeName." + i, s);
                string v = ".";

                dataLinkSetting[s].Write(key + s + v, writer);
                ++i;
            }
            return true;
        }
        /// <summary>
        /// All settings are collected in the provider before anything goes to the stream, under the
        /// same root prefix that Read(Stream) expects.
        /// </summary>
        public bool Write(Stream stream)
        {
            SettingsProvider p = new SettingsProvider();
            bool result = this.Write(p, "DataLinkSettings.");

            p.Write(stream);
            return result;
        }
    }
}
