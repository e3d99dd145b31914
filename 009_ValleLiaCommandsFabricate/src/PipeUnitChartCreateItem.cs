/*
 * Holds one row of a pipe parts list. Initialize fills the row from a group of numbering items.
 * The first item supplies the names, sizes, numbering and note, and the entity from which the
 * per-process value lists are read. Weight is summed over all the items, and the count is the
 * number of items. SaveToXml writes each field as a child element, and LoadFromXml reads the
 * fields back by element name, with the list fields appended to rather than replaced.
 * ToFabricateDBString joins a list with "+" for display. PartNumber is never set by Initialize; it
 * is assigned from outside or loaded from XML.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 配管部材リスト項目
    /// </summary>
    public class PipeUnitChartCreateItem : ChartCreateItem
    {
        /// <summary>
        /// Left at zero unless set through PartNumber or loaded from XML; zero is what IsRoutePart
        /// treats as a route row.
        /// </summary>
        int partNumber;
        string name;
        string abbreviation;
        string size;
        string sizeWithUnit;
        string note;
        /// <summary>
        /// Taken from the first item's real line length only when that item is a route-base item;
        /// every other row gets zero.
        /// </summary>
        double totalLength;
        /// <summary>
        /// Sum of Weight over every item in the group that is a pipe item.
        /// </summary>
        double totalWeight;
        /// <summary>
        /// Counts every item in the group, including any that are not pipe items and so add no
        /// weight.
        /// </summary>
        int partCount;

        string individualName;
        int individualNumber;
        string fabricateName;
        int fabricateNumber;
        string unitName;
        int unitNumber;

        /// <summary>
        /// Per-process value lists. Initialize replaces them with the lists the entity returns,
        /// while LoadFromXml appends to whatever they already hold.
        /// </summary>
        List<double> dbWelds;
        List<double> dbFlares;
        List<double> dbGroovings;
        List<double> dbExpansions;
        List<double> dbClinchers;
        List<double> dbBends;
        List<double> dbBurrings;
        /// <summary>
        /// Starts false and is only ever set to true by Initialize, for packing items marked as
        /// weld allowance; LoadFromXml can set it either way.
        /// </summary>
        bool isHideRow;

        /// <summary>
        /// The lists start empty and non-null, so LoadFromXml can append to them and SaveToXml can
        /// convert them without null checks, even before Initialize runs.
        /// </summary>
        public PipeUnitChartCreateItem(ChartCreateBlock parentChartCreateBlock)
            : base(parentChartCreateBlock)
        {
            this.dbWelds = new List<double>();
            this.dbFlares = new List<double>();
            this.dbGroovings = new List<double>();
            this.dbExpansions = new List<double>();
            this.dbClinchers = new List<double>();
            this.dbBends = new List<double>();
            this.dbBurrings = new List<double>();
        }

        /// <summary>
        /// False only when PartNumber is zero; any other value, including a negative one, gives
        /// true.
        /// </summary>
        public bool IsRoutePart
        {
            get
            {
                if (this.partNumber == 0)
                {
                    return false;   //  配管ルート
                }
                return true;
            }
        }

        #region プロパティ

        /// <summary>
        /// 部品番号
        /// </summary>
        public int PartNumber
        {
            get
            {
                return this.partNumber;
            }

            set
            {
                this.partNumber = value;
            }
        }

        /// <summary>
        /// 品名
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// 略号
        /// </summary>
        public string Abbreviation
        {
            get
            {
                return this.abbreviation;
            }
        }

        /// <summary>
        /// サイズ
        /// </summary>
        public string Size
        {
            get
            {
                return this.size;
            }
        }

        /// <summary>
        /// サイズ及び単位名
        /// </summary>
        public string SizeWithUnit
        {
            get
            {
                return this.sizeWithUnit;
            }
        }

        /// <summary>
        /// 注釈
        /// </summary>
        public string Note
        {
            get
            {
                return this.note;
            }
        }

        /// <summary>
        /// 合計長さ
        /// </summary>
        public double TotalLength
        {
            get
            {
                return this.totalLength;
            }
        }

        /// <summary>
        /// 合計重量
        /// </summary>
        public double TotalWeight
        {
            get
            {
                return this.totalWeight;
            }
        }

        /// <summary>
        /// 合計部品数
        /// </summary>
        public int PartCount
        {
            get
            {
                return this.partCount;
            }
        }
        #endregion

        #region プロパティ(部材割り)
        /// <summary>
        /// 単品名称
        /// </summary>
        public string IndividualName
        {
            get { return this.individualName; }
        }

        /// <summary>
        /// 単品納まり図番号
        /// </summary>
        public int IndividualNumber
        {
            get { return this.individualNumber; }
        }

        /// <summary>
        /// 溶接組立部品名称
        /// </summary>
        public string FabricateName
        {
            get { return this.fabricateName; }
        }

        /// <summary>
        /// 溶接組立部品番号
        /// </summary>
        public int FabricateNumber
        {
            get { return this.fabricateNumber; }
        }

        /// <summary>
        /// ユニット名称
        /// </summary>
        public string UnitName
        {
            get { return this.unitName; }
        }

        /// <summary>
        /// ユニット番号
        /// </summary>
        public int UnitNumber
        {
            get { return this.unitNumber; }
        }

        /// <summary>
        /// DB値※溶接
        /// </summary>
        public List<double> DBWelds
        {
            get { return this.dbWelds; }
        }

        /// <summary>
        /// DB値※拡管
        /// </summary>
        public List<double> DBFlares
        {
            get { return this.dbFlares; }
        }

        /// <summary>
        /// DB値※溝掘り
        /// </summary>
        public List<double> DBGroovings
        {
            get { return this.dbGroovings; }
        }

        /// <summary>
        /// DB値※膨管
        /// </summary>
        public List<double> DBExpansions
        {
            get { return this.dbExpansions; }
        }

        /// <summary>
        /// DB値※かしめ
        /// </summary>
        public List<double> DBClinchers
        {
            get { return this.dbClinchers; }
        }

        /// <summary>
        /// DB値※曲げ
        /// </summary>
        public List<double> DBBends
        {
            get { return this.dbBends; }
        }

        /// <summary>
        /// DB値※バリ取り
        /// </summary>
        public List<double> DBBurrings
        {
            get { return this.dbBurrings; }
        }

        /// <summary>
        /// 非表示行となる条件を満たしているか
        /// </summary>
        public bool IsHideRow
        {
            get { return this.isHideRow; }
        }
        #endregion

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="database"></param>
        /// <param name="numberingItems"></param>        
        /// <param name="propertyKeys"></param>
        /// <returns></returns>
        public override bool Initialize(Database database
            , List<NumberingItem> numberingItems
            , IList<string> propertyKeys
            , EntityTreeNodes entityTreeNodes)
        {
            // Base initialization runs first; if it fails, none of this row's fields are touched.
            if (base.Initialize(database, numberingItems, propertyKeys, entityTreeNodes) == false)
            {
                return false;
            }

            // An empty group would make the index 0 access below throw, so it is rejected here
            // instead.
            if (numberingItems.Count == 0)
            {
                return false;
            }

            // Only the first item is checked for the pipe item type. If it is not a pipe item, the
            // whole row fails even when later items are pipe items.
            NumberingPipeItem numberingPipeItem = numberingItems[0] as NumberingPipeItem;

            if (numberingPipeItem == null)
            {
                return false;
            }

            EntityKey itemKey = numberingPipeItem.ItemKey;
            // The processing values come from the first item's entity, so a key with no matching
            // facility entity fails the row.
            FacilityEntity entity = database.FindEntity(itemKey) as FacilityEntity;
            if (entity == null)
            {
                return false;
            }


            this.name = numberingPipeItem.PartName;
            this.abbreviation = numberingPipeItem.Abbreviation;
            this.size = numberingPipeItem.Size;
            this.sizeWithUnit = numberingPipeItem.SizeWithUnit;

            // 計算系
            if (typeof(NumberingPipeRouteBaseItem).IsInstanceOfType(numberingPipeItem) == true)
            {
                // ParentChartCreateCollectionに所属している為、
                // このように他部品で設定された値を利用することをあまり好ましくない。
                // 現在は、同一の長さを保有しているので、最初の値を参照させている。
                this.totalLength =
                    ((NumberingPipeRouteBaseItem)numberingPipeItem).LengthRealLines;
            }
            else
            {
                // Non-route items carry no line length, so their rows show zero length.
                this.totalLength = 0.0;
            }

            // Reset before summing so that calling Initialize again does not add onto an earlier
            // total. For example, items weighing 1.5 and 2.0 plus one non-pipe item give 3.5 here
            // and a part count of 3.
            this.totalWeight = 0.0;
            foreach (NumberingItem numberingItem in numberingItems)
            {
                // 総合計
                NumberingPipeItem item = numberingItem as NumberingPipeItem;
                if (item != null)
                {
                    this.totalWeight += item.Weight;
                }
            }

            this.partCount = numberingItems.Count;


            // Only route-base items produce notes; every other row keeps an empty note.
            string note = "";

            // 注釈
            if (typeof(NumberingPipeRouteBaseItem).IsInstanceOfType(numberingPipeItem) == true)
            {
                List<string> notes =
                    ((NumberingPipeRouteBaseItem)numberingPipeItem).GetNotes(database);

                // Notes are joined with an ideographic comma placed between entries, so ["A", "B"]
                // becomes "A、B" and a single note gets no separator.
                for (int i = 0; i < notes.Count; i++)
                {
                    if (i != 0)
                    {
                        note += "、";
                    }
                    note += notes[i];
                }
            }

            this.note = note;


            // 配管
            this.individualName = numberingPipeItem.IndividualName;
            this.individualNumber = numberingPipeItem.IndividualNumber;
            this.fabricateName = numberingPipeItem.FabricateName;
            this.fabricateNumber = numberingPipeItem.FabricateNumber;
            this.unitName = numberingPipeItem.UnitName;
            this.unitNumber = numberingPipeItem.UnitNumber;
            // Bent pipes get their weld values from the bend-specific query; all other entities
            // use the general weld query.
            if (entity.IsPipeBend() == true)
            {
                this.dbWelds = entity.GetBendMethodWeldDB();
            }
            else
            {
                this.dbWelds
                    = entity.GetMethodWeldDB(false, true, null); // 片側のシーム溶接がないものは削除する。
            }
            // Each of these assignments replaces the list wholesale, so values loaded earlier from
            // XML are discarded rather than merged.
            this.dbFlares = entity.GetAllDefaultMethodFlare(null);
            this.dbGroovings = entity.GetAllDefaultMethodGrooving(null);
            this.dbExpansions = entity.GetAllDefaultMethodExpansion(null);
            this.dbClinchers = entity.GetAllDefaultMethodClincher(null);
            this.dbBends = entity.GetAllDefaultMethodBend(null);
            this.dbBurrings = entity.GetAllDefaultMethodBurring(null);

            //  パッキンの場合、溶接しろの場合に行を非表示にする条件設定
            if (typeof(NumberingPipePackingItem).IsInstanceOfType(numberingPipeItem) == true
                && ((NumberingPipePackingItem)numberingPipeItem).IsWeldAllowance == true)
            {
                // Marks the row to be hidden. Nothing here resets the flag, so it relies on the
                // field's false default for every other item.
                this.isHideRow = true;
            }

            return true;
        }

        /// <summary>
        /// Fields are matched by element name. Non-element child nodes such as text or comments are
        /// skipped, unknown names are ignored, and elements that are absent leave their field
        /// unchanged.
        /// </summary>
        public override bool LoadFromXml(XmlElement xmlElement)
        {
            // If base loading fails, no field of this row is read.
            if (base.LoadFromXml(xmlElement) == false)
            {
                return false;
            }

            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element == null)
                {
                    continue;
                }

                if (element.Name == "PartNumber")
                {
                    // Numbers are parsed through StringConvert, in the same forms SaveToXml writes
                    // them with ToString.
                    this.partNumber = StringConvert.ToInt32(element.InnerText);
                }
                else if (element.Name == "Name")
                {
                    this.name = element.InnerText;
                }
                else if (element.Name == "IndividualName")
                {
                    this.individualName = element.InnerText;
                }
                else if (element.Name == "IndividualNumber")
                {
                    this.individualNumber = StringConvert.ToInt32(element.InnerText);
                }
                else if (element.Name == "FabricateName")
                {
                    this.fabricateName = element.InnerText;
                }
                else if (element.Name == "FabricateNumber")
                {
                    this.fabricateNumber = StringConvert.ToInt32(element.InnerText);
                }
                else if (element.Name == "UnitName")
                {
                    this.unitName = element.InnerText;
                }
                else if (element.Name == "UnitNumber")
                {
                    this.unitNumber = StringConvert.ToInt32(element.InnerText);
                }
                else if (element.Name == "Abbreviation")
                {
                    this.abbreviation = element.InnerText;
                }
                else if (element.Name == "Size")
                {
                    this.size = element.InnerText;
                }
                else if (element.Name == "SizeWithUnit")
                {
                    this.sizeWithUnit = element.InnerText;
                }
                else if (element.Name == "Note")
                {
                    this.note = element.InnerText;
                }
                else if (element.Name == "TotalLength")
                {
                    this.totalLength = StringConvert.ToDouble(element.InnerText);
                }
                else if (element.Name == "TotalWeight")
                {
                    this.totalWeight = StringConvert.ToDouble(element.InnerText);
                }
                else if (element.Name == "PartCount")
                {
                    this.partCount = StringConvert.ToInt32(element.InnerText);
                }
                else if (element.Name == "DBWelds")
                {
                    // AddRange appends, so loading into an item that already holds values, for
                    // example after Initialize, yields the old values followed by the loaded ones.
                    this.dbWelds.AddRange(StringConvert.ToDoubleArray(element.InnerText));
                }
                else if (element.Name == "DBFlares")
                {
                    this.dbFlares.AddRange(StringConvert.ToDoubleArray(element.InnerText));
                }
                else if (element.Name == "DBGroovings")
                {
                    this.dbGroovings.AddRange(StringConvert.ToDoubleArray(element.InnerText));
                }
                else if (element.Name == "DBExpansions")
                {
                    this.dbExpansions.AddRange(StringConvert.ToDoubleArray(element.InnerText));
                }
                else if (element.Name == "DBClinchers")
                {
                    this.dbClinchers.AddRange(StringConvert.ToDoubleArray(element.InnerText));
                }
                else if (element.Name == "DBBends")
                {
                    this.dbBends.AddRange(StringConvert.ToDoubleArray(element.InnerText));
                }
                else if (element.Name == "DBBurrings")
                {
                    this.dbBurrings.AddRange(StringConvert.ToDoubleArray(element.InnerText));
                }
                else if (element.Name == "IsHideRow")
                {
                    this.isHideRow = StringConvert.ToBoolean(element.InnerText);
                }
            }
            // Returns true even when no known element was found, leaving every field at its prior
            // value.
            return true;
        }

        /// <summary>
        /// The element names written here match those LoadFromXml looks for, so a saved row reads
        /// back field by field.
        /// </summary>
        public override void SaveToXml(XmlDocument doc, XmlElement xmlElement)
        {
            base.SaveToXml(doc, xmlElement);

            SaveToXml_AddElement(doc, xmlElement, "PartNumber", this.partNumber.ToString());
            SaveToXml_AddElement(doc, xmlElement, "Name", this.name);
            SaveToXml_AddElement(doc, xmlElement, "IndividualName", this.individualName);
            SaveToXml_AddElement(doc, xmlElement, "IndividualNumber", this.individualNumber.ToString());
            SaveToXml_AddElement(doc, xmlElement, "FabricateName", this.fabricateName);
            SaveToXml_AddElement(doc, xmlElement, "FabricateNumber", this.fabricateNumber.ToString());
            SaveToXml_AddElement(doc, xmlElement, "UnitName", this.unitName);
            SaveToXml_AddElement(doc, xmlElement, "UnitNumber", this.unitNumber.ToString());
            SaveToXml_AddElement(doc, xmlElement, "Abbreviation", this.abbreviation);
            SaveToXml_AddElement(doc, xmlElement, "Size", this.size);
            SaveToXml_AddElement(doc, xmlElement, "SizeWithUnit", this.sizeWithUnit);
            SaveToXml_AddElement(doc, xmlElement, "Note", this.note);
            SaveToXml_AddElement(doc, xmlElement, "TotalLength", this.totalLength.ToString());
            SaveToXml_AddElement(doc, xmlElement, "TotalWeight", this.totalWeight.ToString());
            SaveToXml_AddElement(doc, xmlElement, "PartCount", this.partCount.ToString());
            SaveToXml_AddElement(doc, xmlElement, "DBWelds", StringConvert.ToString(this.dbWelds.ToArray()));
            SaveToXml_AddElement(doc, xmlElement, "DBFlares", StringConvert.ToString(this.dbFlares.ToArray()));
            SaveToXml_AddElement(doc, xmlElement, "DBGroovings", StringConvert.ToString(this.dbGroovings.ToArray()));
            SaveToXml_AddElement(doc, xmlElement, "DBExpansions", StringConvert.ToString(this.dbExpansions.ToArray()));
            SaveToXml_AddElement(doc, xmlElement, "DBClinchers", StringConvert.ToString(this.dbClinchers.ToArray()));
            SaveToXml_AddElement(doc, xmlElement, "DBBends", StringConvert.ToString(this.dbBends.ToArray()));
            SaveToXml_AddElement(doc, xmlElement, "DBBurrings", StringConvert.ToString(this.dbBurrings.ToArray()));
            SaveToXml_AddElement(doc, xmlElement, "IsHideRow", this.isHideRow.ToString());
        }

        /// <summary>
        /// Creates the child in the parent's namespace URI, so the child elements share the
        /// parent's namespace and can be found by plain name on load.
        /// </summary>
        internal static
        void SaveToXml_AddElement(XmlDocument doc, XmlElement xmlElement, string name, string value)
        {
            XmlElement element = doc.CreateElement(name, xmlElement.NamespaceURI);
            xmlElement.AppendChild(element);
            element.InnerText = value;
        }

        /// <summary>
        /// DB値の文字列を作成する。
        /// </summary>
        /// <param name="dbList"></param>
        /// <returns></returns>
        internal
        static string ToFabricateDBString(List<double> dbList)
        {
            // Returns an empty string for an empty list. For example, [12.5, 3] becomes "12.5+3",
            // with each value formatted by double.ToString.
            string dbStr = "";

            for (int i = 0; i < dbList.Count; i++)
            {
                if (i != 0)
                {
                    dbStr += "+";
                }
                dbStr += dbList[i].ToString();
            }

            return dbStr;
        }
    }
}
