using ValleLia.Databases;

namespace ValleLia.Entities.General.Tests
{
    /// <summary>A document-less database with a backup open, so entities can be created and edited.</summary>
    internal static class TestDatabase
    {
        public static T Create<T>() where T : class
        {
            Database db = new Database((Document)null);
            db.BeginBackup("Test");
            return (T)(object)db.CreateEntity(typeof(T));
        }
    }
}
