/*
 * Builds and edits the vertex route of a flexible pipe that runs between its two end connections,
 * chained items 1 and 2. Set turns a list of picked points into vertices: it pins the ends to the
 * connection points and adds a straight lead vertex behind each end. It then prunes near-duplicate
 * and collinear vertices, updates hide-area entries at moved ends, and refreshes the derived
 * flexible data. Methods that change vertices or ends call Backup first. The StraightPointIndex
 * overloads and ExpandVertical widen an index pair over runs of parallel segments, and
 * ExpandVertical calls the static StraightPointIndex. The remaining members answer queries about
 * the route, such as display, reversal, the middle segment and whether a point lies on it.
 */
using System;
using System.Collections.Generic;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

using ValleLia.Drawing;
using ValleLia.Databases;
using static ValleLia.Databases.Parts;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
  //フレキシブル
  public partial class FlexiblePipe : FacilityEntity, IModifyPoint ,IRoute
    {
      /// <summary>
      /// 新しい点列を与えてコレクションを移し変える
      /// </summary>
      /// <param name="newPoints"></param>
      /// <returns></returns>
      public bool Set(PointArray newPoints)
      {
          //初期化
          PointArray newPos;

          HideAreaList h;

          // Both radius values are read before Backup and before any vertex changes, and are later
          // passed to the first UpdateFlexibleData call.
          var maxRadius = MaxRadius;
          var maxRadiusSingle = MaxRadiusSingle;

          Backup();

          // Each old vertex goes through the FlexibleVertex copy constructor. This list is later
          // passed to RestoreMaxRadius and, when RemoveVertexByRadius returns true, to
          // ReplaceLinkageItemPoint.
          var oldFlexibleVertex = new List<FlexibleVertex>();
          if (vertexs != null)
              foreach (var fv in vertexs)
                  oldFlexibleVertex.Add(new FlexibleVertex(fv));   //ディープコピー



          var oldStartPoint = new Point();
          var oldEndPoint = new Point();
          var existHideArea = false;


          // The old end points are recorded only when hide areas exist and there are at least two
          // vertices. existHideArea then decides whether the hide-area block after pruning runs at
          // all.
          if (vertexs != null && VertexCount > 1)
          {
              if (hideAreas != null && hideAreas.Count > 0)
              {
                  oldStartPoint = vertexs[index: 0].Point;
                  var lastIndex = vertexs.Count - 1;
                  oldEndPoint = vertexs[index: lastIndex].Point;
                  existHideArea = true;
              }
          }



          // The straight length starts from the property value, which defaults to "0", and is left
          // at 0 when that value comes back empty.
          double straightLength = 0;
          var xx = "0";
          TryGetPropertyValue("フレキの直部長さ", ref xx);
          if (!string.IsNullOrEmpty(value: xx))
          {
              straightLength = StringConvert.ToDouble(value: xx);
          }

          // For an insulated duct the minimum straight length is insulation plus collar length,
          // plus Size.Value1 unless the route has exactly two points with parallel end vectors.
          // Example: insulation 25, collar 50, Size.Value1 200, ends not parallel gives a minimum
          // of 275.
          if (IsDuct() && InsulationThickness > 0)
          {
              double insulationThickness = InsulationThickness + NewHopeCollarLength;
              
              if (newPoints.Count != 2 ||
                  !get_ChainedItem(index: 1).Vector.IsParallel(get_ChainedItem(index: 2).Vector))
              {
                  insulationThickness += Size.Value1;
              }
              
              if (straightLength < insulationThickness)
                  straightLength = insulationThickness;
          }
          else
          {
              // Otherwise the minimum is Size.Value1, or 10 for a two-point route whose end
              // vectors are parallel. A larger property value is kept as it is.
              var width = Size.Value1;
              if (newPoints.Count == 2)
              {
                  if (get_ChainedItem(index: 1).Vector.IsParallel(get_ChainedItem(index: 2).Vector))
                  {
                      width = 10;
                  }
              }
              if (straightLength < width)
                  straightLength = width;
          }

          //ポイント列の矢印
          newPos = new PointArray();
          // The ends of the new list are replaced by the two connection points, and only interior
          // picked points are kept. With a single input point, only the start connection point is
          // added.
          for (var i = 0; i < newPoints.Count; i++)
          {
              if (i == 0)
              {
                  ref var refItem = ref get_ChainedItem(index: 1).Point;
                  newPos.Add(refItem);
              }
              else if (i == newPoints.Count - 1)
              {
                  ref var refItem2 = ref get_ChainedItem(index: 2).Point;
                  newPos.Add(refItem2);
              }
              else
              {
                  Point point = newPoints[index: i];
                  newPos.Add(point);
              }
          }






          // Empty input clears the vertices and still reports success. newPos was created just
          // above, so only the count test can pass here.
          if (newPos is null || newPos.Count == 0)
          {
              vertexs?.Clear();
              return true;
          }



          vertexs = new List<FlexibleVertex>();

          // Two end points closer than 0.001 make Set return false before any vertex is built.
          if (newPos.Count == 2)
          {
              Point p1 = newPos[index: 1];
              Point p2 = newPos[index: 0];
              if (p2.Distance(p: p1) < 0.001)
                  return false;
          }



          //1：開始接続点の仕様長さ、2：取付端の仕様長さ、3：コーナー部で接続点からのストレートの長さ
          for (var i = 0; i < newPos.Count; i++)
          {
              // For n points the loop yields start, start lead vertex, interior points, end lead
              // vertex, end. A two-point route therefore becomes four vertices.
              if (i == newPos.Count - 1)
              {
                  double endLength = 0;
                  if (newPos.Count > 1)
                  {
                      // With parallel end vectors, the end lead distance is a quarter of the
                      // component of (second-last point − end point) along the reversed end
                      // vector.
                      if (get_ChainedItem(index: 1).Vector.IsParallel(get_ChainedItem(index: 2).Vector))
                      {
                          var reverseVector = -get_ChainedItem(index: 2).Vector;
                          Point toSecond = newPos[index: newPos.Count - 2] - get_ChainedItem(index: 2).Point;
                          endLength = toSecond.ComponentsOfVector(reverseVector) * 0.25;
                      }
                  }
                  // The lead distance never drops below straightLength, so short or non-parallel
                  // routes get exactly the minimum.
                  if (endLength < straightLength)
                  {
                      endLength = straightLength;
                  }

                  // The lead vertex is set back from the end connection by endLength against that
                  // connection's Vector.
                  var normalVector = get_ChainedItem(index: 2).Vector * endLength;
                  var endVertex = get_ChainedItem(index: 2).Point - normalVector;

                  // A one-point route gets no end lead vertex.
                  if (i > 0)
                  {
                      vertexs.Add(item: new FlexibleVertex(point: endVertex));
                  }
              }

              Point point1 = newPos[index: i];
              vertexs.Add(item: new FlexibleVertex(point: point1));

              if (i == 0)
              {
                  double st_L = 0;
                  // With three points and parallel ends, the start lead uses the whole span from
                  // the start to the end connection rather than the middle point.
                  if (newPos.Count == 3 &&
                      get_ChainedItem(index: 1).Vector.IsParallel(get_ChainedItem(index: 2).Vector))
                  {
                      var reverseVector = -get_ChainedItem(index: 1).Vector;
                      Point toEnd = get_ChainedItem(index: 2).Point - get_ChainedItem(index: 1).Point;
                      st_L = toEnd.ComponentsOfVector(reverseVector) * 0.25;
                  }
                  else if (newPos.Count > 1)
                  {
                      var reverseVector = -get_ChainedItem(index: 1).Vector;
                      Point toSecond = newPos[index: 1] - get_ChainedItem(index: 1).Point;
                      st_L = toSecond.ComponentsOfVector(reverseVector) * 0.25;
                  }
                  if (st_L < straightLength)
                  {
                      st_L = straightLength;
                  }

                  // Example: start (0,0,0) with Vector (−1,0,0) and second point (400,0,0) give a
                  // component of 400 along (1,0,0), so st_L is 100. With straightLength 50 the
                  // lead vertex is (100,0,0).
                  var normalVector = get_ChainedItem(index: 1).Vector * st_L;
                  Point startVertex = get_ChainedItem(index: 1).Point - normalVector;

                  // The start lead vertex is inserted right after the start point, and only when
                  // there is more than one point.
                  if (0 < newPos.Count - 1)
                  {
                      vertexs.Add(item: new FlexibleVertex(point: startVertex));
                  }
              }
          }

          //1mmの並びを消す
          for (var i = 2; i < VertexCount - 2; i++)
          {
              // The bounds protect the first two and last two vertices, which are the connection
              // points and their lead vertices. i is decremented after a removal so the vertex
              // shifted into slot i is checked again.
              Point p2 = get_VertexPoint(index: i);
              Point p11 = get_VertexPoint(index: (i - 1));
              if (p11.IsNear(p: p2))
              {
                  vertexs.RemoveAt(index: i);
                  i--;
              }
          }

          //増殖１　：　先端が垂直に修復　開始端
          if (VertexCount > 4)
          {
              Point p = vertexs[index: 2].Point;
              Point b = vertexs[index: 0].Point;
              Point p2 = vertexs[index: 1].Point;
              RotatePoint(p2, b, ref p);
              vertexs[index: 2].Point = p;

              p = vertexs[index: (VertexCount - 3)].Point;
              b = vertexs[index: (VertexCount - 1)].Point;
              p2 = vertexs[index: (VertexCount - 2)].Point;
              RotatePoint(p2, b, ref p);
              vertexs[index: (VertexCount - 3)].Point = p;
          }

          //増殖１　：　先端が垂直に修復　開始端
          for (var i = 2; i < vertexs.Count - 2; i++)
          {
              // Interior vertices that lie on the line through vertex 0 and vertex 1 are dropped,
              // and the index steps back after each removal.
              Point p = vertexs[index: i].Point;
              Point p2 = vertexs[index: 1].Point;
              if (Line.IsOnLine(vertexs[index: 0].Point, p2, p))
              {
                  vertexs.RemoveAt(index: i);
                  i--;
              }
          }

          if (vertexs.Count > 4)
          {
              // The same pruning against the line through the last two vertices walks backward, so
              // a removal never shifts a vertex that is still to be visited.
              for (var i = vertexs.Count - 3; i > 1; i--)
              {
                  Point p = vertexs[index: i].Point;
                  Point p2 = vertexs[index: (vertexs.Count - 2)].Point;
                  if (Line.IsOnLine(vertexs[index: (vertexs.Count - 1)].Point, p2, p))
                  {
                      vertexs.RemoveAt(index: i);
                  }
              }
          }




          //増殖１　：　接続開始部の修復
          while (2 < vertexs.Count - 2)
          {
              // While more than four vertices remain, vertex 2 is dropped for as long as segment
              // 1→2 is parallel to the start connection vector and IsParallel leaves the flag
              // false.
              bool boolean = false;
              Point p2 = vertexs[index: 1].Point;
              if (!get_ChainedItem(index: 1).Vector.IsParallel(vertexs[index: 2].Point - p2, ref boolean) ||
                  boolean) break;

              vertexs.RemoveAt(index: 2);
          }


          //増殖２　：　開始部と終了部の修復
          int start;
          // end trails start by one and both step back after a removal, so vertex end is always
          // the last kept vertex before start. Vertex start is dropped when it is near vertex end,
          // or when (end − start) is parallel to (start+1 − start) with the flag false.
          int end = 1;
          for (start = 2; start < vertexs.Count - 2; start++, end++)
          {
              bool m = false;
              Point p1 = vertexs[index: start].Point;
              Point p2 = vertexs[index: (start + 1)].Point - p1;
              Point p1pp2 = vertexs[index: end].Point - p1;
              if (p1pp2.IsParallel(p2, ref m) && !m)
              {
                  vertexs.RemoveAt(index: start);
                  start--;
                  end--;
              }
              else
              {
                  Point p = vertexs[index: end].Point;
                  Point p3 = vertexs[index: start].Point;
                  if (p.IsNear(p: p3))
                  {
                      vertexs.RemoveAt(index: start);
                      start--;
                      end--;
                  }
              }
          }


          //増殖３　：　終了部の修復
          for (var i = vertexs.Count - 3; i > 1; i--)
          {
              // Walking back from the third-from-last vertex, each vertex is dropped while segment
              // i→i+1 is parallel to the end connection vector with the flag true. The walk stops
              // at the first segment that fails this test.
              bool boolean = false;

              Point p1 = vertexs[index: i].Point;
              Point p2 = vertexs[index: (i + 1)].Point - p1;

              if (!get_ChainedItem(index: 2).Vector.IsParallel(p2, ref boolean) || !boolean)
              {
                  break;
              }

              vertexs.RemoveAt(index: i);
          }

          //1mmの並びを消す
          for (var i = 2; i < VertexCount - 2; i++)
          {
              // A second near-duplicate pass runs because the removals above can make close
              // vertices adjacent.
              Point p2 = get_VertexPoint(index: i);
              Point p4 = get_VertexPoint(index: (i - 1));
              if (p4.IsNear(p: p2))
              {
                  vertexs.RemoveAt(index: i);
                  i--;
              }
          }



          //開始点側の配列差分を取る
          if (existHideArea)
          {
              // For each hide-area list, the last entry is checked against the old end point and
              // then the first entry against the old start point. An entry is replaced only when
              // its S was at the old end and the new picked end has moved away from it.
              foreach (var keyValue in hideAreas.Values)
              {
                  h = keyValue;
                  if (h is null || h.Count <= 0 || vertexs is null || VertexCount <= 1)
                      continue;
                  {
                      // The entry's own no-argument IsNear() result must be true before its S is
                      // compared.
                      if (h[index: h.Count - 1].IsNear())
                      {
                          if (h[index: h.Count - 1].S.IsNear(p: oldEndPoint))
                          {
                              if (!newPoints[newPoints.Count - 1].IsNear(p: h[index: h.Count - 1].S))
                              {
                                  // The old entry is removed, and a new one with start and end
                                  // both at the new last picked point is added only when end 2 is
                                  // connected. At an open end the entry is simply dropped.
                                  h.RemoveAt(index: h.Count - 1);
                                  if (get_ChainedItem(index: 2).ConnectEnd) //側面付近で終端が開放に変わったらHACの更新はしない
                                  {
                                      Point endPoint = newPoints[newPoints.Count - 1];
                                      Point startPoint = newPoints[newPoints.Count - 1];
                                      h.Add(s: startPoint, e: endPoint, surefacePoints: newPoints);
                                  }
                              }
                          }
                      }
                      // The count is checked again because removing the last entry may have
                      // emptied the list.
                      if (h.Count > 0)
                      {
                          if (h[index: 0].IsNear())
                          {
                              if (h[index: 0].S.IsNear(p: oldStartPoint))
                              {
                                  if (!newPoints[index: 0].IsNear(p: h[index: 0].S))
                                  {
                                      h.RemoveAt(index: 0);
                                      if (get_ChainedItem(index: 1).ConnectEnd)//側面付近で終端が開放に変わったらHACの更新はしない
                                      {
                                          Point startPoint = newPoints[index: 0];
                                          Point endPoint = newPoints[index: 0];
                                          h.Add(s: startPoint, e: endPoint, surefacePoints: newPoints);
                                      }
                                  }
                              }
                          }
                      }
                  }
              }
          }


          // The flexible data is updated first with the radii captured at entry, then again
          // without arguments, and only after that are the hide areas revised.
          UpdateFlexibleData(maxRadius, maxRadiusSingle);




          UpdateFlexibleData();
          ReviceHideArea();


          // Radii are restored from the pre-edit copy before RemoveVertexByRadius runs. Linked
          // items are re-placed only when that call returns true.
          RestoreMaxRadius(items: oldFlexibleVertex);

          if (RemoveVertexByRadius())
              ReplaceLinkageItemPoint(begin: oldFlexibleVertex);





          // Success is reported however many vertices the pruning removed.
          return true;
      }

      /// <summary>
      /// 新しいコレクションを受け取る
      /// </summary>
      /// <param name="value"></param>
      /// <returns></returns>
      public bool Set(List<FlexibleVertex> value)
      {
          // The caller's list object itself becomes the vertex list, so later changes the caller
          // makes to it also change this pipe.
          Backup();
          vertexs = value;
          return true;
      }

      /// <summary>
      /// 内部パーツシステムをなぞって内部値をセットする
      /// </summary>
      /// <returns></returns>
      public bool SetPartsSystemData_Size()
      {
          // The size is read from the parts item into a fresh Size and applied through Set. When
          // there is no parts item, the method returns false and the size is left as it was.
          var tempSize = new Size();
          var pItem = GetPartsItem();
          if (pItem is null)
              return false;

          PartsSubSet.GetPipeSize(item: pItem, size: tempSize);
          Set(size: tempSize);
          return true;
      }

      /// <summary>
      /// 画面描画する要素か
      /// </summary>
      /// <returns></returns>
      public override bool IsDisplayPrimitive(bool spaceCheck)
      {
          // The pipe is hidden only when both end items exist and their points coincide. A missing
          // end still counts as displayable.
          ChainedItem p1 = items[index: 1];
          ChainedItem p2 = items[index: 2];
          if (!(p1 is null) && !(p2 is null))
          {
              var distance = p1.Point.Distance(p: p2.Point);
              if (Calc.IsNearZero(value: distance))
                  return false;
          }
          return true;
      }


      /// <summary>
      /// 指定端点を取り外す
      /// </summary>
      /// <param name="no"></param>
      /// <returns></returns>
      public bool Trim(short no)
      {
          // Backup runs before the end is removed. The alignment is then rebuilt at the midpoint
          // of the two ends, using end 1's Normal and Vector.
          Backup();


          items.Trim(no: no);

          ChainedItem pItem = items[index: 1];
          ChainedItem pItem2 = items[index: 2];
          if (!(pItem is null) && !(pItem2 is null))
          {
              // Example: ends at (0,0,0) and (200,100,0) place the alignment point at (100,50,0).
              Point newAlignmentPoint = (pItem.Point + pItem2.Point) * 0.5;
              SetPartsAlignmentInfo(newAlignmentPoint, pItem.Normal, pItem.Vector);
          }

          return true;
      }

      /// <summary>
      /// トリムして端部位置をカスタマイズ
      /// </summary>
      /// <param name="no"></param>
      /// <param name="movePoint"></param>
      /// <returns></returns>
      public bool Trim(short no, Point movePoint)
      {


          // Same as the one-argument Trim, except movePoint is passed to items.Trim before the
          // alignment is rebuilt from the ends.
          Backup();


          items.Trim(no: no, movePoint: movePoint);

          ChainedItem pItem = items[index: 1];
          ChainedItem pItem2 = items[index: 2];
          if (!(pItem is null) && !(pItem2 is null))
          {
              Point newAlignmentPoint = (pItem.Point + pItem2.Point) * 0.5;
              SetPartsAlignmentInfo(newAlignmentPoint, pItem.Normal, pItem.Vector);
          }

          return true;
      }


      /// <summary>
      /// 逆方向に作図されているかを検査
      /// </summary>
      /// <returns></returns>
      public bool IsInversionRoute(bool edgeChack)
      {
          // The test direction runs from end 2 to end 1.
          if (!(ChainedItems is null) && ChainedItems.Count > 1)
          {
              ref Point refItem = ref ChainedItems[index: 2].Point;
              var index = ChainedItems[index: 1].Point - refItem;
              // Coincident ends are never reported as inverted.
              if (index.IsNear())
              {
                  return false;
              }
              Point item = index.UnitVector();
              ref Point refItem2 = ref ChainedItems[index: 1].Vector;

              // The route is inverted when that direction has a negative component along end 1's
              // Vector and IsParallel accepts it against that vector. Example: end 1 at (0,0,0)
              // with Vector (1,0,0) and end 2 at (100,0,0) give (−1,0,0), so the route is reported
              // inverted.
              if (item.ComponentsOfVector(refItem2) < 0.0)
              {
                  Point item2 = index.UnitVector();
                  ref Point refItem3 = ref ChainedItems[index: 1].Vector;

                  if (item2.IsParallel(refItem3))
                  {
                      // With the edge check on, a route where either end is connected is never
                      // reported as inverted.
                      if (edgeChack)
                      {
                          if (ChainedItems[index: 1].ConnectEnd || ChainedItems[index: 2].ConnectEnd)
                          {
                              return false;
                          }
                      }
                      return true;
                  }
              }
          }
          return false;
      }

      public bool IsInversionRoute()
      {
          // Calls the one-argument form without the edge check.
          return IsInversionRoute(edgeChack: false);
      }



      public bool IsFlexibleRoute()
      {
          // True only when the property value equals "FlexibleRoute" exactly.
          var a = "FlexibleRoute";

          if (GetPropertyValue("動作タイプ") == a)
          {
              return true;
          }
          return false;
      }



      private bool StraightPointIndex(ref int stIndex, ref int etIndex)
      {
          // Runs the static search on this pipe's current vertex points.
          return StraightPointIndex(points: VertexPoints, stIndex: ref stIndex, etIndex: ref etIndex);
      }




      /// <summary>
      /// 直線部分点列のインデックスを返す
      /// </summary>
      /// <param name="points"></param>
      /// <param name="stIndex"></param>
      /// <param name="etIndex"></param>
      /// <param name="zVector">ストレートのベクトルを指定します</param>
      /// <returns></returns>
      public static bool StraightPointIndex(PointArray points, ref int stIndex, ref int etIndex, Point zVector)
      {
          //ストレートガイドの立ち上げ位置を探索
          //点列と端点番号の指定チェック
          int s, e;
          Point bia3d, p0_buff;



          // Any failed check returns false and leaves both ref arguments unchanged.
          if (points is null)
              return false;


          if (stIndex < 0 || stIndex >= points.Count ||
              etIndex < 0)
              return false;

          var p1 = etIndex;
          if (p1 >= points.Count) return false;

          var p = stIndex;
          if (p == p1) return false;


          // The indices are ordered so that s < e, whatever order the caller passed them in.
          if (p < p1)
          {
              s = stIndex;
              e = etIndex;
          }
          else
          {
              s = etIndex;
              e = stIndex;
          }








          //斜めは判定しない
          Point p2 = points[index: e];
          // A seed pair whose points coincide has no direction, so the search fails.
          if (points[index: s].IsNear(p: p2))
              return false;





          p0_buff = points[index: e];
          // startVector points from the e point toward the s point. Every later step is tested
          // against this fixed vector, not against the neighbouring segment.
          Point bia = points[index: s] - p0_buff;
          var startVector = bia.UnitVector();



          //端点番号を前に移動
          if (s - 1 >= 0)
          {
              int i;

              // s moves back one vertex at a time until it reaches 0 or the segment (s−1)→s stops
              // being parallel. Example: A(0,0,0), B(100,0,0), C(200,0,0), D(200,100,0) with seed
              // 1..2 moves s to 0.
              do
              {
                  p0_buff = points[index: (s - 1)];
                  bia3d = points[index: s] - p0_buff;
                  var point1 = bia3d.UnitVector();
                  if (!startVector.IsParallel(point1))
                  {
                      break;
                  }

                  i = s - 1;
                  s--;
              } while (i >= 1);
          }

          //端点番号を後ろに移動
          if (e + 1 < points.Count)
          {
              // e advances in step with i, so each test uses the segment from the current e to the
              // next vertex. In the example, C→D is not on the x axis, so e stays at 2 and the
              // result is 0..2.
              for (var i = e + 1; i < points.Count; i++)
              {
                  Point p3 = points[index: i];
                  p2 = points[index: e] - p3;
                  Point p4 = p2;
                  var point = p4.UnitVector();
                  if (!startVector.IsParallel(point))
                  {
                      break;
                  }

                  int index = e + 1;
                  e = index;
              }
          }




          // When zVector is not empty, both walks run again against zVector, starting from the
          // already widened s and e.
          if (!zVector.IsEmpty())
          {
              //端点番号を前に移動
              if (s - 1 >= 0)
              {
                  int i;
                  do
                  {
                      p0_buff = points[index: (s - 1)];
                      bia3d = points[index: s] - p0_buff;
                      var point1 = bia3d.UnitVector();
                      if (!zVector.IsParallel(point1))
                      {
                          break;
                      }

                      i = s - 1;
                      s--;
                  } while (i >= 1);
              }

              //端点番号を後ろに移動
              if (e + 1 < points.Count)
              {
                  for (var i = e + 1; i < points.Count; i++)
                  {
                      Point p3 = points[index: i];
                      Point p2bia2 = points[index: e] - p3;
                      Point p4 = p2bia2;
                      var point = p4.UnitVector();
                      if (!zVector.IsParallel(point))
                      {
                          break;
                      }

                      int index = e + 1;
                      e = index;
                  }
              }
          }






          // The ref arguments are written only on success.
          stIndex = s;
          etIndex = e;

          return true;
      }




      /// <summary>
      /// Runs the static zVector search on this pipe's vertex points.
      /// </summary>
      public bool StraightPointIndex(ref int stIndex, ref int etIndex, Point zVector)
      {
          //ストレートガイドの立ち上げ位置を探索
          return StraightPointIndex(points: VertexPoints, stIndex: ref stIndex, etIndex: ref etIndex, zVector: zVector);
      }

      /// <summary>
      /// 直線部分点列のインデックスを返す
      /// </summary>
      /// <param name="points"></param>
      /// <param name="stIndex"></param>
      /// <param name="etIndex"></param>
      /// <returns></returns>
      public static bool StraightPointIndex(PointArray points, ref int stIndex, ref int etIndex)
      {
          //ストレートガイドの立ち上げ位置を探索
          //点列と端点番号の指定チェック
          int s, e;
          Point p0;


          // Works like the zVector overload but without the second widening pass.
          if (points is null)
              return false;


          if (stIndex < 0 || stIndex >= points.Count ||
              etIndex < 0)
              return false;

          var p1 = etIndex;
          if (p1 >= points.Count) return false;

          var p = stIndex;
          if (p == p1) return false;


          if (p < p1)
          {
              s = stIndex;
              e = etIndex;
          }
          else
          {
              s = etIndex;
              e = stIndex;
          }


          //斜めは判定しない
          Point p2 = points[index: e];
          if (points[index: s].IsNear(p: p2))
              return false;


          p0 = points[index: e];
          Point bia = points[index: s] - p0;
          var startVector = bia.UnitVector();


          //端点番号を前に移動
          if (s - 1 >= 0)
          {
              int i;

              do
              {
                  Point p5 = points[index: (s - 1)];
                  Point bia3d = points[index: s] - p5;
                  var point1 = bia3d.UnitVector();
                  if (!startVector.IsParallel(point1))
                  {
                      break;
                  }

                  i = s - 1;
                  s--;
              } while (i >= 1);
          }

          //端点番号を後ろに移動

          if (e + 1 < points.Count)
          {
              for (var i = e + 1; i < points.Count; i++)
              {
                  Point p3 = points[index: i];
                  p2 = points[index: e] - p3;
                  Point p4 = p2;
                  var vector = p4.UnitVector();
                  if (!startVector.IsParallel(vector))
                  {
                      break;
                  }

                  int index = e + 1;
                  e = index;
              }
          }





          stIndex = s;
          etIndex = e;

          return true;
      }


      public bool StraightPointIndex(ref int stIndex, ref int etIndex, bool ConnectCheck)
      {
          //ストレートガイドの立ち上げ位置を探索
          //点列と端点番号の指定チェック
          int s, e;

          // Indices are validated against VertexCount, and vertex points are read one at a time
          // through get_VertexPoint.
          if (stIndex < 0 || stIndex >= VertexCount || etIndex < 0)
              return false;

          var p1 = etIndex;
          if (p1 >= VertexCount) return false;

          var p = stIndex;
          if (p == p1) return false;


          if (p < p1)
          {
              s = stIndex;
              e = etIndex;
          }
          else
          {
              s = etIndex;
              e = stIndex;
          }





          //斜めは判定しない

          Point p3 = get_VertexPoint(index: s);
          Point p2 = get_VertexPoint(index: e);
          if (p3.IsNear(p: p2))
          {
              return false;
          }



          Point p4 = get_VertexPoint(index: e);

          Point p5 = get_VertexPoint(index: s);
          Point bia = p5 - p4;
          var startVector = bia.UnitVector();



          //端点番号を前に移動
          if (s - 1 >= 0)
          {
              int i;
              do
              {
                  Point p6 = get_VertexPoint(index: (s - 1));
                  Point p7 = get_VertexPoint(index: s);
                  Point bia3d = p7 - p6;
                  var point1 = bia3d.UnitVector();
                  if (!startVector.IsParallel(point1))
                  {
                      break;
                  }

                  i = s - 1;
                  s--;
              } while (i >= 1);
          }

          //端点番号を後ろに移動
          if (e + 1 < VertexCount)
          {
              for (var i = e + 1; i < VertexCount; i++)
              {
                  Point p8 = get_VertexPoint(index: i);
                  Point p9 = get_VertexPoint(index: e);
                  Point p2bia2 = p9 - p8;
                  var point = p2bia2.UnitVector();
                  if (!startVector.IsParallel(point))
                  {
                      break;
                  }

                  int index = e + 1;
                  e = index;
              }
          }




          // With ConnectCheck, a run that reaches the first or last vertex needs that end's
          // chained item to exist and be connected. Otherwise the method returns false and leaves
          // the arguments unchanged.
          if (ConnectCheck)
          {
              if (s == 0)
              {
                  ChainedItem cItem = get_ChainedItem(index: 1);
                  if (cItem is null)
                      return false;
                  if (!cItem.ConnectEnd)
                      return false;
              }

              if (e == VertexCount - 1)
              {
                  ChainedItem cItem2 = get_ChainedItem(index: 2);
                  if (cItem2 is null)
                      return false;
                  if (!cItem2.ConnectEnd)
                      return false;
              }
          }


          stIndex = s;
          etIndex = e;

          return true;
      }





      /// <summary>
      /// 直線部分を垂直方向に拡張
      /// </summary>
      /// <param name="points"></param>
      /// <param name="startIndex"></param>
      /// <param name="endIndex"></param>
      /// <param name="mat4"></param>
      /// <param name="moveVector"></param>
      public static void ExpandVertical(PointArray points, ref int startIndex, ref int endIndex, Matrix mat4,
          Point moveVector)
      {
          // Invalid input returns without touching the indices.
          if (points is null)
              return;


          if (startIndex < 0 || startIndex >= points.Count || endIndex < 0 ||
              endIndex >= points.Count)
              return;

          // p1b is the view Z axis transformed by mat4, and p2b is the move direction transformed
          // the same way. Both are unit vectors.
          Point p0b = Point.ZVector * mat4;
          Point p1b = p0b.UnitVector();
          Point p21 = moveVector * mat4;
          Point p2b = p21.UnitVector();




          var p1 = startIndex;
          var p2 = endIndex;
          // A distinct index pair is treated as a seed run, while an equal pair is grown in both
          // directions along p1b.
          if (p1 != p2)
          {
              int start;

              Point p3 = points[index: p2];
              Point p4 = points[index: startIndex] - p3;
              Point p2bia = p4.UnitVector();
              // The seed run must lie along p1b, otherwise the indices stay unchanged.
              if (!p2bia.IsParallel(p1b)) return;

              start = startIndex;
              var index1 = start;
              var seedEnd = endIndex;
              var index3 = -1;
              int index4 = -1;
              var computedVector = 0.0;
              // The segment before the start is inspected only if it is along neither p1b nor p2b.
              if (start > 0)
              {
                  int end = start - 1;
                  var index = start;
                  Point p5 = points[index: index];
                  Point p6 = points[index: end] - p5;
                  Point p2bia2 = p6.UnitVector();
                  if (!p2bia2.IsParallel(p1b))
                  {
                      if (!p2bia2.IsParallel(p2b))
                      {
                          Point bia3d = p2b.Vertical();
                          // A segment perpendicular to p2b widens startIndex at once. Any other
                          // slanted segment is only remembered, together with the size of its
                          // component along p2b.
                          if (p2bia2.IsParallel(bia3d))
                          {
                              if (StraightPointIndex(points: points, stIndex: ref end, etIndex: ref index))
                              {
                                  startIndex = end;
                              }
                          }
                          else
                          {
                              index3 = end;
                              index4 = index;
                              computedVector = System.Math.Abs(value: p2b.ComponentsOfVector(p2bia2));
                          }
                      }
                  }
              }

              // The segment after the end is classified the same way.
              var count = points.Count - 1;
              var end1 = endIndex;
              if (end1 < count)
              {
                  var current = end1;
                  var next = end1 + 1;
                  Point pp2bia = points[index: next];
                  Point p2bia3 = points[index: current] - pp2bia;
                  Point p2bia4 = p2bia3.UnitVector();
                  if (!p2bia4.IsParallel(p1b))
                  {
                      if (!p2bia4.IsParallel(p2b))
                      {
                          Point bia2b = p2b.Vertical();
                          if (!p2bia4.IsParallel(bia2b) && index3 >= 0)
                          {
                              p2bia3 = -p2bia4;
                              // When both neighbours are slanted, the one with the smaller
                              // component along p2b is widened. Example: a remembered 0.8 against
                              // 0.3 here widens the end side.
                              if (System.Math.Abs(value: p2b.ComponentsOfVector(p2bia3)) < computedVector)
                              {
                                  if (StraightPointIndex(points: points, stIndex: ref index3, etIndex: ref index4))
                                  {
                                      startIndex = index3;
                                  }
                              }
                              else
                              {
                                  if (StraightPointIndex(points: points, stIndex: ref current, etIndex: ref next))
                                  {
                                      endIndex = next;
                                  }
                              }
                          }
                          else
                          {
                              // A perpendicular next segment, or one with no remembered start
                              // candidate, widens the end side.
                              if (StraightPointIndex(points: points, stIndex: ref current, etIndex: ref next))
                              {
                                  endIndex = next;
                              }
                          }
                      }
                  }
              }



              // If only the start moved, the end becomes the old start; if only the end moved, the
              // start becomes the old end. The pair then names the neighbouring run. Example: seed
              // 3..5 with the start widened to 1 yields 1..3. If both moved, both new values are
              // kept.
              if (startIndex != index1)
              {
                  if (endIndex == seedEnd)
                  {
                      endIndex = index1;
                  }
              }
              else
              {
                  if (endIndex != seedEnd)
                  {
                      startIndex = seedEnd;
                  }
              }
          }
          else
          {
              // For a single index, startIndex and endIndex are grown outward while the
              // neighbouring segments stay parallel to p1b.
              var walkStart = startIndex;
              if (walkStart > 0)
              {
                  do
                  {
                      var end = walkStart - 1;
                      Point p3 = points[index: end];
                      Point point3 = points[index: walkStart] - p3;
                      if (!point3.IsParallel(p1b))
                      {
                          break;
                      }

                      startIndex = end;
                      walkStart--;
                  } while (walkStart > 0);
              }

              var walkEnd = endIndex;
              if (walkEnd < points.Count - 1)
              {
                  int start;
                  do
                  {
                      start = walkEnd + 1;
                      Point p3 = points[index: start];
                      Point point4 = points[index: walkEnd] - p3;
                      if (!point4.IsParallel(p1b))
                      {
                          break;
                      }

                      endIndex = start;
                      walkEnd = start;
                  } while (walkEnd < points.Count - 1);
              }
          }
      }

      /// <summary>
      /// ニュートラル方向と直線部端点列から垂直方向の拡張
      /// </summary>
      /// <param name="startIndex"></param>
      /// <param name="endIndex"></param>
      /// <param name="drawingSurface"></param>
      /// <param name="moveVector"></param>
      public void ExpandVertical(ref int startIndex, ref int endIndex, IDrawingSurface drawingSurface,
          Point moveVector)
      {
          // A null surface falls back to CurrentViewport. If that is also null, the indices are
          // left unchanged.
          if (drawingSurface is null)
              drawingSurface = CurrentViewport;

          if (drawingSurface is null)
              return;

          // The surface's reverse transform maps the view Z axis and the move vector into the
          // space of the vertex points.
          Matrix mat4 = drawingSurface.TransformReverseMatrix;
          ExpandVertical(points: VertexPoints, startIndex: ref startIndex, endIndex: ref endIndex, mat4: mat4,
              moveVector: moveVector);
      }



      public override string GetSymbolPartsPath()
      {
          // An empty Code yields an empty path instead of a parts ID.
          if (!string.IsNullOrEmpty(value: Code))
          {
              return PartsID.GetPurposeSymbolPartsID(Code).FullID;
          }

          return "";
      }

      /// <summary>
      /// 中間地点の通線を取得
      /// </summary>
      /// <returns></returns>
      public int GetMiddleLine()
      {
          int i;
          var buff = 0.0;
          // The first pass sums the segment lengths. The second pass returns the index of the end
          // vertex of the segment that crosses half of that total. Example: lengths 100, 300 and
          // 100 give a half of 250, crossed at index 2.
          for (i = 1; i < VertexCount; i++)
          {
              Point p1 = get_VertexPoint(index: (i - 1));
              Point p2 = get_VertexPoint(index: i);
              buff = p2.Distance(p: p1) + buff;
          }
          var halfLength = buff * 0.5;
          var runningLength = 0.0;
          for (i = 1; i < VertexCount; i++)
          {
              Point store = get_VertexPoint(index: (i - 1));
              Point p2 = get_VertexPoint(index: i);
              runningLength = p2.Distance(p: store) + runningLength;
              if (halfLength < runningLength)
              {
                  return i;
              }
          }
          // Returns −1 when there are fewer than two vertices or the total length is zero.
          return -1;
      }



      public bool IsOnLine(Point point)
      {
          // True as soon as any segment between consecutive vertices contains the point.
          if (!(vertexs is null) && VertexCount != 0)
          {
              for (var i = 0; i < VertexCount - 1; i++)
              {
                  var next = i + 1;
                  Point p2 = get_VertexPoint(index: next);
                  if (Line.IsOnLine(get_VertexPoint(index: i), p2, point))
                      return true;
              }
          }

          return false;
      }




      public void AddVertexs(FlexiblePipe pipe)
      {
          // Backup runs before the append. The other pipe's vertices are copied one by one and
          // added after this pipe's own, and pipe itself must not be null.
          Backup();

          if (!(pipe.vertexs is null))
          {
              if (vertexs is null)
                  vertexs = new List<FlexibleVertex>();

              foreach (var node in pipe.vertexs)
              {
                  vertexs.Add(item: new FlexibleVertex(fv: node));
              }
          }
      }


      public PointArray GetAutoPurposeMarkPoints(IDrawingSurface drawingSurface)
      {
          // The buffer field exists only for the duration of GetPrimitives. Whatever it holds when
          // that call returns is handed back, and the field is reset to null.
          purposePointsBuff = new PointArray();
          GetPrimitives(drawingSurface: drawingSurface);
          var points = purposePointsBuff;
          purposePointsBuff = null;
          return points;
      }
    }
}
