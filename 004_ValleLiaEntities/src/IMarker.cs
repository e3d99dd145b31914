/*
 * Contract that exposes a shape flag, a visibility flag and an integer marker number.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// マーカー
    /// </summary>
    public interface IMarker
    {
        bool IsMarkerShape { get; }
        bool IsVisible { get; }
        int MarkerNo { get; }
    }
}
