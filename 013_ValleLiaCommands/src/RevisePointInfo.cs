/*
 * Carries a revised point with its angle, length and reference angles, and formats the angle and
 * length for a tooltip.
 */
using System;

namespace ValleLia.Commands
{
    public class RevisePointInfo
    {
        public int Mode = 0;
        public double Angle;
        public double Length;

        public double BaseAngle;
        public double HoldAngle;

        public ValleLia.Math.Point Point;

        public string GetToolTipText()
        {
            return string.Format("{0:0.##} °, {1:0.##} mm", this.Angle, this.Length);
        }
    }
}
