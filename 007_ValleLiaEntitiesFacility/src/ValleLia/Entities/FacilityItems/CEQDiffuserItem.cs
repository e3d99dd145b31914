/*
 * Carries the settings of one diffuser, from shape data and parameters to part number, maker and
 * air volume, together with the Diffuser entity to place.
 */
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Entities.FacilityItems
{
    public class CEQDiffuserItem
    {
        public SettingsProvider ShapeDatas;
        public SettingsProvider Parameters;
        public StringCollection KindFlug;
        public int MaterialCode;
        public string PartsNo;
        public string ItemName;
        public string[] PartsNames;
        public bool PartsNamesUse;
        public string CINET;
        public string Maker;
        public double AirVolume;
        public string DiffuserNo;

        /// <summary>
        /// 設置するエンティティ
        /// </summary>
        public Diffuser Entity;

        /// <summary>
        /// オブジェクトを初期化する。
        /// </summary>
        /// <returns></returns>
		public CEQDiffuserItem()
        {
            // Both settings providers and the string collection are created here, so callers can
            // fill them directly; PartsNamesUse starts false and PartsNames stays null until
            // assigned.
            ShapeDatas = new SettingsProvider();
            Parameters = new SettingsProvider();
            KindFlug = new StringCollection();
            PartsNamesUse = false;
        }

    }
}
