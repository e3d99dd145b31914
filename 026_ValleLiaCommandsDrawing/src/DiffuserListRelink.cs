/*
 * Lets the user relink one selected diffuser-list chart to a chosen set of Diffuser entities, in
 * two selection phases that share the SelectItem slot. In the first phase the chart is taken from
 * the current selection. In the second phase the chart's linked diffusers are shown as dummy
 * selections, and each click toggles diffusers in or out of a working ID set held by
 * DummySelectManager, which also keeps snapshots so Back can undo one change at a time. On Enter
 * in the second phase the chart's diffuser links are reconciled against the working set, updates
 * are flushed and the command ends.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Drawing
{
    public class DiffuserListRelink : Command
    {
        /// <summary>
        /// Chart taken from the initial selection; when null, the three cast properties below also
        /// return null and the command ends at start.
        /// </summary>
        SelectedEntity selectedChart;
        SelectEntity selectEntity = null;
        /// <summary>
        /// Second-phase selector; it is cleared after every change, so it only ever holds the
        /// latest clicks and never the working set.
        /// </summary>
        SelectEntity selectDiffuserEntity;
        DummySelectManager dummySelectManager;

        public DiffuserListRelink()
            : base()
        {
            this.selectDiffuserEntity = new SelectEntity
            {
                SelectMode = SelectEntity.SelectModeFlags.Entity,
                AppendMode = true,
                CancelMode = false
            };

            this.dummySelectManager = new DummySelectManager();
        }

        private Chart ChartEntity { get { return this.selectedChart?.Entity as Chart; } }
        /// <summary>
        /// For a given chart at most one of these two casts is non-null, and OnEnter uses that to
        /// pick the update routine.
        /// </summary>
        private DiffuserList1 Chart1Entity { get { return this.ChartEntity as DiffuserList1; } }
        private DiffuserList2 Chart2Entity { get { return this.ChartEntity as DiffuserList2; } }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Non-null only when exactly one entity is selected, ExternalCount is zero, and that
            // entity is a DiffuserList1 or DiffuserList2.
            this.selectedChart = DiffuserListRelink.GetDiffuserList(selectEntity);
            ObjectStart = this.selectedChart != null;
            this.selectEntity = selectEntity;
            this.EnterByObjectStart = true;
            SelectItem = selectEntity;

            return true;
        }

        public override void OnStart()
        {
            // Without a valid chart from initialization there is nothing to relink, so the command
            // ends immediately.
            if (ObjectStart && this.selectedChart != null)
            {
                OperationMessage = "制気口リストにリンクする制気口を選択します。選択解除するとリンクから外れます。";
            }
            else
            {
                CommandEnd();
            }
        }

        public override void OnEnd()
        {
            this.selectEntity?.Clear();
            this.selectDiffuserEntity?.Clear();
            // Only the dummy highlights are removed here; the manager's IDs and history are left
            // as they are.
            ClearDummySelect();
        }

        public override void OnEnter()
        {
            // SelectItem's identity tells which of the two phases is active.
            if(SelectItem == this.selectEntity)
            {
                if(this.selectedChart != null)
                {
                    // Seeds the working set with the chart's current links before switching phase,
                    // so the user edits the existing links rather than starting empty.
                    DummySelectLinkedDiffusers();
                    SelectItem = this.selectDiffuserEntity;
                }
                else
                {
                    base.CommandEnd();
                }
            }
            else if(SelectItem == this.selectDiffuserEntity)
            {
                if(this.Chart1Entity != null)
                {
                    UpdateChart1();
                }
                else if(this.Chart2Entity != null)
                {
                    UpdateChart2();
                }
                // Runs after either update routine; if neither cast matched, it still runs and the
                // command ends with no change.
                FlushUpdateEntities();
                base.CommandEnd();
            }
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        public override void OnBack()
        {
            // Each selection change pushes one snapshot, so Back restores the set as it was before
            // the latest toggle; once history is empty, Back ends the command with ReSelectOnEnd
            // set.
            if(this.dummySelectManager.HistoryCount > 0)
            {
                // The IDs are read before and after Pop so UpdateDummySelect can diff them; Pop
                // replaces the stored IDs but does not touch the highlights.
                var currentIDs = this.dummySelectManager.GetCurrentIDs();
                this.dummySelectManager.Pop();
                var newIDs = this.dummySelectManager.GetCurrentIDs();
                UpdateDummySelect(currentIDs, newIDs);
            }
            else
            {
                ReSelectOnEnd = true;
                base.CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        public override bool OnSelectingEntity(DbEntity entity)
        {
            if(SelectItem == this.selectEntity)
            {
                return IsDiffuserListEntity(entity);
            }
            else if(SelectItem == this.selectDiffuserEntity) 
            {
                // Exact type comparison, so types derived from Diffuser cannot be picked.
                return entity.GetType() == typeof(Diffuser);
            }

            return false;
        }

        public override void OnSelectChangedEntity()
        {
            if(SelectItem == this.selectDiffuserEntity)
            {
                // Snapshot taken before the toggle so that OnBack can return to it.
                this.dummySelectManager.Push();
                var unselectedIDs = this.selectDiffuserEntity.GetEntityIDs();
                // The clicked IDs are read and then cleared, which leaves the dummy highlights as
                // the only visible record of the working set.
                this.selectDiffuserEntity.Clear();
                var currentIDs = this.dummySelectManager.GetCurrentIDs();
                var newIDs = new HashSet<uint>(currentIDs);
                // Symmetric difference toggles membership: with working set {1,2} and clicked
                // {2,3} the result is {1,3}, so clicking a linked diffuser unlinks it and clicking
                // an unlinked one links it.
                newIDs.SymmetricExceptWith(unselectedIDs);
                UpdateDummySelect(currentIDs, newIDs);
            }
        }

        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = GetDiffuserList(selectEntity) != null;
        }

        public static SelectedEntity GetDiffuserList(SelectEntity selectEntity)
        {
            if(selectEntity.Count == 1 && selectEntity.ExternalCount == 0 && IsDiffuserListEntity(selectEntity[0].Entity))
            {
                return selectEntity[0];
            }

            return null;
        }

        public static bool IsDiffuserListEntity(DbEntity entity)
        {
            if(entity is Chart chart)
            {
                var t = chart.GetType();
                // Exact type comparison, so types derived from the two list classes are rejected.
                return t == typeof(DiffuserList1) || t == typeof(DiffuserList2);
            }

            return false;
        }

        /// <summary>
        /// IDs in the working set that are already linked are struck from the list returned by
        /// GetDiffuserIDs, and the others are added. What remains in that list is then removed.
        /// Example: linked {1,2} and working {2,3} give 2 struck, 3 added, and leftover {1}
        /// removed.
        /// </summary>
        public void UpdateChart1()
        {
            var chart = this.Chart1Entity;
            var currentDiffuserIDs = chart.GetDiffuserIDs();
            foreach(uint id in this.dummySelectManager.GetCurrentIDs())
            {
                if(currentDiffuserIDs.Contains(id))
                {
                    currentDiffuserIDs.Remove(id);
                }
                else
                {
                    // IDs that FindEntity cannot resolve are skipped without error, in both the
                    // add and the remove loop.
                    var entity = FindEntity(id);
                    if(entity != null)
                    {
                        chart.AddDiffuser(entity);
                    }
                }
            }

            foreach(var diffuserID in currentDiffuserIDs)
            {
                var entity = FindEntity(diffuserID);
                if(entity != null)
                {
                    chart.RemoveDiffuser(entity);
                }
            }
        }

        /// <summary>
        /// Same reconciliation as UpdateChart1, applied to the DiffuserList2 form of the chart.
        /// </summary>
        public void UpdateChart2()
        {
            var chart = this.Chart2Entity;
            var currentDiffuserIDs = chart.GetDiffuserIDs();
            foreach(uint id in this.dummySelectManager.GetCurrentIDs())
            {
                if(currentDiffuserIDs.Contains(id))
                {
                    currentDiffuserIDs.Remove(id);
                }
                else
                {
                    var entity = FindEntity(id);
                    if(entity != null)
                    {
                        chart.AddDiffuser(entity);
                    }
                }
            }

            foreach(var diffuserID in currentDiffuserIDs)
            {
                var entity = FindEntity(diffuserID);
                if(entity != null)
                {
                    chart.RemoveDiffuser(entity);
                }
            }
        }

        public void DummySelectLinkedDiffusers()
        {
            foreach(var item in this.ChartEntity.GetLinkageItems())
            {
                // Only linkage items that resolve to a Diffuser enter the working set; other
                // linked entity types are ignored.
                if(FindEntity(item.ID) is Diffuser)
                {
                    AddDummySelectEntity(item.ID);
                    this.dummySelectManager.Add(item.ID);
                }
            }
        }

        public void UpdateDummySelect(IEnumerable<uint> currentIDs, IEnumerable<uint> newIDs)
        {
            // removed = current minus new and added = new minus current, so IDs present in both
            // keep their highlight and are not touched.
            var removedIDs = new HashSet<uint>(currentIDs);
            removedIDs.ExceptWith(newIDs);
            var addedIDs = new HashSet<uint>(newIDs);
            addedIDs.ExceptWith(currentIDs);

            foreach(var id in removedIDs)
            {
                RemoveDummySelectEntity(id);
                this.dummySelectManager.Remove(id);
            }

            foreach(var id in addedIDs)
            {
                AddDummySelectEntity(id);
                this.dummySelectManager.Add(id);
            }
        }

        public void ClearDummySelect()
        {
            foreach(var id in this.dummySelectManager.GetCurrentIDs())
            {
                RemoveDummySelectEntity(id);
            }
        }
    }

    /// <summary>
    /// Holds the working set of diffuser IDs plus a stack of earlier sets used for undo.
    /// </summary>
    public class DummySelectManager
    {
        private UInt32Collection currentIDs;
        private Stack<UInt32Collection> history;

        public DummySelectManager()
        {
            this.currentIDs = new UInt32Collection();
            this.history = new Stack<UInt32Collection>();
        }

        public int HistoryCount => this.history.Count;

        public void Add(uint id)
        {
            // Duplicate adds are ignored, so each ID appears at most once.
            if(!this.currentIDs.Contains(id))
            {
                this.currentIDs.Add(id);
            }
        }

        public void Remove(uint id)
        {
            _ = this.currentIDs.Remove(id);
        }

        /// <summary>
        /// Returns a new collection, which lets callers such as OnBack keep the old set while the
        /// manager changes.
        /// </summary>
        public UInt32Collection GetCurrentIDs()
        {
            var ids = new UInt32Collection();
            ids.AddRange(this.currentIDs);
            return ids;
        }

        public void Push()
        {
            // Stores the result of Clone as the snapshot that Pop later restores.
            history.Push(this.currentIDs.Clone());
        }

        public void Pop()
        {
            // Pop on an empty history leaves the current set unchanged.
            if(HistoryCount > 0)
            {
                this.currentIDs = history.Pop();
            }
        }
    }
}
