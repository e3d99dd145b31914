/*
 * Holds the placement data of one architecture item: a base point, four standard points, two
 * direction vectors and a number, plus the entity to place. The constructor creates an empty
 * ShapeDatas provider, so a new object never starts with it null.
 */
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.FacilityItems
{
    public class CEQArchitectureItem
    {
        // プロジェクトファイルに出力する情報
        public SettingsProvider ShapeDatas;
        public Point BasePoint;
        public Point StandardPoint1;
        public Point StandardPoint2;
        public Point StandardPoint3;
        public Point StandardPoint4;
        public Point MajorVector;
        public Point MinorVector;
        public string ArchitectureNo;

        /// <summary>
        /// 設置するエンティティ
        /// </summary>
        public Entity Entity;

        /// <summary>
        /// オブジェクトを初期化する。
        /// </summary>
        /// <returns></returns>
        public CEQArchitectureItem()
        {
            this.ShapeDatas = new SettingsProvider();
        }
    }
}
