/*
 * Sums, over each point array, the XY areas of triangles built from the vertex indices that
 * DivideTriangle returns in groups of three.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public class CalcTriangulationArea : CalcArea
    {
        public override double GetArea(Point2DArrayArray pointXYsArray)
        {
            double area = 0.0;
            foreach (Point2DArray pointXYs in pointXYsArray)
            {
                area = GetTriangulationArea(pointXYs) + area;
            }
            return area;
        }
        
        private double GetTriangulationArea(ValleLia.Math.Point2DArray pointXYs)
{
    // The array is cleaned before triangulation; the index list refers to the cleaned points.
    pointXYs.RemoveContinueNearPoint(true);
    List<short> list = pointXYs.DivideTriangle();
    double area = 0.0;
    int index = 0;
    PointArray pointArray;
    // Reads triples while at least three indices remain. For example, 6 indices give triangles
    // (0,1,2) and (3,4,5), and fewer than 3 give an area of 0.
    if (index < list.Count - 2)
    {
        do
        {
            pointArray = new PointArray();
            pointArray.Add((Point)pointXYs[list[index]]);
            pointArray.Add((Point)pointXYs[list[index + 1]]);
            pointArray.Add((Point)pointXYs[list[index + 2]]);
            area = pointArray.AreaXY() + area;
            index += 3;
        }
        while (index < list.Count - 2);
    }

    return area;
}

    }
}
