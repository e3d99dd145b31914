/*
 * Read-only view of a system marker: its comment list, class name and tab name.
 */
using ValleLia.Tools;

namespace ValleLia.Entities {
    /// <summary>
    /// システムのマーカー
    /// </summary>
    public interface ISystemMarker {
        MarkerCommentList Comments { get; }
        string ClassName { get; }
        string TabName { get; }
    }
}
