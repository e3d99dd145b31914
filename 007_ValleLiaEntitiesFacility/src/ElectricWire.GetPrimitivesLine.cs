/*
 * Builds the drawable primitives for one electric wire route. The route points are scaled into
 * drawing-surface space and split into straight or Bezier segments, each with a hidden-line mark
 * view. The segments are then mapped back to model space and trimmed against the start and end
 * symbol primitives. Each remaining segment becomes a wire primitive with its end marks, is
 * reversed when needed, and goes through GetPrimitive_Connector for clipping and check colours.
 * primitivesLineList, curveList and tagHiddenLineMarkCreateViewList are read with the same segment
 * index throughout, so they must stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Application = ValleLia.Application;
using Line = ValleLia.Primitives.Line;
using Point = ValleLia.Math.Point;
using Polyline = ValleLia.Primitives.Polyline;
using Bezier = ValleLia.Math.Bezier;

namespace ValleLia.Entities.Facility
{
	public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
	{
		/// <summary>
		/// Returns every primitive for the route in one list. clipped is passed by reference into
		/// each connector call, so any of those calls can set it. sPrims and ePrims are used only
		/// by the symbol trimming step.
		/// </summary>
		private PrimitiveList GetPrimitivesLine(
			IDrawingSurface drawingSurface,
			double markDenominator,
			PointArray points,
			Primitives.Primitives sPrims,
			Primitives.Primitives ePrims,
			List<HiddenLineMarkViewItem> hiddenLineMarkViewItemList,
			FacilityEntity sEntity,
			FacilityEntity eEntity,
		ElectricWireHeightSymbol sHeightSymbol,
		ElectricWireHeightSymbol eHeightSymbol,
		bool clipCheck, ref bool clipped)
		{
			// ClipAndZoneCheckMode fills ok and err further down. Every later connector call then
			// uses them to choose clipping and check colouring.
			bool ok = false, err = false;
			var tagHiddenLineMarkCreateViewList = new List<TagHiddenLineMarkCreateView>();
			var hiddenLinePoints = new List<Point>();
			var curveList = new List<bool>();

			// 図面拡大縮小を考慮し、あらかじめ頂点を座標変換しておく
			// 図形判定は図面拡大縮尺後に行われるため、図面拡大縮尺倍率をかける
			PointArray points2 = points.Clone();
			// Only the clone is scaled. The original points stay in model space, and their count
			// is read again later when deciding whether to reverse a segment.
			if (drawingSurface is not null)
			{
				points2 *= drawingSurface.TransformMatrix;
			}

			// 取り回し図形完成
			var primitivesLineList = GetPrimitivesLine_CreatePointsList(
				drawingSurface,
				markDenominator,
				hiddenLineMarkViewItemList,
				points2,
				sEntity,
				eEntity,
				hiddenLinePoints,
				curveList,
				tagHiddenLineMarkCreateViewList);

			// 非表示マーカー予測
			if (drawingSurface is not null)
			{

				// 図面拡大縮尺復元
				for (var n = 0; n < primitivesLineList.Count; n++)
				{
					// The segments are returned to model space. The mark vectors are transformed
					// the same way so their directions still match the segments they belong to.
					primitivesLineList[n] *= drawingSurface.TransformReverseMatrix;
				}
				foreach (var items in tagHiddenLineMarkCreateViewList)
				{
					items.VectorStart *= drawingSurface.TransformReverseMatrix;
					items.VectorEnd *= drawingSurface.TransformReverseMatrix;
				}

				// Hidden-mark prediction runs only when the surface's transformed Z vector passes
				// IsNearXY and still points toward positive Z. In any other case each HiddenFlag
				// keeps the value that segmentation gave it.
				var drawingSurfaceVector = Point.ZVector * drawingSurface.TransformMatrix;
				if (drawingSurfaceVector.IsNearXY() && drawingSurfaceVector.Z > 0.0)
				{
					int i;
					for (i = 0; i < primitivesLineList.Count; i++)
					{

						var vertics = primitivesLineList[i];
						// For a curve, the four points are read as start, two controls and end,
						// and the point at t = 0.5 is tested. For a straight segment, the midpoint
						// of its first two points is tested. Segments with fewer than two points
						// are left as they are.
						if (curveList[i])
						{
							var bezier = new Bezier();
							bezier.S = vertics[0];
							bezier.C1 = vertics[1];
							bezier.C2 = vertics[2];
							bezier.E = vertics[3];
							var point = bezier.Lerp(0.5);
							tagHiddenLineMarkCreateViewList[i].HiddenFlag = ContainsPointInHiddenLineRanges(drawingSurface, point);
						}
						else
						{
							if (!(primitivesLineList[i].Count < 2))
							{
								var point = (vertics[0] + vertics[1]) * 0.5;
								tagHiddenLineMarkCreateViewList[i].HiddenFlag = ContainsPointInHiddenLineRanges(drawingSurface, point);
							}
						}
					}
				}
			}

			// 取り回し強調マーク
			var articleMarkBranchIDList = this.GetArticleMarkIDList();

			// 記伝の座標を保存
			var primLines = new List<PointArray>();
			// These copies are taken before trimming. If trimming empties every segment, this
			// untrimmed geometry is used instead.
			foreach (var points4 in primitivesLineList)
			{
				primLines.Add(points4.Clone());
			}

			// 取り回し線トリミング前　引数のみでトリミングの判定する　図面拡大縮尺考慮済み
			this.SymbolTrimToLine(
				drawingSurface,
				sPrims,
				ePrims,
				primitivesLineList,
				curveList,
				tagHiddenLineMarkCreateViewList,
				articleMarkBranchIDList
				);

			// 接続先の高さが同じかどうか
			var isConnectLine2Node = sEntity is null || Math.Calc.IsNearValue(sEntity.BasePoint.Z, this.BasePoint.Z);
			// A missing entity counts as being at the same height. No vertical connector line is
			// then drawn at that end.
			var isConnectLine2Symbol = eEntity is null || Math.Calc.IsNearValue(eEntity.BasePoint.Z, this.BasePoint.Z);
			var polylineID = -1;
			var lastPolylineID = -1;
			var arrayCount = 0;
			var count = 0;
			// After this loop, polylineID is the first non-empty segment, lastPolylineID is the
			// last one, and arrayCount is the total number of points. For example, point counts
			// [0, 3, 2] give polylineID 1, lastPolylineID 2 and arrayCount 5.
			while (count < primitivesLineList.Count)
			{
				if (primitivesLineList[count] is not null && (primitivesLineList[count].Count != 0))
				{
					arrayCount += primitivesLineList[count].Count;
					polylineID = polylineID != -1 ? polylineID : count;
					lastPolylineID = count;
				}

				count++;
			}

			// When trimming removed every point, the saved copies are used instead, and the first
			// and last entries are treated as the ends.
			if (arrayCount == 0)
			{
				primitivesLineList = primLines;
				polylineID = 0;
				lastPolylineID = primLines.Count - 1;
			}

			// クリップと領域チェックモード
			ClipAndZoneCheckMode(drawingSurface, clipCheck, ref ok, ref err);

			// 領域・クリップチェックカラー
			Color clipCheckColor = default, zoneCheckColor = default;
			// The check colours are set only when err is true. The clip colour is additionally set
			// only in fixed zone-check mode. Otherwise both keep their default values.
			if (err)
			{
				// 領域チェック描画色
				if (this.IsFixZoneOfCheckMode())
				{
					clipCheckColor = GetDisplayCheckColor();
				}

				zoneCheckColor = GetDisplayCheckColor(false);
			}

			var primitiveLines = new PrimitiveList();

			// 取り回し線ラバー表示
			if (Application.get_Debug("電気配線_ラバー表示"))
			{
				// This debug display draws the trimmed segment geometry with fixed pen values. It
				// is added before the real wire primitives.
				if (drawingSurface is not null)
				{
					for (var i = 0; i < primitivesLineList.Count; i++)
					{
						var rubberPoints = primitivesLineList[i];
						if (rubberPoints is not null && rubberPoints.Count >= 2)
						{
							var polylineTemp = new Polyline();
							polylineTemp.PenColor = 11;
							polylineTemp.PenWidth = 1;
							polylineTemp.PenPattern = 24;
							polylineTemp.CGColor = this.CGColor;
							polylineTemp.Points.Add(rubberPoints);
							primitiveLines.Add(polylineTemp);
						}
					}
				}
			}

			// This ends as the index of the last curve segment, or -1 when there is no curve.
			// Segments after that index are reversed further below.
			var primitivesLineList2Index = -1;
			for (var i = 0; i < primitivesLineList.Count; i++)
			{
				if (curveList[i])
				{
					primitivesLineList2Index = i;
				}
			}

			for (var startCount = 0; startCount < primitivesLineList.Count; startCount++)
			{
				var primitiveLine = primitivesLineList[startCount];
				// Segments with fewer than two points are skipped. Because of this, later code can
				// read the first two points without checking.
				if (primitiveLine is null || primitiveLine.Count < 2)
				{
					continue;
				}

				var electricWire = new ValleLia.Primitives.ElectricWire();
				electricWire.EraseBackground = true;
				electricWire.PenColor = this.PenColor;
				electricWire.PenWidth = this.PenWidth;
				electricWire.PenPattern = this.PenPattern;
				electricWire.CGColor = this.CGColor;

				electricWire.Normal = Normal;
				electricWire.IsCurve = curveList[startCount];
				electricWire.BendRadius = BendRadius;

				// 情報ローカル保持
				foreach (Point item in primitiveLine)
				{
					electricWire.Add(item);
				}

				// 記号に接続していない端には省略マーカーを設定
				if (startCount == 0 && !IsLinkedSymbolS)
				{
					// At an unlinked first end, a zero-length line at the first point is passed to
					// the clip test. If any result comes back, the omit mark type and its sizes,
					// scaled by markDenominator, are set on the start.
					var p2 = primitiveLine[0];
					var p1 = primitiveLine[0]; // 同じ
					var line = new Math.Line(p1, p2);
					if (GetClipLineResult(ClipCutType, false, line, drawingSurface, ok).Count > 0)
					{
						var argMarkSizeKey = GetMarkSizeKeyByType(OmitMarkTypeS.ToString());
						electricWire.MarkTypeS = OmitMarkTypeS;
						electricWire.MarkSizeS.Length = base.WiringMarkSetting.GetMarkLength(argMarkSizeKey, markDenominator);
						electricWire.MarkSizeS.Width = base.WiringMarkSetting.GetMarkWidth(argMarkSizeKey, markDenominator);
						electricWire.MarkSizeS.Diameter = base.WiringMarkSetting.GetMarkDiameter(argMarkSizeKey, markDenominator);
					}
				}

				if (startCount == primitivesLineList.Count - 1 && !IsLinkedSymbolE)
				{
					var p1 = primitiveLine[primitiveLine.Count - 1];
					var p2 = primitiveLine[primitiveLine.Count - 1];
					var line = new Math.Line(p1, p2);
					if (GetClipLineResult(ClipCutType, false, line, drawingSurface, ok).Count > 0)
					{
						var argMarkSizeKey = GetMarkSizeKeyByType(OmitMarkTypeE.ToString());
						electricWire.MarkTypeE = OmitMarkTypeE;
						electricWire.MarkSizeE.Length = base.WiringMarkSetting.GetMarkLength(argMarkSizeKey, markDenominator);
						electricWire.MarkSizeE.Width = base.WiringMarkSetting.GetMarkWidth(argMarkSizeKey, markDenominator);
						electricWire.MarkSizeE.Diameter = base.WiringMarkSetting.GetMarkDiameter(argMarkSizeKey, markDenominator);
					}
				}

				Primitives.Line markLineS = null;
				// This runs only for segments that are not hidden. A Hide type creates a separate
				// hidden-line primitive and does not put a mark on the wire. Any other type except
				// None sets the start mark and its vector, replacing an omit mark set above.
				if (!tagHiddenLineMarkCreateViewList[startCount].HiddenFlag)
				{
					var markView = tagHiddenLineMarkCreateViewList[startCount];
					if (markView.MarkTypeStart == ElectricWireMark.Type.Hide)
					{
						markLineS = GetPrimitives_HiddenLine(drawingSurface, markDenominator, primitiveLine[0], markView.VectorStart, electricWire.PenColor);
					}
					else if (markView.MarkTypeStart != ElectricWireMark.Type.None)
					{
						var argMarkSizeKey = GetMarkSizeKeyByType(markView.MarkTypeStart.ToString());

						electricWire.MarkTypeS = markView.MarkTypeStart;
						electricWire.MarkSizeS.Length = base.WiringMarkSetting.GetMarkLength(argMarkSizeKey, markDenominator);
						electricWire.MarkSizeS.Width = base.WiringMarkSetting.GetMarkWidth(argMarkSizeKey, markDenominator);
						electricWire.MarkSizeS.Diameter = base.WiringMarkSetting.GetMarkDiameter(argMarkSizeKey, markDenominator);
						electricWire.MarkVectorS = markView.VectorStart;
					}
				}

				// This mirrors the start-mark handling above, using the last point, MarkTypeEnd
				// and VectorEnd.
				Primitives.Line markLineE = null;
				if (!tagHiddenLineMarkCreateViewList[startCount].HiddenFlag)
				{
					var markView = tagHiddenLineMarkCreateViewList[startCount];
					if (markView.MarkTypeEnd == ElectricWireMark.Type.Hide)
					{
						markLineE = GetPrimitives_HiddenLine(drawingSurface, markDenominator, primitiveLine[primitiveLine.Count - 1], markView.VectorEnd, electricWire.PenColor);
					}
					else if (markView.MarkTypeEnd != ElectricWireMark.Type.None)
					{
						var argMarkSizeKey = GetMarkSizeKeyByType(markView.MarkTypeEnd.ToString());

						electricWire.MarkTypeE = markView.MarkTypeEnd;
						electricWire.MarkSizeE.Length = base.WiringMarkSetting.GetMarkLength(argMarkSizeKey, markDenominator);
						electricWire.MarkSizeE.Width = base.WiringMarkSetting.GetMarkWidth(argMarkSizeKey, markDenominator);
						electricWire.MarkSizeE.Diameter = base.WiringMarkSetting.GetMarkDiameter(argMarkSizeKey, markDenominator);
						electricWire.MarkVectorE = markView.VectorEnd;
					}
				}

				// 接続器のベクトル判定　電線の端が技術基準に守っているなら線マーカーを出さないように
				if (sEntity is null)
				{
					var p1 = electricWire.Points[0];
					var p2 = electricWire.Points[1];
					var unitVector = (p2 - p1).UnitVector();
					unitVector *= drawingSurface.TransformMatrix;//拡大縮尺の影響があるので
					var v = Point.ZVector;
					if (unitVector.IsParallel(v))
					{
						electricWire.MarkTypeS = ElectricWireMark.Type.None; // 技術基準に守っているとき
					}
				}

				// This mirrors the start check, using the last edge, taken from the last point
				// back to the one before it.
				if (eEntity is null)
				{
					var i = electricWire.Count - 1;
					var p1 = electricWire.Points[i];
					var p2 = electricWire.Points[i - 1];
					var unitVector = (p2 - p1).UnitVector();
					unitVector *= drawingSurface.TransformMatrix;
					var v = Point.ZVector;
					if (unitVector.IsParallel(v))
					{
						electricWire.MarkTypeE = ElectricWireMark.Type.None; // 技術基準に守っているとき
					}
				}

				var reverse = false;
				// A segment is reversed if it comes after the last curve, or if the route has two
				// points with only an end entity. The hidden-line primitives are swapped with it
				// so they stay at the same physical ends.
				if ((startCount > primitivesLineList2Index && primitivesLineList2Index >= 0) || (points.Count == 2 && sEntity is null && eEntity is not null))
				// 取り回し線の向きを反転
				{
					reverse = true;
					electricWire.Reverse();
					var lineTmp = markLineS;
					markLineS = markLineE;
					markLineE = lineTmp;
				}

				var psPrimList = GetPrimitive_Connector(drawingSurface, electricWire, markLineS, markLineE, ok, ref clipped, err, clipCheckColor, zoneCheckColor);
				// In a hidden segment, every primitive returned by the connector, including clip
				// results, is switched to hide-area mode.
				if (tagHiddenLineMarkCreateViewList[startCount].HiddenFlag)
				{
					// 非表示領域モードの設定
					foreach (var item in psPrimList)
					{
						SetHideAreaMode(item);
					}
				}

				if (sEntity is not null)
				{
					// Only the first non-empty segment gets the vertical start line, and only when
					// the start entity's height differs and its projection really moves the first
					// point. The vertical line's primitives are inserted at the front, in order,
					// so they come before the wire.
					if (startCount == polylineID && !isConnectLine2Node)
					{
						var markStart1 = electricWire.Points[0];
						var projectStart1 = this.ProjectForConnectedHeight(sEntity, markStart1);
						var checkProjectStart2 = electricWire.Points[0];
						if (!(projectStart1.IsNear(checkProjectStart2)))
						{
							var verticalPrimLine = new ValleLia.Primitives.ElectricWire();
							verticalPrimLine.EraseBackground = electricWire.EraseBackground;
							verticalPrimLine.PenColor = electricWire.PenColor;
							verticalPrimLine.PenWidth = electricWire.PenWidth;
							verticalPrimLine.PenPattern = electricWire.PenPattern;
							verticalPrimLine.CGColor = electricWire.CGColor;
							verticalPrimLine.IsCurve = false;
							// 引数のプリミティブの平面図に対して垂直
							verticalPrimLine.Normal = Point.YVector;
							verticalPrimLine.Add(projectStart1);
							var s = electricWire.Points[0];
							verticalPrimLine.Add(s);

							var verticalPrim = GetPrimitiveVerticalLine_Connector(drawingSurface, verticalPrimLine, electricWire, ok, ref clipped, err, clipCheckColor, zoneCheckColor, true);
							var j = 0;
							foreach (var psPrim in verticalPrim)
							{
								psPrimList.Insert(j, psPrim);
								j++;
							}
						}
					}
				}

				// 接続器高さ線算出
				if ((eEntity is not null) || (eHeightSymbol is not null))
				{
					if (startCount == lastPolylineID)
					{
						// When the segment was reversed, the route's physical end is now at the
						// first point. That is why markEnd1 switches index.
						if (!isConnectLine2Symbol && eEntity is not null)
						{
							Point markEnd1;
							if (reverse)
							{
								markEnd1 = electricWire.Points[0];
							}
							else
							{
								var i = electricWire.Count - 1;
								markEnd1 = electricWire.Points[i];
							}

							var projectEnd1 = this.ProjectForConnectedHeight(eEntity, markEnd1);
							if (!projectEnd1.IsNear(markEnd1))
							{
								var verticalPrimLine = new ValleLia.Primitives.ElectricWire();
								verticalPrimLine.EraseBackground = electricWire.EraseBackground;
								verticalPrimLine.PenColor = electricWire.PenColor;
								verticalPrimLine.PenWidth = electricWire.PenWidth;
								verticalPrimLine.PenPattern = electricWire.PenPattern;
								verticalPrimLine.CGColor = electricWire.CGColor;
								verticalPrimLine.IsCurve = false;
								// 引数のプリミティブの平面図に対して垂直
								verticalPrimLine.Normal = Point.YVector;
								verticalPrimLine.Add(projectEnd1);
								verticalPrimLine.Add(markEnd1);

								var verticalPrim = GetPrimitiveVerticalLine_Connector(drawingSurface, verticalPrimLine, electricWire, ok, ref clipped, err, clipCheckColor, zoneCheckColor, false);
								psPrimList.AddRange(verticalPrim);
							}
						}

						// The solid end tail is added only to the last segment when it is not
						// reversed, not hidden, not on a restoration or presentation surface, and
						// not in information-check mode. It is also needed only when the display
						// pattern is not 1, which is the pattern the tail itself uses.
						if (!reverse && !tagHiddenLineMarkCreateViewList[startCount].HiddenFlag && drawingSurface.Type != DrawingSurfaceType.Restoration)
						{
							if (drawingSurface.Type != DrawingSurfaceType.Presentation && drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.InfomationCheck)
							{
								var patternID = this.GetDisplayPenPattern(drawingSurface);
								if (patternID != 1)
								{
									// 技術基準に適合する離間用に点線を新たに作る
									var pattern = Database.Patterns[patternID];
									if (pattern is not null)
									{
										// The tail length is the smaller of 2 and the first
										// pattern element, each divided by TransformScale. For
										// example, scale 2 and a first element of 3 give min(1.5,
										// 1.0) = 1.0.
										var trimEndLength = 2.0 / drawingSurface.TransformScale;
										var patternE = pattern.Pattern[0];
										var patternTrimEndLength = System.Math.Min(patternE / drawingSurface.TransformScale, trimEndLength);

										var patEndWidth = patternTrimEndLength;
										if (curveList[startCount])
										{
											//曲線
											var bezier = new Bezier();
											// The curve is rebuilt in reverse so that trimming is
											// measured from the wire's end. Its length is
											// estimated from a 24-part division. The ratio of tail
											// length to that estimate trims the curve only when it
											// is below 1, so a short curve is used whole.
											bezier.S = electricWire.Points[3];
											bezier.C1 = electricWire.Points[2];
											bezier.C2 = electricWire.Points[1];
											bezier.E = electricWire.Points[0];
											var verticesW1 = bezier.Divide(24);
											var trimBezier = patEndWidth / verticesW1.GetTotalLength();
											if (trimBezier < 1)
											{
												bezier = bezier.Trim(trimBezier, false);
											}

											var electricWire1 = new ValleLia.Primitives.ElectricWire();
											electricWire1.PenColor = electricWire.PenColor;
											electricWire1.PenWidth = electricWire.PenWidth;
											electricWire1.PenPattern = 1;
											electricWire1.CGColor = electricWire.CGColor;
											electricWire1.Normal = electricWire.Normal;
											electricWire1.IsCurve = true;
											electricWire1.Add(bezier.S);
											electricWire1.Add(bezier.C1);
											electricWire1.Add(bezier.C2);
											electricWire1.Add(bezier.E);
											psPrimList.AddRange(GetPrimitive_Connector(drawingSurface, electricWire1, null, null, ok, ref clipped, err, clipCheckColor, zoneCheckColor));
										}
										else
										{
											//直線の場合
											var velticeWingL = new PointArray();

											var lastPoint = electricWire.Points[electricWire.Points.Count - 1];
											velticeWingL.Add(lastPoint);

											var vectorLength = 0.0;
											// This walks back from the last point, adding whole
											// edges until the tail length is used up. An edge that
											// matches the remainder adds its vertex. A longer edge
											// adds an interpolated point. For example, with a tail
											// of 1.0 and edges 0.4 then 2.0, the vertex at 0.4 is
											// added, followed by a point 0.6 along the next edge.
											for (var i = electricWire.Points.Count - 2; i >= 0; i += -1)
											{
												var nowPoint = velticeWingL[velticeWingL.Count - 1];
												var nowLength = electricWire.Points[i].Distance(nowPoint);
												var restLen = patEndWidth - vectorLength;
												if (Math.Calc.IsNearValue(nowLength, restLen))// 近いかどうかを調べる
												{
													var point = electricWire.Points[i];
													velticeWingL.Add(point);
													break;
												}
												else if (nowLength > restLen)
												{
													var point = velticeWingL[velticeWingL.Count - 1] + (electricWire.Points[i] - velticeWingL[velticeWingL.Count - 1]).UnitVector() * restLen;
													velticeWingL.Add(point);
													break;
												}
												else
												{
													var point = electricWire.Points[i];
													velticeWingL.Add(point);

													vectorLength += nowLength;
												}
											}
											// A tail needs at least two points to form a line. It
											// is drawn solid with pattern 1 over the end of the
											// patterned wire.
											if (velticeWingL.Count >= 2)
											{
												var electricWire1 = new ValleLia.Primitives.ElectricWire();
												electricWire1.PenColor = electricWire.PenColor;
												electricWire1.PenWidth = electricWire.PenWidth;
												electricWire1.PenPattern = 1;
												electricWire1.CGColor = electricWire.CGColor;
												electricWire1.Normal = electricWire.Normal;
												electricWire1.IsCurve = false;
												for (var i = 0; i < velticeWingL.Count; i++)
												{
													var s = velticeWingL[i];
													electricWire1.Add(s);
												}

												psPrimList.AddRange(GetPrimitive_Connector(drawingSurface, electricWire1, null, null, ok, ref clipped, err, clipCheckColor, zoneCheckColor));
											}
										}
									}
								}
							}
						}
					}
				}

				// The output order for each segment is: start vertical line, wire, end vertical
				// line, then the solid tail.
				primitiveLines.AddRange(psPrimList);
			}

			// 取り回し強調マーク
			primitiveLines.AddRange(GetPrimitives_ArticleMarks(drawingSurface, markDenominator, articleMarkBranchIDList, ok, err));

			// This keeps the entity reachable until the list is returned.
			GC.KeepAlive(this);
			return primitiveLines;
		}

	}
}
