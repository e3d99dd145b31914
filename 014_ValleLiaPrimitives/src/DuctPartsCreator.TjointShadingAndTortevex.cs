/*
 * Builds shading geometry for the straight body of a T-joint from rows of mesh vertices. It also
 * builds a transition mesh that carries a lower rectangle over to an offset upper rectangle,
 * rounding a side with an arc where one can be made. AddShadingItemsTjoint copies two straight
 * blocks of vertices into item and stitches each block into four-index faces. It then adds a left
 * and a right side strip between the blocks, passes the branch openings to AddShadingItemsThopper
 * and caps the top when nothing is attached there. AddMeshTortevex calls GetTortevexParametersArc
 * once per side, divides the four corner paths into rows of points and appends vertices and faces
 * to mesh. Every vertex index passed to AddTriangle, AddLine or AddFace is narrowed to short.
 */
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;



namespace ValleLia.Primitives{
	public partial class DuctPartsCreator{
		/// <summary>
		/// Appends vertices, four-index faces and optional edge lines to item for a T-joint body
		/// read from mesh at baseVertexStraightIndex. That data is taken as two blocks, each of two
		/// rows of edgePointCount points. The zeroLength flags shorten those rows, and each attach
		/// flag leaves an opening in a side strip for a branch. Faces and lines use item-local
		/// indices, counted from the vertex total captured just before each group is added.
		/// </summary>
		public static void AddShadingItemsTjoint(ShadingEntity shadingEntity, ShadingCreateSettings createSettings, Math.Mesh mesh, [MarshalAs(UnmanagedType.U1)] bool attachOfUpper, [MarshalAs(UnmanagedType.U1)] bool attachOfRight, [MarshalAs(UnmanagedType.U1)] bool attachOfLeft, ElbowTypeFlag typeOfRight, ElbowTypeFlag typeOfLeft, int baseVertexRightHopperBottomIndex, int baseVertexRightHopperTopIndex, int pointsRightHopperLeftCount, int pointsRightHopperRightCount, int baseVertexLeftHopperBottomIndex, int baseVertexLeftHopperTopIndex, int pointsLeftHopperLeftCount, int pointsLeftHopperRightCount, int baseVertexStraightIndex, [MarshalAs(UnmanagedType.U1)] bool zeroLengthOfLowerRight, [MarshalAs(UnmanagedType.U1)] bool zeroLengthOfUpperRight, [MarshalAs(UnmanagedType.U1)] bool zeroLengthOfLowerLeft, [MarshalAs(UnmanagedType.U1)] bool zeroLengthOfUpperLeft, ShadingItem item){


			// edgePointCount is the number of points along one edge of the straight section. It starts at 4,
			// drops to 3 when both lower lengths are zero and drops by one more when both upper
			// lengths are zero, so it ranges from 2 to 4.
			int edgePointCount = 4;
			if (zeroLengthOfLowerLeft && zeroLengthOfLowerRight){
				edgePointCount = 3;
			}
			if (zeroLengthOfUpperLeft && zeroLengthOfUpperRight){
				edgePointCount--;
			}
			int vertexStraightIndex = baseVertexStraightIndex;
			// The second straight block in mesh begins after both rows of the first, each row
			// being edgePointCount vertices long. For example, with edgePointCount = 4 it begins 8 vertices after
			// baseVertexStraightIndex.
			int rowPairSize = edgePointCount * 2;
			int vertexStraightIndex2 = baseVertexStraightIndex + rowPairSize;
			int heldBackLeft;
			// heldBackLeft and heldBackRight are how many points are held back from the top of the left and right
			// rows. Two points are held back only when that upper length is nonzero and nothing is
			// attached above, so the cap quad added at the end can close the opening.
			if (!zeroLengthOfUpperLeft && !attachOfUpper){
				heldBackLeft = 2;
			}else{
				heldBackLeft = 1;
			}
			int heldBackRight;
			if (!zeroLengthOfUpperRight && !attachOfUpper){
				heldBackRight = 2;
			}else{
				heldBackRight = 1;
			}
			// vertexCount is item's vertex total before this block, so row one of the block is
			// vertexCount to vertexCount + edgePointCount - 1 and row two follows straight after
			// it.
			int vertexCount = item.VertexCount;
			int i;
			for (i = 0; i < edgePointCount; i++){
				item.AddVertex(mesh.Vertexs[i + vertexStraightIndex].Point.op_Implicit(), Math.Point.Empty);
			}
			for (i = 0; i < edgePointCount; i++){
				item.AddVertex(mesh.Vertexs[edgePointCount + vertexStraightIndex + i].Point.op_Implicit(), Math.Point.Empty);
			}
			// The top end of each strip is clamped to edgePointCount - heldBackLeft on the left and edgePointCount - heldBackRight on
			// the right, so the strip stops short where the cap quad will go. For example, with
			// edgePointCount = 4 and heldBackLeft = 2, indices stop at 2.
			int leftTop = edgePointCount - heldBackLeft;
			int rightTop = edgePointCount - heldBackRight;
			// rung is the higher point of the current gap; each face starts at points rung - 1 of
			// both rows.
			int rung = 1;

			// Runs edgePointCount - 1 times, one quad per gap between consecutive points.
			for (int quadsLeft = edgePointCount - 1; quadsLeft > 0; quadsLeft--){
				int leftIndex;
				if (rung > leftTop){
					leftIndex = leftTop;
				}else{
					leftIndex = rung;
				}
				int rightIndex;
				if (rung > rightTop){
					rightIndex = rightTop;
				}else{
					rightIndex = rung;
				}
				// The face runs row one at rung - 1, row two at rung - 1, row two at rightIndex
				// and row one at leftIndex. Once rung passes a clamped top, an index repeats an
				// earlier corner and the face loses that side. For example, with edgePointCount =
				// 4 and heldBackLeft = 2, rung 3 gives leftIndex 2, the same as rung - 1, so the
				// face narrows to a triangle; if the right side is clamped as well, the face has
				// no area.
				item.AddTriangle((short)(vertexCount - 1 + rung), (short)(vertexCount + edgePointCount - 1 + rung), (short)(vertexCount + edgePointCount + rightIndex), (short)(vertexCount + leftIndex));
				rung++;
			}

			// The second block has the same layout read from vertexStraightIndex2, but each face
			// lists its corners in reverse order compared with the first block, which flips its
			// facing.
			vertexCount = item.VertexCount;
			for (i = 0; i < edgePointCount; i++){
				item.AddVertex(mesh.Vertexs[i + vertexStraightIndex2].Point.op_Implicit(), Math.Point.Empty);
			}
			for (i = 0; i < edgePointCount; i++){
				item.AddVertex(mesh.Vertexs[edgePointCount + vertexStraightIndex2 + i].Point.op_Implicit(), Math.Point.Empty);
			}
			int leftTop2 = edgePointCount - heldBackLeft;
			int rightTop2 = edgePointCount - heldBackRight;
			int rung2 = 1;

			for (int quadsLeft2 = edgePointCount - 1; quadsLeft2 > 0; quadsLeft2--){
				int leftIndex2;
				if (rung2 > leftTop2){
					leftIndex2 = leftTop2;
				}else{
					leftIndex2 = rung2;
				}
				int rightIndex2;
				if (rung2 > rightTop2){
					rightIndex2 = rightTop2;
				}else{
					rightIndex2 = rung2;
				}
				item.AddTriangle((short)(rung2 + vertexCount + edgePointCount - 1), (short)(rung2 + vertexCount - 1), (short)(leftIndex2 + vertexCount), (short)(rightIndex2 + vertexCount + edgePointCount));
				rung2++;
			}
			int branchQuad;
			// branchQuad picks which side-strip quad an attached branch removes: quad 1 when
			// either lower length is nonzero, otherwise quad 0.
			if (!zeroLengthOfLowerRight || !zeroLengthOfLowerLeft){
				branchQuad = 1;
			}else{
				branchQuad = 0;
			}
			// The left strip takes row one of the first block, then row one of the second block,
			// so quad q joins points q and q + 1 of both.
			int vertexCount2 = item.VertexCount;
			for (i = 0; i < edgePointCount; i++){
				item.AddVertex(mesh.Vertexs[i + vertexStraightIndex].Point.op_Implicit(), Math.Point.Empty);
			}
			for (i = 0; i < edgePointCount; i++){
				item.AddVertex(mesh.Vertexs[i + vertexStraightIndex2].Point.op_Implicit(), Math.Point.Empty);
			}
			int stripLength = edgePointCount - heldBackLeft;

			if (0 < stripLength){
				int skipQuadL = branchQuad;
				int quadOffsetL = -1;
				int quadL = 1;
				// quadOffsetL + quadL is the quad index, so the loop makes quads 0 through
				// stripLength - 1. For example, edgePointCount = 4 and heldBackLeft = 2 give quads
				// 0 and 1; with a left branch and branchQuad = 1, only quad 0 is added.
				while (quadOffsetL + quadL < stripLength){
					// When a left branch is attached, the quad at index skipQuadL is left out so the
					// branch opening stays clear.
					if (!attachOfLeft || quadOffsetL + quadL != skipQuadL){
						int firstRow1 = quadL + vertexCount2;
						int firstRow0 = firstRow1 - 1;
						int secondRow1 = quadL + edgePointCount + vertexCount2;
						int secondRow0 = firstRow0 + edgePointCount;
						short firstRow1Short = (short)firstRow1;
						item.AddTriangle((short)firstRow0, firstRow1Short, (short)secondRow1, (short)secondRow0);
						// Edge lines run along each row, one pair per kept quad, and are added
						// only when the settings ask for them for this entity's material type.
						if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)){
							item.AddLine((short)firstRow0, firstRow1Short);
							item.AddLine((short)secondRow0, (short)secondRow1);
						}
					}
					quadL++;
				}
			}

			// The right strip uses the row-two halves of both blocks, and its faces list their
			// corners in the reverse order of the left strip's faces.
			vertexCount2 = item.VertexCount;
			for (i = 0; i < edgePointCount; i++){
				item.AddVertex(mesh.Vertexs[edgePointCount + vertexStraightIndex + i].Point.op_Implicit(), Math.Point.Empty);
			}
			for (i = 0; i < edgePointCount; i++){
				item.AddVertex(mesh.Vertexs[edgePointCount + vertexStraightIndex2 + i].Point.op_Implicit(), Math.Point.Empty);
			}
			stripLength = edgePointCount - heldBackRight;
			if (0 < stripLength){
				int skipQuadR = branchQuad;
				int quadOffsetR = -1;
				int quadR = 1;

				while (quadOffsetR + quadR < stripLength){
					// Same as the left side. The quad at skipQuadR is left out so the right branch can
					// connect.
					if (!attachOfRight || quadR + quadOffsetR != skipQuadR){
						int firstRow1R = quadR + vertexCount2;
						int secondRow1R = firstRow1R + edgePointCount;
						int secondRow0R = quadR + edgePointCount + vertexCount2 - 1;
						int firstRow0R = firstRow1R - 1;
						short firstRow1ShortR = (short)firstRow1R;
						item.AddTriangle((short)firstRow0R, (short)secondRow0R, (short)secondRow1R, firstRow1ShortR);
						if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)){
							item.AddLine((short)firstRow0R, firstRow1ShortR);
							item.AddLine((short)secondRow0R, (short)secondRow1R);
						}
					}
					quadR++;
				}
			}
			int leftBottomVertex;
			// This is the same test as for branchQuad, so the opening handed to
			// AddShadingItemsThopper starts at the same point index as the quad the strip left
			// out.
			if (!zeroLengthOfLowerRight || !zeroLengthOfLowerLeft){
				leftBottomVertex = 1;
			}else{
				leftBottomVertex = 0;
			}
			// Rebuilds the start offsets of the four 2·edgePointCount vertex groups just added to item. The
			// branch opening starts leftBottomVertex into each group, and these offsets are passed to
			// AddShadingItemsThopper. They are computed from zero, so they hold only when item was
			// empty on entry.
			int rightBottomVertex = leftBottomVertex + edgePointCount;
			int vertexStraightIndex3 = rightBottomVertex + edgePointCount;
			int rightTopVertex = vertexStraightIndex3 + edgePointCount;
			int vertexStraightIndex4 = rightTopVertex + edgePointCount;
			int leftSideTopVertex = vertexStraightIndex4 + edgePointCount;
			int rightSideBottomVertex = leftSideTopVertex + edgePointCount;
			int num40 = rightSideBottomVertex + edgePointCount;
			if (attachOfRight){
				// The right branch receives the row-two starts of both blocks and the two rows of
				// the right strip, each shifted by leftBottomVertex. The left branch below
				// receives the row-one starts and the two rows of the left strip.
				AddShadingItemsThopper(shadingEntity, createSettings, mesh, typeOfRight, rightBranch: true, baseVertexRightHopperBottomIndex, baseVertexRightHopperTopIndex, pointsRightHopperLeftCount, pointsRightHopperRightCount, rightBottomVertex, rightTopVertex, rightSideBottomVertex, num40, item);
				if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType) && !zeroLengthOfUpperRight && attachOfUpper){
					// With something attached above and a nonzero upper right length, a cross line
					// joins the two rows of the right strip at point leftBottomVertex + 1.
					item.AddLine((short)(num40 + 1), (short)(rightSideBottomVertex + 1));
				}
			}
			if (attachOfLeft){
				AddShadingItemsThopper(shadingEntity, createSettings, mesh, typeOfLeft, rightBranch: false, baseVertexLeftHopperBottomIndex, baseVertexLeftHopperTopIndex, pointsLeftHopperLeftCount, pointsLeftHopperRightCount, leftBottomVertex, vertexStraightIndex3, vertexStraightIndex4, leftSideTopVertex, item);
				if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType) && !zeroLengthOfUpperLeft && attachOfUpper){
					item.AddLine((short)(leftSideTopVertex + 1), (short)(vertexStraightIndex4 + 1));
				}
			}
			if (!attachOfUpper){
				// num40 is reused here as item's vertex total before the four cap vertices. In
				// order these are the first block's row one at edgePointCount - heldBackLeft and
				// its row two at edgePointCount - heldBackRight, then the second block's row two
				// and row one at the same points. These are the points where the clamped strips
				// stopped.
				num40 = item.VertexCount;
				item.AddVertex(mesh.Vertexs[edgePointCount - heldBackLeft + baseVertexStraightIndex].Point.op_Implicit(), Math.Point.Empty);
				int rightCapIndex = rowPairSize - heldBackRight;
				item.AddVertex(mesh.Vertexs[rightCapIndex + baseVertexStraightIndex].Point.op_Implicit(), Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[rightCapIndex + vertexStraightIndex2].Point.op_Implicit(), Math.Point.Empty);
				item.AddVertex(mesh.Vertexs[vertexStraightIndex2 - heldBackLeft + edgePointCount].Point.op_Implicit(), Math.Point.Empty);
				int cap3 = num40 + 3;
				int cap2 = num40 + 2;
				int cap1 = num40 + 1;
				short cap0 = (short)num40;
				item.AddTriangle(cap0, (short)cap1, (short)cap2, (short)cap3);
				// The cap lines cross each block, cap0 to cap1 in the first block and cap2 to cap3
				// in the second.
				if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)){
					item.AddLine(cap0, (short)cap1);
					item.AddLine((short)cap2, (short)cap3);
				}
			}
		}

		/// <summary>
		/// Computes the arc that rounds one side, right or left, of the transition from
		/// shapeOfLower to the upper rectangle, and returns whether one was made. If that side's
		/// edges line up, it returns false and leaves okflag alone. If the side offset is larger
		/// than the axial offset, it clears okflag and returns false. arc is written only on
		/// success, and edgeLower is written whenever the side offset is not near zero.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool GetTortevexParametersArc([MarshalAs(UnmanagedType.U1)] bool right, Math.Rectangle shapeOfLower, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double straight1, double straight2, ref Math.Arc arc, ref bool edgeLower, ref bool okflag){
			Math.Point point2 = shapeOfLower.Vector;
			Math.Point yVector = shapeOfLower.YVector;
			Math.Point normal = shapeOfLower.Normal;
			Math.Rectangle rectangle = shapeOfLower;
			rectangle.Center = centerOfUpper;
			rectangle.Width = widthOfUpper;
			rectangle.Height = heightOfUpper;
			// The lower center moves forward along the normal by straight1 and the upper center
			// moves back by straight2, and the offsets below are measured between these shifted
			// centers.
			Math.Point a = normal * straight1;
			shapeOfLower.Center.op_AdditionAssignment(a);
			Math.Point a2 = normal * straight2;
			rectangle.Center.op_SubtractionAssignment(a2);
			Math.Point point6 = rectangle.Center - shapeOfLower.Center;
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
				// The sign of rightOffset chooses the anchor point5. A positive value sets
				// edgeLower and anchors at the upper rectangle's right; any other value anchors at
				// the lower rectangle's right. A near-zero value gives no arc for this side.
				double rightOffset = Math.Point.Valvavan(rectangle.Right - right2, point2);
				if (Calc.IsNearZero(rightOffset)){
					return false;
				}
				byte b2;
				if (rightOffset > 0.0){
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
				// On the right the arc normal is -yVector and the center lies along -Vector from
				// the anchor; the left branch uses the opposite signs for both.
				vector = -yVector;
				yVector2 = -point2;
			}else{
				point3 = shapeOfLower.Left;
				point4 = rectangle.Left;
				Math.Point point7 = -point2;
				Math.Point left = shapeOfLower.Left;
				double leftOffset = Math.Point.Valvavan(rectangle.Left - left, point7);
				if (Calc.IsNearZero(leftOffset)){
					return false;
				}
				byte b3;
				if (leftOffset > 0.0){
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
			double sideOffset = System.Math.Abs(Math.Point.Valvavan(point4 - point3, point2));
			double axialOffset = System.Math.Abs(Math.Point.Valvavan(point4 - point3, normal));
			// If sideOffset were larger than axialOffset, atan2 below would fall under π/4 and the
			// sweep would pass π/2, so that case is rejected instead.
			if (sideOffset > axialOffset){
				okflag = false;
				return false;
			}
			// For sideways offset sideOffset and axial offset axialOffset, the sweep is π − 2·atan2(axialOffset,
			// sideOffset). For example, with sideOffset = 1 and axialOffset = 2 the sweep is about 0.93 rad, or 53°.
			double sweepRad = 3.1415926535897931 - System.Math.Atan2(axialOffset, sideOffset) * 2.0;
			// With sideOffset = 1 and axialOffset = 2, tan(0.927) ≈ 1.333, so num6 = 1.5 and the
			// radius becomes 2.5. With equal offsets the sweep is π/2, its tangent is huge, num6
			// is about zero and the radius equals sideOffset.
			double num6 = axialOffset / System.Math.Tan(sweepRad);
			// Because sideOffset ≤ axialOffset is checked above, Min here always returns sideOffset.
			double radius = System.Math.Min(sideOffset, axialOffset) + num6;
			Math.Point point = yVector2 * radius;
			// The center sits one radius from the anchor along yVector2, and arc.Vector points
			// from that center toward the lower rectangle's side point.
			Math.Point center = point5 + point;
			arc.Center = center;
			arc.Radius = radius;
			Math.Point vector2 = point3 - arc.Center;
			Math.Point vector3 = vector2.UnitVector();
			arc.Vector = vector3;
			arc.Normal = vector;
			arc.StartAngle = 0.0;
			// SweepAngle is stored in degrees from a start of 0; the example above gives about
			// 53.13°.
			arc.SweepAngle = System.Math.Abs(Angle.ToDegree(sweepRad));
			return true;
		}
		
		/// <summary>
		/// Builds the transition between shapeOfLower and the upper rectangle as four corner rows
		/// appended to mesh, using the arcs from GetTortevexParametersArc where allowed. If mesh is
		/// null, it only runs both arc checks and returns okflag. The outputs are the bottom and
		/// top block offsets relative to mesh's vertex count on entry, the left and right row
		/// lengths, and which arc joins get a visible edge.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool AddMeshTortevex(Math.Mesh mesh, DivideSetting divideSetting, Math.Rectangle shapeOfLower, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double straight1, double straight2, ref int baseVertexBottomIndex, ref int baseVertexTopIndex, ref int pointsLeftCount, ref int pointsRightCount, ref bool edgeOfRightLower, ref bool edgeOfLeftLower, ref bool edgeOfRightUpper, ref bool edgeOfLeftUpper){

			// Both arc calls share okflag, so a rejection on either side clears it. Once it is
			// cleared, both sides fall back to straight lines.
			bool okflag = true;
			// A negative straight length counts as zero, so no straight end point is added for it
			// below.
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
			bool useLeftArc = GetTortevexParametersArc(right: false, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, straight1, straight2, ref arc, ref edgeLower, ref okflag);
			Math.Arc arc2 = default(Math.Arc);
			bool edgeLower2 = false;
			bool useRightArc = GetTortevexParametersArc(right: true, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, straight1, straight2, ref arc2, ref edgeLower2, ref okflag);
			if (mesh == null){
				return okflag;
			}
			if (!okflag){
				useLeftArc = false;
				useRightArc = false;
			}
			List<Math.Arc> list = new List<Math.Arc>();
			if (useLeftArc){
				list.Add(arc);
			}
			if (useRightArc){
				list.Add(arc2);
			}
			// GetMaxDivideCount picks one count from the kept arcs, and every DividePoints call
			// below uses it.
			int maxDivideCount = GetMaxDivideCount(divideSetting, list);
			// Each line runs from a lower corner to an upper corner: edge 0 to +Vector +YVector,
			// edge 1 to -Vector +YVector, edge 2 to -Vector -YVector and edge 3 to +Vector
			// -YVector. The upper corners are offset from centerOfUpper by half the upper width
			// along Vector and half the upper height along YVector.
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
			// pointArray and pointArray2 are the right rows for the -YVector and +YVector corners;
			// pointArray3 and pointArray4 are the matching left rows.
			PointArray pointArray = new PointArray();
			PointArray pointArray2 = new PointArray();
			if (useRightArc){
				pointArray.Add(DividePoints(arc2, line4, normal2, vector, maxDivideCount));
				pointArray2.Add(DividePoints(arc2, line, normal2, vector, maxDivideCount));
			}else{
				pointArray.Add(DividePoints(line4, maxDivideCount));
				pointArray2.Add(DividePoints(line, maxDivideCount));
			}
			PointArray pointArray3 = new PointArray();
			PointArray pointArray4 = new PointArray();
			if (useLeftArc){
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
			// A nonzero straight1 puts the lower corners at the front of each row. The lower join
			// is marked only when that side's arc is used and its edgeLower was set.
			if (straight1 != 0.0){
				pointArray2.Insert(0, shapeOfLower.get_Edge(0));
				pointArray4.Insert(0, shapeOfLower.get_Edge(1));
				pointArray3.Insert(0, shapeOfLower.get_Edge(2));
				pointArray.Insert(0, shapeOfLower.get_Edge(3));
				if (edgeLower2){
					edgeOfRightLower = useRightArc;
				}
				if (edgeLower){
					edgeOfLeftLower = useLeftArc;
				}
			}
			// A nonzero straight2 adds the upper corners at the end of each row. The upper join is
			// marked only when edgeLower was not set, so at most one join per side is marked.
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
					edgeOfRightUpper = useRightArc;
				}
				if (!edgeLower){
					edgeOfLeftUpper = useLeftArc;
				}
			}
			// After length, mesh's count on entry, the bottom block holds the left then the right
			// -YVector row, and the top block holds the left then the right +YVector row. The face
			// loops treat each left row as pointsLeftCount long, so the right rows start
			// pointsLeftCount into each block.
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
			// baseVertexTopIndex is relative to length, like baseVertexBottomIndex, which is
			// always 0.
			baseVertexTopIndex = mesh.Vertexs.Count - length;
			for (int k = 0; k < pointArray4.Count; k++){
				mesh.AddVertex((PointF)pointArray4[k]);
			}
			for (int l = 0; l < pointArray2.Count; l++){
				mesh.AddVertex((PointF)pointArray2[l]);
			}
			// Bottom faces join the two -YVector rows point by point. Only the edges along the
			// rows are Visible; the cross edges stay hidden.
			for (int i2 = 0; i2 < pointsLeftCount - 1; i2++){
				int bottomBase = baseVertexBottomIndex;
				int bottomVertexA = i2 + length + bottomBase;
				int bottomVertexB = pointsLeftCount + i2 + length + bottomBase;
				mesh.AddFace((short)bottomVertexA, (short)bottomVertexB, (short)(bottomVertexB + 1), (short)(bottomVertexA + 1), Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.Visible);
			}
			// Top faces do the same for the +YVector rows, with their corners in reverse order.
			for (int i3 = 0; i3 < pointsLeftCount - 1; i3++){
				int topBase = baseVertexTopIndex;
				int topVertexA = i3 + length + topBase;
				int topVertexB = pointsLeftCount + i3 + length + topBase;
				mesh.AddFace((short)(topVertexA + 1), (short)(topVertexB + 1), (short)topVertexB, (short)topVertexA, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.Visible, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.Visible);
			}
			// Left side faces join each bottom-left point to the top-left point with the same
			// index. Cross edges stay hidden except at point 1 when edgeOfLeftLower is set, and at
			// point pointsLeftCount - 2 when edgeOfLeftUpper is set. Both faces beside such an
			// edge flag it; for example, with pointsLeftCount = 6, the upper join is edge 4,
			// flagged by faces 3 and 4.
			for (int i4 = 0; i4 < pointsLeftCount - 1; i4++){
				Math.Mesh.FaceEdgeFlags b;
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
				int topBaseL = baseVertexTopIndex;
				int offsetL = i4 + length;
				int bottomVertexL = offsetL + baseVertexBottomIndex;
				int topVertexL = topBaseL + i4 + length;
				mesh.AddFace((short)topVertexL, (short)bottomVertexL, (short)(bottomVertexL + 1), (short)(topVertexL + 1), b, Math.Mesh.FaceEdgeFlags.Visible, b2, Math.Mesh.FaceEdgeFlags.Visible);
			}
			// Right side faces use the rows that start pointsLeftCount into each block, with
			// corners in reverse order and the same rule for marking the right joins.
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
				int leftCount = pointsLeftCount;
				int topBaseR = baseVertexTopIndex;
				int offsetR = i5 + length + leftCount;
				int topVertexR = topBaseR + offsetR;
				int bottomVertexR = i5 + length + leftCount + baseVertexBottomIndex;
				mesh.AddFace((short)(topVertexR + 1), (short)(bottomVertexR + 1), (short)bottomVertexR, (short)topVertexR, b3, Math.Mesh.FaceEdgeFlags.Visible, b4, Math.Mesh.FaceEdgeFlags.Visible);
			}
			// okflag is false only when an arc was rejected, and in that case mesh has been built
			// with straight lines on both sides.
			return okflag;
		}
	}
}
