/*
 * Holds an X and Y value and an input flag as public mutable fields; Reset zeroes them, Copy takes
 * each field from another instance, and IsEqual compares all three.
 */
namespace ValleLia.Commands
{
    public class SelectedVectorOnPlane
    {
        public double XValue;
        public double YValue;
        public bool InputKey;

        public void Reset()
        {
            XValue = 0;
            YValue = 0;
            InputKey = false;
        }

        /// <summary>
        /// A null source throws on the first read, before any field has been changed.
        /// </summary>
        public void Copy(SelectedVectorOnPlane sourceItem)
        {
            XValue = sourceItem.XValue;
            YValue = sourceItem.YValue;
            InputKey = sourceItem.InputKey;
        }

        public bool IsEqual(SelectedVectorOnPlane item)
        {
            return XValue == item.XValue
                   && YValue == item.YValue
                   && InputKey == item.InputKey;
        }
    }
}
