/*
 * Holds an in-memory tree of electrical boards, the main lines that hang from them, circuit items
 * and board classifications, all keyed by numeric IDs from one shared counter. The constructor
 * seeds a root board and a root classification. AddMainLineItem attaches main lines under the
 * root, and AddBoardItem attaches boards under the currently active main line. The Remove methods
 * cascade downwards through child main lines and circuits, while the Link, Unlink and DeleteEntity
 * methods keep a reverse index from entity keys to board IDs in step, and Read rebuilds that
 * index. Read and Write persist every collection through flat string keys; Copy, Clone and Equals
 * work on the whole set, and static helpers build display strings and property-ID keys.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Text;

namespace ValleLia.Tools
{
    /// <summary>
    /// Marked for .NET serialization, so every instance field is part of the serialized graph,
    /// including the dictionaries and the reference to the board type setting. Read and Write are a
    /// separate, key-based path.
    /// </summary>
    [Serializable()]
    public class ElectricBoardManagementInfo
    {
        /// <summary>
        /// 盤管理情報のルートとなる盤のID
        /// </summary>
        public const uint RootBoardItemID = 0x80000000;
        /// <summary>
        /// 盤管理情報のルートとなる盤の分類のID
        /// </summary>
        public const uint RootBoardClassificationItemID = 0x80000001;

        // ElectricBoardManagementInfoの情報のため、拡張プロパティの情報でないことに注意。
        ElectricBoardTypeSetting referenceBoardTypeSetting;
        /// <summary>
        /// Keyed by ElectricCircuitNumberInfo. CircuitNumberInfoOfCircuitNumbers groups these keys,
        /// and Read, Copy and Equals clear, refill or compare the collection. It starts as an empty
        /// instance, and SetAutoSumEquipmentInfos replaces the reference outright.
        /// </summary>
        ElectricBoardManagementAutoSumEquipmentInfos autoSumEquipmentInfos;

        /// <summary>
        /// Every board by ID, including the root board under RootBoardItemID. RootBoardItem indexes
        /// this dictionary directly, so the root entry must be present whenever boards or main
        /// lines are added.
        /// </summary>
        Dictionary<uint, ElectricBoardManagementInfoBoardItem> boardItems;
        /// <summary>
        /// Reverse index from an entity key to the IDs of the boards linked to it. A board carries
        /// one EntityKey, so LinkEntityToBoardItem removes a board's ID from its old key before
        /// adding it under the new one. UnlinkEntityToBoardItem(uint) drops a collection once it
        /// empties instead of leaving it behind.
        /// </summary>
        Dictionary<EntityKey, UInt32Collection> boardIDsOfEntityKeys;
        /// <summary>
        /// Main lines by ID. AddMainLineItem always gives them the root board as parent.
        /// </summary>
        Dictionary<uint, ElectricBoardManagementInfoMainLineItem> mainLineItems;
        /// <summary>
        /// Circuits by ID. They are created by AddCircuitItem and removed by RemoveCircuitItem or
        /// by the removal of their parent board.
        /// </summary>
        Dictionary<uint, ElectricBoardManagementInfoCircuitItem> circuitItems;
        /// <summary>
        /// An ordered list rather than a dictionary, because order is meaningful here:
        /// SetOrderBoardClassificationItems rewrites it, Write stores it by position, and Equals
        /// compares it position by position. Lookups by ID, name or board type are linear scans
        /// that return the first match.
        /// </summary>
        List<ElectricBoardClassificationItem> boardClassificationItems;

        /// <summary>
        /// One counter shared by boards, main lines, circuits and classifications, so an ID is
        /// unique across all four kinds. It starts at 1000, and each Add uses the current value and
        /// then increments it. Read and Copy restore it so that later additions do not collide with
        /// loaded IDs. Removals never lower it.
        /// </summary>
        uint nextID;

        /// <summary>
        /// Builds the minimal starting state: empty collections, the counter at 1000, and the root
        /// classification and root board, which take the fixed constants rather than counter
        /// values. The root board is placed in the root classification. The reference board type
        /// setting stays null, so ActiveMainLineID reports 0 until SetReferenceBoardTypeSetting is
        /// called.
        /// </summary>
        public ElectricBoardManagementInfo()
        {
            this.boardItems = new Dictionary<uint, ElectricBoardManagementInfoBoardItem>();
            this.boardIDsOfEntityKeys = new Dictionary<EntityKey, UInt32Collection>();
            this.mainLineItems = new Dictionary<uint, ElectricBoardManagementInfoMainLineItem>();
            this.circuitItems = new Dictionary<uint, ElectricBoardManagementInfoCircuitItem>();
            this.boardClassificationItems = new List<ElectricBoardClassificationItem>();
            this.nextID = 1000;

            // 初期状態のため、ルートの盤と盤分類を作成する。
            ElectricBoardClassificationItem cfi = new ElectricBoardClassificationItem(this);
            cfi.Name = "未分類";
            cfi.ID = RootBoardClassificationItemID;
            cfi.BoardTypeID = 1000000;
            this.boardClassificationItems.Add(cfi);

            ElectricBoardManagementInfoBoardItem bl = new ElectricBoardManagementInfoBoardItem(this);
            bl.Name = "発電所";
            bl.ID = RootBoardItemID;
            bl.BoardClassificationID = RootBoardClassificationItemID;

            // RootBoardItem depends on this entry. get_BoardItems and
            // ContainsBoardItemsInRootBoardClassification skip it by its ID.
            this.boardItems[RootBoardItemID] = bl;

            this.autoSumEquipmentInfos = new ElectricBoardManagementAutoSumEquipmentInfos();
        }

        /// <summary>
        /// Null until SetReferenceBoardTypeSetting is called. While it is null, ActiveMainLineID
        /// returns 0 and GetBoardTypeID returns 0 for every name.
        /// </summary>
        public ElectricBoardTypeSetting ReferenceBoardTypeSetting
        {
            get { return this.referenceBoardTypeSetting; }
        }

        /// <summary>
        /// Returns the live collection rather than a copy, so changes made through it show up in
        /// Write, Copy and Equals.
        /// </summary>
        public ElectricBoardManagementAutoSumEquipmentInfos ElectricBoardManagementAutoSumEquipmentInfos
        {
            get { return this.autoSumEquipmentInfos; }
        }

        /// <summary>
        /// Only stores the reference and checks nothing. Copy does not transfer this field, so a
        /// clone needs this call again before its ActiveMainLineID can return anything but 0.
        /// </summary>
        public void SetReferenceBoardTypeSetting(ElectricBoardTypeSetting boardTypeSetting)
        {
            this.referenceBoardTypeSetting = boardTypeSetting;
        }

        /// <summary>
        /// Replaces the reference. Read, Write, Copy, Equals and CircuitNumberInfoOfCircuitNumbers
        /// then act on the object passed here.
        /// </summary>
        public void SetAutoSumEquipmentInfos(ElectricBoardManagementAutoSumEquipmentInfos autoSumEquipmentInfos)
        {
            this.autoSumEquipmentInfos = autoSumEquipmentInfos;
        }

        /// <summary>
        /// 全ての配線番号情報から、親となる盤名と回路名の組み合わせのため、盤配線情報のリストの、ディクショナリを列挙する。
        /// </summary>
        public Dictionary<Tuple<string, string>, List<ElectricCircuitNumberInfo>> CircuitNumberInfoOfCircuitNumbers
        {
            // Builds a fresh dictionary on each read, so callers may change the result freely.
            // Keys are (ParentBoardName, CircuitNumberName) tuples. Tuple compares by value, so
            // circuit number infos with equal names fall into the same list, in the order the keys
            // are enumerated.
            get
            {
                List<ElectricCircuitNumberInfo> circuitNumberInfos = null;
                Dictionary<Tuple<string, string>, List<ElectricCircuitNumberInfo>> dictionary = new Dictionary<Tuple<string, string>, List<ElectricCircuitNumberInfo>>();
                Tuple<string, string> nameAndCircuitNumberName;

                foreach (ElectricCircuitNumberInfo circuitNumberInfo in this.autoSumEquipmentInfos.Keys)
                {
                    nameAndCircuitNumberName = new Tuple<string, string>(circuitNumberInfo.ParentBoardName, circuitNumberInfo.CircuitNumberName);
                    circuitNumberInfos = null;
                    // Example: infos named (B1, C1), (B1, C1) and (B2, C1) give two entries; the
                    // (B1, C1) list holds two infos and the other holds one.
                    if (!dictionary.TryGetValue(nameAndCircuitNumberName, out circuitNumberInfos))
                    {
                        circuitNumberInfos = new List<ElectricCircuitNumberInfo>();
                        dictionary[nameAndCircuitNumberName] = circuitNumberInfos;
                    }
                    circuitNumberInfos.Add(circuitNumberInfo);
                }

                return dictionary;
            }
        }

        /// <summary>get_BoardItem と同じ</summary>
        public ElectricBoardManagementInfoBoardItem BoardItem(uint id)
        {
            return get_BoardItem(id);
        }

        /// <summary>get_CircuitItem と同じ</summary>
        public ElectricBoardManagementInfoCircuitItem CircuitItem(uint id)
        {
            return get_CircuitItem(id);
        }

        /// <summary>
        /// Returns null for an unknown ID rather than throwing. DeleteEntity and
        /// UnlinkEntityToBoardItem rely on this to skip IDs whose boards are already gone.
        /// </summary>
        public ElectricBoardManagementInfoBoardItem get_BoardItem(uint id)
        {
            ElectricBoardManagementInfoBoardItem boardItem = null;
            if (!this.boardItems.TryGetValue(id, out boardItem))
            {
                return null;
            }

            return boardItem;
        }

        /// <summary>
        /// Like the other list properties here, this copies the keys into a new list, so callers
        /// can add or remove boards while looping over the result. It includes the root board ID
        /// and follows dictionary enumeration order, which is not sorted.
        /// </summary>
        public IList<uint> BoardIDs
        {
            get
            {
                List<uint> result = new List<uint>();

                foreach (uint id in this.boardItems.Keys)
                {
                    result.Add(id);
                }

                return result;
            }
        }
        /// <summary>
        /// Returns the boards of one classification, never the root board, sorted with
        /// ElectricBoardManagementInfoBoardItem.Comparer. An unknown classification ID gives an
        /// empty list.
        /// </summary>
        public IList<ElectricBoardManagementInfoBoardItem> get_BoardItems(uint boardClassificationID)
        {
            List<ElectricBoardManagementInfoBoardItem> result = new List<ElectricBoardManagementInfoBoardItem>();

            foreach(ElectricBoardManagementInfoBoardItem item in this.boardItems.Values)
            {
                // 分類IDが同じで、ルートでないことのみ。
                if (item.BoardClassificationID == boardClassificationID &&
                    item.ID != RootBoardItemID)
                {
                    result.Add(item);
                }
            }

            result.Sort(new ElectricBoardManagementInfoBoardItem.Comparer());

            return result;
        }

        public IList<ElectricBoardManagementInfoBoardItem> BoardItems
        {
            get
            {
                List<ElectricBoardManagementInfoBoardItem> result = new List<ElectricBoardManagementInfoBoardItem>();

                foreach (ElectricBoardManagementInfoBoardItem boardItem in this.boardItems.Values)
                {
                    result.Add(boardItem);
                }

                return result;
            }
        }

        /// <summary>
        /// Unlike get_BoardItems, this neither skips the root board nor sorts. Each name is kept
        /// once in first-seen order, so two boards that share a name under different main lines
        /// yield one entry.
        /// </summary>
        public IList<string> get_BoardNames(uint boardClassificationID)
        {
            List<string> result = new List<string>();

            foreach(ElectricBoardManagementInfoBoardItem item in this.boardItems.Values)
            {

                if (item.BoardClassificationID == boardClassificationID)
                {
                    if (!result.Contains(item.Name))
                    {
                        result.Add(item.Name);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Hands out the live index, not a copy, so any change made through it bypasses the Link
        /// and Unlink bookkeeping.
        /// </summary>
        public Dictionary<EntityKey, UInt32Collection> BoardIDsOfEntityKeys
        {
            get { return this.boardIDsOfEntityKeys; }
        }

        /// <summary>
        /// Wraps Dictionary.TryGetValue, so on a miss the ref argument is overwritten with null.
        /// The name-based TryGet methods in this class leave their argument untouched instead.
        /// </summary>
        public bool TryGetBoardItem(uint id, ref ElectricBoardManagementInfoBoardItem boardItem)
        {
            return this.boardItems.TryGetValue(id, out boardItem);
        }

        /// <summary>
        /// As with TryGetBoardItem, a miss sets boardIDs to null.
        /// </summary>
        public bool TryGetBoardIDs(EntityKey entityKey, ref UInt32Collection boardIDs)
        {
            return this.boardIDsOfEntityKeys.TryGetValue(entityKey, out boardIDs);
        }

        /// <summary>
        /// The new board gets the next counter ID and the active main line as parent, and is
        /// registered in the root board's secondary table under that main line. When no main line
        /// is active, the value used is 0. Nothing checks that the classification exists or that
        /// the name is unique; GetBoardItem later returns the first of several boards with the same
        /// name.
        /// </summary>
        public uint AddBoardItem(string name, uint boardClassificationID)
        {
            ElectricBoardManagementInfoBoardItem boardItem = new ElectricBoardManagementInfoBoardItem(this);
            boardItem.Name = name;
            boardItem.BoardClassificationID = boardClassificationID;
            boardItem.ID = this.nextID;
            boardItem.ParentMainLineID = this.ActiveMainLineID;
            // The increment comes right after the ID is taken. With nextID at 1005, this board
            // becomes 1005 and the next Add of any kind gets 1006.
            this.nextID++;

            this.boardItems[boardItem.ID] = boardItem;

            uint addID = boardItem.ID;
            this.RootBoardItem.BoardManagementSecondaryTable.AddChildBoard(this.ActiveMainLineID, addID);

            return boardItem.ID;
        }
        /// <summary>
        /// Places the board in the root classification, whose entry BoardClassificationItems and
        /// BoardClassificationIDs leave out.
        /// </summary>
        public uint AddBoardItem(string name)
        {
            return this.AddBoardItem(name, RootBoardClassificationItemID);
        }

        /// <summary>
        /// 親の主線に該当する名前の盤が1つでもあれば、その盤IDを返す。見つからなければ0を返す。
        /// </summary>
        /// <param name="mainLineID"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public uint GetBoardItem(uint mainLineID, string name)
        {
            // Scans every board, so cost grows with the board count. The name comparison is
            // ordinal and case-sensitive. Counter IDs start at 1000 and the root IDs are fixed
            // constants, so 0 marks a miss.
            foreach (ElectricBoardManagementInfoBoardItem boardItem in this.boardItems.Values)
            {
                if (boardItem.ParentMainLineID == mainLineID && boardItem.Name == name)
                {
                    return boardItem.ID;
                }
            }
            return 0;
        }

        /// <summary>
        /// Searches only the active main line. When none is active, it looks for boards whose
        /// ParentMainLineID is 0.
        /// </summary>
        public uint GetBoardItem(string name)
        {
            return this.GetBoardItem(this.ActiveMainLineID, name);
        }

        /// <summary>
        /// Collects the ID of every board with this name across all main lines, root included. An
        /// empty collection means no match.
        /// </summary>
        public UInt32Collection GetBoardItems(string name)
        {
            UInt32Collection result = new UInt32Collection();

            foreach (ElectricBoardManagementInfoBoardItem boardItem in this.boardItems.Values)
            {
                if (boardItem.Name == name)
                {
                    result.Add(boardItem.ID);
                }
            }
            
            return result;
        }

        /// <summary>
        /// 指定したIDの盤情報を削除する。
        /// </summary>
        /// <param name="id"></param>
        /// <param name="notDeleteIfLinkEntity"></param>
        public void RemoveBoardItem(uint id, bool notDeleteIfLinkEntity)
        {
            // 発電所に紐づくの削除では、すでに主線情報・配線遮断器情報が既に無い場合も含むため、個別に削除する。
            if (id != RootBoardItemID)
            {
                // The root board is never removed here, and an unknown ID does nothing.
                ElectricBoardManagementInfoBoardItem boardItem = get_BoardItem(id);
                if (boardItem != null)
                {
                    // Child main lines go first. RemoveMainLineItem removes their boards with
                    // notDeleteIfLinkEntity set to true, so linked descendant boards are moved to
                    // the active main line rather than dropped. This mutual recursion walks the
                    // whole subtree below this board.
                    foreach (uint mainLineID in boardItem.GetChildMainLineIDs())
                    {
                        RemoveMainLineItem(mainLineID);
                    }

                    // Each child circuit is also taken off this board's secondary table and out of
                    // the circuit dictionary.
                    foreach (uint circuitID in boardItem.GetChildCircuitIDs())
                    {
                        RemoveCircuitItem(circuitID);
                    }

                    // A board without a parent keeps its own dictionary entry; only its children
                    // have been removed by this point.
                    if (boardItem.ParentBoardItem == null)
                    {
                        return;
                    }

                    // エンティティと紐付いた盤を削除しないオプションなら、有効な主線へ移す
                    if (notDeleteIfLinkEntity && boardItem.IsLinkEntity())
                    {
                        // The board stays in boardItems and keeps its entity link, so the reverse
                        // index still points at a live board.
                        boardItem.MoveToMainLine(this.ActiveMainLineID);
                    }
                    else
                    {
                        // 親の情報から削除する処理を含む。
                        boardItem.ParentBoardItem.BoardManagementSecondaryTable.RemoveChildBoard(id);

                        // This does not update boardIDsOfEntityKeys. DeleteEntity drops the key
                        // itself afterwards, and index lookups through get_BoardItem and
                        // TryGetBoardItem skip IDs that are gone.
                        this.boardItems.Remove(id);
                    }
                }
            }
        }
        /// <summary>
        /// 指定したIDの盤情報を削除する。
        /// </summary>
        /// <param name="id"></param>
        public void RemoveBoardItem(uint id)
        {
            // Full removal: a linked board is deleted, not moved.
            RemoveBoardItem(id, false);
        }

        /// <summary>
        /// Linear, ordinal name check over all boards, root included.
        /// </summary>
        public bool ContainsBoardItem(string name)
        {
            foreach (ElectricBoardManagementInfoBoardItem boardItem in this.boardItems.Values)
            {
                if (boardItem.Name == name)
                {
                    return true;
                }
            }

            return false;
        }

        public bool ContainsBoardItem(uint id)
        {
            return this.boardItems.ContainsKey(id);
        }
        /// <summary>
        /// True while the key has an entry in the index. UnlinkEntityToBoardItem(uint) removes that
        /// entry once its last ID is taken out.
        /// </summary>
        public bool ContainsBoardItems(EntityKey entityKey)
        {
            return this.boardIDsOfEntityKeys.ContainsKey(entityKey);
        }


        /// <summary>
        /// エンティティキーを盤IDに紐付ける。
        /// </summary>
        /// <param name="entityKey"></param>
        /// <param name="id"></param>
        public void LinkEntityToBoardItem(EntityKey entityKey, uint id)
        {
            UInt32Collection boardIDs = null;
            ElectricBoardManagementInfoBoardItem boardItem = null;


            // An unknown board ID does nothing, so the key is not added to the index.
            if (this.boardItems.TryGetValue(id, out boardItem))
            {
                // A board holds one EntityKey. Relinking to a new key first removes the board's
                // ID from the old key's collection.
                this.UnlinkEntityToBoardItem(id);
                boardItem.EntityKey = entityKey;

                boardIDs = null;
                // Example: linking board 1010 to key K while it was linked to J first removes 1010
                // from J, dropping J if 1010 was its only board. It then sets the board's key and
                // adds 1010 under K, creating K's collection if needed. Relinking to the same key
                // ends with the same single entry.
                if (!this.boardIDsOfEntityKeys.TryGetValue(entityKey, out boardIDs))
                {
                    boardIDs = new UInt32Collection();
                    this.boardIDsOfEntityKeys[entityKey] = boardIDs;
                }
                // 盤IDがなければ、追加する
                if (!boardIDs.Contains(id))
                {
                    boardIDs.Add(id);
                }
            }
        }


        /// <summary>
        /// 指定したエンティティキーの関係を消し、エンティティの紐付け無しにする。
        /// </summary>
        /// <param name="entityKey"></param>
        public void UnlinkEntityToBoardItem(EntityKey entityKey)
        {
            UInt32Collection boardIDs = null;

            // An unknown key does nothing.
            if (!this.boardIDsOfEntityKeys.TryGetValue(entityKey, out boardIDs))
            {
                return;
            }

            ElectricBoardManagementInfoBoardItem boardItem = null;
            // Every board that still exists loses its key, and IDs whose board is gone are
            // skipped. The key is then dropped as a whole.
            foreach (uint id in boardIDs)
            {
                boardItem = get_BoardItem(id);
                if (boardItem != null)
                {
                    boardItem.EntityKey = EntityKey.Empty;
                }
            }
            this.boardIDsOfEntityKeys.Remove(entityKey);
        }

        /// <summary>
        /// 指定したIDの盤情報を紐付けを消し、エンティティの紐付け無しにする。
        /// </summary>
        /// <param name="id"></param>
        public void UnlinkEntityToBoardItem(uint id)
        {
            UInt32Collection boardIDs = null;
            EntityKey entityKey;

            ElectricBoardManagementInfoBoardItem boardItem = null;
            // The board's current key is read before it is cleared, because that key is what
            // locates the board in the reverse index.
            bool exist = this.boardItems.TryGetValue(id, out boardItem);
            if (exist)
            {
                entityKey = boardItem.EntityKey;
                boardItem.EntityKey = EntityKey.Empty;
                boardIDs = null;
                if (this.boardIDsOfEntityKeys.TryGetValue(entityKey, out boardIDs))
                {
                    this.boardIDsOfEntityKeys[entityKey] = boardIDs;
                    boardIDs.Remove(id);
                    // Dropping an emptied collection keeps ContainsBoardItems and DeleteEntity
                    // from seeing a key with no boards.
                    if (boardIDs.Count == 0)
                    {
                        this.boardIDsOfEntityKeys.Remove(entityKey);
                    }
                }
            }
        }

        /// <summary>
        /// エンティティ削除時に、関係する盤を再帰的に呼び出す。
        /// </summary>
        /// <param name="boardID"></param>
        /// <param name="getBoardIDs"></param>
        void DeleteEntity_GetAllBoardIDs(uint boardID, List<uint> getBoardIDs)
        {
            // Depth-first, parent before children. A board is added only when it is a switch board
            // type and not the root, and only then are the boards under its child main lines
            // visited. Every visited ID is expected to exist, since the result of get_BoardItem is
            // used without a null check.
            ElectricBoardManagementInfoBoardItem boardItem = get_BoardItem(boardID);
            if (boardItem.IsSwitchBoardType && !boardItem.IsRootBoard)// 予定を入れて、まだ作成していない盤は発電所であったり、遮断器を持たない盤なので対象外。
            {
                getBoardIDs.Add(boardID);

                foreach (uint mainLineID in boardItem.GetChildMainLineIDs())
                {
                    IEnumerable<uint> childDescendantBoardIDs = this.get_MainLineItem(mainLineID).GetChildBoardIDs();
                    ElectricBoardManagementInfoBoardItem descendantBoardItem;
                    foreach (uint descendantBoardID in childDescendantBoardIDs)
                    {
                        descendantBoardItem = this.get_BoardItem(descendantBoardID);

                        DeleteEntity_GetAllBoardIDs(descendantBoardItem.ID, getBoardIDs);
                    }
                }
            }
        }
        /// <summary>
        /// エンティティキーを削除し、主線削除からの削除なら、削除で作られた空白行にしておく。
        /// </summary>
        /// 親の主線から削除する処理が動作しているため、AUTO親盤の状態で元々親盤であった主線については上の階層に移されるため、ここでは遮断器については更に下へたどる必要がある。
        /// <param name="entityKey"></param>
        /// <param name="removedSwitchBoardIDs"></param>
        /// <returns></returns>
        public bool DeleteEntity(EntityKey entityKey, ref uint[] removedSwitchBoardIDs, ref uint parentBoardID, ref uint parentMainLineID, ref int offsetIndexOfParentMainLine)
        {
            // Every ref output is reset first, so on an unknown key the caller sees
            // removedSwitchBoardIDs as null, both parent IDs as 0 and the offset as -1, with false
            // returned.
            removedSwitchBoardIDs = null;
            parentBoardID = 0;
            parentMainLineID = 0;
            offsetIndexOfParentMainLine = -1;

            UInt32Collection boardIDs = null;
            if (!this.boardIDsOfEntityKeys.TryGetValue(entityKey, out boardIDs))
            {
                return false;
            }

            // Past this point the array is non-null. It stays empty unless a board without rows is
            // deleted.
            removedSwitchBoardIDs = new uint[0];

            ElectricBoardManagementInfoBoardItem boardItem = null;
            int removedIndex = 0;
            uint removedMainLineID;
            uint rowParentMainLineID = 0;
            int rowOffsetIndex = 0;
            // 列挙しながら削除できないため、クローンを作る。
            foreach (uint id in boardIDs.Clone())
            {
                // 電線の端はグループに入っていないため、nullの可能性がある。
                boardItem = get_BoardItem(id);
                if (boardItem != null)
                {
                    // 全ての行がなくなり、子要素を持たない場合は、そのままItemごと削除する。
                    if (boardItem.BoardManagementSecondaryTable.Rows.Count == 0)
                    {
                        // 削除される配線遮断器の盤IDが必要なら先に取得する。
                        List<uint> getBoardIDs = new List<uint>();
                        // The IDs are collected before RemoveBoardItem runs, because removal tears
                        // down the child main lines this walk follows.
                        this.DeleteEntity_GetAllBoardIDs(boardItem.ID, getBoardIDs);
                        removedSwitchBoardIDs = getBoardIDs.ToArray();

                        // 削除されたら、その情報をコールバック用に保存しておく（発電所直下ならルートの主線に含まれた状態から戻る）
                        if (!(boardItem.ParentBoardItem.IsRootBoard))
                        {
                            // The board's own ID is what IndexOfBoardRow looks up in the parent's
                            // secondary table.
                            removedMainLineID = boardItem.ID;
                            removedIndex = boardItem.ParentBoardItem.BoardManagementSecondaryTable.IndexOfBoardRow(removedMainLineID);

                            // GetParentMainLineIDsで区別できるのは、空白行でないときだけである（区別できない場合は何もしない状態になる）
                            if (boardItem.ParentBoardItem.BoardManagementSecondaryTable.Rows[removedIndex].TryGetParentMainLineID(ref rowParentMainLineID, ref rowOffsetIndex))
                            {
                                // A parent position is reported only when the row yields a parent
                                // main line with a non-zero offset. Otherwise the three outputs
                                // keep 0, 0 and -1.
                                if (rowOffsetIndex != 0)
                                {
                                    parentBoardID = boardItem.ParentBoardItem.ID;
                                    parentMainLineID = rowParentMainLineID;
                                    offsetIndexOfParentMainLine = rowOffsetIndex;
                                }
                            }
                        }

                        uint removedID = boardItem.ID;
                        this.RemoveBoardItem(removedID, false);// 上の階層に移す動きではなく、そのまま削除する
                    }
                    else
                    {
                        // A board that still has rows stays in place; only its link is cleared.
                        boardItem.EntityKey = EntityKey.Empty;
                    }
                }
            }

            // The key goes even when some of its boards survived, because every surviving board
            // had its EntityKey cleared above.
            this.boardIDsOfEntityKeys.Remove(entityKey);

            return true;
        }

        /// <summary>
        /// エンティティキーと紐付いた盤を、指定主線の子に移動する。
        /// </summary>
        /// <param name="entityKey"></param>
        /// <param name="parentMainLineID"></param>
        /// <returns></returns>
        public bool MoveLinkedBoapelreBex(EntityKey entityKey, uint parentMainLineID)
        {
            UInt32Collection ids;
            // Moves only the first ID in the key's collection that still names a board, and
            // returns what MoveToMainLine reports. Returns false when the key is unknown or none
            // of its IDs exist.
            bool exist = this.boardIDsOfEntityKeys.TryGetValue(entityKey, out ids);

            if (exist)
            {
                ElectricBoardManagementInfoBoardItem result = null;
                foreach (uint id in ids)
                {
                    if (TryGetBoardItem(id, ref result))
                    {
                        return result.MoveToMainLine(parentMainLineID);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first existing board linked to the key. Each miss inside the loop goes
        /// through TryGetBoardItem, which sets boardItem to null, so after a false return the
        /// argument may have been cleared.
        /// </summary>
        public bool TryGetBoardItemFromLinkedBoapelreBex(EntityKey entityKey, ref ElectricBoardManagementInfoBoardItem boardItem)
        {
            UInt32Collection ids;
            bool exist = this.boardIDsOfEntityKeys.TryGetValue(entityKey, out ids);

            if (exist)
            {
                foreach (uint id in ids)
                {
                    if (TryGetBoardItem(id, ref boardItem))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Linear scan over a snapshot of all circuits. The first one whose IsSameCircuitNumber
        /// accepts the info wins, and circuitItem is left unchanged on a miss.
        /// </summary>
        public bool TryGetCircuitItemFromCircuitNumberInfo(ElectricCircuitNumberInfo circuitNumberInfo, ref ElectricBoardManagementInfoCircuitItem circuitItem)
        {
            foreach (ElectricBoardManagementInfoCircuitItem checkCircuitItem in this.CircuitItems)
            {
                if (checkCircuitItem.IsSameCircuitNumber(circuitNumberInfo))
                {
                    circuitItem = checkCircuitItem;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Null for an unknown ID. RemoveMainLineItem uses that to ignore missing IDs.
        /// </summary>
        public ElectricBoardManagementInfoMainLineItem get_MainLineItem(uint id)
        {
            ElectricBoardManagementInfoMainLineItem mainLineItem = null;
            if (!this.mainLineItems.TryGetValue(id, out mainLineItem))
            {
                return null;
            }

            return mainLineItem;
        }

        /// <summary>
        /// A snapshot in dictionary order, like BoardIDs.
        /// </summary>
        public IList<uint> MainLineIDs
        {
            get
            {
                List<uint> result = new List<uint>();

                foreach (uint id in this.mainLineItems.Keys)
                {
                    result.Add(id);
                }

                return result;
            }
        }
        public IList<ElectricBoardManagementInfoMainLineItem> MainLineItems
        {
            get
            {
                List<ElectricBoardManagementInfoMainLineItem> result = new List<ElectricBoardManagementInfoMainLineItem>();

                foreach (ElectricBoardManagementInfoMainLineItem mainLineItem in this.mainLineItems.Values)
                {
                    result.Add(mainLineItem);
                }

                return result;
            }
        }
        
        /// <summary>
        /// 指定した名前の最初に見つけた主線情報を取得する。
        /// </summary>
        /// <param name="name"></param>
        /// <param name="mainLineItem"></param>
        /// <returns></returns>
        public bool TryGetMainLineItem(string name, ref ElectricBoardManagementInfoMainLineItem mainLineItem)
        {
            // First match in dictionary enumeration order, compared ordinally. On a miss,
            // mainLineItem keeps its incoming value.
            foreach (ElectricBoardManagementInfoMainLineItem checkMainLineItem in this.mainLineItems.Values)
            {
                if (checkMainLineItem.Name == name)
                {
                    mainLineItem = checkMainLineItem;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A miss sets mainLineItem to null, unlike the name overload.
        /// </summary>
        public bool TryGetMainLineItem(uint id, ref ElectricBoardManagementInfoMainLineItem mainLineItem)
        {
            return this.mainLineItems.TryGetValue(id, out mainLineItem);
        }

        /// <summary>
        /// Every main line with the name, in dictionary order. An empty list means none.
        /// </summary>
        public IList<ElectricBoardManagementInfoMainLineItem> GetMainLineItems(string name)
        {
            List<ElectricBoardManagementInfoMainLineItem> result = new List<ElectricBoardManagementInfoMainLineItem>();

            foreach (ElectricBoardManagementInfoMainLineItem mainLineItem in this.mainLineItems.Values)
            {
                if (mainLineItem.Name == name)
                {
                    result.Add(mainLineItem);
                }
            }

            return result;
        }

        /// <summary>
        /// Every main line is created under the root board and added to its secondary table. When
        /// no main line exists yet, the one added here becomes the only child of the root, and so
        /// the value ActiveMainLineID returns once a board type setting is set.
        /// </summary>
        public uint AddMainLineItem(string name)
        {
            ElectricBoardManagementInfoMainLineItem mainLineItem = new ElectricBoardManagementInfoMainLineItem(this);
            mainLineItem.Name = name;
            mainLineItem.ID = this.nextID;
            mainLineItem.ParentBoardID = RootBoardItemID;
            this.nextID++;

            this.mainLineItems[mainLineItem.ID] = mainLineItem;
            
            uint addID = mainLineItem.ID;
            this.RootBoardItem.BoardManagementSecondaryTable.AddChildMainLine(addID);

            return mainLineItem.ID;
        }

        /// <summary>
        /// 主線情報（外回路情報）の削除を行う。
        /// </summary>
        /// <param name="id"></param>
        public void RemoveMainLineItem(uint id)
        {
            // Unknown IDs do nothing.
            ElectricBoardManagementInfoMainLineItem mainLineItem = get_MainLineItem(id);
            if (mainLineItem != null)
            {
                // Child boards are removed with notDeleteIfLinkEntity set to true. Boards linked
                // to an entity are moved to the active main line and kept, while unlinked ones are
                // removed along with their own subtrees.
                foreach (uint boardID in mainLineItem.GetChildBoardIDs())
                {
                    RemoveBoardItem(boardID, true);
                }

                // 親の情報から削除する処理を含む。
                mainLineItem.ParentBoardItem.BoardManagementSecondaryTable.RemoveChildMainLine(id, false);

                // Leaves the dictionary last, after its boards and its row in the parent table are
                // gone.
                this.mainLineItems.Remove(id);
            }
        }
        /// <summary>
        /// Linear, ordinal name check over all main lines.
        /// </summary>
        public bool ContainsMainLineItem(string name)
        {
            foreach (ElectricBoardManagementInfoMainLineItem mainLineItem in this.mainLineItems.Values)
            {
                if (mainLineItem.Name == name)
                {
                    return true;
                }
            }

            return false;
        }

        public bool ContainsMainLineItem(uint id)
        {
            return this.mainLineItems.ContainsKey(id);
        }

        /// <summary>
        /// 配線遮断器情報を取得する。
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ElectricBoardManagementInfoCircuitItem get_CircuitItem(uint id)
        {
            // Null for an unknown ID. RemoveCircuitItem uses that to ignore missing IDs.
            ElectricBoardManagementInfoCircuitItem circuitItem = null;
            if (!this.circuitItems.TryGetValue(id, out circuitItem))
            {
                return null;
            }

            return circuitItem;
        }

        /// <summary>
        /// A snapshot in dictionary order.
        /// </summary>
        public IList<uint> CircuitIDs
        {
            get
            {
                List<uint> result = new List<uint>();

                foreach (uint id in this.circuitItems.Keys)
                {
                    result.Add(id);
                }

                return result;
            }
        }
        /// <summary>
        /// A snapshot, which TryGetCircuitItemFromCircuitNumberInfo iterates.
        /// </summary>
        public IList<ElectricBoardManagementInfoCircuitItem> CircuitItems
        {
            get
            {
                List<ElectricBoardManagementInfoCircuitItem> result = new List<ElectricBoardManagementInfoCircuitItem>();

                foreach (ElectricBoardManagementInfoCircuitItem circuitItem in this.circuitItems.Values)
                {
                    result.Add(circuitItem);
                }

                return result;
            }
        }

        /// <summary>
        /// 配線遮断器情報を取得する。
        /// </summary>
        /// <param name="id"></param>
        /// <param name="circuitItem"></param>
        /// <returns></returns>
        public bool TryGetCircuitItem(uint id, ref ElectricBoardManagementInfoCircuitItem circuitItem)
        {
            // A miss sets circuitItem to null.
            return this.circuitItems.TryGetValue(id, out circuitItem);
        }

        /// <summary>
        /// Only stores the circuit with its parent ID. Unlike AddBoardItem and AddMainLineItem, it
        /// adds no row to any board's secondary table. Nothing checks that parentBoardID names an
        /// existing board.
        /// </summary>
        public uint AddCircuitItem(string name, uint parentBoardID)
        {
            ElectricBoardManagementInfoCircuitItem circuitItem = new ElectricBoardManagementInfoCircuitItem(this);
            circuitItem.Name = name;
            circuitItem.ID = this.nextID;
            circuitItem.ParentBoardID = parentBoardID;
            this.nextID++;

            this.circuitItems[circuitItem.ID] = circuitItem;

            return circuitItem.ID;
        }
        public uint AddCircuitItem(string name)
        {
            // Parent ID 0, which the counter never hands out because it starts at 1000.
            return this.AddCircuitItem(name, 0);
        }
        
        public void RemoveCircuitItem(uint id)
        {
            // Unknown IDs do nothing. Otherwise the circuit is taken off its parent board's table
            // before it leaves the dictionary.
            ElectricBoardManagementInfoCircuitItem circuitItem = get_CircuitItem(id);
            if (circuitItem != null)
            {
                // 親の情報から削除する処理を含む。
                circuitItem.ParentBoardItem.BoardManagementSecondaryTable.RemoveChildCircuit(id);

                this.circuitItems.Remove(id);
            }
        }
        public bool ContainsCircuitItem(uint id)
        {
            return this.circuitItems.ContainsKey(id);
        }

        /// <summary>
        /// 盤分類配列からIDで取得する。見つからなければnullを返す。
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.IndexerName("BoardClassificationItem")]
        public ElectricBoardClassificationItem this[uint id]
        {
            // Linear search by ID that, unlike BoardClassificationItems, can return the root
            // classification. Returns null on a miss.
            get 
            {
                foreach (ElectricBoardClassificationItem item in this.boardClassificationItems)
                {
                    if (item.ID == id)
                    {
                        return item;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Follows list order, so it reflects SetOrderBoardClassificationItems, and leaves out the
        /// root classification.
        /// </summary>
        public IList<uint> BoardClassificationIDs
        {
            get 
            {
                uint checkClassificationID;

                List<uint> result = new List<uint>();

                foreach (ElectricBoardClassificationItem item in this.boardClassificationItems)
                {
                    checkClassificationID = item.ID;

                    // 「未分類」は含めない。
                    if (checkClassificationID != RootBoardClassificationItemID)
                    {
                        result.Add(checkClassificationID);
                    }
                }

                return result; 
            }
        }
        /// <summary>
        /// Same filter and order as BoardClassificationIDs, but returns the items themselves.
        /// </summary>
        public IList<ElectricBoardClassificationItem> BoardClassificationItems
        {
            get
            {
                ElectricBoardClassificationItem item;
                List<ElectricBoardClassificationItem> result = new List<ElectricBoardClassificationItem>();

                foreach (ElectricBoardClassificationItem item2 in this.boardClassificationItems)
                {
                    item = item2;

                    // 「未分類」は含めない。
                    if (item.ID != RootBoardClassificationItemID)
                    {
                        result.Add(item);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Null only if the root classification has been removed, for example through
        /// RemoveBoardClassificationItem or a Read whose data lacks it.
        /// </summary>
        public ElectricBoardClassificationItem RootBoardClassificationItem
        {
            get
            {
                ElectricBoardClassificationItem rootItem = null;
                if (this.TryGetBoardClassificationItem(RootBoardClassificationItemID, ref rootItem))
                {
                    return rootItem;
                }

                return null;
            }
        }

        /// <summary>
        /// 分類情報を名前で取得する。
        /// </summary>
        /// <param name="name"></param>
        /// <param name="boardClassificationItem"></param>
        /// <returns></returns>
        public bool TryGetBoardClassificationItem(string name, ref ElectricBoardClassificationItem boardClassificationItem)
        {
            // First match in list order. On a miss the argument is left untouched.
            foreach (ElectricBoardClassificationItem item in this.boardClassificationItems)
            {
                if (item.Name == name)
                {
                    boardClassificationItem = item;
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// 分類情報をIDで取得する。
        /// </summary>
        /// <param name="id"></param>
        /// <param name="boardClassificationItem"></param>
        /// <returns></returns>
        public bool TryGetBoardClassificationItem(uint id, ref ElectricBoardClassificationItem boardClassificationItem)
        {
            // Same search as the indexer, reported through a bool. The argument is left untouched
            // on a miss.
            foreach (ElectricBoardClassificationItem item in this.boardClassificationItems)
            {
                if (item.ID == id)
                {
                    boardClassificationItem = item;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// First match by name in list order. id keeps its incoming value on a miss.
        /// </summary>
        public bool TryGetBoardClassificationID(string name, ref uint id)
        {
            foreach (ElectricBoardClassificationItem item in this.boardClassificationItems)
            {
                if (item.Name == name)
                {
                    id = item.ID;
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Several classifications may share a board type; this returns the earliest in list order.
        /// </summary>
        public bool TryGetBoardClassificationItemByBoardType(uint boardTypeID, ref ElectricBoardClassificationItem boardClassificationItem)
        {
            foreach (ElectricBoardClassificationItem item in this.boardClassificationItems)
            {
                if (item.BoardTypeID == boardTypeID)
                {
                    boardClassificationItem = item;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Every classification with the board type, in list order, including the root
        /// classification when its type matches.
        /// </summary>
        public IList<ElectricBoardClassificationItem> GetBoardClassificationItemsByBoardType(uint boardTypeID)
        {
            List<ElectricBoardClassificationItem> result = new List<ElectricBoardClassificationItem>();

            foreach (ElectricBoardClassificationItem item in this.boardClassificationItems)
            {
                if (item.BoardTypeID == boardTypeID)
                {
                    result.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// Takes the next counter ID and appends to the end of the list, so a new classification is
        /// listed last until SetOrderBoardClassificationItems moves it. Duplicate names and board
        /// types are accepted.
        /// </summary>
        public uint AddBoardClassificationItem(string name, uint boardTypeID)
        {
            ElectricBoardClassificationItem boardClassificationItem = new ElectricBoardClassificationItem(this);
            boardClassificationItem.Name = name;
            boardClassificationItem.BoardTypeID = boardTypeID;
            boardClassificationItem.ID = this.nextID;
            this.nextID++;

            this.boardClassificationItems.Add(boardClassificationItem);

            return boardClassificationItem.ID;
        }

        public void RemoveBoardClassificationItem(uint id)
        {
            // Removes only the list entry. Boards whose BoardClassificationID points at it keep
            // that ID, and nothing here prevents removing the root classification.
            int listIndex = this.IndexOfBoardClassificationItem(id);
            if (listIndex >= 0)
            {
                this.boardClassificationItems.RemoveAt(listIndex);
            }
        }

        /// <summary>
        /// リスト上のインデックス
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int IndexOfBoardClassificationItem(uint id)
        {
            // Position in the list, or -1 when absent. Removal and ContainsBoardClassificationItem
            // both use it.
            for (int i = 0; i < this.boardClassificationItems.Count; i++)
            {
                if (this.boardClassificationItems[i].ID == id)
                {
                    return i;
                }
            }

            return -1;
        }

        public bool ContainsBoardClassificationItem(string name)
        {
            foreach (ElectricBoardClassificationItem item in this.boardClassificationItems)
            {
                if (item.Name == name)
                {
                    return true;
                }
            }

            return false;
        }

        public bool ContainsBoardClassificationItem(uint id)
        {
            return (this.IndexOfBoardClassificationItem(id) < 0) ? false : true;
        }


        /// <summary>
        /// Rebuilds the order in two passes: the listed IDs first, in the order given and skipping
        /// IDs with no classification, then every other classification in its previous order.
        /// Example: [root, A, B, C] with ids [C, A] becomes [C, A, root, B]. An ID given twice adds
        /// its item twice.
        /// </summary>
        public void SetOrderBoardClassificationItems(IList<uint> ids)
        {
            // 指定した配線用遮断機分類の項目情報を最初に移動する。
            List<ElectricBoardClassificationItem> newItemList = new List<ElectricBoardClassificationItem>();
            ElectricBoardClassificationItem item = null;
            foreach (uint id in ids)
            {
                item = null;
                if (this.TryGetBoardClassificationItem(id, ref item))
                {
                    newItemList.Add(item);
                }
            }

            // それ以外の場合は、指定したものの後ろに移動する。
            foreach (ElectricBoardClassificationItem item2 in this.boardClassificationItems)
            {
                item = item2;
                if (!ids.Contains(item.ID))
                {
                    newItemList.Add(item);
                }
            }

            // 直接に置き換えずに、後ろに追加して、前は削除する。
            this.boardClassificationItems.Clear();
            this.boardClassificationItems.AddRange(newItemList);
        }

        /// <summary>
        /// 未分類要素に、盤情報を持つがどうかを確認しておく。
        /// </summary>
        public bool ContainsBoardItemsInRootBoardClassification()
        {
            // get_BoardItems skips the root board, which itself sits in the root classification,
            // so this reports only other boards in that classification.
            if (this.get_BoardItems(RootBoardClassificationItemID).Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns 0 when no board type setting is referenced or the name is unknown to it.
        /// Otherwise it returns the TypeId of the matching type info.
        /// </summary>
        public uint GetBoardTypeID(string boardTypeName)
        {
            ElectricBoardTypeSetting typeSetting = this.referenceBoardTypeSetting;
            if (typeSetting == null)
            {
                return 0;
            }

            ElectricBoardTypeSettingTypeInfo typeInfo = null;
            if (typeSetting.TryGetTypeInfo(boardTypeName, ref typeInfo))
            {
                return typeInfo.TypeId;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 現在有効な主線情報のID
        /// </summary>
        public uint ActiveMainLineID
        {
            // Once boardItems is non-empty, the root board must be among its entries, since
            // RootBoardItem indexes the dictionary directly and throws KeyNotFoundException
            // otherwise.
            get
            {
                // 盤管理情報が初期化されていない場合や、初期化されていても有効な情報がない場合は0のまま。
                if (this.referenceBoardTypeSetting == null ||
                    this.boardItems.Count == 0)
                {
                    return 0;
                }

                // 現在は一つのキューでしか有効にならないため0を取得するが、複数系統になる場合は主線情報でどこの系統のものかを比較しなければならない。
                foreach (uint mainLineID in this.RootBoardItem.GetChildMainLineIDs())
                {
                    // Returns the first main line the root board reports, and 0 below when the
                    // root has none.
                    return mainLineID;
                }

                return 0;
            }
        }

        /// <summary>
        /// ルートの盤情報据え置き
        /// </summary>
        public ElectricBoardManagementInfoBoardItem RootBoardItem
        {
            // Throws KeyNotFoundException when the root entry is missing, for example after a Read
            // whose data did not include it.
            get { return this.boardItems[RootBoardItemID]; }
        }

        /// <summary>
        /// Replaces the whole state from reader entries under key. The counter comes first, then
        /// boards, main lines, circuits and classifications, each as a count followed by indexed
        /// items, in the order Write uses. Each collection is cleared just before its section is
        /// read. The entity index is rebuilt from the boards' own keys rather than read from
        /// storage.
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            ElectricBoardManagementInfoBoardItem boardItem;
            ElectricBoardManagementInfoMainLineItem mainLineItem;
            ElectricBoardManagementInfoCircuitItem circuitItem;
            ElectricBoardClassificationItem boardClassificationItem;

            int boardItemCount = 0;
            int mainLineItemCount = 0;
            int circuitItemCount = 0;
            int boardClassificationItemCount = 0;

            // Restoring the counter keeps later Add calls from reusing any loaded ID.
            reader.ReadUInt32(key + "NextID", ref this.nextID);

            UInt32Collection ids = null;            

            this.boardIDsOfEntityKeys.Clear();
            this.boardItems.Clear();

            reader.ReadInt32(key + "BoardItemCount", ref boardItemCount);
            for (int i = 0; i < boardItemCount; i++)
            {
                boardItem = new ElectricBoardManagementInfoBoardItem(this);
                boardItem.Read(reader, "BoardItem." + i + ".");

                // Dictionary.Add throws ArgumentException if two stored boards carry the same ID.
                this.boardItems.Add(boardItem.ID, boardItem);

                // Only linked boards are indexed. Boards that share a key collect into one
                // collection in read order.
                if (boardItem.IsLinkEntity())
                {
                    ids = null;
                    if (!this.boardIDsOfEntityKeys.TryGetValue(boardItem.EntityKey, out ids))
                    {
                        ids = new UInt32Collection();
                        this.boardIDsOfEntityKeys[boardItem.EntityKey] = ids;
                    }
                    ids.Add(boardItem.ID);
                }
            }
            this.mainLineItems.Clear();
            reader.ReadInt32(key + "MainLineItemCount", ref mainLineItemCount);
            for (int i = 0; i < mainLineItemCount; i++)
            {
                mainLineItem = new ElectricBoardManagementInfoMainLineItem(this);
                // Main line, circuit and classification items are read with keys that lack the
                // outer key prefix, which matches how Write stores them. Boards are read the
                // same way.
                mainLineItem.Read(reader, "MainLineItem." + i + ".");

                this.mainLineItems.Add(mainLineItem.ID, mainLineItem);
            }
            this.circuitItems.Clear();
            reader.ReadInt32(key + "CircuitItemCount", ref circuitItemCount);
            for (int i = 0; i < circuitItemCount; i++)
            {
                circuitItem = new ElectricBoardManagementInfoCircuitItem(this);
                circuitItem.Read(reader, "CircuitItem." + i + ".");

                this.circuitItems.Add(circuitItem.ID, circuitItem);
            }
            this.boardClassificationItems.Clear();
            reader.ReadInt32(key + "BoardClassificationItemCount", ref boardClassificationItemCount);
            for (int i = 0; i < boardClassificationItemCount; i++)
            {
                boardClassificationItem = new ElectricBoardClassificationItem(this);
                boardClassificationItem.Read(reader, "BoardClassificationItem." + i + ".");

                // Appended in stored order, which preserves the classification order Write saved.
                this.boardClassificationItems.Add(boardClassificationItem);
            }

            // Cleared first so that entries from the previous state do not survive the read.
            this.autoSumEquipmentInfos.Clear();
            this.autoSumEquipmentInfos.Read(reader, key + "AutoSumEquipmentInfos.");
        }

        /// <summary>
        /// Each count is written before its group so Read can size its loops. Item indexes restart
        /// at 0 per group and follow dictionary enumeration order, so the stored order of boards,
        /// main lines and circuits need not match the order they were added. Neither the entity
        /// index nor the board type setting is written.
        /// </summary>
        public void Write(DictionaryWriter writer, string key)
        {
            writer.WriteUInt32(key + "NextID", this.nextID);

            writer.WriteInt32(key + "BoardItemCount", this.boardItems.Count);
            int i = 0;
            foreach (ElectricBoardManagementInfoBoardItem boardItem in this.boardItems.Values)
            {
                boardItem.Write(writer, "BoardItem." + i + ".");
                i++;
            }

            writer.WriteInt32(key + "MainLineItemCount", this.mainLineItems.Count);
            i = 0;
            foreach (ElectricBoardManagementInfoMainLineItem mainLineItem in this.mainLineItems.Values)
            {
                mainLineItem.Write(writer, "MainLineItem." + i + ".");
                i++;
            }

            writer.WriteInt32(key + "CircuitItemCount", this.circuitItems.Count);
            i = 0;
            foreach (ElectricBoardManagementInfoCircuitItem circuitItem in this.circuitItems.Values)
            {
                circuitItem.Write(writer, "CircuitItem." + i + ".");
                i++;
            }

            writer.WriteInt32(key + "BoardClassificationItemCount", this.boardClassificationItems.Count);
            i = 0;
            foreach (ElectricBoardClassificationItem boardClassificationItem in this.boardClassificationItems)
            {
                boardClassificationItem.Write(writer, "BoardClassificationItem." + i + ".");
                i++;
            }

            this.autoSumEquipmentInfos.Write(writer, key + "AutoSumEquipmentInfos.");
        }

        /// <summary>
        /// 配線遮断保護で、配線情報のバックアップを行わずにコピーするのとのオプション付き
        /// </summary>
        /// <param name="source"></param>
        public void Copy(ElectricBoardManagementInfo source, bool withoutCircuitBackupName)
        {
            // Replaces this instance's items with clones and takes over the source's counter. The
            // reference board type setting is neither copied nor cleared.
            this.nextID = source.nextID;

            this.boardItems.Clear();
            this.mainLineItems.Clear();
            this.circuitItems.Clear();
            this.boardClassificationItems.Clear();

            foreach (ElectricBoardManagementInfoBoardItem boardItem in source.boardItems.Values)
            {
                uint boardId = boardItem.ID;
                // Each item is cloned with this instance passed as owner, the same argument the
                // item constructors in this class receive.
                this.boardItems.Add(boardId, boardItem.Clone(this));
            }

            foreach (ElectricBoardManagementInfoMainLineItem mainLineItem in source.mainLineItems.Values)
            {
                uint mainLineId = mainLineItem.ID;
                this.mainLineItems.Add(mainLineId, mainLineItem.Clone(this));
            }

            foreach (ElectricBoardManagementInfoCircuitItem circuitItem in source.circuitItems.Values)
            {
                ElectricBoardManagementInfoCircuitItem copyedItem = circuitItem.Clone(this);
                // With withoutCircuitBackupName set, the cloned circuits lose their backup name,
                // parent name, type and subscript values and the related flags. The source keeps
                // them.
                if (withoutCircuitBackupName)
                {
                    copyedItem.BackupName = "";
                    copyedItem.BackupParentBoardName = "";
                    copyedItem.BackupCircuitType = ElectricCircuitType.Empty;
                    copyedItem.IsBackupCircuitType = false;
                    copyedItem.BackupCircuitSubscript = "";
                    copyedItem.IsBackupCircuitSubscript = false;
                }
                this.circuitItems.Add(circuitItem.ID, copyedItem);
            }

            foreach (ElectricBoardClassificationItem boardClassificationItem in source.boardClassificationItems)
            {
                // Copied in source order so that Equals, which compares classifications by
                // position, can match.
                this.boardClassificationItems.Add(boardClassificationItem.Clone(this));
            }


            // 辞書側は中身のみ一致させることを目的にするため、参照を使っていない。
            this.boardIDsOfEntityKeys.Clear();
            UInt32Collection cloneIds;
            // The key objects are shared with the source, while each ID collection is new. Later
            // link changes on one instance therefore do not alter the other's collections.
            foreach (EntityKey entityKey in source.boardIDsOfEntityKeys.Keys)
            {
                cloneIds = new UInt32Collection();

                foreach (uint id in source.boardIDsOfEntityKeys[entityKey])
                {
                    cloneIds.Add(id);
                }

                this.boardIDsOfEntityKeys.Add(entityKey, cloneIds);
            }


            this.autoSumEquipmentInfos.Clear();
            // Keys are shared with the source and values are cloned.
            foreach (ElectricCircuitNumberInfo circuitNumberInfo in source.autoSumEquipmentInfos.Keys)
            {
                ElectricBoardManagementAutoSumEquipmentInfo autoSumEquipmentInfo = source.autoSumEquipmentInfos[circuitNumberInfo].Clone();

                this.autoSumEquipmentInfos.Add(circuitNumberInfo, autoSumEquipmentInfo);
            }
        }
        public void Copy(ElectricBoardManagementInfo source)
        {
            Copy(source, false);
        }

        /// <summary>
        /// The new instance starts with the constructor's root items, which Copy then clears and
        /// replaces. Its reference board type setting stays null, so its ActiveMainLineID returns 0
        /// until one is set.
        /// </summary>
        public ElectricBoardManagementInfo Clone()
        {
            ElectricBoardManagementInfo result = new ElectricBoardManagementInfo();
            result.Copy(this, false);

            return result;
        }

        /// <summary>
        /// 比較
        /// ElectricBoardItemeOfEntityKeysのKey比較は行われない。
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public override bool Equals(object source)
        {
            // Compares the counter, then boards, main lines and circuits by ID and item Equals,
            // classifications by list position, and auto-sum entries by key. The reverse index and
            // the board type setting take no part in the comparison.
            ElectricBoardManagementInfo target = source as ElectricBoardManagementInfo;
            if (target == null)
            {
                return false;
            }

            if (this.nextID != target.nextID)
            {
                return false;
            }

            // Equal counts plus every key of this instance found in the target means the key sets
            // match, since dictionary keys are unique.
            if (this.boardItems.Count != target.boardItems.Count)
            {
                return false;
            }
            uint boardID;
            foreach (uint key in this.boardItems.Keys)
            {
                boardID = key;
                if (!target.boardItems.ContainsKey(boardID))
                {
                    return false;
                }

                if (!this.boardItems[boardID].Equals(target.boardItems[boardID]))
                {
                    return false;
                }
            }

            if (this.mainLineItems.Count != target.mainLineItems.Count)
            {
                return false;
            }
            uint mainLineID;
            foreach (uint key in this.mainLineItems.Keys)
            {
                mainLineID = key;
                if (!target.mainLineItems.ContainsKey(mainLineID))
                {
                    return false;
                }

                if (!this.mainLineItems[mainLineID].Equals(target.mainLineItems[mainLineID]))
                {
                    return false;
                }
            }

            if (this.circuitItems.Count != target.circuitItems.Count)
            {
                return false;
            }
            uint circuitID;
            foreach (uint key in this.circuitItems.Keys)
            {
                circuitID = key;
                if (!target.circuitItems.ContainsKey(circuitID))
                {
                    return false;
                }

                if (!this.circuitItems[circuitID].Equals(target.circuitItems[circuitID]))
                {
                    return false;
                }
            }

            if (this.boardClassificationItems.Count != target.boardClassificationItems.Count)
            {
                return false;
            }
            // Order matters here: the same classifications in a different order compare unequal.
            for (int i = 0; i < this.boardClassificationItems.Count; i++)
            {
                if (!this.boardClassificationItems[i].Equals(target.boardClassificationItems[i]))
                {
                    return false;
                }
            }

            if (this.autoSumEquipmentInfos.Count != target.autoSumEquipmentInfos.Count)
            {
                return false;
            }
            foreach (ElectricCircuitNumberInfo circuitNumberInfo in this.autoSumEquipmentInfos.Keys)
            {
                if (!target.autoSumEquipmentInfos.ContainsKey(circuitNumberInfo))
                {
                    return false;
                }

                if (!this.autoSumEquipmentInfos[circuitNumberInfo].Equals(target.autoSumEquipmentInfos[circuitNumberInfo]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Joins at most five values with ", " and appends "..." when a sixth exists. Each value
        /// goes through Calc.RoundUp with 2, after division by 1000 when isKilo is set, and is
        /// printed with StringConvert.ConvertToCommaSeparated or ToString. The separator is added
        /// before the limit check, so seven values give the first five, a separator and then "...".
        /// </summary>
        public static string CreateDisplayTextCommaSeparatedForDouble(IList<double> list, bool isKilo, bool useCommaFormatting)
        {
            string result = "";
            double value;
            int count = 0;
            foreach (double iteValue in list)
            {
                value = iteValue;
                if (isKilo)
                {
                    // Example: 1500 with isKilo becomes Calc.RoundUp(1.5, 2).
                    value = Calc.RoundUp(value / 1000, 2);
                }
                else
                {
                    value = Calc.RoundUp(value, 2);
                }

                // 2つ目以降はコンマをつける。
                if (!String.IsNullOrEmpty(result))
                {
                    result += ", ";
                }

                // count is the number of values already written. At 5, the sixth position turns
                // into "..." and the loop stops. An empty list returns an empty string.
                if (count >= 5)
                {
                    result += "...";
                    break;
                }
                else
                {
                    if (useCommaFormatting)
                    {
                        result += StringConvert.ConvertToCommaSeparated(value);
                    }
                    else
                    {
                        result += value.ToString();
                    }
                }

                count++;
            }

            return result;
        }
        /// <summary>
        /// 最小単位をRoundUpで粗くした値で集計する。キロなら1000で割る。
        /// キロのときは後ろに単位が付く。
        /// </summary>
        /// <param name="list"></param>
        /// <param name="isKilo">切りの良い数字まで単位スケールが小さくなっているとき</param>
        /// <returns></returns>
        public static string CreateDisplayTextCommaSeparatedForDouble(IList<double> list, bool isKilo)
        {
            // Uses plain ToString output, without comma grouping.
            return CreateDisplayTextCommaSeparatedForDouble(list, isKilo, false);
        }

        /// <summary>
        /// コンマ区切りの文字列を作る。5つを超える分は「...」で省略する。
        /// </summary>
        /// <param name="stringCollection"></param>
        /// <returns></returns>
        public static string CreateDisplayTextCommaSeparated(StringCollection stringCollection)
        {
            // Applies the same five-item cap as the numeric version. The separator depends on
            // result being non-empty, so leading empty strings add no separator: ["", "a"] gives
            // "a".
            string result = "";
            int count = 0;
            foreach (string iteValue in stringCollection)
            {
                // 2つ目以降はコンマをつける。
                if (!String.IsNullOrEmpty(result))
                {
                    result += ", ";
                }

                
                if (count >= 5)
                {
                    result += "...";
                    break;
                }
                else
                {
                   result += iteValue;
                }

                count++;
            }

            return result;
        }

        /// <summary>
        /// 同じ文字列を精査した重複しないコンマ付きの文字列を作る。
        /// フローなどは走査データを検査せず単純に集計しているため、全く同じ内容になっていても何もしない。
        /// 配線遮断器は番号の精査があるため、特別処理をしないと同じ集計データが重複してしまう。
        /// </summary>
        /// <param name="stringCollection"></param>
        /// <returns></returns>
        public static string CreateDisplayTextCircuitNumberSubscript(StringCollection stringCollection)
        {
            // Splits each entry with StringConvert.DivideStringNumber into a name and a number,
            // keeps each number once per name, and prints the names in sorted order, separated by
            // commas. Within a name, a bare entry without a number comes first, then runs of
            // consecutive numbers. Runs of one or two numbers are spelled out; longer runs are
            // written as start～end, with the name on both ends.
            List<int> numbers;
            int i;
            StringBuilder builder;
            Tuple<int, int> startAndEnd;
            string name;
            int index;
            int checkNumber;
            HashSet<int> checkNumbers = null;
            List<Tuple<int, int>> duplicatedItems;
            int count2;
            int index2;
            List<string> nameList;

            HashSet<string> nameHasNoNumber = new HashSet<string>();

            Dictionary<string, HashSet<int>> dictionaryNumberListByCircuitName = new Dictionary<string, HashSet<int>>();
            foreach (string circuitNumber in stringCollection)
            {
                name = circuitNumber;
                index = 0;
                // When DivideStringNumber reports no number, the entry only marks its name in
                // nameHasNoNumber. The name still gets an empty number set, so it appears in the
                // output.
                bool hasNumber = StringConvert.DivideStringNumber(circuitNumber, ref name, ref index);
                checkNumbers = null;
                if (!dictionaryNumberListByCircuitName.TryGetValue(name, out checkNumbers))
                {
                    checkNumbers = new HashSet<int>();
                    dictionaryNumberListByCircuitName[name] = checkNumbers;
                }

                if (hasNumber)
                {
                    if (!checkNumbers.Contains(index))
                    {
                        checkNumbers.Add(index);
                    }
                }
                else
                {// 番号が無い場合は数値を特定できないため別処理
                    if (!nameHasNoNumber.Contains(name))
                    {
                        nameHasNoNumber.Add(name);
                    }
                }
            }

            nameList = new List<string>();
            foreach (string key in dictionaryNumberListByCircuitName.Keys)
            {
                nameList.Add(key);
            }
            // List<string>.Sort uses the default string comparer, which is culture-sensitive, so
            // the order of names follows the current culture.
            nameList.Sort();

            builder = new StringBuilder();
            index2 = 0;
            foreach (string key in nameList)
            {
                if (index2 != 0)
                {
                    builder.Append(",");
                }

                HashSet<int> iteNumbers = dictionaryNumberListByCircuitName[key];

                numbers = new List<int>();
                foreach (int value in iteNumbers)
                {
                    numbers.Add(value);
                }
                // Sorting puts consecutive numbers next to each other, which the run detection
                // below needs.
                numbers.Sort();

                // 番号の無い物を最初に表示する。
                if (nameHasNoNumber.Contains(key))
                {
                    builder.Append(key);

                    if (numbers.Count != 0)
                    {
                        builder.Append(",");
                    }
                }

                if (numbers.Count != 0)
                {
                    duplicatedItems = new List<Tuple<int, int>>();
                    i = 0;
                    // Starting from numbers[i], count2 moves forward while numbers[i + count2]
                    // equals checkNumber + count2. For [1,2,3,5,6,9]: from 1 the check fails at 5,
                    // giving (1,3) and moving i to 3. From 5 it fails at 9, giving (5,6). 9 is
                    // last and is added alone as (9,9).
                    while (i < numbers.Count)
                    {
                        checkNumber = numbers[i];

                        // 一番後ろなら単独で追加する
                        if (i == numbers.Count - 1)
                        {
                            duplicatedItems.Add(new Tuple<int, int>(checkNumber, checkNumber));
                        }
                        else
                        {
                            count2 = 1;
                            // The bound lets count2 reach numbers.Count - i, where the first test
                            // in the condition closes the run at the last element before any read
                            // past the end of the list.
                            while(count2 < numbers.Count - i + 1)
                            {
                                if (i + count2 == numbers.Count || numbers[i + count2] - count2 != checkNumber)
                                {
                                    duplicatedItems.Add(new Tuple<int, int>(checkNumber, numbers[i + count2 - 1]));

                                    // Moves i to the run's last element; the i++ below then starts
                                    // the next run.
                                    i += count2 - 1;

                                    // どこまで連続しているか確かめるループを終了
                                    break;
                                }

                                count2++;
                            }
                        }

                        i++;
                    }

                    index = 0;
                    foreach (Tuple<int, int> value in duplicatedItems)
                    {
                        startAndEnd = value;

                        if (index != 0)
                        {
                            builder.Append(",");
                        }

                        // 始点と終点の差が-1から1なら途中のものも表示する。
                        // 下両端だけ省略する表示は下端の値が取りづらくなるため採用しない。
                        if (startAndEnd.Item2 - startAndEnd.Item1 <= 1)
                        {
                            // Continuing the example with name A: (1,3) prints A1～A3, while (5,6)
                            // and (9,9) print A5,A6 and A9. The group reads A1～A3,A5,A6,A9,
                            // preceded by A when a bare A was also given.
                            count2 = 0;
                            checkNumber = startAndEnd.Item1;
                            while (checkNumber <= startAndEnd.Item2)
                            {
                                if (count2 != 0)
                                {
                                    builder.Append(",");
                                }

                                builder.Append(key + checkNumber);

                                count2++;
                                checkNumber++;
                            }
                        }
                        else
                        {
                            // A run of three or more numbers prints only its two ends.
                            builder.Append(key + startAndEnd.Item1 + "～" + key + startAndEnd.Item2);
                        }

                        index++;
                    }
                }

                index2++;
            }

            return builder.ToString();
        }

        /// <summary>
        /// Example: ID 5 yields
        /// ElParentBoardManagementSecondaryTable.ElParentBoardManagementSecondaryTable_ParentClassification_5_親の盤の分類.
        /// Its leading part is the same as in CreateSecondaryTablePropertyID, so
        /// IsElBoardPropertyID accepts both forms, and only the ParentClassification_ segment tells
        /// them apart.
        /// </summary>
        public static string CreateParentClassificationPropertyID(uint boardClassificationID)
        {
            string preFix = "ElParentBoardManagementSecondaryTable" + "_";
            string subPreFix = "ParentClassification" + "_";

            uint classificationID = boardClassificationID;
            string postfix = "_";
            string title = "親の盤の分類";

            // The key is the table name, a valvavan, and then the table name again with '_'.
            // IsParentClassificationPropertyID tests this same doubled prefix, so the two must
            // change together.
            return "ElParentBoardManagementSecondaryTable." + preFix + subPreFix + classificationID + postfix + title;
        }

        /// <summary>
        /// Needs a non-null argument, because calling StartsWith on a null string throws
        /// NullReferenceException. Secondary-table IDs carry a type number where this expects
        /// ParentClassification_, so they return false.
        /// </summary>
        public static bool IsParentClassificationPropertyID(string propertyID)
        {
            string subPreFix = "ParentClassification" + "_";

            return propertyID.StartsWith("ElParentBoardManagementSecondaryTable." + "ElParentBoardManagementSecondaryTable" + "_" + subPreFix);
        }

        /// <summary>
        /// 一次側（ルートの主線に所属する盤情報に対応する）の情報名の生成（発電所テーブル）
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="itemID"></param>
        /// <param name="itemTitle"></param>
        /// <returns></returns>
        public static string CreatePrimaryTablePropertyID(uint typeID, uint itemID, string itemTitle)
        {
            // Example: typeID 3, itemID 7 and title T give
            // ElBoardManagementPrimaryTable.ElBoardManagementPrimaryTable_3_7_T, which
            // TryGetPrimaryTableItemTitle splits back on underscores.
            string preFix = "ElBoardManagementPrimaryTable" + "_";

            uint secondaryID = typeID;
            uint primaryID = itemID;
            string postfix = "_";
            string title = itemTitle;

            return "ElBoardManagementPrimaryTable." + preFix + secondaryID + postfix + primaryID + postfix + title;
        }
        public static string CreatePrimaryTablePropertyID(uint typeID, ElectricBoardTypeSettingPrimaryItemInfo itemInfo)
        {
            return CreatePrimaryTablePropertyID(typeID, itemInfo.ItemId, itemInfo.ItemTitle);
        }
        /// <summary>
        /// Accepts only the primary-table form with exactly four underscore-separated parts: the
        /// doubled prefix, the type ID, the item ID and the title. A title that itself contains an
        /// underscore yields more parts, so the method returns false and leaves itemTitle
        /// unchanged. Null or empty input returns false.
        /// </summary>
        public static bool TryGetPrimaryTableItemTitle(string propertyID, ref string itemTitle)
        {
            if (string.IsNullOrEmpty(propertyID))
            {
                return false;
            }

            if (propertyID.StartsWith("ElBoardManagementPrimaryTable." + "ElBoardManagementPrimaryTable" + "_"))
            {
                string[] data = propertyID.Split('_');
                if (data.Length == 4)
                {
                    itemTitle = data[3];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 二次（0番目の主線に所属する盤情報に対応する）側の情報名の生成（親の盤テーブル）
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="itemID"></param>
        /// <param name="itemTitle"></param>
        /// <returns></returns>
        public static string CreateSecondaryTablePropertyID(uint typeID, uint itemID, string itemTitle)
        {
            // Same layout as the primary form but under ElParentBoardManagementSecondaryTable. For
            // typeID 3, itemID 7 and title T, the result ends in _3_7_T.
            string preFix = "ElParentBoardManagementSecondaryTable" + "_";

            uint secondaryID = typeID;
            uint primaryID = itemID;
            string postfix = "_";
            string title = itemTitle;

            return "ElParentBoardManagementSecondaryTable." + preFix + secondaryID + postfix + primaryID + postfix + title;
        }
        public static string CreateSecondaryTablePropertyID(uint typeID, ElectricBoardTypeSettingSecondaryItemInfo itemInfo)
        {
            return CreateSecondaryTablePropertyID(typeID, itemInfo.ItemId, itemInfo.ItemTitle);
        }


        /// <summary>
        /// True for any ID built by the Create…PropertyID methods here, since each result starts
        /// with one of the two table names followed by a dot. Null input throws.
        /// </summary>
        public static bool IsElBoardPropertyID(string propertyID)
        {
            return (propertyID.StartsWith("ElParentBoardManagementSecondaryTable.") || propertyID.StartsWith("ElBoardManagementPrimaryTable.")) ? true : false;
        }
    }
}
