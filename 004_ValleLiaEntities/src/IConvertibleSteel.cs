/*
 * Contract for a steel member that gives its placement, depth, base floor name, broken-line flag,
 * size-table item and primitive for conversion.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System.Runtime.InteropServices;

namespace ValleLia.Entities
{
    public interface IConvertibleSteel
    {
        Point GetNormal();
        Point GetVector();
        /// <summary>
        /// Normal and vector are set together in one call, so callers cannot change one without
        /// supplying the other.
        /// </summary>
        void SetNormalAndVector(Point normal, Point vector);
        Point GetBasePoint();
        void SetBasePoint(Point value);
        double GetDepth();
        void SetDepth(double value);
        string GetBaseFloorName();
        void SetBaseFloorName(string value);
        /// <summary>
        /// U1 marshals the bool as a single byte, here and on the setter parameter, when crossing
        /// into native code.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetHaveBrokenLine();
        void SetHaveBrokenLine([MarshalAs(UnmanagedType.U1)] bool value);
        /// <summary>
        /// HeightA, HeightB, DepthC, DepthD and unit weight have setters only; this interface
        /// declares no getters for them.
        /// </summary>
        void SetHeightA(double value);
        void SetHeightB(double value);
        void SetDepthC(double value);
        void SetDepthD(double value);
        void SetUnitWeight(double value);
        SteelSizeTable.Item GetSteelSizeTableItem();
        IPrimitive GetPrimitive();
    }
}
