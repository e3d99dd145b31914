/*
 * Plain mutable holder pairing a minimum and maximum point with one entity, unvalidated.
 */
using ValleLia.Entities;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
    public class AutoWiringHiddenLineRangeInfo
    {
        public Point Minimum;
        public Point Maximum;
        public Entity Entity;
    }
}
