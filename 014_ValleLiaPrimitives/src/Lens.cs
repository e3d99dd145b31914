/*
 * Models a spherical cap, a lens shape, as a drawing primitive: a base circle plus a height along
 * the circle's normal, from which the sphere's radius and center are derived. The same geometry
 * feeds several outputs: 2D line, hatch and fill items for display, hidden-line meshes, shaded
 * triangles, exploded 2D primitives and snap points. Each output path first gets the sphere from
 * CalcCircleOfSphere, then slices the cap into rings that run from the base rim up to the apex.
 * The side-face mesh is built lazily and passed between the line, hatch and paint steps through a
 * ref parameter, so one draw call builds it at most once. Persistence, copying and parameter
 * exchange all use the same field set, keyed by name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives {
    /// <summary>
    /// Base circle plus cap height. The cap bulges toward the side that Shape.Normal points at,
    /// with its apex at Shape.Center + Shape.Normal * Depth. The pen and hatch fields are short
    /// codes passed straight to draw items. CGColor is the packed ARGB colour used for shading.
    /// </summary>
    [Serializable()]
    public class Lens : Primitive {

        /// <summary>
        /// Pen settings copied onto every line, hatch and fill item this primitive emits.
        /// </summary>
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        /// <summary>
        /// Hatch style code. 0 means no hatch; other values are resolved together with HatchPitch
        /// through Application.HatchStyles, and a null lookup also turns hatching off.
        /// </summary>
        public short HatchStyle;
        public float HatchPitch;
        /// <summary>
        /// Base width passed through GetDrawingHatchPenWidth to get the hatch pen width.
        /// </summary>
        public short HatchWidth;

        /// <summary>
        /// Packed ARGB colour used for shading. When stored data has no entry for it, Read derives
        /// it from the palette entry at PenColor.
        /// </summary>
        public uint CGColor;

        /// <summary>
        /// Base circle of the cap. Center is the rim's center, Radius the rim radius, Normal the
        /// direction the cap rises toward, and Vector the in-plane reference direction.
        /// </summary>
        public Math.Circle Shape;

        /// <summary>
        /// Height of the cap from the base plane to the apex. Every geometry routine first clamps
        /// it to MinimumDepth, because the sphere radius formula divides by 2 * depth.
        /// </summary>
        public double Depth;

        /// <summary>
        /// When true, the base disk's outline goes to hidden items and is left out of the base-face
        /// fill, the hatch and the mesh edge flags.
        /// </summary>
        public bool HideShape;

        /// <summary>
        /// Lower bound for depth. With depth 1e-06 and radius 1, the derived sphere radius is (1 +
        /// 1e-12) / 2e-06, about 500000.
        /// </summary>
        public const double MinimumDepth = 1e-06;

        public override bool Is2D { get { return false; } }

        /// <summary>
        /// Chooses how to draw the outline. When the normal has near-zero Z, the rim plane is seen
        /// edge-on along Z and direction 1 is used. When Normal.IsNearXY() holds, direction 2 is
        /// used. Both of these take the analytic path. Any other orientation takes the mesh path,
        /// which may fill sideFaceMesh for the caller to reuse. The simple flag only matters for
        /// direction 1.
        /// </summary>
        private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Circle shape, double depth, bool simple, ref Math.Mesh sideFaceMesh) {
            int direction = 0;     //0:non 1:Z 2:XY
            if (Calc.IsNearZero(shape.Normal.Z)) {
                direction = 1;
            } else if (shape.Normal.IsNearXY()) {
                direction = 2;
            } else {
                AddDrawItemToByMesh(showItem, hideItem, shape, depth, ref sideFaceMesh);
                return;
            }
            AddDrawItemToByCalc(showItem, hideItem, shape, depth, direction, simple);
        }

        /// <summary>
        /// Analytic outline for the two special orientations, drawn from arcs, lines and circles
        /// instead of a mesh. Direction 1 draws the cap's profile as two arcs of the sphere in the
        /// Z plane plus the rim. Any other direction value draws only the base circle.
        /// </summary>
        private void AddDrawItemToByCalc(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Circle shape, double depth, int direction, bool simple) {
            if (depth < MinimumDepth) { depth = MinimumDepth; }
            if (direction == 1) {            //Vertical
                // Sets the reference vector to Normal.Vertical(). The profile arcs, the rim line
                // and the rim half arc below are all laid out from it.
                Math.Point vector1 = shape.Normal.Vertical();
                shape.Vector = vector1;
                if (showItem != null) {

                    Math.Arc arc1 = new Math.Arc();
                    arc1.Normal = Math.Point.ZVector;
                    arc1.Vector = shape.Vector;

                    double r = shape.Radius;
                    // Sagitta relation for the sphere through the rim: R = (r² + d²) / (2d). For
                    // example, r = 3 and d = 1 give R = 5, and the sphere center sits R − d = 4
                    // behind the base center, against the normal.
                    double r1 = (r * r + depth * depth) / (depth * 2.0);
                    arc1.Radius = r1;
                    Math.Point p1 = shape.Normal * (r1 - depth);
                    Math.Point p2 = shape.Center - p1;
                    arc1.Center = p2;

                    // Angle of the rim point seen from the sphere center, measured from the
                    // reference vector: atan2(R − d, r). For r = 3, d = 1 that is atan2(4, 3) ≈
                    // 53.13°, so the first arc sweeps 36.87° up to 90°.
                    double da = System.Math.Atan2(arc1.Radius - depth, shape.Radius);
                    double ad = Angle.ToDegree(da);
                    arc1.StartAngle = ad;

                    double a2 = 90.0 - ad;
                    arc1.SweepAngle = a2;

                    showItem.AddArc(arc1);

                    // The second arc continues from 90° with the same sweep. The two arcs are
                    // symmetric about 90° and together span 180° − 2·ad, which is 73.74° in the
                    // example.
                    arc1.StartAngle = arc1.StartAngle + a2;

                    showItem.AddArc(arc1);
                }
                // Simple mode draws the edge-on rim as its diameter line. The full mode, used for
                // hidden-line output, draws a half arc of the rim instead.
                if (simple) {
                    Math.Point vector = shape.Vector * shape.Radius;
                    Math.Point p1 = shape.Center + vector;
                    Math.Point p2 = shape.Center - vector;
                    if (!HideShape) {
                        if (showItem != null) {
                            showItem.AddLine(p1, p2);
                        }
                    } else {
                        if (hideItem != null) {
                            hideItem.AddLine(p1, p2);
                        }
                    }
                } else {
                    Math.Arc arc = new Math.Arc();
                    arc.Center = shape.Center;
                    arc.Normal = shape.Normal;
                    arc.Vector = shape.Vector;
                    arc.Radius = shape.Radius;
                    // Half of the rim, from 180° to 360° relative to the reference vector.
                    arc.StartAngle = 180.0;
                    arc.SweepAngle = 180.0;
                    if (!HideShape) {
                        if (showItem != null) {
                            showItem.AddArc(arc);
                        }
                    } else {
                        if (hideItem != null) {
                            hideItem.AddArc(arc);
                        }
                    }
                }
            } else if (Calc.IsNearValue(shape.Radius, depth) && shape.Normal.Z > 0.0) {       //Circle
                if (showItem != null) {
                    showItem.AddCircle(shape);
                }
            } else if (!HideShape) {
                if (showItem != null) {
                    showItem.AddCircle(shape);
                }
            } else {
                if (hideItem != null) {
                    hideItem.AddCircle(shape);
                }
            }
        }

        /// <summary>
        /// Outline for a general orientation. It builds the side-face mesh unless the caller
        /// already has one, and lets the mesh split its outline into visible and hidden polylines.
        /// Lists are allocated only for non-null items, so GetDrawLine receives null for an
        /// unwanted side. The base circle is added separately. It goes to the shown item when
        /// HideShape is false and the normal's Z is −0.001 or below. It goes to the hidden item
        /// whenever HideShape is true.
        /// </summary>
        private void AddDrawItemToByMesh(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Circle shape, double depth, ref Math.Mesh sideFaceMesh) {
            if (depth < MinimumDepth) { depth = MinimumDepth; }

            // Reusing a mesh passed in by ref lets the caller's later hatch and paint steps share
            // this one.
            if (sideFaceMesh == null) {
                sideFaceMesh = CreateMeshSideFace(shape, depth, HideShape);
            }

            List<PointFArray> showLines = null;
            List<PointFArray> hideLines = null;
            if (showItem != null) {
                showLines = new List<PointFArray>();
            }
            if (hideItem != null) {
                hideLines = new List<PointFArray>();
            }
            sideFaceMesh.GetDrawLine(showLines, hideLines);
            if (showItem != null) {
                showItem.AddPolyline(showLines);
                if (!HideShape && shape.Normal.Z <= -0.001) {
                    showItem.AddCircle(shape);
                }
            }
            if (hideItem != null) {
                hideItem.AddPolyline(hideLines);
                if (HideShape) {
                    hideItem.AddCircle(shape);
                }
            }
        }

        /// <summary>
        /// Returns the sphere the cap is cut from, as a circle with the same normal and vector. Its
        /// radius is R = (r² + d²) / (2d), and its center is moved R − d against the normal from
        /// the base center, so the sphere's top is the cap's apex. Example: r = 4 and d = 2 give R
        /// = 5 and a center 3 behind the base. When d equals r, R = r and the center is the base
        /// center.
        /// </summary>
        public static Math.Circle CalcCircleOfSphere(Math.Circle shape, double depth) {
            if (depth < MinimumDepth) { depth = MinimumDepth; }

            Math.Circle shpereCircle = shape;
            double radius;
            {
                double r = shape.Radius;
                radius = (r * r + depth * depth) / (depth * 2.0);
                shpereCircle.Radius = radius;
                Math.Point p1 = shape.Normal * (radius - depth);
                Math.Point p2 = shape.Center - p1;
                shpereCircle.Center = p2;
            }
            return shpereCircle;
        }

        /// <summary>
        /// Builds only the curved surface, with no base disk, as a quad mesh for outline
        /// extraction, hatching and painting. Rings run from the rim (ring 0) toward the apex in
        /// sYCount equal angle steps, each ring holding sXCount points, and the apex is the last
        /// vertex. Quads join ring iY to ring iY+1. The last ring is joined to the apex by quads
        /// whose last two indices repeat the apex, which makes them triangles. Vertex indices are
        /// stored as short.
        /// </summary>
        public static Math.Mesh CreateMeshSideFace(Math.Circle shape, double depth, bool hideShape) {
            if (depth < MinimumDepth) { depth = MinimumDepth; }

            Math.Circle shpereCircle = CalcCircleOfSphere(shape, depth);
            double shpereR = shpereCircle.Radius;
            double r = shape.Radius;
            // Half-angle of the cap seen from the sphere center, between the normal axis and a rim
            // point: atan2(r, R − d). For r = 3, d = 1 it is atan2(3, 4) ≈ 36.87°. It is exactly
            // 90° for a hemisphere, and more than 90° when depth exceeds the radius, because R − d
            // then turns negative.
            double angleR = System.Math.Atan2(r, shpereR - depth);
            double angle = Angle.ToDegree(angleR);

            // Segment counts come from Calc.GetDivideCount: one for the cap's arc angle at radius
            // R, and one for the full 360° rim at radius r.
            int sYCount = Calc.GetDivideCount(angle, shpereR);
            double sYAngle = angleR / sYCount;
            int sXCount = Calc.GetDivideCount(360.0, r);

            PointF p;
            Math.Mesh mesh = new Math.Mesh();
            for (int iY = 0; iY < sYCount; iY++) {
                // Ring iY sits at polar angle angleY from the normal. Its center is moved
                // R·cos(angleY) along the normal from the sphere center, and its radius is
                // R·sin(angleY). At iY = 0 this reproduces the rim itself, since R·sin(angleR) = r
                // and R·cos(angleR) = R − d.
                double angleY = angleR - iY * sYAngle;
                Math.Circle circle = shpereCircle;
                double r1 = circle.Radius;
                double r2 = System.Math.Cos(angleY) * r1;
                Math.Point p1 = circle.Normal * r2;
                circle.Center += p1;
                double r3 = circle.Radius;
                circle.Radius = System.Math.Sin(angleY) * r3;
                PointArray divPoints = circle.Divide(sXCount);
                for (int iX = 0; iX < sXCount; iX++) {
                    p = (PointF)divPoints[iX];
                    mesh.AddVertex(p);
                }
            }
            // Apex vertex, at index sYCount·sXCount, one sphere radius along the normal from the
            // sphere center.
            Math.Point p0 = shpereCircle.Normal * shpereR;
            p = (PointF)(shpereCircle.Center + p0);
            mesh.AddVertex(p);
            for (int iY = 0; iY < sYCount - 1; iY++) {
                Math.Mesh.FaceEdgeFlags fef1 = 0;
                // Only the rim row's quads carry an edge flag, on their first edge, which lies on
                // the rim. The flag is Paint when the normal's Z is −0.001 or below, DrawLine
                // otherwise, and none when HideShape is set.
                if (iY == 0 && !hideShape) {
                    if (shape.Normal.Z <= -0.001) {
                        fef1 = Math.Mesh.FaceEdgeFlags.Paint;
                    } else {
                        fef1 = Math.Mesh.FaceEdgeFlags.DrawLine;
                    }
                }
                // Quad k uses points k and k+1 (wrapping to 0) on this ring and the same two on
                // the next ring. With sXCount = 4 on ring 0, the quads are (0,1,5,4), (1,2,6,5),
                // (2,3,7,6) and (3,0,4,7).
                int pos0 = iY * sXCount;
                if (sXCount > 0) {
                    int pos1 = 1;
                    int pos2 = pos0 + sXCount - 1;
                    int pos3 = pos0 - 1;
                    int k = sXCount;
                    do {
                        int pos = pos1;
                        pos = pos < sXCount ? pos : 0;
                        mesh.AddFace((short)(pos3 + pos1), (short)(pos + pos0), (short)(pos + pos0 + sXCount), (short)(pos2 + pos1), fef1, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)0);
                        pos1++;
                        k--;
                    } while (k > 0);
                }
            }
            // Fan from the last ring to the apex c, with each face repeating c so it stays a quad.
            // With sYCount = 2 and sXCount = 4, the apex is 8 and the faces run from (4,5,8,8) to
            // (7,4,8,8).
            int pos00 = (sYCount - 1) * sXCount;
            if (sXCount > 0) {
                int c = pos00 + sXCount;
                int i = 1;
                int b = pos00 - 1;
                int j = sXCount;
                do {
                    int a = i;
                    a = a < sXCount ? a : 0;
                    mesh.AddFace((short)(b + i), (short)(a + pos00), (short)c, (short)c, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)0);
                    i++;
                    j--;
                } while (j > 0);
            }
            return mesh;
        }

        /// <summary>
        /// Closed solid built from the primitive's own fields, with no gap.
        /// </summary>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting) {
            return CreateMesh(divideSetting, Shape, Depth, HideShape, 0.0);
        }

        /// <summary>
        /// Closed mesh of the cap: curved side, apex and base disk. A non-zero gap grows both
        /// radius and depth by gap. It also adds an extra ring of radius r + gap at the base center
        /// pushed back by gap along the normal, so the solid also reaches behind the base plane.
        /// Vertex order is: the optional gap ring, then sYCount sphere rings, then the apex, then
        /// the base-disk point.
        /// </summary>
        public static Math.Mesh CreateMesh(DivideSetting divideSetting, Math.Circle shape, double depth, bool hideShape, double gap) {
            if (depth < MinimumDepth) { depth = MinimumDepth; }
            if (gap != 0.0) {
                shape.Radius = shape.Radius + gap;
                depth = depth + gap;
            }
            Math.Mesh mesh = new Math.Mesh();

            Math.Circle shpereCircle = CalcCircleOfSphere(shape, depth);
            double shpereR = shpereCircle.Radius;
            double r = shape.Radius;
            double angleR = System.Math.Atan2(r, shpereR - depth);
            double angle = Angle.ToDegree(angleR);

            int sYCount = Calc.GetDivideCount(divideSetting, angle, shpereR);
            double sYAngle = angleR / sYCount;
            int faceYCount = sYCount;
            int sXCount = Calc.GetDivideCount(divideSetting, 360.0, r);

            PointF p;
            // The gap ring becomes ring 0 and shifts every sphere ring up by sXCount. faceYCount
            // counts it, so the quad loop also joins it to the rim ring.
            if (gap != 0.0) {
                Math.Circle circle1 = shape;
                Math.Point p1 = circle1.Normal * gap;
                circle1.Center -= p1;
                PointArray pointArray = circle1.Divide(sXCount);
                for (int iX = 0; iX < sXCount; iX++) {
                    p = (PointF)pointArray[iX];
                    mesh.AddVertex(p);
                }
                faceYCount = sYCount + 1;
            }
            for (int iY = 0; iY < sYCount; iY++) {
                double angleY = angleR - iY * sYAngle;
                Math.Circle circle = shpereCircle;
                double r1 = circle.Radius;
                double r2 = System.Math.Cos(angleY) * r1;
                Math.Point p1 = circle.Normal * r2;
                circle.Center += p1;
                double r3 = circle.Radius;
                circle.Radius = System.Math.Sin(angleY) * r3;
                PointArray divPoints = circle.Divide(sXCount);
                for (int iX = 0; iX < sXCount; iX++) {
                    p = (PointF)divPoints[iX];
                    mesh.AddVertex(p);
                }
            }
            // In both cases the apex lands at index faceYCount·sXCount, and the base-disk point
            // follows at that index + 1; the face code below depends on this order. With gap 0,
            // that point is the base center itself.
            Math.Point p0 = shpereCircle.Normal * shpereR;
            p = (PointF)(shpereCircle.Center + p0);
            mesh.AddVertex(p);

            p0 = shape.Normal * gap;
            p = (PointF)(shape.Center - p0);
            mesh.AddVertex(p);

            if (faceYCount - 1 > 0) {
                // iY holds the start index of the current ring, stepping by sXCount, and i123
                // counts the ring pairs still to join. Faces follow the same k, k+1 pattern as in
                // CreateMeshSideFace.
                for (int iY = 0, i123 = faceYCount - 1; i123 > 0; iY += sXCount, --i123) {
                    if (sXCount > 0) {
                        int pos1 = 1;
                        int pos2 = iY - 1 + sXCount;
                        int k = sXCount;
                        do {
                            int pos = pos1;
                            pos = pos < sXCount ? pos : 0;
                            mesh.AddFace((short)(iY - 1 + pos1), (short)(iY + pos), (short)(iY + pos + sXCount), (short)(pos2 + pos1));
                            pos1++;
                            k--;
                        } while (k > 0);
                    }
                }
            }
            // pos00 is the first index of the last ring and pos003 is the apex; the fan below
            // closes the top.
            int pos00 = (faceYCount - 1) * sXCount;
            int pos003 = pos00 + sXCount;
            if (sXCount > 0) {
                int c = pos003;
                int i = 1;
                int b = pos00 - 1;
                int j = sXCount;
                do {
                    int a = i;
                    a = a < sXCount ? a : 0;
                    mesh.AddFace((short)(b + i), (short)(a + pos00), (short)c, (short)c);
                    i++;
                    j--;
                } while (j > 0);
            }
            // Base disk: each face takes two consecutive segments of ring 0 plus the point at
            // pos003 + 1. With sXCount = 4 the faces are (1,0,c,2) and (3,2,c,0). Their first and
            // fourth edges, the two rim segments, get DrawLine unless HideShape is set.
            Math.Mesh.FaceEdgeFlags fef = hideShape ? (Math.Mesh.FaceEdgeFlags)0 : Math.Mesh.FaceEdgeFlags.DrawLine;
            if (sXCount > 0) {
                for (int previousSide = 2; previousSide - 2 < sXCount; previousSide += 2) {
                    short sides = (previousSide - 1 < sXCount ? (short)(previousSide - 1) : (short)0);
                    short nextSide = (previousSide < sXCount ? (short)previousSide : (short)0);

                    mesh.AddFace(sides, (short)(previousSide - 2), (short)(pos003 + 1), nextSide, fef, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)0, fef);
                }
            }
            return mesh;
        }

        #region DifferentiationClone

        /// <summary>
        /// Creates a new Lens and fills it through Copy, so it carries the base Primitive state as
        /// well as the lens fields.
        /// </summary>
        public override Primitive Clone() {
            Lens newObj = new Lens();
            newObj.Copy(this);
            return newObj;
        }
        #endregion

        #region DifferentiationObject

        /// <summary>
        /// Copies the base state first. Lens fields are taken only from another Lens, so a source
        /// of any other type leaves them unchanged.
        /// </summary>
        public override void Copy(Primitive sourcePrimitive) {
            base.Copy(sourcePrimitive);

            if (sourcePrimitive is Lens) {
                Lens sourceObject = (Lens)sourcePrimitive;
                this.PenColor = sourceObject.PenColor;
                this.PenWidth = sourceObject.PenWidth;
                this.PenPattern = sourceObject.PenPattern;
                this.HatchStyle = sourceObject.HatchStyle;
                this.HatchPitch = sourceObject.HatchPitch;
                this.HatchWidth = sourceObject.HatchWidth;
                this.CGColor = sourceObject.CGColor;

                this.HideShape = sourceObject.HideShape;

                this.Shape = sourceObject.Shape;
                this.Depth = sourceObject.Depth;
            }
        }
        #endregion

        #region IReadWrite

        /// <summary>
        /// Reads the same key-prefixed names that Write writes, into the fields directly by ref.
        /// </summary>
        public override void Read(DictionaryReader reader, string key) {
            base.Read(reader, key);

            short i;
            reader.ReadInt16(key + "PenColor", ref PenColor);
            reader.ReadInt16(key + "PenWidth", ref PenWidth);
            reader.ReadInt16(key + "PenPattern", ref PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
            // When no CGColor entry is found, the colour becomes the ARGB value of the palette
            // entry at PenColor if that index is valid, and 0 otherwise.
            if (!reader.ReadUInt32(key + "CGColor", ref CGColor)) {
                i = (short)PenColor;
                if (Application.Colors.IsEnableIndex(i)) {
                    i = (short)PenColor;
                    this.CGColor = (System.UInt32)Application.Colors[i].Color.ToArgb();
                } else {
                    this.CGColor = (System.UInt32)0;
                }
            }
            reader.ReadBoolean(key + "HideShape", ref HideShape);
            reader.ReadVector(key + "Normal", ref Shape.Normal);
            reader.ReadVector(key + "Vector", ref Shape.Vector);
            reader.ReadPoint(key + "Center", ref Shape.Center);
            reader.ReadDouble(key + "Radius", ref Shape.Radius);
            reader.ReadDouble(key + "Depth", ref Depth);
        }

        /// <summary>
        /// Writes every lens field under key-prefixed names. Read expects exactly these names, so
        /// renaming one stops stored data from loading that field.
        /// </summary>
        public override void Write(DictionaryWriter writer, string key) {
            base.Write(writer, key);

            writer.WriteInt16(key + "PenColor", PenColor);
            writer.WriteInt16(key + "PenWidth", PenWidth);
            writer.WriteInt16(key + "PenPattern", PenPattern);
            writer.WriteInt16(key + "HatchStyle", HatchStyle);
            writer.WriteSingle(key + "HatchPitch", HatchPitch);
            writer.WriteInt16(key + "HatchWidth", HatchWidth);
            writer.WriteUInt32(key + "CGColor", this.CGColor);
            writer.WriteBoolean(key + "HideShape", this.HideShape);
            writer.WriteVector(key + "Normal", Shape.Normal);
            writer.WriteVector(key + "Vector", Shape.Vector);
            writer.WritePoint(key + "Center", Shape.Center);
            double d;
            d = Shape.Radius;
            writer.WriteDouble(key + "Radius", d);
            d = Depth;
            writer.WriteDouble(key + "Depth", d);
        }
        #endregion

        #region DrawItem

        /// <summary>
        /// Emits the 2D display items: outline lines (shown and hidden), hatch lines and a fill.
        /// The shape is moved into view space by the surface's matrix and scale, and depth gets the
        /// same scale, before any geometry is derived. The side-face mesh is shared across the
        /// three stages and built at most once.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface) {
            GdiItem showLineItem = null;
            GdiItem hideLineItem = null;
            GdiItem crossLineItem = null;
            Math.Mesh sideFaceMesh = null;
            FillItem paintItem;
            double depth;
            Math.Circle shape = this.Shape;
            depth = this.Depth;

            // Without a drawing surface, model coordinates are used unchanged.
            if (drawingSurface != null) {
                Matrix mat = drawingSurface.TransformMatrix;
                shape *= mat;
                shape *= drawingSurface.TransformScale;
                depth *= drawingSurface.TransformScale;
            }
            //DrawLine
            sideFaceMesh = null;
            showLineItem = null;
            hideLineItem = null;
            crossLineItem = null;
            if (!NoneShowPart) {
                // A shown-line item is made in three cases: when hidden-line processing has not
                // already produced the lines, when this primitive opts out of hidden-line
                // processing, or when the shown part is itself drawn as hidden.
                if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart) {
                    showLineItem = new GdiItem();
                    showLineItem.Hide = HideShowPart;
                    showLineItem.PenColor = this.PenColor;
                    showLineItem.PenWidth = this.PenWidth;
                    showLineItem.PenPattern = this.PenPattern;
                }
            }
            if (!NoneHidePart) {
                hideLineItem = new GdiItem();
                hideLineItem.Hide = true;
                hideLineItem.PenColor = this.PenColor;
                hideLineItem.PenWidth = this.PenWidth;
                hideLineItem.PenPattern = this.PenPattern;
            }
            if ((showLineItem != null) || (hideLineItem != null)) {
                // simple = true, so an edge-on rim is drawn as a diameter line.
                this.AddDrawItemTo(showLineItem, hideLineItem, shape, depth, true, ref sideFaceMesh);
                if (showLineItem != null) {
                    drawEntity.AddGdiItem(showLineItem);
                }
                if (hideLineItem != null) {
                    drawEntity.AddGdiItem(hideLineItem);
                }
            }
            //HatchLine
            if (!NoneShowPart && HatchStyle != 0) {
                if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart) {
                    HatchStyle hatchStyle = null;
                    float pitch;
                    short style;
                    pitch = HatchPitch;
                    style = this.HatchStyle;
                    hatchStyle = Application.HatchStyles.GetHatchStyle(style, pitch);
                    if (hatchStyle != null) {
                        crossLineItem = new GdiItem();
                        crossLineItem.Hide = HideShowPart;
                        crossLineItem.PenColor = this.PenColor;
                        crossLineItem.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
                        crossLineItem.PenPattern = 1;
                        // The base disk is hatched only when it is not hidden and the normal's Z
                        // is −0.001 or below, the same rule AddDrawItemToByMesh uses for the base
                        // circle.
                        if (!HideShape && shape.Normal.Z <= -0.001) {
                            crossLineItem.AddHatch(shape, hatchStyle);
                        }
                        if (sideFaceMesh == null) {
                            sideFaceMesh = CreateMeshSideFace(shape, depth, HideShape);
                        }
                        crossLineItem.AddHatch(sideFaceMesh, hatchStyle);
                        drawEntity.AddGdiItem(crossLineItem);
                    }
                }
            }
            //Paint
            if (ShowPaint && !drawEntity.NonePaint) {
                paintItem = new FillItem();
                paintItem.PenColor = this.PenColor;
                paintItem.Alpha = this.AlphaPaint;
                paintItem.Always = this.AlwaysPaint;
                if (!HideShape && shape.Normal.Z <= -0.001) {
                    paintItem.AddCircle(shape);
                }
                if (sideFaceMesh == null) {
                    sideFaceMesh = CreateMeshSideFace(shape, depth, HideShape);
                }
                paintItem.AddMesh(sideFaceMesh);
                drawEntity.AddFillItem(paintItem);
            }
        }

        /// <summary>
        /// Builds the hidden-line input. The visible outline and hatch become HiddenLine entries,
        /// and the closed cap mesh serves as the occluder and cross-line mesh. Geometry is first
        /// moved into view space, as in AddDrawItemsToDrawEntity.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface) {
            HiddenEntityItem entityItem;
            Math.Mesh mesh;
            HiddenLine crossLine;
            HiddenLine hiddenLine;
            double depth;
            Math.Circle shape;
            Math.Mesh sideFaceMesh = null;

            shape = Shape;
            depth = Depth;

            if (drawingSurface != null) {
                Matrix mat = drawingSurface.TransformMatrix;
                shape = shape * mat;
                shape = shape * drawingSurface.TransformScale;
                depth = depth * drawingSurface.TransformScale;
            }

            entityItem = new HiddenEntityItem();
            entityItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
            entityItem.Insulation = InsulationMesh;
            entityItem.CrossLinePenColor = this.PenColor;
            entityItem.CrossLinePenWidth = this.PenWidth;
            entityItem.CrossLinePenPattern = this.PenPattern;

            if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine) {
                hiddenLine = new HiddenLine();
                hiddenLine.PenColor = this.PenColor;
                hiddenLine.PenWidth = this.PenWidth;
                hiddenLine.PenPattern = this.PenPattern;
                sideFaceMesh = null;
                // simple = false, so an edge-on rim becomes a half arc rather than a diameter
                // line. No hidden item is passed, so any lines that HideShape would route to
                // hidden output are dropped here.
                AddDrawItemTo(hiddenLine, null, shape, depth, false, ref sideFaceMesh);
                entityItem.HiddenLines.Add(hiddenLine);

                short style;
                style = this.HatchStyle;
                if (style != 0) {
                    HatchStyle hatchStyle;
                    float pitch;
                    pitch = HatchPitch;
                    hatchStyle = Application.HatchStyles.GetHatchStyle(style, pitch);
                    if (hatchStyle != null) {
                        crossLine = new HiddenLine();
                        crossLine.PenColor = this.PenColor;
                        crossLine.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
                        crossLine.PenPattern = 1;
                        if (!HideShape && shape.Normal.Z <= -0.001) {
                            crossLine.AddHatch(shape, hatchStyle);
                        }
                        if (sideFaceMesh == null) {
                            sideFaceMesh = CreateMeshSideFace(shape, depth, HideShape);
                        }
                        crossLine.AddHatch(sideFaceMesh, hatchStyle);
                        entityItem.HiddenLines.Add(crossLine);
                    }
                }
            }

            bool hideShape1 = HideShape;
            // Back faces are removed and unused vertices purged before the mesh is registered. The
            // same mesh instance is added to up to four lists, each gated by its own HL_ flag.
            mesh = CreateMesh(Calc.DefaultDivideSetting, shape, depth, hideShape1, 0.0);
            mesh.DeleteBackFace();
            mesh.PurgeVertex();

            if (!HL_NoneHideMesh) {
                entityItem.HideMeshes.Add(mesh);

                if (!HL_NoneGapHideMesh) {
                    float gap;
                    gap = hiddenEntity.Gap;
                    // A gap mesh is made only for a positive entity gap. It is the same cap grown
                    // by the gap, as described in CreateMesh.
                    if (gap > (float)0.0) {
                        bool hideShape = HideShape;
                        Math.Mesh gapHideMesh;
                        gapHideMesh = CreateMesh(Calc.DefaultDivideSetting, shape, depth, hideShape, gap);
                        gapHideMesh.DeleteBackFace();
                        gapHideMesh.PurgeVertex();
                        entityItem.GapHideMeshes.Add(gapHideMesh);
                    }
                }
            }
            if (!HL_NoneCrossLineMesh) {
                entityItem.CrossLineMeshes.Add(mesh);
            }
            if (!HL_NoneHideMeshInEntity) {
                entityItem.HideMeshesInEntity.Add(mesh);
            }
            if (!HL_NoneCrossLineMeshInEntity) {
                entityItem.CrossLineMeshesInEntity.Add(mesh);
            }
            hiddenEntity.Add(entityItem);
        }
        #endregion

        #region DrawItemShading

        /// <summary>
        /// Triangulates the cap for shading, with per-vertex normals pointing out from the sphere
        /// center. The base disk is added first through AddPrimitive with its normal reversed,
        /// facing away from the bulge, and is skipped when HideShape is set. Nothing is added when
        /// the shown part is absent or hidden.
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings) {
            if (!NoneShowPart && !HideShowPart) {
                int a, b;
                ShadingItem shd = new ShadingItem();
                shd.Color = this.CGColor;
                shd.AlphaType = this.ShadingAlphaType;

                double depth;
                double angle, angleR;
                double top_r, r;
                double add_angle;
                int sides;
                int yAngleCount;
                int xAngleCount;
                double angleY;
                Math.Circle sphereCircle;
                PointArray pArray;

                Math.Circle shapeTemp = Shape;
                if (!HideShape) {
                    shapeTemp.Normal.Reverse();
                    shd.AddPrimitive(shapeTemp, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType));
                }
                // Cap vertex indices start after the disk's vertices, and this count is the offset
                // for the triangle loops below.
                int inVertexCount = (int)shd.VertexCount;

                depth = this.Depth;
                if (depth < MinimumDepth) { depth = MinimumDepth; }
                sphereCircle = CalcCircleOfSphere(this.Shape, depth);
                top_r = sphereCircle.Radius;
                angleR = System.Math.Atan2(Shape.Radius, top_r - depth);
                angle = Angle.ToDegree(angleR);
                yAngleCount = Calc.GetDivideCount(Application.ShadingSettings.DivideSetting, angle, top_r);
                // Unlike the mesh builders, this code computes the ring step in degrees, converts
                // it per ring, and uses the shading divide setting.
                add_angle = angle / yAngleCount;

                r = Shape.Radius;
                xAngleCount = Calc.GetDivideCount(Application.ShadingSettings.DivideSetting, 360.0, r);
                for (a = 0; a < yAngleCount; a++) {
                    angleY = Angle.ToRadian(angle - a * add_angle);
                    Math.Circle circle;
                    {
                        circle = sphereCircle;
                        double a1;
                        a1 = circle.Radius;
                        double c;
                        c = System.Math.Cos(angleY) * a1;
                        Math.Point p = circle.Normal * c;
                        circle.Center += p;
                        a1 = circle.Radius;
                        circle.Radius = System.Math.Sin(angleY) * a1;
                    }
                    pArray = circle.Divide(xAngleCount);
                    for (b = 0; b < xAngleCount; b++) {
                        Math.Point p, v;
                        // The normal is the unit vector from the sphere center to the point.
                        p = pArray[b] - sphereCircle.Center;
                        v = p.UnitVector();
                        p = pArray[b];
                        shd.AddVertex(p, v);
                    }
                }
                Math.Point p0;
                Math.Point pTop;
                Math.Point vTop;
                p0 = sphereCircle.Normal * top_r;
                pTop = sphereCircle.Center + p0;
                // The apex is added xAngleCount times, so the top forms a full ring of identical
                // points. The last triangle loop then closes onto it like any other ring pair.
                for (b = 0; b < xAngleCount; b++) {
                    Math.Point pT;
                    pT = pTop - sphereCircle.Center;
                    vTop = pT.UnitVector();
                    shd.AddVertex(pTop, vTop);
                }
                // sides is the number of sphere-ring vertices. The loop runs once per ring,
                // passing this ring's start, the next ring's start and the ring size. Example:
                // inVertexCount = 10, xAngleCount = 8 and yAngleCount = 3 give loops starting at
                // 10, 18 and 26, with the last one paired with the apex ring at 34.
                sides = xAngleCount * yAngleCount;
                if (sides > 0) {
                    short p3 = (short)xAngleCount;
                    int p1 = inVertexCount;
                    int p2 = -inVertexCount;
                    do {
                        shd.AddTriangleLoop((short)p1, (short)(p1 + xAngleCount), p3);
                        p1 += xAngleCount;
                    } while (p2 + p1 < sides);
                }
                shadingEntity.Add(shd);
            }
        }
        #endregion

        #region Explode

        /// <summary>
        /// Converts the lens into plain 2D primitives in model coordinates, without a surface
        /// transform. Lines and hatch are collected in PrimitiveCreator objects, and each created
        /// primitive is exploded in turn; paint follows. Returns an empty list when the bounding
        /// box lies entirely outside the explode range.
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData) {
            Math.Mesh sideFaceMesh = null;
            PrimitiveCreator drawPrimitives;
            HatchStyle hatchStyle;
            PrimitiveList primitiveList = new PrimitiveList();
            Primitive newObj;
            short style;
            Primitive item;
            Primitive item1;
            float pitch;
            Box box = GetBoundingBox();

            if (explode2DSettings.Range.Contains3D(box) == Math.Rectangle.ContainsRes.Outside) { return primitiveList; }

            sideFaceMesh = null;
            if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly) {
                if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine) {
                    drawPrimitives = new PrimitiveCreator();
                    drawPrimitives.PenColor = this.PenColor;
                    drawPrimitives.PenWidth = this.PenWidth;
                    drawPrimitives.PenPattern = this.PenPattern;
                    AddDrawItemTo(drawPrimitives, null, Shape, Depth, true, ref sideFaceMesh);
                    using (List<Primitive>.Enumerator enumerator = drawPrimitives.List.GetEnumerator()) {
                        while (enumerator.MoveNext()) {
                            item1 = enumerator.Current;
                            // Created primitives inherit this lens's HL_NoneHiddenLine, so the
                            // nested explode makes the same hidden-line choice.
                            item1.HL_NoneHiddenLine = HL_NoneHiddenLine;
                            primitiveList.AddRange(item1.Explode2D(explode2DSettings, null));
                        }
                    }
                    style = this.HatchStyle;
                    if (style != 0) {
                        pitch = HatchPitch;
                        hatchStyle = Application.HatchStyles.GetHatchStyle(style, pitch);
                        if (hatchStyle != null) {
                            drawPrimitives = new PrimitiveCreator();
                            drawPrimitives.PenColor = this.PenColor;
                            drawPrimitives.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
                            drawPrimitives.PenPattern = 1;
                            if (!HideShape && Shape.Normal.Z <= -0.001) {
                                drawPrimitives.AddHatch(Shape, hatchStyle);
                            }
                            if (sideFaceMesh == null) {
                                sideFaceMesh = CreateMeshSideFace(Shape, Depth, this.HideShape);
                            }
                            drawPrimitives.AddHatch(sideFaceMesh, hatchStyle);
                            using (List<Primitive>.Enumerator enumerator = drawPrimitives.List.GetEnumerator()) {
                                while (enumerator.MoveNext()) {
                                    item = enumerator.Current;
                                    item.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                    primitiveList.AddRange(item.Explode2D(explode2DSettings, null));
                                }
                            }
                        }
                    }
                }
            }
            if (ShowPaint) {
                // Paint is skipped when painting is off, unless AlwaysPaint is set. It is also
                // skipped in paint-only mode for AlwaysPaint primitives.
                if (!(explode2DSettings.NonePaint && !AlwaysPaint)) {
                    if (!(explode2DSettings.PaintOnly && AlwaysPaint)) {
                        PrimitiveCreator paintCreator = new PrimitiveCreator();
                        paintCreator.PenColor = this.PenColor;
                        paintCreator.AlphaPaint = this.AlphaPaint;
                        paintCreator.AlwaysPaint = this.AlwaysPaint;
                        if (!HideShape && Shape.Normal.Z <= -0.001) {
                            paintCreator.AddPaint(Shape);
                        }
                        if (sideFaceMesh == null) {
                            sideFaceMesh = CreateMeshSideFace(Shape, Depth, HideShape);
                        }
                        if (sideFaceMesh != null) {
                            paintCreator.AddPaint(sideFaceMesh);
                        }
                        using (List<Primitive>.Enumerator enumerator = paintCreator.List.GetEnumerator()) {
                            while (enumerator.MoveNext()) {
                                newObj = enumerator.Current;
                                primitiveList.AddRange(newObj.Explode2D(explode2DSettings, null));
                            }
                        }
                    }
                }
            }
            return primitiveList;
        }
        #endregion
        #region SearchPoint

        /// <summary>
        /// Snap points: the apex, the four rim edge points, the base center, the four rim points at
        /// 45°, 135°, 225° and 315°, and the rim itself as a line.
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface) {
            Math.Point p;
            int i;
            Math.Point v = Shape.Normal * Depth;
            p = Shape.Center + v;
            searchPoints.AddPrimitivePoint(p, drawingSurface);
            i = 0;
            do {
                p = Shape.get_Edge(i);
                searchPoints.AddPrimitivePoint(p, drawingSurface);
                i++;
            } while (i < 4);
            searchPoints.AddPrimitivePoint(Shape.Center, drawingSurface);
            i = 0;
            do {
                p = Shape.GetPointInCircumference(i * 90.0 + 45.0);
                searchPoints.AddPrimitivePoint(p, drawingSurface);
                i++;
            } while (i < 4);
            searchPoints.AddPrimitiveLine(Shape, drawingSurface);
        }
        #endregion

        /// <summary>
        /// Depth is measured along Shape.Normal, so moving, rotating and mirroring only change the
        /// circle. Scale is the only transform that also changes Depth.
        /// </summary>
        public override void Move(Math.Point vector) {
            Shape.Move(vector);
        }

        public override void Rotate(Matrix mat) {
            Shape.Rotate(mat);
        }

        public override void Scale(double scale) {
            Shape.Scale(scale);
            this.Depth = this.Depth * scale;
        }

        public override void Reverse(bool x, bool y, bool z) {
            Shape.Reverse(x, y, z);
        }

        /// <summary>
        /// The box is the rim diameter across and the cap depth along the normal, oriented by the
        /// shape's normal and vector.
        /// </summary>
        public override Box GetBoundingBox() {
            double w;
            Box box;
            box = new Box();
            w = Shape.Radius * 2.0;
            box.Width = w;
            box.Height = w;
            box.Depth = this.Depth;
            box.Center = Shape.Center;
            box.Normal = Shape.Normal;
            box.Vector = Shape.Vector;
            return box;
        }

        #region ParametricParameter

        /// <summary>
        /// Exposes the same field set as Write, under targetName-prefixed names. SetParameter reads
        /// the same names back.
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter) {
            short s;
            bool b;
            uint i;
            short p;
            float f;
            short h;
            short w;
            double d;
            s = PenColor;
            parameter.SetValue(targetName + "PenColor", s);
            p = PenWidth;
            parameter.SetValue(targetName + "PenWidth", p);
            w = PenPattern;
            parameter.SetValue(targetName + "PenPattern", w);
            h = HatchStyle;
            parameter.SetValue(targetName + "HatchStyle", h);
            f = HatchPitch;
            parameter.SetValue(targetName + "HatchPitch", f);
            p = HatchWidth;
            parameter.SetValue(targetName + "HatchWidth", p);
            i = CGColor;
            parameter.SetValue(targetName + "CGColor", i);
            b = HideShape;
            parameter.SetValue(targetName + "HideShape", b);
            parameter.SetValue(targetName + "Center", Shape.Center);
            parameter.SetValue(targetName + "Normal", Shape.Normal);
            parameter.SetValue(targetName + "Vector", Shape.Vector);
            d = Shape.Radius;
            parameter.SetValue(targetName + "Radius", d);
            d = Depth;
            parameter.SetValue(targetName + "Depth", d);
        }

        public override void SetParameter(string targetName, SettingsProvider parameter) {
            parameter.GetValue(targetName + "PenColor", ref PenColor);
            parameter.GetValue(targetName + "PenWidth", ref PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref PenPattern);
            parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
            parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
            parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);
            parameter.GetValue(targetName + "CGColor", ref CGColor);
            parameter.GetValue(targetName + "HideShape", ref HideShape);

            parameter.GetValue(targetName + "Center", ref Shape.Center);
            parameter.GetValue(targetName + "Normal", ref Shape.Normal);
            parameter.GetValue(targetName + "Vector", ref Shape.Vector);
            parameter.GetValue(targetName + "Radius", ref Shape.Radius);
            parameter.GetValue(targetName + "Depth", ref Depth);
        }

        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter) {
            parameter.SetValue(targetName + "Center", Shape.Center);
        }

        /// <summary>
        /// Maps the chosen axis onto the lens frame. If it lies nearest the rim plane the radius is
        /// exposed, if nearest the normal the depth; any other result exposes nothing.
        /// </summary>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter) {
            Math.Point[] basePoints = new Math.Point[] { Shape.Vector, Shape.YVector, Shape.Normal };

            double r;
            double d;
            ParameterAxis nearAxis = GetNearAxis(axis, vectorBaseAxis, basePoints);
            if (nearAxis == ParameterAxis.XY) {
                r = Shape.Radius;
                parameter.SetValue(targetName + "Radius", r);
            } else if (nearAxis == ParameterAxis.Z) {
                d = Depth;
                parameter.SetValue(targetName + "Depth", d);
            }
        }
        #endregion

        #region IDrawingFillSolid

        /// <summary>
        /// Plain accessors over the pen, hatch and colour fields, with no conversion or range
        /// check.
        /// </summary>
        public override short GetPenColor() {
            return PenColor;
        }

        public override short GetPenWidth() {
            return PenWidth;
        }

        public override short GetPenPattern() {
            return PenPattern;
        }

        public override short GetHatchStyle() {
            return HatchStyle;
        }

        public override float GetHatchPitch() {
            return HatchPitch;
        }

        public override short GetHatchWidth() {
            return HatchWidth;
        }

        public override uint GetCGColor() {
            return CGColor;
        }

        public override void SetPenColor(short penColor) {
            PenColor = penColor;
        }

        public override void SetPenWidth(short penWidth) {
            PenWidth = penWidth;
        }

        public override void SetPenPattern(short penPattern) {
            PenPattern = penPattern;
        }

        public override void SetHatchStyle(short hatchStyle) {
            HatchStyle = hatchStyle;
        }

        public override void SetHatchPitch(float hatchPitch) {
            HatchPitch = hatchPitch;
        }

        public override void SetHatchWidth(short hatchWidth) {
            HatchWidth = hatchWidth;
        }

        public override void SetCGColor(uint cgColor) {
            CGColor = cgColor;
        }
        #endregion

        /// <summary>
        /// Small lenses report true: for example, radius 5 with depth 0.05 does, and radius 5 with
        /// depth 1 does not.
        /// </summary>
        public override bool IsIfcSurfaceModelShape() {
            if (this.Shape.Radius < 0.1 || this.Depth < 0.1) {
                return true;
            }
            return false;
        }

        public override Math.Point GetBasePoint() {
            return this.Shape.Center;
        }

        /// <summary>
        /// Compares geometry only: the base circle and the depth must each be within epsilon. Pen,
        /// hatch and colour fields are ignored, and a primitive that is not a Lens never matches.
        /// </summary>
        public override bool IsNear(Primitive primitive, double epsilon) {
            Lens targetObj = primitive as Lens;
            if (targetObj == null) { return false; }
            if (!Shape.IsNear(targetObj.Shape, epsilon)) { return false; }
            if (!Calc.IsNearValue(Depth, targetObj.Depth, epsilon)) { return false; }
            return true;
        }
    }
}
