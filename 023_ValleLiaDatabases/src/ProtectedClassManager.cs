/*
 * Adds to the tools-level ProtectedClassManager an abstract factory that concrete managers
 * implement to create a new DatabaseFile.
 */
using ValleLia.Primitives;
using ValleLia.Shading;

namespace ValleLia.Databases
{
    public abstract class ProtectedClassManager : ValleLia.Tools.ProtectedClassManager
    {
        public abstract DatabaseFile NewDatabaseFile();
    }
}
