using ValleLia.Drawing;

namespace ValleLia.Entities
{
    // Argument passed to methods in IDrawFloorRange to support drawing of floor range
    public class DrawFloorRangeArg
    {
        public IDrawingSurface DrawingSurface;
    }

    /// <summary>
    /// Interface to support drawing of floorrange.  This is an optional interface that can be 
    /// implemented by an entity, which then supports drawing of floor range outline.  Otherwise 
    /// the default drawing tool will be used.
    /// </summary>
    public interface IDrawFloorRange
    {
        /// <summary>
        /// Reports whether floor range outline drawing is enabled for this entity; the drawing
        /// surface arrives through arg.
        /// </summary>
        bool EnabledDrawFloorRange(DrawFloorRangeArg arg);

        /// <summary>
        /// True when the entity draws the outline itself; otherwise the default drawing tool is
        /// used.
        /// </summary>
        bool IsDrawFloorRange(DrawFloorRangeArg arg);             
    }
}
