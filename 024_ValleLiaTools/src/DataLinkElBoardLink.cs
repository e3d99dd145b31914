/*
 * Holds the settings for writing an electrical board decision table into a data sheet. These are
 * the output cell range, blank-row counts, the sort, subtotal and sum switches with a sum title
 * position, the board type as both a name and a numeric ID, and an ordered list of column items.
 * Two Read/Write pairs persist the same values under one base key with the same dotted suffixes:
 * one uses SettingsProvider and the other DictionaryReader/DictionaryWriter. On reading, the
 * legacy BoardTypeName/ColumnTypes keys are loaded only when neither a board type name nor an ID
 * is stored, and the legacy fields are never written back. TryConvertElBoardTypeIDs resolves the
 * stored name against a type setting and rewrites every item's IDs, optionally rolling back, and
 * CreateInstanceForAutomated builds a complete instance from board type info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ValleLia.Tools
{
    /// <summary>
    /// データ表に電気盤決定表を記入する為の配線情報
    /// </summary>
    [Serializable]
    public class DataLinkElBoardLink
    {
        /// <summary>
        /// Result of TryConvertElBoardTypeIDs: the two type results come from this class's own
        /// checks, and the two item results are mapped from the items' ItemConvertResult.
        /// </summary>
        public enum ConvertResult
        {
            /// <summary>
            /// Also returned when no type setting is passed, in which case nothing is converted.
            /// </summary>
            Ok,
            MissingTypeName,
            NoType,
            MissingItemName,
            NoItem,
        }

        /// <summary>
        /// 最後の主幹ラインの後の空白行数のデフォルト値
        /// </summary>
        private const int DefaultMainLineBrankRowCount = 3;

        /// <summary>
        /// 集計後の空白行数のデフォルト値
        /// </summary>
        private const int DefaultSumBrankRowCount = 2;

        /// <summary>
        /// 主幹ラインの後の空白行数
        /// </summary>
        public int MainLineBrankRowCount;

        /// <summary>
        /// 電気盤種別ごとに並び替えるかどうか
        /// </summary>
        public bool OrderByElBoard;

        /// <summary>
        /// 小計をとるかどうか
        /// </summary>
        public bool Subtotal;

        /// <summary>
        /// 合計をとるかどうか
        /// </summary>
        public bool Sum;

        /// <summary>
        /// 集計タイトル
        /// </summary>
        public string SumTitle;

        /// <summary>
        /// 集計タイトルを配置する回路要素種別の列からの相対位置
        /// </summary>
        public int SumTitleColumnOffset;

        /// <summary>
        /// 集計部の後の空白行数
        /// </summary>
        public int SumBrankRowCount;

        /// <summary>
        /// 配線をするセル範囲
        /// </summary>
        public DataLinkCellRange Range;

        /// <summary>
        /// 出力する電気盤種別
        /// </summary>
        public string BoardType;

        /// <summary>
        /// 出力する電気盤種別ID
        /// </summary>
        public uint BoardTypeID;

        /// <summary>
        /// 出力する回路要素種別項目配列
        /// </summary>
        public List<DataLinkElBoardLinkItem> ColumnTypeItems;

        /// <summary>
        /// 回路要素種別配列
        /// </summary>
        [NonSerialized]
        public DataLinkElBoardCircuitTypes CircuitTypeBuffer = null;

        /// <summary>
        /// 電気盤種別名（2022ではBoardTypeに変更されているが旧バージョンの設定値を読み込む為に残しておく）
        /// </summary>
        public string BoardTypeName;

        /// <summary>
        /// 回路要素種別配列（2022ではCircuitTypeBufferに変更されているが旧バージョンの設定値を読み込む為に残しておく）
        /// </summary>
        public List<string> ColumnTypes;

        /// <summary>
        /// 既定コンストラクタ
        /// </summary>
        public DataLinkElBoardLink()
        {
            // 集計項目欄のデフォルト値
            this.ColumnTypeItems = new List<DataLinkElBoardLinkItem>();

            // 出力セル範囲のデフォルト値
            this.Range = new DataLinkCellRange();

            // 最後の主幹ラインの後の空白行数
            this.MainLineBrankRowCount = DefaultMainLineBrankRowCount;

            // 電気盤種別ごとに並び替えるかどうか
            this.OrderByElBoard = true;

            // 小計をとるかどうか
            this.Subtotal = true;

            // 集計部の後の空白行数
            this.SumBrankRowCount = DefaultSumBrankRowCount;

            // The circuit type buffer is excluded from serialization and is neither read nor
            // written by the Read/Write methods, so it only ever holds what is set in memory or
            // carried over by Copy.
            this.CircuitTypeBuffer = null;

            // Constructor defaults differ from the Read(SettingsProvider) seeds for one field:
            // OrderByElBoard is true here but seeded false when read, so a loaded instance can
            // differ from a new one.
            this.Sum = true;
        }

        /// <summary>
        /// 親回路直下の主幹カラムが項目に定義されているかどうか
        /// </summary>
        /// <returns>true：主幹カラム定義あり、false：主幹カラム定義なし</returns>
        public bool IsDefinedParentMainLineColumn()
        {
            // Goes through GetParentMainLineColumnItem, so a throwaway copy of the item is built
            // just to test for its presence.
            return (this.GetParentMainLineColumnItem() != null);
        }

        /// <summary>
        /// 親回路直下の主幹カラムの写し
        /// </summary>
        /// <returns>親回路直下の主幹カラムの写し、主幹カラムが存在しない場合にはnull</returns>
        public DataLinkElBoardLinkItem GetParentMainLineColumnItem()
        {
            // Scans in list order and stops at the first item flagged ParentMainLine, so any later
            // flagged items are ignored; ColumnTypeItems must not be null here, which Copy can
            // make it.
            foreach (var item in this.ColumnTypeItems)
            {
                if (item.ParentMainLine == true)
                {
                    // A copy is returned, so callers can change it without altering the stored
                    // item.
                    var result = new DataLinkElBoardLinkItem();
                    result.Copy(item);
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// 2020の設定値が含まれているかどうか
        /// </summary>
        /// <returns><c>true</c> 2020の設定値が含まれている <c>false</c> 2020の設定値が含まれていない</returns>
        public bool HasSettingFrom2020()
        {
            // Either a non-empty name or a nonzero ID counts; for example BoardType "" with
            // BoardTypeID 0 gives false, which is the same state Read uses to fall back to the
            // legacy keys.
            if(string.IsNullOrEmpty(this.BoardType) == false)
            {
                return true;
            }
            return (this.BoardTypeID != 0);
        }

        /// <summary>
        /// 電気盤種別を2021の物に変換する
        /// </summary>
        /// <param name="elBoardTypeSetting">電気盤種別設定値</param>
        /// <param name="undoWhenError">true ：エラー発生時に変換前の状態に戻す</param>
        /// <returns>変換結果</returns>
        public ConvertResult TryConvertElBoardTypeIDs(ElectricBoardTypeSetting elBoardTypeSetting, bool undoWhenError)
        {
            // With no type setting there is nothing to resolve against, so the instance is left as
            // it is and success is reported.
            if (elBoardTypeSetting == null)
            {
                return ConvertResult.Ok;
            }

            {
                // The name is the lookup key into the type setting, so without it no conversion is
                // possible and nothing is changed.
                if (string.IsNullOrEmpty(this.BoardType))
                {
                    return ConvertResult.MissingTypeName;
                }
            }

            ElectricBoardTypeSettingTypeInfo typeInfo = null;
            // Kept so the ID can be put back if an item fails and undoWhenError is set.
            uint originalBoardTypeId = this.BoardTypeID;
            if (elBoardTypeSetting.TryGetTypeInfo(this.BoardType, ref typeInfo))
            {
                // The name wins over the stored ID: whatever ID was stored is replaced by the one
                // registered for the name.
                if(this.BoardTypeID != typeInfo.TypeId)
                {
                    this.BoardTypeID = typeInfo.TypeId;
                }

                //  二次要素種別が同じなのでリストをコピー
                var columnItemSaves = new List<ElectricBoardTypeSettingSecondaryItemInfo>(typeInfo.SecondaryItemList);
                // Snapshots are added in the same order as ColumnTypeItems, so snapshot i always
                // belongs to item i during rollback.
                var beforeConvertItems = new List<DataLinkElBoardLinkItem>();
                var result = DataLinkElBoardLinkItem.ItemConvertResult.Ok;
                // Each item is snapshotted before it is touched, then converted first by primary
                // and then by secondary type. With undoWhenError the loop stops at the first
                // failure, after that item's snapshot has been taken. Without it, every item is
                // processed and result ends up holding the last failure seen.
                foreach (var item in this.ColumnTypeItems)
                {
                    // ロールバック用に保存
                    var saveItem = new DataLinkElBoardLinkItem();
                    saveItem.Copy(item);
                    beforeConvertItems.Add(saveItem);

                    // Primary IDs are resolved against the primary item list of the matched type.
                    var ret = item.TryConvertElBoardPrimaryTypeIDs(typeInfo.PrimaryItemList);
                    if (ret != DataLinkElBoardLinkItem.ItemConvertResult.Ok)
                    {
                        result = ret;
                        if (undoWhenError)
                        {
                            break;
                        }
                    }

                    // When undoWhenError is false this still runs after a failed primary
                    // conversion, so the item can be left partly converted.
                    ret = item.TryConvertElBoardSecondaryTypeIDs(columnItemSaves);
                    if (ret != DataLinkElBoardLinkItem.ItemConvertResult.Ok)
                    {
                        result = ret;
                        if (undoWhenError)
                        {
                            break;
                        }
                    }
                }

                // Any failing item makes the whole call fail, even when the other items converted.
                if (result != DataLinkElBoardLinkItem.ItemConvertResult.Ok)
                {
                    if (undoWhenError)
                    {
                        // Only items reached before the break were snapshotted, and later items
                        // were never changed, so restoring the first count items is enough; for
                        // example with five items and a failure at index 2, items 0 to 2 are
                        // restored and items 3 and 4 are untouched.
                        int count = beforeConvertItems.Count;
                        for (int i = 0; i < count; i++)
                        {
                            this.ColumnTypeItems[i].Copy(beforeConvertItems[i]);
                        }

                        // The ID is restored last, so after an undone failure the instance matches
                        // its state on entry.
                        this.BoardTypeID = originalBoardTypeId;
                    }

                    // Without undoWhenError the partial changes stay in place but the failure is
                    // still reported. MissingName maps to MissingItemName and every other item
                    // failure maps to NoItem.
                    switch (result)
                    {
                        case DataLinkElBoardLinkItem.ItemConvertResult.MissingName:
                            return ConvertResult.MissingItemName;

                        default:
                            return ConvertResult.NoItem;
                    }
                }

                return ConvertResult.Ok;
            }
            else
            {
                // No type with this name exists, so the ID and items are left unchanged.
                return ConvertResult.NoType;
            }
        }

        /// <summary>
        /// インスタンスをコピーする
        /// </summary>
        /// <param name="source">コピー元のインスタンス</param>
        public void Copy(DataLinkElBoardLink source)
        {
            // A null source leaves this instance unchanged rather than clearing it.
            if (source == null)
            {
                return;
            }

            this.MainLineBrankRowCount = source.MainLineBrankRowCount;
            this.OrderByElBoard = source.OrderByElBoard;
            this.Subtotal = source.Subtotal;
            this.Sum = source.Sum;
            this.SumTitle = source.SumTitle;
            this.SumTitleColumnOffset = source.SumTitleColumnOffset;
            this.SumBrankRowCount = source.SumBrankRowCount;
            // Range is filled through its own Copy rather than replaced, so this.Range must
            // already exist and the two instances do not share a Range object.
            this.Range.Copy(source.Range);

            this.BoardType = source.BoardType;
            this.BoardTypeID = source.BoardTypeID;
            // Items are rebuilt as fresh copies so the two instances never share item objects, and
            // a null list on the source makes this list null too.
            if (source.ColumnTypeItems != null)
            {
                this.ColumnTypeItems = new List<DataLinkElBoardLinkItem>();
                foreach (var item in source.ColumnTypeItems)
                {
                    var writeItem = new DataLinkElBoardLinkItem();
                    writeItem.Copy(item);
                    this.ColumnTypeItems.Add(writeItem);
                }
            }
            else
            {
                this.ColumnTypeItems = null;
            }

            this.BoardTypeName = source.BoardTypeName;
            if (source.ColumnTypes != null)
            {
                // The legacy column names are copied into a new list, so later edits to either
                // list stay separate.
                this.ColumnTypes = new List<string>();
                foreach (var item in source.ColumnTypes)
                {
                    this.ColumnTypes.Add(item);
                }
            }
            else
            {
                this.ColumnTypes = null;
            }

            // The non-serialized buffer is also deep-copied, so a clone keeps it even though
            // persistence would drop it.
            var srcSaveTypes = source.CircuitTypeBuffer;
            if(srcSaveTypes != null)
            {
                var dstSaveTypes = new DataLinkElBoardCircuitTypes();
                dstSaveTypes.Copy(srcSaveTypes);
                this.CircuitTypeBuffer = dstSaveTypes;
            }
            else
            {
                this.CircuitTypeBuffer = null;
            }
        }

        /// <summary>
        /// インスタンスを複製する
        /// </summary>
        /// <returns>複製したインスタンス</returns>
        public DataLinkElBoardLink Clone()
        {
            // The new instance starts from constructor defaults, and Copy then overwrites every
            // persisted and legacy field and the buffer.
            var result = new DataLinkElBoardLink();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// 検索用にインスタンスが一致するかどうかを調べる
        /// </summary>
        /// <param name="value">比較対象のインスタンス</param>
        /// <returns>検索用に一致しているかどうか（値が等しいかどうかではない）</returns>
        public bool IsEqualsForSearch(DataLinkElBoardLink value)
        {
            // A null argument never matches.
            if(value == null)
            {
                return false;
            }

            // One side with board type settings and the other without cannot match.
            if(this.HasSettingFrom2020() != value.HasSettingFrom2020())
            {
                return false;
            }

            // If neither side has board type settings, control falls through to false, so two
            // legacy-only instances never count as a match.
            if(this.HasSettingFrom2020())
            {
                // 系列IDを持っている場合は、系列IDだけを判定対象とする
                if ((!string.IsNullOrEmpty(this.BoardType)) &&
                    (!string.IsNullOrEmpty(value.BoardType)))
                {
                    // When both have names, only the names are compared and the IDs are ignored,
                    // even if they differ.
                    return (this.BoardType == value.BoardType);
                }
                else if ((string.IsNullOrEmpty(this.BoardType)) &&
                        (string.IsNullOrEmpty(value.BoardType)))
                {
                    // When both names are empty, both IDs must be nonzero to get here, and the IDs
                    // decide. A mixed pair, such as name "X" with ID 5 against an empty name with
                    // ID 5, falls through to false.
                    return (this.BoardTypeID == value.BoardTypeID);
                }
            }

            return false;
        }

        /// <summary>
        /// 設定値からインスタンスを初期化する
        /// </summary>
        /// <param name="settings">設定値</param>
        /// <param name="key">ベースのキー</param>
        /// <param name="version">設定値のバージョン</param>
        public void Read(SettingsProvider settings, string key, float version)
        {
            {
                // Each value is seeded with a default before GetValue receives it by ref, and the
                // seed is what the field gets if GetValue leaves it unchanged.
                var currentKey = key + ".MainLineBrankRowCount";
                int value = DefaultMainLineBrankRowCount;
                settings.GetValue(currentKey, ref value);
                this.MainLineBrankRowCount = value;
            }

            {
                var currentKey = key + ".OrderByElBoard";
                // Seeded false, unlike the constructor's true.
                var value = false;
                settings.GetValue(currentKey, ref value);
                this.OrderByElBoard = value;
            }

            {
                var currentKey = key + ".Subtotal";
                var value = true;
                settings.GetValue(currentKey, ref value);
                this.Subtotal = value;
            }

            {
                var currentKey = key + ".Sum";
                var value = true;
                settings.GetValue(currentKey, ref value);
                this.Sum = value;
            }

            {
                var currentKey = key + ".SumTitle";
                var value = "";
                settings.GetValue(currentKey, ref value);
                this.SumTitle = value;
            }

            {
                var currentKey = key + ".SumTitleColumnOffset";
                var value = 0;
                settings.GetValue(currentKey, ref value);
                this.SumTitleColumnOffset = value;
            }

            {
                var currentKey = key + ".SumBrankRowCount";
                int value = DefaultSumBrankRowCount;
                settings.GetValue(currentKey, ref value);
                this.SumBrankRowCount = value;
            }

            // Range reads its own sub-keys under the ".Range" suffix.
            this.Range.Read(settings, key + ".Range");


            {
                var currentKey = key + ".BoardType";
                var value = "";
                settings.GetValue(currentKey, ref value);
                this.BoardType = value;
            }

            {
                var currentKey = key + ".BoardTypeID";
                uint value = 0;
                settings.GetValue(currentKey, ref value);
                this.BoardTypeID = value;
            }

            // Items are cleared first, so reading into a used instance replaces its list instead
            // of appending to it.
            this.ColumnTypeItems.Clear();
            
            // Seeded 0, so if the count is left untouched no items are read; a negative count also
            // reads none.
            int count = 0;
            {
                var currentKey = key + ".ColumnItemsCount";
                settings.GetValue(currentKey, ref count);
            }

            for (int i = 0; i < count; i++)
            {
                var item = new DataLinkElBoardLinkItem();
                // Each item has its own prefix; for example base key "Link" and i = 2 give
                // "Link.ColItemValue.2".
                item.Read(settings, key + ".ColItemValue." + i, version);
                this.ColumnTypeItems.Add(item);
            }

            // Legacy fallback applies only when both the name and the ID are absent, which is the
            // same test as HasSettingFrom2020 returning false.
            if((string.IsNullOrEmpty(this.BoardType)))
            {
                if(this.BoardTypeID == 0)
                {
                    //  電気盤種別の設定値が存在していない
                    this.ColumnTypeItems.Clear();

                    {
                        var currentKey = key + ".BoardTypeName";
                        var value = "";
                        settings.GetValue(currentKey, ref value);
                        this.BoardTypeName = value;
                    }

                    {
                        var columnCount = 0;
                        var currentKey = key + ".ColumnCount";
                        settings.GetValue(currentKey, ref columnCount);
                        // ColumnTypes is replaced only when a positive count is found; otherwise
                        // it keeps whatever it held before, which may be null.
                        if (columnCount > 0)
                        {
                            this.ColumnTypes = new List<string>();

                            for (var i = 0; i < columnCount; i++)
                            {
                                var value = "";
                                // Legacy column names use ".ColValue." plus the index, read from 0
                                // up to columnCount - 1.
                                currentKey = key + ".ColValue." + i;
                                settings.GetValue(currentKey, ref value);
                                this.ColumnTypes.Add(value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 設定値からインスタンスを初期化する
        /// </summary>
        /// <param name="key">ベースのキー</param>
        /// <param name="reader">設定値を読み込んでいるオブジェクト</param>
        public void Read(string key, DictionaryReader reader)
        {
            // Uses the same key suffixes and the same legacy fallback as the SettingsProvider
            // overload, but reads directly into the fields by ref after resetting each one to its
            // default.
            this.MainLineBrankRowCount = DefaultMainLineBrankRowCount;
            reader.ReadInt32(key + ".MainLineBrankRowCount", ref this.MainLineBrankRowCount);

            this.OrderByElBoard = false;
            reader.ReadBoolean(key + ".OrderByElBoard", ref this.OrderByElBoard);

            // Subtotal is not reset first, so ReadBoolean starts from whatever the field already
            // holds, which is true on a new instance.
            reader.ReadBoolean(key + ".Subtotal", ref this.Subtotal);

            this.Sum = true;
            reader.ReadBoolean(key + ".Sum", ref this.Sum);

            this.SumTitle = "";
            reader.ReadString(key + ".SumTitle", ref this.SumTitle);

            this.SumTitleColumnOffset = 0;
            reader.ReadInt32(key + ".SumTitleColumnOffset", ref this.SumTitleColumnOffset);

            this.SumBrankRowCount = DefaultSumBrankRowCount;
            reader.ReadInt32(key + ".SumBrankRowCount", ref this.SumBrankRowCount);

            this.Range.Read(key + ".Range", reader);


            this.BoardType = "";
            reader.ReadString(key + ".BoardType", ref this.BoardType);


            this.BoardTypeID = 0;
            reader.ReadUInt32(key + ".BoardTypeID", ref this.BoardTypeID);

            // The count is read before the list is cleared; a zero or negative count leaves the
            // list empty.
            int count = 0;
            {
                reader.ReadInt32(key + ".ColumnItemsCount", ref count);
            }

            this.ColumnTypeItems.Clear();
            for (int i = 0; i < count; i++)
            {
                var item = new DataLinkElBoardLinkItem();
                item.Read(key + ".ColItemValue." + i, reader);
                this.ColumnTypeItems.Add(item);
            }

            // When neither a name nor an ID was read, the items just loaded are discarded in
            // favour of the legacy layout.
            if ((string.IsNullOrEmpty(this.BoardType)))
            {
                if (this.BoardTypeID == 0)
                {
                    //  電気盤種別の設定値が存在していない
                    this.ColumnTypeItems.Clear();
                    // BoardTypeName is not reset before reading, so ReadString starts from its
                    // current value.
                    reader.ReadString(key + ".BoardTypeName", ref this.BoardTypeName);

                    int columnCount = 0;
                    reader.ReadInt32(key + ".ColumnCount", ref columnCount);
                    // As in the other overload, ColumnTypes is only replaced when the stored count
                    // is positive.
                    if (columnCount > 0)
                    {
                        this.ColumnTypes = new List<string>();

                        for (var i = 0; i < columnCount; i++)
                        {
                            string value = "";
                            var currentKey = key + ".ColValue." + i;
                            reader.ReadString(currentKey, ref value);
                            this.ColumnTypes.Add(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// インスタンスを設定値に書き込む
        /// </summary>
        /// <param name="settings">設定値格納オブジェクト</param>
        /// <param name="key">ベースのキー</param>
        public void Write(SettingsProvider settings, string key)
        {
            {
                // Key suffixes here mirror Read exactly, so a written instance reads back into the
                // same fields; the legacy BoardTypeName and ColumnTypes are not written.
                var value = this.MainLineBrankRowCount;
                var currentKey = key + ".MainLineBrankRowCount";
                settings.SetValue(currentKey, value);
            }

            {
                var value = this.OrderByElBoard;
                var currentKey = key + ".OrderByElBoard";
                settings.SetValue(currentKey, value);
            }

            {
                var value = this.Subtotal;
                var currentKey = key + ".Subtotal";
                settings.SetValue(currentKey, value);
            }

            {
                var value = this.Sum;
                var currentKey = key + ".Sum";
                settings.SetValue(currentKey, value);
            }

            {
                var value = this.SumTitle;
                var currentKey = key + ".SumTitle";
                settings.SetValue(currentKey, value);
            }

            {
                var value = this.SumTitleColumnOffset;
                var currentKey = key + ".SumTitleColumnOffset";
                settings.SetValue(currentKey, value);
            }

            {
                var value = this.SumBrankRowCount;
                var currentKey = key + ".SumBrankRowCount";
                settings.SetValue(currentKey, value);
            }
            {
                // Range writes its own sub-keys under ".Range".
                this.Range.Write(settings, key + ".Range");
            }

            {
                var value = this.BoardType;
                var currentKey = key + ".BoardType";
                settings.SetValue(currentKey, value);
            }

            {
                var value = this.BoardTypeID;
                var currentKey = key + ".BoardTypeID";
                settings.SetValue(currentKey, value);
            }


            // The count is written before the items so that Read knows how many ".ColItemValue.i"
            // entries to load; ColumnTypeItems must not be null here.
            var count = this.ColumnTypeItems.Count;
            {
                var currentKey = key + ".ColumnItemsCount";
                settings.SetValue(currentKey, count);
            }

            for (int i = 0; i < count; i++)
            {
                // Item i is written under ".ColItemValue." plus i, the same prefix Read uses for
                // index i.
                this.ColumnTypeItems[i].Write(settings, key + ".ColItemValue." + i);
            }
        }

        /// <summary>
        /// インスタンスを設定値に書き込む
        /// </summary>
        /// <param name="key">ベースのキー</param>
        /// <param name="writer">設定値を書き込む為のオブジェクト</param>
        public void Write(string key, DictionaryWriter writer)
        {
            {
                // Same key names and order as the SettingsProvider overload, including writing the
                // item count ahead of the items.
                var value = this.MainLineBrankRowCount;
                writer.WriteInt32(key + ".MainLineBrankRowCount", value);
            }

            {
                var value = this.OrderByElBoard;
                writer.WriteBoolean(key + ".OrderByElBoard", value);
            }

            {
                var value = this.Subtotal;
                writer.WriteBoolean(key + ".Subtotal", value);
            }

            {
                var value = this.Sum;
                writer.WriteBoolean(key + ".Sum", value);
            }

            {
                var value = this.SumTitle;
                writer.WriteString(key + ".SumTitle", value);
            }

            {
                var value = this.SumTitleColumnOffset;
                writer.WriteInt32(key + ".SumTitleColumnOffset", value);
            }

            {
                var value = this.SumBrankRowCount;
                writer.WriteInt32(key + ".SumBrankRowCount", value);
            }
            {
                this.Range.Write(key + ".Range", writer);
            }

            {
                var value = this.BoardType;
                writer.WriteString(key + ".BoardType", value);
            }

            {
                var value = this.BoardTypeID;
                writer.WriteUInt32(key + ".BoardTypeID", value);
            }


            // A null item list would fail here, since Count is taken without a check.
            var count = this.ColumnTypeItems.Count;
            {
                writer.WriteInt32(key + ".ColumnItemsCount", count);
            }

            for (int i = 0; i < count; i++)
            {
                this.ColumnTypeItems[i].Write(key + ".ColItemValue." + i, writer);
            }
        }

        /// <summary>
        /// 設定値のバージョンアップに合わせてインスタンスの値を変換する
        /// </summary>
        /// <param name="version">設定値のバージョン</param>
        public void Convert(float version)
        {
            // Version conversion is done entirely by the items, and a null item list is skipped.
            var linkList = this.ColumnTypeItems;
            if (linkList != null)
            {
                foreach (var item in linkList)
                {
                    item.Convert(version);
                }
            }
        }

        /// <summary>
        /// 2022互換に変換する
        /// </summary>
        public void DownConvertTo2022()
        {
            // Only the items are down-converted, and the board-level fields are left as they are.
            var linkList = this.ColumnTypeItems;
            if (linkList != null)
            {
                foreach (var item in linkList)
                {
                    item.DownConvertTo2022();
                }
            }
        }

        /// <summary>
        /// 2024互換に変換する
        /// </summary>
        public void DownConvertTo2024()
        {
            // As with the 2022 down-conversion, each item handles itself and a null list is
            // skipped.
            var linkList = this.ColumnTypeItems;
            if (linkList != null)
            {
                foreach (var item in linkList)
                {
                    item.DownConvertTo2024();
                }
            }
        }

        /// <summary>
        /// [自動作図専用] その時の設定を使用してインスタンスを生成する
        /// </summary>
        /// <param name="sheetName">シート名</param>
        /// <param name="rowCount">主要部分行数</param>
        /// <param name="primColumnCount">主要部分列数</param>
        /// <param name="columnCount">主要部分の最大列数</param>
        /// <param name="boardTypeInfo">電気盤の自動作図で使用する電気的要素種別情報</param>
        /// <returns>その時の設定を使用してインスタンスを生成する</returns>
        public static DataLinkElBoardLink CreateInstanceForAutomated(string sheetName, int rowCount, int primColumnCount, int columnCount, ElectricBoardTypeSettingTypeInfo boardTypeInfo)
        {
            // The output starts at row 0, column 1 of the given sheet.
            var cellAddress = new DataLinkCellAddress();
            cellAddress.SheetName = sheetName;
            cellAddress.Row = 0;
            cellAddress.Column = 1;

            var cellRange = new DataLinkCellRange();
            cellRange.LeftTopCell = cellAddress;
            cellRange.RowCount = rowCount;
            // The width adds four to the primary and secondary column counts; for example
            // primColumnCount 3 and columnCount 5 give 12 columns.
            cellRange.ColumnCount = primColumnCount + columnCount + 4;

            var elBoardLinkItems = new List<DataLinkElBoardLinkItem>();

            //  親回路直下
            var parentMainLineItem = new DataLinkElBoardLinkItem();
            // The parent-main-line item always takes index 0, which GetParentMainLineColumnItem
            // later finds by its flag.
            parentMainLineItem.Index = 0;
            parentMainLineItem.ParentMainLine = true;
            elBoardLinkItems.Add(parentMainLineItem);

            // Every item added after this takes the next index, so indices follow the order of the
            // list.
            var nextIndex = parentMainLineItem.Index + 1;

            // Three preset primary items always follow the parent item, at indices 1, 2 and 3.
            var primaryPresetTypes = new[]
            {
                DataLinkElBoardPrimaryItemType.PowerSupplyType,
                DataLinkElBoardPrimaryItemType.Phase,
                DataLinkElBoardPrimaryItemType.Voltage,
            };

            for (var i = 0; i < primaryPresetTypes.Length; i++)
            {
                var presetType = primaryPresetTypes[i];
                var presetItem = new DataLinkElBoardLinkItem();
                presetItem.PrimaryItemType = presetType;
                presetItem.Index = nextIndex++;
                elBoardLinkItems.Add(presetItem);
            }

            //  一次要素
            var primaryItemIndex = 0;
            // At most primColumnCount primary items are taken, in list order; for example six
            // items with primColumnCount 4 add four items at indices 4 to 7.
            foreach (var boardPrimaryItem in boardTypeInfo.PrimaryItemList)
            {
                if (primaryItemIndex >= primColumnCount)
                {
                    break;
                }

                var secondItem = new DataLinkElBoardLinkItem();
                secondItem.SetElBoardTypeInfo(boardPrimaryItem);
                secondItem.Index = nextIndex++;
                elBoardLinkItems.Add(secondItem);

                primaryItemIndex++;
            }

            //  二次要素
            var infoIndex = 0;
            var measureItemIndex = -1;
            // Secondary items are capped at columnCount and numbered right after the primary
            // items.
            foreach (var boardSecondaryItem in boardTypeInfo.GetDataLinkAutomateSecondaryItemList())
            {
                if (infoIndex >= columnCount)
                {
                    break;
                }

                var linkItem = new DataLinkElBoardLinkItem();
                //  系統図の一部に配置対象となっていない系統図も
                //  まとめて図の一部とみなして配置する
                //  （全体が同じ系統図を対象に親回路側の配線は行われる）
                if(boardSecondaryItem.ItemType == ElectricBoardTypeSettingSecondaryItemType.CombinedSystemDiagram)
                {
                    linkItem.CombinedSystemDiagram = true;
                }
                else
                {
                    linkItem.SetElBoardTypeInfo(boardSecondaryItem);
                }
                linkItem.Index = nextIndex++;
                elBoardLinkItems.Add(linkItem);

                // Only the first summable secondary item is recorded, and later summable items do
                // not move the sum title; the case list matches IsSumAvailableItem.
                if (measureItemIndex < 0)
                {
                    switch (boardSecondaryItem.ItemType)
                    {
                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kVA:
                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_VA:
                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kW:
                        case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_W:
                        case ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum_A:
                        case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum_A:
                        case ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum_kA:
                        case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum_kA:
                            // infoIndex is the zero-based position among the secondary items
                            // added, not the overall item index.
                            measureItemIndex = infoIndex;
                            break;
                    }
                }

                infoIndex++;
            }

            //  集計タイトル位置
            var sumTitleColumnOffset = 1;
            if (measureItemIndex >= 0)
            {
                // For example, a summable item at secondary position 2 with primColumnCount 4
                // gives 2 + 4 + 2 = 8.
                sumTitleColumnOffset = measureItemIndex + primColumnCount + 2;
            }

            var result = new DataLinkElBoardLink();
            result.OrderByElBoard = true;
            // Summing is switched on only when a summable column exists, while Subtotal and the
            // blank-row counts keep their constructor defaults.
            result.Sum = (measureItemIndex >= 0);
            result.SumTitle = "合計";
            result.SumTitleColumnOffset = sumTitleColumnOffset;
            // The default range from the constructor is replaced by the range built above.
            result.Range = cellRange;
            // Both the name and the ID are set, so HasSettingFrom2020 is true and Read will not
            // fall back to the legacy keys after a round trip.
            result.BoardType = boardTypeInfo.TypeName;
            result.BoardTypeID = boardTypeInfo.TypeId;
            result.ColumnTypeItems = elBoardLinkItems;

            return result;
        }

        /// <summary>
        /// 指定の二次要素種別が集計対象かどうかを取得する
        /// </summary>
        /// <param name="type">確認対象の種別</param>
        /// <returns>true：集計対象、false：集計対象外</returns>
        public static bool IsSumAvailableItem(ElectricBoardTypeSettingSecondaryItemType type)
        {
            // The same types as the sum-title search in CreateInstanceForAutomated count as
            // summable, and every other type returns false.
            switch(type)
            {
                case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kVA:
                case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_VA:
                case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kW:
                case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_W:
                case ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum_A:
                case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum_A:
                case ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum_kA:
                case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum_kA:
                    return true;
            }

            return false;
        }
    }
}
