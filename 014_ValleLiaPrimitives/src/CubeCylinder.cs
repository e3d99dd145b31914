/*
 * Models a solid whose lower face is a rectangle and whose upper face is a circle raised and
 * shifted from it, and turns that one shape into line drawings, hatching, fills, hidden-line
 * meshes, shading triangles, exploded 2D primitives, snap points and editable parameters. Only the
 * rectangle is stored; ShapeOfUpper rebuilds the circle on every read from the rectangle's axes
 * plus the two offsets, RadiusOfUpper and Depth, so anything that moves or turns ShapeOfLower
 * carries the circle with it. Line output goes through AddDrawItemTo, which uses a direct
 * calculation when the rectangle stands vertical and otherwise uses a side-face mesh from
 * CreateMeshSideFace. That mesh is passed by ref so the hatch and paint steps that follow can
 * reuse it instead of building it again. Read/Write and GetParameter/SetParameter use matching key
 * names built from a caller-supplied prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Shading;
using ValleLia.Forms.Controls;

namespace ValleLia.Primitives
{
    /// <summary>
    /// Serializable so the primitive can go through .NET serialization along with its public
    /// fields; its own keyed persistence is Read and Write below.
    /// </summary>
    [Serializable]
    public class CubeCylinder : Primitive
    {
        #region メンバー変数

        /// <summary>
        /// Pen index used for every outline, hatch and fill colour; Read also looks it up in
        /// Application.Colors to fill CGColor when the stored data has no CGColor entry.
        /// </summary>
        public short PenColor = 7;
        public short PenWidth = 1;
        public short PenPattern = 1;
        /// <summary>
        /// Zero means no hatching: every hatch path below checks HatchStyle != 0 before asking
        /// Application.HatchStyles for a style.
        /// </summary>
        public short HatchStyle = 0;
        /// <summary>
        /// Passed with HatchStyle to Application.HatchStyles.GetHatchStyle to pick the concrete
        /// pattern spacing.
        /// </summary>
        public float HatchPitch = 0;
        /// <summary>
        /// Fed through GetDrawingHatchPenWidth to get the pen width of hatch lines; outline pens
        /// use PenWidth instead.
        /// </summary>
        public short HatchWidth = 0;
        /// <summary>
        /// Packed colour used only by shading; Read fills it from the ARGB of the PenColor palette
        /// entry when the key is absent.
        /// </summary>
        public uint CGColor = 0;
        /// <summary>
        /// When true the rectangle's outline goes to the hide item instead of the show item, and
        /// the rectangle is left out of hatching, painting, shading and the visible edges of the
        /// meshes.
        /// </summary>
        public bool HideShapeOfLower = false;
        /// <summary>
        /// Same role as HideShapeOfLower for the circle; Write stores the two flags as bits 1 and 2
        /// of one byte.
        /// </summary>
        public bool HideShapeOfUpper = false;
        /// <summary>
        /// Base rectangle: its Center, Normal, Vector, Width and Height anchor the whole solid, and
        /// Move, Rotate and Reverse change only this field.
        /// </summary>
        public Math.Rectangle ShapeOfLower = new Math.Rectangle();
        /// <summary>
        /// Shift of the circle's centre along the rectangle's Vector, in the same length units as
        /// Width; Scale multiplies it.
        /// </summary>
        public double OffsetOfXVector = 0;
        /// <summary>
        /// Shift of the circle's centre along the rectangle's YVector; Scale multiplies it.
        /// </summary>
        public double OffsetOfYVector = 0;
        /// <summary>
        /// Circle radius; IsIfcSurfaceModelShape treats values under 0.1 as a thin shape.
        /// </summary>
        public double RadiusOfUpper = 0;
        /// <summary>
        /// Height of the circle above the rectangle, measured along the rectangle's Normal; a
        /// negative value places the circle on the opposite side.
        /// </summary>
        public double Depth = 0;


        #endregion
        


        #region 複合プロパティ

        /// <summary>３次元扱い？(Is2D) </summary>
        public override bool Is2D
        {
            // Always false, so callers treat this primitive as a 3D solid.
            get { return false; }
        }

        /// <summary>上面の円(ShapeOfUpper) </summary>
        public Math.Circle ShapeOfUpper
        {
            // A fresh circle is built on each read, so changing the returned circle does not
            // change this primitive; change the offsets, RadiusOfUpper or Depth instead.
            get 
            {
                Math.Point p;
                Math.Circle shapeOfUpper = new Math.Circle();
                // The circle copies the rectangle's Normal and Vector, so its YVector and angles
                // line up with the rectangle's and the offsets below are taken in the rectangle's
                // own axes.
                shapeOfUpper.Normal = ShapeOfLower.Normal;
                shapeOfUpper.Vector = ShapeOfLower.Vector;
                shapeOfUpper.Center = ShapeOfLower.Center;
                // Worked example: lower Center (0,0,0), Vector (1,0,0), Normal (0,0,1), with
                // YVector coming out as (0,1,0); OffsetOfXVector 2, OffsetOfYVector 3, Depth 5 put
                // the centre at (2,3,5).
                p = shapeOfUpper.Vector * OffsetOfXVector;
                shapeOfUpper.Center += p;
                p = shapeOfUpper.YVector * OffsetOfYVector;
                shapeOfUpper.Center += p;
                p = shapeOfUpper.Normal * Depth;
                shapeOfUpper.Center += p;
                shapeOfUpper.Radius = RadiusOfUpper;
                return shapeOfUpper;
            }
        }
        #endregion



        #region IAddDrawItem
        /// <summary>
        /// Picks how outlines are made. When the rectangle's Normal has a near-zero Z and either
        /// its Vector or YVector passes IsNearXY, a direction code 0 to 3 goes to
        /// AddDrawItemToByCalc: 0 or 2 by the sign of Vector.Z, 1 or 3 by the sign of YVector.Z.
        /// Every other orientation goes to AddDrawItemToByMesh, which may fill sideFaceMesh for the
        /// caller to reuse.
        /// </summary>
        void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem,
            Math.Rectangle shapeOfLower, Math.Circle shapeOfUpper, bool simple, ref Math.Mesh sideFaceMesh)
        {
            // A near-zero Normal.Z means the rectangle's plane is vertical in the current
            // coordinates.
            if (Calc.IsNearZero(shapeOfLower.Normal.Z))
            {
                if (shapeOfLower.Vector.IsNearXY())
                {
                    if (shapeOfLower.Vector.Z < 0)
                    {
                        AddDrawItemToByCalc(showItem, hideItem, shapeOfLower, shapeOfUpper, 2, simple);
                        return;
                    }
                    AddDrawItemToByCalc(showItem, hideItem, shapeOfLower, shapeOfUpper, 0, simple);
                    return;
                }
                // Reached only when Vector failed IsNearXY; YVector is tried next before falling
                // back to the mesh.
                Math.Point yVector = shapeOfLower.YVector;
                if (yVector.IsNearXY())
                {
                    if (yVector.Z < 0)
                    {
                        AddDrawItemToByCalc(showItem, hideItem, shapeOfLower, shapeOfUpper, 3, simple);
                        return;
                    }
                    AddDrawItemToByCalc(showItem, hideItem, shapeOfLower, shapeOfUpper, 1, simple);
                    return;
                }
            }
            // Also reached when Normal.Z is near zero but neither axis passed IsNearXY.
            AddDrawItemToByMesh(showItem, hideItem, shapeOfLower, shapeOfUpper, ref sideFaceMesh);
        }

        #region AddDrawItemToByCalc
        /// <summary>
        /// Draws the vertical case from a few computed points. For codes 0 and 2 it uses the
        /// rectangle's extent along YVector and the circle's diameter along YVector; for 1 and 3 it
        /// uses Vector. Simple mode draws the circle as a straight diameter. Otherwise it draws a
        /// 180° arc and moves the lower line and the apex point half a side or one radius toward
        /// the side named by the code. The slanted side lines always go to showItem only.
        /// </summary>
        void AddDrawItemToByCalc(IAddDrawItem showItem, IAddDrawItem hideItem,
            Math.Rectangle shapeOfLower, Math.Circle shapeOfUpper, int direction, bool simple)
        {
            Math.Point yVector = shapeOfLower.YVector;
            Math.Point startPoint;
            Math.Point nextPoint;
            Math.Point upperStartPoint;
            Math.Point upperNextPoint;
            Math.Point center;
            double Radius;
            switch (direction)
            {
                case 0:
                case 2:
                {
                    // Example: Height 4 makes p = yVector*2, so the lower segment runs from
                    // Center+2·yVector to Center−2·yVector; with radius 1.5 the upper segment
                    // spans ±1.5·yVector around the circle's centre.
                    Math.Point p = yVector * (shapeOfLower.Height * 0.5);
                    startPoint = shapeOfLower.Center + p;
                    nextPoint = shapeOfLower.Center - p;
                    Radius = shapeOfUpper.Radius;
                    p = yVector * Radius;
                    upperStartPoint = shapeOfUpper.Center + p;
                    upperNextPoint = shapeOfUpper.Center - p;
                    // Starts at the circle's centre; the full-detail branch below may shift it
                    // outward by one radius to give the apex of the side lines.
                    center = shapeOfUpper.Center;
                    break;
                }

                default:
                {
                    Math.Point p = shapeOfLower.Vector * (shapeOfLower.Width * 0.5);
                    startPoint = shapeOfLower.Center + p;
                    nextPoint = shapeOfLower.Center - p;
                    Radius = shapeOfUpper.Radius;
                    p = shapeOfLower.Vector * Radius;
                    upperStartPoint = shapeOfUpper.Center + p;
                    upperNextPoint = shapeOfUpper.Center - p;
                    center = shapeOfUpper.Center;
                    break;
                }
            }

            // Simple mode shows the circle as a straight line through its centre, its diameter
            // along the chosen axis.
            if (simple)
            {
                if (!HideShapeOfUpper)
                {
                    // A null item is skipped, so a caller may pass only one of the two targets.
                    if (showItem != null) showItem.AddLine(upperStartPoint, upperNextPoint);
                }
                else
                {
                    if (hideItem != null) hideItem.AddLine(upperStartPoint, upperNextPoint);
                }
            }
            else
            {
                // Full mode uses a half circle built in the circle's own plane and axes;
                // StartAngle below picks which half.
                Math.Arc arc = new Math.Arc();
                arc.Center = shapeOfUpper.Center;
                arc.Normal = shapeOfUpper.Normal;
                arc.Vector = shapeOfUpper.Vector;
                arc.Radius = Radius;
                arc.SweepAngle = 180;
                Math.Point offset;
                // Code 0 starts the arc at 270°, pushes the lower segment out by half the Width
                // along +Vector and moves the apex point one radius the same way.
                if (direction == 0)
                {
                    arc.StartAngle = 270;
                    offset = shapeOfLower.Vector * (shapeOfLower.Width * 0.5);
                    startPoint += offset;
                    nextPoint += offset;
                    offset = shapeOfLower.Vector * Radius;
                    center += offset;
                }
                else if (direction == 2)
                {
                    // Code 2 is the mirror of code 0: start 90°, with both shifts along −Vector.
                    arc.StartAngle = 90;
                    offset = shapeOfLower.Vector * (shapeOfLower.Width * 0.5);
                    startPoint -= offset;
                    nextPoint -= offset;
                    offset = shapeOfLower.Vector * Radius;
                    center -= offset;
                }
                else if (direction == 1)
                {
                    // Code 1 starts at 0° and shifts by half the Height and one radius along
                    // +YVector.
                    arc.StartAngle = 0;
                    offset = yVector * (shapeOfLower.Height * 0.5);
                    startPoint += offset;
                    nextPoint += offset;
                    offset = yVector * Radius;
                    center += offset;
                }
                else
                {
                    // Code 3 (the only value left) starts at 180° and shifts along −YVector.
                    arc.StartAngle = 180;
                    offset = yVector * (shapeOfLower.Height * 0.5);
                    startPoint -= offset;
                    nextPoint -= offset;
                    offset = yVector * Radius;
                    center -= offset;
                }

                if (!HideShapeOfUpper)
                {
                    if (showItem != null) showItem.AddArc(arc);
                }
                else
                {
                    if (hideItem != null) showItem.AddArc(arc);
                }
            }

            // The lower segment follows HideShapeOfLower the same way the upper shape follows
            // HideShapeOfUpper.
            if (!HideShapeOfLower)
            {
                if (showItem != null) showItem.AddLine(startPoint, nextPoint);
            }
            else
            {
                if (hideItem != null) hideItem.AddLine(startPoint, nextPoint);
            }

            // Four side lines: both lower endpoints to the matching upper endpoints, and both to
            // the apex point. They are drawn whatever the hide flags, but only into showItem.
            if (showItem != null)
            {
                showItem.AddLine(startPoint, upperStartPoint);
                showItem.AddLine(nextPoint, upperNextPoint);
                showItem.AddLine(startPoint, center);
                showItem.AddLine(nextPoint, center);
            }
        }
        #endregion
        #region AddDrawItemToByMesh
        /// <summary>
        /// Builds sideFaceMesh only when the caller passes null, so a mesh made here is handed back
        /// through ref and reused by the later hatch and paint steps. The mesh's GetDrawLine splits
        /// its edges into shown and hidden polylines; a list stays null when its item is null.
        /// </summary>
        void AddDrawItemToByMesh(IAddDrawItem showItem, IAddDrawItem hideItem,
            Math.Rectangle shapeOfLower, Math.Circle shapeOfUpper, ref Math.Mesh sideFaceMesh)
        {
            if (sideFaceMesh == null) sideFaceMesh = CreateMeshSideFace(shapeOfLower, shapeOfUpper, HideShapeOfLower, HideShapeOfUpper);
            List<PointFArray> showLines = null;
            List<PointFArray> hideLines = null;
            if (showItem != null) showLines = new List<PointFArray>();
            if (hideItem != null) hideLines = new List<PointFArray>();
            sideFaceMesh.GetDrawLine(showLines, hideLines);
            if (showItem != null)
            {
                showItem.AddPolyline(showLines);
                // The circle is outlined on top only when it faces up (Normal.Z at least 0.001);
                // otherwise its rim comes only from the mesh edges, whose flags carry the same
                // test.
                if (!HideShapeOfUpper && shapeOfLower.Normal.Z >= 0.001)
                {
                    showItem.AddCircle(shapeOfUpper);
                }
            }
            if (hideItem != null)
            {
                hideItem.AddPolyline(hideLines);
                // Hidden faces are outlined whole in the hide item, in addition to any hidden mesh
                // edges.
                if (HideShapeOfLower) hideItem.AddRectangle(shapeOfLower);
                if (HideShapeOfUpper) hideItem.AddCircle(shapeOfUpper);
            }
        }
        #endregion

        #endregion



        #region CreateMesh

        /// <summary>
        /// Builds a mesh from the stored shape with no gap, using the caller's division setting for
        /// the circle.
        /// </summary>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            Math.Circle upper = ShapeOfUpper;
            return CreateMesh(divideSetting, ShapeOfLower, upper, HideShapeOfLower, HideShapeOfUpper, 0);
        }

        /// <summary>
        /// Builds a closed mesh of the solid. With gap 0 the vertex layout is 0–3 rectangle
        /// corners, 4 to n+3 the n circle points, then the circle's centre at n+4. With a gap, the
        /// rectangle grows by 2·gap per side length and the radius by gap, that first set is added,
        /// then a second set follows: corners pushed back by gap along −Normal, circle points
        /// pushed out along +Normal, and the pushed centre last. Faces follow: bottom, top fan, the
        /// bands joining the two sets in the gap case, then the slanted side faces.
        /// </summary>
        public static Math.Mesh CreateMesh(DivideSetting divideSetting,
            Math.Rectangle shapeOfLower, Math.Circle shapeOfUpper, bool hideShapeOfLower, bool hideShapeOfUpper, double gap)
        {
            if (gap != 0)
            {
                // Example: gap 0.5 adds 1 to both Width and Height and 0.5 to the radius, so the
                // rectangle grows 0.5 past each edge.
                double g2 = gap * 2;
                shapeOfLower.Width = shapeOfLower.Width + g2;
                shapeOfLower.Height = shapeOfLower.Height + g2;
                shapeOfUpper.Radius = shapeOfUpper.Radius + gap;
            }

            Math.Mesh mesh = new Math.Mesh();
            mesh.AddVertex((PointF)shapeOfLower.get_Edge(0));
            mesh.AddVertex((PointF)shapeOfLower.get_Edge(1));
            mesh.AddVertex((PointF)shapeOfLower.get_Edge(2));
            mesh.AddVertex((PointF)shapeOfLower.get_Edge(3));

            PointArray upperEdgePoints = shapeOfUpper.Divide(divideSetting);
            for (int i = 0; i < upperEdgePoints.Count; i++)
            {
                mesh.AddVertex((PointF)upperEdgePoints[i]);
            }
            // Zero when there is no gap. Otherwise it is set to n+4, the index where the
            // pushed-back copy starts; all bottom and top indices below are offset by it.
            int upperEdgePointsCount = 0;
            if (gap != 0)
            {
                // Example with n = 16: the first set uses 0–19, pushed corners 20–23, pushed
                // circle points 24–39, pushed centre 40.
                upperEdgePointsCount = mesh.Vertexs.Count;
                Math.Point zOffset = shapeOfLower.Normal * gap;
                mesh.AddVertex((PointF)(shapeOfLower.get_Edge(0) - zOffset));
                mesh.AddVertex((PointF)(shapeOfLower.get_Edge(1) - zOffset));
                mesh.AddVertex((PointF)(shapeOfLower.get_Edge(2) - zOffset));
                mesh.AddVertex((PointF)(shapeOfLower.get_Edge(3) - zOffset));
                // Divides the circle again with the same setting, so the pushed copy has as many
                // points as the first set.
                upperEdgePoints = shapeOfUpper.Divide(divideSetting);
                for (int i = 0; i < upperEdgePoints.Count; i++)
                {
                    mesh.AddVertex((PointF)(upperEdgePoints[i] + zOffset));
                }
                mesh.AddVertex((PointF)(shapeOfUpper.Center + zOffset));
            }
            else
            {
                mesh.AddVertex((PointF)shapeOfUpper.Center);
            }

            // Edge flag value 1 when the rectangle is shown and 0 when it is hidden, applied to
            // all four bottom edges.
            Math.Mesh.FaceEdgeFlags hidePenLower = (Math.Mesh.FaceEdgeFlags)(!hideShapeOfLower ? 1 : 0);
            short centerLowerIndex = (short)upperEdgePointsCount;
            int centerLowerIndexPlus1 = upperEdgePointsCount + 1;
            int centerLowerIndexPlus2 = upperEdgePointsCount + 2;
            int centerLowerIndexPlus3 = upperEdgePointsCount + 3;
            // Bottom face from the four corners of the last corner set added, listed 3,2,1,0,
            // which is opposite to the corner order the side faces use.
            mesh.AddFace((short)centerLowerIndexPlus3, (short)centerLowerIndexPlus2, (short)centerLowerIndexPlus1, centerLowerIndex, hidePenLower, hidePenLower, hidePenLower, hidePenLower);

            Math.Mesh.FaceEdgeFlags hidePenUpper = (Math.Mesh.FaceEdgeFlags)(!hideShapeOfUpper ? 1 : 0);
            // The centre is always the last vertex added, in both the gap and no-gap layouts.
            short centerUpperIndex = (short)(mesh.Vertexs.Count - 1);
            if (upperEdgePoints.Count > 0)
            {
                // Top fan: each face joins the centre to three consecutive rim points, i−1, i and
                // i+1, stepping by two, and wraps to the first rim point. Example, gap 0 and n =
                // 16: i = 5,7,…,19 gives (20,4,5,6), (20,6,7,8) … (20,18,19,4), eight faces. The
                // centre edges get flag 0, so only rim edges are drawable.
                int fanStartIndex = upperEdgePointsCount + 5;
                for (int i = fanStartIndex; i - fanStartIndex < upperEdgePoints.Count; i += 2)
                {
                    short prevIndex = (short)(i - 1);
                    short currentIndex;
                    // Tests whether i is still a rim point of this set; past the end the index
                    // wraps to the set's first rim point, upperEdgePointsCount+4.
                    if (i + (-4 - upperEdgePointsCount) < upperEdgePoints.Count)
                    {
                        currentIndex = (short)i;
                    }
                    else
                    {
                        currentIndex = (short)(upperEdgePointsCount + 4);
                    }
                    short nextIndex;
                    if (i + (-3 - upperEdgePointsCount) < upperEdgePoints.Count)
                    {
                        nextIndex = (short)(i + 1);
                    }
                    else
                    {
                        nextIndex = (short)(upperEdgePointsCount + 4);
                    }
                    mesh.AddFace(centerUpperIndex, prevIndex, currentIndex, nextIndex, 0, hidePenUpper, hidePenUpper, 0);
                }
            }

            // Gap case only: four faces join each original rectangle edge to the matching
            // pushed-back edge, and the loop below joins each original circle segment to its
            // pushed-out copy.
            if (upperEdgePointsCount != 0)
            {
                mesh.AddFace(0, centerLowerIndex, (short)centerLowerIndexPlus1, 1);
                mesh.AddFace(1, (short)centerLowerIndexPlus1, (short)centerLowerIndexPlus2, 2);
                mesh.AddFace(2, (short)centerLowerIndexPlus2, (short)centerLowerIndexPlus3, 3);
                mesh.AddFace(3, (short)centerLowerIndexPlus3, centerLowerIndex, 0);

                if (upperEdgePoints.Count > 0)
                {
                    for (int i = 1; i < upperEdgePoints.Count + 1; i++)
                    {
                        int edgeIndex;
                        if (i >= upperEdgePoints.Count)
                        {
                            edgeIndex = 0;
                        }
                        else
                        {
                            edgeIndex = i;
                        }
                        // Index of the pushed-out rim point matching original point i+3: pushed
                        // rim points start at upperEdgePointsCount+4, so i = 1 maps to that first
                        // pushed point.
                        int offsetIndex = (i + upperEdgePointsCount + 3);
                        mesh.AddFace((short)offsetIndex, (short)(i + 3), (short)(edgeIndex + 4), (short)(edgeIndex + upperEdgePointsCount + 4));
                    }
                }
            }

            // div1 is the number of circle points per quarter. Each side triangle joins one
            // rectangle edge to the circle point one quarter further on. Example n = 16: corners
            // 0-1 meet point index 8, 1-2 meet 12, 2-3 meet 16, 3-0 meet 4. Repeating the first
            // vertex as the fourth turns a four-index face into a triangle.
            int div1 = upperEdgePoints.Count / 4;
            mesh.AddFace((short)0, (short)1, (short)(div1 + 4), (short)0);
            mesh.AddFace((short)1, (short)2, (short)((div1 + 2) * 2), (short)1);
            mesh.AddFace((short)2, (short)3, (short)(div1 * 3 + 4), (short)2);
            mesh.AddFace((short)3, (short)0, (short)4, (short)3);
            // Fan triangles between consecutive circle points and one rectangle corner, (i+1)+4,
            // i+4, corner i/div1, wrapping after the last point. Example n = 16, i = 5: (10, 9, 1,
            // 10). Divide must return at least four points here; with one to three, div1 is 0 and
            // i % div1 throws DivideByZeroException.
            for (int i = 0; i < upperEdgePoints.Count; i++)
            {
                int nextPosition = i + 4 - 3;
                int nextIndex;
                if (nextPosition >= upperEdgePoints.Count)
                {
                    nextIndex = 0;
                }
                else
                {
                    nextIndex = nextPosition;
                }
                // All three branches below add the same face, so position does not change the
                // result.
                int position = i % div1;
                if (position == 0)
                {
                    int faceVertex = nextIndex + 4;
                    mesh.AddFace((short)faceVertex, (short)(i + 4), (short)(i / div1), (short)faceVertex);
                }
                else if (position == div1 - 1)
                {
                    int faceVertex = nextIndex + 4;
                    mesh.AddFace((short)faceVertex, (short)(i + 4), (short)(i / div1), (short)faceVertex);
                }
                else
                {
                    int faceVertex = nextIndex + 4;
                    mesh.AddFace((short)faceVertex, (short)(i + 4), (short)(i / div1), (short)faceVertex);
                }
            }
            return mesh;
        }


        /// <summary>
        /// Side surface only, with no bottom, top or centre: 0–3 rectangle corners, then the circle
        /// points from Divide() with its default setting. The faces are the four triangles on the
        /// rectangle edges plus the fan triangles to the corners. The edge flags decide which mesh
        /// edges show as lines: the rectangle edges show only when the lower face is not hidden,
        /// and the circle segments only when the upper face is not hidden.
        /// </summary>
        public static Math.Mesh CreateMeshSideFace(
            Math.Rectangle shapeOfLower, Math.Circle shapeOfUpper, bool hideShapeOfLower, bool hideShapeOfUpper)
        {
            Math.Mesh mesh = new Math.Mesh();
            mesh.AddVertex((PointF)shapeOfLower.get_Edge(0));
            mesh.AddVertex((PointF)shapeOfLower.get_Edge(1));
            mesh.AddVertex((PointF)shapeOfLower.get_Edge(2));
            mesh.AddVertex((PointF)shapeOfLower.get_Edge(3));

            PointArray upperEdgePoints = shapeOfUpper.Divide();
            for (int i = 0; i < upperEdgePoints.Count; i++)
            {
                mesh.AddVertex((PointF)upperEdgePoints[i]);
            }

            Math.Mesh.FaceEdgeFlags hidePenLower = (Math.Mesh.FaceEdgeFlags)0;
            Math.Mesh.FaceEdgeFlags hidePenUpper = (Math.Mesh.FaceEdgeFlags)0;
            // A shown lower face whose Normal points down (Z at most −0.001) gets FirstNext on its
            // edges; any other shown orientation gets flag 1; a hidden one keeps 0.
            if (!hideShapeOfLower)
            {
                if (shapeOfLower.Normal.Z <= -0.001)
                {
                    hidePenLower = Math.Mesh.FaceEdgeFlags.FirstNext;
                }
                else
                {
                    hidePenLower = (Math.Mesh.FaceEdgeFlags)1UL;
                }
            }

            if (!hideShapeOfUpper)
            {
                // The upper rim gets Third when the rectangle Normal points up (Z at least 0.001),
                // otherwise flag 1; a hidden upper face keeps 0.
                if (shapeOfLower.Normal.Z >= 0.001)
                {
                    hidePenUpper = Math.Mesh.FaceEdgeFlags.Third;
                }
                else
                {
                    hidePenUpper = (Math.Mesh.FaceEdgeFlags)1UL;
                }
            }

            int div1 = upperEdgePoints.Count / 4;
            // For each side triangle, the first edge (the rectangle edge) uses the lower flag, the
            // two slanted edges to the circle use flag 1, and the closing edge, which repeats the
            // first vertex, uses 0.
            mesh.AddFace((short)0, (short)1, (short)(div1 + 4), (short)0, hidePenLower, (Math.Mesh.FaceEdgeFlags)1UL, (Math.Mesh.FaceEdgeFlags)1UL, (Math.Mesh.FaceEdgeFlags)0);
            mesh.AddFace((short)1, (short)2, (short)((div1 + 2) * 2), (short)1, hidePenLower, (Math.Mesh.FaceEdgeFlags)1UL, (Math.Mesh.FaceEdgeFlags)1UL, (Math.Mesh.FaceEdgeFlags)0);
            mesh.AddFace((short)2, (short)3, (short)(div1 * 3 + 4), (short)2, hidePenLower, (Math.Mesh.FaceEdgeFlags)1UL, (Math.Mesh.FaceEdgeFlags)1UL, (Math.Mesh.FaceEdgeFlags)0);
            mesh.AddFace((short)3, (short)0, (short)4, (short)3, hidePenLower, (Math.Mesh.FaceEdgeFlags)1UL, (Math.Mesh.FaceEdgeFlags)1UL, (Math.Mesh.FaceEdgeFlags)0);

            // Triangle i joins circle point i−1 (index i+3) and point i, wrapping to point 0, with
            // corner (i−1)/div1. Example n = 16, i = 16: (4, 19, 3, 4). Only the rim segment
            // carries hidePenUpper.
            for (int i = 1; i < upperEdgePoints.Count + 1; i++)
            {
                int edgeIndex;
                if (i >= upperEdgePoints.Count)
                {
                    edgeIndex = 0;
                }
                else
                {
                    edgeIndex = i;
                }
                int vertexIndex = edgeIndex + 4;
                mesh.AddFace((short)vertexIndex, (short)(i + 3), (short)((i - 1) / div1), (short)vertexIndex, hidePenUpper,
                            (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)0);
            }
            return mesh;
        }
        #endregion



        #region シリアライズ


        /// <summary>
        /// Builds an empty instance and lets Copy fill both the base state and the shape fields.
        /// </summary>
        public override Primitive Clone()
        {
            CubeCylinder clone = new CubeCylinder();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// Base fields are always copied first. The shape fields are copied only when the source is
        /// also a CubeCylinder; any other Primitive leaves them unchanged.
        /// </summary>
        public override void Copy(Primitive sourcePrimitive)
        {
            base.Copy(sourcePrimitive);
            CubeCylinder source = sourcePrimitive as CubeCylinder;
            if (source == null) return;
            this.PenColor = source.PenColor;
            this.PenWidth = source.PenWidth;
            this.PenPattern = source.PenPattern;
            this.HatchStyle = source.HatchStyle;
            this.HatchPitch = source.HatchPitch;
            this.HatchWidth = source.HatchWidth;
            this.CGColor = source.CGColor;
            this.HideShapeOfLower = source.HideShapeOfLower;
            this.HideShapeOfUpper = source.HideShapeOfUpper;
            this.ShapeOfLower = source.ShapeOfLower;
            this.RadiusOfUpper = source.RadiusOfUpper;
            this.OffsetOfXVector = source.OffsetOfXVector;
            this.OffsetOfYVector = source.OffsetOfYVector;
            this.Depth = source.Depth;
        }


        /// <summary>
        /// Reads the base data and then each field under key plus a fixed suffix, passing fields by
        /// ref. The keys must match Write, GetParameter and SetParameter character for character.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);

            // Starts at 0, which decodes below as both faces shown.
            byte hideShapeBits = 0;
            reader.ReadInt16(key + "PenColor", ref PenColor);
            reader.ReadInt16(key + "PenWidth", ref PenWidth);
            reader.ReadInt16(key + "PenPattern", ref PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
            // The bool result detects an absent CGColor entry. The colour is then taken as ARGB
            // from the PenColor palette entry, or 0 when IsEnableIndex rejects that index.
            if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
            {
                short penColor = PenColor;
                if (Application.Colors.IsEnableIndex((int)penColor))
                {
                    int colorIndex = (int)PenColor;
                    CGColor = (uint)Application.Colors[colorIndex].Color.ToArgb();
                }
                else
                {
                    CGColor = 0U;
                }
            }
            reader.ReadByte(key + "HideShapeBits", ref hideShapeBits);
            reader.ReadVector(key + "Normal", ref ShapeOfLower.Normal);
            reader.ReadVector(key + "Vector", ref ShapeOfLower.Vector);
            reader.ReadPoint(key + "Center", ref ShapeOfLower.Center);
            reader.ReadDouble(key + "Width", ref ShapeOfLower.Width);
            reader.ReadDouble(key + "Height", ref ShapeOfLower.Height);
            reader.ReadDouble(key + "OffsetOfXVector", ref OffsetOfXVector);
            reader.ReadDouble(key + "OffsetOfYVector", ref OffsetOfYVector);

            reader.ReadDouble(key + "RadiusOfUpper", ref RadiusOfUpper);
            reader.ReadDouble(key + "Depth", ref Depth);
            // Bit 1 is the lower flag and bit 2 the upper flag. Example: 3 hides both, 2 hides
            // only the circle.
            bool hideLower = (hideShapeBits & 1) != 0;
            HideShapeOfLower = hideLower;
            bool hideUpper = (byte)((hideShapeBits & 2) >> 1) != 0;
            HideShapeOfUpper = hideUpper;
        }

        /// <summary>
        /// Writes the same keys, in the same order, that Read reads, after the base data. The two
        /// hide flags are packed into one byte.
        /// </summary>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);

            byte hideShapeBits = 0;
            byte lowerBits;
            // lowerBits becomes 0 or 1; bit 2 is then set for the upper flag. Example: lower
            // shown, upper hidden gives 2.
            if (!HideShapeOfLower)
            {
                lowerBits = hideShapeBits;
            }
            else
            {
                lowerBits = 1;
            }
            hideShapeBits = lowerBits;
            if (HideShapeOfUpper)
            {
                hideShapeBits = (byte)(hideShapeBits | 2U);
            }
            writer.WriteInt16(key + "PenColor", PenColor);
            writer.WriteInt16(key + "PenWidth", PenWidth);
            writer.WriteInt16(key + "PenPattern", PenPattern);
            writer.WriteInt16(key + "HatchStyle", HatchStyle);
            writer.WriteSingle(key + "HatchPitch", HatchPitch);
            writer.WriteInt16(key + "HatchWidth", HatchWidth);
            writer.WriteUInt32(key + "CGColor", CGColor);
            writer.WriteByte(key + "HideShapeBits", hideShapeBits);
            writer.WriteVector(key + "Normal", ShapeOfLower.Normal);
            writer.WriteVector(key + "Vector", ShapeOfLower.Vector);
            writer.WritePoint(key + "Center", ShapeOfLower.Center);
            double width = ShapeOfLower.Width;
            writer.WriteDouble(key + "Width", width);
            double height = ShapeOfLower.Height;
            writer.WriteDouble(key + "Height", height);
            double offsetOfXVector = OffsetOfXVector;
            writer.WriteDouble(key + "OffsetOfXVector", offsetOfXVector);
            double offsetOfYVector = OffsetOfYVector;
            writer.WriteDouble(key + "OffsetOfYVector", offsetOfYVector);

            double radiusOfUpper = RadiusOfUpper;
            writer.WriteDouble(key + "RadiusOfUpper", radiusOfUpper);
            double depth = Depth;
            writer.WriteDouble(key + "Depth", depth);
        }
        #endregion


        #region AddItodrawingEntity

        /// <summary>
        /// Draws into a DrawEntity. It makes local copies of both faces, moves them into the
        /// surface's coordinates, and builds a shown pen item and a hidden pen item as the flags
        /// allow. It fills them in simple mode, then adds hatching and painting. sideFaceMesh is
        /// shared across these steps: the mesh path fills it while drawing lines, and in the
        /// vertical case it stays null until hatch or paint builds it.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            GdiItem hideGdiItem = null;
            GdiItem showGdiItem = null;
            GdiItem hatchGdiItem = null;
            Math.Mesh sideFaceMesh = null;
            Math.Rectangle rectangle = ShapeOfLower;
            Math.Circle circle = ShapeOfUpper;
            if (drawingSurface != null)
            {
                // Matrix first, then scale; the faces are processed in this transformed form, so
                // the Normal.Z tests below are taken in view coordinates.
                rectangle *= drawingSurface.TransformMatrix;
                rectangle *= drawingSurface.TransformScale;
                circle *= drawingSurface.TransformMatrix;
                circle *= drawingSurface.TransformScale;
            }
            sideFaceMesh = null;
            showGdiItem = null;
            hideGdiItem = null;
            if (!NoneShowPart)
            {
                // The shown item is made while hidden-line processing has not finished, or when
                // this primitive is exempt from it, or when the whole part is drawn as hidden.
                if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
                {
                    showGdiItem = new GdiItem();
                    showGdiItem.Hide = HideShowPart;
                    showGdiItem.PenColor = PenColor;
                    showGdiItem.PenWidth = PenWidth;
                    showGdiItem.PenPattern = PenPattern;
                }
            }
            if (!NoneHidePart)
            {
                // A hidden pen item is made whenever NoneHidePart is false, whatever the
                // hidden-line state.
                hideGdiItem = new GdiItem();
                hideGdiItem.Hide = true;
                hideGdiItem.PenColor = PenColor;
                hideGdiItem.PenWidth = PenWidth;
                hideGdiItem.PenPattern = PenPattern;
            }
            if (showGdiItem != null || hideGdiItem != null)
            {
                // Simple mode, so a vertical shape draws its circle as a straight diameter rather
                // than an arc.
                AddDrawItemTo(showGdiItem, hideGdiItem, rectangle, circle, true, ref sideFaceMesh);
                if (showGdiItem != null)
                {
                    drawEntity.AddGdiItem(showGdiItem);
                }
                if (hideGdiItem != null)
                {
                    drawEntity.AddGdiItem(hideGdiItem);
                }
            }
            // Same show conditions as the outline, plus a non-zero HatchStyle; nothing is added
            // when no hatch style is found for the style and pitch.
            if (!NoneShowPart && HatchStyle != 0 && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
            {
                float hatchPitch = HatchPitch;
                short hatchStyle = HatchStyle;
                HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                if (hatchStyle2 != null)
                {
                    hatchGdiItem = new GdiItem();
                    hatchGdiItem.Hide = HideShowPart;
                    hatchGdiItem.PenColor = PenColor;
                    hatchGdiItem.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
                    hatchGdiItem.PenPattern = 1;
                    // The rectangle is hatched only when it faces down and the circle only when it
                    // faces up; the side mesh is always hatched.
                    if (!HideShapeOfLower && rectangle.Normal.Z <= -0.001)
                    {
                        hatchGdiItem.AddHatch(rectangle, hatchStyle2);
                    }
                    if (!HideShapeOfUpper && circle.Normal.Z >= 0.001)
                    {
                        hatchGdiItem.AddHatch(circle, hatchStyle2);
                    }
                    if (sideFaceMesh == null)
                    {
                        sideFaceMesh = CreateMeshSideFace(rectangle, circle, HideShapeOfLower, HideShapeOfUpper);
                    }
                    hatchGdiItem.AddHatch(sideFaceMesh, hatchStyle2);
                    drawEntity.AddGdiItem(hatchGdiItem);
                }
            }
            // The fill uses the pen colour with the primitive's alpha and always-paint settings,
            // and the same facing rules and shared side mesh as the hatch.
            if (ShowPaint && !drawEntity.NonePaint)
            {
                FillItem fillItem = new FillItem();
                fillItem.PenColor = PenColor;
                fillItem.Alpha = AlphaPaint;
                fillItem.Always = AlwaysPaint;
                if (!HideShapeOfLower && rectangle.Normal.Z <= -0.001)
                {
                    fillItem.AddRectangle(rectangle);
                }
                if (!HideShapeOfUpper && circle.Normal.Z >= 0.001)
                {
                    fillItem.AddCircle(circle);
                }
                if (sideFaceMesh == null)
                {
                    sideFaceMesh = CreateMeshSideFace(rectangle, circle, HideShapeOfLower, HideShapeOfUpper);
                }
                fillItem.AddMesh(sideFaceMesh);
                drawEntity.AddFillItem(fillItem);
            }
        }
        #endregion

        #region AddItemToHiddenEntity

        /// <summary>
        /// Feeds the hidden-line engine. When this part takes part in hidden-line drawing and that
        /// pass has not finished, it adds full-detail outlines and optional hatch lines. It always
        /// builds a back-face-culled solid mesh and, depending on the HL_None flags, adds that mesh
        /// to several lists, plus a gap mesh when the entity's Gap is positive.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            HiddenEntityItem hiddenEntityItem = null;
            HiddenLine hiddenLine = null;

            Math.Mesh sideFaceMesh = null;
            Math.Rectangle rectangle = ShapeOfLower;
            Math.Circle circle = ShapeOfUpper;
            if (drawingSurface != null)
            {
                rectangle *= drawingSurface.TransformMatrix;
                rectangle *= drawingSurface.TransformScale;
                circle *= drawingSurface.TransformMatrix;
                circle *= drawingSurface.TransformScale;
            }
            #region HiddenLineItem作成
            hiddenEntityItem = new HiddenEntityItem();
            // True unless HL_NotHiddenInEntity is set.
            hiddenEntityItem.HiddenLineInEntity = (HL_NotHiddenInEntity ? false : true);
            hiddenEntityItem.Insulation = InsulationMesh;
            hiddenEntityItem.CrossLinePenColor = PenColor;
            hiddenEntityItem.CrossLinePenWidth = PenWidth;
            hiddenEntityItem.CrossLinePenPattern = PenPattern;
            if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine)
            {
                #region HiddenLine
                if (!hiddenEntity.FinishedHiddenLine)
                {
                    hiddenLine = new HiddenLine();
                    hiddenLine.PenColor = PenColor;
                    hiddenLine.PenWidth = PenWidth;
                    hiddenLine.PenPattern = PenPattern;
                    sideFaceMesh = null;
                    // Full-detail mode, so vertical shapes get a real half arc. With no hide item
                    // passed, any part routed to the hide item is dropped here.
                    AddDrawItemTo(hiddenLine, null, rectangle, circle, false, ref sideFaceMesh);
                    hiddenEntityItem.HiddenLines.Add(hiddenLine);
                    #region CreateHidenPenLine
                    short hatchStyle = HatchStyle;
                    if (hatchStyle != 0)
                    {
                        float hatchPitch = HatchPitch;
                        HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                        if (hatchStyle2 != null)
                        {
                            hiddenLine = new HiddenLine();
                            hiddenLine.PenColor = PenColor;
                            hiddenLine.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
                            hiddenLine.PenPattern = 1;
                            if (!HideShapeOfLower && rectangle.Normal.Z <= -0.001)
                            {
                                hiddenLine.AddHatch(rectangle, hatchStyle2);
                            }
                            if (!HideShapeOfUpper && circle.Normal.Z >= 0.001)
                            {
                                hiddenLine.AddHatch(circle, hatchStyle2);
                            }
                            // sideFaceMesh is still null when the vertical calculation path drew
                            // the outline, so it is built here for the hatch.
                            if (sideFaceMesh == null)
                            {
                                sideFaceMesh = CreateMeshSideFace(rectangle, circle, HideShapeOfLower, HideShapeOfUpper);
                            }
                            hiddenLine.AddHatch(sideFaceMesh, hatchStyle2);
                            hiddenEntityItem.HiddenLines.Add(hiddenLine);
                        }
                    }
                    #endregion
                }
                #endregion
            }
            #endregion

            #region 隠れ線データ
            // Built with the default division and no gap; DeleteBackFace then PurgeVertex leave
            // only the faces facing the viewer and the vertices they use.
            Math.Mesh hideMesh = CreateMesh(Calc.DefaultDivideSetting, rectangle, circle, HideShapeOfLower, HideShapeOfUpper, 0);
            hideMesh.DeleteBackFace();
            hideMesh.PurgeVertex();
            if (!HL_NoneHideMesh)
            {
                // The same mesh instance is added to every list chosen below rather than copied.
                hiddenEntityItem.HideMeshes.Add(hideMesh);
                if (!HL_NoneGapHideMesh)
                {
                    float gap = hiddenEntity.Gap;
                    if (gap > 0f)
                    {
                        // A second mesh enlarged by the entity's gap through CreateMesh's gap
                        // layout, culled the same way; it is made only when the gap is positive.
                        Math.Mesh gapHideMesh = CreateMesh(Calc.DefaultDivideSetting, rectangle, circle, HideShapeOfLower, HideShapeOfUpper, (double)gap);
                        gapHideMesh.DeleteBackFace();
                        gapHideMesh.PurgeVertex();
                        hiddenEntityItem.GapHideMeshes.Add(gapHideMesh);
                    }
                }
            }
            if (!HL_NoneCrossLineMesh)
            {
                hiddenEntityItem.CrossLineMeshes.Add(hideMesh);
            }
            if (!HL_NoneHideMeshInEntity)
            {
                hiddenEntityItem.HideMeshesInEntity.Add(hideMesh);
            }
            if (!HL_NoneCrossLineMeshInEntity)
            {
                hiddenEntityItem.CrossLineMeshesInEntity.Add(hideMesh);
            }
            #endregion
            hiddenEntity.Add(hiddenEntityItem);
        }
        #endregion


        #region AddShadingItemsToShadingEntity

        /// <summary>
        /// Builds shading triangles in the primitive's own coordinates with no surface transform.
        /// Shown faces are added as primitives; then come four flat triangles joining each
        /// rectangle edge to a quarter point of the circle, and a fan of strips joining each run of
        /// circle points to one rectangle corner. Those strips get their normals at the end from
        /// ReCalcNormal. Indices are offset from the item's current VertexCount so the block can
        /// follow the faces already added.
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            if (NoneShowPart || HideShowPart)
            {
                return;
            }
            ShadingItem shadingItem = new ShadingItem();
            shadingItem.Color = CGColor;
            shadingItem.AlphaType = ShadingAlphaType;
            if (!HideShapeOfLower)
            {
                Math.Rectangle shapeOfLower = ShapeOfLower;
                // The rectangle's normal is flipped on a local copy before it is added as a face.
                shapeOfLower.Normal.Reverse();
                shadingItem.AddPrimitive(shapeOfLower, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType));
            }
            if (!HideShapeOfUpper)
            {
                Math.Circle shapeOfUpper = ShapeOfUpper;
                shadingItem.AddPrimitive(shapeOfUpper, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType));
            }
            // Base index for all vertices added after the face primitives.
            int vertexCount = shadingItem.VertexCount;
            Math.Circle circle = ShapeOfUpper;
            PointArray pointArray = circle.Divide(Application.ShadingSettings.DivideSetting);
            // Example n = 16: quarter 4, half 8, threeQuarter 12. These points sit above rectangle
            // edges 0-1, 1-2, 2-3 and 3-0 respectively, matching the side-triangle choice in
            // CreateMesh. Divide must return at least four points, or the later i / quarter
            // divides by zero.
            int quarter = pointArray.Count / 4;
            int half = quarter * 2;
            int threeQuarter = quarter * 3;

            // 上面の円の分割点を底面の各辺へ投影
            Math.Point projected1 = Math.Line.Project(ShapeOfLower.get_Edge(0), ShapeOfLower.get_Edge(1), pointArray[quarter]);
            Math.Point projected2 = Math.Line.Project(ShapeOfLower.get_Edge(1), ShapeOfLower.get_Edge(2), pointArray[half]);
            Math.Point projected3 = Math.Line.Project(ShapeOfLower.get_Edge(2), ShapeOfLower.get_Edge(3), pointArray[threeQuarter]);
            Math.Point projected4 = Math.Line.Project(ShapeOfLower.get_Edge(3), ShapeOfLower.get_Edge(0), pointArray[0]);

            // 三角形側面の法線
            PointArray normals = new PointArray();
            // Each normal is the cross product of the rectangle edge direction, sign-matched per
            // edge, with the unit vector from the projected foot up to the circle point; this
            // makes it perpendicular to that triangle's plane.
            Math.Point direction1 = pointArray[quarter] - projected1;
            normals.Add(Math.Point.Cross(ShapeOfLower.Vector * -1.0, direction1.UnitVector()));
            Math.Point direction2 = pointArray[half] - projected2;
            normals.Add(Math.Point.Cross(ShapeOfLower.YVector * -1.0, direction2.UnitVector()));
            Math.Point direction3 = pointArray[threeQuarter] - projected3;
            normals.Add(Math.Point.Cross(ShapeOfLower.Vector, direction3.UnitVector()));
            Math.Point direction4 = pointArray[0] - projected4;
            normals.Add(Math.Point.Cross(ShapeOfLower.YVector, direction4.UnitVector()));

            // Each corner is added twice, once with each adjoining triangle's normal, so the flat
            // faces keep sharp creases rather than shared normals.
            shadingItem.AddVertex(ShapeOfLower.get_Edge(0), normals[0]);
            shadingItem.AddVertex(ShapeOfLower.get_Edge(1), normals[0]);
            shadingItem.AddVertex(ShapeOfLower.get_Edge(1), normals[1]);
            shadingItem.AddVertex(ShapeOfLower.get_Edge(2), normals[1]);
            shadingItem.AddVertex(ShapeOfLower.get_Edge(2), normals[2]);
            shadingItem.AddVertex(ShapeOfLower.get_Edge(3), normals[2]);
            shadingItem.AddVertex(ShapeOfLower.get_Edge(3), normals[3]);
            shadingItem.AddVertex(ShapeOfLower.get_Edge(0), normals[3]);
            // Each quarter point is also added twice with the same normal, so every triangle can
            // be written as four indices with the apex repeated.
            shadingItem.AddVertex(pointArray[quarter], normals[0]);
            shadingItem.AddVertex(pointArray[quarter], normals[0]);
            shadingItem.AddVertex(pointArray[half], normals[1]);
            shadingItem.AddVertex(pointArray[half], normals[1]);
            shadingItem.AddVertex(pointArray[threeQuarter], normals[2]);
            shadingItem.AddVertex(pointArray[threeQuarter], normals[2]);
            shadingItem.AddVertex(pointArray[0], normals[3]);
            shadingItem.AddVertex(pointArray[0], normals[3]);

            // Indices (v, v+1, v+9, v+8): corner 0, corner 1, then the quarter point twice, making
            // a triangle with one repeated vertex; the other three follow the same pattern two
            // indices on.
            shadingItem.AddTriangle((short)vertexCount, (short)(vertexCount + 1), (short)(vertexCount + 9), (short)(vertexCount + 8));
            shadingItem.AddTriangle((short)(vertexCount + 2), (short)(vertexCount + 3), (short)(vertexCount + 11), (short)(vertexCount + 10));
            shadingItem.AddTriangle((short)(vertexCount + 4), (short)(vertexCount + 5), (short)(vertexCount + 13), (short)(vertexCount + 12));
            shadingItem.AddTriangle((short)(vertexCount + 6), (short)(vertexCount + 7), (short)(vertexCount + 15), (short)(vertexCount + 14));
            if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
            {
                // Edge lines run from each triangle's two corners to its circle point, giving the
                // eight slanted creases.
                shadingItem.AddLine((short)vertexCount, (short)(vertexCount + 8));
                shadingItem.AddLine((short)vertexCount, (short)(vertexCount + 15));
                shadingItem.AddLine((short)(vertexCount + 1), (short)(vertexCount + 9));
                shadingItem.AddLine((short)(vertexCount + 1), (short)(vertexCount + 10));
                shadingItem.AddLine((short)(vertexCount + 3), (short)(vertexCount + 11));
                shadingItem.AddLine((short)(vertexCount + 3), (short)(vertexCount + 12));
                shadingItem.AddLine((short)(vertexCount + 5), (short)(vertexCount + 13));
                shadingItem.AddLine((short)(vertexCount + 5), (short)(vertexCount + 14));
            }
            // Skips the 16 vertices just used so the strip vertices start at the new base.
            vertexCount += 16;

            // 円錐状の側面（法線は後で再計算）
            for (int i = 0; i < pointArray.Count; i++)
            {
                // At each quarter boundary an extra pair (point, previous corner) is added before
                // the normal pair, so the last strip of each corner group ends on its own corner.
                // Example n = 16: pairs sit at offsets 0–7 for corner 0, the extra pair for point
                // 4 at 8–9, then (point 4, corner 1) at 10–11.
                if (i == quarter || i == half || i == threeQuarter)
                {
                    shadingItem.AddVertex(pointArray[i], Math.Point.Empty);
                    shadingItem.AddVertex(ShapeOfLower.get_Edge(i / quarter - 1), Math.Point.Empty);
                }
                shadingItem.AddVertex(pointArray[i], Math.Point.Empty);
                shadingItem.AddVertex(ShapeOfLower.get_Edge(i / quarter), Math.Point.Empty);
            }
            // Closing pair: point 0 with corner 3 finishes the last group; the total is 2n+8
            // vertices, 40 for n = 16.
            shadingItem.AddVertex(pointArray[0], Math.Point.Empty);
            shadingItem.AddVertex(ShapeOfLower.get_Edge(3), Math.Point.Empty);

            // Each loop covers one corner's group, with quads (p, c, c, p′) that repeat the corner
            // to form a triangle. Example n = 16: the first loop uses offsets 0,2,4,6 and its last
            // quad is point 3, corner 0, corner 0 from the extra pair, then point 4.
            for (int i = 0; i < half; i += 2)
            {
                int index = vertexCount + i;
                shadingItem.AddTriangle((short)index, (short)(index + 1), (short)(index + 3), (short)(index + 2));
            }
            // Second group starts two past half to skip the extra pair at offsets 8–9; the later
            // loops skip 4 and 6 for the same reason.
            for (int i = half + 2; i < quarter * 4 + 2; i += 2)
            {
                int index = vertexCount + i;
                shadingItem.AddTriangle((short)index, (short)(index + 1), (short)(index + 3), (short)(index + 2));
            }
            for (int i = quarter * 4 + 4; i < quarter * 6 + 4; i += 2)
            {
                int index = vertexCount + i;
                shadingItem.AddTriangle((short)index, (short)(index + 1), (short)(index + 3), (short)(index + 2));
            }
            for (int i = quarter * 6 + 6; i < quarter * 8 + 6; i += 2)
            {
                int index = vertexCount + i;
                shadingItem.AddTriangle((short)index, (short)(index + 1), (short)(index + 3), (short)(index + 2));
            }
            // Strip vertices were added with empty normals, so they are filled in here before the
            // item is handed to the entity.
            shadingItem.ReCalcNormal(true);
            shadingEntity.Add(shadingItem);
        }
        #endregion


        #region 入力補助


        /// <summary>
        /// Converts the solid into 2D primitives. Output is produced only when Range.Contains3D
        /// does not report Contain for the bounding box; otherwise the list comes back empty.
        /// Outlines and hatch go through PrimitiveCreator and then each created primitive's own
        /// Explode2D, in simple mode and the primitive's own coordinates. The side mesh is shared
        /// between the hatch and paint steps.
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            Math.Mesh mesh = null;
            PrimitiveList primitiveList = new PrimitiveList();
            Box boundingBox = GetBoundingBox();
            if (explode2DSettings.Range.Contains3D(boundingBox) != Math.Rectangle.ContainsRes.Contain)
            {
                mesh = null;
                // Lines are skipped for parts that are not shown or drawn hidden, for paint-only
                // runs, and once hidden-line work has finished unless this primitive is exempt
                // from it.
                if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly &&
                    (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine))
                {
                    PrimitiveCreator primitiveCreator = new PrimitiveCreator();
                    primitiveCreator.PenColor = PenColor;
                    primitiveCreator.PenWidth = PenWidth;
                    primitiveCreator.PenPattern = PenPattern;
                    Math.Circle upper = ShapeOfUpper;
                    AddDrawItemTo(primitiveCreator, null, ShapeOfLower, upper, true, ref mesh);
                    foreach (Primitive primitive in primitiveCreator.List)
                    {
                        // Created primitives inherit this primitive's hidden-line exemption before
                        // exploding.
                        primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
                        primitiveList.AddRange(primitive.Explode2D(explode2DSettings, null));
                    }
                    short hatchStyle = HatchStyle;
                    if (hatchStyle != 0)
                    {
                        float hatchPitch = HatchPitch;
                        HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                        if (hatchStyle2 != null)
                        {
                            PrimitiveCreator hatchCreator = new PrimitiveCreator();
                            hatchCreator.PenColor = PenColor;
                            hatchCreator.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
                            hatchCreator.PenPattern = 1;
                            if (!HideShapeOfLower && ShapeOfLower.Normal.Z <= -0.001)
                            {
                                hatchCreator.AddHatch(ShapeOfLower, hatchStyle2);
                            }
                            if (!HideShapeOfUpper && ShapeOfUpper.Normal.Z >= 0.001)
                            {
                                upper = ShapeOfUpper;
                                hatchCreator.AddHatch(upper, hatchStyle2);
                            }
                            if (mesh == null)
                            {
                                upper = ShapeOfUpper;
                                mesh = CreateMeshSideFace(ShapeOfLower, upper, HideShapeOfLower, HideShapeOfUpper);
                            }
                            hatchCreator.AddHatch(mesh, hatchStyle2);
                            foreach (Primitive hatchPrimitive in hatchCreator.List)
                            {
                                hatchPrimitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                primitiveList.AddRange(hatchPrimitive.Explode2D(explode2DSettings, null));
                            }
                        }
                    }
                }
                // Paint needs ShowPaint, then a run that is not NonePaint or a primitive set to
                // AlwaysPaint, and is skipped in a paint-only run when AlwaysPaint is set.
                // Example: PaintOnly and AlwaysPaint both true add no paint.
                if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) &&
                    (!explode2DSettings.PaintOnly || !AlwaysPaint))
                {
                    PrimitiveCreator paintCreator = new PrimitiveCreator();
                    paintCreator.PenColor = PenColor;
                    paintCreator.AlphaPaint = AlphaPaint;
                    paintCreator.AlwaysPaint = AlwaysPaint;
                    if (!HideShapeOfLower && ShapeOfLower.Normal.Z <= -0.001)
                    {
                        paintCreator.AddPaint(ShapeOfLower);
                    }
                    if (!HideShapeOfUpper && ShapeOfUpper.Normal.Z >= 0.001)
                    {
                        Math.Circle upper = ShapeOfUpper;
                        paintCreator.AddPaint(upper);
                    }
                    if (mesh == null)
                    {
                        Math.Circle upper = ShapeOfUpper;
                        mesh = CreateMeshSideFace(ShapeOfLower, upper, HideShapeOfLower, HideShapeOfUpper);
                    }
                    if (mesh != null)
                    {
                        paintCreator.AddPaint(mesh);
                    }
                    foreach (Primitive paintPrimitive in paintCreator.List)
                    {
                        primitiveList.AddRange(paintPrimitive.Explode2D(explode2DSettings, null));
                    }
                }
            }
            return primitiveList;
        }
        #endregion

        #region AddSearchPoints
        /// <summary>
        /// Registers snap targets: 19 points (lower centre, four corners, four edge midpoints,
        /// upper centre, the circle's four get_Edge points, four rim points at 45°, 135°, 225° and
        /// 315°, and the midpoint between the two centres), then the circle and the four rectangle
        /// edges as snap lines.
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            searchPoints.AddPrimitivePoint(ShapeOfLower.Center, drawingSurface);
            for (int i = 0; i < 4; i++)
            {
                searchPoints.AddPrimitivePoint(ShapeOfLower.get_Edge(i), drawingSurface);
            }
            for (int i = 0; i < 4; i++)
            {
                Math.Line edgeLine = ShapeOfLower.get_EdgeLine(i);
                Math.Point middle = edgeLine.Middle;
                searchPoints.AddPrimitivePoint(middle, drawingSurface);
            }
            searchPoints.AddPrimitivePoint(ShapeOfUpper.Center, drawingSurface);
            for (int i = 0; i < 4; i++)
            {
                Math.Point edge = ShapeOfUpper.get_Edge(i);
                searchPoints.AddPrimitivePoint(edge, drawingSurface);
            }
            for (int i = 0; i < 4; i++)
            {
                Math.Point circumferencePoint = ShapeOfUpper.GetPointInCircumference(i * 90.0 + 45.0);
                searchPoints.AddPrimitivePoint(circumferencePoint, drawingSurface);
            }
            // Midpoint between the two face centres, halfway up the solid when the offsets are
            // zero.
            Math.Point point = (ShapeOfLower.Center + ShapeOfUpper.Center) * 0.5;
            searchPoints.AddPrimitivePoint(point, drawingSurface);
            searchPoints.AddPrimitiveLine(ShapeOfUpper, drawingSurface);
            for (int i = 0; i < 4; i++)
            {
                Math.Line edgeLine = ShapeOfLower.get_EdgeLine(i);
                searchPoints.AddPrimitiveLine(edgeLine, drawingSurface);
            }
        }

        #endregion



        #region マトリックス処理

        /// <summary>移動(Move) </summary>
        public override void Move(Math.Point vector)
        {
            // Only the rectangle moves; the circle follows because ShapeOfUpper is rebuilt from
            // it.
            ShapeOfLower.Move(vector);
        }

        /// <summary>回転(Rotate) </summary>
        public override void Rotate(Matrix mat)
        {
            // Rotating the rectangle's axes also turns the offsets and Depth, since they are
            // measured along those axes.
            ShapeOfLower.Rotate(mat);
        }

        /// <summary>スケール(Scale) </summary>
        public override void Scale(double scale)
        {
            // All lengths are scaled so the circle keeps its position relative to the rectangle.
            // Example: scale 2 doubles Width, Height, the radius, both offsets and Depth.
            ShapeOfLower.Scale(scale);
            RadiusOfUpper = RadiusOfUpper * scale;
            OffsetOfXVector = OffsetOfXVector * scale;
            OffsetOfYVector = OffsetOfYVector * scale;
            Depth = Depth * scale;
        }

        /// <summary>反転(Reverse) </summary>
        public override void Reverse(bool x, bool y, bool z)
        {
            // Only the rectangle is mirrored; the circle follows through the rectangle's new axes.
            ShapeOfLower.Reverse(x, y, z);
        }

        /// <summary>外周を求める(GetBoundingBox) </summary>
        public override Box GetBoundingBox()
        {
            // Puts the four rectangle corners and the circle's four get_Edge points into the
            // rectangle's plane coordinates, keeps them in X-, Y- and Z-sorted lists, and takes
            // the first and last of each list as the extent along each axis. Points of the circle
            // between those four do not enter the box.
            Math.Point point;
            Matrix mat = Matrix.ToPlane(ShapeOfLower.Normal, ShapeOfLower.Vector);
            PointArray xSort = new PointArray();
            PointArray ySort = new PointArray();
            PointArray zSort = new PointArray();
            for (int i = 0; i < 4; i++)
            {
                point = ShapeOfLower.get_Edge(i) * mat;
                xSort.AddXSort(point);
                ySort.AddYSort(point);
                zSort.AddZSort(point);
                point = ShapeOfUpper.get_Edge(i) * mat;
                xSort.AddXSort(point);
                ySort.AddYSort(point);
                zSort.AddZSort(point);
            }
            Box boundingBox = new Box();
            boundingBox.Normal = ShapeOfLower.Normal;
            boundingBox.Vector = ShapeOfLower.Vector;
            boundingBox.Width = System.Math.Abs(xSort[0].X - xSort[xSort.Count - 1].X);
            boundingBox.Height = System.Math.Abs(ySort[0].Y - ySort[ySort.Count - 1].Y);
            boundingBox.Depth = System.Math.Abs(zSort[0].Z - zSort[zSort.Count - 1].Z);
            // The centre starts at corner 3 and is then moved along Normal to the Z of the first
            // Z-sorted entry.
            boundingBox.Center = ShapeOfLower.get_Edge(3);
            point = boundingBox.Center * mat;
            Math.Point zOffset = ShapeOfLower.Normal * (zSort[0].Z - point.Z);
            boundingBox.Center += zOffset;
            double baseX = point.X;
            // The two half-shifts together move the centre's X to the midpoint of the first and
            // last sorted X. Example: corner X 0, extremes −2 and 6 give −1 + 3 = 2, the midpoint.
            // Y is handled the same way.
            Math.Point xOffset = ShapeOfLower.Vector * ((xSort[0].X - baseX) * 0.5);
            boundingBox.Center += xOffset;
            Math.Point xLast = ShapeOfLower.Vector * ((xSort[xSort.Count - 1].X - baseX) * 0.5);
            boundingBox.Center += xLast;
            double baseY = point.Y;
            Math.Point yOffset = ShapeOfLower.YVector * ((ySort[0].Y - baseY) * 0.5);
            boundingBox.Center += yOffset;
            Math.Point yLast = ShapeOfLower.YVector * ((ySort[ySort.Count - 1].Y - baseY) * 0.5);
            boundingBox.Center += yLast;
            return boundingBox;
        }


        #endregion



        #region 入力補助

        #region 編集データプロパティ取得

        /// <summary>parameterのCubeCylinder固有のデータ取得(GetParameter) </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            // Publishes every editable field under targetName plus the same suffixes that
            // SetParameter reads back, so the two must stay in step.
            short pColor = PenColor;
            parameter.SetValue<short>(targetName + "PenColor", pColor);
            short pWidth = PenWidth;
            parameter.SetValue<short>(targetName + "PenWidth", pWidth);
            short pPattern = PenPattern;
            parameter.SetValue<short>(targetName + "PenPattern", pPattern);
            short hStyle = HatchStyle;
            parameter.SetValue<short>(targetName + "HatchStyle", hStyle);
            float hPitch = HatchPitch;
            parameter.SetValue<float>(targetName + "HatchPitch", hPitch);
            short hWidth = HatchWidth;
            parameter.SetValue<short>(targetName + "HatchWidth", hWidth);
            uint CGColor = this.CGColor;
            parameter.SetValue<uint>(targetName + "CGColor", CGColor);
            bool hideLow = HideShapeOfLower;
            parameter.SetValue<bool>(targetName + "HideShapeOfLower", hideLow);
            bool hideUp = HideShapeOfUpper;
            parameter.SetValue<bool>(targetName + "HideShapeOfUpper", hideUp);
            Math.Point center = ShapeOfLower.Center;
            parameter.SetValue<Math.Point>(targetName + "Center", center);
            Math.Point normal = ShapeOfLower.Normal;
            parameter.SetValue<Math.Point>(targetName + "Normal", normal);
            Math.Point vector = ShapeOfLower.Vector;
            parameter.SetValue<Math.Point>(targetName + "Vector", vector);
            double width = ShapeOfLower.Width;
            parameter.SetValue<double>(targetName + "Width", width);
            double height = ShapeOfLower.Height;
            parameter.SetValue<double>(targetName + "Height", height);
            double radiusOfUpper = RadiusOfUpper;
            parameter.SetValue<double>(targetName + "RadiusOfUpper", radiusOfUpper);
            double offsetOfXVector = OffsetOfXVector;
            parameter.SetValue<double>(targetName + "OffsetOfXVector", offsetOfXVector);
            double offsetOfYVector = OffsetOfYVector;
            parameter.SetValue<double>(targetName + "OffsetOfYVector", offsetOfYVector);
            double depth = Depth;
            parameter.SetValue<double>(targetName + "Depth", depth);
        }
        #endregion

        #region 編集データパラメータ値設定

        /// <summary>parameterのCubeCylinder固有のデータ格納(SetParameter) </summary>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            // Reads each field back by ref under the same keys GetParameter writes; the values go
            // straight into the fields without any range check.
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
            parameter.GetValue(targetName + "Width", ref ShapeOfLower.Width);
            parameter.GetValue(targetName + "Height", ref ShapeOfLower.Height);
            parameter.GetValue(targetName + "RadiusOfUpper", ref RadiusOfUpper);
            parameter.GetValue(targetName + "OffsetOfXVector", ref OffsetOfXVector);
            parameter.GetValue(targetName + "OffsetOfYVector", ref OffsetOfYVector);
            parameter.GetValue(targetName + "Depth", ref Depth);
        }
        #endregion




        #region パラメトリック

        #region パラメトリック　移動パラメータ


        /// <summary>parameterにパラメトリック移動固有データ格納(GetParametricPointParameter) </summary>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            // Only the rectangle's centre is exposed for parametric moves; the circle follows it.
            parameter.SetValue<Math.Point>(targetName + "Center", ShapeOfLower.Center);
        }
        #endregion



        #region パラメトリック　軸移動変更値

        /// <summary>parameterにパラメトリック軸移動固有データ格納(GetParametricAxisParameter) </summary>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis,
            string targetName, SettingsProvider parameter)
        {
            // Candidate axes are the rectangle's own Vector, YVector and Normal, in the order
            // GetNearAxis compares them with the base axes.
            Math.Point[] pointList = 
            {
                ShapeOfLower.Vector, 
                ShapeOfLower.YVector, 
                ShapeOfLower.Normal
            };
            // X exposes Width and OffsetOfXVector, Y exposes Height and OffsetOfYVector, and XY
            // exposes RadiusOfUpper. Any other axis writes nothing, so Depth is never offered
            // here.
            ParameterAxis nearAxis = GetNearAxis(axis, vectorBaseAxis, pointList);
            switch (nearAxis)
            {
                case ParameterAxis.X:
                    {
                        double width = ShapeOfLower.Width;
                        parameter.SetValue<double>(targetName + "Width", width);
                        double offsetOfXVector = OffsetOfXVector;
                        parameter.SetValue<double>(targetName + "OffsetOfXVector", offsetOfXVector);
                        return;
                    }
                case ParameterAxis.Y:
                    {
                        double height = ShapeOfLower.Height;
                        parameter.SetValue<double>(targetName + "Height", height);
                        double offsetOfYVector = OffsetOfYVector;
                        parameter.SetValue<double>(targetName + "OffsetOfYVector", offsetOfYVector);
                        return;
                    }
                case ParameterAxis.XY:
                    {
                        double radiusOfUpper = RadiusOfUpper;
                        parameter.SetValue<double>(targetName + "RadiusOfUpper", radiusOfUpper);
                        return;
                    }
                default:
                    return;
            }
        }
        #endregion

        #endregion


        #region パラメトリック取得

        /// <summary>線の色(GetPenColor) </summary>
        public override short GetPenColor()
        {
            // The getters below return the stored field unchanged.
            return PenColor;
        }

        /// <summary>線の太さ(GetPenWidth) </summary>
        public override short GetPenWidth()
        {
            return PenWidth;
        }

        /// <summary>線の形状(GetPenPattern) </summary>
        public override short GetPenPattern()
        {
            return PenPattern;
        }

        /// <summary>ハッチングスタイル(GetHatchStyle) </summary>
        public override short GetHatchStyle()
        {
            return HatchStyle;
        }

        /// <summary>ハッチングスケール(GetHatchPitch) </summary>
        public override float GetHatchPitch()
        {
            return HatchPitch;
        }

        /// <summary>ハッチングの太さ(GetHatchWidth) </summary>
        public override short GetHatchWidth()
        {
            return HatchWidth;
        }

        /// <summary>CG用色(GetCGColor) </summary>
        public override uint GetCGColor()
        {
            return CGColor;
        }
        #endregion


        #region パラメトリック設定

        /// <summary>
        /// Each setter stores its value directly; drawing, shading and Write all read the fields,
        /// so they pick up the new value on their next call.
        /// </summary>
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

        #endregion


        #region IFC入力補助


        /// <summary>IFC用サーフェスモデルの形状？(IsIfcSurfaceModelShape) </summary>
        public override bool IsIfcSurfaceModelShape()
        {
            // True when any of Width, Height or RadiusOfUpper is below 0.1. Example: a Width of
            // 0.05 makes this true whatever the other two are.
            if (ShapeOfLower.Width < 0.1 || ShapeOfLower.Height < 0.1 || RadiusOfUpper < 0.1)
            {
                return true;
            }
            return false;
        }
        #endregion



        #region 接線等取得

        /// <summary>基点を求める(GetBasePoint) </summary>
        public override Math.Point GetBasePoint()
        {
            // The rectangle's centre, the same point exposed for parametric moves.
            return ShapeOfLower.Center;
        }

        #endregion



        #region 比較判別等

        /// <summary>近似確認(IsNear) </summary>
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            // Any primitive that is not a CubeCylinder is never near.
            CubeCylinder other = primitive as CubeCylinder;
            if (other == null)
            {
                return false;
            }
            // The rectangle is compared with a fixed tolerance of 0.001, while the offsets, radius
            // and Depth below use the caller's epsilon.
            if (!ShapeOfLower.IsNear(other.ShapeOfLower, 0.001))
            {
                return false;
            }
            if (!Calc.IsNearValue(OffsetOfXVector, other.OffsetOfXVector, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(OffsetOfYVector, other.OffsetOfYVector, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(RadiusOfUpper, other.RadiusOfUpper, epsilon))
            {
                return false;
            }
            int depth;
            // The result is simply whether Depth matches within epsilon, since every other check
            // has already passed.
            if (Calc.IsNearValue(Depth, other.Depth, epsilon))
            {
                depth = 1;
            }
            else
            {
                depth = 0;
            }
            return depth != 0;
        }

        #endregion

        #endregion
    }
}
