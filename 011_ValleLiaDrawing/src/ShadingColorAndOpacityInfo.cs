/*
 * Plain data holder grouping layer and layer-group names with three color values and two opacity
 * numbers.
 */
using ValleLia.Tools;

namespace ValleLia.Drawing
{
    public class ShadingColorAndOpacityInfo
    {
        public string LayerName;
        public string LayerGroupName;
        public uint CGColor;
        public uint LayerCGColor;
        public uint LayerPenColor;
        public short LayerOpacity;
        public short LayerGroupOpacity;
    }
}
