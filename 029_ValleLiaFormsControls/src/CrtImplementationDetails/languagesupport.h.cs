/*
 * An opaque eight-byte struct marked as a native C++ class; its single long field only fixes the
 * size.
 */
namespace CrtImplementationDetails
{
    [System.Runtime.CompilerServices.NativeCppClass]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct LanguageSupport
    {
        private long __dummy;
    }
}
