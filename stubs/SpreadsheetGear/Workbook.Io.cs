// SpreadsheetGear stand-in (not the vendor's library), written for this project from the calls its parts make.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using NCell = NPOI.SS.UserModel.ICell;
using NFont = NPOI.SS.UserModel.IFont;
using NName = NPOI.SS.UserModel.IName;
using NRow = NPOI.SS.UserModel.IRow;
using NSheet = NPOI.SS.UserModel.ISheet;
using NWorkbook = NPOI.SS.UserModel.IWorkbook;

namespace SpreadsheetGear
{
    /// <summary>Reading and writing .xls (Excel8) and .xlsx files through NPOI.</summary>
    internal sealed partial class Workbook
    {
        private static readonly DataFormatter formatter = new DataFormatter(System.Globalization.CultureInfo.CurrentCulture);

        internal static string FormatNumber(double value, string format)
        {
            if (string.IsNullOrEmpty(format) || format == "General") return formatter.FormatRawCellContents(value, 0, "General");
            return formatter.FormatRawCellContents(value, -1, format);
        }

        // Column widths: NPOI counts 1/256 characters; points follow Excel's 7-pixel character at 96 dpi.
        internal static double CharactersToPoints(double characters) { return characters * 5.25 + 3.75; }
        internal static double PointsToCharacters(double points) { return Math.Max(0, (points - 3.75) / 5.25); }

        internal static Workbook Load(WorkbookSet set, Stream stream, string name)
        {
            NWorkbook source = WorkbookFactory.Create(stream);
            Workbook workbook = new Workbook(set, name);
            workbook.FileFormat = source is HSSFWorkbook ? FileFormat.Excel8 : FileFormat.OpenXMLWorkbook;
            for (int s = 0; s < source.NumberOfSheets; s++)
            {
                NSheet sheet = source.GetSheetAt(s);
                Worksheet target = workbook.AddWorksheet(sheet.SheetName);
                target.Visible = source.IsSheetVeryHidden(s) ? SheetVisibility.VeryHidden : source.IsSheetHidden(s) ? SheetVisibility.Hidden : SheetVisibility.Visible;
                target.ProtectContents = sheet.Protect;
                for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                {
                    NRow row = sheet.GetRow(r);
                    if (row == null) continue;
                    if (row.ZeroHeight) target.HiddenRows.Add(r);
                    if (Math.Abs(row.HeightInPoints - sheet.DefaultRowHeightInPoints) > 0.01) target.RowHeights[r] = row.HeightInPoints;
                    foreach (NCell cell in row.Cells)
                    {
                        Cell stored = new Cell { Value = ReadValue(cell) };
                        ReadFormat(source, cell.CellStyle, stored.Format);
                        target.SetCell(r, cell.ColumnIndex, stored);
                    }
                }
                int lastColumn = 0;
                for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++) { NRow row = sheet.GetRow(r); if (row != null) lastColumn = Math.Max(lastColumn, row.LastCellNum); }
                for (int c = 0; c < lastColumn; c++)
                {
                    if (sheet.IsColumnHidden(c)) target.HiddenColumns.Add(c);
                    if (sheet.GetColumnWidth(c) != sheet.DefaultColumnWidth * 256) target.ColumnWidths[c] = CharactersToPoints(sheet.GetColumnWidth(c) / 256.0);
                }
                // Only merges and frozen panes are read beyond cells, sizes and visibility;
                // validations and conditional formats in the file are not loaded, unlike
                // SpreadsheetGear, which reads them.
                foreach (CellRangeAddress merge in sheet.MergedRegions)
                {
                    target.Merges.Add(new Area(merge.FirstRow, merge.FirstColumn, merge.LastRow - merge.FirstRow + 1, merge.LastColumn - merge.FirstColumn + 1));
                }
                PaneInformation pane = sheet.PaneInformation;
                if (pane != null && pane.IsFreezePane())
                {
                    target.FreezePanes = true;
                    target.SplitRows = pane.HorizontalSplitPosition;
                    target.SplitColumns = pane.VerticalSplitPosition;
                }
            }
            for (int n = 0; n < source.NumberOfNames; n++)
            {
                NName definedName = source.GetNameAt(n);
                // Names scoped to a single sheet (SheetIndex of zero or more) are skipped, so only
                // workbook-level names survive a load, whereas SpreadsheetGear also keeps
                // worksheet-level names.
                if (!definedName.IsFunctionName && definedName.SheetIndex < 0) workbook.NameList.Add(definedName.NameName, "=" + definedName.RefersToFormula);
            }
            workbook.ActiveIndex = Math.Max(0, source.ActiveSheetIndex);
            return workbook;
        }

        private static object ReadValue(NCell cell)
        {
            // A formula cell gives only its cached result here and the formula itself is dropped,
            // while SpreadsheetGear keeps formulas and recalculates them; blank and error cells
            // come back as null.
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric: return cell.NumericCellValue;
                case CellType.String: return cell.StringCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                default: return null;
            }
        }

        private static void ReadFormat(NWorkbook source, ICellStyle style, CellFormat format)
        {
            if (style == null) return;
            format.NumberFormat = style.GetDataFormatString() ?? "General";
            format.HAlign = (HAlign)Array.IndexOf(HAligns, style.Alignment) is var h && (int)h >= 0 ? h : HAlign.General;
            format.VAlign = (VAlign)Array.IndexOf(VAligns, style.VerticalAlignment) is var v && (int)v >= 0 ? v : VAlign.Bottom;
            format.WrapText = style.WrapText;
            format.ShrinkToFit = style.ShrinkToFit;
            format.Locked = style.IsLocked;
            format.Orientation = style.Rotation;
            // The font's color is never read, so loaded cells keep the default FontColor, while
            // SpreadsheetGear loads font colors.
            NFont font = style.GetFont(source);
            format.FontName = font.FontName;
            format.FontSize = font.FontHeightInPoints;
            format.Bold = font.IsBold;
            format.Italic = font.IsItalic;
            format.Underline = font.Underline == FontUnderlineType.Single ? UnderlineStyle.Single : font.Underline == FontUnderlineType.Double ? UnderlineStyle.Double : UnderlineStyle.None;
            BorderStyle[] borders = { style.BorderLeft, style.BorderTop, style.BorderBottom, style.BorderRight };
            for (int i = 0; i < 4; i++) ReadBorder(borders[i], format.Borders[i]);
            // Only solid fills from .xlsx files are read; .xls fills and patterned fills are lost,
            // which SpreadsheetGear keeps.
            XSSFColor fill = style.FillPattern == FillPattern.SolidForeground ? (style as XSSFCellStyle)?.FillForegroundXSSFColor : null;
            byte[] rgb = fill?.RGB;
            if (rgb != null && rgb.Length >= 3) format.Interior = Color.FromArgb(rgb[0], rgb[1], rgb[2]);
        }

        private static readonly HorizontalAlignment[] HAligns = { HorizontalAlignment.General, HorizontalAlignment.Left, HorizontalAlignment.Center, HorizontalAlignment.Right, HorizontalAlignment.Fill, HorizontalAlignment.Justify, HorizontalAlignment.CenterSelection, HorizontalAlignment.Distributed };
        private static readonly VerticalAlignment[] VAligns = { VerticalAlignment.Top, VerticalAlignment.Center, VerticalAlignment.Bottom, VerticalAlignment.Justify, VerticalAlignment.Distributed };

        // NPOI border style for each (LineStyle, BorderWeight) this engine keeps.
        private static BorderStyle ToBorderStyle(BorderLine line)
        {
            switch (line.LineStyle)
            {
                case LineStyle.None: return BorderStyle.None;
                case LineStyle.Double: return BorderStyle.Double;
                case LineStyle.Dash: return line.Weight == BorderWeight.Medium || line.Weight == BorderWeight.Thick ? BorderStyle.MediumDashed : BorderStyle.Dashed;
                case LineStyle.Valvavan: return BorderStyle.Dotted;
                case LineStyle.DashValvavan: return line.Weight == BorderWeight.Medium || line.Weight == BorderWeight.Thick ? BorderStyle.MediumDashDot : BorderStyle.DashDot;
                case LineStyle.DashValvavanValvavan: return line.Weight == BorderWeight.Medium || line.Weight == BorderWeight.Thick ? BorderStyle.MediumDashDotDot : BorderStyle.DashDotDot;
                case LineStyle.SlantDashValvavan: return BorderStyle.SlantedDashDot;
                default:
                    switch (line.Weight)
                    {
                        case BorderWeight.Hairline: return BorderStyle.Hair;
                        case BorderWeight.Medium: return BorderStyle.Medium;
                        case BorderWeight.Thick: return BorderStyle.Thick;
                        default: return BorderStyle.Thin;
                    }
            }
        }

        private static void ReadBorder(BorderStyle style, BorderLine line)
        {
            switch (style)
            {
                case BorderStyle.None: line.LineStyle = LineStyle.None; break;
                case BorderStyle.Hair: line.LineStyle = LineStyle.Continuous; line.Weight = BorderWeight.Hairline; break;
                case BorderStyle.Medium: line.LineStyle = LineStyle.Continuous; line.Weight = BorderWeight.Medium; break;
                case BorderStyle.Thick: line.LineStyle = LineStyle.Continuous; line.Weight = BorderWeight.Thick; break;
                case BorderStyle.Double: line.LineStyle = LineStyle.Double; break;
                case BorderStyle.Dashed: line.LineStyle = LineStyle.Dash; break;
                case BorderStyle.MediumDashed: line.LineStyle = LineStyle.Dash; line.Weight = BorderWeight.Medium; break;
                case BorderStyle.Dotted: line.LineStyle = LineStyle.Valvavan; break;
                case BorderStyle.DashDot: line.LineStyle = LineStyle.DashValvavan; break;
                case BorderStyle.MediumDashDot: line.LineStyle = LineStyle.DashValvavan; line.Weight = BorderWeight.Medium; break;
                case BorderStyle.DashDotDot: line.LineStyle = LineStyle.DashValvavanValvavan; break;
                case BorderStyle.MediumDashDotDot: line.LineStyle = LineStyle.DashValvavanValvavan; line.Weight = BorderWeight.Medium; break;
                case BorderStyle.SlantedDashDot: line.LineStyle = LineStyle.SlantDashValvavan; break;
                default: line.LineStyle = LineStyle.Continuous; line.Weight = BorderWeight.Thin; break;
            }
        }

        public void SaveToStream(Stream stream, FileFormat fileFormat)
        {
            NWorkbook target = fileFormat == FileFormat.Excel8 ? (NWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();
            for (int s = 0; s < Sheets.Count; s++)
            {
                Worksheet source = Sheets[s];
                NSheet sheet = target.CreateSheet(source.Name);
                if (source.Visible != SheetVisibility.Visible) target.SetSheetHidden(s, source.Visible == SheetVisibility.VeryHidden ? SheetState.VeryHidden : SheetState.Hidden);
                foreach (KeyValuePair<Area, Cell> pair in source.StoredCells())
                {
                    NRow row = sheet.GetRow(pair.Key.Row) ?? sheet.CreateRow(pair.Key.Row);
                    NCell cell = row.CreateCell(pair.Key.Column);
                    object value = pair.Value.Value;
                    // Only the stored value is written, as a number, boolean or text, and never a
                    // formula, whereas SpreadsheetGear saves formulas with their cells.
                    if (value is double) cell.SetCellValue((double)value);
                    else if (value is bool) cell.SetCellValue((bool)value);
                    else if (value != null) cell.SetCellValue(value.ToString());
                    cell.CellStyle = WriteFormat(target, styles, pair.Value.Format);
                }
                foreach (KeyValuePair<int, double> pair in source.RowHeights) (sheet.GetRow(pair.Key) ?? sheet.CreateRow(pair.Key)).HeightInPoints = (float)pair.Value;
                foreach (int r in source.HiddenRows) (sheet.GetRow(r) ?? sheet.CreateRow(r)).ZeroHeight = true;
                foreach (KeyValuePair<int, double> pair in source.ColumnWidths) sheet.SetColumnWidth(pair.Key, (int)Math.Min(255 * 256, PointsToCharacters(pair.Value) * 256));
                foreach (int c in source.HiddenColumns) sheet.SetColumnHidden(c, true);
                foreach (Area merge in source.Merges) sheet.AddMergedRegion(new CellRangeAddress(merge.Row, merge.LastRow, merge.Column, merge.LastColumn));
                if (source.FreezePanes) sheet.CreateFreezePane(source.SplitColumns, source.SplitRows);
                if (source.ProtectContents) sheet.ProtectSheet(string.Empty);
                WriteValidations(target, sheet, source);
            }
            foreach (DefinedName name in NameList.List)
            {
                NName definedName = target.CreateName();
                definedName.NameName = name.Name;
                definedName.RefersToFormula = (name.RefersTo ?? string.Empty).TrimStart('=');
            }
            if (Sheets.Count > 0) target.SetActiveSheet(Math.Min(ActiveIndex, Sheets.Count - 1));
            target.Write(stream, true);
        }

        private static CellRangeAddress[] Addresses(List<Area> areas)
        {
            return areas.ConvertAll(a => new CellRangeAddress(a.Row, a.LastRow, a.Column, a.LastColumn)).ToArray();
        }

        /// <summary>
        /// Pick lists as data validations (a "=Name" formula refers to a list, other text is the items, comma separated)
        /// and "contains text" conditions as conditional fills.
        /// </summary>
        private static void WriteValidations(NWorkbook target, NSheet sheet, Worksheet source)
        {
            // Every rule is written as a list validation, while SpreadsheetGear also writes its
            // other validation types.
            IDataValidationHelper helper = sheet.GetDataValidationHelper();
            foreach (ValidationRule rule in source.Validations)
            {
                string formula = rule.Formula1 ?? string.Empty;
                IDataValidationConstraint constraint = formula.StartsWith("=") ? helper.CreateFormulaListConstraint(formula.Substring(1)) : helper.CreateExplicitListConstraint(formula.Split(','));
                CellRangeAddressList list = new CellRangeAddressList();
                foreach (CellRangeAddress address in Addresses(rule.Areas)) list.AddCellRangeAddress(address);
                IDataValidation validation = helper.CreateValidation(constraint, list);
                validation.ErrorStyle = rule.AlertStyle == ValidationAlertStyle.Stop ? ERRORSTYLE.STOP : rule.AlertStyle == ValidationAlertStyle.Warning ? ERRORSTYLE.WARNING : ERRORSTYLE.INFO;
                validation.ShowErrorBox = rule.ShowError;
                if (validation is XSSFDataValidation) validation.SuppressDropDownArrow = true;
                sheet.AddValidationData(validation);
            }
            foreach (TextCondition condition in source.TextConditions)
            {
                if (!condition.Fill.HasValue || condition.Areas.Count == 0) continue;
                Area first = condition.Areas[0];
                string cell = Range.ColumnName(first.Column) + (first.Row + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
                string text = condition.Text.Replace("\"", "\"\"");
                IConditionalFormattingRule rule = sheet.SheetConditionalFormatting.CreateConditionalFormattingRule("NOT(ISERROR(SEARCH(\"" + text + "\"," + cell + ")))");
                IPatternFormatting fill = rule.CreatePatternFormatting();
                Color c = condition.Fill.Value;
                if (target is HSSFWorkbook)
                {
                    NPOI.HSSF.Util.HSSFColor similar = ((HSSFWorkbook)target).GetCustomPalette().FindSimilarColor(c.R, c.G, c.B);
                    if (similar != null) fill.FillBackgroundColor = similar.Indexed;
                }
                else
                {
                    fill.FillBackgroundColorColor = new XSSFColor(new byte[] { c.R, c.G, c.B });
                }
                fill.FillPattern = FillPattern.SolidForeground;
                sheet.SheetConditionalFormatting.AddConditionalFormatting(Addresses(condition.Areas), rule);
            }
        }

        private static ICellStyle WriteFormat(NWorkbook target, Dictionary<string, ICellStyle> styles, CellFormat format)
        {
            string key = string.Join("|", format.NumberFormat, format.HAlign, format.VAlign, format.WrapText, format.ShrinkToFit, format.Locked, format.Orientation,
                format.FontName, format.FontSize, format.Bold, format.Italic, format.Underline, format.FontColor, format.Interior,
                string.Join(",", Array.ConvertAll(format.Borders, b => b.LineStyle + "/" + b.Weight)));
            ICellStyle style;
            if (styles.TryGetValue(key, out style)) return style;
            style = target.CreateCellStyle();
            style.DataFormat = target.CreateDataFormat().GetFormat(format.NumberFormat ?? "General");
            style.Alignment = HAligns[(int)format.HAlign];
            style.VerticalAlignment = VAligns[(int)format.VAlign];
            style.WrapText = format.WrapText;
            style.ShrinkToFit = format.ShrinkToFit;
            style.IsLocked = format.Locked;
            style.Rotation = (short)format.Orientation;
            // FontColor is part of the cache key but is never set on the font, so saved files lose
            // font colors, which SpreadsheetGear writes.
            NFont font = target.CreateFont();
            font.FontName = format.FontName;
            font.FontHeightInPoints = format.FontSize;
            font.IsBold = format.Bold;
            font.IsItalic = format.Italic;
            font.Underline = format.Underline == UnderlineStyle.Double ? FontUnderlineType.Double : format.Underline == UnderlineStyle.None ? FontUnderlineType.None : FontUnderlineType.Single;
            style.SetFont(font);
            style.BorderLeft = ToBorderStyle(format.Borders[0]);
            style.BorderTop = ToBorderStyle(format.Borders[1]);
            style.BorderBottom = ToBorderStyle(format.Borders[2]);
            style.BorderRight = ToBorderStyle(format.Borders[3]);
            // Interior fills are written only to .xlsx; a save as Excel8 drops them, unlike
            // SpreadsheetGear, which writes fills to .xls as well.
            if (format.Interior.HasValue && style is XSSFCellStyle)
            {
                Color c = format.Interior.Value;
                ((XSSFCellStyle)style).SetFillForegroundColor(new XSSFColor(new byte[] { c.R, c.G, c.B }));
                style.FillPattern = FillPattern.SolidForeground;
            }
            styles[key] = style;
            return style;
        }
    }
}
