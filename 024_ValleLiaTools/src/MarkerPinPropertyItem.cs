using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// プロパティで使うマーカーピン情報クラス
    /// </summary>
    public class MarkerPinPropertyItem
    {
        /// <summary>
        /// 基準点
        /// </summary>
        public string BasePoint;

        /// <summary>
        /// 本体階
        /// </summary>
        public string BaseFloor;

        /// <summary>
        /// 高さ
        /// </summary>
        public string Height;

        /// <summary>
        /// 基準点をDotCAD.Math.Pointに変換する
        /// </summary>
        /// <param name="p">変換した基準点</param>
        /// <returns>変換できたか</returns>
        public bool TryParsePoint(ref Point p)
        {
            // BasePoint is text. p is meaningful only when this returns true.
            return Point.TryParse(this.BasePoint, ref p);
        }
    }
}
