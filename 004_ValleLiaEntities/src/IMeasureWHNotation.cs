/*
 * Contract with an enable flag and a method that fills width and height by ref for two named
 * points and a vector. The method returns success as a bool.
 */
using ValleLia.Math;

namespace ValleLia.Entities
{
    /// <summary>
    /// 寸法のW×H表記ができるエンティティ
    /// </summary>
    public interface IMeasureWHNotation
    {
        bool IsEnableWHNotation { get; }
        bool GetWHLength(string linkedPointName0, string linkedPointName1, Point vector, ref double wLength, ref double hLength);
    }
}
