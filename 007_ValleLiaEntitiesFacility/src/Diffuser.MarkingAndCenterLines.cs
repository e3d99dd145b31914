/*
 * Keeps a diffuser's linked 渡り duct item in step with its size properties, and builds its plan
 * marks, centre lines and connect-handle points from the alignment frame in PartsAlignmentInfo.
 * The marks depend on the string in 給排の区別: a rectangle mark, and the cube's upper face, gets
 * crossing or single diagonals, a rotated outside-air mark, offset smoke lines or a filled
 * triangle, and a circle face gets the same in round form. Centre lines take their protrusion, pen
 * colour, width and pattern from DrawingSettings, with built-in defaults. The box lookup walks
 * container nodes outward from this diffuser until it meets a junction box node, and also reports
 * the first neck entity passed on the way.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using System;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// ディフューザーのクラス
    /// </summary>
    public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
    {
        #region メソッド

        /// <summary>
        /// 渡りダクトエンティティを更新する
        /// </summary>
        private void SetChainedItem()
        {
            Container parent;
            ChainedItem chainedItem;
            double value2;

            // Only chained item 1 is synced; when it is missing or IsExtend reports true, nothing
            // is written and UpdateChainedItem is never called.
            chainedItem = this.get_ChainedItem(1);
            if (chainedItem == null || chainedItem.IsExtend())
            {
                GC.KeepAlive(this);
                return;
            }
            // Only one kind branch runs; a diffuser that matches none still reaches
            // UpdateChainedItem with its values unchanged.
            if (IsLinear2())
            {
                // ライン形
                if (chainedItem.Size != null)
                {
                    chainedItem.Size.Value1 = StringConvert.ToDouble(GetPropertyValue("長さ"));
                    chainedItem.Size.Value2 = StringConvert.ToDouble(GetPropertyValue("幅"));

                    GetPropertyValue("種別");
                }
                // Runs even when Size is null and stores the outlet height negated; for example,
                // 制気口の高さ 200 gives Length -200.
                chainedItem.Length = -StringConvert.ToDouble(GetPropertyValue("制気口の高さ"));
            }
            else if (IsRegister2() || IsSmoke2())
            {
                // レジスター
                if (chainedItem.Size != null)
                {
                    chainedItem.Size.Value1 = StringConvert.ToDouble(GetPropertyValue("横サイズ"));
                    chainedItem.Size.Value2 = StringConvert.ToDouble(GetPropertyValue("縦サイズ"));
                }
            }
            else if (IsGallery2())
            {
                // ギャラリー形
                if (chainedItem.Size != null)
                {
                    // The old height is saved before it is overwritten, so that a height change
                    // can be told apart from a width-only change further down.
                    value2 = chainedItem.Size.Value2;
                    chainedItem.Size.Value1 = StringConvert.ToDouble(GetPropertyValue("幅"));
                    chainedItem.Size.Value2 = StringConvert.ToDouble(GetPropertyValue("高さ"));

                    // The item point is moved off BasePoint along Normal by half the new height;
                    // for example, 高さ 300 places it 150 along Normal.
                    var half = this.Normal * chainedItem.Size.Value2 * 0.5;
                    var p = this.BasePoint + half;

                    chainedItem.Point = p;
                    // The container is told only when the height changed; a width-only change
                    // updates the item but does not call ChangeDiffuserSizeContainer.
                    if (value2 != chainedItem.Size.Value2)
                    {
                        // A ContainerID that does not resolve to a Container is skipped without
                        // error.
                        parent = FindEntity(this.ContainerID) as Container;
                        if (parent != null)
                        {
                            parent.ChangeDiffuserSizeContainer(this, chainedItem);
                        }
                    }
                }
            }
            this.UpdateChainedItem(chainedItem);
        }

        /// <summary>
        /// 渡りダクトエンティティのvectorの方向に部品のベクトルからSingleLengthの大きさで汎用エンティティを更新する
        /// </summary>
        /// <param name="item">渡りダクトエンティティ</param>
        private void SetChainedItemLength(ChainedItem item)
        {
            // The stored SingleLength is passed back in and replaced by what GetPaperSingleLength
            // returns for the item's own Vector.
            item.SingleLength = GetPaperSingleLength(item.Vector, item.SingleLength);
        }

        /// <summary>
        /// 矩形マーキングの描画を設定する
        /// </summary>
        /// <param name="rect">対象形状</param>
        /// <param name="prims">図形集</param>
        /// <param name="drawingSurface">ビュー</param>
        private void SetMarking(Math.Rectangle rect, Primitives.Primitives prims, IDrawingSurface drawingSurface)
        {
            // マーキングを設定する
            PointArray sp = rect.GetEdgePointArray();
            string gender;

            // The mark is chosen by exact string match on 給排の区別; any other value, including empty,
            // adds no primitive.
            gender = GetPropertyValue("給排の区別");
            // An intake gets one diagonal from corner 0 to corner 2; a supply outlet below gets
            // both diagonals as an X under two separate keys.
            if (gender == "吸込口")
            {
                var line = new Primitives.Line();
                line.Shape.S = sp[0];
                line.Shape.E = sp[2];
                prims.Add("MarkLine", line);
            }
            else if (gender == "吹出口")
            {
                var line1 = new Primitives.Line();
                line1.Shape.S = sp[0];
                line1.Shape.E = sp[2];
                prims.Add("MarkLine1", line1);

                var line2 = new Primitives.Line();
                line2.Shape.S = sp[1];
                line2.Shape.E = sp[3];
                prims.Add("MarkLine2", line2);
            }
            else if (gender == "吹出口(外気)")
            {
                Point vector;
                Point yVector;
                Matrix matrix;
                Point c;
                Matrix mat;
                Point xVec;
                Point wDir;
                Point hDir;
                double angle;
                double w = rect.Width;
                double h = rect.Height;
                // Width and height directions start from the alignment frame (-Vector, YVector)
                // and are then re-picked from the angle the part makes with the screen X axis.
                var align = this.PartsAlignmentInfo;
                yVector = align.YVector;
                align = this.PartsAlignmentInfo;
                vector = align.Vector;
                wDir = -vector;
                hDir = yVector;
                // The screen X axis is mapped back into model space so that it can be compared
                // with -Vector; Angle.Revise normalises the result before the range tests.
                matrix = drawingSurface.TransformReverseMatrix;
                xVec = Point.XVector * matrix;
                c = -vector;
                angle = Angle.Revise(Point.Angle(xVec, c));
                // Between 45 and 135 degrees the sides are swapped, and the sign of wDir is chosen
                // from its screen Y after the forward transform. Angles at or below 45 or above
                // 315 keep the defaults.
                if (angle > 45 && angle <= 135)
                {
                    mat = drawingSurface.TransformMatrix;
                    xVec = wDir * mat;
                    if (xVec.Y < 0)
                    {
                        wDir = -yVector;
                        hDir = -vector;
                    }
                    else
                    {
                        wDir = yVector;
                        hDir = vector;
                    }
                    w = rect.Height;
                    h = rect.Width;
                }
                else if (angle > 135 && angle <= 225)
                {
                    // Between 135 and 225 degrees both directions are flipped, so the mark turns
                    // 180 degrees and keeps its sizes.
                    wDir *= -1;
                    hDir *= -1;
                }
                else if (angle > 225 && angle <= 315)
                {
                    wDir = -yVector;
                    hDir = -vector;
                    w = rect.Height;
                    h = rect.Width;
                }

                var line1 = new Primitives.Line();
                // line1 runs corner to corner across wDir/hDir, and line2 runs from the centre to
                // one corner. For example, with w 400, h 200, centre at the origin, wDir (1,0) and
                // hDir (0,1), line1 goes from (-200,100) to (200,-100) and line2 from (0,0) to
                // (200,100).
                var p1 = rect.Center - wDir * w * 0.5 + hDir * h * 0.5;
                line1.Shape.S = p1;
                var p2 = rect.Center + wDir * w * 0.5 - hDir * h * 0.5;
                line1.Shape.E = p2;
                prims.Add("MarkLine1", line1);

                var line2 = new Primitives.Line();
                line2.Shape.S = rect.Center;
                var p3 = rect.Center + wDir * w * 0.5 + hDir * h * 0.5;
                line2.Shape.E = p3;
                prims.Add("MarkLine2", line2);
            }
            else if (gender == "排煙口(二重線)")
            {
                double w;
                double h;
                double diff2DRange;
                double ySin2, xSin2, ySin, xSin;
                Primitives.Line line1;
                Primitives.Line line2;
                PointArray ps;

                // The stroke width is half a unit divided by the view scale; when either side is
                // shorter than three strokes it is halved again. For example, scale 0.5 gives a
                // stroke of 1 and a threshold of 3.
                double scale = drawingSurface.TransformScale;
                var strokeWidth = 0.5 / scale;

                w = rect.Width;
                h = rect.Height;
                diff2DRange = strokeWidth * 3;
                if (w < diff2DRange || h < diff2DRange)
                {
                    strokeWidth = strokeWidth * 0.5;
                }

                // ySin is sqrt((w/h·s)² + s²) and xSin is sqrt((h/w·s)² + s²). For example, w 400,
                // h 200 and s 1 give ySin ≈ 2.236 and xSin ≈ 1.118.
                ySin2 = w / h * strokeWidth;
                xSin2 = strokeWidth * strokeWidth;
                ySin = System.Math.Sqrt(ySin2 * ySin2 + xSin2);

                xSin = h / w * strokeWidth;
                xSin = System.Math.Sqrt(xSin * xSin + xSin2);

                ps = rect.GetEdgePointArray();

                line1 = new Primitives.Line();
                // line1 runs from corner 2 pushed +ySin along Vector to corner 0 pushed -xSin
                // along YVector. line2 mirrors it through the centre, so the two lines run
                // parallel to the 0-2 diagonal, one on each side of it.
                var p11 = rect.Vector * ySin;
                var p12 = (ps[2] + p11);
                line1.Shape.S = p12;
                var p13 = rect.YVector * xSin;
                var p14 = (ps[0] - p13);
                line1.Shape.E = p14;
                prims.Add("MarkLine1", line1);

                line2 = new Primitives.Line();
                var p21 = rect.Vector * ySin;
                var p22 = (ps[0] - p21);
                line2.Shape.S = p22;
                var p23 = rect.YVector * xSin;
                var p24 = (ps[2] + p23);
                line2.Shape.E = p24;
                prims.Add("MarkLine2", line2);
            }
            else if (gender == "排煙口(塗潰し)")
            {
                // Corners 0, 2 and 3 form a filled triangle; IsSplines gets one false per point,
                // so every edge is straight.
                var area = new PaintArea();
                var p0 = sp[0];
                area.Points.Add(p0);
                area.IsSplines.Add(false);
                var p2 = sp[2];
                area.Points.Add(p2);
                area.IsSplines.Add(false);
                var p3 = sp[3];
                area.Points.Add(p3);
                area.IsSplines.Add(false);

                area.Paint = PaintFlags.PaintArea;

                prims.Add("MarkArea", area);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 円柱マーキングの描画を設定する
        /// </summary>
        /// <param name="cylinder">対象形状</param>
        /// <param name="prims">図形集</param>
        /// <param name="drawingSurface">ビュー</param>
        private void SetMarking(Cylinder cylinder, Primitives.Primitives prims, IDrawingSurface drawingSurface)
        {
            // マーキングを設定する
            PointArray sp = new PointArray();
            // Four rim points are placed at 45 degrees between the face Vector and YVector, in the
            // order +veX, +veY, -veX, -veY, so sp[0]–sp[2] and sp[1]–sp[3] are crossing diameters;
            // diameter holds the face Radius.
            Math.Point zVec, veX, veY;
            var face = cylinder.ShapeOfUpper;
            double diameter = face.Radius;

            zVec = face.YVector;
            veX = (face.Vector + zVec).UnitVector() * diameter;
            veY = (-face.Vector + zVec).UnitVector() * diameter;
            sp.Add(face.Center + veX);
            sp.Add(face.Center + veY);
            sp.Add(face.Center - veX);
            sp.Add(face.Center - veY);
            string gender;

            gender = GetPropertyValue("給排の区別");
            // The round intake and supply marks use the same diagonals as the rectangle version,
            // drawn across these rotated diameters.
            if (gender == "吸込口")
            {
                var line = new Primitives.Line();
                line.Shape.S = sp[0];
                line.Shape.E = sp[2];
                prims.Add("MarkLine", line);
            }
            else if (gender == "吹出口")
            {
                var line1 = new Primitives.Line();
                line1.Shape.S = sp[0];
                line1.Shape.E = sp[2];
                prims.Add("MarkLine1", line1);

                var line2 = new Primitives.Line();
                line2.Shape.S = sp[1];
                line2.Shape.E = sp[3];
                prims.Add("MarkLine2", line2);
            }
            else if (gender == "吹出口(外気)")
            {
                Point vector;
                Point yVector;
                Matrix matrix;
                Point p, c;
                Matrix mat;
                Point xVec;
                Point wDir;
                Point hDir;
                double angle;
                double d = cylinder.ShapeOfUpper.Radius;
                var align = this.PartsAlignmentInfo;
                yVector = align.YVector;
                align = this.PartsAlignmentInfo;
                vector = align.Vector;
                wDir = -vector;
                hDir = yVector;
                matrix = drawingSurface.TransformReverseMatrix;
                xVec = Point.XVector * matrix;
                c = -vector;
                angle = Angle.Revise(Point.Angle(xVec, c));
                // The angle ranges match the rectangle version, but there is no width and height
                // swap here because a circle has one size.
                if (angle > 45 && angle <= 135)
                {
                    mat = drawingSurface.TransformMatrix;
                    xVec = wDir * mat;
                    if (xVec.Y < 0)
                    {
                        wDir = -yVector;
                        hDir = -vector;
                    }
                    else
                    {
                        wDir = yVector;
                        hDir = vector;
                    }
                }
                else if (angle > 135 && angle <= 225)
                {
                    wDir *= -1;
                    hDir *= -1;
                }
                else if (angle > 225 && angle <= 315)
                {
                    wDir = -yVector;
                    hDir = -vector;
                }

                var line1 = new Primitives.Line();
                // line1 is a full diameter along wDir−hDir and line2 a radius along wDir+hDir. For
                // example, with wDir (1,0), hDir (0,1) and radius 100, line1 runs from
                // (-70.7,70.7) to (70.7,-70.7) and line2 ends at (70.7,70.7).
                var p1 = (wDir - hDir).UnitVector() * d;
                var p01 = face.Center - p1;
                line1.Shape.S = p01;
                var p3 = (wDir - hDir).UnitVector() * d;
                var p03 = face.Center + p3;
                line1.Shape.E = p03;
                prims.Add("MarkLine1", line1);

                var line2 = new Primitives.Line();
                line2.Shape.S = face.Center;
                var p5 = (wDir + hDir).UnitVector() * d;
                var p05 = face.Center + p5;
                line2.Shape.E = p05;
                prims.Add("MarkLine2", line2);
            }
            else if (gender == "排煙口(二重線)")
            {
                double cos;
                Math.Point s, e, p1, p2;
                Primitives.Line line1;
                Primitives.Line line2;

                double scale = drawingSurface.TransformScale;
                var strokeWidth = 0.5 / scale;

                // The half-angle a satisfies radius·sin(a) = 0.5/scale, so each chord lies
                // 0.5/scale from the 45-degree diameter. For example, scale 1 and radius 100 give
                // a ≈ 0.29 degrees. The ratio must stay within 1 for Math.Asin to give a number.
                cos = Angle.ToDegree(System.Math.Asin(0.25 / scale / face.Radius *2));

                var sCos = cos * -1;
                // The chords 45+a → 225−a and 45−a → 225+a are both parallel to the 45-degree
                // diameter and lie on opposite sides of it.
                p1 = face.GetPointInCircumference(cos + 45);
                p2 = face.GetPointInCircumference(sCos + 45);
                e = face.GetPointInCircumference(sCos + 180 + 45);
                s = face.GetPointInCircumference(cos + 180 + 45);

                line1 = new Primitives.Line();
                line1.Shape.S = (p1);
                line1.Shape.E = (e);
                prims.Add("MarkLine1", line1);

                line2 = new Primitives.Line();
                line2.Shape.S = (p2);
                line2.Shape.E = (s);
                prims.Add("MarkLine2", line2);
            }
            else if (gender == "排煙口(塗潰し)")
            {
                // The smoke fill is a painted half-disc: a 180-degree sweep from the direction
                // toward sp[2], with a depth of 0.1 and its side face hidden.
                var half = new CylinderHalf();
                half.ShapeOfLower.Center = face.Center;
                half.ShapeOfLower.Normal = face.Normal;

                Point small = (sp[2] - face.Center);
                Point vec = small.UnitVector();
                half.ShapeOfLower.Vector = vec;

                half.ShapeOfLower.Radius = face.Radius;
                half.ShapeOfLower.StartAngle = 0;
                half.ShapeOfLower.SweepAngle = 180;
                half.Depth = 0.1;

                half.Paint = PaintFlags.PaintArea;
                half.HideShapeOfSide = true;

                prims.Add("MarkCylinderHalf", half);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 直方体マーキングの描画を設定する
        /// </summary>
        /// <param name="cube">対象形状</param>
        /// <param name="prims">図形集</param>
        /// <param name="drawingSurface">ビュー</param>
        private void SetMarking(Cube cube, Primitives.Primitives prims, IDrawingSurface drawingSurface)
        {
            // A cube is marked only through its upper rectangle, so it gets exactly the rectangle
            // marks.
            var rect = cube.ShapeOfUpper;
            SetMarking(rect, prims, drawingSurface);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 接続しているかのフラグを取得する
        /// </summary>
        private bool[] GetBoxConnectFlag()
        {
            // Each kind returns six flags whose order is set by the caller. Most kinds clear only
            // index 1, linear clears indices 0, 1, 3 and 5, and any other kind gets null. The
            // tests used here are the forms without the 2 suffix.
            if (IsAnemo() || IsPan())
            {
                return new bool[]
                {
                    true,
                    false,
                    true,
                    true,
                    true,
                    true
                };
            }
            else if (IsRegister() || IsSmoke())
            {
                return new bool[]
                {
                    true,
                    false,
                    true,
                    true,
                    true,
                    true
                };
            }
            else if (IsLinear())
            {
                return new bool[]
                {
                    false,
                    false,
                    true,
                    false,
                    true,
                    false
                };
            }
            else if (IsGallery())
            {
                return new bool[]
                {
                    true,
                    false,
                    true,
                    true,
                    true,
                    true
                };
            }
            else if (IsHood())
            {
                return new bool[]
                {
                    true,
                    false,
                    true,
                    true,
                    true,
                    true
                };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 見えているか
        /// </summary>
        /// <param name="drawingSurface">ビュー</param>
        private bool IsBoxOrDuctVisible(IDrawingSurface drawingSurface)
        {
            Duct duct;

            // The result is true only when the next neck is drawn and outside the hide areas, and
            // is also either a Chamber that IsDisplayChamber accepts or a Duct that cannot be
            // drawn single-line. A neck of any other type gives false.
            var neck = this.GetNeckNext();
            if (neck == null)
            {
                return false;
            }
            if (!neck.IsDraw(drawingSurface))
            {
                GC.KeepAlive(this);
                return false;
            }
            else
            {
                if (!neck.ContainsHideAreas(drawingSurface))
                {
                    var chamber = neck as Chamber;
                    if (chamber != null)
                    {
                        if (chamber.IsDisplayChamber(drawingSurface))
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                        return false;
                    }

                    duct = neck as Duct;
                    if (duct != null)
                    {
                        if (!duct.canSingleDepiction(drawingSurface))
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                    return false;
                }
                GC.KeepAlive(this);
                return false;
            }
        }

        /// <summary>
        /// センターラインを生成
        /// </summary>
        private Primitives.Line GetCenterLine(Math.Point s, Math.Point e)
        {
            Point div;
            double cLineslope;
            int pw;
            int ph;
            int sp;
            var shortenSettingKey = "StaticSettings.Facility.DiffuserCenterLineProtrusion";
            // The line is lengthened at both ends by the protrusion setting, 150 by default, along
            // s→e. For example, s (0,0) and e (400,0) become (-150,0) to (550,0).
            cLineslope = base.DrawingSettings.GetDouble(shortenSettingKey, 150);

            var line = new Primitives.Line();
            var extent = e - s;
            div = extent.UnitVector() * cLineslope;

            var p1 = s - div;
            line.Shape.S = p1;

            var p2 = e + div;
            line.Shape.E = p2;

            var p3 = "StaticSettings.Facility.DiffuserCenterLinePenColor";
            // Pen colour, width and pattern come from settings read with GetInt16, with defaults
            // 8, 1 and 5.
            pw = base.DrawingSettings.GetInt16(p3, 8);
            line.PenColor = (short)pw;
            var p4 = "StaticSettings.Facility.DiffuserCenterLinePenWidth";
            ph = base.DrawingSettings.GetInt16(p4, 1);
            line.PenWidth = (short)ph;
            var p5 = "StaticSettings.Facility.DiffuserCenterLinePenPattern";
            sp = base.DrawingSettings.GetInt16(p5, 5);
            line.PenPattern = (short)sp;

            // These flags keep the centre line from being hidden by the entity or by gap-hide
            // meshes, and keep it out of search.
            line.HL_NotHiddenInEntity = true;
            line.HL_NoneGapHideMesh = true;
            line.NotSearch = true;
            GC.KeepAlive(this);
            return line;
        }

        /// <summary>
        /// Each axis line spans its full size around the alignment point, shifted by its offset,
        /// and a zero size skips that line. For example, w 400 with offsetX 50 runs from -150 to
        /// +250 along Vector before GetCenterLine adds its protrusion.
        /// </summary>
        private void CreateCenterLines(double w, double h, Primitives.Primitives prims, double offsetX, double offsetY)
        {
            if (w != 0)
            {
                var wh = w * 0.5;
                Point wPS = base.PartsAlignmentInfo.Vector * (wh + offsetX);
                Point wPE = base.PartsAlignmentInfo.Vector * (wh - offsetX);
                var s = base.PartsAlignmentInfo.Point - wPE;
                var e = base.PartsAlignmentInfo.Point + wPS;
                var line = GetCenterLine(s, e);
                prims.Add("CenterLineH", line);
            }

            if (h != 0)
            {
                var hh = h * 0.5;
                var hVec = base.PartsAlignmentInfo.YVector;
                Point wPS = hVec * (hh + offsetY);
                Point wPE = (base.PartsAlignmentInfo.YVector * (hh - offsetY));
                Point hs = base.PartsAlignmentInfo.Point + wPS;
                Point he = base.PartsAlignmentInfo.Point - wPE;

                // The vertical line starts at the lower end (he) and ends at the upper end (hs).
                Primitives.Line vLine = GetCenterLine(he, hs);
                prims.Add("CenterLineV", vLine);
            }

            GC.KeepAlive(this);

        }

        private void CreateCenterLines(double w, double h, Primitives.Primitives prims)
        {
            // Plain centred lines are the offset version with both offsets at zero.
            CreateCenterLines(w, h, prims, 0, 0);
        }

        /// <summary>
        /// Half lines start at the alignment point and run a full w along Vector and a full h along
        /// YVector, so they cover one side only before the protrusion is added at each end.
        /// </summary>
        private void CreateHalfCenterLines(double w, double h, Primitives.Primitives prims)
        {
            if (w != 0)
            {
                Point wPE = base.PartsAlignmentInfo.Vector * w;
                Point ws = base.PartsAlignmentInfo.Point + wPE;
                var line = GetCenterLine(base.PartsAlignmentInfo.Point, ws);
                prims.Add("CenterLineH", line);
            }

            if (h != 0)
            {
                Point hPE = (base.PartsAlignmentInfo.YVector * h);
                Point hs = base.PartsAlignmentInfo.Point + hPE;
                Primitives.Line vLine = GetCenterLine(base.PartsAlignmentInfo.Point, hs);
                prims.Add("CenterLineV", vLine);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ビューと部品が平面かを返す
        /// </summary>
        /// <param name="drawingSurface">ビュー</param>
        private bool IsPlaneView(IDrawingSurface drawingSurface)
        {
            bool res;
            // With a null surface, the untransformed normal is tested. The result is true only
            // when the view-space normal points along +Z; a normal parallel but reversed gives
            // false.
            var alignNormal = base.PartsAlignmentInfo.Normal;
            if (drawingSurface != null)
            {
                alignNormal *= drawingSurface.TransformMatrix;
            }

            bool isInversion = false;
            res = alignNormal.IsParallel(Point.ZVector, ref isInversion) && !isInversion;

            GC.KeepAlive(this);
            return res;
        }

        private bool IsCenterLineDiaplay(IDrawingSurface drawingSurface)
        {
            // Centre lines are never shown in isometric, axonometric or perspective views.
            if (drawingSurface.Type == DrawingSurfaceType.Isometric ||
                drawingSurface.Type == DrawingSurfaceType.Axonometric ||
                drawingSurface.Type == DrawingSurfaceType.Perspective)
            {
                GC.KeepAlive(this);
                return false;
            }
            Point normal;
            Point baseZ;
            bool result;

            normal = this.PartsAlignmentInfo.Normal;
            if (drawingSurface != null)
            {
                normal *= drawingSurface.TransformMatrix;
            }
            baseZ = Point.ZVector;
            // Unlike the plane-view test, no inversion flag is checked here, so a normal facing
            // either way along Z passes.
            result = normal.IsParallel(baseZ);
            GC.KeepAlive(this);
            return result;
        }

        private PointArray GetConnectHandlePoints(double width, double height)
        {
            int i;
            var pa = new PointArray();
            Point mp;
            Math.Line edge;
            Math.Rectangle rect = new Math.Rectangle();
            rect.Center = base.PartsAlignmentInfo.Point;
            rect.Normal = base.PartsAlignmentInfo.Normal;
            rect.Vector = base.PartsAlignmentInfo.Vector;
            rect.Height = height;
            rect.Width = width;

            // One handle per edge: the midpoint of each of the rectangle's four edges, in
            // get_EdgeLine order, with the rectangle built from the alignment frame.
            for (i = 0; i < 4; i++)
            {
                edge = rect.get_EdgeLine(i);
                mp = edge.Middle;
                pa.Add(mp);
            }
            GC.KeepAlive(this);
            return pa;
        }

        private PointArray GetConnectHandlePoints(bool single)
        {
            // Sizes come from different properties per kind. When single is set and SingleScale is
            // non-zero, they are scaled; for example, SingleScale 0.5 turns a width of 600 into
            // 300.
            if (IsAnemo2() || IsPan2())
            {
                var type = GetPropertyValue("種別");
                var width = StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)"));
                var height = StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)"));
                var diameter = StringConvert.ToDouble(GetPropertyValue("FD(外枠の直径)"));

                if (single && SingleScale != 0)
                {
                    width = SingleScale * width;
                    height = SingleScale * height;
                    diameter = SingleScale * diameter;
                }

                // A round type uses the outer diameter for both sides, so the handles sit on a
                // square around the circle. Any 種別 other than 角型 or 丸型 falls through to null.
                if (type == "角型")
                {
                    GC.KeepAlive(this);
                    return GetConnectHandlePoints(width, height);
                }
                else if (type == "丸型")
                {
                    GC.KeepAlive(this);
                    return GetConnectHandlePoints(diameter, diameter);
                }
            }
            else if (IsRegister2() || IsSmoke2())
            {
                var width = StringConvert.ToDouble(GetPropertyValue("横サイズ"));
                var height = StringConvert.ToDouble(GetPropertyValue("縦サイズ"));

                if (single && SingleScale != 0)
                {
                    width = SingleScale * width;
                    height = SingleScale * height;
                }

                return GetConnectHandlePoints(width, height);
            }
            else if (IsLinear2())
            {
                var width = StringConvert.ToDouble(GetPropertyValue("長さ"));
                var height = StringConvert.ToDouble(GetPropertyValue("幅"));

                if (single && SingleScale != 0)
                {
                    width = SingleScale * width;
                    height = SingleScale * height;
                }

                // Linear outlets use the three-points-per-edge layout instead of edge midpoints.
                return GetConnectHandlePointsLinear(width, height);
            }
            return null;
        }

        private PointArray GetConnectHandlePointsLinear(double width, double height)
        {
            int i;
            var pa = new PointArray();
            Point mp;
            Point mp1;
            Point mp2;
            Math.Line edge;
            Math.Rectangle rect = new Math.Rectangle();
            rect.Center = base.PartsAlignmentInfo.Point;
            rect.Normal = base.PartsAlignmentInfo.Normal;
            rect.Vector = base.PartsAlignmentInfo.Vector;
            rect.Height = height;
            rect.Width = width;

            // Only edges 0 and 2 are used (step 2), each giving points at 1/3, 1/2 and 2/3 of its
            // length, six points in all. For example, a 900 edge gives points 300, 450 and 600
            // from its start.
            for (i = 0; i < 4; i += 2)
            {
                edge = rect.get_EdgeLine(i);
                mp1 = edge.Lerp(1.0 / 3);
                pa.Add(mp1);

                edge = rect.get_EdgeLine(i);
                mp = edge.Middle;
                pa.Add(mp);

                edge = rect.get_EdgeLine(i);
                mp2 = edge.Lerp(1.0 / 3 * 2);
                pa.Add(mp2);
            }
            GC.KeepAlive(this);
            return pa;
        }

        private bool IsHideCenterLine(uint viewID)
        {
            // With no per-view map, or no entry for this view ID, the centre line counts as shown.
            if (hideCenterLineViews == null)
            {
                return false;
            }
            bool result = false;
            if (hideCenterLineViews.TryGetValue(viewID, out result))
            {
                GC.KeepAlive(this);
                return result;
            }
            return false;
        }

        private Purpose GetGallery2Purpose()
        {
            // A purpose already set on the diffuser is returned as is; the name-based lookup below
            // runs only when there is none.
            Purpose pur = GetPurpose();
            if (pur != null)
            {
                return pur;
            }

            string[] pTypesStr =
            {
                "給気",
                "外気",
                "排気"
            };
            string pType = "未設定のダクト";

            // BOXItemはDiffuserItemNameがギャラリー形になりようが無いが考慮しておく
            for (int i = 0; i < pTypesStr.Length; i++)
            {
                var type = pTypesStr[i];
                if (PartsItemName.Contains(type))
                {
                    pType = type;
                }
            }
            var ents = FindEntities(typeof(Purpose));
            if (ents != null && ents.Count > 0)
            {
                // The scan stops at the first Purpose whose PurposeType matches. If none matches,
                // pur is left as the last one enumerated; if there are no Purpose entities, null
                // is returned.
                foreach (Purpose p in ents)
                {
                    pur = p;
                    if (pur.PurposeType == pType)
                    {
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
            return pur;
        }

        /// <summary>
        /// 接続しているダクトの代表ダクトのIDを返す
        /// </summary>
        public uint GetConnectedDiffuserRepresentativeID()
        {
            uint dID = 0;

            // ディフューザーの場合、接続先は Box と想定している
            Chamber connectBx = GetConnectedBox();

            if (connectBx != null)
            {
                // The ID comes from the connected box; when no box is found the result is 0.
                dID = connectBx.GetConnectedDiffuserRepresentativeID();
                GC.KeepAlive(this);
                return dID;
            }

            GC.KeepAlive(this);
            return 0;
        }

        /// <summary>
        /// 渡しダクトで接続されるダクトに接続されるBOXを取得します。
        /// </summary>
        /// <param name="neck">接続される側のダクト</param>
        public Chamber GetConnectedBox(ref FacilityEntity neck)
        {
            ChainedItem chainedItem;
            chainedItem = this.get_ChainedItem(1);
            // The search runs only when chained item 1 exists and is not ConnectEnd; otherwise the
            // result is null and neck is left untouched.
            if (chainedItem != null && !this.get_ChainedItem(1).ConnectEnd)
            {
                // ディフューザーもパレット端点も接続がない場合 ⇒ 検索しない
                if (this.ContainerID == 0)
                {
                    return null;
                }
                // Only anemo, pan, register, linear and smoke kinds (the forms with the 2 suffix)
                // are searched; gallery and hood diffusers get null here.
                if (!this.IsAnemo2() && !this.IsPan2() && !this.IsRegister2() && !this.IsLinear2() && !this.IsSmoke2())
                {
                    return null;
                }

                ContainerNode connectedDiffuserChainedItemContainerNode;  // チェーンのコンテナノード
                ContainerNode connectedDuctRepresentativeContainerNode;	  // ディテーフュザーに接続する代表ダクトのコンテナノード
                ContainerNode priorConnectedNode;
                ContainerNode priorNeckContainerNode;
                FacilityEntity priorNeck = null;

                // ディフューザーのコンテナノードを探索
                connectedDiffuserChainedItemContainerNode = this.GetContainerNode();
                if (connectedDiffuserChainedItemContainerNode == null)
                {
                    return null;
                }

                // ディフューザーが渡しダクトで接続するダクトを探索
                connectedDuctRepresentativeContainerNode = null;
                // The first neighbour is the parent node, or else branch 0 when there is no
                // parent.
                if (connectedDiffuserChainedItemContainerNode.Parent != null)
                {
                    connectedDuctRepresentativeContainerNode = connectedDiffuserChainedItemContainerNode.Parent;
                }
                else if (connectedDiffuserChainedItemContainerNode.get_Branch(0) != null)
                {
                    connectedDuctRepresentativeContainerNode = connectedDiffuserChainedItemContainerNode.get_Branch(0);
                }

                // 接続対象のネック
                priorNeckContainerNode = connectedDuctRepresentativeContainerNode;

                if (connectedDuctRepresentativeContainerNode != null)
                {
                    // フラグダクトのRP
                    connectedDuctRepresentativeContainerNode = connectedDuctRepresentativeContainerNode.GetNodeToBranchingNodeOfOtherNodeSide(connectedDiffuserChainedItemContainerNode);
                }

                // 渡りダクトで接続するダクト または、BOXを探索
                ContainerNode downStreamBoxContainerNode = null;
                priorConnectedNode = priorNeckContainerNode;
                // The walk moves one node at a time away from the node it came from, using two
                // trailing references. It stops at a wedge node, at a junction that is a box node,
                // or when no next node exists.
                if (connectedDuctRepresentativeContainerNode != null)
                {
                    while (true)
                    {
                        if (connectedDuctRepresentativeContainerNode.IsWedgeNode())
                        {
                            break;
                        }
                        // ネックがダクトか調べる
                        if (neck == null)
                        {
                            priorNeck = this.FindEntity(priorNeckContainerNode.ID) as FacilityEntity;
                            if (priorNeck != null && priorNeck.IsNeck())
                            {
                                neck = priorNeck;
                            }
                        }

                        if (connectedDuctRepresentativeContainerNode.Movement.IsJunction() == true)
                        {
                            if (connectedDuctRepresentativeContainerNode.IsBoxNode())
                            {
                                // BOX
                                downStreamBoxContainerNode = connectedDuctRepresentativeContainerNode;
                                break;
                            }
                        }

                        priorNeckContainerNode = connectedDuctRepresentativeContainerNode;
                        // つぎのノードを探索
                        connectedDuctRepresentativeContainerNode = connectedDuctRepresentativeContainerNode.GetNodeToBranchingNodeOfOtherNodeSide(priorConnectedNode);
                        priorConnectedNode = priorNeckContainerNode;
                        if (connectedDuctRepresentativeContainerNode == null)
                        {
                            break;
                        }
                    }
                }

                // ディフューザーに接続する BOX が見つからなければ抜ける
                if (downStreamBoxContainerNode == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                else
                {
                    // 見つかった場合
                    DbEntity dbEnt = this.FindEntity(downStreamBoxContainerNode.ID);
                    if (dbEnt == null)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                    else
                    {
                        // A found node whose entity is not a Chamber also yields null through the
                        // as cast.
                        return dbEnt as Chamber;
                    }
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 渡しダクトで接続されるダクトに接続されるBOXを取得します。
        /// </summary>
        public Chamber GetConnectedBox()
        {
            // The neck found on the way is discarded; only the box is returned.
            FacilityEntity neck = null;
            return GetConnectedBox(ref neck);
        }

        #endregion
    }
}
