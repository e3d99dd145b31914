/*
 * Sets the record's BunruiKey to "Architecture" on construction. Every other property is
 * write-only, and all of them except Value pass their string to SetData under the property's own
 * name.
 */
using System;

namespace ValleLia.Tools
{
    public class AggregateDataArchitecture : AggregateData
    {
        public AggregateDataArchitecture()
        {
            SetData("BunruiKey", "Architecture");
        }

        public String GroupKey { set { SetData("GroupKey", value); } }
        public String AssortGroup { set { SetData("AssortGroup", value); } }
        public String Layer { set { SetData("Layer", value); } }
        public String LayerCategory { set { SetData("LayerCategory", value); } }
        public String LayerGroups { set { SetData("LayerGroups", value); } }
        public String Floor { set { SetData("Floor", value); } }
        public String Group1 { set { SetData("Group1", value); } }
        public String MachineName { set { SetData("MachineName", value); } }
        public String ModelNumber { set { SetData("ModelNumber", value); } }
        /// <summary>
        /// Value goes to the base member and hides it, so a reference of this type can only assign
        /// it.
        /// </summary>
        public double Value { set { base.Value = value; } }
        public String Unit { set { SetData("Unit", value); } }
    }
}
