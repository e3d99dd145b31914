/*
 * Gathers a few distinct sample values for each requested property ID from database entities,
 * reading the entities in parallel. Initialize must run first: it maps each requested ID to the
 * group of related IDs returned by GetSameIDs, and it builds a reverse map from each related ID
 * back to the requested IDs. AsyncCollect starts a task that walks the entities with
 * Parallel.ForEach, and each non-empty property text is stored under every requested ID linked to
 * that property. When a requested ID holds MaxCount distinct values, its related IDs are marked
 * complete and are skipped afterwards. Wait blocks until every started task finishes and then ends
 * parallel mode in PropertyInfos.
 */
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Db = ValleLia.Databases;
using System.Threading.Tasks;

namespace ValleLia.Commands
{

    /// <summary>
    /// プロパティ値を収集するクラス
    /// </summary>
    internal class PropertyValueCollector
    {
        /// <summary>
        /// 標準化されたIDごとに集める値の最大数
        /// </summary>
        private const int MaxCount = 3;

        /// <summary>
        /// 標準化されたID、標準化されたID一覧判定
        /// </summary>
        private Dictionary<string, StringCollection> sameIDDict;
        /// <summary>
        /// Reverse of sameIDDict: if requested IDs A and B both list related ID X, this map holds X
        /// -&gt; [A, B], so a single value read from X counts toward both.
        /// </summary>
        private Dictionary<string, StringCollection> sameIDReverseDict;

        /// <summary>
        /// 実行中の処理の一覧。
        /// </summary>
        private List<Task> taskList;

        /// <summary>
        /// 標準化されたプロパティIDと集めた値が入ったコレクション。
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentStringCollection> propertyValueDict;

        /// <summary>
        /// ここに入っているプロパティIDと対応する標準化されたIDには、
        /// 集計する必要がないので、他プロパティの値の集計処理では無視される。
        /// </summary>
        private ConcurrentStringCollection completePropertyIDs;

        public PropertyValueCollector()
        {
            this.sameIDDict = new Dictionary<string, StringCollection>();
            this.sameIDReverseDict = new Dictionary<string, StringCollection>();
            this.taskList = new List<Task>();
            this.propertyValueDict = new ConcurrentDictionary<string, ConcurrentStringCollection>();
            this.completePropertyIDs = new ConcurrentStringCollection();
        }

        /// <summary>
        /// Excelシートの値が多い可能性があるPropertyIDを集計により絞り込む処理で使用する情報を
        /// 初期化します。
        /// </summary>
        /// <param name="command">コマンドのインスタンス</param>
        /// <param name="propertyIDs">集計により絞り込む対象のPropertyIDの配列</param>
        public void Initialize(Command command, StringCollection propertyIDs)
        {
            // Resets all state so the instance can be reused; clearing taskList drops references
            // to any running tasks without waiting for them.
            this.sameIDDict.Clear();
            this.sameIDReverseDict.Clear();
            this.taskList.Clear();
            this.propertyValueDict.Clear();
            this.completePropertyIDs.Clear();

            foreach (string id in propertyIDs)
            {
                string sysProperty = command.GetDataLinkPropertyIDCommonKey(id);
                System.Collections.Specialized.StringCollection connectedIDs = Application.PropertyInfos.GetSameIDs(sysProperty);

                // Assigning through the indexer means a repeated ID in propertyIDs replaces its
                // group, while its reverse entries gain the same ID twice; the duplicate stores do
                // no harm because the value collection keeps only distinct strings.
                this.sameIDDict[id] = new StringCollection();
                this.sameIDDict[id].AddRange(connectedIDs);
                foreach (string connectedID in connectedIDs)
                {
                    if (!this.sameIDReverseDict.ContainsKey(connectedID))
                    {
                        this.sameIDReverseDict[connectedID] = new StringCollection();
                    }
                    this.sameIDReverseDict[connectedID].Add(id);
                }
            }

            GC.KeepAlive(this);
        }
        public void AsyncCollect(IEnumerable<Db.DbEntity> entities)
        {
            // BeginParallel is called on every AsyncCollect, and Wait calls EndParallel once for
            // all tasks started since the last Wait.
            Application.PropertyInfos.BeginParallel();
            // The entities are passed as the task's state object and enumerated on the worker
            // thread, so the sequence must stay valid until Wait returns.
            Task task = Task.Factory.StartNew(ParallelForEach, entities);
            this.taskList.Add(task);
            GC.KeepAlive(this);
        }

        public void Wait()
        {
            // If any task faulted, WaitAll throws an AggregateException, and the two lines after
            // it do not run.
            Task.WaitAll(this.taskList.ToArray());
            this.taskList.Clear();
            Application.PropertyInfos.EndParallel();
            GC.KeepAlive(this);
        }

        private void ParallelForEach(object arg)
        {
            // Any other kind of argument makes the task finish without doing anything.
            var entities = arg as IEnumerable<DbEntity>;
            if (entities != null)
            {
                Parallel.ForEach(entities, this.AsyncGetPropertyValue);
                GC.KeepAlive(this);
            }
        }

        private void AsyncGetPropertyValue(Db.DbEntity dbEntity)
        {
            // OfType drops entries that are not strings, the HashSet removes duplicates, and the
            // intersection keeps only IDs that some requested ID is linked to.
            var propertyIDs = new HashSet<string>(dbEntity.GetPropertyIDs().OfType<string>());
            propertyIDs.IntersectWith(this.sameIDReverseDict.Keys);

            foreach (string id in propertyIDs)
            {
                // すでに集計されたプロパティの場合はスキップ。
                if (this.completePropertyIDs.Contains(id))
                {
                    continue;
                }

                // Properties whose state is None are skipped, as are those with null or empty text
                // just below.
                if (dbEntity.GetPropertyState(id) == DbEntity.PropertyState.None)
                {
                    continue;
                }

                string propertyValue = dbEntity.GetPropertyText(id);
                if (string.IsNullOrEmpty(propertyValue))
                {
                    continue;
                }

                foreach (string targetID in this.sameIDReverseDict[id])
                {
                    StockPropertyValue(targetID, propertyValue);
                }
            }

            GC.KeepAlive(this);
        }

        private void StockPropertyValue(string propertyID, string value)
        {
            // A new collection is built on every call even when the key already exists, and
            // GetOrAdd discards it in that case.
            ConcurrentStringCollection collection = this.propertyValueDict.GetOrAdd(propertyID, new ConcurrentStringCollection());
            collection.Add(value);
            // Count counts distinct values: storing "A", "A" and then "B" gives 2, so a third
            // different value is needed to reach MaxCount.
            if (collection.Count >= MaxCount)
            {
                // Marks every related ID of this requested ID complete, which also stops values
                // from those IDs reaching any other requested ID that shares them.
                foreach (string id in this.sameIDDict[propertyID])
                {
                    this.completePropertyIDs.Add(id);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンカレント用のコレクションは実装が存在しないので準備。
        /// Add、Containsだけで充分。
        /// </summary>
        private class ConcurrentStringCollection : IEnumerable
        {
            /// <summary>
            /// Values are stored as keys, so adding a duplicate is ignored and Count is the number
            /// of distinct strings; the dictionary's values are never read.
            /// </summary>
            private ConcurrentDictionary<string, string> dict;

            public ConcurrentStringCollection()
            {
                this.dict = new ConcurrentDictionary<string, string>();
            }

            public int Count
            {
                get
                {
                    int count = this.dict.Count;
                    GC.KeepAlive(this);
                    return count;
                }
            }

            public void Clear()
            {
                this.dict.Clear();
                GC.KeepAlive(this);
            }

            public bool Contains(string value)
            {
                bool result = this.dict.ContainsKey(value);
                GC.KeepAlive(this);
                return result;
            }

            public void Add(string value)
            {
                // TryAdd returns false for a value that is already present, and that result is
                // ignored.
                this.dict.TryAdd(value, value);
                GC.KeepAlive(this);
            }


            public virtual IEnumerator GetEnumerator()
            {
                // Enumerates the key snapshot of the dictionary, whose order is not specified.
                IEnumerator results = this.dict.Keys.GetEnumerator();
                GC.KeepAlive(this);
                return results;
            }
        }
    }
}
