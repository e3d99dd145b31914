/*
 * Splits export values into the sets that will share one chart layout, then counts identical
 * entries inside each set. SortEntitiesBySameLayout builds a key for each value from its system
 * name plus the value of each keyword placeholder found among the document's Text entities. Values
 * with equal keys land in one inner list, and the lists appear in first-seen order.
 * UnionSameViewportTableText then collapses equal entries in each list and stores how many there
 * were under "**数量", which ConvertReservedWord later prints in the chart table.
 */
using ValleLia.Databases;
using ValleLia.Entities.General;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ValleLia.Commands.Drawing
{
    public partial class YFabricateDuctChartLoad
    {
        /// <summary>
        /// 系統名とテンプレートのキーワードの値が同じデータをリストへまとめる
        /// </summary>
        /// <param name="fabricateDuctExportValueList"></param>
        /// <returns></returns>
        private List<List<FabricateDuctExportValue>> SortEntitiesBySameLayout(List<FabricateDuctExportValue> fabricateDuctExportValueList)
        {
            // The result list and sortKeyList grow together, so index i in one matches index i in
            // the other.
            var sortedFabricateDuctExportValues = new List<List<FabricateDuctExportValue>>();

            // If the document has no Text entity at all, an empty result is returned and OnStart
            // builds no layout.
            DbEntities findTextList = FindEntities(typeof (Text));
            if (findTextList.Count == 0)
            {
                return sortedFabricateDuctExportValues;
            }

            // The pattern accepts text that starts with exactly two asterisks, then a
            // non-asterisk, and ends in a non-digit. "**材料" matches, while "***名前" and the
            // numbered "**材料1" do not.
            var regex = new Regex("^\\*\\*[^*].*[^0-9]$");
            var keywordList = new List<string>();
            foreach (DbEntity entity in findTextList)
            {
                var text = entity as Text;
                if (text == null)
                {
                    continue;
                }
                if (!regex.Match(text.StringFormat).Success)
                {
                    continue;
                }

                var key = text.StringFormat;
                // Bracketed keywords such as "**[...]" keep their asterisks. Other keywords lose
                // every "**", so "**材料" becomes "材料".
                if (!key.StartsWith("**["))
                {
                    key = key.Replace("**", "");
                }
                keywordList.Add(key);
            }

            var sortKeyList = new List<FabricateDuctExportValueSortKey>();
            foreach (var info in fabricateDuctExportValueList)
            {
                var sortKey = new FabricateDuctExportValueSortKey();
                // The system name is always the first part of the key. The indexer is used without
                // a check, so every value needs a "系統名" entry.
                sortKey.Add(info.YSystematics["系統名"]);

                foreach (var keyword in keywordList)
                {
                    // A keyword can add a Methods key, a Properties value, both or neither. Two
                    // values therefore match only when the same keywords contribute the same
                    // strings in the same order.
                    if (info.Methods.ContainsKey(keyword))
                    {
                        KeyValuePair<String, String> method = info.Methods[keyword];
                        sortKey.Add(method.Key);
                    }
                    //その項目は省略の可能性がある。
                    if (info.Properties.ContainsKey(keyword))
                    {
                        sortKey.Add(info.Properties[keyword]);
                    }
                }

                // IndexOf finds an existing key through FabricateDuctExportValueSortKey's
                // equality. A key not seen before opens a new inner list at the matching index.
                int index = sortKeyList.IndexOf(sortKey);
                if (index == -1)
                {
                    sortKeyList.Add(sortKey);
                    sortedFabricateDuctExportValues.Add(new List<FabricateDuctExportValue>());
                    index = sortKeyList.Count - 1;
                }

                sortedFabricateDuctExportValues[index].Add(info);
            }

            return sortedFabricateDuctExportValues;
        }

        /// <summary>
        /// 同じ内容で重複している登録を削除してビューポートテーブルの数量へ代入
        /// </summary>
        /// <param name="exportValues">同じレイアウトへ入る値の一覧</param>
        /// <returns></returns>
        private List<List<FabricateDuctExportValue>> UnionSameViewportTableText(List<List<FabricateDuctExportValue>> exportValues)
        {
            // The inner lists are changed in place, and the same outer list is returned.
            foreach (var exportValueList in exportValues)
            {
                for (int i = 0; i < exportValueList.Count; )
                {
                    var exportValue = exportValueList[i];
                    int count = 1;
                    // Each later entry that Equals exportValue is removed and counted. The skip--
                    // followed by skip++ leaves skip on the same index, so the entry that shifts
                    // into the removed slot is also checked. For example, [A, B, A, A] becomes [A,
                    // B], with A counted 3 and B counted 1.
                    for (int skip = i + 1; skip < exportValueList.Count; )
                    {
                        if (exportValue.Equals(exportValueList[skip]))
                        {
                            //削除したので、位置を一つ戻す
                            count++;
                            exportValueList.RemoveAt(skip);
                            skip--;
                        }
                        skip++;
                    }

                    var temp = count;
                    var property = "**数量";
                    // The count is stored on the kept entry under the "**数量" property.
                    // ConvertReservedWord prints it as "×" followed by the count.
                    exportValue.Properties[property] = temp.ToString();
                    i++;
                }
            }

            return exportValues;
        }
    }
}
