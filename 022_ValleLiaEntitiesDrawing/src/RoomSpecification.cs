/*
 * Keeps a drawing's room specification as a database entity. It holds settings, hand-entered data
 * and aggregate data, plus per-classification lists of floor-and-room key pairs and parts-code
 * lookups, and a cache of value lists keyed by classification name. Getters hand out clones or
 * fresh lists. Most setters call base.Backup before changing anything, and the settings and data
 * setters then mirror the new content into the owning Database. Read and Write persist the state
 * under the tag prefixes "RSS.", "RSD.", "RSAD.", "FRKL." and "PC.". The add, remove and restore
 * database events push settings and data into the Database and refresh the room specification
 * panel when one exists.
 */
#region Imports

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

using System;
using System.Collections.Generic;
using System.Resources;

#endregion

namespace ValleLia.Entities.Drawing
{
    /// <summary>
    /// The key-list and parts-code methods address their lists by an integer classification index,
    /// while the value-list cache is addressed by classification name.
    /// </summary>
    [Serializable()]
    public class RoomSpecification : SystemEntity  // 部屋仕様書
    {
        #region Fields

        /// <summary>
        /// GetRoomSpecificationValue looks up the setting for a classification here to learn which
        /// titles mean floor and room. Its content is mirrored into
        /// Database.RoomSpecificationSettings on set, add and restore.
        /// </summary>
        private RoomSpecificationSettings roomSpecificationSettings;                              // 部屋仕様書設定
        /// <summary>
        /// Hand-entered values keyed by classification, floor, room and title. SetParameter with a
        /// "RoomSpecification_" name writes here and into the Database's copy in the same step.
        /// </summary>
        private RoomSpecificationData roomSpecificationData;                                      // 部屋仕様書データ
        /// <summary>
        /// Equipment and room aggregate values read by GetRoomSpecificationValue. Unlike settings
        /// and data, this class never copies it into the Database.
        /// </summary>
        private RoomSpecificationAggregateData roomSpecificationAggregateData;                    // 部屋仕様書の集計表データ
        /// <summary>
        /// The outer index is the classification index and each inner list holds that
        /// classification's key pairs. Write stores the pair at [i][j] under the tag prefix
        /// "FRKL.i.j.".
        /// </summary>
        private List<List<FloorAndRoomKeyPair>> floorAndRoomKeyList;                              // 階室キーリスト
        /// <summary>
        /// One lookup per classification index, mapping a floor-and-room key pair to its parts code
        /// strings. These lookups are persisted under "PC." tags.
        /// </summary>
        private List<Lookup<FloorAndRoomKeyPair, string>> partsCodeList;                          // 設備部品コード引きリスト
        /// <summary>
        /// Filled only through SetFloorAndRoomValueListNoBackup. Read and Write do not persist it,
        /// but Copy does carry it over, and RestoreToDatabaseEvent uses it to refill the panel
        /// grid.
        /// </summary>
        private Dictionary<string, FloorAndRoomValueList> floorAndRoomValueListOfAllClassifications;  // 全分類の階室データリスト
        private const string Separator = "\u001F";

        #endregion

        #region Constructors

        /// <summary>
        /// Every field starts as an empty object rather than null. Copy, Read and the getters call
        /// straight into these objects, and Copy fills the existing objects instead of replacing
        /// them.
        /// </summary>
        public RoomSpecification()
        {
            roomSpecificationSettings = new RoomSpecificationSettings();
            roomSpecificationData = new RoomSpecificationData();
            roomSpecificationAggregateData = new RoomSpecificationAggregateData();
            floorAndRoomKeyList = new List<List<FloorAndRoomKeyPair>>();
            partsCodeList = new List<Lookup<FloorAndRoomKeyPair, string>>();
            floorAndRoomValueListOfAllClassifications = new Dictionary<string, FloorAndRoomValueList>();
        }

        #endregion

        #region Getter and Setter

        // 部屋仕様書設定の取得
        public RoomSpecificationSettings GetRoomSpecificationSettings()
        {
            // The caller gets a clone, so editing it does not change this entity. Changes take
            // effect only when passed back through SetRoomSpecificationSettings.
            RoomSpecificationSettings settings = roomSpecificationSettings.Clone();

            // GC.KeepAlive keeps this instance reachable up to this point; the same call closes
            // most methods below.
            GC.KeepAlive(this);
            return settings;
        }

        // 部屋仕様書データの取得
        public RoomSpecificationData GetRoomSpecificationData()
        {
            RoomSpecificationData data = roomSpecificationData.Clone();

            GC.KeepAlive(this);
            return data;
        }

        // 部屋仕様書の集計表データの取得
        public RoomSpecificationAggregateData GetRoomSpecificationAggregateData()
        {
            RoomSpecificationAggregateData data = roomSpecificationAggregateData.Clone();

            GC.KeepAlive(this);
            return data;
        }

        // 全分類の階室キーリストの取得
        public List<List<FloorAndRoomKeyPair>> GetFloorAndRoomKeyListOfAllClassifications()
        {
            // Both the outer and inner lists are new and every key pair is cloned, so nothing the
            // caller does to the result reaches the stored lists.
            List<List<FloorAndRoomKeyPair>> list = new List<List<FloorAndRoomKeyPair>>();

            foreach (List<FloorAndRoomKeyPair> keyList in this.floorAndRoomKeyList)
            {
                List<FloorAndRoomKeyPair> copy = new List<FloorAndRoomKeyPair>();
                foreach (FloorAndRoomKeyPair item in keyList)
                {
                    copy.Add(item.Clone());
                }
                list.Add(copy);
            }

            GC.KeepAlive(this);
            return list;
        }

        // 部屋仕様書設定の設定
        public void SetRoomSpecificationSettings(RoomSpecificationSettings settings)
        {
            // When the settings are equal, the method returns without taking a backup or touching
            // the Database.
            if (this.roomSpecificationSettings.Equals(settings))
            {
                GC.KeepAlive(this);
                return;
            }

            // Backup runs while the field still holds the old settings, before Copy overwrites
            // them.
            base.Backup();
            // The caller's object is copied into the existing field object; the field reference
            // itself is not replaced.
            this.roomSpecificationSettings.Copy(settings);

            // The local is the same reference as the field, so no extra copy is made here. The
            // Database's own settings object is then filled from it, so the entity and the
            // Database end up with matching content.
            RoomSpecificationSettings shallowCopy = this.roomSpecificationSettings;
            this.Database.RoomSpecificationSettings.Copy(shallowCopy);

            GC.KeepAlive(this);
            return;
        }

        // 部屋仕様書データの設定
        public void SetRoomSpecificationData(RoomSpecificationData data)
        {
            // This follows the same pattern as the settings setter: an equal value returns early,
            // otherwise the method backs up, copies in place and mirrors into
            // Database.RoomSpecificationData.
            if (this.roomSpecificationData.Equals(data))
            {
                GC.KeepAlive(this);
                return;
            }

            base.Backup();
            this.roomSpecificationData.Copy(data);

            RoomSpecificationData shallowCopy = this.roomSpecificationData;
            this.Database.RoomSpecificationData.Copy(shallowCopy);

            GC.KeepAlive(this);
            return;
        }

        // 部屋仕様書の集計表データの設定
        public void SetRoomSpecificationAggregateData(RoomSpecificationAggregateData data)
        {
            // Equal aggregate data returns early without a backup. Otherwise the data is backed up
            // and copied, and no Database mirror follows.
            if (this.roomSpecificationAggregateData.Equals(data))
            {
                GC.KeepAlive(this);
                return;
            }

            base.Backup();
            this.roomSpecificationAggregateData.Copy(data);

            GC.KeepAlive(this);
            return;
        }

        // 全分類の階室キーリストの設定
        public void SetFloorAndRoomKeyListOfAllClassifications(List<List<FloorAndRoomKeyPair>> list)
        {
            // A list that matches the current one pair by pair, in the same order, returns without
            // a backup.
            if (this.IsAllFloorAndRoomKeyEquals(list))
            {
                return;
            }

            base.Backup();
            // The caller's list object itself is stored, so later changes the caller makes to it
            // are seen by this entity.
            this.floorAndRoomKeyList = list;

            return;
        }

        /// <summary>
        /// 階室キーリストの追加
        /// </summary>
        /// <param name="keyPairList">階室ペアリスト</param>
        public void AddFloorAndRoomKeyList(List<FloorAndRoomKeyPair> keyPairList)
        {
            // The appended list takes index Count-1, which is the classification index the other
            // key-list methods use to reach it.
            base.Backup();
            this.floorAndRoomKeyList.Add(keyPairList);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 階室キーリストの取得
        /// </summary>
        /// <param name="classificationIndex">分類インデックス</param>
        public List<FloorAndRoomKeyPair> GetFloorAndRoomKeyList(int classificationIndex)
        {
            // An index outside 0..Count-1 returns null instead of throwing, so callers must check
            // for null.
            if (classificationIndex >= 0 && classificationIndex < this.floorAndRoomKeyList.Count)
            {
                List<FloorAndRoomKeyPair> copy = new List<FloorAndRoomKeyPair>();
                foreach (FloorAndRoomKeyPair keyPair in floorAndRoomKeyList[classificationIndex])
                {
                    // The list is new, but it holds the same key pair objects as the stored list.
                    // GetFloorAndRoomKeyListOfAllClassifications, by contrast, clones each pair.
                    copy.Add(keyPair);
                }

                GC.KeepAlive(this);
                return copy;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 階室キーリストの設定
        /// </summary>
        /// <param name="classificationIndex">分類インデックス</param>
        /// <param name="keyPairList">階室キーリスト</param>
        public void SetFloorAndRoomKeyList(int classificationIndex, List<FloorAndRoomKeyPair> keyPairList)
        {
            // Only an existing index is replaced. An out-of-range index does nothing and takes no
            // backup.
            if (0 <= classificationIndex && classificationIndex < this.floorAndRoomKeyList.Count)
            {
                base.Backup();
                this.floorAndRoomKeyList[classificationIndex] = keyPairList;

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        // 階室キーリストの挿入
        public void InsertFloorAndRoomKeyList(int classificationIndex, List<FloorAndRoomKeyPair> keyPairList)
        {
            // The upper bound is inclusive, so an index equal to Count appends. For example, with
            // three lists, index 3 adds a fourth, while index 4 is ignored without a backup.
            if (0 <= classificationIndex && classificationIndex <= this.floorAndRoomKeyList.Count)
            {
                base.Backup();
                this.floorAndRoomKeyList.Insert(classificationIndex, keyPairList);

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        // 階室キーリストの削除
        public void RemoveFloorAndRoomKeyList(int classificationIndex)
        {
            // Removing an entry shifts every later classification down one index in this list.
            // partsCodeList is not shifted with it.
            if (classificationIndex >= 0 && classificationIndex < this.floorAndRoomKeyList.Count)
            {
                base.Backup();
                this.floorAndRoomKeyList.RemoveAt(classificationIndex);

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        // 設備部品コードリストの追加
        public void AddPartsCodes(Lookup<FloorAndRoomKeyPair, string> partsCodes)
        {
            // The lookup is stored as given and becomes reachable at index Count-1.
            base.Backup();
            this.partsCodeList.Add(partsCodes);

            GC.KeepAlive(this);
        }

        // 設備部品コードリストの取得
        public Lookup<FloorAndRoomKeyPair, string> GetPartsCodes(int classificationIndex)
        {
            // The caller gets a new Lookup built from the stored one; an out-of-range index
            // returns null.
            if (0 <= classificationIndex && classificationIndex < this.partsCodeList.Count)
            {
                Lookup<FloorAndRoomKeyPair, string> copy = new Lookup<FloorAndRoomKeyPair, string>(partsCodeList[classificationIndex]);

                GC.KeepAlive(this);
                return copy;
            }

            GC.KeepAlive(this);
            return null;
        }

        // 設備部品コードリストの設定
        public void SetPartsCodes(int classificationIndex, Lookup<FloorAndRoomKeyPair, string> partsCodes)
        {
            // An out-of-range index is ignored without a backup; otherwise the stored lookup is
            // replaced by the caller's object.
            if (0 <= classificationIndex && classificationIndex < this.partsCodeList.Count)
            {
                base.Backup();
                this.partsCodeList[classificationIndex] = partsCodes;

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        // 設備部品コードリストの挿入
        public void InsertPartsCodes(int classificationIndex, Lookup<FloorAndRoomKeyPair, string> partsCodes)
        {
            // As with the key lists, an index equal to Count appends.
            if (0 <= classificationIndex && classificationIndex <= this.partsCodeList.Count)
            {
                base.Backup();
                this.partsCodeList.Insert(classificationIndex, partsCodes);

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        // 設備部品コードリストの削除
        public void RemovePartsCodes(int classificationIndex)
        {
            // Removing an entry shifts later parts-code lookups down one index.
            if (0 <= classificationIndex && classificationIndex < this.partsCodeList.Count)
            {
                base.Backup();
                this.partsCodeList.RemoveAt(classificationIndex);

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        // 分類の階室値リストの設定
        public void SetFloorAndRoomValueListNoBackup(string classification, FloorAndRoomValueList list)
        {
            // Indexer assignment adds a new classification entry or replaces an existing one. No
            // backup is taken, and Write does not persist the cache.
            this.floorAndRoomValueListOfAllClassifications[classification] = list;

            GC.KeepAlive(this);
        }

        // 分類の階室値リストの取得
        public bool TryGetFloorAndRoomValueList(string classification, ref FloorAndRoomValueList list)
        {
            // An unknown classification returns false and leaves the caller's list untouched.
            if (this.floorAndRoomValueListOfAllClassifications.ContainsKey(classification) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The caller's variable receives a new list of cloned values, so edits do not reach
            // the cache.
            list = new FloorAndRoomValueList();
            foreach (FloorAndRoomValue value in this.floorAndRoomValueListOfAllClassifications[classification])
            {
                list.Add(value.Clone());
            }

            GC.KeepAlive(this);
            return true;
        }

        // 部屋仕様書の値の取得
        public string GetRoomSpecificationValue(RoomSpecificationValueKey valueKey)
        {
            string value = null;

            // A null key returns null before any lookup.
            if (valueKey == null)
            {
                return null;
            }

            // A classification with no setting returns null, because its floor and room titles are
            // needed further down.
            RoomSpecificationSetting setting =
                this.roomSpecificationSettings.GetSetting(valueKey.Classification);

            if (setting == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            value = System.String.Empty;
            // Value lookup order: an equipment value from the aggregate data is tried for any row.
            // For row 0 only, the hand-entered value is tried next, then the automatically
            // computed room value, each only if nothing has been found yet.
            bool success = false;

            // 設備データ
            if (this.roomSpecificationAggregateData.TryGetEquipmentValue(valueKey.Classification,
                valueKey.Floor,
                valueKey.Room,
                valueKey.Title,
                valueKey.RowIndex,
                ref value))
            {
                success = true;
            }

            // Rows other than 0 can only be answered by the equipment value.
            if (valueKey.RowIndex == 0)
            {
                // 手入力
                if (success == false &&
                    this.roomSpecificationData.TryGetValue(valueKey.Classification,
                    valueKey.Floor,
                    valueKey.Room,
                    valueKey.Title,
                    ref value))
                {
                    success = true;
                }
                // 自動計算
                else if (success == false &&
                    this.roomSpecificationAggregateData.TryGetRoomValue(valueKey.Classification,
                    valueKey.Floor,
                    valueKey.Room,
                    valueKey.Title,
                    ref value))
                {
                    success = true;
                }

                // 仕様書のタイトルが"階"
                string title = setting.RoomItemList[(int)RoomItemIndex.Floor].Title;
                // The floor and room title checks run after the earlier lookups and override their
                // result. For example, if the title equals the setting's floor title and the key's
                // Floor is "3F", the method returns "3F" even when a hand-entered value exists.
                if (valueKey.Title == title)
                {
                    value = valueKey.Floor;
                    success = true;
                }
                // 仕様書のタイトルが"室"
                else if (valueKey.Title ==
                    setting.RoomItemList[(int)RoomItemIndex.RoomValue].Title)
                {
                    value = valueKey.Room;
                    success = true;
                }
            }

            // When no source succeeded, the method returns null rather than the empty string that
            // value was initialised to.
            if (success == false)
            {
                GC.KeepAlive(this);
                return null;
            }

            return value;
        }

        #endregion

        #region Object Methods : Other

        /// <summary>
        /// 部屋仕様書のExcelファイル（最初のシート：１行目が項目名、「フロア名」「部屋名」の列で室を決める）
        /// から階・室ごとの値を読む。読めないファイルは空。excludeTitle が null でなければ、読んだ項目名のうち
        /// 部屋の値として取り込めないもの（キー項目：グループ、フロア名、部屋名、機器番号）を足す。
        /// </summary>
        public static RoomSpecificationData.RoomSpecificationProperties GetRoomSpecificationPropertiesFromExcel(string excelPath, List<string> excludeTitle)
        {
            RoomSpecificationData.RoomSpecificationProperties properties = new RoomSpecificationData.RoomSpecificationProperties();
            // A null, empty or nonexistent path returns an empty object without showing any
            // message.
            if (string.IsNullOrEmpty(excelPath) || !System.IO.File.Exists(excelPath))
            {
                return properties;
            }
            try
            {
                // A load failure is reported through Message.Error as the file name and the
                // exception message. A new empty object is returned, so nothing from the partial
                // load is handed back.
                properties.LoadFromExcel(excelPath);
            }
            catch (Exception ex)
            {
                ValleLia.Application.Message.Error(System.IO.Path.GetFileName(excelPath) + " : " + ex.Message);
                return new RoomSpecificationData.RoomSpecificationProperties();
            }
            if (excludeTitle != null)
            {
                // This setting serves only as a list of key item titles: AddKeyItems fills it and
                // ExistItem tests each title read from the file.
                RoomSpecificationSetting keySetting = new RoomSpecificationSetting();
                keySetting.AddKeyItems();
                foreach (RoomSpecificationData.PropertyData propertyData in properties.Values)
                {
                    foreach (string title in propertyData.Keys)
                    {
                        // excludeTitle is changed in place, and the Contains check keeps each
                        // title from being added twice.
                        if (keySetting.ExistItem(title) && !excludeTitle.Contains(title))
                        {
                            excludeTitle.Add(title);
                        }
                    }
                }
            }
            return properties;
        }

        // 全分類の階室キーリストの比較
        private bool IsAllFloorAndRoomKeyEquals(List<List<FloorAndRoomKeyPair>> source)
        {
            // Lists of different lengths differ at once.
            if (this.floorAndRoomKeyList.Count != source.Count)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Pairs are compared with Equals position by position, so the same pairs in a
            // different order count as a change and lead to a backup.
            for (int i = 0; i < this.floorAndRoomKeyList.Count; i++)
            {
                List<FloorAndRoomKeyPair> src = this.floorAndRoomKeyList[i];

                if (src.Count != source[i].Count)
                {
                    return false;
                }

                for (int j = 0; j < src.Count; j++)
                {
                    if (src[j].Equals(source[i][j]) == false)
                    {
                        return false;
                    }
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        #endregion

        #region DbEntity

        // エンティティ情報文字列の取得
        public override string EntityType
        {
            get { return "Drawing.RoomSpecification.RoomSpecification"; }
        }
        
        // 自身のディープコピー
        public override DbEntity Clone()
        {
            // The new entity is filled through Copy, so it shares no key lists, lookups or value
            // lists with this one.
            RoomSpecification roomSpecification = new RoomSpecification();
            roomSpecification.Copy(this);

            return roomSpecification;
        }

        // ディープコピー
        public override void Copy(DbEntity sourceEntity)
        {
            // Base state is copied first. If the source is not a RoomSpecification, only the base
            // state is copied.
            base.Copy(sourceEntity);

            RoomSpecification src = sourceEntity as RoomSpecification;
            if (src != null)
            {
                this.roomSpecificationSettings.Copy(src.roomSpecificationSettings);
                this.roomSpecificationData.Copy(src.roomSpecificationData);
                this.roomSpecificationAggregateData.Copy(src.roomSpecificationAggregateData);

                // The key lists are cleared before refilling so no old classification survives.
                // Every pair is cloned into new inner lists.
                this.floorAndRoomKeyList.Clear();
                foreach (List<FloorAndRoomKeyPair> outerList in src.floorAndRoomKeyList)
                {
                    List<FloorAndRoomKeyPair> innerList = new List<FloorAndRoomKeyPair>();

                    foreach (FloorAndRoomKeyPair item in outerList)
                    {
                        innerList.Add(item.Clone());
                    }

                    this.floorAndRoomKeyList.Add(innerList);
                }

                // Each lookup is rebuilt as a new Lookup built from the source lookup.
                this.partsCodeList.Clear();
                foreach (Lookup<FloorAndRoomKeyPair, string> item in src.partsCodeList)
                {
                    this.partsCodeList.Add(new Lookup<FloorAndRoomKeyPair, string>(item));
                }

                // Cached value lists are cloned per classification name, replacing the previous
                // cache completely.
                this.floorAndRoomValueListOfAllClassifications.Clear();
                foreach (string classification in src.floorAndRoomValueListOfAllClassifications.Keys)
                {
                    this.floorAndRoomValueListOfAllClassifications[classification] =
                        src.floorAndRoomValueListOfAllClassifications[classification].Clone();
                }
            }

            GC.KeepAlive(this);
        }

        // 入力処理
        public override void Read(DictionaryReader reader)
        {
            // The read order and tag prefixes must match Write: base, the three sub-objects, then
            // "FRKL." and "PC.".
            base.Read(reader);

            this.roomSpecificationSettings.Read(reader, "RSS.");
            this.roomSpecificationData.Read(reader, "RSD.");
            this.roomSpecificationAggregateData.Read(reader, "RSAD.");

            // 階室キーリスト
            this.floorAndRoomKeyList.Clear();
            int floorAndRoomKeyListCount = 0;
            // The counts start at 0, so if ReadInt32 leaves them unchanged, the loops read
            // nothing.
            reader.ReadInt32("FRKL.Count", ref floorAndRoomKeyListCount);
            for (int i = 0; i < floorAndRoomKeyListCount; i++)
            {
                string tag1 = "FRKL." + i.ToString() + ".";
                int outerCount = 0;
                reader.ReadInt32(tag1 + "Count", ref outerCount);
                List<FloorAndRoomKeyPair> innerList = new List<FloorAndRoomKeyPair>();
                for (int j = 0; j < outerCount; j++)
                {
                    FloorAndRoomKeyPair keyPair = new FloorAndRoomKeyPair();
                    string tag2 = j.ToString() + ".";
                    // The tag for pair j of classification i is "FRKL.i.j."; for example, the
                    // third pair of the second classification reads under "FRKL.1.2.".
                    keyPair.Read(reader, tag1 + tag2);
                    innerList.Add(keyPair);
                }
                this.floorAndRoomKeyList.Add(innerList);
            }

            // 設備部品コードリスト
            this.partsCodeList.Clear();
            int partsCodeListCount = 0;
            reader.ReadInt32("PC.Count", ref partsCodeListCount);
            for (int i = 0; i < partsCodeListCount; i++)
            {
                // The layout is: "PC.i.Count" holds the group count; group j stores its key under
                // "PC.i.j.", its code count under "PC.i.j.Count", and codes under "PC.i.j.k". For
                // example, group 1 of lookup 0 with two codes uses "PC.0.1.0" and "PC.0.1.1".
                Lookup<FloorAndRoomKeyPair, string> partsCodes = new Lookup<FloorAndRoomKeyPair, string>();
                string tag1 = "PC." + i.ToString() + ".";
                int outerCount = 0;
                reader.ReadInt32(tag1 + "Count", ref outerCount);
                for (int j = 0; j < outerCount; j++)
                {
                    string tag2 = j.ToString() + ".";
                    FloorAndRoomKeyPair key = new FloorAndRoomKeyPair();
                    key.Read(reader, tag1 + tag2);
                    int innerCount = 0;
                    reader.ReadInt32(tag1 + tag2 + "Count", ref innerCount);
                    for (int k = 0; k < innerCount; k++)
                    {
                        string value = null;
                        // A code whose read fails is skipped, so a group can end up with fewer
                        // codes than its stored count.
                        if (reader.ReadString(tag1 + tag2 + k.ToString(), ref value))
                        {
                            partsCodes.Add(key, value);
                        }
                    }
                }
                partsCodeList.Add(partsCodes);
            }

            GC.KeepAlive(this);
        }

        // 出力処理
        public override void Write(DictionaryWriter writer)
        {
            // floorAndRoomValueListOfAllClassifications is not written, so after Read the cache is
            // empty until filled again.
            base.Write(writer);

            this.roomSpecificationSettings.Write(writer, "RSS.");
            this.roomSpecificationData.Write(writer, "RSD.");
            this.roomSpecificationAggregateData.Write(writer, "RSAD.");

            // 階室キーリスト
            writer.WriteInt32("FRKL.Count", this.floorAndRoomKeyList.Count);
            for (int i = 0; i < this.floorAndRoomKeyList.Count; i++)
            {
                string tag1 = "FRKL." + i.ToString() + ".";
                writer.WriteInt32(tag1 + "Count", this.floorAndRoomKeyList[i].Count);
                for (int j = 0; j < this.floorAndRoomKeyList[i].Count; j++)
                {
                    string tag2 = j.ToString() + ".";
                    this.floorAndRoomKeyList[i][j].Write(writer, tag1 + tag2);
                }
            }

            // 設備部品コードリスト
            writer.WriteInt32("PC.Count", this.partsCodeList.Count);
            for (int i = 0; i < this.partsCodeList.Count; i++)
            {
                Lookup<FloorAndRoomKeyPair, string> lookup = this.partsCodeList[i];
                string tag1 = "PC." + i.ToString() + ".";
                // Read treats this count as the number of key groups that follow.
                writer.WriteInt32(tag1 + "Count", lookup.Count);
                // The foreach over groups has no index, so j is counted by hand to build the
                // "PC.i.j." tags.
                int j = 0;
                foreach (LookupGroup<FloorAndRoomKeyPair, string> group in lookup)
                {
                    string tag2 = j.ToString() + ".";
                    group.Key.Write(writer, tag1 + tag2);
                    writer.WriteInt32(tag1 + tag2 + "Count", group.Count);
                    for (int k = 0; k < group.Count; k++)
                    {
                        writer.WriteString(tag1 + tag2 + k.ToString(), group[k]);
                    }
                    j++;
                }
            }

            GC.KeepAlive(this);
        }

        // 入力パラメータ
        public override bool GetParameter(string name, ref string value)
        {
            // SystemEntityクラスのパラメータを先に取得チェックする
            if (base.GetParameter(name, ref value))
            {
                return true;
            }

            // エンティティ別のパラメータ
            if (name.StartsWith("Value_"))
            {
                // The name after "Value_" is split on the U+001F separator into classification,
                // floor, room, title, row index and auto-unit flag, for example
                // "Value_A␟1F␟101␟Area␟0␟True" gives six parts. Blank fields are kept, so each
                // field stays at its position.
                name = name.Substring("Value_".Length);
                // The parameter name is split on U+001F with empty parts kept; a name with fewer
                // than six parts returns false.
                string[] substrs = name.Split(new string[] { "\u001F" },
                    StringSplitOptions.None);
                if (substrs.Length < 6)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                RoomSpecificationValueKey valueKey = new RoomSpecificationValueKey();
                valueKey.Classification = substrs[0];
                valueKey.Floor = substrs[1];
                valueKey.Room = substrs[2];
                valueKey.Title = substrs[3];
                valueKey.RowIndex = StringConvert.ToInt32(substrs[4]);
                // AutoUnit is true when the sixth field converts to true.
                byte b = StringConvert.ToBoolean(substrs[5]) ? (byte)1 : (byte)0;
                valueKey.AutoUnit = b == 1 ? true : false;
                // A manual unit is taken only when AutoUnit is false and there are exactly seven
                // parts. For example, "...␟False␟m2" sets ManualUnit to "m2", while eight parts
                // leave it unset.
                if (b == 0 && substrs.Length == 7)
                {
                    valueKey.ManualUnit = substrs[6];
                }

                // The value is resolved by the Database's Document rather than by this entity's
                // own GetRoomSpecificationValue. The method returns true even when the resolved
                // value is null.
                value = ((ValleLia.Tools.Document)this.Database.Document).GetRoomSpecificationValue(valueKey);

                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        // 出力パラメータ
        public override bool SetParameter(string name, string value)
        {
            // SystemEntityクラスのパラメータを先に取得チェックする
            if (base.SetParameter(name, value))
            {
                return true;
            }

            // エンティティ別のパラメータ
            if (name.StartsWith("RoomSpecification_"))
            {
                // The parts after the prefix are classification, floor, room and title; any parts
                // after the fourth are ignored.
                name = name.Substring("RoomSpecification_".Length);
                string[] substrs = name.Split(new string[]
                { "\u001F" },
                    StringSplitOptions.None);

                if (substrs.Length < 4)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                string srcValue = null;
                // The value is written only when no value is stored yet or the stored value
                // differs. An unchanged value returns true without a backup.
                if (this.roomSpecificationData.TryGetValue(substrs[0], substrs[1],
                    substrs[2], substrs[3], ref srcValue) == false ||
                    value != srcValue)
                {
                    base.Backup();
                    this.roomSpecificationData.SetValue(substrs[0], substrs[1],
                        substrs[2], substrs[3], value);

                    // The Database's data is updated with the same key and value, so it stays in
                    // step with this entity.
                    this.Database.RoomSpecificationData.SetValue(substrs[0], substrs[1],
                        substrs[2], substrs[3], value);
                }

                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        // データベース追加時のイベント処理
        public override void AddToDatabaseEvent(DatabaseEventArg arg)
        {
            // The settings and data are pushed into the Database. If a room specification panel
            // exists, its classification list and grid are then rebuilt from the Document.
            base.AddToDatabaseEvent(arg);

            // 部屋仕様書設定と部屋仕様書データをデータベースに展開する
            {
                RoomSpecificationSettings shallowCopy = this.roomSpecificationSettings;
                this.Database.RoomSpecificationSettings.Copy(shallowCopy);
            }

            {
                RoomSpecificationData shallowCopy = this.roomSpecificationData;
                this.Database.RoomSpecificationData.Copy(shallowCopy);
            }

            if (this.Database.RoomSpecificationPanel != null)
            {
                this.Database.RoomSpecificationPanel.Initialize(
                    this.Database.Document.GetAllRoomSpecificationClassificationsWithExternal());

                this.Database.RoomSpecificationPanel.InitializeDataGridView();
            }

            GC.KeepAlive(this);
        }

        // データベース削除時のイベント処理
        public override void RemoveToDatabaseEvent(DatabaseEventArg arg)
        {
            base.RemoveToDatabaseEvent(arg);

            // 部屋仕様書設定と部屋仕様書データをデータベースから削除する
            this.Database.RoomSpecificationSettings.Clear();
            this.Database.RoomSpecificationData.Clear();

            if (this.Database.RoomSpecificationPanel != null)
            {
                this.Database.RoomSpecificationPanel.Initialize(
                    new ValleLia.Drawing.RoomSpecificationPanel.ClassificationData[0]);
            }

            GC.KeepAlive(this);
        }

        // データベースに復帰時のイベント処理
        public override void RestoreToDatabaseEvent(DatabaseEventArg arg)
        {
            // This is the same push as AddToDatabaseEvent, followed by an attempt to show values
            // for the classification selected in the panel.
            base.RestoreToDatabaseEvent(arg);

            // 部屋仕様書設定と部屋仕様書データをデータベースに展開する
            {
                RoomSpecificationSettings shallowCopy = this.roomSpecificationSettings;
                this.Database.RoomSpecificationSettings.Copy(shallowCopy);
            }

            {
                RoomSpecificationData shallowCopy = this.roomSpecificationData;
                this.Database.RoomSpecificationData.Copy(shallowCopy);
            }

            if (this.Database.RoomSpecificationPanel != null)
            {
                this.Database.RoomSpecificationPanel.Initialize(
                    this.Database.Document.GetAllRoomSpecificationClassificationsWithExternal());
                this.Database.RoomSpecificationPanel.InitializeDataGridView();

                // The selection index is checked against the Database's settings count, so -1 or a
                // stale index falls through to the else branch.
                if (this.Database.RoomSpecificationPanel.ClassificationSelectedIndex >= 0 &&
                    this.Database.RoomSpecificationPanel.ClassificationSelectedIndex <
                    this.Database.RoomSpecificationSettings.Count)
                {
                    string classification =
                        this.Database.RoomSpecificationSettings[
                        this.Database.RoomSpecificationPanel.ClassificationSelectedIndex].
                        Classification;
                    // The grid is refreshed only when the cache holds a value list for that
                    // classification; otherwise the grid is left as InitializeDataGridView set it.
                    if (this.floorAndRoomValueListOfAllClassifications.ContainsKey(classification))
                    {
                        this.Database.RoomSpecificationPanel.UpdateDataGridView(
                            this.floorAndRoomValueListOfAllClassifications[classification]);
                    }
                }
                else
                {
                    //部屋仕様書パネルが開かれている場合、自動(計算)の値を
                    //表示したいので計算を実行して表示する。
                    FloorAndRoomValueList list =
                        this.Database.Document.CreateRoomSpecificationValueList();
                    // A null list from the Document leaves the grid as initialised.
                    if (list != null)
                    {
                        this.Database.RoomSpecificationPanel.UpdateDataGridView(list);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        #endregion
    }
}
