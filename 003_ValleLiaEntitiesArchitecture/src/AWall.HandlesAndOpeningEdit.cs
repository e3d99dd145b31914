/*
 * Applies drag-handle and angle edits from the drawing to an AWall, and answers the route,
 * frame-route and opening-edit queries for it. ModifyOnAxis and ModifyAngle first call Backup and
 * then branch on the handle name. They clamp the new size (at least 1, and below the arc diameter
 * for arcs) and move BasePoint so that the side not being dragged stays in place. Where BasePoint
 * moves along Vector or Normal, they also shift the stored opening coordinates by the same amount.
 * Arc edits rebuild a Math.Arc from the first primitive, a CubeBend, and turn it back into chord
 * breadth, BasePoint, Vector and OffsetOfArc. Openings live in openingList as 2D coordinates
 * relative to BasePoint, so the opening-edit methods project 3D points onto Vector and Normal
 * before storing them.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Forms;
using Circle = ValleLia.Math.Circle;

namespace ValleLia.Entities.Architecture
{
/// <summary>
/// Wall entity that composes primitive polyface solids and exposes geometry/edit APIs.
/// </summary>

	//AWall クラス
	public partial class AWall
		: ArchitectureEntity,
		 IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure,
		 IModifyOnAxis, IModifyAngle,
		 IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IOpeningEdit, IFireCompartmentArchitecture {

		/// <summary>
		/// 図面上の操作から呼ばれる寸法変更/移動ハンドラです。
		/// 指定した軸（厚さ・幅・高さ・オフセット・円弧など）に基づいて形状を変更し、関連図形も更新します。
		/// </summary>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			// Backup runs before the handle name is checked, so it is taken even when no branch
			// matches or when an arc-only branch does nothing on a straight wall.
			base.Backup(); // 変更前状態を保存

			// Thickness handles on the lower face. The candidate comes from GetAboveMinimumValue
			// with the current thickness and the drag amount, and the code then forces it to be at
			// least 1.
			if (arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower")
			{
				double SideValue;
				if (arg.basePointIsCenter) {
					// In centre mode both faces move, so the one-sided drag amount is doubled and
					// BasePoint stays where it is.
					SideValue = Math.Calc.GetAboveMinimumValue(false, ThicknessOfWall, arg.Value * 2); // 中心基準の壁厚を取得
					if (SideValue < 1) {
						SideValue = 1; // 最小値制約
					}
					ThicknessOfWall = SideValue; // 寸法更新
				} else {
					SideValue = Math.Calc.GetAboveMinimumValue(false, ThicknessOfWall, arg.Value); // サイドの値を取得
					if (SideValue < 1) {
						SideValue = 1; // 最小値制約
					}
					Math.Point tmpPoint;
					if (arg.Name == "TopPointOfLower")
					{
						// Only the dragged face moves, so BasePoint slides by half the thickness
						// change along YVector. Example: thickness 200 → 150 gives a shift of 25;
						// the top handle subtracts it and the bottom handle adds it.
						tmpPoint = YVector * ((ThicknessOfWall - SideValue) * 0.5);
						BasePoint = BasePoint - tmpPoint; // 基点を移動
					}
					else
					{
						tmpPoint = YVector * ((ThicknessOfWall - SideValue) * 0.5);
						BasePoint = BasePoint + tmpPoint; // 基点を移動
					}
					ThicknessOfWall = SideValue; // 寸法更新
				}
				UpdateAttachFixtures(); // 付属物を更新
			}
			else if (arg.Name == "RightPointOfLower" || arg.Name == "LeftPointOfLower")
			{
				// Old base point and breadth are kept so the arc check further down can undo this
				// edit.
				Math.Point tmpPoint2 = BasePoint; // 操作前の基点を保持
				double tmpDouble3 = BreadthOfWall; // 操作前の幅を保持
				double SideValue;
				if (arg.basePointIsCenter) {
					SideValue = Math.Calc.GetAboveMinimumValue(false, BreadthOfWall, arg.Value * 2); // 中心基準
					if (SideValue < 1) {
						SideValue = 1; // 最低値を確保
					}
					BreadthOfWall = SideValue; // 幅更新
				} else {
					SideValue = Math.Calc.GetAboveMinimumValue(false, BreadthOfWall, arg.Value);
					if (SideValue < 1) {
						SideValue = 1; // 最小1
					}
					if (arg.Name == "RightPointOfLower")
					{
						// Example: breadth 1000 → 800 with the right handle gives a shift of 100,
						// and BasePoint moves −100 along Vector so the left end stays fixed.
						Math.Point tmpPoint = Vector * ((BreadthOfWall - SideValue) * 0.5);
						BasePoint = BasePoint - tmpPoint; // 逆方向オフセット
						int tmpInt = 0;
						if (0 < openingList.Count()) {
							do {
								double tmpDouble = (BreadthOfWall - SideValue) * 0.5;
								// Opening X coordinates are measured from BasePoint, so they get
								// the opposite correction (+100 in the example) to stay at the
								// same place on the wall.
								openingList.ModifyOpeningPoints(tmpInt, tmpDouble, 0); // 開口点を移動
								tmpInt = tmpInt + 1;
							} while (tmpInt < openingList.Count());
						}
					}
					else
					{
						Math.Point tmpPoint = Vector * ((BreadthOfWall - SideValue) * 0.5);
						BasePoint = BasePoint + tmpPoint; // 正方向オフセット
						int tmpInt3 = 0;
						if (0 < openingList.Count()) {
							do {
								double tmpDouble2 = -(BreadthOfWall - SideValue) * 0.5;
								openingList.ModifyOpeningPoints(tmpInt3, tmpDouble2, 0); // 開口点を移動
								tmpInt3 = tmpInt3 + 1;
							} while (tmpInt3 < openingList.Count());
						}
					}
					BreadthOfWall = SideValue; // 寸法更新
				}
				// The CubeBend is taken after the new breadth is set. If its deflection has
				// dropped below half the thickness plus 1, the whole breadth edit is rolled back.
				if (IsShapeArc()) {
					var cubeBend = GetPrimitives(null)[0] as CubeBend;
					if (cubeBend.Deflection < (ThicknessOfWall * 0.5) + 1) {
						if (!arg.basePointIsCenter) {
							// The opening shift is undone only in one-sided mode, because centre
							// mode never shifted them. The sign is the negation of the shift
							// applied above for that handle.
							double restoreShift = (tmpDouble3 - BreadthOfWall) * 0.5;
							if (arg.Name == "RightPointOfLower") {
								restoreShift = -restoreShift;
							}
							for (int i = 0; i < openingList.Count(); i++) {
								openingList.ModifyOpeningPoints(i, restoreShift, 0); // 開口点を元に戻す
							}
						}
						BasePoint = tmpPoint2;
						BreadthOfWall = tmpDouble3;
					}
				}
				UpdateAttachFixtures();
			}
			else if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower")
			{
				double SideValue;
				if (!arg.basePointIsCenter) {
					// Height handles: the depth is kept at least 1 and at least |OffsetOfDepth|.
					SideValue = Math.Calc.GetAboveMinimumValue(false, Depth, arg.Value);
					if (SideValue < 1) {
						SideValue = 1; // 最低値制約
					}
					if (SideValue < System.Math.Abs(OffsetOfDepth)) {
						SideValue = System.Math.Abs(OffsetOfDepth);
					}
					if (arg.Name == "CenterPointOfLower")
					{
						// Dragging the lower centre keeps the top in place. Example: depth 3000 →
						// 2500 moves BasePoint +500 along Normal and the opening Y values by −500.
						// The upper handle only changes Depth.
						Math.Point tmpPoint = Normal * (Depth - SideValue);
						BasePoint = BasePoint + tmpPoint;
						int tmpInt = 0;
						if (0 < openingList.Count()) {
							do {
								double tmpDouble = -(Depth - SideValue);
								openingList.ModifyOpeningPoints(tmpInt, 0, tmpDouble);
								tmpInt = tmpInt + 1;
							} while (tmpInt < openingList.Count());
						}
					}
					Depth = SideValue;
				} else {
					// In centre mode the doubled drag is split evenly, so BasePoint and the
					// opening Y values move by half the depth change.
					SideValue = Math.Calc.GetAboveMinimumValue(false, Depth, arg.Value * 2.0);
					if (SideValue < System.Math.Abs(OffsetOfDepth)) {
						SideValue = System.Math.Abs(OffsetOfDepth);
					}
					if (SideValue < 1) {
						SideValue = 1; // 最低値
					}
					Math.Point tmpPoint = Normal * ((Depth - SideValue) * 0.5);
					BasePoint = BasePoint + tmpPoint;
					for (int i = 0; i < openingList.Count(); i++) {
						openingList.ModifyOpeningPoints(i, 0, -(Depth - SideValue) * 0.5);
					}
					Depth = SideValue;
				}
				UpdateAttachFixtures();
			}
			else if (
				arg.Name == "RightTopPointOfLower"
				|| arg.Name == "LeftTopPointOfLower"
				|| arg.Name == "RightBottomPointOfLower"
				|| arg.Name == "LeftBottomPointOfLower")
			{
				// Corner handles change the thickness of arc walls only. A straight wall falls
				// through this branch unchanged.
				if (IsShapeArc()) {
					CubeBend cubeBend = (GetPrimitives(null)[0] as CubeBend);
					Math.Arc tmpArc = new Math.Arc();
					tmpArc.StartAngle = 0;
					tmpArc.SweepAngle = cubeBend.Theta;
					tmpArc.Vector = cubeBend.ShapeOfLower.Vector;
					// The arc starts at angle 0 along the lower shape's Vector rotated by Theta
					// about −YVector, and it sweeps Theta, so it follows the existing bend.
					tmpArc.Vector.RotateV(-cubeBend.ShapeOfLower.YVector, cubeBend.Theta);
					tmpArc.Normal = cubeBend.ShapeOfLower.YVector;

					double SideValue;
					if (arg.basePointIsCenter) {
						// In centre mode the radius stays at the deflection. The new thickness is
						// kept below the diameter (2R − 1 at most) so the inner face cannot pass
						// through the centre.
						tmpArc.Radius = cubeBend.Deflection;
						double tmpDouble4 = arg.Value * 2;
						SideValue = Math.Calc.GetAboveMinimumValue(false, ThicknessOfWall, tmpDouble4);
						if (SideValue < 1) {
							SideValue = 1; // 最低値
						}
						double tmpDouble5 = tmpArc.Radius * 2;
						if (SideValue >= tmpDouble5) {
							SideValue = tmpDouble5 - 1;
						}
					} else {
						double tmpDouble = arg.Value;
						double px;
						// px is half the drag. If the drag would push the thickness below 1, px is
						// fixed at −(T/2 − 0.5), which leaves a thickness of about 1. Top corners
						// add px to the radius and bottom corners subtract it.
						if (ThicknessOfWall + tmpDouble < 1) {
							px = -((ThicknessOfWall * 0.5) - 0.5);
						} else {
							px = tmpDouble * 0.5;
						}
						if (arg.Name == "RightTopPointOfLower" || arg.Name == "LeftTopPointOfLower") {
							tmpArc.Radius = cubeBend.Deflection + px;
						} else {
							tmpArc.Radius = cubeBend.Deflection - px;
						}
						double tmpDouble2 = arg.Value;
						SideValue = Math.Calc.GetAboveMinimumValue(false, ThicknessOfWall, tmpDouble2);
						if (SideValue < 1) {
							SideValue = 1; // 最低値
						}
						// If the thickness reaches the adjusted diameter, the radius falls back to
						// the mean of the deflection and half the old thickness, and the thickness
						// is set to that diameter minus 1.
						double tmpDouble3 = tmpArc.Radius * 2;
						if (SideValue >= tmpDouble3) {
							double tmpDouble4 = ThicknessOfWall * 0.5;
							double tmpDouble5 = (cubeBend.Deflection + tmpDouble4) * 0.5;
							tmpArc.Radius = tmpDouble5;
							double tmpDouble6 = tmpDouble5 * 2;
							SideValue = tmpDouble6 - 1;
						}
					}
					// The arc centre is the lower shape's centre moved back by the deflection
					// along Vector and down by half the depth along YVector.
					Math.Point normal = cubeBend.ShapeOfLower.YVector * Depth / 2.0;
					Math.Point vector = cubeBend.ShapeOfLower.Vector * cubeBend.Deflection;
					Math.Point centerPoint = cubeBend.ShapeOfLower.Center - vector - normal;
					tmpArc.Center = centerPoint;
					Math.Point tmpPoint2 = tmpArc.Center;
					Math.Point tmpPoint3 = tmpArc.S;
					Math.Point tmpPoint4 = tmpArc.E;
					Math.Line unitLine = new Math.Line(tmpPoint2, tmpPoint3);
					Math.Point vSLine = unitLine.Vector;
					unitLine = new Math.Line(tmpPoint2, tmpPoint4);
					Math.Point vELine = unitLine.Vector;
					double sweepAngle = tmpArc.SweepAngle;
					double radius = tmpArc.Radius;
					double halfAngle = sweepAngle * 0.5;
					// Chord maths. For example, a sweep of 90 with radius 1000 gives breadth
					// 2·sin45°·1000 ≈ 1414.2, deflection cos45°·1000 ≈ 707.1, and OffsetOfArc ≈
					// 292.9.
					double breadth = System.Math.Sin(Math.Angle.ToRadian(halfAngle)) * radius * 2.0;
					double defl = System.Math.Cos(Math.Angle.ToRadian(halfAngle)) * radius;
					Math.Point tmpPoint;
					Math.Point tmpPoint5;
					Math.Point basepoint;
					// vS + vE points along the angle bisector. Both branches put BasePoint at the
					// chord midpoint. When the sweep exceeds 180, defl is negative and the sum
					// points away from the arc, so it is subtracted.
					if (sweepAngle < 180) {
						tmpPoint = vSLine + vELine;
						tmpPoint5 = tmpPoint.UnitVector();
						vector = tmpPoint5 * defl;
						basepoint = tmpPoint2 + vector;
						BasePoint = basepoint;
					} else {
						tmpPoint = vSLine + vELine;
						tmpPoint5 = tmpPoint.UnitVector();
						vector = tmpPoint5 * defl;
						basepoint = tmpPoint2 - vector;
						BasePoint = basepoint;
					}
					// Vector is taken from the end point to the start point, matching the chord
					// orientation the arc was built from.
					unitLine = new Math.Line(tmpPoint4, tmpPoint3);
					tmpPoint = unitLine.Vector;
					Vector = tmpPoint;
					ThicknessOfWall = SideValue;
					BreadthOfWall = breadth;
					OffsetOfArc = radius - defl;
					UpdateAttachFixtures();
				}
			}
			else if (arg.Name == "LeftHeightPointOfUpper")
			{
				// Left top handle. Example: OffsetOfDepth 0, Depth 100, drag 20 gives offset −20,
				// so depth becomes 100 + 20 = 120 and OffsetOfDepth becomes −20.
				double value = arg.Value;
				double offset = OffsetOfDepth - value;
				double depth = Depth;
				if (offset < 0) {
					if (OffsetOfDepth < 0) {
						depth = OffsetOfDepth - offset + depth;
					} else {
						depth = depth - offset;
					}
				} else if (OffsetOfDepth < 0) {
					depth = OffsetOfDepth + depth;
				}
				// The depth is kept at least 1, and a positive offset is capped at the depth.
				if (depth < 1) {
					depth = 1; // 最低値
					offset = 1;
				} else if (depth < offset) {
					offset = depth;
				}
				Depth = depth;
				OffsetOfDepth = offset;
				UpdateAttachFixtures();
			}
			else if (arg.Name == "RightHeightPointOfUpper")
			{
				// Right top handle, mirrored. Example: OffsetOfDepth 0, Depth 100, drag 20 gives
				// offset 20, so depth becomes 120 and OffsetOfDepth becomes 20.
				double value = arg.Value;
				double offset = OffsetOfDepth + value;
				double depth = Depth;
				if (offset > 0) {
					if (OffsetOfDepth > 0) {
						depth = offset - OffsetOfDepth + depth;
					} else {
						depth = depth + offset;
					}
				} else if (OffsetOfDepth > 0) {
					depth = depth - OffsetOfDepth;
				}
				if (depth < 1) {
					depth = 1; // 最低値
					offset = -1;
				}
				// A negative offset is limited to minus the depth.
				if (depth < -offset) {
					offset = -depth;
				}
				Depth = depth;
				OffsetOfDepth = offset;
				UpdateAttachFixtures();
			}
			else if (arg.Name == "CenterOffsetPointOfUpper")
			{
				OffsetOfThickness = OffsetOfThickness + arg.Value;
			}
			else if (arg.Name == "CenterPointOfArc")
			{
				// Arc offset drag. The value is changed first and then checked against the rebuilt
				// CubeBend.
				OffsetOfArc = OffsetOfArc + arg.Value;
				if (IsShapeArc())
				{
					var cubeBend = GetPrimitives(null)[0] as CubeBend;
					double theta = cubeBend.Theta;
					// If the bend would be tighter than half the thickness plus 1, the radius is
					// fixed at T/2 + 1 and OffsetOfArc is recomputed for that radius over the same
					// chord.
					if (cubeBend.Deflection < (ThicknessOfWall * 0.5) + 1)
					{
						double radius = ThicknessOfWall * 0.5 + 1.0;
						Math.Point endPoint = EndPoint;
						Math.Point startPoint = StartPoint;
						// Example: thickness 200 gives radius 101. A chord of 100 gives angle
						// 2·asin(50/101) ≈ 59.35°, distance ≈ 87.76, and OffsetOfArc ≈ 13.24. For
						// Theta over 180 the reflex angle is used instead.
						double angle = Math.Angle.ToDegree(System.Math.Asin(startPoint.Distance(endPoint) * 0.5 / radius)) * 2.0;
						angle = Math.Angle.Revise360(angle);
						if (theta > 180) {
							angle = 360.0 - angle;
						}
						double distance = System.Math.Cos(Math.Angle.ToRadian(angle * 0.5)) * radius;
						// The sign of the dragged offset is kept, so the bulge stays on the side
						// the user chose.
						if (OffsetOfArc < 0) {
							OffsetOfArc = -(radius - distance);
						} else {
							OffsetOfArc = radius - distance;
						}
					}
				}
				UpdateAttachFixtures();
			}
		}

		/// <summary>
		/// 図面上の角度操作から呼ばれる角度ハンドラです。
		/// 円弧の開き角や端部のカット角度を計算して壁の形状を更新します。
		/// </summary>
		public virtual void ModifyAngle(ModifyAngleArg arg)
		{
			base.Backup(); // 変更前状態を保存

			// Arc end handles change the sweep by arg.Angle. The left handle keeps StartAngle at 0
			// and moves the end. The right handle starts at −Angle so the end stays at Theta.
			if (arg.Name == "LeftPointOfLower" || arg.Name == "RightPointOfLower")
			{
				if (IsShapeArc()) {
					var cubeBend = GetPrimitives(null)[0] as CubeBend;
					Math.Arc tmpArc = new Math.Arc();
					double a;
					if (arg.Name == "LeftPointOfLower") {
						a = 0;
					} else {
						a = -arg.Angle;
					}
					tmpArc.StartAngle = a;
					tmpArc.SweepAngle = cubeBend.Theta + arg.Angle;
					tmpArc.Vector = cubeBend.ShapeOfLower.Vector;
					tmpArc.Vector.RotateV(-cubeBend.ShapeOfLower.YVector, cubeBend.Theta);
					tmpArc.Normal = cubeBend.ShapeOfLower.YVector;
					tmpArc.Radius = cubeBend.Deflection;
					Math.Point normal = cubeBend.ShapeOfLower.YVector * Depth / 2.0;
					Math.Point vector = cubeBend.ShapeOfLower.Vector * cubeBend.Deflection;
					Math.Point centerPoint = cubeBend.ShapeOfLower.Center - vector - normal;
					tmpArc.Center = centerPoint;
					// b is the smallest sweep allowed for this radius, and c = 360 − b is the
					// largest.
					double b = Math.Angle.ToDegree(System.Math.Asin(1.0 / tmpArc.Radius));
					double c = 360.0 - b;
					if (arg.Name == "LeftPointOfLower") {
						if (tmpArc.SweepAngle > c) {
							tmpArc.SweepAngle = c;
						}
						if (tmpArc.SweepAngle < b) {
							tmpArc.SweepAngle = b;
						}
					} else {
						// When the right handle is clamped, the excess is moved into StartAngle,
						// so the end angle stays at Theta while the sweep is limited.
						double tmpDouble = tmpArc.SweepAngle;
						if (tmpDouble > c) {
							tmpArc.StartAngle = tmpArc.StartAngle + (tmpDouble - c);
							tmpArc.SweepAngle = c;
						}
						double tmpDouble2 = tmpArc.SweepAngle;
						if (tmpDouble2 < b) {
							tmpArc.StartAngle = tmpArc.StartAngle + (tmpDouble2 - b);
							tmpArc.SweepAngle = b;
						}
					}
					Math.Point tmpPoint = tmpArc.Center;
					Math.Point tmpPoint2 = tmpArc.S;
					Math.Point tmpPoint3 = tmpArc.E;
					Math.Line unitLine = new Math.Line(tmpPoint, tmpPoint2);
					Math.Point vSLine = unitLine.Vector;
					unitLine = new Math.Line(tmpPoint, tmpPoint3);
					Math.Point vELine = unitLine.Vector;
					// The same chord, base point and Vector derivation as the corner handles in
					// ModifyOnAxis, applied to the new sweep.
					double sweepAngle = tmpArc.SweepAngle;
					double radius = tmpArc.Radius;
					double halfAngle = sweepAngle * 0.5;
					double breadth = System.Math.Sin(Math.Angle.ToRadian(halfAngle)) * radius * 2.0;
					double defl = System.Math.Cos(Math.Angle.ToRadian(halfAngle)) * radius;
					Math.Point tmpPoint4;
					Math.Point tmpPoint5;
					Math.Point basepoint;
					if (sweepAngle < 180) {
						tmpPoint4 = vSLine + vELine;
						tmpPoint5 = tmpPoint4.UnitVector();
						vector = tmpPoint5 * defl;
						basepoint = tmpPoint + vector;
						BasePoint = basepoint;
					} else {
						tmpPoint4 = vSLine + vELine;
						tmpPoint5 = tmpPoint4.UnitVector();
						vector = tmpPoint5 * defl;
						basepoint = tmpPoint - vector;
						BasePoint = basepoint;
					}
					unitLine = new Math.Line(tmpPoint3, tmpPoint2);
					tmpPoint4 = unitLine.Vector;
					Vector = tmpPoint4;
					BreadthOfWall = breadth;
					OffsetOfArc = radius - defl;
					UpdateAttachFixtures();
				}
			}
			else if (arg.Name == "CutAngleLeftTop" || arg.Name == "CutAngleLeftBottom")
			{
				// Cut angles are clamped to the range −75 to 75 degrees.
				double normAngle = arg.Angle;
				if (normAngle > 75) {
					normAngle = 75; // 最大角度制限
				} else if (normAngle < -75) {
					normAngle = -75; // 最小角度制限
				}
				// allLength removes the breadth added by the existing cut on this side, and
				// deductLength adds any new cut. Example: thickness 100, CutAngle1 0, new angle
				// −45 gives allLength −100, so the breadth grows by 100 and basePoint moves −50
				// along Vector.
				double allLength = 0;
				if (CutAngle1 > 0 && arg.Name == "CutAngleLeftTop") {
					allLength = System.Math.Tan(Math.Angle.ToRadian(CutAngle1)) * ThicknessOfWall; // 上側に既存カットがある場合の寄与
				} else if (CutAngle1 < 0 && arg.Name == "CutAngleLeftBottom") {
					double tmpDouble3 = -CutAngle1;
					allLength = System.Math.Tan(Math.Angle.ToRadian(tmpDouble3)) * ThicknessOfWall; // 下側に既存カットがある場合
				}
				double deductLength = 0;
				if (normAngle < 0) {
					deductLength = System.Math.Tan(Math.Angle.ToRadian(normAngle)) * ThicknessOfWall; // 新しいカット分を加味
				}
				allLength = deductLength + allLength;
				BreadthOfWall = BreadthOfWall - allLength; // 壁幅を調整
				Math.Point vector = Vector * allLength * 0.5;
				basePoint += vector; // 基点を移動して中心を維持
				// The stored sign depends on the handle. The bottom handle keeps normAngle, and
				// the top handle stores it negated.
				if (arg.Name == "CutAngleLeftBottom") {
					CutAngle1 = normAngle;
				} else {
					CutAngle1 = -normAngle;
				}
			}
			else if (arg.Name == "CutAngleRightTop" || arg.Name == "CutAngleRightBottom")
			{
				// Right end, mirrored: CutAngle2 uses the opposite sign convention from CutAngle1.
				double normAngle = arg.Angle;
				if (normAngle > 75) {
					normAngle = 75;
				} else if (normAngle < -75) {
					normAngle = -75;
				}
				double allLength = 0;
				if (CutAngle2 < 0 && arg.Name == "CutAngleRightTop") {
					double tmpDouble3 = -CutAngle2;
					allLength = System.Math.Tan(Math.Angle.ToRadian(tmpDouble3)) * ThicknessOfWall;
				} else if (CutAngle2 > 0 && arg.Name == "CutAngleRightBottom") {
					allLength = System.Math.Tan(Math.Angle.ToRadian(CutAngle2)) * ThicknessOfWall;
				}
				double deductLength = 0;
				if (normAngle < 0) {
					deductLength = System.Math.Tan(Math.Angle.ToRadian(normAngle)) * ThicknessOfWall;
				}
				allLength = deductLength + allLength;
				BreadthOfWall = BreadthOfWall - allLength;
				// The right end grows along +Vector, so the base point moves the other way to keep
				// the left end in place.
				Math.Point vector = -Vector * allLength * 0.5;
				basePoint += vector;
				if (arg.Name == "CutAngleRightBottom") {
					CutAngle2 = -normAngle;
				} else {
					CutAngle2 = normAngle;
				}
			}
		}
		/// <summary>
		/// ルート情報表示のベースポイント（高さ方向の中心点）を返します。
		/// </summary>
		public virtual Math.Point GetRouteInfomationBasePoint(bool connectCenter) {
			// The point is half the depth up along Normal from BasePoint.
			Math.Point normal = Normal * Depth * 0.5;
			Math.Point basePoint = BasePoint + normal;
			GC.KeepAlive(this);
			return basePoint;
		}

		/// <summary>
		/// 図面上のルート情報から呼ばれます。フレームルートで使う方向ベクトルを返します。
		/// </summary>
		public virtual Math.Point GetFrameRouteVector() => Vector; // フレームルートで壁の方向を使用

		/// <summary>
		/// フレームルート計算用に法線を返します。
		/// </summary>
		public virtual Math.Point GetFrameRouteNormal() => Normal; // フレームルートで法線を使用

		/// <summary>
		/// 形状の幅を返します（フレーム計算用）。
		/// </summary>
		public virtual double GetFrameShapeWidth() => ThicknessOfWall; // 壁厚を形状幅として返す

		/// <summary>
		/// 形状の高さを返します（フレーム計算用）。
		/// </summary>
		public virtual double GetFrameShapeHeight() => Depth; // 壁の高さを形状高さとして返す

		public virtual Alignment GetFrameRouteInfomationTextAlignment() => Alignment.Right; // ルート説明文の基準位置を返す

		/// <summary>
		/// 円弧オフセットのフレーム計算用値を返します。
		/// </summary>
		public virtual double GetFrameRouteOffsetOfArc() {
			#region Function process
			// 円弧タイプであれば円弧オフセットを返す（それ以外は0）
			if (Type == WallType.ArcType) {
				return OffsetOfArc;
			}
			return 0.0;
			#endregion
		}

		/// <summary>
		/// 与えられたエンティティが本インスタンスと形状的に近接（同じ設定）であるか判定します。
		/// 基点、寸法、オフセット、開口情報などを比較します。
		/// </summary>
		public override bool IsNearShape(Entity entity) {
			// The checks run in order and return false at the first mismatch. Any non-AWall entity
			// returns false.
			AWall targetAWall = entity as AWall;
			if (targetAWall == null) {
				return false;
			}
			Math.Point basePoint = this.BasePoint;
			Math.Point targetBasePoint = targetAWall.BasePoint;
			// External walls are compared in absolute position by adding ExternalBasePoint.
			if (this.IsExternal) {
				Math.Point basePointOffsetOfThis = base.ExternalBasePoint;
				basePoint += basePointOffsetOfThis;
			}
			if (targetAWall.IsExternal) {
				Math.Point basePointOffsetOfTarget = targetAWall.ExternalBasePoint;
				targetBasePoint += basePointOffsetOfTarget;
			}
			if (!basePoint.IsNear(targetBasePoint)) {
				GC.KeepAlive(this);
				return false;
			}
			Math.Point targetVector = targetAWall.Vector;
			Math.Point thisVector = Vector;
			if (!thisVector.IsNear(targetVector)) {
				GC.KeepAlive(this);
				return false;
			}
			Math.Point targetNormal = targetAWall.Normal;
			Math.Point thisNormal = Normal;
			if (!thisNormal.IsNear(targetNormal)) {
				GC.KeepAlive(this);
				return false;
			}
			if (!Math.Calc.IsNearValue(ThicknessOfWall, targetAWall.ThicknessOfWall)) {
				GC.KeepAlive(this);
				return false;
			}
			if (!Math.Calc.IsNearValue(BreadthOfWall, targetAWall.BreadthOfWall)) {
				GC.KeepAlive(this);
				return false;
			}
			if (!Math.Calc.IsNearValue(Depth, targetAWall.Depth)) {
				GC.KeepAlive(this);
				return false;
			}
			if (Type != targetAWall.Type) {
				GC.KeepAlive(this);
				return false;
			}
			// Arc walls are compared by OffsetOfArc. Straight walls are compared by the depth and
			// thickness offsets, then both cut vectors, then the openings.
			if (Type == WallType.ArcType) {
				if (!Math.Calc.IsNearValue(OffsetOfArc, targetAWall.OffsetOfArc)) {
					GC.KeepAlive(this);
					return false;
				}
			} else if (!Math.Calc.IsNearValue(OffsetOfDepth, targetAWall.OffsetOfDepth)) {
				GC.KeepAlive(this);
				return false;
			} else if (!Math.Calc.IsNearValue(OffsetOfThickness, targetAWall.OffsetOfThickness)) {
				GC.KeepAlive(this);
				return false;
			} else {
				Math.Point targetCutVector1 = targetAWall.CutVector1;
				Math.Point thisCutVector1 = CutVector1;
				if (!thisCutVector1.IsNear(targetCutVector1)) {
					GC.KeepAlive(this);
					return false;
				}
				Math.Point targetCutVector2 = targetAWall.CutVector2;
				Math.Point thisCutVector2 = CutVector2;
				if (!thisCutVector2.IsNear(targetCutVector2)) {
					GC.KeepAlive(this);
					return false;
				}
				if (!OpeningList.IsNearShape(openingList, targetAWall.openingList)) {
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 開口編集時に使用するベースベクトルを返します。
		/// </summary>
		public virtual Math.Point GetOpeningEditVector(IDrawingSurface drawingSurface) => Vector; // 開口編集では壁の方向をベースに使用

		/// <summary>
		/// 開口編集時に使用する法線を返します。
		/// </summary>
		public virtual Math.Point GetOpeningEditNormal(IDrawingSurface drawingSurface) => YVector; // 壁面の法線

		/// <summary>
		/// 指定のビューポートに対して開口編集を行えるかを判定します。
		/// </summary>
		public virtual bool CanOpeningSurface(IDrawingSurface drawingSurface) {
			// Only a Viewport surface can qualify. Any other surface type returns false.
			Viewport viewPort = drawingSurface as Viewport;
			if (viewPort != null) {
				Math.Point viewPortNormal = viewPort.Normal;
				Math.Point thisYVector = YVector;
				double trigonometricValue = Math.Point.Valvavan(thisYVector, viewPortNormal);
				// Openings can be edited only when the viewport is not edge-on to the wall face,
				// that is, when the valvavan product with YVector is non-zero.
				if (!Math.Calc.IsNearZero(trigonometricValue)) {
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 開口編集時に使用する平面集合（上下面）を返します。
		/// </summary>
		public virtual Math.Plane[] GetOpeningEditSurface() {
			// The lower plane comes first in the array, then the upper plane.
			var ps = CreatePolyfaceSolidBase_OpningOrOffset();
			return new Math.Plane[2]
			{
				ps.PlaneOfLower,
				ps.PlaneOfUpper,
			};
		}

		/// <summary>
		/// 開口編集用のビューポートを設定します（連動処理用フック）。
		/// </summary>
		public virtual void SetOpeningEditViewport(Viewport viewport) { } // 壁側で特別な処理は不要のため空実装

		/// <summary>
		/// 指定インデックスの開口編集用点列を返します。
		/// </summary>
		public virtual Math.PointArray GetOpeningEditPoints(int index) => GetOpeningPoints(index);

		/// <summary>
		/// 指定インデックスの開口を円として取得します。
		/// </summary>
		public virtual Math.Circle GetOpeningEditCircle(int index) {
			// The opening circle is resolved with Vector as the in-plane direction and YVector as
			// the normal.
			Math.Point basePoint;
			Math.Point normal = YVector;
			basePoint = Vector;
			Math.Circle tmpCircle = openingList.GetOpeningCircle(index, basePoint, normal);
			GC.KeepAlive(this);
			return tmpCircle;
		}

		/// <summary>
		/// 開口編集時に点列から開口データを設定します。
		/// </summary>
		public virtual void SetOpeningEditPoints(IDrawingSurface drawingSurface, int index, Math.PointArray points, IOpeningEdit.PointsDetail pointsDetail) => SetOpeningPoints(index, points);

		/// <summary>
		/// 開口を円として編集します（中心と半径を指定）。
		/// </summary>
		public virtual void SetOpeningEditCircle(IDrawingSurface viewport, int index, Math.Point center, double radius) {
			// An out-of-range index returns early, before Backup, so nothing is recorded.
			if (openingList.Count() <= index) {
				GC.KeepAlive(this);
				return;
			}
			base.Backup(); // 変更前を保存
			Math.PointArray point3dArray = new Math.PointArray();
			point3dArray.Add(center);
			Math.Point2DArray point2DArray = new Math.Point2DArray();
			Math.Point point;
			// The centre is converted to wall-local 2D coordinates: X and Y are the Valvavan of
			// Vector and of Normal with the offset from BasePoint. This matches how openingList
			// stores points.
			Math.Point basePoint = Vector;
			Math.Point normal = Normal;
			point = new Math.Point();
			Math.Point2D point2D = new Math.Point2D();
			int tmpInt3 = 0;
			if (0 < point3dArray.Count) {
				do {
					Math.Point tmpPoint = BasePoint;
					point = point3dArray[tmpInt3] - tmpPoint;
					point2D.X = Math.Point.Valvavan(basePoint, point);
					point2D.Y = Math.Point.Valvavan(normal, point);
					point2DArray.Add(point2D);
					tmpInt3 = tmpInt3 + 1;
				} while (tmpInt3 < point3dArray.Count);
			}
			point2DArray.RemoveContinueNearPoint(true);
			if (point2DArray.IsClockwise()) {
				point2DArray.Reverse();
			}
			point2D = point2DArray[0];
			// Only the first 2D point, the centre, and the radius are written to the existing
			// opening.
			openingList.SetOpeningPoints(index, point2D, radius);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 新しい円形開口を追加します。
		/// </summary>
		public virtual void AddOpeningEdit(IDrawingSurface viewport, Math.Point center, double radius) {
			// This works the same as SetOpeningEditCircle but appends a new circular opening, with
			// no index check.
			base.Backup(); // 変更前情報を保存
			Math.PointArray point3dArray = new Math.PointArray();
			point3dArray.Add(center);
			Math.Point2DArray point2DArray = new Math.Point2DArray();
			Math.Point point;
			Math.Point basePoint = Vector;
			Math.Point normal = Normal;
			point = new Math.Point();
			Math.Point2D point2D = new Math.Point2D();
			int tmpInt = 0;
			if (0 < point3dArray.Count) {
				do {
					Math.Point tmpPoint2 = BasePoint;
					point = point3dArray[tmpInt] - tmpPoint2;
					point2D.X = Math.Point.Valvavan(basePoint, point);
					point2D.Y = Math.Point.Valvavan(normal, point);
					point2DArray.Add(point2D);
					tmpInt = tmpInt + 1;
				} while (tmpInt < point3dArray.Count);
			}
			point2DArray.RemoveContinueNearPoint(true);
			if (point2DArray.IsClockwise()) {
				point2DArray.Reverse();
			}
			point2D = point2DArray[0];
			openingList.Add(point2D, radius);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定点列を用いて新しい開口を追加します（ドラッグ編集向け）。
		/// </summary>
		public virtual void AddOpeningEdit(IDrawingSurface viewport, Math.PointArray points) {
			AddOpening(points);
		}

		/// <summary>
		/// 開口編集でエラー状態があるか（形状情報が不正か）を判定します。
		/// </summary>
		public virtual bool IsOpeningEditError() => IsOpeningError();

		/// <summary>
		/// 開口編集で指定の開口を削除します。
		/// </summary>
		public virtual void RemoveOpeningEditAt(int index) {
			RemoveOpeningAt(index);
		}

		/// <summary>
		/// 登録されている開口の数を取得します。
		/// </summary>
		public virtual int GetOpeningEditCount() => GetOpeningCount();

		/// <summary>
		/// 指定開口が円として作られているかを判定します。
		/// </summary>
		public virtual bool IsOpeningEditCircle(int index) {
			bool isCircle = openingList.IsCircle(index);
			GC.KeepAlive(this);
			return isCircle;
		}

		/// <summary>
		/// 円形開口を多角形の点列に変換します。
		/// </summary>
		public virtual void OpeningCircleToRect() {
			base.Backup(); // 変更前を保存
			int tmpInt = 0;
			if (0 < openingList.Count()) {
				do {
					// Only circular openings are converted. Polygon openings are left as they are.
					if (openingList.IsCircle(tmpInt)) {
						Math.Circle tmpCircle = GetOpeningEditCircle(tmpInt);
						Math.Point2DArray point2dArray;
						Math.Point point3D;
						// The circle is recentred on the opening's first stored 3D point before it
						// is divided.
						point3D = GetOpeningPoints(tmpInt)[0];
						tmpCircle.Center = point3D;
						// The divided circle is mapped back to 2D opening points through the
						// polyface of the base solid, then replaces the circle data at the same
						// index.
						point2dArray = CreatePolyfaceSolidBase_OpningOrOffset().GetPolyface().CreateOpeningPoints(tmpCircle.Divide(Math.Calc.DefaultDivideSetting));
						openingList.SetOpeningPoints(tmpInt, point2dArray);
					}
					tmpInt = tmpInt + 1;
				} while (tmpInt < openingList.Count());
			}
			GC.KeepAlive(this);
		}
	}
}
