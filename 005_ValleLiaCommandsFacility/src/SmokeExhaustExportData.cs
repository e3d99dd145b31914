/*
 * Holds the data for an Excel export of smoke exhaust systems in plain in-memory containers. A
 * SmokeSheets list holds SmokeSheet objects, and each SmokeSheet carries a fan code, a system
 * name, a machine room name and a SmokeRows list of SmokeRow entries. Each SmokeRow records only
 * the entity key of one fixture. No cells are read or written here; the types only hold values
 * until they are read.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using SpreadsheetGear;
using System.Collections.Generic;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 煙排気のExcel表データ
    /// </summary>
    class SmokeExhaustExportData
    {

        /// <summary>
        /// Excelのシートクラス
        /// </summary>
        public class SmokeSheet
        {
            /// <summary>
            /// The constructor sets all three text fields to empty strings, so they are not null
            /// unless a caller assigns null through a setter.
            /// </summary>
            string fanCode;                     //ファン型番
            string name;                        //系統名
            string fanRoomName;                 //機械室名
            /// <summary>
            /// Created once in the constructor and never replaced. The RowList setter refills this
            /// same instance, so a reference taken earlier through the getter keeps seeing the
            /// current rows.
            /// </summary>
            SmokeExhaustExportData.SmokeRows rowList;                        //各行

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public SmokeSheet()
            {
                this.fanCode = string.Empty;
                this.name = string.Empty;
                this.fanRoomName = string.Empty;
                this.rowList = new SmokeExhaustExportData.SmokeRows();
            }

            /// <summary>
            /// ファン型番
            /// </summary>
            public string FanCode {
                get { return this.fanCode; }
                set { this.fanCode = value; }
            }

            /// <summary>
            /// シートの名称を取得・設定する（この名前がのちに直接エクセルシートに記録されます）
            /// </summary>
            public string Name {
                get { return this.name; }
                set { this.name = value; }
            }

            /// <summary>
            /// 機械室名
            /// </summary>
            public string FanRoomName {
                get { return this.fanRoomName; }
                set { this.fanRoomName = value; }
            }

            /// <summary>
            /// 各行
            /// </summary>
            public SmokeExhaustExportData.SmokeRows RowList {
                get { return this.rowList; }
                set {
                    // Copies the incoming rows before clearing, because value may be this very
                    // list. Clearing first would then empty the source and leave the sheet with no
                    // rows. A null value makes the List constructor throw before anything is
                    // cleared.
                    var rows = new List<SmokeExhaustExportData.SmokeRow>(value);
                    this.rowList.Clear();
                    foreach (var x in rows) {
                        this.rowList.Add(x);
                    }
                }
            }
        }

        /// <summary>
        /// Excelのシートリストクラス
        /// </summary>
        public class SmokeSheets : List<SmokeExhaustExportData.SmokeSheet>
        {
            /// <summary>
            /// This list is separate from the items the class holds by deriving from List. Sheets
            /// added through SheetList are not counted by Count or seen by foreach on the instance,
            /// and sheets added to the instance do not appear in SheetList.
            /// </summary>
            List<SmokeExhaustExportData.SmokeSheet> sheetList;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public SmokeSheets()
            {
                this.sheetList = new List<SmokeExhaustExportData.SmokeSheet>();
            }

            /// <summary>
            /// シートリストクラス
            /// </summary>
            public List<SmokeExhaustExportData.SmokeSheet> SheetList {
                get { return this.sheetList; }
            }

        }

        /// <summary>
        /// 行データ
        /// </summary>
        public class SmokeRow
        {
            ValleLia.Tools.EntityKey fixtureEntityKey; // 機器のエンティティーキー

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public SmokeRow()
            {
                // Starts as EntityKey.Empty, so a new row carries that key until a fixture's key
                // is assigned.
                this.fixtureEntityKey = EntityKey.Empty;
            }
            /// <summary>
            /// 機器のエンティティーキー取得
            /// </summary>
            public ValleLia.Tools.EntityKey FixtureEntityKey {
                get { return this.fixtureEntityKey; }
                set { this.fixtureEntityKey = value; }
            }

        }

        /// <summary>
        /// 各行リストクラス
        /// </summary>
        public class SmokeRows : List<SmokeExhaustExportData.SmokeRow>
        {
            /// <summary>
            /// As in SmokeSheets, this list is separate from the items the instance holds through
            /// its List base class.
            /// </summary>
            List<SmokeExhaustExportData.SmokeRow> rowList;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public SmokeRows()
            {
                this.rowList = new List<SmokeExhaustExportData.SmokeRow>();
            }

            /// <summary>
            /// 各行リスト
            /// </summary>
            public List<SmokeExhaustExportData.SmokeRow> RowList {
                get { return this.rowList; }
                set {
                    // Uses the same copy-then-clear order as SmokeSheet.RowList, so assigning this
                    // list to itself keeps its rows.
                    var rows = new List<SmokeExhaustExportData.SmokeRow>(value);
                    this.rowList.Clear();
                    foreach (var x in rows) {
                        this.rowList.Add(x);
                    }
                }
            }
        }


    }
}
