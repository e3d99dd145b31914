/*
 * Bundles a drawing surface, a selection rectangle, a scale and mode flags as one argument object.
 */
using ValleLia.Math;

namespace ValleLia.Entities
{
    public class DeleteRangeArg
    {
        public enum MovementMode : short
        {
            Erase,
            Copy,
            Move,
            Revise,
        };
        public ValleLia.Drawing.IDrawingSurface DrawingSurface;
        public Rectangle SelectRange;
        public double Scale;
        public bool IsSelectInside;
        public MovementMode Mode;
        public bool Target;
        /// <summary>
        /// Resets only Target to false, and every other field keeps its current value.
        /// </summary>
        public void InitArg()
        {
            this.Target = false;
        }
    }
}
