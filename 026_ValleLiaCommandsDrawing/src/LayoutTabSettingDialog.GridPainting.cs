/*
 * Draws and drives a WinForms grid whose rows each hold an ItemData in their Tag: a layout group,
 * a layout or a viewport, listed top to bottom as a tree. CellPainting draws column 0 as an
 * indented tree with plus/minus boxes and draws the other columns from the row's item. CellMouseUp
 * treats clicks on those boxes as collapse toggles and passes them to GroupExpand.
 * SelectionChanged drops hidden rows from the selection and then recomputes the enabled state of
 * the dialog's buttons from counts of selected groups, layouts and viewports. Row order carries
 * meaning: a layout belongs to the nearest group row above it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ControlPaint = ValleLia.Forms.ControlPaint;

namespace ValleLia.Commands.Drawing
{
	public partial class LayoutTabSettingDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Walks the rows top to bottom and expands any collapsed group that has a visible row
		/// after it. This is done before that group's next group row is reached.
		/// </summary>
		private void ExpandVisibleLayout()
		{
			int j;
			int i = -1;
			for (j = 0; j < dataGridView.Rows.Count; j++)
			{
				// アイテム種別レイアウトグループだった場合、
				if (dataGridView.Rows[j].Tag as LayoutGroupData != null)
				{
					// i holds the index of the collapsed group being scanned, or -1 while the
					// current group is expanded, so only rows under a collapsed group can trigger
					// expansion.
					if (((LayoutGroupData)dataGridView.Rows[j].Tag).Collapse == true)
						i = j;
					else
						i = -1;
				}
				else if (i >= 0 && dataGridView.Rows[j].Visible == true)
				{
					// 展開処理
					GroupExpand(i, true);
					// Clearing i makes each group expand at most once per pass, even when several
					// of its child rows are visible.
					i = -1;
				}
			}
		}

		/// <summary>
		/// Rebuilds each layout's Group from row order: each layout takes the name of the last
		/// group row above it. A layout above any group gets null. Viewport rows are skipped.
		/// </summary>
		private void UpdateDataGridItemDatas()
		{
			int i;
			ItemData item;
			string g = null;

			for (i = 0; i < dataGridView.Rows.Count; i++)
			{
				// A Tag of another type makes this cast throw. A null Tag passes the cast and
				// matches neither branch.
				item = (ItemData)dataGridView.Rows[i].Tag;

				// アイテム種別レイアウトグループだった場合
				if (item as LayoutGroupData != null)
					g = item.Name;
				// アイテム種別レイアウトだった場合
				else if (item as LayoutData != null)
					((LayoutData)dataGridView.Rows[i].Tag).Group = g;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Moves the selection from a child row to its group row. The current cell moves only if it
		/// sat on the child row, and it keeps its column.
		/// </summary>
		private void SelectLayoutGroupFromChildItem(DataGridViewRow layoutGroupRow, DataGridViewRow row, DataGridViewCell prevCurrentCell)
		{
			row.Selected = false;
			layoutGroupRow.Selected = true;
			if (prevCurrentCell != null && prevCurrentCell.RowIndex == row.Index)
				dataGridView.SetCurrentCell(prevCurrentCell.ColumnIndex, layoutGroupRow.Index);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Owner-draws every data cell and sets Handled on columns 0 to 8, so the grid's default
		/// content is suppressed there. A column 2 cell on a group row, for example, shows only its
		/// background. Columns beyond 8 get the background and then the default painting.
		/// </summary>
		private void DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			ItemData item;
			bool selected;
			string t;
			LayoutData l;
			Rectangle rect;
			Color cl1;
			Color cl2;
			ViewportData vp;
			string s;
			int tabOffsets;
			Color color1;
			int imageSize;
			int y;
			int r;
			string t1;
			string t2;
			string t3 = null;

			t2 = null;
			t1 = null;
			t3 = null;
			// Header cells have a negative index and are left to the grid's own painting.
			if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && e.RowIndex < dataGridView.Rows.Count)
			{
				item = (ItemData)dataGridView.Rows[e.RowIndex].Tag;
				// The selection state picks between the selection and normal colours in every
				// branch. PaintBackground runs before any column content, so the content draws
				// over it.
				selected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;

				// グループ表示（改修ポイント）
                PaintBackground(item, selected, e);
				switch (e.ColumnIndex)
				{
					// グループ
					// グループ表示（改修ポイント）
					case 0:
						// Column 0 encodes depth by horizontal offset: a group's box sits at 10
						// device units and its text at 20, a layout's box at 30 and its text at
						// 40, and a viewport has no box and its text at 60.
						rect = e.CellBounds;

						// アイテム種別レイアウトグループだった場合、
						if (item as LayoutGroupData != null)
						{
							imageSize = DpiHelper.ToDevice(10); // 画像の大きさ
							// This centres an 11-unit box vertically with integer division. With a
							// scale of 1 and a 22-pixel row, y = (22 - 11) / 2 = 5.
							y = (rect.Height - DpiHelper.ToDevice(11)) / 2;
							r = rect.Y + y;

							if (((LayoutGroupData)item).Collapse == true)
								ControlPaint.DrawPlusBoxIcon(e.Graphics, e.CellStyle.ForeColor, e.CellStyle.BackColor, rect.X + imageSize, r);
							else
								ControlPaint.DrawMinusBoxIcon(e.Graphics, e.CellStyle.ForeColor, e.CellStyle.BackColor, rect.X + imageSize, r);

							// Shifting the rectangle keeps the label clear of the box drawn to its
							// left.
							rect.X = rect.X + DpiHelper.ToDevice(20);
							rect.Width = rect.Width - DpiHelper.ToDevice(20);

							if (selected)
								color1 = e.CellStyle.SelectionForeColor;
							else
								color1 = e.CellStyle.ForeColor;
							ControlPaint.DrawImageItem(e.Graphics, "LayoutTabGroup", item.Name, e.CellStyle.Font, rect, color1);
						}
						// アイテム種別レイアウトだった場合、
						else
						{
							if (item as LayoutData != null)
							{
								// The layout's box is offset 20 units further than a group's, to
								// match the 20–40 hit zone in CellMouseUp.
								tabOffsets = DpiHelper.ToDevice(30); // タブ移動
								y = (rect.Height - DpiHelper.ToDevice(11)) / 2;
								r = rect.Y + y;

								if (((LayoutData)item).Collapse == true)
									ControlPaint.DrawPlusBoxIcon(e.Graphics, e.CellStyle.ForeColor, e.CellStyle.BackColor, rect.X + tabOffsets, r);
								else
									ControlPaint.DrawMinusBoxIcon(e.Graphics, e.CellStyle.ForeColor, e.CellStyle.BackColor, rect.X + tabOffsets, r);

								rect.X = rect.X + DpiHelper.ToDevice(40);
								rect.Width = rect.Width - DpiHelper.ToDevice(40);

								if (selected)
									color1 = e.CellStyle.SelectionForeColor;
								else
									color1 = e.CellStyle.ForeColor;
								ControlPaint.DrawImageItem(e.Graphics, "Layout", item.Name, e.CellStyle.Font, rect, color1);
							}
							// アイテムビューポートだった場合
							else
							{
								// アイテム種別ビューポートだった場合
								if (item as ViewportData != null)
								{
									// Viewports are leaves, so only their label is indented.
									rect.X = rect.X + DpiHelper.ToDevice(60);
									rect.Width = rect.Width - DpiHelper.ToDevice(60);

									if (selected)
										color1 = e.CellStyle.SelectionForeColor;
									else
										color1 = e.CellStyle.ForeColor;
									ControlPaint.DrawImageItem(e.Graphics, "Viewport", item.Name, e.CellStyle.Font, rect, color1);
								}
							}
						}
						e.Handled = true;

						break;
					// 色
					case 1:
						// アイテム種別レイアウトだった場合
						if (item as LayoutData != null)
						{
							l = (LayoutData)item;

							// A colour value of 0 is drawn with the literal label instead of a
							// swatch value.
							if (l.Color == 0)
							{
								if (selected)
									cl2 = e.CellStyle.SelectionBackColor;
								else
									cl2 = e.CellStyle.BackColor;

								if (selected)
									cl1 = e.CellStyle.SelectionForeColor;
								else
									cl1 = e.CellStyle.ForeColor;

								rect = e.CellBounds;
								t = "色なし";
								ControlPaint.DrawRGBColorItem(e.Graphics, l.Color, t, e.CellStyle.Font, rect, cl1, cl2);
							}
							else
							{
								if (selected)
									cl2 = e.CellStyle.SelectionBackColor;
								else
									cl2 = e.CellStyle.BackColor;

								if (selected)
									cl1 = e.CellStyle.SelectionForeColor;
								else
									cl1 = e.CellStyle.ForeColor;

								rect = e.CellBounds;
								ControlPaint.DrawRGBColorItem(e.Graphics, l.Color, e.CellStyle.Font, rect, cl1, cl2);
							}

							// セルのボーダーを描画する
							rect = e.CellBounds;
							// PaintBackground skips this cell for layouts, so the border has to be
							// painted here after the swatch.
							e.Paint(rect, DataGridViewPaintParts.Border);
						}
						// Group and viewport rows in the colour column keep only the background
						// painted by PaintBackground.
						e.Handled = true;

						break;
					// 表示
					case 2:
						// アイテム種別レイアウトだった場合
						if (item as LayoutData != null)
						{
							if (((LayoutData)item).Hide == true)
								s = "非表示";
							else
								s = "表示";

							DrawTextItem(s, selected, e);
						}
						e.Handled = true;
						break;
					// 用紙
					case 3:
						// アイテム種別レイアウトだった場合
						if (item as LayoutData != null)
						{
							l = (LayoutData)item;
							DrawTextItem(l.PaperSize, selected, e);
						}
						e.Handled = true;
						break;
					// 尺度
					case 4:
						// アイテム種別レイアウトだった場合
						if (item as LayoutData != null)
						{
							l = (LayoutData)item;
							// A layout can hold several scales, and all of them are shown in one
							// cell.
							t = CreateViewScaleString(l.ViewScales);
							DrawTextItem(t, selected, e);
						}
						// アイテムビューポートだった場合
						else
						{
							if (item as ViewportData != null)
							{
								vp = (ViewportData)item;
								// A viewport has a single scale, obtained from GetViewScale.
								t = CreateViewScaleString(GetViewScale(vp));
								DrawTextItem(t, selected, e);
							}
						}
						e.Handled = true;

						break;
					// 作成図枠 特別処理
					case 5:
						// アイテムビューポートだった場合
						if (item as ViewportData != null)
						{
							vp = (ViewportData)item;
							t = vp.Name;
							// The placeholder name means the viewport's name comes from its
							// layout, so the real name is looked up before the counter is read.
							if (t == "(レイアウト名と同じ)")
								t = GetViewNameDependOnLayout(vp.LayoutID);
							
							// A name that is missing from privateViewportEntity_Counter shows 0.
							int a = 0;
							if (privateViewportEntity_Counter.ContainsKey(t))
                                a = privateViewportEntity_Counter[t];
                            DrawTextItem(a.ToString(), selected, e);
						}
						e.Handled = true;
						break;
					// 中心位置
					case 6:
						// アイテムビューポートだった場合
						if (item as ViewportData != null)
						{
							Math.Point p = ((ViewportData)item).CenterPoint;
							// The point is rounded with Round(2) before it is formatted.
							p.Round(2);
							DrawTextItem(p.ToString(), selected, e);
						}
						e.Handled = true;
						break;
					// 共通図枠
					case 7:
						// アイテム種別レイアウトグループだった場合
						if (item as LayoutGroupData != null)
						{
							LayoutGroupData lg = (LayoutGroupData)item;
							// t3 and f are shared through ref across all of the group's layouts,
							// so GetCommonFramePrint builds one combined string for the whole
							// group.
							t3 = "";
							bool f = false;
							foreach (LayoutData l2 in GetLayoutDatasFromLayoutGroup(lg.Name))
								GetCommonFramePrint(l2.ID, ref t3, ref f);

							DrawTextItem(t3, selected, e);
						}
						// アイテム種別レイアウトだった場合
						else
						{
							if (item as LayoutData != null)
							{
								l = (LayoutData)item;
								t2 = "";
								bool f2 = false;
								// A layout gets the same call once, starting from an empty string
								// and a false flag.
								GetCommonFramePrint(l.ID, ref t2, ref f2);
								DrawTextItem(t2, selected, e);
							}
							// アイテムビューポートだった場合
							else
							{
								if (item as ViewportData != null)
								{
									vp = (ViewportData)item;
									DrawTextItem(vp.GetCellDisplayFramePrint(), selected, e);
								}
							}
						}
						e.Handled = true;
						break;
					// 取出図枠
					case 8:
						// アイテム種別レイアウトグループだった場合
						if (item as LayoutGroupData != null)
						{
							LayoutGroupData lg2 = (LayoutGroupData)item;
							t = "";
							bool f3 = false;
							// This builds the combined string the same way as the common-frame
							// column, but with GetViewportNamePrintForDisplay and one shared text
							// and flag.
							foreach (LayoutData l2 in GetLayoutDatasFromLayoutGroup(lg2.Name))
								GetViewportNamePrintForDisplay(l2.ID, ref t, ref f3);

							DrawTextItem(t, selected, e);
						}
						// アイテム種別レイアウトだった場合
						else
						{
							if (item as LayoutData != null)
							{
								l = (LayoutData)item;
								t1 = "";
								bool f4 = false;
								GetViewportNamePrintForDisplay(l.ID, ref t1, ref f4);
								DrawTextItem(t1, selected, e);
							}
							// アイテムビューポートだった場合
							else
							{
								if (item as ViewportData != null)
								{
									vp = (ViewportData)item;
									DrawTextItem(vp.GetCellDisplayViewportNamePrint(), selected, e);
								}
							}
						}
						e.Handled = true;
						break;
				}
			}

			GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// Layouts in column 1 get no background, because the colour swatch covers the cell.
        /// Unselected group rows get an AliceBlue fill plus border to stand out. Every other case
        /// uses the grid's standard background with the selection highlight.
        /// </summary>
        private void PaintBackground(ItemData item, bool selected, DataGridViewCellPaintingEventArgs e)
		{
			if (e.ColumnIndex == 1)
			{
				if (item as LayoutData != null)
				{
					GC.KeepAlive(this);
					return;
				}
			}

            if (item as LayoutGroupData != null && selected == false)
			{
				Rectangle r;
				Color c = Color.AliceBlue;
				r = e.CellBounds;
				ControlPaint.FillRectangle(e.Graphics, r, c);
				r = e.CellBounds;
				e.Paint(r, DataGridViewPaintParts.Border);
			}
			else
			{
				Rectangle bounds = e.CellBounds;
				e.PaintBackground(bounds, selected);
			}
			GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws text in a caller-given rectangle, using the selection foreground colour when
        /// selected.
        /// </summary>
        private void DrawTextItem(string text, bool selected, Rectangle bounds, DataGridViewCellPaintingEventArgs e)
		{
			Color color;

			if (selected)
				color = e.CellStyle.SelectionForeColor;
			else
				color = e.CellStyle.ForeColor;

			ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, bounds, color);
			GC.KeepAlive(this);
        }

		/// <summary>
		/// Draws text across the whole cell. CellPainting uses this form for all its text columns.
		/// </summary>
		private void DrawTextItem(string text, bool selected, DataGridViewCellPaintingEventArgs e)
		{
			Color color;
            if (selected)
				color = e.CellStyle.SelectionForeColor;
			else
				color = e.CellStyle.ForeColor;

			Rectangle bounds = e.CellBounds;
			
			ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, bounds, color);
			GC.KeepAlive(this);
        }

        /// <summary>
        /// Formats a scale as "1/" plus the value's default ToString. For example, 200 gives
        /// "1/200" and 0.5 gives "1/0.5".
        /// </summary>
        private string CreateViewScaleString(double viewScale)
		{
			double t = viewScale;
			string result = "1/" + t.ToString();
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Lists the scales largest first, separated by commas. For example, values {100, 50, 200}
		/// sort to [50, 100, 200], reverse to [200, 100, 50] and give "1/200,1/100,1/50". An empty
		/// dictionary gives "".
		/// </summary>
		private string CreateViewScaleString(Dictionary<UInt32, double> viewScales)
		{
			List<double> scales = new List<double>();

			foreach (double d in viewScales.Values)
				scales.Add(d);

			scales.Sort();
			scales.Reverse();

			string result = "";

			for (var i = 0; i < scales.Count; i++)
			{
				result = result + CreateViewScaleString(scales[i]);
				if (i != scales.Count - 1)
					result = result + ",";
			}

			GC.KeepAlive(this);
			return result;
		}

	    /// <summary>
	    /// A left click in column 0 toggles a row only inside its box's hit zone, with e.X measured
	    /// from the cell's left edge. A group's zone is below 20 device units and a layout's zone
	    /// is strictly between 20 and 40. The current Collapse state is passed to GroupExpand,
	    /// which is true for a collapsed row, the same value ExpandVisibleLayout uses to expand.
	    /// </summary>
	    private void DataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
		{
			ItemData item;
			bool collapse;
			LayoutData l;
			bool collapse2;
			LayoutGroupData lg;

			if (e.Button == MouseButtons.Left)
			{
				if (e.RowIndex >= 0 && e.RowIndex < dataGridView.Rows.Count)
				{
					// タブアイテムに対するコラプス
					if (e.ColumnIndex == 0)
					{
						item = (ItemData)dataGridView.Rows[e.RowIndex].Tag;

						// アイテム種別レイアウトグループだった場合
						if (item as LayoutGroupData != null)
						{
							lg = (LayoutGroupData)item;
							if (e.X < DpiHelper.ToDevice(20))
							{
								collapse2 = lg.Collapse;
								GroupExpand(e.RowIndex, collapse2);
							}
						}
						else
						{
							// アイテム種別レイアウトだった場合
							if (item as LayoutData != null)
							{
								l = (LayoutData)item;
								if (e.X > DpiHelper.ToDevice(20) && e.X < DpiHelper.ToDevice(40))
								{
									collapse = l.Collapse;
									GroupExpand(e.RowIndex, collapse);
								}
							}
						}
					}
				}
			}
		}

        /// <summary>
        /// Rows hidden by a collapse are deselected first, so the counts in UpdateButtonStatus only
        /// see visible rows.
        /// </summary>
        private void DataGridView_SelectionChanged(object sender, EventArgs e)
		{
			foreach (DataGridViewRow r in dataGridView.SelectedRows)
			{
				if (r.Visible == false)
				{
					r.Selected = false;
				}
			}
			UpdateButtonStatus();
		}

        /// <summary>
        /// Each button's state depends on which kinds of rows are selected. The checks run in order
        /// and return at the first match, and Delete is enabled whenever anything is selected.
        /// </summary>
        private void UpdateButtonStatus()
		{
			int groups;
			int layouts;
			int viewports;

			groups = GetSelectedGroupCount();
			layouts = GetSelectedLayoutCount();
			viewports = GetSelectedViewportCount();

			// グループ、レイアウト、ビューポートの選択が0個の場合
			if (layouts <= 0 && groups <= 0 && viewports <= 0)
				delButton.Enabled = false;
			else
				delButton.Enabled = true;

			// レイアウトのみ選択されている場合
			if (layouts > 0 && groups == 0 && viewports == 0)
			{
				editButton.Enabled = true;
				copyButton.Enabled = true;
				// Up is disabled when the topmost layout qualifies under IsSelectedTopLayoutRow,
				// and Down is disabled when the bottom layout qualifies under
				// IsSelectedBottomLayoutRow.
				upButton.Enabled = IsSelectedTopLayoutRow() == false;
				downButton.Enabled = IsSelectedBottomLayoutRow() == false;
				selectViewOnlyButton.ButtonEnabled = false;
				return;
			}

			// グループが1つだけしか選択されていない場合
			if (layouts == 0 && groups == 1 && viewports == 0)
			{
				editButton.Enabled = true;
				copyButton.Enabled = true;
				upButton.Enabled = IsSelectedTopGroupRow() == false;
				downButton.Enabled = IsSelectedBottomGroupRow() == false;
				selectViewOnlyButton.ButtonEnabled = false;
				return;
			}
			// グループが複数選択されている場合
			else if (layouts == 0 && groups > 0 && viewports == 0)
			{
				editButton.Enabled = false;
				copyButton.Enabled = true;
				upButton.Enabled = IsSelectedTopGroupRow() == false;
				downButton.Enabled = IsSelectedBottomGroupRow() == false;
				selectViewOnlyButton.ButtonEnabled = false;
				return;
			}
			// グループとレイアウトが選択されている場合
			else if (groups > 0 && viewports == 0)
			{
				editButton.Enabled = false;
				copyButton.Enabled = true;
				upButton.Enabled = false;
				downButton.Enabled = false;
				selectViewOnlyButton.ButtonEnabled = false;
				return;
			}

			// ビューポートのみ選択されている場合
			if (layouts == 0 && groups == 0 && viewports > 0)
			{
				// With only viewports selected, Edit also depends on IsSelectedLockView, and the
				// view-only button is the one turned on.
				editButton.Enabled = IsSelectedLockView() == false;
				copyButton.Enabled = false;
				upButton.Enabled = false;
				downButton.Enabled = false;
				selectViewOnlyButton.ButtonEnabled = true;
				return;
			}

			// Any selection that includes viewports together with groups or layouts, or an empty
			// selection, disables all of these buttons.
			editButton.Enabled = false;
			copyButton.Enabled = false;
			upButton.Enabled = false;
			downButton.Enabled = false;
			selectViewOnlyButton.ButtonEnabled = false;
		}

		/// <summary>
		/// Counts selected rows by the type of their Tag. GetSelectedLayoutCount and
		/// GetSelectedViewportCount work the same way.
		/// </summary>
		private int GetSelectedGroupCount()
		{
			int i;
			int count = 0;

			for (i = 0; i < dataGridView.Rows.Count; i++)
			{
				if (dataGridView.Rows[i].Selected == true)
				{
					// アイテム種別レイアウトグループだった場合
					if (dataGridView.Rows[i].Tag as LayoutGroupData != null)
						count++;
				}
			}
			GC.KeepAlive(this);
			return count;
		}

		private int GetSelectedLayoutCount()
		{
			int i;
			int count = 0;

			for (i = 0; i < dataGridView.Rows.Count; i++)
			{
				if (dataGridView.Rows[i].Selected == true)
				{
					// アイテム種別レイアウトだった場合
					if (dataGridView.Rows[i].Tag as LayoutData != null)
						count++;
				}
			}
			GC.KeepAlive(this);
			return count;
		}

		private int GetSelectedViewportCount()
		{
			int i;
			int count = 0;

			for (i = 0; i < dataGridView.Rows.Count; i++)
			{
				if (dataGridView.Rows[i].Selected == true)
				{
					// アイテムビューポートだったら
					if (dataGridView.Rows[i].Tag as ViewportData != null)
						count++;
				}
			}
			GC.KeepAlive(this);
			return count;
		}


		/// <summary>
		/// Finds the first layout row from the top and counts the group rows above it. Returns true
		/// only if that layout exists, is selected and has at most one group above it.
		/// </summary>
		private bool IsSelectedTopLayoutRow()
		{
			int i;
			int n = 0;

			for (i = 0; i < dataGridView.Rows.Count; i++)
			{
				// アイテム種別レイアウトだったら
				if (dataGridView.Rows[i].Tag as LayoutData != null)
					break;

				// アイテム種別レイアウトグループだったら
				if (dataGridView.Rows[i].Tag as LayoutGroupData != null)
					n++;
			}
			// Examples: [G1, L1] with L1 selected gives n = 1 and returns true. [G1, G2, L1] gives
			// n = 2 and returns false. A grid with no layouts leaves i equal to Count and returns
			// false.
			if (i >= dataGridView.Rows.Count || dataGridView.Rows[i].Selected == false || n > 1)
			{
				GC.KeepAlive(this);
				return false;
			}
			else
			{
				GC.KeepAlive(this);
				return true;
			}
		}
		
		/// <summary>
		/// Finds the last layout row from the bottom and counts the group rows below it. Unlike the
		/// top check, any group below it gives false.
		/// </summary>
		private bool IsSelectedBottomLayoutRow()
		{
			int i;
			int n = 0;

			for (i = dataGridView.Rows.Count - 1; i >= 0; i--)
			{
				// アイテム種別レイアウトだったら
				if (dataGridView.Rows[i].Tag as LayoutData != null)
					break;

				// アイテム種別レイアウトグループだったら
				if (dataGridView.Rows[i].Tag as LayoutGroupData != null)
					n++;
			}
			// Example: [G1, L1, V1, G2] counts G2 and skips V1, so n = 1 and the result is false
			// even when L1 is selected.
			if (i < 0 || dataGridView.Rows[i].Selected == false || n > 0)
			{
				GC.KeepAlive(this);
				return false;
			}
			else
			{
				GC.KeepAlive(this);
				return true;
			}
		}
	}
}
