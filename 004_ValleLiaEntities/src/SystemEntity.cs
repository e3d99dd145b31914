/*
 * Serializable abstract base over DbEntity, adding only a parameterless constructor.
 */
using ValleLia.Databases;
using System;

namespace ValleLia.Entities
{
    [Serializable]
    public abstract class SystemEntity : DbEntity
    {
        public SystemEntity() : base()
        {
        }
    }
}
