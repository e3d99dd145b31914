/*
 * Builds an aggregate record tagged "Electric" at construction. Callers fill it through properties
 * whose setters pass the string to SetData under the property's own name, while Value goes
 * straight to the base member.
 */
using System;

namespace ValleLia.Tools
{
    public class AggregateDataElectric : AggregateData
    {
        public AggregateDataElectric()
        {
            // This runs before any property setter, so every instance carries this BunruiKey even
            // if the caller sets nothing else.
            SetData("BunruiKey", "Electric");
        }

        public String GroupKey { set { SetData("GroupKey", value); } }
        public String AssortGroup { set { SetData("AssortGroup", value); } }
        public String Layer { set { SetData("Layer", value); } }
        public String LayerCategory { set { SetData("LayerCategory", value); } }
        public String LayerGroups { set { SetData("LayerGroups", value); } }
        public String ItemCategory { set { SetData("ItemCategory", value); } }
        public String ElectricMaterial { set { SetData("ElectricMaterial", value); } }
        public String SizeElectric { set { SetData("SizeElectric", value); } }
        public String BoardName { set { SetData("BoardName", value); } }
        public String CircuitNumber { set { SetData("CircuitNumber", value); } }
        public String ArticleMark { set { SetData("ArticleMark", value); } }
        public String LengthCategorize { set { SetData("LengthCategorize", value); } }
        public String ConstructDivision { set { SetData("ConstructDivision", value); } }
        public String WiringMaterial { set { SetData("WiringMaterial", value); } }
        public String Floor { set { SetData("Floor", value); } }
        /// <summary>
        /// Unlike Value in the sibling record types, this one can also be read back, returning
        /// whatever the base member holds, so callers can check the amount without casting to
        /// AggregateData.
        /// </summary>
        public double Value { get { return base.Value; } set { base.Value = value; } }
        public String Unit { set { SetData("Unit", value); } }
        public String Note { set { SetData("Note", value); } }
    }
}
