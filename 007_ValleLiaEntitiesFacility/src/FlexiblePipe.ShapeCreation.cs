/*
 * Builds the drawing primitives for a flexible pipe that runs through a list of vertices.
 * Depending on the drawing surface, the output is either 3D cylinders, bends and centre lines, or
 * a single-line depiction. GetPrimitivesNewHope edits the vertex list for the duration of one
 * call: it merges straight-through and coincident points and adds a straight collar leg at each
 * end. It then walks every corner and splits it into a run before the bend, the bend itself and a
 * run after it, and finally restores the backed-up vertices. The corner pieces go through
 * CreatePrimitivesFlexiblePipe and CreatePrimitivesFlexibleElbow, which share ref counters for
 * hide areas. GetPrimitivesFlexibleElbow, GetPrimitivesFlexiblePipe and GetPipe build the
 * individual primitives, and the direction field sets the side of the wavy single-line bend and is
 * flipped around elbows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class FlexiblePipe : FacilityEntity, IModifyPoint, IRoute
    {
        #region "図形作成"
        //新管時のポリキーの作成
        private global::ValleLia.Primitives.Primitives GetPrimitivesNewHope(IDrawingSurface drawingSurface)
        {
            Primitives.Primitives primitives = null;
            primitives = new Primitives.Primitives();
            // Both line buffers are cleared here and again after GetPrimitivesFlexibleSingleLines,
            // so whatever they collect lives only within this call.
            linesBuff = null;
            linesHiddenBuff = null;

            //フレキシブル管の始点に直管付け加える
            List<FlexibleVertex> _vertexs = new List<FlexibleVertex>();
            //消去用にバックアップ
            foreach (FlexibleVertex vertex in vertexs)
            {
                // Deep copies of every vertex. The pruning and the inserted collar vertices below
                // act on the live list, which is refilled from these copies before returning.
                _vertexs.Add(new FlexibleVertex(vertex));
            }

            RemoveSamePoints();
            RemoveUnnecessaryVertex();

            if (VertexCount > 2)
            {
                //終点側チェック
                var ePointP1 = get_VertexPoint(VertexCount - 3);
                // ePointC and ePointP2 are the same vertex, so this compares the last leg with the
                // leg before it. When they are parallel, the shared vertex is a straight-through
                // point and is removed.
                var ePointC = get_VertexPoint(VertexCount - 2);
                var ePointP2 = get_VertexPoint(VertexCount - 2);
                var ePointN = get_VertexPoint(VertexCount - 1);
                Point ePC = ePointC - ePointP1;
                Point ePN = ePointN - ePointP2;
                if (ePN.IsParallel(ePC))   //終点側チェック
                {
                    var ePointICount = VertexCount - 2;
                    vertexs.RemoveAt(ePointICount);
                }
                if (VertexCount > 2)
                {
                    // The start side is checked only if three or more vertices remain after the
                    // end-side removal. The first leg (vertex 0 minus vertex 1) is compared with
                    // vertex 1 minus vertex 2, and a parallel pair makes vertex 1 redundant.
                    var sPointP2 = get_VertexPoint(2);
                    var sPointP1 = get_VertexPoint(1);
                    var sPointP = get_VertexPoint(0);
                    var sPointC = get_VertexPoint(1);
                    Point sPC = sPointC - sPointP2;
                    Point sCP = sPointP - sPointP1;
                    if (sCP.IsParallel(sPC))
                    {
                        //始点側チェック
                        vertexs.RemoveAt(1);
                    }
                }
            }

            //フレキシブル管の始点と終点に直線を付加する
            //0始点
            FlexibleVertex new0vartex = new FlexibleVertex(vertexs[0]);
            //始点の直線作成
            //始点から指定した距離分直線を引くので指定距離の座標計算  
            straightLengthS = InsulationThickness + NewHopeCollarLength;
            // The collar leg is InsulationThickness plus NewHopeCollarLength long, e.g. 20 + 30 =
            // 50. The new vertex is vertex 0 minus chained item 1's vector times that length, and
            // it is inserted at index 1 so vertex 0 stays the start.
            Point startoffset = get_ChainedItem(1).Vector * straightLengthS;
            Point startpoint = get_VertexPoint(0) - startoffset;

            //始点用の新頂点を作成する
            new0vartex.Point = startpoint;
            vertexs.Insert(1, new0vartex);
            //終点
            int n終点Index = vertexs.Count - 1;
            // Same construction at the end: a copy of the last vertex is offset by minus chained
            // item 2's vector times straightLengthE and inserted just before the last vertex,
            // which stays the end.
            FlexibleVertex newEndVartex = new FlexibleVertex(vertexs[n終点Index]);
            straightLengthE = InsulationThickness + NewHopeCollarLength;
            Point endoffset = get_ChainedItem(2).Vector * straightLengthE;
            Point endpoint = get_VertexPoint(vertexs.Count - 1) - endoffset;

            //フレキシブル管の終点に直線を付加する
            //終点直線用の新頂点を作成する
            newEndVartex.Point = endpoint;
            int endpointcount = vertexs.Count - 1;
            vertexs.Insert(endpointcount, newEndVartex);

            //新管専用処理（隠れ線がはみ出さないようにチェックして座標を再計算）
            Point edgeS = get_ChainedItem(1).Point;
            // edgeS and edgeE are the chained items' points and serve as the far ends of the first
            // and last legs. In single depiction, ReviceEdgePoint may move both by ref before they
            // are used.
            Point edgeE = get_ChainedItem(2).Point;

            if (canSingleDepiction(drawingSurface))
            {
                ReviceEdgePoint(drawingSurface, ref edgeS, ref edgeE);
            }

            bool firstDashedPipe = false;
            bool lastDashedPipe = false;
            HideAreaList hideAreas = get_HideAreaList(drawingSurface.ViewportID);
            
            int hideAreaCount = 0;
            int prevnextcountbuff = 0;
            int h1 = 1;
            //始点を省いて1から
            int h2 = 0;
            //終点線が終了するまでループ

            if (h2 < VertexCount - 1)
            {
                // VertexCount is re-read every pass because removal shortens the list. h1 always
                // stays one ahead of h2.
                do
                {
                    Point vp1 = get_VertexPoint(h1);
                    Point vp2 = get_VertexPoint(h2);
                    if (vp2.IsNear(vp1))
                    {
                        // Removing index h1 and stepping both indices back makes the next pass
                        // compare the vertex that slid into h1 with the same h2. A run of several
                        // coincident points therefore collapses to one.
                        vertexs.RemoveAt(h1);
                        h2--;
                        h1--;

                    }
                    h2++;
                    h1++;
                } while (h2 < VertexCount - 1);
            }

            Point sp = get_VertexPoint(1);
            // vpp runs from vertex 1 to vertex 0, and sedge runs from vertex 1 to the start edge
            // point. When ComponentsOfVector of sedge on vpp is negative, vertex 1 is removed.
            Point vpp = get_VertexPoint(0) - sp;
            Point edgesp = get_VertexPoint(1);
            Point sedge = edgeS - edgesp;
            // Set only in the first-corner hide-area branch below, then passed by ref to every run
            // and elbow call.
            bool flagdammysedge = false;
            //ダミー頂点削除フラグ
            if (sedge.ComponentsOfVector(vpp) < 0.0)
            {
                //向きが逆の場合は削除
                vertexs.RemoveAt(1);
            }
            //終点線の座標再計算
            var pp1 = get_VertexPoint(VertexCount - 2);
            // End-side counterpart: the vector from the second-to-last vertex to edgeE is tested
            // against the last leg, and a negative result removes the second-to-last vertex.
            var pp3 = get_VertexPoint(VertexCount - 1);
            Point  pPoint = pp3 - pp1;
            Point edgeep = get_VertexPoint(VertexCount - 2);
            Point edgee = edgeE - edgeep;
            if (edgee.ComponentsOfVector(pPoint) < 0.0)
            {
                //向きが逆の場合は削除
                var vp1pc = VertexCount - 2;
                vertexs.RemoveAt(vp1pc);
            }

            // Each pass handles the corner at vertex i-1 (nBack): p points from it back toward the
            // previous point and m forward to the next. On the first corner (i == 2) p ends at
            // edgeS, and on the last (i == VertexCount - 1) m ends at edgeE.
            int i = 2;

            // With two or fewer vertices there is no corner, so only the single lines and marks
            // below are produced.
            if (2 < VertexCount)
            {
                do
                {
                    ///////////////////////////隠れ線のはみ出しないようにする処理

                    Point p;
                    Point m;

                    //始点　擬似終点以外は前の要素を引く
                    if (i == 2)
                    {
                        Point vp2 = get_VertexPoint(1);
                        p = edgeS - vp2;

                    }
                    else
                    {
                        Point vp = get_VertexPoint(i - 1);
                        p = get_VertexPoint(i - 2) - vp;
                    }

                    if (i == VertexCount - 1)
                    {
                        //終点擬似終点からの計算
                        int nBack = i - 1;
                        Point vp1 = get_VertexPoint(nBack);
                        m = edgeE - vp1;
                    }
                    else
                    {
                        int nBack = i - 1;
                        Point vp1 = get_VertexPoint(nBack);
                        m = get_VertexPoint(i) - vp1;

                    }
                    // A zero-length leg skips the whole corner, but i still advances.
                    if (!p.IsNear() && !m.IsNear())
                    {
                        // px and mx are each leg's share for the bend: half an inner leg, or a
                        // whole end leg minus its collar length, floored at zero. E.g. inner legs
                        // |p| = 100 and |m| = 60 give px = 50, mx = 30 and nx = 30.
                        double px;
                        if (i == 2)
                        {
                            double t = straightLengthS;
                            px = p.Length() - t;
                            if (px < 0.0)
                            {
                                px = 0.0;
                            }
                        }
                        else
                        {
                            px = p.Length() * 0.5;
                        }
                        double mx;
                        if (i == VertexCount - 1)
                        {
                            double t = straightLengthE;
                            mx = m.Length() - t;
                            if (mx < 0.0)
                            {
                                mx = 0.0;
                            }
                        }
                        else
                        {
                            mx = m.Length() * 0.5;
                        }

                        double nx = System.Math.Min(px, mx);

                        //半径にする(エルボ半径指定)
                        int nBack = i - 1;
                        // A positive RadiusRate on the corner vertex scales the trim: 0.5 turns nx
                        // = 30 into 15.
                        if (vertexs[nBack].RadiusRate > 0)
                        {
                            nx = vertexs[nBack].RadiusRate * nx;
                        }

                        double s;
                        if (i == 2)
                            s = p.Length();
                        else
                            s = p.Length() * 0.5;
                        // ns and ne are what remains of each leg's share (s, e) after the bend
                        // takes nx. Continuing the example: ns = 50 - 15 = 35 and ne = 30 - 15 =
                        // 15.
                        double ns = s - nx;
                        double e;
                        if (i == VertexCount - 1)
                            e = m.Length();
                        else
                            e = m.Length() * 0.5;
                        var ne = e - nx;
                        double theta = Point.Angle(p, m);
                        // These are true only on the first and last corner and are passed to the
                        // run and elbow calls as the lower and upper flags.
                        bool shapeOfLower = (i == 2);
                        bool shapeOfUpper = (i == VertexCount - 1);
                        if (shapeOfLower && hideAreas != null)
                        {
                            var sp0 = get_VertexPoint(0);
                            // When the start vertex is hidden, the first area's RevicedS takes its
                            // S and prevnextcountbuff counts it. A degenerate area (S near E) also
                            // fixes RevicedE and is counted in hideAreaCount; otherwise the start
                            // is marked dashed. Either way the lower flag is dropped.
                            if (hideAreas.IsHide(sp0))
                            {
                                hideAreas[0].RevicedS = hideAreas[0].S;

                                prevnextcountbuff++;

                                if (hideAreas[0].S.IsNear(hideAreas[0].E))
                                {
                                    hideAreaCount++;
                                    hideAreas[0].RevicedE = hideAreas[0].E;
                                    prevnextcountbuff++;

                                }
                                else
                                {
                                    flagdammysedge = true;
                                    firstDashedPipe = true;
                                }
                                shapeOfLower = false;
                            }

                        }

                        if (shapeOfUpper && hideAreas != null)
                        {
                            var ep = get_VertexPoint(VertexCount - 1);
                            // Same for the end vertex and the last hide area: RevicedE is fixed, a
                            // non-degenerate area marks the end dashed, and the upper flag is
                            // dropped.
                            if (hideAreas.IsHide(ep))
                            {
                                hideAreas[hideAreas.Count - 1].RevicedE = hideAreas[hideAreas.Count - 1].E;
                                if (!hideAreas[hideAreas.Count - 1].S.IsNear(hideAreas[hideAreas.Count - 1].E))
                                {
                                    lastDashedPipe = true;
                                }
                                shapeOfUpper = false;
                            }
                        }

                        if (p.IsParallel(m))
                        {
                            var vp = p.Vertical();
                            // Parallel legs on a corner that is both first and last mean the whole
                            // pipe is one straight run from edgeS to edgeE.
                            if (i == 2 && i == VertexCount - 1)
                            {
                                //直管の場合
                                Point unit = (edgeE - edgeS).UnitVector();
                                string parNo = "S";
                                double width = size.Value1 * 0.5;
                                CreatePrimitivesFlexiblePipe(width, edgeS, edgeS.Distance(edgeE), unit,
                                  vp, true, false, drawingSurface, $"{parNo}{i}", hideAreas, ref hideAreaCount,
                                  ref flagdammysedge, ref primitives, ref prevnextcountbuff);

                            }
                            else
                            {
                                //直角
                                var unitP = -p.UnitVector();
                                // Otherwise the parallel corner becomes two straight runs meeting
                                // at the corner vertex. The first starts at corner + p unit × (ns
                                // + nx), which is the full share s, and runs along -p back to the
                                // corner; the second runs from the corner along m for ne + nx.
                                double lenP = ns + nx;
                                var ppOffset = p.UnitVector() * lenP;

                                var pp = get_VertexPoint(nBack) + ppOffset;

                                string parNo = "S";
                                double width = size.Value1 * 0.5;
                                CreatePrimitivesFlexiblePipe(width, pp, lenP, unitP,
                                    vp, shapeOfLower, false, drawingSurface, $"{parNo}{i}", hideAreas, ref hideAreaCount, ref flagdammysedge,
                                    ref primitives, ref prevnextcountbuff);
                                var unitM = m.UnitVector();
                                var mp = get_VertexPoint(nBack);
                                string parNo2 = "E";
                                double width2 = size.Value1 * 0.5;
                                CreatePrimitivesFlexiblePipe(width2, mp, ne + nx, unitM,
                                    vp, false, shapeOfUpper, drawingSurface, $"{parNo2}{i}", hideAreas, ref hideAreaCount, ref flagdammysedge, ref primitives,
                                    ref prevnextcountbuff);
                              
                            }

                        }
                        else
                        {
                            //90度以外の場合
                            var vp = Point.Cross(p, m);
                            // vp = p × m is the bend plane normal, and pp = p × vp lies in that
                            // plane perpendicular to p. Its unit vector is the reference direction
                            // vpRef for both runs and the elbow.
                            var pp = Point.Cross(p, vp);
                            var vpRefFl = pp.UnitVector();
                            var vpRef = vpRefFl;

                            // tx is half the turn, and rad = nx / tan(tx) is the bend radius whose
                            // tangent points sit nx from the corner. E.g. theta = 90 gives tx = 45
                            // and rad = nx; theta = 120 gives tx = 30 and rad ≈ 1.73 × nx.
                            double tx = (180.0 - theta) * 0.5;
                            double rad = nx / System.Math.Tan(Angle.ToRadian(tx));

                            double radMax;

                            // The radius cap comes from MaxRadius in 3D depiction of
                            // non-refrigerant pipe, and from MaxRadiusSingle otherwise.
                            if (!canSingleDepiction(drawingSurface) && !IsRefrigerantPipe())
                            {
                                radMax = vertexs[nBack].MaxRadius;
                            }
                            else
                            {
                                radMax = vertexs[nBack].MaxRadiusSingle;

                            }
                            // A radMax of zero or less disables the cap. When it applies, nx
                            // shrinks to tan(tx) × radMax and ns, ne are recomputed from the same
                            // shares; e.g. rad 51.96 capped at 40 with tx = 30 gives nx ≈ 23.09.
                            if (radMax > 0 && rad > radMax)
                            {
                                rad = radMax;
                                nx = System.Math.Tan(Angle.ToRadian(tx)) * radMax;
                                double bufS;
                                if (i == 2)
                                    bufS = p.Length();
                                else
                                    bufS = p.Length() * 0.5;
                                ns = bufS - nx;
                                double bufE;
                                if (i == VertexCount - 1)
                                    bufE = m.Length();
                                else
                                    bufE = m.Length() * 0.5;
                                ne = bufE - nx;
                            }
                            // The run before the bend starts at corner + p unit × (ns + nx) and
                            // goes along -p for ns, ending at the tangent point nx from the
                            // corner. A non-positive ns means the bend uses up the whole share, so
                            // no run is drawn.
                            if (ns > 0)
                            {
                                Point pnNorma = -p.UnitVector();

                                Point ppVector = p.UnitVector() * (ns + nx);

                                Point ppStart = get_VertexPoint(nBack) + ppVector;

                                string parNo = "S";
                                double width = size.Value1 * 0.5;
                                CreatePrimitivesFlexiblePipe(width,
                                     ppStart,
                                    ns,
                                    pnNorma,
                                     vpRef,
                                     shapeOfLower,
                                    false,
                                   drawingSurface,
                                  $"{parNo}{i}", hideAreas, ref hideAreaCount, ref flagdammysedge, ref primitives, ref prevnextcountbuff);
                                // Cleared so that the elbow call does not receive the lower flag
                                // again once this run has taken it.
                                shapeOfLower = false;
                            }

                            // The corner's normal p × m is mapped through the surface transform. A
                            // negative Z negates direction for the elbow call, and the identical
                            // test afterwards negates it again, cancelling the first flip.
                            var dd = drawingSurface.TransformMatrix;
                            var ee = Point.Cross(p, m) * dd;
                            if (ee.Z < 0)
                            {
                                //180度ひっくり返す
                                direction = direction * -1;
                            }

                            int egcount = i;
                            var unit = m.UnitVector();
                            var unitElbow = -p.UnitVector();

                            // The elbow begins at the tangent point corner + p unit × nx, with -p
                            // unit as its start direction and m unit as its outgoing direction.
                            var center1 = p.UnitVector() * nx;

                            var centerElbow = get_VertexPoint(nBack) + center1;

                            string parNo2 = "C";
                            double width2 = size.Value1 * 0.5;

                            CreatePrimitivesFlexibleElbow(width2, theta, rad, centerElbow, unitElbow, vpRef, nx, shapeOfLower, shapeOfUpper, unit,
                                drawingSurface, egcount.ToString(), hideAreas, ref hideAreaCount, ref flagdammysedge, ref primitives,
                                ref prevnextcountbuff);

                            //GetPrimitivesFlexibleElbowでは管が捻じれるので、捻じれの修正を行う
                            var cc = drawingSurface.TransformMatrix;
                            var gg = Point.Cross(p, m) * cc;
                            if (gg.Z < 0)
                            {
                                //180度ひっくり返す
                                direction = direction * -1;
                            }
                            // The run after the bend starts at the outgoing tangent point corner +
                            // m unit × nx and goes along m for ne.
                            if (ne > 0)
                            {
                                Point unitMinus = m.UnitVector();

                                Point pn1 = m.UnitVector() * nx;

                                Point pn = get_VertexPoint(nBack) + pn1;
                                string parNo = "E";
                                double width = size.Value1 * 0.5;

                                CreatePrimitivesFlexiblePipe(width, pn,
                                     ne, unitMinus,
                                    vpRef, false,
                                    shapeOfUpper, drawingSurface, $"{parNo}{i}", hideAreas, ref hideAreaCount, ref flagdammysedge, ref primitives, ref prevnextcountbuff);

                            }
                        }
                    }

                    i++;
                } while (i < VertexCount);
            }


            // Single-line output is assembled while the edited vertex list is still in place,
            // before the restore below.
            GetPrimitivesFlexibleSingleLines(drawingSurface, ref primitives);

            linesBuff = null;
            linesHiddenBuff = null;
            // Puts back fresh copies of the backed-up vertices, so the pruning and collar vertices
            // affect only this drawing pass.
            vertexs.Clear();
            foreach (FlexibleVertex vertex in _vertexs)
            {
                vertexs.Add(new FlexibleVertex(vertex));
            }

            if (!canSingleDepiction(drawingSurface))
            {
                // End marks are added only in 3D depiction, using the dashed flags set when the
                // start or end vertex fell inside a hide area.
                AddPrimitivesFlexibleMark(firstDashedPipe, lastDashedPipe, drawingSurface, ref primitives);
            }

            return primitives;
        }

        //フレキシブル管の角の作成
        private global::ValleLia.Primitives.Primitives GetPrimitivesFlexibleElbow(
          double radius,
          double angle,
          double r,
          double straight1,
          double straight2,
          Point center,
          Point normal,
          Point vector,
          [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLower,
          [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper,
          IDrawingSurface drawingSurface,
          [MarshalAs(UnmanagedType.U1)] bool Hidden)
        {
            // Builds one bend as a 3D CylinderBend plus centre line and arc, or in single
            // depiction as lines and, for ducts, a wavy Bezier. The bend starts at center heading
            // along normal, runs straight1, turns by 180 - angle about vector × normal with radius
            // r, then runs straight2. direction is flipped once per wave segment, and the segment
            // count is kept even so direction is the same on return.
            Primitives.Primitives primitives = new Primitives.Primitives();
            bool canSingleDP = canSingleDepiction(drawingSurface);

            short penWidth = 0;
            short pitch = 0;
            short enColor = 0;
            if (!canSingleDP)
            {
                // Theta is the turn, 180 - angle, because angle is the angle between the two legs
                // as passed in. Deflection holds the bend radius r, and the straight parts before
                // and after come from straight1 and straight2.
                Primitives.CylinderBend primitive = new Primitives.CylinderBend();
                primitive.HideShapeOfLower = hideShapeOfLower;
                primitive.HideShapeOfUpper = hideShapeOfUpper;
                primitive.Theta = 180.0 - angle;
                primitive.ShapeOfLower.Center = center;

                if (IsDuct())
                {
                    //ダクトの場合は、被覆分付加して半径計算
                    primitive.ShapeOfLower.Radius = radius + InsulationThickness;
                }
                else
                {
                    primitive.ShapeOfLower.Radius = radius;
                }
                primitive.ShapeOfLower.Normal = normal;
                primitive.ShapeOfLower.Vector = vector;
                primitive.Deflection = r;  //半径
                primitive.StraightOfLower = straight1;
                primitive.StraightOfUpper = straight2;
                // When Hidden, Paint 0 and the hide/show and HL_ flags are set together; the same
                // set is applied to the Bezier, arc, line and cylinder primitives.
                if (Hidden)
                {
                    primitive.Paint = 0;
                    primitive.NoneShowPart = false;
                    primitive.NoneHidePart = true;
                    primitive.HideShowPart = true;

                    primitive.HL_NoneHiddenLine = true;
                    primitive.HL_NoneHideMesh = true;
                    primitive.HL_NoneGapHideMesh = true;
                    primitive.HL_NoneCrossLineMesh = true;
                    primitive.HL_NoneHideMeshInEntity = true;
                    primitive.HL_NotHiddenInEntity = true;
                }
                primitive.HL_NoneCrossLineMeshInEntity = true;
                primitives.Add("pipe", primitive);
                // ペン線種
                penWidth = Database.PipeCenterLine.PenWidth;
                pitch = Database.PipeCenterLine.PenPattern;
                enColor = Database.PipeCenterLine.PenColor;
            }


            //折れ線化

            int Ju;

            double juLength = 0;
            double ks = 0;

            if (IsDuct() && canSingleDP)
            {
                var reverse2 = drawingSurface.TransformReverseMatrix;
                // line1Rev is the screen Z axis mapped back to model space, and normal1 = vector ×
                // normal is the bend plane normal. When they are perpendicular, the bend plane is
                // seen edge-on and the bend is drawn as one line.
                var line1Rev = Point.ZVector * reverse2;//逆

                var normal1 = Point.Cross(vector, normal);
                if (line1Rev.IsVertical(normal1))
                {
                    //一本線になるバージョン
                    double thetax = 180.0 - angle;
                    Point line2x = normal * Matrix.RotationV(normal1, thetax) * straight2;
                    Point arcx = vector * r * Matrix.RotationV(normal1, thetax);
                    // The far end is the start of the arc (center + normal × straight1), moved to
                    // the arc centre (minus vector × r), plus the rotated radius and the rotated
                    // second leg. It is flattened to screen space with Z zeroed and mapped back,
                    // and the line length is its component along that direction.
                    Point endx = center + (normal * straight1) - (vector * r) + arcx + line2x; //終点座標
                    Point singleVector = (endx - center) * drawingSurface.TransformMatrix;
                    singleVector.Z = 0.0;
                    singleVector *= drawingSurface.TransformReverseMatrix;
                    singleVector = singleVector.UnitVector();
                    Point singleLine = endx - center;
                    AddFlexibleSingleLine(center, singleLine.ComponentsOfVector(singleVector), singleVector, Hidden);
                    return primitives;
                }
                //直線出力
                if (straight1 > 0)
                {
                    AddFlexibleSingleLine(center, straight1, normal, Hidden);
                }
                // juLength is the target wave segment length and ks the wave offset, both derived
                // from TransformScale.
                GetFlexibleSingleSize(drawingSurface.TransformScale, ref juLength, ref ks);

                //円弧を折れ線ポリキーとして出力する
                var bezier = new Primitives.Bezier();
                var theta = 180.0 - angle;
                // Segment count is arc length over juLength, at least 1 and rounded up to even.
                // E.g. r = 100 and theta = 90 give 157.08 / 40 → 3 → 4 segments, and dTheta = 90 /
                // 4 / 3 = 7.5.
                Ju = (int)((r * 2.0 * System.Math.PI * (theta / 360.0)) / juLength);
                if (Ju == 0)
                {
                    Ju = 1;
                }
                if (Ju % 2 != 0)
                {
                    Ju = Ju + 1;
                }
                double dTheta = theta / Ju / 3; //ベジェ曲線の角度
                Point ctyube2 = vector * r;
                Point ctyube = normal * straight1;
                // ctyube3 is the arc centre, offset from the end of the first straight by minus
                // vector × r.
                Point ctyube3 = center + ctyube - ctyube2;
                Point line1 = center + (normal * straight1);
                                                             //ベジェに追加

                bezier.Points.Add(line1);


                if (Ju > 0)
                {
                    double buff = dTheta * 2.0;
                    for (int a = 0; a < Ju; a++)
                    {
                        // Each segment adds two control points at dTheta and 2 × dTheta into the
                        // segment, on radius r shifted by ks on the side set by direction. It then
                        // adds a point on radius r at the segment's end. Flipping direction each
                        // segment alternates the bulge side, which produces the wave.
                        double theta1 = a * dTheta * 3.0;
                        var rv1 = Matrix.RotationV(normal1, dTheta + theta1);
                        Point radh = vector * (direction * ks + r) * rv1;
                        var point1 = ctyube3 + radh;
                        bezier.Points.Add(point1);
                        var rv2 = Matrix.RotationV(normal1, buff + theta1);
                        Point radh1 = vector * (direction * ks + r) * rv2;
                        var point2 = ctyube3 + radh1;
                        bezier.Points.Add(point2);
                        var rv3 = Matrix.RotationV(normal1, (a + 1) * dTheta * 3);
                        Point radh2 = vector * r * rv3;
                        var point3 = ctyube3 + radh2;
                        bezier.Points.Add(point3);
                        
                        direction = direction * -1;
                    }
                }

                // The closing point sits at the full turn theta on radius r.
                var rv4 = Matrix.RotationV(normal1, theta);
                Point radh3 = vector * r * rv4;
                var point4 = ctyube3 + radh3;
                bezier.Points.Add(point4);
                bezier.SetPenPattern(SinglePenPattern);
                if (Hidden)
                {
                    bezier.Paint = 0;
                    bezier.NoneShowPart = false;
                    bezier.NoneHidePart = true;
                    bezier.HideShowPart = true;

                    bezier.HL_NoneHiddenLine = true;
                    bezier.HL_NoneHideMesh = true;
                    bezier.HL_NoneGapHideMesh = true;
                    bezier.HL_NoneCrossLineMesh = true;
                    bezier.HL_NoneHideMeshInEntity = true;
                    bezier.HL_NoneCrossLineMeshInEntity = true;
                    bezier.HL_NotHiddenInEntity = true;
                }

                primitives.Add("singlearc", bezier);
                //終了直線出力
                if (straight2 > 0.0)
                {
                    // The end straight starts at point4 along normal rotated by the full turn.
                    var rv5 = Matrix.RotationV(normal1, theta);
                    Point line1Rev1 = normal * rv5;
                    AddFlexibleSingleLine(point4, straight2, line1Rev1, Hidden);
                }

                return primitives;

            }
            //円弧の描画依頼を受け付ける
            if (canSingleDP)
            {
                var reverse2 = drawingSurface.TransformReverseMatrix;
                var line1Rev = Point.ZVector * reverse2;//逆

                var normal1 = Point.Cross(vector, normal);
                if (line1Rev.IsVertical(normal1))
                {
                    //一本線になるバージョン
                    double thetax = 180.0 - angle;
                    // radjustx = r × tan(thetax / 2) is the distance from each tangent point to
                    // where the two legs would meet, e.g. r = 50 and thetax = 90 give 50. Both
                    // lines extend to that sharp corner instead of showing the arc.
                    double radjustx = System.Math.Tan(Angle.ToRadian(thetax * 0.5)) * r;
                    double newbyxp = radjustx + straight1;

                    Point cube2x = normal * newbyxp;
                    Point ctyubex = center + cube2x; //中心座標

                    AddFlexibleSingleLine(center, newbyxp, normal, Hidden);
                    var rv = Matrix.RotationV(normal1, thetax);
                    Point radx = normal * rv;
                    AddFlexibleSingleLine(ctyubex, radjustx + straight2, radx, Hidden);
                    return primitives;
                }
            }

            //直線出力
            if (straight1 > 0)
            {
                Primitives.Line primitive = new Primitives.Line();
                if (!canSingleDP)
                {
                    primitive.PenWidth = penWidth;
                    primitive.PenPattern = pitch;
                    primitive.PenColor = enColor;
                }

                // The first centre line runs from center for straight1 along normal.
                primitive.Shape.S = center;

                Point radl = normal * straight1;
                Point ctyubel = center + radl;
                primitive.Shape.E = ctyubel;

                if (primitive != null)
                {
                    if (!canSingleDP)
                    {
                        primitive.HL_NotHiddenInEntity = true;
                        primitive.HL_NoneHiddenLine = true;
                    }

                    primitives.Add("centerline1", primitive);
                }
            }

            Primitives.Arc primitive2 = new Primitives.Arc();
            if (!canSingleDP)
            {
                primitive2.PenWidth = penWidth;
                primitive2.PenPattern = pitch;
                primitive2.PenColor = enColor;
                primitive2.HL_NotHiddenInEntity = true;
                primitive2.HL_NoneHiddenLine = true;
            }

            primitive2.Shape.Radius = r;

            Point d1 = vector * r;
            Point bn2 = normal * straight1;
            // The arc centre is the end of the first straight minus vector × r. Its start angle 0
            // lies along vector, and it sweeps 180 - angle about n1 = vector × normal, so it
            // starts where the first line ends.
            Point b2 = center + bn2 - d1;
            //b2　アークcenter座標



            primitive2.Shape.Center = b2;
            primitive2.Shape.StartAngle = 0.0;
            double sweepAngle = 180.0 - angle;
            Point n1 = Point.Cross(vector, normal);

            primitive2.Shape.SweepAngle = sweepAngle;

            primitive2.Shape.Normal = n1;
            primitive2.Shape.Vector = vector;
            if (Hidden)
            {
                primitive2.Paint = 0;
                primitive2.NoneShowPart = false;
                primitive2.NoneHidePart = true;
                primitive2.HideShowPart = true;

                primitive2.HL_NoneHiddenLine = true;
                primitive2.HL_NoneHideMesh = true;
                primitive2.HL_NoneGapHideMesh = true;
                primitive2.HL_NoneCrossLineMesh = true;
                primitive2.HL_NoneHideMeshInEntity = true;
                primitive2.HL_NoneCrossLineMeshInEntity = true;
                primitive2.HL_NotHiddenInEntity = true;
            }
            if (primitive2 != null)
            {
                if (!canSingleDepiction(drawingSurface))
                {
                    primitive2.HL_NoneHiddenLine = true;
                }
                primitives.Add("centerarc", primitive2);
            }

            if (straight2 > 0)
            {
                Primitives.Line primitive3 = new Primitives.Line();
                if (!canSingleDP)
                {
                    primitive3.PenWidth = penWidth;
                    primitive3.PenPattern = pitch;
                    primitive3.PenColor = enColor;
                }

                // The second line starts at the arc's end point and heads along normal rotated by
                // the sweep, for straight2.
                Point rs = primitive2.Shape.E; //アークの終点
                primitive3.Shape.S = rs;
                var rv = Matrix.RotationV(Point.Cross(vector, normal), sweepAngle);
                Point normalrv = normal * rv;
                Point line = normalrv * straight2;
                Point line3 = primitive3.Shape.S + line;
                primitive3.Shape.E = line3;

                if (primitive3 != null)
                {
                    if (!canSingleDP)
                    {
                        primitive3.HL_NoneHiddenLine = true;
                    }
                    primitives.Add("centerline2", primitive3);
                }
            }

            return primitives;
        }

        //フレキシブル管の円筒作成
        private global::ValleLia.Primitives.Primitives GetPrimitivesFlexiblePipe(
          double radius,
          Point s,
          double length,
          Point normal,
          Point vector,
          [MarshalAs(UnmanagedType.U1)] bool firstPipe,
          [MarshalAs(UnmanagedType.U1)] bool lastPipe,
          IDrawingSurface drawingSurface,
          [MarshalAs(UnmanagedType.U1)] bool hidden)
        {
            // Builds one straight run from s along normal for length. In 3D depiction it adds a
            // cylinder, skipped for near-zero length, plus a pen-styled centre line; in single
            // depiction it adds a single line instead. firstPipe and lastPipe become the
            // cylinder's lower and upper hide flags.
            Primitives.Primitives primitives = new Primitives.Primitives();
            if (!(canSingleDepiction(drawingSurface)) && !ValleLia.Math.Calc.IsNearZero(length))
            {
                Primitives.Primitive pipe = GetPipe(s, length, radius, normal, firstPipe, lastPipe, hidden);
                primitives.Add("pipe", pipe);
            }
            if (!(canSingleDepiction(drawingSurface)))
            {
                short penWidth = Database.PipeCenterLine.PenWidth;
                short pitch = Database.PipeCenterLine.PenPattern;
                short enColor = Database.PipeCenterLine.PenColor;

                Primitives.Line primitive = new Primitives.Line();
                primitive.PenPattern = pitch;
                primitive.PenWidth = penWidth;
                primitive.PenColor = enColor;
                // Each run draws its center line between its own two ends.
                if (firstPipe)
                {
                    primitive.Shape.S = s;
                }
                else
                {
                    primitive.Shape.S = s;
                }
                if (lastPipe)
                {
                    Point n = normal * length;
                    Point point = s + n;
                    primitive.Shape.E = point;
                }
                else
                {
                    primitive.Shape.E = s + normal * length;
                }
                // HL_NoneHiddenLine is set whether or not the run is hidden; the hidden block adds
                // the remaining flags.
                primitive.HL_NoneHiddenLine = true;
                if (hidden)
                {
                    primitive.Paint = 0;
                    primitive.NoneShowPart = false;
                    primitive.NoneHidePart = true;
                    primitive.HideShowPart = true;

                    primitive.HL_NoneHiddenLine = true;
                    primitive.HL_NoneHideMesh = true;
                    primitive.HL_NoneGapHideMesh = true;
                    primitive.HL_NoneCrossLineMesh = true;
                    primitive.HL_NoneHideMeshInEntity = true;
                    primitive.HL_NotHiddenInEntity = true;
                }
                primitives.Add("centerline", primitive);
            }
            else
            {
                // Single depiction emits only a line through AddFlexibleSingleLine and returns an
                // empty primitives set.
                AddFlexibleSingleLine(s, length, normal, hidden);
            }

            return primitives;
        }

        private Primitives.Primitive GetPipe(
          Point s,
          double length,
          double radius,
          Point vector,
          [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLower,
          [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper,
          [MarshalAs(UnmanagedType.U1)] bool hidden)
        {
            // The cylinder's base circle sits at s with its normal along vector and its reference
            // direction from vector.Vertical(), and it is extruded by length. Cross-line mesh
            // inside the entity is turned off whether or not it is hidden.
            Primitives.Cylinder cylinder = new Primitives.Cylinder();
            cylinder.ShapeOfLower.Radius = radius;
            cylinder.ShapeOfLower.Center = s;
            cylinder.ShapeOfLower.Normal = vector;
            Point point = vector.Vertical();
            cylinder.ShapeOfLower.Vector = point;
            cylinder.Depth = length;
            cylinder.HideShapeOfLower = hideShapeOfLower;
            cylinder.HideShapeOfUpper = hideShapeOfUpper;
            if (hidden)
            {
                cylinder.Paint = 0;
                cylinder.NoneShowPart = false;
                cylinder.NoneHidePart = true;
                cylinder.HideShowPart = true;

                cylinder.HL_NoneHiddenLine = true;
                cylinder.HL_NoneHideMesh = true;
                cylinder.HL_NoneGapHideMesh = true;
                cylinder.HL_NoneCrossLineMesh = true;
                cylinder.HL_NoneHideMeshInEntity = true;
                cylinder.HL_NotHiddenInEntity = true;
            }
            cylinder.HL_NoneCrossLineMeshInEntity = true;
            GC.KeepAlive(this);
            return cylinder;
        }

        #endregion
    }
}
