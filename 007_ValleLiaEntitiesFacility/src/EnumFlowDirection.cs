namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// A purpose's flow direction (Purpose.FlowDirection), as its text gives it: -1 none, 0 the
    /// return (還り), 1 the supply (往き).
    /// </summary>
    public static class EnumFlowDirection
    {
        public const int None = -1;
        public const int Return = 0;
        public const int Supply = 1;
    }
}
