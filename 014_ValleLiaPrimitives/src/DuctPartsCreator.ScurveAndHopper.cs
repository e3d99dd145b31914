/*
 * Builds geometry for duct parts that run between a lower rectangle and an upper rectangle: a
 * hopper made of stacked rectangular rings, and an S-curve whose mesh vertices are turned into
 * shading items. The AddMesh methods append vertices and faces to a Math.Mesh. The matching
 * AddShadingItems methods read those vertices back by index and copy them into a ShadingItem as
 * quads and optional edge lines, so they depend on the vertex order the mesh builders write.
 * RevisePointArray inserts and pads points in two profile lists so that the lists can be paired
 * index by index.
 */
using System;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	public partial class DuctPartsCreator
	{
		/// <summary>
		/// Forwards to the overload that takes two more bool arguments, passing false for both;
		/// this wrapper passes the ref values through unchanged.
		/// </summary>
		public static bool AddMeshScurve(Math.Mesh mesh, DivideSetting divideSetting, Math.Rectangle shapeOfLower, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double curvature, double straight1, double straight2, bool fakeMode, ref int baseVertexBottomIndex, ref int baseVertexTopIndex, ref int pointsLeftCount, ref int pointsRightCount)
		{
			return DuctPartsCreator.AddMeshScurve(mesh, divideSetting, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, curvature, straight1, straight2, fakeMode, ref baseVertexBottomIndex, ref baseVertexTopIndex, ref pointsLeftCount, ref pointsRightCount, false, false);
		}

		/// <summary>
		/// Expects bottom-profile vertices in the mesh from baseVertexBottomIndex up to
		/// baseVertexTopIndex, and top-profile vertices from baseVertexTopIndex to the end of the
		/// mesh. Each profile holds pointsLeftCount left points followed by pointsRightCount right
		/// points. The method emits four pieces, each with fresh copies of the points: the bottom
		/// cap, the top cap, the left wall and the right wall. Indices are cast to short, so the
		/// item must stay below 32768 vertices.
		/// </summary>
		public static void AddShadingItemsScurve(ShadingEntity shadingEntity, ShadingCreateSettings createSettings, Math.Mesh mesh, int baseVertexBottomIndex, int baseVertexTopIndex, int pointsLeftCount, int pointsRightCount, ShadingItem item)
		{
			DivideSetting divideSetting = Application.ShadingSettings.DivideSetting;

			// Bottom cap: quad k joins left points k-1 and k with right points k-1 and k. With 3
			// left and 3 right points starting at 0, that gives (0,3,4,1) and (1,4,5,2). Only
			// pointsLeftCount-1 quads are made, so right points beyond that count are never
			// joined.
			int bottomStart = item.VertexCount;
			for (int i = baseVertexBottomIndex; i < baseVertexTopIndex; i++)
			{
				item.AddVertex(mesh.Vertexs[i].Point, Math.Point.Empty);
			}
			for (int i = bottomStart + 1; i < bottomStart + pointsLeftCount; i++)
			{
				item.AddTriangle((short)(i - 1), (short)(i + (pointsLeftCount - 1)), (short)(i + pointsLeftCount), (short)i);
			}
			// The left profile and the right profile each get their own chain of edge lines, and
			// no line joins the last left point to the first right point.
			if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
			{
				for (int i = bottomStart; i < bottomStart + pointsLeftCount - 1; i++)
				{
					item.AddLine((short)i, (short)(i + 1));
				}
				for (int i = bottomStart + pointsLeftCount; i < bottomStart + pointsLeftCount + pointsRightCount - 1; i++)
				{
					item.AddLine((short)i, (short)(i + 1));
				}
			}

			// The top cap uses the same layout as the bottom but lists each quad's corners in
			// reverse order, such as left1, right1, right0, left0, so its winding is opposite to
			// the bottom cap.
			int topStart = item.VertexCount;
			for (int i = baseVertexTopIndex; i < mesh.Vertexs.Count; i++)
			{
				item.AddVertex(mesh.Vertexs[i].Point, Math.Point.Empty);
			}
			for (int i = topStart; i < topStart + pointsLeftCount - 1; i++)
			{
				item.AddTriangle((short)(i + 1), (short)(i + pointsLeftCount + 1), (short)(i + pointsLeftCount), (short)i);
			}
			if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
			{
				for (int i = topStart; i < topStart + pointsLeftCount - 1; i++)
				{
					item.AddLine((short)i, (short)(i + 1));
				}
				for (int i = topStart + pointsLeftCount; i < topStart + pointsLeftCount + pointsRightCount - 1; i++)
				{
					item.AddLine((short)i, (short)(i + 1));
				}
			}

			// The left wall interleaves bottom and top copies of each left point, so bottom point
			// k lands at leftSideStart+2k and its top partner at +2k+1.
			int leftSideStart = item.VertexCount;
			for (int i = 0; i < pointsLeftCount; i++)
			{
				item.AddVertex(mesh.Vertexs[baseVertexBottomIndex + i].Point, Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[baseVertexTopIndex + i].Point, Math.Point.Empty);
			}
			for (int i = 1; i < pointsLeftCount; i++)
			{
				// Quad k takes top k-1, bottom k-1, bottom k and top k; with leftSideStart 10 and
				// k=1 that is (11,10,12,13).
				int index = leftSideStart + 2 * i;
				item.AddTriangle((short)(index - 1), (short)(index - 2), (short)index, (short)(index + 1));
			}

			// The right wall uses the same interleaving, but its quads run bottom k-1, top k-1,
			// top k, bottom k, the opposite winding to the left wall.
			int rightSideStart = item.VertexCount;
			for (int i = 0; i < pointsRightCount; i++)
			{
				item.AddVertex(mesh.Vertexs[baseVertexBottomIndex + pointsLeftCount + i].Point, Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[baseVertexTopIndex + pointsLeftCount + i].Point, Math.Point.Empty);
			}
			for (int i = 1; i < pointsRightCount; i++)
			{
				int index = rightSideStart + 2 * i;
				item.AddTriangle((short)(index - 2), (short)(index - 1), (short)(index + 1), (short)index);
			}
		}

		/// <summary>
		/// Stacks two to four rings of four corner vertices each, starting at the mesh's current
		/// vertex count, and joins each pair of neighbouring rings with four side faces. The upper
		/// rectangle takes the lower one's Vector and Normal, so only its center and size differ.
		/// </summary>
		public static void AddMeshHopper(Math.Mesh mesh, DivideSetting divideSetting, Math.Rectangle shapeOfLower, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double straight1, double straight2)
		{
			Math.Rectangle rectangle = default(Math.Rectangle);
			rectangle.Vector = shapeOfLower.Vector;
			rectangle.Normal = shapeOfLower.Normal;
			rectangle.Center = centerOfUpper;
			rectangle.Width = widthOfUpper;
			rectangle.Height = heightOfUpper;
			// count marks the first vertex of the ring the next faces start from; after each
			// optional ring it moves up by 4, so the following faces start at that ring.
			int count = mesh.Vertexs.Count;
			int i = 0;
			while (i < 4)
			{
				PointF edge = (PointF)shapeOfLower.get_Edge(i);
				mesh.AddVertex(edge);
				i++;
			}
			// A nonzero straight1 adds a ring equal to the lower rectangle moved straight1 along
			// its normal; zero adds no ring here.
			if (straight1 != 0.0)
			{
				Math.Rectangle rectangle2 = shapeOfLower;
				rectangle2.Center.op_AdditionAssignment(rectangle2.Normal * straight1);
				int j = 0;
				while (j < 4)
				{
					PointF edge2 = (PointF)rectangle2.get_Edge(j);
					mesh.AddVertex(edge2);
					j++;
				}
				// Face n joins corners n and n+1 of one ring to the same corners of the next ring,
				// and the fourth face wraps from corner 3 back to corner 0. With count 0 the faces
				// are (0,1,5,4), (1,2,6,5), (2,3,7,6) and (3,0,4,7).
				mesh.AddFace((short)count, (short)(count + 1), (short)(count + 5), (short)(count + 4), Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible);
				mesh.AddFace((short)(count + 1), (short)(count + 2), (short)(count + 6), (short)(count + 5), Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible);
				mesh.AddFace((short)(count + 2), (short)(count + 3), (short)(count + 7), (short)(count + 6), Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible);
				mesh.AddFace((short)(count + 3), (short)count, (short)(count + 4), (short)(count + 7), Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible);
				count += 4;
			}
			// A nonzero straight2 adds a ring equal to the upper rectangle moved straight2 against
			// its normal.
			if (straight2 != 0.0)
			{
				Math.Rectangle rectangle3 = rectangle;
				rectangle3.Center.op_SubtractionAssignment(rectangle3.Normal * straight2);
				int k = 0;
				while (k < 4)
				{
					PointF edge3 = (PointF)rectangle3.get_Edge(k);
					mesh.AddVertex(edge3);
					k++;
				}
				mesh.AddFace((short)count, (short)(count + 1), (short)(count + 5), (short)(count + 4), Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible);
				mesh.AddFace((short)(count + 1), (short)(count + 2), (short)(count + 6), (short)(count + 5), Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible);
				mesh.AddFace((short)(count + 2), (short)(count + 3), (short)(count + 7), (short)(count + 6), Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible);
				mesh.AddFace((short)(count + 3), (short)count, (short)(count + 4), (short)(count + 7), Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible);
				count += 4;
			}
			// The upper rectangle is always the last ring. Its faces join it to the ring added
			// just before, which is the lower rectangle itself when both straights are zero.
			int m = 0;
			while (m < 4)
			{
				PointF edge4 = (PointF)rectangle.get_Edge(m);
				mesh.AddVertex(edge4);
				m++;
			}
			mesh.AddFace((short)count, (short)(count + 1), (short)(count + 5), (short)(count + 4), Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible);
			mesh.AddFace((short)(count + 1), (short)(count + 2), (short)(count + 6), (short)(count + 5), Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible);
			mesh.AddFace((short)(count + 2), (short)(count + 3), (short)(count + 7), (short)(count + 6), Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible);
			mesh.AddFace((short)(count + 3), (short)count, (short)(count + 4), (short)(count + 7), Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.Invisible, Math.Mesh.FaceEdgeFlags.Visible);
		}

		/// <summary>
		/// Reads mesh vertices from index 0, so the hopper's rings must be the only vertices in the
		/// mesh, four per ring in AddMeshHopper's order. Each band between two rings becomes four
		/// quads, each with its own four vertex copies, so no quads share a vertex.
		/// </summary>
		public static void AddShadingItemsHopper(ShadingEntity shadingEntity, ShadingCreateSettings createSettings, Math.Mesh mesh, ShadingItem item)
		{
			DivideSetting divideSetting = Application.ShadingSettings.DivideSetting;
			int vertexCount = item.VertexCount;
			// index is two past the band's first vertex b, so index-2 is b. The loop runs while
			// b+7, the last corner of the next ring, exists. With 12 vertices (three rings) it
			// handles b=0 and b=4 and stops at b=8.
			int index = 2;
			while (index - 2 <= mesh.Vertexs.Count - 8)
			{
				item.AddVertex(mesh.Vertexs[index].Point, Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[index + 1].Point, Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[index + 5].Point, Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[index + 4].Point, Math.Point.Empty);
				// This quad covers corners 2 and 3 of both rings; its lines run from b+2 to b+6
				// and from b+3 to b+7.
				item.AddTriangle((short)vertexCount, (short)(vertexCount + 1), (short)(vertexCount + 2), (short)(vertexCount + 3));
				// Only this quad and the next one add lines. Together they draw each of the four
				// corner edges between the rings once, so the other two quads add none.
				if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
				{
					item.AddLine((short)vertexCount, (short)(vertexCount + 3));
					item.AddLine((short)(vertexCount + 1), (short)(vertexCount + 2));
				}
				int vertexCount2 = item.VertexCount;
				item.AddVertex(mesh.Vertexs[index - 2].Point, Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[index - 1].Point, Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[index + 3].Point, Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[index + 2].Point, Math.Point.Empty);
				// Corners 0 and 1; lines b to b+4 and b+1 to b+5.
				item.AddTriangle((short)vertexCount2, (short)(vertexCount2 + 1), (short)(vertexCount2 + 2), (short)(vertexCount2 + 3));
				if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
				{
					item.AddLine((short)vertexCount2, (short)(vertexCount2 + 3));
					item.AddLine((short)(vertexCount2 + 1), (short)(vertexCount2 + 2));
				}
				// The remaining sides, corners 1–2 and 3–0, get quads without lines.
				int vertexCount3 = item.VertexCount;
				item.AddVertex(mesh.Vertexs[index - 1].Point, Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[index].Point, Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[index + 4].Point, Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[index + 3].Point, Math.Point.Empty);
				item.AddTriangle((short)vertexCount3, (short)(vertexCount3 + 1), (short)(vertexCount3 + 2), (short)(vertexCount3 + 3));
				vertexCount = item.VertexCount;
				item.AddVertex(mesh.Vertexs[index + 1].Point, Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[index - 2].Point, Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[index + 2].Point, Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[index + 5].Point, Math.Point.Empty);
				item.AddTriangle((short)vertexCount, (short)(vertexCount + 1), (short)(vertexCount + 2), (short)(vertexCount + 3));
				index += 4;
				vertexCount += 4;
			}
		}

		/// <summary>
		/// Walks the left and right lists side by side and inserts interpolated points into one
		/// list or the other, then pads the shorter list. Afterward both lists have the same count.
		/// Both lists are changed in place.
		/// </summary>
		private static void RevisePointArray(PointArray pointsLeft, PointArray pointsRight, Math.Point zv, Math.Point xv)
		{
			int leftCount = pointsLeft.Count;
			int rightCount = pointsRight.Count;
			int leftIndex = 1;
			int rightIndex = 1;
			// With one left point or none, no pairing is tried and the lists are only padded.
			if (1 < leftCount)
			{
				int prevLeftIndex = 0;
				int prevRightIndex = 0;
				// prevLeftIndex and prevRightIndex always stay one below leftIndex and rightIndex,
				// because every branch moves all four together.
				while (rightIndex < rightCount)
				{
					Math.Point rightPoint = pointsRight[rightIndex];
					double distance = Math.Point.Valvavan(pointsLeft[leftIndex] - rightPoint, zv);
					// distance is the Valvavan of the gap from the right point to the left point,
					// taken with zv. When it is near zero the two points already pair up and both
					// lists step on.
					if (Calc.IsNearZero(distance))
					{
						leftIndex++;
						prevLeftIndex++;
						rightIndex++;
						prevRightIndex++;
					}
					else if (distance < 0.0)
					{
						// A negative distance inserts a point into the right list just before
						// rightIndex. The point is moved from pointsRight[rightIndex] by distance
						// along zv and by stepX*distance/stepZ along xv. Example: distance -0.5,
						// stepZ 2 and stepX 1 give that point plus -0.5*zv and -0.25*xv.
						Math.Point prevRight = pointsRight[prevRightIndex];
						double stepZ = Math.Point.Valvavan(pointsRight[rightIndex] - prevRight, zv);
						double stepX = Math.Point.Valvavan(pointsRight[rightIndex] - prevRight, xv);
						Math.Point offsetX = xv * stepX * (distance / stepZ);
						Math.Point offsetZ = zv * distance;
						Math.Point inserted = pointsRight[rightIndex] + offsetZ + offsetX;
						pointsRight.Insert(rightIndex, inserted);
						// The inserted point now sits at the old rightIndex, so this step returns
						// rightIndex to the original right point while leftIndex moves on to the
						// next left point.
						rightIndex++;
						prevRightIndex++;
						rightCount++;
						leftIndex++;
						prevLeftIndex++;
					}
					else
					{
						// Otherwise a point is inserted into the left list the same way, but the
						// offsets are subtracted from pointsLeft[leftIndex].
						Math.Point prevLeft = pointsLeft[prevLeftIndex];
						double stepZ = Math.Point.Valvavan(pointsLeft[leftIndex] - prevLeft, zv);
						double stepX = Math.Point.Valvavan(pointsLeft[leftIndex] - prevLeft, xv);
						Math.Point offsetX = xv * stepX * (distance / stepZ);
						Math.Point offsetZ = zv * distance;
						Math.Point inserted = pointsLeft[leftIndex] - offsetZ - offsetX;
						pointsLeft.Insert(leftIndex, inserted);
						leftIndex++;
						prevLeftIndex++;
						leftCount++;
						rightIndex++;
						prevRightIndex++;
					}
					// Stops once the left list is used up; any remaining right points are left as
					// they are.
					if (leftIndex >= leftCount)
					{
						break;
					}
				}
			}
			// Padding: the shorter list repeats its last point until the counts match. For
			// example, 5 left and 3 right points give two extra copies of the last right point.
			while (pointsLeft.Count > pointsRight.Count)
			{
				Math.Point lastRight = pointsRight[pointsRight.Count - 1];
				pointsRight.Add(lastRight);
			}
			while (pointsRight.Count > pointsLeft.Count)
			{
				Math.Point lastLeft = pointsLeft[pointsLeft.Count - 1];
				pointsLeft.Add(lastLeft);
			}
		}
	}
}
