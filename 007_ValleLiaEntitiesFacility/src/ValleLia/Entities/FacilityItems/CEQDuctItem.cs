/*
 * Holds one duct's shape data, parameters, number, air volume, three thickness values and its
 * bounding box in absolute coordinates, and can produce a copy of itself through Clone.
 */
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Entities.Facility;

namespace ValleLia.Entities.FacilityItems
{
    public class CEQDuctItem
    {
        public SettingsProvider ShapeDatas;
        public SettingsProvider Parameters;
        public string DuctNo;
        public double AirVolume;
        public double Thickness2;
        public double Thickness3;
        public double Thickness4;

        /// <summary>
        /// ダクトの絶対座標での外接Box
        /// </summary>
        public Box ShapeBox;

        /// <summary>
        /// オブジェクトを初期化する。
        /// </summary>
        /// <returns></returns>
		public CEQDuctItem()
        {
            ShapeDatas = new SettingsProvider();
            Parameters = new SettingsProvider();
        }

        /// <summary>
        /// オブジェクトをコピーする。
        /// </summary>
        /// <returns></returns>
        public CEQDuctItem Clone()
        {
            // The copy starts with the empty ShapeDatas and Parameters its constructor makes;
            // ShapeDatas is then replaced by a clone of the source's, and the other copied fields
            // are plain values or strings.
            var newObject = new CEQDuctItem();

            var shapeDatas = this.ShapeDatas;
            // If the source's ShapeDatas is null, the copy keeps its empty provider instead of
            // becoming null.
            if (shapeDatas != null)
            {
                newObject.ShapeDatas = shapeDatas.Clone();
            }

            newObject.DuctNo = this.DuctNo;
            newObject.AirVolume = this.AirVolume;
            newObject.Thickness2 = this.Thickness2;
            newObject.Thickness3 = this.Thickness3;
            newObject.Thickness4 = this.Thickness4;

            return newObject;
        }
    }
}
