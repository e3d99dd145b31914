/*
 * Defines the report-writing surface that callers use, and finds the engine that implements it at
 * run time. OpenFile checks that the template exists, looks up the engine class by name in this
 * assembly, creates it, stores the requested format, and then lets the engine open the book. A
 * failure returns null and leaves a reason in a static message. Convenience overloads fill in
 * defaults and forward to the abstract members, which address cells either by column and row or by
 * a cell name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// Excel のテンプレートに値や図形を書き込んで帳票を作るための共通の窓口です。
	/// 実際の書き込みは帳票エンジンごとの派生クラス(ExcelReportCtrlXlsx)が行います。
	/// </summary>
	public abstract class ExcelReportCtrl
	{
		/// <summary>
		/// 帳票エンジンの派生クラスの名前。アセンブリに含まれている時だけ OpenFile で使われます。
		/// </summary>
		private const string EngineTypeName = "ValleLia.Forms.Controls.ExcelReportCtrlXlsx";

		/// <summary>
		/// 最後に起きたエラーの説明。
		/// </summary>
		protected string lastErrorMessage = string.Empty;

		/// <summary>
		/// OpenFile が最後に失敗した理由。
		/// </summary>
		private static string openErrorMessage = string.Empty;

		/// <summary>
		/// 開く時に指定されたブックの形式(Auto はファイルから判定)。OpenBook の前に設定されます。
		/// </summary>
		protected ExcelReportFormat format = ExcelReportFormat.Auto;

		public enum XlsColor { Black, White }

		/// <summary>
		/// LineStyle is for shape lines set through SetLineStyle, while ReportBorderStyles is for
		/// cell borders set through the SetLineTop, SetLineBottom, SetLineLeft and SetLineRight
		/// members.
		/// </summary>
		public enum LineStyle { None, Solid, Valvavan_1, Valvavan_4, Valvavan_4_1, Valvavan_4_2 }

		public enum TextAlign { Left, Center, Right }

		public enum TextAnchor { Top, Center, Bottom }

		/// <summary>
		/// These are flags, so Bold | Italic combines to 3, and Regular is the empty set.
		/// </summary>
		[Flags]
		public enum FontStyle { Regular = 0, Bold = 1, Italic = 2 }

		public enum FontULine { None, Single, Double }

		public enum ReportColors { Automatic, Black, White }

		public enum ReportBorderStyles { None, Thin, Medium, Thick, Dotted, Dashed, Double }

		/// <summary>
		/// Excel がこの機械にあるかどうか。
		/// </summary>
		public static bool IsExcelInstall()
		{
			// GetTypeFromProgID returns null instead of throwing when the ProgID is not
			// registered, so this checks registration only.
			return Type.GetTypeFromProgID("Excel.Application") != null;
		}

		/// <summary>
		/// Excel がこの機械にあるかどうか。形式は問いません。
		/// </summary>
		public static bool IsExcelInstall(ExcelReportFormat format)
		{
			return IsExcelInstall();
		}

		/// <summary>
		/// テンプレートを開きます。開けなければ null を返し、理由は GetLastErrorMessage で分かります。
		/// </summary>
		public static ExcelReportCtrl OpenFile(string fileName)
		{
			// Each shorter overload fills in Auto for the format and None for the mode before it
			// reaches the four-argument version.
			return OpenFile(fileName, ExcelReportVarInsertMode.None);
		}

		/// <summary>
		/// テンプレートを変数の挿入モードを指定して開きます。開けなければ null を返します。
		/// </summary>
		public static ExcelReportCtrl OpenFile(string fileName, ExcelReportVarInsertMode excelReportVarInsertMode)
		{
			return OpenFile(fileName, ExcelReportFormat.Auto, excelReportVarInsertMode);
		}

		/// <summary>
		/// テンプレートをブックの形式を指定して開きます(Auto はファイルから判定)。開けなければ null を返します。
		/// </summary>
		public static ExcelReportCtrl OpenFile(string fileName, ExcelReportFormat format)
		{
			return OpenFile(fileName, format, ExcelReportVarInsertMode.None);
		}

		/// <summary>
		/// テンプレートをブックの形式と変数の挿入モードを指定して開きます。開けなければ null を返します。
		/// </summary>
		public static ExcelReportCtrl OpenFile(string fileName, ExcelReportFormat format, ExcelReportVarInsertMode excelReportVarInsertMode)
		{
			// A null, empty or missing path stops here, before any engine is created.
			if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
			{
				openErrorMessage = "File not found: " + fileName;
				return null;
			}
			// The engine is looked up by its full name in the same assembly as this class. If it
			// is not there, OpenFile reports that and returns null instead of throwing.
			Type engine = typeof(ExcelReportCtrl).Assembly.GetType(EngineTypeName);
			if (engine == null)
			{
				openErrorMessage = "No Excel report engine is available.";
				return null;
			}
			// CreateInstance needs a public parameterless constructor on the engine class.
			ExcelReportCtrl ctrl = (ExcelReportCtrl)Activator.CreateInstance(engine);
			ctrl.format = format;
			// An exception from OpenBook is not caught here. It reaches the caller, and
			// openErrorMessage keeps its earlier value.
			ctrl.OpenBook(fileName, excelReportVarInsertMode);
			openErrorMessage = string.Empty;
			return ctrl;
		}

		/// <summary>
		/// 最後に起きたエラーの説明を返します。
		/// </summary>
		public string GetLastErrorMessage()
		{
			// An instance's own error comes first. When it has none, the static message from the
			// most recent OpenFile call by any caller is returned, and that message is empty after
			// a successful open.
			return string.IsNullOrEmpty(lastErrorMessage) ? openErrorMessage : lastErrorMessage;
		}

		/// <summary>
		/// 帳票をファイルに保存します。
		/// </summary>
		public bool Save(string fileName)
		{
			// A null parent is passed as the owner form.
			return Save(fileName, null);
		}

		/// <summary>
		/// シートの1ページ目を開始します。
		/// </summary>
		public void SelectSheet(string sheetName)
		{
			// The page is passed as the string "1", as the two-argument overload expects.
			SelectSheet(sheetName, "1");
		}

		/// <summary>
		/// 塗りつぶした四角形を描きます。
		/// </summary>
		public virtual void DrawFillRectangle(int col, int row, double x, double y, double width, double height, Color color)
		{
			// Draws the outline first, then turns fill on for the same cell with
			// SetShapeNoFill(false). The method is virtual, so an engine may override it.
			DrawRectangle(col, row, x, y, width, height);
			SetShapeNoFill(col, row, false);
		}

		/// <summary>
		/// Called only by OpenFile, with the checked path and the requested insert mode, after
		/// format has been set.
		/// </summary>
		protected abstract void OpenBook(string fileName, ExcelReportVarInsertMode excelReportVarInsertMode);
		public abstract List<string> GetPageVarNames();
		public abstract Point GetCellPos(string cellName);
		/// <summary>
		/// The four ref arguments receive the start and end column and row, and the bool result
		/// tells whether this succeeded.
		/// </summary>
		public abstract bool GetRangeAddress(string cellName, ref int sCol, ref int sRow, ref int eCol, ref int eRow);
		public abstract bool Save(string fileName, Form parent);
		public abstract bool SavePDF(string fileName, Form parent);
		/// <summary>
		/// The members ending in 2 take and return int widths, while the others use double widths.
		/// </summary>
		public abstract double GetColumnWidth(int col);
		public abstract int GetColumnWidth2(int col);
		public abstract object GetObject(int col, int row);
		public abstract object GetObject(string cellName);
		public abstract string GetString(int col, int row);
		public abstract string GetString(string cellName);
		/// <summary>
		/// The order of row and column differs between members: CellCopy and the row members take
		/// the row first, while most others take the column first.
		/// </summary>
		public abstract void CellCopy(int rowBase, int colBase, int rowInsert, int colInsert);
		public abstract void CellJoint(string cellName);
		public abstract void Close();
		public abstract void CloseSheet();
		public abstract void ColumnCopy(int fromColumn, int toColumn);
		public abstract void ColumnDelete(int column);
		public abstract void ColumnInsert(int column, int count);
		public abstract void ColumnPaste(int column);
		public abstract void DrawDiamond(int col, int row, double x1, double y1, double x2, double y2);
		public abstract void DrawEllipse(int col, int row, double x1, double y1, double x2, double y2);
		public abstract void DrawLine(int col, int row, double x1, double y1, double x2, double y2);
		public abstract void DrawLine(string cellname, double x1, double y1, double x2, double y2);
		public abstract void DrawRectangle(int col, int row, double x, double y, double width, double height);
		public abstract void DrawTextBox(int col, int row, string value, double x1, double y1, double x2, double y2);
		public abstract void DrawTextBoxCircle(int col, int row, string value, double x1, double y1, double x2, double y2);
		public abstract void DrawTextBoxDiamond(int col, int row, string value, double x1, double y1, double x2, double y2);
		public abstract void DrawTriangle(int col, int row, double x1, double y1, double x2, double y2);
		public abstract void DrawTriangle2(int col, int row, double x1, double y1, double x2, double y2);
		public abstract void GetAreaSize(string cellName, ref double width, ref double height);
		public abstract void Init(int col, int row);
		public abstract void NextPage();
		public abstract void Preview(Control parent, bool overfit);

		/// <summary>
		/// 帳票をそのままの大きさでプレビューします。
		/// </summary>
		public void Preview(Control parent)
		{
			Preview(parent, false);
		}
		public abstract void PrintArea(int colS, int rowS, int colE, int rowE);
		public abstract void RowCopy(int rowBase, int rowCopy);
		public abstract void RowCopyInsert(int rowBase, int rowInsert);
		public abstract void RowDelete(int row);
		public abstract void RowInsert(int row);
		public abstract void SelectSheet(string sheetName, string page);
		public abstract void SetBackColor(int col, int row, Color color);
		/// <summary>
		/// SetBackColor accepts a Color, a ReportColors value or an int, so there are three ways to
		/// name the colour.
		/// </summary>
		public abstract void SetBackColor(int col, int row, ReportColors color);
		public abstract void SetBackColor(int col, int row, int no);
		public abstract void SetBreak(int col, int row);
		public abstract void SetColumnWidth(int col, double width);
		public abstract void SetColumnWidth2(int col, int width);
		public abstract void SetFontColor(int col, int row, XlsColor fcol);
		public abstract void SetFontName(int col, int row, string fname);
		public abstract void SetFontPoint(int col, int row, double fpoint);
		public abstract void SetFontStyle(int col, int row, FontStyle style);
		public abstract void SetFontULine(int col, int row, FontULine uline);
		public abstract void SetFormat(int col, int row, string format);
		/// <summary>
		/// Most setters come in two forms: one addressed by column and row, and one by a cell name,
		/// some of which also take X and Y offsets.
		/// </summary>
		public abstract void SetFormat(string cellName, int offsetX, int offsetY, string format);
		public abstract void SetFunc(int col, int row, string func, object answer);
		public abstract void SetImage(int col, int row, Image value, double offsetX, double offsetY);
		public abstract void SetImage(int col, int row, double width, double height, Image value, double offsetX, double offsetY);
		/// <summary>
		/// The SetImage overloads differ in whether a size is given, and in whether the anchor is a
		/// column and row or a cell name with int cell offsets. offsetX and offsetY are doubles in
		/// every form.
		/// </summary>
		public abstract void SetImage(string cellName, double width, double height, int cellOffsetX, int cellOffsetY, Image value, double offsetX, double offsetY);
		public abstract void SetImage(string cellName, int cellOffsetX, int cellOffsetY, Image value, double offsetX, double offsetY);
		public abstract void SetLineBottom(int col, int row, ReportBorderStyles style);
		public abstract void SetLineBottom(string cellName, int offsetX, int offsetY, ReportBorderStyles style);
		public abstract void SetLineColor(int col, int row, XlsColor color);
		public abstract void SetLineLeft(int col, int row, ReportBorderStyles style);
		public abstract void SetLineLeft(string cellName, int offsetX, int offsetY, ReportBorderStyles style);
		public abstract void SetLineRight(int col, int row, ReportBorderStyles style);
		public abstract void SetLineRight(string cellName, int offsetX, int offsetY, ReportBorderStyles style);
		public abstract void SetLineStyle(int col, int row, LineStyle style);
		public abstract void SetLineTop(int col, int row, ReportBorderStyles style);
		public abstract void SetLineTop(string cellName, int offsetX, int offsetY, ReportBorderStyles style);
		public abstract void SetLineWeight(int col, int row, double weight);
		public abstract void SetRowHeight(int row, double height);
		public abstract void SetShapeNoFill(int col, int row, bool noFill);
		public abstract void SetSheetName(string sheetName);
		public abstract void SetString(int col, int row, string value);
		public abstract void SetString(string cellName, int offsetX, int offsetY, string value);
		public abstract void SetString(string cellName, string value);
		public abstract void SetTextAlign(int col, int row, TextAlign align);
		public abstract void SetTextAnchor(int col, int row, TextAnchor anchor);
		public abstract void SetValue(int col, int row, object value);
		public abstract void SetValue(string cellName, int offsetX, int offsetY, object value);
		public abstract void SetValue(string cellName, object value);
	}
}
