/*
 * Describes a light-gauge steel entry: the constructor fixes BunruiKey, string properties go into
 * the keyed data, and Value and Length pass through to base members.
 */
using System;

namespace ValleLia.Tools
{
    public class AggregateDataLightGaugeSteel : AggregateData
    {
        public AggregateDataLightGaugeSteel()
        {
            SetData("BunruiKey", "LightGaugeSteel");
        }

        /// <summary>
        /// GroupKey is the one readable string here, read back from the same key that the setter
        /// writes.
        /// </summary>
        public String GroupKey { get { return GetData("GroupKey"); } set { SetData("GroupKey", value); } }
        public String AssortGroup { set { SetData("AssortGroup", value); } }
        public String Layer { set { SetData("Layer", value); } }
        public String LayerCategory { set { SetData("LayerCategory", value); } }
        public String LayerGroups { set { SetData("LayerGroups", value); } }
        public String Floor { set { SetData("Floor", value); } }
        public String Item { set { SetData("Item", value); } }
        public String Size { set { SetData("Size", value); } }
        public double Value { set { base.Value = value; } }
        public double Length { set { base.Length = value; } }
        public String Unit { set { SetData("Unit", value); } }
    }
}
