/*
 * Decides whether a set of drawing primitives forms a laceway wire for ElectricReplace. It
 * repeatedly takes the longest line or arc and throws it away when it matches the article-line
 * length or counts as a mark for the given wired lists. The first longest shape that is not
 * discarded decides the result. A line needs an equal-length, same-direction partner beside it,
 * with no arc joined by end and hit to either line. The method also reads and can set the shared
 * articleLineLength field, so later calls see a value learned here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Primitives;
using System.Drawing;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using ValleLia.Commands.Electric;
using Form = System.Windows.Forms.Form;
using Point = ValleLia.Math.Point;
using Arc = ValleLia.Primitives.Arc;
using EllipseArc = ValleLia.Primitives.EllipseArc;
using Line = ValleLia.Primitives.Line;


namespace ValleLia.Commands.Electric
{
    public partial class ElectricReplace : ElectricCommand
    {

        #region 莵ｵ譽・
        /// <summary>
        /// Returns true only for the paired-line case with no arc touching either line, and false
        /// for every other path, including running out of shapes.
        /// </summary>
        bool IsLacewayWire(PrimitiveList primitives, List<PrimitiveList> wiredPrimitiveLists)
        {
            // Works on a copy so the removals below leave the caller's list untouched.
            PrimitiveList shapes = new PrimitiveList();
            foreach (Primitive pr in primitives)
            {
                shapes.Add(pr);
            }
            double maxLength = 0.0;
            PrimitiveList lWires = new PrimitiveList();
            while (shapes.Count != 0)
            {
                double length = 0.0;
                int n, j = -1, i, k = -1;
                // Lines are measured with LengthXY and arcs with Length, and other primitive types
                // are never chosen; because the comparison is strict, the first of several equally
                // long shapes wins.
                for (i = 0; i < shapes.Count; i++)
                {
                    if (shapes[i] is Line)
                    {
                        Line pr = (Line)shapes[i];
                        double d = pr.Shape.LengthXY();
                        if (j == -1 || d > length)
                        {
                            length = d;
                            n = i;
                            j = n;
                        }
                    }
                    else if (shapes[i] is Arc)
                    {
                        Arc pr = (Arc)shapes[i];
                        double d = pr.Shape.Length();
                        if (j == -1 || d > length)
                        {
                            length = d;
                            n = i;
                            j = n;
                        }
                    }
                }
                // No line or arc is left to judge, so the loop ends and the method returns false.
                if (j == -1)
                {
                    break;
                }
                if (length > maxLength)
                {
                    maxLength = length;
                }
                double artLineLength = articleLineLength;
                // A shape near the known article-line length, or one IsMarkPrimitive accepts, is
                // treated as marking and dropped instead of being judged as wire.
                if ((artLineLength != 0.0 && Calc.IsNearValue(length, artLineLength)) || IsMarkPrimitive(shapes[j], wiredPrimitiveLists))
                {
                    // The first condition above needs a nonzero length, so learning happens only
                    // through a mark primitive, and only once some shape seen so far was longer
                    // than 1200.
                    if (articleLineLength == 0.0 && maxLength > 1200.0)
                    {
                        articleLineLength = length;
                    }
                    if (!(shapes[j] is Line))
                    {
                        if (shapes[j] is Arc || shapes[j] is EllipseArc)
                        {
                            shapes.RemoveAt(j);
                        }
                    }
                    else
                    {
                        shapes.RemoveAt(j);
                        // Also drops every other line of about the same length; for example, a
                        // 250-long mark with two more 250-long lines removes all three, and n--
                        // stays on the index after each removal.
                        for (n = 0; n < shapes.Count; n++)
                        {
                            if (shapes[n] is Line)
                            {
                                double d1 = ((Line)shapes[n]).Shape.LengthXY();
                                if (Calc.IsNearValue(d1, length))
                                {
                                    shapes.RemoveAt(n);
                                    n--;
                                }
                            }
                        }
                    }
                    // When everything was marking, the loop breaks and the method returns false.
                    if (shapes.Count == 0)
                    {
                        break;
                    }
                }
                else
                {
                    // The longest non-marking shape being an arc rules out a wire at once.
                    if (shapes[j] is Arc)
                    {
                        return false;
                    }
                    else
                    {
                        lWires.Add(shapes[j]);
                        // Looks for the first other line that can pair with the longest line; k
                        // keeps its index.
                        for (n = 0; n < shapes.Count; n++)
                        {
                            if (n != j && shapes[n] is Line)
                            {
                                Line pr2 = (Line)shapes[n];
                                // The valvavan product near 1 means the partner points the same way, so
                                // reversed lines do not match. This assumes Vector is a unit
                                // vector.
                                if (Calc.IsNearValue(Point.Valvavan(((Line)shapes[j]).Shape.Vector, pr2.Shape.Vector), 1.0))
                                {
                                    Point vector = ((Line)shapes[j]).Shape.Vector;
                                    Point middle = pr2.Shape.Middle;
                                    // Valvavan of the midpoint offset with the direction near
                                    // zero, plus equal length, accepts a partner such as two
                                    // 800-long lines drawn side by side without sliding along each
                                    // other.
                                    if (Calc.IsNearZero(Point.Valvavan(((Line)shapes[j]).Shape.Middle - middle, vector)) && Calc.IsNearValue(((Line)shapes[j]).Shape.LengthXY(), pr2.Shape.LengthXY()))
                                    {
                                        k = n;
                                        break;
                                    }
                                }
                            }
                        }
                        if (k != -1)
                        {
                            Arc arc3;
                            Line arc1 = (Line)shapes[k];
                            int shapeIndex = 0;
                            if (0 < shapes.Count)
                            {
                                while (true)
                                {
                                    // Only arcs other than the two paired lines are tested against
                                    // them.
                                    if (shapeIndex != j && shapeIndex != k && shapes[shapeIndex] is Arc)
                                    {
                                        arc3 = (Arc)shapes[shapeIndex];
                                        ConnectResult connectResult = IsConnect(((Line)shapes[j]).Shape, arc3.Shape);
                                        // An arc joined by end and hit to the longest line means
                                        // the pair is not a wire.
                                        if ((connectResult & ConnectResult.End) != ConnectResult.None && (connectResult & ConnectResult.Hit) != ConnectResult.None)
                                        {
                                            bool flag = false;
                                            GC.KeepAlive(this);
                                            return flag;
                                        }
                                        ConnectResult Start = IsConnect(arc1.Shape, arc3.Shape);
                                        // An arc joined the same way to the partner also ends the
                                        // loop, leading to the false return below.
                                        if ((Start & ConnectResult.End) != ConnectResult.None && (Start & ConnectResult.Hit) != ConnectResult.None)
                                        {
                                            break;
                                        }
                                    }
                                    shapeIndex++;
                                    // Every shape was checked and no arc touched either line, so
                                    // the pair counts as a wire.
                                    if (shapeIndex >= shapes.Count)
                                    {
                                        GC.KeepAlive(this);
                                        return true;
                                    }
                                }
                                bool flag1 = false;
                                GC.KeepAlive(this);
                                return flag1;
                            }
                            else
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                        }
                        else
                        {
                            // Without a matching partner the longest line alone does not make a
                            // wire.
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
            }
            // Reached only through the breaks above, when no shape decided the result.
            GC.KeepAlive(this);
            return false;
        }
        #endregion

    }
}
