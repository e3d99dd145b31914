/*
 * Holds IfcItem<T> entries as a plain List, adding only a default-member attribute.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ValleLia.Commands
{
    [DefaultMember("Item")]
    public class IfcItemList<T> : List<IfcItem<T>>
    {
        /// <summary>
        /// Starts empty; entries are added through the inherited List methods.
        /// </summary>
        public IfcItemList() : base()
        {
        }
    }
}
