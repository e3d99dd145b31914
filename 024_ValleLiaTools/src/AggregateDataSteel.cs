/*
 * Holds a steel item tagged "Steel". String details go to SetData by property name, while
 * Specification, Length and Value are handed to same-named base members, and only GroupKey can be
 * read back here.
 */
using System;

namespace ValleLia.Tools
{
    public class AggregateDataSteel : AggregateData
    {
        public AggregateDataSteel()
        {
            SetData("BunruiKey", "Steel");
        }

        public String GroupKey { get { return GetData("GroupKey"); } set { SetData("GroupKey", value); } }
        public String AssortGroup { set { SetData("AssortGroup", value); } }
        public String Layer { set { SetData("Layer", value); } }
        public String LayerCategory { set { SetData("LayerCategory", value); } }
        public String LayerGroups { set { SetData("LayerGroups", value); } }
        public String Floor { set { SetData("Floor", value); } }
        public String Item { set { SetData("Item", value); } }
        public String Size { set { SetData("Size", value); } }
        /// <summary>
        /// Specification is a string yet skips the keyed store, going to the base member like the
        /// numeric fields.
        /// </summary>
        public String Specification { set { base.Specification = value; } }
        public double Length { set { base.Length = value; } }
        public double Value { set { base.Value = value; } }
        public String Unit { set { SetData("Unit", value); } }
    }
}
