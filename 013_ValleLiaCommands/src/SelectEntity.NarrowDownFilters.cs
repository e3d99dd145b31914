/*
 * Builds the tallies behind a narrow-down filter for the current picks, and tests each pick
 * against the choices made in that filter. The Get* and Has* members walk the base and external
 * pick lists (TotalItems, or items and externalItems). Most of them skip module children, and they
 * turn each element's layer, viewport, floor, room, zone, entity-tree path or custom properties
 * into label and sort-order pairs. Elements lacking a property get fixed placeholder labels,
 * ordered after the real values. The IsNarrowDown* members receive the checked labels and return
 * true when a pick should be removed; they test the same placeholder literals, so checking a
 * placeholder keeps the elements that lack the property.
 */
using System;
using System.Collections.Generic;


using ValleLia.Databases;
using static ValleLia.Databases.ExternalReferenceDatabases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;
using ValleLia.Math;
using CustomPropertySettings = ValleLia.Tools.CustomPropertySettings;

namespace ValleLia.Commands
{
    public partial class SelectEntity : SelectItem
    {
        #region GetXXXXProperty系

        /// <summary>
        /// Collects custom property names from the host database first, then from each external
        /// reference database in enumeration order. A name from an external drawing is added only
        /// if it is not already in the list.
        /// </summary>
        private List<string> GetCustomPropertyNameList()
        {
            List<string> customPropertyNames = Database.CustomPropertySettings.GetPropertyNameList();
            foreach (ExternalReferenceDatabases.Item externalReferenceDatabase in Database.ExternalReferenceDatabases)
            {
                // External drawings with null custom property settings contribute no names.
                if (externalReferenceDatabase.Database.CustomPropertySettings != null)
                {
                    foreach (string name in externalReferenceDatabase.Database.CustomPropertySettings.GetPropertyNameList())
                    {
                        //同名のカスタムプロパティー項目が存在するかもしれないので、名前チェック
                        if (!customPropertyNames.Contains(name))
                        {
                            customPropertyNames.Add(name);
                        }
                    }
                }
            }
            // GC.KeepAlive keeps this instance reachable up to this point; the same call precedes
            // most returns in this file.
            GC.KeepAlive(this);
            return customPropertyNames;
        }

        /// <summary>
        /// Returns only the custom property names shared by the base item's entity type and the
        /// entity type of every non-module pick. It starts from the base type's list and removes
        /// each name that another pick's type lacks. Example: base list {A, B, C} and a pick's list
        /// {B, C, D} leave {B, C}. Returns null as soon as any pick's type has no names at all.
        /// </summary>
        private List<string> GetCustomPropertyNameList(SelectedEntity baseItem)
        {
            DbEntity entity = baseItem.Entity;
            //Databaseの作成時にカスタム項目情報が登録されているなら指定した要素タイプに該当するものだけ取得
            List<string> customPropertyNames = Database.CustomPropertySettings.GetPropertyNameListByEntityType(entity.EntityType);
            foreach(List<SelectedEntity> items in this.TotalItems)
            {
                foreach (SelectedEntity item in items)
                {
                    if ( IsModuleChild( item.Entity))
                        continue;

                    DbEntity subentity = item.Entity;
                    List<string> names = Database.CustomPropertySettings.GetPropertyNameListByEntityType(subentity.EntityType);
                    // この後の処理は処理時間がかかる、ひとまず抜ける
                    if (names.Count <= 0)
                        return null;
                    // リストに含まれているのかもしれないので削除
                    for (int i = customPropertyNames.Count - 1; 0 <= i; --i)
                    {
                        // The loop above runs from the end, so RemoveAt(i) only shifts entries
                        // that have already been checked.
                        if (!names.Contains(customPropertyNames[i]))
                        {
                            customPropertyNames.RemoveAt(i);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return customPropertyNames;
        }

        /// <summary>
        /// 部屋プロパティ持ちかどうか
        /// </summary>
        /// <returns></returns>
        private bool HasRoomProperty()
        {
            // An empty selection (host plus external counts both zero) never has the room
            // property.
            if ( (Count+ExternalCount) <= 0)
                return false;

            foreach (List<SelectedEntity> items in this.TotalItems)
            {
                foreach (SelectedEntity item in items)
                {
                    if (IsModuleChild(item.Entity))
                        continue;

                    Entity entity = item.Entity as Entity;
                    bool roomEntity = false; // 一致せずだけどプロパティあり系
                    // A null list with the ref flag set still means the element carries the room
                    // property without a matching room. Only a null list with the flag false
                    // counts as lacking it, and one such pick makes the result false. Because
                    // module children are skipped, a selection made only of module children
                    // returns true.
                    List<string> value = entity.GetDependOnZoneList("___ROOM___", true, ref roomEntity);
                    if (value == null && !roomEntity)
                    {
                        return false;
                    }
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 図面構造ツリープロパティ持ちかどうか
        /// </summary>
        /// <returns></returns>
        private bool HasEntityTreeProperty()
        {
            if ((Count + ExternalCount) <= 0)
                return false;
            foreach (List<SelectedEntity> items in this.TotalItems)
            {
                foreach (SelectedEntity item in items)
                {
                    if (IsModuleChild(item.Entity))
                        continue;

                    DbEntity entity = item.Entity;
                    // The folder lookup is keyed by the entity's external drawing ID and its own
                    // ID. A null or empty path list means the element is not in the entity tree,
                    // and one such pick returns false.
                    List<string> value = this.Command.Document.GetEntityTreeFolderPathByEntityID((int)entity.ExternalID, (int)entity.ID);
                    if (value == null || value.Count == 0)
                        return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 施設記号設備の記号添え字プロパティ持ちかどうか
        /// </summary>
        /// <returns></returns>
        private bool HasSymbolSubscript()
        {
            if ((Count + ExternalCount) <= 0)
                return false;
            foreach (List<SelectedEntity> items in this.TotalItems)
            {
                foreach (SelectedEntity item in items)
                {
                    if (IsModuleChild(item.Entity))
                        continue;

                    // A pick that is not a FacilityEntity, or that has a symbol subscript count of
                    // zero, makes the result false. Every other non-module pick must have at least
                    // one subscript.
                    FacilityEntity FEntity = item.Entity as FacilityEntity;
                    if (FEntity == null)
                        return false;

                    if (FEntity.SymbolSubScriptCount == 0)
                        return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 施設設備エレPの要素の部分の親板プロパティ持ちかどうか
        /// </summary>
        /// <returns></returns>
        private bool HasFacilityElParentBoardProperty()
        {
            if ((Count + ExternalCount) <= 0)
                return false;
            foreach (List<SelectedEntity> items in this.TotalItems)
            {
                foreach (SelectedEntity item in items)
                {
                    if (IsModuleChild(item.Entity))
                        continue;

                    // Same pattern as the subscript check, testing EnablePropertyElParentBoard on
                    // each FacilityEntity pick.
                    FacilityEntity FEntity = item.Entity as FacilityEntity;
                    if (FEntity == null)
                        return false;

                    if (!FEntity.EnablePropertyElParentBoard)
                        return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 帳区分線かどうかをチェック
        /// </summary>
        /// <returns></returns>
        private bool HasBlinkPartitionProperty()
        {
            if ((Count + ExternalCount) <= 0)
                return false;
            foreach (List<SelectedEntity> items in this.TotalItems)
            {
                foreach (SelectedEntity item in items)
                {
                    if (IsModuleChild(item.Entity))
                        continue;

                    // Same pattern again: every non-module pick must be a FacilityEntity for which
                    // IsBlinkPartitionEntity returns true.
                    FacilityEntity FEntity = item.Entity as FacilityEntity;
                    if (FEntity == null)
                        return false;

                    if(!FEntity.IsBlinkPartitionEntity())
                        return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Counts layer IDs per drawing: the key is the entity's ExternalID, and that drawing's
        /// UInt32Counter is incremented once per pick. Example: two picks on layer 4 and one on
        /// layer 9 in the drawing with ExternalID 2 give one counter under key 2, incremented twice
        /// for 4 and once for 9. Picks that are not Entity are ignored.
        /// </summary>
        private Dictionary<uint, UInt32Counter> GetLayerCounts()
        {
            Dictionary<uint, UInt32Counter> layerCounts = new Dictionary<uint, UInt32Counter>();
            foreach (List<SelectedEntity> items in this.TotalItems) // Base と External
            {
                foreach (SelectedEntity item in items)
                {
                    if (IsModuleChild(item.Entity))
                        continue;

                    Entity entity = item.Entity as Entity;
                    if (entity != null)
                    {
                        // A drawing's counter is created on its first pick, so Increment always
                        // has a target.
                        if (!layerCounts.ContainsKey(entity.ExternalID))
                        {
                            layerCounts[entity.ExternalID] = new UInt32Counter();
                        }
                        layerCounts[entity.ExternalID].Increment(entity.LayerID);
                    }
                }
            }
            GC.KeepAlive(this);
            return layerCounts;
        }

        private ViewportNameInfos GetViewportNameInfos()
        {
            ViewportNameInfos viewportNames = new ViewportNameInfos();
            foreach (List<SelectedEntity> items in this.TotalItems) // Base と External
            {
                foreach (SelectedEntity item in items)
                {
                    if (IsModuleChild(item.Entity))
                        continue;

                    // Records one viewport name per pick under its database's ExternalID. Picks
                    // that do not implement IPrivateViewport are recorded with an empty string,
                    // which IsNarrowDownViewportName matches the same way.
                    IPrivateViewport privateViewport = item.Entity as IPrivateViewport;
                    string viewportName = "";
                    if (privateViewport != null)
                    {
                        viewportName = privateViewport.GetViewportName();
                    }
                    //存在しない項目でグループ化したいなら、DbEntityに独自項目を持つ必要がある
                    viewportNames.Add(item.Entity.Database.ExternalID, viewportName);
                }
            }
            GC.KeepAlive(this);
            return viewportNames;
        }

        private SharedViewportNameInfos GetSharedViewportNameInfos()
        {
            // Each pick adds a name array under its database's ExternalID. It is a placeholder
            // label when the element is not an ISharedViewport or has shared names disabled, a
            // second placeholder when names are enabled but the array is empty, and the names
            // themselves otherwise. Module children are not skipped in this tally.
            SharedViewportNameInfos sharedViewportNames = new SharedViewportNameInfos();
            foreach (List<SelectedEntity> items in this.TotalItems) // Base と External
            {
                foreach (SelectedEntity item in items)
                {
                    string[] names;
                    ISharedViewport sharedViewport = item.Entity as ISharedViewport;
                    if (sharedViewport == null)
                    {
                        names = new string[] { "共有ビューに未対応の要素" };
                    }
                    else if (sharedViewport.EnabledSharedViewportNames)
                    {
                        if (sharedViewport.SharedViewportNames.Length == 0)
                        {
                            names = new string[] { "なし" };
                        }
                        else
                        {
                            names = sharedViewport.SharedViewportNames;
                        }
                    }
                    else
                    {
                        names = new string[] { "共有ビューに未対応の要素" };
                    }
                    //存在しない項目でグループ化したいなら、DbEntityに独自項目を持つ必要がある
                    sharedViewportNames.Add(item.Entity.Database.ExternalID, names);
                }
            }
            GC.KeepAlive(this);
            return sharedViewportNames;
        }

        /// <summary>
        /// 選択要素すべてが持つゾーンプロパティ名を取得
        /// </summary>
        /// <returns>存在しないならnullを返す</returns>
        private List<string> GetZonePropertyNameList()
        {
            // Starts from all category names of the host and external drawings, minus the two
            // special categories. It removes each category for which some non-module pick has
            // neither values nor the ref flag. Returns null for an empty selection or when no
            // categories remain.
            if ((Count + ExternalCount) <= 0)
                return null;

            System.Collections.Specialized.StringCollection categoryNames = Database.GetCategoryNamesWithExternal();

            // 部屋プロパティは特別ですので除外します
            categoryNames.Remove("___ROOM___");
            categoryNames.Remove("___BOARDTERRITORY___");

            if (categoryNames.Count <= 0)
            {
                GC.KeepAlive(this);
                return null;
            }

            // A separate list is filled so names can be removed from the result while
            // categoryNames is still being indexed by the loop below.
            List<string> allCommonCategoryList = new List<string>();
            {
                foreach (string itemName in categoryNames)
                {
                    allCommonCategoryList.Add(itemName);
                }
            }

            // 除去を行う
            foreach (List<SelectedEntity> items in this.TotalItems) // Base と External
            {
                foreach (SelectedEntity item in items)
                {
                    Entity entity = item.Entity as Entity;
                    if (IsModuleChild(entity))
                        continue;

                    // null でないなら次の処理に、
                    // trueなら、一致せずだけどプロパティあり系
                    // falseならプロパティを持っていない
                    for (int i = 0; i < categoryNames.Count; i++)
                    {
                        bool roomEntity = false; // 一致せずだけどプロパティあり系
                        // A category is dropped only when the list is null and the flag is false.
                        // Removing a name that was already removed has no effect, so several
                        // lacking picks are harmless.
                        List<string> value = entity.GetDependOnZoneList(categoryNames[i], true, ref roomEntity);
                        if (value == null)
                        {
                            if (!roomEntity)
                            {
                                // ゾーンプロパティを持っていない
                                // アイテム削除
                                allCommonCategoryList.Remove(categoryNames[i]);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return allCommonCategoryList;
        }

        /// <summary>
        /// Builds floor labels with sort orders for all non-module picks. Floors known to the
        /// host's floor height setting use the host order, and floors found only in an external
        /// drawing are shifted past the host's floors by an offset.
        /// </summary>
        private FloorInfos GetFloorInfos()
        {
            int errors = 0;

            FloorInfos floorInfos = new FloorInfos();

            // currentFloorCount maps each drawing's ExternalID to the running floor total up to
            // and including that drawing. Example: a host with 5 floors stores 0→5, an external
            // with ExternalID 3 and 4 floors stores 3→9, and one with ExternalID 7 and 2 floors
            // stores 7→11. floorHeightSettingCount ends at 11.
            int floorHeightSettingCount = Database.FloorHeightSetting.FloorCount;
            // 外部参照データベース毎に現在何階まで追加されているか集計する。
            // 場所次第で集計対象が違うからキーはDatabase.ExternalID

            Dictionary<uint, int> currentFloorCount = new Dictionary<uint, int>();
            //自身も集計に加える
            currentFloorCount.Add(0, floorHeightSettingCount);
            foreach (ExternalReferenceDatabases.Item item in Database.ExternalReferenceDatabases)
            {
                if (item.Database.CustomPropertySettings != null)
                {
                    //自身のカスタムプロパティー項目を持っている(項目の無いDbファイルは除外)
                    floorHeightSettingCount += item.Database.FloorHeightSetting.FloorCount;
                    currentFloorCount.Add(item.Database.ExternalID, floorHeightSettingCount);
                }
            }

            // 選択アイテム数分ループ
            foreach (SelectedEntity item in items)
            {
                if (IsModuleChild(item.Entity))
                    continue;

                // Host picks use the host's order index directly; a pick with no base floor is
                // only counted here and given a label later.
                string value = GetBaseFloor(item.Entity);
                if (String.IsNullOrEmpty(value))
                {
                    errors ++;
                }
                else
                {
                    int orderIndex = Database.FloorHeightSetting.GetOrderIndex(value);
                    floorInfos.Add(value, orderIndex);
                }
            }
            foreach (SelectedEntity item in externalItems)
            {
                if (IsModuleChild(item.Entity))
                    continue;

                string value = GetBaseFloor(item.Entity);
                if (String.IsNullOrEmpty(value))
                {
                    errors++;
                }
                else
                {
                    int orderIndex;
                    if (Database.FloorHeightSetting.Contains(value))
                    {
                        orderIndex = Database.FloorHeightSetting.GetOrderIndex(value);
                    }
                    else
                    {
                        // Otherwise the local order is shifted by this drawing's stored total;
                        // a drawing not added above is shifted by the full running total.
                        int floorOffset;
                        if (!currentFloorCount.TryGetValue(item.Entity.ExternalID, out floorOffset))
                        {
                            floorOffset = floorHeightSettingCount;
                        }
                        // Continuing the example, a floor with local order index 1 in the drawing
                        // with ExternalID 3 gets 1 + 9 = 10.
                        orderIndex = item.Entity.Database.FloorHeightSetting.GetOrderIndex(value) 
                                        + floorOffset;
                    }
                    floorInfos.Add(value, orderIndex);
                }
            }
            // 対象要素数と、フロア数と違うエラーが1個以上
            if (errors > 0)
            {
                // The order for picks without a floor is the running total plus the sum of all
                // stored totals; in the example that is 11 + 5 + 9 + 11 = 36. The placeholder
                // label is then added once for each such pick.
                foreach (int value in currentFloorCount.Values)
                {
                    floorHeightSettingCount += value;
                }
                while(errors-- > 0)
                {
                    floorInfos.Add("フロアに未対応の要素", floorHeightSettingCount);
                }
            }
            GC.KeepAlive(this);
            return floorInfos;
        }

        /// <summary>
        /// Tallies room names with sort orders from the room zone category, which includes external
        /// drawings. Unlike the other tallies, one pick can add several names. A pick with the ref
        /// flag set also adds an unset placeholder, even when it returns names. A pick with neither
        /// names nor the flag adds the unsupported placeholder.
        /// </summary>
        private RoomInfos GetRoomInfos()
        {
            int index;
            RoomInfos roomInfos = new RoomInfos();

            int roomErrors = 0;
            int serroomErrors = 0;
            ZoneCategory zoneCategory = Database.ZoneSettingWithExternal.GetRoomCategory();
            // 選択アイテム数分ループ

            foreach (List<SelectedEntity> items in this.TotalItems) // Base と External
            {
                foreach (SelectedEntity item in items)
                {
                    if (IsModuleChild(item.Entity))
                        continue;

                    Entity entity = item.Entity as Entity;
                    bool unmatch = false;
                    List<string> value = entity.GetDependOnZoneList("___ROOM___", true, ref unmatch);
                    if (value == null)
                    {
                        if (unmatch)
                        {
                            // 一致せずだけど、プロパティあり系
                            ++serroomErrors;
                        }
                        else
                        {
                            // プロパティがない
                            ++roomErrors;
                        }
                    }
                    else
                    {
                        // 一致せずだけど、プロパティあり系
                        if (unmatch)
                        {
                            ++serroomErrors;
                        }

                        // 他の集計方法と異なるのは、複数値を集計する
                        foreach (string name in value)
                        {
                            // The order is the name's position in the category. A name ending in
                            // the parenthesized suffix that is not found directly is looked up
                            // without the suffix and then shifted by the category count. Example:
                            // with 4 rooms and the base name at index 2, the suffixed name gets 6.
                            // Names that are still not found keep -1.
                            index = zoneCategory.IndexOf(name);
                            if (index == -1 && name.EndsWith("(天井裏)"))
                            {
                                int paren = "(天井裏)".Length;
                                //越えてはいけないように計算してる
                                index = zoneCategory.IndexOf(name.Remove(name.Length - paren));
                                if (index != -1)
                                    index += zoneCategory.Count;
                            }
                            roomInfos.Add(name, index);
                        }
                    }
                }
            }
            if (serroomErrors > 0)
            {
                // With 4 rooms, unset picks get order 8 and unsupported picks get 9, after every
                // room (at most 3) and every suffixed room (at most 7).
                for (int count = serroomErrors; count > 0; count--)
                {
                    // 天井裏型
                    index = zoneCategory.Count * 2;
                    roomInfos.Add("未設定", index);
                }
            }

            if (roomErrors > 0)
            {
                for (int count = roomErrors; count > 0; count--)
                {
                    // 部屋に未対応系
                    index = zoneCategory.Count * 2 + 1;
                    roomInfos.Add("部屋に未対応の要素", index);
                }
            }
            GC.KeepAlive(this);
            return roomInfos;
        }

        /// <summary>
        /// Maps each zone category of the pick's own database (including its external drawings,
        /// minus the two special categories) to the pick's zone names. Placeholders are put in
        /// place of the names or added alongside them. With no categories, the map holds a single
        /// placeholder entry, so callers always get at least one key.
        /// </summary>
        private Dictionary<string, List<string>> GetZoneDic(SelectedEntity selectedEntity)
        {
            Dictionary<string, List<string>> dic = new Dictionary<string, List<string>>();

            System.Collections.Specialized.StringCollection categoryNames = selectedEntity.Entity.Database.GetCategoryNamesWithExternal();
            // 部屋プロパティは特別ですので除外します
            categoryNames.Remove("___ROOM___");
            categoryNames.Remove("___BOARDTERRITORY___");

            if (categoryNames.Count <= 0)
            {
                List<string> emptyList = new List<string>();
                emptyList.Add("ゾーンに未対応の要素");
                dic.Add("未対応", emptyList);
                GC.KeepAlive(this);
                return dic;
            }

            for (int i = 0; i < categoryNames.Count; i++)
            {
                Entity entity = selectedEntity.Entity as Entity;
                bool unmatch = false;
                List<string> list = entity.GetDependOnZoneList(categoryNames[i], true, ref unmatch);
                // nullでないなら、天井裏以外のプロパティを持っている
                // trueなら、天井裏分類のみ対象プロパティを持ってる
                // falseなら、プロパティも無い
                if (list == null)
                {
                    list = new List<string>();

                    if (unmatch)
                    {
                        list.Add("未設定");
                    }
                    else
                    {
                        list.Add("ゾーンに未対応の要素");
                    }
                }
                else
                {
                    if (unmatch)
                    {
                        list.Add("未設定");
                    }
                }

                dic.Add(categoryNames[i], list);
            }
            GC.KeepAlive(this);
            return dic;
        }

        private ZoneInfos GetZoneInfos()
        {
            ZoneInfos zoneInfos = new ZoneInfos();

           // 自身ファイル分を集計
            zoneInfos = GetZoneInfos(items);
            // Host picks are tallied first and external picks are appended after them. Each half
            // gets its own category indexes and name sort numbers from the per-list overload.
            zoneInfos.AddRange(GetZoneInfos(externalItems));

            GC.KeepAlive(this);
            return zoneInfos;
        }

        /// <summary>
        /// Tallies the zone names of the given picks by zone category (GetZoneDic). Categories keep
        /// the order they are first met; within one the names are in text order, with the unset
        /// and unsupported labels last.
        /// </summary>
        private ZoneInfos GetZoneInfos(List<SelectedEntity> items)
        {
            ZoneInfos zoneInfos = new ZoneInfos();
            List<string> types = new List<string>();
            foreach (SelectedEntity item in items)
            {
                if (IsModuleChild(item.Entity))
                {
                    continue;
                }
                foreach (KeyValuePair<string, List<string>> pair in GetZoneDic(item))
                {
                    // A category's first appearance fixes its index in types, and that index
                    // becomes the category sort number of every entry added for it.
                    if (!types.Contains(pair.Key))
                    {
                        types.Add(pair.Key);
                    }
                    foreach (string name in pair.Value)
                    {
                        // The name sort number is passed as 0 here and filled in per category
                        // below.
                        zoneInfos.Add(pair.Key, name, types.IndexOf(pair.Key), 0);
                    }
                }
            }
            foreach (string type in types)
            {
                List<ZoneInfo> infos = zoneInfos.FindAll(info => info.Type == type);
                // Example: within a category holding B, the unset label and A, the numbers become
                // A=0, B=1, unset=2.
                infos.Sort((a, b) => ZoneNameOrder(a.Name) != ZoneNameOrder(b.Name) ? ZoneNameOrder(a.Name).CompareTo(ZoneNameOrder(b.Name)) : string.CompareOrdinal(a.Name, b.Name));
                for (int i = 0; i < infos.Count; i++)
                {
                    // ZoneInfo is a reference type (setting a property through a List indexer
                    // requires that), so these numbers land on the entries inside zoneInfos before
                    // the final Sort.
                    infos[i].NameSortNo = i;
                }
            }
            zoneInfos.Sort();
            return zoneInfos;
        }

        private static int ZoneNameOrder(string name)
        {
            // Rank used only for ordering: 0 for ordinary names, 1 for the unset label and 2 for
            // the unsupported label.
            return name == "ゾーンに未対応の要素" ? 2 : name == "未設定" ? 1 : 0;
        }

        /// <summary>
        /// True (the pick is dropped) when, for some zone category of the dialog, none of the
        /// pick's zone names in that category is checked.
        /// </summary>
        private bool IsNarrowDownZone(SelectedEntity selectedEntity, Dictionary<string, List<string>> zone)
        {
            // No zone choices means no zone filter, so the pick is kept.
            if (zone == null || zone.Count == 0)
            {
                return false;
            }
            Dictionary<string, List<string>> dic = GetZoneDic(selectedEntity);
            foreach (KeyValuePair<string, List<string>> pair in zone)
            {
                List<string> names;
                // A chosen category that the pick's database lacks counts as the unsupported
                // label. Such picks survive only when that label is checked in that category.
                if (!dic.TryGetValue(pair.Key, out names))
                {
                    names = new List<string> { "ゾーンに未対応の要素" };
                }
                if (!names.Exists(name => pair.Value.Contains(name)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tallies entity tree folders. Every prefix of every pick's folder path is added with the
        /// order of the full path from the document's tree index, and each pick with no path adds
        /// the unsupported placeholder.
        /// </summary>
        private EntityTreeInfos GetEntityTreeInfos()
        {
            int index, order, unsupportedCount;

            // 有効なエンティティフォルダパスのリスト
            List<string> paths = new List<string>();

            unsupportedCount = 0;
            Dictionary<string, int> treeIndex = Database.Document.GetEntityTreeIndex();
            // When the index is null, a one-entry index is used instead, so the unsupported order
            // computed below becomes 2.
            if (treeIndex == null)
            {
                //エッジ失敗時の保険
                treeIndex = new Dictionary<string, int>();
                treeIndex.Add("系統管理に未対応の要素", 1);
            }

            // 選択地アイテム数分ループ

            foreach (List<SelectedEntity> items in this.TotalItems)
            {
                foreach (SelectedEntity item in items)
                {
                    if (IsModuleChild(item.Entity))
                        continue;

                    DbEntity newEntity = item.Entity as DbEntity;
                    DbEntity dbEntity = item.Entity as DbEntity;
                    List<string> value = Database.Document.GetEntityTreeFolderPathByEntityID((int)dbEntity.ExternalID, (int)newEntity.ID);
                    if (value != null && value.Count > 0)
                    {
                        paths.AddRange(value);
                    }
                    else
                    {
                        // 系統管理に未対応の要素
                        unsupportedCount++;
                    }
                }
            }

            // 最終的に取得するクラス定義
            var clsEntityTreeInfos = new EntityTreeInfos();

            // 取得したエンティティフォルダのパスの数分ループ
            foreach (string path in paths)
            {
                // キーに指定した字を分割して、繰り返し処理を行う
                string[] parts = path.Split('\\');

                // ルートフォルダからの数分処理するパスを求める(ルートフォルダから対象のフォルダまで複数分処理)
                for (int i = 0; i < parts.Length; i++)
                {
                    // 作業用のパスを初期化
                    string key = parts[0];

                    // i回目までのパスを認識させるためのループ
                    for (int j = 1; j <= i; j++)
                    {
                        // Example: path a\b\c yields the keys a, a\b and a\b\c, each added with
                        // the index value of the full path a\b\c. A parent folder is therefore
                        // added once for each path beneath it.
                        key = key + "\\" + parts[j];
                    }

                    // キー(フォルダパス)の値を設定
                    clsEntityTreeInfos.Add(key, treeIndex[path]);
                }
            }

            if (unsupportedCount > 0)
            {
                // 未対応の要素数分ループ
                int num = unsupportedCount - 1;
                for (index = 0; index <= num; index++)
                {
                    // Unsupported picks sort after all indexed paths at treeIndex.Count + 1, with
                    // one entry per pick.
                    order = treeIndex.Count + 1;
                    clsEntityTreeInfos.Add("系統管理に未対応の要素", order);
                }
            }
            GC.KeepAlive(this);
            return clsEntityTreeInfos;
        }
        #endregion GetXXXXProperty系

        #region IsNarrowDown系
        private bool IsNarrowDownEntityType(SelectedEntity selectedEntity, StringCollection types)
        {
            // The pick is dropped when its entity type, as returned by GetEntityType, is not among
            // the checked types.
            bool result = ! types.Contains(GetEntityType(selectedEntity.Entity));
            GC.KeepAlive(this);
            return result;
        }

        private bool IsNarrowDownLayer(SelectedEntity selectedEntity, UInt32Collection ids)
        {
            // Picks that are not Entity are dropped, as are Entity picks whose layer ID is not
            // checked. Layer IDs are compared without the drawing's ExternalID.
            Entity entity = selectedEntity.Entity as Entity;
            if(entity == null)
                return true;

            if (! ids.Contains(entity.LayerID) )
            {
               GC.KeepAlive(this);
               return true;
            }
            return false;
        }

        private bool IsNarrowDownViewportName(SelectedEntity selectedEntity, Dictionary<uint, StringCollection> viewportNames)
        {
            // Uses the pick's viewport name, or an empty string when it is not an
            // IPrivateViewport, and compares it with the names checked for its drawing's
            // ExternalID.
            IPrivateViewport privateViewport = selectedEntity.Entity as IPrivateViewport;
            string viewportName = "";
            if (privateViewport != null)
            {
                viewportName = privateViewport.GetViewportName();
            }

            if (viewportNames.ContainsKey(selectedEntity.Entity.ExternalID))
            {
                if (!viewportNames[selectedEntity.Entity.ExternalID].Contains(viewportName))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else
            {
                // 項目存在しない時は、クリアされた
                return true;
            }

            return false;
        }

        private bool IsNarrowDownSharedViewportName(SelectedEntity selectedEntity, Dictionary<uint, List<string>> sharedViewportNames)
        {
            // Follows the same cases as GetSharedViewportNameInfos. The pick is kept (false) when
            // the names checked for its ExternalID contain its placeholder or any one of its
            // shared viewport names. It is dropped when its ExternalID has no entry.
            var entity = selectedEntity.Entity;
            ISharedViewport sharedViewport = entity as ISharedViewport;
            if (sharedViewport == null)
            {
                if (sharedViewportNames.ContainsKey(entity.ExternalID))
                {
                    string targetName = "共有ビューに未対応の要素";
                    if (sharedViewportNames[selectedEntity.Entity.ExternalID].Contains(targetName))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                return true;
            }

            if (sharedViewportNames.ContainsKey(entity.ExternalID))
            {
                if (sharedViewport.EnabledSharedViewportNames)
                {
                    // With an empty name array only the empty-names placeholder can match, and the
                    // loop below then finds nothing.
                    if (sharedViewport.SharedViewportNames.Length == 0)
                    {
                        string targetName = "なし";
                        if (sharedViewportNames[selectedEntity.Entity.ExternalID].Contains(targetName))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }

                    foreach (string targetName in sharedViewport.SharedViewportNames)
                    {
                        if (sharedViewportNames[selectedEntity.Entity.ExternalID].Contains(targetName))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
                else
                {
                    string targetName = "共有ビューに未対応の要素";
                    if (sharedViewportNames[selectedEntity.Entity.ExternalID].Contains(targetName))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }

            return true;
        }

        private bool IsNarrowDownCustomProperty(SelectedEntity selectedEntity, CustomInfos customInfos)
        {
            // The pick is dropped at the first custom info whose IsCheckedValue rejects its value,
            // so every info must accept it for the pick to stay. The value is null when the
            // parameter name is null, when the custom property is not registered for the pick's
            // entity type, or when GetParameter fails.
            foreach(var customInfo in customInfos)
            {
                //指定されたカスタムプロパティー項目の値を取得
                string value = null;
                if (customInfo.Parameter == null)
                {
                    value = null;
                }
                else if (customInfo.Parameter.StartsWith("CustomProperty_"))
                {
                    //Databaseの作成時にカスタム項目情報が登録されているなら指定した要素タイプに該当するものだけ取得
                    CustomPropertySettings customPropertySettings = selectedEntity.Entity.CustomPropertySettings;
                    // A parameter carrying the custom property prefix is split into a category key
                    // and a property name, so its registration for this entity type can be checked
                    // before the value is read.
                    string category = CustomPropertySetting.ToCategoryKey(customInfo.Parameter);
                    string name = CustomPropertySetting.ToPropertyName(customInfo.Parameter);
                    if (customPropertySettings != null && customPropertySettings.ContainsEntityType(category, name, selectedEntity.Entity.EntityType))
                    {
                        if (!selectedEntity.Entity.GetParameter(customInfo.Parameter, ref value))
                        {
                            value = null;
                        }
                    }
                    else
                    {
                        value = null;
                    }
                }
                else if (!selectedEntity.Entity.GetParameter(customInfo.Parameter, ref value))
                {
                    value = null;
                }

                //カスタムプロパティーの値が比較対象に含まれているか、比較対象が'未設定(null)'で値等が存在しない
                if (!customInfo.IsCheckedValue(value))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        private bool IsNarrowDownFloor(SelectedEntity selectedEntity, List<string> floors)
        {
            // A pick with a base floor is kept only when that floor is checked. A pick without one
            // is kept only when the unsupported-floor placeholder is checked, the same label
            // GetFloorInfos gives such picks.
            string value = GetBaseFloor(selectedEntity.Entity);
            if (!String.IsNullOrEmpty(value))
            {
                if (!floors.Contains(value))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else if (!floors.Contains("フロアに未対応の要素"))
            {
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        private bool IsNarrowDownRoom(SelectedEntity selectedEntity, List<string> rooms)
        {
            bool deco = false;
            Entity entity = selectedEntity.Entity as Entity;
            // Rebuilds the names GetRoomInfos tallies for this pick and keeps the pick when any
            // one of them is checked. A null list without the flag maps to the unsupported
            // placeholder. The flag adds the unset placeholder, with or without room names.
            List<string> nameValue = entity.GetDependOnZoneList("___ROOM___", true, ref deco);
            if (nameValue == null)
            {
                if (!deco)
                {
                    if (!rooms.Contains("部屋に未対応の要素"))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                    return false;
                }
                else
                {
                    // 天井裏要素
                    nameValue = new List<string>();
                }
            }
            if (deco)
            {
                nameValue.Add("未設定");
            }

            bool isMatch = false;
            // The loop does not stop at the first match; the result is the same either way.
            foreach (string name in nameValue)
            {
                //conditionValue は天井裏無し名が渡ってきてる想定
                if (rooms.Contains(name))
                {
                    isMatch = true;
                }
            }

            if (!isMatch)
            {
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

#endregion IsNarrowDown系
    }
}
