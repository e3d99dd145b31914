/*
 * Two enums classify fire-compartment building elements; the second covers only walls and floors,
 * with no None member.
 */
namespace ValleLia.Entities
{
    public enum FireCompartmentArchitectureType
    {
        None,
        Wall,
        ArcWall,
        Floor,
        Beam,
    }

    /// <summary>
    /// 防火区画の貫通先の種類。値リスト FireCompartmentEntityType の値の名前
    /// </summary>
    public enum FireCompartmentEntityType
    {
        Wall,
        Floor,
    }
}
