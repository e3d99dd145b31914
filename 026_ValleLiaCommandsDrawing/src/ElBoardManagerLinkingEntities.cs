/*
 * Tracks, for each electric board, one record per table row that links the row's circuit data and
 * entity IDs to edits made later. Add builds the records from a board table, capturing the circuit
 * name, type and subscript plus the display text of selected columns. SetValue then stores pending
 * edits by row index, and IsEqualElAttribute compares a proposed value with the captured text. The
 * manager's IsUpdateCircuitTypeEntities asks every row whether its pending circuit number edit,
 * together with differing circuit-type values, calls for updating circuit-type entities. Rows are
 * addressed by board ID and by the position Add gave them.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;


namespace ValleLia.Commands.Drawing
{
    partial class ElBoardRowEntityInfo
    {
        /// <summary>
        /// Owning manager, set by Add when the record is created.
        /// </summary>
        public ElBoardManagerLinkingEntities Parent;

        /// <summary>
        /// True only when the row yielded a circuit ID during Add; IsCircuitTypeDirty returns it
        /// when the circuit number changed, so a row without a circuit never reports a change on
        /// the circuit number alone.
        /// </summary>
        public bool ValidCircuits;

        public string CircuitName;

        public ElectricCircuitType CircuitType;

        public string CircuitSubscript;

        public List<EntityKey> EntityIDs;

        //----------------------------------------------------------

        public bool IsUpdateCircuitTypeEntities
        {
            get
            {
                // Needs a pending circuit number edit: a row whose edits touch only other items
                // returns false here even if those items differ.
                var isUpdateCircuitType = !this.IsCurcuitNumberEmpty()
                    && this.IsCircuitTypeDirty();

                return isUpdateCircuitType;
            }
        }

        public void SetValue(ElectricBoardTypeSettingSecondaryItemType key, string value)
        {
            // The dictionary is created lazily; Add sets it to null, so the first call after Add
            // starts an empty edit set. Repeated calls with the same key keep the last value.
            if (this.ValueDict == null)
            {
                this.ValueDict = new Dictionary<ElectricBoardTypeSettingSecondaryItemType, string>();
            }

            this.ValueDict[key] = value;

            GC.KeepAlive(this);
        }

        public bool IsEqualElAttribute(ElectricBoardTypeSettingSecondaryItemType itemType, string value)
        {
            // The attribute dictionary holds only items whose display text was non-null at Add, so
            // a missing item and a null argument both give false.
            var dict = this.ElAttributeDict;
            if (dict == null)
            {
                return false;
            }

            if (dict.ContainsKey(itemType))
            {
                var result = (this.ElAttributeDict[itemType] == value);

                GC.KeepAlive(this);
                return result;
            }

            GC.KeepAlive(this);
            return false;
        }

        //----------------------------------------------------------

        private bool IsCircuitTypeDirty()
        {
            if (this.ValueDict == null)
            {
                return false;
            }

            // Builds a key order with CircuitNumber first so that its comparison decides before
            // any other item is looked at. Example: edits {Phase, CircuitNumber} are checked as
            // [CircuitNumber, Phase].
            var keys = new List<ElectricBoardTypeSettingSecondaryItemType>();

            foreach (var key in this.ValueDict.Keys)
            {
                // 回路数を先に挿入します。
                if (key == ElectricBoardTypeSettingSecondaryItemType.CircuitNumber)
                {
                    keys.Insert(0, ElectricBoardTypeSettingSecondaryItemType.CircuitNumber);
                }
                else
                {
                    keys.Add(key);
                }
            }

            foreach (var key in keys)
            {
                var value = this.ValueDict[key];

                // 回路数が変更になっていたら
                if (key == ElectricBoardTypeSettingSecondaryItemType.CircuitNumber)
                {
                    // A changed circuit number ends the check at once with ValidCircuits, without
                    // comparing the remaining items; with ValidCircuits false and Phase also
                    // changed, the result is still false.
                    if (!this.IsEqualCircuitTypeValue(ElectricBoardTypeSettingSecondaryItemType.CircuitNumber, value))
                    {
                        // 回路数が空白じゃない
                        var result = this.ValidCircuits;

                        GC.KeepAlive(this);
                        return result;
                    }
                }
                else
                {
                    // 回路数以外のプロパティの値が変更になっていたら、変更の中断
                    if (!this.IsEqualCircuitTypeValue(key, value))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            // Either every pending edit matches the current circuit-type value or the dictionary
            // held no keys.
            return false;
        }

        private bool IsCurcuitNumberEmpty()
        {
            var dict = this.ValueDict;
            if (dict == null)
            {
                return true;
            }

            // "Empty" means the key is missing, not that its stored string is blank, so
            // SetValue(CircuitNumber, "") counts as present.
            var result = !dict.ContainsKey(ElectricBoardTypeSettingSecondaryItemType.CircuitNumber);

            GC.KeepAlive(this);
            return result;
        }
    }


    //----------------------------------------------------------


    partial class ElBoardManagerLinkingEntities
    {
        public ValueList ElCurcuitTypeList;

        /// <summary>
        /// Maps a board ID to its row records in table row order; the list position is the rowIndex
        /// that SetValue and IsEqualElAttribute use.
        /// </summary>
        private Dictionary<uint, List<ElBoardRowEntityInfo>> dict;

        public ElBoardManagerLinkingEntities()
        {
            this.dict = new Dictionary<uint, List<ElBoardRowEntityInfo>>();
        }

        public bool IsUpdateCircuitTypeEntities
        {
            get
            {
                // Returns true as soon as any row of any board qualifies; with no boards or only
                // empty lists the result is false.
                foreach (var rowInfos in this.dict.Values)
                {
                    foreach (var info in rowInfos)
                    {
                        if (info.IsUpdateCircuitTypeEntities)
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public IEnumerable<List<ElBoardRowEntityInfo>> AllBoardRows
        {
            get
            {
                // Returns the dictionary's live Values view rather than a copy, so boards added
                // later show up in it, and enumerating it while Add inserts a new board throws.
                var result = this.dict.Values;

                GC.KeepAlive(this);
                return result;
            }
        }

        //----------------------------------------------------------

        public void Add(ElectricBoardManagementInfo elBoardInfo, ElectricBoardManagementSecondaryTable boardTbl)
        {
            var boardID = boardTbl.BoardID;
            // A second Add for the same board ID appends its rows after the existing ones instead
            // of replacing them, so new rows get indices starting at the old count.
            if (!this.dict.ContainsKey(boardID))
            {
                this.dict[boardID] = new List<ElBoardRowEntityInfo>();
            }

            foreach (var row in boardTbl.Rows)
            {
                // 新しいリンク情報
                var info = new ElBoardRowEntityInfo();
                info.Parent = this;

                // 回路番号
                var circuitID = 0u;
                // Rows without a circuit ID keep CircuitName, CircuitType and CircuitSubscript at
                // their defaults and ValidCircuits false.
                if (row.TryGetCircuitID(ref circuitID))
                {
                    var circuitItem = elBoardInfo.get_CircuitItem(circuitID);
                    info.CircuitName = circuitItem.Name;

                    info.CircuitType = circuitItem.CircuitType;

                    info.CircuitSubscript = circuitItem.CircuitSubscript;
                    info.ValidCircuits = true;
                }

                // 属性を準備する
                foreach (var columnID in this.ColTypeDic.Keys)
                {
                    string value = null;

                    var type = this.ColTypeDic[columnID];

                    if (type == ElectricBoardTypeSettingSecondaryItemType.LoadCapacity)
                    {
                        value = row.GetDisplayTextOfLoadCapacityIndividual_VA(true);
                    }
                    else if (type == ElectricBoardTypeSettingSecondaryItemType.ProbableLoadCapacity)
                    {
                        value = row.GetDisplayTextOfLoadCapacityIndividual_VA(false);
                    }
                    else if (type == ElectricBoardTypeSettingSecondaryItemType.ActiveLoadCapacity)
                    {
                        value = row.GetDisplayTextOfLoadCapacityIndividual_W(true);
                    }
                    else if(type == ElectricBoardTypeSettingSecondaryItemType.ActiveProbableLoadCapacity)
                    {
                        value = row.GetDisplayTextOfLoadCapacityIndividual_W(false);
                    }
                    else if (type == ElectricBoardTypeSettingSecondaryItemType.Phase)
                    {
                        value = row.GetDisplayTextOfPhase();
                    }
                    else if (type == ElectricBoardTypeSettingSecondaryItemType.Voltage)
                    {
                        value = row.GetDisplayTextOfVoltage();
                    }
                    else if (type == ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrent)
                    {
                        value = row.GetDisplayTextOfOpeRatedCurrentIndividual();
                    }
                    else if (type == ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrent)
                    {
                        value = row.GetDisplayTextOfOpeMaxCurrentIndividual();
                    }
                    else if (type == ElectricBoardTypeSettingSecondaryItemType.ConstructionSection)
                    {
                        value = row.GetDisplayTextOfConstructionSection();
                    }
                    else if (type == ElectricBoardTypeSettingSecondaryItemType.StartMethod)
                    {
                        value = row.GetDisplayTextOfStartMethod();
                    }
                    // Null texts are skipped, so the attribute dictionary stays null when no
                    // column yields text, and IsEqualElAttribute then returns false for every
                    // item.
                    if (value != null)
                    {
                        if (info.ElAttributeDict == null)
                        {
                            info.ElAttributeDict = new Dictionary<ElectricBoardTypeSettingSecondaryItemType, string>();
                        }

                        info.ElAttributeDict[type] = value;
                    }
                }

                info.EntityIDs = row.GetEntityIDs();

                // Clears pending edits, so a new record reports no circuit-type change until
                // SetValue is called.
                info.ValueDict = null;

                this.dict[boardID].Add(info);
            }

            GC.KeepAlive(this);
        }

        public void SetValue(uint boardID, int rowIndex, ElectricBoardTypeSettingSecondaryItemType key, string value)
        {
            // An unknown board ID or a row index outside 0..Count-1, such as -1 or Count, is
            // ignored and nothing changes.
            if (!this.dict.ContainsKey(boardID))
            {
                GC.KeepAlive(this);
                return;
            }

            var count = this.dict[boardID].Count;
            if ((0 <= rowIndex) && (rowIndex < count))
            {
                this.dict[boardID][rowIndex].SetValue(key, value);
            }

            GC.KeepAlive(this);
        }

        public bool IsEqualElAttribute(uint boardID, int rowIndex, ElectricBoardTypeSettingSecondaryItemType itemType, string value)
        {
            // An unknown board or row gives false, the same result as a mismatch, so callers
            // cannot tell the two apart.
            if (!this.dict.ContainsKey(boardID))
            {
                GC.KeepAlive(this);
                return false;
            }

            var count = this.dict[boardID].Count;
            if ((0 <= rowIndex) && (rowIndex < count))
            {
                var result = this.dict[boardID][rowIndex].IsEqualElAttribute(itemType, value);

                GC.KeepAlive(this);
                return result;
            }

            GC.KeepAlive(this);
            return false;
        }
    }
}
