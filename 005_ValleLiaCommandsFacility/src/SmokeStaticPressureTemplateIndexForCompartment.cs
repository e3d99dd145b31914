/*
 * Finds where each field of the compartment smoke exhaust template sits in a SpreadsheetGear
 * worksheet. The constructor looks up named cells once and keeps their row or column numbers. Two
 * row numbers mark the template row and the end row, and fourteen column numbers mark where each
 * value of a compartment line goes. After construction the indexes can only be read through
 * getters. When no worksheet is given, every index stays zero.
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
    /// 煙排気スプレッドシートのインデックス情報クラスI
    /// </summary>
    class SmokeStaticPressureTemplateIndexForCompartment
    {
        /// <summary>
        /// Row of the cell named MachineMark. The same cell also gives the system-name column, so
        /// moving that cell in the template moves both.
        /// </summary>
        private int rowIndexMaster;                             //テンプレート行
        /// <summary>
        /// Row of the cell named End. Together with the template row, it brackets the template
        /// block.
        /// </summary>
        private int rowIndexEnd;                                //テンプレート終了行

        /// <summary>
        /// Each column field below is the Column of the named cell whose name is the field name
        /// without colIndex. For example, colIndexCompartmentArea comes from CompartmentArea.
        /// </summary>
        private int colIndexMachineMark;                        //1 ・ 系統名
        private int colIndexMachineSystem;                      //2 機械室
        private int colIndexCompartmentFloor;                   //3 ・ 区画名：階
        private int colIndexCompartmentRoom;                    //4 ・ 区画名：室
        private int colIndexCompartmentArea;                    //5 区画床面積
        private int colIndexCompartmentVolume;                  //6 区画天井高
        private int colIndexCompartmentAirVolumeUnit;           //7 区画室指定：風量単価
        private int colIndexCompartmentAirVolumeSum;            //8 区画室指定：風量合計
        private int colIndexSmokeOutletKind;                    //9 排煙口指定：種類
        private int colIndexSmokeOutletAirVelocity;             //10 ・ 排煙口指定：風速
        private int colIndexSmokeOutletOpeningArea;             //11 ・ 排煙口指定：有効開口面積
        private int colIndexSmokeOutletApertureRatio;           //12 排煙口指定：開口比　
        private int colIndexSmokeOutletRequiredArea;            //13 排煙口指定：必要排煙口面積
        private int colIndexRemarks;                            //14 ・ 備考		


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="worksheet">ワークシート</param>
        public SmokeStaticPressureTemplateIndexForCompartment(IWorksheet worksheet)
        {
            // Without a worksheet or its Cells collection nothing is set, so every index keeps the
            // int default of zero. A zero alone does not show whether the lookups ran.
            if (worksheet != null && worksheet.Cells != null) {
                string masterName = "MachineMark";
                // Cells[name] resolves a defined name in the workbook to a range, and Row is that
                // range's top row. For example, a MachineMark cell at row 5, column 1 gives
                // RowIndexMaster 5 here and ColIndexMachineMark 1 below.
                this.rowIndexMaster = worksheet.Cells[masterName].Row;

                string masterName2 = "End";
                this.rowIndexEnd = worksheet.Cells[masterName2].Row;


                // Reads the MachineMark cell a second time, this time for its column.
                string templateName = "MachineMark";
                this.colIndexMachineMark = worksheet.Cells[templateName].Column;

                // Every name from here on must exist in the template with exactly this spelling,
                // because each lookup reads Column straight off the returned range.
                templateName = "MachineSystem";
                this.colIndexMachineSystem = worksheet.Cells[templateName].Column;

                templateName = "CompartmentFloor";
                this.colIndexCompartmentFloor = worksheet.Cells[templateName].Column;

                templateName = "CompartmentRoom";
                this.colIndexCompartmentRoom = worksheet.Cells[templateName].Column;

                templateName = "CompartmentArea";
                this.colIndexCompartmentArea = worksheet.Cells[templateName].Column;

                templateName = "CompartmentVolume";
                this.colIndexCompartmentVolume = worksheet.Cells[templateName].Column;

                templateName = "CompartmentAirVolumeUnit";
                this.colIndexCompartmentAirVolumeUnit = worksheet.Cells[templateName].Column;

                templateName = "CompartmentAirVolumeSum";
                this.colIndexCompartmentAirVolumeSum = worksheet.Cells[templateName].Column;

                templateName = "SmokeOutletKind";
                this.colIndexSmokeOutletKind = worksheet.Cells[templateName].Column;

                templateName = "SmokeOutletAirVelocity";
                this.colIndexSmokeOutletAirVelocity = worksheet.Cells[templateName].Column;

                templateName = "SmokeOutletOpeningArea";
                this.colIndexSmokeOutletOpeningArea = worksheet.Cells[templateName].Column;

                templateName = "SmokeOutletApertureRatio";
                this.colIndexSmokeOutletApertureRatio = worksheet.Cells[templateName].Column;

                templateName = "SmokeOutletRequiredArea";
                this.colIndexSmokeOutletRequiredArea = worksheet.Cells[templateName].Column;

                // Each lookup sets only its own field, so the order of these lookups does not
                // change any result.
                templateName = "Remarks";
                this.colIndexRemarks = worksheet.Cells[templateName].Column;
            }
        }

        /// <summary>
        /// テンプレート行
        /// </summary>
        public int RowIndexMaster
        {
            // Zero when the constructor got no worksheet.
            get { return this.rowIndexMaster; }
        }

        /// <summary>
        /// テンプレート終了行
        /// </summary>
        public int RowIndexEnd
        {
            get { return this.rowIndexEnd; }
        }

        /// <summary>
        /// 1 ・ 系統名
        /// </summary>
        public int ColIndexMachineMark
        {
            get { return this.colIndexMachineMark; }
        }

        /// <summary>
        /// 2 機械室
        /// </summary>
        public int ColIndexMachineSystem
        {
            get { return this.colIndexMachineSystem; }
        }
        /// <summary>
        /// 3 ・ 区画名：階
        /// </summary>
        public int ColIndexCompartmentFloor
        {
            get { return this.colIndexCompartmentFloor; }
        }

        /// <summary>
        /// 4 ・ 区画名：室
        /// </summary>
        public int ColIndexCompartmentRoom
        {
            get { return this.colIndexCompartmentRoom; }
        }

        /// <summary>
        /// 5 区画床面積
        /// </summary>
        public int ColIndexCompartmentArea
        {
            get { return this.colIndexCompartmentArea; }
        }

        /// <summary>
        /// 6 区画天井高
        /// </summary>
        public int ColIndexCompartmentVolume
        {
            // Comes from the cell named CompartmentVolume, whatever the summary text says.
            get { return this.colIndexCompartmentVolume; }
        }

        /// <summary>
        /// 7 区画室指定：風量単価
        /// </summary>
        public int ColIndexCompartmentAirVolumeUnit
        {
            get { return this.colIndexCompartmentAirVolumeUnit; }
        }

        /// <summary>
        /// 8 区画室指定：風量合計
        /// </summary>
        public int ColIndexCompartmentAirVolumeSum
        {
            get { return this.colIndexCompartmentAirVolumeSum; }
        }

        /// <summary>
        /// 9 排煙口指定：種類
        /// </summary>
        public int ColIndexSmokeOutletKind
        {
            get { return this.colIndexSmokeOutletKind; }
        }

        /// <summary>
        /// 10 ・ 排煙口指定：風速
        /// </summary>
        public int ColIndexSmokeOutletAirVelocity
        {
            get { return this.colIndexSmokeOutletAirVelocity; }
        }

        /// <summary>
        /// 11 ・ 排煙口指定：有効開口面積
        /// </summary>
        public int ColIndexSmokeOutletOpeningArea
        {
            get { return this.colIndexSmokeOutletOpeningArea; }
        }

        /// <summary>
        /// 12 排煙口指定：開口比　
        /// </summary>
        public int ColIndexSmokeOutletApertureRatio
        {
            get { return this.colIndexSmokeOutletApertureRatio; }
        }


        /// <summary>
        /// 13 排煙口指定：必要排煙口面積
        /// </summary>
        public int ColIndexSmokeOutletRequiredArea
        {
            get { return this.colIndexSmokeOutletRequiredArea; }
        }

        /// <summary>
        /// 14 ・ 備考		
        /// </summary>
        public int ColIndexRemarks
        {
            // Like every getter here, returns the value fixed at construction. Nothing updates it
            // if the worksheet changes later.
            get { return this.colIndexRemarks; }
        }
    }
}
