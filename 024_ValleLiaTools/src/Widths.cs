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
            // There are 32 width slots. Callers address them with a 1-based index from 1 to 32.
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
                // The sign of the index is ignored, so -3 and 3 both map to items[2]. An index of
                // 0 becomes -1 and throws.
                int num = System.Math.Abs(index);
                num = num - 1;
                ab result = this.items[num];
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                int num = System.Math.Abs(index);
                num = num - 1;
                this.items[num] = value;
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
            // Valid indexes are ±1 to ±32. Zero is never valid, which fits the 1-based indexer.
            bool flag = index != 0 && System.Math.Abs(index) <= this.items.Count<ab>();
            return flag;
        }

        /// <summary>
        ///  Widths クラスの IndexOf メソッド
        /// </summary>
        /// <param name="width">[in] 調査する線幅</param>
        /// <returns></returns>
        public int IndexOf(float width)
        {
            int num = 0;
            foreach (var item2 in this.items)
            {
                if (item2.Width == width)
                {
                    return num + 1;
                }
                num++;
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
            int num;
            float num2;
            float num3;
            int num4;
            num4 = 0;
            num3 = System.Math.Abs(width - this.items[0].Width);
            num = 1;
            do
            {
                num2 = System.Math.Abs(width - this.items[num].Width);
                if (num2 < num3)
                {
                    num4 = num;
                    num3 = num2;
                }
                num++;
            }
            while (num < (ushort)this.items.Count());
            return num4 + 1;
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
                    // IDs are written 1-based, to match the indexer and IsEnableIndex in Load.
                    xmlElement.SetAttribute("ID", (developerNo + 1).ToString());
                    xmlElement.SetAttribute("Name", this.items[developerNo].Name);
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
            int num;
            float num2;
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

            num2 = 0f;
            num = 0;
            foreach (var childNode in documentElement.ChildNodes)
            {
                if (childNode is XmlElement xmlElement)
                {
                    if (xmlElement.Name == "Width")
                    {
                        // Elements with an ID that cannot be parsed or is out of range are skipped
                        // silently.
                        if (int.TryParse(xmlElement.GetAttribute("ID"), out num))
                        {
                            if (this.IsEnableIndex(num))
                            {
                                this.items[num - 1].Name = xmlElement.GetAttribute("Name");
                                // A missing or invalid Thick value stores a width of 0.
                                if (!float.TryParse(xmlElement.GetAttribute("Thick"), out num2))
                                {
                                    num2 = 0f;
                                }

                                this.items[num - 1].Width = num2;
                            }
                        }
                    }
                }
            }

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
