/*
 * Manages the edit session and undo/redo history of a drawing database, plus a few whole-database
 * queries. BackupEntity, DeleteEntity and BackupContainerID record pending changes in
 * backupEntities: cloned pre-edit copies, added entities, removed entities and saved container
 * IDs. The Find* methods read those records back. Undo and Redo move history groups between the
 * undo and redo stacks through RestoreBackup, and both refuse to run while backupEntities still
 * holds pending changes. The rest handles highlight colors, export ordering, light-distribution
 * loading and a grid index of drill positions that UpdateDrillInfos builds and FindDrillInfo and
 * GetDrillPrimitives query.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Web;

using Point = ValleLia.Math.Point;
namespace ValleLia.Databases
{
    public partial class Database
    {
        /// <summary>
        /// Builds a new collection by passing each source entity through CreateEntity in
        /// enumeration order. guidCopy is forwarded unchanged, and an empty source yields an empty
        /// collection.
        /// </summary>
        public DbEntities CreateEntities(DbEntities entities, bool guidCopy)
        {
            DbEntities entities2 = new DbEntities();
            foreach (DbEntity srcEntity in entities.Values)
            {
                entities2.Add(CreateEntity(srcEntity, guidCopy));
            }
            // GC.KeepAlive keeps this Database reachable up to this point and has no other effect;
            // the same call recurs throughout the file.
            GC.KeepAlive(this);
            return entities2;
        }

        public DbEntities CreateEntities(DbEntities entities)
        {
            return CreateEntities(entities, false);
        }

        public void UpdateDrawEntityInBackup(DbEntity entity)
        {
            // Entities are appended with no status check, so any entity the caller passes is
            // queued in the current backup set.
            backupEntities.UpdateDrawEntities.Add(entity);
            GC.KeepAlive(this);
        }

        public void BackupContainerID(DbEntity entity, uint containerID)
        {
            // Only Normal entities get a saved container ID. An entity already in Create or Edit
            // state already has its change recorded, so its ID is not stored again.
            if (entity.status != EntityStatus.Normal)
            {
                GC.KeepAlive(this);
                return;
            }
            uint entityID = entity.id;
            // The first value recorded for an id wins; later calls for the same id are ignored, so
            // the saved value stays the pre-edit one.
            if (backupEntities.ContainerIDs.ContainsKey(entityID))
            {
                GC.KeepAlive(this);
                return;
            }
            entityID = entity.id;
            backupEntities.ContainerIDs.Add(entityID, containerID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the saved value through containerID and reports success. It returns false,
        /// leaving containerID untouched, when FindBackupEntityMode is off, no backup set exists,
        /// or nothing was saved for the id.
        /// </summary>
        public bool GetBackupContainerID(DbEntity entity, ref uint containerID)
        {
            if (!FindBackupEntityMode)
            {
                return false;
            }
            var backupEntities = this.backupEntities;
            if (backupEntities == null)
            {
                return false;
            }

            uint entityID = entity.id;
            if (!backupEntities.ContainerIDs.ContainsKey(entityID))
            {
                GC.KeepAlive(this);
                return false;
            }
            entityID = entity.id;
            containerID = this.backupEntities.ContainerIDs[entityID];
            GC.KeepAlive(this);
            return true;
        }

        public void BackupEntity(DbEntity entity, BackupHiddenLinesMode backupHiddenLinesMode, bool noRubber)
        {
            // Only a Normal entity gets a new backup. Any other state means the entity's change is
            // already recorded, or the call is invalid, and is handled in the else branch.
            if (entity.status == EntityStatus.Normal)
            {
                DbEntity backup;
                if (backupHiddenLinesMode == BackupHiddenLinesMode.Clone)
                {
                    backup = entity.Clone(DbEntity.CopyHiddenLinesMode.Clone);
                }
                else
                {
                    // Any mode other than Clone and Shared, including values added later to the
                    // enum, falls through to Move.
                    if (backupHiddenLinesMode == BackupHiddenLinesMode.Shared)
                    {
                        backup = entity.Clone(DbEntity.CopyHiddenLinesMode.Shared);
                    }
                    else
                    {
                        backup = entity.Clone(DbEntity.CopyHiddenLinesMode.Move);
                    }
                }
                if (backup != null)
                {
                    // Links the backup and the live entity to each other and gives them the same
                    // id. The live entity turns Edit and the clone turns Backup, which is how
                    // DeleteEntity and the Find methods tell them apart later.
                    RemoveDummyEditEntity(entity.id);
                    backup.database = this;
                    backup.id = entity.id;
                    backup.status = EntityStatus.Backup;
                    backup.backup = entity;
                    entity.status = EntityStatus.Edit;
                    entity.backup = backup;
                    uint entityID = backup.id;
                    // A container ID saved earlier by BackupContainerID is moved onto the backup
                    // copy and dropped from the dictionary, so the backup carries the pre-edit
                    // container and the entry is used once.
                    if (backupEntities.ContainerIDs.ContainsKey(entityID))
                    {
                        entityID = backup.id;
                        backup.RestoreContainerID(backupEntities.ContainerIDs[entityID]);
                        entityID = backup.id;
                        backupEntities.ContainerIDs.Remove(entityID);
                    }
                    backupEntities.BackupEntities.Add(backup);
                    // With noRubber set, the entity is backed up but not added to rubberEntities.
                    if (!noRubber)
                    {
                        rubberEntities.Add(entity.id, entity);
                    }
                    SetRedrawSelect();
                }
            }
            else
            {
                // Created or edited entities are already tracked, so here the only action is to
                // drop cached hidden lines according to the two flags. Create uses its own flag
                // first; if that flag is off, a Create entity still falls through to the
                // every-time flag.
                if (entity.status != default(EntityStatus) && entity.status != EntityStatus.Delete && entity.status != EntityStatus.Backup)
                {
                    if (entity.status == EntityStatus.Create && DeleteHiddenLinesByBackupOfCreatedEntity)
                    {
                        entity.hiddenLinesDictionary = null;
                    }
                    else if (DeleteHiddenLinesByEveryTimeBackup)
                    {
                        entity.hiddenLinesDictionary = null;
                    }
                }
                else
                {
                    // An unset, deleted or backup-state entity reaching this method is reported to
                    // the user and logged with its id, status and name, and no backup is made.
                    Application.MessageBox.Show("無効な要素に対してバックアップが行われました。", "システムエラー");
                    Application.Message.Debug("entity->ID = " + entity.id + "  entity->status = " + entity.status.ToString() + "  entity->EntityName = " + entity.EntityName);
                }
            }
        }

        /// <summary>
        /// Removes an entity and records the removal according to its state; an id not found in
        /// entities is ignored.
        /// </summary>
        public void DeleteEntity(uint id)
        {
            var entity = entities.Find(id);
            if (entity == null)
            {
                GC.KeepAlive(this);
                return;
            }
            // A created entity did not exist before the edit, so it is only removed from
            // AddEntities and rubberEntities and is not added to RemoveEntities.
            if (entity.status == EntityStatus.Create)
            {
                backupEntities.AddEntities.Remove(id);
                rubberEntities.Remove(id);
                SetRedrawRubber();
            }
            else
            {
                // For an edited entity, the backup copy is discarded and its content moved back
                // into the live object, so RemoveEntities holds the entity as it was before the
                // edit rather than the half-edited state.
                if (entity.status == EntityStatus.Edit)
                {
                    backupEntities.BackupEntities.Remove(id);
                    rubberEntities.Remove(id);
                    var backup = entity.backup;
                    if (backup != null)
                    {
                        entity.Copy(backup, DbEntity.CopyHiddenLinesMode.Move);
                        entity.backup = null;
                    }
                    uint entityID = entity.id;
                    if (backupEntities.ContainerIDs.ContainsKey(entityID))
                    {
                        entityID = entity.id;
                        entity.RestoreContainerID(backupEntities.ContainerIDs[entityID]);
                        entityID = entity.id;
                        backupEntities.ContainerIDs.Remove(entityID);
                    }
                    backupEntities.RemoveEntities.Add(entity);
                    SetRedrawRubber();
                }
                else
                {
                    // A Delete-state entity still present in entities, or any state other than
                    // Normal at this point, is treated as a corrupt database and throws.
                    if (entity.status == EntityStatus.Delete)
                    {
                        throw new Exception("データベースに削除されている要素が存在しています。");
                    }
                    if (entity.status != EntityStatus.Normal)
                    {
                        throw new Exception("データベースに不正な要素が存在しています。");
                    }
                    RemoveDummyEditEntity(entity.id);
                    uint entityID = entity.id;
                    if (backupEntities.ContainerIDs.ContainsKey(entityID))
                    {
                        entityID = entity.id;
                        entity.RestoreContainerID(backupEntities.ContainerIDs[entityID]);
                        entityID = entity.id;
                        backupEntities.ContainerIDs.Remove(entityID);
                    }
                    backupEntities.RemoveEntities.Add(entity);
                    SetRedrawSelect();
                }
            }
            // Every path that reaches here removes the entity from the live set, clears its fix
            // color, marks it Delete and raises the delete event on it.
            entities.Remove(entity.id);
            entity.fixColor = 0;
            entity.status = EntityStatus.Delete;
            entity.RemoveToDatabaseEvent(DbEntity.DatabaseEventArg.Delete);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Looks in RemoveEntities first and then BackupEntities, so for the same id a removed
        /// entity's record takes precedence over an edit backup.
        /// </summary>
        public DbEntity FindBackupEntity(uint id)
        {
            var backupEntities = this.backupEntities;
            if (backupEntities == null)
            {
                return null;
            }
            DbEntity entity = backupEntities.RemoveEntities.Find(id);
            if (entity == null)
            {
                entity = this.backupEntities.BackupEntities.Find(id);
            }
            GC.KeepAlive(this);
            return entity;
        }

        /// <summary>
        /// Returns a fresh collection each time, or an empty one when no backup set exists; callers
        /// can change the result without touching backupEntities.
        /// </summary>
        public DbEntities FindCreateEntities()
        {
            DbEntities entities = new DbEntities();
            var backupEntities = this.backupEntities;
            if (backupEntities != null)
            {
                entities.Add(backupEntities.AddEntities);
            }
            GC.KeepAlive(this);
            return entities;
        }

        public DbEntities FindBackupEntities()
        {
            DbEntities entities = new DbEntities();
            var backupEntities = this.backupEntities;
            if (backupEntities != null)
            {
                entities.Add(backupEntities.BackupEntities);
            }
            GC.KeepAlive(this);
            return entities;
        }

        /// <summary>
        /// Maps each backup copy back to the live entity with the same id. Ids no longer in
        /// entities, such as edited entities deleted later, are skipped, so the result can be
        /// shorter than BackupEntities.
        /// </summary>
        public DbEntities FindUpdateEntities()
        {
            var backupEntities = this.backupEntities;
            DbEntities entities = new DbEntities();
            if (backupEntities != null)
            {
                foreach (DbEntity tempEntity in backupEntities.BackupEntities.Values)
                {
                    DbEntity entity = this.entities.Find(tempEntity.id);
                    if (entity != null)
                    {
                        entities.Add(entity);
                    }
                }
            }
            GC.KeepAlive(this);
            return entities;
        }

        public DbEntities FindDeleteEntities()
        {
            DbEntities entities = new DbEntities();
            var backupEntities = this.backupEntities;
            if (backupEntities != null)
            {
                entities.Add(backupEntities.RemoveEntities);
            }
            GC.KeepAlive(this);
            return entities;
        }

        /// <summary>
        /// Renumbers newly added entities using old-to-new pairs from replaceIDs, then rebuilds the
        /// live entity set so it can apply the recorded replacements.
        /// </summary>
        public void ReplaceNewEntityID(UInt32Dictionary replaceIDs)
        {
            ReplacedInformation replacedInformation = new ReplacedInformation();
            DbEntities tailEntities = new DbEntities();

            foreach (DbEntity entity in backupEntities.AddEntities)
            {
                // Example: with replaceIDs {5 → 12}, an added entity with id 5 is recorded as 5 →
                // 12, removed from rubberEntities under id 5, and renamed to 12. A removed entity
                // already holding id 12 has its linkedEntities cleared.
                if (replaceIDs.ContainsKey(entity.id))
                {
                    uint newID = replaceIDs[entity.id];
                    replacedInformation.SetNewID(entity.id, newID);
                    rubberEntities.Remove(entity.id);
                    if (backupEntities.RemoveEntities.Contains(newID))
                    {
                        backupEntities.RemoveEntities[newID].linkedEntities = null;
                    }
                    entity.id = newID;
                }
                tailEntities.Add(entity);
            }
            // AddEntities is emptied and refilled from tailEntities because ids changed during the
            // loop; the refill adds every entity again under its current id, in the original
            // order.
            backupEntities.AddEntities.Clear();
            foreach (DbEntity entity in tailEntities)
            {
                backupEntities.AddEntities.Add(entity);
            }

            DbEntitiesEx newEntities = new DbEntitiesEx();
            // Copies every live entity into a new DbEntitiesEx and adds an identity pair for each
            // current id alongside the old-to-new pairs. The new set replaces entities before
            // ReplacedEntityID runs on it.
            foreach (DbEntity entity in entities)
            {
                newEntities.Add(entity);
                uint newID = entity.id;
                replacedInformation.SetNewID(newID, newID);
            }
            entities = newEntities;

            newEntities.ReplacedEntityID(replacedInformation);
            GC.KeepAlive(this);
        }

        public void AddSaveTemporaryID(uint id)
        {
            temporaryIDs.AddSaveTemporaryID(id);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Drops the undo and redo history; with all, the drawing also counts as saved (not dirty).
        /// </summary>
        public void Purge(bool all)
        {
            // If the current head differs from the head at the last save, clearing the history
            // would lose the way back to the saved state, so the drawing is marked dirty first;
            // all then overrides this with not dirty.
            if (!dirtyFlag && undoNotDirtyPosition != undo.Head)
            {
                dirtyFlag = true;
            }
            undo.Clear();
            redo.Clear();
            undoNotDirtyPosition = null;
            if (all)
            {
                dirtyFlag = false;
            }
        }

        /// <summary>
        /// Undoes up to count history groups, clamping count to the undo stack size.
        /// </summary>
        public void Undo(int count)
        {
            // Undo is refused while backupEntities still holds uncommitted changes, because
            // restoring history on top of them would mix two change sets.
            if (backupEntities != null && !backupEntities.Empty)
            {
                throw new Exception("更新中の要素が存在します。");
            }
            if (count > undo.Count)
            {
                count = undo.Count;
            }
            if (0 < count)
            {
                int count2 = count;
                // Each pass moves one entry to the redo stack. While the entry just pushed is
                // marked Attach, the next one is undone too, so attached entries count as a single
                // step. Example: count 1 with undo top X (Attach) over Y (no Attach) undoes X then
                // Y, and count2 becomes 0.
                do
                {
                    redo.Push(RestoreBackup(undo.Pop(), DbEntity.DatabaseEventArg.Undo));
                    if (redo.Head.Attach)
                    {
                        do
                        {
                            redo.Push(RestoreBackup(undo.Pop(), DbEntity.DatabaseEventArg.Undo));
                        }
                        while (redo.Head.Attach);
                    }
                    count2--;
                }
                while (0 < count2 && undo.Count > 0);
            }
            if (Application.get_Debug("[開発.DumpDatabase]パネルの表示"))
            {
                UpdateDumpDatabasePanel(undo.Head, true);
            }
            // After restoring, the layout is redrawn, document caches tied to sleeve purposes,
            // fire-compartment penetrations and room specifications are cleared, dependent panels
            // are refreshed, and autoBackup is set.
            SetRedrawLayout();
            document.ClearCacheSleevePurposeDatas();
            document.ClearFireCompartmentPenetrationInfo();
            document.ClearRoomSpecificationCache();
            if (invalidateTabPanel)
            {
                UpdateTabPanel();
            }
            UpdateLayersPanel();
            UpdateEditingModule();
            if (Application.get_Debug("[開発.Cmd.Fabricate.FabricateNumber]パネルの表示"))
            {
                UpdateFabricateNumberPanel();
            }
            if (SmokeExhaustAreaPanel != null)
            {
                SmokeExhaustAreaPanel.UpdateDatabase();
            }
            autoBackup = true;
        }

        /// <summary>
        /// Mirror of Undo. It also refuses while changes are pending, and it calls
        /// SetUpdateEntityByZone and SetUpdateEntityFireCompartment before restoring anything.
        /// </summary>
        public void Redo(int count)
        {
            if (backupEntities != null && !backupEntities.Empty)
            {
                throw new Exception("更新中の要素が存在します。");
            }
            SetUpdateEntityByZone();
            SetUpdateEntityFireCompartment();
            if (count > redo.Count)
            {
                count = redo.Count;
            }
            if (0 < count)
            {
                int remaining = count;
                // Undo pushes X (Attach) and then Y onto redo, so redo pops Y first and keeps
                // going while the next redo head is Attach. That replays X in the same step and
                // keeps groups symmetric between the stacks.
                do
                {
                    undo.Push(RestoreBackup(redo.Pop(), DbEntity.DatabaseEventArg.Redo));
                    // The Head null checks stop the loop once the redo stack is empty.
                    if (redo.Head != null)
                    {
                        while (redo.Head.Attach)
                        {
                            undo.Push(RestoreBackup(redo.Pop(), DbEntity.DatabaseEventArg.Redo));
                            if (redo.Head == null)
                            {
                                break;
                            }
                        }
                    }
                    remaining--;
                }
                while (0 < remaining && redo.Count > 0);
            }
            if (Application.get_Debug("[開発.DumpDatabase]パネルの表示"))
            {
                UpdateDumpDatabasePanel(undo.Head, true);
            }
            SetRedrawLayout();
            document.ClearCacheSleevePurposeDatas();
            document.ClearFireCompartmentPenetrationInfo();
            document.ClearRoomSpecificationCache();
            if (invalidateTabPanel)
            {
                UpdateTabPanel();
            }
            UpdateLayersPanel();
            UpdateEditingModule();
            if (Application.get_Debug("[開発.Cmd.Fabricate.FabricateNumber]パネルの表示"))
            {
                UpdateFabricateNumberPanel();
            }
            if (SmokeExhaustAreaPanel != null)
            {
                SmokeExhaustAreaPanel.UpdateDatabase();
            }
            autoBackup = true;
        }

        public void ClearRedo()
        {
            redo.Clear();
            GC.KeepAlive(this);
        }

        public string[] GetUndoList()
        {
            string[] nameArray = undo.GetNameArray();
            GC.KeepAlive(this);
            return nameArray;
        }

        public string[] GetRedoList()
        {
            string[] nameArray = redo.GetNameArray();
            GC.KeepAlive(this);
            return nameArray;
        }

        public object GetUndoHead()
        {
            BackupDbEntities undoHead = undo.Head;
            GC.KeepAlive(this);
            return undoHead;
        }

        /// <summary>
        /// Undoes one step at a time until the undo head is the same object as pos. If pos is never
        /// reached, every entry is undone.
        /// </summary>
        public void SetUndoHead(object pos)
        {
            if (undo.Head != pos)
            {
                while (undo.Head != null)
                {
                    Undo(1);
                    if (undo.Head == pos)
                    {
                        break;
                    }
                }
            }
            // Redo is always cleared afterward, even when nothing was undone, so steps undone here
            // cannot be redone.
            redo.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns command keys, not display names; the IsUndo/IsRedoFromShading methods turn each
        /// key into its name through Application.CommandInfos before comparing it with a history
        /// entry name.
        /// </summary>
        public string[] GetCommandFromShading()
        {
            return new string[]
			{
				"Cmd.Common.Move.CG",
				"Cmd.Drawing.ShadingLayersSetting",
				"Cmd.Drawing.ShadingColorChange",
				"Cmd.Drawing.ShadingOpacityChange"
			};
        }

        public bool IsUndoFromShading()
        {
            if (undo.Count <= 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Returns true as soon as the head name matches one shading command; checkedCount reaches the
            // list length, giving false, only when none matches. A command with no CommandInfos
            // entry counts as a non-match.
            int checkedCount = 0;
            foreach (string item in GetCommandFromShading())
            {
                var commandInfoEx = Application.CommandInfos[item];
                if (commandInfoEx != null)
                {
                    string name = commandInfoEx.Name;
                    if (undo.Head.Name == name)
                    {
                        break;
                    }
                }
                checkedCount++;
                if (checkedCount >= GetCommandFromShading().Length)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Same test as IsUndoFromShading, applied to the redo head: true only when its name equals
        /// the name of one of the listed shading commands.
        /// </summary>
        public bool IsRedoFromShading()
        {
            if (redo.Count <= 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            int checkedCount = 0;
            foreach (string item in GetCommandFromShading())
            {
                var commandInfoEx = Application.CommandInfos[item];
                if (commandInfoEx != null)
                {
                    string name = commandInfoEx.Name;
                    if (redo.Head.Name == name)
                    {
                        break;
                    }
                }
                checkedCount++;
                if (checkedCount >= GetCommandFromShading().Length)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Builds a plain-text dump: a BACKUP section only when a backup set exists, followed by
        /// UNDO and REDO sections from each stack's GetInfo, with lines ending in CRLF.
        /// </summary>
        public string GetHistoryInfo()
        {
            string text = "要素の更新履歴\r\n";
            if (backupEntities != null)
            {
                text = text + "◆" + "BACKUP\r\n";
                string info = backupEntities.GetInfo();
                text = text + info + "\r\n";
            }
            text = text + "◆" + "UNDO\t";
            string info2 = undo.GetInfo();
            text = text + info2 + "\r\n";
            text = text + "◆" + "REDO\t";
            string info3 = redo.GetInfo();
            text = text + info3 + "\r\n";
            GC.KeepAlive(this);
            return text;
        }

        /// <summary>
        /// Applies the color to each id with no drawings-comparison flag, no forced color and no
        /// module expansion; ids not found are skipped by the single-id overload.
        /// </summary>
        public void SetEntityFixColor(UInt32Collection entityIDs, short color)
        {
            foreach (uint entityID in entityIDs)
            {
                SetEntityFixColor(entityID, color, false, false);
            }
            GC.KeepAlive(this);
        }

        public void SetEntityFixColor(uint entityID, short color, bool isDrawingsComparison, bool forceFixColor, bool includeModule)
        {
            var entity = entities.Find(entityID);
            if (entity != null)
            {
                DbEntities entities = new DbEntities();
                // For a module entity with includeModule set, the module's member entities get the
                // same color as the module entity.
                if (includeModule && entity.IsModule)
                {
                    entities.Add(entity.GetModuleEntities());
                }
                entities.Add(entity);

                foreach (DbEntity entity2 in entities)
                {
                    entity2.fixColor = color;
                    entity2.forceFixColor = forceFixColor;
                    // A nonzero color moves the entity's id to the tail of every layout's and
                    // viewport's draw list. Color 0 clears the color and the drawings-comparison
                    // flag but leaves draw order as it is.
                    if (color != 0)
                    {
                        entity2.drawingsComparison = isDrawingsComparison;
                        foreach (Layout layout in layouts.Values)
                        {
                            uint entityID2 = entity2.id;
                            layout.DrawEntities.ToTail(entityID2);
                        }
                        foreach (Viewport viewport2 in viewports.Values)
                        {
                            uint entityID2 = entity2.id;
                            viewport2.DrawEntities.ToTail(entityID2);
                        }
                    }
                    else
                    {
                        entity2.drawingsComparison = false;
                    }
                }
            }
            // The shading highlight buffer is reset even when entityID is not found.
            ResetHighlightOfShadingEntitiesBuffer();
        }

        public void SetEntityFixColor(uint entityID, short color, bool isDrawingsComparison, bool forceFixColor)
        {
            SetEntityFixColor(entityID, color, isDrawingsComparison, forceFixColor, false);
        }

        public void SetEntityFixColor(uint entityID, short color, bool isDrawingsComparison)
        {
            SetEntityFixColor(entityID, color, isDrawingsComparison, false, false);
        }

        public void SetEntityFixColor(uint entityID, short color)
        {
            SetEntityFixColor(entityID, color, false, false, false);
        }

        /// <summary>
        /// Clears fix and forced color on every live entity. drawingsComparison and draw-list order
        /// are left unchanged.
        /// </summary>
        public void ResetEntityFixColor()
        {
            foreach (DbEntity entity in entities.Values)
            {
                entity.fixColor = 0;
                entity.forceFixColor = false;
            }
            ResetHighlightOfShadingEntitiesBuffer();
        }

        /// <summary>
        /// Sorts entities into eight buckets by SortNoForExport2D and merges them with
        /// IntegrateExportList. Entities with a value outside 0–7 are left out.
        /// </summary>
        public ExportList GetEntityListForExport2D(Viewport viewport, bool paint)
        {
            ExportList[] array = new ExportList[8];
            for (int i = 0; i < 8; i++)
            {
                array[i] = new ExportList();
            }
            int ownerOrder = 0;
            foreach (DbEntity entity in entities.Values)
            {
                int sortNoForExport2D = entity.SortNoForExport2D;
                if (0 <= sortNoForExport2D && entity.SortNoForExport2D < 8)
                {
                    // Bucket 3 entities are added once as NonePaint. When paint is set and their
                    // PaintSortNoForExport2D is 1 or 2, they are added again as PaintOnly to that
                    // bucket. Example: sort 3 with paint sort 2 puts the entity in buckets 3 and
                    // 2.
                    if (sortNoForExport2D == 3)
                    {
                        array[3].Add(entity, entity.GetZOrderForExport2D(viewport), ownerOrder, ExportList.PaintFlag.NonePaint);
                        if (paint)
                        {
                            int paintSortNoForExport2D = entity.PaintSortNoForExport2D;
                            if (paintSortNoForExport2D == 1 || paintSortNoForExport2D == 2)
                            {
                                array[paintSortNoForExport2D].Add(entity, entity.GetZOrderForExport2D(viewport), ownerOrder, ExportList.PaintFlag.PaintOnly);
                            }
                        }
                    }
                    else
                    {
                        array[sortNoForExport2D].Add(entity, entity.GetZOrderForExport2D(viewport), ownerOrder, ExportList.PaintFlag.Normal);
                    }
                }
                // ownerOrder advances for every entity, including skipped ones, so it records the
                // position in the full enumeration rather than a count of exported entities.
                ownerOrder++;
            }
            // Depth sorting of the two paint buckets needs a viewport, so without one they keep
            // their insertion order.
            if (paint && viewport != null)
            {
                array[1].SortByPointOnViewZ();
                array[2].SortByPointOnViewZ();
            }
            ExportList exportList = new ExportList();
            exportList.IntegrateExportList(array);
            GC.KeepAlive(this);
            return exportList;
        }

        /// <summary>
        /// Makes four passes, for sortNo 0 to 3, so the list is grouped by SortNoForExport3D and
        /// keeps entity order within each group. Entities with any other value are left out.
        /// </summary>
        public List<DbEntity> GetEntityListForExport3D()
        {
            List<DbEntity> list = new List<DbEntity>();
            int sortNo = 0;
            do
            {
                foreach (DbEntity entity in entities.Values)
                {
                    if (entity.SortNoForExport3D == sortNo)
                    {
                        list.Add(entity);
                    }
                }
                sortNo++;
            }
            while (4 > sortNo);
            GC.KeepAlive(this);
            return list;
        }

        public void LoadCacheLightDistributionDatas()
        {
            // Collects distinct, non-empty light keys first, so each distribution file is loaded
            // once however many entities share it; with none, nothing is loaded.
            StringCollection stringCollection = new StringCollection();
            foreach (DbEntity entity in entities.Values)
            {
                string lpKey = entity.GetLpKey();
                if (!string.IsNullOrEmpty(lpKey) && !stringCollection.Contains(lpKey))
                {
                    stringCollection.Add(lpKey);
                }
            }
            if (stringCollection.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            foreach (string lightFileName in stringCollection)
            {
                lpLightDistributionDatas.GetLightDistributionDataFromFile(Application.Directories.Parts.ProgramLuminousPlannerStandard, Application.Directories.Parts.CommonLuminousPlanner, lightFileName);
            }
            GC.KeepAlive(this);
        }

        public void NormalizeEntities()
        {
            entities.Normalize();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds the drill index from scratch. Each drilling entity's center is turned into a
        /// grid key by ToPointIndex, and entities whose centers share a key share one list.
        /// </summary>
        public void UpdateDrillInfos()
        {
            DrillInfo drillInfo;
            List<DrillInfo> list = null;

            drillInfos = new Dictionary<PointIndex, List<DrillInfo>>();
            foreach (DbEntity entity in this.entities.Values)
            {
                if (entity.HasDrill)
                {
                    drillInfo = new DrillInfo();
                    Point drillCenterPoint = entity.DrillCenterPoint;
                    drillInfo.CenterPoint = drillCenterPoint;
                    drillInfo.Primitive = entity.CreateDrillPrimitive();

                    // The factor passed to ToPointIndex must match the one in FindDrillInfo, or
                    // lookups would look under the wrong keys.
                    PointIndex indexPoint = drillInfo.CenterPoint.ToPointIndex(10000d);
                    list = null;
                    if (!drillInfos.TryGetValue(indexPoint, out list))
                    {
                        list = new List<DrillInfo>();
                        drillInfos.Add(indexPoint, list);
                    }
                    list.Add(drillInfo);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns drills whose centers lie inside the box, or an empty list if UpdateDrillInfos
        /// has never run.
        /// </summary>
        public List<DrillInfo> FindDrillInfo(Box boundingBox)
        {
            List<DrillInfo> findList;
            List<DrillInfo> list = null;

            findList = new List<DrillInfo>();
            if (drillInfos == null)
            {
                return findList;
            }
            // Starts both extremes at corner 0 and widens them over the other seven corners,
            // giving the axis-aligned bounds of the box.
            Point minimumPoint = boundingBox.get_Edge(0);
            Point maximumPoint = boundingBox.get_Edge(0);
            for (int index1 = 1; index1 < 8; index1++)
            {
                Point point0 = boundingBox.get_Edge(index1);
                minimumPoint.Minimize(point0);
                maximumPoint.Maximize(point0);
            }

            PointIndex minimumIndexPoint = minimumPoint.ToPointIndex(10000d);
            PointIndex maximumIndexPoint = maximumPoint.ToPointIndex(10000d);
            PointIndex workIndexPoint = new PointIndex();
            // Visits every grid key from the minimum to the maximum index on each axis, inclusive,
            // then filters candidates with a cheap per-axis range test before the exact
            // boundingBox.Contains check.
            for (workIndexPoint.X = minimumIndexPoint.X; workIndexPoint.X <= maximumIndexPoint.X; workIndexPoint.X++)
            {
                for (workIndexPoint.Y = minimumIndexPoint.Y; workIndexPoint.Y <= maximumIndexPoint.Y; workIndexPoint.Y++)
                {
                    for (workIndexPoint.Z = minimumIndexPoint.Z; workIndexPoint.Z <= maximumIndexPoint.Z; workIndexPoint.Z++)
                    {
                        list = null;
                        if (drillInfos.TryGetValue(workIndexPoint, out list))
                        {
                            foreach (DrillInfo drillInfo in list)
                            {
                                double x = drillInfo.CenterPoint.X;
                                if (x >= minimumPoint.X)
                                {
                                    double y = drillInfo.CenterPoint.Y;
                                    if (y >= minimumPoint.Y)
                                    {
                                        double z = drillInfo.CenterPoint.Z;
                                        if (z >= minimumPoint.Z && x <= maximumPoint.X && y <= maximumPoint.Y && z <= maximumPoint.Z && boundingBox.Contains(drillInfo.CenterPoint))
                                        {
                                            findList.Add(drillInfo);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return findList;
        }

        public List<Primitive> GetDrillPrimitives(Box boundingBox)
        {
            // A nonzero externalID routes the query to parentDatabase: the box is shifted by the
            // reference base point into the parent's space, and each returned primitive is shifted
            // back by the negated base point.
            if (externalID != 0)
            {
                Point basePoint = ExternalReferenceBasePoint;
                boundingBox.Move(basePoint);
                var primitives = parentDatabase.GetDrillPrimitives(boundingBox);
                foreach (var primitive in primitives)
                {
                    Point vectorPoint = -basePoint;
                    primitive.Move(vectorPoint);
                }
                GC.KeepAlive(this);
                return primitives;
            }
            else
            {
                // Local drill primitives are cloned so callers cannot change the indexed ones.
                List<Primitive> primitives = new List<Primitive>();
                foreach (DrillInfo drillInfo in FindDrillInfo(boundingBox))
                {
                    primitives.Add(drillInfo.Primitive.Clone());
                }
                // For each external reference, the box is moved by the negated base point into
                // that database's local space, and each found primitive is moved by the base point
                // back into this database's space.
                foreach (ExternalReferenceDatabases.Item dataItem in externalReferenceDatabases)
                {
                    Box newBoundingBox = boundingBox;
                    Point vectorPoint = -dataItem.SettingItem.BasePoint;
                    newBoundingBox.Move(vectorPoint);
                    foreach (DrillInfo drillInfo in dataItem.Database.FindDrillInfo(newBoundingBox))
                    {
                        Primitive drillPrimitive = drillInfo.Primitive.Clone();
                        drillPrimitive.Move(dataItem.SettingItem.BasePoint);
                        primitives.Add(drillPrimitive);
                    }
                }
                GC.KeepAlive(this);
                return primitives;
            }
        }
    }
}
