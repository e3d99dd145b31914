/*
 * Models one circuit under a board in a board management model, tied to its board by
 * ParentBoardID, which is looked up in the owning ElectricBoardManagementInfo on every access. Its
 * position, circuit type and subscript come from the parent board's secondary table, and moving or
 * reassigning the circuit edits that table. Load, current and equipment figures come from the
 * owner's auto-sum dictionary through a lookup built from board name, circuit name, type and
 * subscript, where set Backup values take precedence. The board type's secondary items decide
 * whether type and subscript count in that match, and manual values of zero or more override the
 * sums.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools {
	[Serializable]
	public class ElectricBoardManagementInfoCircuitItem {
		/// <summary>
		/// Owning model, used to resolve ParentBoardID and to reach the auto-sum and circuit number
		/// dictionaries; Copy does not copy it and Equals does not compare it.
		/// </summary>
		private ElectricBoardManagementInfo boardManagementInfo;
		public UInt32 ID;
		/// <summary>
		/// ID of the parent board; 0 marks a circuit on no board, the only state from which
		/// MoveToBoard will reassign it.
		/// </summary>
		public UInt32 ParentBoardID;
		public string Name;
		/// <summary>
		/// Manual values: a negative value, -1 from the constructor, means no override, so the
		/// matching AllSum property falls back to the auto-sum figure.
		/// </summary>
		public double LoadCapacityVA;
		public double LoadCapacityW;
		public double OpeRatedCurrent;
		public double OpeMaxCurrent;

		/// <summary>
		/// The Backup values replace the live name, parent board name, type and subscript in
		/// IsSameCircuitNumber and GetAutoSumEquipmentInfo(). The two name strings apply only when
		/// non-empty; type and subscript apply only when their Is flag is true. Write does not
		/// store them and Read does not load them.
		/// </summary>
		[NonSerialized]
		public string BackupName;

		[NonSerialized]
		public string BackupParentBoardName;

		[NonSerialized]
		public ElectricCircuitType BackupCircuitType;

		[NonSerialized]
		public bool IsBackupCircuitType;

		[NonSerialized]
		public string BackupCircuitSubscript;

		[NonSerialized]
		public bool IsBackupCircuitSubscript;

		/// <summary>
		/// Setting all four manual values to -1 leaves every AllSum property in auto-sum mode until
		/// a value of zero or more is assigned.
		/// </summary>
		public ElectricBoardManagementInfoCircuitItem(ElectricBoardManagementInfo boardManagementInfo) {
			this.boardManagementInfo = boardManagementInfo;
			LoadCapacityVA = -1;
			LoadCapacityW = -1;
			OpeRatedCurrent = -1;
			OpeMaxCurrent = -1;
		}

		/// <summary>
		/// The board is looked up on every read, so a change to ParentBoardID takes effect at once;
		/// callers in this class treat a null result as having no parent board.
		/// </summary>
		public ElectricBoardManagementInfoBoardItem ParentBoardItem {
			get {
				return boardManagementInfo.get_BoardItem(ParentBoardID);
			}
		}

		/// <summary>
		/// Reorders the circuit within its current board's secondary table. Returns false for a
		/// negative index, for a missing parent board, or when removal yields no rows; otherwise
		/// returns the result of the insert.
		/// </summary>
		public bool Move(int insertIndex) {
			if (insertIndex < 0) {
				return false;
			}
			ElectricBoardManagementInfoBoardItem parentBoardItem = ParentBoardItem;
			if (parentBoardItem == null) {
				return false;
			}
			// Removing the circuit shifts later rows up by one, so a target after the current
			// position is reduced by one: moving from index 1 to index 4 inserts at 3 once the
			// circuit is out.
			if (parentBoardItem.IndexOfChildCircuit(ID) < insertIndex) {
				insertIndex--;
			}
			// The rows taken out are reinserted as a block; an empty list means nothing was
			// removed, and then nothing is inserted.
			List<ElectricBoardManagementSecondaryTableRow> temp = parentBoardItem.BoardManagementSecondaryTable.RemoveChildCircuit(ID);
			if (temp.Count == 0) {
				return false;
			}
			return parentBoardItem.BoardManagementSecondaryTable.InsertChildCircuit(insertIndex, temp);
		}

		/// <summary>
		/// Puts a circuit that has no board onto a distribution board. Asking for the current board
		/// succeeds with no change. A circuit already on another board (nonzero ParentBoardID) is
		/// refused, as are unknown board IDs and boards whose type is not a distribution board
		/// type.
		/// </summary>
		public bool MoveToBoard(UInt32 boardID) {
			if (ParentBoardID == boardID) {
				return true;
			}
			if (ParentBoardID != 0) {
				return false;
			}
			ElectricBoardManagementInfoBoardItem boardItem = null;
			if (!boardManagementInfo.TryGetBoardItem(boardID, ref boardItem)) {
				return false;
			}
			if (!boardItem.BoardTypeSettingTypeInfo.IsDistributionBoardType) {
				return false;
			}
			// The table entry is added before ParentBoardID changes, so by the time
			// ParentBoardItem resolves to the new board, that board already lists the circuit.
			boardItem.BoardManagementSecondaryTable.AddChildCircuit(ID);
			ParentBoardID = boardID;
			return true;
		}

		/// <summary>
		/// Finds a row holding this circuit's item cell and returns the first circuit type cell in
		/// that row. If that row has no type cell, the scan goes on to later rows, and Empty is
		/// returned when nothing matches. It dereferences ParentBoardItem directly, so it needs a
		/// parent board.
		/// </summary>
		public ElectricCircuitType CircuitType {
			get {
				foreach (ElectricBoardManagementSecondaryTableRow row in ParentBoardItem.BoardManagementSecondaryTable.Rows) {
					foreach (ElectricBoardManagementSecondaryTableCell cell in row.Cells.Values) {
						ElectricBoardManagementSecondaryTableCircuitItemCell circuitItmeCell = cell as ElectricBoardManagementSecondaryTableCircuitItemCell;
						if (circuitItmeCell != null) {
							if (circuitItmeCell.CircuitID == ID) {
								int rowIndex = row.RowIndex;
								// Reads the row back through Rows[RowIndex], which relies on a
								// row's RowIndex matching its position in Rows.
								foreach (ElectricBoardManagementSecondaryTableCell cell2 in ParentBoardItem.BoardManagementSecondaryTable.Rows[rowIndex].Cells.Values) {
									ElectricBoardManagementSecondaryTableCircuitTypeCell typeCell = cell2 as ElectricBoardManagementSecondaryTableCircuitTypeCell;
									if (typeCell != null) {
										return typeCell.CircuitType;
									}
								}
							}
						}
					}
				}
				return ElectricCircuitType.Empty;
			}
		}

		/// <summary>
		/// Returns the text of the cell set up as the circuit number subscript in this circuit's
		/// row. The result is an empty string when the board type defines no such item, no row
		/// holds the circuit, or the row lacks that cell.
		/// </summary>
		public string CircuitSubscript {
			get {
				ElectricBoardTypeSettingSecondaryItemInfo boardTypeInfo = null;
				if (ParentBoardItem.BoardTypeSettingTypeInfo != null) {
					if (ParentBoardItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptKey, ref boardTypeInfo)) {
						int rowIndex = -1;
						foreach (ElectricBoardManagementSecondaryTableRow row in ParentBoardItem.BoardManagementSecondaryTable.Rows) {
							foreach (ElectricBoardManagementSecondaryTableCell cell in row.Cells.Values) {
								ElectricBoardManagementSecondaryTableCircuitItemCell circuitItmeCell = cell as ElectricBoardManagementSecondaryTableCircuitItemCell;
								if (circuitItmeCell != null) {
									if (circuitItmeCell.CircuitID == ID) {
										// There is no break, so if several rows hold this
										// circuit's cell, the last one found is used.
										rowIndex = row.RowIndex;
									}
								}
							}
						}
						// Contains guards the search; the loop then returns ToString of the first
						// cell whose BoardTypeItemID equals the subscript item's ID.
						if (rowIndex >= 0 && ParentBoardItem.BoardManagementSecondaryTable.Rows[rowIndex].Contains(boardTypeInfo.ItemId)) {
							foreach (ElectricBoardManagementSecondaryTableCell cell2 in ParentBoardItem.BoardManagementSecondaryTable.Rows[rowIndex].Cells.Values) {
								if (cell2.BoardTypeItemID == boardTypeInfo.ItemId) {
									return cell2.ToString();
								}
							}
						}
					}
				}
				return "";
			}
		}

		/// <summary>
		/// Decides whether an auto-sum key belongs to this circuit. Board and circuit names must
		/// match; type and subscript are compared only when the parent board's type defines those
		/// secondary items. For example, a board that defines only CircuitType matches a key with
		/// the same names and type whatever its subscript, and a board that defines neither matches
		/// on names alone.
		/// </summary>
		public bool IsSameCircuitNumber(ElectricCircuitNumberInfo circuitNumberInfo) {
			if (ParentBoardItem == null) {
				return false;
			}
			// Backup values win over live ones here exactly as in GetAutoSumEquipmentInfo(), so
			// the per-key lists and the summed figures are built from the same keys.
			string parentBoardName = ParentBoardItem.Name;
			if (!string.IsNullOrEmpty(BackupParentBoardName)) {
				parentBoardName = BackupParentBoardName;
			}
			string circuitName = Name;
			if (!string.IsNullOrEmpty(BackupName)) {
				circuitName = BackupName;
			}
			if (StringConvert.IsEqualString(parentBoardName, circuitNumberInfo.ParentBoardName)) {
				if (StringConvert.IsEqualString(circuitName, circuitNumberInfo.CircuitNumberName)) {
					ElectricCircuitType circuitType = CircuitType;
					if (IsBackupCircuitType) {
						circuitType = BackupCircuitType;
					}
					string subscript = CircuitSubscript;
					if (IsBackupCircuitSubscript) {
						subscript = BackupCircuitSubscript;
					}
					bool exsitedCircuitType = ParentBoardItem.BoardTypeSettingTypeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.CircuitType);
					bool exsitedCircuitNumberSubscript = ParentBoardItem.BoardTypeSettingTypeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptKey);
					if (exsitedCircuitType) {
						if (exsitedCircuitNumberSubscript) {
							if (circuitType == circuitNumberInfo.CircuitType) {
								if (StringConvert.IsEqualString(subscript, circuitNumberInfo.CircuitNumberSubScript)) {
									return true;
								}
							}
						} else {
							if (circuitType == circuitNumberInfo.CircuitType) {
								return true;
							}
						}
					} else {
						if (exsitedCircuitNumberSubscript) {
							if (StringConvert.IsEqualString(subscript, circuitNumberInfo.CircuitNumberSubScript)) {
								return true;
							}
						} else {
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A manual LoadCapacityVA of zero or more is returned as is. Otherwise the auto-sum VA is
		/// passed through Calc.Round with 3, and 0 is returned when no auto-sum entry is found.
		/// </summary>
		public double LoadCapacityAllSum_VA {
			get {
				if (LoadCapacityVA >= 0) {
					return LoadCapacityVA;
				}
				double result = 0.0;
				ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = GetAutoSumEquipmentInfo();
				if (autoSumInfo != null) {
					result = Calc.Round(autoSumInfo.LoadCapacityVA, 3);
				}
				return result;
			}
		}

		public double LoadCapacityAllSum_W {
			get {
				if (LoadCapacityW >= 0) {
					return LoadCapacityW;
				}
				double result = 0.0;
				if (ParentBoardItem != null) {
					ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = GetAutoSumEquipmentInfo();
					if (autoSumInfo != null) {
						result = Calc.Round(autoSumInfo.LoadCapacityW, 3);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Built from LoadCapacityAllSum_VA, so a manual override carries through: 1500 VA gives
		/// 1.5 kVA. The same holds for the kW, kA and W counterparts.
		/// </summary>
		public double LoadCapacityAllSum_kVA {
			get {
				return Calc.Round(LoadCapacityAllSum_VA / 1000, 3);
			}
		}

		public double LoadCapacityAllSum_kW {
			get {
				return Calc.Round(LoadCapacityAllSum_W / 1000, 3);
			}
		}

		/// <summary>
		/// Returns the keys of the chosen entry's LoadCapacityDictionaryVA. Dictionary keys cannot
		/// repeat, so each distinct value appears once, and the list is empty when no entry is
		/// found. The W, voltage and current lists below work the same way.
		/// </summary>
		public List<double> LoadCapacityIndividual_VA {
			get {
				List<double> result = new List<double>();
				ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = GetAutoSumEquipmentInfo();
				if (autoSumInfo != null) {
					foreach (double d in autoSumInfo.LoadCapacityDictionaryVA.Keys) {
						result.Add(d);
					}
				}
				return result;
			}
		}

		public List<double> LoadCapacityIndividual_W {
			get {
				List<double> result = new List<double>();
				ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = GetAutoSumEquipmentInfo();
				if (autoSumInfo != null) {
					foreach (double d in autoSumInfo.LoadCapacityDictionaryW.Keys) {
						result.Add(d);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Unlike the Individual lists, which use the single entry picked by
		/// GetAutoSumEquipmentInfo(), this concatenates the phases of every auto-sum key that
		/// IsSameCircuitNumber accepts. A value present under several keys therefore appears
		/// several times.
		/// </summary>
		public StringCollection Phases {
			get {
				StringCollection result = new StringCollection();
				foreach (ElectricCircuitNumberInfo circuitNumberInfo in boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos.Keys) {
					if (this.IsSameCircuitNumber(circuitNumberInfo)) {
						ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos[circuitNumberInfo];
						result.AddRange(autoSumInfo.Phases);
					}
				}
				return result;
			}
		}

		public List<double> Voltages {
			get {
				List<double> result = new List<double>();
				ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = GetAutoSumEquipmentInfo();
				if (autoSumInfo != null) {
					foreach (double d in autoSumInfo.VoltageDictionary.Keys) {
						result.Add(d);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// A manual OpeRatedCurrent of zero or more wins; otherwise the rounded auto-sum figure is
		/// used, or 0 without an entry.
		/// </summary>
		public double OpeRatedCurrentAllSum_A {
			get {
				if (OpeRatedCurrent >= 0) {
					return OpeRatedCurrent;
				}
				double result = 0.0;
				ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = GetAutoSumEquipmentInfo();
				if (autoSumInfo != null) {
					result = Calc.Round(autoSumInfo.OpeRatedCurrentAllSum, 3);
				}
				return result;
			}
		}

		/// <summary>
		/// Converts amperes to kiloamperes before rounding, so a manual 100 A gives 0.1 kA.
		/// </summary>
		public double OpeRatedCurrentAllSum_kA {
			get {
				return Calc.Round(OpeRatedCurrentAllSum_A / 1000, 3);
			}
		}

		public List<double> OpeRatedCurrentIndividual {
			get {
				List<double> result = new List<double>();
				ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = GetAutoSumEquipmentInfo();
				if (autoSumInfo != null) {
					foreach (double d in autoSumInfo.OpeRatedCurrentDictionary.Keys) {
						result.Add(d);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Same rule as the rated current: a manual OpeMaxCurrent of zero or more wins, otherwise
		/// the rounded auto-sum figure, or 0.
		/// </summary>
		public double OpeMaxCurrentAllSum_A {
			get {
				if (OpeMaxCurrent >= 0) {
					return OpeMaxCurrent;
				}
				double result = 0.0;
				ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = GetAutoSumEquipmentInfo();
				if (autoSumInfo != null) {
					result = Calc.Round(autoSumInfo.OpeMaxCurrentAllSum, 3);
				}
				return result;
			}
		}

		public double OpeMaxCurrentAllSum_kA {
			get {
				return Calc.Round(OpeMaxCurrentAllSum_A / 1000, 3);
			}
		}

		/// <summary>OpeMaxCurrentIndividual と同じ</summary>
		public List<double> OpeMaxCurrents {
			get { return OpeMaxCurrentIndividual; }
		}

		public List<double> OpeMaxCurrentIndividual {
			get {
				List<double> result = new List<double>();
				ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = GetAutoSumEquipmentInfo();
				if (autoSumInfo != null) {
					foreach (double d in autoSumInfo.OpeMaxCurrentDictionary.Keys) {
						result.Add(d);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Same concatenation over matching keys as Phases; the StringCollection properties that
		/// follow repeat this pattern for their own fields.
		/// </summary>
		public StringCollection ConstructionSections {
			get {
				StringCollection result = new StringCollection();
				foreach (ElectricCircuitNumberInfo circuitNumberInfo in boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos.Keys) {
					if (this.IsSameCircuitNumber(circuitNumberInfo)) {
						ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos[circuitNumberInfo];
						result.AddRange(autoSumInfo.ConstructionSections);
					}
				}
				return result;
			}
		}

		public StringCollection StartMethods {
			get {
				StringCollection result = new StringCollection();
				foreach (ElectricCircuitNumberInfo circuitNumberInfo in boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos.Keys) {
					if (this.IsSameCircuitNumber(circuitNumberInfo)) {
						ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos[circuitNumberInfo];
						result.AddRange(autoSumInfo.StartMethods);
					}
				}
				return result;
			}
		}

		public StringCollection LoadNames {
			get {
				StringCollection result = new StringCollection();
				foreach (ElectricCircuitNumberInfo circuitNumberInfo in boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos.Keys) {
					if (this.IsSameCircuitNumber(circuitNumberInfo)) {
						ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos[circuitNumberInfo];
						result.AddRange(autoSumInfo.LoadNames);
					}
				}
				return result;
			}
		}

		public StringCollection PartsCodes {
			get {
				StringCollection result = new StringCollection();
				foreach (ElectricCircuitNumberInfo circuitNumberInfo in boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos.Keys) {
					if (this.IsSameCircuitNumber(circuitNumberInfo)) {
						ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos[circuitNumberInfo];
						result.AddRange(autoSumInfo.PartsCodes);
					}
				}
				return result;
			}
		}

		public StringCollection PartsItemNames {
			get {
				StringCollection result = new StringCollection();
				foreach (ElectricCircuitNumberInfo circuitNumberInfo in boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos.Keys) {
					if (this.IsSameCircuitNumber(circuitNumberInfo)) {
						ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos[circuitNumberInfo];
						result.AddRange(autoSumInfo.PartsItemNames);
					}
				}
				return result;
			}
		}

		public StringCollection CircuitNumberSubscriptList {
			get {
				StringCollection result = new StringCollection();
				foreach (ElectricCircuitNumberInfo circuitNumberInfo in boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos.Keys) {
					if (this.IsSameCircuitNumber(circuitNumberInfo)) {
						ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos[circuitNumberInfo];
						result.AddRange(autoSumInfo.CircuitNumberSubscriptList);
					}
				}
				return result;
			}
		}

		public StringCollection CircuitNumberSubscript2List {
			get {
				StringCollection result = new StringCollection();
				foreach (ElectricCircuitNumberInfo circuitNumberInfo in boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos.Keys) {
					if (this.IsSameCircuitNumber(circuitNumberInfo)) {
						ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos[circuitNumberInfo];
						result.AddRange(autoSumInfo.CircuitNumberSubscript2List);
					}
				}
				return result;
			}
		}

		public StringCollection CircuitNumberSubscript3List {
			get {
				StringCollection result = new StringCollection();
				foreach (ElectricCircuitNumberInfo circuitNumberInfo in boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos.Keys) {
					if (this.IsSameCircuitNumber(circuitNumberInfo)) {
						ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos[circuitNumberInfo];
						result.AddRange(autoSumInfo.CircuitNumberSubscript3List);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Collects entity keys from every matching auto-sum entry, with no removal of duplicates;
		/// WireAndFixtureEntityList below does the same for its own list.
		/// </summary>
		public List<EntityKey> MachineEntityList {
			get {
				List<EntityKey> result = new List<EntityKey>();
				foreach (ElectricCircuitNumberInfo circuitNumberInfo in boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos.Keys) {
					if (this.IsSameCircuitNumber(circuitNumberInfo)) {
						ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos[circuitNumberInfo];
						result.AddRange(autoSumInfo.MachineEntityList);
					}
				}
				return result;
			}
		}

		public List<EntityKey> WireAndFixtureEntityList {
			get {
				List<EntityKey> result = new List<EntityKey>();
				foreach (ElectricCircuitNumberInfo circuitNumberInfo in boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos.Keys) {
					if (this.IsSameCircuitNumber(circuitNumberInfo)) {
						ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos[circuitNumberInfo];
						result.AddRange(autoSumInfo.WireAndFixtureEntityList);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Exact lookup, so whether a key matches depends on how ElectricCircuitNumberInfo compares
		/// as a dictionary key; a missing key gives null.
		/// </summary>
		private ElectricBoardManagementAutoSumEquipmentInfo GetAutoSumEquipmentInfo(ElectricCircuitNumberInfo circuitNumberInfo) {
			ElectricBoardManagementAutoSumEquipmentInfo result = null;
			if (!boardManagementInfo.ElectricBoardManagementAutoSumEquipmentInfos.TryGetValue(circuitNumberInfo, out result)) {
				return null;
			}
			return result;
		}

		/// <summary>
		/// Combines every entry listed under the (board name, circuit number) pair whose
		/// CircuitType equals the given type, whatever its subscript. Returns null when the pair is
		/// unknown or no type matches.
		/// </summary>
		private ElectricBoardManagementAutoSumEquipmentInfo GetAutoSumEquipmentInfo(string parentBoardName, string circuitNumber, ElectricCircuitType circuitType) {
			List<ElectricCircuitNumberInfo> circuitNumberInfo = null;
			if (!boardManagementInfo.CircuitNumberInfoOfCircuitNumbers.TryGetValue(new Tuple<string, string>(parentBoardName, circuitNumber), out circuitNumberInfo)) {
				return null;
			}

			ElectricBoardManagementAutoSumEquipmentInfo result = null;
			bool isClone = false;
			foreach (ElectricCircuitNumberInfo c in circuitNumberInfo) {
				if (c.CircuitType == circuitType) {
					ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = GetAutoSumEquipmentInfo(c);
					if (result == null) {
						result = autoSumInfo;
					} else {
						// The first match is held by reference to the object in the owner's
						// dictionary, so it is cloned before the first Sum, and all Sums go into
						// that copy. Example: keys A and B both match, so result starts as A, is
						// cloned to A' at B, and A'.Sum(B) is returned. A single match returns the
						// stored object itself.
						if (!isClone) {
							result = result.Clone();
							isClone = true;
						}
						result.Sum(autoSumInfo);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same accumulation as the type overload, but filters by subscript using
		/// StringConvert.IsEqualString and ignores type.
		/// </summary>
		private ElectricBoardManagementAutoSumEquipmentInfo GetAutoSumEquipmentInfo(string parentBoardName, string circuitNumber, string circuitNumberSubScript) {
			List<ElectricCircuitNumberInfo> circuitNumberInfo = null;
			if (!boardManagementInfo.CircuitNumberInfoOfCircuitNumbers.TryGetValue(new Tuple<string, string>(parentBoardName, circuitNumber), out circuitNumberInfo)) {
				return null;
			}

			ElectricBoardManagementAutoSumEquipmentInfo result = null;
			bool isClone = false;
			foreach (ElectricCircuitNumberInfo c in circuitNumberInfo) {
				if (StringConvert.IsEqualString(c.CircuitNumberSubScript, circuitNumberSubScript)) {
					ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = GetAutoSumEquipmentInfo(c);
					if (result == null) {
						result = autoSumInfo;
					} else {
						if (!isClone) {
							result = result.Clone();
							isClone = true;
						}
						result.Sum(autoSumInfo);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Combines every entry under the pair, whatever its type and subscript, and skips keys
		/// that have no auto-sum entry.
		/// </summary>
		private ElectricBoardManagementAutoSumEquipmentInfo GetAutoSumEquipmentInfo(string parentBoardName, string circuitNumber) {
			List<ElectricCircuitNumberInfo> circuitNumberInfo = null;
			if (!boardManagementInfo.CircuitNumberInfoOfCircuitNumbers.TryGetValue(new Tuple<string, string>(parentBoardName, circuitNumber), out circuitNumberInfo)) {
				return null;
			}

			ElectricBoardManagementAutoSumEquipmentInfo result = null;
			bool isClone = false;
			foreach (ElectricCircuitNumberInfo c in circuitNumberInfo) {
				ElectricBoardManagementAutoSumEquipmentInfo autoSumInfo = GetAutoSumEquipmentInfo(c);
				if (autoSumInfo != null) {
					if (result == null) {
						result = autoSumInfo;
					} else {
						if (!isClone) {
							result = result.Clone();
							isClone = true;
						}
						result.Sum(autoSumInfo);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Picks the lookup from the secondary items the parent board type defines. With both, it
		/// does an exact key lookup including type and subscript. With type only, it sums across
		/// subscripts; with subscript only, it sums across types; with neither, it sums everything
		/// under board and circuit name. Returns null when there is no parent board.
		/// </summary>
		private ElectricBoardManagementAutoSumEquipmentInfo GetAutoSumEquipmentInfo() {
			if (ParentBoardItem == null) {
				return null;
			}
			
			bool exsitedCircuitType = ParentBoardItem.BoardTypeSettingTypeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.CircuitType);
			bool exsitedCircuitNumberSubscript = ParentBoardItem.BoardTypeSettingTypeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptKey);

			string parentBoardName = ParentBoardItem.Name;
			if (!string.IsNullOrEmpty(BackupParentBoardName)) {
				parentBoardName = BackupParentBoardName;
			}
			string circuitName = Name;
			if (!string.IsNullOrEmpty(BackupName)) {
				circuitName = BackupName;
			}
			ElectricCircuitType circuitType = CircuitType;
			if (IsBackupCircuitType) {
				circuitType = BackupCircuitType;
			}
			string subscript = CircuitSubscript;
			if (IsBackupCircuitSubscript) {
				subscript = BackupCircuitSubscript;
			}
			if (exsitedCircuitType) {
				if (exsitedCircuitNumberSubscript) {
					// A fresh key is built from the possibly backed-up values, so the match relies
					// on value equality of ElectricCircuitNumberInfo, not on object identity.
					ElectricCircuitNumberInfo ci = new ElectricCircuitNumberInfo();
					ci.ParentBoardName = parentBoardName;
					ci.CircuitType = circuitType;
					ci.CircuitNumberName = circuitName;
					ci.CircuitNumberSubScript = subscript;
					return GetAutoSumEquipmentInfo(ci);
				} else {
					return GetAutoSumEquipmentInfo(parentBoardName, circuitName, circuitType);
				}
			} else {
				if (exsitedCircuitNumberSubscript) {
					return GetAutoSumEquipmentInfo(parentBoardName, circuitName, subscript);
				} else {
					return GetAutoSumEquipmentInfo(parentBoardName, circuitName);
				}
			}
		}

		/// <summary>
		/// Reads the seven persisted fields from keys formed by appending the field name to key;
		/// for example, key "C1." reads "C1.ID". Backup fields are not read, matching Write.
		/// </summary>
		public void Read(DictionaryReader reader, string key) {
			reader.ReadUInt32(key + "ID", ref ID);
			reader.ReadString(key + "Name", ref Name);
			reader.ReadUInt32(key + "ParentBoardID", ref ParentBoardID);
			reader.ReadDouble(key + "LoadCapacityVA", ref LoadCapacityVA);
			reader.ReadDouble(key + "LoadCapacityW", ref LoadCapacityW);
			reader.ReadDouble(key + "OpeRatedCurrent", ref OpeRatedCurrent);
			reader.ReadDouble(key + "OpeMaxCurrent", ref OpeMaxCurrent);
		}

		/// <summary>
		/// Writes the same seven keys that Read expects; the owner reference and the Backup fields
		/// are not stored.
		/// </summary>
		public void Write(DictionaryWriter writer, string key) {
			UInt32 ID = this.ID;
			writer.WriteUInt32(key + "ID", ID);
			string Name = this.Name;
			writer.WriteString(key + "Name", Name);
			UInt32 ParentBoardID = this.ParentBoardID;
			writer.WriteUInt32(key + "ParentBoardID", ParentBoardID);
			double LoadCapacityVA = this.LoadCapacityVA;
			writer.WriteDouble(key + "LoadCapacityVA", LoadCapacityVA);
			double LoadCapacityW = this.LoadCapacityW;
			writer.WriteDouble(key + "LoadCapacityW", LoadCapacityW);
			double OpeRatedCurrent = this.OpeRatedCurrent;
			writer.WriteDouble(key + "OpeRatedCurrent", OpeRatedCurrent);
			double OpeMaxCurrent = this.OpeMaxCurrent;
			writer.WriteDouble(key + "OpeMaxCurrent", OpeMaxCurrent);
		}

		/// <summary>
		/// Copies every field except the owner reference, Backup values included, so the copy makes
		/// the same auto-sum matches. ParentBoardID is resolved against whatever owner the target
		/// holds.
		/// </summary>
		public void Copy(ElectricBoardManagementInfoCircuitItem source) {
			this.ID = source.ID;
			this.Name = source.Name;
			this.LoadCapacityVA = source.LoadCapacityVA;
			this.LoadCapacityW = source.LoadCapacityW;
			this.OpeRatedCurrent = source.OpeRatedCurrent;
			this.OpeMaxCurrent = source.OpeMaxCurrent;
			this.ParentBoardID = source.ParentBoardID;
			this.BackupName = source.BackupName;
			this.BackupParentBoardName = source.BackupParentBoardName;
			this.BackupCircuitType = source.BackupCircuitType;
			this.IsBackupCircuitType = source.IsBackupCircuitType;
			this.BackupCircuitSubscript = source.BackupCircuitSubscript;
			this.IsBackupCircuitSubscript = source.IsBackupCircuitSubscript;
		}

		/// <summary>
		/// Builds a copy bound to the given owner, so a clone placed in another model resolves its
		/// parent board and auto-sums there.
		/// </summary>
		public ElectricBoardManagementInfoCircuitItem Clone(ElectricBoardManagementInfo boardManagementInfo) {
			ElectricBoardManagementInfoCircuitItem result = new ElectricBoardManagementInfoCircuitItem(boardManagementInfo);
			result.Copy(this);
			return result;
		}

		/// <summary>
		/// Compares the fields Copy copies and leaves out the owner reference; strings are compared
		/// with ==, which is ordinal and handles null.
		/// </summary>
		public override bool Equals(object obj) {
			ElectricBoardManagementInfoCircuitItem temp = obj as ElectricBoardManagementInfoCircuitItem;
			if (temp == null) return false;
			if (this.ID != temp.ID) return false;
			if (this.Name != temp.Name) return false;
			if (this.LoadCapacityVA != temp.LoadCapacityVA) return false;
			if (this.LoadCapacityW != temp.LoadCapacityW) return false;
			if (this.OpeRatedCurrent != temp.OpeRatedCurrent) return false;
			if (this.OpeMaxCurrent != temp.OpeMaxCurrent) return false;
			if (this.ParentBoardID != temp.ParentBoardID) return false;
			if (this.BackupName != temp.BackupName) return false;
			if (this.BackupParentBoardName != temp.BackupParentBoardName) return false;
			if (this.BackupCircuitType != temp.BackupCircuitType) return false;
			if (this.IsBackupCircuitType != temp.IsBackupCircuitType) return false;
			if (this.BackupCircuitSubscript != temp.BackupCircuitSubscript) return false;
			if (this.IsBackupCircuitSubscript != temp.IsBackupCircuitSubscript) return false;
			return true;
		}

		/// <summary>
		/// Returns Name, which stays null until it is assigned or read in.
		/// </summary>
		public override string ToString() {
			return Name;
		}
	}
}
