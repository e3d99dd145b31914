/*
 * Holds a tolerance, a maximum angle pitch and two integer limits as public fields. Clone builds a
 * fresh instance and fills it through Copy, and IsEquals compares two instances.
 */
using System;

namespace ValleLia.Math
{
    public class DivideSetting
    {
        public double Epsilon;
        public double AnglePitchMaximum;
        public int Maximum;
        public int Minimum;

        public DivideSetting Clone()
        {
            DivideSetting o = new DivideSetting();
            o.Copy(this);
            return o;
        }

        public void Copy(DivideSetting source)
        {
            Epsilon = source.Epsilon;
            AnglePitchMaximum = source.AnglePitchMaximum;
            Maximum = source.Maximum;
            Minimum = source.Minimum;
        }

        /// <summary>
        /// Returns false when either argument is null, even when both are; the doubles match
        /// through Calc.IsNearValue and the integers must be equal.
        /// </summary>
        public static bool IsEquals(DivideSetting x, DivideSetting y)
        {
            if (((x != null) && (y != null)) && ((Calc.IsNearValue(x.Epsilon, y.Epsilon) && Calc.IsNearValue(x.AnglePitchMaximum, y.AnglePitchMaximum)) && ((x.Maximum == y.Maximum) && (x.Minimum == y.Minimum))))
            {
                return true;
            }
            return false;
        }
    }
}
