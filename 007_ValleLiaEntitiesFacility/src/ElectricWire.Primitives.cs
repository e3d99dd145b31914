/*
 * Builds the drawing primitives for a curved electric wire whose path is a chain of cubic Bezier
 * pieces, cut open where hidden-line marks cross it. GetPrimitivesCurve moves the points into
 * surface space and walks the Beziers and the mark list together. It collects the cut segments
 * plus a parallel list of per-segment end-mark data, then maps both back.
 * GetPrimitivesCurve_GetDividePosition supplies every cut parameter. Each kept segment becomes a
 * wire primitive with its marks, optional vertical connector lines to entities at other heights
 * and a solid end piece. SetHideAreaMode restyles segments whose midpoint lies in a hidden range.
 */
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using DC = ValleLia.Drawing;
using Bezier = ValleLia.Math.Bezier;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
	public partial class ElectricWire
	{
		/// <summary>
		/// Returns the wire primitives followed by the article-mark primitives and the rubber
		/// polyline. hiddenLineMarkViewItemList is consumed in order through a running index, and
		/// an item is only considered once the walk reaches the Bezier whose index equals its
		/// LineNo. clipped is passed by ref to every connector builder, so any of them can set it.
		/// </summary>
		private PrimitiveList GetPrimitivesCurve(IDrawingSurface drawingSurface, double markDenominator, PointArray points, Primitives.Primitives sPrims, Primitives.Primitives ePrims, List<HiddenLineMarkViewItem> hiddenLineMarkViewItemList,
			FacilityEntity sEntity, FacilityEntity eEntity, bool clipCheck, ref bool clipped)
		{
			// Both flags are filled in only later by ClipAndZoneCheckMode; the cutting loop does
			// not read them.
			var checkMode = false;
			var fixzone = false;

			// The clone keeps the caller's points untouched; the untransformed points are still
			// needed by AddRubberPolylinePrimitive at the end.
			var transformedPoints = points.Clone();
			if (drawingSurface != null) transformedPoints *= drawingSurface.TransformMatrix;
			var beziers = GetBeziers(transformedPoints);
			// Cut segments, four control points each. The loop adds exactly one
			// TagHiddenLineMarkCreateView to hiddenLineMarkCreateViewList for every segment added
			// here, so index i of both lists describes the same piece.
			var collectedVectorStartEndAndPointList = new List<PointArray>();
			var hiddenLineMarkCreateViewList = new List<TagHiddenLineMarkCreateView>();
			// The view being filled: its start mark is set when a gap closes and its end mark when
			// the next gap opens, and only then is it stored.
			var hiddenLineMarkCreateView = new TagHiddenLineMarkCreateView();
			HiddenLineMarkViewItem hiddenLineMarkViewItem = null;
			// Index of the next unread item; the current item is held separately in
			// hiddenLineMarkViewItem.
			var hiddenLineMarkViewItemListIndex = 0;

			if (hiddenLineMarkViewItemList.Count > 0)
			{
				hiddenLineMarkViewItem = hiddenLineMarkViewItemList[0];
				hiddenLineMarkViewItemListIndex = 1;
			}

			// hideBezier is the part of the current Bezier still left to emit, while orgBezier
			// keeps the last uncut version so a crossing that lies in an already removed part can
			// still be detected.
			var orgBezier = beziers[0];
			var hideBezier = orgBezier;
			// A value above zero means a gap spans into the next Bezier and gives the parameter
			// where that Bezier has to resume.
			var hiddenMarkcutPosition = -1.0;
			var currentBezierIndex = 0;

			// ベジエ単位に交点判定を行い、カットさせている
			if (beziers.Count > 0)
			{
				// Always one more than currentBezierIndex, because both are incremented together,
				// so it names the Bezier after the current one.
				var beziersIndex = 1;

				do
				{
					// もし、前ベジエカットが残っていたら（途中にHLが無くまたいでいた場合）
					if (hiddenMarkcutPosition > 0)
					{
						// ベジエの終点側の中間位置の残りのベジエカーブを前回終わった位置から改めて切る
						hideBezier = hideBezier.Trim(hiddenMarkcutPosition, true);
						// From here on the trimmed remainder is treated as the uncut Bezier for
						// this pass.
						orgBezier = hideBezier;
						hiddenMarkcutPosition = -1.0;
					}

					// The current mark belongs to this Bezier or an earlier one: emit the piece
					// before its gap, then skip past the gap.
					if ((hiddenLineMarkViewItem != null) && (currentBezierIndex >= hiddenLineMarkViewItem.LineNo))
					{
						var sbezier = new Bezier();
						var addStartBezier = true;
						// ハイライトの交点カットが始点側にあった
						var dividePosition = GetPrimitivesCurve_GetDividePosition(hideBezier, hiddenLineMarkViewItem, false);

						// Trim(t, false) keeps the part from the start to t and Trim(t, true)
						// keeps the part from t to the end.
						if (dividePosition > 0.0)
						{
							sbezier = hideBezier.Trim(dividePosition, false);
							orgBezier = hideBezier.Trim(dividePosition, true);
						}
						else if (GetPrimitivesCurve_GetDividePosition(orgBezier, hiddenLineMarkViewItem, false) > 0.0)
						{
							// The gap start already fell in a removed part, so there is no piece
							// to emit before this gap.
							addStartBezier = false;
						}
						else
						{
							// No crossing line hit the curve: the split falls back to the
							// projection of the mark point onto the curve.
							var p = hiddenLineMarkViewItem.Point;
							var projectPosition = hideBezier.GetProjectInterpolaterXY(p);
							sbezier = hideBezier.Trim(projectPosition, false);
							orgBezier = hideBezier.Trim(projectPosition, true);
						}

						if (addStartBezier)
						{
							var points2 = new PointArray();
							points2.Add(sbezier.S);
							points2.Add(sbezier.C1);
							points2.Add(sbezier.C2);
							points2.Add(sbezier.E);
							collectedVectorStartEndAndPointList.Add(points2);

							// The piece just emitted ends at this gap, so the open view gets this
							// mark as its end mark and is stored.
							hiddenLineMarkCreateView.VectorEnd = hiddenLineMarkViewItem.Vector;
							hiddenLineMarkCreateView.MarkTypeEnd = hiddenLineMarkViewItem.MarkType;

							hiddenLineMarkCreateViewList.Add(hiddenLineMarkCreateView);

							hiddenLineMarkCreateView = new TagHiddenLineMarkCreateView();
						}

						// Looks for where the gap ends on the same Bezier.
						var e2dividePosition = GetPrimitivesCurve_GetDividePosition(hideBezier, hiddenLineMarkViewItem, true);

						// ハイライトの交点カットが終点側にあった
						if (e2dividePosition > 0.0)
						{
							// 終点側を削った
							hideBezier = hideBezier.Trim(e2dividePosition, true);
						}
						// まだ判定するベジエがあるなら
						else if (beziers.Count > beziersIndex)
						{
							// The gap end is not on this Bezier, so the next one is tested; if the
							// gap continues there, its resume position is remembered.
							var nBezier = beziers[beziersIndex];
							hiddenMarkcutPosition = GetPrimitivesCurve_GetDividePosition(nBezier, hiddenLineMarkViewItem, true);

							// かつ、ここまできて交点がある
							if (hiddenMarkcutPosition > 0.0)
							{
								var tBezierPoints = new PointArray();
								tBezierPoints.Add(hideBezier.S);
								tBezierPoints.Add(hideBezier.C1);
								tBezierPoints.Add(hideBezier.C2);
								tBezierPoints.Add(hideBezier.E);

								// The mark only counts as spanning the junction when its point
								// lies inside this Bezier's XY box grown by 4 × Distance in width
								// and height, e.g. a 20 × 10 box with Distance 2 becomes 28 × 18.
								var tBb = tBezierPoints.GetBoundingBox();
								var tb = tBb.get_Plane(Box.PlaneType.XY);

								// バウンディングボックスの大きさは、ハイライトの距離を見る
								tb.Width += hiddenLineMarkViewItem.Distance * 4;
								tb.Height += hiddenLineMarkViewItem.Distance * 4;

								var p = hiddenLineMarkViewItem.Point;
								// ハイライトのサイズを含めたBBに交点が包含さっていたら
								if (tb.ContainsPlane(p) == Rectangle.ContainsRes.In)
								{
									// Later marks on the next Bezier are merged into the same gap
									// while each still touches it; the first that does not stops
									// the merge and stays unread.
									while ((hiddenLineMarkViewItemListIndex < hiddenLineMarkViewItemList.Count) && (hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex].LineNo <= beziersIndex))
									{
										// A mark whose gap starts on the current remainder must
										// also lie inside its own grown box.
										var ee = GetPrimitivesCurve_GetDividePosition(hideBezier, hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex], false);

										if (ee > 0.0)
										{
											var hcbb = tBezierPoints.GetBoundingBox();
											var hcb = hcbb.get_Plane(Box.PlaneType.XY);

											hcb.Width += hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex].Distance * 4;
											hcb.Height += hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex].Distance * 4;

											var hcp = hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex].Point;
											if (hcb.ContainsPlane(hcp) != Rectangle.ContainsRes.In)
											{
												// ハイライトのボックス内不一致なので終了する
												break;
											}
										}
										else
										{
											// A mark not starting on the current remainder joins
											// only if it starts on the next Bezier before the
											// current resume position.
											var b = GetPrimitivesCurve_GetDividePosition(nBezier, hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex], false);
											if (!((b > 0.0) && (b < hiddenMarkcutPosition)))
											{
												break;
											}
										}

										// The merged mark's gap end on the next Bezier becomes the
										// new resume position, and it becomes the current mark.
										var t2Bezier = beziers[beziersIndex];
										hiddenMarkcutPosition = GetPrimitivesCurve_GetDividePosition(t2Bezier, hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex], true);
										hiddenLineMarkViewItem = hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex];
										++hiddenLineMarkViewItemListIndex;
									}
									// The remainder of this Bezier lies inside the gap and is
									// dropped; the next pass trims the new Bezier at
									// hiddenMarkcutPosition.
									hideBezier = beziers[beziersIndex];
									orgBezier = hideBezier;

									++currentBezierIndex;
									++beziersIndex;
								}
								// ハイライトの交点周囲に包含対象外になったら
								else
								{
									// The mark is too far from this curve, so the gap is closed at
									// the projection of its point instead.
									var t4p = hiddenLineMarkViewItem.Point;
									hideBezier = hideBezier.Trim(hideBezier.GetProjectInterpolaterXY(t4p), true);
								}
							}
							else
							{
								var p = hiddenLineMarkViewItem.Point;
								hideBezier = hideBezier.Trim(hideBezier.GetProjectInterpolaterXY(p), true);
							}
						}

						// The next emitted piece starts after this gap, so the fresh view takes
						// the mark's data as its start mark.
						hiddenLineMarkCreateView.VectorStart = hiddenLineMarkViewItem.Vector;
						hiddenLineMarkCreateView.MarkTypeStart = hiddenLineMarkViewItem.MarkType;

						if (hiddenLineMarkViewItemListIndex < hiddenLineMarkViewItemList.Count)
						{
							hiddenLineMarkViewItem = hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex];
							++hiddenLineMarkViewItemListIndex;
						}
						else
						{
							hiddenLineMarkViewItem = null;
						}
					}
					else
					{
						// halfTrim marks a remainder that already lies inside a gap, so it is
						// neither emitted nor closes the view; writeBezierDivdeEnd marks a piece
						// that was cut where a gap starts.
						var halfTrim = false;
						var writeBezierDivdeEnd = false;
						// ハイライトの交点がある
						if (hiddenLineMarkViewItem != null)
						{
							var dividePosition = GetPrimitivesCurve_GetDividePosition(hideBezier, hiddenLineMarkViewItem, false);
							// The gap belongs to the next Bezier but starts past the middle of
							// this one, so this Bezier is cut at the gap start when the mark is
							// close enough.
							if ((hiddenLineMarkViewItem.LineNo <= beziersIndex) && (dividePosition > 0.5))
							{
								var tstPoints = new PointArray();
								tstPoints.Add(hideBezier.S);
								tstPoints.Add(hideBezier.C1);
								tstPoints.Add(hideBezier.C2);
								tstPoints.Add(hideBezier.E);

								var tstBb = tstPoints.GetBoundingBox();
								var tstb = tstBb.get_Plane(Box.PlaneType.XY);

								tstb.Width += hiddenLineMarkViewItem.Distance * 4;
								tstb.Height += hiddenLineMarkViewItem.Distance * 4;

								var p = hiddenLineMarkViewItem.Point;
								// ハイライトの交点が今回ベジエに含まれているため
								if (tstb.ContainsPlane(p) == Rectangle.ContainsRes.In)
								{
									hideBezier = hideBezier.Trim(dividePosition, false);

									hiddenLineMarkCreateView.VectorEnd = hiddenLineMarkViewItem.Vector;
									hiddenLineMarkCreateView.MarkTypeEnd = hiddenLineMarkViewItem.MarkType;

									hiddenLineMarkCreateViewList.Add(hiddenLineMarkCreateView);
									hiddenLineMarkCreateView = new TagHiddenLineMarkCreateView();
									writeBezierDivdeEnd = true;
								}
								else
								{
									// Mark too far away: the whole remainder is emitted and the
									// view closes without an end mark.
									hiddenLineMarkCreateViewList.Add(hiddenLineMarkCreateView);
									hiddenLineMarkCreateView = new TagHiddenLineMarkCreateView();
								}
							}
							else
							{
								// 前ベジエに交点がある
								if (dividePosition <= 0.0)
								{
									// The crossing is on the uncut Bezier but past the middle, so
									// the remainder left after the earlier trim is taken to be
									// inside the gap.
									var ee2dividePosition = GetPrimitivesCurve_GetDividePosition(orgBezier, hiddenLineMarkViewItem, false);
									if (ee2dividePosition > 0.5)
									{
										halfTrim = true;
									}
								}
								if (halfTrim == false)
								{
									hiddenLineMarkCreateViewList.Add(hiddenLineMarkCreateView);
									hiddenLineMarkCreateView = new TagHiddenLineMarkCreateView();
								}
							}
						}
						else
						{
							hiddenLineMarkCreateViewList.Add(hiddenLineMarkCreateView);
							hiddenLineMarkCreateView = new TagHiddenLineMarkCreateView();
						}

						// Emitting here is what keeps one view per segment: halfTrim skips both
						// the segment and the view.
						if (halfTrim == false)
						{
							var points2 = new PointArray();
							points2.Add(hideBezier.S);
							points2.Add(hideBezier.C1);
							points2.Add(hideBezier.C2);
							points2.Add(hideBezier.E);
							collectedVectorStartEndAndPointList.Add(points2);
						}

						++currentBezierIndex;
						++beziersIndex;

						// All Beziers have been used; the loop ends without setting up a next
						// Bezier.
						if (beziers.Count <= currentBezierIndex) break;
						hideBezier = beziers[currentBezierIndex];
						orgBezier = hideBezier;

						// ハイライトの表示判定
						if (hiddenLineMarkViewItem != null)
						{
							if (writeBezierDivdeEnd || halfTrim)
							{
								// The gap started on the previous Bezier, so its end is sought on
								// this one and later marks on it may be merged into the same gap.
								hiddenMarkcutPosition = GetPrimitivesCurve_GetDividePosition(hideBezier, hiddenLineMarkViewItem, true);
								if (hiddenMarkcutPosition > 0.0)
								{
									var bezierPoints = new PointArray();
									bezierPoints.Add(hideBezier.S);
									bezierPoints.Add(hideBezier.C1);
									bezierPoints.Add(hideBezier.C2);
									bezierPoints.Add(hideBezier.E);

									var bba = bezierPoints.GetBoundingBox();
									var ba = bba.get_Plane(Box.PlaneType.XY);

									ba.Width += hiddenLineMarkViewItem.Distance * 4;
									ba.Height += hiddenLineMarkViewItem.Distance * 4;

									if (ba.ContainsPlane(hiddenLineMarkViewItem.Point) == Rectangle.ContainsRes.In)
									{
										while ((hiddenLineMarkViewItemListIndex < hiddenLineMarkViewItemList.Count) && (hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex].LineNo <= currentBezierIndex))
										{
											// A mark is merged only if its gap starts on this
											// Bezier before the current resume position and its
											// point is inside its own grown box.
											var midPos = GetPrimitivesCurve_GetDividePosition(hideBezier, hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex], false);
											if (midPos <= 0.0 || hiddenMarkcutPosition <= midPos)
											{
												break;
											}

											var bbb = bezierPoints.GetBoundingBox();
											var bb = bbb.get_Plane(Box.PlaneType.XY);

											bb.Width += hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex].Distance * 4;
											bb.Height += hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex].Distance * 4;

											if (bb.ContainsPlane(hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex].Point) != Rectangle.ContainsRes.In)
											{
												break;
											}

											hiddenMarkcutPosition = GetPrimitivesCurve_GetDividePosition(hideBezier, hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex], true);
											hiddenLineMarkViewItem = hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex];
											++hiddenLineMarkViewItemListIndex;
										}
									}
								}
								// The fresh view starts after the gap, whether or not a resume
								// position was found.
								hiddenLineMarkCreateView.VectorStart = hiddenLineMarkViewItem.Vector;
								hiddenLineMarkCreateView.MarkTypeStart = hiddenLineMarkViewItem.MarkType;

								if (hiddenLineMarkViewItemListIndex < hiddenLineMarkViewItemList.Count)
								{
									hiddenLineMarkViewItem = hiddenLineMarkViewItemList[hiddenLineMarkViewItemListIndex];
									++hiddenLineMarkViewItemListIndex;
								}
								else
								{
									hiddenLineMarkViewItem = null;
								}
							}
						}
					}
				}
				while (beziers.Count > currentBezierIndex);
			}

			// Without a surface nothing was transformed, so nothing needs mapping back.
			if (drawingSurface != null)
			{
				// LayoutDeviceに ここから
				for (var k = 0; k < collectedVectorStartEndAndPointList.Count; ++k) collectedVectorStartEndAndPointList[k] *= drawingSurface.TransformReverseMatrix;
				foreach (var h in hiddenLineMarkCreateViewList)
				{
					h.VectorStart *= drawingSurface.TransformReverseMatrix;
					h.VectorEnd *= drawingSurface.TransformReverseMatrix;
				}
				// LayoutDeviceに ここまで

				var m = drawingSurface.TransformMatrix;
				// HiddenFlag is evaluated only when the transformed Z axis passes IsNearXY and
				// points to positive Z; otherwise every flag keeps its default.
				var tz = Point.ZVector * m;

				if (tz.IsNearXY() && (tz.Z > 0))
				{
					for (var i = 0; i < collectedVectorStartEndAndPointList.Count; ++i)
					{
						var
							points2 = collectedVectorStartEndAndPointList[i];
						var b = new Bezier();
						b.S = points2[0];
						b.C1 = points2[1];
						b.C2 = points2[2];
						b.E = points2[3];
						// Each segment is tested at its parameter 0.5 point against the surface's
						// hidden-line ranges.
						var point = b.Lerp(0.5);
						hiddenLineMarkCreateViewList[i].HiddenFlag = ContainsPointInHiddenLineRanges(drawingSurface, point);
					}
				}
			}

			// The article mark ids are fetched before trimming because SymbolTrimToBezier receives
			// them too.
			var articleMarkIds = GetArticleMarkIDList();

			var orgBeziers = new List<PointArray>();
			// Deep copies of the segments are kept before the symbol trim, as a fallback if
			// trimming leaves nothing.
			foreach (var collectedVectorStartEndAndPoint in collectedVectorStartEndAndPointList) orgBeziers.Add(collectedVectorStartEndAndPoint.Clone());

			SymbolTrimToBezier(drawingSurface, sPrims, ePrims, collectedVectorStartEndAndPointList, hiddenLineMarkCreateViewList, articleMarkIds);

			// A missing entity counts as the same height, so no vertical connector is drawn on
			// that side.
			var isSameZHeightOfStartEntity = (sEntity == null) || Calc.IsNearValue(sEntity.BasePoint.Z, BasePoint.Z);
			var isSameZHeightOfEndEntity = (eEntity == null) || Calc.IsNearValue(eEntity.BasePoint.Z, BasePoint.Z);

			var iStart = -1;
			var iEnd = -1;
			var ptsCount = 0;
			// iStart and iEnd are the first and last segments still holding points; connector
			// lines attach only to them.
			for (var i = 0; i < collectedVectorStartEndAndPointList.Count; ++i)
			{
				var isEmpty = (collectedVectorStartEndAndPointList[i] == null) || (collectedVectorStartEndAndPointList[i].Count == 0);
				if (isEmpty == false)
				{
					ptsCount += collectedVectorStartEndAndPointList[i].Count;
					if (iStart == -1) iStart = i;
					iEnd = i;
				}
			}

			//電線が表示されなかったので電線を強制表示にする
			if (ptsCount == 0)
			{
				// Every segment was trimmed to nothing, so the untrimmed copies are drawn instead
				// and cover the whole index range.
				collectedVectorStartEndAndPointList = orgBeziers;
				iStart = 0;
				iEnd = orgBeziers.Count - 1;
			}

			ClipAndZoneCheckMode(drawingSurface, clipCheck, ref checkMode, ref fixzone);
			System.Drawing.Color fixZoneColor = default;
			System.Drawing.Color moveColor = default;
			// fixZoneColor stays default unless IsFixZoneOfCheckMode is true, while moveColor is
			// set whenever fixzone is on.
			if (fixzone)
			{
				if (IsFixZoneOfCheckMode()) fixZoneColor = GetDisplayCheckColor();

				moveColor = GetDisplayCheckColor(false);
			}

			var fPrimitives = new PrimitiveList();

			for (var i = 0; i < collectedVectorStartEndAndPointList.Count; ++i)
			{
				var points2 = collectedVectorStartEndAndPointList[i];
				// Segments emptied by the symbol trim are skipped, and later code reads control
				// points 0 to 3, so at least four are required.
				if ((points2 == null) || (points2.Count < 4)) continue;

				var ep = new Primitives.ElectricWire();
				ep.EraseBackground = true;
				ep.PenColor = PenColor;
				ep.PenWidth = PenWidth;
				ep.PenPattern = PenPattern;
				ep.CGColor = CGColor;
				ep.Normal = Normal;
				ep.IsCurve = true;

				foreach (Point point in points2) ep.Add(point);

				Primitives.Line prim_HL_Start = null;

				// The first segment of a wire not linked to a start symbol takes the configured
				// start mark, sized from the mark setting for markDenominator.
				if ((i == 0) && !IsLinkedSymbolS && (OmitMarkTypeS != ElectricWireMark.Type.None))
				{
					var markType = (DC.ElectricWireMark.Type)OmitMarkTypeS;
					var key = GetMarkSizeKeyByType(markType.ToString());

					ep.MarkTypeS = OmitMarkTypeS;
					ep.MarkSizeS.Length = WiringMarkSetting.GetMarkLength(key, markDenominator);
					ep.MarkSizeS.Width = WiringMarkSetting.GetMarkWidth(key, markDenominator);
					ep.MarkSizeS.Diameter = WiringMarkSetting.GetMarkDiameter(key, markDenominator);
				}

				// A hidden-line mark at the segment start is drawn as a separate line primitive,
				// while any other mark type is set on the wire itself and replaces the start mark
				// set just above.
				if (hiddenLineMarkCreateViewList[i].HiddenFlag == false)
				{
					var h = hiddenLineMarkCreateViewList[i];
					var mt = h.MarkTypeStart;

					if (mt == ElectricWireMark.Type.HLMark)
					{
						var p = points2[0];
						prim_HL_Start = GetPrimitives_HiddenLine(drawingSurface, markDenominator, p, h.VectorStart, ep.PenColor);
					}
					else if (mt != ElectricWireMark.Type.None)
					{
						var key = GetMarkSizeKeyByType(mt.ToString());

						ep.MarkTypeS = h.MarkTypeStart;
						ep.MarkSizeS.Length = WiringMarkSetting.GetMarkLength(key, markDenominator);
						ep.MarkSizeS.Width = WiringMarkSetting.GetMarkWidth(key, markDenominator);
						ep.MarkSizeS.Diameter = WiringMarkSetting.GetMarkDiameter(key, markDenominator);
						ep.MarkVectorS = h.VectorStart;
					}
				}

				Primitives.Line prim_HL_End = null;

				// The end side mirrors the start side, using the last segment and the last control
				// point.
				if ((i == (collectedVectorStartEndAndPointList.Count - 1)) && !IsLinkedSymbolE && (OmitMarkTypeE != ElectricWireMark.Type.None))
				{
					var markType = (DC.ElectricWireMark.Type)OmitMarkTypeE;
					var key = GetMarkSizeKeyByType(markType.ToString());

					ep.MarkTypeE = OmitMarkTypeE;
					ep.MarkSizeE.Length = WiringMarkSetting.GetMarkLength(key, markDenominator);
					ep.MarkSizeE.Width = WiringMarkSetting.GetMarkWidth(key, markDenominator);
					ep.MarkSizeE.Diameter = WiringMarkSetting.GetMarkDiameter(key, markDenominator);
				}

				if (hiddenLineMarkCreateViewList[i].HiddenFlag == false)
				{
					var h = hiddenLineMarkCreateViewList[i];
					var mt = h.MarkTypeEnd;

					if (mt == ElectricWireMark.Type.HLMark)
					{
						var p = points2[points2.Count - 1];
						prim_HL_End = GetPrimitives_HiddenLine(drawingSurface, markDenominator, p, h.VectorEnd, ep.PenColor);
					}
					else if (mt != ElectricWireMark.Type.None)
					{
						var key = GetMarkSizeKeyByType(mt.ToString());

						ep.MarkTypeE = h.MarkTypeEnd;
						ep.MarkSizeE.Length = WiringMarkSetting.GetMarkLength(key, markDenominator);
						ep.MarkSizeE.Width = WiringMarkSetting.GetMarkWidth(key, markDenominator);
						ep.MarkSizeE.Diameter = WiringMarkSetting.GetMarkDiameter(key, markDenominator);
						ep.MarkVectorE = h.VectorEnd;
					}
				}

				// With no start entity the start mark is removed when the first control leg, after
				// the surface transform, is parallel to the Z axis; this runs for every segment.
				if (sEntity == null)
				{
					var p = ep.Points[0];
					var t = ep.Points[1] - p;
					var ut = t.UnitVector();

					ut *= drawingSurface.TransformMatrix;
					if (ut.IsParallel(Point.ZVector)) ep.MarkTypeS = ElectricWireMark.Type.None;
				}

				if (eEntity == null)
				{
					var pointsCount = ep.Count;
					var p = ep.Points[pointsCount - 1];
					var t = ep.Points[pointsCount - 2] - p;
					var ut = t.UnitVector();

					ut *= drawingSurface.TransformMatrix;
					if (ut.IsParallel(Point.ZVector)) ep.MarkTypeE = ElectricWireMark.Type.None;
				}

				// Combines the wire with the optional hidden-line end pieces into this segment's
				// primitive list.
				var prim = GetPrimitive_Connector(drawingSurface, ep, prim_HL_Start, prim_HL_End, checkMode, ref clipped, fixzone, fixZoneColor, moveColor);

				if (hiddenLineMarkCreateViewList[i].HiddenFlag)
					foreach (var primitive in prim)
						SetHideAreaMode(primitive);

				// 始点側接続線を描画
				if ((sEntity != null) && (i == iStart) && !isSameZHeightOfStartEntity)
				{
					// The vertical start connector goes from the wire start projected to the start
					// entity's height down to the wire start, and is skipped when the two points
					// nearly coincide.
					var projectP = ProjectForConnectedHeight(sEntity, ep.Points[0]);

					if (projectP.IsNear(ep.Points[0]) == false)
					{
						var startConnectorLine = new Primitives.ElectricWire();
						startConnectorLine.EraseBackground = ep.EraseBackground;
						startConnectorLine.PenColor = ep.PenColor;
						startConnectorLine.PenWidth = ep.PenWidth;
						startConnectorLine.PenPattern = ep.PenPattern;
						startConnectorLine.CGColor = ep.CGColor;
						startConnectorLine.IsCurve = false;
						startConnectorLine.Normal = Point.YVector;
						startConnectorLine.Add(projectP);
						startConnectorLine.Add(ep.Points[0]);

						var startConnectorPrim = GetPrimitiveVerticalLine_Connector(drawingSurface, startConnectorLine, ep, checkMode, ref clipped, fixzone, fixZoneColor, moveColor, true);

						// Connector primitives are inserted at the front in their own order, so
						// they come before the wire's primitives.
						var index = 0;
						foreach (var startConnectorEntityPrim in startConnectorPrim)
						{
							prim.Insert(index, startConnectorEntityPrim);
							++index;
						}
					}
				}

				// 終点側接続線を描画
				if ((eEntity != null) && (i == iEnd))
				{
					if (isSameZHeightOfEndEntity == false)
					{
						var ptsEndIndex = ep.Count - 1;
						// projectP decides only whether a connector is needed; the drawn line's
						// top point comes from Plane.Project of the entity base point along
						// Normal.
						var projectP = ProjectForConnectedHeight(eEntity, ep.Points[ptsEndIndex]);

						//終点座標の真値
						var lastP = ep.Points[ptsEndIndex];

						if (projectP.IsNear(lastP) == false)
						{
							var topLine = new Primitives.ElectricWire();
							topLine.EraseBackground = ep.EraseBackground;
							topLine.PenColor = ep.PenColor;
							topLine.PenWidth = ep.PenWidth;
							topLine.PenPattern = ep.PenPattern;
							topLine.CGColor = ep.CGColor;
							topLine.IsCurve = false;
							topLine.Normal = Point.YVector;

							//上の表示縦線
							topLine.Add(Plane.Project(eEntity.BasePoint, Normal, ep.Points[ep.Count - 1]));

							//下の表示縦線
							topLine.Add(ep.Points[ep.Count - 1]);

							// The end connector is appended after the wire's primitives.
							var topLinePrim = GetPrimitiveVerticalLine_Connector(drawingSurface, topLine, ep, checkMode, ref clipped, fixzone, fixZoneColor, moveColor, false);
							prim.AddRange(topLinePrim);
						}
					}

					//ハイライト描画
					if (hiddenLineMarkCreateViewList[i].HiddenFlag == false)
						if (drawingSurface.Type != DrawingSurfaceType.FacilityWindow &&
						    drawingSurface.Type != DrawingSurfaceType.LayoutWindow &&
						    drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.OnCreating)
						{
							var ph = GetDisplayPenPattern(drawingSurface);
							// Pen pattern 1 is solid, so the extra solid piece is only drawn for
							// patterned pens.
							if (ph != 1)
							{
								var pattern = Database.Patterns[ph];
								if (pattern != null)
								{
									// The control points are reversed, so trimming from the start
									// keeps the piece ending at the wire's last point.
									var bzr = new Bezier();
									bzr.S = ep.Points[3];
									bzr.C1 = ep.Points[2];
									bzr.C2 = ep.Points[1];
									bzr.E = ep.Points[0];
									// Curve length approximated from Divide(24).
									var blength = bzr.Divide(24).GetTotalLength();

									var opeLength = 2 / drawingSurface.TransformScale;
									var patLength = pattern.Pattern[0];
									// The piece is the shorter of the first pattern element and 2
									// units, both divided by TransformScale, taken as a fraction
									// of the curve length; e.g. scale 0.5, element 3, length 40
									// gives min(6, 4) / 40 = 0.1.
									var b = System.Math.Min(patLength / drawingSurface.TransformScale, opeLength) / blength;
									// If the fraction reaches 1 the whole curve is used.
									if (b < 1.0) bzr = bzr.Trim(b, false);

									var se = new Primitives.ElectricWire();
									se.PenColor = ep.PenColor;
									se.PenWidth = ep.PenWidth;
									se.PenPattern = 1; //solid line
									se.CGColor = ep.CGColor;
									se.Normal = ep.Normal;
									se.IsCurve = true;
									se.Add(bzr.S);
									se.Add(bzr.C1);
									se.Add(bzr.C2);
									se.Add(bzr.E);

									var prHL = GetPrimitive_Connector(drawingSurface, se, null, null, checkMode, ref clipped, fixzone, fixZoneColor, moveColor);

									prim.AddRange(prHL);
								}
							}
						}
				}

				fPrimitives.AddRange(prim);
			}
			// Article marks and the rubber polyline go after all wire segments.
			fPrimitives.AddRange(GetPrimitives_ArticleMarks(drawingSurface, markDenominator, articleMarkIds, checkMode, fixzone));
			AddRubberPolylinePrimitive(drawingSurface, fPrimitives, points);

			return fPrimitives;
		}

		/// <summary>
		/// Returns the Bezier parameter where the curve crosses one edge of a mark's gap, or -1
		/// when it does not. latter selects the edge ahead of the mark point along its direction,
		/// otherwise the edge behind it.
		/// </summary>
		private double GetPrimitivesCurve_GetDividePosition(Bezier bezier, HiddenLineMarkViewItem hiddenLineMarkViewItem, bool latter)
		{
			var rsmallest = -1.0;
			var e = 0.0;

			var zAxis = Normal;
			// The offset direction is perpendicular to both the mark Vector and the wire Normal,
			// flipped when Point.Valvavan with the mark Tangent is negative.
			var cross = Point.Cross(hiddenLineMarkViewItem.Vector, zAxis);
			var dirPt = cross.UnitVector();

			var tangentPt = hiddenLineMarkViewItem.Tangent;
			if (Point.Valvavan(dirPt, tangentPt) < 0.0) dirPt.Reverse();

			var point = hiddenLineMarkViewItem.Point;
			var crossPointP = hiddenLineMarkViewItem.Point;

			// Each edge lies half of Distance from the mark point, e.g. Distance 10, direction (1,
			// 0) and point (100, 50) give (105, 50) for latter and (95, 50) otherwise.
			if (latter)
			{
				var latterCrossPointVec = dirPt * hiddenLineMarkViewItem.Distance * 0.5;
				crossPointP += latterCrossPointVec;
			}
			else
			{
				var formerCrossPointVec = dirPt * hiddenLineMarkViewItem.Distance * 0.5;
				crossPointP -= formerCrossPointVec;
			}

			var vector = hiddenLineMarkViewItem.Vector;
			// The edge is the line through the offset point in the mark Vector's direction.
			var crossPointP2 = crossPointP + vector;
			foreach (var position in bezier.GetCrossPointProjectInterpolaterXY(crossPointP, crossPointP2))
			{
				var vector2 = hiddenLineMarkViewItem.Tangent;
				// Crossings where Point.Valvavan of the curve tangent and the mark Tangent is
				// negative are ignored.
				var flag = Point.Valvavan(bezier.Tangent(position), vector2) < 0.0;
				if (!flag)
				{
					// Among the remaining crossings, the one whose curve point is closest in XY to
					// the mark point wins.
					flag = rsmallest < 0.0;
					double lerpDistance;

					if (flag)
					{
						rsmallest = position;
						var lerpP = bezier.Lerp(position);
						e = point.DistanceXY(lerpP);
					}
					else
					{
						var lerpP = bezier.Lerp(position);
						lerpDistance = point.DistanceXY(lerpP);

						if (lerpDistance < e)
						{
							rsmallest = position;
							e = lerpDistance;
						}
					}
				}
			}

			return rsmallest;
		}

		/// <summary>
		/// Switches a primitive to line painting and sets its show, hide and hidden-line flags for
		/// drawing inside a hidden range.
		/// </summary>
		private void SetHideAreaMode(Primitives.Primitive prim)
		{
			prim.Paint = PaintFlags.Line;
			prim.NoneShowPart = false;
			prim.NoneHidePart = true;
			prim.HideShowPart = true;
			prim.HL_NoneHiddenLine = true;
			prim.HL_NoneHideMesh = true;
			prim.HL_NoneGapHideMesh = true;
			prim.HL_NoneCrossLineMesh = true;
			prim.HL_NoneHideMeshInEntity = true;
			prim.HL_NoneCrossLineMeshInEntity = true;
			prim.HL_NotHiddenInEntity = true;
		}
	}
}
