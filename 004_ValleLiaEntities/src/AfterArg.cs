/*
 * Wraps a DbEntities collection in one public field as an argument object.
 */
using ValleLia.Databases;

namespace ValleLia.Entities
{
    public class AfterArg
    {
        public DbEntities entities;
    }
}
