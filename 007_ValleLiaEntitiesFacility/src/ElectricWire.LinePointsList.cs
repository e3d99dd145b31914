/*
 * Splits a wire's plan polyline into drawable pieces and opens a gap, Distance wide and centred on
 * the item's Point, at each hidden-line mark item. GetPrimitivesLine_CreatePointsList walks
 * planeLinkPoints vertex by vertex. For each step it asks
 * ValleLia.Primitives.ElectricWire.GetLineAndBend for the straight segment and any bend Bezier. It
 * consumes the items in list order and calls helpers for the near-side and far-side cut points on
 * a straight segment or a bend. Each finished piece adds one entry to four parallel lists: points,
 * an is-Bezier flag, a tangent and a mark tag, so they must always change together. Degenerate
 * pieces are then dropped and every point is projected onto the wire's plane.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Entities.Facility {
    /// <summary>
    /// 電線管、露出配管のクラス
    /// </summary>
    public partial class ElectricWire : CommonEntity,
	IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation {

	/// <summary>
	/// 露出配管の折れ線のポイント集合用所得関数
	/// </summary>
	/// <param name="drawingSurface"></param>
	/// <param name="markDenominator"></param>
	/// <param name="hiddenLineMarkViewItemList"></param>
	/// <param name="planeLinkPoints"></param>
	/// <param name="sEntity"></param>
	/// <param name="eEntity"></param>
	/// <param name="tangentList"></param>
	/// <param name="isBezierList"></param>
	/// <param name="hiddenLineMarkCreateViewList"></param>
	[SuppressMessage("ReSharper", "PossiblyImpureMethodCallOnReadonlyVariable")]
	private List<PointArray> GetPrimitivesLine_CreatePointsList(IDrawingSurface drawingSurface,
	    double markDenominator, List<HiddenLineMarkViewItem> hiddenLineMarkViewItemList,
	    PointArray planeLinkPoints, FacilityEntity sEntity, FacilityEntity eEntity,
	    List<Point> tangentList, List<bool> isBezierList,
	    List<TagHiddenLineMarkCreateView> hiddenLineMarkCreateViewList) {

	PointArray points;

	// 折れ線を構成するポイントの集合
	List<PointArray> pointsList = new List<PointArray>();

	// Tag for the piece under construction: it takes a start mark when the piece begins at a
	// far-side cut and an end mark when it ends at a near-side cut. It is pushed to
	// hiddenLineMarkCreateViewList when the piece closes and then replaced.
	TagHiddenLineMarkCreateView tag = new TagHiddenLineMarkCreateView();

	// 見え隠れ情報
	HiddenLineMarkViewItem hiddenLineMarkViewItem = null;

	// 見え隠れ情報：次に参照する位置
	int startHiddenLineMarkViewNum = 0;
	// The cursor always points one past the current item. With an empty list the current item
	// stays null, so only the plain vertex-and-bend branch runs.
	if (hiddenLineMarkViewItemList.Count > 0) {
	    hiddenLineMarkViewItem = hiddenLineMarkViewItemList[0];
	    startHiddenLineMarkViewNum = 1;
	}

	// 1つの線に相当するポイント集合
	PointArray pArray = new PointArray();

	// 円弧の中にあるときは TRUE
	bool isArc = false;

	// ポイント分
	int i = 0;

	// 折れ線の点を1つずつ処理
	if (planeLinkPoints.Count > 0) {
	    // i is advanced only by the plain branch and by the bend-remainder step of the NextArc
	    // branch. Other item passes leave i unchanged, so several items on one segment are handled
	    // at the same i on successive passes before the vertex is added.
	    do {
		Line lineMain = new Line();
		Bezier bezierMain = new Bezier();
		var arcMain = new Arc();
		int nextArcFlag = 0;
		// At i == 0 the line, Bezier and flag keep their defaults with nextArcFlag 0. From i = 1
		// index i - 1 is fetched, so an item whose LineNo is i - 1 is cut against lineMain, and a
		// nonzero flag means bezierMain holds a bend.
		if (i >= 1) {
		    // メインラインは直線か円弧
		    const int start = 1;
		    ValleLia.Primitives.ElectricWire.GetLineAndBend(Matrix.Identity, start, Point.Empty,
			bendRadius * markDenominator, Points, planeLinkPoints, i - 1, ref lineMain, ref arcMain,
			ref bezierMain, ref nextArcFlag);
		}

		// 見えがくれ情報がある場合
		if (hiddenLineMarkViewItem != null && i > hiddenLineMarkViewItem.LineNo) {
		    // NextArc items are cut on the bend as a Bezier split; the else branch cuts on the
		    // straight segment.
		    if (hiddenLineMarkViewItem.NextArc) {
			// メインラインの処理：円弧＋滑らかな線
			var wPoint = new Point();
			var tangent = new Point();
			var isOnArcPoint = true;
			var divPos = -1.0;
			// isOnArcPoint stays true both when the bend is crossed (divPos is then that
			// parameter) and when nothing is crossed (divPos is then PositionOfLine). It is false
			// only when the cut landed on lineMain or on the previous bend.
			var crossPointFlag1 = GetPrimitivesLine_CreatePointsList_GetwPoint1ByNextArc(drawingSurface,
			    markDenominator, planeLinkPoints, hiddenLineMarkViewItem, lineMain, bezierMain,
			    nextArcFlag, ref wPoint, ref isOnArcPoint, ref tangent, ref divPos);

			var isReversedDivision = false;
			if (isOnArcPoint) {
			    // 線→円弧となるように直線部分を確定する
			    if (isArc == false) {
				// The straight run ends at lineMain.E and the new Bezier run starts at that same
				// point. When already inside the bend, pArray starts at the previous far cut and
				// is kept.
				pArray.Add(lineMain.E);
				pointsList.Add(pArray);
				isBezierList.Add(false);
				pArray = new PointArray();
				pArray.Add(lineMain.E);
				tangentList.Add(lineMain.Vector);
				hiddenLineMarkCreateViewList.Add(tag);
				tag = new TagHiddenLineMarkCreateView();
			    }

			    // この分割点
			    var divPosList = new List<double>();
			    // Both entries are Bezier parameters: the run start's projection and the near cut.
			    // If the cut lies before the start, e.g. start 0.6 and cut 0.4, no piece is closed
			    // and no tangent or tag is added, so the four lists stay aligned while pArray is
			    // replaced below.
			    divPosList.Add(bezierMain.GetProjectInterpolaterXY(pArray[0]));
			    divPosList.Add(divPos);
			    if (divPosList[1] < divPosList[0]) {
				isReversedDivision = true;
			    } else {
				// Element 1 of the two-cut trim supplies C1, C2 and E, and pArray[0] serves as S,
				// giving the S, C1, C2, E layout the cleanup loop reads as a Bezier.
				var divBez = bezierMain.Trim(divPosList)[1];
				pArray.Add(divBez.C1);
				pArray.Add(divBez.C2);
				pArray.Add(divBez.E);
				pointsList.Add(pArray);
				isBezierList.Add(true);
			    }
			} else {
			    // The near cut fell on a straight line or the previous bend, so the run closes as
			    // a straight piece there.
			    pArray.Add(wPoint);
			    pointsList.Add(pArray);
			    isBezierList.Add(false);
			}

			if (isReversedDivision == false) {
			    tangentList.Add(tangent);
			    // 見えがくれの情報でタグをセット
			    if (crossPointFlag1) {
				tag.VectorEnd = hiddenLineMarkViewItem.Vector;
				tag.MarkTypeEnd = hiddenLineMarkViewItem.MarkType;
			    }
			    hiddenLineMarkCreateViewList.Add(tag);
			}

			var wPoint2 = new Point();
			var isOnArcPoint2 = true;
			// Far-side cut, half a Distance past Point; isOnArcPoint2 is true when it lies on
			// bezierMain or when nothing was crossed.
			var crossPointFlag2 = GetPrimitivesLine_CreatePointsList_GetwPoint2ByNextArc(drawingSurface,
			    markDenominator, planeLinkPoints, hiddenLineMarkViewItem, lineMain, bezierMain,
			    nextArcFlag, ref wPoint2, ref isOnArcPoint2);
			// lineNo is kept so the check below can tell whether the next item sits on the same
			// bend.
			var lineNo = hiddenLineMarkViewItem.LineNo;
			isArc = hiddenLineMarkViewItem.NextArc;

			// The next piece starts at the far cut, with a fresh tag that takes this item's mark
			// as its start only if a crossing was found.
			pArray = new PointArray(); pArray.Add(wPoint2);

			tag = new TagHiddenLineMarkCreateView();
			if (crossPointFlag2) {
			    tag.VectorStart = hiddenLineMarkViewItem.Vector;
			    tag.MarkTypeStart = hiddenLineMarkViewItem.MarkType;
			}

			// 見え隠れ情報の次のデータ
			if (startHiddenLineMarkViewNum < hiddenLineMarkViewItemList.Count) {
			    hiddenLineMarkViewItem = hiddenLineMarkViewItemList[startHiddenLineMarkViewNum];
			} else {
			    hiddenLineMarkViewItem = null;
			}

			startHiddenLineMarkViewNum++;

			// 同じ円弧に次の見え隠れ情報がなければ円弧の残りを追加する
			if (isArc && (hiddenLineMarkViewItem == null || hiddenLineMarkViewItem.LineNo != lineNo)) {
			    if (isOnArcPoint2) {
				// The remainder of bezierMain from the far cut's parameter forms this piece, which
				// begins at pArray[0].
				var divBez = bezierMain.Trim(bezierMain.GetProjectInterpolaterXY(pArray[0]), true);
				// An item on the following segment may have its near cut on this remainder. The
				// cut is taken at the last crossing only if insertPoint lies in the control-point
				// box grown by 4 × Distance in width and height, e.g. 40 each for Distance 10.
				if (hiddenLineMarkViewItem != null && hiddenLineMarkViewItem.LineNo == lineNo + 1) {
				    var xVectorDivLine = Point.Cross(hiddenLineMarkViewItem.Vector, Normal);
				    var xVectorDivAdjust = xVectorDivLine.UnitVector();
				    if (Point.Valvavan(xVectorDivAdjust, hiddenLineMarkViewItem.Tangent) < 0) {
					xVectorDivAdjust.Reverse();
				    }
				    var insertPoint = hiddenLineMarkViewItem.Point -
						      xVectorDivAdjust * hiddenLineMarkViewItem.Distance * 0.5;

				    var prev = divBez.GetCrossPointProjectInterpolaterXY(insertPoint,
					insertPoint + hiddenLineMarkViewItem.Vector);
				    if (prev.Count > 0) {
					var cPoints3 = new PointArray();
					cPoints3.Add(divBez.S); cPoints3.Add(divBez.C1); cPoints3.Add(divBez.C2);
					cPoints3.Add(divBez.E);
					var BB3 = cPoints3.GetBoundingBox();
					var R3 = BB3.get_Plane(0);
					R3.Width = R3.Width + hiddenLineMarkViewItem.Distance * 4;
					R3.Height = R3.Height + hiddenLineMarkViewItem.Distance * 4;
					if (R3.ContainsPlane(insertPoint) == Rectangle.ContainsRes.IsInside) {
					    divBez = divBez.Trim(prev[prev.Count - 1], false);
					    tag.VectorEnd = hiddenLineMarkViewItem.Vector;
					    tag.MarkTypeEnd = hiddenLineMarkViewItem.MarkType;
					}
				    }
				}
				pArray.Add(divBez.C1);
				pArray.Add(divBez.C2);
				pArray.Add(divBez.E);
				pointsList.Add(pArray);
				isBezierList.Add(true);
				// Tangent(1) is the direction at the end of the remainder.
				tangentList.Add(divBez.Tangent(1));
				hiddenLineMarkCreateViewList.Add(tag);
				tag = new TagHiddenLineMarkCreateView();
				pArray = new PointArray();
				pArray.Add(divBez.E);
			    }
			    // Vertex i is never added here: the bend replaces the corner, and the next piece
			    // starts at the bend's end or at the far cut.
			    i++;
			    isArc = false;
			}
		    } else {
			// The cut lies on the straight segment in lineMain; pArray may already hold earlier
			// vertices of this run.
			isArc = false;
			// メインラインの処理：線分
			var wPoint = new Point();
			var tangent = new Point();
			var crossPointFlag1 = GetPrimitivesLine_CreatePointsList_GetwPoint1ByMainLine(drawingSurface,
			    markDenominator, planeLinkPoints, hiddenLineMarkViewItem, lineMain, bezierMain,
			    nextArcFlag, ref wPoint, ref tangent);
			pArray.Add(wPoint);
			// 最後の2辺が平行な場合は最後から１点前を重複点とみなす
			if (pArray.Count >= 3) {
			    var prevVector = pArray[pArray.Count - 2] - pArray[pArray.Count - 3];
			    if (Point.IsParallelXY(pArray[pArray.Count - 1] - pArray[pArray.Count - 2], prevVector)) {
				pArray.RemoveAt(pArray.Count - 2);
			    }
			}

			pointsList.Add(pArray); isBezierList.Add(false);
			tangentList.Add(tangent);
			if (crossPointFlag1) {
			    tag.VectorEnd = hiddenLineMarkViewItem.Vector;
			    tag.MarkTypeEnd = hiddenLineMarkViewItem.MarkType;
			}
			hiddenLineMarkCreateViewList.Add(tag);

			var wPoint2 = new Point();
			// Supplies the far cut and may set isArc through its ref argument, which decides on
			// the next pass whether the new piece is treated as starting inside a bend.
			var crossPointFlag2 = GetPrimitivesLine_CreatePointsList_GetwPoint2ByMainLine(drawingSurface,
			    markDenominator, planeLinkPoints, hiddenLineMarkViewItem, lineMain, bezierMain,
			    nextArcFlag, ref wPoint2, ref isArc);
			pArray = new PointArray(); pArray.Add(wPoint2);

			tag = new TagHiddenLineMarkCreateView();
			if (crossPointFlag2) {
			    tag.VectorStart = hiddenLineMarkViewItem.Vector;
			    tag.MarkTypeStart = hiddenLineMarkViewItem.MarkType;
			}

			// 見え隠れ情報の次のデータ
			if (startHiddenLineMarkViewNum < hiddenLineMarkViewItemList.Count) {
			    hiddenLineMarkViewItem = hiddenLineMarkViewItemList[startHiddenLineMarkViewNum];
			} else {
			    hiddenLineMarkViewItem = null;
			}

			startHiddenLineMarkViewNum++;
		    }
		} else {
		    // 通常のメインライン部
		    if (nextArcFlag == 0) {
			// A vertex without a bend is appended to the running straight piece.
			pArray.Add(planeLinkPoints[i]);
		    } else {
			// メインラインは円弧＋滑らかな線
			Bezier divBez = new Bezier();
			// Entering a bend from a straight run closes that run at the bend's start S. Its
			// tangent is the unit XY direction from vertex i - 1 to i, or Point.Empty at i == 0
			// where no earlier vertex exists.
			if (isArc == false) {
			    pArray.Add(bezierMain.S);
			    pointsList.Add(pArray);
			    isBezierList.Add(false);
			    if (i == 0) {
				var tangentInit = Point.Empty;
				tangentList.Add(tangentInit);
			    } else {
				var tangent3 = planeLinkPoints[i] - planeLinkPoints[i - 1];
				tangentList.Add(tangent3.UnitVectorXY());
			    }
			    hiddenLineMarkCreateViewList.Add(tag);
			    tag = new TagHiddenLineMarkCreateView();

			    divBez = bezierMain;
			    pArray = new PointArray(); pArray.Add(divBez.S);
			} else {
			    // Already inside the bend after a far cut, only the part of bezierMain from that
			    // cut's projection is kept.
			    var prev = pArray[0];
			    var divPosFlag = bezierMain.GetProjectInterpolaterXY(prev);
			    divBez = bezierMain.Trim(divPosFlag, true);
			}


			// An item whose LineNo equals i belongs to the segment after this bend, and its near
			// cut may fall on the bend. It is tested inside the control-point box grown by 4 ×
			// Distance, cut at the last crossing, and the item's end mark is taken.
			if (hiddenLineMarkViewItem != null && hiddenLineMarkViewItem.LineNo == i) {
			    var xVectorDivLine = Point.Cross(hiddenLineMarkViewItem.Vector, Normal);
			    var xVectorDivAdjust = xVectorDivLine.UnitVector();
			    if (Point.Valvavan(xVectorDivAdjust, hiddenLineMarkViewItem.Tangent) < 0) {
				xVectorDivAdjust.Reverse();
			    }
			    var insertPoint = hiddenLineMarkViewItem.Point -
					      xVectorDivAdjust * hiddenLineMarkViewItem.Distance * 0.5;

			    var cPoints3 = new PointArray();
			    cPoints3.Add(divBez.S); cPoints3.Add(divBez.C1); cPoints3.Add(divBez.C2);
			    cPoints3.Add(divBez.E);
			    var BB3 = cPoints3.GetBoundingBox();
			    var R3 = BB3.get_Plane(0);
			    R3.Width = R3.Width + hiddenLineMarkViewItem.Distance * 4;
			    R3.Height = R3.Height + hiddenLineMarkViewItem.Distance * 4;
			    if (R3.ContainsPlane(insertPoint) == Rectangle.ContainsRes.IsInside) {
				var prev = divBez.GetCrossPointProjectInterpolaterXY(insertPoint,
				    insertPoint + hiddenLineMarkViewItem.Vector);
				if (prev.Count > 0) {
				    divBez = divBez.Trim(prev[prev.Count - 1], false);
				    tag.VectorEnd = hiddenLineMarkViewItem.Vector;
				    tag.MarkTypeEnd = hiddenLineMarkViewItem.MarkType;
				}
			    }
			}
			pArray.Add(divBez.C1);
			pArray.Add(divBez.C2);
			pArray.Add(divBez.E);
			pointsList.Add(pArray);
			isBezierList.Add(true);
			// The tangent is taken at parameter 0.5, the same place the cleanup loop samples with
			// Tangent(0.5).
			tangentList.Add(divBez.Tangent(0.5));

			hiddenLineMarkCreateViewList.Add(tag);
			tag = new TagHiddenLineMarkCreateView();
			pArray = new PointArray();
			pArray.Add(divBez.E);
		    }
		    // As in the NextArc branch, the bend replaces vertex i, so the corner point itself is
		    // never added.
		    i++;
		    isArc = false;
		}
	    } while (i < planeLinkPoints.Count);
	    // メインラインの処理ここまで
	}

	// 最後の点を追加
	if (pArray != null) {
	    // The run still open after the loop becomes the last piece. Its tangent is the direction
	    // of the final segment, so planeLinkPoints needs at least two points.
	    pointsList.Add(pArray);
	    isBezierList.Add(false);
	    tangentList.Add((planeLinkPoints[planeLinkPoints.Count - 1] -
			     planeLinkPoints[planeLinkPoints.Count - 2])
		.UnitVectorXY());
	    hiddenLineMarkCreateViewList.Add(tag);
	}

	// LineやBezierの大きさがない場合は削除する
	for (var ii = 0; ii < tangentList.Count; ii++) {
	    points = pointsList[ii];
	    if (points.Count == 2 && !isBezierList[ii]) {
		// A straight piece is dropped when its two points coincide or when it runs against its
		// recorded tangent. A negative valvavan product means a crossing cut landed past the segment
		// end and reversed it.
		if (points[0].IsNear(points[1]) ||
		    Point.Valvavan(points[1] - points[0], tangentList[ii]) < 0) {
		    // Removal hits all four lists at the same index, and ii steps back so the entry that
		    // moved into ii is also checked.
		    pointsList.RemoveAt(ii);
		    tangentList.RemoveAt(ii);
		    isBezierList.RemoveAt(ii);
		    hiddenLineMarkCreateViewList.RemoveAt(ii);
		    ii--;
		}
	    } else {
		// Straight runs with other than two points pass unchecked.
		if (!isBezierList[ii]) {
		    continue;
		}

		// A Bezier piece holds exactly S, C1, C2, E in that order.
		var bez = new Bezier();
		{
		    bez.S = points[0];
		    bez.C1 = points[1];
		    bez.C2 = points[2];
		    bez.E = points[3];
		}
		// Dropped when its ends coincide or when Point.Valvavan of its midpoint tangent with the
		// recorded tangent is negative.
		if (bez.S.IsNear(bez.E) ||
		    Point.Valvavan(bez.Tangent(0.5), tangentList[ii]) < 0) {
		    pointsList.RemoveAt(ii);
		    tangentList.RemoveAt(ii);
		    isBezierList.RemoveAt(ii);
		    hiddenLineMarkCreateViewList.RemoveAt(ii);
		    ii--;
		}
	    }
	}

	// StartPoint and Normal are taken into drawing-surface coordinates by TransformMatrix to
	// define the plane. The piece points are not multiplied by the matrix here, only projected
	// onto that plane.
	var FM = drawingSurface.TransformMatrix;
	var startPointLocal = StartPoint * FM;
	var planeNormalLocal = Normal * (drawingSurface.TransformMatrix);

	// planeNormalLocalの平面に投影する
	foreach (var pl in pointsList) {
	    if (pl != null) {
		for (var ii = 0; ii < pl.Count; ii++) {
		    pl[ii] = Plane.Project(startPointLocal, planeNormalLocal, pl[ii]);
		}
	    }
	}

	GC.KeepAlive(this);
	return pointsList;
    }

	/// <summary>
	/// 次が円弧の場合に見え隠れ線で区切る手前側の位置を求める
	/// </summary>
	/// <param name="drawingSurface"></param>
	/// <param name="markDenominator"></param>
	/// <param name="planeLinkPoints"></param>
	/// <param name="hiddenLineMarkViewItem"></param>
	/// <param name="lineMain"></param>
	/// <param name="nextBezier"></param>
	/// <param name="nextArcFlag"></param>
	/// <param name="wPoint"></param>
	/// <param name="isOnArcPoint">円弧上に点がある場合はtrue</param>
	/// <param name="tangent"></param>
	/// <param name="divPos">円弧の途中の場合は数値が返る</param>
	/// <returns></returns>
	[SuppressMessage("ReSharper", "PossiblyImpureMethodCallOnReadonlyVariable")]
	private bool GetPrimitivesLine_CreatePointsList_GetwPoint1ByNextArc(IDrawingSurface drawingSurface,
	    double markDenominator,
	    PointArray planeLinkPoints, HiddenLineMarkViewItem hiddenLineMarkViewItem, Line lineMain,
	    Bezier nextBezier, int nextArcFlag, ref Point wPoint, ref bool isOnArcPoint,
	    ref Point tangent, ref double divPos) {
	// res receives the bend flag of the segment before LineNo.
	int res = 0;

	// The cross product of the mark's Vector with Normal gives a vector across the mark line. It
	// is flipped when Point.Valvavan with Tangent is negative, so subtracting half the Distance
	// gives the near side, e.g. 10 units before Point for Distance 20.
	var xVectorDivLine = Point.Cross(hiddenLineMarkViewItem.Vector, Normal);
	var xVectorDivAdjust = xVectorDivLine.UnitVector();
	if (Point.Valvavan(xVectorDivAdjust, hiddenLineMarkViewItem.Tangent) < 0) {
	    xVectorDivAdjust.Reverse();
	}
	var insertPoint0 = hiddenLineMarkViewItem.Point - xVectorDivAdjust *
			   hiddenLineMarkViewItem.Distance *
			   0.5;

	wPoint = insertPoint0;

	isOnArcPoint = true;

	tangent = hiddenLineMarkViewItem.Tangent;

	divPos = -1;

	// With a bend, the mark line is intersected with it first. Among several crossings, the one
	// whose point lies nearest Point in XY wins, and the result returns with isOnArcPoint still
	// true.
	if (nextArcFlag != 0) {
	    var prevp = nextBezier.GetCrossPointProjectInterpolaterXY(insertPoint0,
		insertPoint0 + hiddenLineMarkViewItem.Vector);
	    var currentdist = 0.0;
	    foreach (var p in prevp) {
		if (divPos < 0) {
		    divPos = p;
		    var comp1 = nextBezier.Lerp(p);
		    currentdist = hiddenLineMarkViewItem.Point.DistanceXY(comp1);
		} else {
		    var comp2 = nextBezier.Lerp(p);
		    var comp2dist = hiddenLineMarkViewItem.Point.DistanceXY(comp2);
		    if (comp2dist < currentdist) {
			divPos = p;
			currentdist = comp2dist;
		    }
		}
	    }

	    if (divPos >= 0) {
		wPoint = nextBezier.Lerp(divPos);
		tangent = nextBezier.Tangent(divPos);
		GC.KeepAlive(this);
		return true;
	    }
	}

	// メインラインとの交点
	var crossPointFlag = lineMain.GetCrossPointXY(insertPoint0, insertPoint0 + hiddenLineMarkViewItem.Vector,
		ref wPoint) &&
	    lineMain.IsOnLineXY(wPoint);

	// Failing lineMain, the previous segment's bend is tried only if insertPoint0 is inside its
	// control-point box grown by 4 × Distance, using the last crossing parameter.
	if (crossPointFlag == false && hiddenLineMarkViewItem.LineNo - 1 >= 0) {
	    // 一つ前が円弧ならそれを参照する
	    var prevLine = new Line();
	    var prevArc = new Arc();
	    var prevBezier = new Bezier();
	    const int start = 1;
	    ValleLia.Primitives.ElectricWire.GetLineAndBend(Matrix.Identity, start, Point.Empty,
		bendRadius * markDenominator, Points, planeLinkPoints, hiddenLineMarkViewItem.LineNo - 1,
		ref prevLine, ref prevArc, ref prevBezier, ref res);

	    if (res != 0) {
		var cPoints2 = new PointArray();
		cPoints2.Add(prevBezier.S); cPoints2.Add(prevBezier.C1); cPoints2.Add(prevBezier.C2);
		cPoints2.Add(prevBezier.E);
		var BB2 = cPoints2.GetBoundingBox();
		var R2 = BB2.get_Plane(0);
		R2.Width = R2.Width + hiddenLineMarkViewItem.Distance * 4;
		R2.Height = R2.Height + hiddenLineMarkViewItem.Distance * 4;
		if (R2.ContainsPlane(insertPoint0) == Rectangle.ContainsRes.IsInside) {
		    var prev = prevBezier.GetCrossPointProjectInterpolaterXY(insertPoint0,
			insertPoint0 + hiddenLineMarkViewItem.Vector);
		    if (prev.Count > 0) {
			wPoint = prevBezier.Lerp(prev[prev.Count - 1]);
			tangent = prevBezier.Tangent(prev[prev.Count - 1]);
			crossPointFlag = true;
		    }
		}
	    }
	}

	// A line or previous-bend hit clears isOnArcPoint. With no hit the cut falls back to the
	// item's Point, Tangent and PositionOfLine, and false returns with isOnArcPoint true, so the
	// caller splits the bend at PositionOfLine.
	if (crossPointFlag) {
	    isOnArcPoint = false;
	} else {
	    wPoint = hiddenLineMarkViewItem.Point;
	    tangent = hiddenLineMarkViewItem.Tangent;
	    divPos = hiddenLineMarkViewItem.PositionOfLine;
	}

	GC.KeepAlive(this);
	return crossPointFlag;
    }

	/// <summary>
	/// 次が円弧の場合に見え隠れ線で区切る先側の位置を求める
	/// </summary>
	/// <param name="drawingSurface"></param>
	/// <param name="markDenominator"></param>
	/// <param name="planeLinkPoints"></param>
	/// <param name="hiddenLineMarkViewItem"></param>
	/// <param name="lineMain"></param>
	/// <param name="nextBezier"></param>
	/// <param name="nextArcFlag"></param>
	/// <param name="wPoint">返り値の座標</param>
	/// <param name="isOnArcPoint">円弧上に点がある場合はtrue</param>
	/// <returns></returns>
	[SuppressMessage("ReSharper", "PossiblyImpureMethodCallOnReadonlyVariable")]
	private bool GetPrimitivesLine_CreatePointsList_GetwPoint2ByNextArc(IDrawingSurface drawingSurface,
	    double markDenominator,
	    PointArray planeLinkPoints, HiddenLineMarkViewItem hiddenLineMarkViewItem, Line lineMain,
	    Bezier nextBezier, int nextArcFlag, ref Point wPoint, ref bool isOnArcPoint) {
	var crossPointFlag = false;

	int res = 0;

	var xVectorDivLine = Point.Cross(hiddenLineMarkViewItem.Vector, Normal);
	var xVectorDivAdjust = xVectorDivLine.UnitVector();
	if (Point.Valvavan(xVectorDivAdjust, hiddenLineMarkViewItem.Tangent) < 0) {
	    xVectorDivAdjust.Reverse();
	}
	// Same across vector as the near cut but added, so insertPoint0 lies half a Distance after
	// Point.
	var insertPoint0 = hiddenLineMarkViewItem.Point + xVectorDivAdjust *
			   hiddenLineMarkViewItem.Distance *
			   0.5;

	var currentDist = 0.0;
	var divPos = -1.0;
	wPoint = insertPoint0;

	isOnArcPoint = true;

	// A bend crossing nearest Point wins and returns true with isOnArcPoint still true.
	if (nextArcFlag != 0) {
	    var cross = nextBezier.GetCrossPointProjectInterpolaterXY(insertPoint0,
		insertPoint0 + hiddenLineMarkViewItem.Vector);
	    currentDist = 0.0;
	    foreach (var p in cross) {
		if (divPos < 0) {
		    divPos = p;
		    var comp1 = nextBezier.Lerp(p);
		    currentDist = hiddenLineMarkViewItem.Point.DistanceXY(comp1);
		} else {
		    var comp2 = nextBezier.Lerp(p);
		    var comp2dist = hiddenLineMarkViewItem.Point.DistanceXY(comp2);
		    if (comp2dist < currentDist) {
			divPos = p;
			currentDist = comp2dist;
		    }
		}
	    }

	    if (divPos >= 0) {
		wPoint = nextBezier.Lerp(divPos);
		GC.KeepAlive(this);
		return true;
	    }
	}

	var lastPointIndex = planeLinkPoints.Count - 1;

	// Otherwise segment LineNo + 1 is examined, but only while it is not the last index. Its
	// straight line is tried first, then its bend inside the grown box at the first crossing
	// parameter; either hit clears isOnArcPoint.
	if (hiddenLineMarkViewItem.LineNo + 1 < lastPointIndex) {
	    var nextLine = new Line();
	    var nextArc = new Arc();
	    var nextBezier2 = new Bezier();
	    const int start = 1;
	    ValleLia.Primitives.ElectricWire.GetLineAndBend(Matrix.Identity, start, Point.Empty,
		bendRadius * markDenominator, Points, planeLinkPoints, hiddenLineMarkViewItem.LineNo + 1,
		ref nextLine, ref nextArc, ref nextBezier2, ref res);

	    if (nextLine.GetCrossPointXY(insertPoint0, insertPoint0 + hiddenLineMarkViewItem.Vector, ref wPoint) &&
		nextLine.IsOnLineXY(wPoint)) {
		crossPointFlag = true;
		isOnArcPoint = false;
	    } else {
		var cPoints2 = new PointArray();
		cPoints2.Add(nextBezier2.S); cPoints2.Add(nextBezier2.C1); cPoints2.Add(nextBezier2.C2);
		cPoints2.Add(nextBezier2.E);
		var BB2 = cPoints2.GetBoundingBox();
		var R2 = BB2.get_Plane(0);
		R2.Width = R2.Width + hiddenLineMarkViewItem.Distance * 4;
		R2.Height = R2.Height + hiddenLineMarkViewItem.Distance * 4;
		if (R2.ContainsPlane(insertPoint0) == Rectangle.ContainsRes.IsInside) {
		    var prev = nextBezier2.GetCrossPointProjectInterpolaterXY(insertPoint0,
			insertPoint0 + hiddenLineMarkViewItem.Vector);
		    if (prev.Count > 0) {
			wPoint = nextBezier2.Lerp(prev[0]);
			crossPointFlag = true;
			isOnArcPoint = false;
		    }
		}
	    }
	}

	// With no hit the far cut collapses to Point and false returns with isOnArcPoint true, so the
	// caller trims the rest of the bend from there.
	if (crossPointFlag == false) {
	    wPoint = hiddenLineMarkViewItem.Point;
	}

	GC.KeepAlive(this);
	return crossPointFlag;
    }

	/// <summary>
	/// メインラインを見え隠れ線で区切る手前側の位置を求める
	/// </summary>
	/// <param name="drawingSurface"></param>
	/// <param name="markDenominator"></param>
	/// <param name="planeLinkPoints"></param>
	/// <param name="hiddenLineMarkViewItem"></param>
	/// <param name="lineMain"></param>
	/// <param name="nextBezier"></param>
	/// <param name="nextArcFlag"></param>
	/// <param name="wPoint"></param>
	/// <param name="tangent"></param>
	/// <returns></returns>
	[SuppressMessage("ReSharper", "PossiblyImpureMethodCallOnReadonlyVariable")]
	private bool GetPrimitivesLine_CreatePointsList_GetwPoint1ByMainLine(IDrawingSurface drawingSurface,
	    double markDenominator,
	    PointArray planeLinkPoints, HiddenLineMarkViewItem hiddenLineMarkViewItem, Line lineMain,
	    Bezier nextBezier, int nextArcFlag, ref Point wPoint, ref Point tangent) {
	int res = 0;

	var xVectorDivLine = Point.Cross(hiddenLineMarkViewItem.Vector, Normal);
	var xVectorDivAdjust = xVectorDivLine.UnitVector();
	if (Point.Valvavan(xVectorDivAdjust, hiddenLineMarkViewItem.Tangent) < 0) {
	    xVectorDivAdjust.Reverse();
	}
	var insertPoint0 = hiddenLineMarkViewItem.Point - xVectorDivAdjust *
			   hiddenLineMarkViewItem.Distance *
			   0.5;

	wPoint = insertPoint0;

	tangent = hiddenLineMarkViewItem.Tangent;

	// The near cut is first sought on lineMain between S and E.
	var crossPointFlag = Line.GetCrossPointXY(lineMain.S, lineMain.E, insertPoint0,
		insertPoint0 + hiddenLineMarkViewItem.Vector, ref wPoint) &&
	    lineMain.IsOnLineXY(wPoint);

	// 一つ前が円弧ならそれを参照する
	if (crossPointFlag == false && hiddenLineMarkViewItem.LineNo - 1 >= 0) {
	    var prevLine = new Line();
	    var prevArc = new Arc();
	    var prevBezier = new Bezier();
	    const int start = 1;
	    ValleLia.Primitives.ElectricWire.GetLineAndBend(Matrix.Identity, start, Point.Empty,
		bendRadius * markDenominator, Points, planeLinkPoints, hiddenLineMarkViewItem.LineNo - 1,
		ref prevLine, ref prevArc, ref prevBezier, ref res);

	    // With a bend before LineNo, its last crossing with the mark line is used, with no
	    // bounding-box test here.
	    if (res != 0) {
		var prev = prevBezier.GetCrossPointProjectInterpolaterXY(insertPoint0,
		    insertPoint0 + hiddenLineMarkViewItem.Vector);
		if (prev.Count > 0) {
		    wPoint = prevBezier.Lerp(prev[prev.Count - 1]);
		    tangent = prevBezier.Tangent(prev[prev.Count - 1]);
		    crossPointFlag = true;
		}
	    }

	    // Without a bend hit the previous straight line is tried, and its direction becomes the
	    // tangent even if that test also fails.
	    if (crossPointFlag == false) {
		tangent = prevLine.Vector;
		crossPointFlag = prevLine.GetCrossPointXY(insertPoint0, insertPoint0 + hiddenLineMarkViewItem.Vector,
			ref wPoint) &&
		    prevLine.IsOnLineXY(wPoint);
	    }
	}

	// With no hit the cut falls back to Point, while tangent keeps the last value set above.
	if (crossPointFlag == false) {
	    wPoint = hiddenLineMarkViewItem.Point;
	}

	GC.KeepAlive(this);
	return crossPointFlag;
    }
    }
}
