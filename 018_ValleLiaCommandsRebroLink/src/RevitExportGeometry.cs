/*
 * Converts ValleLia primitives into RebroLink Revit geometry objects for export. The public Create
 * checks the primitive's runtime type and passes it to a type-specific Create overload. Several of
 * these overloads first raise undersized dimensions on the primitive itself, then build sweep,
 * blend, extrusion or revolution geometry, trying a second builder when the first returns null. A
 * primitive with no dedicated result is tessellated with CreateMesh. Each mesh face goes through
 * Create_AddFaceItemList, which removes near-duplicate corners, splits the face into triangles and
 * drops tiny ones, producing FaceItem entries. The list overload then merges those entries into
 * one RevitPolygonMesh with shared vertex indices.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Primitives;

using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Geometries;
using Mesh = ValleLia.Math.Mesh;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.RebroLink
{
	public partial class RevitExportGeometry
	{
		/// <summary>
		/// One exported triangle. Points and EdgeFlags are parallel lists. As
		/// Create_AddFaceItemList fills them, flag i belongs to the edge running from point i to
		/// the next point.
		/// </summary>
		private class FaceItem
		{
			/// <summary>
			/// Both lists are read-only references, so callers fill them through the Points and
			/// EdgeFlags getters rather than replacing them.
			/// </summary>
			private PointArray points;
			private List<Mesh.FaceEdgeFlags> edgeFlags;

			public FaceItem()
			{
				this.points = new PointArray();
				this.edgeFlags = new List<Mesh.FaceEdgeFlags>();
			}
			public PointArray Points
			{
				get
				{
					return this.points;
				}
			}
			public List<Mesh.FaceEdgeFlags> EdgeFlags
			{
				get
				{
					return this.edgeFlags;
				}
			}
		}
		/// <summary>
		/// Merges all face items into a single mesh with one material color. Each distinct point is
		/// stored once and faces refer to it by index. For example, triangles (A,B,C) and (A,C,D)
		/// give Vertexs A,B,C,D and faces 0,1,2 and 0,2,3. The result is a RevitPolygonMesh holding
		/// exactly one Mesh, returned as RevitGeometry.
		/// </summary>
		private static RevitGeometry Create(List<FaceItem> faceItemList, uint materialColor, RevitExport commandExport, RevitExportSettings exportSettings)
		{
			int s;
			RebroLinkForRevit.Geometries.RevitPolygonMesh.Mesh mesh;
			FaceItem faceItem;
			int vertexIndex;
			Point point;
			RebroLinkForRevit.Geometries.RevitPolygonMesh.Mesh.Face face;
			int nextVertexIndex;
			RebroLinkForRevit.Geometries.RevitPolygonMesh revitPolygonMesh;
			// Maps every point already placed in mesh.Vertexs to its index, so a corner shared by
			// several faces reuses one vertex.
			Dictionary<Point, int> vertexIndexDictionary = new Dictionary<Point, int>();
			revitPolygonMesh = new RebroLinkForRevit.Geometries.RevitPolygonMesh();
			mesh = new RebroLinkForRevit.Geometries.RevitPolygonMesh.Mesh();
			nextVertexIndex = 0;
			// nextVertexIndex is the next free vertex index, so each new point's index equals its position in
			// mesh.Vertexs.
			foreach (FaceItem item in faceItemList)
			{
				faceItem = item;
				face = new RebroLinkForRevit.Geometries.RevitPolygonMesh.Mesh.Face(mesh);
				s = 0;
				// An item with no points still adds an empty face, because mesh.Faces.Add sits
				// outside this check.
				if (0 < faceItem.Points.Count)
				{
					do
					{
						point = faceItem.Points[s];
						vertexIndex = -1;
						// A point not yet in the dictionary is appended to Vertexs and gets the
						// next free index.
						if (!vertexIndexDictionary.TryGetValue(point, out vertexIndex))
						{
							vertexIndex = nextVertexIndex;
							mesh.Vertexs.Add(point);
							vertexIndexDictionary[point] = vertexIndex;
							++nextVertexIndex;
						}
						face.Add(vertexIndex);
						// The flag is read with the same index as the point, so each item's
						// EdgeFlags must have at least as many entries as its Points.
						face.AddEdgeFlag(faceItem.EdgeFlags[s]);
						++s;
					}
					while (s < faceItem.Points.Count);
				}
				mesh.Faces.Add(face);
			}
			// Every face shares this one color, because all items land in the same Mesh.
			mesh.MaterialColor = materialColor;
			revitPolygonMesh.Meshes.Add(mesh);
			return revitPolygonMesh;
		}
		/// <summary>
		/// Reads each face of an already tessellated mesh into parallel point and flag lists, then
		/// sends them through Create_AddFaceItemList. The collected triangles are merged by the
		/// list overload.
		/// </summary>
		private static RevitGeometry Create(Mesh sourceMesh, uint materialColor, RevitExport commandExport, RevitExportSettings exportSettings)
		{
			int s;
			Mesh.Vertex[] vertexs;
			Mesh.Face face;
			Mesh.Vertex vertex;
			List<Mesh.FaceEdgeFlags> edgeFlags;
			PointArray originalFacePoints;
			Point item;
			List<FaceItem> faceItemList;
			faceItemList = new List<FaceItem>();
			foreach (Mesh.Face item2 in sourceMesh.Faces)
			{
				face = item2;
				originalFacePoints = new PointArray();
				edgeFlags = new List<Mesh.FaceEdgeFlags>();
				// s indexes the face's vertex slots, including null ones, so edge flags stay
				// addressed by slot position.
				s = 0;
				vertexs = face.Vertexs;
				if (0 < vertexs.Length)
				{
					do
					{
						vertex = vertexs[s];
						// A null slot adds neither a point nor a flag. For example, slots
						// [A,null,C,D] give points A,C,D with flags 0,2,3, so the pairs stay
						// aligned.
						if (vertex != null)
						{
							item = vertex.Point;
							originalFacePoints.Add(item);
							edgeFlags.Add(face.get_FaceEdgeFlag(s));
						}
						++s;
						vertexs = face.Vertexs;
					}
					while (s < vertexs.Length);
				}
				// Each face gets fresh lists, because Create_AddFaceItemList removes entries from
				// the lists it receives.
				RevitExportGeometry.Create_AddFaceItemList(originalFacePoints, edgeFlags, exportSettings, faceItemList);
			}
			return RevitExportGeometry.Create(faceItemList, materialColor, commandExport, exportSettings);
		}
		/// <summary>
		/// Same conversion as the Mesh overload, but the faces come from the primitive's GetShape()
		/// and the edge flags from each face's Flags array.
		/// </summary>
		private static RevitGeometry Create(ValleLia.Primitives.PolygonMesh sourceMesh, uint materialColor, RevitExport commandExport, RevitExportSettings exportSettings)
		{
			int s;
			ValleLia.Math.PolygonMesh.Vertex[] vertexs;
			ValleLia.Math.PolygonMesh.Face face;
			ValleLia.Math.PolygonMesh.Vertex vertex;
			List<Mesh.FaceEdgeFlags> edgeFlags;
			PointArray originalFacePoints;
			Point item;
			List<FaceItem> faceItemList;
			faceItemList = new List<FaceItem>();
			foreach (ValleLia.Math.PolygonMesh.Face item2 in sourceMesh.GetShape().Faces)
			{
				face = item2;
				originalFacePoints = new PointArray();
				edgeFlags = new List<Mesh.FaceEdgeFlags>();
				s = 0;
				vertexs = face.Vertexs;
				if (0 < vertexs.Length)
				{
					do
					{
						vertex = vertexs[s];
						if (vertex != null)
						{
							item = vertex.Point;
							originalFacePoints.Add(item);
							// The flag is indexed by slot position s, matching the point kept just
							// above.
							edgeFlags.Add(face.Flags[s]);
						}
						++s;
						vertexs = face.Vertexs;
					}
					while (s < vertexs.Length);
				}
				RevitExportGeometry.Create_AddFaceItemList(originalFacePoints, edgeFlags, exportSettings, faceItemList);
			}
			return RevitExportGeometry.Create(faceItemList, materialColor, commandExport, exportSettings);
		}
		/// <summary>
		/// Changes the primitive in place before building. A profile width or height below 1
		/// becomes 1. A straight length that is near zero stays as is, but any other value below 1,
		/// negatives included, becomes 1.
		/// </summary>
		private static RevitGeometry Create(RoundedRectangleSolid sourceRoundedRectangleSolid)
		{
			if (sourceRoundedRectangleSolid.ShapeOfLower.Width < 1)
			{
				sourceRoundedRectangleSolid.ShapeOfLower.Width = 1;
			}
			if (sourceRoundedRectangleSolid.ShapeOfLower.Height < 1)
			{
				sourceRoundedRectangleSolid.ShapeOfLower.Height = 1;
			}
			if (sourceRoundedRectangleSolid.ShapeOfUpper.Width < 1)
			{
				sourceRoundedRectangleSolid.ShapeOfUpper.Width = 1;
			}
			if (sourceRoundedRectangleSolid.ShapeOfUpper.Height < 1)
			{
				sourceRoundedRectangleSolid.ShapeOfUpper.Height = 1;
			}
			// A near-zero straight length is left untouched, so a missing straight section is not
			// turned into a 1-unit one.
			if (!Calc.IsNearZero(sourceRoundedRectangleSolid.StraightOfLower) && sourceRoundedRectangleSolid.StraightOfLower < 1.0)
			{
				sourceRoundedRectangleSolid.StraightOfLower = 1.0;
			}
			if (!Calc.IsNearZero(sourceRoundedRectangleSolid.StraightOfUpper) && sourceRoundedRectangleSolid.StraightOfUpper < 1.0)
			{
				sourceRoundedRectangleSolid.StraightOfUpper = 1.0;
			}
			// gap is Point.Valvavan of the lower-to-upper center offset and the lower normal. When
			// gap is below 1, the upper center moves along the lower normal by 1 − gap. For
			// example, gap 0.25 moves it 0.75, and gap −2 moves it 3.
			double gap = Point.Valvavan(sourceRoundedRectangleSolid.ShapeOfUpper.Center - sourceRoundedRectangleSolid.ShapeOfLower.Center, sourceRoundedRectangleSolid.ShapeOfLower.Normal);
			if (gap < 1.0)
			{
				Point point = sourceRoundedRectangleSolid.ShapeOfLower.Normal * (1.0 - gap);
				sourceRoundedRectangleSolid.ShapeOfUpper.Center += point;
			}
			// Polygon-type solids become a blend between the two profiles. All other solid types
			// go to a sweep.
			if (sourceRoundedRectangleSolid.SolidType == RoundedRectangleSolid.SolidTypeFlag.Polygon)
			{
				return RevitExportGeometry.CreateBlend(sourceRoundedRectangleSolid);
			}
			return RevitExportGeometry.CreateSweep(sourceRoundedRectangleSolid);
		}
		/// <summary>
		/// Raises a lower radius below 0.5 to 0.5 and adjusts straight lengths as the other solids
		/// do, then tries a sweep. A revolution is built only when CreateSweep returns null.
		/// </summary>
		private static RevitGeometry Create(CylinderBend sourceCylinderBend)
		{
			if (sourceCylinderBend.ShapeOfLower.Radius < 0.5)
			{
				sourceCylinderBend.ShapeOfLower.Radius = 0.5;
			}
			if (!Calc.IsNearZero(sourceCylinderBend.StraightOfLower) && sourceCylinderBend.StraightOfLower < 1.0)
			{
				sourceCylinderBend.StraightOfLower = 1.0;
			}
			if (!Calc.IsNearZero(sourceCylinderBend.StraightOfUpper) && sourceCylinderBend.StraightOfUpper < 1.0)
			{
				sourceCylinderBend.StraightOfUpper = 1.0;
			}
			return RevitExportGeometry.CreateSweep(sourceCylinderBend) ?? RevitExportGeometry.CreateRevolution(sourceCylinderBend);
		}
		/// <summary>
		/// Raises each width and height below 1 to 1 and adjusts straight lengths the same way.
		/// Then it tries an extrusion, falling back to a swept blend when that returns null.
		/// </summary>
		private static RevitGeometry Create(CubeVarious sourceCubeVarious)
		{
			if (sourceCubeVarious.ShapeOfLower.Width < 1.0)
			{
				sourceCubeVarious.ShapeOfLower.Width = 1.0;
			}
			if (sourceCubeVarious.ShapeOfLower.Height < 1.0)
			{
				sourceCubeVarious.ShapeOfLower.Height = 1.0;
			}
			if (sourceCubeVarious.WidthOfUpper < 1.0)
			{
				sourceCubeVarious.WidthOfUpper = 1.0;
			}
			if (sourceCubeVarious.HeightOfUpper < 1.0)
			{
				sourceCubeVarious.HeightOfUpper = 1.0;
			}
			if (!Calc.IsNearZero(sourceCubeVarious.StraightOfLower) && sourceCubeVarious.StraightOfLower < 1.0)
			{
				sourceCubeVarious.StraightOfLower = 1.0;
			}
			if (!Calc.IsNearZero(sourceCubeVarious.StraightOfUpper) && sourceCubeVarious.StraightOfUpper < 1.0)
			{
				sourceCubeVarious.StraightOfUpper = 1.0;
			}
			double theta = sourceCubeVarious.Theta;
			// A negative Theta is mirrored: Theta, OffsetOfYVector and the lower profile's Vector
			// all flip together, so the builders only see Theta ≥ 0. For example, Theta −30 with
			// offset 5 becomes Theta 30 with offset −5 and a reversed vector.
			if (theta < 0.0)
			{
				sourceCubeVarious.Theta = theta * -1.0;
				sourceCubeVarious.OffsetOfYVector = sourceCubeVarious.OffsetOfYVector * -1.0;
				sourceCubeVarious.ShapeOfLower.Vector.Reverse();
			}
			return RevitExportGeometry.CreateExtrusion(sourceCubeVarious) ?? RevitExportGeometry.CreateSweptBlend(sourceCubeVarious);
		}
		/// <summary>
		/// Applies the same minimum sizes to the lower profile and straight lengths, then tries a
		/// sweep. An extrusion is built only when CreateSweep returns null.
		/// </summary>
		private static RevitGeometry Create(CubeBend sourceCubeBend)
		{
			if (sourceCubeBend.ShapeOfLower.Width < 1.0)
			{
				sourceCubeBend.ShapeOfLower.Width = 1.0;
			}
			if (sourceCubeBend.ShapeOfLower.Height < 1.0)
			{
				sourceCubeBend.ShapeOfLower.Height = 1.0;
			}
			if (!Calc.IsNearZero(sourceCubeBend.StraightOfLower) && sourceCubeBend.StraightOfLower < 1.0)
			{
				sourceCubeBend.StraightOfLower = 1.0;
			}
			if (!Calc.IsNearZero(sourceCubeBend.StraightOfUpper) && sourceCubeBend.StraightOfUpper < 1.0)
			{
				sourceCubeBend.StraightOfUpper = 1.0;
			}
			return RevitExportGeometry.CreateSweep(sourceCubeBend) ?? RevitExportGeometry.CreateExtrusion(sourceCubeBend);
		}
		/// <summary>
		/// Turns a polyline into one RevitLine per segment. Points lying on a line, with tolerance
		/// 0.001, are first removed from the primitive's own point list, and the closed flag
		/// decides whether the last-to-first joint is checked too.
		/// </summary>
		private static RevitGeometries Create(ValleLia.Primitives.Polyline sourcePolyline)
		{
			int s;
			int segmentCount;
			RebroLinkForRevit.Geometries.RevitLine revitLine;
			int endIndex;
			RevitGeometries revitGeometries = new RevitGeometries();
			Point point;
			Point vector;
			ValleLia.Math.Line line;
			Point s2;
			Point e;
			bool closed = sourcePolyline.Closed;
			sourcePolyline.Points.RemoveOnLinePoint(closed, 0.001);
			// segmentCount is the segment count: Count-1 when open and Count when closed. With no segments
			// the result is empty.
			segmentCount = sourcePolyline.Points.Count - 1;
			if (sourcePolyline.Closed)
			{
				segmentCount++;
			}
			// With one point and Closed set, segmentCount is 1 and the single segment runs from
			// that point to itself.
			if (0 < segmentCount)
			{
				s = 1;
				do
				{
					// Only the closing segment of a closed polyline reaches s == Count, and it
					// wraps to index 0. For example, four closed points give segments (0,1),
					// (1,2), (2,3), (3,0).
					endIndex = s;
					if (s >= sourcePolyline.Points.Count)
					{
						endIndex = s - sourcePolyline.Points.Count;
					}
					e = sourcePolyline.Points[endIndex];
					s2 = sourcePolyline.Points[s - 1];
					line = new ValleLia.Math.Line(s2, e);
					// A segment shorter than 1 keeps its start, and its end is rebuilt from S
					// along line.Vector.
					if (line.Length() < 1.0)
					{
						vector = line.Vector * 1.0;
						point = line.S + vector;
						line.E = point;
					}
					revitLine = new RebroLinkForRevit.Geometries.RevitLine();
					revitLine.Shape = line;
					revitGeometries.Add(revitLine);
					s++;
				}
				while (s - 1 < segmentCount);
			}
			return revitGeometries;
		}
		/// <summary>
		/// Returns several lines for a polyline, and at most one geometry for any other primitive.
		/// The type checks run in order and the first match wins. IsInstanceOfType also matches
		/// derived types, so moving a branch can change which overload handles a subclass.
		/// </summary>
		public static RevitGeometries Create(Primitive primitive, DivideSetting divideSetting, RevitExport commandExport, RevitExportSettings exportSettings)
		{
			if (typeof(ValleLia.Primitives.Polyline).IsInstanceOfType(primitive))
			{
				return RevitExportGeometry.Create((ValleLia.Primitives.Polyline)primitive);
			}
			RevitGeometries revitGeometries = new RevitGeometries();
            RevitGeometry revitGeometry = null;
            if (typeof(ValleLia.Primitives.Text).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((ValleLia.Primitives.Text)primitive);
            }
            else if (typeof(ValleLia.Primitives.Line).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((ValleLia.Primitives.Line)primitive);
            }
            else if (typeof(ValleLia.Primitives.Arc).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((ValleLia.Primitives.Arc)primitive);
            }
            else if (typeof(ValleLia.Primitives.EllipseArc).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((ValleLia.Primitives.EllipseArc)primitive);
            }
            else if (typeof(ValleLia.Primitives.Rectangle).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((ValleLia.Primitives.Rectangle)primitive);
            }
            else if (typeof(ValleLia.Primitives.Circle).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((ValleLia.Primitives.Circle)primitive);
            }
            else if (typeof(ValleLia.Primitives.Ellipse).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((ValleLia.Primitives.Ellipse)primitive);
            }
            else if (typeof(Cube).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((Cube)primitive);
            }
            else if (typeof(OctagonPrism).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((OctagonPrism)primitive);
            }
            else if (typeof(CubeLean).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((CubeLean)primitive);
            }
            else if (typeof(CubeBend).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((CubeBend)primitive);
            }
            else if (typeof(CubeVarious).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((CubeVarious)primitive);
            }
            else if (typeof(TrianglePrism).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((TrianglePrism)primitive);
            }
            else if (typeof(RegularPrism).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((RegularPrism)primitive);
            }
            else if (typeof(PolyfaceSolid).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((PolyfaceSolid)primitive);
            }
            else if (typeof(CubeCylinder).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((CubeCylinder)primitive);
            }
            else if (typeof(Cylinder).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((Cylinder)primitive);
            }
            else if (typeof(CylinderLean).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((CylinderLean)primitive);
            }
            else if (typeof(CylinderBarrel).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((CylinderBarrel)primitive);
            }
            else if (typeof(CylinderSwell).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((CylinderSwell)primitive);
            }
            else if (typeof(CylinderPenne).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((CylinderPenne)primitive);
            }
            else if (typeof(EllipticCylinder).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((EllipticCylinder)primitive);
            }
            else if (typeof(CylinderHalf).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((CylinderHalf)primitive);
            }
            else if (typeof(CylinderBend).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((CylinderBend)primitive);
            }
            else if (typeof(CylinderVarious).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((CylinderVarious)primitive);
            }
            else if (typeof(Sphere).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((Sphere)primitive);
            }
            else if (typeof(Lens).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((Lens)primitive);
            }
            else if (typeof(EllipsoidHalf).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((EllipsoidHalf)primitive);
            }
            else if (typeof(SteelOfHType).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((SteelOfHType)primitive);
            }
            else if (typeof(SteelOfOType).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((SteelOfOType)primitive);
            }
            else if (typeof(SteelOfLType).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((SteelOfLType)primitive);
            }
            else if (typeof(SteelOfCType).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((SteelOfCType)primitive);
            }
            else if (typeof(SteelOfLipType).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((SteelOfLipType)primitive);
            }
            else if (typeof(SteelOfDactorType).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((SteelOfDactorType)primitive);
            }
            else if (typeof(SteelOfIType).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((SteelOfIType)primitive);
            }
            else if (typeof(SteelOfTType).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((SteelOfTType)primitive);
            }
            else if (typeof(SteelOfFlatType).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((SteelOfFlatType)primitive);
            }
            else if (typeof(RoundedRectangleSolid).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((RoundedRectangleSolid)primitive);
            }
            else if (typeof(DuctScurve).IsInstanceOfType(primitive))
            {
                revitGeometry = RevitExportGeometry.Create((DuctScurve)primitive);
            }
            else if (typeof(ValleLia.Primitives.PolygonMesh).IsInstanceOfType(primitive))
            {
                // Polygon meshes are converted face by face, using the primitive's color and the
                // export settings.
                uint cGColor = primitive.GetCGColor();
                revitGeometry = RevitExportGeometry.Create((ValleLia.Primitives.PolygonMesh)primitive, cGColor, commandExport, exportSettings);
            }
            Mesh mesh;
            uint materialColor = primitive.GetCGColor();
            // Covers both cases: a type with no branch above, and an overload that returned null.
            // The primitive is tessellated with divideSetting. If CreateMesh gives null, the
            // result stays empty.
            if (revitGeometry == null)
            {
                mesh = primitive.CreateMesh(divideSetting);
                if (mesh != null)
                {
                    revitGeometry = RevitExportGeometry.Create(mesh, materialColor, commandExport, exportSettings);
                }
            }
            if (revitGeometry != null)
            {
                // A solid also gets its tessellated form attached as OriginalMesh, from a second
                // CreateMesh call. Create(Mesh, ...) ends in the list overload, which builds a
                // RevitPolygonMesh, so the as cast yields that mesh.
                if (typeof(RevitSolid).IsInstanceOfType(revitGeometry))
                {
                    mesh = primitive.CreateMesh(divideSetting);
                    if (mesh != null)
                    {
                        ((RevitSolid)revitGeometry).OriginalMesh = RevitExportGeometry.Create(mesh, materialColor, commandExport, exportSettings) as RevitPolygonMesh;
                    }
                }
                // An empty collection tells the caller the primitive produced nothing.
                revitGeometries.Add(revitGeometry);
            }
            return revitGeometries;
		}
		/// <summary>
		/// Builds a blend between two four-point profiles. The lower profile comes from cut points
		/// 1 and 2, the upper from cut points 0 and 3, so pointsOfCutting needs at least four
		/// entries. Each profile runs from its two cut points to their projections on the edge
		/// plane, after that plane has been moved 2 units along its normal.
		/// </summary>
		private static RevitBlend CreateSteelCutVoidBlend(PointArray pointsOfCutting, Plane planeOfEdge)
		{
			RevitPolyface revitPolyface;
			RevitBlend revitBlend;
			PointArray originalFacePoints;
			RevitPolyface revitPolyface2;
			// The plane is moved first, so every projection below lands 2 units past the original
			// edge plane.
			Point point = planeOfEdge.Normal * 2.0;
			planeOfEdge.Point += point;
			originalFacePoints = new PointArray();
			// Corner order is projection of p1, p1, p2, projection of p2, which walks around the
			// strip between the cut edge and the moved plane.
			originalFacePoints.Add(planeOfEdge.Project(pointsOfCutting[1]));
			originalFacePoints.Add(pointsOfCutting[1]);
			originalFacePoints.Add(pointsOfCutting[2]);
			originalFacePoints.Add(planeOfEdge.Project(pointsOfCutting[2]));
			revitPolyface = new RevitPolyface();
			Point point2 = originalFacePoints.CenterPoint;
			revitPolyface.Shape.Point = point2;
			// The profile normal is the unit cross product of the plane normal and the p2→p1
			// direction, so it is perpendicular to both.
			Point point3 = pointsOfCutting[1] - pointsOfCutting[2];
			Point point4 = Point.Cross(planeOfEdge.Normal, point3);
			Point normal = point4.UnitVector();
			revitPolyface.Shape.Normal = normal;
			revitPolyface.Shape.Vector = planeOfEdge.Normal;
			revitPolyface.Shape.SetPoints(originalFacePoints);
			originalFacePoints = new PointArray();
			originalFacePoints.Add(planeOfEdge.Project(pointsOfCutting[0]));
			originalFacePoints.Add(pointsOfCutting[0]);
			originalFacePoints.Add(pointsOfCutting[3]);
			originalFacePoints.Add(planeOfEdge.Project(pointsOfCutting[3]));
			revitPolyface2 = new RevitPolyface();
			Point point5 = originalFacePoints.CenterPoint;
			revitPolyface2.Shape.Point = point5;
			// The upper profile copies the lower profile's normal and vector, so both profiles
			// share one frame.
			Point normal2 = revitPolyface.Shape.Normal;
			revitPolyface2.Shape.Normal = normal2;
			Point vector = revitPolyface.Shape.Vector;
			revitPolyface2.Shape.Vector = vector;
			revitPolyface2.Shape.SetPoints(originalFacePoints);
			// The blend takes its base point, normal and vector from the lower profile.
			revitBlend = new RebroLinkForRevit.Geometries.RevitBlend();
			Point basePoint = revitPolyface.CenterPoint;
			revitBlend.BasePoint = basePoint;
			Point normal3 = revitPolyface.Normal;
			revitBlend.Normal = normal3;
			Point vector2 = revitPolyface.Vector;
			revitBlend.Vector = vector2;
			revitBlend.ProfileOfLower = revitPolyface;
			revitBlend.ProfileOfUpper = revitPolyface2;
			return revitBlend;
		}
		/// <summary>
		/// Builds a closed loop of four 90° corner arcs joined by straight sides. Each arc center
		/// is inset by radius from a corner edge(i), along both Vector and YVector. Each side runs
		/// between two corners, shortened by radius at both ends. A side with near-zero length is
		/// left out, so the arcs meet directly. For example, a side of 10 with radius 2 gives a
		/// line of 6, while a side of 4 with radius 2 gives 0 and is skipped.
		/// </summary>
		private static RebroLinkForRevit.Geometries.RevitCurveLoop CreateRoundedRectangleLoop(ValleLia.Math.Rectangle rectangle, double radius)
		{
			RebroLinkForRevit.Geometries.RevitCurveLoop revitCurveLoop = new RebroLinkForRevit.Geometries.RevitCurveLoop();
			// Template arc: each RevitArc starts from it, then gets its own center and, for the
			// last three, its own StartAngle.
			ValleLia.Math.Arc arc = default(ValleLia.Math.Arc);
			arc.Center = rectangle.Center;
			arc.Normal = rectangle.Normal;
			arc.Vector = rectangle.Vector;
			arc.Radius = radius;
			arc.SweepAngle = 90.0;
			RevitArc revitArc = new RevitArc();
			revitArc.Shape = arc;
			Point point = rectangle.YVector * radius;
			Point point2 = rectangle.Vector * radius;
			// First corner center is edge(0) − Vector·r − YVector·r. This arc keeps the template's
			// StartAngle.
			Point point3 = rectangle.get_Edge(0) - point2 - point;
			revitArc.Shape.Center = point3;
			revitCurveLoop.Curves.Add(revitArc);
			RevitLine revitLine = new RevitLine();
			Point point4 = rectangle.Vector * radius;
			// The side from corner 0 to corner 1 starts at edge(0) − Vector·r and ends at edge(1)
			// + Vector·r, which are where the neighbouring arcs' centers line up along that side.
			Point point5 = rectangle.get_Edge(0) - point4;
			revitLine.Shape.S = point5;
			Point point6 = rectangle.Vector * radius;
			Point point7 = rectangle.get_Edge(1) + point6;
			revitLine.Shape.E = point7;
			if (!Calc.IsNearZero(revitLine.Shape.Length()))
			{
				revitCurveLoop.Curves.Add(revitLine);
			}
			RevitArc revitArc2 = new RevitArc();
			revitArc2.Shape = arc;
			Point point8 = rectangle.YVector * radius;
			Point point9 = rectangle.Vector * radius;
			Point point10 = rectangle.get_Edge(1) + point9 - point8;
			revitArc2.Shape.Center = point10;
			// Start angles step through 90, 180 and 270, one per corner, so the four arcs together
			// turn a full circle.
			revitArc2.Shape.StartAngle = 90.0;
			revitCurveLoop.Curves.Add(revitArc2);
			RevitLine revitLine2 = new RevitLine();
			Point point11 = rectangle.YVector * radius;
			// The side from corner 1 to corner 2 is inset along YVector, the direction that
			// separates those corners.
			Point point12 = rectangle.get_Edge(1) - point11;
			revitLine2.Shape.S = point12;
			Point point13 = rectangle.YVector * radius;
			Point point14 = rectangle.get_Edge(2) + point13;
			revitLine2.Shape.E = point14;
			if (!Calc.IsNearZero(revitLine2.Shape.Length()))
			{
				revitCurveLoop.Curves.Add(revitLine2);
			}
			RevitArc revitArc3 = new RevitArc();
			revitArc3.Shape = arc;
			Point point15 = rectangle.YVector * radius;
			Point point16 = rectangle.Vector * radius;
			Point point17 = rectangle.get_Edge(2) + point16 + point15;
			revitArc3.Shape.Center = point17;
			revitArc3.Shape.StartAngle = 180.0;
			revitCurveLoop.Curves.Add(revitArc3);
			RevitLine revitLine3 = new RevitLine();
			Point point18 = rectangle.Vector * radius;
			Point point19 = rectangle.get_Edge(2) + point18;
			revitLine3.Shape.S = point19;
			Point point20 = rectangle.Vector * radius;
			Point point21 = rectangle.get_Edge(3) - point20;
			revitLine3.Shape.E = point21;
			if (!Calc.IsNearZero(revitLine3.Shape.Length()))
			{
				revitCurveLoop.Curves.Add(revitLine3);
			}
			RevitArc revitArc4 = new RevitArc();
			revitArc4.Shape = arc;
			Point point22 = rectangle.YVector * radius;
			Point point23 = rectangle.Vector * radius;
			// Fourth corner center is edge(3) − Vector·r + YVector·r. The following side returns
			// to corner 0 and closes the loop.
			Point point24 = rectangle.get_Edge(3) - point23 + point22;
			revitArc4.Shape.Center = point24;
			revitArc4.Shape.StartAngle = 270.0;
			revitCurveLoop.Curves.Add(revitArc4);
			RevitLine revitLine4 = new RevitLine();
			Point point25 = rectangle.YVector * radius;
			Point point26 = rectangle.get_Edge(3) + point25;
			revitLine4.Shape.S = point26;
			Point point27 = rectangle.YVector * radius;
			Point point28 = rectangle.get_Edge(0) - point27;
			revitLine4.Shape.E = point28;
			if (!Calc.IsNearZero(revitLine4.Shape.Length()))
			{
				revitCurveLoop.Curves.Add(revitLine4);
			}
			return revitCurveLoop;
		}
		/// <summary>
		/// Cleans one face and appends its triangles to faceItemList. The point and flag lists are
		/// changed in place. First, each point nearly equal to the point before it is removed along
		/// with its flag. Then the remaining points 0,1,2, and for quads 0,2,3, become triangles. A
		/// triangle with a side shorter than 1 is kept only when EnableSaveMicroFace is set.
		/// </summary>
		private static void Create_AddFaceItemList(PointArray originalFacePoints, List<Mesh.FaceEdgeFlags> originalFaceEdgeFlags, RevitExportSettings exportSettings, List<FaceItem> faceItemList)
		{
			FaceItem faceItem;
			FaceItem faceItem2;
			Point point;
			Point point2;
			Point point3;
			Point point4;
			Point point5;
			Point point6;
			Point point7;
			Point point8;
			Point point9;
			Point point10;
			Point point11;
			Point point12;
			Point point13;
			Point point14;
			Point point15;
			Point point16;
			Point point17;
			Point point18;
			bool isMicroFace;
			int pointIndex = 0;
			if (0 < originalFacePoints.Count)
			{
				// pointIndex is the current point and nextIndex the next one; when nextIndex reaches Count it wraps
				// to 0 so the closing edge is also checked.
				int nextIndex = 1;
				// After a removal both indices step back, so the same point is tested again
				// against its new neighbour. For example, [A, A′, B, C] with A′ near A removes A′,
				// then compares A with B.
				do
				{
					int wrappedIndex = nextIndex;
					// The last pass compares the last point with the first, so a near-duplicate
					// closing point is removed at index 0.
					if (nextIndex == originalFacePoints.Count)
					{
						wrappedIndex = 0;
					}
					point14 = originalFacePoints[wrappedIndex];
					Point other = originalFacePoints[pointIndex];
					if (other.IsNear(point14))
					{
						originalFacePoints.RemoveAt(wrappedIndex);
						originalFaceEdgeFlags.RemoveAt(wrappedIndex);
						pointIndex--;
						nextIndex--;
					}
					pointIndex++;
					nextIndex++;
				}
				while (pointIndex < originalFacePoints.Count);
			}
			// A face left with fewer than 3 points adds nothing.
			if (originalFacePoints.Count >= 3)
			{
				point11 = originalFacePoints[1];
				point18 = originalFacePoints[0];
				point10 = originalFacePoints[2];
				point17 = originalFacePoints[1];
				point9 = originalFacePoints[0];
				point16 = originalFacePoints[2];
				// A triangle counts as a micro face when any of its three sides, 0–1, 1–2 or 2–0,
				// is shorter than 1.
				isMicroFace = point18.Distance(point11) < 1.0 || point17.Distance(point10) < 1.0 || point16.Distance(point9) < 1.0;
				if (!isMicroFace || exportSettings.EnableSaveMicroFace)
				{
					faceItem = new RevitExportGeometry.FaceItem();
					point15 = originalFacePoints[0];
					faceItem.Points.Add(point15);
					point7 = originalFacePoints[1];
					faceItem.Points.Add(point7);
					point6 = originalFacePoints[2];
					faceItem.Points.Add(point6);
					faceItem.EdgeFlags.Add(originalFaceEdgeFlags[0]);
					faceItem.EdgeFlags.Add(originalFaceEdgeFlags[1]);
					// In a quad, edge 2→0 is the internal diagonal, so it gets a default flag. A
					// triangle keeps its own third flag. A face with more than four points adds
					// only the triangle 0,1,2, with flag 2 on its closing edge.
					if (originalFacePoints.Count == 4)
					{
						faceItem.EdgeFlags.Add(default(Mesh.FaceEdgeFlags));
					}
					else
					{
						faceItem.EdgeFlags.Add(originalFaceEdgeFlags[2]);
					}
					faceItemList.Add(faceItem);
				}
				// The second triangle 0,2,3 is tested on its own. For example, a quad whose side
				// 0–1 is 0.5 drops the first triangle but keeps this one if sides 0–2, 2–3 and 3–0
				// are each at least 1.
				if (originalFacePoints.Count == 4)
				{
					point4 = originalFacePoints[2];
					point13 = originalFacePoints[0];
					point3 = originalFacePoints[3];
					point12 = originalFacePoints[2];
					point2 = originalFacePoints[0];
					point8 = originalFacePoints[3];
					isMicroFace = point13.Distance(point4) < 1.0 || point12.Distance(point3) < 1.0 || point8.Distance(point2) < 1.0;
					if (!isMicroFace || exportSettings.EnableSaveMicroFace)
					{
						faceItem2 = new RevitExportGeometry.FaceItem();
						point = originalFacePoints[0];
						faceItem2.Points.Add(point);
						point5 = originalFacePoints[2];
						faceItem2.Points.Add(point5);
						point4 = originalFacePoints[3];
						faceItem2.Points.Add(point4);
						// Flags follow the edges 0→2 (the diagonal, default), 2→3 and 3→0.
						faceItem2.EdgeFlags.Add(default(Mesh.FaceEdgeFlags));
						faceItem2.EdgeFlags.Add(originalFaceEdgeFlags[2]);
						faceItem2.EdgeFlags.Add(originalFaceEdgeFlags[3]);
						faceItemList.Add(faceItem2);
					}
				}
			}
		}
	}
}
