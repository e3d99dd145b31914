using ValleLia.Databases;

namespace ValleLia.Entities.Architecture.Tests
{
    /// <summary>A document-less database with a backup open, so entities can be created and edited.</summary>
    internal static class TestDatabase
    {
        public static Database Create()
        {
            Database db = new Database((Document)null);
            db.BeginBackup("Test");
            return db;
        }
    }
}
