/*
 * Declares contracts that entities implement: dividing a point array within a viewport, trimming
 * or extend-only trimming relative to a selected point, and reporting which interference-avoidance
 * categories apply.
 */
using System.Runtime.InteropServices;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Entities
{
    public interface IDivide
    {
        void Divide(Viewport viewport, PointArray points);
    }

    public interface ITrimming
    {
        /// <summary>
        /// The U1 marshaling makes isExtendOnly cross a native boundary as a one-byte value rather
        /// than the default four-byte BOOL.
        /// </summary>
        void Trimming([MarshalAs(UnmanagedType.U1)] bool isExtendOnly, Viewport viewport, PointArray points, Point selectPoint);
    }

    public interface IsAvoidingInterferenceTarget
    {
        bool IsAvoidingInterferencePipeRoute
        {
            // Each flag getter returns a one-byte boolean for the same interop layout.
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        bool IsAvoidingInterferenceDuctRoute
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        bool IsAvoidingInterferenceBeam
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        bool IsAvoidingInterferenceMachine
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
    }
}
