/*
 * Read-only description of an entity's purpose: its category, a name string, a type string and a
 * single-use flag.
 */
using ValleLia.Tools;

namespace ValleLia.Entities {
    /// <summary>
    /// 用途
    /// </summary>
    public interface IPurpose {
        PurposeCategory PurposeCategory { get; }
        string PurposeName { get; }
        string PurposeType { get; }
        /// <summary>
        /// 単線で使うならば真
        /// </summary>
        bool UseSingle { get; }
    }
}
