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

        /// <summary>
        /// Adds value to the 64-bit number at position as one atomic step, seen by every process
        /// that maps the same memory, and returns the sum.
        /// </summary>
        public static unsafe long Add(this System.IO.MemoryMappedFiles.MemoryMappedViewAccessor accessor, long position, long value)
        {
            EnsureSafe(accessor, position, sizeof(long));
            byte* pointer = null;
            var handle = accessor.SafeMemoryMappedViewHandle;
            handle.AcquirePointer(ref pointer);
            try
            {
                return System.Threading.Interlocked.Add(ref *(long*)(pointer + accessor.PointerOffset + position), value);
            }
            finally
            {
                handle.ReleasePointer();
            }
        }
    }
}
