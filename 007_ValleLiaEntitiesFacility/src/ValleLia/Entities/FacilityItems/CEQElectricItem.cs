/*
 * Holds one electric item's shape data, parameters, number and material code, with a Clone that
 * copies these into a new object.
 */
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Entities.FacilityItems
{
    public class CEQElectricItem
    {
        // プロジェクトファイルに出力する情報
        public SettingsProvider ShapeDatas;
        public SettingsProvider Parameters;

        public string ElectricNo;
        public int MaterialCode;

        /// <summary>
        /// オブジェクトを初期化する。
        /// </summary>
        /// <returns></returns>
		public CEQElectricItem()
        {
            ShapeDatas = new SettingsProvider();
            Parameters = new SettingsProvider();
        }

        /// <summary>
        /// オブジェクトをコピーする。
        /// </summary>
        /// <returns></returns>
        public CEQElectricItem Clone()
        {
            // The new object's constructor already provides empty ShapeDatas and Parameters; only
            // ShapeDatas is replaced with a clone of the source's, and only when the source's is
            // not null, so a null source leaves an empty provider rather than null.
            var newObject = new CEQElectricItem();

            var shapeDatas = this.ShapeDatas;
            if (this.ShapeDatas != null)
            {
                newObject.ShapeDatas = shapeDatas.Clone();
            }

            newObject.ElectricNo = this.ElectricNo;
            newObject.MaterialCode = this.MaterialCode;

            return newObject;
        }
    }
}
