/*
 * Holds two DbEntities fields, entities and addEntities, plus a nested MovementMode enum.
 */
using ValleLia.Databases;

namespace ValleLia.Entities
{
    public class BeforeArg
    {
        public enum MovementMode : short
        {
            Move,
            Delate,
        };
        public DbEntities entities;
        public DbEntities addEntities;
    }
}
