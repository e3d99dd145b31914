/*
 * Exposes a read-write rotation angle for an entity's design symbol.
 */
namespace ValleLia.Entities
{
    public interface IDesignSymbolRotateAngle
    {
        double DesignSymbolRotateAngle { get; set; }
    }
}
