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
        }

        Point DordeNoBasePoint { get; }

        /// <summary>
        /// 種類の行に書き出すデータ。書き出さないならば null
        /// </summary>
        string[] GetDordeNoData(DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport);
    }
}
