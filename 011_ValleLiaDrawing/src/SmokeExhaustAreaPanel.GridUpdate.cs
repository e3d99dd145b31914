/*
 * Builds and reads the smoke exhaust area grid. InitializeColumns creates fifteen columns, and
 * UpdateDataGridView refills the rows from the document: a header row for each area group, then
 * one row for each area in that group, ordered floor by floor. Header rows carry a RowGroupTag and
 * area rows carry their SmokeExhaustArea in Tag. The selection properties tell the two kinds apart
 * through IsGroupRow and read those tags. While rows are rebuilt or selection is cleared,
 * isSkipEvent is set, and UpdateDataGridView calls AreaDataGridView_SelectionChanged itself once
 * the flag is reset.
 */
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 排煙エリア配置確認パネルコントロールクラス
	/// </summary>
	public partial class SmokeExhaustAreaPanel : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// 選択可能な先頭の位置にある選択エリアグループ行
		/// </summary>
		private DataGridViewRow SelectedAreaGroupRow
		{
			// Ignores area rows and returns the one group row that has selected cells, or null if
			// none does. It also returns null when selected cells sit in two different group rows.
			// For example, cells in group row 0 and area row 3 give row 0, while cells in group
			// rows 0 and 5 give null.
			get
			{
				DataGridViewRow row = null;
				foreach( DataGridViewCell cell in areaDataGridView.SelectedCells)
				{
					if( ! IsGroupRow( cell.RowIndex))
						continue;
					if( row != null && row.Index != cell.RowIndex)
						return null;
					row = cell.OwningRow;
				}

				return row;
			}
		}
		/// <summary>
		/// 選択した複数の選択エリア行
		/// </summary>
		private DataGridViewRow[] SelectedAreaRows
		{
			get
			{
				// Several selected cells in the same area row would add that row more than once,
				// so the area ID tracks which rows are already taken; rows come out in the order
				// SelectedCells enumerates them.
				List<DataGridViewRow> rows = new List<DataGridViewRow>();
				ValleLia.Tools.UInt32Collection areaIDs = new Tools.UInt32Collection();
				foreach( DataGridViewCell cell in areaDataGridView.SelectedCells)
				{
					if( IsGroupRow( cell.RowIndex))
						continue;
					uint id = ((SmokeExhaustArea)cell.OwningRow.Tag).ID;
					if( ! areaIDs.Contains( id))
					{
						areaIDs.Add( id);
						rows.Add( cell.OwningRow);
					}
				}
				return rows.ToArray();
			}
		}

		/// <summary>
		/// 選択したエリア情報のリスト
		/// </summary>
		private Tools.UInt32Collection SelectedSmokeExhaustAreaIDs
		{
			get
			{
				// Same filtering and ID de-duplication as SelectedAreaRows, but only the IDs are
				// kept; an empty or header-only selection yields an empty collection.
				Tools.UInt32Collection ids = new Tools.UInt32Collection();

				foreach( DataGridViewCell cell in areaDataGridView.SelectedCells)
				{
					if( IsGroupRow( cell.RowIndex))
						continue;
					uint id = ((SmokeExhaustArea)cell.OwningRow.Tag).ID;
					if( ! ids.Contains( id))
						ids.Add( id);
				}
				return ids;
			}
		}

		/// <summary>
		/// 選択したエリアのグループ情報ID
		/// </summary>
		private uint SelectedSmokeExhaustAreaGroupID
		{
			get
			{
				// A selected group row takes priority; otherwise the group of the first selected
				// area still found in document.SmokeExhaustAreas is used, and 0 is returned when
				// neither exists. SelectedAreaGroupRow is recomputed from the selection on each
				// access.
				uint groupID = 0u;
				if( SelectedAreaGroupRow != null)
					groupID = ((RowGroupTag)SelectedAreaGroupRow.Tag).GroupID;
				else
				{
					foreach( uint areaID in SelectedSmokeExhaustAreaIDs)
					{
						SmokeExhaustArea area = document.SmokeExhaustAreas[ areaID];
						if( area != null)
						{
							groupID = area.GroupID;
							break;
						}
					}
				}
				return groupID;
			}
		}

		protected override void OnParentChanged( EventArgs e)
		{
			// Hooks VisibleChanged on the new parent and keeps the handler in eventBak; base is
			// called afterwards, so ParentChanged subscribers run after the hook is in place.
			if( Parent != null)
			{
				EventHandler handler = new EventHandler( VisibleChanged);
				eventBak = handler;
				Parent.VisibleChanged += handler;
			}
			base.OnParentChanged( e);
		}

		/// <summary>
		/// 親コントロールの表示状態が変わったとき
		/// </summary>
		/// <param name="sender">イベントソース</param>
		/// <param name="e">イベント引数</param>
		private void VisibleChanged( object sender, EventArgs e)
		{
			// Does nothing until isInitialized is set. Selection and the current cell are cleared
			// with isSkipEvent raised, so the grid's selection handlers ignore the change, and
			// then the selection rubber is hidden.
			if( Parent != null && isInitialized)
			{
				// gridviewの選択状態を表示させるために一度クリアする
				isSkipEvent = true;
				areaDataGridView.ClearSelection();
				areaDataGridView.CurrentCell = null;
				isSkipEvent = false;

				HideSelectRubber();
			}
		}

		/// <summary>
		/// 排煙エリアリストのデータビューを更新する
		/// </summary>
		private void UpdateDataGridView()
		{
			List<string> floorNames;
			// Raised for the whole rebuild so that Rows.Clear and Rows.Add do not run the
			// selection handlers against half-built rows; it is lowered again just before the
			// handler is called explicitly at the end.
			isSkipEvent = true;

			areaDataGridView.Rows.Clear();

			// Each group produces one header row followed by its area rows, so a group with no
			// areas still shows as a bare header.
			foreach( SmokeExhaustAreaGroup group in document.SmokeExhaustAreaSetting.GetSortedAreaGroups( true))
			{
				int rowIndex = areaDataGridView.Rows.Add();
				DataGridViewRow row = areaDataGridView.Rows[ rowIndex];
				row.DefaultCellStyle.BackColor = Color.FromKnownColor( KnownColor.AliceBlue);
				row.Cells[0].Value = group.ID;
				// Every header cell is blanked, made read-only and stripped of buttons before the
				// label is written, so column 0 ends up with the text set below.
				foreach( DataGridViewCell cell in row.Cells)
				{
					DataGridViewCustomTextCell customCell = (DataGridViewCustomTextCell)cell;
					customCell.Value = "";
					customCell.ReadOnly = true;
					customCell.ShowDropDownButton = false;
					customCell.ShowImageButton = false;
					customCell.ShowTextButton = false;
				}
				// The label is the group name with the fan code appended in brackets when one
				// exists, e.g. name "A" and code "F1" give "A [F1]".
				string text = group.Name;
				// 系統名は表示だけなので、セルに設定しない
				if( ! string.IsNullOrEmpty( group.FanCode))
					text += " [" + group.FanCode + "]";
				row.Cells[0].Value = text;
				// Column 1 of a header row holds rowGroupBarFloorName instead of a real floor
				// name.
				row.Cells[1].Value = rowGroupBarFloorName;

				RowGroupTag tag = new RowGroupTag(group.ID);
				// The collapsed state is restored from a per-group settings key ending in the
				// group ID, defaulting to expanded when the key is absent.
				tag.IsCollapsed = document.Settings.GetBoolean( "Drawing.SmokeExhaustAreaPanel.GroupCollapsed." + group.ID, false);
				row.Tag = tag;

				// The floor order is rebuilt for every group: floors from FloorHeightSetting in
				// reverse list order come first, then any base floor names used by areas but
				// missing from that setting.
				floorNames = new List<string>();
				HashSet<string> hashFloorSet = new HashSet<string>();
				foreach( FloorHeightSetting.FloorData data in document.FloorHeightSetting.GetReverseList())
				{
					floorNames.Add( data.Name);
					hashFloorSet.Add( data.Name);
				}
				List<string> unknownFloorNames = new List<string>();
				// The hash set makes each unknown floor name appear once even when many areas
				// share it, and stops names that are already configured from being added again.
				foreach( SmokeExhaustArea area in document.SmokeExhaustAreas)
				{
					if( hashFloorSet.Contains( area.BaseFloorName))
						continue;
					unknownFloorNames.Add( area.BaseFloorName);
					hashFloorSet.Add( area.BaseFloorName);
				}
				// Only the unknown names are sorted; the configured floors keep the order
				// FloorHeightSetting gives.
				unknownFloorNames.Sort( UpdateDataGridView_CompareUnknownFloorName);
				floorNames.AddRange( unknownFloorNames);

				// Areas are fetched by group and floor, so the rows under each header follow the
				// floor order built above, and floors with no areas in this group add no rows.
				foreach( string floorName in floorNames)
				{
					foreach( SmokeExhaustArea area in document.SmokeExhaustAreas.GetAreasInGroupByBaseFloorName( group.ID, floorName))
					{
						rowIndex = areaDataGridView.Rows.Add();
						DataGridViewRow areaRow = areaDataGridView.Rows[ rowIndex];

						// SetCells prepares the new row before values are written; Tag then links
						// the row to its area, which the selection properties read back.
						SetCells( areaRow);

						areaRow.Tag = area;

						// グループ名
						areaRow.Cells[0].Value = group.Name;
						// フロア名
						areaRow.Cells[1].Value = floorName;
						// エリア名
						areaRow.Cells[2].Value = area.OriginalName;
						// 参照先スペース
						areaRow.Cells[5].Value = area.ReferenceSpaceEntityKey;
						// 床面積
						areaRow.Cells[6].Value = area.OriginalAreaSize;
						// 排煙風量
						areaRow.Cells[7].Value = "";
						// 排煙口設置
						areaRow.Cells[8].Value = false;
						// 排煙口設置数
						areaRow.Cells[colIndexDiffuserCount].Value = -1;
						// 排煙風速
						areaRow.Cells[9].Value = area.PassingAirSpeed;
						// 必要開口面積
						areaRow.Cells[colIndexRequiredApertureArea].Value = "";
						// 開口率
						areaRow.Cells[colIndexApertureRatio].Value = -1.0;
						// 排煙口寸法
						areaRow.Cells[colIndexDiffuserSize].Value = null;
						// 有効開口面積
						areaRow.Cells[colIndexOutletApertureArea].Value = "";

						// The cached fixture type, together with whether the referenced space cell
						// is valid, decides which cells below are shown as not editable.
						SmokeExhaustFixtureType fixtureType = cacheDiffusersByAreas.GetFixtureType( area.ID);

						bool isEnabledMatchSmokeExhaustIDs = ReferenceSpaceCell_IsEnabledEntity( areaRow.Cells[5]);
						// The install cell loses its drop-down when the reference space is not
						// valid or the fixture type is EdgeWovenWire or Mixied.
						if( ! isEnabledMatchSmokeExhaustIDs || fixtureType == SmokeExhaustFixtureType.EdgeWovenWire || fixtureType == SmokeExhaustFixtureType.Mixied)
						{
							// 排煙口設置セルは変更不可にする
							((DataGridViewCustomTextCell)areaRow.Cells[8]).ShowDropDownButton = false;
							((DataGridViewCell)areaRow.Cells[8]).Style.BackColor = Color.WhiteSmoke;
						}
						// The count cell stays editable only when the reference is valid and the
						// fixture is a Diffuser. Size and aperture ratio are locked only when the
						// fixture is not a Diffuser, so a Diffuser with an invalid reference keeps
						// those two open.
						if( ! isEnabledMatchSmokeExhaustIDs || fixtureType != SmokeExhaustFixtureType.Diffuser)
						{
							((DataGridViewCustomTextCell)areaRow.Cells[colIndexDiffuserCount]).ShowDropDownButton = false;
							((DataGridViewCell)areaRow.Cells[colIndexDiffuserCount]).Style.BackColor = Color.WhiteSmoke;
							if( fixtureType != SmokeExhaustFixtureType.Diffuser)
							{
								((DataGridViewCustomTextCell)areaRow.Cells[colIndexDiffuserSize]).ShowTextButton = false;
								((DataGridViewCustomTextCell)areaRow.Cells[colIndexDiffuserSize]).ShowImageButton = false;
								((DataGridViewCell)areaRow.Cells[colIndexDiffuserSize]).Style.BackColor = Color.WhiteSmoke;

								((DataGridViewCustomTextCell)areaRow.Cells[colIndexApertureRatio]).ReadOnly = true;
								((DataGridViewCell)areaRow.Cells[colIndexApertureRatio]).Style.BackColor = Color.WhiteSmoke;
							}
						}
						// With no fixture at all the air speed cell becomes read-only.
						if( fixtureType == SmokeExhaustFixtureType.None)
						{
							((DataGridViewCustomTextCell)areaRow.Cells[9]).ReadOnly = true;
							((DataGridViewCell)areaRow.Cells[9]).Style.BackColor = Color.WhiteSmoke;
						}
					}
				}
			}

			// Clears any selection the rebuild left behind, then sets the button states from the
			// new rows.
			areaDataGridView.ClearSelection();

			diffusersMultipleSelectionButton.Enabled = IsEnabledDiffusersMultipleSelectControl();
			excelExportButton.Enabled = IsEnabledExportExcelControl();

			// The flag is lowered before the explicit call so the handler actually runs; it is
			// passed a null EventArgs and must accept that.
			isSkipEvent = false;

			// 選択位置の色を更新するためにイベントを呼び出し
			AreaDataGridView_SelectionChanged( this, null);
		}

		/// <summary>
		/// 設定に無いフロア名を比較する
		/// </summary>
		/// <param name="a">比較するフロア名</param>
		/// <param name="b">比較するフロア名</param>
		/// <returns>比較結果</returns>
		private int UpdateDataGridView_CompareUnknownFloorName( string a, string b)
		{
			// Used only to sort floor names missing from FloorHeightSetting; the result of
			// CompareDivideNumber is passed straight through to List.Sort.
			return ValleLia.Math.StringConvert.CompareDivideNumber( a, b);
		}

		/// <summary>
		/// 一覧表のカラムを追加する
		/// </summary>
		private void InitializeColumns()
		{
			// Clearing first stops the columns from being duplicated if this runs again. The order
			// of Columns.Add fixes indexes 0 to 14, which UpdateDataGridView uses both as literal
			// numbers and through the colIndex fields, so reordering columns breaks the row
			// filling.
			areaDataGridView.Columns.Clear();

			// 選択用の列
			DataGridViewCustomTextColumn column0 = new DataGridViewCustomTextColumn();
			column0.Name = "forSelectionColumn";
			column0.HeaderText = "";
			column0.SortMode = DataGridViewColumnSortMode.NotSortable;
			column0.Resizable = DataGridViewTriState.False;
			column0.ReadOnly = true;
			column0.DefaultCellStyle.BackColor = Color.WhiteSmoke;
			// Widths are logical pixels scaled by DpiHelper.ToDevice, so the column keeps its
			// relative size on high-DPI displays.
			column0.Width = Application.DpiHelper.ToDevice( 20);
			areaDataGridView.Columns.Add( column0);
			// 自動挿入変更不可
			areaDataGridView.DragAutoFillDisableColumns.Add( column0);

			// フロア名
			DataGridViewCustomTextColumn column1 = new DataGridViewCustomTextColumn();
			column1.Name = "floorColumn";
			column1.HeaderText = "フロア名";
			column1.SortMode = DataGridViewColumnSortMode.NotSortable;
			column1.ReadOnly = true;
			column1.DefaultCellStyle.BackColor = Color.WhiteSmoke;
			column1.Width = Application.DpiHelper.ToDevice( 80);
			areaDataGridView.Columns.Add( column1);
			// 自動挿入変更不可
			areaDataGridView.DragAutoFillDisableColumns.Add( column1);

			// エリア名
			DataGridViewCustomTextColumn column2 = new DataGridViewCustomTextColumn();
			column2.Name = "areaNameColumn";
			column2.HeaderText = "エリア名";
			column2.SortMode = DataGridViewColumnSortMode.NotSortable;
			column2.Width = Application.DpiHelper.ToDevice( 80);
			areaDataGridView.Columns.Add( column2);
			// 自動挿入変更不可
			areaDataGridView.DragAutoFillDisableColumns.Add( column2);

			// 隣接エリア
			DataGridViewCustomTextColumn column3 = new DataGridViewCustomTextColumn();
			column3.Name = "adjacentAreasColumn";
			column3.HeaderText = "隣接するエリア";
			column3.SortMode = DataGridViewColumnSortMode.NotSortable;
			column3.ReadOnly = true;
			column3.ShowImageButton = true;
			column3.ButtonImageKey = "Shading.Markup.Move";
			column3.ShowDropDownButton = true;
			column3.Width = Application.DpiHelper.ToDevice( 120);
			areaDataGridView.Columns.Add( column3);
			// 自動挿入変更不可
			areaDataGridView.DragAutoFillDisableColumns.Add( column3);

			// 同時開放エリア
			DataGridViewCustomTextColumn column4 = new DataGridViewCustomTextColumn();
			column4.Name = "synchronousAreasColumn";
			column4.HeaderText = "同時開放エリア";
			column4.SortMode = DataGridViewColumnSortMode.NotSortable;
			column4.ReadOnly = true;
			column4.ShowDropDownButton = true;
			column4.Width = Application.DpiHelper.ToDevice( 120);
			areaDataGridView.Columns.Add( column4);
			// 自動挿入変更不可
			areaDataGridView.DragAutoFillDisableColumns.Add( column4);

			// 参照先の部屋
			DataGridViewCustomTextColumn column5 = new DataGridViewCustomTextColumn();
			column5.Name = "referenceSpaceColumn";
			column5.HeaderText = "参照先の部屋";
			column5.SortMode = DataGridViewColumnSortMode.NotSortable;
			column5.ReadOnly = true;
			column5.ShowDropDownButton = true;
			column5.ShowImageButton = true;
			column5.ButtonImageKey = "Shading.Markup.Move";
			column5.Width = Application.DpiHelper.ToDevice( 100);
			areaDataGridView.Columns.Add( column5);
			// 自動挿入変更不可
			areaDataGridView.DragAutoFillDisableColumns.Add( column5);

			// 床面積
			DataGridViewCustomTextColumn column6 = new DataGridViewCustomTextColumn();
			column6.Name = "areaSizeColumn";
			column6.HeaderText = "面積" + "[m²]";
			column6.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			column6.SortMode = DataGridViewColumnSortMode.NotSortable;
			column6.Width = Application.DpiHelper.ToDevice( 70);
			areaDataGridView.Columns.Add( column6);

			// 必要排煙風量
			DataGridViewCustomTextColumn column7 = new DataGridViewCustomTextColumn();
			column7.Name = "requiredAirVolumeColumn";
			column7.HeaderText = "風量" + "[m³/h]";
			column7.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			column7.SortMode = DataGridViewColumnSortMode.NotSortable;
			column7.ReadOnly = true;
			column7.DefaultCellStyle.BackColor = Color.WhiteSmoke;
			column7.Width = Application.DpiHelper.ToDevice( 80);
			areaDataGridView.Columns.Add( column7);
			// 自動挿入変更不可
			areaDataGridView.DragAutoFillDisableColumns.Add( column7);

			// 排煙口設置
			DataGridViewCustomTextColumn column8 = new DataGridViewCustomTextColumn();
			column8.Name = "diffuserCheckColumn";
			column8.HeaderText = "設置";
			column8.SortMode = DataGridViewColumnSortMode.NotSortable;
			column8.ReadOnly = true;
			column8.ShowDropDownButton = true;
			column8.Width = Application.DpiHelper.ToDevice( 60);
			areaDataGridView.Columns.Add( column8);

			// 排煙風速
			DataGridViewCustomTextColumn column9 = new DataGridViewCustomTextColumn();
			column9.Name = "airSpeedColumn";
			column9.HeaderText = "風速" + "[m/s]";
			column9.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			column9.SortMode = DataGridViewColumnSortMode.NotSortable;
			column9.Width = Application.DpiHelper.ToDevice( 70);
			areaDataGridView.Columns.Add( column9);

			// 必要有効開口面積
			DataGridViewCustomTextColumn column10 = new DataGridViewCustomTextColumn();
			column10.Name = "requiredApertureAreaColumn";
			column10.HeaderText = "有効面積" + "[m²]";
			column10.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			column10.SortMode = DataGridViewColumnSortMode.NotSortable;
			column10.ReadOnly = true;
			column10.DefaultCellStyle.BackColor = Color.WhiteSmoke;
			column10.Width = Application.DpiHelper.ToDevice( 90);
			areaDataGridView.Columns.Add( column10);
			// 自動挿入変更不可
			areaDataGridView.DragAutoFillDisableColumns.Add( column10);

			// 開口率
			DataGridViewCustomTextColumn column11 = new DataGridViewCustomTextColumn();
			column11.Name = "apertureRatioColumn";
			column11.HeaderText = "開口率";
			column11.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			column11.SortMode = DataGridViewColumnSortMode.NotSortable;
			column11.Width = Application.DpiHelper.ToDevice( 60);
			areaDataGridView.Columns.Add( column11);
			// 自動挿入変更不可
			areaDataGridView.DragAutoFillDisableColumns.Add( column11);

			// 排煙口サイズ
			DataGridViewCustomTextColumn column12 = new DataGridViewCustomTextColumn();
			column12.Name = "diffuserSizeColumn";
			column12.HeaderText = "排煙口サイズ";
			column12.SortMode = DataGridViewColumnSortMode.NotSortable;
			column12.ShowTextButton = true;
			column12.ButtonText = "..";
			column12.ShowImageButton = true;
			column12.ButtonImageKey = "Shading.Markup.Move";
			column12.ReadOnly = true;
			column12.Width = Application.DpiHelper.ToDevice( 120);
			areaDataGridView.Columns.Add( column12);
			// 自動挿入変更不可
			areaDataGridView.DragAutoFillDisableColumns.Add( column12);

			// 排煙口設置数
			DataGridViewCustomTextColumn column13 = new DataGridViewCustomTextColumn();
			column13.Name = "diffuserCountColumn";
			column13.HeaderText = "設置数";
			column13.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			column13.SortMode = DataGridViewColumnSortMode.NotSortable;
			column13.ReadOnly = true;
			column13.ShowDropDownButton = true;
			column13.Width = Application.DpiHelper.ToDevice( 60);
			areaDataGridView.Columns.Add( column13);
			// 自動挿入変更不可
			areaDataGridView.DragAutoFillDisableColumns.Add( column13);

			// 有効開口面積(排煙口)
			DataGridViewCustomTextColumn column14 = new DataGridViewCustomTextColumn();
			column14.Name = "outletApertureAreaColumn";
			column14.HeaderText = "有効面積" + "[m²]";
			column14.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			column14.SortMode = DataGridViewColumnSortMode.NotSortable;
			column14.ReadOnly = true;
			column14.DefaultCellStyle.BackColor = Color.WhiteSmoke;
			column14.Width = Application.DpiHelper.ToDevice( 90);
			areaDataGridView.Columns.Add( column14);
			// 自動挿入変更不可
			areaDataGridView.DragAutoFillDisableColumns.Add( column14);

			// The grid and then every column are forced read-only with a WhiteSmoke background and
			// all buttons hidden. This overrides the per-column ReadOnly, colour and button
			// settings made above, which stay only as the column definitions.
			areaDataGridView.ReadOnly = true;
			// 複数セルへの自動挿入を無効に
			areaDataGridView.EnabledDragAutoFillMode = DataGridViewDragAutoFillMode.Disable;

			foreach( DataGridViewColumn column in areaDataGridView.Columns)
			{
				column.ReadOnly = true;
				column.DefaultCellStyle.BackColor = Color.WhiteSmoke;
				DataGridViewCustomTextColumn customColumn = column as DataGridViewCustomTextColumn;
				if( customColumn != null)
				{
					customColumn.ShowDropDownButton = false;
					customColumn.ShowImageButton = false;
					customColumn.ShowTextButton = false;
				}
			}
		}
	}
}
