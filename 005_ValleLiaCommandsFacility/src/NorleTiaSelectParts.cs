/*
 * Runs a facility command that sends outdoor and indoor refrigerant units from the drawing to an
 * external calculation program and applies the models it returns back to the drawing. The two
 * sides exchange data through a work directory: the command writes a JSON input file and marker
 * files, starts the program, then polls with a timer until an end marker appears. The status field
 * drives the sequence Begin, Wait, Calculated, and SetPanel shows the panel that belongs to each
 * state. The work directory is saved in settings when the command ends, so a later run can resume
 * waiting or go straight to applying results. OnInitialize must run before OnStart, because it
 * creates the timer, the selection lists and the parts sheets that everything later depends on.
 * The room cache and the parts caches are built once per command and are shared by JSON export,
 * result reading and result application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Zone = ValleLia.Entities.General.Zone;

namespace ValleLia.Commands.Facility
{
    // ************************************************************
    // NorleTiaSelectParts クラス
    // ************************************************************
    public partial class NorleTiaSelectParts : NorleTiaCommand
    {
        // ========================================
        // enum ステータス
        // ========================================
        private enum CommandStatus
        {
            /// <summary>
            /// Initial value. OnStart replaces it with Begin, Wait or Calculated, except on the
            /// debug branch, which ends the command first. SetPanel shows no panel for it.
            /// </summary>
            None,                   // なし
            /// <summary>
            /// Target selection state. It is the only state in which OnEnterStatus can enable
            /// Enter, and SetPanel shows the start panel and the target panel only here.
            /// </summary>
            Begin,                  // 開始中
            /// <summary>
            /// Set by StartWatchDirectory or by OnStart when it resumes. TimerElapsed acts only in
            /// this state and looks for proc_calcE.txt.
            /// </summary>
            Wait,                   // 反映待機中
            /// <summary>
            /// Set once the end marker has reported success, or when OnStart finds a finished run.
            /// SetPanel then shows the result panel with its update and cancel buttons.
            /// </summary>
            Calculated              // 反映結果待ち
        }

        // ========================================
        // enum 室内機据付高さ
        // ========================================
        internal enum InstallationHeight
        {
            /// <summary>
            /// DataContractJsonSerializer writes and reads enum members as their underlying
            /// integers, so the result file carries 100, 200 or 300 under Installation_height.
            /// Changing these numbers changes how existing result files are read.
            /// </summary>
            Unknown = 0,            // 不明
            /// <summary>
            /// GetBasePoints puts Floor units, and Unknown ones too, at the Z of the room's lower
            /// base point.
            /// </summary>
            Floor = 100,            // 床据え
            /// <summary>
            /// Ceiling and AboveCeiling are treated the same in GetBasePoints: both use the Z of
            /// the room's upper base point.
            /// </summary>
            Ceiling = 200,          // 天井設置
            AboveCeiling = 300      // 天井裏吊り
        }


        // ========================================
        // プロパティインジェクション
        // ========================================
        private CommandStatus status = CommandStatus.None;          // ステータス
        /// <summary>
        /// Created in OnInitialize with a 2 second interval and started by StartWatchDirectory.
        /// EndWatchDirectory and CancelWatchDirectory stop it, and OnEnd disposes it.
        /// </summary>
        private System.Timers.Timer timer;                          // ファイル監視用タイマー
        /// <summary>
        /// Folder that holds the JSON files and the proc_*.txt marker files. It is null after
        /// ClearWorkDirectory, and OnEnd saves whatever it holds, null included, under the settings
        /// key that OnStart reads.
        /// </summary>
        private string workDirectory;                               // 作業ディレクトリ
        /// <summary>
        /// Exists only in Begin state. OnSelectChangedEntity and TargetChanged set its start button
        /// directly, so those events must only arrive while it exists.
        /// </summary>
        private NorleTiaSelectPartsPanel panel = null;                 // 機器選定パネル
        /// <summary>
        /// Null outside Begin. Callers that may run without it test `targetPanel == null ||
        /// IsDorritorPartsOnly`, which treats a missing panel as the restricted mode. GetJsonData
        /// reads it without that test, so it must exist when a calculation starts.
        /// </summary>
        private NorleTiaSelectPartsTargetPanel targetPanel = null;     // 計算対象パネル
        /// <summary>
        /// Shown only in Wait. Its cancel button abandons the run through CancelButtonClicked.
        /// </summary>
        private NorleTiaSelectPartsWaitPanel waitPanel = null;         // 計算中パネル
        /// <summary>
        /// Shown only in Calculated. Update applies the results; cancel abandons them and the work
        /// directory.
        /// </summary>
        private NorleTiaSelectPartsResultPanel resultPanel = null;     // 反映結果パネル
        /// <summary>
        /// Selection set owned by the command. It holds the user's picks plus the dummy entries
        /// added per accepted system, and OnSelectChangedEntity removes picks that are not
        /// accepted.
        /// </summary>
        private SelectEntity selectEntity;                          // 選択図面要素
        /// <summary>
        /// One DbEntities per accepted refrigerant system, in pick order. Its Count is compared
        /// with selectEntity.Count to tell whether the user added or removed items.
        /// </summary>
        private List<DbEntities> selectedRefrigerantEntities;       // 選択冷媒図面要素

        // ========================================
        // フィールド
        // ========================================
        private List<Zone> rooms;                                       // 室キャッシュ
        /// <summary>
        /// Only the first room found with a given symbol is stored, and rooms with an empty symbol
        /// are left out, so a lookup by symbol returns at most that first room.
        /// </summary>
        private Dictionary<string, Zone> roomSymbolDictionary;          // 室記号をキーにした室キャッシュ
        /// <summary>
        /// Maps each floor name to every room on it, local rooms first and then rooms from external
        /// references. GetRoom(floor, name) scans only the list for the given floor.
        /// </summary>
        private Dictionary<string, List<Zone>> roomFloorDictionary;     // 階をキーにした室キャッシュ
        /// <summary>
        /// Local sheets are always created in OnInitialize. The four sharing fields below stay null
        /// unless sharing of parts was enabled at that time.
        /// </summary>
        private PartsSheets makerPartsSheetsLocal;                      // メーカ製部材帳票
        private PartsSheets makerPartsSheetsSharing;                    // メーカ製部材帳票(共有)
        private PartsSheets userPartsSheetsLocal;                       // ユーザ製部材帳票
        private PartsSheets userPartsSheetsSharing;                     // ユーザ製部材帳票(共有)
        /// <summary>
        /// Search databases are checked before the sheets. GetPartsItem builds and adds a missing
        /// search sheet from the matching parts sheet when a folder is not yet indexed.
        /// </summary>
        private PartsSearchDatabase makerPartsSearchDatabaseLocal;      // メーカ製部材検索帳票
        private PartsSearchDatabase makerPartsSearchDatabaseSharing;    // メーカ製部材検索帳票(共有)
        private PartsSearchDatabase userPartsSearchDatabaseLocal;       // ユーザ製部材検索帳票
        private PartsSearchDatabase userPartsSearchDatabaseSharing;     // ユーザ製部材検索帳票(共有)
        /// <summary>
        /// Keyed by model. It also stores null for models that every search missed, so a failed
        /// lookup is not repeated while the command runs.
        /// </summary>
        private Dictionary<string, PartsItem> partsCacheLocal;          // 部材アイテムキャッシュ
        /// <summary>
        /// Filled only for items found in shared sheets, and created only when sharing is enabled.
        /// </summary>
        private Dictionary<string, PartsItem> partsCacheSharing;        // 部材アイテムキャッシュ(共有)

        // ****************************************
        // データ操作規約の宣言
        // ****************************************
        [System.Runtime.Serialization.DataContractAttribute]
        private class NorleTiaBuildingData
        {
            // name
            private string name;

            /// <summary>
            /// Only member of the Building object. GetJsonDataFrom fills it with the building name
            /// the user chose in the calculation dialog.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Name")]
            public string Name
            {
                get { return name; }
                set { name = value; }
            }
        }

        /// <summary>
        /// Calc object of the exchange file. It carries only the name of the calculation condition
        /// chosen with the building name.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute]
        private class NorleTiaCalculationData
        {
            // name
            private string name;

            [System.Runtime.Serialization.DataMember(Name = "Name")]
            public string Name
            {
                get { return name; }
                set { name = value; }
            }
        }

        /// <summary>
        /// Input half of an outdoor unit record in CircularDesign.json. The DataMember Name strings
        /// are the JSON keys, so renaming a property leaves the file unchanged while editing a Name
        /// string changes the key written.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute]
        private class NorleTiaOutdoorUnitArgs
        {
            // systemSymbol       // システム記号
            private string systemSymbol;
            // type               // 機器名称
            private string type;
            // model              // 型番
            private string model;
            // equivalentPipeLength        // 配管相当長
            private double equivalentPipeLength;
            // outdoorIndoorHeightDifference // 室内外高低差
            private double outdoorIndoorHeightDifference;
            // roomSymbol         // 室記号
            private string roomSymbol;
            // roomName           // 室名称
            private string roomName;
            // floor              // 階
            private string floor;
            // guid               // guid
            private string guid;

            /// <summary>
            /// Symbol of the system. GetJsonDataFrom makes it unique across the whole file, and
            /// indoor records refer to it through their System_symbol key.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Symbol")]
            public string SystemSymbol
            {
                get { return systemSymbol; }
                set { systemSymbol = value; }
            }

            /// <summary>
            /// Filled from the entity's 名称 property by GetProductType. It may be empty, and it is
            /// empty for the placeholder systems made for indoor units that have no outdoor unit.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Device_name")]
            public string Type
            {
                get { return type; }
                set { type = value; }
            }

            /// <summary>
            /// Filled from the 型番 property. When results are read, this input value becomes
            /// SelectPartsInfo.OldModel, so the dialog can show the old and new model side by side.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Device_number")]
            public string Model
            {
                get { return model; }
                set { model = value; }
            }

            /// <summary>
            /// Longest path sum found by GetMaxEquivalentPipeLength. It is written as summed,
            /// without the division by 1000 and rounding applied to the room heights and areas.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Equivalent_pipe_length")]
            public double EquivalentPipeLength
            {
                get { return equivalentPipeLength; }
                set { equivalentPipeLength = value; }
            }

            /// <summary>
            /// Outdoor unit Z minus the lowest indoor unit Z in the same system. It is zero when
            /// the system has no indoor unit, and negative when the outdoor unit sits lower.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "OI_difference_level")]
            public double OutdoorIndoorHeightDifference
            {
                get { return outdoorIndoorHeightDifference; }
                set { outdoorIndoorHeightDifference = value; }
            }

            /// <summary>
            /// Room symbol from the custom property. When that is empty it falls back to
            /// GetRoomUniqueKey, which gives "" when the unit has no room.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Placement_symbol")]
            public string RoomSymbol
            {
                get { return roomSymbol; }
                set { roomSymbol = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Placement")]
            public string RoomName
            {
                get { return roomName; }
                set { roomName = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Floor")]
            public string Floor
            {
                get { return floor; }
                set { floor = value; }
            }

            /// <summary>
            /// GUID converted by ToGenericGUID; placeholder systems write "". ApplyResults turns
            /// this value into OldGuids, with zero or one entry.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Guid")]
            public string Guid
            {
                get { return guid; }
                set { guid = value; }
            }
        }

        /// <summary>
        /// Output half of an outdoor unit record, read from CircularDesign_NORLETIA.json. Type and
        /// model use the keys Type_name and Part_number here, not the Device_* keys of the input
        /// half.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute]
        private class NorleTiaOutdoorUnitResult
        {
            // systemSymbol         // システム記号
            private string systemSymbol;
            // type                 // 機器名称
            private string type;
            // model                // 型番
            private string model;
            // roomSymbol           // 室記号
            private string roomSymbol;
            // roomName             // 室名称
            private string roomName;
            // floor                // 階
            private string floor;
            // installationHeight   // 据付高さ種別
            private InstallationHeight installationHeight;
            // guid                 // guid
            private string guid;

            /// <summary>
            /// ApplyResults skips an outdoor result whose symbol is empty, so this value decides
            /// whether the record is offered in the dialog at all.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Symbol")]
            public string SystemSymbol
            {
                get { return systemSymbol; }
                set { systemSymbol = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Type_name")]
            public string Type
            {
                get { return type; }
                set { type = value; }
            }

            /// <summary>
            /// Becomes SelectPartsInfo.NewModel. GetPartsItem looks it up by exact string match in
            /// the maker and user parts sheets.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Part_number")]
            public string Model
            {
                get { return model; }
                set { model = value; }
            }

            /// <summary>
            /// Tried first when finding the room for a result. If no room has this symbol, the
            /// floor and room name below are used instead.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Placement_symbol")]
            public string RoomSymbol
            {
                get { return roomSymbol; }
                set { roomSymbol = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Placement")]
            public string RoomName
            {
                get { return roomName; }
                set { roomName = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Floor")]
            public string Floor
            {
                get { return floor; }
                set { floor = value; }
            }

            /// <summary>
            /// Decides the Z height at which GetBasePoints places newly created units for this
            /// record.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Installation_height")]
            public InstallationHeight InstallationHeight
            {
                get { return installationHeight; }
                set { installationHeight = value; }
            }

            /// <summary>
            /// Becomes NewGuids. An entity whose GUID matches an old GUID is swapped in place, and
            /// the rest of the count is made up with new entities.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Guid")]
            public string Guid
            {
                get { return guid; }
                set { guid = value; }
            }
        }

        /// <summary>
        /// Pairs the two halves under Outdoorunit_setting and Outdoorunit_result. On export the
        /// result half is a fresh empty object, so both keys are written even before any
        /// calculation.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute]
        private class NorleTiaOutdoorUnitData
        {
            // args
            private NorleTiaOutdoorUnitArgs args;
            // result
            private NorleTiaOutdoorUnitResult result;

            [System.Runtime.Serialization.DataMember(Name = "Outdoorunit_setting")]
            public NorleTiaOutdoorUnitArgs Args
            {
                get { return args; }
                set { args = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Outdoorunit_result")]
            public NorleTiaOutdoorUnitResult Result
            {
                get { return result; }
                set { result = value; }
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public NorleTiaOutdoorUnitData()
            {
                // Both halves exist from construction, so GetJsonDataFrom can set Args fields
                // without null checks.
                args = new NorleTiaOutdoorUnitArgs();
                result = new NorleTiaOutdoorUnitResult();
            }

            /// <summary>
            /// Deserializeタイミングで呼ばれるメソッド
            /// </summary>
            /// <param name="context">StreamingContext</param>
            [System.Runtime.Serialization.OnDeserialized]
            private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
            {
                // DataContractJsonSerializer does not run constructors when it creates objects, so
                // a key missing from the file would leave its half null. ApplyResults reads Args
                // and Result without checks.
                if (args == null)
                {
                    args = new NorleTiaOutdoorUnitArgs();
                }
                if (result == null)
                {
                    result = new NorleTiaOutdoorUnitResult();
                }
            }
        }

        /// <summary>
        /// Input half of a room record. There is one record per room symbol within a system, not
        /// one per unit; Guids lists every indoor unit of that system in that room.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute]
        private class NorleTiaIndoorUnitArgs
        {
            // systemSymbol         // システム記号
            private string systemSymbol;
            // roomSymbol           // 室記号
            private string roomSymbol;
            // roomName             // 室名称
            private string roomName;
            // floor                // 階
            private string floor;
            // floorHeight          // 室内床高さ
            private double floorHeight;
            // ceilingHeight        // 室内天井高さ
            private double ceilingHeight;
            // roomArea             // 室面積
            private double roomArea;
            // type                 // 機器名称
            private string type;
            // model                // 型番
            private string model;
            // guids                // guid
            private List<string> guids = new List<string>();

            /// <summary>
            /// Guids must never be null on export, because GetJsonDataFrom calls Guids.Add directly
            /// after creating the record.
            /// </summary>
            public NorleTiaIndoorUnitArgs()
            {
                guids = new List<string>();
            }

            /// <summary>
            /// Links the room record to the Symbol of the outdoor record of the same system,
            /// including placeholder systems.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "System_symbol")]
            public string SystemSymbol
            {
                get { return systemSymbol; }
                set { systemSymbol = value; }
            }

            /// <summary>
            /// Here the key Symbol means the room symbol, unlike the outdoor records, where Symbol
            /// holds the system symbol.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Symbol")]
            public string RoomSymbol
            {
                get { return roomSymbol; }
                set { roomSymbol = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Name")]
            public string RoomName
            {
                get { return roomName; }
                set { roomName = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Floor")]
            public string Floor
            {
                get { return floor; }
                set { floor = value; }
            }

            /// <summary>
            /// GetFloorHeight of the room's floor divided by 1000 and rounded to three places; for
            /// example 3500 becomes 3.5.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Floor_height")]
            public double FloorHeight
            {
                get { return floorHeight; }
                set { floorHeight = value; }
            }

            /// <summary>
            /// Room SpaceHeight divided by 1000 and rounded to three places, or 0 when the unit has
            /// no room.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Ceiling_height")]
            public double CeilingHeight
            {
                get { return ceilingHeight; }
                set { ceilingHeight = value; }
            }

            /// <summary>
            /// SpaceArea divided by 1000×1000 and rounded to three places; for example 24,567,890
            /// becomes 24.568. It is 0 without a room.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Area")]
            public double RoomArea
            {
                get { return roomArea; }
                set { roomArea = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Device_name")]
            public string Type
            {
                get { return type; }
                set { type = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Device_number")]
            public string Model
            {
                get { return model; }
                set { model = value; }
            }

            /// <summary>
            /// One entry per indoor unit, converted by ToGenericGUID. ApplyResults copies this list
            /// into OldGuids.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Guids")]
            public List<string> Guids
            {
                get { return guids; }
                set { guids = value; }
            }

            /// <summary>
            /// Deserializeタイミングで呼ばれるメソッド
            /// </summary>
            /// <param name="context">StreamingContext</param>
            [System.Runtime.Serialization.OnDeserialized]
            private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
            {
                // Without the key in the file the list would stay null, because neither the
                // constructor nor the field initializer runs during deserialization, and
                // ApplyResults calls Guids.ToArray() on it.
                if (guids == null)
                {
                    guids = new List<string>(0);
                }
            }
        }

        /// <summary>
        /// Output half of a room record. ApplyResults skips it unless both SystemSymbol and
        /// RoomSymbol are non-empty.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute]
        private class NorleTiaIndoorUnitResult
        {
            // systemSymbol         // システム記号
            private string systemSymbol;
            // roomSymbol           // 室記号
            private string roomSymbol;
            // roomName             // 室名称
            private string roomName;
            // floor                // 階
            private string floor;
            // floorHeight          // 室内床高さ
            private double floorHeight;
            // ceilingHeight        // 室内天井高さ
            private double ceilingHeight;
            // type                 // 機器名称
            private string type;
            // model                // 型番
            private string model;
            // installationHeight   // 据付高さ種別
            private InstallationHeight installationHeight;
            // guids                // guid
            private List<string> guids = new List<string>();

            public NorleTiaIndoorUnitResult()
            {
                guids = new List<string>();
            }

            [System.Runtime.Serialization.DataMember(Name = "System_symbol")]
            public string SystemSymbol
            {
                get { return systemSymbol; }
                set { systemSymbol = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Symbol")]
            public string RoomSymbol
            {
                get { return roomSymbol; }
                set { roomSymbol = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Name")]
            public string RoomName
            {
                get { return roomName; }
                set { roomName = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Floor")]
            public string Floor
            {
                get { return floor; }
                set { floor = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Floor_height")]
            public double FloorHeight
            {
                get { return floorHeight; }
                set { floorHeight = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Ceiling_height")]
            public double CeilingHeight
            {
                get { return ceilingHeight; }
                set { ceilingHeight = value; }
            }

            /// <summary>
            /// Type_name and Part_number are the output keys, as in the outdoor result. Part_number
            /// becomes the new model to look up.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Type_name")]
            public string Type
            {
                get { return type; }
                set { type = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Part_number")]
            public string Model
            {
                get { return model; }
                set { model = value; }
            }

            /// <summary>
            /// Copied to SelectPartsInfo.InstallationHeight, which picks the Z used when new units
            /// are placed in the room.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Installation_height")]
            public InstallationHeight InstallationHeight
            {
                get { return installationHeight; }
                set { installationHeight = value; }
            }

            /// <summary>
            /// GUIDs after selection. Those found among the old GUIDs keep their entity, which is
            /// swapped; the rest of the array length is created as new entities.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Guids")]
            public List<string> Guids
            {
                get { return guids; }
                set { guids = value; }
            }

            /// <summary>
            /// Deserializeタイミングで呼ばれるメソッド
            /// </summary>
            /// <param name="context">StreamingContext</param>
            [System.Runtime.Serialization.OnDeserialized]
            private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
            {
                // Same reason as in the input half: ApplyResults converts this list to an array
                // without a null check.
                if (guids == null)
                {
                    guids = new List<string>(0);
                }
            }
        }

        /// <summary>
        /// Pairs the input and output room records under Indoorunit_setting and Indoorunit_result.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute]
        private class NorleTiaIndoorUnitData
        {
            // args
            private NorleTiaIndoorUnitArgs args;
            // result
            private NorleTiaIndoorUnitResult result;

            [System.Runtime.Serialization.DataMember(Name = "Indoorunit_setting")]
            public NorleTiaIndoorUnitArgs Args
            {
                get { return args; }
                set { args = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Indoorunit_result")]
            public NorleTiaIndoorUnitResult Result
            {
                get { return result; }
                set { result = value; }
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public NorleTiaIndoorUnitData()
            {
                // Both halves are created here so export code can write Args directly.
                args = new NorleTiaIndoorUnitArgs();
                result = new NorleTiaIndoorUnitResult();
            }

            /// <summary>
            /// Deserializeタイミングで呼ばれるメソッド
            /// </summary>
            /// <param name="context">StreamingContext</param>
            [System.Runtime.Serialization.OnDeserialized]
            private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
            {
                // Restores halves missing from a result file, because ApplyResults reads both for
                // every room record.
                if (args == null)
                {
                    args = new NorleTiaIndoorUnitArgs();
                }
                if (result == null)
                {
                    result = new NorleTiaIndoorUnitResult();
                }
            }
        }

        /// <summary>
        /// Root of both exchange files: the export written before launch and the result read after
        /// the end marker.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute]
        private class NorleTiaJsonData
        {
            // building
            private NorleTiaBuildingData building;
            // calculation
            private NorleTiaCalculationData calculation;
            // outdoorUnits
            private List<NorleTiaOutdoorUnitData> outdoorUnits;
            // indoorUnits
            private List<NorleTiaIndoorUnitData> indoorUnits;

            [System.Runtime.Serialization.DataMember(Name = "Building")]
            public NorleTiaBuildingData Building
            {
                get { return building; }
                set { building = value; }
            }

            [System.Runtime.Serialization.DataMember(Name = "Calc")]
            public NorleTiaCalculationData Calculation
            {
                get { return calculation; }
                set { calculation = value; }
            }

            /// <summary>
            /// Outdoor records are added by GetJsonDataFrom in system order, with placeholder
            /// systems appended after the real ones.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Outdoorunits")]
            public List<NorleTiaOutdoorUnitData> OutdoorUnits
            {
                get { return outdoorUnits; }
                set { outdoorUnits = value; }
            }

            /// <summary>
            /// The key is Rooms even though the list holds indoor unit records, because each record
            /// stands for one room of one system.
            /// </summary>
            [System.Runtime.Serialization.DataMember(Name = "Rooms")]
            public List<NorleTiaIndoorUnitData> IndoorUnits
            {
                get { return indoorUnits; }
                set { indoorUnits = value; }
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public NorleTiaJsonData()
            {
                // Every member starts non-null so GetJsonDataFrom can set names and add records
                // straight away.
                building = new NorleTiaBuildingData();
                calculation = new NorleTiaCalculationData();
                outdoorUnits = new List<NorleTiaOutdoorUnitData>();
                indoorUnits = new List<NorleTiaIndoorUnitData>();
            }

            /// <summary>
            /// Deserializeタイミングで呼ばれるメソッド
            /// </summary>
            /// <param name="context">StreamingContext</param>
            [System.Runtime.Serialization.OnDeserialized]
            private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
            {
                // Replaces members missing from the result file with empty objects and lists, so
                // ApplyResults can loop over both lists without checks.
                if (building == null)
                {
                    building = new NorleTiaBuildingData();
                }
                if (calculation == null)
                {
                    calculation = new NorleTiaCalculationData();
                }
                if (outdoorUnits == null)
                {
                    outdoorUnits = new List<NorleTiaOutdoorUnitData>(0);
                }
                if (indoorUnits == null)
                {
                    indoorUnits = new List<NorleTiaIndoorUnitData>(0);
                }
            }
        }

        // ========================================
        // structure ルート接続情報
        // ========================================
        private class RouteConnectInfo
        {
            // routes               // ルート情報
            private DbEntities routes;
            // bsUnits              // BSユニット情報
            private DbEntities bsUnits;
            // defaultAttributeCopyTargetID // 属性複写対象のデフォルト図面要素ID
            private uint defaultAttributeCopyTargetID;

            /// <summary>
            /// ルート情報
            /// </summary>
            public DbEntities Routes
            {
                // Route entities that GetConnectInfo collected for one port. Once a BS unit is
                // found, this holds the runs upstream of the BS units rather than the runs at the
                // port.
                get { return routes; }
                set { routes = value; }
            }

            /// <summary>
            /// BSユニット情報
            /// </summary>
            public DbEntities BsUnits
            {
                // Units found at the far end of refrigerant runs. ConnectRoute uses free ports on
                // these units first, then copies one of them when the ports run out.
                get { return bsUnits; }
                set { bsUnits = value; }
            }

            /// <summary>
            /// 属性複写対象のデフォルト図面要素ID
            /// </summary>
            public uint DefaultAttributeCopyTargetID
            {
                // ID of the first route found next to the sample entities. 0 means none was found,
                // and CreateRoute then draws nothing.
                get { return defaultAttributeCopyTargetID; }
                set { defaultAttributeCopyTargetID = value; }
            }
        }

        // ****************************************
        // 選定パーツ情報
        // ****************************************
        public class SelectPartsInfo
        {
            // systemSymbol         // システム記号
            private string norleTiaSystemSymbol;
            // floor                // 階(NORLETIA)
            private string norleTiaFloor;
            // norleTiaRoomName        // 室名称(NORLETIA)
            private string norleTiaRoomName;
            // roomSymbol           // 室記号
            private string norleTiaRoomSymbol;
            // floor                // 階(Rebro)
            private string floor;
            // room                 // 室名称(Rebro)
            private string room;
            // oldModel             // 型番(旧型番)
            private string oldModel;
            // newModel             // 型番(新型番)
            private string newModel;
            // installationHeight   // 据付高さ種別
            private InstallationHeight installationHeight;
            // existsParts          // 部材の有無
            private bool existsParts;
            // isMakerParts         // メーカ製部材フラグ
            private bool isMakerParts;
            // isOutdoorUnit        // 室外機フラグ
            private bool isOutdoorUnit;
            // oldGuids             // guid(変更前)
            private string[] oldGuids;
            // newGuids             // guid(変更後)
            private string[] newGuids;

            /// <summary>
            /// システム記号
            /// </summary>
            public string NorleTiaSystemSymbol
            {
                // The four NorleTia* properties hold values exactly as the result file has them.
                // Floor and Room hold the matched drawing room, or empty text, and
                // ApplyResults(infos, reconnect) uses them with the symbol to find the room again.
                get { return norleTiaSystemSymbol; }
                set { norleTiaSystemSymbol = value; }
            }

            /// <summary>
            /// 階(NORLETIA)
            /// </summary>
            public string NorleTiaFloor
            {
                get { return norleTiaFloor; }
                set { norleTiaFloor = value; }
            }

            /// <summary>
            /// 室名称(NORLETIA)
            /// </summary>
            public string NorleTiaRoomName
            {
                get { return norleTiaRoomName; }
                set { norleTiaRoomName = value; }
            }

            /// <summary>
            /// 室記号
            /// </summary>
            public string NorleTiaRoomSymbol
            {
                get { return norleTiaRoomSymbol; }
                set { norleTiaRoomSymbol = value; }
            }

            /// <summary>
            /// 階(Rebro)
            /// </summary>
            public string Floor
            {
                // Floor of the room found in the drawing. It is empty when no room matched, even
                // if a room name is kept.
                get { return floor; }
                set { floor = value; }
            }

            /// <summary>
            /// 室名称(Rebro)
            /// </summary>
            public string Room
            {
                // Name of the matched room. With no match it keeps the result name only if that
                // name is in the room category list, otherwise it is empty.
                get { return room; }
                set { room = value; }
            }

            /// <summary>
            /// 型番(旧型番)
            /// </summary>
            public string OldModel
            {
                // Model taken from the input half of the record, not from the drawing at the time
                // results are read.
                get { return oldModel; }
                set { oldModel = value; }
            }

            /// <summary>
            /// 型番(新型番)
            /// </summary>
            public string NewModel
            {
                // Looked up again in ApplyResults(infos, reconnect). A row whose model has no
                // parts item is left unchanged in the drawing.
                get { return newModel; }
                set { newModel = value; }
            }

            /// <summary>
            /// 据付高さ種別
            /// </summary>
            internal InstallationHeight InstallationHeight
            {
                get { return installationHeight; }
                set { installationHeight = value; }
            }

            /// <summary>
            /// 部材の有無
            /// </summary>
            public bool ExistsParts
            {
                // Whether the lookup at read time found a parts item for NewModel.
                get { return existsParts; }
                set { existsParts = value; }
            }

            /// <summary>
            /// メーカ製部材フラグ
            /// </summary>
            public bool IsMakerParts
            {
                // False when no parts item was found, because IsMakerParts returns false for null.
                get { return isMakerParts; }
                set { isMakerParts = value; }
            }

            /// <summary>
            /// 室外機フラグ
            /// </summary>
            public bool IsOutdoorUnit
            {
                // True only for outdoor records. ApplyResults uses it to write the system symbol
                // into the parts code of swapped units.
                get { return isOutdoorUnit; }
                set { isOutdoorUnit = value; }
            }

            /// <summary>
            /// guid(変更前)
            /// </summary>
            public string[] OldGuids
            {
                // Never null when built by ApplyResults(). Outdoor rows carry zero or one entry,
                // and indoor rows carry one entry per unit in the room.
                get { return oldGuids; }
                set { oldGuids = value; }
            }

            /// <summary>
            /// guid(変更後)
            /// </summary>
            public string[] NewGuids
            {
                // May contain empty strings. ApplyResults skips them when matching but still
                // counts them in the array length that decides how many units to add.
                get { return newGuids; }
                set { newGuids = value; }
            }

            /// <summary>
            /// データのコピーを作成する
            /// </summary>
            /// <returns>複製データ</returns>
            public SelectPartsInfo Clone()
            {
                // The strings are shared with the original, which is harmless because strings are
                // immutable. The two arrays are copied, so editing the clone's arrays leaves the
                // original's alone.
                var clone = new SelectPartsInfo();

                clone.norleTiaSystemSymbol = norleTiaSystemSymbol;
                clone.norleTiaFloor = norleTiaFloor;
                clone.norleTiaRoomName = norleTiaRoomName;
                clone.norleTiaRoomSymbol = norleTiaRoomSymbol;
                clone.floor = floor;
                clone.room = room;
                clone.oldModel = oldModel;
                clone.newModel = newModel;
                clone.installationHeight = installationHeight;
                clone.existsParts = existsParts;
                clone.isMakerParts = isMakerParts;
                clone.isOutdoorUnit = isOutdoorUnit;
                // Array.Clone makes a new array, and both arrays must be non-null here, which
                // holds for infos built by ApplyResults().
                clone.oldGuids = (string[])oldGuids.Clone();
                clone.newGuids = (string[])newGuids.Clone();

                return clone;
            }
        }

        // ========================================
        // 空コンストラクタ
        // ========================================
        /// <summary>
        /// 空コンストラクタ
        /// </summary>
        public NorleTiaSelectParts()
        {
            // Only the state is set here. All other fields are created in OnInitialize and
            // OnStart.
            status = CommandStatus.None;
        }

        /// <summary>
        /// コマンド名を初期化するメソッド
        /// </summary>
        /// <param name="cmd">コマンド表示名</param>
        /// <param name="args">コマンド引数</param>
        /// <param name="selectEntity">選択図面オブジェクト</param>
        /// <returns>成功不成功結果</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // アドインcheck
            if (!Application.Info.DorritorIndustriesAddin)
            {
                // Returning false here leaves the timer, the selection objects and the parts
                // sheets uncreated.
                Application.Message.Error("アドインの追加を行ってください。");
                // GC.KeepAlive(this) only keeps this instance reachable up to the call. It does
                // not change any result, and the same call is repeated throughout the class.
                GC.KeepAlive(this);
                return false;
            }

            // 選択情報の初期化
            selectEntity.Clear();

            // タイマー初期化
            timer = new System.Timers.Timer();
            // 2000 ms, so TimerElapsed checks for the end marker every two seconds.
            timer.Interval = 2000;
            // With AutoReset the timer keeps firing until Stop is called by EndWatchDirectory or
            // CancelWatchDirectory.
            timer.AutoReset = true;
            // With SynchronizingObject set, Elapsed is raised on the main form's thread, so
            // TimerElapsed can change panels and show message boxes.
            timer.SynchronizingObject = Application.MainForm;
            timer.Elapsed += new ElapsedEventHandler(TimerElapsed);

            // 選択オブジェクトの初期化
            this.selectEntity = new SelectEntity();
            // The command keeps its own selection set. SetPanel and TargetChanged decide whether
            // it is handed to the framework through SelectItem.
            this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.Enable;
            selectedRefrigerantEntities = new List<DbEntities>();

            // 埋め込み部材使用
            makerPartsSheetsLocal = new PartsSheets();
            // Local maker and user sheets are always prepared, whether or not sharing is enabled.
            makerPartsSheetsLocal.FileType = PartsSheetFileTypes.CommonMakerSheet;
            userPartsSheetsLocal = new PartsSheets();
            userPartsSheetsLocal.FileType = PartsSheetFileTypes.CommonUserSheet;
            // 部材検索帳票の初期化
            makerPartsSearchDatabaseLocal = new PartsSearchDatabase(
                Application.Directories.Parts.CommonMakerSearchSheets, false);
            // Search databases for local sheets, filled and saved as folders are indexed by
            // GetPartsItem.
            userPartsSearchDatabaseLocal = new PartsSearchDatabase(
                Application.Directories.Parts.CommonUserSearchSheets, false);
            // 部材アイテムキャッシュ
            partsCacheLocal = new Dictionary<string, PartsItem>();

            // 共有設定確認
            if (Application.SharingSettings.EnabledSharingParts)
            {
                // 共有部材使用
                makerPartsSheetsSharing = new PartsSheets();
                // Shared sheets, search databases and cache exist only when sharing was enabled at
                // this point. GetPartsItem checks the same setting before touching them.
                makerPartsSheetsSharing.FileType = PartsSheetFileTypes.CommonSharingMakerSheet;
                userPartsSheetsSharing = new PartsSheets();
                userPartsSheetsSharing.FileType = PartsSheetFileTypes.CommonSharingUserSheet;
                // 部材検索帳票の初期化
                makerPartsSearchDatabaseSharing = new PartsSearchDatabase(
                    Application.SharingSettings.FullPathMakerPartsSearchSheet, false);
                userPartsSearchDatabaseSharing = new PartsSearchDatabase(
                    Application.SharingSettings.FullPathPartsSearchSheet, false);
                // 部材アイテムキャッシュ
                partsCacheSharing = new Dictionary<string, PartsItem>();
            }

            // The room cache is not built here; OnStart builds it.
            return true;
        }

        /// <summary>
        /// コマンド実行開始
        /// </summary>
        public override void OnStart()
        {
            // デバッグコマンドの分岐
            if (Application.get_Debug("NORLETIA.AutoConnectDebug"))
            {
                // Debug path: it connects routes inside two-member groups and ends the command
                // before any room cache or panel is created.
                AutoConnectDebug();
                CommandEnd();
                return;
            }

            // 室情報先行作成
            CreateRoomCache();

            // 作業ディレクトリの記憶確認
            string path;
            // The same key is written by OnEnd, which is what lets a later run resume.
            const string KEY = "Cmd.Facility.NorleTiaSelectParts.WorkDirectory";
            // An empty path is the default, and it always leads to Begin.
            path = Settings.GetString(KEY, "");

            // 結果ファイル存在確認
            if (!string.IsNullOrEmpty(path) && System.IO.Directory.Exists(path) &&              //  フォルダが記録済み
                System.IO.File.Exists(System.IO.Path.Combine(path, "proc_calcS.txt")) &&       // 入出力ファイルは出力中
                !System.IO.File.Exists(System.IO.Path.Combine(path, "proc_exit.txt")) &&        // 監視終了ファイルは出力されていない
                !System.IO.File.Exists(System.IO.Path.Combine(path, "proc_calcE.txt")))        // 出力終了ファイルが作成されていない
            {
                // 結果待ち開始
                status = CommandStatus.Wait;
                // Resume rules: with proc_calcS.txt present and proc_exit.txt absent, a missing
                // proc_calcE.txt means Wait and a present one means Calculated. Any other case,
                // including a stored path that no longer exists, starts in Begin. workDirectory is
                // still null here, so SetWorkDirectory writes no exit marker anywhere.
                SetWorkDirectory(path);
            }
            else if (!string.IsNullOrEmpty(path) && System.IO.Directory.Exists(path) &&     //  フォルダが記録済み
                     System.IO.File.Exists(System.IO.Path.Combine(path, "proc_calcS.txt")) && // 入出力ファイルは出力中
                     !System.IO.File.Exists(System.IO.Path.Combine(path, "proc_exit.txt")) && // 監視終了ファイルは出力されていない
                     System.IO.File.Exists(System.IO.Path.Combine(path, "proc_calcE.txt")))  // 出力終了ファイルが作成されている
            {
                // 結果反映開始
                status = CommandStatus.Calculated;
                // Resuming in Calculated skips the timer; the result panel appears and the user
                // can apply at once.
                SetWorkDirectory(path);

            }
            else
            {
                // 冷媒選択開始
                status = CommandStatus.Begin;
            }
            // SetPanel runs after the state is fixed, because it chooses panels only from status.
            SetPanel();

            // 結果ファイル監視開始
            if (status == CommandStatus.Wait)
            {
                // Only Wait restarts polling. TimerElapsed will read the end marker on its first
                // tick.
                StartWatchDirectory();
            }
        }

        /// <summary>
        /// コマンド終了
        /// </summary>
        public override void OnEnd()
        {
            // 結果ファイル監視終了
            CancelWatchDirectory();

            // 作業ディレクトリの記憶
            const string KEY = "Cmd.Facility.NorleTiaSelectParts.WorkDirectory";
            // CancelWatchDirectory above leaves workDirectory as it is, so ending during Wait
            // stores the folder and a later run resumes. After ClearWorkDirectory, null is stored
            // and the next run starts in Begin.
            Settings.set_String(KEY, workDirectory);

            // フィールドのdispose
            selectEntity.Clear();
            // The stored systems and the dummy entries are removed together, keeping the two
            // selection structures consistent.
            selectedRefrigerantEntities.Clear();
            ClearDummySelectEntity();

            // 基底クラスの呼び出し
            base.OnEnd();

            // プロパティインジェクションdispose
            timer?.Dispose();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンド開始
        /// </summary>
        public override void OnEnter()
        {
            // Enter starts a calculation the same way the start button does; OnEnterStatus decides
            // when Enter is enabled.
            StartSelectParts();
        }


        /// <summary>
        /// 開始コマンドステータス
        /// </summary>
        /// <param name="status">開始コマンドステータス</param>
        public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
        {
            // 計算結果待ちのとき
            if (this.status != CommandStatus.Begin)
            {
                // Enter is disabled while waiting for or showing results, so a second run cannot
                // start from Enter.
                status.Enabled = false;
                return;
            }

            // 選択モードのとき
            if (targetPanel.IsSelectedEntities)
            {
                // 冷媒座標要素選択ありの場合
                byte enabled = selectedRefrigerantEntities.Count >= 1 ? (byte)1 : (byte)0;
                // In selection mode at least one accepted refrigerant system is needed.
                status.Enabled = (enabled != 0);
                GC.KeepAlive(this);
                return;
            }

            // Whole drawing and current view modes need no pick, so Enter stays enabled.
            status.Enabled = true;
        }

        /// <summary>
        /// ひとつ前のコマンドを呼び出す
        /// </summary>
        public override void OnBack()
        {
            // Going back ends the command; OnEnd then saves the work directory.
            CommandEnd();
        }

        /// <summary>
        /// 図面要素選択変更
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // 選択パネルの表示有無確認
            bool isDorritorPartsOnly = targetPanel == null || targetPanel.IsDorritorPartsOnly;

            // 図面要素選択数の変化を確認
            int selectedRefrigerantEntityCount = selectedRefrigerantEntities.Count;
            // Items from index N onward, where N is the number of accepted systems, are treated as
            // this change's new picks. Each new pick is either accepted as a system or queued for
            // removal from the selection.
            if (selectEntity.Count > selectedRefrigerantEntityCount)
            {
                // 追加選択確認
                var removeIds = new UInt32Collection();

                // Only the tail past the accepted count is inspected, so earlier entries are never
                // re-tested.
                for (int i = selectedRefrigerantEntityCount; i < selectEntity.Count; i++)
                {
                    // Stays false unless the pick was accepted; false entries are removed below.
                    bool isAdded = false;

                    // 図面要素がダミーの場合は通常の選択処理
                    var targetEntity = selectEntity[i].Entity;
                    // A dummy ID skips the conversion, so it lands in removeIds like any other
                    // unaccepted pick.
                    if (!IsDummySelectEntity(targetEntity.ID))
                    {
                        // 追加要素を FacilityEntity に変換
                        var entity = targetEntity as FacilityEntity;

                        // 二重管ルートの場合はプライマリ管に
                        var doubleRouteEntity = entity as SingleLine;
                        if (doubleRouteEntity != null)
                        {
                            // A double route is replaced by its primary route. If that returns
                            // null, nothing is accepted for this pick.
                            entity = doubleRouteEntity.GetDoubleRoute();
                        }

                        if (entity != null)
                        {
                            // 追加された要素が関連する冷媒系統の屋外機／室内機または冷媒ルートがある場合
                            var container = entity.GetContainer();
                            if (container != null)
                            {
                                // The whole refrigerant system reachable from the picked entity is
                                // returned, and it is kept only if it holds an outdoor or indoor
                                // unit.
                                var refrigerantSystemEntities = container.GetRefrigerantSystemEntities(entity, true);

                                // The loop stops at the first outdoor or indoor member, so each
                                // system list is stored once per pick.
                                foreach (DbEntity refrigerantSystemEntity in refrigerantSystemEntities)
                                {
                                    // 屋内外機を含む冷媒系統のみ採用
                                    if (IsOutdoorUnit(refrigerantSystemEntity, true, !isDorritorPartsOnly) ||
                                        IsIndoorUnit(refrigerantSystemEntity, true, !isDorritorPartsOnly))
                                    {
                                        // The system list is added as one entry, and its dummy
                                        // entry is added to the selection to keep the counts
                                        // aligned.
                                        selectedRefrigerantEntities.Add(refrigerantSystemEntities);
                                        AddDummySelectEntity(refrigerantSystemEntities);
                                        isAdded = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // 追加された要素が冷媒系統でない屋外機／室内機の場合
                                if (IsOutdoorUnit(entity, true, !isDorritorPartsOnly) ||
                                    IsIndoorUnit(entity, true, !isDorritorPartsOnly))
                                {
                                    // Without a container, a single outdoor or indoor unit forms
                                    // its own one-member system.
                                    var entities = new DbEntities();
                                    entities.Add(entity);
                                    selectedRefrigerantEntities.Add(entities);
                                    AddDummySelectEntity(entities);
                                    isAdded = true;
                                }
                            }
                        }
                    }

                    // 通常の選択処理
                    if (!isAdded && !removeIds.Contains(targetEntity.ID))
                    {
                        // Each rejected ID is queued once. They are removed together after the
                        // loop, so removing them does not shift the indexes still being read.
                        removeIds.Add(targetEntity.ID);
                    }
                }

                // 通常の選択要素を削除する
                selectEntity.Remove(removeIds);
            }
            else if (selectEntity.Count < selectedRefrigerantEntityCount)
            {
                // 削除選択確認
                for (int i = selectedRefrigerantEntities.Count - 1; i >= 0; i--)
                {
                    // Removal path: a stored system is dropped when none of its entity IDs is
                    // still selected. Walking backward keeps RemoveAt from shifting entries not
                    // yet visited.
                    var refrigerantSystemEntities = selectedRefrigerantEntities[i];
                    bool isRemoved = true;
                    for (int j = 0; j < selectEntity.Count; j++)
                    {
                        if (refrigerantSystemEntities.Contains(selectEntity[j].Entity.ID))
                        {
                            isRemoved = false;
                            break;
                        }
                    }

                    if (isRemoved)
                    {
                        // The system and its dummy entry are removed together, so the selection
                        // count falls in step.
                        selectedRefrigerantEntities.RemoveAt(i);
                        RemoveDummySelectEntity(refrigerantSystemEntities);
                    }
                }
            }

            // 「冷媒の選択」ボタンの制御
            byte valid = (selectedRefrigerantEntities.Count >= 1) ? (byte)1 : (byte)0;
            // The start button follows the same rule as OnEnterStatus: at least one accepted
            // system.
            panel.StartButtonEnabled = (valid != 0);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面要素が選択される前に判定するメソッド
        /// </summary>
        /// <param name="entity">図面要素</param>
        /// <returns>選択可能な場合はtrue</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // 選択パネルの表示有無確認
            bool isDorritorPartsOnly = targetPanel == null || targetPanel.IsDorritorPartsOnly;

            // 除外対象の図面要素判定
            if (IsDummySelectEntity(entity.ID))
            {
                // Dummy entries can never be picked by the user.
                GC.KeepAlive(this);
                return false;
            }

            // 冷媒系統図面要素判定
            var valid = IsRefrigerantSystemEntity(entity, true, true, !isDorritorPartsOnly);

            // The last flag is the opposite of the restricted mode, as in every other unit test in
            // this class.
            return valid;
        }

        // ========================================
        // SelectParts関係
        // ========================================
        /// <summary>
        /// 冷媒選定開始
        /// </summary>
        private void StartSelectParts()
        {
            // The dialog supplies the building name and calculation condition name to SelectParts,
            // which starts the run.
            ShowCalculateDialog(SelectParts);
        }

        /// <summary>
        /// 冷媒選定処理
        /// </summary>
        /// <param name="buildingName">物件名</param>
        /// <param name="calculationConditionName">計算条件名</param>
        /// <returns>起動成功:true 起動失敗:false</returns>
        private bool SelectParts(string buildingName, string calculationConditionName)
        {
            // ディレクトリの作成
            var path = GetTemporaryDirectoryPath();

            // DK-BIMクライアントの呼び出し
            if (CallNorleTiaClient(buildingName, calculationConditionName, path))
            {
                // Order matters. SetWorkDirectory writes an exit marker into any previous folder
                // first, StartWatchDirectory switches to Wait, and SetPanel then swaps the panels
                // for that state.
                SetWorkDirectory(path);
                StartWatchDirectory();
                SetPanel();
                return true;
            }

            // A failed launch removes the new folder, so no half-written input is left behind.
            DeleteDirectory(path);
            return false;
        }

        /// <summary>
        /// DK-BIMクライアントを呼び出す
        /// </summary>
        /// <param name="buildingName">物件名</param>
        /// <param name="calculationConditionName">計算条件名</param>
        /// <param name="path">ファイル出力ディレクトリ</param>
        private bool CallNorleTiaClient(string buildingName, string calculationConditionName, string path)
        {
            // ドキュメントバスの計算用フォルダ
            const string FOLDERNAME_LOADCALCULATOR = "ThermalLoadCalculator";
            // These names build a fixed folder under the user's temp path, shared with the
            // external program.
            const string FOLDERNAME_CIRCULARDESIGN = "Rebro";
            const string FOLDERNAME_OUTPUT = "CircularDesign";
            // Example result: %TEMP%\ThermalLoadCalculator\Rebro\CircularDesign.
            var documentBusPath = System.IO.Path.Combine(
                System.IO.Path.GetTempPath(), FOLDERNAME_LOADCALCULATOR, FOLDERNAME_CIRCULARDESIGN,
                FOLDERNAME_OUTPUT);

            // Any exception from creating folders, writing the JSON or markers, or starting the
            // process goes to the catch and returns false.
            try
            {
                // 入力ファイルフォルダ作成
                if (!System.IO.Directory.Exists(path))
                {
                    // The path comes from GetTemporaryDirectoryPath and may not exist yet.
                    System.IO.Directory.CreateDirectory(path);
                }

                // jsonファイル出力
                const string FILENAME_CIRCULARDESIGN = "CircularDesign.json";
                // The input file is complete before proc_calcS.txt exists. OnStart also treats
                // that marker as the sign that a run has begun.
                SaveJson(System.IO.Path.Combine(path, FILENAME_CIRCULARDESIGN),
                               GetJsonData(buildingName, calculationConditionName));

                // ドキュメントバスの計算用フォルダの作成
                if (!System.IO.Directory.Exists(documentBusPath))
                {
                    System.IO.Directory.CreateDirectory(documentBusPath);
                }
                // The shared folder gets a text file naming the current work directory in UTF-8;
                // each run overwrites it.
                const string FILENAME_WORKDIRECTORY = "RebroOut.txt";
                System.IO.File.WriteAllText(System.IO.Path.Combine(documentBusPath, FILENAME_WORKDIRECTORY),
                                            path, System.Text.Encoding.UTF8);

                // 出力ファイル作成(「CircularDesign.json」作成後)
                const string FILENAME_PROC_CALCS = "proc_calcS.txt";
                // Start marker holding the current local time. Its presence is what OnStart tests.
                System.IO.File.WriteAllText(System.IO.Path.Combine(path, FILENAME_PROC_CALCS),
                                            DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                                            System.Text.Encoding.UTF8);

                // DK-BIMクライアント実行
                var startInfo = new System.Diagnostics.ProcessStartInfo();
                const string FILENAME_EXE = "ThermalLoadCalculator.exe";
                // NorleTiaInstallPath is defined outside this class.
                startInfo.FileName = System.IO.Path.Combine(NorleTiaInstallPath, FILENAME_EXE);
                // The user name and password go inside double quotes, so EscapeArgument must keep
                // quotes and trailing backslashes from ending the value early.
                string fmt = "-e \"{0}\" -p \"{1}\" -t circulardesign";
                startInfo.Arguments = string.Format(fmt, EscapeArgument(User), EscapeArgument(Password));
                // No shell and no window. The process object is not kept and nothing waits for it;
                // completion is found only through the marker files.
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                var dummy = System.Diagnostics.Process.Start(startInfo);

                GC.KeepAlive(this);
                return true;
            }
            catch (Exception e)
            {
                // The exception text is shown to the user, and SelectParts then deletes the
                // folder.
                Application.MessageBox.ShowError(
                    string.Format("DK-BIMクライアントの呼び出しでエラーが発生しました。({0})", e.Message),
                    this.Name);
                GC.KeepAlive(this);
                return false;
            }
        }

        /// <summary>
        /// 二重引用符で囲むコマンドライン引数の値をエスケープする
        /// </summary>
        /// <param name="value">引数の値</param>
        /// <returns>エスケープした値</returns>
        private static string EscapeArgument(string value)
        {
            // Null or empty text is returned as is, and string.Format writes null as nothing,
            // giving "" on the command line.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Each run of backslashes before a quote is doubled and the quote escaped; for example
            // a\"b becomes a\\\"b, so the value parses back to a\"b under the usual Windows
            // argument rules.
            var escaped = System.Text.RegularExpressions.Regex.Replace(value, "(\\\\*)\"", "$1$1\\\"");
            // Trailing backslashes are doubled, so C:\dir\ becomes C:\dir\\ and the closing quote
            // added by the format string stays a closing quote.
            return System.Text.RegularExpressions.Regex.Replace(escaped, "(\\\\+)$", "$1$1");
        }

        /// <summary>
        /// 作業ディレクトリを設定
        /// </summary>
        /// <param name="path">作業ディレクトリ</param>
        private void SetWorkDirectory(string path)
        {
            // A non-empty new path first writes an exit marker into the old folder and resets the
            // field. A null or empty path just replaces the field without writing.
            if (!string.IsNullOrEmpty(path))
            {
                ClearWorkDirectory();
            }

            // After this, OnEnd saves the new value.
            workDirectory = path;
        }

        /// <summary>
        /// 作業ディレクトリをクリア
        /// </summary>
        private void ClearWorkDirectory()
        {
            // Nothing to close when no folder is set.
            if (string.IsNullOrEmpty(workDirectory))
            {
                GC.KeepAlive(this);
                return;
            }

            // 「proc_exit.txt」ファイル出力
            if (System.IO.Directory.Exists(workDirectory))
            {
                // An exit marker makes OnStart start in Begin next time, so a cleared folder is
                // never resumed.
                const string FILENAME_PROC_EXIT = "proc_exit.txt";
                System.IO.File.WriteAllText(System.IO.Path.Combine(workDirectory, FILENAME_PROC_EXIT),
                                        DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                                        System.Text.Encoding.UTF8);
            }

            // 作業ディレクトリの記憶ワークもリセットする
            workDirectory = null;
        }

        /// <summary>
        /// ファイル作成監視開始
        /// </summary>
        private void StartWatchDirectory()
        {
            // 「計算中」に遷移する
            status = CommandStatus.Wait;

            // ファイル存在監視タイマースタート
            timer.Start();

            // Status must be Wait before ticks arrive, because TimerElapsed ignores every other
            // state.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ファイル監視終了
        /// </summary>
        private void EndWatchDirectory()
        {
            // 「計算結果反映中」に遷移する
            status = CommandStatus.Calculated;

            // ファイル存在監視タイマーを停止
            timer.Stop();

            // The timer is stopped right after the success marker is read; SetPanel is called by
            // the caller.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ファイル監視キャンセル
        /// </summary>
        private void CancelWatchDirectory()
        {
            // 「冷媒選択」に遷移する
            status = CommandStatus.Begin;

            // ファイル存在監視タイマーを停止
            timer.Stop();

            // workDirectory is left set. CancelButtonClicked and the timer's failure path call
            // ClearWorkDirectory next, while OnEnd keeps the folder for resuming.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 室情報キャッシュを作成する
        /// </summary>
        private void CreateRoomCache()
        {
            // 室のリストを作成
            rooms = new List<Zone>();
            // All three caches are rebuilt from scratch on each OnStart.
            roomSymbolDictionary = new Dictionary<string, Zone>();
            roomFloorDictionary = new Dictionary<string, List<Zone>>();
            // Only zones whose IsRoom is true are cached.
            foreach (DbEntity entity in Database.get_Entities(typeof(Zone)))
            {
                // キャストに変換できない場合は処理をしない
                var zone = entity as Zone;
                if (zone == null)
                {
                    continue;
                }

                // 室ではない場合は処理をしない
                if (!zone.IsRoom)
                {
                    continue;
                }

                rooms.Add(zone);

                // 室記号でDictionaryに追加
                var symbol = GetRoomSymbol(zone);
                // The first room with a given symbol wins, so with duplicates GetRoom(symbol)
                // returns the local room found first.
                if (!string.IsNullOrEmpty(symbol) && !roomSymbolDictionary.ContainsKey(symbol))
                {
                    roomSymbolDictionary.Add(symbol, zone);
                }

                // 階でDictionaryに追加
                var floor = zone.BaseFloor;
                // Rooms are grouped by BaseFloor, and the list for a floor is created when its
                // first room is met.
                List<Zone> floorRooms = null;
                if (!roomFloorDictionary.TryGetValue(floor, out floorRooms))
                {
                    floorRooms = new List<Zone>();
                    roomFloorDictionary.Add(floor, floorRooms);
                }
                floorRooms.Add(zone);
            }

            // External reference databases come after the local one, so a local room keeps its
            // symbol entry over an external room with the same symbol.
            foreach (ExternalReferenceDatabases.Item externalReferenceDatabase in Database.ExternalReferenceDatabases)
            {
                foreach (DbEntity entity in externalReferenceDatabase.Database.get_Entities(typeof(Zone)))
                {
                    // キャストに変換できない場合は処理をしない
                    var zone = entity as Zone;
                    if (zone == null)
                    {
                        continue;
                    }

                    // 室ではない場合は処理をしない
                    if (!zone.IsRoom)
                    {
                        continue;
                    }

                    rooms.Add(zone);

                    // 室記号でDictionaryに追加
                    var symbol = GetRoomSymbol(zone);
                    // Same first-wins rule for symbols as for local rooms.
                    if (!string.IsNullOrEmpty(symbol) && !roomSymbolDictionary.ContainsKey(symbol))
                    {
                        roomSymbolDictionary.Add(symbol, zone);
                    }

                    // 階でDictionaryに追加
                    var floor = zone.BaseFloor;
                    List<Zone> floorRooms = null;
                    if (!roomFloorDictionary.TryGetValue(floor, out floorRooms))
                    {
                        floorRooms = new List<Zone>();
                        roomFloorDictionary.Add(floor, floorRooms);
                    }
                    floorRooms.Add(zone);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// メーカ製/ユーザ製部材帳票キャッシュから部材を取得する
        /// </summary>
        /// <param name="tree">ツリーアイテムリスト</param>
        /// <param name="partsSheets">部材帳票</param>
        /// <param name="partsSearchDatabase">部材検索帳票</param>
        /// <param name="model">型番</param>
        /// <returns>部材アイテム</returns>
        /// <remarks>部材アイテムが見つからない場合は null を返す</remarks>
        private PartsItem GetPartsItem(
            SpotPartsTree tree, PartsSheets partsSheets, PartsSearchDatabase partsSearchDatabase, string model)
        {
            // null の場合は処理をしない
            if (tree == null)
            {
                // Any missing tree, sheet set, search database or model returns null, which
                // callers treat as "not found in this source".
                return null;
            }
            // null の場合は処理をしない
            if (partsSheets == null)
            {
                return null;
            }
            // null の場合は処理をしない
            if (partsSearchDatabase == null)
            {
                return null;
            }
            // null の場合は処理をしない
            if (string.IsNullOrEmpty(model))
            {
                GC.KeepAlive(this);
                return null;
            }

            // ツリーに含まれる帳票を検索する
            for (int i = 0; i < tree.TreeItemCount; i++)
            {
                // ツリー内の帳票情報
                var item = tree.get_TreeItem(i);

                // 部材検索帳票を作るため部材帳票を取得
                var folder = partsSearchDatabase.FindFolder(item.SheetID, item.FolderID);
                // A folder not yet in the search database is indexed on demand: the search sheet
                // is built from the parts sheet, added, saved when writable, and then looked up
                // again.
                if (folder == null)
                {
                    // A tree item whose sheet is missing is skipped, and the search moves on to
                    // the next item.
                    var sheet = partsSheets.GetPartsSheet(item.SheetID);
                    if (sheet == null)
                    {
                        continue;
                    }

                    // 部材検索帳票の作成
                    var partsSearchSheet = sheet.CreatePartsSearchSheet(Application.PropertyPartsOrder);
                    if (partsSearchSheet == null)
                    {
                        continue;
                    }

                    // キャッシュに追加
                    partsSearchDatabase.Add(partsSearchSheet);

                    // 登録可能な場合は登録する
                    if (!partsSearchDatabase.ReadOnly)
                    {
                        // Saving happens only when the database is not read-only; the sheet is
                        // added in memory either way.
                        partsSearchDatabase.SaveSheet(partsSearchSheet.ID);
                    }

                    // フォルダ情報の再取得
                    folder = partsSearchDatabase.FindFolder(item.SheetID, item.FolderID);
                    // Still no folder after indexing means the folder ID is absent from that
                    // sheet, so this item is skipped.
                    if (folder == null)
                    {
                        continue;
                    }
                }

                // 型番が存在すれば、型番のパーツの情報を取得する
                if (!folder.Hidden)
                {
                    // Hidden folders and hidden items are never matched.
                    foreach (var partsSearchItem in folder)
                    {
                        if (partsSearchItem.Hidden)
                        {
                            continue;
                        }

                        // Exact, case-sensitive comparison; the first match in folder order wins,
                        // and the full item is fetched from the parts sheets.
                        if (partsSearchItem.Model == model)
                        {
                            // not null
                            var partsItem = partsSheets.GetPartsItem(
                                item.SheetID, item.FolderID, partsSearchItem.ID);
                            GC.KeepAlive(this);
                            return partsItem;
                        }
                    }
                }
            }

            // 下位階層のツリー内に部材がある場合は即時リターン
            for (int i = 0; i < tree.Count; i++)
            {
                // Depth first: all items of this node are searched before its children, and
                // children in order, so the shallowest match wins.
                var partsItem = GetPartsItem(tree[i],
                    partsSheets, partsSearchDatabase, model);
                if (partsItem != null)
                {
                    GC.KeepAlive(this);
                    return partsItem;
                }
            }

            // Nothing in this node or its subtrees matched.
            return null;
        }

        /// <summary>
        /// 型番から部材アイテムを取得する
        /// </summary>
        /// <param name="model">型番</param>
        /// <param name="sharing">共有</param>
        /// <returns>部材アイテム</returns>
        /// <remarks>部材アイテムが見つからない場合は null を返す</remarks>
        private PartsItem GetPartsItem(string model, ref bool sharing)
        {
            // null の場合は処理をしない
            PartsItem partsItem = null;
            // An empty model is never looked up and is never cached.
            if (string.IsNullOrEmpty(model))
            {
                sharing = false;
                GC.KeepAlive(this);
                return null;
            }

            // キャッシュがある場合はキャッシュを利用する
            if (partsCacheLocal.TryGetValue(model, out partsItem))
            {
                // A cached null also returns here, so a model every source missed is answered from
                // the cache without searching again.
                sharing = false;
                GC.KeepAlive(this);
                return partsItem;
            }
            // Search order: local cache, shared cache, local maker sheets, shared maker sheets,
            // local user sheets, shared user sheets. The first hit decides the sharing flag.
            if (Application.SharingSettings.EnabledSharingParts &&
                partsCacheSharing.TryGetValue(model, out partsItem))
            {
                sharing = true;
                GC.KeepAlive(this);
                return partsItem;
            }

            // パーツ選定処理実施
            // メーカ製部材選定
            // ローカルメーカ製部材帳票から選定処理
            if ((partsItem = GetPartsItem(Application.SpotPartsTreeMakerLocal.FindTreeByFullName("機器･器具[部材]\\ダイキン工業"),
                            makerPartsSheetsLocal, makerPartsSearchDatabaseLocal, model)) != null)
            {
                // キャッシュに追加
                partsCacheLocal.Add(model, partsItem);

                // Maker sheets are searched under a fixed folder path; user sheets further down
                // are found by top folder name only.
                sharing = false;
                GC.KeepAlive(this);
                return partsItem;
            }

            // 共有メーカ製部材帳票から選定処理
            if (Application.SharingSettings.EnabledSharingParts)
            {
                // Shared sources are searched only when sharing is enabled, matching the fields
                // OnInitialize created.
                if ((partsItem = GetPartsItem(Application.SpotPartsTreeMakerSharing.FindTreeByFullName("機器･器具[部材]\\ダイキン工業"),
                            makerPartsSheetsSharing, makerPartsSearchDatabaseSharing, model)) != null)
                {
                    // キャッシュに追加
                    partsCacheSharing.Add(model, partsItem);

                    sharing = true;
                    GC.KeepAlive(this);
                    return partsItem;
                }
            }

            // ユーザ製部材選定
            // ローカルユーザ製部材帳票から選定処理
            if ((partsItem = GetPartsItem(Application.SpotPartsTreeUserLocal.FindTreeByName("機器･器具[部材]"),
                        userPartsSheetsLocal, userPartsSearchDatabaseLocal, model)) != null)
            {
                // キャッシュに追加
                partsCacheLocal.Add(model, partsItem);

                sharing = false;
                GC.KeepAlive(this);
                return partsItem;
            }

            // 共有ユーザ製部材帳票から選定処理
            if (Application.SharingSettings.EnabledSharingParts)
            {
                // Last source. A hit here is cached as shared.
                if ((partsItem = GetPartsItem(Application.SpotPartsTreeUserSharing.FindTreeByName("機器･器具[部材]"),
                            userPartsSheetsSharing, userPartsSearchDatabaseSharing, model)) != null)
                {
                    // キャッシュに追加
                    partsCacheSharing.Add(model, partsItem);

                    sharing = true;
                    GC.KeepAlive(this);
                    return partsItem;
                }
            }

            // null もキャッシュしておく
            partsCacheLocal.Add(model, null);

            // The miss was stored in the local cache, so later calls return null with sharing
            // false. Dictionary.Add cannot meet a duplicate here, because the local cache lookup
            // above has already missed.
            sharing = false;
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 型番から部材アイテムを取得する
        /// </summary>
        /// <param name="model">型番</param>
        /// <returns>部材アイテム</returns>
        /// <remarks>部材アイテムが見つからない場合は null を返す</remarks>
        private PartsItem GetPartsItem(string model)
        {
            // For callers that do not need to know whether the item came from shared sheets.
            bool dummy = false;
            return GetPartsItem(model, ref dummy);
        }

        /// <summary>
        /// 部材アイテムに配置される図面要素の属性を取得する
        /// </summary>
        /// <param name="partsItem">部材アイテム</param>
        /// <param name="sharing">共有</param>
        /// <returns>部材属性</returns>
        private PartsDatas GetProperties(PartsItem partsItem, bool sharing)
        {
            // Builds the attribute set given to every entity CreatePartsEntities makes for one
            // item. A dummy entity supplies the values that depend on the part's class.
            var partsDatas = new PartsDatas();

            // ダミーの部材を作成
            var dummyEntity = CreateDummyPartsEntity(partsItem) as FacilityEntity;

            // 部材情報を図面要素にまとめる
            {
                // 機器種種別
                var stemName = Application.StemTable.GetLastCategoryNameWithCode(dummyEntity.GetStemCodeNoDivide());
                // Stem category name stored as hidden data.
                partsDatas.SetData("PartsStemCode", stemName, "", PartsDataTypes.Hidden);
                // Only non-empty keys of type Item are copied, together with their value, unit and
                // stem info code.
                foreach (var propertyKey in partsItem.GetPropertyKeys())
                {
                    if (string.IsNullOrEmpty(propertyKey))
                    {
                        continue;
                    }

                    if (partsItem.GetPropertyType(propertyKey) != PartsDataTypes.Item)
                    {
                        continue;
                    }

                    var value = partsItem.GetPropertyValue(propertyKey);
                    var unit = partsItem.GetPropertyUnit(propertyKey);
                    var stemInfoCode = partsItem.GetPropertyStemInfoCode(propertyKey);
                    partsDatas.SetData(propertyKey, value, unit, PartsDataTypes.Item, stemInfoCode);
                }

                // 集合グループ
                partsDatas.SetData("名称", dummyEntity.AggregateMachineName, "", PartsDataTypes.Item);
                // Aggregate name, model and group keys are read from the dummy entity and set
                // after the loop.
                partsDatas.SetData("型番", dummyEntity.AggregateModelNumber, "", PartsDataTypes.Item);
                partsDatas.SetData("AggregateGroupKey", dummyEntity.AggregateGroupKey, "", PartsDataTypes.Private);
                partsDatas.SetData("AggregateGroup1", dummyEntity.AggregateGroup1, "", PartsDataTypes.Private);
                partsDatas.SetData("AggregateGroup2", dummyEntity.AggregateGroup2, "", PartsDataTypes.Private);
                partsDatas.SetData("AggregateGroup3", dummyEntity.AggregateGroup3, "", PartsDataTypes.Private);

                // 照明器具
                if (dummyEntity.AggregateGroupKey == "Luminaire")
                {
                    // Light data is added only when the dummy entity's aggregate key is Luminaire.
                    var lightDistributionData = new PartsDatas();

                    // 配光測光データ
                    var distributionData = dummyEntity.GetLightDistributionData();
                    // Without distribution data only the mounting angle is added for a luminaire.
                    if (distributionData != null)
                    {
                        // 配光測光データキー
                        lightDistributionData.SetData("Lp_Key", distributionData.UniqueKey, "", PartsDataTypes.Private);
                        // 配光略号
                        lightDistributionData.SetData("Lp_H_Name", distributionData.H_Name, "", PartsDataTypes.Private);
                        // 型番(LDT名称)
                        lightDistributionData.SetData("Lp_Name1", distributionData.Name1, "", PartsDataTypes.Private);
                        // ランプ光束
                        lightDistributionData.SetData("Lp_Flux1",
                            distributionData.All_Lmp_Flux1.ToString(),
                            "", PartsDataTypes.Private);
                        // ランプ数
                        lightDistributionData.SetData("Lp_N1",
                            distributionData.All_Lmp_N1.ToString(),
                            "", PartsDataTypes.Private);
                        // 保守率
                        lightDistributionData.SetData("Lp_Maint",
                            distributionData.All_Maint.ToString(),
                            "", PartsDataTypes.Private);
                        // 色温度
                        lightDistributionData.SetData("Lp_Lamp_Color",
                            distributionData.Lamp_Color.ToString(),
                            "", PartsDataTypes.Private);
                        // 全灯消費電力
                        lightDistributionData.SetData("Lp_Wat",
                            distributionData.All_Wat.ToString(),
                            "", PartsDataTypes.Private);
                        // 外形寸法D
                        lightDistributionData.SetData("Lp_Sunpo_D",
                            distributionData.SizeX.ToString(),
                            "", PartsDataTypes.Private);
                        // 外形寸法W
                        lightDistributionData.SetData("Lp_Sunpo_W",
                            distributionData.SizeY.ToString(),
                            "", PartsDataTypes.Private);
                        // 外形寸法H
                        lightDistributionData.SetData("Lp_Sunpo_H",
                            distributionData.SizeZ.ToString(),
                            "", PartsDataTypes.Private);
                        // メーカー
                        lightDistributionData.SetData("Lp_Maker",
                            dummyEntity.GetPropertyValue("Lp_Maker", ""), "", PartsDataTypes.Private);
                        // 保安データ
                        lightDistributionData.SetData("Lp_ProtectData",
                            dummyEntity.GetPropertyValue("Lp_ProtectData", ""), "", PartsDataTypes.Private);

                        // 照明器具利用率
                        var utilizationFactor = distributionData.GetUtilizationFactor();
                        // The utilization factor is written only when the data provides one.
                        if (utilizationFactor != null)
                        {
                            lightDistributionData.SetData("Lp_UtilFactor",
                                utilizationFactor.ToString(),
                                "", PartsDataTypes.Private);
                        }
                    }

                    // 取付角度
                    lightDistributionData.SetData("AttachmentAngle",
                        dummyEntity.GetPropertyValue("AttachmentAngle", ""), "", PartsDataTypes.Private);

                    // 部材帳票から取得した属性データに上乗せする
                    partsDatas.SetDatas(lightDistributionData);
                }
            }

            // The light set is merged onto the sheet attributes.
            GC.KeepAlive(this);
            return partsDatas;
        }

        /// <summary>
        /// エントリティリスト内の図面要素のレイヤーIDを返す
        /// </summary>
        /// <param name="entities">図面要素リスト</param>
        /// <returns>レイヤーID</returns>
        private uint GetLayerID(DbEntities entities)
        {
            // 配管要素のレイヤーを配置先にする
            foreach (DbEntity entity in entities)
            {
                // Returns the layer of the first entity. 0 means an empty list, and
                // CreatePartsEntities then falls back to the parts item's own layer.
                var facilityEntity = entity as FacilityEntity;
                if (entity != null)
                {
                    var layerID = facilityEntity.LayerID;
                    GC.KeepAlive(this);
                    return layerID;
                }
            }

            GC.KeepAlive(this);
            return 0u;
        }

        /// <summary>
        /// 部材アイテムのレイヤーIDを返す
        /// </summary>
        /// <param name="partsItem">部材アイテム</param>
        /// <param name="sharing">部材帳票が共有かどうか</param>
        /// <returns>レイヤーID</returns>
        private uint GetLayerID(PartsItem partsItem, bool sharing)
        {
            // 部材帳票ごとのツリービュー情報を取得
            SpotPartsTreeItem treeItem = null;
            // Four trees, maker or user crossed with shared or local, chosen by the sharing flag
            // and IsMakerParts.
            if (sharing == true)
            {
                if (IsMakerParts(partsItem))
                {
                    treeItem = Application.SpotPartsTreeItemsMakerSharing.FindParts(partsItem.FolderFullID);
                }
                else
                {
                    treeItem = Application.SpotPartsTreeItemsUserSharing.FindParts(partsItem.FolderFullID);
                }
            }
            else
            {
                if (IsMakerParts(partsItem))
                {
                    treeItem = Application.SpotPartsTreeItemsMakerLocal.FindParts(partsItem.FolderFullID);
                }
                else
                {
                    treeItem = Application.SpotPartsTreeItemsUserLocal.FindParts(partsItem.FolderFullID);
                }
            }

            if (treeItem != null)
            {
                // The default layer name comes from the parent of the tree entry for the item's
                // folder.
                var layerName = treeItem.Parent.GetDefaultLayerName();
                var layer = Layers.FindLayer(layerName);
                if (layer != null)
                {
                    GC.KeepAlive(this);
                    return layer.ID;
                }
            }

            // Used when the tree has no entry or the named layer is absent from the drawing.
            return base.GetLayerID("部材");
        }

        /// <summary>
        /// メーカ製部材アイテム判定
        /// </summary>
        /// <param name="partsItem">部材アイテム</param>
        /// <returns>メーカ製部材アイテムの場合はtrue</returns>
        private bool IsMakerParts(PartsItem partsItem)
        {
            // 部材アイテムがnullの場合は処理をしない
            if (partsItem == null)
            {
                // Null counts as user-made, so rows whose model was not found show as non-maker.
                return false;
            }

            // 部材アイテムが "DORRITOR_" で始まるものをメーカ製と判定する
            bool result = partsItem.SheetID.StartsWith("DORRITOR_");

            // Maker parts are recognized only by the fixed prefix of their sheet ID.
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 機器名称取得
        /// </summary>
        /// <param name="entity">搬出機器</param>
        /// <returns>機器名称</returns>
        private string GetProductType(FacilityEntity entity)
        {
            // 『名称』プロパティから取得
            const string TYPE_INFO_NAME = "名称";
            // Returned as stored; null or empty is written to the JSON unchanged.
            var type = entity.GetPropertyValue(TYPE_INFO_NAME);

            GC.KeepAlive(this);
            return type;
        }

        /// <summary>
        /// 型番取得（室外機・室内機）
        /// </summary>
        /// <param name="entity">搬出機器</param>
        /// <returns>型番</returns>
        private string GetProductModel(FacilityEntity entity)
        {
            // 『型番』プロパティから取得
            const string MODEL_INFO_NAME = "型番";
            // Returned unchanged; ApplyResults later shows it as the old model.
            var model = entity.GetPropertyValue(MODEL_INFO_NAME);

            GC.KeepAlive(this);
            return model;
        }

        /// <summary>
        /// システム記号(図面上の「機器定義記号」プロパティ)を作成する
        /// </summary>
        /// <param name="entity">室外機</param>
        /// <param name="index">連番</param>
        /// <returns>システム記号</returns>
        private string GetSystemSymbol(FacilityEntity entity, int index)
        {
            // Uses the unit's parts code when it has one; otherwise the default base text below.
            if (entity != null)
            {
                var partsCode = entity.PartsCode;
                if (!string.IsNullOrEmpty(partsCode))
                {
                    // Symbols are kept to 20 by TrimString.
                    const int SYMBOL_LIMIT = 20;
                    // Index 1 gives the trimmed code itself, so a unique code is written
                    // unchanged.
                    if (index <= 1)
                    {
                        GC.KeepAlive(this);
                        return TrimString(partsCode, SYMBOL_LIMIT);
                    }
                    // For index 2 and higher the overload that also takes the index is used,
                    // giving further candidates for the uniqueness loop in GetJsonDataFrom.
                    return TrimString(partsCode, index, SYMBOL_LIMIT);
                }
            }

            // The default base is always combined with the index, even for index 1.
            const string DEFAULT_PARTS_CODE = "系統";
            return TrimString(DEFAULT_PARTS_CODE, index, 20);
        }

        /// <summary>
        /// 室を取得する
        /// </summary>
        /// <param name="symbol">室記号</param>
        /// <param name="floor">階</param>
        /// <param name="name">室名称</param>
        /// <returns>室、見つからなかった場合はnull</returns>
        private Zone GetRoom(string symbol, string floor, string name)
        {
            // 室記号を条件に検索
            var room = GetRoom(symbol);
            // A symbol match is accepted only when its floor and name also equal the given ones;
            // otherwise the search falls back to floor and name.
            if (room != null && room.BaseFloor == floor && room.ZoneName == name)
            {
                GC.KeepAlive(this);
                return room;
            }

            // 階と室名称を条件に再度検索
            return GetRoom(floor, name);
        }

        /// <summary>
        /// 室を取得する
        /// </summary>
        /// <param name="floor">階</param>
        /// <param name="name">室名称</param>
        /// <returns>室、見つからなかった場合はnull</returns>
        private Zone GetRoom(string floor, string name)
        {
            // nullの場合は処理をしない
            if (string.IsNullOrEmpty(floor))
            {
                // Without a floor there is no list to scan.
                GC.KeepAlive(this);
                return null;
            }

            // 名称がない場合は処理をしない
            if (string.IsNullOrEmpty(name))
            {
                // Without a name nothing can match.
                GC.KeepAlive(this);
                return null;
            }

            // 階を条件に取得する
            List<Zone> rooms = null;
            // Linear scan of the rooms on that floor; the first room with the exact name wins.
            if (roomFloorDictionary.TryGetValue(floor, out rooms))
            {
                foreach (var room in rooms)
                {
                    if (room.ZoneName == name)
                    {
                        GC.KeepAlive(this);
                        return room;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 室を取得する
        /// </summary>
        /// <param name="symbol">室記号</param>
        /// <returns>室、見つからなかった場合はnull</returns>
        private Zone GetRoom(string symbol)
        {
            // nullの場合は処理をしない
            Zone room = null;
            // Empty symbols are never indexed, so they always miss.
            if (string.IsNullOrEmpty(symbol))
            {
                GC.KeepAlive(this);
                return null;
            }

            // "室記号(NORLETIA)"プロパティを条件に取得する
            if (roomSymbolDictionary.TryGetValue(symbol, out room))
            {
                GC.KeepAlive(this);
                return room;
            }

            return null;
        }

        /// <summary>
        /// JSONファイルのroomに出力するUniqueKeyを取得
        /// </summary>
        /// <param name="room">室図面要素</param>
        /// <returns>roomキー</returns>
        private string GetRoomUniqueKey(Zone room)
        {
            // No room gives "", so every room-less unit of one system shares one JSON room record.
            if (room == null)
            {
                return "";
            }

            // External rooms also carry ExternalID, so equal IDs from different databases do not
            // collide; for example ID 15 and ExternalID 3 give "15-3", and a local room 15 gives
            // "15".
            if (room.IsExternal)
            {
                const string DELIMITER = "-";
                var externalKey = room.ID.ToString() + DELIMITER + room.ExternalID;

                GC.KeepAlive(this);
                return externalKey;
            }
            else
            {
                var key = room.ID.ToString();

                GC.KeepAlive(this);
                return key;
            }
        }

        /// <summary>
        /// 室記号を取得する
        /// </summary>
        /// <param name="room">室</param>
        /// <returns>室記号</returns>
        private string GetRoomSymbol(Zone room)
        {
            // nullの場合は処理をしない
            if (room == null)
            {
                // Null here makes callers fall back to GetRoomUniqueKey.
                return null;
            }

            // "室記号(NORLETIA)" プロパティから取得
            const string PROP_NAME = "室記号(NORLETIA)";
            // The symbol is kept as a text custom property in the UnCategorizedKey group, added by
            // AddRoomSymbolCustomProperty and written by UpdateRoom.
            var symbol = room.get_CustomProperty("UnCategorizedKey", PROP_NAME);

            GC.KeepAlive(this);
            return symbol;
        }

        /// <summary>
        /// 室名称を取得する
        /// </summary>
        /// <param name="room">室</param>
        /// <returns>室名称</returns>
        private string GetRoomName(Zone room)
        {
            // nullの場合は処理をしない
            if (room == null)
            {
                // Empty text rather than null for a missing room.
                return "";
            }

            // "室名称"プロパティ から取得
            var name = room.ZoneName;

            GC.KeepAlive(this);
            return name;
        }

        /// <summary>
        /// 室外機から室内機までの最大の配管相当長を取得する
        /// </summary>
        /// <param name="outdoorUnit">屋外機</param>
        /// <returns>配管相当長</returns>
        private double GetMaxEquivalentPipeLength(FacilityEntity outdoorUnit)
        {
            // Only outdoor units have a path to measure; anything else gives 0.
            if (!IsOutdoorUnit(outdoorUnit))
            {
                return 0.0;
            }

            // Depth-first walk of the chained tree rooted at the outdoor unit, without recursion:
            // the stacks hold, for each level above current, the child index taken and the running
            // sum at the moment of descent.
            var current = GetEntityChainTree(outdoorUnit);
            // Sum along the path from the root to current, including current's own value.
            double refLength = 0.0;
            double maxLength = 0.0;
            // Child index used at each level, so climbing back resumes at the next sibling.
            var parentIndexes = new Stack<int>();
            // Sum at each parent when the walk descended; popping it undoes the contribution of
            // the branch just left.
            var lengths = new Stack<double>();
            int index = 0;
            while (current != null)
            {
                // Categories are tested in order and only the first match adds. Pipes add their
                // bend-inclusive length; separators add 1000 with three or more tree children and
                // 500 otherwise; the other kinds use their own value, or the default shown,
                // through GetEquivalentPipeLength.
                if (IsRefrigerantPipe(current.Entity))
                {
                    var pipe = current.Entity as Pipe;
                    if (pipe != null)
                    {
                        refLength += pipe.BendLengthRealLines;
                    }
                }
                else if (IsRefrigerantSeparator(current.Entity))
                {
                    // The count is of tree children, which are downstream branches; a joint with
                    // two branches adds 500.
                    if (current.Children.Count >= 3)
                    {
                        // メインヘッダの場合は1000
                        refLength += 1000.0;
                    }
                    else
                    {
                        // ジョイントの場合は500
                        refLength += 500.0;
                    }
                }
                else if (IsRefrigerantHeader(current.Entity))
                {
                    // セレクタヘッダ
                    refLength += 1000.0;
                }
                else if (IsBsUnitSelector(current.Entity, true, false))
                {
                    // BSユニット
                    refLength += GetEquivalentPipeLength(current.Entity, 10000.0);
                }
                else if (IsBsUnitSelector(current.Entity, false, true))
                {
                    // マルチ冷媒切換ユニット
                    refLength += GetEquivalentPipeLength(current.Entity, 6000.0);
                }
                else if (IsBsUnitHeader(current.Entity))
                {
                    // 給気・排気BSユニットヘッダー
                    refLength += GetEquivalentPipeLength(current.Entity, 10000.0);
                }
                else if (IsMultiRefrigerantControlUnit(current.Entity))
                {
                    // 電動膨張弁ユニット
                    refLength += GetEquivalentPipeLength(current.Entity, 0.0);
                }
                else
                {
                    // 除外要素
                    refLength += GetEquivalentPipeLength(current.Entity, 0.0);
                }

                // The unit's own value is already in refLength when compared. Example: pipe 5000,
                // a two-branch joint +500, then pipe 3000 to unit A and pipe 8000 to unit B, with
                // units adding 0, gives 8500 and 13500; the result is 13500.
                if (IsIndoorUnit(current.Entity))
                {
                    // 室内機到達なら、長さを比較する
                    maxLength = System.Math.Max(refLength, maxLength);
                }

                // No untried child left at this node, so the walk climbs until an ancestor has
                // one.
                if (index >= current.Children.Count)
                {
                    // 親項目へ戻り、未処理の子供を探す
                    bool found = false;
                    while (parentIndexes.Count != 0)
                    {
                        // 親項目へ移動して、次を調べる
                        current = current.Parent;
                        // Resume at the next sibling of the child last taken at that level.
                        index = parentIndexes.Pop() + 1;
                        // Restores the sum at that parent, dropping the branch just finished.
                        refLength = lengths.Pop();
                        if (index < current.Children.Count)
                        {
                            found = true;
                            break;
                        }
                    }

                    // Stacks exhausted: the whole tree is done, including a root with no children.
                    if (!found)
                    {
                        // 未処理の項目がないので終了
                        current = null;
                        continue;
                    }
                }

                // 子供に移動
                current = current.Children[index];
                // Descend: remember the child taken and the sum so far, then start that child's
                // children from index 0.
                parentIndexes.Push(index);
                lengths.Push(refLength);
                index = 0;
            }

            GC.KeepAlive(this);
            return maxLength;
        }

        /// <summary>
        /// 配管相当長を取得する
        /// </summary>
        /// <param name="model">型番</param>
        /// <param name="defaultValue">デフォルト値</param>
        /// <returns>配管相当長</returns>
        private double GetEquivalentPipeLength(string model, double defaultValue)
        {
            // Exact model match only. C and D variants return the same value, and a null or
            // unknown model returns defaultValue.
            switch(model)
            {
                case "BSVP112C":
                    return 4000.0;
                case "BSVP112D":
                    return 4000.0;
                case "BSVP180C":
                    return 4000.0;
                case "BSVP180D":
                    return 4000.0;
                case "BSVP280C":
                    return 6000.0;
                case "BSVP280D":
                    return 6000.0;
                case "BSV4P160C":
                    return 6000.0;
                case "BSV4P160D":
                    return 6000.0;
                case "BSV6P160C":
                    return 6000.0;
                case "BSV6P160D":
                    return 6000.0;
                case "BSV8P160C":
                    return 10000.0;
                case "BSV8P160D":
                    return 10000.0;
                case "BSV10P160C":
                    return 10000.0;
                case "BSV10P160D":
                    return 10000.0;
                case "BSV12P160C":
                    return 10000.0;
                case "BSV12P160D":
                    return 10000.0;
                case "BSV16P160C":
                    return 10000.0;
                case "BSV16P160D":
                    return 10000.0;
                case "BSHA56A":
                    return 4000.0;
                case "BSHA160A":
                    return 4000.0;
                case "BSHA280A":
                    return 6000.0;
            }

            // Used for unlisted models and by callers that pass 0 for parts with no fixed value.
            return defaultValue;
        }

        /// <summary>
        /// 配管相当長を取得する
        /// </summary>
        /// <param name="entity">機器</param>
        /// <param name="defaultValue">デフォルト値</param>
        /// <returns>配管相当長</returns>
        private double GetEquivalentPipeLength(FacilityEntity entity, double defaultValue)
        {
            // Priority: the parameter on a Machine, the same parameter on a UserPart, the model
            // table, then defaultValue.
            const string KEY = "配管相当長(NORLETIA)";

            // 機器なら、DK配管相当長プロパティから取得
            var machine = entity as Machine;
            if (machine != null)
            {
                var valueText = machine.GetParameter(KEY);
                if (!String.IsNullOrEmpty(valueText))
                {
                    var value = StringConvert.ToDouble(valueText);
                    GC.KeepAlive(this);
                    return value;
                }
            }

            // DK配管相当長プロパティあれば、それを参照する
            var userPart = entity as UserPart;
            // Same lookup for user parts.
            if (userPart != null)
            {
                var valueText = userPart.GetParameter(KEY);
                if (!String.IsNullOrEmpty(valueText))
                {
                    var value = StringConvert.ToDouble(valueText);
                    GC.KeepAlive(this);
                    return value;
                }
            }

            {
                // The model is read with GetParameter here, not through the 型番 property value used
                // by GetProductModel.
                var value = GetEquivalentPipeLength(entity.GetParameter("型番"), defaultValue);
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 室外機と最も低い室内機との高低差を取得する
        /// </summary>
        /// <param name="outdoorUnit">屋外機</param>
        /// <param name="refrigerantSystemEntities">屋外機を含む冷媒系統の機器/BSユニット</param>
        /// <returns>高低差〔mm〕</returns>
        private double GetOutdoorIndoorHeightDifference(FacilityEntity outdoorUnit, DbEntities refrigerantSystemEntities)
        {
            // Non-outdoor units have no height difference.
            if (!IsOutdoorUnit(outdoorUnit))
            {
                return 0.0;
            }

            // Starts at infinity so the first indoor unit always sets it; infinity after the loop
            // means none was found.
            double minZ = double.PositiveInfinity;
            foreach (DbEntity item in refrigerantSystemEntities)
            {
                // Only indoor units of the system take part.
                if (!IsIndoorUnit(item))
                {
                    continue;
                }

                var entity = item as FacilityEntity;
                if (entity == null)
                {
                    continue;
                }

                // Compares base point Z values.
                var point = entity.BasePoint;
                if (point.Z < minZ)
                {
                    minZ = entity.BasePoint.Z;
                }
            }

            // No indoor unit in the system gives 0.
            if (double.IsInfinity(minZ))
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            // Example: outdoor unit at Z 30000 and indoor units at 3000 and 9000 give 27000. The
            // result is negative when the outdoor unit sits below the lowest indoor unit.
            var distance = outdoorUnit.BasePoint.Z - minZ;

            GC.KeepAlive(this);
            return distance;
        }

        /// <summary>
        /// 室外機と最も低い室内機との高低差を取得する
        /// </summary>
        /// <param name="outdoorUnit">屋外機</param>
        /// <returns>高低差〔mm〕</returns>
        private double GetOutdoorIndoorHeightDifference(FacilityEntity outdoorUnit)
        {
            if (!IsOutdoorUnit(outdoorUnit))
            {
                return 0.0;
            }

            // コンテナ取得
            var container = outdoorUnit.GetContainer();
            // Without a container there is no system to scan.
            if (container == null)
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            // This overload collects the system itself, passing false where the selection code
            // passes true.
            var distance =
                GetOutdoorIndoorHeightDifference(outdoorUnit,
                    container.GetRefrigerantSystemEntities(outdoorUnit, false));

            GC.KeepAlive(this);
            return distance;
        }

        /// <summary>
        /// JsonDataを取得する
        /// </summary>
        /// <param name="buildingName">物件名</param>
        /// <param name="calculationName">計算条件名</param>
        /// <returns>JsonData</returns>
        private NorleTiaJsonData GetJsonData(string buildingName, string calculationName)
        {
            // Source of units: whole drawing, current view, or the user's selection, tested in
            // that order.
            if (targetPanel.IsDrawing)
            {
                GC.KeepAlive(this);
                return GetJsonDataFromDrawing(buildingName, calculationName);
            }
            else if (targetPanel.IsCurrentView)
            {
                GC.KeepAlive(this);
                return GetJsonDataFromCurrentView(buildingName, calculationName);
            }
            else
            {
                return GetJsonDataFromSelectEntities(buildingName, calculationName);
            }
        }

        /// <summary>
        /// 図面全体のJsonDataを取得する
        /// </summary>
        /// <param name="buildingName">物件名</param>
        /// <param name="calculationName">計算条件名</param>
        /// <returns>JsonData</returns>
        private NorleTiaJsonData GetJsonDataFromDrawing(string buildingName, string calculationName)
        {
            // 選択パネルの表示有無確認
            bool isDorritorPartsOnly = targetPanel == null || targetPanel.IsDorritorPartsOnly;

            // 配置図上の屋外機及び室内機
            var entities = new DbEntities();
            // Every facility entity is tested; the two tests run independently, so an entity is
            // added once per test it passes.
            foreach (DbEntity entity in Database.get_Entities(typeof(FacilityEntity)))
            {
                if (IsOutdoorUnit(entity, true, !isDorritorPartsOnly))
                {
                    // 屋外機の場合
                    entities.Add(entity);
                }

                if (IsIndoorUnit(entity, true, !isDorritorPartsOnly))
                {
                    // 室内機の場合
                    entities.Add(entity);
                }
            }

            GC.KeepAlive(this);
            return GetJsonDataFrom(buildingName, calculationName, entities);
        }

        /// <summary>
        /// 現在の図面情報から屋外機及び室内機のJsonDataを取得する
        /// </summary>
        /// <param name="buildingName">物件名</param>
        /// <param name="calculationName">計算条件名</param>
        /// <returns>JsonData</returns>
        private NorleTiaJsonData GetJsonDataFromCurrentView(string buildingName, string calculationName)
        {
            // 選択パネルの表示有無確認
            bool isDorritorPartsOnly = targetPanel == null || targetPanel.IsDorritorPartsOnly;

            // 表示中の図面のビューポート内の図面要素を検索
            var viewportEntities = FindViewportEntities(CurrentViewport);

            // 配置図上の屋外機及び室内機
            var entities = new DbEntities();
            // Same filtering, limited to entities found in the current viewport.
            foreach (DbEntity item in viewportEntities)
            {
                if (IsOutdoorUnit(item, true, !isDorritorPartsOnly))
                {
                    // 屋外機の場合
                    entities.Add(item);
                }

                if (IsIndoorUnit(item, true, !isDorritorPartsOnly))
                {
                    // 室内機の場合
                    entities.Add(item);
                }
            }

            GC.KeepAlive(this);
            return GetJsonDataFrom(buildingName, calculationName, entities);
        }

        /// <summary>
        /// 選択中の図面要素から屋外機及び室内機のJsonDataを取得する
        /// </summary>
        /// <param name="buildingName">物件名</param>
        /// <param name="calculationName">計算条件名</param>
        /// <returns>JsonData</returns>
        private NorleTiaJsonData GetJsonDataFromSelectEntities(string buildingName, string calculationName)
        {
            // Uses the selection set, which holds the accepted systems' dummy entries and any
            // remaining picks.
            var data = GetJsonDataFrom(buildingName, calculationName, selectEntity.GetEntities());

            GC.KeepAlive(this);
            return data;
        }

        /// <summary>
        /// 指定された図面要素及び、その機器に接続されている機器から室外機情報及び室内機情報を取得する
        /// </summary>
        /// <param name="buildingName">物件名</param>
        /// <param name="calculationName">計算条件名</param>
        /// <param name="entities">対象図面要素</param>
        /// <returns>JsonData</returns>
        private NorleTiaJsonData GetJsonDataFrom(string buildingName, string calculationName, DbEntities entities)
        {
            // 室外機を含まない冷媒系統の室内機の一時キャッシュ
            var norleTiaIndoorUnitCatches = new List<FacilityEntity>();

            // 選択パネルの表示有無確認
            bool isDorritorPartsOnly = targetPanel == null || targetPanel.IsDorritorPartsOnly;

            // Reused for both room passes below.
            NorleTiaIndoorUnitData norleTiaIndoorUnitData = null;

            // The names typed in the calculation dialog go into the Building and Calc objects.
            var output = new NorleTiaJsonData();
            output.Building.Name = buildingName;
            output.Calculation.Name = calculationName;
            // Collects every entity of each processed system, so a later input entity from the
            // same system is skipped and each system yields at most one outdoor record.
            var calculatedEntities = new DbEntities();
            // Shared by real and placeholder systems, so no system symbol repeats in the file;
            // HashSet.Add returns false for a value already present.
            var systemSymbols = new HashSet<string>();
            foreach (DbEntity item in entities)
            {
                // Skips inputs already covered by an earlier system.
                if (calculatedEntities.Contains(item.ID))
                {
                    // 処理済み図面要素はスキップ
                    continue;
                }

                var startEntity = item as FacilityEntity;
                if (startEntity == null)
                {
                    continue;
                }

                // 二重管ルートの場合はプライマリ管に変換
                var doubleRouteEntity = startEntity as SingleLine;
                // A double route stands for its primary route; a null primary is skipped.
                if (doubleRouteEntity != null)
                {
                    startEntity = doubleRouteEntity.GetDoubleRoute();
                }
                if (startEntity == null)
                {
                    continue;
                }

                // コンテナを取得し、そこから関連する冷媒系統の図面要素群を取得
                DbEntities refrigerantSystemEntities = null;
                // The container gives the whole refrigerant system; without one, or with a null
                // result, the entity forms a system of its own.
                var container = startEntity.GetContainer();
                if (container != null)
                {
                    refrigerantSystemEntities =
                        container.GetRefrigerantSystemEntities(startEntity, true);
                }
                if (refrigerantSystemEntities == null)
                {
                    // コンテナが見つからなければ、図面要素自身のみの処理とする
                    refrigerantSystemEntities = new DbEntities();
                    refrigerantSystemEntities.Add(startEntity);
                }

                // 室外機の情報を作成する
                string systemSymbol = null;
                // Only the first outdoor unit met in the system is recorded; the loop ends with
                // break.
                foreach (DbEntity systemEntity in refrigerantSystemEntities)
                {
                    if (!IsOutdoorUnit(systemEntity, true, !isDorritorPartsOnly))
                    {
                        continue;
                    }

                    // The cast holds because the outdoor test above accepted this entity.
                    var entity = (FacilityEntity)systemEntity;
                    var room = GetRoom(entity);

                    // JSONを作成
                    var roomSymbol = GetRoomSymbol(room);
                    // A unit in a room without a symbol uses the room's ID key; a unit outside any
                    // room gets "".
                    if (string.IsNullOrEmpty(roomSymbol))
                    {
                        roomSymbol = GetRoomUniqueKey(room);
                    }
                    // The room's floor takes precedence over the unit's own floor.
                    var roomFloor = entity.BaseFloor;
                    if (room != null)
                    {
                        roomFloor = room.BaseFloor;
                    }

                    // 重複しないシステム記号を作成
                    int index = 1;
                    // Example: two outdoor units whose parts code is AC-1. The first gets AC-1,
                    // and the second's AC-1 is rejected by the set, so index 2 is tried and so on
                    // until a new value is accepted.
                    systemSymbol = GetSystemSymbol(entity, index);
                    while (!systemSymbols.Add(systemSymbol))
                    {
                        systemSymbol = GetSystemSymbol(entity, ++index);
                    }

                    // 室外機情報を登録する
                    var outdoorUnitData = new NorleTiaOutdoorUnitData();
                    outdoorUnitData.Args.SystemSymbol = systemSymbol;
                    outdoorUnitData.Args.Type = GetProductType(entity);
                    outdoorUnitData.Args.Model = GetProductModel(entity);
                    // Longest equivalent length from this outdoor unit to any indoor unit
                    // reachable in its chained tree.
                    outdoorUnitData.Args.EquivalentPipeLength = GetMaxEquivalentPipeLength(entity);
                    // Uses the system already collected instead of asking the container again.
                    outdoorUnitData.Args.OutdoorIndoorHeightDifference =
                        GetOutdoorIndoorHeightDifference(entity, refrigerantSystemEntities);

                    outdoorUnitData.Args.RoomSymbol = roomSymbol;
                    outdoorUnitData.Args.RoomName = room != null ? room.ZoneName : "";
                    outdoorUnitData.Args.Floor = roomFloor;
                    // Converted to the generic form; ApplyResults converts back with ToIfcGUID
                    // before matching.
                    outdoorUnitData.Args.Guid = ToGenericGUID(entity.GUID);

                    output.OutdoorUnits.Add(outdoorUnitData);

                    // 1系統につき室外機は1台のみ登録する
                    break;
                }

                // A null symbol means no outdoor unit was found; this system's indoor units are
                // kept for the second pass.
                if (systemSymbol == null)
                {
                    // 室外機が存在しない場合は、室内機を後でまとめて処理する
                    foreach (DbEntity systemEntity in refrigerantSystemEntities)
                    {
                        if (!IsIndoorUnit(systemEntity, true, !isDorritorPartsOnly))
                        {
                            continue;
                        }

                        norleTiaIndoorUnitCatches.Add((FacilityEntity)systemEntity);
                    }
                }
                else
                {
                    // 室内機キャッシュを作成する
                    var indoorUnitCatches = new Dictionary<string, NorleTiaIndoorUnitData>();
                    // Keyed by room symbol within this system only. Units of one system in one
                    // room share a record, while another system in the same room gets its own
                    // record.
                    foreach (DbEntity systemEntity in refrigerantSystemEntities)
                    {
                        if (!IsIndoorUnit(systemEntity, true, !isDorritorPartsOnly))
                        {
                            continue;
                        }

                        var entity = (FacilityEntity)systemEntity;
                        var room = GetRoom(entity);

                        // JSONを作成
                        var roomSymbol = GetRoomSymbol(room);
                        // Same symbol and floor rules as for the outdoor unit.
                        if (string.IsNullOrEmpty(roomSymbol))
                        {
                            roomSymbol = GetRoomUniqueKey(room);
                        }
                        var roomFloor = entity.BaseFloor;
                        if (room != null)
                        {
                            roomFloor = room.BaseFloor;
                        }

                        norleTiaIndoorUnitData = null;
                        // First unit in a room creates the record; later units in that room only
                        // add their GUID below.
                        if (!indoorUnitCatches.TryGetValue(roomSymbol, out norleTiaIndoorUnitData))
                        {
                            // 室内機情報を登録する
                            norleTiaIndoorUnitData = new NorleTiaIndoorUnitData();
                            norleTiaIndoorUnitData.Args.SystemSymbol = systemSymbol;
                            norleTiaIndoorUnitData.Args.RoomSymbol = roomSymbol;
                            norleTiaIndoorUnitData.Args.RoomName = room != null ? room.ZoneName : "";
                            // Area and heights are divided by 1000 or 1000×1000 and rounded to
                            // three places; 0 when the unit has no room.
                            norleTiaIndoorUnitData.Args.RoomArea = room != null ? Calc.Round(room.SpaceArea / (1000.0 * 1000.0), 3) : 0.0;
                            norleTiaIndoorUnitData.Args.Floor = roomFloor;
                            // GetFloorHeight is called with the floor name, and its result is
                            // divided by 1000 like the other heights.
                            var floorHeight = GetFloorHeight(roomFloor) / 1000.0;
                            norleTiaIndoorUnitData.Args.FloorHeight = Calc.Round(floorHeight, 3);
                            norleTiaIndoorUnitData.Args.CeilingHeight =
                                room != null ? Calc.Round(room.SpaceHeight / 1000.0, 3) : 0.0;
                            norleTiaIndoorUnitData.Args.Type = GetProductType(entity);
                            norleTiaIndoorUnitData.Args.Model = GetProductModel(entity);
                            output.IndoorUnits.Add(norleTiaIndoorUnitData);

                            indoorUnitCatches.Add(roomSymbol, norleTiaIndoorUnitData);
                        }

                        // Each indoor unit appears exactly once, in the record for its room.
                        norleTiaIndoorUnitData.Args.Guids.Add(ToGenericGUID(entity.GUID));
                    }
                }

                // 処理済み図面要素に追加
                calculatedEntities.Add(refrigerantSystemEntities);
            }

            // Second pass over indoor units of systems without an outdoor unit. Units are grouped
            // by room symbol across all such systems; a group joins an existing record with that
            // symbol, or gets a placeholder system.
            if (norleTiaIndoorUnitCatches.Count >= 1)
            {
                // 室内機キャッシュを作成する
                var indoorUnitCatches = new Dictionary<string, NorleTiaIndoorUnitData>();

                // The same room lookup and symbol fallback as in the first pass.
                foreach (var indoorUnit in norleTiaIndoorUnitCatches)
                {
                    var room = GetRoom(indoorUnit);

                    // JSONを作成
                    var roomSymbol = GetRoomSymbol(room);
                    if (string.IsNullOrEmpty(roomSymbol))
                    {
                        roomSymbol = GetRoomUniqueKey(room);
                    }

                    norleTiaIndoorUnitData = null;
                    // Units whose room was seen earlier in this pass reuse that record.
                    if (!indoorUnitCatches.TryGetValue(roomSymbol, out norleTiaIndoorUnitData))
                    {
                        norleTiaIndoorUnitData = null;

                        // 室記号が同じ室内機情報がある場合は、そちらに結果を出力する
                        foreach (var indoorUnitsData in output.IndoorUnits)
                        {
                            // The first record in output with this symbol is reused, which can be
                            // a real system's record, so the unit is reported under that system.
                            if (indoorUnitsData.Args.RoomSymbol == roomSymbol)
                            {
                                norleTiaIndoorUnitData = indoorUnitsData;
                                break;
                            }
                        }

                        // No record anywhere for this room: a placeholder outdoor record and a new
                        // room record are made.
                        if (norleTiaIndoorUnitData == null)
                        {
                            // 該当する室内機情報がない場合は、仮の室外機・室内機情報を作成する

                            // 仮の屋外機情報の作成
                            int index = 2;
                            // Candidates begin with index 1 of the default base and then 2, 3, and
                            // so on, because index++ passes the old value and then increments it.
                            var systemSymbol = GetSystemSymbol(null, 1);
                            while (!systemSymbols.Add(systemSymbol))
                            {
                                systemSymbol = GetSystemSymbol(null, index++);
                            }

                            var roomFloor = indoorUnit.BaseFloor;
                            if (room != null)
                            {
                                roomFloor = room.BaseFloor;
                            }

                            // 室外機情報を登録する
                            var outdoorUnitData = new NorleTiaOutdoorUnitData();
                            // The placeholder has no type, model, length or height difference;
                            // only the symbol, room and floor are set.
                            outdoorUnitData.Args.SystemSymbol = systemSymbol;
                            outdoorUnitData.Args.Type = "";
                            outdoorUnitData.Args.Model = "";
                            outdoorUnitData.Args.EquivalentPipeLength = 0.0;
                            outdoorUnitData.Args.OutdoorIndoorHeightDifference = 0.0;

                            outdoorUnitData.Args.RoomSymbol = roomSymbol;
                            outdoorUnitData.Args.RoomName = room != null ? room.ZoneName : "";
                            outdoorUnitData.Args.Floor = roomFloor;
                            // An empty Guid makes ApplyResults build an empty OldGuids array for
                            // this record.
                            outdoorUnitData.Args.Guid = "";

                            output.OutdoorUnits.Add(outdoorUnitData);

                            // 仮の室内機情報の作成
                            // 室内機情報を登録する
                            norleTiaIndoorUnitData = new NorleTiaIndoorUnitData();
                            norleTiaIndoorUnitData.Args.SystemSymbol = systemSymbol;
                            norleTiaIndoorUnitData.Args.RoomSymbol = roomSymbol;
                            norleTiaIndoorUnitData.Args.RoomName = room != null ? room.ZoneName : "";
                            norleTiaIndoorUnitData.Args.RoomArea =
                                room != null ? Calc.Round(room.SpaceArea / (1000.0 * 1000.0), 3) : 0.0;
                            norleTiaIndoorUnitData.Args.Floor = roomFloor;
                            var floorHeight = GetFloorHeight(roomFloor) / 1000.0;
                            norleTiaIndoorUnitData.Args.FloorHeight = Calc.Round(floorHeight, 3);
                            norleTiaIndoorUnitData.Args.CeilingHeight =
                                room != null ? Calc.Round(room.SpaceHeight / 1000.0, 3) : 0.0;
                            norleTiaIndoorUnitData.Args.Type = GetProductType(indoorUnit);
                            norleTiaIndoorUnitData.Args.Model = GetProductModel(indoorUnit);
                            output.IndoorUnits.Add(norleTiaIndoorUnitData);
                        }

                        // Added whether reused or new, so later units in the same room skip the
                        // search over output.
                        indoorUnitCatches.Add(roomSymbol, norleTiaIndoorUnitData);
                    }

                    // Every deferred unit adds its GUID to exactly one record.
                    norleTiaIndoorUnitData.Args.Guids.Add(ToGenericGUID(indoorUnit.GUID));
                }
            }

            GC.KeepAlive(this);
            return output;
        }

        /// <summary>
        /// 選定結果の読み込み、及び表示
        /// </summary>
        /// <param name="infos">屋外機・室内機情報</param>
        /// <param name="reconnect">ルート再接続しない場合はfalse、再接続する場合はtrue</param>
        private void ApplyResults(SelectPartsInfo[] infos, bool reconnect)
        {
            // Holds the entity found for each new GUID inside the matching loop.
            DbEntity oldEntity = null;

            // 選定結果を適用開始
            Application.ProgressBar.Start(false, "選定結果の反映", 0, 100, 1, 100);

            // 室情報に"室記号"プロパティを追加する
            if (!ContainsRoomSymbolCustomProperty())
            {
                // UpdateRoom writes the room symbol property, so the property definition must
                // exist and target rooms first.
                AddRoomSymbolCustomProperty();
            }
            Application.ProgressBar.Set(5);

            // 適用対象となるGUIDを抽出する
            var ifcGUIDs = new HashSet<string>();
            // Only old GUIDs are collected. A new GUID that matches no old GUID cannot be found
            // and adds to the count of units to create instead.
            for (int i = 0; i < infos.Length; i++)
            {
                // 変換前のguid(適用対象図面要素)
                for (int j = 0; j < infos[i].OldGuids.Length; j++)
                {
                    // GUIDs in the file are in the generic form; drawing entities use the IFC
                    // form.
                    ifcGUIDs.Add(ToIfcGUID(infos[i].OldGuids[j]));
                }
            }

            // 適用対象となるGUIDのみキャッシュする
            var guidCaches = new Dictionary<string, DbEntity>();
            // Only Machine and UserPart entities are scanned, so other kinds are never swapped or
            // deleted.
            var entityType = new Type[]
            {
                typeof(Machine),
                typeof(UserPart)
            };
            foreach (DbEntity entity in Database.get_Entities(entityType, null))
            {
                if (ifcGUIDs.Contains(entity.GUID))
                {
                    guidCaches.Add(entity.GUID, entity);
                }
            }

            // Progress: 5 after the property check, 20 after the cache, and the remaining 80
            // spread over rows.
            Application.ProgressBar.Set(20);

            // 各室内機、室外機情報ごとに書き込みを行う
            for (int i = 0; i < infos.Length; i++)
            {
                // Reset for each row; set by the lookup below.
                bool sharing = false;
                // A row whose new model has no parts item is skipped, with nothing swapped, added
                // or deleted.
                var newPartsItem = GetPartsItem(infos[i].NewModel, ref sharing);
                if (newPartsItem != null)
                {
                    // 室記号で部屋情報を取得する
                    // 見つからない場合は階と室名称で部屋情報を取得する
                    var room = GetRoom(infos[i].NorleTiaRoomSymbol, infos[i].Floor, infos[i].Room);
                    // A row without a room is skipped too, because new units need a room to be
                    // placed in.
                    if (room != null)
                    {
                        // 変更後
                        var newGuids = new DbEntities();
                        // Existing entities whose GUID is among the new GUIDs are kept and swapped
                        // to the new model.
                        for (int j = 0; j < infos[i].NewGuids.Length; j++)
                        {
                            if (string.IsNullOrEmpty(infos[i].NewGuids[j]))
                            {
                                continue;
                            }

                            oldEntity = null;
                            if (guidCaches.TryGetValue(ToIfcGUID(infos[i].NewGuids[j]), out oldEntity))
                            {
                                newGuids.Add(oldEntity);
                            }
                        }

                        // 変更前(変更後及び見つからなかった変更前以外)
                        var oldGuids = new DbEntities();
                        // Old entities found but absent from the new list are deleted below; old
                        // GUIDs with no entity are ignored.
                        for (int j = 0; j < infos[i].OldGuids.Length; j++)
                        {
                            if (string.IsNullOrEmpty(infos[i].OldGuids[j]))
                            {
                                continue;
                            }

                            DbEntity tmpOldEntity = null;
                            if (guidCaches.TryGetValue(ToIfcGUID(infos[i].OldGuids[j]), out tmpOldEntity) &&
                                !newGuids.Contains(tmpOldEntity.ID))
                            {
                                oldGuids.Add(tmpOldEntity);
                            }
                        }

                        // 室に関する情報
                        UpdateRoom(room, infos[i].NorleTiaRoomSymbol);

                        // パーツのプロパティを更新する
                        SetDrawingPartsCache(newPartsItem, sharing);
                        // SetDrawingPartsCache runs first so revision sheets and light data are
                        // cached before the swap uses them.
                        var changedEntities = ChangePartsEntities(newGuids, newPartsItem, sharing);

                        // 新規図面要素を作成して、数量を合わせる
                        var matrix = GetMatrix(changedEntities);
                        // Matrix and layer come from the first swapped entity; with none, identity
                        // and the item's own layer are used.
                        uint layerID = GetLayerID(changedEntities);
                        // Example: NewGuids ["g1","g2",""] with only g1 found gives 3 - 1 = 2 new
                        // units; an empty entry counts toward the length though it never matches.
                        int addCount = infos[i].NewGuids.Length - newGuids.Count;
                        // New units are placed at the heights and spots that GetBasePoints
                        // computes for the room.
                        var addEntities = CreatePartsEntities(
                            room, newPartsItem, sharing, matrix, infos[i].InstallationHeight, layerID, addCount);

                        // 残った古い図面要素は削除する
                        DeletePartsEntities(oldGuids, reconnect);

                        // 室外機の場合はシステム記号を部材定義記号に設定する
                        if (infos[i].IsOutdoorUnit)
                        {
                            // Only outdoor rows set the system symbol, and UpdatePartsCode keeps
                            // any code already present.
                            UpdatePartsCode(changedEntities, infos[i].NorleTiaSystemSymbol);
                        }

                        // ルートのつなぎ替えが必要ならつなぐ
                        if (reconnect)
                        {
                            // Swapped units act as samples for routing to the new ones, so
                            // reconnection needs at least one swapped unit.
                            ConnectRoute(changedEntities, addEntities);
                        }

                        // Integer arithmetic; with 4 rows the bar shows 40, 60, 80 and 100.
                        // Skipped rows leave it unchanged.
                        Application.ProgressBar.Set(((i + 1) * 80) / infos.Length + 20);
                    }
                }
            }

            // 更新した図面要素を反映する
            FlushUpdateEntities();

            // 選定結果を適用終了
            Application.ProgressBar.End();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 選定結果の読み込み、及び表示
        /// </summary>
        /// <returns>反映処理実施:true 反映処理未実施:false</returns>
        private bool ApplyResults()
        {
            // 選定結果を読み込み開始
            Application.ProgressBar.Start(false, "選定結果の読み込み", 0, 100, 1, 100);

            // 計算結果のデータ読み込み
            NorleTiaJsonData jsonData = LoadJson(System.IO.Path.Combine(workDirectory, "CircularDesign_NORLETIA.json"));

            // 反映結果情報作成
            var roomCategory = this.ZoneSettingWithExternal.GetRoomCategory();
            // The capacity is the total record count and serves as the progress denominator below.
            var infos = new List<SelectPartsInfo>(jsonData.OutdoorUnits.Count + jsonData.IndoorUnits.Count);

            // Progress: 10 after loading, then up to 100 across the records.
            Application.ProgressBar.Set(10);

            // 室外機情報の作成
            foreach (var outdoorUnit in jsonData.OutdoorUnits)
            {
                // Records without a system symbol are not offered in the dialog.
                if (string.IsNullOrEmpty(outdoorUnit.Result.SystemSymbol))
                {
                    continue;
                }

                // The lookup fills the parts caches, so apply time mostly hits the cache.
                var partsItem = GetPartsItem(outdoorUnit.Result.Model);
                // Room by symbol first, then by floor and name from the result.
                var room = GetRoom(outdoorUnit.Result.RoomSymbol);
                if (room == null)
                {
                    // 室記号から室が見つからない場合は階と室名称から探す
                    room = GetRoom(outdoorUnit.Result.Floor, outdoorUnit.Result.RoomName);
                }

                // Floor and Room hold the drawing room's values, or stay empty when no room is
                // found.
                string resultFloor = "";
                string resultRoom = "";
                if (room != null)
                {
                    resultFloor = room.BaseFloor;
                    resultRoom = room.ZoneName;
                }
                else if (roomCategory != null && roomCategory.Contains(outdoorUnit.Result.RoomName))
                {
                    // Without a matched room, a name in the room category list is still kept so
                    // the user can pick the room in the dialog; the floor stays empty.
                    resultRoom = outdoorUnit.Result.RoomName;
                }

                var info = new SelectPartsInfo();
                info.NorleTiaSystemSymbol = outdoorUnit.Result.SystemSymbol;
                info.NorleTiaFloor = outdoorUnit.Result.Floor;
                info.NorleTiaRoomName = outdoorUnit.Result.RoomName;
                info.NorleTiaRoomSymbol = outdoorUnit.Result.RoomSymbol;
                info.Floor = resultFloor;
                info.Room = resultRoom;
                // The old model comes from the input half that was written before the run.
                info.OldModel = outdoorUnit.Args.Model;
                info.NewModel = outdoorUnit.Result.Model;
                info.InstallationHeight = outdoorUnit.Result.InstallationHeight;
                // ExistsParts is true exactly when a parts item was found.
                byte boolExistsParts = partsItem == null ? (byte)0 : (byte)1;
                info.ExistsParts = boolExistsParts != 0;
                info.IsMakerParts = IsMakerParts(partsItem);
                info.IsOutdoorUnit = true;
                // Empty text gives an empty array, so placeholder systems have nothing to swap or
                // delete.
                info.OldGuids = string.IsNullOrEmpty(outdoorUnit.Args.Guid) ? new string[] {} : new string[] { outdoorUnit.Args.Guid };
                info.NewGuids = string.IsNullOrEmpty(outdoorUnit.Result.Guid) ? new string[] {} : new string[] { outdoorUnit.Result.Guid };
                infos.Add(info);

                // Example: 10 records in total, after 5 added the bar shows 5*90/10+10 = 55.
                Application.ProgressBar.Set((infos.Count * 90) / infos.Capacity + 10);
            }

            // 室内機データ作成
            foreach (var indoorUnit in jsonData.IndoorUnits)
            {
                // Room records need both symbols; the room symbol is what finds the room again.
                if (string.IsNullOrEmpty(indoorUnit.Result.SystemSymbol) || string.IsNullOrEmpty(indoorUnit.Result.RoomSymbol))
                {
                    continue;
                }

                // Same lookup and room rules as for outdoor units.
                var partsItem = GetPartsItem(indoorUnit.Result.Model);
                var room = GetRoom(indoorUnit.Result.RoomSymbol);
                if (room == null)
                {
                    // 室記号から室が見つからない場合は階と室名称から探す
                    room = GetRoom(indoorUnit.Result.Floor, indoorUnit.Result.RoomName);
                }

                string resultFloor = "";
                string resultRoom = "";
                if (room != null)
                {
                    resultFloor = room.BaseFloor;
                    resultRoom = room.ZoneName;
                }
                else if (roomCategory != null && roomCategory.Contains(indoorUnit.Result.RoomName))
                {
                    resultRoom = indoorUnit.Result.RoomName;
                }

                var info = new SelectPartsInfo();
                info.NorleTiaSystemSymbol = indoorUnit.Result.SystemSymbol;
                info.NorleTiaFloor = indoorUnit.Result.Floor;
                info.NorleTiaRoomName = indoorUnit.Result.RoomName;
                info.NorleTiaRoomSymbol = indoorUnit.Result.RoomSymbol;
                info.Floor = resultFloor;
                info.Room = resultRoom;
                info.OldModel = indoorUnit.Args.Model;
                info.NewModel = indoorUnit.Result.Model;
                info.InstallationHeight = indoorUnit.Result.InstallationHeight;
                byte boolExistsParts2 = partsItem == null ? (byte)0 : (byte)1;
                info.ExistsParts = boolExistsParts2 != 0;
                info.IsMakerParts = IsMakerParts(partsItem);
                info.IsOutdoorUnit = false;
                // Every indoor unit of the room record becomes an old GUID for the row.
                info.OldGuids = indoorUnit.Args.Guids.ToArray();
                info.NewGuids = indoorUnit.Result.Guids.ToArray();
                infos.Add(info);

                // The same progress formula, continuing after the outdoor records.
                Application.ProgressBar.Set((infos.Count * 90) / infos.Capacity + 10);
            }

            // 選定結果を読み込み終了
            Application.ProgressBar.End();

            // 選定結果ダイアログ作成
            var dialog = new NorleTiaSelectPartsDialog(this.FloorHeightSetting, this.ZoneSettingWithExternal);
            // The dialog gets the cached rooms so the user can assign or change the room of a row.
            dialog.SetRoomEntities(rooms);
            // GetSelectPartsInfos returns the rows as edited in the dialog, and those are what get
            // applied.
            dialog.SetSelectPartsInfos(infos.ToArray());

            // 反映処理
            if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
            {
                // The dialog's reconnect choice also decides whether DeletePartsEntities removes
                // routes attached to deleted units.
                ApplyResults(dialog.GetSelectPartsInfos(), dialog.ReconnectRoute);
                GC.KeepAlive(this);
                return true;
            }

            // A cancelled dialog keeps the Calculated state and the folder, so the user can apply
            // later.
            GC.KeepAlive(this);
            return false;
        }

        // ********************************************************
        // 部材差し替えメソッド関係
        // ********************************************************
        /// <summary>
        /// 室の「室記号」を更新する
        /// </summary>
        /// <param name="room">室</param>
        /// <param name="symbol">室記号</param>
        private void UpdateRoom(Zone room, string symbol)
        {
            // External rooms are not written.
            if (room.IsExternal)
            {
                GC.KeepAlive(this);
                return;
            }

            const string PROP_NAME = "室記号(NORLETIA)";
            // Stores the symbol from the result file, so later runs and GetRoom(symbol) can find
            // this room by it.
            room.set_CustomProperty("UnCategorizedKey", PROP_NAME, symbol);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 部材アイテムリスト内の部材を差替える
        /// </summary>
        /// <param name="entities">図面要素リスト</param>
        /// <param name="partsItem">部材アイテム</param>
        /// <param name="sharing">共有</param>
        /// <returns>差し替えたリスト</returns>
        private DbEntities ChangePartsEntities(DbEntities entities, PartsItem partsItem, bool sharing)
        {
            // Returns the swapped and already-matching entities together; an empty input gives an
            // empty list.
            var changedEntities = new DbEntities();

            // 入力が空の場合は処理をしない
            if (entities.Count == 0)
            {
                // Nothing to swap.
                GC.KeepAlive(this);
                return changedEntities;
            }

            // 差し替え済みの部材とこれから差し替える部材に分ける
            var newPartsEntities = new DbEntities();
            foreach (DbEntity entity in entities)
            {
                // Entities already on this part and revision are kept untouched and counted as
                // changed.
                var partsEntity = entity as FacilityEntity;
                if (entity == null)
                {
                    continue;
                }

                // Both the parts ID and the sheet revision must match for an entity to be left as
                // is.
                if (partsEntity.PartsID.IsEqual(partsItem.PartsID) &&
                    partsEntity.PartsRevisionID == partsItem.SheetRevisionID)
                {
                    // すでに差し替え済みの部材
                    changedEntities.Add(partsEntity);
                }
                else
                {
                    // これから差し替える部材
                    newPartsEntities.Add(partsEntity);
                }
            }

            // Everything already matched, so ChangeParts is not called.
            if (newPartsEntities.Count == 0)
            {
                GC.KeepAlive(this);
                return changedEntities;
            }

            // 部材を差し替える
            var generateArg = new GeneratePartsArg(partsItem);
            // Every reset flag is on, so names, model, design symbol, attributes, sizes,
            // subscripts and revision all come from the new item.
            var changePartsArg = new ChangePartsArg();
            changePartsArg.IsClearDesignSymbol = true;
            changePartsArg.IsResetName = true;
            changePartsArg.IsResetTypeNumber = true;
            changePartsArg.IsResetPartsInformation = true;
            changePartsArg.IsResetElectricAttribute = true;
            changePartsArg.IsResetIllumination = true;
            changePartsArg.IsResetAggregate = true;
            changePartsArg.IsResetParametric = true;
            changePartsArg.IsResetChainedSize = true;
            changePartsArg.IsResetSymbolSubScript = true;
            changePartsArg.IsResetSymbolRatio = true;
            changePartsArg.IsResetRevisionID = true;
            // ChangeParts returns the swapped entities, which are added after the untouched ones.
            var overPartsEntities = ChangeParts(
                false, newPartsEntities, changePartsArg, generateArg);
            changedEntities.Add(overPartsEntities);

            GC.KeepAlive(this);
            return changedEntities;
        }

        /// <summary>
        /// 配置部材アイテムリスト内の部材を作成する
        /// </summary>
        /// <param name="room">配置室</param>
        /// <param name="partsItem">部材アイテム</param>
        /// <param name="sharing">共有</param>
        /// <param name="matrix">描画平面</param>
        /// <param name="installationHeight">据付高さ種別</param>
        /// <param name="layerID">レイヤーID</param>
        /// <param name="count">作成数</param>
        /// <returns>部材アイテムリスト</returns>
        private DbEntities CreatePartsEntities(Zone room, PartsItem partsItem, bool sharing, Matrix matrix,
                                               InstallationHeight installationHeight, uint layerID, int count)
        {
            // 数量0以下の場合は処理をしない
            if (count <= 0)
            {
                // No new units needed.
                return new DbEntities();
            }

            // パーツを作成する
            var properties = GetProperties(partsItem, sharing);

            // 配置基準点を取得
            var floor = room.BaseFloor;
            // New units take the room's floor; GetBasePoints returns count points for a non-null
            // room.
            var points = GetBasePoints(room, installationHeight, count);

            // レイヤーを取得
            uint usedLayerID = (layerID != 0) ? layerID : GetLayerID(partsItem, sharing);

            // 新規図面要素リストを作る
            var entities = new DbEntities();
            // A layer ID of 0 means no swapped unit gave a layer, so the item's default layer is
            // looked up.
            for (int i = 0; i < points.Count; i++)
            {
                var basePoint = points[i];
                // The attribute set from GetProperties is shared by every new unit of this item.
                entities.Add(CreateEntity(partsItem, basePoint, matrix, floor, usedLayerID, properties));
            }

            GC.KeepAlive(this);
            return entities;
        }

        /// <summary>
        /// 室内に部材を並べる基準点を取得する
        /// </summary>
        /// <param name="room">室</param>
        /// <param name="installationHeight">据付高さ種別（床据えは室の床面、天井設置・天井裏吊りは天井面の高さ）</param>
        /// <param name="count">作成数</param>
        /// <returns>室の外形の長い方向に等間隔に並べた基準点。室の外に出る点は室の中心にする</returns>
        private List<Point> GetBasePoints(Zone room, InstallationHeight installationHeight, int count)
        {
            // Spreads count points evenly along the longer side of the room's outline box.
            var points = new List<Point>();
            // No room or no count gives no points.
            if (room == null || count <= 0)
            {
                return points;
            }

            // Ceiling types use the upper base point Z; floor and unknown types use the lower one.
            var z = (installationHeight == InstallationHeight.Ceiling || installationHeight == InstallationHeight.AboveCeiling)
                ? room.BasePointOfUpper.Z : room.BasePointOfLower.Z;
            // The box starts at the center, so it is never empty even if the outline has no
            // points.
            var center = room.CenterPointOfLower;

            double minX = center.X, maxX = center.X, minY = center.Y, maxY = center.Y;
            // The box is widened to take in every outline point.
            var edges = room.GetPoints();
            if (edges != null)
            {
                foreach (Point edge in edges)
                {
                    minX = System.Math.Min(minX, edge.X);
                    maxX = System.Math.Max(maxX, edge.X);
                    minY = System.Math.Min(minY, edge.Y);
                    maxY = System.Math.Max(maxY, edge.Y);
                }
            }
            var midX = (minX + maxX) / 2.0;
            var midY = (minY + maxY) / 2.0;
            // Along X when the box is at least as wide as deep; a square room also goes along X.
            bool alongX = (maxX - minX) >= (maxY - minY);
            for (int i = 0; i < count; i++)
            {
                // Example: count 3 gives t = 0.25, 0.5 and 0.75; for a box X 0..8000, Y 0..4000
                // the points are at X 2000, 4000 and 6000 on Y 2000.
                var t = (i + 1.0) / (count + 1.0);
                var point = alongX
                    ? new Point(minX + (maxX - minX) * t, midY, z)
                    : new Point(midX, minY + (maxY - minY) * t, z);
                // The inside test is done at floor Z; a point outside the room, as in an L-shaped
                // room, moves to the center, so several points can share that spot.
                if (!room.IsInSidePoint(new Point(point.X, point.Y, room.BasePointOfLower.Z)))
                {
                    point = new Point(center.X, center.Y, z);
                }
                points.Add(point);
            }

            GC.KeepAlive(this);
            return points;
        }

        /// <summary>
        /// 部材アイテムリスト内の部材を削除する
        /// </summary>
        /// <param name="entities">図面要素リスト</param>
        /// <param name="deleteRoute">接続されているルートを削除する</param>
        private void DeletePartsEntities(DbEntities entities, bool deleteRoute)
        {
            // All deletions are collected first and done in one DeleteEntities call.
            var deleteEntities = new DbEntities();
            foreach (DbEntity entity in entities)
            {
                // The unit itself is always deleted; the routes only when deleteRoute is true.
                deleteEntities.Add(entity);

                if (!deleteRoute)
                {
                    continue;
                }

                // Route removal needs a facility entity that has a container.
                var partsEntity = entity as FacilityEntity;
                if (partsEntity == null)
                {
                    continue;
                }

                // コンテナがnullなら無視
                var container = partsEntity.GetContainer();
                if (container == null)
                {
                    continue;
                }

                // chainItemsリスト
                foreach (var chainItem in partsEntity.ChainedItems.Values)
                {
                    // Ports with ConnectEnd set are free ends; only connected ports lead to
                    // routes.
                    if (chainItem.ConnectEnd)
                    {
                        continue;
                    }

                    FacilityEntity endEntity = null;
                    // The unbranched run from that port is deleted, up to the first branch or
                    // device.
                    var unbranchedEntities = container.GetUnbranchedEntities(partsEntity, chainItem.No, ref endEntity);
                    for (int j = 0; j < unbranchedEntities.Count; j++)
                    {
                        deleteEntities.Add(unbranchedEntities[j]);
                    }
                }
            }

            // Duplicates across runs depend on DbEntities handling repeats.
            DeleteEntities(deleteEntities);
        }

        /// <summary>
        /// 室外機図面要素の部材定義記号(図面上の「機器定義記号」プロパティに相当)を更新する
        /// </summary>
        /// <param name="entities">図面要素リスト</param>
        /// <param name="partsCode">部材定義記号</param>
        private void UpdatePartsCode(DbEntities entities, string partsCode)
        {
            foreach (DbEntity entity in entities)
            {
                var partsEntity = entity as FacilityEntity;
                if (partsEntity == null)
                {
                    continue;
                }

                // 入力なしなら部材定義記号をつける
                if (string.IsNullOrEmpty(partsEntity.PartsCode))
                {
                    // An existing parts code is kept; only empty ones receive the system symbol.
                    partsEntity.PartsCode = partsCode;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 機器図面要素とルートを接続する
        /// </summary>
        /// <param name="sampleEntities">接続元となる部材アイテム図面要素リスト</param>
        /// <param name="connectEntities">接続する機器図面要素リスト</param>
        private void ConnectRoute(DbEntities sampleEntities, DbEntities connectEntities)
        {
            // リストが空の場合は処理をしない
            if (sampleEntities.Count == 0)
            {
                // Without sample units there are no existing routes to follow.
                GC.KeepAlive(this);
                return;
            }
            if (connectEntities.Count == 0)
            {
                // Nothing new to connect.
                GC.KeepAlive(this);
                return;
            }

            // ルートを新規作成する部材アイテム図面要素
            var newEntities = connectEntities.OfType<FacilityEntity>().ToArray();

            // ポート番号ごとにルート情報を取得してつなげていく
            var portNos = GetPortNoArray(connectEntities);
            // Port numbers come from the first new unit only; every new unit shares the same item
            // and so the same ports.
            for (int i = 0; i < portNos.Length; i++)
            {
                // Each port is handled in turn, using the routes that the sample units reach from
                // the same port number.
                short portNo = portNos[i];

                // ルートのつなぎ替え情報を取得する
                var routeConnectInfo = GetConnectInfo(sampleEntities, (uint)portNo);

                // Index into the new units; it carries over across BS units so each new unit gets
                // at most one free port.
                int j = 0;
                // With BS units, free ports on existing unit headers are used first, then copies
                // of a sample unit are placed.
                if (routeConnectInfo.BsUnits.Count >= 1)
                {
                    // BSユニットがある場合
                    foreach (DbEntity item in routeConnectInfo.BsUnits)
                    {
                        // Only unit headers are used in this first pass; selectors are used only
                        // as copy samples.
                        if (!IsBsUnitHeader(item, true, false))
                        {
                            continue;
                        }
                        var bsUnitHeader = item as FacilityEntity;
                        if (bsUnitHeader == null)
                        {
                            continue;
                        }

                        // ユニットヘッダーの下流の冷媒ポートを取得する
                        var portNoArray =
                            GetDownStreamRefrigerantPortNoArray(bsUnitHeader, true);
                        // A header with no free refrigerant port is skipped.
                        if (portNoArray.Length == 0)
                        {
                            continue;
                        }

                        // ルートを作る
                        for (int k = 0;
                        k < portNoArray.Length &&
                        j < newEntities.Length; k++, j++)
                        {
                            // New units are given free ports in order until either runs out.
                            var newDownStreamPortNo = portNoArray[k];
                            var newEntity = newEntities[j];
                            CreateRoute(newEntity, portNo, bsUnitHeader,
                                        newDownStreamPortNo, routeConnectInfo.DefaultAttributeCopyTargetID);
                        }
                    }

                    // More new units than free ports remain.
                    if (j < newEntities.Length)
                    {
                        // ポートが足りない場合は、既存のBSユニットを複製して配置し、ルートを接続する
                        FacilityEntity sampleBsUnit = null;
                        // A selector is preferred as the sample; a header is kept only if no
                        // selector appears.
                        foreach (DbEntity item in routeConnectInfo.BsUnits)
                        {
                            if (IsBsUnitSelector(item, true, false))
                            {
                                sampleBsUnit = item as FacilityEntity;
                                break;
                            }
                            else if (IsBsUnitHeader(item, true, false) && sampleBsUnit == null)
                            {
                                sampleBsUnit = item as FacilityEntity;
                            }
                        }

                        // Without any sample unit the remaining new units are left unconnected.
                        if (sampleBsUnit != null)
                        {
                            // 既存の部材とBSユニットの位置関係を取得する
                            var excuteOffset = GetOffset(sampleEntities, sampleBsUnit);

                            // Unit being filled, its free downstream ports, and the next port to
                            // use.
                            FacilityEntity currentEntity = null;
                            short[] downStreamRefrigerantPortNos = null;
                            int singleBsUnitHeaderDownStreamIndex = 0;
                            // Each pass either places a new unit or connects one new unit to the
                            // next free port.
                            while (j < newEntities.Length)
                            {
                                // BSユニットが未作成の場合又は空きポートがない場合
                                if (currentEntity == null ||
                                    singleBsUnitHeaderDownStreamIndex >= downStreamRefrigerantPortNos.Length)
                                {
                                    // BSユニット作成
                                    var newPartsItem = sampleBsUnit.GetPartsItem();
                                    // The copy sits at the new unit's position plus the offset
                                    // between the nearest sample and the sample unit, keeping the
                                    // same layout.
                                    var basePoint = newEntities[j].BasePoint + excuteOffset;
                                    var newMatrix = GetMatrix(sampleBsUnit);
                                    var floor = sampleBsUnit.BaseFloor;
                                    var layerID = sampleBsUnit.LayerID;

                                    // Attributes are taken from the sample unit's own item,
                                    // treated as not shared.
                                    var properties = GetProperties(newPartsItem, false);
                                    currentEntity =
                                        CreateEntity(newPartsItem, basePoint, newMatrix, floor, layerID, properties);

                                    // 下流のルートにつけるポート番号を取得する
                                    downStreamRefrigerantPortNos =
                                        GetDownStreamRefrigerantPortNoArray(currentEntity, true);

                                    // Downstream ports are used from the first again.
                                    singleBsUnitHeaderDownStreamIndex = 0;

                                    // 下流以外のポートを既存ルートの最寄りに接続する
                                    var connectEntities2 = new DbEntities();
                                    connectEntities2.Add(sampleBsUnit);
                                    var drawingplaceEntities = new DbEntities();
                                    drawingplaceEntities.Add(currentEntity);

                                    var drawingplacePortNos = GetPortNoArray(drawingplaceEntities);
                                    for (int m = 0; m < drawingplacePortNos.Length; m++)
                                    {
                                        var newDownStreamPortNo = drawingplacePortNos[m];
                                        // Downstream ports are left for the new units.
                                        if (Array.IndexOf(downStreamRefrigerantPortNos, newDownStreamPortNo) >= 0)
                                        {
                                            // 下流のポートはスキップ
                                            continue;
                                        }

                                        var connectInfo2 = GetConnectInfo(connectEntities2, (uint)newDownStreamPortNo);

                                        var chainItem = currentEntity.ChainedItems[newDownStreamPortNo];
                                        // The nearest route to this port's point; with none found,
                                        // that port stays free.
                                        var targetEntity = GetNearRoute(connectInfo2.Routes, chainItem.Point);
                                        if (targetEntity != null)
                                        {
                                            CreateRoute(currentEntity, newDownStreamPortNo, targetEntity,
                                                        0, targetEntity.ID);
                                        }
                                    }

                                    // A copy with no free downstream port cannot take a unit.
                                    if (downStreamRefrigerantPortNos.Length == 0)
                                    {
                                        // セレクタの場合は再作成する
                                        if (IsBsUnitSelector(currentEntity))
                                        {
                                            // For a selector another copy is made on the next
                                            // pass.
                                            continue;
                                        }

                                        // ユニットヘッダーの場合は終了する
                                        if (IsBsUnitHeader(currentEntity))
                                        {
                                            // For a header the loop stops, and the remaining new
                                            // units are left unconnected.
                                            break;
                                        }
                                    }
                                }

                                // Connects the new unit's port to the copy's next free downstream
                                // port.
                                short newDownStreamPortNo2 =
                                    downStreamRefrigerantPortNos[singleBsUnitHeaderDownStreamIndex];
                                var newEntity = newEntities[j];

                                CreateRoute(newEntity, portNo, currentEntity,
                                            newDownStreamPortNo2, routeConnectInfo.DefaultAttributeCopyTargetID);

                                // Both counters move on together, one unit per port.
                                j++;
                                singleBsUnitHeaderDownStreamIndex++;
                            }
                        }
                    }
                }
                else
                {
                    // BSユニットがない場合
                    for (; j < newEntities.Length; j++)
                    {
                        // 最寄りのルートへつなげる
                        var vector = newEntities[j].ChainedItems[portNo].Point;
                        // Without BS units each new unit links its port to the nearest collected
                        // route; with none nearby it stays unconnected.
                        var targetEntity = GetNearRoute(routeConnectInfo.Routes, vector);
                        if (targetEntity != null)
                        {
                            var newEntity = newEntities[j];
                            CreateRoute(newEntity, portNo, targetEntity, 0, targetEntity.ID);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ポートに接続しているルートを取得する
        /// </summary>
        /// <param name="sampleEntities">接続中の図面要素</param>
        /// <param name="portNo">ポート番号</param>
        /// <returns>ルートのつなぎ替え情報</returns>
        private RouteConnectInfo GetConnectInfo(DbEntities sampleEntities, uint portNo)
        {
            // Lists start empty, so callers can read Count at once.
            var information = new RouteConnectInfo();
            information.Routes = new DbEntities();
            information.BsUnits = new DbEntities();

            // Receives the facility at the far end of each unbranched run.
            FacilityEntity containFacility = null;

            // Results from all samples are merged.
            foreach (DbEntity item in sampleEntities)
            {
                var entity = item as FacilityEntity;
                if (entity == null)
                {
                    continue;
                }

                // 接続先のポートを取得する
                var connectItem = entity.ChainedItems[(short)portNo];
                // Only connected ports are followed.
                if (connectItem != null && !connectItem.ConnectEnd)
                {
                    // 冷媒管かの判定をする
                    bool refrigerantPipeCheck = false;
                    // Refrigerant check: the purpose is refrigerant, unset pipe or empty, and the
                    // size is in the refrigerant pipe category.
                    if (connectItem.PurposeName == "冷媒" ||
                        connectItem.PurposeName == "未設定の配管" ||
                        string.IsNullOrEmpty(connectItem.PurposeName))
                    {
                        if (connectItem.Size != null && connectItem.Size.IsRefrigerantPipeCategory() == true)
                        {
                            refrigerantPipeCheck = true;
                        }
                    }

                    // A port with no container is skipped.
                    var container = entity.GetContainer();
                    if (container == null)
                    {
                        continue;
                    }

                    // コンテナ内で分岐せずに繋がっている図面要素群を取得する
                    containFacility = null;
                    // Run from this port up to the facility at its far end.
                    var routes = container.GetUnbranchedEntities(entity, connectItem.No, ref containFacility);
                    // The first route found over all samples becomes the default source of
                    // attributes for new routes.
                    if (information.DefaultAttributeCopyTargetID == 0u)
                    {
                        for (int i = 0; i < routes.Count; i++)
                        {
                            if (!routes[i].IsRoute())
                            {
                                continue;
                            }

                            information.DefaultAttributeCopyTargetID = routes[i].ID;
                            break;
                        }
                    }

                    // Only refrigerant runs are checked for a BS unit at the far end.
                    if (refrigerantPipeCheck)
                    {
                        // The far end is a selector or a header.
                        if (IsBsUnitSelector(containFacility) || IsBsUnitHeader(containFacility))
                        {
                            // 「ユニットヘッダー」「セレクター」に繋がっている
                            if (information.BsUnits.Count == 0)
                            {
                                // The first BS unit found discards routes gathered so far, so
                                // Routes then hold only the runs above BS units.
                                information.Routes.Clear();
                            }

                            // Each such unit is kept for ConnectRoute.
                            information.BsUnits.Add(containFacility);

                            // 「ユニットヘッダー」「セレクター」の上流にある図面要素群に置き換える
                            var upstreamPortNo = GetUpStreamRefrigerantPortNo(containFacility);
                            // The run is replaced by the run from the BS unit's upstream port;
                            // without an upstream port nothing is added for this sample.
                            if (upstreamPortNo != 0)
                            {
                                FacilityEntity endEntity = null;
                                routes = container.GetUnbranchedEntities(
                                    containFacility, upstreamPortNo, ref endEntity);
                            }
                            else
                            {
                                // No upstream port found, so no routes come from this sample.
                                routes.Clear();
                            }
                        }
                    }

                    // Only route entities are kept; devices on the run are dropped.
                    for (int i = 0; i < routes.Count; i++)
                    {
                        if (!routes[i].IsRoute())
                        {
                            continue;
                        }

                        // ルート要素群のみ追加する
                        information.Routes.Add(routes[i]);
                    }
                }
            }

            GC.KeepAlive(this);
            return information;
        }


        /// <summary>
        /// 作成ポイントに最も近いルートを取得する
        /// </summary>
        /// <param name="routes">ルートリスト</param>
        /// <param name="p">ポイント</param>
        /// <returns>最寄りの図面要素</returns>
        private FacilityEntity GetNearRoute(DbEntities routes, Point p)
        {
            // Routes shorter than this, just under 500, count as short.
            const double AREA = 500.0 - 0.001;
            // Despite its name this holds the length of the current best route.
            double maxDistance = double.MinValue;
            // Distance from the point to the nearer end of the current best route.
            double minDistance = double.MaxValue;
            FacilityEntity targetEntity = null;

            foreach (DbEntity entity in routes)
            {
                var tmpEntity = entity as FacilityEntity;
                if (tmpEntity == null)
                {
                    continue;
                }

                // ルート以外は対象外
                if (!tmpEntity.IsRoute())
                {
                    // Only routes count.
                    continue;
                }

                // 鉛直ルートは対象外
                if (tmpEntity.IsVerticalRoute())
                {
                    // Vertical routes are never chosen.
                    continue;
                }

                // A route's ends are taken from ports 1 and 2.
                var minPoint = tmpEntity.ChainedItems[2].Point;
                var pipeLength = tmpEntity.ChainedItems[1].Point.Distance(minPoint);

                // Long routes beat short ones, and among long routes the nearest end wins. A short
                // route counts only while the best is short, and then replaces it whenever it is
                // at least as long, whatever the distance.
                if (pipeLength < AREA)
                {
                    // 短いルートは、短いルートしか見つかっていない場合のみ対象
                    if (maxDistance < AREA)
                    {
                        // A shorter short route never replaces the best.
                        if (pipeLength < maxDistance)
                        {
                            continue;
                        }

                        minDistance = double.MaxValue;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    // The first long route after only short ones resets the distance, so it
                    // replaces them.
                    if (maxDistance < AREA)
                    {
                        minDistance = double.MaxValue;
                    }
                }

                // Example: short routes of 300 and 450, then long ones at distances 5000 and 1000;
                // the picks go 300, 450, the 5000 one, then the 1000 one, which is returned.
                double distancePoint1 = tmpEntity.ChainedItems[1].Point.Distance(p);
                double distancePoint2 = tmpEntity.ChainedItems[2].Point.Distance(p);

                // Both ends are tested; whichever is nearer updates the best.
                if (distancePoint1 < minDistance)
                {
                    targetEntity = tmpEntity;
                    maxDistance = pipeLength;
                    minDistance = distancePoint1;
                }

                if (distancePoint2 < minDistance)
                {
                    targetEntity = tmpEntity;
                    maxDistance = pipeLength;
                    minDistance = distancePoint2;
                }
            }

            GC.KeepAlive(this);
            return targetEntity;
        }

        /// <summary>
        /// ポート番号の配列を返す
        /// </summary>
        /// <param name="connectEntities">図面要素リスト</param>
        /// <returns>ポート番号の配列</returns>
        private short[] GetPortNoArray(DbEntities connectEntities)
        {
            // 最初の設備図面要素のポート番号を返す
            foreach (DbEntity entity in connectEntities)
            {
                var partsEntity = entity as FacilityEntity;
                if (partsEntity == null)
                {
                    continue;
                }

                // Port numbers of the first facility entity, in the dictionary's key order.
                var array = partsEntity.ChainedItems.Keys.ToArray();
                GC.KeepAlive(this);
                return array;
            }

            GC.KeepAlive(this);
            // No facility entity gives no ports, so ConnectRoute does nothing.
            return new short[0];
        }

        /// <summary>
        /// BSユニットの上流の冷媒管ポート番号を取得する
        /// </summary>
        /// <param name="bsUnit">BSユニット</param>
        /// <returns>ポート番号</returns>
        /// <remarks>見つからない場合は 0 を返す。</remarks>
        private short GetUpStreamRefrigerantPortNo(FacilityEntity bsUnit)
        {
            // 0 means no port was found; callers treat it that way.
            short portNo = 0;
            bool found = false;
            // MaxSize of the port chosen so far.
            double found2size = double.MinValue;

            // Picks the refrigerant port with the largest MaxSize. Once a third-category port has
            // been seen, later second-category ports are ignored, but a second-category port
            // chosen earlier still stands unless a larger one beats it.
            foreach (var chainItem in bsUnit.ChainedItems.Values)
            {
                // 冷媒管でなければ次
                if (!(chainItem.PurposeName == "冷媒" ||
                    chainItem.PurposeName == "未設定の配管" ||
                    string.IsNullOrEmpty(chainItem.PurposeName)))
                {
                    continue;
                }

                // 冷媒管サイズ取得できなければ次
                var menuSize = chainItem.Size;
                // Ports without a size are skipped.
                if (menuSize == null)
                {
                    continue;
                }

                // 第3区分の冷媒管が優先
                if (menuSize.IsRefrigerantPipe3Category())
                {
                    // Marks that a third-category port has been seen.
                    found = true;
                }
                else if (found || !chainItem.Size.IsRefrigerantPipe2Category())
                {
                    // Ports in neither category are skipped.
                    continue;
                }

                var maxSize = chainItem.Size.MaxSize;
                // Strictly larger only, so the first of equal sizes is kept.
                if (maxSize <= found2size)
                {
                    continue;
                }

                // サイズがより大きい場合は取得する
                portNo = chainItem.No;
                // Remembers the size to beat.
                found2size = maxSize;
            }

            GC.KeepAlive(this);
            return portNo;
        }

        /// <summary>
        /// BSユニットの下流の冷媒ポート番号を取得する
        /// </summary>
        /// <param name="bsUnit">BSユニット</param>
        /// <param name="unconnectedOnly">未接続ポートのみならtrue、全部のポートならfalse</param>
        /// <returns>ポート番号配列</returns>
        private short[] GetDownStreamRefrigerantPortNoArray(FacilityEntity bsUnit, bool unconnectedOnly)
        {
            // 上流ポート番号を除いた冷媒管ポート番号を返す
            var output = new List<short>();
            // Downstream means every refrigerant port except the chosen upstream one.
            var upstreamPortNo = GetUpStreamRefrigerantPortNo(bsUnit);
            foreach (var chainItem in bsUnit.ChainedItems.Values)
            {
                // 上流のポート番号ならスキップ
                if (chainItem.No == upstreamPortNo)
                {
                    // The upstream port is skipped.
                    continue;
                }

                // With unconnectedOnly, ports already connected are skipped; ConnectEnd marks a
                // free end.
                if (unconnectedOnly && !chainItem.ConnectEnd)
                {
                    // 未接続のみの場合かつ接続中ならスルー
                    continue;
                }

                // 冷媒管でなければスルー
                if (!(chainItem.PurposeName == "冷媒" ||
                    chainItem.PurposeName == "未設定の配管" ||
                    string.IsNullOrEmpty(chainItem.PurposeName)))
                {
                    continue;
                }

                // 冷媒管サイズ取得できなければスルー
                var menuSize = chainItem.Size;
                // The port's size must be in the refrigerant category.
                if (menuSize == null || menuSize.IsRefrigerantPipeCategory() != true)
                {
                    continue;
                }

                // ポート番号追加
                output.Add(chainItem.No);
            }

            var array = output.ToArray();
            GC.KeepAlive(this);
            return array;
        }

        /// <summary>
        /// 部材アイテムに配置される図面要素を取得する
        /// </summary>
        /// <param name="partsItem">部材アイテム</param>
        /// <param name="basePoint">基準点</param>
        /// <param name="matrix">描画平面</param>
        /// <param name="floor">配置先階</param>
        /// <param name="layerID">図面要素に適用するレイヤーID</param>
        /// <param name="properties">部材属性</param>
        /// <returns>部材の図面要素</returns>
        private FacilityEntity CreateEntity(PartsItem partsItem,
                                            Point basePoint, Matrix matrix, string floor, uint layerID,
                                            PartsDatas properties)
        {
            // 部材の図面要素
            var alignmentInfo = new PartsAlignmentInfo();
            // Scale 1. The normal and direction are the matrix's Z and X axes.
            alignmentInfo.Point = basePoint;
            alignmentInfo.Scale = 1.0;
            // The Z axis through the matrix becomes the normal.
            var zAxisPoint = Point.ZVector * matrix;
            alignmentInfo.Normal = zAxisPoint;
            var xAxisPoint = Point.XVector * matrix;
            alignmentInfo.Vector = xAxisPoint;

            // 部材を新規作成
            var parentFolder = partsItem.ParentFolder;
            // The entity class comes from the item's parent folder, by DLL name and class name.
            var entity = base.CreateEntity(parentFolder.DllName, parentFolder.ClassName)
                            as FacilityEntity;
            // The entity type name also comes from the parent folder.
            entity.EntityTypeName = partsItem.ParentFolder.EntityTypeName;

            // 部材アイテムの情報を図面要素に設定する
            entity.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
            // Floor, placement and layer are set before the attribute set.
            entity.BaseFloorName = floor;
            entity.PartsAlignmentInfo = alignmentInfo;
            entity.LayerID = layerID;
            // Single is set to false.
            entity.Single = false;
            // The parts code starts empty, so UpdatePartsCode can fill it for outdoor units.
            entity.PartsCode = "";
            // Attributes built by GetProperties.
            entity.SetPropertiesCache(properties);

            // 添え字の作成
            foreach (var subScriptText in partsItem.GetSubscriptPrimitives(false))
            {
                // Subscripts are copied from the item's subscript primitives.
                entity.AddSymbolSubScript(subScriptText);
            }

            // 非常時点灯設定
            var lightDistributionData = entity.GetLightDistributionData();
            // Emergency lighting is switched on with defaults only when the light data asks for
            // it.
            if (lightDistributionData != null &&
                lightDistributionData.EmergencyLighting)
            {
                entity.IsEmergencyLighting = true;
                entity.EmergencyLightingRangeColor = 0;
                entity.EmergencyLightingRangeWidth = 1;
                entity.EmergencyLightingRangePaint = PaintFlags.None;
                entity.EmergencyLightingBrightestPattern = 0;
                entity.EmergencyLightingMiddlePattern = 0;
                entity.EmergencyLightingDarkestPattern = 0;
            }

            GC.KeepAlive(this);
            return entity;
        }

        /// <summary>
        /// 図面要素間のルートを作成する
        /// </summary>
        /// <param name="startEntity">ルート開始図面要素</param>
        /// <param name="startPortNo">ルート開始ポート番号</param>
        /// <param name="endEntity">ルート終了図面要素</param>
        /// <param name="endPortNo">ルート終了ポート番号</param>
        /// <param name="attributeCopyTargetID">属性複写対象のデフォルト図面要素ID</param>
        private void CreateRoute(FacilityEntity startEntity, short startPortNo, FacilityEntity endEntity,
                                 short endPortNo, uint attributeCopyTargetID)
        {
            // The copy source must exist and be a route; otherwise nothing is drawn.
            var copyTargetEntity = FindEntity(attributeCopyTargetID) as FacilityEntity;
            if (copyTargetEntity == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // A non-route copy source also draws nothing.
            if (!copyTargetEntity.IsRoute())
            {
                GC.KeepAlive(this);
                return;
            }

            // 曲げ半径を取得する
            PointArray points;
            // Used when the copy source is not a refrigerant pipe.
            const double DEFAULT_RADIUS = 100.0;
            double radius = DEFAULT_RADIUS;
            // Refrigerant pipes use the pipe bend radius from the drawing settings; it also serves
            // as the minimum leg length in GetRoutePoints.
            if (copyTargetEntity.IsRefrigerantPipe())
            {
                // 冷媒管の場合は配管曲げの半径
                var flexibleRouteSetting = new FlexibleRouteSettings(FlexibleRouteSettings.FlexibleType.PipeBend,
                                                                        DrawingSettings);
                radius = flexibleRouteSetting.GetRadius(FlexibleRouteSettings.FlexibleType.PipeBend, 0.0);
            }
            // An end that is a route is joined somewhere on the line between its ports 1 and 2;
            // otherwise the two ports are joined.
            if (endEntity.IsRoute())
            {
                // ルート端がルートの場合はルート上に接続する
                var line = new Line(endEntity.ChainedItems[1].Point, endEntity.ChainedItems[2].Point);
                // Both GetRoutePoints overloads return an empty array when a port or the route
                // runs vertically.
                points = GetRoutePoints(startEntity.ChainedItems[startPortNo].Point,
                    startEntity.ChainedItems[startPortNo].Vector,
                    line, radius);
            }
            else
            {
                // ルート端がルートではない場合はポート同士を接続する
                points = GetRoutePoints(startEntity.ChainedItems[startPortNo].Point,
                    startEntity.ChainedItems[startPortNo].Vector,
                    endEntity.ChainedItems[endPortNo].Point,
                    endEntity.ChainedItems[endPortNo].Vector,
                    radius);
            }

            // Fewer than two points means no path was found, and nothing is drawn.
            if (points == null || points.Count <= 1)
            {
                GC.KeepAlive(this);
                return;
            }

            // コンテナを取得または作成する
            var container = startEntity.GetContainer();
            // A new container is made when the start unit has none.
            if (container == null)
            {
                container = (Container)base.CreateEntity(typeof(Container));
            }

            // The common attribute is created when missing, so the copy below works.
            if (container.CommonAttribute == null)
            {
                container.CommonAttribute = new FacilityCommonAttribute();
            }

            // Layer, purpose, parts subset, pen and floor come from the copy source, so the new
            // pipe matches the route it was copied from.
            container.CommonAttribute.AttributeCopyID = attributeCopyTargetID;
            container.CommonAttribute.LayerID = copyTargetEntity.LayerID;
            container.CommonAttribute.PurposeID = copyTargetEntity.PurposeID;
            container.CommonAttribute.PartsSubSetID = copyTargetEntity.GetPartsSubSetID();
            container.CommonAttribute.Single = copyTargetEntity.Single;
            container.CommonAttribute.PenColor = copyTargetEntity.PenColor;
            container.CommonAttribute.PenWidth = copyTargetEntity.PenWidth;
            container.CommonAttribute.PenPattern = copyTargetEntity.PenPattern;
            container.CommonAttribute.Paint = copyTargetEntity.Paint;
            container.CommonAttribute.BaseFloorName = copyTargetEntity.BaseFloorName;

            var args = new CreateContainerArg();
            // The size is copied from port 1 of the copy source.
            args.Size = copyTargetEntity.ChainedItems[1].Size.Clone();
            uint startEntityID = startEntity.ID;
            // Creates the route between the start port and the end entity's port along the points.
            container.CreateContainer(args, points,
                                      ref startEntityID, ref startPortNo,
                                      endEntity.ID, endPortNo, null);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// DK-BIMカスタムプロパティ有無確認
        /// </summary>
        /// <returns>存在:true 不在:false</returns>
        private bool ContainsRoomSymbolCustomProperty()
        {
            // プロパティ一覧
            const string PROP_NAME = "室記号(NORLETIA)";

            // プロパティ一覧から同名のプロパティを探す
            var setting = CustomPropertySettings.Find("UnCategorizedKey", PROP_NAME);
            // No definition found.
            if (setting == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // A text property counts as present without checking its targets.
            if (setting is CustomTextPropertySetting)
            {
                return true;
            }

            // For other kinds, the room entity's full key must be among the targets.
            const string ROOMS_STEM_CODE = "General.Zone.Room";
            var roomsFullKey = Application.EntityInfos[ROOMS_STEM_CODE].FullKey;
            // The full key comes from the entity info for rooms.
            bool exists = setting.TargetList.Contains(roomsFullKey);

            GC.KeepAlive(this);
            return exists;
        }

        /// <summary>
        /// DK-BIMカスタムプロパティ追加
        /// </summary>
        private void AddRoomSymbolCustomProperty()
        {
            // プロパティ一覧から同名のプロパティを取得する
            var entitySetting = GetCustomPropertySettingsEntity();
            // Works on a copy of the settings, which is written back at the end.
            var custom = entitySetting.GetCustomPropertySettings();
            // Reuses an existing text property with this name, or adds one.
            var setting = custom.Find("UnCategorizedKey", "室記号(NORLETIA)") as CustomTextPropertySetting;
            if (setting == null)
            {
                setting = new CustomTextPropertySetting();
                setting.SetPropertyName("UnCategorizedKey", "室記号(NORLETIA)");
                custom.Add(setting);
            }
            const string ROOMS_STEM_CODE = "General.Zone.Room";
            var fullKey = Application.EntityInfos[ROOMS_STEM_CODE].FullKey;
            // Rooms are added as a target only once.
            if (!setting.TargetList.Contains(fullKey))
            {
                setting.TargetList.Add(fullKey);
            }

            // Nothing takes effect until the settings are written back here.
            entitySetting.SetCustomPropertySettings(custom);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 最寄りの図面要素からの相対位置を取得する
        /// </summary>
        /// <param name="sampleEntities">対象となる設備</param>
        /// <param name="entity">検索対象図面要素</param>
        /// <returns>相対位置</returns>
        private Point GetOffset(DbEntities sampleEntities, FacilityEntity entity)
        {
            // Offset from the nearest sample's base point to the given entity.
            var targetPoint = entity.BasePoint;

            // 最寄り地点を算出する
            var offset = Point.Empty;
            // Empty when there are no samples.
            double tmpDistance = double.MaxValue;
            foreach (DbEntity item in sampleEntities)
            {
                var itemPoint = item.GetBasePoint();
                var directionVector = targetPoint - itemPoint;
                var distance = directionVector.Length();
                // Example: samples at (0,0,0) and (10000,0,0) with the entity at (1000,500,0) give
                // the offset (1000,500,0).
                if (distance < tmpDistance)
                {
                    offset = directionVector;
                    tmpDistance = distance;
                }
            }

            GC.KeepAlive(this);
            return offset;
        }

        /// <summary>
        /// 図面要素リスト内の図面の描画平面を取得する
        /// </summary>
        /// <param name="entities">図面要素リスト</param>
        /// <returns>描画平面</returns>
        private Matrix GetMatrix(DbEntities entities)
        {
            // Takes the matrix of the first entity.
            foreach (DbEntity entity in entities)
            {
                var facilityEntity = entity as FacilityEntity;
                if (entity != null)
                {
                    var matrix = GetMatrix(facilityEntity);
                    GC.KeepAlive(this);
                    return matrix;
                }
            }

            // An empty list gives the identity matrix.
            var identity = Matrix.Identity;
            GC.KeepAlive(this);
            return identity;
        }

        /// <summary>
        /// 図面要素の描画平面を取得する
        /// </summary>
        /// <param name="entity">図面要素</param>
        /// <returns>描画平面</returns>
        private Matrix GetMatrix(FacilityEntity entity)
        {
            // 描画平面の構築
            var xAxisPoint = entity.Vector;
            // Built from the entity's normal and direction vector.
            var matrix = Matrix.FromPlane(entity.Normal, xAxisPoint);

            GC.KeepAlive(this);
            return matrix;
        }

        /// <summary>
        /// 継手とルートを接続する配管のポイントを取得する
        /// </summary>
        /// <param name="connectPoint">継手の接続ポート座標</param>
        /// <param name="connectVector">継手の接続ポートベクトル</param>
        /// <param name="routeLine">接続先のルートとなる線</param>
        /// <param name="minLength">短辺の配管長さの最低値</param>
        /// <returns>継手とルートを接続する配管のポイント</returns>
        private PointArray GetRoutePoints(Point connectPoint, Point connectVector, Line routeLine, double minLength)
        {
            // Builds a polyline from a unit's port to a point on a route line, keeping legs at
            // least minLength. An empty array means no path.
            var answer = new PointArray();
            // Flat unit vectors are used for the plan decisions; 3D vectors are used where a
            // pull-out also follows the port's slope.
            var connectVectorXY = connectVector.UnitVectorXY();
            var routeLineVector = routeLine.Vector;
            var routeLineVectorXY = routeLineVector.UnitVectorXY();
            // Copy of the start point, used later for the height comparison.
            var routePoint = connectPoint;

            // 鉛直方向のポートは対象外
            if (connectVector.IsParallel(Point.ZVector))
            {
                GC.KeepAlive(this);
                return answer;
            }

            // 鉛直方向のルートは対象外
            if (routeLineVector.IsParallel(Point.ZVector))
            {
                GC.KeepAlive(this);
                return answer;
            }

            // 始点を追加
            answer.Add(connectPoint);

            // 接続先となるルートの範囲(ルート両端の余長を除く)
            Line detourLine;
            // The route is trimmed at both ends so the joint is not placed at an end.
            var totalLength = routeLine.Length();
            // With a route at least 3×minLength long, minLength is trimmed from each end;
            // otherwise a third from each end.
            var detourLength = minLength * 3.0;
            // Example: minLength 100 and length 1000 keep 100..900; length 240 keeps 80..160.
            if (totalLength >= detourLength)
            {
                var e1 = routeLine.E - routeLineVector * minLength;
                var s1 = routeLine.S + routeLineVector * minLength;
                detourLine = new Line(s1, e1);
            }
            else
            {
                // Short route: a third is trimmed from each end.
                var e1 = routeLine.E - routeLineVector * totalLength / 3.0;
                var s1 = routeLine.S + routeLineVector * totalLength / 3.0;
                detourLine = new Line(s1, e1);
            }

            // Port parallel to the route in plan: pull out, then turn square toward the route.
            if (connectVectorXY.IsParallelXY(routeLineVectorXY))
            {
                // ポートとルートが平行な場合
                // ポートから引き出し、ルートに向かって垂直に曲げる
                var bendPoint = connectPoint + connectVector * minLength;
                // The sideways direction is flipped when needed so it points toward the middle of
                // the trimmed route.
                var directionVector = connectVectorXY.Vertical();
                var reverseVector = -directionVector;
                // Uses Point.Valvavan's sign to pick the side.
                if (Point.Valvavan(directionVector, detourLine.Middle - bendPoint) < 0.0)
                {
                    directionVector = -directionVector;
                    reverseVector = -reverseVector;
                }

                var crossPoint = default(Point);
                // Where the sideways line meets the route.
                if (Line.GetCrossPointXY(bendPoint, bendPoint + directionVector,
                    detourLine.S, detourLine.E, ref crossPoint))
                {
                    crossPoint = Line.ProjectXY(bendPoint, directionVector, crossPoint);
                }

                // On the trimmed route: drop straight onto it; a height difference adds a rise at
                // the bend point.
                if (detourLine.IsOnLineXY(crossPoint))
                {
                    // 交点がルートの範囲内にある場合
                    if (!Calc.IsNearValue(bendPoint.Z, crossPoint.Z))
                    {
                        // The bend point is added twice, once at port height and once at route
                        // height, giving a vertical leg.
                        answer.Add(bendPoint);
                        bendPoint.Z = crossPoint.Z;
                    }

                    answer.Add(bendPoint);
                    answer.Add(crossPoint);
                }
                else
                {
                    // 交点がルートの範囲外の場合は、ルート上の接続点を決める
                    var endPoint = default(Point);
                    // Off the trimmed route: pick a joint on it near the crossing. The nearer end
                    // is used when it is more than 2×minLength away; otherwise a point 2×minLength
                    // in from it, or the far end when that side is also too short.
                    var doubleLength = minLength * 2.0;
                    var distanceS = crossPoint.DistanceXY(detourLine.S);
                    var distanceE = crossPoint.DistanceXY(detourLine.E);
                    if (distanceS <= distanceE)
                    {
                        if (distanceS > doubleLength - 0.001)
                        {
                            endPoint = detourLine.S;
                        }
                        else if (distanceE > doubleLength + 0.001)
                        {
                            endPoint = detourLine.S + routeLineVector * minLength * 2.0;
                        }
                        else
                        {
                            endPoint = detourLine.E;
                        }
                    }
                    else
                    {
                        if (distanceE > doubleLength - 0.001)
                        {
                            endPoint = detourLine.E;
                        }
                        else if (distanceS > doubleLength + 0.001)
                        {
                            endPoint = detourLine.E - routeLineVector * minLength * 2.0;
                        }
                        else
                        {
                            endPoint = detourLine.S;
                        }
                    }

                    // The chosen joint lies behind the port, as the inline comments describe, so
                    // the path turns sideways, runs back and comes in.
                    if (Point.Valvavan(connectVectorXY, endPoint - bendPoint) < 0.0)
                    {
                        // 接続点がポートの後方にある場合
                        var offset = System.Math.Abs(Point.Valvavan(directionVector, endPoint - bendPoint));
                        // Legs: minLength sideways, then the rest of the sideways distance.
                        double firstLength = minLength;
                        double secondLength = offset - minLength;
                        // With no sideways distance the return direction flips and both legs are
                        // 2×minLength.
                        if (Calc.IsNearZero(offset))
                        {
                            reverseVector = -reverseVector;
                            firstLength = doubleLength;
                            secondLength = doubleLength;
                        }
                        else if (offset < doubleLength + 0.001)
                        {
                            // Under 2×minLength the sideways distance is split in half.
                            var halfLength = offset * 0.5;
                            firstLength = halfLength;
                            secondLength = halfLength;
                        }

                        // Two corner points between the bend and the joint.
                        var point1 = bendPoint + directionVector * firstLength;
                        var point2 = endPoint + reverseVector * secondLength;
                        var z = point2.Z;
                        // A height difference is handled at the bend point, as above.
                        if (!Calc.IsNearValue(point1.Z, z))
                        {
                            answer.Add(bendPoint);
                            bendPoint.Z = z;
                            point1.Z = z;
                        }

                        answer.Add(bendPoint);
                        answer.Add(point1);
                        answer.Add(point2);
                        answer.Add(endPoint);
                    }
                    else
                    {
                        // 接続点がポートの前方にある場合
                        if (Line.GetCrossPointXY(bendPoint, bendPoint + connectVectorXY,
                            endPoint, endPoint + reverseVector, ref crossPoint))
                        {
                            // The crossing is projected back onto the line from the joint.
                            crossPoint = Line.ProjectXY(endPoint, endPoint + reverseVector, crossPoint);
                        }

                        // Sideways distance between the port line and the joint.
                        var offset = System.Math.Abs(Point.Valvavan(reverseVector, crossPoint - endPoint));
                        // Zero distance means the joint lies on the port line, so the path steps
                        // 2×minLength out and back.
                        if (Calc.IsNearZero(offset))
                        {
                            var point1 = bendPoint + directionVector * minLength * 2.0;
                            var point2 = crossPoint - reverseVector * minLength * 2.0;
                            var z = point2.Z;
                            if (!Calc.IsNearValue(point1.Z, z))
                            {
                                answer.Add(bendPoint);
                                bendPoint.Z = z;
                                point1.Z = z;
                            }

                            answer.Add(bendPoint);
                            answer.Add(point1);
                            answer.Add(point2);
                            answer.Add(endPoint);
                        }
                        else
                        {
                            // Otherwise a single corner at the crossing, with a rise at the bend
                            // when heights differ.
                            if (!Calc.IsNearValue(bendPoint.Z, crossPoint.Z))
                            {
                                answer.Add(bendPoint);
                                bendPoint.Z = crossPoint.Z;
                            }

                            answer.Add(bendPoint);
                            answer.Add(crossPoint);
                            answer.Add(endPoint);
                        }
                    }
                }
            }
            else
            {
                // ポートとルートが平行でない場合
                // ポートの延長線とルートの交点を求める
                var crossPoint = default(Point);
                // Not parallel: where the port's line meets the trimmed route.
                if (Line.GetCrossPointXY(connectPoint, connectPoint + connectVectorXY,
                    detourLine.S, detourLine.E, ref crossPoint))
                {
                    crossPoint = detourLine.ProjectXY(crossPoint);
                }

                // The crossing is within the trimmed route.
                if (detourLine.IsOnLineXY(crossPoint))
                {
                    // 交点がルートの範囲内にある場合
                    if (Point.Valvavan(connectVectorXY, crossPoint - connectPoint) < 0.0)
                    {
                        // 交点がポートの後方にある場合は、一度引き出してからルートに沿って迂回する
                        var bendPoint = connectPoint + connectVector * minLength;
                        // Which way the pull-out already moved along the route decides the detour
                        // direction; with no movement the side farther from the crossing is used.
                        var along = Point.Valvavan(routeLineVectorXY, bendPoint - connectPoint);
                        var detourVector = default(Point);
                        if (Calc.IsNearZero(along))
                        {
                            if (crossPoint.DistanceXY(detourLine.S) > crossPoint.DistanceXY(detourLine.E))
                            {
                                detourVector = -routeLineVectorXY;
                            }
                            else
                            {
                                detourVector = routeLineVectorXY;
                            }
                        }
                        else if (along < 0.0)
                        {
                            detourVector = routeLineVectorXY;
                        }
                        else
                        {
                            detourVector = -routeLineVectorXY;
                        }

                        // Detour point 2×minLength along the route from the bend.
                        var detourPoint = bendPoint + detourVector * minLength * 2.0;
                        // Crossing of the route with a line square to it through the detour point.
                        if (Line.GetCrossPointXY(detourPoint, detourPoint + routeLineVectorXY.Vertical(),
                            detourLine.S, detourLine.E, ref crossPoint))
                        {
                            crossPoint = detourLine.ProjectXY(crossPoint);
                        }

                        // Within range: bend, detour, then straight onto the route.
                        if (detourLine.IsOnLineXY(crossPoint))
                        {
                            answer.Add(bendPoint);
                            answer.Add(detourPoint);
                            answer.Add(crossPoint);
                        }
                        else
                        {
                            // 迂回先の交点がルートの範囲外の場合は、ルート上の接続点を決める
                            var endPoint = default(Point);
                            // Out of range: same end-selection rules as the parallel case.
                            var doubleLength = minLength * 2.0;
                            var distanceS = crossPoint.DistanceXY(detourLine.S);
                            var distanceE = crossPoint.DistanceXY(detourLine.E);
                            if (distanceS <= distanceE)
                            {
                                if (distanceS > doubleLength - 0.001)
                                {
                                    endPoint = detourLine.S;
                                }
                                else if (distanceE > doubleLength + 0.001)
                                {
                                    endPoint = detourLine.S + routeLineVector * minLength * 2.0;
                                }
                                else
                                {
                                    endPoint = detourLine.E;
                                }
                            }
                            else
                            {
                                if (distanceE > doubleLength - 0.001)
                                {
                                    endPoint = detourLine.E;
                                }
                                else if (distanceS > doubleLength + 0.001)
                                {
                                    endPoint = detourLine.E - routeLineVector * minLength * 2.0;
                                }
                                else
                                {
                                    endPoint = detourLine.S;
                                }
                            }

                            // Direction from the crossing back toward the detour point.
                            var returnVector = (detourPoint - crossPoint).UnitVectorXY();
                            var endBendPoint = default(Point);
                            var crossBendPoint = default(Point);
                            // Return legs are minLength when the detour is long enough, otherwise
                            // a third of distanceE.
                            if (crossPoint.DistanceXY(detourPoint) > detourLength - 0.001)
                            {
                                endBendPoint = endPoint + returnVector * minLength;
                                crossBendPoint = crossPoint + returnVector * minLength;
                            }
                            else
                            {
                                endBendPoint = endPoint + returnVector * distanceE / 3.0;
                                crossBendPoint = crossPoint + returnVector * distanceE / 3.0;
                            }

                            answer.Add(bendPoint);
                            answer.Add(detourPoint);
                            answer.Add(crossBendPoint);
                            answer.Add(endBendPoint);
                            answer.Add(endPoint);
                        }
                    }
                    else
                    {
                        // 交点がポートの前方にある場合は、高さが違えば途中で高さを合わせる
                        if (!Calc.IsNearValue(routePoint.Z, crossPoint.Z))
                        {
                            // Crossing ahead of the port and at another height: the rise is placed
                            // along the way.
                            var distance = crossPoint.DistanceXY(connectPoint);
                            // Example: distance 1000 and minLength 100 put the rise 100 from the
                            // port; under 200 it is placed halfway.
                            if (distance >= minLength * 2.0 - 0.001)
                            {
                                // Pull-out point at port height, then the same plan spot at route
                                // height.
                                answer.Add(connectPoint + connectVector * minLength);
                                answer.Add(crossPoint - connectVectorXY * (distance - minLength));
                            }
                            else
                            {
                                // Short run: the rise is at the midpoint.
                                answer.Add(connectPoint + connectVector * distance / 2.0);
                                answer.Add(crossPoint - connectVectorXY * distance / 2.0);
                            }
                        }

                        // The crossing closes the path.
                        answer.Add(crossPoint);
                    }
                }
                else
                {
                    // 交点がルートの範囲外の場合
                    if (Point.Valvavan(connectVectorXY, crossPoint - connectPoint) < 0.0)
                    {
                        // 交点がポートの後方にある場合は、引き出してからルート方向へずらす
                        var bendPoint = connectPoint + connectVector * minLength;
                        // Crossing outside the route and behind the port: pull out, shift along
                        // the route toward it, then come in.
                        var shiftPoint = default(Point);
                        var doubleLength = minLength * 2.0;
                        // The shift uses the same near-end and 2×minLength rules, measured from
                        // the crossing.
                        var distanceS = crossPoint.DistanceXY(detourLine.S);
                        var distanceE = crossPoint.DistanceXY(detourLine.E);
                        // The shift direction follows the route's own direction or its reverse,
                        // depending on which end is nearer.
                        if (distanceS <= distanceE)
                        {
                            if (distanceS > doubleLength - 0.001)
                            {
                                shiftPoint = bendPoint + routeLineVectorXY * distanceS;
                            }
                            else if (distanceE > doubleLength + 0.001)
                            {
                                shiftPoint = bendPoint + routeLineVectorXY * minLength * 2.0;
                            }
                            else
                            {
                                shiftPoint = bendPoint + routeLineVectorXY * distanceE;
                            }
                        }
                        else
                        {
                            if (distanceE > doubleLength - 0.001)
                            {
                                shiftPoint = bendPoint - routeLineVectorXY * distanceE;
                            }
                            else if (distanceS > doubleLength + 0.001)
                            {
                                shiftPoint = bendPoint - routeLineVectorXY * minLength * 2.0;
                            }
                            else
                            {
                                shiftPoint = bendPoint - routeLineVectorXY * distanceS;
                            }
                        }

                        // Where the shifted port line meets the route.
                        if (Line.GetCrossPointXY(shiftPoint, shiftPoint + connectVectorXY,
                            detourLine.S, detourLine.E, ref crossPoint))
                        {
                            crossPoint = detourLine.ProjectXY(crossPoint);
                        }

                        // A rise is placed at the bend when the heights differ.
                        if (!Calc.IsNearValue(shiftPoint.Z, crossPoint.Z))
                        {
                            answer.Add(bendPoint);
                            var z = crossPoint.Z;
                            bendPoint.Z = z;
                            shiftPoint.Z = z;
                        }

                        answer.Add(bendPoint);
                        answer.Add(shiftPoint);
                        answer.Add(crossPoint);
                    }
                    else
                    {
                        // 交点がポートの前方にある場合は、引き出してからルートの中央方向へずらす
                        var distance = crossPoint.DistanceXY(connectPoint);
                        var doubleLength = minLength * 2.0;
                        var threshold = doubleLength - 0.001;
                        var bendPoint = default(Point);
                        // The pull-out is minLength, or half the distance when shorter than
                        // 2×minLength.
                        if (distance >= threshold)
                        {
                            bendPoint = connectPoint + connectVector * minLength;
                        }
                        else
                        {
                            bendPoint = connectPoint + connectVector * distance / 2.0;
                        }

                        // Shift direction points from the crossing to the route's middle.
                        var middleVector = (detourLine.Middle - crossPoint).UnitVectorXY();
                        var shiftPoint = default(Point);
                        var distanceS = crossPoint.DistanceXY(detourLine.S);
                        var distanceE = crossPoint.DistanceXY(detourLine.E);
                        // Shift length follows the same near-end and 2×minLength rules.
                        if (distanceS <= distanceE)
                        {
                            if (distanceS > threshold)
                            {
                                shiftPoint = bendPoint + middleVector * distanceS;
                            }
                            else if (distanceE > doubleLength + 0.001)
                            {
                                shiftPoint = bendPoint + middleVector * minLength * 2.0;
                            }
                            else
                            {
                                shiftPoint = bendPoint + middleVector * distanceE;
                            }
                        }
                        else if (distanceE > threshold)
                        {
                            shiftPoint = bendPoint + middleVector * distanceE;
                        }
                        else if (distanceS > doubleLength + 0.001)
                        {
                            shiftPoint = bendPoint + middleVector * minLength * 2.0;
                        }
                        else
                        {
                            shiftPoint = bendPoint + middleVector * distanceS;
                        }

                        // Crossing of the shifted line with the route.
                        if (Line.GetCrossPointXY(shiftPoint, shiftPoint + connectVectorXY,
                            detourLine.S, detourLine.E, ref crossPoint))
                        {
                            crossPoint = detourLine.ProjectXY(crossPoint);
                        }

                        // The rise is placed at the bend when heights differ.
                        if (!Calc.IsNearValue(shiftPoint.Z, crossPoint.Z))
                        {
                            answer.Add(bendPoint);
                            var z = crossPoint.Z;
                            bendPoint.Z = z;
                            shiftPoint.Z = z;
                        }

                        answer.Add(bendPoint);
                        answer.Add(shiftPoint);
                        answer.Add(crossPoint);
                    }
                }
            }

            // RemoveOnLinePoint drops points that lie on a straight line between their neighbours,
            // so only real bends remain.
            answer.RemoveOnLinePoint();

            GC.KeepAlive(this);
            return answer;
        }

        /// <summary>
        /// 継手とルート端を接続する配管のポイントを取得する
        /// </summary>
        /// <param name="connectPoint1">配置する後付け継手のポイント</param>
        /// <param name="connectVector1">配置する後付け継手のベクトル</param>
        /// <param name="connectPoint2">先行配管端のポイント</param>
        /// <param name="connectVector2">先行配管端のベクトル</param>
        /// <param name="minLength">短辺の配管長さの最低値</param>
        /// <returns>継手とルート端を接続する配管のポイント</returns>
        private PointArray GetRoutePoints(
            Point connectPoint1, Point connectVector1, Point connectPoint2, Point connectVector2, double minLength)
        {
            // Builds a polyline between two ports, each leg at least minLength where possible,
            // ending at connectPoint2.
            var answer = new PointArray();
            var connectVectorXY1 = connectVector1.UnitVectorXY();
            var connectVectorXY2 = connectVector2.UnitVectorXY();
            var routePoint = connectPoint1;

            // 鉛直方向のポートは対象外
            if (connectVector1.IsParallel(Point.ZVector))
            {
                GC.KeepAlive(this);
                return answer;
            }

            // 鉛直方向のルート端は対象外
            if (connectVector2.IsParallel(Point.ZVector))
            {
                GC.KeepAlive(this);
                return answer;
            }

            // 同じ位置にある場合は対象外
            if (routePoint.IsNear(connectPoint2))
            {
                // Ports at the same spot give no path.
                GC.KeepAlive(this);
                return answer;
            }

            // 始点を追加
            answer.Add(routePoint);

            // Directions parallel in plan.
            if (connectVectorXY1.IsParallel(connectVectorXY2))
            {
                // ポートとルート端が平行な場合
                var valvavanValue1 = Point.Valvavan(connectVectorXY1, connectPoint2 - routePoint);
                // These two values, by their sign, tell whether each port lies behind the other.
                var valvavanValue2 = Point.Valvavan(connectVectorXY2, routePoint - connectPoint2);

                // Neither lies behind the other beyond 0.001, so they face each other.
                if (!(valvavanValue1 <= -0.001) && !(valvavanValue2 <= -0.001))
                {
                    // 互いに相手の前方にある場合
                    var distance = System.Math.Abs(Point.Valvavan(connectVectorXY1, connectPoint2 - routePoint));
                    // Legs: minLength from the first port and the rest from the second; under
                    // 2×minLength both are half the distance.
                    var length1 = minLength;
                    var length2 = distance - minLength;
                    // Example: distance 150 with minLength 100 gives two legs of 75.
                    if (distance < minLength * 2.0)
                    {
                        var halfLength = distance * 0.5;
                        length1 = halfLength;
                        length2 = halfLength;
                    }

                    var point1 = routePoint + connectVector1 * length1;
                    var point2 = connectPoint2 + connectVector2 * length2;
                    var z = point2.Z;
                    // A height difference adds a rise at the first point.
                    if (!Calc.IsNearValue(point1.Z, z))
                    {
                        answer.Add(point1);
                        point1.Z = z;
                    }

                    answer.Add(point1);
                    answer.Add(point2);
                }
                else
                {
                    // 互いに引き出してから横に接続する
                    var bendPoint1 = routePoint + connectVector1 * minLength;
                    var bendPoint2 = connectPoint2 + connectVector2 * minLength;
                    // The sideways direction is flipped to point toward the second bend.
                    var directionVector1 = connectVectorXY1.Vertical();
                    var directionVector2 = -directionVector1;
                    if (Point.Valvavan(directionVector1, bendPoint2 - bendPoint1) < 0.0)
                    {
                        directionVector1 = -directionVector1;
                        directionVector2 = -directionVector2;
                    }

                    // Sideways gap between the two pull-outs.
                    var offset = Point.Valvavan(directionVector1, bendPoint2 - bendPoint1);
                    var doubleLength = minLength * 2.0;
                    var length1 = doubleLength;
                    var length2 = offset - doubleLength;
                    // Zero gap: the second direction flips and both legs are 2×minLength.
                    if (Calc.IsNearZero(offset))
                    {
                        directionVector2 = -directionVector2;
                        length1 = doubleLength;
                        length2 = doubleLength;
                    }
                    else if (offset < minLength * 4.0)
                    {
                        // Gap under 4×minLength: both legs are half the gap.
                        var halfLength = offset * 0.5;
                        length1 = halfLength;
                        length2 = halfLength;
                    }

                    var point1 = bendPoint1 + directionVector1 * length1;
                    var point2 = bendPoint2 + directionVector2 * length2;
                    var z = point2.Z;
                    if (!Calc.IsNearValue(point1.Z, z))
                    {
                        answer.Add(bendPoint1);
                        bendPoint1.Z = z;
                        point1.Z = z;
                    }

                    answer.Add(bendPoint1);
                    answer.Add(point1);
                    answer.Add(point2);
                    answer.Add(bendPoint2);
                }
            }
            else
            {
                // ポートとルート端が平行でない場合は、延長線の交点を求める
                var crossPoint = default(Point);
                // Not parallel: crossing of the two port lines, projected onto the first port's
                // line.
                if (Line.GetCrossPointXY(routePoint, routePoint + connectVectorXY1,
                    connectPoint2, connectPoint2 + connectVectorXY2, ref crossPoint))
                {
                    crossPoint = Line.ProjectXY(routePoint, routePoint + connectVector1, crossPoint);
                }
                // Signs tell whether the crossing is ahead of or behind each port.
                var valvavanPointRoute = Point.Valvavan(connectVectorXY1, crossPoint - routePoint);
                var valvavanCrossRoute = Point.Valvavan(connectVectorXY2, crossPoint - connectPoint2);

                // Crossing behind the first port.
                if (valvavanPointRoute <= -0.001)
                {
                    // Behind both: pull out both and join with one sideways leg.
                    if (valvavanCrossRoute <= -0.001)
                    {
                        // 交点が両方の後方にある場合
                        var bendPoint1 = routePoint + connectVector1 * minLength;
                        var bendPoint2 = connectPoint2 + connectVector2 * minLength;
                        // Sideways toward the second pull-out.
                        var directionVector = connectVectorXY1.Vertical();
                        if (Point.Valvavan(directionVector, bendPoint2 - bendPoint1) < 0.0)
                        {
                            directionVector = -directionVector;
                        }

                        // The sideways leg equals the gap, or 2×minLength when the gap is zero.
                        var offset = Point.Valvavan(directionVector, bendPoint2 - bendPoint1);
                        var length = offset;
                        // Zero gap uses 2×minLength.
                        if (Calc.IsNearZero(offset))
                        {
                            length = minLength * 2.0;
                        }

                        var point1 = bendPoint1 + directionVector * length;
                        var z = bendPoint2.Z;
                        if (!Calc.IsNearValue(point1.Z, z))
                        {
                            answer.Add(bendPoint1);
                            bendPoint1.Z = z;
                            point1.Z = z;
                        }

                        answer.Add(bendPoint1);
                        answer.Add(point1);
                        answer.Add(bendPoint2);
                    }
                    else
                    {
                        // 交点がポートの後方にある場合
                        var bendPoint1 = routePoint + connectVector1 * minLength;
                        // Behind only the first port: pull out, turn toward the second port's
                        // side, then come in.
                        var directionVector1 = connectVectorXY1.Vertical();
                        var directionVector2 = -directionVector1;
                        // The turn follows the second port's direction.
                        if (Point.Valvavan(directionVector1, connectVectorXY2) <= -0.001)
                        {
                            directionVector1 = -directionVector1;
                            directionVector2 = -directionVector2;
                        }

                        // Gap measured from the first pull-out to the second port.
                        var offset = Point.Valvavan(directionVector1, connectPoint2 - bendPoint1);
                        var doubleLength = minLength * 2.0;
                        var length1 = doubleLength;
                        var length2 = offset - doubleLength;
                        // Zero gap and gaps under 4×minLength adjust the legs as in the parallel
                        // case.
                        if (Calc.IsNearZero(offset))
                        {
                            directionVector2 = directionVector1;
                            length1 = doubleLength;
                            length2 = doubleLength;
                        }
                        else if (offset < minLength * 4.0)
                        {
                            var halfLength = offset * 0.5;
                            length1 = halfLength;
                            length2 = halfLength;
                        }

                        var point1 = bendPoint1 + directionVector1 * length1;
                        var point2 = connectPoint2 + directionVector2 * length2;
                        var z = point2.Z;
                        if (!Calc.IsNearValue(point1.Z, z))
                        {
                            answer.Add(bendPoint1);
                            bendPoint1.Z = z;
                            point1.Z = z;
                        }

                        answer.Add(bendPoint1);
                        answer.Add(point1);
                        answer.Add(point2);
                    }
                }
                else if (valvavanCrossRoute <= -0.001)
                {
                    // 交点がルート端の後方にある場合
                    var bendPoint2 = connectPoint2 + connectVector2 * minLength;
                    // Behind only the route end: mirror of the case above, working from the second
                    // port's pull-out.
                    var directionVector2 = -connectVectorXY1;
                    var directionVector1 = connectVectorXY1;
                    // Gap from the second pull-out back to the first port.
                    var offset = Point.Valvavan(directionVector2, routePoint - bendPoint2);
                    var doubleLength = minLength * 2.0;
                    var length2 = doubleLength;
                    var length1 = offset - doubleLength;
                    // Zero gap uses 2×minLength legs in the same direction.
                    if (Calc.IsNearZero(offset))
                    {
                        directionVector2 = directionVector1;
                        length2 = doubleLength;
                        length1 = doubleLength;
                    }
                    else if (offset < minLength * 4.0)
                    {
                        var halfLength = offset * 0.5;
                        length2 = halfLength;
                        length1 = halfLength;
                    }

                    var point2 = bendPoint2 + directionVector2 * length2;
                    var point1 = routePoint + directionVector1 * length1;
                    var z = point2.Z;
                    if (!Calc.IsNearValue(point1.Z, z))
                    {
                        answer.Add(point1);
                        point1.Z = z;
                    }

                    answer.Add(point1);
                    answer.Add(point2);
                    answer.Add(bendPoint2);
                }
                else if (!Calc.IsNearZero(valvavanPointRoute)
                      && !Calc.IsNearZero(valvavanCrossRoute))
                {
                    // 交点が両方の前方にある場合
                    var z = connectPoint2.Z;
                    // Ahead of both: a single corner at the crossing, with a rise there to the
                    // second port's height.
                    if (!Calc.IsNearValue(crossPoint.Z, z))
                    {
                        answer.Add(crossPoint);
                        crossPoint.Z = z;
                    }

                    answer.Add(crossPoint);
                }
                else
                {
                    // 交点がいずれかの端点と重なる場合
                    var length1 = minLength;
                    // Crossing on a port's own point: pull-outs are 2×minLength at zero, a third
                    // of the distance under 3×minLength, otherwise minLength.
                    if (Calc.IsNearZero(valvavanPointRoute))
                    {
                        length1 = minLength * 2.0;
                    }
                    else if (valvavanPointRoute < minLength * 3.0)
                    {
                        length1 = valvavanPointRoute / 3.0;
                    }

                    // The same rule for the second port.
                    var length2 = minLength;
                    if (Calc.IsNearZero(valvavanCrossRoute))
                    {
                        length2 = minLength * 2.0;
                    }
                    else if (valvavanCrossRoute < minLength * 3.0)
                    {
                        length2 = valvavanCrossRoute / 3.0;
                    }

                    // Pull-out points along each port's 3D direction.
                    var bendPoint1 = routePoint + connectVector1 * length1;
                    var bendPoint2 = connectPoint2 + connectVector2 * length2;
                    // A corner aligned with the second port's direction, lined up with the second
                    // pull-out.
                    var point1 = bendPoint1 + connectVectorXY2 * Point.Valvavan(connectVectorXY2, bendPoint2 - bendPoint1);
                    var z = bendPoint2.Z;
                    if (!Calc.IsNearValue(point1.Z, z))
                    {
                        answer.Add(bendPoint1);
                        bendPoint1.Z = z;
                        point1.Z = z;
                    }

                    answer.Add(bendPoint1);
                    answer.Add(point1);
                    answer.Add(bendPoint2);
                }
            }

            // Every path ends at the second port.
            answer.Add(connectPoint2);
            // Points on a straight run are removed.
            answer.RemoveOnLinePoint();

            GC.KeepAlive(this);
            return answer;
        }

        /// <summary>
        /// 部材アイテムの帳票と配光データをキャッシュする
        /// </summary>
        /// <param name="partsItem">部材アイテム</param>
        /// <param name="sharing">共有</param>
        private void SetDrawingPartsCache(PartsItem partsItem, bool sharing)
        {
            // リビジョン付き帳票のキャッシュ
            if (partsItem.IsNeedRevision() &&
                !CachePartsSheets.ContainsSheet(partsItem.SheetID, partsItem.SheetRevisionID))
            {
                // リビジョンのキャッシュ情報
                partsItem.ParentSheet.SetCacheData(true);
                // Revision sheets are cached once per sheet and revision, with the item recorded
                // under its full ID plus revision.
                AddPartsItemToTemporary(partsItem.FullID + "\\" + partsItem.SheetRevisionID);
                CachePartsSheets.Add(partsItem.ParentSheet, true);
            }

            // 配光データのキャッシュ
            var luminKey = partsItem.GetPropertyValue("Lp_Key");
            // Light data is copied only for items with a light key.
            if (!string.IsNullOrEmpty(luminKey))
            {
                // Shared items read light data from the shared folder, others from the local one,
                // with the standard folder passed as well.
                var path = Application.Directories.Parts.CommonLuminousPlanner;
                if (sharing)
                {
                    path = Application.SharingSettings.FullPathLuminousPlanner;
                }
                // The data read is written to the drawing's light data store.
                var luminData = new LightDistributionDatas().GetLightDistributionDataFromFile(
                    Application.Directories.Parts.ProgramLuminousPlannerStandard, path, luminKey);
                LpLightDistributionDatas.SetLightDistributionDataToFile(luminData);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// JSONファイル出力
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="data">JSONファイル出力データ</param>
        private void SaveJson(string path, NorleTiaJsonData data)
        {
            // FileMode.Create overwrites an earlier file of the same name.
            using (var fileStream = new System.IO.FileStream(path, System.IO.FileMode.Create))
            {
                // The DataMember names decide the JSON keys; members without DataMember are not
                // written.
                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(
                    typeof(NorleTiaJsonData));
                serializer.WriteObject(fileStream, data);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// JSONファイル読込
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>JSONファイル入力データ</returns>
        private NorleTiaJsonData LoadJson(string path)
        {
            NorleTiaJsonData data;
            // No catch: a missing file or bad JSON throws to ApplyResults() and on to the update
            // button handler.
            using (var fileStream = new System.IO.FileStream(path, System.IO.FileMode.Open))
            {
                // Missing objects are filled in by the OnDeserialized handlers.
                data = (NorleTiaJsonData)new System.Runtime.Serialization.Json.DataContractJsonSerializer(
                    typeof(NorleTiaJsonData)).ReadObject(fileStream);
            }

            GC.KeepAlive(this);
            return data;
        }

        /// <summary>
        /// メッセージ表示
        /// </summary>
        /// <param name="code">結果コード</param>
        /// <param name="message">メッセージ</param>
        private void ShowMessage(int code, string message)
        {
            // Code from the first field of the end marker; -1 when it could not be read.
            switch (code)
            {
                // A fixed warning asking the user to update the building or condition names.
                case 1100:
                    // 基本情報なし
                    Application.MessageBox.ShowWarning("物件名または計算条件名が見つかりませんでした。" +
                                           "DK-BIMクライアントが起動中の場合、[更新]を押下すると、" +
                                           "新規物件名または新規計算条件名の内容が反映されます。");
                    break;

                // These codes show the program's message as a warning.
                case 1200:
                case 1210:
                case 1220:
                    // 部屋情報不足
                    Application.MessageBox.ShowWarning(message);
                    break;

                // Also shown as a warning with the program's message.
                case 9020:
                case 9030:
                    // 処理の停止
                    Application.MessageBox.ShowWarning(message);
                    break;

                // Every other code, -1 included, is shown as an error with the message; a null
                // message becomes empty text in string.Format.
                default:
                    Application.MessageBox.ShowError(string.Format("DK-BIMクライアントの呼び出しでエラーが発生しました。({0})", message));
                    break;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// パネル設定
        /// </summary>
        private void SetPanel()
        {
            // Each panel is made when its state is entered and removed when left, with handlers
            // attached to each new instance only.
            if (status == CommandStatus.Begin)
            {
                // 「冷媒選択」の場合
                if (panel == null)
                {
                    // Created once per stay in Begin.
                    this.panel = new NorleTiaSelectPartsPanel();
                    this.panel.StartButtonClicked += new EventHandler(StartButtonClicked);
                    AddPanel(panel);
                }
                // The target panel lives alongside the start panel.
                if (targetPanel == null)
                {
                    this.targetPanel = new NorleTiaSelectPartsTargetPanel();
                    this.targetPanel.TargetChanged += new EventHandler(TargetChanged);
                    this.targetPanel.TargetConditionChanged += new EventHandler(TargetConditionChanged);
                    AddPanel(targetPanel);
                }
            }
            else
            {
                // 「冷媒選択」以外の場合
                if (panel != null)
                {
                    // Leaving Begin sets both references to null, which the null checks elsewhere
                    // rely on.
                    RemovePanel(panel);
                    panel = null;
                }
                if (targetPanel != null)
                {
                    RemovePanel(targetPanel);
                    targetPanel = null;
                }
            }
            // The wait panel exists only in Wait.
            if (status == CommandStatus.Wait)
            {
                // 「計算中」の場合
                if (waitPanel == null)
                {
                    this.waitPanel = new NorleTiaSelectPartsWaitPanel();
                    this.waitPanel.CancelButtonClicked += new EventHandler(CancelButtonClicked);
                    AddPanel(waitPanel);
                }
            }
            else
            {
                // 「計算中」以外の場合
                if (waitPanel != null)
                {
                    RemovePanel(waitPanel);
                    waitPanel = null;
                }
            }
            // The result panel exists only in Calculated.
            if (status == CommandStatus.Calculated)
            {
                // 「計算結果反映」の場合
                if (resultPanel == null)
                {
                    this.resultPanel = new NorleTiaSelectPartsResultPanel();
                    this.resultPanel.UpdateButtonClicked += new EventHandler(UpdateButtonClicked);
                    this.resultPanel.CancelButtonClicked += new EventHandler(CancelButtonClicked);
                    AddPanel(resultPanel);
                }
            }
            else
            {
                // 「計算結果反映」以外の場合
                if (resultPanel != null)
                {
                    RemovePanel(resultPanel);
                    resultPanel = null;
                }
            }


        }

        /// <summary>
        ///  パネル内「計算対象」変更イベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">EventArgs</param>
        private void TargetChanged(object sender, EventArgs e)
        {
            // Changing the target discards the earlier selection and its dummy entries.
            selectEntity.Clear();
            selectedRefrigerantEntities.Clear();
            ClearDummySelectEntity();
            // Selection mode: start is disabled until a system is picked, and the selection set is
            // handed to the framework.
            if (targetPanel.IsSelectedEntities)
            {
                // OnSelectChangedEntity enables the button again when a system is accepted.
                panel.StartButtonEnabled = false;
                SelectItem = selectEntity;
                OperationMessage = "冷媒系統を選択してください";
            }
            else
            {
                // Drawing or view mode needs no pick.
                panel.StartButtonEnabled = true;
                SelectItem = null;
                OperationMessage = null;
            }
        }

        /// <summary>
        ///  パネル内「計算対象」条件変更イベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">EventArgs</param>
        private void TargetConditionChanged(object sender, EventArgs e)
        {
            // Reselecting makes OnSelectingEntity test the current picks again under the new
            // restriction.
            selectEntity.ReSelecting();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パネル内「冷媒選択」クリック時のイベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">EventArgs</param>
        private void StartButtonClicked(object sender, EventArgs e)
        {
            // Same entry point as Enter.
            StartSelectParts();
        }

        /// <summary>
        /// パネル内「キャンセル」クリック時のイベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">EventArgs</param>
        private void CancelButtonClicked(object sender, EventArgs e)
        {
            // Shared by the wait and result panels: polling stops, the folder is closed with an
            // exit marker, and the panels return to Begin.
            CancelWatchDirectory();
            ClearWorkDirectory();
            SetPanel();
        }

        /// <summary>
        /// パネル内「更新」クリック時のイベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">EventArgs</param>
        private void UpdateButtonClicked(object sender, EventArgs e)
        {
            // On success the folder is closed and the command ends; after a cancelled dialog the
            // state and folder stay as they are.
            if (ApplyResults() == true)
            {
                ClearWorkDirectory();
                CommandEnd();
            }
        }

        /// <summary>
        /// 「ファイル存在監視」タイマーのイベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">ElapsedEventArgs</param>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Ticks outside Wait do nothing, including any still queued after a stop.
            if (status == CommandStatus.Wait)
            {
                // 出力終了ファイルが作成されているかチェックする
                const string FILENAME_PROC_CALCE = "proc_calcE.txt";
                // The end marker must be named proc_calcE.txt in the work directory.
                string path = System.IO.Path.Combine(workDirectory, FILENAME_PROC_CALCE);
                // Only existence is tested; content is read below.
                if (System.IO.File.Exists(path))
                {
                    string[] lines = null;
                    // A file still locked for writing throws IOException; that tick is dropped and
                    // the next one tries again.
                    try
                    {
                        lines = System.IO.File.ReadAllLines(path, System.Text.Encoding.UTF8);
                    }
                    catch (System.IO.IOException)
                    {
                        // ファイルがロックされている等の場合
                        GC.KeepAlive(this);
                        return;
                    }

                    // -1 stays when the line is empty or does not start with a number.
                    int code = -1;
                    string message = null;
                    // An empty file leaves the code at -1 and is treated as a failure.
                    if (lines.Length >= 1)
                    {
                        if (lines[0] != null)
                        {
                            // The line is split on every colon: "1210:text" gives code 1210 and
                            // message text, and "9020:a:b" gives message a.
                            string[] fields = lines[0].Split(':');

                            if (fields.Length >= 1)
                            {
                                // TryParse writes 0 on failure, so the code is set back to -1 then.
                                if (!int.TryParse(fields[0], out code))
                                {
                                    code = -1;
                                }
                            }
                            // The message is only the second field.
                            if (fields.Length >= 2)
                            {
                                message = fields[1];
                            }
                        }

                        // Code 0 is the only success: polling stops, and the result panel appears.
                        if (code == 0)
                        {
                            // 出力結果取得成功
                            EndWatchDirectory();
                            SetPanel();
                        }
                    }

                    // Any other code stops polling, closes the folder, shows the message and
                    // returns to Begin.
                    if (code != 0)
                    {
                        // 出力結果の取得に失敗したため、エラー表示
                        CancelWatchDirectory();
                        ClearWorkDirectory();
                        ShowMessage(code, message);
                        SetPanel();
                    }
                }
            }
        }

        /// <summary>
        /// 冷媒配管自動接続デバッグ処理
        /// </summary>
        private void AutoConnectDebug()
        {
            // 属性複写対象となるルートを検索する
            const string DebugPath = "NORLETIA.AutoConnectDebug.AttributeCopyEntity";
            // This runs before any panel exists, so targetPanel is null and the restricted mode
            // applies.
            bool isDorritorPartsOnly = targetPanel == null || targetPanel.IsDorritorPartsOnly;
            // 0 means no route was marked as the copy source.
            uint attributeCopyTargetID = 0u;
            // The first route whose DrawingNote equals the debug text becomes the source of
            // attributes.
            foreach (DbEntity entity in Database.get_Entities(typeof(FacilityEntity)))
            {
                var refrigerant = (FacilityEntity)entity;
                if (!refrigerant.IsRoute())
                {
                    continue;
                }

                // Exact match with the constant text.
                if (entity.GetParameter("DrawingNote") == DebugPath)
                {
                    attributeCopyTargetID = entity.ID;
                    break;
                }
            }

            // Without a marked route nothing is drawn.
            if (attributeCopyTargetID == 0u)
            {
                GC.KeepAlive(this);
                return;
            }

            // 2要素のグループから室内機とBSユニットまたは冷媒管を探してルートを作成する
            var gids = Database.GetGroupDictionary();
            foreach (uint gid in gids.Keys)
            {
                var entities = gids[gid];
                // A group of two should hold one indoor unit and either a BS unit or a refrigerant
                // pipe.
                if (entities.Count == 2)
                {
                    FacilityEntity targetIndoorUnit = null;
                    FacilityEntity targetCenterPiece = null;
                    FacilityEntity targetRoute = null;

                    // A member can match more than one test; the last match of each kind wins.
                    foreach (DbEntity target in entities)
                    {
                        if (IsIndoorUnit(target, true, !isDorritorPartsOnly))
                        {
                            targetIndoorUnit = (FacilityEntity)target;
                        }
                        if (IsBsUnitSelector(target, true, false) || IsBsUnitHeader(target, true, false))
                        {
                            targetCenterPiece = (FacilityEntity)target;
                        }
                        if (IsRefrigerantPipe(target))
                        {
                            targetRoute = (FacilityEntity)target;
                        }
                    }

                    // Nothing happens without an indoor unit.
                    if (targetIndoorUnit != null)
                    {
                        // ルート始点の取得
                        var indoorPipePortNo = GetUpStreamRefrigerantPortNo(targetIndoorUnit);
                        // The upstream refrigerant port of the indoor unit is the start; 0 means
                        // none.
                        if (indoorPipePortNo != 0)
                        {
                            if (targetCenterPiece != null)
                            {
                                // ルート終点の取得
                                var targetCenterPiecePortNos = GetDownStreamRefrigerantPortNoArray(targetCenterPiece, true);
                                // The BS unit's first free downstream port is the end.
                                if (targetCenterPiecePortNos.Length >= 1)
                                {
                                    // BSユニット
                                    CreateRoute(targetIndoorUnit, indoorPipePortNo,
                                                targetCenterPiece, targetCenterPiecePortNos[0], attributeCopyTargetID);
                                }
                            }
                            // A pipe in the group is joined on its line, with end port 0.
                            if (targetRoute != null)
                            {
                                CreateRoute(targetIndoorUnit, indoorPipePortNo,
                                            targetRoute, 0, attributeCopyTargetID);
                            }
                        }
                    }
                }
            }

            // Created routes are written in one flush.
            FlushUpdateEntities();
        }
    }
}
