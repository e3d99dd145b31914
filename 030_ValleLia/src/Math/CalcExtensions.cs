namespace ValleLia.Math
{
    /// <summary>
    /// Calc's (and Angle's) helpers in the extension form callers write (<c>length.IsNearZero()</c>);
    /// Calc is a struct and cannot hold them.
    /// </summary>
    public static class CalcExtensions
    {
        public static bool IsNearZero(this double value) => Calc.IsNearZero(value);
        public static bool IsNearValue(this double value1, double value2) => Calc.IsNearValue(value1, value2);
        public static bool IsNearValue(this double value1, double value2, double epsilon) => Calc.IsNearValue(value1, value2, epsilon);
        public static double RoundUp(this double value, int digits) => Calc.RoundUp(value, digits);
        public static double ToRadian(this double degree) => Angle.ToRadian(degree);
    }
}
