/*
 * Backs the smoke-exhaust area grid: it scans the non-group rows to decide which extra controls to
 * show and to gather each area's edited diffuser size, aperture ratio and diffuser count into
 * dictionaries keyed by area ID. It highlights the diffusers of selected areas and of their
 * adjacent and synchronous areas by fixing their colours and building a parts-search rubber. The
 * set prevShowRubberEntityKeySet links ShowSelectRubber and HideSelectRubber: keys recorded by the
 * first are released by the second. It also copies one column's value down or up the grid as
 * update command lines, and handles the vertical-compartment (room) column's display, painting and
 * dropdown selection.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Drawing
{
	public partial class SmokeExhaustAreaPanel : UserControl
	{
		/// <summary>
		/// 同期防煙区画・隣接防煙区画・防煙区画の一括防煙垂れ壁寸法操作パネルを表示対象にするか判定する
		/// </summary>
		/// <returns></returns>
		private bool IsEnabledSimulationAddControl()
		{
			// ダミー変数を作成する
			List<uint> dummyIntegerList;
			bool dummyIsIncludeCellIndex;
			uint dummyCellIndex;
			// The overload takes these by ref only to fill its signature; whatever it writes back
			// is discarded and only its bool result is returned.
			dummyIsIncludeCellIndex = false;
			dummyCellIndex = 0;
			dummyIntegerList = null;

			// 判定する
			return IsEnabledSimulationAddControl(ref dummyIsIncludeCellIndex, ref dummyCellIndex, ref dummyIntegerList);
		}

		/// <summary>
		/// 防煙垂れ壁一括設定用のUI要素を表示対象にするか判定する
		/// </summary>
		/// <returns></returns>
		private bool IsEnabledDiffusersMultipleSelectControl()
		{
			// グループ行以外の行が一行でもある場合は true
			foreach (DataGridViewRow row in areaDataGridView.Rows)
			{
				// グループ行
				if (IsGroupRow(row.Index))
				{
					// Group rows are skipped, and the first ordinary row returns true at once, so
					// an empty grid or one holding only group rows gives false.
					continue;
				}

				return true;
			}

			// グループ行以外の行がない
			return false;
		}

		/// <summary>
		/// Excel出力用のUIを表示対象にするか判定する
		/// </summary>
		/// <returns></returns>
		private bool IsEnabledExportExcelControl()
		{
			// （グループ行を除いて）防煙垂れ壁のある行が一行でもある場合はエクセル出力する
			foreach (DataGridViewRow row in areaDataGridView.Rows)
			{
				// グループ行
				if (IsGroupRow(row.Index))
				{
					continue;
				}

				// 防煙垂れ壁の有無を取得する
				bool isEmpty = false;
				// Column 8 is the diffuser presence column, the same one AutoFill handles as case
				// 8; only the returned presence decides, and isEmpty is not consulted.
				bool hasDiffusers = DiffuserCheckCell_GetCellDisplayValue(row.Cells[8], out isEmpty);

				// 防煙垂れ壁がある場合は出力対象にする
				if (hasDiffusers)
				{
					return true;
				}
			}

			// 出力対象なし
			return false;
		}

		/// <summary>
		/// すべての行で編集した情報から防煙垂れ部壁寸法集合を呼び出し元に返す
		/// </summary>
		private Dictionary<uint, Tuple<double, double>> GetUpdateDiffuserSizes()
		{
			// 防煙垂れ壁寸法集合にデータを代入する
			Dictionary<uint, Tuple<double, double>> diffuserSizes = new Dictionary<uint, Tuple<double, double>>();
			// Entries are set by indexer, so if two rows carried the same area ID the later row's
			// value would replace the earlier one instead of throwing.
			foreach (DataGridViewRow row in areaDataGridView.Rows)
			{
				// グループ行
				if (IsGroupRow(row.Index))
				{
					continue;
				}

				// 防煙区画を取得する
				SmokeExhaustArea area = (SmokeExhaustArea)row.Tag;

				// セル値を取得する
				bool isEmpty = false;
				List<Tuple<double, double>> diffuserSize = DiffuserSizeCell_GetCellDisplayValue(row.Cells[colIndexDiffuserSize], out isEmpty);
				if (isEmpty)
				{
					continue;
				}
				// An empty cell or an empty list leaves the area out of the result, so callers see
				// only areas that have a size; of a list such as [(a,b),(c,d)] only (a,b) is kept.
				if (diffuserSize.Count == 0)
				{
					continue;
				}
				// 最初の防煙垂れ壁寸法のみを設定する
				diffuserSizes[area.ID] = new Tuple<double, double>(diffuserSize[0].Item1, diffuserSize[0].Item2);
			}

			return diffuserSizes;
		}

		/// <summary>
		/// すべての行の編集した開口率を呼び出し元に返す
		/// </summary>
		private Dictionary<uint, double> GetUpdateApertureRatios()
		{
			// 開口率集合にデータを代入する
			Dictionary<uint, double> apertureRatios = new Dictionary<uint, double>();
			foreach (DataGridViewRow row in areaDataGridView.Rows)
			{
				// グループ行
				if (IsGroupRow(row.Index))
				{
					continue;
				}

				// 防煙区画を取得する
				SmokeExhaustArea area = (SmokeExhaustArea)row.Tag;

				// 開口率セルの表示値を取得する
				bool isEmpty = false;
				// As with sizes, an empty cell or empty list omits the area, and only the first
				// ratio of the list is stored.
				List<double> apertureRatio = ApertureRatioCell_GetCellDisplayValue(row.Cells[colIndexApertureRatio], out isEmpty);
				if (isEmpty)
				{
					continue;
				}

				// 要素数が0の場合は設定しない
				if (apertureRatio.Count == 0)
				{
					continue;
				}

				// 開口率集合に設定する
				apertureRatios[area.ID] = apertureRatio[0];
			}

			// 開口率集合を返す
			return apertureRatios;
		}

		/// <summary>
		/// すべての行で編集した防煙垂れ壁幕数を呼び出し元に返す
		/// </summary>
		private Dictionary<uint, int> GetUpdateDiffuserCounts()
		{
			// 防煙垂れ壁幕数集合にデータを代入する
			Dictionary<uint, int> diffuserCounts = new Dictionary<uint, int>();
			foreach (DataGridViewRow row in areaDataGridView.Rows)
			{
				// グループ行
				if (IsGroupRow(row.Index))
				{
					continue;
				}

				// 防煙区画を取得する
				SmokeExhaustArea area = (SmokeExhaustArea)row.Tag;

				// セル値を取得する
				bool isEmpty = false;
				// Unlike the size and ratio lists, a count is stored even when it is zero; only an
				// empty cell excludes the area.
				int diffuserCount = DiffuserCountCell_GetCellDisplayValue(row.Cells[colIndexDiffuserCount], out isEmpty);
				if (isEmpty)
				{
					continue;
				}
				diffuserCounts[area.ID] = diffuserCount;
			}
			return diffuserCounts;
		}

		// -------------------------------------------------
		// ドキュメント系処理
		// -------------------------------------------------
		/// <summary>
		/// ドキュメントを閉じた時に発生する
		/// </summary>
		public void OnDocumentClose()
		{
			// The handler saved in eventBak is unhooked from the parent's VisibleChanged; nulling
			// it makes a second call do nothing. If Parent is already null, nothing is unhooked
			// and eventBak is kept.
			if (this.Parent != null && eventBak != null)
			{
				EventHandler tempEvent = eventBak;
				this.Parent.VisibleChanged -= tempEvent;
				eventBak = null;
			}
		}

		// -------------------------------------------------
		// 選択赤枠系処理
		// -------------------------------------------------
		/// <summary>
		/// 対象エンティティーの赤枠を削除する
		/// </summary>
		public void HideSelectRubber()
		{
			// 点滅表示と検索赤枠を解除する
			document.ClearBlinkEntities();
			// Passing true hides the search rubber; ShowSelectRubber passes false to show it
			// again.
			document.HideRubberOfPartsSearch(true);

			// 色付け表示中のエンティティが存在する場合は色を元に戻す
			if (prevShowRubberEntityKeySet.Count > 0)
			{
				// エンティティの固定色を解除する
				foreach (EntityKey key in prevShowRubberEntityKeySet)
				{
					document.SetEntityFixColor(key.ExternalID, key.EntityID, (short)0);
				}

				// 再描画が必要です
				prevShowRubberEntityKeySet.Clear();
				// Clearing the set means a later call skips the colour reset and the redraws,
				// which run only when something was coloured.
				document.SetRedrawLayout();
				document.RedrawShading();
			}
		}

		/// <summary>
		/// 対象エンティティーの赤枠を表示する
		/// </summary>
		public void ShowSelectRubber(UInt32Collection smokeExhaustAreaIds, List<uint> adjacentAreaIds, List<uint> synchronousAreaIds, bool isLookAt)
		{
			// 紐づく防煙垂れ壁の主キーを集める
			EntityKeySet diffuserKeySet = new EntityKeySet();
			// Diffusers of the selected areas themselves are keyed with external ID 0, the same
			// form the related sets and SetSelectedDiffusersNoRubber use.
			foreach (uint id in smokeExhaustAreaIds)
			{
				foreach (uint childId in cacheDiffusersByAreas.GetDiffuserIds(id))
				{
					diffuserKeySet.Add(new EntityKey(0, childId));
				}
			}

			// 隣接防煙区画の防煙垂れ壁を集める
			EntityKeySet mainRelatedDiffuserKeySet = ShowSelectRubber_GetRelatedDiffuserKeySet(false, smokeExhaustAreaIds, adjacentAreaIds);

			// 同期防煙区画の防煙垂れ壁を集める
			EntityKeySet syncRelatedDiffuserKeySet = ShowSelectRubber_GetRelatedDiffuserKeySet(true, smokeExhaustAreaIds, synchronousAreaIds);

			// 集めた対象エンティティー主キーを作成する
			EntityKeySet allRelatedDiffuserKeySet = new EntityKeySet();
			// The three sets are merged into one, but the separate adjacent and synchronous sets
			// are kept for choosing colours below.
			foreach (EntityKey id in diffuserKeySet)
			{
				allRelatedDiffuserKeySet.Add(id);
			}

			// 隣接防煙区画を赤枠表示対象とする
			foreach (EntityKey du in mainRelatedDiffuserKeySet)
			{
				allRelatedDiffuserKeySet.Add(du);
			}

			// 同期防煙区画の防煙垂れ壁を赤枠表示対象にする
			foreach (EntityKey id in syncRelatedDiffuserKeySet)
			{
				allRelatedDiffuserKeySet.Add(id);
			}

			// 集めた対象エンティティー主キーを持つエンティティーに色を付ける
			foreach (EntityKey key in allRelatedDiffuserKeySet)
			{
				// 隣接防煙区画に関連するものは別の色にする
				int colorNo;
				// Keys from adjacent areas get colour number 94 and all others, own and
				// synchronous, get 10; a key in both adjacent and synchronous sets takes 94 here
				// but the blue rubber below.
				if (mainRelatedDiffuserKeySet.Contains(key))
				{
					colorNo = 94;
				}
				else
				{
					colorNo = 10;
				}

				// 表示対象にする
				document.SetEntityFixColor(key.ExternalID, key.EntityID, (short)colorNo);
				// Keys accumulate across calls and are released only by HideSelectRubber.
				prevShowRubberEntityKeySet.Add(key);
			}

			// 検索赤枠の表示対象を作成する
			List<PartsSearchPanel.SearchItem> searchItems = new List<PartsSearchPanel.SearchItem>();
			foreach (EntityKey key in allRelatedDiffuserKeySet)
			{
				PartsSearchPanel.SearchItem item = new PartsSearchPanel.SearchItem();

				// 色を設定する
				if (syncRelatedDiffuserKeySet.Contains(key))
				{
					// Synchronous diffusers get a blue rubber and adjacent ones green; the
					// selected areas' own diffusers keep the SearchItem's default colour.
					item.RubberColor = System.Drawing.Color.Blue;
				}
				else if (mainRelatedDiffuserKeySet.Contains(key))
				{
					item.RubberColor = System.Drawing.Color.Green;
				}

				// BasePoint
				string basePointString = null;
				// The BasePoint parameter is parsed from its string form; without it the item
				// falls back to Point.Empty.
				if (document.TryGetParameterFromEntity(key, "BasePoint", ref basePointString))
				{
					item.BasePoint = ValleLia.Math.Point.Parse(basePointString);
				}
				else
				{
					item.BasePoint = ValleLia.Math.Point.Empty;
				}

				// Box
				Box box = default(Box);
				// Without a stored bounding box a default box is centred on the base point, with
				// the Z axis as normal and the X axis as direction.
				if (document.TryGetBoundingBoxFromEntity(key, ref box))
				{
					item.Box = box;
				}
				else
				{
					box = new Box();
					box.Center = item.BasePoint;
					box.Normal = ValleLia.Math.Point.ZVector;
					box.Vector = ValleLia.Math.Point.XVector;
					item.Box = box;
				}

				// ExternalID
				item.ExternalID = key.ExternalID;

				// ID
				item.ID = key.EntityID;

				// LayoutID
				item.LayoutID = 0;

				// Name1
				string appellation = "";
				if (document.TryGetParameterFromEntity(key, "Appellation", ref appellation))
				{
					item.Name1 = appellation;
				}

				// 追加する
				searchItems.Add(item);
			}

			// 一つも赤枠を表示しない
			if (searchItems.Count < 1)
			{
				// With nothing to show, the rubber stays hidden and the view is not moved.
				return;
			}

			// 赤枠表示対象アイテムが存在する場合は、最初のアイテムの名前を表示する
			PartsSearchPanel.SearchItem firstItem = searchItems[0];
			string name1 = firstItem.Name1;
			// The first item's name is used as the rubber's label, and that item is the one the
			// view moves to.
			RubberOfPartsSearch ros = new ValleLia.Drawing.RubberOfPartsSearch(searchItems.ToArray(), name1, true);

			// 最初のアイテムに移動する
			document.SetPartsSearchRubberItem(ros);
			document.HideRubberOfPartsSearch(false);
			document.SetRedrawLayout();
			if (isLookAt == true)
			{
				// Every item gets LayoutID 0 above, so viewMode is 0 and LookAt always receives
				// true here.
				byte viewMode = (byte)((firstItem.LayoutID == 0) ? 0 : 1);
				document.LookAt(firstItem.BasePoint, viewMode == 0, true);
			}
		}

		/// <summary>
		/// 隣接（isSynchronousMode == false）または同期（isSynchronousMode == true）防煙区画の防煙垂れ壁エンティティー主キー集合を返す
		/// </summary>
		private EntityKeySet ShowSelectRubber_GetRelatedDiffuserKeySet(bool isSynchronousMode, UInt32Collection smokeExhaustAreaIds, List<uint> relatedAreaIds)
		{
			// ■関連防煙区画の対象IDを設定する

			// 関連防煙区画IDリストが指定されている場合は、それを使う
			UInt32Collection appliedIds = new UInt32Collection();
			// A non-null list takes precedence even when it is empty, which yields no related
			// areas; only null falls back to each area's registered IDs, and only then does
			// isSynchronousMode matter. Selected areas and repeats are dropped: selected {1} with
			// list [1,2,2,3] gives {2,3}.
			if (null != relatedAreaIds)
			{
				foreach (uint id in relatedAreaIds)
				{
					if (true == smokeExhaustAreaIds.Contains(id))
					{
						continue;
					}
					if (true == appliedIds.Contains(id))
					{
						continue;
					}
					appliedIds.Add(id);
				}
			}

			// 指定されていない場合は、各防煙区画に登録されている関連防煙区画IDを使う
			else
			{
				foreach (uint id in smokeExhaustAreaIds)
				{
					// 防煙区画に関連する防煙区画IDを取得する
					SmokeExhaustArea area = document.SmokeExhaustAreas[id];
					// An ID with no area in the document is skipped rather than failing.
					if (area == null)
					{
						continue;
					}
					List<uint> relateAreaIds;
					if (isSynchronousMode == true)
					{
						relateAreaIds = area.SynchronousAreaIDs;
					}
					else
					{
						relateAreaIds = area.AdjacentAreaIDs;
					}

					// 関連防煙区画IDを対象に含める
					foreach (uint relateAreaId in relateAreaIds)
					{
						if (smokeExhaustAreaIds.Contains(relateAreaId))
						{
							continue;
						}
						if (appliedIds.Contains(relateAreaId))
						{
							continue;
						}
						appliedIds.Add(relateAreaId);
					}
				}
			}

			// 追加する
			EntityKeySet keySet = new EntityKeySet();
			// Each related area's diffuser IDs come from the same cache as the selected areas'
			// own, keyed with external ID 0.
			foreach (uint diffuseId in appliedIds)
			{
				foreach (uint childId in cacheDiffusersByAreas.GetDiffuserIds(diffuseId))
				{
					EntityKey key = new EntityKey(0, childId);
					keySet.Add(key);
				}
			}
			return keySet;
		}

		// -------------------------------------------------
		// 選択表示系処理
		// -------------------------------------------------
		/// <summary>
		/// 呼び出し元から指定された防煙垂れ壁エンティティー主キー集合に
		/// 一致する防煙垂れ壁を持つ行の防煙垂れ壁寸法セルを選択する（赤枠は表示しない）
		/// </summary>
		public void SetSelectedDiffusersNoRubber(EntityKeys selectEntities)
		{
			// The flag stays true while the selection is rebuilt and is reset only at the end.
			isSkipEvent = true;
			if (areaDataGridView.SelectedCells.Count != 0)
			{
				// The rubber is cleared only when some cell was selected, since ShowSelectRubber
				// is driven from the selection.
				HideSelectRubber();
			}

			// 選択解除する
			areaDataGridView.ClearSelection();
			areaDataGridView.CurrentCell = null;

			// 行の防煙垂れ壁エンティティー主キーが
			// 呼び出し元から指定を受けた中で一つでも一致した場合、その行を選択する
			bool isScrollUpdate = false;
			foreach (DataGridViewRow row in areaDataGridView.Rows)
			{
				// グループ行
				if (IsGroupRow(row.Index))
				{
					continue;
				}

				// セル情報を探索する
				SmokeExhaustArea area = (SmokeExhaustArea)row.Tag;
				UInt32Collection diffuserIds = cacheDiffusersByAreas.GetDiffuserIds(area.ID);
				// Keys with a nonzero external ID are not diffusers and never match.
				foreach (EntityKey key in selectEntities)
				{
					// 拡張属性が防煙垂れ壁以外
					if (key.ExternalID != 0)
					{
						continue;
					}

					// IDが同じ
					if (diffuserIds.Contains(key.EntityID))
					{
						// 選択対象にする
						row.Cells[colIndexDiffuserSize].Selected = true;

						// 既にカレントセルを設定済み、または防煙垂れ壁寸法セルが非表示のとき
						if (isScrollUpdate == true || row.Cells[colIndexDiffuserSize].Visible == false)
						{
							break;
						}

						// 表示対象にする
						areaDataGridView.CurrentCell = row.Cells[colIndexDiffuserSize];
						isScrollUpdate = true;
						// One matching key is enough to select a row, so the rest of the keys are
						// not checked.
						break;
					}
				}
			}
			isSkipEvent = false;
		}
		

		// -------------------------------------------------
		// その他の処理
		// -------------------------------------------------
		/// <summary>
		/// 指定列の値を指定行から続く行に同一に設定する
		/// </summary>
		private void AutoFill(int columnIndex, int rowIndex, int count, bool forward, ref string commandLines)
		{
			// グループ行は対象外
			DataGridViewCell row;
			int rowNo;
			int i;
			// The source cell's value is copied to count rows after rowIndex when forward is true,
			// otherwise before it: rowIndex 5 and count 3 gives rows 6, 7, 8 forward or 4, 3, 2
			// backward. Group rows in that span are passed over but still use up the count.
			string commandLine = null;
			if (IsGroupRow(rowIndex))
			{
				return;
			}

			// コピー元の値
			object value = areaDataGridView.Rows[rowIndex].Cells[columnIndex].Value;

			// 指定行数分設定する
			i = 0;
			if (0 < count)
			{
				int nowRowNo = rowIndex - 1;
				int endRowNo = rowIndex + 1;
				do
				{
					// 現在行を除いて、下または上に移動していく
					if (forward == true)
					{
						rowNo = endRowNo + i;
					}
					else
					{
						rowNo = nowRowNo;
					}

					// グループ行はスキップする
					if (!IsGroupRow(rowNo))
					{
						row = areaDataGridView.Rows[rowNo].Cells[columnIndex];
						// Columns 9, 6 and the aperture ratio column cast the source value to
						// double, so its cell must hold a boxed double; each changed cell adds its
						// update command to commandLines.
						switch (columnIndex)
						{
						case 9:
							{
								double cellValue = (double)value;
								row.Value = cellValue;
								commandLine = "";
								if (AddUpdateCommandLine(row, ref commandLine))
								{
									commandLines += commandLine;
								}
							}
							break;
						case 6:
							{
								double cellValue = (double)value;
								row.Value = cellValue;
								commandLine = "";
								if (AddUpdateCommandLine(row, ref commandLine))
								{
									commandLines += commandLine;
								}
							}
							break;
						case colIndexApertureRatio: // 開口率
							{
								double apertureRatio = (double)value;
								row.Value = apertureRatio;
								commandLine = "";
								if (AddUpdateCommandLine(row, ref commandLine))
								{
									commandLines += commandLine;
								}
							}
							break;
						case 8: // 防煙垂れ壁有無
							{
								SmokeExhaustArea area = areaDataGridView.Rows[rowNo].Tag as SmokeExhaustArea;
								if (area == null)
								{
									break;
								}

								// 固定式防煙垂れ壁の設置種類設定がある場合は反映しない
								SmokeExhaustFixtureType fixtureType = cacheDiffusersByAreas.GetFixtureType(area.ID);
								// A row whose column-5 room is unresolved, or whose area's fixture
								// type is EdgeWovenWire or Mixied, keeps its own presence setting.
								if (ReferenceSpaceCell_IsEnabledEntity(areaDataGridView.Rows[rowNo].Cells[5]) == false || 
									fixtureType == SmokeExhaustFixtureType.EdgeWovenWire ||
									fixtureType == SmokeExhaustFixtureType.Mixied)
								{
									break;
								}

								// コピー元とコピー先で防煙垂れ壁の有無が同じ場合は何もしない
								bool isEmptyF = false;
								bool orgHasDiffusers = DiffuserCheckCell_GetCellDisplayValue(areaDataGridView.Rows[rowIndex].Cells[8], out isEmptyF);
								bool toHasDiffusers = DiffuserCheckCell_GetCellDisplayValue(areaDataGridView.Rows[rowNo].Cells[8], out isEmptyF);
								// When source and target already agree on presence there is
								// nothing to change.
								if (toHasDiffusers == orgHasDiffusers)
								{
									break;
								}

								// コピー元の有無から防煙垂れ壁幕数を設定する
								int c = (orgHasDiffusers == false) ? 0 : 1;
								// Presence is carried over through the count column: 1 if the
								// source has diffusers, 0 if not; the target's presence cell
								// itself is not assigned here.
								row.OwningRow.Cells[colIndexDiffuserCount].Value = c;

								// 防煙垂れ壁が存在する場合は行操作内容を更新する
								if (orgHasDiffusers == true)
								{
									AutoSelectionDiffuserRow(row.OwningRow);
								}

								// 防煙垂れ壁幕数列
								commandLine = "";
								// Commands for the count, size and aperture ratio cells are
								// appended in that order.
								if (AddUpdateCommandLine(row.OwningRow.Cells[colIndexDiffuserCount], ref commandLine))
								{
									commandLines += commandLine;
								}

								// 防煙垂れ壁寸法列
								if (AddUpdateCommandLine(row.OwningRow.Cells[colIndexDiffuserSize], ref commandLine))
								{
									commandLines += commandLine;
								}

								//開口率列
								if (AddUpdateCommandLine(row.OwningRow.Cells[colIndexApertureRatio], ref commandLine))
								{
									commandLines += commandLine;
								}

							}
							break;
						}
					}
					i++;

					// 次の行
					nowRowNo--;
				} while (i < count);
			}
		}

		// -------------------------------------------------
		// 鉛直区画列関連
		// -------------------------------------------------
		/// <summary>
		/// 鉛直区画 選択操作が可能か判定する
		/// </summary>
		/// <returns></returns>
		private bool ReferenceSpaceCell_IsEnabledEntity(DataGridViewCell cell)
		{
			// 判定する
			bool isEmpty = false;
			// Editing is possible only when the cell's key resolves to a room; the display string
			// itself is unused here.
			string valueString = ReferenceSpaceCell_GetCellDisplayValue(cell, ref isEmpty);
			return (isEmpty == false);
		}

		/// <summary>
		/// 鉛直区画セルに表示名称を取得する
		/// </summary>
		private string ReferenceSpaceCell_GetCellDisplayValue(DataGridViewCell cell, ref bool isEmpty)
		{
			// 初期化する
			isEmpty = true;

			// 取得する
			Zone room;
			// The cell must hold an EntityKey. With no room found, an empty key shows "なし" and a
			// non-empty one that no longer resolves shows the broken-link text.
			EntityKey key = (EntityKey)cell.Value;
			room = document.FindRoom(key);
			if (room == null)
			{
				// 未設定の場合
				if (key.IsEmpty == true)
				{
					return "なし";
				}

				// リンク切れ
				return "なし (リンク切れ)";
			}

			isEmpty = false;
			return room.ZoneName;
		}

		/// <summary>
		/// 室セルの描画を実行する
		/// </summary>
		private void ReferenceSpaceCell_CellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e)
		{
			// DataGridViewセル
			DataGridViewCell cell = sender as DataGridViewCell;
			if (cell == null)
			{
				return;
			}

			// 通常/選択状態の色情報を取得する
			int state = ((int)e.State >> 5) & 1;
			Color textColor = new Color();
			Color backColor = new Color();
			if (state == 1)
			{
				textColor = e.Style.SelectionForeColor;
				backColor = e.Style.SelectionBackColor;
			}
			else
			{
				textColor = e.Style.ForeColor;
				backColor = e.Style.BackColor;
			}

			// 画像/テキストを描画する
			bool isEmpty = false;
			string valueString = ReferenceSpaceCell_GetCellDisplayValue(cell, ref isEmpty);
			Image image;
			if (isEmpty)
			{
				image = null;
			}
			else
			{
				string name = "Cmd.General.RoomCreate";
				// The room icon is drawn only for a resolved room; unset or broken links are drawn
				// as plain text.
				image = Application.SmallImages[name];
			}
			if (image != null)
			{
				Rectangle dbRect = e.Bounds;
				ValleLia.Forms.ControlPaint.DrawImageItem(e.Graphics, image, valueString, e.Style.Font, dbRect, textColor, backColor);
			}
			else
			{
				Rectangle dbRect = e.Bounds;
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, valueString, e.Style.Font, dbRect, textColor, backColor);
			}

			// 処理済みにする
			e.Handled = true;
		}

		/// <summary>
		/// コード補助画像ボタンがクリックされた
		/// </summary>
		private void ReferenceSpaceCell_ImageButtonClicked(object sender, DataGridViewCellEventArgs e)
		{
			// セル情報を取得する
			DataGridViewCell cell = sender as DataGridViewCell;
			if (cell == null)
			{
				return;
			}

			// コマンドを実行する
			uint id = ((SmokeExhaustArea)cell.OwningRow.Tag).ID;
			// The command carries the row's area ID, so ID 12 gives
			// "|SetAutoReferenceSpaceEntityKey:12:".
			string cmd = "|SetAutoReferenceSpaceEntityKey:" + id + ":";
			OnCommand(cmd);
		}

		/// <summary>
		/// 鉛直区画セルのドロップダウンボタンがクリックされた
		/// </summary>
		private void ReferenceSpaceCell_DropDownButtonClicked(object sender, DataGridViewCellEventArgs e)
		{
			// セル情報を取得する
			DataGridViewCell cell = sender as DataGridViewCell;
			if (cell == null)
			{
				return;
			}

			// SmokeExhaustArea情報を取得する
			SmokeExhaustArea area = (SmokeExhaustArea)cell.OwningRow.Tag;

			// 鉛直区画の選択候補を集める
			ValueList items = new ValueList();
			// Each value is "externalId|roomId", later split back into an EntityKey; rooms on
			// other base floors than the area's are left out.
			items.Add("なし", "0|0");
			foreach (Zone room in document.GetRoomList(true))
			{
				if (room.BaseFloorName != area.BaseFloorName)
				{
					continue;
				}
				uint roomId = room.ID;
				uint externalId = room.ExternalID;
				items.Add(room.ZoneName, externalId + "|" + roomId);
			}

			// ドロップダウンを作成する
			Rectangle rect = areaDataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
			System.Drawing.Point pos = new System.Drawing.Point(0, 0);
			// The grid's origin in screen coordinates shifts the cell rectangle from client to
			// screen space for placing the dropdown.
			pos = areaDataGridView.PointToScreen(pos);
			rect.Offset(pos);

			DropDownFormListBox dropDown = new DropDownFormListBox();
			dropDown.Tag = items;
			dropDown.SetDropDownItems("RoomList", items);
			EntityKey key = (EntityKey)cell.Value;
			if (!key.IsEmpty)
			{
				uint roomId = key.EntityID;
				uint externalId = key.ExternalID;
				// The current key is turned back into the same "externalId|roomId" form to
				// preselect its entry.
				dropDown.SelectedIndex = items.get_IndexOfValue(externalId + "|" + roomId);
			}
			else
			{
				dropDown.SelectedIndex = 0;
			}
			dropDown.CalcBounds(rect);
			dropDown.Selected += ReferenceSpaceCell_DropDownSelected;

			// ドロップダウンを起動する
			dropDown.Show(areaDataGridView);
		}

		/// <summary>
		/// 鉛直区画のドロップダウンから項目が選択された
		/// </summary>
		private void ReferenceSpaceCell_DropDownSelected(object sender, SelectedIndexEventArgs e)
		{
			// カレントセル
			DataGridViewCell cell = areaDataGridView.CurrentCell;
			// The target is the grid's current cell when the item is picked, not the cell that
			// opened the dropdown.
			if (cell == null)
			{
				return;
			}

			// キャッシュ
			DropDownFormListBox ddlb = (DropDownFormListBox)sender;
			ValueList items = (ValueList)ddlb.Tag;

			// 選択位置の値を取得する
			if (e.Index >= 0 && e.Index < items.Count)
			{
				SmokeExhaustArea area = (SmokeExhaustArea)cell.OwningRow.Tag;
				// The stored value splits into [externalId, roomId], matching the order the
				// dropdown list was built with.
				uint[] values = StringConvert.SplitToUInt32(items[e.Index].Value, '|');
				EntityKey key = new EntityKey(values[0], values[1]);
				cell.Value = key;
				// The row is repainted so the custom painting shows the new room name and icon.
				areaDataGridView.InvalidateRow(cell.OwningRow.Index);

				// 更新コマンドを実行する
				string commandLine = "";
				// Unlike AutoFill, which collects command lines for its caller, this change is
				// sent as a command at once.
				if (AddUpdateCommandLine(cell, ref commandLine))
				{
					OnCommand(commandLine);
				}
			}
		}

		// -------------------------------------------------
		// 面積算定室列関連
		// -------------------------------------------------
		/// <summary>
		/// 面積算定室セルに表示名称を取得する
		/// </summary>
		private string AreaNameCell_GetCellDisplayValue(DataGridViewCell cell, out bool isAutoValue)
		{
			// 初期化する
			isAutoValue = false;

			// 設定済みの場合
			string value = cell.Value as string;
			// A stored non-empty name wins; otherwise the area's own Name is shown and isAutoValue
			// is set to true.
			if (!String.IsNullOrEmpty(value))
			{
				return value;
			}

			// 自動取得
			isAutoValue = true;
			return ((SmokeExhaustArea)cell.OwningRow.Tag).Name;
		}
	}
}
