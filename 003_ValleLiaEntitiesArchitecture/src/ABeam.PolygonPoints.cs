/*
 * Builds the plan outline of a beam from its dimensions. It can return a fixed vertex ring for the
 * whole beam, clipped polygons for a viewport, or clipped arc pieces. GetPolygonPointsList takes
 * the line from GetClipBaseLine, clips it through GetClipLineResult, then uses ContainsCut and
 * ContainsHaunch to decide how each end of every clipped segment is shaped. Other members build a
 * bent-cube primitive for curved beams, reduce the two end haunch settings to one HaunchStyle, and
 * test measurement element names. Every method only reads the beam's properties. Most end with
 * GC.KeepAlive(this), which keeps the instance reachable until that point.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;

namespace ValleLia.Entities.Architecture
{
	public partial class ABeam :
        ArchitectureEntity,
        IMove,
        IRotate,
        IScale,
        IReverse,
        ICreatePrimitiveList,
        IMeasure,
        IModifyOnAxis,
        IModifyAngle,
        IModifyTilt,
        IRoute,
        IRouteInfomation,
        IFrameRoute,
        IFrameArcRoute,
        IBaseFloorName,
        IBeamPenetrationAreaTarget,
        IBeamNumber,
        IBeamUnderDistance,
        IFireCompartmentArchitecture
	{
		/// <summary>
		/// 図形をポリゴン座標リストに変換して返却します。
		/// </summary>
		/// <returns>ポリゴン座標リスト</returns>
		protected PointArray GetPolygonPoints()
		{
			// The vertices are visited in ring order: top edge, right end, bottom edge back to the
			// left. A plain beam gives 4 points. A left LevelHaunch with Breadth1 different from
			// BreadthOfBeam adds 2 points (6 in all), and a left LevelDrop adds 5 points (9 in
			// all).
			PointArray pointArray = new PointArray();
			Point zVector = Point.ZVector;
			Point normal = this.Normal;
			// When Normal is parallel to Z, the ring starts at the left top corner and runs
			// rightward. Otherwise the else branch visits the same points in mirrored order,
			// starting from the right top corner.
			if (normal.IsParallel(zVector)) {
				pointArray.Add(this.LeftTopPointOfUpper);
				// Bend points for an end are added only when OffsetOfBack is nonzero or that end
				// has no cut angle. The style must be LevelHaunch or LevelDrop, and the end
				// breadth must differ from BreadthOfBeam. The same condition guards each of the
				// four end insertions.
				if (OffsetOfBack != 0d || CutAngle1 == 0d) {
					if ((HaunchStyle1 == HaunchStyle.LevelHaunch || HaunchStyle1 == HaunchStyle.LevelDrop)
                        && Breadth1 != BreadthOfBeam) {
						pointArray.Add(this.LeftTopPointOfBend);
						if (HaunchStyle1 == HaunchStyle.LevelDrop) {
							pointArray.Add(this.LeftBottomPointOfBend2);
							pointArray.Add(this.LeftTopPointOfBend2);
						}
					}
				}
				// On the top edge the right-end points go in reverse order (Bend2 points before
				// Bend), so the path keeps advancing toward the right corner.
				if (OffsetOfBack != 0d || CutAngle2 == 0d) {
					if ((HaunchStyle2 == HaunchStyle.LevelHaunch || HaunchStyle2 == HaunchStyle.LevelDrop)
                        && Breadth2 != BreadthOfBeam) {
						if (HaunchStyle2 == HaunchStyle.LevelDrop) {
							pointArray.Add(this.RightTopPointOfBend2);
							pointArray.Add(this.RightBottomPointOfBend2);
						}
						pointArray.Add(this.RightTopPointOfBend);
					}
				}
				pointArray.Add(this.RightTopPointOfUpper);
				pointArray.Add(this.RightBottomPointOfUpper);
				// Bottom edge, walked back from right to left, so each end's bend points appear in
				// the opposite order from the top edge.
				if (OffsetOfBack != 0d || CutAngle2 == 0d) {
					if ((HaunchStyle2 == HaunchStyle.LevelHaunch || HaunchStyle2 == HaunchStyle.LevelDrop)
                        && Breadth2 != BreadthOfBeam) {
						pointArray.Add(this.RightBottomPointOfBend);
						if (HaunchStyle2 == HaunchStyle.LevelDrop) {
							pointArray.Add(this.RightBottomPointOfBend2);
						}
					}
				}
				if (OffsetOfBack != 0d || CutAngle1 == 0d) {
					if ((HaunchStyle1 == HaunchStyle.LevelHaunch || HaunchStyle1 == HaunchStyle.LevelDrop) 
                        && Breadth1 != BreadthOfBeam) {
						if (HaunchStyle1 == HaunchStyle.LevelDrop) {
							pointArray.Add(this.LeftBottomPointOfBend2);
						}
						pointArray.Add(this.LeftBottomPointOfBend);
					}
				}
				pointArray.Add(this.LeftBottomPointOfUpper);
			} else {
				// Mirrored traversal: the top edge runs right to left, then the bottom edge runs
				// left to right. The conditions are the same as in the branch above.
				pointArray.Add(this.RightTopPointOfUpper);
				if (OffsetOfBack != 0d || CutAngle2 == 0d) {
					if ((HaunchStyle2 == HaunchStyle.LevelHaunch || HaunchStyle2 == HaunchStyle.LevelDrop) 
                        && Breadth2 != BreadthOfBeam) {
						pointArray.Add(this.RightTopPointOfBend);
						if (HaunchStyle2 == HaunchStyle.LevelDrop) {
							pointArray.Add(this.RightBottomPointOfBend2);
							pointArray.Add(this.RightTopPointOfBend2);
						}
					}
				}
				if (OffsetOfBack != 0d || CutAngle1 == 0d) {
					if ((HaunchStyle1 == HaunchStyle.LevelHaunch || HaunchStyle1 == HaunchStyle.LevelDrop) 
                        && Breadth1 != BreadthOfBeam) {
						if (HaunchStyle1 == HaunchStyle.LevelDrop) {
							pointArray.Add(this.LeftTopPointOfBend2);
							pointArray.Add(this.LeftBottomPointOfBend2);
						}
						pointArray.Add(this.LeftTopPointOfBend);
					}
				}
				pointArray.Add(this.LeftTopPointOfUpper);
				pointArray.Add(this.LeftBottomPointOfUpper);
				if (OffsetOfBack != 0d || CutAngle1 == 0d) {
					if ((HaunchStyle1 == HaunchStyle.LevelHaunch || HaunchStyle1 == HaunchStyle.LevelDrop) 
                        && Breadth1 != BreadthOfBeam) {
						pointArray.Add(this.LeftBottomPointOfBend);
						if (HaunchStyle1 == HaunchStyle.LevelDrop) {
							pointArray.Add(this.LeftBottomPointOfBend2);
						}
					}
				}
				if (OffsetOfBack != 0d || CutAngle2 == 0d) {
					if ((HaunchStyle2 == HaunchStyle.LevelHaunch || HaunchStyle2 == HaunchStyle.LevelDrop) 
                        && Breadth2 != BreadthOfBeam) {
						if (HaunchStyle2 == HaunchStyle.LevelDrop) {
							pointArray.Add(this.RightBottomPointOfBend2);
						}
						pointArray.Add(this.RightBottomPointOfBend);
					}
				}
				pointArray.Add(this.RightBottomPointOfUpper);
			}
			GC.KeepAlive(this);
			return pointArray;
		}

		/// <summary>
		/// Returns one polygon per visible piece of the beam's base line. Each polygon is a plain
		/// rectangle, trimmed by an end cut, or widened by an end haunch.
		/// </summary>
		protected List<PointArray> GetPolygonPointsList(Viewport viewport, bool clipCheck)
		{
			List<PointArray> list = new List<PointArray>();
			// Each clip result becomes exactly one polygon, so a beam entirely outside the
			// viewport yields an empty list.
			foreach (ViewportClipBox.ClipLineResult clipLineResult in this.GetClipLineResult(this.ClipCutType, false, this.GetClipBaseLine(), viewport, clipCheck))
			{
				Line line = clipLineResult.Line;
				// GetClipBaseLine offsets the ends along Normal by (OffsetOfBack − B)/2 and −(B +
				// OffsetOfBack)/2, where B is BackOfBeamWithOffsetOfBack. Adding B/2 moves them to
				// +OffsetOfBack/2 and −OffsetOfBack/2. Example: OffsetOfBack 100, B 600 gives
				// −250→+50 and −350→−50. This matches the end base points that ContainsCut uses.
				line.S += this.Normal * this.BackOfBeamWithOffsetOfBack * 0.5;
				line.E += this.Normal * this.BackOfBeamWithOffsetOfBack * 0.5;
				PointArray polygon = new PointArray();
				PointArray leftUpperPoints = new PointArray();
				PointArray leftLowerPoints = new PointArray();
				PointArray rightUpperPoints = new PointArray();
				PointArray rightLowerPoints = new PointArray();
				Line leftCutLine = new Line();
				Line rightCutLine = new Line();
				Line leftHaunchLine = new Line();
				Line rightHaunchLine = new Line();
				// Each check builds the end's cut or haunch line and reports whether it crosses
				// this segment. The line is written into the ref argument.
				bool hasLeftCut = this.ContainsCut(true, line, ref leftCutLine);
				bool hasRightCut = this.ContainsCut(false, line, ref rightCutLine);
				bool hasLeftHaunch = this.ContainsHaunch(true, line, ref leftHaunchLine);
				bool hasRightHaunch = this.ContainsHaunch(false, line, ref rightHaunchLine);
				// The left cut line ends at the beam's left end point, so line.E snaps there.
				// line.S snaps to the cut's inner point only when S's offset projected on the cut
				// direction is at least −0.001, a rounding tolerance.
				if (hasLeftCut)
				{
					line.E = leftCutLine.E;
					Point startOffset = line.S - leftCutLine.S;
					Point cutVector = leftCutLine.Vector;
					if (cutVector.ComponentsOfVector(startOffset) >= -0.001)
					{
						line.S = leftCutLine.S;
					}
				}
				if (hasRightCut)
				{
					line.S = rightCutLine.S;
					Point endOffset = line.E - rightCutLine.E;
					Point cutVector = -rightCutLine.Vector;
					if (cutVector.ComponentsOfVector(endOffset) >= -0.001)
					{
						line.E = rightCutLine.E;
					}
				}
				// Corner order is E+, S+, S−, E− across the half breadth. Indices 0 and 3 sit at
				// the left end (E), and 1 and 2 at the right end (S). The first half (0–1) is the
				// +YVector side.
				PointArray outline = new PointArray();
				outline.Add(line.E + this.YVector * this.BreadthOfBeam / 2.0);
				outline.Add(line.S + this.YVector * this.BreadthOfBeam / 2.0);
				outline.Add(line.S - this.YVector * this.BreadthOfBeam / 2.0);
				outline.Add(line.E - this.YVector * this.BreadthOfBeam / 2.0);
				// cutLength = |tan(CutAngle1)| × BreadthOfBeam. For example, 30° with a breadth of
				// 300 gives about 173. A positive angle moves the E− corner inward along Vector,
				// and a negative angle moves the E+ corner, slanting the left end.
				if (hasLeftCut)
				{
					double cutAngle = this.CutAngle1;
					double cutLength = System.Math.Abs(System.Math.Tan(Angle.ToRadian(cutAngle)) * this.BreadthOfBeam);
					if (cutAngle > 0.0)
					{
						outline[3] = outline[3] + this.Vector * cutLength;
					}
					else
					{
						outline[0] = outline[0] + this.Vector * cutLength;
					}
				}
				else if (hasLeftHaunch && (this.HaunchStyle1 == HaunchStyle.LevelHaunch || this.HaunchStyle1 == HaunchStyle.LevelDrop || this.HaunchStyle1 == HaunchStyle.Drop))
				{
					Line haunchLine = line;
					Point startOffset = line.S - leftHaunchLine.S;
					Point haunchVector = leftHaunchLine.Vector;
					// leftHaunchLine.S is the haunch's inner point. If the segment starts beyond
					// it, the haunch geometry is clamped to start there, and the plain part stays
					// in the outline.
					bool startOutside = haunchVector.ComponentsOfVector(startOffset) < -0.001;
					if (startOutside)
					{
						haunchLine.S = leftHaunchLine.S;
					}
					// Rates are distances from the inner point as fractions of HaunchLength1.
					// Example: HaunchLength1 1000, with the end 400 away, gives endRate 0.4.
					double endDistance = leftHaunchLine.S.Distance(haunchLine.E);
					double startDistance = leftHaunchLine.S.Distance(haunchLine.S);
					double endRate;
					if (Calc.IsNearZero(endDistance))
					{
						endRate = 1.0;
					}
					else
					{
						endRate = endDistance / this.HaunchLength1;
					}
					double startRate;
					if (Calc.IsNearZero(startDistance))
					{
						startRate = 0.0;
					}
					else
					{
						startRate = startDistance / this.HaunchLength1;
					}
					double offset = this.OffsetOfBreadth1;
					double breadth;
					// LevelHaunch tapers linearly. With BreadthOfBeam 300, Breadth1 500 and
					// endRate 0.4, the breadth is 380 and the offset is scaled by 0.4. Other
					// styles use Breadth1 and the full offset at once, giving a step.
					if (this.HaunchStyle1 == HaunchStyle.LevelHaunch)
					{
						breadth = this.BreadthOfBeam + (this.Breadth1 - this.BreadthOfBeam) * endRate;
						offset *= endRate;
					}
					else
					{
						breadth = this.BreadthOfBeam + (this.Breadth1 - this.BreadthOfBeam);
					}
					double halfBreadth = breadth * 0.5;
					// OffsetOfBreadth1 shifts the widened section sideways. Example: breadth 500
					// and offset 50 give 300 above the axis and 200 below.
					double upperWidth = halfBreadth + offset;
					double lowerWidth = halfBreadth - offset;
					// Breadth at the segment start. With startRate 0, meaning S lies on the inner
					// point, this equals BreadthOfBeam, so the haunch meets the plain section
					// flush.
					double startBreadth = this.BreadthOfBeam + (this.Breadth1 - this.BreadthOfBeam) * startRate;
					leftUpperPoints.Add(haunchLine.E + this.YVector * upperWidth);
					// Non-LevelHaunch styles add two points at S, so the width jumps there instead
					// of tapering.
					if (this.HaunchStyle1 != HaunchStyle.LevelHaunch)
					{
						leftUpperPoints.Add(haunchLine.S + this.YVector * upperWidth);
						leftUpperPoints.Add(haunchLine.S - this.YVector * startBreadth * 0.5);
					}
					leftUpperPoints.Add(haunchLine.S + this.YVector * startBreadth * 0.5);
					leftLowerPoints.Add(haunchLine.S - this.YVector * startBreadth * 0.5);
					if (this.HaunchStyle1 != HaunchStyle.LevelHaunch)
					{
						leftLowerPoints.Add(haunchLine.S - this.YVector * lowerWidth);
					}
					leftLowerPoints.Add(haunchLine.E - this.YVector * lowerWidth);
					// If the segment runs past the haunch, only the left-end corners are dropped.
					// Index 3 is removed before index 0, so index 3 still refers to the original
					// corner. Otherwise the whole segment lies in the haunch and no rectangle part
					// remains.
					if (startOutside)
					{
						outline.RemoveAt(3);
						outline.RemoveAt(0);
					}
					else
					{
						outline.Clear();
					}
				}
				// Same as the left cut but at the S end, moving corners toward −Vector. The
				// indices depend on what the left end left behind. With 4 points, the S corners
				// are 1 and 2. With 2 points, the left corners were removed and the S corners are
				// now 0 and 1. With 0 points, nothing is moved.
				if (hasRightCut)
				{
					double cutAngle = this.CutAngle2;
					double cutLength = System.Math.Abs(System.Math.Tan(Angle.ToRadian(cutAngle)) * this.BreadthOfBeam);
					if (cutAngle > 0.0)
					{
						if (outline.Count == 4)
						{
							outline[1] = outline[1] - this.Vector * cutLength;
						}
						else if (outline.Count == 2)
						{
							outline[0] = outline[0] - this.Vector * cutLength;
						}
					}
					else if (outline.Count == 4)
					{
						outline[2] = outline[2] - this.Vector * cutLength;
					}
					else if (outline.Count == 2)
					{
						outline[1] = outline[1] - this.Vector * cutLength;
					}
				}
				else if (hasRightHaunch && (this.HaunchStyle2 == HaunchStyle.LevelHaunch || this.HaunchStyle2 == HaunchStyle.LevelDrop || this.HaunchStyle2 == HaunchStyle.Drop))
				{
					Line haunchLine = line;
					Point endOffset = line.E - rightHaunchLine.E;
					Point haunchVector = rightHaunchLine.Vector;
					// rightHaunchLine.E is the right haunch's inner point. The segment end is
					// clamped to it when the end lies past it, beyond the −0.001 tolerance.
					bool endOutside = -haunchVector.ComponentsOfVector(endOffset) < -0.001;
					if (endOutside)
					{
						haunchLine.E = rightHaunchLine.E;
					}
					double startDistance = rightHaunchLine.E.Distance(haunchLine.S);
					double endDistance = rightHaunchLine.E.Distance(haunchLine.E);
					// This mirrors the left side: startRate belongs to the beam-end side and
					// drives the LevelHaunch taper. endRate gives the breadth where the haunch
					// meets the plain section.
					double startRate;
					if (Calc.IsNearZero(startDistance))
					{
						startRate = 1.0;
					}
					else
					{
						startRate = startDistance / this.HaunchLength2;
					}
					double endRate;
					if (Calc.IsNearZero(endDistance))
					{
						endRate = 0.0;
					}
					else
					{
						endRate = endDistance / this.HaunchLength2;
					}
					double offset = this.OffsetOfBreadth2;
					double breadth;
					if (this.HaunchStyle2 == HaunchStyle.LevelHaunch)
					{
						breadth = this.BreadthOfBeam + (this.Breadth2 - this.BreadthOfBeam) * startRate;
						offset *= startRate;
					}
					else
					{
						breadth = this.BreadthOfBeam + (this.Breadth2 - this.BreadthOfBeam);
					}
					double endBreadth = this.BreadthOfBeam + (this.Breadth2 - this.BreadthOfBeam) * endRate;
					rightUpperPoints.Add(haunchLine.E + this.YVector * endBreadth * 0.5);
					if (this.HaunchStyle2 != HaunchStyle.LevelHaunch)
					{
						rightUpperPoints.Add(haunchLine.E - this.YVector * endBreadth * 0.5);
						rightUpperPoints.Add(haunchLine.E + this.YVector * (breadth * 0.5 + offset));
					}
					double halfBreadth = breadth * 0.5;
					rightUpperPoints.Add(haunchLine.S + this.YVector * (offset + halfBreadth));
					double lowerWidth = halfBreadth - offset;
					rightLowerPoints.Add(haunchLine.S - this.YVector * lowerWidth);
					if (this.HaunchStyle2 != HaunchStyle.LevelHaunch)
					{
						rightLowerPoints.Add(haunchLine.E - this.YVector * lowerWidth);
					}
					rightLowerPoints.Add(haunchLine.E - this.YVector * endBreadth * 0.5);
					// Removing index 2 before index 1 keeps index 1 valid. When only 2 corners
					// remain, they are both S corners, so the outline is emptied.
					if (endOutside)
					{
						if (outline.Count == 4)
						{
							outline.RemoveAt(2);
							outline.RemoveAt(1);
						}
						else if (outline.Count == 2)
						{
							outline.Clear();
						}
					}
					else
					{
						outline.Clear();
					}
				}
				// The ring is assembled as: left upper chain, +Y half of the outline, right upper
				// chain, right lower chain, −Y half, left lower chain. The outline always has 4, 2
				// or 0 points, so the halves split evenly, and empty chains contribute nothing.
				polygon.Add(leftUpperPoints);
				for (int i = 0; i < outline.Count / 2; i++)
				{
					polygon.Add(outline[i]);
				}
				polygon.Add(rightUpperPoints);
				polygon.Add(rightLowerPoints);
				for (int j = outline.Count / 2; j < outline.Count; j++)
				{
					polygon.Add(outline[j]);
				}
				polygon.Add(leftLowerPoints);
				list.Add(polygon);
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// アーク図形をポリゴン座標リストに変換して返却します。
		/// </summary>
		/// <param name="viewport">出力先ビューポート</param>
		/// <param name="clipCheck">クリッピングチェックを行うか</param>
		/// <returns>円弧リスト</returns>
		protected List<Arc> GetArcs(Viewport viewport, bool clipCheck)
		{
			// Only the clipped arc pieces are returned, with no breadth applied. An arc wholly
			// outside the viewport gives an empty list.
			Arc arc = this.GetArc();
			ViewportClipBox.ClipArcResultList clipArcResult = GetClipArcResult(ClipCutType, false, arc, viewport, clipCheck);
			List<Arc> list = new List<Arc>();
			foreach (ViewportClipBox.ClipArcResult clipArcResult2 in clipArcResult) {
				Arc arc2 = clipArcResult2.Arc;
				list.Add(arc2);
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// クリップ処理に使用する基準となる直線を取得します。
		/// </summary>
		/// <returns>基準となる直線を返却します。</returns>
		protected Line GetClipBaseLine()
		{
			// For arc shapes the line collapses to BasePoint. Otherwise S is at +Length/2 along
			// Vector and E at −Length/2, each with its own Normal offset. Example: Length 6000,
			// OffsetOfBack 100, B 600 gives S = BasePoint + 3000·Vector − 250·Normal and E =
			// BasePoint − 3000·Vector − 350·Normal.
			Line line = new Line(this.BasePoint, this.BasePoint);
			if (!IsShapeArc()) {
				Point startNormalOffset = this.Normal * (this.OffsetOfBack - this.BackOfBeamWithOffsetOfBack) * 0.5;
				Point startLengthOffset = this.Vector * this.Length * 0.5;
				Point s = this.BasePoint + startLengthOffset + startNormalOffset;
				line.S = s;
				Point endNormalOffset = this.Normal * (this.BackOfBeamWithOffsetOfBack + this.OffsetOfBack) * 0.5;
				Point endLengthOffset = this.Vector * this.Length * 0.5;
				Point e = this.BasePoint - endLengthOffset - endNormalOffset;
				line.E = e;
			}
			GC.KeepAlive(this);
			return line;
		}

		/// <summary>
		/// The haunch zone line runs from the end point HaunchLength along Vector. With a back
		/// offset, it also follows the slope OffsetOfBack/Length: for example, 120/6000 over a 600
		/// haunch gives a Normal shift of 12. The inner point is S for the left haunch and E for
		/// the right, as GetPolygonPointsList expects. When there is no haunch, the method returns
		/// false early and haunchLine is left unchanged.
		/// </summary>
		protected bool ContainsHaunch(bool isLeftHaunch, Line clipDispLine, ref Line haunchLine)
		{
			Point basePoint = new Point();
			if (isLeftHaunch)
			{
				if (!IsShapeLeftHaunch())
				{
					return false;
				}
				if (IsShapeOffsetOfBack())
				{
					double rate = OffsetOfBack / Length;
					double backOffset = HaunchLength1 * rate;
					Point normalOffset = Normal * backOffset;
					Point haunchOffset = Vector * HaunchLength1;
					basePoint = LeftPointOfUpper + haunchOffset + normalOffset;
				}
				else
				{
					Point haunchOffset = Vector * HaunchLength1;
					basePoint = LeftPointOfUpper + haunchOffset;
				}
				Point leftPoint = LeftPointOfUpper;
				haunchLine = new Line(basePoint, leftPoint);
			}
			else
			{
				if (!IsShapeRightHaunch())
				{
					return false;
				}
				if (IsShapeOffsetOfBack())
				{
					double rate = OffsetOfBack / Length;
					double backOffset = HaunchLength2 * rate;
					Point normalOffset = Normal * backOffset;
					Point haunchOffset = Vector * HaunchLength2;
					basePoint = RightPointOfUpper - haunchOffset - normalOffset;
				}
				else
				{
					Point haunchOffset = Vector * HaunchLength2;
					basePoint = RightPointOfUpper - haunchOffset;
				}
				Point rightPoint = RightPointOfUpper;
				haunchLine = new Line(rightPoint, basePoint);
			}
			bool result = haunchLine.IsCrossOverLine(clipDispLine);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Both ends are always evaluated; the result is true if either haunch line crosses
		/// clipDispLine.
		/// </summary>
		protected bool ContainsHaunch(Line clipDispLine)
		{
			Line leftHaunchLine = new Line();
			Line rightHaunchLine = new Line();
			bool hasLeftHaunch = ContainsHaunch(true, clipDispLine, ref leftHaunchLine);
			bool hasRightHaunch = ContainsHaunch(false, clipDispLine, ref rightHaunchLine);
			return hasLeftHaunch || hasRightHaunch;
		}

        /// <summary>
        /// A near-zero cut angle returns false and leaves cutLine unchanged. Otherwise the cut line
        /// spans cutLength from the inner point to the end base point at ±Length/2 along Vector and
        /// ±OffsetOfBack/2 along Normal. The left cut ends at that base point, while the right cut
        /// starts there.
        /// </summary>
        protected bool ContainsCut(bool isLeftCut, 
            Line clipDispLine, ref Line cutLine)
		{
			Point basePoint = new Point();
			if (isLeftCut)
			{
				double cutAngle = CutAngle1;
				if (Calc.IsNearZero(cutAngle))
				{
					GC.KeepAlive(this);
					return false;
				}
				double cutLength = System.Math.Abs(System.Math.Tan(Angle.ToRadian(cutAngle)) * BreadthOfBeam);
				Point normalOffset = Normal * OffsetOfBack * 0.5;
				Point lengthOffset = Vector * Length * 0.5;
				basePoint = BasePoint - lengthOffset - normalOffset;
				Point cutOffset = Vector * cutLength;
				Point s = basePoint + cutOffset;
				cutLine = new Line(s, basePoint);
			}
			else
			{
				double cutAngle2 = CutAngle2;
				if (Calc.IsNearZero(cutAngle2))
				{
					GC.KeepAlive(this);
					return false;
				}
				double cutLength = System.Math.Abs(System.Math.Tan(Angle.ToRadian(cutAngle2)) * BreadthOfBeam);
				Point normalOffset = Normal * OffsetOfBack * 0.5;
				Point lengthOffset = Vector * Length * 0.5;
				basePoint = BasePoint + lengthOffset + normalOffset;
				Point cutOffset = Vector * cutLength;
				Point e = basePoint - cutOffset;
				cutLine = new Line(basePoint, e);
			}
			bool result = cutLine.IsCrossOverLine(clipDispLine);
			GC.KeepAlive(this);
			return result;
		}

		protected bool ContainsCut(Line clipDispLine)
		{
			Line leftCutLine = new Line();
			Line rightCutLine = new Line();
			bool hasLeftCut = ContainsCut(true, clipDispLine, ref leftCutLine);
			bool hasRightCut = ContainsCut(false, clipDispLine, ref rightCutLine);
			return hasLeftCut || hasRightCut;
		}

		/// <summary>
		/// Builds a curved beam from chord length and sagitta offsetOfArc. angle = 2·atan(2s/c) is
		/// the half central angle, and deflection = c/(2·sin angle) is the radius. Example: chord
		/// 6000 and sagitta 500 give about 18.9° and radius 9250, and Theta is stored as the full
		/// 37.8°.
		/// </summary>
		protected CubeBend GetArcTypePrimitive(Point basePoint, double length, 
            double offsetOfArc, Point vector, Point normal)
		{
			double angle = System.Math.Atan2(offsetOfArc * 2.0, length) * 2.0;
			double deflection = length / (System.Math.Sin(angle) * 2.0);
			double theta = Angle.ToDegree(angle);
			Point point = -vector;
			Point topVector = Point.Cross(normal, vector).UnitVector();
			Point backVector = -vector;
			// A negative sagitta bows the other way, so the angle, direction vectors and radius
			// are all negated together.
			if (offsetOfArc < 0.0)
			{
				theta = -theta;
				point = -point;
				topVector = -topVector;
				backVector = -backVector;
				deflection = -deflection;
			}
			// Rotating by 90 − θ about −normal aligns the lower section's vector and top direction
			// with the arc's tangent at the chord end.
			double rotateAngle = 90.0 - theta;
			point.RotateV(-normal, rotateAngle);
			topVector.RotateV(-normal, rotateAngle);
			CubeBend cubeBend = new CubeBend();
			cubeBend.PenColor = PenColor;
			cubeBend.PenPattern = PenPattern;
			cubeBend.PenWidth = PenWidth;
			cubeBend.HatchStyle = HatchStyle;
			cubeBend.HatchPitch = HatchPitch;
			cubeBend.HatchWidth = HatchWidth;
			cubeBend.Paint = Paint;
			cubeBend.CGColor = CGColor;
			// The lower section is centred at the chord end (half the length along backVector),
			// lowered by half of BackOfBeam. Its width is BreadthOfBeam and its height BackOfBeam.
			Point lengthOffset = backVector * length / 2.0;
			Point backOffset = normal * BackOfBeam / 2.0;
			Point basePoint2 = basePoint + lengthOffset - backOffset;
			cubeBend.ShapeOfLower.Center = basePoint2;
			cubeBend.ShapeOfLower.Width = BreadthOfBeam;
			cubeBend.ShapeOfLower.Height = BackOfBeam;
			cubeBend.ShapeOfLower.Vector = point;
			cubeBend.ShapeOfLower.Normal = topVector;
			cubeBend.Theta = theta * 2.0;
			cubeBend.Deflection = deflection;
			return cubeBend;
		}

		/// <summary>
		/// CEQ用のハンチ形状を算出します
		/// </summary>
		/// <returns>ハンチ形状</returns>
		private HaunchStyle GetCEQHaunchStyle()
		{
			// Ends with a nonzero cut angle are treated as plain, using the beam's own depth and
			// breadth. A deeper end (Back) takes precedence over a wider end (Breadth). Any
			// contributing Drop or LevelDrop end gives Drop or LevelDrop. For example, back1 >
			// BackOfBeam with a LevelDrop end returns Drop. If no contributing end exceeds the
			// beam dimensions, None is returned.
			if (IsShapeLeftHaunch() || IsShapeRightHaunch())
			{
				HaunchStyle haunchStyle = HaunchStyle1;
				HaunchStyle haunchStyle2 = HaunchStyle2;
				double back1 = Back1;
				double back2 = Back2;
				double breadth1 = Breadth1;
				double breadth2 = Breadth2;
				if (!Calc.IsNearZero(CutAngle1))
				{
					haunchStyle = HaunchStyle.None;
					back1 = BackOfBeam;
					breadth1 = BreadthOfBeam;
				}
				if (!Calc.IsNearZero(CutAngle2))
				{
					haunchStyle2 = HaunchStyle.None;
					back2 = BackOfBeam;
					breadth2 = BreadthOfBeam;
				}
				if (back1 > BackOfBeam && back2 > BackOfBeam)
				{
					if (haunchStyle != HaunchStyle.Drop && haunchStyle2 != HaunchStyle.Drop && haunchStyle != HaunchStyle.LevelDrop && haunchStyle2 != HaunchStyle.LevelDrop)
					{
						return HaunchStyle.Haunch;
					}
					return HaunchStyle.Drop;
				}
				else if (back1 > BackOfBeam)
				{
					if (haunchStyle == HaunchStyle.Drop || haunchStyle == HaunchStyle.LevelDrop)
					{
						return HaunchStyle.Drop;
					}
					return HaunchStyle.Haunch;
				}
				else if (back2 > BackOfBeam)
				{
					if (haunchStyle2 == HaunchStyle.Drop || haunchStyle2 == HaunchStyle.LevelDrop)
					{
						return HaunchStyle.Drop;
					}
					return HaunchStyle.Haunch;
				}
				else if (breadth1 > BreadthOfBeam && breadth2 > BreadthOfBeam)
				{
					if (haunchStyle != HaunchStyle.Drop && haunchStyle2 != HaunchStyle.Drop && haunchStyle != HaunchStyle.LevelDrop && haunchStyle2 != HaunchStyle.LevelDrop)
					{
						return HaunchStyle.LevelHaunch;
					}
					return HaunchStyle.LevelDrop;
				}
				else if (breadth1 > BreadthOfBeam)
				{
					if (haunchStyle == HaunchStyle.Drop || haunchStyle == HaunchStyle.LevelDrop)
					{
						return HaunchStyle.LevelDrop;
					}
					return HaunchStyle.LevelHaunch;
				}
				else if ((breadth2 > BreadthOfBeam))
				{
					if (haunchStyle2 == HaunchStyle.Drop || haunchStyle2 == HaunchStyle.LevelDrop)
					{
						return HaunchStyle.LevelDrop;
					}
					return HaunchStyle.LevelHaunch;
				}
			}
			return HaunchStyle.None;
		}

		/// <summary>
		/// 耐火被覆材の寸法計算をする場合、trueを返却します
		/// </summary>
		/// <param name="name">要素名</param>
		/// <returns>耐火被覆材の寸法計算をする場合、trueを返却します。</returns>
		private bool CheckMeasureResistCoverName(string name)
		{
            // Ordinal, case-sensitive equality against eight fixed names; any other string,
            // including null, gives false.
            bool isFire = (
                name == "CoverRightBottomPointOfUpper" ||
                name == "CoverRightTopPointOfUpper" ||
                name == "CoverRightBottomPointOfLower" ||
                name == "CoverRightTopPointOfLower" ||
                name == "CoverLeftBottomPointOfUpper" ||
                name == "CoverLeftTopPointOfUpper" ||
                name == "CoverLeftBottomPointOfLower" ||
                name == "CoverLeftTopPointOfLower");
			GC.KeepAlive(this);
			return isFire;
		}
	}
}
