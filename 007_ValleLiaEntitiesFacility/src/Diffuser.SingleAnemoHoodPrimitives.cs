/*
 * Builds the drawing primitives for two diffuser shapes: a single outlet with an optional box and
 * neck, and a hood with a base plate, four side panels and an optional tapered upper part. Both
 * methods read string properties, convert them to doubles, and place cubes, cylinders, lean cubes,
 * faces and lines relative to PartsAlignmentInfo's Point, Normal, Vector and YVector. Each shape
 * goes into a new Primitives collection under a fixed key. The outlet method first decides whether
 * the view looks along the part normal; in that case it draws flat outlines instead of solids.
 * Both methods finish by optionally adding center lines through CreateCenterLines.
 */
using System;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities;
using static ValleLia.Application;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using System.Drawing;

namespace ValleLia.Entities.Facility
{
    public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
    {
        //----------------------------------------------------------------------------------------
        //【メソッド】制気口（単独）
        //----------------------------------------------------------------------------------------
        #region 制気口（単独）
        /// <summary>
        /// 制気口のプリミティブを取得する
        /// </summary>
        /// <returns></returns>
        private ValleLia.Primitives.Primitives GetPrimitivesSingleAnemo(IDrawingSurface drawingSurface)
        {
            // A new collection is built on every call and handed to the caller. Within this method
            // each key (Rectangle, Circle, Box, Cube2, Cylinder, Neck) is added at most once,
            // because the branches that add them exclude each other.
            ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();

            //特定の描画面かどうか
            bool isSpecificSurface = drawingSurface.Type == DrawingSurfaceType.DordeNo ||
                drawingSurface.Type == DrawingSurfaceType.DuctEditorSurface ||
                drawingSurface.Type == DrawingSurfaceType.LastVerticesSurface;

            //形状変化に関する属性値取得、全角対応で数値変換
            double FH = ValleLia.Math.StringConvert.ToDouble(this.GetPropertyValue("制気口の高さ"));                                        //制気口の高さ
            // FH and LL together lay the parts out along the normal. The outlet occupies 0 to FH,
            // the neck runs from FH to FH + LL, and the box begins at FH + LL.
            double LL = ValleLia.Math.StringConvert.ToDouble(this.GetPropertyValue("ネックの長さ"));                                           //ネックの長さ
            // BoxSize1 is used as the Height and BoxSize2 as the Width of every rectangular shape
            // below. A round outlet takes half of the smaller of the two as its radius.
            double BoxSize1 = ValleLia.Math.StringConvert.ToDouble(this.GetPropertyValue("ボックス縦サイズ"));             //ボックス縦サイズ
            double BoxSize2 = ValleLia.Math.StringConvert.ToDouble(this.GetPropertyValue("ボックス横サイズ"));             //ボックス横サイズ
            double BoxSize3 = ValleLia.Math.StringConvert.ToDouble(this.GetPropertyValue("ボックス高さサイズ"));         //ボックス高さサイズ

            // Only "角型" and "丸型" produce an outlet shape. Any other value skips the outline or
            // solid, though the box, neck and center lines can still appear.
            string AnemoType = this.GetPropertyValue("種別");                                                                               //制気口の種類

            // These two flags only govern the non-front branch. The front-view branch draws its
            // outline whatever they say. The neck needs both flags true unless the part cannot
            // have a box.
            bool bDispBox = StringConvert.ToBoolean(this.GetPropertyValue("ボックスの表示"));                                               //ボックスの表示
            bool bDispAnemo = StringConvert.ToBoolean(this.GetPropertyValue("制気口の表示"));                                               //制気口の表示

            //ボックスの表示が出来ないパターンは制気口修正
            if (IsEnabledHaveBox() == false)
            {
                // For a part that cannot have a box, the outlet is forced on and the box forced
                // off. The outer frame sizes then replace the box sizes, so the outlet is drawn at
                // its frame size. BoxSize3 is left as read.
                bDispAnemo = true;      //制気口を表示
                bDispBox = false;       //ボックスを非表示

                //四角型と丸型で寸法取得位置を切り替える
                if (AnemoType == "角型")
                {
                    //外枠の横、縦を外枠寸法から取得
                    BoxSize1 = ValleLia.Math.StringConvert.ToDouble(this.GetPropertyValue("FH(外枠の縦)"));
                    BoxSize2 = ValleLia.Math.StringConvert.ToDouble(this.GetPropertyValue("FW(外枠の横)"));
                }
                else
                {
                    //外枠の直径を同じ数値を代入
                    BoxSize1 = ValleLia.Math.StringConvert.ToDouble(this.GetPropertyValue("FD(外枠の直径)"));
                    // Any type other than 角型 reaches this branch, so an unrecognised type also
                    // reads the diameter. With FD = 300 both sizes become 300, and a round outlet
                    // later gets a radius of 150.
                    BoxSize2 = BoxSize1;
                }
            }

            //記号縮尺に応じて修正
            if (this.SingleScale != 0)
            {
                // Scaling applies only when SingleScale is non-zero, so zero means no symbol
                // scaling rather than shrinking the symbol to nothing. A scale of 0.5 turns a 400
                // × 300 box into 200 × 150. FH and LL are not scaled, so the box keeps its
                // position along the normal.
                BoxSize1 = this.SingleScale * BoxSize1;
                BoxSize2 = this.SingleScale * BoxSize2;
                BoxSize3 = this.SingleScale * BoxSize3;
            }

            //---------------------------------------------------------------------
            //ボックス
            //---------------------------------------------------------------------
            Cube box = new Cube();
            // The box depth is the scaled box height property. The box is always configured, even
            // when it is not added, because the front-view rectangle takes its centre from the
            // box's upper shape.
            box.Depth = BoxSize3;
            // The box sits beyond the outlet and the neck along the normal, so its lower face is
            // offset by LL + FH. For example, FH = 50 and LL = 100 put the box face 150 from the
            // insertion point. BoxSize3 then gives its depth further out.
            box.ShapeOfLower.Center = base.PartsAlignmentInfo.Point + base.PartsAlignmentInfo.Normal * (LL + FH);
            box.ShapeOfLower.Normal = base.PartsAlignmentInfo.Normal;
            box.ShapeOfLower.Vector = base.PartsAlignmentInfo.Vector;
            box.ShapeOfLower.Width = BoxSize2;
            box.ShapeOfLower.Height = BoxSize1;

            //サイズが0でなければハッチングを設定
            if (this.InsulationThickness > 0 && IsInsulationDisp(drawingSurface))
            {
                // Hatching needs both a positive insulation thickness and a surface on which
                // IsInsulationDisp is true. A thickness alone does not hatch, and every other case
                // explicitly resets the style to 0.
                box.HatchStyle = 1;
            }
            else
            {
                box.HatchStyle = 0;
            }

            // Front-view detection only happens on ordinary drawing surfaces. On DordeNo, duct
            // editor and last-vertices surfaces isFront stays false, so the 3D box and outlet are
            // always built there.
            bool isFront = false;
            if (!isSpecificSurface)
            {
                //原点の逆変換マトリクス
                ValleLia.Math.Matrix transRhev = drawingSurface.TransformReverseMatrix;
                //投影方向
                ValleLia.Math.Point viewing = ValleLia.Math.Point.ZVector * transRhev;
                // The view counts as front when the part normal is near the projection direction.
                // The projection direction is the screen Z axis taken back through the reverse
                // transform. In that case only a flat outline is drawn instead of solids.
                isFront = base.PartsAlignmentInfo.Normal.IsNear(viewing);
            }

            // In the front view only outline primitives and center lines are produced. The Box,
            // Cube2 and Cylinder solids of the other branch are never added, so bDispBox and
            // bDispAnemo have no effect here.
            if (isFront)
            {
                //正面から見ている場合
                if (AnemoType == "角型")
                {
                    //四角型
                    ValleLia.Primitives.Rectangle rect = new ValleLia.Primitives.Rectangle();
                    // The rectangle is centred on the box's upper shape rather than on the
                    // insertion point, so it follows wherever the box depth puts that face.
                    rect.Shape.Center = box.ShapeOfUpper.Center;
                    rect.Shape.Normal = base.PartsAlignmentInfo.Normal;
                    rect.Shape.Vector = base.PartsAlignmentInfo.Vector;
                    rect.Shape.Height = BoxSize1;
                    rect.Shape.Width = BoxSize2;
                    primitives.Add("Rectangle", rect);
                    // SetMarking receives the 3D box, not the flat rectangle, so any marking is
                    // worked out from the box geometry.
                    SetMarking(box, primitives, drawingSurface);
                }
                else if (AnemoType == "丸型")
                {
                    //丸型
                    //小さい方に合わせる
                    double widthorheight;
                    // Half the smaller size keeps the circle inside the rectangle. For example,
                    // BoxSize1 = 200 and BoxSize2 = 300 give a radius of 100. Equal sizes take the
                    // else branch with the same result.
                    if (BoxSize2 > BoxSize1)
                    {
                        widthorheight = BoxSize1 * 0.5;
                    }
                    else
                    {
                        widthorheight = BoxSize2 * 0.5;
                    }
                    // This 10-deep cylinder is never added to the primitives. It only supplies the
                    // circle's centre through ShapeOfUpper and serves as the geometry handed to
                    // SetMarking.
                    Cylinder cylinder = new Cylinder();
                    cylinder.Depth = 10;
                    cylinder.ShapeOfLower.Center = base.PartsAlignmentInfo.Point;
                    cylinder.ShapeOfLower.Normal = base.PartsAlignmentInfo.Normal;
                    cylinder.ShapeOfLower.Vector = base.PartsAlignmentInfo.Vector;
                    cylinder.ShapeOfLower.Radius = widthorheight;
                    ValleLia.Primitives.Circle circle = new ValleLia.Primitives.Circle();
                    circle.Shape.Center = cylinder.ShapeOfUpper.Center;
                    circle.Shape.Normal = base.PartsAlignmentInfo.Normal;
                    circle.Shape.Vector = base.PartsAlignmentInfo.Vector;
                    circle.Shape.Radius = widthorheight;
                    primitives.Add("Circle", circle);
                    SetMarking(cylinder, primitives, drawingSurface);
                    // In the front view the sizes are replaced by the circle's diameter, so the
                    // center lines below span the circle rather than the original rectangle. In
                    // the example above, both become 200.
                    double r = widthorheight * 2;
                    BoxSize1 = r;
                    BoxSize2 = r;
                }
                //ボックスが非表示の時は、寸法線をボックスを承継した線種に変更する。
                if (IsBoxOrDuctVisible(drawingSurface))
                {
                    //パターンをボックスのパターンに変更する。
                    foreach (Primitive primitive in primitives.Values)
                    {
                        // Only the rectangle or circle added so far is switched to
                        // DiffuserHiddenPattern. Center lines are created after this loop, so they
                        // keep their own pattern.
                        primitive.SetPenPattern(DiffuserHiddenPattern);
                    }
                }
                //原点センターが非表示の場合、原点のセンターを非表示する。
                if (!(IsHideCenterLine(drawingSurface.ViewportID)))
                {
                    // The center lines span BoxSize2 by BoxSize1. For a round outlet these were
                    // just replaced by the diameter; for a square outlet they are the (possibly
                    // scaled) rectangle sizes.
                    this.CreateCenterLines(BoxSize2, BoxSize1, primitives);
                }
            }
            else
            {
                if (bDispBox)
                {
                    // This is the same cube configured above, so the hatch style chosen earlier
                    // travels with it.
                    primitives.Add("Box", box);
                }

                //---------------------------------------------------------------------
                //制気口
                //---------------------------------------------------------------------
                if (bDispAnemo)
                {
                    if (AnemoType == "角型")
                    {
                        //四角型

                        Cube cube = new Cube();                                                                 //5.0の制気口を表している制気口の一部Class
                        // The square outlet is an FH-deep cube standing on the insertion point.
                        // Its far face is at FH, exactly where the neck line starts.
                        cube.Depth = FH;
                        cube.ShapeOfLower.Center = base.PartsAlignmentInfo.Point;
                        cube.ShapeOfLower.Normal = base.PartsAlignmentInfo.Normal;
                        cube.ShapeOfLower.Vector = base.PartsAlignmentInfo.Vector;
                        cube.ShapeOfLower.Height = BoxSize1;
                        cube.ShapeOfLower.Width = BoxSize2;
                        primitives.Add("Cube2", cube);
                        SetMarking(cube, primitives, drawingSurface);
                    }
                    else if (AnemoType == "丸型")
                    {
                        //丸型
                        //小さい方に合わせる
                        double Diameter;
                        // The same halving rule as in the front view applies, so for the same
                        // sizes the round solid has the same radius as the front-view circle.
                        if (BoxSize2 > BoxSize1)
                        {
                            Diameter = BoxSize1 * 0.5;
                        }
                        else
                        {
                            Diameter = BoxSize2 * 0.5;
                        }
                        Cylinder cylinder = new Cylinder();
                        // Unlike the marker cylinder in the front view, this one is FH deep and is
                        // added to the primitives under the Cylinder key.
                        cylinder.Depth = FH;
                        cylinder.ShapeOfLower.Center = base.PartsAlignmentInfo.Point;
                        cylinder.ShapeOfLower.Normal = base.PartsAlignmentInfo.Normal;
                        cylinder.ShapeOfLower.Vector = base.PartsAlignmentInfo.Vector;
                        cylinder.ShapeOfLower.Radius = Diameter;
                        primitives.Add("Cylinder", cylinder);
                        SetMarking(cylinder, primitives, drawingSurface);
                    }
                }

                //原点センター表示かつ、原点センター表示可能になっている場合、原点を表示する
                if (IsCenterLineDiaplay(drawingSurface) == true && !(IsHideCenterLine(drawingSurface.ViewportID)))
                {
                    // Outside the front view, the center lines also need IsCenterLineDiaplay,
                    // which the front view does not check. They use the box sizes as scaled, never
                    // a diameter.
                    this.CreateCenterLines(BoxSize2, BoxSize1, primitives);
                }
            }

            //ボックスと制気口が両方表示されているか、ボックスが表示できない場合
            if ((bDispBox && bDispAnemo) || IsEnabledHaveBox() == false)
            {
                //ネック
                if (isSpecificSurface || !(base.PartsAlignmentInfo.Normal.IsParallel(ValleLia.Math.Point.ZVector * drawingSurface.TransformReverseMatrix)))
                {
                    // The neck is drawn on the special surfaces, or when the view direction is not
                    // parallel to the normal; a line along the view direction would project to a
                    // single point. LL of zero or less adds nothing. With FH = 50 and LL = 100 the
                    // line runs from 50 to 150 along the normal, ending at the box's lower face.
                    if (LL > 0)
                    {
                        ValleLia.Primitives.Line neck = new ValleLia.Primitives.Line();
                        neck.Shape.S = base.PartsAlignmentInfo.Point + base.PartsAlignmentInfo.Normal * FH;
                        neck.Shape.E = neck.Shape.S + base.PartsAlignmentInfo.Normal * LL;
                        primitives.Add("Neck", neck);
                    }
                }
            }

            // This keeps the object reachable until the primitives are fully built.
            GC.KeepAlive(this);
            // Nothing in this method depends on the view for the box position: only what is added,
            // and the pen pattern, change with the surface.
            return primitives;
        }
        #endregion

        //----------------------------------------------------------------------------------------
        //【メソッド】換気フード
        //----------------------------------------------------------------------------------------
        #region 換気フード
        /// <summary>
        /// 換気フードのプリミティブを取得する
        /// </summary>
        /// <returns></returns>
        private ValleLia.Primitives.Primitives GetPrimitivesHood(IDrawingSurface drawingSurface)
        {
            // Every call builds a fresh collection. The keys Cube, CubeLean1 to CubeLean8 and
            // Face1 to Face8 are each added at most once.
            ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();
           
            //形状変化に関する属性値取得、全角対応で数値変換
            double W1 = ValleLia.Math.StringConvert.ToDouble(this.GetParameter("縦"));
            // The placements below show how these sizes are used. W2 spans Vector and W1 spans
            // YVector. L2 is the full depth of the hood, measured back against the normal from the
            // insertion point.
            double W2 = ValleLia.Math.StringConvert.ToDouble(this.GetParameter("横"));
            double L2 = ValleLia.Math.StringConvert.ToDouble(this.GetParameter("高さ"));
            // The names cross over. BW1 reads W2(横) and stands in for W2, while BW2 reads H2(縦)
            // and stands in for W1. L1 and L3 are the lengths of the lower and upper parts under a
            // taper.
            double BW1 = ValleLia.Math.StringConvert.ToDouble(this.GetParameter("W2(横)"));
            double BW2 = ValleLia.Math.StringConvert.ToDouble(this.GetParameter("H2(縦)"));
            double L1 = ValleLia.Math.StringConvert.ToDouble(this.GetParameter("L1(長さ)"));
            double L3 = ValleLia.Math.StringConvert.ToDouble(this.GetParameter("L2(長さ)"));

            // Without a taper the base and all four side panels use the outer sizes, and the whole
            // upper block below is skipped.
            double Basewidth = W2;
            double Baseheight = W1;
            double Stepheight = L2;

            // With a taper, the lower part uses the W2(横), H2(縦) and L1 sizes. The outer 横, 縦 and
            // 高さ sizes then apply only to the upper part built further down.
            if (this.HoodTaper)
            {
                Basewidth = BW1;
                Baseheight = BW2;
                Stepheight = L1;
            }

            // These offsets are declared outside the taper block because the center-line call at
            // the end reads them whether or not a taper was built.
            double xtmp = 0;
            double ytmp = 0;
            Cube abase = new Cube();
            abase.ShapeOfLower.Center = base.PartsAlignmentInfo.Point;
            // The base plate faces against the part normal, so its 10 thickness and the side
            // panels extend to the opposite side from the diffuser neck.
            abase.ShapeOfLower.Normal = -base.PartsAlignmentInfo.Normal;
            abase.ShapeOfLower.Vector = base.PartsAlignmentInfo.Vector;
            abase.Depth = 10;
            abase.ShapeOfLower.Width = Basewidth;
            abase.ShapeOfLower.Height = Baseheight;

            // The base plate is 10 deep. The same 10 reappears as the panel thickness and in the
            // size deductions below.
            primitives.Add("Cube", abase);

            // Each side panel is a CubeLean. Its lower shape spans the full base edge, and its
            // upper shape is given a narrower width through WidthOfUpper.
            CubeLean hoodStep2 = new CubeLean();
            hoodStep2.Depth = 10;
            // Each side panel is centered half of Stepheight + 10 back along the normal and placed
            // on its own edge of the base. Panels are 10 thick.
            hoodStep2.ShapeOfLower.Center = base.PartsAlignmentInfo.Point - base.PartsAlignmentInfo.Vector * Basewidth * 0.5 - base.PartsAlignmentInfo.Normal * (Stepheight + 10) * 0.5;
            // This panel stands on the -Vector edge and faces inward along +Vector. With
            // Stepheight = 200 its centre lies 105 behind the insertion point along the normal.
            hoodStep2.ShapeOfLower.Normal = base.PartsAlignmentInfo.Vector;
            hoodStep2.ShapeOfLower.Vector = -base.PartsAlignmentInfo.YVector;
            hoodStep2.ShapeOfLower.Width = Baseheight;

            // The panel height is 10 less than the step height, leaving room for the base plate
            // thickness. For example, a step of 200 gives 190.
            double Step = Stepheight - 10;

            hoodStep2.ShapeOfLower.Height = Step;
            // The far edge of each panel is 20 narrower than its base edge, so adjoining panels
            // taper in and do not overlap at the corners. For example, a base of 400 gives 380.
            double Step2 = Baseheight - 20;

            // Only the width narrows. HeightOfUpper equals Step, so each panel tapers in one
            // direction only.
            hoodStep2.WidthOfUpper = Step2;
            hoodStep2.HeightOfUpper = Step;

            primitives.Add("CubeLean1", hoodStep2);

            //表

            CubeLean hoodStep2_2 = new CubeLean();
            // This mirrors CubeLean1 on the +Vector edge, with its normal flipped to -Vector so
            // that it also faces inward.
            hoodStep2_2.Depth = 10;
            hoodStep2_2.ShapeOfLower.Center = base.PartsAlignmentInfo.Point + base.PartsAlignmentInfo.Vector * Basewidth * 0.5 - base.PartsAlignmentInfo.Normal * (Stepheight + 10) * 0.5;
            hoodStep2_2.ShapeOfLower.Normal = -base.PartsAlignmentInfo.Vector;
            hoodStep2_2.ShapeOfLower.Vector = -base.PartsAlignmentInfo.YVector;
            hoodStep2_2.ShapeOfLower.Width = Baseheight;
            hoodStep2_2.ShapeOfLower.Height = Step;
            hoodStep2_2.WidthOfUpper = Step2;
            hoodStep2_2.HeightOfUpper = Step;

            primitives.Add("CubeLean2", hoodStep2_2);

            //左右
            CubeLean hoodStep3 = new CubeLean();
            // The YVector pair works the same way on the other axis. It spans Basewidth and
            // narrows to Basewidth - 20, so 600 gives 580.
            hoodStep3.Depth = 10;
            hoodStep3.ShapeOfLower.Center = base.PartsAlignmentInfo.Point + base.PartsAlignmentInfo.YVector * Baseheight * 0.5 - base.PartsAlignmentInfo.Normal * (Stepheight + 10) * 0.5;
            hoodStep3.ShapeOfLower.Normal = -base.PartsAlignmentInfo.YVector;
            hoodStep3.ShapeOfLower.Vector = base.PartsAlignmentInfo.Vector;
            hoodStep3.ShapeOfLower.Width = Basewidth;
            hoodStep3.ShapeOfLower.Height = Step;
            double Step3 = Basewidth - 20;
            hoodStep3.WidthOfUpper = Step3;
            hoodStep3.HeightOfUpper = Step;
            primitives.Add("CubeLean3", hoodStep3);

            // This mirrors CubeLean3 on the -YVector edge, with its normal flipped to +YVector.
            CubeLean hoodStep3_2 = new CubeLean();
            hoodStep3_2.Depth = 10;
            hoodStep3_2.ShapeOfLower.Center = base.PartsAlignmentInfo.Point - base.PartsAlignmentInfo.YVector * Baseheight * 0.5 - base.PartsAlignmentInfo.Normal * (Stepheight + 10) * 0.5;
            hoodStep3_2.ShapeOfLower.Normal = base.PartsAlignmentInfo.YVector;
            hoodStep3_2.ShapeOfLower.Vector = base.PartsAlignmentInfo.Vector;
            hoodStep3_2.ShapeOfLower.Width = Basewidth;
            hoodStep3_2.ShapeOfLower.Height = Step;
            hoodStep3_2.WidthOfUpper = Step3;
            hoodStep3_2.HeightOfUpper = Step;
            primitives.Add("CubeLean4", hoodStep3_2);

            // The upper part exists only with a taper. It uses the outer sizes W1 and W2 with
            // length L3, while the lower part above already switched to BW1, BW2 and L1.
            if (this.HoodTaper)
            {
                //揃え
                bool reverse = this.PartsAlignmentInfo.ReverseX;

                // ReverseX flips only the sign of the offset applied along Vector. The YVector
                // offset has no reverse handling.
                String alignX = this.GetParameter("揃え(横)");
                ValleLia.Math.Point comesU = ValleLia.Math.Point.Empty;

                // The offset moves the upper part so that the chosen edge lines up with the lower
                // part's edge, less OffsetX. For example, W2 = 600, BW1 = 400 and OffsetX = 0 give
                // 100. "右端" uses the same amount with the opposite sign. Any other alignment value
                // leaves the offset at zero, which centers the parts.
                if (alignX == "左端")
                {
                    xtmp = W2 * 0.5 - BW1 * 0.5 - StringConvert.ToDouble(this.GetParameter("OffsetX"));

                    // s is what moves the geometry. xtmp keeps the unflipped value, and that
                    // unflipped value is what reaches CreateCenterLines.
                    double s = xtmp;
                    if (reverse == true)
                    {
                        s = -xtmp;
                    }
                    comesU = this.PartsAlignmentInfo.Vector * s;
                }
                else if (alignX == "右端")
                {
                    xtmp = -(W2 * 0.5 - BW1 * 0.5 - StringConvert.ToDouble(this.GetParameter("OffsetX")));

                    double s = xtmp;
                    if (reverse == true)
                    {
                        s = -xtmp;
                    }
                    comesU = this.PartsAlignmentInfo.Vector * s;
                }

                String alignY = this.GetParameter("揃え(縦)");
                // For 縦 the signs run opposite to 横: 左端 gives a negative offset along YVector and
                // 右端 a positive one. With W1 = 500, BW2 = 300 and OffsetY = 0, 左端 gives -100 and
                // 右端 gives 100.
                if (alignY == "左端")
                {
                    ytmp = -(W1 * 0.5 - BW2 * 0.5 - StringConvert.ToDouble(this.GetParameter("OffsetY")));

                    // += combines this with any horizontal offset already in comesU, so both
                    // alignments can apply at once.
                    comesU += this.PartsAlignmentInfo.YVector * ytmp;
                }
                else if (alignY == "右端")
                {
                    ytmp = W1 * 0.5 - BW2 * 0.5 - StringConvert.ToDouble(this.GetParameter("OffsetY"));

                    comesU += this.PartsAlignmentInfo.YVector * ytmp;
                }
                // The upper panels mirror the lower four in order and orientation. They use W1, W2
                // and L3, and every centre is shifted by comesU.
                CubeLean upBoxStep2 = new CubeLean();
                upBoxStep2.Depth = 10;
                // This is the depth of the upper part's center along the normal: the full height
                // L2 minus half its own length L3. For example, L2 = 500 and L3 = 200 put the
                // center at 400.
                double Stepheight2 = L2 - L3 * 0.5;
                // Unlike the lower panels, the upper centres take no extra 10 for the base plate.
                // They sit at L2 - L3/2 behind the insertion point.
                upBoxStep2.ShapeOfLower.Center = comesU + base.PartsAlignmentInfo.Point - base.PartsAlignmentInfo.Vector * W2 * 0.5 - base.PartsAlignmentInfo.Normal * Stepheight2;
                upBoxStep2.ShapeOfLower.Normal = base.PartsAlignmentInfo.Vector;
                upBoxStep2.ShapeOfLower.Vector = -base.PartsAlignmentInfo.YVector;
                upBoxStep2.ShapeOfLower.Width = W1;
                upBoxStep2.ShapeOfLower.Height = L3;
                // Like the lower panels, the upper panels narrow by 20, so W1 = 500 gives 480.
                double Step5 = W1 - 20;
                upBoxStep2.WidthOfUpper = Step5;
                upBoxStep2.HeightOfUpper = L3;
                primitives.Add("CubeLean5", upBoxStep2);

                CubeLean upBoxStep2_2 = new CubeLean();
                upBoxStep2_2.Depth = 10;
                upBoxStep2_2.ShapeOfLower.Center = comesU + base.PartsAlignmentInfo.Point + base.PartsAlignmentInfo.Vector * W2 * 0.5 - base.PartsAlignmentInfo.Normal * Stepheight2;
                upBoxStep2_2.ShapeOfLower.Normal = -base.PartsAlignmentInfo.Vector;
                upBoxStep2_2.ShapeOfLower.Vector = -base.PartsAlignmentInfo.YVector;
                upBoxStep2_2.ShapeOfLower.Width = W1;
                upBoxStep2_2.ShapeOfLower.Height = L3;
                upBoxStep2_2.WidthOfUpper = Step5;
                upBoxStep2_2.HeightOfUpper = L3;
                primitives.Add("CubeLean6", upBoxStep2_2);

                //左右
                CubeLean upBoxStep3 = new CubeLean();
                upBoxStep3.Depth = 10;
                upBoxStep3.ShapeOfLower.Center = comesU + base.PartsAlignmentInfo.Point + base.PartsAlignmentInfo.YVector * W1 * 0.5 - base.PartsAlignmentInfo.Normal * Stepheight2;
                upBoxStep3.ShapeOfLower.Normal = -base.PartsAlignmentInfo.YVector;
                upBoxStep3.ShapeOfLower.Vector = base.PartsAlignmentInfo.Vector;
                upBoxStep3.ShapeOfLower.Width = W2;
                upBoxStep3.ShapeOfLower.Height = L3;
                // The same 20 deduction on the other axis means W2 = 600 gives 580.
                double Step6 = W2 - 20;
                upBoxStep3.WidthOfUpper = Step6;
                upBoxStep3.HeightOfUpper = L3;
                primitives.Add("CubeLean7", upBoxStep3);

                CubeLean upBoxStep3_2 = new CubeLean();
                upBoxStep3_2.Depth = 10;
                upBoxStep3_2.ShapeOfLower.Center = comesU + base.PartsAlignmentInfo.Point - base.PartsAlignmentInfo.YVector * W1 * 0.5 - base.PartsAlignmentInfo.Normal * Stepheight2;
                upBoxStep3_2.ShapeOfLower.Normal = base.PartsAlignmentInfo.YVector;
                upBoxStep3_2.ShapeOfLower.Vector = base.PartsAlignmentInfo.Vector;
                upBoxStep3_2.ShapeOfLower.Width = W2;
                upBoxStep3_2.ShapeOfLower.Height = L3;
                upBoxStep3_2.WidthOfUpper = Step6;
                upBoxStep3_2.HeightOfUpper = L3;
                primitives.Add("CubeLean8", upBoxStep3_2);

                #region エッジ
                //エッジ
                Face face = new Face();
                // Each pair of faces closes the gap between an upper panel and the lower panel on
                // the same side. The first face joins two edge points of each panel's lower shape.
                // Each side uses its own edge indices, matched to how its panels were oriented
                // above.
                face.Point0 = upBoxStep2.ShapeOfLower.get_Edge(2);
                face.Point1 = upBoxStep2.ShapeOfLower.get_Edge(3);
                face.Point2 = hoodStep2.ShapeOfLower.get_Edge(0);
                face.Point3 = hoodStep2.ShapeOfLower.get_Edge(1);
                primitives.Add("Face1", face);

                // The second face of the pair makes the same join between the two panels' upper
                // shapes.
                Face face2 = new Face();
                face2.Point0 = upBoxStep2.ShapeOfUpper.get_Edge(2);
                face2.Point1 = upBoxStep2.ShapeOfUpper.get_Edge(3);
                face2.Point2 = hoodStep2.ShapeOfUpper.get_Edge(0);
                face2.Point3 = hoodStep2.ShapeOfUpper.get_Edge(1);
                primitives.Add("Face2", face2);

                // Face3 and Face4 join CubeLean6 to CubeLean2 on the +Vector side. The variable
                // names do not match the keys; the keys are what identify the faces in the
                // collection.
                Face face6 = new Face();
                face6.Point0 = upBoxStep2_2.ShapeOfLower.get_Edge(1);
                face6.Point1 = upBoxStep2_2.ShapeOfLower.get_Edge(0);
                face6.Point2 = hoodStep2_2.ShapeOfLower.get_Edge(3);
                face6.Point3 = hoodStep2_2.ShapeOfLower.get_Edge(2);
                primitives.Add("Face3", face6);

                Face face7 = new Face();
                face7.Point0 = upBoxStep2_2.ShapeOfUpper.get_Edge(1);
                face7.Point1 = upBoxStep2_2.ShapeOfUpper.get_Edge(0);
                face7.Point2 = hoodStep2_2.ShapeOfUpper.get_Edge(3);
                face7.Point3 = hoodStep2_2.ShapeOfUpper.get_Edge(2);
                primitives.Add("Face4", face7);

                // Face5 and Face6 join CubeLean7 to CubeLean3 on the +YVector side.
                Face face3 = new Face();
                face3.Point0 = upBoxStep3.ShapeOfLower.get_Edge(1);
                face3.Point1 = upBoxStep3.ShapeOfLower.get_Edge(0);
                face3.Point2 = hoodStep3.ShapeOfLower.get_Edge(3);
                face3.Point3 = hoodStep3.ShapeOfLower.get_Edge(2);
                primitives.Add("Face5", face3);

                Face face4 = new Face();
                face4.Point0 = upBoxStep3.ShapeOfUpper.get_Edge(1);
                face4.Point1 = upBoxStep3.ShapeOfUpper.get_Edge(0);
                face4.Point2 = hoodStep3.ShapeOfUpper.get_Edge(3);
                face4.Point3 = hoodStep3.ShapeOfUpper.get_Edge(2);
                primitives.Add("Face6", face4);

                // Face7 and Face8 join CubeLean8 to CubeLean4 on the -YVector side.
                Face face8 = new Face();
                face8.Point0 = upBoxStep3_2.ShapeOfLower.get_Edge(3);
                face8.Point1 = upBoxStep3_2.ShapeOfLower.get_Edge(2);
                face8.Point2 = hoodStep3_2.ShapeOfLower.get_Edge(1);
                face8.Point3 = hoodStep3_2.ShapeOfLower.get_Edge(0);
                primitives.Add("Face7", face8);

                Face face9 = new Face();
                face9.Point0 = upBoxStep3_2.ShapeOfUpper.get_Edge(3);
                face9.Point1 = upBoxStep3_2.ShapeOfUpper.get_Edge(2);
                face9.Point2 = hoodStep3_2.ShapeOfUpper.get_Edge(1);
                face9.Point3 = hoodStep3_2.ShapeOfUpper.get_Edge(0);
                primitives.Add("Face8", face9);
                #endregion エッジ
            }

            // Center lines are never drawn on DordeNo, duct editor or last-vertices surfaces.
            if (drawingSurface.Type != DrawingSurfaceType.DordeNo &&
                drawingSurface.Type != DrawingSurfaceType.DuctEditorSurface &&
                drawingSurface.Type != DrawingSurfaceType.LastVerticesSurface)
            {

                // As in the outlet's non-front branch, both IsCenterLineDiaplay and a center line
                // not hidden for this viewport are required.
                if (IsCenterLineDiaplay(drawingSurface) == true && !(IsHideCenterLine(drawingSurface.ViewportID)))
                {
                    // The center lines follow the outer size and are shifted by the alignment
                    // offsets. These offsets stay 0 without a taper or with an unmatched alignment
                    // value.
                    CreateCenterLines(W2, W1, primitives, xtmp, ytmp);
                }
            }

            // The hood has no front-view simplification, so the same solids are returned whatever
            // the view direction.
            return primitives;
        }
        #endregion
    }
}
