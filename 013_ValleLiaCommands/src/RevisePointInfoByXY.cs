/*
 * Carries a point revised by two lengths along separate vectors within a view plane, and builds a
 * tooltip whose axis labels depend on that plane; GetToolTipText reads only Plane, LengthX and
 * LengthY.
 */
using ValleLia.Math;

namespace ValleLia.Commands
{
    public class RevisePointInfoByXY
    {
        public View.Axis Axis;

        public View.Plane Plane;

        public double LengthX;

        public double LengthY;

        public double BaseAngle;

        public Point Point;
        public Point VectorX;
        public Point VectorY;

        public string GetToolTipText()
        {
            // Stays null when Plane matches none of the cases below, so callers can receive null.
            string text = null;
            // LengthX always fills the first slot and LengthY the second; only the labels change,
            // e.g. Plane YZ with 10 and 2.345 gives "Y：10 mm , Z：2.35 mm".
            switch (this.Plane)
            {
                case View.Plane.XY:
                    text =
                        string.Format("X：{0:0.##} mm , Y：{1:0.##} mm", this.LengthX, this.LengthY);
                    break;

                case View.Plane.XZ:
                    text =
                        string.Format("X：{0:0.##} mm , Y：{1:0.##} mm", this.LengthX, this.LengthY);
                    break;

                case View.Plane.YX:
                    text =
                        string.Format("Y：{0:0.##} mm , Z：{1:0.##} mm", this.LengthX, this.LengthY);
                    break;

                case View.Plane.YZ:
                    text =
                        string.Format("Y：{0:0.##} mm , Z：{1:0.##} mm", this.LengthX, this.LengthY);

                    break;

                case View.Plane.ZX:
                    text =
                        string.Format("X：{0:0.##} mm , Z：{1:0.##} mm", this.LengthX, this.LengthY);
                    break;

                case View.Plane.ZY:
                    text =
                        string.Format("X：{0:0.##} mm , Z：{1:0.##} mm", this.LengthX, this.LengthY);
                    break;
            }
            return text;
        }
    }
}
