/*
 * Declares value types for data link and electric board management: the primary item kinds of a
 * board, a width and height pair for resizing a figure, and the kinds of table cell and secondary
 * setting item. It also declares the flag set that draws a system diagram, circuit shapes, phase
 * kinds and exporter point shapes. Only DataLinkImageSize carries fields; the rest are integer
 * codes stored and compared by number. Several enums keep a documented core followed by members
 * with explicit numbers. Same-named members in different enums here do not share numbers, so
 * casting one enum to another by number does not map same-named members.
 */
using System;

namespace ValleLia.Tools
{
    /// <summary>データリンクで分電盤の一次項目の種類を表します。</summary>
    public enum DataLinkElBoardPrimaryItemType
    {
        /// <summary>
        /// None is 0, which a default-initialized field holds, so an unset primary item reads as
        /// None.
        /// </summary>
        None = 0,

        /// <summary>電源の種類のデータを表します。</summary>
        PowerSupplyType = 1,

        /// <summary>相のデータを表します。</summary>
        Phase = 2,

        /// <summary>電圧のデータを表します。</summary>
        Voltage = 3,
        // 呼び出し側が使う項目
        MainLinePhase = 4,
        /// <summary>
        /// The main-line members take 4 to 6 after Voltage = 3. MainLinePhase here is 4, while
        /// ElectricBoardTypeSettingSecondaryItemType.MainLinePhase is 190.
        /// </summary>
        MainLinePowerSupplyType = 5,
        MainLineVoltage = 6,
    }

    /// <summary>データリンクで図のサイズを変更するためのデータです。</summary>
    public struct DataLinkImageSize
    {
        /// <summary>横幅のみ更新するフラグ</summary>
        public bool UpdateWidth;
        /// <summary>横幅</summary>
        public double Width;
        /// <summary>高さ</summary>
        public double Height;
    }

    /// <summary>分電盤管理の表のセルで使うデータの種類です。</summary>
    public enum ElectricBoardManagementSecondaryTableCellType : byte
    {
        /// <summary>未分類</summary>
        None = 0,

        /// <summary>文字列</summary>
        Text = 1,

        /// <summary>小数点を含んでいます。</summary>
        Double = 2,

        /// <summary>分電盤アイテムが表示される場所。</summary>
        BoardItem = 3,

        /// <summary>幹線が表示される場所。</summary>
        MainLineItem = 4,

        /// <summary>回路が表示される場所。</summary>
        CircuitItem = 5,

        /// <summary>
        /// The backing type is byte, so every member must stay within 0 to 255; the members
        /// currently fill 0 to 8 without gaps.
        /// </summary>
        OldPhaseType = 6,

        /// <summary>
        /// CircuitType is 7 in this enum but 2 in ElectricBoardTypeSettingSecondaryItemType, and
        /// Text is 1 here but 277 there, so the two cannot be converted by number.
        /// </summary>
        CircuitType = 7,

        /// <summary>結線図。</summary>
        SystemDiagram = 8,
    }

    /// <summary>結線図の形状を表します。</summary>
    [Flags]
    public enum ElectricBoardManagementSystemDiagramShape
    {
        /// <summary>
        /// None is 0, the empty flag set. The documented flags are single bits: Left 1, Right 2, Up
        /// 4, Down 8, BMark 256 and ConnectMark 65536. Masking splits a value: Left | Up | BMark =
        /// 261 gives 261 &amp; Pure = 5 and 261 &amp; Mark = 256.
        /// </summary>
        None = 0,

        /// <summary>左</summary>
        Left = 1 << 0,

        /// <summary>右</summary>
        Right = 1 << 1,

        /// <summary>上</summary>
        Up = 1 << 2,

        /// <summary>下</summary>
        Down = 1 << 3,

        /// <summary>B印</summary>
        BMark = 1 << 8,

        /// <summary>接続印</summary>
        ConnectMark = 1 << 16,

        /// <summary>形（上下左右）だけを取り出すマスク</summary>
        Pure = Left | Right | Up | Down,

        /// <summary>印だけを取り出すマスク</summary>
        Mark = BMark | ConnectMark,
        // 呼び出し側が使う項目
        BOARD = 1 << 17,
        /// <summary>
        /// BOARD and the members from here down to Vertical each take one bit from 17 to 28 (131072
        /// to 268435456). These bits lie outside both Pure and Mark, so masking with either mask
        /// drops them.
        /// </summary>
        GroundIndicator = 1 << 18,
        MainLineMark = 1 << 19,
        PhaseRotationRelay = 1 << 20,
        Point = 1 << 21,
        SetBox = 1 << 22,
        TRIANGLE = 1 << 23,
        /// <summary>
        /// BoardMark, Bottom, DownLeft, Top and Vertical are written as decimals but are the single
        /// bits 1 &lt;&lt; 24 to 1 &lt;&lt; 28. The highest, 268435456, still fits the int backing
        /// type.
        /// </summary>
        BoardMark = 16777216,
        Bottom = 33554432,
        /// <summary>
        /// DOWN, LEFT, RIGHT and UP have the same values as Down, Left, Right and Up and add no
        /// bits. Enum.ToString may print either spelling for those values.
        /// </summary>
        DOWN = Down,
        DownLeft = 67108864,
        LEFT = Left,
        RIGHT = Right,
        /// <summary>
        /// Top (bit 27) and Bottom (bit 25) are separate from Up (4) and Down (8), so a test for Up
        /// does not see Top.
        /// </summary>
        Top = 134217728,
        UP = Up,
        Vertical = 268435456,
    }

    /// <summary>分電盤種類設定の二次項目の種類です。</summary>
    public enum ElectricBoardTypeSettingSecondaryItemType : uint
    {
        /// <summary>自由に扱えます。</summary>
        Free = 0,

        /// <summary>幹線番号</summary>
        MainLineNumber = 1,

        /// <summary>回路種類</summary>
        CircuitType = 2,

        /// <summary>回路番号</summary>
        CircuitNumber = 3,

        /// <summary>回路番号の添え字キー</summary>
        CircuitNumberSubscriptKey = 4,

        /// <summary>負荷名称</summary>
        LoadName = 5,

        /// <summary>電圧</summary>
        Voltage = 6,

        /// <summary>相数</summary>
        Phase = 7,

        /// <summary>負荷容量計［kVA］数値入力</summary>
        LoadCapacityAllSum_kVA = 8,

        /// <summary>負荷容量計［VA］数値入力</summary>
        LoadCapacityAllSum_VA = 9,

        /// <summary>負荷容量計［kW］数値入力</summary>
        LoadCapacityAllSum_kW = 10,

        /// <summary>負荷容量計［W］数値入力</summary>
        LoadCapacityAllSum_W = 11,

        /// <summary>負荷容量個別［kVA］数値入力</summary>
        LoadCapacityIndividual_kVA = 12,

        /// <summary>負荷容量個別［VA］数値入力</summary>
        LoadCapacityIndividual_VA = 13,

        /// <summary>負荷容量個別［kW］数値入力</summary>
        LoadCapacityIndividual_kW = 14,

        /// <summary>負荷容量個別［W］数値入力</summary>
        LoadCapacityIndividual_W = 15,

        /// <summary>台数</summary>
        PartCount = 16,

        /// <summary>部品コード</summary>
        PartsCode = 17,

        /// <summary>部品名称</summary>
        PartsItemName = 18,

        /// <summary>運転最大電流（個別値）</summary>
        OpeMaxCurrentIndividual = 19,

        /// <summary>施工区分</summary>
        ConstructionSection = 20,

        /// <summary>始動方式</summary>
        StartMethod = 21,

        /// <summary>運転定格電流計［A］数値入力</summary>
        OpeRatedCurrentAllSum_A = 22,

        /// <summary>運転最大電流計［A］数値入力</summary>
        OpeMaxCurrentAllSum_A = 23,

        /// <summary>運転定格電流個別</summary>
        OpeRatedCurrentIndividual = 24,

        /// <summary>回路番号の添え字リスト</summary>
        CircuitNumberSubscriptList = 25,

        /// <summary>電源の種類</summary>
        PowerSupplyType = 26,

        /// <summary>運転定格電流計［kA］数値入力</summary>
        OpeRatedCurrentAllSum_kA = 27,

        /// <summary>運転最大電流計［kA］数値入力</summary>
        OpeMaxCurrentAllSum_kA = 28,

        /// <summary>回路番号の添え字リスト2</summary>
        CircuitNumberSubscript2List = 29,

        /// <summary>回路番号の添え字リスト3</summary>
        CircuitNumberSubscript3List = 30,

        /// <summary>幹線分岐番号</summary>
        MainLineBranchNumber = 31,

        /// <summary>幹線用電線材質</summary>
        MainLineMaterial = 32,

        /// <summary>幹線用電線サイズ</summary>
        MainLineSize = 33,

        /// <summary>幹線用配管</summary>
        MainLinePipe = 34,

        /// <summary>幹線長さ</summary>
        MainLineLength = 35,

        /// <summary>
        /// SystemDiagram here is 36, while
        /// ElectricBoardManagementSecondaryTableCellType.SystemDiagram is 8.
        /// </summary>
        SystemDiagram = 36,

        CombinedSystemDiagram = 37
        ,
        // 呼び出し側が使う項目
        A = 38,
        /// <summary>
        /// Every member in this block carries an explicit number, starting right after
        /// CombinedSystemDiagram = 37. Moving or inserting lines therefore changes no stored value,
        /// but a new member needs a number not yet used. The backing type is uint, so no member can
        /// be negative.
        /// </summary>
        ActiveLoadCapacity = 39,
        ActiveProbableLoadCapacity = 40,
        AdditionalCharacter = 41,
        AMax = 42,
        ARated = 43,
        Blank = 44,
        BoardName = 45,
        BoardVoltage = 46,
        BottomPanelListTable = 47,
        BranchMaterial = 48,
        BranchNumber = 49,
        BranchSize = 50,
        BranchTubeCount = 51,
        BranchWireLength = 52,
        BreakerRatedCurrentValue = 53,
        BreakingCapacity = 54,
        CardPartsItemPartsCode = 55,
        CardPartsItemPartsItemName = 56,
        ChildBoard = 57,
        CircuitBranchCircuitType = 58,
        CircuitDemandFactor = 59,
        CircuitFloor = 60,
        CircuitIndex = 61,
        CircuitLoad1 = 62,
        CircuitLoad2Sum = 63,
        CircuitLoad3Sum = 64,
        CircuitLoad4Sum = 65,
        CircuitLoad5Sum = 66,
        CircuitLoadCapacityAllSum = 67,
        CircuitLoadCapacitySum = 68,
        CircuitMaxCurrentValue = 69,
        CircuitNumberName = 70,
        CircuitNumberSubscript = 71,
        /// <summary>
        /// CircuitNumberSubScript differs from CircuitNumberSubscript (71) only in letter case and
        /// is a separate value, 72. Both differ from CircuitNumberSubscriptKey (4) and
        /// CircuitNumberSubscriptList (25).
        /// </summary>
        CircuitNumberSubScript = 72,
        CircuitNumberSubscript2 = 73,
        CircuitNumberSubscript3 = 74,
        CircuitPhase = 75,
        CircuitStartMethod = 76,
        CircuitUsingPower = 77,
        CircuitUsingPowerPhaseR = 78,
        CircuitUsingPowerPhaseS = 79,
        CircuitUsingPowerPhaseT = 80,
        CombinedSystemDiagramType = 81,
        ConstructionSections = 82,
        Current = 83,
        Custom = 84,
        CustomDependentTable = 85,
        DdcName = 86,
        DemandLoadCapacityAllSum = 87,
        DemandLoadCapacityIndividual = 88,
        DemandLoadCapacityPowerAllSum = 89,
        DemandLoadCapacityPowerIndividual = 90,
        DetectorAmount = 91,
        DistributingBoard = 92,
        DpeDecameter = 93,
        ElecMachine = 94,
        ElectricBoardPanelCircuitTable = 95,
        /// <summary>
        /// Number 96 is not used; the count goes from ElectricBoardPanelCircuitTable = 95 to
        /// EquipmentCapacity = 97.
        /// </summary>
        EquipmentCapacity = 97,
        EquipmentCapacityVA = 98,
        EquipmentNumberN = 99,
        EquipmentNumberNf = 100,
        FloorName = 101,
        FloorPlanCode = 102,
        FreeText = 103,
        FreeTextForGearingText = 104,
        FreeTextForMotorOutput = 105,
        FreeTextForVoltage = 106,
        GearItem = 107,
        High = 108,
        IndividualEquipmentCapacity = 109,
        IndividualEquipmentCapacityVA = 110,
        IndividualFreeNumber = 111,
        IndividualFreeText = 112,
        IndividualPowerCapacity = 113,
        IndividualPowerCapacityW = 114,
        InnerOutputKVA = 115,
        InnerOutputKW = 116,
        InputCapacityAll = 117,
        InputCapacityIndividual = 118,
        /// <summary>
        /// The Item_BTS members are numbered by their place in the list, not by the digits in their
        /// names: Item_BTS10_LoadCapacity_VA is 119 and Item_BTS2_Icon is 126.
        /// </summary>
        Item_BTS10_LoadCapacity_VA = 119,
        Item_BTS11_LoadCapacity_kW = 120,
        Item_BTS12_LoadCapacity_W = 121,
        Item_BTS13_LoadCurrent_A = 122,
        Item_BTS14_OutputType = 123,
        Item_BTS15_Capacity_kVA = 124,
        Item_BTS16_Capacity_VA = 125,
        Item_BTS2_Icon = 126,
        Item_BTS20_Enclosure = 127,
        Item_BTS23_WiringTubeSize = 128,
        Item_BTS24_WiringBoxDepth = 129,
        Item_BTS25_ClassicalFuse_A = 130,
        Item_BTS28_SpecificationName = 131,
        Item_BTS29_BreakerFrame_AF = 132,
        Item_BTS3_Name = 133,
        Item_BTS35_Remarks = 134,
        Item_BTS36_MachineName = 135,
        Item_BTS4_Debug = 136,
        Item_BTS6_Equipment = 137,
        Item_BTS7_BoardCable = 138,
        Item_BTS9_LoadCapacity_kVA = 139,
        KA = 140,
        KAMax = 141,
        KARating = 142,
        KeyLoadCapacityIndividual_VA = 143,
        KeyLoadCapacityIndividual_W = 144,
        KVA = 145,
        KVASingle = 146,
        KW = 147,
        KWSingle = 148,
        Length = 149,
        LinkItem = 150,
        LinkItemVoid = 151,
        Load = 152,
        Load1 = 153,
        LoadCapacity = 154,
        LoadCapacityAll = 155,
        LoadCapacityAllSum = 156,
        LoadCapacityForTypeItem = 157,
        LoadCapacityForTypeItemIndividual = 158,
        LoadCapacityForTypeItemIndividualSum = 159,
        LoadCapacityForTypeItemSum = 160,
        LoadCapacityIndividual = 161,
        LoadCapacityIndividualAllSum_VA = 162,
        LoadCapacityIndividualAllSum_W = 163,
        LoadCapacityIndividualIndividual_VA = 164,
        LoadCapacityIndividualIndividual_W = 165,
        LoadCapacityIndividualOfBoardItemSum = 166,
        LoadCapacityKVA = 167,
        LoadCapacityKW = 168,
        LoadCapacityOfBoardItemSum = 169,
        LoadCapacityPowerAllSum = 170,
        LoadCapacityPowerIndividual = 171,
        LoadCapacityVA = 172,
        LoadCapacityW = 173,
        Low = 174,
        LowerCircuitNumberSubscriptList = 175,
        MachineInputCapacityAll = 176,
        MachineInputCapacityIndividual = 177,
        MachineLoadCapacityAll = 178,
        MachineLoadCapacityIndividual = 179,
        MachineMaxCurrentAll = 180,
        MachineOpeRatedOrMaxCurrentAll = 181,
        MachineOpeRatedOrMaxCurrentIndividual = 182,
        MainBoardNumber = 183,
        MainCircuitInTerminalBlockGroup = 184,
        MainLine = 185,
        MainLineMaxCurrentValue = 186,
        MainLineMaxCurrentValueChange = 187,
        MainLineOutputKVA = 188,
        MainLineOutputKW = 189,
        /// <summary>
        /// MainLinePhase is 190 here and 4 in DataLinkElBoardPrimaryItemType. Phase (7) and Phases
        /// (241) are also distinct values.
        /// </summary>
        MainLinePhase = 190,
        MainLineType = 191,
        Manufacturer = 192,
        Material = 193,
        Max = 194,
        MaxCurrentAll = 195,
        MaximumCurrentA = 196,
        MaximumCurrentKA = 197,
        MaxOverCurrentWaveSignal = 198,
        MinimumCurrentRelayOperation = 199,
        Nichrome = 200,
        /// <summary>
        /// 201 is skipped between Nichrome = 200 and NoSetting = 202.
        /// </summary>
        NoSetting = 202,
        Note = 203,
        OpeCurrentValue = 204,
        OpeIndividualMaxCurrentAllSum = 205,
        OpeIndividualRatedCurrentAllSum = 206,
        OpeMaxCurrent = 207,
        OpeMaxCurrentAllSum = 208,
        OpeMaxCurrentAllSumFromPipeLoad = 209,
        OpeMaxCurrentForMaxCircuit = 210,
        OpeMaxCurrentNextYear = 211,
        OpeningItem = 212,
        OpeningManufacturer = 213,
        OpeRatedCurrent = 214,
        OpeRatedCurrentAllSum = 215,
        OpeRatedCurrentAllSumFromPipeLoad = 216,
        OpeRatedCurrentNextYear = 217,
        OpeRatedOrMaxCurrent = 218,
        OpeRatedOrMaxCurrentAll = 219,
        OpeRatedOrMaxCurrentAllSum = 220,
        OpeRatedOrMaxCurrentIndividual = 221,
        OperatingMaximumCurrent_A = 222,
        OperatingMaximumCurrent_kA = 223,
        OperationMaxCurrent = 224,
        OperationRatedCurrent = 225,
        OperationRatedCurrent_A = 226,
        OperationRatedCurrent_kA = 227,
        Option = 228,
        OutputKVA = 229,
        OutputKW = 230,
        OutputVA = 231,
        OutputW = 232,
        Panel = 233,
        ParentBoardCircuitNumberName = 234,
        ParentBoardCircuitNumberSubScript = 235,
        ParentMainLine = 236,
        PartsCount = 237,
        Phase2WireCapacity = 238,
        Phase3WireCapacity = 239,
        PhaseCapacity = 240,
        Phases = 241,
        PhaseVoltage = 242,
        PhotovoltaicAutomaticTransferSwitch2S = 243,
        PhotovoltaicSwitch34E = 244,
        PhotovoltaicSwitch34S = 245,
        PhotovoltaicSwitch35E = 246,
        PhotovoltaicSwitch35SDc = 247,
        Pipe = 248,
        PipeLen = 249,
        PowerCapacity = 250,
        PowerCapacityW = 251,
        PowerSupplySystem = 252,
        Pressure = 253,
        ProbableLoadCapacity = 254,
        /// <summary>
        /// Rated is 255. The uint backing type lets this list go past 255, which the byte-backed
        /// table cell enum cannot.
        /// </summary>
        Rated = 255,
        RatedCurrentA = 256,
        RatedCurrentKA = 257,
        ReducingGear1 = 258,
        ReducingGear2 = 259,
        RoomName = 260,
        SeriesOpeMaxCurrent_A = 261,
        SeriesOpeMaxCurrent_kA = 262,
        SeriesOpeRatedCurrent_A = 263,
        SeriesOpeRatedCurrent_kA = 264,
        SizeStandard = 265,
        ST12_LmLength = 266,
        ST12_Material = 267,
        ST12_Number = 268,
        ST12_Pipe = 269,
        ST12_Size = 270,
        Standard = 271,
        StartMethods = 272,
        StoreName = 273,
        SubBoard = 274,
        SwitchBoardType = 275,
        SystemDiagramInfo = 276,
        /// <summary>
        /// Text is 277, distinct from FreeText (103) and from Text = 1 in the table cell enum.
        /// </summary>
        Text = 277,
        /// <summary>
        /// 278 is skipped: Text is 277 and Upgrade is 279.
        /// </summary>
        Upgrade = 279,
        UpperCircuitNumberSubscriptList = 280,
        VA = 281,
        VASingle = 282,
        Volt = 283,
        VoltageNumber = 284,
        VoltageSignalNumber = 285,
        W = 286,
        WireLength = 287,
        WireManagement = 288,
        WireManagement_Option = 289,
        WireManagement_Option2 = 290,
        WireManagementAdditionalCharacter = 291,
        WireManagementThickness = 292,
        WireManagementThicknessSingle = 293,
        WiringType = 294,
        WSingle = 295,
        /// <summary>
        /// None is 296, not 0. A default or zero-filled value of this type is Free, so a check for
        /// no item must say which of the two it means.
        /// </summary>
        None = 296,
    }

    /// <summary>回路の種類です。</summary>
    public enum ElectricCircuitType : int
    {
        /// <summary>空</summary>
        Empty = 0,

        /// <summary>なし</summary>
        None = 1,

        /// <summary>円1</summary>
        Circle1,

        /// <summary>円2</summary>
        Circle2,

        /// <summary>円3</summary>
        Circle3,

        /// <summary>円4</summary>
        Circle4,

        /// <summary>円5</summary>
        Circle5,

        /// <summary>楕円1</summary>
        Ellipse1,

        /// <summary>楕円2</summary>
        Ellipse2,

        /// <summary>長方形1</summary>
        Rectangle1,

        /// <summary>長方形2</summary>
        Rectangle2,

        /// <summary>ひし型1</summary>
        Diamond1,

        /// <summary>ひし型2</summary>
        Diamond2,

        /// <summary>三角形1</summary>
        Triangle1,

        /// <summary>三角形2</summary>
        Triangle2,
        // 呼び出し側が使う項目
        Ac = 15,
        /// <summary>
        /// Circle1 through Triangle2 above take 2 to 14 implicitly because they count on from None
        /// = 1, so this block continues at Ac = 15 without overlap. Inserting an implicit member
        /// above would shift those numbers onto these explicit ones.
        /// </summary>
        BottomTriangleType = 16,
        CircleType = 17,
        Circuit = 18,
        DiamondType = 19,
        DoubleBottomTriangleType = 20,
        DoubleCircleType = 21,
        DoubleDiamondType = 22,
        DoubleEllipseType = 23,
        DoubleOblongType = 24,
        Electricity = 25,
        EllipseType = 26,
        Normal = 27,
        OblongType = 28,
        PentagonType = 29,
        Power = 30,
        Pull = 31,
        RhombusType = 32,
        SingleCircuit = 33,
        TriangleType = 34,
        Undefined = 35,
        WHITE = 36,
    }

    /// <summary>相種類を表します。</summary>
    public enum ElectricPhaseType : int
    {
        /// <summary>
        /// Unknown is 0 and is what a default value holds. One is 1 and Three is 2 by implicit
        /// numbering, so the numeric value is not the number of phases: casting Three to int gives
        /// 2.
        /// </summary>
        Unknown = 0,

        /// <summary>単相を表します。</summary>
        One = 1,

        /// <summary>三相を表します。</summary>
        Three,
    }

    /// <summary>点の出力形状を表します。</summary>
    public enum ExporterPointType
    {
        /// <summary>点</summary>
        Valvavan,

        /// <summary>四角</summary>
        Rectangle,

        /// <summary>円</summary>
        Circle,

        /// <summary>プラス</summary>
        Plus,

        /// <summary>クロス</summary>
        Cross,

        /// <summary>印</summary>
        Mark,
        // 呼び出し側が使う項目
        Point = 6,
    }
}
