/*
 * Contract that returns an entity's array of FireCompartmentPenetrationArgs.FireCompartmentItem.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 防火区画
    /// </summary>
    public interface IFireCompartment
    {
        FireCompartmentPenetrationArgs.FireCompartmentItem[] GetFireCompartmentItems();
    }
}
