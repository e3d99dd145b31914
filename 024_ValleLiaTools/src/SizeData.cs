/*
 * Reads size lists from an XML file and converts sizes between them. SizeTable.Load walks each
 * SizeTypeGroup element and hands every child to SizeList.Load. SizeList.Load keeps the SizeType
 * attributes and turns each Item child into a SizeData entry, and lists are then found by name
 * through the SizeTable indexer. Entries in different lists that share an ID count as the same
 * size, which is how ExchangeSizeCategory and its variants translate a value from one list to
 * another. Entries flagged Virtual still carry an ID, but value matching, snapping and the size
 * arrays leave them out.
 */
using System.Collections.Generic;
using System.Xml;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// One Item entry of a size list: the ID links it to entries in other lists, Size is its value,
    /// and Virtual keeps it out of value lookups.
    /// </summary>
    public class SizeData
    {
        public int ID;                               // 内部用ID
        public double Size;                          // サイズ
        public bool Virtual;                         // 仮想ファラグ

        /// <summary>
        /// A null node or one not named Item returns false before anything is read, so the caller
        /// skips comments and other elements. A node without a Size attribute also returns false,
        /// but only after ID has been set. A missing ID becomes -1, which ExchangeSizeCategory
        /// treats as no match because it rejects IDs of 0 or below; a missing Virtual becomes
        /// false.
        /// </summary>
        public bool Load(System.Xml.XmlNode node)
        {
            if (node == null) return false;
            if (node.Name != "Item") return false;
            if (node.Attributes["ID"] != null) ID = StringConvert.ToInt32(node.Attributes["ID"].InnerText);
            else ID = -1;
            if (node.Attributes["Size"] == null) return false;
            Size = StringConvert.ToDouble(node.Attributes["Size"].InnerText);
            // 仮想ファラグは省略可能
            if (node.Attributes["Virtual"] != null) Virtual = StringConvert.ToBoolean(node.Attributes["Virtual"].InnerText);
            else Virtual = false;
            return true;
        }
    }

    /// <summary>
    /// One named size list built from a SizeType element: its label, property-name and format
    /// attributes plus the accepted Item entries in file order.
    /// </summary>
    public class SizeList
    {
        private string name;                        // 名前
        private string label1;                      // ラベル
        private string label2;                      // ラベル
        private string label3;                      // ラベル
        private string label4;                      // ラベル
        private string label5;                      // ラベル
        private string propertyName1;               // プロパティ変数名
        private string propertyName2;               // プロパティ変数名
        private string propertyName3;               // プロパティ変数名
        private string propertyName4;               // プロパティ変数名
        private string propertyName5;               // プロパティ変数名
        private string sizeFormatName;              // サイズフォーマット名
        private string inchSize;                    // インチサイズ
        private string aggregateName;               // 集計名
        /// <summary>
        /// Stays null, not empty, when the element has no usable Item children; every lookup below
        /// checks for null first and then returns 0, 0.0 or null.
        /// </summary>
        private List<SizeData> sizes = null;        // サイズデータリスト

        public string Name { get { return name; } }
        public string Label1 { get { return label1; } }
        public string Label2 { get { return label2; } }
        public string Label3 { get { return label3; } }
        public string Label4 { get { return label4; } }
        public string Label5 { get { return label5; } }
        public string PropertyName1 { get { return propertyName1; } }
        public string PropertyName2 { get { return propertyName2; } }
        public string PropertyName3 { get { return propertyName3; } }
        public string PropertyName4 { get { return propertyName4; } }
        public string PropertyName5 { get { return propertyName5; } }
        public string SizeFormatName { get { return sizeFormatName; } }
        public string InchSize { get { return inchSize; } }
        public string AggregateName { get { return aggregateName; } }
        public List<SizeData> Sizes { get { return sizes; } }             // サイズデータリストの取り出し（inchサイズの計算用）

        /// <summary>
        /// Clears sizes first, but the other fields are only set when their attribute is present,
        /// so reloading an instance keeps earlier values for attributes the new node lacks. Returns
        /// true for any SizeType node, even if no Item was kept.
        /// </summary>
        public bool Load(System.Xml.XmlNode node)
        {
            sizes = null;
            if (node == null) return false;
            if (node.Name != "SizeType") return false;
            name = node.Attributes["Name"].InnerXml;
            if (node.Attributes["Label1"] != null) label1 = node.Attributes["Label1"].InnerXml;
            if (node.Attributes["Label2"] != null) label2 = node.Attributes["Label2"].InnerXml;
            if (node.Attributes["Label3"] != null) label3 = node.Attributes["Label3"].InnerXml;
            if (node.Attributes["Label4"] != null) label4 = node.Attributes["Label4"].InnerXml;
            if (node.Attributes["Label5"] != null) label5 = node.Attributes["Label5"].InnerXml;
            if (node.Attributes["PropertyName1"] != null) propertyName1 = node.Attributes["PropertyName1"].InnerXml;
            if (node.Attributes["PropertyName2"] != null) propertyName2 = node.Attributes["PropertyName2"].InnerXml;
            if (node.Attributes["PropertyName3"] != null) propertyName3 = node.Attributes["PropertyName3"].InnerXml;
            if (node.Attributes["PropertyName4"] != null) propertyName4 = node.Attributes["PropertyName4"].InnerXml;
            if (node.Attributes["PropertyName5"] != null) propertyName5 = node.Attributes["PropertyName5"].InnerXml;
            // Prefixes the attribute text, e.g. "Pipe" becomes
            // "StaticSettings.Facility.SizeFormatPipe".
            if (node.Attributes["SizeFormatName"] != null) sizeFormatName = "StaticSettings.Facility.SizeFormat" + node.Attributes["SizeFormatName"].InnerXml;
            if (node.Attributes["InchSize"] != null) inchSize = node.Attributes["InchSize"].InnerXml;
            if (node.Attributes["AggregateName"] != null) aggregateName = node.Attributes["AggregateName"].InnerXml;
            if (node.ChildNodes.Count > 0)
            {
                foreach (System.Xml.XmlNode n in node.ChildNodes)
                {
                    SizeData si = new SizeData();
                    // Children that SizeData.Load rejects are dropped, so the list holds only the
                    // accepted items, in their file order.
                    if (si.Load(n))
                    {
                        if (sizes == null) sizes = new List<SizeData>();
                        sizes.Add(si);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// サイズからサイズIDを得る
        /// </summary>
        /// <param name="sizeValue">サイズ</param>
        /// <returns>サイズID</returns>
        public int GetSizeID(double sizeValue)
        {
            List<SizeData> si = sizes;
            if (si == null) return 0;
            foreach (SizeData sd in si)
            {
                if (!sd.Virtual && sd.Size == sizeValue) return sd.ID;   // 仮想サイズは比較をスキップ
            }
            return 0;
        }

        /// <summary>
        /// サイズIDからサイズを得る
        /// </summary>
        /// <param name="ID">サイズID</param>
        /// <returns>サイズ</returns>
        public double GetSize(int ID)
        {
            if (sizes == null) return 0.0;
            foreach (SizeData sd in sizes)
            {
                if (sd.ID == ID) return sd.Size;
            }
            return 0.0;
        }

        /// <summary>
        /// サイズから実寸法を取り出す
        /// </summary>
        /// <param name="sizeValue">サイズ</param>
        /// <returns>実寸法</returns>
        public double GetSize(double sizeValue)
        {
            List<SizeData> si = sizes;
            if (si == null) return 0.0;
            double prevSize = 0.0;
            foreach (SizeData sd in si)
            {
                if (!sd.Virtual)
                {                                                   // 仮想サイズは比較をスキップ
                    double dWork = sd.Size;
                    // Recorded before the test so that, when no size reaches sizeValue, the value
                    // returned after the loop is the last non-virtual size.
                    prevSize = dWork;
                    if (dWork >= sizeValue) return sd.Size;         // dWorkの条件を変更時は注意
                }
            }
            return prevSize;
        }

        /// <summary>
        /// サイズリストからサイズの配列を作る
        /// </summary>
        /// <returns>サイズの配列</returns>
        public double[] GetSizeArray()
        {
            List<double> li = new List<double>();
            List<SizeData> si = sizes;
            if (si == null) return null;
            foreach (SizeData sd in si)
            {
                if (!sd.Virtual) li.Add(sd.Size);               // 仮想サイズはスキップ
            }
            return li.ToArray();
        }

        /// <summary>
        /// サイズリストからサイズの文字列配列を作る
        /// </summary>
        /// <returns>サイズの文字列配列</returns>
        public List<string> GetSizeList()
        {
            if (sizes == null) return null; 
            List<string> li = new List<string>();
            foreach (SizeData sd in sizes)
            {
                if (!sd.Virtual)
                {                                               // 仮想サイズはスキップ
                    double value = sd.Size;
                    li.Add(value.ToString());
                }
            }
            return li;
        }

        /// <summary>
        /// Case-sensitive: only the exact attribute text "True" counts, so "true" or a missing
        /// attribute gives false.
        /// </summary>
        public bool IsInchSize()
        {
            return inchSize == "True";
        }
    }

    /// <summary>
    /// Holds all size lists by name, resolves the busduct key against the maker type, and converts
    /// values between lists through shared IDs.
    /// </summary>
    public class SizeTable
    {
        /// <summary>
        /// Null until Load keeps at least one list; the indexer and ContainsPropertyName treat null
        /// as having no lists.
        /// </summary>
        private Dictionary<string, SizeList> sizeLists = null;          // サイズリスト
        private string busductMakerType;                                // バスダクトメーカータイプ

        public const string BusductMakerTypeDefault = "KYTEC";          // バスダクトメーカータイプのデフォルト

        /// <summary>
        /// サイズリストへのインデクサ
        /// </summary>
        /// <param name="key">サイズリスト名</param>
        /// <returns>サイズリストポインタ</returns>
        public SizeList get_SizeLists(string key) { return this[key]; }

        /// <summary>
        /// Returns null rather than throwing when there is no table, when the key is null or empty,
        /// or when the name is unknown. The key "バスダクト系" is never looked up as is: it becomes
        /// "バスダクト系." plus BusductMakerType, with the default constant used when no maker type is
        /// set, so the file must name its lists that way.
        /// </summary>
        public SizeList this[string key]
        {
            get
            {
                if (sizeLists == null) return null;
                if (string.IsNullOrEmpty(key)) return null;
                if(key=="バスダクト系") key += "." + BusductMakerType;
                if (!sizeLists.ContainsKey(key)) return null;
                return sizeLists[key];
            }
        }

        /// <summary>
        /// Replaces any earlier table. Every top-level node except comments is searched for
        /// SizeTypeGroup children, and each of their children goes to SizeList.Load, which accepts
        /// only SizeType nodes. Dictionary.Add throws when two lists share a Name. Returns false
        /// when the file can't be opened or no list was kept.
        /// </summary>
        public bool Load(string filename)
        {
            sizeLists = null;
            System.Xml.XmlDocument doc = Xml.OpenXmlDocument(filename);
            if (doc == null) return false;
            foreach (System.Xml.XmlNode n in doc.ChildNodes)
            {
                if (n.NodeType == System.Xml.XmlNodeType.Comment) continue; // <!-- Records -->
                foreach (System.Xml.XmlNode t in n.ChildNodes)
                {
                    if (t.Name == "SizeTypeGroup" && t.ChildNodes != null)
                    {      // SizeTypeGroup
                        foreach (System.Xml.XmlNode s in t.ChildNodes)
                        {
                            SizeList si = new SizeList();
                            if (si.Load(s))
                            {
                                if (sizeLists == null)
                                    sizeLists = new Dictionary<string, SizeList>();
                                sizeLists.Add(si.Name, si);
                            }
                        }
                    }
                }
            }
            return sizeLists != null;
        }

        /// <summary>
        /// 異なるサイズ系列のサイズの変換
        /// 所望の呼び径（fromSizeCategory）の呼びサイズの呼び径（toSizeCategory）の実寸法を求める
        /// </summary>
        /// <param name="sizeValue">変換元の呼び径の呼びサイズ</param>
        /// <param name="fromSizeCategory">変換元の呼び径区分</param>
        /// <param name="toSizeCategory">変換先の呼び径区分</param>
        /// <returns></returns>
        public double ExchangeSizeCategory(double sizeValue, string fromSizeCategory, string toSizeCategory)
        {
            if (fromSizeCategory == toSizeCategory) return sizeValue;
            if (Calc.IsNearZero(sizeValue)) return sizeValue;                   // ゼロチェック
            if (string.IsNullOrEmpty(toSizeCategory)) return sizeValue;         // d)はなしで
            SizeList slFrom = this[fromSizeCategory];
            if (slFrom == null) return sizeValue;
            int ID = slFrom.GetSizeID(sizeValue);
            if (ID <= 0) return sizeValue;
            SizeList slTo = this[toSizeCategory];
            if (slTo == null) return sizeValue;
            double value = slTo.GetSize(ID);
            if (value == 0.0) return sizeValue;
            return value;
        }

        /// <summary>
        /// 変換先の呼び径の実寸法を求める
        /// ExchangeSizeCategoryの衛生陶器用
        /// </summary>
        /// <param name="sizeValue">変換元の呼び径の呼びサイズ</param>
        /// <param name="fromSizeCategory">変換元の呼び径区分</param>
        /// <param name="toSizeCategory">変換先の呼び径区分</param>
        /// <returns></returns>
        public double ExchangeSizeCategoryForSanitary(double sizeValue, string fromSizeCategory, string toSizeCategory)
        {
            if (fromSizeCategory == toSizeCategory) return sizeValue;
            if (Calc.IsNearZero(sizeValue)) return sizeValue;                   // ゼロチェック
            if (string.IsNullOrEmpty(toSizeCategory)) return sizeValue;         // d)はなしで
            SizeList slFrom = this[fromSizeCategory];
            if (slFrom == null) return sizeValue;
            int ID = slFrom.GetSizeID(sizeValue);
            if (ID <= 0) return sizeValue;
            SizeList slTo = this[toSizeCategory];
            if (slTo == null) return sizeValue;
            double value = slTo.GetSize(ID);
            if (value == 0.0)                                                   // 変換先がない場合
            {
                int[] IDS = GetSizeIDArray(toSizeCategory);
                if (IDS == null || IDS.Length == 0) return sizeValue;
                int IDMIN = IDS[0];
                // Example: with target IDs 4, 5, 6, ID 2 gives the size of ID 4 and ID 8 gives the
                // size of ID 6. Any ID not below the first takes the last, including a gap such as
                // 5 in a list holding 4 and 6.
                if (IDMIN > ID)                                                 // 最小ID指定で変換先がない場は最小を取る
                {
                    int IDD = IDMIN;
                    SizeList slTview = this[toSizeCategory];
                    value = (slTview == null) ? 0.0 : slTview.GetSize(IDD);
                }
                else                                                            // 最大ID指定で変換先がない場は最大を取る
                {
                    int IDD = IDS[IDS.Length - 1];
                    SizeList slTmax = this[toSizeCategory];
                    value = (slTmax == null) ? 0.0 : slTmax.GetSize(IDD);
                }
                // If the clamped entry also yields 0, the input comes back unchanged.
                if (value == 0) return sizeValue;                               // broken value
            }
            return value;
        }

        /// <summary>
        /// インチ寸法をミリ寸法に変換する
        /// </summary>
        /// <param name="sizeValue">サイズ</param>
        /// <returns>変換結果</returns>
        public double ExchangeSizeMillimeter(double sizeValue, string sizeCategory)
        {
            if (Calc.IsNearZero(sizeValue)) return sizeValue;                   // ゼロチェック
            if (string.IsNullOrEmpty(sizeCategory)) return sizeValue;
            SizeList sl = this[sizeCategory];
            if (sl == null) return sizeValue;
            if (!sl.IsInchSize()) return sizeValue;
            double value = ExchangeSizeCategory(sizeValue, sizeCategory, "ステンレス鋼管系");   // 置き換え。空調ダクト設定が優先になるため
            return value;
        }

        /// <summary>
        /// 近似サイズを得る
        /// </summary>
        /// <param name="sizeValue">サイズ</param>
        /// <returns>近似サイズ</returns>
        public double ExchangeNearSize(double sizeValue, string sizeCategory)
        {
            if (Calc.IsNearZero(sizeValue)) return sizeValue;                   // ゼロチェック
            if (string.IsNullOrEmpty(sizeCategory)) return sizeValue;
            SizeList sl = this[sizeCategory];
            if (sl == null) return sizeValue;
            double value = sl.GetSize(sizeValue);
            return value;
        }

        /// <summary>
        /// Returns 0 for an unknown category, the same as for no match.
        /// </summary>
        public int GetSizeID(string sizeCategory, double sizeValue)
        {
            SizeList sl = this[sizeCategory];
            if (sl == null) return 0;
            return sl.GetSizeID(sizeValue);
        }

        public double GetSize(string sizeCategory, int ID)
        {
            SizeList sl = this[sizeCategory];
            if (sl == null) return 0;
            return sl.GetSize(ID);
        }

        /// <summary>
        /// サイズリストからサイズの配列を作る
        /// </summary>
        /// <param name="sizeCategory">サイズリスト名</param>
        /// <returns>サイズの配列</returns>
        public double[] GetSizeArray(string sizeCategory)
        {
            SizeList sl = this[sizeCategory];
            if (sl == null) return null;
            return sl.GetSizeArray();
        }

        /// <summary>
        /// サイズリストからsizeIDの配列を作る
        /// </summary>
        /// <param name="sizeCategory">サイズリスト名</param>
        /// <returns>sizeIDの配列</returns>
        public int[] GetSizeIDArray(string sizeCategory)
        {
            SizeList sl = this[sizeCategory];
            if (sl == null) return null;
            List<int> l = new List<int>();
            if (sl.Sizes == null) return null;
            foreach (SizeData sd in sl.Sizes)
            {
                l.Add(sd.ID);
            }
            return l.ToArray();
        }

        /// <summary>
        /// サイズリストからサイズの文字列配列を作る
        /// </summary>
        /// <param name="sizeCategory">サイズリスト名</param>
        /// <returns>サイズの文字列配列</returns>
        public List<string> GetSizeList(string sizeCategory)
        {
            SizeList sl = this[sizeCategory];
            if (sl == null) return null;
            return sl.GetSizeList();
        }

        /// <summary>
        /// プロパティ変数名があるかどうかの判定
        /// </summary>
        /// <param name="propertyName">プロパティ変数名</param>
        /// <returns></returns>
        public bool ContainsPropertyName(string propertyName)
        {
            if ((sizeLists == null) || (sizeLists.Count == 0)) return false;
            foreach (SizeList sl in sizeLists.Values)
            {
                if ((propertyName == sl.PropertyName1) ||
                    (propertyName == sl.PropertyName2) ||
                    (propertyName == sl.PropertyName3) ||
                    (propertyName == sl.PropertyName4) ||
                    (propertyName == sl.PropertyName5)
                ) return true;
            }
            return false;
        }

        /// <summary>
        /// バスダクトメーカータイプ
        /// </summary>
        public string BusductMakerType
        {
            // Falls back to the default constant for a null or empty value, so setting "" restores
            // the default for busduct lookups.
            get
            {
                if (string.IsNullOrEmpty(busductMakerType)) return BusductMakerTypeDefault;                 // デフォルト値
                return busductMakerType;
            }
            set
            {
                busductMakerType = value;
            }
        }

        /// <summary>
        /// 集計名
        /// </summary>
        /// <param name="sizeCategory">サイズカテゴリー</param>
        /// <returns></returns>
        public string GetAggregateName(string sizeCategory)
        {
            SizeList sl = this[sizeCategory];
            if (sl == null) return "";
            return sl.AggregateName;
        }

        /// <summary>
        /// インチサイズであるか判定
        /// </summary>
        /// <param name="sizeCategory"></param>
        /// <returns></returns>
        public bool IsInchSize(string sizeCategory)
        {
            SizeList sl = this[sizeCategory];
            if (sl == null) return false;
            return sl.IsInchSize();
        }
    }
}
