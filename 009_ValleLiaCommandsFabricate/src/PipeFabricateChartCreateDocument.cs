/*
 * Writes pipe fabrication chart blocks to a CSV file. The block factory creates the pipe-specific
 * block type, so the second SaveToCsv overload can cast each block and have it write its own rows.
 * The file-based SaveToCsv either loads an existing file to append to, or builds a new document
 * whose first line is a template header extended by one column per resolvable property key. Then
 * the blocks write their rows and the document is saved with the given encoding.
 */
using System.Collections.Generic;
using System.Text;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Fabricate
{
    public class PipeFabricateChartCreateDocument : ChartCreateDocument
    {
        public PipeFabricateChartCreateDocument()
        {
        }

        /// <summary>
        /// Returns the pipe-specific block type, which is the only type the row-writing overload
        /// below acts on; a block of any other type would be skipped there.
        /// </summary>
        public override ChartCreateBlock NewChartCreateBlock(NumberingKey numberingKey)
        {
            return new PipeFabricateChartCreateBlock(numberingKey);
        }

        /// <summary>
        /// Without append mode, or when the existing file cannot be loaded, a fresh document with a
        /// header line is built. If the header template itself cannot be loaded, the method returns
        /// early and nothing is written to the file.
        /// </summary>
        public void SaveToCsv(string fileName, Encoding encoding
            , IList<string> propertyKeys, bool isAppendMode, bool isUseUnitNumber)
        {
            CSVDocument doc = new CSVDocument();

            // The || short-circuits, so the existing file is only loaded when appending; a
            // successful load keeps its lines and the new rows go below them.
            if (isAppendMode == false
                || doc.Load(fileName, false) == false)
            {
                // A new empty document is used so that the header becomes its first line,
                // whichever condition led here.
                doc = new CSVDocument();

                string templateFileName;

                // The same isUseUnitNumber flag is later passed to each block's row writer, so the
                // header layout and the row layout are chosen together.
                if (isUseUnitNumber == true)
                {
                    templateFileName
                        = Application.Directories.Templates + "CSVTemplateUnit.csv";
                }
                else
                {
                    templateFileName
                        = Application.Directories.Templates + "CSVTemplateFabricate.csv";
                }
                
                CSVDocument headerDoc = new CSVDocument();
                if (headerDoc.Load(templateFileName, false) == true)
                {
                    //  CSVテンプレートファイルのヘッダに、属性名を記入する。

                    List<string> data = headerDoc[0];
                    string[] propertyNameFormat = null;
                    // Each property key that resolves to a name format adds one header column
                    // taken from index 2 of that format; keys that do not resolve add no column.
                    // With keys {A, B}, where only A resolves, the header is the template's
                    // columns plus one.
                    foreach (string key in propertyKeys)
                    {
                        // Cleared for each key so that a failed lookup cannot reuse the previous
                        // key's format.
                        propertyNameFormat = null;
                        if (TemplateUtility.TryGetPropertyNameFormat(key, ref propertyNameFormat) == true)
                        {
                            data.Add(propertyNameFormat[2]);    //  ヘッダ名
                        }
                    }

                    doc.AddLine(data);
                }
                else
                {
                    return;
                }
            }

            // Rows are added after the header, or after the loaded content in append mode, and the
            // file is written only once all blocks are done.
            SaveToCsv(doc, propertyKeys, isUseUnitNumber);
            doc.Save(fileName, encoding);
        }

        public void SaveToCsv(CSVDocument doc, IList<string> propertyKeys
            , bool isUseUnitNumber)
        {
            // Blocks that are not pipe fabrication blocks contribute no rows.
            foreach (ChartCreateBlock block in this)
            {
                PipeFabricateChartCreateBlock pipeBlock
                    = block as PipeFabricateChartCreateBlock;

                if (pipeBlock != null)
                {
                    pipeBlock.SaveToCsv(doc, propertyKeys
                        , isUseUnitNumber);
                }
            }
        }
    }
}
