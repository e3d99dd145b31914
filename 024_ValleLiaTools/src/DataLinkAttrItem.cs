/*
 * Describes one extracted attribute: either a property ID or, when that ID is empty, a static
 * text, placed at a Row/Column offset inside an attribute range, with optional refine keys, value
 * mappings, marker comments, image setting and widen item. The nested objects are copied on the
 * way in and out of their properties, except the refine-keys setter, which keeps the given
 * instance, so callers mostly work on copies and not on the stored ones. Copy and Clone make a
 * deep copy. The two Read overloads and the two Write overloads persist the item under a key
 * prefix, with a validity flag or a count ahead of each optional part. TryGetValuesForExcel
 * translates a value through the mapping list, and the two static methods rewrite
 * "IfcInformation." property IDs into the form used for IFC output.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// rebro上の１データ属性を表現するクラス
    /// </summary>
    [Serializable]
    public class DataLinkAttrItem
    {
        /// <summary>
        /// Reserved PropertyID value; IsPropertyCount compares against it with exact,
        /// case-sensitive string equality, so a null PropertyID never matches.
        /// </summary>
        public const string PropertyCountID = "DataLink.Count";

        public const string PropertyBoardClassID = "DataLink.BoardClass";
        /// <summary>
        /// Kept by Copy and restored by both Read overloads.
        /// </summary>
        private bool IsUserDefined;   // ユーザーが登録したものか？
        /// <summary>
        /// When null or empty the item counts as static text (see IsValidStaticText), and both
        /// Write overloads store null as an empty string.
        /// </summary>
        public string PropertyID;     // 抽出するプロパティ
        public string StaticText;     // 抽出する静的テキスト
        /// <summary>
        /// Exposed through RefineKeys; null means no refine keys, and Write then stores only a
        /// false flag.
        /// </summary>
        private DataLinkAttrItemRefineKeys refineKeys;
        /// <summary>
        /// Null and an empty list both mean no mappings: the getter turns null into an empty list,
        /// and Write stores either case as MapValueCount 0.
        /// </summary>
        private List<DataLinkValueMapping> valueMappingList;
        private DataLinkMarkerComments markerComments;
        private DataLinkImageSetting imageSetting;
        /// <summary>
        /// Zero-based offset from the range's top-left cell; GetAbsoluteRow accepts only 0 to
        /// RowCount-1 and Read fills it from the AttrRow key.
        /// </summary>
        public int Row;             // 抽出する場所(Attribute Range 内で相対指定)
        public int Column;          // 抽出する場所(Attribute Range 内で相対指定)
        private DataLinkWidenAttrItem widenItem;

        /// <summary>
        /// 除外インスタンスを設定します。
        /// </summary>
        public DataLinkAttrItemRefineKeys RefineKeys{
            get { 
                // The getter hands out a clone, so edits to the returned keys do not reach this
                // item, while the setter stores the given instance itself, so later changes the
                // caller makes to that instance do show up here.
                var tmp = refineKeys;
                return tmp?.Clone();
            }
            set => refineKeys = value;
        }

        /// <summary>
        /// 静的テキストが有効か
        /// </summary>
        public bool IsValidStaticText => string.IsNullOrEmpty(this.PropertyID);

        /// <summary>
        /// 値マッピングのリストを設定します。
        /// そのリストが空の場合は空のリストが返り、nullは返しません。
        /// Excelに書きだすとき用の属性なので、IfcLevelコードは含まれません。
        /// </summary>
        public List<DataLinkValueMapping> ValueMappingList
        {
            get
            {
                // A new list of new copies is built on every read, so changes to the result or its
                // elements never reach the stored list; null entries are dropped, and a null field
                // gives an empty list instead of null.
                var res = new List<DataLinkValueMapping>();
                var tmp = valueMappingList;
                if (tmp == null)
                {
                    return res;
                }
                foreach(var item in tmp)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    DataLinkValueMapping newItem = new DataLinkValueMapping();
                    newItem.Copy(item);
                    res.Add(newItem);
                }
                return res;
            }
            set
            {
                // Null clears the mappings; any other list is copied element by element with null
                // entries skipped, so the stored list never holds the caller's instances.
                if (value == null)
                {
                    this.valueMappingList = null;
                }
                else
                {
                    // The existing list is cleared and refilled rather than replaced; an empty
                    // value therefore leaves an empty, non-null list.
                    var tmp = valueMappingList;
                    if (tmp == null)
                    {
                        tmp = new List<DataLinkValueMapping>();
                        this.valueMappingList = tmp;
                    }
                    else
                    {
                        tmp.Clear();
                    }
                    foreach (var item in value)
                    {
                        if (item == null)
                        {
                            continue;
                        }
                        DataLinkValueMapping newItem = new DataLinkValueMapping();
                        newItem.Copy(item);
                        tmp.Add(newItem);
                    }
                }
            }
        }

        /// <summary>
        /// コメント設定値。
        /// </summary>
        public DataLinkMarkerComments MarkerComments
        {
            get
            {
                // Returns null when unset, otherwise a copy made through
                // DataLinkMarkerComments.Copy; the setter copies too, so no instance is shared
                // with the caller.
                var tmp = markerComments;
                if(tmp == null)
                {
                    return null;
                }
                var res = new DataLinkMarkerComments();
                res.Copy(tmp);
                return res;
            }
            set
            {
                if(value == null)
                {
                    this.markerComments = null;
                }
                else
                {
                    var res = new DataLinkMarkerComments();
                    res.Copy(value);
                    this.markerComments = res;
                }
            }
        }

        /// <summary>
        /// 画像設定値。
        /// </summary>
        public DataLinkImageSetting ImageSetting
        {
            get
            {
                // Same copy-in, copy-out rule as MarkerComments: null stays null, anything else is
                // duplicated through Copy.
                var tmp = imageSetting;
                if (tmp == null)
                {
                    return null;
                }
                var res = new DataLinkImageSetting();
                res.Copy(tmp);
                return res;
            }
            set
            {
                if(value == null)
                {
                    this.imageSetting = null;
                }
                else
                {
                    var res = new DataLinkImageSetting();
                    res.Copy(value);
                    this.imageSetting = res;
                }
            }
        }

        /// <summary>
        /// 幅拡張アイテムを表します。この値は null の可能性があります。
        /// </summary>
        public DataLinkWidenAttrItem Widen
        {
            get
            {
                // Same copy-in, copy-out rule as MarkerComments, so a caller must assign the
                // edited copy back through the setter for a change to stick.
                var tmp = widenItem;
                if(tmp == null)
                {
                    return null;
                }
                var res = new DataLinkWidenAttrItem();
                res.Copy(tmp);
                return res;
            }
            set
            {
                if(value == null)
                {
                    this.widenItem = null;
                }
                else
                {
                    var res = new DataLinkWidenAttrItem();
                    res.Copy(value);
                    this.widenItem = res;
                }
            }
        }

        public bool IsPropertyCount()
        {
            return (this.PropertyID == PropertyCountID);
        }

        /// <summary>
        /// 指定列数の範囲において、絶対な行を返します。
        /// 範囲外の場合は、-1を返します。
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public int GetAbsoluteRow(DataLinkCellRange range)
        {
            // A null range gives -1, the same as a row outside the range.
            if (range == null)
            {
                return -1;
            }
            int row = this.Row;
            // Example: Row 2 in a range with RowCount 5 and top row 10 gives 12; Row 5 or Row -1
            // gives -1, because only 0 to RowCount-1 are accepted.
            if (row >= 0 && row < range.RowCount)
            {
                int top = range.LeftTopCell.Row;
                return this.Row + top;
            }
            return -1;
        }

        /// <summary>
        /// 指定列数の範囲において、絶対な列を返します。
        /// 範囲外の場合は、-1を返します。
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public int GetAbsoluteColumn(DataLinkCellRange range)
        {
            if (range == null)
            {
                return -1;
            }
            int column = this.Column;
            // Example: Column 0 with a left column of 3 gives 3; a Column equal to ColumnCount is
            // already outside the range and gives -1.
            if (column >= 0 && column < range.ColumnCount)
            {
                int left = range.LeftTopCell.Column;
                return this.Column + left;
            }
            return -1;
        }

        /// <summary>
        /// 指定値用のエクセル値を取得します。
        /// 空の場合には、empty文字列を返します。
        /// nullの場合は見つからなかったことを通知します。
        /// </summary>
        /// <param name="rebroValue"></param>
        /// <param name="excelValueList"></param>
        /// <returns></returns>
        public bool TryGetValuesForExcel(string rebroValue, ref string[] excelValueList)
        {
            // Reset first so the caller gets an empty array, not its previous value, when nothing
            // matches.
            excelValueList = new string[0];

            bool isEmptyValue = string.IsNullOrEmpty(rebroValue);
            // ValueMappingList builds copies on each call, so the loop walks fresh copies of the
            // stored mappings; the first match wins and later duplicates are never reached.
            foreach (var item in this.ValueMappingList)
            {
                if (item == null)
                {
                    continue;
                }
                bool isEmptyMappingRebroValue = string.IsNullOrEmpty(item.RebroValue);
                // Empty and non-empty values never match each other: an empty rebroValue (null or
                // "") takes the first mapping whose RebroValue is also null or empty, and a
                // non-empty one needs an exact, case-sensitive equal. Example: with mappings "A"
                // and "", a null rebroValue picks the second one, and "a" matches neither and
                // returns false.
                if (isEmptyValue == isEmptyMappingRebroValue)
                {
                    if (isEmptyMappingRebroValue || item.RebroValue == rebroValue)
                    {
                        excelValueList = item.ExcelValueList;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 複製します。
        /// </summary>
        /// <param name="source"></param>
        public void Copy(DataLinkAttrItem source)
        {
            // A null source leaves this item unchanged instead of clearing it.
            if (source == null)
            {
                return;
            }
            this.IsUserDefined = source.IsUserDefined;
            this.PropertyID = source.PropertyID;
            this.StaticText = source.StaticText;
            this.Row = source.Row;    
            this.Column = source.Column;
            // Each nested object is rebuilt through its own Copy, so the two items share no nested
            // instance; a part that is null on the source becomes null here.
            if (source.refineKeys != null)
            {
                var s = source.refineKeys;
                var rr = new DataLinkAttrItemRefineKeys();
                rr.Copy(s);
                this.refineKeys = rr;
            }
            else
            {
                this.refineKeys = null;
            }
            if (source.valueMappingList != null)
            {
                // Null entries are dropped, so the copy may hold fewer mappings than the source.
                this.valueMappingList = new List<DataLinkValueMapping>();
                foreach (var item in source.valueMappingList)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    DataLinkValueMapping newItem = new DataLinkValueMapping();
                    newItem.Copy(item);
                    this.valueMappingList.Add(newItem);
                }
            }
            else
            {
                this.valueMappingList = null;
            }

            {
                var s = source.markerComments;
                if (s != null)
                {
                    var rr = new DataLinkMarkerComments();
                    rr.Copy(s);
                    this.markerComments = rr;
                }
                else
                {
                    this.markerComments = null;
                }
            }

            {
                var s = source.imageSetting;
                if(s != null)
                {
                    var rr = new DataLinkImageSetting();
                    rr.Copy(s);
                    this.imageSetting = rr;
                }
                else
                {
                    this.imageSetting = null;
                }
            }

            {
                var s = source.widenItem;
                if(s != null)
                {
                    var rr = new DataLinkWidenAttrItem();
                    rr.Copy(s);
                    this.widenItem = rr;
                }
                else
                {
                    this.widenItem = null;
                }
            }
        }

        public DataLinkAttrItem Clone()
        {
            // Deep copy built through Copy, so nothing nested is shared with this item.
            DataLinkAttrItem res = new DataLinkAttrItem();
            res.Copy(this);
            return res;
        }

        /// <summary>
        /// Settingsから読み込みます。
        /// 内部でインスタンスを生成するので注意が必要です。
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="key"></param>
        public void Read(SettingsProvider settings, string key)
        {
            // Each local starts at a default and is passed by ref, so that default is what gets
            // stored if GetValue leaves the local as it is.
            bool isUserDefined = false;
            settings.GetValue($"{key}.IsUserDefined", ref isUserDefined);
            this.IsUserDefined = isUserDefined;

            string propertyID = "";
            settings.GetValue($"{key}.PropertyID", ref propertyID);
            this.PropertyID = propertyID;

            string staticText = "";
            settings.GetValue($"{key}.StaticText", ref staticText);
            this.StaticText = staticText;

            int attrRow = 0;
            settings.GetValue($"{key}.AttrRow", ref attrRow);
            this.Row = attrRow;

            int attrColumn = 0;
            settings.GetValue($"{key}.AttrColumn", ref attrColumn);
            this.Column = attrColumn;

            // Each optional part is rebuilt only when its flag, as written by Write, is true;
            // otherwise the field is set to null and any earlier value is discarded.
            bool isValidRefineKeys = false;
            settings.GetValue($"{key}.IsValidRefineKeys", ref isValidRefineKeys);
            if (isValidRefineKeys)
            {
                this.refineKeys = new DataLinkAttrItemRefineKeys();
                this.refineKeys.Read(settings, $"{key}.RefineKeys");
            }
            else
            {
                this.refineKeys = null;
            }

            // Mappings are read from MapVal0 through MapVal{count-1}; a count of 0 or less leaves
            // the list null, the same state that Write stores as count 0.
            int count = 0;
            settings.GetValue($"{key}.MapValueCount", ref count);
            if (count > 0)
            {
                this.valueMappingList = new List<DataLinkValueMapping>();
                for (int index = 0; index < count; index++)
                {
                    DataLinkValueMapping item = new DataLinkValueMapping();
                    item.Read(settings, $"{key}.MapVal{index}");
                    this.valueMappingList.Add(item);
                }
            }
            else
            {
                this.valueMappingList = null;
            }

            bool isValidMarkerComments = false;
            settings.GetValue($"{key}.IsValidMarkerComments", ref isValidMarkerComments);
            if (isValidMarkerComments)
            {
                this.markerComments = new DataLinkMarkerComments();
                this.markerComments.Read(settings, $"{key}.MarkerComments");
            }
            else
            {
                this.markerComments = null;
            }

            bool isValidImageSetting = false;
            // This flag key starts with a lower-case "is" in both this method and the matching
            // Write, and the two spellings must stay identical for the flag to round-trip.
            settings.GetValue($"{key}.isValidImageSetting", ref isValidImageSetting);
            if (isValidImageSetting)
            {
                this.imageSetting = new DataLinkImageSetting();
                this.imageSetting.Read(settings, $"{key}.ImageSetting");
            }
            else
            {
                this.imageSetting = null;
            }

            bool isValidWiden=false;
            settings.GetValue($"{key}.IsValidWiden", ref isValidWiden);
            if(isValidWiden)
            {
                this.widenItem=new DataLinkWidenAttrItem();
                this.widenItem.Read(settings, $"{key}.Widen");
            }
            else
            {
                this.widenItem=null;
            }
        }

        /// <summary>
        /// 辞書リーダーから読み込みます。
        /// 内部でインスタンスを生成するので注意が必要です。
        /// </summary>
        /// <param name="key"></param>
        /// <param name="reader"></param>
        public void Read(string key, DictionaryReader reader)
        {
            // Unlike the SettingsProvider overload, the scalar values are read by ref straight
            // into the fields, without local defaults.
            reader.ReadBoolean($"{key}.IsUserDefined", ref this.IsUserDefined);
            reader.ReadString($"{key}.PropertyID", ref this.PropertyID);
            reader.ReadString($"{key}.StaticText", ref this.StaticText);
            reader.ReadInt32($"{key}.AttrRow", ref this.Row);
            reader.ReadInt32($"{key}.AttrColumn", ref this.Column);

            bool isValidRefineKeys = false;
            reader.ReadBoolean($"{key}.IsValidRefineKeys", ref isValidRefineKeys);
            if (isValidRefineKeys)
            {
                this.refineKeys = new DataLinkAttrItemRefineKeys();
                this.refineKeys.Read($"{key}.RefineKeys", reader);
            }
            else
            {
                this.refineKeys = null;
            }

            // Same count-then-index layout as the SettingsProvider overload, read back from
            // MapVal0 upward.
            int count = 0;
            reader.ReadInt32($"{key}.MapValueCount", ref count);
            if (count > 0)
            {
                this.valueMappingList = new List<DataLinkValueMapping>();
                for (int index = 0; index < count; index++)
                {
                    DataLinkValueMapping item = new DataLinkValueMapping();
                    item.Read($"{key}.MapVal{index}", reader);
                    this.valueMappingList.Add(item);
                }
            }
            else
            {
                this.valueMappingList = null;
            }

            bool isValidMarkerComments=false;
            // This overload and the DictionaryWriter Write both spell this flag with a lower-case
            // "is", and they must stay in step for marker comments to load.
            reader.ReadBoolean($"{key}.isValidMarkerComments", ref isValidMarkerComments);
            if(isValidMarkerComments)
            {
                this.markerComments = new DataLinkMarkerComments();
                this.markerComments.Read($"{key}.MarkerComments", reader);
            }
            else
            {
                this.markerComments = null;
            }

            bool isValidImageSetting = false;
            reader.ReadBoolean($"{key}.isValidImageSetting", ref isValidImageSetting);
            if (isValidImageSetting)
            {
                this.imageSetting = new DataLinkImageSetting();
                this.imageSetting.Read($"{key}.ImageSetting", reader);
            }
            else
            {
                this.imageSetting = null;
            }

            bool isValidWiden=false;
            reader.ReadBoolean($"{key}.IsValidWiden", ref isValidWiden);
            if(isValidWiden)
            {
                this.widenItem = new DataLinkWidenAttrItem();
                this.widenItem.Read($"{key}.Widen", reader);
            }
            else
            {
                this.widenItem = null;
            }
        }

        /// <summary>
        /// Settingsに書き込みます。
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="key"></param>
        public void Write(SettingsProvider settings, string key)
        {
            // nullはあり得ないようにする
            string propertyID = string.IsNullOrEmpty(this.PropertyID) ? "" : this.PropertyID;
            settings.SetValue($"{key}.PropertyID", propertyID);

            // nullはあり得ないようにする
            string staticText = string.IsNullOrEmpty(this.StaticText) ? "" : this.StaticText;
            settings.SetValue($"{key}.StaticText", staticText);

            settings.SetValue<int>($"{key}.AttrRow", this.Row);
            settings.SetValue<int>($"{key}.AttrColumn", this.Column);

            // A flag precedes each optional part so Read knows whether to build it, and Read
            // depends on these exact key names.
            if (this.refineKeys != null)
            {
                settings.SetValue<bool>($"{key}.IsValidRefineKeys", true);
                this.refineKeys.Write(settings, $"{key}.RefineKeys");
            }
            else
            {
                settings.SetValue<bool>($"{key}.IsValidRefineKeys", false);
            }

            var mappingList = this.valueMappingList;
            if (mappingList != null)
            {
                var count = mappingList.Count;
                // The count is written first, then MapVal0, MapVal1 and so on in list order, which
                // is the layout Read walks back.
                settings.SetValue<int>($"{key}.MapValueCount", count);
                int index = 0;
                foreach (var item in this.valueMappingList)
                {
                    item.Write(settings, $"{key}.MapVal{index}");
                    index++;
                }
            }
            else
            {
                settings.SetValue<int>($"{key}.MapValueCount", 0);
            }

            if (this.markerComments != null)
            {
                settings.SetValue<bool>($"{key}.IsValidMarkerComments", true);
                this.markerComments.Write(settings, $"{key}.MarkerComments");
            }
            else
            {
                settings.SetValue<bool>($"{key}.IsValidMarkerComments", false);
            }

            if (this.imageSetting != null)
            {
                settings.SetValue<bool>($"{key}.isValidImageSetting", true);
                this.imageSetting.Write(settings, $"{key}.ImageSetting");
            }
            else
            {
                settings.SetValue<bool>($"{key}.isValidImageSetting", false);
            }

            if (this.widenItem != null)
            {
                settings.SetValue<bool>($"{key}.IsValidWiden",true);
                this.widenItem.Write(settings,$"{key}.Widen");
            }
            else
            {
                settings.SetValue<bool>($"{key}.IsValidWiden",false);
            }
        }

        /// <summary>
        /// 辞書ライターに書き込みます。
        /// </summary>
        /// <param name="key"></param>
        /// <param name="writer"></param>
        public void Write(string key, DictionaryWriter writer)
        {
            // nullはあり得ないようにする
            string propertyID = string.IsNullOrEmpty(this.PropertyID) ? "" : this.PropertyID;
            writer.WriteString($"{key}.PropertyID", propertyID);

            // nullはあり得ないようにする
            string staticText = string.IsNullOrEmpty(this.StaticText) ? "" : this.StaticText;
            writer.WriteString($"{key}.StaticText", staticText);

            int row = this.Row;
            writer.WriteInt32($"{key}.AttrRow", row);

            int column = this.Column;
            writer.WriteInt32($"{key}.AttrColumn", column);

            if (this.refineKeys != null)
            {
                writer.WriteBoolean($"{key}.IsValidRefineKeys", true);
                this.refineKeys.Write($"{key}.RefineKeys", writer);
            }
            else
            {
                writer.WriteBoolean($"{key}.IsValidRefineKeys", false);
            }

            // Same layout as the SettingsProvider Write; the DictionaryReader overload of Read
            // reads these keys back.
            var mappingList = this.valueMappingList;
            if (mappingList != null)
            {
                var count = mappingList.Count;
                writer.WriteInt32($"{key}.MapValueCount", count);
                int index = 0;
                foreach (var item in this.valueMappingList)
                {
                    item.Write($"{key}.MapVal{index}", writer);
                    index++;
                }
            }
            else
            {
                writer.WriteInt32($"{key}.MapValueCount", 0);
            }

            if (this.markerComments != null)
            {
                writer.WriteBoolean($"{key}.isValidMarkerComments", true);
                this.markerComments.Write($"{key}.MarkerComments", writer);
            }
            else
            {
                writer.WriteBoolean($"{key}.isValidMarkerComments", false);
            }

            if (this.imageSetting != null)
            {
                writer.WriteBoolean($"{key}.isValidImageSetting", true);
                this.imageSetting.Write($"{key}.ImageSetting", writer);
            }
            else
            {
                writer.WriteBoolean($"{key}.isValidImageSetting", false);
            }

            if(this.widenItem != null)
            {
                writer.WriteBoolean($"{key}.IsValidWiden", true);
                this.widenItem.Write($"{key}.Widen", writer);
            }
            else
            {
                writer.WriteBoolean($"{key}.IsValidWiden", false);
            }
        }

        /// <summary>
        /// プロパティIDをIFC出力用に変換します。
        /// 内部で IfcInformation.Ifc|… というユーザー定義プロパティを処理し、
        /// IfcInformation.… という形式の独自プロパティに整形します。
        /// </summary>
        /// <param name="propertyID"></param>
        /// <returns></returns>
        public static string ConvertPropertyForIfcInformation(string propertyID)
        {
            // IFCバージョンのときは「Ifc|」プレフィックスを削除する
            if (string.IsNullOrEmpty(propertyID)) {
                // Null or empty IDs, and IDs that do not start with "IfcInformation.", come back
                // unchanged.
                return propertyID;
            }
            if (!propertyID.StartsWith("IfcInformation.")) {
                return propertyID;
            }
            // For these fixed suffixes every "Ifc|" is removed. Example:
            // "IfcInformation.Ifc|IfcName" becomes "IfcInformation.IfcName".
            if (propertyID.EndsWith("Ifc2x3EntityClassDisp") ||
                propertyID.EndsWith("Ifc2x3EntityClassDisp") ||
                propertyID.EndsWith("Ifc2x3EntityTypeDisp") ||
                propertyID.EndsWith("Ifc2x3EntityClassTypeAuto") ||
                propertyID.EndsWith("Ifc2x3EntityClassTypeManual") ||
                propertyID.EndsWith("Ifc4.0EntityClassDisp") ||
                propertyID.EndsWith("Ifc4.0EntityTypeDisp") ||
                propertyID.EndsWith("Ifc4.0EntityClassTypeAuto") ||
                propertyID.EndsWith("Ifc4.0EntityClassTypeManual") ||
                propertyID.EndsWith("IfcName") ||
                propertyID.EndsWith("IfcLongName") ||
                propertyID.EndsWith("IfcProfileName") ||
                propertyID.EndsWith("IfcRevitFamilyName") ||
                propertyID.EndsWith("IfcRevitTypeName") ||
                propertyID.EndsWith("IfcRevitUniqueID")) 
            {
                if(propertyID.Contains("Ifc|"))
                {
                    propertyID = propertyID.Replace("Ifc|", "");
                }
            }
            else
            {
                // IfcInformation.Ifc|… をRebroで認識できるフォーマットに再度回復するかどうか試みる
                if (TryRecoverIfcInformationProperty(ref propertyID))
                {
                    // 回復できた場合には、なにも処理しない。
                }
                else
                {
                    // 「Ifc|」が含まれない場合にはなにもしない。
                    int pos = propertyID.IndexOf("Ifc|");
                    if (pos == -1)
                    {
                        return propertyID;
                    }
                    var prefix = "Ifc|";
                    string post = propertyID.Substring(pos + 4);
                    // A second "Ifc|" after the first is required; an ID with exactly one marker
                    // is returned unchanged.
                    int cnt1 = post.IndexOf(prefix);
                    if (cnt1 == -1)
                    {
                        return propertyID;
                    }
                    // Example: "IfcInformation.Ifc|Ifc|Width" loses both markers to become
                    // "IfcInformation.Width", and the text after the first '.' is prefixed again,
                    // giving "IfcInformation.Ifc|Width".
                    propertyID = propertyID.Replace("Ifc|", "");
                    // The ID starts with "IfcInformation.", so the first valvavan is always found and
                    // the name is the text after it.
                    var cnt = propertyID.IndexOf('.') + 1;
                    var name = propertyID.Substring(cnt);
                    propertyID = "IfcInformation.Ifc|" + name;
                }
            }
            return propertyID;
        }

        // IfcInformation.Ifc|… という形の独自プロパティを、
        // {カテゴリ}.Ifc|{ラベル}|{名前}|{番号} という形式に回復します。
        // 回復できた場合にのみ、propertyIDを更新します。回復に失敗した場合には、 propertyIDは変更しません。
        // 戻り値で、回復できたかどうかを通知します。
        // 戻り値がfalseの場合は、回復できなかったということを表します。
        public static bool TryRecoverIfcInformationProperty(ref string propertyID)
        {
            // Looks the ID up in a newly built PropertyInfos; an unknown ID, or one whose category
            // is not exactly "IfcInformation", fails without touching propertyID.
            PropertyInfo p = new PropertyInfos()[propertyID];
            if (p == null)
            {
                return false;
            }
            if (p.Category != "IfcInformation")
            {
                return false;
            }

            {
                // すでにラベルが含まれている場合にはここで終了する。
                string[] array = p.ParameterName.Split('|');
                // A ParameterName that is already in label|name|index form with a numeric last
                // part counts as recovered, and propertyID is left as it is. Example:
                // "Ifc|L|Body|3" splits into four parts ending in 3.
                if (array.Length == 4 && Int32.TryParse(array[3],out _))
                {
                    return true;
                }
            }

            string name = p.ParameterName;

            var prefix = "Ifc|";
            // Strips every leading "Ifc|", so "Ifc|Ifc|X" becomes "X".
            if (name.StartsWith(prefix))
            {
                do
                {
                    name = name.Substring(prefix.Length);
                } while (name.StartsWith(prefix));
            }

            // The name must end with s2 and contain s1 before it, with no other s2 in between; the
            // text between them is the label and the text before s1 is the body.
            var s1 = "\u3000（";
            var s2 = "）";
            int c1 = name.LastIndexOf(s2);

            // c1 + 1 equals the length only when s2, a single character, is the last character of
            // the name.
            if (c1 >= 0 && (c1 + 1) == name.Length)
            {
                int c2 = name.LastIndexOf(s1);
                // IndexOf from c2 must land on c1, so a label that itself contains s2 is rejected.
                if (c2 >= 0 && name.IndexOf(s2, c2) == c1)
                {
                    int len = (c1 - c2) - s1.Length;
                    string label = name.Substring(s1.Length + c2, len);
                    string body = name.Substring(0, c2);

                    int index = 0;

                    // A trailing "_" followed by an integer becomes the index and is cut off the
                    // body; otherwise the index stays 0, since TryParse writes 0 on failure.
                    // Example: body "Pipe_2" gives body "Pipe" and index 2, while "Pipe_x" stays
                    // "Pipe_x" with index 0.
                    int c3 = body.LastIndexOf("_");
                    if (c3 >= 0 && Int32.TryParse(body.Substring(c3 + 1), out index))
                    {
                        body = body.Substring(0, c3);
                    }

                    // Example: category IfcInformation, label "Size", body "Pipe" and index 2 give
                    // "IfcInformation.Ifc|Size|Pipe|2".
                    propertyID = string.Format("{0}.Ifc|{1}|{2}|{3}", p.Category, label, body, index);
                    return true;
                }
            }
            // A name without the trailing s1…s2 label fails, and propertyID is left unchanged, as
            // in every false return.
            return false;
        }
    }
}
