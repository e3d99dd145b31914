/*
 * Supplies the chart-creation utility with its document factory. It builds a pipe fabrication
 * document and initializes it under the Fabricate numbering classification, passing on the
 * caller's database, numbering dictionary, template information, document attributes and option
 * unchanged. The document is then returned ready to be filled and saved.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
    public class PipeFabricateChartCreateUtility : ChartCreateUtility
    {
        public PipeFabricateChartCreateUtility()
        {
        }

        public override ChartCreateDocument NewChartCreateDocument(Database database
            , NumberingDictionary numberingDictionary
            , TemplateDocumentInfo templateDocumentInfo
            , Dictionary<string, string> documentAttributes
            , ChartCreateOption option)
        {
            ChartCreateDocument document = new PipeFabricateChartCreateDocument();
            document.Initialize(database, NumberingClassification.Fabricate
                , numberingDictionary, templateDocumentInfo
                , documentAttributes
                , option);
            return document;
        }
    }
}
