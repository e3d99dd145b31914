/*
 * Models one smoke-exhaust area: its ID, group ID, name, base floor name, area size and passing
 * air speed, plus the lists of adjacent and synchronous area IDs it shares with other areas of the
 * same SmokeExhaustAreaSetting. Name, base floor name and area size are either set explicitly or
 * derived from values cached from a reference space; an empty name, an empty floor name or a
 * negative area size selects the cached value. Adjacency is kept two-sided, so adding or removing
 * a link also edits the partner area. Synchronous links are also two-sided, and after each add or
 * remove they are spread across every reachable area so that linked areas share the same set.
 * Read, Write, Copy and IsEquals all work on the stored raw fields and ignore the cached
 * reference-space values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace ValleLia.Tools {
    /// <summary>
    /// Looks up other areas only through parentSetting.get_Area and by enumerating parentSetting,
    /// so any ID that setting does not resolve is skipped by the linking methods.
    /// </summary>
    public class SmokeExhaustArea {
        /// <summary>
        /// このSmokeExhaustAreaが無効であることを示す領域IDの値を表す。
        /// </summary>
        public const uint InvalidId = 0u;
        /// <summary>
        /// 領域IDを取得する。
        /// </summary>
        public uint ID { get { return id; } }
        /// <summary>
        /// 領域グループIDを取得する。
        /// </summary>
        public uint GroupID { get { return this.groupId; } }
        /// <summary>
        /// このSmokeExhaustAreaに隣接する隣接する防煙区画の領域IDのコレクションを取得する。
        /// </summary>
        public List<uint> AdjacentAreaIDs { get { return this.adjacentAreaIds; } }
        /// <summary>
        /// このSmokeExhaustAreaと同期する防煙区画の領域IDのコレクションを取得する。
        /// </summary>
        public List<uint> SynchronousAreaIDs { get { return this.synchronousAreaIds; } }
        /// <summary>
        /// このSmokeExhaustAreaの名前を取得する。
        /// </summary>
        public string Name { get { return this.cacheSpaceNameWithIndex ?? this.NameWithoutIndex; } }
        /// <summary>
        /// 連番を付ける前の名前（自動の場合は参照空間の名前）を取得する。
        /// </summary>
        public string NameWithoutIndex { get { return this.IsAutoName ? (this.cacheSpaceName ?? string.Empty) : this.name; } }
        /// <summary>
        /// 所属する基準平面の名称を取得する。
        /// </summary>
        public string BaseFloorName { get { return this.IsAutoBaseFloorName ? (this.cacheSpaceBaseFloorName ?? string.Empty) : this.baseFloorName; } }
        /// <summary>
        /// このSmokeExhaustAreaの参照空間のEntityKeyを取得する。
        /// </summary>
        public EntityKey ReferenceSpaceEntityKey { get { return this.referenceSpaceEntityKey; } }
        /// <summary>
        /// このSmokeExhaustAreaの面積を取得する。
        /// </summary>
        public double AreaSize { get { return this.IsAutoAreaSize ? (this.cacheSpaceAreaSize ?? this.areaSize) : this.areaSize; } }
        /// <summary>
        /// このSmokeExhaustAreaの通過風速を取得する。
        /// </summary>
        public double PassingAirSpeed { get { return this.passingAirSpeed; } }
        /// <summary>
        /// この防煙区画の名前が参照空間の名前と一致している場合はtrue、そうでない場合はfalseを取得する。
        /// </summary>
        public bool IsAutoName { get { bool retvalue = string.IsNullOrEmpty(this.name); GC.KeepAlive(this); return retvalue; } }
        /// <summary>
        /// この防煙区画の面積が参照空間の面積と一致している場合はtrue、そうでない場合はfalseを取得する。
        /// </summary>
        public bool IsAutoAreaSize { get { return this.areaSize < 0.0; } }
        /// <summary>
        /// 基準平面の名称が設定されていない場合はtrueを取得する。
        /// </summary>
        public bool IsAutoBaseFloorName { get { return string.IsNullOrEmpty(this.baseFloorName); } }
        /// <summary>
        /// 設定されたままの名前を取得する(自動の場合は空)。
        /// </summary>
        public string OriginalName { get { return this.name; } }
        /// <summary>
        /// 設定されたままの面積を取得する(自動の場合は負)。
        /// </summary>
        public double OriginalAreaSize { get { return this.areaSize; } }

        /// <summary>
        /// New areas start in automatic mode: an empty name makes IsAutoName true, and -1.0 makes
        /// IsAutoAreaSize true. The passing air speed starts at 10.0, and groupId stays 0, which is
        /// the group InvalidId.
        /// </summary>
        internal SmokeExhaustArea(SmokeExhaustAreaSetting parentSetting, uint id, string baseFloorName) {
            this.parentSetting = parentSetting;
            this.adjacentAreaIds = new List<uint>();
            this.synchronousAreaIds = new List<uint>();

            this.id = id;
            this.name = string.Empty;
            this.baseFloorName = baseFloorName;
            this.areaSize = -1.0;
            this.passingAirSpeed = 10.0;
        }
        /// <summary>
        /// Gives an area with ID InvalidId and an empty base floor name. The copy constructor then
        /// overwrites every stored field through Copy.
        /// </summary>
        internal SmokeExhaustArea(SmokeExhaustAreaSetting parentSetting) : this(parentSetting, SmokeExhaustArea.InvalidId, string.Empty) { }
        /// <summary>
        /// A copy of the compartment's values (as Copy), in the same parent setting.
        /// </summary>
        public SmokeExhaustArea(SmokeExhaustArea smokeExhaustArea) : this(smokeExhaustArea.parentSetting) { this.Copy(smokeExhaustArea); }
        
        /// <summary>
        /// このSmokeExhaustAreaの名前を設定する。
        /// 同じ基準平面に同名の防煙区画が存在する場合は、名前の末尾に連番が付加される。
        /// newNameがnullまたは空文字の場合は、IsAutoNameがtrueになる。
        /// </summary>
        /// <param name="newName">設定する名前。</param>
        public void SetName(string newName) {
            // A non-empty name is made unique among the other areas of the parent setting that
            // share the same stored base floor name. Each area is compared by its raw name field,
            // so auto-named areas (empty name) never cause a clash.
            if (!string.IsNullOrEmpty(newName)) {
                StringCollection areaNameCollection = new StringCollection();
                if (this.parentSetting != null) {
                    // Skips this area's own ID so that renaming an area to its current name does
                    // not clash with itself.
                    foreach (SmokeExhaustArea smokeExhaustArea in this.parentSetting) {
                        if (this.id == smokeExhaustArea.id) { continue; }
                        if (this.baseFloorName != smokeExhaustArea.baseFloorName) { continue; }
                        areaNameCollection.Add(smokeExhaustArea.name);
                    }
                }
                string _newName = newName;
                int count = 2;
                // Suffixes start at 2 and count upward until a free one is found. For example,
                // with "Room" and "Room (2)" already on the floor, "Room (2)" is tried and
                // rejected, then "Room (3)" is stored.
                if (areaNameCollection.Contains(newName)) {
                    while (areaNameCollection.Contains(_newName)) {
                        _newName = newName + " (" + count.ToString() + @")";
                        count++;
                    }

                }
                this.name = _newName;
            } else {
                // Stores null or empty unchanged. That turns IsAutoName on without any check for a
                // reference space, unlike SetIsAutoName.
                this.name = newName;
            }
        }
        /// <summary>
        /// Sets the base floor name.
        /// </summary>
        /// <param name="newBaseFloorName"></param>
        /// <summary>
        /// 参照空間の名前を覚える（自動の名前に使う）。
        /// </summary>
        public void SetCacheSpaceName(string spaceName) {
            // NameWithoutIndex uses this value only while the stored name is empty. If nothing is
            // cached, NameWithoutIndex returns an empty string.
            this.cacheSpaceName = spaceName;
        }
        /// <summary>
        /// 参照空間との関連を解除したときに、覚えた名前を消す。
        /// </summary>
        public void SetCacheSpaceNameUnlink() {
            // Clears the indexed name as well, so Name falls back to the explicit name or to an
            // empty string.
            this.cacheSpaceName = null;
            this.cacheSpaceNameWithIndex = null;
        }
        /// <summary>
        /// 参照空間の面積を覚える（自動の面積に使う）。
        /// </summary>
        public void SetCacheSpaceAreaSize(double areaSize) {
            // Used by AreaSize only while the stored size is negative. Until this is called, an
            // automatic AreaSize returns the raw stored value, for example -1.0.
            this.cacheSpaceAreaSize = areaSize;
        }
        /// <summary>
        /// 参照空間の基準平面の名称を覚える（自動の基準平面に使う）。
        /// </summary>
        public void SetCacheSpaceBaseFloorName(string baseFloorName) {
            // BaseFloorName uses this only while the stored floor name is empty. Duplicate-name
            // checks in SetName use the stored field, not this cached value.
            this.cacheSpaceBaseFloorName = baseFloorName;
        }
        /// <summary>
        /// 参照空間との関連を解除したときに、覚えた基準平面の名称を消す。
        /// </summary>
        public void SetCacheSpaceBaseFloorNameUnlink() {
            this.cacheSpaceBaseFloorName = null;
        }
        /// <summary>
        /// 同じ名前の区画と区別するために連番を付けた名前を覚える。
        /// </summary>
        public void SetCacheSpaceNameAssignmentIndex(string nameWithIndex) {
            // Once set, Name returns this value in preference to both the explicit name and the
            // cached space name, until SetCacheSpaceNameUnlink clears it.
            this.cacheSpaceNameWithIndex = nameWithIndex;
        }
        /// <summary>
        /// Changing the floor re-checks name uniqueness on the new floor. The current name is
        /// passed with any suffix it already has, so "Room (2)" moved onto a floor that already
        /// holds "Room (2)" becomes "Room (2) (2)".
        /// </summary>
        public void SetBaseFloorName(string newBaseFloorName) {
            if (this.baseFloorName == newBaseFloorName) {
                GC.KeepAlive(this);
                return;
            }
            this.baseFloorName = newBaseFloorName;
            // Auto-named areas take no part in uniqueness checks, so no rename is needed for them.
            if (string.IsNullOrEmpty(this.name)) {
                GC.KeepAlive(this);
            } else {
                this.SetName(this.name);
            }
        }
        /// <summary>
        /// このSmokeExhaustAreaグループを設定する。
        /// </summary>
        /// <remarks>領域グループに無効IDをセットすると、このSmokeExhaustAreaがどの領域グループにも属していない状態にすることができる。</remarks>
        /// <param name="groupId">領域グループのID。</param>
        public void SetAreaGroup(uint groupId) {
            this.groupId = groupId;
        }
        /// <summary>
        /// この防煙区画の面積を設定する。
        /// </summary>
        /// <param name="value">面積。</param>
        public void SetAreaSize(double value) {
            this.areaSize = value;
        }
        /// <summary>
        /// この防煙区画の名前が参照空間の名前と一致するように設定する。
        /// 参照空間がない場合は実行されない。
        /// </summary>
        public void SetIsAutoName() {
            // Without a reference space there would be no cached space name to fall back on, so
            // the explicit name is kept.
            if (this.referenceSpaceEntityKey.IsEmpty) {
                GC.KeepAlive(this);
                return;
            }
            this.name = string.Empty;
        }
        /// <summary>
        /// この防煙区画の面積が参照空間の面積と一致するように設定する。
        /// </summary>
        public void SetIsAutoAreaSize() {
            // Any negative value selects the automatic size; -1.0 matches the constructor default.
            // This does not check for a reference space.
            this.areaSize = -1.0;
        }
        /// <summary>
        /// 参照空間のEntityKeyを設定する。
        /// </summary>
        /// <param name="value"></param>
        public void SetReferenceSpaceEntityKey(EntityKey value) {
            this.referenceSpaceEntityKey = value;
        }
        /// <summary>
        /// このSmokeExhaustAreaの通過風速を設定する。
        /// </summary>
        /// <param name="value">通過風速。</param>
        public void SetPassingAirSpeed(double value) {
            this.passingAirSpeed = value;
        }

        /// <summary>
        /// このSmokeExhaustAreaに隣接するSmokeExhaustArea IDを設定する。
        /// </summary>
        /// <remarks>無効な防煙区画IDが設定された場合でも、自防煙区画以外の他の防煙区画に対して参照可能となる。</remarks>
        /// <param name="newAdjacentAreaIds">新たに設定する隣接する防煙区画ID。</param>
        public void SetAdjacentAreas(List<uint> newAdjacentAreaIds) {
            // First unlinks, on both sides, every current ID missing from the new list. It then
            // links, on both sides, every valid new ID not yet present.
            List<uint> areasToRemove = new List<uint>();
            foreach (uint areaId in this.adjacentAreaIds) {
                // このSmokeExhaustArea::AdjacentAreaIDsコレクションの中で、newAdjacentAreaIdsの中に存在しないID値を探す
                if (!newAdjacentAreaIds.Contains(areaId)) {
                    // 一致しないID値が見つかった場合、このidは削除対象
                    areasToRemove.Add(areaId);
                }
            }
            foreach (uint id in areasToRemove) {
                this.RemoveAdjacentArea(id);
            }
            foreach (uint areaId in newAdjacentAreaIds) {
                if ((areaId != SmokeExhaustArea.InvalidId) && (!this.adjacentAreaIds.Contains(areaId))) {
                    this.AddAdjacentArea(areaId);
                }
            }
            // After partners are updated, the stored list is replaced with the argument exactly.
            // That includes its order, duplicates, InvalidId entries and IDs that AddAdjacentArea
            // rejected. Only accepted IDs have this area recorded on the partner side.
            this.adjacentAreaIds.Clear();
            this.adjacentAreaIds.AddRange(newAdjacentAreaIds);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// このSmokeExhaustAreaに隣接するSmokeExhaustAreaのIDを追加する。
        /// </summary>
        /// <remarks>無効な防煙区画ID、自防煙区画のID、存在しない防煙区画のIDが指定された場合は何もしない。</remarks>
        /// <param name="adjacentAreaId">隣接する防煙区画のID。</param>
        public void AddAdjacentArea(uint adjacentAreaId) {
            // Rejects InvalidId, this area's own ID, IDs already listed and IDs the parent setting
            // cannot resolve. Only then is the link added to both areas.
            if ((adjacentAreaId != SmokeExhaustArea.InvalidId) && (adjacentAreaId != this.id)) {
                if (this.adjacentAreaIds.Contains(adjacentAreaId)) {
                    GC.KeepAlive(this);
                    return;
                }
                SmokeExhaustArea area0 = this.parentSetting.get_Area(adjacentAreaId);
                if (area0 == null) {
                    GC.KeepAlive(this);
                } else {
                    this.adjacentAreaIds.Add(adjacentAreaId);
                    // Keeps adjacency symmetric: the partner lists this area back, without
                    // duplicates.
                    if (!area0.adjacentAreaIds.Contains(this.id)) {
                        area0.adjacentAreaIds.Add(this.id);
                    }
                    GC.KeepAlive(this);
                }
            } else {
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// このSmokeExhaustAreaに隣接するSmokeExhaustAreaのIDを削除する。
        /// </summary>
        /// <remarks>存在しないID値を指定した場合は、何もしません。</remarks>
        /// <param name="adjacentAreaId">削除するIDの値。</param>
        public void RemoveAdjacentArea(uint adjacentAreaId) {
            // IDs that are not listed are ignored. If the partner no longer resolves, only this
            // side is removed.
            if (this.adjacentAreaIds.Contains(adjacentAreaId)) {
                this.adjacentAreaIds.Remove(adjacentAreaId);
                SmokeExhaustArea area0 = this.parentSetting.get_Area(adjacentAreaId);
                if (area0 == null) {
                    GC.KeepAlive(this);
                } else {
                    area0.adjacentAreaIds.Remove(this.id);
                    GC.KeepAlive(this);
                }
            } else {
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 指定したIDを含むかどうかを調べる。
        /// </summary>
        /// <remarks>存在しないID値を指定した場合でもエラーは起きない。</remarks>
        /// <param name="adjacentAreaId">存在するかどうかを調べるAreaId。</param>
        /// <returns>存在する場合はtrue、そうでない場合はfalse。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsAdjacentArea(uint adjacentAreaId) {
            bool retvalue = this.adjacentAreaIds.Contains(adjacentAreaId);
            GC.KeepAlive(this);
            return retvalue;
        }
        /// <summary>
        /// 隣接する防煙区画の設定を全て削除する。
        /// </summary>
        public void ClearAdjacentAreas() {
            // Copies the IDs first because RemoveAdjacentArea removes entries from
            // adjacentAreaIds, and changing a list while enumerating it would throw.
            List<uint> areaIdsToRemove = new List<uint>();
            foreach (var aId in this.adjacentAreaIds) {
                areaIdsToRemove.Add(aId);
            }
            foreach (var aId in areaIdsToRemove) {
                this.RemoveAdjacentArea(aId);
            }
        }
        /// <summary>
        /// このSmokeExhaustAreaと隣接するSmokeExhaustAreaのリストを取得する。
        /// </summary>
        /// <returns>隣接する防煙区画のリスト。</returns>
        public List<SmokeExhaustArea> GetAdjacentAreas() {
            // IDs that the parent setting cannot resolve are dropped, so the result can be shorter
            // than AdjacentAreaIDs.
            List<SmokeExhaustArea> areas = new List<SmokeExhaustArea>();
            foreach (uint adjacentAreaId in this.adjacentAreaIds) {
                SmokeExhaustArea smokeExhaustArea = this.parentSetting.get_Area(adjacentAreaId);
                if (smokeExhaustArea != null) {
                    areas.Add(smokeExhaustArea);
                }
            }
            GC.KeepAlive(this);
            return areas;
        }
        /// <summary>
        /// 同期する防煙区画のSmokeExhaustArea IDを設定する。
        /// </summary>
        /// <remarks>無効な防煙区画IDは追加されない。</remarks>
        /// <param name="newSynchronousAreaIds">新たに設定する同期する防煙区画のIDコレクション。</param>
        public void SetSynchronousAreas(List<uint> newSynchronousAreaIds) {
            // Unlinks IDs missing from the new list and links new ones through the propagating Add
            // and Remove methods. The stored list therefore ends up as whatever those methods
            // produce, which can include areas reached through other links.
            List<uint> areasToRemove = new List<uint>();
            foreach (uint areaId in this.synchronousAreaIds) {
                // このSmokeExhaustArea::SynchronousAreaIDsコレクションの中で、newSynchronousAreaIdsの中に存在しないID値を探す
                if (!newSynchronousAreaIds.Contains(areaId)) {
                    // 一致しないID値が見つかった場合、このidは削除対象
                    areasToRemove.Add(areaId);
                }
            }
            foreach (uint id in areasToRemove) {
                this.RemoveSynchronousArea(id);
            }
            foreach (uint areaId in newSynchronousAreaIds) {
                if ((areaId != SmokeExhaustArea.InvalidId) && (!this.synchronousAreaIds.Contains(areaId))) {
                    this.AddSynchronousArea(areaId);
                }
            }
        }
        /// <summary>
        /// 同期する防煙区画のIDを追加する。
        /// </summary>
        /// <remarks>無効な防煙区画ID、自防煙区画のID、存在しない防煙区画のIDは追加されない。</remarks>
        /// <param name="synchronousAreaId">同期する防煙区画のID。</param>
        public void AddSynchronousArea(uint synchronousAreaId) {
            // After the direct link, gathers every area reachable through synchronous links and
            // makes each of them list all the others. For example, with A–B and C–D linked,
            // A.AddSynchronousArea(C) leaves A, B, C and D each listing the other three.
            this.AddSynchronousAreaCore(synchronousAreaId);
            UInt32Collection allSynchronousAreaIds = this.GetAllSynchronousAreaIDs();
            UInt32Collection passAreaIds = new UInt32Collection();
            AddSynchronousArea_AddAllSynchronousAreaIDs(this.parentSetting, this.id, allSynchronousAreaIds, passAreaIds);
            GC.KeepAlive(this);
        }
        private void AddSynchronousAreaCore(uint synchronousAreaId) {
            // Same guards as AddAdjacentArea: InvalidId, own ID, an existing entry or an
            // unresolved area leave both sides unchanged.
            if ((synchronousAreaId != SmokeExhaustArea.InvalidId) && (synchronousAreaId != this.id)) {
                if (this.synchronousAreaIds.Contains(synchronousAreaId)) {
                    GC.KeepAlive(this);
                    return;
                }
                SmokeExhaustArea area0 = this.parentSetting.get_Area(synchronousAreaId);
                if (area0 == null) {
                    GC.KeepAlive(this);
                    return;
                }

                this.synchronousAreaIds.Add(synchronousAreaId);
                if (!area0.synchronousAreaIds.Contains(this.id)) {
                    area0.synchronousAreaIds.Add(this.id);
                }
                GC.KeepAlive(this);
            }
        }
        private static void AddSynchronousArea_AddAllSynchronousAreaIDs(SmokeExhaustAreaSetting parentSetting, uint targetAreaId, UInt32Collection allSynchronousAreaIds, UInt32Collection passedAreaIds) {
            // Synchronous links are two-sided, so the graph always has cycles (A→B→A). The visited
            // set stops the recursion from returning to an area it has already handled.
            if (passedAreaIds.Contains(targetAreaId)) {
                return;
            }
            passedAreaIds.Add(targetAreaId);
            SmokeExhaustArea area0 = parentSetting.get_Area(targetAreaId);
            if (area0 == null) {
                return;
            }
            // The collected ID set includes this area's own ID. AddSynchronousAreaCore skips it,
            // so no area ever lists itself.
            foreach (uint areaId in allSynchronousAreaIds) {
                area0.AddSynchronousAreaCore(areaId);
            }
            // Takes a snapshot because the recursive calls add back-links to this same list, which
            // would break an ongoing enumeration.
            List<uint> currentSynchronousAreaIds = new List<uint>();
            foreach (uint areaId in area0.synchronousAreaIds) {
                currentSynchronousAreaIds.Add(areaId);
            }
            foreach (uint areaId in currentSynchronousAreaIds) {
                AddSynchronousArea_AddAllSynchronousAreaIDs(parentSetting, areaId, allSynchronousAreaIds, passedAreaIds);
            }
        }

        /// <summary>
        /// 同期する防煙区画のIDを削除する。
        /// </summary>
        /// <param name="synchronousAreaId">同期する防煙区画のID。</param>
        public void RemoveSynchronousArea(uint synchronousAreaId) {
            // Breaks the direct link, then removes the ID from every area still reachable. For
            // example, with A, B and C all linked, A.RemoveSynchronousArea(C) leaves A–B linked
            // and C with no links.
            this.RemoveSynchronousAreaCore(synchronousAreaId);
            UInt32Collection areaIds = this.GetAllSynchronousAreaIDs();
            foreach (uint areaId in areaIds) {
                SmokeExhaustArea area0 = this.parentSetting.get_Area(areaId);
                if (area0 == null) {
                    continue;
                }
                area0.RemoveSynchronousAreaCore(synchronousAreaId);
            }
            GC.KeepAlive(this);
        }
        private void RemoveSynchronousAreaCore(uint synchronousAreaId) {
            // An area never holds its own ID, and this guard stops the propagation loop from
            // altering the removed area itself when it is still reachable.
            if (synchronousAreaId == this.id) {
                return;
            }
            if (!this.synchronousAreaIds.Contains(synchronousAreaId)) {
                GC.KeepAlive(this);
                return;
            }
            this.synchronousAreaIds.Remove(synchronousAreaId);
            SmokeExhaustArea area0 = this.parentSetting.get_Area(synchronousAreaId);
            if (area0 == null) {
                GC.KeepAlive(this);
                return;
            }
            area0.synchronousAreaIds.Remove(this.id);
            GC.KeepAlive(this);
        }
        private UInt32Collection GetAllSynchronousAreaIDs() {
            UInt32Collection allAreaIds = new UInt32Collection();
            UInt32Collection passedAreaIds = new UInt32Collection();
            // Depth-first walk from this area. The result always contains this area's own ID.
            GetAllSynchronousAreaIDsCore(this.parentSetting, this.id, allAreaIds, passedAreaIds);
            GC.KeepAlive(this);
            return allAreaIds;
        }
        private static void GetAllSynchronousAreaIDsCore(SmokeExhaustAreaSetting parentSetting, uint areaId, UInt32Collection getAreaIds, UInt32Collection passedAreaIds) {
            if (passedAreaIds.Contains(areaId)) {
                return;
            }
            passedAreaIds.Add(areaId);
            // IDs are collected before the lookup, so the result can include IDs that the parent
            // setting no longer resolves.
            if (!getAreaIds.Contains(areaId)) {
                getAreaIds.Add(areaId);
            }
            SmokeExhaustArea area0 = parentSetting.get_Area(areaId);
            if (area0 == null) {
                return;
            }
            foreach (uint synchronousAreaId in area0.synchronousAreaIds) {
                GetAllSynchronousAreaIDsCore(parentSetting, synchronousAreaId, getAreaIds, passedAreaIds);
            }
        }
        
        /// <summary>
        /// 指定したIDを含むかどうかを調べる。
        /// </summary>
        /// <remarks>存在しないID値を指定した場合でもエラーは起きない。</remarks>
        /// <param name="synchronousAreaId">存在するかどうかを調べる同期AreaのID。</param>
        /// <returns>存在する場合はtrue、そうでない場合はfalse。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsSynchronousArea(uint synchronousAreaId) {
            bool retvalue = this.synchronousAreaIds.Contains(synchronousAreaId);
            GC.KeepAlive(this);
            return retvalue;
        }
        /// <summary>
        /// 同期する防煙区画の設定を全て削除する。
        /// </summary>
        public void ClearSynchronousAreas() {
            // Only the first entry is handled. Removing this area through that partner propagates
            // through the linked group and also empties this list, and the loop stops before the
            // enumerator would see that changed list.
            foreach (uint areaId in this.synchronousAreaIds) {
                if (areaId == SmokeExhaustArea.InvalidId) { break; }
                SmokeExhaustArea area0 = this.parentSetting.get_Area(areaId);
                if (area0 == null) {
                    GC.KeepAlive(this);
                    break;
                }
                // The partner performs the removal so that the propagation starts from an area
                // that is still linked to the rest of the group.
                area0.RemoveSynchronousArea(this.id);
                GC.KeepAlive(this);
                break;
            }
        }
        /// <summary>
        /// このSmokeExhaustAreaと同期するSmokeExhaustAreaのリストを取得する。
        /// </summary>
        /// <returns>同期する防煙区画のリスト。</returns>
        public List<SmokeExhaustArea> GetSynchronousAreas() {
            List<SmokeExhaustArea> areas = new List<SmokeExhaustArea>();
            foreach (uint synchronousAreaId in this.synchronousAreaIds) {
                SmokeExhaustArea smokeExhaustArea = this.parentSetting.get_Area(synchronousAreaId);
                if (smokeExhaustArea != null) {
                    areas.Add(smokeExhaustArea);
                }
            }
            GC.KeepAlive(this);
            return areas;
        }

        /// <summary>
        /// Reads fields under the key prefix in the same layout that Write uses. Each ID list is
        /// rebuilt from its stored count, and partner lists and cached reference-space values are
        /// left unchanged.
        /// </summary>
        public void Read(DictionaryReader reader, string key) {
            reader.ReadUInt32(key + @"ID", ref this.id);
            reader.ReadUInt32(key + @"GroupID", ref this.groupId);
            reader.ReadString(key + @"Name", ref this.name);
            reader.ReadString(key + @"BaseFloorName", ref this.baseFloorName);
            int adjacentAreaCount = 0;
            reader.ReadInt32(key + @"AdjacentAreaCount", ref adjacentAreaCount);
            // Replaces the list rather than merging. A count of zero leaves it empty.
            this.adjacentAreaIds.Clear();
            uint adjacentAreaId = 0;
            for (int i = 0; i < adjacentAreaCount; i++) {
                reader.ReadUInt32(key + @"AdjacentAreaID." + i.ToString(), ref adjacentAreaId);
                this.adjacentAreaIds.Add(adjacentAreaId);
            }
            int synchronousAreaCount = 0;
            reader.ReadInt32(key + @"SynchronousAreaCount", ref synchronousAreaCount);
            this.synchronousAreaIds.Clear();
            uint synchronousAreaId = 0;
            for (int i = 0; i < synchronousAreaCount; i++) {
                reader.ReadUInt32(key + @"SynchronousAreaID." + i.ToString(), ref synchronousAreaId);
                this.synchronousAreaIds.Add(synchronousAreaId);
            }
            reader.ReadEntityKey(key + @"ReferenceSpaceEntityKey", ref this.referenceSpaceEntityKey);
            reader.ReadDouble(key + @"AreaSize", ref this.areaSize);
            reader.ReadDouble(key + @"PassingAirSpeed", ref this.passingAirSpeed);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Writes raw fields, so an automatic state round-trips as an empty name or a negative
        /// size. With key "A1.", the adjacent IDs go under "A1.AdjacentAreaID.0",
        /// "A1.AdjacentAreaID.1", and so on.
        /// </summary>
        public void Write(DictionaryWriter writer, string key) {
            uint areaId = this.id;
            writer.WriteUInt32(key + @"ID", areaId);
            areaId = this.groupId;
            writer.WriteUInt32(key + @"GroupID", areaId);
            string name = this.name;
            writer.WriteString(key + @"Name", name);
            string floorName = this.baseFloorName;
            writer.WriteString(key + @"BaseFloorName", floorName);
            // The count is written before the entries so that Read knows how many indexed keys to
            // fetch.
            writer.WriteInt32(key + @"AdjacentAreaCount", this.adjacentAreaIds.Count);
            int index1 = 0;
            foreach (uint adjacentAreaId in this.adjacentAreaIds) {
                writer.WriteUInt32(key + @"AdjacentAreaID." + index1.ToString(), adjacentAreaId);
                index1++;
            }
            writer.WriteInt32(key + @"SynchronousAreaCount", this.synchronousAreaIds.Count);
            int index2 = 0;
            foreach (uint synchronousAreaId in this.synchronousAreaIds) {
                writer.WriteUInt32(key + @"SynchronousAreaID." + index2.ToString(), synchronousAreaId);
                index2++;
            }
            writer.WriteEntityKey(key + @"ReferenceSpaceEntityKey", this.referenceSpaceEntityKey);
            double areaSize = this.areaSize;
            writer.WriteDouble(key + @"AreaSize", areaSize);
            double passingAirSpeed = this.passingAirSpeed;
            writer.WriteDouble(key + @"PassingAirSpeed", passingAirSpeed);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Copies stored values only. The parent setting and all cached reference-space values of
        /// this instance are kept, so derived values such as Name can differ from the source's.
        /// </summary>
        public void Copy(SmokeExhaustArea smokeExhaustArea) {
            this.id = smokeExhaustArea.id;
            this.groupId = smokeExhaustArea.groupId;
            this.adjacentAreaIds.Clear();
            foreach (uint adjacentAreaId in smokeExhaustArea.adjacentAreaIds) {
                this.adjacentAreaIds.Add(adjacentAreaId);
            }
            this.synchronousAreaIds.Clear();
            foreach (uint synchronousAreaId in smokeExhaustArea.synchronousAreaIds) {
                this.synchronousAreaIds.Add(synchronousAreaId);
            }
            this.name = smokeExhaustArea.name;
            this.baseFloorName = smokeExhaustArea.baseFloorName;
            this.referenceSpaceEntityKey = smokeExhaustArea.referenceSpaceEntityKey;
            this.areaSize = smokeExhaustArea.areaSize;
            this.passingAirSpeed = smokeExhaustArea.passingAirSpeed;
        }
        /// <summary>
        /// Gives a copy that belongs to another parent setting. The constructor arguments are
        /// overwritten by Copy anyway.
        /// </summary>
        internal SmokeExhaustArea Clone(SmokeExhaustAreaSetting parentSetting) {
            SmokeExhaustArea smokeExhaustArea = new SmokeExhaustArea(parentSetting, this.id, this.baseFloorName);
            smokeExhaustArea.Copy(this);
            return smokeExhaustArea;
        }
        #region Object
        /// <summary>
        /// Returns the raw stored name, which is empty or null for auto-named areas rather than the
        /// derived Name.
        /// </summary>
        public override string ToString() {
            return this.name;
        }
        #endregion

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEquals(SmokeExhaustArea area) {
            // Compares raw stored fields, including the exact area size values, and ignores cached
            // values and the parent setting.
            if (this.id != area.id) { return false; }
            if (this.groupId != area.groupId) { return false; }
            if (this.name != area.name) {
                GC.KeepAlive(this);
                return false;
            }
            if (this.baseFloorName != area.baseFloorName) {
                GC.KeepAlive(this);
                return false;
            }
            if (this.referenceSpaceEntityKey != area.referenceSpaceEntityKey) {
                GC.KeepAlive(this);
                return false;
            }
            if (this.areaSize != area.areaSize) { return false; }
            if (this.passingAirSpeed != area.passingAirSpeed) { return false; }
            int adjacentAreaIDsCount = area.adjacentAreaIds.Count;
            if (this.adjacentAreaIds.Count != adjacentAreaIDsCount) {
                GC.KeepAlive(this);
                return false;
            }
            int synchronousAreaIDsCount = area.synchronousAreaIds.Count;
            if (this.synchronousAreaIds.Count != synchronousAreaIDsCount) {
                GC.KeepAlive(this);
                return false;
            }
            // List comparison depends on order: [1, 2] and [2, 1] are treated as different.
            for (int index = 0; index < this.adjacentAreaIds.Count; ++index) {
                if (this.adjacentAreaIds[index] != area.adjacentAreaIds[index]) { return false; }
            }
            for (int index = 0; index < this.synchronousAreaIds.Count; ++index) {
                if (this.synchronousAreaIds[index] != area.synchronousAreaIds[index]) {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }
        public static SmokeExhaustArea CreateInvalidSmokeExhaustArea() {
            // With no parent setting, SetName skips the uniqueness check and stores the fixed
            // placeholder name unchanged.
            SmokeExhaustArea smokeExhaustArea = new SmokeExhaustArea(parentSetting: null, id: InvalidId, baseFloorName: string.Empty);
            smokeExhaustArea.SetName("未設定");
            return smokeExhaustArea;
        }

        /// <summary>
        /// Resolves IDs to areas and supplies the other areas for name checks. It is null for areas
        /// made by CreateInvalidSmokeExhaustArea.
        /// </summary>
        private SmokeExhaustAreaSetting parentSetting;
        private uint id;
        private uint groupId;
        /// <summary>
        /// Holds raw adjacent IDs. The add and remove methods keep it two-sided, but Read and
        /// SetAdjacentAreas store lists as given.
        /// </summary>
        private List<uint> adjacentAreaIds;
        private List<uint> synchronousAreaIds;
        /// <summary>
        /// Empty or null means the name is automatic.
        /// </summary>
        private string name;
        private string cacheSpaceName;
        /// <summary>
        /// When not null, Name returns it ahead of any other name source.
        /// </summary>
        private string cacheSpaceNameWithIndex;
        private string cacheSpaceBaseFloorName;
        /// <summary>
        /// Null means no reference-space size is cached.
        /// </summary>
        private double? cacheSpaceAreaSize;
        private string baseFloorName;
        private EntityKey referenceSpaceEntityKey;
        /// <summary>
        /// A negative value means the size is automatic.
        /// </summary>
        private double areaSize;
        private double passingAirSpeed;
    }
}
