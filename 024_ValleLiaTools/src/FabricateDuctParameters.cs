/*
 * Loads duct part parameters from the 部材パラメータ sheet of an Excel workbook through SpreadsheetGear
 * and keeps them in a dictionary keyed by parts folder ID. LoadXlsx opens the file, and
 * LoadXlsx_ReadSheet finds each column through a named header cell. Every row with a non-empty ID
 * starts a block whose rows, up to the next ID, supply that part's unit-chart entries. Any failure
 * while opening or reading makes LoadXlsx return false, and an opened workbook is closed on every
 * path. Callers then look parts up through the string indexer or GetUnitChartParameter, which
 * hands the work to the matching FabricateDuctParameter.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using SpreadsheetGear;

namespace ValleLia.Tools
{
    /// <summary>
    /// Owns its parameter objects: Copy and Clone build new FabricateDuctParameter instances
    /// instead of sharing the source's.
    /// </summary>
    public class FabricateDuctParameters
    {
        //アクセサ

        public FabricateDuctParameter this[string key]
        {
            get
            {
                FabricateDuctParameter value = null;
                // An unknown ID returns null rather than throwing, so callers must check the
                // result; a null key still throws ArgumentNullException from the dictionary.
                if (this.parameters.TryGetValue(key, out value))
                {
                }
                else
                {
                    value = null;
                }
                return value;
            }
        }


        //データメンバ変数

        public const int Version = 1;

        /// <summary>
        /// Keys are the trimmed ID text from the sheet, and the default comparer makes lookups
        /// case-sensitive.
        /// </summary>
        private Dictionary<string, FabricateDuctParameter> parameters;

        /// <summary>
        /// LoadXlsx reads only this sheet; any other sheet in the workbook is ignored.
        /// </summary>
        public const string ExcelSheetName = "部材パラメータ";


        //コンストラクタ

        public FabricateDuctParameters()
        {
            this.parameters = new Dictionary<string, FabricateDuctParameter>();
        }


        //メソッド

        public bool LoadXlsx(string fileName, ref IWorkbook workBook)
        {
            // The old parameters are cleared before the file is opened. A failed load therefore
            // leaves the set either empty or holding only the parts read before the failure.
            this.parameters.Clear();
            workBook = null;
            try
            {
                // Any exception while opening the file returns false, and no workbook is left
                // open.
                workBook = Factory.GetWorkbook(fileName);
            }
            catch (Exception)
            {
                workBook = null;
                return false;
            }
            bool ret = true;
            try
            {
                string sheetName = ExcelSheetName;
                // If the sheet cannot be found or read, the exception lands in the catch below and
                // the result is false.
                IWorksheet workSheet = workBook.Worksheets[sheetName];
                if (!this.LoadXlsx_ReadSheet(workSheet))
                {
                    ret = false;
                }
            }
            catch (Exception)
            {
                ret = false;
            }
            finally
            {
                // Closing in finally covers the failure paths too. The ref argument is then set to
                // null, so a caller never gets an open workbook back through it.
                workBook.Close();
                workBook = null;
            }
            return ret;
        }

        /// <summary>
        /// Overload for callers that do not need the workbook reference.
        /// </summary>
        public bool LoadXlsx(string fileName)
        {
            IWorkbook workBook = null;
            return this.LoadXlsx(fileName, ref workBook);
        }


        /// <summary>
        /// The Clear removes entries that are not in source. Each source entry then gets a new
        /// FabricateDuctParameter, filled by its own Copy and stored under the same key.
        /// </summary>
        public void Copy(FabricateDuctParameters source)
        {
            this.parameters.Clear();

            foreach (var key in source.parameters.Keys)
            {
                var sourceParameter = source.parameters[key];

                var parameter = new FabricateDuctParameter();
                parameter.Copy(sourceParameter);

                this.parameters[key] = parameter;
            }
        }

        public FabricateDuctParameters Clone()
        {
            FabricateDuctParameters newOne = new FabricateDuctParameters();
            newOne.Copy(this);
            return newOne;
        }

        /// <summary>
        /// Both 部材ID and 形状 must be present in the part info. The part is looked up by the Key half
        /// of the 部材ID pair. Null is returned when either entry is missing or no parameter block
        /// has that ID. 形状 is only checked for presence here; it reaches the per-part method inside
        /// the dictionary that is passed on.
        /// </summary>
        public UnitChartParameter GetUnitChartParameter(Dictionary<string, KeyValuePair<string, string>> fabricateDuctPartInfos, Dictionary<string, string> fabricateDuctParameters)
        {
            if (fabricateDuctPartInfos.ContainsKey("部材ID") && fabricateDuctPartInfos.ContainsKey("形状"))
            {
                var partsFolderIDInfo = fabricateDuctPartInfos["部材ID"];
                {
                    if (!this.parameters.ContainsKey(partsFolderIDInfo.Key))
                    {
                        return null;
                    }
                    var fabricateDuctParameter = this.parameters[partsFolderIDInfo.Key];
                    return fabricateDuctParameter.GetUnitChartParameter(fabricateDuctPartInfos, fabricateDuctParameters);
                }
            }
            return null;
        }


        //非公開メソッド

        //Excelセルから文字列を読み込む
        private string LoadXlsx_ReadSheet_GetCellString(IWorksheet workSheet, int row, int column)
        {
            string str;
            // Every cell read goes through here. A null cell becomes empty text, and any other
            // value is converted to a string and trimmed, so a cell holding only spaces counts as
            // empty.
            object value = workSheet.Cells[row, column].Value;
            if (value == null)
            {
                return "";
            }
            str = value.ToString();
            if (String.IsNullOrEmpty(str))
            {
                return "";
            }
            str = str.Trim();
            if (String.IsNullOrEmpty(str))
            {
                return "";
            }
            if (str.Length < 1)
            {
                return "";
            }
            return str;
        }

        //ExcelのセルからパラメータのList<string>を読み込む
        private List<string> LoadXlsx_ReadSheet_ReadParameters(IWorksheet workSheet, int row, int startColumn, int endColumn)
        {
            // Reads the inclusive column range on one row and skips blanks, so the remaining
            // values close up: cells "W", "", "H" give [W, H].
            List<string> list = new List<string>();
            for (int i = startColumn; i <= endColumn; i++)
            {
                string cellString = this.LoadXlsx_ReadSheet_GetCellString(workSheet, row, i);
                if(!String.IsNullOrEmpty(cellString))
                {
                    list.Add(cellString);
                }
            }
            return list;
        }

        //Excelから単位図情報を読み込む
        private List<UnitChartParameter> LoadXlsx_ReadSheet_ReadUnitChartParameters(IWorksheet workSheet, Dictionary<Column, int> columns, int row_, int lastRowIndex)
        {
            // A part's unit-chart block starts at its ID row, row_, and ends at the next row that
            // has an ID or at lastRowIndex, whichever comes first.
            const Column UnitChartColumn = Column.UnitChart;
            const Column LayerNameColumn = Column.LayerName;
            const Column ConditionalExpressionColumn = Column.ConditionalExpression;
            const Column DimensionValueAbsColumn = Column.DimensionValueABS;
            const Column DimensionValueMinusColumn = Column.DimensionValueMinus;
            const Column ShapeTypeColumn = Column.ShapeType;
            List<UnitChartParameter> unitChartParameters = new List<UnitChartParameter>();
            // The shape type carries down the block. A row with an empty shape cell reuses the
            // last shape seen in this block, and the value stays empty until a first shape
            // appears.
            string sShapeType = "";
            for (int row = row_; row < lastRowIndex; row++)
            {
                string sPartsFolderID = this.LoadXlsx_ReadSheet_GetCellString(workSheet, row, columns[Column.PartsFolderID]);
                // The ID row itself can be the block's first entry; any later row with an ID
                // belongs to the next part, so the loop stops there.
                if (row != row_ && !String.IsNullOrEmpty(sPartsFolderID))
                {
                    break;
                }
                string sUnitChart = this.LoadXlsx_ReadSheet_GetCellString(workSheet, row, columns[UnitChartColumn]);
                // Rows with an empty unit-chart cell are skipped, so spacer rows add nothing to
                // the block.
                if (!String.IsNullOrEmpty(sUnitChart))
                {
                    string sShapeType2 = this.LoadXlsx_ReadSheet_GetCellString(workSheet, row, columns[ShapeTypeColumn]);
                    if (!String.IsNullOrEmpty(sShapeType2))
                    {
                        sShapeType = sShapeType2;
                    }
                    string layerName = this.LoadXlsx_ReadSheet_GetCellString(workSheet, row, columns[LayerNameColumn]);
                    // The header positions set the spans. Conditions run up to the column before
                    // DimensionValueABS, ABS names up to the column before DimensionValueMinus,
                    // and minus names up to the column before SeparateColumn. Those headers must
                    // therefore stand left to right in that order.
                    int endColumn = (int)columns[DimensionValueAbsColumn] - 1;
                    List<ConditionalExpression> conditionalExpressions = this.LoadXlsx_ReadSheet_ReadConditionalExpressions(workSheet, row, columns[ConditionalExpressionColumn], endColumn);
                    int endColumn2 = (int)columns[DimensionValueMinusColumn] - 1;
                    List<string> dimensionValueABSs = this.LoadXlsx_ReadSheet_ReadMultipleParameterNames(workSheet, row, columns[DimensionValueAbsColumn], endColumn2);
                    int endColumn3 = (int)columns[Column.SeparateColumn] - 1;
                    List<string> dimensionValueMinuss = this.LoadXlsx_ReadSheet_ReadMultipleParameterNames(workSheet, row, columns[DimensionValueMinusColumn], endColumn3);
                    UnitChartParameter unitChartParameter = new UnitChartParameter(sShapeType, StringConvert.ToInt32(sUnitChart), layerName, conditionalExpressions, dimensionValueABSs, dimensionValueMinuss);
                    unitChartParameters.Add(unitChartParameter);
                }
            }
            return unitChartParameters;
        }

        //ExcelのセルからList<ConditionalExpression>を読み込む
        private List<ConditionalExpression> LoadXlsx_ReadSheet_ReadConditionalExpressions(IWorksheet workSheet, int row, int startColumn, int endColumn)
        {
            List<ConditionalExpression> list = new List<ConditionalExpression>();

            // Conditions are read in groups of three cells: left value, operator, right value.
            // With startColumn 10 and endColumn 15, the groups are columns 10 to 12 and 13 to 15.
            for (int i = startColumn; i <= endColumn; i += 3)
            {
                string cellString = this.LoadXlsx_ReadSheet_GetCellString(workSheet, row, i);
                string cellString3 = this.LoadXlsx_ReadSheet_GetCellString(workSheet, row, i + 2 - 1);
                string cellString2 = this.LoadXlsx_ReadSheet_GetCellString(workSheet, row, i + 2);
                // A group with any of its three cells empty is skipped rather than stored partly
                // filled.
                if (!String.IsNullOrEmpty(cellString) && !String.IsNullOrEmpty(cellString3) && !String.IsNullOrEmpty(cellString2))
                {
                    ConditionalExpression conditionalExpression = new ConditionalExpression();
                    conditionalExpression.set_Value(1, cellString);
                    conditionalExpression.set_Value(2, cellString2);
                    conditionalExpression.SetOperator(cellString3);
                    list.Add(conditionalExpression);
                }
            }
            return list;
        }

        //ExcelのセルからパラメータのList<string>を読み込む
        private List<string> LoadXlsx_ReadSheet_ReadMultipleParameterNames(IWorksheet workSheet, int row, int startColumn, int endColumn)
        {
            List<string> list = new List<string>();
            for (int i = startColumn; i <= endColumn; i++)
            {
                string cellString = this.LoadXlsx_ReadSheet_GetCellString(workSheet, row, i);
                if (!String.IsNullOrEmpty(cellString))
                {
                    list.Add(cellString);
                }
            }
            return list;
        }


        //Excel列
        private enum Column
        {
            /// <summary>
            /// These values only key the column dictionary. The real sheet columns come from the
            /// named header cells, not from these numbers.
            /// </summary>
            PartsFolderID = 0,
            EntityName = 1,
            Parameter = 2,
            ShapeType = 3,
            UnitChart = 4,
            LayerName = 5,
            ConditionalExpression = 6,
            DimensionValueABS = 7,
            DimensionValueMinus = 8,
            SeparateColumn = 9,
        }


        //Excelシートから読み込む
        private bool LoadXlsx_ReadSheet(IWorksheet workSheet)
        {
            var columns = new Dictionary<Column, int>();
            {
                // Each column is found through a named cell in the sheet, so a column can move as
                // long as its name moves with it.
                IRange partsFolderIDHeaderRange = workSheet.Cells["PartsFolderIDHeader"];
                IRange entityNameHeaderRange = workSheet.Cells["EntityNameHeader"];
                IRange parameterHeaderRange = workSheet.Cells["ParameterHeader"];
                IRange shapeTypeHeaderRange = workSheet.Cells["ShapeTypeHeader"];
                IRange unitChartHeaderRange = workSheet.Cells["UnitChartHeader"];
                IRange layerNameHeaderRange = workSheet.Cells["LayerNameHeader"];
                IRange conditionalExpressionHeaderRange = workSheet.Cells["ConditionalExpressionHeader"];
                IRange dimensionValueABSHeaderRange = workSheet.Cells["DimensionValueABSHeader"];
                IRange dimensionValueMinusHeaderRange = workSheet.Cells["DimensionValueMinusHeader"];
                IRange separateColumnHeaderRange = workSheet.Cells["SeparateColumnHeader"];

                // A single missing header makes the whole read fail before any row is looked at.
                if (partsFolderIDHeaderRange == null)
                {
                    return false;
                }
                if (entityNameHeaderRange == null)
                {
                    return false;
                }
                if (parameterHeaderRange == null)
                {
                    return false;
                }
                if (shapeTypeHeaderRange == null)
                {
                    return false;
                }
                if (unitChartHeaderRange == null)
                {
                    return false;
                }
                if (layerNameHeaderRange == null)
                {
                    return false;
                }
                if (conditionalExpressionHeaderRange == null)
                {
                    return false;
                }
                if (dimensionValueABSHeaderRange == null)
                {
                    return false;
                }
                if (dimensionValueMinusHeaderRange == null)
                {
                    return false;
                }
                if (separateColumnHeaderRange == null)
                {
                    return false;
                }

                columns[Column.PartsFolderID] = partsFolderIDHeaderRange.Column;
                columns[Column.EntityName] = entityNameHeaderRange.Column;
                columns[Column.Parameter] = parameterHeaderRange.Column;
                columns[Column.ShapeType] = shapeTypeHeaderRange.Column;
                columns[Column.UnitChart] = unitChartHeaderRange.Column;
                columns[Column.LayerName] = layerNameHeaderRange.Column;
                columns[Column.ConditionalExpression] = conditionalExpressionHeaderRange.Column;
                columns[Column.DimensionValueABS] = dimensionValueABSHeaderRange.Column;
                columns[Column.DimensionValueMinus] = dimensionValueMinusHeaderRange.Column;
                columns[Column.SeparateColumn] = separateColumnHeaderRange.Column;
                // Data starts on the row below the PartsFolderID header. The end is the first row
                // past the used range: a used range starting at row 2 with 40 rows stops before
                // row 42.
                int row = partsFolderIDHeaderRange.Row + 1;
                int lastRowIndex = workSheet.UsedRange.Row + workSheet.UsedRange.RowCount;
                // Every row is visited, but only rows with an ID start a part. The other rows of a
                // block are read through ReadUnitChartParameters and are passed over here because
                // their ID cell is empty.
                for (int i = row; i < lastRowIndex; i++)
                {
                    string sPartsFolderID = this.LoadXlsx_ReadSheet_GetCellString(workSheet, i, columns[Column.PartsFolderID]);
                    if (!String.IsNullOrEmpty(sPartsFolderID))
                    {
                        // The entity name and the parameters come from the ID row only, and the
                        // parameters span from the Parameter header to the column before
                        // ShapeType.
                        string entityName = this.LoadXlsx_ReadSheet_GetCellString(workSheet, i, columns[Column.EntityName]);
                        int endColumn = columns[Column.ShapeType] - 1;
                        List<string> parameters = this.LoadXlsx_ReadSheet_ReadParameters(workSheet, i, columns[Column.Parameter], endColumn);
                        var unitChartParameters = this.LoadXlsx_ReadSheet_ReadUnitChartParameters(workSheet, columns, i, lastRowIndex);
                        FabricateDuctParameter fabricateDuctParameter = new FabricateDuctParameter(entityName, parameters, unitChartParameters);
                        // Add throws on a repeated ID. LoadXlsx catches that and returns false,
                        // and the parts read before the repeat stay in the dictionary.
                        this.parameters.Add(sPartsFolderID, fabricateDuctParameter);
                    }
                }
            }
            return true;
        }

    }
}
