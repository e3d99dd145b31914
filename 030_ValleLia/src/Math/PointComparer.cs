/*
 * Orders points by the double each returns from ComponentsOfVector against one fixed vector, so
 * sorting ranks points along it.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Math {
    public class PointComparer : IComparer<ValleLia.Math.Point> {

        private Point vector;
        public PointComparer(Point vector) {
            this.vector = vector;
        }
        public virtual int Compare(Point pointX, Point pointY) {
            double d1 = pointX.ComponentsOfVector(vector);
            double d2 = pointY.ComponentsOfVector(vector);
            if (d1 == d2) {
                return 0;
            }
            else if (d1 < d2) {
                return -1;
            }
            // Also reached when either value is NaN, since both earlier tests are then false.
            return 1;
        }
    }
}
