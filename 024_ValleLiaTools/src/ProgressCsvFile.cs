/*
 * Reads a CSV of progress records into a list sorted by Guid and then by work order, and writes
 * that list back as a wide table with one row per Guid. Load skips the header line and any line
 * whose field count differs from ColumnPerLine. Save depends on that sort, because it merges only
 * adjacent records that share a Guid. GetWorkList builds the distinct, ordered work columns for
 * the header, using the ordering and equality defined by ProgressData and WorkData.
 */
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public class ProgressCsvFile
    {
        /// <summary>
        /// Lines must have exactly this many fields. The index fields below are zero-based
        /// positions into a line, so positions 0, 4, 9 and 10 are never read.
        /// </summary>
        public int ColumnPerLine = 11;
        
        public int WorkNameColumn = 1;
        public int WorkOrderColumn = 2;
        public int ProgressColumn = 3;
        public int UserNameColumn = 5;
        public int DateTimeColumn = 6;
        public int BimXdGuidColumn = 7;
        public int GuidColumn = 8;

        private List<ProgressData> progressDataList;

        public ProgressCsvFile()
        {
            this.progressDataList = new List<ProgressData>();
        }


        /// <summary>
        /// ファイルを読み込みます。
        /// </summary>
        public bool Load(string fileName)
        {
            ProgressData progressData;
            CSVDocument doc = new CSVDocument();
            doc.Load(fileName, false, System.Text.Encoding.UTF8);

            // An empty file returns false and leaves the list as it was. Records from a successful
            // call are appended to any already loaded, not swapped in.
            if (doc.LineCount == 0)
            {
                return false;
            }

            // 一行目のヘッダは読み込まない
            for (int i = 1; i < doc.LineCount; i++)
            {
                List<string> values = doc[i];

                // A line with, say, 10 fields instead of 11 is skipped without notice, so short or
                // malformed lines never reach the indexing below.
                if (values.Count != this.ColumnPerLine)
                {
                    continue;
                }

                progressData = new ProgressData();
                progressData.Work.Name = values[WorkNameColumn];
                progressData.Work.Order = ValleLia.Math.StringConvert.ToInt32(values[WorkOrderColumn]);
                progressData.Progress = values[ProgressColumn];
                progressData.UserName = values[UserNameColumn];
                progressData.DateTime = values[DateTimeColumn];
                progressData.BimXdGuid = values[BimXdGuidColumn];
                progressData.Guid = values[GuidColumn];

                this.progressDataList.Add(progressData);
            }

            // Sorts with ProgressData.CompareTo, so records group by Guid and are ordered by
            // Work.Order inside each group, which is what Save's row merging needs.
            this.progressDataList.Sort();

            return true;
        }


        /// <summary>
        /// 新規ファイルを作ることを想定して作成しているので、
        /// 既存のファイルは上書きされるので注意。
        /// </summary>
        public bool Save(string fileName)
        {
            // Returns false without creating or touching the file when nothing is loaded.
            if (this.progressDataList.Count == 0)
            {
                return false;
            }
            
            CSVDocument doc = new CSVDocument();

            List<string> title = new List<string>();
            title.Add("GUID");
            // Each distinct work adds three columns in ascending Order, and the BIMXD uid column
            // comes last.
            foreach (ProgressData.WorkData workData in this.GetWorkList())
            {
                title.Add(workData.Name + "(進捗)");
                title.Add(workData.Name + "(ユーザー)");
                title.Add(workData.Name + "(日時)");
            }
            title.Add("BIMXD uid");
            doc.InsertLine(doc.LineCount, title);

            List<string> text = new List<string>();

            foreach (ProgressData progressData in this.progressDataList)
            {
                // A change of Guid between neighbouring records closes the current row and starts
                // a new one.
                if (text.Count > 0
                    && text[0] != progressData.Guid
                    )
                {
                    doc.InsertLine(doc.LineCount, text);
                    text = new List<string>();
                }

                // 単独行一つのみの場合
                if (text.Count == 0)
                {
                    // The row's BimXdGuid comes from the first record of its Guid group.
                    text.Add(progressData.Guid);
                    text.Add(progressData.BimXdGuid);
                }

                // Inserting at Count - 1 keeps BimXdGuid as the last cell: [G, B] becomes [G, P,
                // B], then [G, P, U, B], then [G, P, U, D, B].
                text.Insert(text.Count - 1, progressData.Progress);
                text.Insert(text.Count - 1, progressData.UserName);
                text.Insert(text.Count - 1, progressData.DateTime);
            }

            // Writes the final row. The list is non-empty here, so this row always holds at least
            // one record.
            doc.InsertLine(doc.LineCount, text);


            doc.Save(fileName, System.Text.Encoding.UTF8);
            return true;
        }

        /// <summary>
        /// Contains uses WorkData.Equals, so two works with the same Name but different Order both
        /// become columns.
        /// </summary>
        private List<ProgressData.WorkData> GetWorkList()
        {
            List<ProgressData.WorkData> list = new List<ProgressData.WorkData>();

            foreach (ProgressData progressData in this.progressDataList)
            {
                if (list.Contains(progressData.Work) == false)
                {
                    list.Add(progressData.Work);
                }
            }

            list.Sort();
            return list;
        }


        #region ProgressData

        public class ProgressData : System.IComparable
        {
            public ProgressData()
            {
                this.Work = new WorkData();
            }

            public WorkData Work;
            public string Progress;
            public string UserName;
            public string DateTime;
            public string BimXdGuid;
            public string Guid;

            /// <summary>
            /// Any object that is not a ProgressData compares as -1. Equal Guids fall back to
            /// comparing Work by Order.
            /// </summary>
            public virtual int CompareTo(object obj)
            {
                ProgressData compare = obj as ProgressData;

                if (compare == null)
                {
                    return -1;
                }

                if (this.Guid == compare.Guid)
                {
                    return this.Work.CompareTo(compare.Work);
                }

                return this.Guid.CompareTo(compare.Guid);
            }


            #region WorkData

            public class WorkData : System.IComparable
            {
                public string Name;
                public int Order;

                public virtual int CompareTo(object obj)
                {
                    WorkData compare = obj as WorkData;

                    if (compare == null)
                    {
                        return -1;
                    }

                    // Only Order decides the sort order, while Equals also checks Name.
                    return this.Order.CompareTo(compare.Order);
                }

                /// <summary>
                /// Two works are equal only when both Name and Order match. GetWorkList relies on
                /// this through List.Contains.
                /// </summary>
                public override bool Equals(object obj)
                {
                    WorkData compare = obj as WorkData;

                    if (compare == null)
                    {
                        return false;
                    }

                    if (this.Name != compare.Name)
                    {
                        return false;
                    }

                    return this.Order == compare.Order;
                }

            }
        #endregion
        }
        #endregion
    }
}
