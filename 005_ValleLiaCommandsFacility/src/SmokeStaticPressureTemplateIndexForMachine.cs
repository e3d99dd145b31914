/*
 * Finds the columns of the per-machine smoke exhaust template in a SpreadsheetGear worksheet. The
 * constructor looks up thirteen named cells, each prefixed M_, once. Only column numbers are kept;
 * unlike the compartment index, no row is read. The values sit in public fields that callers can
 * also overwrite, next to read-only getters that return those same fields. With no worksheet,
 * every column stays zero.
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
    /// 煙排気スプレッドシートのインデックス情報クラスII
    /// </summary>
    class SmokeStaticPressureTemplateIndexForMachine
    {
        /// <summary>
        /// 1 ・ 系統名
        /// </summary>
        public int colIndexMachineMark;

        /// <summary>
        /// 2 ・ 機械室
        /// </summary>
        public int colIndexMachineSystem;

        /// <summary>
        /// 3 ・ 機械室名称
        /// </summary>
        public int colIndexMachineRoom;

        /// <summary>
        /// 12 ・ 区画床面積合計
        /// </summary>
        public int colIndexMacnineAirVolumeSum;

        /// <summary>
        /// 11 ・ 必要排出量
        /// </summary>
        public int colIndexMacnineAirVolumeCalc;

        /// <summary>
        /// 4 ・ 必要排煙面積
        /// </summary>
        public int colIndexMachineSmokeproofArea;

        /// <summary>
        /// 5 制限風量係数
        /// </summary>
        public int colIndexMacnineRoomCoefficient;

        /// <summary>
        /// 6 ・ 排煙口指定：種類
        /// </summary>
        public int colIndexSmokeOutletKind;

        /// <summary>
        /// 7・ 排煙口指定：風速
        /// </summary>
        public int colIndexSmokeOutletAirVelocity;

        /// <summary>
        /// 8 ・ 排煙口指定：有効開口面積
        /// </summary>
        public int colIndexSmokeOutletOpeningArea;

        /// <summary>
        /// 9 ・ 排煙口指定：開口比
        /// </summary>
        public int colIndexSmokeOutletApertureRatio;

        /// <summary>
        /// 10 ・ 排煙口指定：必要排煙口面積
        /// </summary>
        public int colIndexSmokeOutletRequiredArea;

        /// <summary>
        /// 13 ・ 系統風量合計
        /// </summary>
        public int colIndexSystemAirVolume;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="worksheet">ワークシート</param>
        public SmokeStaticPressureTemplateIndexForMachine(IWorksheet worksheet)
        {
            // Skips all lookups when there is no worksheet or no Cells, leaving each field at
            // zero.
            if (worksheet != null && worksheet.Cells != null) {

                // Each lookup name is the field name with colIndex replaced by M_. Cells[name]
                // resolves the defined name to a range, and Column is its leftmost column.
                string templateName = "M_MachineMark";
                this.colIndexMachineMark = worksheet.Cells[templateName].Column;

                templateName = "M_MachineSystem";
                this.colIndexMachineSystem = worksheet.Cells[templateName].Column;

                templateName = "M_MachineRoom";
                this.colIndexMachineRoom = worksheet.Cells[templateName].Column;

                // This name and its field both use the spelling Macnine, as do two more below.
                // Renaming the name here without renaming the template's defined name would break
                // the lookup.
                templateName = "M_MacnineAirVolumeSum";
                this.colIndexMacnineAirVolumeSum = worksheet.Cells[templateName].Column;

                templateName = "M_MacnineAirVolumeCalc";
                this.colIndexMacnineAirVolumeCalc = worksheet.Cells[templateName].Column;

                templateName = "M_MachineSmokeproofArea";
                this.colIndexMachineSmokeproofArea = worksheet.Cells[templateName].Column;

                templateName = "M_MacnineRoomCoefficient";
                this.colIndexMacnineRoomCoefficient = worksheet.Cells[templateName].Column;

                templateName = "M_SmokeOutletKind";
                this.colIndexSmokeOutletKind = worksheet.Cells[templateName].Column;

                templateName = "M_SmokeOutletAirVelocity";
                this.colIndexSmokeOutletAirVelocity = worksheet.Cells[templateName].Column;

                templateName = "M_SmokeOutletOpeningArea";
                this.colIndexSmokeOutletOpeningArea = worksheet.Cells[templateName].Column;


                templateName = "M_SmokeOutletApertureRatio";
                this.colIndexSmokeOutletApertureRatio = worksheet.Cells[templateName].Column;

                templateName = "M_SmokeOutletRequiredArea";
                this.colIndexSmokeOutletRequiredArea = worksheet.Cells[templateName].Column;

                templateName = "M_SystemAirVolume";
                this.colIndexSystemAirVolume = worksheet.Cells[templateName].Column;

            }
        }

        /// <summary>
        /// The getters add no logic. They return the public fields, so a value written to a field
        /// is what the getter reports afterwards.
        /// </summary>
        public int ColIndexMachineMark {
            get { return this.colIndexMachineMark; }
        }

        public int ColIndexMachineSystem {
            get { return this.colIndexMachineSystem; }
        }

        public int ColIndexMachineRoom {
            get { return this.colIndexMachineRoom; }
        }

        public int ColIndexMacnineAirVolumeSum {
            get { return this.colIndexMacnineAirVolumeSum; }
        }

        public int ColIndexMacnineAirVolumeCalc {
            get { return this.colIndexMacnineAirVolumeCalc; }
        }

        public int ColIndexMachineSmokeproofArea {
            get { return this.colIndexMachineSmokeproofArea; }
        }

        public int ColIndexMacnineRoomCoefficient {
            get { return this.colIndexMacnineRoomCoefficient; }
        }

        public int ColIndexSmokeOutletKind {
            get { return this.colIndexSmokeOutletKind; }
        }

        public int ColIndexSmokeOutletAirVelocity {
            get { return this.colIndexSmokeOutletAirVelocity; }
        }

        public int ColIndexSmokeOutletOpeningArea {
            get { return this.colIndexSmokeOutletOpeningArea; }
        }

        public int ColIndexSmokeOutletApertureRatio {
            get { return this.colIndexSmokeOutletApertureRatio; }
        }

        public int ColIndexSmokeOutletRequiredArea {
            get { return this.colIndexSmokeOutletRequiredArea; }
        }

        /// <summary>
        /// Last column read; it is zero if the constructor received no worksheet.
        /// </summary>
        public int ColIndexSystemAirVolume {
            get { return this.colIndexSystemAirVolume; }
        }



    }
}
