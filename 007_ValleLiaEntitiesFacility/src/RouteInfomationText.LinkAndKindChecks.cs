/*
 * Computes where a route information text's lead line should end on the shape drawn around it, and
 * answers what the text is linked to and what kind of text it is. The three lead-line methods
 * intersect the line from a base toward an offset with a circle, a rounded rectangle or a frame
 * route's arc, choose one end point, give it the Z that GetLeadLineNoArrowPoint has in the
 * surface's transformed space, and map it back with TransformReverseMatrix. Link queries resolve
 * the linked entity from LinkID, from a "RouteInfomationLink" linkage item, or from the parallel
 * lead-line ID lists, then test it with GetIRoute and type checks. The remaining checks classify
 * the text by its EntityType string, its decoration enum values, its origin format and its
 * BaseAlignment.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using Alignment = ValleLia.Drawing.Text.Alignment;
using Arc = ValleLia.Math.Arc;
using Circle = ValleLia.Math.Circle;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 経路情報エンティティ
    /// </summary>
    public partial class RouteInfomationText : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList,
                                                                                        IModifyOnAxis,
                                                                                        IModifyPoint, IModifyAngle, IDeleteRange, ICopyToClipboard, IBaseFloorName
        , ILinkExternalEntity, IAddPoint, IDeletePoint
    {
        /// <summary>
        /// 円と引き出し線の交点から引き出し線の終点を取得する処理
        /// </summary>
        /// <param name="drawingSurface">作図面</param>
        /// <param name="drawBase">引き出し線の基点</param>
        /// <param name="drawOffset">引き出し線の終点</param>
        /// <param name="drawCircle">交点を求める円</param>
        /// <returns>引き出し線の終点</returns>
        protected PointArray GetLeadLinePoint_CircleCrossPoints(IDrawingSurface drawingSurface, Point drawBase, Point drawOffset, Circle drawCircle)
        {

            // Returns a one-point array holding the lead line's end on drawCircle. The line from
            // drawBase toward drawOffset is crossed with the circle in XY, and the qualifying
            // crossing nearest drawBase is kept. That crossing is then mapped with
            // TransformReverseMatrix, so drawBase and drawOffset are expected in the surface's
            // transformed space. The array is never returned empty: when nothing crosses, it holds
            // drawBase itself.
            var result = new PointArray();

            // 現在の配管補助ブロックの基準座標と現在の引出線の終点から引き出し線の中心位置を求める
            PointArray acrossPoints = drawCircle.GetCrossPointXY(drawBase, drawOffset);

            // With no crossing at all, the lead line ends at its own base. That base is mapped
            // back the same way a crossing would be, so callers still receive exactly one point.
            if (acrossPoints.Count == 0)
            {
                // 外接円と交点なんてもてない場合でもちゃんとした引き出し線を引くための暫定処理
                Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
                result.Add(drawBase * transformReverseMatrix);

                // GC.KeepAlive keeps this entity reachable up to the return. The same call appears
                // before many of the returns below.
                GC.KeepAlive(this);
                return result;
            }

            // nearPoint and nearDistance hold the best crossing found so far. isFirst records
            // whether any crossing has been accepted yet, so the first accepted one is taken
            // regardless of its distance.
            Point nearPoint = new Point();
            bool isFirst = false;
            Point currentVector;
            Point calcVector;
            double nearDistance = 0;

            // 交点を取得しながら自分から一番近い点を取得
            foreach (Point item in acrossPoints)
            {
                // Distances and directions are measured in XY only. calcVector, the lead line's
                // own direction, is recomputed on each pass but does not depend on the item.
                double compDistance = drawBase.DistanceXY(item);
                calcVector = (drawOffset - drawBase).UnitVectorXY();
                currentVector = (item - drawBase).UnitVectorXY();

                // A candidate replaces the current one only if it is closer to the base.
                // Candidates behind the base are skipped by the valvavan test and never set isFirst, so
                // a rejected first item does not block later ones.
                if (isFirst == false || compDistance < nearDistance)
                {
                    // Example: a circle with centre (0,0) and radius 5, drawBase (10,0) and
                    // drawOffset (0,0) give crossings (5,0) and (-5,0), at distances 5 and 15. If
                    // both pass the test below, (5,0) is kept. Because the comparison above is
                    // strict, a later crossing at an equal distance never replaces an accepted
                    // one.
                    double valvavan = Point.Valvavan(calcVector, currentVector);
                    // The valvavan product must be zero or more, so only crossings on the drawBase to
                    // drawOffset side count. The far side of the circle behind the base is
                    // ignored.
                    if (valvavan >= 0)
                    {
                        nearDistance = compDistance;
                        nearPoint = item;
                        isFirst = true;
                    }
                }
            }

            // The crossing comes from an XY computation, so its Z is replaced with the Z that the
            // lead line's no-arrow point has after TransformMatrix. This puts the end point at the
            // lead line's own height in the transformed space before the reverse mapping below.
            var transformMatrix = drawingSurface.TransformMatrix;
            var leadLineNoArrowPoint = GetLeadLineNoArrowPoint() * transformMatrix;

            nearPoint.Z = leadLineNoArrowPoint.Z;

            var transformReverseMatrix2 = drawingSurface.TransformReverseMatrix;
            nearPoint *= transformReverseMatrix2;

            result.Add(nearPoint);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 角丸矩形と引き出し線の交点から引き出し線の終点を取得する処理
        /// </summary>
        /// <param name="drawingSurface">作図面</param>
        /// <param name="drawBase">引き出し線の基点</param>
        /// <param name="drawOffset">引き出し線の終点</param>
        /// <param name="drawS1">一方の辺の始点</param>
        /// <param name="drawE1">一方の辺の終点</param>
        /// <param name="drawS2">もう一方の辺の始点</param>
        /// <param name="drawE2">もう一方の辺の終点</param>
        /// <param name="radius">角丸の半径</param>
        /// <returns>引き出し線の終点</returns>
        protected PointArray GetLeadLinePoint_RoundRectCrossPoints(IDrawingSurface drawingSurface, Point drawBase, Point drawOffset, Point drawS1, Point drawE1, Point drawS2, Point drawE2, double radius)
        {
            // Returns a one-point array with the lead line's end on a rectangle with rounded
            // corners. S1–E1 and S2–E2 are two opposite sides, and S1–S2 and E1–E2 close the other
            // two, so the four corners must be passed in that pairing. Crossings with the straight
            // sides and with the four quarter-circle corner arcs are gathered in calcPoints. The
            // same nearest-in-direction selection and Z handling as the circle version then picks
            // one of them.
            PointArray result = new PointArray();
            PointArray calcPoints = new PointArray();

            Point calcPoint = new Point();

            // 基本の4辺が線に交わっている場合
            {
                // Each side is tested as the full corner-to-corner segment. calcPoint is reused
                // through ref for every test, so a side adds a point only when its call reports a
                // crossing.
                if (Line.GetCrossPointXY(drawBase, drawOffset, drawS1, drawE1, true, ref calcPoint))
                {
                    calcPoints.Add(calcPoint);
                }

                if (Line.GetCrossPointXY(drawBase, drawOffset, drawS2, drawE2, true, ref calcPoint))
                {
                    calcPoints.Add(calcPoint);
                }

                if (Line.GetCrossPointXY(drawBase, drawOffset, drawS1, drawS2, true, ref calcPoint))
                {
                    calcPoints.Add(calcPoint);
                }

                if (Line.GetCrossPointXY(drawBase, drawOffset, drawE1, drawE2, true, ref calcPoint))
                {
                    calcPoints.Add(calcPoint);
                }
            }

            // 現在の配管補助ブロックの基準座標と現在の引出線の終点から引き出し線の中心位置を求める
            Point vector = (drawE1 - drawS1).UnitVectorXY();
            // vector is the unit direction S1→E1, and xvector is the unit direction from side 2
            // toward side 1 (E2→E1). Their cross product gives the normal shared by all four
            // corner arcs. Example: S1 (0,10), E1 (20,10), S2 (0,0) and E2 (20,0) give vector
            // (1,0,0), xvector (0,1,0) and normal (0,0,1).
            Point xvector = (drawE1 - drawE2).UnitVectorXY();
            Point tempZVect = Point.Cross(vector, xvector);
            Point normal = tempZVect.UnitVector();

            Arc calcArc = new Arc();

            // A single Arc object serves all four corners. Radius, the 90-degree sweep, Vector and
            // Normal stay fixed; only Center and StartAngle are reset before each crossing test.
            calcArc.Radius = radius;
            calcArc.SweepAngle = 90;
            calcArc.Vector = vector;
            calcArc.Normal = normal;

            // 各頂点にも交点ない？
            // 左上の頂点
            {
                // Each corner centre is inset by radius from both adjoining sides. With the
                // rectangle above and radius 2, this centre is S1 + (2,0) − (0,2) = (2,8), and the
                // arc starts at 90 degrees.
                Point vX = xvector * radius;
                Point vY = vector * radius;
                Point vS = drawS1 + vY - vX;
                calcArc.Center = vS;
                calcArc.StartAngle = 90;
                var calcArcPoints = calcArc.GetCrossPointXY(drawBase, drawOffset);
                if (calcArcPoints.Count > 0)
                {
                    // Only the first crossing the arc reports is kept, even if the lead line meets
                    // that corner arc more than once.
                    var calcArcPoint = calcArcPoints[0];
                    calcPoints.Add(calcArcPoint);
                }
            }

            // 右上
            {
                // The same inset taken from E1 gives (20,10) − (2,0) − (0,2) = (18,8) in the
                // example, with the arc starting at 0 degrees.
                Point vX = xvector * radius;
                Point vY = vector * radius;
                Point vS = drawE1 - vY - vX;
                calcArc.Center = vS;
                calcArc.StartAngle = 0;
                var calcArcPoints = calcArc.GetCrossPointXY(drawBase, drawOffset);
                if (calcArcPoints.Count > 0)
                {
                    var calcArcPoint = calcArcPoints[0];
                    calcPoints.Add(calcArcPoint);
                }
            }

            // 左下の頂点
            {
                // From S2 the inset moves along vector and toward side 1: (0,0) + (2,0) + (0,2) =
                // (2,2) in the example, with a start angle of 180.
                Point vM1 = xvector * radius;
                Point vM2 = vector * radius;
                Point vS = drawS2 + vM2 + vM1;
                calcArc.Center = vS;
                calcArc.StartAngle = 180;
                var calcArcPoints = calcArc.GetCrossPointXY(drawBase, drawOffset);
                if (calcArcPoints.Count > 0)
                {
                    var calcArcPoint = calcArcPoints[0];
                    calcPoints.Add(calcArcPoint);
                }
            }

            // 右下の頂点
            {
                // From E2 the inset gives (20,0) − (2,0) + (0,2) = (18,2) in the example, with a
                // start angle of 270.
                Point vM1 = xvector * radius;
                Point vM2 = vector * radius;
                Point vS = drawE2 - vM2 + vM1;
                calcArc.Center = vS;
                calcArc.StartAngle = 270;
                var calcArcPoints = calcArc.GetCrossPointXY(drawBase, drawOffset);
                if (calcArcPoints.Count > 0)
                {
                    var calcArcPoint = calcArcPoints[0];
                    calcPoints.Add(calcArcPoint);
                }
            }

            // When neither a side nor a corner arc is crossed, the lead line falls back to
            // drawBase, as in the circle version.
            if (calcPoints.Count == 0)
            {
                // 外接円と交点なんてもてない場合でもちゃんとした引き出し線を引くための暫定処理
                Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
                result.Add(drawBase * transformReverseMatrix);

                GC.KeepAlive(this);
                return result;
            }

            Point nearPoint = new Point();
            bool isFirst = false;
            Point currentVector;
            Point calcVector;
            double nearDistance = 0;

            // 交点を取得しながら自分から一番近い点を取得
            foreach (Point item in calcPoints)
            {
                double compDistance = drawBase.DistanceXY(item);
                calcVector = (drawOffset - drawBase).UnitVectorXY();
                currentVector = (item - drawBase).UnitVectorXY();

                // The selection rule matches the circle version. The first crossing that passes
                // the valvavan test is taken, and after that only a strictly closer one replaces
                // it.
                if (isFirst == false || compDistance < nearDistance)
                {
                    double valvavan = Point.Valvavan(calcVector, currentVector);
                    if (valvavan >= 0)
                    {
                        nearDistance = compDistance;
                        nearPoint = item;
                        isFirst = true;
                    }
                }
            }

            // 引出線と交わるのでOK
            var transformMatrix = drawingSurface.TransformMatrix;
            // As in the circle version, the chosen point takes the no-arrow point's Z in the
            // transformed space before it is mapped back.
            var leadLineNoArrowPoint = GetLeadLineNoArrowPoint() * transformMatrix;

            nearPoint.Z = leadLineNoArrowPoint.Z;

            var transformReverseMatrix2 = drawingSurface.TransformReverseMatrix;
            nearPoint *= transformReverseMatrix2;

            result.Add(nearPoint);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns the lead line end for text linked to an arc-shaped frame route, as a list
        /// holding at most one point. ent must implement IFrameRoute, because the explicit cast
        /// below throws otherwise. The list stays empty when GetFrameRouteArc reports no arc.
        /// Otherwise the arc is widened or narrowed by half the frame's cross-section, so the end
        /// lands on the frame's outer line on the side where the lead line starts.
        /// </summary>
        protected PointArray GetLeadLinePoint_FrameOfArcType(Entity ent, IDrawingSurface drawingSurface)
        {
            var anchorBase = new PointArray();
            Point result;
            // zVect is the screen Z axis mapped back through the reverse matrix. It decides below
            // whether the arc and the frame profile face the view.
            var transformReverseMatrix = drawingSurface.TransformReverseMatrix;

            // 現在の座標系から見たZ軸判定
            var zVect = Point.ZVector * transformReverseMatrix;

            // 画面表示座標系でのZ位置調整
            var transformMatrix = drawingSurface.TransformMatrix;

            {
                // フレーム配管の場合ならフレームの外周線サイズを取得してその位置に文字を配置する
                var leadLineNoArrowPoint = GetLeadLineNoArrowPoint();
                var cut = leadLineNoArrowPoint * transformMatrix;

                IFrameRoute anchorFrameRoute = (IFrameRoute)ent;
                Point anchorFrameRouteNormal = anchorFrameRoute.GetFrameRouteNormal();
                Point anchorFrameRouteVector = anchorFrameRoute.GetFrameRouteVector();
                // The cross product of the frame normal and the frame vector gives the frame's
                // third axis, anchorXPoint. It is used below to see which side of the frame
                // profile faces the view.
                var tempZVect = Point.Cross(anchorFrameRouteNormal, anchorFrameRouteVector);

                // 配置位置
                Point anchorXPoint = tempZVect.UnitVector();

                var anchorRouteArc = new Arc();
                if (GetFrameRouteArc(ent, ref anchorRouteArc))
                {
                    result = new Point();
                    // When the arc's plane does not face the view, the circle intersection is
                    // skipped. The entity's own BasePoint is used as the end, without the Z
                    // adjustment applied in the other branch.
                    if (!anchorRouteArc.Normal.IsParallel(zVect))
                    {
                        // 前後部にフレームがあるほうに配線しているとき処理
                        result = BasePoint;
                    }
                    else
                    {
                        var anchorCircle = new Circle
                        {
                            Center = anchorRouteArc.Center,
                            Radius = anchorRouteArc.Radius,
                            Vector = anchorRouteArc.Vector,
                            Normal = anchorRouteArc.Normal
                        };
                        var leadLineNoArrowPoint2 = GetLeadLineNoArrowPoint();
                        // The no-arrow point counts as outside the arc when it is at least as far
                        // from the centre as its projection onto the circle, so a point exactly on
                        // the circle counts as outside.
                        Point anchorArcPoint = anchorCircle.Project(leadLineNoArrowPoint2);

                        bool outside =
                            leadLineNoArrowPoint2.Distance(anchorCircle.Center) >=
                            anchorArcPoint.Distance(anchorCircle.Center);

                        var plusWidth = 0.0;

                        // plusWidth is half the frame width when the frame normal faces the view,
                        // and half its height when anchorXPoint does. In any other orientation it
                        // stays 0, and the circle keeps the arc's radius.
                        if (anchorFrameRouteNormal.IsParallel(zVect))
                        {
                            // -- ここから
                            // クリックした補助配管が寸法線または矢印線どっちに引き出し線引きますか？
                            // このＸ軸はフレーム配管のＹ軸になります
                            plusWidth = anchorFrameRoute.GetFrameShapeWidth() * 0.5;
                        }
                        else if (anchorXPoint.IsParallel(zVect))
                        {
                            // -- ここから
                            // クリックした補助配管が寸法線または矢印線どっちに引き出し線引きますか？
                            // このＸ軸はフレーム配管のＸ軸になります
                            plusWidth = anchorFrameRoute.GetFrameShapeHeight() * 0.5;
                        }

                        // Example: an arc radius of 100 and a frame width of 20 give a circle of
                        // radius 110 for an outside start point and 90 for an inside one.
                        if (outside)
                        {
                            anchorCircle.Radius = anchorCircle.Radius + plusWidth;
                        }
                        else
                        {
                            anchorCircle.Radius = anchorCircle.Radius - plusWidth;
                        }

                        Point start = GetLeadLineNoArrowPoint();

                        // ここで引出線が文字の方向を向いている可能性(可能性は低いけど)を考慮しなくてはならない
                        Point over = GetLinkedBasePoint(drawingSurface, GetExternalIDOnDrawing(ent), ent.ID);

                        // The line runs from the linked base point (over) to the no-arrow point.
                        // This call is the circle's GetCrossPoint rather than the XY variant used
                        // in the methods above.
                        PointArray crossPoints = anchorCircle.GetCrossPoint(over, start);

                        // No crossing falls back to BasePoint, and a single crossing is used
                        // directly. With two crossings, the first is chosen when its distance from
                        // BasePoint is smaller than the second's distance from the linked base
                        // point; otherwise the second is chosen, ties included.
                        if (crossPoints.Count == 0)
                        {
                            result = BasePoint;
                        }
                        else if (crossPoints.Count == 1)
                        {
                            result = crossPoints[0];
                        }
                        else if (crossPoints.Count == 2)
                        {
                            var pOne = crossPoints[0];
                            var pTwo = crossPoints[1];

                            double distOne = BasePoint.Distance(pOne);
                            // GetLinkedBasePoint is evaluated again here with the same arguments
                            // used for over.
                            double distTwo = GetLinkedBasePoint(drawingSurface, GetExternalIDOnDrawing(ent), ent.ID).Distance(pTwo);

                            if (distOne < distTwo)
                            {
                                result = crossPoints[0];
                            }
                            else
                            {
                                result = crossPoints[1];
                            }
                        }
                        // As in the other lead-line methods, the result is moved into the
                        // transformed space, takes the no-arrow point's Z there, and is mapped
                        // back with the reverse matrix.
                        var transformMatrix2 = drawingSurface.TransformMatrix;
                        Point callLinePoint = GetLeadLineNoArrowPoint() * transformMatrix2;
                        result *= transformMatrix2;
                        result.Z = callLinePoint.Z;
                        var transformReverseMatrix2 = drawingSurface.TransformReverseMatrix;
                        result *= transformReverseMatrix2;
                    }

                    anchorBase.Add(result);
                }
            }

            GC.KeepAlive(this);
            return anchorBase;
        }

        /// <summary>
        /// 引き出し線を持つ配線の場合に配線の位置を取得する
        /// </summary>
        /// <returns>配線のベース位置</returns>
        protected Point GetElectricWireLinkBasePoint()
        {
            // Returns the wire's base position. It is BasePoint plus LeadLineOffset when the
            // entity has a lead line and a non-empty Offset. In every other case, including
            // HaveLine with an empty Offset, it is BasePoint plus Offset.
            if (HaveLine)
            {
                Point currentOffset = Offset;
                if (!currentOffset.IsEmpty())
                {
                    Point offset = LeadLineOffset;
                    var resultBase = BasePoint + offset;

                    GC.KeepAlive(this);
                    return resultBase;
                }
            }

            Point tempOffset = Offset;
            var result = BasePoint + tempOffset;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 引き出し線の引かれていない航続配管用の端点座標を取得する
        /// </summary>
        /// <returns>座標値</returns>
        protected Point GetLeadLineNoArrowPoint()
        {
            // For a polyline lead line, the first stored lead-line point is returned, so
            // leadLinePoints must not be empty then. Otherwise the result is BasePoint plus
            // Offset. The lead-line methods above take their start point and Z from this value.
            if (Polyline)
            {
                GC.KeepAlive(this);
                return leadLinePoints[0];
            }

            var startPoint = Offset;

            GC.KeepAlive(this);
            return BasePoint + startPoint;
        }

        /// <summary>
        /// 枝番号文字の端点座標を取得する
        /// </summary>
        /// <param name="drawingSurface">エンティティがのる作図面</param>
        /// <param name="edges">枝番号文字ごとの端点座標</param>
        /// <returns>枝番号文字の端点座標</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool TryGetCircuitNumberSubStringEdge(IDrawingSurface drawingSurface, ref Point[][] edges)
        {
            // Fills edges[0] to edges[2] with the GetEdge points of circuit-number sub-strings 1
            // to 3, so edges needs at least three slots. The main text primitive is rebuilt from
            // drawingSurface on every pass. A sub-string with no primitive leaves its slot as it
            // was. The method returns true on every path.
            int subIndex = 0;
            do
            {
                /* NOTE: ビューポートが変更されてるかもしれないからテキストプリミティブは現在の座標で作成する */
                // テキストプリミティブから指定の枝番号文字のテキストプリミティブを取得する
                Text circuitNumberSubTextPrimitive = GetCircuitNumberSubTextPrimitive(GetCircuitNumberTextPrimitive(drawingSurface), drawingSurface, null, subIndex + 1);
                if (circuitNumberSubTextPrimitive != null)
                {
                    Point[] array = circuitNumberSubTextPrimitive.GetEdge(drawingSurface);
                    edges[subIndex] = array;
                }
                subIndex++;
            }
            while (subIndex < 3);

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 枝番号文字の端点座標を取得する
        /// </summary>
        /// <param name="drawingSurface">エンティティがのる作図面</param>
        /// <param name="points">枝番号文字の端点座標</param>
        /// <returns>登録成功可否</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool TryGetCircuitNumberSubStringPoint(IDrawingSurface drawingSurface, ref Point[] points)
        {
            /* NOTE: ビューポートが変更されてるかもしれないからテキストエッジリストは現在の座標で作成する */
            Point[][] array = new Point[3][];
            // Collects three edge arrays into a fresh array and copies out the first corner of
            // each, so points needs at least three slots. On a false return, slots before the
            // missing one may already have been written.
            if (TryGetCircuitNumberSubStringEdge(drawingSurface, ref array))
            {
                int subIndex = 0;
                do
                {
                    // Only the first corner of each sub-string's edge is kept. A slot left
                    // unfilled makes the method return false.
                    if (array[subIndex] == null)
                        return false;
                    points[subIndex] = array[subIndex][0];
                    subIndex++;
                }
                while (subIndex < 3);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 導線エンティティのリンク先エンティティの種別を取得する
        /// </summary>
        /// <returns>エンティティ種別</returns>
        public virtual ValleLia.Tools.EntityInfo.CategoryTypes GetLinkedEntityCategoryType()
        {
            // Returns None when no linked entity is resolved; otherwise it returns the category of
            // the entity chosen by GetBaseLinkEntity.
            DbEntity findLinkEntity = GetBaseLinkEntity();

            if (findLinkEntity == null)
                return ValleLia.Tools.EntityInfo.CategoryTypes.None;
            {
                var getNotFacility = findLinkEntity.EntityCategoryType;

                GC.KeepAlive(this);
                return getNotFacility;
            }
        }

        /// <summary>
        /// 導線エンティティのリンク先エンティティを取得する
        /// </summary>
        /// <returns>エンティティ</returns>
        public virtual DbEntity GetBaseLinkEntity()
        {
            // The linked entity is resolved in a fixed order. First, when IsRouteLink holds, the
            // ExternalLinkID/LinkID pair is used. Next comes a linkage item named
            // "RouteInfomationLink" with a nonzero ID. Then the first lead-line pair is tried. If
            // none applies, the result is null, which callers such as GetLinkedEntityCategoryType
            // check.
            DbEntity findLinkEntity;

            if (IsRouteLink())
            {
                findLinkEntity = FindEntity(ExternalLinkID, LinkID);
            }
            // リンクＩＤがない場合は・・・
            else
            {
                uint linkageItemLinkExternalID = 0;
                // The linkage item's external ID comes back through the ref argument, and it is
                // paired with the item's own ID for the lookup.
                LinkageItem findBaseLinkItem = GetLinkageItemWithExternal("RouteInfomationLink", ref linkageItemLinkExternalID);
                if (findBaseLinkItem != null && findBaseLinkItem.ID != 0)
                {
                    findLinkEntity = FindEntity(linkageItemLinkExternalID, findBaseLinkItem.ID);
                }
                // エンティティを直接参照している
                else if (leadLineEntIDs != null && leadLineEntIDs.Count > 0)
                {
                    // leadLineEntIDs and externalLeadLineEntIDs are read at the same index as one
                    // pair.
                    findLinkEntity = FindEntity(externalLeadLineEntIDs[0], leadLineEntIDs[0]);
                }
                else
                    findLinkEntity = null;
            }

            GC.KeepAlive(this);
            return findLinkEntity;
        }

        /// <summary>
        ///     関連しているエンティティすべてを返す
        /// </summary>
        public virtual DbEntitiesDictionary GetLinkEntities()
        {
            int i;

            // Unlike GetBaseLinkEntity, this skips the linkage item and returns every lead-line
            // entity that resolves, keyed by external ID. IDs whose entity is not found are left
            // out, so an empty dictionary means nothing resolved.
            var findEntities = new DbEntitiesDictionary();
            if (IsRouteLink())
            {
                var findLinkEntity = FindEntity(ExternalLinkID, LinkID);

                if (findLinkEntity != null)
                    findEntities.Add(ExternalLinkID, findLinkEntity);
            }
            else
            {
                // The two lead-line lists are parallel, so externalLeadLineEntIDs must be at least
                // as long as leadLineEntIDs.
                if (leadLineEntIDs != null)
                    for (i = 0; i < leadLineEntIDs.Count; i++)
                    {
                        uint recordExternalID = externalLeadLineEntIDs[i];
                        uint recordID = leadLineEntIDs[i];
                        DbEntity hostEntity = FindEntity(recordExternalID, recordID);

                        if (hostEntity != null)
                            findEntities.Add(recordExternalID, hostEntity);
                    }
            }

            GC.KeepAlive(this);
            return findEntities;
        }

        /// <summary>
        /// リンク可能
        /// </summary>
        /// <returns>リンク可否</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanRouteLink(uint externalID, uint id)
        {
            // Returns true when GetIRoute accepts the entity found for the given pair, that is,
            // when it returns non-null for it.
            return GetIRoute(FindEntity(externalID, id)) != null;
        }

        /// <summary>
        /// 複数リンク
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsMultiLink()
        {
            // A nonzero LinkID means a single direct link. The text therefore counts as
            // multi-linked only when LinkID is 0 and more than one lead-line entity ID is stored.
            if (LinkID > 0)
            {
                return false;
            }

            if (leadLineEntIDs != null && leadLineEntIDs.Count > 1)
            {
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 経路付属の文字かどうかを判定する
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsLinkedRoute()
        {
            // The direct link fields are preferred; when linkID is 0, the first lead-line pair
            // stands in. The check that follows also yields false when that first lead-line ID is
            // itself 0. Otherwise the result is true only when GetIRoute accepts the found entity.
            uint rinkCellExternalID = externalLinkID;
            uint rinkCellID = linkID;
            if (rinkCellID == 0)
            {
                if (leadLineEntIDs == null || leadLineEntIDs.Count <= 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                rinkCellExternalID = externalLeadLineEntIDs[0];
                rinkCellID = leadLineEntIDs[0];
            }
            if (rinkCellID > 0)
            {
                bool vrs = GetIRoute(FindEntity(rinkCellExternalID, rinkCellID)) != null;
                return vrs;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 経路付属の文字かどうかを判定する
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsLinkedPipe()
        {
            // Uses the same lookup as IsLinkedRoute, and additionally requires the linked entity
            // to be a FacilityEntity.
            uint rCellExternalID = externalLinkID;
            uint rCellID = linkID;
            if (rCellID == 0)
            {
                if (leadLineEntIDs == null || leadLineEntIDs.Count <= 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                rCellExternalID = externalLeadLineEntIDs[0];
                rCellID = leadLineEntIDs[0];
            }
            if (rCellID > 0)
            {
                DbEntity linkEntity = FindEntity(rCellExternalID, rCellID);
                FacilityEntity facilityEntity = linkEntity as FacilityEntity;
                var getIroute = GetIRoute(linkEntity) != null;
                if (getIroute && facilityEntity != null)
                {
                    return true;
                }
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 矩形ダクトに対する配管補助を判定する
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsLinkedRectDuct()
        {
            // Uses the same lookup again, and requires the runtime type to be exactly Duct.
            // Because it compares GetType() with typeof(Duct), a subclass of Duct does not match.
            uint rCellExternalID = externalLinkID;
            uint rCellID = linkID;
            if (rCellID == 0)
            {
                if (leadLineEntIDs == null || leadLineEntIDs.Count <= 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                rCellExternalID = externalLeadLineEntIDs[0];
                rCellID = leadLineEntIDs[0];
            }
            if (rCellID > 0)
            {
                DbEntity linkEntity = FindEntity(rCellExternalID, rCellID);
                FacilityEntity facilityEntity = FindEntity(rCellExternalID, rCellID) as FacilityEntity;

                if (GetIRoute(linkEntity) != null && facilityEntity != null && facilityEntity.GetType() == typeof(Duct))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// フレーム配管に対する配管補助を判定する
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsLinkedFrameRoute()
        {
            // Unlike the three checks above, this goes through GetBaseLinkEntity, so the route
            // link, the linkage item and the lead-line entities are all considered, in that order.
            DbEntity host = GetBaseLinkEntity();
            return GetIRoute(host) != null && host is IFrameRoute;
        }

        /// <summary>
        /// 円弧のフレーム配管に対する配管補助を判定する
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsLinkedFrameArcRoute()
        {
            DbEntity host = GetBaseLinkEntity();
            // Requires both IFrameRoute and IFrameArcRoute, so every entity that matches here also
            // passes IsLinkedFrameRoute.
            return GetIRoute(host) != null && host is IFrameRoute && host is IFrameArcRoute;
        }

        /// <summary>
        /// 加工寸法文字か
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsFabricateText()
        {
            bool result;
            // The text kind is read from EntityType by exact, case-sensitive string equality, so
            // the full name must match. The other EntityType checks below follow the same pattern.
            result = EntityType == "Facility.RouteInfomationText.FabricateText";
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// セル番号
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCellNumberText()
        {
            bool result;
            result = EntityType == "Facility.RouteInfomationText.CellNumberText";
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 冷媒配管径名称
        /// </summary>
        /// <param name="stringFormat">文字列フォーマット</param>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool IsRefrigerantSizeName(string stringFormat)
        {
            // DivStringFormat splits the format into five collections, and only the third is
            // examined. The check passes only when that collection holds exactly one entry equal
            // to "FormatedString.RefrigerantSizeName". That entry together with any other entry in
            // the third collection fails.
            StringCollection collection1 = new StringCollection();
            StringCollection collection2 = new StringCollection();
            StringCollection collection3 = new StringCollection();
            StringCollection collection4 = new StringCollection();
            StringCollection collection5 = new StringCollection();

            StringConvert.DivStringFormat(stringFormat, collection1, collection2, collection3, collection4, collection5);
            if (collection3.Count != 1)
                return false;
            return collection3[0] == "FormatedString.RefrigerantSizeName";
        }

        /// <summary>
        /// 冷媒配管径名称
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsRefrigerantSizeName()
        {
            // Applies the static check to this entity's GetOriginFormat result.
            bool result = IsRefrigerantSizeName(GetOriginFormat());
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 円部分に指定の書式のものが含まれているかどうか
        /// </summary>
        /// <param name="stringFormat">文字列フォーマット</param>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool ContainsRefrigerantSizeNameInCircle(string stringFormat)
        {
            // Unlike IsRefrigerantSizeName, any item of the split format carrying the in-circle
            // property ID is enough, whatever else it holds. An empty split result gives false.
            foreach (var item in StringConvert.DivStringFormat(stringFormat))
            {
                if (item.PropertyID == "FormatedString.RefrigerantSizeNameInCircle")
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 円部分に指定の書式のものが含まれているかどうか
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsRefrigerantSizeNameInCircle()
        {
            bool result = ContainsRefrigerantSizeNameInCircle(GetOriginFormat());
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 枝番号文字
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCircuitNumberText()
        {
            bool result;
            result = EntityType == "Facility.RouteInfomationText.CircuitNumberText";
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 配線長差し文字
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsWiringLengthText()
        {
            bool result;
            result = EntityType == "Facility.RouteInfomationText.WiringLengthText";
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 流れ方向文字
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDispFlowText()
        {
            bool result = EntityType == "Facility.RouteInfomationText.FlowText";
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 経路の上側に置く文字
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsAboveText()
        {
            bool result = EntityType == "Facility.RouteInfomationText.AboveText";
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 経路の下側に置く文字
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsUnderText()
        {
            bool result = EntityType == "Facility.RouteInfomationText.UnderText";
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ブリンクパーテション
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsBlinkPartitionText()
        {
            bool result = EntityType == "Facility.RouteInfomationText.BlinkPartitionText";

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 純粋な経路情報文字かどうかを判定する
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsPureRouteInfomationText()
        {
            // Pure text excludes the fabricate, cell-number, circuit-number and blink-partition
            // kinds, as well as stand-pipe text, so wiring-length, flow, above and under texts
            // count as pure. IsBlinkPartitionText is virtual, so an override also changes this
            // result.
            if (!IsFabricateText() && !IsCellNumberText() && !IsCircuitNumberText()
                && !IsBlinkPartitionText()
                && !ForStandPipe)
                return true;
            return false;
        }

        /// <summary>
        /// 外部エンティティをリンクできるか
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanLinkExternalEntity()
        {
            // This differs from the pure-text test: circuit-number and stand-pipe text may link
            // here, while wiring-length text may not.
            if (!IsFabricateText() && !IsCellNumberText() && !IsWiringLengthText()
                && !IsBlinkPartitionText())
                return true;
            return false;
        }

        /// <summary>
        /// 外部装飾タイプが円形の場合にはtrueを返す
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCircleExtendedDecorationType()
        {
            // Circle1 to Circle5 count as circles; any other value of extendedDecoration gives
            // false.
            var get = extendedDecoration;
            if (get != ExtendedDecorationType.Circle1 && get != ExtendedDecorationType.Circle2 &&
                get != ExtendedDecorationType.Circle3 && get != ExtendedDecorationType.Circle4 &&
                get != ExtendedDecorationType.Circle5)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 外部装飾タイプが円形の場合にはtrueを返す
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsCircleExtendedDecorationTypeForBlinkPartition()
        {
            // Reads the separate blink-partition enum field, in which only Circle1 and Circle2
            // count as circles.
            var get = extendedDecorationForBlinkPartition;
            if (   get != ExtendedDecorationTypeForBlinkPartition.Circle1 
                && get != ExtendedDecorationTypeForBlinkPartition.Circle2
            )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 外部装飾タイプが三角形の場合にはtrueを返す
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsTriangleExtendedDecorationType()
        {
            // Only Triangle1 and Triangle2 count.
            var get = extendedDecoration;
            if (get != ExtendedDecorationType.Triangle1 && get != ExtendedDecorationType.Triangle2)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 外部装飾タイプが二つの線で構成される場合にはtrueを返す
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDualLineExtendedDecorationType()
        {
            // The second variant of each shape counts as drawn with two lines, so Circle2 and
            // Triangle2 also pass the circle and triangle checks above.
            var get = extendedDecoration;
            if (get != ExtendedDecorationType.Circle2 && get != ExtendedDecorationType.Ellipse2
                && get != ExtendedDecorationType.Rectangle2 && get != ExtendedDecorationType.Diamond2
                && get != ExtendedDecorationType.Triangle2)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 外部装飾タイププロパティを表示するかどうか
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsShowDecorationProperty()
        {
            // The decoration property is shown unless the text is a cell-number, circuit-number or
            // blink-partition text, or its origin format contains the in-circle refrigerant size
            // name.
            if (!IsCellNumberText() && !ContainsRefrigerantSizeNameInCircle() 
                && !IsCircuitNumberText() && !IsBlinkPartitionText()
                )
                return true;
            return false;
        }

        /// <summary>
        /// 基準位置の取り方が基準点より上側かどうかを判定する
        /// </summary>
        /// <param name="alignment">文字の基準位置</param>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsTopSideBaseAlignment(Alignment alignment)
        {
            // Only the three top alignments return true; every other value falls through to false.
            switch (alignment)
            {
                case Alignment.LeftTop:
                case Alignment.Top:
                case Alignment.RightTop:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 基準位置の取り方が基準点より上側かどうかを判定する
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsTopSideBaseAlignment()
        {
            // The public wrappers apply the protected checks to BaseAlignment and are virtual, so
            // a subclass can change each answer.
            return IsTopSideBaseAlignment(BaseAlignment);
        }

        /// <summary>
        /// 基準位置の取り方が基準点より下側かを判定する
        /// </summary>
        /// <param name="alignment">文字の基準位置</param>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsBottomSideBaseAlignment(Alignment alignment)
        {
            // Only the three bottom alignments return true.
            switch (alignment)
            {
                case Alignment.LeftBottom:
                case Alignment.Bottom:
                case Alignment.RightBottom:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 基準位置の取り方が基準点より下側かを判定する
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsBottomSideBaseAlignment()
        {
            return IsBottomSideBaseAlignment(BaseAlignment);
        }

        /// <summary>
        /// 基準位置の取り方が基準点より左側かを判定する
        /// </summary>
        /// <param name="alignment">文字の基準位置</param>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsLeftSideBaseAlignment(Alignment alignment)
        {
            // Only the three left alignments return true.
            switch (alignment)
            {
                case Alignment.LeftBottom:
                case Alignment.Left:
                case Alignment.LeftTop:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 基準位置の取り方が基準点より左側かを判定する
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsLeftSideBaseAlignment()
        {
            return IsLeftSideBaseAlignment(BaseAlignment);
        }

        /// <summary>
        /// 基準位置の取り方が基準点より右側かどうかを判定する
        /// </summary>
        /// <param name="alignment">文字の基準位置</param>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsRightSideBaseAlignment(Alignment alignment)
        {
            // Only the three right alignments return true.
            switch (alignment)
            {
                case Alignment.RightBottom:
                case Alignment.Right:
                case Alignment.RightTop:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 基準位置の取り方が基準点より右側かどうかを判定する
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsRightSideBaseAlignment()
        {
            return IsRightSideBaseAlignment(BaseAlignment);
        }

        /// <summary>
        /// 基準位置の取り方が基準点より左右真ん中かどうかを判定する
        /// </summary>
        /// <param name="alignment">文字の基準位置</param>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsHorizontalCenterBaseAlignment(Alignment alignment)
        {
            // Centred means neither left nor right, so Top gives true and LeftTop gives false.
            // This calls the protected overloads directly, so overriding the public
            // IsLeftSideBaseAlignment() or IsRightSideBaseAlignment() does not change it.
            return !IsLeftSideBaseAlignment(alignment) && !IsRightSideBaseAlignment(alignment);
        }

        /// <summary>
        /// 基準位置の取り方が基準点より左右真ん中かどうかを判定する
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsHorizontalCenterBaseAlignment()
        {
            return IsHorizontalCenterBaseAlignment(BaseAlignment);
        }

        /// <summary>
        /// 基準位置の取り方が基準点より上下真ん中かどうかを判定する
        /// </summary>
        /// <param name="alignment">文字の基準位置</param>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsVerticalCenterBaseAlignment(Alignment alignment)
        {
            // Centred means neither top nor bottom, so Left gives true and Top gives false. Any
            // alignment missing from both switches counts as centred on that axis.
            return !IsTopSideBaseAlignment(alignment) && !IsBottomSideBaseAlignment(alignment);
        }

        /// <summary>
        /// 基準位置の取り方が基準点より上下真ん中かどうかを判定する
        /// </summary>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsVerticalCenterBaseAlignment()
        {
            return IsVerticalCenterBaseAlignment(BaseAlignment);
        }
    }
}
