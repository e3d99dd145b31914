/*
 * Holds one main line's six data items and works on its place in the board hierarchy through the
 * shared ElectricBoardManagementInfo given to the constructor. Child-board queries start from
 * ParentBoardItem, which resolves ParentBoardID each time, then read the parent board's secondary
 * table for the board IDs hanging from this line and recurse into those boards for containment
 * checks. Moves remove this line's rows from a secondary table and put them back, either at
 * another position in the same board (Move) or at the end of another switch-board-type board
 * (MoveToBoard), which then rewrites ParentBoardID. Read and Write store the six fields under keys
 * built from a caller-given prefix, and Copy, Clone and Equals cover the same six fields.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    [Serializable()]
    public class ElectricBoardManagementInfoMainLineItem
    {
        /// <summary>
        /// Every lookup of boards and main lines goes through this shared info. Only the
        /// constructor sets it and Copy leaves it alone, so a Clone stays bound to the info it was
        /// created with.
        /// </summary>
        private ElectricBoardManagementInfo boardManagementInfo;

        //--------------------------------------------------
        #region データ項目
        public uint ID;
        /// <summary>
        /// Link to the owning board. ParentBoardItem resolves it on each access, and MoveToBoard
        /// rewrites it only after the rows have been moved.
        /// </summary>
        public uint ParentBoardID;
        public String Name;
        public String PowerSupplyType;
        public String Phase;
        public String Voltage;
        #endregion //#region データ項目

        //--------------------------------------------------
        public ElectricBoardManagementInfoMainLineItem(ElectricBoardManagementInfo boardManagementInfo)
        {
            this.boardManagementInfo = boardManagementInfo;
        }

        //--------------------------------------------------
        #region 集計値
        public ElectricBoardManagementInfoBoardItem ParentBoardItem
        {
            get
            {
                // Resolved on every read rather than cached, so after MoveToBoard changes
                // ParentBoardID the next access returns the new board. Callers such as Move treat
                // a null result as a missing board.
                ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(this.ParentBoardID);
                GC.KeepAlive(this);
                return boardItem;
            }
        }
        #endregion //#region 集計値

        //--------------------------------------------------
        #region データ項目を操作するメソッド
        /// <summary>
        /// 幹線を指定した位置へ移動します。
        /// 移動先が移動元と同じ親分電盤内の場合のみ移動可能です。
        /// </summary>
        /// <param name="insertIndex"></param>
        public bool Move(int insertIndex)
        {
            // A negative position is rejected before any rows are removed, so this failure leaves
            // the table untouched.
            if (insertIndex < 0)
            {
                return false; // 負数
            }
            ElectricBoardManagementInfoBoardItem parentBoard = this.ParentBoardItem;
            if (parentBoard == null)
            {
                return false; // 分電盤が見つからない
            }
            // The current index is read before the rows are removed. Example: the line sits at
            // index 1 and the target is 4; once index 1 is removed, the later entries shift down
            // by one, so the insert goes to 3. A target at or before the current index is kept as
            // given.
            if (parentBoard.IndexOfChildMainLine(this.ID) < insertIndex)
            {
                // 削除前にインデックスを取得したので、最後尾よりあとに移動する時は-1
                insertIndex = insertIndex - 1;
            }
            List<ElectricBoardManagementSecondaryTableRow> rows 
                = parentBoard.BoardManagementSecondaryTable.RemoveChildMainLine(this.ID, true);
            // An empty result means this line had no rows in its parent's table, so nothing is
            // inserted and the move fails.
            if (rows.Count == 0)
            {
                GC.KeepAlive(this);
                return false; // 見つからないので失敗
            }
            // The success of the whole move is the result of this insert into the same table the
            // rows came from.
            bool isSuccess = parentBoard.BoardManagementSecondaryTable.InsertChildMainLine(insertIndex, rows);
            GC.KeepAlive(this);
            return isSuccess;
        }
        /// <summary>
        /// 幹線を指定した分電盤へ移動します。
        /// 子分電盤が存在したら失敗します。
        /// </summary>
        /// <param name="boardID"></param>
        /// <returns></returns>
        public bool MoveToBoard(uint boardID)
        {
            ElectricBoardManagementInfoBoardItem newBoard = null;
            // Moving to the board it already sits in counts as success, and no table is touched.
            if (this.ParentBoardID == boardID)
            {
                return true; // すでに配置されている場合は成功とする
            }
            // Refuses a target anywhere below this line, searched recursively, because the line
            // would end up under a board that hangs from the line itself.
            if (this.ContainsChildBoard(boardID, true))
            {
                return false; // 子分電盤が存在したら失敗
            }
            ElectricBoardManagementInfoBoardItem boardItem = this.ParentBoardItem;
            if (boardItem == null)
            {
                return false; // 分電盤が見つからない
            }
            newBoard = null;
            // The target must exist and be of switch-board type. Both checks run before any rows
            // are removed, so failing either one leaves the source table as it was.
            if (false == this.boardManagementInfo.TryGetBoardItem(boardID, ref newBoard))
            {
                GC.KeepAlive(this);
                return false; // 移動先の分電盤が見つからない
            }
            if (false == newBoard.BoardTypeSettingTypeInfo.IsSwitchBoardType)
            {
                GC.KeepAlive(this);
                return false; // 移動先の分電盤が分電盤種別ではない
            }
            // 移動元の幹線を親分電盤から削除
            List<ElectricBoardManagementSecondaryTableRow> scrRows 
                = boardItem.BoardManagementSecondaryTable.RemoveChildMainLine(this.ID, true);
            // No rows came out of the old parent's table, so nothing is added to the target and
            // ParentBoardID stays unchanged.
            if (scrRows.Count == 0)
            {
                GC.KeepAlive(this);
                return false; // 移動する幹線がなかったので失敗
            }
            // 移動する幹線行列
            ElectricBoardManagementSecondaryTable table = newBoard.BoardManagementSecondaryTable;
            List<ElectricBoardManagementSecondaryTableRow> addRows = new List<ElectricBoardManagementSecondaryTableRow>();
            // Each removed row is cloned for the target board's ID. A null clone is dropped, so
            // fewer rows can be added than were removed.
            foreach (ElectricBoardManagementSecondaryTableRow row in scrRows)
            {
                // 複製したものを末尾に追加する
                ElectricBoardManagementSecondaryTableRow newRow = row.CloneForOtherBoard(newBoard.ID);
                if(newRow != null)
                {
                    addRows.Add(newRow);
                }
            } // foreach (ElectricBoardManagementSecondaryTableRow row in scrRows)
            // 新しい分電盤の幹線行列として追加する
            table.AddChildMainLine(addRows);

            // 幹線の配置先を切り替え
            this.ParentBoardID = boardID;

            // 処理成功
            return true;
        }
        #endregion //#region データ項目を操作するメソッド

        //--------------------------------------------------
        #region 親項目を参照するメソッド
        /// <summary>
        /// 子分電盤IDを配置順に列挙したものを取得します。
        /// </summary>
        /// <returns></returns>
        public IList<uint> GetChildBoardIDs()
        {
            // Every child-board query depends on finding the parent board. When it is missing, a
            // new empty list is returned, so callers can count or iterate without a null check.
            ElectricBoardManagementInfoBoardItem parentBoard = this.ParentBoardItem;
            if (parentBoard != null)
            {
                uint ID = this.ID;
                IList<uint> childBoardIDs = parentBoard.BoardManagementSecondaryTable.GetChildBoardIDs(ID);
                GC.KeepAlive(this);
                return childBoardIDs;
            }
            GC.KeepAlive(this);
            return new List<uint>();
        }
        /// <summary>
        /// 分電盤を指定して順番を取得します。
        /// </summary>
        /// <returns></returns>
        public int IndexOfChildBoard(uint boardID)
        {
            // List IndexOf gives -1 when the board is not a direct child of this line. Boards
            // further down are not searched here.
            int index = this.GetChildBoardIDs().IndexOf(boardID);
            GC.KeepAlive(this);
            return index;
        }
        /// <summary>
        /// 親幹線から指定幹線を検索して、
        /// 含まれているかどうかを取得します。
        /// </summary>
        /// <param name="mainLineID"></param>
        /// <param name="searchChildren">子分電盤から検索するならtrue</param>
        /// <returns></returns>
        public bool ContainsChildMainLine(uint mainLineID, bool searchChildren)
        {
            // Only the recursive search is supported, so a false flag returns false at once
            // without looking at any board.
            if (searchChildren == false)
            {
                return false; // 幹線だけの探索に対応していないので失敗
            }
            // 子分電盤を走査
            foreach (uint childBoardID in this.GetChildBoardIDs())
            {
                if (searchChildren == false)
                {
                    continue; // 子分電盤を検索しない設定の場合は見ない
                }
                // Each direct child board is asked, with recursion on, whether the line lies below
                // it. The first hit ends the search, and IDs with no board are skipped.
                ElectricBoardManagementInfoBoardItem basicBoard = this.boardManagementInfo.get_BoardItem(childBoardID);
                if (basicBoard != null && basicBoard.ContainsChildMainLine(mainLineID, true))
                {
                    GC.KeepAlive(this);
                    return true; // 子分電盤へ委譲して見つかった
                }
            }
            GC.KeepAlive(this);
            return false; // 見つからなかった
        }
        /// <summary>
        /// 親幹線から指定分電盤を検索して、
        /// 含まれているかどうかを取得します。
        /// </summary>
        /// <param name="boardID"></param>
        /// <param name="searchChildren">子分電盤から検索するならtrue</param>
        /// <returns></returns>
        public bool ContainsChildBoard(uint boardID, bool searchChildren)
        {
            // 子分電盤を走査
            foreach (uint childBoardID in this.GetChildBoardIDs())
            {
                // Depth-first search: each direct child is compared with the target first, and
                // then its own subtree is searched through that board's ContainsChildBoard.
                if (childBoardID == boardID)
                {
                    GC.KeepAlive(this);
                    return true; // 子分電盤が見つかった
                }
                ElectricBoardManagementInfoBoardItem basicBoard = this.boardManagementInfo.get_BoardItem(childBoardID);
                if (basicBoard != null && basicBoard.ContainsChildBoard(boardID, true))
                {
                    GC.KeepAlive(this);
                    return true; // 子分電盤へ委譲して見つかった
                }
            }
            GC.KeepAlive(this);
            return false; // 見つからなかった
        }
        /// <summary>
        /// 子分電盤がないかどうかを取得します。
        /// </summary>
        /// <returns></returns>
        public bool IsChildEmpty()
        {
            // True when no child board is listed for this line, which includes the case where the
            // parent board cannot be found.
            bool isEmpty = this.GetChildBoardIDs().Count == 0;
            GC.KeepAlive(this);
            return isEmpty;
        }
        #endregion //#region 親項目を参照するメソッド

        //--------------------------------------------------
        #region 幹線管理情報を操作するメソッド
        public void SetInfo(ElectricBoardManagementInfoMainLineItem source)
        {
            // Only the three electrical attributes are taken over. ID, Name and ParentBoardID stay
            // as they are, unlike in Copy.
            this.PowerSupplyType = source.PowerSupplyType;
            this.Phase = source.Phase;
            this.Voltage = source.Voltage;
        }
        /// <summary>
        /// 子分電盤を最後尾に追加します。
        /// </summary>
        /// <param name="name">分電盤名</param>
        /// <param name="boardClassificationID">分電盤種別ID</param>
        /// <returns>分電盤ID</returns>
        public uint AddBoardItem(String name, uint boardClassificationID)
        {
            uint boardID;
            ElectricBoardManagementInfoBoardItem boardItem = null;

            // The board is first created through the shared info and then attached to this line by
            // MoveToMainLine. If the new ID cannot be looked up, the ID is still returned but the
            // board stays unattached.
            boardID = this.boardManagementInfo.AddBoardItem(name, boardClassificationID);
            boardItem = null;
            if (this.boardManagementInfo.TryGetBoardItem(boardID, ref boardItem))
            {
                boardItem.MoveToMainLine(this.ID);
            }
            GC.KeepAlive(this);
            return boardID;
        }
        /// <summary>
        /// 子分電盤を指定した位置の直後に挿入します。
        /// </summary>
        /// <param name="name"></param>
        /// <param name="boardClassificationID"></param>
        /// <returns>分電盤ID</returns>
        public uint InsertBoardItem(uint baseBoardID, String name, uint boardClassificationID)
        {
            uint boardID;
            ElectricBoardManagementInfoBoardItem boardItem = null;

            // Reuses AddBoardItem, so the new board is already attached to this line before it is
            // repositioned.
            boardID = this.AddBoardItem(name, boardClassificationID);
            boardItem = null;
            if (this.boardManagementInfo.TryGetBoardItem(boardID, ref boardItem))
            {
                // The list is read after the new board was added. Example: the base board at index
                // 1 gives a target of 2. A base board that is not a child gives -1, so the target
                // becomes 0.
                int newIndex = this.GetChildBoardIDs().IndexOf(baseBoardID);
                GC.KeepAlive(this);
                boardItem.Move(newIndex + 1);
            }
            GC.KeepAlive(this);
            return boardID;
        }
        /// <summary>
        /// 子分電盤と子分電盤内の行列でつながる位置を調整します。
        /// 表示が重なる位置に配置されていたらtrueを返却します。
        /// boardIDはthis.ID配下で検索して、
        /// 子分電盤が対象としますが、結果として、
        /// this.IDの分電盤を始点とした並び列を考慮します。
        /// </summary>
        /// <param name="boardID">子分電盤</param>
        /// <param name="mainLineManagementInfo">幹線管理情報</param>
        /// <returns>位置決定を保留したらtrue</returns>
        public bool AdjustBoardPosition(uint boardID, ElectricMainLineManagementInfo mainLineManagementInfo)
        {
            ElectricBoardManagementInfoBoardItem boardItem = null;
            if (this.boardManagementInfo.TryGetBoardItem(boardID, ref boardItem))
            {
                // The work is delegated to the child board, with this line's ID as the starting
                // point. An unknown board ID returns false, because nothing was held back.
                bool isAdjust = boardItem.AdjustBoardPosition(this.ID, mainLineManagementInfo);
                GC.KeepAlive(this);
                return isAdjust;
            }
            GC.KeepAlive(this);
            return false; // 該当の子分電盤がないので対象外だからfalse
        }
        /// <summary>
        /// この幹線が回路を配置している分電盤内の行列を対象に、
        /// 幹線1本ずつが別行となるように整理します。
        /// </summary>
        /// <returns></returns>
        public bool SeparateBoardRow(ElectricMainLineManagementInfo mainLineManagementInfo)
        {
            ElectricBoardManagementInfoBoardItem boardItem = null;
            bool isOk;
            ElectricBoardManagementInfoMainLineItem mainLineItem = null;
            // This line looks itself up by ID in the shared info and takes the parent ID from the
            // registered item. The method fails if this line is not registered there.
            if (false == this.boardManagementInfo.TryGetMainLineItem(this.ID, ref mainLineItem))
            {
                GC.KeepAlive(this);
                return false;
            }
            boardItem = null;
            // The separation runs on the table of the registered item's parent board. A missing
            // board returns false before anything changes.
            if (false == this.boardManagementInfo.TryGetBoardItem(mainLineItem.ParentBoardID, ref boardItem))
            {
                GC.KeepAlive(this);
                return false;
            }
            isOk = boardItem.BoardManagementSecondaryTable.SeparateBoardRow(this.ID, mainLineManagementInfo);
            GC.KeepAlive(this);
            return isOk;
        }
        #endregion //#region 幹線管理情報を操作するメソッド

        //--------------------------------------------------
        #region シリアル化処理
        public void Read(DictionaryReader reader, string key)
        {
            // Each key is the prefix followed by the field name, so each item needs its own prefix
            // to avoid clashing with the others in the same dictionary.
            reader.ReadUInt32(key + "ID", ref this.ID);
            reader.ReadString(key + "Name", ref this.Name);
            reader.ReadUInt32(key + "ParentBoardID", ref this.ParentBoardID);
            reader.ReadString(key + "PowerSupplyType", ref this.PowerSupplyType);
            reader.ReadString(key + "Phase", ref this.Phase);
            reader.ReadString(key + "Voltage", ref this.Voltage);
            GC.KeepAlive(this);
        }
        public void Write(DictionaryWriter writer, string key)
        {
            // Uses the same six key suffixes as Read, so a written item reads back into the same
            // fields.
            uint ID = this.ID;
            writer.WriteUInt32(key + "ID", ID);
            String Name = this.Name;
            writer.WriteString(key + "Name", Name);
            uint ParentBoardID = this.ParentBoardID;
            writer.WriteUInt32(key + "ParentBoardID", ParentBoardID);
            String PowerSupplyType = this.PowerSupplyType;
            writer.WriteString(key + "PowerSupplyType", PowerSupplyType);
            String Phase = this.Phase;
            writer.WriteString(key + "Phase", Phase);
            String Voltage = this.Voltage;
            writer.WriteString(key + "Voltage", Voltage);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 値をコピーします。
        /// </summary>
        /// <param name="source"></param>
        public void Copy(ElectricBoardManagementInfoMainLineItem source)
        {
            // Copies all six data items, including ID and ParentBoardID, but keeps this item's own
            // management info.
            this.ID = source.ID;
            this.Name = source.Name;
            this.ParentBoardID = source.ParentBoardID;
            this.PowerSupplyType = source.PowerSupplyType;
            this.Phase = source.Phase;
            this.Voltage = source.Voltage;
        }
        /// <summary>
        /// 複製を行い、
        /// 複製した幹線を指定分電盤管理情報で作成します。
        /// </summary>
        /// <param name="boardManagementInfo"></param>
        /// <returns></returns>
        public ElectricBoardManagementInfoMainLineItem Clone(ElectricBoardManagementInfo boardManagementInfo)
        {
            // The copy's ParentBoardItem and other lookups resolve in the info passed here, which
            // may not be the info this item uses.
            ElectricBoardManagementInfoMainLineItem item = new ElectricBoardManagementInfoMainLineItem(boardManagementInfo);
            item.Copy(this);
            return item;
        }
        /// <summary>
        /// データ項目のEquals対象を比較判定する。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Compares the six data items, with strings compared by value, and leaves out the
            // management info. Null or another type returns false.
            ElectricBoardManagementInfoMainLineItem tmp = obj as ElectricBoardManagementInfoMainLineItem;
            if (tmp == null)
            {
                return false;
            }
            if (this.ID != tmp.ID)
            {
                return false; //IDが同じであること。
            }
            if (this.Name != tmp.Name)
            {
                GC.KeepAlive(this);
                return false; //幹線名が同じであること。
            }
            if (this.ParentBoardID != tmp.ParentBoardID)
            {
                return false;  // 親分電盤識別子が同じであること。
            }
            if (this.PowerSupplyType != tmp.PowerSupplyType)
            {
                GC.KeepAlive(this);
                return false; // 配線方式が同じであること。
            }
            if (this.Phase != tmp.Phase)
            {
                GC.KeepAlive(this);
                return false; // 相が同じであること。
            }
            if (this.Voltage != tmp.Voltage)
            {
                GC.KeepAlive(this);
                return false; // 電圧が同じであること。
            }
            return true; // 上記すべてで確認OKなら、等しさ確認OK
        }
        /// <summary>
        /// 表示文字列です。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Shows the line name, which is null if it was never set or read.
            return this.Name;
        }
        #endregion //#region シリアル化処理
    }
}
