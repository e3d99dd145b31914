using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia
{
    /// <summary>
    /// The IFC entity classes of each IFC schema version, looked up by class name. Every version
    /// has its table, empty until classes are added.
    /// </summary>
    public class IfcEntityInfosDic : Dictionary<IfcSchemaVersionInfo.Versions, IfcEntityInfos>
    {
        public IfcEntityInfosDic()
        {
            foreach (IfcSchemaVersionInfo.Versions version in Enum.GetValues(typeof(IfcSchemaVersionInfo.Versions)))
            {
                this[version] = new IfcEntityInfos();
            }
        }
    }

    /// <summary>The IFC entity classes of one schema version, by class name, any case.</summary>
    public class IfcEntityInfos : Dictionary<string, IfcEntityInfo>
    {
        public IfcEntityInfos() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public void Add(IfcEntityInfo info)
        {
            this[info.Id] = info;
        }

        /// <summary>The class of that name, null when the schema has none.</summary>
        public IfcEntityInfo GetIfcEntityInfo(string entityClass)
        {
            IfcEntityInfo info;
            if (string.IsNullOrEmpty(entityClass) || !TryGetValue(entityClass, out info))
            {
                return null;
            }
            return info;
        }

        /// <summary>The type class when the schema has it, else the entity class.</summary>
        public IfcEntityInfo GetIfcEntityInfo(string entityClass, string typeClass)
        {
            return GetIfcEntityInfo(typeClass) ?? GetIfcEntityInfo(entityClass);
        }

        /// <summary>The class that has the named class among its children, null at the top.</summary>
        public IfcEntityInfo GetParentIfcEntityInfo(string entityClass)
        {
            foreach (IfcEntityInfo info in Values)
            {
                if (info.ChildClassCount > 0 && info.ChildClassList.ContainsKey(entityClass))
                {
                    return info;
                }
            }
            return null;
        }
    }
}
