/*
 * Wraps a settings provider holding one part's properties and exposes typed, read-only views of
 * it, each returning a fixed default when a key is missing. The PartsID string sits beside it, and
 * Clone and Copy duplicate both into another object.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Entities.FacilityItems
{
    public class CEQParts
    {
        /// <summary>
        /// Backs every property below; Copy replaces its whole content.
        /// </summary>
        internal SettingsProvider propertis;

        public string PartsID;

        public CEQParts()
        {
            propertis = new ValleLia.Tools.SettingsProvider();
        }

        public int MaterialCode
        {
            // MaterialCode is read here as a number and by DuctMaterialCode as a string, so both
            // views share one key.
            get { return propertis.GetInt32("MaterialCode", 0); }
        }

        public bool IsBasePoint1
        {
            // IsBasePoint1, IsFlange and IsSocket all test the same BasePoint value against "1",
            // "F" and "S", so at most one of them is true; a missing key gives "" and makes all
            // three false.
            get { return propertis.GetString("BasePoint", "") == "1"; }
        }

        public bool IsFlange
        {
            get { return propertis.GetString("BasePoint", "") == "F"; }
        }

        public bool IsFlexible
        {
            get { return propertis.GetBoolean("Flexible", false); }
        }

        public bool IsSocket
        {
            get { return propertis.GetString("BasePoint", "") == "S"; }
        }

        public bool IsDiffuserSH
        {
            get { return propertis.GetBoolean("SH", false); }
        }

        public int DifferentSize
        {
            get { return propertis.GetInt32("DifferentSize", 0); }
        }

        public double Size
        {
            get { return propertis.GetDouble("Size", 0.0); }
        }

        public double MaxSize
        {
            get { return propertis.GetDouble("MaxSize", 0.0); }
        }

        public double MinSize
        {
            get { return propertis.GetDouble("MinSize", 0.0); }
        }

        public double Angle
        {
            get { return propertis.GetDouble("Angle", 0.0); }
        }

        public string DistanceKey
        {
            get { return propertis.GetString("DistanceKey", ""); }
        }

        public string Note
        {
            get { return propertis.GetString("Note", ""); }
        }

        /// <summary>
        /// ダクトレイのMaterialCode(板金/帯板)
        /// </summary>
        public string DuctMaterialCode
        {
            get { return propertis.GetString("MaterialCode", ""); }
        }

        /// <summary>
        /// 風速
        /// </summary>
        public string DuctWindVelocity
        {
            get { return propertis.GetString("WindVelocity", ""); }
        }

        /// <summary>
        /// 接続方法
        /// </summary>
        public string DuctConnectMethod
        {
            get { return propertis.GetString("ConnectMethod", ""); }
        }

        /// <summary>
        /// パーツIDをかえす
        /// </summary>
        /// <returns></returns>
        public PartsID GetPartsID()
        {
            // Builds a new PartsID from the stored string on each call, without the empty check
            // that CEQFacilityItem.PartsID makes before constructing one.
            return new PartsID(this.PartsID);
        }

        /// <summary>
        /// オブジェクトをコピーする。
        /// </summary>
        /// <returns></returns>
        public CEQParts Clone()
        {
            var newObject = new CEQParts();
            newObject.Copy(this);
            return newObject;
        }

        /// <summary>
        /// 指定のソースからこのオブジェクトにコピーする
        /// </summary>
        /// <param name="source"></param>
		public void Copy(CEQParts source)
        {
            this.PartsID = source.PartsID;
            // Clearing first drops keys the target had but the source lacks, so afterwards the
            // target holds just the source's properties.
            this.propertis.Clear();
            this.propertis.Copy(source.propertis);
        }
    }
}
