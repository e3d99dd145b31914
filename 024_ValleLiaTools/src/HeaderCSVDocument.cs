/*
 * Keeps CSV lines plus a map from each header key to the line indexes of the header rows added
 * under that key, with the key written as the first cell of each such row. Content reading, header
 * lookup and column counting all go through that map: the indexer skips HeaderRowCount lines,
 * HeaderColumnCount measures the header rows, and GetHeader pads the first row for a key to that
 * width. ExistsColumnHeader decides whether the first cell of each line is a label to skip. Copy
 * and Clone carry both the lines and the map.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public class HeaderCSVDocument : CSVDocument
    {
        /// <summary>
        /// When true, cell 0 of every line is a row label, so column numbers given by callers start
        /// at cell 1.
        /// </summary>
        public bool ExistsColumnHeader;

        /// <summary>
        /// Key to the LineCount values taken just before each header row for that key was inserted;
        /// a key can hold several rows.
        /// </summary>
        private Dictionary<string, UInt32Collection> headerDict;

        public HeaderCSVDocument()
        {
            ExistsColumnHeader = false;
            headerDict = new Dictionary<string, UInt32Collection>();
        }

        [System.Runtime.CompilerServices.IndexerName("Content")]
        public string this[int row, int column]
        {
            get
            {
                // ヘッダ行はスキップする
                row += HeaderRowCount;
                if (row < LineCount)
                {
                    var line = this[row];
                    var placeColumn = column + 1;
                    if (placeColumn < line.Count)
                    {
                        // 列ヘッダーを考慮する場合は、+1 する
                        var addHeaderColumn = ExistsColumnHeader ? placeColumn : column;
                        return line[addHeaderColumn];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Column counts from the first item GetHeader returns, which is already past the key cell.
        /// That list is padded to at least HeaderColumnCount items, so any column below
        /// HeaderColumnCount can be read. Returns null for an unknown key.
        /// </summary>
        public string get_Header(string key, int column)
        {
            var header = GetHeader(key);
            if (header != null)
            {
                // 列ヘッダーは GetHeader で既に除かれているので、+1 しない
                var addHeaderColumn = column;
                return header[addHeaderColumn];
            }
            return null;
        }

        // ヘッダ行に会った場合はスキップ扱いにした行数
        public int HeaderRowCount
        {
            // Counts every recorded header row, including several rows under one key.
            get
            {
                var total = 0;
                foreach (var b in headerDict.Values)
                {
                    total += b.Count;
                }
                return total;
            }
        }

        // 列ヘッダも含んだ列数
        public int HeaderColumnCount
        {
            // Takes the widest header row after trimming trailing empty cells, less one for the
            // label cell when ExistsColumnHeader. Example: "<ITEM_NAME>,a,b,," trims to 3 cells
            // and gives 2. Stored indexes at or past LineCount are skipped.
            get
            {
                var max = 0;
                foreach (var indexes in headerDict.Values)
                {
                    foreach (var index in indexes)
                    {
                        if (index < LineCount)
                        {
                            var list = RemoveLastEmptyItems(this[(int)index]);

                            var addHeaderColumn = ExistsColumnHeader ? list.Count - 1 : list.Count;
                            max = System.Math.Max(max, addHeaderColumn);
                        }
                    }
                }
                return max;
            }
        }

        /// <summary>
        /// Also sets ExistsColumnHeader back to false, including in subclasses that set it to true
        /// in their constructors.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            headerDict.Clear();
            this.ExistsColumnHeader = false;
        }

        /// <summary>
        /// Inserts the header row at the end as [key, items…]. Its index is recorded as the
        /// LineCount taken before the insert, which is the new row's position.
        /// </summary>
        public void AddHeader(string key, List<string> line)
        {
            if (!headerDict.ContainsKey(key))
            {
                headerDict[key] = new UInt32Collection();
            }
            // 最後に行追加した際にLineCount を得れば、追加した行を調べることが出来る
            headerDict[key].Add((uint)LineCount);

            List<string> headerLine = new List<string>();
            headerLine.Add(key);
            headerLine.AddRange(line);
            InsertLine(LineCount, headerLine);
        }

        /// <summary>
        /// The first item is the key and the rest are the cells, which is the shape TryLoad passes
        /// in. An empty list adds nothing.
        /// </summary>
        public void AddHeader(List<string> line)
        {
            if (line.Count > 0)
            {
                var count = line.Count - 1;
                AddHeader(line[0], line.GetRange(1, count));
            }
        }

        /// <summary>
        /// Uses the lowest index stored for the key. The list is a copy, so changing it leaves the
        /// document alone. Short rows are padded with "" so callers can index up to
        /// HeaderColumnCount. Example with a label cell: "&lt;ITEM_ID&gt;,A" when HeaderColumnCount
        /// is 3 becomes ["A","",""]. Returns null if the key is unknown or its row index is past
        /// LineCount.
        /// </summary>
        public List<string> GetHeader(string key)
        {
            if (headerDict.ContainsKey(key))
            {
                var indexes = new List<uint>(headerDict[key]);
                indexes.Sort();

                // ヘッダ行は、1つだけを構成要素に使用している
                var firstIndex = indexes[0];
                if (firstIndex < LineCount)
                {
                    var headerLine = new List<string>(this[(int)firstIndex]);
                    if (ExistsColumnHeader)
                    {
                        // 列ヘッダーを含んでいる場合は、スキップする
                        var count = headerLine.Count;
                        if (count < HeaderColumnCount + 1)
                        {
                            for (var i = count; i < HeaderColumnCount + 1; i++)
                            {
                                headerLine.Add("");
                            }
                        }
                        return headerLine.GetRange(1, HeaderColumnCount);
                    }
                    else
                    {
                        // 列ヘッダーを含んでいない場合はそのまま返す
                        var count = headerLine.Count;
                        if (count < HeaderColumnCount)
                        {
                            for (var i = count; i < HeaderColumnCount; i++)
                            {
                                headerLine.Add("");
                            }
                        }
                        return headerLine;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the cells of every row stored for the key in place, keeping their positions.
        /// The key is put back as cell 0 only when ExistsColumnHeader, so callers pass a list
        /// without the key, like the one GetHeader returns. An unknown key changes nothing.
        /// </summary>
        public void OverwriteHeader(string key, List<string> line)
        {
            if (headerDict.ContainsKey(key))
            {
                List<string> headerLine = new List<string>();

                if (ExistsColumnHeader)
                {
                    headerLine.Add(key);
                }
                headerLine.AddRange(line);

                // 磨いてからindexを安全に確保している
                var indexes = new List<uint>(headerDict[key]);

                foreach (var index in indexes)
                {
                    this[(int)index].Clear();
                    this[(int)index].AddRange(headerLine);
                }
            }
        }

        public void RemoveHeader(string key)
        {
            if (headerDict.ContainsKey(key))
            {
                // Sorting and deleting from the highest index down keeps the lower indexes valid
                // while rows are removed.
                var indexes = new List<uint>(headerDict[key]);
                indexes.Sort();

                // 後ろからやる必要がある
                for (var i = indexes.Count - 1; i >= 0; --i)
                {
                    RemoveRangeLines((int)indexes[i], 1);
                }
                headerDict.Remove(key);
            }
        }

        /// <summary>
        /// Works on a copy, so this document keeps its label cells.
        /// </summary>
        public CSVDocument GetRemovedColumnHeaderCSV()
        {
            var removedDoc = new HeaderCSVDocument();
            removedDoc.Copy(this);
            removedDoc.RemoveColumnHeaders();
            return removedDoc;
        }

        // 列ヘッダーを削除する
        public void RemoveColumnHeaders()
        {
            // Drops cell 0 of every non-empty line, header rows included. ExistsColumnHeader and
            // the header map stay as they were.
            if (ExistsColumnHeader)
            {
                foreach (List<string> list in this)
                {
                    if (list.Count > 0)
                    {
                        list.RemoveAt(0);
                    }
                }
            }
        }

        public override void Copy(CSVDocument source)
        {
            base.Copy(source);
            // A source that is not a HeaderCSVDocument gives only the base lines. The header map
            // is cleared and refilled only for a HeaderCSVDocument source, with each index list
            // cloned.
            if (source is HeaderCSVDocument srcHeaderCSVDocument)
            {
                this.ExistsColumnHeader = srcHeaderCSVDocument.ExistsColumnHeader;
                this.headerDict.Clear();
                foreach (var key in srcHeaderCSVDocument.headerDict.Keys)
                {
                    this.headerDict[key] = srcHeaderCSVDocument.headerDict[key].Clone();
                }
            }
        }

        /// <summary>
        /// Always builds a plain HeaderCSVDocument; subclasses hide this with their own Clone to
        /// keep their type.
        /// </summary>
        public HeaderCSVDocument Clone()
        {
            var doc = new HeaderCSVDocument();
            doc.Copy(this);
            return doc;
        }

        // 空文字列になっているアイテムを削除する
        private List<string> RemoveLastEmptyItems(List<string> list)
        {
            // リストの中身を変更するのは危険なので、変更しないようにする。
            var resultList = new List<string>(list);
            var deleteItemCount = 0;
            for (var i = resultList.Count - 1; i >= 0; --i)
            {
                if (string.IsNullOrEmpty(resultList[i]))
                {
                    ++deleteItemCount;
                }
                else
                {
                    break;
                }
            }
            if (deleteItemCount > 0)
            {
                return resultList.GetRange(0, resultList.Count - deleteItemCount);
            }
            return resultList;
        }
    }
}
