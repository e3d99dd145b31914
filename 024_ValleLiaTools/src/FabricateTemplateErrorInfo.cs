/*
 * Declares uint codes for the kind of fabrication report and for the file type it is written to.
 * Both reserve 0 for Unknown, which a default value holds. The report kinds number their
 * documented members implicitly and then continue with an explicit block.
 */
namespace ValleLia.Tools
{
    /// <summary>製作帳票の種類を表します。</summary>
    public enum FabricateTemplateCommandType : uint
    {
        /// <summary>不明</summary>
        Unknown = 0,

        /// <summary>配管：ユニット製作図</summary>
        PipeUnitChart,

        /// <summary>配管：配管加工リスト</summary>
        PipeFabricateList,

        /// <summary>角ダクト：ダクト部品製作図</summary>
        RectDuctPartChart,

        /// <summary>角ダクト：ダクト製作図</summary>
        RectDuctChart,

        /// <summary>角ダクト：ダクトストレート加工リスト</summary>
        RectDuctStraightList,

        /// <summary>角ダクト：フランジ加工リスト</summary>
        RectDuctFlangeList,

        /// <summary>角ダクト：FPC外形図</summary>
        RectDuctFPCExport,

        /// <summary>丸ダクト：丸ダクト加工リスト</summary>
        SpiralDuctFabricateList,

        /// <summary>丸ダクト：ダクトユニット図</summary>
        SpiralDuctUnitChart,

        /// <summary>丸ダクト：丸ダクト一覧表</summary>
        SpiralDuctList,

        /// <summary>丸ダクト：ジョイント一覧表</summary>
        SpiralDuctJointList,

        /// <summary>フレキシブルダクト：フレキシブルダクト一覧表</summary>
        FlexibleDuctList,
        /// <summary>配管横ユニット図</summary>
        PipeHorizontalUnitChart,
        // 呼び出し側が使う項目
        ChartCreatePrefab = 14,
        /// <summary>
        /// The implicit members above run from PipeUnitChart = 1 to PipeHorizontalUnitChart = 13,
        /// so this block begins at ChartCreatePrefab = 14. Adding a member above would shift the
        /// implicit numbers into these.
        /// </summary>
        ChartCreateSleeperSupport = 15,
        ChartCreateUnit = 16,
        DuctFlangeList = 17,
        DuctSingleChart = 18,
        /// <summary>
        /// DuctStraightList (19) and StraightList (42) are distinct from RectDuctStraightList (5)
        /// and SpiralDuctStraightList (40); each name has its own number.
        /// </summary>
        DuctStraightList = 19,
        DuctUnitChart = 20,
        FabricateChartExportExcel = 21,
        FabricatePresenceEntranceQtyDocument = 22,
        FabricatePresenceLowFreeDetail = 23,
        FabricatePresenceTolalQtyDocument = 24,
        FabricateUnitChart = 25,
        FlexibleDuctExportList = 26,
        LinkFile = 27,
        ParameterList = 28,
        PartsList = 29,
        PipeMaterialList = 30,
        PipeSingleMaterialList = 31,
        RectDuctPartChartMap = 32,
        SpiralDuctExportList = 33,
        SpiralDuctFabricateChartExcel = 34,
        SpiralDuctFittingList = 35,
        SpiralDuctJointExportList = 36,
        SpiralDuctMaterialList = 37,
        SpiralDuctPrefabChart = 38,
        SpiralDuctSpanList = 39,
        SpiralDuctStraightList = 40,
        SpiralDuctUnitChartSave = 41,
        StraightList = 42,
        /// <summary>
        /// UnitChart = 43 is the largest report code.
        /// </summary>
        UnitChart = 43,
    }

    /// <summary>製作帳票のファイルの種類を表しています。</summary>
    public enum FabricateTemplateFileType : uint
    {
        /// <summary>不明</summary>
        Unknown = 0,

        /// <summary>Excelブック</summary>
        Excel,

        /// <summary>Rebro図面</summary>
        Rebro,
    }
}
