/*
 * Pairs a property set name, item and value with a FireProofStructure value, and provides a list
 * type to collect those pairings.
 */
using System.Collections.Generic;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using static ValleLia.Entities.Entity;
using ValleLia.Tools;
using System.Reflection;

namespace ValleLia.Commands
{
    public class IfcFireProofStructureItem
    {
        public string PsetName;
        public string PsetItem;
        public string PsetValue;
        public FireProofStructure FireProofStructure;
    }

    [DefaultMember("Item")]
    public class IfcFireProofStructureList : List<IfcFireProofStructureItem>
    {

    }
}
