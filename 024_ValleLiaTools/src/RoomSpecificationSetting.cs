/*
 * Holds one room specification setting: a classification name, two ordered item lists (room items,
 * then equipment items), equipment flags, an equipment target, and a reference file name with a
 * relative-path flag. Items are found either by title or by one combined index in which room items
 * come before equipment items; AddRoomItem and AddEquipmentItem keep titles unique across both
 * lists. Save writes every field and item under keys built from a base key, together with each
 * item's class name, so that Load can rebuild the same subclasses; the two methods must keep the
 * same key layout. Clone and Copy deep-copy the items, Equals compares fields and items in list
 * order, and the reference-file helpers resolve the stored file name and classify it by its
 * suffix.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValleLia.Tools {
    /// <summary>
    /// 部屋仕様書設定情報
    /// </summary>
    public class RoomSpecificationSetting {
        /// <summary>
        /// 外部参照ファイルの種類
        /// </summary>
        public enum ReferenceFileType {
            /// <summary>
            /// 外部参照なし
            /// </summary>
            None = 0,
            /// <summary>
            /// 標準の部屋仕様書エクセル
            /// </summary>
            Excel = 1,
            /// <summary>
            /// BLoopからリレボリンクで出力したエクセル
            /// </summary>
            RebroLinkFromBLoop = 2
        }

        /// <summary>
        /// Stays null until it is set or until Load fills it from the provider.
        /// </summary>
        private string classification = null; // 区分名
        /// <summary>
        /// Room items come first in the combined index, in the title search and in GetAllTitles, so
        /// their order here is the order callers see.
        /// </summary>
        private List<RoomSpecificationRoomItem> roomItemList; // 部屋項目リスト
        /// <summary>
        /// Equipment items follow all room items in the combined index; an equipment item's title
        /// must not match any room item's title.
        /// </summary>
        private List<RoomSpecificationEquipmentItem> equipmentItemList; // 機器項目リスト

        /// <summary>
        /// A new instance starts with false here, but Load starts its local copy at true before
        /// reading the provider.
        /// </summary>
        private bool enableEquipment; // 機器として出力するか
        private bool autoCollectEquipment; // 機器を自動で収集するか
        /// <summary>
        /// Created once in the constructor and never reassigned, because Copy and Load update this
        /// same instance in place rather than replacing it.
        /// </summary>
        private RoomSpecificationEquipmentTarget equipmentTarget; // 機器集計対象

        /// <summary>
        /// Kept exactly as stored, relative or absolute; GetFullExcelPath resolves it only when
        /// isRelativePath is true.
        /// </summary>
        private string referenceFileName = null; // 参照Excelファイル名
        private bool isRelativePath = false; // 参照ExcelをCADファイルからの相対パスで参照するか

        /// <summary>
        /// Both lists and the equipment target are created here, so an instance never has a null
        /// list, even before Load runs.
        /// </summary>
        public RoomSpecificationSetting() {
            roomItemList = new List<RoomSpecificationRoomItem>();
            equipmentItemList = new List<RoomSpecificationEquipmentItem>();
            equipmentTarget = new RoomSpecificationEquipmentTarget();
        }

        #region プロパティ

        /// <summary>
        /// 区分名
        /// </summary>
        public string Classification {
            get { return classification; }
            set { classification = value; }
        }

        /// <summary>
        /// 部屋項目数(部屋項目と機器項目の合計)
        /// </summary>
        public int Count {
            // The total of both lists, which is the valid range of the indexer; for example, 3
            // room items and 2 equipment items give 5.
            get {
                int equipmentCount = equipmentItemList.Count;
                int itemCount = roomItemList.Count + equipmentCount;
                return itemCount;
            }
        }

        /// <summary>
        /// 項目を指定のインデックスで取得する(EquipmentItemListの前にRoomItemListで走査するため、それよりインデックスが大きな場合は機器項目リストから取得する)
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <returns>指定のインデックスの項目</returns>
        public RoomSpecificationItem this[int index] {
            // Maps one flat index onto the two lists. With 3 room items and 2 equipment items,
            // index 2 gives roomItemList[2], index 3 gives equipmentItemList[0], and index 5 or -1
            // gives null rather than an exception.
            get {
                if (index >= 0 && index < Count) {
                    if (index < roomItemList.Count) {
                        return roomItemList[index];
                    } else {
                        int equipmentIndex = index - roomItemList.Count;
                        return equipmentItemList[equipmentIndex];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 部屋項目リスト
        /// </summary>
        public List<RoomSpecificationRoomItem> RoomItemList {
            // Returns the live list, so callers can add items here without the title-uniqueness
            // check that AddRoomItem performs. DownConvertTo2025 swaps in a new list, after which
            // a reference obtained earlier no longer reflects this setting.
            get { return roomItemList; }
        }

        /// <summary>
        /// 機器項目リスト
        /// </summary>
        public List<RoomSpecificationEquipmentItem> EquipmentItemList {
            get { return equipmentItemList; }
        }

        /// <summary>
        /// 機器項目情報を有効にするかどうか
        /// </summary>
        public bool EnableEquipment {
            get { return enableEquipment; }
            set { enableEquipment = value; }
        }

        /// <summary>
        /// 対象サブレイアウト内の各部屋に配置されている機器を自動で収集するかどうか
        /// </summary>
        public bool AutoCollectEquipment {
            get { return autoCollectEquipment; }
            set { autoCollectEquipment = value; }
        }

        /// <summary>
        /// 機器情報集計対象（カテゴリ、属性）
        /// </summary>
        public RoomSpecificationEquipmentTarget EquipmentTarget {
            // There is no setter; changes go through this returned object, and Copy and Load
            // update it in place.
            get { return equipmentTarget; }
        }

        /// <summary>
        /// 参照Excelファイル名
        /// </summary>
        public string ReferenceFileName {
            get { return referenceFileName; }
            set { referenceFileName = value; }
        }

        /// <summary>
        /// 参照ExcelをCADファイルからの相対パスで参照するかどうか
        /// </summary>
        public bool IsRelativePath {
            get { return isRelativePath; }
            set { isRelativePath = value; }
        }
        #endregion
        #region 設定情報を保存、復元する

        /// <summary>
        /// 部屋仕様書設定情報を復元する
        /// </summary>
        /// <param name="baseKey">ベースキー</param>
        /// <param name="settings">設定プロバイダ</param>
        /// <returns>true:正常に復元できた</returns>
        public bool Load(string baseKey, SettingsProvider settings) {
            RoomSpecificationRoomItem roomItem;
            RoomSpecificationEquipmentItem equipmentItem;

            // Both lists are cleared first, so Load replaces the current items rather than adding
            // to them, even when the stored counts are zero.
            roomItemList.Clear();
            equipmentItemList.Clear();

            // 区分
            string value = "";
            string key = baseKey + ".Classification";
            // The local starts as an empty string and is passed by ref, so the classification
            // becomes whatever the provider leaves in that variable.
            settings.GetValue(key, ref value);
            classification = value;

            // 機器として計上するかのフラグ
            bool enableEquipment = true;
            // The local is set to true before the ref call, so this flag ends up true whenever the
            // provider leaves the variable unchanged.
            key = baseKey + ".EnableEquipment";
            settings.GetValue(key, ref enableEquipment);
            this.enableEquipment = enableEquipment;

            // 機器を自動収集するかのフラグ
            bool autoCollectEquipment = true;
            // Like EnableEquipment, this starts at true before the provider is read.
            key = baseKey + ".AutoCollectEquipment";
            settings.GetValue(key, ref autoCollectEquipment);
            this.autoCollectEquipment = autoCollectEquipment;

            // 参照するExcelファイル名
            string referencingExcelFileName = "";
            // This key name differs from the field name (ReferencingExcelFileName against
            // referenceFileName); Save writes the same key, so the two must be changed together.
            key = baseKey + ".ReferencingExcelFileName";
            settings.GetValue(key, ref referencingExcelFileName);
            this.referenceFileName = referencingExcelFileName;

            // 相対パス入力かどうかのフラグ
            bool isRelativePath = false;
            key = baseKey + ".IsRelativePath";
            settings.GetValue(key, ref isRelativePath);
            this.isRelativePath = isRelativePath;

            // The stored count decides how many numbered entries are read; if it reads as 0, no
            // room items are loaded.
            int roomItemListCount = 0;
            key = baseKey + ".RoomItemListCount";
            settings.GetValue(key, ref roomItemListCount);
            // The loop index i is the stored position, not the list position. If entry 1 of 3 is
            // skipped, stored entry 2 becomes roomItemList[1], and the next Save renumbers it as
            // entry 1.
            for (int i = 0; i < roomItemListCount; i++) {
                string type = "";
                key = baseKey + ".Item." + i.ToString() + ".Type";
                settings.GetValue(key, ref type);

                roomItem = null;
                // The match is on the exact class name that Save writes with GetType().Name, so
                // renaming one of these classes makes its saved entries unreadable. An unknown or
                // empty type leaves roomItem null.
                switch (type) {
                    case "RoomSpecificationRoomGroupItem":
                        roomItem = new RoomSpecificationRoomGroupItem();
                        break;
                    case "RoomSpecificationRoomTextItem":
                        roomItem = new RoomSpecificationRoomTextItem();
                        break;
                    case "RoomSpecificationRoomPropertyItem":
                        roomItem = new RoomSpecificationRoomPropertyItem();
                        break;
                    case "RoomSpecificationRoomCustomPropertyItem":
                        roomItem = new RoomSpecificationRoomCustomPropertyItem();
                        break;
                    case "RoomSpecificationRoomIfcInformationItem":
                        roomItem = new RoomSpecificationRoomIfcInformationItem();
                        break;
                    case "RoomSpecificationFormulaItem":
                        roomItem = new RoomSpecificationFormulaItem();
                        break;
                    case "RoomSpecificationConditionalExpressionItem":
                        roomItem = new RoomSpecificationConditionalExpressionItem();
                        break;
                }

                // An entry is added only when its type is known and its own Load returns true;
                // otherwise it is dropped without any error.
                if (null != roomItem && roomItem.Load(baseKey + ".Item." + i.ToString(), settings)) {
                    roomItemList.Add(roomItem);
                }
            }

            int equipmentItemListCount = 0;
            key = baseKey + ".EquipmentItemListCount";
            settings.GetValue(key, ref equipmentItemListCount);
            // The same scheme as the room items, but the entries are read under the separate
            // prefix ".EquipmentItem." so the two numbered ranges do not collide.
            for (int i = 0; i < equipmentItemListCount; i++) {
                string type = "";
                key = baseKey + ".EquipmentItem." + i.ToString() + ".Type";
                settings.GetValue(key, ref type);

                equipmentItem = null;
                // There are three recognised equipment classes; any other stored name is skipped,
                // just as for room items.
                switch (type) {
                    case "RoomSpecificationEquipmentPropertyItem":
                        equipmentItem = new RoomSpecificationEquipmentPropertyItem();
                        break;
                    case "RoomSpecificationEquipmentCustomPropertyItem":
                        equipmentItem = new RoomSpecificationEquipmentCustomPropertyItem();
                        break;
                    case "RoomSpecificationEquipmentPartsInfoItem":
                        equipmentItem = new RoomSpecificationEquipmentPartsInfoItem();
                        break;
                }

                if (null != equipmentItem && equipmentItem.Load(baseKey + ".EquipmentItem." + i.ToString(), settings)) {
                    equipmentItemList.Add(equipmentItem);
                }
            }

            // The key here is baseKey + "EquipmentTarget" with no valvavan separator, unlike every
            // other key in this class. Save uses the same form, so changing one side without the
            // other loses the equipment target on reload.
            equipmentTarget.Load(baseKey + "EquipmentTarget", settings);

            // The shown code never returns false, so callers cannot use the result to detect
            // missing or skipped entries.
            return true;
        }

        /// <summary>
        /// 部屋仕様書設定情報を保存する
        /// </summary>
        /// <param name="baseKey">ベースキー</param>
        /// <param name="settings">設定プロバイダ</param>
        public void Save(string baseKey, SettingsProvider settings) {
            // 区分
            string value = classification;
            // With baseKey "Spec" the keys are "Spec.Classification", "Spec.RoomItemListCount",
            // "Spec.Item.0.Type" and so on, which are the same strings Load builds.
            string key = baseKey + ".Classification";
            settings.SetValue(key, value);

            // 機器として出力するかどうかのフラグ
            bool isEnableEquipment = this.enableEquipment;
            key = baseKey + ".EnableEquipment";
            settings.SetValue(key, isEnableEquipment);

            // 機器を自動で収集するかどうかのフラグ
            bool isAutoCollectEquipment = this.autoCollectEquipment;
            key = baseKey + ".AutoCollectEquipment";
            settings.SetValue(key, isAutoCollectEquipment);

            // 参照Excelファイル名
            string referencingExcelFileName = this.referenceFileName;
            key = baseKey + ".ReferencingExcelFileName";
            settings.SetValue(key, referencingExcelFileName);

            // 相対パス入力かどうかのフラグ
            bool isRelativePath = this.isRelativePath;
            key = baseKey + ".IsRelativePath";
            settings.SetValue(key, isRelativePath);

            // 部屋項目数
            int roomItemListCount = roomItemList.Count;
            // The count is written before the items, and Load reads exactly this many numbered
            // entries, so each index from 0 to count-1 must be written below.
            key = baseKey + ".RoomItemListCount";
            settings.SetValue(key, roomItemListCount);
            int i = 0;
            foreach (RoomSpecificationRoomItem item in roomItemList) {
                // The runtime class name, not the declared type, is stored; Load's switch must
                // list this name or the item will be dropped on reload.
                string className = item.GetType().Name;
                key = baseKey + ".Item." + i.ToString() + ".Type";
                settings.SetValue(key, className);
                // Each item writes its own fields under "baseKey.Item.i", the same prefix Load
                // passes to the item's Load.
                item.Save(baseKey + ".Item." + i.ToString(), settings);
                i++;
            }

            // 機器項目数
            int equipmentItemListCount = equipmentItemList.Count;
            // Equipment items are numbered from 0 again under the ".EquipmentItem." prefix,
            // independently of the room items.
            key = baseKey + ".EquipmentItemListCount";
            settings.SetValue(key, equipmentItemListCount);
            i = 0;
            foreach (RoomSpecificationEquipmentItem item in equipmentItemList) {
                string className = item.GetType().Name;
                key = baseKey + ".EquipmentItem." + i.ToString() + ".Type";
                settings.SetValue(key, className);
                item.Save(baseKey + ".EquipmentItem." + i.ToString(), settings);
                i++;
            }

            // This must stay byte-for-byte identical to the key used in Load, including the
            // missing valvavan, or saved equipment targets will not be found.
            equipmentTarget.Save(baseKey + "EquipmentTarget", settings);
        }

        #endregion
        #region コピー
        /// <summary>
        /// 部屋仕様書設定情報のコピー
        /// </summary>
        /// <returns>部屋仕様書設定情報</returns>
        public RoomSpecificationSetting Clone() {
            // A fresh instance is filled through Copy, so Clone and Copy always produce the same
            // deep copy.
            RoomSpecificationSetting copy = new RoomSpecificationSetting();
            copy.Copy(this);
            return copy;
        }

        /// <summary>
        /// 部屋仕様書設定情報をコピーする
        /// </summary>
        /// <param name="source">コピー元</param>
        public void Copy(RoomSpecificationSetting source) {
            // The strings are shared references, which is harmless because strings are immutable;
            // the item lists below are copied element by element instead.
            this.classification = source.classification;
            this.enableEquipment = source.enableEquipment;
            this.autoCollectEquipment = source.autoCollectEquipment;
            this.referenceFileName = source.referenceFileName;
            this.isRelativePath = source.isRelativePath;

            // Each item is cloned rather than shared, so later edits to items of the copy do not
            // change the source.
            roomItemList.Clear();
            foreach (RoomSpecificationRoomItem item in source.roomItemList) {
                roomItemList.Add((RoomSpecificationRoomItem)item.Clone());
            }
            equipmentItemList.Clear();
            foreach (RoomSpecificationEquipmentItem item in source.equipmentItemList) {
                equipmentItemList.Add((RoomSpecificationEquipmentItem)item.Clone());
            }
            // The target is copied into the existing object rather than assigned, which keeps the
            // field bound to the instance this object created.
            equipmentTarget.Copy(source.equipmentTarget);
        }
        #endregion
        #region 比較、検索
        /// <summary>
        /// 比較を行う
        /// </summary>
        /// <param name="object">比較対象</param>
        /// <returns>true:等しい、false:等しくない</returns>
        public override bool Equals(object @object) {
            RoomSpecificationSetting other = @object as RoomSpecificationSetting;
            if (null == other) {
                return false;
            }

            return Equals(other);
        }

        /// <summary>
        /// 比較を行う
        /// </summary>
        /// <param name="source">比較対象</param>
        /// <returns>true:等しい、false:等しくない</returns>
        public bool Equals(RoomSpecificationSetting source) {
            // The string comparison is by value, so two null classifications count as equal, and
            // null and "" do not.
            if (classification != source.classification) { return false; }
            if (enableEquipment != source.enableEquipment) { return false; }
            if (autoCollectEquipment != source.autoCollectEquipment) { return false; }
            if (referenceFileName != source.referenceFileName) { return false; }
            if (isRelativePath != source.isRelativePath) { return false; }

            // 部屋項目リスト数と機器項目リスト数
            int sourceRoomItemListCount = source.roomItemList.Count;
            // The counts are checked first so that the loops below can index the source lists at
            // the same positions without going out of range.
            if (roomItemList.Count != sourceRoomItemListCount) { return false; }
            int sourceEquipmentItemListCount = source.equipmentItemList.Count;
            if (equipmentItemList.Count != sourceEquipmentItemListCount) { return false; }

            // The comparison is positional: the same items in a different order make the settings
            // unequal.
            for (int i = 0; i < roomItemList.Count; i++) {
                if (!roomItemList[i].Equals(source.roomItemList[i])) { return false; }
            }

            for (int i = 0; i < equipmentItemList.Count; i++) {
                if (!equipmentItemList[i].Equals(source.equipmentItemList[i])) { return false; }
            }

            if (!equipmentTarget.Equals(source.equipmentTarget)) { return false; }

            return true;
        }
        #endregion
        #region 配下の項目の編集
        /// <summary>
        /// 既定の部屋項目、既定の機器項目を追加する
        /// </summary>
        public void AddKeyItems() {
            // Each call goes through the title check, so calling this again on a setting that
            // already has these titles adds nothing.
            this.AddRoomItem(new RoomSpecificationRoomGroupItem("グループ"));
            this.AddRoomItem(new RoomSpecificationRoomPropertyItem("フロア名", RoomSpecificationRoomPropertyType.Floor));
            this.AddRoomItem(new RoomSpecificationRoomPropertyItem("部屋名", RoomSpecificationRoomPropertyType.RoomName));
            this.AddEquipmentItem(new RoomSpecificationEquipmentPropertyItem("機器番号", RoomSpecificationEquipmentPropertyType.PartsCode));
        }

        /// <summary>
        /// 部屋項目を追加する
        /// </summary>
        /// <param name="item">部屋項目</param>
        /// <returns>true:追加できた、false:追加できなかった</returns>
        public bool AddRoomItem(RoomSpecificationRoomItem item) {
            // A null item is rejected and the method returns false.
            if (null != item) {
                string title = item.Title;
                // GetItem searches both lists, so a room item whose title is already used by an
                // equipment item is refused as well, and the list is left unchanged.
                if (null == GetItem(title)) {
                    roomItemList.Add(item);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 機器項目を追加する
        /// </summary>
        /// <param name="item">機器項目</param>
        /// <returns>true:追加できた、false:追加できなかった</returns>
        public bool AddEquipmentItem(RoomSpecificationEquipmentItem item) {
            if (null != item) {
                string title = item.Title;
                // The same rule applies in the other direction: an equipment item cannot reuse a
                // room item's title.
                if (null == GetItem(title)) {
                    equipmentItemList.Add(item);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 部屋項目または機器項目を削除する
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <returns>true:見つかり削除できた、false:見つからなくて削除できなかった</returns>
        public bool RemoveItem(string title) {
            // Room items are searched first, and only the first match is removed; the method
            // returns as soon as one item is gone.
            for (int i = 0; i < roomItemList.Count; i++) {
                if (roomItemList[i].Title == title) {
                    roomItemList.RemoveAt(i);
                    return true;
                }
            }
            for (int i = 0; i < equipmentItemList.Count; i++) {
                if (equipmentItemList[i].Title == title) {
                    equipmentItemList.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }
        #endregion
        #region 配下の項目の検索
        /// <summary>
        /// 部屋項目と機器項目をあわせたタイトル一覧を取得する
        /// </summary>
        /// <returns>タイトル一覧</returns>
        public string[] GetAllTitles() {
            // The result lists room titles first and then equipment titles, which matches the
            // order of the indexer, so position k here is the title of this[k].
            List<string> result = new List<string>();
            result.AddRange(GetRoomItemTitles());
            foreach (RoomSpecificationEquipmentItem item in equipmentItemList) {
                result.Add(item.Title);
            }
            string[] array = result.ToArray();
            return array;
        }

        /// <summary>
        /// 部屋項目のタイトル一覧を取得する
        /// </summary>
        ///  <returns>タイトル一覧</returns>
        public string[] GetRoomItemTitles() {
            List<string> result = new List<string>();

            // The items are read in list order into a new array, so changing the array does not
            // change the list.
            foreach (RoomSpecificationItem item in roomItemList) {
                result.Add(item.Title);
            }

            string[] array = result.ToArray();
            return array;
        }

        /// <summary>
        /// 部屋項目または機器項目を取得する
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <returns>項目</returns>
        public RoomSpecificationItem GetItem(string title) {
            // 部屋項目を走査する
            foreach (RoomSpecificationRoomItem roomItem in roomItemList) {
                // Titles are compared by value, and a null title matches an item whose title is
                // null.
                if (roomItem.Title == title) {
                    return roomItem;
                }
            }

            // 機器項目を走査する
            foreach (RoomSpecificationEquipmentItem equipmentItem in equipmentItemList) {
                if (equipmentItem.Title == title) {
                    return equipmentItem;
                }
            }

            return null;
        }

        /// <summary>
        /// 指定のタイトルの部屋項目、機器項目があるかどうか
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <returns>true:見つかった、false:見つからなかった</returns>
        public bool ExistItem(string title) {
            // True exactly when GetItem finds a room or equipment item with this title.
            return (null != GetItem(title));
        }
        #endregion
        #region 参照ファイル
        /// <summary>
        /// 参照Excelのフルパスを取得する
        /// </summary>
        /// <param name="document">対象のドキュメント</param>
        /// <param name="path">ファイル名</param>
        /// <returns>Excelのフルパス</returns>
        public static string GetFullExcelPath(Document document, string path) {
            // With no document, no file name, or a document held in cloud storage, there is no
            // local folder to resolve against, so the path is returned as given.
            if (document == null || string.IsNullOrEmpty(document.FileName) || document.IsCloudStorageFile == true) {
                return path;
            } else {
                string directory = Path.GetDirectoryName(document.FileName);
                // Otherwise the path is resolved against the folder of the document's file through
                // MakeAbsolutePath. An empty folder or empty path skips that step.
                if (!string.IsNullOrEmpty(directory) && !string.IsNullOrEmpty(path)) {
                    string fullPath = ValleLia.Math.StringConvert.MakeAbsolutePath(directory, path);
                    // If resolution yields an empty string, the unchanged path is returned, so
                    // callers get either a resolved path or the input, never an empty replacement.
                    if (!string.IsNullOrEmpty(fullPath)) {
                        return fullPath;
                    }
                }
                return path;
            }
        }

        /// <summary>
        /// 参照Excelのフルパスを取得する
        /// </summary>
        /// <param name="document">対象のドキュメント</param>
        /// <returns>Excelのフルパス</returns>
        public string GetFullExcelPath(Document document) {
            // Only a relative setting is resolved against the document; an absolute setting
            // returns the stored name even when a document is given.
            if (this.isRelativePath) {
                return GetFullExcelPath(document, this.referenceFileName);
            } else {
                return this.referenceFileName;
            }
        }

        /// <summary>
        /// 参照ファイルの種類を取得する
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>ファイルの種類</returns>
        public static ReferenceFileType GetReferenceFileType(string fileName) {
            // Null or empty gives None; any other name is Excel unless it ends with the exact
            // suffix below. For example, "rooms.xlsx" and "rooms.csv" both give Excel.
            if (string.IsNullOrEmpty(fileName)) {
                return ReferenceFileType.None;
            } else if (fileName.EndsWith(".RebroLinkFromBLoop")) {
                return ReferenceFileType.RebroLinkFromBLoop;
            } else {
                return ReferenceFileType.Excel;
            }
        }

        /// <summary>
        /// 参照ファイルの種類を取得する
        /// </summary>
        /// <returns>ファイルの種類</returns>
        public ReferenceFileType GetReferenceFileType() {
            return GetReferenceFileType(this.referenceFileName);
        }
        #endregion
        public void DownConvertTo2025() {
            // The prefix is "CustomProperty_UnCategorizedKey__"; only values that start with it
            // are rewritten.
            string prefix = "CustomProperty_" + "UnCategorizedKey" + "__";
            List<RoomSpecificationRoomItem> newRoomItemList = new List<RoomSpecificationRoomItem>();
            // The method builds new lists and does not edit the current ones, so earlier
            // references to the old list see no change.
            for (int i = 0; i < roomItemList.Count; i++) {
                if (roomItemList[i] is RoomSpecificationRoomCustomPropertyItem) {
                    RoomSpecificationRoomCustomPropertyItem item = (RoomSpecificationRoomCustomPropertyItem)roomItemList[i];
                    // A value "CustomProperty_UnCategorizedKey__Area" becomes
                    // "CustomProperty_Area" in a clone of the item; values without the prefix keep
                    // their original item unchanged.
                    if (item.Value.StartsWith(prefix)) {
                        RoomSpecificationRoomCustomPropertyItem clone = (RoomSpecificationRoomCustomPropertyItem)item.Clone();
                        // The substring starts right after the prefix and runs to the end of the
                        // value, so only the leading "UnCategorizedKey__" part is dropped.
                        clone.Value = "CustomProperty_" + item.Value.Substring(prefix.Length, item.Value.Length - prefix.Length);
                        newRoomItemList.Add(clone);
                        continue;
                    }
                }

                newRoomItemList.Add(roomItemList[i]);
            }
            // The field is replaced with the new list, so RoomItemList returns a different list
            // object after this call.
            roomItemList = newRoomItemList;

            List<RoomSpecificationEquipmentItem> newEquipmentItemList = new List<RoomSpecificationEquipmentItem>();
            for (int i = 0; i < equipmentItemList.Count; i++) {
                // Equipment custom property items go through the same prefix rewrite; all other
                // equipment item types are carried over as the same objects.
                if (equipmentItemList[i] is RoomSpecificationEquipmentCustomPropertyItem) {
                    RoomSpecificationEquipmentCustomPropertyItem item = (RoomSpecificationEquipmentCustomPropertyItem)equipmentItemList[i];
                    if (item.Value.StartsWith(prefix)) {
                        RoomSpecificationEquipmentCustomPropertyItem clone = (RoomSpecificationEquipmentCustomPropertyItem)item.Clone();
                        clone.Value = "CustomProperty_" + item.Value.Substring(prefix.Length, item.Value.Length - prefix.Length);
                        newEquipmentItemList.Add(clone);
                        continue;
                    }
                }

                newEquipmentItemList.Add(equipmentItemList[i]);
            }
            // As with the room items, the field now refers to the new list, so a reference
            // obtained earlier from EquipmentItemList is no longer this setting's list.
            equipmentItemList = newEquipmentItemList;
        }
    }
}
