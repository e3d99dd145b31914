/*
 * Plain data holder pairing a uint ID with a name string.
 */
namespace ValleLia.Drawing
{
    public class LayerFolder
    {
        public uint ID;

        public string Name;
    }
}
