/*
 * Exports the numbered pipe fabrication chart into an Excel template, with an optional CSV copy.
 * ExecuteCommand gets the numbering, shows the template dialog and builds the chart document from
 * the selected routes and attributes. It then opens the template and passes it to
 * OutputToExcelReport, which fills it in four passes: attribute cells, single-cell property keys,
 * one row per chart item, then the single-cell reserved keywords. ExportExcelInfo records where
 * each keyword sits in the template, and TryGetReservedValue maps each per-row keyword to an item
 * or block field. The file is then saved, or only previewed when Excel is not installed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using System.Drawing;
using System.Text;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Fabricate {
	/// <summary>
	/// A Command whose whole export runs from OnStart; OnInitialize accepts any arguments without
	/// checking them.
	/// </summary>
	public class PipeFabricateChartExportExcel : Command {
		public PipeFabricateChartExportExcel() { }

		/// <summary>
		/// The U1 marshalling makes the bool cross interop as a single byte; this method accepts
		/// every call.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			return true;
		}

		/// <summary>
		/// The export runs synchronously and the command is always ended afterwards; the bool from
		/// ExecuteCommand is discarded, so a cancel and a success end the same way.
		/// </summary>
		public override void OnStart() {
			ExecuteCommand();
			base.CommandEnd();
		}

		public override void OnEnd() { }

		[return: MarshalAs(UnmanagedType.U1)]
		private bool ExecuteCommand() {
			// 学習用版
			if(Info.AcademicOption) {
				// The academic option only opens a fixed PDF and returns true; a failure to start
				// it is reported in a message box and does not stop the return.
				try {
					System.Diagnostics.Process.Start(Directories.AcademicPipeFabricatePDF.FabricateChartExportExcelPDFPath);
				} catch(Exception ex) {
					string caption = "加工集計";
					ValleLia.Application.MessageBox.ShowError(ex.Message, caption);
				}
				// GC.KeepAlive keeps this command instance reachable until this point; the same
				// call appears before every return in the class.
				GC.KeepAlive(this);
				return true;
			}

			// ナンバリング情報を取得
			NumberingDictionary numbers = NumberingUtility.CreateNumberingDictionary(Database, NumberingKind.Pipe, NumberingClassification.Fabricate);
			// Only a message is shown here; execution goes on to the dialog with the empty
			// dictionary.
			if(numbers.IsEmpty) {
				ValleLia.Application.Message.Error("ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。");
			}

			// The dialog receives the full numbering so the user can choose which routes to
			// export.
			SpiralDuctFabricateChartExportExcelDialog openFileDialog = new SpiralDuctFabricateChartExportExcelDialog(DocumentName, FabricateTemplateCommandType.FabricateChartExportExcel, numbers);
			openFileDialog.AcquireParameters();
			// AcquireParameters loads the dialog before it is shown, and UpdateParameters runs
			// after it closes whatever the result, before the result is checked.
			DialogResult result = ModalDialog.Show((Form)openFileDialog, "Cmd.Fabricate.PipeFabricateChartExportExcelDialog");
			openFileDialog.UpdateParameters();

			// Any result other than OK ends the command without opening the template.
			if(result != DialogResult.OK) {
				GC.KeepAlive(this);
				return false;
			}

			// 選択したテンプレートのエクセル情報を取得
			FabricateTemplateInfo excelInfo = openFileDialog.TemplatePanel.SelectedTemplateInfo;
			// Both a template file and its document info must be selected; either being missing
			// ends the command quietly.
			if(excelInfo is null) {
				GC.KeepAlive(this);
				return false;
			}

			// 作成ドキュメント情報生成
			TemplateExcelFileDocumentInfo documentInfo = openFileDialog.TemplatePanel.SelectedDocumentInfo as TemplateExcelFileDocumentInfo;
			// The as cast gives null when the selected document info is not an Excel template
			// description, which is handled like no selection.
			if(documentInfo is null) {
				GC.KeepAlive(this);
				return false;
			}

			// ユニット図番出力かどうか
			PipeFabricateChartCreateOption chartCreateOption = new PipeFabricateChartCreateOption();

			// 加工集計作成
			NumberingDictionary numberingDictionary = numbers.GetFilteredDictionary(openFileDialog.NumberAndAttributePanel.SelectedNumberingKeys);

			// Unit numbering is switched off here, so the name and number keywords use the plain
			// block name and block number, and the CSV is written without unit numbers.
			chartCreateOption.IsUseUnitNumber = false;
			// The chart is built only from the numbering entries the user selected, together with
			// the attribute values entered in the dialog.
			var chartCreateDocument = (PipeFabricateChartCreateDocument)new PipeFabricateChartCreateUtility().NewChartCreateDocument(this.Database, numberingDictionary, documentInfo, openFileDialog.NumberAndAttributePanel.Attributes, chartCreateOption);

			// オープンモード処理
			var insertMode = ExcelReportVarInsertMode.Shallow;
			// The extension check is case-insensitive because of ToLower, so ".XLS" also selects
			// Deep; every other extension, such as ".xlsx", stays Shallow.
			if(excelInfo.Extension.ToLower() == ".xls") {
				insertMode = ExcelReportVarInsertMode.Deep;
			}
			// The template is opened before any cell is written, and the same control is used for
			// writing, saving and preview.
			var excelReportCtrl = ExcelReportCtrl.OpenFile(excelInfo.FilePath, insertMode);

			// Excelテンプレートへ出力
			OutputToExcelReport(chartCreateOption.IsUseUnitNumber, chartCreateDocument, documentInfo, excelReportCtrl);

			// ファイル保存とプレビュー
			bool isExcelInstall = ExcelReportCtrl.IsExcelInstall();
			// isSuccess becomes true only after a successful save, and it gates the automatic
			// opening below.
			bool isSuccess = false;
			if(isExcelInstall) {
				if(excelReportCtrl.Save(openFileDialog.SaveFileName)) {
					isSuccess = true;
				} else {
					var ex = excelReportCtrl.GetLastErrorMessage();
					string message = String.Format("\n({0})", ex);
					string caption = "加工集計";
					ValleLia.Application.MessageBox.ShowError("ファイルの保存に失敗しました。" + message, caption);
				}
			} else {
				// Without Excel the filled template is only previewed and no file is saved, so
				// isSuccess stays false.
				excelReportCtrl.Preview(Application.MainForm, false);
			}

			// エクセルを後始末
			excelReportCtrl.Close();
			// Close and Dispose run on both branches; the CSV step below needs only the chart
			// document, not the Excel control.
			if(excelReportCtrl is IDisposable) {
				(excelReportCtrl as IDisposable).Dispose();
			}

			// CSV出力
			if(openFileDialog.TemplatePanel.IsCsvExport) {
				// CSVファイル名生成
				string csvFilePath = StringConvert.GetCSVFilename(openFileDialog.SaveFileName);
				// ユニット図番出力かどうか

				bool isUseUnitNumber = chartCreateOption.IsUseUnitNumber;

				// Encoding.GetEncoding throws ArgumentException when the encoding name chosen in
				// the dialog is unknown.
				var encode = Encoding.GetEncoding(openFileDialog.TemplatePanel.CsvEncodeName);

				// カンマ区切りで出力
				chartCreateDocument.SaveToCsv(csvFilePath, encode, documentInfo.PropertyKeys, false, isUseUnitNumber);
			}

			// Excelの自動表示フラグをアイドル時処理に積む
			if(isExcelInstall && isSuccess && openFileDialog.IsAutoOpenExcel && System.IO.File.Exists(openFileDialog.SaveFileName)) {
				// The file is opened later, at idle time, and only when Excel exists, the save
				// succeeded, the option is on and the file is really on disk.
				ValleLia.Application.Tools.AddOpenFileProcessByIdle(openFileDialog.SaveFileName);
			}

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Builds an ImageList of 32x32 images keyed by bitmap file name without extension, so a
		/// joint mark key finds its image by name.
		/// </summary>
		private ImageList CreateImageList(string subFolder) {
			try {
				var images = new ImageList();
				images.ImageSize = new Size(32, 32);

				string[] files = Directory.GetFiles(Directories.OtherImages + @"Fabricate\" + subFolder, "*.bmp");
				for(int i = 0; i < files.Length; i++) {
					string name = Path.GetFileNameWithoutExtension(files[i]);
					AddImage(images, subFolder, name);
				}
				return images;
			} catch(Exception) {
				// Any failure, such as a missing folder, gives null instead of a partly filled
				// list.
				return null;
			}
		}

		private void AddImage(ImageList shapes, string subFolder, string name) {
			var icon = new System.Drawing.Bitmap(Directories.OtherImages + @"Fabricate\" + subFolder + @"\" + name + ".bmp");
			if(icon != null) {
				shapes.Images.Add(name, icon);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The passes run in a fixed order: attribute and single-cell property cells are written
		/// first, while the positions found before any row insertion are still valid; chart rows
		/// follow; the single-cell reserved keywords come last, because row insertion can move
		/// them.
		/// </summary>
		private void OutputToExcelReport(bool isUseUnitNumber, PipeFabricateChartCreateDocument pipeFabricateChartCreateDocument, TemplateExcelFileDocumentInfo templateExcelFileDocumentInfo, ExcelReportCtrl excelReportCtrl) {
			string sheetName = templateExcelFileDocumentInfo.SheetName;
			string pageIndexArgument = "1-999";
			excelReportCtrl.SelectSheet(sheetName, pageIndexArgument);

			/* 
			 * 出力先のシートの **行列 を確認し、処理をおこなう
			 */
			var exportExcelInfo = new ExportExcelInfo(templateExcelFileDocumentInfo, excelReportCtrl);

			/*
			 * テンプレート出力　【予約キーワード(シーリング以外)】
			 */
			// 予約キーワードの場所を一つ一つ確認
			foreach(string attributeKeyword in templateExcelFileDocumentInfo.AttributeKeywords) {
				// An attribute cell is written only when the document has a value for it;
				// otherwise the template cell is left as it is.
				Point attributeKeywordPosition = new Point();
				if(exportExcelInfo.TryGetAttributeKeywordPosition(attributeKeyword, ref attributeKeywordPosition)) {
					// 属性の入力があるかどうか確認
					string attributeValue = null;
					if(pipeFabricateChartCreateDocument.TryGetAttributeValue(attributeKeyword, ref attributeValue)) {
						excelReportCtrl.SetString(attributeKeywordPosition.X, attributeKeywordPosition.Y, attributeValue);
					}
				}
			}
			//テンプレート出力(IDベース)
			foreach(var propertyKey in templateExcelFileDocumentInfo.PropertyKeys) {
				// Unlike attributes, a single-cell property key with no value is overwritten with
				// an empty string, so the keyword text does not stay in the output.
				Point onceReservedKeywordPosition = new Point();
				if(exportExcelInfo.TryGetOncePropertyKeyPosition(propertyKey, ref onceReservedKeywordPosition)) {
					string value = null;
					if(pipeFabricateChartCreateDocument.TryGetPropertyValue(propertyKey, ref value)) {
						excelReportCtrl.SetString(onceReservedKeywordPosition.X, onceReservedKeywordPosition.Y, value);
					} else {
						var defaultValue = "";
						excelReportCtrl.SetString(onceReservedKeywordPosition.X, onceReservedKeywordPosition.Y, defaultValue);

					}
				}
			}

			/*
			 * 前後継手マーク画像生成
			 * 今から書き込むデータのマークを探し、Excel挿入用に一つ一つ保存してあげる
			 * 探す際に、次の継手マークの方は前継手に該当
			 * それ以降で初めて出てきたマークも新たに前継手として登録をしていく流れ
			 */
			var previousJointMarkImages = CreateImageList("forward");
			var nextJointMarkImages = CreateImageList("backward");

			/* 予約キーワード【**Ｔ】専用の処理箇所
			 * 予約キーワード【**Ｔ】は継手が変わるごとに挿入されるが、チャートブロックで区切らない
			 */
			NumberingKey nowNumberingKey = null;
			// Collects one pipe abbreviation for the whole chart, written after all rows into a
			// single cell and not reset between blocks.
			string reservedJointTValue = "";

			/*
			 * テンプレート出力　【予約キーワード(シーリング)】
			 */
			// 挿入開始点を定義
			int rowIndex = exportExcelInfo.ChartFirstRowIndex;
			// columnIndex is reused across keywords; each lookup overwrites it and it is read only
			// when the lookup succeeds.
			int columnIndex = 0;
			object reservedValue;
			string propertyValue;

			// 予約キーワードの場所を一つ一つ確認
			foreach(NumberingKey key in pipeFabricateChartCreateDocument.SortedKeys) {
				// Entries that are not chart blocks are skipped and do not update nowNumberingKey,
				// so they never cause a separating row.
				var block = pipeFabricateChartCreateDocument[key] as PipeFabricateChartCreateBlock;
				if(block is null) {
					continue;
				}

				// When the block name changes, one blank row is left between the groups; blocks
				// that share a name but differ in number follow each other with no gap.
				if(nowNumberingKey != null && nowNumberingKey.Name != key.Name) {
					// 行を挿入
					if(rowIndex >= exportExcelInfo.ChartLastRowIndex - 1) {
						// 近くの行をコピー
						excelReportCtrl.RowInsert(rowIndex);
						// A new row is inserted at the write position and the row pushed below it
						// is copied up, so the new row keeps the template's formatting. Example:
						// with **Start on row 5 and **End on row 10, rows 5 to 8 are written in
						// place, and from row 9 on each row is inserted, because ChartLastRowIndex
						// is never updated.
						excelReportCtrl.RowCopy(rowIndex + 1, rowIndex);
					}
					++rowIndex;
				}

				// 前ブロックの名を更新
				nowNumberingKey = key;

				// Each item of a block fills exactly one row; rowIndex advances after the item is
				// written.
				foreach(PipeFabricateChartCreateItem item in block) {
					// 行を挿入
					if(rowIndex >= exportExcelInfo.ChartLastRowIndex - 1) {
						// 一気に行を挿入
						excelReportCtrl.RowInsert(rowIndex);
						// 近くの行をコピー
						excelReportCtrl.RowCopy(rowIndex + 1, rowIndex);
					}

					// Only keywords that ExportExcelInfo placed in the per-row column map are
					// written here; keywords it recorded as single-cell fail this lookup.
					foreach(string reservedKeyword in templateExcelFileDocumentInfo.ReservedKeywords) {
						if(exportExcelInfo.TryGetReservedKeywordColumnIndex(reservedKeyword, ref columnIndex)) {
							reservedValue = null;
							if(TryGetReservedValue(isUseUnitNumber, block, item, reservedKeyword, ref reservedValue)) {
								OutputToExcelReport_SetReservedValue(templateExcelFileDocumentInfo, columnIndex, rowIndex, reservedKeyword, reservedValue, previousJointMarkImages, nextJointMarkImages, excelReportCtrl);
							}
						}
					}

					//テンプレート出力(IDベース)
					foreach(var propertyKey in templateExcelFileDocumentInfo.PropertyKeys) {
						// Per-row property keys are written in every row, with an empty string
						// when the item has no value for that key.
						int propertyKeyColumnIndex = 0;
						if(exportExcelInfo.TryGetPropertyKeyColumnIndex(propertyKey, ref propertyKeyColumnIndex)) {
							propertyValue = null;
							if(item.TryGetPropertyValue(propertyKey, ref propertyValue)) {
								excelReportCtrl.SetString(propertyKeyColumnIndex, rowIndex, propertyValue);
							} else {
								excelReportCtrl.SetString(propertyKeyColumnIndex, rowIndex, "");
							}
						}
					}

					// 予約キーワード【**Ｔ】は継手が変わるごとに挿入されるが、チャートブロックで区切らない箇所
					if(String.IsNullOrEmpty(reservedJointTValue)) {
						// Only the first non-empty abbreviation in chart order is kept; later
						// items never replace it.
						reservedJointTValue = item.PipeAbbreviation;
					}

					++rowIndex;
				}
			}


			/*
			 * テンプレート出力　【予約キーワード(単一型)】
			 */
			// 予約キーワードの場所を一つ一つ確認
			foreach(string reservedKeyword in templateExcelFileDocumentInfo.ReservedKeywords) {
				// These run after every row has been inserted, so the keyword cells may have moved
				// down from where the template first had them.
				Point onceReservedKeywordPosition = new Point();
				if(exportExcelInfo.TryGetOnceReservedKeywordPosition(reservedKeyword, ref onceReservedKeywordPosition)) {
					// The position is read again, as rows inserted above may have moved the cell.
					onceReservedKeywordPosition = excelReportCtrl.GetCellPos(reservedKeyword);
					// 管材略号T
					if(reservedKeyword == "**管材略号T") {
						excelReportCtrl.SetString(onceReservedKeywordPosition.X, onceReservedKeywordPosition.Y, reservedJointTValue);
					}
					// **日付
					else if(reservedKeyword == "**日付") {
						var date = pipeFabricateChartCreateDocument.CreateDateTime;
						// The date is written as text in this fixed pattern, not as an Excel date
						// value.
						var format = "yyyy年M月d日";
						excelReportCtrl.SetString(onceReservedKeywordPosition.X, onceReservedKeywordPosition.Y, date.ToString(format));
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes one reserved value into a cell. Non-empty joint mark keys become images, fetched
		/// from the forward or backward cache or made from the key; every other value, including
		/// null and empty ones, is written with SetValue as it is.
		/// </summary>
		private void OutputToExcelReport_SetReservedValue(
			TemplateExcelFileDocumentInfo templateExcelFileDocumentInfo,
			int columnIndex,
			int rowIndex,
			string reservedKeyword,
			object reservedValue,
			ImageList previousJointMarkImages,
			ImageList nextJointMarkImages,
			ExcelReportCtrl excelReportCtrl
		) {
			// Null, and values whose text is empty, fall through to plain SetValue so the cell is
			// still overwritten.
			if(!(reservedValue is null)) {
				if(!String.IsNullOrEmpty(reservedValue.ToString())) {
					// 継手マークの場合のみこっちへ、それ以外は今まで通り
					if(reservedKeyword == "**前継手マーク" ||
						reservedKeyword == "**前継手マーク(フランジ優先)" ||
						reservedKeyword == "**後継手マーク" ||
						reservedKeyword == "**後継手マーク(フランジ優先)") {

						//前継手かどうか
						ImageList jointMarkImages;
						if(reservedKeyword == "**前継手マーク" ||
							reservedKeyword == "**前継手マーク(フランジ優先)") {
							jointMarkImages = previousJointMarkImages;
						}
						//後継手かどうか
						else {
							jointMarkImages = nextJointMarkImages;
						}

						// The mark key is the value's text, and it is also the ImageList key,
						// matched to bitmap file names.
						var jointMarkKey = reservedValue.ToString();

						//Listに同じ名前の処理が存在してるかどうか確認
						if(jointMarkImages.Images.ContainsKey(jointMarkKey)) {
							//存在している場合はそのコピー
							excelReportCtrl.SetImage(columnIndex, rowIndex, jointMarkImages.Images[jointMarkKey], templateExcelFileDocumentInfo.MarkOffsetX, templateExcelFileDocumentInfo.MarkOffsetY);
						} else {
							//先ほど読み取ったマークの画像生成
							var icon = base.CreateLargeIconBitmap(jointMarkKey);

							// A newly made icon is added to both caches, so the same mark in
							// either the previous or the next columns is found by later rows
							// without being made again.
							if(icon != null) {
								//今後のために画像保存
								previousJointMarkImages.Images.Add(jointMarkKey, icon);
								nextJointMarkImages.Images.Add(jointMarkKey, icon);

								excelReportCtrl.SetImage(columnIndex, rowIndex, icon, templateExcelFileDocumentInfo.MarkOffsetX, templateExcelFileDocumentInfo.MarkOffsetY);
							} else {
								// When no icon can be made for the key, the key text itself is
								// written into the cell.
								excelReportCtrl.SetValue(columnIndex, rowIndex, jointMarkKey);
							}
						}
					} else {
						excelReportCtrl.SetValue(columnIndex, rowIndex, reservedValue);
					}
				} else {
					excelReportCtrl.SetValue(columnIndex, rowIndex, reservedValue);
				}
			} else {
				excelReportCtrl.SetValue(columnIndex, rowIndex, reservedValue);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Maps a per-row reserved keyword to a value from the item or its block. It returns false,
		/// leaving value untouched, for any keyword not listed. The rounding settings are read
		/// again on every call, that is, once per keyword for each row.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool TryGetReservedValue(bool isUseUnitNumber, PipeFabricateChartCreateBlock block, PipeFabricateChartCreateItem item, string keyword, ref object value) {
			// 数値を丸めるための桁数
			// 0 : 整数, 1 : 小数第一位, 2 : 小数第二位, 3 : 小数第三位, 4 : 小数第四位, 5 : 小数第五位
			var precisionKey = "Fabricate.Length.Digits";
			int precision = Settings.GetInt32(precisionKey, 0);

			// 四捨五入、切り上げ、切り捨て。設定情報
			// 0 : 四捨五入, 1 : 切り上げ, 2 : 切り捨て
			var roundTypeKey = "Fabricate.Length.RoundType";
			int roundType = Settings.GetInt32(roundTypeKey, 0);

			// Stays true for every listed keyword, even when the value it gives is null or empty.
			bool isSucceeded = true;
			// 系統名・加工名
			if(keyword == "**系統名" ||
				keyword == "**加工名") {
				// ユニット出力がONであれば台番まで　　OFFであれば台番無し
				if(isUseUnitNumber) {
					// Under the current caller the flag is false, so only the block name or the
					// block number is used.
					value = block.BlockKey.NameAndNumber;
				} else {
					value = block.BlockKey.Name;
				}
			}
			// 系統番号・加工番号
			else if(keyword == "**系統番号" ||
				keyword == "**加工番号") {
				// ユニットであれば兄弟番号と規格番号を連結させる番号を取得
				if(isUseUnitNumber) {
					value = item.PartNumber;
				}
				// 兄弟番号のみの番号を取得
				else {
					var siblingsNumber = block.BlockKey.Number;
					value = siblingsNumber.ToString();
				}
			}
			// IndividualName
			else if(keyword == "**単品名") {
				value = item.IndividualName;
			}
			// IndividualNumber
			else if(keyword == "**単品番号") {
				value = item.IndividualNumber;
			}
			// PreviousJointName
			else if(keyword == "**前継手") {
				value = item.PreviousJointName;
			}
			// PreviousJointNameFromFlangeHasPriority
			else if(keyword == "**前継手(フランジ優先)") {
				// The flange-priority variants prefer the notch value: an item with notch name "A"
				// and joint name "B" gives "A", and with an empty notch name it gives "B".
				value = (!String.IsNullOrEmpty(item.PreviousNotchName)) ? item.PreviousNotchName : item.PreviousJointName;
			}
			// PreviousJointSize
			else if(keyword == "**前継手サイズ") {
				value = item.PreviousJointSize;
			}
			// PreviousJointAbbreviation
			else if(keyword == "**前継手略号") {
				value = item.PreviousJointAbbreviation;
			}
			// PreviousJointPartName
			else if(keyword == "**前継手通称") {
				value = item.PreviousJointPartName;
			}
			// PreviousJointWeight
			else if(keyword == "**前継手重量") {
				value = item.PreviousJointWeight;
			}
			// PreviousJointLongName
			else if(keyword == "**前継手部材名") {
				value = item.PreviousJointLongName;
			}
			// PreviousJointMarkKey
			else if(keyword == "**前継手マーク") {
				value = item.PreviousJointMarkKey;
			}
			// PreviousJointMarkKeyFromFlangeHasPriority
			else if(keyword == "**前継手マーク(フランジ優先)") {
				value = (!String.IsNullOrEmpty(item.PreviousNotchMarkKey)) ? item.PreviousNotchMarkKey : item.PreviousJointMarkKey;
			}
			// PreviousJointAngle
			else if(keyword == "**前継手角度") {
				// フレキ管であれば常に空欄
				if(item.IsFlexiblePipe) {
					// Flexible pipes always get an empty angle cell, whatever angle the item
					// holds.
					value = "";
				}
				// フレキ管以外であれば角度
				else {
					value = item.PreviousJointAngle;
				}
			}
			// PreviousJointPortNo
			// 0 : 連番 (1, 2, 3…), 1 : SJ番号 (01, 02, 03…), 2 : 口アルファ記号 (a, b, c…)
			else if(keyword == "**前口番号") {
				value = item.PreviousJointPortNo;
			}
			// PreviousNotchName
			else if(keyword == "**前媒介継手") {
				value = item.PreviousNotchName;
			}
			// PreviousFabricateMethod
			else if(keyword == "**前加工方法") {
				value = item.PreviousFabricateMethod;
			}
			// NextJointName
			else if(keyword == "**後継手") {
				value = item.NextJointName;
			}
			// NextJointNameFromFlangeHasPriority
			else if(keyword == "**後継手(フランジ優先)") {
				value = (!String.IsNullOrEmpty(item.NextNotchName)) ? item.NextNotchName : item.NextJointName;
			}
			// NextJointSize
			else if(keyword == "**後継手サイズ") {
				value = item.NextJointSize;
			}
			// NextJointAbbreviation
			else if(keyword == "**後継手略号") {
				value = item.NextJointAbbreviation;
			}
			// NextJointPartName
			else if(keyword == "**後継手通称") {
				value = item.NextJointPartName;
			}
			// NextJointWeight
			else if(keyword == "**後継手重量") {
				value = item.NextJointWeight;
			}
			// NextJointLongName
			else if(keyword == "**後継手部材名") {
				value = item.NextJointLongName;
			}
			// NextJointMarkKey
			else if(keyword == "**後継手マーク") {
				value = item.NextJointMarkKey;
			}
			// NextJointMarkKeyFromFlangeHasPriority
			else if(keyword == "**後継手マーク(フランジ優先)") {
				value = (!String.IsNullOrEmpty(item.NextNotchMarkKey)) ? item.NextNotchMarkKey : item.NextJointMarkKey;
			}
			// NextJointAngle
			else if(keyword == "**後継手角度") {
				// フレキ管であれば空欄
				if(item.IsFlexiblePipe) {
					value = "";
				}
				// フレキ管以外であれば角度
				else {
					value = item.NextJointAngle;
				}
			}
			// NextJointPortNo
			// 0 : 連番 (1, 2, 3…), 1 : SJ番号 (01, 02, 03…), 2 : 口アルファ記号 (a, b, c…)
			else if(keyword == "**後口番号") {
				value = item.NextJointPortNo;
			}
			// NextNotchName
			else if(keyword == "**後媒介継手") {
				value = item.NextNotchName;
			}
			// NextFabricateMethod
			else if(keyword == "**後加工方法") {
				value = item.NextFabricateMethod;
			}
			// PipeSize
			else if(keyword == "**口径" ||
				keyword == "**サイズ") {
				value = item.PipeSize;
			}
			// PipeLengthCenterLines
			else if(keyword == "**長さ(芯々)") {
				// Only the three length keywords are rounded with the precision and round type
				// settings; weights, counts and sizes are written as stored.
				value = ChartCreateItem.RoundLength(item.PipeLengthCenterLines, precision, roundType);
			}
			// PipeLengthCenterLinesToFlange
			else if(keyword == "**長さ(芯々・フランジ優先)") {
				value = ChartCreateItem.RoundLength(item.PipeLengthCenterLinesToFlange, precision, roundType);
			}
			// PipeLengthRealLines
			else if(keyword == "**長さ(実長)") {
				value = ChartCreateItem.RoundLength(item.PipeLengthRealLines, precision, roundType);
			}
			// PipeAbbreviation
			else if(keyword == "**管材略号") {
				value = item.PipeAbbreviation;
			}
			// PipeLongName
			else if(keyword == "**管材名称") {
				value = item.PipeLongName;
			}
			// PipeUnitWeight
			else if(keyword == "**単位重量") {
				value = item.PipeUnitWeight;
			}
			// PipeWeight
			else if(keyword == "**配管重量") {
				value = item.PipeWeight;
			}
			// Count
			else if(keyword == "**個数") {
				value = item.Count;
			}
			// Note
			else if(keyword == "**備考") {
				value = item.Note;
			}
			// イレギュラー
			else {
				// Unknown keywords report failure, so the caller writes nothing to that cell.
				isSucceeded = false;
			}
			GC.KeepAlive(this);
			return isSucceeded;
		}

		/// <summary>
		/// Reads the template once, when it is created, and maps each keyword to a column (per-row
		/// keywords) or a fixed cell (single-cell keywords), plus the chart's first and last rows.
		/// Stored positions are not updated when rows are inserted later.
		/// </summary>
		private class ExportExcelInfo {
			public ExportExcelInfo(TemplateExcelFileDocumentInfo templateExcelFileDocumentInfo, ExcelReportCtrl excelReportCtrl) {
				/* 
				 * 出力先のシートの **行列 を確認し、処理をおこなう
				 */
				foreach(string reservedKeyword in templateExcelFileDocumentInfo.ReservedKeywords) {
					// Point.X is used as the column and Point.Y as the row throughout; a keyword
					// met twice keeps its last position because the indexer overwrites.
					Point point = excelReportCtrl.GetCellPos(reservedKeyword);
					// 単一型の予約キーワード
					if(reservedKeyword == "**管材略号T" ||
						reservedKeyword == "**日付") {
						onceReservedKeywordPositions[reservedKeyword] = point;
					}
					// 行ごとの予約キーワード
					else {
						reservedKeywordColumnIndexs[reservedKeyword] = point.X;
					}
				}
				//単一の属性値
				foreach(var attributeKeyword in templateExcelFileDocumentInfo.AttributeKeywords) {
					Point point = excelReportCtrl.GetCellPos(attributeKeyword);
					attributeKeywordPositions[attributeKeyword] = point;
				}
				//ID予約
				foreach(var propertyKey in templateExcelFileDocumentInfo.PropertyKeys) {
					Point point = excelReportCtrl.GetCellPos(propertyKey);
					// TemplateUtility decides per key whether a property is written once or on
					// every row; the same key goes into only one of the two maps.
					if(TemplateUtility.IsOncePropertyForTemplate(propertyKey)) {
						oncePropertyKeyPositions[propertyKey] = point;
					} else {
						propertyKeyColumnIndexs[propertyKey] = point.X;
					}
				}

				// The rows of the **Start and **End markers bound the chart: writing begins on the
				// start row, and rows are inserted once writing reaches the row just above the end
				// marker.
				Point startPoint = excelReportCtrl.GetCellPos("**Start");
				chartFirstRowIndex = startPoint.Y;

				Point endPoint = excelReportCtrl.GetCellPos("**End");
				chartLastRowIndex = endPoint.Y;
				GC.KeepAlive(this);
			}

			private int chartFirstRowIndex;
			public int ChartFirstRowIndex {
				get {
					return chartFirstRowIndex;
				}
			}

			private int chartLastRowIndex;
			public int ChartLastRowIndex {
				get {
					return chartLastRowIndex;
				}
			}

			private Dictionary<string, int> reservedKeywordColumnIndexs = new Dictionary<string, int>();
			[return: MarshalAs(UnmanagedType.U1)]
			public bool TryGetReservedKeywordColumnIndex(string keyword, ref int columnIndex) {
				// TryGetValue writes its out value into the ref parameter, so a miss resets the
				// caller's variable to 0.
				bool value = reservedKeywordColumnIndexs.TryGetValue(keyword, out columnIndex);
				GC.KeepAlive(this);
				return value;
			}

			private Dictionary<string, Point> onceReservedKeywordPositions = new Dictionary<string, Point>();
			[return: MarshalAs(UnmanagedType.U1)]
			public bool TryGetOnceReservedKeywordPosition(string keyword, ref Point position) {
				// On a miss the caller's position is reset to an empty Point.
				bool value = onceReservedKeywordPositions.TryGetValue(keyword, out position);
				GC.KeepAlive(this);
				return value;
			}


			private Dictionary<string, int> propertyKeyColumnIndexs = new Dictionary<string, int>();
			[return: MarshalAs(UnmanagedType.U1)]
			public bool TryGetPropertyKeyColumnIndex(string keyword, ref int columnIndex) {
				bool value = propertyKeyColumnIndexs.TryGetValue(keyword, out columnIndex);
				GC.KeepAlive(this);
				return value;
			}

			/// <summary>
			/// Positions of the property keys that TemplateUtility marks as written once, filled in
			/// before the chart rows.
			/// </summary>
			private Dictionary<string, Point> oncePropertyKeyPositions = new Dictionary<string, Point>();
			[return: MarshalAs(UnmanagedType.U1)]
			public bool TryGetOncePropertyKeyPosition(string keyword, ref Point position) {
				bool value = oncePropertyKeyPositions.TryGetValue(keyword, out position);
				GC.KeepAlive(this);
				return value;
			}

			/// <summary>
			/// Attribute positions are read before any row is inserted, so they stay valid for the
			/// first pass that uses them.
			/// </summary>
			private Dictionary<string, Point> attributeKeywordPositions = new Dictionary<string, Point>();
			[return: MarshalAs(UnmanagedType.U1)]
			public bool TryGetAttributeKeywordPosition(string keyword, ref Point position) {
				bool value = attributeKeywordPositions.TryGetValue(keyword, out position);
				GC.KeepAlive(this);
				return value;
			}
		}
	}

}
