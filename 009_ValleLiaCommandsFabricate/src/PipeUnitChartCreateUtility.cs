/*
 * Supplies the factory step for single-pipe charts. NewChartCreateDocument creates a
 * PipeUnitChartCreateDocument and initializes it under the Unit numbering classification with the
 * given database, dictionary, template, attributes and option. It returns null when that
 * initialization fails, so callers must check the result before using it.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using static ValleLia.Application;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Entities.Drawing;
using ValleLia.Commands.Common;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 単管図作成ユーティリティ
    /// </summary>
    public class PipeUnitChartCreateUtility : ChartCreateUtility
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PipeUnitChartCreateUtility() 
        {
        }

        /// <summary>
        /// 新たに図面作成ドキュメントを作成する
        /// </summary>
        public override ChartCreateDocument NewChartCreateDocument(Database database, NumberingDictionary numberingDictionary, TemplateDocumentInfo templateDocumentInfo, Dictionary<String, String> documentAttributes, ChartCreateOption option)
        {
            var chartCreateDocument = new PipeUnitChartCreateDocument();
            // The classification is fixed to Unit here, whatever dictionary is passed in. A false
            // result from Initialize discards the new document.
            if (chartCreateDocument.Initialize(database, NumberingClassification.Unit, numberingDictionary, templateDocumentInfo, documentAttributes, option) == false)
            {
                return null;
            }
            return chartCreateDocument;
        }
    }
}
