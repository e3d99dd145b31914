/*
 * Carries a drag length and its vectors, showing the length as a tooltip.
 */
using System;

namespace ValleLia.Commands
{
    public class HoldDragPointInfo
    {
        public double Length;

        public ValleLia.Math.Point Vector;

        public ValleLia.Math.Point UnitVector;
        public string GetToolTipText()
        {
            return string.Format("{0:0.##} mm", this.Length);
        }
    }
}
