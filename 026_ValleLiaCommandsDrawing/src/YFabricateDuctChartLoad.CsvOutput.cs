/*
 * Produces a CSV of fabricated duct values keyed by the reserved words placed on a template
 * layout. CreateCsvKeywordList gathers the format strings of Text entities on the given layout
 * that match the reserved-word pattern. CreateCSV sorts them with FabricateDuctCsvComparer, writes
 * a header row from each word without its trailing "1" and leading asterisks, and then writes one
 * row per export value by resolving every word through ConvertReservedWord. The keyword list
 * passed to CreateCSV is rewritten in place. The file is saved as Shift_JIS or UTF-8 according to
 * isShiftJIS, and any exception makes the method return false.
 */
using ValleLia.Databases;
using ValleLia.Entities.General;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ValleLia.Commands.Drawing
{
    public partial class YFabricateDuctChartLoad
    {
        /// <summary>
        /// テンプレートレイアウトに「**」「***」で始まるテキストの一覧をキーワードリストに保存
        /// </summary>
        /// <returns></returns>
        private List<string> CreateCsvKeywordList(uint templateLayoutID)
        {
            // Keeps "**" or "***" words ending in a single "1" (not one after another digit, as
            // in "11") or in any non-digit, so only slot 1 or unnumbered cells become CSV columns.
            var regex = new Regex("^(\\*{2,3})([^*].*((?<![0-9])[1]|[^0-9]))$");
            var reservedWordList = new List<string>();
            // Only Text entities on the given layout are read. Duplicates are kept, so a word
            // placed twice produces two columns.
            foreach (Text text in this.get_Entities(typeof(Text)))
            {
                if (text.LayoutID != templateLayoutID)
                {
                    continue;
                }

                Match m = regex.Match(text.StringFormat);
                if (m.Success && m.Groups.Count >= 3)
                {
                    reservedWordList.Add(text.StringFormat);
                }
            }

            return reservedWordList;
        }

        private bool CreateCSV(string filePath, List<List<FabricateDuctExportValue>> entitiesBySameLayout, List<String> csvKeywordList)
        {
            // An empty or null path returns false before the sort, so the caller's list is left
            // untouched.
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            // The sort also reorders the caller's list in place, before the trailing "1" is
            // removed below.
            csvKeywordList.Sort(new FabricateDuctCsvComparer());

            try
            {
                CSVDocument csvDocument;
                csvDocument = new CSVDocument();

                // 1行目に文言を入力する。
                List<string> values = new List<string>();
                {
                    int i = 0;
                    while (i < csvKeywordList.Count)
                    {
                        // "**材料1" becomes the header "材料", and the key "**材料" is then used for
                        // unnumbered lookup.
                        var charVals = new char[] { '1' };
                        var tmpStr = csvKeywordList[i].TrimEnd(charVals); 

                        charVals = new char[] { '*' };
                        // TrimStart removes two or three leading asterisks alike, so "**材料" and
                        // "***材料" produce the same header text.
                        values.Add(tmpStr.TrimStart(charVals));

                        // The stored keyword keeps its asterisks, because the data rows below pass
                        // it to ConvertReservedWord.
                        csvKeywordList[i] = tmpStr;
                        ++i;
                    }
                    
                }

                csvDocument.AddLine(values);

                // 2行目以降に文言を入力する。
                foreach (var exportValues in entitiesBySameLayout)
                {
                    foreach (var exportValue in exportValues)
                    {
                        values = new List<string>();
                        // Header and data columns both follow the same sorted list, so each cell
                        // lines up with its header.
                        foreach (var keyword in csvKeywordList)
                        {
                            // Each cell is the keyword resolved for this export value with no
                            // opening plane.
                            string key = ConvertReservedWord(exportValue, keyword, "", YFabricateDuctOpeningPlanes.None);

                            // 変換できなかった文言
                            if (key == keyword)
                            {
                                key = "";
                            }

                            // The comparison uses the trimmed keyword, so both "**数量" and "**数量1"
                            // in the template reach this branch.
                            if(keyword == "**数量")
                            {
                                // This removes the "×" prefix that ConvertReservedWord adds to the
                                // count.
                                key = key.Substring(1);
                            }

                            values.Add(key);
                        }

                        csvDocument.AddLine(values);
                    }
                }

                Encoding encoding;
                // isShiftJIS picks the code page for the whole file. Otherwise UTF-8 is used.
                if (isShiftJIS)
                {
                    encoding = Encoding.GetEncoding("Shift_JIS");
                }
                else
                {
                    encoding = Encoding.UTF8;
                }

                csvDocument.Save(filePath, encoding);
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }
    }
}
