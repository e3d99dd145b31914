/*
 * Bit-flag options, where None (zero) means no option is set.
 */
using System;

namespace ValleLia.Web.CloudStorage
{
    /// <summary>
    /// Each new option needs its own power of two, so bitwise combinations stay distinct.
    /// </summary>
    [Flags]
    public enum CloudStorageFileManagerOptions
    {
        None = 0,
        GlobalCache = 1,
    }
}
