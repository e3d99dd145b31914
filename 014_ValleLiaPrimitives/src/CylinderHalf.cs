/*
 * Defines a half-cylinder solid from one base arc (ShapeOfLower) and an extrusion length (Depth)
 * along that arc's Normal, and turns it into line and hatch draw items, hidden-line meshes, shaded
 * triangles, exploded 2D primitives and snap points. The drawing, hidden-line and explode paths
 * first fold the arc's StartAngle into its Vector so that angle 0 lies on Vector. GetDirectionFlag
 * then packs into one byte which way each of the arc's three axes leans in Z. That byte drives
 * AddDrawItemTo, which routes each outline piece to a visible or a hidden sink, and GetPaintAre,
 * which builds the fill and hatch polygons. The two static mesh builders give a side-only mesh for
 * hatching and a closed mesh for hiding and cross lines. Copy, Read/Write and
 * GetParameter/SetParameter each carry the pen, hatch, colour, hide flags, arc and depth, so a new
 * field needs adding to all of them.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

using System.Collections.Generic;

namespace ValleLia.Primitives
{
    /// <summary>
    /// Solid whose bottom face is bounded by ShapeOfLower plus its diameter, and whose top is the
    /// same outline moved Depth along ShapeOfLower.Normal. Every derived shape (ShapeOfUpper, the
    /// centre lines, the meshes) is computed again from these two values on each call and is never
    /// stored.
    /// </summary>
    [Serializable]
    public class CylinderHalf : Primitive
    {
        public CylinderHalf() { }

        /// <summary>
        /// Pen values are used for outlines, for hatch lines (with PenPattern forced to 1 and the
        /// width taken from the hatch style) and as the paint colour. A HatchStyle of 0 turns
        /// hatching off in every path.
        /// </summary>
        public short PenColor, PenWidth, PenPattern, HatchStyle;
        public float HatchPitch;
        public short HatchWidth;
        /// <summary>
        /// Colour used for shading. When a stored record has no CGColor entry, Read derives it from
        /// the palette entry of PenColor.
        /// </summary>
        public uint CGColor;

        /// <summary>
        /// Each flag suppresses one face on its own. A suppressed face's outline is not dropped
        /// from drawing but goes to the hidden sink instead. Read and Write pack the three flags
        /// into bits 1, 2 and 4 of one byte.
        /// </summary>
        public bool HideShapeOfLower, HideShapeOfUpper, HideShapeOfSide;
        /// <summary>
        /// Base arc of the solid. The drawing code splits its arcs into sweeps that add up to 180
        /// degrees and takes the diameter from the points at 0 and 180 degrees, so it treats this
        /// arc as a half circle that starts at Vector.
        /// </summary>
        public Math.Arc ShapeOfLower;
        /// <summary>
        /// Rebuilt on every read from ShapeOfLower and Depth. Setting a value on the result does
        /// not change the primitive.
        /// </summary>
        public Math.Arc ShapeOfUpper
        {
            get
            {
                Math.Arc upper = ShapeOfLower;
                upper.Center += ShapeOfLower.Normal * Depth;
                return upper;
            }
        }
        /// <summary>
        /// Extrusion length along ShapeOfLower.Normal. Scale multiplies it, and the gap variant of
        /// CreateMesh grows it by twice the gap.
        /// </summary>
        public double Depth;
        /// <summary>
        /// The chord between the arc points at 0 and 180 degrees, which is the straight edge of the
        /// half disc. AddSearchPoints offers it as a snap line.
        /// </summary>
        public Math.Line CenterLineOfLower
        {
            get
            {
                Math.Point p0 = ShapeOfLower.GetPointInCircumference(0.0);
                Math.Point p1 = ShapeOfLower.GetPointInCircumference(180.0);
                return new Math.Line(p0, p1);
            }
        }

        /// <summary>
        /// Both ends are moved by the same Normal * Depth offset that ShapeOfUpper uses, so this
        /// chord stays the straight edge of the top face.
        /// </summary>
        public Math.Line CenterLineOfUpper
        {
            get
            {
                Math.Line line = CenterLineOfLower;
                Math.Point trans = ShapeOfLower.Normal * Depth;
                line.S += trans;
                line.E += trans;
                return line;
            }
        }

        public override bool Is2D => false;

        /// <summary>
        /// Splits the outline into visible and hidden pieces in five groups: lower arc, lower
        /// chord, upper arc, upper chord, and the two straight side lines that join the chord ends.
        /// The choice for each group depends on the direction byte from GetDirectionFlag and on the
        /// three hide flags. Either sink may be null, and every add is guarded, so the hidden-line
        /// and explode callers pass null to collect only the visible pieces.
        /// </summary>
        private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Arc shapeOfLower, double depth, byte direction)
        {
            // p0 and p1 are the chord ends at angles 0 and 180 on the base; p2 and p3 are the same
            // points on the top face.
            Math.Point vector0 = shapeOfLower.Vector * shapeOfLower.Radius;
            Math.Point p0 = shapeOfLower.Center + vector0;
            Math.Point p1 = shapeOfLower.Center - vector0;
            Math.Point trans = shapeOfLower.Normal * depth;
            Math.Point p2 = p0 + trans;
            Math.Point p3 = p1 + trans;
            Math.Arc upper = shapeOfLower;
            upper.Center += trans;
            Math.Point ycenter = new Math.Point(0, 0, 0);
            Math.Point yesM = new Math.Point(0, 0, 0);
            double yesR = 0.0;
            // Bits 16 and 32 mean Vector itself leans in Z. In that case the curved side has a
            // silhouette inside the arc, and the arcs must be split there.
            byte sideFlags = (byte)(direction & 0x30);
            if (sideFlags != 0)
            {
                // Silhouette point on the base. It is Normal.Vertical() scaled by the radius,
                // flipped when bit 16 is set, and placed at the arc centre. yesM is the matching
                // point on the top face.
                ycenter = shapeOfLower.Normal.Vertical() * shapeOfLower.Radius;
                if ((direction & (byte)0x10) != 0)
                    ycenter.Reverse();
                ycenter += shapeOfLower.Center;
                yesM = ycenter + trans;
                // yesR is the silhouette's angle on the base arc. The split arcs below use it as
                // the sweep of one part and 180 - yesR as the sweep of the rest, so the two parts
                // together cover the half arc exactly.
                yesR = shapeOfLower.GetAngle(ycenter);
            }
            // The lower group is skipped only when the byte is exactly 2, meaning the normal
            // points +Z and neither in-plane axis leans.
            if (direction != 2)
            {
                if (!HideShapeOfLower)
                {
                    // Branch order decides the result when several bits are set. A normal leaning
                    // -Z shows the whole arc first. Otherwise a Vector lean splits the arc at
                    // yesR. Otherwise a YVector lean in +Z shows the arc and a lean in -Z hides
                    // it.
                    if ((direction & 1) != 0)
                    {
                        showItem?.AddArc(shapeOfLower);
                    }
                    else
                    {
                        // Bit 32 shows the part from the start up to the silhouette and hides the
                        // rest. With yesR = 60, the part from 0 to 60 is shown and the part from
                        // 60 to 180 is hidden. Bit 16 below does the reverse.
                        if ((direction & 32) != 0)
                        {
                            Math.Arc a = shapeOfLower;
                            a.SweepAngle = yesR;
                            showItem?.AddArc(a);
                            a.StartAngle = yesR;
                            a.SweepAngle = 180.0 - yesR;
                            hideItem?.AddArc(a);
                        }
                        else
                        {
                            if ((direction & 16) != 0)
                            {
                                Math.Arc a = shapeOfLower;
                                a.SweepAngle = yesR;
                                hideItem?.AddArc(a);
                                a.StartAngle = yesR;
                                a.SweepAngle = 180.0 - yesR;
                                showItem?.AddArc(a);
                            }
                            else
                            {
                                if ((direction & 8) != 0)
                                    showItem?.AddArc(shapeOfLower);
                                else
                                {
                                    if ((direction & 4) != 0)
                                        hideItem?.AddArc(shapeOfLower);
                                }
                            }
                        }
                    }
                }
                else
                    hideItem?.AddArc(shapeOfLower);
                // The lower chord is shown for bits 1 or 4 and hidden for bit 8. If either the
                // lower face or the side is flagged hidden, it is always sent to the hidden sink.
                if (!HideShapeOfLower && !HideShapeOfSide)
                {
                    if ((direction & 1) != 0)
                        showItem?.AddLine(p0, p1);
                    else
                    {
                        if ((direction & 4) != 0)
                        {
                            showItem?.AddLine(p0, p1);
                        }
                        else
                        {
                            if ((direction & 8) != 0)
                                hideItem?.AddLine(p0, p1);
                        }
                    }
                }
                else
                    hideItem?.AddLine(p0, p1);
            }
            // The upper group is skipped only when the byte is exactly 1. It uses the same rules
            // as the lower group, with bit 2 taking the place of bit 1.
            if (direction != 1)
            {
                if (!HideShapeOfUpper)
                {
                    if ((direction & 2) != 0)
                    {
                        showItem?.AddArc(upper);
                    }
                    else
                    {
                        if ((direction & 32) != 0)
                        {
                            Math.Arc a = upper;
                            a.SweepAngle = yesR;
                            showItem?.AddArc(a);
                            a.StartAngle = yesR;
                            a.SweepAngle = 180.0 - yesR;
                            hideItem?.AddArc(a);
                        }
                        else
                        {
                            if ((direction & 16) != 0)
                            {
                                Math.Arc a = upper;
                                a.SweepAngle = yesR;
                                hideItem?.AddArc(a);
                                a.StartAngle = yesR;
                                a.SweepAngle = 180.0 - yesR;
                                showItem?.AddArc(a);
                            }
                            else
                            {
                                if ((direction & 8) != 0)
                                    showItem?.AddArc(upper);
                                else
                                {
                                    if ((direction & 4) != 0)
                                        hideItem?.AddArc(upper);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Here the null test is written out, but it has the same effect as the ?.
                    // calls used in the lower group.
                    if (hideItem != null)
                        hideItem.AddArc(upper);
                }
                // Upper chord, with the same rules as the lower chord. Bit 2 shows it unless the
                // upper face or the side is flagged hidden.
                if (!HideShapeOfUpper && !HideShapeOfSide)
                {
                    if ((direction & 2) != 0)
                        showItem?.AddLine(p2, p3);
                    else
                    {
                        if ((direction & 4) != 0)
                        {
                            showItem?.AddLine(p2, p3);
                        }
                        else
                        {
                            if ((direction & 8) != 0)
                                hideItem?.AddLine(p2, p3);
                        }
                    }
                }
                else
                {
                    if (hideItem != null)
                        hideItem.AddLine(p2, p3);
                }
                // Because this sits inside the direction != 1 block, the two side lines are drawn
                // only when the byte is neither exactly 1 nor exactly 2.
                if (direction != 2)
                {
                    // Side-line rules, checked in order. Bit 4 shows both lines. Bit 32 shows
                    // p0-p2 and hides p1-p3. Bit 16 does the opposite. Bit 8 shows both. When the
                    // side is flagged hidden, the lines are still shown if bit 8 is set and Vector
                    // does not lean; otherwise they are hidden. For example, byte 36 (bits 4 and
                    // 32) splits the lower arc at yesR but shows both side lines, because bit 4 is
                    // tested first here.
                    if (!HideShapeOfSide)
                    {
                        if ((direction & 4) != 0)
                        {
                            if (showItem != null)
                            {
                                showItem.AddLine(p0, p2);
                                showItem.AddLine(p1, p3);
                            }
                        }
                        else
                        {
                            if ((direction & 32) != 0)
                            {
                                showItem?.AddLine(p0, p2);
                                hideItem?.AddLine(p1, p3);
                            }
                            else
                            {
                                if ((direction & 16) != 0)
                                {
                                    showItem?.AddLine(p1, p3);
                                    hideItem?.AddLine(p0, p2);
                                }
                                else
                                {
                                    if ((direction & 8) != 0 && showItem != null)
                                    {
                                        showItem.AddLine(p0, p2);
                                        showItem.AddLine(p1, p3);
                                    }
                                }
                            }
                        }
                    }
                    else if ((direction & 8) != 0 && sideFlags == 0)
                    {
                        if (showItem != null)
                        {
                            showItem.AddLine(p0, p2);
                            showItem.AddLine(p1, p3);
                        }
                    }
                    else
                    {
                        if (hideItem != null)
                        {
                            hideItem.AddLine(p0, p2);
                            hideItem.AddLine(p1, p3);
                        }
                    }
                }
            }
            // The silhouette line on the curved side goes to the visible sink whenever Vector
            // leans, whatever the hide flags say.
            if (sideFlags != 0)
                showItem?.AddLine(ycenter, yesM);
        }

        /// <summary>
        /// Packs the Z sign of each arc axis into a byte: Normal sets 1 (-Z) or 2 (+Z), YVector
        /// sets 4 or 8, and Vector sets 16 or 32. The callers compute the byte after transforming
        /// to the drawing surface, so Z there is the viewing depth; Explode2D computes it in model
        /// space. For example, Normal (0,0,-1), YVector (0,1,0) and Vector (1,0,0) give 1.
        /// </summary>
        private byte GetDirectionFlag(Math.Arc shapeOfLower)
        {
            byte direction = 0;
            double z = shapeOfLower.Normal.Z;
            // The ±0.001 dead band treats a nearly level axis as level and sets neither bit for
            // it, so a component of 0.0005 leaves both of its bits clear.
            if (z <= -0.001)
                direction |= 1;
            else if (z >= 0.001)
                direction |= 2;
            Math.Point yv = shapeOfLower.YVector;
            z = yv.Z;
            if (z <= -0.001)
                direction |= 4;
            else if (z >= 0.001)
                direction |= 8;
            z = shapeOfLower.Vector.Z;
            if (z <= -0.001)
                direction |= 16;
            else if (z >= 0.001)
                direction |= 32;
            return direction;
        }

        /// <summary>
        /// Builds the closed polygons that are filled or hatched for the faces that lean toward -Z
        /// in the byte: lower cap (bit 1), upper cap (bit 2), flat face (bit 4) and the curved side
        /// (bits 8, 16, 32). It does not return null in the paths shown. The caller reuses the list
        /// for both hatch and paint.
        /// </summary>
        private List<PointArray> GetPaintAre(Math.Arc shapeOfLower, double depth, byte direction)
        {
            List<PointArray> pas = new List<PointArray>();
            Math.Point vector0 = shapeOfLower.Vector * shapeOfLower.Radius;
            Math.Point p0 = shapeOfLower.Center + vector0;
            Math.Point p1 = shapeOfLower.Center - vector0;
            Math.Point trans = shapeOfLower.Normal * depth;
            Math.Point p2 = p0 + trans;
            Math.Point p3 = p1 + trans;
            Math.Arc upper = shapeOfLower;
            upper.Center += trans;
            Math.Point p4 = new Math.Point(0.0, 0.0, 0.0);
            Math.Point p5 = new Math.Point(0.0, 0.0, 0.0);
            double yesR = 0.0;
            // Same silhouette point and angle as in AddDrawItemTo. p4 is on the base, p5 on the
            // top, and yesR is their angle.
            if ((direction & 48) != 0)
            {
                p4 = shapeOfLower.Normal.Vertical() * shapeOfLower.Radius;
                if ((direction & (byte)0x10) != 0)
                    p4.Reverse();
                p4 += shapeOfLower.Center;
                p5 = p4 + trans;
                yesR = shapeOfLower.GetAngle(p4);
            }
            // The lower cap outline is taken from the arc with its normal reversed and its start
            // turned by 180 degrees. The curved-side branch below reverses the normal again and
            // adds another 180 degrees before it reuses the arc.
            shapeOfLower.Normal.Reverse();
            shapeOfLower.StartAngle += 180.0;
            if ((direction & 1) != 0 && !HideShapeOfLower)
                pas.Add(shapeOfLower.Divide());
            if ((direction & 2) != 0 && !HideShapeOfUpper)
                pas.Add(upper.Divide());
            // The flat face through the diameter: a quad p0, p2, p3, p1 running from the base
            // chord end up to the top and back along the other end.
            if ((direction & 4) != 0 && !HideShapeOfSide)
            {
                PointArray pa = new PointArray();
                pa.Add(p0);
                pa.Add(p2);
                pa.Add(p3);
                pa.Add(p1);
                pas.Add(pa);
            }
            // 56 covers bits 8, 16 and 32. The curved side gets one outline whenever YVector leans
            // +Z or Vector leans either way. The side hide flag does not gate it.
            if ((direction & 56) != 0)
            {
                PointArray pa = new PointArray();
                // When only one of these bits is set and the other axes are level, the outline is
                // a flat quad. Exactly 8 uses the chord ends in the opposite order to the
                // flat-face quad. Exactly 16 uses p1, p3, p5, p4, from the 180 end to the
                // silhouette. Exactly 32 uses p4, p5, p2, p0, from the silhouette to the 0 end.
                if (direction == 8)
                {
                    pa.Add(p1);
                    pa.Add(p3);
                    pa.Add(p2);
                    pa.Add(p0);
                }
                else if (direction == 16)
                {
                    pa.Add(p1);
                    pa.Add(p3);
                    pa.Add(p5);
                    pa.Add(p4);
                }
                else if (direction == 32)
                {
                    pa.Add(p4);
                    pa.Add(p5);
                    pa.Add(p2);
                    pa.Add(p0);
                }
                else
                {
                    // Mixed bytes trace the outline from the arcs. The lower arc's earlier flip is
                    // undone, giving its original normal and a start turned a full 360, and the
                    // top arc is flipped. When Vector does not lean, yesR is 0. Byte 9 (bits 1 and
                    // 8) then lands in the else branch with sweep 180 and an unshifted start, so
                    // the outline runs along both whole half arcs.
                    shapeOfLower.Normal.Reverse();
                    shapeOfLower.StartAngle += 180.0;
                    upper.Normal.Reverse();
                    double yAngle = upper.StartAngle + 180.0;
                    upper.StartAngle = yAngle;
                    // With bit 32, both arcs sweep yesR. The top arc starts at 180 - yesR past its
                    // flipped start, so it runs back over the same span. For yesR = 60, the lower
                    // arc covers 0 to 60 and the top arc's start is yAngle + 120. Otherwise both
                    // sweep 180 - yesR, and the lower start is moved forward by yesR.
                    if ((direction & 32) != 0)
                    {
                        upper.StartAngle = 180.0 - yesR + yAngle;
                        shapeOfLower.SweepAngle = yesR;
                        upper.SweepAngle = yesR;
                        pa.Add(shapeOfLower.Divide());
                        pa.Add(upper.Divide());
                    }
                    else
                    {
                        double tmp = 180.0 - yesR;
                        shapeOfLower.SweepAngle = tmp;
                        shapeOfLower.StartAngle += yesR;
                        upper.SweepAngle = tmp;
                        pa.Add(shapeOfLower.Divide());
                        pa.Add(upper.Divide());
                    }
                }
                pas.Add(pa);
            }
            return pas;
        }

        /// <summary>
        /// Mesh of the curved side only. It uses n divided arc points and their n copies on the
        /// top, then joins each neighbour pair with a quad (i, i+1, i+1+n, i+n). The last quad
        /// wraps back to point 0 and so spans the flat face.
        /// </summary>
        public static Math.Mesh CreateMeshSideFace(Math.Arc shapeOfLower, double depth, bool hideShapeOfLower, bool hideShapeOfUpper, bool hideShapeOfSide)
        {
            Math.Mesh mesh = new Math.Mesh();
            PointArray pa = shapeOfLower.Divide();
            int j;
            for (j = 0; j < pa.Count; ++j)
            {
                PointF p = (PointF)pa[j];
                mesh.AddVertex(p);
            }
            Math.Point tr = shapeOfLower.Normal * depth;
            for (j = 0; j < pa.Count; ++j)
            {
                PointF p = (PointF)(pa[j] + tr);
                mesh.AddVertex(p);
            }
            // Edge flags for the base and top rims. A rim whose cap faces -Z (lower) or +Z (upper)
            // beyond the dead band gets HiddenInternal, a rim on the other side gets Show, and a
            // hidden cap gives 0. flagL is passed in the slot after the lower pair i, j3, and
            // flagU in the slot after the upper pair.
            Math.Mesh.FaceEdgeFlags flagL;
            Math.Mesh.FaceEdgeFlags flagU;
            if (!hideShapeOfLower)
            {
                if (shapeOfLower.Normal.Z <= -0.001)
                    flagL = Math.Mesh.FaceEdgeFlags.HiddenInternal;
                else
                    flagL = Math.Mesh.FaceEdgeFlags.Show;
            }
            else
                flagL = 0;
            if (!hideShapeOfUpper)
            {
                if (shapeOfLower.Normal.Z >= 0.001)
                    flagU = Math.Mesh.FaceEdgeFlags.HiddenInternal;
                else
                    flagU = Math.Mesh.FaceEdgeFlags.Show;
            }
            else
                flagU = 0;
            // seamFlags is Show only for the wrapping quad (j3 == 0), so only the two vertical
            // edges at the flat face's ends are marked.
            int j0 = pa.Count;
            for (int i = 0; i < j0; ++i)
            {
                int j3 = i + 1;
                if (j3 >= j0)
                    j3 = 0;
                Math.Mesh.FaceEdgeFlags seamFlags = j3 != 0 ? 0 : Math.Mesh.FaceEdgeFlags.Show;
                // With the side hidden, the wrapping quad is not added at all, which leaves the
                // flat face open. The first quad (i == 0) and the quad ending at point n-2 each
                // drop the flag on their outer vertical edge.
                if (hideShapeOfSide)
                {
                    if (i == 0)
                        mesh.AddFace(0, (short)j3, (short)(j3 + j0), (short)j0, flagL, seamFlags, flagU, 0);
                    else if (j3 == j0 - 1)
                        mesh.AddFace((short)i, (short)j3, (short)(j3 + j0), (short)(i + j0), flagL, 0, flagU, seamFlags);
                    else if (j3 != 0)
                        mesh.AddFace((short)i, (short)j3, (short)(j3 + j0), (short)(i + j0), flagL, seamFlags, flagU, seamFlags);
                }
                else
                    mesh.AddFace((short)i, (short)j3, (short)(j3 + j0), (short)(i + j0), flagL, seamFlags, flagU, seamFlags);
            }
            return mesh;
        }

        /// <summary>
        /// Builds the closed mesh from the primitive's own fields, with no gap.
        /// </summary>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            return CreateMesh(divideSetting, ShapeOfLower, Depth, HideShapeOfLower, HideShapeOfUpper, HideShapeOfSide, 0.0);
        }

        /// <summary>
        /// Closed mesh of the solid. Vertex 0 is the chord midpoint and the arc points follow it;
        /// the same ring is then repeated on the top at offset j0. Quads join neighbouring vertices
        /// around the ring, and fans of faces around the two midpoints close the caps. A non-zero
        /// gap inflates the solid before any of this.
        /// </summary>
        public static Math.Mesh CreateMesh(DivideSetting divideSetting, Math.Arc shapeOfLower, double depth, bool hideShapeOfLower, bool hideShapeOfUpper, bool hideShapeOfSide, double gap)
        {
            // The gap enlarges the solid on every side. For gap 1, radius 10 and depth 5, the base
            // moves 1 back along the normal, the radius becomes 11 and the depth becomes 7, so the
            // top ends 1 beyond the old one.
            if (gap != 0.0)
            {
                Math.Point gvec = shapeOfLower.Normal * gap;
                shapeOfLower.Center -= gvec;
                shapeOfLower.Radius += gap;
                depth += gap * 2.0;
            }
            PointArray pa = shapeOfLower.Divide(divideSetting);
            // After division, the two chord ends are pushed a further gap against YVector, one
            // inserted before the first point and one appended after the last. This moves the flat
            // face outward by the gap as well.
            if (gap != 0.0)
            {
                Math.Point gvec = shapeOfLower.YVector * gap;
                Math.Point np;
                np = pa[0] - gvec;
                pa.Insert(0, np);
                np = pa[pa.Count - 1] - gvec;
                pa.Add(np);
            }
            // The chord midpoint goes in at index 0 and becomes the hub of the lower cap fan.
            // Index j0 on the top ring is the hub of the upper fan, which is why j0 counts it.
            Math.Point p2 = pa[pa.Count - 1];
            Math.Point cos2 = (pa[0] + p2) * 0.5;
            pa.Insert(0, cos2);
            Math.Mesh mesh = new Math.Mesh();
            int j;
            for (j = 0; j < pa.Count; ++j)
            {
                PointF p = (PointF)pa[j];
                mesh.AddVertex(p);
            }
            Math.Point tr = shapeOfLower.Normal * depth;
            for (j = 0; j < pa.Count; ++j)
            {
                PointF p = (PointF)(pa[j] + tr);
                mesh.AddVertex(p);
            }
            // Each face kind uses either Show or 0 on its edges, depending on its hide flag.
            Math.Mesh.FaceEdgeFlags flagS = hideShapeOfSide ? 0 : Math.Mesh.FaceEdgeFlags.Show;
            Math.Mesh.FaceEdgeFlags flagLU = hideShapeOfUpper ? 0 : Math.Mesh.FaceEdgeFlags.Show;
            Math.Mesh.FaceEdgeFlags flagCL = hideShapeOfLower ? 0 : Math.Mesh.FaceEdgeFlags.Show;
            int j0 = pa.Count;

            // The side loop covers the whole ring, so the two quads next to vertex 0 form the flat
            // face split at the midpoint. Only vertical edges at vertices 1 and j0-1, the chord
            // ends, get flagS. For j0 = 6, faces 0 and 1 share the edge at vertex 1, and faces 4
            // and 5 share the edge at vertex 5.
            for (int i = 0; i < j0; ++i)
            {
                int j3 = i + 1;
                if (j3 >= j0)
                    j3 = 0;
                Math.Mesh.FaceEdgeFlags startSideFlags, endSideFlags;
                if (i == 1 || i == j0 - 1)
                    startSideFlags = flagS;
                else
                    startSideFlags = 0;
                if (i == 0 || i == j0 - 2)
                    endSideFlags = flagS;
                else
                    endSideFlags = 0;
                mesh.AddFace((short)i, (short)j3, (short)(j3 + j0), (short)(j0 - 1 + (i + 1)), flagCL, endSideFlags, flagLU, startSideFlags);
            }
            // Lower cap fan around vertex 0, taking two arc segments per face as (j-1, j-2, 0, j).
            // For j0 = 5, with arc points 1 to 4, the faces are (2,1,0,3) and (4,3,0,4). In the
            // second, j3 falls back to j2, so an odd segment count ends in a triangle. Only the
            // rim edges carry flagCL.
            for (j = 3; j - 2 < j0 - 1; j += 2)
            {
                short j1 = (short)(j - 2);
                short j2 = (short)(j - 1);
                short j3;
                if (j < j0)
                    j3 = (short)j;
                else
                    j3 = j2;
                mesh.AddFace(j2, j1, 0, j3, flagCL, 0, 0, flagCL);
            }
            // Upper cap fan around vertex j0, built the same way but with the corners listed in
            // the opposite rotation to the lower fan. Only its rim edges get flagLU.
            short j00 = (short)j0;
            for (j = j0 + 3; j - 2 - j0 < j0 - 1; j += 2)
            {
                short j1 = (short)(j - 2);
                short j2 = (short)(j - 1);
                short j3;
                if (j < j0 * 2)
                    j3 = (short)j;
                else
                    j3 = j2;
                mesh.AddFace(j00, j1, j2, j3, 0, flagLU, flagLU, 0);
            }
            return mesh;
        }

        /// <summary>
        /// Creates a new instance and fills it through Copy, so both the base-class state and this
        /// class's fields come across.
        /// </summary>
        public override Primitive Clone()
        {
            CylinderHalf s = new CylinderHalf();
            s.Copy(this);
            return s;
        }

        /// <summary>
        /// Base state is copied from any primitive. This class's fields are copied only when the
        /// source is also a CylinderHalf; otherwise they keep their current values.
        /// </summary>
        public override void Copy(Primitive sourcePrimitive)
        {
            base.Copy(sourcePrimitive);
            if (sourcePrimitive is CylinderHalf spc)
            {
                PenColor = spc.PenColor;
                PenWidth = spc.PenWidth;
                PenPattern = spc.PenPattern;
                HatchStyle = spc.HatchStyle;
                HatchPitch = spc.HatchPitch;
                HatchWidth = spc.HatchWidth;
                CGColor = spc.CGColor;
                HideShapeOfLower = spc.HideShapeOfLower;
                HideShapeOfUpper = spc.HideShapeOfUpper;
                HideShapeOfSide = spc.HideShapeOfSide;
                ShapeOfLower = spc.ShapeOfLower;
                Depth = spc.Depth;
            }
        }

        /// <summary>
        /// Reads keys in the same naming scheme as Write: the prefix plus the field name. Only the
        /// arc's normal, vector, centre and radius are read, so the arc's start and sweep angles
        /// keep whatever values they had.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            byte hideFlags = 0;
            reader.ReadInt16(key + nameof(PenColor), ref PenColor);
            reader.ReadInt16(key + nameof(PenWidth), ref PenWidth);
            reader.ReadInt16(key + nameof(PenPattern), ref PenPattern);
            reader.ReadInt16(key + nameof(HatchStyle), ref HatchStyle);
            reader.ReadSingle(key + nameof(HatchPitch), ref HatchPitch);
            reader.ReadInt16(key + nameof(HatchWidth), ref HatchWidth);
            // Records without a CGColor entry fall back to the palette colour of PenColor as ARGB,
            // or to 0 when that index is not valid. PenColor must therefore be read first.
            if (!reader.ReadUInt32(key + nameof(CGColor), ref CGColor))
                if (Application.Colors.IsEnableIndex(PenColor))
                    CGColor = (uint)(Application.Colors[PenColor].Color.ToArgb());
                else
                    CGColor = 0;
            reader.ReadByte(key + "HideShapeBits", ref hideFlags);
            reader.ReadVector(key + "Normal", ref ShapeOfLower.Normal);
            reader.ReadVector(key + "Vector", ref ShapeOfLower.Vector);
            reader.ReadPoint(key + "Center", ref ShapeOfLower.Center);
            reader.ReadDouble(key + "Radius", ref ShapeOfLower.Radius);
            reader.ReadDouble(key + nameof(Depth), ref Depth);
            // Unpacks the bits in the order Write packs them: 1 lower, 2 upper, 4 side.
            bool b = ((hideFlags & 1) != 0);
            HideShapeOfLower = b;
            b = (((hideFlags & 2) >> 1) != 0);
            HideShapeOfUpper = b;
            b = (((hideFlags & 4) >> 2) != 0);
            HideShapeOfSide = b;
        }

        /// <summary>
        /// The order and names of the keys match Read. The hide flags are packed into one byte
        /// under "HideShapeBits".
        /// </summary>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            byte hideFlags = 0;
            if (HideShapeOfLower)
                hideFlags |= 1;
            if (HideShapeOfUpper)
                hideFlags |= 2;
            if (HideShapeOfSide)
                hideFlags |= 4;
            writer.WriteInt16(key + nameof(PenColor), (short)PenColor);
            writer.WriteInt16(key + nameof(PenWidth), (short)PenWidth);
            writer.WriteInt16(key + nameof(PenPattern), (short)PenPattern);
            writer.WriteInt16(key + nameof(HatchStyle), (short)HatchStyle);
            writer.WriteSingle(key + nameof(HatchPitch), (float)HatchPitch);
            writer.WriteInt16(key + nameof(HatchWidth), (short)HatchWidth);
            writer.WriteUInt32(key + nameof(CGColor), (uint)CGColor);
            writer.WriteByte(key + "HideShapeBits", hideFlags);
            writer.WriteVector(key + "Normal", ShapeOfLower.Normal);
            writer.WriteVector(key + "Vector", ShapeOfLower.Vector);
            writer.WritePoint(key + "Center", ShapeOfLower.Center);
            writer.WriteDouble(key + "Radius", ShapeOfLower.Radius);
            writer.WriteDouble(key + nameof(Depth), (double)Depth);
        }

        /// <summary>
        /// Builds the visible outline item, the hidden outline item, the hatch item and the paint
        /// item for one drawing surface. All geometry is taken in the surface's transformed and
        /// scaled space, so the direction byte reflects the current view.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            Math.Arc shape = ShapeOfLower;
            double d = Depth;
            if (drawingSurface != null)
            {
                // Depth is scaled by the same factor as the arc, so the extrusion keeps its
                // proportion after the transform.
                shape *= drawingSurface.TransformMatrix;
                shape *= drawingSurface.TransformScale;
                d *= drawingSurface.TransformScale;
            }
            // Turns Vector by StartAngle about the normal and sets the start to 0. After this, the
            // fixed angles 0 and 180 used in AddDrawItemTo and GetPaintAre fall on the arc's real
            // ends.
            double sa = shape.StartAngle;
            if (sa != 0.0)
            {
                Matrix mat = Matrix.RotationV(shape.Normal, sa);
                shape.Vector *= mat;
                shape.StartAngle = 0.0;
            }
            byte direction = GetDirectionFlag(shape);
            GdiItem ish = null, hsh = null;
            // The visible item is made only when the entity has not finished hidden-line
            // processing, when this primitive opts out of it, or when the primitive is drawn as
            // hidden. Otherwise the hidden-line pass supplies these lines.
            if (!NoneShowPart)
            {
                if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
                {
                    ish = new GdiItem
                    {
                        Hide = HideShowPart,
                        PenColor = PenColor,
                        PenWidth = PenWidth,
                        PenPattern = PenPattern
                    };
                }
            }
            if (!NoneHidePart)
            {
                hsh = new GdiItem
                {
                    Hide = true,
                    PenColor = PenColor,
                    PenWidth = PenWidth,
                    PenPattern = PenPattern
                };
            }
            // One shared call fills both items. An item is added to the entity only when it was
            // created.
            if (ish != null || hsh != null)
            {
                AddDrawItemTo(ish, hsh, shape, d, direction);
                if (ish != null)
                {
                    drawEntity.AddGdiItem(ish);
                }
                if (hsh != null)
                {
                    drawEntity.AddGdiItem(hsh);
                }
            }
            List<PointArray> pas = null;
            // The hatch follows the same visibility rule as the visible outline. Its polygons are
            // kept in pas so painting can reuse them.
            if (!NoneShowPart && HatchStyle != 0)
            {
                if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
                {
                    pas = GetPaintAre(shape, d, direction);
                    if (pas != null)
                    {
                        float pitch = HatchPitch;
                        short styleIndex = HatchStyle;
                        HatchStyle style = Application.HatchStyles.GetHatchStyle(styleIndex, pitch);
                        if (style != null)
                        {
                            GdiItem h = new GdiItem
                            {
                                Hide = HideShowPart,
                                PenColor = PenColor,
                                PenWidth = (short)(GetDrawingHatchPenWidth(style, HatchWidth)),
                                PenPattern = 1
                            };
                            foreach (PointArray pa in pas)
                            {
                                h.AddHatch(pa, style);
                            }
                            drawEntity.AddGdiItem(h);
                        }
                    }
                }
            }
            // Painting reuses the hatch polygons when they were built. Otherwise it computes them,
            // because hatching may have been off or skipped.
            if (ShowPaint && !drawEntity.NonePaint)
            {
                if (pas == null)
                {
                    pas = GetPaintAre(shape, d, direction);
                    if (pas == null)
                        return;
                }
                FillItem fir = new FillItem
                {
                    PenColor = PenColor,
                    Alpha = AlphaPaint,
                    Always = AlwaysPaint
                };
                foreach (PointArray pa in pas)
                {
                    fir.AddPolyline(pa);
                }
                drawEntity.AddFillItem(fir);
            }
        }

        /// <summary>
        /// Supplies the hidden-line pass with this primitive's visible outline and hatch lines as
        /// HiddenLine items, and with the closed mesh, plus an optional inflated copy, that hides
        /// or crosses other entities' lines.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            Math.Arc shape = ShapeOfLower;
            double d = Depth;
            if (drawingSurface != null)
            {
                shape *= drawingSurface.TransformMatrix;
                shape *= drawingSurface.TransformScale;
                d *= drawingSurface.TransformScale;
            }
            double sa = shape.StartAngle;
            if (sa != 0.0)
            {
                Matrix mat = Matrix.RotationV(shape.Normal, sa);
                shape.Vector *= mat;
                shape.StartAngle = 0.0;
            }
            HiddenEntityItem he = new HiddenEntityItem
            {
                HiddenLineInEntity = !HL_NotHiddenInEntity,
                Insulation = InsulationMesh,
                CrossLinePenColor = PenColor,
                CrossLinePenWidth = PenWidth,
                CrossLinePenPattern = PenPattern
            };
            byte direction = GetDirectionFlag(shape);
            // Lines and hatch are added only when the primitive is shown, is not drawn as hidden,
            // takes part in hidden-line removal, and the entity has not finished it yet.
            if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
            {
                HiddenLine hl = new HiddenLine
                {
                    PenColor = PenColor,
                    PenWidth = PenWidth,
                    PenPattern = PenPattern
                };
                // With a null hidden sink, only the pieces AddDrawItemTo classes as visible become
                // hidden-line input.
                AddDrawItemTo(hl, null, shape, d, direction);
                he.HiddenLines.Add(hl);
                short styleIndex = HatchStyle;
                if (styleIndex != 0)
                {
                    float pitch = HatchPitch;
                    HatchStyle style = Application.HatchStyles.GetHatchStyle(styleIndex, pitch);
                    if (style != null)
                    {
                        HiddenLine h = new HiddenLine
                        {
                            PenColor = PenColor,
                            PenWidth = (short)(GetDrawingHatchPenWidth(style, HatchWidth)),
                            PenPattern = 1
                        };
                        // At most one cap is hatched. The lower cap is chosen when its normal
                        // leans -Z, otherwise the upper cap when the normal leans +Z, each unless
                        // its face is hidden.
                        if ((direction & 1) != 0)
                        {
                            if (!HideShapeOfLower)
                                h.AddHatch(shape.Divide(), style);
                        }
                        else if ((direction & 2) != 0)
                        {
                            if (!HideShapeOfUpper)
                            {
                                Math.Arc upper = shape;
                                Math.Point trans = upper.Normal * d;
                                upper.Center += trans;
                                h.AddHatch(upper.Divide(), style);
                            }
                        }
                        // 60 covers bits 4 to 32: any lean of YVector or Vector. The side-only
                        // mesh is built with both rims unflagged, so the hatch fills the curved
                        // and flat faces without cap edges.
                        if ((direction & 60) != 0)
                        {
                            Math.Mesh mesh = CreateMeshSideFace(shape, d, true, true, HideShapeOfSide);
                            if (mesh != null)
                                h.AddHatch(mesh, style);
                        }
                        he.HiddenLines.Add(h);
                    }
                }
            }
            Math.Mesh tmpm = null;
            bool ho = HideShapeOfLower;
            bool hu = HideShapeOfUpper;
            bool hs = HideShapeOfSide;
            // The closed mesh uses the default division. Back faces and unused vertices are
            // removed before the mesh is stored, and the same mesh object goes into every list
            // below that its flag allows.
            Math.Mesh mesho = CreateMesh(Calc.DefaultDivideSetting, shape, d, ho, hu, hs, 0.0);
            mesho.DeleteBackFace();
            mesho.PurgeVertex();
            if (!HL_NoneHideMesh)
            {
                he.HideMeshes.Add(mesho);
                if (!HL_NoneGapHideMesh)
                {
                    // The inflated copy is built only for a positive gap on the hidden entity. It
                    // uses the gap form of CreateMesh, so it reaches gap beyond the solid on every
                    // side.
                    float gapf = hiddenEntity.Gap;
                    if (gapf > 0.0)
                    {
                        bool qh3 = HideShapeOfLower;
                        bool qh2 = HideShapeOfUpper;
                        bool qh1 = HideShapeOfSide;
                        tmpm = CreateMesh(Calc.DefaultDivideSetting, shape, d, qh3, qh2, qh1, gapf);
                        tmpm.DeleteBackFace();
                        tmpm.PurgeVertex();
                        he.GapHideMeshes.Add(tmpm);
                    }
                }
            }
            if (!HL_NoneCrossLineMesh)
                he.CrossLineMeshes.Add(mesho);
            if (!HL_NoneHideMeshInEntity)
                he.HideMeshesInEntity.Add(mesho);
            if (!HL_NoneCrossLineMeshInEntity)
                he.CrossLineMeshesInEntity.Add(mesho);
            hiddenEntity.Add(he);
        }

        /// <summary>
        /// Builds one shaded item in model space from the divided base points pas and their copies
        /// paout on the top. Vertex blocks are appended in a fixed order: flat face, upper cap,
        /// lower cap, curved side. res tracks the index where the next block starts.
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            if (!NoneShowPart && !HideShowPart)
            {
                ShadingItem shi = new ShadingItem
                {
                    Color = CGColor,
                    AlphaType = ShadingAlphaType
                };
                // cop1 is the centre of the top face. The flat face uses it together with the base
                // centre to split into two quads.
                Math.Point cop1 = ShapeOfLower.Center + ShapeOfLower.Normal * Depth;
                PointArray pas = ShapeOfLower.Divide(Application.ShadingSettings.DivideSetting), pau;
                PointArray paout = new PointArray();
                paout.Add(pas);
                Math.Point ot = ShapeOfLower.Normal * Depth;
                paout.Move(ot);
                int res = 0;
                // The flat face's six vertices all use -YVector as normal, facing away from the
                // curved side. The quads (0,3,4,1) and (1,4,5,2) are its two halves on either side
                // of the centre line.
                if (!HideShapeOfSide)
                {
                    Math.Point normal = ShapeOfLower.YVector * -1.0;
                    shi.AddVertex(pas[0], normal);
                    shi.AddVertex(ShapeOfLower.Center, normal);
                    shi.AddVertex(pas[pas.Count - 1], normal);
                    shi.AddVertex(paout[0], normal);
                    shi.AddVertex(cop1, normal);
                    shi.AddVertex(paout[paout.Count - 1], normal);
                    shi.AddTriangle(0, 3, 4, 1);
                    shi.AddTriangle(1, 4, 5, 2);
                    // Edge lines on the cap rims of the flat face are added only for caps that are
                    // not hidden. The two vertical edges are drawn whenever the side is shown.
                    if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                    {
                        shi.AddLine(0, 3);
                        shi.AddLine(2, 5);
                        if (!HideShapeOfUpper)
                        {
                            shi.AddLine(3, 4);
                            shi.AddLine(4, 5);
                        }
                        if (!HideShapeOfLower)
                        {
                            shi.AddLine(2, 1);
                            shi.AddLine(1, 0);
                        }
                    }
                    res = 6;
                }
                // Upper cap fan: the centre sits at index res and the rim at res+1 onward, and
                // each triangle joins two neighbouring rim points to the centre. With res 6 and 5
                // rim points, the triangles are (7,8,6), (8,9,6), (9,10,6) and (10,11,6). The last
                // index in each call repeats the centre.
                if (!HideShapeOfUpper)
                {
                    shi.AddVertex(cop1, ShapeOfLower.Normal);
                    shi.AddVertex(paout, ShapeOfLower.Normal);
                    if (1 < paout.Count)
                    {
                        short j0 = (short)res;
                        int j = res + 1;
                        int j1 = -res;
                        do
                        {
                            shi.AddTriangle((short)j, (short)(j + 1), j0, j0);
                            ++j;
                        } while (j + j1 < paout.Count);
                    }
                    if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                        shi.AddLineStripStep((short)(res + 1), (short)paout.Count, 1);
                    res += paout.Count + 1;
                }
                // The lower cap is the same fan, with the first two indices swapped and the normal
                // reversed, so it winds the opposite way to the upper cap.
                if (!HideShapeOfLower)
                {
                    shi.AddVertex(ShapeOfLower.Center, ShapeOfLower.Normal * -1.0);
                    shi.AddVertex(pas, ShapeOfLower.Normal * -1.0);
                    if (1 < pas.Count)
                    {
                        short j0 = (short)res;
                        int j = res + 1;
                        int j1 = -res;
                        do
                        {
                            shi.AddTriangle((short)(j + 1), (short)j, j0, j0);
                            ++j;
                        } while (j + j1 < pas.Count);
                    }
                    if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                        shi.AddLineStripStep((short)(res + 1), (short)pas.Count, 1);
                    res += pas.Count + 1;
                }
                // Each curved-side normal is the unit vector from the base centre to that base
                // point. The top copy reuses the same normals, since the side is straight along
                // the extrusion.
                pau = new PointArray();
                Math.Point norm = new Math.Point();
                for (int j = 0; j < pas.Count; ++j)
                {
                    norm = pas[j] - ShapeOfLower.Center;
                    norm.Normalize();
                    pau.Add(norm);
                }
                shi.AddVertex(pas, pau);
                shi.AddVertex(paout, pau);
                short count = (short)pas.Count;
                // The strip pairs base point k at res+k with top point k at res+count+k, for all
                // count points.
                shi.AddTriangleStripStep((short)res, (short)(pas.Count + res), count, 1);
                shadingEntity.Add(shi);
            }
        }

        /// <summary>
        /// Turns the solid into 2D primitives through PrimitiveCreator and explodes each of them in
        /// turn. It works in model space with no surface transform, so the direction byte here
        /// comes from the primitive's own axes.
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            PrimitiveList pl = new PrimitiveList();
            Box bo = GetBoundingBox();
            // Nothing is produced when the bounding box lies fully outside the range.
            if (explode2DSettings.Range.Contains3D(bo) != Math.Rectangle.ContainsRes.No)
            {
                List<PointArray> pas = null;
                if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly)
                {
                    // Outline and hatch are skipped in paint-only mode, and once hidden-line
                    // removal is finished unless this primitive opts out of it.
                    if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine)
                    {
                        PrimitiveCreator pc = new PrimitiveCreator
                        {
                            PenColor = PenColor,
                            PenWidth = PenWidth,
                            PenPattern = PenPattern
                        };
                        Math.Arc shape = ShapeOfLower;
                        // Here d holds the start angle, not the depth. The fold into Vector is the
                        // same as in the drawing path.
                        double d = ShapeOfLower.StartAngle;
                        if (d != 0.0)
                        {
                            Matrix mat = Matrix.RotationV(shape.Normal, d);
                            shape.Vector *= mat;
                            shape.StartAngle = 0.0;
                        }
                        byte direction = GetDirectionFlag(shape);
                        // Only visible pieces are emitted, since the hidden sink is null. Each
                        // created primitive inherits this primitive's hidden-line opt-out before
                        // being exploded.
                        AddDrawItemTo(pc, null, shape, Depth, direction);
                        foreach (Primitive p in pc.List)
                        {
                            p.HL_NoneHiddenLine = HL_NoneHiddenLine;
                            pl.AddRange(p.Explode2D(explode2DSettings, null));
                        }
                        if (HatchStyle != 0)
                        {
                            pas = GetPaintAre(shape, Depth, direction);
                            if (pas != null)
                            {
                                float pitch = HatchPitch;
                                short styleIndex = HatchStyle;
                                HatchStyle style = Application.HatchStyles.GetHatchStyle(styleIndex, pitch);
                                if (style != null)
                                {
                                    PrimitiveCreator pc0 = new PrimitiveCreator
                                    {
                                        PenColor = PenColor,
                                        PenWidth = (short)(GetDrawingHatchPenWidth(style, HatchWidth)),
                                        PenPattern = 1
                                    };
                                    foreach (PointArray pa in pas)
                                    {
                                        pc0.AddHatch(pa, style);
                                    }
                                    foreach (Primitive p in pc0.List)
                                    {
                                        p.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                        pl.AddRange(p.Explode2D(explode2DSettings, null));
                                    }
                                }
                            }
                        }
                    }
                }
                // Paint is emitted when painting is allowed or AlwaysPaint is set. It is skipped
                // when PaintOnly and AlwaysPaint are both set. The hatch polygons are reused when
                // they exist.
                if (ShowPaint)
                {
                    if (!explode2DSettings.NonePaint || AlwaysPaint)
                    {
                        if (!explode2DSettings.PaintOnly || !AlwaysPaint)
                        {
                            PrimitiveCreator pc = new PrimitiveCreator
                            {
                                PenColor = PenColor,
                                AlphaPaint = AlphaPaint,
                                AlwaysPaint = AlwaysPaint
                            };
                            if (pas == null)
                            {
                                Math.Arc shape = ShapeOfLower;
                                double d = ShapeOfLower.StartAngle;
                                if (d != 0.0)
                                {
                                    Matrix mat = Matrix.RotationV(shape.Normal, d);
                                    shape.Vector *= mat;
                                    shape.StartAngle = 0.0;
                                }
                                byte direction = GetDirectionFlag(shape);
                                pas = GetPaintAre(shape, Depth, direction);
                                if (pas == null)
                                    return pl;
                            }
                            foreach (PointArray pa in pas)
                            {
                                pc.AddPaint(pa);
                            }
                            foreach (Primitive p in pc.List)
                            {
                                pl.AddRange(p.Explode2D(explode2DSettings, null));
                            }
                        }
                    }
                }
            }
            return pl;
        }

        /// <summary>
        /// Registers snap points and snap lines for both faces and the axis: each centre, the arc's
        /// three edge points, points at 45 and 135 degrees, the axis midpoint, both chords and both
        /// arcs. It also adds three straight generators joining the base to the top.
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            searchPoints.AddPrimitivePoint(ShapeOfLower.Center, drawingSurface);
            for (int n = 0; n < 3; ++n)
            {
                Math.Point np = ShapeOfLower.get_Edge(n);
                searchPoints.AddPrimitivePoint(np, drawingSurface);
            }
            for (int n = 0; n < 2; ++n)
            {
                Math.Point np = ShapeOfLower.GetPointInCircumference(n * 90.0 + 45.0);
                searchPoints.AddPrimitivePoint(np, drawingSurface);
            }
            Math.Arc upper = ShapeOfUpper;
            searchPoints.AddPrimitivePoint(upper.Center, drawingSurface);
            for (int n = 0; n < 3; ++n)
            {
                Math.Arc temp = ShapeOfUpper;
                Math.Point np = temp.get_Edge(n);
                searchPoints.AddPrimitivePoint(np, drawingSurface);
            }
            for (int n = 0; n < 2; ++n)
            {
                Math.Arc temp = ShapeOfUpper;
                Math.Point np = temp.GetPointInCircumference(n * 90.0 + 45.0);
                searchPoints.AddPrimitivePoint(np, drawingSurface);
            }
            upper = ShapeOfUpper;
            Math.Point ptwo = (ShapeOfLower.Center + upper.Center) * 0.5;
            searchPoints.AddPrimitivePoint(ptwo, drawingSurface);
            Math.Line centerLineLower = CenterLineOfLower;
            searchPoints.AddPrimitiveLine(centerLineLower, drawingSurface);
            Math.Line centerLineUpper = CenterLineOfUpper;
            searchPoints.AddPrimitiveLine(centerLineUpper, drawingSurface);
            searchPoints.AddPrimitiveLine(ShapeOfLower, drawingSurface);
            Math.Arc shapeOfUpper = ShapeOfUpper;
            searchPoints.AddPrimitiveLine(shapeOfUpper, drawingSurface);
            // Finds a silhouette direction. Without a surface this is Vector. With one, the normal
            // is taken into view space, Vertical is applied there, and the result is mapped back
            // with the reverse matrix.
            Math.Point np1 = ShapeOfLower.Vector;
            if (drawingSurface != null)
            {
                Math.Point tmp = ShapeOfLower.Normal;
                tmp *= drawingSurface.TransformMatrix;
                np1 = tmp.Vertical();
                np1 *= drawingSurface.TransformReverseMatrix;
            }
            Math.Point pp0 = np1 + ShapeOfLower.Center;
            // a0 is that direction's angle on the arc, reduced to 0..360, and a1 is the opposite
            // angle. Only the one inside the half arc, 0 to 180, gets a generator. For a0 = 250,
            // a1 = 70 is used. Rounding keeps an angle at exactly 180 from being lost to a tiny
            // overshoot.
            double a0 = ShapeOfLower.GetAngle(pp0);
            a0 = Angle.Revise360(a0);
            double a1 = Angle.Revise360(a0 + 180.0);
            a0 = Calc.Round(a0);
            a1 = Calc.Round(a1);
            if (a0 <= 180.0)
            {
                Math.Point p01 = ShapeOfUpper.GetPointInCircumference(a0);
                Math.Point p00 = ShapeOfLower.GetPointInCircumference(a0);
                searchPoints.AddPrimitiveLine(p00, p01, drawingSurface);
            }
            else
            {
                Math.Point p11 = ShapeOfUpper.GetPointInCircumference(a1);
                Math.Point p10 = ShapeOfLower.GetPointInCircumference(a1);
                searchPoints.AddPrimitiveLine(p10, p11, drawingSurface);
            }
            // Generators at the chord ends, angles 0 and 180, are always added.
            Math.Point p01_ = ShapeOfUpper.GetPointInCircumference(0.0);
            Math.Point p00_ = ShapeOfLower.GetPointInCircumference(0.0);
            searchPoints.AddPrimitiveLine(p00_, p01_, drawingSurface);
            Math.Point p11_ = ShapeOfUpper.GetPointInCircumference(180.0);
            Math.Point p10_ = ShapeOfLower.GetPointInCircumference(180.0);
            searchPoints.AddPrimitiveLine(p10_, p11_, drawingSurface);
        }

        /// <summary>
        /// Moving the arc moves the whole solid, because the top is always derived from the arc.
        /// </summary>
        public override void Move(Math.Point vector)
        {
            ShapeOfLower.Move(vector);
        }

        public override void Rotate(Matrix mat)
        {
            ShapeOfLower.Rotate(mat);
        }

        /// <summary>
        /// Depth is scaled alongside the arc so the proportions stay the same.
        /// </summary>
        public override void Scale(double scale)
        {
            ShapeOfLower.Scale(scale);
            Depth *= scale;
        }

        /// <summary>
        /// After mirroring, any non-zero StartAngle is folded into Vector, in the same way the
        /// drawing path does it.
        /// </summary>
        public override void Reverse(bool x, bool y, bool z)
        {
            ShapeOfLower.Reverse(x, y, z);
            double d = ShapeOfLower.StartAngle;
            if (d != 0.0)
            {
                Matrix mat = Matrix.RotationV(ShapeOfLower.Normal, d);
                ShapeOfLower.Vector *= mat;
                ShapeOfLower.StartAngle = 0.0;
            }
        }

        /// <summary>
        /// The box spans 2r along Vector, r along YVector and Depth along the normal. Its centre is
        /// moved half a radius along YVector from the arc centre, the middle of the 0..r span the
        /// half disc covers on that axis.
        /// </summary>
        public override Box GetBoundingBox()
        {
            Box b = new Box();
            double r = ShapeOfLower.Radius;
            b.Width = r * 2.0;
            b.Height = r;
            b.Depth = Depth;
            Math.Point ytrans = ShapeOfLower.YVector * (ShapeOfLower.Radius * 0.5);
            Math.Point cent = ShapeOfLower.Center + ytrans;
            b.Center = cent;
            b.Normal = ShapeOfLower.Normal;
            b.Vector = ShapeOfLower.Vector;
            return b;
        }

        /// <summary>
        /// Uses the same key scheme and field set as SetParameter. The arc is exposed only as
        /// centre, normal, vector and radius.
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            short ts = PenColor;
            parameter.SetValue(targetName + nameof(PenColor), ts);
            ts = PenWidth;
            parameter.SetValue(targetName + nameof(PenWidth), ts);
            ts = PenPattern;
            parameter.SetValue(targetName + nameof(PenPattern), ts);
            ts = HatchStyle;
            parameter.SetValue(targetName + nameof(HatchStyle), ts);
            float tf = HatchPitch;
            parameter.SetValue(targetName + nameof(HatchPitch), tf);
            ts = HatchWidth;
            parameter.SetValue(targetName + nameof(HatchWidth), ts);
            uint tc = CGColor;
            parameter.SetValue(targetName + nameof(CGColor), tc);
            bool tb = HideShapeOfLower;
            parameter.SetValue(targetName + nameof(HideShapeOfLower), tb);
            tb = HideShapeOfUpper;
            parameter.SetValue(targetName + nameof(HideShapeOfUpper), tb);
            tb = HideShapeOfSide;
            parameter.SetValue(targetName + nameof(HideShapeOfSide), tb);
            parameter.SetValue(targetName + nameof(ShapeOfLower.Center), ShapeOfLower.Center);
            parameter.SetValue(targetName + nameof(ShapeOfLower.Normal), ShapeOfLower.Normal);
            parameter.SetValue(targetName + nameof(ShapeOfLower.Vector), ShapeOfLower.Vector);
            double td = ShapeOfLower.Radius;
            parameter.SetValue(targetName + nameof(ShapeOfLower.Radius), td);
            td = Depth;
            parameter.SetValue(targetName + nameof(Depth), td);
        }

        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.GetValue(targetName + nameof(PenColor), ref PenColor);
            parameter.GetValue(targetName + nameof(PenWidth), ref PenWidth);
            parameter.GetValue(targetName + nameof(PenPattern), ref PenPattern);
            parameter.GetValue(targetName + nameof(HatchStyle), ref HatchStyle);
            parameter.GetValue(targetName + nameof(HatchPitch), ref HatchPitch);
            parameter.GetValue(targetName + nameof(HatchWidth), ref HatchWidth);
            parameter.GetValue(targetName + nameof(CGColor), ref CGColor);
            parameter.GetValue(targetName + nameof(HideShapeOfLower), ref HideShapeOfLower);
            parameter.GetValue(targetName + nameof(HideShapeOfUpper), ref HideShapeOfUpper);
            parameter.GetValue(targetName + nameof(HideShapeOfSide), ref HideShapeOfSide);
            parameter.GetValue(targetName + nameof(ShapeOfLower.Center), ref ShapeOfLower.Center);
            parameter.GetValue(targetName + nameof(ShapeOfLower.Normal), ref ShapeOfLower.Normal);
            parameter.GetValue(targetName + nameof(ShapeOfLower.Vector), ref ShapeOfLower.Vector);
            parameter.GetValue(targetName + nameof(ShapeOfLower.Radius), ref ShapeOfLower.Radius);
            parameter.GetValue(targetName + nameof(Depth), ref Depth);
        }

        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            parameter.SetValue(targetName + nameof(ShapeOfLower.Center), ShapeOfLower.Center);
        }

        /// <summary>
        /// The arc's axes are matched to the nearest parameter axis. XY exposes the radius and Z
        /// exposes the depth; any other result exposes nothing.
        /// </summary>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
            Math.Point[] pv = new Math.Point[3];
            pv[0] = ShapeOfLower.Vector;
            pv[1] = ShapeOfLower.YVector;
            pv[2] = ShapeOfLower.Normal;
            var pa = GetNearAxis(axis, vectorBaseAxis, pv);
            switch (pa)
            {
                case ParameterAxis.XY:
                    {
                        double td = ShapeOfLower.Radius;
                        parameter.SetValue(targetName + nameof(ShapeOfLower.Radius), td);
                    }
                    break;
                case ParameterAxis.Z:
                    {
                        double td = Depth;
                        parameter.SetValue(targetName + nameof(Depth), td);
                    }
                    break;
            }
        }

        /// <summary>
        /// These accessors expose the pen, hatch and colour fields to code that works through the
        /// base Primitive type.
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

        /// <summary>
        /// The setters write the fields directly, with no range check.
        /// </summary>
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
        /// Reports true when the radius or the depth is below 0.1. A depth of exactly 0.1 gives
        /// false.
        /// </summary>
        public override bool IsIfcSurfaceModelShape()
        {
            if (ShapeOfLower.Radius < 0.1 || Depth < 0.1)
                return true;
            return false;
        }

        public override Math.Point GetBasePoint()
        {
            return ShapeOfLower.Center;
        }

        /// <summary>
        /// Two primitives match only when both are CylinderHalf and both the arc and the depth
        /// agree within epsilon. Pen, hatch and hide flags are not compared.
        /// </summary>
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            if (!(primitive is CylinderHalf other))
                return false;
            if (!ShapeOfLower.IsNear(other.ShapeOfLower, epsilon))
                return false;
            if (!Calc.IsNearValue(Depth, other.Depth, epsilon))
                return false;
            return true;
        }
    }
}
