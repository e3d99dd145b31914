/*
 * Holds a scale factor, a base point and an input flag as public mutable fields, with Reset to
 * clear them, Copy to take another instance's values and IsEqual to compare all three.
 */
using ValleLia.Math;

namespace ValleLia.Commands
{
    public class SelectedScale
    {
        public double Scale;
        public Point BasePoint;
        public bool InputKey;

        public void Reset()
        {
            Scale = 0;
            BasePoint = Point.Empty;
            InputKey = false;
        }

        public void Copy(SelectedScale sourceItem)
        {
            Scale = sourceItem.Scale;
            BasePoint = sourceItem.BasePoint;
            InputKey = sourceItem.InputKey;
        }

        public bool IsEqual(SelectedScale item)
        {
            // Doubles are compared exactly, so scales that differ only by rounding count as
            // different.
            return Scale == item.Scale
                   && BasePoint == item.BasePoint
                   && InputKey == item.InputKey;
        }
    }
}
