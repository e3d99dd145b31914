/*
 * Holds item data as a header-indexed CSV. "<ITEM_NAME>" and "<ITEM_ID>" rows are headers,
 * "<VALUE>" rows hold values, and "<BLCJ_LINK>" rows record link values for columns that have a
 * stem code. The tag is cell 0 of every line, so ExistsColumnHeader is set on construction.
 * CombineByStemCode merges columns that share a stem code into the first of them.
 * OverwriteHeaderByStemCode swaps names for codes and drops the code rows. Both read headers
 * through GetHeader, whose lists omit the tag cell.
 */
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public class PropertyCSVDocument : HeaderCSVDocument
    {
        public PropertyCSVDocument()
        {
            this.ExistsColumnHeader = true;
        }

        public void AddNameHeader(List<string> headerItems)
        {
            this.AddHeader("<ITEM_NAME>", headerItems);
        }

        public void AddStemCodeHeader(List<string> headerItems)
        {
            this.AddHeader("<ITEM_ID>", headerItems);
        }

        public List<string> GetNameHeader()
        {
            return GetHeader("<ITEM_NAME>");
        }

        public List<string> GetStemCodeHeader()
        {
            return GetHeader("<ITEM_ID>");
        }

        /// <summary>
        /// Scans every line and reads line[0], so each line needs at least one cell. Returns null
        /// rather than an empty list when no link row exists.
        /// </summary>
        public List<int> GetStemLinkIndexes()
        {
            var indexes = new List<int>();

            var i = 0;
            foreach (List<string> line in this)
            {
                var tagStr = "<BLCJ_LINK>";
                if (line[0] == tagStr)
                {
                    indexes.Add(i);
                }
                ++i;
            }
            return (indexes.Count > 0) ? indexes : null;
        }

        public void RemoveStemCodeHeader()
        {
            RemoveHeader("<ITEM_ID>");
        }

        public void AddContents(List<string> items)
        {
            List<string> contentsLine = new List<string>();
            contentsLine.Add("<VALUE>");
            contentsLine.AddRange(items);
            InsertLine(LineCount, contentsLine);
        }

        /// <summary>
        /// Writes one "&lt;BLCJ_LINK&gt;" row per call, keeping a value only where headerList has a
        /// non-empty code at the same position. headerList needs at least items.Count entries. A
        /// null headerList adds nothing.
        /// </summary>
        public void AddContentsStemLink(List<string> items, List<string> headerList)
        {
            if (headerList != null)
            {
                var stemLinkLine = new List<string>();
                stemLinkLine.Add("<BLCJ_LINK>");

                for (var j = 0; j < items.Count; ++j)
                {
                    if (string.IsNullOrEmpty(headerList[j]))
                    {
                        // 品種コードが無いので空欄
                        stemLinkLine.Add("");
                    }
                    else
                    {
                        // 品種コードがあるのでリンク情報を記録する
                        stemLinkLine.Add(items[j]);
                    }
                }
                InsertLine(LineCount, stemLinkLine);
            }
        }
        // 品種間の同名情報を一括で削除し、空の枠を埋める
        public void CombineByStemCode(bool ignoreNULLText)
        {
            var stemCodeHeaders = GetHeader("<ITEM_ID>");
            if (stemCodeHeaders != null)
            {
                var stemCodeNames = new Dictionary<string, int>();
                var combineStemCodes = new Dictionary<int, List<int>>();
                var removeItemList = new Int32Collection();
                // GetHeader drops the tag cell, so a header position plus startIndex gives the raw
                // cell index in each line.
                var startIndex = ExistsColumnHeader ? 1 : 0;

                // 最大列数=品種数で配列作成
                for (var index = 0; index < stemCodeHeaders.Count; ++index)
                {
                    var item = stemCodeHeaders[index];
                    if (!string.IsNullOrEmpty(item))
                    {
                        if (!stemCodeNames.ContainsKey(item))
                        {
                            stemCodeNames[item] = index + startIndex;
                        }
                        else
                        {
                            var beginIndex = stemCodeNames[item];
                            if (!combineStemCodes.ContainsKey(beginIndex))
                            {
                                combineStemCodes[beginIndex] = new List<int>();
                            }
                            combineStemCodes[beginIndex].Add(index + startIndex);
                            removeItemList.Add(index + startIndex);
                        }
                    }
                }

                if (removeItemList.Count > 0)
                {
                    // 不要な要素の削除
                    var removeNames = new StringCollection();
                    // Codes that never repeated are dropped, so the remaining values of
                    // stemCodeNames are exactly the keys of combineStemCodes that the fill loop
                    // looks up.
                    foreach (var name in stemCodeNames.Keys)
                    {
                        if (!combineStemCodes.ContainsKey(stemCodeNames[name]) &&
                            !removeNames.Contains(name))
                        {
                            removeNames.Add(name);
                        }
                    }
                    foreach (var name in removeNames)
                    {
                        stemCodeNames.Remove(name);
                    }

                    var removeIndex = new List<int>(removeItemList);
                    removeIndex.Sort();

                    for (var i = 0; i < this.LineCount; ++i)
                    {
                        var line = this[i];
                        foreach (var index in stemCodeNames.Values)
                        {
                            // An empty first cell takes the first non-empty duplicate, in the
                            // order the duplicates appeared. If every duplicate is empty, the last
                            // one is still copied when it is non-empty text such as "[NULL]".
                            if (IsEmptyText(line[index], ignoreNULLText))
                            {
                                string combineItem = null;
                                foreach (var stemIndex in combineStemCodes[index])
                                {
                                    combineItem = line[stemIndex];
                                    if (IsEmptyText(combineItem, ignoreNULLText))
                                    {
                                        // 空欄ならスルーする
                                        continue;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                if (!string.IsNullOrEmpty(combineItem))
                                {
                                    line[index] = combineItem;
                                }
                            }
                        }

                        // 不要なインデックスを削除する
                        for (int index = removeIndex.Count - 1; index >= 0; --index)
                        {
                            var removeIndice = removeIndex[index];
                            if (removeIndice < line.Count)
                            {
                                line.RemoveAt(removeIndice);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each name with a non-empty stem code at the same position takes that code. The
        /// "&lt;ITEM_ID&gt;" rows are then removed, and the names are written back over every
        /// "&lt;ITEM_NAME&gt;" row. Both lists are fetched first because GetHeader returns copies.
        /// OverwriteHeader puts the tag back in cell 0. Nothing changes unless both headers exist.
        /// </summary>
        public void OverwriteHeaderByStemCode()
        {
            var headerNames = GetHeader("<ITEM_NAME>");
            var stemCodeHeaders = GetHeader("<ITEM_ID>");
            if (headerNames != null && stemCodeHeaders != null)
            {
                var maxCount = System.Math.Min(headerNames.Count, stemCodeHeaders.Count);

                for (var index = 0; index < maxCount; ++index)
                {
                    var item = stemCodeHeaders[index];
                    if (!string.IsNullOrEmpty(item))
                    {
                        headerNames[index] = item;
                    }
                }
                RemoveHeader("<ITEM_ID>");

                OverwriteHeader("<ITEM_NAME>", headerNames);
            }
        }

        /// <summary>
        /// Header tags go through AddHeader so they are recorded as header rows. Value and link
        /// lines are only appended. Any other first cell returns false.
        /// </summary>
        public bool TryLoad(List<string> line)
        {
            var head = line[0];
            if (head == "<ITEM_NAME>" || head == "<ITEM_ID>")
            {
                AddHeader(line);
                return true;
            }
            if (head == "<VALUE>")
            {
                InsertLine(LineCount, line);
                return true;
            }
            if (head == "<BLCJ_LINK>")
            {
                InsertLine(LineCount, line);
                return true;
            }
            return false;
        }

        public override void Copy(CSVDocument source)
        {
            base.Copy(source);
        }

        public new PropertyCSVDocument Clone()
        {
            var doc = new PropertyCSVDocument();
            doc.Copy(this);
            return doc;
        }

        /// <summary>
        /// With ignoreNULLText, the literal "[NULL]" counts as empty as well as null and "".
        /// </summary>
        private bool IsEmptyText(string text, bool ignoreNULLText)
        {
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            if (ignoreNULLText)
            {
                return text == "[NULL]";
            }
            return false;
        }
    }
}
