/*
 * Builds and holds one chart's output blocks, one ChartCreateBlock per NumberingKey, together with
 * the drawing name, creation time, output options, drawing attributes and template property
 * values. Initialize fills it from a database and a NumberingDictionary. It first resolves the
 * once-per-document template properties. It can then merge numbering keys whose blocks are
 * duplicates, so that one block stands for several keys. Finally it asks the subclass factory
 * NewChartCreateBlock for a block for each remaining key and lets that block initialize itself.
 * LoadFromXml and SaveToXml offer a second path that restores or persists the same state as
 * DocumentInfo, Properties and Block elements, and callers read the result through SortedKeys, the
 * indexer, enumeration and the TryGet methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// Subclasses choose the concrete block type through NewChartCreateBlock, while every other
    /// member works only through the base ChartCreateBlock.
    /// </summary>
    public abstract class ChartCreateDocument : IEnumerable
    {
        //==========================================================================
        #region メンバ変数
        //==========================================================================

        /// <summary>
        /// 番付のコレクション
        /// </summary>
        private Dictionary<NumberingKey, ChartCreateBlock> dictionary;
        /// <summary>
        /// Set by Initialize from the database's document, or read from a Name element in
        /// LoadFromXml. It stays null on a fresh instance until one of them runs.
        /// </summary>
        private string documentName;    //DRAWINGの名前
        /// <summary>
        /// Initialize sets this to DateTime.Now. LoadFromXml parses it from text and falls back to
        /// the current time when parsing fails.
        /// </summary>
        private DateTime createDateTime;

        /// <summary>
        /// 出力時のオプション設定
        /// </summary>
        private ChartCreateOption createOption;

        /// <summary>
        /// DRAWINGに付属する属性
        /// </summary>
        private Dictionary<string, string> documentAttributes;

        /// <summary>
        /// DRAWING内の属性に関するプロパティー値
        /// </summary>
        private Dictionary<string, string> propertyValues;
        #endregion

        //==========================================================================
        #region プロパティー
        //==========================================================================
        public abstract ChartCreateBlock NewChartCreateBlock(NumberingKey numberingKey);
        #endregion









        ///////////////////////////////////////////////////////////////////////////
        //----
        #region ■構築
        //----

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ChartCreateDocument()
        {
            // All three collections start empty, so the getters, the TryGet methods and SaveToXml
            // work before Initialize or LoadFromXml. Only createOption stays null until one of
            // them sets it.
            this.dictionary = new Dictionary<NumberingKey, ChartCreateBlock>();
            this.documentAttributes = new Dictionary<string, string>();
            this.propertyValues = new Dictionary<string, string>();
        }
        #endregion











        ///////////////////////////////////////////////////////////////////////////
        //----
        #region ■情報
        //----

        /// <summary>
        /// ナンバリングにおいてソートされた、ナンバリングのリストを取得します。
        /// </summary>
        public IList<NumberingKey> SortedKeys
        {
            get
            {
                // A new list is built on every call, so sorting it or changing it never touches
                // the stored dictionary.
                var results = new List<NumberingKey>();

                foreach (var key in this.dictionary.Keys)
                {
                    results.Add(key);
                }

                // The sort uses NumberingKey's default comparison, which fixes the output order
                // because the dictionary keeps no order of its own.
                results.Sort();
                return results;
            }
        }

        /// <summary>
        /// ナンバリングを検索して、該当する番付情報を取得します。
        /// </summary>
        /// <param name="numberingKey"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.IndexerName("Block")]
        public ChartCreateBlock this[NumberingKey numberingKey]
        {
            get
            {
                ChartCreateBlock chartCreateBlock = null;

                // A missing key yields null rather than the KeyNotFoundException that the
                // dictionary indexer would throw, so callers must check for null.
                if (!this.dictionary.TryGetValue(numberingKey, out chartCreateBlock))
                {
                    return null;
                }

                return chartCreateBlock;
            }
        }


        /// <summary>
        /// 番付の数を取得します。
        /// </summary>
        public int BlockCount
        {
            // Counts stored blocks only. Keys merged under another key by Initialize, and keys
            // whose block failed to initialize, are not counted.
            get { return this.dictionary.Count;  }
        }

        public string DocumentName
        {
            get { return this.documentName; }
        }
        public DateTime CreateDateTime
        {
            get { return this.createDateTime; }
        }
        public ChartCreateOption CreateOption
        {
            get { return this.createOption; }
        }
        /// <summary>
        /// TryGetValue writes its out argument even on a miss, so a missing key sets value to null
        /// instead of leaving the caller's value unchanged.
        /// </summary>
        public bool TryGetAttributeValue(string attributeKey, ref string value)
        {
            return this.documentAttributes.TryGetValue(attributeKey, out value);
        }
        /// <summary>
        /// Behaves like TryGetAttributeValue. The values come from Initialize's once-per-document
        /// template properties or from a Properties element read from XML.
        /// </summary>
        public bool TryGetPropertyValue(string propertyKey, ref string value)
        {
            return this.propertyValues.TryGetValue(propertyKey, out value);
        }
        #endregion



        /// <summary>
        /// 列挙子を取得します。
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator GetEnumerator()
        {
            // Yields the ChartCreateBlock values in dictionary order, not in SortedKeys order. Use
            // SortedKeys with the indexer when order matters.
            return this.dictionary.Values.GetEnumerator();
        }


        ///////////////////////////////////////////////////////////////////////////
        //----
        #region ■初期化
        //----

        /// <summary>
        /// ナンバリングディクショナリに記述された番号に、DRAWINGの内容を格納します。
        /// </summary>
        /// <param name="numberingDictionary"></param>
        public virtual bool Initialize(Database database,
                                       NumberingClassification numberingClassification,
                                       NumberingDictionary numberingDictionary,
                                       TemplateDocumentInfo templateDocumentInfo,
                                       Dictionary<string, string> documentAttributes,
                                       ChartCreateOption option)
        {
            // A database without a Document still initializes, under a fixed placeholder name.
            if(database.Document != null)
                this.documentName = database.Document.Name;
            else
                this.documentName = "Unknown document";
            DateTime t = DateTime.Now;
            this.createDateTime = t;

            // DRAWINGに付属する属性を取得
            if (documentAttributes != null)
            {
                // The caller's dictionary is kept by reference, not copied. When null is passed,
                // the existing collection (initially empty) stays.
                this.documentAttributes = documentAttributes;
            }




            // 出力時のオプション設定を取得
            if (option != null)
            {
                // The stored option is a fresh instance filled through Copy, while the blocks
                // below still receive the caller's option. With a null option, createOption keeps
                // its previous value.
                ChartCreateOption o = new ChartCreateOption();
                this.createOption = o;
                o.Copy(option);
            }

            // 出力位置テンプレート中の種類
            List<string> oncePropertyKeys = new List<string>();
            // Template keys are split in two. Once-properties are resolved here for the whole
            // document, and the rest go to each block to be resolved per block.
            List<string> propertyKeys = new List<string>();

            // 出力位置テンプレート中にある建具表のTreeエンティティを事前に取得。
            // そうしないと、取得処理中に処理を中断されて、落ちるか、取得できない項目が発生します。
            EntityTreeNodes databaseTreeNodes = new EntityTreeNodes();
            // Without template info, no tree nodes or property values are fetched, propertyKeys
            // stays empty and propertyValues keeps its previous content.
            if (templateDocumentInfo != null)
            {
                databaseTreeNodes = ChartCreateUtility.GetPropertyEntityTreeNodes(
                                                                       database,
                                                                       templateDocumentInfo.PropertyKeys);
                foreach (var key in templateDocumentInfo.PropertyKeys)
                {
                    if (TemplateUtility.IsOncePropertyForTemplate(key))
                    {
                        oncePropertyKeys.Add(key);
                    }
                    else
                    {
                        propertyKeys.Add(key);
                    }
                }

                // A null entity means only document-settings properties can produce values here,
                // so entity-based keys get no document-level value.
                this.propertyValues = ChartCreateUtility.GetPropertyValues(
                                                                database, 
                                                                null,
                                                                oncePropertyKeys,
                                                                databaseTreeNodes);
            }

            // A mutable copy is needed because the merge step below removes keys from it while
            // looping over it.
            List<NumberingKey> sortedKeys = new List<NumberingKey>();
            foreach (var key in numberingDictionary.SortedKeys)
            {
                sortedKeys.Add(key);
            }




            // 文字毎に上書きするものについての検討
            Dictionary<NumberingKey, List<NumberingKey>> overwriteDictionary = new Dictionary<NumberingKey, List<NumberingKey>>();
            // Merging runs only when the option asks for it. Otherwise every key in the numbering
            // dictionary gets its own block.
            if (option != null && option.IsOverwriteSameBlock)
            {
                string message = "重複する内容をまとめています...";
                int max = sortedKeys.Count;
                ValleLia.Application
                      .ProgressBar
                      .Start(false, message, 0, max, 1, 1000);

                // The expanded dictionary is used only to compare keys. Blocks are still
                // initialized from the original numberingDictionary's block lists.
                NumberingDictionary expandedNumberingDictionary =
                    this.GetExpandedNumberingDictionaryForOverwriteSameBlock(database,
                                                                             numberingClassification,
                                                                             numberingDictionary,
                                                                             option);

                // Each remaining key i is compared with every later key j, so the first key of a
                // duplicate group in sorted order is the one kept.
                for (int i = 0; i < sortedKeys.Count; i++)
                {
                    for (int j = i + 1; j < sortedKeys.Count; j++)
                    {
                        NumberingKey sortedKey0 = sortedKeys[i];
                        NumberingKey sortedKey1 = sortedKeys[j];
                        var blocks0 = expandedNumberingDictionary.get_BlockList(sortedKey0);
                        var blocks1 = expandedNumberingDictionary.get_BlockList(sortedKey1);

                        // 相違点をなくしていく
                        List<NumberingBlock> tmp1 = new List<NumberingBlock>();
                        // Working copies let matched blocks be removed without changing the
                        // dictionary's own lists.
                        tmp1.AddRange(blocks0);
                        List<NumberingBlock> tmp2 = new List<NumberingBlock>();
                        tmp2.AddRange(blocks1);

                        // Keys with different block counts can never be duplicates, so only lists
                        // of equal size are matched.
                        if (tmp1.Count == tmp2.Count)
                        {
                            for (int x = 0; x < tmp1.Count; x++)
                            {
                                var block1 = tmp1[x];
                                NumberingBlock block2 = null;
                                for (int y = 0; y < tmp2.Count; y++)
                                {
                                    block2 = tmp2[y];
                                    // Each block in tmp1 pairs with the first duplicate found in
                                    // tmp2 and both are removed, a greedy one-to-one match. The
                                    // x-- makes the next block, now at index x, be checked. A
                                    // block with no partner stays in tmp1, which makes the pair
                                    // unequal.
                                    if (block1.IsDuplicate(numberingClassification, block2))
                                    {
                                        tmp1.RemoveAt(x);
                                        tmp2.RemoveAt(y);
                                        x--;
                                        break;
                                    }
                                }
                            }

                            // When both lists are emptied, every block found a partner. Example:
                            // with sorted keys A, B, C where B matches A, B is recorded under A
                            // and removed from sortedKeys, and j-- keeps C from being skipped.
                            // Later only A gets a block, initialized with keys A and B.
                            if (tmp1.Count == 0 && tmp2.Count == 0)
                            {
                                List<NumberingKey> specifyList = null;
                                if (!overwriteDictionary.TryGetValue(sortedKey0, out specifyList))
                                {
                                    specifyList = new List<NumberingKey>();
                                    overwriteDictionary[sortedKey0] = specifyList;
                                }
                                specifyList.Add(sortedKey1);
                                sortedKeys.RemoveAt(j);
                                j--;
                            }
                        }

                    }

                    // One step is performed per outer key. Because merged keys are removed, fewer
                    // steps than max may run before End.
                    ValleLia.Application
                          .ProgressBar
                          .PerformStep();
                }

                ValleLia.Application
                      .ProgressBar
                      .End();
            }

            string message1 = "出力データを抽出しています...";
            // The maximum is taken after merging, so it matches the number of steps in the loop
            // below.
            int max1 = sortedKeys.Count;
            ValleLia.Application
                  .ProgressBar
                  .Start(false, message1, 0, max1, 1, 1000);

            // ナンバリングに格納
            foreach (var sortedKey in sortedKeys)
            {
                // The block receives its own key first, then any keys merged into it, but it gets
                // only its own key's block list.
                List<NumberingKey> Keys = new List<NumberingKey>();
                Keys.Add(sortedKey);
                List<NumberingKey> overwriteKeys = null;
                if (overwriteDictionary.TryGetValue(sortedKey, out overwriteKeys))
                    Keys.AddRange(overwriteKeys);

                // The subclass factory creates the block. It is stored only when its Initialize
                // succeeds, so failed keys are simply absent from the document.
                ChartCreateBlock chartCreateBlock = this.NewChartCreateBlock(sortedKey);

                if (chartCreateBlock.Initialize(database,
                                                Keys,
                                                numberingDictionary.get_BlockList(sortedKey),
                                                propertyKeys,
                                                databaseTreeNodes,
                                                option))
                {
                    // 格納
                    this.dictionary[sortedKey] = chartCreateBlock;
                }

                ValleLia.Application
                      .ProgressBar
                      .PerformStep();

            }

            ValleLia.Application
                  .ProgressBar
                  .End();

            // This method has no false path; a failure in an individual block only shrinks the
            // dictionary.
            return true;
        }

        /// <summary>
        /// 文字毎の出力で、重複した文字が出た場合は、1文字に圧縮します。(文字指定で強制的に同じにした場合)
        /// </summary>
        /// <param name="numberingDictionary"></param>
        /// <returns></returns>
        public virtual NumberingDictionary GetExpandedNumberingDictionaryForOverwriteSameBlock(Database database,
                                                                          NumberingClassification numberingClassification,
                                                                          NumberingDictionary numberingDictionary,
                                                                          ChartCreateOption option)
        {
            // The base version returns the input unchanged, so duplicates are judged on the
            // original block lists. Subclasses can override it to compare an expanded form.
            return numberingDictionary;
        }
        #endregion







        ///////////////////////////////////////////////////////////////////////////
        //----
        #region ■Xml連携
        //----

        /// <summary>
        /// Xmlから読み込みます。
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool LoadFromXml(string fileName)
        {
            // Returns false when the file cannot be opened as XML or has no root element, and
            // otherwise the result of the element overload.
            XmlDocument doc = Xml.OpenXmlDocument(fileName);
            if (doc == null)
                return false;

            XmlElement element = doc.DocumentElement;
            if (element == null)
                return false;

            return this.LoadFromXml(element);
        }


        /// <summary>
        /// Xmlから読み込みます。
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public virtual bool LoadFromXml(XmlElement xmlElement)
        {
            // Xmlファイルを読み込みながら、データベースを作成して、Dictionaryに格納します。
            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                // Only DocumentInfo, Properties and Block children are read, and other nodes are
                // skipped. State is merged into the current instance, not cleared first.
                XmlElement element = node as XmlElement;
                if (element == null)
                    continue;

                if (element.Name == "DocumentInfo")
                {
                    foreach (XmlNode node0 in element.ChildNodes)
                    {
                        XmlElement element0 = node0 as XmlElement;
                        if (element0 == null)
                            continue;

                        if (element0.Name == "Name")
                        {
                            this.documentName = element0.InnerText;
                        }
                        else if (element0.Name == "CreateDateTime")
                        {
                            // Parsing uses the current culture, as SaveToXml's DateTime.ToString
                            // does. A file written under one culture may therefore fall back to
                            // the current time when read under another.
                            if (!DateTime.TryParse(element0.InnerText, out this.createDateTime))
                            {
                                DateTime t = DateTime.Now;
                                this.createDateTime = t;
                            }
                        }
                        else if (element0.Name == "Attributes")
                        {
                            foreach (XmlNode node1 in element0.ChildNodes)
                            {
                                XmlElement element1 = node1 as XmlElement;
                                if (element1 == null)
                                    continue;

                                // GetAttribute returns an empty string when Key is missing, and
                                // the value is then stored under that empty key.
                                string key = element1.GetAttribute("Key");
                                string value = element1.InnerText;

                                this.documentAttributes[key] = value;
                            }
                        }
                        else if (element0.Name == "ChartCreateOptions")
                        {
                            // Only the three flags that SaveToXml writes are restored. Any other
                            // option fields keep their default or existing values.
                            if (this.createOption == null)
                                this.createOption = new ChartCreateOption();

                            foreach (XmlNode node1 in element0.ChildNodes)
                            {
                                XmlElement element1 = node1 as XmlElement;
                                if (element1 == null)
                                    continue;

                                if (element1.Name == "DisplayInsulation")
                                {
                                    this.createOption.IsDisplayInsulation = StringConvert
                                                                                .ToBoolean(element1.InnerText);
                                }
                                else if (element1.Name == "MeasureSideNote")
                                {
                                    this.createOption.IsMeasureSideNote = StringConvert
                                                                                .ToBoolean(element1.InnerText);
                                }
                                else if (element1.Name == "JointSideNote")
                                {
                                    this.createOption.IsJointSideNote = StringConvert
                                                                                .ToBoolean(element1.InnerText);
                                }
                            }

                        }
                    }
                }
                else if (element.Name == "Properties")
                {
                    foreach (XmlNode node0 in element.ChildNodes)
                    {
                        XmlElement element0 = node0 as XmlElement;
                        if (element0 == null)
                            continue;

                        string key = element0.GetAttribute("Key");
                        string value = element0.InnerText;

                        // Properties without a Key attribute are dropped.
                        if (string.IsNullOrEmpty(key))
                        {
                            continue;
                        }

                        this.propertyValues[key] = value;
                    }
                }
                else if (element.Name == "Block")
                {
                    string name = element.GetAttribute("Name");
                    // Name and Number rebuild the NumberingKey, and a Block element without a Name
                    // is ignored entirely.
                    int number = StringConvert.ToInt32(element.GetAttribute("Number"));

                    if (!string.IsNullOrEmpty(name))
                    {
                        NumberingKey key = new NumberingKey(name, number);

                        ChartCreateBlock chartCreateBlock = this.NewChartCreateBlock(key);

                        // A block that fails to load aborts the whole load with false, and blocks
                        // read before it stay stored. A repeated key replaces the earlier block.
                        if (!chartCreateBlock.LoadFromXml(element))
                        {
                            return false;
                        }

                        // 格納
                        this.dictionary[key] = chartCreateBlock;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Xmlファイルへ書き込みます。
        /// </summary>
        /// <param name="fileName"></param>
        public void SaveToXml(string fileName)
        {
            // Returns without writing when no document or root element is created. Otherwise the
            // root is filled by the element overload and saved, replacing any existing file.
            XmlDocument doc = Xml.CreateXmlDocument();
            if (doc == null)
                return;

            XmlElement element = doc.DocumentElement;
            if (element == null)
                return;

            this.SaveToXml(doc, element);

            doc.Save(fileName);
        }

        /// <summary>
        /// Xml文書へ出力します。
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="xmlElement"></param>
        public virtual void SaveToXml(XmlDocument doc, XmlElement xmlElement)
        {
            // Writes the layout that LoadFromXml reads: one DocumentInfo with Name,
            // CreateDateTime, Attributes and optional ChartCreateOptions, then Properties, then
            // one Block element per stored block.
            XmlElement xmlElement0 = doc.CreateElement("DocumentInfo", xmlElement.NamespaceURI);

            xmlElement.AppendChild(xmlElement0);

            // Name
            XmlElement xmlElement00 = doc.CreateElement("Name", xmlElement.NamespaceURI);
            xmlElement00.InnerText = this.documentName;
            xmlElement0.AppendChild(xmlElement00);

            // Datetime
            XmlElement xmlElement01 = doc.CreateElement("CreateDateTime", xmlElement.NamespaceURI);
            // Formatted with the current culture, and LoadFromXml parses it back under the culture
            // in effect when reading.
            xmlElement01.InnerText = this.createDateTime.ToString();
            xmlElement0.AppendChild(xmlElement01);

            // DocumentAttribute
            XmlElement xmlElement02 = doc.CreateElement("Attributes", xmlElement.NamespaceURI);
            xmlElement0.AppendChild(xmlElement02);
            foreach (var key in this.documentAttributes.Keys)
            {
                XmlElement xmlElement020 = doc.CreateElement("Attribute", xmlElement.NamespaceURI);
                xmlElement020.SetAttribute("Key", key);
                xmlElement020.InnerText = this.documentAttributes[key];

                xmlElement02.AppendChild(xmlElement020);
            }

            // Options are written only when set, so a document that never received an option
            // reloads with createOption still null.
            if (this.createOption != null)
            {
                // ChartCreateOption
                XmlElement xmlElement03 = doc.CreateElement("ChartCreateOptions", xmlElement.NamespaceURI);
                xmlElement0.AppendChild(xmlElement03);

                // IsDisplayInsulation
                XmlElement xmlElement000 = doc.CreateElement("DisplayInsulation", xmlElement.NamespaceURI);
                // bool.ToString writes True or False, which LoadFromXml reads back through
                // StringConvert.ToBoolean.
                xmlElement000.InnerText = this.createOption.IsDisplayInsulation.ToString();
                xmlElement03.AppendChild(xmlElement000);

                // IsMeasureSideNote
                XmlElement xmlElement001 = doc.CreateElement("MeasureSideNote", xmlElement.NamespaceURI);
                xmlElement001.InnerText = this.createOption.IsMeasureSideNote.ToString();
                xmlElement03.AppendChild(xmlElement001);

                // IsJointSideNote
                XmlElement xmlElement002 = doc.CreateElement("JointSideNote", xmlElement.NamespaceURI);
                xmlElement002.InnerText = this.createOption.IsJointSideNote.ToString();
                xmlElement03.AppendChild(xmlElement002);
            }

            // Property
            XmlElement xmlElement1 = doc.CreateElement("Properties", xmlElement.NamespaceURI);
            xmlElement.AppendChild(xmlElement1);
            foreach (var key in this.propertyValues.Keys)
            {
                XmlElement xmlElement10 = doc.CreateElement("Property", xmlElement.NamespaceURI);
                xmlElement10.SetAttribute("Key", key);
                xmlElement10.InnerText = this.propertyValues[key];

                xmlElement1.AppendChild(xmlElement10);
            }



            // Blocks are written in dictionary order, not SortedKeys order. This method sets no
            // attributes on the Block element, so each block's SaveToXml gets an empty element to
            // fill.
            foreach (var key in this.dictionary.Keys)
            {
                XmlElement xmlElement2 = doc.CreateElement("Block", xmlElement.NamespaceURI);
                xmlElement.AppendChild(xmlElement2);

                this.dictionary[key].SaveToXml(doc, xmlElement2);
            }
        }
        #endregion
    }
}
