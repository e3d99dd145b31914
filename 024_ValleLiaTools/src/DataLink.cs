using System;

namespace ValleLia.Tools
{
    /// <summary>データリンクで分電盤の一次項目の種類を表します。</summary>
    public enum DataLinkElBoardPrimaryItemType
    {
        /// <summary>
        /// Zero means that no primary item type is set.
        /// </summary>
        None = 0,

        /// <summary>電源の種類のデータを表します。</summary>
        PowerSupplyType = 1,

        /// <summary>相のデータを表します。</summary>
        Phase = 2,

        /// <summary>電圧のデータを表します。</summary>
        Voltage = 3,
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
        /// The value 6 stays in this position, so the numbers after it do not shift.
        /// </summary>
        OldPhaseType = 6,

        /// <summary>
        /// The value 7 is a separate cell type from ElectricCircuitType.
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
        /// Flags: a shape combines direction bits (1 to 8) with the B mark (256) and the connect
        /// mark (65536). For example, Left | Right | BMark = 259.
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
        /// System diagram item; the numeric values of these items are fixed, so new items have to
        /// be appended after them.
        /// </summary>
        SystemDiagram = 36,

        /// <summary>
        /// Combined system diagram item, 37; it is the last value defined in this enum.
        /// </summary>
        CombinedSystemDiagram = 37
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
    }

    /// <summary>相種類を表します。</summary>
    public enum ElectricPhaseType : int
    {
        /// <summary>
        /// Zero means the phase is not known. One (1) and Three (2) follow it, so the numeric value
        /// is not the number of phases.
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
    }
}
