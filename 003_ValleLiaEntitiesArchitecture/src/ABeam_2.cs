/*
 * Builds the solid pieces of an inclined beam for drawing: one main CubeLean along the clipped
 * beam line, plus an optional start-end and end-end haunch CubeLean. The main piece's depth, tilt
 * offset and visible faces are adjusted after each haunch is sized. Haunch sizes are linearly
 * interpolated from the distance along the haunch length. The method appends every piece it keeps
 * to the caller's primitive list, in the order main beam, start haunch, end haunch.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;


namespace ValleLia.Entities.Architecture
{
    public partial class ABeam
    {
        /// <summary>
        /// Fills prims from the clipped beam line; hideFlag is applied to the main piece's lower
        /// face when a start haunch exists and to its upper face when an end haunch exists. The
        /// result is always true.
        /// </summary>
        protected bool GetPrimitives_CubeWithTilt(PrimitiveList prims, ViewportClipBox.ClipLineResult clipLineResult, bool hideFlag)
        {
            // Stay null unless ContainsHaunch reports a haunch at that end; the final add step
            // relies on this.
            CubeLean partOfHaunch1 = null, partOfHaunch2 = null;
            CubeLean model = new CubeLean(); // 梁モデル

            // 傾斜基準線より梁背面ベクトル（OffsetOfBack）の成分を調整
            Line line = clipLineResult.Line;
            // Both ends are raised by half the beam back along Normal. The lower-face centre set
            // below subtracts the same half again, so the main cube sits on the original clipped
            // end point while the haunch tests see the raised line.
            line.S += Normal * BackOfBeamWithOffsetOfBack / 2;
            line.E += Normal * BackOfBeamWithOffsetOfBack / 2;

            // 梁始端部ハンチ形状有無
            Line hebari = new Line();
            bool containsFromHaunch = ContainsHaunch(true, line, ref hebari);
            // 梁終端部ハンチ形状有無
            Line to = new Line();
            bool containsToHaunch = ContainsHaunch(false, line, ref to);

            // Projecting both ends onto this plane removes their component along Normal, so depth
            // is the run of the beam without its rise.
            Plane planeOfLine = new Plane() { Point = BasePoint, Normal = Normal };

            Point pEl = planeOfLine.Project(line.E);
            Point psl = planeOfLine.Project(line.S);
            double depth = psl.Distance(pEl);

            // 梁下部（主要部分）の属性設定
            model.PenColor = PenColor;
            model.PenPattern = PenPattern;
            model.PenWidth = PenWidth;
            model.HatchStyle = HatchStyle;
            model.HatchPitch = HatchPitch;
            model.HatchWidth = HatchWidth;
            model.Paint = Paint;
            model.CGColor = CGColor;
            model.ShapeOfLower.Center = line.E - (Normal * BackOfBeamWithOffsetOfBack / 2);
            model.ShapeOfLower.Width = BreadthOfBeam;
            model.ShapeOfLower.Height = BackOfBeamWithOffsetOfBack;
            model.Depth = depth;
            model.ShapeOfLower.Vector = Point.Cross(Normal, Vector).UnitVector();
            model.ShapeOfLower.Normal = Vector;

            // 梁上部（奥行setX方向移動後のサイズ調整はない部分）の属性設定
            model.WidthOfUpper = BreadthOfBeam;
            model.HeightOfUpper = BackOfBeamWithOffsetOfBack;
            // The component of S−E along Normal is the height difference between the ends; it
            // gives the lean of the upper face relative to the lower one.
            model.OffsetOfYVector = (line.S - line.E).ComponentsOfVector(Normal);

            if (containsFromHaunch)
            {
                Line t = line;
                // If the line start lies more than 0.001 before the haunch start along the haunch
                // direction, t is clipped to begin at the haunch start; otherwise it keeps the
                // full line.
                if (hebari.Vector.ComponentsOfVector(line.S - hebari.S) < -0.001) t.S = hebari.S;
                Point pCup = planeOfLine.Project(t.E);
                Point pCut = planeOfLine.Project(t.S);
                var d = pCut.Distance(pCup);

                // Prorates OffsetOfBack by the haunch's share of the beam length, e.g.
                // OffsetOfBack 30, Length 6000, d 1200 gives 6.
                var offsetOfHaunchBack = OffsetOfBack / Length * d;

                partOfHaunch1 = new CubeLean(); // 始端部ハンチ梁モデル
                partOfHaunch1.PenColor = PenColor;
                partOfHaunch1.PenPattern = PenPattern;
                partOfHaunch1.PenWidth = PenWidth;
                partOfHaunch1.HatchStyle = HatchStyle;
                partOfHaunch1.HatchPitch = HatchPitch;
                partOfHaunch1.HatchWidth = HatchWidth;
                partOfHaunch1.Paint = Paint;
                partOfHaunch1.CGColor = CGColor;
                partOfHaunch1.ShapeOfLower.Width = BreadthOfBeam;
                partOfHaunch1.WidthOfUpper = BreadthOfBeam;
                partOfHaunch1.Depth = d;
                // Both haunch pieces use -YVector as the lower face direction, unlike the main
                // piece, which uses Normal × Vector.
                partOfHaunch1.ShapeOfLower.Vector = -YVector;
                partOfHaunch1.ShapeOfLower.Normal = Vector;

                if (HaunchStyle1 == HaunchStyle.Haunch
                    || HaunchStyle1 == HaunchStyle.LevelHaunch)
                {
                    var distOfSlToBreadth1 = hebari.S.Distance(t.E);
                    var distOfSlToBreadth2 = hebari.S.Distance(t.S);

                    // A near-zero distance forces ratio1 to 1 (full haunch size) and ratio2 to 0
                    // (plain beam size). Otherwise each ratio is distance over haunch length, e.g.
                    // 300 / 600 = 0.5.
                    double ratio1 = Calc.IsNearZero(distOfSlToBreadth1) ? 1 : distOfSlToBreadth1 / HaunchLength1WithOffsetOfBack;
                    double ratio2 = Calc.IsNearZero(distOfSlToBreadth2) ? 0 : distOfSlToBreadth2 / HaunchLength1WithOffsetOfBack;

                    // Breadth grows linearly with ratio1: Breadth1 500, BreadthOfBeam 300, ratio1
                    // 0.5 gives an expansion of 100 and a breadth of 400.
                    var breadthOfHaunch1Expand = (Breadth1 - BreadthOfBeam) * ratio1;
                    // ❏===========              ====❏  ↑ Bm1 (Breadth1)
                    // ❏            ⎲          ⎲   ❏  ↑ Bm0 (BreadthOfBeam)
                    // ❏❏【partOfHaunch1】==【model】===❏   (OffsetOfBack)  ← gr0（1つ下の梁との重なり面）
                    // →᎞           ᎝          →
                    // → distOfSlToBreadth2     →
                    // →    distOfSlToBreadth1      →
                    // →           HaunchLength1        →

                    var breadthOfHaunch1 = BreadthOfBeam + breadthOfHaunch1Expand;

                    // Same interpolation for the back: Back1 900, beam back 600, ratio1 0.5 gives
                    // 750 for the lower face height.
                    var backOfHaunch1Expand = (Back1WithOffsetOfBack - BackOfBeamWithOffsetOfBack) * ratio1;
                    var backOfBeamExpand = BackOfBeamWithOffsetOfBack + backOfHaunch1Expand;

                    // 【partOfHaunch1】  終端側の梁背面ベクトル（OffsetOfBack）分ずれた位置を基にする
                    partOfHaunch1.ShapeOfLower.Center = line.E - Normal * backOfBeamExpand / 2;
                    partOfHaunch1.ShapeOfLower.Height = backOfBeamExpand;
                    partOfHaunch1.Depth = d;
                    var backOfHaunch2Expand = (Back1WithOffsetOfBack - BackOfBeamWithOffsetOfBack) * ratio2;
                    var backOfBeam2Expand = BackOfBeamWithOffsetOfBack + backOfHaunch2Expand;

                    partOfHaunch1.HeightOfUpper = backOfBeam2Expand;
                    // Half the height difference between the upper and lower faces keeps their
                    // centres aligned, minus the prorated back offset. With heights 600 and 750
                    // this gives −75 − offsetOfHaunchBack.
                    partOfHaunch1.OffsetOfYVector = (backOfBeam2Expand - backOfBeamExpand) * 0.5 - offsetOfHaunchBack;
                    // The main piece supplies the face where the two meet; this is undone near the
                    // end when the main piece is dropped and only this haunch remains.
                    partOfHaunch1.HideShapeOfUpper = true; // 梁上部を表示しない

                    if (HaunchStyle1 == HaunchStyle.LevelHaunch)
                    {
                        // A level haunch shifts sideways by the breadth offset scaled by ratio1;
                        // OffsetOfXVector records the same shift so the upper face can be
                        // positioned relative to it.
                        var yOffset = YVector * OffsetOfBreadth1 * ratio1;
                        partOfHaunch1.ShapeOfLower.Center += yOffset;
                        partOfHaunch1.ShapeOfLower.Width = breadthOfHaunch1;

                        partOfHaunch1.OffsetOfXVector = OffsetOfBreadth1 * ratio1;

                        // With ratio2 at 0 the upper face keeps BreadthOfBeam and the full offset.
                        // Otherwise both are narrowed to the ratio2 share.
                        if (ratio2 > 0)
                        {
                            var breadthOfHaunch2Expand = (Breadth1 - BreadthOfBeam) * ratio2;

                            partOfHaunch1.WidthOfUpper = (BreadthOfBeam + breadthOfHaunch2Expand);

                            var widthOfUpperHaunch2ExpandDiff = OffsetOfBreadth1 * ratio2;
                            partOfHaunch1.OffsetOfXVector -= widthOfUpperHaunch2ExpandDiff;
                        }

                    }
                }
                else if (HaunchStyle1 == HaunchStyle.Drop
                    || HaunchStyle1 == HaunchStyle.LevelDrop)
                {
                    // ❏===============                ᎞  ↑ Bm1
                    // ❏ ===============        ⎲   ᎝  ↑ Bm0
                    // ❏❏【partOfHaunch1】==【model】===❏   (OffsetOfBack)  ← gr0（1つ下の梁との重なり面）
                    // →᎞           ᎝          →
                    // → distOfSlToBreadth2     →
                    // →     distOfSlToBreadth1      →
                    // →           HaunchLength1        →

                    partOfHaunch1.ShapeOfLower.Center = t.E - Normal * Back1WithOffsetOfBack / 2;
                    // A drop keeps the full Back1 height along its whole depth, so lower and upper
                    // heights match and only the prorated back offset is applied.
                    partOfHaunch1.ShapeOfLower.Height = Back1WithOffsetOfBack;
                    partOfHaunch1.HeightOfUpper = Back1WithOffsetOfBack;
                    partOfHaunch1.OffsetOfYVector = -offsetOfHaunchBack;

                    // Only the level drop widens to Breadth1 and shifts by the full breadth
                    // offset. A plain drop keeps BreadthOfBeam from the shared settings.
                    if (HaunchStyle1 == HaunchStyle.LevelDrop)
                    {
                        var yOffset = YVector * OffsetOfBreadth1;
                        partOfHaunch1.ShapeOfLower.Center += yOffset;

                        partOfHaunch1.ShapeOfLower.Width = Breadth1;
                        partOfHaunch1.WidthOfUpper = Breadth1;
                    }
                }
                else
                {
                    // その他のハンチパターンは作成されない
                }

                // Moves the main piece's lower centre back by t's vector scaled by its length.
                var xto_pfrom_Path = (t.Vector * t.Length());
                model.ShapeOfLower.Center -= xto_pfrom_Path;

                // The main piece loses the haunch's depth and back offset, so the pieces do not
                // overlap.
                model.Depth -= d;
                model.OffsetOfYVector -= offsetOfHaunchBack;
                model.HideShapeOfLower = hideFlag;
            }

            if (containsToHaunch)
            {
                Line t = line;
                // Mirrors the start test: t is clipped to end at the haunch end when the line end
                // lies beyond it by more than 0.001 against the haunch direction.
                if (-to.Vector.ComponentsOfVector(line.E - to.E) < -0.001) t.E = to.E;
                Point pEr = planeOfLine.Project(t.E);
                Point psr = planeOfLine.Project(t.S);
                var d = psr.Distance(pEr);

                var offsetOfHaunchBack = OffsetOfBack / Length * d;

                partOfHaunch2 = new CubeLean(); // 終端部ハンチ梁モデル
                partOfHaunch2.PenColor = PenColor;
                partOfHaunch2.PenPattern = PenPattern;
                partOfHaunch2.PenWidth = PenWidth;
                partOfHaunch2.HatchStyle = HatchStyle;
                partOfHaunch2.HatchPitch = HatchPitch;
                partOfHaunch2.HatchWidth = HatchWidth;
                partOfHaunch2.Paint = Paint;
                partOfHaunch2.CGColor = CGColor;
                partOfHaunch2.WidthOfUpper = BreadthOfBeam;
                partOfHaunch2.ShapeOfLower.Width = BreadthOfBeam;
                partOfHaunch2.Depth = d;
                partOfHaunch2.ShapeOfLower.Vector = -YVector;
                // Normal points opposite to the beam direction, so this piece is built from t.S
                // back toward the end.
                partOfHaunch2.ShapeOfLower.Normal = -Vector;

                if (HaunchStyle2 == HaunchStyle.Haunch
                    || HaunchStyle2 == HaunchStyle.LevelHaunch)
                {
                    var distOftoToBreadth1 = to.E.Distance(t.S);
                    var distOfSlToBreadth2 = to.E.Distance(t.E);

                    double ratio1 = Calc.IsNearZero(distOftoToBreadth1) ? 1 : distOftoToBreadth1 / HaunchLength2WithOffsetOfBack;
                    double ratio2 = Calc.IsNearZero(distOfSlToBreadth2) ? 0 : distOfSlToBreadth2 / HaunchLength2WithOffsetOfBack;

                    var breadthOfHaunch1Expand = (Breadth2 - BreadthOfBeam) * ratio1;
                    // 【partOfHaunch2】==============❏
                    //                     ⎳       ⎳
                    //           【model】===========❏
                    //          ←            ←        ←
                    //                    distOfSlToBreadth2
                    //          ←               distOfSlToBreadth1
                    //          ←                          HaunchLength2

                    var breadthOfHaunch1 = BreadthOfBeam + breadthOfHaunch1Expand;

                    var backOfHaunch1Expand = (Back2WithOffsetOfBack - BackOfBeamWithOffsetOfBack) * ratio1;
                    var backOfBeamExpand = BackOfBeamWithOffsetOfBack + backOfHaunch1Expand;

                    // 【partOfHaunch2】  始端側の梁背面ベクトル（OffsetOfBack）分ずれた位置を基にする
                    partOfHaunch2.ShapeOfLower.Center = t.S - Normal * backOfBeamExpand / 2;
                    partOfHaunch2.ShapeOfLower.Height = backOfBeamExpand;
                    partOfHaunch2.Depth = d;
                    var backOfHaunch2Expand = (Back2WithOffsetOfBack - BackOfBeamWithOffsetOfBack) * ratio2;
                    var backOfBeam2Expand = BackOfBeamWithOffsetOfBack + backOfHaunch2Expand;

                    partOfHaunch2.HeightOfUpper = backOfBeam2Expand;
                    // The height-difference term is negated compared with the start haunch because
                    // this piece faces the other way.
                    partOfHaunch2.OffsetOfYVector = -(backOfBeam2Expand - backOfBeamExpand) * 0.5 - offsetOfHaunchBack;
                    partOfHaunch2.HideShapeOfUpper = true; // 梁上部を表示しない

                    if (HaunchStyle2 == HaunchStyle.LevelHaunch)
                    {
                        var yOffset = YVector * OffsetOfBreadth2 * ratio1;
                        partOfHaunch2.ShapeOfLower.Center += yOffset;
                        partOfHaunch2.ShapeOfLower.Width = breadthOfHaunch1;

                        // Same sideways interpolation as the start haunch, using Breadth2 and
                        // OffsetOfBreadth2.
                        partOfHaunch2.OffsetOfXVector = OffsetOfBreadth2 * ratio1;

                        if (ratio2 > 0)
                        {
                            var breadthOfHaunch2Expand = (Breadth2 - BreadthOfBeam) * ratio2;
                            partOfHaunch2.WidthOfUpper = (BreadthOfBeam + breadthOfHaunch2Expand);

                            var widthOfUpperHaunch2ExpandDiff = OffsetOfBreadth2 * ratio2;
                            partOfHaunch2.OffsetOfXVector -= widthOfUpperHaunch2ExpandDiff;

                        }

                    }
                }
                else if (HaunchStyle2 == HaunchStyle.Drop
                    || HaunchStyle2 == HaunchStyle.LevelDrop)
                {
                    //            【partOfHaunch2】==============❏
                    //                            ⎳           ⎳
                    //                  【model】===============❏
                    //          ←               ←        ←
                    //                       distOfSlToBreadth2
                    //          ←                  distOfSlToBreadth1
                    //          ←                             HaunchLength2

                    partOfHaunch2.ShapeOfLower.Center = t.S - Normal * Back2WithOffsetOfBack / 2;
                    // As at the start, a drop uses constant Back2 height with matching lower and
                    // upper faces.
                    partOfHaunch2.ShapeOfLower.Height = Back2WithOffsetOfBack;
                    partOfHaunch2.HeightOfUpper = Back2WithOffsetOfBack;
                    partOfHaunch2.OffsetOfYVector = -offsetOfHaunchBack;

                    if (HaunchStyle2 == HaunchStyle.LevelDrop)
                    {
                        var yOffset = YVector * OffsetOfBreadth2;
                        partOfHaunch2.ShapeOfLower.Center += yOffset;

                        partOfHaunch2.ShapeOfLower.Width = Breadth2;
                        partOfHaunch2.WidthOfUpper = Breadth2;
                    }
                }
                else
                {
                    // その他のハンチパターンは作成されない
                }

                // Unlike the start haunch, the main piece's centre is not moved here; only its
                // depth and back offset shrink, and its upper face follows hideFlag.
                model.Depth -= d;
                model.OffsetOfYVector -= offsetOfHaunchBack;
                model.HideShapeOfUpper = hideFlag;
            }

            // A main piece with zero, near-zero or negative remaining depth is not added. In that
            // case, a lone start or end haunch has its upper face shown again so its end stays
            // closed; with both haunches the faces stay hidden.
            if (!Calc.IsNearZero(model.Depth) && model.Depth > 0) prims.Add(model);
            else if (partOfHaunch1 != null)
            {
                if (partOfHaunch2 == null)
                {
                    partOfHaunch1.HideShapeOfUpper = false;
                }
            }
            else if (partOfHaunch2 != null)
            {
                partOfHaunch2.HideShapeOfUpper = false;
            }

            // Haunches are appended after the main piece whenever they were created, whatever
            // their style.
            if (partOfHaunch1 != null) prims.Add(partOfHaunch1);
            if (partOfHaunch2 != null) prims.Add(partOfHaunch2);

            return true;
        }
    }

}
