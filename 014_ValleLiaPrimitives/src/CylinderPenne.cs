/*
 * Models a circular cylinder whose two end faces may be cut at a slant. It is stored as a base
 * circle, a depth along that circle's normal and one tilt angle per end, and the class turns it
 * into the forms the rest of the program consumes. The tilted ends are rebuilt on demand as
 * ellipses by ShapeOfLowerEllipse and ShapeOfUpperEllipse. Those ellipses and the base circle feed
 * AddDrawItemTo for outlines, GetPaintAre for the hatch and fill outline, CreateMesh and
 * CreateMeshSideFace for hidden-line work, and the shading pass. The display, hidden-line and
 * envelope paths first apply the drawing surface's TransformMatrix and TransformScale to local
 * variables, then hand those to the shared helpers. Serialization, parameter exchange, cloning,
 * snapping and comparison all work from the same set of fields.
 */
using System;
using System.Collections.Generic;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;


namespace ValleLia.Primitives
{
    /// <summary>
    /// A cylinder primitive with slanted ends. ShapeOfLower fixes the axis frame and radius, Depth
    /// places the upper end along ShapeOfLower.Normal, and AngleOfLower and AngleOfUpper tilt each
    /// end face about that frame's YVector. The pen, hatch and colour fields only style the outputs
    /// and take no part in the geometry.
    /// </summary>
    [Serializable()]
    public class CylinderPenne : Primitive
    {
        /// <summary>
        /// Palette index into Application.Colors. Read also uses it to derive CGColor when no
        /// stored CGColor entry is read.
        /// </summary>
        public short PenColor;
        public short PenWidth;
        public short PenPattern;

        /// <summary>
        /// Hatch style index. Zero means no hatch, and every hatch path tests for zero before it
        /// looks the style up together with HatchPitch.
        /// </summary>
        public short HatchStyle;
        public float HatchPitch;
        /// <summary>
        /// Combined with the looked-up hatch style in Primitive.GetDrawingHatchPenWidth to give the
        /// pen width of the hatch strokes.
        /// </summary>
        public short HatchWidth;

        /// <summary>
        /// Packed colour value used as the shading item colour. Read fills it from the palette
        /// entry's ToArgb value when the stored entry is missing.
        /// </summary>
        public uint CGColor;

        /// <summary>
        /// When set, the matching end face is kept out of the visible outline, the shading caps and
        /// the mesh edge flags. In AddDrawItemTo that face is sent to the hidden item instead.
        /// </summary>
        public bool HideShapeOfLower;
        public bool HideShapeOfUpper;
        /// <summary>
        /// Base circle of the solid. Its Center, Vector, YVector and Normal set the frame of both
        /// ends, and its Radius is the radius across the tube. Move, Rotate, Scale and Reverse act
        /// only on it.
        /// </summary>
        public Math.Circle ShapeOfLower;
        /// <summary>
        /// Distance along ShapeOfLower.Normal from the lower centre to the upper centre. Scale
        /// multiplies it; the other transforms leave it as it is.
        /// </summary>
        public double Depth;
        /// <summary>
        /// Tilt of each end face in degrees, applied as a rotation about -ShapeOfLower.YVector.
        /// Zero gives a face square to the axis.
        /// </summary>
        public double AngleOfLower;
        public double AngleOfUpper;
        /// <summary>
        /// Built from ShapeOfLower with its centre replaced by GetCenterPoint, the midpoint between
        /// the two end centres; radius and axes stay those of the base circle. Example: a lower
        /// centre at the origin with Normal (0,0,1) and Depth 10 gives centre (0,0,5).
        /// </summary>
        public Math.Circle ShapeOfCenter
        {
            get
            {
                Math.Point point;
                Math.Circle circle;

                circle = ShapeOfLower;
                point = GetCenterPoint();
                circle.Center = point;

                return circle;
            }
        }
        /// <summary>
        /// Lower end face as an ellipse. The base Vector and Normal are turned by AngleOfLower
        /// about -YVector, and YRadius stays the circle radius. XRadius is stretched to radius /
        /// cos(angle), the width of a round tube cut at that slope. Example: radius 10 at 60° gives
        /// cos 0.5 and XRadius 20.
        /// </summary>
        public Math.Ellipse ShapeOfLowerEllipse
        {
            get
            {
                double length;
                Matrix mat1;
                Matrix mat2;
                Math.Ellipse ellipse;

                ellipse = new Math.Ellipse();

                // The ellipse starts on the base circle's own frame and centre, so the lower end
                // is always centred on the base circle whatever the tilt.
                ellipse.Center = ShapeOfLower.Center;
                ellipse.Vector = ShapeOfLower.Vector;
                ellipse.Normal = ShapeOfLower.Normal;

                // Vector and Normal receive the same rotation, so the ellipse frame stays
                // right-angled after tilting.
                mat2 = Matrix.RotationV(-ShapeOfLower.YVector, AngleOfLower);
                ellipse.Vector *= mat2;

                mat1 = Matrix.RotationV(-ShapeOfLower.YVector, AngleOfLower);
                ellipse.Normal *= mat1;

                ellipse.YRadius = ShapeOfLower.Radius;

                // The division is skipped only when the cosine computes to exactly zero; XRadius
                // then keeps the value the new Ellipse started with.
                if (System.Math.Cos(Angle.ToRadian(AngleOfLower)) != 0)
                {
                    length = ShapeOfLower.Radius;
                    ellipse.XRadius = length / System.Math.Cos(Angle.ToRadian(AngleOfLower));
                }

                return ellipse;
            }
        }

        /// <summary>
        /// Same construction as ShapeOfLowerEllipse but with AngleOfUpper. The centre lies Depth
        /// along the untilted base Normal, so both end centres stay on the cylinder axis whatever
        /// the tilts. Example: centre (0,0,0), Normal (0,0,1) and Depth 50 give centre (0,0,50).
        /// </summary>
        public Math.Ellipse ShapeOfUpperEllipse
        {
            get
            {
                double length;
                Matrix mat1;
                Matrix mat2;
                Math.Point vector;
                Math.Point vector2;
                Math.Ellipse ellipse;

                ellipse = new Math.Ellipse();

                // The offset uses the base normal, not the tilted one, so Depth is measured along
                // the axis between the two centres.
                vector = ShapeOfLower.Normal * Depth;
                vector2 = ShapeOfLower.Center + vector;
                ellipse.Center = vector2;
                ellipse.Normal = ShapeOfLower.Normal;
                ellipse.Vector = ShapeOfLower.Vector;

                mat2 = Matrix.RotationV(-ShapeOfLower.YVector, AngleOfUpper);
                ellipse.Vector *= mat2;

                mat1 = Matrix.RotationV(-ShapeOfLower.YVector, AngleOfUpper);
                ellipse.Normal *= mat1;

                ellipse.YRadius = ShapeOfLower.Radius;

                if (System.Math.Cos(Angle.ToRadian(AngleOfUpper)) != 0)
                {
                    length = ShapeOfLower.Radius;
                    ellipse.XRadius = length / System.Math.Cos(Angle.ToRadian(AngleOfUpper));
                }

                return ellipse;
            }
        }

        /// <summary>
        /// Always reports a solid, not a flat shape.
        /// </summary>
        public override bool Is2D { get { return false; } }

        /// <summary>
        /// Feeds the outline of the solid into showItem and hideItem. Either may be null, and calls
        /// on a null item are skipped. Only calls on showItem carry envelopeData. When
        /// Normal.IsNearXY() holds, the outline is the end ellipses alone. Otherwise it is two side
        /// lines plus each end drawn as a full ellipse, a half arc or a straight chord, chosen by
        /// the sign of that end ellipse's Normal.Z.
        /// </summary>
        void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Circle shapeOfLower, Math.Ellipse shapeOfLowerEllipse, Math.Ellipse shapeOfUpperEllipse, double depth, bool simple, EnvelopeData envelopeData)
        {
            // In this branch no side lines are emitted, and the sign of the base Normal.Z picks
            // which end is the visible one.
            if (shapeOfLower.Normal.IsNearXY() == true)
            {
                // A negative Z puts the lower ellipse on showItem and the upper one on hideItem;
                // with HideShapeOfLower set, only the lower ellipse goes to hideItem. The else
                // branch mirrors this for the upper end under HideShapeOfUpper.
                if (shapeOfLower.Normal.Z < 0)
                {
                    if (HideShapeOfLower == false)
                    {
                        if (showItem != null)
                        {
                            showItem.AddEllipse(shapeOfLowerEllipse, envelopeData);
                        }
                        if (hideItem != null)
                        {
                            hideItem.AddEllipse(shapeOfUpperEllipse);
                        }
                    }
                    else
                    {
                        if (hideItem != null)
                        {
                            hideItem.AddEllipse(shapeOfLowerEllipse);
                        }
                    }
                }
                else
                {
                    if (HideShapeOfUpper == false)
                    {
                        if (showItem != null)
                        {
                            showItem.AddEllipse(shapeOfUpperEllipse, envelopeData);
                        }
                        if (hideItem != null)
                        {
                            hideItem.AddEllipse(shapeOfLowerEllipse);
                        }
                    }
                    else
                    {
                        if (hideItem != null)
                        {
                            hideItem.AddEllipse(shapeOfUpperEllipse);
                        }
                    }
                }
            }
            else
            {
                double angle;
                Math.Point ps1;
                Math.Point ps2;
                Math.Point pc1;
                Math.Point pc2;
                double zheight;
                Math.EllipseArc showEllipse1;
                Math.EllipseArc showEllipse2;
                double v1;
                Matrix mat4;

                Math.Point vecxy;
                Math.Point vecv;

                // angle is measured between the base Vector and the direction Normal.Vertical()
                // returns. Mapping Vector into that plane frame shows on which side it lies, and a
                // positive Y turns the angle into 360 minus it, so the result covers a full turn.
                // Example: 30° with positive Y becomes 330°.
                vecxy = shapeOfLower.Vector;
                vecv = shapeOfLower.Normal.Vertical();
                angle = Math.Point.Angle(vecxy, vecv);

                mat4 = Matrix.ToPlane(shapeOfLower.Normal, vecv);
                vecxy *= mat4;

                if (vecxy.Y > 0)
                {
                    angle = 360.0 - angle;
                }

                // pc1 and pc2 lie on the lower ellipse at that eccentric angle and 180° further
                // on; ps1 and ps2 take the same two angles on the upper ellipse. Both ellipses
                // derive from the same circle, so pc1–ps1 and pc2–ps2 run parallel to the axis as
                // the two side lines.
                pc1 = shapeOfLowerEllipse.GetPointInCircumferenceInEccentric(angle);
                v1 = angle + 180.0;
                pc2 = shapeOfLowerEllipse.GetPointInCircumferenceInEccentric(v1);

                ps1 = shapeOfUpperEllipse.GetPointInCircumferenceInEccentric(angle);
                ps2 = shapeOfUpperEllipse.GetPointInCircumferenceInEccentric(v1);

                if (showItem != null)
                {
                    showItem.AddLine(pc1, ps1, envelopeData);
                    showItem.AddLine(pc2, ps2, envelopeData);
                }

                // Half arcs of each end ellipse, starting at the second side-line point (pc2 on
                // the lower end, ps2 on the upper) and sweeping 180°. They are used when only half
                // of an end shows.
                showEllipse1 = new Math.EllipseArc();

                showEllipse1.Center = shapeOfLowerEllipse.Center;
                showEllipse1.Normal = shapeOfLowerEllipse.Normal;
                showEllipse1.Vector = shapeOfLowerEllipse.Vector;

                showEllipse1.XRadius = shapeOfLowerEllipse.XRadius;
                showEllipse1.YRadius = shapeOfLowerEllipse.YRadius;

                // GetAngle converts the silhouette point back into the ellipse's own angle, so the
                // arc begins exactly where a side line meets the end.
                showEllipse1.StartAngle = shapeOfLowerEllipse.GetAngle(pc2);
                showEllipse1.SweepAngle = 180.0;

                showEllipse2 = new Math.EllipseArc();

                showEllipse2.Center = shapeOfUpperEllipse.Center;
                showEllipse2.Normal = shapeOfUpperEllipse.Normal;
                showEllipse2.Vector = shapeOfUpperEllipse.Vector;

                showEllipse2.XRadius = shapeOfUpperEllipse.XRadius;
                showEllipse2.YRadius = shapeOfUpperEllipse.YRadius;

                showEllipse2.StartAngle = shapeOfUpperEllipse.GetAngle(ps2);
                showEllipse2.SweepAngle = 180.0;

                // Lower end cases. A negative Normal.Z draws the whole ellipse. A positive one
                // draws the half arc and puts the other half, starting 180° further on, on
                // hideItem. Exactly zero treats the end as edge-on and draws the chord pc1–pc2.
                // With HideShapeOfLower set, the face goes to hideItem instead in each case.
                zheight = shapeOfLowerEllipse.Normal.Z;
                if (zheight < 0.0)
                {
                    if (HideShapeOfLower == false)
                    {
                        if (showItem != null)
                        {
                            showItem.AddEllipse(shapeOfLowerEllipse, envelopeData);
                        }
                    }
                    else
                    {
                        if (hideItem != null)
                        {
                            hideItem.AddEllipse(shapeOfLowerEllipse);
                        }
                    }
                }
                else if (zheight > 0.0)
                {
                    if (HideShapeOfLower == false)
                    {
                        if (showItem != null)
                        {
                            showItem.AddEllipseArc(showEllipse1, envelopeData);
                        }
                        if (hideItem != null)
                        {
                            Math.EllipseArc tempEllipse;

                            tempEllipse = showEllipse1;
                            tempEllipse.StartAngle = showEllipse1.StartAngle + 180;
                            hideItem.AddEllipseArc(tempEllipse);
                        }
                    }
                    else
                    {
                        if (hideItem != null)
                        {
                            hideItem.AddEllipse(shapeOfLowerEllipse);
                        }
                    }
                }
                else
                {
                    if (HideShapeOfLower == false)
                    {
                        if (showItem != null)
                        {
                            showItem.AddLine(pc1, pc2, envelopeData);
                        }
                    }
                    else
                    {
                        if (hideItem != null)
                        {
                            hideItem.AddLine(pc1, pc2);
                        }
                    }
                }

                // The upper end uses the opposite sign. A positive Z draws the whole ellipse, a
                // negative one the half arc with its other half hidden, and exactly zero the chord
                // ps1–ps2. HideShapeOfUpper again redirects the face to hideItem.
                zheight = shapeOfUpperEllipse.Normal.Z;
                if (zheight > 0.0)
                {
                    if (HideShapeOfUpper == false)
                    {
                        if (showItem != null)
                        {
                            showItem.AddEllipse(shapeOfUpperEllipse, envelopeData);
                        }
                    }
                    else
                    {
                        if (hideItem != null)
                        {
                            hideItem.AddEllipse(shapeOfUpperEllipse);
                        }
                    }
                }
                else if (zheight < 0.0)
                {
                    if (HideShapeOfUpper == false)
                    {
                        if (showItem != null)
                        {
                            showItem.AddEllipseArc(showEllipse2, envelopeData);
                        }
                        if (hideItem != null)
                        {
                            Math.EllipseArc tempEllipse;

                            tempEllipse = showEllipse2;
                            tempEllipse.StartAngle = showEllipse2.StartAngle + 180;
                            hideItem.AddEllipseArc(tempEllipse);
                        }
                    }
                    else
                    {
                        if (hideItem != null)
                        {
                            hideItem.AddEllipse(shapeOfUpperEllipse);
                        }
                    }

                }
                else
                {
                    if (HideShapeOfUpper == false)
                    {
                        if (showItem != null)
                        {
                            showItem.AddLine(ps1, ps2, envelopeData);
                        }
                    }
                    else
                    {
                        if (hideItem != null)
                        {
                            hideItem.AddLine(ps1, ps2);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a closed point outline of the visible silhouette for hatching and filling. In the
        /// near-XY case it returns null when the one candidate end is hidden. That case divides a
        /// single end circle into points: the lower one with its normal reversed when Normal.Z is
        /// negative, otherwise the circle moved depth along its normal. Otherwise it chains a lower
        /// half arc and an upper half arc, and the gaps between them close through the two side
        /// lines.
        /// </summary>
        PointArray GetPaintAre(Math.Circle shapeOfLower, Math.Ellipse shapeOfLowerEllipse, Math.Ellipse shapeOfUpperEllipse, double depth)
        {
            PointArray pa = null;
            double angle;
            double angle2;
            double zheight;
            Math.Point pc1;
            Math.Point pc2;
            Math.Point ps1;
            Math.Point ps2;
            Math.Point vecxy;
            Math.Point vecynormal;
            Matrix mat4;

            if (shapeOfLower.Normal.IsNearXY() == true)
            {
                if (shapeOfLower.Normal.Z < 0)
                {
                    if (HideShapeOfLower == false)
                    {
                        shapeOfLower.Normal.Reverse();
                        pa = shapeOfLower.Divide();
                    }
                }
                else
                {
                    if (HideShapeOfUpper == false)
                    {
                        Math.Point v;

                        v = shapeOfLower.Normal * depth;
                        shapeOfLower.Center += v;
                        pa = shapeOfLower.Divide();
                    }
                }
            }
            else
            {
                // Same silhouette angle as in AddDrawItemTo, but here pc2 and ps2 take the angle
                // itself and pc1 and ps1 the angle plus 180°. The outline therefore runs pc1 to
                // pc2 along the lower arc, then ps2 to ps1 along the upper arc, and closes from
                // ps1 back to pc1.
                vecxy = shapeOfLower.Vector;
                vecynormal = shapeOfLower.Normal.Vertical();
                angle = Math.Point.Angle(vecxy, vecynormal);

                mat4 = Matrix.ToPlane(shapeOfLower.Normal, vecynormal);
                vecxy *= mat4;

                if (vecxy.Y > 0)
                {
                    angle = 360.0 - angle;
                }

                pc2 = shapeOfLowerEllipse.GetPointInCircumferenceInEccentric(angle);
                angle2 = angle + 180.0;
                pc1 = shapeOfLowerEllipse.GetPointInCircumferenceInEccentric(angle2);

                ps2 = shapeOfUpperEllipse.GetPointInCircumferenceInEccentric(angle);
                ps1 = shapeOfUpperEllipse.GetPointInCircumferenceInEccentric(angle2);

                // el1 starts at pc1 and el2 starts at ps2, so each half arc begins where the
                // previous stretch of the outline ended.
                Math.EllipseArc el1;

                el1 = new Math.EllipseArc();
                el1.Center = shapeOfLowerEllipse.Center;
                el1.Normal = shapeOfLowerEllipse.Normal;
                el1.Vector = shapeOfLowerEllipse.Vector;
                el1.XRadius = shapeOfLowerEllipse.XRadius;
                el1.YRadius = shapeOfLowerEllipse.YRadius;
                el1.StartAngle = shapeOfLowerEllipse.GetAngle(pc1);
                el1.SweepAngle = 180.0;

                Math.EllipseArc el2;
                el2 = new Math.EllipseArc();
                el2.Center = shapeOfUpperEllipse.Center;
                el2.Normal = shapeOfUpperEllipse.Normal;
                el2.Vector = shapeOfUpperEllipse.Vector;
                el2.XRadius = shapeOfUpperEllipse.XRadius;
                el2.YRadius = shapeOfUpperEllipse.YRadius;
                el2.StartAngle = shapeOfUpperEllipse.GetAngle(ps2);
                el2.SweepAngle = 180.0;

                pa = new PointArray();

                // The sweep sign picks which half of the lower ellipse joins pc1 to pc2: -180
                // takes the opposite half from +180. With Z exactly zero the end is edge-on and
                // contributes just its two points.
                zheight = shapeOfLowerEllipse.Normal.Z;
                if (zheight < 0.0)
                {
                    if (HideShapeOfLower == false)
                    {
                        el1.SweepAngle = -180.0;
                        pa.Add(el1.Divide());
                    }
                    else
                    {
                        pa.Add(el1.Divide());
                    }
                }
                else if (zheight > 0.0)
                {
                    pa.Add(el1.Divide());
                }
                else
                {
                    pa.Add(pc1);
                    pa.Add(pc2);
                }

                // The upper half is chosen the same way and runs from ps2 to ps1. With Z exactly
                // zero only ps2 and then ps1 are added, keeping the running order of the outline.
                zheight = shapeOfUpperEllipse.Normal.Z;
                if (zheight > 0.0)
                {
                    if (HideShapeOfUpper == false)
                    {
                        pa.Add(el2.Divide());
                    }
                    else
                    {
                        el2.SweepAngle = -180.0;
                        pa.Add(el2.Divide());
                    }
                }
                else if (zheight < 0.0)
                {
                    el2.SweepAngle = -180.0;
                    pa.Add(el2.Divide());
                }
                else
                {
                    pa.Add(ps2);
                    pa.Add(ps1);
                }
            }

            return pa;
        }


        /// <summary>
        /// Midpoint of the lower centre and the upper ellipse's centre, which is halfway along the
        /// axis. ShapeOfCenter and, through it, GetBasePoint rely on this value.
        /// </summary>
        public Math.Point GetCenterPoint()
        {
            Math.Ellipse ue;
            Math.Point p;

            ue = ShapeOfUpperEllipse;

            p = (ShapeOfLower.Center + ue.Center) / 2;

            GC.KeepAlive(this);

            return p;
        }

        /// <summary>
        /// Builds a mesh of just the curved side between two end ellipses, with no caps. Both rings
        /// get the same point count n: lower ring at vertices 0..n-1, upper ring at n..2n-1, joined
        /// by one loop face. The edge flag for each end is None when that end is hidden. Otherwise
        /// it is Hide when that ellipse's normal Z is -0.001 or less for the lower end, or 0.001 or
        /// more for the upper, and Crossline in every other case.
        /// </summary>
        public static Math.Mesh CreateMeshSideFace(
            Math.Ellipse shapeOfLowerEllipse,
            Math.Ellipse shapeOfUpperEllipse,
            double depth,
            bool hideShapeOfLower,
            bool hideShapeOfUpper)
        {
            Math.Mesh mesh;
            PointArray left;
            PointArray right;
            int max;
            int rightIndex;
            int leftIndex;
            PointF leftPointf;
            PointF rightPointf;
            Math.Mesh.FaceEdgeFlags upperEdgeFlags;
            Math.Mesh.FaceEdgeFlags lowerEdgeFlags;
            short ringSize;

            mesh = new Math.Mesh();

            left = shapeOfLowerEllipse.Divide();
            right = shapeOfUpperEllipse.Divide();

            // The ring with fewer points is divided again at the larger count, so vertex i on the
            // lower ring pairs with vertex n+i on the upper. Example: 36 lower and 48 upper points
            // re-divide the lower ellipse into 48.
            max = left.Count;
            if (max > right.Count)
            {
                right = shapeOfUpperEllipse.Divide(max);
            }
            else
            {
                max = right.Count;
                left = shapeOfLowerEllipse.Divide(max);
            }

            // Lower ring first, then upper ring; the loop face indices depend on this order.
            for (leftIndex = 0; leftIndex < max; leftIndex = leftIndex + 1)
            {
                leftPointf = (PointF)left[leftIndex];
                mesh.AddVertex(leftPointf);
            }

            for (rightIndex = 0; rightIndex < max; rightIndex = rightIndex + 1)
            {
                rightPointf = (PointF)right[rightIndex];
                mesh.AddVertex(rightPointf);
            }

            lowerEdgeFlags = Math.Mesh.FaceEdgeFlags.None;
            upperEdgeFlags = Math.Mesh.FaceEdgeFlags.None;
            if (hideShapeOfLower == false)
            {
                if (shapeOfLowerEllipse.Normal.Z <= -0.001)
                {
                    lowerEdgeFlags = Math.Mesh.FaceEdgeFlags.Hide;
                }
                else
                {
                    lowerEdgeFlags = Math.Mesh.FaceEdgeFlags.Crossline;
                }
            }
            if (hideShapeOfUpper == false)
            {
                if (shapeOfUpperEllipse.Normal.Z >= 0.001)
                {
                    upperEdgeFlags = Math.Mesh.FaceEdgeFlags.Hide;
                }
                else
                {
                    upperEdgeFlags = Math.Mesh.FaceEdgeFlags.Crossline;
                }
            }

            // The ring length is cast to short for the mesh call, so the point count has to fit in
            // that range. The 0 and ringSize arguments are where the lower and upper rings begin
            // in the vertex list.
            ringSize = (short)max;
            mesh.AddLoopFace(0, ringSize, ringSize, lowerEdgeFlags, upperEdgeFlags);

            return mesh;
        }

        /// <summary>
        /// Full closed mesh built from the stored fields, with no gap.
        /// </summary>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            return CreateMesh(
                divideSetting,
                ShapeOfLower,
                AngleOfLower,
                AngleOfUpper,
                Depth,
                HideShapeOfLower,
                HideShapeOfUpper,
                0);
        }

        /// <summary>
        /// Builds a closed mesh of the side loop plus a cap on each end, rebuilding both end
        /// ellipses from the parameters in the same way as the properties. Vertex order is lower
        /// ring, upper ring, then the lower centre and the upper centre, and the cap calls index
        /// those two centres from the end of the vertex list.
        /// </summary>
        public static Math.Mesh CreateMesh(
            DivideSetting divideSetting,
            Math.Circle shapeOfLower,
            double angleOfLower,
            double angleOfUpper,
            double depth,
            bool hideShapeOfLower,
            bool hideShapeOfUpper,
            double gap)
        {
            Math.Mesh mesh;
            PointArray left;
            PointArray right;
            int max;
            int rightIndex;
            int leftIndex;
            PointF leftPointf;
            PointF rightPointf;
            PointF apex;
            PointF bottom;
            Math.Mesh.FaceEdgeFlags lowerEdgeFlags;
            Math.Mesh.FaceEdgeFlags upperEdgeFlags;
            short ringSize;
            Math.Ellipse shapeOfLowerEllipse;
            Math.Ellipse shapeOfUpperEllipse;
            Math.Point vector;
            double length;
            Math.Point vector2;
            Matrix mat2;
            Matrix mat4;
            Matrix mat6;
            Matrix mat8;

            shapeOfLowerEllipse = new Math.Ellipse();
            shapeOfUpperEllipse = new Math.Ellipse();

            // A non-zero gap grows the solid on every side. The lower centre moves back by gap,
            // the radius grows by gap and depth by twice gap, so the upper end moves out by gap
            // too. Example: radius 10, depth 50 and gap 1 give radius 11, depth 52 and a lower
            // centre 1 further back.
            if (gap != 0)
            {
                vector = shapeOfLower.Normal * gap;
                shapeOfLower.Center -= vector;
                shapeOfLower.Radius = shapeOfLower.Radius + gap;
                depth = gap * 2 + depth;
            }

            shapeOfLowerEllipse.Center = shapeOfLower.Center;
            shapeOfLowerEllipse.Vector = shapeOfLower.Vector;
            shapeOfLowerEllipse.Normal = shapeOfLower.Normal;

            mat2 = Matrix.RotationV(-shapeOfLower.YVector, angleOfLower);
            shapeOfLowerEllipse.Vector *= mat2;

            mat4 = Matrix.RotationV(-shapeOfLower.YVector, angleOfLower);
            shapeOfLowerEllipse.Normal *= mat4;

            shapeOfLowerEllipse.YRadius = shapeOfLower.Radius;

            if (System.Math.Cos(Angle.ToRadian(angleOfLower)) != 0)
            {
                length = shapeOfLower.Radius;
                shapeOfLowerEllipse.XRadius = length / System.Math.Cos(Angle.ToRadian(angleOfLower));
            }

            vector2 = shapeOfLower.Normal * depth;
            vector = shapeOfLower.Center + vector2;

            shapeOfUpperEllipse.Center = vector;
            shapeOfUpperEllipse.Normal = shapeOfLower.Normal;
            shapeOfUpperEllipse.Vector = shapeOfLower.Vector;

            mat6 = Matrix.RotationV(-shapeOfLower.YVector, angleOfUpper);
            shapeOfUpperEllipse.Vector *= mat6;

            mat8 = Matrix.RotationV(-shapeOfLower.YVector, angleOfUpper);
            shapeOfUpperEllipse.Normal *= mat8;

            shapeOfUpperEllipse.YRadius = shapeOfLower.Radius;

            if (System.Math.Cos(Angle.ToRadian(angleOfUpper)) != 0)
            {
                length = shapeOfLower.Radius;
                shapeOfUpperEllipse.XRadius = length / System.Math.Cos(Angle.ToRadian(angleOfUpper));
            }

            // Both ends are divided with divideSetting first, then matched in count the same way
            // as in CreateMeshSideFace.
            left = shapeOfLowerEllipse.Divide(divideSetting);
            right = shapeOfUpperEllipse.Divide(divideSetting);

            mesh = new Math.Mesh();

            max = left.Count;
            if (max > right.Count)
            {
                right = shapeOfUpperEllipse.Divide(max);
            }
            else
            {
                max = right.Count;
                left = shapeOfLowerEllipse.Divide(max);
            }

            for (leftIndex = 0; leftIndex < max; leftIndex = leftIndex + 1)
            {
                leftPointf = (PointF)left[leftIndex];
                mesh.AddVertex(leftPointf);
            }

            for (rightIndex = 0; rightIndex < max; rightIndex = rightIndex + 1)
            {
                rightPointf = (PointF)right[rightIndex];
                mesh.AddVertex(rightPointf);
            }

            // The centre vertices follow the two rings at indices 2n and 2n+1, so Vertexs.Count -
            // 2 and Vertexs.Count - 1 point at them once they are added.
            bottom = (PointF)shapeOfLowerEllipse.Center;
            mesh.AddVertex(bottom);

            apex = (PointF)shapeOfUpperEllipse.Center;
            mesh.AddVertex(apex);

            // Unlike CreateMeshSideFace, a shown end gets Crossline whichever way it faces, and a
            // hidden end gets None.
            lowerEdgeFlags = hideShapeOfLower == false ? Math.Mesh.FaceEdgeFlags.Crossline : Math.Mesh.FaceEdgeFlags.None;
            upperEdgeFlags = hideShapeOfUpper == false ? Math.Mesh.FaceEdgeFlags.Crossline : Math.Mesh.FaceEdgeFlags.None;
            ringSize = (short)max;
            mesh.AddLoopFace(0, ringSize, ringSize, lowerEdgeFlags, upperEdgeFlags);
            // Each cap fans from its centre vertex around its own ring: the lower cap uses ring
            // start 0 and true, the upper cap ring start ringSize and false.
            mesh.AddCircleFace((short)(mesh.Vertexs.Count - 2), 0, ringSize, true, lowerEdgeFlags);
            mesh.AddCircleFace((short)(mesh.Vertexs.Count - 1), ringSize, ringSize, false, upperEdgeFlags);

            return mesh;
        }

        /// <summary>
        /// Creates a new instance and fills it through Copy, so it carries the base fields and
        /// every field Copy handles.
        /// </summary>
        public override Primitive Clone()
        {
            CylinderPenne newItem;

            newItem = new CylinderPenne();

            newItem.Copy(this);

            return newItem;
        }

        /// <summary>
        /// Copies the base fields first. The cylinder's own fields are taken only when the source
        /// is a CylinderPenne, so any other Primitive type leaves them as they were.
        /// </summary>
        public override void Copy(Primitive sourcePrimitive)
        {
            CylinderPenne actualSourcePrimitive;

            base.Copy(sourcePrimitive);
            actualSourcePrimitive = sourcePrimitive as CylinderPenne;

            if (actualSourcePrimitive != null)
            {
                this.PenColor = actualSourcePrimitive.PenColor;
                this.PenWidth = actualSourcePrimitive.PenWidth;
                this.PenPattern = actualSourcePrimitive.PenPattern;

                this.HatchStyle = actualSourcePrimitive.HatchStyle;
                this.HatchPitch = actualSourcePrimitive.HatchPitch;
                this.HatchWidth = actualSourcePrimitive.HatchWidth;

                this.CGColor = actualSourcePrimitive.CGColor;

                this.HideShapeOfLower = actualSourcePrimitive.HideShapeOfLower;
                this.HideShapeOfUpper = actualSourcePrimitive.HideShapeOfUpper;
                this.ShapeOfLower = actualSourcePrimitive.ShapeOfLower;
                this.AngleOfLower = actualSourcePrimitive.AngleOfLower;
                this.AngleOfUpper = actualSourcePrimitive.AngleOfUpper;
                this.Depth = actualSourcePrimitive.Depth;
            }
        }

        /// <summary>
        /// Loads fields stored under key followed by a field name, using the same names Write uses.
        /// PenColor is read before CGColor so the CGColor fallback can use it.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);

            byte hideBits = 0;

            reader.ReadInt16(key + "PenColor", ref this.PenColor);
            reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
            reader.ReadInt16(key + "PenPattern", ref this.PenPattern);

            reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);

            // When ReadUInt32 returns false, the colour is taken as ARGB from the palette entry at
            // PenColor, or set to 0 if that index is not enabled.
            if (reader.ReadUInt32(key + "CGColor", ref this.CGColor) == false)
            {
                int penColor;
                penColor = this.PenColor;
                if (Application.Colors.IsEnableIndex(penColor) == true)
                {
                    this.CGColor = (uint)Application.Colors[this.PenColor].Color.ToArgb();
                }
                else
                {
                    this.CGColor = 0;
                }
            }

            // Both hide flags arrive packed in one byte and are unpacked only after all the other
            // reads.
            reader.ReadByte(key + "HideShapeBits", ref hideBits);
            reader.ReadVector(key + "Normal", ref this.ShapeOfLower.Normal);
            reader.ReadVector(key + "Vector", ref this.ShapeOfLower.Vector);
            reader.ReadPoint(key + "Center", ref this.ShapeOfLower.Center);
            reader.ReadDouble(key + "Radius", ref this.ShapeOfLower.Radius);
            reader.ReadDouble(key + "Depth", ref this.Depth);

            reader.ReadDouble(key + "AngleOfLower", ref this.AngleOfLower);
            reader.ReadDouble(key + "AngleOfUpper", ref this.AngleOfUpper);

            // Bit 0x01 hides the lower end and bit 0x02 the upper end. Example: 3 sets both flags,
            // 2 sets only the upper.
            this.HideShapeOfLower = (hideBits & 0x01) != 0;
            this.HideShapeOfUpper = (byte)(hideBits & 0x02) >> 1 != 0;
        }

        /// <summary>
        /// Stores the fields under the same key names Read expects, with both hide flags packed
        /// into one byte.
        /// </summary>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);

            byte hideBits = 0;

            // The lower hide flag becomes 0x01, then 0x02 is OR-ed in for the upper; Read unpacks
            // the same bits.
            hideBits = (byte)(this.HideShapeOfLower == false ? 0 : 0x01);
            if (this.HideShapeOfUpper == true)
                hideBits = (byte)(hideBits | 0x02);

            short penColor;
            short penWidth;
            short penPattern;

            short hatchStyle;
            float hatchPitch;
            short hatchWidth;

            uint cgColor;
            double radius;
            double depth;
            double angleOfLower;
            double angleOfUpper;

            penColor = this.PenColor;
            writer.WriteInt16(key + "PenColor", penColor);
            penWidth = this.PenWidth;
            writer.WriteInt16(key + "PenWidth", penWidth);
            penPattern = this.PenPattern;
            writer.WriteInt16(key + "PenPattern", penPattern);

            hatchStyle = this.HatchStyle;
            writer.WriteInt16(key + "HatchStyle", hatchStyle);
            hatchPitch = this.HatchPitch;
            writer.WriteSingle(key + "HatchPitch", hatchPitch);
            hatchWidth = this.HatchWidth;
            writer.WriteInt16(key + "HatchWidth", hatchWidth);

            cgColor = this.CGColor;
            writer.WriteUInt32(key + "CGColor", cgColor);

            // Only the base circle's members, Depth and the two angles are written; the end
            // ellipses are always rebuilt from them.
            writer.WriteByte(key + "HideShapeBits", hideBits);
            writer.WriteVector(key + "Normal", this.ShapeOfLower.Normal);
            writer.WriteVector(key + "Vector", this.ShapeOfLower.Vector);
            writer.WritePoint(key + "Center", this.ShapeOfLower.Center);
            radius = this.ShapeOfLower.Radius;
            writer.WriteDouble(key + "Radius", radius);
            depth = this.Depth;
            writer.WriteDouble(key + "Depth", depth);

            angleOfLower = this.AngleOfLower;
            writer.WriteDouble(key + "AngleOfLower", angleOfLower);
            angleOfUpper = this.AngleOfUpper;
            writer.WriteDouble(key + "AngleOfUpper", angleOfUpper);
        }

        /// <summary>
        /// Produces the display items: an outline pair, an optional hatch and an optional fill. The
        /// shapes and depth are first taken into the drawing surface's frame by its TransformMatrix
        /// and then its TransformScale. With a null surface they stay in model coordinates.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            GdiItem hideGdiItem = null;
            GdiItem showGdiItem;
            Math.Circle shapeOfLower = this.ShapeOfLower;
            Math.Ellipse shapeOfLowerEllipse = this.ShapeOfLowerEllipse;
            Math.Ellipse shapeOfUpperEllipse = this.ShapeOfUpperEllipse;
            PointArray paintArea = null;
            double depth = this.Depth;
            FillItem fillItem;

            if (drawingSurface != null)
            {
                Matrix mat1;
                Matrix mat2;
                Matrix mat3;

                mat1 = drawingSurface.TransformMatrix;
                shapeOfLower *= mat1;
                shapeOfLower *= drawingSurface.TransformScale;

                mat2 = drawingSurface.TransformMatrix;
                shapeOfLowerEllipse *= mat2;
                shapeOfLowerEllipse *= drawingSurface.TransformScale;

                mat3 = drawingSurface.TransformMatrix;
                shapeOfUpperEllipse *= mat3;
                shapeOfUpperEllipse *= drawingSurface.TransformScale;

                depth = drawingSurface.TransformScale * depth;
            }

            showGdiItem = null;
            hideGdiItem = null;

            // A visible outline is made unless NoneShowPart is set. Once the entity's hidden-line
            // pass is finished, it is made only if this primitive opts out of hidden-line
            // processing or its visible part is itself marked hidden.
            if (this.NoneShowPart == false)
            {
                if (drawEntity.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true || this.HideShowPart == true)
                {
                    showGdiItem = new GdiItem();
                    showGdiItem.Hide = this.HideShowPart;
                    showGdiItem.PenColor = this.PenColor;
                    showGdiItem.PenWidth = this.PenWidth;
                    showGdiItem.PenPattern = this.PenPattern;
                }
            }

            // The hidden-line item is always flagged Hide and receives whatever AddDrawItemTo puts
            // on hideItem.
            if (this.NoneHidePart == false)
            {
                hideGdiItem = new GdiItem();
                hideGdiItem.Hide = true;
                hideGdiItem.PenColor = this.PenColor;
                hideGdiItem.PenWidth = this.PenWidth;
                hideGdiItem.PenPattern = this.PenPattern;
            }

            // AddDrawItemTo fills both items in one pass, and each item is added to the entity
            // only if it was created.
            if (showGdiItem != null || hideGdiItem != null)
            {
                this.AddDrawItemTo(showGdiItem, hideGdiItem, shapeOfLower, shapeOfLowerEllipse, shapeOfUpperEllipse, depth, true, envelopeData);

                if (showGdiItem != null)
                {
                    drawEntity.AddGdiItem(showGdiItem);
                }

                if (hideGdiItem != null)
                {
                    drawEntity.AddGdiItem(hideGdiItem);
                }
            }

            paintArea = null;
            // Hatching follows the same visibility test as the outline and also needs a non-zero
            // HatchStyle. A style the lookup cannot find skips the hatch.
            if (this.NoneShowPart == false && this.HatchStyle != 0)
            {
                if (drawEntity.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true || this.HideShowPart == true)
                {
                    paintArea = this.GetPaintAre(shapeOfLower, shapeOfLowerEllipse, shapeOfUpperEllipse, depth);

                    if (paintArea != null)
                    {
                        HatchStyle hatchStyle;
                        float hatchPitch;
                        short hatchStyle1;
                        hatchPitch = this.HatchPitch;
                        hatchStyle1 = this.HatchStyle;
                        hatchStyle = Application.HatchStyles.GetHatchStyle(hatchStyle1, hatchPitch);
                        if (hatchStyle != null)
                        {
                            GdiItem hatchItem;

                            hatchItem = new GdiItem();
                            hatchItem.Hide = this.HideShowPart;
                            hatchItem.PenColor = this.PenColor;
                            // Hatch strokes use pen pattern 1 and a width derived from the style
                            // and HatchWidth, not the outline pen's width and pattern.
                            hatchItem.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
                            hatchItem.PenPattern = 1;
                            hatchItem.AddHatch(paintArea, hatchStyle);

                            drawEntity.AddGdiItem(hatchItem);
                        }
                    }
                }
            }

            // The fill reuses the outline already computed for the hatch when there is one, so
            // GetPaintAre runs at most once per call. A null outline gives no fill.
            if (this.ShowPaint == true && drawEntity.NonePaint == false)
            {
                if (paintArea == null)
                {
                    paintArea = this.GetPaintAre(shapeOfLower, shapeOfLowerEllipse, shapeOfUpperEllipse, depth);
                }

                if (paintArea != null)
                {
                    fillItem = new FillItem();
                    fillItem.PenColor = this.PenColor;
                    fillItem.Alpha = this.AlphaPaint;
                    fillItem.Always = this.AlwaysPaint;
                    fillItem.AddPolyline(paintArea);

                    drawEntity.AddFillItem(fillItem);
                }
            }
        }

        /// <summary>
        /// Overload without envelope data; it passes null.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            this.AddDrawItemsToDrawEntity(drawEntity, drawingSurface, null);
        }

        /// <summary>
        /// Registers the solid with the hidden-line pass. It applies the same surface transforms as
        /// the drawing path, then builds optional outline and hatch lines, then a closed mesh that
        /// goes into the item's mesh lists.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            HiddenEntityItem item;
            HiddenLine hiddenLine;
            Math.Mesh mesh;

            Math.Circle shapeOfLower = this.ShapeOfLower;
            Math.Ellipse shapeOfLowerEllipse = this.ShapeOfLowerEllipse;
            Math.Ellipse shapeOfUpperEllipse = this.ShapeOfUpperEllipse;
            double depth;
            double angleOfLower;
            double angleOfUpper;

            depth = this.Depth;
            angleOfLower = this.AngleOfLower;
            angleOfUpper = this.AngleOfUpper;

            if (drawingSurface != null)
            {
                Matrix mat1;
                Matrix mat2;
                Matrix mat3;

                mat1 = drawingSurface.TransformMatrix;
                shapeOfLower *= mat1;
                shapeOfLower *= drawingSurface.TransformScale;

                mat2 = drawingSurface.TransformMatrix;
                shapeOfLowerEllipse *= mat2;
                shapeOfLowerEllipse *= drawingSurface.TransformScale;

                mat3 = drawingSurface.TransformMatrix;
                shapeOfUpperEllipse *= mat3;
                shapeOfUpperEllipse *= drawingSurface.TransformScale;

                depth = drawingSurface.TransformScale * depth;
            }

            item = new HiddenEntityItem();

            // HiddenLineInEntity is the negation of HL_NotHiddenInEntity, and the cross-line pen
            // copies the outline pen.
            item.HiddenLineInEntity = this.HL_NotHiddenInEntity == false;
            item.CrossLinePenColor = this.PenColor;
            item.CrossLinePenWidth = this.PenWidth;
            item.CrossLinePenPattern = this.PenPattern;

            // Outline and hatch lines are produced only when the visible part is shown, is not
            // itself hidden, takes part in hidden-line processing, and the entity has not finished
            // its pass.
            if (this.NoneShowPart == false)
            {
                if (this.HideShowPart == false)
                {
                    if (this.HL_NoneHiddenLine == false)
                    {
                        if (hiddenEntity.FinishedHiddenLine == false)
                        {
                            HatchStyle hatchStyle;

                            hiddenLine = new HiddenLine();
                            hiddenLine.PenColor = this.PenColor;
                            hiddenLine.PenWidth = this.PenWidth;
                            hiddenLine.PenPattern = this.PenPattern;

                            // Only a show item is passed, so this line receives the visible
                            // outline with no hidden counterpart.
                            this.AddDrawItemTo(hiddenLine, null, shapeOfLower, shapeOfLowerEllipse, shapeOfUpperEllipse, depth, false, envelopeData);
                            item.HiddenLines.Add(hiddenLine);

                            if (this.HatchStyle != 0)
                            {
                                hatchStyle = Application.HatchStyles.GetHatchStyle(this.HatchStyle, this.HatchPitch);
                                if (hatchStyle != null)
                                {
                                    hiddenLine = new HiddenLine();
                                    hiddenLine.PenColor = this.PenColor;
                                    hiddenLine.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
                                    hiddenLine.PenPattern = 1;
                                    
                                    // An end is hatched when it is shown and its ellipse normal
                                    // points at least 0.001 toward the side that AddDrawItemTo
                                    // draws in full: negative Z for the lower end, positive Z for
                                    // the upper.
                                    if (shapeOfLowerEllipse.Normal.Z <= -0.001 && this.HideShapeOfLower == false)
                                    {
                                        hiddenLine.AddHatch(shapeOfLowerEllipse, hatchStyle);
                                    }

                                    if (shapeOfUpperEllipse.Normal.Z >= 0.001 && this.HideShapeOfUpper == false)
                                    {
                                        hiddenLine.AddHatch(shapeOfUpperEllipse, hatchStyle);
                                    }

                                    // The curved side is hatched only outside the near-XY case.
                                    // Passing true for both hide flags gives its side mesh None
                                    // edge flags.
                                    if (shapeOfLower.Normal.IsNearXY() == false)
                                    {
                                        mesh = CylinderPenne.CreateMeshSideFace(shapeOfLowerEllipse, shapeOfUpperEllipse, depth, true, true);
                                        if (mesh != null)
                                        {
                                            hiddenLine.AddHatch(mesh, hatchStyle);
                                        }
                                    }

                                    item.HiddenLines.Add(hiddenLine);
                                }
                            }
                        }
                    }
                }
            }

            bool hideShapeOfUpper;
            bool hideShapeOfLower;

            hideShapeOfUpper = this.HideShapeOfUpper;
            hideShapeOfLower = this.HideShapeOfLower;
            // Back faces are deleted and unused vertices purged before use. The same mesh object
            // then goes into each list that the HL flags allow.
            mesh = CreateMesh(Calc.DefaultDivideSetting, shapeOfLower, angleOfLower, angleOfUpper, depth, hideShapeOfLower, hideShapeOfUpper, 0);

            mesh.DeleteBackFace();
            mesh.PurgeVertex();

            if (this.HL_NoneHideMesh == false)
            {
                item.HideMeshes.Add(mesh);

                // A second, grown mesh is built only when gap hiding is allowed and the entity's
                // Gap is above zero. It uses the same tilts and hide flags as the first.
                if (this.HL_NoneGapHideMesh == false)
                {
                    float gap;

                    gap = hiddenEntity.Gap;
                    if (gap > 0.0)
                    {
                        Math.Mesh mesh2;
                        mesh2 = CreateMesh(Calc.DefaultDivideSetting, shapeOfLower, angleOfLower, angleOfUpper, depth, hideShapeOfLower, hideShapeOfUpper, gap);

                        mesh2.DeleteBackFace();
                        mesh2.PurgeVertex();

                        item.GapHideMeshes.Add(mesh2);
                    }
                }
            }

            if (this.HL_NoneCrossLineMesh == false)
            {
                item.CrossLineMeshes.Add(mesh);
            }

            if (this.HL_NoneHideMeshInEntity == false)
            {
                item.HideMeshesInEntity.Add(mesh);
            }

            if (this.HL_NoneCrossLineMeshInEntity == false)
            {
                item.CrossLineMeshesInEntity.Add(mesh);
            }

            hiddenEntity.Add(item);
        }

        /// <summary>
        /// Overload without envelope data; it passes null.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(
           HiddenEntity hiddenEntity,
           IDrawingSurface drawingSurface)
        {
            this.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface, null);
        }

        /// <summary>
        /// Builds one shading item when the visible part is shown and not hidden. The item holds a
        /// triangle band for the side with per-vertex normals, plus each end ellipse that is not
        /// hidden, coloured with CGColor. It works from the stored shapes without any surface
        /// transform.
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            if (NoneShowPart == false && HideShowPart == false)
            {
                ShadingItem item = new ShadingItem();
                int point;
                int start;
                int end;

                Math.Ellipse ellipse1 = this.ShapeOfLowerEllipse;
                Math.Ellipse ellipse2 = this.ShapeOfUpperEllipse;

                Math.Point v2 = new Math.Point();

                Math.Point posit;

                item.Color = this.CGColor;
                item.AlphaType = this.ShadingAlphaType;

                // Both rims are divided with the application's shading divide setting, then
                // matched to the larger point count so the triangle loop can pair vertices by
                // index.
                PointArray points1 = ellipse1.Divide(Application.ShadingSettings.DivideSetting);
                PointArray points2 = ellipse2.Divide(Application.ShadingSettings.DivideSetting);
                PointArray normals1 = new PointArray();
                PointArray normals2 = new PointArray();

                double len;
                double an;
                Math.Point v3;
                Math.Point v4;
                Math.Circle sc = this.ShapeOfLower;

                // sc is moved back along the axis by |tan(AngleOfLower)|·radius, the furthest the
                // cut lower face reaches. Example: radius 10 at 45° moves it by 10.
                len = sc.Radius;
                an = System.Math.Abs(System.Math.Tan(Angle.ToRadian(this.AngleOfLower))) * len;
                v4 = sc.Normal * an;
                sc.Center -= v4;

                point = points1.Count;
                if (points1.Count > points2.Count)
                {
                    points2 = ellipse2.Divide(point);
                }
                else
                {
                    point = points2.Count;
                    points1 = ellipse1.Divide(point);
                }

                // Each side normal points from the axis out to a rim point. len is the distance
                // from the point to sc.Project of it and is used as the point's height along the
                // axis above the moved-back sc. posit is the axis point at that height, and the
                // normalized difference is the radial normal. Example: a lower rim point 10 behind
                // the lower centre, with radius 10 at 45°, gets len 0 and posit at sc.Center.
                start = 0;
                if (0 < point)
                {
                    do
                    {
                        Math.Point v;

                        Math.Point v13;
                        Math.Point v14;

                        PointArray pointarray;

                        v13 = points1[start];
                        v14 = sc.Project(v13);
                        v = points1[start];
                        len = v14.Distance(v);

                        // The height offset uses the base ShapeOfLower.Normal, so posit stays on
                        // the untilted axis for both rims.
                        v3 = this.ShapeOfLower.Normal * len;
                        posit = sc.Center + v3;

                        v2 = points1[start] - posit;
                        v2.Normalize();

                        pointarray = normals1;
                        pointarray.Add(v2);
                        start = start + 1;
                    } while (start < point);
                }

                // start is the item's vertex count before the lower ring is added, so the loop
                // indexes this item's own vertices: the lower ring at start and the upper ring at
                // start + point.
                start = item.VertexCount;
                item.AddVertex(points1, normals1);

                end = 0;
                if (0 < point)
                {
                    do
                    {
                        Math.Point v5;
                        Math.Point v7;
                        Math.Point v8;
                        Math.Point v11;
                        Math.Point v12;

                        PointArray upperNormals;

                        v11 = points2[end];
                        v12 = sc.Project(v11);
                        v5 = points2[end];
                        len = v12.Distance(v5);

                        v7 = this.ShapeOfLower.Normal * len;
                        v8 = sc.Center + v7;

                        v2 = points2[end] - v8;
                        v2.Normalize();

                        upperNormals = normals2;
                        upperNormals.Add(v2);

                        end = end + 1;
                    } while (end < point);
                }

                item.AddVertex(points2, normals2);
                item.AddTriangleLoop((short)start, (short)(start + point), (short)point);

                if (this.HideShapeOfLower == false)
                {
                    // The lower ellipse's normal is reversed before the ellipse is added, so that
                    // cap faces away from the upper end. The edge-line option comes from the
                    // settings for the entity's material type.
                    ellipse1.Normal.Reverse();
                    item.AddPrimitive(ellipse1, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType));
                }

                if (this.HideShapeOfUpper == false)
                {
                    item.AddPrimitive(ellipse2, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType));
                }

                shadingEntity.Add(item);
            }
        }

        /// <summary>
        /// Breaks the solid into 2D primitives in model coordinates. The outline and hatch are
        /// built through a PrimitiveCreator, and each result is exploded again; an optional paint
        /// area follows. A bounding box entirely outside the settings' range yields an empty list.
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            PrimitiveCreator tempEnt;
            PrimitiveList list;
            PointArray paintArea;

            Box bb;

            Math.Ellipse shapeOfUpperEllipse;
            Math.Ellipse shapeOfLowerEllipse;

            list = new PrimitiveList();

            bb = this.GetBoundingBox();
            if (explode2DSettings.Range.Contains3D(bb) != Math.Rectangle.ContainsRes.Out)
            {
                paintArea = null;

                if (this.NoneShowPart == false && this.HideShowPart == false && explode2DSettings.PaintOnly == false)
                {
                    // Outline and hatch are skipped in a paint-only pass, and after a finished
                    // hidden-line pass unless this primitive opts out of hidden-line processing.
                    if (explode2DSettings.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true)
                    {
                        tempEnt = new PrimitiveCreator();
                        tempEnt.PenColor = this.PenColor;
                        tempEnt.PenWidth = this.PenWidth;
                        tempEnt.PenPattern = this.PenPattern;

                        shapeOfUpperEllipse = this.ShapeOfUpperEllipse;
                        shapeOfLowerEllipse = this.ShapeOfLowerEllipse;

                        this.AddDrawItemTo(tempEnt, null, this.ShapeOfLower, shapeOfLowerEllipse, shapeOfUpperEllipse, this.Depth, true, envelopeData);
                        foreach (Primitive enti in tempEnt.List)
                        {
                            // Each generated primitive inherits this primitive's HL_NoneHiddenLine
                            // before it is exploded, and receives null envelope data.
                            enti.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                            list.AddRange(enti.Explode2D(explode2DSettings, null));
                        }

                        if (this.HatchStyle != 0)
                        {
                            Math.Ellipse el1;
                            Math.Ellipse el2;

                            el1 = this.ShapeOfUpperEllipse;
                            el2 = this.ShapeOfLowerEllipse;
                            // paintArea is kept so the paint step below can reuse it instead of
                            // building it again.
                            paintArea = this.GetPaintAre(this.ShapeOfLower, el2, el1, this.Depth);
                            if (paintArea != null)
                            {
                                HatchStyle hatchStyle1;
                                float hatchPitch;
                                short hatchStyle;

                                hatchPitch = this.HatchPitch;
                                hatchStyle = this.HatchStyle;
                                hatchStyle1 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                                if (hatchStyle1 != null)
                                {
                                    tempEnt = new PrimitiveCreator();
                                    tempEnt.PenColor = this.PenColor;
                                    tempEnt.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle1, this.HatchWidth);
                                    tempEnt.PenPattern = 1;
                                    tempEnt.AddHatch(paintArea, hatchStyle1);

                                    foreach (Primitive enti in tempEnt.List)
                                    {
                                        enti.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                                        list.AddRange(enti.Explode2D(explode2DSettings, null));
                                    }
                                }
                            }
                        }
                    }
                }

                //Paint
                if (this.ShowPaint == true)
                {
                    // Paint is produced unless the settings suppress it, and AlwaysPaint overrides
                    // that suppression.
                    if (explode2DSettings.NonePaint == false || this.AlwaysPaint == true)
                    {
                        // The paint-only pass leaves out always-paint fills, which already come out
                        // with the outline.
                        if (explode2DSettings.PaintOnly == false || this.AlwaysPaint == false)
                        {
                            tempEnt = new PrimitiveCreator();
                            tempEnt.PenColor = this.PenColor;
                            tempEnt.AlphaPaint = this.AlphaPaint;
                            tempEnt.AlwaysPaint = this.AlwaysPaint;

                            if (paintArea == null)
                            {
                                Math.Ellipse el1;
                                Math.Ellipse el2;

                                el1 = this.ShapeOfUpperEllipse;
                                el2 = this.ShapeOfLowerEllipse;
                                paintArea = this.GetPaintAre(this.ShapeOfLower, el2, el1, this.Depth);
                            }
                            if (paintArea != null)
                            {
                                tempEnt.AddPaint(paintArea);
                            }
                            foreach (Primitive enti in tempEnt.List)
                            {
                                list.AddRange(enti.Explode2D(explode2DSettings, null));
                            }
                        }
                    }
                }
                //Paint end
            }

            return list;
        }
        /// <summary>
        /// Registers snap points and lines. For the lower ellipse, the upper ellipse and the
        /// mid-height circle it adds the centre, four get_Edge points and four points at 45°, 135°,
        /// 225° and 315°. It also adds both end ellipses as lines and two side lines joining the
        /// ends.
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            double angle1;
            double angle2;
            double angle3;
            Math.Ellipse ellipse;

            Math.Ellipse ue;
            Math.Ellipse le;

            ue = this.ShapeOfUpperEllipse;
            le = this.ShapeOfLowerEllipse;

            ellipse = le;
            searchPoints.AddPrimitivePoint(ellipse.Center, drawingSurface);

            for (int i = 0; i < 4; i++)
            {
                le = this.ShapeOfLowerEllipse;

                Math.Point point11;

                point11 = le.get_Edge(i);
                searchPoints.AddPrimitivePoint(point11, drawingSurface);
            }

            for (int i = 0; i < 4; i++)
            {
                le = this.ShapeOfLowerEllipse;

                Math.Point point12;

                point12 = le.GetPointInCircumference(i * 90.0 + 45.0);
                searchPoints.AddPrimitivePoint(point12, drawingSurface);
            }

            Math.Ellipse elli;
            elli = ue;
            searchPoints.AddPrimitivePoint(elli.Center, drawingSurface);

            for (int i = 0; i < 4; i++)
            {
                ue = this.ShapeOfUpperEllipse;

                Math.Point point7;

                point7 = ue.get_Edge(i);
                searchPoints.AddPrimitivePoint(point7, drawingSurface);
            }

            for (int i = 0; i < 4; i++)
            {
                ue = this.ShapeOfUpperEllipse;

                Math.Point point8;

                point8 = ue.GetPointInCircumference(i * 90.0 + 45.0);
                searchPoints.AddPrimitivePoint(point8, drawingSurface);
            }

            Math.Circle circ;
            circ = this.ShapeOfCenter;
            searchPoints.AddPrimitivePoint(circ.Center, drawingSurface);

            for (int i = 0; i < 4; i++)
            {
                Math.Circle shapeOfCenter = this.ShapeOfCenter;

                Math.Point point3;

                point3 = shapeOfCenter.get_Edge(i);
                searchPoints.AddPrimitivePoint(point3, drawingSurface);
            }

            for (int i = 0; i < 4; i++)
            {
                Math.Circle shapeOfCenter = this.ShapeOfCenter;

                Math.Point point4;

                point4 = shapeOfCenter.GetPointInCircumference(i * 90.0 + 45.0);
                searchPoints.AddPrimitivePoint(point4, drawingSurface);
            }

            searchPoints.AddPrimitiveLine(this.ShapeOfLowerEllipse, drawingSurface);
            searchPoints.AddPrimitiveLine(this.ShapeOfUpperEllipse, drawingSurface);

            // Side-line direction. With no surface it is the base Vector. With a surface, the
            // normal is taken into view space, the direction from Vertical() is formed there, and
            // the reverse matrix brings it back, so the side lines follow the current view.
            Math.Point offset = this.ShapeOfLower.Vector;
            if (drawingSurface != null)
            {
                Matrix mat;

                offset = this.ShapeOfLower.Normal;
                mat = drawingSurface.TransformMatrix;
                offset *= mat;

                offset = offset.Vertical();
                mat = drawingSurface.TransformReverseMatrix;
                offset *= mat;
            }

            Math.Point point6;
            point6 = offset + this.ShapeOfLower.Center;

            Math.Ellipse e2;
            e2 = this.ShapeOfLowerEllipse;
            // angle1 is the lower ellipse's angle of the point offset from the lower centre,
            // brought into a full turn by Angle.Revise360. angle2 is the opposite angle. Example:
            // 30° gives 210°.
            angle1 = e2.GetAngle(point6);
            angle1 = Angle.Revise360(angle1);

            angle2 = Angle.Revise360(angle1 + 180);

            Math.Point point9;

            Math.Point point10;
            Math.Ellipse ue2;
            ue2 = this.ShapeOfUpperEllipse;
            point10 = offset + ue2.Center;

            Math.Ellipse elli2;
            elli2 = this.ShapeOfUpperEllipse;
            angle3 = elli2.GetAngle(point10);
            angle3 = Angle.Revise360(angle3);
            Angle.Revise360(angle3 + 180);

            // Both angles are rounded, and then the same angle taken on each ellipse gives the two
            // ends of one side line.
            angle1 = Calc.Round(angle1);
            angle2 = Calc.Round(angle2);

            Math.Ellipse e1;
            e1 = this.ShapeOfUpperEllipse;
            point9 = e1.GetPointInCircumference(angle1);

            Math.Point point5;
            point5 = this.ShapeOfLowerEllipse.GetPointInCircumference(angle1);
            searchPoints.AddPrimitiveLine(point5, point9, drawingSurface);

            Math.Point point;

            Math.Point point2;
            Math.Ellipse ue3;
            ue3 = this.ShapeOfUpperEllipse;
            point = ue3.GetPointInCircumference(angle2);

            Math.Ellipse shapeOfLowerEllipse = this.ShapeOfLowerEllipse;
            point2 = shapeOfLowerEllipse.GetPointInCircumference(angle2);
            searchPoints.AddPrimitiveLine(point2, point, drawingSurface);
        }

        /// <summary>
        /// Runs the outline through AddDrawItemTo only so envelopeData receives it. The GdiItem
        /// built here is not added to any entity.
        /// </summary>
        public override void CheckEnvelopeData(IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            GdiItem item;
            Math.Circle shapeOfLower = this.ShapeOfLower;
            Math.Ellipse shapeOfLowerEllipse = this.ShapeOfLowerEllipse;
            Math.Ellipse shapeOfUpperEllipse = this.ShapeOfUpperEllipse;
            double depth = this.Depth;

            if (drawingSurface != null)
            {
                Matrix mat1 = drawingSurface.TransformMatrix;
                shapeOfLower *= mat1;
                shapeOfLower *= drawingSurface.TransformScale;

                Matrix mat2 = drawingSurface.TransformMatrix;
                shapeOfLowerEllipse *= mat2;
                shapeOfLowerEllipse *= drawingSurface.TransformScale;

                Matrix mat3 = drawingSurface.TransformMatrix;
                shapeOfUpperEllipse *= mat3;
                shapeOfUpperEllipse *= drawingSurface.TransformScale;

                depth = drawingSurface.TransformScale * depth;
            }

            item = new GdiItem();
            item.Hide = this.HideShowPart;
            item.PenColor = this.PenColor;
            item.PenWidth = this.PenWidth;
            item.PenPattern = this.PenPattern;

            AddDrawItemTo(item, null, shapeOfLower, shapeOfLowerEllipse, shapeOfUpperEllipse, depth, true, envelopeData);
        }


        /// <summary>
        /// Only ShapeOfLower moves; the upper end follows from it, so Depth and both tilts stay as
        /// they are.
        /// </summary>
        public override void Move(Math.Point vector)
        {
            ShapeOfLower.Move(vector);
        }

        /// <summary>
        /// Rotating the base circle carries the axis, and with it both tilted ends, since the ends
        /// are rebuilt from its frame.
        /// </summary>
        public override void Rotate(Matrix mat)
        {
            ShapeOfLower.Rotate(mat);
        }

        /// <summary>
        /// Scales the base circle and Depth together so the proportions hold; the tilt angles are
        /// unchanged.
        /// </summary>
        public override void Scale(double scale)
        {
            ShapeOfLower.Scale(scale);
            this.Depth = this.Depth * scale;
        }

        /// <summary>
        /// Only the base circle is mirrored; Depth and both tilt angles keep their values.
        /// </summary>
        public override void Reverse(bool x, bool y, bool z)
        {
            ShapeOfLower.Reverse(x, y, z);
        }

        /// <summary>
        /// Returns a box in the base circle's frame, 2·radius wide and high and Depth deep. Each
        /// tilted end extends the depth by |tan(angle)|·radius, and the lower extension also moves
        /// the centre back. Example: radius 10, Depth 50, lower 45° and upper 0° give depth 60 with
        /// the centre 10 behind the lower centre.
        /// </summary>
        public override Box GetBoundingBox()
        {
            double angleOfLower;
            double angleOfUpper;
            Math.Point vector;
            double length;
            Box result;

            result = new Box();
            result.Center = this.ShapeOfLower.Center;
            result.Normal = this.ShapeOfLower.Normal;
            result.Vector = this.ShapeOfLower.Vector;

            length = this.ShapeOfLower.Radius * 2;
            result.Width = length;
            result.Height = length;
            result.Depth = this.Depth;

            angleOfLower = this.AngleOfLower;
            if (angleOfLower != 0.0)
            {
                double l1;

                length = this.ShapeOfLower.Radius;
                l1 = System.Math.Abs(System.Math.Tan(Angle.ToRadian(angleOfLower))) * length;
                result.Depth = result.Depth + l1;
                vector = result.Normal * l1;
                result.Center -= vector;
            }

            angleOfUpper = this.AngleOfUpper;
            if (angleOfUpper != 0.0)
            {
                double l1;

                length = this.ShapeOfLower.Radius;
                l1 = System.Math.Abs(System.Math.Tan(Angle.ToRadian(angleOfUpper))) * length;
                result.Depth = result.Depth + l1;
            }

            return result;
        }


        /// <summary>
        /// Publishes the editable fields under targetName followed by a field name. The hide flags
        /// go out as two separate bools, not the packed byte Write uses, and SetParameter reads
        /// back the same names.
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            double angleOfUpper;
            double angleOfLower;
            double depth;
            double radius;
            bool hideShapeOfUpper;
            bool hideShapeOfLower;
            uint cgColor;
            float hatchPitch;
            short hatchWidth;

            short penColor = this.PenColor;
            parameter.SetValue(targetName + "PenColor", penColor);
            short penWidth = this.PenWidth;
            parameter.SetValue(targetName + "PenWidth", penWidth);
            short penPattern = this.PenPattern;
            parameter.SetValue(targetName + "PenPattern", penPattern);

            short hatchStyle = this.HatchStyle;
            parameter.SetValue(targetName + "HatchStyle", hatchStyle);
            hatchPitch = this.HatchPitch;
            parameter.SetValue(targetName + "HatchPitch", hatchPitch);
            hatchWidth = this.HatchWidth;
            parameter.SetValue(targetName + "HatchWidth", hatchWidth);
            cgColor = this.CGColor;
            parameter.SetValue(targetName + "CGColor", cgColor);
            hideShapeOfLower = this.HideShapeOfLower;
            parameter.SetValue(targetName + "HideShapeOfLower", hideShapeOfLower);
            hideShapeOfUpper = this.HideShapeOfUpper;
            parameter.SetValue(targetName + "HideShapeOfUpper", hideShapeOfUpper);

            parameter.SetValue(targetName + "Center", this.ShapeOfLower.Center);
            parameter.SetValue(targetName + "Normal", this.ShapeOfLower.Normal);
            parameter.SetValue(targetName + "Vector", this.ShapeOfLower.Vector);
            radius = this.ShapeOfLower.Radius;
            parameter.SetValue(targetName + "Radius", radius);
            depth = this.Depth;
            parameter.SetValue(targetName + "Depth", depth);
            angleOfLower = this.AngleOfLower;
            parameter.SetValue(targetName + "AngleOfLower", angleOfLower);
            angleOfUpper = this.AngleOfUpper;
            parameter.SetValue(targetName + "AngleOfUpper", angleOfUpper);
        }

        /// <summary>
        /// Reads the names GetParameter writes straight into the fields by ref, including the base
        /// circle's centre, axes and radius.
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
            parameter.GetValue(targetName + "Radius", ref this.ShapeOfLower.Radius);
            parameter.GetValue(targetName + "Depth", ref this.Depth);
            parameter.GetValue(targetName + "AngleOfLower", ref this.AngleOfLower);
            parameter.GetValue(targetName + "AngleOfUpper", ref this.AngleOfUpper);
        }

        /// <summary>
        /// The only parametric point exposed is the base circle centre.
        /// </summary>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            parameter.SetValue(targetName + "Center", this.ShapeOfLower.Center);
        }

        /// <summary>
        /// Matches the requested axis to the nearest of the base circle's Vector, YVector and
        /// Normal. An XY match exposes Radius, a Z match exposes Depth, and any other result
        /// exposes nothing.
        /// </summary>
        public override void GetParametricAxisParameter(
            Math.Point[] vectorBaseAxis,
            ParameterAxis axis,
            string targetName,
            SettingsProvider parameter)
        {
            double depth;
            double radius;
            ParameterAxis nearAxis;
            Math.Point[] vectorTargetAxis;

            vectorTargetAxis = new Math.Point[3];
            vectorTargetAxis[0] = this.ShapeOfLower.Vector;
            vectorTargetAxis[1] = this.ShapeOfLower.YVector;
            vectorTargetAxis[2] = this.ShapeOfLower.Normal;

            nearAxis = GetNearAxis(axis, vectorBaseAxis, vectorTargetAxis);

            switch (nearAxis)
            {
                case ParameterAxis.XY:
                    radius = this.ShapeOfLower.Radius;
                    parameter.SetValue(targetName + "Radius", radius);
                    break;
                case ParameterAxis.Z:
                    depth = this.Depth;
                    parameter.SetValue(targetName + "Depth", depth);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// These accessors read and write the pen, hatch and colour fields directly, with no range
        /// checks.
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
        /// True only when both tilt angles are exactly 0, giving a straight cylinder with square
        /// ends.
        /// </summary>
        public override bool IsIfcSweptShape()
        {
            if (this.AngleOfLower == 0 && this.AngleOfUpper == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the radius or Depth is below 0.1.
        /// </summary>
        public override bool IsIfcSurfaceModelShape()
        {
            if (this.ShapeOfLower.Radius < 0.1 || this.Depth < 0.1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The base point is the mid-height centre, not the lower centre.
        /// </summary>
        public override Math.Point GetBasePoint()
        {
            Math.Circle circ;
            circ = this.ShapeOfCenter;
            return circ.Center;
        }

        /// <summary>
        /// Compares geometry only: the base circle, Depth and both tilts within epsilon. Pen,
        /// hatch, colour and hide flags are not compared, and a primitive of any other type is
        /// never near.
        /// </summary>
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            CylinderPenne primitive2 = primitive as CylinderPenne;

            if (primitive2 == null)
                return false;

            if (this.ShapeOfLower.IsNear(primitive2.ShapeOfLower, epsilon) == false)
            {
                return false;
            }

            if (Calc.IsNearValue(this.Depth, primitive2.Depth, epsilon) == false)
            {
                return false;
            }

            if (Calc.IsNearValue(this.AngleOfLower, primitive2.AngleOfLower, epsilon) == false)
            {
                return false;
            }

            if (Calc.IsNearValue(this.AngleOfUpper, primitive2.AngleOfUpper, epsilon) == false)
            {
                return false;
            }

            return true;
        }
    }
}
