using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// What the fire protection check marks, numbered as the check colours
    /// (CheckModeSetting.CheckFireCompartmentColors, in the order of
    /// FireCompartmentCheckModeTypes): a fire damper where a duct passes a compartment takes the
    /// damper colour.
    /// </summary>
    public enum BlueprintCheckFiltersFireProtect
    {
        PenetratedFireDamper = (int)CheckModeSetting.FireCompartmentCheckModeTypes.Damper,
    }
}
