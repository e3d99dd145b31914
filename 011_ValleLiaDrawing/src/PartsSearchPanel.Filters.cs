/*
 * Turns check-box states into row-filter strings for the parts grid and into matching yes/no tests
 * for drawing single items. It re-selects grid rows after each refilter, keeps a key history of up
 * to twenty entries in Application.Parameters, and sends selection and condition changes to
 * Document as pipe-delimited command strings. The filter-string builders and the IsDrawFilter*
 * methods apply the same check-box rules, one to the grid and one per item. Programmatic selection
 * changes are wrapped in the shared init flag. cacheSelectedRows is emptied and rebuilt by the
 * filter methods, and the Shift, Ctrl and single-click selection helpers then read it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Drawing;

/// <summary>
/// 工事申請単位の部材チェック結果を表示
/// </summary>
public partial class PartsSearchPanel : UserControl
{
	/// <summary>
	/// True as soon as any row's column 1 holds a SearchItemOfFireCompartmentCheck whose
	/// UpdaterRbberCreateItemsInIdle is true; an empty table gives false.
	/// </summary>
	public bool IsUpdateSearchItemOfFireCompartmentChecksInIdle
	{
		get
		{
			for (var i = 0; i < dataTable.Rows.Count; i += 1)
			{
				var row = dataTable.Rows[i];
				if (row![1] is SearchItemOfFireCompartmentCheck { UpdaterRbberCreateItemsInIdle: true }) return true;
			}
			// Keeps this control reachable until the scan ends; the same call closes most methods
			// below.
			GC.KeepAlive(this);
			return false;
		}
	}

	public BeamPenetrationArea BeamPenetrationAreaSetting => beamPenetrationAreaSetting;
	public bool IsBeamBaseBoxsDisp => isBeamBaseBoxsDisp;

	/// <summary>
	/// Reads the check box at call time, so the value follows the UI rather than the last applied
	/// filter.
	/// </summary>
	public bool IsCheckedPenetrationNg
	{
		get
		{
			var result = checkBoxPenetrationNg.Checked;
			GC.KeepAlive(this);
			return result;
		}
	}

	public bool IsCheckedPenetrationUnconfirmed
	{
		get
		{
			var result = checkBoxPenetrationUnconfirmed.Checked;
			GC.KeepAlive(this);
			return result;
		}
	}

	#region Key history 関連

	/// <summary>
	/// Rebuilds the drop-down from stored ".Key.0" onward, reading at most 20 keys whatever
	/// ".Count" says; e.g. a stored Count of 25 reads keys 0 to 19.
	/// </summary>
	private void AcquireKeyHistory()
	{
		valueBoxKey.Items.Clear();
		var count = Application.Parameters.GetInt32(nameof(PartsSearchPanel) + ".Count", 0);
		for (var i = 0; i < count && i < 20; i += 1)
		{
			var defaultValue = "";
			var key = Application.Parameters.GetString(nameof(PartsSearchPanel) + ".Key." + i, defaultValue);
			// Empty or missing keys are skipped without ending the loop, so a gap shortens the
			// list instead of truncating it.
			if (!string.IsNullOrEmpty(key)) valueBoxKey.Items.Add((object)key);
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Writes back the first min(count, 20) items and the clamped count, which is exactly the range
	/// AcquireKeyHistory reads; with no items only Count=0 is written, and stored keys beyond the
	/// count are left but never read.
	/// </summary>
	private void UpdateKeyHistory()
	{
		var count = valueBoxKey.Items.Count;
		if (count > 20) count = 20;
		if (0 < count)
		{
			var index = 0;
			do
			{
				Application.Parameters.set_String(nameof(PartsSearchPanel) + ".Key." + index, valueBoxKey.Items[index]!.ToString()!);
				index += 1;
			} while (index < count);
		}
		Application.Parameters.set_Int32(nameof(PartsSearchPanel) + ".Count", count);
		GC.KeepAlive(this);
	}
	#endregion

	/// <summary>
	/// Cancels the running operation first, then selects the entities of every
	/// SearchItemOfDrawingsComparison in items; other item types are ignored, and null or empty
	/// input only cancels.
	/// </summary>
	private void SetSelectEntities(SearchItem[]? items)
	{
		Document.OnCommand("Cmd.Operation.Cancel");

		if (null != items && 0 != items.Length)
		{
			// Before entities are sent for Before or Both; with Both, every item's before entities
			// are all sent before any after entity in the second switch.
			switch (visibleComparisonType)
			{
				case SearchItemOfDrawingsComparison.ComparisonTypes.Before:
				case SearchItemOfDrawingsComparison.ComparisonTypes.Both:
					{
						for (var i = 0; i < items.Length; i += 1)
						{
							if (items[i] is SearchItemOfDrawingsComparison item)
							{
								var e = item.BeforeEntityIDs.List.GetEnumerator();
								if (e.MoveNext())
								{
									do
									{
										var keyValue = e.Current;
										var externalId = keyValue.Value;
										var entityId = keyValue.Key;
										// The pair key is the entity ID and the value the external
										// ID, so the command carries "entityId,externalId" in that
										// order.
										Document.OnCommand("Cmd.Operation.SelectID|" + entityId + "," + externalId);
									} while (e.MoveNext());
								}
							}
						}
					}
					break;
			}
			switch (visibleComparisonType)
			{
				case SearchItemOfDrawingsComparison.ComparisonTypes.After:
				case SearchItemOfDrawingsComparison.ComparisonTypes.Both:
					{
						for (var i = 0; i < items.Length; i += 1)
						{
							if (items[i] is SearchItemOfDrawingsComparison item)
							{
								var e = item.AfterEntityIDs.List.GetEnumerator();
								if (e.MoveNext())
								{
									do
									{
										var keyValue = e.Current;
										var externalId = keyValue.Value;
										var entityId = keyValue.Key;
										Document.OnCommand("Cmd.Operation.SelectID|" + entityId + "," + externalId);
									} while (e.MoveNext());
								}
							}
						}
					}
					break;
			}
		}
		GC.KeepAlive(this);
	}

	#region 図面こ異動再実行 関連.

	/// <summary>
	/// 図面こ異動再実行用の設定値取得
	/// </summary>
	private void AcquireDrawingsComparison()
	{
		// イベントを無視するフラグを有効にする.
		init = true;
		// Each setting defaults to true, and the comparison type to Both, when nothing has been
		// stored.
		checkBoxAdd.Checked = Application.Parameters.GetBoolean(nameof(PartsSearchPanel) + ".CheckDrawingsComparisonAdd", true);
		checkBoxEdit.Checked = Application.Parameters.GetBoolean(nameof(PartsSearchPanel) + ".CheckDrawingsComparisonEdit", true);
		checkBoxDelete.Checked = Application.Parameters.GetBoolean(nameof(PartsSearchPanel) + ".CheckDrawingsComparisonDelete", true);
		visibleComparisonType = Application.Parameters.GetEnum(nameof(PartsSearchPanel) + ".VisibleComparisonType", SearchItemOfDrawingsComparison.ComparisonTypes.Both);
		init = false;
	}
	/// <summary>
	/// 図面異動再実行
	/// </summary>
	private void CallDrawingsComparison()
	{
		// Settings are reloaded before the comparison runs so that the handler called next sees
		// current check-box states.
		AcquireDrawingsComparison();
		Document.OnCommand("Cmd.Drawing.DrawingsComparison|" + true);
		// Calls the check-box handler directly with null event args to reapply the display after
		// the comparison.
		checkBoxDrawingsComparison_CheckedChanged(this, null);
		Document.SetRedrawLayout();
		Document.RedrawShading();
		GC.KeepAlive(this);
	}
	#endregion

	#region 図面check / 部材検索 関連.

	/// <summary>
	/// スリーブチェック結果のフィルタ文字列取得
	/// </summary>
	private string GetSleeveCheckBoxFilter()
	{
		// None rows always pass; each check box appends "OR DataType='…'" clauses. E.g. Beam and
		// NG checked with Unconfirmed unchecked gives None, BeamUnconfirmedNg and BeamComfirmedNg;
		// with NG unchecked and Unconfirmed checked it gives None, BeamUnconfirmed and
		// BeamUnconfirmedNg.
		var ops = "DataType='" + SearchItemOfSleeveCheck.FilterTypes.None + "'";
		if (checkBoxBeam.Checked)
		{
			if (checkBoxNg.Checked)
			{
				ops += "OR DataType='" + SearchItemOfSleeveCheck.FilterTypes.BeamUnconfirmedNg + "'";
				if (checkBoxUnconfirmed.Checked == false) ops += "OR DataType='" + SearchItemOfSleeveCheck.FilterTypes.BeamComfirmedNg + "'";
			}
			else
			{
				ops += "OR DataType='" + SearchItemOfSleeveCheck.FilterTypes.BeamUnconfirmed + "'";
				ops += "OR DataType='" + SearchItemOfSleeveCheck.FilterTypes.BeamUnconfirmedNg + "'";
				if (checkBoxUnconfirmed.Checked == false)
				{
					ops += "OR DataType='" + SearchItemOfSleeveCheck.FilterTypes.BeamComfirmed + "'";
					ops += "OR DataType='" + SearchItemOfSleeveCheck.FilterTypes.BeamComfirmedNg + "'";
				}
			}
		}
		// Polymesh adds the General3D types by the same rules as the beam block, so both blocks
		// can apply together.
		if (checkBoxPolymesh.Checked)
		{
			if (checkBoxNg.Checked)
			{
				ops += "OR DataType='" + SearchItemOfSleeveCheck.FilterTypes.General3DUnconfirmedNg + "'";
				if (checkBoxUnconfirmed.Checked == false) ops += "OR DataType='" + SearchItemOfSleeveCheck.FilterTypes.General3DComfirmedNg + "'";
			}
			else
			{
				ops += "OR DataType='" + SearchItemOfSleeveCheck.FilterTypes.General3DUnconfirmed + "'";
				ops += "OR DataType='" + SearchItemOfSleeveCheck.FilterTypes.General3DUnconfirmedNg + "'";
				if (checkBoxUnconfirmed.Checked == false)
				{
					ops += "OR DataType='" + SearchItemOfSleeveCheck.FilterTypes.General3DComfirmed + "'";
					ops += "OR DataType='" + SearchItemOfSleeveCheck.FilterTypes.General3DComfirmedNg + "'";
				}
			}
		}
		GC.KeepAlive(this);
		return ops;
	}
	/// <summary>
	/// 図面のフィルタ判定
	/// </summary>
	private bool IsDrawFilterSleeveCheckItem(SearchItemOfSleeveCheck.FilterTypes filterType)
	{
		// Mirrors GetSleeveCheckBoxFilter for one item, except that None falls through to false.
		// E.g. Beam, NG and Unconfirmed checked with BeamComfirmedNg gives false.
		if (checkBoxBeam.Checked)
		{
			if (checkBoxNg.Checked)
			{
				if (SearchItemOfSleeveCheck.FilterTypes.BeamUnconfirmedNg == filterType)
				{
					GC.KeepAlive(this);
					return true;
				}
				if (SearchItemOfSleeveCheck.FilterTypes.BeamComfirmedNg == filterType)
				{
					if (checkBoxUnconfirmed.Checked)
					{
						GC.KeepAlive(this);
						return false;
					}
					return true;
				}
			}
			else
			{
				if (SearchItemOfSleeveCheck.FilterTypes.BeamUnconfirmed == filterType || SearchItemOfSleeveCheck.FilterTypes.BeamUnconfirmedNg == filterType)
				{
					return true;
				}
				if (SearchItemOfSleeveCheck.FilterTypes.BeamComfirmed == filterType || SearchItemOfSleeveCheck.FilterTypes.BeamComfirmedNg == filterType)
				{
					if (checkBoxUnconfirmed.Checked)
					{
						GC.KeepAlive(this);
						return false;
					}
					return true;
				}
			}
		}
		// A General3D type unmatched by the beam block reaches here, so the beam and polymesh
		// checks combine like the OR clauses.
		if (checkBoxPolymesh.Checked)
		{
			if (checkBoxNg.Checked)
			{
				if (SearchItemOfSleeveCheck.FilterTypes.General3DUnconfirmedNg == filterType)
				{
					GC.KeepAlive(this);
					return true;
				}
				if (SearchItemOfSleeveCheck.FilterTypes.General3DComfirmedNg == filterType)
				{
					if (checkBoxUnconfirmed.Checked)
					{
						GC.KeepAlive(this);
						return false;
					}
					return true;
				}
			}
			else
			{
				if (SearchItemOfSleeveCheck.FilterTypes.General3DUnconfirmed == filterType || SearchItemOfSleeveCheck.FilterTypes.General3DUnconfirmedNg == filterType)
				{
					return true;
				}
				if (SearchItemOfSleeveCheck.FilterTypes.General3DComfirmed == filterType || SearchItemOfSleeveCheck.FilterTypes.General3DComfirmedNg == filterType)
				{
					if (checkBoxUnconfirmed.Checked)
					{
						GC.KeepAlive(this);
						return false;
					}
					return true;
				}
			}
		}

		return false;
	}
	/// <summary>
	/// スリーブチェック結果のフィルタ
	/// </summary>
	private List<SearchItem> SetSleeveCheckFilter(List<string> cacheSelectedIDs)
	{
		// Setting bindingSource.Filter changes which rows the grid shows. Selections are then
		// rebuilt only among the rows still visible.
		var sleeve = GetSleeveCheckBoxFilter();

		bindingSource.Filter = sleeve;

		// Every selected row is deselected and its entity colour reset before the cache is
		// cleared, so no stale highlight outlives the filter.
		foreach (DataGridViewRow? row in dataGridViewParts.SelectedRows)
		{
			var item = row!.Cells[1].Value as SearchItemOfSleeveCheck;
			if (null != item) SetEntityFixColor(item, false);
			row.Selected = false;
		}
		cacheSelectedRows.Clear();

		var result = new List<SearchItem>();
		foreach (DataGridViewRow row in dataGridViewParts.Rows)
		{
			var item = row.Cells[1].Value as SearchItemOfSleeveCheck;
			if (null != item)
			{
				// The key is "ExternalID.ID", e.g. 3 and 15 give "3.15"; cacheSelectedIDs must use
				// the same format to match.
				var key = item.ExternalID + "." + item.ID;
				if (cacheSelectedIDs.Contains(key))
				{
					row.Selected = true;
					SetEntityFixColor(item, true);
					result.Add(item);
					cacheSelectedRows.Add(row);
				}
			}
		}

		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// 防火区画部材情報のフィルタ文字列取得
	/// </summary>
	private string GetFireCompartmentCheckBoxFilter()
	{
		// Same scheme as the sleeve filter with the penetration check boxes: None always passes,
		// NG limits the filter to NG types, and Unconfirmed drops the confirmed types.
		var ops = "DataType='" + SearchItemOfFireCompartmentCheck.FilterTypes.None + "'";
		if (checkBoxPenetrationNg.Checked)
		{
			ops += "OR DataType='" + SearchItemOfFireCompartmentCheck.FilterTypes.PenetrationUnconfirmedNg + "'";
			if (checkBoxPenetrationUnconfirmed.Checked == false) ops += "OR DataType='" + SearchItemOfFireCompartmentCheck.FilterTypes.PenetrationComfirmedNg + "'";
		}
		else
		{
			ops += "OR DataType='" + SearchItemOfFireCompartmentCheck.FilterTypes.PenetrationUnconfirmed + "'";
			ops += "OR DataType='" + SearchItemOfFireCompartmentCheck.FilterTypes.PenetrationUnconfirmedNg + "'";
			if (checkBoxPenetrationUnconfirmed.Checked == false)
			{
				ops += "OR DataType='" + SearchItemOfFireCompartmentCheck.FilterTypes.PenetrationComfirmed + "'";
				ops += "OR DataType='" + SearchItemOfFireCompartmentCheck.FilterTypes.PenetrationComfirmedNg + "'";
			}
		}
		GC.KeepAlive(this);
		return ops;
	}
	/// <summary>
	/// 図面のフィルタ判定
	/// </summary>
	private bool IsDrawFilterFireCompartmentCheckItem(SearchItemOfFireCompartmentCheck.FilterTypes filterType)
	{
		{
			// Per-item mirror of GetFireCompartmentCheckBoxFilter; None and unlisted types return
			// false.
			if (checkBoxPenetrationNg.Checked)
			{
				if (SearchItemOfFireCompartmentCheck.FilterTypes.PenetrationUnconfirmedNg == filterType)
				{
					GC.KeepAlive(this);
					return true;
				}
				if (SearchItemOfFireCompartmentCheck.FilterTypes.PenetrationComfirmedNg == filterType)
				{
					if (checkBoxPenetrationUnconfirmed.Checked)
					{
						GC.KeepAlive(this);
						return false;
					}
					return true;
				}
			}
			else
			{
				if (SearchItemOfFireCompartmentCheck.FilterTypes.PenetrationUnconfirmed == filterType || SearchItemOfFireCompartmentCheck.FilterTypes.PenetrationUnconfirmedNg == filterType)
				{
					return true;
				}
				if (SearchItemOfFireCompartmentCheck.FilterTypes.PenetrationComfirmed == filterType || SearchItemOfFireCompartmentCheck.FilterTypes.PenetrationComfirmedNg == filterType)
				{
					if (checkBoxPenetrationUnconfirmed.Checked)
					{
						GC.KeepAlive(this);
						return false;
					}
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// 特定防火設備貫通チェック結果のフィルタ
	/// </summary>
	private List<SearchItem> SetFireCompartmentCheckFilter(List<Tuple<EntityKey, EntityKey>> cacheSelectedItem)
	{
		// Refilters, deselects and then reselects exactly as SetSleeveCheckFilter does, but
		// matches rows by fire compartment and crossing entity.
		var fireCompartment = GetFireCompartmentCheckBoxFilter();

		bindingSource.Filter = fireCompartment;

		foreach (DataGridViewRow? row in dataGridViewParts.SelectedRows)
		{
			var item = row!.Cells[1].Value as SearchItemOfFireCompartmentCheck;
			if (null != item) SetEntityFixColor(item, false);
			row.Selected = false;
		}
		cacheSelectedRows.Clear();

		var result = new List<SearchItem>();
		foreach (DataGridViewRow row in dataGridViewParts.Rows)
		{
			var item = row.Cells[1].Value as SearchItemOfFireCompartmentCheck;
			if (null != item)
			{
				// Tuple compares its components with Equals, so a match depends on EntityKey
				// equality rather than on reference identity.
				var key = new Tuple<EntityKey, EntityKey>(item.FireCompartmentID, item.CrossEntityID);
				if (cacheSelectedItem.Contains(key))
				{
					row.Selected = true;
					SetEntityFixColor(item, true);
					result.Add(item);
					cacheSelectedRows.Add(row);
				}
			}
		}

		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Comfirmed is toggled locally only when ExternalID is nonzero, but the command is sent either
	/// way as "BeamConditionChange|externalId|id".
	/// </summary>
	private void CommandBeamCondition(SearchItemOfSleeveCheck item)
	{
		if (0 != item.ExternalID) item.Comfirmed = !item.Comfirmed;
		Document.OnCommand("Cmd.Drawing.PartsSearch.BeamConditionChange|" + item.ExternalID + "|" + item.ID);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Same toggle rule as CommandBeamCondition; the command also carries the fire compartment's
	/// ExternalID and EntityID as the fourth and fifth fields.
	/// </summary>
	private void CommandFireCompartmentCondition(SearchItemOfFireCompartmentCheck item)
	{
		if (0 != item.ExternalID) item.Comfirmed = !item.Comfirmed;
		Document.OnCommand("Cmd.Drawing.PartsSearch.FireCompartmentConditionChange|"
							+ item.ExternalID + "|"
							+ item.ID + "|"
							+ item.FireCompartmentID.ExternalID + "|"
							+ item.FireCompartmentID.EntityID);
		GC.KeepAlive(this);
	}

	#endregion

	#region イベント関連.

	/// <summary>
	/// Starts from DataType = '' so only empty types pass by default. OK adds 'None' and NG adds
	/// 'Unconnected'. The warning sub-boxes count only while the warning box is checked, e.g.
	/// Warning with Size gives "DataType = ''OR DataType like '%Size%'".
	/// </summary>
	private string GetConnectInspectFilter()
	{
		var filter = "DataType = ''";
		if (checkBoxConnectInspectOk.Checked) filter += "OR DataType = 'None'";
		if (checkBoxConnectInspectNg.Checked) filter += "OR DataType = 'Unconnected'";
		if (checkBoxConnectInspectWarning.Checked)
		{
			if (checkBoxConnectInspectPosition.Checked) filter += "OR DataType like '%Position%'";
			if (checkBoxConnectInspectPurpuse.Checked) filter += "OR DataType like '%Purpose%'";
			if (checkBoxConnectInspectSize.Checked) filter += "OR DataType like '%Size%'";
			// LIKE with wildcards lets a DataType that names several findings match any one of
			// them.
			if (checkBoxConnectInspectParts.Checked) filter += "OR DataType like '%PartsSubSet%' OR DataType like '%Proxy%' OR DataType like '%CellDepth%'";
		}
		GC.KeepAlive(this);
		return filter;
	}

	/// <summary>
	/// Shift キー押下時の行選択
	/// </summary>
	private void SelectItemsWithShiftKey(int startRowIndex, int endRowIndex, bool withCtrlKey)
	{
		// 降順、昇順に関係なく, 下位行から上位行を処理する為に入れ替える.
		if (endRowIndex < startRowIndex) Calc.Swap(ref startRowIndex, ref endRowIndex);

		// Works on a copy so the cache stays intact. Rows in the range are removed from the copy,
		// leaving the previously selected rows outside it, e.g. start 7 and end 3 cover rows 3 to
		// 7.
		var cacheRows = new List<DataGridViewRow>(cacheSelectedRows);

		// Selection events are held back during the loop; one SelectionChanged call at the end
		// handles the whole range.
		init = true;
		for (var i = startRowIndex; i <= endRowIndex; i += 1)
		{
			var row = dataGridViewParts.Rows[i];
			cacheRows.Remove(row);
			row.Selected = true;
		}
		if (!withCtrlKey)
		{
			foreach (var row in cacheRows)
			{
				row.Selected = false;
			}
		}
		init = false;
		dataGridViewParts_SelectionChanged(this, null);
	}
	/// <summary>
	/// Ctrl キー押下時の行選択
	/// </summary>
	private void SelectItemsWithCtrlKey(int rowIndex)
	{
		// Toggles the clicked row and remembers the result. After CurrentCell moves, the other
		// cached rows are reselected and the remembered state is reapplied.
		dataGridViewParts.Rows[rowIndex].Selected = !dataGridViewParts.Rows[rowIndex].Selected;
		var isSelected = dataGridViewParts.Rows[rowIndex].Selected;
		init = true;
		dataGridViewParts.CurrentCell = dataGridViewParts.Rows[rowIndex].Cells[0];
		foreach (var row in cacheSelectedRows)
		{
			if (row.Index != rowIndex) row.Selected = true;
		}
		dataGridViewParts.Rows[rowIndex].Selected = isSelected;
		init = false;
	}
	/// <summary>
	/// 通常の選択
	/// </summary>
	private void SelectOneItemOnItemColumn(int rowIndex)
	{
		// Moves the current cell to column 1 of the clicked row before deselecting the other
		// cached rows under init.
		dataGridViewParts.CurrentCell = dataGridViewParts.Rows[rowIndex].Cells[1];

		// 先行選択された行のフラグを落とす.
		init = true;
		foreach (var row in cacheSelectedRows)
		{
			if (row.Index != rowIndex) row.Selected = false;
		}
		init = false;
		// dataGridViewParts の SelectionChanged イベントの処理で, SelectOneItemOnItemColumn 関数が実行されてしまうので
		// ここで全ての行の選択フラグを落としてしまったら, dataGridViewParts の SelectionChanged イベント処理が実行されない
		// もともと選択状態だった行の選択フラグを, 落としてしまったら片方向で止まってしまうので, SelectionChanged イベント
		// を発行するために, いったん選択フラグを復元する.
		// 選択されていない場合は選択して, SelectionChanged イベント発行.
		if (!dataGridViewParts.Rows[rowIndex].Selected) dataGridViewParts.Rows[rowIndex].Selected = true;
		// 選択され場合は, 複数行が選択状態だったかをチェック.
		else if (2 <= cacheSelectedRows.Count) dataGridViewParts_SelectionChanged(this, null); // 再改修時に未考慮の部分があったため, SelectionChanged 再発行でイベント漏れをカバー
	}
	#endregion

	#region シェーディング表示モード判定.
	/// <summary>
	/// 影 画面で利用する MODE なのかを判定.
	/// </summary>
	public bool IsShadingSceneMode()
	{
		bool result;
		// True only when the key box value equals this literal exactly.
		var shadingScene = "[CG Scene]";
		result = valueBoxKey.Value == shadingScene;
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// 影 画面で範囲情報のみの表示設定になっているかを判定する.
	/// </summary>
	public bool IsShadingPartsOutlineMode()
	{
		bool result;
		// Same exact comparison as IsShadingSceneMode against a different literal.
		var shadingScene = "[CG Parts]";
		result = valueBoxKey.Value == shadingScene;
		GC.KeepAlive(this);
		return result;
	}
	#endregion
}
