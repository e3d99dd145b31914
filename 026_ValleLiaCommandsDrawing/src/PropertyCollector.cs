/*
 * Gathers, on background tasks, the IDs of text-linked properties that entities actually carry.
 * AsyncGetEntitiesPropertyIDs opens a parallel section on Application.PropertyInfos and starts a
 * task that walks the enumerator with Parallel.ForEach. Wait joins the started tasks, clears the
 * list and closes that section, and only then does GetPropertyIDs return the collected IDs.
 * EntityTypes must be set before starting, because every entity is checked against it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Tools;
using System.Collections.Specialized;
using ValleLia.Entities;

namespace ValleLia.Commands.Drawing
{
    internal class PropertyCollector
    {
        #region Private Fields

        /// <summary>
        /// Entity types to collect from; entities whose EntityType is not in this collection are
        /// skipped.
        /// </summary>
        public ValleLia.Tools.StringCollection EntityTypes;

        /// <summary>
        /// Keyed by (category, name), so two IDs that share both count once; the value is the first
        /// ID that was added.
        /// </summary>
        private ConcurrentDictionary<Tuple<string, string>, string> propertyDict;

        /// <summary>
        /// IDs in the order their dictionary entry was won; under Parallel.ForEach that order can
        /// differ between runs.
        /// </summary>
        private ConcurrentQueue<String> propertyQueue;
        private System.Collections.Specialized.StringCollection exceptCategories;
        private List<Task> taskList;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public PropertyCollector() {
            this.propertyDict = new ConcurrentDictionary<Tuple<string, string>, string>();
            this.propertyQueue = new ConcurrentQueue<string>();
            this.taskList = new List<Task>();
            // e and exceptCategories are the same collection, so removing these two categories
            // here lets their properties be collected.
            var e = PropertyExportPropertyInfo.GetExceptCategoryNames(Application.Info.AcademicOption, Application.Info.DordeNoAddin);
            exceptCategories = e;
            e.Remove(@"親の盤情報 (2次側)");
            this.exceptCategories.Remove(@"盤情報 (1次側)");
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// プロパティIDリストを返します。
        /// </summary>
        /// <returns>プロパティIDリスト</returns>
        public System.Collections.Specialized.StringCollection GetPropertyIDs() {
            var list = new System.Collections.Specialized.StringCollection();
            // While tasks are still registered (Wait not yet called), an empty list is returned
            // instead of a partial result.
            if (this.taskList.Count > 0) {
                return list;
            }
            foreach (var propid in this.propertyQueue) {
                list.Add(propid);
            }
            return list;
        }

        public void AsyncGetEntitiesPropertyIDs(DbEntitiesExEnumerator enumerator) {
            Application.PropertyInfos.BeginParallel();
            var task = Task.Factory.StartNew(this.EnumEntitiesPropertyIDs, enumerator);
            this.taskList.Add(task);
        }

        public void Wait() {
            Task.WaitAll(this.taskList.ToArray());
            this.taskList.Clear();
            Application.PropertyInfos.EndParallel();
        }

        #endregion Public Methods

        #region Private Methods

        private void EnumEntitiesPropertyIDs(Object obj) {
            Parallel.ForEach(((System.Collections.IEnumerable)obj).Cast<DbEntity>(), this.EnumPropertyIDs);
        }

        private void EnumPropertyIDs(DbEntity entity) {
            // CommonEntity instances count only when IsModel is true; other entity kinds pass this
            // check.
            if (entity is CommonEntity entity2 && entity2.IsModel == false) {
                return;
            }
            if (this.EntityTypes.Contains(entity.EntityType) == false) {
                return;
            }
            foreach (var propid in entity.GetPropertyIDs()) {
                var info = Application.PropertyInfos.GetInfo(propid);
                if (info == null) {
                    continue;
                }
                if (this.exceptCategories.Contains(info.Category)) {
                    continue;
                }
                // #29081 / #29082
                if ( !info.TextLink ) {
                    continue;
                }
                var tuple = new Tuple<string, string>(info.Category, info.Name);
                // Cheap early skip; the real guard against two threads adding the same key is
                // TryAdd below.
                if (this.propertyDict.ContainsKey(tuple)) {
                    continue;
                }
                if (entity.GetPropertyState(info.ID) != DbEntity.PropertyState.None) {
                    // Only the thread whose TryAdd succeeds enqueues, so each (category, name)
                    // pair reaches the queue once even when entities are processed concurrently.
                    if (this.propertyDict.TryAdd(tuple, info.ID)) {
                        this.propertyQueue.Enqueue(info.ID);
                    }
                }
            }
        }
        #endregion
    }
}
