/*
 * Base for area calculators: subclasses compute an area from a set of 2D outlines, and the
 * polyface overload gathers each polyface's Vertexs into one such set before calling them.
 */
using ValleLia.Math;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public abstract class CalcArea
    {
        public abstract double GetArea(Point2DArrayArray pointXYsArray);

        public virtual double GetArea(List<Polyface> polyfaceList)
        {
            var pointsList = new Point2DArrayArray();
            foreach (var polyface in polyfaceList)
            {
                pointsList.Add(polyface.Vertexs);
            }
            return GetArea(pointsList);
        }
    }
}
