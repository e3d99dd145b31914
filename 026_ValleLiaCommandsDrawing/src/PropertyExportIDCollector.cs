/*
 * Scans every entity of every database in nested parallel loops and groups the distinct property
 * IDs that are in use, text-linked and in a chosen category under their (category, name) pair. Run
 * must finish before the indexer or Contains is read. Run brackets the work with progress-bar and
 * parallel-mode start and end calls, and the progress bar is updated once per property read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Threading.Tasks;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    public class PropertyExportIDCollector
    {
        public PropertyExportIDCollector()
        {
            _dict = new ConcurrentDictionary<(string, string), System.Collections.Specialized.StringCollection>();
        }

        public System.Collections.Specialized.StringCollection this[string categoryName, string propertyName]
        {
            get
            {
                var key = (categoryName, propertyName);
                // An unknown pair gives null, not an empty collection.
                return _dict.ContainsKey(key) ? _dict[key] : null;
            }
        }
        public void Run(DbEntitiesDictionary dbEntitiesDict, ValleLia.Tools.StringCollection categories )
        {
            Application.ProgressBar.Start();
            _categories = categories;
            ParallelProcessing.Start();
            Application.PropertyInfos.BeginParallel();
            // The counters are reset on each run, but _dict is not cleared, so a second Run adds
            // to the earlier results.
            _wholeCount = 0;
            _progressCount = 0;
            Parallel.ForEach(dbEntitiesDict.Values, ParallelForEach);

            Application.PropertyInfos.EndParallel();
            ParallelProcessing.End();
            Application.ProgressBar.End();
        }

        private void ParallelForEach(DbEntities entities)
        {
            Parallel.ForEach(entities.Values, AsyncGetPropertyIDs);
        }

        private void AsyncGetPropertyIDs(DbEntity dbEntity)
        {
            var arg = new GetPropertyIDsArg { IgnoreNonAggregate = true };
            var ids = dbEntity.GetPropertyIDs(arg);
            // Entities add their counts while others are already counting, so the total grows as
            // the scan goes on. For example, 30 done of 120 known shows 25, and the bar can drop
            // back when more entities report.
            System.Threading.Interlocked.Add(ref _wholeCount, ids.Count);

            foreach( string id in ids )
            {
                if (dbEntity.GetPropertyState(id) != DbEntity.PropertyState.UNUSED)
                {
                    var info = Application.PropertyInfos.GetInfo(id);
                    if (info != null && info.TextLink && _categories.Contains(info.Category))
                    {
                        var key = (info.Category, info.Name); // KeyValue
                        // GetOrAdd may build a collection that is discarded when another thread
                        // adds the key first. The lock makes the check and the add one step, so
                        // each ID is stored only once.
                        var collection = _dict.GetOrAdd(key, new System.Collections.Specialized.StringCollection()); // category/Name で得られる Id一覧
                        lock (collection.SyncRoot)
                        {
                            if (!collection.Contains(info.ID))
                            {
                                collection.Add(info.ID);
                            }
                        }
                    }
                }
                System.Threading.Interlocked.Increment(ref _progressCount);
                var whole = _wholeCount;
                if (whole > 0)
                {
                    ProgressBar.SetForParallel(_progressCount * 100 / whole);
                }
            }
        }

        public bool Contains(string categoryName, string propertyName)
        {
            var key = (categoryName, propertyName);
            return _dict.ContainsKey(key);
        }

        #region F I E L D S
        private ConcurrentDictionary<(string, string), System.Collections.Specialized.StringCollection> _dict;
        private ValleLia.Tools.StringCollection _categories = null;
        private int _wholeCount;
        private int _progressCount;
        #endregion
    }
}
