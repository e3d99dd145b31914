/*
 * Models a round tube made of an optional straight run, a circular bend and a second optional
 * straight run, all derived from one stored end circle (ShapeOfLower) plus Deflection, Theta and
 * the two straight lengths. Every other circle is recomputed on demand: ShapeOfLower is moved
 * along its Normal and then swung with GetShapeOfBendPass. Drawing, hidden-line, shading and 2D
 * explode each rebuild the geometry from these values. Where a drawing surface is given, they
 * first copy and transform the values. They then route the geometry either to analytic lines and
 * arcs through AddDrawItemTo or to meshes from CreateMeshSideFace, CreateMesh and
 * CreateMeshSimple. Read, Write, Copy and the parameter methods keep the same set of fields in
 * step.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValleLia.Primitives
{
    /// <summary>
    /// A bent tube primitive. Only ShapeOfLower and the scalar fields are stored. ShapeOfPassLower,
    /// ShapeOfPassUpper, ShapeOfUpper, ShapeOfTheta and the bend centre are derived from them each
    /// time they are read, so editing these fields changes every derived shape at once.
    /// </summary>
    [Serializable]
    public class CylinderBend : Primitive
    {
        /// <summary>
        /// Pen settings for outlines; they are copied onto every show, hide, hidden-line and
        /// explode item this class builds.
        /// </summary>
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        /// <summary>
        /// A HatchStyle of 0 turns hatching off everywhere in this class. Any other value is looked
        /// up together with HatchPitch in Application.HatchStyles, and a null result from that
        /// lookup also skips hatching.
        /// </summary>
        public short HatchStyle;
        public float HatchPitch;
        /// <summary>
        /// HatchWidth is never used as a pen width directly; it is passed with the looked-up style
        /// to GetDrawingHatchPenWidth, which gives the hatch pen width.
        /// </summary>
        public short HatchWidth;
        /// <summary>
        /// Colour for shading items. When a stored document has no CGColor entry, Read derives it
        /// from PenColor.
        /// </summary>
        public uint CGColor;
        /// <summary>
        /// When set, the matching end circle goes to the hide sink instead of the show sink and is
        /// left out of hatch, fill and shading. Its mesh edge flags also stay at their default.
        /// </summary>
        public bool HideShapeOfLower;
        public bool HideShapeOfUpper;
        /// <summary>
        /// The start circle of the tube, and the only stored geometry. Normal is the direction the
        /// tube leaves in. Vector points away from the bend axis, since GetShapeOfBendPass puts the
        /// axis at Center - Vector*Deflection.
        /// </summary>
        public Math.Circle ShapeOfLower;
        /// <summary>
        /// Distance from the bend axis to the tube centreline. Example: a tube of Radius 20 with
        /// Deflection 100 has an inner bend radius of 80 and an outer one of 120, as
        /// AddDrawItemToByCalcSide draws them.
        /// </summary>
        public double Deflection;
        /// <summary>
        /// Bend angle in degrees: it is converted by Angle.ToRadian and compared against 90, 180
        /// and 360. Zero means no bend. A value near 360 with both straights at zero counts as a
        /// closed loop.
        /// </summary>
        public double Theta;
        /// <summary>
        /// Straight lengths before and after the bend, each measured along the Normal of the circle
        /// at that end. A value of exactly 0 leaves that straight out of meshes and outlines.
        /// </summary>
        public double StraightOfLower;
        public double StraightOfUpper;

        /// <summary>
        /// The far end of the tube: ShapeOfPassUpper pushed along its own, already bent Normal by
        /// StraightOfUpper. Example: a ShapeOfPassUpper centred at (-100,0,100) with Normal
        /// (-1,0,0) and StraightOfUpper 50 gives a circle centred at (-150,0,100).
        /// </summary>
        public Math.Circle ShapeOfUpper
        {
            get
            {
                Math.Point point;
                Math.Circle result = ShapeOfPassUpper;
                point = result.Normal * StraightOfUpper;
                result.Center += point;
                return result;
            }
        }

        /// <summary>
        /// The circle at the end of the bend, got by swinging ShapeOfPassLower through Theta about
        /// the bend axis.
        /// </summary>
        public Math.Circle ShapeOfPassUpper
        {
            get
            {
                Math.Circle result = GetShapeOfBendPass(ShapeOfPassLower, Deflection, Theta);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// The circle at the start of the bend: ShapeOfLower moved StraightOfLower along its
        /// Normal, with orientation and radius unchanged.
        /// </summary>
        public Math.Circle ShapeOfPassLower
        {
            get
            {
                Math.Point point;
                Math.Circle result = ShapeOfLower;
                point = result.Normal * StraightOfLower;
                result.Center += point;
                return result;
            }
        }

        /// <summary>
        /// A circle on the bend centreline. It is centred on the bend axis (the same point
        /// GetBendCenterPoint returns), has radius Deflection and the reversed YVector of
        /// ShapeOfLower as its Normal, and its Vector is aimed at the centre of ShapeOfPassUpper.
        /// </summary>
        public Math.Circle ShapeOfTheta
        {
            get
            {
                Math.Circle circle = default;
                ref Math.Point center = ref circle.Center;
                center = ShapeOfLower.Center;
                Math.Point point9 = ShapeOfLower.Normal * StraightOfLower;
                circle.Center += point9;
                Math.Point point2 = ShapeOfLower.Vector * Deflection;
                circle.Center -= point2;
                circle.Radius = Deflection;
                Math.Point unitVectorY = ShapeOfLower.YVector * (-1.0);
                circle.Normal = unitVectorY;
                Math.Point point4 = ShapeOfPassUpper.Center - circle.Center;
                Math.Point point12;
                point12 = point4.UnitVector();
                circle.Vector = point12;
                return circle;
            }
        }

        /// <summary>
        /// Returns a tube cross-section partway along the bend: its centre is the point at angle
        /// Theta*interpolater on an arc of radius Deflection centred at ShapeOfLower.Center -
        /// Vector*Deflection. Example: Theta 90 and interpolater 0.5 take the point at 45 degrees.
        /// The section keeps ShapeOfLower.Radius.
        /// </summary>
        [IndexerName("ShapeOfBend")]
        public Math.Circle this[double interpolater]
        {
            get
            {
                Math.Point unitVectorX;
                Math.Arc arc = default;
                ref double radius = ref arc.Radius;
                double deflection = Deflection;
                radius = deflection;
                Math.Point point9 = ShapeOfLower.Vector * deflection;
                Math.Point center = ShapeOfLower.Center - point9;
                arc.Center = center;
                Math.Point unitVectorY = ShapeOfLower.YVector * (-1.0);
                arc.Normal = unitVectorY;
                ref Math.Point vector = ref arc.Vector;
                vector = ShapeOfLower.Vector;
                arc.StartAngle = 0.0;
                double bendAngle = Theta;
                arc.SweepAngle = bendAngle;
                Math.Circle circle2 = default;
                Math.Point pointInCircumference = arc.GetPointInCircumference(bendAngle * interpolater);
                circle2.Center = pointInCircumference;
                circle2.Radius = ShapeOfLower.Radius;
                Math.Point point3 = circle2.Center - arc.Center;
                Math.Point point7;
                // The section's Vector points outward from the arc centre through the new centre.
                // Its Normal is the cross product of that Vector with YVector, which makes it
                // tangent to the arc in the arc's plane.
                point7 = point3.UnitVector();
                circle2.Vector = point7;
                Math.Point yVector = ShapeOfLower.YVector;
                Math.Point point13 = Math.Point.Cross(circle2.Vector, yVector);
                unitVectorX = point13.UnitVector();
                circle2.Normal = unitVectorX;
                return circle2;
            }
        }

        /// <summary>
        /// Returns the upper straight as a separate Cylinder that starts at ShapeOfPassUpper with
        /// Depth StraightOfUpper. It returns null when StraightOfUpper is zero or negative, because
        /// the 0.0 &lt; test excludes both.
        /// </summary>
        public Cylinder CylinderOfUpper
        {
            get
            {
                Cylinder result = null;
                if (0.0 < StraightOfUpper)
                {
                    result = new Cylinder();
                    Math.Circle shapeOfPassUpper = ShapeOfPassUpper;
                    result.ShapeOfLower = shapeOfPassUpper;
                    result.Depth = StraightOfUpper;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the lower straight as a Cylinder starting at ShapeOfLower itself with Depth
        /// StraightOfLower, or null when that length is zero or negative.
        /// </summary>
        public Cylinder CylinderOfLower
        {
            get
            {
                Cylinder result = null;
                if (0.0 < StraightOfLower)
                {
                    result = new Cylinder();
                    ref Math.Circle shapeOfLower = ref result.ShapeOfLower;
                    shapeOfLower = ShapeOfLower;
                    result.Depth = StraightOfLower;
                }
                return result;
            }
        }

        /// <summary>
        /// Always false: the tube is treated as a 3D solid whatever its orientation.
        /// </summary>
        public override bool Is2D
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Chooses how to outline the tube into the show and hide sinks, and returns true only when
        /// the mesh path was taken. The analytic paths need Theta of at most 180. Case 0 applies
        /// when the lower Normal and Vector both have near-zero Z, case 1 when IsNearXY holds for
        /// the lower Normal, and case 2 when it holds for the upper Normal. Anything else,
        /// including every Theta over 180, falls to AddDrawItemToByMesh. sideFaceMesh is filled
        /// only on that path and is handed back so callers can reuse it for hatch and fill.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Circle shapeOfLower, Math.Circle shapeOfUpper, double deflection, double theta, double straightOfLower, double straightOfUpper, [MarshalAs(UnmanagedType.U1)] bool simple, ref Math.Mesh sideFaceMesh)
        {
            int viewCase = -1;
            if (theta <= 180.0)
            {
                if (Calc.IsNearZero(shapeOfLower.Normal.Z) && Calc.IsNearZero(shapeOfLower.Vector.Z))
                {
                    viewCase = 0;
                }
                else if (shapeOfLower.Normal.IsNearXY())
                {
                    viewCase = 1;
                }
                else if (shapeOfUpper.Normal.IsNearXY())
                {
                    viewCase = 2;
                }
            }
            bool result = false;
            if (viewCase == 0)
            {
                AddDrawItemToByCalcSide(showItem, hideItem, shapeOfLower, shapeOfUpper, deflection, theta, straightOfLower, straightOfUpper, simple);
            }
            else if (viewCase == 1)
            {
                AddDrawItemToByCalcVertical(showItem, hideItem, shapeOfLower, shapeOfUpper, deflection, theta, straightOfLower, straightOfUpper, HideShapeOfLower, HideShapeOfUpper, simple);
            }
            else if (viewCase == 2)
            {
                // Case 2 draws the tube from the upper end. Both normals are reversed, and the
                // lower and upper circles, straights and hide flags swap places, so the vertical
                // routine can treat the upper circle as its start.
                shapeOfUpper.Normal.Reverse();
                shapeOfLower.Normal.Reverse();
                AddDrawItemToByCalcVertical(showItem, hideItem, shapeOfUpper, shapeOfLower, deflection, theta, straightOfUpper, straightOfLower, HideShapeOfUpper, HideShapeOfLower, simple);
            }
            else
            {
                result = true;
                AddDrawItemToByMesh(showItem, hideItem, shapeOfLower, shapeOfUpper, deflection, theta, straightOfLower, straightOfUpper, ref sideFaceMesh);
            }
            return result;
        }

        /// <summary>
        /// Outlines the tube when both the lower Normal and Vector lie flat in Z (case 0). Each end
        /// circle becomes either the line across its diameter along Vector (simple) or a half arc.
        /// The straights and the bend are drawn as pairs of lines and arcs through those same
        /// diameter points.
        /// </summary>
        private void AddDrawItemToByCalcSide(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Circle shapeOfLower, Math.Circle shapeOfUpper, double deflection, double theta, double straightOfLower, double straightOfUpper, [MarshalAs(UnmanagedType.U1)] bool simple)
        {
            double arcStart;
            Math.Point yVector = shapeOfLower.YVector;
            // point9 and point13 are the lower circle's edge points at Center ± Vector*Radius;
            // point17 and point21 are the upper circle's. All the later lines start from these
            // four points.
            Math.Point point6 = shapeOfLower.Vector * shapeOfLower.Radius;
            Math.Point point9 = shapeOfLower.Center + point6;
            Math.Point point13 = shapeOfLower.Center - point6;
            point6 = shapeOfUpper.Vector * shapeOfUpper.Radius;
            Math.Point point17 = shapeOfUpper.Center + point6;
            Math.Point point21 = shapeOfUpper.Center - point6;
            if (simple)
            {
                if (!HideShapeOfLower)
                {
                    showItem?.AddLine(point9, point13);
                }
                else
                {
                    hideItem?.AddLine(point9, point13);
                }
                if (!HideShapeOfUpper)
                {
                    showItem?.AddLine(point17, point21);
                }
                else
                {
                    hideItem?.AddLine(point17, point21);
                }
            }
            else
            {
                // The half arc starts at 180 when YVector points down in Z and at 0 otherwise,
                // which picks the half of each end circle that is drawn.
                if (yVector.Z < 0.0)
                {
                    arcStart = 180.0;
                }
                else
                {
                    arcStart = 0.0;
                }
                if (!HideShapeOfLower)
                {
                    showItem?.AddArc(shapeOfLower, arcStart, 180.0);
                }
                else
                {
                    hideItem?.AddArc(shapeOfLower, arcStart, 180.0);
                }
                if (!HideShapeOfUpper)
                {
                    showItem?.AddArc(shapeOfUpper, arcStart, 180.0);
                }
                else
                {
                    hideItem?.AddArc(shapeOfUpper, arcStart, 180.0);
                }
            }
            // The straight lines and bend arcs go only to showItem and have no hidden counterpart.
            // The lower straight runs forward along the lower Normal from its edge points. The
            // upper straight runs backward from ShapeOfUpper against the upper Normal.
            if (straightOfLower != 0.0 && showItem != null)
            {
                Math.Point point3 = shapeOfLower.Normal * straightOfLower;
                Math.Point end = point9 + point3;
                showItem.AddLine(point9, end);
                end = point13 + point3;
                showItem.AddLine(point13, end);
            }
            if (straightOfUpper != 0.0 && showItem != null)
            {
                Math.Point point8 = shapeOfUpper.Normal * straightOfUpper;
                Math.Point end = point17 - point8;
                showItem.AddLine(point17, end);
                end = point21 - point8;
                showItem.AddLine(point21, end);
            }
            if (theta != 0.0 && showItem != null)
            {
                // Both bend arcs are centred on the bend centre (the lower centre moved
                // StraightOfLower along Normal and Deflection against Vector) and sweep Theta
                // starting from Vector. The first arc has radius Deflection - Radius for the inner
                // side; adding Radius*2 then gives the outer side. Example: Deflection 100 and
                // Radius 20 give 80, then 120.
                Math.Arc arc = default;
                Math.Point point = shapeOfLower.Vector * (0.0 - deflection);
                Math.Point point2 = shapeOfLower.Normal * straightOfLower;
                Math.Point point3 = shapeOfLower.Center + point2 + point;
                arc.Center = point3;
                Math.Point unitVectorY = yVector * (-1.0);
                arc.Normal = unitVectorY;
                ref Math.Point vector = ref arc.Vector;
                vector = shapeOfLower.Vector;
                arc.Radius = deflection - shapeOfLower.Radius;
                arc.StartAngle = 0.0;
                arc.SweepAngle = theta;
                showItem.AddArc(arc);
                arc.Radius = shapeOfLower.Radius * 2.0 + arc.Radius;
                showItem.AddArc(arc);
            }
        }

        /// <summary>
        /// Outlines the tube when IsNearXY holds for the start circle's Normal (case 1, or case 2
        /// with the ends swapped). An end circle is drawn whole or as two halves split between the
        /// show and hide sinks, depending on the sign of its Normal.Z. The bend is drawn as two
        /// arcs offset by ±YVector*Radius, or as two straight lines in simple mode.
        /// </summary>
        private void AddDrawItemToByCalcVertical(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Circle shapeOfLower, Math.Circle shapeOfUpper, double deflection, double theta, double straightOfLower, double straightOfUpper, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper, [MarshalAs(UnmanagedType.U1)] bool simple)
        {
            // With no bend, only one end is drawn: the lower circle when its Normal.Z is negative,
            // otherwise the upper one. No straight lines are added in this case.
            if (theta == 0.0)
            {
                if (shapeOfLower.Normal.Z < 0.0)
                {
                    if (!hideShapeOfLower)
                    {
                        showItem?.AddCircle(shapeOfLower);
                    }
                    else
                    {
                        hideItem?.AddCircle(shapeOfLower);
                    }
                }
                else if (!hideShapeOfUpper)
                {
                    showItem?.AddCircle(shapeOfUpper);
                }
                else
                {
                    hideItem?.AddCircle(shapeOfUpper);
                }
                return;
            }
            // yPoint is the half-width offset across the bend plane. The tube's two silhouettes
            // run at +yPoint and -yPoint from each centre.
            Math.Point unitVectorX = shapeOfLower.YVector;
            Math.Point yPoint = unitVectorX * shapeOfLower.Radius;
            // In both branches shapeOfLower ends up moved to the start of the bend, which the
            // later lines and arcs rely on. The branches differ only in order and style: a lower
            // circle facing negative Z is drawn whole before the move, while any other is drawn
            // after it as one shown half and one hidden half.
            if (shapeOfLower.Normal.Z < 0.0)
            {
                if (!hideShapeOfLower)
                {
                    showItem?.AddCircle(shapeOfLower);
                }
                else
                {
                    hideItem?.AddCircle(shapeOfLower);
                }
                if (straightOfLower != 0.0)
                {
                    Math.Point point3 = shapeOfLower.Normal * straightOfLower;
                    shapeOfLower.Center += point3;
                }
            }
            else
            {
                if (straightOfLower != 0.0)
                {
                    Math.Point point7 = shapeOfLower.Normal * straightOfLower;
                    shapeOfLower.Center += point7;
                }
                showItem?.AddArc(shapeOfLower, -90.0, 180.0);
                hideItem?.AddArc(shapeOfLower, 90.0, 180.0);
            }
            // Simple mode joins the pass-side points of shapeOfLower straight to the matching
            // points of the upper centre, in place of arcs.
            if (simple)
            {
                if (showItem != null)
                {
                    Math.Point point9 = shapeOfUpper.Center + yPoint;
                    Math.Point end = shapeOfLower.Center + yPoint;
                    showItem.AddLine(end, point9);
                    Math.Point point11 = shapeOfUpper.Center - yPoint;
                    Math.Point end2 = shapeOfLower.Center - yPoint;
                    showItem.AddLine(end2, point11);
                }
            }
            else if (showItem != null)
            {
                // Each silhouette arc has radius Deflection and is centred on the bend axis
                // shifted by ±yPoint, so each runs along one side of the tube for Theta degrees.
                Math.Point point2 = shapeOfLower.Vector * deflection;
                Math.Arc arc3 = default;
                ref double radius = ref arc3.Radius;
                double radius2 = deflection;
                radius = radius2;
                arc3.Center = shapeOfLower.Center + yPoint - point2;
                Math.Point reverseY = unitVectorX * -1.0;
                arc3.Normal = reverseY;
                ref Math.Point vector = ref arc3.Vector;
                vector = shapeOfLower.Vector;
                arc3.StartAngle = 0.0;
                arc3.SweepAngle = theta;
                showItem.AddArc(arc3);
                arc3.Center = shapeOfLower.Center - yPoint - point2;
                showItem.AddArc(arc3);
                // Upper straight lines are added only when IsNearXY fails for the upper Normal.
                // When it holds, the upper-end branch below moves shapeOfUpper back by the
                // straight instead.
                if (straightOfUpper != 0.0 && !shapeOfUpper.Normal.IsNearXY())
                {
                    Math.Point point4 = shapeOfUpper.Normal * straightOfUpper;
                    Math.Point end = shapeOfUpper.Center + yPoint - point4;
                    Math.Point point10 = shapeOfUpper.Center + yPoint;
                    showItem.AddLine(point10, end);
                    end = shapeOfUpper.Center - yPoint - point4;
                    Math.Point point12 = shapeOfUpper.Center - yPoint;
                    showItem.AddLine(point12, end);
                }
            }
            // The upper end takes one of several forms. A near-zero Normal.Z gives a diameter line
            // or half arc, and a positive Z gives a full circle. An IsNearXY normal gives a shown
            // half and a hidden half at the start of the upper straight. Any other case gives a
            // shown/hidden pair of halves, or the whole circle in the hide sink when the upper end
            // is hidden.
            if (Calc.IsNearZero(shapeOfUpper.Normal.Z))
            {
                if (simple)
                {
                    if (!hideShapeOfUpper)
                    {
                        if (showItem != null)
                        {
                            Math.Point begin = shapeOfUpper.Center - yPoint;
                            Math.Point point15 = shapeOfUpper.Center + yPoint;
                            showItem.AddLine(point15, begin);
                        }
                    }
                    else if (hideItem != null)
                    {
                        Math.Point point16 = shapeOfUpper.Center - yPoint;
                        Math.Point point18 = shapeOfUpper.Center + yPoint;
                        hideItem.AddLine(point18, point16);
                    }
                }
                else
                {
                    // The half arc starts at 90 when the upper Vector points down in Z and at -90
                    // otherwise.
                    double angle = shapeOfUpper.Vector.Z < 0.0 ? 90.0 : -90.0;
                    if (!hideShapeOfUpper)
                    {
                        showItem?.AddArc(shapeOfUpper, angle, 180.0);
                    }
                    else
                    {
                        hideItem?.AddArc(shapeOfUpper, angle, 180.0);
                    }
                }
            }
            else if (shapeOfUpper.Normal.Z > 0.0)
            {
                if (!hideShapeOfUpper)
                {
                    showItem?.AddCircle(shapeOfUpper);
                }
                else
                {
                    hideItem?.AddCircle(shapeOfUpper);
                }
            }
            else if (shapeOfUpper.Normal.IsNearXY())
            {
                if (straightOfUpper != 0.0)
                {
                    Math.Point point19 = shapeOfUpper.Normal * straightOfUpper;
                    shapeOfUpper.Center -= point19;
                }
                showItem?.AddArc(shapeOfUpper, -90.0, 180.0);
                hideItem?.AddArc(shapeOfUpper, 90.0, 180.0);
            }
            else if (!hideShapeOfUpper)
            {
                // The hidden half uses the opposite start angle, so the two 180-degree halves
                // together cover the whole circle.
                double z = ((!(shapeOfUpper.Vector.Z < 0.0)) ? (-90.0) : 90.0);
                showItem?.AddArc(shapeOfUpper, z, 180.0);
                hideItem?.AddArc(shapeOfUpper, z * -1.0, 180.0);
            }
            else
            {
                hideItem?.AddCircle(shapeOfUpper);
            }
        }

        /// <summary>
        /// Builds the side mesh unless the caller passed one in, then lets the mesh split its edge
        /// lines into shown and hidden polylines. A list is created only for a sink that exists;
        /// GetDrawLine receives null in place of the list for a missing sink.
        /// </summary>
        private void AddDrawItemToByMesh(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Circle shapeOfLower, Math.Circle shapeOfUpper, double deflection, double theta, double straightOfLower, double straightOfUpper, ref Math.Mesh sideFaceMesh)
        {
            if (sideFaceMesh == null)
            {
                sideFaceMesh = CreateMeshSideFace(shapeOfLower, deflection, theta, straightOfLower, straightOfUpper, HideShapeOfLower, HideShapeOfUpper);
            }
            List<PointFArray> pointFArrays;
            List<PointFArray> drawLines = (pointFArrays = null);
            if (showItem != null)
            {
                drawLines = new List<PointFArray>();
            }
            if (hideItem != null)
            {
                pointFArrays = new List<PointFArray>();
            }
            sideFaceMesh.GetDrawLine(drawLines, pointFArrays);
            showItem?.AddPolyline(drawLines);
            hideItem?.AddPolyline(pointFArrays);
            bool isLoop = IsLoop(theta, straightOfLower, straightOfUpper);
            // An end circle is shown only when it is not hidden, the tube is not a closed loop,
            // and the end faces the right way (lower Normal.Z at most -0.001, upper at least
            // 0.001). The hide sink gets an end whenever it is hidden or the tube is a loop,
            // whatever its facing. So an end that is not hidden but faces away appears in neither
            // sink.
            if (showItem != null)
            {
                if ((!HideShapeOfLower && !isLoop) && shapeOfLower.Normal.Z <= -0.001)
                {
                    showItem.AddCircle(shapeOfLower);
                }
                if ((!HideShapeOfUpper && !isLoop) && shapeOfUpper.Normal.Z >= 0.001)
                {
                    showItem.AddCircle(shapeOfUpper);
                }
            }
            if (hideItem != null)
            {
                if (HideShapeOfLower || isLoop)
                {
                    hideItem.AddCircle(shapeOfLower);
                }
                if (HideShapeOfUpper || isLoop)
                {
                    hideItem.AddCircle(shapeOfUpper);
                }
            }
        }

        /// <summary>
        /// Adds divCountXY evenly divided points of the circle to the shading item. Each point gets
        /// the unit direction from the centre as its vertex normal, so the wall shades as a round
        /// tube.
        /// </summary>
        private void AddPoints(Math.Circle shape, ShadingItem item, PointArray points, int divCountXY)
        {
            PointArray vertexToPointArray = shape.Divide(divCountXY);
            for (int i = 0; i < divCountXY; i++)
            {
                Math.Point point = vertexToPointArray[i] - shape.Center;
                Math.Point unitVectorY = point.UnitVector();
                Math.Point bufferPoint2 = vertexToPointArray[i];
                item.AddVertex(bufferPoint2, unitVectorY);
            }
        }

        /// <summary>
        /// Returns the point the bend swings about: ShapeOfLower.Center moved StraightOfLower along
        /// Normal and Deflection against Vector.
        /// </summary>
        public Math.Point GetBendCenterPoint()
        {
            Math.Point point3;
            Math.Point point2 = ShapeOfLower.Normal * StraightOfLower;
            point3 = ShapeOfLower.Vector * (0.0 - Deflection);
            Math.Point result = ShapeOfLower.Center + point3 + point2;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Rotates a circle by theta degrees in the plane of its Vector and Normal, about an axis
        /// through shape.Center - Vector*deflection. Vector turns towards Normal, Normal turns
        /// towards -Vector, and the centre follows at distance deflection from the axis. Example:
        /// Center at the origin, Vector (1,0,0), Normal (0,0,1), deflection 100 and theta 90 give
        /// Vector (0,0,1), Normal (-1,0,0) and Center (-100,0,100). Radius is kept, and theta 0
        /// returns the circle unchanged.
        /// </summary>
        public static Math.Circle GetShapeOfBendPass(Math.Circle shape, double deflection, double theta)
        {
            Math.Circle circle = shape;
            double radian = Angle.ToRadian(theta);
            double cosTheta = System.Math.Cos(radian);
            double sinTheta = System.Math.Sin(radian);
            Math.Point point3 = shape.Normal * sinTheta;
            Math.Point vector = shape.Vector * cosTheta + point3;
            circle.Vector = vector;
            Math.Point point2 = shape.Vector * (0.0 - sinTheta);
            Math.Point normal = shape.Normal * cosTheta + point2;
            circle.Normal = normal;
            Math.Point point7 = circle.Vector * deflection;
            Math.Point point9 = shape.Vector * deflection;
            Math.Point center = shape.Center - point9 + point7;
            circle.Center = center;
            return circle;
        }

        /// <summary>
        /// Static form of the ShapeOfUpper chain for values that differ from the fields, such as
        /// surface-transformed ones: straight along Normal, then the bend, then a straight along
        /// the bent Normal.
        /// </summary>
        public static Math.Circle GetShapeOfUpper(Math.Circle shapeOfLower, double deflection, double theta, double straightOfLower, double straightOfUpper)
        {
            Math.Point point;
            Math.Point point4 = shapeOfLower.Normal * straightOfLower;
            shapeOfLower.Center += point4;
            shapeOfLower = GetShapeOfBendPass(shapeOfLower, deflection, theta);
            point = shapeOfLower.Normal * straightOfUpper;
            shapeOfLower.Center += point;
            return shapeOfLower;
        }

        /// <summary>
        /// Builds the tube wall only, with no end caps, for outline extraction, hatching and fill.
        /// Rings of forCountY points are added in order along the tube, then one loop face per band
        /// between consecutive rings. The callers draw or fill the end circles themselves.
        /// </summary>
        public static Math.Mesh CreateMeshSideFace(Math.Circle shapeOfLower, double deflection, double theta, double straightOfLower, double straightOfUpper, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper)
        {
            Math.Mesh mesh = new Math.Mesh();
            // A closed loop (Theta near 360, no straights) leaves out the last bend ring, which
            // would lie on the first, and its final band joins back to ring 0.
            bool isClosedLoop = Calc.IsNearValue(theta, 360.0) && (straightOfLower == 0.0) && (straightOfUpper == 0.0);
            // Each ring's point count comes from a full turn at the tube radius. The number of
            // bend steps comes from Theta at the outer radius, Radius + Deflection.
            int forCountY = Calc.GetDivideCount(360.0, shapeOfLower.Radius);
            int forCountX = 0;
            if (theta != 0.0)
            {
                forCountX = Calc.GetDivideCount(theta, (shapeOfLower.Radius + deflection));
            }
            // The lower straight adds only the ring at its start. The ring at its end is the first
            // bend ring, or the single ring added when there is no bend.
            if (straightOfLower != 0.0)
            {
                mesh.AddVertex(shapeOfLower.Divide(forCountY));
                Math.Point point7 = shapeOfLower.Normal * straightOfLower;
                shapeOfLower.Center += point7;
            }
            // point2 keeps the lower end's Normal and point keeps the upper end's, for the cap
            // edge flags below.
            Math.Point point2 = shapeOfLower.Normal;
            if (forCountX != 0)
            {
                Math.Circle shape = shapeOfLower;
                double stepAngle = theta / forCountX;
                for (int ringIndex = 0; ringIndex <= forCountX; ringIndex++)
                {
                    shape = GetShapeOfBendPass(shapeOfLower, deflection, ringIndex * stepAngle);
                    if (isClosedLoop)
                    {
                        if (ringIndex != forCountX)
                        {
                            mesh.AddVertex(shape.Divide(forCountY));
                        }
                    }
                    else
                    {
                        mesh.AddVertex(shape.Divide(forCountY));
                    }
                }
                shapeOfLower = shape;
            }
            else
            {
                mesh.AddVertex(shapeOfLower.Divide(forCountY));
            }
            Math.Point point = shapeOfLower.Normal;
            if (straightOfUpper != 0.0)
            {
                Math.Point point6 = shapeOfLower.Normal * straightOfUpper;
                shapeOfLower.Center += point6;
                mesh.AddVertex(shapeOfLower.Divide(forCountY));
            }
            // Up to here forCountX counted bend steps; each straight now adds one band. Example:
            // Theta 90 in 6 steps with both straights gives 1 + 7 + 1 = 9 rings and 8 bands. Theta
            // 0 with both straights gives 3 rings and 2 bands. Theta 0 with no straights gives 1
            // ring and no faces.
            if (straightOfLower != 0.0)
            {
                forCountX++;
            }
            if (straightOfUpper != 0.0)
            {
                forCountX++;
            }
            for (int bandIndex = 0; bandIndex < forCountX; bandIndex++)
            {
                // Vertex indices are short. The ring offset bandIndex*forCountY must stay below 32768,
                // or the cast wraps around.
                short division = (short)(bandIndex * forCountY);
                if (isClosedLoop)
                {
                    if (bandIndex == (forCountX - 1))
                    {
                        mesh.AddLoopFace(division, 0, (short)forCountY);
                    }
                    else
                    {
                        mesh.AddLoopFace(division, (short)(division + forCountY), (short)forCountY);
                    }
                    continue;
                }
                // Only the first band's start edge and the last band's end edge get flags. The
                // flag is Edge2DOff when the end faces the way the end circles are drawn (the same
                // Z thresholds) and Edge3DOff otherwise. A hidden end leaves its flag at 0.
                Math.Mesh.FaceEdgeFlags end = 0;
                Math.Mesh.FaceEdgeFlags flags7 = 0;
                if ((bandIndex == 0) && !hideShapeOfLower)
                {
                    if (point2.Z <= -0.001)
                    {
                        end = Math.Mesh.FaceEdgeFlags.Edge2DOff;
                    }
                    else
                    {
                        end = Math.Mesh.FaceEdgeFlags.Edge3DOff;
                    }
                }
                if ((bandIndex == (forCountX - 1)) && !hideShapeOfUpper)
                {
                    if (point.Z >= 0.001)
                    {
                        flags7 = Math.Mesh.FaceEdgeFlags.Edge2DOff;
                    }
                    else
                    {
                        flags7 = Math.Mesh.FaceEdgeFlags.Edge3DOff;
                    }
                }
                mesh.AddLoopFace(division, (short)(division + forCountY), (short)forCountY, end, flags7);
            }
            return mesh;
        }

        /// <summary>
        /// Uses this primitive's untransformed fields with no gap.
        /// </summary>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            return CreateMesh(divideSetting, ShapeOfLower, Deflection, Theta, StraightOfLower, StraightOfUpper, HideShapeOfLower, HideShapeOfUpper, 0.0);
        }

        /// <summary>
        /// Builds the closed solid used for hidden-line work: rings of ringSize vertices, then two
        /// center points, then two end caps. When everything is zero and there is no gap, only a
        /// flat disc is built. A disc whose normal is near horizontal gives an empty mesh.
        /// </summary>
        public static Math.Mesh CreateMesh(DivideSetting divideSetting, Math.Circle shape, double deflection, double theta, double straightOfLower, double straightOfUpper, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper, double gap)
        {
            // In the flat-disc case the disc is turned to face +Z. The centre becomes vertex 0 and
            // the ring starts at vertex 1, and one circle face joins them.
            if (theta == 0.0 && straightOfLower == 0.0 && straightOfUpper == 0.0)
            {
                if (gap == 0.0)
                {
                    Math.Mesh mesh = new Math.Mesh();
                    if (!Calc.IsNearZero(shape.Normal.Z))
                    {
                        if (shape.Normal.Z < 0.0)
                            shape.Normal.Reverse();
                        int divCount = Calc.GetDivideCount(divideSetting, 360.0, shape.Radius);
                        mesh.AddVertex((PointF)shape.Center);
                        mesh.AddVertex(shape.Divide(divCount));
                        mesh.AddCircleFace(0, 1, (short)divCount, false, Math.Mesh.FaceEdgeFlags.Edge3DOff);
                    }
                    return mesh;
                }
            }
            // A gap inflates the solid: the start moves back by gap along Normal, and the radius
            // and each straight grow by gap. Example: Radius 20 and straights 0 and 30 with gap 2
            // give Radius 22 and straights 2 and 32. The back shift and the longer lower straight
            // cancel, so the bend still starts where it did.
            if (gap != 0.0)
            {
                shape.Center -= shape.Normal * gap;
                shape.Radius += gap;
                straightOfLower += gap;
                straightOfUpper += gap;
            }
            Math.Mesh mesh2 = new Math.Mesh();
            Math.Circle shapeOfLower = shape;
            // The ring size and bend step count are found as in CreateMeshSideFace, but with
            // divideSetting.
            int ringSize = Calc.GetDivideCount(divideSetting, 360.0, shapeOfLower.Radius);
            int bendSteps = 0;
            if (theta != 0.0)
            {
                bendSteps = Calc.GetDivideCount(divideSetting, theta, (shapeOfLower.Radius + deflection));
            }
            // The lower straight adds two rings, one at its start and one at its end. This is why
            // bend faces start at ring 2 (firstBendRing) and not ring 1.
            if (straightOfLower != 0.0)
            {
                mesh2.AddVertex(shapeOfLower.Divide(ringSize));
                shapeOfLower.Center += shapeOfLower.Normal * straightOfLower;
                mesh2.AddVertex(shapeOfLower.Divide(ringSize));
            }
            if (bendSteps != 0)
            {
                // When deflection is smaller than the radius, the inner side of the tube would
                // pass across the bend axis and fold over itself. axisInset is how far the axis lies
                // inside the inner edge.
                double axisClearance = deflection - shapeOfLower.Radius;
                Math.Circle circle = shapeOfLower;
                double stepAngle = theta / bendSteps;
                // The bend adds bendSteps + 1 rings, each one the pass circle swung by
                // i*stepAngle.
                for (int i = 0; i <= bendSteps; i++)
                {
                    circle = GetShapeOfBendPass(shapeOfLower, deflection, i * stepAngle);
                    if (axisClearance >= 0.0)
                    {
                        mesh2.AddVertex(circle.Divide(ringSize));
                    }
                    else
                    {
                        PointArray vertexToPointArray = circle.Divide(ringSize);
                        double axisInset = 0.0 - axisClearance;
                        for (int j = 0; j < ringSize; j++)
                        {
                            // edgeDistance measures each ring point's distance from the inner edge along
                            // the ring's Vector. Points closer than axisInset are pushed out to axisInset.
                            // Example: radius 50 and deflection 30 give axisInset = 20. The inner edge
                            // point has valvavan -50, so edgeDistance = 0, and it moves 20 along Vector so that
                            // it sits on the bend axis.
                            Math.Point point = vertexToPointArray[j] - circle.Center;
                            double edgeDistance = Math.Point.Valvavan(circle.Vector, point);
                            edgeDistance = circle.Radius + edgeDistance;
                            if (edgeDistance >= axisInset)
                            {
                                mesh2.AddVertex((PointF)vertexToPointArray[j]);
                                continue;
                            }
                            Math.Point point2 = circle.Vector * (axisInset - edgeDistance);
                            PointF pf = (PointF)(vertexToPointArray[j] + point2);
                            mesh2.AddVertex(pf);
                        }
                    }
                }
                shapeOfLower = circle;
            }
            // The upper straight also adds two rings: one at the end of the bend, which repeats
            // the last bend ring, and one at its far end.
            if (straightOfUpper != 0.0)
            {
                mesh2.AddVertex(shapeOfLower.Divide(ringSize));
                Math.Point point5 = shapeOfLower.Normal * straightOfUpper;
                shapeOfLower.Center += point5;
                mesh2.AddVertex(shapeOfLower.Divide(ringSize));
            }
            // The two center points must come last. The cap faces below find them at Count-2
            // (lower) and Count-1 (upper), and find the final ring at Count-2-ringSize.
            mesh2.AddVertex((PointF)shape.Center);
            mesh2.AddVertex((PointF)shapeOfLower.Center);
            // firstBendRing moves bend face indices past the two lower straight rings; without a
            // lower straight the bend starts at ring 0.
            int firstBendRing = 0;
            if (straightOfLower != 0.0)
            {
                firstBendRing = 2;
                short ringSizeShort = (short)ringSize;
                mesh2.AddLoopFace(0, ringSizeShort, ringSizeShort);
            }
            // Each bend band joins ring k + firstBendRing to the next ring. Example: ringSize 24
            // with a lower straight starts the first bend band at vertex 48.
            for (int k = 0; k < bendSteps; k++)
            {
                short ringStart = (short)((k + firstBendRing) * ringSize);
                short ringSizeShort = (short)ringSize;
                mesh2.AddLoopFace(ringStart, (short)(ringStart + ringSize), ringSizeShort);
            }
            if (straightOfUpper != 0.0)
            {
                // The upper straight's first ring starts two rings and two center points before
                // the end: Count - 2*ringSize - 2.
                short beginVertex4 = (short)(mesh2.Vertexs.Count - (ringSize + 1) * 2);
                mesh2.AddLoopFace(beginVertex4, (short)(beginVertex4 + ringSize), (short)ringSize);
            }
            // The lower cap fans the centre at Count-2 to ring 0, and the upper cap fans the
            // centre at Count-1 to the last ring. The two caps pass opposite boolean values to
            // AddCircleFace. A hidden end gets default edge flags and a shown one gets Edge3DOff.
            short centerIndex = (short)(mesh2.Vertexs.Count - 2);
            Math.Mesh.FaceEdgeFlags flags = hideShapeOfLower ? default(Math.Mesh.FaceEdgeFlags) : Math.Mesh.FaceEdgeFlags.Edge3DOff;
            mesh2.AddCircleFace(centerIndex, 0, (short)ringSize, true, flags);
            centerIndex++;
            short beginVertex = (short)(mesh2.Vertexs.Count - 2 - ringSize);
            Math.Mesh.FaceEdgeFlags flags2 = hideShapeOfUpper ? default(Math.Mesh.FaceEdgeFlags) : Math.Mesh.FaceEdgeFlags.Edge3DOff;
            mesh2.AddCircleFace(centerIndex, beginVertex, (short)ringSize, false, flags2);
            return mesh2;
        }

        /// <summary>
        /// A reduced form of CreateMesh that keeps only two points per ring, Edge(0) and Edge(2),
        /// joins successive pairs into a strip wound both ways, and builds no caps. It is used for
        /// hide and gap meshes in hidden-line simple mode.
        /// </summary>
        public static Math.Mesh CreateMeshSimple(DivideSetting divideSetting, Math.Circle shape, double deflection, double theta, double straightOfLower, double straightOfUpper, double gap)
        {
            if (theta == 0.0 && straightOfLower == 0.0 && straightOfUpper == 0.0)
            {
                if (gap == 0.0)
                {
                    Math.Mesh mesh = new Math.Mesh();
                    if (!Calc.IsNearZero(shape.Normal.Z))
                    {
                        if (shape.Normal.Z < 0.0)
                            shape.Normal.Reverse();
                        int divCount = Calc.GetDivideCount(divideSetting, 360.0, shape.Radius);
                        mesh.AddVertex((PointF)shape.Center);
                        mesh.AddVertex(shape.Divide(divCount));
                        mesh.AddCircleFace(0, 1, (short)divCount, false);
                    }
                    return mesh;
                }
            }
            if (gap != 0.0)
            {
                shape.Center -= shape.Normal * gap;
                shape.Radius += gap;
                straightOfLower += gap;
                straightOfUpper += gap;
            }
            Math.Mesh mesh2 = new Math.Mesh();
            Math.Circle circle = shape;
            Calc.GetDivideCount(divideSetting, 360.0, circle.Radius);
            int bendSteps = 0;
            if (theta != 0.0)
            {
                bendSteps = Calc.GetDivideCount(divideSetting, theta, (circle.Radius + deflection));
            }
            // Unlike in CreateMesh, each straight adds one pair, not two; the inner ends of the
            // straights reuse the first and last bend pairs.
            if (straightOfLower != 0.0)
            {
                mesh2.AddVertex((PointF)circle.get_Edge(0));
                mesh2.AddVertex((PointF)circle.get_Edge(2));
                circle.Center += circle.Normal * straightOfLower;
            }
            if (bendSteps != 0)
            {
                double axisClearance = deflection - circle.Radius;
                Math.Circle circle2 = circle;
                double stepAngle = theta / bendSteps;
                for (int i = 0; i <= bendSteps; i++)
                {
                    circle2 = GetShapeOfBendPass(circle, deflection, i * stepAngle);
                    if (axisClearance >= 0.0)
                    {
                        mesh2.AddVertex((PointF)circle2.get_Edge(0));
                        mesh2.AddVertex((PointF)circle2.get_Edge(2));
                        continue;
                    }
                    // When Deflection is under the radius, only Edge(2) is pushed along Vector, by
                    // -axisClearance, the same inset CreateMesh applies.
                    mesh2.AddVertex((PointF)circle2.get_Edge(0));
                    Math.Point point = circle2.Vector * (0.0 - axisClearance);
                    PointF pf = (PointF)(circle2.get_Edge(2) + point);
                    mesh2.AddVertex(pf);
                }
                circle = circle2;
            }
            if (straightOfUpper != 0.0)
            {
                Math.Point point3 = circle.Normal * straightOfUpper;
                circle.Center += point3;
                mesh2.AddVertex((PointF)circle.get_Edge(0));
                mesh2.AddVertex((PointF)circle.get_Edge(2));
            }
            // lastPair is the index of the final pair's first point. Example: three pairs give six
            // vertices and lastPair 4; the loop runs with pairEnd 3 (faces on 0..3) and 5 (faces
            // on 2..5) and stops at 7.
            int lastPair = mesh2.Vertexs.Count - 2;
            if (0 < lastPair)
            {
                // Each step joins the pair at pairEnd-3/pairEnd-2 to the pair at pairEnd-1/pairEnd. Both
                // windings are added so the strip survives DeleteBackFace from either side. The
                // loop stops once every pair after the first has been joined.
                int pairEnd = 3;
                do
                {
                    short nextEdge0 = (short)(pairEnd - 1);
                    short nextEdge2 = (short)pairEnd;
                    short prevEdge2 = (short)(pairEnd - 2);
                    short index = (short)(pairEnd - 3);
                    mesh2.AddFace(index, prevEdge2, nextEdge2, nextEdge0);
                    mesh2.AddFace(index, nextEdge0, nextEdge2, prevEdge2);
                    pairEnd += 2;
                }
                while (pairEnd - 3 < lastPair);
            }
            return mesh2;
        }

        /// <summary>
        /// True when theta is near 360 and both straight lengths are exactly 0. Callers pass
        /// surface-scaled straights, and scaling keeps zero at zero.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsLoop(double theta, double straightOfLower, double straightOfUpper)
        {
            int isLoop;
            if (Calc.IsNearValue(theta, 360.0) && (straightOfLower == 0.0) && (straightOfUpper == 0.0))
            {
                isLoop = 1;
            }
            else
            {
                isLoop = 0;
            }
            GC.KeepAlive(this);
            return isLoop != 0;
        }

        /// <summary>
        /// The same loop test, applied to the stored fields.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsLoop()
        {
            int isLoop;
            double straightUpper = StraightOfUpper;
            double straightLower = StraightOfLower;
            double bendAngle = Theta;
            if (Calc.IsNearValue(bendAngle, 360.0) && (straightLower == 0.0) && (straightUpper == 0.0))
            {
                isLoop = 1;
            }
            else
            {
                isLoop = 0;
            }
            GC.KeepAlive(this);
            return isLoop != 0;
        }

        /// <summary>
        /// Creates a new instance and fills it through Copy, which brings across the base fields
        /// and all fields here.
        /// </summary>
        public override Primitive Clone()
        {
            CylinderBend cylinderBend = new CylinderBend();
            cylinderBend.Copy(this);
            return cylinderBend;
        }

        /// <summary>
        /// Copies base fields from any primitive, but copies the fields below only when the source
        /// is a CylinderBend. For any other source type they keep their current values.
        /// </summary>
        public override void Copy(Primitive sourcePrimitive)
        {
            base.Copy(sourcePrimitive);
            if (sourcePrimitive is CylinderBend cylinderBend)
            {
                PenColor = cylinderBend.PenColor;
                PenWidth = cylinderBend.PenWidth;
                PenPattern = cylinderBend.PenPattern;
                HatchStyle = cylinderBend.HatchStyle;
                HatchPitch = cylinderBend.HatchPitch;
                HatchWidth = cylinderBend.HatchWidth;
                CGColor = cylinderBend.CGColor;
                HideShapeOfLower = cylinderBend.HideShapeOfLower;
                HideShapeOfUpper = cylinderBend.HideShapeOfUpper;
                ref Math.Circle shapeOfLower = ref ShapeOfLower;
                shapeOfLower = cylinderBend.ShapeOfLower;
                Deflection = cylinderBend.Deflection;
                Theta = cylinderBend.Theta;
                StraightOfLower = cylinderBend.StraightOfLower;
                StraightOfUpper = cylinderBend.StraightOfUpper;
            }
        }

        /// <summary>
        /// Reads each value under key plus a field name, using the same names Write produces.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            byte v = 0;
            reader.ReadInt16(key + "PenColor", ref PenColor);
            reader.ReadInt16(key + "PenWidth", ref PenWidth);
            reader.ReadInt16(key + "PenPattern", ref PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
            // When there is no CGColor entry, the colour is taken as ARGB from the PenColor entry
            // of Application.Colors, or set to 0 when that index is not enabled.
            if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
            {
                if (Application.Colors.IsEnableIndex(PenColor))
                {
                    CGColor = (uint)Application.Colors[PenColor].Color.ToArgb();
                }
                else
                {
                    CGColor = 0u;
                }
            }
            reader.ReadByte(key + "HideShapeBits", ref v);
            // The lower circle is stored part by part under Normal, Vector, Center and Radius.
            reader.ReadVector(key + "Normal", ref ShapeOfLower.Normal);
            reader.ReadVector(key + "Vector", ref ShapeOfLower.Vector);
            reader.ReadPoint(key + "Center", ref ShapeOfLower.Center);
            reader.ReadDouble(key + "Radius", ref ShapeOfLower.Radius);
            reader.ReadDouble(key + "Deflection", ref Deflection);
            reader.ReadDouble(key + "Theta", ref Theta);
            reader.ReadDouble(key + "StraightOfLower", ref StraightOfLower);
            reader.ReadDouble(key + "StraightOfUpper", ref StraightOfUpper);
            bool hideShapeOfUpper;
            // Both hide flags share one byte, decoded only after all other reads: bit 0 is
            // HideShapeOfLower and bit 1 is HideShapeOfUpper. Example: 3 sets both flags, 2 only
            // the upper one.
            bool hideShapeOfLower = (v & 1) != 0;
            HideShapeOfLower = hideShapeOfLower;
            hideShapeOfUpper = ((v & 2) >> 1) != 0;
            HideShapeOfUpper = hideShapeOfUpper;
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            // Packs the hide flags into one byte in the reverse of Read: the lower flag sets bit 0
            // and the upper flag bit 1.
            byte value = 0;
            byte b = (HideShapeOfLower ? ((byte)1u) : value);
            b = (HideShapeOfUpper ? ((byte)(b | 2u)) : b);
            writer.WriteInt16(key + "PenColor", PenColor);
            writer.WriteInt16(key + "PenWidth", PenWidth);
            writer.WriteInt16(key + "PenPattern", PenPattern);
            writer.WriteInt16(key + "HatchStyle", HatchStyle);
            writer.WriteSingle(key + "HatchPitch", HatchPitch);
            writer.WriteInt16(key + "HatchWidth", HatchWidth);
            writer.WriteUInt32(key + "CGColor", CGColor);
            writer.WriteByte(key + "HideShapeBits", b);
            writer.WriteVector(key + "Normal", ShapeOfLower.Normal);
            writer.WriteVector(key + "Vector", ShapeOfLower.Vector);
            writer.WritePoint(key + "Center", ShapeOfLower.Center);
            double radius = ShapeOfLower.Radius;
            writer.WriteDouble(key + "Radius", radius);
            double value2 = Deflection;
            writer.WriteDouble(key + "Deflection", value2);
            double value3 = Theta;
            writer.WriteDouble(key + "Theta", value3);
            double value4 = StraightOfLower;
            writer.WriteDouble(key + "StraightOfLower", value4);
            double value5 = StraightOfUpper;
            writer.WriteDouble(key + "StraightOfUpper", value5);
        }

        /// <summary>
        /// Builds the on-screen items: outline lines for the shown and hidden parts, optional
        /// hatching and optional fill. Geometry comes from copies of the fields, moved into surface
        /// space when a drawing surface is given. All three stages share one side mesh that is
        /// built only when first needed.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            Math.Mesh sideFaceMesh = null;
            Math.Circle shapeOfLower = ShapeOfLower;
            double straightOfLower = StraightOfLower;
            double straightOfUpper = StraightOfUpper;
            double deflection = Deflection;
            // The circle goes through TransformMatrix and then TransformScale, and the lengths are
            // multiplied by TransformScale. Theta is an angle and is used unscaled. The upper end
            // is recomputed from the transformed values.
            if (drawingSurface != null)
            {
                Matrix transformMatrix = drawingSurface.TransformMatrix;
                shapeOfLower *= transformMatrix;
                shapeOfLower *= drawingSurface.TransformScale;
                straightOfLower = drawingSurface.TransformScale * straightOfLower;
                straightOfUpper = drawingSurface.TransformScale * straightOfUpper;
                deflection = drawingSurface.TransformScale * deflection;
            }
            Math.Circle shapeOfUpper = GetShapeOfUpper(shapeOfLower, deflection, Theta, straightOfLower, straightOfUpper);
            GdiItem item2 = null;
            GdiItem showItem = null;
            // The show item is built when the shown part is on and at least one of these holds:
            // hidden lines are not finished for the entity, HL_NoneHiddenLine is set, or
            // HideShowPart is set.
            if (!NoneShowPart && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
            {
                showItem = new GdiItem();
                showItem.Hide = HideShowPart;
                showItem.PenColor = PenColor;
                showItem.PenWidth = PenWidth;
                showItem.PenPattern = PenPattern;
            }
            if (!NoneHidePart)
            {
                item2 = new GdiItem();
                item2.Hide = true;
                item2.PenColor = PenColor;
                item2.PenWidth = PenWidth;
                item2.PenPattern = PenPattern;
            }
            if (showItem != null || item2 != null)
            {
                // With simple: true, the analytic cases draw ends and bend with straight lines
                // where they can; the mesh path does not take this flag.
                AddDrawItemTo(showItem, item2, shapeOfLower, shapeOfUpper, deflection, Theta, straightOfLower, straightOfUpper, simple: true, ref sideFaceMesh);
                if (showItem != null)
                {
                    drawEntity.AddGdiItem(showItem);
                }
                if (item2 != null)
                {
                    drawEntity.AddGdiItem(item2);
                }
            }
            // Hatching uses the same visibility test as the show item. End faces are hatched only
            // when they face by the Z thresholds and the tube is not a loop. The side mesh is
            // always hatched and is built here only if AddDrawItemTo did not already create it.
            if (!NoneShowPart && HatchStyle != 0 && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
            {
                float hatchPitch = HatchPitch;
                short hatchStyle = HatchStyle;
                HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                if (hatchStyle2 != null)
                {
                    GdiItem item3 = new GdiItem();
                    item3.Hide = HideShowPart;
                    item3.PenColor = PenColor;
                    // Hatch lines use pen pattern 1 and a width derived from the style and
                    // HatchWidth.
                    item3.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
                    item3.PenPattern = 1;
                    if (!HideShapeOfLower && !IsLoop(Theta, straightOfLower, straightOfUpper) && shapeOfLower.Normal.Z <= -0.001)
                    {
                        item3.AddHatch(shapeOfLower, hatchStyle2);
                    }
                    if (!HideShapeOfUpper && !IsLoop(Theta, straightOfLower, straightOfUpper) && shapeOfUpper.Normal.Z >= 0.001)
                    {
                        item3.AddHatch(shapeOfUpper, hatchStyle2);
                    }
                    if (sideFaceMesh == null)
                    {
                        sideFaceMesh = CreateMeshSideFace(shapeOfLower, deflection, Theta, straightOfLower, straightOfUpper, HideShapeOfLower, HideShapeOfUpper);
                    }
                    item3.AddHatch(sideFaceMesh, hatchStyle2);
                    drawEntity.AddGdiItem(item3);
                }
            }
            // Fill follows the same end-face rules as hatching, but it does not depend on the
            // hidden-line state.
            if (ShowPaint && !drawEntity.NonePaint)
            {
                FillItem item4 = new FillItem();
                item4.PenColor = PenColor;
                item4.Alpha = AlphaPaint;
                item4.Always = AlwaysPaint;
                if (!HideShapeOfLower && !IsLoop(Theta, straightOfLower, straightOfUpper) && shapeOfLower.Normal.Z <= -0.001)
                {
                    item4.AddCircle(shapeOfLower);
                }
                if (!HideShapeOfUpper && !IsLoop(Theta, straightOfLower, straightOfUpper) && shapeOfUpper.Normal.Z >= 0.001)
                {
                    item4.AddCircle(shapeOfUpper);
                }
                if (sideFaceMesh == null)
                {
                    sideFaceMesh = CreateMeshSideFace(shapeOfLower, deflection, Theta, straightOfLower, straightOfUpper, HideShapeOfLower, HideShapeOfUpper);
                }
                item4.AddMesh(sideFaceMesh);
                drawEntity.AddFillItem(item4);
            }
        }

        /// <summary>
        /// Registers this tube with hidden-line processing. It adds outline lines and hatching,
        /// plus meshes for hiding, gap hiding and cross lines, all from field copies transformed to
        /// surface space as in AddDrawItemsToDrawEntity.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();
            hiddenEntityItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
            hiddenEntityItem.Insulation = InsulationMesh;
            hiddenEntityItem.CrossLinePenColor = PenColor;
            hiddenEntityItem.CrossLinePenWidth = PenWidth;
            hiddenEntityItem.CrossLinePenPattern = PenPattern;
            double straightOfLower = StraightOfLower;
            double straightOfUpper = StraightOfUpper;
            Math.Circle circle = ShapeOfLower;
            double deflection = Deflection;
            if (drawingSurface != null)
            {
                Matrix transformMatrix = drawingSurface.TransformMatrix;
                circle *= transformMatrix;
                circle *= drawingSurface.TransformScale;
                straightOfLower = drawingSurface.TransformScale * straightOfLower;
                straightOfUpper = drawingSurface.TransformScale * straightOfUpper;
                deflection = drawingSurface.TransformScale * deflection;
            }
            Math.Circle shapeOfUpper = GetShapeOfUpper(circle, deflection, Theta, straightOfLower, straightOfUpper);
            Math.Mesh mesh = null;
            // Outline lines are made only when the part is shown and not hidden, takes part in
            // hidden lines, and the entity has not finished. simple: false gives half arcs rather
            // than diameter lines. HiddenLineInItem records whether the mesh path was taken.
            if (!(NoneShowPart || HideShowPart || HL_NoneHiddenLine || hiddenEntity.FinishedHiddenLine))
            {
                HiddenLine hiddenLine = new HiddenLine();
                hiddenLine.PenColor = PenColor;
                hiddenLine.PenWidth = PenWidth;
                hiddenLine.PenPattern = PenPattern;
                mesh = null;
                hiddenEntityItem.HiddenLineInItem = AddDrawItemTo(hiddenLine, null, circle, shapeOfUpper, deflection, Theta, straightOfLower, straightOfUpper, simple: false, ref mesh);
                hiddenEntityItem.HiddenLines.Add(hiddenLine);
                short hatchStyleNo = HatchStyle;
                if (hatchStyleNo != 0)
                {
                    float hatchPitch = HatchPitch;
                    short hatchStyle = HatchStyle;
                    HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                    if (hatchStyle2 != null)
                    {
                        HiddenLine hiddenLine2 = new HiddenLine();
                        hiddenLine2.PenColor = PenColor;
                        hiddenLine2.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
                        hiddenLine2.PenPattern = 1;
                        if (!HideShapeOfLower && !IsLoop(Theta, straightOfLower, straightOfUpper) && circle.Normal.Z <= -0.001)
                        {
                            hiddenLine2.AddHatch(circle, hatchStyle2);
                        }
                        if (!HideShapeOfUpper && !IsLoop(Theta, straightOfLower, straightOfUpper) && shapeOfUpper.Normal.Z >= 0.001)
                        {
                            hiddenLine2.AddHatch(shapeOfUpper, hatchStyle2);
                        }
                        // mesh is non-null here only when AddDrawItemTo took the mesh path.
                        if (mesh == null)
                        {
                            mesh = CreateMeshSideFace(circle, deflection, Theta, straightOfLower, straightOfUpper, HideShapeOfLower, HideShapeOfUpper);
                        }
                        hiddenLine2.AddHatch(mesh, hatchStyle2);
                        hiddenEntityItem.HiddenLines.Add(hiddenLine2);
                    }
                }
            }
            // Simple mode needs both the entity flag and the static setting. In it, the hide and
            // gap meshes come from CreateMeshSimple when the circle's YVector satisfies IsNearXY.
            bool simpleMode = hiddenEntity.EnabledSimpleMode && Application.StaticSettings.HiddenLineSimpleMode;
            bool hideShapeOfUpper = HideShapeOfUpper;
            bool hideShapeOfLower = HideShapeOfLower;
            double theta = Theta;
            // mesh2 is built whether or not hide meshes are wanted, because the cross-line and
            // in-entity lists below also use it. The one instance goes into as many as four lists,
            // so a later change to it shows through all of them.
            Math.Mesh mesh2 = CreateMesh(Calc.DefaultDivideSetting, circle, deflection, theta, straightOfLower, straightOfUpper, hideShapeOfLower, hideShapeOfUpper, 0.0);
            // Back faces are dropped and unreferenced vertices purged before the mesh is shared;
            // every hide and gap mesh below gets the same two steps.
            mesh2.DeleteBackFace();
            mesh2.PurgeVertex();
            if (!HL_NoneHideMesh)
            {
                bool simpleHideMesh = false;
                if (simpleMode)
                {
                    Math.Point unitVectorX = circle.YVector;
                    simpleHideMesh = unitVectorX.IsNearXY();
                }
                if (simpleHideMesh)
                {
                    double theta2 = Theta;
                    Math.Mesh mesh3 = CreateMeshSimple(Calc.DefaultDivideSetting, circle, deflection, theta2, straightOfLower, straightOfUpper, 0.0);
                    mesh3.DeleteBackFace();
                    mesh3.PurgeVertex();
                    hiddenEntityItem.HideMeshes.Add(mesh3);
                }
                else
                {
                    hiddenEntityItem.HideMeshes.Add(mesh2);
                }
                // Gap meshes come from the same builders with hiddenEntity.Gap, which inflates the
                // tube as CreateMesh describes.
                if (!HL_NoneGapHideMesh && hiddenEntity.Gap > 0f)
                {
                    bool simpleGapMesh = false;
                    if (simpleMode)
                    {
                        Math.Point point = circle.YVector;
                        simpleGapMesh = point.IsNearXY();
                    }
                    if (simpleGapMesh)
                    {
                        double gap = hiddenEntity.Gap;
                        double theta3 = Theta;
                        Math.Mesh mesh4 = CreateMeshSimple(Calc.DefaultDivideSetting, circle, deflection, theta3, straightOfLower, straightOfUpper, gap);
                        mesh4.DeleteBackFace();
                        mesh4.PurgeVertex();
                        hiddenEntityItem.GapHideMeshes.Add(mesh4);
                    }
                    else
                    {
                        double gap2 = hiddenEntity.Gap;
                        bool hideShapeOfUpper2 = HideShapeOfUpper;
                        bool hideShapeOfLower2 = HideShapeOfLower;
                        double theta4 = Theta;
                        Math.Mesh mesh5 = CreateMesh(Calc.DefaultDivideSetting, circle, deflection, theta4, straightOfLower, straightOfUpper, hideShapeOfLower2, hideShapeOfUpper2, gap2);
                        mesh5.DeleteBackFace();
                        mesh5.PurgeVertex();
                        hiddenEntityItem.GapHideMeshes.Add(mesh5);
                    }
                }
            }
            if (!HL_NoneCrossLineMesh)
            {
                hiddenEntityItem.CrossLineMeshes.Add(mesh2);
            }
            if (!HL_NoneHideMeshInEntity)
            {
                hiddenEntityItem.HideMeshesInEntity.Add(mesh2);
            }
            if (!HL_NoneCrossLineMeshInEntity)
            {
                hiddenEntityItem.CrossLineMeshesInEntity.Add(mesh2);
            }
            hiddenEntity.Add(hiddenEntityItem);
        }

        /// <summary>
        /// Builds one shading item: the end circles that are not hidden, as primitives, then the
        /// wall as rings of vertices with radial normals joined by triangle loops. Nothing is added
        /// when the shown part is off or hidden. Unlike drawing, it uses the stored fields
        /// untransformed.
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            if (NoneShowPart || HideShowPart)
            {
                return;
            }
            ShadingItem item = new ShadingItem();
            item.Color = CGColor;
            item.AlphaType = ShadingAlphaType;
            if (!HideShapeOfLower && !IsLoop())
            {
                Math.Circle shapeOfLower = ShapeOfLower;
                // The lower Normal points into the tube, since ShapeOfPassLower lies along it, so
                // it is reversed to face outward. The upper Normal already points away from the
                // tube.
                shapeOfLower.Normal.Reverse();
                item.AddPrimitive(shapeOfLower, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType));
            }
            if (!HideShapeOfUpper && !IsLoop())
            {
                Math.Circle shapeOfUpper = ShapeOfUpper;
                item.AddPrimitive(shapeOfUpper, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType));
            }
            // Wall vertex indices start after the vertices the end circles added, so the triangle
            // loops begin at vertexCount.
            int vertexCount = item.VertexCount;
            Math.Circle circle = ShapeOfLower;
            // The ring layout matches CreateMeshSideFace but uses the shading divide setting: a
            // ring at the lower straight's start, then bandCount + 1 bend rings (or one ring with
            // no bend), then a ring at the upper straight's end. Each straight then adds one band.
            int ringSize = Calc.GetDivideCount(Application.ShadingSettings.DivideSetting, 360.0, circle.Radius);
            int bandCount = 0;
            double theta = Theta;
            if (theta != 0.0)
            {
                double outerRadius = Deflection + circle.Radius;
                bandCount = Calc.GetDivideCount(Application.ShadingSettings.DivideSetting, theta, outerRadius);
            }
            PointArray pointArray = new PointArray();
            if (StraightOfLower != 0.0)
            {
                AddPoints(circle, item, pointArray, ringSize);
                Math.Point point = circle.Normal * StraightOfLower;
                circle.Center += point;
            }
            if (bandCount != 0)
            {
                Math.Circle shapeOfLower = circle;
                double stepAngle = Theta / bandCount;
                for (int i = 0; i <= bandCount; i++)
                {
                    shapeOfLower = GetShapeOfBendPass(circle, Deflection, i * stepAngle);
                    AddPoints(shapeOfLower, item, pointArray, ringSize);
                }
                circle = shapeOfLower;
            }
            else
            {
                AddPoints(circle, item, pointArray, ringSize);
            }
            double straightOfUpper = StraightOfUpper;
            if (straightOfUpper != 0.0)
            {
                Math.Point point3 = circle.Normal * straightOfUpper;
                circle.Center += point3;
                AddPoints(circle, item, pointArray, ringSize);
            }
            if (StraightOfLower != 0.0)
            {
                bandCount++;
            }
            if (StraightOfUpper != 0.0)
            {
                bandCount++;
            }
            // totalVertices is the total number of vertices to stitch. Each pass joins one ring to the
            // next. Example: ringSize 24 with 4 bands gives 96, so 4 passes.
            int totalVertices = bandCount * ringSize;
            if (totalVertices > 0)
            {
                short ringSizeShort = (short)ringSize;
                int ringStart = vertexCount;
                do
                {
                    item.AddTriangleLoop((short)ringStart, (short)(ringStart + ringSize), ringSizeShort);
                    ringStart += ringSize;
                }
                while (ringStart - vertexCount < totalVertices);
            }
            shadingEntity.Add(item);
        }

        /// <summary>
        /// Turns the tube into simpler primitives for a 2D explode. Outline, hatch and paint each
        /// go through a PrimitiveCreator, and then through each created primitive's own Explode2D.
        /// It returns an empty list when the bounding box is outside the range, and uses the stored
        /// fields with no surface transform.
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            Math.Mesh mesh = null;
            PrimitiveList primitiveList = new PrimitiveList();
            Box boundingBox = GetBoundingBox();
            if (explode2DSettings.Range.Contains3D(boundingBox) == Math.Rectangle.ContainsRes.NoContaine)
            {
                return primitiveList;
            }
            mesh = null;
            // Lines and hatching are made unless the shown part is off or hidden, the settings ask
            // for paint only, or hidden lines are finished and HL_NoneHiddenLine is not set.
            if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine))
            {
                PrimitiveCreator primitiveCreator = new PrimitiveCreator();
                primitiveCreator.PenColor = PenColor;
                primitiveCreator.PenWidth = PenWidth;
                primitiveCreator.PenPattern = PenPattern;
                Math.Circle shapeOfUpper = ShapeOfUpper;
                AddDrawItemTo(primitiveCreator, null, ShapeOfLower, shapeOfUpper, Deflection, Theta, StraightOfLower, StraightOfUpper, simple: true, ref mesh);
                foreach (Primitive item in primitiveCreator.List)
                {
                    // Each created outline or hatch primitive takes HL_NoneHiddenLine before its
                    // own Explode2D runs; paint primitives below do not.
                    item.HL_NoneHiddenLine = HL_NoneHiddenLine;
                    primitiveList.AddRange(item.Explode2D(explode2DSettings, null));
                }
                short hatchStyleNo = HatchStyle;
                if (hatchStyleNo != 0)
                {
                    float hatchPitch = HatchPitch;
                    HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(hatchStyleNo, hatchPitch);
                    if (hatchStyle != null)
                    {
                        PrimitiveCreator primitiveCreator2 = new PrimitiveCreator();
                        primitiveCreator2.PenColor = PenColor;
                        primitiveCreator2.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
                        primitiveCreator2.PenPattern = 1;
                        if (!HideShapeOfLower && !IsLoop())
                        {
                            Math.Circle shapeOfLower = ShapeOfLower;
                            if (shapeOfLower.Normal.Z <= -0.001)
                            {
                                primitiveCreator2.AddHatch(ShapeOfLower, hatchStyle);
                            }
                        }
                        if (!HideShapeOfUpper && !IsLoop())
                        {
                            Math.Circle shapeOfUpper2 = ShapeOfUpper;
                            if (shapeOfUpper2.Normal.Z >= 0.001)
                            {
                                Math.Circle shape = ShapeOfUpper;
                                primitiveCreator2.AddHatch(shape, hatchStyle);
                            }
                        }
                        if (mesh == null)
                        {
                            mesh = CreateMeshSideFace(ShapeOfLower, Deflection, Theta, StraightOfLower, StraightOfUpper, HideShapeOfLower, HideShapeOfUpper);
                        }
                        primitiveCreator2.AddHatch(mesh, hatchStyle);
                        foreach (Primitive item2 in primitiveCreator2.List)
                        {
                            item2.HL_NoneHiddenLine = HL_NoneHiddenLine;
                            primitiveList.AddRange(item2.Explode2D(explode2DSettings, null));
                        }
                    }
                }
            }
            // Paint runs when ShowPaint is set and either NonePaint is off or AlwaysPaint is set,
            // and PaintOnly and AlwaysPaint are not both set. Example: PaintOnly and AlwaysPaint
            // both true give no paint.
            if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint))
            {
                PrimitiveCreator primitiveCreator3 = new PrimitiveCreator();
                primitiveCreator3.PenColor = PenColor;
                primitiveCreator3.AlphaPaint = AlphaPaint;
                primitiveCreator3.AlwaysPaint = AlwaysPaint;
                if (!HideShapeOfLower && !IsLoop())
                {
                    Math.Circle shapeOfLower = ShapeOfLower;
                    if (shapeOfLower.Normal.Z <= -0.001)
                    {
                        primitiveCreator3.AddPaint(ShapeOfLower);
                    }
                }
                if (!HideShapeOfUpper && !IsLoop())
                {
                    Math.Circle shapeOfUpper2 = ShapeOfUpper;
                    if (shapeOfUpper2.Normal.Z >= 0.001)
                    {
                        Math.Circle shape = ShapeOfUpper;
                        primitiveCreator3.AddPaint(shape);
                    }
                }
                if (mesh == null)
                {
                    mesh = CreateMeshSideFace(ShapeOfLower, Deflection, Theta, StraightOfLower, StraightOfUpper, HideShapeOfLower, HideShapeOfUpper);
                }
                if (mesh != null)
                {
                    primitiveCreator3.AddPaint(mesh);
                }
                foreach (Primitive item3 in primitiveCreator3.List)
                {
                    primitiveList.AddRange(item3.Explode2D(explode2DSettings, null));
                }
            }
            return primitiveList;
        }

        /// <summary>
        /// Offers snap points: the centre and four edge points of the lower, upper, pass-lower and
        /// pass-upper circles, plus the bend centre, 21 points in all. The lower and upper circles
        /// are then added as line targets.
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            searchPoints.AddPrimitivePoint(ShapeOfLower.Center, drawingSurface);
            for (int j = 0; j < 4; j++)
            {
                Math.Point point = ShapeOfLower.get_Edge(j);
                searchPoints.AddPrimitivePoint(point, drawingSurface);
            }
            searchPoints.AddPrimitivePoint(ShapeOfUpper.Center, drawingSurface);
            for (int k = 0; k < 4; k++)
            {
                Math.Point point2 = ShapeOfUpper.get_Edge(k);
                searchPoints.AddPrimitivePoint(point2, drawingSurface);
            }
            searchPoints.AddPrimitivePoint(ShapeOfPassLower.Center, drawingSurface);
            for (int l = 0; l < 4; l++)
            {
                Math.Point point3 = ShapeOfPassLower.get_Edge(l);
                searchPoints.AddPrimitivePoint(point3, drawingSurface);
            }
            searchPoints.AddPrimitivePoint(ShapeOfPassUpper.Center, drawingSurface);
            for (int i = 0; i < 4; i++)
            {
                Math.Point point4 = ShapeOfPassUpper.get_Edge(i);
                searchPoints.AddPrimitivePoint(point4, drawingSurface);
            }
            Math.Point point5 = GetBendCenterPoint();
            searchPoints.AddPrimitivePoint(point5, drawingSurface);
            searchPoints.AddPrimitiveLine(ShapeOfLower, drawingSurface);
            Math.Circle linePrimitive = ShapeOfUpper;
            searchPoints.AddPrimitiveLine(linePrimitive, drawingSurface);
        }

        /// <summary>
        /// Only ShapeOfLower moves; every derived circle follows because it is recomputed from it.
        /// </summary>
        public override void Move(Math.Point vector)
        {
            ShapeOfLower.Move(vector);
        }

        /// <summary>
        /// Rotating ShapeOfLower alone turns the whole tube, since the bend plane comes from its
        /// Normal and Vector.
        /// </summary>
        public override void Rotate(Matrix mat)
        {
            ShapeOfLower.Rotate(mat);
        }

        /// <summary>
        /// Scales the circle and all three lengths but not Theta, so the tube keeps its shape at a
        /// new size.
        /// </summary>
        public override void Scale(double scale)
        {
            ShapeOfLower.Scale(scale);
            Deflection *= scale;
            StraightOfLower *= scale;
            StraightOfUpper *= scale;
        }

        /// <summary>
        /// Mirroring is applied to ShapeOfLower only; the rest of the tube is derived from it.
        /// </summary>
        public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
        {
            ShapeOfLower.Reverse(x, y, z);
        }

        /// <summary>
        /// Computes a box in the frame of ShapeOfLower, made by Matrix.ToPlane from its Normal and
        /// Vector. The X and Z extents come from edges 0 and 2 of both end circles in that frame,
        /// plus the bend's far points added below. Height is always the diameter.
        /// </summary>
        public override Box GetBoundingBox()
        {
            Matrix matrix = Matrix.ToPlane(ShapeOfLower.Normal, ShapeOfLower.Vector);
            PointArray pointArray = new PointArray();
            PointArray pointArray2 = new PointArray();
            for (int i = 0; i < 4; i += 2)
            {
                Math.Point point = ShapeOfLower.get_Edge(i) * matrix;
                pointArray.AddXSort(point);
                pointArray2.AddZSort(point);
                point = ShapeOfUpper.get_Edge(i) * matrix;
                pointArray.AddXSort(point);
                pointArray2.AddZSort(point);
            }
            // From 180 degrees on, the bend reaches furthest back against Vector: Radius +
            // 2*Deflection behind the lower centre. This point goes only into the X list.
            if (Theta >= 180.0)
            {
                Math.Point point = ShapeOfLower.Center;
                Math.Point point2 = ShapeOfLower.Vector * (ShapeOfLower.Radius + Deflection * 2.0);
                point -= point2;
                point *= matrix;
                pointArray.AddXSort(point);
            }
            // From 90 degrees on, the bend reaches furthest along Normal: StraightOfLower +
            // Deflection + Radius ahead of the lower centre. This point goes only into the Z list.
            if (Theta >= 90.0)
            {
                Math.Point point = ShapeOfLower.Center;
                Math.Point point2 = ShapeOfLower.Normal * (ShapeOfLower.Radius + (StraightOfLower + Deflection));
                point += point2;
                point *= matrix;
                pointArray2.AddZSort(point);
            }
            Box box = default;
            box.Normal = ShapeOfLower.Normal;
            box.Vector = ShapeOfLower.Vector;
            box.Height = ShapeOfLower.Radius * 2.0;
            // Width and Depth are the spreads between the first and last entries of each sorted
            // list.
            box.Width = System.Math.Abs(pointArray[0].X - pointArray[pointArray.Count - 1].X);
            box.Depth = System.Math.Abs(pointArray2[0].Z - pointArray2[pointArray2.Count - 1].Z);
            // The centre starts at Edge(0), moves along Normal to the first Z entry, and moves
            // along Vector to the middle of the X range. Example: X entries from -50 to 150 with
            // Edge(0) at X 20 move it by (-70 + 130)/2 = 30, to X 50.
            box.Center = ShapeOfLower.get_Edge(0);
            Math.Point edgeOnPlane = box.Center * matrix;
            box.Center += ShapeOfLower.Normal * (pointArray2[0].Z - edgeOnPlane.Z);
            box.Center += ShapeOfLower.Vector * ((pointArray[0].X - edgeOnPlane.X) * 0.5);
            box.Center += ShapeOfLower.Vector * ((pointArray[pointArray.Count - 1].X - edgeOnPlane.X) * 0.5);
            return box;
        }

        /// <summary>
        /// Publishes each field under targetName plus a name. Unlike Write, it gives the hide flags
        /// as two separate values.
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            short penColor = PenColor;
            parameter.SetValue(targetName + "PenColor", penColor);
            short penWidth = PenWidth;
            parameter.SetValue(targetName + "PenWidth", penWidth);
            short penPattern = PenPattern;
            parameter.SetValue(targetName + "PenPattern", penPattern);
            short hatchStyle = HatchStyle;
            parameter.SetValue(targetName + "HatchStyle", hatchStyle);
            float hatchPitch = HatchPitch;
            parameter.SetValue(targetName + "HatchPitch", hatchPitch);
            short hatchWidth = HatchWidth;
            parameter.SetValue(targetName + "HatchWidth", hatchWidth);
            uint cGColor = CGColor;
            parameter.SetValue(targetName + "CGColor", cGColor);
            bool hideShapeOfLower = HideShapeOfLower;
            parameter.SetValue(targetName + "HideShapeOfLower", hideShapeOfLower);
            bool hideShapeOfUpper = HideShapeOfUpper;
            parameter.SetValue(targetName + "HideShapeOfUpper", hideShapeOfUpper);
            Math.Point center = ShapeOfLower.Center;
            parameter.SetValue(targetName + "Center", center);
            Math.Point normal = ShapeOfLower.Normal;
            parameter.SetValue(targetName + "Normal", normal);
            Math.Point vector = ShapeOfLower.Vector;
            parameter.SetValue(targetName + "Vector", vector);
            double radius = ShapeOfLower.Radius;
            parameter.SetValue(targetName + "Radius", radius);
            double deflection = Deflection;
            parameter.SetValue(targetName + "Deflection", deflection);
            double theta = Theta;
            parameter.SetValue(targetName + "Theta", theta);
            double straightOfLower = StraightOfLower;
            parameter.SetValue(targetName + "StraightOfLower", straightOfLower);
            double straightOfUpper = StraightOfUpper;
            parameter.SetValue(targetName + "StraightOfUpper", straightOfUpper);
        }

        /// <summary>
        /// The reverse of GetParameter, with the same names; values go straight into the fields and
        /// into the parts of ShapeOfLower.
        /// </summary>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.GetValue(targetName + "PenColor", ref PenColor);
            parameter.GetValue(targetName + "PenWidth", ref PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref PenPattern);
            parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
            parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
            parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);
            parameter.GetValue(targetName + "CGColor", ref CGColor);
            parameter.GetValue(targetName + "HideShapeOfLower", ref HideShapeOfLower);
            parameter.GetValue(targetName + "HideShapeOfUpper", ref HideShapeOfUpper);
            parameter.GetValue(targetName + "Center", ref ShapeOfLower.Center);
            parameter.GetValue(targetName + "Normal", ref ShapeOfLower.Normal);
            parameter.GetValue(targetName + "Vector", ref ShapeOfLower.Vector);
            parameter.GetValue(targetName + "Radius", ref ShapeOfLower.Radius);
            parameter.GetValue(targetName + "Deflection", ref Deflection);
            parameter.GetValue(targetName + "Theta", ref Theta);
            parameter.GetValue(targetName + "StraightOfLower", ref StraightOfLower);
            parameter.GetValue(targetName + "StraightOfUpper", ref StraightOfUpper);
        }

        /// <summary>
        /// Only the start centre is offered as a parametric point.
        /// </summary>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            Math.Point center = ShapeOfLower.Center;
            parameter.SetValue(targetName + "Center", center);
        }

        /// <summary>
        /// GetNearAxis picks which of the circle's Vector, YVector and Normal the requested axis
        /// matches. XY exposes Radius, XZ exposes Deflection and both straights, and any other
        /// result sets nothing.
        /// </summary>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
            Math.Point[] vector = new Math.Point[3]
            {
            ShapeOfLower.Vector,
            ShapeOfLower.YVector,
            ShapeOfLower.Normal
            };
            switch (GetNearAxis(axis, vectorBaseAxis, vector))
            {
                case ParameterAxis.XY:
                    {
                        double radius = ShapeOfLower.Radius;
                        parameter.SetValue(targetName + "Radius", radius);
                        break;
                    }
                case ParameterAxis.XZ:
                    {
                        double deflection = Deflection;
                        parameter.SetValue(targetName + "Deflection", deflection);
                        double straightOfUpper = StraightOfUpper;
                        parameter.SetValue(targetName + "StraightOfUpper", straightOfUpper);
                        double straightOfLower = StraightOfLower;
                        parameter.SetValue(targetName + "StraightOfLower", straightOfLower);
                        break;
                    }
            }
        }

        /// <summary>
        /// The pen, hatch and colour accessors below read or write their fields directly, with no
        /// range checks.
        /// </summary>
        public override short GetPenColor()
        {
            return PenColor;
        }

        public override short GetPenWidth()
        {
            return PenWidth;
        }

        public override short GetPenPattern()
        {
            return PenPattern;
        }

        public override short GetHatchStyle()
        {
            return HatchStyle;
        }

        public override float GetHatchPitch()
        {
            return HatchPitch;
        }

        public override short GetHatchWidth()
        {
            return HatchWidth;
        }

        public override uint GetCGColor()
        {
            return CGColor;
        }

        public override void SetPenColor(short penColor)
        {
            PenColor = penColor;
        }

        public override void SetPenWidth(short penWidth)
        {
            PenWidth = penWidth;
        }

        public override void SetPenPattern(short penPattern)
        {
            PenPattern = penPattern;
        }

        public override void SetHatchStyle(short hatchStyle)
        {
            HatchStyle = hatchStyle;
        }

        public override void SetHatchPitch(float hatchPitch)
        {
            HatchPitch = hatchPitch;
        }

        public override void SetHatchWidth(short hatchWidth)
        {
            HatchWidth = hatchWidth;
        }

        public override void SetCGColor(uint cgColor)
        {
            CGColor = cgColor;
        }

        /// <summary>
        /// True when the tube's radius is under 0.1; for example, 0.05 gives true and 0.1 gives
        /// false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsIfcSurfaceModelShape()
        {
            int isSurfaceShape;
            if (ShapeOfLower.Radius < 0.1)
            {
                isSurfaceShape = 1;
            }
            else
            {
                isSurfaceShape = 0;
            }
            return isSurfaceShape != 0;
        }

        /// <summary>
        /// The start circle's centre is the base point, the same point GetParametricPointParameter
        /// offers.
        /// </summary>
        public override Math.Point GetBasePoint()
        {
            return ShapeOfLower.Center;
        }

        /// <summary>
        /// Compares geometry only: the start circle and the four scalar sizes, each within epsilon.
        /// Pen, hatch, colour and hide flags are not compared, and any other primitive type gives
        /// false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            if (!(primitive is CylinderBend cylinderBend))
            {
                return false;
            }
            if (!ShapeOfLower.IsNear(cylinderBend.ShapeOfLower, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(Deflection, cylinderBend.Deflection, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(Theta, cylinderBend.Theta, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(StraightOfLower, cylinderBend.StraightOfLower, epsilon))
            {
                return false;
            }
            return Calc.IsNearValue(StraightOfUpper, cylinderBend.StraightOfUpper, epsilon);
        }
    }
}
