using System;
using System.Runtime.CompilerServices;

namespace ValleLia.Web.Synchronization
{
    public static class MemoryMappedViewAccessorInterlocked
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void EnsureSafe(System.IO.MemoryMappedFiles.MemoryMappedViewAccessor accessor, long position, int size)
        {
            if (!accessor.CanRead)
                throw new NotSupportedException();

            if (!accessor.CanWrite)
                throw new NotSupportedException();

            // A read or write of size bytes at position must fit inside the view.
            if (accessor.Capacity < position + size)
                throw new ArgumentOutOfRangeException();
        }
    }
}
