namespace ValleLia.Commands
{
    /// <summary>
    /// One named set of the values of a duct control damper: its type, the type of its wings,
    /// the length in a rectangular and in a round duct, and whether it is a fixed entry (one the
    /// user cannot remove) or one the user added.
    /// </summary>
    public class DuctCtrlDamperData
    {
        public string Name = string.Empty;
        public int TypeIndex;
        public int WingsTypeIndex;
        public double LengthInRect;
        public double LengthInCircle;
        public bool Fixed;
    }
}
