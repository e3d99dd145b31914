namespace ValleLia.Math
{
    /// <summary>
    /// Calc's tests in the extension form callers write (<c>length.IsNearZero()</c>); Calc is a struct
    /// and cannot hold them.
    /// </summary>
    public static class CalcExtensions
    {
        public static bool IsNearZero(this double value) => Calc.IsNearZero(value);
    }
}
