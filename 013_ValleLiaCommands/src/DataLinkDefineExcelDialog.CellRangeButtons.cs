/*
 * Defines cell frames on the spreadsheet view for the Excel link dialog and keeps the dialog's
 * state and result grid in step with them. The TryCreate methods read the current selection and
 * may show a settings dialog, then register an attribute item range through spreadsheetGearView,
 * then refresh button state and the result grid through dgvResultManager. The marker comment, pin
 * and target paths all end in TryCreateMarkerCellRange, which fits the range and then registers
 * it. The board link keeps its range relative to the main cell range frame, so that frame must
 * exist before UpdateElBoardLinkRange or ValidateElBoardLinkData can place it. The shared fields
 * elBoardLink, elBoardLinkDialog, markerComments and valueMappingDict carry state from one handler
 * to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;

namespace ValleLia.Commands
{
	//******************************************************************************
	// クラス：ValleLia.Commands.DataLinkDefineExcelDialog
	// 概要　：Excelへの入出力定義ダイアログクラス
	//******************************************************************************
		
		public partial class DataLinkDefineExcelDialog : Form , IHelpTopic, IMoveFocusByEnterKey
		{
			void UpdateElBoardLinkRange()
			{
				// Does nothing without a board link or its "ElBoardLink" frame. Otherwise it
				// rebuilds the range from the frame and stores its top-left cell relative to the
				// main range. For example, a frame at row 12, column 4 with the main range at row
				// 10, column 1 is stored as row 2, column 3.
				if ( elBoardLink != null ) {
					DataLinkAttrItemFrame attrItem = spreadsheetGearView.FrameList.GetAttrItemFrame("ElBoardLink");
					if ( attrItem == null )
						return;
					
					var mainRange = spreadsheetGearView.FrameList.GetMainCellRangeFrame();
					elBoardLink.Range = CreateDataLinkCellRange(attrItem);
					int offsetX = mainRange.Row;
					int offsetY = elBoardLink.Range.Row - offsetX;
					elBoardLink.Range.LeftTopCell.Row = offsetY;
					int offsetY2 = mainRange.Column;
					int offsetColumn = elBoardLink.Range.Column - offsetY2;
					elBoardLink.Range.LeftTopCell.Column = offsetColumn;
				}
			}

			Tuple<string, string> ValidateElBoardLinkData(bool reflectOriginal)
			{
				// Returns null when nothing needs reporting. Otherwise it returns the validating
				// dialog's caption and the error message, for the caller to show.
				if (elBoardLink == null)
				{
					return null;
				}
				
				var mainRange = spreadsheetGearView.FrameList.GetMainCellRangeFrame();
				if (mainRange != null)
				{
					if ( spreadsheetGearView.FrameList.GetAttrItemFrame("ElBoardLink") != null )
					{
						// Refreshes the relative range first, so adding the main range origin back
						// gives absolute sheet coordinates for reading the titles.
						UpdateElBoardLinkRange ( );
						int startColumn = mainRange.Column + elBoardLink.Range.Column;
						int startRow = mainRange.Row + elBoardLink.Range.Row;
						List<string> titleList = GetExcelTitleList ( elBoardLink.Range , mainRange.SheetIndex , startRow , startColumn );
						// The dialog is only constructed here so its ValidateLinkData can run. It
						// is not shown.
						DataLinkElBoardLinkDialog dlg = new DataLinkElBoardLinkDialog ( elBoardLink , elBoardSetting , titleList );
						string msg = dlg.ValidateLinkData ( reflectOriginal );
						if ( !string.IsNullOrEmpty ( msg ) )
						{
							return new Tuple < string , string > ( dlg.Text , msg );
						}
					}
				}

				return null;
			}

			int CompareDataLinkCellRange(DataLinkCellRange range1, DataLinkCellRange range2)
			{
				// Orders ranges along the layout direction: by left column when items run left to
				// right, otherwise by top row.
				if (setting.IsDirLeftRight)
				{
					return range1.LeftTopCell.Column.CompareTo(range2.LeftTopCell.Column);
				}
				return range1.LeftTopCell.Row.CompareTo(range2.LeftTopCell.Row);
			}

			int CompareControlsByX(Control control1, Control control2)
			{
				// Returns a negative value when control1 is further left, which makes it usable as
				// a Comparison for sorting controls. For example, X values 10 and 30 give -20.
				return control1.Location.X - control2.Location.X;
			}

			List<string> GetExcelTitleList(DataLinkCellRange cellRange, int sheetIndex, int startRow, int startColumn)
			{
				List<string> titleList = new List<string>();
				// Builds one title per column, starting at the absolute startRow and startColumn.
				// The indexer expects the returned SortedList to hold a key equal to the absolute
				// column.
				for (int i = 0; i < cellRange.ColumnCount; i++)
				{
					SortedList<int, string> columnNames = spreadsheetGearView.GetColumnNameByReferenceStyleA1(sheetIndex, startRow, i + startColumn);
					titleList.Add(columnNames[i + startColumn]);
					// When the lookup returns more than one entry, the name is followed by a blank
					// for each extra entry and i skips those columns. For example, three entries
					// at column 5 add the name plus two blanks and move on to column 8.
					for (int j = 1; j < columnNames.Count; j++)
					{
						titleList.Add("");
						i++;
					}
				}
				return titleList;
			}

			void CloseElBoardLinkDialog()
			{
				if (elBoardLinkDialog != null)
				{
					// This key matches the one CreateElBoardToCell uses to restore the size, so
					// the size saved here is restored the next time the dialog opens.
					string key = "DataLinkDefineExcelDialog2";
					Application.Parameters.SetWindowSize ( key , elBoardLinkDialog );
					elBoardLinkDialog.Close();
					// The field is read again after Close, so Dispose runs only if it is still set
					// at this point.
					DataLinkElBoardLinkDialog dialog = this.elBoardLinkDialog;
					if ( dialog != null )
					{
						dialog.Dispose();
					}
					this.elBoardLinkDialog = null;
				}
			}

			void CreateElBoardToCell(List<string> removedIDs)
			{
				// isFirstTime records whether the link object was created by this call, and it is
				// passed on to a newly opened dialog.
				bool isFirstTime = false;
				if (elBoardLink == null)
				{
					elBoardLink = new DataLinkElBoardLink();
					isFirstTime = true;
				}
				string text = $"{"盤の管理"}{"\r\n"}{Command.GetElBoardTypeText(elBoardLink)}";
				// The frame caption is the fixed label plus the board type on a second line. The
				// rest runs only when the view accepts the range.
				if (spreadsheetGearView.SetDataLinkAttrItemRange("ElBoardLink", false, true, text, removedIDs))
				{
					var range = spreadsheetGearView.RangeSelection;
					UpdateElBoardLinkRange();
					// Column types are cleared because they belong to the previous range's
					// columns.
					elBoardLink.ColumnTypeItems.Clear();
					DataLinkCellRange range2 = elBoardLink.Range;
					// Titles are read from the selection's absolute position, unlike
					// elBoardLink.Range, which now holds coordinates relative to the main range.
					List<string> excelTitleList = GetExcelTitleList(range2, range.Worksheet.Index, range.Row, range.Column);
					// The dialog is modeless and owned by this form. If it is already open, it is
					// left as is and does not receive the new title list.
					if (elBoardLinkDialog == null)
					{
						elBoardLink.SumTitleColumnOffset = -1;
						elBoardLinkDialog = new DataLinkElBoardLinkDialog(elBoardLink, elBoardSetting, excelTitleList);
						elBoardLinkDialog.IsFirstTime = isFirstTime;
						elBoardLinkDialog.MouseEnter += ElBoardLinkDialog_MouseEnter;
						elBoardLinkDialog.MouseLeave += ElBoardLinkDialog_MouseLeave;
						elBoardLinkDialog.Closed += ElBoardLinkDialog_Closed;
						string name = "DataLinkDefineExcelDialog2";
						Application.Parameters.GetWindowSize(name, elBoardLinkDialog);
						elBoardLinkDialog.Show(this);
					}
				}
			}
			
			private bool PerformFlushCellRangeButtonClick()
			{
				// Clicks the button only while it is enabled and reports whether the click
				// happened.
				if (buttonFlushCellRange.Enabled)
				{
					buttonFlushCellRange.PerformClick();
					return true;
				}
				return false;
			}
			
			private bool PerformRemoveAttrItemButtonClick()
			{
				if (buttonRemoveAttrItem.Enabled)
				{
					buttonRemoveAttrItem.PerformClick();
					return true;
				}
				return false;
			}
			void SetOperationMessage()
			{
				// The checks run in priority order: no main range comes first, then a lone
				// single-position sub range with nothing inside it, then the mode. So the first
				// two prompts take precedence over every mode-specific message.
				DataLinkCellRangeFrame mainCellRangeFrame = spreadsheetGearView.FrameList.GetMainCellRangeFrame();
				if (mainCellRangeFrame == null)
				{
					labelOperationMsg.Text = "１つ目のデータ範囲を選択し、[基準範囲の確定]ボタンを押します。";
					return;
				}
				
				DataLinkCellRangeFrame[] subCellRangeFrames = spreadsheetGearView.FrameList.GetSubCellRangeFrames();
				if (subCellRangeFrames.Length == 1 && subCellRangeFrames[0].PartPosList.Length == 1 && !spreadsheetGearView.FrameList.IsExistFramesInCellRangeFrame())
				{
					labelOperationMsg.Text = "データを入出力する範囲のピンク枠のハンドルをドラッグ&ドロップで拡げてください。";
					return;
				}
				
				switch (Mode)
				{
					case DialogMode.PropertyIDToCellWithMapping:
						{
							if (SpuitablePanel.IsSpuiting(this))
							{
								labelOperationMsg.Text = "プロパティとリンクするセルを指定します。値を入出力する時、値を変換します。";
							}
							else
							{
								labelOperationMsg.Text = "セルにリンクする項目のスポイトを選択します。値を入出力する時、値を変換します。";
							}
							return;
						}
					case DialogMode.StaticTextToCell:
						labelOperationMsg.Text = "プロパティと関連付けない固定文字(項目や単位など)のセルを指定し、[セル枠の確定]ボタンを押します。";
						return;
					case DialogMode.PartsCountToCell:
						labelOperationMsg.Text = "器具数のセルを指定し、[セル枠の確定]ボタンを押します。";
						return;
					case DialogMode.ElBoardToCell:
						labelOperationMsg.Text = "盤の管理とリンクするセルを指定し、[セル枠の確定]ボタンを押します。";
						return;
				}
				
				// Fallback for modes with no case of their own, chosen by parts arrangement first
				// and then by whether the eyedropper panel is active.
				if (PartsArrangementMode)
				{
					labelOperationMsg.Text = "プロパティとリンクするセルを指定し、[セル枠の確定]ボタンを押します。";
				}
				else if (SpuitablePanel.IsSpuiting(this))
				{
					labelOperationMsg.Text = "プロパティとリンクするセルを指定します。";
				}
				else
				{
					labelOperationMsg.Text = "セルにリンクする項目のスポイトを選択します。";
				}
			}

			void RelocationControlsForPartsArrangement()
			{
				// Hides the type selector, option button and help icon, which frees their space
				// for the buttons.
				Control[] array = new Control[3]
				{
					flatComboBoxTypes,
					dropDownButtonOption,
					helpIconType
				};
				for (int i = 0; i < array.Length; i++)
				{
					array[i].Visible = false;
				}

				array = new Control[3]
				{
					buttonFlushCellRange,
					buttonRemoveAttrItem,
					buttonClear
				};
				// Moves all three buttons left by the gap between the flush button and the combo
				// box, so the flush button lands where the combo box was. For example, Left values
				// 200 and 8 give a shift of 192.
				int leftShift = buttonFlushCellRange.Left - flatComboBoxTypes.Left;
				for (int i = 0; i < array.Length; i++)
				{
					array[i].Left -= leftShift;
				}

				foreach (Control control in splitContainer.Panel1.Controls)
				{
					if (!ReferenceEquals(control, dataGridViewResult))
					{
						control.Visible = false;
					}
				}

				// Every other control in Panel1 is now hidden, so the result grid is stretched
				// over the whole panel and moved to the front of the z-order.
				dataGridViewResult.Top = 0;
				dataGridViewResult.Height = splitContainer.Panel1.Height;
				var dgv = dataGridViewResult;
				splitContainer.Panel1.Controls.SetChildIndex(dgv,0);
			}
			
			bool TryCreatePartsCountToCell(List<string> removedIDs)
			{
				if (spreadsheetGearView.RangeSelection != null)
				{
					var selection = spreadsheetGearView.RangeSelection;
					// Argument order is row, column, column count, row count. When the check fails
					// or nothing is selected, the error below is shown instead.
					if ( CheckCreatableAreaGroupRangeFrames ( selection.Row , selection.Column , selection.ColumnCount , selection.RowCount , isUseFloor ) )
					{
						spreadsheetGearView.SetPartsCountRanges(isUseFloor, removedIDs);
						var propertyIDItem = new PropertyIDItem();
						propertyIDItem.ID = "DataLink.Count";
						propertyIDItem.Category = "プロパティ以外の項目";
						var viewer1 = spreadsheetGearView;
						// The display name comes from the view's value list when it defines this
						// ID. Otherwise the name stays empty.
						var valueListID = viewer1.ValueListID;
						ValueLists valueLists = Application.ValueLists;
						ValueList valueList = valueLists[valueListID];
						if (valueList != null && valueList.ContainsName(propertyIDItem.ID))
						{
							propertyIDItem.Name = valueList.get_ValueOfName(propertyIDItem.ID);
						}
						else
						{
							propertyIDItem.Name = "";
						}
						dgvResultManager.AddPropertyInfo(propertyIDItem, "");
						dgvResultManager.UpdateCellPos(propertyIDItem.ID);
						return true;
					}
				}

				// The message names the areas in use: rooms, plus floors when isUseFloor is set.
				// It also names the side that needs free space: left for left-to-right layout,
				// above otherwise.
				string text = "部屋";
				if (isUseFloor)
				{
					text = $"{text}{", フロア"}";
				}
				string sideName = ((!IsDirLeftRight) ? "上" : "左");
				Application.MessageBox.ShowError(string.Format("{0}の項目を設定するための領域がありません。\n器具数を設定する場合は、基準枠の{1}に領域が必要です。", text, sideName), base.Text);
				return false;
			}
			
			/// <summary>
			/// プロパティを出力枠を指定してExcelファイル出力するか、
			/// 選択したセル枠を指定してExcelから入力取得する。
			/// この2つは枠を指定する処理が同じなので１つのメソッドにしている
			/// </summary>
			bool TryCreatePropertyIDToCellType(List<string> removedIDs)
			{
				DialogMode dialogMode = Mode;
				IList<PropertyIDItem> selectedPropertyInfoList = dgvResultManager.GetSelectedPropertyInfoList();
				// Proceeds only with one or two selected items. None, or three or more, returns
				// false without changes.
				if (selectedPropertyInfoList.Count < 3 && selectedPropertyInfoList.Count != 0)
				{
					if (selectedPropertyInfoList.Count == 2)
					{
						// With two items, the second is treated as the target and the first as the
						// data type, and the pair must be able to share a cell.
						string currentMarkerTarget = selectedPropertyInfoList[1].ID;
						string currentMarkerDataType = selectedPropertyInfoList[0].ID;
						if ( !spreadsheetGearView.CanCoexistPropertyIDs ( currentMarkerDataType , currentMarkerTarget ) )
						{
							return false;
						}
					}
					else if (isDrawingMarkerDesignMode)
					{
						// In marker design mode, a single item is routed by ID. Comments and pin
						// IDs open their own dialogs, other Marker IDs fall through to the loop
						// below, and non-Marker IDs become the marker target.
						if (selectedPropertyInfoList[0].ID.StartsWith("Marker."))
						{
							if (selectedPropertyInfoList[0].ID == "Marker.Comments")
							{
								return TryCreateMarkerCommentCell ( true , selectedPropertyInfoList[0].ID, removedIDs );
							}

							if (IsMarkerPinPropertyID(selectedPropertyInfoList[0].ID))
							{
								return TryCreateMarkerPinCell(selectedPropertyInfoList[0].ID, removedIDs);
							}
						}
						else
						{
							return TryCreateMarkerTargetCell(selectedPropertyInfoList[0].ID, removedIDs);
						}
					}

					foreach (PropertyIDItem item in selectedPropertyInfoList)
					{
						// Only the mapping mode registers the range as an output to Excel.
						bool isOutToExcel = dialogMode == DialogMode.PropertyIDToCellWithMapping;
						spreadsheetGearView.SetDataLinkAttrItemRange(item.ID, item.IsUserDefined, isOutToExcel, null, removedIDs);
						if (item.ID == "DataLink.Count")
						{
							// The count item replaces area frames and area grouping, so both are
							// cleared.
							spreadsheetGearView.ClearAreaRangeFrame();
							spreadsheetGearView.ClearGroupForAreaFrame();
						}
						spreadsheetGearView.ActiveAttrItems(item.ID);
						UpdateButtonState();
						if (dialogMode == DialogMode.PropertyIDToCellWithMapping)
						{
							// Any old mapping is dropped before the mapping dialog opens, so the
							// dialog starts empty for this ID.
							valueMappingDict.Remove(item.ID);
							if ( item.ID == "Marker.Condition" ) {
								ShowMarkerConditionMappingSettingDialog ( item.ID );
							} else {
								ShowValueMappingSettingDialog ( item.ID );
							}

							dgvResultManager.UpdateCellPos(item.ID);
						}
						else if (dialogMode == DialogMode.PropertyIDToCell)
						{
							// If an image-type property's settings dialog returns false, its range
							// is removed again.
							if (IsImageTypePropertyID(item.ID) && !ShowImageSettingDialog(item.ID))
							{
								spreadsheetGearView.RemoveDataLinkAttrItemRange(item.ID);
							}
							dgvResultManager.UpdateCellPos(item.ID);
						}
					}

					if (propertyIDSelectNextMode)
					{
						SelectNextPropertyItem();
					}
					return true;
				}
				return false;
			}
			
			bool TryCreateMarkerCommentCell(bool isCreate, string propertyID, List<string> removedIDs)
			{
				IRange range;
				string selectedCellAddressName;
				if (isCreate)
				{
					// In create mode the anchor is the selected cell. In edit mode it is the
					// existing comments range, which must not be empty.
					range = spreadsheetGearView.GetSelectedCell();

					if ( range == null )
						return false;
					
					selectedCellAddressName = spreadsheetGearView.GetCellNameByReferenceStyleA1 ( range[0, 0] );
					if ( string.IsNullOrEmpty ( selectedCellAddressName ) )
						return false;
				}
				else
				{
					range = spreadsheetGearView.GetAttrItemCellRange(propertyID);
					if (range == null || range.Count == 0)
						return false;

					selectedCellAddressName = spreadsheetGearView.GetCellNameByReferenceStyleA1 ( range[0, 0] );
					if ( string.IsNullOrEmpty ( selectedCellAddressName ) )
						return false;
				}

				var dlg = new DataLinkDefineMarkerCommentDialog ( );
				dlg.SheetIndex = range.Worksheet.Index;
				dlg.SetBeginExcelCellByA1Format ( selectedCellAddressName );
				if (!isCreate)
				{
					// The dialog edits a clone, so cancelling leaves markerComments unchanged.
					dlg.MarkerComments = markerComments.Clone();
					if (valueMappingDict.ContainsKey(propertyID))
					{
						dlg.SetValueMappingList(valueMappingDict[propertyID]);
					}
				}

				dlg.MappingButtonClicked += DataLinkDefineMarkerCommentDialog_MappingButtonClicked;
				dlg.ExcelCountRequest += DataLinkDefineMarkerCommentDialog_ExcelCountRequest;
				if (Application.ModalDialog.Show(dlg) != DialogResult.OK)
				{
					return false;
				}

				if (!isCreate)
				{
					// In edit mode the old range is removed before the new one is registered.
					spreadsheetGearView.RemoveDataLinkAttrItemRange(propertyID);
				}

				DataLinkMarkerComments newMarkerComments = dlg.MarkerComments;
				int row = range.Row;
				int column = range.Column;
				int itemCount = newMarkerComments.ItemList.Count;
				int outputCount = newMarkerComments.OutputCount;
				// The output count is passed as the row count and the item count as the column
				// count. Both may come back reduced when the range had to be fitted.
				if (!TryCreateMarkerCellRange(propertyID, newMarkerComments.IsDirLeftRight, ref row, ref column, ref outputCount, ref itemCount, removedIDs))
				{
					return false;
				}

				// Trailing items that no longer fit are dropped. For example, with 5 items and a
				// fitted count of 3, items 3 and 4 are removed.
				if (itemCount != newMarkerComments.ItemList.Count)
				{
					int count = newMarkerComments.ItemList.Count - itemCount;
					newMarkerComments.ItemList.RemoveRange(itemCount, count);
				}

				if (outputCount != newMarkerComments.OutputCount)
				{
					newMarkerComments.OutputCount = outputCount;
				}
				
				this.markerComments = newMarkerComments;
				// The comments and their mapping are stored only after the range was created
				// successfully.
				valueMappingDict[propertyID] = dlg.GetValueMappingList();
				return true;
			}
			
			bool TryCreateMarkerPinCell(string propertyID, List<string> removedIDs)
			{
				IRange range = spreadsheetGearView.GetSelectedCell();
				if (range == null)
				{
					return false;
				}

				DataLinkDefineMarkerCellPosDialog dataLinkDefineMarkerCellPosDialog = new DataLinkDefineMarkerCellPosDialog();
				if (IsMarkerPinPropertyID(propertyID))
				{
					PropertyInfo propertyInfo = Application.PropertyInfos[propertyID];
					if (propertyInfo != null)
					{
						dataLinkDefineMarkerCellPosDialog.SubTitle = propertyInfo.Name;
					}

					// The count and direction start from the values saved last time, defaulting to
					// 1 and top-to-bottom. They are saved back only after OK.
					dataLinkDefineMarkerCellPosDialog.OutputCount = setting.Parameters.GetInt32("MarkerCellPosDialog.Pin.OutputCount", 1);
					dataLinkDefineMarkerCellPosDialog.IsDirLeftRight = setting.Parameters.GetBoolean("MarkerCellPosDialog.Pin.IsDirLeftRight", false);
					if (Application.ModalDialog.Show(dataLinkDefineMarkerCellPosDialog) != DialogResult.OK)
					{
						return false;
					}

					int outputCount = dataLinkDefineMarkerCellPosDialog.OutputCount;
					setting.Parameters.set_Int32("MarkerCellPosDialog.Pin.OutputCount", outputCount);
					bool isDirLeftRight = dataLinkDefineMarkerCellPosDialog.IsDirLeftRight;
					setting.Parameters.set_Boolean("MarkerCellPosDialog.Pin.IsDirLeftRight", isDirLeftRight);
					int row = range.Row;
					int column = range.Column;
					// A single column whose length is the output count. TryCreateMarkerCellRange
					// turns it into a single row for left-to-right layout.
					int colCount = 1;
					int rowCount = dataLinkDefineMarkerCellPosDialog.OutputCount;
					return TryCreateMarkerCellRange(propertyID, dataLinkDefineMarkerCellPosDialog.IsDirLeftRight, ref row, ref column, ref rowCount, ref colCount, removedIDs);
				}

				return false;
			}

			bool TryCreateMarkerTargetCell(string propertyID, List<string> removedIDs)
			{
				IRange range = spreadsheetGearView.GetSelectedCell();
				if (range == null)
				{
					return false;
				}

				DataLinkDefineMarkerCellPosDialog dataLinkDefineMarkerCellPosDialog = new DataLinkDefineMarkerCellPosDialog();
				dataLinkDefineMarkerCellPosDialog.SubTitle = "対象要素";
				// Same flow as the pin cell, but with its own saved settings keys and a fixed
				// subtitle.
				dataLinkDefineMarkerCellPosDialog.OutputCount = setting.Parameters.GetInt32("MarkerCellPosDialog.Target.OutputCount", 1);
				dataLinkDefineMarkerCellPosDialog.IsDirLeftRight = setting.Parameters.GetBoolean("MarkerCellPosDialog.Target.IsDirLeftRight", false);
				if (Application.ModalDialog.Show(dataLinkDefineMarkerCellPosDialog) != DialogResult.OK)
				{
					return false;
				}

				int outputCount = dataLinkDefineMarkerCellPosDialog.OutputCount;
				setting.Parameters.set_Int32("MarkerCellPosDialog.Target.OutputCount", outputCount);
				bool isDirLeftRight = dataLinkDefineMarkerCellPosDialog.IsDirLeftRight;
				setting.Parameters.set_Boolean("MarkerCellPosDialog.Target.IsDirLeftRight", isDirLeftRight);
				int row = range.Row;
				int column = range.Column;
				int colCount = 1;
				int rowCount = dataLinkDefineMarkerCellPosDialog.OutputCount;
				return TryCreateMarkerCellRange(propertyID, dataLinkDefineMarkerCellPosDialog.IsDirLeftRight, ref row, ref column, ref rowCount, ref colCount, removedIDs);
			}

			void SetMarkerCommentsAttrItem(int sheetIndex, int row, int column)
			{
				if (markerComments != null)
				{
					int itemCount = markerComments.ItemList.Count;
					int outputCount = markerComments.OutputCount;
					// The two counts are swapped for left-to-right layout, which mirrors the swap
					// in TryCreateMarkerCellRange.
					if (markerComments.IsDirLeftRight)
					{
						Calc.Swap(ref itemCount, ref outputCount);
					}

					spreadsheetGearView.AddAttrItemInMainRangeFrame("Marker.Comments", sheetIndex, row, column, itemCount, outputCount);
					DataLinkAttrItemFrame attrItemFrame = spreadsheetGearView.FrameList.GetAttrItemFrame("Marker.Comments");
					// The frame keeps its size when it is moved.
					attrItemFrame.FixHeightOnCanMove = true;
					attrItemFrame.FixWidthOnCanMove = true;
					spreadsheetGearView.AttrItemPropertyIDs["Marker.Comments"] = false;
					spreadsheetGearView.AddAttrItemsInSubRangeFrame("Marker.Comments", null);
				}
			}
			
			bool SelectedMarkerComment(IRange range)
			{
				List<DataLinkAttrItemFrame> attrItemListInMainRangeFrames = spreadsheetGearView.GetAttrItemInMainRangeFrames ( spreadsheetGearView.GetActiveSheetIndex ( ) , range );
				// True only when the range touches exactly one item frame in the main range frames
				// of the active sheet, and that item is the comments item.
				if (attrItemListInMainRangeFrames.Count == 1 && attrItemListInMainRangeFrames[0].PropertyID == "Marker.Comments")
				{
					return true;
				}

				return false;
			}
			bool TryCreateMarkerCellRange(string propertyID, bool isDirLeftRight, ref int row, ref int col, ref int rowCount, ref int colCount, List < string > removedIDs)
			{
				int activeSheetIndex = spreadsheetGearView.GetActiveSheetIndex();
				// Works on copies, so the ref parameters change only when the range was actually
				// fitted.
				int selRow = row;
				int selCol = col;
				int selRowCount = rowCount;
				int selColCount = colCount;
				// The caller's counts describe items and outputs in top-to-bottom terms. Swapping
				// gives the real sheet extent for left-to-right layout.
				if (isDirLeftRight)
				{
					Calc.Swap(ref selColCount, ref selRowCount);
				}

				if (!spreadsheetGearView.TryChangeRealizeCellRange(activeSheetIndex, ref selRow, ref selCol, ref selColCount, ref selRowCount))
				{
					return false;
				}

				bool result = false;
				// A true result from normalization is treated as an adjustment. It writes the
				// fitted size back to the caller and triggers the warning below. A zero extent
				// after fitting returns false.
				if (spreadsheetGearView.NormalizeRangeInMainRangeFrame(activeSheetIndex, ref selRow, ref selCol, ref selRowCount, ref selColCount, !isDirLeftRight))
				{
					if (selRowCount != 0 && selColCount != 0)
					{
						int newRow = selRow;
						int newCol = selCol;
						int newRowCount = selRowCount;
						int newColCount = selColCount;
						if (!spreadsheetGearView.TryChangeCellRange(activeSheetIndex, newRow, newCol, ref newColCount, ref newRowCount))
						{
							return false;
						}

						// The counts are swapped back into the caller's top-to-bottom terms.
						if (isDirLeftRight)
						{
							Calc.Swap(ref newColCount, ref newRowCount);
						}

						row = newRow;
						col = newCol;
						rowCount = newRowCount;
						colCount = newColCount;
						result = true;
					}
					else
					{
						return false;
					}
				}

				// Selects the fitted range, which is the range the attribute item registration
				// below uses.
				if (!spreadsheetGearView.SelectCell(activeSheetIndex, selRow, selCol, selRowCount, selColCount))
				{
					return false;
				}

				spreadsheetGearView.SetDataLinkAttrItemRange(propertyID, false, true, null, removedIDs);
				DataLinkAttrItemFrame attrItemFrame = spreadsheetGearView.FrameList.GetAttrItemFrame(propertyID);
				attrItemFrame.FixHeightOnCanMove = true;
				attrItemFrame.FixWidthOnCanMove = true;
				spreadsheetGearView.ActiveAttrItems(propertyID);
				UpdateButtonState();
				dgvResultManager.UpdateCellPos(propertyID);
				if (result)
				{
					Application.MessageBox.ShowWarning("指定したセル枠が収まらないため、範囲を変更しました。");
				}

				return true;
			}

			bool IsMarkerPinPropertyID(string propertyID)
			{
				// True for exactly the three pin position, floor and height IDs.
				if (!(propertyID == "Marker.PinPosition") && !(propertyID == "Marker.PinFloor") && !(propertyID == "Marker.PinHeight"))
				{
					return false;
				}

				return true;
			}
			MarkerFilterSettingsDlg CreateMarkerFilterSettingsDlg()
			{
				// The dialog is filled from the marker panel's full item collection and the
				// current target filter, and the caller shows it.
				var itemColl = Command.MarkerPanel.GetFullItemCollection();
				var dlg = new MarkerFilterSettingsDlg ( itemColl.GetTypeList ( ) );
				dlg.VisibleTargetPanel = true;
				dlg.SetTargetTree ( itemColl.GetClassTabTree ( ) );
				dlg.SetFilterSetting ( dataLinkSetting.RebroSearch.MarkerTarget );
				return dlg;
			}
			void UpdateMarkerTarget(MarkerFilterSettingsDlg dlg)
			{
				MarkerFilterSetting filterSetting = dlg.GetFilterSetting();
				// Only a changed filter marks the search result dirty and drops the cached
				// property values. An unchanged filter leaves both as they are.
				if (!dataLinkSetting.RebroSearch.MarkerTarget.IsEquals(filterSetting))
				{
					isDirtySearchResult = true;
					dataLinkSetting.RebroSearch.MarkerTarget = filterSetting;
					cachePropValues = null;
				}
			}
		}
}
