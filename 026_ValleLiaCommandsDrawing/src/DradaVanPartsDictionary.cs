/*
 * Builds a lookup of air-conditioning and ventilation parts from a spreadsheet, then classifies
 * facility entities against it. Initialize stores the XML settings and loads the data, and it must
 * run before any query. The settings give the sheet name, the first data row and the column
 * letters. Each row becomes an Item keyed by a five-segment stem code joined with hyphens. A query
 * takes an entity's stem code and uses the exact key if there is one. Otherwise it uses the
 * nearest key found by trimming trailing segments, and the Is methods then test the Item it
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using ValleLia.Entities.Facility;
using SpreadsheetGear;

namespace ValleLia.Commands.Drawing
{
    public class DradaVanPartsDictionary
    {

        /// <summary>
        /// Read from the sheet's parts-type column; a label that matches neither value makes
        /// LoadPartsType throw, and the whole load fails.
        /// </summary>
        public enum PartsType
        {
            AirCondition,
            Ventilation
        }

        /// <summary>
        /// Void is the result for an empty ventilation cell; each other value matches one label in
        /// LoadVentilationType.
        /// </summary>
        public enum VentilationType
        {
            Void, // なし
            Supply, // 給気
            Exhaust, // 排気
            Both // 給排気
        }

        /// <summary>
        /// One sheet row, stored under its StemCode.
        /// </summary>
        public class Item
        {
            public string StemCode;
            public PartsType PType;
            public string Class1;
            public string Class2;
            public string Class3;
            public VentilationType VType;
            /// <summary>
            /// A row counts as indoor when its Class3 cell has text; an empty Class3 makes it
            /// outdoor.
            /// </summary>
            public bool IsIndoor => !String.IsNullOrEmpty(Class3);
            public bool IsOutdoor => !IsIndoor;
        }

        private XPathDocument xmlSetting;
        private XPathNavigator xpathRoot;
        private System.Xml.XmlNamespaceManager xmlnsMngr;
        /// <summary>
        /// Keyed by the hyphen-joined stem code; when two rows give the same code, the later row
        /// replaces the earlier one.
        /// </summary>
        private Dictionary<string, Item> dict;


        public DradaVanPartsDictionary()
        {
            xmlSetting = null;
            xpathRoot = null;
            xmlnsMngr = null;
            dict = new Dictionary<string, Item>();
        }

        /// <summary>
        /// Returns LoadData's result, so false means the sheet could not be read or the start row
        /// was invalid.
        /// </summary>
        public bool Initialize(XPathDocument xmlSetting, XPathNavigator xpathRoot, System.Xml.XmlNamespaceManager xmlnsMngr)
        {
            this.xmlSetting = xmlSetting;
            this.xpathRoot = xpathRoot;
            this.xmlnsMngr = xmlnsMngr;
            return LoadData();
        }
        /// <summary>
        /// Gives the same result as Contains.
        /// </summary>
        public bool IsAdoptParts(FacilityEntity fent)
        {
            return GetItem(fent) != null ? true : false;
        }
        public bool IsAirConditionParts(FacilityEntity fent)
        {
            Item item = GetItem(fent);
            return item == null ? false : (item.PType == PartsType.AirCondition);
        }
        public bool IsAirConditionOutdoorParts(FacilityEntity fent)
        {
            Item item = GetItem(fent);
            return item == null ? false : ((item.PType == PartsType.AirCondition) && item.IsOutdoor);
        }
        public bool IsAirConditionIndoorParts(FacilityEntity fent)
        {
            Item item = GetItem(fent);
            return item == null ? false : (item.PType == PartsType.AirCondition) && item.IsIndoor;
        }
        public bool IsVentilationParts(FacilityEntity fent)
        {
            Item item = GetItem(fent);
            return item == null ? false : (item.PType == PartsType.Ventilation);
        }
        public bool Contains(FacilityEntity fent)
        {
            return GetItem(fent) != null ? true : false;
        }
        /// <summary>
        /// Returns null for a null entity, a non-equipment entity, a split-controller stem code, or
        /// a code with no exact or near key.
        /// </summary>
        public Item GetItem(FacilityEntity fent)
        {
            if (fent != null && fent.IsEquipment() && fent.IsDradaVanSplitCotrollerStemCode() == false)
            {
                string stemCode = fent.GetStemCode();
                string nearStemCode = GetNearStemCode(stemCode);
                if (!String.IsNullOrEmpty(nearStemCode))
                {
                    // GetNearStemCode returns either an existing key or an empty string, so this
                    // indexer lookup finds the key.
                    return dict[nearStemCode];
                }
            }
            return null;
        }
        /// <summary>
        /// Fills dict from the spreadsheet and returns false on a bad start row or on any
        /// exception. The file name is fixed, and the sheet, rows and columns come from the
        /// PartsDictionary settings node.
        /// </summary>
        private bool LoadData()
        {
            try
            {
                string fileName = "DradaVanPartsDictionary.xlsx";
                IWorkbook wkb = Factory.GetWorkbook(ValleLia.Application.Directories.Files + fileName, System.Threading.Thread.CurrentThread.CurrentUICulture);
                XPathNavigator naviPD = xpathRoot.SelectSingleNode("//root:PartsDictionary", xmlnsMngr);
                string sheetName = naviPD.SelectSingleNode("root:Sheet/root:Name", xmlnsMngr).Value;
                IWorksheet sheet = wkb.Worksheets[sheetName];

                string strPartBegin = naviPD.SelectSingleNode("root:Row/root:Begin", xmlnsMngr).Value;
                int rowBegin = 0;
                int rowEnd = 0;
                if (Int32.TryParse(strPartBegin, out rowBegin) && rowBegin >= 1)
                {
                    // Cells[row, col] is zero-based, so rowBegin - 1 is the start row itself.
                    // EndDown gives the last filled cell below it in column A, and + 1 turns that
                    // back into a one-based row. For example, rowBegin 3 with A3 to A10 filled
                    // gives rowEnd 10.
                    rowEnd = sheet.Cells[rowBegin - 1, 0].EndDown.Row + 1;
                    if (rowEnd != 0)
                    {
                        XPathNavigator naviColumn = naviPD.SelectSingleNode("root:Column", xmlnsMngr);
                        // The dictionary is cleared only once the row range is known. Rows read
                        // before an exception stay in it even though false is returned.
                        dict.Clear();
                        // Row numbers here are one-based, to match the A1-style addresses LoadText
                        // builds. The step is the RowCount of the zero-based column-A cell for the
                        // current row.
                        for (int rowNumber = rowBegin; rowNumber <= rowEnd; rowNumber += sheet.Cells[rowNumber - 1, 0].RowCount)
                        {
                            Item item = new Item();
                            item.StemCode = LoadStemCode(sheet, rowNumber, naviColumn);
                            item.PType = LoadPartsType(sheet, rowNumber, naviColumn);
                            item.Class1 = LoadText(sheet, rowNumber, naviColumn, "root:Class1/root:Name");
                            item.Class2 = LoadText(sheet, rowNumber, naviColumn, "root:Class2/root:Name");
                            item.Class3 = LoadText(sheet, rowNumber, naviColumn, "root:Class3/root:Name");
                            item.VType = LoadVentilationType(sheet, rowNumber, naviColumn);
                            dict[item.StemCode] = item;
                        }
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                if (ValleLia.Application.get_Debug("DradaVanExportDebug"))
                {
                    ValleLia.Application.Message.Information(ex.Message);
                }
                return false;
            }
        }
        /// <summary>
        /// Joins the Field, Major, Medium, Minor and Sub cells with hyphens, for example
        /// "A-B-C-D-E". Empty cells still take a place, so a row with only A and B gives "A-B---".
        /// </summary>
        private string LoadStemCode(IWorksheet sheet, int rowNumber, XPathNavigator columnNavi)
        {
            XPathNavigator naviStemCode = columnNavi.SelectSingleNode("root:StemCode", xmlnsMngr);
            List<string> list = new List<string>();
            list.Add(LoadText(sheet, rowNumber, naviStemCode, "root:Field"));
            list.Add(LoadText(sheet, rowNumber, naviStemCode, "root:Major"));
            list.Add(LoadText(sheet, rowNumber, naviStemCode, "root:Medium"));
            list.Add(LoadText(sheet, rowNumber, naviStemCode, "root:Minor"));
            list.Add(LoadText(sheet, rowNumber, naviStemCode, "root:Sub"));
            return String.Join("-", list);
        }
        private PartsType LoadPartsType(IWorksheet sheet, int rowNumber, XPathNavigator columnNavi)
        {
            string text = LoadText(sheet, rowNumber, columnNavi, "root:PartsType/root:Name");
            if (text == "空調")
            {
                return PartsType.AirCondition;
            }
            if (text == "換気")
            {
                return PartsType.Ventilation;
            }
            // Raised with the row number and the text so the bad cell can be found; LoadData
            // catches it.
            throw new FormatException(string.Format("不明な空調/換気です({0}行目、{1})。", rowNumber, text));
        }
        /// <summary>
        /// An empty cell gives Void; any non-empty text other than the three known labels throws.
        /// </summary>
        private VentilationType LoadVentilationType(IWorksheet sheet, int rowNumber, XPathNavigator columnNavi)
        {
            string text = LoadText(sheet, rowNumber, columnNavi, "root:VentilationType/root:Name");
            if (!String.IsNullOrEmpty(text))
            {
                if (text == "給気")
                {
                    return VentilationType.Supply;
                }
                if (text == "排気")
                {
                    return VentilationType.Exhaust;
                }
                if (text == "給排同時")
                {
                    return VentilationType.Both;
                }
                throw new FormatException(string.Format("不明な給排設定です({0}行目、{1})。", rowNumber, text));
            }
            return VentilationType.Void;
        }
        /// <summary>
        /// The settings give a column letter, which is joined to the row number to make an A1
        /// address, so "C" and row 5 read cell C5. The cell's displayed Text is returned.
        /// </summary>
        private string LoadText(IWorksheet sheet, int rowNumber, XPathNavigator navi, string xpath)
        {
            string col = navi.SelectSingleNode(xpath, xmlnsMngr).Value;
            return sheet.Cells[col + rowNumber].Text;
        }

        /// <summary>
        /// Exact keys are returned as they are. Otherwise the last hyphen segment is dropped again
        /// and again, and the first sorted key that begins with the shorter prefix is returned. For
        /// example, "A-B-C-D-E" tries "A-B-C-D", then "A-B-C", "A-B" and "A", and gives "" when
        /// none match or when the code has one segment. The match compares characters, not whole
        /// segments.
        /// </summary>
        private string GetNearStemCode(string stemCode)
        {
            if(dict.ContainsKey(stemCode))
            {
                return stemCode;
            }

            string result = "";
            List<string> list = new List<string>(dict.Keys);
            if(list.Count > 0)
            {
                // Sorting lets the scan stop at the first key that compares greater than the
                // prefix, because no later key can start with it.
                list.Sort();
                List<string> names = new List<string>(stemCode.Split('-').OfType<string>());
                if (names.Count > 0)
                {
                    int compare;
                    string target;
                    do
                    {
                        // The full code has already been checked, so one segment is removed before
                        // the first search.
                        names.RemoveAt(names.Count - 1);
                        if(names.Count <= 0)
                        {
                            break;
                        }
                        string text = String.Join("-", names);
                        int count = text.Length;
                        foreach (string key in list)
                        {
                            target = key;
                            // Compares only the first count characters of each key with the
                            // prefix; 0 means the key starts with it.
                            compare = String.Compare(target, 0, text, 0, count);
                            if (compare == 0)
                            {
                                return target;
                            }
                            else if (compare > 0)
                            {
                                break;
                            }
                        }
                    } while (names.Count > 0);
                }
            }
            return result;
        }
    }
}
