/*
 * Builds a record tagged with BunruiKey "SleeveOrInsert". Apart from Value, which goes to the base
 * member, each property setter stores its string through SetData under a key matching the property
 * name, and none of them can be read back through this type.
 */
using System;

namespace ValleLia.Tools
{
    public class AggregateDataSleeve : AggregateData
    {
        public AggregateDataSleeve()
        {
            SetData("BunruiKey", "SleeveOrInsert");
        }

        public String GroupKey { set { SetData("GroupKey", value); } }
        public String AssortGroup { set { SetData("AssortGroup", value); } }
        public String Layer { set { SetData("Layer", value); } }
        public String LayerCategory { set { SetData("LayerCategory", value); } }
        public String LayerGroups { set { SetData("LayerGroups", value); } }
        public String Floor { set { SetData("Floor", value); } }
        public String Item { set { SetData("Item", value); } }
        public String Size { set { SetData("Size", value); } }
        public String PurposeKind { set { SetData("PurposeKind", value); } }
        public String PurposeGroup { set { SetData("PurposeGroup", value); } }
        public String Purpose { set { SetData("Purpose", value); } }
        public String Support { set { SetData("Support", value); } }
        /// <summary>
        /// Value is assigned through the base member rather than through SetData.
        /// </summary>
        public double Value { set { base.Value = value; } }
        public String Unit { set { SetData("Unit", value); } }
    }
}
