using ValleLia.Math;

namespace ValleLia.Commands
{
    /// <summary>
    /// A drag along the axes of the picking plane: the axes used (X, Y, or Z for both), the
    /// distance and offset along each, and their unit vectors (empty for an axis not used).
    /// </summary>
    public class DragPointInfo
    {
        public View.Axis Axis;
        public double LengthX;
        public double LengthY;
        public Point VectorX;
        public Point VectorY;
        public Point UnitVectorX;
        public Point UnitVectorY;

        public string GetToolTipText()
        {
            return string.Format("X：{0:0.##} mm , Y：{1:0.##} mm", this.LengthX, this.LengthY);
        }
    }
}
