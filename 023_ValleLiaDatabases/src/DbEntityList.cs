using System.Collections.Generic;
using System.Reflection;

namespace ValleLia.Databases
{
    /// <summary>
    /// A custom generic list of DbEntity objects, deriving from List<DbEntity>.
    /// </summary>
    [DefaultMember("Item")]
    public class DbEntityList : List<DbEntity>
    {
        /// <summary>
        /// Creates an empty list; entities are added later through the inherited List members.
        /// </summary>
        public DbEntityList() : base()
        {
        }

    }
}
