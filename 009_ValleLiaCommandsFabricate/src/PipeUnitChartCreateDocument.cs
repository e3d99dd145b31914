/*
 * Holds the document-level state for single-pipe charts. It creates a PipeUnitChartCreateBlock for
 * each numbering key and keeps its own PipeUnitChartCreateOption filled from the chart option. It
 * also persists that option's valve, flange and packing side-note flags alongside the base
 * document XML. Initialize and LoadFromXml both fill the option by copying from the base option,
 * and LoadFromXml then overrides the flags from the saved XML.
 * GetExpandedNumberingDictionaryForOverwriteSameBlock rebuilds the numbering dictionary with each
 * block expanded before charting.
 */
using ValleLia.Commands.Common;
using ValleLia.Databases;
using ValleLia.Tools;
using System.Windows.Forms;
using System.Xml;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using System.Collections.Generic;
using ValleLia.Commands;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 単管図作成ドキュメント
    /// </summary>
    public class PipeUnitChartCreateDocument : ChartCreateDocument
    {
        #region フィールド

        /// <summary>
        /// Null until Initialize receives a non-null option or LoadFromXml finds a CreateOption.
        /// While it is null, SaveToXml writes no side-note flags.
        /// </summary>
        private PipeUnitChartCreateOption pipeUnitChartCreateOption;

        #endregion フィールド

        #region プロパティ

        /// <summary>
        /// 単管図作成オプションを返す
        /// </summary>
        public PipeUnitChartCreateOption PipeUnitCreateOption
        {
            get
            {
                return this.pipeUnitChartCreateOption;
            }
        }
        #endregion プロパティ


        #region コンストラクタ

        public PipeUnitChartCreateDocument()
        {
        }

        #endregion コンストラクタ

        /// <summary>
        /// 図面ブロック要素を新規作成する
        /// </summary>
        public override ChartCreateBlock NewChartCreateBlock(NumberingKey numberingKey)
        {
            // Every block in this document is a pipe-unit block, so each one carries the pipe
            // totals, the material and fitting names, and the edge keys.
            return new PipeUnitChartCreateBlock(numberingKey);
        }


        /// <summary>
        /// 初期化を行う
        /// </summary>
        public override bool Initialize(Database database, NumberingClassification numberingClassification, NumberingDictionary numberingDictionary, TemplateDocumentInfo templateDocumentInfo, Dictionary<string, string> documentAttributes, ChartCreateOption option)
        {
            // Base initialization must succeed first. On failure the method returns false before
            // any option object is created.
            if (!base.Initialize(database, numberingClassification, numberingDictionary, templateDocumentInfo, documentAttributes, option))
            {
                return false;
            }

            if (option != null)
            {
                var pipeOption = (PipeUnitChartCreateOption)option;
                // The document keeps its own PipeUnitChartCreateOption instance, filled from the
                // given option with Copy, instead of holding the caller's object.
                var createOption = new PipeUnitChartCreateOption();
                this.pipeUnitChartCreateOption = createOption;
                createOption.Copy(option);
            }

            return true;
        }

        /// <summary>
        /// 重複ルート特有の、
        /// 同じブロックを展開したとすると、
        /// 中にパイプだった場合に、
        /// 同一ラインが一つに表示されてしまう問題があった。
        /// それを解決するためのメソッド
        /// </summary>
        public override NumberingDictionary GetExpandedNumberingDictionaryForOverwriteSameBlock(Database database, NumberingClassification numberingClassification, NumberingDictionary numberingDictionary, ChartCreateOption option)
        {
            // Keys stay as they are. Each block under a key is replaced, in the same order, by the
            // block that GenerateExpandBlockForUnitDuplicate returns, and the result goes into a
            // new dictionary.
            var result = new NumberingDictionary();
            foreach (NumberingKey numberingKey in numberingDictionary.Keys)
            {
                foreach (var numberingBlock in numberingDictionary.get_BlockList(numberingKey))
                {
                    result.AddBlock(numberingKey, numberingBlock.GenerateExpandBlockForUnitDuplicate(database));
                }
            }
            return result;
        }

        /// <summary>
        /// XML構造からデータを読み込む
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public override bool LoadFromXml(XmlElement xmlElement)
        {
            if (!base.LoadFromXml(xmlElement))
            {
                return false;
            }

            // Without a base CreateOption there is nothing to copy. The pipe option then stays as
            // it was, and the flags in the XML are not read.
            if (this.CreateOption == null)
            {
                return true;
            }

            // An existing option object is reused and overwritten by Copy. The flags read below
            // then replace the copied values.
            if (this.pipeUnitChartCreateOption == null)
            {
                this.pipeUnitChartCreateOption = new PipeUnitChartCreateOption();
            }
            this.pipeUnitChartCreateOption.Copy(this.CreateOption);

            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                var element = node as XmlElement;
                if (element == null)
                {
                    continue;
                }

                // Flags are looked up under DocumentInfo and then ChartCreateOptions. A flag
                // element that is missing leaves the value from Copy in place.
                if (element.Name == "DocumentInfo")
                {
                    foreach (XmlNode documentInfoChildNode in element.ChildNodes)
                    {
                        var documentInfoChildElement = documentInfoChildNode as XmlElement;
                        if (documentInfoChildElement == null)
                        {
                            continue;
                        }

                        if (documentInfoChildElement.Name == "ChartCreateOptions")
                        {
                            foreach (XmlNode chartCreateOptionsChildNode in documentInfoChildElement.ChildNodes)
                            {
                                var chartCreateOptionsChildElement = chartCreateOptionsChildNode as XmlElement;
                                if (chartCreateOptionsChildElement == null)
                                {
                                    continue;
                                }

                                if (chartCreateOptionsChildElement.Name == "ValveSideNote")
                                {
                                    this.pipeUnitChartCreateOption.IsValveSideNote = StringConvert.ToBoolean(chartCreateOptionsChildElement.InnerText);
                                    continue;
                                }

                                if (chartCreateOptionsChildElement.Name == "FlangeSideNote")
                                {
                                    this.pipeUnitChartCreateOption.IsFlangeSideNote = StringConvert.ToBoolean(chartCreateOptionsChildElement.InnerText);
                                    continue;
                                }

                                if (chartCreateOptionsChildElement.Name == "PackingSideNote")
                                {
                                    this.pipeUnitChartCreateOption.IsPackingSideNote = StringConvert.ToBoolean(chartCreateOptionsChildElement.InnerText);
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// XML形式でデータを出力する
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="xmlElement"></param>
        public override void SaveToXml(XmlDocument doc, XmlElement xmlElement)
        {
            base.SaveToXml(doc, xmlElement);

            if (this.pipeUnitChartCreateOption != null)
            {
                // GetElementsByTagName searches the whole XmlDocument, not just xmlElement. The
                // flags therefore go into the last ChartCreateOptions element in document order.
                var documentInfoElements = doc.GetElementsByTagName("ChartCreateOptions");

                // If the document has no ChartCreateOptions element, the flags are not written at
                // all.
                if (documentInfoElements != null && documentInfoElements.Count >= 1)
                {
                    int i = documentInfoElements.Count - 1;

                    // bool.ToString gives True or False, and LoadFromXml passes that text to
                    // StringConvert.ToBoolean.
                    var addoptionElement = Xml.CreateTextXmlElement(doc, "ValveSideNote", this.pipeUnitChartCreateOption.IsValveSideNote.ToString());
                    documentInfoElements[i].AppendChild(addoptionElement);

                    addoptionElement = Xml.CreateTextXmlElement(doc, "FlangeSideNote", this.pipeUnitChartCreateOption.IsFlangeSideNote.ToString());
                    documentInfoElements[i].AppendChild(addoptionElement);

                    addoptionElement = Xml.CreateTextXmlElement(doc, "PackingSideNote", this.pipeUnitChartCreateOption.IsPackingSideNote.ToString());
                    documentInfoElements[i].AppendChild(addoptionElement);
                }
            }
        }
    }
}
