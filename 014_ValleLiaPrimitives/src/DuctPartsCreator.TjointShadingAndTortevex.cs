using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;



namespace ValleLia.Primitives{
	public partial class DuctPartsCreator{
		/// <summary>
		/// Appends the shaded faces of a tee junction's straight trunk to item, then each attached
		/// side branch through AddShadingItemsThopper, then a cap quad when nothing is attached on
		/// top. Local vertex indices are cast to short, so item must stay under 32768 vertices.
		/// </summary>
		public static void AddShadingItemsTjoint(ShadingEntity shadingEntity, ShadingCreateSettings createSettings, Math.Mesh mesh, [MarshalAs(UnmanagedType.U1)] bool attachOfUpper, [MarshalAs(UnmanagedType.U1)] bool attachOfRight, [MarshalAs(UnmanagedType.U1)] bool attachOfLeft, ElbowTypeFlag typeOfRight, ElbowTypeFlag typeOfLeft, int baseVertexRightHopperBottomIndex, int baseVertexRightHopperTopIndex, int pointsRightHopperLeftCount, int pointsRightHopperRightCount, int baseVertexLeftHopperBottomIndex, int baseVertexLeftHopperTopIndex, int pointsLeftHopperLeftCount, int pointsLeftHopperRightCount, int baseVertexStraightIndex, [MarshalAs(UnmanagedType.U1)] bool zeroLengthOfLowerRight, [MarshalAs(UnmanagedType.U1)] bool zeroLengthOfUpperRight, [MarshalAs(UnmanagedType.U1)] bool zeroLengthOfLowerLeft, [MarshalAs(UnmanagedType.U1)] bool zeroLengthOfUpperLeft, ShadingItem item){


			// num2 is the number of points along one edge of the straight section. It starts at 4,
			// drops to 3 when both lower lengths are zero and drops by one more when both upper
			// lengths are zero, so it ranges from 2 to 4.
			int num2 = 4;
			if (zeroLengthOfLowerLeft && zeroLengthOfLowerRight){
				num2 = 3;
			}
			if (zeroLengthOfUpperLeft && zeroLengthOfUpperRight){
				num2--;
			}
			int vertexStraightIndex = baseVertexStraightIndex;
			// The second straight block in mesh begins after both rows of the first, each row
			// being num2 vertices long. For example, with num2 = 4 it begins 8 vertices after
			// baseVertexStraightIndex.
			int num3 = num2 * 2;
			int vertexStraightIndex2 = baseVertexStraightIndex + num3;
			int num4;
			// num4 and num5 are how many points are held back from the top of the left and right
			// rows. Two points are held back only when that upper length is nonzero and nothing is
			// attached above, so the cap quad added at the end can close the opening.
			if (!zeroLengthOfUpperLeft && !attachOfUpper){
				num4 = 2;
			}else{
				num4 = 1;
			}
			int num5;
			if (!zeroLengthOfUpperRight && !attachOfUpper){
				num5 = 2;
			}else{
				num5 = 1;
			}
			// Vertex indices from here are relative to item's current count, because earlier faces
			// may already be in item.
			int vertexCount = item.VertexCount;
			int i;
			for (i = 0; i < num2; i++){
				item.AddVertex(mesh.Vertexs[i + vertexStraightIndex].Point.op_Implicit(), Math.Point.Empty);
			}
			for (i = 0; i < num2; i++){
				item.AddVertex(mesh.Vertexs[num2 + vertexStraightIndex + i].Point.op_Implicit(), Math.Point.Empty);
			}
			// The top end of each strip is clamped to num2 - num4 on the left and num2 - num5 on
			// the right, so the strip stops short where the cap quad will go. For example, with
			// num2 = 4 and num4 = 2, indices stop at 2.
			int num6 = num2 - num4;
			int num7 = num2 - num5;
			int num8 = 1;

			// Runs num2 - 1 times, one quad per gap between consecutive points.
			for (int num9 = num2 - 1; num9 > 0; num9--){
				int num46;
				if (num8 > num6){
					num46 = num6;
				}else{
					num46 = num8;
				}
				int num10;
				if (num8 > num7){
					num10 = num7;
				}else{
					num10 = num8;
				}
				item.AddTriangle((short)(vertexCount - 1 + num8), (short)(vertexCount + num2 - 1 + num8), (short)(vertexCount + num2 + num10), (short)(vertexCount + num46));
				num8++;
			}

			// This block repeats the previous one for the opposite straight face. The corner order
			// is reversed so the face points the other way.
			vertexCount = item.VertexCount;
			for (i = 0; i < num2; i++){
				item.AddVertex(mesh.Vertexs[i + vertexStraightIndex2].Point.op_Implicit(), Math.Point.Empty);
			}
			for (i = 0; i < num2; i++){
				item.AddVertex(mesh.Vertexs[num2 + vertexStraightIndex2 + i].Point.op_Implicit(), Math.Point.Empty);
			}
			int num11 = num2 - num4;
			int num12 = num2 - num5;
			int num13 = 1;

			for (int num14 = num2 - 1; num14 > 0; num14--){
				int num15;
				if (num13 > num11){
					num15 = num11;
				}else{
					num15 = num13;
				}
				int num16;
				if (num13 > num12){
					num16 = num12;
				}else{
					num16 = num13;
				}
				// The winding here is mirrored from the first face so that both faces point
				// outward.
				item.AddTriangle((short)(num13 + vertexCount + num2 - 1), (short)(num13 + vertexCount - 1), (short)(num15 + vertexCount), (short)(num16 + vertexCount + num2));
				num13++;
			}
			// When either lower length is nonzero, index 0 starts the lower straight piece. The
			// quad that follows it is the one the side branch replaces.
			int num17;
			if (!zeroLengthOfLowerRight || !zeroLengthOfLowerLeft){
				num17 = 1;
			}else{
				num17 = 0;
			}
			// This side face joins the first rows of both straight blocks, and its vertices are
			// added again rather than reused, so the shading for this face stays separate.
			int vertexCount2 = item.VertexCount;
			for (i = 0; i < num2; i++){
				item.AddVertex(mesh.Vertexs[i + vertexStraightIndex].Point.op_Implicit(), Math.Point.Empty);
			}
			for (i = 0; i < num2; i++){
				item.AddVertex(mesh.Vertexs[i + vertexStraightIndex2].Point.op_Implicit(), Math.Point.Empty);
			}
			int num18 = num2 - num4;

			if (0 < num18){
				int num19 = num17;
				int num20 = -1;
				int num21 = 1;
				while (num20 + num21 < num18){
					// When a left branch is attached, the quad at index num19 is left out so the
					// branch opening stays clear.
					if (!attachOfLeft || num20 + num21 != num19){
						int num22 = num21 + vertexCount2;
						int num23 = num22 - 1;
						int num24 = num21 + num2 + vertexCount2;
						int num25 = num23 + num2;
						short num26 = (short)num22;
						item.AddTriangle((short)num23, num26, (short)num24, (short)num25);
						// The edge lines trace only the two rungs of the quad, never its long
						// sides, so adjacent strips do not draw the same line twice.
						if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)){
							item.AddLine((short)num23, num26);
							item.AddLine((short)num25, (short)num24);
						}
					}
					num21++;
				}
			}

			vertexCount2 = item.VertexCount;
			for (i = 0; i < num2; i++){
				item.AddVertex(mesh.Vertexs[num2 + vertexStraightIndex + i].Point.op_Implicit(), Math.Point.Empty);
			}
			for (i = 0; i < num2; i++){
				item.AddVertex(mesh.Vertexs[num2 + vertexStraightIndex2 + i].Point.op_Implicit(), Math.Point.Empty);
			}
			num18 = num2 - num5;
			if (0 < num18){
				int num27 = num17;
				int num28 = -1;
				int num29 = 1;

				while (num28 + num29 < num18){
					// Same as the left side. The quad at num27 is left out so the right branch can
					// connect.
					if (!attachOfRight || num29 + num28 != num27){
						int num30 = num29 + vertexCount2;
						int num31 = num30 + num2;
						int num32 = num29 + num2 + vertexCount2 - 1;
						int num33 = num30 - 1;
						short num34 = (short)num30;
						item.AddTriangle((short)num33, (short)num32, (short)num31, num34);
						if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)){
							item.AddLine((short)num33, num34);
							item.AddLine((short)num32, (short)num31);
						}
					}
					num29++;
				}
			}
			int num35;
			if (!zeroLengthOfLowerRight || !zeroLengthOfLowerLeft){
				num35 = 1;
			}else{
				num35 = 0;
			}
			// Rebuilds the start offsets of the four 2·num2 vertex groups just added to item. The
			// branch opening starts num35 into each group, and these offsets are passed to
			// AddShadingItemsThopper. They are computed from zero, so they hold only when item was
			// empty on entry.
			int num36 = num35 + num2;
			int vertexStraightIndex3 = num36 + num2;
			int num37 = vertexStraightIndex3 + num2;
			int vertexStraightIndex4 = num37 + num2;
			int num38 = vertexStraightIndex4 + num2;
			int num39 = num38 + num2;
			int num40 = num39 + num2;
			if (attachOfRight){
				AddShadingItemsThopper(shadingEntity, createSettings, mesh, typeOfRight, rightBranch: true, baseVertexRightHopperBottomIndex, baseVertexRightHopperTopIndex, pointsRightHopperLeftCount, pointsRightHopperRightCount, num36, num37, num39, num40, item);
				// When a top piece is attached, this line marks where the upper straight length
				// meets it, because the side strip stopped short of the top there.
				if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType) && !zeroLengthOfUpperRight && attachOfUpper){
					item.AddLine((short)(num40 + 1), (short)(num39 + 1));
				}
			}
			if (attachOfLeft){
				AddShadingItemsThopper(shadingEntity, createSettings, mesh, typeOfLeft, rightBranch: false, baseVertexLeftHopperBottomIndex, baseVertexLeftHopperTopIndex, pointsLeftHopperLeftCount, pointsLeftHopperRightCount, num35, vertexStraightIndex3, vertexStraightIndex4, num38, item);
				if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType) && !zeroLengthOfUpperLeft && attachOfUpper){
					item.AddLine((short)(num38 + 1), (short)(vertexStraightIndex4 + 1));
				}
			}
			// The open top of the straight section is closed with one quad whose corners are the
			// first held-back point of each of the four rows.
			if (!attachOfUpper){
				num40 = item.VertexCount;
				item.AddVertex(mesh.Vertexs[num2 - num4 + baseVertexStraightIndex].Point.op_Implicit(), Math.Point.Empty);
				int num41 = num3 - num5;
				item.AddVertex(mesh.Vertexs[num41 + baseVertexStraightIndex].Point.op_Implicit(), Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[num41 + vertexStraightIndex2].Point.op_Implicit(), Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[vertexStraightIndex2 - num4 + num2].Point.op_Implicit(), Math.Point.Empty);
				int num42 = num40 + 3;
				int num43 = num40 + 2;
				int num44 = num40 + 1;
				short num45 = (short)num40;
				item.AddTriangle(num45, (short)num44, (short)num43, (short)num42);
				if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)){
					item.AddLine(num45, (short)num44);
					item.AddLine((short)num43, (short)num42);
				}
			}
		}

		/// <summary>
		/// Fits an arc to one side of a transition so that it is tangent to the lower straight run
		/// and to the upper one. Returns false when the offset along Vector is near zero, because
		/// the side is then straight. okflag is set to false only when the sideways offset is
		/// larger than the axial offset.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool GetTortevexParametersArc([MarshalAs(UnmanagedType.U1)] bool right, Math.Rectangle shapeOfLower, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double straight1, double straight2, ref Math.Arc arc, ref bool edgeLower, ref bool okflag){
			Math.Point point2 = shapeOfLower.Vector;
			Math.Point yVector = shapeOfLower.YVector;
			Math.Point normal = shapeOfLower.Normal;
			Math.Rectangle rectangle = shapeOfLower;
			// The upper rectangle takes the lower one's orientation and changes only its center
			// and size.
			rectangle.Center = centerOfUpper;
			rectangle.Width = widthOfUpper;
			rectangle.Height = heightOfUpper;
			// Both ends are moved inward by their straight lengths, so the arc spans only the part
			// in between.
			Math.Point a = normal * straight1;
			shapeOfLower.Center.op_AdditionAssignment(a);
			Math.Point a2 = normal * straight2;
			rectangle.Center.op_SubtractionAssignment(a2);
			Math.Point point6 = rectangle.Center - shapeOfLower.Center;
			// Removes the offset along YVector, which keeps the arc in the plane set by Vector and
			// Normal.
			Math.Point b = yVector * Math.Point.Valvavan(point6, yVector);
			rectangle.Center.op_SubtractionAssignment(b);
			Math.Point point3 = default(Math.Point);
			Math.Point point4 = default(Math.Point);
			Math.Point point5 = default(Math.Point);
			Math.Point yVector2 = default(Math.Point);
			Math.Point vector = default(Math.Point);
			if (right){
				point3 = shapeOfLower.Right;
				point4 = rectangle.Right;
				Math.Point right2 = shapeOfLower.Right;
				double num = Math.Point.Valvavan(rectangle.Right - right2, point2);
				if (Calc.IsNearZero(num)){
					return false;
				}
				byte b2;
				// edgeLower is true when the upper edge lies farther out than the lower one. The
				// arc is then hung from the upper point.
				if (num > 0.0){
					b2 = 1;
				}else{
					b2 = 0;
				}
				edgeLower = b2 != 0;
				if (b2 != 0){
					point5 = rectangle.Right;
				}else{
					point5 = shapeOfLower.Right;
				}
				vector = -yVector;
				yVector2 = -point2;
			}else{
				point3 = shapeOfLower.Left;
				point4 = rectangle.Left;
				Math.Point point7 = -point2;
				Math.Point left = shapeOfLower.Left;
				double num2 = Math.Point.Valvavan(rectangle.Left - left, point7);
				if (Calc.IsNearZero(num2)){
					return false;
				}
				byte b3;
				if (num2 > 0.0){
					b3 = 1;
				}else{
					b3 = 0;
				}
				edgeLower = b3 != 0;
				if (b3 != 0){
					point5 = rectangle.Left;
				}else{
					point5 = shapeOfLower.Left;
				}
				vector = yVector;
				yVector2 = point2;
			}
			double num3 = System.Math.Abs(Math.Point.Valvavan(point4 - point3, point2));
			double num4 = System.Math.Abs(Math.Point.Valvavan(point4 - point3, normal));
			if (num3 > num4){
				okflag = false;
				return false;
			}
			// For sideways offset num3 and axial offset num4, the sweep is π − 2·atan2(num4,
			// num3). For example, with num3 = 1 and num4 = 2 the sweep is about 0.93 rad, or 53°.
			double num5 = 3.1415926535897931 - System.Math.Atan2(num4, num3) * 2.0;
			double num6 = num4 / System.Math.Tan(num5);
			// Because num3 ≤ num4 is checked above, Min here always returns num3.
			double num7 = System.Math.Min(num3, num4) + num6;
			Math.Point point = yVector2 * num7;
			Math.Point center = point5 + point;
			arc.Center = center;
			arc.Radius = num7;
			Math.Point vector2 = point3 - arc.Center;
			Math.Point vector3 = vector2.UnitVector();
			arc.Vector = vector3;
			arc.Normal = vector;
			arc.StartAngle = 0.0;
			arc.SweepAngle = System.Math.Abs(Angle.ToDegree(num5));
			return true;
		}
		
		/// <summary>
		/// Adds the four sides of a tapered transition to mesh and returns okflag. When mesh is
		/// null it only tests whether the arcs can be made.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool AddMeshTortevex(Math.Mesh mesh, DivideSetting divideSetting, Math.Rectangle shapeOfLower, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double straight1, double straight2, ref int baseVertexBottomIndex, ref int baseVertexTopIndex, ref int pointsLeftCount, ref int pointsRightCount, ref bool edgeOfRightLower, ref bool edgeOfLeftLower, ref bool edgeOfRightUpper, ref bool edgeOfLeftUpper){

			bool okflag = true;
			// Negative straight lengths are treated as no straight run.
			if (straight1 < 0.0){
				straight1 = 0.0;
			}
			if (straight2 < 0.0){
				straight2 = 0.0;
			}
			Math.Point vector = shapeOfLower.Vector;
			Math.Point normal2 = shapeOfLower.Normal;
			Math.Arc arc = default(Math.Arc);
			bool edgeLower = false;
			bool num = GetTortevexParametersArc(right: false, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, straight1, straight2, ref arc, ref edgeLower, ref okflag);
			Math.Arc arc2 = default(Math.Arc);
			bool edgeLower2 = false;
			bool num2 = GetTortevexParametersArc(right: true, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, straight1, straight2, ref arc2, ref edgeLower2, ref okflag);
			// Both arcs are computed first so that okflag reflects both sides even when only a
			// check was asked for.
			if (mesh == null){
				return okflag;
			}
			// If either side fails the check, both sides fall back to straight lines, so the
			// transition stays symmetric.
			if (!okflag){
				num = false;
				num2 = false;
			}
			List<Math.Arc> list = new List<Math.Arc>();
			if (num){
				list.Add(arc);
			}
			if (num2){
				list.Add(arc2);
			}
			// All four edges are split with the same count, so vertex i on one edge pairs with
			// vertex i on the next. This is what lets the faces below join them by index.
			int maxDivideCount = GetMaxDivideCount(divideSetting, list);
			Math.Point yVector = shapeOfLower.YVector * (heightOfUpper * 0.5);
			Math.Point point = shapeOfLower.Vector * (widthOfUpper * 0.5);
			Math.Point point2 = centerOfUpper + point + yVector;
			Math.Point edge = shapeOfLower.get_Edge(0);
			Math.Line line = new Math.Line(edge, point2);
			Math.Point yVector2 = shapeOfLower.YVector * (heightOfUpper * 0.5);
			Math.Point point3 = shapeOfLower.Vector * (widthOfUpper * 0.5);
			Math.Point point4 = centerOfUpper - point3 + yVector2;
			Math.Point edge2 = shapeOfLower.get_Edge(1);
			Math.Line line2 = new Math.Line(edge2, point4);
			Math.Point yVector3 = shapeOfLower.YVector * (heightOfUpper * 0.5);
			Math.Point point5 = shapeOfLower.Vector * (widthOfUpper * 0.5);
			Math.Point point6 = centerOfUpper - point5 - yVector3;
			Math.Point edge3 = shapeOfLower.get_Edge(2);
			Math.Line line3 = new Math.Line(edge3, point6);
			Math.Point yVector4 = shapeOfLower.YVector * (heightOfUpper * 0.5);
			Math.Point point7 = shapeOfLower.Vector * (widthOfUpper * 0.5);
			Math.Point point8 = centerOfUpper + point7 - yVector4;
			Math.Point edge4 = shapeOfLower.get_Edge(3);
			Math.Line line4 = new Math.Line(edge4, point8);
			PointArray pointArray = new PointArray();
			PointArray pointArray2 = new PointArray();
			if (num2){
				pointArray.Add(DividePoints(arc2, line4, normal2, vector, maxDivideCount));
				pointArray2.Add(DividePoints(arc2, line, normal2, vector, maxDivideCount));
			}else{
				pointArray.Add(DividePoints(line4, maxDivideCount));
				pointArray2.Add(DividePoints(line, maxDivideCount));
			}
			PointArray pointArray3 = new PointArray();
			PointArray pointArray4 = new PointArray();
			if (num){
				pointArray3.Add(DividePoints(arc, line3, normal2, vector, maxDivideCount));
				pointArray4.Add(DividePoints(arc, line2, normal2, vector, maxDivideCount));
			}else{
				pointArray3.Add(DividePoints(line3, maxDivideCount));
				pointArray4.Add(DividePoints(line2, maxDivideCount));
			}
			edgeOfRightLower = false;
			edgeOfLeftLower = false;
			edgeOfRightUpper = false;
			edgeOfLeftUpper = false;
			// When a lower straight run exists, each edge gets an extra first point, the original
			// lower corner, so the run becomes the first segment.
			if (straight1 != 0.0){
				pointArray2.Insert(0, shapeOfLower.get_Edge(0));
				pointArray4.Insert(0, shapeOfLower.get_Edge(1));
				pointArray3.Insert(0, shapeOfLower.get_Edge(2));
				pointArray.Insert(0, shapeOfLower.get_Edge(3));
				// An edge line is shown where a straight run meets the arc, but only on the end
				// where the arc is hung.
				if (edgeLower2){
					edgeOfRightLower = num2;
				}
				if (edgeLower){
					edgeOfLeftLower = num;
				}
			}
			if (straight2 != 0.0){
				Math.Point yVector5 = shapeOfLower.YVector * (heightOfUpper * 0.5);
				Math.Point point9 = shapeOfLower.Vector * (widthOfUpper * 0.5);
				Math.Point point10 = centerOfUpper + point9 + yVector5;
				pointArray2.Add(point10);
				Math.Point yVector6 = shapeOfLower.YVector * (heightOfUpper * 0.5);
				Math.Point point11 = shapeOfLower.Vector * (widthOfUpper * 0.5);
				Math.Point point12 = centerOfUpper - point11 + yVector6;
				pointArray4.Add(point12);
				Math.Point yVector7 = shapeOfLower.YVector * (heightOfUpper * 0.5);
				Math.Point point13 = shapeOfLower.Vector * (widthOfUpper * 0.5);
				Math.Point point14 = centerOfUpper - point13 - yVector7;
				pointArray3.Add(point14);
				Math.Point yVector8 = shapeOfLower.YVector * (heightOfUpper * 0.5);
				Math.Point point15 = shapeOfLower.Vector * (widthOfUpper * 0.5);
				Math.Point point16 = centerOfUpper + point15 - yVector8;
				pointArray.Add(point16);
				if (!edgeLower2){
					edgeOfRightUpper = num2;
				}
				if (!edgeLower){
					edgeOfLeftUpper = num;
				}
			}
			// length is the vertex count before these vertices are added. All face indices are
			// offset by it, so the mesh may already hold geometry.
			int length = mesh.Vertexs.Count;
			pointsLeftCount = pointArray4.Count;
			pointsRightCount = pointArray2.Count;
			baseVertexBottomIndex = 0;
			for (int i = 0; i < pointArray3.Count; i++){
				mesh.AddVertex((PointF)pointArray3[i]);
			}
			for (int j = 0; j < pointArray.Count; j++){
				mesh.AddVertex((PointF)pointArray[j]);
			}
			// The upper group is offset from length by the size of the lower group.
			baseVertexTopIndex = mesh.Vertexs.Count - length;
			for (int k = 0; k < pointArray4.Count; k++){
				mesh.AddVertex((PointF)pointArray4[k]);
			}
			for (int l = 0; l < pointArray2.Count; l++){
				mesh.AddVertex((PointF)pointArray2[l]);
			}
			// Index i2 + 1 has to stay within range, so only pointsLeftCount − 1 quads are made.
			// The right arrays are assumed to have the same count as the left ones.
			for (int i2 = 0; i2 < pointsLeftCount - 1; i2++){
				int num17 = baseVertexBottomIndex;
				int num3 = i2 + length + num17;
				int num4 = pointsLeftCount + i2 + length + num17;
				mesh.AddFace((short)num3, (short)num4, (short)(num4 + 1), (short)(num3 + 1), Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.Visible);
			}
			for (int i3 = 0; i3 < pointsLeftCount - 1; i3++){
				int num5 = baseVertexTopIndex;
				int num6 = i3 + length + num5;
				int num7 = pointsLeftCount + i3 + length + num5;
				mesh.AddFace((short)(num6 + 1), (short)(num7 + 1), (short)num7, (short)num6, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.Visible);
			}
			for (int i4 = 0; i4 < pointsLeftCount - 1; i4++){
				Math.Mesh.FaceEdgeFlags b;
				// Shows the crease lines of the first and last segments on each side. The indices
				// count − 2 and count − 3 assume that both straight runs added a point.
				if (i4 == 1 && edgeOfLeftLower || i4 == pointsLeftCount - 2 && edgeOfLeftUpper){
					b = Math.Mesh.FaceEdgeFlags.Visible;
				}else{
					b = Math.Mesh.FaceEdgeFlags.None;
				}
				Math.Mesh.FaceEdgeFlags b2;
				if (i4 == 0 && edgeOfLeftLower || i4 == pointsLeftCount - 3 && edgeOfLeftUpper){
					b2 = Math.Mesh.FaceEdgeFlags.Visible;
				}else{
					b2 = Math.Mesh.FaceEdgeFlags.None;
				}
				int num8 = baseVertexTopIndex;
				int num9 = i4 + length;
				int num10 = num9 + baseVertexBottomIndex;
				int num11 = num8 + i4 + length;
				mesh.AddFace((short)num11, (short)num10, (short)(num10 + 1), (short)(num11 + 1), b, Math.Mesh.FaceEdgeFlags.Visible, b2, Math.Mesh.FaceEdgeFlags.Visible);
			}
			for (int i5 = 0; i5 < pointsRightCount - 1; i5++){
				Math.Mesh.FaceEdgeFlags b3;
				if (i5 == 0 && edgeOfRightLower || i5 == pointsRightCount - 3 && edgeOfRightUpper){
					b3 = Math.Mesh.FaceEdgeFlags.Visible;
				}else{
					b3 = Math.Mesh.FaceEdgeFlags.None;
				}
				Math.Mesh.FaceEdgeFlags b4;
				if (i5 == 1 && edgeOfRightLower || i5 == pointsRightCount - 2 && edgeOfRightUpper){
					b4 = Math.Mesh.FaceEdgeFlags.Visible;
				}else{
					b4 = Math.Mesh.FaceEdgeFlags.None;
				}
				int num12 = pointsLeftCount;
				int num13 = baseVertexTopIndex;
				int num14 = i5 + length + num12;
				int num15 = num13 + num14;
				int num16 = i5 + length + num12 + baseVertexBottomIndex;
				mesh.AddFace((short)(num15 + 1), (short)(num16 + 1), (short)num16, (short)num15, b3, Math.Mesh.FaceEdgeFlags.Visible, b4, Math.Mesh.FaceEdgeFlags.Visible);
			}
			return okflag;
		}
	}
}
