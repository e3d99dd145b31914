/*
 * Lets the user edit layout and viewport rows held in the grid, where each row's Tag is an
 * ItemData (group, layout or viewport). EditLayout and EditViewport follow the same pattern: they
 * scan the selected rows, merge values that agree, leave differing ones marked as empty, fill a
 * modal dialog, and on OK write the dialog's values back to every selected row. Layout edits can
 * also move rows to another group, and print settings are gathered from and pushed to the
 * viewports of each layout. CopyButton_Click duplicates selected groups and layouts, inserting the
 * copies back into the same grid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	public partial class LayoutTabSettingDialog : System.Windows.Forms.Form
	{
        #region Layout関係
        //-------------------------------------------------------------------------------
        // Layoutデータ情報取得
        #region [private] レイアウト情報編集
		[SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods")]
		private void EditLayout()
		{
			// The dialog is filled in two stages: group names are added during the scan below,
			// then the merged values are set once the scan is done.
			LayoutTabSettingEditDialog dlg = new LayoutTabSettingEditDialog();
			LayoutData layout;
			List<double> list;

			string groupName = "";
			int n,i;
			int count = 0;


			//----------------------------
			// データ情報取得
			string name = null;
			// Each isEmpty flag starts true. The first selected layout sets it to false with its
			// own value, and any later layout that differs sets it back to true, so the dialog
			// shows a blank field for mixed values.
			bool isEmptyTabColor = true;
			uint tabColor = 0;
			bool isEmptyTabGroup = true;
			string tabGroup = groupName;
			bool isEmptyTabShow = true;
			bool tabShow = true;
			bool isEmptyPaperSize = true;
			double paperHeight = 0;
			double paperWidth = 0;
			bool isEmptyViewScale = true;
			double viewScale = 0;

			List<double> viewScalelist;
			SettingsProvider printSetting = new SettingsProvider();

			// Rows are walked top to bottom, and groupName keeps the name of the nearest group row
			// above. That name is taken as the group of the layout rows that follow. Every group
			// row is offered to the dialog, whether or not it is selected.
			for (n = 0; n < dataGridView.Rows.Count; n++)
			{
				ItemData item = (ItemData) dataGridView.Rows[n].Tag;

				if( item as LayoutGroupData != null )
				{
                    groupName = item.Name;
					dlg.AddGroup(groupName);
				}

				if(dataGridView.Rows[n].Selected)
				{
					if(item as LayoutData != null )
					{
						layout = (LayoutData)dataGridView.Rows[n].Tag;
						// The first selected layout seeds all the values; later layouts are only
						// compared against it.
						if (count == 0)
						{
							name = layout.Name;
							isEmptyTabColor = false;
							tabColor = layout.Color;
							isEmptyTabGroup = false;
							tabGroup = groupName;
							isEmptyTabShow = false;
							tabShow = !layout.Hide;
							isEmptyPaperSize = false;
							paperHeight = layout.PaperHeight;
							paperWidth = layout.PaperWidth;

							//----
							// レイアウト内データ
							//----
							// 視点縮尺
							list = new List<double>();
							// Collects the scales of this layout's viewports in the dictionary's
							// key order.
							foreach(uint key in layout.ViewScales.Keys)
							{
								list.Add(layout.ViewScales[key]);
							}

							isEmptyViewScale = false;
							if (list.Count > 0)
							{
								// Compares each scale with the next and the last with the first,
								// using exact equality, so any mismatch marks the scale as mixed.
								// Example: [0.5, 0.5, 0.25] fails at i=1. A single entry compares
								// with itself and passes.
								for (i = 0; i < list.Count; i++)
								{
									if (i == list.Count - 1)
									{
										if( list[i] != list[0] )
										{
											isEmptyViewScale = true;
											break;
										}
										
									}
									else if( list[i] != list[i + 1] )
									{
										isEmptyViewScale = true;
										break;
									}
								}
							}
							// A layout with no viewports leaves the scale empty as well.
							if(list.Count > 0 && isEmptyViewScale == false)
							{
								viewScale = list[0];
							}
							else
								isEmptyViewScale = true;
							// 共通枠印刷
							PickupCombinedPrintSettingBelongLayout(layout.ID, printSetting);
						}
						else
						{
							// No single name can be shown once a second layout is selected.
							name = null;
							// A flag only ever flips from false to true, so once a field is mixed
							// it stays mixed for the rest of the scan.
							if (isEmptyTabColor == false && tabColor != layout.Color)
								isEmptyTabColor = true;
							if (isEmptyTabGroup == false && tabGroup != groupName)
								isEmptyTabGroup = true;
							if (isEmptyTabShow == false && tabShow != !layout.Hide)
								isEmptyTabShow = true;
							if (isEmptyPaperSize == false && (paperHeight != layout.PaperHeight || paperWidth != layout.PaperWidth))
								isEmptyPaperSize = true;
							// A later layout must have uniform scales of its own and also match
							// the first layout's scale. The cross-layout check uses IsNearValue
							// rather than exact equality.
							if( isEmptyViewScale == false)
							{
								//---- 
								// レイアウト内データ
								//----
								// 視点縮尺
								viewScalelist = new List<double>();
								foreach (uint key in layout.ViewScales.Keys)
								{
									viewScalelist.Add(layout.ViewScales[key]);
								}

								if (viewScalelist.Count > 0)
								{
									for (i = 0; i < viewScalelist.Count; i++)
									{
										if (i == viewScalelist.Count - 1)
										{
											if (viewScalelist[i] != viewScalelist[0])
											{
												isEmptyViewScale = true;
												break;
											}
										}
										else if (viewScalelist[i] != viewScalelist[i + 1])
										{
											isEmptyViewScale = true;
											break;
										}
									}
								}
								// A later layout with no viewports leaves the scale state
								// unchanged.
								if (viewScalelist.Count > 0 && !viewScalelist[0].IsNearValue(viewScale))
									isEmptyViewScale = true;
							}
							// 共通枠印刷
							PickupCombinedPrintSettingBelongLayout(layout.ID, printSetting);
						}
						count++;
					}
				}
			}

            // The name field is disabled only when several layouts are selected and no single name
            // survived the merge.
            if (GetSelectedLayoutCount() > 1 && string.IsNullOrEmpty(name) == true)
            {
                dlg.EnabledLayoutName = false;
            }
            else
            {
                dlg.EnabledLayoutName = true;
            }
            dlg.LayoutName = name;

			// フォーム初期化
			//-------
			// タブ色値
			if (isEmptyTabColor)
				dlg.IsEmptyTabColor = true;
			else
				dlg.TabColor = tabColor;
			// グループ名
			if (isEmptyTabGroup)
				dlg.TabGroup = String.Empty;
			else
				dlg.TabGroup = tabGroup;
			// タブ表示
			if (isEmptyTabShow)
				dlg.IsEmptyTabShow = true;
			else
				dlg.TabShow = tabShow;
			//------
			// グループ化データ
			dlg.CreateListBox();
            
			//-------
			// 用紙サイズ
			if (isEmptyPaperSize)
			{
				// For mixed paper sizes the dialog starts from its initial size instead of a value
				// taken from the layouts.
				dlg.IsEmptyPaperSize = true;
                dlg.SetInitPaperSize();
			}
			else
			{
				dlg.SetPaperSize(paperHeight,paperWidth);
			}

			//----------
			// レイアウト内データ
			//----

			//-------
			// 視点縮尺
			if (isEmptyViewScale)
				dlg.IsEmptyViewScale = true;
			else
				dlg.ViewScale = viewScale.ToString();

			// The merged print setting is copied into the dialog's own instance, so edits in the
			// dialog do not touch the accumulator.
			dlg.PrintSetting.Copy(printSetting);

			// On OK the rows are walked again in the same order, so groupName once more gives each
			// layout's current group.
			if( ValleLia.Application.ModalDialog.Show(dlg,this) == DialogResult.OK)
			{
				// Rows to move are only collected here. They are moved after the loop so that
				// removing them does not shift the indices while n is still walking the grid.
				List<DataGridViewRow> changedGroupRows = new List<DataGridViewRow>();

				groupName = "";
				for (n = 0; n < dataGridView.Rows.Count; n++)
				{
					ItemData item = (ItemData) dataGridView.Rows[n].Tag;

					if(item as LayoutGroupData != null )
					{
						groupName = item.Name;
					}

					if(dataGridView.Rows[n].Selected)
					{
						if(item as LayoutData != null )
						{
							layout = (LayoutData)dataGridView.Rows[n].Tag;
							//------
							//Layoutの編集
							//------
							// 名称
							if (dlg.EnabledLayoutName)
								layout.Name = dlg.LayoutName;
							// タブ色
							if (dlg.IsEmptyTabColor == false)
								layout.Color = dlg.TabColor;
							// グループ
							if (string.IsNullOrEmpty(dlg.TabGroup) == false)
							{
                                // Only layouts whose current group differs from the chosen one are
                                // moved. Viewport rows whose LayoutID matches are gathered from
                                // anywhere in the grid and queued right after their layout.
                                if (groupName != dlg.TabGroup)
                                {
                                    changedGroupRows.Add(dataGridView.Rows[n]);

									for (i = 0; i < dataGridView.Rows.Count; i++)
									{
										ItemData pairItem = (ItemData) dataGridView.Rows[i].Tag;

										// レイアウトに属するビューポートも移動対象に追加する
										if (pairItem as ViewportData != null)
										{
                                            ViewportData vpdata = (ViewportData)pairItem;
                                            if (layout.ID == vpdata.LayoutID)
                                            {
                                                changedGroupRows.Add(dataGridView.Rows[i]);
                                            }
                                        }
									}
								}
							}
							// タブ表示
							if (dlg.IsEmptyTabShow == false)
								layout.Hide = !dlg.TabShow;
							// 用紙サイズ
							if (string.IsNullOrEmpty(dlg.PaperSize) == false)
							{
								layout.PaperSize = dlg.PaperSize;
								layout.PaperWidth = dlg.PaperWidth;
								layout.PaperHeight = dlg.PaperHeight;
							}

							// Uses the layout's paper dimensions after any update above.
							SizeF size = new SizeF((float)layout.PaperWidth, (float)layout.PaperHeight);
							Layout layoutObj = layouts[layout.ID];
							// 視点縮尺
							Dictionary<uint, double> dic = dlg.GetViewportScales(layoutObj, size);
							// A null result keeps the existing viewport scales.
							if( dic != null )
								layout.ViewScales = dic;
							// 切り取り位置とスケール変更
							ViewRangeSizeF viewSizeF = new ViewRangeSizeF();
							// GetPaperScale returns one scale and fills the crop offsets through
							// ref. That scale is stored as both ChangeRatio and ChangeViewRatio.
							double scale = dlg.GetPaperScale(size, layoutObj.Size, ref viewSizeF.OffsetX, ref viewSizeF.OffsetY);
							layout.ChangeRatio = scale;
                            layout.ChangeViewRatio = scale;

							layout.ChangeViewSize = viewSizeF;

							string str = layout.PaperSize;
							// Column 3 shows the paper size text of the layout row.
							dataGridView.Rows[n].Cells[3].Value = str;

							//共通枠印刷
							uint layoutID = layout.ID;
							// Writes the dialog's print setting to every viewport that belongs to
							// this layout.
							UpdatePrintSettingBelongLayout(layoutID, dlg.PrintSetting);

						}
					}
				}

				// 属性グループ変更確認
				if (changedGroupRows.Count > 0)
				{
					// 古いデータから削除
					foreach (DataGridViewRow row in changedGroupRows)
					{
						// All moved rows are removed before the insert index is computed, so the
						// index reflects the grid without them.
						dataGridView.Rows.Remove(row);
					}
					// 新しいデータから追加
					int layoutInsertIndex = GetLayoutInsertIndex(dlg.TabGroup);
					dataGridView.ClearSelection();
					foreach (DataGridViewRow row in changedGroupRows)
					{
						// Rows are inserted in the order they were collected, so each layout stays
						// followed by its viewports, and each inserted row is reselected.
						dataGridView.Rows.Insert(layoutInsertIndex, row);
						dataGridView.Rows[layoutInsertIndex].Selected = true;
						layoutInsertIndex++;
					}

					ExpandVisibleLayout();
				}

			}
			// The grid is redrawn whether the dialog was accepted or cancelled. GC.KeepAlive keeps
			// the form reachable until this point.
			dataGridView.Invalidate();
            GC.KeepAlive(this); 
        }
		#endregion

		#endregion
        // Layout情報取得
        //-------------------------------------------------------------------------------

        #region Viewport関係
        //-------------------------------------------------------------------------------
        // Viewportデータ情報取得
        #region [private] ビューポート情報編集
        [SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods")]
		private void EditViewport()
		{
			LayoutTabSettingViewportEditDialog dlg = new LayoutTabSettingViewportEditDialog();
			
			//----------------------------
			// データ情報取得
			string viewName = "";
			double viewScale = 0;
			// Receives the center point of every selected viewport through SetPoint.
			DuplicatePoint point = new DuplicatePoint();

			SettingsProvider printSetting = new SettingsProvider();
			// Fills the common name, scale and merged print setting. An empty name or a zero scale
			// means the values were mixed or missing.
			this.GetViewportInfoFromDataGridView(ref viewName,ref viewScale,point,printSetting);


			//------
			// ダイアログ初期化
            StringCollection col = new StringCollection();
            // The fixed first entry is followed by the distinct, non-empty names of all non-bar
            // viewports, in enumeration order and with no duplicates.
            col.Add("(レイアウト名と同じ)");
			foreach(Viewport viewport in Viewports.Values)
			{
				if( viewport.IsViewportBar == false )
				{
					if (string.IsNullOrEmpty(viewport.Name) == false && col.Contains(viewport.Name) == false)
						col.Add(viewport.Name);
				}
			}
            dlg.SetViewportNameValueBox(col);

			// Name and scale are passed only when common, so mixed values leave the dialog's
			// defaults in place.
			if(string.IsNullOrEmpty(viewName) == false)
			{
				dlg.ViewName = viewName;
			}
			if (viewScale.IsNearZero() == false)
			{
				dlg.ViewScale = viewScale;
			}
			dlg.CenterPoint = point;
			dlg.PrintSetting.Copy(printSetting);

			if(ModalDialog.Show(dlg,this) == DialogResult.OK)
			{
				// Applies the dialog's values to every selected viewport row.
				for (int i = 0; i < dataGridView.RowCount; i++)
				{
					if (dataGridView.Rows[i].Selected)
					{
						ViewportData viewportData = dataGridView.Rows[i].Tag as ViewportData;
						if (viewportData != null)
						{
							//------
							// Viewportの編集
							//-------
							// 表示名
							if (string.IsNullOrEmpty(dlg.ViewName) == false)
								viewportData.Name = dlg.ViewName;
							// 視点縮尺
							if (dlg.ViewScale > 0)
							{
								// レイアウト情報取得
								LayoutData layout = GetLayoutData(viewportData.LayoutID);
								if (layout != null)
								{
									// ビューポート情報から縮尺を更新
									layout.ViewScales[viewportData.ID] = dlg.ViewScale;
								}
							}
							// 中心点
							ValleLia.Math.Point pt = dlg.CenterPoint.GetReplacedPoint(viewportData.CenterPoint);
							viewportData.CenterPoint = pt;
							viewportData.UpdatePrintSetting(dlg.PrintSetting);
						}
					}
				}
			}

			dataGridView.Invalidate();
            GC.KeepAlive(this); 
        }

		private void GetViewportInfoFromDataGridView(ref string viewName, ref double viewScale, DuplicatePoint dupPoint, SettingsProvider printSetting)
		{
			// The ref outputs are reset, because an empty name and a zero scale serve both as "not
			// yet seen" and as "mixed".
			viewName = "";
			bool isEmptyViewName = false;

			viewScale = 0;
			bool isEmptyScale = false;
            
            
			int n;

			for (n = 0; n < dataGridView.Rows.Count; n++)
			{
				if (dataGridView.Rows[n].Selected)
				{
					ItemData item = (ItemData)dataGridView.Rows[n].Tag;

					if (item as ViewportData != null)
					{
						//--------
                        //共通部分情報を取得

                        ViewportData viewport = (ViewportData)item;

						// 視点名称
                        if (isEmptyViewName == false)
                        {
                            // The first non-empty name is adopted. A later viewport with a
                            // different name, including an empty one, marks the name as mixed.
                            // Example: "", "A" gives "A"; "A", "B" gives "" with the empty flag
                            // set.
                            if (string.IsNullOrEmpty(viewName))
                            {
                                viewName = viewport.Name;
                            }
                            else if (viewName != viewport.Name)
                            {
                                viewName = "";
                                isEmptyViewName = true;
                            }
                              
                        }
						// 視点縮尺
                        if (isEmptyScale == false)
						{
                            // Zero means no scale yet, and GetViewScale also returns 0 when none
                            // is recorded. After a scale is adopted, later ones are compared
                            // exactly.
                            if (viewScale.IsNearZero() == true)
                            {
                                viewScale = GetViewScale(viewport);
                            }
                            else if (viewScale != GetViewScale(viewport))
                            {
                                viewScale = 0;
                                isEmptyScale = true;
                            }
                        }
                        // The print setting of every selected viewport is merged into the same
                        // accumulator.
                        viewport.GetCompositedPrintSetting(printSetting);

                        dupPoint.SetPoint(viewport.CenterPoint);
	
					}
				}
			}
            GC.KeepAlive(this); 
        }

        /// <summary>
        /// Does a linear scan of the grid and returns the first layout row with the given ID, or
        /// null when there is none.
        /// </summary>
        private LayoutData GetLayoutData(uint layoutID)
        {
            int n;

            for (n = 0; n < dataGridView.RowCount; n++)
            {
                ItemData item = (ItemData)dataGridView.Rows[n].Tag;

                if (item as LayoutData != null)
                {
                    LayoutData layout = (LayoutData)item;
                    if (layout.ID == layoutID)
                        return layout;
                }
            }
            GC.KeepAlive(this); 
            return null;
        }

        /// <summary>
        /// ビューポート情報から縮尺を取得
        /// </summary>
        /// <param name="viewportData">作業DataGridViewから取得したビューポート情報</param>
        /// <returns>小数点で表される縮尺 異常値は0として返される</returns>
        private double GetViewScale(ViewportData viewportData)
        {
            // 対象レイアウト情報取得
            LayoutData layout = this.GetLayoutData(viewportData.LayoutID);

            // レイアウト情報が見つからない
            if (layout == null)
            {
                // Callers treat 0 as "no scale", so a missing layout reads as unknown.
                return 0;
            }

            // レイアウト情報の中から対象のビューポート情報を探して縮尺を返す
            if (layout.ViewScales.ContainsKey(viewportData.ID))
            {
                double viewScale = layout.ViewScales[viewportData.ID];
                GC.KeepAlive(this); 
                return viewScale;
            }

            // 見つからなければ縮尺0の異常値
            GC.KeepAlive(this); 
            return 0;
        }

		/// <summary>
		/// ビューポートの共通枠印刷表示文字列を取得する
		/// 引数のデータのビューポートの共通枠印刷表示文字列と、指定された共通枠印刷表示文字列を比較し、
		/// 異なっていれば空の文字列を引数に入れる。同一であれば求められた共通枠印刷表示文字列で処理終了
		/// </summary>
		private void GetCommonFramePrint(ViewportData viewportData, ref string framePrint, ref bool isEmptyFramePrint)
		{
			// Uses the same merge rule as the viewport name: the first non-empty string is
			// adopted, and a differing one clears it and sets the flag for good.
			if (isEmptyFramePrint == false)
			{
				if (string.IsNullOrEmpty(framePrint))
				{
					framePrint = viewportData.GetCellDisplayFramePrint();
				}
				else if (framePrint != viewportData.GetCellDisplayFramePrint())
				{
					framePrint = "";
					isEmptyFramePrint = true;
				}
			}
            GC.KeepAlive(this); 
        }

		/// <summary>
		/// 指定したレイアウトに属するビューポートの共通枠印刷表示文字列を比較し、
		/// それぞれ異なっていれば空の文字列を引数に入れたレイアウトに属するビューポートで処理終了
		/// </summary>
		private void GetCommonFramePrint(uint layoutID, ref string framePrint, ref bool isEmptyFramePrint)
		{
			// The ref state is shared across all of the layout's viewports, so calls for several
			// layouts can be chained into one result.
			List<ViewportData> viewportDataList = GetViewportDatasFromLayout(layoutID);
			foreach (ViewportData viewportData in viewportDataList)
			{
				GetCommonFramePrint(viewportData, ref framePrint, ref isEmptyFramePrint);
			}
		}

		/// <summary>
		/// Merges the viewport-name print text with the same first-value-then-compare rule as the
		/// frame print.
		/// </summary>
		private void GetViewportNamePrintForDisplay(ViewportData viewportData, ref string viewportNamePrint, ref bool isEmptyViewportNamePrint)
		{
			if (isEmptyViewportNamePrint == false)
			{
				if (string.IsNullOrEmpty(viewportNamePrint))
				{
					viewportNamePrint = viewportData.GetCellDisplayViewportNamePrint();
				}
				else
				{
					string pairViewportNamePrint = viewportData.GetCellDisplayViewportNamePrint();
					if (viewportNamePrint != pairViewportNamePrint)
					{
						viewportNamePrint = "";
						isEmptyViewportNamePrint = true;
					}
				}
			}
            GC.KeepAlive(this); 
        }
		private void GetViewportNamePrintForDisplay(uint layoutID, ref string viewportNamePrint, ref bool isEmptyViewportNamePrint)
		{
			List<ViewportData> viewportDataList = GetViewportDatasFromLayout(layoutID);
			foreach (ViewportData viewportData in viewportDataList)
			{
				GetViewportNamePrintForDisplay(viewportData, ref viewportNamePrint, ref isEmptyViewportNamePrint);
			}
		}

		/// <summary>
		/// 取得したViewportデータから、同じレイアウトListを取得
		/// 取得したPrintSettingから、同じかチェックし、違う時には
		/// 空のSettingProviderにコピーする
		/// </summary>
		private void PickupCombinedPrintSettingBelongLayout(uint layoutID, SettingsProvider printSetting)
		{
			// Every viewport of the layout merges into the same printSetting. Repeated calls, as
			// in EditLayout, therefore combine all selected layouts.
			List<ViewportData> viewportDataList = GetViewportDatasFromLayout(layoutID);
			foreach (ViewportData viewportData in viewportDataList)
			{
				viewportData.GetCompositedPrintSetting(printSetting);
			}
            GC.KeepAlive(this);
        }
		/// <summary>
		/// 取得したViewportデータから、同じレイアウトListを取得
		/// PrintSettingの内容をそのまま全Viewportに反映
		/// </summary>
		private void UpdatePrintSettingBelongLayout(uint layoutID, SettingsProvider printSetting)
		{
			// Overwrites the print setting of each viewport of the layout with the given one.
			List<ViewportData> viewportDataList = GetViewportDatasFromLayout(layoutID);
			foreach (ViewportData viewportData in viewportDataList)
			{
                viewportData.UpdatePrintSetting(printSetting);
			}
            GC.KeepAlive(this);
        }

		#endregion
		#endregion

		#region イベントハンドラ
		//****************************
		// 各Button処理　イベントハンドラ
		//****************************
		#region [private] レイアウトコピー
		private void CopyButton_Click(object sender, EventArgs e)
		{
			// 貼付けデータ格納リスト
			SortedList<int,List<DataGridViewRow>> rowsCopyList = new SortedList<int,List<DataGridViewRow>>();

			// 貼付けグループ毎に存在するレイアウトのuintのみを表すリスト
			Dictionary<string,UInt32Collection> groupCopyList = new Dictionary<string,UInt32Collection>();

			// 貼付けグループ格納
			int n;
			// First pass: every selected group gets an entry. A selected layout is recorded under
			// its group only when that group's entry already exists at that point in the scan.
			for(n=0; n < dataGridView.Rows.Count; n++)
			{
				if(dataGridView.Rows[n].Selected)
				{
					ItemData item = (ItemData)dataGridView.Rows[n].Tag;
					if (item as LayoutGroupData != null)
					{
						if (groupCopyList.ContainsKey(item.Name) == false)
						{
							string grpName = item.Name;
							groupCopyList.Add(grpName, new UInt32Collection());
						}
					}
					else if (item as LayoutData != null)
					{
						LayoutData layout = (LayoutData)dataGridView.Rows[n].Tag;
                        if (groupCopyList.ContainsKey(layout.Group))
                        {
                            uint uintedlayoutID = layout.ID;
                            groupCopyList[layout.Group].Add(uintedlayoutID);
                        }
                    }
				}
			}

			// 貼付けグループリストを走査し、レイアウトリストを作る
			foreach (string groupName in groupCopyList.Keys)
			{
				// 空ならグループに属する全レイアウトを格納するが、グループ展開時にコピー時に選択されていない
                // レイアウトは貼付ける時にコピーしないようになっている
				UInt32Collection group = groupCopyList[groupName];
				// A selected group with no recorded layouts copies all of its layouts.
				if (group.Count < 1)
				{
					List<LayoutData> layouts = GetLayoutDatasFromLayoutGroup(groupName);
					foreach (LayoutData layout in layouts)
					{
						group.Add(layout.ID);
					}
				}
			}

			// 貼付けデータ作成
			for (n = 0; n < dataGridView.Rows.Count; n++)
			{
				// Second pass: builds the paste batches in a SortedList keyed by paste position.
				ItemData item = (ItemData) dataGridView.Rows[n].Tag;
				int index;

				if (item as LayoutGroupData != null)
				{
					if (dataGridView.Rows[n].Selected)
					{
						List<DataGridViewRow> copyGroupRows = new List<DataGridViewRow>();
						LayoutGroupData layoutGroup = (LayoutGroupData)dataGridView.Rows[n].Tag;

						// 選択したグループの貼付けレイアウトを加える
						copyGroupRows.AddRange(GetCopyLayoutGroupRows(layoutGroup, groupCopyList[item.Name]));

						// Group batches get negative keys, for example row 4 gives -5. They sort
						// before layout batches and are appended to the end of the grid instead of
						// inserted.
						index = -(n + 1);
						rowsCopyList.Add(index, copyGroupRows);
					}
				}
				else if (item as LayoutData != null)
				{
					LayoutData layout = (LayoutData)dataGridView.Rows[n].Tag;
					// A layout is copied on its own only when its group is not being copied and
					// its row is selected and visible.
					if ((groupCopyList.ContainsKey(layout.Group) == false) &&
						(dataGridView.Rows[n].Selected) &&
						(dataGridView.Rows[n].Visible))
					{
						List<DataGridViewRow> copyLayoutRows = new List<DataGridViewRow>();
						copyLayoutRows.AddRange(GetCopyLayoutRows(layout,true));

						// The key is the insert position: the copy goes the batch size below the
						// source row. Example: row 5 with 3 copied rows gives key 8, so the rows
						// go to 8, 9 and 10.
						index = copyLayoutRows.Count + n;
						rowsCopyList.Add(index, copyLayoutRows);
					}
				}
			}

			// 貼り付け
			dataGridView.ClearSelection();
			//貼り付けたレイアウトリスト          
			List<LayoutData> pastedlayoutList = new List<LayoutData>();
			
			int first = -1;
			//後ろから追加
			for (n = rowsCopyList.Count - 1; n >= 0; n--)
			{
				int pasteIndex = rowsCopyList.Keys[n];
				List<DataGridViewRow> rowPasteList = rowsCopyList.Values[n];
				for (int j = 0; j < rowPasteList.Count; j++)
				{
                    int pastedInsertIndex = j + pasteIndex;
                    DataGridViewRow row = rowPasteList[j];
					// Rows.Add returns the row's new index. Only rows inserted at non-negative
					// keys are collected into pastedlayoutList.
					if (pasteIndex < 0)
					{
                        pastedInsertIndex = dataGridView.Rows.Add(row);
                    }
					else
					{
						dataGridView.Rows.Insert(j + pasteIndex, row);
						ItemData item = (ItemData)row.Tag;
						if (item as LayoutData != null)
						{
                            LayoutData addLayout = (LayoutData)item;
                            pastedlayoutList.Add(addLayout);
						}
					}
					// Every pasted row is selected, and first keeps the smallest index used so the
					// grid can scroll to it.
					row.Selected = true;
					// 最初の挿入データのindex
					if (first < 0)
						first = pastedInsertIndex;
					else
						first = System.Math.Min(first, pastedInsertIndex);
				}
			}

			// Gives each collected pasted layout a new name from CreateDefaultCopiedName, based on
			// its group and current name.
			for (int i = pastedlayoutList.Count - 1; i >= 0; i--)
			{
				LayoutData addLayout = pastedlayoutList[i];
				addLayout.Name = this.CreateDefaultCopiedName(addLayout.Group, addLayout.Name);
			}
			// first stays -1 when nothing was pasted, and then no scrolling happens.
			if (first >= 0)
				dataGridView.FirstDisplayedScrollingRowIndex = first;
            GC.KeepAlive(this); 
        }


		/// <summary>
		/// ここで指定されたgroupのデータを新しくcopyGroupRowsListに格納する
		/// 作られたcopyGroupRowsを返す
		/// </summary>
		private List<DataGridViewRow> GetCopyLayoutGroupRows(LayoutGroupData layoutGroupData, UInt32Collection copyLayoutIDs)
		{
			// Builds a new group row with a derived name and the original's collapse state. It is
			// followed by copies of only the listed layouts, in the order
			// GetLayoutDatasFromLayoutGroup returns them.
			List<DataGridViewRow> copyGroupRows = new List<DataGridViewRow>();

			string newGroupName = CreateDefaultCopiedGroupName(layoutGroupData.Name);
			
			DataGridViewRow groupRow = CreateGroupRow(newGroupName,layoutGroupData.Collapse);
			copyGroupRows.Add(groupRow);

			List<LayoutData> groupLayouts = GetLayoutDatasFromLayoutGroup(layoutGroupData.Name);
			foreach (LayoutData layout in groupLayouts)
			{
				if (copyLayoutIDs.Contains(layout.ID))
				{
					// グループの折りたたみ状態に合わせて表示を決めて配列に付け足していく
					int visible;
					// Copied layouts are hidden when the source group is collapsed and shown
					// otherwise.
					visible = layoutGroupData.Collapse == true ? 0 : 1;

					copyGroupRows.AddRange(GetCopyLayoutRows(layout,newGroupName, visible != 0));
				}
			}
            GC.KeepAlive(this); 
            return copyGroupRows;
		}

		#endregion

		#endregion
	}
}
