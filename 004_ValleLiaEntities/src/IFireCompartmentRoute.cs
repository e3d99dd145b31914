/*
 * Implementers report themselves as an array of fire-compartment penetration route items.
 */
namespace ValleLia.Entities
{
    public interface IFireCompartmentRoute
    {
        FireCompartmentPenetrationArgs.RouteItem[] GetFireCompartmentRouteItems();
    }
}
