/*
 * Builds the drawing primitives for one clipped span of an H-section steel beam. The visible clip
 * line is shifted by half the beam depth and trimmed to the end cuts. One SteelOfHType body is
 * built over it. At each end that has a haunch and no cut, the method shortens that body and adds
 * CubeLean pieces for the widened flange, the sloped web and the optional level-haunch side
 * plates, plus broken lines. End 1 (the "lower" end, passed as true to ContainsCut and
 * ContainsHaunch) works with the clip line's E point. End 2 (the "top" end) mirrors it at S with
 * the beam axes reversed.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using Line = ValleLia.Math.Line;
using LineEntity = ValleLia.Primitives.Line;

namespace ValleLia.Entities.Architecture
{
	public partial class ABeam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList,
					IMeasure, IModifyOnAxis, IModifyAngle, IModifyTilt, IRoute, IRouteInfomation,
					IFrameRoute, IFrameArcRoute, IBaseFloorName, IBeamPenetrationAreaTarget,
					IBeamNumber, IBeamUnderDistance, IFireCompartmentArchitecture
	{
		/// <summary>
		/// Appends the body, then the end-1 pieces, then the end-2 pieces to prims, and returns
		/// true on every path. isShowBrokenFlag is passed to GetBrokenLine and also controls
		/// whether the broken lines are added at all.
		/// </summary>
		protected bool GetPrimitives_HType(PrimitiveList prims, ViewportClipBox.ClipLineResult clipLineResult, bool isShowBrokenFlag)
		{
			var baseHType = new SteelOfHType();

			var isLowerCut = false;
			var isTopCut = false;

			// The visible part of the beam for this viewport; it is shifted, merged with the base
			// line and trimmed before it sizes the body.
			var lineOfClip = clipLineResult.Line;

			// Filled by ContainsHaunch; a zero-length result means that end has no haunch to draw,
			// even when ContainsHaunch returns true.
			var bottomLineOfLowerHaunch = new Line();
			var bottomLineOfTopHaunch = new Line();

			var cutLineOfLower = new Line();
			var cutLineOfTop = new Line();

			// Each piece stays at its default unless its branch below builds it; the add section
			// at the end repeats the same conditions so only built pieces are added.
			var lowerFlangeCube = default(CubeLean);
			var lowerStraightCube = default(CubeLean);
			var lowerHaunchCube = default(CubeLean);
			var lowerCutCube = default(CubeLean);
			var lowerWebHaunchCube = default(CubeLean);
			var lowerLevelStraight1 = default(CubeLean);
			var lowerHaunch1 = default(CubeLean);
			var lowerLevelStraight2 = default(CubeLean);
			var lowerHaunch2 = default(CubeLean);

			var topFlangeCube = default(CubeLean);
			var topStraightCube = default(CubeLean);
			var topHaunchCube = default(CubeLean);
			var topCutCube = default(CubeLean);
			var topWebHaunchCube = default(CubeLean);
			var topLevelStraight1 = default(CubeLean);
			var topHaunch1 = default(CubeLean);
			var topLevelStraight2 = default(CubeLean);
			var topHaunch2 = default(CubeLean);

			var lowerBrokenLine1 = default(LineEntity);
			var lowerBrokenLine2 = default(LineEntity);

			var topBrokenLine1 = default(LineEntity);
			var topBrokenLine2 = default(LineEntity);

			// trueLineOfClip is the beam's own base line from GetClipBaseLine, as opposed to the
			// viewport-clipped line in lineOfClip.
			Line newLineOfClip, trueLineOfClip = GetClipBaseLine();

			// Both lines are moved by half the beam depth along Normal so they run through the
			// middle of the section; the haunch and cut tests and the body's BasePoint rely on
			// this shifted position.
			lineOfClip.S += Normal * BackOfBeam / 2;
			lineOfClip.E += Normal * BackOfBeam / 2;

			trueLineOfClip.S += Normal * BackOfBeam / 2;
			trueLineOfClip.E += Normal * BackOfBeam / 2;

			// ＨＡＵＮＣＨ判定処理
			isLowerCut = ContainsCut(true, lineOfClip, ref cutLineOfLower);
			isTopCut = ContainsCut(false, lineOfClip, ref cutLineOfTop);

			// The haunch tests use the shifted clip line; their results are read again when the
			// body is shortened and when pieces are added.
			var isLowerHaunch = ContainsHaunch(true, lineOfClip, ref bottomLineOfLowerHaunch);
			var isTopHaunch = ContainsHaunch(false, lineOfClip, ref bottomLineOfTopHaunch);

			// ベース線データ上書き
			newLineOfClip = trueLineOfClip;

			// 構造線座標修正
			if (!lineOfClip.IsCrossOverLine(bottomLineOfLowerHaunch))
			{
				// When the clip line does not reach the end-1 haunch line, E keeps the clipped end
				// instead of the base line's end; otherwise the base line's E is used so the
				// haunch sits at the true beam end.
				newLineOfClip.E = lineOfClip.E;
			}

			if (!lineOfClip.IsCrossOverLine(bottomLineOfTopHaunch))
			{
				// Same rule at S for the end-2 haunch line.
				newLineOfClip.S = lineOfClip.S;
			}

			lineOfClip = newLineOfClip;

			// BOX計算中は、カットによる構造線の補正を行わない。
			if (clipLineResult.IsNotChangeSE() == false)
			{
				// End 1 always takes the cut line's E; S moves to the cut line's S only when the
				// clip start is not more than 0.001 behind it along the cut direction, as measured
				// by ComponentsOfVector.
				if (isLowerCut)
				{
					lineOfClip.E = cutLineOfLower.E;

					var v_SToCut = lineOfClip.S - cutLineOfLower.S;

					if (cutLineOfLower.Vector.ComponentsOfVector(v_SToCut) >= -0.001)
					{
						lineOfClip.S = cutLineOfLower.S;
					}
				}

				if (isTopCut)
				{
					// End 2 mirrors this: S always comes from the cut line, and E is replaced only
					// when it is not more than 0.001 past the cut end, measured along the reversed
					// cut direction.
					lineOfClip.S = cutLineOfTop.S;

					var v_ECut = -cutLineOfTop.Vector;
					var v_CutToE = lineOfClip.E - cutLineOfTop.E;

					if (v_ECut.ComponentsOfVector(v_CutToE) >= -0.001)
					{
						lineOfClip.E = cutLineOfTop.E;
					}
				}
			}

			////// HＢＥＡＭ基礎図形生成
			baseHType.PenColor = PenColor;
			baseHType.PenPattern = PenPattern;
			baseHType.PenWidth = PenWidth;

			baseHType.HatchStyle = HatchStyle;
			baseHType.HatchPitch = HatchPitch;
			baseHType.HatchWidth = HatchWidth;

			((Primitive)baseHType).Paint = Paint;
			baseHType.CGColor = CGColor;
			// The body is centred on the trimmed line; the haunch branches below move this point
			// as they shorten Depth.
			baseHType.BasePoint = lineOfClip.Middle;

			baseHType.HeightA = BackOfBeam;
			baseHType.HeightB = BreadthOfBeam;
			baseHType.ThicknessA = FlangeThickness;
			baseHType.ThicknessB = WebThickness;

			baseHType.Depth = lineOfClip.Length();
			// The body's Vector is the beam's YVector and its Normal is the beam's Vector, so the
			// body's depth runs along the beam axis.
			baseHType.Vector = YVector;
			baseHType.Normal = Vector;

			baseHType.HaveBrokenLine = HaveBrokenLine;

			if (isLowerCut)
			{
				// The sign of the normalised CutAngle1 picks the cut face and the stored angle is
				// its absolute value; for example, -30 gives FaceVectorMC with 30. End 2 uses the
				// opposite sign mapping.
				var normalModValue = Angle.ReviseHalf(CutAngle1);

				if (normalModValue >= 0)
				{
					baseHType.CutTypeOfLower = SteelOfHType.CutTypeFlag.FaceVectorC;
					baseHType.CutAngleOfLower = normalModValue;
				}
				else
				{
					baseHType.CutTypeOfLower = SteelOfHType.CutTypeFlag.FaceVectorMC;
					baseHType.CutAngleOfLower = -normalModValue;
				}
			}
			else if (isLowerHaunch && (bottomLineOfLowerHaunch.Length() > 0))
			{
				// Only reached when end 1 has no cut and a haunch line of nonzero length; the
				// haunch pieces replace the matching length of the plain body.
				Line trueNewLineOfClip = lineOfClip;

				// 通たる構造線が、ハンチラインより短ければ、ハンチラインで構造線を分割
				var v_SToHaunch = lineOfClip.S - bottomLineOfLowerHaunch.S;

				// If S lies more than 0.001 behind the haunch line's start, it is moved up to that
				// start, so the segment spans at most the haunch line.
				if (bottomLineOfLowerHaunch.Vector.ComponentsOfVector(v_SToHaunch) < -0.001)
				{
					trueNewLineOfClip.S = bottomLineOfLowerHaunch.S;
				}

				// The breadth of the end-1 stiffening plate is Breadth1 for a level haunch and the
				// beam's own breadth for any other style.
				var _lineWidth1 = trueNewLineOfClip.Length();

				var _haunchBreath1 = default(double);

				if (HaunchStyle1 == HaunchStyle.LevelHaunch)
				{
					_haunchBreath1 = Breadth1;
				}
				else
				{
					_haunchBreath1 = BreadthOfBeam;
				}

				// ハンチ分の中心は、_lineWidth1 / 2 引いた値
				baseHType.BasePoint -= trueNewLineOfClip.Vector * _lineWidth1 / 2;

				var _depth1 = 0d;

				// For a 1000-long line with a 300-long haunch segment, Depth drops to 700 and
				// BasePoint moves 150 back toward S, so the body now covers the first 700 and
				// stops where the haunch begins.
				_depth1 = baseHType.Depth -= _lineWidth1;

				// If the haunch segment takes the whole depth, the centre is moved further back by
				// the part of the haunch line beyond the segment.
				if (_depth1 <= 0)
				{
					var _r1 = trueNewLineOfClip.Vector * (bottomLineOfLowerHaunch.Length() - _lineWidth1);
					baseHType.BasePoint -= _r1;
				}

				// ハンチ部分は、汎用ＨＢＥＡＭ実体の要素を図形生成処理を行い、取得する
				var edgesHBeam = baseHType.Edges;

				// 破断線作成
				var e2LPoint1 = edgesHBeam[10];
				// The two broken lines run from body edge points 10 and 3 back along Vector by
				// HaunchLength1; the edge indices must stay in step with SteelOfHType.Edges.
				var e2LPoint2 = Vector * HaunchLength1;
				var e2LPoint3 = edgesHBeam[10] - e2LPoint2;

				lowerBrokenLine1 = GetBrokenLine(e2LPoint3, e2LPoint1, 2, isShowBrokenFlag);

				var e2TPoint1 = edgesHBeam[3];
				var e2TPoint2 = Vector * HaunchLength1;
				var e2TPoint3 = edgesHBeam[3] - e2TPoint2;

				lowerBrokenLine2 = GetBrokenLine(e2TPoint3, e2TPoint1, 2, isShowBrokenFlag);

				// 半分の高さ（厚さ）を減じる
				var centerOfBeam = Normal * FlangeThickness / 2;

				// Both ends of the flange piece are dropped by half a flange thickness, so the
				// piece is centred on the flange plate rather than on its outer face.
				var prsv_PointBeamNormal = lineOfClip.E - centerOfBeam;

				var center_PointBeamNormal = trueNewLineOfClip.S - Normal * FlangeThickness / 2;

				// A full-breadth flange piece spans HaunchLength1 from the clip end to the segment
				// start; its upper face is hidden.
				lowerFlangeCube = GetHaunchCubeLean(prsv_PointBeamNormal, BreadthOfBeam, FlangeThickness, Vector, YVector,
													center_PointBeamNormal, BreadthOfBeam, FlangeThickness, HaunchLength1);
				lowerFlangeCube.HideShapeOfUpper = true;

				// The straight plate starts at the haunch depth Back1WithOffsetOfBack below the
				// flange, is offset sideways by OffsetOfBreadth1, and runs HaunchStraightLength1
				// along the body's Normal.
				var prsv_PointInside = prsv_PointBeamNormal - Normal * (Back1WithOffsetOfBack - FlangeThickness) + YVector * OffsetOfBreadth1;
				var prsv_PointTNormal = prsv_PointInside + baseHType.Normal * HaunchStraightLength1;

				lowerStraightCube = GetHaunchCubeLean(prsv_PointInside, _haunchBreath1, FlangeThickness, Vector, YVector,
													prsv_PointTNormal, _haunchBreath1, FlangeThickness, HaunchStraightLength1);

				var prsv_PointLNormal = trueNewLineOfClip.S - Normal * (BackOfBeam - FlangeThickness * 0.5);

				// The sloped flange starts where the straight plate ends and runs to the beam's
				// lower flange level at the segment start, over the rest of HaunchLength1. Its
				// lower face is hidden when a straight plate is attached.
				lowerHaunchCube = GetHaunchCubeLean(lowerStraightCube.ShapeOfUpper.Center, _haunchBreath1, FlangeThickness, Vector, YVector,
													prsv_PointLNormal, BreadthOfBeam, FlangeThickness, HaunchLength1 - HaunchStraightLength1);
				lowerHaunchCube.HideShapeOfUpper = true;

				if (HaunchStraightLength1 > 0)
				{
					lowerHaunchCube.HideShapeOfLower = true;
				}

				// The centre of edge points 3, 4, 9 and 10 gives the web position at the body's
				// end; the web piece between the flanges runs HaunchLength1 back from it.
				var cornerCenter = (edgesHBeam[3] + edgesHBeam[4] + edgesHBeam[9] + edgesHBeam[10]) / 4;
				var cornerHVector = baseHType.Normal * HaunchLength1;
				var cornerV = cornerCenter - cornerHVector;

				// 下部HType型展開
				lowerCutCube = GetHaunchCubeLean(cornerV, WebThickness, BackOfBeam - FlangeThickness * 2, Vector, YVector, cornerCenter, WebThickness, BackOfBeam - FlangeThickness * 2, HaunchLength1);
				lowerCutCube.HideShapeOfUpper = true;

				// The front face is hidden only when the haunch is deeper than the beam (Back1 >
				// BackOfBeam). The back face is always hidden, where the web meets the body.
				if (Back1 - BackOfBeam > 0)
				{
					lowerCutCube.HideShapeOfFront = true;
				}

				lowerCutCube.HideShapeOfBack = true;
				((Primitive)lowerCutCube).HL_NoneCrossLineMeshInEntity = true;

				// The web's sloped infill runs from the middle of the straight plate, with the
				// breadth offset removed, to a point halfway between the body edge and the bottom
				// of the web piece. Its extent is Back1 - BackOfBeam.
				var offsetOfWeb = baseHType.Vector * OffsetOfBreadth1;
				var upperOfStraight = prsv_PointTNormal + Normal * FlangeThickness / 2;
				var webHaunchStart = (prsv_PointInside + Normal * FlangeThickness / 2 + upperOfStraight) / 2 - offsetOfWeb;
				var webCutBottom = cornerV - Normal * lowerCutCube.ShapeOfLower.Height / 2;
				var webHaunchEnd = ((edgesHBeam[4] + edgesHBeam[9]) / 2 + webCutBottom) / 2;

				lowerWebHaunchCube = GetHaunchCubeLean(webHaunchStart, HaunchStraightLength1, WebThickness, baseHType.YVector, baseHType.Normal,
														webHaunchEnd, HaunchLength1, WebThickness, Back1 - BackOfBeam);
				lowerWebHaunchCube.HideShapeOfUpper = true;
				((Primitive)lowerWebHaunchCube).HL_NoneCrossLineMeshInEntity = true;

				// ハンチ近接箇所展開
				if (HaunchStyle1 == HaunchStyle.LevelHaunch)
				{
					if (Breadth1 > BreadthOfBeam)
					{
						if ((HaunchStraightLength1 > 0) || (LevelHaunchLength1 > 0))
						{
							// Side plates are built only for a level haunch wider than the beam.
							// For Breadth1 400, BreadthOfBeam 300 and offset 20, each side gains
							// 50. Side 1 then spans 150 to 220 (width 70, centre 185) and side 2
							// spans -180 to -150 (width 30, centre -165).
							_haunchBreath1 = (Breadth1 - BreadthOfBeam) / 2;

							if ((OffsetOfBreadth1 + _haunchBreath1) > 0.000)
							{
								prsv_PointInside = prsv_PointBeamNormal + YVector *
										(OffsetOfBreadth1 * 1 / 2 + (BreadthOfBeam * 1 / 2 + ((Breadth1 - BreadthOfBeam) / 4)));

								// baseH面実体　- HaunchStraightLength1 分 を垂直方向に加算
								prsv_PointTNormal = prsv_PointInside + baseHType.Normal * HaunchStraightLength1;

								// Side 1 lies on +YVector; its width is the offset plus half the
								// extra breadth, and it is built only when that width is positive.
								lowerLevelStraight1 = GetHaunchCubeLean(prsv_PointInside, OffsetOfBreadth1 + ((Breadth1 - BreadthOfBeam) / 2), FlangeThickness, Vector, YVector,
																prsv_PointTNormal, OffsetOfBreadth1 + (Breadth1 - BreadthOfBeam) / 2, FlangeThickness, HaunchStraightLength1);

								if (HaunchStraightLength1 > 0)
								{
									lowerLevelStraight1.HideShapeOfUpper = true;
									lowerLevelStraight1.HideShapeOfLeft = true;
									((Primitive)lowerLevelStraight1).HL_NoneCrossLineMeshInEntity = true;
								}

								// The taper rises over the part of LevelHaunchLength1 not used by
								// the straight plate.
								var levelHaunchRise = LevelHaunchLength1 - HaunchStraightLength1;

								// The taper ends at width 0 on the inner edge of the side plate,
								// so it narrows back to the beam flange edge.
								var prlv_PointTMax = prsv_PointTNormal - YVector * (lowerLevelStraight1.ShapeOfLower.Width / 2) + baseHType.Normal * levelHaunchRise;

								lowerHaunch1 = GetHaunchCubeLean(prsv_PointTNormal, OffsetOfBreadth1 + (Breadth1 - BreadthOfBeam) / 2, FlangeThickness, Vector,
																	YVector, prlv_PointTMax, 0, FlangeThickness, levelHaunchRise);

								if (HaunchStraightLength1 > 0)
								{
									lowerHaunch1.HideShapeOfLower = true;
									lowerHaunch1.HideShapeOfLeft = true;
									((Primitive)lowerHaunch1).HL_NoneCrossLineMeshInEntity = true;
								}
							}

							_haunchBreath1 = (Breadth1 - BreadthOfBeam) / 2;

							// Side 2 on -YVector gets half the extra breadth minus the offset and
							// is skipped when that is zero or less, for example when the offset
							// takes up the whole widening.
							if (_haunchBreath1 - OffsetOfBreadth1 > 0.000)
							{
								prsv_PointInside = prsv_PointBeamNormal - YVector *
															(BreadthOfBeam * 1 / 2 + ((Breadth1 - BreadthOfBeam) / 4) - OffsetOfBreadth1 * 1 / 2);

								// baseH面実体　- HaunchStraightLength1 分 を垂直方向に加算
								prsv_PointTNormal = prsv_PointInside + baseHType.Normal * HaunchStraightLength1;

								lowerLevelStraight2 = GetHaunchCubeLean(prsv_PointInside, (Breadth1 - BreadthOfBeam) / 2 - OffsetOfBreadth1, FlangeThickness, Vector, YVector,
																prsv_PointTNormal, (Breadth1 - BreadthOfBeam) / 2 - OffsetOfBreadth1, FlangeThickness, HaunchStraightLength1);

								if (HaunchStraightLength1 > 0)
								{
									lowerLevelStraight2.HideShapeOfUpper = true;
									lowerLevelStraight2.HideShapeOfRight = true;
									((Primitive)lowerLevelStraight2).HL_NoneCrossLineMeshInEntity = true;
								}

								var levelHaunchRise = LevelHaunchLength1 - HaunchStraightLength1;

								// As on side 1, the taper closes to zero on the inner edge, here
								// on the +YVector side of the side-2 plate.
								var prlv_PointTMax = prsv_PointTNormal + YVector * (lowerLevelStraight2.ShapeOfLower.Width / 2) + baseHType.Normal * levelHaunchRise;

								lowerHaunch2 = GetHaunchCubeLean(prsv_PointTNormal, (Breadth1 - BreadthOfBeam) / 2 - OffsetOfBreadth1, FlangeThickness, Vector,
																	YVector, prlv_PointTMax, 0, FlangeThickness, levelHaunchRise);

								if (HaunchStraightLength1 > 0)
								{
									lowerHaunch2.HideShapeOfLower = true;
									lowerHaunch2.HideShapeOfRight = true;
									((Primitive)lowerHaunch2).HL_NoneCrossLineMeshInEntity = true;
								}
							}

						}
					}
				}
			}

			////////// カット部...ここから

			if (isTopCut)
			{
				// プロパティの「カット角度」パラメータの取得
				var normalModValue = Angle.ReviseHalf(CutAngle2);

				// Positive or zero angles map to FaceVectorMC here, the reverse of end 1, because
				// end 2 faces the other way along the beam.
				if (normalModValue >= 0)
				{
					baseHType.CutTypeOfUpper = SteelOfHType.CutTypeFlag.FaceVectorMC;
					baseHType.CutAngleOfUpper = normalModValue;
				}
				else
				{
					baseHType.CutTypeOfUpper = SteelOfHType.CutTypeFlag.FaceVectorC;
					baseHType.CutAngleOfUpper = -normalModValue;
				}
			}
			else if (isTopHaunch && (bottomLineOfTopHaunch.Length() > 0))
			{
				// End 2 mirrors end 1: the segment's E is pulled back to the haunch line's end
				// when it lies more than 0.001 beyond it, measured against the reversed haunch
				// direction.
				Line trueNewLineOfClip = lineOfClip;

				// 通たる構造線が、ハンチラインより短ければ、ハンチラインで構造線を分割
				var v_EToHaunch = lineOfClip.E - bottomLineOfTopHaunch.E;

				if (-bottomLineOfTopHaunch.Vector.ComponentsOfVector(v_EToHaunch) < -0.001)
				{
					trueNewLineOfClip.E = bottomLineOfTopHaunch.E;
				}

				var _lineWidth2 = trueNewLineOfClip.Length();

				var _haunchBreath2 = default(double);

				if (HaunchStyle2 == HaunchStyle.LevelHaunch)
				{
					_haunchBreath2 = Breadth2;
				}
				else
				{
					_haunchBreath2 = BreadthOfBeam;
				}

				// ハンチ分の中心は、_lineWidth2 / 2 加えた値
				baseHType.BasePoint += trueNewLineOfClip.Vector * _lineWidth2 / 2;

				var _depth2 = 0d;

				// Here BasePoint moves forward by half the segment, so the body loses that length
				// at the S end; if Depth falls to zero or below, the centre moves further forward.
				_depth2 = baseHType.Depth -= _lineWidth2;

				if (_depth2 <= 0)
				{
					var _r2 = trueNewLineOfClip.Vector * (bottomLineOfTopHaunch.Length() - _lineWidth2);
					baseHType.BasePoint += _r2;
				}

				// ハンチ部分は、汎用ＨＢＥＡＭ実体の要素を図形生成処理を行い、取得する
				var edgesHBeam = baseHType.Edges;

				// 破断線作成
				var e2BPoint2 = Vector * HaunchLength2;
				// Broken lines for end 2 start at edge points 22 and 15 and extend forward along
				// Vector by HaunchLength2.
				var e2BPoint3 = edgesHBeam[22] + e2BPoint2;
				var e2BPoint1 = edgesHBeam[22];

				topBrokenLine1 = GetBrokenLine(e2BPoint1, e2BPoint3, 2, isShowBrokenFlag);

				var e2TPoint2 = Vector * HaunchLength2;
				var e2TPoint3 = edgesHBeam[15] + e2TPoint2;
				var e2TPoint1 = edgesHBeam[15];

				topBrokenLine2 = GetBrokenLine(e2TPoint1, e2TPoint3, 2, isShowBrokenFlag);

				// 半分の高さ（厚さ）を減じる
				var centerOfLow = Normal * FlangeThickness / 2;

				var prsv_PointBeamNormal = lineOfClip.S - centerOfLow;

				var center_PointBeamNormal = trueNewLineOfClip.E - Normal * FlangeThickness / 2;

				// End-2 pieces pass -Vector and -YVector, so their local axes are reversed; Left
				// and Right hide flags below are swapped compared with end 1 for the same reason.
				topFlangeCube = GetHaunchCubeLean(prsv_PointBeamNormal, BreadthOfBeam, FlangeThickness, -Vector, -YVector,
												center_PointBeamNormal, BreadthOfBeam, FlangeThickness, HaunchLength2);
				topFlangeCube.HideShapeOfUpper = true;

				// The straight plate here is placed using Back2 and runs against the body's
				// Normal.
				var prsv_PointInside = prsv_PointBeamNormal - Normal * (Back2 - FlangeThickness) + YVector * OffsetOfBreadth2;
				var prsv_PointTNormal = prsv_PointInside - baseHType.Normal * HaunchStraightLength2;

				topStraightCube = GetHaunchCubeLean(prsv_PointInside, _haunchBreath2, FlangeThickness, -Vector, -YVector,
													prsv_PointTNormal, _haunchBreath2, FlangeThickness, HaunchStraightLength2);

				var prsv_PointLNormal = trueNewLineOfClip.E - Normal * (BackOfBeam - FlangeThickness * 0.5);

				topHaunchCube = GetHaunchCubeLean(topStraightCube.ShapeOfUpper.Center, _haunchBreath2, FlangeThickness, -Vector, -YVector,
												prsv_PointLNormal, BreadthOfBeam, FlangeThickness, HaunchLength2 - HaunchStraightLength2);
				topHaunchCube.HideShapeOfUpper = true;

				if (HaunchStraightLength2 > 0)
				{
					topHaunchCube.HideShapeOfLower = true;
				}

				var cornerCenter = (edgesHBeam[15] + edgesHBeam[16] + edgesHBeam[21] + edgesHBeam[22]) / 4;

				var cornerHVector = baseHType.Normal * HaunchLength2;

				// The web piece for end 2 starts HaunchLength2 forward of the centre of edge
				// points 15, 16, 21 and 22.
				var cornerV = cornerCenter + cornerHVector;

				topCutCube = GetHaunchCubeLean(cornerV, WebThickness, BackOfBeam - FlangeThickness * 2, -Vector, -YVector, cornerCenter, WebThickness, BackOfBeam - FlangeThickness * 2, HaunchLength2);
				topCutCube.HideShapeOfUpper = true;

				if (Back2 - BackOfBeam > 0)
				{
					topCutCube.HideShapeOfFront = true;
				}

				topCutCube.HideShapeOfBack = true;
				((Primitive)topCutCube).HL_NoneCrossLineMeshInEntity = true;

				var offsetOfWeb = baseHType.Vector * OffsetOfBreadth2;
				var upperOfStraight = prsv_PointTNormal + Normal * FlangeThickness / 2;
				var webHaunchStart = (prsv_PointInside + Normal * FlangeThickness / 2 + upperOfStraight) / 2 - offsetOfWeb;
				var webCutBottom = cornerV - Normal * topCutCube.ShapeOfLower.Height / 2;
				var webHaunchEnd = ((edgesHBeam[16] + edgesHBeam[21]) / 2 + webCutBottom) / 2;

				// The end-2 web infill uses -baseHType.Normal and extends Back2 - BackOfBeam.
				topWebHaunchCube = GetHaunchCubeLean(webHaunchStart, HaunchStraightLength2, WebThickness, baseHType.YVector, -baseHType.Normal,
													webHaunchEnd, HaunchLength2, WebThickness, Back2 - BackOfBeam);
				topWebHaunchCube.HideShapeOfUpper = true;
				((Primitive)topWebHaunchCube).HL_NoneCrossLineMeshInEntity = true;

				if (HaunchStyle2 == HaunchStyle.LevelHaunch)
				{
					if (Breadth2 > BreadthOfBeam)
					{
						if ((HaunchStraightLength2 > 0) || (LevelHaunchLength2 > 0))
						{
							// Same side-plate widths and tests as end 1, using Breadth2 and
							// OffsetOfBreadth2.
							_haunchBreath2 = (Breadth2 - BreadthOfBeam) / 2;

							if ((OffsetOfBreadth2 + _haunchBreath2) > 0.000)
							{
								prsv_PointInside = prsv_PointBeamNormal + YVector *
										(OffsetOfBreadth2 * 1 / 2 + (BreadthOfBeam * 1 / 2 + ((Breadth2 - BreadthOfBeam) / 4)));

								// baseH面実体　-　HaunchStraightLength2 分 を垂直方向に減算
								prsv_PointTNormal = prsv_PointInside - baseHType.Normal * HaunchStraightLength2;

								topLevelStraight1 = GetHaunchCubeLean(prsv_PointInside, OffsetOfBreadth2 + ((Breadth2 - BreadthOfBeam) / 2), FlangeThickness, -Vector, -YVector,
																prsv_PointTNormal, OffsetOfBreadth2 + (Breadth2 - BreadthOfBeam) / 2, FlangeThickness, HaunchStraightLength2);

								if (HaunchStraightLength2 > 0)
								{
									topLevelStraight1.HideShapeOfUpper = true;
									topLevelStraight1.HideShapeOfRight = true;
									((Primitive)topLevelStraight1).HL_NoneCrossLineMeshInEntity = true;
								}

								var levelHaunchRise = LevelHaunchLength2 - HaunchStraightLength2;

								// The end-2 taper rises against the body's Normal and closes to
								// zero at the inner edge of side plate 1.
								var prlv_PointTMax = prsv_PointTNormal - YVector * (topLevelStraight1.ShapeOfLower.Width / 2) - baseHType.Normal * levelHaunchRise;

								topHaunch1 = GetHaunchCubeLean(prsv_PointTNormal,
																	OffsetOfBreadth2 + ((Breadth2 - BreadthOfBeam) / 2), FlangeThickness, -Vector, -YVector,
																prlv_PointTMax, 0, FlangeThickness, levelHaunchRise);

								if (HaunchStraightLength2 > 0)
								{
									topHaunch1.HideShapeOfLower = true;
									topHaunch1.HideShapeOfRight = true;
									((Primitive)topHaunch1).HL_NoneCrossLineMeshInEntity = true;
								}
							}

							_haunchBreath2 = (Breadth2 - BreadthOfBeam) / 2;

							if (_haunchBreath2 - OffsetOfBreadth2 > 0.000)
							{
								prsv_PointInside = prsv_PointBeamNormal - YVector *
															(BreadthOfBeam * 1 / 2 + ((Breadth2 - BreadthOfBeam) / 4) - OffsetOfBreadth2 * 1 / 2);

								// baseH面実体　-　HaunchStraightLength2 分 を垂直方向に減算
								prsv_PointTNormal = prsv_PointInside - baseHType.Normal * HaunchStraightLength2;

								topLevelStraight2 = GetHaunchCubeLean(prsv_PointInside, (Breadth2 - BreadthOfBeam) / 2 - OffsetOfBreadth2, FlangeThickness, -Vector, -YVector,
																prsv_PointTNormal, (Breadth2 - BreadthOfBeam) / 2 - OffsetOfBreadth2, FlangeThickness, HaunchStraightLength2);

								if (HaunchStraightLength2 > 0)
								{
									topLevelStraight2.HideShapeOfUpper = true;
									topLevelStraight2.HideShapeOfLeft = true;
									((Primitive)topLevelStraight2).HL_NoneCrossLineMeshInEntity = true;
								}

								var levelHaunchRise = LevelHaunchLength2 - HaunchStraightLength2;

								// The side-2 taper closes toward +YVector and rises against the
								// body's Normal.
								var prlv_PointTMax = prsv_PointTNormal + YVector * (topLevelStraight2.ShapeOfLower.Width / 2) - baseHType.Normal * levelHaunchRise;

								topHaunch2 = GetHaunchCubeLean(prsv_PointTNormal,
																	(Breadth2 - BreadthOfBeam) / 2 - OffsetOfBreadth2, FlangeThickness, -Vector, -YVector,
																prlv_PointTMax, 0, FlangeThickness, levelHaunchRise);

								if (HaunchStraightLength2 > 0)
								{
									topHaunch2.HideShapeOfLower = true;
									topHaunch2.HideShapeOfLeft = true;
									((Primitive)topHaunch2).HL_NoneCrossLineMeshInEntity = true;
								}
							}
						}
					}
				}
			}

			////////// カット部...ここまで

			prims.Add(baseHType);

			// The conditions here repeat the ones that built the end-1 pieces; the guard for the
			// two broken lines also needs HaveBrokenLine.
			if (isLowerHaunch == true && !isLowerCut && (bottomLineOfLowerHaunch.Length() > 0))
			{
				if (isShowBrokenFlag)
				{
					if (HaveBrokenLine == true)
					{
						prims.Add(lowerBrokenLine1);
						prims.Add(lowerBrokenLine2);
					}
				}

				prims.Add(lowerFlangeCube);
				prims.Add(lowerStraightCube);
				prims.Add(lowerHaunchCube);
				prims.Add(lowerCutCube);
				prims.Add(lowerWebHaunchCube);

				/// Level＋ハンチ材料
				if (HaunchStyle1 == HaunchStyle.LevelHaunch)
				{
					// These tests must match the side-plate tests above exactly; otherwise a piece
					// left at its default would be added.
					if (Breadth1 > BreadthOfBeam)
					{
						if ((HaunchStraightLength1 > 0) || (LevelHaunchLength1 > 0))
						{
							var _levelBreath1 = (Breadth1 - BreadthOfBeam) / 2;

							if ((OffsetOfBreadth1 + _levelBreath1) > 0.000)
							{
								prims.Add(lowerLevelStraight1);
								prims.Add(lowerHaunch1);
							}

							_levelBreath1 = (Breadth1 - BreadthOfBeam) / 2;

							if (_levelBreath1 - OffsetOfBreadth1 > 0.000)
							{
								prims.Add(lowerLevelStraight2);
								prims.Add(lowerHaunch2);
							}

						}
					}
				}

			}

			// 先端ハンチ処理
			if (isTopHaunch == true && !isTopCut && (bottomLineOfTopHaunch.Length() > 0))
			{
				// End-2 pieces are added only when end 2 has a haunch of nonzero length and no
				// cut, as when they were built.
				if (isShowBrokenFlag)
				{
					if (HaveBrokenLine == true)
					{
						prims.Add(topBrokenLine1);
						prims.Add(topBrokenLine2);
					}
				}

				prims.Add(topFlangeCube);
				prims.Add(topStraightCube);
				prims.Add(topHaunchCube);
				prims.Add(topCutCube);
				prims.Add(topWebHaunchCube);

				/// Level＋ハンチ材料
				if (HaunchStyle2 == HaunchStyle.LevelHaunch)
				{
					if (Breadth2 > BreadthOfBeam)
					{
						if ((HaunchStraightLength2 > 0) || (LevelHaunchLength2 > 0))
						{
							var _levelBreath2 = (Breadth2 - BreadthOfBeam) / 2;

							if ((OffsetOfBreadth2 + _levelBreath2) > 0.000)
							{
								prims.Add(topLevelStraight1);
								prims.Add(topHaunch1);
							}

							_levelBreath2 = (Breadth2 - BreadthOfBeam) / 2;

							if (_levelBreath2 - OffsetOfBreadth2 > 0.000)
							{
								prims.Add(topLevelStraight2);
								prims.Add(topHaunch2);
							}
						}
					}
				}
			}
			// Every path ends here, so the result never reports a failure.
			return true;
		}

	}
}
