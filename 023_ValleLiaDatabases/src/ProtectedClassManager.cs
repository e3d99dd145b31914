using ValleLia.Primitives;
using ValleLia.Shading;

namespace ValleLia.Databases
{
    /// <summary>
    /// Abstract factory so each application supplies its own database file type.
    /// </summary>
    public abstract class ProtectedClassManager : ValleLia.Tools.ProtectedClassManager
    {
        /// <summary>
        /// Implementations return a new file object for the caller to own.
        /// </summary>
        public abstract DatabaseFile NewDatabaseFile();

        /// <summary>
        /// A new file object from the manager the program handed in; the plain drawing file when
        /// the program handed in none of this part's kind.
        /// </summary>
        public static DatabaseFile CreateDatabaseFile()
        {
            ProtectedClassManager manager = Application.ProtectedClassManager as ProtectedClassManager;
            return (manager != null) ? manager.NewDatabaseFile() : new PlainDatabaseFile();
        }
    }
}
