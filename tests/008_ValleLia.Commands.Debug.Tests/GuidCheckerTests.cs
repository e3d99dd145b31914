using System.Linq;
using ValleLia.Databases;
using Xunit;

namespace ValleLia.Commands.Debug.Tests
{
    /// <summary>
    /// An entity with nothing but what the database gives it (ID and GUID).
    /// </summary>
    public class PlainEntity : DbEntity
    {
        public override string EntityType { get { return "PlainEntity"; } }

        public override DbEntity Clone() { return new PlainEntity(); }
    }

    /// <summary>
    /// The GUID checker's rule: entities of one database that share a GUID are found together.
    /// </summary>
    public class GuidCheckerTests
    {
        private static DbEntity Create(Database db, string guid)
        {
            DbEntity entity = db.CreateEntity(typeof(PlainEntity));
            entity.GUID = guid;
            return entity;
        }

        [Fact]
        public void SharedGuidsAreFoundWithEveryEntityHoldingThem()
        {
            Database db = new Database((Document)null);
            db.BeginBackup("Create");
            DbEntity a = Create(db, "G1");
            DbEntity b = Create(db, "G2");
            DbEntity c = Create(db, "G1");
            Create(db, "");
            Create(db, "");
            DbEntity d = Create(db, "G3");
            DbEntity e = Create(db, "G3");
            DbEntity f = Create(db, "G3");
            db.EndBackup(false, true, false);

            var duplicates = GuidCheckerDialog.FindDuplicates(db);

            // Unique and empty GUIDs are not reported; each shared one is, with all its holders.
            Assert.Equal(new[] { "G1", "G3" }, duplicates.Select(p => p.Key).ToArray());
            Assert.Equal(new[] { a.ID, c.ID }, duplicates[0].Value.Select(x => x.ID).ToArray());
            Assert.Equal(new[] { d.ID, e.ID, f.ID }, duplicates[1].Value.Select(x => x.ID).ToArray());
        }

        [Fact]
        public void DistinctGuidsGiveNoDuplicates()
        {
            Database db = new Database((Document)null);
            db.BeginBackup("Create");
            Create(db, "G1");
            Create(db, "G2");
            db.EndBackup(false, true, false);

            Assert.Empty(GuidCheckerDialog.FindDuplicates(db));
        }
    }
}
