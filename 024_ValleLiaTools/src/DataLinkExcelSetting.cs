/*
 * Holds one spreadsheet link setting: a set of target cell ranges, a list of attribute items
 * placed at offsets within a range, an optional board-link block and free-form parameters. Lookup
 * methods pick a range by index from cellRange and turn each matching item's offset into an
 * absolute cell address carrying that range's sheet name. Value-mapping methods translate between
 * spreadsheet cell values and drawing attribute values through items whose PropertyID matches. The
 * setting is saved under a key prefix through either a DictionaryReader/Writer pair or a
 * SettingsProvider, and Convert upgrades property IDs after loading data from an older version. A
 * static factory builds an instance from a dkxml sheet element, turning absolute cell addresses
 * into offsets from the main range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ValleLia.Math;

namespace ValleLia.Tools
{
    [Serializable]
    public class DataLinkExcelSetting
    {
        #region メンバ変数
        public bool IsDirLeftRight;                 //行/列の方向がトリガーのため、旧データ構造の相対座標判定に使用する
        public bool IsUseFloor;                     //廃止予定
        public bool IsRoomFloorFromDrawing;         //廃止予定
        /// <summary>
        /// Upper bound used by LimitTextLength; longer text is cut to exactly this many characters.
        /// </summary>
        public const int ValueMaxLength = 1000;
        
        /// <summary>
        /// Created in the constructor and never replaced, so methods read it without a null check;
        /// the CellRange setter, Copy and Read all write into this same instance rather than
        /// swapping it.
        /// </summary>
        private DataLinkTargetCellRange cellRange;  //対象領域
        /// <summary>
        /// Order matters: lookups by PropertyID return the first match, and GetAttrItemsInRange
        /// lets a later item with the same key overwrite an earlier one. RemoveAttrItem points this
        /// field at a new list, so a list obtained earlier from AttrItemList stops reflecting the
        /// setting afterwards.
        /// </summary>
        private List<DataLinkAttrItem> attrItemList;//属性値リスト（重複可能）
        //エル・ボードの連携設定
        private DataLinkElBoardLink elBoardLink;
        //パラメータ
        private SettingsProvider parameters;
        #endregion // メンバ変数

        #region コンストラクタ
        /// <summary>
        /// elBoardLink is left null here, which Write records as HaveElBoardLink false and which
        /// GetElBoardRange treats as having no board range.
        /// </summary>
        public DataLinkExcelSetting()
        {
            cellRange = new DataLinkTargetCellRange();
            attrItemList = new List<DataLinkAttrItem>();
            parameters = new SettingsProvider();
        }
        #endregion // コンストラクタ

        #region プロパティー
        //cellRange
        public DataLinkTargetCellRange CellRange
        {
            // Returns a fresh copy, so changes the caller makes to it do not reach the stored
            // ranges; they must be written back through the setter to take effect.
            get
            {
                DataLinkTargetCellRange cellRange1 = this.cellRange;
                DataLinkTargetCellRange src = new DataLinkTargetCellRange();
                src.Copy(cellRange1);
                GC.KeepAlive((object)this);
                return src;
            }
            set
            {
                // A null value is ignored and the current ranges stay as they are; otherwise the
                // contents are copied into the existing instance.
                if (value != null)
                    this.cellRange.Copy(value);
                GC.KeepAlive((object)this);
            }
        }

        //attrItemList
        public List<DataLinkAttrItem> AttrItemList
        {
            // Returns the live list, so items added or edited through it change this setting
            // directly, unlike CellRange, which hands out a copy.
            get
            {
                return this.attrItemList;
            }
            set
            {
                // Null is ignored. Otherwise the current items are cleared and each incoming item
                // is copied, so the caller's list and item objects stay independent of this
                // setting.
                if (value != null)
                {
                    this.attrItemList.Clear();
                    foreach (DataLinkAttrItem src in value)
                    {
                        DataLinkAttrItem attrItem1 = new DataLinkAttrItem();
                        attrItem1.Copy(src);
                        this.attrItemList.Add(attrItem1);
                    }
                    GC.KeepAlive((object)this);
                }
            }
        }

        //elBoardLink
        public DataLinkElBoardLink ElBoardLink
        {
            get
            {
                return this.elBoardLink;
            }
            set
            {
                this.elBoardLink = value;
            }
        }

        //parameters
        public SettingsProvider Parameters
        {
            get
            {
                return this.parameters;
            }
        }

        public bool IsEmpty
        {
            get
            {
                // True only when there are no ranges and no attribute items; a board link or
                // parameters on their own do not make the setting non-empty.
                int isEmpty = this.cellRange.Count == 0 && this.attrItemList.Count == 0 ? 1 : 0;
                GC.KeepAlive((object)this);
                return isEmpty != 0;
            }
        }
        #endregion // プロパティー

        #region メソッド
        /// <summary>
        /// リンク領域の固定文字を取得
        /// </summary>
        /// <param name="rangeIndex">リンク領域のインデックス</param>
        /// <returns>固定文字列</returns>
        public DataLinkStaticTextItem[] GetStaticTextsInRange(int rangeIndex)
        {
            DataLinkCellAddress dataLinkCellAddress;
            DataLinkStaticTextItem dataLinkStaticTextItem;
            List<DataLinkStaticTextItem> dataLinkStaticTextItemList = new List<DataLinkStaticTextItem>();
            DataLinkCellRange range = cellRange.GetRange(rangeIndex);
            // When GetRange gives no range for the index, an empty array is returned rather than
            // null, so callers can iterate the result without a check.
            if (range == null)
            {
                DataLinkStaticTextItem[] linkStaticTextItemArray = dataLinkStaticTextItemList.ToArray();
                GC.KeepAlive((object)this);
                return linkStaticTextItemArray;
            }
            // Unlike the attribute lookups, static-text items are not filtered by
            // ContainsAttrItem, so every item with valid static text gets an address computed from
            // its offset within the chosen range.
            foreach (DataLinkAttrItem attrItem in attrItemList)
            {
                if (attrItem.IsValidStaticText)
                {
                    dataLinkCellAddress = new DataLinkCellAddress();
                    dataLinkCellAddress.SheetName = range.LeftTopCell.SheetName;
                    dataLinkCellAddress.Row = attrItem.GetAbsoluteRow(range);
                    dataLinkCellAddress.Column = attrItem.GetAbsoluteColumn(range);
                    dataLinkStaticTextItem = new DataLinkStaticTextItem();
                    dataLinkStaticTextItem.Text = attrItem.StaticText;
                    dataLinkStaticTextItem.Addr = dataLinkCellAddress;
                    dataLinkStaticTextItemList.Add(dataLinkStaticTextItem);
                }
            }
            DataLinkStaticTextItem[] linkStaticTextItemArray1 = dataLinkStaticTextItemList.ToArray();
            GC.KeepAlive((object)this);
            return linkStaticTextItemArray1;
        }

        /// <summary>
        /// リンク領域の属性を取得
        /// </summary>
        /// <param name="rangeIndex">リンク領域のインデックス</param>
        /// <param name="propertyID">プロパティーID</param>
        /// <returns>属性セル</returns>
        public DataLinkCellAddress GetAttrItemInRange(int rangeIndex, string propertyID)
        {
            // Returns the address of the first item with the given PropertyID that the range
            // contains, or null when the range is missing or nothing matches; static-text items
            // are not excluded by this lookup.
            DataLinkCellRange range = cellRange.GetRange(rangeIndex);
            if (range == null)
            {
                GC.KeepAlive((object)this);
                return (DataLinkCellAddress)null;
            }
            foreach (DataLinkAttrItem attrItem in attrItemList)
            {
                if (attrItem.PropertyID == propertyID && range.ContainsAttrItem(attrItem))
                {
                    DataLinkCellAddress linkCellAddress = new DataLinkCellAddress();
                    linkCellAddress.SheetName = range.LeftTopCell.SheetName;
                    linkCellAddress.Row = attrItem.GetAbsoluteRow(range);
                    linkCellAddress.Column = attrItem.GetAbsoluteColumn(range);
                    GC.KeepAlive((object)this);
                    return linkCellAddress;
                }
            }

            return (DataLinkCellAddress)null;
        }

        /// <summary>
        /// リンク領域の属性を全て取得
        /// </summary>
        /// <param name="rangeIndex">リンク領域のインデックス</param>
        /// <returns>属性のセルアドレスを参照するキーと値のディクショナリ（キー：複数属性の場合は先頭に'リンク任意のキー'を付け、後にプロパティ）</returns>
        public Dictionary<string, DataLinkCellAddress> GetAttrItemsInRange(int rangeIndex, bool fullPropertyCountMode)
        {
            // Builds one entry per non-static item inside the range, keyed by PropertyID. Items
            // that carry RefineKeys get a longer key so several items for the same property can
            // coexist; items without RefineKeys all use the bare PropertyID, so a later one
            // overwrites an earlier one.
            Dictionary<string, DataLinkCellAddress> dictionary = new Dictionary<string, DataLinkCellAddress>();
            DataLinkCellRange range = cellRange.GetRange(rangeIndex);
            if (range == null)
            {
                GC.KeepAlive((object)this);
                return dictionary;
            }

            // Counts only items that have RefineKeys, in list order; in full-count mode two such
            // items with ID 'DataLink.Count' become 'DataLink.Count0' and 'DataLink.Count1'.
            int count = 0;

            foreach (DataLinkAttrItem attrItem in attrItemList)
            {
                if (!attrItem.IsValidStaticText && range.ContainsAttrItem(attrItem))
                {
                    string key = attrItem.PropertyID;
                    var refineKeys = attrItem.RefineKeys;
                    if (refineKeys != null)
                    {
                        if (fullPropertyCountMode)
                        {
                            key += count;
                            count++;
                        }
                        else
                        {
                            // Null and empty names both become an empty string; for example
                            // FloorName '1F' with RoomName null gives
                            // 'DataLink.Count|Floor=1F|Room=', the form ParseDataLinkCountKey
                            // reads back.
                            string roomName; 
                            if (string.IsNullOrEmpty(refineKeys.RoomName))
                            {
                                roomName = "";
                            }
                            else
                            {
                                roomName = refineKeys.RoomName;
                            }

                            string floorName;
                            if (string.IsNullOrEmpty(refineKeys.FloorName))
                            {
                                floorName = "";
                            }
                            else
                            {
                                floorName = refineKeys.FloorName;
                            }

                            //「プロパティ名 | Floor=フロア名 | Room=部屋名」
                            key = string.Format("{0}|Floor={1}|Room={2}", key, floorName, roomName);
                        }
                    }
                    
                    DataLinkCellAddress linkCellAddress = new DataLinkCellAddress();
                    linkCellAddress.SheetName = range.LeftTopCell.SheetName;
                    linkCellAddress.Row = attrItem.GetAbsoluteRow(range);
                    linkCellAddress.Column = attrItem.GetAbsoluteColumn(range);
                    dictionary[key] = linkCellAddress;
                }
            }
            GC.KeepAlive((object)this);
            return dictionary;
        }

        /// <summary>
        /// リンク領域の属性を全て取得
        /// </summary>
        /// <param name="rangeIndex">リンク領域のインデックス</param>
        /// <returns>属性のセルアドレスを参照するキーと値のディクショナリ（キー：複数属性の場合は先頭に'リンク任意のキー'を付け、後にプロパティ）</returns>
        public Dictionary<string, DataLinkCellAddress> GetAttrItemsInRange(int rangeIndex)
        {
            // Uses the Floor/Room key form rather than numbered keys.
            return GetAttrItemsInRange(rangeIndex, false);
        }

        /// <summary>
        /// Reverses the Floor/Room key form built by GetAttrItemsInRange and returns only the floor
        /// and room names; the leading PropertyID is dropped. Null or empty input, numbered keys
        /// such as 'P0', and strings whose second and third parts lack the 'Floor=' and 'Room='
        /// tags all give null.
        /// </summary>
        public static DataLinkAttrItemRefineKeys ParseDataLinkCountKey(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;

            string[] keys = key.Split('|');
            string floorKeyTag = "Floor=";
            string roomKeyTag = "Room=";

            // More than three pieces means a name itself contained '|'. Pieces that do not start
            // with a tag are glued back onto the previous piece, so 'P|Floor=1F|B|Room=A' becomes
            // 'P', 'Floor=1F|B', 'Room=A' and yields floor '1F|B'.
            if (keys.Length > 3)
            {
                var list = new List<string>();
                for(int i = 0; i < keys.Length; i++)
                {
                    if (i == 0 || keys[i].StartsWith(floorKeyTag) || keys[i].StartsWith(roomKeyTag))
                    {
                        //値が空でも 「|Floor=|」とFloor=のキーがはいる
                        list.Add(keys[i]);
                    }
                    else
                    {
                        //1-5への編集により複数キーができる
                        list[list.Count - 1] += "|" + keys[i];
                    }
                }
                keys = list.ToArray();
            }


            // After regrouping, exactly property, floor and room must remain; a name containing a
            // part that starts with 'Floor=' or 'Room=' forms an extra tagged piece and the key is
            // rejected here.
            if (keys.Length != 3)
                return null;

            var refineKeys = new DataLinkAttrItemRefineKeys();

            string floorKey = keys[1];
            if (floorKey.StartsWith(floorKeyTag))
            {
                refineKeys.FloorName = floorKey.Substring(floorKeyTag.Length);

                string roomKey = keys[2];
                if (roomKey.StartsWith(roomKeyTag))
                {
                    refineKeys.RoomName = roomKey.Substring(roomKeyTag.Length);
                    return refineKeys;
                }
            }

            return null;
        }
        
        /// <summary>
        /// 要求する数量値エクセル値の数
        /// </summary>
        public int GetRequestCountExcelValues(string propertyID)
        {
            // Only the first non-static item with the PropertyID is consulted, and only its first
            // value mapping: the result is that mapping's number of spreadsheet values, or 0 when
            // there is no such item, no mapping or a null value list.
            foreach (DataLinkAttrItem dataLinkAttrItem in attrItemList)
            {
                if (!dataLinkAttrItem.IsValidStaticText && !(dataLinkAttrItem.PropertyID != propertyID))
                {
                    if (dataLinkAttrItem.ValueMappingList.Count == 0)
                    {
                        GC.KeepAlive((object)this);
                        return 0;
                    }
                    DataLinkValueMapping valueMapping = dataLinkAttrItem.ValueMappingList[0];
                    if (valueMapping.ExcelValueList != null)
                    {
                        GC.KeepAlive((object)this);
                        return valueMapping.ExcelValueList.Length;
                    }
                    GC.KeepAlive((object)this);
                    return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// エクセル値リストから屋伏図の属性値を求める
        /// </summary>
        /// <param name="propertyID">プロパティーID</param>
        /// <param name="excelValueList">エクセル値のリスト</param>
        /// <param name="rebroValue">対応する屋伏図の属性値</param>
        /// <returns>true:マッピングが存在して属性値を取得した。false:マッピングが存在するしないに関わらず失敗した。</returns>
        public bool TryGetValueForRebro(string propertyID, string[] excelValueList, ref string rebroValue)
        {
            // Reset to empty first, so rebroValue is empty whenever false is returned.
            rebroValue = "";
            // Items with the PropertyID are tried in list order; if one has mappings but none
            // match, the search moves on to the next such item, while an item with no mappings at
            // all ends the search with false.
            foreach (DataLinkAttrItem dataLinkAttrItem in attrItemList)
            {
                if (!dataLinkAttrItem.IsValidStaticText && !(dataLinkAttrItem.PropertyID != propertyID))
                {
                    if (dataLinkAttrItem.ValueMappingList.Count == 0)
                    {
                        GC.KeepAlive((object)this);
                        return false;
                    }
                    foreach (DataLinkValueMapping dataLinkValueMapping in dataLinkAttrItem.ValueMappingList)
                    {
                        if (dataLinkValueMapping == null)
                            continue;
                        // A mapping with a value list only matches input of the same length; a
                        // mapping without one only matches a null input, which is handled after
                        // this block.
                        if (dataLinkValueMapping.ExcelValueList != null)
                        {
                            if (excelValueList == null)
                                continue;
                            int length = excelValueList.Length;
                            if (dataLinkValueMapping.ExcelValueList.Length != length)
                                continue;
                            bool isMatch = true;
                            for (int index = 0; index < length; ++index)
                            {
                                // Null and empty count as equal, and other values must match
                                // exactly, case-sensitive. For example mapping {'A', ''} matches
                                // input {'A', null} but not {'A', 'B'} or {'a', ''}.
                                bool isEmpty = string.IsNullOrEmpty(dataLinkValueMapping.ExcelValueList[index]);
                                if (isEmpty != string.IsNullOrEmpty(excelValueList[index]) || (!isEmpty && dataLinkValueMapping.ExcelValueList[index] != excelValueList[index]))
                                {
                                    isMatch = false;
                                    break;
                                }
                            }
                            if (!isMatch)
                                continue;
                            rebroValue = dataLinkValueMapping.RebroValue;
                            GC.KeepAlive((object)this);
                            return true;
                        }
                        // A mapping with no value list serves as the match for a null input list;
                        // with a non-null input it is passed over.
                        if (excelValueList == null)
                        {
                            rebroValue = dataLinkValueMapping.RebroValue;
                            GC.KeepAlive((object)this);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 屋伏図の属性値からエクセル値リストを求める
        /// </summary>
        /// <param name="propertyID">プロパティーID</param>
        /// <param name="rebroValue">屋伏図の属性値</param>
        /// <param name="excelValueList">対応するエクセル値リスト</param>
        /// <returns>true:マッピングが存在して属性値を取得した。false:マッピングが存在するしないに関わらず失敗した。</returns>
        public bool TryGetValuesForExcel(string propertyID, string rebroValue, ref string[] excelValueList)
        {
            // Starts from an empty array, then hands the work to the first non-static item with
            // the PropertyID and returns its result even when false; later items with the same ID
            // are not tried, unlike in TryGetValueForRebro.
            excelValueList = new string[0];
            foreach (DataLinkAttrItem dataLinkAttrItem in attrItemList)
            {
                if (!dataLinkAttrItem.IsValidStaticText && !(dataLinkAttrItem.PropertyID != propertyID))
                {
                    bool found = dataLinkAttrItem.TryGetValuesForExcel(rebroValue, ref excelValueList);
                    GC.KeepAlive((object)this);
                    return found;
                }
            }
            GC.KeepAlive((object)this);
            return false;
        }

        /// <summary>
        /// エル・ボード連携領域を取得(リンク領域が前提)
        /// </summary>
        /// <param name="rangeIndex">リンク領域インデックス</param>
        /// <returns>エル・ボード連携領域</returns>
        public DataLinkCellRange GetElBoardRange(int rangeIndex)
        {
            // Without a board link there is no board range, so null is returned before the range
            // index is looked at.
            if (elBoardLink == null)
            {
                return null;
            }
            var lineRange = cellRange.GetRange(rangeIndex);
            if (lineRange == null)
            {
                GC.KeepAlive((object)this);
                return null;
            }
            DataLinkCellRange dataLinkCellRange;
            // The board link's range is shifted by the top-left row and column of the selected
            // link range, e.g. a link range starting at row 5, column 3 gives Offset(5, 3), and
            // the result takes that range's sheet name.
            int column = lineRange.LeftTopCell.Column;
            int row = lineRange.LeftTopCell.Row;
            dataLinkCellRange = elBoardLink.Range.Offset(row, column);
            string sheetName1 = lineRange.LeftTopCell.SheetName;
            dataLinkCellRange.LeftTopCell.SheetName = sheetName1;
            GC.KeepAlive((object)this);
            return dataLinkCellRange;
        }

        /// <summary>
        /// 含まれているプロパティIDのリストを返す
        /// </summary>
        /// <returns>プロパティIDのリスト</returns>
        public StringCollection GetPropertyIDs()
        {
            // Collects each non-static PropertyID once, skipping any already in the collection, so
            // duplicated items produce a single entry.
            StringCollection stringCollection = new StringCollection();
            foreach (DataLinkAttrItem attrItem in attrItemList)
            {
                if (!attrItem.IsValidStaticText && !stringCollection.Contains(attrItem.PropertyID))
                {
                    stringCollection.Add(attrItem.PropertyID);
                }
            }
            GC.KeepAlive((object)this);
            return stringCollection;
        }

        /// <summary>
        /// 属性アイテムを取得
        /// </summary>
        /// <param name="address">属性アドレス</param>
        /// <param name="attrItem">属性設定</param>
        /// <returns>true:アドレスに対応する属性設定を発見</returns>
        public bool TryGetAttrItem(DataLinkCellAddress address, ref DataLinkAttrItem attrItem)
        {
            // attrItem is cleared first so it is null on a false return. Each range index is
            // scanned through GetAttrItemsInRange, and the first key whose address compares equal
            // with == is handed to the property-ID overload; CellRange.Count in the loop condition
            // builds a fresh copy on every pass.
            attrItem = null;
            for (int index = 0; index < CellRange.Count; ++index)
            {
                Dictionary<string, DataLinkCellAddress> attrItemsInRange = GetAttrItemsInRange(index);
                foreach (string key in attrItemsInRange.Keys)
                {
                    if (attrItemsInRange[key] == address)
                        return this.TryGetAttrItem(key, ref attrItem);
                }
            }
            return false;
        }

        /// <summary>
        /// 属性アイテムを取得
        /// </summary>
        /// <param name="propertyID">プロパティーID</param>
        /// <param name="attrItem">属性アイテム</param>
        /// <returns>true:プロパティーIDリンクの属性アイテムを取得した。</returns>
        public bool TryGetAttrItem(string propertyID, ref DataLinkAttrItem attrItem)
        {
            // Returns a copy of the first non-static item with the ID, so edits to attrItem do not
            // change this setting. When nothing matches, attrItem keeps whatever value the caller
            // passed in.
            foreach (DataLinkAttrItem dataLinkAttrItem in attrItemList)
            {
                if (!dataLinkAttrItem.IsValidStaticText && dataLinkAttrItem.PropertyID == propertyID)
                {
                    DataLinkAttrItem dataLinkAttrItem1 = new DataLinkAttrItem();
                    dataLinkAttrItem1.Copy(dataLinkAttrItem);
                    attrItem = dataLinkAttrItem1;
                    GC.KeepAlive((object)this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 属性アイテムを含んでいるか
        /// </summary>
        /// <param name="propertyID">プロパティーID</param>
        /// <returns>true:プロパティーIDの属性アイテムを含んでいる。</returns>
        public bool ContainsAttrItem(string propertyID)
        {
            // Static-text items never count, since the lookup it relies on skips them.
            DataLinkAttrItem attrItem = (DataLinkAttrItem)null;
            return this.TryGetAttrItem(propertyID, ref attrItem);
        }

        /// <summary>
        /// 属性アイテムリストのクローンを返す
        /// </summary>
        /// <returns>属性アイテムリスト</returns>
        public List<DataLinkAttrItem> CloneAttrItemList()
        {
            // Deep copy that keeps static-text items and the original order, independent of later
            // changes to this setting.
            List<DataLinkAttrItem> linkAttrItemList = new List<DataLinkAttrItem>();
            foreach (DataLinkAttrItem attrItem1 in attrItemList)
            {
                DataLinkAttrItem attrItem2 = new DataLinkAttrItem();
                attrItem2.Copy(attrItem1);
                linkAttrItemList.Add(attrItem2);
            }
            GC.KeepAlive((object)this);
            return linkAttrItemList;
        }

        /// <summary>
        /// 属性アイテムを削除
        /// </summary>
        /// <param name="propertyID">プロパティーID</param>
        public void RemoveAttrItem(string propertyID)
        {
            // Keeps static-text items and every item with another ID, so all non-static items with
            // the ID are dropped, not just the first. The field is pointed at a new list, leaving
            // any list previously taken from AttrItemList unchanged.
            var newAttrItemList = new List<DataLinkAttrItem>();
            foreach (DataLinkAttrItem attrItem in attrItemList)
            {
                if (attrItem.IsValidStaticText || attrItem.PropertyID != propertyID)
                    newAttrItemList.Add(attrItem);
            }
            attrItemList = newAttrItemList;
        }

        /// <summary>
        /// 数量拾い出し用の屋伏図キーが定義されているか
        /// </summary>
        public bool IsDefinedRefineKeys()
        {
            // Only items with ID 'DataLink.Count' and non-null RefineKeys count; RefineKeys on
            // other properties are ignored.
            foreach (DataLinkAttrItem attrItem in attrItemList)
            {
                if (!attrItem.IsValidStaticText && attrItem.PropertyID == "DataLink.Count" && attrItem.RefineKeys != null)
                {
                    GC.KeepAlive((object)this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True as soon as any non-static item uses one of the three marker pin IDs; static-text
        /// items are ignored.
        /// </summary>
        public bool IsDefineDrawingMarkerPin()
        {
            foreach (DataLinkAttrItem attrItem in attrItemList)
            {
                if (!attrItem.IsValidStaticText)
                {
                    if (attrItem.PropertyID == "Marker.PinPosition" ||
                        attrItem.PropertyID == "Marker.PinFloor" ||
                        attrItem.PropertyID == "Marker.PinHeight")
                    {
                        GC.KeepAlive((object)this);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 文字列長制限
        /// </summary>
        /// <param name="text">対象文字列</param>
        /// <returns>制限された文字列</returns>
        public static string LimitTextLength(string text)
        {
            // Null and empty pass through unchanged; longer text is cut, e.g. 1500 characters
            // become the first 1000, while text of 1000 or fewer is returned as is.
            if (!string.IsNullOrEmpty(text))
                return text.Length > ValueMaxLength ? text.Substring(0, ValueMaxLength) : text;
            return text;
        }
        #endregion // メソッド

        #region コピー・読み書き
        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="source">コピー元の対象</param>
        public void Copy(DataLinkExcelSetting source)
        {
            // A null source leaves this setting untouched. Ranges, items and the board link are
            // copied into separate objects rather than shared by reference, and parameters is
            // replaced by source.parameters.Clone().
            if (source == null)
                return;
            cellRange.Copy(source.cellRange);
            attrItemList.Clear();
            foreach (DataLinkAttrItem attrItem1 in source.attrItemList)
            {
                DataLinkAttrItem attrItem2 = new DataLinkAttrItem();
                attrItem2.Copy(attrItem1);
                attrItemList.Add(attrItem2);
            }
            IsDirLeftRight = source.IsDirLeftRight;
            IsUseFloor = source.IsUseFloor;
            IsRoomFloorFromDrawing = source.IsRoomFloorFromDrawing;
            // A null board link on the source clears this one, so Copy also removes any board link
            // this setting had.
            var setting = source.elBoardLink;
            if (setting != null)
            {
                DataLinkElBoardLink elLink = setting;
                DataLinkElBoardLink elBoardLink = new DataLinkElBoardLink();
                elBoardLink.Copy(elLink);
                this.elBoardLink = elBoardLink;
            }
            else
                this.elBoardLink = (DataLinkElBoardLink)null;
            parameters = source.parameters.Clone();
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// クローン
        /// </summary>
        /// <returns>クローン</returns>
        public DataLinkExcelSetting Clone()
        {
            // Builds a fresh setting and fills it through Copy, so it follows the same copying
            // rules.
            DataLinkExcelSetting DataLinkExcelSetting = new DataLinkExcelSetting();
            DataLinkExcelSetting.Copy(this);
            return DataLinkExcelSetting;
        }

        /// <summary>
        /// 読み込み
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="reader">辞書アクセス</param>
        public void Read(string key, DictionaryReader reader)
        {
            // Reads the key layout Write produces: key.CellRange, key.AttrItemCount, key.AttrItem0
            // up to count minus one, the three flags, key.HaveElBoardLink with key.ElBoard, then
            // key.Parameters. Items are cleared first so a second Read does not append to the old
            // list.
            cellRange.Read(key + ".CellRange", reader);
            attrItemList.Clear();
            int itemCount = 0;
            reader.ReadInt32(key + ".AttrItemCount", ref itemCount);
            int index1 = 0;
            // The guarded do-while runs itemCount times, like a for loop; a zero or negative count
            // reads no items.
            if (index1 < itemCount)
            {
                do
                {
                    DataLinkAttrItem attrItem = new DataLinkAttrItem();
                    attrItem.Read(key + ".AttrItem" + (object)index1, reader);
                    attrItemList.Add(attrItem);
                    ++index1;
                }
                while (index1 < itemCount);
            }

            reader.ReadBoolean(key + ".IsDirLeftRight", ref IsDirLeftRight);
            reader.ReadBoolean(key + ".IsUseFloor", ref IsUseFloor);
            reader.ReadBoolean(key + ".IsRoomFloorFromDrawing", ref IsRoomFloorFromDrawing);

            // The flag decides whether key.ElBoard is read at all; without it the board link is
            // set to null, dropping any earlier one.
            bool haveElBoardLink = false;
            reader.ReadBoolean(key + ".HaveElBoardLink", ref haveElBoardLink);
            if (haveElBoardLink)
            {
                elBoardLink = new DataLinkElBoardLink();
                elBoardLink.Read(key + ".ElBoard", reader);
            }
            else
                elBoardLink = (DataLinkElBoardLink)null;
            // Cleared before reading so parameters absent from the source do not survive from the
            // previous state.
            parameters.Clear();
            parameters.Read(reader, key + ".Parameters");
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// 書き出し
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="writer">辞書アクセス</param>
        public void Write(string key, DictionaryWriter writer)
        {
            // Order and key names mirror Read(string, DictionaryReader); changing one side without
            // the other breaks reading back what was written.
            cellRange.Write(key + ".CellRange", writer);
            int count = attrItemList.Count;
            writer.WriteInt32(key + ".AttrItemCount", count);
            int index = 0;
            if (index < count)
            {
                do
                {
                    string str = ".AttrItem";
                    attrItemList[index].Write(key + str + (object)index, writer);
                    ++index;
                }
                while (index < count);
            }
            bool isDirLeftRight = IsDirLeftRight;
            writer.WriteBoolean(key + ".IsDirLeftRight", isDirLeftRight);
            bool isUseFloor = IsUseFloor;
            writer.WriteBoolean(key + ".IsUseFloor", isUseFloor);
            bool roomFloorFromDrawing = IsRoomFloorFromDrawing;
            writer.WriteBoolean(key + ".IsRoomFloorFromDrawing", roomFloorFromDrawing);
            
            // HaveElBoardLink is written in both cases because Read relies on it to decide whether
            // key.ElBoard exists.
            if (elBoardLink != null)
            {
                writer.WriteBoolean(key + ".HaveElBoardLink", true);
                elBoardLink.Write(key + ".ElBoard", writer);
            }
            else
                writer.WriteBoolean(key + ".HaveElBoardLink", false);
            parameters.Write(writer, key + ".Parameters");
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// 設定ファイルから読み込む（Read(string, DictionaryReader) と同じキー）
        /// </summary>
        public void Read(SettingsProvider settings, string key, float version)
        {
            // Uses the same key names as the DictionaryReader form. version is only passed on to
            // the board link; ranges and items are read without it, and Convert is a separate
            // step.
            cellRange.Read(settings, key + ".CellRange");
            attrItemList.Clear();
            int count = 0;
            settings.GetValue(key + ".AttrItemCount", ref count);
            for (int index = 0; index < count; index++)
            {
                DataLinkAttrItem attrItem = new DataLinkAttrItem();
                attrItem.Read(settings, key + ".AttrItem" + index);
                attrItemList.Add(attrItem);
            }
            settings.GetValue(key + ".IsDirLeftRight", ref IsDirLeftRight);
            settings.GetValue(key + ".IsUseFloor", ref IsUseFloor);
            settings.GetValue(key + ".IsRoomFloorFromDrawing", ref IsRoomFloorFromDrawing);
            bool haveElBoardLink = false;
            settings.GetValue(key + ".HaveElBoardLink", ref haveElBoardLink);
            if (haveElBoardLink)
            {
                elBoardLink = new DataLinkElBoardLink();
                elBoardLink.Read(settings, key + ".ElBoard", version);
            }
            else
                elBoardLink = null;
            parameters.Clear();
            // Each parameter is stored flat as key.Parameters.<name>; stripping the prefix
            // recovers the name, e.g. 'S.Parameters.Mode' becomes 'Mode'.
            string prefix = key + ".Parameters.";
            foreach (string parameterKey in settings.GetPrefixKeys(prefix))
            {
                parameters.SetValue(parameterKey.Substring(prefix.Length), settings.get_String(parameterKey));
            }
        }

        /// <summary>
        /// 設定ファイルへ書き出す（Write(string, DictionaryWriter) と同じキー）
        /// </summary>
        public void Write(SettingsProvider settings, string key)
        {
            cellRange.Write(settings, key + ".CellRange");
            // AttrItemCount bounds Read, so entries under higher AttrItem indexes left from an
            // earlier, longer list are not read back.
            settings.SetValue(key + ".AttrItemCount", attrItemList.Count);
            for (int index = 0; index < attrItemList.Count; index++)
            {
                attrItemList[index].Write(settings, key + ".AttrItem" + index);
            }
            settings.SetValue(key + ".IsDirLeftRight", IsDirLeftRight);
            settings.SetValue(key + ".IsUseFloor", IsUseFloor);
            settings.SetValue(key + ".IsRoomFloorFromDrawing", IsRoomFloorFromDrawing);
            // The flag is written whether or not a board link exists; a leftover key.ElBoard entry
            // is not read when the flag is false.
            settings.SetValue(key + ".HaveElBoardLink", elBoardLink != null);
            if (elBoardLink != null) elBoardLink.Write(settings, key + ".ElBoard");
            // Old parameter keys are removed first so a parameter deleted from this setting does
            // not linger in the settings and come back on the next Read.
            settings.RemoveStartsWith(key + ".Parameters.");
            foreach (KeyValuePair<string, string> pair in parameters.Dictionary)
            {
                settings.SetValue(key + ".Parameters." + pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// 新バージョンへデータを変換する
        /// </summary>
        /// <param name="version">任意の変数で相互に管理しているバージョン</param>
        public void Convert(float version)
        {
            // Steps apply cumulatively by version: 4.0 runs both property ID conversions, 6.0 only
            // the 2026 one, and 7.0 or later neither. The board link always receives the version
            // to do its own conversion.
            var elBoardLink = this.elBoardLink;
            if (elBoardLink != null)
            {
                elBoardLink.Convert(version);
            }
            if (version < 5.0f)
            {
                ConvertPropertyIDsTo2024();
            }
            if(version<7.0f)
            {
                ConvertPropertyIDsTo2026();
            }
        }

        /// <summary>
        /// Renames 'Route.Depth' items to 'FloorAndHeight.FloorHeight' in place; other IDs are left
        /// as they are.
        /// </summary>
        public void ConvertPropertyIDsTo2024()
        {
            foreach (DataLinkAttrItem attrItem in this.attrItemList)
            {
                if ( attrItem.PropertyID == "Route.Depth")
                {
                    attrItem.PropertyID = "FloorAndHeight.FloorHeight";
                }
            }
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Inserts 'UnCategorizedKey__' after the custom-property prefix, e.g.
        /// 'Custom.CustomProperty_Width' becomes 'Custom.CustomProperty_UnCategorizedKey__Width'.
        /// The result still starts with the prefix, so a second call would insert the segment
        /// again; Convert only runs it for versions below 7.0.
        /// </summary>
        public void ConvertPropertyIDsTo2026()
        {
            string prefix = "Custom.CustomProperty_";
            int prefixLength = prefix.Length;
            foreach (DataLinkAttrItem attrItem in this.attrItemList)
            {
                if(attrItem.PropertyID.StartsWith(prefix))
                {
                    int restLength = attrItem.PropertyID.Length - prefixLength;
                    attrItem.PropertyID = prefix + "UnCategorizedKey" + "__" + attrItem.PropertyID.Substring(prefixLength, restLength);
                }
                if(attrItem.PropertyID.StartsWith("IfcInformation."))
                {
                    attrItem.PropertyID = DataLinkAttrItem.ConvertPropertyForIfcInformation(attrItem.PropertyID);
                }

            }
            GC.KeepAlive((object)this);
        }

        public bool IsContainCustomProperty()
        {
            // Null PropertyIDs are skipped, and static-text items are not excluded, so any item
            // whose ID carries the custom prefix counts.
            for (int index = 0; index < this.attrItemList.Count; ++index)
            {
                string propertyID = this.attrItemList[index].PropertyID;
                if (propertyID != (string)null && propertyID.StartsWith("Custom.CustomProperty_"))
                {
                    return true;
                }
            }
            GC.KeepAlive((object)this);
            return false;
        }
        #endregion

        #region dkXMLオープン用
        /// <summary>
        /// dkWorksでエクセル連携しているシートの（NORLETIA.dkxml）から関連情報を取得
        /// 領域・属性アドレス(セット)
        /// リンク条件(プロパティ、カテゴリ系)
        /// ※ｴﾙﾎﾞはシートで1つなので別返却(DataLinkElBoardLink)
        /// ここではシートの情報(領域・属性アドレスレンジ)は返却せず、
        /// シートと連携設定のマッピングは別途返却するので
        /// プロパティキーはシート名と連携設定名をキーとして渡す
        /// シートにそもそも紐づいていない場合はnull
        /// </summary>
        /// <returns>エクセル連携設定</returns>
        public static DataLinkExcelSetting CreateInstanceFromDkXML(string sheetName, XmlElement xmlElement)
        {
            // Null element or empty sheet name give null. Range and Key children may each appear
            // at most once, and a repeat or a parse failure in either makes the whole result null;
            // Items children may repeat and share one dictionary, so the first item of a given
            // name wins.
            if (xmlElement == null || string.IsNullOrEmpty(sheetName))
                return null;
            var result = new DataLinkExcelSetting();

            var requiredAttrItemList = new List<DataLinkAttrItem>();
            var isRequiredAttrItem = false;

            var attrItemDic = new Dictionary<string, DataLinkAttrItem>();
            var isTargetRange = false;

            foreach (XmlNode chieldNode in xmlElement.ChildNodes)
            {
                if (!(chieldNode is XmlElement eachElement))
                    continue;

                string elementName = eachElement.Name;
                if (elementName == "Range")
                {   //TargetRange5要素
                    if (isTargetRange)
                    {   //再度見つかったらNG
                        return null;
                    }

                    DataLinkTargetCellRange targetRange = DataLinkTargetCellRange.CreateInstanceFromDkXML(sheetName, eachElement);
                    if (targetRange == null)
                    {
                        return null;
                    }

                    result.CellRange = targetRange;
                    isTargetRange = true;
                }
                else if (elementName == "Key")
                {   //PropertyKeys
                    if (isRequiredAttrItem)
                    {   //再度見つかったらNG
                        return null;
                    }

                    var newAttrItemList = ParseRequiredAttrItemListFromDkXML(eachElement);
                    if (newAttrItemList == null)
                    {
                        return null;
                    }

                    requiredAttrItemList.AddRange(newAttrItemList);

                    isRequiredAttrItem = true;
                }
                else if (elementName == "Items")
                {   //OptionalKeys

                    ParseOptionalAttrItemListFromDkXML(eachElement, attrItemDic);
                }
            }

            // Optional items are appended after the required ones before the addresses are
            // converted.
            requiredAttrItemList.AddRange(attrItemDic.Values);



            // When the main range is empty the setting is returned without any attribute items,
            // since there is no origin to make their addresses relative to.
            var mainRange = result.CellRange.MainRange;
            if (mainRange.Empty)
                return result;

            var mainRangeLefTopAddr = mainRange.LeftTopCell;


            // Turns each absolute address into an offset from the main range's top-left: offset =
            // item - topLeft - 1, so top-left Row 4, Column 2 with item Row 6, Column 3 gives row
            // 1, column 0. Items are changed in place before the checks, but any failure discards
            // the whole result.
            foreach (DataLinkAttrItem attrItem in requiredAttrItemList)
            {
                //dkWorks上はA1:A1のとき(0,0)
                //主領域内に属する属性のセルアドレスから、主領域の左上始点を0,0とした相対座標に修正する
                //※列を-方向でカウントしていないので、0,0始まりで-方向に作成
                attrItem.Row = -1 - mainRangeLefTopAddr.Row + attrItem.Row;
                var column = -1 - mainRangeLefTopAddr.Column + attrItem.Column;
                attrItem.Column = column;


                var rowIdx = attrItem.Row;
                var columnIdx = column;
                // An item above or left of the origin, or at or beyond RowCount or ColumnCount,
                // rejects the whole sheet with null rather than dropping just that item.
                if (rowIdx < 0 || columnIdx < 0)
                    return null;    //主領域の左上より左にある属性ではNG

                if (rowIdx >= mainRange.RowCount || columnIdx >= mainRange.ColumnCount)
                    return null;    //主領域の範囲外にある属性ではNG
            }

            // The setter copies the items, so the adjusted objects in requiredAttrItemList are not
            // the ones stored in the result.
            result.AttrItemList = requiredAttrItemList;

            return result;
        }

        /// <summary>
        /// ItemsKeyの内容からセルアドレスとアイテム名を取得
        /// </summary>
        /// <param name="xmlElement">ItemsKey以下、プロパティなど</param>
        /// <returns>タプルアイテム名、Col、Rowの順</returns>
        private static Tuple<string, int, int> ParseItemsFromDkXML(XmlElement xmlElement)
        {
            // Reads Col, Row and Name from child elements that hold exactly one text node; other
            // shapes are skipped. The first positive Col and Row and the first non-empty Name are
            // kept, while a non-numeric Col or Row gives null.
            if (xmlElement == null)
                return null;


            int column = 0;
            int row = 0;

            string itemName = "";   //PropertyKey、RolesのNameでない

            foreach (XmlNode chieldNode in xmlElement.ChildNodes)
            {
                if (!(chieldNode is XmlElement eachElement))
                    continue;

                if (!eachElement.HasChildNodes || eachElement.ChildNodes.Count != 1)
                    continue;

                if (!(eachElement.FirstChild is XmlText text))
                    continue;

                string key = eachElement.Name;
                switch (key)
                {
                    case "Col":
                        // A value of zero or below counts as unset, so a later Col element can
                        // still replace it.
                        if (column > 0)
                            break;

                        if (!int.TryParse(text.Value, out column))
                        {
                            return null;
                        }
                        break;
                    case "Row":
                        if (row > 0)
                            break;

                        if (!int.TryParse(text.Value, out row))
                        {
                            return null;
                        }
                        break;
                    case "Name":
                        if (!string.IsNullOrEmpty(itemName))
                            break;

                        itemName = text.Value;
                        break;
                }
            }

            // Both coordinates must be positive; a missing Name still passes as an empty string.
            // The tuple order is name, column, row.
            if (column > 0 && row > 0)
                return new Tuple<string, int, int>(itemName, column, row);

            return null;
        }

        //属性アイテムと座標（リンク設定に必ず含まれるアイテム）
        private static List<DataLinkAttrItem> ParseRequiredAttrItemListFromDkXML(XmlElement xmlElement)
        {
            // Every child element must have a parseable address, otherwise null, and a recognised
            // name may not appear twice. Only the seven recognised names become items, with the
            // element name as PropertyID; other elements are checked for an address and then
            // dropped.
            if (xmlElement == null)
                return null;

            //必ず含まれるキー
            
            var attrItemDic = new Dictionary<string, DataLinkAttrItem>();
            foreach (XmlNode chieldNode in xmlElement.ChildNodes)
            {
                if (!(chieldNode is XmlElement eachElement))
                    continue;

                string key = eachElement.Name;
                if (attrItemDic.ContainsKey(key))
                    return null;

                var attrAddress = ParseItemsFromDkXML(eachElement);
                if (attrAddress == null)
                    return null;

                var attrItem = new DataLinkAttrItem();
                attrItem.Row = attrAddress.Item3;
                attrItem.Column = attrAddress.Item2;

                //数量エクセル連携の場合に可変リターン用出力はあり得る
                if (key == "PartsNumber" || key == "PartsName" || key == "Floor" || key == "Space" || key == "Symbol" || key == "Level" || key == "Count")
                {
                    attrItem.PropertyID = key;
                    attrItemDic[key] = attrItem;
                }
            }

            //総数7の中には記号がない可能性もあるため、記号以外の6つは必須
            if (attrItemDic.Count < 6)
                return null;

            // Together with the check above this accepts all seven keys, or six when only Symbol
            // is missing; six that include Symbol means another key is missing, which gives null.
            if (attrItemDic.Count < 7 && attrItemDic.ContainsKey("Symbol"))
                return null;

            return new List<DataLinkAttrItem>(attrItemDic.Values);
        }

        //記号設定と属性アドレス（同じアドレスに同じリンク設定がある場合もあり得る）、
        //attrItemDicのキーがItems.+シンボル名になっているので重複はない
        private static void ParseOptionalAttrItemListFromDkXML(XmlElement xmlElement, Dictionary<string, DataLinkAttrItem> attrItemDic)
        {
            // Unlike the required keys, an item without a valid address is skipped rather than
            // failing, and a name already in the dictionary keeps its first address. Keys are
            // 'Items.' plus the Name text, e.g. Name 'Valve' gives 'Items.Valve', which also
            // becomes the PropertyID.
            if (xmlElement == null || attrItemDic == null)
                return;

            foreach (XmlNode chieldNode in xmlElement.ChildNodes)
            {
                if (!(chieldNode is XmlElement eachElement))
                    continue;

                var itemAddress = ParseItemsFromDkXML(eachElement);
                if (itemAddress == null)
                    continue;

                string key = "Items." + itemAddress.Item1;
                if (attrItemDic.ContainsKey(key))
                    continue;

                var attrItem = new DataLinkAttrItem();
                attrItem.PropertyID = key;
                attrItem.Row = itemAddress.Item3;
                attrItem.Column = itemAddress.Item2;

                attrItemDic[key] = attrItem;
            }
        }
        #endregion
    }
}
