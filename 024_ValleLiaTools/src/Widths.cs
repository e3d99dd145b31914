/*
 * Holds 32 pen widths, each with a name, addressed by 1-based numbers, and stores them as XML. The
 * indexer and IsEnableIndex use the absolute value of the number, and IndexOf and NearIndexOf turn
 * a width back into a number. Save writes one Width element per entry, and Load reads each one
 * back by ID. PrintPenWidth.CreateStandardSet walks the entries by number through IsEnableIndex
 * and the indexer.
 */
using System;
using System.Linq;
using System.Xml;

namespace ValleLia.Tools
{
    /// <summary> 画層ごとの線幅グループのクラス </summary>
    [Serializable()]
    public class Widths
    {
        #region メンバー変数 ---

        /// <summary> 画層ごとの線幅グループの要素 </summary>
        private ab[] items;
        #endregion

        #region コンストラクタ等 ---
        /// <summary> Widths クラスのインスタンスを初期化します </summary>
        public Widths()
        {
            // All 32 entries are created up front, so none is null until the indexer's setter
            // stores one.
            this.items = new ab[32];
            for (short i = 0; i < (ushort)items.Count(); i++)
            {
                this.items[i] = new ab();
            }
        }
        #endregion

        #region Widths クラスの動的プロパティ ---

        ///<summary>Widths クラスの Count 動的プロパティ</summary>
        public int Count { get { return this.items.Count(); } }

        ///<summary>Widths クラスの index 動的プロパティ</summary>
        public ab this[int index]
        {
            get
            {
                // The sign of the number is dropped, so this[3] and this[-3] both reach items[2].
                // 0 becomes -1 and throws, as does any number past 32.
                int slot = System.Math.Abs(index);
                slot = slot - 1;
                ab result = this.items[slot];
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                int slot = System.Math.Abs(index);
                slot = slot - 1;
                this.items[slot] = value;
            }
        }
        #endregion

        #region Widths クラスのメソッド ---
        /// <summary>
        ///  Widths クラスの IsEnbleIndex メソッド
        /// </summary>
        /// <param name="index">[in] 線幅名称のインデックス</param>
        /// <returns></returns>
        public bool IsEnableIndex(int index)
        {
            // Accepts 1 to 32 and -1 to -32, the same numbers the indexer can reach.
            bool isValid = index != 0 && System.Math.Abs(index) <= this.items.Count<ab>();
            return isValid;
        }

        /// <summary>
        ///  Widths クラスの IndexOf メソッド
        /// </summary>
        /// <param name="width">[in] 調査する線幅</param>
        /// <returns></returns>
        public int IndexOf(float width)
        {
            // Returns the 1-based number of the first entry whose width equals the argument
            // exactly, or 0 when none does, so 0 means not found.
            int index = 0;
            foreach (var item2 in this.items)
            {
                if (item2.Width == width)
                {
                    return index + 1;
                }
                index++;
            }
            return 0;
        }
        /// <summary>
        ///  Widths クラスの NearIndexOf メソッド
        /// </summary>
        /// <param name="width">[in] 調査する線幅</param>
        /// <returns></returns>
        public int NearIndexOf(float width)
        {
            int index;
            float difference;
            float bestDifference;
            int bestIndex;
            bestIndex = 0;
            // Starts from entry 0 and keeps the earlier entry on a tie, because the test is
            // strict. For widths 0.1, 0.3 and 0.5 and an argument of 0.35, the differences are
            // 0.25, 0.05 and 0.15, so index 1 wins and 2 is returned.
            bestDifference = System.Math.Abs(width - this.items[0].Width);
            index = 1;
            do
            {
                difference = System.Math.Abs(width - this.items[index].Width);
                if (difference < bestDifference)
                {
                    bestIndex = index;
                    bestDifference = difference;
                }
                index++;
            }
            while (index < (ushort)this.items.Count());
            // The result is 1-based and never 0, unlike IndexOf.
            return bestIndex + 1;
        }

        public bool Save(string filename)
        {
            var xmlDocument = Xml.CreateXmlDocument();
            if (xmlDocument == null)
            {
                return false;
            }

            var documentElement = xmlDocument.DocumentElement;
            if (documentElement == null)
            {
                return false;
            }

            var developerNo = 0;
            do
            {
                XmlElement xmlElement = xmlDocument.CreateElement("Width", documentElement.NamespaceURI);
                if (xmlElement != null)
                {
                    documentElement.AppendChild(xmlElement);
                    // The ID is the 1-based number, so entry 0 is written as ID 1 and Load puts it
                    // back in the same slot.
                    xmlElement.SetAttribute("ID", (developerNo + 1).ToString());
                    xmlElement.SetAttribute("Name", this.items[developerNo].Name);
                    // Thick is written with float.ToString under the current culture, and Load
                    // parses it with float.TryParse under the current culture too. Both sides
                    // therefore need the same decimal separator.
                    xmlElement.SetAttribute("Thick", this.items[developerNo].Width.ToString());
                }

                developerNo++;
            }
            while (developerNo < (ushort)this.items.Count());
            xmlDocument.Save(filename);
            return true;
        }
        public bool Load(string filename)
        {
            int id;
            float width;
            XmlDocument xmlDocument = Xml.OpenXmlDocument(filename);
            if (xmlDocument == null)
            {
                return false;
            }

            XmlElement documentElement = xmlDocument.DocumentElement;
            if (documentElement == null)
            {
                return false;
            }

            width = 0f;
            id = 0;
            foreach (var childNode in documentElement.ChildNodes)
            {
                if (childNode is XmlElement xmlElement)
                {
                    if (xmlElement.Name == "Width")
                    {
                        // Elements with a non-numeric ID or a number the range check rejects are
                        // skipped. Numbers missing from the file keep their current name and
                        // width.
                        if (int.TryParse(xmlElement.GetAttribute("ID"), out id))
                        {
                            if (this.IsEnableIndex(id))
                            {
                                this.items[id - 1].Name = xmlElement.GetAttribute("Name");
                                // If Thick cannot be parsed, 0 is stored as the width, and the
                                // name is still taken.
                                if (!float.TryParse(xmlElement.GetAttribute("Thick"), out width))
                                {
                                    width = 0f;
                                }

                                this.items[id - 1].Width = width;
                            }
                        }
                    }
                }
            }

            // True once the root element was found, whatever the elements held.
            return true;
        }

        /// <summary> ValleLia.Tools.Widths クラスの item メンバクラス </summary>
        [Serializable()]
        public class ab
        {
            #region メンバー変数 ---
            /// <summary> 線幅の名称 </summary>
            public string Name;

            /// <summary> 線幅 </summary>
            public float Width;
            #endregion
        }
        #endregion
    }
}
