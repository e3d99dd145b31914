/*
 * Produces the text for electric board table cells sent to Excel-linked sheets and records each
 * linked cell's circuit type in a per-sheet buffer. It also picks the point where a partition line
 * is drawn while a wiring material blinks, and deletes parts sheet files whose IDs are not in use.
 * It runs the wiring material settings dialog, then pushes material changes to the parts subsets
 * that reference them. GetElBoardCellValue reads one secondary table row and switches on the item
 * type. Branch items fall back to main line management data when the cell is empty. The dialog
 * path first calls GetUsingSubsetEnts to find in-use materials and subsets no container claims,
 * then applies changes, deletes those subsets and flushes or cancels pending updates.
 */
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Primitives;
using System.IO;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Viewport = ValleLia.Drawing.Viewport;
using ElectricMainLineManagementInfo = ValleLia.Entities.Facility.ElectricMainLineManagementInfo;

namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		#region メソッド
		/// <summary>
		/// 表出力データ作成
		/// </summary>

		protected string GetElBoardCellValue(ElectricBoardManagementInfoBoardItem brdItem, int row, int itemId, bool subtotal)
		{
			// Builds the result from the secondary table row and the board type's item info for
			// itemId. Where no case fits, the raw cell text is used, and null always ends as "".
			string value;
			ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
			ElectricBoardManagementSecondaryTableRow tableRow;
			ElectricBoardManagementSecondaryTableCell tableCellValue = null;

			itemInfo = null;
			// Rows at or past the end of the table give an empty cell, e.g. with 3 rows, row 3
			// returns "".
			if (brdItem.BoardManagementSecondaryTable.Rows.Count <= row)
			{
				GC.KeepAlive(this);
				return "";
			}

			tableRow = brdItem.BoardManagementSecondaryTable.Rows[row];
			tableCellValue = null;
			// The lookup result is not checked, so tableCellValue stays null when the row has no
			// cell for this id; the cases below read it through ?. or a type check.
			tableRow.TryGetCell((uint)itemId, ref tableCellValue);

			// The item type comes from the board type settings, not from the row; an id the board
			// type does not define gives "".
			if (!brdItem.BoardTypeSettingTypeInfo.TryGetSecondaryItemInfo((uint)itemId, ref itemInfo))
			{
				GC.KeepAlive(this);
				return "";
			}

			switch (itemInfo.ItemType)
			{
				// Sum variants pass !subtotal as the last flag, so subtotal rows pass false, and
				// their text goes through EscapeBracketsForExcel. The first flag is true for the
				// AllSum types and false for the IndividualAllSum types.
				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_VA:
					value = tableRow.GetDisplayTextOfLoadCapacityAllSum_VA(true, true, !subtotal);
					value = EscapeBracketsForExcel(value);

					break;

				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividualAllSum_VA:
					value = tableRow.GetDisplayTextOfLoadCapacityAllSum_VA(false, true, !subtotal);
					value = EscapeBracketsForExcel(value);

					break;

				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_W:
					value = tableRow.GetDisplayTextOfLoadCapacityAllSum_W(true, true, !subtotal);
					value = EscapeBracketsForExcel(value);

					break;

				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividualAllSum_W:
					value = tableRow.GetDisplayTextOfLoadCapacityAllSum_W(false, true, !subtotal);
					value = EscapeBracketsForExcel(value);

					break;

				// Individual values take one flag, true for the plain type and false for the
				// IndividualIndividual type, and are not escaped for Excel.
				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_VA:
					value = tableRow.GetDisplayTextOfLoadCapacityIndividual_VA(true);

					break;

				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividualIndividual_VA:
					value = tableRow.GetDisplayTextOfLoadCapacityIndividual_VA(false);

					break;

				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_W:
					value = tableRow.GetDisplayTextOfLoadCapacityIndividual_W(true);
					break;

				case ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividualIndividual_W:
					value = tableRow.GetDisplayTextOfLoadCapacityIndividual_W(false);
					break;

				case ElectricBoardTypeSettingSecondaryItemType.LoadName:
					value = tableRow.GetDisplayTextOfLoadName();
					break;

				case ElectricBoardTypeSettingSecondaryItemType.PartsCode:
					value = tableRow.GetDisplayTextOfPartsCode();
					break;

				case ElectricBoardTypeSettingSecondaryItemType.PartsItemName:
					value = tableRow.GetDisplayTextOfPartsItemName();
					break;

				case ElectricBoardTypeSettingSecondaryItemType.PowerSupplyType:
					value = tableRow.GetDisplayTextOfPowerSupplyType();
					break;

				case ElectricBoardTypeSettingSecondaryItemType.Phase:
					value = tableRow.GetDisplayTextOfPhase();
					break;

				case ElectricBoardTypeSettingSecondaryItemType.Voltage:
					value = tableRow.GetDisplayTextOfVoltage();
					break;

				// Current sums follow the same pattern as the load capacity sums: true or false by
				// item type, !subtotal last, then bracket escaping.
				case ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum:
					value = tableRow.GetDisplayTextOfOpeRatedCurrentAllSum(true, !subtotal);
					value = EscapeBracketsForExcel(value);

					break;

				case ElectricBoardTypeSettingSecondaryItemType.OpeIndividualRatedCurrentAllSum:
					value = tableRow.GetDisplayTextOfOpeRatedCurrentAllSum(false, !subtotal);
					value = EscapeBracketsForExcel(value);

					break;

				case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum:
					value = tableRow.GetDisplayTextOfOpeMaxCurrentAllSum(true, !subtotal);
					value = EscapeBracketsForExcel(value);

					break;

				case ElectricBoardTypeSettingSecondaryItemType.OpeIndividualMaxCurrentAllSum:
					value = tableRow.GetDisplayTextOfOpeMaxCurrentAllSum(false, !subtotal);
					value = EscapeBracketsForExcel(value);

					break;

				case ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentIndividual:
					value = tableRow.GetDisplayTextOfOpeRatedCurrentIndividual();
					break;

				case ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentIndividual:
					value = tableRow.GetDisplayTextOfOpeMaxCurrentIndividual();
					break;

				case ElectricBoardTypeSettingSecondaryItemType.ConstructionSection:
					value = tableRow.GetDisplayTextOfConstructionSection();
					break;

				case ElectricBoardTypeSettingSecondaryItemType.StartMethod:
					value = tableRow.GetDisplayTextOfStartMethod();
					break;

				case ElectricBoardTypeSettingSecondaryItemType.PartCount:
					value = tableRow.GetDisplayTextOfPartCount();
					break;

				case ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptList:
					value = tableRow.GetDisplayTextOfCircuitNumberSubscriptList();
					break;

				case ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript2List:
					value = tableRow.GetDisplayTextOfCircuitNumberSubscript2List();
					break;

				case ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript3List:
					value = tableRow.GetDisplayTextOfCircuitNumberSubscript3List();
					break;

				case ElectricBoardTypeSettingSecondaryItemType.CircuitType:
					// Only a circuit-type cell can give a name; a missing cell or a cell of
					// another kind returns "".
					ElectricBoardManagementSecondaryTableCircuitTypeCell tableCell
						= tableCellValue as ElectricBoardManagementSecondaryTableCircuitTypeCell;
					if (tableCell == null)
					{
						GC.KeepAlive(this);
						return "";
					}

					// A circuit type setting is built and loaded from the document settings under
					// this key prefix on each call that reaches this case; the cell's circuit type
					// is then mapped to its name.
					ElectricCircuitTypeSetting circuitTypeSetting
						= new ElectricCircuitTypeSetting(Application.ValueLists["ExtendedDecoration"]);
					circuitTypeSetting.Load(database.DocumentSettings, "ElectricCircuitTypeSetting.");

					value = circuitTypeSetting.get_Name(tableCell.CircuitType);
					break;

				case ElectricBoardTypeSettingSecondaryItemType.BranchNumber:
					// Text stored in the cell wins. Only when it is null or empty is the value
					// looked up through the row's parent main line and line item. A row with no
					// parent keeps the null or empty value, which the final return turns into "".
					value = tableCellValue?.ToString();
					if (string.IsNullOrEmpty(value))
					{
						uint parentMainLineID = 0;
						int lineItemId = 0;
						if (tableRow.TryGetParentMainLineID(ref parentMainLineID, ref lineItemId))
							value = GetElectricMainLineManagementInfoEntity().GetBranchNumber(brdItem.ID, parentMainLineID, lineItemId);
					}
					break;

				case ElectricBoardTypeSettingSecondaryItemType.BranchMaterial:
					value = tableCellValue?.ToString();
					if (string.IsNullOrEmpty(value))
					{
						uint parentMainLineID = 0;
						int lineItemId = 0;
						if (tableRow.TryGetParentMainLineID(ref parentMainLineID, ref lineItemId))
							value = GetElectricMainLineManagementInfoEntity().GetMaterial(brdItem.ID, parentMainLineID, lineItemId);
					}
					break;

				case ElectricBoardTypeSettingSecondaryItemType.BranchSize:
					value = tableCellValue?.ToString();
					if (string.IsNullOrEmpty(value))
					{
						uint parentMainLineID = 0;
						int lineItemId = 0;
						if (tableRow.TryGetParentMainLineID(ref parentMainLineID, ref lineItemId))
							value = GetElectricMainLineManagementInfoEntity().GetSize(brdItem.ID, parentMainLineID, lineItemId);
					}
					break;

				case ElectricBoardTypeSettingSecondaryItemType.BranchTubeCount:
					value = tableCellValue?.ToString();
					if (string.IsNullOrEmpty(value))
					{
						uint parentMainLineID = 0;
						int lineItemId = 0;
						if (tableRow.TryGetParentMainLineID(ref parentMainLineID, ref lineItemId))
							value = GetElectricMainLineManagementInfoEntity().GetPipe(brdItem.ID, parentMainLineID, lineItemId);
					}
					break;

				case ElectricBoardTypeSettingSecondaryItemType.BranchWireLength:
					value = tableCellValue?.ToString();
					if (string.IsNullOrEmpty(value))
					{
						uint parentMainLineID = 0;
						int lineItemId = 0;
						// The length is computed from the branch with the entity's
						// RightAngleRouting setting; if GetBranch finds no branch, value keeps its
						// earlier null or empty text.
						ElectricMainLineManagementInfo lineManagementEntity;
						if (tableRow.TryGetParentMainLineID(ref parentMainLineID, ref lineItemId))
						{
							lineManagementEntity = GetElectricMainLineManagementInfoEntity();
							var branchItem = lineManagementEntity.GetBranch(brdItem.ID, parentMainLineID, lineItemId);
							if (branchItem != null)
							{
								value = document.GetVirtualElectricWireLength(0, branchItem, lineManagementEntity.RightAngleRouting).ToString(false, true);
							}
						}
					}
					break;

				default:
					value = tableCellValue?.ToString() ?? "";
					break;
			}

			GC.KeepAlive(this);
			// Null from any case becomes "", so callers always get a string.
			return (value == null) ? "" : value;
		}

		protected void SetElBoardCircuitTypes(DataLinkExcelSetting excelSetting
			, ElectricBoardManagementInfoBoardItem brdItem, int boardRow
			, string sheetname, int worksheetcol, int worksheetrow)
		{

			// Stores the circuit type of one board row at sheet, column and row in the link's
			// CircuitTypeBuffer. It returns without a change when the board type, its CircuitType
			// item, the row or a circuit-type cell cannot be found.
			DataLinkElBoardCircuitTypes circuitTypeBuffer;
			ElectricBoardManagementSecondaryTableCircuitTypeCell tableCell;

			ElectricBoardTypeSettingTypeInfo settingTypeInfo = null;
			//配電盤種別から情報取得
			if (!string.IsNullOrEmpty(excelSetting.ElBoardLink.BoardType))
			{
				// The board type is looked up by name first; a failed or skipped name lookup
				// leaves settingTypeInfo null and falls through to the ID lookup.
				database.ElectricBoardTypeSetting.TryGetTypeInfo(excelSetting.ElBoardLink.BoardType, ref settingTypeInfo);
				GC.KeepAlive(this);
			}
			if (settingTypeInfo == null)
			{
				//配電盤種別IDから情報取得
				database.ElectricBoardTypeSetting.TryGetTypeInfo(excelSetting.ElBoardLink.BoardTypeID, ref settingTypeInfo);
				if (settingTypeInfo == null)
				{
					GC.KeepAlive(this);
					return;
				}
			}

			ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
			// The board type must define a CircuitType secondary item; its ItemId is what locates
			// the cell in the row.
			settingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitType, ref itemInfo);
			if (itemInfo == null)
			{
				GC.KeepAlive(this);
				return;
			}


			// The buffer is created lazily on the link and then shared by every later call with
			// the same excelSetting.
			if (excelSetting.ElBoardLink.CircuitTypeBuffer == null)
			{
				excelSetting.ElBoardLink.CircuitTypeBuffer = new DataLinkElBoardCircuitTypes();
			}

			tableCell = null;
			// A boardRow past the table end leaves tableCell null, so nothing is recorded for it.
			if (boardRow < brdItem.BoardManagementSecondaryTable.Rows.Count)
			{
				var tableRow = brdItem.BoardManagementSecondaryTable.Rows[boardRow];
				ElectricBoardManagementSecondaryTableCell cell = null;
				tableRow.TryGetCell(itemInfo.ItemId, ref cell);
				tableCell = cell as ElectricBoardManagementSecondaryTableCircuitTypeCell;
			}
			if (tableCell != null)
			{
				circuitTypeBuffer = excelSetting.ElBoardLink.CircuitTypeBuffer;

				// 列の存在チェック
				if (!circuitTypeBuffer[sheetname].Contains(worksheetcol))
				{
					circuitTypeBuffer[sheetname].Add(worksheetcol);
				}

				// 行の存在チェック
				if (!circuitTypeBuffer[sheetname][worksheetcol].Contains(worksheetrow))
				{
					// The first circuit type written for a sheet, column and row is kept. For
					// example, if two board rows both map to column 4, row 10 of one sheet, only
					// the first row's type stays.
					ElectricCircuitType circuitType = tableCell.CircuitType;
					circuitTypeBuffer[sheetname][worksheetcol][worksheetrow] = circuitType;
				}
			}
			GC.KeepAlive(this);
			return;
		}
		protected bool TryGetElBoardPrimaryMainLinePropertyValue(DataLinkElBoardRange rowRange
			, DataLinkElBoardLinkItem linkItem, ref string value)
		{

			// Only the parent main line's power supply type, phase and voltage are answered here.
			// With no parent main line or any other primary item type, value is left untouched and
			// false is returned.
			var boardItem = rowRange.BoardItem;

			ElectricBoardManagementInfoMainLineItem mainLineItem;
			if ((mainLineItem = boardItem.ParentMainLineItem) != null)
			{
				if (linkItem.PrimaryItemType == DataLinkElBoardPrimaryItemType.MainLinePowerSupplyType)
				{
					value = mainLineItem.PowerSupplyType;
					GC.KeepAlive(this);
					return true;
				}
				else if (linkItem.PrimaryItemType == DataLinkElBoardPrimaryItemType.MainLinePhase)
				{
					value = mainLineItem.Phase;
					GC.KeepAlive(this);
					return true;
				}
				else if (linkItem.PrimaryItemType == DataLinkElBoardPrimaryItemType.MainLineVoltage)
				{
					value = mainLineItem.Voltage;
					GC.KeepAlive(this);
					return true;
				}
			}

			return false;
		}

		protected string GetElBoardPrimaryCellValue(ElectricBoardManagementInfoBoardItem brdItem, DataLinkElBoardLinkItem linkItem)
		{
			// Maps the link item's primary item title to an id through the board type, then reads
			// that id from the primary table.
			ElectricBoardTypeSettingTypeInfo typeInfo;
			uint PrimaryItemId;

			string value = null;

			PrimaryItemId = 0;
			typeInfo = brdItem.BoardTypeSettingTypeInfo;
			if (typeInfo != null)
			{
				typeInfo.TryGetPrimaryItemID(linkItem.PrimaryItemTitle, ref PrimaryItemId);
			}

			// value is reset to "" before the lookup, so a board without type info or a title the
			// type does not know (id 0) yields "".
			value = "";
			if(PrimaryItemId != 0)
			{
				brdItem.BoardManagementPrimaryTable.TryGetData(PrimaryItemId, ref value);
			}

			GC.KeepAlive(this);
			return value;
		}
		protected List<ElectricBoardManagementInfoBoardItem> GetOutputBoardItem(uint boardClassificationID, UInt32Collection boardIDCollection)
		{
			// Delegates to Chart with this command's database.
			List<ElectricBoardManagementInfoBoardItem> outputBoards = Chart.GetOutputBoardItem(this.database, boardClassificationID, boardIDCollection);
			GC.KeepAlive(this);
			return outputBoards;
		}
		/// <summary>
		///　配線材ブリンク表示時の不要なものを除いた矩形枠を取得
		/// </summary>
		/// <param name="dbentity"> 配線材 </param>
		/// <returns> 不要な矩形枠を除いた矩形枠 </returns>
		protected Box GetBlinkPartitionRubberBox(Viewport viewport, DbEntity dbentity)
		{
			// Starts from the entity's bounding box. For a Stem with a viewport, the box grows to
			// take in the edges of each primitive as drawn in that viewport.
			Box box = dbentity.GetBoundingBox(); ;
			if (viewport != null)
			{
				if (dbentity is Stem stem)
				{
					foreach (var primitive in stem.GetPrimitives(viewport).Values)
					{
						var primitiveBox = primitive.GetBoundingBox();
						box.ExpandArea(primitiveBox.GetEdges());
					}
				}
			}
			if (dbentity.IsExternal)
			{
				var basepoint = dbentity.ExternalBasePoint;
				// The external base point is added after the expansion, so the whole grown box is
				// shifted for entities marked external.
				box.Center += basepoint;
			}
			GC.KeepAlive(this);
			return box;
		}

		/// <summary>
		///　配線材ブリンク表示時の仕切線を引く点を取得
		/// </summary>
		/// <param name="box"> 配線材こ矩形 </param>
		/// <returns> 仕切線を引く点 </returns>
		protected Point GetBlinkPartitionRubberPoint(Viewport viewport, Box box)
		{
			// Chooses one of the box's 12 edges in paper coordinates and returns that edge's
			// midpoint.
			double valvavan;
			double maxValvavan = -1d;
			Dictionary<int, Line> blinkLines = new Dictionary<int, Line>();

			int i = 0;
			while (i < 12)
			{
				Matrix matrix = viewport.TransformMatrix;
				// Walks all 12 box edges. Each edge is projected to paper and flattened to Z = 0,
				// and only the edges with the largest |valvavan| against the base plane vector are
				// kept. Near-equal values are kept together as ties. Example: |valvavan| of 5 on edge
				// 0, 8 on edge 3 and 8 on edge 7 leaves candidates {3, 7}.
				Point E = box.get_EdgeLine(i).E * matrix;
				matrix = viewport.TransformMatrix;
				Point S = box.get_EdgeLine(i).S * matrix;
				Line line = new Line(S, E);
				Line transLine = line;
				// Z is cleared so that the Valvavan value and the later crossing test depend only
				// on the paper XY plane.
				transLine.S.Z = 0d;
				transLine.E.Z = 0d;
				Point BasePlaneVectorOnPaper = viewport.BasePlaneVectorOnPaper;
				valvavan = Point.Valvavan(transLine.Vector, BasePlaneVectorOnPaper);
				// i == 0 forces the first edge in, because maxValvavan starts at -1 and has no real
				// value yet.
				if (i == 0 ||
					  maxValvavan < System.Math.Abs(valvavan) ||
					  Calc.IsNearValue(maxValvavan, System.Math.Abs(valvavan)))
				{
					// 最大値が更新された場合はそれまでの候補を破棄
					if (!Calc.IsNearValue(maxValvavan, System.Math.Abs(valvavan)))
						blinkLines.Clear();

					// Indices are dictionary keys, so a tie adds one more candidate, while a
					// clearly larger value has already emptied the set.
					blinkLines[i] = transLine;
					maxValvavan = System.Math.Abs(valvavan);
				}
				i++;
			}

			// The first candidate key is the fallback when there is only one candidate or when no
			// candidate edge crosses the centre line.
			int finalIndex = new List<int>(blinkLines.Keys)[0];
			if (blinkLines.Count > 1)
			{
				// Ties are broken by casting a line from the projected box centre along the paper
				// Y vector. The crossing that scores highest on length times valvavan wins. Once one
				// crossing is found, crossings with valvavan <= 0 are skipped.
				double maxLength = -1d;
				Line centerLine = default(Line);
				Matrix matrix = viewport.TransformMatrix;
				centerLine.S = box.Center * matrix;
				centerLine.S.Z = 0d;
				centerLine.E = centerLine.S;
				centerLine.E += viewport.BasePlaneYVectorOnPaper;
				bool found = false;
				foreach (int index in blinkLines.Keys)
				{
					Point point = default(Point);
					if (blinkLines[index].GetCrossPointXY(centerLine.S, centerLine.E, ref point))
					{
						Line crossLine = new Line(centerLine.S, point);
						Point basePlaneYVectorOnPaper = viewport.BasePlaneYVectorOnPaper;
						valvavan = Point.Valvavan(crossLine.Vector, basePlaneYVectorOnPaper);
						if (found && valvavan <= 0.0)
						{
							continue;
						}
						// For example, a crossing 4 units away with valvavan 0.5 scores 2.0 and
						// beats one 3 units away with valvavan 0.6, which scores 1.8.
						double length = crossLine.LengthXY() * valvavan;
						if (!found || maxLength < length)
						{
							maxLength = length;
							finalIndex = index;
							found = true;
						}
					}
				}
			}

			// The edge is taken from the box again without the viewport transform, so the midpoint
			// is in the box's own coordinates, not paper coordinates.
			Line transLine23 = box.get_EdgeLine(finalIndex);
			Point result = transLine23.Middle;
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		///　配線材ブリンク表示時の仕切線を引く点を取得
		/// </summary>
		/// <param name="dbentity"> 配線材 </param>
		/// <returns> 仕切線を引く点 </returns>
		protected Point GetBlinkPartitionRubberPoint(Viewport viewport, DbEntity dbentity)
		{
			// Builds the grown and shifted box first, then picks the partition point from it.
			Box rubberBox = GetBlinkPartitionRubberBox(viewport, dbentity);
			return GetBlinkPartitionRubberPoint(viewport, rubberBox);
		}
		/// <summary>
		/// 指定ディレクトリ内のパーツシート定義ファイルにおいて、指定のシートID群以外のファイルを削除します。
		/// </summary>
		/// <param name="directory">削除の対象とするすべてのパーツシート定義ファイルの存在するディレクトリのパス</param>
		/// <param name="usedSheetIDs">削除対象から除外するシートIDのコレクション（文字列型）</param>
		protected void LpDeleteUnnecessarySheetFile(string directory, HashSet<string> usedSheetIDs)
		{
			// Only files with the .PartsSheet extension directly in this folder are listed,
			// without subfolders. The sheet ID is the file name without its extension, checked
			// against usedSheetIDs with that set's comparer.
			string[] files = Directory.GetFiles(directory, "*.PartsSheet");

			for (int i = 0; i < files.Length; i++)
			{
				string file = files[i];
				string sheetID = Path.GetFileNameWithoutExtension(file);
				if (!usedSheetIDs.Contains(sheetID))
				{
					try
					{
						// A file that cannot be deleted is skipped, and the loop goes on with the
						// next file.
						File.Delete(file);
					}
					catch (Exception)
					{
						continue;
					}
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// ユーザパーツ作成中のパーツシート定義ファイルにおいて、指定のシートID群以外のファイルを削除します。
		/// </summary>
		/// <param name="usedSheetIDs">削除対象から除外するシートIDのコレクション（文字列型）</param>
		protected void LpDeleteUnnecessarySheetFile(HashSet<string> usedSheetIDs)
		{
			// Uses the user parts folder from the application's parts directories.
			LpDeleteUnnecessarySheetFile(Application.Directories.Parts.CommonLpMachineUserParts, usedSheetIDs);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 配線材の変更に伴った部品連結の基準配線材の参照を更新を行します。
		/// </summary>
		/// <param name="differentInfos">変更された配線材の情報</param>
		/// <param name="usingSubsetEnts">配線材へ基準として参照している部品連結。キーは配線材ID。基準位置が引出線腕部となってる時は含みません。</param>
		protected void ReflectWiringMaterialByPartsSubSet(WiringMaterialInfos differentInfos, Dictionary<uint, DbEntities> usingSubsetEnts)
		{
			// Does nothing without changes or without the usage map. For each changed material
			// that has referencing subsets, each PartsSubSet among them gets the change info plus
			// all Container entities in the database.
			if (differentInfos != null && differentInfos.Count > 0 && usingSubsetEnts != null)
			{
				foreach (var info in differentInfos.MaterialInfos)
				{
					if (usingSubsetEnts.ContainsKey(info.ID))
					{
						// The container list is fetched again for each changed material that has
						// referencing subsets.
						var ents = database.FindEntities(typeof(Container));
						foreach (var ent in usingSubsetEnts[info.ID].Values)
						{
							if (ent is PartsSubSet partsSubset)
							{
								partsSubset.ReflectWiringMaterial(info, ents);
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 図面の配線材を基準にした部品連結を取得します。
		/// </summary>
		/// <param name="deleteSubsetEntities">配線材参照がないものを格納</param>
		/// <returns>配線材参照を行っている部品連結を配線材単位でコレクション化したもの</returns>
		protected Dictionary<uint, DbEntities> GetUsingSubsetEnts(ref DbEntities deleteSubsetEntities)
		{
			// Scans every PartsSubSet that is a cable pipe and references a wiring material. A key
			// is made for each referenced material. A subset goes to deleteSubsetEntities unless
			// some Container claims it, in which case it is added under its material instead.
			// Example: subset 7 refers to material 3 and no container claims it, so the map is {3:
			// empty} and 7 is to be deleted.
			var typePartsSubSet = typeof(PartsSubSet);
			var subsetEnts = this.database.FindEntities(typePartsSubSet);
			GC.KeepAlive(this);
			var typeContainer = typeof(Container);
			var contEnts = this.database.FindEntities(typeContainer);
			GC.KeepAlive(this);
			var wiringUsingSubsets = new Dictionary<uint, DbEntities>();
			deleteSubsetEntities = new DbEntities();
			foreach (var ent in subsetEnts.Values)
			{
				if (ent is PartsSubSet partsSubset)
				{
					if (partsSubset.IsElCablePipe())
					{
						var referenceMaterial = partsSubset.GetWiringMaterial();
						if (referenceMaterial != null)
						{
							if (!wiringUsingSubsets.ContainsKey(referenceMaterial.ID))
								wiringUsingSubsets.Add(referenceMaterial.ID, new DbEntities());

							deleteSubsetEntities.Add(ent);
							foreach (Container cont in contEnts.Values)
							{
								if (cont.IsElCablePipeContainer(ent.ID, null))
								{
									wiringUsingSubsets[referenceMaterial.ID].Add(ent);
									deleteSubsetEntities.Remove(ent.ID);
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return wiringUsingSubsets;
		}
		/// <summary>
		/// 配線材設定ダイアログで配線材の編集を行います
		/// </summary>
		/// <param name="wiringMaterialID">選択中の配線材ID</param>
		/// <param name="isGetSelect">再設定モード時falseに指定</param>
		/// <param name="delTabPage">配線材設定ダイアログに配線材計算用タブページを出さないように指示</param>
		private DialogResult WiringMaterialConfigure(ref uint wiringMaterialID, bool isGetSelect, bool delTabPage)
		{
			DbEntities deleteSubsetEntities = null;
			// Only materials with at least one claimed subset count as in use; these IDs go both
			// to the dialog and to GetDifferentInfos.
			var materialInUse = GetUsingSubsetEnts(ref deleteSubsetEntities);
			var materialInUseIds = new UInt32Collection();
			foreach (var keyValue in materialInUse)
				if (keyValue.Value.Count > 0)
					materialInUseIds.Add(keyValue.Key);

			// The ArticleMarkSetting entity is created when the database has none, so the dialog
			// always gets settings.
			ValleLia.Entities.Facility.ArticleMarkSetting amSetting
				= this.database.FindEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting)) as ValleLia.Entities.Facility.ArticleMarkSetting;
			if (amSetting == null)
			{
				amSetting = this.database.CreateEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting)) as ValleLia.Entities.Facility.ArticleMarkSetting;
			}

			var settings = amSetting.Get();
			var selectedId = wiringMaterialID;
			var dlg = new WiringMaterialSelectingDialog(settings, new List<uint>(), selectedId, null, materialInUseIds, delTabPage);
			// Without a selection the dialog opens in setting mode; with one it is centred on the
			// screen.
			if (!isGetSelect)
			{
				dlg.SetSettingMode(true);
			}
			else
			{
				dlg.StartPosition = FormStartPosition.CenterScreen;
			}

			string parameterName;
			parameterName = "Cmd.Electric.ArticleMarkSettingEditDialog.Size";
			// The window size is restored here and saved under the same key after the dialog
			// closes, on every result.
			Application.Parameters.GetWindowSize(parameterName, dlg);

			// show dialog
			var result = Application.ModalDialog.Show(dlg);

			if (result == DialogResult.OK)
			{
				// When the candidates changed, the setting entity is fetched again and written
				// only if the stored candidates differ from the dialog's. Subsets that no
				// container claims are then deleted and updates flushed, even when the candidates
				// turned out equal.
				if (dlg.IsChangedMaterialCandiate)
				{
					WiringMaterialInfos differentInfos = null;

					amSetting = this.database.FindEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting)) as ValleLia.Entities.Facility.ArticleMarkSetting;
					if (!this.database.ArticleMarkSetting.MaterialCandidate.Equals(dlg.MaterialCandiate))
					{
						differentInfos = this.database.ArticleMarkSetting.MaterialCandidate.GetDifferentInfos(dlg.MaterialCandiate, materialInUseIds);

						if (amSetting == null)
						{
							amSetting = this.database.CreateEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting)) as ValleLia.Entities.Facility.ArticleMarkSetting;
						}

						amSetting.Set(dlg.MaterialCandiate);
					}

					// differentInfos is still null when the candidates were equal, and then
					// nothing is reflected.
					ReflectWiringMaterialByPartsSubSet(differentInfos, materialInUse);
					foreach (var deleteSubsetEnt in deleteSubsetEntities.Values)
						deleteSubsetEnt.Delete();
					FlushUpdateEntities(false);
				}
				else
				{
					// OK without candidate changes discards pending entity updates, but the
					// selected ID is still returned below.
					CancelUpdateEntities();
				}

				if (isGetSelect)
				{
					// The selected ID is written back only in selection mode; setting mode leaves
					// the caller's ID as it was.
					wiringMaterialID = dlg.SelectedID;
				}
			}
			else
			{
				CancelUpdateEntities();
			}
			parameterName = "Cmd.Electric.ArticleMarkSettingEditDialog.Size";
			Application.Parameters.SetWindowSize(parameterName, dlg);
			GC.KeepAlive(this);
			return result;
		}

		protected DialogResult WiringMaterialConfigure(ref uint wiringMaterialID, bool delTabPage)
		{
			// Selection mode: the chosen material ID is returned through wiringMaterialID on OK.
			return this.WiringMaterialConfigure(ref wiringMaterialID, true, delTabPage);
		}
		protected DialogResult WiringMaterialConfigure()
		{
			// Setting mode with a throwaway ID, keeping the calculation tab page (delTabPage
			// false).
			uint id = 0;
			return this.WiringMaterialConfigure(ref id, false, false);
		}

		#endregion //メソッド
	}
}
