/*
 * Keeps eleven per-shape lists of steel section sizes and converts entries to and from text such
 * as "200×100×5.5×8 [21.3kg/m] (JIS)". Each entry holds four dimensions, a weight per metre and
 * two flags. Loading a shape first appends the built-in entries listed under the matching
 * SteelType element of an XML file, marked as defaults. It then reads user entries from numbered
 * settings keys and adds them through the sorted, duplicate-rejecting Add methods. Saving writes
 * back only non-default entries, renumbered from zero, so built-in sizes are not copied into
 * settings. Query methods return, in ascending order, the distinct values of one dimension taken
 * from the JIS entries of one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
    /// <summary>
    /// 鋼材サイズ表クラス。
    /// </summary>
    public class SteelSizeTable
    {
        /// <summary>
        /// One size entry whose public fields are set directly by Parse, Clone, GetItem and the
        /// table's Add methods. Equality and duplicate detection look at H, B, T1, T2 and Kg only;
        /// JIS and IsDefault play no part in either.
        /// </summary>
        public class Item
        {
            /// <summary>
            /// First dimension and the primary sort key in GetIndexOfItem. Parse fills only this
            /// field when the text contains no × at all.
            /// </summary>
            public double H;
            /// <summary>
            /// Second dimension and second sort key. CreateString leaves it out of the text only
            /// when B, T1 and T2 are all zero.
            /// </summary>
            public double B;
            /// <summary>
            /// Third dimension and third sort key. It is printed whenever it or T2 is nonzero.
            /// </summary>
            public double T1;
            /// <summary>
            /// Fourth dimension and fourth sort key. Any nonzero T2 makes CreateString print all
            /// four dimensions, including zero ones in the middle.
            /// </summary>
            public double T2;
            /// <summary>
            /// Weight per metre, written between "[" and "kg/m". It is the last sort key, so two
            /// entries that differ only in Kg are both kept by the Add methods.
            /// </summary>
            public double Kg;
            /// <summary>
            /// Adds the " (JIS)" suffix to the text form, and only entries with this flag feed the
            /// Get...Values lists. GetItem reads it from the XML; the Add methods create entries
            /// with it false, and the Save methods do not store it.
            /// </summary>
            public bool JIS;
            /// <summary>
            /// GetItem sets this true for built-in entries from the XML; Parse and the Add methods
            /// leave it false. The Save methods skip entries where it is true, and Clone carries it
            /// over.
            /// </summary>
            public bool IsDefault;

            /// <summary>
            /// Text form with the stored, unrounded dimensions and the weight always included, e.g.
            /// H=150, B=75, T1=5, T2=7, Kg=14, JIS false gives "150×75×5×7 [14kg/m]".
            /// </summary>
            public override string ToString()
            {
                return this.CreateString(this.H, this.B, this.T1, this.T2, true);
            }

            /// <summary>
            /// Same layout as ToString, but the four dimensions pass through Math.Calc.Round with
            /// an argument of 2 first, and the weight part is optional.
            /// </summary>
            public string ToRoundString(bool isShowWeight)
            {
                double t2 = Math.Calc.Round(this.T2, 2);
                double t1 = Math.Calc.Round(this.T1, 2);
                double b = Math.Calc.Round(this.B, 2);
                double h = Math.Calc.Round(this.H, 2);
                // CreateString reads Kg and JIS from this instance, so the weight is not rounded
                // here and is still printed with up to three decimals.
                return this.CreateString(h, b, t1, t2, isShowWeight);
            }

            /// <summary>
            /// Reverses CreateString: null or empty text gives null, otherwise a new entry with
            /// IsDefault false. For example, "200×100×5.5×8 [21.3kg/m] (JIS)" sets JIS and takes
            /// "21.3" as the weight. It then splits "200×100×5.5×8 " at each × into H=200, B=100,
            /// T1=5.5, with the rest going to T2. Text without "[" leaves Kg at 0.
            /// </summary>
            public static Item Parse(string str)
            {
                if (string.IsNullOrEmpty(str))
                {
                    return null;
                }
                // The marker is found and removed before the weight is cut off. Because the marker
                // follows the weight, the cut at "[" further down would otherwise discard it
                // unseen.
                bool jis = false;
                if (str.Contains(" (JIS)"))
                {
                    str = str.Replace(" (JIS)", "");
                    jis = true;
                }
                // The weight is the text between "[" and "kg/m". Everything from "[" onward is
                // then dropped, e.g. "150×75 [14kg/m]" yields "14" and leaves "150×75 " for the
                // dimension split.
                int ix = str.IndexOf("[");
                double weight = 0;
                if (ix >= 0)
                {
                    weight = Math.StringConvert.ToDouble(str.Substring(ix + 1, str.IndexOf("kg/m") - ix - 1));
                    str = str.Substring(0, ix);
                }
                // Each dimension starts at zero, so fields missing from the end of the text stay
                // zero, matching how CreateString omits trailing zero fields.
                double h = 0;
                double b = 0;
                double t1 = 0;
                double t2 = 0;
                // Each × found consumes one field from the front of the remaining text, going
                // through H, B and T1 in turn; whatever follows the last × becomes the next field.
                ix = str.IndexOf("×");
                if (ix >= 0)
                {
                    h = Math.StringConvert.ToDouble(str.Substring(0, ix));
                    str = str.Substring(ix + 1);
                    ix = str.IndexOf("×");
                    if (ix >= 0)
                    {
                        b = Math.StringConvert.ToDouble(str.Substring(0, ix));
                        str = str.Substring(ix + 1);
                        ix = str.IndexOf("×");
                        // This test is > 0 while the two above are >= 0. A third × at the very
                        // start of the remainder is therefore not used as a separator, and the
                        // whole remainder goes to T1.
                        if (ix > 0)
                        {
                            t1 = Math.StringConvert.ToDouble(str.Substring(0, ix));
                            str = str.Substring(ix + 1);
                            t2 = Math.StringConvert.ToDouble(str);
                        }
                        else
                        {
                            t1 = Math.StringConvert.ToDouble(str);
                        }
                    }
                    else
                    {
                        b = Math.StringConvert.ToDouble(str);
                    }
                }
                else
                {
                    // No × at all: the whole remaining text is taken as H, with B, T1 and T2 left
                    // at zero.
                    h = Math.StringConvert.ToDouble(str);
                }
                Item item = new Item();
                item.H = h;
                item.B = b;
                item.T1 = t1;
                item.T2 = t2;
                item.JIS = jis;
                item.Kg = weight;
                return item;
            }

            /// <summary>
            /// Copies all seven fields into a new entry. Table Copy relies on this so that the two
            /// tables never share an Item instance, and it keeps IsDefault so defaults stay unsaved
            /// in the copy.
            /// </summary>
            public Item Clone()
            {
                Item item = new Item();
                item.H = this.H;
                item.B = this.B;
                item.T1 = this.T1;
                item.T2 = this.T2;
                item.JIS = this.JIS;
                item.Kg = this.Kg;
                item.IsDefault = this.IsDefault;
                return item;
            }

            /// <summary>
            /// Compares the five numeric fields with exact double equality and ignores JIS and
            /// IsDefault. These are the same five fields whose full match makes GetIndexOfItem
            /// return -2. Values that differ only in the last bit, such as 0.1+0.2 and 0.3, count
            /// as different.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                // The as cast yields null for any object that is not an Item, so such objects
                // compare unequal instead of causing an exception.
                var item = obj as Item;
                if (item == null)
                {
                    return false;
                }

                if (item.B == this.B &&
                    item.H == this.H &&
                    item.T1 == this.T1 &&
                    item.T2 == this.T2 &&
                    item.Kg == this.Kg)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Prints only as many dimensions as needed, dropping zero fields from the right. T2≠0
            /// prints four; T2=0 with T1≠0 prints three; T1=T2=0 with B≠0 prints two; all three
            /// zero prints H alone. A zero between nonzero fields is still printed, e.g. 100×0×5.
            /// The "0.###" format keeps up to three decimals: 5.5 → "5.5", 2.3456 → "2.346", 8.0 →
            /// "8".
            /// </summary>
            private string CreateString(double h, double b, double t1, double t2, bool isShowWeight)
            {
                string ret;
                if (t2 == 0)
                {
                    if (t1 == 0)
                    {
                        if (b == 0)
                        {
                            ret = string.Format("{0:0.###}", h);
                        }
                        else
                        {
                            ret = string.Format("{0:0.###}×{1:0.###}", h, b);
                        }
                    }
                    else
                    {
                        ret = string.Format("{0:0.###}×{1:0.###}×{2:0.###}", h, b, t1);
                    }
                }
                else
                {
                    ret = string.Format("{0:0.###}×{1:0.###}×{2:0.###}×{3:0.###}", h, b, t1, t2);
                }
                // The weight goes before the JIS marker, giving e.g. "150×75 [14kg/m] (JIS)".
                // Parse removes the marker wherever it appears and then cuts at "[", so this
                // layout reads back into the same fields.
                if (isShowWeight)
                {
                    ret += string.Format(" [{0:0.###}kg/m]", this.Kg);
                }
                if (this.JIS)
                {
                    ret += " (JIS)";
                }
                return ret;
            }
        }

        #region Variable definitions
        /// <summary>
        /// One list per section shape. The constructor creates all eleven, and afterwards they are
        /// only cleared and refilled, never replaced. References handed out by the list properties
        /// therefore stay valid across Load and Copy.
        /// </summary>
        private List<Item> hTypeItems = null;
        private List<Item> lTypeItems = null;
        private List<Item> iTypeItems = null;
        private List<Item> cTypeItems = null;
        private List<Item> tTypeItems = null;
        private List<Item> oTypeItems = null;
        private List<Item> cubeTypeItems = null;
        private List<Item> cylinderTypeItems = null;
        private List<Item> flatTypeItems = null;
        private List<Item> lipTypeItems = null;
        private List<Item> dactorTypeItems = null;
        #endregion

        #region Operation-related definitions
        /// <summary>
        /// Every other member indexes, clears or enumerates these lists without a null check, so
        /// all eleven must exist from construction on.
        /// </summary>
        public SteelSizeTable()
        {
            this.hTypeItems = new List<Item>();
            this.lTypeItems = new List<Item>();
            this.iTypeItems = new List<Item>();
            this.cTypeItems = new List<Item>();
            this.tTypeItems = new List<Item>();
            this.oTypeItems = new List<Item>();
            this.cubeTypeItems = new List<Item>();
            this.cylinderTypeItems = new List<Item>();
            this.flatTypeItems = new List<Item>();
            this.lipTypeItems = new List<Item>();
            this.dactorTypeItems = new List<Item>();
        }

        /// <summary>
        /// Live counts that include both built-in default entries and user entries, and that change
        /// as soon as the lists change.
        /// </summary>
        public int CountH { get { return this.hTypeItems.Count; } }
        public int CountL { get { return this.lTypeItems.Count; } }
        public int CountI { get { return this.iTypeItems.Count; } }
        public int CountC { get { return this.cTypeItems.Count; } }
        public int CountT { get { return this.tTypeItems.Count; } }
        public int CountO { get { return this.oTypeItems.Count; } }
        public int CountCube { get { return this.cubeTypeItems.Count; } }
        public int CountCylinder { get { return this.cylinderTypeItems.Count; } }
        public int CountLip { get { return this.lipTypeItems.Count; } }
        public int CountDactor { get { return this.dactorTypeItems.Count; } }
        /// <summary>
        /// These return the lists themselves, not copies. Items added through them bypass the
        /// sorted position and duplicate check of the Add methods, and any other change to a list
        /// returned here also changes this table.
        /// </summary>
        public List<Item> HTypeItems { get { return this.hTypeItems; } }
        public List<Item> LTypeItems { get { return this.lTypeItems; } }
        public List<Item> ITypeItems { get { return this.iTypeItems; } }
        public List<Item> CTypeItems { get { return this.cTypeItems; } }
        public List<Item> TTypeItems { get { return this.tTypeItems; } }
        public List<Item> OTypeItems { get { return this.oTypeItems; } }
        public List<Item> CubeTypeItems { get { return this.cubeTypeItems; } }
        public List<Item> CylinderTypeItems { get { return this.cylinderTypeItems; } }
        public List<Item> FlatTypeItems { get { return this.flatTypeItems; } }
        public List<Item> LipTypeItems { get { return this.lipTypeItems; } }
        public List<Item> DactorTypeItems { get { return this.dactorTypeItems; } }

        /// <summary>
        /// Deep copy at entry level: a fresh table is filled by Copy, so later edits to either
        /// table's entries do not affect the other.
        /// </summary>
        public SteelSizeTable Clone()
        {
            SteelSizeTable ret = new SteelSizeTable();
            ret.Copy(this);
            return ret;
        }

        /// <summary>
        /// Clears every list of this table first, then fills each one with clones of the source's
        /// entries in the source's order, IsDefault flags included. If source is this same table,
        /// the clearing empties it before anything is read, and all lists end up empty.
        /// </summary>
        public void Copy(SteelSizeTable source)
        {
            this.hTypeItems.Clear();
            this.lTypeItems.Clear();
            this.iTypeItems.Clear();
            this.cTypeItems.Clear();
            this.tTypeItems.Clear();
            this.oTypeItems.Clear();
            this.cubeTypeItems.Clear();
            this.cylinderTypeItems.Clear();
            this.flatTypeItems.Clear();
            this.lipTypeItems.Clear();
            this.dactorTypeItems.Clear();

            // Clones are added directly rather than through the Add methods, so the source order
            // is kept as is, including the unsorted file order of default entries, and no
            // duplicate check runs.
            foreach (Item item in source.hTypeItems)
            {
                hTypeItems.Add(item.Clone());
            }
            foreach (Item item in source.lTypeItems)
            {
                lTypeItems.Add(item.Clone());
            }
            foreach (Item item in source.iTypeItems)
            {
                iTypeItems.Add(item.Clone());
            }
            foreach (Item item in source.cTypeItems)
            {
                cTypeItems.Add(item.Clone());
            }
            foreach (Item item in source.tTypeItems)
            {
                tTypeItems.Add(item.Clone());
            }
            foreach (Item item in source.oTypeItems)
            {
                oTypeItems.Add(item.Clone());
            }
            foreach (Item item in source.cubeTypeItems)
            {
                cubeTypeItems.Add(item.Clone());
            }
            foreach (Item item in source.cylinderTypeItems)
            {
                cylinderTypeItems.Add(item.Clone());
            }
            foreach (Item item in source.flatTypeItems)
            {
                flatTypeItems.Add(item.Clone());
            }
            foreach (Item item in source.lipTypeItems)
            {
                lipTypeItems.Add(item.Clone());
            }
            foreach (Item item in source.dactorTypeItems)
            {
                dactorTypeItems.Add(item.Clone());
            }
        }
        #endregion

        #region Manipulation definition
        /// <summary>
        /// For every shape, the list is replaced by its XML defaults followed by its settings
        /// entries. Each call touches only its own list and keys, so their order does not matter.
        /// GetXmlElement opens the file again for each of the eleven shapes.
        /// </summary>
        public void Load(SettingsProvider setting, string filename)
        {
            this.LoadHTypeItems(setting, filename, true);
            this.LoadLTypeItems(setting, filename, true);
            this.LoadITypeItems(setting, filename, true);
            this.LoadCTypeItems(setting, filename, true);
            this.LoadLipTypeItems(setting, filename, true);
            this.LoadDactorTypeItems(setting, filename, true);
            this.LoadTTypeItems(setting, filename, true);
            this.LoadOTypeItems(setting, filename, true);
            this.LoadCubeTypeItems(setting, filename, true);
            this.LoadCylinderTypeItems(setting, filename, true);
            this.LoadFlatTypeItems(setting, filename, true);
        }

        /// <summary>
        /// Pipeline shared by all Load...TypeItems methods: optional clearing, then XML defaults
        /// from the SteelType element with ID "H", then user entries from keys
        /// "SteelSizeTable.HType.*". With clear false, all new entries join whatever the list
        /// already holds.
        /// </summary>
        public void LoadHTypeItems(SettingsProvider setting, string filename, bool clear)
        {
            if (clear)
            {
                this.hTypeItems.Clear();
            }
            if (filename != null)
            {
                // GetXmlElement returns null when the file cannot be opened or has no SteelType
                // element with ID "H". In that case no XML entries are added.
                var xmlElement = this.GetXmlElement(filename, "H");
                // The enumerator is null when no element was found, which skips the loop. The cast
                // below skips child nodes that are not elements, such as comments or text.
                var en = xmlElement == null ? null : xmlElement.ChildNodes.GetEnumerator();
                while (en != null && en.MoveNext())
                {
                    var xmlElementChild = en.Current as System.Xml.XmlElement;
                    if (xmlElementChild != null)
                    {
                        // Defaults are appended in document order without going through
                        // AddHTypeItem, so they are neither sorted nor checked for duplicates.
                        // GetItem marks them IsDefault so that saving skips them.
                        this.hTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }

            // The count and each field start at 0 because variables passed by ref must be
            // definitely assigned first.
            int count = 0;
            setting.GetValue("SteelSizeTable.HType.Count", ref count);
            // Indices run from 0 to count-1, the dense numbering SaveHTypeItems writes. Keys above
            // that range are never read.
            for (int i = 0; i < count; i++)
            {
                double value = 0;
                setting.GetValue("SteelSizeTable.HType.H." + i, ref value);
                double b = 0;
                setting.GetValue("SteelSizeTable.HType.B." + i, ref b);
                double t1 = 0;
                setting.GetValue("SteelSizeTable.HType.T1." + i, ref t1);
                double t2 = 0;
                setting.GetValue("SteelSizeTable.HType.T2." + i, ref t2);
                double kg = 0;
                setting.GetValue("SteelSizeTable.HType.Kg." + i, ref kg);
                // Each user entry takes its place relative to everything already in the list,
                // defaults included. An exact duplicate of any existing entry is dropped, because
                // the -2 that AddHTypeItem returns for it is ignored here.
                this.AddHTypeItem(value, b, t1, t2, kg);
            }
        }

        /// <summary>
        /// Same pipeline as LoadHTypeItems for the L list: SteelType ID "L", settings keys
        /// "SteelSizeTable.LType.*". Defaults come first, then user entries placed by AddLTypeItem.
        /// </summary>
        public void LoadLTypeItems(SettingsProvider setting, string filename, bool clear)
        {
            if (clear)
            {
                this.lTypeItems.Clear();
            }
            if (filename != null)
            {
                var xmlElement = this.GetXmlElement(filename, "L");
                var en = xmlElement == null ? null : xmlElement.ChildNodes.GetEnumerator();
                while (en != null && en.MoveNext())
                {
                    var xmlElementChild = en.Current as System.Xml.XmlElement;
                    if (xmlElementChild != null)
                    {
                        // Defaults are appended unsorted; later AddLTypeItem calls compare against
                        // them when choosing a position and when rejecting duplicates.
                        this.lTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }

            int count = 0;
            setting.GetValue("SteelSizeTable.LType.Count", ref count);
            for (int i = 0; i < count; i++)
            {
                double value = 0;
                setting.GetValue("SteelSizeTable.LType.H." + i, ref value);
                double b = 0;
                setting.GetValue("SteelSizeTable.LType.B." + i, ref b);
                double t1 = 0;
                setting.GetValue("SteelSizeTable.LType.T1." + i, ref t1);
                double t2 = 0;
                setting.GetValue("SteelSizeTable.LType.T2." + i, ref t2);
                double kg = 0;
                setting.GetValue("SteelSizeTable.LType.Kg." + i, ref kg);
                this.AddLTypeItem(value, b, t1, t2, kg);
            }
        }

        public void LoadITypeItems(SettingsProvider setting, string filename, bool clear)
        {
            if (clear)
            {
                this.iTypeItems.Clear();
            }
            if (filename != null)
            {
                var xmlElement = this.GetXmlElement(filename, "I");
                var en = xmlElement == null ? null : xmlElement.ChildNodes.GetEnumerator();
                while (en != null && en.MoveNext())
                {
                    var xmlElementChild = en.Current as System.Xml.XmlElement;
                    if (xmlElementChild != null)
                    {
                        this.iTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }

            int count = 0;
            setting.GetValue("SteelSizeTable.IType.Count", ref count);
            for (int i = 0; i < count; i++)
            {
                double value = 0;
                setting.GetValue("SteelSizeTable.IType.H." + i, ref value);
                double b = 0;
                setting.GetValue("SteelSizeTable.IType.B." + i, ref b);
                double t1 = 0;
                setting.GetValue("SteelSizeTable.IType.T1." + i, ref t1);
                double t2 = 0;
                setting.GetValue("SteelSizeTable.IType.T2." + i, ref t2);
                double kg = 0;
                setting.GetValue("SteelSizeTable.IType.Kg." + i, ref kg);
                this.AddITypeItem(value, b, t1, t2, kg);
            }
        }

        /// <summary>
        /// Same pipeline for the C list, with SteelType ID "C" and keys "SteelSizeTable.CType.*".
        /// With clear false, defaults from the file are appended again next to any already present.
        /// </summary>
        public void LoadCTypeItems(SettingsProvider setting, string filename, bool clear)
        {
            if (clear)
            {
                this.cTypeItems.Clear();
            }
            if (filename != null)
            {
                var xmlElement = this.GetXmlElement(filename, "C");
                var en = xmlElement == null ? null : xmlElement.ChildNodes.GetEnumerator();
                while (en != null && en.MoveNext())
                {
                    var xmlElementChild = en.Current as System.Xml.XmlElement;
                    if (xmlElementChild != null)
                    {
                        this.cTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }

            int count = 0;
            setting.GetValue("SteelSizeTable.CType.Count", ref count);
            for (int i = 0; i < count; i++)
            {
                double value = 0;
                setting.GetValue("SteelSizeTable.CType.H." + i, ref value);
                double b = 0;
                setting.GetValue("SteelSizeTable.CType.B." + i, ref b);
                double t1 = 0;
                setting.GetValue("SteelSizeTable.CType.T1." + i, ref t1);
                double t2 = 0;
                setting.GetValue("SteelSizeTable.CType.T2." + i, ref t2);
                double kg = 0;
                setting.GetValue("SteelSizeTable.CType.Kg." + i, ref kg);
                this.AddCTypeItem(value, b, t1, t2, kg);
            }
        }

        /// <summary>
        /// Same pipeline for the Lip list. The SteelType ID is "Lip" and the key prefix is
        /// "SteelSizeTable.LipType."; both must keep this exact spelling to find the data.
        /// </summary>
        public void LoadLipTypeItems(SettingsProvider setting, string filename, bool clear)
        {
            if (clear)
            {
                this.lipTypeItems.Clear();
            }
            if (filename != null)
            {
                var xmlElement = this.GetXmlElement(filename, "Lip");
                var en = xmlElement == null ? null : xmlElement.ChildNodes.GetEnumerator();
                while (en != null && en.MoveNext())
                {
                    var xmlElementChild = en.Current as System.Xml.XmlElement;
                    if (xmlElementChild != null)
                    {
                        this.lipTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }

            int count = 0;
            setting.GetValue("SteelSizeTable.LipType.Count", ref count);
            for (int i = 0; i < count; i++)
            {
                double value = 0;
                setting.GetValue("SteelSizeTable.LipType.H." + i, ref value);
                double b = 0;
                setting.GetValue("SteelSizeTable.LipType.B." + i, ref b);
                double t1 = 0;
                setting.GetValue("SteelSizeTable.LipType.T1." + i, ref t1);
                double t2 = 0;
                setting.GetValue("SteelSizeTable.LipType.T2." + i, ref t2);
                double kg = 0;
                setting.GetValue("SteelSizeTable.LipType.Kg." + i, ref kg);
                this.AddLipTypeItem(value, b, t1, t2, kg);
            }
        }

        /// <summary>
        /// Same pipeline for the Dactor list, with SteelType ID "Dactor" and keys
        /// "SteelSizeTable.DactorType.*". A null filename skips the XML part but still reads the
        /// settings entries.
        /// </summary>
        public void LoadDactorTypeItems(SettingsProvider setting, string filename, bool clear)
        {
            if (clear)
            {
                this.dactorTypeItems.Clear();
            }
            if (filename != null)
            {
                var xmlElement = this.GetXmlElement(filename, "Dactor");
                var en = xmlElement == null ? null : xmlElement.ChildNodes.GetEnumerator();
                while (en != null && en.MoveNext())
                {
                    var xmlElementChild = en.Current as System.Xml.XmlElement;
                    if (xmlElementChild != null)
                    {
                        this.dactorTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }

            int count = 0;
            setting.GetValue("SteelSizeTable.DactorType.Count", ref count);
            for (int i = 0; i < count; i++)
            {
                double value = 0;
                setting.GetValue("SteelSizeTable.DactorType.H." + i, ref value);
                double b = 0;
                setting.GetValue("SteelSizeTable.DactorType.B." + i, ref b);
                double t1 = 0;
                setting.GetValue("SteelSizeTable.DactorType.T1." + i, ref t1);
                double t2 = 0;
                setting.GetValue("SteelSizeTable.DactorType.T2." + i, ref t2);
                double kg = 0;
                setting.GetValue("SteelSizeTable.DactorType.Kg." + i, ref kg);
                this.AddDactorTypeItem(value, b, t1, t2, kg);
            }
        }

        /// <summary>
        /// Same pipeline for the T list, with SteelType ID "T" and keys "SteelSizeTable.TType.*".
        /// </summary>
        public void LoadTTypeItems(SettingsProvider setting, string filename, bool clear)
        {
            if (clear)
            {
                this.tTypeItems.Clear();
            }
            if (filename != null)
            {
                var xmlElement = this.GetXmlElement(filename, "T");
                var en = xmlElement == null ? null : xmlElement.ChildNodes.GetEnumerator();
                while (en != null && en.MoveNext())
                {
                    var xmlElementChild = en.Current as System.Xml.XmlElement;
                    if (xmlElementChild != null)
                    {
                        this.tTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }

            int count = 0;
            setting.GetValue("SteelSizeTable.TType.Count", ref count);
            for (int i = 0; i < count; i++)
            {
                double value = 0;
                setting.GetValue("SteelSizeTable.TType.H." + i, ref value);
                double b = 0;
                setting.GetValue("SteelSizeTable.TType.B." + i, ref b);
                double t1 = 0;
                setting.GetValue("SteelSizeTable.TType.T1." + i, ref t1);
                double t2 = 0;
                setting.GetValue("SteelSizeTable.TType.T2." + i, ref t2);
                double kg = 0;
                setting.GetValue("SteelSizeTable.TType.Kg." + i, ref kg);
                this.AddTTypeItem(value, b, t1, t2, kg);
            }
        }

        /// <summary>
        /// Same pipeline for the O list, with SteelType ID "O" and keys "SteelSizeTable.OType.*".
        /// All five numeric fields are read per index, even those a shape may leave at zero.
        /// </summary>
        public void LoadOTypeItems(SettingsProvider setting, string filename, bool clear)
        {
            if (clear)
            {
                this.oTypeItems.Clear();
            }
            if (filename != null)
            {
                var xmlElement = this.GetXmlElement(filename, "O");
                var en = xmlElement == null ? null : xmlElement.ChildNodes.GetEnumerator();
                while (en != null && en.MoveNext())
                {
                    var xmlElementChild = en.Current as System.Xml.XmlElement;
                    if (xmlElementChild != null)
                    {
                        this.oTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }

            int count = 0;
            setting.GetValue("SteelSizeTable.OType.Count", ref count);
            for (int i = 0; i < count; i++)
            {
                double value = 0;
                setting.GetValue("SteelSizeTable.OType.H." + i, ref value);
                double b = 0;
                setting.GetValue("SteelSizeTable.OType.B." + i, ref b);
                double t1 = 0;
                setting.GetValue("SteelSizeTable.OType.T1." + i, ref t1);
                double t2 = 0;
                setting.GetValue("SteelSizeTable.OType.T2." + i, ref t2);
                double kg = 0;
                setting.GetValue("SteelSizeTable.OType.Kg." + i, ref kg);
                this.AddOTypeItem(value, b, t1, t2, kg);
            }
        }

        /// <summary>
        /// Same pipeline for the Cube list, with SteelType ID "Cube" and keys
        /// "SteelSizeTable.CubeType.*".
        /// </summary>
        public void LoadCubeTypeItems(SettingsProvider setting, string filename, bool clear)
        {
            if (clear)
            {
                this.cubeTypeItems.Clear();
            }
            if (filename != null)
            {
                var xmlElement = this.GetXmlElement(filename, "Cube");
                var en = xmlElement == null ? null : xmlElement.ChildNodes.GetEnumerator();
                while (en != null && en.MoveNext())
                {
                    var xmlElementChild = en.Current as System.Xml.XmlElement;
                    if (xmlElementChild != null)
                    {
                        this.cubeTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }

            int count = 0;
            setting.GetValue("SteelSizeTable.CubeType.Count", ref count);
            for (int i = 0; i < count; i++)
            {
                double value = 0;
                setting.GetValue("SteelSizeTable.CubeType.H." + i, ref value);
                double b = 0;
                setting.GetValue("SteelSizeTable.CubeType.B." + i, ref b);
                double t1 = 0;
                setting.GetValue("SteelSizeTable.CubeType.T1." + i, ref t1);
                double t2 = 0;
                setting.GetValue("SteelSizeTable.CubeType.T2." + i, ref t2);
                double kg = 0;
                setting.GetValue("SteelSizeTable.CubeType.Kg." + i, ref kg);
                this.AddCubeTypeItem(value, b, t1, t2, kg);
            }
        }

        /// <summary>
        /// Same pipeline for the Cylinder list, with SteelType ID "Cylinder" and keys
        /// "SteelSizeTable.CylinderType.*".
        /// </summary>
        public void LoadCylinderTypeItems(SettingsProvider setting, string filename, bool clear)
        {
            if (clear)
            {
                this.cylinderTypeItems.Clear();
            }
            if (filename != null)
            {
                var xmlElement = this.GetXmlElement(filename, "Cylinder");
                var en = xmlElement == null ? null : xmlElement.ChildNodes.GetEnumerator();
                while (en != null && en.MoveNext())
                {
                    var xmlElementChild = en.Current as System.Xml.XmlElement;
                    if (xmlElementChild != null)
                    {
                        this.cylinderTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }

            int count = 0;
            setting.GetValue("SteelSizeTable.CylinderType.Count", ref count);
            for (int i = 0; i < count; i++)
            {
                double value = 0;
                setting.GetValue("SteelSizeTable.CylinderType.H." + i, ref value);
                double b = 0;
                setting.GetValue("SteelSizeTable.CylinderType.B." + i, ref b);
                double t1 = 0;
                setting.GetValue("SteelSizeTable.CylinderType.T1." + i, ref t1);
                double t2 = 0;
                setting.GetValue("SteelSizeTable.CylinderType.T2." + i, ref t2);
                double kg = 0;
                setting.GetValue("SteelSizeTable.CylinderType.Kg." + i, ref kg);
                this.AddCylinderTypeItem(value, b, t1, t2, kg);
            }
        }

        /// <summary>
        /// Same pipeline for the Flat list, with SteelType ID "Flat" and keys
        /// "SteelSizeTable.FlatType.*".
        /// </summary>
        public void LoadFlatTypeItems(SettingsProvider setting, string filename, bool clear)
        {
            if (clear)
            {
                this.flatTypeItems.Clear();
            }
            if (filename != null)
            {
                var xmlElement = this.GetXmlElement(filename, "Flat");
                var en = xmlElement == null ? null : xmlElement.ChildNodes.GetEnumerator();
                while (en != null && en.MoveNext())
                {
                    var xmlElementChild = en.Current as System.Xml.XmlElement;
                    if (xmlElementChild != null)
                    {
                        this.flatTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }

            int count = 0;
            setting.GetValue("SteelSizeTable.FlatType.Count", ref count);
            for (int i = 0; i < count; i++)
            {
                double value = 0;
                setting.GetValue("SteelSizeTable.FlatType.H." + i, ref value);
                double b = 0;
                setting.GetValue("SteelSizeTable.FlatType.B." + i, ref b);
                double t1 = 0;
                setting.GetValue("SteelSizeTable.FlatType.T1." + i, ref t1);
                double t2 = 0;
                setting.GetValue("SteelSizeTable.FlatType.T2." + i, ref t2);
                double kg = 0;
                setting.GetValue("SteelSizeTable.FlatType.Kg." + i, ref kg);
                this.AddFlatTypeItem(value, b, t1, t2, kg);
            }
        }

        /// <summary>
        /// Writes settings keys for every shape in the same order Load reads them. The XML file is
        /// not touched, and each shape's keys are independent of the others.
        /// </summary>
        public void Save(SettingsProvider setting)
        {
            this.SaveHTypeItems(setting);
            this.SaveLTypeItems(setting);
            this.SaveITypeItems(setting);
            this.SaveCTypeItems(setting);
            this.SaveLipTypeItems(setting);
            this.SaveDactorTypeItems(setting);
            this.SaveTTypeItems(setting);
            this.SaveOTypeItems(setting);
            this.SaveCubeTypeItems(setting);
            this.SaveCylinderTypeItems(setting);
            this.SaveFlatTypeItems(setting);
        }

        /// <summary>
        /// Writes only non-default entries, renumbered densely. For a list [D, U1, D, U2] where D
        /// are defaults, U1 goes to index 0 and U2 to index 1, with Count 2. JIS is not stored, so
        /// entries read back through AddHTypeItem have JIS false and do not appear in the
        /// Get...Values lists.
        /// </summary>
        public void SaveHTypeItems(SettingsProvider setting)
        {
            int count = 0;
            for (int i = 0; i < this.hTypeItems.Count; i++)
            {
                Item item = this.hTypeItems[i];
                if (item.IsDefault == false)
                {
                    setting.SetValue<double>("SteelSizeTable.HType.H." + count, item.H);
                    setting.SetValue<double>("SteelSizeTable.HType.B." + count, item.B);
                    setting.SetValue<double>("SteelSizeTable.HType.T1." + count, item.T1);
                    setting.SetValue<double>("SteelSizeTable.HType.T2." + count, item.T2);
                    setting.SetValue<double>("SteelSizeTable.HType.Kg." + count, item.Kg);
                    count++;
                }
            }
            // The count is written after the entries. Keys with indices at or above it that remain
            // from an earlier, longer save are left in place, but Load reads only indices below
            // Count.
            setting.SetValue<int>("SteelSizeTable.HType.Count", count);
        }

        /// <summary>
        /// Same dense renumbering for the L list under "SteelSizeTable.LType.*". Only H, B, T1, T2
        /// and Kg are written per entry.
        /// </summary>
        public void SaveLTypeItems(SettingsProvider setting)
        {
            int count = 0;
            for (int i = 0; i < this.lTypeItems.Count; i++)
            {
                Item item = this.lTypeItems[i];
                if (item.IsDefault == false)
                {
                    setting.SetValue<double>("SteelSizeTable.LType.H." + count, item.H);
                    setting.SetValue<double>("SteelSizeTable.LType.B." + count, item.B);
                    setting.SetValue<double>("SteelSizeTable.LType.T1." + count, item.T1);
                    setting.SetValue<double>("SteelSizeTable.LType.T2." + count, item.T2);
                    setting.SetValue<double>("SteelSizeTable.LType.Kg." + count, item.Kg);
                    count++;
                }
            }
            setting.SetValue<int>("SteelSizeTable.LType.Count", count);
        }

        public void SaveITypeItems(SettingsProvider setting)
        {
            int count = 0;
            for (int i = 0; i < this.iTypeItems.Count; i++)
            {
                Item item = this.iTypeItems[i];
                if (item.IsDefault == false)
                {
                    setting.SetValue<double>("SteelSizeTable.IType.H." + count, item.H);
                    setting.SetValue<double>("SteelSizeTable.IType.B." + count, item.B);
                    setting.SetValue<double>("SteelSizeTable.IType.T1." + count, item.T1);
                    setting.SetValue<double>("SteelSizeTable.IType.T2." + count, item.T2);
                    setting.SetValue<double>("SteelSizeTable.IType.Kg." + count, item.Kg);
                    count++;
                }
            }
            setting.SetValue<int>("SteelSizeTable.IType.Count", count);
        }

        /// <summary>
        /// Same dense renumbering for the C list under "SteelSizeTable.CType.*". Entries are
        /// written in list order, so LoadCTypeItems re-adds them in that sequence.
        /// </summary>
        public void SaveCTypeItems(SettingsProvider setting)
        {
            int count = 0;
            for (int i = 0; i < this.cTypeItems.Count; i++)
            {
                Item item = this.cTypeItems[i];
                if (item.IsDefault == false)
                {
                    setting.SetValue<double>("SteelSizeTable.CType.H." + count, item.H);
                    setting.SetValue<double>("SteelSizeTable.CType.B." + count, item.B);
                    setting.SetValue<double>("SteelSizeTable.CType.T1." + count, item.T1);
                    setting.SetValue<double>("SteelSizeTable.CType.T2." + count, item.T2);
                    setting.SetValue<double>("SteelSizeTable.CType.Kg." + count, item.Kg);
                    count++;
                }
            }
            setting.SetValue<int>("SteelSizeTable.CType.Count", count);
        }

        /// <summary>
        /// Same dense renumbering for the Lip list under "SteelSizeTable.LipType.*". The prefix
        /// must match the one LoadLipTypeItems reads.
        /// </summary>
        public void SaveLipTypeItems(SettingsProvider setting)
        {
            int count = 0;
            for (int i = 0; i < this.lipTypeItems.Count; i++)
            {
                Item item = this.lipTypeItems[i];
                if (item.IsDefault == false)
                {
                    setting.SetValue<double>("SteelSizeTable.LipType.H." + count, item.H);
                    setting.SetValue<double>("SteelSizeTable.LipType.B." + count, item.B);
                    setting.SetValue<double>("SteelSizeTable.LipType.T1." + count, item.T1);
                    setting.SetValue<double>("SteelSizeTable.LipType.T2." + count, item.T2);
                    setting.SetValue<double>("SteelSizeTable.LipType.Kg." + count, item.Kg);
                    count++;
                }
            }
            setting.SetValue<int>("SteelSizeTable.LipType.Count", count);
        }

        /// <summary>
        /// Same dense renumbering for the Dactor list under "SteelSizeTable.DactorType.*".
        /// </summary>
        public void SaveDactorTypeItems(SettingsProvider setting)
        {
            int count = 0;
            for (int i = 0; i < this.dactorTypeItems.Count; i++)
            {
                Item item = this.dactorTypeItems[i];
                if (item.IsDefault == false)
                {
                    setting.SetValue<double>("SteelSizeTable.DactorType.H." + count, item.H);
                    setting.SetValue<double>("SteelSizeTable.DactorType.B." + count, item.B);
                    setting.SetValue<double>("SteelSizeTable.DactorType.T1." + count, item.T1);
                    setting.SetValue<double>("SteelSizeTable.DactorType.T2." + count, item.T2);
                    setting.SetValue<double>("SteelSizeTable.DactorType.Kg." + count, item.Kg);
                    count++;
                }
            }
            setting.SetValue<int>("SteelSizeTable.DactorType.Count", count);
        }

        /// <summary>
        /// Same dense renumbering for the T list under "SteelSizeTable.TType.*".
        /// </summary>
        public void SaveTTypeItems(SettingsProvider setting)
        {
            int count = 0;
            for (int i = 0; i < this.tTypeItems.Count; i++)
            {
                Item item = this.tTypeItems[i];
                if (item.IsDefault == false)
                {
                    setting.SetValue<double>("SteelSizeTable.TType.H." + count, item.H);
                    setting.SetValue<double>("SteelSizeTable.TType.B." + count, item.B);
                    setting.SetValue<double>("SteelSizeTable.TType.T1." + count, item.T1);
                    setting.SetValue<double>("SteelSizeTable.TType.T2." + count, item.T2);
                    setting.SetValue<double>("SteelSizeTable.TType.Kg." + count, item.Kg);
                    count++;
                }
            }
            setting.SetValue<int>("SteelSizeTable.TType.Count", count);
        }

        /// <summary>
        /// Same dense renumbering for the O list under "SteelSizeTable.OType.*".
        /// </summary>
        public void SaveOTypeItems(SettingsProvider setting)
        {
            int count = 0;
            for (int i = 0; i < this.oTypeItems.Count; i++)
            {
                Item item = this.oTypeItems[i];
                if (item.IsDefault == false)
                {
                    setting.SetValue<double>("SteelSizeTable.OType.H." + count, item.H);
                    setting.SetValue<double>("SteelSizeTable.OType.B." + count, item.B);
                    setting.SetValue<double>("SteelSizeTable.OType.T1." + count, item.T1);
                    setting.SetValue<double>("SteelSizeTable.OType.T2." + count, item.T2);
                    setting.SetValue<double>("SteelSizeTable.OType.Kg." + count, item.Kg);
                    count++;
                }
            }
            setting.SetValue<int>("SteelSizeTable.OType.Count", count);
        }

        /// <summary>
        /// Same dense renumbering for the Cube list under "SteelSizeTable.CubeType.*".
        /// </summary>
        public void SaveCubeTypeItems(SettingsProvider setting)
        {
            int count = 0;
            for (int i = 0; i < this.cubeTypeItems.Count; i++)
            {
                Item item = this.cubeTypeItems[i];
                if (item.IsDefault == false)
                {
                    setting.SetValue<double>("SteelSizeTable.CubeType.H." + count, item.H);
                    setting.SetValue<double>("SteelSizeTable.CubeType.B." + count, item.B);
                    setting.SetValue<double>("SteelSizeTable.CubeType.T1." + count, item.T1);
                    setting.SetValue<double>("SteelSizeTable.CubeType.T2." + count, item.T2);
                    setting.SetValue<double>("SteelSizeTable.CubeType.Kg." + count, item.Kg);
                    count++;
                }
            }
            setting.SetValue<int>("SteelSizeTable.CubeType.Count", count);
        }

        /// <summary>
        /// Same dense renumbering for the Cylinder list under "SteelSizeTable.CylinderType.*".
        /// </summary>
        public void SaveCylinderTypeItems(SettingsProvider setting)
        {
            int count = 0;
            for (int i = 0; i < this.cylinderTypeItems.Count; i++)
            {
                Item item = this.cylinderTypeItems[i];
                if (item.IsDefault == false)
                {
                    setting.SetValue<double>("SteelSizeTable.CylinderType.H." + count, item.H);
                    setting.SetValue<double>("SteelSizeTable.CylinderType.B." + count, item.B);
                    setting.SetValue<double>("SteelSizeTable.CylinderType.T1." + count, item.T1);
                    setting.SetValue<double>("SteelSizeTable.CylinderType.T2." + count, item.T2);
                    setting.SetValue<double>("SteelSizeTable.CylinderType.Kg." + count, item.Kg);
                    count++;
                }
            }
            setting.SetValue<int>("SteelSizeTable.CylinderType.Count", count);
        }

        /// <summary>
        /// Same dense renumbering for the Flat list under "SteelSizeTable.FlatType.*". Like the
        /// others, it skips IsDefault entries so built-in sizes are not duplicated on the next
        /// Load.
        /// </summary>
        public void SaveFlatTypeItems(SettingsProvider setting)
        {
            int count = 0;
            for (int i = 0; i < this.flatTypeItems.Count; i++)
            {
                Item item = this.flatTypeItems[i];
                if (item.IsDefault == false)
                {
                    setting.SetValue<double>("SteelSizeTable.FlatType.H." + count, item.H);
                    setting.SetValue<double>("SteelSizeTable.FlatType.B." + count, item.B);
                    setting.SetValue<double>("SteelSizeTable.FlatType.T1." + count, item.T1);
                    setting.SetValue<double>("SteelSizeTable.FlatType.T2." + count, item.T2);
                    setting.SetValue<double>("SteelSizeTable.FlatType.Kg." + count, item.Kg);
                    count++;
                }
            }
            setting.SetValue<int>("SteelSizeTable.FlatType.Count", count);
        }

        /// <summary>
        /// Returns where the new user entry ended up, or -2 if an entry with the same five values
        /// already exists, in which case the list is unchanged. For example, with H values [100,
        /// 150, 200] and a new 150×75 against an existing 150×100, the first later entry is at 1,
        /// so it is inserted there and 1 is returned.
        /// </summary>
        public int AddHTypeItem(double h, double b, double t1, double t2, double kg)
        {
            Item item = new Item();
            item.H = h;
            item.B = b;
            item.T1 = t1;
            item.T2 = t2;
            item.Kg = kg;
            // Only this Add method sets JIS explicitly; the others rely on a new Item's bool field
            // defaulting to false, so the result is the same.
            item.JIS = false;
            item.IsDefault = false;
            int index = GetIndexOfItem(item, this.hTypeItems);
            // -1 means no existing entry sorts after the new one. The index is set to the count
            // before appending, so the return value is still the entry's real position.
            if (index == -1)
            {
                index = this.hTypeItems.Count;
                this.hTypeItems.Add(item);
            }
            else if (index >= 0)
            {
                this.hTypeItems.Insert(index, item);
            }
            return index;
        }

        /// <summary>
        /// Same sorted insert for the L list. It returns the position, the former count when
        /// appended, or -2 for a duplicate of H, B, T1, T2 and Kg.
        /// </summary>
        public int AddLTypeItem(double h, double b, double t1, double t2, double kg)
        {
            Item item = new Item();
            item.H = h;
            item.B = b;
            item.T1 = t1;
            item.T2 = t2;
            item.Kg = kg;
            item.IsDefault = false;
            int index = GetIndexOfItem(item, this.lTypeItems);
            if (index == -1)
            {
                index = this.lTypeItems.Count;
                this.lTypeItems.Add(item);
            }
            else if (index >= 0)
            {
                this.lTypeItems.Insert(index, item);
            }
            return index;
        }

        public int AddITypeItem(double h, double b, double t1, double t2, double kg)
        {
            Item item = new Item();
            item.H = h;
            item.B = b;
            item.T1 = t1;
            item.T2 = t2;
            item.Kg = kg;
            item.IsDefault = false;
            int index = GetIndexOfItem(item, this.iTypeItems);
            if (index == -1)
            {
                index = this.iTypeItems.Count;
                this.iTypeItems.Add(item);
            }
            else if (index >= 0)
            {
                this.iTypeItems.Insert(index, item);
            }
            return index;
        }

        /// <summary>
        /// Same sorted insert for the C list. The new entry has IsDefault false, so SaveCTypeItems
        /// will persist it.
        /// </summary>
        public int AddCTypeItem(double h, double b, double t1, double t2, double kg)
        {
            Item item = new Item();
            item.H = h;
            item.B = b;
            item.T1 = t1;
            item.T2 = t2;
            item.Kg = kg;
            item.IsDefault = false;
            int index = GetIndexOfItem(item, this.cTypeItems);
            if (index == -1)
            {
                index = this.cTypeItems.Count;
                this.cTypeItems.Add(item);
            }
            else if (index >= 0)
            {
                this.cTypeItems.Insert(index, item);
            }
            return index;
        }

        /// <summary>
        /// Same sorted insert for the Lip list. The returned index is valid for RemoveLipTypeItem
        /// only until the list changes again.
        /// </summary>
        public int AddLipTypeItem(double h, double b, double t1, double t2, double kg)
        {
            Item item = new Item();
            item.H = h;
            item.B = b;
            item.T1 = t1;
            item.T2 = t2;
            item.Kg = kg;
            item.IsDefault = false;
            int index = GetIndexOfItem(item, this.lipTypeItems);
            if (index == -1)
            {
                index = this.lipTypeItems.Count;
                this.lipTypeItems.Add(item);
            }
            else if (index >= 0)
            {
                this.lipTypeItems.Insert(index, item);
            }
            return index;
        }

        /// <summary>
        /// Same sorted insert for the Dactor list, using GetIndexOfItem's ordering by H, then B,
        /// T1, T2 and Kg.
        /// </summary>
        public int AddDactorTypeItem(double h, double b, double t1, double t2, double kg)
        {
            Item item = new Item();
            item.H = h;
            item.B = b;
            item.T1 = t1;
            item.T2 = t2;
            item.Kg = kg;
            item.IsDefault = false;
            int index = GetIndexOfItem(item, this.dactorTypeItems);
            if (index == -1)
            {
                index = this.dactorTypeItems.Count;
                this.dactorTypeItems.Add(item);
            }
            else if (index >= 0)
            {
                this.dactorTypeItems.Insert(index, item);
            }
            return index;
        }

        /// <summary>
        /// Same sorted insert for the T list. Entries differing only in Kg are both kept, ordered
        /// by Kg.
        /// </summary>
        public int AddTTypeItem(double h, double b, double t1, double t2, double kg)
        {
            Item item = new Item();
            item.H = h;
            item.B = b;
            item.T1 = t1;
            item.T2 = t2;
            item.Kg = kg;
            item.IsDefault = false;
            int index = GetIndexOfItem(item, this.tTypeItems);
            if (index == -1)
            {
                index = this.tTypeItems.Count;
                this.tTypeItems.Add(item);
            }
            else if (index >= 0)
            {
                this.tTypeItems.Insert(index, item);
            }
            return index;
        }

        /// <summary>
        /// Same sorted insert for the O list. A duplicate leaves the list unchanged and returns -2.
        /// </summary>
        public int AddOTypeItem(double h, double b, double t1, double t2, double kg)
        {
            Item item = new Item();
            item.H = h;
            item.B = b;
            item.T1 = t1;
            item.T2 = t2;
            item.Kg = kg;
            item.IsDefault = false;
            int index = GetIndexOfItem(item, this.oTypeItems);
            if (index == -1)
            {
                index = this.oTypeItems.Count;
                this.oTypeItems.Add(item);
            }
            else if (index >= 0)
            {
                this.oTypeItems.Insert(index, item);
            }
            return index;
        }

        /// <summary>
        /// Same sorted insert for the Cube list; the entry is created with JIS false and IsDefault
        /// false.
        /// </summary>
        public int AddCubeTypeItem(double h, double b, double t1, double t2, double kg)
        {
            Item item = new Item();
            item.H = h;
            item.B = b;
            item.T1 = t1;
            item.T2 = t2;
            item.Kg = kg;
            item.IsDefault = false;
            int index = GetIndexOfItem(item, this.cubeTypeItems);
            if (index == -1)
            {
                index = this.cubeTypeItems.Count;
                this.cubeTypeItems.Add(item);
            }
            else if (index >= 0)
            {
                this.cubeTypeItems.Insert(index, item);
            }
            return index;
        }

        /// <summary>
        /// Same sorted insert for the Cylinder list; the position is found by GetIndexOfItem's
        /// first-greater scan.
        /// </summary>
        public int AddCylinderTypeItem(double h, double b, double t1, double t2, double kg)
        {
            Item item = new Item();
            item.H = h;
            item.B = b;
            item.T1 = t1;
            item.T2 = t2;
            item.Kg = kg;
            item.IsDefault = false;
            int index = GetIndexOfItem(item, this.cylinderTypeItems);
            if (index == -1)
            {
                index = this.cylinderTypeItems.Count;
                this.cylinderTypeItems.Add(item);
            }
            else if (index >= 0)
            {
                this.cylinderTypeItems.Insert(index, item);
            }
            return index;
        }

        /// <summary>
        /// Same sorted insert for the Flat list; it returns -2 without adding anything when all
        /// five values match an existing entry.
        /// </summary>
        public int AddFlatTypeItem(double h, double b, double t1, double t2, double kg)
        {
            Item item = new Item();
            item.H = h;
            item.B = b;
            item.T1 = t1;
            item.T2 = t2;
            item.Kg = kg;
            item.IsDefault = false;
            int index = GetIndexOfItem(item, this.flatTypeItems);
            if (index == -1)
            {
                index = this.flatTypeItems.Count;
                this.flatTypeItems.Add(item);
            }
            else if (index >= 0)
            {
                this.flatTypeItems.Insert(index, item);
            }
            return index;
        }

        /// <summary>
        /// An index outside 0..Count-1, negative ones included, is silently ignored. Indices count
        /// default entries too. Removing a default lasts only until the next Load restores it from
        /// the XML, while removing a user entry persists once the list is saved.
        /// </summary>
        public void RemoveHTypeItem(int index)
        {
            if (index >= 0 && index < this.hTypeItems.Count)
            {
                this.hTypeItems.RemoveAt(index);
            }
        }

        /// <summary>
        /// Same bounds-checked removal for the L list; an out-of-range index changes nothing.
        /// </summary>
        public void RemoveLTypeItem(int index)
        {
            if (index >= 0 && index < this.lTypeItems.Count)
            {
                this.lTypeItems.RemoveAt(index);
            }
        }

        public void RemoveITypeItem(int index)
        {
            if (index >= 0 && index < this.iTypeItems.Count)
            {
                this.iTypeItems.RemoveAt(index);
            }
        }

        /// <summary>
        /// Same bounds-checked removal for the C list.
        /// </summary>
        public void RemoveCTypeItem(int index)
        {
            if (index >= 0 && index < this.cTypeItems.Count)
            {
                this.cTypeItems.RemoveAt(index);
            }
        }

        /// <summary>
        /// Same bounds-checked removal for the Lip list.
        /// </summary>
        public void RemoveLipTypeItem(int index)
        {
            if (index >= 0 && index < this.lipTypeItems.Count)
            {
                this.lipTypeItems.RemoveAt(index);
            }
        }

        /// <summary>
        /// Same bounds-checked removal for the Dactor list.
        /// </summary>
        public void RemoveDactorTypeItem(int index)
        {
            if (index >= 0 && index < this.dactorTypeItems.Count)
            {
                this.dactorTypeItems.RemoveAt(index);
            }
        }

        /// <summary>
        /// Same bounds-checked removal for the T list.
        /// </summary>
        public void RemoveTTypeItem(int index)
        {
            if (index >= 0 && index < this.tTypeItems.Count)
            {
                this.tTypeItems.RemoveAt(index);
            }
        }

        /// <summary>
        /// Same bounds-checked removal for the O list.
        /// </summary>
        public void RemoveOTypeItem(int index)
        {
            if (index >= 0 && index < this.oTypeItems.Count)
            {
                this.oTypeItems.RemoveAt(index);
            }
        }

        /// <summary>
        /// Same bounds-checked removal for the Cube list.
        /// </summary>
        public void RemoveCubeTypeItem(int index)
        {
            if (index >= 0 && index < this.cubeTypeItems.Count)
            {
                this.cubeTypeItems.RemoveAt(index);
            }
        }

        /// <summary>
        /// Same bounds-checked removal for the Cylinder list.
        /// </summary>
        public void RemoveCylinderTypeItem(int index)
        {
            if (index >= 0 && index < this.cylinderTypeItems.Count)
            {
                this.cylinderTypeItems.RemoveAt(index);
            }
        }

        /// <summary>
        /// Same bounds-checked removal for the Flat list. Later entries shift down by one, so
        /// indices held from before become stale.
        /// </summary>
        public void RemoveFlatTypeItem(int index)
        {
            if (index >= 0 && index < this.flatTypeItems.Count)
            {
                this.flatTypeItems.RemoveAt(index);
            }
        }

        /// <summary>
        /// Collects H from JIS entries only, skipping exact repeats through List.Contains, then
        /// sorts ascending with GetValuesOrdered. For example, JIS H values 200, 100, 200, 150 give
        /// [100, 150, 200]. Entries made by the Add methods have JIS false and never contribute.
        /// </summary>
        public List<double> GetHTypeHValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.hTypeItems.Count; i++)
            {
                Item item = this.hTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.H))
                    {
                        items.Add(item.H);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct B values of JIS entries in the H list, ascending. A B value shared by entries
        /// with different H appears once.
        /// </summary>
        public List<double> GetHTypeBValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.hTypeItems.Count; i++)
            {
                Item item = this.hTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.B))
                    {
                        items.Add(item.B);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T1 values of JIS entries in the H list, ascending. A zero T1 is collected like
        /// any other value.
        /// </summary>
        public List<double> GetHTypeT1Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.hTypeItems.Count; i++)
            {
                Item item = this.hTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T1))
                    {
                        items.Add(item.T1);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T2 values of JIS entries in the H list, ascending. Exact double equality
        /// decides repeats, so values differing in the last bit are listed separately.
        /// </summary>
        public List<double> GetHTypeT2Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.hTypeItems.Count; i++)
            {
                Item item = this.hTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T2))
                    {
                        items.Add(item.T2);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct H values of JIS entries in the L list, sorted ascending; an empty list or one
        /// without JIS entries gives an empty result.
        /// </summary>
        public List<double> GetLTypeHValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.lTypeItems.Count; i++)
            {
                Item item = this.lTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.H))
                    {
                        items.Add(item.H);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct B values of JIS entries in the L list, ascending.
        /// </summary>
        public List<double> GetLTypeBValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.lTypeItems.Count; i++)
            {
                Item item = this.lTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.B))
                    {
                        items.Add(item.B);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T1 values of JIS entries in the L list, ascending.
        /// </summary>
        public List<double> GetLTypeT1Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.lTypeItems.Count; i++)
            {
                Item item = this.lTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T1))
                    {
                        items.Add(item.T1);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T2 values of JIS entries in the L list, ascending; includes zero if any JIS
        /// entry stores zero there.
        /// </summary>
        public List<double> GetLTypeT2Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.lTypeItems.Count; i++)
            {
                Item item = this.lTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T2))
                    {
                        items.Add(item.T2);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        public List<double> GetITypeHValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.iTypeItems.Count; i++)
            {
                Item item = this.iTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.H))
                    {
                        items.Add(item.H);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        public List<double> GetITypeBValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.iTypeItems.Count; i++)
            {
                Item item = this.iTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.B))
                    {
                        items.Add(item.B);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        public List<double> GetITypeT1Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.iTypeItems.Count; i++)
            {
                Item item = this.iTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T1))
                    {
                        items.Add(item.T1);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        public List<double> GetITypeT2Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.iTypeItems.Count; i++)
            {
                Item item = this.iTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T2))
                    {
                        items.Add(item.T2);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct H values of JIS entries in the C list, ascending. The result is a new list, so
        /// changing it does not affect the table.
        /// </summary>
        public List<double> GetCTypeHValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.cTypeItems.Count; i++)
            {
                Item item = this.cTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.H))
                    {
                        items.Add(item.H);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct B values of JIS entries in the C list, ascending.
        /// </summary>
        public List<double> GetCTypeBValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.cTypeItems.Count; i++)
            {
                Item item = this.cTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.B))
                    {
                        items.Add(item.B);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T1 values of JIS entries in the C list, ascending.
        /// </summary>
        public List<double> GetCTypeT1Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.cTypeItems.Count; i++)
            {
                Item item = this.cTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T1))
                    {
                        items.Add(item.T1);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T2 values of JIS entries in the C list, ascending.
        /// </summary>
        public List<double> GetCTypeT2Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.cTypeItems.Count; i++)
            {
                Item item = this.cTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T2))
                    {
                        items.Add(item.T2);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct H values of JIS entries in the Lip list, ascending.
        /// </summary>
        public List<double> GetLipTypeHValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.lipTypeItems.Count; i++)
            {
                Item item = this.lipTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.H))
                    {
                        items.Add(item.H);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct B values of JIS entries in the Lip list, ascending.
        /// </summary>
        public List<double> GetLipTypeBValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.lipTypeItems.Count; i++)
            {
                Item item = this.lipTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.B))
                    {
                        items.Add(item.B);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T1 values of JIS entries in the Lip list, ascending.
        /// </summary>
        public List<double> GetLipTypeT1Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.lipTypeItems.Count; i++)
            {
                Item item = this.lipTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T1))
                    {
                        items.Add(item.T1);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T2 values of JIS entries in the Lip list, ascending.
        /// </summary>
        public List<double> GetLipTypeT2Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.lipTypeItems.Count; i++)
            {
                Item item = this.lipTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T2))
                    {
                        items.Add(item.T2);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct H values of JIS entries in the Dactor list, ascending.
        /// </summary>
        public List<double> GetDactorTypeHValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.dactorTypeItems.Count; i++)
            {
                Item item = this.dactorTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.H))
                    {
                        items.Add(item.H);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct B values of JIS entries in the Dactor list, ascending.
        /// </summary>
        public List<double> GetDactorTypeBValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.dactorTypeItems.Count; i++)
            {
                Item item = this.dactorTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.B))
                    {
                        items.Add(item.B);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T1 values of JIS entries in the Dactor list, ascending.
        /// </summary>
        public List<double> GetDactorTypeT1Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.dactorTypeItems.Count; i++)
            {
                Item item = this.dactorTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T1))
                    {
                        items.Add(item.T1);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T2 values of JIS entries in the Dactor list, ascending.
        /// </summary>
        public List<double> GetDactorTypeT2Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.dactorTypeItems.Count; i++)
            {
                Item item = this.dactorTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T2))
                    {
                        items.Add(item.T2);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct H values of JIS entries in the T list, ascending.
        /// </summary>
        public List<double> GetTTypeHValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.tTypeItems.Count; i++)
            {
                Item item = this.tTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.H))
                    {
                        items.Add(item.H);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct B values of JIS entries in the T list, ascending.
        /// </summary>
        public List<double> GetTTypeBValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.tTypeItems.Count; i++)
            {
                Item item = this.tTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.B))
                    {
                        items.Add(item.B);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T1 values of JIS entries in the T list, ascending.
        /// </summary>
        public List<double> GetTTypeT1Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.tTypeItems.Count; i++)
            {
                Item item = this.tTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T1))
                    {
                        items.Add(item.T1);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T2 values of JIS entries in the T list, ascending.
        /// </summary>
        public List<double> GetTTypeT2Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.tTypeItems.Count; i++)
            {
                Item item = this.tTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T2))
                    {
                        items.Add(item.T2);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct H values of JIS entries in the O list, ascending.
        /// </summary>
        public List<double> GetOTypeHValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.oTypeItems.Count; i++)
            {
                Item item = this.oTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.H))
                    {
                        items.Add(item.H);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct B values of JIS entries in the O list, ascending.
        /// </summary>
        public List<double> GetOTypeBValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.oTypeItems.Count; i++)
            {
                Item item = this.oTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.B))
                    {
                        items.Add(item.B);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T1 values of JIS entries in the O list, ascending.
        /// </summary>
        public List<double> GetOTypeT1Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.oTypeItems.Count; i++)
            {
                Item item = this.oTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T1))
                    {
                        items.Add(item.T1);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T2 values of JIS entries in the O list, ascending.
        /// </summary>
        public List<double> GetOTypeT2Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.oTypeItems.Count; i++)
            {
                Item item = this.oTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T2))
                    {
                        items.Add(item.T2);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct H values of JIS entries in the Cube list, ascending.
        /// </summary>
        public List<double> GetCubeTypeHValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.cubeTypeItems.Count; i++)
            {
                Item item = this.cubeTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.H))
                    {
                        items.Add(item.H);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct B values of JIS entries in the Cube list, ascending.
        /// </summary>
        public List<double> GetCubeTypeBValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.cubeTypeItems.Count; i++)
            {
                Item item = this.cubeTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.B))
                    {
                        items.Add(item.B);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T1 values of JIS entries in the Cube list, ascending.
        /// </summary>
        public List<double> GetCubeTypeT1Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.cubeTypeItems.Count; i++)
            {
                Item item = this.cubeTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T1))
                    {
                        items.Add(item.T1);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T2 values of JIS entries in the Cube list, ascending.
        /// </summary>
        public List<double> GetCubeTypeT2Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.cubeTypeItems.Count; i++)
            {
                Item item = this.cubeTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T2))
                    {
                        items.Add(item.T2);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct H values of JIS entries in the Cylinder list, ascending.
        /// </summary>
        public List<double> GetCylinderTypeHValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.cylinderTypeItems.Count; i++)
            {
                Item item = this.cylinderTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.H))
                    {
                        items.Add(item.H);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct B values of JIS entries in the Cylinder list, ascending.
        /// </summary>
        public List<double> GetCylinderTypeBValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.cylinderTypeItems.Count; i++)
            {
                Item item = this.cylinderTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.B))
                    {
                        items.Add(item.B);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T1 values of JIS entries in the Cylinder list, ascending.
        /// </summary>
        public List<double> GetCylinderTypeT1Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.cylinderTypeItems.Count; i++)
            {
                Item item = this.cylinderTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T1))
                    {
                        items.Add(item.T1);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T2 values of JIS entries in the Cylinder list, ascending.
        /// </summary>
        public List<double> GetCylinderTypeT2Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.cylinderTypeItems.Count; i++)
            {
                Item item = this.cylinderTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T2))
                    {
                        items.Add(item.T2);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct H values of JIS entries in the Flat list, ascending.
        /// </summary>
        public List<double> GetFlatTypeHValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.flatTypeItems.Count; i++)
            {
                Item item = this.flatTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.H))
                    {
                        items.Add(item.H);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct B values of JIS entries in the Flat list, ascending.
        /// </summary>
        public List<double> GetFlatTypeBValues()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.flatTypeItems.Count; i++)
            {
                Item item = this.flatTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.B))
                    {
                        items.Add(item.B);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T1 values of JIS entries in the Flat list, ascending.
        /// </summary>
        public List<double> GetFlatTypeT1Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.flatTypeItems.Count; i++)
            {
                Item item = this.flatTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T1))
                    {
                        items.Add(item.T1);
                    }
                }
            }
            return GetValuesOrdered(items);
        }

        /// <summary>
        /// Distinct T2 values of JIS entries in the Flat list, ascending. Like the other query
        /// methods, it scans the whole list on every call, and each Contains check is itself a
        /// linear search.
        /// </summary>
        public List<double> GetFlatTypeT2Values()
        {
            List<double> items = new List<double>();
            for (int i = 0; i < this.flatTypeItems.Count; i++)
            {
                Item item = this.flatTypeItems[i];
                if (item.JIS)
                {
                    if (!items.Contains(item.T2))
                    {
                        items.Add(item.T2);
                    }
                }
            }
            return GetValuesOrdered(items);
        }
        #endregion

        #region Implementation definitions
        /// <summary>
        /// Opens the file anew on every call through Xml.OpenXmlDocument and looks only at the
        /// direct children of the root element. It returns the first element named "SteelType"
        /// whose ID attribute equals type exactly, with case counting. Later elements with the same
        /// ID are ignored, and null is returned when there is no document, no root or no match.
        /// </summary>
        public System.Xml.XmlElement GetXmlElement(string filename, string type)
        {
            var doc = Xml.OpenXmlDocument(filename);
            if (doc == null)
            {
                return null;
            }
            var xmlElement = doc.DocumentElement;
            if (xmlElement == null)
            {
                return null;
            }
            var enumerate = xmlElement.ChildNodes.GetEnumerator();
            while (enumerate.MoveNext())
            {
                var xmlElementChild = enumerate.Current as System.Xml.XmlElement;
                if (xmlElementChild != null)
                {
                    if (xmlElementChild.Name == "SteelType")
                    {
                        // XmlElement.GetAttribute returns an empty string for a missing attribute,
                        // so a SteelType element without an ID never matches a non-empty type.
                        var kind = xmlElementChild.GetAttribute("ID");
                        if (kind == type)
                        {
                            return xmlElementChild;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a default entry from one child element of any name, reading the attributes H, B,
        /// t1, t2, kg and JIS with this exact casing. Each value is converted through
        /// Math.StringConvert.
        /// </summary>
        public Item GetItem(System.Xml.XmlElement xmlElementChild)
        {
            Item item = new Item();
            item.H = Math.StringConvert.ToDouble(xmlElementChild.GetAttribute("H"));
            item.B = Math.StringConvert.ToDouble(xmlElementChild.GetAttribute("B"));
            item.T1 = Math.StringConvert.ToDouble(xmlElementChild.GetAttribute("t1"));
            item.T2 = Math.StringConvert.ToDouble(xmlElementChild.GetAttribute("t2"));
            item.Kg = Math.StringConvert.ToDouble(xmlElementChild.GetAttribute("kg"));
            item.JIS = Math.StringConvert.ToBoolean(xmlElementChild.GetAttribute("JIS"));
            // Setting IsDefault is what keeps built-in entries out of the Save methods, and so out
            // of the settings.
            item.IsDefault = true;
            return item;
        }

        /// <summary>
        /// Orders entries by H, then B, T1, T2 and Kg, and returns the index of the first entry
        /// that sorts strictly after item. It returns -1 when there is none, or -2 when an exactly
        /// equal entry is met before any greater one. For H [100, 200] and new H 150, index 1 holds
        /// 200 &gt; 150, so 1 is returned. The scan assumes the list is sorted; unsorted defaults
        /// only affect where the first greater entry is met.
        /// </summary>
        public static int GetIndexOfItem(Item item, List<Item> items)
        {
            int count = items.Count;
            int ret = -1;
            for (int i = 0; i < count; i++)
            {
                // A lower field is compared only when every higher field is equal. When the
                // existing entry is smaller at some level, neither branch breaks and the scan
                // moves on to the next entry.
                if (items[i].H > item.H)
                {
                    ret = i;
                    break;
                }
                else if (items[i].H == item.H)
                {
                    if (items[i].B > item.B)
                    {
                        ret = i;
                        break;
                    }
                    else if (items[i].B == item.B)
                    {
                        if (items[i].T1 > item.T1)
                        {
                            ret = i;
                            break;
                        }
                        else if (items[i].T1 == item.T1)
                        {
                            if (items[i].T2 > item.T2)
                            {
                                ret = i;
                                break;
                            }
                            else if (items[i].T2 == item.T2)
                            {
                                if (items[i].Kg > item.Kg)
                                {
                                    ret = i;
                                    break;
                                }
                                else if (items[i].Kg == item.Kg)
                                {
                                    // All five fields match, the same test Item.Equals applies.
                                    // The method returns at once so that the caller adds nothing.
                                    return -2;
                                }
                            }
                        }
                    }
                }
            }
            // ret is still -1 only when no entry sorted after item, which tells the caller to
            // append.
            return ret;
        }

        /// <summary>
        /// Insertion sort into a new list, leaving the input untouched. Each value goes before the
        /// first stored value strictly greater than it. For [200, 100, 150]: [200], then 100 goes
        /// to index 0 giving [100, 200], then 150 goes before 200 giving [100, 150, 200]. The cost
        /// is quadratic in the number of values.
        /// </summary>
        public List<double> GetValuesOrdered(List<double> values)
        {
            List<double> ret = new List<double>();
            int count = values.Count;
            for (int i = 0; i < count; i++)
            {
                var value = values[i];
                int retCount = ret.Count;
                int index = -1;
                for (int j = 0; j < retCount; j++)
                {
                    // The strict comparison places a value after any equal values already stored,
                    // so equal inputs keep their relative order.
                    if (ret[j] > value)
                    {
                        index = j;
                        break;
                    }
                }
                if (index != -1)
                {
                    if (index >= 0)
                    {
                        ret.Insert(index, value);
                    }
                }
                else
                {
                    ret.Add(value);
                }
            }
            return ret;
        }
        #endregion
    }
}
