/*
 * Holds the toilet-specific automatic connection settings: five routing attributes (water supply,
 * hot water supply, soil water, waste water, vent) plus a sanitary routing method and three
 * numeric distances. The attributes can be reached through named properties or through an indexer
 * keyed by use type, and GetExistSettingUseTypes lists the use types that indexer serves. Load and
 * Save first defer to the base class and stop if it fails, then write each attribute under its own
 * key prefix followed by the scalar values. Copy deep-copies the attributes by cloning, and Clone
 * builds a fresh instance and fills it through Copy.
 */
using System;

namespace ValleLia.Tools
{
    public class AutomaticConnectionToiletSetting : AutomaticConnectionSetting
    {
        /// <summary>
        /// Typed as the water-supply subclass, unlike the other four, so the indexer setter must
        /// cast when this slot is assigned.
        /// </summary>
        private AutomaticConnectionToiletWaterSupplyRoutingAttribute routingAttributeWaterSupply;
        private AutomaticConnectionToiletRoutingAttribute routingAttributeHotWaterSupply;
        private AutomaticConnectionToiletRoutingAttribute routingAttributeSoilWater;
        private AutomaticConnectionToiletRoutingAttribute routingAttributeWasteWater;
        private AutomaticConnectionToiletRoutingAttribute routingAttributeVent;
        /// <summary>
        /// Public fields start at zero and are read or written directly by Load, Save and Copy.
        /// </summary>
        public AutomaticConnectionToiletSettingSanitaryRoutingMethod SanitaryRoutingMethod = 0;
        public double TolerateEquipmentDistance = 0;
        public double CombineMainLineRange = 0;
        public double AvoidMainLineOffset = 0;

        public override AutomaticConnectionSettingType SettingType
        {
            get { return AutomaticConnectionSettingType.Toilet; }
        }
        public AutomaticConnectionToiletWaterSupplyRoutingAttribute RoutingAttributeWaterSupply
        {
            get { return routingAttributeWaterSupply; }
        }
        public AutomaticConnectionToiletRoutingAttribute RoutingAttributeHotWaterSupply
        {
            get { return routingAttributeHotWaterSupply; }
        }
        public AutomaticConnectionToiletRoutingAttribute RoutingAttributeSoilWater
        {
            get { return routingAttributeSoilWater; }
        }
        public AutomaticConnectionToiletRoutingAttribute RoutingAttributeWasteWater
        {
            get { return routingAttributeWasteWater; }
        }
        public AutomaticConnectionToiletRoutingAttribute RoutingAttributeVent
        {
            get { return routingAttributeVent; }
        }
        /// <summary>
        /// IndexerName gives the indexer the name RoutingAttribute for languages that see it as a
        /// named property; C# callers still use setting[useType].
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("RoutingAttribute")]
        public AutomaticConnectionToiletRoutingAttribute this[AutomaticConnectionToiletSettingUseType useType]
        {
            get
            {
                // Maps each use type to its backing field; any value outside the five cases falls
                // through to return null.
                switch (useType)
                {
                    case AutomaticConnectionToiletSettingUseType.WaterSupply:
                        return routingAttributeWaterSupply;
                    case AutomaticConnectionToiletSettingUseType.HotWaterSupply:
                        return routingAttributeHotWaterSupply;
                    case AutomaticConnectionToiletSettingUseType.SoilWater:
                        return routingAttributeSoilWater;
                    case AutomaticConnectionToiletSettingUseType.WasteWater:
                        return routingAttributeWasteWater;
                    case AutomaticConnectionToiletSettingUseType.Vent:
                        return routingAttributeVent;
                }
                return null;
            }
            set
            {
                // Any use type outside the five cases is silently ignored, so the assignment has
                // no effect.
                switch (useType)
                {
                    case AutomaticConnectionToiletSettingUseType.WaterSupply:
                        // The explicit cast throws InvalidCastException if a non-null value is not
                        // the water-supply subclass; null passes the cast and clears the slot.
                        routingAttributeWaterSupply = (AutomaticConnectionToiletWaterSupplyRoutingAttribute)value;
                        break;
                    case AutomaticConnectionToiletSettingUseType.HotWaterSupply:
                        routingAttributeHotWaterSupply = value;
                        break;
                    case AutomaticConnectionToiletSettingUseType.SoilWater:
                        routingAttributeSoilWater = value;
                        break;
                    case AutomaticConnectionToiletSettingUseType.WasteWater:
                        routingAttributeWasteWater = value;
                        break;
                    case AutomaticConnectionToiletSettingUseType.Vent:
                        routingAttributeVent = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns a new array on each call, in the same order as the indexer cases, so callers may
        /// modify it without affecting later calls.
        /// </summary>
        public static AutomaticConnectionToiletSettingUseType[] GetExistSettingUseTypes()
        {
            return new AutomaticConnectionToiletSettingUseType[]
            {
                AutomaticConnectionToiletSettingUseType.WaterSupply,
                AutomaticConnectionToiletSettingUseType.HotWaterSupply,
                AutomaticConnectionToiletSettingUseType.SoilWater,
                AutomaticConnectionToiletSettingUseType.WasteWater,
                AutomaticConnectionToiletSettingUseType.Vent,
            };
        }

        /// <summary>
        /// Returns false without touching any routing attribute or scalar field when the base load
        /// fails.
        /// </summary>
        public override bool Load(SettingsProvider settings, string key, bool isPreviousMode)
        {
            if (!base.Load(settings, key, isPreviousMode))
                return false;

            // Each attribute gets its own prefix built from the key, the literal
            // "RoutingAttribute", the enum name and a dot; with key "Toilet." this gives
            // "Toilet.RoutingAttributeWaterSupply.".
            routingAttributeWaterSupply.Load(settings, key + "RoutingAttribute" + AutomaticConnectionToiletSettingUseType.WaterSupply + ".");
            routingAttributeHotWaterSupply.Load(settings, key + "RoutingAttribute" + AutomaticConnectionToiletSettingUseType.HotWaterSupply + ".");
            routingAttributeSoilWater.Load(settings, key + "RoutingAttribute" + AutomaticConnectionToiletSettingUseType.SoilWater + ".");
            routingAttributeWasteWater.Load(settings, key + "RoutingAttribute" + AutomaticConnectionToiletSettingUseType.WasteWater + ".");
            routingAttributeVent.Load(settings, key + "RoutingAttribute" + AutomaticConnectionToiletSettingUseType.Vent + ".");

            // The current value is passed to GetEnum and the result is assigned back to the field.
            this.SanitaryRoutingMethod = settings.GetEnum<AutomaticConnectionToiletSettingSanitaryRoutingMethod>(key + "SanitaryRoutingMethod", this.SanitaryRoutingMethod);
            // The numeric fields are passed by ref so the provider writes into them directly.
            settings.GetValue(key + "TolerateEquipmentDistance", ref this.TolerateEquipmentDistance);
            settings.GetValue(key + "CombineMainLineRange", ref this.CombineMainLineRange);
            settings.GetValue(key + "AvoidMainLineOffset", ref this.AvoidMainLineOffset);
            // Keeps this instance reachable until the load has finished.
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Mirrors Load: the same key prefixes and names are written, so a saved setting can be
        /// read back by Load under the same key.
        /// </summary>
        public override bool Save(SettingsProvider settings, string key, bool isPreviousMode)
        {
            if (!base.Save(settings, key, isPreviousMode))
                return false;

            routingAttributeWaterSupply.Save(settings, key + "RoutingAttribute" + AutomaticConnectionToiletSettingUseType.WaterSupply + ".");
            routingAttributeHotWaterSupply.Save(settings, key + "RoutingAttribute" + AutomaticConnectionToiletSettingUseType.HotWaterSupply + ".");
            routingAttributeSoilWater.Save(settings, key + "RoutingAttribute" + AutomaticConnectionToiletSettingUseType.SoilWater + ".");
            routingAttributeWasteWater.Save(settings, key + "RoutingAttribute" + AutomaticConnectionToiletSettingUseType.WasteWater + ".");
            routingAttributeVent.Save(settings, key + "RoutingAttribute" + AutomaticConnectionToiletSettingUseType.Vent + ".");

            settings.SetValue<AutomaticConnectionToiletSettingSanitaryRoutingMethod>(key + "SanitaryRoutingMethod", this.SanitaryRoutingMethod);
            settings.SetValue(key + "TolerateEquipmentDistance", this.TolerateEquipmentDistance);
            settings.SetValue(key + "CombineMainLineRange", this.CombineMainLineRange);
            settings.SetValue(key + "AvoidMainLineOffset", this.AvoidMainLineOffset);
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// The base part is always copied; the toilet fields are copied only when the source is
        /// itself a toilet setting, and are otherwise left as they were.
        /// </summary>
        public override void Copy(AutomaticConnectionSetting source)
        {
            base.Copy(source);
            AutomaticConnectionToiletSetting setting = source as AutomaticConnectionToiletSetting;
            if (setting != null)
            {
                // Cloning each attribute means the copy never shares attribute objects with the
                // source, so later edits to one do not show in the other.
                this.routingAttributeWaterSupply = (AutomaticConnectionToiletWaterSupplyRoutingAttribute)setting.routingAttributeWaterSupply.Clone();
                this.routingAttributeHotWaterSupply = setting.routingAttributeHotWaterSupply.Clone();
                this.routingAttributeSoilWater = setting.routingAttributeSoilWater.Clone();
                this.routingAttributeWasteWater = setting.routingAttributeWasteWater.Clone();
                this.routingAttributeVent = setting.routingAttributeVent.Clone();
                this.SanitaryRoutingMethod = setting.SanitaryRoutingMethod;
                this.TolerateEquipmentDistance = setting.TolerateEquipmentDistance;
                this.CombineMainLineRange = setting.CombineMainLineRange;
                this.AvoidMainLineOffset = setting.AvoidMainLineOffset;
            }
        }
        /// <summary>
        /// Builds a fresh instance and fills it through Copy, so base and toilet fields are
        /// duplicated in one path.
        /// </summary>
        public override AutomaticConnectionSetting Clone()
        {
            AutomaticConnectionToiletSetting clone = new AutomaticConnectionToiletSetting();
            clone.Copy(this);
            return clone;
        }
    }
}
