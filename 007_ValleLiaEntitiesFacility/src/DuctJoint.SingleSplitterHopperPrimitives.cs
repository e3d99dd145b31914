/*
 * Builds the single-line drawing symbols for a duct joint of one of four shapes and returns them
 * as a keyed Primitives collection. Each builder maps the view's Z axis back into model space and
 * passes it to GetSameDirectionChainItem, which returns the chain that points along the viewing
 * direction and reports, through a ref argument, a chain where another slope starts. When neither
 * is reported, the symbol is drawn in plan from the chained items' centre points, vectors and
 * single-line lengths, each length scaled by the mark interpolater. When one is reported, V marks
 * are drawn at that chain, and connecting lines or hopper lines lead to it from the other chains.
 * The builders share only the joint's items, settings and transform, and each one calls
 * GC.KeepAlive(this) before it returns.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Entities.Facility
{
    using Arc = ValleLia.Primitives.Arc;
    using Color = System.Drawing.Color;
    using Line = ValleLia.Math.Line;
    using Math = System.Math;
    using Point = ValleLia.Math.Point;
    using Primitives = ValleLia.Primitives.Primitives;

    public partial class DuctJoint : DuctParts, IMeasure, IModifyOnAxis, IDordeNoExport, ISmokeExhaustDiffuser, IIFCExportInsulationThickness
    {
        /// <summary>
        /// Draws a three-chain joint. Chains 1 and 2 are the branch ends, and chain 3 sets the
        /// direction of the joining line. In plan it draws either straight stubs or two arcs, plus
        /// a joining line. Otherwise it draws V marks and connecting lines toward the vertical
        /// chain.
        /// </summary>
        private Primitives GetPrimitivesSingleSeparater(IDrawingSurface drawingSurface)
        {
            Primitives primitives = new();
            Arc arc;
            double rotateAngle;
            int arcSide;
            double halfTan;
            double sweepAngle;
            short verticalChainNo;
            double sideSign;
            double arcRadius;
            double oppositeAngle;
            short startOfAnotherSlope = default;
            bool isExpression = default;
            ContainerNode containerNode = null;
            // Running the unit Z vector through the reverse matrix gives the viewing direction in
            // model coordinates. GetSameDirectionChainItem compares the chains against it and may
            // also set startOfAnotherSlope.
            Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
            var point = Point.ZVector * transformReverseMatrix;
            verticalChainNo = GetSameDirectionChainItem(point, ref startOfAnotherSlope);
            // Every single-line length below is multiplied by this factor. For example, a length
            // of 10 with an interpolater of 0.5 becomes 5.
            double markInterpolater = GetMarkInterpolater(drawingSurface);
            // The plan symbol is built only when no chain is vertical and no slope start was
            // reported. Any positive value for either one selects the vertical-view branch
            // instead.
            if (verticalChainNo <= 0 && startOfAnotherSlope <= 0)
            {
                // When the mark scale is too small to show, a separate collection holding one
                // dummy point at BasePoint is returned. None of the lines or arcs below are built
                // in that case.
                if (IsHideMarkScale(drawingSurface, markInterpolater))
                {
                    Primitives primitives3 = new();
                    var basePoint = BasePoint;
                    var key = "DummyPoint";
                    primitives3.Add(key, GetDummyPointPrimitive(basePoint));
                    GC.KeepAlive(this);
                    return primitives3;
                }
                // Lengths are requested per chain number, so each branch stub and the main
                // extension can differ in length.
                double singleLength1 = GetSingleLength(1, drawingSurface) * markInterpolater;
                double singleLength2 = GetSingleLength(2, drawingSurface) * markInterpolater;
                double singleLength3 = GetSingleLength(3, drawingSurface) * markInterpolater;
                var centerPoint = this.get_ChainedItem(1).CenterPoint;
                var centerPoint2 = this.get_ChainedItem(2).CenterPoint;
                var vector = this.get_ChainedItem(1).Vector;
                var vector2 = this.get_ChainedItem(2).Vector;
                Line line = default;
                // Square marks use only straight segments: one stub from each branch centre along
                // its own vector, then a line between the two centres that is extended along chain
                // 3.
                if (IsSquareDuctJointMark())
                {
                    line.S = centerPoint;
                    line.E = centerPoint2;
                    var point2 = line.S + (vector * singleLength1);
                    var key = "line1";
                    primitives.Add(key, GetPrimitivesSingleLine(line.S, point2));
                    var point3 = line.E + (vector2 * singleLength2);
                    var key2 = "line2";
                    primitives.Add(key2, GetPrimitivesSingleLine(line.E, point3));
                    var vector3 = this.get_ChainedItem(3).Vector;
                    // Coincident centres give a zero-length line whose direction carries no
                    // meaning, so the orientation test is skipped for them.
                    if (!line.S.IsNear(line.E))
                    {
                        var vector4 = line.Vector;
                        // The swap makes the line run with chain 3's vector before E is pushed
                        // outward. For example, S at x=0 and E at x=-10 with vector3 along +x
                        // gives a component of -10, so after the swap E sits at 0 and then moves
                        // to 0 + singleLength3.
                        if (vector4.ComponentsOfVector(vector3) < 0.0)
                        {
                            line.Swap();
                        }
                    }
                    var point4 = line.E + (vector3 * singleLength3);
                    line.E = point4;
                }
                else
                {
                    // The rounded symbol draws one arc per branch in chain 3's plane, then joins
                    // the two arc ends that the checks below select.
                    var chainedItem = GetChainedItem(3);
                    var basePoint2 = BasePoint;
                    // Subtracts the normal component of chain 3's centre offset from BasePoint,
                    // moving its point into the plane through BasePoint that is normal to chain 3.
                    var cenPoint3 = chainedItem.CenterPoint - basePoint2;
                    var point4 = chainedItem.Normal * cenPoint3.ComponentsOfVector(chainedItem.Normal);
                    chainedItem.Point -= point4;
                    // Signed angle, measured about the reversed chain 3 normal, from chain 3's
                    // vector to chain 2's vector. oppositeAngle is the same angle turned half a
                    // revolution.
                    rotateAngle = Plane.GetRotateAngle(-chainedItem.Normal, chainedItem.Vector, vector2);
                    oppositeAngle = rotateAngle + 180.0;
                    // halfTan is tan(|rotateAngle + 180| / 2). For rotateAngle = 90 that is tan(135°) = -1, which
                    // sets arcSide to -1 and makes arcRadius equal to singleLength2.
                    halfTan = Math.Tan(Angle.ToRadian(Math.Abs(oppositeAngle * 0.5)));
                    // arcSide is +1 unless the angle is near +90 or -90, or halfTan is negative.
                    // For example, rotateAngle = -120 gives tan(30°) ≈ 0.577 and a side of +1,
                    // while rotateAngle = 120 gives tan(150°) ≈ -0.577 and a side of -1.
                    if (!Calc.IsNearValue(rotateAngle, 90.0) && !Calc.IsNearValue(rotateAngle, -90.0) && !(halfTan < 0.0))
                    {
                        arcSide = 1;
                    }
                    else
                    {
                        arcSide = -1;
                    }
                    // A positive halfTan near -90 degrees restores the side to +1. rotateAngle =
                    // -90 gives halfTan = tan(45°) = 1, so the -1 from the test above becomes +1.
                    if (halfTan > 0.0)
                    {
                        int keptSide;
                        if (!Calc.IsNearValue(rotateAngle, -90.0))
                        {
                            keptSide = arcSide;
                        }
                        else
                        {
                            keptSide = 1;
                        }
                        arcSide = keptSide;
                    }
                    // The radius grows as the branch angle opens. With singleLength2 = 10 and
                    // rotateAngle = -120, the radius is 10 / 0.577 ≈ 17.3.
                    arcRadius = Math.Abs(singleLength2 / halfTan);
                    arc = new Arc();
                    // The centre is offset sideways along chain 3's Y axis by the radius, on the
                    // side chosen by sideSign.
                    var point5 = chainedItem.YVector * arcRadius;
                    sideSign = arcSide;
                    var point6 = point5 * sideSign;
                    var point7 = chainedItem.Vector * Math.Abs(singleLength3 / halfTan);
                    sweepAngle = 180.0 - rotateAngle;
                    // The centre is shifted back along the chained vector by tan((180 - rotateAngle) / 2),
                    // so the arc meets the branch at the scaled distance.
                    var point8 = point7 * Math.Tan(Angle.ToRadian(sweepAngle * 0.5)) * sideSign;
                    // The arc centre starts at the branch centre, moved back along chain 3 by the
                    // scaled shift and sideways by the radius offset.
                    var point9 = centerPoint2 - point8 + point6;
                    arc.Shape.Center = point9;
                    // Removes the normal component of the branch centre's offset from chain 3's
                    // centre, so the arc lies in chain 3's plane.
                    var point10 = chainedItem.CenterPoint;
                    var cenPoint6 = centerPoint2 - point10;
                    var point11 = chainedItem.Normal * cenPoint6.ComponentsOfVector(chainedItem.Normal);
                    arc.Shape.Center -= point11;
                    // Positive angles sweep from rotateAngle through 180 - rotateAngle. Otherwise the arc starts
                    // at zero and sweeps rotateAngle + 180.
                    if (rotateAngle > 0.0)
                    {
                        arc.Shape.StartAngle = rotateAngle;
                        arc.Shape.SweepAngle = sweepAngle;
                    }
                    else
                    {
                        arc.Shape.StartAngle = 0.0;
                        arc.Shape.SweepAngle = oppositeAngle;
                    }
                    // The arc's normal is the same reversed normal that rotateAngle was measured
                    // about. Its reference direction is the reversed Y axis, so the start and
                    // sweep angles above are taken from that direction.
                    var normal = -chainedItem.Normal;
                    arc.Shape.Normal = normal;
                    var vector4 = -chainedItem.YVector;
                    arc.Shape.Vector = vector4;
                    arc.Shape.Radius = arcRadius;
                    primitives.Add("arc1", arc);
                    // The joining line starts at the arc's start. If that point differs from its
                    // own projection onto chain 3, the arc's end is used instead.
                    var point12 = arc.Shape.S;
                    line.S = point12;
                    var point13 = arc.Shape.S;
                    var vector5 = chainedItem.Project(point13);
                    var arcStart = arc.Shape.S;
                    if (!arcStart.IsNear(vector5))
                    {
                        var point14 = arc.Shape.E;
                        line.S = point14;
                    }
                    // Repeats the construction for chain 1. Here singleLength1 sets the radius,
                    // singleLength3 again sets the shift, and the chosen arc end becomes line.E.
                    rotateAngle = Plane.GetRotateAngle(-chainedItem.Normal, chainedItem.Vector, vector);
                    oppositeAngle = rotateAngle + 180.0;
                    halfTan = Math.Tan(Angle.ToRadian(Math.Abs(oppositeAngle * 0.5)));
                    if (!Calc.IsNearValue(rotateAngle, 90.0) && !Calc.IsNearValue(rotateAngle, -90.0) && !(halfTan < 0.0))
                    {
                        arcSide = 1;
                    }
                    else
                    {
                        arcSide = -1;
                    }
                    if (halfTan > 0.0)
                    {
                        int keptSide;
                        if (!Calc.IsNearValue(rotateAngle, -90.0))
                        {
                            keptSide = arcSide;
                        }
                        else
                        {
                            keptSide = 1;
                        }
                        arcSide = keptSide;
                    }
                    arcRadius = Math.Abs(singleLength1 / halfTan);
                    arc = new Arc();
                    var point15 = chainedItem.YVector * arcRadius;
                    sideSign = arcSide;
                    var point16 = point15 * sideSign;
                    var point17 = chainedItem.Vector * Math.Abs(singleLength3 / halfTan);
                    sweepAngle = 180.0 - rotateAngle;
                    var point18 = point17 * Math.Tan(Angle.ToRadian(sweepAngle * 0.5)) * sideSign;
                    var point19 = centerPoint - point18 + point16;
                    arc.Shape.Center = point19;
                    var point20 = chainedItem.CenterPoint;
                    var cenPoint = centerPoint - point20;
                    var point21 = chainedItem.Normal * cenPoint.ComponentsOfVector(chainedItem.Normal);
                    arc.Shape.Center -= point21;
                    if (rotateAngle > 0.0)
                    {
                        arc.Shape.StartAngle = rotateAngle;
                        arc.Shape.SweepAngle = sweepAngle;
                    }
                    else
                    {
                        arc.Shape.StartAngle = 0.0;
                        arc.Shape.SweepAngle = oppositeAngle;
                    }
                    var normal2 = -chainedItem.Normal;
                    arc.Shape.Normal = normal2;
                    var vector6 = -chainedItem.YVector;
                    arc.Shape.Vector = vector6;
                    arc.Shape.Radius = arcRadius;
                    primitives.Add("arc2", arc);
                    var point22 = arc.Shape.S;
                    line.E = point22;
                    var point23 = arc.Shape.S;
                    var vector7 = chainedItem.Project(point23);
                    var point24 = arc.Shape.S;
                    if (!point24.IsNear(vector7))
                    {
                        var point25 = arc.Shape.E;
                        line.E = point25;
                    }
                }
                // When both ends coincide, no joining line is added, so a zero-length segment is
                // never stored.
                if (!line.S.IsNear(line.E))
                {
                    ValleLia.Primitives.Line shape = new();
                    shape.Shape = line;
                    primitives.Add("line", shape);
                }
            }
            else
            {
                // Vertical view: the container node is fetched first because
                // IsSingleEdgeSymbolAndEdgeShape can replace it and set isExpression through ref.
                containerNode = GetContainerNode();
                if (verticalChainNo > 0)
                {
                    var chainedItem2 = GetChainedItem(verticalChainNo);
                    // The V mark at the vertical chain is drawn with an empty scale array, and
                    // each returned key gets an "S" suffix so it stays separate from the plain
                    // keys.
                    if (IsSingleEdgeSymbolAndEdgeShape(chainedItem2, drawingSurface, ref containerNode, ref isExpression))
                    {
                        var scale = Array.Empty<double>();
                        var primitives4 = GetPrimitivesSingleVMark(chainedItem2, this[drawingSurface.BaseViewportID], drawingSurface, scale);
                        foreach (var key2 in primitives4.Keys)
                        {
                            var arg = key2;
                            var key3 = "S";
                            primitives.Add(arg + key3, primitives4[key2]);
                        }
                    }
                    // Chain numbers 1 to 3, except the vertical one, each get a connecting line
                    // from the vertical chain, keyed "line" plus the number. A null result adds
                    // nothing.
                    var chainNo = 1;
                    do
                    {
                        if (chainNo != verticalChainNo)
                        {
                            var primitives5 = GetPrimitivesConnectChainSingle(chainedItem2, items[(short)chainNo], drawingSurface, isExpression);
                            if (primitives5 != null)
                            {
                                primitives.Add("line" + chainNo, primitives5);
                            }
                        }
                        chainNo++;
                    } while (chainNo < 4);
                }
                // When no chain is vertical but another slope starts, the V mark is drawn at that
                // chain with angles 0 and 180, and its keys get an "E" suffix.
                if (verticalChainNo == 0 && startOfAnotherSlope > 0)
                {
                    _ = GetChainedItem(startOfAnotherSlope);
                    var obj = new double[2] { 0.0, 180.0 };
                    var primitives6 = GetPrimitivesSingleVMark(items[startOfAnotherSlope], this[drawingSurface.BaseViewportID], drawingSurface, obj);
                    foreach (var key4 in primitives6.Keys)
                    {
                        var arg2 = key4;
                        var key5 = "E";
                        primitives.Add(arg2 + key5, primitives6[key4]);
                    }
                    // With this setting, the joining line runs between chain 1 and 2 centres
                    // pushed out by their scaled lengths. Without it, the line joins the raw item
                    // points.
                    if (base.SingleLineSetting.VertialDuctPaperSize)
                    {
                        var singleLength3 = GetSingleLength(1, drawingSurface) * markInterpolater;
                        var singleLength4 = GetSingleLength(2, drawingSurface) * markInterpolater;
                        var point26 = items[2].Vector * singleLength4;
                        var point27 = items[2].CenterPoint + point26;
                        var point28 = items[1].Vector * singleLength3;
                        var point29 = items[1].CenterPoint + point28;
                        var key6 = "line";
                        primitives.Add(key6, GetPrimitivesSingleLine(point29, point27));
                    }
                    else
                    {
                        var point30 = items[1].Point;
                        var point31 = items[2].Point;
                        var key7 = "line";
                        primitives.Add(key7, GetPrimitivesSingleLine(point30, point31));
                    }
                }
                // The hopper connection helper runs in both vertical sub-cases and receives the
                // chain numbers, the possibly updated container node and the interpolater.
                AddPrimitivesConnectChainToCubeCylinderHopper(primitives, "rectCircleLine", drawingSurface, containerNode, verticalChainNo, startOfAnotherSlope, markInterpolater);
            }
            // KeepAlive keeps this object reachable until the collection is returned.
            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Draws a four-chain joint. Chain 1 gives the main direction (vector3), and chains 3 and 4
        /// are the two branches. In plan the branch shapes are followed by one main line that is
        /// extended backward. Otherwise V marks and connecting lines are drawn toward the vertical
        /// chain.
        /// </summary>
        private Primitives GetPrimitivesSingleSplitter(IDrawingSurface drawingSurface)
        {
            Primitives primitives = new();
            Arc arc;
            double rotateAngle;
            int arcSide;
            double halfTan;
            double sideSign;
            short verticalChainNo;
            int chainNo;
            double arcRadius;
            double oppositeAngle;
            short startOfAnotherSlope = default;
            bool isExpression = default;
            ContainerNode containerNode = null;
            Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
            var point = Point.ZVector * transformReverseMatrix;
            verticalChainNo = GetSameDirectionChainItem(point, ref startOfAnotherSlope);
            double markInterpolater = GetMarkInterpolater(drawingSurface);
            if (verticalChainNo <= 0 && startOfAnotherSlope <= 0)
            {
                if (IsHideMarkScale(drawingSurface, markInterpolater))
                {
                    Primitives primitives3 = new();
                    var basePoint = BasePoint;
                    var key = "DummyPoint";
                    primitives3.Add(key, GetDummyPointPrimitive(basePoint));
                    GC.KeepAlive(this);
                    return primitives3;
                }
                // Four per-chain lengths are used: 3 and 4 for the branch stubs or arc radii, 1
                // for the arc shift and the forward extension, and 2 for the backward extension.
                var singleLength = GetSingleLength(1, drawingSurface) * markInterpolater;
                var singleLength2 = GetSingleLength(2, drawingSurface) * markInterpolater;
                var singleLength3 = GetSingleLength(3, drawingSurface) * markInterpolater;
                var singleLength4 = GetSingleLength(4, drawingSurface) * markInterpolater;
                var centerPoint = this.get_ChainedItem(3).CenterPoint;
                var centerPoint2 = this.get_ChainedItem(4).CenterPoint;
                var vector = this.get_ChainedItem(3).Vector;
                var vector2 = this.get_ChainedItem(4).Vector;
                var vector3 = this.get_ChainedItem(1).Vector;
                Line line = default;
                // Square marks draw straight stubs from chain 3 and 4 centres along their own
                // vectors, then join the two centres.
                if (IsSquareDuctJointMark())
                {
                    line.S = centerPoint;
                    line.E = centerPoint2;
                    var point2 = line.S;
                    var point3 = point2 + (vector * singleLength3);
                    var key = "line1";
                    primitives.Add(key, GetPrimitivesSingleLine(line.S, point3));
                    var point4 = line.E;
                    var point5 = point4 + (vector2 * singleLength4);
                    var key2 = "line2";
                    primitives.Add(key2, GetPrimitivesSingleLine(line.E, point5));
                    // The line is oriented along chain 1's vector before extension. Its start then
                    // moves forward by singleLength2 and its end by singleLength1.
                    if (!line.S.IsNear(line.E))
                    {
                        var vector4 = line.Vector;
                        if (vector4.ComponentsOfVector(vector3) < 0.0)
                        {
                            line.Swap();
                        }
                    }
                    var point6 = vector3 * singleLength2;
                    var point7 = line.S + point6;
                    line.S = point7;
                    var point8 = vector3 * singleLength;
                    var point9 = line.E + point8;
                    line.E = point9;
                }
                else
                {
                    // Rounded symbol: angles are measured about the alignment normal, from chain
                    // 1's vector to the branch vector. All arcs use the alignment Y axis for their
                    // sideways offset.
                    var partsAlignmentInfo = PartsAlignmentInfo;
                    rotateAngle = Plane.GetRotateAngle(partsAlignmentInfo.Normal, vector3, vector);
                    oppositeAngle = rotateAngle + 180.0;
                    halfTan = Math.Tan(Angle.ToRadian(Math.Abs(oppositeAngle * 0.5)));
                    // Same side rule as the separator. rotateAngle = -90 gives halfTan = 1, and
                    // the correction below keeps a side of +1 with a radius of singleLength3.
                    arcSide = ((!Calc.IsNearValue(rotateAngle, 90.0) && !Calc.IsNearValue(rotateAngle, -90.0) && !(halfTan < 0.0)) ? 1 : (-1));
                    if (halfTan > 0.0)
                    {
                        int keptSide;
                        if (!Calc.IsNearValue(rotateAngle, -90.0))
                        {
                            keptSide = arcSide;
                        }
                        else
                        {
                            keptSide = 1;
                        }
                        arcSide = keptSide;
                    }
                    arcRadius = Math.Abs(singleLength3 / halfTan);
                    arc = new Arc();
                    var partsAlignmentInfo2 = PartsAlignmentInfo;
                    var point10 = partsAlignmentInfo2.YVector * arcRadius;
                    sideSign = arcSide;
                    var point11 = point10 * sideSign;
                    // The shift along chain 1 is |singleLength / halfTan| times tan((180 -
                    // rotateAngle) / 2) with the side sign. For rotateAngle = -90 that is
                    // singleLength x tan(135°) = -singleLength.
                    var point12 = vector3 * Math.Abs(singleLength / halfTan) * Math.Tan(Angle.ToRadian((180.0 - rotateAngle) * 0.5)) * sideSign;
                    var point13 = centerPoint - point12 + point11;
                    arc.Shape.Center = point13;
                    // The first arc always starts at 0 and sweeps oppositeAngle. For example,
                    // rotateAngle = -90 sweeps 90 degrees.
                    arc.Shape.StartAngle = 0.0;
                    arc.Shape.SweepAngle = oppositeAngle;
                    var partsAlignmentInfo3 = PartsAlignmentInfo;
                    ref var normal2 = ref arc.Shape.Normal;
                    normal2 = partsAlignmentInfo3.Normal;
                    var partsAlignmentInfo4 = PartsAlignmentInfo;
                    var vector5 = -partsAlignmentInfo4.YVector;
                    arc.Shape.Vector = vector5;
                    arc.Shape.Radius = arcRadius;
                    primitives.Add("arc1", arc);
                    // Of the arc's two ends, the one farther along chain 1 is kept: if end minus
                    // start has a positive component along vector3, the end replaces the start.
                    var point14 = arc.Shape.S;
                    line.S = point14;
                    var arcStart = arc.Shape.S;
                    var point15 = arc.Shape.E - arcStart;
                    if (point15.ComponentsOfVector(vector3) > 0.0)
                    {
                        var point16 = arc.Shape.E;
                        line.S = point16;
                    }
                    var partsAlignmentInfo5 = PartsAlignmentInfo;
                    // The second branch repeats the construction with singleLength4 as the radius.
                    // halfTan is computed inline, so oppositeAngle still holds the first branch's
                    // value.
                    rotateAngle = Plane.GetRotateAngle(partsAlignmentInfo5.Normal, vector3, vector2);
                    halfTan = Math.Tan(Angle.ToRadian(Math.Abs((rotateAngle + 180.0) * 0.5)));
                    arcSide = ((!Calc.IsNearValue(rotateAngle, 90.0) && !Calc.IsNearValue(rotateAngle, -90.0) && !(halfTan < 0.0)) ? 1 : (-1));
                    if (halfTan > 0.0)
                    {
                        int keptSide;
                        if (!Calc.IsNearValue(rotateAngle, -90.0))
                        {
                            keptSide = arcSide;
                        }
                        else
                        {
                            keptSide = 1;
                        }
                        arcSide = keptSide;
                    }
                    arcRadius = Math.Abs(singleLength4 / halfTan);
                    arc = new Arc();
                    var partsAlignmentInfo6 = PartsAlignmentInfo;
                    var point17 = partsAlignmentInfo6.YVector * arcRadius;
                    sideSign = arcSide;
                    var point18 = point17 * sideSign;
                    var point19 = vector3 * Math.Abs(singleLength / halfTan) * Math.Tan(Angle.ToRadian((180.0 - rotateAngle) * 0.5)) * sideSign;
                    var point20 = centerPoint2 - point19 + point18;
                    arc.Shape.Center = point20;
                    // The second arc starts at 180 degrees with a sweep of rotateAngle - 180, mirroring
                    // the first arc across the main axis.
                    arc.Shape.StartAngle = 180.0;
                    arc.Shape.SweepAngle = rotateAngle - 180.0;
                    var partsAlignmentInfo7 = PartsAlignmentInfo;
                    ref var normal3 = ref arc.Shape.Normal;
                    normal3 = partsAlignmentInfo7.Normal;
                    var partsAlignmentInfo8 = PartsAlignmentInfo;
                    var vector6 = -partsAlignmentInfo8.YVector;
                    arc.Shape.Vector = vector6;
                    arc.Shape.Radius = arcRadius;
                    primitives.Add("arc2", arc);
                    // As with the first arc, line.E takes whichever end of arc2 lies farther along
                    // chain 1.
                    var point21 = arc.Shape.S;
                    line.E = point21;
                    var point22 = arc.Shape.S;
                    var point23 = arc.Shape.E - point22;
                    if (point23.ComponentsOfVector(vector3) > 0.0)
                    {
                        var point24 = arc.Shape.E;
                        line.E = point24;
                    }
                }
                // Both the square and rounded results are oriented along chain 1 again before the
                // final line is built.
                var point25 = line.Vector;
                if (point25.ComponentsOfVector(vector3) < 0.0)
                {
                    line.Swap();
                }
                // The start is pulled back by twice singleLength2. In the square case, a start
                // moved forward to 5 with singleLength2 = 5 ends up at 5 - 10 = -5.
                var point26 = vector3 * singleLength2 * 2.0;
                var point27 = line.S - point26;
                var key3 = "line";
                primitives.Add(key3, GetPrimitivesSingleLine(point27, line.E));
            }
            else
            {
                // Vertical view: handled as in the three-chain joint, with the container node and
                // isExpression updated through ref.
                containerNode = GetContainerNode();
                if (verticalChainNo > 0)
                {
                    var chainedItem = GetChainedItem(verticalChainNo);
                    if (IsSingleEdgeSymbolAndEdgeShape(chainedItem, drawingSurface, ref containerNode, ref isExpression))
                    {
                        var scale = Array.Empty<double>();
                        var primitives4 = GetPrimitivesSingleVMark(chainedItem, this[drawingSurface.BaseViewportID], drawingSurface, scale);
                        foreach (var key4 in primitives4.Keys)
                        {
                            var arg = key4;
                            var key5 = "S";
                            primitives.Add(arg + key5, primitives4[key4]);
                        }
                    }
                    // Chains 1 to 4, except the vertical one, each get a connecting line keyed
                    // "line" plus the chain number.
                    chainNo = 1;
                    do
                    {
                        if (chainNo != verticalChainNo)
                        {
                            var primitives5 = GetPrimitivesConnectChainSingle(chainedItem, items[(short)chainNo], drawingSurface, isExpression);
                            if (primitives5 != null)
                            {
                                primitives.Add("line" + chainNo, primitives5);
                            }
                        }
                        chainNo++;
                    } while (chainNo < 5);
                }
                // The slope-start V mark here receives an empty scale array, and its keys get an
                // "E" suffix.
                if (verticalChainNo == 0 && startOfAnotherSlope > 0)
                {
                    var obj = Array.Empty<double>();
                    var primitives6 = GetPrimitivesSingleVMark(items[startOfAnotherSlope], this[drawingSurface.BaseViewportID], drawingSurface, obj);
                    foreach (var key6 in primitives6.Keys)
                    {
                        var arg2 = key6;
                        var key7 = "E";
                        primitives.Add(arg2 + key7, primitives6[key6]);
                    }
                }
                AddPrimitivesConnectChainToCubeCylinderHopper(primitives, "rectCircleLine", drawingSurface, containerNode, verticalChainNo, startOfAnotherSlope, markInterpolater);
            }
            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Draws a two-chain reducer. In plan it draws either a barb triangle with a line or a
        /// plain line. Otherwise it draws V marks and connecting lines. It returns an empty
        /// collection when the single mark is not shown.
        /// </summary>
        private Primitives GetPrimitivesSingleHopper(IDrawingSurface drawingSurface)
        {
            short startOfAnotherSlope = default;
            bool isExpression2 = default;
            Primitives primitives = new();
            if (!IsShowSingleMark())
            {
                return primitives;
            }
            var transformReverseMatrix = drawingSurface.TransformReverseMatrix;
            var point = Point.ZVector * transformReverseMatrix;
            var verticalChainNo = GetSameDirectionChainItem(point, ref startOfAnotherSlope);
            if (verticalChainNo <= 0 && startOfAnotherSlope <= 0)
            {
                var largeItem = items[1];
                var smallItem = items[2];
                // Reducer type 0 draws a barb. Items are first ordered so that largeItem is not
                // the smaller size according to the document's size table.
                if (base.SingleLineSetting.DuctReducerSingleType == 0)
                {
                    var size = smallItem.Size;
                    if (FacilityItems.Size.IsLess(largeItem.Size, size, FacilityItems.Size.GetSizeTable(base.DocumentSettings)))
                    {
                        largeItem = items[2];
                        smallItem = items[1];
                    }
                    var transformMatrix = drawingSurface.TransformMatrix;
                    // The reversed vector of the small item is taken into view space, flattened to
                    // a unit XY direction, then mapped back. This gives an in-view direction from
                    // the small end.
                    var direction = -smallItem.Vector * transformMatrix;
                    direction = direction.UnitVectorXY();
                    var reverseMatrix = drawingSurface.TransformReverseMatrix;
                    direction *= reverseMatrix;
                    var offset = largeItem.Point - smallItem.Point;
                    // The barb length is limited by the distance between the ends measured along
                    // that direction. A zero or negative distance returns the empty collection.
                    var length = offset.ComponentsOfVector(direction);
                    var markSize = GetMarkScale(drawingSurface) * 2.0;
                    // Mark scale doubled and divided by the view scale gives the model-space barb
                    // length. For example, markScale 3 and TransformScale 2 give 3.
                    var barbLength = markSize / drawingSurface.TransformScale;
                    if (length <= 0.0)
                    {
                        GC.KeepAlive(this);
                        return primitives;
                    }
                    // Short reducers shrink the barb to two thirds of the distance. A distance of
                    // 4 is below 1.5 x 3 = 4.5, so the barb becomes about 2.67.
                    if (length < barbLength * 1.5)
                    {
                        barbLength = length / 3.0 * 2.0;
                    }
                    // The base half-width is barbLength / √3 along the cross of the view axis and
                    // the direction. When that cross product has unit length, the apex half-angle
                    // is 30 degrees.
                    var halfWidth = Point.Cross(point, direction) * (barbLength / Math.Sqrt(3.0));
                    ValleLia.Primitives.Polyline triangle = new();
                    triangle.Closed = true;
                    // The closed triangle has its apex at the small item's point and its base
                    // barbLength farther along the direction.
                    triangle.Points.Add(smallItem.Point);
                    var point2 = direction * barbLength;
                    var point3 = smallItem.Point + point2 + halfWidth;
                    triangle.Points.Add(point3);
                    var point4 = direction * barbLength;
                    var point5 = smallItem.Point + point4 - halfWidth;
                    triangle.Points.Add(point5);
                    if (base.SingleLineSetting.UseSolidLineJointBarb)
                    {
                        triangle.PenPattern = 1;
                    }
                    primitives.Add("triangle", triangle);
                    var point6 = direction * barbLength;
                    var point7 = smallItem.Point + point6;
                    var key5 = "line";
                    // The line runs from the large end to the midpoint of the triangle's base, so
                    // it does not cross the barb.
                    primitives.Add(key5, GetPrimitivesSingleLine(largeItem.Point, point7));
                }
                else
                {
                    // Other reducer types skip the barb and join the two item points directly.
                    var key6 = "line";
                    primitives.Add(key6, GetPrimitivesSingleLine(largeItem.Point, smallItem.Point));
                }
            }
            else
            {
                ContainerNode containerNode;
                if (verticalChainNo > 0)
                {
                    containerNode = null;
                    var chainedItem = GetChainedItem(verticalChainNo);
                    if (IsSingleEdgeSymbolAndEdgeShape(chainedItem, drawingSurface, ref containerNode, ref isExpression2))
                    {
                        var obj = Array.Empty<double>();
                        var primitives2 = GetPrimitivesSingleVMark(chainedItem, this[drawingSurface.BaseViewportID], drawingSurface, obj);
                        foreach (var key in primitives2.Keys)
                        {
                            var arg = key;
                            var key2 = "S";
                            primitives.Add(arg + key2, primitives2[key]);
                        }
                    }
                    // Both chains, except the vertical one, get a connecting line keyed "line"
                    // plus the chain number.
                    var chainNo = 1;
                    do
                    {
                        if (chainNo != verticalChainNo)
                        {
                            var primitives3 = GetPrimitivesConnectChainSingle(chainedItem, items[(short)chainNo], drawingSurface, isExpression2);
                            if (primitives3 != null)
                            {
                                primitives.Add("line" + chainNo, primitives3);
                            }
                        }
                        chainNo++;
                    } while (chainNo < 3);
                }
                if (verticalChainNo == 0 && startOfAnotherSlope > 0)
                {
                    var obj = Array.Empty<double>();
                    var primitives4 = GetPrimitivesSingleVMark(items[startOfAnotherSlope], this[drawingSurface.BaseViewportID], drawingSurface, obj);
                    foreach (var key3 in primitives4.Keys)
                    {
                        var arg2 = key3;
                        var key4 = "E";
                        primitives.Add(arg2 + key4, primitives4[key3]);
                    }
                }
            }
            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Draws a bump hopper. The path is chosen by view orientation and container ID, and an
        /// aperture cross mark at BasePoint is always appended.
        /// </summary>
        private Primitives GetPrimitivesSingleBumpHopper(IDrawingSurface drawingSurface)
        {
            Primitives primitives = new();
            Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
            var point = Point.ZVector * transformReverseMatrix;
            short startPoint = default;
            var verticalChainNo = GetSameDirectionChainItem(point, ref startPoint);
            // Only a vertical chain 1 gets a V mark, at angles 0 and 180. A vertical chain 2 adds
            // nothing here.
            if (verticalChainNo > 0)
            {
                if (verticalChainNo == 1)
                {
                    var scale = new double[2] { 0.0, 180.0 };
                    var primitives2 = GetPrimitivesSingleVMark(items[1], this[drawingSurface.BaseViewportID], drawingSurface, scale);
                    foreach (var key in primitives2.Keys)
                    {
                        var arg = key;
                        var key2 = "S";
                        primitives.Add(arg + key2, primitives2[key]);
                    }
                }
            }
            else if (ContainerID == 0)
            {
                var yVector = this.get_ChainedItem(1).YVector;
                // When chain 1's Y axis lies along the viewing direction, the line starts at a
                // point pulled back from chain 1's centre.
                if (yVector.IsParallel(point))
                {
                    var point2 = default(Point);
                    // In design mode with a positive scale, the pull-back is 1.4 x mark scale /
                    // view scale along chain 1's vector. For example, markScale 5 and scale 2 give
                    // 3.5. Otherwise the item point is used.
                    if (items[1].Size.IsDesignMode() && drawingSurface.TransformScale > 0.0)
                    {
                        var point3 = items[1].Vector * 1.4 * GetMarkScale(drawingSurface) / drawingSurface.TransformScale;
                        point2 = items[1].CenterPoint - point3;
                    }
                    else
                    {
                        point2 = items[1].Point;
                    }
                    var point4 = items[2].Point;
                    var key3 = "line";
                    primitives.Add(key3, GetPrimitivesSingleLine(point2, point4));
                }
                else
                {
                    // When the Y axis is not along the view, the line starts at chain 1's centre.
                    var point5 = items[1].CenterPoint;
                    var point6 = items[2].Point;
                    var key4 = "line";
                    primitives.Add(key4, GetPrimitivesSingleLine(point5, point6));
                }
            }
            Color color = default;
            Point point9 = BasePoint;
            Point point8 = BasePoint;
            // The cross mark receives a zero-length line at BasePoint and default colours. Its
            // keys are copied unchanged into the result.
            Primitives primitives3 = GetCheckApertureCrossMarkPrimitives(drawingSurface, true, false, new Line(point8, point9), color, color);
            foreach (var key5 in primitives3.Keys)
            {
                var arg2 = key5;
                primitives.Add(arg2, primitives3[key5]);
            }
            GC.KeepAlive(this);
            return primitives;
        }
    }
} // namespace ValleLia.Entities.Facility
