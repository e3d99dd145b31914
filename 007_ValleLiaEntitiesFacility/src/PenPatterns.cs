namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// Pen patterns of a line, as the layers number them (1, the layers' default, is solid; 2 is
    /// broken, as the steel primitives use it).
    /// </summary>
    public enum PenPatterns : short
    {
        SolidLine = 1,
        BrokenLine = 2,
    }
}
