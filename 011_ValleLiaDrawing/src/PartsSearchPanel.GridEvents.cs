/*
 * Custom-paints, hit-tests, sorts and lays out a parts search grid. CellPainting draws column 0 as
 * a checkbox that mirrors row selection, and column 1 as a stacked text card with status images.
 * The click handler rebuilds the positions of those images from the cell's display rectangle, so
 * any layout change in painting needs a matching change there. The init flag is shared: while it
 * is true, painting shows no selection and SelectionChanged is not forwarded.
 * visibleComparisonType is set by clicks, read by painting and stored in Application.Parameters;
 * mouseDownRowIndex picks the pressed image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Drawing
{
	public partial class PartsSearchPanel : UserControl
	{
		/// <summary>
		/// Paints every data cell itself and sets Handled, so the grid's default painting is
		/// skipped; header cells have a negative index and keep default painting.
		/// </summary>
		public void dataGridViewParts_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{		
			if ((e.ColumnIndex >= 0) && (e.RowIndex >= 0))
			{
				{
					// While init is true (set by buttonClear_Click around ClearList), every row
					// paints as unselected, so rows show no highlight during the transient
					// selection.
					bool isrow = false;
					if (this.init)
					{
					}
					else
					{
						isrow = ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected);
					}
					Color bkcolor;
					if (isrow)
					{
						bkcolor = Color.FromArgb(210, 255, 255);
					}
					else
					{
						bkcolor = this.dataGridViewParts.BackColor;
					}

					// The whole cell is filled first because Handled suppresses default painting,
					// and this fill is the only thing that erases old content.
					Brush bkBrush = new SolidBrush(bkcolor);
					//背景重绘, 清除文字
					{
						Rectangle rect = e.CellBounds;

						e.Graphics.FillRectangle(bkBrush, rect);
					}
					bkBrush.Dispose();

					// The checkbox reflects row selection, not a stored value. It is 17 logical
					// pixels tall and sits 2 below the cell top, both scaled by
					// DpiHelper.ToDevice.
					if (e.ColumnIndex == 0)
					{
						int height_ck = DpiHelper.ToDevice(17);
						int margin_top_ck = DpiHelper.ToDevice(2);

						CheckState cs;
						Rectangle ckrect = e.CellBounds;
						ckrect.Y += margin_top_ck;
						ckrect.Height = height_ck;
						if (isrow)
						{
							cs = CheckState.Checked;
						}
						else
						{
							cs = CheckState.Unchecked;
						}
						ValleLia.Forms.ControlPaint.DrawCheckBox(e.Graphics, ckrect, cs, ValleLia.Forms.ButtonState.Normal);
					}
					else if (e.ColumnIndex == 1)
					{
						string name;
						Image icon;
						// Column 1 stacks six lines, advancing rect.Y by the current height after
						// each. With ToDevice as identity and cell top T, the lines start at T+2,
						// T+19 (names, 17 high), T+36, T+51 (content and position, 15 high), then
						// T+66 and T+81 (properties, 15 high).
						int margin_top = DpiHelper.ToDevice(2);

						int height1 = DpiHelper.ToDevice(17);
						int height2 = DpiHelper.ToDevice(15);
						int height3 = DpiHelper.ToDevice(15);

						int margin_left = DpiHelper.ToDevice(2);

						Rectangle rect = e.CellBounds;
						rect.X += margin_left;
						rect.Width -= margin_left;
						rect.Y += margin_top;

						// Every line below reads from this SearchItem; the later casts to
						// subclasses only add colour or images.
						SearchItem item = e.Value as SearchItem;

						Font ft = this.dataGridViewParts.Font;
						{
							FontStyle fs;
							Font nwft;
							Color color;

							rect.Height = height1;

							// The name lines use a font one point larger than the grid font,
							// always bold and also underlined on a selected row.
							fs = ft.Style | FontStyle.Bold;
							if (isrow)
							{
								fs |= FontStyle.Underline;
							}
							nwft = new Font(ft.FontFamily, ft.Size + 1, fs);
							color = Color.Blue;
							{
								string name1 = item.Name1;

								ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, name1, nwft, rect, color, bkcolor);
							}
							rect.Y += rect.Height;
							{
								Color color2 = Color.Blue;
								string name2 = item.Name2;

								ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, name2, nwft, rect, color2, bkcolor);
							}
							rect.Y += rect.Height;
							nwft.Dispose();
						}

						rect.Height = height2;

						{
							FontStyle fs = ft.Style | FontStyle.Bold;

							Font nwft = new Font(ft.FontFamily, ft.Size, fs);
							Color color = Color.Green;
							string contentText = item.ContentText;

							ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, contentText, nwft, rect, color, bkcolor);
							rect.Y += rect.Height;
							Color color5 = Color.Green;
							string positionText = item.PositionText;

							ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, positionText, nwft, rect, color5, bkcolor);
							rect.Y += rect.Height;
							nwft.Dispose();
						}

						// Fire compartment items draw both property lines in red with a bold copy
						// of the grid font; other items use the grid font and fore colour
						// unchanged.
						SearchItemOfFireCompartmentCheck searchItemOfBeamPenetrationForCheck = e.Value as SearchItemOfFireCompartmentCheck;

						rect.Height = height3;
						Color color3 = this.dataGridViewParts.ForeColor;
						Font ft2 = ft;
						if (searchItemOfBeamPenetrationForCheck != null)
						{
							color3 = Color.Red;
							FontStyle fs = ft.Style | FontStyle.Bold;
							ft2 = new Font(ft.FontFamily, ft.Size, fs);
						}
						{
							string property1 = item.Property1;

							ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, property1, ft2, rect, color3, bkcolor);
							rect.Y += rect.Height;
						}
						{
							string property2 = item.Property2;

							ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, property2, ft2, rect, color3, bkcolor);
							rect.Y += rect.Height;
						}

						SearchItemOfSleeveCheck searchItemOfBeamPenetrationForSleeveCheck = e.Value as SearchItemOfSleeveCheck;

						// Sleeve-check items get a status image in the top-right corner. It uses
						// the pressed image while this row is mouseDownRowIndex, otherwise the
						// unconfirmed or confirmed image.
						if (searchItemOfBeamPenetrationForSleeveCheck != null)
						{
							if (mouseDownRowIndex == e.RowIndex)
							{
								name = "BeamPenetrationComfirmedMouseDownButton";
								icon = Application.OtherImages[name];
							}
							else if (!searchItemOfBeamPenetrationForSleeveCheck.Comfirmed)
							{
								name = "BeamPenetrationUnconfirmedButton";
								icon = Application.OtherImages[name];
							}
							else
							{
								name = "BeamPenetrationComfirmedButton";
								icon = Application.OtherImages[name];
							}
							{
								Rectangle buttonRect = e.CellBounds;

								int defaultRightMargin = 5;
								// The image sits 5 pixels in from the right edge: with Right 300
								// and an image 24 wide, x = 300 - 5 - 24 = 271.
								int x = buttonRect.Right + (-defaultRightMargin) - icon.Width;
								Rectangle iconRect = new Rectangle(x, buttonRect.Top, icon.Width, icon.Height);
								e.Graphics.DrawImage(icon, iconRect);
							}

							name = "BeamPenetrationExaminationButton";
							Image icon2 = Application.OtherImages[name];
							int defaultRightMargin2 = 10;

							// When Ng is set, a second image goes left of the status image, 4
							// pixels lower. With Right 300, a status image 24 wide and this image
							// 16 wide, x2 = 300 - 10 - 24 - 16 = 250. It depends on icon already
							// holding the status image.
							if (searchItemOfBeamPenetrationForSleeveCheck.Ng)
							{
								Rectangle buttonRect = e.CellBounds;
								int y = buttonRect.Top + 4;
								int x2 = buttonRect.Right + (-defaultRightMargin2) - icon.Width - icon2.Width;
								Rectangle exclamationRect = new Rectangle(x2, y, icon2.Width, icon2.Height);
								e.Graphics.DrawImage(icon2, exclamationRect);
							}
						}

						{
							// Fire compartment items get the same status image and Ng image, with
							// the same rules and positions as sleeve-check items.
							SearchItemOfFireCompartmentCheck ieacbpfc = e.Value as SearchItemOfFireCompartmentCheck;
							if (ieacbpfc != null)
							{
								if (mouseDownRowIndex == e.RowIndex)
								{
									name = "BeamPenetrationComfirmedMouseDownButton";
									icon = Application.OtherImages[name];
								}
								else if (!ieacbpfc.Comfirmed)
								{
									name = "BeamPenetrationUnconfirmedButton";
									icon = Application.OtherImages[name];
								}
								else
								{
									name = "BeamPenetrationComfirmedButton";
									icon = Application.OtherImages[name];
								}
								{
									Rectangle buttonRect = e.CellBounds;
									int defaultRightMargin = 5;
									int x = buttonRect.Right + (-defaultRightMargin) - icon.Width;
									Rectangle iconRect = new Rectangle(x, buttonRect.Top, icon.Width, icon.Height);
									e.Graphics.DrawImage(icon, iconRect);
								}

								name = "BeamPenetrationExaminationButton";
								Image icon2 = Application.OtherImages[name];
								int defaultRightMargin2 = 10;

								if (ieacbpfc.Ng)
								{
									Rectangle buttonRect = e.CellBounds;
									int y = buttonRect.Top + 4;
									int x2 = buttonRect.Right + (-defaultRightMargin2) - icon.Width - icon2.Width;
									Rectangle exclamationRect = new Rectangle(x2, y, icon2.Width, icon2.Height);
									e.Graphics.DrawImage(icon2, exclamationRect);
								}
							}
						}

						//接続検査結果状態のアイコンを追加します。
						SearchItemOfConnectInspect searchItemOfBeamPenetrationForConInspect = item as SearchItemOfConnectInspect;
						// The connect inspection image is chosen in this order: a ConnectTargetID
						// of 0 gives NG; otherwise a nonzero Error gives Warning and zero gives
						// OK. Its margin is DPI-scaled, while the other images use fixed pixels.
						if (searchItemOfBeamPenetrationForConInspect != null)
						{
							int defaultMargin = DpiHelper.ToDevice(5);
							if (searchItemOfBeamPenetrationForConInspect.ConnectTargetID != 0)
							{
								if (searchItemOfBeamPenetrationForConInspect.Error != 0)
								{
									name = "ConnectInspect.Warning";
									icon = Application.OtherImages[name];
								}
								else
								{
									name = "ConnectInspect.OK";
									icon = Application.OtherImages[name];
								}
							}
							else
							{
								name = "ConnectInspect.NG";	//NG
								icon = Application.OtherImages[name];
							}
							if (icon != null)
							{
								Rectangle buttonRect = e.CellBounds;
								//ボタン上部の右端に配置する
								Rectangle iconRect = new Rectangle(buttonRect.Right - defaultMargin - icon.Width, buttonRect.Top, icon.Width, icon.Height);
								e.Graphics.DrawImage(icon, iconRect);
							}
						}

						//選択行かつ当アイテムが図面比較対象アイテムの場合のみ図面比較アイコンを追加します。
						SearchItemOfDrawingsComparison searchItemOfBeamPenetrationForDrawingsComparison = item as SearchItemOfDrawingsComparison;
						// The drawings comparison button is drawn only on selected rows; the click
						// handler also reacts to it only on rows that were already selected.
						if (isrow && searchItemOfBeamPenetrationForDrawingsComparison != null)
						{
							name = "DrawingsComparisonButtonFrame";
							icon = Application.OtherImages[name];

							Rectangle buttonRect = e.CellBounds;
							int y = buttonRect.Top + 8;
							int defaultRightMargin = 12;
							int x = buttonRect.Right + (-defaultRightMargin) - icon.Width;
							Rectangle iconRect = new Rectangle(x, y, icon.Width, icon.Height);
							{
								// The button outline is an octagon with 6-pixel cut corners.
								// Points 0–3 run down the left side and points 4–7 run back up the
								// right, which lets the Both case split the shape into left and
								// right halves.
								int buttonCornerRadius = 6;

								GraphicsPath buttonGP = new GraphicsPath(); ;
								List<Point> points = new List<Point>();
								{
									{
										Point point = new Point(buttonCornerRadius, 0);
										points.Add(point);
									}
									{
										Point point = new Point(0, buttonCornerRadius);
										points.Add(point);
									}
									{
										Point point = new Point(0, icon.Height - buttonCornerRadius);
										points.Add(point);
									}
									{
										Point point = new Point(buttonCornerRadius, icon.Height);
										points.Add(point);
									}
									{
										Point point = new Point(icon.Width - buttonCornerRadius, icon.Height);
										points.Add(point);
									}
									{
										Point point = new Point(icon.Width, icon.Height - buttonCornerRadius);
										points.Add(point);
									}
									{
										Point point = new Point(icon.Width, buttonCornerRadius);
										points.Add(point);
									}
									{
										Point point = new Point(icon.Width - buttonCornerRadius, 0);
										points.Add(point);
									}
									// Point is a struct, so each offset copy must be written back
									// into the list for the move to iconRect take effect.
									for (int i = 0; i < points.Count; ++i)
									{
										Point point = points[i];
										point.Offset(iconRect.Location);
										points[i] = point;
									}
									buttonGP.AddLines(points.ToArray());
								}
								Region buttonR = new Region(buttonGP);

								Color afterColor;
								Color beforeColor;

								beforeColor = Application.SystemColors.DrawingsComparisonDelete;
								afterColor = Application.SystemColors.DrawingsComparisonAdd;

								// The fill shows the current comparison mode: Before uses the
								// delete colour, After the add colour, and Both splits the button
								// diagonally. Any other value leaves it unfilled.
								switch (visibleComparisonType)
								{
									case SearchItemOfDrawingsComparison.ComparisonTypes.Before:
										{
											SolidBrush brush = new SolidBrush(beforeColor);
											e.Graphics.FillRegion(brush, buttonR);
										}
										break;
									case SearchItemOfDrawingsComparison.ComparisonTypes.After:
										{
											SolidBrush brush = new SolidBrush(afterColor);
											e.Graphics.FillRegion(brush, buttonR);
										}
										break;
									case SearchItemOfDrawingsComparison.ComparisonTypes.Both:
										{
											// The diagonal runs at 45 degrees through the centre.
											// With width 40 and height 20, it goes from x 30 at
											// the top to x 10 at the bottom, relative to the
											// button.
											int half_width = icon.Width / 2;

											int topx = (icon.Height / 2) + half_width;
											Point pointT = new Point(topx, 0);
											int bottomx = half_width - (icon.Height / 2);
											Point pointB = new Point(bottomx, icon.Height);
											pointT.Offset(iconRect.Location);
											pointB.Offset(iconRect.Location);

											Region beforeR;
											{
												GraphicsPath beforeGP = new GraphicsPath();
												{
													List<Point> beforePoints = new List<Point>();
													beforePoints.Add(points[0]);
													beforePoints.Add(points[1]);
													beforePoints.Add(points[2]);
													beforePoints.Add(points[3]);
													// The left polygon stops one pixel left of the
													// diagonal and the right polygon starts one pixel
													// right, which leaves a 2-pixel strip for the
													// blended colour.
													beforePoints.Add(new Point(pointB.X - 1, pointB.Y));
													beforePoints.Add(new Point(pointT.X - 1, pointT.Y));
													beforeGP.AddLines(beforePoints.ToArray());
												}
												beforeR = new Region(beforeGP);
											}

											SolidBrush beforeBrush = new SolidBrush(beforeColor);

											e.Graphics.FillRegion(beforeBrush, beforeR);

											Region afterR;
											{
												GraphicsPath afterGP = new GraphicsPath();
												{
													List<Point> afterPoints = new List<Point>();
													afterPoints.Add(new Point(pointT.X + 1, pointT.Y));
													afterPoints.Add(new Point(pointB.X + 1, pointB.Y));
													afterPoints.Add(points[4]);
													afterPoints.Add(points[5]);
													afterPoints.Add(points[6]);
													afterPoints.Add(points[7]);
													afterGP.AddLines(afterPoints.ToArray());
												}

												afterR = new Region(afterGP);
											}

											SolidBrush afterBrush = new SolidBrush(afterColor);

											e.Graphics.FillRegion(afterBrush, afterR);

											Region betweenR;
											{
												GraphicsPath betweenGP = new GraphicsPath();
												{
													List<Point> betweenPoints = new List<Point>();
													betweenPoints.Add(new Point(pointT.X - 1, pointT.Y));
													betweenPoints.Add(new Point(pointB.X - 1, pointB.Y));
													betweenPoints.Add(new Point(pointB.X + 1, pointB.Y));
													betweenPoints.Add(new Point(pointT.X + 1, pointT.Y));
													betweenGP.AddLines(betweenPoints.ToArray());
												}

												betweenR = new Region(betweenGP);
											}

											Color bC;
											{
												// The strip colour is the channel-wise average of
												// the two colours; for example, red channels of 200
												// and 0 give 100.
												int r = (afterColor.R + beforeColor.R) / 2;
												if (r > 255)
												{
													r = 255;
												}
												int g = (afterColor.G + beforeColor.G) / 2;
												if (g > 255)
												{
													g = 255;
												}
												int b = (afterColor.B + beforeColor.B) / 2;
												if (b > 255)
												{
													b = 255;
												}
												bC = Color.FromArgb(255, (byte)r, (byte)g, (byte)b);
											}

											SolidBrush betweenBrush = new SolidBrush(bC);

											e.Graphics.FillRegion(betweenBrush, betweenR);
										}
										break;
									default:
										break;
								}

							}
							// The frame image is drawn at its natural size on top of the filled
							// shape, so it must keep the same size as iconRect for the outline to
							// line up.
							e.Graphics.DrawImage(icon, iconRect.Location);
						}
					}
					e.Handled = true;
				}
			}

			// Keeps this control reachable until the handler has finished using it; the same call
			// closes the other handlers.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Notifications are suppressed while init is true, so the selection changes made while
		/// clearing the list do not reach PartsSearchPanelSelectionChanged.
		/// </summary>
		public void dataGridViewParts_SelectionChanged(object sender, EventArgs e)
		{
			if (this.init)
			{
			}
			else
			{
				this.PartsSearchPanelSelectionChanged();
			}
		}

		/// <summary>
		/// Only left clicks on existing data rows are handled; any other click returns without
		/// changing anything.
		/// </summary>
		public void dataGridViewParts_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				ValleLia.Forms.Controls.DataGridView dgv = this.dataGridViewParts;
				if ((e.RowIndex < dgv.Rows.Count) && (e.Button == MouseButtons.Left))
				{
					{
						if (e.ColumnIndex == 0)
						{
							// Shift selects a range from the current cell's row (row 0 if there is
							// no current cell) to the clicked row and passes on whether Ctrl is
							// also held.
							if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
							{
								int currentcellrow;
								if (dataGridViewParts.CurrentCell != null)
								{
									currentcellrow = dataGridViewParts.CurrentCell.RowIndex;
								}
								else
								{
									currentcellrow = 0;
								}
								SelectItemsWithShiftKey(currentcellrow, e.RowIndex, ((Control.ModifierKeys & Keys.Control) == Keys.Control));
							}
							else
							{
								// In the checkbox column, a plain click goes to
								// SelectItemsWithCtrlKey, just like a Ctrl click in column 1.
								SelectItemsWithCtrlKey(e.RowIndex);
							}
						}
						else if (e.ColumnIndex == 1)
						{
							// Selection is read before anything changes it; it decides whether the
							// comparison button can respond.
							bool selected = this.dataGridViewParts.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected;

							if (SleeveCheckMode)
							{
								if (this.dataGridViewParts.Rows[e.RowIndex].Cells[e.ColumnIndex].Value is SearchItemOfSleeveCheck)
								{
									string name = "BeamPenetrationUnconfirmedButton";
									Image icon = Application.OtherImages[name];

									// The button rectangle is built as in painting: the right edge
									// minus 5 minus the image width, at the cell top. It uses the
									// unconfirmed image's size for every state.
									Rectangle rect = this.dataGridViewParts.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);

									int rightmargin = -5 - icon.Width;
									int right = rect.Right + rightmargin;
									Rectangle buttonRect = new Rectangle(right, rect.Top, icon.Width, icon.Height);

									{
										Rectangle buttonRect2 = buttonRect;
										// e.Location is relative to the cell, so the rectangle is
										// moved into cell coordinates. For a display rectangle at
										// (10,40) with Right 310 and an image 24 wide, the button
										// at (281,40) becomes (271,0).
										buttonRect2.Offset(new Point(-rect.X, -rect.Y));
										Point mouskpos = e.Location;

										// A click on the status button selects the row only if it
										// is not already selected, then returns and skips the
										// Shift and Ctrl handling below.
										if (buttonRect2.Contains(mouskpos))
										{
											if (!selected)
											{
												SelectOneItemOnItemColumn(e.RowIndex);
											}
											GC.KeepAlive(this);
											return;
										}
									}				
								}
							}
							else if (FireCompartmentMode)
							{
								if (this.dataGridViewParts.Rows[e.RowIndex].Cells[e.ColumnIndex].Value is SearchItemOfFireCompartmentCheck)
								{
									string name = "BeamPenetrationUnconfirmedButton";
									Image icon = Application.OtherImages[name];

									Rectangle rect = this.dataGridViewParts.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);

									int rightmargin = -5 - icon.Width;
									int right = rect.Right + rightmargin;
									Rectangle buttonRect = new Rectangle(right, rect.Top, icon.Width, icon.Height);

									{
										Rectangle buttonRect2 = buttonRect;
										buttonRect2.Offset(new Point(-rect.X, -rect.Y));
										Point mouskpos = e.Location;

										if (buttonRect2.Contains(mouskpos))
										{
											if (!selected)
											{
												SelectOneItemOnItemColumn(e.RowIndex);
											}
											GC.KeepAlive(this);
											return;
										}
									}
								}
							}

							if (selected)
							{
								if (DrawingsComperisonMode)
								{
									if (this.dataGridViewParts.Rows[e.RowIndex].Cells[e.ColumnIndex].Value is SearchItemOfDrawingsComparison)
									{
										string name = "DrawingsComparisonButtonFrame";
										Image icon = Application.OtherImages[name];

										Rectangle rect = this.dataGridViewParts.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);

										// The hit rectangle for the comparison button is 8 pixels
										// below the cell top and uses a right margin of 10 plus
										// the image width.
										int y = rect.Top + 8;
										int rightmargin = -10 - icon.Width;
										int right = rect.Right + rightmargin;
										Rectangle buttonRect = new Rectangle(right, y, icon.Width, icon.Height);

										{
											Rectangle buttonRect2 = buttonRect;
											buttonRect2.Offset(new Point(-rect.X, -rect.Y));
											Point mouskpos = e.Location;

											if (buttonRect2.Contains(mouskpos))
											{
												// Each click cycles the mode Before → After → Both →
												// Before; any other value starts again at Both.
												switch (visibleComparisonType)
												{
													case SearchItemOfDrawingsComparison.ComparisonTypes.Before:
														visibleComparisonType = SearchItemOfDrawingsComparison.ComparisonTypes.After;
														break;
													case SearchItemOfDrawingsComparison.ComparisonTypes.After:
														visibleComparisonType = SearchItemOfDrawingsComparison.ComparisonTypes.Both;
														break;
													case SearchItemOfDrawingsComparison.ComparisonTypes.Both:
														visibleComparisonType = SearchItemOfDrawingsComparison.ComparisonTypes.Before;
														break;
													default:
														visibleComparisonType = SearchItemOfDrawingsComparison.ComparisonTypes.Both;
														break;
												}
												// Every selected item gets its fixed colour
												// reapplied, and the entity IDs of comparison items
												// are gathered so the document redraws them in the
												// new mode.
												SearchItem[] items = this.GetSelectedItems();
												UInt32CollectionDictionary allids = new UInt32CollectionDictionary();
												for (int i = 0; i < items.Length; ++i)
												{
													SearchItem item = items[i];
													this.SetEntityFixColor(item, true);

													SearchItemOfDrawingsComparison drawingsComparison = item as SearchItemOfDrawingsComparison;
													if (drawingsComparison != null)
													{
														allids.AddRange(drawingsComparison.GetAllEntityIDs());
													}
												}
												this.SetSelectEntities(items);

												this.Document.SetUpdateDrawEntityByModelEntity(allids);
												this.dataGridViewParts.Update();
												this.dataGridViewParts.Invalidate();
												this.Document.SetRedrawLayout();
												this.Document.RedrawShading();

												{
													// The new mode is stored in Application.Parameters
													// under this key.
													SearchItemOfDrawingsComparison.ComparisonTypes type = visibleComparisonType;
													string key = "PartsSearchPanel.VisibleComparisonType";

													Application.Parameters.SetValue<SearchItemOfDrawingsComparison.ComparisonTypes>(key, type);
												}
												GC.KeepAlive(this);

												return;
											}
										}
									}
								}
							}
							// A click elsewhere selects normally: Shift selects a range, Ctrl goes
							// to SelectItemsWithCtrlKey, and a plain click selects just this row.
							if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
							{
								int currentcellrow;
								if (dataGridViewParts.CurrentCell != null)
								{
									currentcellrow = dataGridViewParts.CurrentCell.RowIndex;
								}
								else
								{
									currentcellrow = 0;
								}
								SelectItemsWithShiftKey(currentcellrow, e.RowIndex, ((Control.ModifierKeys & Keys.Control) == Keys.Control));
							}
							else if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
							{
								SelectItemsWithCtrlKey(e.RowIndex);
							}
							else
							{
								SelectOneItemOnItemColumn(e.RowIndex);
							}
						}
						GC.KeepAlive(this);
						return;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The sort ignores the clicked column and compares the SearchItem in column 1 of each row.
		/// A row without an item goes after a row with one.
		/// </summary>
		public void dataGridViewParts_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
		{
			SearchItem item1 = this.dataGridViewParts.Rows[e.RowIndex1].Cells[1].Value as SearchItem;
			SearchItem item2 = this.dataGridViewParts.Rows[e.RowIndex2].Cells[1].Value as SearchItem;

			if (item1 == null)
			{
				if (item2 == null)
				{
					e.SortResult = 0;
				}
				else
				{
					e.SortResult = 1;
				}
			}
			else if (item2 == null)
			{
				e.SortResult = -1;
			}
			else
			{
				// Each comparison runs only while the result so far is 0, so the keys act as
				// tie-breakers in order: EntityName, Name1, Name2, LayerName, BasePoint.Z,
				// PositionText, X, Y.
				if (e.SortResult == 0)
				{
					e.SortResult = item1.EntityName.CompareTo(item2.EntityName);
				}
				if (e.SortResult == 0)
				{
					e.SortResult = item1.Name1.CompareTo(item2.Name1);
				}
				if (e.SortResult == 0)
				{
					e.SortResult = item1.Name2.CompareTo(item2.Name2);
				}
				if (e.SortResult == 0)
				{
					e.SortResult = item1.LayerName.CompareTo(item2.LayerName);
				}
				if (e.SortResult == 0)
				{
					e.SortResult = item1.BasePoint.Z.CompareTo(item2.BasePoint.Z);
				}
				if (e.SortResult == 0)
				{
					e.SortResult = item1.PositionText.CompareTo(item2.PositionText);
				}
				if (e.SortResult == 0)
				{
					e.SortResult = item1.BasePoint.X.CompareTo(item2.BasePoint.X);
				}
				if (e.SortResult == 0)
				{
					e.SortResult = item1.BasePoint.Y.CompareTo(item2.BasePoint.Y);
				}
				e.Handled = true;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// init is true only during ClearList, so painting and SelectionChanged ignore the rows'
		/// transient state. ClearList returns the IDs of entities that need redrawing; null means
		/// no follow-up.
		/// </summary>
		public void buttonClear_Click(object sender, EventArgs e)
		{
			this.init = true;
			UInt32CollectionDictionary clearid = this.ClearList();
			this.init = false;
			if (clearid != null)
			{
				// The document's entity selection is then synced to whatever grid rows are still
				// selected, and the cleared entities are redrawn.
				this.SetSelectEntities(this.GetSelectedItems());
				if (clearid.Count > 0)
				{
					this.Document.SetUpdateDrawEntityByModelEntity(clearid);
				}
				this.Document.SetRedrawLayout();
				this.Document.RedrawShading();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Both message labels are centred horizontally over the grid. labelMsg1 ends at the
		/// vertical middle and labelMsg2 starts one label height below it. With Y 0, height 200 and
		/// labels 20 high, y1 is 80 and y2 is 120.
		/// </summary>
		public void dataGridViewParts_Resize(object sender, EventArgs e)
		{
			Rectangle area = this.dataGridViewParts.Bounds;
			int y1 = area.Y + area.Height / 2 - this.labelMsg1.Height;
			int x1 = area.X + (area.Width - this.labelMsg1.Width) / 2;

			Point point1 = new Point(x1, y1);
			this.labelMsg1.Location = point1;

			int y2 = area.Y + area.Height / 2 + this.labelMsg2.Height;
			int x2 = area.X + (area.Width - this.labelMsg2.Width) / 2;

			Point point2 = new Point(x2, y2);
			this.labelMsg2.Location = point2;
			GC.KeepAlive(this);
		}
	}
}
