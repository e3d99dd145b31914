/*
 * Models a solid bar with a rectangular cross-section. It runs straight from ShapeOfLower along
 * its normal for StraightOfLower, turns Theta degrees about a pivot line Deflection from the
 * section center, then runs straight again for StraightOfUpper. Every other section is derived on
 * demand from ShapeOfLower and these scalars, with GetShapeOfBendPass doing the rotation. The
 * drawing, hidden-line, envelope and explode paths all pass through AddDrawItemTo, which picks
 * analytic lines and arcs or a side-face mesh outline; hatch and paint reuse that mesh. CreateMesh
 * and the shading path sweep the section along the same path ring by ring.
 */
namespace ValleLia.Primitives
{
    using ValleLia.Drawing;
    using ValleLia.Math;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Only ShapeOfLower stores geometry. The bend start, bend end, far end and pivot are
    /// recomputed from it on every read, so Move, Rotate and Reverse only need to touch that one
    /// field, and Scale only adds the three lengths.
    /// </summary>
    [Serializable]
    public class CubeBend : Primitive
    {
        /// <summary>
        /// Index into Application.Colors. When no CGColor can be read, Read uses the ARGB value of
        /// this palette entry.
        /// </summary>
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        /// <summary>
        /// Zero means no hatching: every hatch path checks for a nonzero value before it looks the
        /// style up together with HatchPitch.
        /// </summary>
        public short HatchStyle;
        public float HatchPitch;
        /// <summary>
        /// Passed with the looked-up hatch style to Primitive.GetDrawingHatchPenWidth to get the
        /// pen width of the hatch lines.
        /// </summary>
        public short HatchWidth;
        /// <summary>
        /// Color given to ShadingItem.Color; Read and Write store it as a 32-bit value.
        /// </summary>
        public uint CGColor;
        /// <summary>
        /// When set, the start face is left out of the visible outline, hatch, paint and shading;
        /// it is stored as bit 0 of the HideShapeBits byte.
        /// </summary>
        public bool HideShapeOfLower;
        /// <summary>
        /// Same as HideShapeOfLower for the far-end face, stored as bit 1 of HideShapeBits.
        /// </summary>
        public bool HideShapeOfUpper;
        /// <summary>
        /// The start cross-section: Center, Normal (direction of the first straight run), Vector
        /// (width direction), Width and Height. The arc code puts corners 0 and 3 on the +Vector
        /// side and corners 1 and 2 on the -Vector side, which is the inner side of a positive
        /// bend.
        /// </summary>
        public ValleLia.Math.Rectangle ShapeOfLower;
        /// <summary>
        /// Bend angle in degrees, converted with Angle.ToRadian. Positive values turn the normal
        /// toward -Vector about a pivot on the -Vector side, and negative values use a pivot on the
        /// +Vector side. 0 gives a straight bar, and a value near 360 with both straight runs at
        /// zero gives a closed loop.
        /// </summary>
        public double Theta;
        /// <summary>
        /// Distance from the section center to the pivot line, so the center line of the bend has
        /// this radius. The inner faces sweep at Deflection - Width/2 and the outer faces at
        /// Deflection + Width/2.
        /// </summary>
        public double Deflection;
        /// <summary>
        /// Length of the straight run before the bend, measured along ShapeOfLower.Normal.
        /// </summary>
        public double StraightOfLower;
        /// <summary>
        /// Length of the straight run after the bend, measured along the normal of the bend end.
        /// </summary>
        public double StraightOfUpper;

        /// <summary>
        /// The far-end section: the bend end moved along its own normal by StraightOfUpper. Each
        /// read recomputes the whole chain from ShapeOfLower.
        /// </summary>
        public ValleLia.Math.Rectangle ShapeOfUpper
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.ShapeOfPassUpper;
                ValleLia.Math.Point straight = shape.Normal * this.StraightOfUpper;
                shape.Center.op_AdditionAssignment(straight);
                return shape;
            }
        }

        /// <summary>
        /// End of the bend: the bend start rotated by Theta about the pivot. Example: ShapeOfLower
        /// at the origin with Normal +Z and Vector +X, StraightOfLower 0, Deflection 20 and Theta
        /// 90 give a section centered at (-20, 0, 20) with Normal -X and Vector +Z.
        /// </summary>
        public ValleLia.Math.Rectangle ShapeOfPassUpper
        {
            get
            {
                ValleLia.Math.Rectangle shapeOfBendPass = GetShapeOfBendPass(this.ShapeOfPassLower, this.Deflection, this.Theta);
                GC.KeepAlive(this);
                return shapeOfBendPass;
            }
        }

        /// <summary>
        /// Start of the bend: ShapeOfLower moved along its normal by StraightOfLower, with the same
        /// orientation and size.
        /// </summary>
        public ValleLia.Math.Rectangle ShapeOfPassLower
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.ShapeOfLower;
                ValleLia.Math.Point straight = shape.Normal * this.StraightOfLower;
                shape.Center.op_AdditionAssignment(straight);
                return shape;
            }
        }

        /// <summary>
        /// Describes the bend as a circle. It is centered on the bend start moved Deflection along
        /// -Vector, which is the pivot GetShapeOfBendPass uses for non-negative Theta. Its radius
        /// is Deflection and its normal is -YVector. Its Vector is the unit direction from that
        /// center to the bend-end center, so it shows where the bend finishes.
        /// </summary>
        public ValleLia.Math.Circle ShapeOfTheta
        {
            get
            {
                ValleLia.Math.Circle circle = new ValleLia.Math.Circle();
                circle.Center = this.ShapeOfLower.Center;
                ValleLia.Math.Point straight = this.ShapeOfLower.Normal * this.StraightOfLower;
                circle.Center.op_AdditionAssignment(straight);
                ValleLia.Math.Point offset = this.ShapeOfLower.Vector * this.Deflection;
                circle.Center.op_SubtractionAssignment(offset);
                circle.Radius = this.Deflection;
                ValleLia.Math.Point normal = this.ShapeOfLower.YVector * -1.0;
                circle.Normal = normal;
                ValleLia.Math.Point direction = this.ShapeOfPassUpper.Center - circle.Center;
                ValleLia.Math.Point unitVector = direction.UnitVector();
                circle.Vector = unitVector;
                return circle;
            }
        }

        /// <summary>
        /// Always false: the bar has extent along its normal and through the bend.
        /// </summary>
        public override bool Is2D
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Outlines the bar into showItem (visible lines) and hideItem (hidden lines); either may
        /// be null. A bend plane parallel to XY gets analytic lines and arcs. When Theta is at most
        /// 180 and IsNearXY holds for the lower or the upper normal, the per-face routine is used.
        /// Every other case falls back to the side-face mesh, built at most once through
        /// sideFaceMesh so the caller can reuse it. Returns true only on the mesh path.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, ValleLia.Math.Rectangle shapeOfLower, ValleLia.Math.Rectangle shapeOfUpper, double deflection, double theta, double straightOfLower, double straightOfUpper, [MarshalAs(UnmanagedType.U1)] bool simple, ref ValleLia.Math.Mesh sideFaceMesh, EnvelopeData envelopeData)
        {
            bool drawnByMesh = false;
            // Both the normal and the width vector have near-zero Z, so the plane they span, in
            // which the bend rotates, is parallel to XY.
            if(Calc.IsNearZero(shapeOfLower.Normal.Z) && Calc.IsNearZero(shapeOfLower.Vector.Z))
            {
                this.AddDrawItemToByCalcSide(showItem, hideItem, shapeOfLower, shapeOfUpper, deflection, theta, straightOfLower, straightOfUpper, envelopeData);
            }
            else if((theta <= 180.0) && shapeOfLower.Normal.IsNearXY())
            {
                this.AddDrawItemToByCalcVertical(showItem, hideItem, shapeOfLower, shapeOfUpper, deflection, theta, straightOfLower, straightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper, simple, envelopeData);
            }
            else if((theta <= 180.0) && shapeOfUpper.Normal.IsNearXY())
            {
                // For the upper end, both normals are reversed and lower and upper swap roles,
                // including their straight lengths and hide flags, so the per-face routine can
                // start from the far end.
                shapeOfUpper.Normal.Reverse();
                shapeOfLower.Normal.Reverse();
                this.AddDrawItemToByCalcVertical(showItem, hideItem, shapeOfUpper, shapeOfLower, deflection, theta, straightOfUpper, straightOfLower, this.HideShapeOfUpper, this.HideShapeOfLower, simple, envelopeData);
            }
            else
            {
                drawnByMesh = true;
                this.AddDrawItemToByMesh(showItem, hideItem, shapeOfLower, shapeOfUpper, deflection, theta, straightOfLower, straightOfUpper, ref sideFaceMesh, envelopeData);
                // Half the width equals Deflection, so the inner radius is zero and the inner
                // faces collapse onto the pivot line, for example Width 40 with Deflection 20. One
                // extra line along the inner edge (corners 1 and 2) at the bend start may then be
                // added, depending on Theta and on which straight runs are zero.
                if(Calc.IsNearValue(shapeOfLower.Width * 0.5, deflection))
                {
                    bool lowerStraightZero = Calc.IsNearZero(straightOfLower);
                    bool upperStraightZero = Calc.IsNearZero(straightOfUpper);
                    bool addEdge;
                    // At 180 degrees the line is added when exactly one straight run is near zero.
                    // Below 180 it is added when both or neither are near zero, and above 180 only
                    // when both are.
                    if(Calc.IsNearValue(theta, 180.0))
                    {
                        addEdge = lowerStraightZero != upperStraightZero;
                    }
                    else if(theta < 180.0)
                    {
                        addEdge = lowerStraightZero == upperStraightZero;
                    }
                    else
                    {
                        addEdge = lowerStraightZero && upperStraightZero;
                    }
                    if(addEdge)
                    {
                        ValleLia.Math.Point point = shapeOfLower.get_Edge(1) + (shapeOfLower.Normal * straightOfLower);
                        ValleLia.Math.Point point2 = shapeOfLower.get_Edge(2) + (shapeOfLower.Normal * straightOfLower);
                        // The line goes to hideItem only when the lower normal has Z >= 0.001 and
                        // the upper normal has Z <= -0.001; every other orientation sends it to
                        // showItem.
                        if(!(shapeOfLower.Normal.Z < 0.001) && !(shapeOfUpper.Normal.Z > -0.001))
                        {
                            if(hideItem != null)
                            {
                                hideItem.AddLine(point, point2);
                            }
                        }
                        else if(showItem != null)
                        {
                            showItem.AddLine(point, point2);
                        }
                    }
                }
            }
            return drawnByMesh;
        }

        /// <summary>
        /// Draws the bar when its bend plane is parallel to XY, using only the edge of each section
        /// on its +Z side. The result is two end lines, the straight-run lines, and an inner and an
        /// outer arc about the pivot. The upper corners reuse the lower halfHeight, because the
        /// bend rotates only Vector and Normal and keeps the height direction.
        /// </summary>
        private void AddDrawItemToByCalcSide(IAddDrawItem showItem, IAddDrawItem hideItem, ValleLia.Math.Rectangle shapeOfLower, ValleLia.Math.Rectangle shapeOfUpper, double deflection, double theta, double straightOfLower, double straightOfUpper, EnvelopeData envelopeData)
        {
            ValleLia.Math.Point yVector = shapeOfLower.YVector;
            ValleLia.Math.Point halfHeight = yVector * (shapeOfLower.Height * 0.5);
            // halfHeight is flipped when YVector points down, so the points below lie on the top
            // edge of the section (the +Z side, or either edge when level).
            if(yVector.Z < 0.0)
            {
                halfHeight.Reverse();
            }
            ValleLia.Math.Point halfWidth = shapeOfLower.Vector * (shapeOfLower.Width * 0.5);
            ValleLia.Math.Point lowerRight = (shapeOfLower.Center + halfHeight) + halfWidth;
            ValleLia.Math.Point lowerLeft = (shapeOfLower.Center + halfHeight) - halfWidth;
            halfWidth = shapeOfUpper.Vector * (shapeOfUpper.Width * 0.5);
            ValleLia.Math.Point upperRight = (shapeOfUpper.Center + halfHeight) + halfWidth;
            ValleLia.Math.Point upperLeft = (shapeOfUpper.Center + halfHeight) - halfWidth;
            // A closed loop has no end faces, so in that case both end lines take the else
            // branches and go only to hideItem.
            bool isLoop = Calc.IsNearValue(theta, 360.0) && ((straightOfLower == 0.0) && (straightOfUpper == 0.0));
            if(!this.HideShapeOfLower && !isLoop)
            {
                if(showItem != null)
                {
                    showItem.AddLine(lowerRight, lowerLeft, envelopeData);
                }
                if(hideItem != null)
                {
                    hideItem.AddLine(upperRight, upperLeft);
                }
            }
            else if(hideItem != null)
            {
                hideItem.AddLine(lowerRight, lowerLeft);
            }
            if(!this.HideShapeOfUpper && !isLoop)
            {
                if(showItem != null)
                {
                    showItem.AddLine(upperRight, upperLeft, envelopeData);
                }
                if(hideItem != null)
                {
                    hideItem.AddLine(lowerRight, lowerLeft);
                }
            }
            else if(hideItem != null)
            {
                hideItem.AddLine(upperRight, upperLeft);
            }
            // Straight runs: the lower one goes forward from the lower corners along the lower
            // normal, and the upper one goes back from the upper corners against the upper normal,
            // so both end at the bend.
            if((straightOfLower != 0.0) && (showItem != null))
            {
                ValleLia.Math.Point straight = shapeOfLower.Normal * straightOfLower;
                ValleLia.Math.Point endPoint = lowerRight + straight;
                showItem.AddLine(lowerRight, endPoint, envelopeData);
                endPoint = lowerLeft + straight;
                showItem.AddLine(lowerLeft, endPoint, envelopeData);
            }
            if((straightOfUpper != 0.0) && (showItem != null))
            {
                ValleLia.Math.Point straight = shapeOfUpper.Normal * straightOfUpper;
                ValleLia.Math.Point endPoint = upperRight - straight;
                showItem.AddLine(upperRight, endPoint, envelopeData);
                endPoint = upperLeft - straight;
                showItem.AddLine(upperLeft, endPoint, envelopeData);
            }
            if((theta != 0.0) && (showItem != null))
            {
                ValleLia.Math.Arc arc = new ValleLia.Math.Arc();
                ValleLia.Math.Point normal = yVector * -1.0;
                arc.Normal = normal;
                arc.Vector = shapeOfLower.Vector;
                // The inner arc is drawn first at radius Deflection - Width/2, then the outer arc
                // after Width is added. Example: Width 10 and Deflection 20 give radii 15 and 25.
                // Both arcs go to showItem and, when present, to hideItem.
                arc.Radius = deflection - (shapeOfLower.Width * 0.5);
                // For positive Theta the center is the bend start moved Deflection along -Vector
                // and lifted by halfHeight to the top edge. The arc sweeps Theta degrees from
                // angle 0 relative to arc.Vector, the section's width direction.
                if(0.0 < theta)
                {
                    ValleLia.Math.Point offset = shapeOfLower.Vector * -deflection;
                    ValleLia.Math.Point straight = shapeOfLower.Normal * straightOfLower;
                    ValleLia.Math.Point center = ((shapeOfLower.Center + straight) + offset) + halfHeight;
                    arc.Center = center;
                    arc.StartAngle = 0.0;
                    arc.SweepAngle = theta;
                }
                else
                {
                    ValleLia.Math.Point offset = shapeOfLower.Vector * deflection;
                    ValleLia.Math.Point straight = shapeOfLower.Normal * straightOfLower;
                    ValleLia.Math.Point center = ((shapeOfLower.Center + straight) + offset) + halfHeight;
                    arc.Center = center;
                    // A negative theta mirrors the pivot to +Vector. The arc starts at 180 + theta
                    // and sweeps by -theta, so the swept range stays positive.
                    arc.StartAngle = 180.0 + theta;
                    arc.SweepAngle = -theta;
                }
                showItem.AddArc(arc, envelopeData);
                if(hideItem != null)
                {
                    hideItem.AddArc(arc);
                }
                arc.Radius += shapeOfLower.Width;
                showItem.AddArc(arc, envelopeData);
                if(hideItem != null)
                {
                    hideItem.AddArc(arc);
                }
            }
        }

        /// <summary>
        /// Draws the bar face by face, starting from the face for which IsNearXY held. The starting
        /// face is drawn as a rectangle only when its normal has negative Z, which means its
        /// outward side faces +Z. Otherwise only its outer edge 0-3 is visible and its inner edge
        /// 1-2 goes to hideItem. With simple set, the bend is drawn as straight lines from the
        /// bend-start corners to the far-end corners instead of arcs.
        /// </summary>
        private void AddDrawItemToByCalcVertical(IAddDrawItem showItem, IAddDrawItem hideItem, ValleLia.Math.Rectangle shapeOfLower, ValleLia.Math.Rectangle shapeOfUpper, double deflection, double theta, double straightOfLower, double straightOfUpper, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper, [MarshalAs(UnmanagedType.U1)] bool simple, EnvelopeData envelopeData)
        {
            // With no bend the bar is a straight box, and only one end face is drawn: the lower
            // one when its normal has negative Z, otherwise the upper one.
            if(theta == 0.0)
            {
                if(shapeOfLower.Normal.Z < 0.0)
                {
                    if(!hideShapeOfLower)
                    {
                        if(showItem != null)
                        {
                            showItem.AddRectangle(shapeOfLower, envelopeData);
                        }
                    }
                    else if(hideItem != null)
                    {
                        hideItem.AddRectangle(shapeOfLower);
                    }
                }
                else if(!hideShapeOfUpper)
                {
                    if(showItem != null)
                    {
                        showItem.AddRectangle(shapeOfUpper, envelopeData);
                    }
                }
                else if(hideItem != null)
                {
                    hideItem.AddRectangle(shapeOfUpper);
                }
            }
            else if(shapeOfLower.Normal.Z < 0.0)
            {
                if(!hideShapeOfLower)
                {
                    if(showItem != null)
                    {
                        showItem.AddRectangle(shapeOfLower, envelopeData);
                    }
                }
                else if(hideItem != null)
                {
                    hideItem.AddRectangle(shapeOfLower);
                }
                // From here on shapeOfLower is the bend start, so its corner array lines up with
                // the arc pivots below.
                if(straightOfLower != 0.0)
                {
                    ValleLia.Math.Point straight = shapeOfLower.Normal * straightOfLower;
                    shapeOfLower.Center.op_AdditionAssignment(straight);
                }
                PointArray lowerEdges = shapeOfLower.GetEdgePointArray();
                PointArray upperEdges = shapeOfUpper.GetEdgePointArray();
                if(simple)
                {
                    if(showItem != null)
                    {
                        showItem.AddLine(lowerEdges[1], upperEdges[1], envelopeData);
                        showItem.AddLine(lowerEdges[2], upperEdges[2], envelopeData);
                    }
                }
                else if(showItem != null)
                {
                    // Inner arcs, one for each inner corner (1 and 2), with radius Deflection -
                    // Width/2. Each is centered that radius back along -Vector from its corner,
                    // which puts the center on the pivot line. Example: Width 10 and Deflection 20
                    // give radius 15 with the center 15 behind corner 1.
                    ValleLia.Math.Arc arc = new ValleLia.Math.Arc();
                    double radius = deflection - (shapeOfLower.Width * 0.5);
                    arc.Radius = radius;
                    ValleLia.Math.Point offset = shapeOfLower.Vector * radius;
                    ValleLia.Math.Point center = lowerEdges[1] - offset;
                    arc.Center = center;
                    ValleLia.Math.Point normal = shapeOfLower.YVector * -1.0;
                    arc.Normal = normal;
                    arc.Vector = shapeOfLower.Vector;
                    arc.StartAngle = 0.0;
                    arc.SweepAngle = theta;
                    showItem.AddArc(arc, envelopeData);
                    offset = shapeOfLower.Vector * arc.Radius;
                    center = lowerEdges[2] - offset;
                    arc.Center = center;
                    showItem.AddArc(arc, envelopeData);
                    // Lines for the upper straight run go back from the upper corners by
                    // StraightOfUpper; they are skipped when IsNearXY holds for the upper normal.
                    if((straightOfUpper != 0.0) && !shapeOfUpper.Normal.IsNearXY())
                    {
                        ValleLia.Math.Point straight = shapeOfUpper.Normal * straightOfUpper;
                        ValleLia.Math.Point endPoint = upperEdges[1] - straight;
                        showItem.AddLine(upperEdges[1], endPoint, envelopeData);
                        endPoint = upperEdges[2] - straight;
                        showItem.AddLine(upperEdges[2], endPoint, envelopeData);
                    }
                }
                // Upper face: drawn as a rectangle when its normal has Z >= 0.001. Otherwise only
                // its inner edge 1-2 is drawn, and its outer edge 0-3 goes to hideItem unless the
                // normal's Z is near zero.
                if(shapeOfUpper.Normal.Z >= 0.001)
                {
                    if(!hideShapeOfUpper)
                    {
                        if(showItem != null)
                        {
                            showItem.AddRectangle(shapeOfUpper, envelopeData);
                        }
                    }
                    else if(hideItem != null)
                    {
                        hideItem.AddRectangle(shapeOfUpper);
                    }
                }
                else
                {
                    if(!hideShapeOfUpper)
                    {
                        if(showItem != null)
                        {
                            showItem.AddLine(upperEdges[1], upperEdges[2], envelopeData);
                        }
                    }
                    else if(hideItem != null)
                    {
                        hideItem.AddLine(upperEdges[1], upperEdges[2]);
                    }
                    if(!Calc.IsNearZero(shapeOfUpper.Normal.Z) && (hideItem != null))
                    {
                        hideItem.AddLine(upperEdges[0], upperEdges[3]);
                    }
                }
            }
            else
            {
                // The starting normal has Z >= 0, so the starting face is not drawn as a face. Its
                // outer edge 0-3 is visible and its inner edge 1-2 is hidden.
                if(straightOfLower != 0.0)
                {
                    ValleLia.Math.Point straight = shapeOfLower.Normal * straightOfLower;
                    shapeOfLower.Center.op_AdditionAssignment(straight);
                }
                PointArray lowerEdges = shapeOfLower.GetEdgePointArray();
                PointArray upperEdges = shapeOfUpper.GetEdgePointArray();
                if(showItem != null)
                {
                    showItem.AddLine(lowerEdges[0], lowerEdges[3], envelopeData);
                }
                if(hideItem != null)
                {
                    hideItem.AddLine(lowerEdges[1], lowerEdges[2]);
                }
                if(simple)
                {
                    if(showItem != null)
                    {
                        showItem.AddLine(lowerEdges[0], upperEdges[0], envelopeData);
                        showItem.AddLine(lowerEdges[3], upperEdges[3], envelopeData);
                    }
                }
                else if(showItem != null)
                {
                    // Outer arcs at corners 0 and 3 with radius Width/2 + Deflection, centered
                    // that far back along -Vector so they also turn on the pivot line. Example:
                    // Width 10 and Deflection 20 give radius 25.
                    ValleLia.Math.Arc arc = new ValleLia.Math.Arc();
                    double radius = (shapeOfLower.Width * 0.5) + deflection;
                    arc.Radius = radius;
                    ValleLia.Math.Point offset = shapeOfLower.Vector * radius;
                    ValleLia.Math.Point center = lowerEdges[0] - offset;
                    arc.Center = center;
                    ValleLia.Math.Point normal = shapeOfLower.YVector * -1.0;
                    arc.Normal = normal;
                    arc.Vector = shapeOfLower.Vector;
                    arc.StartAngle = 0.0;
                    arc.SweepAngle = theta;
                    showItem.AddArc(arc, envelopeData);
                    offset = shapeOfLower.Vector * arc.Radius;
                    center = lowerEdges[3] - offset;
                    arc.Center = center;
                    showItem.AddArc(arc, envelopeData);
                    if((straightOfUpper != 0.0) && !shapeOfUpper.Normal.IsNearXY())
                    {
                        ValleLia.Math.Point straight = shapeOfUpper.Normal * straightOfUpper;
                        ValleLia.Math.Point endPoint = upperEdges[0] - straight;
                        showItem.AddLine(upperEdges[0], endPoint, envelopeData);
                        endPoint = upperEdges[3] - straight;
                        showItem.AddLine(upperEdges[3], endPoint, envelopeData);
                    }
                }
                if(shapeOfUpper.Normal.Z >= 0.001)
                {
                    if(!hideShapeOfUpper)
                    {
                        if(showItem != null)
                        {
                            showItem.AddRectangle(shapeOfUpper, envelopeData);
                        }
                    }
                    else if(hideItem != null)
                    {
                        hideItem.AddRectangle(shapeOfUpper);
                    }
                }
                else if(shapeOfUpper.Normal.IsNearXY())
                {
                    // When IsNearXY holds for the upper normal, the end lines are drawn at the
                    // bend end, StraightOfUpper back from the far-end corners: the outer edge is
                    // visible and the inner edge is hidden.
                    ValleLia.Math.Point straight = shapeOfUpper.Normal * straightOfUpper;
                    if(showItem != null)
                    {
                        ValleLia.Math.Point endPoint = upperEdges[3] - straight;
                        ValleLia.Math.Point startPoint = upperEdges[0] - straight;
                        showItem.AddLine(startPoint, endPoint, envelopeData);
                    }
                    if(hideItem != null)
                    {
                        ValleLia.Math.Point endPoint = upperEdges[2] - straight;
                        ValleLia.Math.Point startPoint = upperEdges[1] - straight;
                        hideItem.AddLine(startPoint, endPoint);
                    }
                }
                else
                {
                    if(!hideShapeOfUpper)
                    {
                        if(showItem != null)
                        {
                            showItem.AddLine(upperEdges[0], upperEdges[3], envelopeData);
                        }
                    }
                    else if(hideItem != null)
                    {
                        hideItem.AddLine(upperEdges[0], upperEdges[3]);
                    }
                    if(!Calc.IsNearZero(shapeOfUpper.Normal.Z) && (hideItem != null))
                    {
                        hideItem.AddLine(upperEdges[1], upperEdges[2]);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the side-face mesh only if the caller has none yet and returns it through the
        /// ref. Mesh.GetDrawLine then splits its edges into visible and hidden polylines. A list is
        /// created only for an item that exists, so GetDrawLine receives null for a missing one.
        /// The end faces go to hideItem as rectangles when their hide flag is set or the bar is a
        /// closed loop.
        /// </summary>
        private void AddDrawItemToByMesh(IAddDrawItem showItem, IAddDrawItem hideItem, ValleLia.Math.Rectangle shapeOfLower, ValleLia.Math.Rectangle shapeOfUpper, double deflection, double theta, double straightOfLower, double straightOfUpper, ref ValleLia.Math.Mesh sideFaceMesh, EnvelopeData envelopeData)
        {
            if(sideFaceMesh == null)
            {
                sideFaceMesh = CreateMeshSideFace(shapeOfLower, deflection, theta, straightOfLower, straightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper);
            }
            List<PointFArray> showLines = null;
            List<PointFArray> hideLines = null;
            if(showItem != null)
            {
                showLines = new List<PointFArray>();
            }
            if(hideItem != null)
            {
                hideLines = new List<PointFArray>();
            }
            sideFaceMesh.GetDrawLine(showLines, hideLines);
            if(showItem != null)
            {
                showItem.AddPolyline(showLines, envelopeData);
            }
            if(hideItem != null)
            {
                hideItem.AddPolyline(hideLines);
                bool isLoop = Calc.IsNearValue(theta, 360.0) && (straightOfLower == 0.0) && (straightOfUpper == 0.0);
                if(this.HideShapeOfLower || isLoop)
                {
                    hideItem.AddRectangle(shapeOfLower);
                }
                if(this.HideShapeOfUpper || isLoop)
                {
                    hideItem.AddRectangle(shapeOfUpper);
                }
            }
        }

        /// <summary>
        /// Pivot point for the non-negative Theta case: the bend-start center moved Deflection
        /// along -Vector. Example: the origin, Normal +Z, Vector +X, StraightOfLower 5 and
        /// Deflection 20 give (-20, 0, 5).
        /// </summary>
        public ValleLia.Math.Point GetBendCenterPoint()
        {
            ValleLia.Math.Point straight = this.ShapeOfLower.Normal * this.StraightOfLower;
            ValleLia.Math.Point offset = this.ShapeOfLower.Vector * -this.Deflection;
            ValleLia.Math.Point center = (this.ShapeOfLower.Center + offset) + straight;
            GC.KeepAlive(this);
            return center;
        }

        /// <summary>
        /// Rotates shape by theta degrees in the plane of its Vector and Normal. Vector becomes
        /// V·cos + N·sin and Normal becomes N·cos - V·sin, so an orthonormal pair stays
        /// orthonormal. Width and Height are kept. The center turns about a pivot deflection away
        /// along -Vector, or along +Vector for negative theta, and theta 0 returns the center
        /// unchanged.
        /// </summary>
        public static ValleLia.Math.Rectangle GetShapeOfBendPass(ValleLia.Math.Rectangle shape, double deflection, double theta)
        {
            ValleLia.Math.Rectangle shapeOfBendPass = shape;
            double radian = Angle.ToRadian(theta);
            double cos = System.Math.Cos(radian);
            double sin = System.Math.Sin(radian);
            ValleLia.Math.Point normalPart = shape.Normal * sin;
            ValleLia.Math.Point vector = (shape.Vector * cos) + normalPart;
            shapeOfBendPass.Vector = vector;
            ValleLia.Math.Point vectorPart = shape.Vector * -sin;
            ValleLia.Math.Point normal = (shape.Normal * cos) + vectorPart;
            shapeOfBendPass.Normal = normal;
            if(0.0 <= radian)
            {
                ValleLia.Math.Point passOffset = shapeOfBendPass.Vector * deflection;
                ValleLia.Math.Point offset = shape.Vector * deflection;
                ValleLia.Math.Point center = (shape.Center - offset) + passOffset;
                shapeOfBendPass.Center = center;
            }
            else
            {
                // Example for theta -90 at the origin with Vector +X, Normal +Z and deflection 20:
                // the new Vector is -Z and the new Normal is +X. The center becomes (20,0,0) -
                // (0,0,-20) = (20, 0, 20), turning about the pivot at (20, 0, 0).
                ValleLia.Math.Point passOffset = shapeOfBendPass.Vector * deflection;
                ValleLia.Math.Point offset = shape.Vector * deflection;
                ValleLia.Math.Point center = (shape.Center + offset) - passOffset;
                shapeOfBendPass.Center = center;
            }
            return shapeOfBendPass;
        }

        /// <summary>
        /// Static form of the ShapeOfUpper chain for inputs that were transformed or scaled first.
        /// It moves the section along its normal by straightOfLower, bends it by theta, then moves
        /// it along the new normal by straightOfUpper.
        /// </summary>
        public static ValleLia.Math.Rectangle GetShapeOfUpper(ValleLia.Math.Rectangle shapeOfLower, double deflection, double theta, double straightOfLower, double straightOfUpper)
        {
            ValleLia.Math.Point point = shapeOfLower.Normal * straightOfLower;
            shapeOfLower.Center.op_AdditionAssignment(point);
            shapeOfLower = GetShapeOfBendPass(shapeOfLower, deflection, theta);
            point = shapeOfLower.Normal * straightOfUpper;
            shapeOfLower.Center.op_AdditionAssignment(point);
            return shapeOfLower;
        }

        /// <summary>
        /// Closed mesh of the stored shape with no gap.
        /// </summary>
        public override ValleLia.Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            return CreateMesh(divideSetting, this.ShapeOfLower, this.Deflection, this.Theta, this.StraightOfLower, this.StraightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper, 0.0);
        }

        /// <summary>
        /// Builds a closed mesh: rings of four corner vertices swept along the lower run, the bend
        /// and the upper run, quads between neighbouring rings, and the two end caps. A nonzero gap
        /// inflates the bar before the sweep. Vertex indices are cast to short, so the vertex count
        /// must fit in that range.
        /// </summary>
        public static ValleLia.Math.Mesh CreateMesh(DivideSetting divideSetting, ValleLia.Math.Rectangle shapeOfLower, double deflection, double theta, double straightOfLower, double straightOfUpper, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper, double gap)
        {
            // A bar with no bend, no straight runs and no gap has no length. The result is then a
            // single quad of the section, or an empty mesh when the section normal has near-zero
            // Z. The normal is flipped first when its Z is negative, so the quad comes from a
            // section whose normal has positive Z.
            if((((theta == 0.0) && (straightOfLower == 0.0)) && (straightOfUpper == 0.0)) && (gap == 0.0))
            {
                ValleLia.Math.Mesh flatMesh = new ValleLia.Math.Mesh();
                if(!Calc.IsNearZero(shapeOfLower.Normal.Z))
                {
                    if(shapeOfLower.Normal.Z < 0.0)
                    {
                        shapeOfLower.Normal.Reverse();
                    }
                    for(int i = 0; i < 4; i++)
                    {
                        PointF vertex = (PointF)shapeOfLower.get_Edge(i);
                        flatMesh.AddVertex(vertex);
                    }
                    flatMesh.AddFace(0, 1, 2, 3, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.edge23);
                }
                return flatMesh;
            }
            // Gap inflation: the start moves back by gap, width and height grow by 2·gap, and both
            // runs grow by gap, so the bend start stays in place. Example: gap 1 on a 10 by 4
            // section with StraightOfLower 5 gives a start 1 back, a 12 by 6 section and a run of
            // 6, and the bend still begins 5 ahead of the original center.
            if(gap != 0.0)
            {
                ValleLia.Math.Point offset = shapeOfLower.Normal * gap;
                shapeOfLower.Center.op_SubtractionAssignment(offset);
                double grow = gap * 2.0;
                shapeOfLower.Width += grow;
                shapeOfLower.Height += grow;
                straightOfLower += gap;
                straightOfUpper += gap;
            }
            ValleLia.Math.Mesh mesh = new ValleLia.Math.Mesh();
            ValleLia.Math.Rectangle section = shapeOfLower;
            // The bend step count comes from Calc.GetDivideCount with the outer radius Width/2 +
            // Deflection; theta 0 gives no bend steps.
            int divideCount = 0;
            if(theta != 0.0)
            {
                divideCount = Calc.GetDivideCount(divideSetting, theta, section.Width * 0.5 + deflection);
            }
            // The lower run adds two rings, one at the start and one at the bend start, and leaves
            // section at the bend start.
            if(straightOfLower != 0.0)
            {
                for(int i = 0; i < 4; i++)
                {
                    PointF vertex = (PointF)section.get_Edge(i);
                    mesh.AddVertex(vertex);
                }
                ValleLia.Math.Point straight = section.Normal * straightOfLower;
                section.Center.op_AdditionAssignment(straight);
                for(int i = 0; i < 4; i++)
                {
                    PointF vertex = (PointF)section.get_Edge(i);
                    mesh.AddVertex(vertex);
                }
            }
            // Adds divideCount + 1 rings from 0 to theta. The ring at step 0 repeats the
            // bend-start ring of the lower run, and no face joins those two. When the inner radius
            // is negative (Width/2 > Deflection), corners 1 and 2 are moved along Vector by the
            // overshoot so they sit on the pivot line. Example: Width 10 and Deflection 3 give -2
            // and a shift of 2.
            if(divideCount != 0)
            {
                double innerRadius = deflection - (section.Width * 0.5);
                ValleLia.Math.Rectangle pass = section;
                double step = theta / divideCount;
                for(int i = 0; i <= divideCount; i++)
                {
                    pass = GetShapeOfBendPass(section, deflection, i * step);
                    if(innerRadius >= 0.0)
                    {
                        for(int j = 0; j < 4; j++)
                        {
                            PointF vertex = (PointF)pass.get_Edge(j);
                            mesh.AddVertex(vertex);
                        }
                    }
                    else
                    {
                        ValleLia.Math.Point shift = pass.Vector * innerRadius;
                        PointF vertex = (PointF)pass.get_Edge(0);
                        mesh.AddVertex(vertex);
                        vertex = (PointF)(pass.get_Edge(1) - shift);
                        mesh.AddVertex(vertex);
                        vertex = (PointF)(pass.get_Edge(2) - shift);
                        mesh.AddVertex(vertex);
                        vertex = (PointF)pass.get_Edge(3);
                        mesh.AddVertex(vertex);
                    }
                }
                // section now holds the bend end, so the upper run starts from there.
                section = pass;
            }
            else
            {
                for(int i = 0; i < 4; i++)
                {
                    PointF vertex = (PointF)section.get_Edge(i);
                    mesh.AddVertex(vertex);
                }
            }
            // The upper run also adds two rings: a repeat of the bend end and the far end.
            if(straightOfUpper != 0.0)
            {
                for(int i = 0; i < 4; i++)
                {
                    PointF vertex = (PointF)section.get_Edge(i);
                    mesh.AddVertex(vertex);
                }
                ValleLia.Math.Point straight = section.Normal * straightOfUpper;
                section.Center.op_AdditionAssignment(straight);
                for(int i = 0; i < 4; i++)
                {
                    PointF vertex = (PointF)section.get_Edge(i);
                    mesh.AddVertex(vertex);
                }
            }
            // With a lower run, its faces join rings 0 and 1 and the bend faces start at ring 2;
            // without one, the bend faces start at ring 0. Each quad joins corners k and k+1 of
            // one ring to the same corners of the next, with edge flags none, edge23, none,
            // edge23.
            int lowerStraightRings = 0;
            if(straightOfLower != 0.0)
            {
                lowerStraightRings = 2;
                for(int k = 0; k < 4; k++)
                {
                    int next = (k + 1) % 4;
                    mesh.AddFace((short)k, (short)next, (short)(next + 4), (short)(k + 4), ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23);
                }
            }
            for(int ring = 0; ring < divideCount; ring++)
            {
                int baseIndex = (lowerStraightRings + ring) * 4;
                for(int k = 0; k < 4; k++)
                {
                    int next = (k + 1) % 4;
                    mesh.AddFace((short)(baseIndex + k), (short)(baseIndex + next), (short)(baseIndex + next + 4), (short)(baseIndex + k + 4), ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23);
                }
            }
            if(straightOfUpper != 0.0)
            {
                // The upper faces skip the repeated bend-end ring. Example: with a lower run and 6
                // bend steps the rings are 0-1 (lower), 2-8 (bend) and 9-10 (upper), so the base
                // is (2 + 6 + 1) * 4 = 36.
                int baseIndex = (lowerStraightRings + divideCount + 1) * 4;
                for(int k = 0; k < 4; k++)
                {
                    int next = (k + 1) % 4;
                    mesh.AddFace((short)(baseIndex + k), (short)(baseIndex + next), (short)(baseIndex + next + 4), (short)(baseIndex + k + 4), ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23);
                }
            }
            // End caps: the first four vertices in reverse order 3-2-1-0 for the start, and the
            // last four in order for the far end. A hidden end gets no edge flags.
            ValleLia.Math.Mesh.FaceEdgeFlags lowerFlags = hideShapeOfLower ? ValleLia.Math.Mesh.FaceEdgeFlags.none : ValleLia.Math.Mesh.FaceEdgeFlags.edge23;
            mesh.AddFace(3, 2, 1, 0, lowerFlags, lowerFlags, lowerFlags, lowerFlags);
            int vertexCount = mesh.Vertexs.Count;
            ValleLia.Math.Mesh.FaceEdgeFlags upperFlags = hideShapeOfUpper ? ValleLia.Math.Mesh.FaceEdgeFlags.none : ValleLia.Math.Mesh.FaceEdgeFlags.edge23;
            mesh.AddFace((short)(vertexCount - 4), (short)(vertexCount - 3), (short)(vertexCount - 2), (short)(vertexCount - 1), upperFlags, upperFlags, upperFlags, upperFlags);
            return mesh;
        }

        /// <summary>
        /// Builds only the side faces, four per segment or two when Width is 0, with no end caps,
        /// for outlines, hatch and paint. Unlike CreateMesh it adds one ring per position with no
        /// repeats, treats runs within 0.01 of zero as absent, and counts bend steps with the
        /// GetDivideCount overload that takes no setting. A closed loop goes to
        /// CreateMeshSideFaceForLoop, and theta 0 with no runs gives one ring and no faces.
        /// </summary>
        public static ValleLia.Math.Mesh CreateMeshSideFace(ValleLia.Math.Rectangle shapeOfLower, double deflection, double theta, double straightOfLower, double straightOfUpper, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper)
        {
            if(Calc.IsNearValue(theta, 360.0) && ((straightOfLower == 0.0) && (straightOfUpper == 0.0)))
            {
                return CreateMeshSideFaceForLoop(shapeOfLower, deflection);
            }
            ValleLia.Math.Mesh mesh = new ValleLia.Math.Mesh();
            ValleLia.Math.Rectangle section = shapeOfLower;
            int segmentCount = 0;
            if(theta != 0.0)
            {
                segmentCount = Calc.GetDivideCount(theta, section.Width * 0.5 + deflection);
            }
            if(!Calc.IsNearZero(straightOfLower, 0.01))
            {
                for(int i = 0; i < 4; i++)
                {
                    PointF vertex = (PointF)section.get_Edge(i);
                    mesh.AddVertex(vertex);
                }
                ValleLia.Math.Point straight = section.Normal * straightOfLower;
                section.Center.op_AdditionAssignment(straight);
            }
            // lowerNormal and upperNormal are the normals at the bend start and the bend end; they
            // decide which edges of the end rings are flagged.
            ValleLia.Math.Point lowerNormal = section.Normal;
            if(segmentCount != 0)
            {
                ValleLia.Math.Rectangle pass = section;
                double step = theta / segmentCount;
                for(int i = 0; i <= segmentCount; i++)
                {
                    pass = GetShapeOfBendPass(section, deflection, i * step);
                    for(int j = 0; j < 4; j++)
                    {
                        PointF vertex = (PointF)pass.get_Edge(j);
                        mesh.AddVertex(vertex);
                    }
                }
                section = pass;
            }
            else
            {
                for(int i = 0; i < 4; i++)
                {
                    PointF vertex = (PointF)section.get_Edge(i);
                    mesh.AddVertex(vertex);
                }
            }
            ValleLia.Math.Point upperNormal = section.Normal;
            if(!Calc.IsNearZero(straightOfUpper, 0.01))
            {
                ValleLia.Math.Point straight = section.Normal * straightOfUpper;
                section.Center.op_AdditionAssignment(straight);
                for(int i = 0; i < 4; i++)
                {
                    PointF vertex = (PointF)section.get_Edge(i);
                    mesh.AddVertex(vertex);
                }
            }
            // Each present run adds one segment to the bend's segments. Example: 6 bend steps plus
            // both runs give 8 segments over 9 rings.
            if(!Calc.IsNearZero(straightOfLower, 0.01))
            {
                segmentCount++;
            }
            if(!Calc.IsNearZero(straightOfUpper, 0.01))
            {
                segmentCount++;
            }
            int lastSegment = segmentCount - 1;
            double width = shapeOfLower.Width;
            for(int segment = 0; segment < segmentCount; segment++)
            {
                ValleLia.Math.Mesh.FaceEdgeFlags sideStart = ValleLia.Math.Mesh.FaceEdgeFlags.none;
                ValleLia.Math.Mesh.FaceEdgeFlags sideEnd = ValleLia.Math.Mesh.FaceEdgeFlags.none;
                ValleLia.Math.Mesh.FaceEdgeFlags backStart = ValleLia.Math.Mesh.FaceEdgeFlags.none;
                ValleLia.Math.Mesh.FaceEdgeFlags backEnd = ValleLia.Math.Mesh.FaceEdgeFlags.none;
                // The first segment carries the start edge. When the lower face is shown, the flag
                // is edge03 if the lower normal has Z <= -0.001 and edge23 otherwise. When it is
                // hidden, only the 3-0 face gets edge03, and only if IsNearXY holds for the normal
                // and its Z is positive.
                if(segment == 0)
                {
                    if(!hideShapeOfLower)
                    {
                        if(lowerNormal.Z <= -0.001)
                        {
                            sideStart = ValleLia.Math.Mesh.FaceEdgeFlags.edge03;
                            backStart = ValleLia.Math.Mesh.FaceEdgeFlags.edge03;
                        }
                        else
                        {
                            sideStart = ValleLia.Math.Mesh.FaceEdgeFlags.edge23;
                            backStart = ValleLia.Math.Mesh.FaceEdgeFlags.edge23;
                        }
                    }
                    else if(lowerNormal.IsNearXY() && (lowerNormal.Z > 0.0))
                    {
                        backStart = ValleLia.Math.Mesh.FaceEdgeFlags.edge03;
                    }
                }
                // The last segment makes the same choice for the far end, using Z >= 0.001 on the
                // upper normal. For a hidden upper face, the 3-0 face gets edge03 when IsNearXY
                // holds for the upper normal and the lower normal's Z is negative.
                if(segment == lastSegment)
                {
                    if(!hideShapeOfUpper)
                    {
                        if(upperNormal.Z >= 0.001)
                        {
                            sideEnd = ValleLia.Math.Mesh.FaceEdgeFlags.edge03;
                            backEnd = ValleLia.Math.Mesh.FaceEdgeFlags.edge03;
                        }
                        else
                        {
                            sideEnd = ValleLia.Math.Mesh.FaceEdgeFlags.edge23;
                            backEnd = ValleLia.Math.Mesh.FaceEdgeFlags.edge23;
                        }
                    }
                    else if(upperNormal.IsNearXY() && (lowerNormal.Z < 0.0))
                    {
                        backEnd = ValleLia.Math.Mesh.FaceEdgeFlags.edge03;
                    }
                }
                int baseIndex = segment * 4;
                // With zero width, corners 0 and 1 coincide, and so do corners 2 and 3, so only
                // the 1-2 and 3-0 faces are built, with edge23 on both long edges. Otherwise four
                // faces are built: 0-1, 1-2 (inner) and 2-3 take sideStart and sideEnd, and 3-0
                // (outer) takes backStart and backEnd.
                if(width == 0.0)
                {
                    mesh.AddFace((short)(baseIndex + 1), (short)(baseIndex + 2), (short)(baseIndex + 6), (short)(baseIndex + 5), sideStart, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, sideEnd, ValleLia.Math.Mesh.FaceEdgeFlags.edge23);
                    mesh.AddFace((short)(baseIndex + 3), (short)baseIndex, (short)(baseIndex + 4), (short)(baseIndex + 7), backStart, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, backEnd, ValleLia.Math.Mesh.FaceEdgeFlags.edge23);
                }
                else
                {
                    mesh.AddFace((short)baseIndex, (short)(baseIndex + 1), (short)(baseIndex + 5), (short)(baseIndex + 4), sideStart, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, sideEnd, ValleLia.Math.Mesh.FaceEdgeFlags.none);
                    mesh.AddFace((short)(baseIndex + 1), (short)(baseIndex + 2), (short)(baseIndex + 6), (short)(baseIndex + 5), sideStart, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, sideEnd, ValleLia.Math.Mesh.FaceEdgeFlags.none);
                    mesh.AddFace((short)(baseIndex + 2), (short)(baseIndex + 3), (short)(baseIndex + 7), (short)(baseIndex + 6), sideStart, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, sideEnd, ValleLia.Math.Mesh.FaceEdgeFlags.none);
                    mesh.AddFace((short)(baseIndex + 3), (short)baseIndex, (short)(baseIndex + 4), (short)(baseIndex + 7), backStart, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, backEnd, ValleLia.Math.Mesh.FaceEdgeFlags.none);
                }
            }
            return mesh;
        }

        /// <summary>
        /// Side faces for a full turn: divideCount rings at 0, step, and so on up to 360 - step,
        /// with the last ring joined back to the first instead of a ring at 360. Example: 24 steps
        /// of 15 degrees give 96 vertices and lastIndex 92, and the closing faces join 92-95 to
        /// 0-3. Edges 0 and 2 of every face carry no flag.
        /// </summary>
        public static ValleLia.Math.Mesh CreateMeshSideFaceForLoop(ValleLia.Math.Rectangle shapeOfLower, double deflection)
        {
            ValleLia.Math.Mesh mesh = new ValleLia.Math.Mesh();
            double width = shapeOfLower.Width;
            int divideCount = Calc.GetDivideCount(360.0, width * 0.5 + deflection);
            double step = 360.0 / divideCount;
            for(int i = 0; i < divideCount; i++)
            {
                ValleLia.Math.Rectangle pass = GetShapeOfBendPass(shapeOfLower, deflection, i * step);
                for(int j = 0; j < 4; j++)
                {
                    PointF vertex = (PointF)pass.get_Edge(j);
                    mesh.AddVertex(vertex);
                }
            }
            for(int ring = 0; ring < divideCount - 1; ring++)
            {
                int baseIndex = ring * 4;
                if(width == 0.0)
                {
                    mesh.AddFace((short)(baseIndex + 1), (short)(baseIndex + 2), (short)(baseIndex + 6), (short)(baseIndex + 5), ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23);
                    mesh.AddFace((short)(baseIndex + 3), (short)baseIndex, (short)(baseIndex + 4), (short)(baseIndex + 7), ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23);
                }
                else
                {
                    mesh.AddFace((short)baseIndex, (short)(baseIndex + 1), (short)(baseIndex + 5), (short)(baseIndex + 4), ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.none);
                    mesh.AddFace((short)(baseIndex + 1), (short)(baseIndex + 2), (short)(baseIndex + 6), (short)(baseIndex + 5), ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.none);
                    mesh.AddFace((short)(baseIndex + 2), (short)(baseIndex + 3), (short)(baseIndex + 7), (short)(baseIndex + 6), ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.none);
                    mesh.AddFace((short)(baseIndex + 3), (short)baseIndex, (short)(baseIndex + 4), (short)(baseIndex + 7), ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.none);
                }
            }
            int lastIndex = divideCount * 4 - 4;
            if(width == 0.0)
            {
                mesh.AddFace((short)(lastIndex + 1), (short)(lastIndex + 2), 2, 1, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23);
                mesh.AddFace((short)(lastIndex + 3), (short)lastIndex, 0, 3, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23);
            }
            else
            {
                mesh.AddFace((short)lastIndex, (short)(lastIndex + 1), 1, 0, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.none);
                mesh.AddFace((short)(lastIndex + 1), (short)(lastIndex + 2), 2, 1, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.none);
                mesh.AddFace((short)(lastIndex + 2), (short)(lastIndex + 3), 3, 2, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.none);
                mesh.AddFace((short)(lastIndex + 3), (short)lastIndex, 0, 3, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.edge23, ValleLia.Math.Mesh.FaceEdgeFlags.none, ValleLia.Math.Mesh.FaceEdgeFlags.none);
            }
            return mesh;
        }

        /// <summary>
        /// Closed-loop test used by the mesh and outline paths: theta within Calc.IsNearValue of
        /// 360 and both runs exactly zero, so any nonzero run, however small, breaks the loop.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsLoop(double theta, double straightOfLower, double straightOfUpper)
        {
            return (Calc.IsNearValue(theta, 360.0) && ((straightOfLower == 0.0) && (straightOfUpper == 0.0)));
        }

        /// <summary>
        /// Same test on the stored values; shading and Explode2D call it with the untransformed
        /// lengths.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsLoop()
        {
            double theta = this.Theta;
            double straightOfLower = this.StraightOfLower;
            double straightOfUpper = this.StraightOfUpper;
            bool isLoop = (Calc.IsNearValue(theta, 360.0) && (straightOfLower == 0.0)) && (straightOfUpper == 0.0);
            GC.KeepAlive(this);
            return isLoop;
        }

        /// <summary>
        /// A new instance filled through Copy, so it gets the base state plus every field Copy
        /// assigns.
        /// </summary>
        public override Primitive Clone()
        {
            CubeBend bend = new CubeBend();
            bend.Copy(this);
            return bend;
        }

        /// <summary>
        /// The base state is always copied. The CubeBend fields are copied only when the source is
        /// a CubeBend, so a source of another type leaves them as they were.
        /// </summary>
        public override void Copy(Primitive sourcePrimitive)
        {
            base.Copy(sourcePrimitive);
            if(sourcePrimitive is CubeBend bend)
            {
                this.PenColor = bend.PenColor;
                this.PenWidth = bend.PenWidth;
                this.PenPattern = bend.PenPattern;
                this.HatchStyle = bend.HatchStyle;
                this.HatchPitch = bend.HatchPitch;
                this.HatchWidth = bend.HatchWidth;
                this.CGColor = bend.CGColor;
                this.HideShapeOfLower = bend.HideShapeOfLower;
                this.HideShapeOfUpper = bend.HideShapeOfUpper;
                this.ShapeOfLower = bend.ShapeOfLower;
                this.Deflection = bend.Deflection;
                this.Theta = bend.Theta;
                this.StraightOfLower = bend.StraightOfLower;
                this.StraightOfUpper = bend.StraightOfUpper;
            }
        }

        /// <summary>
        /// Reads each value under key plus a fixed name. When ReadUInt32 reports failure for
        /// CGColor, the color is the ARGB of the pen color's palette entry, or 0 when that index is
        /// not enabled. The two hide flags come from one byte.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            byte arg = 0;
            reader.ReadInt16(key + "PenColor", ref this.PenColor);
            reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
            reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
            if(!reader.ReadUInt32(key + "CGColor", ref this.CGColor))
            {
                this.CGColor = Application.Colors.IsEnableIndex(this.PenColor) ? ((uint) Application.Colors[this.PenColor].Color.ToArgb()) : ((uint) 0);
            }
            reader.ReadByte(key + "HideShapeBits", ref arg);
            reader.ReadVector(key + "Normal", ref this.ShapeOfLower.Normal);
            reader.ReadVector(key + "Vector", ref this.ShapeOfLower.Vector);
            reader.ReadPoint(key + "Center", ref this.ShapeOfLower.Center);
            reader.ReadDouble(key + "Width", ref this.ShapeOfLower.Width);
            reader.ReadDouble(key + "Height", ref this.ShapeOfLower.Height);
            reader.ReadDouble(key + "Theta", ref this.Theta);
            reader.ReadDouble(key + "Deflection", ref this.Deflection);
            reader.ReadDouble(key + "StraightOfLower", ref this.StraightOfLower);
            reader.ReadDouble(key + "StraightOfUpper", ref this.StraightOfUpper);
            this.HideShapeOfLower = (arg & 1) != 0;
            // Example: a stored byte of 3 sets both flags, and 2 sets only HideShapeOfUpper.
            this.HideShapeOfUpper = ((byte) (arg & 2)) >> 1 != 0;
        }

        /// <summary>
        /// Writes the same names Read expects, packing the hide flags into HideShapeBits (lower 1,
        /// upper 2, both 3). Geometry is stored as the parts of ShapeOfLower plus the four scalars;
        /// the derived sections are not stored.
        /// </summary>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            byte hideBits = !this.HideShapeOfLower ? (byte) 0 : ((byte) 1);
            if(this.HideShapeOfUpper)
            {
                hideBits = (byte) (hideBits | 2);
            }
            writer.WriteInt16(key + "PenColor", this.PenColor);
            writer.WriteInt16(key + "PenWidth", this.PenWidth);
            writer.WriteInt16(key + "PenPattern", this.PenPattern);
            writer.WriteInt16(key + "HatchStyle", this.HatchStyle);
            writer.WriteSingle(key + "HatchPitch", this.HatchPitch);
            writer.WriteInt16(key + "HatchWidth", this.HatchWidth);
            writer.WriteUInt32(key + "CGColor", this.CGColor);
            writer.WriteByte(key + "HideShapeBits", hideBits);
            writer.WriteVector(key + "Normal", this.ShapeOfLower.Normal);
            writer.WriteVector(key + "Vector", this.ShapeOfLower.Vector);
            writer.WritePoint(key + "Center", this.ShapeOfLower.Center);
            double width = this.ShapeOfLower.Width;
            writer.WriteDouble(key + "Width", width);
            width = this.ShapeOfLower.Height;
            writer.WriteDouble(key + "Height", width);
            width = this.Theta;
            writer.WriteDouble(key + "Theta", width);
            width = this.Deflection;
            writer.WriteDouble(key + "Deflection", width);
            width = this.StraightOfLower;
            writer.WriteDouble(key + "StraightOfLower", width);
            width = this.StraightOfUpper;
            writer.WriteDouble(key + "StraightOfUpper", width);
        }

        /// <summary>
        /// Adds up to four items: a visible and a hidden outline GdiItem, hatch lines and a paint
        /// fill. The section is first moved into surface coordinates by the transform matrix and
        /// scale, and the three lengths are scaled to match; Theta is an angle and stays as it is.
        /// The side-face mesh from the outline step is reused for hatch and paint, and built here
        /// only when the outline did not need it.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            ValleLia.Math.Rectangle shapeOfLower = this.ShapeOfLower;
            double straightOfLower = this.StraightOfLower;
            double straightOfUpper = this.StraightOfUpper;
            double deflection = this.Deflection;
            if(drawingSurface != null)
            {
                ValleLia.Math.Matrix transformMatrix = drawingSurface.TransformMatrix;
                shapeOfLower *= transformMatrix;
                shapeOfLower *= drawingSurface.TransformScale;
                straightOfLower = drawingSurface.TransformScale * straightOfLower;
                straightOfUpper = drawingSurface.TransformScale * straightOfUpper;
                deflection = drawingSurface.TransformScale * deflection;
            }
            // The far end is derived from the transformed inputs, so it lines up with the
            // transformed start.
            ValleLia.Math.Rectangle shapeOfUpper = GetShapeOfUpper(shapeOfLower, deflection, this.Theta, straightOfLower, straightOfUpper);
            ValleLia.Math.Mesh sideFaceMesh = null;
            GdiItem showItem = null;
            GdiItem hideItem = null;
            // The visible item exists only when NoneShowPart is clear. Once the entity has
            // finished hidden-line processing, it is also required that HL_NoneHiddenLine or
            // HideShowPart is set.
            if(!this.NoneShowPart && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart))
            {
                showItem = new GdiItem {
                    Hide = this.HideShowPart,
                    PenColor = this.PenColor,
                    PenWidth = this.PenWidth,
                    PenPattern = this.PenPattern
                };
            }
            if(!this.NoneHidePart)
            {
                hideItem = new GdiItem {
                    Hide = true,
                    PenColor = this.PenColor,
                    PenWidth = this.PenWidth,
                    PenPattern = this.PenPattern
                };
            }
            if((showItem != null) || (hideItem != null))
            {
                // simple is true, so on the per-face path the bend is drawn as straight lines
                // rather than arcs.
                this.AddDrawItemTo(showItem, hideItem, shapeOfLower, shapeOfUpper, deflection, this.Theta, straightOfLower, straightOfUpper, true, ref sideFaceMesh, envelopeData);
                if(showItem != null)
                {
                    drawEntity.AddGdiItem(showItem);
                }
                if(hideItem != null)
                {
                    drawEntity.AddGdiItem(hideItem);
                }
            }
            if((!this.NoneShowPart && (this.HatchStyle != 0)) && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart))
            {
                float hatchPitch = this.HatchPitch;
                short hatchStyle = this.HatchStyle;
                HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                if(hatchStyle2 != null)
                {
                    GdiItem hatchItem = new GdiItem {
                        Hide = this.HideShowPart,
                        PenColor = this.PenColor,
                        PenWidth = (short) Primitive.GetDrawingHatchPenWidth(hatchStyle2, this.HatchWidth),
                        PenPattern = 1
                    };
                    // An end face is hatched only when it is not hidden, the bar is not a closed
                    // loop, and the face's outward side faces +Z: Z <= -0.001 on the lower normal,
                    // or Z >= 0.001 on the upper normal.
                    if(!this.HideShapeOfLower && ((!Calc.IsNearValue(this.Theta, 360.0) || (straightOfLower != 0.0)) || (straightOfUpper != 0.0)))
                    {
                        if(shapeOfLower.Normal.Z <= -0.001)
                        {
                            hatchItem.AddHatch(shapeOfLower, hatchStyle2);
                        }
                    }
                    if(!this.HideShapeOfUpper && ((!Calc.IsNearValue(this.Theta, 360.0) || (straightOfLower != 0.0)) || (straightOfUpper != 0.0)))
                    {
                        if(shapeOfUpper.Normal.Z >= 0.001)
                        {
                            hatchItem.AddHatch(shapeOfUpper, hatchStyle2);
                        }
                    }
                    // sideFaceMesh is non-null here only when the outline took the mesh path.
                    if(sideFaceMesh == null)
                    {
                        sideFaceMesh = CreateMeshSideFace(shapeOfLower, deflection, this.Theta, straightOfLower, straightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper);
                    }
                    hatchItem.AddHatch(sideFaceMesh, hatchStyle2);
                    drawEntity.AddGdiItem(hatchItem);
                }
            }
            // Paint uses the same end-face rules as hatching, fills the side mesh as well, and
            // uses the pen color with this primitive's alpha and always-paint settings.
            if(this.ShowPaint && !drawEntity.NonePaint)
            {
                FillItem fillItem = new FillItem {
                    PenColor = this.PenColor,
                    Alpha = this.AlphaPaint,
                    Always = this.AlwaysPaint
                };
                if(!this.HideShapeOfLower && ((!Calc.IsNearValue(this.Theta, 360.0) || (straightOfLower != 0.0)) || (straightOfUpper != 0.0)))
                {
                    if(shapeOfLower.Normal.Z <= -0.001)
                    {
                        fillItem.AddRectangle(shapeOfLower);
                    }
                }
                if(!this.HideShapeOfUpper && ((!Calc.IsNearValue(this.Theta, 360.0) || (straightOfLower != 0.0)) || (straightOfUpper != 0.0)))
                {
                    if(shapeOfUpper.Normal.Z >= 0.001)
                    {
                        fillItem.AddRectangle(shapeOfUpper);
                    }
                }
                if(sideFaceMesh == null)
                {
                    sideFaceMesh = CreateMeshSideFace(shapeOfLower, deflection, this.Theta, straightOfLower, straightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper);
                }
                fillItem.AddMesh(sideFaceMesh);
                drawEntity.AddFillItem(fillItem);
            }
        }

        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            this.AddDrawItemsToDrawEntity(drawEntity, drawingSurface, null);
        }

        /// <summary>
        /// Builds one HiddenEntityItem: the outline as HiddenLine objects, plus the closed mesh
        /// used to hide other geometry. simple is false here, so the per-face path draws true arcs.
        /// The same hideMesh instance goes into every mesh list whose HL_ flag is not set.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            ValleLia.Math.Mesh mesh = null;
            ValleLia.Math.Rectangle shapeOfLower = this.ShapeOfLower;
            double straightOfLower = this.StraightOfLower;
            double straightOfUpper = this.StraightOfUpper;
            double deflection = this.Deflection;
            if(drawingSurface != null)
            {
                ValleLia.Math.Matrix transformMatrix = drawingSurface.TransformMatrix;
                shapeOfLower *= transformMatrix;
                shapeOfLower *= drawingSurface.TransformScale;
                straightOfLower = drawingSurface.TransformScale * straightOfLower;
                straightOfUpper = drawingSurface.TransformScale * straightOfUpper;
                deflection = drawingSurface.TransformScale * deflection;
            }
            ValleLia.Math.Rectangle shapeOfUpper = GetShapeOfUpper(shapeOfLower, deflection, this.Theta, straightOfLower, straightOfUpper);
            HiddenEntityItem item = new HiddenEntityItem {
                HiddenLineInEntity = !this.HL_NotHiddenInEntity
            };
            item.Insulation = this.InsulationMesh;
            item.CrossLinePenColor = this.PenColor;
            item.CrossLinePenWidth = this.PenWidth;
            item.CrossLinePenPattern = this.PenPattern;
            // Lines are added only when the show part is visible and not hidden, HL_NoneHiddenLine
            // is clear, and the entity has not finished hidden-line processing.
            if((!this.NoneShowPart && !this.HideShowPart) && (!this.HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine))
            {
                HiddenLine showItem = new HiddenLine {
                    PenColor = this.PenColor,
                    PenWidth = this.PenWidth,
                    PenPattern = this.PenPattern
                };
                mesh = null;
                // HiddenLineInItem records whether the outline came from the mesh path.
                item.HiddenLineInItem = this.AddDrawItemTo(showItem, null, shapeOfLower, shapeOfUpper, deflection, this.Theta, straightOfLower, straightOfUpper, false, ref mesh, envelopeData);
                item.HiddenLines.Add(showItem);
                short hatchStyle = this.HatchStyle;
                if(hatchStyle != 0)
                {
                    float hatchPitch = this.HatchPitch;
                    HatchStyle style2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                    if(style2 != null)
                    {
                        HiddenLine hatchLine = new HiddenLine {
                            PenColor = this.PenColor,
                            PenWidth = (short) Primitive.GetDrawingHatchPenWidth(style2, this.HatchWidth),
                            PenPattern = 1
                        };
                        if(!this.HideShapeOfLower && ((!Calc.IsNearValue(this.Theta, 360.0) || (straightOfLower != 0.0)) || (straightOfUpper != 0.0)))
                        {
                            if(shapeOfLower.Normal.Z <= -0.001)
                            {
                                hatchLine.AddHatch(shapeOfLower, style2);
                            }
                        }
                        if(!this.HideShapeOfUpper && ((!Calc.IsNearValue(this.Theta, 360.0) || (straightOfLower != 0.0)) || (straightOfUpper != 0.0)))
                        {
                            if(shapeOfUpper.Normal.Z >= 0.001)
                            {
                                hatchLine.AddHatch(shapeOfUpper, style2);
                            }
                        }
                        if(mesh == null)
                        {
                            mesh = CreateMeshSideFace(shapeOfLower, deflection, this.Theta, straightOfLower, straightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper);
                        }
                        hatchLine.AddHatch(mesh, style2);
                        item.HiddenLines.Add(hatchLine);
                    }
                }
            }
            double theta = this.Theta;
            bool hideShapeOfUpper = this.HideShapeOfUpper;
            bool hideShapeOfLower = this.HideShapeOfLower;
            // Closed mesh built with the default divide setting; DeleteBackFace and PurgeVertex
            // run on it before it is shared.
            ValleLia.Math.Mesh hideMesh = CreateMesh(Calc.DefaultDivideSetting, shapeOfLower, deflection, theta, straightOfLower, straightOfUpper, hideShapeOfLower, hideShapeOfUpper, 0.0);
            hideMesh.DeleteBackFace();
            hideMesh.PurgeVertex();
            if(!this.HL_NoneHideMesh)
            {
                item.HideMeshes.Add(hideMesh);
                if(!this.HL_NoneGapHideMesh)
                {
                    float gap = hiddenEntity.Gap;
                    // A positive entity gap adds a second mesh inflated by that gap, as described
                    // in CreateMesh.
                    if(gap > 0f)
                    {
                        hideShapeOfUpper = this.HideShapeOfUpper;
                        hideShapeOfLower = this.HideShapeOfLower;
                        theta = this.Theta;
                        ValleLia.Math.Mesh gapMesh = CreateMesh(Calc.DefaultDivideSetting, shapeOfLower, deflection, theta, straightOfLower, straightOfUpper, hideShapeOfLower, hideShapeOfUpper, gap);
                        gapMesh.DeleteBackFace();
                        gapMesh.PurgeVertex();
                        item.GapHideMeshes.Add(gapMesh);
                    }
                }
            }
            if(!this.HL_NoneCrossLineMesh)
            {
                item.CrossLineMeshes.Add(hideMesh);
            }
            if(!this.HL_NoneHideMeshInEntity)
            {
                item.HideMeshesInEntity.Add(hideMesh);
            }
            if(!this.HL_NoneCrossLineMeshInEntity)
            {
                item.CrossLineMeshesInEntity.Add(hideMesh);
            }
            hiddenEntity.Add(item);
        }

        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            this.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface, null);
        }

        /// <summary>
        /// Builds a ShadingItem from the stored, untransformed shape: the end faces when visible
        /// and not a loop, then the side walls as rings of eight vertices. Each ring lists every
        /// corner twice, once with the normal of each adjacent wall (YVector for 0-1, -Vector for
        /// 1-2, -YVector for 2-3, Vector for 3-0), so each wall has its own normal at shared
        /// corners.
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            if(!this.NoneShowPart && !this.HideShowPart)
            {
                ShadingItem item = new ShadingItem();
                item.Color = this.CGColor;
                item.AlphaType = this.ShadingAlphaType;
                if(!this.HideShapeOfLower && !this.IsLoop())
                {
                    ValleLia.Math.Rectangle lowerFace = this.ShapeOfLower;
                    // The stored normal points along the run, away from the outside of the start
                    // face, so it is reversed to point outward.
                    lowerFace.Normal.Reverse();
                    item.AddPrimitive(lowerFace, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType));
                }
                if(!this.HideShapeOfUpper && !this.IsLoop())
                {
                    ValleLia.Math.Rectangle upperFace = this.ShapeOfUpper;
                    item.AddPrimitive(upperFace, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType));
                }
                // Index of the first side-wall vertex, counted after any end-face vertices.
                int vertexCount = item.VertexCount;
                ValleLia.Math.Rectangle section = this.ShapeOfLower;
                ValleLia.Math.Point vector;
                ValleLia.Math.Point yVector;
                int ringCount = 0;
                double theta = this.Theta;
                if(theta != 0.0)
                {
                    double width = section.Width;
                    double deflection = this.Deflection;
                    // Bend steps use the shading divide setting, so their count can differ from
                    // the outline and hidden-line meshes.
                    ringCount = Calc.GetDivideCount(Application.ShadingSettings.DivideSetting, theta, width * 0.5 + deflection);
                }
                // The lower run adds one ring at the start. The bend's step-0 ring, or the single
                // ring, then sits at the bend start, so no ring is repeated.
                if(this.StraightOfLower != 0.0)
                {
                    vector = section.Vector;
                    yVector = section.YVector;
                    item.AddVertex(section.get_Edge(0), yVector);
                    item.AddVertex(section.get_Edge(1), yVector);
                    item.AddVertex(section.get_Edge(1), vector * -1.0);
                    item.AddVertex(section.get_Edge(2), vector * -1.0);
                    item.AddVertex(section.get_Edge(2), yVector * -1.0);
                    item.AddVertex(section.get_Edge(3), yVector * -1.0);
                    item.AddVertex(section.get_Edge(3), vector);
                    item.AddVertex(section.get_Edge(0), vector);
                    ValleLia.Math.Point straight = section.Normal * this.StraightOfLower;
                    section.Center.op_AdditionAssignment(straight);
                }
                if(ringCount != 0)
                {
                    ValleLia.Math.Rectangle shapeOfBendPass = section;
                    double step = this.Theta / ((double) ringCount);
                    for(int i = 0; i <= ringCount; i++)
                    {
                        shapeOfBendPass = GetShapeOfBendPass(section, this.Deflection, i * step);
                        ValleLia.Math.Point passVector = shapeOfBendPass.Vector;
                        ValleLia.Math.Point passYVector = shapeOfBendPass.YVector;
                        item.AddVertex(shapeOfBendPass.get_Edge(0), passYVector);
                        item.AddVertex(shapeOfBendPass.get_Edge(1), passYVector);
                        item.AddVertex(shapeOfBendPass.get_Edge(1), passVector * -1.0);
                        item.AddVertex(shapeOfBendPass.get_Edge(2), passVector * -1.0);
                        item.AddVertex(shapeOfBendPass.get_Edge(2), passYVector * -1.0);
                        item.AddVertex(shapeOfBendPass.get_Edge(3), passYVector * -1.0);
                        item.AddVertex(shapeOfBendPass.get_Edge(3), passVector);
                        item.AddVertex(shapeOfBendPass.get_Edge(0), passVector);
                    }
                    section = shapeOfBendPass;
                }
                else
                {
                    vector = section.Vector;
                    yVector = section.YVector;
                    item.AddVertex(section.get_Edge(0), yVector);
                    item.AddVertex(section.get_Edge(1), yVector);
                    item.AddVertex(section.get_Edge(1), vector * -1.0);
                    item.AddVertex(section.get_Edge(2), vector * -1.0);
                    item.AddVertex(section.get_Edge(2), yVector * -1.0);
                    item.AddVertex(section.get_Edge(3), yVector * -1.0);
                    item.AddVertex(section.get_Edge(3), vector);
                    item.AddVertex(section.get_Edge(0), vector);
                }
                if(this.StraightOfUpper != 0.0)
                {
                    ValleLia.Math.Point straight = section.Normal * this.StraightOfUpper;
                    section.Center.op_AdditionAssignment(straight);
                    vector = section.Vector;
                    yVector = section.YVector;
                    item.AddVertex(section.get_Edge(0), yVector);
                    item.AddVertex(section.get_Edge(1), yVector);
                    item.AddVertex(section.get_Edge(1), vector * -1.0);
                    item.AddVertex(section.get_Edge(2), vector * -1.0);
                    item.AddVertex(section.get_Edge(2), yVector * -1.0);
                    item.AddVertex(section.get_Edge(3), yVector * -1.0);
                    item.AddVertex(section.get_Edge(3), vector);
                    item.AddVertex(section.get_Edge(0), vector);
                }
                if(this.StraightOfLower != 0.0)
                {
                    ringCount++;
                }
                if(this.StraightOfUpper != 0.0)
                {
                    ringCount++;
                }
                // ringCount becomes the number of rings added: bend steps, plus one per run, plus
                // one. Example: 6 steps with both runs give 9, matching 1 + 7 + 1 rings.
                ringCount++;
                short stripCount = (short) ringCount;
                short firstVertex = (short) vertexCount;
                // Four triangle strips, one per wall, starting at ring offsets 0, 2, 4 and 6 and
                // stepping 8 vertices per ring over ringCount rings.
                item.AddTriangleStripStep((short) (vertexCount + 1), firstVertex, stripCount, 8);
                vertexCount += 2;
                item.AddTriangleStripStep((short) (vertexCount + 1), (short) vertexCount, stripCount, 8);
                vertexCount += 2;
                item.AddTriangleStripStep((short) (vertexCount + 1), (short) vertexCount, stripCount, 8);
                vertexCount += 2;
                item.AddTriangleStripStep((short) (vertexCount + 1), (short) vertexCount, stripCount, 8);
                // The edge lines follow the four corners along the bar, using each corner's first
                // copy at offsets 0, 2, 4 and 6.
                if(createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                {
                    item.AddLineStripStep(firstVertex, stripCount, 8);
                    vertexCount = 2 + firstVertex;
                    item.AddLineStripStep((short) vertexCount, stripCount, 8);
                    vertexCount += 2;
                    item.AddLineStripStep((short) vertexCount, stripCount, 8);
                    vertexCount += 2;
                    item.AddLineStripStep((short) vertexCount, stripCount, 8);
                }
                shadingEntity.Add(item);
            }
        }

        /// <summary>
        /// Turns the bar into simpler primitives in model coordinates, with no surface transform.
        /// Nothing is produced when the bounding box is wholly outside the range. Each generated
        /// primitive takes HL_NoneHiddenLine and is exploded again with no envelope data. Paint is
        /// skipped only in paint-only mode for an always-paint primitive.
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            ValleLia.Math.Mesh sideFaceMesh = null;
            PrimitiveList list = new PrimitiveList();
            ValleLia.Math.Box boundingBox = this.GetBoundingBox();
            if(explode2DSettings.Range.Contains3D(boundingBox) != ValleLia.Math.Rectangle.ContainsRes.Out)
            {
                sideFaceMesh = null;
                // Lines and hatch are skipped in paint-only mode, and also once hidden-line
                // processing has finished unless HL_NoneHiddenLine is set.
                if(!this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine))
                {
                    PrimitiveCreator showItem = new PrimitiveCreator
                    {
                        PenColor = this.PenColor,
                        PenWidth = this.PenWidth,
                        PenPattern = this.PenPattern
                    };
                    ValleLia.Math.Rectangle shapeOfUpper = this.ShapeOfUpper;
                    this.AddDrawItemTo(showItem, null, this.ShapeOfLower, shapeOfUpper, this.Deflection, this.Theta, this.StraightOfLower, this.StraightOfUpper, true, ref sideFaceMesh, envelopeData);
                    foreach(Primitive current in showItem.List)
                    {
                        current.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                        list.AddRange(current.Explode2D(explode2DSettings, null));
                    }
                    short hatchStyle = this.HatchStyle;
                    if(hatchStyle != 0)
                    {
                        float hatchPitch = this.HatchPitch;
                        HatchStyle style2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                        if(style2 != null)
                        {
                            PrimitiveCreator hatchItem = new PrimitiveCreator
                            {
                                PenColor = this.PenColor,
                                PenWidth = (short) Primitive.GetDrawingHatchPenWidth(style2, this.HatchWidth),
                                PenPattern = 1
                            };
                            if(!this.HideShapeOfLower && (!this.IsLoop() && (this.ShapeOfLower.Normal.Z <= -0.001)))
                            {
                                hatchItem.AddHatch(this.ShapeOfLower, style2);
                            }
                            if(!this.HideShapeOfUpper && !this.IsLoop())
                            {
                                ValleLia.Math.Rectangle rectangle = this.ShapeOfUpper;
                                if(rectangle.Normal.Z >= 0.001)
                                {
                                    ValleLia.Math.Rectangle upperFace = this.ShapeOfUpper;
                                    hatchItem.AddHatch(upperFace, style2);
                                }
                            }
                            if(sideFaceMesh == null)
                            {
                                sideFaceMesh = CreateMeshSideFace(this.ShapeOfLower, this.Deflection, this.Theta, this.StraightOfLower, this.StraightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper);
                            }
                            hatchItem.AddHatch(sideFaceMesh, style2);
                            foreach(Primitive hatchPrimitive in hatchItem.List)
                            {
                                hatchPrimitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                                list.AddRange(hatchPrimitive.Explode2D(explode2DSettings, null));
                            }
                        }
                    }
                }
                if(this.ShowPaint && (!explode2DSettings.NonePaint || this.AlwaysPaint))
                {
                    if(!explode2DSettings.PaintOnly || !this.AlwaysPaint)
                    {
                        PrimitiveCreator paintObject = new PrimitiveCreator {
                            PenColor = this.PenColor,
                            AlphaPaint = this.AlphaPaint,
                            AlwaysPaint = this.AlwaysPaint
                        };
                        if(!this.HideShapeOfLower && (!this.IsLoop() && (this.ShapeOfLower.Normal.Z <= -0.001)))
                        {
                            paintObject.AddPaint(this.ShapeOfLower);
                        }
                        if(!this.HideShapeOfUpper && !this.IsLoop())
                        {
                            ValleLia.Math.Rectangle rectangle3 = this.ShapeOfUpper;
                            if(rectangle3.Normal.Z >= 0.001)
                            {
                                ValleLia.Math.Rectangle upperFace = this.ShapeOfUpper;
                                paintObject.AddPaint(upperFace);
                            }
                        }
                        if(sideFaceMesh == null)
                        {
                            sideFaceMesh = CreateMeshSideFace(this.ShapeOfLower, this.Deflection, this.Theta, this.StraightOfLower, this.StraightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper);
                        }
                        if(sideFaceMesh != null)
                        {
                            paintObject.AddPaint(sideFaceMesh);
                        }
                        foreach(Primitive paintPrimitive in paintObject.List)
                        {
                            list.AddRange(paintPrimitive.Explode2D(explode2DSettings, null));
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Registers snap points: the center and four corners of the start, the far end, the bend
        /// start and the bend end, plus the pivot from GetBendCenterPoint, 21 points in all. It
        /// also registers the four edge lines of the start and far-end sections.
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            searchPoints.AddPrimitivePoint(this.ShapeOfLower.Center, drawingSurface);
            for(int i = 0; i < 4; i++)
            {
                ValleLia.Math.Point point = this.ShapeOfLower.get_Edge(i);
                searchPoints.AddPrimitivePoint(point, drawingSurface);
            }
            // ShapeOfUpper and the pass sections are recomputed on every read, including the reads
            // inside the loops.
            ValleLia.Math.Rectangle shapeOfUpper = this.ShapeOfUpper;
            searchPoints.AddPrimitivePoint(shapeOfUpper.Center, drawingSurface);
            for(int j = 0; j < 4; j++)
            {
                ValleLia.Math.Rectangle upper = this.ShapeOfUpper;
                ValleLia.Math.Point point = upper.get_Edge(j);
                searchPoints.AddPrimitivePoint(point, drawingSurface);
            }
            ValleLia.Math.Rectangle shapeOfPassLower = this.ShapeOfPassLower;
            searchPoints.AddPrimitivePoint(shapeOfPassLower.Center, drawingSurface);
            for(int k = 0; k < 4; k++)
            {
                ValleLia.Math.Rectangle passLower = this.ShapeOfPassLower;
                ValleLia.Math.Point point = passLower.get_Edge(k);
                searchPoints.AddPrimitivePoint(point, drawingSurface);
            }
            ValleLia.Math.Rectangle shapeOfPassUpper = this.ShapeOfPassUpper;
            searchPoints.AddPrimitivePoint(shapeOfPassUpper.Center, drawingSurface);
            for(int m = 0; m < 4; m++)
            {
                ValleLia.Math.Rectangle passUpper = this.ShapeOfPassUpper;
                ValleLia.Math.Point point = passUpper.get_Edge(m);
                searchPoints.AddPrimitivePoint(point, drawingSurface);
            }
            ValleLia.Math.Point createPoint = this.GetBendCenterPoint();
            searchPoints.AddPrimitivePoint(createPoint, drawingSurface);
            for(int n = 0; n < 4; n++)
            {
                ValleLia.Math.Line line = this.ShapeOfLower.get_EdgeLine(n);
                searchPoints.AddPrimitiveLine(line, drawingSurface);
            }
            for(int n = 0; n < 4; n++)
            {
                ValleLia.Math.Rectangle upper = this.ShapeOfUpper;
                ValleLia.Math.Line line = upper.get_EdgeLine(n);
                searchPoints.AddPrimitiveLine(line, drawingSurface);
            }
        }

        /// <summary>
        /// Runs the outline path with the surface transform applied, as AddDrawItemsToDrawEntity
        /// does, so envelopeData reaches the drawing calls. The GdiItem it draws into is not stored
        /// anywhere.
        /// </summary>
        public override void CheckEnvelopeData(IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            double straightOfLower = this.StraightOfLower;
            double straightOfUpper = this.StraightOfUpper;
            double deflection = this.Deflection;
            ValleLia.Math.Rectangle shapeOfLower = this.ShapeOfLower;
            if(drawingSurface != null)
            {
                ValleLia.Math.Matrix transformMatrix = drawingSurface.TransformMatrix;
                shapeOfLower *= transformMatrix;
                shapeOfLower *= drawingSurface.TransformScale;
                straightOfLower = drawingSurface.TransformScale * straightOfLower;
                straightOfUpper = drawingSurface.TransformScale * straightOfUpper;
                deflection = drawingSurface.TransformScale * deflection;
            }
            ValleLia.Math.Rectangle shapeOfUpper = GetShapeOfUpper(shapeOfLower, deflection, this.Theta, straightOfLower, straightOfUpper);
            ValleLia.Math.Mesh sideFaceMesh = null;
            GdiItem drawItem = new GdiItem {
                Hide = this.HideShowPart,
                PenColor = this.PenColor,
                PenWidth = this.PenWidth,
                PenPattern = this.PenPattern
            };
            AddDrawItemTo(drawItem, null, shapeOfLower, shapeOfUpper, deflection, this.Theta, straightOfLower, straightOfUpper, true, ref sideFaceMesh, envelopeData);
        }

        /// <summary>
        /// Only ShapeOfLower holds a position; everything else is derived from it.
        /// </summary>
        public override void Move(ValleLia.Math.Point vector)
        {
            this.ShapeOfLower.Move(vector);
        }

        /// <summary>
        /// Rotating the start section turns the whole bar, because the lengths and Theta do not
        /// depend on orientation.
        /// </summary>
        public override void Rotate(ValleLia.Math.Matrix mat)
        {
            this.ShapeOfLower.Rotate(mat);
        }

        /// <summary>
        /// The lengths scale with the section; Theta is an angle and is left as it is.
        /// </summary>
        public override void Scale(double scale)
        {
            this.ShapeOfLower.Scale(scale);
            this.Deflection *= scale;
            this.StraightOfLower *= scale;
            this.StraightOfUpper *= scale;
        }

        public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
        {
            this.ShapeOfLower.Reverse(x, y, z);
        }

        /// <summary>
        /// Computes a box in the frame of the start section. Points are mapped by
        /// Matrix.ToPlane(Normal, Vector), and the spread of X and Z sets Width and Depth. Corners
        /// 0 and 2 of the start and far-end sections give the diagonal extremes, and points on the
        /// outer arc are added for larger bends.
        /// </summary>
        public override ValleLia.Math.Box GetBoundingBox()
        {
            ValleLia.Math.Matrix toPlane = ValleLia.Math.Matrix.ToPlane(this.ShapeOfLower.Normal, this.ShapeOfLower.Vector);
            PointArray xSorted = new PointArray();
            PointArray zSorted = new PointArray();
            for(int i = 0; i < 4; i += 2)
            {
                ValleLia.Math.Point point = this.ShapeOfLower.get_Edge(i) * toPlane;
                xSorted.AddXSort(point);
                zSorted.AddZSort(point);
                ValleLia.Math.Rectangle shapeOfUpper = this.ShapeOfUpper;
                point = shapeOfUpper.get_Edge(i) * toPlane;
                xSorted.AddXSort(point);
                zSorted.AddZSort(point);
            }
            // At 270 degrees or more, the outer arc passes below the start at Center +
            // Normal·(StraightOfLower - Deflection - Width/2). Example: run 5, Deflection 20 and
            // Width 10 give 20 back along Normal. Only its Z is used.
            if(this.Theta >= 270.0)
            {
                ValleLia.Math.Point center = this.ShapeOfLower.Center;
                ValleLia.Math.Point offset = this.ShapeOfLower.Normal * ((this.StraightOfLower - this.Deflection) - (this.ShapeOfLower.Width * 0.5));
                center.op_AdditionAssignment(offset);
                ValleLia.Math.Point planePoint = center * toPlane;
                zSorted.AddZSort(planePoint);
            }
            // At 180 degrees or more, the outer arc reaches Width/2 + 2·Deflection behind the
            // center along -Vector. Example: Width 10 and Deflection 20 give 45. Only its X is
            // used.
            if(this.Theta >= 180.0)
            {
                ValleLia.Math.Point center = this.ShapeOfLower.Center;
                ValleLia.Math.Point offset = this.ShapeOfLower.Vector * ((this.ShapeOfLower.Width * 0.5) + (this.Deflection * 2.0));
                center.op_SubtractionAssignment(offset);
                ValleLia.Math.Point planePoint = center * toPlane;
                xSorted.AddXSort(planePoint);
            }
            // At 90 degrees or more, the outer arc reaches Width/2 + Deflection + StraightOfLower
            // ahead along Normal. Only its Z is used, so the Vector offset of the pivot does not
            // enter.
            if(this.Theta >= 90.0)
            {
                ValleLia.Math.Point center = this.ShapeOfLower.Center;
                ValleLia.Math.Point offset = this.ShapeOfLower.Normal * (this.ShapeOfLower.Width * 0.5 + (this.Deflection + this.StraightOfLower));
                center.op_AdditionAssignment(offset);
                ValleLia.Math.Point planePoint = center * toPlane;
                zSorted.AddZSort(planePoint);
            }
            // Height comes straight from the section, because the bend only rotates Vector and
            // Normal.
            ValleLia.Math.Box box = new ValleLia.Math.Box
            {
                Normal = this.ShapeOfLower.Normal,
                Vector = this.ShapeOfLower.Vector,
                Height = this.ShapeOfLower.Height
            };
            ValleLia.Math.Point first = xSorted[0];
            ValleLia.Math.Point last = xSorted[xSorted.Count - 1];
            box.Width = System.Math.Abs(first.X - last.X);
            first = zSorted[0];
            last = zSorted[zSorted.Count - 1];
            box.Depth = System.Math.Abs(first.Z - last.Z);
            // The center starts at the middle of the outer edge 3-0. It is moved along Normal to
            // the lowest Z, then along Vector to the middle of the X span, since the two
            // half-shifts add up to (minX + maxX)/2 - centerX. Example: X from -30 to 5 with
            // centerX 5 gives -17.5 + 0, landing at -12.5.
            ValleLia.Math.Line edgeLine = this.ShapeOfLower.get_EdgeLine(3);
            ValleLia.Math.Point middle = edgeLine.Middle;
            box.Center = middle;
            ValleLia.Math.Point planeCenter = box.Center * toPlane;
            ValleLia.Math.Point lowest = zSorted[0];
            ValleLia.Math.Point shift = this.ShapeOfLower.Normal * (lowest.Z - planeCenter.Z);
            box.Center.op_AdditionAssignment(shift);
            double centerX = planeCenter.X;
            ValleLia.Math.Point minX = xSorted[0];
            shift = this.ShapeOfLower.Vector * ((minX.X - centerX) * 0.5);
            box.Center.op_AdditionAssignment(shift);
            ValleLia.Math.Point maxX = xSorted[xSorted.Count - 1];
            shift = this.ShapeOfLower.Vector * ((maxX.X - centerX) * 0.5);
            box.Center.op_AdditionAssignment(shift);
            return box;
        }

        /// <summary>
        /// Publishes every field under targetName plus a fixed name, with the section split into
        /// its parts; SetParameter reads the same names back.
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.SetValue<short>(targetName + "PenColor", this.PenColor);
            parameter.SetValue<short>(targetName + "PenWidth", this.PenWidth);
            parameter.SetValue<short>(targetName + "PenPattern", this.PenPattern);
            parameter.SetValue<short>(targetName + "HatchStyle", this.HatchStyle);
            parameter.SetValue<float>(targetName + "HatchPitch", this.HatchPitch);
            parameter.SetValue<short>(targetName + "HatchWidth", this.HatchWidth);
            parameter.SetValue<uint>(targetName + "CGColor", this.CGColor);
            parameter.SetValue<bool>(targetName + "HideShapeOfLower", this.HideShapeOfLower);
            parameter.SetValue<bool>(targetName + "HideShapeOfUpper", this.HideShapeOfUpper);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "Center", this.ShapeOfLower.Center);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "Normal", this.ShapeOfLower.Normal);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "Vector", this.ShapeOfLower.Vector);
            parameter.SetValue<double>(targetName + "Width", this.ShapeOfLower.Width);
            parameter.SetValue<double>(targetName + "Height", this.ShapeOfLower.Height);
            parameter.SetValue<double>(targetName + "Deflection", this.Deflection);
            parameter.SetValue<double>(targetName + "Theta", this.Theta);
            parameter.SetValue<double>(targetName + "StraightOfLower", this.StraightOfLower);
            parameter.SetValue<double>(targetName + "StraightOfUpper", this.StraightOfUpper);
        }

        /// <summary>
        /// Reads back the names GetParameter writes, straight into the fields and the parts of
        /// ShapeOfLower.
        /// </summary>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.GetValue(targetName + "PenColor", ref this.PenColor);
            parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
            parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
            parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
            parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
            parameter.GetValue(targetName + "CGColor", ref this.CGColor);
            parameter.GetValue(targetName + "HideShapeOfLower", ref this.HideShapeOfLower);
            parameter.GetValue(targetName + "HideShapeOfUpper", ref this.HideShapeOfUpper);
            parameter.GetValue(targetName + "Center", ref this.ShapeOfLower.Center);
            parameter.GetValue(targetName + "Normal", ref this.ShapeOfLower.Normal);
            parameter.GetValue(targetName + "Vector", ref this.ShapeOfLower.Vector);
            parameter.GetValue(targetName + "Width", ref this.ShapeOfLower.Width);
            parameter.GetValue(targetName + "Height", ref this.ShapeOfLower.Height);
            parameter.GetValue(targetName + "Deflection", ref this.Deflection);
            parameter.GetValue(targetName + "Theta", ref this.Theta);
            parameter.GetValue(targetName + "StraightOfLower", ref this.StraightOfLower);
            parameter.GetValue(targetName + "StraightOfUpper", ref this.StraightOfUpper);
        }

        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            parameter.SetValue<ValleLia.Math.Point>(targetName + "Center", this.ShapeOfLower.Center);
        }

        /// <summary>
        /// Finds which of the section's Vector, YVector and Normal is nearest the given axis and
        /// publishes the lengths tied to it: X gives Width, Deflection and StraightOfUpper, Y gives
        /// Height, and Z gives StraightOfLower.
        /// </summary>
        public override void GetParametricAxisParameter(ValleLia.Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
            ValleLia.Math.Point[] points = new ValleLia.Math.Point[] { this.ShapeOfLower.Vector, this.ShapeOfLower.YVector, this.ShapeOfLower.Normal };
            switch(base.GetNearAxis(axis, vectorBaseAxis, points))
            {
                case Primitive.ParameterAxis.X:
                    parameter.SetValue<double>(targetName + "Width", this.ShapeOfLower.Width);
                    parameter.SetValue<double>(targetName + "Deflection", this.Deflection);
                    parameter.SetValue<double>(targetName + "StraightOfUpper", this.StraightOfUpper);
                    break;

                case Primitive.ParameterAxis.Y:
                    parameter.SetValue<double>(targetName + "Height", this.ShapeOfLower.Height);
                    break;

                case Primitive.ParameterAxis.Z:
                    parameter.SetValue<double>(targetName + "StraightOfLower", this.StraightOfLower);
                    break;
            }
        }

        public override short GetPenColor()
        {
            return this.PenColor;
        }

        public override short GetPenWidth()
        {
            return this.PenWidth;
        }

        public override short GetPenPattern()
        {
            return this.PenPattern;
        }

        public override short GetHatchStyle()
        {
            return this.HatchStyle;
        }

        public override float GetHatchPitch()
        {
            return this.HatchPitch;
        }

        public override short GetHatchWidth()
        {
            return this.HatchWidth;
        }

        public override uint GetCGColor()
        {
            return this.CGColor;
        }

        public override void SetPenColor(short penColor)
        {
            this.PenColor = penColor;
        }

        public override void SetPenWidth(short penWidth)
        {
            this.PenWidth = penWidth;
        }

        public override void SetPenPattern(short penPattern)
        {
            this.PenPattern = penPattern;
        }

        public override void SetHatchStyle(short hatchStyle)
        {
            this.HatchStyle = hatchStyle;
        }

        public override void SetHatchPitch(float hatchPitch)
        {
            this.HatchPitch = hatchPitch;
        }

        public override void SetHatchWidth(short hatchWidth)
        {
            this.HatchWidth = hatchWidth;
        }

        public override void SetCGColor(uint cgColor)
        {
            this.CGColor = cgColor;
        }

        /// <summary>
        /// True when either side of the section is under 0.1.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsIfcSurfaceModelShape()
        {
            return (this.ShapeOfLower.Width < 0.1) || (this.ShapeOfLower.Height < 0.1);
        }

        /// <summary>
        /// The start-section center, the same point Move shifts and GetParametricPointParameter
        /// publishes.
        /// </summary>
        public override ValleLia.Math.Point GetBasePoint()
        {
            return this.ShapeOfLower.Center;
        }

        /// <summary>
        /// False for any other primitive type. The section is compared with a fixed 0.001
        /// tolerance, while Theta, Deflection and both runs use epsilon. Pen, hatch and hide
        /// settings are not compared.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            CubeBend bend = primitive as CubeBend;
            return (((((bend != null) && this.ShapeOfLower.IsNear(bend.ShapeOfLower, 0.001)) && Calc.IsNearValue(this.Theta, bend.Theta, epsilon)) && (Calc.IsNearValue(this.Deflection, bend.Deflection, epsilon) && Calc.IsNearValue(this.StraightOfLower, bend.StraightOfLower, epsilon))) && Calc.IsNearValue(this.StraightOfUpper, bend.StraightOfUpper, epsilon));
        }
    }
}
