using System.Windows.Forms;

namespace ValleLia.Entities
{
    /// <summary>
    /// None leaves the created height as entered; the other values pick which height is aligned.
    /// </summary>
    public enum SpotCreateAlignmentHeights
    {
        None,
        TopHeight,
        BottomHeight,
        Height
    }
}
