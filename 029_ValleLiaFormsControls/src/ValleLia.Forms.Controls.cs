/*
 * Wraps a VBReport7 XlsxReport behind the ExcelReportCtrl members, so report code can fill a
 * template workbook through one interface. A run follows a fixed order: OpenBook creates the
 * report and opens the template, and SelectSheet starts a page. The cell, row, column and drawing
 * members then edit that page, and NextPage or CloseSheet ends it. Save, SavePDF or Preview end
 * the report and hand its document to a ViewerControl, and Close disposes it. Several drawing and
 * color members only throw. A second class hides chosen properties and events of a combo box from
 * the design surface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	public partial class ExcelReportCtrlXlsx : ExcelReportCtrl
	{
		// Fields
		private AdvanceSoftware.VBReport7.Xlsx.XlsxReport excel7;

		// Methods
		public ExcelReportCtrlXlsx()
		{
		}

		/// <summary>
		/// Caches its answer in Module1.i as three states: -1 means not checked yet, 0 means no and
		/// 1 means yes. The debug switch tested first returns false without reading or writing the
		/// cache.
		/// </summary>
		internal static bool IsExcelInstall()
		{
			if (Application.Debug && Application.get_Debug("Excel非表示"))
				return false;
			if (global::Module1.i == -1)
			{
				// Sets 0 before probing, so a failed probe is remembered as "no" and is not
				// repeated on later calls.
				global::Module1.i = 0;
				// Both a registered Excel.Application ProgID and a true result from TrySaveAs are
				// needed. The && skips TrySaveAs whenever the ProgID is not registered.
				if (Type.GetTypeFromProgID("Excel.Application") != null && TrySaveAs())
					global::Module1.i = 1;
			}
			return global::Module1.i == 1;
		}

		/// <summary>
		/// Replaces excel7 with a new report on every call and opens fileName as its template. No
		/// page is open until SelectSheet runs.
		/// </summary>
		protected override void OpenBook(string fileName, ExcelReportVarInsertMode excelReportVarInsertMode)
		{
			AdvanceSoftware.VBReport7.Xlsx.XlsxReport excel7 = new AdvanceSoftware.VBReport7.Xlsx.XlsxReport();
			this.excel7 = excel7;
			// Maps the wrapper's four modes one-to-one onto the library enum. Any other value
			// leaves the new report's default mode in place.
			switch (excelReportVarInsertMode)
			{
				case ExcelReportVarInsertMode.All:
					excel7.VarInsertMode = AdvanceSoftware.VBReport7.VarInsertMode.All;
					break;
				case ExcelReportVarInsertMode.InvalidAnswer:
					excel7.VarInsertMode = AdvanceSoftware.VBReport7.VarInsertMode.InvalidAnswer;
					break;
				case ExcelReportVarInsertMode.InvalidCellText:
					excel7.VarInsertMode = AdvanceSoftware.VBReport7.VarInsertMode.InvalidCellText;
					break;
				case ExcelReportVarInsertMode.InvalidTextBox:
					excel7.VarInsertMode = AdvanceSoftware.VBReport7.VarInsertMode.InvalidTextBox;
					break;
			}
			// ExcelMode is turned off and the scale unit is set to millimetres before the file is
			// assigned and the report is started.
			excel7.ExcelMode = false;
			excel7.ScaleMode = AdvanceSoftware.VBReport7.ScaleMode.Millimeter;
			excel7.FileName = fileName;
			// Start comes before File. Pages are begun later by SelectSheet, not here.
			excel7.Report.Start();
			excel7.Report.File();
		}

		/// <summary>
		/// Ends the page and the report, then renders the document through a temporary
		/// ViewerControl into a name from GetTemporaryFileName. Only a successful render is moved
		/// onto fileName, so a failed save leaves nothing new under the requested name. Any
		/// exception is shown in a message box and reported as false.
		/// </summary>
		public override bool Save(string fileName, Form parent)
		{
			try
			{
				// Closes the open page before the report itself. Save, SavePDF and Preview all
				// begin with this same pair.
				excel7.Page.End();
				excel7.Report.End();
				excel7.ExcelMode = false;
				AdvanceSoftware.VBReport7.ViewerControl viewerControl = new AdvanceSoftware.VBReport7.ViewerControl();
				viewerControl.ShowProgressDialog = false;
				viewerControl.OverFit = true;
				viewerControl.Document = excel7.Document;
				// Progress events from the viewer go to ReportProgressEvent while SaveAs runs. The
				// bar started next is sized by Page.TotalCount.
				viewerControl.Progress += new AdvanceSoftware.VBReport7.ReportProgressEventHandler(ReportProgressEvent);
				Application.ProgressBar.Start(false, "Excelファイルの保存", 0, excel7.Page.TotalCount, 1, 1);
				string fileName_org = fileName;
				string fileName2 = GetTemporaryFileName(fileName_org);
				// The library's error code stays in lastErrorNo, so after a false return the
				// caller can still read why the save failed.
				lastErrorNo = viewerControl.SaveAs(fileName2, AdvanceSoftware.VBReport7.xlsxVersion.xlsx2007);
				Application.ProgressBar.End();
				bool flag = lastErrorNo == AdvanceSoftware.VBReport7.ErrorNo.Success;
				((IDisposable)viewerControl).Dispose();
				// On success the temporary file is moved to the requested name. On failure it is
				// removed through RemoveNoThrow, so cleanup cannot raise a second exception.
				if (flag)
				{
					this.Move(fileName2, fileName_org);
				}
				else
				{
					RemoveNoThrow(fileName2);
				}
				return flag;
			}
			catch (Exception ex)
			{
				// Every exception in the save path ends here and becomes a false return after the
				// message is shown.
				Application.MessageBox.ShowError(ex.Message, "Excel出力");
				return false;
			}
		}

		/// <summary>
		/// Follows the same flow as Save but writes PDF. Unlike Save, it neither resets ExcelMode
		/// nor sets OverFit on the viewer.
		/// </summary>
		public override bool SavePDF(string fileName, Form parent)
		{
			try
			{
				excel7.Page.End();
				excel7.Report.End();
				AdvanceSoftware.VBReport7.ViewerControl viewerControl = new AdvanceSoftware.VBReport7.ViewerControl();
				viewerControl.ShowProgressDialog = false;
				viewerControl.Document = excel7.Document;
				viewerControl.Progress += new AdvanceSoftware.VBReport7.ReportProgressEventHandler(ReportProgressEvent);
				Application.ProgressBar.Start(false, "PDFファイルの保存", 0, excel7.Page.TotalCount, 1, 1);
				string fileName_org = fileName;
				string fileName2 = GetTemporaryFileName(fileName_org);
				lastErrorNo = viewerControl.SavePDF(fileName2);
				Application.ProgressBar.End();
				bool flag = lastErrorNo == AdvanceSoftware.VBReport7.ErrorNo.Success;
				((IDisposable)viewerControl).Dispose();
				if (flag)
				{
					this.Move(fileName2, fileName_org);
				}
				else
				{
					RemoveNoThrow(fileName2);
				}
				return flag;
			}
			catch (Exception ex)
			{
				Application.MessageBox.ShowError(ex.Message, "PDF出力");
				return false;
			}
		}

		/// <summary>
		/// Ends the open page, disposes the report and clears excel7. A second call does nothing
		/// because the outer null check skips it, but any later cell call needs a new OpenBook.
		/// </summary>
		public override void Close()
		{
			AdvanceSoftware.VBReport7.Xlsx.XlsxReport xlsxReport = this.excel7;
			if (xlsxReport != null)
			{
				xlsxReport.Page.End();
				AdvanceSoftware.VBReport7.Xlsx.XlsxReport xlsxReport2 = this.excel7;
				if (xlsxReport2 != null)
				{
					((IDisposable)xlsxReport2).Dispose();
				}
				this.excel7 = null;
			}
		}

		public override void SelectSheet(string sheetName, string page)
		{
			this.excel7.Page.Start(sheetName, page);
		}

		/// <summary>
		/// Returns the cell addresses of the current page's variable positions in library order.
		/// When the library reports no list at all, it returns an empty list instead.
		/// </summary>
		public override List<string> GetPageVarNames()
		{
			if (this.excel7.Page.VarNames == null)
			{
				return new List<string>();
			}
			List<string> list = new List<string>();
			// The cast needs VarNames to be a List<CellPosition> at run time; any other collection
			// type throws InvalidCastException here.
			List<AdvanceSoftware.VBReport7.CellPosition>.Enumerator enumerator = ((List<AdvanceSoftware.VBReport7.CellPosition>)this.excel7.Page.VarNames).GetEnumerator();
			while (enumerator.MoveNext())
			{
				AdvanceSoftware.VBReport7.CellPosition current = enumerator.Current;
				list.Add(current.CellAddress);
			}
			return list;
		}

		/// <summary>
		/// Ends only the page and leaves the report open, so SelectSheet can start another page
		/// before saving. It does nothing after Close.
		/// </summary>
		public override void CloseSheet()
		{
			AdvanceSoftware.VBReport7.Xlsx.XlsxReport xlsxReport = this.excel7;
			if (xlsxReport != null)
			{
				xlsxReport.Page.End();
			}
		}

		public override void NextPage()
		{
			// Both calls act on the page opened by SelectSheet, so a page must be open when this
			// runs.
			this.excel7.Page.Next(true);
			this.excel7.Page.Repeat(1);
		}

		/// <summary>
		/// Closes the forms held by the form manager, ends the page and the report, then shows the
		/// document modally. The form is two thirds of the primary working area in each direction;
		/// a 1920 by 1040 area gives 1280 by 693, since 2080 / 3 truncates to 693.
		/// </summary>
		public override void Preview(Control parent, bool overfit)
		{
			Application.FormManager.CloseAll();
			this.excel7.Page.End();
			this.excel7.Report.End();
			Form form = new Form();
			Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
			form.Width = workingArea.Width * 2 / 3;
			workingArea = Screen.PrimaryScreen.WorkingArea;
			form.Height = workingArea.Height * 2 / 3;
			form.Text = "レポート結果";
			AdvanceSoftware.VBReport7.ViewerControl viewerControl = new AdvanceSoftware.VBReport7.ViewerControl();
			form.Controls.Add(viewerControl);
			viewerControl.Clear();
			viewerControl.OverFit = overfit;
			// When IsExcelInstall is false, the viewer saves as PDF and hides its option to print
			// through Excel.
			if (!IsExcelInstall())
			{
				viewerControl.SaveKind = AdvanceSoftware.VBReport7.SaveKind.PDF;
				viewerControl.ShowUseExcelPrint = false;
			}
			viewerControl.ShowProgressDialog = true;
			viewerControl.Dock = DockStyle.Fill;
			viewerControl.Document = this.excel7.Document;
			// Blocks until the dialog closes. The viewer is then taken out of the form before both
			// are disposed.
			Application.ModalDialog.Show(form, parent);
			form.Controls.Remove(viewerControl);
			((IDisposable)viewerControl).Dispose();
			((IDisposable)form).Dispose();
		}

		public override void PrintArea(int colS, int rowS, int colE, int rowE)
		{
			this.excel7.Page.Attr.PrintArea(colS, rowS, colE, rowE);
		}

		public override void SetSheetName(string sheetName)
		{
			this.excel7.Page.Name = sheetName;
		}

		/// <summary>
		/// Null becomes an empty string, so a null input clears the cell's text. The three SetValue
		/// overloads instead pass null through unchanged.
		/// </summary>
		public override void SetString(int col, int row, string value)
		{
			string str;
			if (value == null)
			{
				str = "";
			}
			else
			{
				str = value;
			}
			this.excel7.Pos(col, row).Str = str;
		}

		public override void SetString(string cellName, int offsetX, int offsetY, string value)
		{
			string str;
			if (value == null)
			{
				str = "";
			}
			else
			{
				str = value;
			}
			this.excel7.Cell(cellName, offsetX, offsetY).Str = str;
		}

		public override void SetString(string cellName, string value)
		{
			string str;
			if (value == null)
			{
				str = "";
			}
			else
			{
				str = value;
			}
			this.excel7.Cell(cellName).Str = str;
		}

		/// <summary>
		/// Writes the object as the cell value without conversion. The cell is named, then shifted
		/// by offsetX columns and offsetY rows.
		/// </summary>
		public override void SetValue(string cellName, int offsetX, int offsetY, object value)
		{
			this.excel7.Cell(cellName, offsetX, offsetY).Value = value;
		}

		public override void SetValue(string cellName, object value)
		{
			this.excel7.Cell(cellName).Value = value;
		}

		public override void SetValue(int col, int row, object value)
		{
			this.excel7.Pos(col, row).Value = value;
		}

		/// <summary>
		/// Multiplies the given size by 0.266 before placing the image. For example, width 100 and
		/// height 50 become 26.6 and 13.3, so the image spans from (offsetX, offsetY) to (offsetX +
		/// 26.6, offsetY + 13.3) relative to the cell. The image is also added to imageTempList.
		/// </summary>
		public override void SetImage(string cellName, double width, double height, int cellOffsetX, int cellOffsetY, Image value, double offsetX, double offsetY)
		{
			double num = unchecked(width * 0.266);
			double height2 = unchecked(height * 0.266);
			this.excel7.Cell(cellName, cellOffsetX, cellOffsetY).Drawing.AddImage(value, offsetX, offsetY, num + offsetX, height2 + offsetY, num, height2);
			this.imageTempList.Add(value);
		}

		public override void SetImage(string cellName, int cellOffsetX, int cellOffsetY, Image value, double offsetX, double offsetY)
		{
			// Takes the size from the image itself with the same 0.266 factor; a 200 by 100 image
			// becomes 53.2 by 26.6. A null image throws here, before anything is drawn.
			double num = unchecked((double)value.Width * 0.266);
			double height = unchecked((double)value.Height * 0.266);
			this.excel7.Cell(cellName, cellOffsetX, cellOffsetY).Drawing.AddImage(value, offsetX, offsetY, num + offsetX, height + offsetY, num, height);
			this.imageTempList.Add(value);
		}

		public override void SetImage(int col, int row, double width, double height, Image value, double offsetX, double offsetY)
		{
			double num = unchecked(width * 0.266);
			double height2 = unchecked(height * 0.266);
			this.excel7.Pos(col, row).Drawing.AddImage(value, offsetX, offsetY, num + offsetX, height2 + offsetY, num, height2);
			this.imageTempList.Add(value);
		}

		public override void SetImage(int col, int row, Image value, double offsetX, double offsetY)
		{
			double num = unchecked((double)value.Width * 0.266);
			double height = unchecked((double)value.Height * 0.266);
			this.excel7.Pos(col, row).Drawing.AddImage(value, offsetX, offsetY, num + offsetX, height + offsetY, num, height);
			this.imageTempList.Add(value);
		}

		public override void SetFunc(int col, int row, string func, object answer)
		{
			this.excel7.Pos(col, row).Func(func, answer);
		}

		public override void SetFormat(int col, int row, string format)
		{
			this.excel7.Pos(col, row).Attr.Format = format;
		}

		public override void SetFormat(string cellName, int offsetX, int offsetY, string format)
		{
			this.excel7.Cell(cellName, offsetX, offsetY).Attr.Format = format;
		}

		public override object GetObject(int col, int row)
		{
			return this.excel7.Pos(col, row).Value;
		}

		public override object GetObject(string cellName)
		{
			return this.excel7.Cell(cellName).Value;
		}

		/// <summary>
		/// Returns null for a cell with no value rather than an empty string. Otherwise it returns
		/// the value's ToString text.
		/// </summary>
		public override string GetString(int col, int row)
		{
			if (this.excel7.Pos(col, row).Value == null)
			{
				return null;
			}
			return this.excel7.Pos(col, row).Value.ToString();
		}

		public override string GetString(string cellName)
		{
			if (this.excel7.Cell(cellName).Value == null)
			{
				return null;
			}
			return this.excel7.Cell(cellName).Value.ToString();
		}

		public override void RowCopy(int rowBase, int rowCopy)
		{
			this.excel7.RowCopy(rowBase, rowCopy);
		}

		/// <summary>
		/// RowCopy with one argument copies rowBase first; RowInsertCopied then inserts that copied
		/// row at rowInsert. The two calls must stay in this order.
		/// </summary>
		public override void RowCopyInsert(int rowBase, int rowInsert)
		{
			this.excel7.RowCopy(rowBase);
			this.excel7.RowInsertCopied(rowInsert);
		}

		public override void RowInsert(int row)
		{
			this.excel7.RowInsert(row);
		}

		public override void RowDelete(int row)
		{
			this.excel7.RowDelete(row);
		}

		public override void SetRowHeight(int row, double height)
		{
			// Column 0 only serves to reach the row; the height is set on the row itself.
			this.excel7.Pos(0, row).RowHeight = height;
		}

		public override void ColumnDelete(int column)
		{
			this.excel7.ColumnDelete(column);
		}

		public override void ColumnCopy(int fromColumn, int toColumn)
		{
			this.excel7.ColumnCopy(fromColumn, toColumn);
		}

		public override void ColumnPaste(int column)
		{
			this.excel7.ColumnPaste(column);
		}

		public override void ColumnInsert(int column, int count)
		{
			this.excel7.ColumnInsert(column, count);
		}

		public override void SetColumnWidth(int col, double width)
		{
			// Row 0 only serves to reach the column, and GetColumnWidth reads the width back the
			// same way.
			this.excel7.Pos(col, 0).ColWidth = width;
		}

		public override void SetColumnWidth2(int col, int width)
		{
			// Throws on every call, as do the other members here that throw the same message. Code
			// working through the base type must not call them on this control.
			throw new Exception("未対応の関数です。");
		}

		public override double GetColumnWidth(int col)
		{
			return this.excel7.Pos(col, 0).ColWidth;
		}

		public override int GetColumnWidth2(int col)
		{
			throw new Exception("未対応の関数です。");
		}

		public override void DrawRectangle(int col, int row, double x, double y, double width, double height)
		{
			throw new Exception("未対応の関数です。");
		}

		public override void DrawLine(string cellname, double x1, double y1, double x2, double y2)
		{
			throw new Exception("未対応の関数です。");
		}

		public override void DrawLine(int col, int row, double x1, double y1, double x2, double y2)
		{
			throw new Exception("未対応の関数です。");
		}

		public override void DrawEllipse(int col, int row, double x1, double y1, double x2, double y2)
		{
			throw new Exception("未対応の関数です。");
		}

		public override void DrawTriangle(int col, int row, double x1, double y1, double x2, double y2)
		{
			throw new Exception("未対応の関数です。");
		}

		public override void DrawTriangle2(int col, int row, double x1, double y1, double x2, double y2)
		{
			throw new Exception("未対応の関数です。");
		}

		public override void DrawTextBox(int col, int row, string value, double x1, double y1, double x2, double y2)
		{
			throw new Exception("未対応の関数です。");
		}

		public override void DrawTextBoxDiamond(int col, int row, string value, double x1, double y1, double x2, double y2)
		{
			throw new Exception("未対応の関数です。");
		}

		public override void DrawTextBoxCircle(int col, int row, string value, double x1, double y1, double x2, double y2)
		{
			throw new Exception("未対応の関数です。");
		}

		public override void DrawDiamond(int col, int row, double x1, double y1, double x2, double y2)
		{
			throw new Exception("未対応の関数です。");
		}

		public override void SetLineColor(int col, int row, ExcelReportCtrl.XlsColor color)
		{
			throw new Exception("未対応の関数です。");
		}

		public override void SetLineStyle(int col, int row, ExcelReportCtrl.LineStyle style)
		{
			this.excel7.Pos(col, row).Drawing.LineStyle = style;
		}

		public override void SetLineWeight(int col, int row, double weight)
		{
			this.excel7.Pos(col, row).Drawing.LineWeight = weight;
		}

		public override void SetTextAlign(int col, int row, ExcelReportCtrl.TextAlign align)
		{
			this.excel7.Pos(col, row).Drawing.TextAlign = align;
		}

		public override void SetTextAnchor(int col, int row, ExcelReportCtrl.TextAnchor anchor)
		{
			this.excel7.Pos(col, row).Drawing.TextAnchor = anchor;
		}

		public override void SetFontColor(int col, int row, ExcelReportCtrl.XlsColor fcol)
		{
			throw new Exception("未対応の関数です。");
		}

		public override void SetFontName(int col, int row, string fname)
		{
			// A null or empty font name is ignored, so the cell keeps whatever font it already
			// had.
			if (!string.IsNullOrEmpty(fname))
			{
				this.excel7.Pos(col, row).Drawing.FontName = fname;
			}
		}

		public override void SetFontPoint(int col, int row, double fpoint)
		{
			this.excel7.Pos(col, row).Drawing.FontPoint = fpoint;
		}

		public override void SetFontStyle(int col, int row, ExcelReportCtrl.FontStyle style)
		{
			this.excel7.Pos(col, row).Drawing.FontStyle = style;
		}

		public override void SetFontULine(int col, int row, ExcelReportCtrl.FontULine uline)
		{
			this.excel7.Pos(col, row).Drawing.FontULine = uline;
		}

		public override void SetShapeNoFill(int col, int row, bool noFill)
		{
			this.excel7.Pos(col, row).Drawing.ShapeNoFill = noFill;
		}

		public override void Init(int col, int row)
		{
			this.excel7.Pos(col, row).Drawing.Init();
		}

		public override void SetBreak(int col, int row)
		{
			this.excel7.Pos(col, row).Break = true;
		}

		public override void SetBackColor(int col, int row, Color color)
		{
			this.excel7.Pos(col, row).Attr.BackColor = color;
		}

		public override void SetBackColor(int col, int row, int no)
		{
			throw new Exception("未対応の関数です。");
		}

		public override void SetBackColor(int col, int row, ExcelReportCtrl.ReportColors color)
		{
			throw new Exception("未対応の関数です。");
		}

		public override void SetLineTop(string cellName, int offsetX, int offsetY, ExcelReportCtrl.ReportBorderStyles style)
		{
			this.excel7.Cell(cellName, offsetX, offsetY).Attr.LineTop(style, AdvanceSoftware.VBReport7.xlColor.Automatic);
		}

		public override void SetLineTop(int col, int row, ExcelReportCtrl.ReportBorderStyles style)
		{
			this.excel7.Pos(col, row).Attr.LineTop(style, AdvanceSoftware.VBReport7.xlColor.Automatic);
		}

		public override void SetLineBottom(string cellName, int offsetX, int offsetY, ExcelReportCtrl.ReportBorderStyles style)
		{
			this.excel7.Cell(cellName, offsetX, offsetY).Attr.LineBottom(style, AdvanceSoftware.VBReport7.xlColor.Automatic);
		}

		public override void SetLineBottom(int col, int row, ExcelReportCtrl.ReportBorderStyles style)
		{
			this.excel7.Pos(col, row).Attr.LineBottom(style, AdvanceSoftware.VBReport7.xlColor.Automatic);
		}

		public override void SetLineRight(string cellName, int offsetX, int offsetY, ExcelReportCtrl.ReportBorderStyles style)
		{
			this.excel7.Cell(cellName, offsetX, offsetY).Attr.LineRight(style, AdvanceSoftware.VBReport7.xlColor.Automatic);
		}

		public override void SetLineRight(int col, int row, ExcelReportCtrl.ReportBorderStyles style)
		{
			this.excel7.Pos(col, row).Attr.LineRight(style, AdvanceSoftware.VBReport7.xlColor.Black);
		}

		public override void SetLineLeft(string cellName, int offsetX, int offsetY, ExcelReportCtrl.ReportBorderStyles style)
		{
			this.excel7.Cell(cellName, offsetX, offsetY).Attr.LineLeft(style, AdvanceSoftware.VBReport7.xlColor.Automatic);
		}

		public override void SetLineLeft(int col, int row, ExcelReportCtrl.ReportBorderStyles style)
		{
			this.excel7.Pos(col, row).Attr.LineLeft(style, AdvanceSoftware.VBReport7.xlColor.Black);
		}

		public override void CellJoint(string cellName)
		{
			this.excel7.Cell(cellName).Attr.MergeCells = true;
		}

		public override Point GetCellPos(string cellName)
		{
			// Looks the name up as a report variable first. A result of (-1, -1) means not found,
			// and the lookup then falls back to a defined name.
			Point varNamePos = this.excel7.GetVarNamePos(cellName, 0);
			Point point = new Point(-1, -1);
			if (varNamePos.Equals(point))
			{
				varNamePos = this.excel7.GetNamePos(cellName);
			}
			return varNamePos;
		}

		public override void CellCopy(int rowBase, int colBase, int rowInsert, int colInsert)
		{
			// Pos is given colBase, rowBase here, matching the (col, row) order
			// used elsewhere in this class. The same applies to colInsert, rowInsert.
			this.excel7.Pos(colBase, rowBase).Copy();
			this.excel7.Pos(colInsert, rowInsert).Paste();
		}

		public override bool GetRangeAddress(string cellName, ref int sCol, ref int sRow, ref int eCol, ref int eRow)
		{
			// Outputs are zeroed first, so they read 0 whenever no range comes back.
			sCol = 0;
			sRow = 0;
			eCol = 0;
			eRow = 0;
			AdvanceSoftware.VBReport7.CellPositionCollection rangeAddress = this.excel7.GetRangeAddress(cellName);
			// Returns true whenever the library gives a collection, even if its first entry is
			// null and the outputs stay 0. Only the first entry's bounds are copied.
			if (rangeAddress != null)
			{
				if (rangeAddress[0] != null)
				{
					AdvanceSoftware.VBReport7.CellPosition cellPosition = rangeAddress[0];
					sCol = cellPosition.StartX;
					sRow = cellPosition.StartY;
					eCol = cellPosition.EndX;
					eRow = cellPosition.EndY;
				}
				return true;
			}
			return false;
		}

		public override void GetAreaSize(string cellName, ref double width, ref double height)
		{
			throw new Exception("未対応の関数です。");
		}
	}

	/// <summary>
	/// Hides listed members of the base value box from the designer's property grid and event list.
	/// </summary>
	public class ExternalReferenceComboBoxDesigner : ValueBoxDesigner
	{
		// Methods
		protected override void PostFilterProperties(IDictionary properties)
		{
			// The base filter runs first, so these removals apply to the set it leaves behind.
			// Removing a name that is not present does nothing.
			base.PostFilterProperties(properties);
			properties.Remove("SelectedExternalID");
			properties.Remove("TreeViewNodeSorter");
			properties.Remove("LabelText");
			properties.Remove("HeadlineWidth");
			properties.Remove("EmptyText");
			properties.Remove("SubTexts");
			properties.Remove("DropDownStyle");
			properties.Remove("AutoUpdateDropDownWidth");
			properties.Remove("FormattingEnabled");
			properties.Remove("Style");
			properties.Remove("TextAlign");
			properties.Remove("Value");
			properties.Remove("Text");
			properties.Remove("ValueType");
			properties.Remove("FormatString");
			properties.Remove("EmptyValueDispleyText");
			properties.Remove("EmptyValueDispleyGrayText");
			properties.Remove("SelectedIndex");
			properties.Remove("OwnerDropDown");
			properties.Remove("Items");
			properties.Remove("DispleyTexts");
			properties.Remove("SuffixTexts");
			properties.Remove("ItemHeight");
			properties.Remove("OwnerDrawItem");
		}

		protected override void PostFilterEvents(IDictionary events)
		{
			// Runs the base event filter first, then drops these event names from what the
			// designer shows.
			base.PostFilterEvents(events);
			events.Remove("ValueChanged");
			events.Remove("SelectedIndexChanged");
			events.Remove("DropDown");
			events.Remove("DropDownClosed");
			events.Remove("NextItem");
			events.Remove("PrevItem");
			events.Remove("MeasureItem");
			events.Remove("DrawItem");
			events.Remove("CalculateOpening");
			events.Remove("CalculateClosed");
			events.Remove("TextChanged");
		}
	}
}
