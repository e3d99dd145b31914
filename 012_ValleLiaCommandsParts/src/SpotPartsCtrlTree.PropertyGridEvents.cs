/*
 * Handles the property grid and nearby controls of the parts tree panel: adding, editing, deleting
 * and reordering property rows, drawing and opening link values, and the symbol ratio drop-down
 * and context menus. Each grid change is mirrored into per-item preference values through Arg,
 * under keys built from the "Pro." prefix and the property key. SavePropertySort rewrites the
 * stored row order after rows are added, renamed, deleted or moved. When a property's stem link is
 * checked, its value is normalized by the SI prefix of its unit and pushed into the El tab by
 * UpdateElTab. The link handlers share the onButton flag: CellMouseMove sets it from the pointer
 * position and CellMouseClick reads it to choose between editing and opening the link.
 */
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MessageBox = ValleLia.Application.MessageBox;
using ControlPaint = ValleLia.Forms.ControlPaint;
using ButtonState = ValleLia.Forms.ButtonState;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Parts
{
	public partial class SpotPartsCtrlTree : SpotPartsControl, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Adds a property row from the dialog result. The columns hold the key (0), the row id (1,
		/// empty for new rows), the title (2), the value (3), the stem info code (4) and the stem
		/// table's name for that code (5). For a new row, the key and the title are both the dialog
		/// title.
		/// </summary>
		private void buttonPropertyAdd_Click(object sender, EventArgs e)
		{
			PartsItem pitem = GetPartsItem();
			if (pitem == null)
			{
				return;
			}
			UserPartsCreateItemPropertyDialog frm = new UserPartsCreateItemPropertyDialog();
			frm.PropertyKeys = GetPropertyKeys();
			frm.PropertyKeysSystem = GetPropertyKeysSystem();
			frm.PropertyStemLink = CheckState.Unchecked;
			// A cancelled dialog leaves both the grid and the preferences untouched.
			if (Application.ModalDialog.Show(frm) != DialogResult.OK)
			{
				return;
			}

			// The new row is appended after all existing rows.
			int row = dataGridViewProperty.Rows.Add();
			dataGridViewProperty[0, row].Value = frm.PropertyTitle;

			//行データ
			string id = "";
			dataGridViewProperty[1, row].Value = id;
			dataGridViewProperty[2, row].Value = frm.PropertyTitle;
			dataGridViewProperty[3, row].Value = frm.PropertyValue;
			dataGridViewProperty[3, row].Selected = true;
			string infoCode = frm.PropertyStemInfoCode;
			dataGridViewProperty[4, row].Value = infoCode;
			dataGridViewProperty[5, row].Value = Application.StemTable.GetInfoName(infoCode);
			//非表示プレファレンス情報を削除
			Arg.RemovePreviousValue(PreviousItemID, "Pro.Hide." + frm.PropertyTitle);
			//プロパティ数取得
			int count = Arg.GetPreviousValue(PreviousItemID, "Pro.Add.Count", 0);
			//プロパティ名称と順序を保管
			Arg.SetPreviousValue(PreviousItemID, "Pro.Add.Key." + count, frm.PropertyTitle);
			// Added keys are stored as an indexed list. With Pro.Add.Count at 0, the title goes to
			// Pro.Add.Key.0 and the count becomes 1, so the next add writes Pro.Add.Key.1.
			Arg.SetPreviousValue(PreviousItemID, "Pro.Add.Count", count + 1);
			//プロパティに値を代入
			Arg.SetPreviousValue(PreviousItemID, "Pro." + frm.PropertyTitle, frm.PropertyValue);
			//プロパティ記号に値を代入
			Arg.SetPreviousValue(PreviousItemID, "Pro.StemCode." + frm.PropertyTitle, frm.PropertyStemInfoCode);
			//表示切替が変更されたらElタブを書き換える
			if (frm.PropertyStemLink == CheckState.Checked)
			{
				AddStemLinkProperties(frm.PropertyTitle, StemLinkProperties.Parse(infoCode));
				// The unit is the text after the last '@' in the info code. For "A@B" it is "B",
				// and a code with no '@' yields the whole code.
				string[] array = infoCode.Split('@');
				string unit = array[array.Length - 1];
				// When GetNormalizeValue returns null, the raw dialog value is sent to the El tab
				// instead.
				string normalizeValue = StemLinkProperties.GetNormalizeValue(frm.PropertyValue, StemLinkProperties.GetSIPrefix(unit));
				if (normalizeValue == null)
					normalizeValue = frm.PropertyValue;
				UpdateElTab(StemLinkProperties.Parse(infoCode), normalizeValue);
			}
			//Elタブのプロパティ情報を追加
			Arg.SetPreviousValue(PreviousItemID, "Pro.IsStemLinkProperties." + frm.PropertyTitle, frm.PropertyStemLink.ToString());
			//コンボボックスの先頭の並び順変更
			Arg.EditPropertiesSort = true;
			// Rewrites the whole order, so the appended row gets the highest sort index.
			SavePropertySort();

		}

		/// <summary>
		/// Edits the row of the first selected cell through the same dialog. The stem link box
		/// starts Indeterminate when Arg.EditCheckDataKeys holds "StemLink" plus the key. It starts
		/// Checked when the link registered for the key equals the code parsed from column 4, and
		/// Unchecked otherwise.
		/// </summary>
		private void buttonPropertyEdit_Click(object sender, EventArgs e)
		{
			PartsItem pitem = GetPartsItem();
			if (pitem == null || dataGridViewProperty.SelectedCells.Count == 0)
			{
				return;
			}

			int row = dataGridViewProperty.SelectedCells[0].RowIndex;

			UserPartsCreateItemPropertyDialog frm = new UserPartsCreateItemPropertyDialog();
			frm.PropertyKeys = GetPropertyKeys();
			frm.PropertyKeysSystem = GetPropertyKeysSystem();
			// Column 0 is the key the preferences are stored under, while column 2 is the shown
			// title. A rename is detected by comparing the title only.
			string prevkey = dataGridViewProperty[0, row].Value as string;
			string prevtitle = dataGridViewProperty[2, row].Value as string;

			frm.PropertyTitle = prevtitle;
			frm.PropertyValue = dataGridViewProperty[3, row].Value as string;
			frm.PropertyStemInfoCode = dataGridViewProperty[4, row].Value as string;

			StemLinkProperties.PropertyLinkStemCode psc = StemLinkProperties.Parse(frm.PropertyStemInfoCode);
			if (Arg.EditCheckDataKeys != null && Arg.EditCheckDataKeys.Contains("StemLink" + prevkey))
			{
				frm.PropertyStemLink = CheckState.Indeterminate;
			}
			else if (Arg.StemLinkProperties.ContainsKey(prevkey) && Arg.StemLinkProperties[prevkey] == psc)
			{
				frm.PropertyStemLink = CheckState.Checked;
			}
			else
			{
				frm.PropertyStemLink = CheckState.Unchecked;
			}

			string beforeKey = prevkey;
			if (Application.ModalDialog.Show(frm) == DialogResult.OK)
			{
				dataGridViewProperty[2, row].Value = frm.PropertyTitle;
				dataGridViewProperty[3, row].Value = frm.PropertyValue;
				string infoCode = frm.PropertyStemInfoCode;
				dataGridViewProperty[4, row].Value = infoCode;
				dataGridViewProperty[5, row].Value = Application.StemTable.GetInfoName(infoCode);
				//プロパティ名が変更された場合はそのプロパティを削除してから保存する
				if (prevtitle != frm.PropertyTitle)
				{
					//セルの入力値取得と設定
					dataGridViewProperty[0, row].Value = frm.PropertyTitle;
					//行データ
					var id = "";
					// On a rename, the old key is hidden with Pro.Hide and the new title is
					// recorded as an added key. From then on the row is stored like a newly added
					// property under the new name.
					dataGridViewProperty[1, row].Value = id;
					//非表示プレファレンス情報を追加
					Arg.RemovePreviousValue(PreviousItemID, "Pro.Hide." + frm.PropertyTitle);
					Arg.SetPreviousValue(PreviousItemID, "Pro.Hide." + prevkey, "TRUE");
					//プロパティ数取得
					int count = Arg.GetPreviousValue(PreviousItemID, "Pro.Add.Count", 0);
					//プロパティ名称と順序を保管
					Arg.SetPreviousValue(PreviousItemID, "Pro.Add.Key." + count, frm.PropertyTitle);
					Arg.SetPreviousValue(PreviousItemID, "Pro.Add.Count", count + 1);

					SavePropertySort();
				}

				//プロパティに値を代入
				string prekey = dataGridViewProperty[0, row].Value as string;
				// After a rename, the prekey read back from column 0 is the new title; otherwise
				// it is the unchanged key. The value and stem code therefore follow the row's
				// current key.
				Arg.SetPreviousValue(PreviousItemID, "Pro." + prekey, frm.PropertyValue);
				Arg.SetPreviousValue(PreviousItemID, "Pro.StemCode." + prekey, infoCode);
				//プロパティが未登録の場合はリストからの削除はしない
				if (beforeKey != null && frm.PropertyStemLink != CheckState.Indeterminate)
				{
					//リストから登録情報を削除
					RemoveStemLinkProperties(beforeKey);
				}
				// Registers the link under the current key after the old registration was removed
				// above, so a rename moves the link to the new name.
				if (frm.PropertyStemLink == CheckState.Checked)
				{
					//リストに登録
					AddStemLinkProperties(prekey, StemLinkProperties.Parse(frm.PropertyStemInfoCode));
					string[] array = infoCode.Split('@');
					string unit = array[array.Length - 1];
					string normalizeValue = StemLinkProperties.GetNormalizeValue(frm.PropertyValue, StemLinkProperties.GetSIPrefix(unit));
					if (normalizeValue == null)
						normalizeValue = frm.PropertyValue;
					UpdateElTab(StemLinkProperties.Parse(frm.PropertyStemInfoCode), normalizeValue);
				}

				// Once the user picked an explicit checked or unchecked state, the pending
				// "StemLink" marker for the key is dropped.
				if (Arg.EditCheckDataKeys != null && frm.PropertyStemLink != CheckState.Indeterminate)
				{
					Arg.EditCheckDataKeys.Remove("StemLink" + prekey);
				}
				Arg.SetPreviousValue(PreviousItemID, "Pro.IsStemLinkProperties." + prekey, frm.PropertyStemLink.ToString());

			}
			// GC.KeepAlive keeps this control reachable until the handler ends; most handlers here
			// end the same way.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// After a Yes confirmation, deletion sets Pro.Hide.&lt;key&gt; to "TRUE" and removes the
		/// grid row. This handler does not remove the Pro.&lt;key&gt; value.
		/// </summary>
		private void buttonPropertyDelete_Click(object sender, EventArgs e)
		{
			PartsItem pitem = GetPartsItem();
			if (pitem == null || dataGridViewProperty.SelectedCells.Count == 0)
			{
				return;
			}

			if (MessageBox.ShowWarningYesNo("プロパティを削除しますか？", "プロパティの削除") != DialogResult.Yes)
			{
				return;
			}

			int row = dataGridViewProperty.SelectedCells[0].RowIndex;
			int col = dataGridViewProperty.SelectedCells[0].ColumnIndex;
			//プロパティ情報削除用プレファレンス値を追加
			string prevkey = dataGridViewProperty[0, row].Value as string;
			Arg.SetPreviousValue(PreviousItemID, "Pro.Hide." + prevkey, "TRUE");
			//コンボボックスの先頭の並び順を削除
			SavePropertySort();
			//行データ削除
			dataGridViewProperty.Rows.RemoveAt(row);
			// If the last row was removed, the selection moves up one. For example, deleting row 4
			// of 5 leaves 4 rows and selects row 3 in the same column. Removing the only row
			// leaves row at -1, so nothing is selected.
			if (row >= dataGridViewProperty.Rows.Count)
				row--;
			if (0 <= row && row < dataGridViewProperty.Rows.Count)
			{
				dataGridViewProperty[col, row].Selected = true;
			}
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Moves the selected row up by removing the row object and reinserting it one index
		/// earlier. Row 0 is excluded by the condition, so the insert index never drops below zero.
		/// The selection is restored in the same column after the order is saved.
		/// </summary>
		private void buttonPropertyUp_Click(object sender, EventArgs e)
		{
			if (dataGridViewProperty.SelectedCells.Count != 0 && dataGridViewProperty.SelectedCells[0].RowIndex != 0)
			{
				int row = dataGridViewProperty.SelectedCells[0].RowIndex;
				var col = dataGridViewProperty.SelectedCells[0].ColumnIndex;
				DataGridViewRow drw = dataGridViewProperty.Rows[row];
				dataGridViewProperty.Rows.RemoveAt(row);
				row--;
				dataGridViewProperty.Rows.Insert(row, drw);
				Arg.EditPropertiesSort = true;
				SavePropertySort();
				dataGridViewProperty[col, row].Selected = true;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Mirrors the up move. The last row is excluded, so the insert index stays within the row
		/// count.
		/// </summary>
		private void buttonPropertyDown_Click(object sender, EventArgs e)
		{
			if (dataGridViewProperty.SelectedCells.Count != 0 && dataGridViewProperty.SelectedCells[0].RowIndex + 1 != dataGridViewProperty.RowCount)
			{
				int row = dataGridViewProperty.SelectedCells[0].RowIndex;
				var col = dataGridViewProperty.SelectedCells[0].ColumnIndex;
				DataGridViewRow drw = dataGridViewProperty.Rows[row];
				dataGridViewProperty.Rows.RemoveAt(row);
				row++;
				dataGridViewProperty.Rows.Insert(row, drw);
				Arg.EditPropertiesSort = true;
				SavePropertySort();
				dataGridViewProperty[col, row].Selected = true;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// On any cell change, writes the row's column 3 value to Pro.&lt;key&gt;, storing null as
		/// an empty string. Nothing happens while Arg.DataChangeing is set.
		/// </summary>
		private void dataGridViewProperty_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing)
			{
				PartsItem pitem = GetPartsItem();
				if (pitem == null)
				{
					return;
				}

				string key = dataGridViewProperty.Rows[e.RowIndex].Cells[0].Value as string;
				string val = dataGridViewProperty.Rows[e.RowIndex].Cells[3].Value as string;
				if (val == null)
					val = string.Empty;
				Arg.SetPreviousValue(PreviousItemID, "Pro." + key, val);

				if (e.ColumnIndex == 3)
				{
					dataGridViewProperty[e.ColumnIndex, e.RowIndex].ReadOnly = false;
					if (!string.IsNullOrEmpty(val))
					{
						string st = val.ToLowerInvariant();
						if (st.StartsWith("http://") || st.StartsWith("https://") || st.StartsWith("mailto:"))
						{
							dataGridViewProperty[e.ColumnIndex, e.RowIndex].ReadOnly = true;
						}
					}
					Color forecolor = SystemColors.ControlText;
					dataGridViewProperty[2, e.RowIndex].Style.ForeColor = forecolor;
					//StemLinkにチェックが入っているか
					if (dataGridViewProperty.Rows[e.RowIndex].Cells[4].Value != null && Arg.StemLinkProperties.ContainsKey(key))
					{
						string stemCode = dataGridViewProperty.Rows[e.RowIndex].Cells[4].Value.ToString();
						string[] array = stemCode.Split('@');
						string unit = array[array.Length - 1];
						string normalizeValue = StemLinkProperties.GetNormalizeValue(val, StemLinkProperties.GetSIPrefix(unit));
						if (normalizeValue == null)
							normalizeValue = val;
						UpdateElTab(StemLinkProperties.Parse(stemCode), normalizeValue);
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// A double-click opens the edit dialog unless the clicked cell is already being edited in
		/// place. Header clicks, which have negative indexes, also open it.
		/// </summary>
		private void dataGridViewProperty_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex >= 0 && e.ColumnIndex >= 0 &&
				dataGridViewProperty[e.ColumnIndex, e.RowIndex].IsInEditMode)
			{
				GC.KeepAlive(this);
				return;
			}
			buttonPropertyEdit_Click(null, null);
		}

		/// <summary>
		/// Enables the row buttons from the first selected cell. Edit and delete need any row, up
		/// needs a row after the first, and down needs a row index below the row count minus one.
		/// Invalidate repaints the grid so CellPainting redraws the drop button for the new
		/// selection.
		/// </summary>
		private void dataGridViewProperty_SelectionChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing)
			{
				int row = -1;

				if (dataGridViewProperty.SelectedCells.Count > 0)
				{
					row = dataGridViewProperty.SelectedCells[0].RowIndex;
				}
				buttonPropertyEdit.Enabled = (row >= 0);
				buttonPropertyDelete.Enabled = (row >= 0);
				buttonPropertyUp.Enabled = (row > 0);
				buttonPropertyDown.Enabled = (row < dataGridViewProperty.Rows.Count - 1);
				dataGridViewProperty.Invalidate();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Custom-paints link values in column 3 as underlined HotTrack text. Plain link text is
		/// drawn only when the cell is not selected and the first selected cell is not the title
		/// cell (column 2) of the same row. Otherwise a drop button is drawn at the right edge as
		/// well.
		/// </summary>
		private void DataGridViewProperty_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				int count = dataGridViewProperty.RowCount;
				if (e.RowIndex < count)
				{
					if (e.ColumnIndex == 3)
					{
						int srow = -1;
						int scol = -1;

						if (dataGridViewProperty.SelectedCells.Count > 0)
						{
							srow = dataGridViewProperty.SelectedCells[0].RowIndex;
							scol = dataGridViewProperty.SelectedCells[0].ColumnIndex;
						}

						bool selected = ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected);
						string st = dataGridViewProperty[e.ColumnIndex, e.RowIndex].Value as string;
						if (!string.IsNullOrEmpty(st))
						{
							string isl = st.ToLowerInvariant();
							if (isl.StartsWith("http://") || isl.StartsWith("https://") || isl.StartsWith("mailto:"))
							{
								Rectangle cellBounds = e.CellBounds;
								cellBounds.Width--;
								cellBounds.Height--;
								Rectangle r2 = e.CellBounds;
								e.PaintBackground(r2, selected);
								System.Drawing.Font fnt = new Font(dataGridViewProperty.Font, FontStyle.Underline);
								if (!selected && (scol != e.ColumnIndex - 1 || srow != e.RowIndex))
								{
									Color forecolor = SystemColors.HotTrack;
									ControlPaint.DrawTextItem(e.Graphics, st, fnt, cellBounds, forecolor);
								}
								else
								{
									//ドロップボタンの描画
									Rectangle dwd = cellBounds;
									// The button is a square as wide as the cell is high, placed
									// at the right edge. For a 100x20 cell, the bounds shrink to
									// 99x19, the button covers the last 20 pixels and the text
									// gets 79 pixels.
									dwd.Width = e.CellBounds.Height;
									dwd.X = cellBounds.Right - dwd.Width;
									//カットはみ出た分をカット
									if (dwd.X < cellBounds.X)
									{
										dwd.X = cellBounds.X;
									}
									if (dwd.Right > cellBounds.Right)
									{
										int pare = dwd.Width - dwd.Right;
										dwd.Width = cellBounds.Right + pare;
									}
									//カット設定
									if (dwd.Width < 0)
									{
										dwd.Width = 0;
									}


									//テキスト描画カット設定
									Rectangle crect = e.CellBounds;
									crect.Width--;
									crect.Height--;
									crect.Width -= dwd.Width;
									Color forecolor = SystemColors.HotTrack;
									ControlPaint.DrawTextItem(e.Graphics, st, fnt, crect, forecolor);

									//ドロップボタンの描画
									ControlPaint.DrawDropLeftCellButton(e.Graphics, dwd, ButtonState.Normal);

								}
								// Handled stops the grid's default painting for link cells only;
								// every other cell is painted normally.
								e.Handled = true;
							}
						}
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Handles left clicks on a link value. If CellMouseMove last set onButton, the cell
		/// becomes editable and editing starts with its text selected. Otherwise a read-only link
		/// is opened and any edit is ended. Clicking an empty value cell just makes it editable.
		/// </summary>
		private void DataGridViewProperty_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				int count = dataGridViewProperty.RowCount;
				if (e.RowIndex < count)
				{
					if (e.ColumnIndex == 3)
					{
						if (e.Button == MouseButtons.Left)
						{
							string st = dataGridViewProperty[e.ColumnIndex, e.RowIndex].Value as string;
							if (!string.IsNullOrEmpty(st))
							{
								string isl = st.ToLowerInvariant();
								if (isl.StartsWith("http://") || isl.StartsWith("https://") || isl.StartsWith("mailto:"))
								{
									if (onButton)
									{
										dataGridViewProperty[e.ColumnIndex, e.RowIndex].ReadOnly = false;
										dataGridViewProperty.BeginEdit(true);
									}
									else
									{
										if (dataGridViewProperty[e.ColumnIndex, e.RowIndex].ReadOnly)
										{
											Application.OpenHyperLink(st);
											dataGridViewProperty.EndEdit();
										}
									}
								}
							}
							else
							{
								dataGridViewProperty[e.ColumnIndex, e.RowIndex].ReadOnly = false;
							}
						}
					}
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Resets the hand cursor whenever the pointer leaves a cell.
		/// </summary>
		private void DataGridViewProperty_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
		{
			dataGridViewProperty.Cursor = Cursors.Default;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Splits a link cell into a text area and a button area by the cell-relative X position.
		/// In a cell 100 wide and 20 high, X below 80 is text: onButton becomes false and a
		/// read-only cell shows the hand cursor. X of 80 or more is the button: onButton becomes
		/// true. Outside link cells, the cursor is reset and onButton keeps its last value.
		/// </summary>
		private void DataGridViewProperty_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				int count = dataGridViewProperty.RowCount;
				if (e.RowIndex < count)
				{
					if (e.ColumnIndex == 3)
					{
						string st = dataGridViewProperty[e.ColumnIndex, e.RowIndex].Value as string;
						if (!string.IsNullOrEmpty(st))
						{
							string isl = st.ToLowerInvariant();
							if (isl.StartsWith("http://") || isl.StartsWith("https://") || isl.StartsWith("mailto:"))
							{
								var cell = dataGridViewProperty[e.ColumnIndex, e.RowIndex];
								int maxArea = cell.Size.Width - cell.Size.Height;

								if (e.Location.X < maxArea)
								{
									onButton = false;
									if (dataGridViewProperty[e.ColumnIndex, e.RowIndex].ReadOnly)
									{
										dataGridViewProperty.Cursor = Cursors.Hand;
									}
									GC.KeepAlive(this);
									return;
								}
								else
								{
									onButton = true;
								}
							}
						}
					}
					dataGridViewProperty.Cursor = Cursors.Default;
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Resets the Pro.Sort.Order. entries, then writes each row's zero-based index under its
		/// key. Rows A, B, C give A=0, B=1, C=2. Does nothing when no parts item is selected.
		/// </summary>
		private void SavePropertySort()
		{
			PartsItem pitem = GetPartsItem();
			if (pitem == null)
			{
				return;
			}
			Arg.ResetPreviousValue(PreviousItemID, "Pro.Sort.Order.");
			for (int i = 0; i < dataGridViewProperty.Rows.Count; i++)
			{
				string key = dataGridViewProperty.Rows[i].Cells[0].Value as string;
				Arg.SetPreviousValue(PreviousItemID, "Pro.Sort.Order." + key, i);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Opens the ratio drop-down only when a ratio is already loaded; width/height symbols also
		/// need the height ratio. Its bounds come from GetDropDownBounds, using the button
		/// rectangle converted from panel1 to screen coordinates.
		/// </summary>
		private void buttonSymbolRatio_ButtonClick(object sender, EventArgs e)
		{
			PartsItem pitem = GetPartsItem();
			if (pitem == null)
			{
				return;
			}

			PartsItem pitem2 = GetSymbolPartsItem(pitem);
			if (pitem2 == null)
			{
				return;
			}
			if (symbolRatioByViewScale != null)
			{
				if (pitem2.IsDesignSymbolSizeWH() && symbolRatioByViewScaleH == null)
				{
					return;
				}

				DesignSymbolRatioSettingDropDown drd;
				if (pitem2.IsDesignSymbolSizeWH())
				{
					drd = new DesignSymbolRatioSettingDropDown(symbolRatioByViewScale, symbolRatioByViewScaleH, pitem2.GetDesignSymbolSizeW(), pitem2.GetDesignSymbolSizeH());
				}
				else
				{
					drd = new DesignSymbolRatioSettingDropDown(symbolRatioByViewScale, pitem2.GetDesignSymbolSize());
				}

				drd.DropDownClosed += new EventHandler(SymbolRatioSettingDropDown);

				Size size = drd.Size;
				var rect = buttonSymbolRatio.Bounds;
				Rectangle loc = ControlPaint.GetDropDownBounds(panel1.RectangleToScreen(rect), size);
				drd.Bounds = loc;
				drd.Show(this);
			}
		}
		/// <summary>
		/// When the drop-down closes, reads the chosen ratios back and stores their string forms.
		/// Width/height symbols keep separate W and H entries; other symbols keep a single
		/// SymbolRatioByViewScale entry. The symbol item is looked up again, so the branch follows
		/// the item selected when the drop-down closes.
		/// </summary>
		private void SymbolRatioSettingDropDown(object sender, EventArgs e)
		{
			PartsItem pitem = GetPartsItem();
			if (pitem == null)
			{
				return;
			}

			PartsItem pitem2 = GetSymbolPartsItem(pitem);
			if (pitem2 == null)
			{
				return;
			}

			DesignSymbolRatioSettingDropDown drd = sender as DesignSymbolRatioSettingDropDown;
			if (drd != null)
			{
				if (pitem2.IsDesignSymbolSizeWH())
				{
					this.symbolRatioByViewScale = drd.GetSymbolRatioByViewScaleW();
					this.symbolRatioByViewScaleH = drd.GetSymbolRatioByViewScaleH();
					Arg.SetPreviousValue(PreviousItemID, "SymbolRatioByViewScaleW", this.symbolRatioByViewScale.ToString());
					Arg.SetPreviousValue(PreviousItemID, "SymbolRatioByViewScaleH", this.symbolRatioByViewScaleH.ToString());
				}
				else
				{
					SymbolRatioByViewScale symbolRatioByViewScale = drd.GetSymbolRatioByViewScale();
					this.symbolRatioByViewScale = symbolRatioByViewScale;
					Arg.SetPreviousValue(PreviousItemID, "SymbolRatioByViewScale", symbolRatioByViewScale.ToString());
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Folder commands are enabled only while a tree folder is selected. On the maker parts
		/// tab, the DirAdd, DirName and DirMove items are hidden.
		/// </summary>
		private void contextMenuStripDirEdit_Opening(object sender, CancelEventArgs e)
		{
			bool hasFolder = GetSelectTreeFolder() != null;
			toolStripMenuDirName.Enabled = hasFolder;
			toolStripMenuDirMove.Enabled = hasFolder;
			toolStripMenuDirDelete.Enabled = hasFolder;
			toolStripMenuDirShortcut.Enabled = hasFolder;
			bool isMaker = Arg.IsMakerPartsTab;
			toolStripMenuDirAdd.Visible = !isMaker;
			toolStripMenuDirName.Visible = !isMaker;
			toolStripMenuDirMove.Visible = !isMaker;

			GC.KeepAlive(this);
		}

		private void contextMenuStripDir_Opening(object sender, CancelEventArgs e)
		{
			bool hasFolder = GetSelectTreeFolder() != null;
			toolStripMenuDirShortcut2.Enabled = hasFolder;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Delete and sort need a selected list item with a non-negative PramIndex.
		/// </summary>
		private void contextMenuStripPram_Opening(object sender, CancelEventArgs e)
		{
			SpotPartsCtrlTree.ListPartsItem spotPartsCtrlListPartsItem = GetListPartsItem();
			toolStripMenuPramDelete.Enabled = (spotPartsCtrlListPartsItem != null && spotPartsCtrlListPartsItem.PramIndex >= 0);
			toolStripMenuPramSort.Enabled = (spotPartsCtrlListPartsItem != null && spotPartsCtrlListPartsItem.PramIndex >= 0);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Copy, edit, move and delete are enabled only for a user part. The separator is hidden
		/// only when folder custom mode is off on the maker tab.
		/// </summary>
		private void contextMenuStripUserParts_Opening(object sender, CancelEventArgs e)
		{
			PartsItem pitem = GetPartsItem();
			bool isUserParts = pitem != null && pitem.IsUserParts();
			toolStripMenuItemCopy.Enabled = isUserParts;
			toolStripMenuItemEdit.Enabled = isUserParts;
			toolStripMenuItemMove.Enabled = isUserParts;
			toolStripMenuItemDelete.Enabled = isUserParts;
			bool folderCustomMode = Arg.IsFolderCustomMode;
			bool isMaker = Arg.IsMakerPartsTab;
			toolStripMenuItemAdd.Visible = !isMaker;
			toolStripMenuItemCopy.Visible = folderCustomMode;
			toolStripMenuItemEdit.Visible = !isMaker;
			toolStripMenuItemMove.Visible = folderCustomMode && !isMaker;
			toolStripMenuItemDelete.Visible = folderCustomMode;
			toolStripSeparator1.Visible = !(!folderCustomMode && isMaker);
			GC.KeepAlive(this);
		}

		private void contextMenuStripItem_Opening(object sender, CancelEventArgs e)
		{
		}
	}
}
