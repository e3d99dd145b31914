/*
 * Reads electrical distribution-board management data for a facility entity, keeps its
 * per-viewport single/double display state, and wraps its per-numbering-type systematic name and
 * number fields. Most lookups start at GetOwnerElBoardItem, which picks the management info and
 * circuit-type settings from this drawing's database, or from the parent database when the entity
 * is external, then finds the board item linked to this entity. The secondary-table readers build
 * property-ID-to-value dictionaries from the parent board's row for a board entity, or from the
 * circuit's row for any other entity. Main-line getters read the parent board's table cell first
 * and fall back to the ElectricMainLineManagementInfo entity. Viewport IDs form an exception list
 * that flips the default single flag, and each change to that list or to a systematic name calls
 * Backup before mutating. Systematic values are stored in yFabricateDatas, keyed by
 * YFabricateData.get_SystematicDicKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using CADDrawing = ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Entities.FacilityItems;

#region ValvavanCADエンティティnamespace
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
#endregion

namespace ValleLia.Entities.Facility
{
    /// <summary>施設のエンティティのbase class です。</summary>
    public abstract partial class FacilityEntity
        : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName,
            IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        #region 所属の分電盤管理情報の参照

        /// <summary>現在のエンティティが属する分電盤管理情報の分電盤データを取得</summary>
        /// <param name="electricBoardManagementInfo">エンティティが属する図面の、分電盤管理情報</param>
        /// <function default="メソッド/GetOwnerElBoardItem/メソッド" />
        /// <returns>現在のエンティティが属する分電盤管理情報の分電盤データ</returns>
        public ElectricBoardManagementInfoBoardItem GetOwnerElBoardItem(ref ValleLia.Tools.ElectricBoardManagementInfo electricBoardManagementInfo, ref ElectricCircuitTypeSetting electricCircuitTypeSetting)
        {
            // Both ref outputs are set to null before any check, so a caller that gets a null
            // board also sees null management info and settings. They are filled only once the
            // entity is known to be a board.
            ElectricBoardManagementInfoBoardItem board = null;
            electricBoardManagementInfo = null;
            electricCircuitTypeSetting = null;

            //未設定なら抜ける
            if (EnablePropertyElBoardManagementTable == false)
            {
                return null;
            }

            // Only a board entity can own a board item; for other entities,
            // GetElParentBoardManagementSecondaryTablePropertyOfNotElBoard resolves the board
            // through the circuit number instead.
            if (IsElBoard() == false)
            { // 現在のエンティティが分電盤でない場合
                return null;
            }

            // The settings object is created and loaded only after both guards pass, so an early
            // return never hands back a half-loaded setting.
            electricCircuitTypeSetting = new ElectricCircuitTypeSetting();
            // An external entity is read through its parent database, for both the management info
            // and the document settings, so a board that appears in an external reference resolves
            // against the host drawing. Both branches load the same settings prefix.
            if (this.IsExternal == true)
            {

                electricBoardManagementInfo = this.Database.ParentDatabase.ElectricBoardManagementInfo;
                string rootPath = "ElectricCircuitTypeSetting" + ".";
                electricCircuitTypeSetting.Load(this.Database.ParentDatabase.DocumentSettings, rootPath);
            }
            else
            {
                electricBoardManagementInfo = this.ElectricBoardManagementInfo;
                string rootPath = "ElectricCircuitTypeSetting" + ".";
                electricCircuitTypeSetting.Load(this.Database.DocumentSettings, rootPath);
            }
            board = null;
            // The link key pairs ExternalID with ID, so the same ID in two different external
            // references maps to two different board items.
            var linkedBoapelreBex = new EntityKey(this.ExternalID, this.ID);
            // The lookup writes through the ref argument and leaves board null when there is no
            // link, which the next check turns into a null return.
            electricBoardManagementInfo.TryGetBoardItemFromLinkedBoapelreBex(linkedBoapelreBex, ref board);
            if (board == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            return board;
        }

        /// <summary>
        /// 現在のエンティティが属する分電盤管理情報の分電盤データを取得
        /// </summary>
        /// <param name="electricBoardManagementInfo">エンティティが属する図面の、分電盤管理情報</param>
        /// <function default="メソッド/GetOwnerElBoardItem/メソッド" />
        /// <returns>現在のエンティティが属する分電盤管理情報の分電盤データ</returns>
        public ElectricBoardManagementInfoBoardItem GetOwnerElBoardItem(ref ValleLia.Tools.ElectricBoardManagementInfo electricBoardManagementInfo)
        {
            // Convenience overload for callers that do not need the circuit-type settings; the
            // settings are still loaded inside and then discarded.
            ElectricCircuitTypeSetting electricCircuitTypeSetting = null;
            return GetOwnerElBoardItem(ref electricBoardManagementInfo, ref electricCircuitTypeSetting);
        }

        /// <summary>
        /// 現在のエンティティが属する分電盤管理情報の分電盤データを取得
        /// </summary>
        /// <function default="メソッド/GetOwnerElBoardItem/メソッド" />
        /// <returns>現在のエンティティが属する分電盤管理情報の分電盤データ</returns>
        public ElectricBoardManagementInfoBoardItem GetOwnerElBoardItem()
        {
            // Parameterless overload; the management info and settings it resolves are discarded,
            // and only the board item is returned.
            ValleLia.Tools.ElectricBoardManagementInfo electricBoardManagementInfo = null;
            return GetOwnerElBoardItem(ref electricBoardManagementInfo);
        }

        /// <summary>現在のエンティティが所属する分電盤管理情報の二次盤管理項目データを取得</summary>
        /// <returns>現在のエンティティが所属する分電盤管理情報の二次盤管理項目データ</returns>
        /// <function default="メソッド/GetElParentBoardManagementSecondaryTableProperty/メソッド" />
        public Dictionary<string, string> GetElParentBoardManagementSecondaryTableProperty()
        {
            // Chooses the lookup path by entity kind: a board reads its own row in its parent
            // board's table, and any other entity reads its circuit's row in the board that owns
            // the circuit.
            if (this.IsElBoard() == true)
            {
                return GetElParentBoardManagementSecondaryTablePropertyOfElBoard();
            }
            else
            {
                return GetElParentBoardManagementSecondaryTablePropertyOfNotElBoard();
            }
        }
        /// <summary>現在のエンティティが所属する分電盤管理情報の二次盤管理項目データを取得</summary>
        /// <returns>現在のエンティティが所属する分電盤管理情報の二次盤管理項目データ</returns>
        /// <function default="メソッド/GetElParentBoardManagementSecondaryTablePropertyOfElBoard/メソッド" />
        public Dictionary<string, string> GetElParentBoardManagementSecondaryTablePropertyOfElBoard()
        {
            // Always returns a dictionary, empty when the entity has no linked board, no parent
            // board or main line, or an empty table or item list. Each key is a property ID built
            // from the board type and the item.
            Dictionary<string, string> result = new Dictionary<string, string>();// 戻り値
            ValleLia.Tools.ElectricBoardManagementInfo electricBoardManagementInfo = null;
            ElectricCircuitTypeSetting electricCircuitTypeSetting = null;

            ElectricBoardManagementInfoBoardItem board;
            // The management info and settings returned here are used below for the classification
            // name and for reading table cells.
            board = this.GetOwnerElBoardItem(ref electricBoardManagementInfo, ref electricCircuitTypeSetting);

            if (board == null)
            {
                return result;
            }

            ElectricBoardManagementInfoBoardItem parentBoard;
            ElectricBoardManagementInfoMainLineItem parentMainLine;
            // A board with no parent board or parent main line is a top-level board, and its
            // result stays empty.
            parentBoard = board.ParentBoardItem;
            parentMainLine = board.ParentMainLineItem;
            if (parentBoard != null && parentMainLine != null)
            {
                ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = parentBoard.BoardTypeSettingTypeInfo;
                int managementBoardRowCount = parentBoard.BoardManagementSecondaryTable.Rows.Count;
                int secondaryItemListCount = boardTypeSettingTypeInfo.SecondaryItemList.Count;
                // Both counts must be positive; with no rows or no item definitions, not even the
                // classification entry is added.
                if (managementBoardRowCount > 0 && secondaryItemListCount > 0)
                {
                    // 部位分類
                    string partsClassification_ID = ValleLia.Tools.ElectricBoardManagementInfo.CreateParentClassificationPropertyID(parentBoard.BoardClassificationID);
                    // The classification item is fetched by indexer from the management info using
                    // the parent board's classification ID.
                    ElectricBoardClassificationItem partsClassificationItem = electricBoardManagementInfo[parentBoard.BoardClassificationID];
                    // The root classification is written as an empty string rather than its name,
                    // so a board filed directly under the root shows a blank classification.
                    if (electricBoardManagementInfo.RootBoardClassificationItem.Equals(partsClassificationItem))
                    {
                        result.Add(partsClassification_ID, "");
                    }
                    else
                    {
                        result.Add(partsClassification_ID, partsClassificationItem.Name);
                    }
                    // 二次盤の設定値で定義されている二次盤管理項目を取得する
                    foreach (ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo in boardTypeSettingTypeInfo.SecondaryItemList)
                    {
                        // Power supply, phase, voltage and phase voltage items are left out here;
                        // the TryGetElBoardManagementParent* methods read those values from the
                        // parent main line.
                        if (secondaryItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.PowerSupplyType) { continue; }
                        if (secondaryItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Phase) { continue; }
                        if (secondaryItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Voltage) { continue; }
                        if (secondaryItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.PhaseVoltage) { continue; }

                        // The property ID combines the parent board's type ID with the item, so
                        // the same item kind under different board types gets a different key.
                        string propertyID = ValleLia.Tools.ElectricBoardManagementInfo.CreateSecondaryTablePropertyID(boardTypeSettingTypeInfo.TypeId, secondaryItemInfo);
                        // 主幹線の場合はparentBoardの項目(parentBoard.GetSecondaryTableProperty)
                        //             を使わずにparentMainLine.　の形ではなくGetElMainLineManagementBranchNumberを使用するようにする。
                        string propertyValue;
                        // Branch number, material, size, pipe and length come from the
                        // GetElMainLineManagement* methods. Each of them calls GetOwnerElBoardItem
                        // again and falls back to the main-line management entity when the table
                        // cell is empty.
                        if (secondaryItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.BranchNumber)
                        {
                            propertyValue = GetElMainLineManagementBranchNumber();
                        }
                        else if (secondaryItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Material)
                        {
                            propertyValue = GetElMainLineManagementMaterial();
                        }
                        else if (secondaryItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.SizeStandard)
                        {
                            propertyValue = GetElMainLineManagementSize();
                        }
                        else if (secondaryItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Pipe)
                        {
                            propertyValue = GetElMainLineManagementPipe();
                        }
                        else if (secondaryItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.Length)
                        {
                            propertyValue = GetElMainLineManagementLength();
                        }
                        else
                        {
                            // Every other item is read from the parent board's secondary table at
                            // the cell for this child board on its parent main line.
                            uint targetMainLineBranchID = parentMainLine.ID;
                            uint childBoardID = board.ID;
                            propertyValue = parentBoard.GetSecondaryTablePropertyValue(secondaryItemInfo.ItemId, childBoardID, targetMainLineBranchID, electricCircuitTypeSetting);
                        }
                        // Add throws if two items yield the same property ID. The non-board
                        // variant uses the indexer, where a later item overwrites an earlier one.
                        result.Add(propertyID, propertyValue);
                    }
                    // KeepAlive holds this entity reachable for the garbage collector up to this
                    // point. The same call appears before most returns in this file.
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>現在のエンティティが所属する分電盤管理情報の図面上に定義されている二次盤管理項目データを取得</summary>
        /// <returns>現在のエンティティが所属する分電盤管理情報の図面上に定義されている二次盤管理項目データ</returns>
        /// <function default="メソッド/GetElParentBoardManagementSecondaryTablePropertyOfNotElBoard/メソッド" />
        public Dictionary<string, string> GetElParentBoardManagementSecondaryTablePropertyOfNotElBoard()
        {
            // The board is found through the entity's circuit number fields rather than through a
            // linked board key. This suits fixtures and other non-board entities wired to a
            // circuit.
            Dictionary<string, string> result = new Dictionary<string, string>();// 戻り値
            ElectricBoardManagementInfoBoardItem board = null;
            // Unlike GetOwnerElBoardItem, the settings here are seeded from the application's
            // ExtendedDecoration value list before being loaded from the document settings.
            ElectricCircuitTypeSetting electricCircuitTypeSetting = new ElectricCircuitTypeSetting(ValleLia.Application.ValueLists["ExtendedDecoration"]);
            ValleLia.Tools.ElectricBoardManagementInfo electricBoardManagementInfo = null;
            // External entities read both the management info and the settings from the parent
            // database, as in GetOwnerElBoardItem.
            if (this.IsExternal == true)
            {

                electricBoardManagementInfo = this.Database.ParentDatabase.ElectricBoardManagementInfo;
                string rootPath = "ElectricCircuitTypeSetting" + ".";
                electricCircuitTypeSetting.Load(this.Database.ParentDatabase.DocumentSettings, rootPath);
            }
            else
            {
                electricBoardManagementInfo = this.ElectricBoardManagementInfo;
                string rootPath = "ElectricCircuitTypeSetting" + ".";
                electricCircuitTypeSetting.Load(this.Database.DocumentSettings, rootPath);
            }

            board = null;
            ElectricBoardManagementInfoCircuitItem circuit = null;
            // A null subscript is normalised to an empty string so that the circuit number info is
            // always built with a non-null subscript.
            string subScript = this.ElCircuitNumberSubScript;
            if (string.IsNullOrEmpty(subScript))
            {
                subScript = "";
            }

            // The circuit key combines the parent board name, circuit type, circuit number name
            // and subscript; a change to any of these fields on the entity changes which circuit
            // is found.
            var electricCircuitNumberInfo = new ElectricCircuitNumberInfo(ElParentBoardName, ElCircuitType, ElCircuitNumberName, subScript);

            // When no circuit matches, circuit and board both stay null and an empty dictionary is
            // returned.
            if (electricBoardManagementInfo.TryGetCircuitItemFromCircuitNumberInfo(electricCircuitNumberInfo, ref circuit))
            {
                board = circuit.ParentBoardItem;
            }
            // The board is the circuit's own parent board, not a board above it, so the values
            // come from that board's row for this circuit.
            if (board != null && circuit != null)
            {
                ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = board.BoardTypeSettingTypeInfo;
                int managementBoardRowCount = board.BoardManagementSecondaryTable.Rows.Count;
                int secondaryItemListCount = boardTypeSettingTypeInfo.SecondaryItemList.Count;
                if (managementBoardRowCount > 0 && secondaryItemListCount > 0)
                {
                    // 部位分類
                    string partsClassification_ID = ValleLia.Tools.ElectricBoardManagementInfo.CreateParentClassificationPropertyID(board.BoardClassificationID);
                    ElectricBoardClassificationItem partsClassificationItem = electricBoardManagementInfo[board.BoardClassificationID];
                    // Here the classification name is written even when it is the root
                    // classification, unlike the board variant, which blanks the root.
                    result[partsClassification_ID] = partsClassificationItem.Name;
                    // 二次盤の設定値で定義されている二次盤管理項目を取得する
                    foreach (ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo in boardTypeSettingTypeInfo.SecondaryItemList)
                    {
                        // Only phase voltage is skipped here; power supply, phase and voltage are
                        // read from the circuit's row like any other item.
                        if (secondaryItemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.PhaseVoltage) { continue; }

                        string propertyID = ValleLia.Tools.ElectricBoardManagementInfo.CreateSecondaryTablePropertyID(boardTypeSettingTypeInfo.TypeId, secondaryItemInfo);
                        uint circuitID = circuit.ID;
                        // This overload takes the circuit ID and has no main-line ID, because a
                        // circuit row belongs directly to the board.
                        string propertyValue = board.GetSecondaryTablePropertyValue(secondaryItemInfo.ItemId, circuitID, electricCircuitTypeSetting);
                        result[propertyID] = propertyValue;
                    }
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return result;
        }
        #endregion

        #region 所属の分電盤管理情報から値を取得

        /// <summary>現在のエンティティが属する分電盤管理情報から一次盤表の値を取得</summary>
        /// <returns>現在のエンティティが属する分電盤管理情報から一次盤表の値</returns>
        /// <function default="メソッド/GetElBoardManagementPrimaryTableProperty/メソッド" />
        public Dictionary<string, string> GetElBoardManagementPrimaryTableProperty()
        {
            // Reads this board's own first-level table, not the parent's. The result is empty when
            // there is no linked board or the board type defines no primary items.
            Dictionary<string, string> result = new Dictionary<string, string>();// 戻り値
            ElectricBoardManagementInfoBoardItem board = GetOwnerElBoardItem();

            if (board == null)
            {
                return result;
            }

            ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = board.BoardTypeSettingTypeInfo;
            if (boardTypeSettingTypeInfo.PrimaryItemList.Count == 0)
            {
                GC.KeepAlive(this);
                return result;
            }

            // Each primary item ID is both the cell key passed to get_Data and part of the
            // property ID. The indexer assignment keeps the last value if two items share an ID.
            for (int i = 0; i < boardTypeSettingTypeInfo.PrimaryItemList.Count; i++)
            {
                uint primaryItemID = boardTypeSettingTypeInfo.PrimaryItemList[i].ItemId;
                string primaryPropertyID = ValleLia.Tools.ElectricBoardManagementInfo.CreatePrimaryTablePropertyID(boardTypeSettingTypeInfo.TypeId, boardTypeSettingTypeInfo.PrimaryItemList[i]);
                result[primaryPropertyID] = board.BoardManagementPrimaryTable.get_Data(primaryItemID);
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>現在のエンティティが属する分電盤管理情報から、一次盤の電源種別の値を取得</summary>
        /// <returns>一次盤の電源種別の値</returns>
        ///  <function default="メソッド/TryGetElBoardManagementParentPowerSupplyType/メソッド" />
        public bool TryGetElBoardManagementParentPowerSupplyType(ref string value)
        {
            // The parent main line feeds this board. If there is none, or the entity is not a
            // linked board, false is returned and value is left as the caller passed it.
            ElectricBoardManagementInfoBoardItem board = GetOwnerElBoardItem();

            if (board != null && board.ParentMainLineItem != null)
            {
                // The power supply type is taken directly from the parent main line item, with no
                // table lookup and no fallback.
                value = board.ParentMainLineItem.PowerSupplyType;
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>現在のエンティティが属する分電盤管理情報から、一次盤の相の値を取得</summary>
        /// <returns>一次盤の相の値</returns>
        ///  <function default="メソッド/TryGetElBoardManagementParentPhase/メソッド" />
        public bool TryGetElBoardManagementParentPhase(ref string value)
        {
            // Same pattern as the power supply getter, returning the parent main line's phase.
            ElectricBoardManagementInfoBoardItem board = GetOwnerElBoardItem();

            if (board != null && board.ParentMainLineItem != null)
            {
                value = board.ParentMainLineItem.Phase;
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>現在のエンティティが属する分電盤管理情報から、一次盤の電圧の値を取得</summary>
        /// <returns>一次盤の電圧の値</returns>
        ///  <function default="メソッド/TryGetElBoardManagementParentVoltage/メソッド" />
        public bool TryGetElBoardManagementParentVoltage(ref string value)
        {
            // Same pattern again, returning the parent main line's voltage.
            ElectricBoardManagementInfoBoardItem board = GetOwnerElBoardItem();

            if (board != null && board.ParentMainLineItem != null)
            {
                value = board.ParentMainLineItem.Voltage;
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>現在のエンティティが属する分電盤管理情報から、一次盤の相電圧の値を取得</summary>
        /// <returns>一次盤の相電圧の値</returns>
        /// <function default="メソッド/TryGetElBoardManagementParentPhaseVoltage/メソッド" />
        public bool TryGetElBoardManagementParentPhaseVoltage(ref string value)
        {

            // Both parts start empty, so a part whose lookup fails adds nothing to the result.
            string parentPhase = "";
            string parentVoltage = "";

            bool getParentPhaseResult = TryGetElBoardManagementParentPhase(ref parentPhase);
            bool getParentVoltageResult = TryGetElBoardManagementParentVoltage(ref parentVoltage);
            // False is returned only when both lookups fail; if one succeeds, value holds just
            // that part.
            if (getParentPhaseResult == false && getParentVoltageResult == false)
            {
                return false;
            }
            // The parts are joined with no separator, so a phase of "3" and a voltage of "200"
            // give "3200".
            value = parentPhase + parentVoltage;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 現在のエンティティが属する分電盤管理情報から、主幹線の分岐番号の値を取得
        /// </summary>
        /// <returns>主幹線の分岐番号の値</returns>
        ///  <function default="メソッド/GetElMainLineManagementBranchNumber/メソッド" />
        public string GetElMainLineManagementBranchNumber()
        {
            // Empty string means not found at any step: no linked board, no parent board or main
            // line, no type info, no branch number item, or no row for this board.
            ValleLia.Tools.ElectricBoardManagementInfo electricBoardManagementInfo = null;
            ElectricCircuitTypeSetting electricCircuitTypeSetting = null;

            ElectricBoardManagementInfoBoardItem board = this.GetOwnerElBoardItem(ref electricBoardManagementInfo, ref electricCircuitTypeSetting);
            if (board == null)
            {
                return "";
            }

            // The parent board's secondary table holds one row per child board, and the parent
            // main line picks the branch within that table.
            var parentBoard = board.ParentBoardItem;
            var parentMainLine = board.ParentMainLineItem;
            if (parentBoard != null && parentMainLine != null)
            {
                ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = parentBoard.BoardTypeSettingTypeInfo;
                if (boardTypeSettingTypeInfo == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo = null;
                // The board type must define a BranchNumber secondary item; its ItemId is the
                // column used for the table read below.
                if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.BranchNumber, ref secondaryItemInfo) == false)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                uint targetMainLineBranchID = parentMainLine.ID;
                uint childBoardID = board.ID;
                // The first source is the cell in the parent board's secondary table for this
                // board on that main line.
                string propertyValue = parentBoard.GetSecondaryTablePropertyValue(secondaryItemInfo.ItemId, childBoardID, targetMainLineBranchID, electricCircuitTypeSetting);
                // A non-empty cell wins. Only an empty or null cell moves on to the main-line
                // management entity.
                if (string.IsNullOrEmpty(propertyValue) == false)
                {
                    GC.KeepAlive(this);
                    return propertyValue;
                }
                uint managementID = board.ID;
                // The fallback locates this board's row position in the parent board's secondary
                // table, and that index is passed to the main-line entity below.
                int boardRowIndex = parentBoard.BoardManagementSecondaryTable.IndexOfBoardRow(managementID);
                if (boardRowIndex < 0)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                // The main-line management entity is looked up in the parent database for external
                // entities, matching where the board data came from.
                Database databaseITA = this.IsExternal == true ? this.Database.ParentDatabase : this.Database;// 現在のdatabase
                var info = databaseITA.FindEntity(typeof(ElectricMainLineManagementInfo)) as ElectricMainLineManagementInfo;// 主幹線管理情報エンティティ

                // The branch number is looked up by parent board ID, main line ID and row index;
                // this method returns whatever that call returns.
                string ret = info.GetBranchNumber(parentBoard.ID, parentMainLine.ID, boardRowIndex);
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// 現在のエンティティが属する分電盤管理情報から、主幹線の材質の値を取得
        /// </summary>
        /// <returns>主幹線の材質の値</returns>
        ///  <function default="メソッド/GetElMainLineManagementMaterial/メソッド" />
        public string GetElMainLineManagementMaterial()
        {
            ValleLia.Tools.ElectricBoardManagementInfo electricBoardManagementInfo = null;
            ElectricCircuitTypeSetting electricCircuitTypeSetting = null;
            // Same lookup as GetElMainLineManagementBranchNumber, but for the Material secondary
            // item, with GetMaterial used for the fallback.
            ElectricBoardManagementInfoBoardItem board = this.GetOwnerElBoardItem(ref electricBoardManagementInfo, ref electricCircuitTypeSetting);
            if (board == null)
            {
                return "";
            }

            var parentBoard = board.ParentBoardItem;
            var parentMainLine = board.ParentMainLineItem;
            if (parentBoard != null && parentMainLine != null)
            {
                ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = parentBoard.BoardTypeSettingTypeInfo;
                if (boardTypeSettingTypeInfo == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo = null;
                if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.Material, ref secondaryItemInfo) == false)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                uint targetMainLineBranchID = parentMainLine.ID;
                uint childBoardID = board.ID;
                // A non-empty table cell for the material column is returned as is. Otherwise the
                // row index drives the fallback below.
                string propertyValue = parentBoard.GetSecondaryTablePropertyValue(secondaryItemInfo.ItemId, childBoardID, targetMainLineBranchID, electricCircuitTypeSetting);
                if (string.IsNullOrEmpty(propertyValue) == false)
                {
                    GC.KeepAlive(this);
                    return propertyValue;
                }
                uint managementID = board.ID;
                int boardRowIndex = parentBoard.BoardManagementSecondaryTable.IndexOfBoardRow(managementID);
                if (boardRowIndex < 0)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                Database databaseITA = this.IsExternal == true ? this.Database.ParentDatabase : this.Database;// 現在のdatabase
                var info = databaseITA.FindEntity(typeof(ElectricMainLineManagementInfo)) as ElectricMainLineManagementInfo;// 主幹線管理情報エンティティ
                // The fallback material is read for the same board, main line and row index triple
                // as the branch number.
                string ret = info.GetMaterial(parentBoard.ID, parentMainLine.ID, boardRowIndex);
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// 現在のエンティティが属する分電盤管理情報から、主幹線のｻｲｽﾞの値を取得
        /// </summary>
        /// <returns>主幹線のｻｲｽﾞの値</returns>
        ///  <function default="メソッド/GetElMainLineManagementSize/メソッド" />
        public string GetElMainLineManagementSize()
        {
            ValleLia.Tools.ElectricBoardManagementInfo electricBoardManagementInfo = null;
            ElectricCircuitTypeSetting electricCircuitTypeSetting = null;
            // Same two-source lookup as the material getter, for the SizeStandard secondary item,
            // with GetSize used for the fallback.
            ElectricBoardManagementInfoBoardItem board = this.GetOwnerElBoardItem(ref electricBoardManagementInfo, ref electricCircuitTypeSetting);
            if (board == null)
            {
                return "";
            }

            var parentBoard = board.ParentBoardItem;
            var parentMainLine = board.ParentMainLineItem;
            if (parentBoard != null && parentMainLine != null)
            {
                ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = parentBoard.BoardTypeSettingTypeInfo;
                if (boardTypeSettingTypeInfo == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo = null;
                if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.SizeStandard, ref secondaryItemInfo) == false)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                uint targetMainLineBranchID = parentMainLine.ID;
                uint childBoardID = board.ID;
                string propertyValue = parentBoard.GetSecondaryTablePropertyValue(secondaryItemInfo.ItemId, childBoardID, targetMainLineBranchID, electricCircuitTypeSetting);
                if (string.IsNullOrEmpty(propertyValue) == false)
                {
                    GC.KeepAlive(this);
                    return propertyValue;
                }
                uint managementID = board.ID;
                int boardRowIndex = parentBoard.BoardManagementSecondaryTable.IndexOfBoardRow(managementID);
                if (boardRowIndex < 0)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                Database databaseITA = this.IsExternal == true ? this.Database.ParentDatabase : this.Database;// 現在のdatabase
                var info = databaseITA.FindEntity(typeof(ElectricMainLineManagementInfo)) as ElectricMainLineManagementInfo;// 主幹線管理情報エンティティ
                // The fallback size comes from the main-line entity at this board's row index on
                // the parent main line.
                string ret = info.GetSize(parentBoard.ID, parentMainLine.ID, boardRowIndex);

                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// 現在のエンティティが属する分電盤管理情報から、主幹線の配管の値を取得
        /// </summary>
        /// <returns>主幹線の配管の値</returns>
        /// <function default="メソッド/GetElMainLineManagementPipe/メソッド" />
        public string GetElMainLineManagementPipe()
        {
            ValleLia.Tools.ElectricBoardManagementInfo electricBoardManagementInfo = null;
            ElectricCircuitTypeSetting electricCircuitTypeSetting = null;
            // Unlike the sibling getters, the pipe value never reads the secondary table cell. It
            // goes straight to the main-line management entity once the row index is found.
            ElectricBoardManagementInfoBoardItem board = this.GetOwnerElBoardItem(ref electricBoardManagementInfo, ref electricCircuitTypeSetting);
            if (board == null)
            {
                return "";
            }

            var parentBoard = board.ParentBoardItem;
            var parentMainLine = board.ParentMainLineItem;
            if (parentBoard != null && parentMainLine != null)
            {
                ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = parentBoard.BoardTypeSettingTypeInfo;
                if (boardTypeSettingTypeInfo == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo = null;
                if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.BranchNumber, ref secondaryItemInfo) == false)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                uint managementID = board.ID;
                // An entity whose board has no row in the parent's secondary table returns an
                // empty string.
                int boardRowIndex = parentBoard.BoardManagementSecondaryTable.IndexOfBoardRow(managementID);
                if (boardRowIndex < 0)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                Database databaseITA = this.IsExternal == true ? this.Database.ParentDatabase : this.Database;// 現在のdatabase
                var info = databaseITA.FindEntity(typeof(ElectricMainLineManagementInfo)) as ElectricMainLineManagementInfo;// 主幹線管理情報エンティティ
                // The pipe value is read for the parent board ID, main line ID and this board's
                // row index.
                string ret = info.GetPipe(parentBoard.ID, parentMainLine.ID, boardRowIndex);

                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// 現在のエンティティが属する分電盤管理情報から、主幹線の長さの値を取得
        /// </summary>
        /// <returns>主幹線の長さの値</returns>
        ///  <function default="メソッド/GetElMainLineManagementLength/メソッド" />
        public string GetElMainLineManagementLength()
        {
            ValleLia.Tools.ElectricBoardManagementInfo electricBoardManagementInfo = null;
            ElectricCircuitTypeSetting electricCircuitTypeSetting = null;
            // The length uses the table cell for the Length item when it is non-empty. Otherwise
            // it is calculated from the branch rather than read from a stored value.
            ElectricBoardManagementInfoBoardItem board = this.GetOwnerElBoardItem(ref electricBoardManagementInfo, ref electricCircuitTypeSetting);
            if (board == null)
            {
                return "";
            }

            var parentBoard = board.ParentBoardItem;
            var parentMainLine = board.ParentMainLineItem;
            if (parentBoard != null && parentMainLine != null)
            {
                ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = parentBoard.BoardTypeSettingTypeInfo;
                if (boardTypeSettingTypeInfo == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo = null;
                if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.Length, ref secondaryItemInfo) == false)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                uint targetMainLineBranchID = parentMainLine.ID;
                uint childBoardID = board.ID;
                string propertyValue = parentBoard.GetSecondaryTablePropertyValue(secondaryItemInfo.ItemId, childBoardID, targetMainLineBranchID, electricCircuitTypeSetting);
                if (string.IsNullOrEmpty(propertyValue) == false)
                {
                    GC.KeepAlive(this);
                    return propertyValue;
                }
                uint managementID = board.ID;
                int boardRowIndex = parentBoard.BoardManagementSecondaryTable.IndexOfBoardRow(managementID);
                if (boardRowIndex < 0)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                Database databaseITA = this.IsExternal == true ? this.Database.ParentDatabase : this.Database;// 現在のdatabase
                var info = databaseITA.FindEntity(typeof(ElectricMainLineManagementInfo)) as ElectricMainLineManagementInfo;// 主幹線管理情報エンティティ
                // The branch object for this row is fetched first; with no branch, the result is
                // an empty string.
                var branch = info.GetBranch(parentBoard.ID, parentMainLine.ID, boardRowIndex);
                if (branch == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                // The length is calculated by the document from the branch, using the entity's
                // right-angle routing setting, and then converted to text with ToString.
                string ret = databaseITA.Document.GetVirtualElectricWireLength(0, branch, info.RightAngleRouting).ToString();
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return "";
        }
        #endregion

        #region SetSingle/Double

        /// <summary>シングル表示にする。viewportIDが0なら全ビューポートID、viewportIDが0以上ならビューポートIDリストから単品で</summary>
        /// <function default="メソッド/SetSingle/メソッド" />
        /// <param name="viewportID">ビューポートID</param>
        public void SetSingle(uint viewportID)
        {
            // A non-zero ID toggles that viewport's entry in the exception list. A listed viewport
            // shows the opposite of the default, so adding makes it single when the default is
            // double.
            if (viewportID != 0)
            {
                if (this.IsSingle() == false)
                {
                    // With a double default, listing the viewport flips it to single. For example,
                    // with Single false and the list empty, SetSingle(5) adds 5, and IsSingle(5)
                    // then returns true.
                    this.ViewportIDAdd(viewportID);

                }
                else
                {
                    // With a single default, removing the viewport drops its exception, so it
                    // falls back to single. Removing an ID that is not listed does nothing to the
                    // list.
                    this.ViewportIDRemove(viewportID);
                }
            }
            else
            {
                // Zero means all viewports: every exception is cleared and the default becomes
                // single, so IsSingle(id) is true for every id.
                this.ViewportIDClear();
                if (this.IsSingle() == false) { this.Single = true; }
            }
        }

        /// <summary>ダブル表示にする。viewportIDが0なら全ビューポートID、viewportIDが0以上ならビューポートIDリストから単品で</summary>
        /// <function default="メソッド/SetDouble/メソッド" />
        public void SetDouble(uint viewportID)
        {
            // Mirror of SetSingle: with a single default, listing the viewport makes it double,
            // and with a double default, removing it restores double.
            if (viewportID != 0)
            {
                if (this.IsSingle() == true)
                {
                    // For example, with Single true, SetDouble(7) adds 7, and IsSingle(7) then
                    // returns false.
                    this.ViewportIDAdd(viewportID);
                }
                else
                {
                    this.ViewportIDRemove(viewportID);
                }
            }
            else
            {
                this.ViewportIDClear(); // 全体ダブル化の場合もクリアして考える。
                if (this.IsSingle() == true)
                {
                    this.Single = false;
                }
            }
        }

        /// <summary>指定ビューポートIDでシングル表示か。</summary>
        /// <function default="メソッド/IsSingle/メソッド" />
        public virtual bool IsSingle(uint viewportID)
        {
            // Listed viewports invert the default. With single true and ID 3 listed, IsSingle(3)
            // is false and IsSingle(4) is true.
            int findIndex = this.ViewportIDFind(viewportID);
            if (findIndex >= 0)
            {
                return (this.single == false);
            }
            return this.single;
        }

        /// <summary>デフォルトがシングル表示か。</summary>
        /// <function default="メソッド/IsSingle/メソッド" />
        /// <returns>表示タイプ</returns>
        public bool IsSingle()
        {
            // Returns only the default flag and ignores the viewport exception list.
            return (this.single == true);
        }

        #endregion

        #region ビューポートIDリスト操作
        /// <summary>ビューポートIDリストに指定IDを追加。すでに追加済みの場合は追加しない。</summary>
        /// <param name="viewportID">ビューポートID</param>
        /// <function default="メソッド/ViewportIDAdd/メソッド" />
        public void ViewportIDAdd(uint viewportID)
        {
            // Returns before Backup when the ID is already present, so a duplicate add neither
            // records an undo state nor grows the list.
            foreach (uint viewportIDInVP in ViewportIDs)
            {
                if (viewportIDInVP == viewportID)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            // Backup is taken before the list changes so that the earlier list can be restored.
            this.Backup();
            this.ViewportIDs.Add(viewportID);
            GC.KeepAlive(this);
        }

        /// <summary>ビューポートIDリストから指定IDを削除</summary>
        /// <param name="viewportID">ビューポートID</param>
        /// <function default="メソッド/ViewportIDRemove/メソッド" />
        public void ViewportIDRemove(uint viewportID)
        {
            // Backup is taken even when the ID is not in the list, and List.Remove then leaves the
            // list unchanged.
            this.Backup();
            this.ViewportIDs.Remove(viewportID);
            GC.KeepAlive(this);
        }

        /// <summary>ビューポートIDリストをクリア</summary>
        /// <function default="メソッド/ViewportIDClear/メソッド" />
        public void ViewportIDClear()
        {
            // Clears every exception. SetSingle(0) and SetDouble(0) rely on this before setting
            // the default.
            this.Backup();
            this.ViewportIDs.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>ビューポートIDリストから指定IDのIndexを検索、なければ-1</summary>
        /// <param name="viewportID">ビューポートID</param>
        /// <returns>リストのID。ないなら-1</returns>
        /// <function default="メソッド/ViewportIDFind/メソッド" />
        public int ViewportIDFind(uint viewportID)
        {
            // A null or empty list returns -1 without enumerating. IsSingle treats -1 as not
            // listed and uses the default.
            if ((this.ViewportIDs != null) && (0 < this.ViewportIDs.Count))
            {
                int i = 0;
                foreach (uint id in this.ViewportIDs)
                {
                    if (id == viewportID)
                    {
                        GC.KeepAlive(this);
                        return i;
                    }
                    i++;
                }
            }
            GC.KeepAlive(this);
            return -1;
        }
        /// <summary>ビューポートIDリストに登録されている数を取得</summary>
        /// <function default="メソッド/ViewportIDCount/メソッド" />
        public int ViewportIDCount()
        {
            // Unlike ViewportIDFind, this does not check for a null list.
            int ret = this.ViewportIDs.Count;
            GC.KeepAlive(this);
            return ret;
        }

        #endregion

        /// <summary>スパイラルダクトのニップルか判定します。</summary>
        /// <param name="entity">判定するエンティティ</param>
        /// <param name="node">判定するノード</param>
        /// <returns>両側が同じ径のスパイラルダクトの切断長ノードならtrue</returns>
        public bool IsSpiralDuctNipple(FacilityEntity entity, ContainerNode node)
        {
            // The node check uses this entity's database, but the chained items are read from the
            // entity argument, which may be another entity.
            if (entity == null || node == null)
            {
                return false;
            }
            // The node must be a spiral-duct cut-length node; any other node returns false before
            // the chained items are read.
            if (Container.IsCutLengthNode_Spiral(this.Database, node, true) == false)
            {
                return false;
            }
            // Chain positions 1 and 2 are read as the two sides of the node; if either side is
            // missing, the result is false.
            var firstItem = entity.get_ChainedItem(1);
            var secondItem = entity.get_ChainedItem(2);
            if (firstItem == null || secondItem == null)
            {
                return false;
            }
            if (firstItem.Size.IsSpiralDuctCategory() == false || secondItem.Size.IsSpiralDuctCategory() == false)
            {
                return false;
            }
            // Both sides must be spiral-duct sizes with equal Value1, so a joint between two
            // different sizes is not treated as a nipple.
            if (firstItem.Size.Value1 != secondItem.Size.Value1)
            {
                return false;
            }
            GC.KeepAlive(this);
            return true;
        }

        #region システム関連のプロパティー

        #region 略語名管理

        /// <summary>略語名</summary>
        /// <param name="numberingType">採番種別:YFabricateDataを参照</param>
        public string get_SystematicName(YFabricateData.NumberingTypeFlag numberingType)
        {
            // Forwards to get_YSystematicName, so the result is null when no data is stored for
            // this numbering type.
            return get_YSystematicName(numberingType);
        }

        /// <summary>略語名 (the name part 005's commands call it by)</summary>
        public string GetSystematicName(YFabricateData.NumberingTypeFlag numberingType)
        {
            // Method-style alias that returns the same value as get_SystematicName.
            return get_SystematicName(numberingType);
        }

        /// <summary>略語名</summary>
        /// <param name="numberingType">採番種別:YFabricateDataを参照</param>
        public void set_SystematicName(YFabricateData.NumberingTypeFlag numberingType, string value)
        {
            // Forwards to set_YSystematicName, which skips Backup when the value does not change.
            set_YSystematicName(numberingType, value);
        }

        /// <summary>系統略語名</summary>        
        public string get_SystematicName_Name(YFabricateData.NumberingTypeFlag numberingType)
        {
            // Returns the name without any trailing part after the last hyphen, computed as in
            // get_YSystematicName_Name.
            return get_YSystematicName_Name(numberingType);
        }
        /// <summary>系統略語名</summary>        
        public string get_SystematicName_Number(YFabricateData.NumberingTypeFlag numberingType)
        {
            // Forwards to get_YSystematicName_Number for the given numbering type.
            return get_YSystematicName_Number(numberingType);
        }

        /// <summary>工事系統図の系統名と枝番号から結合した系統略語を返します。</summary>
        /// <returns>系統略語</returns>
        public string get_SystematicNameAndSubCode(YFabricateData.NumberingTypeFlag numberingType)
        {
            // The sub-code is appended only when it is non-empty. A name "AC" with sub-code "2"
            // gives "AC-2", and with an empty sub-code just "AC".
            string ret = this.get_SystematicName(numberingType);
            if (string.IsNullOrEmpty(this.get_SystematicSubCode(numberingType)) == false)
            {
                // If the stored name is null, concatenation treats it as empty, so a sub-code "2"
                // alone gives "-2".
                string SystematicNameAndSubCodeDivider = "-";
                ret += SystematicNameAndSubCodeDivider + this.get_SystematicSubCode(numberingType);
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>略語名(JOINT No.及びDUCT No.情報の豆記号は含まない)</summary>
        /// <param name="numberingType">採番種別:YFabricateDataを参照</param>
        /// <function default="プロパティ/SystematicName/プロパティ" />
        public string get_YSystematicName(YFabricateData.NumberingTypeFlag numberingType)
        {
            // Each numbering type maps to its own key in yFabricateDatas, so names for different
            // numbering types are stored separately.
            string dicKey = YFabricateData.get_SystematicDicKey(numberingType);
            var y = this.yFabricateDatas;
            if (y != null && y.ContainsKey(dicKey))
            {
                string value = this.yFabricateDatas[dicKey].SystematicName;
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>略語名(JOINT No.及びDUCT No.情報の豆記号は含まない)</summary>
        /// <param name="numberingType">採番種別:YFabricateDataを参照</param>
        /// <function default="プロパティ/SystematicName/プロパティ" />
        public void set_YSystematicName(YFabricateData.NumberingTypeFlag numberingType, string value)
        {
            // Setting the same value returns early, so no Backup is taken and no dictionary entry
            // is created for an unchanged value.
            if (this.get_YSystematicName(numberingType) == value) { GC.KeepAlive(this); return; }
            this.Backup();
            // The dictionary and the entry for this key are created on first write, so reads on an
            // entity that has never been written return null.
            if (this.yFabricateDatas == null)
            {
                this.yFabricateDatas = new Dictionary<string, YFabricateData>();
            }
            var dicKey = YFabricateData.get_SystematicDicKey(numberingType);
            // A new YFabricateData is added only for a missing key, and the name is then written
            // into that entry.
            if (!this.yFabricateDatas.ContainsKey(dicKey))
            {
                var newData = new YFabricateData();
                this.yFabricateDatas.Add(dicKey, newData);
            }
            this.yFabricateDatas[dicKey].SystematicName = value;
            GC.KeepAlive(this);
        }

        /// <summary>系統略語名(枝番号は含まない)</summary>
        /// <param name="numberingType">採番種別:YFabricateDataを参照</param>
        /// <function default="プロパティ/SystematicNameName/プロパティ" />
        public string get_YSystematicName_Name(YFabricateData.NumberingTypeFlag numberingType)
        {
            // With a non-empty sub-code, the stored name is returned unchanged, because the
            // sub-code is kept separately.
            string name = this.get_YSystematicName(numberingType);
            if (string.IsNullOrEmpty(this.get_SystematicSubCode(numberingType)) == true)
            {
                if (!string.IsNullOrEmpty(name) && name.Contains("-"))
                {
                    // With no sub-code, everything from the last hyphen onward is treated as the
                    // branch part and removed, so "AC-1-3" gives "AC-1". A name with no hyphen is
                    // returned as is.
                    string ret = name.Substring(0, name.LastIndexOf("-"));
                    GC.KeepAlive(this);
                    return ret;
                }
                GC.KeepAlive(this);
                return name;
            }
            GC.KeepAlive(this);
            return name;
        }
        #endregion

        #region 枝番管理

        /// <summary>枝番(設定値に応じて小管理番号や支線番号にも使用)</summary>
        /// <param name="numberingType">採番種別:YFabricateDataを参照</param>
        /// <function default="プロパティ/SystematicSubCode/プロパティ" />
        public string get_SystematicSubCode(YFabricateData.NumberingTypeFlag numberingType)
        {
            // Forwards to get_YSystematicSubCode. Its result also decides whether
            // get_SystematicNameAndSubCode appends a suffix and whether get_YSystematicName_Name
            // trims the name.
            return get_YSystematicSubCode(numberingType);
        }

        /// <summary>枝番(設定値に応じて小管理番号や支線番号にも使用)</summary>
        /// <param name="numberingType">採番種別:YFabricateDataを参照</param>
        /// <function default="プロパティ/SystematicSubCode/プロパティ" />
        public void set_SystematicSubCode(YFabricateData.NumberingTypeFlag numberingType, string value)
        {
            // Forwards to set_YSystematicSubCode for the given numbering type.
            set_YSystematicSubCode(numberingType, value);
        }

        #endregion

        #region 系統番号管理

        /// <summary>系統番号(番号正順対象)</summary>
        /// <param name="numberingType">採番種別:YFabricateDataを参照</param>
        /// <function default="プロパティ/SystematicNumber/プロパティ" />
        public short get_SystematicNumber(YFabricateData.NumberingTypeFlag numberingType)
        {
            // Forwards to get_YSystematicNumber; the number is a short, separate from the text
            // name and sub-code.
            return get_YSystematicNumber(numberingType);
        }

        /// <summary>系統番号(番号正順対象)</summary>
        /// <param name="numberingType">採番種別:YFabricateDataを参照</param>
        /// <function default="プロパティ/SystematicNumber/プロパティ" />
        public void set_SystematicNumber(YFabricateData.NumberingTypeFlag numberingType, short value)
        {
            // Forwards to set_YSystematicNumber for the given numbering type.
            set_YSystematicNumber(numberingType, value);
        }
        #endregion

        #region 配管・機器番号管理

        /// <summary>XXXNo.情報の'XXXNo.'以下の1.-.2の番号数字部分のみ ex)'INFO.1.-.2'の'1.-.2'</summary>
        /// <param name="numberingType">採番種別:YFabricateDataを参照</param>
        /// <function default="プロパティ/SystematicJointNumber/プロパティ" />
        public short get_SystematicJointNumber(YFabricateData.NumberingTypeFlag numberingType)
        {
            // Forwards to get_YSystematicJointNumber, which holds only the numeric part as a
            // short.
            return get_YSystematicJointNumber(numberingType);
        }

        /// <summary>XXXNo.情報の'XXXNo.'以下の1.-.2の番号数字部分のみ ex)'INFO.1.-.2'の'1.-.2'</summary>
        /// <param name="numberingType">採番種別:YFabricateDataを参照</param>
        /// <function default="プロパティ/SystematicJointNumber/プロパティ" />
        public void set_SystematicJointNumber(YFabricateData.NumberingTypeFlag numberingType, short value)
        {
            // Forwards to set_YSystematicJointNumber for the given numbering type.
            set_YSystematicJointNumber(numberingType, value);
        }
        #endregion
        #endregion
    }
}
