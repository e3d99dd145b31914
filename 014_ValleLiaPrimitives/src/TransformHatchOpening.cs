/*
 * Maps an opening's clockwise outline through the public Matrix field into 2D points, and supplies
 * a fixed expand threshold of 0.001.
 */
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
    public class TransformHatchOpening : ITransformOpening
    {
        public Matrix Matrix;

        /// <summary>Returns the opening's clockwise points transformed by this matrix
        /// as a Point2DArray</summary>
        public virtual Point2DArray TranslateVertices(Opening opening, DivideSetting divideSetting)
        {
            PointArray parray = opening.GetClockwisePoints(divideSetting).GetPointArray();
            // Uses whatever Matrix holds at call time, so assign it before calling.
            parray *= this.Matrix;
            return new Point2DArray(parray);            
        }

        public virtual double GetExpandThreshold()
        {
            return 1.0 / 1000.0;
        }
    }
}
