/*
 * Models one electric board inside a shared ElectricBoardManagementInfo, and every ID stored here
 * (parent main line, classification, children) is looked up through that info. Each board owns a
 * primary table of its own properties and a secondary table whose rows attach child main lines,
 * child boards and circuits. Load and current totals are either a manual override (0 or more) or a
 * recursive sum over those rows, so a query on one board walks its whole subtree. Structural
 * operations move rows between the secondary tables of parent boards and then update
 * ParentMainLineID, while SetInfo rebuilds a board from another one through an ID replacement map.
 * State is saved and restored by Read and Write under a key prefix, and the nested Comparer sorts
 * boards by their classification's BoardOrder list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// Serializable marks the type for runtime serialization, but this class saves itself through
    /// Read and Write with string keys. An instance stays bound to the ElectricBoardManagementInfo
    /// given to its constructor. Parents, classifications and children are held as IDs and resolved
    /// through that info, not kept as direct object references.
    /// </summary>
    [Serializable]
    public class ElectricBoardManagementInfoBoardItem
    {
        /// <summary>
        /// Orders boards by their position in the classification's BoardOrder list and falls back
        /// to a large offset from the ID for boards that are not listed. For example, a listed
        /// board at index 2 gets order 2, which sorts before an unlisted board with ID 5 (order
        /// 10005).
        /// </summary>
        public class Comparer : IComparer<ElectricBoardManagementInfoBoardItem>
        {
            public Comparer()
            {
            }

            /// <summary>
            /// Returns -1 when the board's classification cannot be found, which puts such boards
            /// ahead of every listed board (index 0 or more). Example: BoardOrder is [7, 3]. Board
            /// 3 yields 1, board 7 yields 0, and board 9, which is not in the list, yields 9 +
            /// 10000 = 10009.
            /// </summary>
            private int GetBoardOrder(ElectricBoardManagementInfoBoardItem item)
            {
                var order = -1;
                ElectricBoardClassificationItem classificationItem = null;
                if (item.boardManagementInfo.TryGetBoardClassificationItem(item.BoardClassificationID, ref classificationItem))
                {
                    var id = item.ID;
                    order = classificationItem.BoardOrder.IndexOf(id);
                    if (order == -1)
                        order = (int)item.ID + 10000;
                }

                return order;
            }

            /// <summary>
            /// The sign of the difference gives the order. With orders 0 and 10009 the result is
            /// -10009, so the first board sorts first. Equal orders return 0.
            /// </summary>
            public virtual int Compare(ElectricBoardManagementInfoBoardItem item1, ElectricBoardManagementInfoBoardItem item2)
            {
                return this.GetBoardOrder(item1) - this.GetBoardOrder(item2);
            }
        }

        /// <summary>
        /// IsRootBoard compares this ID with 0x80000000u. SetInfo moves detached main lines onto
        /// that same ID.
        /// </summary>
        public uint ID;
        /// <summary>
        /// Key into the owning info's classification items. It selects BoardTypeID, and through it
        /// the type settings, as well as the BoardOrder list that the Comparer reads.
        /// </summary>
        public uint BoardClassificationID;
        /// <summary>
        /// ID of the main line this board hangs from. ParentMainLineItem and ParentBoardItem
        /// resolve it, and MoveToMainLine rewrites it only after the secondary-table rows have been
        /// moved.
        /// </summary>
        public uint ParentMainLineID;
        /// <summary>
        /// Link to an external entity. IsLinkEntity looks only at its EntityID part.
        /// </summary>
        public EntityKey EntityKey;
        public string Name;
        /// <summary>
        /// The four doubles from here on are manual overrides. A negative value, which the
        /// constructor sets as -1, means no override, and the matching AllSum properties then sum
        /// the children instead. A value of zero or more is returned as it is.
        /// </summary>
        public double LoadCapacityVA;
        public double LoadCapacityW;
        public double OpeRatedCurrent;
        public double OpeMaxCurrent;

        /// <summary>
        /// Shared model that owns all board, main line and circuit items. Every lookup by ID in
        /// this class goes through it, and Clone binds a copy to a different info.
        /// </summary>
        ElectricBoardManagementInfo boardManagementInfo;
        /// <summary>
        /// The tables are created in the constructor and replaced by clones in Copy. The secondary
        /// table's rows are what link this board to its child main lines, child boards and
        /// circuits.
        /// </summary>
        ElectricBoardManagementPrimaryTable boardManagementPrimaryTable;
        ElectricBoardManagementSecondaryTable boardManagementSecondaryTable;
        ElectricBoardManagementTable boardManagementTable;

        /// <summary>
        /// The tables are built after boardManagementInfo is stored, and each receives both the
        /// info and this item. A new board starts under the info's ActiveMainLineID, with all four
        /// overrides at -1, so its totals come from its children.
        /// </summary>
        public ElectricBoardManagementInfoBoardItem(ElectricBoardManagementInfo boardManagementInfo)
        {
            this.boardManagementInfo = boardManagementInfo;
            boardManagementPrimaryTable = new ElectricBoardManagementPrimaryTable(boardManagementInfo, this);
            boardManagementSecondaryTable = new ElectricBoardManagementSecondaryTable(boardManagementInfo, this);
            boardManagementTable = new ElectricBoardManagementTable(boardManagementInfo, this);

            ParentMainLineID = boardManagementInfo.ActiveMainLineID;

            LoadCapacityVA = -1d;
            LoadCapacityW = -1d;
            OpeRatedCurrent = -1d;
            OpeMaxCurrent = -1d;
        }

        public ElectricBoardManagementInfo BoardManagementInfo
        {
            get { return boardManagementInfo; }
        }

        /// <summary>
        /// SetInfo uses this same ID when it detaches this board's old main lines with MoveToBoard.
        /// </summary>
        public bool IsRootBoard
        {
            get { return (ID == 0x80000000u); }
        }

        /// <summary>
        /// When the board type cannot be resolved, the answer comes from a default-constructed type
        /// info rather than from a stored setting.
        /// </summary>
        public bool IsSwitchBoardType
        {
            get
            {
                var typeInfo = BoardTypeSettingTypeInfo;
                if (typeInfo == null)
                    return false;
                var result = typeInfo.IsSwitchBoardType;
                // GC.KeepAlive(this) only marks this item as reachable up to this point and has no
                // effect on the returned value. The same call follows most lookups in this class.
                GC.KeepAlive(this);
                return result;
            }
        }

        public bool IsDistributionBoardType
        {
            get
            {
                var typeInfo = BoardTypeSettingTypeInfo;
                if (typeInfo == null)
                    return false;
                var result = typeInfo.IsDistributionBoardType;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Returns whatever get_MainLineItem gives for ParentMainLineID. ParentBoardItem treats a
        /// null result as having no parent.
        /// </summary>
        public ElectricBoardManagementInfoMainLineItem ParentMainLineItem
        {
            get
            {
                var result = boardManagementInfo.get_MainLineItem(ParentMainLineID);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Climbs two levels: from this board to its parent main line, then from that main line to
        /// its parent board. Returns null when the main line cannot be found.
        /// </summary>
        public ElectricBoardManagementInfoBoardItem ParentBoardItem
        {
            get
            {
                var parentMainLine = ParentMainLineItem;
                if (parentMainLine == null)
                    return null;

                var result = parentMainLine.ParentBoardItem;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Two-step lookup: the classification item, found through the info's indexer, carries the
        /// type ID. A result of 0 means either no classification or a classification typed 0, and
        /// BoardTypeSettingTypeInfo treats both cases alike.
        /// </summary>
        public uint BoardTypeID
        {
            get
            {
                var classificationItem = boardManagementInfo[BoardClassificationID];
                if (classificationItem == null)
                {
                    GC.KeepAlive(this);
                    return 0u;
                }

                return classificationItem.BoardTypeID;
            }
        }

        /// <summary>
        /// Type ID 0 and a failed TryGetTypeInfo both produce a new default instance, so callers
        /// get an object in every path shown. That default is created on each call, so changes made
        /// to it are not stored anywhere. Only a successful lookup returns the setting object held
        /// by ReferenceBoardTypeSetting.
        /// </summary>
        public ElectricBoardTypeSettingTypeInfo BoardTypeSettingTypeInfo
        {
            get
            {
                var typeID = BoardTypeID;
                if (typeID == 0u)
                    return new ElectricBoardTypeSettingTypeInfo();

                ElectricBoardTypeSettingTypeInfo typeInfo = null;
                if (!boardManagementInfo.ReferenceBoardTypeSetting.TryGetTypeInfo(typeID, ref typeInfo))
                {
                    GC.KeepAlive(this);
                    return new ElectricBoardTypeSettingTypeInfo();
                }

                return typeInfo;
            }
        }

        public ElectricBoardManagementPrimaryTable BoardManagementPrimaryTable
        {
            get { return boardManagementPrimaryTable;  }
        }

        public ElectricBoardManagementSecondaryTable BoardManagementSecondaryTable
        {
            get { return boardManagementSecondaryTable; }
        }

        /// <summary>分電盤編集表</summary>
        public ElectricBoardManagementTable BoardManagementTable
        {
            get { return boardManagementTable; }
        }

        #region Secondary

        /// <summary>
        /// Total apparent load. An override of LoadCapacityVA wins first. Otherwise each
        /// secondary-table row is checked for a child board and for a circuit, and both totals are
        /// added if a row carries both. Child boards recurse into their own rows. Example: with no
        /// override, rows holding child board A (override 1500) and circuit C (800) give 2300. A
        /// board with no rows and no override returns 0.
        /// </summary>
        public double LoadCapacityAllSum_VA
        {
            get
            {
                // A stored value of exactly 0 counts as an override and stops the summing. Only
                // negative values fall through to the children.
                var baseVoltage = LoadCapacityVA;
                if (baseVoltage >= 0)
                    return baseVoltage;

                var sum = 0d;
                foreach (var row in boardManagementSecondaryTable.Rows)
                {
                    uint boardID = 0;
                    if (row.TryGetBoardID(ref boardID))
                        sum += boardManagementInfo.get_BoardItem(boardID).LoadCapacityAllSum_VA;

                    uint circuitID = 0;
                    if (row.TryGetCircuitID(ref circuitID))
                        sum += boardManagementInfo.get_CircuitItem(circuitID).LoadCapacityAllSum_VA;
                }

                GC.KeepAlive(this);
                return sum;
            }
        }

        /// <summary>
        /// Same scheme as LoadCapacityAllSum_VA, with LoadCapacityW as the override and W totals
        /// taken from the children. The two overrides are independent, so a board may fix one value
        /// and compute the other.
        /// </summary>
        public double LoadCapacityAllSum_W
        {
            get
            {
                var baseVoltage = LoadCapacityW;
                if (baseVoltage >= 0)
                    return baseVoltage;

                var sum = 0d;
                foreach (var row in boardManagementSecondaryTable.Rows)
                {
                    uint boardID = 0;
                    if (row.TryGetBoardID(ref boardID))
                        sum += boardManagementInfo.get_BoardItem(boardID).LoadCapacityAllSum_W;

                    uint circuitID = 0;
                    if (row.TryGetCircuitID(ref circuitID))
                        sum += boardManagementInfo.get_CircuitItem(circuitID).LoadCapacityAllSum_W;
                }

                GC.KeepAlive(this);
                return sum;
            }
        }


        /// <summary>
        /// The override path converts VA to kVA here by dividing by 1000 and passing 3 digits to
        /// Calc.Round. For example, 12345 VA gives Calc.Round(12.345, 3). The summed path adds the
        /// children's own kVA values and does not pass the total through Calc.Round again.
        /// </summary>
        public double LoadCapacityAllSum_kVA
        {
            get
            {
                var baseVoltage = LoadCapacityVA;
                if (baseVoltage >= 0)
                {
                    var result = Calc.Round(baseVoltage / 1000, 3);
                    GC.KeepAlive(this);
                    return result;
                }

                var sum = 0d;
                foreach (var row in boardManagementSecondaryTable.Rows)
                {
                    uint boardID = 0;
                    if (row.TryGetBoardID(ref boardID))
                        sum += boardManagementInfo.get_BoardItem(boardID).LoadCapacityAllSum_kVA;

                    uint circuitID = 0;
                    if (row.TryGetCircuitID(ref circuitID))
                        sum += boardManagementInfo.get_CircuitItem(circuitID).LoadCapacityAllSum_kVA;
                }

                GC.KeepAlive(this);
                return sum;
            }
        }

        /// <summary>
        /// kW counterpart of LoadCapacityAllSum_kVA. It is driven by LoadCapacityW, with the same
        /// /1000 step on the override path only.
        /// </summary>
        public double LoadCapacityAllSum_kW
        {
            get
            {
                var baseVoltage = LoadCapacityW;
                if (baseVoltage >= 0)
                {
                    var result = Calc.Round(baseVoltage / 1000, 3);
                    GC.KeepAlive(this);
                    return result;
                }

                var sum = 0d;
                foreach (var row in boardManagementSecondaryTable.Rows)
                {
                    uint boardID = 0;
                    if (row.TryGetBoardID(ref boardID))
                        sum += boardManagementInfo.get_BoardItem(boardID).LoadCapacityAllSum_kW;

                    uint circuitID = 0;
                    if (row.TryGetCircuitID(ref circuitID))
                        sum += boardManagementInfo.get_CircuitItem(circuitID).LoadCapacityAllSum_kW;
                }

                GC.KeepAlive(this);
                return sum;
            }
        }

        /// <summary>
        /// Collects the distinct individual VA values of every child board and circuit, in order of
        /// first appearance. This board's own LoadCapacityVA override is not consulted. Example: a
        /// child board gives [100, 200] and a circuit gives [200, 300], so the result is [100, 200,
        /// 300]. List.Contains tests exact double equality, so 200 and 200.0000001 are both kept.
        /// </summary>
        public List<double> LoadCapacityIndividual_VA
        {
            get
            {
                var result = new List<double>();
                foreach (var row in boardManagementSecondaryTable.Rows)
                {
                    uint boardID = 0;
                    if (row.TryGetBoardID(ref boardID))
                    {
                        foreach (var item in boardManagementInfo.get_BoardItem(boardID).LoadCapacityIndividual_VA)
                        {
                            if (!result.Contains(item))
                                result.Add(item);
                        }
                    }

                    uint circuitID = 0;
                    if (row.TryGetCircuitID(ref circuitID))
                    {
                        foreach (var item in boardManagementInfo.get_CircuitItem(circuitID).LoadCapacityIndividual_VA)
                        {
                            if (!result.Contains(item))
                                result.Add(item);
                        }
                    }
                }

                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// W counterpart of LoadCapacityIndividual_VA, built the same way with the same duplicate
        /// rule.
        /// </summary>
        public List<double> LoadCapacityIndividual_W
        {
            get
            {
                var result = new List<double>();
                foreach (var row in boardManagementSecondaryTable.Rows)
                {
                    uint boardID = 0;
                    if (row.TryGetBoardID(ref boardID))
                    {
                        foreach (var item in boardManagementInfo.get_BoardItem(boardID).LoadCapacityIndividual_W)
                        {
                            if (!result.Contains(item))
                                result.Add(item);
                        }
                    }

                    uint circuitID = 0;
                    if (row.TryGetCircuitID(ref circuitID))
                    {
                        foreach (var item in boardManagementInfo.get_CircuitItem(circuitID).LoadCapacityIndividual_W)
                        {
                            if (!result.Contains(item))
                                result.Add(item);
                        }
                    }
                }

                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Operating rated current in amperes. OpeRatedCurrent of 0 or more is returned directly.
        /// Otherwise the children's totals are summed row by row, as for the load totals.
        /// </summary>
        public double OpeRatedCurrentAllSum_A
        {
            get
            {
                var baseVoltage = OpeRatedCurrent;
                if (baseVoltage >= 0)
                    return baseVoltage;

                var sum = 0d;
                foreach (var row in boardManagementSecondaryTable.Rows)
                {
                    uint boardID = 0;
                    if (row.TryGetBoardID(ref boardID))
                        sum += boardManagementInfo.get_BoardItem(boardID).OpeRatedCurrentAllSum_A;

                    uint circuitID = 0;
                    if (row.TryGetCircuitID(ref circuitID))
                        sum += boardManagementInfo.get_CircuitItem(circuitID).OpeRatedCurrentAllSum_A;
                }

                GC.KeepAlive(this);
                return sum;
            }
        }

        /// <summary>
        /// The override path divides by 1000 and passes 3 digits to Calc.Round, so 2500 A gives
        /// Calc.Round(2.5, 3). Without an override, the children's kA values are summed.
        /// </summary>
        public double OpeRatedCurrentAllSum_kA
        {
            get
            {
                var baseVoltage = OpeRatedCurrent;
                if (baseVoltage >= 0)
                {
                    var result = Calc.Round(baseVoltage / 1000, 3);
                    GC.KeepAlive(this);
                    return result;
                }

                var sum = 0d;
                foreach (var row in boardManagementSecondaryTable.Rows)
                {
                    uint boardID = 0;
                    if (row.TryGetBoardID(ref boardID))
                        sum += boardManagementInfo.get_BoardItem(boardID).OpeRatedCurrentAllSum_kA;

                    uint circuitID = 0;
                    if (row.TryGetCircuitID(ref circuitID))
                        sum += boardManagementInfo.get_CircuitItem(circuitID).OpeRatedCurrentAllSum_kA;
                }

                GC.KeepAlive(this);
                return sum;
            }
        }

        /// <summary>
        /// Distinct union of the children's rated-current lists, with the same order and equality
        /// rules as LoadCapacityIndividual_VA. OpeRatedCurrent itself is not included.
        /// </summary>
        public List<double> OpeRatedCurrentIndividual
        {
            get
            {
                var result = new List<double>();
                foreach (var row in boardManagementSecondaryTable.Rows)
                {
                    uint boardID = 0;
                    if (row.TryGetBoardID(ref boardID))
                    {
                        foreach (var item in boardManagementInfo.get_BoardItem(boardID).OpeRatedCurrentIndividual)
                        {
                            if (!result.Contains(item))
                                result.Add(item);
                        }
                    }

                    uint circuitID = 0;
                    if (row.TryGetCircuitID(ref circuitID))
                    {
                        foreach (var item in boardManagementInfo.get_CircuitItem(circuitID).OpeRatedCurrentIndividual)
                        {
                            if (!result.Contains(item))
                                result.Add(item);
                        }
                    }
                }

                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Maximum operating current, using the same override-then-sum scheme driven by
        /// OpeMaxCurrent.
        /// </summary>
        public double OpeMaxCurrentAllSum_A
        {
            get
            {
                var baseVoltage = OpeMaxCurrent;
                if (baseVoltage >= 0)
                    return baseVoltage;

                var sum = 0d;
                foreach (var row in boardManagementSecondaryTable.Rows)
                {
                    uint boardID = 0;
                    if (row.TryGetBoardID(ref boardID))
                        sum += boardManagementInfo.get_BoardItem(boardID).OpeMaxCurrentAllSum_A;

                    uint circuitID = 0;
                    if (row.TryGetCircuitID(ref circuitID))
                        sum += boardManagementInfo.get_CircuitItem(circuitID).OpeMaxCurrentAllSum_A;
                }

                GC.KeepAlive(this);
                return sum;
            }
        }

        /// <summary>
        /// kA form of OpeMaxCurrentAllSum_A, with the same /1000 and Calc.Round step on the
        /// override path only.
        /// </summary>
        public double OpeMaxCurrentAllSum_kA
        {
            get
            {
                var baseVoltage = OpeMaxCurrent;
                if (baseVoltage >= 0)
                {
                    var result = Calc.Round(baseVoltage / 1000, 3);
                    GC.KeepAlive(this);
                    return result;
                }

                var sum = 0d;
                foreach (var row in boardManagementSecondaryTable.Rows)
                {
                    uint boardID = 0;
                    if (row.TryGetBoardID(ref boardID))
                        sum += boardManagementInfo.get_BoardItem(boardID).OpeMaxCurrentAllSum_kA;

                    uint circuitID = 0;
                    if (row.TryGetCircuitID(ref circuitID))
                        sum += boardManagementInfo.get_CircuitItem(circuitID).OpeMaxCurrentAllSum_kA;
                }

                GC.KeepAlive(this);
                return sum;
            }
        }

        /// <summary>
        /// Distinct union of the children's maximum-current lists, with the same rules as
        /// OpeRatedCurrentIndividual.
        /// </summary>
        public List<double> OpeMaxCurrentIndividual
        {
            get
            {
                var result = new List<double>();
                foreach (var row in boardManagementSecondaryTable.Rows)
                {
                    uint boardID = 0;
                    if (row.TryGetBoardID(ref boardID))
                    {
                        foreach (var item in boardManagementInfo.get_BoardItem(boardID).OpeMaxCurrentIndividual)
                        {
                            if (!result.Contains(item))
                                result.Add(item);
                        }
                    }

                    uint circuitID = 0;
                    if (row.TryGetCircuitID(ref circuitID))
                    {
                        foreach (var item in boardManagementInfo.get_CircuitItem(circuitID).OpeMaxCurrentIndividual)
                        {
                            if (!result.Contains(item))
                                result.Add(item);
                        }
                    }
                }

                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Concatenates the machine entity keys of all descendant boards and circuits in row order.
        /// Unlike the Individual lists, duplicates are not filtered, and this board's own EntityKey
        /// is not added. The PartCount item of the child-board GetSecondaryTablePropertyValue
        /// reports the Count of this list.
        /// </summary>
        public List<EntityKey> MachineEntityList
        {
            get
            {
                var result = new List<EntityKey>();
                foreach (var row in boardManagementSecondaryTable.Rows)
                {
                    uint boardID = 0;
                    if (row.TryGetBoardID(ref boardID))
                    {
                        var entityKeys = boardManagementInfo.get_BoardItem(boardID).MachineEntityList;
                        result.AddRange(entityKeys);
                    }

                    uint circuitID = 0;
                    if (row.TryGetCircuitID(ref circuitID))
                    {
                        var entityKeys = boardManagementInfo.get_CircuitItem(circuitID).MachineEntityList;
                        result.AddRange(entityKeys);
                    }
                }

                GC.KeepAlive(this);
                return result;
            }
        }
        #endregion

        #region Child
        /// <summary>
        /// Reorders this board among the child boards of its current main line. The rows belong to
        /// the parent board's secondary table, so they are removed there and inserted again under
        /// the same main line. Returns false for a negative index, a missing parent main line or
        /// parent board, or when no rows were removed. The checks made before removal change
        /// nothing when they fail.
        /// </summary>
        public bool Move(int insertIndex)
        {
            // Index 0 is accepted. Any upper bound is left to InsertChildBoard.
            if (insertIndex < 0)
                return false;

            var parentMainLine = ParentMainLineItem;
            if (parentMainLine == null)
                return false;

            // Board rows live in the parent board's table, so a board whose main line has no
            // parent board cannot be moved.
            var parentBoard = ParentMainLineItem?.ParentBoardItem;
            GC.KeepAlive(this);
            if (parentBoard == null)
                return false;

            // 自分のインデックスを除いた挿入インデックスを計算
            if (parentMainLine.IndexOfChildBoard(ID) < insertIndex)
                --insertIndex;

            // Example: the children are [A, B, C], this board B is at index 1, and insertIndex is
            // 3. The index is lowered to 2, which is the end of the list [A, C] that remains once
            // B's rows are taken out. RemoveChildBoard may return several rows for one board, and
            // all of them are reinserted together.
            var rows = parentBoard.boardManagementSecondaryTable.RemoveChildBoard(ID);
            if (rows.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The insert uses parentMainLine.ID, so the board stays under the same main line and
            // only its position changes.
            var result = parentBoard.boardManagementSecondaryTable.InsertChildBoard(parentMainLine.ID, insertIndex, rows);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Re-parents this board under another main line, possibly on a different board. Asking for
        /// the current main line is a successful no-op. The move is refused when the target main
        /// line lies anywhere below this board, when the current parent board or the target main
        /// line or its board cannot be resolved, or when the target board is not a switch-board
        /// type. All of these checks run before any row is removed.
        /// </summary>
        public bool MoveToMainLine(uint mainLineID)
        {
            if (ParentMainLineID == mainLineID)
                return true;

            // Passing true makes ContainsChildMainLine search through descendant boards too, not
            // only direct child main lines.
            if (this.ContainsChildMainLine(mainLineID, true))
                return false;

            ElectricBoardManagementInfoMainLineItem mainLine = null;
            ElectricBoardManagementInfoBoardItem board = null;
            var parentBoard = ParentMainLineItem?.ParentBoardItem;
            GC.KeepAlive(this);
            if (parentBoard == null)
                return false;

            mainLine = null;
            if (!boardManagementInfo.TryGetMainLineItem(mainLineID, ref mainLine))
            {
                GC.KeepAlive(this);
                return false;
            }
            board = null;
            if (!boardManagementInfo.TryGetBoardItem(mainLine.ParentBoardID, ref board))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!board.BoardTypeSettingTypeInfo.IsSwitchBoardType)
            {
                GC.KeepAlive(this);
                return false;
            }

            // From here the move is committed. Rows leave the old parent board's table and are
            // cloned for the target board with CloneForOtherBoard. Clones that come back null are
            // dropped instead of failing the move.
            var rows = parentBoard.boardManagementSecondaryTable.RemoveChildBoard(ID);
            if (rows.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            var secondaryTable = board.boardManagementSecondaryTable;
            var rowsForAdd = new List<ElectricBoardManagementSecondaryTableRow>();
            foreach (var row in rows)
            {
                var newRow = row.CloneForOtherBoard(board.ID);
                if (newRow == null)
                    continue;

                rowsForAdd.Add(newRow);
            }
            // Rows are added even if every clone was dropped. In that case the move still
            // succeeds, with an empty row list in the target.
            secondaryTable.AddChildBoard(mainLine.ID, rowsForAdd);

            // ParentMainLineID changes only after the tables changed, so parentBoard, which was
            // resolved from the old value, is the board whose rows were removed.
            ParentMainLineID = mainLineID;
            return true;
        }

        /// <summary>
        /// Counts the boards under the given main line in the table of that main line's parent
        /// board. With exactly one, CombineBoardRow is called for this board's ID. With two, and
        /// when HasBoard confirms a board there, SeparateBoardRow runs instead. Any other count
        /// leaves the table untouched and reports true. Returns false only when the main line or
        /// its parent board cannot be found.
        /// </summary>
        public bool AdjustBoardPosition(uint mainLineID, ElectricMainLineManagementInfo mainLineManagementInfo)
        {
            ElectricBoardManagementInfoMainLineItem mainLine = null;
            if (!boardManagementInfo.TryGetMainLineItem(mainLineID, ref mainLine))
            {
                GC.KeepAlive(this);
                return false;
            }

            ElectricBoardManagementInfoBoardItem board = null;
            if (!boardManagementInfo.TryGetBoardItem(mainLine.ParentBoardID, ref board))
            {
                GC.KeepAlive(this);
                return false;
            }

            var secondaryTable = board.boardManagementSecondaryTable;

            var count = secondaryTable.GetBoardCount(mainLineID);
            if (count == 1)
            {
                var result = secondaryTable.CombineBoardRow(mainLineID, ID, mainLineManagementInfo);
                GC.KeepAlive(this);
                return result;
            }

            if (count == 2 && secondaryTable.HasBoard(mainLineID))
            {
                var result = secondaryTable.SeparateBoardRow(mainLineID, mainLineManagementInfo);
                GC.KeepAlive(this);
                return result;
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Calls the parent table's CombineBoardRow for this board under the given main line,
        /// without the count checks of AdjustBoardPosition. The table changed is the one owned by
        /// the main line's parent board, not this board's own table.
        /// </summary>
        public bool CombineBoardRow(uint mainLineID, ElectricMainLineManagementInfo mainLineManagementInfo)
        {
            ElectricBoardManagementInfoBoardItem board = null;
            ElectricBoardManagementInfoMainLineItem mainLine = null;
            if (!boardManagementInfo.TryGetMainLineItem(mainLineID, ref mainLine))
            {
                GC.KeepAlive(this);
                return false;
            }

            board = null;
            if (!boardManagementInfo.TryGetBoardItem(mainLine.ParentBoardID, ref board))
            {
                GC.KeepAlive(this);
                return false;
            }

            var result = board.boardManagementSecondaryTable.CombineBoardRow(mainLineID, ID, mainLineManagementInfo);
            GC.KeepAlive(this);
            return result;

        }

        /// <summary>
        /// Child main lines are stored as rows of this board's secondary table, so the ID list
        /// comes from that table.
        /// </summary>
        public IList<uint> GetChildMainLineIDs()
        {
            var result = boardManagementSecondaryTable.GetChildMainLineIDs();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The name lookup, and whether id is written, are both left to the secondary table.
        /// </summary>
        public bool TryGetChildMainLineID(string name, ref uint id)
        {
            var result = boardManagementSecondaryTable.TryGetChildMainLineID(name, ref id);
            GC.KeepAlive(this);
            return result;
        }

        public IList<uint> GetChildCircuitIDs()
        {
            var result = boardManagementSecondaryTable.GetChildCircuitIDs();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// IList.IndexOf gives -1 when the main line is not a direct child. The ID list is fetched
        /// again on every call.
        /// </summary>
        public int IndexOfChildMainLine(uint mainLineID)
        {
            var result = this.GetChildMainLineIDs().IndexOf(mainLineID);
            GC.KeepAlive(this);
            return result;
        }
        public int IndexOfChildCircuit(uint circuitID)
        {
            var result = this.GetChildCircuitIDs().IndexOf(circuitID);
            GC.KeepAlive(this);
            return result;
        }
        public bool ContainsChildMainLine(uint mainLineID, bool searchChildren)
        {
            var ids = this.GetChildMainLineIDs();
            foreach (var id in ids)
            {
                if (id == mainLineID)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                
                if (searchChildren)
                {
                    var mainLine = boardManagementInfo.get_MainLineItem(id);
                    if (mainLine != null && mainLine.ContainsChildMainLine(mainLineID, true))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// A board's direct children are main lines, not boards, so a board can only be found
        /// through a main line. With searchChildren false the answer is always false.
        /// </summary>
        public bool ContainsChildBoard(uint boardID, bool searchChildren)
        {
            if (!searchChildren)
                return false;

            var ids = this.GetChildMainLineIDs();
            foreach (var id in ids)
            {
                var mainLine = boardManagementInfo.get_MainLineItem(id);
                if (mainLine != null && mainLine.ContainsChildBoard(boardID, true))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Only circuits directly on this board are checked. Circuits on descendant boards are not
        /// searched.
        /// </summary>
        public bool ContainsChildCircuit(uint circuitID)
        {
            var ids = this.GetChildCircuitIDs();
            foreach (var id in ids)
            {
                if (id == circuitID)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Only child main lines count, so a board that has circuits but no main lines still
        /// reports empty.
        /// </summary>
        public bool IsChildEmpty()
        {
            var result = (this.GetChildMainLineIDs().Count == 0);
            GC.KeepAlive(this);
            return result;
        }
        #endregion

        #region LinkEntity
        /// <summary>
        /// The link is recorded by the shared info under this board's ID. This method does not
        /// assign EntityKey itself.
        /// </summary>
        public void LinkEntity(EntityKey entityKey)
        {
            this.boardManagementInfo.LinkEntityToBoardItem(entityKey, ID);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Unlinking is also done by the info and is keyed by the board ID only.
        /// </summary>
        public void UnlinkEntity()
        {
            this.boardManagementInfo.UnlinkEntityToBoardItem(ID);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Linked means a non-zero EntityID. ExternalID is not looked at.
        /// </summary>
        public bool IsLinkEntity()
        {
            var result = (this.EntityKey.EntityID != 0) ? 1 : 0;
            GC.KeepAlive(this);
            return result != 0;
        }
        #endregion

        /// <summary>
        /// Produces the display text for one secondary-table item of a circuit's row. The circuit's
        /// row is found first, then boardTypeItemID is resolved to its item info in this board's
        /// type settings, and ItemType picks the row formatter. For the capacity items, the first
        /// argument selects the k-unit form: kVA and kW calls pass (true, true), while VA and W
        /// calls pass (false, true). Item types without a branch fall back to the cell stored under
        /// the item's ItemId, and to an empty string when there is no such cell.
        /// </summary>
        public string GetSecondaryTablePropertyValue(uint boardTypeItemID, uint circuitID, ElectricCircuitTypeSetting circuitTypeSetting)
        {
            // circuitID must have a row in this board's table, because the index is used directly
            // to read Rows.
            var index = boardManagementSecondaryTable.IndexOfCircuitRow(circuitID);
            var row = boardManagementSecondaryTable.Rows[index];

            ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
            this.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(boardTypeItemID, ref itemInfo);
            var itemType = itemInfo.ItemType;

            // The circuit type cell stores an enum value, and its name comes from the supplied
            // circuitTypeSetting. Without a cell, the name is looked up for
            // ElectricCircuitType.Empty.
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.CircuitType)
            {
                var circuitType = ElectricCircuitType.Empty;
                ElectricBoardManagementSecondaryTableCell baseCell = null;
                if (row.TryGetCell(itemInfo.ItemId, ref baseCell))
                    circuitType = ((ElectricBoardManagementSecondaryTableCircuitTypeCell)baseCell).CircuitType;

                var result = circuitTypeSetting.get_Name(circuitType);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kVA)
            {
                var result = row.GetDisplayTextOfLoadCapacityAllSum_VA(true, true);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kW)
            {
                var result = row.GetDisplayTextOfLoadCapacityAllSum_W(true, true);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_VA)
            {
                var result = row.GetDisplayTextOfLoadCapacityAllSum_VA(false, true);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_W)
            {
                var result = row.GetDisplayTextOfLoadCapacityAllSum_W(false, true);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_kVA)
            {
                var result = row.GetDisplayTextOfLoadCapacityIndividual_VA(true);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_kW)
            {
                var result = row.GetDisplayTextOfLoadCapacityIndividual_W(true);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_VA)
            {
                var result = row.GetDisplayTextOfLoadCapacityIndividual_VA(false);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_W)
            {
                var result = row.GetDisplayTextOfLoadCapacityIndividual_W(false);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.Phase)
            {
                var result = row.GetDisplayTextOfPhase();
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.Voltage)
            {
                var result = row.GetDisplayTextOfVoltage();
                GC.KeepAlive(this);
                return result;
            }
            // For the current items, true asks the row for kA text and false asks for A text.
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum_kA)
            {
                var result = row.GetDisplayTextOfOpeRatedCurrentAllSum(true);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum_kA)
            {
                var result = row.GetDisplayTextOfOpeMaxCurrentAllSum(true);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum_A)
            {
                var result = row.GetDisplayTextOfOpeRatedCurrentAllSum(false);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum_A)
            {
                var result = row.GetDisplayTextOfOpeMaxCurrentAllSum(false);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentIndividual)
            {
                var result = row.GetDisplayTextOfOpeRatedCurrentIndividual();
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentIndividual)
            {
                var result = row.GetDisplayTextOfOpeMaxCurrentIndividual();
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.ConstructionSection)
            {
                var result = row.GetDisplayTextOfConstructionSection();
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.StartMethod)
            {
                var result = row.GetDisplayTextOfStartMethod();
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadName)
            {
                var result = row.GetDisplayTextOfLoadName();
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.PartsCode)
            {
                var result = row.GetDisplayTextOfPartsCode();
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.PartsItemName)
            {
                var result = row.GetDisplayTextOfPartsItemName();
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptList)
            {
                var result = row.GetDisplayTextOfCircuitNumberSubscriptList();
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript2List)
            {
                var result = row.GetDisplayTextOfCircuitNumberSubscript2List();
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript3List)
            {
                var result = row.GetDisplayTextOfCircuitNumberSubscript3List();
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.PartCount)
            {
                var result = row.GetDisplayTextOfPartCount();
                GC.KeepAlive(this);
                return result;
            }

            // Fallback for item types that have no formatter of their own: the cell's ToString is
            // the displayed text.
            ElectricBoardManagementSecondaryTableCell cell = null;
            if (row.TryGetCell(itemInfo.ItemId, ref cell))
            {
                var result = cell.ToString();
                GC.KeepAlive(this);
                return result;
            }

            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// Display text for the row of a child board that hangs under mainLineID. Aggregate items
        /// read the child board's own totals and format them with ConvertToCommaSeparated.
        /// Individual items give an empty string on a board row. Circuit type and all remaining
        /// items are searched for in this table's rows, walking upward from the child board's row
        /// to the main line's row.
        /// </summary>
        public string GetSecondaryTablePropertyValue(uint boardTypeItemID, uint childBoardID, uint mainLineID, ElectricCircuitTypeSetting circuitTypeSetting)
        {
            var childBoard = boardManagementInfo.get_BoardItem(childBoardID);
            // Both row positions are taken once here. They bound the upward search used by the
            // CircuitType branch and the fallback at the end.
            var currentBoardRowIndex = boardManagementSecondaryTable.IndexOfBoardRow(childBoardID);
            var mainLineRowIndex = boardManagementSecondaryTable.IndexOfMainLineRow(mainLineID);

            ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
            this.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(boardTypeItemID, ref itemInfo);

            var itemType = itemInfo.ItemType;
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.MainLineNumber)
            {
                // Shows the name of the child's own parent main line, read through the child
                // rather than through the mainLineID argument.
                var result = childBoard.ParentMainLineItem.Name;
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadName)
            {
                GC.KeepAlive(this);
                return childBoard.Name;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kVA)
            {
                // The values come from the child board, so its own override, or its children's
                // totals, decide what is shown.
                var result = StringConvert.ConvertToCommaSeparated(childBoard.LoadCapacityAllSum_kVA);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kW)
            {
                var result = StringConvert.ConvertToCommaSeparated(childBoard.LoadCapacityAllSum_kW);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_VA)
            {
                var result = StringConvert.ConvertToCommaSeparated(childBoard.LoadCapacityAllSum_VA);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_W)
            {
                var result = StringConvert.ConvertToCommaSeparated(childBoard.LoadCapacityAllSum_W);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_kVA ||
                itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_kW ||
                itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_VA ||
                itemType == ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_W)
            {
                GC.KeepAlive(this);
                return "";
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum_kA)
            {
                var result = StringConvert.ConvertToCommaSeparated(childBoard.OpeRatedCurrentAllSum_kA);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum_kA)
            {
                var result = StringConvert.ConvertToCommaSeparated(childBoard.OpeMaxCurrentAllSum_kA);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum_A)
            {
                var result = StringConvert.ConvertToCommaSeparated(childBoard.OpeRatedCurrentAllSum_A);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum_A)
            {
                var result = StringConvert.ConvertToCommaSeparated(childBoard.OpeMaxCurrentAllSum_A);
                GC.KeepAlive(this);
                return result;
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentIndividual ||
                itemType == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentIndividual)
            {
                GC.KeepAlive(this);
                return "";
            }
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.PartCount)
            {
                // Part count is the number of machine entity keys gathered under the child board;
                // 12 keys give the text for 12.
                var result = StringConvert.ConvertToCommaSeparated(childBoard.MachineEntityList.Count);
                GC.KeepAlive(this);
                return result;
            }

            // Walks the rows from the board row up to and including the main line row, so a
            // circuit type set on the main line row or on a row in between applies to a board row
            // that has none. Example: with the board at row 7 and the main line at row 4, rows 7,
            // 6, 5 and 4 are scanned and the first circuit type cell found wins. If the board row
            // lies above the main line row, the loop does not run and the result is empty.
            if (itemType == ElectricBoardTypeSettingSecondaryItemType.CircuitType)
            {
                for (var index = currentBoardRowIndex; index >= mainLineRowIndex; --index)
                {
                    foreach (var cell in boardManagementSecondaryTable.Rows[index].Cells.Values)
                    {
                        var currentCell = cell as ElectricBoardManagementSecondaryTableCircuitTypeCell;
                        if (currentCell != null)
                        {
                            var circuitType = currentCell.CircuitType;
                            var result = circuitTypeSetting.get_Name(circuitType);
                            GC.KeepAlive(this);
                            return result;
                        }
                    }
                }

                GC.KeepAlive(this);
                return "";
            }

            // Same upward walk for every other item, matching each cell's BoardTypeItemID against
            // the requested boardTypeItemID. The first match is returned as text.
            for (var index = currentBoardRowIndex; index >= mainLineRowIndex; --index)
            {
                foreach (var cell in boardManagementSecondaryTable.Rows[index].Cells.Values)
                {
                    if (cell.BoardTypeItemID == boardTypeItemID)
                    {
                        var result = cell.ToString();
                        GC.KeepAlive(this);
                        return result;
                    }
                }
            }

            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// Rebuilds this board's content from source, which may live in another info. The steps run
        /// in this order: copy the four overrides; clear the primary data and detach the current
        /// child main lines before the secondary table is cleared; map each source main line onto
        /// one here with the same name, or onto a newly added one; then copy primary values matched
        /// by title and secondary rows matched by item type or title. replaceIDs maps source IDs to
        /// IDs here. Main line pairs are added to it, and board cells are kept only when their
        /// board already has an entry in it.
        /// </summary>
        public void SetInfo(ElectricBoardManagementInfoBoardItem source, UInt32Dictionary replaceIDs)
        {
            this.LoadCapacityVA = source.LoadCapacityVA;
            this.LoadCapacityW = source.LoadCapacityW;
            this.OpeRatedCurrent = source.OpeRatedCurrent;
            this.OpeMaxCurrent = source.OpeMaxCurrent;

            this.boardManagementPrimaryTable.ClearData();
            foreach (var id in GetChildMainLineIDs())
            {
                ElectricBoardManagementInfoMainLineItem mainLine = null;
                if (!boardManagementInfo.TryGetMainLineItem(id, ref mainLine))
                    continue;

                // Main lines reused by name below are attached again with MoveToBoard(ID). Those
                // that are not reused stay on the root board ID.
                mainLine.MoveToBoard(0x80000000u);
            }
            this.boardManagementSecondaryTable.Clear(false);

            ElectricBoardManagementInfoMainLineItem oldMainLine = null;
            ElectricBoardManagementInfoMainLineItem newMainLine = null;
            foreach (var mainLineID in source.GetChildMainLineIDs())
            {
                oldMainLine = null;
                if (!source.boardManagementInfo.TryGetMainLineItem(mainLineID, ref oldMainLine))
                    continue;

                newMainLine = null;
                // Main lines are matched by name, so a source main line whose name matches an
                // existing one takes over that existing item instead of creating a new one.
                if (boardManagementInfo.TryGetMainLineItem(oldMainLine.Name, ref newMainLine))
                {
                    newMainLine.MoveToBoard(ID);
                    newMainLine.SetInfo(oldMainLine);

                    // newChildBoardIDs holds the source main line's child boards translated
                    // through replaceIDs. Children with no entry in the map are left out.
                    var newChildBoardIDs = new UInt32Collection();
                    foreach (var id in oldMainLine.GetChildBoardIDs())
                    {
                        if (replaceIDs.ContainsKey(id))
                            newChildBoardIDs.Add(replaceIDs[id]);
                    }

                    // 再設定する場合は削除対象の子の子供は削除する
                    foreach (var id in newMainLine.GetChildBoardIDs())
                    {
                        // Example: replaceIDs is {12: 40}, the source main line has children 12
                        // and 13, and the existing main line has 40 and 41. newChildBoardIDs is
                        // [40], so 41 is moved to the info's ActiveMainLineID while 40 stays.
                        if (newChildBoardIDs.Contains(id))
                            continue;
                        ElectricBoardManagementInfoBoardItem board = null;
                        if (boardManagementInfo.TryGetBoardItem(id, ref board))
                        {
                            board.MoveToMainLine(this.boardManagementInfo.ActiveMainLineID);
                        }
                    }
                }
                else
                {
                    // No main line of that name exists here, so one is created and attached to
                    // this board through AddMainLineItem.
                    var newMainLineID = AddMainLineItem(oldMainLine.Name);
                    if (boardManagementInfo.TryGetMainLineItem(newMainLineID, ref newMainLine))
                    {
                        newMainLine.SetInfo(oldMainLine);
                    }
                }

                // The first mapping for a source main line ID wins, and an ID already in
                // replaceIDs is not overwritten. MainLineItem cells in the secondary rows below
                // are translated through this entry.
                if (newMainLine != null && !replaceIDs.ContainsKey(oldMainLine.ID))
                {
                    replaceIDs.Add(oldMainLine.ID, newMainLine.ID);
                }
            }

            // Primary values are matched by title. Each source item ID is turned into its title in
            // the source type settings, and that title into an item ID of this board's type.
            // primaryItemIDMemo collects the IDs already filled and is passed to each lookup.
            // Items whose title has no counterpart are skipped.
            var sourceTypeInfo = source.BoardTypeSettingTypeInfo;
            var thisTypeInfo = BoardTypeSettingTypeInfo;
            var primaryItemIDMemo = new List<uint>();
            foreach (var oldPrimaryItemID in source.boardManagementPrimaryTable.DataIds)
            {
                string sourceTitle = null;
                if (!sourceTypeInfo.TryGetPrimaryItemTitle(oldPrimaryItemID, ref sourceTitle))
                    continue;

                uint newPrimaryItemID = 0;
                if (!thisTypeInfo.TryGetPrimaryItemID(sourceTitle, ref newPrimaryItemID, primaryItemIDMemo))
                    continue;

                var value = source.boardManagementPrimaryTable[oldPrimaryItemID];
                boardManagementPrimaryTable.SetData(newPrimaryItemID, value);
                primaryItemIDMemo.Add(newPrimaryItemID);
            }

            // The rows already present are counted before copying. New rows are appended after
            // them, and the old ones are removed in a single step at the end, so each rowIndex
            // returned by AddRow stays valid while its cells are being set.
            var rowCount = boardManagementSecondaryTable.Rows.Count;
            foreach (var sourceRow in source.boardManagementSecondaryTable.Rows)
            {
                // Within this loop, the memo holds the item IDs already matched in the current row
                // for the title-based lookup, and it restarts for each row.
                primaryItemIDMemo.Clear();
                var rowIndex = boardManagementSecondaryTable.AddRow(1);
                foreach (var sourceCell in sourceRow.Cells.Values)
                {
                    ElectricBoardTypeSettingSecondaryItemInfo sourceItemInfo = null;
                    if (!sourceTypeInfo.TryGetSecondaryItemInfo(sourceCell.BoardTypeItemID, ref sourceItemInfo))
                        continue;

                    ElectricBoardTypeSettingSecondaryItemInfo thisItemInfo = null;
                    // Typed secondary items are matched by ItemType. Free and SystemDiagram
                    // items have no unique type, so they are matched by title plus type instead.
                    if (sourceItemInfo.ItemType != ElectricBoardTypeSettingSecondaryItemType.Free && 
                        sourceItemInfo.ItemType != ElectricBoardTypeSettingSecondaryItemType.SystemDiagram)
                    {
                        // A failed lookup leaves thisItemInfo null, and the cell is skipped just
                        // after.
                        thisTypeInfo.TryGetSecondaryItemInfo(sourceItemInfo.ItemType, ref thisItemInfo);
                    }
                    else
                    {
                        thisTypeInfo.TryGetSecondaryItemInfo(sourceItemInfo.ItemTitle, sourceItemInfo.ItemType, ref thisItemInfo, primaryItemIDMemo);
                    }

                    if (thisItemInfo == null)
                        continue;

                    // Cells are cloned into this info, and reference cells are then re-pointed. A
                    // circuit cell gets a new circuit created here with the source circuit's name
                    // and this board's ID. Board and main line cells are translated through
                    // replaceIDs. A reference that cannot be resolved drops the cell. Example:
                    // with replaceIDs {12: 40}, a board cell for 12 becomes 40, and one for 13 is
                    // dropped.
                    var thisCell = sourceCell.Clone(boardManagementInfo);
                    if (thisCell.CellType == ElectricBoardManagementSecondaryTableCellType.CircuitItem)
                    {
                        var circuitCell = thisCell as ElectricBoardManagementSecondaryTableCircuitItemCell;
                        ElectricBoardManagementInfoCircuitItem item = null;
                        if (circuitCell != null && source.boardManagementInfo.TryGetCircuitItem(circuitCell.CircuitID, ref item))
                        {
                            circuitCell.CircuitID = boardManagementInfo.AddCircuitItem(item.Name, ID);
                        }
                        else
                        {
                            thisCell = null;
                        }
                    }
                    else if (thisCell.CellType == ElectricBoardManagementSecondaryTableCellType.BoardItem)
                    {
                        var boardCell = thisCell as ElectricBoardManagementSecondaryTableBoardItemCell;
                        if (boardCell != null && replaceIDs.ContainsKey(boardCell.BoardID))
                        {
                            boardCell.BoardID = replaceIDs[boardCell.BoardID];
                        }
                        else
                        {
                            thisCell = null;
                        }
                    }
                    else if (thisCell.CellType == ElectricBoardManagementSecondaryTableCellType.MainLineItem)
                    {
                        var mainLineCell = thisCell as ElectricBoardManagementSecondaryTableMainLineItemCell;
                        if (mainLineCell != null && replaceIDs.ContainsKey(mainLineCell.MainLineID))
                        {
                            mainLineCell.MainLineID = replaceIDs[mainLineCell.MainLineID];
                        }
                        else
                        {
                            thisCell = null;
                        }
                    }

                    if (thisCell != null)
                    {
                        boardManagementSecondaryTable.Rows[rowIndex].SetCell(thisItemInfo.ItemId, thisCell);
                    }

                    // The matched item ID is recorded even when the cell itself was dropped.
                    primaryItemIDMemo.Add(thisItemInfo.ItemId);
                }
            }

            // Removes the rows that were present before the copy, leaving only the rows built from
            // source.
            boardManagementSecondaryTable.Rows.RemoveRange(0, rowCount);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates a main line in the shared info and then attaches it to this board. The new ID is
        /// returned even when it cannot be looked up again, in which case nothing is attached.
        /// </summary>
        public uint AddMainLineItem(string name)
        {
            var result = boardManagementInfo.AddMainLineItem(name);

            ElectricBoardManagementInfoMainLineItem mainLine = null;
            if (boardManagementInfo.TryGetMainLineItem(result, ref mainLine))
            {
                mainLine.MoveToBoard(ID);
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Adds the main line through AddMainLineItem and then moves it to just after
        /// baseMainLineID. Example: with children [a, b] and base a at index 0, the call is
        /// Move(1). A base that is not a child gives IndexOf -1, so Move(0) is requested.
        /// </summary>
        public uint InsertMainLineItem(uint baseMainLineID, string name)
        {
            var result = this.AddMainLineItem(name);

            ElectricBoardManagementInfoMainLineItem mainLine = null;
            if (boardManagementInfo.TryGetMainLineItem(result, ref mainLine))
            {
                var index = GetChildMainLineIDs().IndexOf(baseMainLineID);
                GC.KeepAlive(this);
                mainLine.Move(index + 1);
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Circuit counterpart of AddMainLineItem: the circuit is created in the info and then
        /// moved to this board.
        /// </summary>
        public uint AddCircuitItem(string name)
        {
            var result = boardManagementInfo.AddCircuitItem(name);

            ElectricBoardManagementInfoCircuitItem circuit = null;
            if (boardManagementInfo.TryGetCircuitItem(result, ref circuit))
            {
                circuit.MoveToBoard(ID);
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Sets one primary-table value by property ID. The three ElParent property IDs are
        /// forwarded to the parent main line's PowerSupplyType, Phase or Voltage. They return false
        /// when there is no parent main line and do not fall through to the primary table. Any
        /// other ID is mapped to an item title by the static TryGetPrimaryTableItemTitle, and that
        /// title to an item ID of this board's type. The result is false if either step fails.
        /// </summary>
        public bool SetPrimaryTable(string propertyID, string value)
        {
            if (propertyID == "ElBoardManagementPrimaryTable.ElParentPowerSupplyType")
            {
                if (this.ParentMainLineItem != null)
                {
                    this.ParentMainLineItem.PowerSupplyType = value;
                    return true;
                }
            } else
            if (propertyID == "ElBoardManagementPrimaryTable.ElParentPhase")
            {
                if (this.ParentMainLineItem != null)
                {
                    this.ParentMainLineItem.Phase = value;
                    return true;
                }
            } else
            if (propertyID == "ElBoardManagementPrimaryTable.ElParentVoltage")
            {
                if (this.ParentMainLineItem != null)
                {
                    this.ParentMainLineItem.Voltage = value;
                    return true;
                }
            } else
            if (boardManagementPrimaryTable != null)
            {
                string key = null;
                if (ElectricBoardManagementInfo.TryGetPrimaryTableItemTitle(propertyID, ref key))
                {
                    uint id = 0;
                    if (BoardTypeSettingTypeInfo.TryGetPrimaryItemID(key, ref id))
                    {
                        boardManagementPrimaryTable.SetData(id, value);
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            return false;
        }

        #region IO
        /// <summary>
        /// Each value is read from a key made of the prefix plus a fixed field name, so the prefix
        /// "B1." reads "B1.ID". EntityKey is rebuilt from the separate ExternalID and EntityID
        /// entries. The tables read their own entries under the prefix plus "PrimaryTable." and
        /// "Table.". All of these names must match the ones Write uses.
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            reader.ReadUInt32(key + "ID", ref this.ID);
            reader.ReadUInt32(key + "BoardClassificationID", ref this.BoardClassificationID);
            var externalID = 0u;
            var entityID = 0u;
            reader.ReadUInt32(key + "ExternalID", ref externalID);
            reader.ReadUInt32(key + "EntityID", ref entityID);
            this.EntityKey = new EntityKey(externalID, entityID);
            reader.ReadString(key + "Name", ref this.Name);
            reader.ReadUInt32(key + "ParentMainLineID", ref this.ParentMainLineID);
            reader.ReadDouble(key + "LoadCapacityVA", ref this.LoadCapacityVA);
            reader.ReadDouble(key + "LoadCapacityW", ref this.LoadCapacityW);
            reader.ReadDouble(key + "OpeRatedCurrent", ref this.OpeRatedCurrent);
            reader.ReadDouble(key + "OpeMaxCurrent", ref this.OpeMaxCurrent);
            this.boardManagementPrimaryTable.Read(reader, key + "PrimaryTable.");
            this.boardManagementSecondaryTable.Read(reader, key + "Table.");
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes the same keys that Read expects, one field per key, so the two methods must
        /// change together. The locals only shadow the fields, and the values written are the
        /// current field values.
        /// </summary>
        public void Write(DictionaryWriter writer, string key)
        {
            var ID = this.ID;
            writer.WriteUInt32(key + "ID", ID);
            var BoardClassificationID = this.BoardClassificationID;
            writer.WriteUInt32(key + "BoardClassificationID", BoardClassificationID);
            var externalID = "ExternalID";
            writer.WriteUInt32(key + externalID, this.EntityKey.ExternalID);
            var entityID = "EntityID";
            writer.WriteUInt32(key + entityID, this.EntityKey.EntityID);
            var Name = this.Name;
            writer.WriteString(key + "Name", Name);
            var ParentMainLineID = this.ParentMainLineID;
            writer.WriteUInt32(key + "ParentMainLineID", ParentMainLineID);
            var LoadCapacityVA = this.LoadCapacityVA;
            writer.WriteDouble(key + "LoadCapacityVA", LoadCapacityVA);
            var LoadCapacityW = this.LoadCapacityW;
            writer.WriteDouble(key + "LoadCapacityW", LoadCapacityW);
            var OpeRatedCurrent = this.OpeRatedCurrent;
            writer.WriteDouble(key + "OpeRatedCurrent", OpeRatedCurrent);
            var OpeMaxCurrent = this.OpeMaxCurrent;
            writer.WriteDouble(key + "OpeMaxCurrent", OpeMaxCurrent);
            this.boardManagementPrimaryTable.Write(writer, key + "PrimaryTable.");
            this.boardManagementSecondaryTable.Write(writer, key + "Table.");
            GC.KeepAlive(this);
        }
        #endregion

        #region Copy
        /// <summary>
        /// Copies every field from source, including ID and ParentMainLineID, but keeps this item's
        /// boardManagementInfo. Each table is replaced by source's table Clone, called with this
        /// item's info and this item, so the new tables refer back to this item rather than to
        /// source.
        /// </summary>
        public void Copy(ElectricBoardManagementInfoBoardItem source)
        {
            this.ID = source.ID;
            this.BoardClassificationID = source.BoardClassificationID;
            this.EntityKey = source.EntityKey;
            this.Name = source.Name;
            this.LoadCapacityVA = source.LoadCapacityVA;
            this.LoadCapacityW = source.LoadCapacityW;
            this.OpeRatedCurrent = source.OpeRatedCurrent;
            this.OpeMaxCurrent = source.OpeMaxCurrent;
            this.ParentMainLineID = source.ParentMainLineID;
            this.boardManagementPrimaryTable = source.boardManagementPrimaryTable.Clone(boardManagementInfo, this);
            this.boardManagementSecondaryTable = source.boardManagementSecondaryTable.Clone(boardManagementInfo, this);
            this.boardManagementTable = source.boardManagementTable.Clone(boardManagementInfo, this);
        }

        /// <summary>
        /// Every constructor default, including ParentMainLineID from the target info's
        /// ActiveMainLineID and the fresh tables, is overwritten by Copy. IDs are copied unchanged
        /// and are not remapped the way SetInfo remaps them.
        /// </summary>
        public ElectricBoardManagementInfoBoardItem Clone(ElectricBoardManagementInfo boardManagementInfo)
        {
            var item = new ElectricBoardManagementInfoBoardItem(boardManagementInfo);
            item.Copy(this);
            return item;
        }
        #endregion

        /// <summary>
        /// Value equality over the identity fields, the four overrides and the primary and
        /// secondary tables. Overrides are compared as exact doubles, so -1 equals -1. The edit
        /// table and the owning info are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            var target = obj as ElectricBoardManagementInfoBoardItem;
            if (target == null)
                return false;

            if (this.ID != target.ID)
                return false;
            if (this.BoardClassificationID != target.BoardClassificationID)
                return false;
            if (this.EntityKey != target.EntityKey)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (this.Name != target.Name)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (this.LoadCapacityVA != target.LoadCapacityVA)
                return false;
            if (this.LoadCapacityW != target.LoadCapacityW)
                return false;
            if (this.OpeRatedCurrent != target.OpeRatedCurrent)
                return false;
            if (this.OpeMaxCurrent != target.OpeMaxCurrent)
                return false;
            if (this.ParentMainLineID != target.ParentMainLineID)
                return false;
            if (!this.boardManagementPrimaryTable.Equals(target.boardManagementPrimaryTable))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!this.boardManagementSecondaryTable.Equals(target.boardManagementSecondaryTable))
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows the board name, which is null when Name was never set.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
