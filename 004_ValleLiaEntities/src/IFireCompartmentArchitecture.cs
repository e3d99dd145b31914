/*
 * Implementers return their building elements as fire-compartment penetration architecture items.
 */
namespace ValleLia.Entities
{
    public interface IFireCompartmentArchitecture
    {
        FireCompartmentPenetrationArgs.ArchitectureItem[] GetFireCompartmentArchitectureItems();
    }
}
