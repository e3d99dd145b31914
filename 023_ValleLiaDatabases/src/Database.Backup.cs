using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    public partial class Database
    {
        /// <summary>
        /// Closes the backup that BeginBackup opened. With cancel the edits made since then are
        /// taken back and nothing is recorded. Otherwise the linked entities are notified (unless
        /// nonNotifyLink), the edits become the newest undo step (with attach, part of the step
        /// before it) and the redo history ends. Returns true when a step was recorded.
        /// </summary>
        public bool EndBackup(bool cancel, bool nonNotifyLink, bool attach)
        {
            BackupDbEntities backup = this.backupEntities;
            if (backup == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            this.ClearDummyEditEntity();
            if (cancel)
            {
                if (!backup.Empty)
                {
                    this.RestoreBackup(backup, DbEntity.DatabaseEventArg.Restore);
                }
                this.backupEntities = null;
                this.rubberEntities.Clear();
                this.SetRedrawRubber();
                GC.KeepAlive(this);
                return false;
            }

            if (!nonNotifyLink && !backup.Empty)
            {
                this.NotifyLinkedEntity();
            }

            // The step is committed: created and edited entities become normal entities again.
            foreach (DbEntity entity in backup.AddEntities.Values)
            {
                entity.status = EntityStatus.Normal;
                entity.notifyLinked = false;
            }
            foreach (DbEntity saved in backup.BackupEntities.Values)
            {
                DbEntity entity = this.entities.Find(saved.id);
                if (entity != null)
                {
                    entity.status = EntityStatus.Normal;
                    entity.notifyLinked = false;
                    entity.backup = null;
                }
            }
            this.backupEntities = null;
            this.rubberEntities.Clear();

            this.UpdateDrawEntitiesOfBackup(backup);
            bool recorded = !backup.Empty;
            if (recorded)
            {
                backup.Attach = attach;
                this.undo.Push(backup);
                this.redo.Clear();
                this.temporaryIDs.Add(backup);
                this.autoBackup = true;
                if (Application.get_Debug("[開発.DumpDatabase]パネルの表示"))
                {
                    this.UpdateDumpDatabasePanel(backup, true);
                }
            }
            GC.KeepAlive(this);
            return recorded;
        }

        /// <summary>
        /// Takes back the edits made since the backup was opened (or since the last flush) and
        /// records nothing. With reopen the backup stays open, empty, under the same name;
        /// otherwise it is closed.
        /// </summary>
        public void RestoreBackup(bool reopen)
        {
            BackupDbEntities backup = this.backupEntities;
            if (backup == null)
            {
                GC.KeepAlive(this);
                return;
            }
            this.ClearDummyEditEntity();
            if (!backup.Empty)
            {
                this.RestoreBackup(backup, DbEntity.DatabaseEventArg.Restore);
            }
            this.rubberEntities.Clear();
            this.SetRedrawRubber();
            if (reopen)
            {
                this.backupEntities = new BackupDbEntities();
                this.backupEntities.Name = backup.Name;
                this.backupEntities.NewEntityID = this.newEntityID;
            }
            else
            {
                this.backupEntities = null;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Puts the database back to the state before the step: its created entities leave the
        /// database, its edited entities take back their earlier state (in place, so references to
        /// them stay valid) and its removed entities return. Returns the opposite step, which puts
        /// the database forward again (undo gives the redo step and the other way round). The
        /// entities' events get arg (Undo, Redo, or Restore when open edits are taken back).
        /// </summary>
        private BackupDbEntities RestoreBackup(BackupDbEntities backup, DbEntity.DatabaseEventArg arg)
        {
            BackupDbEntities inverse = new BackupDbEntities();
            inverse.Name = backup.Name;
            inverse.Attach = backup.Attach;
            inverse.NewEntityID = this.newEntityID;

            // Created entities leave the database.
            foreach (DbEntity entity in backup.AddEntities.Values)
            {
                this.entities.Remove(entity.id);
                this.rubberEntities.Remove(entity.id);
                entity.status = EntityStatus.Delete;
                inverse.RemoveEntities.Add(entity);
            }

            // Edited entities take back their state before the edit; their present state is kept
            // as the backup of the opposite step.
            foreach (DbEntity saved in backup.BackupEntities.Values)
            {
                DbEntity entity = this.entities.Find(saved.id);
                if (entity == null)
                {
                    continue;
                }
                this.rubberEntities.Remove(entity.id);
                DbEntity present = entity.Clone(DbEntity.CopyHiddenLinesMode.Move);
                present.database = this;
                present.id = entity.id;
                present.status = EntityStatus.Backup;
                present.backup = entity;
                // While it copies, the entity counts as being edited, so a setter that backs it up
                // does not open a second backup.
                entity.status = EntityStatus.Edit;
                entity.Copy(saved, DbEntity.CopyHiddenLinesMode.Move);
                entity.backup = null;
                entity.status = EntityStatus.Normal;
                inverse.BackupEntities.Add(present);
            }

            // Removed entities return, in the order they were removed.
            foreach (DbEntity entity in backup.RemoveEntities.Values)
            {
                entity.database = this;
                entity.status = EntityStatus.Normal;
                entity.backup = null;
                this.entities.Add(entity);
                inverse.AddEntities.Add(entity);
            }

            this.newEntityID = backup.NewEntityID;

            DbEntity.RemoveToDatabaseEventEntities(inverse.RemoveEntities, arg);
            DbEntity.RestoreToDatabaseEventEntities(inverse.BackupEntities, arg, true);
            DbEntity.AddToDatabaseEventEntities(inverse.AddEntities, arg);

            inverse.UpdateDrawEntities.Add(backup.UpdateDrawEntities);
            // Only a committed step (undo, redo) changes what the last save holds; taking back the
            // open backup only undoes changes that were never recorded.
            if (backup != this.backupEntities)
            {
                this.temporaryIDs.Add(inverse);
            }
            this.UpdateDrawEntitiesOfBackup(inverse);
            GC.KeepAlive(this);
            return inverse;
        }

        /// <summary>
        /// Renews the draw data of the entities a step changed and drops that of the entities it
        /// removed (a viewport with automatic hidden lines only queues them: its hidden-line pass
        /// draws them), then updates the entity tree.
        /// </summary>
        private void UpdateDrawEntitiesOfBackup(BackupDbEntities backup)
        {
            foreach (DbEntity entity in backup.RemoveEntities.Values)
            {
                foreach (Layout layout in this.layouts.Values)
                {
                    layout.DrawEntities.Delete(entity.id);
                    foreach (Viewport viewport in layout.ViewportList.List)
                    {
                        viewport.DrawEntities.Delete(entity.id);
                    }
                }
            }
            foreach (DbEntity entity in backup.AddEntities.Values)
            {
                this.UpdateDrawEntity(entity);
            }
            foreach (DbEntity saved in backup.BackupEntities.Values)
            {
                DbEntity entity = this.entities.Find(saved.id);
                if (entity != null)
                {
                    this.UpdateDrawEntity(entity);
                }
            }
            foreach (DbEntity entity in backup.UpdateDrawEntities.Values)
            {
                if (this.entities.Contains(entity.id))
                {
                    this.UpdateDrawEntity(entity);
                }
            }
            this.SetRedrawLayout();
            if (!backup.Empty)
            {
                this.UpdateAutoHiddenLines();
            }

            if (!this.DisabledUpdateEntityTree)
            {
                if (this.IsNeedForEntityTreeRecreate(backup))
                {
                    this.UpdateEntityTreePanel();
                }
                else
                {
                    UInt32Collection updateIds = new UInt32Collection();
                    updateIds.AddRange(backup.AddEntities.ToIDArray());
                    updateIds.AddRange(backup.BackupEntities.ToIDArray());
                    UInt32Collection deleteIds = new UInt32Collection();
                    deleteIds.AddRange(backup.RemoveEntities.ToIDArray());
                    // The entities the changed ones relate to in the entity tree (never null: the
                    // document walks the list).
                    EntityKeys relatedEntityKeys = new EntityKeys();
                    foreach (uint id in updateIds)
                    {
                        DbEntity entity = this.FindEntity(id);
                        if (entity == null)
                        {
                            continue;
                        }
                        foreach (EntityKey key in entity.GetEntityTreeRelatedEntityKeys())
                        {
                            if (!key.Equals(entity.EntityKey) && !relatedEntityKeys.Contains(key))
                            {
                                relatedEntityKeys.Add(key);
                            }
                        }
                    }
                    this.UpdateEntityTreePanel(updateIds, deleteIds, relatedEntityKeys);
                }
            }
        }
    }
}
