/*
 * Groups the fields of one room-specification value, which callers set directly because the
 * constructor takes no arguments.
 */
using System;

namespace ValleLia.Tools
{
    public class RoomSpecificationValueKey
    {
        public UInt32 ExternalId;
        public string Classification;
        public string Title;
        public string Floor;
        public string Room;
        public int RowIndex;
        public bool AutoUnit;
        public string ManualUnit;

        public RoomSpecificationValueKey()
        {
        }
    }
}
