/*
 * Covers the database's backup cycle. Entities are created and edited between BeginBackup and
 * EndBackup. Committing records one named undo step. Cancelling or RestoreBackup puts entities
 * back as they were when the backup began. ValueEntity gives the tests a single int whose value
 * shows whether an edit survived.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using Xunit;

namespace ValleLia.Databases.Tests
{
    /// <summary>
    /// An entity with one value, so a test sees whether an edit was taken back.
    /// </summary>
    public class ValueEntity : DbEntity
    {
        /// <summary>
        /// The only state the tests inspect after an undo or a restore.
        /// </summary>
        public int Value;

        public override string EntityType { get { return "ValueEntity"; } }

        /// <summary>
        /// Builds a fresh entity carrying only Value, without calling the base class.
        /// </summary>
        public override DbEntity Clone()
        {
            ValueEntity clone = new ValueEntity();
            clone.Value = this.Value;
            return clone;
        }

        /// <summary>
        /// Calls base.Copy first so the base entity state is copied, then Value. The cast throws if
        /// the source is not a ValueEntity.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            this.Value = ((ValueEntity)sourceEntity).Value;
        }
    }

    /// <summary>
    /// The entities of a database and the backup a command's edits go into: committing records
    /// an undo step, cancelling takes back what was created, edited and deleted since BeginBackup.
    /// </summary>
    public class DatabaseBackupTests
    {
        /// <summary>
        /// Must be called while a backup is open, so the new entity is recorded in it and can be
        /// removed again by a cancel.
        /// </summary>
        private static ValueEntity Create(Database db, int value)
        {
            ValueEntity entity = (ValueEntity)db.CreateEntity(typeof(ValueEntity));
            entity.Value = value;
            return entity;
        }

        [Fact]
        public void CommittedEntitiesAreFoundByIdAndMakeOneUndoStep()
        {
            // A null Document is enough for these tests; the database runs without one.
            Database db = new Database((Document)null);
            db.BeginBackup("Create");
            ValueEntity a = Create(db, 1);
            ValueEntity b = Create(db, 2);

            // With these arguments EndBackup commits and returns true because the backup held
            // changes. A first argument of true cancels instead, as the cancel test shows.
            Assert.True(db.EndBackup(false, true, false));

            Assert.NotEqual(a.ID, b.ID);
            Assert.Same(a, db.FindEntity(a.ID));
            Assert.Same(b, db.FindEntity(b.ID));
            // One backup with two creations makes a single undo step named after BeginBackup.
            Assert.Equal(new[] { "Create" }, db.GetUndoList());
            Assert.Equal(1, db.UndoCount);
        }

        [Fact]
        public void AnEmptyBackupRecordsNoStep()
        {
            Database db = new Database((Document)null);
            db.BeginBackup("Nothing");

            // Nothing was created, edited or deleted, so EndBackup returns false and no undo step
            // is added.
            Assert.False(db.EndBackup(false, true, false));
            Assert.Equal(0, db.UndoCount);
        }

        [Fact]
        public void CancelTakesBackCreatedEditedAndDeletedEntities()
        {
            Database db = new Database((Document)null);
            db.BeginBackup("Create");
            ValueEntity edited = Create(db, 1);
            ValueEntity deleted = Create(db, 2);
            db.EndBackup(false, true, false);

            db.BeginBackup("Change");
            // Backup must come before the edit so the old Value (1) is kept. The cancel at 213
            // depends on it.
            edited.Backup();
            edited.Value = 10;
            db.DeleteEntity(deleted.ID);
            ValueEntity created = Create(db, 3);
            // A deletion takes effect at once, before the backup ends.
            Assert.Null(db.FindEntity(deleted.ID));

            // Cancelling returns false and records no step, so UndoCount stays at the 1 from
            // "Create".
            Assert.False(db.EndBackup(true, false, false));

            // The same instances come back, with Value restored from 10 to 1. The deleted entity
            // reappears, and the entity created during the backup is gone.
            Assert.Same(edited, db.FindEntity(edited.ID));
            Assert.Equal(1, edited.Value);
            Assert.Same(deleted, db.FindEntity(deleted.ID));
            Assert.Null(db.FindEntity(created.ID));
            Assert.Equal(1, db.UndoCount);
        }

        [Fact]
        public void RestoreBackupKeepsTheBackupOpenForFurtherEdits()
        {
            Database db = new Database((Document)null);
            db.BeginBackup("Create");
            ValueEntity entity = Create(db, 1);
            db.EndBackup(false, true, false);

            db.BeginBackup("Change");
            entity.Backup();
            entity.Value = 5;
            // Reverts Value from 5 to 1 but leaves the "Change" backup open. Later edits go into
            // it after another Backup call.
            db.RestoreBackup(true);
            Assert.Equal(1, entity.Value);

            entity.Backup();
            entity.Value = 7;
            Assert.True(db.EndBackup(false, true, false));
            Assert.Equal(7, entity.Value);
            // The undo list runs newest first, and only 7 survives in the "Change" step.
            Assert.Equal(new[] { "Change", "Create" }, db.GetUndoList());
        }
    }
}
