/*
 * Pairs a property set name, item and value with a fire compartment division type, and provides a
 * list type to hold those pairings.
 */
using System.Collections.Generic;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using static ValleLia.Entities.Entity;
using ValleLia.Tools;
using System.Reflection;

namespace ValleLia.Commands
{
    public class IfcFireCompartmentItem
    {
        public string PsetName;
        public string PsetItem;
        public string PsetValue;
        /// <summary>
        /// The type that the matching set name, item and value map to.
        /// </summary>
        public ValleLia.Tools.FireCompartmentDivisionType FireCompartmentDivisionType;
    }

    [DefaultMember("Item")]
    public class IfcFireCompartmentList : List<IfcFireCompartmentItem>
    {

    }
}
