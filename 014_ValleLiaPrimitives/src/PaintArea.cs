/*
 * Represents a closed planar region as a ring of vertices with one spline flag per vertex, plus
 * optional openings (holes) stored in a lazily created list. It turns this data into drawing,
 * hatch, fill and hidden-line items, and splits it into plain pieces for 2D explode and range
 * delete. Spline runs are first broken into same-type runs by Decompose and then flattened by
 * Divide. Most derived geometry, such as opening base points, drawing planes and hatch outlines,
 * is computed from those flattened vertices rather than from the raw ring. Any change to the
 * vertices should be followed by recentering the openings, as Rotate, Scale, Reverse and
 * UpdateOpening do, so that the openings stay attached to the outline.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
    /// <summary>边域图元类
    /// </summary>
    [Serializable]
    public class PaintArea : Primitive
    {
        #region 数据成员

        /// <summary>
        /// Vertex ring of the region. The closing edge from the last vertex back to the first is
        /// implied and never stored.
        /// </summary>
        private PointArray pointArray = new PointArray();  //顶点坐标
        /// <summary>
        /// One flag per vertex, kept parallel to pointArray. A true flag at index i marks the edge
        /// that arrives at vertex i from the previous vertex as part of a spline run (see
        /// Decompose). SetPoints resets every flag to false.
        /// </summary>
        private List<bool> isSplines = new List<bool>();  //是否曲线

        //使用反序列化发送数据时，此属性将为NULL，需要按需创建实例！！
        [OptionalField] private PaintAreaOpeningList openingList;

        //画笔颜色号
        public short PenColor;

        //画笔宽度
        public short PenWidth;

        //画笔的花型
        public short PenPattern;

        /// <summary>
        /// Hatch style number. Zero means no hatch: every drawing and explode path checks for a
        /// non-zero value before looking up a style.
        /// </summary>
        public short HatchStyle;  //阴影的样式

        /// <summary>
        /// Passed with HatchStyle to Application.HatchStyles.GetHatchStyle when hatching is
        /// resolved.
        /// </summary>
        public float HatchPitch;  //阴影的间隔

        /// <summary>
        /// Converted through GetDrawingHatchPenWidth before it is used as the pen width of hatch
        /// items.
        /// </summary>
        public short HatchWidth;   //阴影线条宽度

        /// <summary>
        /// When true, drawing and explode also emit a closed outline built from the Frame* pen
        /// settings.
        /// </summary>
        public bool FrameDisplay;  //边框显示

        //边框颜色
        public short FrameColor;

        //边框宽度
        public short FrameWidth;

        //边框花型
        public short FramePattern;
        #endregion

        #region 属性

        //点列表
        public PointArray Points => pointArray;

        /// <summary>
        /// Exposes the live flag list, so callers that change its length must keep it the same size
        /// as Points.
        /// </summary>
        public List<bool> IsSplines => isSplines;

        //线段总长
        public double Length
        {
            // Sums the edges of the closed ring, including the closing edge from the last vertex
            // back to the first. A 10 by 10 square gives 40, not 30. An empty ring gives 0.
            get
            {
                var totalLength = 0.0;
                for (var i = 0; i < pointArray.Count; i++)
                {
                    // Wraps the last vertex back to index 0 so that the closing edge is counted.
                    var endIndex = i == pointArray.Count - 1 ? 0 : i + 1;

                    var endPoint = pointArray[endIndex];

                    totalLength = pointArray[i].Distance(endPoint) + totalLength;
                }

                // GC.KeepAlive(this) keeps the instance reachable until this point. It has no
                // effect on the returned value, and the same call appears throughout the class.
                GC.KeepAlive(this);
                return totalLength;
            }
        }

        //面积
        public double Areas
        {
            // Returns 0 for fewer than three vertices and for rings of four or more vertices that
            // IsCrossArea reports as crossing. Three vertices use one triangle. Larger simple
            // rings use the reflex-vertex reduction in GetOuterArea. The sum is divided by
            // 1,000,000.
            get
            {
                var areas = 0.0;

                // For a triangle the area is half the base p0–p2 times the height of p1 above it.
                // Example: p0 (0,0), p1 (4,3), p2 (4,0) give base 4 and height 3, so 6 before the
                // division.
                if (pointArray.Count == 3)
                {
                    Math.Point projectPoint, p0, p1, p2;
                    p0 = pointArray[0];
                    p1 = pointArray[1];
                    p2 = pointArray[2];

                    var arealine = new ValleLia.Math.Line(p0, p2);
                    projectPoint = arealine.Project(p1);

                    var d = p1.Distance(projectPoint);
                    var area2 = arealine.Length() * d * 0.5;

                    GC.KeepAlive(this);
                    areas = area2;
                }
                else if (pointArray.Count > 3 && IsCrossArea())
                {
                    Math.Point projectPoint, p0, p1, p2;

                    PointArray newPoints = null;
                    var outerArea = 0.0;
                    // GetOuterArea returns a convex ring (newPoints) and the total area of the
                    // triangles it had to add to reach that ring. The true area is the fan area of
                    // the convex ring minus that total.
                    GetOuterArea(pointArray, ref newPoints, ref outerArea);


                    // Fan triangulation from newPoints[0]. It is valid here because the reduced
                    // ring is convex: each triangle (0, i, i+1) lies inside it.
                    for (int i = 1; i < newPoints.Count - 1; i++)
                    {
                        p1 = newPoints[i];
                        p0 = newPoints[0];
                        p2 = newPoints[i + 1];

                        var arealine = new ValleLia.Math.Line(p0, p2);
                        projectPoint = arealine.Project(p1);

                        var d = p1.Distance(projectPoint);

                        var area2 = arealine.Length() * d * 0.5;

                        GC.KeepAlive(this);
                        areas = area2 + areas;
                    }

                    // Example: the ring (0,0),(10,0),(10,10),(5,5),(0,10) reduces to the 10 by 10
                    // square (fan area 100). The removed reflex triangle (10,10),(5,5),(0,10) has
                    // area 25, so the result is 75.
                    areas = areas - outerArea;
                }

                GC.KeepAlive(this);
                return areas / 1000000; //mm2 -> m2
            }
        }

        //中心点
        public Math.Point CenterPoint
        {
            // Returns pointArray.CenterPoint of the raw vertices, not of the spline-divided ones
            // that the opening code uses as a base point.
            get
            {
                var mp = pointArray.CenterPoint;
                GC.KeepAlive(this);
                return mp;
            }
            // Moves the whole region, openings included, so that its centre lands on the given
            // value. Example: centre (5,5) and value (8,5) give Move((3,0)).
            set
            {
                Math.Point vmPara, mp;
                mp = pointArray.CenterPoint;
                vmPara = value - mp;
                Move(vmPara);

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Every opening access goes through this property, because a deserialized instance can
        /// carry a null openingList. Reading the field directly could hit null.
        /// </summary>
        private PaintAreaOpeningList OpeningList => openingList ?? (openingList = new PaintAreaOpeningList());

        #endregion

        #region 方法

        public void SetFrameColor(short frameColor)
        {
            FrameColor = frameColor;
        }

        public void SetFrameWidth(short frameWidth)
        {
            FrameWidth = frameWidth;
        }

        public void SetFramePattern(short framePattern)
        {
            FramePattern = framePattern;
        }

        //曲线线段存在
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsSpline()
        {
            // True as soon as any vertex flag is set. An empty flag list gives false.
            foreach (var s in isSplines)
                if (s)
                {
                    GC.KeepAlive(this);
                    return true;
                }

            return false;
        }

        //连接区域
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Join(PaintArea paintArea, double epsilon)
        {
            // PointArray.Join returns a negative value when the two rings cannot be joined within
            // epsilon. Otherwise it returns the index where the other ring's points went.
            var index = pointArray.Join(paintArea.pointArray, epsilon);
            if (index < 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Inserts false flags at the join index so the flag list grows with the point list:
            // one flag for each joined point beyond two. A 5-point source adds 3 flags. All joined
            // edges are therefore treated as straight.
            for (var i = 0; i < paintArea.pointArray.Count - 2; i++) isSplines.Insert(index, false);

            GC.KeepAlive(this);
            return true;
        }

        //曲线线分割
        private static void Divide(List<PointArray> lines, List<bool> types, PointArray pointArray,
            DivideSetting divideSetting)
        {
            // Fills pointArray from runs that Decompose produced. A single run is the whole ring
            // and is flattened as a closed curve.
            pointArray.Clear();

            if (lines.Count == 1)
            {
                if (types[0])
                    pointArray.Add(lines[0].SplineToPolyline(true, divideSetting));
                else
                    pointArray.Add(lines[0]);
            }
            else
            {
                // With several runs, each run ends on the point where the next run begins, and the
                // last run ends on the first run's start. Removing the final point of every run
                // drops those shared points once, and the closing edge stays implied.
                for (var i = 0; i < lines.Count; i++)
                {
                    if (types[i])
                        pointArray.Add(lines[i].SplineToPolyline(false, divideSetting));
                    else
                        pointArray.Add(lines[i]);

                    pointArray.RemoveAt(pointArray.Count - 1);
                }
            }
        }

        /// <summary>
        /// Does nothing unless at least one flag is true. Otherwise the ring is replaced by its
        /// flattened polyline, and because SetPoints is used, every flag becomes false afterwards.
        /// Openings are not touched.
        /// </summary>
        public void Divide(DivideSetting divideSetting)
        {
            if (isSplines.Contains(true))
            {
                var lines = new List<PointArray>();
                var types = new List<bool>();

                Decompose(pointArray, isSplines, lines, types);

                var pa = new PointArray();

                Divide(lines, types, pa, divideSetting);

                SetPoints(pa);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        //点列を設定する
        public void SetPoints(PointArray points)
        {
            pointArray.Clear();
            pointArray.Add(points);
            isSplines.Clear();
            for (var i = 0; i < pointArray.Count; i++) isSplines.Add(false);

            GC.KeepAlive(this);
        }

        //エクスプローズ２D処理を行う
        public PrimitiveList CuttingForExplode2D_PaintArea(Explode2DSettings explode2DSettings,
            List<PointArray> cuttingPointsList)
        {
            // Cuts this region with each cutting outline as an opening, and returns one new region
            // per resulting piece. Rings with two points or fewer give an empty list.
            PaintArea paintArea;
            var result = new PrimitiveList();
            if (pointArray.Count <= 2)
            {
                GC.KeepAlive(this);
                return result;
            }

            // The polyface is set up on the XY plane (normal Z, reference X) anchored at the first
            // vertex, so cutting works in that plane's 2D coordinates.
            var polyface = new Polyface();
            polyface.Normal = Math.Point.ZVector;
            polyface.Vector = Math.Point.XVector;
            polyface.Point = pointArray[0];
            polyface.SetPoints(pointArray);

            var pointss = new Point2DArrayArray();

            foreach (var pointArray1 in cuttingPointsList)
                pointss.Add(polyface.CreateOpeningPoints(pointArray1));

            var polyfaces = polyface.Opening(pointss, null);

            foreach (var pl in polyfaces)
            {
                // Pieces receive only the pen settings and Paint. Hatch, frame and openings stay
                // at their constructor defaults, and every piece edge is straight.
                paintArea = new PaintArea();
                paintArea.PenColor = PenColor;
                paintArea.PenWidth = PenWidth;
                paintArea.PenPattern = PenPattern;
                paintArea.Paint = Paint;

                foreach (Math.Point p in pl.GetPoints())
                {
                    paintArea.pointArray.Add(p);
                    paintArea.isSplines.Add(false);
                }

                result.Add(paintArea);
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Builds a hide mesh as a triangle fan around the centre of the given points. Vertex 0 is
        /// the centre and vertex j is points[j-1]. Indices are short, so the fan is limited to
        /// short-sized index ranges.
        /// </summary>
        public static Math.Mesh CreateMesh(PointArray points, double gap)
        {
            short p2;
            var mesh = new Math.Mesh();
            var mp = points.CenterPoint;

            // With a non-zero gap each vertex is pushed radially away from the centre by gap.
            // Example: a vertex 10 from the centre with gap 2 is scaled by 12/10 and ends up 12
            // away. A vertex on the centre is left where it is.
            if (gap != 0)
            {
                var points2 = new PointArray();
                for (var i = 0; i < points.Count; i++)
                {
                    var newPoint = points[i] - mp;

                    var distance = newPoint.Length();
                    if (distance > 0)
                    {
                        var scale = (distance + gap) / distance;
                        newPoint *= scale;
                    }

                    newPoint += mp;
                    points2.Add(newPoint);
                }

                points = points2;
            }

            mesh.AddVertex((PointF) mp);
            mesh.AddVertex(points);

            for (var j = 1; j <= points.Count; j++)
            {
                var val1 = (short) (j + 1);
                // The last fan triangle wraps back to vertex 1, closing the fan. With 4 points, j
                // = 4 gives p2 = 1.
                p2 = val1 <= points.Count ? val1 : (short) 1;

                var p1 = (short) j;

                // Each triangle is added in both windings, repeating the last index so that it
                // fits the four-index face call. The fan then has a face for each side, which
                // DeleteBackFace later filters.
                mesh.AddFace(0, p1, p2, p2);

                mesh.AddFace(0, p2, p1, p1);
            }

            return mesh;
        }

        //分割後の頂点座標配列を得る
        public PointArray GetDividedVertices()
        {
            var oLines = new List<PointArray>();
            var types = new List<bool>();
            Decompose(pointArray, isSplines, oLines, types);

            var points = new PointArray();
            // A null divide setting is passed straight to SplineToPolyline for spline runs.
            Divide(oLines, types, points, null);

            GC.KeepAlive(this);
            return points;
        }

        //線分列を得る
        public ValueType[] GetRoundedBorderLine()
        {
            var vts = new List<ValueType>();

            var lines = new List<PointArray>();
            var types = new List<bool>();

            Decompose(pointArray, isSplines, lines, types);

            if (lines.Count == 1)
            {
                if (types[0])
                {
                    var ballBeziers = GetBezierList(lines[0], true);
                    for (var j = 0; j < ballBeziers.Length; j++)
                    {
                        var v = ballBeziers[j];
                        vts.Add(v);
                    }
                }
                else
                {
                    var ls = lines[0].ToLines(true);
                    for (var j = 0; j < ls.Length; j++)
                    {
                        var v = ls[j];
                        vts.Add(v);
                    }
                }
            }
            else
            {
                // Records whether any spline run produced Beziers. Only when none did is the
                // closing edge added at the end, as a line from the last line's end to the first
                // line's start.
                var ballSplines = false;

                for (var i = 0; i < lines.Count; i++)
                    if (types[i])
                    {
                        var balls = GetBezierList(lines[i], false);
                        if (balls.Length > 0)
                        {
                            ballSplines = true;
                            for (var j = 0; j < balls.Length; j++)
                            {
                                var b = balls[j];
                                vts.Add(b);
                            }
                        }
                    }
                    else
                    {
                        var ls = lines[i].ToLines(false);
                        for (var j = 0; j < ls.Length; j++)
                        {
                            var l = ls[j];
                            vts.Add(l);
                        }
                    }

                if (!ballSplines)
                    //直線を追加する
                    if (vts.Count >= 2)
                    {
                        // Safe to cast here: with no Beziers added, every entry in vts came from
                        // ToLines.
                        var p0 = (ValleLia.Math.Line) vts[0];
                        var p1 = (ValleLia.Math.Line) vts[vts.Count - 1];
                        var l = new ValleLia.Math.Line(p1.E, p0.S);
                        vts.Add(l);
                    }
            }

            // An empty ring yields no runs and therefore an empty array.
            var result = vts.ToArray();

            GC.KeepAlive(this);
            return result;
        }

        //開口指定箇所数を得る
        public int GetOpeningCount()
        {
            // Number of openings, which creates the list on first access.
            var count = OpeningList.Count;
            GC.KeepAlive(this);
            return count;
        }

        //開口の配置が開口可能か判定する
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanOpeningSurface(IDrawingSurface drawingSurface)
        {
            // The plane is taken from the raw vertices. Openings are allowed only when its normal
            // is parallel to the viewport normal, or to Z for any other surface (null included). A
            // non-planar ring or one with fewer than three vertices gives false.
            var plane = GetOpeningPlane(false);
            if (plane != null)
            {
                if (drawingSurface is Viewport viewport)
                {
                    bool result = plane.Value.Normal.IsParallel(viewport.Normal);
                    GC.KeepAlive(this);
                    return result;
                }

                {
                    bool result = plane.Value.Normal.IsParallel(Math.Point.ZVector);
                    GC.KeepAlive(this);
                    return result;
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        //開口を可能とする面を得る
        public OpeningSurface GetOpeningSurface(IDrawingSurface drawingSurface)
        {
            // Gets the plane frame for new openings: the normal and reference vector from the
            // drawing surface, and as origin the centre of the spline-divided vertices.
            GetVectors(drawingSurface, out var normal, out var vector);

            var vxs = GetDividedVertices();

            var os = new OpeningSurface();

            os.Normal = normal;
            os.Vector = vector;
            os.BasePoint = vxs.CenterPoint;

            GC.KeepAlive(this);
            return os;
        }

        //開口を可能とする面を得る
        public Plane? GetOpeningPlane([MarshalAs(UnmanagedType.U1)] bool withSplines)
        {
            // Fewer than three vertices, or vertices that are not coplanar, give null. Otherwise
            // the normal comes from IsCoplanar.
            if (pointArray.Count < 3)
            {
                GC.KeepAlive(this);
                return null;
            }

            var isPlane = false;
            var normal = new Math.Point();
            if (pointArray.IsCoplanar(ref isPlane, ref normal))
            {
                PointArray points;
                // withSplines only changes the base point: the centre of the divided ring instead
                // of the raw one. The normal always comes from the raw vertices.
                if (withSplines)
                    points = GetDividedVertices();
                else
                    points = pointArray;

                var basePoint = points.CenterPoint;
                var println = new Plane(basePoint, normal);
                Plane? res = println;
                GC.KeepAlive(this);
                return res;
            }

            GC.KeepAlive(this);
            return null;
        }

        //開口領域の画面座標を得る
        public PointArray GetOpeningPoints(int index)
        {
            // Converts the stored 2D outline of opening index back to absolute coordinates through
            // its own surface. An index out of range gives an empty array.
            if (index >= 0 && index < OpeningList.Count)
            {
                var os = OpeningList[index].Surface;
                var points = os.ToAbsolutePoints(OpeningList.GetOpeningPoints2D(index));
                GC.KeepAlive(this);
                return points;
            }

            GC.KeepAlive(this);
            return new PointArray();
        }

        /// <summary>
        /// For each boundary of the outline with openings combined, returns model-space points on
        /// that boundary. Both points along the edges and points of vertices lying on the boundary
        /// are included. No openings, or a non-planar outline, give an empty array.
        /// </summary>
        public PointArray[] GetCombinedOpeningEdgePoints(IDrawingSurface drawingSurface, PointArray vertices,
            DivideSetting divideSetting)
        {
            if (OpeningList.Count > 0)
            {
                var isPlane = false;
                var normal = new Math.Point();
                if (!vertices.IsCoplanar(ref isPlane, ref normal))
                {
                    GC.KeepAlive(this);
                    return new PointArray[0];
                }

                var basePoint = vertices.CenterPoint;

                var paintAreaPlane = new Plane(basePoint, normal);

                // The outline is cloned and taken into screen space (matrix, then scale) so that
                // it matches the 2D space used for combining openings. With a null surface it
                // stays in model space.
                var pa = vertices.Clone();
                if (drawingSurface != null)
                {
                    pa *= drawingSurface.TransformMatrix;
                    pa *= drawingSurface.TransformScale;
                }

                var p2Da = new Point2DArray(pa);

                var pointArrayList = new List<PointArray>();

                var transformObject = new TransformPaintAreaOpening();
                transformObject.IDrawingSurface = drawingSurface;

                var p2DaAf = OpeningList.GetOpenedPoints2DArrayArray(p2Da, divideSetting, transformObject);

                foreach (Point2DArray p2d in p2DaAf.GetOpeningBoundaryData())
                {
                    PointArray points = p2d.GetPointArray();
                    if (drawingSurface != null)
                    {
                        // Reverses the screen transform in the opposite order: first undo the
                        // scale (skipped when it is zero, to avoid dividing by zero), then apply
                        // the reverse matrix.
                        if (drawingSurface.TransformScale != 0)
                            points *= 1 / drawingSurface.TransformScale;

                        var mm = drawingSurface.TransformReverseMatrix;
                        points *= mm;
                    }

                    // The view direction is screen Z taken back into model space, or plain Z with
                    // no surface. Boundaries are projected along it onto the region's plane.
                    Math.Point pn = Math.Point.ZVector;
                    if (drawingSurface != null)
                    {
                        var m = drawingSurface.TransformReverseMatrix;
                        pn = Math.Point.ZVector * m;
                    }

                    //視線が点群の乗る面と垂直でなければ面へ投影する
                    if (!Math.Point.IsVertical(pn, paintAreaPlane.Normal))
                        points = paintAreaPlane.Project(points, pn);

                    var newPoints = points.GetEdgePoint(160);

                    // Points of the region's outline that lie on this boundary are merged in, and
                    // duplicates are removed, so that the outline corners are kept.
                    var add = vertices.GetOnLinePoint(points, true);

                    newPoints.Add(add);
                    newPoints.RemoveSamePoint();
                    pointArrayList.Add(newPoints);
                }

                var res = pointArrayList.ToArray();
                GC.KeepAlive(this);
                return res;
            }

            GC.KeepAlive(this);
            return new PointArray[0];
        }

        //交差位置を得る
        public PointArray GetOpeningCrossedPoints(IDrawingSurface drawingSurface, DivideSetting divideSetting)
        {
            // Collects the distinct boundary points that are not vertices of the divided outline,
            // that is, the points where opening edges meet or cross the outline.
            var points = new PointArray();

            var vertices = GetDividedVertices();

            var pointArrays = GetCombinedOpeningEdgePoints(drawingSurface, vertices, divideSetting);

            for (var i = 0; i < pointArrays.Length; i++)
            {
                foreach (Math.Point p in pointArrays[i])
                    if (!points.Contains(p))
                        if (!vertices.Contains(p))
                            points.Add(p);
            }

            GC.KeepAlive(this);
            return points;
        }

        //開口領域の円を得る
        public Math.Circle GetOpeningCircle(int index)
        {
            // A valid index returns that opening's circle with its centre moved to absolute
            // coordinates. Otherwise the result is a zero-radius circle at CenterPoint on the XY
            // orientation.
            Math.Circle circle = new Math.Circle();

            if (index >= 0 && index < OpeningList.Count)
            {
                var op = OpeningList[index];
                circle = OpeningList.GetOpeningCircle(index);
                var center = op.Surface.ToAbsolutePoint(circle.Center.ToPoint2D());
                circle.Center = center;
            }
            else
            {
                var center = CenterPoint;

                circle.Center = center;
                circle.Normal = Math.Point.ZVector;
                circle.Vector = Math.Point.XVector;
                circle.Radius = 0;
            }

            GC.KeepAlive(this);
            return circle;
        }

        /// <summary>
        /// 開口を円で追加する
        /// </summary>
        public void AddOpening(IDrawingSurface drawingSurface, Math.Point center, double radius)
        {
            // Each of these conditions must hold, otherwise the call silently does nothing: the
            // opening plane faces the surface, the radius exceeds 0.001, and the centre lies on
            // the region's plane. The centre is stored relative to a fresh opening surface.
            if (CanOpeningSurface(drawingSurface))
                if (IsValidOpeningRadius(radius))
                {
                    if (GetOpeningPlane(false) is Plane plane && plane.Contains(center))
                    {
                        var os = GetOpeningSurface(drawingSurface);
                        var p2d = os.ToRelativePointXY(center);
                        OpeningList.Add(os, p2d, radius);
                    }
                }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 開口を矩形で追加する
        /// </summary>
        /// <param name="points">矩形開口点群配</param>
        public void AddOpening(IDrawingSurface drawingSurface, PointArray points)
        {
            // Same checks as the circle form, with the point-set test in place of the radius test.
            // The centre of the points must lie on the region's plane, and the points are stored
            // in the new surface's 2D coordinates.
            if (CanOpeningSurface(drawingSurface))
                if (IsValidOpeningPointArray(drawingSurface, points))
                {
                    Math.Point center = points.CenterPoint;
                    if (GetOpeningPlane(false) is Plane plane && plane.Contains(center))
                    {
                        var os = GetOpeningSurface(drawingSurface);
                        var p2da = os.ToRelativePointXYs(points);
                        OpeningList.Add(os, p2da);
                    }
                }

            GC.KeepAlive(this);
        }

        //開口領域を設定する
        public void SetOpeningPoints(IDrawingSurface drawingSurface, int index, PointArray points)
        {
            // Replaces opening index with the given outline under the same checks as AddOpening.
            // An invalid index or a failed check leaves the list unchanged.
            if (CanOpeningSurface(drawingSurface))
            {
                if (index >= 0 && index < OpeningList.Count)
                    if (IsValidOpeningPointArray(drawingSurface, points))
                    {
                        Math.Point center = points.CenterPoint;
                        var plane = GetOpeningPlane(false);
                        if (plane != null)
                        {
                            var plane2 = plane.Value;
                            if (plane2.Contains(center))
                            {
                                OpeningSurface os = GetOpeningSurface(drawingSurface);
                                Point2DArray p2da = os.ToRelativePointXYs(points);
                                OpeningList.SetOpeningPoints(index, os, p2da);
                            }
                        }
                    }
            }

            GC.KeepAlive(this);
        }

        //円の開口を設定する
        public void SetOpeningCircle(IDrawingSurface drawingSurface, int index, Math.Point center, double radius)
        {
            // Replaces opening index with a circle, under the same plane, index and radius checks
            // as the circle form of AddOpening.
            if (CanOpeningSurface(drawingSurface))
                if (index >= 0 && index < OpeningList.Count)
                    if (IsValidOpeningRadius(radius))
                    {
                        var plane = GetOpeningPlane(false);
                        if (plane != null)
                        {
                            var plane2 = plane.Value;
                            if (plane2.Contains(center))
                            {
                                var os = GetOpeningSurface(drawingSurface);
                                var p2d = os.ToRelativePointXY(center);
                                OpeningList.SetOpeningPoints(index, os, p2d, radius);
                            }
                        }
                    }

            GC.KeepAlive(this);
        }

        //円開口を矩形に更新する
        public void UpdateOpeningCircleToRect(DivideSetting divideSetting)
        {
            OpeningList.UpdateCircleToRect(divideSetting);
            GC.KeepAlive(this);
        }

        //開口を更新する
        public void UpdateOpening()
        {
            // A planar ring recentres every opening on the centre of the divided outline. A
            // non-planar ring, or one with fewer than three vertices, discards every opening.
            if (IsVerticesCoplanar())
                UpdateOpeningsBasePoint(OpeningList);
            else
                OpeningList.Clear();

            GC.KeepAlive(this);
        }

        //開口領域を削除する
        public void RemoveOpeningAt(int index)
        {
            if (index >= 0 && index < OpeningList.Count) OpeningList.RemoveAt(index);

            GC.KeepAlive(this);
        }

        //開口領域の外部にある開口データを削除する
        public void RemoveOutSideOpening(PaintAreaOpeningList openingList)
        {
            UpdateOpeningsBasePoint(OpeningList);

            if (GetOpeningPlane(false) is Plane paintAreaPlane)
            {
                var vertices = GetDividedVertices();

                // Iterates backwards so that RemoveAt does not shift entries that have not been
                // visited yet.
                for (var i = openingList.Count - 1; i >= 0; --i)
                {
                    var pao = openingList[i];

                    // Openings on another plane are removed. Openings on the same plane are
                    // removed when their clockwise outline and the region outline, both in the
                    // opening's 2D coordinates, compare as Overlapping.
                    if (pao.Surface.IsSamePlane(paintAreaPlane))
                    {
                        var p2da = pao.Surface.ToRelativePointXYs(vertices);
                        var p2da1 = pao.GetClockwisePoints(null);

                        if (p2da.Spatial(p2da1) == SpatialResult.Overlapping)
                            openingList.RemoveAt(i);
                    }
                    else
                    {
                        openingList.RemoveAt(i);
                    }
                }
            }
            else
            {
                // Without a usable plane (non-planar, or fewer than three vertices) every entry of
                // the given list is removed.
                openingList.Clear();
            }

            GC.KeepAlive(this);
        }

        //開口領域の外部にある開口領域を削除する
        public void RemoveOutSideOpening()
        {
            RemoveOutSideOpening(OpeningList);
        }

        public void CopyOpening(PaintAreaOpeningList source)
        {
            OpeningList.Copy(source);

            GC.KeepAlive(this);
        }

        public void CopyOpening(PaintArea source)
        {
            // Reading source.OpeningList creates the source's list if it was null, so the copy
            // never sees null.
            var openingList = source.OpeningList;
            OpeningList.Copy(openingList);

            GC.KeepAlive(this);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns an independent list filled with Copy. Later changes to this region's openings do
        /// not show through it.
        /// </summary>
        public PaintAreaOpeningList CloneOpening()
        {
            var result = new PaintAreaOpeningList();

            result.Copy(OpeningList);

            GC.KeepAlive(this);
            return result;
        }

        //開口領域を連結する
        public void JoinOpening(IDrawingSurface drawingSurface, PaintArea source)
        {
            // The source openings are copied, filtered against this region, recentred on this
            // region, then merged under a surface taken from the drawing surface. Nothing happens
            // when this region cannot take openings for that surface.
            if (CanOpeningSurface(drawingSurface))
            {
                var paol = new PaintAreaOpeningList();
                paol.Copy(source.OpeningList);

                RemoveOutSideOpening(paol);

                UpdateOpeningsBasePoint(paol);
                var os = GetOpeningSurface(drawingSurface);
                OpeningList.Join(os, paol);
            }

            GC.KeepAlive(this);
        }

        //円の開口領域が存在するか判定する
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ExistsOpeningCircle()
        {
            // True if any opening is a circle. An empty list gives false.
            for (var i = 0; i < OpeningList.Count; i++)
                if (OpeningList[i].IsCircle)
                {
                    GC.KeepAlive(this);
                    return true;
                }

            GC.KeepAlive(this);
            return false;
        }

        ///<summary>開口が円であるか判定する
        ///</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOpeningCircle(int index)
        {
            if (index >= 0 && index < OpeningList.Count)
            {
                var res = OpeningList[index].IsCircle;
                GC.KeepAlive(this);
                return res;
            }

            GC.KeepAlive(this);
            return false;
        }

        ///<summary>開口がエラーであるか判定する
        ///</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOpeningError()
        {
            // A non-planar ring reports no error, even though UpdateOpening would discard its
            // openings.
            if (!IsVerticesCoplanar()) return false;

            var points = GetDividedVertices();

            for (var i = 0; i < OpeningList.Count; i++)
            {
                var pao = OpeningList[i];

                var p2DaL = pao.Surface.ToRelativePointXYs(points);
                // Circle openings are flattened with the default divide setting, so the comparison
                // is polygon against polygon. The first opening that compares as Overlapping with
                // the outline gives true.
                var p2DaR = pao.GetClockwisePoints(Calc.DefaultDivideSetting);

                if (p2DaL.Spatial(p2DaR) == SpatialResult.Overlapping)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        //指定位置の開口が有効か判定する
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsValidOpeningIndex(int index)
        {
            // True exactly when index is inside 0..Count-1.
            if (index >= 0 && index < OpeningList.Count)
            {
                var res = true;
                GC.KeepAlive(this);
                return res;
            }

            {
                var res = false;
                GC.KeepAlive(this);
                return res;
            }
        }

        //矩形データが矩形開口として有効か判定する
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsValidOpeningPointArray(IDrawingSurface drawingSurface, PointArray points)
        {
            // Requires at least three points that are coplanar, with a normal parallel to the
            // surface normal (Z for non-viewport surfaces). After the surface transform, the 2D
            // area must be more than 0.001. A coplanar set with too small an area falls through to
            // false.
            if (points != null && points.Count >= 3)
            {
                GetVectors(drawingSurface, out var oNormal, out _);

                var isPlane = false;
                var vSnormal = new Math.Point();
                if (points.IsCoplanar(ref isPlane, ref vSnormal) && Math.Point.IsParallel(oNormal, vSnormal))
                {
                    var pointXYArray = points.Clone();
                    if (drawingSurface != null)
                    {
                        var m = drawingSurface.TransformMatrix;
                        pointXYArray *= m;
                    }

                    var area = new Point2DArray(pointXYArray).GetArea();

                    if (area - 0.001 > 0)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            return false;
        }

        //開口の半径が開口領域として有効か判定する
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsValidOpeningRadius(double radius)
        {
            // Radii of 0.001 or less, zero and negatives are rejected.
            if (radius > 0.001)
            {
                GC.KeepAlive(this);
                return true;
            }

            {
                GC.KeepAlive(this);
                return false;
            }
        }

        //PaintAreaの頂点が同一平面上に配置出来るか
        //フレームの配置時に使用する
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsVerticesCoplanar()
        {
            // Fewer than three vertices always count as not coplanar.
            if (pointArray.Count >= 3)
            {
                var res = pointArray.IsCoplanar();
                GC.KeepAlive(this);
                return res;
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }
        }

        //開口が定義されている場合開口情報を座標変換する
        //回転
        public void OpeningRotate(Matrix mat)
        {
            // Changes the openings only. The vertices are not touched.
            OpeningList.Rotate(mat);

            GC.KeepAlive(this);
        }

        //開口が定義されている場合開口情報を座標変換する
        //拡大縮小
        public void OpeningScale(double scale)
        {
            OpeningList.Scale(scale);

            GC.KeepAlive(this);
        }

        //開口が定義されている場合開口情報を座標変換する
        //移動
        public void OpeningMove(Math.Point vector)
        {
            // Moves each opening by its base point. Move calls this together with moving the
            // vertices.
            OpeningList.MoveByBasePoint(vector);

            GC.KeepAlive(this);
        }

        #endregion

        #region 抽象メソッドの具象化

        /// <summary>
        /// Splits the ring into runs of equal flag value. Each run starts with the point before its
        /// first flagged vertex, so neighbouring runs share one point. Example: flags F,F,T,T on
        /// P0..P3 give [P3,P0,P1] (straight) and [P1,P2,P3] (spline). Flags that are all equal give
        /// one run holding every point.
        /// </summary>
        private static void Decompose(PointArray pointArray, List<bool> isSplines, List<PointArray> lines,
            List<bool> types)
        {
            lines.Clear();
            types.Clear();

            if (pointArray.Count > 0 && isSplines.Count > 0)
            {
                var la = new PointArray();

                // Starts from the last vertex and its flag so that the wrap from the end of the
                // ring into index 0 is handled like any other step.
                var oldPoint = pointArray[pointArray.Count - 1];
                var oldSpl = isSplines[isSplines.Count - 1];

                for (var i = 0; i < pointArray.Count; i++)
                {
                    var p = pointArray[i];
                    var s = isSplines[i];

                    // A change of flag closes the current run and starts a new one at the previous
                    // point, so that both runs include the shared point.
                    if (oldSpl != s)
                    {
                        if (la.Count > 0)
                        {
                            lines.Add(la);
                            types.Add(oldSpl);
                            la = new PointArray();
                        }

                        la.Add(oldPoint);
                    }

                    la.Add(p);
                    oldPoint = p;
                    oldSpl = s;
                }

                if (lines.Count == 0)
                {
                    lines.Add(la);
                    types.Add(oldSpl);
                }
                else
                {
                    // When the ring ends in the same type it started with, the final run is the
                    // front of the first run, so the two are merged. Example: flags T,F,F,T on
                    // P0..P3 give [P2,P3,P0] (spline) and [P0,P1,P2] (straight).
                    if (types[0] == oldSpl)
                    {
                        la.Add(lines[0]);
                        lines[0] = la;
                    }
                    else
                    {
                        lines.Add(la);
                        types.Add(oldSpl);
                    }
                }
            }
        }

        //三角形の面積
        private double GetTriangleArea(Math.Point p1, Math.Point p2, Math.Point p3)
        {
            // Half the base p1–p3 times the distance of p2 from that base. Example:
            // (0,0),(0,2),(4,0) give 4 × 2 × 0.5 = 4.
            var bl = new ValleLia.Math.Line(p1, p3);
            var p = bl.Project(p2);

            var d = p2.Distance(p);
            var area = bl.Length() * d * 0.5;

            GC.KeepAlive(this);
            return area;
        }

        ///<summary>交差領域が存在するか判定する
        ///</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCrossArea()
        {
            // Returns true when no edge crosses any non-adjacent edge in XY, and false at the
            // first crossing found. Example: the bow-tie (0,0),(1,1),(1,0),(0,1) has edges 0 and 2
            // meeting at (0.5,0.5), so it gives false.
            var calc = true;
            var count = pointArray.Count;
            for (var i = 0; i < count; i++)
            {
                var s = pointArray[i];

                Math.Point e;
                if (i == count - 1)
                {
                    e = pointArray[0];
                }
                else
                {
                    var p = pointArray[i + 1];
                    e = p;
                }

                var line = new ValleLia.Math.Line(s, e);

                // Starting at i + 2 skips the next edge, which shares a vertex with edge i.
                for (var j = i + 2; j < count; j++)
                {
                    var ss = pointArray[j];

                    Math.Point ee;
                    if (j == count - 1)
                    {
                        // For edge 0 the closing edge shares vertex 0 with it, so the comparison
                        // stops there.
                        if (i == 0) break;
                        var p = pointArray[0];
                        ee = p;
                    }
                    else
                    {
                        var p = pointArray[j + 1];
                        ee = p;
                    }

                    var vrs = new Math.Point();
                    var l = new ValleLia.Math.Line(ss, ee);
                    // The crossing point of the two infinite lines must also lie on both segments
                    // to count.
                    if (line.GetCrossPointXY(ss, ee, ref vrs))
                        if (line.IsOnLine(vrs) && l.IsOnLine(vrs))
                        {
                            calc = false;
                            break;
                        }
                }

                if (!calc) break;
            }

            GC.KeepAlive(this);
            return calc;
        }

        //別方法による面積を求める
        private void GetOuterArea(PointArray points, ref PointArray newPoints, ref double outerArea)
        {
            // Reduces the ring to a convex one by repeatedly removing reflex vertices. The area of
            // each removed triangle is added to outerArea. newPoints returns the convex ring in
            // the original coordinates.
            newPoints = new PointArray();
            var tmpPoints = new PointArray();

            outerArea = 0;

            double S, D;
            Math.Point
                pb,
                p1,
                p2,
                p3;

            var is_cw = true;
            var cw_count = 0;
            var ccw_count = 0;

            //図形の面の法線と基準ベクトルを求める
            var planeVector = (pointArray[1] - pointArray[2]).UnitVector();
            var planeNormal = new Math.Point();
            for (var k = 1; k < pointArray.Count - 1; k++)
            {
                var v1 = (pointArray[k - 1] - pointArray[k]).UnitVector();
                var v2 = (pointArray[k] - pointArray[k + 1]).UnitVector();
                if (!v1.IsParallel(v2))
                {
                    planeNormal = Math.Point.Cross(v1, v2).UnitVector();
                    break;
                }
            }

            var toPlane = Matrix.ToPlane(planeNormal, planeVector);
            var fromPlane = Matrix.FromPlane(planeNormal, planeVector);

            foreach (Math.Point p0 in points)
            {
                // Points are taken into plane-local coordinates so that the XY turn tests below
                // apply.
                p1 = p0 * toPlane;
                newPoints.Add(p1);
            }

            //時計回り、反時計回り判定
            int i;

            // Counts left and right turns over all vertices, skipping straight ones. The majority
            // direction is the one treated as convex afterwards.
            for (i = 0; newPoints.Count > i; i++)
            {
                p2 = newPoints[i];

                if (i == 0)
                {
                    p1 = newPoints[newPoints.Count - 1];
                }
                else
                {
                    p1 = newPoints[i - 1];
                }

                if (i == newPoints.Count - 1
                ) //最後の配列は、0番目の配列をp3に代入する
                {
                    p3 = newPoints[0];
                }
                else
                {
                    p3 = newPoints[i + 1];
                }

                //ベクトル(p2-p1),(p2-p3)
                // 外積の値で分ける
                var vectorOP = p1 - p2;
                var mae_bun_unit = vectorOP.UnitVector();
                var vectorOP2 = p2 - p3;
                var ato_bun_unit = vectorOP2.UnitVector();
                if (!mae_bun_unit.IsParallel(ato_bun_unit))
                {
                    if (mae_bun_unit.IsLeftVectorXY(ato_bun_unit))
                    {
                        ccw_count++;
                    }
                    else
                    {
                        cw_count++;
                    }
                }
            }

            // is_cw stays true only when left turns outnumber right turns, and then a left turn
            // means convex. A tie gives false, so right turns count as convex.
            if (ccw_count <= cw_count) is_cw = false; //左回りの頂点が多くなければ is_cw= false

            Math.Point
                YP1,
                YP2,
                YP3;

            // Each pass copies the ring and rebuilds it. It keeps non-straight convex vertices,
            // drops straight ones, and stops at the first reflex vertex.
            while (true)
            {
                tmpPoints.Clear();
                foreach (Math.Point p in newPoints)
                    tmpPoints.Add(p);

                newPoints.Clear();
                var joukenCount = tmpPoints.Count;

                for (i = 0; i < joukenCount; i++)
                {
                    YP2 = tmpPoints[i];

                    if (i == 0)
                        YP1 = tmpPoints[joukenCount - 1];
                    else
                        YP1 = tmpPoints[i - 1];

                    if (i == joukenCount - 1
                    ) //最後の配列は、0番目の配列をp3に代入する
                        YP3 = tmpPoints[0];
                    else
                        YP3 = tmpPoints[i + 1];

                    var vectorOP = YP1 - YP2;
                    var mae_bun_unit = vectorOP.UnitVector();
                    var vectorOP2 = YP2 - YP3;
                    var ato_bun_unit = vectorOP2.UnitVector();

                    if (!mae_bun_unit.IsParallel(ato_bun_unit)
                    ) //前の辺の方向ベクトルと、後の辺の方向ベクトルが平行でない
                    {
                        bool convex;
                        if (is_cw)
                            convex = mae_bun_unit.IsLeftVectorXY(ato_bun_unit);
                        else
                            convex = mae_bun_unit.IsRightVectorXY(ato_bun_unit);

                        // A reflex vertex is cut off: the triangle it forms with its neighbours is
                        // added to outerArea. The vertices after it are copied unchanged, and the
                        // pass restarts on the shortened ring.
                        if (!convex)
                        {
                            var pa1 = YP2;

                            var linePa = new ValleLia.Math.Line(YP1, YP3);

                            pb = linePa.Project(pa1);

                            D = pa1.Distance(pb);
                            S = linePa.Length() * D * 0.5;
                            GC.KeepAlive(this);

                            outerArea += S;


                            for (var ii = i + 1; ii < joukenCount; ii++) newPoints.Add(tmpPoints[ii]);
                            break;
                        }

                        newPoints.Add(tmpPoints[i]);
                    }
                }

                // The loop ends only after a full pass finds no reflex vertex, which is when i ran
                // to the end without a break.
                if (i >= joukenCount) break;
            }

            tmpPoints.Clear();
            // Maps the reduced ring back from plane-local to the original coordinates.
            for (i = 0; i < newPoints.Count; i++)
            {
                var p = newPoints[i];
                p = p * fromPlane;
                newPoints[i] = p;
            }

            GC.KeepAlive(this);
        }

        private void GetVectors(IDrawingSurface drawingSurface, out Math.Point normal, out Math.Point vector)
        {
            // A viewport supplies its normal, and its drawing-plane vector projected onto the
            // plane through the origin with that normal and then normalized. Any other surface, or
            // null, gives Z and X.
            if (drawingSurface is Viewport v)
            {
                normal = v.Normal;
                var v1 = v.DrawingPlaneVector;
                var v2 = v.Normal;
                var v3 = Plane.Project(Math.Point.Empty, v2, v1);
                var v4 = v3.UnitVector();
                vector = v4;
            }
            else
            {
                normal = Math.Point.ZVector;
                vector = Math.Point.XVector;
            }

            GC.KeepAlive(this);
        }

        private Math.Bezier[] GetBezierList(PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed)
        {
            // The flattened spline is read as Bezier control points S, C1, C2, E, C1, C2, E and so
            // on, each segment sharing its start with the previous end. Example: 7 points give the
            // segments 0–3 and 3–6.
            var polyline = points.SplineToPolyline(closed);
            // For a closed curve the first point is appended so that the last segment ends where
            // the first began.
            if (closed)
                if (polyline.Count > 0)
                {
                    var pp0 = polyline[0];
                    polyline.Add(pp0);
                }

            var blist = new List<Math.Bezier>();
            // Four points at least are needed for a segment. Trailing points that do not complete
            // one are ignored.
            if (polyline.Count > 3)
                for (var i = 1; i + 2 < polyline.Count; i += 3)
                {
                    var b = new Math.Bezier();
                    var p0 = polyline[i - 1];
                    b.S = p0;
                    var p1 = polyline[i];
                    b.C1 = p1;
                    var p2 = polyline[i + 1];
                    b.C2 = p2;
                    var p3 = polyline[i + 2];
                    b.E = p3;
                    blist.Add(b);
                }

            var result = blist.ToArray();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Every opening in the given list is re-anchored on the centre of this region's divided
        /// outline.
        /// </summary>
        private void UpdateOpeningsBasePoint(PaintAreaOpeningList updateOpeningList)
        {
            var basePoint = GetDividedVertices().CenterPoint;

            for (var i = 0; i < updateOpeningList.Count; i++) updateOpeningList[i].UpdateBasePoint(basePoint);

            GC.KeepAlive(this);
        }

        private void UpdateOpeningsBasePoint()
        {
            UpdateOpeningsBasePoint(OpeningList);
        }

        /// <summary>
        /// Returns the outline in screen 2D coordinates with the openings combined. It recentres
        /// the openings first. Without openings the result is the single untouched outline.
        /// </summary>
        private Point2DArrayArray GetOpenedXYVertices(IDrawingSurface drawingSurface)
        {
            UpdateOpeningsBasePoint(OpeningList);

            var vertices = GetDividedVertices();

            if (drawingSurface != null)
            {
                vertices *= drawingSurface.TransformMatrix;
                vertices *= drawingSurface.TransformScale;
            }

            if (OpeningList.Count > 0)
            {
                DivideSetting divideSetting;
                // With no surface the application's shading divide setting is used. Otherwise the
                // setting comes from the surface scale.
                if (drawingSurface == null)
                    divideSetting = Application.ShadingSettings.DivideSetting;
                else
                    divideSetting = Calc.GetModelDivideSetting(drawingSurface.TransformScale);

                var transformObject = new TransformPaintAreaOpening();
                transformObject.IDrawingSurface = drawingSurface;
                var result = OpeningList.GetOpenedPoints2DArrayArray(new Point2DArray(vertices), divideSetting,
                    transformObject);
                GC.KeepAlive(this);
                return result;
            }

            {
                var result = new Point2DArrayArray();
                result.Add(new Point2DArray(vertices));
                GC.KeepAlive(this);
                return result;
            }
        }

        private Plane GetDrawingPlane(IDrawingSurface drawingSurface)
        {
            // With a surface, the plane is parallel to the screen, through the transformed centre.
            // Without one it is the opening plane when openings exist and the ring is planar, and
            // otherwise an XY-parallel plane through the centre.
            if (drawingSurface != null)
            {
                var plane = new Plane(CenterPoint * drawingSurface.TransformMatrix * drawingSurface.TransformScale,
                    Math.Point.ZVector);
                var res = plane;
                GC.KeepAlive(this);
                return res;
            }

            if (OpeningList.Count > 0)
            {
                var plane = GetOpeningPlane(false);
                if (plane != null)
                {
                    var res = plane.Value;
                    GC.KeepAlive(this);
                    return res;
                }
            }

            {
                var plane = new Plane(CenterPoint, Math.Point.ZVector);
                var res = plane;
                GC.KeepAlive(this);
                return res;
            }
        }

        private void AddHatchToDrawItem(IDrawingSurface drawingSurface, IAddDrawItem drawItem,
            Point2DArrayArray vertexXYsCollection, PointArray[] points, HatchStyle hatchStyle)
        {
            // With openings, each combined region is split into parts that do not cross themselves
            // and triangulated. Each triangle is projected onto the drawing plane and hatched as a
            // four-point face with its last point repeated.
            if (OpeningList.Count > 0)
            {
                var plane = GetDrawingPlane(drawingSurface);

                foreach (Point2DArray p2dA in vertexXYsCollection)
                    foreach (Point2DArray p2d in p2dA.DivideTwist(true, null))
                    {
                        var divTriagle = p2d.DivideTriangle();
                        // Triangle index lists come in groups of three. Stepping by 3 while i is
                        // less than Count - 2 ignores a trailing partial group.
                        for (var i = 0; i < divTriagle.Count - 2; i += 3)
                        {
                            var p0 = p2d[divTriagle[i]];
                            var p1 = p2d[divTriagle[i + 1]];
                            var p2 = p2d[divTriagle[i + 2]];

                            Math.Point vp0 = p0;
                            Math.Point vp1 = p1;
                            Math.Point vp2 = p2;

                            var pa = plane.Project(vp0);
                            var pb = plane.Project(vp1);
                            var pc = plane.Project(vp2);

                            drawItem.AddHatch(pa, pb, pc, pc, hatchStyle);
                        }
                    }
            }
            else
            {
                // Without openings each outline in points is hatched whole. The 2D collection is
                // not used then.
                for (var i = 0; i < points.Length; i++) drawItem.AddHatch(points[i], hatchStyle);
            }

            GC.KeepAlive(this);
        }

        #endregion

        #region 仮想メソッドの具象化

        /// <summary>2D図形であるか判定する
        /// </summary>
        public override bool Is2D
        {
            [return: MarshalAs(UnmanagedType.U1)] get { return true; }
        }

        /// <summary>複製する
        /// </summary>
        public override Primitive Clone()
        {
            // Clone goes through Copy, so the new region gets its own copies of the vertices, the
            // flags and the openings.
            var newPrimirive = new PaintArea();
            newPrimirive.Copy(this);
            return newPrimirive;
        }

        /// <summary>図形を複製する
        /// </summary>
        public override void Copy(Primitive sourcePrimitive)
        {
            base.Copy(sourcePrimitive);

            // Region-specific state is copied only from another PaintArea. For other primitive
            // types only the base state is copied.
            if (sourcePrimitive is PaintArea p)
            {
                PenColor = p.PenColor;
                PenWidth = p.PenWidth;
                PenPattern = p.PenPattern;

                HatchStyle = p.HatchStyle;
                HatchPitch = p.HatchPitch;
                HatchWidth = p.HatchWidth;

                FrameDisplay = p.FrameDisplay;
                FrameColor = p.FrameColor;
                FrameWidth = p.FrameWidth;
                FramePattern = p.FramePattern;

                pointArray.Clear();
                pointArray.Add(p.pointArray);
                isSplines.Clear();
                isSplines.AddRange(p.isSplines);
                // Copies the source's openings into this region's list, creating either list if
                // needed.
                OpeningList.Copy(p.OpeningList);
            }

            GC.KeepAlive(this);
        }

        /// <summary>ファイルから図形を読み込む
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);

            // Keys are the given prefix plus the field name. Points use "Point.Count" and
            // "Point.<i>", and flags use "IsSpline.Count" and "IsSpline.<i>". The order and names
            // match Write.
            reader.ReadInt16(key + "PenColor", ref PenColor);
            reader.ReadInt16(key + "PenWidth", ref PenWidth);
            reader.ReadInt16(key + "PenPattern", ref PenPattern);

            reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref HatchWidth);

            reader.ReadBoolean(key + "FrameDisplay", ref FrameDisplay);
            reader.ReadInt16(key + "FrameColor", ref FrameColor);
            reader.ReadInt16(key + "FrameWidth", ref FrameWidth);
            reader.ReadInt16(key + "FramePattern", ref FramePattern);

            {
                var newKey = key + "Point.";
                pointArray.Clear();

                var pCnt = 0;
                reader.ReadInt32(newKey + "Count", ref pCnt);
                Math.Point p;
                p = new Math.Point();

                for (var i = 0; i < pCnt; i++)
                {
                    // The same Point instance is passed by ref on every read and then added to the
                    // list.
                    reader.ReadPoint(newKey + i, ref p);
                    pointArray.Add(p);
                }
            }

            {
                const string S = "IsSpline.";
                var newKey = key + S;
                isSplines.Clear();

                var blCnt = 0;
                reader.ReadInt32(newKey + "Count", ref blCnt);
                var B1 = false;
                for (var i = 0; i < blCnt; i++)
                {
                    reader.ReadBoolean(newKey + i, ref B1);
                    isSplines.Add(B1);
                }
            }

            // Openings are read with the same key prefix as the region.
            OpeningList.Read(reader, key);

            GC.KeepAlive(this);
        }

        /// <summary>ファイルへ図形を保存する
        /// </summary>
        public override void Write(DictionaryWriter writer, string key)
        {
            // Writes under the same keys that Read expects. Point and flag counts are written
            // separately, so the two lists are restored with their own lengths.
            base.Write(writer, key);

            {
                var I1 = PenColor;
                writer.WriteInt16(key + "PenColor", I1);
                var I2 = PenWidth;
                writer.WriteInt16(key + "PenWidth", I2);
                var I3 = PenPattern;
                writer.WriteInt16(key + "PenPattern", I3);
            }

            {
                var I1 = HatchStyle;
                writer.WriteInt16(key + "HatchStyle", I1);

                var I2 = HatchPitch;
                writer.WriteSingle(key + "HatchPitch", I2);

                var I3 = HatchWidth;
                writer.WriteInt16(key + "HatchWidth", I3);
            }

            {
                var B1 = FrameDisplay;
                writer.WriteBoolean(key + "FrameDisplay", B1);
                var I1 = FrameColor;
                writer.WriteInt16(key + "FrameColor", I1);
                var I2 = FrameWidth;
                writer.WriteInt16(key + "FrameWidth", I2);
                var I3 = FramePattern;
                writer.WriteInt16(key + "FramePattern", I3);
            }

            {
                var newKey = key + "Point.";
                writer.WriteInt32(newKey + "Count", pointArray.Count);
                for (var i = 0; i < pointArray.Count; i++)
                {
                    var p = pointArray[i];
                    writer.WritePoint(newKey + i, p);
                }
            }


            {
                const string S = "IsSpline.";
                var newKey = key + S;
                writer.WriteInt32(newKey + "Count", isSplines.Count);
                for (var i = 0; i < isSplines.Count; i++)
                {
                    var B1 = isSplines;
                    writer.WriteBoolean(newKey + i, B1[i]);
                }
            }

            OpeningList.Write(writer, key);

            GC.KeepAlive(this);
        }

        /// <summary>機能図レベルでの図面ファイル出力速度向上対応の為、
        /// 表示用線種、塗りつぶし、印刷情報を生成する
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            // Builds the display items: a hidden outline, an optional hatch, an optional fill and
            // an optional frame. All of them use the same outline list: screen-space boundaries
            // when openings exist, otherwise the divided vertices.
            FillItem fillItem;
            GdiItem paintItem, frameItem;

            List<PointArray> pointArrayList = new List<PointArray>();

            Point2DArrayArray vertexXYsCollection;
            // With openings, each combined boundary is projected onto the drawing plane. The 2D
            // collection is kept for hatch and fill.
            if (OpeningList.Count > 0)
            {
                vertexXYsCollection = GetOpenedXYVertices(drawingSurface);
                var plane = GetDrawingPlane(drawingSurface);
                foreach (Point2DArray vertexXYs in vertexXYsCollection.GetOpeningBoundaryData())
                {
                    var hatchPoints = plane.Project(vertexXYs.GetPointArray());

                    pointArrayList.Add(hatchPoints);
                }
            }
            else
            {
                // Without openings the 2D collection stays empty, and every later step reads
                // pointArrayList instead.
                vertexXYsCollection = new Point2DArrayArray();
                var vertices = GetDividedVertices();
                if (drawingSurface != null)
                {
                    var dsTransformMatrix = drawingSurface.TransformMatrix;
                    vertices *= dsTransformMatrix;
                    vertices *= drawingSurface.TransformScale;
                }

                pointArrayList.Add(vertices);
            }

            // The outline is added as a hidden item (Hide = true) unless NoneHidePart is set.
            if (NoneHidePart == false)
            {
                paintItem = new GdiItem();
                paintItem.Hide = true;
                paintItem.PenColor = PenColor;
                paintItem.PenWidth = PenWidth;
                paintItem.PenPattern = PenPattern;

                foreach (PointArray pa in pointArrayList) paintItem.AddPolyline(pa, true);

                drawEntity.AddGdiItem(paintItem);
            }

            ///下層情報：非表示・外形線
            ///
            if (NoneShowPart == false)
            {
                // Hatch is built when hidden lines have not been finished yet, when hidden-line
                // removal is off for this primitive, or when the shown part is hidden. A style of
                // 0, or one with no match, gives no hatch.
                if ((!drawEntity.FinishedHiddenLine) || HL_NoneHiddenLine || HideShowPart)
                {
                    var vhatchStyle = HatchStyle;

                    if (vhatchStyle != 0)
                    {
                        var vhatchPitch = HatchPitch;
                        var hatchStyle = Application.HatchStyles.GetHatchStyle(vhatchStyle, vhatchPitch);
                        if (hatchStyle != null)
                        {
                            paintItem = new GdiItem();
                            paintItem.Hide = HideShowPart;
                            paintItem.PenColor = PenColor;
                            paintItem.PenWidth = (short) GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
                            paintItem.PenPattern = 1;

                            AddHatchToDrawItem(drawingSurface, paintItem, vertexXYsCollection,
                                pointArrayList.ToArray(), hatchStyle);

                            drawEntity.AddGdiItem(paintItem);
                        }
                    }
                }
            }

            // Fill is added when paint is shown by this primitive, by the options, or by the
            // registration preview parameter, provided the entity allows paint.
            if (ShowPaint || Application.PartsOptionSettings.ShowPaintArea ||
                Application.Parameters.GetBoolean("PartsRegistPreview.Paint", false))
                ///塗りつぶし情報
                ///
                if (drawEntity.NonePaint == false)
                {
                    fillItem = new FillItem();
                    fillItem.PenColor = PenColor;
                    fillItem.Alpha = AlphaPaint;
                    fillItem.Always = AlwaysPaint;
                    fillItem.NotCompose = true;

                    // With openings, the fill uses every part of each combined region that does
                    // not cross itself, projected onto the drawing plane.
                    if (OpeningList.Count > 0)
                    {
                        var plane = GetDrawingPlane(drawingSurface);
                        foreach (Point2DArray v2DAs in vertexXYsCollection)
                            foreach (Point2DArray v2D in v2DAs.DivideTwist(true, null))
                            {
                                var hatchPoints = plane.Project(v2D.GetPointArray());

                                fillItem.AddPolyline(hatchPoints);
                            }
                    }
                    else
                    {
                        foreach (PointArray hatchPoints in pointArrayList) fillItem.AddPolyline(hatchPoints);
                    }

                    drawEntity.AddFillItem(fillItem);
                }


            // The frame uses the Frame* pen and every outline in the list, closed.
            if (FrameDisplay)
            {
                //枠線情報
                frameItem = new GdiItem();
                frameItem.PenColor = FrameColor;
                frameItem.PenWidth = FrameWidth;
                frameItem.PenPattern = FramePattern;

                foreach (PointArray pa in pointArrayList) frameItem.AddPolyline(pa, true);

                drawEntity.AddGdiItem(frameItem);
            }

            GC.KeepAlive(this);
        }

        /// <summary>機能図レベルでの図面ファイル出力速度向上対応の為、
        /// 陰線計算情報を生成する
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            // Builds the hidden-line data: an optional hatch as hidden lines, a hide mesh from the
            // raw vertices, and, when the entity has a positive gap, a widened gap mesh plus one
            // strip per edge.
            HiddenEntityItem hiddenEntityItem;
            HiddenLine hiddenLine;
            PointArray hatchPoints;
            Math.Mesh mesh, gapMesh;

            List<PointArray> pointArrayList = new List<PointArray>();

            Point2DArrayArray vertexXYsCollection;

            // With openings only the 2D collection is filled and pointArrayList stays empty.
            // AddHatchToDrawItem then uses the collection.
            if (OpeningList.Count > 0)
                vertexXYsCollection = GetOpenedXYVertices(drawingSurface);
            else
            {
                vertexXYsCollection = new Point2DArrayArray();
                var vertices = GetDividedVertices();
                if (drawingSurface != null)
                {
                    var dsTransformMatrix = drawingSurface.TransformMatrix;
                    vertices *= dsTransformMatrix;
                    vertices *= drawingSurface.TransformScale;
                }

                pointArrayList.Add(vertices);
            }

            hiddenEntityItem = new HiddenEntityItem();
            var hiddenLineInEntity = !HL_NotHiddenInEntity;
            hiddenEntityItem.HiddenLineInEntity = hiddenLineInEntity;
            hiddenEntityItem.Insulation = InsulationMesh;
            hiddenEntityItem.CrossLinePenColor = PenColor;
            hiddenEntityItem.CrossLinePenWidth = PenWidth;
            hiddenEntityItem.CrossLinePenPattern = PenPattern;

            // Hatch is added only when the part is shown and not hidden, hidden-line removal is
            // on, and the entity has not finished hidden lines yet.
            if (NoneShowPart == false && HideShowPart == false && HL_NoneHiddenLine == false &&
                hiddenEntity.FinishedHiddenLine == false)
            {
                var vhatchStyle = HatchStyle;

                if (vhatchStyle != 0)
                {
                    var vhatchPitch = HatchPitch;
                    var hatchStyle = Application.HatchStyles.GetHatchStyle(vhatchStyle, vhatchPitch);
                    if (hatchStyle != null)
                    {
                        hiddenLine = new HiddenLine();
                        hiddenLine.PenColor = PenColor;
                        hiddenLine.PenWidth = (short) GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
                        hiddenLine.PenPattern = 1;

                        AddHatchToDrawItem(drawingSurface, hiddenLine, vertexXYsCollection,
                            pointArrayList.ToArray(), hatchStyle);

                        hiddenEntityItem.HiddenLines.Add(hiddenLine);
                    }
                }
            }

            if (!HL_NoneHideMesh)
            {
                hatchPoints = new PointArray();
                // The hide mesh uses the raw vertices (not the spline-divided ones), taken to
                // screen space when a surface is given.
                if (drawingSurface != null)
                    for (var i = 0; i < pointArray.Count; i++)
                    {
                        var dsTransformMatrix = drawingSurface.TransformMatrix;
                        var hp = pointArray[i] * dsTransformMatrix * drawingSurface.TransformScale;
                        hatchPoints.Add(hp);
                    }
                else
                    hatchPoints.Add(pointArray);

                mesh = CreateMesh(hatchPoints, 0);

                // Back faces are deleted and unused vertices purged, so that only the faces facing
                // the view take part.
                mesh.DeleteBackFace();
                mesh.PurgeVertex();
                hiddenEntityItem.HideMeshes.Add(mesh);

                if (!HL_NoneGapHideMesh)
                {
                    var gap = hiddenEntity.Gap;
                    if (gap > 0)
                    {
                        gapMesh = CreateMesh(hatchPoints, gap);
                        gapMesh.DeleteBackFace();
                        gapMesh.PurgeVertex();
                        hiddenEntityItem.GapHideMeshes.Add(gapMesh);

                        var depictRange = new PointF[4];
                        var dgMesh = new Math.Mesh();

                        for (var i = 0; i < hatchPoints.Count; i++)
                        {
                            // Wraps the last vertex to 0, so that the closing edge also gets a gap
                            // strip.
                            var ii = i + 1 < hatchPoints.Count ? i + 1 : 0;

                            var p3 = (PointF) hatchPoints[ii];

                            // An edge adds a strip only when GetGapRange reports a range for it.
                            // The same four-point buffer is reused for every edge.
                            if (Line.GetGapRange((PointF) hatchPoints[i], p3, hiddenEntity.Gap, depictRange))
                                dgMesh.AddVertexAndFace(depictRange);
                        }

                        hiddenEntityItem.GapHideMeshes.Add(dgMesh);
                    }
                }
            }

            hiddenEntity.Add(hiddenEntityItem);

            GC.KeepAlive(this);
        }

        /// <summary>機能図レベルでの図面ファイル出力速度向上対応の為、
        /// シェーディング情報を生成する
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity,
            ShadingCreateSettings createSettings)
        {
        }

        //2D描画に分解する
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            // Splits the region into plain pieces clipped to the explode range, with hatch, paint
            // and frame primitives as the settings allow. Returns null for two or fewer vertices
            // and for a region outside the range in XY.
            List<Polyface> list;

            {
                // With DivideSplineInPaintArea set, this instance's own splines are flattened
                // before exploding, and its flags are reset.
                if (explode2DSettings.DivideSplineInPaintArea) Divide(null);

                if (pointArray.Count <= 2) return null;

                var boundingBox = GetBoundingBox();
                // Overlap alone is not enough: the XY ranges must also intersect, or nothing is
                // produced.
                if (explode2DSettings.Range.Contains3D(boundingBox) == ValleLia.Math.Rectangle.ContainsRes.Overlap)
                {
                    var nowRange = boundingBox.GetRangeOnXY();
                    var newRange = explode2DSettings.Range.GetRangeOnXY();

                    if (!newRange.IntersectsWith(nowRange))
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                }

                PaintArea paintArea;

                var polyface = new Polyface();
                polyface.Point = pointArray[0];
                polyface.Normal = Math.Point.ZVector;
                polyface.Vector = Math.Point.XVector;
                polyface.SetPoints(pointArray);
                var polyfaceIndexOrigines = new Dictionary<int, Point2DArrayArray>();
                // Splits a ring that crosses itself into pieces that do not. polyfaceIndexOrigines
                // maps a piece index to cutting outlines that belong to it.
                var undividedPolyfaces = polyface.DivideTwist(polyfaceIndexOrigines);

                var result = new PrimitiveList();

                for (var i = 0; i < undividedPolyfaces.Count; i++)
                {
                    var undividedPolyface = undividedPolyfaces[i];

                    // Each piece starts as a full clone with only the piece's points and no
                    // openings. Openings are instead applied below as cutting outlines.
                    paintArea = (PaintArea) Clone();
                    paintArea.SetPoints(undividedPolyface.GetPoints());
                    paintArea.OpeningList.Clear();


                    var spatialResult = explode2DSettings.Range.Contains3D(paintArea.GetBoundingBox());
                    // Permeated is refined by intersecting the closed ring (first point appended)
                    // with the range. Overlap pieces whose XY range misses the range are skipped.
                    if (spatialResult == ValleLia.Math.Rectangle.ContainsRes.Permeated)
                    {
                        var result2 = new PointArray();

                        var pointArray2 = new PointArray();
                        pointArray2.Add(paintArea.pointArray);
                        pointArray2.Add(paintArea.pointArray[0]);

                        spatialResult = explode2DSettings.Range.Intersect3D(pointArray2, result2);
                    }
                    else if (spatialResult == ValleLia.Math.Rectangle.ContainsRes.Overlap)
                    {
                        var nowRange = paintArea.GetBoundingBox().GetRangeOnXY();
                        var newRange = explode2DSettings.Range.GetRangeOnXY();

                        if (!newRange.IntersectsWith(nowRange)) continue;
                    }


                    Point2DArrayArray openingVertexXYsCollection = null;
                    if (polyfaceIndexOrigines.TryGetValue(i, out openingVertexXYsCollection) == false)
                        openingVertexXYsCollection = null;

                    var openingExplodePolyfaces = new List<Point2DArrayArray>();
                    // The region's openings are combined relative to the first vertex and added to
                    // the piece's cutting outlines. d2 collects opening shapes that are later
                    // clipped and added as separate pieces.
                    if (OpeningList.Count > 0)
                    {
                        var pointArray2 = pointArray[0];

                        var isea = new TransformPaintAreaOpening();
                        isea.BasePoint = pointArray2;

                        var d2 = new Dictionary<int, Point2DArrayArray>();

                        var cuttingVertexXYsCollection2 =
                            OpeningList.GetCombinedOpeningData(Calc.DefaultDivideSetting, d2, isea);

                        if (openingVertexXYsCollection == null)
                            openingVertexXYsCollection = cuttingVertexXYsCollection2;
                        else
                            openingVertexXYsCollection.Add(cuttingVertexXYsCollection2);

                        foreach (var value in d2.Values)
                            openingExplodePolyfaces.Add(value);
                    }


                    if (NoneShowPart == false && HideShowPart == false && explode2DSettings.PaintOnly == false)
                        if ((explode2DSettings.FinishedHiddenLine == false) || HL_NoneHiddenLine)
                        {
                            ///下層情報：空密
                            ///
                            var vhatchStyle = HatchStyle;

                            // Hatch is produced only for pieces inside or crossing the range, cut
                            // by the openings when there are any.
                            if (vhatchStyle != 0)
                                if ((spatialResult == ValleLia.Math.Rectangle.ContainsRes.Inner) ||
                                    (spatialResult == ValleLia.Math.Rectangle.ContainsRes.Permeated))
                                {
                                    var vhatchPitch = HatchPitch;
                                    var hatchStyle =
                                        Application.HatchStyles.GetHatchStyle(vhatchStyle, vhatchPitch);
                                    if (hatchStyle != null)
                                    {
                                        var primitiveCreator = new PrimitiveCreator();
                                        primitiveCreator.PenColor = PenColor;
                                        primitiveCreator.PenWidth =
                                            (short) GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
                                        primitiveCreator.PenPattern = 1;

                                        if (openingVertexXYsCollection != null)
                                        {
                                            var polyfaceArray2 =
                                                undividedPolyface.Clone().Opening(openingVertexXYsCollection, null);

                                            foreach (var polyface2 in polyfaceArray2)
                                                primitiveCreator.AddHatch(polyface2.GetPoints(), hatchStyle);
                                        }
                                        else
                                        {
                                            primitiveCreator.AddHatch(paintArea.pointArray, hatchStyle);
                                        }

                                        // Hatch of a crossing piece is itself exploded against the
                                        // range, so that it gets clipped too. Hatch of an inner
                                        // piece is added as is.
                                        if (spatialResult == ValleLia.Math.Rectangle.ContainsRes.Permeated)
                                        {
                                            foreach (var primitive in primitiveCreator.List)
                                            {
                                                primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                                result.AddRange(primitive.Explode2D(explode2DSettings, null));
                                            }
                                        }
                                        else
                                        {
                                            foreach (var primitive in primitiveCreator.List) result.Add(primitive);
                                        }


                                        GC.KeepAlive(this);
                                    }
                                }

                            GC.KeepAlive(this);
                        }

                    list = new List<Polyface>();
                    // Inner pieces are kept whole. Crossing or overlapping pieces are clipped to
                    // the range edge. If clipping fails, the whole piece is kept only when it
                    // crosses the range, and pieces that do not triangulate are treated the same
                    // way.
                    if (spatialResult == ValleLia.Math.Rectangle.ContainsRes.Inner)
                    {
                        list.Add(undividedPolyface);
                    }
                    else if ((spatialResult == ValleLia.Math.Rectangle.ContainsRes.Permeated) ||
                             (spatialResult == ValleLia.Math.Rectangle.ContainsRes.Overlap))
                    {
                        if (undividedPolyface.DivideTriangle().Count > 0)
                        {
                            var polyfaceArrayArray2 = new List<Polyface>();
                            if (undividedPolyface.Cliping(explode2DSettings.Range.GetEdgePointArray(),
                                polyfaceArrayArray2))
                            {
                                foreach (var polyface2 in polyfaceArrayArray2) list.Add(polyface2);
                            }
                            else if (spatialResult == ValleLia.Math.Rectangle.ContainsRes.Permeated)
                            {
                                list.Add(undividedPolyface);
                            }
                        }
                        else if (spatialResult == ValleLia.Math.Rectangle.ContainsRes.Permeated)
                        {
                            list.Add(undividedPolyface);
                        }
                    }

                    var clippedPieces = new List<Polyface>();
                    // Each opening shape is clipped against each kept polygon. When clipping
                    // fails, the opening shape itself is added as an XY polyface at the origin.
                    foreach (var openingVertexXYs in openingExplodePolyfaces)
                    foreach (Point2DArray v2DA1 in openingVertexXYs)
                    foreach (var polyface3 in list)
                    {
                        var polyfaceArray2 = new List<Polyface>();

                        if (polyface3.Cliping(v2DA1, polyfaceArray2))
                        {
                            clippedPieces.AddRange(polyfaceArray2);
                        }
                        else
                        {
                            var undividedPolyface2 = new Polyface();
                            undividedPolyface2.Point = Math.Point.Empty;
                            undividedPolyface2.Normal = Math.Point.ZVector;
                            undividedPolyface2.Vector = Math.Point.XVector;
                            undividedPolyface2.SetPoints(v2DA1.GetPointArray());
                            clippedPieces.Add(undividedPolyface2);
                        }
                    }

                    list.AddRange(clippedPieces);

                    if (ShowPaint)
                    {
                        bool cont;
                        // Paint pieces are emitted when the settings allow paint or the region
                        // always paints, except when the explode is paint-only and the region
                        // always paints.
                        if (explode2DSettings.NonePaint == false || AlwaysPaint) cont = false;
                        else
                            cont = true;

                        if (!cont)
                            if ((explode2DSettings.PaintOnly == false) || !AlwaysPaint)
                            {
                                paintArea.pointArray.Clear();
                                paintArea.isSplines.Clear();

                                for (var i2 = 0; i2 < list.Count; i2++)
                                {
                                    PaintArea pieceArea;
                                    // The first piece reuses the cleared clone and later pieces
                                    // clone it, so every piece keeps the same attributes.
                                    if (i2 == 0)
                                        pieceArea = paintArea;
                                    else
                                        pieceArea = (PaintArea) paintArea.Clone();

                                    if (openingVertexXYsCollection != null)
                                    {
                                        var polyfaceArray2 = list[i2].Opening(openingVertexXYsCollection, null);
                                        for (var i3 = 0; i3 < polyfaceArray2.Count; i3++)
                                        {
                                            PaintArea openingPieceArea;
                                            if (i3 == 0)
                                                openingPieceArea = pieceArea;
                                            else
                                                openingPieceArea = (PaintArea) pieceArea.Clone();

                                            var polyface2 = polyfaceArray2[i3];
                                            openingPieceArea.SetPoints(polyface2.GetPoints());
                                            result.Add(openingPieceArea);
                                        }
                                    }
                                    else
                                    {
                                        pieceArea.SetPoints(list[i2].GetPoints());
                                        result.Add(pieceArea);
                                    }
                                }
                            }
                    }


                    if (FrameDisplay)
                        if ((NoneShowPart == false) && (HideShowPart == false) &&
                            (explode2DSettings.PaintOnly == false))
                        {
                            ///枠線情報
                            ///
                            var frameVertexXYsCollection = new Point2DArrayArray();
                            // Frame outlines are taken from each kept polygon, cut by the openings
                            // when present. Each boundary becomes its own closed polyline with the
                            // frame pen.
                            for (var i3 = 0; i3 < list.Count; i3++)
                                if (openingVertexXYsCollection != null)
                                {
                                    var polyfaceArray2 = list[i3].Opening(openingVertexXYsCollection, null);

                                    foreach (var hatchPolyface in polyfaceArray2)
                                        frameVertexXYsCollection.Add(hatchPolyface.Vertexs);
                                }
                                else
                                {
                                    frameVertexXYsCollection.Add(list[i3].Vertexs);
                                }

                            foreach (Point2DArray v2Ds in frameVertexXYsCollection)
                            foreach (Point2DArray v2D in v2Ds.GetOpeningBoundaries())
                            {
                                // The piece polyface is cloned so that the 2D boundary is mapped
                                // back through that piece's plane frame.
                                var polyface2 = undividedPolyface.Clone();
                                polyface2.Vertexs.Copy(v2D);

                                var result2 = new Polyline();
                                result2.PenColor = FrameColor;
                                result2.PenWidth = FrameWidth;
                                result2.PenPattern = FramePattern;
                                result2.Points.Add(polyface2.GetPoints());
                                result2.Closed = true;
                                result.Add(result2);
                            }
                        }
                }

                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>指定範囲で図形を削除する
        /// </summary>
        public override PrimitiveList DeleteRange(PointArray rangePoints, [MarshalAs(UnmanagedType.U1)] bool inside)
        {
            // Cuts the region by the range given by rangePoints. inside = true keeps what lies
            // outside the range (the range is cut as an opening), and false keeps only what lies
            // within it. Returns an empty list for two or fewer vertices.
            PaintArea newPrimitive;

            var primitives = new PrimitiveList();

            if (pointArray.Count <= 2)
            {
                GC.KeepAlive(this);
                return primitives;
            }

            // The range is reduced to face 0 of the bounding box of rangePoints.
            var rangeRectangle = rangePoints.GetBoundingBox().get_Plane(0);

            var spatialResult = rangeRectangle.Contains3D(GetBoundingBox());
            if (spatialResult == ValleLia.Math.Rectangle.ContainsRes.Overlap)
            {
                var nowRange = GetBoundingBox().GetRangeOnXY();
                var newRange = rangeRectangle.GetRangeOnXY();

                if (!newRange.IntersectsWith(nowRange))
                {
                    // A region whose XY range misses the range is kept whole as a copy when inside
                    // is true, and dropped otherwise.
                    if (inside) primitives.Add(Clone());

                    GC.KeepAlive(this);
                    return primitives;
                }
            }

            var polyface = new Polyface();
            polyface.Point = pointArray[0];
            polyface.Normal = Math.Point.ZVector;
            polyface.Vector = Math.Point.XVector;
            polyface.SetPoints(pointArray);
            var polyfaceIndexOrigines = new Dictionary<int, Point2DArrayArray>();
            // Rings that cross themselves are split into simple pieces, which are processed one by
            // one.
            var undividedPolyfaces = polyface.DivideTwist(polyfaceIndexOrigines);


            for (var i = 0; i < undividedPolyfaces.Count; i++)
            {
                var undividedPolyface = undividedPolyfaces[i];

                newPrimitive = (PaintArea) Clone();
                newPrimitive.SetPoints(undividedPolyface.GetPoints());


                spatialResult = rangeRectangle.Contains3D(newPrimitive.GetBoundingBox());
                if (spatialResult == ValleLia.Math.Rectangle.ContainsRes.Permeated)
                {
                    var result2 = new PointArray();

                    var pointArray2 = new PointArray();
                    pointArray2.Add(newPrimitive.pointArray);
                    pointArray2.Add(newPrimitive.pointArray[0]);

                    spatialResult = rangeRectangle.Intersect3D(pointArray2, result2);
                }
                else if (spatialResult == ValleLia.Math.Rectangle.ContainsRes.Overlap)
                {
                    var nowRange = newPrimitive.GetBoundingBox().GetRangeOnXY();
                    var newRange = rangeRectangle.GetRangeOnXY();

                    // A piece whose XY range misses the range adds a copy of the whole region when
                    // inside is true, and nothing otherwise.
                    if (!newRange.IntersectsWith(nowRange))
                    {
                        if (!inside) continue;

                        primitives.Add(Clone());
                        continue;
                    }
                }


                Point2DArrayArray cuttingPoints = null;
                if (polyfaceIndexOrigines.TryGetValue(i, out cuttingPoints) == false) cuttingPoints = null;

                var polyfaces = new List<Polyface>();

                // Pieces that do not triangulate produce nothing.
                if (undividedPolyface.DivideTriangle().Count > 0)
                {
                    if (inside)
                    {
                        var pointss = new Point2DArrayArray();
                        pointss.Add(undividedPolyface.CreateOpeningPoints(rangePoints));

                        foreach (var polyface2 in undividedPolyface.Opening(pointss, null))
                            polyfaces.Add(polyface2);
                    }
                    else
                    {
                        var polyfaceArray2 = new List<Polyface>();
                        // For inside = false, a failed clip keeps the whole piece only when it
                        // lies inside or crosses the range.
                        if (undividedPolyface.Cliping(rangePoints, polyfaceArray2))
                        {
                            foreach (var polyface2 in polyfaceArray2) polyfaces.Add(polyface2);
                        }
                        else if ((spatialResult == ValleLia.Math.Rectangle.ContainsRes.Inner) ||
                                 (spatialResult == ValleLia.Math.Rectangle.ContainsRes.Permeated))
                        {
                            polyfaces.Add(undividedPolyface);
                        }
                    }
                }

                newPrimitive.pointArray.Clear();
                newPrimitive.isSplines.Clear();

                for (var j2 = 0; j2 < polyfaces.Count; j2++)
                {
                    PaintArea newPrimitive2;
                    if (j2 == 0)
                        newPrimitive2 = newPrimitive;
                    else
                        newPrimitive2 = (PaintArea) newPrimitive.Clone();

                    // Cutting outlines from the twist split are applied as openings to each
                    // result, and every part becomes its own region.
                    if (cuttingPoints != null)
                    {
                        var undividedPolyface2 = polyfaces[j2].Opening(cuttingPoints, null);
                        for (var j3 = 0; j3 < undividedPolyface2.Count; j3++)
                        {
                            PaintArea newPrimitive3;
                            if (j3 == 0)
                                newPrimitive3 = newPrimitive2;
                            else
                                newPrimitive3 = (PaintArea) newPrimitive2.Clone();

                            var polyface2 = undividedPolyface2[j3];
                            newPrimitive3.SetPoints(polyface2.GetPoints());
                            primitives.Add(newPrimitive3);
                        }
                    }
                    else
                    {
                        newPrimitive2.SetPoints(polyfaces[j2].GetPoints());
                        primitives.Add(newPrimitive2);
                    }
                }
            }


            GC.KeepAlive(this);
            return primitives;
        }

        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            // Each raw vertex is offered as a search point. Flattened spline points are not.
            if (pointArray.Count > 0)
            {
                for (var j = 0; j < pointArray.Count; j++)
                {
                    var p = pointArray[j];

                    searchPoints.AddPrimitivePoint(p, drawingSurface);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>座標移動する
        /// </summary>
        public override void Move(Math.Point vector)
        {
            // Vertices and openings are moved together, so the openings stay attached to the
            // outline.
            pointArray.Move(vector);
            OpeningList.MoveByBasePoint(vector);

            GC.KeepAlive(this);
        }

        /// <summary>座標を回転
        /// </summary>
        public override void Rotate(Matrix mat)
        {
            // Openings are taken to the origin using the old divided centre, rotated, and then
            // moved to the new divided centre. The centres are taken before and after the vertices
            // rotate.
            var vertices0 = GetDividedVertices();

            pointArray.Rotate(mat);

            var vertices1 = GetDividedVertices();

            Math.Point pm0 = -vertices0.CenterPoint;
            OpeningList.MoveByBasePoint(pm0);
            GC.KeepAlive(this);

            OpeningList.Rotate(mat);
            GC.KeepAlive(this);

            Math.Point pm1 = vertices1.CenterPoint;
            OpeningList.MoveByBasePoint(pm1);
            GC.KeepAlive(this);
            GC.KeepAlive(this);
        }

        /// <summary>座標を拡大縮小
        /// </summary>
        public override void Scale(double xscale, double yscale, double zscale)
        {
            // Only the vertices are scaled here. The openings are left as they are.
            pointArray.Scale(xscale, yscale, zscale);

            GC.KeepAlive(this);
        }

        /// <summary>座標を拡大縮小 引数で指定した倍率で拡大する
        /// </summary>
        public override void Scale(double scale)
        {
            // Same pattern as Rotate: openings are moved off the old centre, scaled, and moved
            // onto the new one.
            var vertices0 = GetDividedVertices();
            pointArray.Scale(scale);
            var vertices1 = GetDividedVertices();
            Math.Point pm0 = -vertices0.CenterPoint;
            OpeningList.MoveByBasePoint(pm0);
            GC.KeepAlive(this);

            OpeningList.Scale(scale);
            GC.KeepAlive(this);

            Math.Point pm1 = vertices1.CenterPoint;
            OpeningList.MoveByBasePoint(pm1);
            GC.KeepAlive(this);
            GC.KeepAlive(this);
        }

        public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y,
            [MarshalAs(UnmanagedType.U1)] bool z)
        {
            // Same pattern as Rotate, mirroring the openings on the chosen axes between the two
            // moves.
            var vertices0 = GetDividedVertices();
            pointArray.Reverse(x, y, z);
            var vertices1 = GetDividedVertices();

            Math.Point pm0 = -vertices0.CenterPoint;
            OpeningList.MoveByBasePoint(pm0);
            GC.KeepAlive(this);

            OpeningList.Reverse(x, y, z);
            Math.Point pm1 = vertices1.CenterPoint;
            OpeningList.MoveByBasePoint(pm1);
            GC.KeepAlive(this);
            GC.KeepAlive(this);
        }

        /// <summary>2次元描画範囲を得る
        /// </summary>
        public override Box GetBoundingBox()
        {
            // Box of the raw vertices. Spline bulges beyond the control points are not included.
            var box = pointArray.GetBoundingBox();

            GC.KeepAlive(this);
            return box;
        }

        /// <summary>Isパーツ（リファレンス）用の標準属性情報に対応するた
        /// めの属性値を取り出す処理を実行する
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            // Publishes pen values, the centre as "<name>Center" and each raw vertex as
            // "<name>Point<i>". SetParameter reads these same keys.
            short I1 = PenColor;
            parameter.SetValue(targetName + "PenColor", I1);
            short I2 = PenWidth;
            parameter.SetValue(targetName + "PenWidth", I2);
            short I3 = PenPattern;
            parameter.SetValue(targetName + "PenPattern", I3);

            var centerPoint = CenterPoint;
            parameter.SetValue(targetName + "Center", centerPoint);
            for (var ii = 0; ii < pointArray.Count; ii++)
            {
                var p = pointArray[ii];
                parameter.SetValue(targetName + "Point" + ii, p);
            }

            GC.KeepAlive(this);
        }

        /// <summary>Isパーツ(リファレンス)側で保有している標準属性情報に制
        /// 御値がセットされた場合の属性値の設定を行う
        /// </summary>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.GetValue(targetName + "PenColor", ref PenColor);
            parameter.GetValue(targetName + "PenWidth", ref PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref PenPattern);

            var p2 = new Math.Point();
            // A centre value moves the whole region, openings included, through the CenterPoint
            // setter.
            if (parameter.GetValue(targetName + "Center", ref p2)) CenterPoint = p2;

            {
                var count = 0;

                var currentKey = targetName + "Point" + count;
                // Reads "<name>Point0", "<name>Point1" and so on until a key is missing. Each
                // value found overwrites an existing vertex, and values past the current vertex
                // count are ignored.
                if (parameter.GetValue(currentKey, ref p2))
                    do
                    {
                        if (pointArray.Count > count) pointArray[count] = p2;

                        count++;
                        currentKey = targetName + "Point" + count;
                    } while (parameter.GetValue(currentKey, ref p2));
            }


            var prm = 1.0;
            var prm2 = 1.0;
            var prm3 = 1.0;

            var xs = parameter.GetValue(targetName + "X_Scale", ref prm);
            var ys = parameter.GetValue(targetName + "Y_Scale", ref prm2);
            var zs = parameter.GetValue(targetName + "Z_Scale", ref prm3);

            // If any scale key is present, the region is scaled about its centre: moved to the
            // origin, scaled per axis with 1.0 for missing keys, and moved back. Through Scale(x,
            // y, z) this changes only the vertices.
            if (xs || ys || zs)
            {
                var cp = CenterPoint;
                var pm = -cp;
                Move(pm);
                Scale(prm, prm2, prm3);
                Move(cp);
            }
        }

        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            var centerPoint = CenterPoint;
            parameter.SetValue(targetName + "Center", centerPoint);

            GC.KeepAlive(this);
        }

        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName,
            SettingsProvider parameter)
        {
            // Publishes a neutral scale of 1.0 only for the axis asked for. Other axis values add
            // nothing.
            switch (axis)
            {
                case ParameterAxis.X:
                    parameter.SetValue(targetName + "X_Scale", 1.0);
                    break;
                case ParameterAxis.Y:
                    parameter.SetValue(targetName + "Y_Scale", 1.0);
                    break;
                case ParameterAxis.Z:
                    parameter.SetValue(targetName + "Z_Scale", 1.0);
                    break;
            }


            GC.KeepAlive(this);
        }


        //属性値を得る
        public override short GetPenColor()
        {
            return PenColor;
        }

        public override short GetPenWidth()
        {
            return PenWidth;
        }

        public override short GetPenPattern()
        {
            return PenPattern;
        }

        public override short GetHatchStyle()
        {
            return HatchStyle;
        }

        public override float GetHatchPitch()
        {
            return HatchPitch;
        }

        public override short GetHatchWidth()
        {
            return HatchWidth;
        }

        public override uint GetCGColor()
        {
            // Always 0. SetCGColor ignores its value.
            return 0;
        }


        //属性値を設定する
        public override void SetPenColor(short penColor)
        {
            PenColor = penColor;
        }

        public override void SetPenWidth(short penWidth)
        {
            PenWidth = penWidth;
        }

        public override void SetPenPattern(short penPattern)
        {
            PenPattern = penPattern;
        }

        public override void SetHatchStyle(short hatchStyle)
        {
            HatchStyle = hatchStyle;
        }

        public override void SetHatchPitch(float hatchPitch)
        {
            HatchPitch = hatchPitch;
        }

        public override void SetHatchWidth(short hatchWidth)
        {
            HatchWidth = hatchWidth;
        }

        public override void SetCGColor(uint cgColor)
        {
        }

        ///<summary>図形の基準点を得る。基準点がない場合はEmptyを返す
        ///</summary>
        public override Math.Point GetBasePoint()
        {
            return CenterPoint;
        }

        //指定線分との交点座標を得る
        public override PointArray GetCrossPointXY(Math.Point s, Math.Point e)
        {
            var vxs = pointArray;

            // Crossings of the closed raw outline with the segment, using a tolerance of 0.001,
            // projected onto the line s–e in XY.
            var r = ValleLia.Math.Line.ProjectXY(s, e, vxs.GetCrossPointXY(true, s, e, 0.001, false));

            GC.KeepAlive(this);
            return r;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
        {
            // Regions match when the vertex counts and flag counts are equal, the other ring
            // equals this one up to the starting vertex, forward or reversed, and the openings
            // match.
            if (!(primitive is PaintArea paintArea))
                return false;

            if (pointArray.Count != paintArea.pointArray.Count)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (isSplines.Count != paintArea.isSplines.Count)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (pointArray.Count != paintArea.pointArray.Count)
            {
                GC.KeepAlive(this);
                return false;
            }

            for (var i = 0; i < pointArray.Count; i++)
            {
                Math.Point pt = pointArray[i];
                // Only the first vertex within epsilon of the other ring's first point is tried.
                // The method returns from inside this branch.
                if (paintArea.pointArray[0].IsNear(pt, epsilonPoint))
                {
                    int startIndex = i;

                    if (startIndex != -1)
                    {
                        var result = true;

                        var j1 = 0;

                        var j2 = startIndex;
                        // Forward comparison: walks this ring from startIndex, wrapping at the
                        // end, against the other ring from 0. Example: A,B,C,D against C,D,A,B
                        // match from startIndex 2.
                        while (j1 < paintArea.pointArray.Count)
                        {
                            if (j2 == pointArray.Count)
                                j2 = 0;

                            Math.Point pt2 = pointArray[j2];
                            Math.Point pt1 = paintArea.pointArray[j1];

                            if (!pt1.IsNear(pt2, epsilonPoint))
                            {
                                result = false;
                                break;
                            }

                            j1++;
                            j2++;
                        }

                        if (result == false)
                        {
                            result = true;
                            // 順方向で一致せず、逆方向で比較する

                            var j3 = 0;

                            // Reverse comparison: this ring still walks forward from startIndex,
                            // while the other ring goes 0, Count-1, Count-2 and so on. Example:
                            // A,B,C,D against A,D,C,B match this way.
                            var j4 = startIndex;
                            var yo = 0;
                            while (yo < paintArea.pointArray.Count)
                            {
                                if (j4 == pointArray.Count)
                                    j4 = 0;

                                Math.Point pt2 = pointArray[j4];
                                Math.Point pt3 = paintArea.pointArray[j3];

                                if (!pt3.IsNear(pt2, epsilonPoint))
                                {
                                    result = false;
                                    break;
                                }

                                if (j3 == 0)
                                    j3 = paintArea.pointArray.Count - 1;
                                else
                                    j3--;

                                yo++;
                                j4++;
                            }
                        }

                        // Even with matching vertices, regions whose openings differ are not near.
                        if (PaintAreaOpeningList.IsNearShape(this.OpeningList, paintArea.OpeningList) == false)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }

                        return result;
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        #endregion
    }
}
