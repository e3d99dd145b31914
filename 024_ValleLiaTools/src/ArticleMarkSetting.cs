/*
 * Keeps three related collections: marks (infos), mark groups (groups) and construction-material
 * candidates (materialCandidate). Marks and groups are linked both ways: each mark stores its
 * GroupID, and each group lists its mark IDs in display order in Order. The add, move, remove and
 * clear methods change both sides together so the links stay consistent. AddRange merges another
 * setting in three steps: material candidates first, then groups matched by display name, then
 * marks, remapping material IDs as it goes. GetRange builds a subset. Load/Save and Read/Write
 * store Version and the three collections under the prefixes "MaterialCandidate.", "Infos." and
 * "Groups.", and group ID 0 is treated as the default group throughout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    /// <summary>
    /// 符号設定の符号欄の一覧を表す情報
    /// </summary>
    [Serializable]
    public partial class ArticleMarkSetting
    {
        /// <summary>
        /// 設定ファイルのバージョン
        /// </summary>
        public const int Version = 5;

        /// <summary>
        /// 符号の並び
        /// </summary>
        private ArticleMarkInfos infos;

        /// <summary>
        /// 符号グループの並び
        /// </summary>
        private ArticleMarkGroups groups;

        /// <summary>
        /// 工事資材候補
        /// </summary>
        private WiringMaterialInfos materialCandidate;

        /// <summary>
        /// 読み込んだファイルのバージョン
        /// </summary>
        private int loadVersion;

        /// <summary>
        /// ArticleMarkSettingクラスの新しいインスタンスを生成
        /// </summary>
        public ArticleMarkSetting()
        {
            infos = new ArticleMarkInfos();
            groups = new ArticleMarkGroups();
            materialCandidate = new WiringMaterialInfos();
            // A new instance has never been loaded, so it reports the current format Version
            // through LoadVersion until Load, Read or Copy replaces it.
            loadVersion = Version;
        }

        /// <summary>
        /// 符号の並び
        /// </summary>
        public ArticleMarkInfos Infos
        {
            get { return infos; }
        }

        /// <summary>
        /// 符号グループの並び
        /// </summary>
        public ArticleMarkGroups Groups
        {
            get { return groups; }
        }

        /// <summary>
        /// 工事資材候補
        /// </summary>
        public WiringMaterialInfos MaterialCandidate
        {
            get { return materialCandidate; }
        }

        /// <summary>
        /// 読み込んだファイルのバージョン
        /// </summary>
        public int LoadVersion
        {
            get { return loadVersion; }
        }

        /// <summary>
        /// 符号グループIDの符号IDからなるリストを取得
        /// </summary>
        /// <param name="groupID">符号グループID</param>
        /// <returns>符号IDの符号IDからなるリスト</returns>
        public List<ArticleMarkInfo> GetInfoList(uint groupID)
        {
            // The groups indexer yields null for an unknown ID. That is the only failure case
            // here, and it returns null rather than an empty list, so callers can tell a missing
            // group from an empty one.
            ArticleMarkGroup group = groups[groupID];
            ArticleMarkInfo info;
            List<ArticleMarkInfo> list;

            // 記号グループを特定できない場合
            if (group == null)
            {
                // GC.KeepAlive(this) only keeps the instance reachable up to this point. It does
                // not affect the returned value, and the same pattern recurs in every method
                // below.
                GC.KeepAlive(this);
                return null;
            }

            // リスト取得
            list = new List<ArticleMarkInfo>();
            // The list follows the group's Order rather than the storage order of infos. An ID in
            // Order that infos does not hold comes back from the indexer as null and is added as a
            // null element; RemoveInfo shows the indexer gives null for unknown IDs.
            foreach (UInt32 articleMarkID in group.Order)
            {
                info = infos[articleMarkID];
                list.Add(info);
            }

            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// 符号グループの並びを取得
        /// </summary>
        /// <returns>符号グループの並び</returns>
        public List<ArticleMarkGroup> GetGroupList()
        {
            // Delegates to the groups collection, so the sequence is whatever that collection
            // produces.
            List<ArticleMarkGroup> list = groups.GetGroupList();
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// 工事資材種別名の割り当てを取得
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>工事資材候補の割り当て</returns>
        public WiringMaterialInfo GetWiringMaterialInfo(UInt32 id)
        {
            WiringMaterialInfo info = materialCandidate.GetWiringMaterialInfo(id);
            GC.KeepAlive(this);
            return info;
        }

        /// <summary>
        /// 符号の割り当て変更
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="groupID">符号グループID</param>
        /// <returns>成功したか否か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetGroupID(UInt32 id, UInt32 groupID)
        {
            // The destination group is checked first, so a failed move leaves both groups and the
            // mark untouched. Example: mark 7 is in group 2 and SetGroupID(7, 3) is called. Mark 7
            // is removed from group 2's Order, its GroupID becomes 3, and it is appended at the
            // end of group 3's Order.
            ArticleMarkGroup group = groups[groupID];
            ArticleMarkGroup srcGroup;

            // 移動先の記号グループが見つからない場合
            if (group == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // 移動先の記号グループが同一の場合
            if (infos[id].GroupID == groupID)
            {
                // Moving a mark to the group it is already in returns true without touching Order,
                // so the mark keeps its position instead of jumping to the end.
                GC.KeepAlive(this);
                return true;
            }

            // 符号の移動
            srcGroup = groups[infos[id].GroupID];
            // If the mark's current GroupID names no existing group, the move still happens; only
            // the removal from the old Order is skipped.
            if (srcGroup != null)
                srcGroup.Order.Remove(id);
            infos[id].SetGroupID(groupID);
            group.Order.Add(id);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 符号の消去
        /// </summary>
        /// <param name="id">ID</param>
        public void RemoveInfo(UInt32 id)
        {
            // An unknown mark ID is ignored silently, with no return value to report it.
            ArticleMarkInfo info = infos[id];
            ArticleMarkGroup group;

            if (info == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // 符号グループから消去
            group = groups[info.GroupID];
            // The mark is taken out of its group's Order before it is removed from infos, because
            // the group is found through info.GroupID and that lookup needs the info to still
            // exist.
            if (group != null)
                group.Order.Remove(info.ID);

            // 符号の消去
            infos.Remove(id);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 符号グループの消去
        /// </summary>
        /// <param name="groupID">符号グループID</param>
        public void RemoveGroup(UInt32 groupID)
        {
            // 既定の符号グループは消去しない
            if (groupID == 0) return;

            // Removing a group does not delete its marks. Each mark is reset to GroupID 0 and
            // appended to the default group's Order in its existing sequence, and only then is the
            // group removed. Example: group 4 has Order [10, 12] and group 0 has [1]. Afterwards
            // group 0 has [1, 10, 12].
            ArticleMarkGroup group = groups[groupID];
            ArticleMarkGroup defaultGroup;

            // 消去する符号グループが見つからない場合
            if (group == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // 符号の移動
            defaultGroup = groups[0];
            // groups[0] is used without a null check, so this step relies on the default group
            // existing.
            foreach(UInt32 articleMarkID in group.Order)
            {
                infos[articleMarkID].SetGroupID(0);
                defaultGroup.Order.Add(articleMarkID);
            }

            // 消去
            groups.Remove(groupID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 工事資材候補の消去
        /// </summary>
        /// <param name="id">ID</param>
        public void RemoveCandidate(UInt32 id)
        {
            // Only the candidate list changes here. MaterialIDs that marks hold for this candidate
            // are left as they are.
            materialCandidate.Remove(id);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 符号の追加
        /// </summary>
        /// <param name="groupID">符号グループID</param>
        /// <param name="name">名称</param>
        /// <param name="powerLines">動力線群</param>
        /// <param name="earthLines">接地線群</param>
        /// <param name="emptyflag">地中管路であるか否か</param>
        /// <param name="subscript">下付文字</param>
        /// <param name="constructID">工法ID</param>
        /// <param name="materialIDs">工事資材IDの並び</param>
        /// <returns>符号を追加できた場合のID，追加できなかった場合は0</returns>
        public UInt32 AddInfo(UInt32 groupID, String name, Int16[] powerLines, Int16[] earthLines,
            [MarshalAs(UnmanagedType.U1)] bool emptyflag, String subscript, UInt32 constructID, List<uint> materialIDs)
        {
            // The group is checked before infos.Add, so an unknown group creates nothing and
            // returns 0.
            ArticleMarkGroup group = groups[groupID];
            UInt32 id;

            // 符号グループが見つからない場合
            if (group == null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            // インフォ追加
            id = infos.Add(name, powerLines, earthLines, emptyflag, subscript, constructID, materialIDs);
            // infos.Add assigns the ID, and 0 means it added nothing. In that case the group's
            // Order is left alone and 0 is passed back, matching the "0 on failure" rule in the
            // summary.
            if (id > 0)
            {
                infos[id].SetGroupID(groupID);
                // The new mark goes to the end of its group's Order. InsertInfo below is the
                // variant that places it elsewhere.
                group.Order.Add(id);
            }
            GC.KeepAlive(this);
            return id;
        }

        /// <summary>
        /// 符号の追加
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="powerLines">動力線群</param>
        /// <param name="earthLines">接地線群</param>
        /// <param name="emptyflag">地中管路であるか否か</param>
        /// <param name="subscript">下付文字</param>
        /// <param name="constructID">工法ID</param>
        /// <param name="materialIDs">工事資材IDの並び</param>
        /// <returns>符号を追加できた場合のID，追加できなかった場合は0</returns>
        public UInt32 AddInfo(String name, Int16[] powerLines, Int16[] earthLines, [MarshalAs(UnmanagedType.U1)] bool emptyflag, String subscript,
            UInt32 constructID, List<uint> materialIDs)
        {
            // Without a group ID, the mark lands in the default group 0.
            return this.AddInfo(0, name, powerLines, earthLines, emptyflag, subscript, constructID, materialIDs);
        }

        /// <summary>
        /// 符号の挿入
        /// </summary>
        /// <param name="index">挿入インデックス</param>
        /// <param name="groupID">符号グループID</param>
        /// <param name="name">名称</param>
        /// <param name="powerLines">動力線群</param>
        /// <param name="earthLines">接地線群</param>
        /// <param name="emptyflag">地中管路であるか否か</param>
        /// <param name="subscript">下付文字</param>
        /// <param name="constructID">工法ID</param>
        /// <param name="materialIDs">工事資材IDの並び</param>
        /// <returns>符号を挿入できた場合のID，挿入できなかった場合は0</returns>
        public UInt32 InsertInfo(UInt32 index, UInt32 groupID, String name, Int16[] powerLines, Int16[] earthLines,
            [MarshalAs(UnmanagedType.U1)] bool emptyflag, String subscript, UInt32 constructID, List<uint> materialIDs)
        {
            // Works like AddInfo, except for where the new ID is placed in the group's Order.
            ArticleMarkGroup group = groups[groupID];
            UInt32 id;

            // 符号グループが見つからない場合
            if (group == null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            // インフォ挿入
            id = infos.Add(name, powerLines, earthLines, emptyflag, subscript, constructID, materialIDs);
            if (id > 0)
            {
                infos[id].SetGroupID(groupID);
                // index is a position in the group's Order. 0 puts the mark first, and the current
                // Order count puts it last.
                group.Order.Insert((int)index, id);
            }
            GC.KeepAlive(this);
            return id;
        }

        /// <summary>
        /// 工事資材候補の追加
        /// </summary>
        /// <param name="materialInfo">工事資材情報</param>
        /// <param name="overwrite">上書きするか否か</param>
        /// <returns>追加した工事資材の種別ID</returns>
        public UInt32 AddMaterialList(WiringMaterialInfo materialInfo, [MarshalAs(UnmanagedType.U1)] bool overwrite)
        {
            // Returns the ID under which materialInfo ends up in the candidate list. An existing
            // candidate with the same ID is reused rather than duplicated.
            UInt32 id;
            foreach (WiringMaterialInfo targetInfo in materialCandidate.MaterialInfos)
            {
                // Matching here is by ID only. The names and sizes of the two entries are not
                // compared.
                if (materialInfo.ID != targetInfo.ID)
                    continue;
                // With overwrite, the existing entry takes all values from materialInfo. Without
                // it, the existing entry stays as it was. Either way its ID is returned and
                // nothing is added.
                if (overwrite)
                {
                    targetInfo.Copy(materialInfo);
                }
                id = materialInfo.ID;
                GC.KeepAlive(this);
                return id;
            }

            // 資材情報の検索
            WiringMaterialInfo info = materialCandidate.FindInfo(materialInfo.ID);

            // ID指定があり，指定していた工事資材がない場合
            if (materialInfo.ID != 0 && info == null)
            {
                // A nonzero ID with no existing entry is added as given, via the overload that
                // takes the whole info.
                id = materialCandidate.Add(materialInfo);
            }

            // IDがないか指定していた工事資材がある場合
            else
            {
                // An ID of 0 takes this branch. The entry is added from its field values only, so
                // the caller's ID is not passed, and the ID that Add returns is the one handed
                // back.
                id = materialCandidate.Add(materialInfo.KindID,
                    materialInfo.GroupName,
                    materialInfo.MaterialName,
                    materialInfo.OutSize,
                    materialInfo.ConductorArea,
                    materialInfo.ConductorOutSize,
                    materialInfo.UnitWeight);
            }
            GC.KeepAlive(this);
            return id;
        }

        /// <summary>
        /// 工事資材候補リストの追加
        /// </summary>
        /// <param name="materialInfos">工事資材候補リスト情報</param>
        /// <param name="replacedMaterialIDs">置き換わった工事資材のIDパラメータ</param>
        /// <param name="overwrite">上書きするか否か</param>
        public void AddMaterialLists(WiringMaterialInfos materialInfos, UInt32Dictionary replacedMaterialIDs,
            [MarshalAs(UnmanagedType.U1)] bool overwrite)
        {
            // Entries are deduplicated by their source ID, so only the first entry with a given ID
            // is merged. Example: source IDs [3, 5, 3] with replacedMaterialIDs {5→9}. This adds
            // ID 3, then a copy of ID 5 renamed to 9, and skips the second 3. The IDs returned by
            // AddMaterialList are not collected.
            WiringMaterialInfo info;
            UInt32 id;
            UInt32Collection addIDs = new UInt32Collection();

            // 工事資材候補の並びを検査
            foreach (WiringMaterialInfo curMaterialInfo in materialInfos.MaterialInfos)
            {
                // リストにないID
                if (addIDs.Contains(curMaterialInfo.ID) == false)
                {
                    addIDs.Add(curMaterialInfo.ID);

                    // 資材情報の複製
                    info = new WiringMaterialInfo();
                    // Working on a copy means the ID rewrite on the next lines does not change the
                    // entry inside materialInfos.
                    info.Copy(curMaterialInfo);

                    // IDパラメータの書き換え
                    id = info.ID;
                    // Only IDs that appear as keys in the map are renamed. Any other entry keeps
                    // its source ID when it reaches AddMaterialList.
                    if (replacedMaterialIDs != null && replacedMaterialIDs.ContainsKey(id))
                        info.ID = replacedMaterialIDs[id];

                    // 工事資材候補の追加
                    this.AddMaterialList(info, overwrite);
                }
            }
        }

        /// <summary>
        /// 工事資材候補リストの追加
        /// </summary>
        /// <param name="materialInfos">工事資材候補リスト情報</param>
        /// <param name="overwrite">上書きするか否か</param>
        public void AddMaterialLists(WiringMaterialInfos materialInfos, [MarshalAs(UnmanagedType.U1)] bool overwrite)
        {
            // Unlike the overload above, this one neither deduplicates nor renames IDs. A repeated
            // ID within materialInfos matches the entry added for its first occurrence inside
            // AddMaterialList: it copies over that entry again if overwrite is set, and is
            // otherwise ignored.
            WiringMaterialInfo info;

            // 工事資材候補の並びを検査
            foreach (WiringMaterialInfo curMaterialInfo in materialInfos.MaterialInfos)
            {
                // 資材情報の複製
                info = new WiringMaterialInfo();
                info.Copy(curMaterialInfo);

                // 工事資材候補の追加
                this.AddMaterialList(info, overwrite);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 符号グループの追加
        /// </summary>
        /// <param name="name">グループ名</param>
        /// <returns>追加した符号グループの符号グループID</returns>
        public UInt32 AddGroup(String name)
        {
            // The groups collection assigns the ID, and that ID is passed back unchanged.
            UInt32 id = groups.Add(name);
            GC.KeepAlive(this);
            return id;
        }

        /// <summary>
        /// 符号の検索
        /// </summary>
        /// <param name="groupID">符号グループID</param>
        /// <param name="name">名称</param>
        /// <returns>符号IDの並び</returns>
        public List<UInt32> FindInfo(UInt32 groupID, string name)
        {
            // Only marks listed in the given group's Order are searched, and their IDs are
            // returned in Order sequence. An ID that appears twice in Order is reported once. An
            // unknown group yields an empty list, not null.
            UInt32 id;
            List<UInt32> ret = new List<UInt32>();

            // 記号グループが見つからない場合
            if (groups.Contains(groupID) == false)
            {
                GC.KeepAlive(this);
                return ret;
            }

            // 符号の検索
            foreach (UInt32 articleMarkId in groups[groupID].Order)
            {
                id = articleMarkId;
                // The name comparison uses string ==, so it is exact and case-sensitive.
                if (name == infos[id].Name && ret.Contains(id) == false)
                    ret.Add(id);
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 符号の検索
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>符号IDの並び</returns>
        public List<UInt32> FindInfo(String name)
        {
            // Unlike the overload above, this searches every mark regardless of group, through
            // infos.Find.
            List<UInt32> ret = infos.Find(name);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// インフォのクリア
        /// </summary>
        public void ClearInfos()
        {
            // 符号の消去
            infos.Clear();

            // 符号グループに設定された符号を消去
            foreach (ArticleMarkGroup group in groups.GetGroupList())
                groups[group.ID].Order.Clear();
            // The groups themselves were kept and only their Order lists were emptied, so no group
            // still lists an ID of a deleted mark.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// グループのクリア
        /// </summary>
        public void ClearGroups()
        {
            // groups.Clear() is relied on to leave a default group 0 behind, as the note below
            // says. groups[0] is used without a null check.
            ArticleMarkInfo info;

            // グループのクリア
            groups.Clear();

            // 既定のグループにしたい符号
            ArticleMarkGroup defaultGroup = groups[0];
            // 最初から作成されているグループなので，戻り値が0でなければいけない．

            // 符号でループ
            foreach (ArticleMarkInfo articleMarkInfo in infos.Values)
            {
                info = articleMarkInfo;
                // Marks already in group 0 are skipped, so they are not appended a second time to
                // the default group's Order. Other marks are appended in the enumeration order of
                // infos.Values.
                if (info.GroupID > 0)
                {
                    info.SetGroupID(0);
                    defaultGroup.Order.Add(info.ID);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 工事資材候補の消去
        /// </summary>
        public void ClearMaterialCandidate()
        {
            materialCandidate.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 本クラスのインスタンスにもう1つの ArticleMarkSetting クラスのインスタンスを結合します
        /// </summary>
        /// <param name="setting">この記号設定で指定された項目を加える記号設定</param>
        /// <param name="additionMode">記号の追加方略</param>
        /// <param name="replacedInfoIDs">記号のIDの置き換え先のUInt32ディクショナリ</param> 
        /// <param name="replacedGroupIDs">記号グループのIDの置き換え先のUInt32ディクショナリ</param>
        /// <param name="replacedMaterialIDs">工事資材のIDの置き換え先のUInt32ディクショナリ</param>
        /// <param name="isAddMaterialCandidate">工事資材候補を更新したかどうか</param>
        public void AddRange(ArticleMarkSetting setting, AdditionMode additionMode,
            UInt32Dictionary replacedInfoIDs, UInt32Dictionary replacedGroupIDs, UInt32Dictionary replacedMaterialIDs, ref bool isAddMaterialCandidate)
        {
            // Seeding both maps with 0→0 makes a lookup of 0 resolve to 0. Group ID 0 is the
            // default group, which is never renamed. Mark ID 0 is the value AddInfo returns when
            // nothing was added.
            if (replacedInfoIDs != null)
                replacedInfoIDs[0] = 0;
            if (replacedGroupIDs != null)
                replacedGroupIDs[0] = 0;
            UInt32Dictionary tempReplacedMaterialIDs;
            // A local map stands in when the caller passes none, because the mark material IDs
            // below are always remapped through it.
            if (replacedMaterialIDs != null)
                tempReplacedMaterialIDs = replacedMaterialIDs;
            else
                tempReplacedMaterialIDs = new UInt32Dictionary();
            ArticleMarkInfo addInfo;
            UInt32 groupID;
            // Records source candidate IDs already handled, so a repeated ID in the source list is
            // merged only once.
            UInt32Collection addMaterialListIDs = new UInt32Collection();

            // 工事資材候補を重複なしで追加
            for (int i = 0; i < setting.materialCandidate.Count; ++i)
            {
                if (addMaterialListIDs.Contains(setting.materialCandidate.MaterialInfos[i].ID))
                    continue;
                addMaterialListIDs.Add(setting.materialCandidate.MaterialInfos[i].ID);

                WiringMaterialInfo.KindFlags kindID = setting.materialCandidate.MaterialInfos[i].KindID;
                string groupName = setting.materialCandidate.MaterialInfos[i].GroupName;
                string materialName = setting.materialCandidate.MaterialInfos[i].MaterialName;
                double outSize = setting.materialCandidate.MaterialInfos[i].OutSize;
                double conductorArea = setting.materialCandidate.MaterialInfos[i].ConductorArea;
                double conductorOutSize = setting.materialCandidate.MaterialInfos[i].ConductorOutSize;
                double unitWeight = setting.materialCandidate.MaterialInfos[i].UnitWeight;

                int targetIndex;
                // An existing candidate matches when its KindID, GroupName and MaterialName are
                // all equal. OutSize, ConductorArea, ConductorOutSize and UnitWeight are not
                // compared, so a matching entry keeps its own numbers. Example: source "A"/"B"
                // with OutSize 10 against an existing "A"/"B" with OutSize 12 of the same kind
                // maps to the existing entry, and OutSize stays 12.
                for (targetIndex = 0; targetIndex < materialCandidate.Count; targetIndex++)
                {
                    if (materialCandidate.MaterialInfos[targetIndex].KindID == kindID &&
                        materialCandidate.MaterialInfos[targetIndex].GroupName == groupName &&
                        materialCandidate.MaterialInfos[targetIndex].MaterialName == materialName)
                        break;
                }

                // If the loop ran to the end, targetIndex equals Count and no match was found.
                if (targetIndex < materialCandidate.Count)
                {
                    UInt32 id = materialCandidate.MaterialInfos[targetIndex].ID;
                    // Maps the source candidate ID to the matching entry's ID here, so marks
                    // copied later point at the existing entry.
                    tempReplacedMaterialIDs[setting.materialCandidate.MaterialInfos[i].ID] = id;
                }
                else
                {
                    WiringMaterialInfo addMaterial = new WiringMaterialInfo(kindID, groupName, materialName, outSize, conductorArea, conductorOutSize, unitWeight);
                    // With overwrite false, AddMaterialList never changes an existing entry. The
                    // returned ID is recorded as the new target of the source ID.
                    UInt32 newID = this.AddMaterialList(addMaterial, false);
                    tempReplacedMaterialIDs[setting.materialCandidate.MaterialInfos[i].ID] = newID;
                }
            }

            List<ArticleMarkGroup> groupList = setting.groups.GetGroupList();
            GC.KeepAlive(setting);

            // 符号グループを検査
            foreach (ArticleMarkGroup articleMark in groupList)
            {
                // 既定の符号グループの場合
                if (articleMark.ID == 0)
                {
                    // The source's default group always maps straight to this group 0. It is not
                    // looked up by name, and it needs no map entry because 0→0 was seeded.
                    groupID = articleMark.ID;
                }

                // その他のグループ
                else
                {
                    // 符号グループの検索
                    groupID = groups.Find(articleMark.DisplayName);

                    // 符号グループがない場合
                    if (groupID == 0)
                    {
                        // groups.Find returns 0 when no group has that display name, so 0 means
                        // "not found" here. A new group with the same display name is created in
                        // that case. Example: source group 3 "A" with no "A" here gets a new
                        // group. If "A" already exists here as group 5, replacedGroupIDs gains
                        // 3→5.
                        string temp1ArticleMark = articleMark.DisplayName;
                        UInt32 temp2ArticleMark = groups.Add(temp1ArticleMark);
                        GC.KeepAlive(this);
                        groupID = temp2ArticleMark;
                    }

                    // IDパラメータの書き換え
                    if (replacedGroupIDs != null)
                        replacedGroupIDs[articleMark.ID] = groupID;
                }

                // 同名符号の上書き
                if (additionMode == AdditionMode.Overwrite)
                {
                    // Distinct names of the source group's marks are collected in Order sequence.
                    // IDs that the source infos do not hold are skipped.
                    List<String> names = new List<string>();

                    // グループ中の符号の同名検査
                    foreach (UInt32 tempArticleMarkID in articleMark.Order)
                    {
                        ArticleMarkInfo tempArticleMark = setting.infos[tempArticleMarkID];
                        // 新規名称の追加
                        if (tempArticleMark != null && names.Contains(tempArticleMark.Name) == false)
                            names.Add(tempArticleMark.Name);
                    }

                    // 新規名称ごとにループ
                    foreach (string str in names)
                    {
                        String name = str;
                        // nowIDs are this group's marks with the name, and otherIDs are the source
                        // group's marks with the name. Both lists come from FindInfo, so both are
                        // in Order sequence.
                        List<uint> nowIDs = this.FindInfo(groupID, name);
                        List<UInt32> otherIDs = setting.FindInfo(articleMark.ID, name);
                        List<uint> curIDs;
                        int i;
                        UInt32 otherID;

                        // 新しい符号で数が同じ場合は上書き
                        if (nowIDs.Count == otherIDs.Count)
                        {
                            // When the counts match, marks are paired by position: the j-th source
                            // mark overwrites the j-th existing mark, and no new mark is created.
                            // Example: two "X" here and two "X" in the source means each existing
                            // "X" takes the values of its counterpart.
                            for (int j = 0; j < nowIDs.Count; j++)
                            {
                                ArticleMarkInfo dstInfo = setting.infos[otherIDs[j]];

                                // 工事資材IDを置き換える
                                List<uint> idList = new List<uint>();
                                // Material IDs with no entry in the map are dropped. Example: [2,
                                // 8] with map {2→11} becomes [11]. isAddMaterialCandidate is set
                                // to true for every material ID met, whether or not it was mapped.
                                for (int marterialIndex = 0; marterialIndex < dstInfo.MaterialIDs.Count; marterialIndex++)
                                {
                                    if (tempReplacedMaterialIDs.ContainsKey(dstInfo.MaterialIDs[marterialIndex]))
                                        idList.Add(tempReplacedMaterialIDs[dstInfo.MaterialIDs[marterialIndex]]);

                                    isAddMaterialCandidate = true;
                                }
                                dstInfo.ClearMaterialIDs();
                                dstInfo.AddMaterialIDs(idList);

                                // 情報セット
                                infos[nowIDs[j]].SetInfo(dstInfo);
                                // After the values are copied in, SetGroupID keeps the overwritten
                                // mark in the target group.
                                SetGroupID(nowIDs[j], groupID);

                                // IDパラメータの書き換え
                                if (replacedInfoIDs != null)
                                    replacedInfoIDs[otherIDs[j]] = nowIDs[j];
                            }
                            // Skips the unequal-count handling below and moves on to the next
                            // name.
                            continue;
                        }

                        // 余分な新しい符号は要素のみ追加
                        curIDs = new List<uint>(nowIDs);
                        // When the counts differ, each source mark is compared with the existing
                        // same-name marks using EqualsInfo. A mark equal to one of them reuses it,
                        // and any other is added as new. Example: one "X" here and two in the
                        // source. The source "X" that equals the existing one reuses it, and the
                        // other is added.
                        foreach (UInt32 otherArticleMarkID in otherIDs)
                        {
                            otherID = otherArticleMarkID;
                            i = 0;
                            // Cloning means the material ID rewrite below does not change the
                            // source setting's mark.
                            ArticleMarkInfo srcInfo = setting.infos[otherID].Clone();

                            // 工事資材IDを置き換える
                            List<uint> idList = new List<uint>();
                            for (int marterialIndex = 0; marterialIndex < srcInfo.MaterialIDs.Count; marterialIndex++)
                            {
                                if (tempReplacedMaterialIDs.ContainsKey(srcInfo.MaterialIDs[marterialIndex]))
                                    idList.Add(tempReplacedMaterialIDs[srcInfo.MaterialIDs[marterialIndex]]);

                                isAddMaterialCandidate = true;
                            }
                            srcInfo.ClearMaterialIDs();
                            srcInfo.AddMaterialIDs(idList);

                            bool addNewFlag = true;

                            foreach (UInt32 currentIDItem in curIDs)
                            {
                                if (srcInfo.EqualsInfo(infos[currentIDItem]))
                                {
                                    // i carries the matched mark ID, cast to int, and is cast back
                                    // to UInt32 when used.
                                    i = (int)currentIDItem;
                                    addNewFlag = false;
                                    break;
                                }
                            }

                            if (addNewFlag == true)
                            {
                                UInt32 tempConstructID = srcInfo.ConstructionID;
                                String tempSubscript = srcInfo.Subscript;
                                Boolean tempEmptyPlumbing = srcInfo.EmptyPlumbing;
                                Int16[] tempEarthLines = srcInfo.EarthLines;
                                Int16[] tempPowerLines = srcInfo.PowerLines;
                                string tempName = srcInfo.Name;
                                // The new mark is first added to the default group 0, and the
                                // SetGroupID call after this block moves it into groupID, at the
                                // end of that group's Order. idList holds the remapped material
                                // IDs.
                                i = (int)AddInfo(0, tempName, tempPowerLines, tempEarthLines, tempEmptyPlumbing, tempSubscript, tempConstructID, idList);
                            }

                            // 既存の符号に再割り当て
                            SetGroupID((UInt32)i, groupID);

                            // IDパラメータの書き換え
                            if (replacedInfoIDs != null)
                                replacedInfoIDs[otherID] = (UInt32)i;
                        }
                    }
                    // In Overwrite mode, the group's marks were fully handled above, so the append
                    // loop below is skipped. Any other additionMode takes the append path.
                    continue;
                }

                // 符号の追加
                foreach (uint curArticleMarkID in articleMark.Order)
                {
                    // In the append path, every source mark is cloned, its material IDs are
                    // remapped, and it is matched against same-name marks in the target group. An
                    // existing mark equal by EqualsInfo is reused, and otherwise a new mark is
                    // added.
                    UInt32 curID = curArticleMarkID;
                    addInfo = setting.infos[curID].Clone();

                    // 工事資材IDを置き換える
                    List<uint> idList = new List<uint>();
                    for (int i = 0; i < addInfo.MaterialIDs.Count; i++)
                    {
                        if (tempReplacedMaterialIDs.ContainsKey(addInfo.MaterialIDs[i]))
                            idList.Add(tempReplacedMaterialIDs[addInfo.MaterialIDs[i]]);

                        // As in the overwrite path, this flag is set to true for every material ID
                        // met, mapped or not.
                        isAddMaterialCandidate = true;
                    }
                    addInfo.ClearMaterialIDs();
                    addInfo.AddMaterialIDs(idList);

                    // 符号の検索
                    List<uint> oldIDs = this.FindInfo(groupID, addInfo.Name);

                    // 0 means "no equal mark found yet". It is also the value AddInfo returns when
                    // it cannot add a mark.
                    UInt32 id = 0;
                    if (oldIDs.Count > 0)
                    {
                        // 検索した中で同じかを検査して，同じであればそれを使う
                        foreach (UInt32 newIDItem in oldIDs)
                        {
                            if (addInfo.EqualsInfo(infos[newIDItem]))
                            {
                                id = newIDItem;
                                break;
                            }
                        }
                    }

                    // 新しい符号の追加
                    if (id == 0)
                    {
                        UInt32 constructID = addInfo.ConstructionID;
                        String subscript = addInfo.Subscript;
                        Boolean emptyPlumbing = addInfo.EmptyPlumbing;
                        Int16[] earthLines = addInfo.EarthLines;
                        Int16[] powerLines = addInfo.PowerLines;
                        string name = addInfo.Name;
                        // The mark is added to group 0 first, and the SetGroupID call below moves
                        // it into the target group.
                        id = AddInfo(0, name, powerLines, earthLines, emptyPlumbing, subscript, constructID, idList);
                    }

                    // 符号の再割り当て
                    SetGroupID(id, groupID);

                    // IDパラメータの書き換え
                    if (replacedInfoIDs != null)
                        replacedInfoIDs[curID] = id;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 本クラスのインスタンスにもう1つの ArticleMarkSetting クラスのインスタンスを結合します
        /// </summary>
        /// <param name="setting">この記号設定で指定された項目を加える記号設定</param>
        /// <param name="additionMode">記号の追加方略</param>
        /// <param name="replacedInfoIDs">IDの置き換え先のUInt32ディクショナリ</param>
        public void AddRange(ArticleMarkSetting setting, AdditionMode additionMode, UInt32Dictionary replacedInfoIDs)
        {
            // The material-candidate flag is discarded. The group and material maps are null, so
            // AddRange uses its own local material map and reports no group IDs.
            bool debugtemp = false;
            AddRange(setting, additionMode, replacedInfoIDs, null, null, ref debugtemp);
        }

        /// <summary>
        /// 本クラスのインスタンスにもう1つの ArticleMarkSetting クラスのインスタンスを結合します
        /// </summary>
        /// <param name="setting">この記号設定で指定された項目を加える記号設定</param>
        /// <param name="additionMode">記号の追加方略</param>
        public void AddRange(ArticleMarkSetting setting, AdditionMode additionMode)
        {
            // No ID maps are returned, and the material-candidate flag is discarded.
            bool debugtemp = false;
            AddRange(setting, additionMode, null, null, null, ref debugtemp);
        }

        /// <summary>
        /// IDの並びから部分記号設定を抽出
        /// </summary>
        /// <param name="infoIDs">記号IDの並び</param>
        /// <param name="groupIDs">記号グループIDの並び</param>
        /// <returns>部分記号設定</returns>
        public ArticleMarkSetting GetRange(UInt32Collection infoIDs, UInt32Collection groupIDs)
        {
            // Builds a new setting holding clones of the requested marks, in infoIDs order, and
            // the groups they need. IDs not held by this setting are skipped. Example: infoIDs [4]
            // and groupIDs [2], with mark 4 in group 1. The result has group 1 with Order [4] and
            // group 2 with an empty Order.
            ArticleMarkSetting setting = new ArticleMarkSetting();
            List<UInt32> groupIDList = new List<uint>();

            // 記号グループの追加
            if (groupIDs != null)
            {
                foreach (UInt32 groupID in groupIDs)
                {
                    if (!this.groups.Contains(groupID))
                        continue;
                    groupIDList.Add(groupID);
                }
            }

            // 記号情報の追加
            foreach (UInt32 infoID in infoIDs)
            {
                if (!this.infos.Contains(infoID))
                    continue;
                ArticleMarkInfo info = this.infos[infoID];
                setting.infos.Add(info.Clone());
                // The group of each selected mark is added to the list, so a mark never arrives
                // without its group. Group 0 is included only this way or when it is requested
                // explicitly.
                if (!groupIDList.Contains(info.GroupID))
                    groupIDList.Add(info.GroupID);
            }

            // 記号グループでループ
            List<ArticleMarkGroup> thisGroupList = this.groups.GetGroupList();
            GC.KeepAlive(this);
            // Groups are copied in this setting's group order, not in the order the IDs were
            // given.
            foreach (ArticleMarkGroup group in thisGroupList)
            {
                // 符号グループが抽出リストにある場合
                if (groupIDList.Contains(group.ID))
                {
                    // The clone's Order is filtered down to IDs in infoIDs. The index advances
                    // only when an entry is kept, because RemoveAt shifts later entries down.
                    // Group 0 then goes through Set and other groups through Add.
                    ArticleMarkGroup newGroup = group.Clone();

                    // リストにあるインフォだけを設定
                    for (int i = 0; i < newGroup.Order.Count; )
                    {
                        // これには記号グループにあって，記号にない記号IDがあってはいけない．

                        if (infoIDs.Contains(newGroup.Order[i]) == false)
                            newGroup.Order.RemoveAt(i);
                        else
                            i++;
                    }

                    // 部分記号に符号グループを設定
                    if (newGroup.ID == 0)
                        setting.groups.Set(newGroup);
                    else
                        setting.groups.Add(newGroup);
                }
            }
            GC.KeepAlive(this);
            return setting;
        }

        /// <summary>
        /// IDの並びから部分記号設定を抽出
        /// </summary>
        /// <param name="infoIDs">記号IDの並び</param>
        /// <returns>部分記号設定</returns>
        public ArticleMarkSetting GetRange(UInt32Collection infoIDs)
        {
            return GetRange(infoIDs, null);
        }

        /// <summary>
        /// 記号設定ファイルの読み込み時にすでに存在する記号がある否かを検査
        /// </summary>
        /// <param name="setting">記号設定</param>
        /// <returns>すでに存在する記号が存在するか否か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool FileReadSameInfoCheck(ArticleMarkSetting setting)
        {
            // Returns true on the first overlap found. Two kinds of overlap count. One is a
            // candidate pair with equal GroupName and MaterialName; KindID is not compared, unlike
            // the matching in AddRange. The other is a source mark whose name already exists in
            // this setting's group with the same display name. Example: source group "A" holds
            // "X", and this group "A" also holds "X", which returns true.
            UInt32 groupID;
            bool result = false;

            // 工事資材候補を検査
            foreach (WiringMaterialInfo wiringMaterialInfo in materialCandidate.MaterialInfos)
            {
                foreach (WiringMaterialInfo candidateWiringMaterialInfo in setting.materialCandidate.MaterialInfos)
                {
                    if (wiringMaterialInfo.GroupName == candidateWiringMaterialInfo.GroupName && wiringMaterialInfo.MaterialName == candidateWiringMaterialInfo.MaterialName)
                    {
                        result = true;
                        break;
                    }
                }
                if (result)
                    break;
            }

            // 記号グループの検査
            if (result == false)
            {
                List<ArticleMarkGroup> list = setting.groups.GetGroupList();
                GC.KeepAlive(setting);
                foreach (ArticleMarkGroup group in list)
                {
                    // groupID stays 0 when no group here has the same display name.
                    groupID = 0;

                    // 符号グループの検査
                    ArticleMarkGroup tempGroup = setting.groups[group.ID];
                    if (tempGroup != null)
                    {
                        String name = tempGroup.DisplayName;
                        ArticleMarkGroup tempFindGroup = groups[name];
                        if (tempFindGroup != null)
                            groupID = tempFindGroup.ID;
                    }

                    // 符号の検査
                    foreach (ArticleMarkInfo info in setting.GetInfoList(group.ID))
                    {
                        // With groupID 0, no mark counts as a duplicate, so marks in unmatched
                        // groups are never reported. The same holds for a match that resolves to
                        // the default group.
                        if (groupID != 0 && infos[groupID, info.Name].Count > 0)
                        {
                            result = true;
                            break;
                        }
                    }
                    if (result)
                        break;
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 記号設定を設定プロバイダから読み込み
        /// </summary>
        /// <param name="setting">設定プロバイダ</param>
        /// <returns>成功したか否か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(SettingsProvider setting)
        {
            // version stays 0 unless GetValue writes it, so LoadVersion then reports 0. The method
            // returns true whatever the sub-loads find, and the prefixes must match those used in
            // Save.
            int version = 0;
            setting.GetValue("Version", ref version);
            loadVersion = version;
            materialCandidate.Load(setting, "MaterialCandidate.");
            infos.Load(setting, "Infos.");
            groups.Load(setting, "Groups.");
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 記号設定をファイルから読み込み
        /// </summary>
        /// <param name="filename">対象ファイル名</param>
        /// <returns>成功したか否か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(String filename)
        {
            // Any exception while opening or reading the file is caught and reported only as
            // false.
            bool result = false;
            try
            {
                FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                Read(stream);
                stream.Close();
                result = true;
            }
            catch (System.Exception)
            {
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 記号設定を設定プロバイダへ保存
        /// </summary>
        /// <param name="setting">設定プロバイダ</param>
        /// <returns>成功したか否か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(SettingsProvider setting)
        {
            // The current Version constant is written, not loadVersion, so a saved file always
            // carries the present format version.
            setting.SetValue("Version", Version);
            materialCandidate.Save(setting, "MaterialCandidate.");
            infos.Save(setting, "Infos.");
            groups.Save(setting, "Groups.");
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 記号設定をファイルへ保存
        /// </summary>
        /// <param name="filename">対象ファイル名</param>
        /// <param name="constructSetting">製図線設定</param>
        /// <param name="patterns">引込配線パターン一覧</param>
        /// <returns>成功したか否か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(String filename, ConstructDivisionSetting constructSetting, CustomPatterns patterns)
        {
            bool result = false;
            try
            {
                // FileMode.Create replaces any existing file of that name. The catch below turns
                // every error into false.
                FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
                Write(stream, constructSetting, patterns);
                stream.Close();
                result = true;
            }
            catch (System.Exception)
            {
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 記号設定をファイルへ保存
        /// </summary>
        /// <param name="filename">対象ファイル名</param>
        /// <returns>成功したか否か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(String filename)
        {
            bool result = false;
            try
            {
                // Writes only the mark setting itself, without the construct-setting part of the
                // overload above.
                FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
                Write(stream);
                stream.Close();
                result = true;
            }
            catch (System.Exception)
            {
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 記号設定を辞書から読み込み
        /// </summary>
        /// <param name="reader">辞書リーダー</param>
        /// <param name="key">キー</param>
        public void Read(DictionaryReader reader, string key)
        {
            // Same layout as Load, but every key is prefixed with key so the setting can sit
            // inside a larger dictionary. Write must use the same key.
            int version = 0;
            reader.ReadInt32(key + "Version", ref version);
            loadVersion = version;
            materialCandidate.Read(reader, key + "MaterialCandidate.");
            infos.Read(reader, key + "Infos.");
            groups.Read(reader, key + "Groups.");
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 記号設定をストリームから読み込み
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <returns>成功したか否か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Read(Stream stream)
        {
            // The whole stream is parsed into a SettingsProvider first, and then Load pulls the
            // values out of it.
            SettingsProvider setting = new SettingsProvider();
            setting.Read(stream);
            return Load(setting);
        }

        /// <summary>
        /// 記号設定を辞書へ保存
        /// </summary>
        /// <param name="writer">辞書ライター</param>
        /// <param name="key">キー</param>
        public void Write(DictionaryWriter writer, string key)
        {
            writer.WriteInt32(key + "Version", Version);
            materialCandidate.Write(writer, key + "MaterialCandidate.");
            infos.Write(writer, key + "Infos.");
            groups.Write(writer, key + "Groups.");
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 記号設定をストリームへ保存
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <param name="constructSetting">製図線設定</param>
        /// <param name="patterns">引込配線パターン一覧</param>
        /// <returns>成功したか否か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Write(Stream stream, ConstructDivisionSetting constructSetting, CustomPatterns patterns)
        {
            bool ret;
            SettingsProvider setting = new SettingsProvider();
            ret = Save(setting);
            // The construct settings and patterns are added to the same provider under the
            // "ArtileMark." prefix only when this setting saved successfully. The stream is
            // written either way. Load reads back only Version and the three collections, not
            // these keys.
            if (ret == true)
                ret = constructSetting.Save(setting, patterns, "ArtileMark.");
            setting.Write(stream);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 記号設定をストリームへ保存
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <returns>成功したか否か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Write(Stream stream)
        {
            SettingsProvider setting = new SettingsProvider();
            // The stream is written even when Save reports failure, and Save's result is what gets
            // returned.
            bool ret = Save(setting);
            setting.Write(stream);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 指定された記号設定を，本クラスのインスタンスにコピーします
        /// </summary>
        /// <param name="source">コピー元の記号設定</param>
        public void Copy(ArticleMarkSetting source)
        {
            // loadVersion is copied too, so a copy reports the same loaded version as its source.
            loadVersion = source.loadVersion;
            infos.Copy(source.infos);
            groups.Copy(source.groups);
            materialCandidate.Copy(source.materialCandidate);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定された工事資材候補の並びを，本クラスのインスタンスの工事資材候補にコピーします
        /// </summary>
        /// <param name="source">コピー元の工事資材候補の並び</param>
        public void MaterialCandidateCopy(WiringMaterialInfos source)
        {
            materialCandidate.Copy(source);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// この 記号設定 の複製を生成します
        /// </summary>
        /// <returns>この記号設定のインスタンスの複製として生成された記号設定</returns>
        public ArticleMarkSetting Clone()
        {
            // A clone is built as a fresh instance and then filled through Copy, so it gets the
            // same contents and loadVersion.
            ArticleMarkSetting source = new ArticleMarkSetting();
            source.Copy(this);
            return source;
        }

        /// <summary>
        /// このインスタンスと 指定した ArticleMarkSetting インスタンスが等しかどうかを調べます
        /// </summary>
        /// <param name="obj">このインスタンスと比較するオブジェクト</param>
        /// <returns>等しい場合は true，異なる場合は false</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            // A null argument or one of another type compares as unequal. After that, only infos,
            // groups and materialCandidate are compared; loadVersion is not.
            ArticleMarkSetting setting = obj as ArticleMarkSetting;

            // 型が合わない場合
            if (setting == null)
                return false;

            // データの比較
            if (infos.Equals(setting.infos) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (groups.Equals(setting.groups) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (materialCandidate.Equals(setting.materialCandidate) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }
    }
}
