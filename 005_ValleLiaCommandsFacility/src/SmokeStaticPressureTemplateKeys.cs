/*
 * Maps names defined in a smoke static pressure template worksheet to row and column positions.
 * SmokeStaticPressureTemplateKeys holds the names: end-row markers plus column keys in three
 * groups (unprefixed, M_-prefixed and D_-prefixed). SmokeStaticPressureTemplateIndexForDuct
 * resolves only End_D and the D_ keys, once, in its constructor, through a SpreadsheetGear
 * worksheet. It exposes the resulting positions through read-only properties, so code working on
 * the sheet can address rows and columns by name instead of by fixed numbers.
 */
namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Each value is the string passed to the worksheet's Cells indexer. A constant's value and the
    /// name defined in the template must therefore match, spelling included, or the lookup no
    /// longer finds the intended cell.
    /// </summary>
    public class SmokeStaticPressureTemplateKeys
    {
        /// <summary>
        /// Markers for the end rows; only End_D is resolved by the duct index class, as
        /// RowIndexEnd.
        /// </summary>
        public const string RowEnd = "End";//終了
        public const string RowEndM = "End_M";//M用終了
        public const string RowEndD = "End_D";//D用終了

        public const string ColumnMachineMark = "MachineMark";//機器符号
        public const string ColumnMachineSystem = "MachineSystem";//機器系統

        /// <summary>
        /// Unprefixed column keys; SmokeStaticPressureTemplateIndexForDuct looks up none of them.
        /// </summary>
        public const string ColumnCompartmentFloor = "CompartmentFloor";//床高保存領域名
        public const string ColumnCompartmentRoom = "CompartmentRoom";//室名
        public const string ColumnCompartmentArea = "CompartmentArea";//面積
        public const string ColumnCompartmentVolume = "CompartmentVolume";//体積
        public const string ColumnCompartmentAirVolumeUnit = "CompartmentAirVolumeUnit";//必要排煙量単位
        public const string ColumnCompartmentAirVolumeSum = "CompartmentAirVolumeSum";//必要排煙量
        public const string ColumnSmokeOutletKind = "SmokeOutletKind";//排煙口種類
        public const string ColumnSmokeOutletAirVelocity = "SmokeOutletAirVelocity";//風速
        public const string ColumnSmokeOutletOpeningArea = "SmokeOutletOpeningArea";//実面積
        public const string ColumnSmokeOutletApertureRatio = "SmokeOutletApertureRatio";//開口比
        public const string ColumnSmokeOutletRequiredArea = "SmokeOutletRequiredArea";//必要開口面積
        public const string ColumnRemarks = "Remarks";//備考

        /// <summary>
        /// M_-prefixed keys form a separate group. The values spelled Macnine must stay as written,
        /// since they have to match the names defined in the template.
        /// </summary>
        public const string ColumnMMachineMark = "M_MachineMark";//機器符号
        public const string ColumnMMachineSystem = "M_MachineSystem";//機器系統
        public const string ColumnMMachineRoom = "M_MachineRoom";//機械室
        public const string ColumnMMachineSmokeproofArea = "M_MachineSmokeproofArea";//防煙区画床面積
        public const string ColumnMMacnineRoomCoefficient = "M_MacnineRoomCoefficient";//機械室特例係数
        public const string ColumnMMacnineAirVolumeSum = "M_MacnineAirVolumeSum";//機械室送風量
        public const string ColumnMMacnineAirVolumeCalc = "M_MacnineAirVolumeCalc";//換気量計算値
        public const string ColumnMSmokeOutletKind = "M_SmokeOutletKind";//排煙口種類
        public const string ColumnMSmokeOutletAirVelocity = "M_SmokeOutletAirVelocity";//排煙口風速（風路風速）
        public const string ColumnMSmokeOutletOpeningArea = "M_SmokeOutletOpeningArea";//実面積
        public const string ColumnMSmokeOutletApertureRatio = "M_SmokeOutletApertureRatio";//開口比
        public const string ColumnMSmokeOutletRequiredArea = "M_SmokeOutletRequiredArea";//必要開口面積
        public const string ColumnMSystemAirVolume = "M_SystemAirVolume";//系統風量

        /// <summary>
        /// D_-prefixed keys are exactly the set the duct index class resolves, each to a column.
        /// D_SystemName is also resolved to a row, and D_Interval also gives the header row.
        /// </summary>
        public const string ColumnDSystemName = "D_SystemName";//系統名

        public const string ColumnDInterval = "D_Interval";//区間
        public const string ColumnDKind = "D_Kind";//系統種類
        public const string ColumnDAirVolume = "D_AirVolume";//風量
        public const string ColumnDAirVelocity = "D_AirVelocity";//風速

        public const string ColumnDCircleSize = "D_CircleSize";//口径
        public const string ColumnDRectSize = "D_RectSize";//大きさ
        public const string ColumnDCoefficient = "D_Coefficient";//局所損失係数
        public const string ColumnDFrictionalResistance = "D_FrictionalResistance";//摩擦抵抗
        public const string ColumnDLength = "D_Length";//相当直管長さ

        public const string ColumnDBranchStaticPressure = "D_BranchStaticPressure";//個別静圧
        public const string ColumnDRouteStaticPressure = "D_RouteStaticPressure";//ルート別静圧
        public const string ColumnDStaticPressure = "D_StaticPressure";//静圧
        /// <summary>
        /// The value is D_Remark, not D_Remarks like the constant's name; the template must define
        /// the value's spelling.
        /// </summary>
        public const string ColumnDRemarks = "D_Remark";//備考

        public const string ColumnDAllowance = "D_Allowance";//余裕率

        public const string ColumnDMachineDrag = "D_MachineDrag";//主要機器圧損
        public const string ColumnDMachineName = "D_MachineName";//主要機器名称

        public const string ColumnDDynamicPressure = "D_DynamicPressure";//動圧
    }
    /// <summary>
    /// SmokeStaticPressureTemplateIndex の概要の説明です。
    /// </summary>
    public class SmokeStaticPressureTemplateIndexForDuct
    {
        /// <summary>
        /// Zero-based worksheet positions written only by the constructor. All stay 0 when the
        /// worksheet or its Cells is null, so a 0 can mean either the first row or column or that
        /// nothing was read.
        /// </summary>
        public int rowIndexMaster = 0;
        public int rowIndexEnd = 0;
        public int rowIndexSystemName = 0;
        public int colIndexSystemName = 0;

        public int colIndexInterval = 0;
        public int colIndexKind = 0;
        public int colIndexAirVolume = 0;
        public int colIndexAirVelocity = 0;

        public int colIndexCircleSize= 0;
        public int colIndexRectSize= 0;
        public int colIndexCoefficient= 0;
        public int colIndexFrictionalResistance= 0;
        public int colIndexLength= 0;

        public int colIndexBranchStaticPressure = 0;
        public int colIndexRouteStaticPressure = 0;
        public int colIndexStaticPressure = 0;
        public int colIndexRemarks = 0;

        public int colIndexAllowance= 0;

        public int colIndexMachineDrag= 0;
        public int colIndexMachineName = 0;

        public int colIndexDynamicPressure = 0;
        /// <summary>
        /// Resolves each D_ name with worksheet.Cells[name] and keeps that range's Row or Column.
        /// The template must define every name read here.
        /// </summary>
        public SmokeStaticPressureTemplateIndexForDuct(SpreadsheetGear.IWorksheet worksheet)
        {
            // A null worksheet or Cells skips all lookups and leaves every index at 0 without
            // error.
            if (worksheet != null && worksheet.Cells != null)
            {
                // The header row is the row of the D_Interval cell, with no key of its own. For
                // example, if D_Interval names cell C5, RowIndexMaster is 4 and ColIndexInterval
                // is 2. Moving that cell in the template moves both.
                rowIndexMaster = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDInterval].Row;
                // Of the three end markers, only End_D is read here.
                rowIndexEnd = worksheet.Cells[SmokeStaticPressureTemplateKeys.RowEndD].Row;
                // D_SystemName is the only key read for both its row and its column, so the system
                // name cell may sit on a different row from the header.
                rowIndexSystemName = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDSystemName].Row;
                colIndexSystemName = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDSystemName].Column;
                colIndexInterval = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDInterval].Column;
                colIndexKind = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDKind].Column;
                colIndexAirVolume = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDAirVolume].Column;
                colIndexAirVelocity = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDAirVelocity].Column;
                colIndexCircleSize = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDCircleSize].Column;
                colIndexRectSize = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDRectSize].Column;
                colIndexCoefficient = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDCoefficient].Column;
                colIndexFrictionalResistance = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDFrictionalResistance].Column;
                colIndexLength = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDLength].Column;
                colIndexBranchStaticPressure = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDBranchStaticPressure].Column;
                colIndexRouteStaticPressure = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDRouteStaticPressure].Column;
                colIndexStaticPressure = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDStaticPressure].Column;
                
                colIndexRemarks = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDRemarks].Column;
                colIndexAllowance = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDAllowance].Column;
                colIndexMachineDrag = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDMachineDrag].Column;
                colIndexMachineName = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDMachineName].Column;
                colIndexDynamicPressure = worksheet.Cells[SmokeStaticPressureTemplateKeys.ColumnDDynamicPressure].Column;
            }
        }
        /// <summary>
        /// Read-only access to the fields above, returning whatever the constructor stored, or 0
        /// when nothing was read.
        /// </summary>
        public int RowIndexMaster
        {
            get { return rowIndexMaster; }
        }
        public int RowIndexEnd
        {
            get { return rowIndexEnd; }
        }
        public int RowIndexSystemName
        {
            get { return rowIndexSystemName; }
        }
        public int ColIndexSystemName
        {
            get { return colIndexSystemName; }
        }
        public int ColIndexInterval
        {
            get { return colIndexInterval; }
        }
        public int ColIndexKind
        {
            get { return colIndexKind; }
        }
        public int ColIndexAirVolume
        {
            get { return colIndexAirVolume; }
        }
        public int ColIndexAirVelocity
        {
            get { return colIndexAirVelocity; }
        }
        public int ColIndexCircleSize
        {
            get { return colIndexCircleSize; }
        }
        public int ColIndexRectSize
        {
            get { return colIndexRectSize; }
        }
        public int ColIndexCoefficient
        {
            get { return colIndexCoefficient; }
        }
        public int ColIndexFrictionalResistance
        {
            get { return colIndexFrictionalResistance; }
        }
        public int ColIndexLength
        {
            get { return colIndexLength; }
        }
        public int ColIndexBranchStaticPressure
        {
            get { return colIndexBranchStaticPressure; }
        }
        public int ColIndexRouteStaticPressure
        {
            get { return colIndexRouteStaticPressure; }
        }
        public int ColIndexStaticPressure
        {
            get { return colIndexStaticPressure; }
        }
        public int ColIndexRemarks
        {
            get { return colIndexRemarks; }
        }
        public int ColIndexAllowance
        {
            get { return colIndexAllowance; }
        }
        public int ColIndexMachineDrag
        {
            get { return colIndexMachineDrag; }
        }
        public int ColIndexMachineName
        {
            get { return colIndexMachineName; }
        }
        public int ColIndexDynamicPressure
        {
            get { return colIndexDynamicPressure; }
        }
    }
}
