/*
 * Builds the named snap points and snap lines of a pillar as seen on one drawing surface, and
 * returns them in a new SearchPoints. The nine points of the lower face, the nine of the upper
 * face and CenterPoint are added for every pillar type. H and O pillars with a resist cover also
 * get cover corner points, pushed out by ResistCoverThickness; the upper ones are adjusted when
 * the steel's two cut angles differ. A Cylinder gets its two ellipse outlines and two ridge lines;
 * these are found by searching the divided lower ellipse against a direction taken from the
 * surface's view transform. Every other type gets edge lines from its corner properties, and H and
 * O types add more lines from the steel primitive's Edges and, when present, the cover mesh's
 * vertices.
 */
using System;
using System.Collections.Generic;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Shading;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Ellipse = ValleLia.Math.Ellipse;
using Mesh = ValleLia.Primitives.Mesh;

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// 柱図形を提供するクラスです。
    /// </summary>
#pragma warning disable CS0618, CA1724
    public partial class APillar : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyRadiusOfCircle, IModifyOnPlane, IModifyAngle, IRouteInfomation, IBaseFloorName, IBeamPenetrationAreaTarget
#pragma warning restore CS0618, CA1724
    {
        /// <summary>
        /// 指定された点リストへ点情報を設定します。
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // A new collection is built on each call from the pillar's current properties. Nothing
            // is cached, so the result reflects the pillar's geometry at the time of the call.
            SearchPoints result = new SearchPoints();

            // These eighteen points, nine for each face, are added before any type check, so a
            // Cylinder receives them as well.
            result.AddPoint("CenterPointOfLower", this.CenterPointOfLower, drawingSurface);
            result.AddPoint("RightTopPointOfLower", this.RightTopPointOfLower, drawingSurface);
            result.AddPoint("RightBottomPointOfLower", this.RightBottomPointOfLower, drawingSurface);
            result.AddPoint("LeftTopPointOfLower", this.LeftTopPointOfLower, drawingSurface);
            result.AddPoint("LeftBottomPointOfLower", this.LeftBottomPointOfLower, drawingSurface);
            result.AddPoint("RightPointOfLower", this.RightPointOfLower, drawingSurface);
            result.AddPoint("TopPointOfLower", this.TopPointOfLower, drawingSurface);
            result.AddPoint("LeftPointOfLower", this.LeftPointOfLower, drawingSurface);
            result.AddPoint("BottomPointOfLower", this.BottomPointOfLower, drawingSurface);
            result.AddPoint("CenterPointOfUpper", this.CenterPointOfUpper, drawingSurface);
            result.AddPoint("RightTopPointOfUpper", this.RightTopPointOfUpper, drawingSurface);
            result.AddPoint("RightBottomPointOfUpper", this.RightBottomPointOfUpper, drawingSurface);
            result.AddPoint("LeftTopPointOfUpper", this.LeftTopPointOfUpper, drawingSurface);
            result.AddPoint("LeftBottomPointOfUpper", this.LeftBottomPointOfUpper, drawingSurface);
            result.AddPoint("RightPointOfUpper", this.RightPointOfUpper, drawingSurface);
            result.AddPoint("TopPointOfUpper", this.TopPointOfUpper, drawingSurface);
            result.AddPoint("LeftPointOfUpper", this.LeftPointOfUpper, drawingSurface);
            result.AddPoint("BottomPointOfUpper", this.BottomPointOfUpper, drawingSurface);

            // Cover corner points are produced only for the two steel section types. Other types
            // skip this block entirely.
            if (this.Type == PillarType.HType || this.Type == PillarType.OType)
            {
                // The cover is used only when IsResistCover is set and the indexer returns false
                // for this surface's ViewportID. The same test guards the cover lines further
                // down.
                if (this.IsResistCover && !this[drawingSurface.ViewportID])
                {
                    // Each lower corner is pushed outward by the cover thickness along Vector and
                    // YVector, with signs picked per corner. For example, with thickness 50,
                    // Vector (1,0,0), YVector (0,1,0) and RightTopPointOfLower (100,100,0), the
                    // cover corner is (150,150,0). The lower corners never take the cut angles
                    // into account.
                    Point cover_x = this.Vector * this.ResistCoverThickness;
                    Point cover_y = this.YVector * this.ResistCoverThickness;
                    result.AddPoint("CoverRightTopPointOfLower", this.RightTopPointOfLower + cover_x + cover_y, drawingSurface);
                    result.AddPoint("CoverLeftTopPointOfLower", this.LeftTopPointOfLower - cover_x + cover_y, drawingSurface);
                    result.AddPoint("CoverLeftBottomPointOfLower", this.LeftBottomPointOfLower - cover_x - cover_y, drawingSurface);
                    result.AddPoint("CoverRightBottomPointOfLower", this.RightBottomPointOfLower + cover_x - cover_y, drawingSurface);

                    // The upper cover corners need the steel primitive's cut angles. They are
                    // added only when GetPrimitives returns at least one primitive, even though
                    // the lower cover corners were already added regardless.
                    List<Primitive> primitives_c = this.GetPrimitives(drawingSurface);
                    if (primitives_c.Count > 0)
                    {
                        double lower_angle, upper_angle;
                        // The first primitive is read as the steel section that matches the pillar
                        // type. The same two cut-angle properties are then taken from it.
                        if (this.Type == PillarType.HType)
                        {
                            var steel_h = primitives_c[0] as SteelOfHType;
                            lower_angle = steel_h.CutAngleOfLower;
                            upper_angle = steel_h.CutAngleOfUpper;
                        }
                        else
                        {
                            var steel_o = primitives_c[0] as SteelOfOType;
                            lower_angle = steel_o.CutAngleOfLower;
                            upper_angle = steel_o.CutAngleOfUpper;
                        }

                        // These defaults equal cover_x and cover_y. They are kept when the two cut
                        // angles are near each other, so the upper cover then matches the lower
                        // one.
                        Point offset_x = this.Vector * this.ResistCoverThickness;
                        Point offset_y = this.YVector * this.ResistCoverThickness;
                        // When the cut angles differ, one of the two offsets is replaced by a
                        // longer slope length. The other stays at the plain thickness.
                        if (!Calc.IsNearValue(lower_angle, upper_angle))
                        {
                            double half_angle = Angle.ReviseHalf(lower_angle);
                            double thickness = this.ResistCoverThickness;
                            // As a worked case, if half_angle came out as 0, then length equals
                            // the thickness. With upper_angle 30, sin(60°) ≈ 0.866, so a thickness
                            // of 50 gives a slope_length of about 57.7.
                            double length = System.Math.Cos(Angle.ToRadian(half_angle)) * thickness;
                            double slope_length = length / System.Math.Sin(Angle.ToRadian(90.0 - upper_angle));
                            // The stretched offset runs along the upper face's Top−Bottom
                            // direction only when OffsetOfWidth is zero and OffsetOfHeight is not.
                            // Every other combination stretches along the Right−Left direction
                            // instead.
                            if (this.OffsetOfWidth == 0.0 && this.OffsetOfHeight != 0.0)
                            {
                                offset_x = this.Vector * this.ResistCoverThickness;
                                offset_y = (this.TopPointOfUpper - this.BottomPointOfUpper).UnitVector() * slope_length;
                            }
                            else
                            {
                                offset_x = (this.RightPointOfUpper - this.LeftPointOfUpper).UnitVector() * slope_length;
                                offset_y = this.YVector * this.ResistCoverThickness;
                            }
                        }

                        // The sign pattern per corner matches that of the lower cover corners.
                        // Only the magnitudes of the offsets may differ.
                        result.AddPoint("CoverRightTopPointOfUpper", this.RightTopPointOfUpper + offset_x + offset_y, drawingSurface);
                        result.AddPoint("CoverLeftTopPointOfUpper", this.LeftTopPointOfUpper - offset_x + offset_y, drawingSurface);
                        result.AddPoint("CoverLeftBottomPointOfUpper", this.LeftBottomPointOfUpper - offset_x - offset_y, drawingSurface);
                        result.AddPoint("CoverRightBottomPointOfUpper", this.RightBottomPointOfUpper + offset_x - offset_y, drawingSurface);
                    }
                }
            }

            // CenterPoint is added after any cover points and before the lines. It is added for
            // every type.
            result.AddPoint("CenterPoint", this.CenterPoint, drawingSurface);
            if (this.Type == PillarType.Cylinder)
            {
                // For a Cylinder, the lower and upper ellipses themselves are registered as snap
                // outlines.
                result.AddOnLine("OnLineOfLower", this.ShapeOfLowerEllipse, drawingSurface);
                result.AddOnLine("OnLineOfUpper", this.ShapeOfUpperEllipse, drawingSurface);

                // These defaults are replaced below. A zero search_point survives only when there
                // is no surface to transform with.
                double start_angle = 0, end_angle = 0;
                Point search_point = new Point(), up_v = new Point();
                // The axis direction is moved into view space and Vertical() is taken there. Both
                // results are then moved back, so the search direction depends on how the surface
                // is viewed. With a null surface, search_point stays zero: every valvavan product is 0,
                // and both ridges fall on edge point 0.
                if (drawingSurface != null)
                {
                    // up_v is the unit pillar axis from the lower centre to the upper centre. It
                    // is moved back to model space afterwards because it serves later as the
                    // projection direction onto the upper plane.
                    up_v = this.CenterPointOfUpper - this.CenterPointOfLower;
                    up_v = up_v.UnitVector();
                    up_v *= drawingSurface.TransformMatrix;
                    search_point = up_v.Vertical();
                    search_point *= drawingSurface.TransformReverseMatrix;
                    up_v *= drawingSurface.TransformReverseMatrix;
                }

                Ellipse le = this.ShapeOfLowerEllipse;
                // The lower ellipse is divided into points. The loop then keeps the index of the
                // largest and of the smallest Point.Valvavan value against search_point.
                PointArray edge_points = le.Divide();
                double max = Point.Valvavan(edge_points[0], search_point), min = Point.Valvavan(edge_points[0], search_point);
                int max_i = 0, min_i = 0;
                // The comparisons are strict, so on equal values the earliest index is kept for
                // both max and min.
                for (int i = 1; i < edge_points.Count; i++)
                {
                    double v = Point.Valvavan(edge_points[i], search_point);
                    if (max < v)
                    {
                        max = v;
                        max_i = i;
                    }
                    if (min > v)
                    {
                        min = v;
                        min_i = i;
                    }
                }
                Point max_ep = edge_points[max_i];
                // The extreme edge points are turned back into angles on the lower ellipse. The
                // maximum gives start_angle and the minimum gives end_angle.
                start_angle = le.GetAngle(max_ep);

                Point min_ep = edge_points[min_i];
                end_angle = le.GetAngle(min_ep);

                // Rounding is done before the angles are used. The snap key name and the lower
                // point are therefore both derived from the same rounded value.
                start_angle = Calc.Round(start_angle);
                end_angle = Calc.Round(end_angle);
                Ellipse ue = this.ShapeOfUpperEllipse;

                Point eu = this.get_OnLineOfLowerPoint(start_angle);
                // Each lower ridge point is projected along the axis onto the upper ellipse's
                // plane. The ridge line therefore follows the axis direction even when the upper
                // ellipse is tilted.
                Point ud = Plane.Project(ue.Center, ue.Normal, eu, up_v);
                Point es = this.get_OnLineOfLowerPoint(end_angle);
                Point ds = Plane.Project(ue.Center, ue.Normal, es, up_v);

                // minp is computed from start_angle, the same as eu. The first ridge runs from
                // that lower point to its projection ud.
                Point minp = this.get_OnLineOfLowerPoint(start_angle);
                Line line_left_top = new Line(minp, ud);
                // The key names come from PrmName.get_OnLineRidges of each angle. If both angles
                // round to the same value, the two lines are added under the same name.
                result.AddOnLine(PrmName.get_OnLineRidges(start_angle), line_left_top, drawingSurface);

                Point maxp = this.get_OnLineOfLowerPoint(end_angle);
                Line line_right_top = new Line(maxp, ds);
                result.AddOnLine(PrmName.get_OnLineRidges(end_angle), line_right_top, drawingSurface);
            }
            else
            {
                //代表点線
                Point pu = this.RightBottomPointOfUpper;
                Point pl = this.RightBottomPointOfLower;

                // These four lines are the vertical edges, each joining a lower corner to the
                // matching upper corner.
                result.AddOnLine("OnLineRightBottom", new Line(pl, pu), drawingSurface);

                result.AddOnLine("OnLineRightTop", new Line(this.RightTopPointOfLower, this.RightTopPointOfUpper), drawingSurface);

                result.AddOnLine("OnLineLeftTop", new Line(this.LeftTopPointOfLower, this.LeftTopPointOfUpper), drawingSurface);

                result.AddOnLine("OnLineLeftBottom", new Line(this.LeftBottomPointOfLower, this.LeftBottomPointOfUpper), drawingSurface);

                // The next eight lines close each face in the order right, top, left, bottom. Each
                // line ends at the corner where the following one starts.
                result.AddOnLine("OnLineRightOfLower", new Line(this.RightBottomPointOfLower, this.RightTopPointOfLower), drawingSurface);

                result.AddOnLine("OnLineTopOfLower", new Line(this.RightTopPointOfLower, this.LeftTopPointOfLower), drawingSurface);

                result.AddOnLine("OnLineLeftOfLower", new Line(this.LeftTopPointOfLower, this.LeftBottomPointOfLower), drawingSurface);

                result.AddOnLine("OnLineBottomOfLower", new Line(this.LeftBottomPointOfLower, this.RightBottomPointOfLower), drawingSurface);

                result.AddOnLine("OnLineRightOfUpper", new Line(this.RightBottomPointOfUpper, this.RightTopPointOfUpper), drawingSurface);

                result.AddOnLine("OnLineTopOfUpper", new Line(this.RightTopPointOfUpper, this.LeftTopPointOfUpper), drawingSurface);

                result.AddOnLine("OnLineLeftOfUpper", new Line(this.LeftTopPointOfUpper, this.LeftBottomPointOfUpper), drawingSurface);

                result.AddOnLine("OnLineBottomOfUpper", new Line(this.LeftBottomPointOfUpper, this.RightBottomPointOfUpper), drawingSurface);

                if (this.Type == PillarType.HType)
                {
                    // GetPrimitives is called again here, separately from the call in the
                    // cover-point block. The H steel's Edges array is then indexed directly.
                    List<Primitive> primitives_h = this.GetPrimitives(drawingSurface);
                    if (primitives_h.Count > 0)
                    {
                        var primitive_h = primitives_h[0] as SteelOfHType;
                        PointArray points = primitive_h.Edges;
                        // Face lines of the lower section use indices below 12, and their upper
                        // counterparts use the index plus 12. Web lines pair 24–27 with 28–31 in
                        // the same way.
                        result.AddOnLine("OnLineRightOfWebLower", new Line(points[26], points[27]), drawingSurface);
                        result.AddOnLine("OnLineTopOfLowerIn", new Line(points[11], points[2]), drawingSurface);
                        result.AddOnLine("OnLineLeftOfWebLower", new Line(points[24], points[25]), drawingSurface);
                        result.AddOnLine("OnLineBottomOfLowerIn", new Line(points[5], points[8]), drawingSurface);
                        result.AddOnLine("OnLineRightOfWebUpper", new Line(points[30], points[31]), drawingSurface);
                        result.AddOnLine("OnLineTopOfUpperIn", new Line(points[23], points[14]), drawingSurface);
                        result.AddOnLine("OnLineLeftOfWebUpper", new Line(points[28], points[29]), drawingSurface);
                        result.AddOnLine("OnLineBottomOfUpperIn", new Line(points[17], points[20]), drawingSurface);
                        // The vertical inner lines join each lower index to its counterpart 12
                        // higher. The web verticals join each lower index to its counterpart 4
                        // higher.
                        result.AddOnLine("OnLineRightBottomIn", new Line(points[8], points[20]), drawingSurface);
                        result.AddOnLine("OnLineRightTopIn", new Line(points[11], points[23]), drawingSurface);
                        result.AddOnLine("OnLineLeftTopIn", new Line(points[2], points[14]), drawingSurface);
                        result.AddOnLine("OnLineLeftBottomIn", new Line(points[5], points[17]), drawingSurface);
                        result.AddOnLine("OnLineRightBottomOfWeb", new Line(points[26], points[30]), drawingSurface);
                        result.AddOnLine("OnLineRightTopOfWeb", new Line(points[27], points[31]), drawingSurface);
                        result.AddOnLine("OnLineLeftTopOfWeb", new Line(points[24], points[28]), drawingSurface);
                        result.AddOnLine("OnLineLeftBottomOfWeb", new Line(points[25], points[29]), drawingSurface);
                        // Cover lines come from the second primitive, and only under the same
                        // cover condition used for the cover points.
                        if (this.IsResistCover && !this[drawingSurface.ViewportID])
                        {
                            if (primitives_h.Count > 1)
                            {
                                // If the second primitive is not a Mesh, the cast yields null and
                                // no cover lines are added.
                                var prims = primitives_h[1] as Mesh;
                                if (prims != null)
                                {
                                    PointArray cp = prims.Shape.GetVertexPoints();
                                    // An HShape cover is read with a 52-vertex layout. Any other
                                    // ResistCoverShape value falls through to the 20-vertex
                                    // layout.
                                    if (this.ResistCoverShape == ResistCoverSetting.Shape.HShape)
                                    {
                                        // The lines are added only when the vertex count is
                                        // exactly 52; any other count adds no cover lines. Lower
                                        // face lines use indices 13–25, upper face lines use
                                        // 39–51, and each vertical line joins index i with i+26.
                                        if (cp.Count == 52)
                                        {
                                            result.AddOnLine("OnLineCoverTopOfLower", new Line(cp[13], cp[14]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftTopFlangeOfLower", new Line(cp[14], cp[15]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftTopWebOfLower", new Line(cp[15], cp[16]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftOfLower", new Line(cp[16], cp[17]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftBottomWebOfLower", new Line(cp[17], cp[18]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftBottomFlangeOfLower", new Line(cp[18], cp[19]), drawingSurface);
                                            result.AddOnLine("OnLineCoverBottomOfLower", new Line(cp[19], cp[20]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightTopFlangeOfLower", new Line(cp[20], cp[21]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightTopWebOfLower", new Line(cp[21], cp[22]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightOfLower", new Line(cp[22], cp[23]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightBottomWebOfLower", new Line(cp[23], cp[24]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightBottomFlangeOfLower", new Line(cp[24], cp[25]), drawingSurface);
                                            result.AddOnLine("OnLineCoverTopOfUpper", new Line(cp[39], cp[40]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftTopFlangeOfUpper", new Line(cp[40], cp[41]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftTopWebOfUpper", new Line(cp[41], cp[42]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftOfUpper", new Line(cp[42], cp[43]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftBottomWebOfUpper", new Line(cp[43], cp[44]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftBottomFlangeOfUpper", new Line(cp[44], cp[45]), drawingSurface);
                                            result.AddOnLine("OnLineCoverBottomOfUpper", new Line(cp[45], cp[46]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightBottomFlangeOfUpper", new Line(cp[46], cp[47]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightBottomWebOfUpper", new Line(cp[47], cp[48]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightOfUpper", new Line(cp[48], cp[49]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightTopWebOfUpper", new Line(cp[49], cp[50]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightTopFlangeOfUpper", new Line(cp[50], cp[51]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightTop", new Line(cp[13], cp[39]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftTop", new Line(cp[14], cp[40]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftTopFlange", new Line(cp[15], cp[41]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftTopWeb", new Line(cp[16], cp[42]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftBottomWeb", new Line(cp[17], cp[43]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftBottomFlange", new Line(cp[18], cp[44]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftBottom", new Line(cp[19], cp[45]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightBottom", new Line(cp[20], cp[46]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightBottomFlange", new Line(cp[21], cp[47]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightBottomWeb", new Line(cp[22], cp[48]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightTopWeb", new Line(cp[23], cp[49]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightTopFlange", new Line(cp[24], cp[50]), drawingSurface);
                                        }
                                    }
                                    else
                                    {
                                        // The lines are added only for exactly 20 vertices. Face
                                        // lines use indices 5–9 and 15–19, and each vertical line
                                        // joins index i with i+10.
                                        if (cp.Count == 20)
                                        {
                                            result.AddOnLine("OnLineCoverTopOfLower", new Line(cp[5], cp[6]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftOfLower", new Line(cp[6], cp[7]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightOfLower", new Line(cp[7], cp[8]), drawingSurface);
                                            result.AddOnLine("OnLineCoverBottomOfLower", new Line(cp[8], cp[9]), drawingSurface);
                                            result.AddOnLine("OnLineCoverTopOfUpper", new Line(cp[15], cp[16]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeftOfUpper", new Line(cp[16], cp[17]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRightOfUpper", new Line(cp[17], cp[18]), drawingSurface);
                                            result.AddOnLine("OnLineCoverBottomOfUpper", new Line(cp[18], cp[19]), drawingSurface);
                                            result.AddOnLine("OnLineCoverTop", new Line(cp[5], cp[15]), drawingSurface);
                                            result.AddOnLine("OnLineCoverLeft", new Line(cp[6], cp[16]), drawingSurface);
                                            result.AddOnLine("OnLineCoverRight", new Line(cp[7], cp[17]), drawingSurface);
                                            result.AddOnLine("OnLineCoverBottom", new Line(cp[8], cp[18]), drawingSurface);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (this.Type == PillarType.OType)
                {
                    List<Primitive> primitives_o = this.GetPrimitives(drawingSurface);
                    if (primitives_o.Count > 0)
                    {
                        // The first primitive is read as the O steel and its Edges are indexed.
                        // Each face loop closes back on its first index, for example 7 back to 4.
                        PointArray p = (primitives_o[0] as SteelOfOType).Edges;
                        result.AddOnLine("OnLineBackOfThicknessUnder", new Line(p[4], p[5]), drawingSurface);
                        result.AddOnLine("OnLineLeftOfThicknessUnder", new Line(p[5], p[6]), drawingSurface);
                        result.AddOnLine("OnLineFrontOfThicknessUnder", new Line(p[6], p[7]), drawingSurface);
                        result.AddOnLine("OnLineRightOfThicknessUnder", new Line(p[7], p[4]), drawingSurface);
                        result.AddOnLine("OnLineBackOfThicknessUpper", new Line(p[12], p[13]), drawingSurface);
                        result.AddOnLine("OnLineLeftOfThicknessUpper", new Line(p[13], p[14]), drawingSurface);
                        result.AddOnLine("OnLineFrontOfThicknessUpper", new Line(p[14], p[15]), drawingSurface);
                        result.AddOnLine("OnLineRightOfThicknessUpper", new Line(p[15], p[12]), drawingSurface);
                        // The four inner vertical lines join each lower index to the index 8
                        // higher.
                        result.AddOnLine("OnLineRightBackIn", new Line(p[4], p[12]), drawingSurface);
                        result.AddOnLine("OnLineLeftBackIn", new Line(p[5], p[13]), drawingSurface);
                        result.AddOnLine("OnLineLeftFrontIn", new Line(p[6], p[14]), drawingSurface);
                        result.AddOnLine("OnLineRightFrontIn", new Line(p[7], p[15]), drawingSurface);

                        // For O pillars the cover lines depend only on a 20-vertex mesh. No shape
                        // check is made here, and the index layout matches the H branch's
                        // 20-vertex case.
                        if (this.IsResistCover && !this[drawingSurface.ViewportID])
                        {
                            if (primitives_o.Count > 1)
                            {
                                var prims = primitives_o[1] as Mesh;
                                if (prims != null)
                                {
                                    PointArray cp = prims.Shape.GetVertexPoints();
                                    if (cp.Count == 20)
                                    {
                                        result.AddOnLine("OnLineCoverTopOfLower", new Line(cp[5], cp[6]), drawingSurface);
                                        result.AddOnLine("OnLineCoverLeftOfLower", new Line(cp[6], cp[7]), drawingSurface);
                                        result.AddOnLine("OnLineCoverRightOfLower", new Line(cp[7], cp[8]), drawingSurface);
                                        result.AddOnLine("OnLineCoverBottomOfLower", new Line(cp[8], cp[9]), drawingSurface);
                                        result.AddOnLine("OnLineCoverTopOfUpper", new Line(cp[15], cp[16]), drawingSurface);
                                        result.AddOnLine("OnLineCoverLeftOfUpper", new Line(cp[16], cp[17]), drawingSurface);
                                        result.AddOnLine("OnLineCoverRightOfUpper", new Line(cp[17], cp[18]), drawingSurface);
                                        result.AddOnLine("OnLineCoverBottomOfUpper", new Line(cp[18], cp[19]), drawingSurface);
                                        result.AddOnLine("OnLineCoverTop", new Line(cp[5], cp[15]), drawingSurface);
                                        result.AddOnLine("OnLineCoverLeft", new Line(cp[6], cp[16]), drawingSurface);
                                        result.AddOnLine("OnLineCoverRight", new Line(cp[7], cp[17]), drawingSurface);
                                        result.AddOnLine("OnLineCoverBottom", new Line(cp[8], cp[18]), drawingSurface);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // GC.KeepAlive keeps this pillar reachable for the garbage collector until this point
            // in the method.
            System.GC.KeepAlive(this);
            return result;
        }
    }
}
