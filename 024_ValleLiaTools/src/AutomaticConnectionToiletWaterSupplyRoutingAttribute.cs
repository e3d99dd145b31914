/*
 * Extends the toilet routing values with the water supply fields: a per-space valve flag and three
 * vertical pipe takeout values. Each override calls the base version first and then handles the
 * four extra fields, so Load and Save share the base key prefix and Copy keeps the base fields in
 * step.
 */
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    public class AutomaticConnectionToiletWaterSupplyRoutingAttribute : AutomaticConnectionToiletRoutingAttribute
    {
        public bool IsValveEachSpace;
        public double VerticalPipeTakeoutHeight;
        public double VerticalPipeTakeoutValveHeight;
        public double VerticalPipeTakeoutDistance;

        /// <summary>
        /// Passes the first eight arguments to the base constructor unchanged, so verticalHeight
        /// ends up in MainRouteHeight, and stores the last four here.
        /// </summary>
        public AutomaticConnectionToiletWaterSupplyRoutingAttribute(double verticalHeight, double mainRouteSize, double equipmentDistance, double takeoutDistance, [MarshalAs(UnmanagedType.U1)] bool isInsulationEnabled, [MarshalAs(UnmanagedType.U1)] bool isInsulationByPurpose, double insulationThickness, [MarshalAs(UnmanagedType.U1)] bool isInsulationVisible, [MarshalAs(UnmanagedType.U1)] bool isValveEachSpace, double verticalPipeTakeoutHeight, double verticalPipeTakeoutValveHeight, double verticalPipeTakeoutDistance)
            : base(verticalHeight, mainRouteSize, equipmentDistance, takeoutDistance, isInsulationEnabled, isInsulationByPurpose, insulationThickness, isInsulationVisible)
        {
            IsValveEachSpace = isValveEachSpace;
            VerticalPipeTakeoutHeight = verticalPipeTakeoutHeight;
            VerticalPipeTakeoutValveHeight = verticalPipeTakeoutValveHeight;
            VerticalPipeTakeoutDistance = verticalPipeTakeoutDistance;
        }

        public AutomaticConnectionToiletWaterSupplyRoutingAttribute()
        {
        }

        /// <summary>
        /// When the source is a plain routing attribute only the base fields change and the four
        /// water supply fields keep their current values.
        /// </summary>
        public override void Copy(AutomaticConnectionToiletRoutingAttribute source)
        {
            base.Copy(source);
            if (source is AutomaticConnectionToiletWaterSupplyRoutingAttribute automaticConnectionToiletWaterSupplyRoutingAttribute)
            {
                IsValveEachSpace = automaticConnectionToiletWaterSupplyRoutingAttribute.IsValveEachSpace;
                VerticalPipeTakeoutHeight = automaticConnectionToiletWaterSupplyRoutingAttribute.VerticalPipeTakeoutHeight;
                VerticalPipeTakeoutValveHeight = automaticConnectionToiletWaterSupplyRoutingAttribute.VerticalPipeTakeoutValveHeight;
                VerticalPipeTakeoutDistance = automaticConnectionToiletWaterSupplyRoutingAttribute.VerticalPipeTakeoutDistance;
            }
        }

        /// <summary>
        /// Creates this subclass so the Copy call dispatches to the override above and the clone
        /// keeps all twelve fields.
        /// </summary>
        public override AutomaticConnectionToiletRoutingAttribute Clone()
        {
            AutomaticConnectionToiletWaterSupplyRoutingAttribute automaticConnectionToiletWaterSupplyRoutingAttribute = new AutomaticConnectionToiletWaterSupplyRoutingAttribute();
            automaticConnectionToiletWaterSupplyRoutingAttribute.Copy(this);
            return automaticConnectionToiletWaterSupplyRoutingAttribute;
        }

        /// <summary>
        /// Reads the eight base keys and then four more under the same prefix, so with baseKey
        /// "WS." the valve flag comes from "WS.IsValveEachSpace" next to "WS.MainRouteHeight".
        /// </summary>
        public override void Load(SettingsProvider settings, string baseKey)
        {
            base.Load(settings, baseKey);
            settings.GetValue(baseKey + "IsValveEachSpace", ref IsValveEachSpace);
            settings.GetValue(baseKey + "VerticalPipeTakeoutHeight", ref VerticalPipeTakeoutHeight);
            settings.GetValue(baseKey + "VerticalPipeTakeoutValveHeight", ref VerticalPipeTakeoutValveHeight);
            settings.GetValue(baseKey + "VerticalPipeTakeoutDistance", ref VerticalPipeTakeoutDistance);
        }

        /// <summary>
        /// Writes in the same order and under the same keys as Load reads them.
        /// </summary>
        public override void Save(SettingsProvider settings, string baseKey)
        {
            base.Save(settings, baseKey);
            settings.SetValue(baseKey + "IsValveEachSpace", IsValveEachSpace);
            settings.SetValue(baseKey + "VerticalPipeTakeoutHeight", VerticalPipeTakeoutHeight);
            settings.SetValue(baseKey + "VerticalPipeTakeoutValveHeight", VerticalPipeTakeoutValveHeight);
            settings.SetValue(baseKey + "VerticalPipeTakeoutDistance", VerticalPipeTakeoutDistance);
        }
    }
}
