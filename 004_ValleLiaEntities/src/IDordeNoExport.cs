/*
 * Contract for entities that give a base Point and one row of string data for each export kind the
 * caller passes. The nested enum lists those kinds, and a null row means the entity writes nothing
 * for that kind.
 */
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Entities
{
    /// <summary>
    /// 検査の番号付けで書き出すエンティティ
    /// </summary>
    public interface IDordeNoExport
    {
        /// <summary>
        /// 書き出す検査の種類
        /// </summary>
        public enum DordeNoExportType
        {
            /// <summary>
            /// None is 0 and each implicit member counts up from it, so SleeveList is 9. The
            /// explicit ANEMO = 10 then continues the sequence with no gap.
            /// </summary>
            None,
            AirVolumTest,
            ConsentTest,
            TrunkLineEquipmentTest,
            FirePenetrationCheck,
            IlluminanceTest,
            SleeveCheck,
            PressureTest,
            FirePenetration,
            SleeveList,
            /// <summary>
            /// From here on every value is explicit. A new implicit member added after SleeveList
            /// would also get 10 and share that value with ANEMO.
            /// </summary>
            ANEMO = 10,
            Air = 11,
            Documents = 12,
            DordeNo = 13,
            DordeNoPoint = 14,
            Duct = 15,
            ELEquip = 16,
            ElFacility = 17,
            Emergency = 18,
            Entity = 19,
            EquipmentPlacement = 20,
            Export = 21,
            ExportObjectData = 22,
            Export_PlaneCoordinate = 23,
            Exterior = 24,
            FilteringData = 25,
            Indication = 26,
            KendoExportType = 27,
            Light = 28,
            Lighting = 29,
            List = 30,
            ONLYSOLIDEXPORT = 31,
            Outlet = 32,
            Power = 33,
            Psdf = 34,
            SPEXPORT_ELECTRIC_POINT = 35,
            SPEXPORT_ELECTRIG_ILL = 36,
            SPEXPORT_MACHINE_WIDE_FRAME = 37,
            SPEXPORT_NOTICE = 38,
            SPEXPORT_SMOKE = 39,
            Spreadsheet = 40,
            TxtImport = 41,
            /// <summary>分電盤管理情報</summary>
            BoardManagement = 42,
        }

        Point DordeNoBasePoint { get; }

        /// <summary>
        /// 種類の行に書き出すデータ。書き出さないならば null
        /// </summary>
        string[] GetDordeNoData(DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport);
    }
}
