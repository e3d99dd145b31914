namespace ValleLia.Entities
{
    /// <summary>
    /// None marks an item that is not a wall, arc wall, floor or beam.
    /// </summary>
    public enum FireCompartmentArchitectureType
    {
        None,
        Wall,
        ArcWall,
        Floor,
        Beam,
    }
}
