/*
 * Carries one set of toilet routing values, main route height and size, two distances and
 * insulation flags, and persists it under keys built from a caller-given prefix. Create picks the
 * concrete type from the use type, and the virtual Copy, Clone, Load and Save let the water supply
 * subclass handle its own fields after these. Unlike the setting classes, Load and Save return
 * nothing and have no previous-mode switch.
 */
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    public class AutomaticConnectionToiletRoutingAttribute
    {
        public double MainRouteHeight;
        public double MainRouteSize;
        public double EquipmentDistance;
        public double TakeoutDistance;
        public bool IsInsulationEnabled;
        public bool IsInsulationByPurpose;
        public double InsulationThickness;
        public bool IsInsulationVisible;

        /// <summary>
        /// The first parameter is named verticalHeight but is stored in MainRouteHeight; the other
        /// arguments map to fields in declaration order.
        /// </summary>
        public AutomaticConnectionToiletRoutingAttribute(double verticalHeight, double mainRouteSize, double equipmentDistance, double takeoutDistance, [MarshalAs(UnmanagedType.U1)] bool isInsulationEnabled, [MarshalAs(UnmanagedType.U1)] bool isInsulationByPurpose, double insulationThickness, [MarshalAs(UnmanagedType.U1)] bool isInsulationVisible)
        {
            MainRouteHeight = verticalHeight;
            MainRouteSize = mainRouteSize;
            EquipmentDistance = equipmentDistance;
            TakeoutDistance = takeoutDistance;
            IsInsulationEnabled = isInsulationEnabled;
            IsInsulationByPurpose = isInsulationByPurpose;
            InsulationThickness = insulationThickness;
            IsInsulationVisible = isInsulationVisible;
        }

        /// <summary>
        /// Leaves every number at 0 and every flag false; Clone and Create use this constructor and
        /// values arrive later through Copy or Load.
        /// </summary>
        public AutomaticConnectionToiletRoutingAttribute()
        {
        }

        /// <summary>
        /// Copies all eight fields; a null source throws NullReferenceException at the first read.
        /// </summary>
        public virtual void Copy(AutomaticConnectionToiletRoutingAttribute source)
        {
            MainRouteHeight = source.MainRouteHeight;
            MainRouteSize = source.MainRouteSize;
            EquipmentDistance = source.EquipmentDistance;
            TakeoutDistance = source.TakeoutDistance;
            IsInsulationEnabled = source.IsInsulationEnabled;
            IsInsulationByPurpose = source.IsInsulationByPurpose;
            InsulationThickness = source.InsulationThickness;
            IsInsulationVisible = source.IsInsulationVisible;
        }

        /// <summary>
        /// Virtual so the subclass can return its own type; this version always builds the base
        /// class, so it carries only the eight base fields.
        /// </summary>
        public virtual AutomaticConnectionToiletRoutingAttribute Clone()
        {
            AutomaticConnectionToiletRoutingAttribute automaticConnectionToiletRoutingAttribute = new AutomaticConnectionToiletRoutingAttribute();
            automaticConnectionToiletRoutingAttribute.Copy(this);
            return automaticConnectionToiletRoutingAttribute;
        }

        /// <summary>
        /// Each key is baseKey plus the field name, for example baseKey "Toilet." reads
        /// "Toilet.MainRouteSize"; Save writes the same eight keys, so the two must change
        /// together.
        /// </summary>
        public virtual void Load(SettingsProvider settings, string baseKey)
        {
            settings.GetValue(baseKey + "MainRouteHeight", ref MainRouteHeight);
            settings.GetValue(baseKey + "MainRouteSize", ref MainRouteSize);
            settings.GetValue(baseKey + "EquipmentDistance", ref EquipmentDistance);
            settings.GetValue(baseKey + "TakeoutDistance", ref TakeoutDistance);
            settings.GetValue(baseKey + "IsInsulationEnabled", ref IsInsulationEnabled);
            settings.GetValue(baseKey + "IsInsulationByPurpose", ref IsInsulationByPurpose);
            settings.GetValue(baseKey + "InsulationThickness", ref InsulationThickness);
            settings.GetValue(baseKey + "IsInsulationVisible", ref IsInsulationVisible);
        }

        public virtual void Save(SettingsProvider settings, string baseKey)
        {
            settings.SetValue(baseKey + "MainRouteHeight", MainRouteHeight);
            settings.SetValue(baseKey + "MainRouteSize", MainRouteSize);
            settings.SetValue(baseKey + "EquipmentDistance", EquipmentDistance);
            settings.SetValue(baseKey + "TakeoutDistance", TakeoutDistance);
            settings.SetValue(baseKey + "IsInsulationEnabled", IsInsulationEnabled);
            settings.SetValue(baseKey + "IsInsulationByPurpose", IsInsulationByPurpose);
            settings.SetValue(baseKey + "InsulationThickness", InsulationThickness);
            settings.SetValue(baseKey + "IsInsulationVisible", IsInsulationVisible);
        }

        /// <summary>
        /// Only WaterSupply yields the subclass with valve and vertical pipe fields; every other
        /// use type yields the plain attribute.
        /// </summary>
        public static AutomaticConnectionToiletRoutingAttribute Create(AutomaticConnectionToiletSettingUseType useType)
        {
            if (useType == AutomaticConnectionToiletSettingUseType.WaterSupply)
            {
                return new AutomaticConnectionToiletWaterSupplyRoutingAttribute();
            }
            return new AutomaticConnectionToiletRoutingAttribute();
        }
    }
}
