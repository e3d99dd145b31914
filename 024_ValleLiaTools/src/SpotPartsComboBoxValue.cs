/*
 * Loads numeric range settings (min, max, pitch, default) for combo boxes from an XML file and
 * serves them by ID. Load fills a dictionary from the ComboBox elements under the root, and the
 * indexer looks entries up, returning a placeholder for unknown IDs.
 */
using System.Collections.Generic;
using System.Xml;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public class SpotPartsComboBoxValue
    {
        #region  構造体
        public class bi
        {
            public string ID;
            public double Min;
            public double Max;
            public double Pitch;
            public double Default;
        }
        #endregion
        #region クラス変数
        Dictionary<string, SpotPartsComboBoxValue.bi> items;
        #endregion

        public SpotPartsComboBoxValue()
        {
            items = new Dictionary<string, SpotPartsComboBoxValue.bi>();
        }

        /// <summary>
        /// An unknown key gets a fresh placeholder with a range of 0 to 100 in steps of 10, Default
        /// 0 and a null ID. The placeholder is not stored, so each miss returns a new object. A
        /// null key throws from TryGetValue.
        /// </summary>
        public bi this[string key]
        {
            get
            {
                bi value = null;
                if (!items.TryGetValue(key, out value))
                {
                    // 無い場合は有り得ない値を作る
                    value = new bi();
                    value.Min = 0;
                    value.Max = 100.0;
                    value.Pitch = 10.0;
                }
                return value;
            }
        }

        /// <summary>
        /// Reads only element children of the root named ComboBox. items is not cleared, so a
        /// second Load adds to the first, and a repeated ID throws from Dictionary.Add.
        /// </summary>
        public bool Load(string filename)
        {
            XmlDocument doc = Xml.OpenXmlDocument(filename);
            if (doc == null) return false;
            XmlElement root = doc.DocumentElement;
            if (root == null) return false;

            foreach (System.Xml.XmlNode n in root.ChildNodes)
            {
                XmlElement n1 = n as XmlElement;
                if (n1 == null) continue;

                if (n1.Name == "ComboBox")
                {
                    bi item = new bi();
                    item.ID = n1.GetAttribute("ID");
                    item.Min = StringConvert.ToDouble(n1.GetAttribute("Min"));
                    item.Max = StringConvert.ToDouble(n1.GetAttribute("Max"));
                    item.Pitch = StringConvert.ToDouble(n1.GetAttribute("Pitch"));
                    item.Default = StringConvert.ToDouble(n1.GetAttribute("Default"));
                    items.Add(item.ID, item);
                }
            }
            return true;
        }
    }
}
