/*
 * Keeps an editable mesh of four-slot faces over a shared vertex list, with links both ways: each
 * face holds its Vertex objects and each vertex lists the faces that use it. Triangles are stored
 * as quads that repeat one corner. Vertex.Index and Face.Index are kept equal to list positions by
 * renumbering after every removal, and Copy, Add, RemoveAtFace and JointVertex look items up
 * through them. Editing methods merge duplicate vertices, join triangle pairs into quads, split
 * faces into Triangle values and set edge flags from the angle between neighbouring normals. Walks
 * across shared edges group connected faces and make their winding agree, and fitting methods try
 * to read a Box or a beam box out of the geometry.
 */
namespace ValleLia.Math;

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[Serializable]
public class PolygonMesh
{
	/// <summary>
	/// A mesh vertex: Index mirrors its position in the owning mesh's vertex list, and Faces holds
	/// back-references to the faces linked to it, which AddFace, RemoveAtFace and JointVertex keep
	/// in step.
	/// </summary>
	[Serializable]
	public class Vertex
	{
		public int Index;

		public PointF Point;

		/// <summary>
		/// Filled by the AddFace methods and pruned by RemoveAtFace; neighbour searches in this
		/// class find adjacent faces only through this list, so a face missing here is invisible to
		/// them.
		/// </summary>
		public List<Face> Faces;

		public Vertex()
		{
			Faces = new List<Face>();
		}
	}

	/// <summary>
	/// A face with exactly four vertex slots; a triangle repeats one vertex in two slots, and a
	/// slot can be null after RemoveAtFace clears it or when a face was built from an out-of-range
	/// index without compaction. Flags[k] belongs to the edge running from slot k to slot (k + 1) %
	/// 4.
	/// </summary>
	[Serializable]
	public class Face
	{
		public int Index;

		public Vertex[] Vertexs;

		public Mesh.FaceEdgeFlags[] Flags;

		/// <summary>
		/// Builds two lines that share slot 0 as their E end, with their S ends at two other slots,
		/// and returns the unit vector of Point.Cross of the two line vectors.
		/// </summary>
		public Point Normal
		{
			get
			{
				Line vector = default;
				Line vector2 = default;
				vector.E = Vertexs[0].Point.op_Implicit();
				vector2.E = Vertexs[0].Point.op_Implicit();
				Vertex[] array = Vertexs;
				Vertex vertex = array[1];
				int index = vertex.Index;
				// Chooses the other two slots so a repeated slot is not used: slot 1 equal to slot
				// 0 gives slots 2 and 3, slot 1 equal to slot 2 gives 1 and 3, else 1 and 2. A
				// triangle stored as (a, b, c, c) takes the last branch and uses b and c.
				if (array[0].Index == index)
				{
					vector.S = array[2].Point.op_Implicit();
					vector2.S = Vertexs[3].Point.op_Implicit();
				}
				else if (index == array[2].Index)
				{
					vector.S = vertex.Point.op_Implicit();
					vector2.S = Vertexs[3].Point.op_Implicit();
				}
				else
				{
					vector.S = vertex.Point.op_Implicit();
					vector2.S = Vertexs[2].Point.op_Implicit();
				}
				Point cross = Point.Cross(vector.Vector, vector2.Vector);
				return cross.UnitVector();
			}
		}

		/// <summary>
		/// Averages the distinct non-null corners, each counted only at its last occurrence in slot
		/// order, so (a, b, c, c) returns (a + b + c) / 3 instead of weighting c twice.
		/// </summary>
		public PointF CenterPoint
		{
			get
			{
				Point point = default;
				int count = 0;
				Vertex[] vertexs = Vertexs;
				for (int i = 0; i < 4; i++)
				{
					Vertex vertex = vertexs[i];
					if (vertex == null)
					{
						continue;
					}
					bool duplicated = false;
					for (int j = i + 1; j < 4; j++)
					{
						if (vertex == vertexs[j])
						{
							duplicated = true;
							break;
						}
					}
					if (duplicated)
					{
						continue;
					}
					point.op_AdditionAssignment(vertex.Point.op_Implicit());
					count++;
				}
				Point center = point / (double)count;
				return new PointF(center);
			}
		}

		/// <summary>
		/// Counts distinct non-null corners by reference, in the same way as CenterPoint; 3 marks a
		/// triangle, and values below 3 mark a degenerate face that CheckFaceEdge and JointVertex
		/// remove.
		/// </summary>
		public int VertexCount
		{
			get
			{
				int result = 0;
				Vertex[] vertexs = Vertexs;
				for (int i = 0; i < 4; i++)
				{
					Vertex vertex = vertexs[i];
					if (vertex == null)
					{
						continue;
					}
					bool duplicated = false;
					for (int j = i + 1; j < 4; j++)
					{
						if (vertex == vertexs[j])
						{
							duplicated = true;
							break;
						}
					}
					if (!duplicated)
					{
						result++;
					}
				}
				return result;
			}
		}

		public Face()
		{
			Vertexs = new Vertex[4];
			Flags = new Mesh.FaceEdgeFlags[4];
		}

		/// <summary>
		/// An edge counts as collapsed when the difference of its two corners IsNear 0.001, and the
		/// face is a triangle only when exactly one of the four edges collapses. (a, b, c, c) has
		/// one, while a face with two or more collapsed edges is neither a triangle nor a
		/// rectangle. All four slots must be non-null.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsTriangle()
		{
			int count = 0;
			Vertex[] vertexs = Vertexs;
			PointF vector = vertexs[0].Point - vertexs[1].Point;
			if (vector.IsNear(0.001f))
			{
				count++;
			}
			PointF vector2 = vertexs[1].Point - vertexs[2].Point;
			if (vector2.IsNear(0.001f))
			{
				count++;
			}
			PointF vector3 = vertexs[2].Point - vertexs[3].Point;
			if (vector3.IsNear(0.001f))
			{
				count++;
			}
			PointF vector4 = vertexs[3].Point - vertexs[0].Point;
			if (vector4.IsNear(0.001f))
			{
				count++;
			}
			return count == 1;
		}

		/// <summary>
		/// True only when none of the four edges collapses under the same 0.001 test IsTriangle
		/// uses, so the two tests never both hold for one face.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsRectangle()
		{
			bool result = false;
			Vertex[] vertexs = Vertexs;
			PointF vector = vertexs[0].Point - vertexs[1].Point;
			if (!vector.IsNear(0.001f))
			{
				PointF vector2 = vertexs[1].Point - vertexs[2].Point;
				if (!vector2.IsNear(0.001f))
				{
					PointF vector3 = vertexs[2].Point - vertexs[3].Point;
					if (!vector3.IsNear(0.001f))
					{
						PointF vector4 = vertexs[3].Point - vertexs[0].Point;
						if (!vector4.IsNear(0.001f))
						{
							result = true;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Convenience overload that throws away the split corners and normals and keeps only the
		/// answer.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsRectangleWithTwist()
		{
			int vertexA = 0;
			int vertexB = 0;
			Point normalA = default;
			Point normalB = default;
			return IsRectangleWithTwist(ref vertexA, ref normalA, ref vertexB, ref normalB);
		}

		/// <summary>
		/// Measures how far slot 3 lies off the plane of slots 0, 1 and 2 by the Valvavan of that
		/// plane's unit normal with the offset from slot 0. Within ±0.001 the face counts as flat
		/// and false is returned. Otherwise it is treated as two triangles: a positive value splits
		/// along diagonal 0-2 and reports corners 1 and 3, a negative value splits along diagonal
		/// 1-3 and reports corners 0 and 2, each with the normal of its triangle.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsRectangleWithTwist(ref int vertexA, ref Point normalA, ref int vertexB, ref Point normalB)
		{
			if (!IsRectangle())
			{
				return false;
			}

			var v1 = Vertexs[2].Point - Vertexs[1].Point;
			var v2 = PointF.Cross(Vertexs[1].Point - Vertexs[0].Point, v1);
			// A zero cross product means slots 0, 1 and 2 are collinear, so there is no reference
			// plane and the face is not reported as twisted.
			if (v2.IsEmpty())
			{
				return false;
			}

			v2.op_DivisionAssignment(v2.Length());
			PointF vector = Vertexs[3].Point - Vertexs[0].Point;
			float valvavan = PointF.Valvavan(v2, vector);
			if (valvavan >= 0.001f)
			{
				// normalA reuses the already divided normal of triangle 0-1-2; normalB is the
				// normal of triangle 2-3-0, the other half of the 0-2 split.
				Point point = v2.op_Implicit();
				normalA = point;
				vertexA = 1;
				var v3 = Vertexs[0].Point - Vertexs[3].Point;
				point = PointF.Cross(Vertexs[3].Point - Vertexs[2].Point, v3).op_Implicit();
				normalB = point;
				if (!normalB.IsEmpty())
				{
					normalB.Normalize();
				}
				vertexB = 3;
				return true;
			}
			if (valvavan <= -0.001f)
			{
				// Split along diagonal 1-3: normalA comes from triangle 3-0-1 around corner 0 and
				// normalB from triangle 1-2-3 around corner 2, each normalised only when not
				// empty.
				PointF v4 = Vertexs[1].Point - Vertexs[0].Point;
				Point point = PointF.Cross(Vertexs[0].Point - Vertexs[3].Point, v4).op_Implicit();
				normalA = point;
				if (!normalA.IsEmpty())
				{
					normalA.Normalize();
				}
				vertexA = 0;
				PointF v5 = Vertexs[3].Point - Vertexs[2].Point;
				point = PointF.Cross(Vertexs[2].Point - Vertexs[1].Point, v5).op_Implicit();
				normalB = point;
				if (!normalB.IsEmpty())
				{
					normalB.Normalize();
				}
				vertexB = 2;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the unit normal at corner index. It first rotates the slot order so the
		/// reference triangle index0-index1-index2 does not begin on a collapsed edge. For a
		/// twisted quad it then switches to the normal of the half that holds the requested corner,
		/// using the same diagonals as IsRectangleWithTwist. For a flat face every index gives the
		/// same normal.
		/// </summary>
		public Point GetNormal(int index)
		{
			int index0 = 0;
			int index1 = 1;
			int index2 = 2;
			int index3 = 3;
			Vertex[] vertexs = Vertexs;
			PointF vector01 = vertexs[0].Point - vertexs[1].Point;
			bool near01 = vector01.IsNear(0.001f);
			PointF vector12 = vertexs[1].Point - vertexs[2].Point;
			bool near12 = vector12.IsNear(0.001f);
			// Rotation is considered only when edge 0-1 or 1-2 collapses. For example (a, a, b, c)
			// has only edge 0-1 collapsed, so it is rotated to start at slot 1 and the reference
			// triangle becomes a, b, c.
			if (near01 || near12)
			{
				PointF vector23 = vertexs[2].Point - vertexs[3].Point;
				bool near23 = vector23.IsNear(0.001f);
				PointF vector30 = vertexs[3].Point - vertexs[0].Point;
				bool near30 = vector30.IsNear(0.001f);
				if (near01)
				{
					if (!near12)
					{
						if (!near23)
						{
							index0 = 1;
							index1 = 2;
							index2 = 3;
							index3 = 0;
						}
					}
					else if (!near23 && !near30)
					{
						index0 = 2;
						index1 = 3;
						index2 = 0;
						index3 = 1;
					}
				}
				else if (!near23)
				{
					if (!near30)
					{
						index0 = 2;
						index1 = 3;
						index2 = 0;
						index3 = 1;
					}
				}
				else if (!near30)
				{
					index0 = 3;
					index1 = 0;
					index2 = 1;
					index3 = 2;
				}
			}
			// Cross of the first two edges from index0; when it is empty the zero vector is
			// returned as it is, without any twist handling.
			PointF side = vertexs[index2].Point - vertexs[index1].Point;
			var normal = PointF.Cross(vertexs[index1].Point - vertexs[index0].Point, side);
			if (!normal.IsEmpty())
			{
				normal.op_DivisionAssignment(normal.Length());
				PointF vector = vertexs[index3].Point - vertexs[index0].Point;
				float valvavan = PointF.Valvavan(normal, vector);
				// Positive offset means a split on diagonal index0-index2: corners index2 and
				// index3 take the normal of triangle index2-index3-index0, and the other corners
				// keep the reference triangle's normal.
				if (valvavan >= 0.001f)
				{
					if (index2 == index || index3 == index)
					{
						PointF side2 = vertexs[index0].Point - vertexs[index3].Point;
						normal = PointF.Cross(vertexs[index3].Point - vertexs[index2].Point, side2);
						if (!normal.IsEmpty())
						{
							normal.op_DivisionAssignment(normal.Length());
						}
					}
				}
				else if (valvavan <= -0.001f)
				{
					// Negative offset means a split on diagonal index1-index3: corners index0 and
					// index3 get triangle index3-index0-index1, and corners index1 and index2 get
					// triangle index1-index2-index3.
					if (index1 != index && index2 != index)
					{
						PointF side2 = vertexs[index1].Point - vertexs[index0].Point;
						normal = PointF.Cross(vertexs[index0].Point - vertexs[index3].Point, side2);
						if (!normal.IsEmpty())
						{
							normal.op_DivisionAssignment(normal.Length());
						}
					}
					else
					{
						PointF side2 = vertexs[index3].Point - vertexs[index2].Point;
						normal = PointF.Cross(vertexs[index2].Point - vertexs[index1].Point, side2);
						if (!normal.IsEmpty())
						{
							normal.op_DivisionAssignment(normal.Length());
						}
					}
				}
			}
			return normal.op_Implicit();
		}

		/// <summary>
		/// Returns two normals for a twisted quad, the corner-A half first and the corner-B half
		/// second, and otherwise a one-element array holding Normal; callers loop over every entry.
		/// </summary>
		public Point[] GetNormals()
		{
			int vertexA = 0;
			int vertexB = 0;
			Point normalA = default;
			Point normalB = default;
			if (IsRectangleWithTwist(ref vertexA, ref normalA, ref vertexB, ref normalB))
			{
				return new[]
				{
					normalA,
					normalB
				};
			}
			return new[]
			{
				Normal
			};
		}

		/// <summary>
		/// Returns triangle areas: two values for a twisted quad, one for a triangle, and a single
		/// 0 for a flat quad or any other shape. Each area is half a diagonal or base length times
		/// a height. The height is the sine of the Point.Angle result, converted from degrees,
		/// times the adjacent side length.
		/// </summary>
		public double[] GetSizes()
		{
			double[] result;
			int vertexA = 0;
			int vertexB = 0;
			Point normalA = default;
			Point normalB = default;
			if (IsRectangleWithTwist(ref vertexA, ref normalA, ref vertexB, ref normalB))
			{
				result = new double[2];
				// Halves of diagonal 0-2: result[0] is the triangle at corner 1 and result[1] the
				// one at corner 3, in the same order as normalA and normalB.
				if (vertexA == 1)
				{
					PointF diagonal = Vertexs[0].Point - Vertexs[2].Point;
					float diagonalLength = diagonal.Length();
					PointF diagonalVector = Vertexs[2].Point - Vertexs[0].Point;
					PointF side1 = Vertexs[1].Point - Vertexs[0].Point;
					double angle1 = Point.Angle(side1.op_Implicit(), diagonalVector.op_Implicit());
					PointF side2 = Vertexs[3].Point - Vertexs[0].Point;
					double angle2 = Point.Angle(side2.op_Implicit(), diagonalVector.op_Implicit());
					double height1 = System.Math.Sin(angle1 / 180.0 * System.Math.PI) * side1.Length();
					double height2 = System.Math.Sin(angle2 / 180.0 * System.Math.PI) * side2.Length();
					result[0] = height1 * diagonalLength * 0.5;
					result[1] = height2 * diagonalLength * 0.5;
				}
				else
				{
					PointF diagonal = Vertexs[1].Point - Vertexs[3].Point;
					float diagonalLength = diagonal.Length();
					PointF diagonalVector = Vertexs[3].Point - Vertexs[1].Point;
					PointF side1 = Vertexs[0].Point - Vertexs[1].Point;
					double angle1 = Point.Angle(side1.op_Implicit(), diagonalVector.op_Implicit());
					PointF side2 = Vertexs[2].Point - Vertexs[1].Point;
					double angle2 = Point.Angle(side2.op_Implicit(), diagonalVector.op_Implicit());
					double height1 = System.Math.Sin(angle1 / 180.0 * System.Math.PI) * side1.Length();
					double height2 = System.Math.Sin(angle2 / 180.0 * System.Math.PI) * side2.Length();
					result[0] = height1 * diagonalLength * 0.5;
					result[1] = height2 * diagonalLength * 0.5;
				}
			}
			else if (IsTriangle())
			{
				// Picks the three distinct corners from the first collapsed edge in slot order;
				// index is the corner where the angle between base and other side is measured.
				int index = 0;
				int index2 = 0;
				int index3 = 0;
				Vertex[] vertexs = Vertexs;
				PointF vector01 = vertexs[0].Point - vertexs[1].Point;
				bool near01 = vector01.IsNear(0.001f);
				PointF vector12 = vertexs[1].Point - vertexs[2].Point;
				bool near12 = vector12.IsNear(0.001f);
				PointF vector23 = vertexs[2].Point - vertexs[3].Point;
				bool near23 = vector23.IsNear(0.001f);
				PointF vector30 = vertexs[3].Point - vertexs[0].Point;
				bool near30 = vector30.IsNear(0.001f);
				if (near01)
				{
					index = 1;
					index2 = 2;
					index3 = 3;
				}
				else if (near12)
				{
					index = 0;
					index2 = 2;
					index3 = 3;
				}
				else if (near23)
				{
					index = 0;
					index2 = 1;
					index3 = 3;
				}
				else if (near30)
				{
					index = 0;
					index2 = 1;
					index3 = 2;
				}
				result = new double[1];
				PointF baseSide = vertexs[index].Point - vertexs[index2].Point;
				float baseLength = baseSide.Length();
				PointF side = vertexs[index3].Point - vertexs[index].Point;
				PointF baseVector = vertexs[index2].Point - vertexs[index].Point;
				// Worked example: a base of length 4, and another side of length 3 at 90 degrees
				// to it, give a height of sin(90°)·3 = 3 and an area of 0.5·4·3 = 6.
				double angle = Point.Angle(baseVector.op_Implicit(), side.op_Implicit());
				PointF otherSide = vertexs[index3].Point - vertexs[index].Point;
				double height = System.Math.Sin(angle / 180.0 * System.Math.PI) * otherSide.Length();
				result[0] = baseLength * height * 0.5;
			}
			else
			{
				result = new double[1];
				result[0] = 0.0;
			}
			return result;
		}

		/// <summary>
		/// Intersects the ray from point along vector with the plane of the face through slot 0,
		/// then reports whether the hit lies inside the face and not behind the ray's start. When
		/// Normal.IsVertical(vector) holds it returns false without writing crossPoint; otherwise
		/// crossPoint gets the plane hit even when the result is false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetCrossPoint(Point vector, Point point, ref PointF crossPoint)
		{
			Point normal = Normal;
			if (normal.IsVertical(vector))
			{
				return false;
			}
			var direction = new PointF(vector);
			var origin = new PointF(point);
			var planeNormal = new PointF(Normal);
			PointF projected = PointF.ProjectToPlane(Vertexs[0].Point, planeNormal, origin, direction);
			bool result = true;
			// Inside test: for each non-collapsed edge, side is a 2-D cross value of the edge and
			// the hit. It is taken in the XY plane when normal Z is not near zero, else in YZ when
			// X is not near zero, else in XZ, and its sign is flipped when that normal component
			// is negative. A negative side on any edge rejects the hit, so the test expects the
			// corners to run the same way round as the normal.
			for (int i = 0; i < 4; i++)
			{
				Vertex[] vertexs = Vertexs;
				PointF start = vertexs[i].Point;
				PointF end = vertexs[(i + 1) % 4].Point;
				PointF edge = start - end;
				if (edge.Length() < 0.001f)
				{
					continue;
				}
				PointF toCross = projected - start;
				PointF toCrossUnit = toCross / toCross.Length();
				PointF toEnd = end - start;
				PointF difference = toEnd / toEnd.Length() - toCrossUnit;
				// When the hit lies in the edge's direction from start and no farther than the
				// edge's end, it sits on the edge itself and the edge is skipped, so hits on the
				// boundary count as inside.
				if (difference.IsNear(0.001f))
				{
					PointF edgeVector = end - start;
					PointF crossVector = projected - start;
					if (edgeVector.Length() >= crossVector.Length())
					{
						continue;
					}
				}

				float side;
				normal = Normal;
				if (!Calc.IsNearZero(normal.Z))
				{
					float x = start.X;
					float y = start.Y;
					side = (float)(((double)projected.Y - y) * ((double)end.X - x) - ((double)end.Y - y) * ((double)projected.X - x));
					normal = Normal;
					if (normal.Z < 0.0)
					{
						side *= -1f;
					}
				}
				else
				{
					normal = Normal;
					if (!Calc.IsNearZero(normal.X))
					{
						float z = start.Z;
						float y = start.Y;
						side = (float)(((double)projected.Z - z) * ((double)end.Y - y) - ((double)end.Z - z) * ((double)projected.Y - y));
						normal = Normal;
						if (normal.X < 0.0)
						{
							side *= -1f;
						}
					}
					else
					{
						float z = start.Z;
						float x = start.X;
						side = (float)(((double)end.Z - z) * ((double)projected.X - x) - ((double)projected.Z - z) * ((double)end.X - x));
						normal = Normal;
						if (normal.Y < 0.0)
						{
							side *= -1f;
						}
					}
				}

				if (side < 0f)
				{
					result = false;
					break;
				}
			}
			PointF rayOrigin = default;
			rayOrigin.X = (float)point.X;
			rayOrigin.Y = (float)point.Y;
			rayOrigin.Z = (float)point.Z;
			PointF toCrossPoint = projected - rayOrigin;
			// A hit more than 90 degrees away from the ray direction lies behind point and is
			// rejected.
			if (Point.Angle(vector, toCrossPoint.op_Implicit()) > 90.0)
			{
				result = false;
			}
			crossPoint = projected;
			return result;
		}

		/// <summary>
		/// Compares references, so when two slots hold the same vertex the first slot is returned;
		/// -1 when the vertex is not used.
		/// </summary>
		public int GetVertexIndex(Vertex vertex)
		{
			Vertex[] vertexs = Vertexs;
			for (int i = 0; i < 4; i++)
			{
				if (vertexs[i] == vertex)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Splits the face into Triangle values: one for a triangle (slots 0, 1, 2), two for a
		/// four-corner face, none for any other shape. A twisted quad uses the diagonal that
		/// IsRectangleWithTwist chose, and a flat quad is always split along diagonal 1-3.
		/// </summary>
		public List<Triangle> GetTriangles()
		{
			var result = new List<Triangle>();
			if (IsTriangle())
			{
				var triangle = default(Triangle);
				Point c = Vertexs[2].Point.op_Implicit();
				Point b = Vertexs[1].Point.op_Implicit();
				Point a = Vertexs[0].Point.op_Implicit();
				triangle.SetPoint(a, b, c);
				result.Add(triangle);
			}
			else if (IsRectangle())
			{
				int vertexA = 0;
				int vertexB = 0;
				Point normalA = default;
				Point normalB = default;
				if (!IsRectangleWithTwist(ref vertexA, ref normalA, ref vertexB, ref normalB))
				{
					vertexA = 0;
					vertexB = 2;
				}
				var triangle2 = default(Triangle);
				if (vertexA == 1)
				{
					Point c = Vertexs[2].Point.op_Implicit();
					Point b = Vertexs[1].Point.op_Implicit();
					Point a = Vertexs[0].Point.op_Implicit();
					triangle2.SetPoint(a, b, c);
					result.Add(triangle2);
					// The second half is triangle 2-3-0, passed to SetPoint as c2, b2, a2 so it
					// keeps the quad's winding.
					Point a2 = Vertexs[0].Point.op_Implicit();
					Point b2 = Vertexs[3].Point.op_Implicit();
					Point c2 = Vertexs[2].Point.op_Implicit();
					triangle2.SetPoint(c2, b2, a2);
					result.Add(triangle2);
					return result;
				}
				// Diagonal 1-3, used for flat quads and for twists reported at corner 0: triangles
				// 1-2-3 and 3-0-1.
				Point c3 = Vertexs[3].Point.op_Implicit();
				Point b3 = Vertexs[2].Point.op_Implicit();
				Point a3 = Vertexs[1].Point.op_Implicit();
				triangle2.SetPoint(a3, b3, c3);
				result.Add(triangle2);
				Point c4 = Vertexs[1].Point.op_Implicit();
				Point b4 = Vertexs[0].Point.op_Implicit();
				Point a4 = Vertexs[3].Point.op_Implicit();
				triangle2.SetPoint(a4, b4, c4);
				result.Add(triangle2);
			}
			return result;
		}
	}

	/// <summary>
	/// A candidate link found while walking across an edge. Face2 is the neighbour, and
	/// Face2Vindex1 and Face2Vindex2 are the slots of the shared edge in it. IsReverse is set when
	/// the neighbour runs the edge in the same direction, so its winding disagrees. IsContains is
	/// set when the neighbour is still in the unvisited list.
	/// </summary>
	private class FaceConnect
	{
		/// <summary>
		/// Resume point for FaceDirectionFixToVertex: the face to go back to, the next edge
		/// position to examine and the slot rotation in effect for it.
		/// </summary>
		public class StackNode
		{
			public Face Face1;

			public int Face1StartIndex;

			public int Face1OffsetIndex;
		}

		public Face Face2;

		public int Face2Vindex1;

		public int Face2Vindex2;

		public bool IsReverse;

		public bool IsContains;
	}

	/// <summary>
	/// The faces gathered into one connected group by FaceDirectionFixToVertex.
	/// </summary>
	private class FacesObject
	{
		public List<Face> Faces;

		public FacesObject()
		{
			Faces = new List<Face>();
		}
	}

	/// <summary>
	/// Ordered by ascending X as long as vertices are added with isSort; each Vertex.Index must
	/// equal its position in this list.
	/// </summary>
	private List<Vertex> vertexs;

	/// <summary>
	/// Each Face.Index must equal its position in this list; RemoveAtFace renumbers the faces after
	/// every removal.
	/// </summary>
	private List<Face> faces;

	public int VertexCount => vertexs.Count;

	public int FaceCount => faces.Count;

	/// <summary>
	/// Centre of all vertex positions as PointArray.CenterPoint computes it; FaceDirectionFix and
	/// DivideEachObject pass it to the walk as the reference point.
	/// </summary>
	public PointF CenterPoint
	{
		get
		{
			var pointArray = new PointArray();
			for (int i = 0; i < VertexCount; i++)
			{
				Point item = vertexs[i].Point.op_Implicit();
				pointArray.Add(item);
			}
			Point centerPoint = pointArray.CenterPoint;
			return new PointF(centerPoint);
		}
	}

	public List<Vertex> Vertexs => vertexs;

	public List<Face> Faces => faces;

	/// <summary>
	/// The capacities only preallocate the two lists; both meshes start empty.
	/// </summary>
	public PolygonMesh(int vertexsCapacity, int facesCapacity)
	{
		vertexs = new List<Vertex>(vertexsCapacity);
		faces = new List<Face>(facesCapacity);
	}

	public PolygonMesh()
	{
		vertexs = new List<Vertex>();
		faces = new List<Face>();
	}

	/// <summary>
	/// A deep copy through Copy: the clone gets its own Vertex and Face objects and links.
	/// </summary>
	public PolygonMesh Clone()
	{
		var polygonMesh = new PolygonMesh();
		polygonMesh.Copy(this);
		return polygonMesh;
	}

	/// <summary>
	/// Deep-copies another mesh's topology. New Vertex and Face objects are created, and links are
	/// rebuilt through their Index values, so every vertex and face Index in the source must equal
	/// its list position. This mesh's previous contents are dropped, and null face slots stay null.
	/// </summary>
	public void Copy(PolygonMesh polygonMesh)
	{
		vertexs = new List<Vertex>(polygonMesh.vertexs.Count);
		faces = new List<Face>(polygonMesh.faces.Count);
		foreach (Vertex sourceVertex in polygonMesh.vertexs)
		{
			var vertex = new Vertex();
			vertex.Index = sourceVertex.Index;
			vertex.Point = sourceVertex.Point;
			vertexs.Add(vertex);
		}
		foreach (Face sourceFace in polygonMesh.faces)
		{
			var face = new Face();
			face.Index = sourceFace.Index;
			face.Vertexs = new Vertex[sourceFace.Vertexs.Length];
			for (int i = 0; i < sourceFace.Vertexs.Length; i++)
			{
				Vertex sourceVertex = sourceFace.Vertexs[i];
				if (sourceVertex != null)
				{
					face.Vertexs[i] = vertexs[sourceVertex.Index];
				}
			}
			face.Flags = new Mesh.FaceEdgeFlags[sourceFace.Flags.Length];
			for (int j = 0; j < sourceFace.Flags.Length; j++)
			{
				face.Flags[j] = sourceFace.Flags[j];
			}
			faces.Add(face);
		}
		// Back-references are rebuilt only after all faces exist, mapping each source face to the
		// new face with the same Index.
		for (int k = 0; k < vertexs.Count; k++)
		{
			Vertex vertex = vertexs[k];
			foreach (Face sourceFace in polygonMesh.vertexs[k].Faces)
			{
				vertex.Faces.Add(faces[sourceFace.Index]);
			}
		}
	}

	/// <summary>
	/// Appends every face of a Mesh. Points are merged into existing vertices through the
	/// exact-equality AddVertex with isSort, and face.Edges is split into four per-edge flags by
	/// masking and shifting. A null mesh is ignored.
	/// </summary>
	public void Add(Mesh mesh)
	{
		if (mesh != null)
		{
			for (int i = 0; i < mesh.Faces.Count; i++)
			{
				Mesh.Face face = mesh.Faces[i];
				ushort edges = face.Edges;
				var edge3 = (Mesh.FaceEdgeFlags)(ushort)((edges & 0x888F) >> 3);
				var edge2 = (Mesh.FaceEdgeFlags)(ushort)((edges & 0x4444) >> 2);
				var edge1 = (Mesh.FaceEdgeFlags)(ushort)((edges & 0x2222) >> 1);
				var edge0 = (Mesh.FaceEdgeFlags)(ushort)(edges & 0x1111);
				var vert3 = face.Vertexs[3];
				var vert2 = face.Vertexs[2];
				var vert1 = face.Vertexs[1];
				var vert0 = face.Vertexs[0];
				AddFace(AddVertex(vert0.Point, isSort: true), AddVertex(vert1.Point, isSort: true), AddVertex(vert2.Point, isSort: true), AddVertex(vert3.Point, isSort: true), edge0, edge1, edge2, edge3);
			}
		}
	}

	/// <summary>
	/// Appends another mesh's vertices without merging, after this mesh's own, shifting every index
	/// by the old VertexCount, then re-creates its faces with copied flags. With 10 vertices here,
	/// source vertex 2 becomes vertex 12. Faces go through AddFace, so their null slots are
	/// compacted and padded instead of kept.
	/// </summary>
	public void Add(PolygonMesh polygonMesh)
	{
		if (polygonMesh == null)
		{
			return;
		}

		int offset = VertexCount;
		for (int i = 0; i < polygonMesh.VertexCount; i++)
		{
			Vertex item = new Vertex();
			item.Point = polygonMesh.vertexs[i].Point;
			item.Index = polygonMesh.vertexs[i].Index + offset;
			vertexs.Add(item);
		}

		for (int j = 0; j < polygonMesh.FaceCount; j++)
		{
			Face face = polygonMesh.faces[j];
			var vertex = face.Vertexs[3];
			Vertex vertex3 = (vertex != null) ? vertexs[vertex.Index + offset] : null;
			vertex = face.Vertexs[2];
			Vertex vertex2 = (vertex != null) ? vertexs[vertex.Index + offset] : null;
			vertex = face.Vertexs[1];
			Vertex vertex1 = (vertex != null) ? vertexs[vertex.Index + offset] : null;
			vertex = face.Vertexs[0];
			Vertex vertex0 = (vertex != null) ? vertexs[vertex.Index + offset] : null;
			Mesh.FaceEdgeFlags[] flags = face.Flags;
			AddFace(vertex0, vertex1, vertex2, vertex3, flags[0], flags[1], flags[2], flags[3]);
		}
	}

	/// <summary>
	/// With isSort it walks the list, which must already be sorted by X, and reuses the first
	/// vertex whose difference from point IsNear epsilon. Otherwise it inserts a new vertex before
	/// the first vertex with larger X and keeps looping only to renumber the shifted vertices.
	/// Without isSort, or when no vertex has larger X, the point is appended. With X values 1, 3, 5
	/// and a point at X 4, the point goes in at position 2 and the old X 5 vertex becomes Index 3.
	/// </summary>
	public Vertex AddVertex(PointF point, float epsilon, [MarshalAs(UnmanagedType.U1)] bool isSort)
	{
		Vertex vertex = null;
		if (isSort)
		{
			for (int i = 0; i < VertexCount; i++)
			{
				Vertex current = vertexs[i];
				if (vertex == null)
				{
					PointF vector = point - current.Point;
					if (vector.IsNear(epsilon))
					{
						vertex = current;
						break;
					}
					if (point.X < current.Point.X)
					{
						vertex = new Vertex();
						vertex.Point = point;
						vertex.Index = i;
						vertexs.Insert(i, vertex);
					}
				}
				else
				{
					current.Index = i;
				}
			}
		}
		if (vertex == null)
		{
			vertex = new Vertex();
			vertex.Index = VertexCount;
			vertex.Point = point;
			vertexs.Add(vertex);
		}
		return vertex;
	}

	/// <summary>
	/// Same as the epsilon overload, except that an existing vertex is reused only when its point
	/// compares equal with ==.
	/// </summary>
	public Vertex AddVertex(PointF point, [MarshalAs(UnmanagedType.U1)] bool isSort)
	{
		Vertex vertex = null;
		if (isSort)
		{
			for (int i = 0; i < VertexCount; i++)
			{
				Vertex current = vertexs[i];
				if (vertex == null)
				{
					if (point == current.Point)
					{
						vertex = current;
						break;
					}
					if (point.X < current.Point.X)
					{
						vertex = new Vertex();
						vertex.Point = point;
						vertex.Index = i;
						vertexs.Insert(i, vertex);
					}
				}
				else
				{
					current.Index = i;
				}
			}
		}
		if (vertex == null)
		{
			vertex = new Vertex();
			vertex.Index = VertexCount;
			vertex.Point = point;
			vertexs.Add(vertex);
		}
		return vertex;
	}

	/// <summary>
	/// Turns each out-of-range index into a null corner, which the Vertex overload then compacts
	/// away.
	/// </summary>
	public void AddFace(int index0, int index1, int index2, int index3, Mesh.FaceEdgeFlags edge0,
		Mesh.FaceEdgeFlags edge1, Mesh.FaceEdgeFlags edge2, Mesh.FaceEdgeFlags edge3)
	{
		Vertex vertex = null;
		Vertex vertex2 = null;
		Vertex vertex3 = null;
		Vertex vertex4 = null;
		if (index0 >= 0 && index0 < vertexs.Count)
		{
			vertex = vertexs[index0];
		}
		if (index1 >= 0 && index1 < vertexs.Count)
		{
			vertex2 = vertexs[index1];
		}
		if (index2 >= 0 && index2 < vertexs.Count)
		{
			vertex3 = vertexs[index2];
		}
		if (index3 >= 0 && index3 < vertexs.Count)
		{
			vertex4 = vertexs[index3];
		}
		AddFace(vertex, vertex2, vertex3, vertex4, edge0, edge1, edge2, edge3);
	}

	/// <summary>
	/// Drops null corners together with their flags and pads the rest to four by repeating the last
	/// corner and flag. It then appends the face with Index = FaceCount and links it into each
	/// corner's Faces. For example (a, b, c, null) becomes (a, b, c, c), with edge 3 reusing edge
	/// 2's flag; all-null input adds nothing.
	/// </summary>
	public void AddFace(Vertex vertex0, Vertex vertex1, Vertex vertex2, Vertex vertex3, Mesh.FaceEdgeFlags edge0,
		Mesh.FaceEdgeFlags edge1, Mesh.FaceEdgeFlags edge2, Mesh.FaceEdgeFlags edge3)
	{
		List<Vertex> list = new List<Vertex>();
		List<Mesh.FaceEdgeFlags> edgeFlags = new List<Mesh.FaceEdgeFlags>();
		if (vertex0 != null)
		{
			list.Add(vertex0);
			edgeFlags.Add(edge0);
		}
		if (vertex1 != null)
		{
			list.Add(vertex1);
			edgeFlags.Add(edge1);
		}
		if (vertex2 != null)
		{
			list.Add(vertex2);
			edgeFlags.Add(edge2);
		}
		if (vertex3 != null)
		{
			list.Add(vertex3);
			edgeFlags.Add(edge3);
		}
		if (list.Count == 0)
		{
			return;
		}
		while (list.Count < 4)
		{
			list.Add(list[list.Count - 1]);
			edgeFlags.Add(edgeFlags[edgeFlags.Count - 1]);
		}
		var face = new Face();
		face.Index = FaceCount;
		face.Vertexs[0] = list[0];
		face.Vertexs[1] = list[1];
		face.Vertexs[2] = list[2];
		face.Vertexs[3] = list[3];
		face.Flags[0] = edgeFlags[0];
		face.Flags[1] = edgeFlags[1];
		face.Flags[2] = edgeFlags[2];
		face.Flags[3] = edgeFlags[3];
		faces.Add(face);
		list[0].Faces.Add(face);
		list[1].Faces.Add(face);
		list[2].Faces.Add(face);
		list[3].Faces.Add(face);
	}

	/// <summary>
	/// Unlike AddFace, keeps each corner in its given slot with no compaction or padding: an
	/// out-of-range index leaves that slot null, and only the filled slots are linked back to the
	/// face.
	/// </summary>
	public void AddSafeFace(int index0, int index1, int index2, int index3, Mesh.FaceEdgeFlags edge0,
		Mesh.FaceEdgeFlags edge1, Mesh.FaceEdgeFlags edge2, Mesh.FaceEdgeFlags edge3)
	{
		var face = new Face();
		face.Index = FaceCount;
		if (index0 >= 0 && index0 < vertexs.Count)
		{
			face.Vertexs[0] = vertexs[index0];
			face.Vertexs[0].Faces.Add(face);
		}
		if (index1 >= 0 && index1 < vertexs.Count)
		{
			face.Vertexs[1] = vertexs[index1];
			face.Vertexs[1].Faces.Add(face);
		}
		if (index2 >= 0 && index2 < vertexs.Count)
		{
			face.Vertexs[2] = vertexs[index2];
			face.Vertexs[2].Faces.Add(face);
		}
		if (index3 >= 0 && index3 < vertexs.Count)
		{
			face.Vertexs[3] = vertexs[index3];
			face.Vertexs[3].Faces.Add(face);
		}
		face.Flags[0] = edge0;
		face.Flags[1] = edge1;
		face.Flags[2] = edge2;
		face.Flags[3] = edge3;
		faces.Add(face);
	}

	/// <summary>
	/// Adds four points, merging them into existing vertices only when exactly equal, and builds a
	/// face whose four edges are all Line.
	/// </summary>
	public void AddVertexAndFace(PointF point0, PointF point1, PointF point2, PointF point3)
	{
		Vertex item = AddVertex(point0, isSort: true);
		Vertex item2 = AddVertex(point1, isSort: true);
		Vertex item3 = AddVertex(point2, isSort: true);
		Vertex item4 = AddVertex(point3, isSort: true);
		AddFace(item, item2, item3, item4, Mesh.FaceEdgeFlags.Line, Mesh.FaceEdgeFlags.Line, Mesh.FaceEdgeFlags.Line, Mesh.FaceEdgeFlags.Line);
	}

	/// <summary>
	/// Overwrites a vertex position in place; faces see the new position because they hold the same
	/// Vertex object. An index outside the list throws.
	/// </summary>
	public void SetAtPoint(int index, Point point)
	{
		var value = new PointF(point);
		vertexs[index].Point = value;
	}

	public void SetAtEdgeFlag(int faceIndex, int index, Mesh.FaceEdgeFlags edgeFlag)
	{
		faces[faceIndex].Flags[index] = edgeFlag;
	}

	public Vertex GetAtVertex(int index)
	{
		return vertexs[index];
	}

	public Face GetAtFace(int index)
	{
		return faces[index];
	}

	/// <summary>
	/// Removes every face whose Index appears in the vertex's Faces, then the vertex itself, and
	/// renumbers the remaining vertices. Faces are scanned from the end because RemoveAtFace shifts
	/// later faces down. An out-of-range index does nothing.
	/// </summary>
	public void RemoveAtVertex(int index)
	{
		if (index >= 0 && index < vertexs.Count)
		{
			Vertex vertex = vertexs[index];
			if (vertex != null)
			{
				for (int faceIndex = FaceCount - 1; faceIndex >= 0; faceIndex--)
				{
					for (int j = vertex.Faces.Count - 1; j >= 0; j--)
					{
						if (faces[faceIndex].Index == vertex.Faces[j].Index)
						{
							RemoveAtFace(faceIndex);
							break;
						}
					}
				}
				vertexs.RemoveAt(index);
				for (int i = 0; i < VertexCount; i++)
				{
					vertexs[i].Index = i;
				}
			}
		}
	}

	/// <summary>
	/// Unlinks the face from each corner's Faces by comparing Index with index, clears its slots,
	/// removes it and renumbers later faces so Index keeps matching position. The comparison relies
	/// on that rule already holding on entry.
	/// </summary>
	public void RemoveAtFace(int index)
	{
		if (index >= 0 && index < faces.Count)
		{
			Face face = faces[index];
			if (face != null)
			{
				for (int i = 0; i < 4; i++)
				{
					if (faces[index].Vertexs[i] != null)
					{
						for (int j = faces[index].Vertexs[i].Faces.Count - 1; j >= 0; j--)
						{
							if (faces[index].Vertexs[i].Faces[j].Index == index)
							{
								faces[index].Vertexs[i].Faces.RemoveAt(j);
							}
						}
						faces[index].Vertexs[i] = null;
					}
				}
				faces.RemoveAt(index);
				for (int k = 0; k < FaceCount; k++)
				{
					faces[k].Index = k;
				}
			}
		}
	}

	/// <summary>
	/// Flips the winding by swapping slots 1 and 3, giving order 0, 3, 2, 1, and moves each flag
	/// with its edge. New edge 0 (0-3) takes old flag 3, new edge 1 (3-2) takes old flag 2, new
	/// edge 2 (2-1) takes old flag 1 and new edge 3 (1-0) takes old flag 0. A null face is ignored.
	/// </summary>
	public void ReverseAtFace(Face face)
	{
		if (face != null)
		{
			Vertex[] faceVertexs = face.Vertexs;
			Vertex vertex = faceVertexs[1];
			faceVertexs[1] = faceVertexs[3];
			face.Vertexs[3] = vertex;
			Mesh.FaceEdgeFlags[] flags = face.Flags;
			Mesh.FaceEdgeFlags edgeFlag0 = flags[0];
			Mesh.FaceEdgeFlags edgeFlag1 = flags[1];
			flags[0] = flags[3];
			flags = face.Flags;
			flags[1] = flags[2];
			face.Flags[3] = edgeFlag0;
			face.Flags[2] = edgeFlag1;
		}
	}

	/// <summary>
	/// Unlike the Face overload, which ignores null, this one throws for an index outside the face
	/// list.
	/// </summary>
	public void ReverseAtFace(int index)
	{
		Face face = faces[index];
		ReverseAtFace(face);
	}

	/// <summary>
	/// Merges face index0 into face index1. Shared corners are collected, then the unshared corners
	/// of both faces in slot order. The result, padded to four corners, replaces face index1's
	/// slots, and face index0 is removed. Nothing changes when the indices match, the faces share
	/// no vertex, or fewer than three corners would be left.
	/// </summary>
	public void JoinFace(int index0, int index1)
	{
		if (index0 == index1)
		{
			return;
		}
		Face face = faces[index0];
		Face face2 = faces[index1];
		var sharedVertexs = new List<Vertex>();
		var faceIndexes = new List<int>();
		var faceIndexes2 = new List<int>();
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				if (face.Vertexs[i] != face2.Vertexs[j])
				{
					continue;
				}
				bool exists = false;
				for (int k = 0; k < sharedVertexs.Count; k++)
				{
					if (sharedVertexs[k] == face.Vertexs[i])
					{
						exists = true;
						break;
					}
				}
				if (exists)
				{
					continue;
				}
				sharedVertexs.Add(face.Vertexs[i]);
				faceIndexes.Add(i);
				faceIndexes2.Add(j);
			}
		}
		if (sharedVertexs.Count <= 0)
		{
			return;
		}
		var otherVertexs = new List<Vertex>();
		var otherFlags = new List<Mesh.FaceEdgeFlags>();
		for (int i = 0; i < 4; i++)
		{
			bool isOther = true;
			for (int j = 0; j < sharedVertexs.Count; j++)
			{
				if (face.Vertexs[i] == sharedVertexs[j])
				{
					isOther = false;
					break;
				}
			}
			bool added = false;
			for (int k = 0; k < otherVertexs.Count; k++)
			{
				if (face.Vertexs[i] == otherVertexs[k])
				{
					added = true;
					break;
				}
			}
			if (isOther && !added)
			{
				otherVertexs.Add(face.Vertexs[i]);
				otherFlags.Add(face.Flags[i]);
				faceIndexes.Add(i);
			}
		}
		for (int i = 0; i < 4; i++)
		{
			bool isOther = true;
			for (int j = 0; j < sharedVertexs.Count; j++)
			{
				if (face2.Vertexs[i] == sharedVertexs[j])
				{
					isOther = false;
					break;
				}
			}
			bool added = false;
			for (int k = 0; k < otherVertexs.Count; k++)
			{
				if (face2.Vertexs[i] == otherVertexs[k])
				{
					added = true;
					break;
				}
			}
			if (isOther && !added)
			{
				otherVertexs.Add(face2.Vertexs[i]);
				otherFlags.Add(face2.Flags[i]);
				faceIndexes2.Add(i);
			}
		}
		// A single shared vertex with more than four other corners cannot fit into four slots, so
		// the join is abandoned.
		if (4 < otherVertexs.Count && sharedVertexs.Count == 1)
		{
			return;
		}
		// With two or fewer unshared corners the shared ones are moved back into the corner list,
		// so two faces over the same three points keep those three points as corners.
		if (otherVertexs.Count <= 2)
		{
			for (int i = 0; i < sharedVertexs.Count; i++)
			{
				otherVertexs.Add(sharedVertexs[i]);
			}
			sharedVertexs.Clear();
		}
		if (otherVertexs.Count <= 2)
		{
			return;
		}
		// Three unshared plus two shared corners make five, so one shared vertex must go. The
		// angles between matching edge directions of the two faces decide which shared vertex is
		// kept and where it is inserted.
		if (otherVertexs.Count == 3 && sharedVertexs.Count == 2)
		{
			if (faceIndexes.Count == 3)
			{
				PointF vector1 = face.Vertexs[faceIndexes[0]].Point - face.Vertexs[faceIndexes[2]].Point;
				Point unit1 = (vector1 / vector1.Length()).op_Implicit();
				PointF vector2 = face2.Vertexs[faceIndexes2[0]].Point - face2.Vertexs[faceIndexes2[2]].Point;
				Point unit2 = (vector2 / vector2.Length()).op_Implicit();
				double angle = Point.Angle(unit1, unit2);
				PointF vector3 = face.Vertexs[faceIndexes[1]].Point - face.Vertexs[faceIndexes[2]].Point;
				Point unit3 = (vector3 / vector3.Length()).op_Implicit();
				PointF vector4 = face2.Vertexs[faceIndexes2[1]].Point - face2.Vertexs[faceIndexes2[3]].Point;
				Point unit4 = (vector4 / vector4.Length()).op_Implicit();
				if (angle < Point.Angle(unit3, unit4))
				{
					otherVertexs.Insert(1, sharedVertexs[0]);
					sharedVertexs.RemoveAt(0);
				}
				else
				{
					otherVertexs.Add(sharedVertexs[1]);
					sharedVertexs.RemoveAt(1);
				}
			}
			else
			{
				PointF vector1 = face.Vertexs[faceIndexes[0]].Point - face.Vertexs[faceIndexes[2]].Point;
				Point unit1 = (vector1 / vector1.Length()).op_Implicit();
				PointF vector2 = face2.Vertexs[faceIndexes2[0]].Point - face2.Vertexs[faceIndexes2[2]].Point;
				Point unit2 = (vector2 / vector2.Length()).op_Implicit();
				double angle = Point.Angle(unit1, unit2);
				PointF vector3 = face.Vertexs[faceIndexes[1]].Point - face.Vertexs[faceIndexes[3]].Point;
				Point unit3 = (vector3 / vector3.Length()).op_Implicit();
				PointF vector4 = face2.Vertexs[faceIndexes2[1]].Point - face2.Vertexs[faceIndexes2[2]].Point;
				Point unit4 = (vector4 / vector4.Length()).op_Implicit();
				if (angle < Point.Angle(unit3, unit4))
				{
					otherVertexs.Insert(2, sharedVertexs[0]);
					sharedVertexs.RemoveAt(0);
				}
				else
				{
					otherVertexs.Add(sharedVertexs[1]);
					sharedVertexs.RemoveAt(1);
				}
			}
		}
		// Vertices that stay in sharedVertexs here will not be corners of the joined face, so they
		// lose their links to both faces.
		for (int i = sharedVertexs.Count - 1; i >= 0; i--)
		{
			for (int j = sharedVertexs[i].Faces.Count - 1; j >= 0; j--)
			{
				if (sharedVertexs[i].Faces[j].Index == face.Index || sharedVertexs[i].Faces[j].Index == face2.Index)
				{
					sharedVertexs[i].Faces.RemoveAt(j);
				}
			}
		}
		sharedVertexs.Clear();
		// Pads the corner list to four slots by repeating the first corner.
		for (int i = 0; i < 4; i++)
		{
			Vertex vertex = (i < otherVertexs.Count) ? otherVertexs[i] : otherVertexs[0];
			sharedVertexs.Add(vertex);
			Mesh.FaceEdgeFlags edgeFlag = (i < otherFlags.Count) ? otherFlags[i] : otherFlags[0];
			otherFlags.Add(edgeFlag);
		}
		// Up to 100 passes swap neighbouring new corners whose edge runs backwards along an edge
		// of either source face, so the joined face keeps their winding. The cap ends the loop if
		// swaps keep undoing each other.
		int tryCount = 0;
		while (tryCount < 100)
		{
			tryCount++;
			bool swapped = false;
			for (int i = 0; i < 4; i++)
			{
				int next = (i + 1) % 4;
				for (int j = 0; j < 4; j++)
				{
					int faceNext = (j + 1) % 4;
					if (sharedVertexs[i].Index != sharedVertexs[next].Index && face.Vertexs[j].Index != face.Vertexs[faceNext].Index)
					{
						if (sharedVertexs[i].Index == face.Vertexs[faceNext].Index && sharedVertexs[next].Index == face.Vertexs[j].Index)
						{
							Vertex vertex = sharedVertexs[i];
							sharedVertexs[i] = sharedVertexs[next];
							sharedVertexs[next] = vertex;
							Mesh.FaceEdgeFlags edgeFlag = otherFlags[i];
							otherFlags[i] = otherFlags[next];
							otherFlags[next] = edgeFlag;
							swapped = true;
						}
						if (sharedVertexs[i].Index != sharedVertexs[next].Index && face2.Vertexs[j].Index != face2.Vertexs[faceNext].Index
						                                                     && sharedVertexs[i].Index == face2.Vertexs[faceNext].Index &&
						                                                     sharedVertexs[next].Index == face2.Vertexs[j].Index)
						{
							Vertex vertex = sharedVertexs[i];
							sharedVertexs[i] = sharedVertexs[next];
							sharedVertexs[next] = vertex;
							Mesh.FaceEdgeFlags edgeFlag = otherFlags[i];
							otherFlags[i] = otherFlags[next];
							otherFlags[next] = edgeFlag;
							swapped = true;
						}
					}
				}
			}
			if (!swapped)
			{
				break;
			}
		}
		// face index0 is removed before face2's slots are rewritten; face2 is held by reference,
		// so the renumbering inside RemoveAtFace does not lose it.
		RemoveAtFace(face.Index);
		for (int i = 0; i < 4; i++)
		{
			face2.Vertexs[i] = sharedVertexs[i];
			face2.Flags[i] = otherFlags[i];
			face2.Vertexs[i].Faces.Add(face2);
		}
	}

	/// <summary>
	/// Merges two triangles that share one edge into a single quad. Neither edge flag may have a
	/// Line or FrontOnly bit, the triangles must run the edge in opposite directions, and the quad
	/// must be convex. The new face is appended before both originals are removed. In every other
	/// case it returns false and changes nothing.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool JointFace(int index0, int index1)
	{
		if (index0 == index1)
		{
			return false;
		}
		Face face = faces[index0];
		if (face.VertexCount != 3)
		{
			return false;
		}
		Face face2 = faces[index1];
		if (face2.VertexCount != 3)
		{
			return false;
		}
		var visibleFlags = Mesh.FaceEdgeFlags.Line | Mesh.FaceEdgeFlags.FrontOnly;
		bool joined = false;
		for (int i = 0; i < 4 && !joined; i++)
		{
			int next = (i == 3) ? 0 : i + 1;
			Vertex vertex = face.Vertexs[i];
			Vertex vertexNext = face.Vertexs[next];
			if (vertex.Index == vertexNext.Index)
			{
				continue;
			}

			for (int j = 0; j < 4 && !joined; j++)
			{
				int next2 = (j == 3) ? 0 : j + 1;
				Vertex vertex2 = face2.Vertexs[j];
				Vertex vertex2Next = face2.Vertexs[next2];
				int index = vertex2.Index;
				int indexNext = vertex2Next.Index;
				if (index == indexNext || vertex.Index != indexNext || vertexNext.Index != index ||
				    (face.Flags[i] & visibleFlags) != 0 || (face2.Flags[j] & visibleFlags) != 0)
				{
					continue;
				}

				// Walks backwards from the shared edge, skipping repeated slots, to find the
				// triangle's apex (prevVertex) and the corner before it, which is the other end of
				// the shared edge. For (a, b, c, c) with shared edge a-b at slot 0, prevVertex is
				// c and prevPrevVertex is b.
				int prev = i;
				Vertex prevVertex;
				do
				{
					prev--;
					if (prev < 0)
					{
						prev = 3;
					}
					prevVertex = face.Vertexs[prev];
				}
				while (prevVertex.Index == vertex.Index);
				int prevPrev = prev;
				Vertex prevPrevVertex;
				do
				{
					prevPrev--;
					if (prevPrev < 0)
					{
						prevPrev = 3;
					}
					prevPrevVertex = face.Vertexs[prevPrev];
				}
				while (prevPrevVertex.Index == prevVertex.Index);
				// Same walk on the second triangle: for (b, a, d, d) with shared edge b-a,
				// prev2Vertex is d and prevPrev2Vertex is a, so the quad is a, d, b, c, whose
				// boundary follows both triangles' winding.
				int prev2 = j;
				Vertex prev2Vertex;
				do
				{
					prev2--;
					if (prev2 < 0)
					{
						prev2 = 3;
					}
					prev2Vertex = face2.Vertexs[prev2];
				}
				while (prev2Vertex.Index == index);
				int prevPrev2 = prev2;
				Vertex prevPrev2Vertex;
				do
				{
					prevPrev2--;
					if (prevPrev2 < 0)
					{
						prevPrev2 = 3;
					}
					prevPrev2Vertex = face2.Vertexs[prevPrev2];
				}
				while (prevPrev2Vertex.Index == prev2Vertex.Index);

				// The four corners are mapped with Matrix.ToPlane built from face's normal and
				// tested in XY; the quad counts as convex only when IsLeftVectorXY gives the same
				// answer for all four pairs of consecutive sides.
				Point direction = prevPrevVertex.Point.op_Implicit() - prevVertex.Point.op_Implicit();
				Point unitDirection = direction.UnitVector();
				Matrix modelingMtx = Matrix.ToPlane(face.Normal, unitDirection);
				Point point0 = (prevPrev2Vertex.Point * modelingMtx).op_Implicit();
				Point point1 = (prev2Vertex.Point * modelingMtx).op_Implicit();
				Point point2 = (prevPrevVertex.Point * modelingMtx).op_Implicit();
				Point point3 = (prevVertex.Point * modelingMtx).op_Implicit();
				Point side0 = point0 - point1;
				Point side1 = point1 - point2;
				Point side2 = point2 - point3;
				Point side3 = point3 - point0;
				bool isLeft0 = side0.IsLeftVectorXY(side1);
				bool isLeft1 = side1.IsLeftVectorXY(side2);
				bool isLeft2 = side2.IsLeftVectorXY(side3);
				bool isLeft3 = side3.IsLeftVectorXY(side0);
				if (isLeft0 == isLeft1 && isLeft2 == isLeft3 && isLeft0 == isLeft2)
				{
					Mesh.FaceEdgeFlags[] flags = face.Flags;
					Mesh.FaceEdgeFlags[] flags2 = face2.Flags;
					// Each kept edge brings its own flag: edges a-d and d-b come from the second
					// triangle, b-c and c-a from the first.
					AddFace(prevPrev2Vertex, prev2Vertex, prevPrevVertex, prevVertex, flags2[prevPrev2], flags2[prev2], flags[prevPrev], flags[prev]);
					joined = true;
				}
			}
		}
		if (!joined)
		{
			return false;
		}
		RemoveAtFace(face.Index);
		RemoveAtFace(face2.Index);
		return true;
	}

	/// <summary>
	/// Points every face of vertex0 at vertex1 instead, adding each face to vertex1's list unless a
	/// face with that Index is already there. Faces left with fewer than three distinct corners are
	/// removed, and finally vertex0 is removed. An equal Index on both vertices does nothing.
	/// </summary>
	public void JointVertex(Vertex vertex0, Vertex vertex1)
	{
		if (vertex0.Index == vertex1.Index)
		{
			return;
		}
		for (int i = vertex0.Faces.Count - 1; i >= 0; i--)
		{
			Face face = vertex0.Faces[i];
			bool isNew = true;
			for (int j = 0; j < vertex1.Faces.Count; j++)
			{
				if (vertex1.Faces[j].Index == face.Index)
				{
					isNew = false;
				}
			}
			if (isNew)
			{
				vertex1.Faces.Add(face);
			}
			for (int k = 0; k < 4; k++)
			{
				Vertex vertex = face.Vertexs[k];
				if (vertex != null && vertex.Index == vertex0.Index)
				{
					face.Vertexs[k] = vertex1;
				}
			}
		}
		// Checked only after all slots are redirected, because a face that used both vertices now
		// repeats vertex1 and may drop below three distinct corners.
		for (int i = vertex0.Faces.Count - 1; i >= 0; i--)
		{
			if (vertex0.Faces[i].VertexCount < 3)
			{
				RemoveAtFace(vertex0.Faces[i].Index);
			}
		}
		// Cleared first so that RemoveAtVertex finds no faces to delete and only removes the
		// vertex and renumbers the list.
		vertex0.Faces.Clear();
		RemoveAtVertex(vertex0.Index);
	}

	public void Clear()
	{
		faces.Clear();
		vertexs.Clear();
	}

	/// <summary>
	/// Builds a Mesh with the same vertex order, so face corners are passed as vertex Index values
	/// cast to short. Null slots are compacted and the list is padded by repeating the last corner;
	/// faces with one corner or none are skipped.
	/// </summary>
	public Mesh CreateMesh()
	{
		Mesh mesh = new Mesh(VertexCount, FaceCount);
		for (int i = 0; i < VertexCount; i++)
		{
			mesh.AddVertex(vertexs[i].Point);
		}
		var vertexArray = new Vertex[4];
		for (int j = 0; j < FaceCount; j++)
		{
			int count = 0;
			Face face = faces[j];
			for (int k = 0; k < 4; k++)
			{
				Vertex vertex = face.Vertexs[k];
				if (vertex != null)
				{
					vertexArray[count] = vertex;
					count++;
				}
			}
			if (count > 1)
			{
				while (count < 4)
				{
					vertexArray[count] = vertexArray[count - 1];
					count++;
				}
				Mesh.FaceEdgeFlags[] flags = face.Flags;
				mesh.AddFace((short)vertexArray[0].Index, (short)vertexArray[1].Index, (short)vertexArray[2].Index, (short)vertexArray[3].Index, flags[0], flags[1], flags[2], flags[3]);
			}
		}
		return mesh;
	}

	/// <summary>
	/// Rebuilds the vertex list sorted by X, dropping vertices no face uses and merging exactly
	/// equal points through JointVertex. It then removes faces with fewer than three distinct
	/// corners and pads a face with exactly three non-null slots by repeating its first corner.
	/// Returns true when anything changed. When a later sweep removes faces, it renumbers them and
	/// runs the whole check again.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool CheckFaceEdge()
	{
		var list = new List<Vertex>();
		bool changed = false;
		bool result = false;
		if (VertexCount > 0)
		{
			// Vertices are taken from the end and inserted into a sorted list; changed is set
			// whenever one lands anywhere but the front. So a list that is already in ascending X
			// with distinct X values, and has no unused vertex, leaves the vertex list untouched.
			for (int i = VertexCount - 1; i >= 0; i--)
			{
				Vertex vertex = vertexs[i];
				if (vertex.Faces.Count == 0)
				{
					changed = true;
					continue;
				}
				bool placed = false;
				for (int j = 0; j < list.Count; j++)
				{
					Vertex sortedVertex = list[j];
					if (sortedVertex.Point == vertex.Point)
					{
						JointVertex(vertex, sortedVertex);
						changed = true;
						placed = true;
						break;
					}
					if (sortedVertex.Point.X > vertex.Point.X)
					{
						if (j > 0)
						{
							changed = true;
						}
						list.Insert(j, vertex);
						placed = true;
						break;
					}
				}
				if (!placed)
				{
					if (list.Count > 0)
					{
						changed = true;
					}
					list.Add(vertex);
				}
			}
			if (changed)
			{
				result = true;
				vertexs.Clear();
				for (int k = 0; k < list.Count; k++)
				{
					Vertex vertex = list[k];
					vertex.Index = k;
					vertexs.Add(vertex);
				}
			}
		}
		// Face repair runs from the end because RemoveAtFace shifts later faces down.
		for (int i = FaceCount - 1; i >= 0; i--)
		{
			Face face = faces[i];
			list.Clear();
			for (int j = 0; j < 4; j++)
			{
				Vertex item = face.Vertexs[j];
				if (item != null)
				{
					list.Add(item);
				}
			}
			if (face.VertexCount < 3)
			{
				RemoveAtFace(i);
				result = true;
			}
			else if (list.Count == 3)
			{
				result = true;
				list.Add(list[0]);
				for (int k = 0; k < 4; k++)
				{
					face.Vertexs[k] = list[k];
				}
			}
		}
		bool removed = false;
		for (int i = FaceCount - 1; i >= 0; i--)
		{
			if (faces[i].VertexCount < 3)
			{
				RemoveAtFace(i);
				removed = true;
			}
		}
		if (removed)
		{
			for (int n = 0; n < FaceCount; n++)
			{
				faces[n].Index = n;
			}
			// The recursive call repeats the check after faces were dropped and stops recursing
			// once a sweep removes nothing.
			CheckFaceEdge();
		}
		return result;
	}

	/// <summary>
	/// Finds triangle pairs that share an edge in opposite directions and whose Normal values
	/// differ by no more than eps, and merges each pair with JointFace. Only a partner with a
	/// higher Index is tried, so each pair is tested once. After a merge i is decremented because
	/// slot i now holds the next face; the new quad is appended and is skipped later because it has
	/// four corners.
	/// </summary>
	public void JointTriangleFaceOnSamePlane(double eps)
	{
		for (int i = 0; i < faces.Count; i++)
		{
			bool joined = false;
			Face face = faces[i];
			if (face.VertexCount != 3)
			{
				continue;
			}
			for (int j = 0; j < 4 && !joined; j++)
			{
				int next = (j != 3) ? j + 1 : 0;
				Vertex[] faceVertexs = face.Vertexs;
				Vertex vertex = faceVertexs[j];
				Vertex vertex2 = faceVertexs[next];
				if (vertex == null || vertex2 == null || vertex.Index == vertex2.Index)
				{
					continue;
				}
				for (int k = 0; k < vertex.Faces.Count && !joined; k++)
				{
					Face other = vertex.Faces[k];
					if (face.Index >= other.Index || other.VertexCount != 3)
					{
						continue;
					}
					for (int l = 0; l < 4 && !joined; l++)
					{
						int otherNext = (l != 3) ? l + 1 : 0;
						Vertex[] otherVertexs = other.Vertexs;
						Vertex vertex3 = otherVertexs[l];
						Vertex vertex4 = otherVertexs[otherNext];
						if (vertex3 != null && vertex4 != null)
						{
							int index = vertex3.Index;
							int index2 = vertex4.Index;
							if (index != index2 && index == vertex2.Index && index2 == vertex.Index)
							{
								Point normal = other.Normal;
								Point difference = face.Normal - normal;
								// JointFace still checks the edge flags and convexity, so a pair
								// can pass the normal test here and still not be merged.
								if (difference.IsNear(eps) && JointFace(face.Index, other.Index))
								{
									i--;
									joined = true;
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets the flag of each edge that two faces share in opposite directions, from the corner
	/// normals GetNormal gives. Nearly equal normals hide the edge. Normals whose Valvavan is at
	/// least cos(angle) get None when every corner of the second face has Valvavan at most 0.001
	/// against the first normal, and Hide otherwise. Anything sharper gets FrontOnly. Both faces
	/// receive the same flag, and an angle of 30 gives a limit of cos 30° ≈ 0.866.
	/// </summary>
	public void SetEdgeFlag(double angle)
	{
		double limit = System.Math.Cos(angle / 180.0 * System.Math.PI);
		for (int i = 0; i < faces.Count; i++)
		{
			Face face = faces[i];
			for (int j = 0; j < 4; j++)
			{
				Vertex[] faceVertexs = face.Vertexs;
				Vertex vertex = faceVertexs[j];
				if (vertex == null)
				{
					continue;
				}
				int next = (j + 1 < 4) ? j + 1 : 0;
				Vertex vertex2 = faceVertexs[next];
				if (vertex2 == null || vertex == vertex2)
				{
					continue;
				}
				bool found = false;
				for (int k = 0; k < vertex.Faces.Count && !found; k++)
				{
					Face face2 = vertex.Faces[k];
					// Only partners with a higher Index are checked, so each shared edge is
					// classified once, from the lower-indexed face.
					if (face.Index >= face2.Index)
					{
						continue;
					}
					for (int l = 0; l < 4 && !found; l++)
					{
						int otherNext = (l + 1 < 4) ? l + 1 : 0;
						Vertex[] otherVertexs = face2.Vertexs;
						if (otherVertexs[l] != vertex2 || otherVertexs[otherNext] != vertex)
						{
							continue;
						}
						Point normal = face.GetNormal(j);
						Point normal2 = face2.GetNormal(l);
						Point difference = normal - normal2;
						if (difference.IsNear(0.001))
						{
							face2.Flags[l] = Mesh.FaceEdgeFlags.Hide;
						}
						else if (Point.Valvavan(normal, normal2) >= limit)
						{
							bool isBehind = true;
							for (int m = 0; m < 4; m++)
							{
								PointF pointF = face2.Vertexs[m].Point - vertex.Point;
								Point vector = pointF.op_Implicit();
								if (Point.Valvavan(normal, vector) > 0.001)
								{
									isBehind = false;
								}
							}
							if (isBehind)
							{
								face2.Flags[l] = Mesh.FaceEdgeFlags.None;
							}
							else
							{
								face2.Flags[l] = Mesh.FaceEdgeFlags.Hide;
							}
						}
						else
						{
							face2.Flags[l] = Mesh.FaceEdgeFlags.FrontOnly;
						}
						face.Flags[j] = face2.Flags[l];
						found = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Takes one connected group at a time, making windings agree inside it during the walk, and
	/// reverses the whole group when CheckNeedReverseByFaceDirection says so. Each pass removes at
	/// least its starting face from list, so the loop ends. The mesh centre is the fallback
	/// reference for groups that have no sloped face.
	/// </summary>
	public void FaceDirectionFix()
	{
		if (faces.Count == 0)
		{
			return;
		}
		var list = new List<Face>();
		list.AddRange(faces);
		PointF centerPoint = CenterPoint;
		while (list.Count > 0)
		{
			FacesObject nearFacesObject = FaceDirectionFixToVertex(centerPoint, list[0], list, directionFix: true);
			if (!CheckNeedReverseByFaceDirection(centerPoint, nearFacesObject.Faces))
			{
				continue;
			}
			foreach (Face face in nearFacesObject.Faces)
			{
				ReverseAtFace(face);
			}
		}
	}

	/// <summary>
	/// Splits the mesh into connected groups without changing any winding and copies each group
	/// into a new PolygonMesh, merging exactly equal points inside the group. Returns null rather
	/// than an empty list when there are no faces, and this mesh itself is not changed.
	/// </summary>
	public List<PolygonMesh> DivideEachObject()
	{
		if (faces.Count == 0)
		{
			return null;
		}
		var list = new List<PolygonMesh>();
		var remainingFaces = new List<Face>();
		var facesObjects = new List<FacesObject>();
		remainingFaces.AddRange(faces);
		PointF centerPoint = CenterPoint;
		while (remainingFaces.Count > 0)
		{
			var polygonMesh = new PolygonMesh();
			facesObjects.Add(FaceDirectionFixToVertex(centerPoint, remainingFaces[0], remainingFaces, directionFix: false));
			foreach (Face face in facesObjects[facesObjects.Count - 1].Faces)
			{
				Vertex vertex0 = polygonMesh.AddVertex(face.Vertexs[0].Point, isSort: true);
				Vertex vertex1 = polygonMesh.AddVertex(face.Vertexs[1].Point, isSort: true);
				Vertex vertex2 = polygonMesh.AddVertex(face.Vertexs[2].Point, isSort: true);
				Vertex vertex3 = polygonMesh.AddVertex(face.Vertexs[3].Point, isSort: true);
				Mesh.FaceEdgeFlags[] flags = face.Flags;
				polygonMesh.AddFace(vertex0, vertex1, vertex2, vertex3, flags[0], flags[1], flags[2], flags[3]);
			}
			list.Add(polygonMesh);
		}
		return list;
	}

	/// <summary>
	/// Hides the edges that two faces share when their Normal values are parallel. Faces sharing
	/// more than two distinct vertex indices are left alone. A shared edge is matched in either
	/// direction, and the flags of both faces are set to Hide.
	/// </summary>
	public void HideFlatPlaneRidge(Face face1, Face face2)
	{
		var dictionary = new Dictionary<int, int>();
		for (int i = 0; i < 4; i++)
		{
			Vertex vertex = face1.Vertexs[i];
			if (vertex != null && !dictionary.ContainsKey(vertex.Index))
			{
				dictionary.Add(face1.Vertexs[i].Index, 0);
			}
		}
		var dictionary2 = new Dictionary<int, int>();
		for (int j = 0; j < 4; j++)
		{
			Vertex vertex2 = face2.Vertexs[j];
			if (vertex2 != null && !dictionary2.ContainsKey(vertex2.Index))
			{
				dictionary2.Add(face2.Vertexs[j].Index, 0);
			}
		}
		int sharedCount = 0;
		foreach (int key in dictionary.Keys)
		{
			foreach (int key2 in dictionary2.Keys)
			{
				if (key == key2)
				{
					sharedCount++;
				}
			}
		}
		if (sharedCount > 2)
		{
			return;
		}

		for (int k = 0; k < 4; k++)
		{
			for (int l = 0; l < 4; l++)
			{
				int next = (k + 1) % 4;
				int next2 = (l + 1) % 4;
				Vertex vertex3 = face1.Vertexs[k];
				if (vertex3 != null)
				{
					Vertex vertex4 = face1.Vertexs[next];
					if (vertex4 != null)
					{
						Vertex vertex5 = face2.Vertexs[l];
						if (vertex5 != null)
						{
							Vertex vertex6 = face2.Vertexs[next2];
							if (vertex6 != null)
							{
								int index = vertex3.Index;
								int index2 = vertex5.Index;
								if (index == index2 && vertex4.Index == vertex6.Index ||
								    (vertex4.Index == index2 && index == vertex6.Index))
								{
									var vector = face2.Normal;
									var vector2 = face1.Normal;
									if (vector2.IsParallel(vector))
									{
										SetAtEdgeFlag(face1.Index, k, Mesh.FaceEdgeFlags.Hide);
										SetAtEdgeFlag(face2.Index, l, Mesh.FaceEdgeFlags.Hide);
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Visits each pair of faces that share at least one vertex once, pairing every face only with
	/// neighbours of higher Index found through its corners' Faces lists.
	/// </summary>
	public void HideFlatPlaneRidge()
	{
		for (int i = 0; i < FaceCount; i++)
		{
			var dictionary = new Dictionary<int, int>();
			Face face = faces[i];
			for (int j = 0; j < face.VertexCount; j++)
			{
				Vertex vertex = face.Vertexs[j];
				for (int k = 0; k < vertex.Faces.Count; k++)
				{
					Face face2 = vertex.Faces[k];
					if (face2 != null)
					{
						int index = face2.Index;
						if (index > i && !dictionary.ContainsKey(index))
						{
							dictionary.Add(face2.Index, 0);
							HideFlatPlaneRidge(face, face2);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Compares vertex positions slot by slot, so both meshes must list the same vertices in the
	/// same order; faces are not compared at all.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsNear(PolygonMesh polygonMesh, float epsilon)
	{
		if (vertexs.Count != polygonMesh.vertexs.Count)
		{
			return false;
		}

		for (int i = 0; i < vertexs.Count; i++)
		{
			Vertex vertex = vertexs[i];
			PointF point = polygonMesh.vertexs[i].Point;
			PointF pointF = vertex.Point - point;
			if (!pointF.IsNear(epsilon))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Matches faces one to one regardless of face order or starting corner. A face matches when
	/// both faces are triangles, or both are not, and their corners agree cyclically within
	/// epsilon. Triangles compare only their first three slots, so (a, b, c, c) matches (b, c, a,
	/// a) by starting at slot 2. The search stops at the first face with no match.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsNearStrict(PolygonMesh polygonMesh, float epsilon)
	{
		if (faces.Count != polygonMesh.faces.Count)
		{
			return false;
		}
		List<Face> list = new List<Face>();
		list.AddRange(faces);
		List<Face> otherFaces = new List<Face>();
		otherFaces.AddRange(polygonMesh.faces);
		while (list.Count > 0)
		{
			Face baseFace = list[0];
			int matchIndex = -1;
			for (int i = 0; i < otherFaces.Count; i++)
			{
				Face face = otherFaces[i];
				bool isTriangle = baseFace.IsTriangle();
				if (isTriangle != face.IsTriangle())
				{
					continue;
				}
				int count = isTriangle ? 3 : 4;
				int start = -1;
				for (int j = 0; j < count; j++)
				{
					PointF pointF = baseFace.Vertexs[0].Point - face.Vertexs[j].Point;
					if (pointF.IsNear(epsilon))
					{
						start = j;
						break;
					}
				}
				if (start < 0)
				{
					continue;
				}
				bool same = true;
				int index = start + 1;
				for (int k = 1; k < count; k++, index++)
				{
					if (index >= count)
					{
						index = 0;
					}
					PointF pointF = baseFace.Vertexs[k].Point - face.Vertexs[index].Point;
					if (!pointF.IsNear(epsilon))
					{
						same = false;
						break;
					}
				}
				if (same)
				{
					matchIndex = i;
					break;
				}
			}
			if (matchIndex < 0)
			{
				break;
			}
			list.RemoveAt(0);
			otherFaces.RemoveAt(matchIndex);
		}
		return list.Count == 0 && otherFaces.Count == 0;
	}

	/// <summary>
	/// Works on a copy: after merging coplanar triangle pairs it needs six non-twisted quads whose
	/// opposite sides are parallel within epsilonAngle. It then rotates the copy with
	/// Matrix.ToPlane built from the normal with the largest Z. Top and bottom are the faces
	/// parallel to Z, the longer of the top face's first two edges in XY fixes vector, and yVector
	/// is the XY unit of Point.Cross(Z, vector). Each corner must be located before dimensions are
	/// read, and the result is rotated back by the inverse matrix.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetBox(ref Box box, double epsilonAngle)
	{
		var polygonMesh = new PolygonMesh();
		polygonMesh.Copy(this);
		// Merging only joins pairs, so more than twelve faces can never come down to six quads;
		// the method fails early.
		if (polygonMesh.FaceCount > 12)
		{
			return false;
		}
		polygonMesh.JointTriangleFaceOnSamePlane(0.001);
		if (polygonMesh.FaceCount != 6)
		{
			return false;
		}
		foreach (Face face in polygonMesh.faces)
		{
			if (face.IsTriangle())
			{
				return false;
			}
			if (face.IsRectangleWithTwist())
			{
				return false;
			}
			Vertex[] faceVertexs = face.Vertexs;
			PointF pointF = faceVertexs[2].Point - faceVertexs[3].Point;
			Point side = pointF.op_Implicit();
			pointF = faceVertexs[1].Point - faceVertexs[0].Point;
			if (!Point.IsParallel(pointF.op_Implicit(), side, epsilonAngle))
			{
				return false;
			}
			pointF = faceVertexs[3].Point - faceVertexs[0].Point;
			Point side2 = pointF.op_Implicit();
			pointF = faceVertexs[2].Point - faceVertexs[1].Point;
			if (!Point.IsParallel(pointF.op_Implicit(), side2, epsilonAngle))
			{
				return false;
			}
		}
		// Starting empty makes the first face take the slot; after that, any face with a larger
		// normal Z replaces it.
		Point topNormal = Point.Empty;
		foreach (Face face in polygonMesh.faces)
		{
			Point normal = face.Normal;
			if (topNormal.IsEmpty() || normal.Z > topNormal.Z)
			{
				topNormal = normal;
			}
		}
		Point vertical = topNormal.Vertical();
		Matrix matrix = Matrix.ToPlane(topNormal, vertical);
		polygonMesh.Rotate(matrix);
		Face topFace = null;
		Face bottomFace = null;
		Face vectorBackFace = null;
		Face yBackFace = null;
		Face vectorFace = null;
		Face yFace = null;
		Point zVector = Point.ZVector;
		bool sameDirection = false;
		foreach (Face face in polygonMesh.faces)
		{
			Point normal = face.Normal;
			if (!Point.IsParallel(zVector, normal, epsilonAngle, ref sameDirection))
			{
				continue;
			}

			if (sameDirection)
			{
				topFace = face;
			}
			else
			{
				bottomFace = face;
			}
		}
		if (topFace == null || bottomFace == null)
		{
			return false;
		}
		Vertex[] topVertexs = topFace.Vertexs;
		PointF side01 = topVertexs[0].Point - topVertexs[1].Point;
		float length01 = side01.LengthXY();
		PointF side12 = topVertexs[1].Point - topVertexs[2].Point;
		float length12 = side12.LengthXY();
		Point vector;
		if (length01 > length12)
		{
			vector = side01.op_Implicit();
		}
		else
		{
			vector = side12.op_Implicit();
		}
		vector.Normalize();
		Point cross = Point.Cross(zVector, vector);
		Point yVector = cross.UnitVectorXY();
		foreach (Face face in polygonMesh.faces)
		{
			Point normal = face.Normal;
			if (Point.IsParallel(vector, normal, epsilonAngle, ref sameDirection))
			{
				if (sameDirection)
				{
					vectorFace = face;
				}
				else
				{
					vectorBackFace = face;
				}
				continue;
			}
			Point normal2 = face.Normal;
			if (!Point.IsParallel(yVector, normal2, epsilonAngle, ref sameDirection))
			{
				continue;
			}

			if (sameDirection)
			{
				yFace = face;
			}
			else
			{
				yBackFace = face;
			}
		}
		if (vectorFace == null || vectorBackFace == null || yBackFace == null || yFace == null)
		{
			return false;
		}
		// corners[0..3] hold top corners and corners[4..7] the matching bottom ones. The slot
		// depends on which side faces touch the vertex: 0 for vectorBack and yBack, 1 for vector
		// and yBack, 2 for vector and y, 3 for y and vectorBack. Any other combination, or a
		// vertex on neither top nor bottom, fails.
		int[] corners = new int[8];
		for (int i = 0; i < 8; i++)
		{
			corners[i] = -1;
		}
		foreach (Vertex vertex in polygonMesh.vertexs)
		{
			bool onTop = false;
			bool onBottom = false;
			bool onVectorBack = false;
			bool onYBack = false;
			bool onVector = false;
			bool onY = false;
			foreach (Face vertexFace in vertex.Faces)
			{
				int index = vertexFace.Index;
				if (index == topFace.Index)
				{
					onTop = true;
				}
				else if (index == bottomFace.Index)
				{
					onBottom = true;
				}
				else if (index == vectorBackFace.Index)
				{
					onVectorBack = true;
				}
				else if (index == yBackFace.Index)
				{
					onYBack = true;
				}
				else if (index == vectorFace.Index)
				{
					onVector = true;
				}
				else if (index == yFace.Index)
				{
					onY = true;
				}
			}
			if (!onTop && !onBottom)
			{
				return false;
			}
			int position;
			if (onVectorBack && onYBack)
			{
				position = 0;
			}
			else if (!onVectorBack && onYBack)
			{
				position = onVector ? 1 : -1;
			}
			else if (onVector)
			{
				position = onY ? 2 : -1;
			}
			else
			{
				position = (onY && onVectorBack) ? 3 : -1;
			}
			if (position < 0)
			{
				return false;
			}
			corners[onTop ? position : position + 4] = vertex.Index;
		}
		// All eight slots must be filled, so a vertex missing from a corner makes the fit fail.
		for (int i = 0; i < corners.Length; i++)
		{
			if (corners[i] == -1)
			{
				return false;
			}
		}
		// Width, Height and Depth are the absolute Valvavan of corner differences 0-1, 0-3 and 0-4
		// with vector, yVector and Z, all measured in the rotated frame.
		PointF center = topFace.CenterPoint;
		box.Center = center.op_Implicit();
		box.Normal = zVector;
		box.Vector = vector;
		PointF widthVector = polygonMesh.vertexs[corners[0]].Point - polygonMesh.vertexs[corners[1]].Point;
		box.Width = System.Math.Abs(Point.Valvavan(widthVector.op_Implicit(), vector));
		PointF heightVector = polygonMesh.vertexs[corners[0]].Point - polygonMesh.vertexs[corners[3]].Point;
		box.Height = System.Math.Abs(Point.Valvavan(heightVector.op_Implicit(), yVector));
		PointF depthVector = polygonMesh.vertexs[corners[0]].Point - polygonMesh.vertexs[corners[4]].Point;
		box.Depth = System.Math.Abs(Point.Valvavan(depthVector.op_Implicit(), zVector));
		Matrix inverse = matrix.Inverse();
		box.Rotate(inverse);
		return true;
	}

	/// <summary>
	/// Uses an angle tolerance of 0.1 for all the parallel tests.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetBox(ref Box box)
	{
		return TryGetBox(ref box, 0.1);
	}

	/// <summary>
	/// Fits a box to a beam-like mesh in stages. TryGetSimpleBeamBox gives a Z-up box along the
	/// longest XY edge, then Height, Depth and Width are refined from matching face pairs found
	/// among the triangles. outBox gets the simple box first and the refined box only at the very
	/// end, so each early return reports true with the simple box. False means no triangles or no
	/// usable edge.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetBeamBox(ref Box outBox)
	{
		List<Triangle> triangles = GetTriangles();
		if (triangles.Count == 0)
		{
			return false;
		}
		var box = default(Box);
		if (!TryGetSimpleBeamBox(triangles, ref box))
		{
			return false;
		}
		outBox = box;
		Line centerLineOfVector = box.CenterLineOfVector;
		Line centerLineOfYVector = box.CenterLineOfYVector;
		int first = -1;
		int last = -1;
		double length = 0.0;
		Point middle = default;
		// Height pass: only triangles whose normal IsVertical to Z and is parallel to YVector
		// count, and only when their extent projected on CenterLineOfVector covers Median. Of
		// those, the two farthest apart along CenterLineOfYVector are kept as first and last.
		for (int i = 0; i < triangles.Count; i++)
		{
			Triangle triangle = triangles[i];
			if (!triangle.Normal.IsVertical(Point.ZVector))
			{
				continue;
			}
			Point yVector = box.YVector;
			if (!yVector.IsParallel(triangle.Normal))
			{
				continue;
			}
			Point point0 = centerLineOfVector.Project(triangle.get_Edge(0));
			Point point1 = centerLineOfVector.Project(triangle.get_Edge(1));
			Point point2 = centerLineOfVector.Project(triangle.get_Edge(2));
			// Replaces one end with point2 when a pair through point2 is longer than 0-1, so
			// point0 and point1 span more of the triangle before the Median test.
			Point vector01 = point0 - point1;
			double length01 = vector01.Length();
			Point vector02 = point0 - point2;
			if (length01 < vector02.Length())
			{
				point1 = point2;
			}
			else
			{
				Point vector12 = point1 - point2;
				if (length01 < vector12.Length())
				{
					point0 = point2;
				}
			}
			if (!Line.IsOnLine(point0, point1, box.Median))
			{
				continue;
			}
			if (first < 0)
			{
				first = i;
				last = i;
				continue;
			}
			Point firstPoint = centerLineOfYVector.Project(triangles[first].get_Edge(0));
			Point lastPoint = centerLineOfYVector.Project(triangles[last].get_Edge(0));
			Point currentPoint = centerLineOfYVector.Project(triangle.get_Edge(0));
			Point span = firstPoint - lastPoint;
			double spanLength = span.Length();
			Point toCurrent = firstPoint - currentPoint;
			Point lastToCurrent = lastPoint - currentPoint;
			// A new triangle moves the last end when it is farther from first than both the
			// current span and last; otherwise it moves the first end when it is farther from last
			// than the span.
			if (spanLength < toCurrent.Length() && lastToCurrent.Length() < toCurrent.Length())
			{
				lastPoint = currentPoint;
				last = i;
			}
			else
			{
				if (spanLength < lastToCurrent.Length())
				{
					firstPoint = currentPoint;
					first = i;
				}
			}
			Point result = firstPoint - lastPoint;
			length = result.Length();
			middle = (firstPoint + lastPoint) * 0.5;
		}

		// A single qualifying triangle, or a zero span, leaves outBox as the simple box.
		if (first == last || Calc.IsNearZero(length))
		{
			return true;
		}

		// The span becomes Height, and the centre is shifted so Median lands at the midpoint
		// between the two faces.
		box.Height = length;
		box.Center.op_AdditionAssignment(middle - box.Median);
		centerLineOfVector = box.CenterLineOfVector;
		Line centerLineOfNormal = box.CenterLineOfNormal;
		first = -1;
		last = -1;
		length = 0.0;
		// Depth pass: the same search over triangles whose normal is parallel to Z, measured along
		// CenterLineOfNormal.
		for (int i = 0; i < triangles.Count; i++)
		{
			Triangle triangle = triangles[i];
			if (!triangle.Normal.IsParallel(Point.ZVector))
			{
				continue;
			}
			Point point0 = centerLineOfVector.Project(triangle.get_Edge(0));
			Point point1 = centerLineOfVector.Project(triangle.get_Edge(1));
			Point point2 = centerLineOfVector.Project(triangle.get_Edge(2));
			Point vector = point0 - point1;
			double length01 = vector.Length();
			vector = point0 - point2;
			double length02 = vector.Length();
			vector = point1 - point2;
			double length12 = vector.Length();
			if (length02 > length12 && length01 < length02)
			{
				point1 = point2;
			}
			else if (length01 < length12)
			{
				point0 = point2;
			}
			if (!Line.IsOnLine(point0, point1, box.Median))
			{
				continue;
			}
			if (first < 0)
			{
				first = i;
				last = i;
				continue;
			}
			Point firstPoint = centerLineOfNormal.Project(triangles[first].get_Edge(0));
			Point lastPoint = centerLineOfNormal.Project(triangles[last].get_Edge(0));
			Point currentPoint = centerLineOfNormal.Project(triangle.get_Edge(0));
			vector = firstPoint - lastPoint;
			length01 = vector.Length();
			vector = firstPoint - currentPoint;
			length02 = vector.Length();
			vector = lastPoint - currentPoint;
			length12 = vector.Length();
			if (length02 > length12 && length01 < length02)
			{
				lastPoint = currentPoint;
				last = i;
			}
			else if (length01 < length12)
			{
				firstPoint = currentPoint;
				first = i;
			}
			Point span = firstPoint - lastPoint;
			length = span.Length();
			middle = (firstPoint + lastPoint) * 0.5;
		}

		// With fewer than two qualifying Z-parallel faces, the depth is measured across a pair of
		// sloped faces instead.
		if (first != last)
		{
			if (Calc.IsNearZero(length))
			{
				return true;
			}
			box.Depth = length;
			box.Center.op_AdditionAssignment(middle - box.Median);
		}
		else
		{
			Point slopeNormal = default;
			Point slopeVector = default;
			// Among triangles not parallel to Z whose normal IsVertical to YVector, and whose
			// extent along Point.Cross(normal, YVector) through Median covers Median, the one
			// whose normal has the largest |Z| gives slopeNormal and slopeVector.
			for (int i = 0; i < triangles.Count; i++)
			{
				Triangle triangle = triangles[i];
				if (triangle.Normal.IsParallel(Point.ZVector))
				{
					continue;
				}
				Point yVector = box.YVector;
				if (!triangle.Normal.IsVertical(yVector))
				{
					continue;
				}
				Point cross = Point.Cross(triangle.Normal, box.YVector);
				Point direction = cross.UnitVector();
				Point point0 = Line.Project(box.Median, box.Median + direction, triangle.get_Edge(0));
				Point point1 = Line.Project(box.Median, box.Median + direction, triangle.get_Edge(1));
				Point point2 = Line.Project(box.Median, box.Median + direction, triangle.get_Edge(2));
				Point vector = point0 - point1;
				double length01 = vector.Length();
				vector = point0 - point2;
				double length02 = vector.Length();
				vector = point1 - point2;
				double length12 = vector.Length();
				if (length02 > length12 && length01 < length02)
				{
					point1 = point2;
				}
				else if (length01 < length12)
				{
					point0 = point2;
				}
				if (!Line.IsOnLine(point0, point1, box.Median))
				{
					continue;
				}

				if (slopeNormal.IsEmpty())
				{
					slopeNormal = triangle.Normal;
					slopeVector = direction;
				}
				else if (System.Math.Abs(slopeNormal.Z) < System.Math.Abs(triangle.Normal.Z))
				{
					slopeNormal = triangle.Normal;
					slopeVector = direction;
				}
			}

			first = -1;
			last = -1;
			length = 0.0;
			// Triangles parallel to slopeNormal are measured along slopeNormal through Median, and
			// their two extremes give the depth.
			for (int i = 0; i < triangles.Count; i++)
			{
				Triangle triangle = triangles[i];
				if (!slopeNormal.IsParallel(triangle.Normal))
				{
					continue;
				}

				Point point0 = Line.Project(box.Median, box.Median + slopeVector, triangle.get_Edge(0));
				Point point1 = Line.Project(box.Median, box.Median + slopeVector, triangle.get_Edge(1));
				Point point2 = Line.Project(box.Median, box.Median + slopeVector, triangle.get_Edge(2));
				Point vector = point0 - point1;
				double length01 = vector.Length();
				vector = point0 - point2;
				double length02 = vector.Length();
				vector = point1 - point2;
				double length12 = vector.Length();
				if (length02 > length12 && length01 < length02)
				{
					point1 = point2;
				}
				else if (length01 < length12)
				{
					point0 = point2;
				}
				if (!Line.IsOnLine(point0, point1, box.Median))
				{
					continue;
				}

				if (first < 0)
				{
					first = i;
					last = i;
					continue;
				}
				Point firstPoint = Line.Project(box.Median, box.Median + slopeNormal, triangles[first].get_Edge(0));
				Point lastPoint = Line.Project(box.Median, box.Median + slopeNormal, triangles[last].get_Edge(0));
				Point currentPoint = Line.Project(box.Median, box.Median + slopeNormal, triangle.get_Edge(0));
				vector = firstPoint - lastPoint;
				length01 = vector.Length();
				vector = firstPoint - currentPoint;
				length02 = vector.Length();
				vector = lastPoint - currentPoint;
				length12 = vector.Length();
				if (length02 > length12 && length01 < length02)
				{
					lastPoint = currentPoint;
					last = i;
				}
				else if (length01 < length12)
				{
					firstPoint = currentPoint;
					first = i;
				}

				Point span = firstPoint - lastPoint;
				length = span.Length();
				middle = (firstPoint + lastPoint) * 0.5;
			}

			if (first == last || Calc.IsNearZero(length))
			{
				return true;
			}

			// The box is turned to the slope, with the sign of Normal chosen so ComponentsOfVector
			// with the old Normal stays positive. Vector is flipped when the new YVector would run
			// against the simple box's YVector.
			if (slopeNormal.ComponentsOfVector(box.Normal) > 0.0)
			{
				box.Normal = slopeNormal;
				box.Vector = slopeVector;
			}
			else
			{
				box.Normal = -slopeNormal;
				box.Vector = -slopeVector;
			}

			Point newYVector = box.YVector;
			Point originalYVector = outBox.YVector;
			if (originalYVector.ComponentsOfVector(newYVector) < 0.0)
			{
				box.Vector = -box.Vector;
			}

			box.Depth = length;
			box.Center.op_AdditionAssignment(middle - box.Median);
		}

		// Width pass: start and end planes come from outBox[3] and outBox[5] and their plane
		// centres. The first triangle with a corner within 0.001 of each plane is searched for,
		// first among triangles whose normal IsVertical to Z and is not parallel to YVector, then
		// among any not parallel to YVector or the box Normal.
		var startPlane = default(Plane);
		var endPlane = default(Plane);
		startPlane.Normal = outBox[3];
		startPlane.Point = outBox.get_PlaneCenter(3);
		endPlane.Normal = outBox[5];
		endPlane.Point = outBox.get_PlaneCenter(5);
		first = -1;
		last = -1;
		for (int i = 0; i < triangles.Count && (first < 0 || last < 0); i++)
		{
			Triangle triangle = triangles[i];
			if (!triangle.Normal.IsVertical(Point.ZVector))
			{
				continue;
			}
			Point yVector = box.YVector;
			if (yVector.IsParallel(triangle.Normal))
			{
				continue;
			}
			for (int j = 0; j < 3; j++)
			{
				if (first < 0)
				{
					Point projected = startPlane.Project(triangle.get_Edge(j));
					Point difference = triangle.get_Edge(j) - projected;
					if (difference.IsNear(0.001))
					{
						first = i;
						startPlane.Point = triangle.get_Edge(j);
						break;
					}
				}

				if (last < 0)
				{
					Point projected = endPlane.Project(triangle.get_Edge(j));
					Point difference = triangle.get_Edge(j) - projected;
					if (difference.IsNear(0.001))
					{
						last = i;
						endPlane.Point = triangle.get_Edge(j);
						break;
					}
				}
			}
		}

		if (first == last || first < 0 || last < 0)
		{
			first = -1;
			last = -1;
			for (int i = 0; i < triangles.Count && (first < 0 || last < 0); i++)
			{
				Triangle triangle = triangles[i];
				Point yVector = box.YVector;
				if (yVector.IsParallel(triangle.Normal) || box.Normal.IsParallel(triangle.Normal))
				{
					continue;
				}
				for (int j = 0; j < 3; j++)
				{
					if (first < 0)
					{
						Point projected = startPlane.Project(triangle.get_Edge(j));
						Point difference = triangle.get_Edge(j) - projected;
						if (difference.IsNear(0.001))
						{
							first = i;
							startPlane.Point = triangle.get_Edge(j);
							break;
						}
					}

					if (last < 0)
					{
						Point projected = endPlane.Project(triangle.get_Edge(j));
						Point difference = triangle.get_Edge(j) - projected;
						if (difference.IsNear(0.001))
						{
							last = i;
							endPlane.Point = triangle.get_Edge(j);
							break;
						}
					}
				}
			}
			if (first == last || first < 0 || last < 0)
			{
				return true;
			}
		}

		// Using those triangles' normals as plane normals, each triangle parallel to a plane and
		// lying on it moves that end of CenterLineOfVector to the projections of its corners that
		// IsOnLine accepts.
		startPlane.Normal = triangles[first].Normal;
		endPlane.Normal = triangles[last].Normal;
		centerLineOfVector = box.CenterLineOfVector;
		for (int i = 0; i < triangles.Count; i++)
		{
			Triangle triangle = triangles[i];
			if (startPlane.Normal.IsParallel(triangle.Normal))
			{
				Point edge = triangle.get_Edge(0);
				Point difference = startPlane.Project(triangle.get_Edge(0)) - edge;
				if (difference.IsNear(0.001))
				{
					for (int j = 0; j < 3; j++)
					{
						Point projected = centerLineOfVector.Project(triangle.get_Edge(j));
						if (centerLineOfVector.IsOnLine(projected))
						{
							centerLineOfVector.S = projected;
						}
					}
					continue;
				}
			}

			if (endPlane.Normal.IsParallel(triangle.Normal))
			{
				Point edge = triangle.get_Edge(0);
				Point difference = endPlane.Project(triangle.get_Edge(0)) - edge;
				if (difference.IsNear(0.001))
				{
					for (int j = 0; j < 3; j++)
					{
						Point projected = centerLineOfVector.Project(triangle.get_Edge(j));
						if (centerLineOfVector.IsOnLine(projected))
						{
							centerLineOfVector.E = projected;
						}
					}
				}
			}
		}

		// A line pointing against box.Vector, or one of zero length, leaves the simple box;
		// otherwise it sets Width and recentres the box before outBox is updated.
		Point lineVector = centerLineOfVector.Vector;
		if (box.Vector.ComponentsOfVector(lineVector) < 0.0)
		{
			return true;
		}
		double width = centerLineOfVector.Length();
		if (Calc.IsNearZero(width))
		{
			return true;
		}
		box.Width = width;
		box.Center.op_AdditionAssignment(centerLineOfVector.Middle - box.Median);
		outBox = box;
		return true;
	}

	/// <summary>
	/// Gathers the triangles of every face, leaving out those whose Normal is empty.
	/// </summary>
	public List<Triangle> GetTriangles()
	{
		var result = new List<Triangle>();
		for (int i = 0; i < FaceCount; i++)
		{
			foreach (Triangle triangle in faces[i].GetTriangles())
			{
				if (!triangle.Normal.IsEmpty())
				{
					result.Add(triangle);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Depth-first walk from faceMain across shared edges that collects one connected group and
	/// removes each face it visits from facesBuf. For each edge of the current face it looks among
	/// the faces of the edge's first vertex for the other faces that use the same edge. An
	/// unvisited winner joins the group, is reversed when directionFix is set and it runs the edge
	/// the same way, and becomes the current face while the old face is pushed for later.
	/// </summary>
	private FacesObject FaceDirectionFixToVertex(PointF basePoint, Face faceMain, List<Face> facesBuf, bool directionFix)
	{
		var facesObject = new FacesObject();
		var stack = new List<FaceConnect.StackNode>();
		int offsetIndex = 0;
		int startIndex = 0;
		Face face = faceMain;
		facesBuf.Remove(faceMain);
		facesObject.Faces.Add(faceMain);
		do
		{
			if (stack.Count != 0)
			{
				// The stack is used from the front (Insert(0) and RemoveAt(0)), so the most
				// recently interrupted face resumes first.
				face = stack[0].Face1;
				startIndex = stack[0].Face1StartIndex;
				offsetIndex = stack[0].Face1OffsetIndex;
				stack.RemoveAt(0);
			}
			// Step i of the walk uses slots (i + offsetIndex) and (i + offsetIndex + 1), wrapped
			// to 0..3, so offsetIndex rotates which physical edge comes first.
			for (int i = startIndex; i < 4; i++)
			{
				int index1 = i + offsetIndex;
				if (index1 > 3)
				{
					index1 -= 4;
				}
				int index2 = i + offsetIndex + 1;
				if (index2 > 3)
				{
					index2 -= 4;
				}
				Vertex vertex1 = face.Vertexs[index1];
				Vertex vertex2 = face.Vertexs[index2];
				if (vertex1.Index == vertex2.Index)
				{
					continue;
				}
				FaceConnect bestConnect = null;
				for (int j = 0; j < vertex1.Faces.Count; j++)
				{
					Face other = vertex1.Faces[j];
					if (other.Index == face.Index)
					{
						continue;
					}
					for (int k = 0; k < 4; k++)
					{
						int next = k + 1;
						if (k + 1 > 3)
						{
							next = k + 1 - 4;
						}
						int otherIndex1 = other.Vertexs[k].Index;
						int otherIndex2 = other.Vertexs[next].Index;
						if (otherIndex1 == otherIndex2)
						{
							continue;
						}
						bool isOpposite = vertex1.Index == otherIndex2 && vertex2.Index == otherIndex1;
						bool isSame = vertex1.Index == otherIndex1 && vertex2.Index == otherIndex2;
						if (!isOpposite && !isSame)
						{
							continue;
						}
						bool isContains = facesBuf.Contains(other);
						// A candidate is considered when it is the first found, still unvisited,
						// or already in the group, and it replaces bestConnect when the priority
						// check returns false for (candidate, current best).
						if (bestConnect == null || isContains || facesObject.Faces.Contains(other))
						{
							var faceConnect = new FaceConnect();
							faceConnect.Face2 = other;
							faceConnect.Face2Vindex1 = k;
							faceConnect.Face2Vindex2 = next;
							faceConnect.IsReverse = isSame;
							faceConnect.IsContains = isContains;
							if (bestConnect == null)
							{
								bestConnect = faceConnect;
							}
							else if (!FaceDirectionFixToVertex_IsMorePriorityFaceConnects(face, index1, index2, faceConnect, bestConnect))
							{
								bestConnect = faceConnect;
							}
						}
					}
				}
				if (bestConnect != null && bestConnect.IsContains)
				{
					facesBuf.Remove(bestConnect.Face2);
					facesObject.Faces.Add(bestConnect.Face2);
					bool reverse = directionFix && bestConnect.IsReverse;
					if (reverse)
					{
						ReverseAtFace(bestConnect.Face2);
					}
					// Pushed only when the current face still has edges left to walk after this
					// one.
					if (i < 3)
					{
						var stackNode = new FaceConnect.StackNode();
						stackNode.Face1 = face;
						stackNode.Face1StartIndex = i + 1;
						stackNode.Face1OffsetIndex = offsetIndex;
						stack.Insert(0, stackNode);
					}
					face = bestConnect.Face2;
					// The offset makes the shared edge the neighbour's step 0: unreversed it
					// starts at Face2Vindex1, and after ReverseAtFace old edge k becomes edge 3 -
					// k. Setting i to 0 lets the loop's increment start at step 1, so the edge
					// just crossed is not walked back.
					offsetIndex = reverse ? 3 - bestConnect.Face2Vindex1 : bestConnect.Face2Vindex1;
					i = 0;
				}
			}
		}
		while (stack.Count != 0);
		return facesObject;
	}

	/// <summary>
	/// Compares candidate faceConnect1 with faceConnect2 across face1's edge in stages and returns
	/// at the first difference. The stages are the candidate's IsReverse, then whether its corner
	/// normal (negated when reversed) is near the opposite of face1's normal within 0.01, then
	/// whether its side direction has non-negative Valvavan with face1's normal. Last comes the
	/// Point.Angle between side directions: when both are on that side a larger candidate angle
	/// returns true, otherwise a smaller one does. True keeps faceConnect2.
	/// </summary>
	private bool FaceDirectionFixToVertex_IsMorePriorityFaceConnects(Face face1, int face1Vindex1, int face1Vindex2, FaceConnect faceConnect1, FaceConnect faceConnect2)
	{
		bool isReverse = faceConnect1.IsReverse;
		if (isReverse != faceConnect2.IsReverse)
		{
			return isReverse;
		}
		Point normal1 = face1.GetNormal(face1Vindex1);
		Point otherNormal1 = faceConnect1.Face2.GetNormal(faceConnect1.Face2Vindex1);
		Point normal2 = face1.GetNormal(face1Vindex1);
		Point otherNormal2 = faceConnect2.Face2.GetNormal(faceConnect2.Face2Vindex1);
		if (faceConnect1.IsReverse)
		{
			otherNormal1 = -otherNormal1;
		}
		if (faceConnect2.IsReverse)
		{
			otherNormal2 = -otherNormal2;
		}
		Point difference1 = normal1 - -otherNormal1;
		bool isOpposite1 = difference1.IsNear(0.01);
		Point difference2 = normal2 - -otherNormal2;
		if (isOpposite1 != difference2.IsNear(0.01))
		{
			return isOpposite1;
		}
		Vertex[] faceVertexs = face1.Vertexs;
		PointF edgeVector = faceVertexs[face1Vindex2].Point - faceVertexs[face1Vindex1].Point;
		Point edge = edgeVector.op_Implicit();
		edge.Normalize();
		Point cross = Point.Cross(edge, normal1);
		Point side1 = cross.UnitVector();
		cross = Point.Cross(edge, otherNormal1);
		Point otherSide1 = cross.UnitVector();
		cross = Point.Cross(edge, normal2);
		Point side2 = cross.UnitVector();
		cross = Point.Cross(edge, otherNormal2);
		Point otherSide2 = cross.UnitVector();
		double valvavan1 = Point.Valvavan(normal1, otherSide1);
		double valvavan2 = Point.Valvavan(normal2, otherSide2);
		bool isFront1 = valvavan1 >= 0.0;
		bool isFront2 = valvavan2 >= 0.0;
		if (isFront1 != isFront2)
		{
			return isFront1;
		}
		double angle1 = Point.Angle(side1, otherSide1);
		double angle2 = Point.Angle(side2, otherSide2);
		if (isFront1 && isFront2)
		{
			return angle1 > angle2;
		}
		return angle2 > angle1;
	}

	/// <summary>
	/// Decides whether a group is upside down from one reference face, and returns false for an
	/// empty group. Faces whose normals all have near-zero Z are ignored, and the highest vertex Z
	/// among the rest picks the top faces, meaning those with any corner at that height. Reversal
	/// is needed when the reference face's normals all have negative Z. If no face qualified, the
	/// first face is used, and reversal is needed when its normals all have negative Valvavan with
	/// the direction from basePoint to its centre.
	/// </summary>
	private bool CheckNeedReverseByFaceDirection(PointF basePoint, List<Face> facesBuf)
	{
		if (facesBuf.Count == 0)
		{
			return false;
		}
		Face baseFace = null;
		bool hasTop = false;
		float topZ = 0f;
		foreach (Face face in facesBuf)
		{
			Point[] normals = face.GetNormals();
			if (face.IsRectangleWithTwist())
			{
				bool hasSlope = false;
				for (int i = 0; i < normals.Length; i++)
				{
					if (!Calc.IsNearZero(normals[i].Z))
					{
						hasSlope = true;
						break;
					}
				}
				if (!hasSlope)
				{
					continue;
				}
			}
			else
			{
				Point normal = face.Normal;
				if (Calc.IsNearZero(normal.Z))
				{
					continue;
				}
			}
			bool hasMax = false;
			float maxZ = 0f;
			Vertex[] faceVertexs = face.Vertexs;
			for (int i = 0; i < 4; i++)
			{
				float z = faceVertexs[i].Point.Z;
				if (!hasMax || maxZ < z)
				{
					maxZ = z;
					hasMax = true;
				}
			}
			if (!hasTop || topZ < maxZ)
			{
				topZ = maxZ;
				hasTop = true;
			}
		}
		if (hasTop)
		{
			var topFaces = new List<Face>();
			foreach (Face face in facesBuf)
			{
				for (int i = 0; i < 4; i++)
				{
					if (Calc.IsNearValue(topZ, face.Vertexs[i].Point.Z))
					{
						topFaces.Add(face);
						break;
					}
				}
			}
			bool hasBase = false;
			bool isDownward = false;
			double maxValvavan = 0.0;
			foreach (Face face in topFaces)
			{
				double valvavan;
				if (face.IsRectangleWithTwist())
				{
					Point[] normals = face.GetNormals();
					bool hasValue = false;
					double value = 0.0;
					double absValue = 0.0;
					for (int i = 0; i < normals.Length; i++)
					{
						double current = Point.Valvavan(normals[i], Point.ZVector);
						double absCurrent = System.Math.Abs(current);
						if (!hasValue || absValue < absCurrent)
						{
							hasValue = true;
							value = current;
							absValue = absCurrent;
						}
					}
					valvavan = value;
				}
				else
				{
					valvavan = Point.Valvavan(face.Normal, Point.ZVector);
				}
				// For a twisted quad the normal with the largest |Valvavan| against Z stands for
				// the face, keeping its sign so that the upward or downward choice still works.
				double absValvavan = System.Math.Abs(valvavan);
				// Among the top faces it prefers the steepest normal (largest |valvavan| with Z). On a
				// near tie, an upward face replaces a downward one, so the decision leans toward
				// keeping the orientation.
				if (!hasBase || (!Calc.IsNearValue(maxValvavan, absValvavan) && maxValvavan < absValvavan) || (Calc.IsNearValue(maxValvavan, absValvavan) && valvavan >= 0.0 && isDownward))
				{
					baseFace = face;
					maxValvavan = absValvavan;
					isDownward = valvavan < 0.0;
					hasBase = true;
				}
			}
		}
		else
		{
			baseFace = facesBuf[0];
		}
		bool result = false;
		if (!hasTop)
		{
			PointF direction = baseFace.CenterPoint - basePoint;
			PointF unit = direction / direction.Length();
			Point unitVector = unit.op_Implicit();
			if (baseFace.IsRectangleWithTwist())
			{
				Point[] normals = baseFace.GetNormals();
				int count = 0;
				for (int i = 0; i < normals.Length; i++)
				{
					if (Point.Valvavan(normals[i], unitVector) < 0.0)
					{
						count++;
					}
				}
				if (count == normals.Length)
				{
					result = true;
				}
			}
			else if (Point.Valvavan(baseFace.Normal, unitVector) < 0.0)
			{
				result = true;
			}
		}
		else if (baseFace.IsRectangleWithTwist())
		{
			Point[] normals = baseFace.GetNormals();
			int count = 0;
			for (int i = 0; i < normals.Length; i++)
			{
				if (normals[i].Z < 0.0)
				{
					count++;
				}
			}
			if (count == normals.Length)
			{
				result = true;
			}
		}
		else
		{
			Point normal = baseFace.Normal;
			if (normal.Z < 0.0)
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Starts a box with Normal = Z and Vector = the XY unit direction of the longest XY edge among
	/// triangles whose normal IsVertical to Z. It then grows the box from the first triangle's
	/// first corner over every corner with ExpandArea. Fails when no such edge has non-zero length,
	/// for example when no triangle qualifies.
	/// </summary>
	private bool TryGetSimpleBeamBox(List<Triangle> triangles, ref Box outBox)
	{
		var box = default(Box);
		box.Normal = Point.ZVector;
		double maxLength = 0.0;
		for (int i = 0; i < triangles.Count; i++)
		{
			Triangle triangle = triangles[i];
			if (!triangle.Normal.IsVertical(Point.ZVector))
			{
				continue;
			}
			Point vector01 = triangle.get_Edge(0) - triangle.get_Edge(1);
			double length01 = vector01.LengthXY();
			Point vector02 = triangle.get_Edge(0) - triangle.get_Edge(2);
			double length02 = vector02.LengthXY();
			Point vector12 = triangle.get_Edge(1) - triangle.get_Edge(2);
			double length12 = vector12.LengthXY();
			if (length01 >= length02 && length01 >= length12 && length01 > maxLength)
			{
				box.Vector = vector01.UnitVectorXY();
				maxLength = length01;
			}
			else if (length02 >= length01 && length02 >= length12 && length02 > maxLength)
			{
				box.Vector = vector02.UnitVectorXY();
				maxLength = length02;
			}
			else if (length12 >= length01 && length12 >= length02 && length12 > maxLength)
			{
				box.Vector = vector12.UnitVectorXY();
				maxLength = length12;
			}
		}
		if (Calc.IsNearZero(maxLength))
		{
			return false;
		}
		box.Center = triangles[0].get_Edge(0);
		for (int i = 0; i < triangles.Count; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				box.ExpandArea(triangles[i].get_Edge(j));
			}
		}
		outBox = box;
		return true;
	}

	/// <summary>
	/// Translates every vertex in place; faces follow because they share the same Vertex objects.
	/// </summary>
	public void Move(PointF vector)
	{
		for (int i = 0; i < vertexs.Count; i++)
		{
			vertexs[i].Point.op_AdditionAssignment(vector);
		}
	}

	/// <summary>
	/// Multiplies every vertex point by mat in place; face links and winding are not touched.
	/// </summary>
	public void Rotate(Matrix mat)
	{
		for (int i = 0; i < vertexs.Count; i++)
		{
			vertexs[i].Point.op_MultiplicationAssignment(mat);
		}
	}

	/// <summary>
	/// The doubles are narrowed to float before each point is scaled per axis.
	/// </summary>
	public void Scale(double xscale, double yscale, double zscale)
	{
		float x = (float)xscale;
		float y = (float)yscale;
		float z = (float)zscale;
		for (int i = 0; i < vertexs.Count; i++)
		{
			vertexs[i].Point.Scale(x, y, z);
		}
	}

	public void Scale(double scale)
	{
		float s = (float)scale;
		for (int i = 0; i < vertexs.Count; i++)
		{
			vertexs[i].Point.op_MultiplicationAssignment(s);
		}
	}

	/// <summary>
	/// Mirrors each point on the chosen axes through PointF.Reverse and then flips the winding of
	/// every face with ReverseAtFace, whichever axes are chosen.
	/// </summary>
	public void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y,
		[MarshalAs(UnmanagedType.U1)] bool z)
	{
		for (int i = 0; i < vertexs.Count; i++)
		{
			vertexs[i].Point.Reverse(x, y, z);
		}
		for (int j = 0; j < faces.Count; j++)
		{
			Face face = faces[j];
			ReverseAtFace(face);
		}
	}

	[SpecialName]
	/// <summary>mesh *= m: the mesh itself is changed and returned.</summary>
	public static PolygonMesh operator *(PolygonMesh mesh, Matrix mat) { mesh.op_MultiplicationAssignment(mat); return mesh; }
	/// <summary>
	/// Scales the mesh in place and returns the same instance, like the matrix operator.
	/// </summary>
	public static PolygonMesh operator *(PolygonMesh mesh, double s) { mesh.op_MultiplicationAssignment(s); return mesh; }

	public void op_MultiplicationAssignment(double s)
	{
		Scale(s);
	}

	public void op_MultiplicationAssignment(Matrix mat)
	{
		Rotate(mat);
	}

	public void op_AdditionAssignment(PointF p)
	{
		Move(p);
	}
}
