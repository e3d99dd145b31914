/*
 * Holds an entity together with a previous value and an input value, and checks whether a
 * read-back value shows the input took effect.
 */
namespace ValleLia.Commands
{
    using ValleLia.Databases;
    using System.Runtime.InteropServices;

    public class VolumeInputInfo
    {
        public DbEntity Entity;
        public double PrevValue;
        public double InputValue;

        /// <summary>
        /// True only when value differs from PrevValue and exactly equals InputValue. Example: with
        /// PrevValue 5 and InputValue 8, a value of 8 gives true, and 5 or 7 give false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSetSucceed(double value)
        {
            int succeeded;
            if ((this.PrevValue != value) && (this.InputValue == value))
            {
                succeeded = 1;
            }
            else
            {
                succeeded = 0;
            }
            return (succeeded != 0);
        }
    }
}
