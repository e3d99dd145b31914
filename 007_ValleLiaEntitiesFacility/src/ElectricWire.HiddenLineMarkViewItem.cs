/*
 * Builds the hidden-line mark items for an electric wire, either where its drawn path crosses the
 * edges of a hidden-line rectangle or where it crosses another wire. Every builder first moves its
 * geometry into view space through the drawing surface's transform matrix when a surface is given,
 * then finds crossing parameters, merges crossings that lie too close together, and turns each one
 * kept into an item. The single-item Create decides, from construction-division order, bend mode
 * and direction, which of the two crossing wires gets a visible mark and how long it is. The
 * wire-to-wire overloads call that method once per crossing, sort the items and renumber
 * markIndexOfLine from zero. Ids are shared through a ref counter that grows away from zero.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Arc = ValleLia.Math.Arc;
using Bezier = ValleLia.Math.Bezier;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility {
	public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation {
		private partial class HiddenLineMarkViewItem {

			/// <summary>
			/// Marks where the wire's path crosses the edges of hiddenLineRange, plus one mark at
			/// the path start when the start lies at the range's Begin or Left side. Curved wires
			/// with at least three link points are cut per Bezier; otherwise each straight segment
			/// and its optional bend curve are tested. The id counter moves forward once for each
			/// item created.
			/// </summary>
			public static List<HiddenLineMarkViewItem> Create(IDrawingSurface drawingSurface, ref short id, ElectricWire sourceEntity, Rectangle hiddenLineRange, ElectricWireMark.Type markType) {
				uint viewportID = 0;
				double bendRadius = sourceEntity.BendRadius;
				if (drawingSurface != null) {
					viewportID = drawingSurface.ViewportID;
					// The bend radius is scaled down here because GetLineAndBend below is called
					// with an identity matrix and scale 1.0, and its output is transformed into
					// view space afterwards.
					bendRadius /= drawingSurface.TransformScale;

					// The range goes into view space so that the crossing tests compare it with
					// curves and lines that have been transformed the same way.
					hiddenLineRange *= drawingSurface.TransformMatrix;
				}

				var lineEnd = sourceEntity.GetEndGapVector(drawingSurface);
				var lineStart = sourceEntity.GetStartGapVector(drawingSurface);

				// The gap vectors trim the wire ends before the link points are built; the points
				// stay in entity space until each piece is transformed.
				var linePoints = sourceEntity.GetLinkPoints(drawingSurface, lineStart, lineEnd);
				var result = new List<HiddenLineMarkViewItem>();

				if (linePoints.Count > 1) {
					var point = linePoints[0];
					// The second link point is used only to get the start direction: the tangent
					// becomes the unit vector from point toward it, and the mark's vector is that
					// direction turned perpendicular.
					var tangent = linePoints[1];
					if (drawingSurface != null) {
						point *= drawingSurface.TransformMatrix;
						tangent *= drawingSurface.TransformMatrix;
					}

					var sr = hiddenLineRange.SpatialXY(point);
					if ((sr & SpatialResult.Begin) != 0 || (sr & SpatialResult.Left) != 0) {
						var vector = (tangent - point).UnitVectorXY().Vertical();

						var resultItem = new HiddenLineMarkViewItem() {
							id = id,
							viewportID = viewportID,
							point = point,
							tangent = (tangent - point).UnitVectorXY(),
							vector = vector,
							lineNo = 0,
							markIndexOfLine = 0,
							positionOfLine = 0.0,
							markType = markType,
						};
						result.Add(resultItem);
						// Positive ids count up and zero or negative ids count down, so 5 becomes
						// 6, -3 becomes -4 and 0 becomes -1.
						id = (short)(id > 0 ? id + 1 : id - 1);
					}
				}

				// The curve path needs at least three link points; a straight wire, or a curved
				// one with only two points, takes the segment-by-segment branch.
				if (sourceEntity.IsCurve && linePoints.Count >= 3) {
					var beziers = sourceEntity.GetBeziers(linePoints);

					// ベジェ曲線ごと
					int i = 0;
					if (i < beziers.Count) {
						do {
							var bezier = beziers[i];
							if (drawingSurface != null) {
								bezier *= drawingSurface.TransformMatrix;
							}

							// 領域線分ごと
							var positionOfLines = new List<double>();
							var vectors = new Dictionary<double, Point>();
							int j = 0;
							do {
								// Edges 0 to 3 are the four sides of the rectangle; every side is
								// tested, so a curve that enters and leaves gives two crossings.
								var rangeLine = hiddenLineRange.EdgeLine(j);
								var results = bezier.GetCrossPointProjectInterpolaterXY(rangeLine.S, rangeLine.E);
								foreach (var positionOfBezier in results) {
									var positionOfRange = bezier.Lerp(positionOfBezier);
									// The projection can hit the side's extended line, so only
									// points on the finite edge count, and grazing crossings whose
									// tangent runs parallel to the edge are dropped.
									if (rangeLine.IsOnLineXY(positionOfRange)) {
										// ベジェが線分と平行でなく交差している
										var bezierLineParallel = Point.IsParallelXY(bezier.Tangent(positionOfBezier), rangeLine.Vector);
										if (bezierLineParallel == false) {
											positionOfLines.Add(positionOfBezier);
											// The edge direction is stored by curve parameter so
											// that the mark can later lie along the edge it
											// crosses.
											vectors[positionOfBezier] = rangeLine.Vector;
										}
									}
								}
								++j;
							}
							while (j < 4);

							// 複数交点があるとき近接するものはどちらかを採用
							j = 0;
							// For each crossing the later list entries are scanned; if one is
							// near, the earlier entry is removed and both indices step back so the
							// same slot is checked again. For parameters [0.2, 0.2001, 0.7] with
							// the first two near each other, the result is [0.2001, 0.7].
							if (j < positionOfLines.Count) {
								int n = 1;
								do {
									var positionOfRange = bezier.Lerp(positionOfLines[j]);
									int m = n;
									if (m < positionOfLines.Count) {
										do {
											var positionOfLine = bezier.Lerp(positionOfLines[m]);
											if (positionOfRange.IsNearXY(positionOfLine)) {
												positionOfLines.RemoveAt(j);
												--j;
												--n;
												break;
											}
											++m;
										}
										while (m < positionOfLines.Count);
									}
									++j;
									++n;
								}
								while (j < positionOfLines.Count);
							}

							// ベジェ終点が領域に接していると位置パラメータが誤判定される
							j = 0;
							if (j < positionOfLines.Count) {
								do {
									var positionOfRange = bezier.Lerp(positionOfLines[j]);
									// Only the curve's end point E is tested; a crossing that lies
									// near the start S is kept.
									if (bezier.E.IsNearXY(positionOfRange)) {
										positionOfLines.RemoveAt(j);
										--j;
									}
									++j;
								}
								while (j < positionOfLines.Count);
							}

							if (positionOfLines.Count > 0) {
								positionOfLines.Sort(); // 表示の便宜上順に並び替え
								// The loop pairs trimmed piece k with cut k-1, so it starts at k =
								// 1 and each mark sits at the start point S of the piece that
								// follows a cut.
								var beziers2 = bezier.Trim(positionOfLines);
								int k = 1;
								if (k < beziers2.Count) {
									do {
										Point vector;
										// If no edge vector was stored for this parameter, the
										// perpendicular of the piece's start tangent is used
										// instead.
										if (vectors.TryGetValue(positionOfLines[k - 1], out vector) == false) {
											var tangent0 = beziers2[k].Tangent(0.0);
											vector = tangent0.Vertical();
										}

										var resultItem = new HiddenLineMarkViewItem() {
											id = id,
											viewportID = viewportID,
											point = beziers2[k].S,
											tangent = beziers2[k].Tangent(0.0),
											vector = vector,
											lineNo = i,
											markIndexOfLine = k - 1,
											positionOfLine = positionOfLines[k - 1],
											markType = markType,
										};
										result.Add(resultItem);
										id = (short)(id > 0 ? id + 1 : id - 1);
										++k;
									}
									while (k < beziers2.Count);
								}
							}
							++i;
						}
						while (i < beziers.Count);
					}
				}
				else {
					// 線分ごと
					int l = 0;
					if (l < linePoints.Count - 1) {
						do {
							Line line0 = default(Line);
							Arc arc0 = default(Arc);
							Bezier bezier0 = default(Bezier);
							var offset = Point.Empty;
							int bezierFlag = 0;
							// For segment l this yields the straight part line0 and, when
							// bezierFlag is set, the bend curve bezier0 that follows it; these are
							// worked out in entity space and moved into view space just after.
							ValleLia.Primitives.ElectricWire.GetLineAndBend(Matrix.Identity, 1.0, offset, bendRadius, linePoints, null, l, ref line0, ref arc0, ref bezier0, ref bezierFlag);
							if (drawingSurface != null) {
								line0 *= drawingSurface.TransformMatrix;
								arc0 *= drawingSurface.TransformMatrix;
								bezier0 *= drawingSurface.TransformMatrix;
							}

							// 領域線分ごと
							var positionOfLines = new List<double>();
							var vectors = new Dictionary<double, Point>();
							int j = 0;
							do {
								var rangeLine = hiddenLineRange.EdgeLine(j);
								var crossPoint = new Point();
								// The crossing has to lie on the rectangle edge and on line0 as
								// well, so only crossings of the two finite segments make marks.
								if (rangeLine.GetCrossPointXY(line0.S, line0.E, ref crossPoint)) {
									if (rangeLine.IsOnLineXY(crossPoint)) {
										if (line0.IsOnLineXY(crossPoint)) {
											// The stored position is the parameter of the crossing
											// along line0, used later both to sort the crossings
											// and to rebuild the point with Lerp.
											var positionOfLine = line0.GetProjectInterpolaterXY(crossPoint);
											positionOfLines.Add(positionOfLine);
											vectors[positionOfLine] = rangeLine.Vector;
										}
									}
								}
								++j;
							}
							while (j < 4);

							// 複数交点があるとき近接するものはどちらかを採用
							j = 0;
							if (j < positionOfLines.Count) {
								int n = 1;
								do {
									var crossPoint = line0.Lerp(positionOfLines[j]);
									int m = n;
									if (m < positionOfLines.Count) {
										do {
											var crossPoint2 = line0.Lerp(positionOfLines[m]);
											if (crossPoint.IsNearXY(crossPoint2)) {
												positionOfLines.RemoveAt(j);
												--j;
												--n;
												break;
											}
											++m;
										}
										while (m < positionOfLines.Count);
									}
									++j;
									++n;
								}
								while (j < positionOfLines.Count);
							}

							if (positionOfLines.Count > 0) {
								positionOfLines.Sort(); // 表示の便宜上順に並び替え
								j = 0;
								if (j < positionOfLines.Count) {
									do {
										Point vector;
										if (vectors.TryGetValue(positionOfLines[j], out vector) == false) {
											// Here the fallback is the perpendicular of line0's
											// direction, and every mark on this segment takes
											// line0.Vector as its tangent.
											vector = line0.Vector.Vertical();
										}
										var resultItem = new HiddenLineMarkViewItem() {
											id = id,
											viewportID = viewportID,
											point = line0.Lerp(positionOfLines[j]),
											tangent = line0.Vector,
											vector = vector,
											lineNo = l,
											markIndexOfLine = j,
											positionOfLine = positionOfLines[j],
											markType = markType,
										};
										result.Add(resultItem);
										id = (short)(id > 0 ? id + 1 : id - 1);
										++j;
									}
									while (j < positionOfLines.Count);
								}
							}

							// Bend-curve crossings go through the same edge, merge and trim steps
							// as the curve path, but without the parallel-tangent check, and are
							// flagged with nextArc.
							if (bezierFlag != 0) {
								// 領域線分ごと
								var positionOfBeziers = new List<double>();
								var vectorsOfBezier = new Dictionary<double, Point>();
								j = 0;
								do {
									var rangeLine = hiddenLineRange.EdgeLine(j);
									var results = bezier0.GetCrossPointProjectInterpolaterXY(rangeLine.S, rangeLine.E);
									foreach (var positionOfBezier in results) {
										var positionOfRange = bezier0.Lerp(positionOfBezier);
										if (rangeLine.IsOnLineXY(positionOfRange)) {
											positionOfBeziers.Add(positionOfBezier);
											vectorsOfBezier[positionOfBezier] = rangeLine.Vector;
										}
									}
									++j;
								}
								while (j < 4);

								// 複数交点があるとき近接するものはどちらかを採用
								j = 0;
								if (j < positionOfBeziers.Count) {
									int n = 1;
									do {
										var positionOfRange = bezier0.Lerp(positionOfBeziers[j]);
										int m = n;
										if (m < positionOfBeziers.Count) {
											do {
												var positionOfLine = bezier0.Lerp(positionOfBeziers[m]);
												if (positionOfRange.IsNearXY(positionOfLine)) {
													positionOfBeziers.RemoveAt(j);
													--j;
													--n;
													break;
												}
												++m;
											}
											while (m < positionOfBeziers.Count);
										}
										++j;
										++n;
									}
									while (j < positionOfBeziers.Count);
								}

								if (positionOfBeziers.Count > 0) {
									positionOfBeziers.Sort(); // 表示の便宜上順に並び替え
									var beziers2 = bezier0.Trim(positionOfBeziers);
									int k = 1;
									if (k < beziers2.Count) {
										do {
											Point vector;
											if (vectorsOfBezier.TryGetValue(positionOfBeziers[k - 1], out vector) == false) {
												var tangent0 = beziers2[k].Tangent(0.0);
												vector = tangent0.Vertical();
											}

											var resultItem = new HiddenLineMarkViewItem() {
												id = id,
												viewportID = viewportID,
												point = beziers2[k].S,
												tangent = beziers2[k].Tangent(0.0),
												vector = vector,
												lineNo = l,
												markIndexOfLine = k - 1,
												positionOfLine = positionOfBeziers[k - 1],
												nextArc = true,
												markType = markType,
											};
											result.Add(resultItem);
											id = (short)(id > 0 ? id + 1 : id - 1);
											++k;
										}
										while (k < beziers2.Count);
									}
								}
							}

							// 近接するものを削除
							int i = 0;
							if (i < result.Count) {
								int n = 1;
								do {
									var pointA = result[i].point;
									int m = n;
									if (m < result.Count) {
										do {
											var pointB = result[m].point;
											if (pointA.IsNearXY(pointB)) {
												result.RemoveAt(i);
												--i;
												--n;
												break;
											}
											++m;
										}
										while (m < result.Count);
									}
									++i;
									++n;
								}
								while (i < result.Count);
							}

							++l;
						}
						while (l < linePoints.Count - 1);
					}
				}

				return result;
			}


			/// <summary>
			/// 隠れ線マーク情報作成処理
			/// </summary>
			/// <param name="drawingSurface">描画面管理</param>
			/// <param name="id">隠れ線マークID</param>
			/// <param name="exchange">交換フラグ　注：ワークオブジェクトに保存した結果</param>
			/// <param name="bendMode">折れが直線モード(0:どちらか1つ 1:ドラッグ対象座標物 2:それ以外  3:線属性折れ)</param>
			/// <param name="sourceEntity">座標決定対象座標物電線</param>
			/// <param name="lineNo">座標決定対象座標物線分番号</param>
			/// <param name="planeVector">座標決定対象座標物線分垂直ベクトル</param>
			/// <param name="otherEntity">交差相手座標物電線</param>
			/// <param name="otherLineNo">交差相手座標物線分番号</param>
			/// <param name="otherPlaneVector">交差相手座標物線分垂直ベクトル</param>
			public static HiddenLineMarkViewItem Create(IDrawingSurface drawingSurface, short id, [MarshalAs(UnmanagedType.U1)] bool exchange, int bendMode, ElectricWire sourceEntity, int lineNo, Point planeVector, ElectricWire otherEntity, int otherLineNo, Point otherPlaneVector) {
				// 仕様に隠線関連の設定が含まれているなら処理する
				if (sourceEntity.WiringHiddenLineSetting.UseConstructDivision == false && sourceEntity.WiringHiddenLineSetting.UseDirection == false) {
					return null;
				}

				const double rejectionAngle1 = 10.0, rejectionAngle2 = 170.0; // 棄却角度下、上

				// 交差が平行に近ければ処理しない
				var angle = planeVector.AngleXY(otherPlaneVector);
				// An angle of 5 or 175 skips processing and returns null; 90 goes on, as do the
				// exact limits 10 and 170.
				if (!(angle < rejectionAngle1) && !(angle > rejectionAngle2)) {
					uint viewportID = 0;
					if (drawingSurface != null) {
						viewportID = drawingSurface.ViewportID;
					}

					var result = new HiddenLineMarkViewItem();
					result.sourceEntity = sourceEntity;
					result.otherEntity = otherEntity;

					// 工事区分順序を比較
					var compare = sourceEntity.WiringHiddenLineSetting.CompareConstructDivisions(sourceEntity.ConstructDivisionID, otherEntity.ConstructDivisionID);
					// When the construction divisions tie, bendMode picks the tie-break: 0
					// compares directions, 3 compares directions only if UseDirectionCurve is set,
					// and 1 or 2 sets compare to 1 when IsDirectionCurve matches whether bendMode
					// is 2.
					if (compare == 0) {

						if (bendMode != 0) {
							if (sourceEntity.WiringHiddenLineSetting.UseDirectionCurve) {
								if (bendMode == 3) {
									compare = sourceEntity.WiringHiddenLineSetting.CompareVectors(planeVector, otherPlaneVector);
								}
								else {
									// The XOR is false when both sides agree: IsDirectionCurve
									// true with bendMode 2, or false with bendMode 1, makes
									// compare 1; any other pair keeps the tie at 0.
									if ((sourceEntity.WiringHiddenLineSetting.IsDirectionCurve ^ (bendMode == 2)) == false) {
										compare = 1;
									}
								}
							}
						}
						else {
							// 方向順を比較
							compare = sourceEntity.WiringHiddenLineSetting.CompareVectors(planeVector, otherPlaneVector);
						}
					}

					var markType = ElectricWireMark.Type.None;

					var primary = compare <= 0 ? 1 : 0;
					// With exchange false, compare -1 gives primary 1 and isClone 1, so no length
					// or mark type is set; compare 1 gives isClone 0 and a visible mark. Setting
					// exchange to true swaps the two outcomes.
					int isClone = (int)(exchange ? 1 : 0) ^ primary;
					double markLength = 0.0;

					if (isClone == 0) {
						var baseScale = 1.0;
						if (drawingSurface != null) {
							baseScale = 1.0 / drawingSurface.TransformScale;
						}
						const string settingName = "HiddenLineMark";
						// The base scale 1/TransformScale is passed in, so the setting can return
						// its length in view terms.
						markLength = sourceEntity.WiringMarkSetting.GetMarkLength(settingName, baseScale);

						// 工事サイズの分離間隔を加算マーク長とする
						ConstructDivisionInfo divisionInfo = otherEntity.ConstructDivisionSetting.Infos[otherEntity.ConstructDivisionID];
						if (divisionInfo != null && divisionInfo.LinesFlag) {
							// The other wire's division width is added only when its division info
							// exists and has LinesFlag set.
							markLength += divisionInfo.Width;
						}

						markType = sourceEntity.WiringMarkSetting.GetWiringHiddenLineMarkVisible() ? ElectricWireMark.Type.HiddenLineMark : ElectricWireMark.Type.None;

						if (drawingSurface != null) {
							// 視点拡大率の始点と長さへの影響を相殺
							markLength /= drawingSurface.TransformScale;
						}
					}

					result.id = id;
					result.viewportID = viewportID;
					// The callers in this class pass the two curve tangents at the crossing, so
					// tangent holds this wire's direction and vector the other wire's.
					result.vector = otherPlaneVector; // 交差相手法線ベクトルであり交差相手座標物の属性ベクトルではないので変更しない
					result.tangent = planeVector;
					result.lineNo = lineNo;
					result.otherLineNo = otherLineNo;
					result.distance = markLength;
					result.markType = markType;

					return result;
				}

				return null;
			}

			/// <summary>
			/// 隠れ線マーク情報作成処理
			/// </summary>
			/// <param name="drawingSurface">描画面管理</param>
			/// <param name="id">隠れ線マークID　注：処理内で加算される</param>
			/// <param name="exchange">交換フラグ　注：ワークオブジェクトに保存した結果</param>
			/// <param name="sourceEntity">座標決定対象座標物電線</param>
			/// <param name="lineNo">座標決定対象座標物線分番号</param>
			/// <param name="bezier">座標決定対象座標物線分曲線</param>
			/// <param name="otherEntity">交差相手座標物電線</param>
			/// <param name="otherLineNo">交差相手座標物線分番号</param>
			/// <param name="otherBezier">交差相手座標物線分曲線</param>
			/// <param name="replaceLineNoOwn">座標決定対象座標物決定部線分番号から画面表示用線分番号への対応表</param>
			/// <param name="replaceLineNoOther">交差相手座標物決定部線分番号から画面表示用線分番号への対応表</param>
			public static List<HiddenLineMarkViewItem> Create(IDrawingSurface drawingSurface, ref short id, [MarshalAs(UnmanagedType.U1)] bool exchange, ElectricWire sourceEntity, int lineNo, Bezier bezier, ElectricWire otherEntity, int otherLineNo, Bezier otherBezier, Dictionary<int, int> replaceLineNoOwn, Dictionary<int, int> replaceLineNoOther) {
				var result = new List<HiddenLineMarkViewItem>();

				if (sourceEntity != null && otherEntity != null) {
					var bezierA = bezier;
					var bezierB = otherBezier;
					if (drawingSurface != null) {
						bezierA *= drawingSurface.TransformMatrix;
						bezierB *= drawingSurface.TransformMatrix;
					}
					// Both curves were transformed by the same matrix, so the crossing parameters
					// and points are in view space.
					var crossPoints = bezierA.GetCrossPointProjectInterpolaterXY(bezierB);
					if (crossPoints.Count == 0) {
						return result;
					}
					else {        // 交差している
						int i = 0;
						if (i < crossPoints.Count) {
							do {
								var point = bezierA.Lerp(crossPoints[i]);

								var positionOfA = crossPoints[i];
								var positionOfB = bezierB.GetProjectInterpolaterXY(bezierA.Lerp(positionOfA));

								int lineNo2 = lineNo;
								if (replaceLineNoOwn != null && replaceLineNoOwn.ContainsKey(lineNo)) {
									lineNo2 = replaceLineNoOwn[lineNo];
								}
								int otherLineNo2 = otherLineNo;
								if (replaceLineNoOther != null && replaceLineNoOther.ContainsKey(otherLineNo)) {
									otherLineNo2 = replaceLineNoOther[otherLineNo];
								}

								var tangentB = bezierB.Tangent(positionOfB);
								var tangentA = bezierA.Tangent(positionOfA);
								// bendMode 0 makes a tie in construction-division order fall back
								// to comparing the two tangents; the id is passed by value, so it
								// moves forward here, and only when an item comes back.
								var item = Create(drawingSurface, id, exchange, 0, sourceEntity, lineNo2, tangentA, otherEntity, otherLineNo2, tangentB);
								if (item != null) {
									item.positionOfLine = positionOfA;
									item.positionOfOtherLine = positionOfB;
									item.point = point;
									result.Add(item);
									// 次のIDへ進める
									id = (short)(id > 0 ? id + 1 : id - 1);
								}
								++i;
							}
							while (i < crossPoints.Count);
						}
					}
					// After sorting, markIndexOfLine becomes each item's rank, 0 for the first,
					// whatever order the crossings were found in.
					result.Sort(new ComparerViewItem());
					// 土台を揃える
					int j = 0;
					if (j < result.Count) {
						do {
							result[j].markIndexOfLine = j;
							++j;
						}
						while (j < result.Count);
					}
					return result;
				}

				return result;
			}

			/// <summary>
			/// 隠れ線マーク情報作成処理
			/// </summary>
			/// <param name="drawingSurface">描画面管理</param>
			/// <param name="id">隠れ線マークID　注：処理内で加算される</param>
			/// <param name="exchange">交換フラグ　注：ワークオブジェクトに保存した結果</param>
			/// <param name="sourceEntity">座標決定対象座標物電線</param>
			/// <param name="lineNo">座標決定対象座標物線分番号</param>
			/// <param name="bezier">座標決定対象座標物線分曲線</param>
			/// <param name="otherEntity">交差相手座標物電線</param>
			/// <param name="otherLineNo">交差相手座標物線分番号</param>
			/// <param name="otherPoints">交差相手座標物線空間制御点群</param>
			/// <param name="replaceLineNoOwn">座標決定対象座標物決定部線分番号から画面表示用線分番号への対応表</param>
			/// <param name="replaceLineNoOther">交差相手座標物決定部線分番号から画面表示用線分番号への対応表</param>
			public static List<HiddenLineMarkViewItem> Create(IDrawingSurface drawingSurface, ref short id, [MarshalAs(UnmanagedType.U1)] bool exchange, ElectricWire sourceEntity, int lineNo, Bezier bezier, ElectricWire otherEntity, int otherLineNo, PointArray otherPoints, Dictionary<int, int> replaceLineNoOwn, Dictionary<int, int> replaceLineNoOther) {
				var result = new List<HiddenLineMarkViewItem>();

				if (sourceEntity != null && otherEntity != null) {
					var bezierA = bezier;
					// The bend radius comes from the other wire, because it is the other wire's
					// points that are split into line and bend here.
					double bendRadius = otherEntity.BendRadius;
					if (drawingSurface != null) {
						bendRadius /= drawingSurface.TransformScale;
					}
					Line line0 = default(Line);
					Arc arc0 = default(Arc);
					Bezier bezier0 = default(Bezier);
					var offset = Point.Empty;
					int bezierFlag = 0;
					ValleLia.Primitives.ElectricWire.GetLineAndBend(Matrix.Identity, 1.0, offset, bendRadius, otherPoints, null, otherLineNo, ref line0, ref arc0, ref bezier0, ref bezierFlag);
					// lineB is the segment taken from the other wire itself; it gives the
					// direction and the projected position on the other side, while line0 limits
					// which crossings count.
					var lineB = otherEntity.GetLine(otherPoints, otherLineNo);
					if (drawingSurface != null) {
						// 視点変換を行う
						bezierA *= drawingSurface.TransformMatrix;
						lineB *= drawingSurface.TransformMatrix;
						line0 *= drawingSurface.TransformMatrix;
						arc0 *= drawingSurface.TransformMatrix;
						bezier0 *= drawingSurface.TransformMatrix;
					}

					// 線分との交点
					var crossPoints = bezierA.GetCrossPointProjectInterpolaterXY(line0.S, line0.E);
					int i = 0;
					if (i < crossPoints.Count) {
						do {
							var crossPoint = bezierA.Lerp(crossPoints[i]);
							// Crossings on the extended line beyond line0's ends are removed, and
							// the index steps back so the element shifted into the slot is checked
							// too.
							if (line0.IsOnLineXY(crossPoint) == false) {
								crossPoints.RemoveAt(i);
								--i;
							}
							++i;
						}
						while (i < crossPoints.Count);
					}

					// 交点を解析する
					int j = 0;
					if (j < crossPoints.Count) {
						do {
							var crossPoint2 = bezierA.Lerp(crossPoints[j]);
							var positionOfBezier2 = crossPoints[j];
							int mappedLineNo = lineNo;
							if (replaceLineNoOwn != null && replaceLineNoOwn.ContainsKey(lineNo)) {
								mappedLineNo = replaceLineNoOwn[lineNo];
							}
							int mappedOtherLineNo = otherLineNo;
							if (replaceLineNoOther != null && replaceLineNoOther.ContainsKey(otherLineNo)) {
								mappedOtherLineNo = replaceLineNoOther[otherLineNo];
							}
							var vectorOfLineB = lineB.Vector;
							var tangentOfBezier2 = bezierA.Tangent(positionOfBezier2);
							// The other side's direction is the fixed segment vector, because the
							// straight part has the same tangent everywhere along it.
							var bezierItem = Create(drawingSurface, id, exchange, 0, sourceEntity, mappedLineNo, tangentOfBezier2, otherEntity, mappedOtherLineNo, vectorOfLineB);
							if (bezierItem != null) {
								bezierItem.positionOfLine = positionOfBezier2;
								var crossPoint3 = bezierA.Lerp(positionOfBezier2);
								bezierItem.positionOfOtherLine = lineB.GetProjectInterpolaterXY(crossPoint3);
								bezierItem.point = crossPoint2;
								result.Add(bezierItem);
								// 次のIDへ進める
								id = (short)(id > 0 ? id + 1 : id - 1);
							}
							++j;
						}
						while (j < crossPoints.Count);
					}

					if (bezierFlag != 0) {
						if (sourceEntity.WiringHiddenLineSetting.UseConstructDivision || sourceEntity.WiringHiddenLineSetting.UseDirectionCurve) {
							// ベジェとベジェの交点地点
							var crossPoints2 = bezierA.GetCrossPointProjectInterpolaterXY(bezier0);
							int k = 0;
							if (k < crossPoints2.Count) {
								do {
									var crossPoint3 = bezierA.Lerp(crossPoints2[k]);
									// Crossings near either end of the bend curve are skipped, so
									// only points inside the bend make marks here.
									if ((crossPoint3.IsNearXY(bezier0.S) == false) && (crossPoint3.IsNearXY(bezier0.E) == false)) {
										// metrixOfBezier0Near holds the parameter on bezierA and
										// metrixOfBezierAP the parameter on bezier0, and the
										// tangents are taken to match.
										var metrixOfBezier0Near = crossPoints2[k];
										var metrixOfBezierAP = bezier0.GetProjectInterpolaterXY(crossPoint3);
										int mappedLineNo = lineNo;
										if (replaceLineNoOwn != null && replaceLineNoOwn.ContainsKey(lineNo)) {
											mappedLineNo = replaceLineNoOwn[lineNo];
										}
										int mappedOtherLineNo = otherLineNo;
										if (replaceLineNoOther != null && replaceLineNoOther.ContainsKey(otherLineNo)) {
											mappedOtherLineNo = replaceLineNoOther[otherLineNo];
										}
										var tangentOfBezier0Near = bezier0.Tangent(metrixOfBezierAP);
										var tangentOfBezierAP = bezierA.Tangent(metrixOfBezier0Near);
										// bendMode 2 means that when the divisions tie and
										// UseDirectionCurve is set, compare becomes 1 only if
										// IsDirectionCurve is set as well.
										var item2 = Create(drawingSurface, id, exchange, 2, sourceEntity, mappedLineNo, tangentOfBezierAP, otherEntity, mappedOtherLineNo, tangentOfBezier0Near);
										if (item2 != null) {
											item2.positionOfLine = metrixOfBezier0Near;
											item2.positionOfOtherLine = metrixOfBezierAP;
											item2.point = crossPoint3;
											result.Add(item2);
											id = (short)(id > 0 ? id + 1 : id - 1);
										}
									}
									++k;
								}
								while (k < crossPoints2.Count);
							}
						}
					}

					// Straight-part and bend-curve items are sorted together, so markIndexOfLine
					// counts over both kinds on this segment.
					result.Sort(new ComparerViewItem());
					// 土台を揃える
					int l = 0;
					if (l < result.Count) {
						do {
							result[l].markIndexOfLine = l;
							++l;
						}
						while (l < result.Count);
					}
					return result;
				}

				return result;
			}
		}
	}
}
