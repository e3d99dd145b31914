/*
 * Finds where the fields of the duct static pressure template sit in a SpreadsheetGear worksheet.
 * The constructor looks up named cells prefixed D_ once. It keeps three row numbers: the first
 * block row, the end block row and the row of the first system name. It also keeps eighteen column
 * numbers, running from system name and interval through air volume, size, friction and static
 * pressures to machine name and dynamic pressure. The fields are public and are also exposed
 * through read-only getters. Without a worksheet, everything stays zero.
 */
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Primitives;
using ValleLia.Tools;
using SpreadsheetGear;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 静圧スプレッドシートのインデックス情報クラス
    /// </summary>
    class StaticPressureTemplateIndex
    {
        /// <summary>
        /// Taken from the row of the D_Interval cell, whose column also gives colIndexInterval.
        /// </summary>
        public int rowIndexMaster;                              //先頭ブロック行
        /// <summary>
        /// Row of End_D. Together with rowIndexMaster, it bounds the block of template rows.
        /// </summary>
        public int rowIndexEnd;                                 //終了ブロック行
        /// <summary>
        /// Row of D_SystemName. It can differ from rowIndexMaster because it comes from a different
        /// named cell.
        /// </summary>
        public int rowIndexSystemName;                          //1行目の系統名が記載された位置

        public int colIndexSystemName;                          //系統名の列のインデックス
        public int colIndexInterval;                            //区間名の列のインデックス
        public int colIndexKind;                                //系種別の列のインデックス
        public int colIndexAirVolume;                           //風量の列のインデックス
        public int colIndexAirVelocity;                         //風速の列のインデックス
        public int colIndexCircleSize;                          //外径の列のインデックス
        public int colIndexRectSize;                            //サイズの列のインデックス
        public int colIndexCoefficient;                         //抵抗係数の列のインデックス
        public int colIndexFrictionalResistance;                //摩擦圧力損失の列のインデックス
        public int colIndexLength;                              //長さの列のインデックス
        public int colIndexBranchStaticPressure;                //分岐部の静圧の列のインデックス
        public int colIndexRouteStaticPressure;                 //幹線の静圧の列のインデックス
        public int colIndexStaticPressure;                      //静圧の列のインデックス
        public int colIndexRemarks;                             //摘要の列のインデックス
        public int colIndexAllowance;                           //余裕の列のインデックス
        public int colIndexMachineDrag;                         //機器の抵抗
        public int colIndexMachineName;                         //機器名
        public int colIndexDynamicPressure;                     //動圧列

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="worksheet">ワークシート</param>
        public StaticPressureTemplateIndex(IWorksheet worksheet)
        {
            // A null worksheet or Cells leaves all three rows and all eighteen columns at the int
            // default of zero.
            if (worksheet != null && worksheet.Cells != null) {
                // Cells[name] resolves a defined name to a range: Row is its top row and Column
                // its leftmost column. For example, D_Interval at row 8, column 2 gives
                // rowIndexMaster 8 here and colIndexInterval 2 below.
                string masterName = "D_Interval";
                this.rowIndexMaster = worksheet.Cells[masterName].Row;

                string masterName2 = "End_D";
                this.rowIndexEnd = worksheet.Cells[masterName2].Row;

                // D_SystemName is read twice: for its row here and for its column next.
                string masterRowName = "D_SystemName";
                this.rowIndexSystemName = worksheet.Cells[masterRowName].Row;

                string templateName = "D_SystemName";
                this.colIndexSystemName = worksheet.Cells[templateName].Column;

                templateName = "D_Interval";
                this.colIndexInterval = worksheet.Cells[templateName].Column;

                templateName = "D_Kind";
                this.colIndexKind = worksheet.Cells[templateName].Column;

                templateName = "D_AirVolume";
                this.colIndexAirVolume = worksheet.Cells[templateName].Column;

                templateName = "D_AirVelocity";
                this.colIndexAirVelocity = worksheet.Cells[templateName].Column;

                templateName = "D_CircleSize";
                this.colIndexCircleSize = worksheet.Cells[templateName].Column;

                templateName = "D_RectSize";
                this.colIndexRectSize = worksheet.Cells[templateName].Column;

                templateName = "D_Coefficient";
                this.colIndexCoefficient = worksheet.Cells[templateName].Column;

                templateName = "D_FrictionalResistance";
                this.colIndexFrictionalResistance = worksheet.Cells[templateName].Column;

                templateName = "D_Length";
                this.colIndexLength = worksheet.Cells[templateName].Column;

                templateName = "D_BranchStaticPressure";
                this.colIndexBranchStaticPressure = worksheet.Cells[templateName].Column;

                templateName = "D_RouteStaticPressure";
                this.colIndexRouteStaticPressure = worksheet.Cells[templateName].Column;

                templateName = "D_StaticPressure";
                this.colIndexStaticPressure = worksheet.Cells[templateName].Column;

                // The defined name is D_Remark, singular, while the field and getter say Remarks.
                // The lookup must use the name as the template spells it.
                templateName = "D_Remark";
                this.colIndexRemarks = worksheet.Cells[templateName].Column;

                // Each remaining lookup sets only its own field. A new column therefore needs a
                // field, a getter and one more lookup here, in any position.
                templateName = "D_Allowance";
                this.colIndexAllowance = worksheet.Cells[templateName].Column;

                templateName = "D_MachineDrag";
                this.colIndexMachineDrag = worksheet.Cells[templateName].Column;

                templateName = "D_MachineName";
                this.colIndexMachineName = worksheet.Cells[templateName].Column;

                templateName = "D_DynamicPressure";
                this.colIndexDynamicPressure = worksheet.Cells[templateName].Column;
            }
        }

        /// <summary>
        /// 先頭ブロック行
        /// </summary>
        public int RowIndexMaster
        {
            // Returns the public field rowIndexMaster. Because that field can be written from
            // outside, the getter reports whatever was last stored.
            get { return this.rowIndexMaster; }
        }

        /// <summary>
        /// 終了ブロック行
        /// </summary>
        public int RowIndexEnd
        {
            get { return this.rowIndexEnd; }
        }

        /// <summary>
        /// 系統名が記載された先頭行インデックス取得
        /// </summary>
        public int RowIndexSystemName
        {
            get { return this.rowIndexSystemName; }
        }

        /// <summary>
        /// 系統名の列のインデックス
        /// </summary>
        public int ColIndexSystemName
        {
            get { return this.colIndexSystemName; }
        }
        /// <summary>
        /// 区間名の列のインデックス
        /// </summary>
        public int ColIndexInterval
        {
            get { return this.colIndexInterval; }
        }

        /// <summary>
        /// 系種別の列のインデックス
        /// </summary>
        public int ColIndexKind
        {
            get { return this.colIndexKind; }
        }

        /// <summary>
        /// 風量の列のインデックス
        /// </summary>
        public int ColIndexAirVolume
        {
            get { return this.colIndexAirVolume; }
        }

        /// <summary>
        /// 風速の列のインデックス
        /// </summary>
        public int ColIndexAirVelocity
        {
            get { return this.colIndexAirVelocity; }
        }

        /// <summary>
        /// 外径と直径の列のインデックス
        /// </summary>
        public int ColIndexCircleSize
        {
            // Comes from D_CircleSize. The summary mentions both outer diameter and diameter, but
            // only one column is stored.
            get { return this.colIndexCircleSize; }
        }

        /// <summary>
        /// サイズの列のインデックス
        /// </summary>
        public int ColIndexRectSize
        {
            get { return this.colIndexRectSize; }
        }

        /// <summary>
        /// 抵抗係数の列のインデックス
        /// </summary>
        public int ColIndexCoefficient
        {
            get { return this.colIndexCoefficient; }
        }

        /// <summary>
        /// 摩擦圧力損失の列のインデックス
        /// </summary>
        public int ColIndexFrictionalResistance
        {
            get { return this.colIndexFrictionalResistance; }
        }
        /// <summary>
        ///  長さの列のインデックス
        /// </summary>
        public int ColIndexLength
        {
            get { return this.colIndexLength; }
        }

        /// <summary>
        /// 分岐部の静圧の列のインデックス
        /// </summary>
        public int ColIndexBranchStaticPressure
        {
            get { return this.colIndexBranchStaticPressure; }
        }

        /// <summary>
        /// 幹線の静圧の列のインデックス
        /// </summary>
        public int ColIndexRouteStaticPressure
        {
            get { return this.colIndexRouteStaticPressure; }
        }

        /// <summary>
        /// 静圧の列のインデックス
        /// </summary>
        public int ColIndexStaticPressure
        {
            get { return this.colIndexStaticPressure; }
        }

        /// <summary>
        /// 摘要の列のインデックス
        /// </summary>
        public int ColIndexRemarks
        {
            get { return this.colIndexRemarks; }
        }

        /// <summary>
        /// 余裕の列のインデックス
        /// </summary>
        public int ColIndexAllowance
        {
            get { return this.colIndexAllowance; }
        }
        /// <summary>
        /// 機器の抵抗の列のインデックス
        /// </summary>
        public int ColIndexMachineDrag
        {
            get { return this.colIndexMachineDrag; }
        }

        /// <summary>
        /// Column of D_MachineName; zero without a worksheet.
        /// </summary>
        public int ColIndexMachineName
        {
            get { return this.colIndexMachineName; }
        }

        /// <summary>
        /// Column of D_DynamicPressure. Like every getter here, the value stays as set at
        /// construction unless the public field is reassigned.
        /// </summary>
        public int ColIndexDynamicPressure
        {
            get { return this.colIndexDynamicPressure; }
        }

    }
}
