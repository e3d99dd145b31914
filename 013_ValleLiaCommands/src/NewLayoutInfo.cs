/*
 * Holds a layout ID and a uint-to-uint viewport map that starts null.
 */
namespace ValleLia.Commands
{
    using System.Collections.Generic;

    public class NewLayoutInfo
    {
        public uint LayoutID;
        public Dictionary<uint, uint> ViewportMappingDict;
    }
}
