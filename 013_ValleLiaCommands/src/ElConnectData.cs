namespace ValleLia.Commands
{
    using ValleLia.Entities.Facility;
    using Point = ValleLia.Math.Point;

    /// <summary>
    /// One end of an electric wire linked to a fitting whose part is being changed: the wire, which
    /// end (start or end point) and where it was, and the linkage item it had, so the link can be
    /// made again on the new symbol.
    /// </summary>
    public class ElConnectData
    {
        public ElectricWire Wire;
        public bool Start;
        public Point Point;
        public string Name;
        public string Parameter1;
        public string Parameter2;
    }
}
