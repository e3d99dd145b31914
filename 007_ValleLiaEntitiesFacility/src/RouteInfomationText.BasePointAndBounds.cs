/*
 * Decides where a route information text sits relative to the routes it labels. It checks whether
 * the text should follow a route that is being created tentatively, and it projects the text onto
 * an arced frame route. It also builds per-line text rectangles whose centers serve for overlap
 * checks, orders the parallel lead-line lists leadLineEntIDs and externalLeadLineEntIDs by
 * distance or by height, and resolves the base point from the alignment. Every insert into or
 * rebuild of the two lead-line lists touches both at the same index, so an entry in one always
 * pairs with the entry at the same position in the other. When a drawing surface applies, route
 * endpoints get their external reference offset added and are measured in the surface's
 * transformed XY plane.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using Arc = ValleLia.Math.Arc;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
    public partial class RouteInfomationText : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IModifyPoint, IModifyAngle, IDeleteRange, ICopyToClipboard, IBaseFloorName, ILinkExternalEntity, IAddPoint, IDeletePoint
    {
        // 新ルートなら情報テキストの処理をスキップ
        public virtual bool IsRouteCreateTentative(uint newID)
        {
            // Only a tentative text that is not position-locked and has no lead line can move
            // along with a newly created route; in every other case the method falls through to
            // false.
            if (Tentative && !TextPositionLocked && !HaveLine)
            {
                Point offset = Offset;
                // A near-zero offset means the text still sits at its default spot on the route,
                // so the user has not dragged it away.
                if (offset.IsNear())
                {
                    uint externalID = 0u;
                    // externalID is filled through ref, so it pairs with linkageItem.ID when the
                    // linked entity is looked up below.
                    LinkageItem linkageItem = GetLinkageItemWithExternal("RouteInfomationLink", ref externalID);

                    // Only a link placed at the route midpoint qualifies, and the comparison is an
                    // exact string match. A null link or any other parameter drops through to the
                    // final false.
                    if (linkageItem != null && linkageItem.Parameter1 == "OnLine[0.5]")
                    {
                        // A newID of zero skips the end-point inspection and returns true at the
                        // bottom. The parameterless overload relies on this.
                        if (newID != 0u)
                        {
                            // 終点部でないか確認する
                            FacilityEntity ent = FindEntity(externalID, linkageItem.ID) as FacilityEntity;
                            // If the linked entity cannot be found or is not a FacilityEntity, the
                            // method still reaches the true at the bottom.
                            if (ent != null)
                            {
                                Container container = ent.GetContainer();
                                ContainerNode containerNode = ent.GetContainerNode();
                                if (container != null && containerNode != null && containerNode.IsRoute())
                                {
                                    // These are the nodes of the cut-length run that contains the
                                    // linked node. The first and last entries are treated below as
                                    // the two ends of the run.
                                    List<ContainerNode> nodes = container.GetNodes_ToCutLengthNode(containerNode);
                                    // A null list or a run of one or two nodes goes to the else
                                    // branch, which treats the whole run as a tentative move.
                                    if (nodes != null && nodes.Count >= 3)
                                    {
                                        for (int i = 0; i < nodes.Count; i++)
                                        {
                                            // When the new node is already part of this run, the
                                            // end checks are skipped and the text moves with the
                                            // route.
                                            if (newID == nodes[i].ID)
                                            {
                                                // 存在したら、仮移動として扱う
                                                return true;
                                            }
                                        }
                                        ContainerNode node0 = nodes[0];
                                        if (node0 != null)
                                        {
                                            // The && binds tighter than ||, so the test reads as
                                            // (exactly one connection and ID zero) or a junction.
                                            // For example, ParentNodeCount 1, BranchNodeCount 0
                                            // and ID 0 give 1 == 1 with ID 0, so the start is an
                                            // open end and the text stays put.
                                            if (node0.ParentNodeCount + node0.BranchNodeCount == 1 && node0.ID == 0u || node0.Movement.IsJunction())
                                            {
                                                // 終点が空白かJUNCTIONもしくは分岐数が1の場合は移動しない
                                                GC.KeepAlive(this);
                                                return false;
                                            }
                                        }

                                        // The last node gets the same open-end-or-junction test as
                                        // the first one, and the same false result.
                                        ContainerNode node1 = nodes[nodes.Count - 1];
                                        if (node1 != null && ((node1.ParentNodeCount + node1.BranchNodeCount == 1 && node1.ID == 0u) || node1.Movement.IsJunction()))
                                        {
                                            // 終点が空白かJUNCTIONもしくは分岐数が1の場合は移動しない
                                            GC.KeepAlive(this);
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        GC.KeepAlive(this);
                                        // すべてのノードが仮移動て取り扱う
                                        return true;
                                    }
                                }
                            }
                        }
                        // Reached when newID is zero, when the entity or container data is
                        // missing, or when neither end of the run blocks the move.
                        return true;
                    }
                }
            }
            return false;
        }

        public virtual bool IsRouteCreateTentative()
        {
            // Zero means "no new node", so only the lock, offset and midpoint-link conditions
            // decide the answer.
            return IsRouteCreateTentative(0u);
        }

        // 両端外部リンク済み判定
        private bool TryGetLinkedFrameArcRouteBasePoint(IDrawingSurface drawingSurface, uint externalID, uint id, ref Point basePoint)
        {
            // Succeeds only for an entity that is an IRoute, an IFrameRoute and an IFrameArcRoute
            // with a non-zero arc offset. A false result tells the caller to fall back to ordinary
            // projection, and basePoint is then left untouched.
            Entity ifRoute = FindEntity(externalID, id) as Entity;
            if (ifRoute == null)
            {
                return false;
            }
            if (GetIRoute(ifRoute) != null)
            {
                IFrameArcRoute frameArcedRoute = ifRoute as IFrameArcRoute;
                // A near-zero arc offset means the frame route is effectively straight, so this
                // path does not apply and the method returns false.
                if (ifRoute is IFrameRoute && frameArcedRoute != null && !ValleLia.Math.Calc.IsNearZero(frameArcedRoute.GetFrameRouteOffsetOfArc()))
                {
                    Arc arc = default(Arc);
                    if (!GetFrameRouteArc(ifRoute, ref arc))
                    {
                        return false;
                    }

                    // 先に移動前の情報を求めておく
                    Point textPoint = BasePoint;
                    // Both points are read before any transform so that they describe the text's
                    // current, pre-move position.
                    Point lineCenterPoint = GetLeadLineNoArrowPoint();

                    // 現在表示されている環境に平面で合わせる
                    if (drawingSurface != null)
                    {
                        // The text point, the lead-line point and the arc all move into display
                        // space together, so the intersection below is computed in the plane the
                        // user sees.
                        textPoint *= drawingSurface.TransformMatrix;
                        lineCenterPoint *= drawingSurface.TransformMatrix;
                        arc *= drawingSurface.TransformMatrix;
                    }

                    // Clearing Z on all three makes the arc and the segment coplanar for the XY
                    // crossing test.
                    textPoint.Z = 0.0;
                    lineCenterPoint.Z = 0.0;
                    arc.Center.Z = 0.0;

                    // 円弧の交差点で投射する
                    double projectInterpolater = 0.0;
                    // A zero sweep has no span to interpolate over, so projectInterpolater stays
                    // 0.0, which is the route start.
                    if (!ValleLia.Math.Calc.IsNearZero(arc.SweepAngle))
                    {
                        Point textPointOnLine = default(Point);
                        // Of the crossing points between the arc and the line from the text to the
                        // lead-line point, the one nearest the lead-line point is used. If no
                        // crossing exists the index is negative, and the text point itself is
                        // projected instead.
                        PointArray pointsOnLine = arc.GetCrossPointXY(textPoint, lineCenterPoint);
                        int lineCenterPointOnLineIndex = pointsOnLine.NearPointIndex(lineCenterPoint);
                        if (lineCenterPointOnLineIndex >= 0)
                        {
                            textPointOnLine = pointsOnLine[lineCenterPointOnLineIndex];
                        }
                        else
                        {
                            textPointOnLine = textPoint;
                        }
                        // The interpolator is the fraction along the route, computed by the method
                        // at the end of this file.
                        projectInterpolater = GetRouteProjectInterpolater(drawingSurface, ifRoute, textPointOnLine);
                    }

                    Point offsetBasePoint = default(Point);
                    Point fixVector = default(Point);
                    // The frame route supplies the offset base point at that fraction. Adding the
                    // external base point converts it from the referenced drawing's coordinates
                    // into the host drawing's coordinates.
                    if (GetFrameRouteBasePoint(ifRoute, projectInterpolater, ref offsetBasePoint, ref fixVector))
                    {
                        Point externalBasePoint = GetExternalBasePoint(ifRoute);
                        Point result = offsetBasePoint + externalBasePoint;
                        basePoint = result;
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            // 上記以外は投射する
            return false;
        }

        // 線との重なり判定用領域座標
        private PointArray GetLineCenterPoints(IDrawingSurface drawingSurface)
        {
            // With no edge on this surface the text has no footprint, so an empty array is
            // returned and the caller sees no line centers.
            if (GetEdge(drawingSurface) == null)
            {
                return new PointArray();
            }

            // Get Rectangles
            List<Rectangle> rectangles = new List<Rectangle>();

            PrimitiveList primitives = GetPrimitiveList(drawingSurface);
            // A refrigerant-in-circle display is measured as merged single-line boxes. Otherwise
            // each Text primitive is split into one rectangle per rendered line.
            if (this.ContainsRefrigerantSizeNameInCircle())
            {
                // 冷媒のみを表示しているときは、単一行とみなす
                rectangles = GetSingleLineBounds(drawingSurface, primitives);
            }
            else
            {
                // プリミティブリストの中の主たるテキストを抽出する
                foreach (Primitive primitive in primitives)
                {
                    ValleLia.Primitives.Text text = primitive as ValleLia.Primitives.Text;
                    if (text != null)
                    {
                        // 冷媒のみ(2行以上)か単一行か不明の場合は複数行を試す
                        List<Rectangle> lineBounds = GetMultiLineBounds(drawingSurface, text);
                        // The rectangles of all Text primitives are pooled into one list before
                        // their centers are taken.
                        rectangles.AddRange(lineBounds);
                    }
                }
            }

            Point vector = default(Point);
            Point normal = default(Point);
            GetDispVector(drawingSurface, ref vector, ref normal);

            // The cross product of the normal and the reading vector gives the in-plane direction
            // perpendicular to the text lines. It is normalized so that only its orientation
            // affects the sort.
            Point direction = Point.Cross(normal, vector);
            direction = direction.UnitVector();

            PointArray points = new PointArray();
            foreach (Rectangle rectangle in rectangles)
            {
                points.Add(rectangle.Center);
            }

            Point reverseDirection = -direction;
            // The centers are ordered with PointArray.Sort using the reversed perpendicular
            // direction, so the order follows the stacking of the lines rather than their
            // insertion order.
            points.Sort(reverseDirection);

            GC.KeepAlive(this);
            return points;
        }

        /// <summary>
        /// 単一行の基準点と基準点からEdgeの距離情報を求める
        /// </summary>
        private List<Rectangle> GetSingleLineBounds(IDrawingSurface drawingSurface, PrimitiveList list)
        {
            // Each text's box is either merged into the first existing box it overlaps or appended
            // as a new entry. The result therefore holds one box per non-overlapping cluster, in
            // first-seen order.
            List<Rectangle> rectangles = new List<Rectangle>();

            // プリミティブリストの中の主たるテキストを抽出する
            foreach (Primitive primitive in list)
            {
                ValleLia.Primitives.Text text = primitive as ValleLia.Primitives.Text;
                if (text != null)
                {
                    // The edge is indexed as four corners: 0–1 gives the width, 0–3 the height,
                    // and the midpoint of the diagonal 0–2 gives the center. At least four points
                    // are required.
                    Point[] points = text.GetEdge(drawingSurface);

                    // マザーテキストの範囲
                    Rectangle rect = default(Rectangle);
                    rect.Width = points[0].Distance(points[1]);
                    rect.Height = points[0].Distance(points[3]);
                    rect.Center = (points[0] + points[2]) * 0.5;

                    rect.Normal = text.Normal;
                    rect.Vector = text.Vector;

                    // 冷媒四角の場合は、対角を求める
                    if (text.Decoration == ValleLia.Primitives.Text.DecorationType.SizedCircle)
                    {
                        // A sized circle must enclose the whole text, so the box becomes a square
                        // whose side is the diagonal. For example, width 3 and height 4 give
                        // sqrt(25) × 0.5 = 2.5, doubled to 5, so the box is 5 × 5.
                        double height = rect.Height;
                        double width = rect.Width;
                        double length = System.Math.Sqrt(width * width + height * height) * 0.5;

                        length = length * 2.0;
                        rect.Width = length;
                        rect.Height = length;
                    }

                    bool united = false;
                    int index = 0;
                    while (index < rectangles.Count)
                    {
                        Rectangle plane1 = rectangles[index];
                        Rectangle plane2 = rectangles[index];
                        // The new box's center is projected onto the plane of the existing box, so
                        // that the overlap test compares boxes lying in the same plane.
                        Plane plane = new Plane(plane2.Center, plane1.Normal);
                        Rectangle rect2Projected = rect;
                        rect2Projected.Center = plane.Project(rect.Center);

                        Rectangle otherRect = rectangles[index];
                        Line line = otherRect.get_EdgeLine(1);
                        Point point3 = rect2Projected.get_Edge(2);
                        Point point2 = line.Project(point3);
                        Point point1 = rect2Projected.get_Edge(1);
                        Point point0 = line.Project(point1);
                        Line crossLine = new Line(point0, point2);

                        if (!line.IsCrossOverLine(crossLine))
                        {
                            // 重なっていない場合
                            index = index + 1;
                        }
                        else
                        {
                            // 回転解除
                            Rectangle otherPlane = rectangles[index];
                            // Both boxes are rotated by the surface transform, united axis-aligned
                            // in XY, and then rotated back with the reverse matrix. The union is
                            // therefore aligned with the screen, not with the model.
                            Matrix matrix0 = drawingSurface.TransformMatrix;
                            otherPlane.Rotate(matrix0);
                            Rectangle projectedPlane = rect2Projected;

                            Matrix matrix1 = drawingSurface.TransformMatrix;
                            projectedPlane.Rotate(matrix1);

                            // 結合
                            otherPlane.UnionXY(projectedPlane);

                            // 回転
                            Matrix matrix2 = drawingSurface.TransformReverseMatrix;
                            otherPlane.Rotate(matrix2);
                            rectangles[index] = otherPlane;
                            // Only the first overlapping box absorbs the new one, and the scan
                            // stops there. Two existing boxes are never merged with each other by
                            // this step.
                            united = true;
                            break;
                        }
                    }

                    // 重なりが無い場合
                    if (!united)
                    {
                        // A box that overlaps nothing becomes a new cluster at the end of the
                        // list.
                        rectangles.Add(rect);
                    }
                }
            }

            GC.KeepAlive(this);
            return rectangles;
        }

        /// <summary>
        /// 複数行の基準点と基準点からEdgeの距離情報を求める
        /// </summary>
        private List<Rectangle> GetMultiLineBounds(IDrawingSurface drawingSurface, ValleLia.Primitives.Text text)
        {
            // DrawingData measures in character units. Multiplying by CharacterWidth/1000 and
            // CharacterHeight/1000 converts those units into drawing length.
            ValleLia.Drawing.Text.DrawingData data = text.DrawingData;

            double scale = 1.0;
            ValleLia.Drawing.Text.Setting setting = text.Setting;
            if (setting.Scaling)
            {
                // With scaling on, a StandardScale of zero falls back to the inverse of the
                // surface scale. For example, TransformScale 2 gives scale 0.5.
                scale = text.StandardScale == 0.0 ? 1.0 / drawingSurface.TransformScale : text.StandardScale;
            }

            Point vector = text.Vector;
            Point yVector = text.YVector;
            Point offset = text.Offset;

            // ビューポート表示の場合は、回転解除して回転方向をビューポートに合わせる
            if (text.TypeOfText == ValleLia.Primitives.Text.DrawingType.Viewport)
            {
                Matrix matrix0 = drawingSurface.TransformReverseMatrix;
                vector *= matrix0;

                Matrix matrix1 = drawingSurface.TransformReverseMatrix;
                yVector *= matrix1;

                Matrix matrix2 = drawingSurface.TransformReverseMatrix;
                offset *= matrix2;
            }

            // A scaling offset is stored in screen terms and is divided back by the surface scale,
            // and the non-zero check avoids dividing by zero.
            if (text.OffsetIsScaling && drawingSurface.TransformScale != 0.0)
            {
                offset /= drawingSurface.TransformScale;
            }

            List<Rectangle> rectangles = new List<Rectangle>();

            double charWidth = data.CharacterWidth / 1000.0;
            double charHeight = data.CharacterHeight / 1000.0;

            float textEdgeLeft = data.Range.X;
            float textTop = data.Range.Y;
            double textEdgeHeight = data.Range.Height;
            // Every line gets an equal share of the total range height. For example, a height of 3
            // over 3 lines gives a lineHeight of 1.
            float lineHeight = (float)(textEdgeHeight / (float)data.LineWidths.Count);

            // 左文字からの距離(基準行の基準点からの位置を求める)
            double textEdgeLeftWidth = textEdgeLeft * charWidth;

            // 基準行からの各行の距離を求める
            foreach (ValleLia.Drawing.Text.LineWidth lineWidth in data.LineWidths)
            {
                double lineDrawingWidth = lineWidth.Width * charWidth;
                int startIndex = lineWidth.StartIndex;
                System.Drawing.PointF lineStartPoint = data.Points[startIndex];
                System.Drawing.RectangleF lineStartPointEdge = data.Ranges[startIndex];

                double lineBaseY = 0.0;
                // A non-empty line takes its vertical center from its first character: the negated
                // Y minus half that character's range height. An empty line has no character box,
                // so it uses the running textTop plus half a line height instead.
                if (lineDrawingWidth != 0.0)
                {
                    double point = -lineStartPoint.Y;
                    double d = point - lineStartPointEdge.Height * 0.5;
                    lineBaseY = d * charHeight;
                }
                else
                {
                    lineBaseY = (-textTop - lineHeight * 0.5) * charHeight;
                }

                // 回転
                Rectangle rectangle = default(Rectangle);
                Point lineBasePos = yVector * lineBaseY * scale;
                // The line center lies half its width past the left edge along the reading vector.
                // For example, with width 10, charWidth 0.5, a left edge of 0 and scale 1, the
                // center is 2.5 along the vector.
                double vecMatrix = (lineDrawingWidth * 0.5 + textEdgeLeftWidth) * scale;
                Point pos = vector * vecMatrix;

                Point center = text.Point + offset + pos + lineBasePos;
                rectangle.Center = center;
                rectangle.Normal = text.Normal;
                rectangle.Vector = vector;

                rectangle.Width = lineDrawingWidth * scale;
                // The height comes from the first character's range, so lines with taller later
                // characters are not enlarged.
                rectangle.Height = lineStartPointEdge.Height * charHeight * scale;

                rectangles.Add(rectangle);
                // textTop advances by one lineHeight per line, which keeps the empty-line fallback
                // aligned with its row.
                textTop = (float)((double)lineHeight + (double)textTop);
            }

            GC.KeepAlive(this);
            return rectangles;
        }

        private void SetLeadLineIDByFarDistanceOrder(Point textPoint, DbEntity ent)
        {
            // Inserts ent so that the lists stay ordered from farthest to nearest. The scan stops
            // at the first route that is closer to the text by more than 1e-3. For example,
            // existing distances 10 and 4 with a new distance of 6 insert at index 1, giving 10,
            // 6, 4.
            Point offset = GetExternalBasePoint(ent);

            IRoute route = GetIRoute(ent);
            // If ent is not a route, nothing is inserted and both lists are left unchanged.
            if (route != null)
            {
                Point point0 = route.StartPoint + offset;
                Point point1 = route.EndPoint + offset;
                double distance = GetLineToPointDistance(point0, point1, textPoint);

                int i = 0;
                while (i < leadLineEntIDs.Count)
                {
                    DbEntity otherEnt = FindEntity(externalLeadLineEntIDs[i], leadLineEntIDs[i]);
                    IRoute otherRoute = GetIRoute(otherEnt);
                    // Entries that no longer resolve to a route are stepped over, so they never
                    // stop the scan and the new entry can be placed after them.
                    if (otherRoute != null)
                    {
                        Point otherOffset = GetExternalBasePoint(otherEnt);
                        Point point2 = otherRoute.StartPoint + otherOffset;
                        Point point3 = otherRoute.EndPoint + otherOffset;
                        // The 1e-3 tolerance places a new route with an equal distance after the
                        // existing ones, keeping the earlier entries first.
                        if (distance - 1e-3 > GetLineToPointDistance(point2, point3, textPoint))
                        {
                            break;
                        }
                    }
                    i = i + 1;
                }
                // Both lists are inserted at the same index, so the external ID and the entity ID
                // stay paired.
                externalLeadLineEntIDs.Insert(i, GetExternalIDOnDrawing(ent));
                leadLineEntIDs.Insert(i, ent.ID);
                GC.KeepAlive(this);
            }
        }

        private void SetLeadLineIDByHigherOrder(IDrawingSurface drawingSurface)
        {
            // 0個1個の場合は処理しない
            if (leadLineEntIDs.Count <= 1)
            {
                GC.KeepAlive(this);
            }
            else
            {
                // 各IDの上からの順番を求める
                HighSorterList list = new HighSorterList(-Point.ZVector);
                int i = 0;
                while (i < leadLineEntIDs.Count)
                {
                    DbEntity ent = FindEntity(externalLeadLineEntIDs[i], leadLineEntIDs[i]);
                    // 配管情報の管ルートではない場合は、格納しない
                    if (GetIRoute(ent) != null)
                    {
                        // 範囲取得
                        Rectangle? rectangle = GetEntityRectangleInPlane(drawingSurface, ent);
                        if (rectangle.HasValue)
                        {
                            list.Add(rectangle.Value, i);
                        }
                    }
                    i = i + 1;
                }

                // 上からの順番で並び変える
                List<int> linkIndex = new List<int>();
                if (list.Count > 0)
                {
                    linkIndex.AddRange(list.GetSortedIndexes());
                    // Copies are taken because both lists are cleared and rebuilt from the sorted
                    // indexes.
                    List<uint> copyExternalEntityIDs = new List<uint>(externalLeadLineEntIDs);
                    List<uint> copyIDs = new List<uint>(leadLineEntIDs);
                    externalLeadLineEntIDs.Clear();
                    leadLineEntIDs.Clear();

                    // sortされたIndexの順に追加する
                    foreach (int linkSorted in linkIndex)
                    {
                        externalLeadLineEntIDs.Add(copyExternalEntityIDs[linkSorted]);
                        leadLineEntIDs.Add(copyIDs[linkSorted]);
                    }

                    // sortで取得出来なかったIndexは最後に追加する
                    i = 0;
                    // Indexes the sorter did not return keep their original relative order, after
                    // all sorted entries. For example, four entries where only 2 and 0 were
                    // sortable become 2, 0, 1, 3.
                    while (i < copyIDs.Count)
                    {
                        if (!linkIndex.Contains(i))
                        {
                            externalLeadLineEntIDs.Add(copyExternalEntityIDs[i]);
                            leadLineEntIDs.Add(copyIDs[i]);
                        }
                        i = i + 1;
                    }
                    GC.KeepAlive(this);
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        private bool IsLeadLineIDByHigherOrder(IDrawingSurface drawingSurface)
        {
            // Height ordering applies only to a Viewport in plane or section view. Any other
            // surface, including null, returns false.
            Viewport viewport = drawingSurface as Viewport;
            if (viewport != null)
            {
                bool isHigherOrder = viewport.IsPlaneView || viewport.IsSectionView;
                GC.KeepAlive(this);
                return isHigherOrder;
            }
            GC.KeepAlive(this);
            return false;
        }

        // 線が領域と重なるか判定する(Planeビュー以上)
        private Rectangle? GetEntityRectangleInPlane(IDrawingSurface drawingSurface, DbEntity ent)
        {
            // Returns null for a non-viewport surface, a non-route entity, an entity that is not
            // an Entity, an unsupported direction source, or a route that is seen end-on.
            Viewport viewport = drawingSurface as Viewport;
            if (viewport == null)
            {
                return null;
            }
            if (GetIRoute(ent) == null)
            {
                return null;
            }
            Entity entity = ent as Entity;
            if (entity == null)
            {
                return null;
            }

            Box ifBox = ent.GetBoundingBox();

            Point externalOffset = GetExternalBasePoint(ent);
            // The bounding box is shifted into host coordinates before projection, matching the
            // offset applied to the base point below.
            ifBox.Center += externalOffset;

            // 配管ルート　or 見栄えライン　or 機器
            Point basePoint = default(Point);
            // Short-circuit evaluation means TryGetLinkedPos is called only in plane view. Other
            // views, or a failed lookup, fall back to the entity base point plus its external
            // offset.
            if (!viewport.IsPlaneView || !TryGetLinkedPos(entity, ref basePoint))
            {
                Point pipeExternalOffset = GetExternalBasePoint(entity);
                basePoint = entity.BasePoint + pipeExternalOffset;
            }

            Point viewArrow = viewport.Normal;

            // Projecting the box corners onto a plane through the base point, perpendicular to the
            // view, flattens the route's extent onto one depth. Duplicate projected corners are
            // skipped.
            Plane pipePlane = new Plane(basePoint, viewArrow);
            PointArray points = new PointArray();
            foreach (Point point in ifBox.GetEdges())
            {
                Point projectPoint = pipePlane.Project(point);
                if (!points.Contains(projectPoint))
                {
                    points.Add(projectPoint);
                }
            }

            // 直線を含む配管ルートかを判定する
            Point pipeIfRoute = default(Point);
            // The route direction comes from the frame-route vector when the entity provides one,
            // otherwise from the FacilityEntity vector.
            if (typeof(IFrameRoute).IsInstanceOfType(ent))
            {
                pipeIfRoute = ((IFrameRoute)ent).GetFrameRouteVector();
            }
            else if (typeof(FacilityEntity).IsInstanceOfType(ent))
            {
                pipeIfRoute = ((FacilityEntity)ent).Vector;
            }
            else
            {
                GC.KeepAlive(this);
                return null;
            }

            // A route parallel to the view normal is seen end-on and has no in-plane direction, so
            // no aligned rectangle can be built.
            if (viewport.Normal.IsParallel(pipeIfRoute))
            {
                // 平行な場合は判定できない
                GC.KeepAlive(this);
                return null;
            }

            // 回転する
            points *= viewport.TransformMatrix;
            pipeIfRoute *= viewport.TransformMatrix;
            double angle = pipeIfRoute.AngleXY();

            // X方向を見るためにZ中心回転させる
            if (!ValleLia.Math.Calc.IsNearZero(angle))
            {
                Matrix matrix = Matrix.RotationZ(-angle);
                points *= matrix;
            }

            // 最小相当矩形
            Box ifPoints = points.GetBoundingBox();
            Point v = Point.ZVector;
            Rectangle rect = ifPoints.GetRectangle(v);

            // 回転を元に戻す
            if (!ValleLia.Math.Calc.IsNearZero(angle))
            {
                Matrix matrix = Matrix.RotationZ(angle);
                // Only the Z rotation is undone, so the returned rectangle stays in
                // view-transformed coordinates.
                rect *= matrix;
            }

            GC.KeepAlive(this);
            return rect;
        }

        /// <summary>
        /// 原点のずれや位置補正を含めた基準点を取得する
        /// 冷媒のみの場合は、冷媒矩形を基準点にする
        /// </summary>
        protected virtual Point GetBasePoint(IDrawingSurface drawingSurface)
        {
            // Without a surface, for circuit number text, for blink partition text, or when LinkID
            // is zero, the base point is the primitive's base point plus its offset.
            if (drawingSurface == null)
            {
                Point result = primitive.BasePoint + primitive.Offset;
                GC.KeepAlive(this);
                return result;
            }
            else if (IsCircuitNumberText())
            {
                Point result = primitive.BasePoint + primitive.Offset;
                GC.KeepAlive(this);
                return result;
            }
            else if (IsBlinkPartitionText())
            {
                Point result = primitive.BasePoint + primitive.Offset;
                GC.KeepAlive(this);
                return result;
            }
            else if (LinkID != 0u)
            {
                ValleLia.Primitives.Text text = null;
                PrimitiveList primitives = GetPrimitiveList(drawingSurface);
                if (primitives != null)
                {
                    // Only the first Text primitive in the list is used.
                    foreach (Primitive item in primitives)
                    {
                        text = item as ValleLia.Primitives.Text;
                        if (text != null)
                        {
                            break;
                        }
                    }

                    if (text != null)
                    {
                        // 冷媒のみのとき
                        if (this.ContainsRefrigerantSizeNameInCircle())
                        {
                            // For a refrigerant-only display, the alignment picks a corner or side
                            // of the refrigerant rectangle. Corners map as RightTop→0, LeftTop→1,
                            // LeftBottom→2 and RightBottom→3.
                            Rectangle rect = GetRefrigerantSizeNameInCircleRect(drawingSurface, text);

                            switch (BaseAlignment)
                            {
                                case ValleLia.Drawing.Text.Alignment.LeftBottom:
                                    {
                                        Point result = rect.get_Edge(2);
                                        GC.KeepAlive(this);
                                        return result;
                                    }
                                case ValleLia.Drawing.Text.Alignment.Bottom:
                                    {
                                        Point result = rect.Bottom;
                                        GC.KeepAlive(this);
                                        return result;
                                    }
                                case ValleLia.Drawing.Text.Alignment.RightBottom:
                                    {
                                        Point result = rect.get_Edge(3);
                                        GC.KeepAlive(this);
                                        return result;
                                    }
                                case ValleLia.Drawing.Text.Alignment.Left:
                                    {
                                        Point result = rect.Left;
                                        GC.KeepAlive(this);
                                        return result;
                                    }
                                case ValleLia.Drawing.Text.Alignment.Right:
                                    {
                                        Point result = rect.Right;
                                        GC.KeepAlive(this);
                                        return result;
                                    }
                                case ValleLia.Drawing.Text.Alignment.LeftTop:
                                    {
                                        Point result = rect.get_Edge(1);
                                        GC.KeepAlive(this);
                                        return result;
                                    }
                                case ValleLia.Drawing.Text.Alignment.Top:
                                    {
                                        Point result = rect.Top;
                                        GC.KeepAlive(this);
                                        return result;
                                    }
                                case ValleLia.Drawing.Text.Alignment.RightTop:
                                    {
                                        Point result = rect.get_Edge(0);
                                        GC.KeepAlive(this);
                                        return result;
                                    }
                            }
                            // Alignments not listed above, such as a centered one, resolve to the
                            // rectangle center.
                            GC.KeepAlive(this);
                            return rect.Center;
                        }
                        else
                        {
                            Point result = text.BasePoint + text.Offset;
                            GC.KeepAlive(this);
                            return result;
                        }
                    }
                }
                // A linked text whose primitive list is null or holds no Text falls back to the
                // primitive's own base point.
                Point linkResult = primitive.BasePoint + primitive.Offset;
                GC.KeepAlive(this);
                return linkResult;
            }
            else
            {
                Point result = primitive.BasePoint + primitive.Offset;
                GC.KeepAlive(this);
                return result;
            }
        }

        // 直線と点の距離を求める(外部参照含む)
        protected double GetLineToPointDistance(Point lineS, Point lineE, Point point)
        {
            IDrawingSurface drawingSurface = OwnerDrawingSurface;
            // The transform applies only to a model entity shown in a private viewport with an
            // owning surface. In that case the line and the point are measured in display XY;
            // otherwise the untransformed Line.Distance result is returned.
            if (IsModel && IsPrivateViewport && drawingSurface != null)
            {
                Matrix matrix0 = drawingSurface.TransformMatrix;
                lineS *= matrix0;
                Matrix matrix1 = drawingSurface.TransformMatrix;
                lineE *= matrix1;
                Matrix matrix2 = drawingSurface.TransformMatrix;
                point *= matrix2;

                Viewport viewport = drawingSurface as Viewport;
                if (viewport != null)
                {
                    Point lineVector = lineE - lineS;
                    lineVector.Normalize();

                    Matrix matrix = drawingSurface.TransformMatrix;
                    // The view normal is transformed like the points, so the parallel test
                    // compares directions in the same space.
                    Point normal = viewport.Normal * matrix;

                    // A route parallel to the view collapses to a point on screen, so the XY
                    // distance to its start point is used instead of a line distance.
                    if (lineVector.IsParallel(normal))
                    {
                        double pointDistance = lineS.DistanceXY(point);
                        GC.KeepAlive(this);
                        return pointDistance;
                    }
                }

                double distanceXY = Line.DistanceXY(lineS, lineE, point);
                GC.KeepAlive(this);
                return distanceXY;
            }

            double distance = Line.Distance(lineS, lineE, point);
            GC.KeepAlive(this);
            return distance;
        }

        // ルートの端点参照(外部参照含む)
        protected bool GetRouteEdgePoint(DbEntity ent, ref Point s, ref Point e)
        {
            // Returns false and leaves s and e unchanged when ent is not a route. Otherwise both
            // endpoints get the external offset added.
            IRoute route = GetIRoute(ent);
            if (route == null)
            {
                return false;
            }

            Point externalOffset = GetExternalBasePoint(ent);
            Point point0 = route.StartPoint + externalOffset;
            s = point0;
            Point offset1 = GetExternalBasePoint(ent);
            Point point1 = route.EndPoint + offset1;
            e = point1;
            GC.KeepAlive(this);
            return true;
        }

        // ルートの投射結果(外部参照含む)
        protected double GetRouteProjectInterpolater(IDrawingSurface drawingSurface, DbEntity ent, Point point)
        {
            // The 0.5 default, the midpoint, is returned when ent is not a route.
            double interpolater = 0.5;
            Point s = default(Point);
            Point e = default(Point);
            if (GetRouteEdgePoint(ent, ref s, ref e))
            {
                Arc arc = default(Arc);
                if (GetFrameRouteArc(ent, ref arc))
                {
                    arc.GetAngle(point);
                    double rad = arc.SweepAngle;
                    // On an arc, the point's angle divided by the sweep gives the fraction. For
                    // example, 45° on a 90° sweep gives 0.5.
                    interpolater = arc.GetAngle(point) / rad;
                }
                else
                {
                    Point cpoint = point;
                    Point cstart = s;
                    Point cend = e;
                    // Straight routes are projected in display XY when a surface is given,
                    // matching how the user sees the route.
                    if (drawingSurface != null)
                    {
                        Matrix matrix0 = drawingSurface.TransformMatrix;
                        cpoint *= matrix0;
                        Matrix matrix1 = drawingSurface.TransformMatrix;
                        cstart *= matrix1;
                        Matrix matrix2 = drawingSurface.TransformMatrix;
                        cend *= matrix2;
                    }

                    // 端点が重なるときはInterpolaterは0.5
                    if (cstart.IsNearXY(cend))
                    {
                        interpolater = 0.5;
                    }
                    else
                    {
                        interpolater = Line.GetProjectInterpolaterXY(cstart, cend, cpoint);
                    }
                }
            }

            GC.KeepAlive(this);
            return interpolater;
        }
    }
}
