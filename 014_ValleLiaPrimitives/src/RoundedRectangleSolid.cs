/*
 * Models a solid lofted between a lower and an upper rounded rectangle, which may differ in size,
 * position and tilt. It turns that solid into drawing items, hidden-line data, shaded triangles,
 * exploded 2D primitives and stored or parametric values. GetEdges samples each outline into a
 * ring of points, using one corner division count for both outlines. CreateMesh,
 * CreateMeshSideFace and the shading builder stack rings between the outlines according to
 * SolidType and the straight lengths, then join neighbouring rings with loop faces. The drawing
 * paths build one side-face mesh on demand and reuse it. Setting Depth or either offset moves only
 * ShapeOfUpper.Center.
 */
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Shading;

namespace ValleLia.Primitives
{
    /// <summary>
    /// Each rectangle carries its own Normal, Vector, Center, Width and Height. The radius fields
    /// round the corners of each outline. The straight fields add a straight run at each end before
    /// the SolidType profile joins the two outlines.
    /// </summary>
    [System.Serializable]
    public class RoundedRectangleSolid : Primitive
    {
        /// <summary>
        /// Picks the side profile between the two outlines. Only Corner, Curve and InCurve have
        /// their own branches in the mesh, side-face and shading builders. Straight and every other
        /// value fall through to the branch that joins the two outline rings directly.
        /// GetBoundingBox also adds extra depth points only for Corner, Curve and InCurve.
        /// </summary>
        public enum SolidTypeFlag : short
        {
            Straight = 0,
            Corner = 1,
            Curve = 2,
            InCurve = 3,
            Bend = 4,
            BendEx2 = 5,
            BendInCurveEx2 = 6,
            Circumscribed = 7,
            EndToEnd = 8,
            Polygon = 9,
            SpaceType_2Y = 10,
            Trapezoid = 11,
        }

        /// <summary>
        /// Palette index used as the pen color for outlines, hatching and fill. Read also uses it
        /// to look up Application.Colors when no CGColor value is stored.
        /// </summary>
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        /// <summary>
        /// Zero means no hatching. Every hatch path checks this value against 0 before asking
        /// Application.HatchStyles for a style with HatchPitch.
        /// </summary>
        public short HatchStyle;
        public float HatchPitch;
        public short HatchWidth;
        /// <summary>
        /// Color used for shaded output. When stored data lacks it, Read derives it with ToArgb
        /// from the palette entry at PenColor, or sets 0 if that index is not enabled.
        /// </summary>
        public uint CGColor;
        /// <summary>
        /// When set, the lower cap is drawn into the hidden item instead of the visible one, and it
        /// is left out of hatch, fill, paint and shading. It is stored as bit 0 of HideShapeBits;
        /// HideShapeOfUpper is bit 1.
        /// </summary>
        public bool HideShapeOfLower;
        public bool HideShapeOfUpper;
        /// <summary>
        /// The base outline. Its Normal and Vector also set the frame for the offsets, the bounding
        /// box and the parametric axis choice, and its Center is the base point.
        /// </summary>
        public Math.Rectangle ShapeOfLower;
        public Math.Rectangle ShapeOfUpper;
        /// <summary>
        /// Corner radius of each outline. AddDrawItemToByMesh draws arcs only when the radius is
        /// above 0. The mesh and shading builders raise negative values to 0, and SetParameter
        /// limits new values through the checked properties.
        /// </summary>
        public double RoundOfLower;
        public double RoundOfUpper;
        /// <summary>
        /// Length of the straight run at each end, used only when above 0. The lower ring is
        /// repeated shifted by ShapeOfLower.Normal times StraightOfLower, and the upper ring
        /// shifted by minus ShapeOfUpper.Normal times StraightOfUpper. The profile then runs
        /// between the shifted rings.
        /// </summary>
        public double StraightOfLower;
        public double StraightOfUpper;
        /// <summary>
        /// Chosen side profile. IsNear requires it to match exactly, and
        /// AddShadingItemsToShadingEntity attaches measure-point data only when it is Straight.
        /// </summary>
        public SolidTypeFlag SolidType;

        /// <summary>
        /// Distance between the two rectangles. It is reachable only through the parameter methods,
        /// and its setter moves only the upper rectangle.
        /// </summary>
        private double Depth
        {
            get
            {
                // With parallel normals the depth is the distance from ShapeOfUpper.Center to the
                // point Plane.Project gives for it with the lower center and normal. For example,
                // a lower center at the origin with normal +Z and an upper center at (2,0,5) give
                // 5; the sideways 2 does not count.
                if (this.ShapeOfLower.Normal.IsParallel(this.ShapeOfUpper.Normal))
                {
                    Math.Point point1 = Plane.Project(this.ShapeOfLower.Center, this.ShapeOfLower.Normal, this.ShapeOfUpper.Center);
                    return point1.Distance(this.ShapeOfUpper.Center);
                }
                else
                {
                    // With tilted normals the depth is measured along the two center axes. Each
                    // center's normal line gets a second point 10 units out, GetCrossPoint finds
                    // where the lines meet, and the result is the sum of both centers' distances
                    // to line.S.
                    Math.Line line = new Math.Line();
                    Math.Point point2 = this.ShapeOfUpper.Normal * 10.0;
                    Math.Point endPoint1 = this.ShapeOfUpper.Center + point2;
                    Math.Point point3 = this.ShapeOfLower.Normal * 10.0;
                    Math.Point endPoint2 = this.ShapeOfLower.Center + point3;
                    Math.Line.GetCrossPoint(this.ShapeOfLower.Center, endPoint2, this.ShapeOfUpper.Center, endPoint1, ref line);
                    return this.ShapeOfUpper.Center.Distance(line.S) + this.ShapeOfLower.Center.Distance(line.S);
                }
            }

            set
            {
                // The current Depth is computed first, so writing back the same value moves
                // nothing.
                if (this.Depth != value)
                {
                    // Keeps the upper center's sideways offset by starting from its projection and
                    // adding value along the upper normal. With the example above, setting 8 moves
                    // the upper center from (2,0,5) to (2,0,8).
                    if (this.ShapeOfLower.Normal.IsParallel(this.ShapeOfUpper.Normal))
                    {
                        Math.Point point1 = Plane.Project(this.ShapeOfLower.Center, this.ShapeOfLower.Normal, this.ShapeOfUpper.Center);
                        Math.Point point3 = point1;
                        Math.Point point4 = this.ShapeOfUpper.Normal * value;
                        Math.Point point5 = point3 + point4;
                        this.ShapeOfUpper.Center = point5;
                        return;
                    }
                    else
                    {
                        // For tilted rectangles the upper center is rebuilt from the lower center
                        // by half the depth along each normal. Its previous position is discarded
                        // entirely, and the lower rectangle never moves.
                        Math.Point center = this.ShapeOfLower.Center;
                        double halfDepth = value * 0.5;
                        Math.Point point1 = this.ShapeOfLower.Normal * halfDepth;
                        center.op_AdditionAssignment(point1);
                        Math.Point point2 = this.ShapeOfUpper.Normal * halfDepth;
                        center.op_AdditionAssignment(point2);
                        this.ShapeOfUpper.Center = center;
                    }
                }
            }
        }

        /// <summary>
        /// Signed distance of the upper center from the lower center along ShapeOfLower.Vector. It
        /// reads as 0 whenever the normals are not parallel.
        /// </summary>
        private double OffsetOfXVector
        {
            get
            {
                if (!this.ShapeOfLower.Normal.IsParallel(this.ShapeOfUpper.Normal))
                {
                    return 0.0;
                }
                double offset;
                // The magnitude is the distance from the upper center to its projection on the
                // plane through the lower center whose normal is Vector. The sign comes from the
                // gap's component along Vector, so an upper center 3 units against Vector gives
                // -3. When the two points are near, the unsigned distance is returned without the
                // sign test.
                Math.Point point1 = Plane.Project(this.ShapeOfLower.Center, this.ShapeOfLower.Vector, this.ShapeOfUpper.Center);
                offset = point1.Distance(this.ShapeOfUpper.Center);
                if (point1.IsNear(this.ShapeOfUpper.Center))
                {
                    return offset;
                }
                Math.Point point2 = this.ShapeOfUpper.Center - point1;
                if (point2.ComponentsOfVector(this.ShapeOfLower.Vector) < 0.0)
                {
                    offset = -offset;
                }
                return offset;
            }

            set
            {
                // Acts only for parallel normals and a changed value. It drops the upper center
                // onto that plane and adds value along Vector, so the Y and depth parts of its
                // position stay as they were.
                if (this.ShapeOfLower.Normal.IsParallel(this.ShapeOfUpper.Normal) && this.OffsetOfXVector != value)
                {
                    Math.Point point1 = Plane.Project(this.ShapeOfLower.Center, this.ShapeOfLower.Vector, this.ShapeOfUpper.Center);
                    Math.Point point2;
                    Math.Point point3 = this.ShapeOfLower.Vector * value;
                    point2 = point1 + point3;
                    this.ShapeOfUpper.Center = point2;
                }
            }
        }

        /// <summary>
        /// Same rules as OffsetOfXVector, measured and set along ShapeOfLower.YVector instead of
        /// Vector.
        /// </summary>
        private double OffsetOfYVector
        {
            get
            {
                if (!this.ShapeOfLower.Normal.IsParallel(this.ShapeOfUpper.Normal))
                {
                    return 0.0;
                }
                double offset;
                Math.Point yVector = this.ShapeOfLower.YVector;
                Math.Point point1 = Plane.Project(this.ShapeOfLower.Center, yVector, this.ShapeOfUpper.Center);
                offset = point1.Distance(this.ShapeOfUpper.Center);
                if (point1.IsNear(this.ShapeOfUpper.Center))
                {
                    return offset;
                }
                Math.Point point2 = this.ShapeOfLower.YVector;
                Math.Point point3 = this.ShapeOfUpper.Center - point1;
                if (point3.ComponentsOfVector(point2) < 0.0)
                {
                    offset = -offset;
                }
                return offset;
            }

            set
            {
                if (this.ShapeOfLower.Normal.IsParallel(this.ShapeOfUpper.Normal) && this.OffsetOfYVector != value)
                {
                    Math.Point yVector = this.ShapeOfLower.YVector;
                    Math.Point point1 = Plane.Project(this.ShapeOfLower.Center, yVector, this.ShapeOfUpper.Center);
                    Math.Point point2;
                    Math.Point point3 = this.ShapeOfLower.YVector * value;
                    point2 = point1 + point3;
                    this.ShapeOfUpper.Center = point2;
                }
            }
        }

        /// <summary>
        /// Setter used by SetParameter. It limits the radius to 49% of the shorter side of the
        /// lower rectangle, so width 10 and height 20 store a request of 6 as 4.9. The equality
        /// test runs before the limit is applied, and values below zero are stored as given.
        /// </summary>
        private double RoundOfLowerOfChecked
        {
            get
            {
                return this.RoundOfLower;
            }

            set
            {
                if (this.RoundOfLower != value)
                {
                    double width = this.ShapeOfLower.Width;
                    double height = this.ShapeOfLower.Height;
                    // The shorter side decides the limit. Equal sides take the height branch,
                    // which gives the same number.
                    if (width < height)
                    {
                        double maxByWidth = width * 0.49;
                        if (value >= maxByWidth)
                        {
                            value = maxByWidth;
                        }
                    }
                    else
                    {
                        double maxByHeight = height * 0.49;
                        if (value >= maxByHeight)
                        {
                            value = maxByHeight;
                        }
                    }
                    this.RoundOfLower = value;
                }
            }
        }

        /// <summary>
        /// Same 49% limit, checked against ShapeOfUpper's Width and Height.
        /// </summary>
        private double RoundOfUpperOfChecked
        {
            get
            {
                return this.RoundOfUpper;
            }

            set
            {
                if (this.RoundOfUpper != value)
                {
                    double width = this.ShapeOfUpper.Width;
                    double height = this.ShapeOfUpper.Height;
                    if (width < height)
                    {
                        double maxByWidth = width * 0.49;
                        if (value >= maxByWidth)
                        {
                            value = maxByWidth;
                        }
                    }
                    else
                    {
                        double maxByHeight = height * 0.49;
                        if (value >= maxByHeight)
                        {
                            value = maxByHeight;
                        }
                    }
                    this.RoundOfUpper = value;
                }
            }
        }

        /// <summary>
        /// The solid is always reported as three-dimensional.
        /// </summary>
        public override bool Is2D
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Forwards its arguments to AddDrawItemToByMesh and returns true in every case.
        /// </summary>
        private bool AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Rectangle shapeOfLower, Math.Rectangle shapeOfUpper, double roundOfLower, double roundOfUpper, double straightOfLower, double straightOfUpper, bool hideShapeOfLower, bool hideShapeOfUpper, SolidTypeFlag solidType, bool simple, ref Math.Mesh sideFaceMesh)
        {
            this.AddDrawItemToByMesh(showItem, hideItem, shapeOfLower, shapeOfUpper, roundOfLower, roundOfUpper, straightOfLower, straightOfUpper, hideShapeOfLower, hideShapeOfUpper, solidType, ref sideFaceMesh);

            return true;
        }

        /// <summary>
        /// Emits the side-face silhouette and the cap outlines into a visible item and a hidden
        /// item, either of which may be null. The side-face mesh is created only when the caller
        /// passes null. It is handed back through the ref parameter so later hatch or fill steps
        /// reuse it instead of building it again.
        /// </summary>
        private void AddDrawItemToByMesh(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Rectangle shapeOfLower, Math.Rectangle shapeOfUpper, double roundOfLower, double roundOfUpper, double straightOfLower, double straightOfUpper, bool hideShapeOfLower, bool hideShapeOfUpper, SolidTypeFlag solidType, ref Math.Mesh sideFaceMesh)
        {
            if (sideFaceMesh == null)
            {
                sideFaceMesh = CreateMeshSideFace(shapeOfLower, shapeOfUpper, roundOfLower, roundOfUpper, straightOfLower, straightOfUpper, hideShapeOfLower, hideShapeOfUpper, solidType);
            }
            // Each line list exists only when its item does; GetDrawLine receives null for the
            // side that is not wanted.
            List<PointFArray> showLines = null;
            List<PointFArray> hideLines = null;
            if (showItem != null)
            {
                showLines = new List<PointFArray>();
            }
            if (hideItem != null)
            {
                hideLines = new List<PointFArray>();
            }
            sideFaceMesh.GetDrawLine(showLines, hideLines);
            if (showItem != null)
            {
                showItem.AddPolyline(showLines);
                // A lower cap outline counts as visible only when it is not hidden and its normal
                // has Z at or below -0.001. An upper cap needs Z at or above 0.001. A cap that is
                // edge-on to Z is skipped.
                if (!this.HideShapeOfLower && shapeOfLower.Normal.Z <= -0.001)
                {
                    // With a radius the outline is rebuilt from the four corner arcs and four
                    // straight edges that GetEdgeArc and GetEdgeLine return for indices 0 to 3.
                    // Without a radius a plain rectangle is added.
                    if (roundOfLower > 0.0)
                    {
                        for (int index = 0; index < 4; ++index)
                        {
                            Math.Arc edgeArc = shapeOfLower.GetEdgeArc(index, roundOfLower);
                            showItem.AddArc(edgeArc);
                            Math.Line edgeLine = shapeOfLower.GetEdgeLine(index, roundOfLower);
                            showItem.AddLine(edgeLine);
                        }
                    }
                    else
                    {
                        showItem.AddRectangle(shapeOfLower);
                    }
                }
                if (!this.HideShapeOfUpper && shapeOfUpper.Normal.Z >= 0.001)
                {
                    if (roundOfUpper > 0.0)
                    {
                        for (int index = 0; index < 4; ++index)
                        {
                            Math.Arc edgeArc = shapeOfUpper.GetEdgeArc(index, roundOfUpper);
                            showItem.AddArc(edgeArc);
                            Math.Line edgeLine = shapeOfUpper.GetEdgeLine(index, roundOfUpper);
                            showItem.AddLine(edgeLine);
                        }
                    }
                    else
                    {
                        showItem.AddRectangle(shapeOfUpper);
                    }
                }
            }
            if (hideItem != null)
            {
                // Hidden caps are always written to the hidden item whatever their Z direction,
                // with the same choice between arcs and lines or a rectangle.
                hideItem.AddPolyline(hideLines);
                if (this.HideShapeOfLower)
                {
                    if (roundOfLower > 0.0)
                    {
                        for (int index = 0; index < 4; ++index)
                        {
                            Math.Arc edgeArc = shapeOfLower.GetEdgeArc(index, roundOfLower);
                            hideItem.AddArc(edgeArc);
                            Math.Line edgeLine = shapeOfLower.GetEdgeLine(index, roundOfLower);
                            hideItem.AddLine(edgeLine);
                        }
                    }
                    else
                    {
                        hideItem.AddRectangle(shapeOfLower);
                    }
                }
                if (this.HideShapeOfUpper)
                {
                    if (roundOfUpper > 0.0)
                    {
                        for (int index = 0; index < 4; ++index)
                        {
                            Math.Arc edgeArc = shapeOfUpper.GetEdgeArc(index, roundOfUpper);
                            hideItem.AddArc(edgeArc);
                            Math.Line edgeLine = shapeOfUpper.GetEdgeLine(index, roundOfUpper);
                            hideItem.AddLine(edgeLine);
                        }
                    }
                    else
                    {
                        hideItem.AddRectangle(shapeOfUpper);
                    }
                }
            }
        }

        /// <summary>
        /// Fills c1 and c2 with one pair of cubic Bezier control points per point pair. Each
        /// control point lies on the normal axis through its own outline point. Both lists are
        /// appended to, so callers pass empty arrays, and edgesOfUpper needs at least as many
        /// points as edgesOfLower.
        /// </summary>
        public static void GetCurveControlPoints(PointArray edgesOfLower, Math.Point normalOfLower, PointArray edgesOfUpper, Math.Point normalOfUpper, PointArray c1, PointArray c2)
        {
            Math.Line line = new Math.Line();
            // The angle is in degrees, since it is compared with 180 and passed to Angle.ToRadian.
            double angle = Math.Point.Angle(normalOfLower, normalOfUpper);
            // With parallel normals the axes do not meet at a point. Both control points come from
            // projecting the midpoint of the two outline points onto each point's normal axis. For
            // lower (0,0,0) and upper (0,0,10) with normals along Z, both control points are
            // (0,0,5).
            if (Calc.IsNearValue(angle, 0.0))
            {
                for (int index = 0; index < edgesOfLower.Count; ++index)
                {
                    Math.Point endPoint = edgesOfUpper[index];
                    Math.Point point1 = (edgesOfLower[index] + endPoint) * 0.5;
                    Math.Point endPoint1 = edgesOfLower[index] + normalOfLower;
                    Math.Point point2 = Math.Line.Project(edgesOfLower[index], endPoint1, point1);
                    line.S = point2;
                    Math.Point point3 = edgesOfUpper[index] + normalOfUpper;
                    Math.Point point4 = Math.Line.Project(edgesOfUpper[index], point3, point1);
                    line.E = point4;
                    c1.Add(line.S);
                    c2.Add(line.E);
                }
            }
            else if (Calc.IsNearValue(angle, 180.0))
            {
                for (int index = 0; index < edgesOfLower.Count; ++index)
                {
                    Math.Point endPoint = edgesOfUpper[index];
                    Math.Point point1 = (edgesOfLower[index] + endPoint) * 0.5;
                    Math.Point endPoint1 = edgesOfLower[index] + normalOfLower;
                    Math.Point point2 = Math.Line.Project(edgesOfLower[index], endPoint1, point1);
                    line.S = point2;
                    Math.Point point3 = edgesOfUpper[index] + normalOfUpper;
                    Math.Point point4 = Math.Line.Project(edgesOfUpper[index], point3, point1);
                    line.E = point4;
                    c1.Add(line.S);
                    c2.Add(line.E);
                }
            }
            else
            {
                // ratio sets how far each control point sits between its outline point and the
                // crossing of the axes. At 90 degrees cos is 0, sin is 1, the half-angle sine and
                // cosine are about 0.7071 and tan(45) is 1. That gives (2*0.7071-1)*4/3, about
                // 0.5523, the usual handle length for a cubic Bezier quarter circle. The earlier
                // branches keep this formula away from 0 and 180 degrees, where it would divide by
                // a zero sine or take tan(90).
                double radian1 = Angle.ToRadian(angle);
                double cos = System.Math.Cos(radian1);
                double sin = System.Math.Sin(radian1);
                double radian2 = radian1 * 0.5;
                double halfCos = System.Math.Cos(radian2);
                double halfSin = System.Math.Sin(radian2);
                double ratio = ((halfSin * 2.0 - sin) * 4.0 / 3.0 - (cos + 1.0 - halfCos * 2.0) * (cos * 4.0) / sin / 3.0) / System.Math.Tan(radian2);
                for (int index = 0; index < edgesOfLower.Count; ++index)
                {
                    Math.Point endPoint1 = edgesOfUpper[index] + normalOfUpper;
                    Math.Point endPoint2 = edgesOfUpper[index];
                    Math.Point endPoint3 = edgesOfLower[index] + normalOfLower;
                    // When GetCrossPoint succeeds, the lower control point moves ratio of the way
                    // from the lower outline point toward line.S, and the upper one from the upper
                    // outline point toward line.E. When it fails, the midpoint projection is used
                    // as in the parallel case.
                    if (Math.Line.GetCrossPoint(edgesOfLower[index], endPoint3, endPoint2, endPoint1, ref line))
                    {
                        Math.Point point1 = Math.Line.Lerp(edgesOfLower[index], line.S, ratio);
                        line.S = point1;
                        Math.Point point2 = Math.Line.Lerp(edgesOfUpper[index], line.E, ratio);
                        line.E = point2;
                    }
                    else
                    {
                        Math.Point endPoint = edgesOfUpper[index];
                        Math.Point point = (edgesOfLower[index] + endPoint) * 0.5;
                        Math.Point endPoint4 = edgesOfLower[index] + normalOfLower;
                        Math.Point point4 = Math.Line.Project(edgesOfLower[index], endPoint4, point);
                        line.S = point4;
                        Math.Point point5 = edgesOfUpper[index] + normalOfUpper;
                        Math.Point point6 = Math.Line.Project(edgesOfUpper[index], point5, point);
                        line.E = point6;
                    }
                    c1.Add(line.S);
                    c2.Add(line.E);
                }
            }
        }

        /// <summary>
        /// Works like GetCurveControlPoints, but for tilted normals it also fills s and e with
        /// start and end points pushed off the two outlines. The Bezier then runs between those
        /// points. For parallel or opposite normals only c1 and c2 are filled and s and e stay
        /// empty, so callers check their counts before adding them as rings.
        /// </summary>
        public static void GetInCurveControlPoints(PointArray edgesOfLower, Math.Point normalOfLower, PointArray edgesOfUpper, Math.Point normalOfUpper, PointArray s, PointArray e, PointArray c1, PointArray c2)
        {
            Math.Line line = new Math.Line();
            double angle = Math.Point.Angle(normalOfLower, normalOfUpper);
            if (Calc.IsNearValue(angle, 0.0))
            {
                for (int index = 0; index < edgesOfLower.Count; ++index)
                {
                    Math.Point endPoint = edgesOfUpper[index];
                    Math.Point point1 = (edgesOfLower[index] + endPoint) * 0.5;
                    Math.Point endPoint1 = edgesOfLower[index] + normalOfLower;
                    Math.Point point2 = Math.Line.Project(edgesOfLower[index], endPoint1, point1);
                    line.S = point2;
                    Math.Point point3 = edgesOfUpper[index] + normalOfUpper;
                    Math.Point point4 = Math.Line.Project(edgesOfUpper[index], point3, point1);
                    line.E = point4;
                    c1.Add(line.S);
                    c2.Add(line.E);
                }
            }
            else if (Calc.IsNearValue(angle, 180.0))
            {
                for (int index = 0; index < edgesOfLower.Count; ++index)
                {
                    Math.Point endPoint = edgesOfUpper[index];
                    Math.Point point1 = (edgesOfLower[index] + endPoint) * 0.5;
                    Math.Point endPoint1 = edgesOfLower[index] + normalOfLower;
                    Math.Point point2 = Math.Line.Project(edgesOfLower[index], endPoint1, point1);
                    line.S = point2;
                    Math.Point point3 = edgesOfUpper[index] + normalOfUpper;
                    Math.Point point4 = Math.Line.Project(edgesOfUpper[index], point3, point1);
                    line.E = point4;
                    c1.Add(line.S);
                    c2.Add(line.E);
                }
            }
            else
            {
                // halfTan is the tangent of half the angle between the normals. crossNormal is the
                // unit axis perpendicular to both normals, and directionOfLower lies in the lower
                // rectangle's plane at right angles to that axis.
                double halfTan = System.Math.Tan(Angle.ToRadian(angle * 0.5));
                Math.Point crossNormal = Math.Point.Cross(normalOfUpper, normalOfLower);
                crossNormal.Normalize();
                Math.Point directionOfLower = Math.Point.Cross(normalOfLower, crossNormal);
                // Picks as reference the lower point whose Valvavan value against
                // directionOfLower, measured from point 0, is largest. The search starts at 0 with
                // index 0, so if no point scores above 0, point 0 is the reference.
                int farIndexOfLower = 0;
                double maxOfLower = 0.0;
                for (int index2 = 1; index2 < edgesOfLower.Count; ++index2)
                {
                    Math.Point point2 = edgesOfLower[0];
                    Math.Point point3 = edgesOfLower[index2] - point2;
                    double distance = Math.Point.Valvavan(directionOfLower, point3);
                    if (distance > maxOfLower)
                    {
                        farIndexOfLower = index2;
                        maxOfLower = distance;
                    }
                }
                // Each start point is pushed along the lower normal by -distance*halfTan. Here
                // distance is Valvavan of directionOfLower and the point's offset from the
                // reference point.
                for (int index2 = 0; index2 < edgesOfLower.Count; ++index2)
                {
                    Math.Point point2 = edgesOfLower[farIndexOfLower];
                    Math.Point point3 = edgesOfLower[index2] - point2;
                    double distance = Math.Point.Valvavan(directionOfLower, point3);
                    Math.Point point4 = edgesOfLower[index2];
                    Math.Point point5 = normalOfLower * (-distance * halfTan) + point4;
                    s.Add(point5);
                }
                // The upper end points repeat these steps with directionOfUpper, but the push uses
                // -normalOfUpper, so they move by +distance*halfTan along normalOfUpper. These
                // loops take their bound from edgesOfLower.Count, so both lists must be the same
                // length.
                Math.Point directionOfUpper = Math.Point.Cross(normalOfUpper, crossNormal);
                int farIndexOfUpper = 0;
                double maxOfUpper = 0.0;
                for (int index2 = 1; index2 < edgesOfLower.Count; ++index2)
                {
                    Math.Point point2 = edgesOfUpper[0];
                    Math.Point point3 = edgesOfUpper[index2] - point2;
                    double distance = Math.Point.Valvavan(directionOfUpper, point3);
                    if (distance > maxOfUpper)
                    {
                        farIndexOfUpper = index2;
                        maxOfUpper = distance;
                    }
                }
                for (int index2 = 0; index2 < edgesOfLower.Count; ++index2)
                {
                    Math.Point point2 = edgesOfUpper[farIndexOfUpper];
                    Math.Point point3 = edgesOfUpper[index2] - point2;
                    double distance = Math.Point.Valvavan(directionOfUpper, point3);
                    Math.Point point4 = edgesOfUpper[index2];
                    Math.Point point5 = -normalOfUpper * (-distance * halfTan) + point4;
                    e.Add(point5);
                }
                // ratio is the same expression as in GetCurveControlPoints. The control points now
                // lerp from s and e, toward the crossing of the normal axes through the original
                // outline points.
                double radian1 = Angle.ToRadian(angle);
                double cos = System.Math.Cos(radian1);
                double sin = System.Math.Sin(radian1);
                double radian2 = radian1 * 0.5;
                double halfCos = System.Math.Cos(radian2);
                double halfSin = System.Math.Sin(radian2);
                double ratio = ((halfSin * 2.0 - sin) * 4.0 / 3.0 - (cos + 1.0 - halfCos * 2.0) * (cos * 4.0) / sin / 3.0) / System.Math.Tan(radian2);
                for (int index2 = 0; index2 < edgesOfLower.Count; ++index2)
                {
                    Math.Point endPoint1 = edgesOfUpper[index2] + normalOfUpper;
                    Math.Point endPoint2 = edgesOfUpper[index2];
                    Math.Point endPoint3 = edgesOfLower[index2] + normalOfLower;
                    if (Math.Line.GetCrossPoint(edgesOfLower[index2], endPoint3, endPoint2, endPoint1, ref line))
                    {
                        Math.Point point2 = Math.Line.Lerp(s[index2], line.S, ratio);
                        line.S = point2;
                        Math.Point point3 = Math.Line.Lerp(e[index2], line.E, ratio);
                        line.E = point3;
                    }
                    else
                    {
                        Math.Point endPoint = e[index2];
                        Math.Point point2 = (s[index2] + endPoint) * 0.5;
                        Math.Point endPoint4 = edgesOfLower[index2] + normalOfLower;
                        Math.Point point5 = Math.Line.Project(edgesOfLower[index2], endPoint4, point2);
                        line.S = point5;
                        Math.Point point6 = edgesOfUpper[index2] + normalOfUpper;
                        Math.Point point7 = Math.Line.Project(edgesOfUpper[index2], point6, point2);
                        line.E = point7;
                    }
                    c1.Add(line.S);
                    c2.Add(line.E);
                }
            }
        }

        /// <summary>
        /// Builds the closed mesh from the current fields with no gap.
        /// </summary>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            return CreateMesh(divideSetting, this.ShapeOfLower, this.ShapeOfUpper, this.RoundOfLower, this.RoundOfUpper, this.StraightOfLower, this.StraightOfUpper, this.SolidType, 0.0);
        }

        /// <summary>
        /// Builds a closed mesh. It lays rings of outline points from lower to upper and joins them
        /// with loop faces. It then appends the two centers and fans a cap face over the first and
        /// last ring.
        /// </summary>
        public static Math.Mesh CreateMesh(DivideSetting divideSetting, Math.Rectangle shapeOfLower, Math.Rectangle shapeOfUpper, double roundOfLower, double roundOfUpper, double straightOfLower, double straightOfUpper, SolidTypeFlag solidType, double gap)
        {
            // A nonzero gap moves the lower rectangle back along its normal and the upper one
            // forward along its own. It also grows the widths, heights, radii and straight
            // lengths. With gap 1, a 10 by 6 rectangle with radius 2 becomes 12 by 8 with radius
            // 3, and a radius of 0 becomes 1.
            if (gap != 0.0)
            {
                Math.Point point3 = shapeOfLower.Normal * gap;
                shapeOfLower.Center.op_SubtractionAssignment(point3);
                double doubleGap = gap * 2.0;
                shapeOfLower.Width += doubleGap;
                shapeOfLower.Height += doubleGap;
                roundOfLower += gap;
                straightOfLower += gap;
                Math.Point point5 = shapeOfUpper.Normal * gap;
                shapeOfUpper.Center.op_AdditionAssignment(point5);
                shapeOfUpper.Width += doubleGap;
                shapeOfUpper.Height += doubleGap;
                roundOfUpper += gap;
                straightOfUpper += gap;
            }
            Math.Mesh mesh = new Math.Mesh();
            // Negative radii are raised to 0 here, after the gap has been added.
            if (roundOfLower < 0.0)
            {
                roundOfLower = 0.0;
            }
            if (roundOfUpper < 0.0)
            {
                roundOfUpper = 0.0;
            }
            // The larger radius sets one division count used for both outlines. The loop faces
            // below walk the vertex list in blocks of edgesOfLower.Count, so every ring has to
            // have that many points.
            double maxRound;
            if (roundOfLower > roundOfUpper)
            {
                maxRound = roundOfLower;
            }
            else
            {
                maxRound = roundOfUpper;
            }
            int divCount = 0;
            if (maxRound > 0.0)
            {
                // Calc.GetDivideCount gets the 90 degree arc span and the radius. When both radii
                // are 0 no count is asked for, and GetEdges returns the four plain corners.
                divCount = Calc.GetDivideCount(divideSetting, 90.0, maxRound);
            }
            PointArray edgesOfLower = GetEdges(shapeOfLower, roundOfLower, divCount);
            PointArray edgesOfUpper = GetEdges(shapeOfUpper, roundOfUpper, divCount);
            // For a lower straight run the unshifted lower ring is added first. The ring is then
            // shifted along the lower normal, so the profile starts at the end of that run.
            if (straightOfLower > 0.0)
            {
                mesh.AddVertex(edgesOfLower);
                Math.Point point2 = shapeOfLower.Normal * straightOfLower;
                edgesOfLower.Move(point2);
            }
            // The upper ring is cloned before shifting because the unshifted edgesOfUpper is still
            // needed as the final ring when straightOfUpper is above 0.
            PointArray edges2 = edgesOfUpper;
            if (straightOfUpper > 0.0)
            {
                edges2 = edgesOfUpper.Clone();
                Math.Point point2 = shapeOfUpper.Normal * -straightOfUpper;
                edges2.Move(point2);
            }
            Math.Bezier bezier;
            // Curve adds the start ring, then 11 Bezier rings at t = 1/12 through 11/12, then the
            // end ring, so 13 rings span the profile.
            if (solidType == SolidTypeFlag.Curve)
            {
                mesh.AddVertex(edgesOfLower);
                PointArray c1 = new PointArray(edgesOfLower.Count);
                PointArray c2 = new PointArray(edgesOfLower.Count);
                GetCurveControlPoints(edgesOfLower, shapeOfLower.Normal, edges2, shapeOfUpper.Normal, c1, c2);
                bezier = new Math.Bezier();
                for (int index1 = 1; index1 < 12; ++index1)
                {
                    for (int index2 = 0; index2 < edgesOfLower.Count; ++index2)
                    {
                        bezier.S = edgesOfLower[index2];
                        bezier.E = edges2[index2];
                        bezier.C1 = c1[index2];
                        bezier.C2 = c2[index2];
                        PointF pointF = (PointF)bezier.Lerp(index1 / 12.0);
                        mesh.AddVertex(pointF);
                    }
                }
                mesh.AddVertex(edges2);
            }
            else if (solidType == SolidTypeFlag.InCurve)
            {
                mesh.AddVertex(edgesOfLower);
                PointArray c1 = new PointArray(edgesOfLower.Count);
                PointArray c2 = new PointArray(edgesOfLower.Count);
                PointArray startPoints = new PointArray(edgesOfLower.Count);
                PointArray endPoints = new PointArray(edgesOfLower.Count);
                GetInCurveControlPoints(edgesOfLower, shapeOfLower.Normal, edges2, shapeOfUpper.Normal, startPoints, endPoints, c1, c2);
                if (startPoints.Count > 0)
                {
                    mesh.AddVertex(startPoints);
                }
                bezier = new Math.Bezier();
                for (int index1 = 1; index1 < 12; ++index1)
                {
                    for (int index2 = 0; index2 < edgesOfLower.Count; ++index2)
                    {
                        bezier.S = startPoints[index2];
                        bezier.E = endPoints[index2];
                        bezier.C1 = c1[index2];
                        bezier.C2 = c2[index2];
                        PointF pointF = (PointF)bezier.Lerp(index1 / 12.0);
                        mesh.AddVertex(pointF);
                    }
                }
                if (endPoints.Count > 0)
                {
                    mesh.AddVertex(endPoints);
                }
                mesh.AddVertex(edges2);
            }
            else if (solidType == SolidTypeFlag.Corner)
            {
                mesh.AddVertex(edgesOfLower);
                Math.Line line = new Math.Line();
                for (int index = 0; index < edgesOfLower.Count; ++index)
                {
                    Math.Point endPoint1 = edges2[index] + shapeOfUpper.Normal;
                    Math.Point endPoint2 = edges2[index];
                    Math.Point endPoint3 = edgesOfLower[index] + shapeOfLower.Normal;
                    if (!Math.Line.GetCrossPoint(edgesOfLower[index], endPoint3, endPoint2, endPoint1, ref line))
                    {
                        Math.Point lowerPoint = edgesOfLower[index];
                        line.S = lowerPoint;
                        Math.Point endPoint = edges2[index];
                        line.E = endPoint;
                    }
                    PointF pointF = (PointF)line.Middle;
                    mesh.AddVertex(pointF);
                }
                mesh.AddVertex(edges2);
            }
            else
            {
                mesh.AddVertex(edgesOfLower);
                mesh.AddVertex(edges2);
            }
            if (straightOfUpper > 0.0)
            {
                mesh.AddVertex(edgesOfUpper);
            }
            // loopCount is the number of gaps between rings. A Curve solid with both straight runs
            // has 15 rings: base, shifted lower, 11 Bezier, shifted upper and full upper. With
            // 4-point rings that is 60 vertices and 14 loop faces.
            int edgeCount = edgesOfLower.Count;
            int loopCount = mesh.Vertexs.Count / edgesOfLower.Count - 1;
            if (0 < loopCount)
            {
                // The do-while runs exactly loopCount times, and each face joins the ring at i0 to
                // the next one. Indices are cast to short, so the vertex count must stay within
                // the short range.
                short circleCount = (short)edgeCount;
                int startIndex = 0;
                int remaining = loopCount;
                do
                {
                    short i0 = (short)startIndex;
                    mesh.AddLoopFace(i0, (short)(i0 + edgeCount), circleCount);
                    startIndex += edgeCount;
                    --remaining;
                }
                while ((uint)remaining > 0U);
            }
            // The two centers go after all ring points. The lower cap fans from the second-last
            // vertex over the first ring, and the upper cap fans from the last vertex over the
            // last ring, which starts at Count - 2 - edgeCount. For two 4-point rings the centers
            // are 8 and 9, and the upper ring starts at 4.
            PointF pointF1 = (PointF)shapeOfLower.Center;
            mesh.AddVertex(pointF1);
            PointF pointF2 = (PointF)shapeOfUpper.Center;
            mesh.AddVertex(pointF2);
            short faceCount = (short)edgeCount;
            mesh.AddCircleFace((short)(mesh.Vertexs.Count - 2), (short)0, faceCount, true);
            int upperStartIndex = mesh.Vertexs.Count + (-2 - edgeCount);
            mesh.AddCircleFace((short)(mesh.Vertexs.Count - 1), (short)upperStartIndex, faceCount, false);
            return mesh;
        }

        /// <summary>
        /// Builds the same ring sequence as CreateMesh, but without caps, gap or a DivideSetting.
        /// It marks the end edges of the first and last loop faces with flags based on whether each
        /// cap is shown and which way it faces.
        /// </summary>
        public static Math.Mesh CreateMeshSideFace(Math.Rectangle shapeOfLower, Math.Rectangle shapeOfUpper, double roundOfLower, double roundOfUpper, double straightOfLower, double straightOfUpper, bool hideShapeOfLower, bool hideShapeOfUpper, SolidTypeFlag solidType)
        {
            Math.Mesh mesh = new Math.Mesh();
            if (roundOfLower < 0.0)
            {
                roundOfLower = 0.0;
            }
            if (roundOfUpper < 0.0)
            {
                roundOfUpper = 0.0;
            }
            double maxRound;
            if (roundOfLower > roundOfUpper)
            {
                maxRound = roundOfLower;
            }
            else
            {
                maxRound = roundOfUpper;
            }
            int divCount = 0;
            if (maxRound > 0.0)
            {
                // Uses the GetDivideCount overload without a DivideSetting, as do the drawing,
                // hidden-line hatch and explode paths that build their cap rings alongside this
                // mesh.
                divCount = Calc.GetDivideCount(90.0, maxRound);
            }
            PointArray edgesOfLower = GetEdges(shapeOfLower, roundOfLower, divCount);
            PointArray edgesOfUpper = GetEdges(shapeOfUpper, roundOfUpper, divCount);
            if (straightOfLower > 0.0)
            {
                mesh.AddVertex(edgesOfLower);
                Math.Point point2 = shapeOfLower.Normal * straightOfLower;
                edgesOfLower.Move(point2);
            }
            PointArray edges = edgesOfUpper;
            if (straightOfUpper > 0.0)
            {
                edges = edgesOfUpper.Clone();
                Math.Point point2 = shapeOfUpper.Normal * -straightOfUpper;
                edges.Move(point2);
            }
            Math.Bezier bezier;
            if (solidType == SolidTypeFlag.Curve)
            {
                mesh.AddVertex(edgesOfLower);
                PointArray c1 = new PointArray(edgesOfLower.Count);
                PointArray c2 = new PointArray(edgesOfLower.Count);
                GetCurveControlPoints(edgesOfLower, shapeOfLower.Normal, edges, shapeOfUpper.Normal, c1, c2);
                bezier = new Math.Bezier();
                for (int index1 = 1; index1 < 12; ++index1)
                {
                    for (int index2 = 0; index2 < edgesOfLower.Count; ++index2)
                    {
                        bezier.S = edgesOfLower[index2];
                        bezier.E = edges[index2];
                        bezier.C1 = c1[index2];
                        bezier.C2 = c2[index2];
                        PointF pointF = (PointF)bezier.Lerp(index1 / 12.0);
                        mesh.AddVertex(pointF);
                    }
                }
                mesh.AddVertex(edges);
            }
            else if (solidType == SolidTypeFlag.InCurve)
            {
                mesh.AddVertex(edgesOfLower);
                PointArray c1 = new PointArray(edgesOfLower.Count);
                PointArray c2 = new PointArray(edgesOfLower.Count);
                PointArray startPoints = new PointArray(edgesOfLower.Count);
                PointArray endPoints = new PointArray(edgesOfLower.Count);
                GetInCurveControlPoints(edgesOfLower, shapeOfLower.Normal, edges, shapeOfUpper.Normal, startPoints, endPoints, c1, c2);
                if (startPoints.Count > 0)
                {
                    mesh.AddVertex(startPoints);
                }
                bezier = new Math.Bezier();
                for (int index1 = 1; index1 < 12; ++index1)
                {
                    for (int index2 = 0; index2 < edgesOfLower.Count; ++index2)
                    {
                        bezier.S = startPoints[index2];
                        bezier.E = endPoints[index2];
                        bezier.C1 = c1[index2];
                        bezier.C2 = c2[index2];
                        PointF pointF = (PointF)bezier.Lerp(index1 / 12.0);
                        mesh.AddVertex(pointF);
                    }
                }
                if (endPoints.Count > 0)
                {
                    mesh.AddVertex(endPoints);
                }
                mesh.AddVertex(edges);
            }
            else if (solidType == SolidTypeFlag.Corner)
            {
                mesh.AddVertex(edgesOfLower);
                Math.Line line = new Math.Line();
                for (int index = 0; index < edgesOfLower.Count; ++index)
                {
                    Math.Point endPoint1 = edges[index] + shapeOfUpper.Normal;
                    Math.Point endPoint2 = edges[index];
                    Math.Point endPoint3 = edgesOfLower[index] + shapeOfLower.Normal;
                    if (!Math.Line.GetCrossPoint(edgesOfLower[index], endPoint3, endPoint2, endPoint1, ref line))
                    {
                        Math.Point lowerPoint = edgesOfLower[index];
                        line.S = lowerPoint;
                        Math.Point endPoint = edges[index];
                        line.E = endPoint;
                    }
                    PointF pointF = (PointF)line.Middle;
                    mesh.AddVertex(pointF);
                }
                mesh.AddVertex(edges);
            }
            else
            {
                mesh.AddVertex(edgesOfLower);
                mesh.AddVertex(edges);
            }
            if (straightOfUpper > 0.0)
            {
                mesh.AddVertex(edgesOfUpper);
            }
            int edgeCount = edgesOfLower.Count;
            int loopCount = mesh.Vertexs.Count / edgesOfLower.Count - 1;
            if (0 < loopCount)
            {
                // lastIndex is the face touching the last ring. With a single loop face, the first
                // and last face are the same, so both flags land on it.
                int lastIndex = loopCount - 1;
                short circleCount = (short)edgeCount;
                for (int index = 0; index < loopCount; ++index)
                {
                    Math.Mesh.FaceEdgeFlags faceEdgeFlags1 = (Math.Mesh.FaceEdgeFlags)0;
                    Math.Mesh.FaceEdgeFlags faceEdgeFlags2 = (Math.Mesh.FaceEdgeFlags)0;
                    // A shown lower cap gives 256 when its normal has Z at or below -0.001, the
                    // same test AddDrawItemToByMesh uses to draw its outline, and 1 otherwise. A
                    // hidden cap leaves the flag at 0. The upper cap follows the same rule with Z
                    // at or above 0.001.
                    if (index == 0 && !hideShapeOfLower)
                    {
                        if (shapeOfLower.Normal.Z <= -0.001)
                        {
                            faceEdgeFlags1 = (Math.Mesh.FaceEdgeFlags)256;
                        }
                        else
                        {
                            faceEdgeFlags1 = (Math.Mesh.FaceEdgeFlags)1;
                        }
                    }
                    if (index == lastIndex && !hideShapeOfUpper)
                    {
                        if (shapeOfUpper.Normal.Z >= 0.001)
                        {
                            faceEdgeFlags2 = (Math.Mesh.FaceEdgeFlags)256;
                        }
                        else
                        {
                            faceEdgeFlags2 = (Math.Mesh.FaceEdgeFlags)1;
                        }
                    }
                    short i0 = (short)(index * edgeCount);
                    mesh.AddLoopFace(i0, (short)(i0 + edgeCount), circleCount, faceEdgeFlags1, faceEdgeFlags2);
                }
            }
            return mesh;
        }

        /// <summary>
        /// Samples the outline of shape into a closed ring. With divCount above 0, each of the four
        /// corner arcs from GetEdgeArc is split by Divide(divCount) and appended in corner order 0
        /// to 3. With 0, the ring is just the four corners from get_Edge. Two shapes sampled with
        /// the same divCount have rings that line up point for point.
        /// </summary>
        public static PointArray GetEdges(Math.Rectangle shape, double round, int divCount)
        {
            Math.Point point;
            PointArray pointArray;
            if (divCount > 0)
            {
                Math.Arc edgeArc1 = shape.GetEdgeArc(0, round);
                pointArray = edgeArc1.Divide(divCount);
                for (int index = 1; index < 4; ++index)
                {
                    Math.Arc edgeArc2 = shape.GetEdgeArc(index, round);
                    pointArray.Add(edgeArc2.Divide(divCount));
                }
            }
            else
            {
                pointArray = new PointArray();
                for (int index = 0; index < 4; ++index)
                {
                    point = shape.get_Edge(index);
                    pointArray.Add(point);
                }
            }
            return pointArray;
        }

        /// <summary>
        /// Creates a new solid and fills it through Copy, so the base state and every field
        /// declared here are carried over.
        /// </summary>
        public override Primitive Clone()
        {
            RoundedRectangleSolid roundedRectangleSolid = new RoundedRectangleSolid();
            roundedRectangleSolid.Copy(this);
            return roundedRectangleSolid;
        }

        /// <summary>
        /// Copies the base state, then this class's fields only when the source is a
        /// RoundedRectangleSolid; any other primitive leaves them unchanged.
        /// </summary>
        public override void Copy(Primitive sourcePrimitive)
        {
            base.Copy(sourcePrimitive);
            RoundedRectangleSolid roundedRectangleSolid = sourcePrimitive as RoundedRectangleSolid;
            if (roundedRectangleSolid != null)
            {
                this.PenColor = roundedRectangleSolid.PenColor;
                this.PenWidth = roundedRectangleSolid.PenWidth;
                this.PenPattern = roundedRectangleSolid.PenPattern;
                this.HatchStyle = roundedRectangleSolid.HatchStyle;
                this.HatchPitch = roundedRectangleSolid.HatchPitch;
                this.HatchWidth = roundedRectangleSolid.HatchWidth;
                this.CGColor = roundedRectangleSolid.CGColor;
                this.HideShapeOfLower = roundedRectangleSolid.HideShapeOfLower;
                this.HideShapeOfUpper = roundedRectangleSolid.HideShapeOfUpper;
                this.ShapeOfLower = roundedRectangleSolid.ShapeOfLower;
                this.ShapeOfUpper = roundedRectangleSolid.ShapeOfUpper;
                this.RoundOfLower = roundedRectangleSolid.RoundOfLower;
                this.RoundOfUpper = roundedRectangleSolid.RoundOfUpper;
                this.StraightOfLower = roundedRectangleSolid.StraightOfLower;
                this.StraightOfUpper = roundedRectangleSolid.StraightOfUpper;
                this.SolidType = roundedRectangleSolid.SolidType;
            }
        }

        /// <summary>
        /// Reads the fields under key-prefixed names. The lower rectangle uses the bare names
        /// Normal, Vector, Center, Width, Height and Round, while the upper ones add OfUpper. These
        /// stored names differ from the parameter names, where the lower radius is RoundOfLower.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            byte hideShapeBits = 0;
            reader.ReadInt16(key + "PenColor", ref this.PenColor);
            reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
            reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
            // When ReadUInt32 reports no CGColor, the color is taken from Application.Colors at
            // the PenColor index if that index is enabled. It is converted with ToArgb, and
            // otherwise set to 0.
            if (!reader.ReadUInt32(key + "CGColor", ref this.CGColor))
            {
                int colorIndex = (int)this.PenColor;
                if (Application.Colors.IsEnableIndex(colorIndex))
                {
                    int index = (int)this.PenColor;
                    this.CGColor = (uint)Application.Colors[index].Color.ToArgb();
                }
                else
                {
                    this.CGColor = 0U;
                }
            }
            // hideShapeBits starts at 0, so data without this entry shows both caps.
            reader.ReadByte(key + "HideShapeBits", ref hideShapeBits);
            reader.ReadVector(key + "Normal", ref this.ShapeOfLower.Normal);
            reader.ReadVector(key + "Vector", ref this.ShapeOfLower.Vector);
            reader.ReadPoint(key + "Center", ref this.ShapeOfLower.Center);
            reader.ReadDouble(key + "Width", ref this.ShapeOfLower.Width);
            reader.ReadDouble(key + "Height", ref this.ShapeOfLower.Height);
            reader.ReadDouble(key + "Round", ref this.RoundOfLower);
            reader.ReadVector(key + "NormalOfUpper", ref this.ShapeOfUpper.Normal);
            reader.ReadVector(key + "VectorOfUpper", ref this.ShapeOfUpper.Vector);
            reader.ReadPoint(key + "CenterOfUpper", ref this.ShapeOfUpper.Center);
            reader.ReadDouble(key + "WidthOfUpper", ref this.ShapeOfUpper.Width);
            reader.ReadDouble(key + "HeightOfUpper", ref this.ShapeOfUpper.Height);
            reader.ReadDouble(key + "RoundOfUpper", ref this.RoundOfUpper);
            reader.ReadDouble(key + "StraightOfLower", ref this.StraightOfLower);
            reader.ReadDouble(key + "StraightOfUpper", ref this.StraightOfUpper);
            reader.ReadEnum<RoundedRectangleSolid.SolidTypeFlag>(key + "SolidType", ref this.SolidType);
            // Bit 0 hides the lower cap and bit 1 the upper one, so a stored 3 hides both and 2
            // hides only the upper.
            bool hideLower = ((int)hideShapeBits & 1) != 0;
            this.HideShapeOfLower = hideLower;
            bool hideUpper = ((int)hideShapeBits & 2) >> 1 != 0;
            this.HideShapeOfUpper = hideUpper;
        }

        /// <summary>
        /// Writes the same names Read expects, with the same bit packing for the hide flags; hiding
        /// only the upper cap stores 2.
        /// </summary>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            byte hideShapeBits = 0;
            byte bits;
            if (!HideShapeOfLower)
            {
                bits = hideShapeBits;
            }
            else
            {
                bits = 1;
            }
            hideShapeBits = bits;
            if (HideShapeOfUpper)
            {
                hideShapeBits = (byte)(hideShapeBits | 2U);
            }
            double roundOfUpper;
            double roundOfLower;
            double straightOfUpper;
            double straightOfLower;
            double height;
            double width;
            uint cGColor;
            float hatchPitch;
            short penPattern;
            short hatchStyle;
            short hatchWidth;
            short penColor = (short)this.PenColor;
            writer.WriteInt16(key + "PenColor", penColor);
            short penWidth = (short)this.PenWidth;
            writer.WriteInt16(key + "PenWidth", penWidth);
            penPattern = (short)this.PenPattern;
            writer.WriteInt16(key + "PenPattern", penPattern);
            hatchStyle = (short)this.HatchStyle;
            writer.WriteInt16(key + "HatchStyle", hatchStyle);
            hatchPitch = (float)this.HatchPitch;
            writer.WriteSingle(key + "HatchPitch", hatchPitch);
            hatchWidth = (short)this.HatchWidth;
            writer.WriteInt16(key + "HatchWidth", hatchWidth);
            cGColor = (uint)this.CGColor;
            writer.WriteUInt32(key + "CGColor", cGColor);
            byte bitsToWrite = (byte)hideShapeBits;
            writer.WriteByte(key + "HideShapeBits", bitsToWrite);
            writer.WriteVector(key + "Normal", ShapeOfLower.Normal);
            writer.WriteVector(key + "Vector", ShapeOfLower.Vector);
            writer.WritePoint(key + "Center", ShapeOfLower.Center);
            width = (double)ShapeOfLower.Width;
            writer.WriteDouble(key + "Width", width);
            height = (double)ShapeOfLower.Height;
            writer.WriteDouble(key + "Height", height);
            roundOfLower = (double)this.RoundOfLower;
            writer.WriteDouble(key + "Round", roundOfLower);
            writer.WriteVector(key + "NormalOfUpper", ShapeOfUpper.Normal);
            writer.WriteVector(key + "VectorOfUpper", ShapeOfUpper.Vector);
            writer.WritePoint(key + "CenterOfUpper", ShapeOfUpper.Center);
            width = (double)ShapeOfUpper.Width;
            writer.WriteDouble(key + "WidthOfUpper", width);
            height = (double)ShapeOfUpper.Height;
            writer.WriteDouble(key + "HeightOfUpper", height);
            roundOfUpper = (double)this.RoundOfUpper;
            writer.WriteDouble(key + "RoundOfUpper", roundOfUpper);
            straightOfLower = (double)this.StraightOfLower;
            writer.WriteDouble(key + "StraightOfLower", straightOfLower);
            straightOfUpper = (double)this.StraightOfUpper;
            writer.WriteDouble(key + "StraightOfUpper", straightOfUpper);
            SolidTypeFlag solidType = (SolidTypeFlag)this.SolidType;
            writer.WriteEnum<SolidTypeFlag>(key + "SolidType", solidType);
        }

        /// <summary>
        /// Produces line, hatch and fill items for a drawing pass. The rectangles and lengths are
        /// copied and mapped to surface coordinates. One side-face mesh is shared by the outline,
        /// hatch and fill steps.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            Math.Mesh sideFaceMesh = null;
            Math.Rectangle shapeOfLower = this.ShapeOfLower;
            Math.Rectangle shapeOfUpper = this.ShapeOfUpper;
            double roundOfLower = this.RoundOfLower;
            double roundOfUpper = this.RoundOfUpper;
            double straightOfLower = (double)this.StraightOfLower;
            double straightOfUpper = (double)this.StraightOfUpper;
            // Radii and straight lengths are multiplied by TransformScale only; unlike the
            // rectangles, they do not take the matrix.
            if (drawingSurface != null)
            {
                shapeOfLower *= drawingSurface.TransformMatrix;
                shapeOfLower *= drawingSurface.TransformScale;
                shapeOfUpper *= drawingSurface.TransformMatrix;
                shapeOfUpper *= drawingSurface.TransformScale;
                roundOfLower = (double)drawingSurface.TransformScale * roundOfLower;
                roundOfUpper = (double)drawingSurface.TransformScale * roundOfUpper;
                straightOfLower = (double)drawingSurface.TransformScale * straightOfLower;
                straightOfUpper = (double)drawingSurface.TransformScale * straightOfUpper;
            }
            GdiItem showItem = (GdiItem)null;
            GdiItem gdiItem = (GdiItem)null;
            // A visible item is made unless the show part is suppressed. After the entity has
            // finished hidden-line work, it is still made when this primitive opts out of hidden
            // lines or its show part is hidden. Its Hide flag follows HideShowPart.
            if (!this.NoneShowPart && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart))
            {
                showItem = new GdiItem();
                showItem.Hide = this.HideShowPart;
                showItem.PenColor = this.PenColor;
                showItem.PenWidth = this.PenWidth;
                showItem.PenPattern = this.PenPattern;
            }
            // The hidden-line item is always marked hidden and uses the same pen as the visible
            // one.
            if (!this.NoneHidePart)
            {
                gdiItem = new GdiItem();
                gdiItem.Hide = true;
                gdiItem.PenColor = this.PenColor;
                gdiItem.PenWidth = this.PenWidth;
                gdiItem.PenPattern = this.PenPattern;
            }
            // Outlines are emitted only if at least one item exists, and each item is handed to
            // the entity after it has been filled.
            if (showItem != null || gdiItem != null)
            {
                this.AddDrawItemToByMesh(showItem, gdiItem, shapeOfLower, shapeOfUpper, roundOfLower, roundOfUpper, straightOfLower, straightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper, this.SolidType, ref sideFaceMesh);
                if (showItem != null)
                {
                    drawEntity.AddGdiItem(showItem);
                }
                if (gdiItem != null)
                {
                    drawEntity.AddGdiItem(gdiItem);
                }
            }
            // The division count comes from the scaled radii without raising negatives to 0. It
            // uses the same GetDivideCount overload as CreateMeshSideFace.
            double maxRound;
            if (roundOfLower > roundOfUpper)
            {
                maxRound = roundOfLower;
            }
            else
            {
                maxRound = roundOfUpper;
            }
            int divCount = 0;
            if (maxRound > 0.0)
            {
                divCount = Calc.GetDivideCount(90.0, maxRound);
            }
            PointArray edgesOfLower = (PointArray)null;
            PointArray edges = (PointArray)null;
            // Hatching follows the same visibility rule as the visible outline item. It also needs
            // a non-zero HatchStyle and a style from Application.HatchStyles. The hatch pen width
            // comes from GetDrawingHatchPenWidth.
            if (!this.NoneShowPart && 0 != (int)this.HatchStyle && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart))
            {
                GdiItem gdiItem1 = new GdiItem();
                gdiItem1.Hide = this.HideShowPart;
                gdiItem1.PenColor = this.PenColor;
                float hatchPitch = this.HatchPitch;
                short hatchStyle = this.HatchStyle;
                HatchStyle hatchStyle1 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                if (hatchStyle1 != null)
                {
                    gdiItem1.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle1, this.HatchWidth);
                    gdiItem1.PenPattern = (short)1;
                    if (!this.HideShapeOfLower && shapeOfLower.Normal.Z <= -0.001)
                    {
                        // The lower ring is reversed before use, matching the backward order
                        // AddShadingItemsToShadingEntity uses for the lower cap. The reversed ring
                        // is kept and reused by the fill below.
                        if (edgesOfLower == null)
                        {
                            edgesOfLower = GetEdges(shapeOfLower, roundOfLower, divCount);
                            edgesOfLower.Reverse();
                        }
                        gdiItem1.AddHatch(edgesOfLower, hatchStyle1);
                    }
                    if (!this.HideShapeOfUpper && shapeOfUpper.Normal.Z >= 0.001)
                    {
                        if (edges == null)
                        {
                            edges = GetEdges(shapeOfUpper, roundOfUpper, divCount);
                        }
                        gdiItem1.AddHatch(edges, hatchStyle1);
                    }
                    // The side mesh is built here only if the outline step did not already build
                    // it.
                    if (sideFaceMesh == null)
                    {
                        sideFaceMesh = CreateMeshSideFace(shapeOfLower, shapeOfUpper, roundOfLower, roundOfUpper, straightOfLower, straightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper, this.SolidType);
                    }
                    gdiItem1.AddHatch(sideFaceMesh, hatchStyle1);
                    drawEntity.AddGdiItem(gdiItem1);
                }
            }
            // Fill is skipped when the primitive has painting off or the entity suppresses paint.
            if (!this.ShowPaint || drawEntity.NonePaint)
            {
                return;
            }
            // One fill item gathers both visible caps and the side mesh, with PenColor as its
            // color.
            FillItem fillItem = new FillItem();
            fillItem.PenColor = this.PenColor;
            fillItem.Alpha = this.AlphaPaint;
            fillItem.Always = this.AlwaysPaint;
            if (!this.HideShapeOfLower && shapeOfLower.Normal.Z <= -0.001)
            {
                if (edgesOfLower == null)
                {
                    edgesOfLower = GetEdges(shapeOfLower, roundOfLower, divCount);
                    edgesOfLower.Reverse();
                }
                fillItem.AddPolyline(edgesOfLower);
            }
            if (!this.HideShapeOfUpper && shapeOfUpper.Normal.Z >= 0.001)
            {
                if (edges == null)
                {
                    edges = GetEdges(shapeOfUpper, roundOfUpper, divCount);
                }
                fillItem.AddPolyline(edges);
            }
            if (sideFaceMesh == null)
            {
                sideFaceMesh = CreateMeshSideFace(shapeOfLower, shapeOfUpper, roundOfLower, roundOfUpper, straightOfLower, straightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper, this.SolidType);
            }
            fillItem.AddMesh(sideFaceMesh);
            drawEntity.AddFillItem(fillItem);
        }

        /// <summary>
        /// Prepares one HiddenEntityItem holding the visible outline and hatch lines plus the
        /// closed mesh that hides other geometry. Each part is added to the lists its flags allow.
        /// Geometry is mapped to surface coordinates as in AddDrawItemsToDrawEntity.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            Math.Rectangle shapeOfLower = this.ShapeOfLower;
            Math.Rectangle shapeOfUpper = this.ShapeOfUpper;
            double roundOfLower = this.RoundOfLower;
            double roundOfUpper = this.RoundOfUpper;
            double straightOfLower = (double)this.StraightOfLower;
            double straightOfUpper = (double)this.StraightOfUpper;
            if (drawingSurface != null)
            {
                shapeOfLower *= drawingSurface.TransformMatrix;
                shapeOfLower *= drawingSurface.TransformScale;
                shapeOfUpper *= drawingSurface.TransformMatrix;
                shapeOfUpper *= drawingSurface.TransformScale;
                roundOfLower = (double)drawingSurface.TransformScale * roundOfLower;
                roundOfUpper = (double)drawingSurface.TransformScale * roundOfUpper;
                straightOfLower = (double)drawingSurface.TransformScale * straightOfLower;
                straightOfUpper = (double)drawingSurface.TransformScale * straightOfUpper;
            }
            HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();
            // HiddenLineInEntity is true unless HL_NotHiddenInEntity is set.
            int inEntity = !this.HL_NotHiddenInEntity ? 1 : 0;
            hiddenEntityItem.HiddenLineInEntity = inEntity != 0;
            hiddenEntityItem.HiddenLineInItem = true;
            hiddenEntityItem.Insulation = this.InsulationMesh;
            hiddenEntityItem.CrossLinePenColor = this.PenColor;
            hiddenEntityItem.CrossLinePenWidth = this.PenWidth;
            hiddenEntityItem.CrossLinePenPattern = this.PenPattern;
            Math.Mesh sideFaceMesh = (Math.Mesh)null;
            // Lines are supplied only while hidden-line work is still pending and the show part is
            // present and not hidden. Hatch lines go in a second HiddenLine with the hatch pen.
            if (!this.NoneShowPart && !this.HideShowPart && !this.HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
            {
                HiddenLine hiddenLine1 = new HiddenLine();
                hiddenLine1.PenColor = this.PenColor;
                hiddenLine1.PenWidth = this.PenWidth;
                hiddenLine1.PenPattern = this.PenPattern;
                this.AddDrawItemToByMesh((IAddDrawItem)hiddenLine1, (IAddDrawItem)null, shapeOfLower, shapeOfUpper, roundOfLower, roundOfUpper, straightOfLower, straightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper, this.SolidType, ref sideFaceMesh);
                hiddenEntityItem.HiddenLineInItem = true;
                hiddenEntityItem.HiddenLines.Add(hiddenLine1);
                if (0 != (int)this.HatchStyle)
                {
                    float hatchPitch = this.HatchPitch;
                    short hatchStyle = this.HatchStyle;
                    HatchStyle hatchStyle1 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                    if (hatchStyle1 != null)
                    {
                        HiddenLine hiddenLine2 = new HiddenLine();
                        hiddenLine2.PenColor = this.PenColor;
                        hiddenLine2.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle1, this.HatchWidth);
                        hiddenLine2.PenPattern = (short)1;
                        double maxRound;
                        if (roundOfLower > roundOfUpper)
                        {
                            maxRound = roundOfLower;
                        }
                        else
                        {
                            maxRound = roundOfUpper;
                        }
                        int divCount = 0;
                        if (maxRound > 0.0)
                        {
                            divCount = Calc.GetDivideCount(90.0, maxRound);
                        }
                        if (!this.HideShapeOfLower && shapeOfLower.Normal.Z <= -0.001)
                        {
                            PointArray edgesOfLower = GetEdges(shapeOfLower, roundOfLower, divCount);
                            edgesOfLower.Reverse();
                            hiddenLine2.AddHatch(edgesOfLower, hatchStyle1);
                        }
                        if (!this.HideShapeOfUpper && shapeOfUpper.Normal.Z >= 0.001)
                        {
                            PointArray edges = GetEdges(shapeOfUpper, roundOfUpper, divCount);
                            hiddenLine2.AddHatch(edges, hatchStyle1);
                        }
                        if (sideFaceMesh == null)
                        {
                            sideFaceMesh = CreateMeshSideFace(shapeOfLower, shapeOfUpper, roundOfLower, roundOfUpper, straightOfLower, straightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper, this.SolidType);
                        }
                        hiddenLine2.AddHatch(sideFaceMesh, hatchStyle1);
                        hiddenEntityItem.HiddenLines.Add(hiddenLine2);
                    }
                }
            }
            RoundedRectangleSolid.SolidTypeFlag solidType = (RoundedRectangleSolid.SolidTypeFlag)this.SolidType;
            // The occluding mesh is the full closed solid with caps, built with
            // Calc.DefaultDivideSetting. Back faces are removed and unused vertices purged. The
            // same mesh instance is added to every list whose flag is clear.
            Math.Mesh mesh1 = CreateMesh(Calc.DefaultDivideSetting, shapeOfLower, shapeOfUpper, roundOfLower, roundOfUpper, straightOfLower, straightOfUpper, solidType, 0.0);
            mesh1.DeleteBackFace();
            mesh1.PurgeVertex();
            if (!this.HL_NoneHideMesh)
            {
                hiddenEntityItem.HideMeshes.Add(mesh1);
                // A second, larger mesh grown by the entity's Gap is added only when the gap is
                // above 0 and both HL_NoneHideMesh and HL_NoneGapHideMesh are clear.
                if (!this.HL_NoneGapHideMesh)
                {
                    float gap = hiddenEntity.Gap;
                    if ((double)gap > 0.0)
                    {
                        RoundedRectangleSolid.SolidTypeFlag solidType2 = (RoundedRectangleSolid.SolidTypeFlag)this.SolidType;
                        Math.Mesh mesh2 = CreateMesh(Calc.DefaultDivideSetting, shapeOfLower, shapeOfUpper, roundOfLower, roundOfUpper, straightOfLower, straightOfUpper, solidType2, (double)gap);
                        mesh2.DeleteBackFace();
                        mesh2.PurgeVertex();
                        hiddenEntityItem.GapHideMeshes.Add(mesh2);
                    }
                }
            }
            if (!this.HL_NoneCrossLineMesh)
            {
                hiddenEntityItem.CrossLineMeshes.Add(mesh1);
            }
            if (!this.HL_NoneHideMeshInEntity)
            {
                hiddenEntityItem.HideMeshesInEntity.Add(mesh1);
            }
            if (!this.HL_NoneCrossLineMeshInEntity)
            {
                hiddenEntityItem.CrossLineMeshesInEntity.Add(mesh1);
            }
            hiddenEntity.Add(hiddenEntityItem);
        }

        /// <summary>
        /// Builds one ShadingItem of triangles: a fan for each visible cap, then the same ring
        /// sequence as CreateMesh for the sides. It works on the untransformed fields and samples
        /// with Application.ShadingSettings.DivideSetting.
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            if (this.NoneShowPart || this.HideShowPart)
            {
                return;
            }
            ShadingItem shadingItem = new ShadingItem();
            shadingItem.Color = this.CGColor;
            shadingItem.AlphaType = this.ShadingAlphaType;
            // Measure-point data is attached only for a right prism. That means Straight type,
            // near-equal normals and vectors, exactly equal widths and heights, and the upper
            // center lying from the lower center along the lower normal. Its Depth is the
            // center-to-center distance.
            if (this.SolidType == 0 && this.ShapeOfLower.Normal.IsNear(this.ShapeOfUpper.Normal) && (this.ShapeOfLower.Vector.IsNear(this.ShapeOfUpper.Vector) && this.ShapeOfLower.Width == this.ShapeOfUpper.Width) && this.ShapeOfLower.Height == this.ShapeOfUpper.Height)
            {
                Math.Point sub = this.ShapeOfUpper.Center - this.ShapeOfLower.Center;
                Math.Point point1 = sub.UnitVector();
                if (this.ShapeOfLower.Normal.IsNear(point1))
                {
                    ShadingMeasurePointInfo measurePointInfo = new ShadingMeasurePointInfo();
                    shadingItem.MeasurePointInfo = measurePointInfo;
                    measurePointInfo.Rectangle = this.ShapeOfLower;
                    shadingItem.MeasurePointInfo.Depth = this.ShapeOfLower.Center.Distance(this.ShapeOfUpper.Center);
                }
            }
            double round1 = this.RoundOfLower;
            double round2 = this.RoundOfUpper;
            if (round1 < 0.0)
            {
                round1 = 0.0;
            }
            if (round2 < 0.0)
            {
                round2 = 0.0;
            }
            double maxRound;
            if (round1 > round2)
            {
                maxRound = round1;
            }
            else
            {
                maxRound = round2;
            }
            int divCount = maxRound > 0.0 ? Calc.GetDivideCount(Application.ShadingSettings.DivideSetting, 90.0, maxRound) : 0;
            PointArray edges1 = GetEdges(this.ShapeOfLower, round1, divCount);
            PointArray edges2 = GetEdges(this.ShapeOfUpper, round2, divCount);
            // The lower cap uses the reversed normal and walks the lower ring backward from its
            // last point, so its fan turns the opposite way from the upper cap's. The first vertex
            // added is the center, and the ring starts right after it.
            if (!this.HideShapeOfLower)
            {
                Math.Point normalVertex = this.ShapeOfLower.Normal;
                normalVertex.Reverse();
                int vertexCount = shadingItem.VertexCount;
                shadingItem.AddVertex(this.ShapeOfLower.Center, normalVertex);
                for (int index = edges1.Count - 1; index >= 0; --index)
                {
                    Math.Point vertex = edges1[index];
                    shadingItem.AddVertex(vertex, normalVertex);
                }
                int startIndex = vertexCount + 1;
                shadingItem.AddTriangleCircle((short)vertexCount, (short)startIndex, (short)edges1.Count);
                // Edge line loops are added for a cap only when the settings ask for them for this
                // entity's material type.
                if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                {
                    shadingItem.AddLineLoop((short)startIndex, (short)edges1.Count);
                }
            }
            if (!this.HideShapeOfUpper)
            {
                int vertexCount = shadingItem.VertexCount;
                shadingItem.AddVertex(this.ShapeOfUpper.Center, this.ShapeOfUpper.Normal);
                shadingItem.AddVertex(edges2, this.ShapeOfUpper.Normal);
                int startIndex = vertexCount + 1;
                shadingItem.AddTriangleCircle((short)vertexCount, (short)startIndex, (short)edges2.Count);
                if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                {
                    shadingItem.AddLineLoop((short)startIndex, (short)edges2.Count);
                }
            }
            // vertexCount1 marks where the side rings begin. The caps are built from the unshifted
            // rings, so they have to be added before edges1 is moved below.
            int vertexCount1 = shadingItem.VertexCount;
            if (this.StraightOfLower > 0.0)
            {
                Math.Point normalVertex = Math.Point.Empty;
                shadingItem.AddVertex(edges1, normalVertex);
                Math.Point point1 = this.ShapeOfLower.Normal * this.StraightOfLower;
                // edges1 is moved in place after being added, so the next ring added from it is
                // the shifted one.
                edges1.Move(point1);
            }
            PointArray pointArray1 = edges2;
            if (this.StraightOfUpper > 0.0)
            {
                pointArray1 = edges2.Clone();
                Math.Point point1 = this.ShapeOfUpper.Normal * -this.StraightOfUpper;
                pointArray1.Move(point1);
            }
            // These branches mirror CreateMesh. Every side vertex gets Math.Point.Empty as its
            // normal, while cap vertices carry explicit normals.
            SolidTypeFlag solidType = this.SolidType;
            if (solidType == SolidTypeFlag.Curve)
            {
                Math.Point normalVertex = Math.Point.Empty;
                shadingItem.AddVertex(edges1, normalVertex);
                PointArray pointArray2 = new PointArray(edges1.Count);
                PointArray pointArray3 = new PointArray(edges1.Count);
                GetCurveControlPoints(edges1, this.ShapeOfLower.Normal, pointArray1, this.ShapeOfUpper.Normal, pointArray2, pointArray3);
                Math.Bezier bezier = new Math.Bezier();
                for (int index1 = 1; index1 < 12; ++index1)
                {
                    for (int index2 = 0; index2 < edges1.Count; ++index2)
                    {
                        Math.Point point1 = Math.Point.Empty;
                        bezier.S = edges1[index2];
                        bezier.E = pointArray1[index2];
                        bezier.C1 = pointArray2[index2];
                        bezier.C2 = pointArray3[index2];
                        Math.Point vertex = bezier.Lerp((double)index1 / 12.0);
                        shadingItem.AddVertex(vertex, point1);
                    }
                }
                Math.Point normalVertex1 = Math.Point.Empty;
                shadingItem.AddVertex(pointArray1, normalVertex1);
            }
            else if (solidType == SolidTypeFlag.Corner)
            {
                Math.Point normalVertex = Math.Point.Empty;
                shadingItem.AddVertex(edges1, normalVertex);
                Math.Line line = new Math.Line();
                for (int index = 0; index < edges1.Count; ++index)
                {
                    Math.Point point1 = pointArray1[index] + this.ShapeOfUpper.Normal;
                    Math.Point endPoint1 = pointArray1[index];
                    Math.Point point2 = edges1[index] + this.ShapeOfLower.Normal;
                    if (!Math.Line.GetCrossPoint(edges1[index], point2, endPoint1, point1, ref line))
                    {
                        Math.Point endPoint2 = edges1[index];
                        line.S = endPoint2;
                        Math.Point endPoint3 = pointArray1[index];
                        line.E = endPoint3;
                    }
                    Math.Point normalVertex1 = Math.Point.Empty;
                    Math.Point point3 = line.Middle;
                    shadingItem.AddVertex(point3, normalVertex1);
                }
                Math.Point normalVertex2 = Math.Point.Empty;
                shadingItem.AddVertex(pointArray1, normalVertex2);
            }
            else if (solidType == SolidTypeFlag.InCurve)
            {
                Math.Point normalVertex = Math.Point.Empty;
                shadingItem.AddVertex(edges1, normalVertex);
                PointArray pointArray2 = new PointArray(edges1.Count);
                PointArray pointArray3 = new PointArray(edges1.Count);
                PointArray pointArray4 = new PointArray(edges1.Count);
                PointArray pointArray5 = new PointArray(edges1.Count);
                GetInCurveControlPoints(edges1, this.ShapeOfLower.Normal, pointArray1, this.ShapeOfUpper.Normal, pointArray4, pointArray5, pointArray2, pointArray3);
                if (pointArray4.Count > 0)
                {
                    Math.Point normalVertex1 = Math.Point.Empty;
                    shadingItem.AddVertex(pointArray4, normalVertex1);
                }
                Math.Bezier bezier = new Math.Bezier();
                for (int index1 = 1; index1 < 12; ++index1)
                {
                    for (int index2 = 0; index2 < edges1.Count; ++index2)
                    {
                        Math.Point point1 = Math.Point.Empty;
                        bezier.S = pointArray4[index2];
                        bezier.E = pointArray5[index2];
                        bezier.C1 = pointArray2[index2];
                        bezier.C2 = pointArray3[index2];
                        Math.Point vertex = bezier.Lerp((double)index1 / 12.0);
                        shadingItem.AddVertex(vertex, point1);
                    }
                }
                if (pointArray5.Count > 0)
                {
                    Math.Point normalVertex1 = Math.Point.Empty;
                    shadingItem.AddVertex(pointArray5, normalVertex1);
                }
                Math.Point normalVertex2 = Math.Point.Empty;
                shadingItem.AddVertex(pointArray1, normalVertex2);
            }
            else
            {
                Math.Point normalVertex = Math.Point.Empty;
                shadingItem.AddVertex(edges1, normalVertex);
                Math.Point normalVertex1 = Math.Point.Empty;
                shadingItem.AddVertex(pointArray1, normalVertex1);
            }
            if (this.StraightOfUpper > 0.0)
            {
                Math.Point normalVertex = Math.Point.Empty;
                shadingItem.AddVertex(edges2, normalVertex);
            }
            // Triangle loops join each ring to the next while a full ring remains after loopStart.
            // With both caps, 4-point rings and a Straight profile, the sides start at 10 and the
            // item ends with 18 vertices. One loop then joins 10 to 14.
            int count = edges1.Count;
            int loopStart = vertexCount1;
            if (loopStart < shadingItem.VertexCount - count)
            {
                short circleCount = (short)count;
                do
                {
                    int vertexIndex = loopStart + count;
                    shadingItem.AddTriangleLoop((short)loopStart, (short)vertexIndex, circleCount);
                    loopStart = vertexIndex;
                }
                while (loopStart < shadingItem.VertexCount - count);
            }
            // Normals are recalculated only after every triangle exists, since the side vertices
            // were given empty normals.
            shadingItem.ReCalcNormal(true);
            shadingEntity.Add(shadingItem);
        }

        /// <summary>
        /// Converts the solid into 2D primitives from the untransformed fields. Outline, hatch and
        /// paint pieces are collected through PrimitiveCreator. Each piece is exploded again with
        /// the same settings and takes this solid's HL_NoneHiddenLine where lines are concerned.
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            Math.Mesh sideFaceMesh = null;
            PointArray edgesOfLower = null;
            PointArray edges = null;
            PrimitiveList re = new PrimitiveList();
            // A Contains3D result of 2 for the bounding box ends the call with an empty list.
            if (explode2DSettings.Range.Contains3D(this.GetBoundingBox()) == (Math.Rectangle.ContainsRes)2)
            {
                return re;
            }
            // Radii are not raised to 0 here, unlike in CreateMesh.
            double round1 = this.RoundOfLower;
            double round2 = this.RoundOfUpper;
            double maxRound;
            if (round1 > round2)
            {
                maxRound = round1;
            }
            else
            {
                maxRound = round2;
            }
            int divCount = 0;
            if (maxRound > 0.0)
            {
                divCount = Calc.GetDivideCount(90.0, maxRound);
            }
            // Lines are produced only when the show part is present and visible and the settings
            // are not paint-only. Finished hidden-line work also blocks them unless this solid
            // opts out of hidden lines.
            if (!this.NoneShowPart && !this.HideShowPart && (!explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine)))
            {
                PrimitiveCreator primitiveCreator = new PrimitiveCreator();
                primitiveCreator.PenColor = this.PenColor;
                primitiveCreator.PenWidth = this.PenWidth;
                primitiveCreator.PenPattern = this.PenPattern;
                Math.Rectangle shapeOfUpper = this.ShapeOfUpper;
                Math.Rectangle shapeOfLower = this.ShapeOfLower;
                this.AddDrawItemToByMesh((IAddDrawItem)primitiveCreator, (IAddDrawItem)null, shapeOfLower, shapeOfUpper, this.RoundOfLower, this.RoundOfUpper, (double)this.StraightOfLower, (double)this.StraightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper, this.SolidType, ref sideFaceMesh);
                foreach (Primitive primitive in primitiveCreator.List)
                {
                    primitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                    re.AddRange(primitive.Explode2D(explode2DSettings, (EnvelopeData)null));
                }
                if (0 != (int)this.HatchStyle)
                {
                    float hatchPitch = this.HatchPitch;
                    short hatchStyle = this.HatchStyle;
                    HatchStyle hatchStyle1 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                    if (hatchStyle1 != null)
                    {
                        PrimitiveCreator primitives = new PrimitiveCreator();
                        primitives.PenColor = this.PenColor;
                        primitives.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle1, this.HatchWidth);
                        primitives.PenPattern = (short)1;
                        if (!this.HideShapeOfLower && shapeOfLower.Normal.Z <= -0.001)
                        {
                            if (edgesOfLower == null)
                            {
                                edgesOfLower = GetEdges(shapeOfLower, round1, divCount);
                                edgesOfLower.Reverse();
                            }
                            primitives.AddHatch(edgesOfLower, hatchStyle1);
                        }
                        if (!this.HideShapeOfUpper && shapeOfUpper.Normal.Z >= 0.001)
                        {
                            if (edges == null)
                            {
                                edges = GetEdges(shapeOfUpper, round2, divCount);
                            }
                            primitives.AddHatch(edges, hatchStyle1);
                        }
                        if (sideFaceMesh == null)
                        {
                            sideFaceMesh = CreateMeshSideFace(shapeOfLower, shapeOfUpper, round1, round2, (double)this.StraightOfLower, (double)this.StraightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper, this.SolidType);
                        }
                        primitives.AddHatch(sideFaceMesh, hatchStyle1);
                        foreach (Primitive primitive in primitives.List)
                        {
                            primitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                            re.AddRange(primitive.Explode2D(explode2DSettings, (EnvelopeData)null));
                        }
                    }
                }
            }
            // Paint needs ShowPaint, and either settings that allow paint or AlwaysPaint on this
            // solid. It is skipped when the settings are paint-only while AlwaysPaint is set. The
            // lower ring is reused if the hatch step already built and reversed it.
            if (this.ShowPaint && (!explode2DSettings.NonePaint || this.AlwaysPaint) && (!explode2DSettings.PaintOnly || !this.AlwaysPaint))
            {
                PrimitiveCreator primitiveCreator = new PrimitiveCreator();
                primitiveCreator.PenColor = this.PenColor;
                primitiveCreator.AlphaPaint = this.AlphaPaint;
                primitiveCreator.AlwaysPaint = this.AlwaysPaint;
                Math.Rectangle shapeOfUpper = this.ShapeOfUpper;
                Math.Rectangle shapeOfLower = this.ShapeOfLower;
                if (!this.HideShapeOfLower && shapeOfLower.Normal.Z <= -0.001)
                {
                    if (edgesOfLower == null)
                    {
                        edgesOfLower = GetEdges(shapeOfLower, round1, divCount);
                        edgesOfLower.Reverse();
                    }
                    primitiveCreator.AddPaint(edgesOfLower);
                }
                if (!this.HideShapeOfUpper && shapeOfUpper.Normal.Z >= 0.001)
                {
                    if (edges == null)
                    {
                        edges = GetEdges(shapeOfUpper, round2, divCount);
                    }
                    primitiveCreator.AddPaint(edges);
                }
                if (sideFaceMesh == null)
                {
                    sideFaceMesh = CreateMeshSideFace(shapeOfLower, shapeOfUpper, round1, round2, (double)this.StraightOfLower, (double)this.StraightOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper, this.SolidType);
                }
                primitiveCreator.AddPaint(sideFaceMesh);
                foreach (Primitive primitive in primitiveCreator.List)
                    re.AddRange(primitive.Explode2D(explode2DSettings, (EnvelopeData)null));
            }
            return re;
        }

        /// <summary>
        /// Adds eight snap points. For each rectangle, they are its center offset by half the Width
        /// along Vector and by half the Height along YVector, in both directions.
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            Math.Point point5 =  default(Math.Point);
            Math.Point point6 = default(Math.Point);
            point5 = this.ShapeOfLower.Vector;
            point6 = this.ShapeOfLower.YVector;
            Math.Point sub3 = point5 * (this.ShapeOfLower.Width * 0.5);
            Math.Point point1 = this.ShapeOfLower.Center - sub3;
            searchPoints.AddPrimitivePoint(point1, drawingSurface);
            Math.Point add3 = point5 * (this.ShapeOfLower.Width * 0.5);
            Math.Point point2 = this.ShapeOfLower.Center + add3;
            searchPoints.AddPrimitivePoint(point2, drawingSurface);
            Math.Point sub4 = point6 * (this.ShapeOfLower.Height * 0.5);
            Math.Point point3 = this.ShapeOfLower.Center - sub4;
            searchPoints.AddPrimitivePoint(point3, drawingSurface);
            Math.Point add4 = point6 * (this.ShapeOfLower.Height * 0.5);
            Math.Point point4 = this.ShapeOfLower.Center + add4;
            searchPoints.AddPrimitivePoint(point4, drawingSurface);
            point5 = this.ShapeOfUpper.Vector;
            point6 = this.ShapeOfUpper.YVector;
            Math.Point sub5 = point5 * (this.ShapeOfUpper.Width * 0.5);
            Math.Point point7 = this.ShapeOfUpper.Center - sub5;
            searchPoints.AddPrimitivePoint(point7, drawingSurface);
            Math.Point add5 = point5 * (this.ShapeOfUpper.Width * 0.5);
            Math.Point point8 = this.ShapeOfUpper.Center + add5;
            searchPoints.AddPrimitivePoint(point8, drawingSurface);
            Math.Point sub6 = point6 * (this.ShapeOfUpper.Height * 0.5);
            Math.Point point9 = this.ShapeOfUpper.Center - sub6;
            searchPoints.AddPrimitivePoint(point9, drawingSurface);
            Math.Point add6 = point6 * (this.ShapeOfUpper.Height * 0.5);
            Math.Point point10 = this.ShapeOfUpper.Center + add6;
            searchPoints.AddPrimitivePoint(point10, drawingSurface);
        }

        /// <summary>
        /// Both rectangles move together; radii and straight lengths need no change.
        /// </summary>
        public override void Move(Math.Point vector)
        {
            this.ShapeOfLower.Move(vector);
            this.ShapeOfUpper.Move(vector);
        }

        /// <summary>
        /// Rotates both rectangles by the same matrix; lengths stay as they are.
        /// </summary>
        public override void Rotate(Matrix mat)
        {
            this.ShapeOfLower.Rotate(mat);
            this.ShapeOfUpper.Rotate(mat);
        }

        /// <summary>
        /// Scales the rectangles and multiplies radii and straight lengths by the same factor, so a
        /// factor of 2 turns radius 1.5 into 3.
        /// </summary>
        public override void Scale(double scale)
        {
            this.ShapeOfLower.Scale(scale);
            this.ShapeOfUpper.Scale(scale);
            this.RoundOfLower = this.RoundOfLower * scale;
            this.RoundOfUpper = this.RoundOfUpper * scale;
            this.StraightOfLower = this.StraightOfLower * scale;
            this.StraightOfUpper = this.StraightOfUpper * scale;
        }

        /// <summary>
        /// Mirrors both rectangles on the chosen axes; radii and straight lengths are unchanged.
        /// </summary>
        public override void Reverse(bool x, bool y, bool z)
        {
            this.ShapeOfLower.Reverse(x, y, z);
            this.ShapeOfUpper.Reverse(x, y, z);
        }

        /// <summary>
        /// Computes a box oriented to the lower rectangle. The eight corners are mapped with
        /// Matrix.ToPlane of the lower normal and vector. Each extent is the spread between the
        /// first and last entry of a list sorted on that local axis.
        /// </summary>
        public override Box GetBoundingBox()
        {
            Matrix matrix = Matrix.ToPlane(this.ShapeOfLower.Normal, this.ShapeOfLower.Vector);
            PointArray pointArray1 = new PointArray();
            PointArray pointArray2 = new PointArray();
            PointArray pointArray3 = new PointArray();
            for (int index = 0; index < 4; ++index)
            {
                Math.Point point = this.ShapeOfLower.get_Edge(index) * matrix;
                pointArray1.AddXSort(point);
                pointArray2.AddYSort(point);
                pointArray3.AddZSort(point);
                Math.Point endPoint2 = this.ShapeOfUpper.get_Edge(index) * matrix;
                pointArray1.AddXSort(endPoint2);
                pointArray2.AddYSort(endPoint2);
                pointArray3.AddZSort(endPoint2);
            }
            SolidTypeFlag solidType = this.SolidType;
            // For Corner, Curve and InCurve, the crossing of each corner pair's normal axes is
            // added to the Z list only. The depth can grow for a bulging profile, while width and
            // height stay set by the corners.
            if (solidType == SolidTypeFlag.Corner || solidType == SolidTypeFlag.Curve || solidType == SolidTypeFlag.InCurve)
            {
                Math.Line line = new Math.Line();
                for (int index = 0; index < 4; ++index)
                {
                    Math.Point endPoint1 = this.ShapeOfUpper.get_Edge(index) + this.ShapeOfUpper.Normal;
                    Math.Point endPoint2 = this.ShapeOfUpper.get_Edge(index);
                    Math.Point endPoint3 = this.ShapeOfLower.get_Edge(index) + this.ShapeOfLower.Normal;
                    if (Math.Line.GetCrossPoint(this.ShapeOfLower.get_Edge(index), endPoint3, endPoint2, endPoint1, ref line))
                    {
                        Math.Point add = line.S * matrix;
                        pointArray3.AddZSort(add);
                        Math.Point sub = line.E * matrix;
                        pointArray3.AddZSort(sub);
                    }
                }
            }
            // The center starts at lower corner 3 and moves along the normal to the smallest local
            // Z. Along Vector and YVector it moves by half the gap to the smallest value plus half
            // the gap to the largest, which lands it midway. With corner 3 at local X 0 and X from
            // -5 to 5, the shift is -2.5 + 2.5 = 0. In depth it stays at the lowest Z.
            Box box = default(Box);
            box.Normal = this.ShapeOfLower.Normal;
            box.Vector = this.ShapeOfLower.Vector;

            Math.Point point1 = pointArray1[0];
            Math.Point point2 = pointArray1[pointArray1.Count - 1];
            box.Width = System.Math.Abs(point1.X - point2.X);
            Math.Point point3 = pointArray2[0];
            Math.Point point4 = pointArray2[pointArray2.Count - 1];
            box.Height = System.Math.Abs(point3.Y - point4.Y);
            Math.Point point5 = pointArray3[0];
            Math.Point point6 = pointArray3[pointArray3.Count - 1];
            box.Depth = System.Math.Abs(point5.Z - point6.Z);
            Math.Point point7 = this.ShapeOfLower.get_Edge(3);
            box.Center = point7;
            Math.Point point8 = box.Center * matrix;
            Math.Point point9 = pointArray3[0];
            Math.Point point10 = this.ShapeOfLower.Normal * (point9.Z - point8.Z);
            box.Center.op_AdditionAssignment(point10);
            Math.Point point11 = pointArray1[0];
            Math.Point numeric1 = this.ShapeOfLower.Vector * ((point11.X - point8.X) * 0.5);
            box.Center.op_AdditionAssignment(numeric1);
            Math.Point point12 = pointArray1[pointArray1.Count - 1];
            Math.Point numeric2 = this.ShapeOfLower.Vector * ((point12.X - point8.X) * 0.5);
            box.Center.op_AdditionAssignment(numeric2);
            Math.Point point13 = pointArray2[0];
            Math.Point numeric3 = this.ShapeOfLower.YVector * ((point13.Y - point8.Y) * 0.5);
            box.Center.op_AdditionAssignment(numeric3);
            Math.Point point14 = pointArray2[pointArray2.Count - 1];
            Math.Point numeric4 = this.ShapeOfLower.YVector * ((point14.Y - point8.Y) * 0.5);
            box.Center.op_AdditionAssignment(numeric4);
            return box;
        }

        /// <summary>
        /// Publishes every stored field under targetName-prefixed names, then the derived Depth,
        /// OffsetOfXVector and OffsetOfYVector.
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
            parameter.SetValue<Math.Point>(targetName + "Center", this.ShapeOfLower.Center);
            parameter.SetValue<Math.Point>(targetName + "Normal", this.ShapeOfLower.Normal);
            parameter.SetValue<Math.Point>(targetName + "Vector", this.ShapeOfLower.Vector);
            double width1 = this.ShapeOfLower.Width;
            parameter.SetValue<double>(targetName + "Width", width1);
            double width2 = this.ShapeOfLower.Height;
            parameter.SetValue<double>(targetName + "Height", width2);
            parameter.SetValue<Math.Point>(targetName + "CenterOfUpper", this.ShapeOfUpper.Center);
            parameter.SetValue<Math.Point>(targetName + "NormalOfUpper", this.ShapeOfUpper.Normal);
            parameter.SetValue<Math.Point>(targetName + "VectorOfUpper", this.ShapeOfUpper.Vector);
            double width3 = this.ShapeOfUpper.Width;
            parameter.SetValue<double>(targetName + "WidthOfUpper", width3);
            double width4 = this.ShapeOfUpper.Height;
            parameter.SetValue<double>(targetName + "HeightOfUpper", width4);
            double width5 = this.RoundOfLower;
            parameter.SetValue<double>(targetName + "RoundOfLower", width5);
            double width6 = this.RoundOfUpper;
            parameter.SetValue<double>(targetName + "RoundOfUpper", width6);
            double width7 = this.StraightOfLower;
            parameter.SetValue<double>(targetName + "StraightOfLower", width7);
            double width8 = this.StraightOfUpper;
            parameter.SetValue<double>(targetName + "StraightOfUpper", width8);
            SolidTypeFlag solidType = this.SolidType;
            parameter.SetValue<RoundedRectangleSolid.SolidTypeFlag>(targetName + "SolidType", solidType);
            string str2 = "Depth";
            double depth = this.Depth;
            parameter.SetValue<double>(targetName + str2, depth);
            string str3 = "OffsetOfXVector";
            double width9 = this.OffsetOfXVector;
            parameter.SetValue<double>(targetName + str3, width9);
            string str4 = "OffsetOfYVector";
            double width10 = this.OffsetOfYVector;
            parameter.SetValue<double>(targetName + str4, width10);
        }

        /// <summary>
        /// Reads values back in an order that matters. Rectangles come first, then radii through
        /// the checked setters so the new widths and heights limit them, then the type. Depth and
        /// the two offsets come last; they move ShapeOfUpper.Center and so override the
        /// CenterOfUpper read earlier.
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
            parameter.GetValue(targetName + "CenterOfUpper", ref this.ShapeOfUpper.Center);
            parameter.GetValue(targetName + "NormalOfUpper", ref this.ShapeOfUpper.Normal);
            parameter.GetValue(targetName + "VectorOfUpper", ref this.ShapeOfUpper.Vector);
            parameter.GetValue(targetName + "WidthOfUpper", ref this.ShapeOfUpper.Width);
            parameter.GetValue(targetName + "HeightOfUpper", ref this.ShapeOfUpper.Height);
            double value = 0.0;
            if (parameter.GetValue(targetName + "RoundOfLower", ref value))
                this.RoundOfLowerOfChecked = value;
            if (parameter.GetValue(targetName + "RoundOfUpper", ref value))
                this.RoundOfUpperOfChecked = value;
            parameter.GetValue(targetName + "StraightOfLower", ref this.StraightOfLower);
            parameter.GetValue(targetName + "StraightOfUpper", ref this.StraightOfUpper);
            parameter.GetValue<SolidTypeFlag>(targetName + "SolidType", ref this.SolidType);
            // Depth and the offsets are applied only when GetValue returns true. Their setters
            // compare with the current derived value, so feeding back what GetParameter produced
            // leaves the upper center in place. With parallel normals, each setter keeps the other
            // two components of the upper center's position.
            if (parameter.GetValue(targetName + "Depth", ref value))
                this.Depth = value;
            if (parameter.GetValue(targetName + "OffsetOfXVector", ref value))
                this.OffsetOfXVector = value;

            if (!parameter.GetValue(targetName + "OffsetOfYVector", ref value))
                return;
            this.OffsetOfYVector = value;
        }

        /// <summary>
        /// Only the two rectangle centers are offered as parametric points.
        /// </summary>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            parameter.SetValue<Math.Point>(targetName + "Center", this.ShapeOfLower.Center);
            parameter.SetValue<Math.Point>(targetName + "CenterOfUpper", this.ShapeOfUpper.Center);
        }

        /// <summary>
        /// Finds which of the lower rectangle's Vector, YVector and Normal is nearest the requested
        /// axis, then publishes the values measured along it. X gives widths and the X offset, Y
        /// gives heights and the Y offset, XY gives the radii, and Z gives Depth and the straight
        /// lengths.
        /// </summary>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
            Math.Point[] vectors = new Math.Point[3]
            {
                this.ShapeOfLower.Vector,
                this.ShapeOfLower.YVector,
                this.ShapeOfLower.Normal
            };
            switch (this.GetNearAxis(axis, vectorBaseAxis, vectors))
            {
                case Primitive.ParameterAxis.X:
                    double width1 = this.ShapeOfLower.Width;
                    parameter.SetValue<double>(targetName + "Width", width1);
                    double width2 = this.ShapeOfUpper.Width;
                    parameter.SetValue<double>(targetName + "WidthOfUpper", width2);
                    string str1 = "OffsetOfXVector";
                    double width3 = this.OffsetOfXVector;
                    parameter.SetValue<double>(targetName + str1, width3);
                    break;
                case Primitive.ParameterAxis.Y:
                    double width4 = this.ShapeOfLower.Height;
                    parameter.SetValue<double>(targetName + "Height", width4);
                    double width5 = this.ShapeOfUpper.Height;
                    parameter.SetValue<double>(targetName + "HeightOfUpper", width5);
                    string str2 = "OffsetOfYVector";
                    double width6 = this.OffsetOfYVector;
                    parameter.SetValue<double>(targetName + str2, width6);
                    break;
                case Primitive.ParameterAxis.XY:
                    double width7 = this.RoundOfLower;
                    parameter.SetValue<double>(targetName + "RoundOfLower", width7);
                    double width8 = this.RoundOfUpper;
                    parameter.SetValue<double>(targetName + "RoundOfUpper", width8);
                    break;
                case Primitive.ParameterAxis.Z:
                    string str3 = "Depth";
                    double depth = this.Depth;
                    parameter.SetValue<double>(targetName + str3, depth);
                    double width9 = this.StraightOfLower;
                    parameter.SetValue<double>(targetName + "StraightOfLower", width9);
                    double width10 = this.StraightOfUpper;
                    parameter.SetValue<double>(targetName + "StraightOfUpper", width10);
                    break;
            }
        }

        /// <summary>
        /// These accessors read and write the style fields directly, with no range checks.
        /// </summary>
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
        /// Returns true as soon as any side of either rectangle, or the Depth, is under 0.1. A
        /// lower rectangle 0.05 wide gives true even if every other value is large.
        /// </summary>
        public override bool IsIfcSurfaceModelShape()
        {
            if (this.ShapeOfLower.Width >= 0.1 && this.ShapeOfLower.Height >= 0.1 && (this.ShapeOfUpper.Width >= 0.1 && this.ShapeOfUpper.Height >= 0.1) && this.Depth >= 0.1)
                return false;
            return true;
        }

        /// <summary>
        /// The lower rectangle's center is the reference point.
        /// </summary>
        public override Math.Point GetBasePoint()
        {
            return this.ShapeOfLower.Center;
        }

        /// <summary>
        /// Compares geometry only: both rectangles, radii and straight lengths within epsilon, and
        /// the SolidType exactly. Pen, hatch, color and hide flags are not compared, and any other
        /// primitive type gives false.
        /// </summary>
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            RoundedRectangleSolid roundedRectangleSolid = primitive as RoundedRectangleSolid;
            if (roundedRectangleSolid == null || !this.ShapeOfLower.IsNear(roundedRectangleSolid.ShapeOfLower, epsilon) || (!this.ShapeOfUpper.IsNear(roundedRectangleSolid.ShapeOfUpper, epsilon) || !Calc.IsNearValue(this.RoundOfLower, roundedRectangleSolid.RoundOfLower, epsilon)) || (!Calc.IsNearValue(this.RoundOfUpper, roundedRectangleSolid.RoundOfUpper, epsilon) || !Calc.IsNearValue(this.StraightOfLower, roundedRectangleSolid.StraightOfLower, epsilon) || !Calc.IsNearValue(this.StraightOfUpper, roundedRectangleSolid.StraightOfUpper, epsilon)))
                return false;
            if ((int)this.SolidType != (int)roundedRectangleSolid.SolidType)
                return false;
            return true;
        }
    }
}
