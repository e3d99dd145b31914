/*
 * Builds the drawable primitives for a diffuser in three layouts: a single register face, and two
 * liner variants. Each method reads sizes and flags from string properties and multiplies the
 * sizes by SingleScale when it is non-zero. It then decides whether the surface sees the part from
 * above and adds positioned solids to a new Primitives collection under string keys. The
 * from-above case uses IsGrobalSection or compares the part normal with the surface Z axis taken
 * through TransformReverseMatrix. In that case a footprint gets SetMarking, may be redrawn in
 * DiffuserHiddenPattern, and gets centre lines. The other cases build box, neck and face solids
 * according to the display flags.
 */
namespace ValleLia.Entities.Facility
{
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using Point = ValleLia.Math.Point;

    public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
    {
        /// <summary>
        /// Returns a new collection whose contents depend on two cases. In the first, the surface
        /// is not a Plan/FloorPlan type but faces the part normal; the method then returns early
        /// with only a top rectangle, its marking and optional centre lines. In the second, which
        /// covers every other surface, including Plan/FloorPlan, the box and the face slab are
        /// added according to their display flags. Sizes never need to be positive for the code to
        /// run; a zero size simply gives a flat or empty shape.
        /// </summary>
        private Primitives GetPrimitivesSingleRegister(IDrawingSurface drawingSurface)
        {
            Primitives primitives = new Primitives();

            // The parsed values feed the geometry as follows: l becomes each outline's Height, w
            // becomes its Width, and h becomes the box depth.
            double l = StringConvert.ToDouble(GetPropertyValue("縦サイズ"));
            double w = StringConvert.ToDouble(GetPropertyValue("横サイズ"));
            double h = StringConvert.ToDouble(GetPropertyValue("ボックス高さ"));
            string spice = GetPropertyValue("種別");
            bool boxDisp = StringConvert.ToBoolean(GetPropertyValue("ボックスの表示"));

            bool diffuserDisp = StringConvert.ToBoolean(GetPropertyValue("制気口の表示"));

            //メカドラプロパティのチェック
            if (!this.IsEnabledHaveBox())
            {
                // When the part cannot have a box, the stored display flags are overridden: the
                // face is always drawn and the box never is, so the method cannot come back empty
                // for such a part.
                diffuserDisp = true;
                boxDisp = false;
            }

            //サイズ倍率
            if (SingleScale != 0)//画一的サイズ変更
            {
                // A zero SingleScale leaves the property sizes as they are. Otherwise all three
                // sizes are multiplied, for example SingleScale 1.5 turns w = 400 into 600 and h =
                // 200 into 300.
                l = SingleScale * l;
                w = SingleScale * w;
                h = SingleScale * h;
            }

            // The box is built before any branch because the top-down branch reuses it as the
            // reference for the rectangle's centre and for SetMarking, even when the box itself is
            // not added.
            var box = new Cube();
            box.Depth = h;

            // The lower face is anchored at the alignment point, and the box extends from there by
            // Depth h. Normal and Vector fix the orientation of the Width and Height axes.
            box.ShapeOfLower.Center = this.PartsAlignmentInfo.Point;
            box.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
            box.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;

            box.ShapeOfLower.Width = w;
            box.ShapeOfLower.Height = l;

            //保温材を表示する場合は、保温材ハッチを表示する
            box.HatchStyle = InsulationThickness > 0 && IsInsulationDisp(drawingSurface) ? (short)1 : (short)0;

            // Plan and FloorPlan surfaces return true here and so skip the top-down rectangle
            // below, going straight to the box and face solids.
            bool isPlan = this.IsGrobalSection(drawingSurface);
            if (!isPlan)//平断面
            {
                //プランビューかどうかの判定
                //ダクトパーツはローカル変換を行うため、プランビューの他のオブジェクトと形状が異なるので、別途判定する
                var pWrvMatrix = drawingSurface.TransformReverseMatrix;
                // Carrying the surface Z axis through the reverse transform gives the viewing
                // direction in the part's frame. If the part normal is near that direction, the
                // part is seen from above even on a non-plan surface.
                var pNormal = Point.ZVector * pWrvMatrix;

                //平面図の場合
                if (this.PartsAlignmentInfo.Normal.IsNear(pNormal))
                {
                    // The rectangle has the same w by l size as the box, but it is centred on the
                    // box's upper face rather than on the alignment point.
                    var top = new ValleLia.Primitives.Rectangle();
                    top.Shape.Center = box.ShapeOfUpper.Center;
                    top.Shape.Normal = this.PartsAlignmentInfo.Normal;
                    top.Shape.Vector = this.PartsAlignmentInfo.Vector;
                    top.Shape.Height = l;
                    top.Shape.Width = w;
                    primitives.Add("Rectangle", top);

                    //記号サイズの設定
                    this.SetMarking(box, primitives, drawingSurface);

                    // ボックスまたはダクトを表示する
                    if (this.IsBoxOrDuctVisible(drawingSurface))
                    {
                        ///隠ぺい線かつ中心線に変更
                        foreach (var p in primitives.Values)
                        {
                            // The pattern is applied after SetMarking, so the marking primitives
                            // are repatterned as well. The centre lines are added afterwards and
                            // so keep their own pattern.
                            p.SetPenPattern(this.DiffuserHiddenPattern);
                        }
                    }

                    if (!(this.IsHideCenterLine(drawingSurface.ViewportID)))
                    {
                        // The centre lines span the face slab size rather than the box, for
                        // example a 600 by 400 box gives 630 by 430 lines, matching w2 and l2
                        // below.
                        this.CreateCenterLines(w + 30, l + 30, primitives);
                    }

                    // The early return means the box and the face slab are never added in this
                    // view, whatever their flags say.
                    return primitives;
                }
            }

            if (boxDisp)
            {
                // The box is kept under "Box" only when it is shown. It still served as the
                // reference object above even when it is not kept.
                primitives.Add("Box", box);
            }

            //制気口を作る
            if (diffuserDisp)
            {
                // The face slab is 10 deep, and its lower face is moved 10 back along the normal,
                // so it occupies the 10 units on the far side of the alignment point from where
                // the box starts.
                var box2 = new Cube();
                box2.Depth = 10;

                var n = this.PartsAlignmentInfo.Normal * 10;
                var c = this.PartsAlignmentInfo.Point - n;
                box2.ShapeOfLower.Center = c;
                box2.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                box2.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;

                // The slab is 30 larger than the box in each direction, for example w = 600 gives
                // w2 = 630.
                double w2 = w + 30;
                box2.ShapeOfLower.Width = w2;

                double l2 = l + 30;
                box2.ShapeOfLower.Height = l2;

                primitives.Add("Cube2", box2);

                // The marking goes on the face slab only when no box is drawn. When the box is
                // shown, this branch adds no marking at all.
                if (!boxDisp)
                {
                    this.SetMarking(box2, primitives, drawingSurface);
                }

                // Unlike the top-down branch, which checks only IsHideCenterLine, centre lines
                // here also require IsCenterLineDiaplay.
                if ((this.IsCenterLineDiaplay(drawingSurface)) && !(this.IsHideCenterLine(drawingSurface.ViewportID)))
                {
                    this.CreateCenterLines(w2, l2, primitives);
                }
            }

            // The collection may be empty when both display flags are false and the part was not
            // seen from above.
            return primitives;
        }

        /// <summary>
        /// Draws a liner layout from box width, length, box height, the top and side sizes of a
        /// notched box, the face height and the neck length. Plan/FloorPlan surfaces and surfaces
        /// facing the part normal both take the footprint branch. The other surfaces branch on the
        /// type property: one type value gets a face slab with either an under-cube or a
        /// neck-plus-box, while any other value gets a notched box and an optional face.
        /// </summary>
        private Primitives GetPrimitivesSingleLiner(IDrawingSurface drawingSurface)
        {
            var primitives = new Primitives();

            double width = StringConvert.ToDouble(this.GetPropertyValue("ボックスの幅"));
            double length = StringConvert.ToDouble(this.GetPropertyValue("長さ"));
            double boxHeight = StringConvert.ToDouble(this.GetPropertyValue("ボックス高さ"));
            double boxtopSize = StringConvert.ToDouble(this.GetPropertyValue("ボックス横サイズ(天端)"));
            double boxsideSize = StringConvert.ToDouble(this.GetPropertyValue("ボックス高さサイズ(側面)"));
            // This clamp keeps boxHeight - boxsideSize, the depth of the tapered part, from going
            // negative. For example, a box height of 100 with side 150 becomes 150, which gives
            // depth 0.
            if (boxHeight < boxsideSize)
            {
                boxHeight = boxsideSize;
            }

            double height_diff = StringConvert.ToDouble(this.GetPropertyValue("制気口の高さ"));
            double neck_length = StringConvert.ToDouble(this.GetPropertyValue("ネックの長さ"));

            string spice = this.GetPropertyValue("種別");
            bool boxdisp = StringConvert.ToBoolean(this.GetPropertyValue("ボックスの表示"));

            bool diffuserDisp = StringConvert.ToBoolean(this.GetPropertyValue("制気口の表示"));

            //メカドラプロパティのチェック
            if (!this.IsEnabledHaveBox())
            {
                diffuserDisp = true;
                boxdisp = false;

                // For parts that cannot have a box, the width comes from a different property, and
                // both width and length are grown by 30. The type branch's under-cube then
                // subtracts 30 again, so for example a raw value of 200 becomes 230 and then 200
                // again.
                width = StringConvert.ToDouble(this.GetPropertyValue("幅")) + 30;//ダミー情報を
                length = length + 30;
            }

            //サイズ倍率
            if (this.SingleScale != 0)//画一的サイズ変更
            {
                // Only width, length and boxHeight are scaled, while boxsideSize and boxtopSize
                // keep their property values. That is why the clamp is repeated: scale 0.5 turns a
                // box height of 200 into 100, which is then raised back to a side size of 150.
                width = this.SingleScale * width;
                length = this.SingleScale * length;
                boxHeight = this.SingleScale * boxHeight;
                if (boxHeight < boxsideSize)
                {
                    boxHeight = boxsideSize;
                }
            }

            //プランビューかどうかの判定
            //ダクトパーツはローカル変換を行うため、プランビューの他のオブジェクトと形状が異なるので、別途判定する
            bool isPlan = this.IsGrobalSection(drawingSurface);
            if (!isPlan)//平断面
            {
                // Here the facing test is stored in isPlan instead of returning early, so facing
                // surfaces share the footprint branch at the end with Plan/FloorPlan surfaces.
                var pwrvMatrix = drawingSurface.TransformReverseMatrix;
                var pNormal = Point.ZVector * pwrvMatrix;

                //平面図の場合
                isPlan = this.PartsAlignmentInfo.Normal.IsNear(pNormal);
            }

            if (!isPlan)
            {
                if (spice == "カームライン")
                {
                    if (diffuserDisp)
                    {
                        // For this type the face slab is 10 deep and sits 10 behind the alignment
                        // point, with length on the Width axis and width on the Height axis.
                        var upper = new Cube();
                        upper.Depth = 10;
                        upper.ShapeOfLower.Center = this.PartsAlignmentInfo.Point - this.PartsAlignmentInfo.Normal * 10;
                        upper.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                        upper.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                        upper.ShapeOfLower.Width = length;
                        upper.ShapeOfLower.Height = width;
                        primitives.Add("Cube1", upper);

                        if (!boxdisp)
                        {
                            // Without a box, a face body of depth height_diff starts at the
                            // alignment point, 30 smaller than the slab in each direction. For
                            // example, 1030 by 230 gives 1000 by 200.
                            var under = new Cube();
                            under.Depth = height_diff;
                            under.ShapeOfLower.Center = this.PartsAlignmentInfo.Point;
                            under.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                            under.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                            under.ShapeOfLower.Width = length - 30;
                            under.ShapeOfLower.Height = width - 30;
                            primitives.Add("Cube2", under);
                        }
                        else
                        {
                            // The box is notched only when the top is shorter than the length and
                            // the side is lower than the box height. For example, length 1000, top
                            // 600, side 150 and height 300 give a notch, while a top of 1000 gives
                            // a plain box.
                            if ((boxtopSize < length) && (boxsideSize < boxHeight))//ボックスを切り欠く処理をする
                            {
                                //ネック下部(ボックス高さとネック高さが等価)～ネック上部
                                var cube2 = new CubeLean();
                                // The box is stacked on the neck. The lower part (cube5) runs from
                                // neck_length to neck_length + boxsideSize, and the tapered part
                                // starts where it ends. The two faces that meet at that level are
                                // both hidden.
                                cube2.HideShapeOfLower = true;
                                cube2.Depth = boxHeight - boxsideSize;
                                cube2.ShapeOfLower.Center = this.PartsAlignmentInfo.Point + this.PartsAlignmentInfo.Normal * (neck_length + boxsideSize);
                                cube2.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                                cube2.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                                cube2.ShapeOfLower.Width = length;
                                cube2.ShapeOfLower.Height = width;
                                // Only the Width of the upper face narrows, to boxtopSize, while
                                // its Height stays width. The taper therefore runs along the
                                // length direction alone.
                                cube2.WidthOfUpper = boxtopSize;
                                cube2.HeightOfUpper = width;
                                primitives.Add("Cube4", cube2);

                                //天端
                                var cube5 = new Cube();
                                cube5.HideShapeOfUpper = true;
                                cube5.Depth = boxsideSize;
                                cube5.ShapeOfLower.Center = this.PartsAlignmentInfo.Point + this.PartsAlignmentInfo.Normal * neck_length;
                                cube5.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                                cube5.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                                cube5.ShapeOfLower.Width = length;
                                cube5.ShapeOfLower.Height = width;
                                primitives.Add("Cube2", cube5);
                            }
                            else
                            {
                                //ネック下部(ボックス高さとネック高さが等価)～ネック上部
                                var cube2 = new Cube();
                                // A plain box of full boxHeight sits directly on top of the neck,
                                // which ends at neck_length along the normal.
                                cube2.Depth = boxHeight;
                                cube2.ShapeOfLower.Center = this.PartsAlignmentInfo.Point + this.PartsAlignmentInfo.Normal * neck_length;
                                cube2.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                                cube2.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                                cube2.ShapeOfLower.Width = length;
                                cube2.ShapeOfLower.Height = width;
                                primitives.Add("Cube2", cube2);
                            }

                            // The neck fills the span from the alignment point up to neck_length,
                            // with 30 taken off each direction. It is added for both box shapes.
                            var cube3 = new Cube();
                            cube3.Depth = neck_length;
                            cube3.ShapeOfLower.Center = this.PartsAlignmentInfo.Point;
                            cube3.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                            cube3.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                            cube3.ShapeOfLower.Width = length - 30;
                            cube3.ShapeOfLower.Height = width - 30;
                            primitives.Add("Cube3", cube3);
                        }
                    }
                    else
                    {
                        // With the face hidden, the box starts at the alignment point itself,
                        // because there is no neck offset in this branch.
                        if (boxdisp)
                        {
                            if ((boxtopSize < length) && (boxsideSize < boxHeight))//ボックスを切り欠く処理をする
                            {
                                var cube2 = new CubeLean();
                                cube2.HideShapeOfLower = true;
                                cube2.Depth = boxHeight - boxsideSize;
                                // The tapered part begins at boxsideSize, directly above the
                                // straight part (cube3), which runs from the alignment point.
                                cube2.ShapeOfLower.Center = this.PartsAlignmentInfo.Point + this.PartsAlignmentInfo.Normal * boxsideSize;
                                cube2.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                                cube2.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                                cube2.ShapeOfLower.Width = length;
                                cube2.ShapeOfLower.Height = width;
                                cube2.WidthOfUpper = boxtopSize;
                                cube2.HeightOfUpper = width;
                                primitives.Add("Cube4", cube2);

                                var cube3 = new Cube();
                                cube3.HideShapeOfUpper = true;
                                cube3.Depth = boxsideSize;//Y方向
                                cube3.ShapeOfLower.Center = this.PartsAlignmentInfo.Point;
                                cube3.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                                cube3.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                                cube3.ShapeOfLower.Width = length;
                                cube3.ShapeOfLower.Height = width;
                                primitives.Add("Cube3", cube3);
                            }
                            else
                            {
                                var cube2 = new Cube();
                                cube2.Depth = boxHeight;
                                cube2.ShapeOfLower.Center = this.PartsAlignmentInfo.Point;
                                cube2.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                                cube2.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                                cube2.ShapeOfLower.Width = length;
                                cube2.ShapeOfLower.Height = width;
                                primitives.Add("Cube2", cube2);
                            }
                        }
                    }
                }
                else
                {
                    if (boxdisp)
                    {
                        // For other types the box is always built in two parts, with no size
                        // check. When the height equals the side size, the tapered part has depth
                        // 0.
                        var cube2 = new CubeLean();
                        cube2.HideShapeOfLower = true;
                        cube2.Depth = boxHeight - boxsideSize;
                        cube2.ShapeOfLower.Center = this.PartsAlignmentInfo.Point + this.PartsAlignmentInfo.Normal * boxsideSize;
                        cube2.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                        cube2.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                        cube2.ShapeOfLower.Width = length;
                        cube2.ShapeOfLower.Height = width;
                        cube2.WidthOfUpper = boxtopSize;
                        cube2.HeightOfUpper = width;
                        primitives.Add("Cube4", cube2);

                        var cube3 = new Cube();
                        // The straight part's upper face is hidden only when a tapered part sits
                        // on it. When the height equals the side size, for example both 150, that
                        // face is drawn as the box top.
                        if (boxHeight != boxsideSize)
                        {
                            cube3.HideShapeOfUpper = true;
                        }
                        cube3.Depth = boxsideSize;
                        cube3.ShapeOfLower.Center = this.PartsAlignmentInfo.Point;
                        cube3.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                        cube3.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                        cube3.ShapeOfLower.Width = length;
                        cube3.ShapeOfLower.Height = width;
                        primitives.Add("Cube2", cube3);

                        if (diffuserDisp)
                        {
                            //高さ10で表示
                            var cube1 = new Cube();
                            cube1.Depth = 10;

                            // The face slab sits 10 behind the alignment point and is 30 larger
                            // than the box, for example 1000 by 300 gives 1030 by 330.
                            var n = this.PartsAlignmentInfo.Normal * 10;
                            var c = this.PartsAlignmentInfo.Point - n;
                            cube1.ShapeOfLower.Center = c;
                            cube1.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                            cube1.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                            cube1.ShapeOfLower.Width = length + 30;
                            cube1.ShapeOfLower.Height = width + 30;

                            primitives.Add("Cube3", cube1);
                        }
                    }
                    else if (diffuserDisp)
                    {
                        //制気口のサイズ表示
                        var pWrvMatrix2 = drawingSurface.TransformReverseMatrix;
                        // The part normal is compared with the surface X axis and then with its Y
                        // axis, both carried through the reverse transform. The flat outline below
                        // is used only when the normal is near neither axis.
                        var pNormal2 = Point.XVector * pWrvMatrix2;

                        if (!this.PartsAlignmentInfo.Normal.IsNear(pNormal2))
                        {
                            var pWrvMatrix1 = drawingSurface.TransformReverseMatrix;
                            var pNormal1 = Point.YVector * pWrvMatrix1;

                            if (!this.PartsAlignmentInfo.Normal.IsNear(pNormal1))
                            {
                                var cube1 = new Cube();
                                // A depth of 0 makes this a flat outline, and SetMarking is
                                // attached to it instead of to a solid.
                                cube1.Depth = 0;
                                cube1.ShapeOfLower.Center = this.PartsAlignmentInfo.Point;
                                cube1.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                                cube1.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                                cube1.ShapeOfLower.Width = length;
                                cube1.ShapeOfLower.Height = width;
                                primitives.Add("Cube7", cube1);

                                this.SetMarking(cube1, primitives, drawingSurface);
                                // This return skips the face body and slab built below, so this
                                // view gets only the outline and its marking.
                                return primitives;
                            }
                        }

                        var cube2 = new Cube();
                        // When the normal is near the X or Y axis, a face body of height_diff is
                        // drawn at full size. A slab 30 larger sits 10 behind it.
                        cube2.Depth = height_diff;
                        cube2.ShapeOfLower.Center = this.PartsAlignmentInfo.Point;
                        cube2.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                        cube2.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                        cube2.ShapeOfLower.Width = length;
                        cube2.ShapeOfLower.Height = width;
                        primitives.Add("Cube5", cube2);

                        var cube3 = new Cube();
                        cube3.Depth = 10;

                        var n = this.PartsAlignmentInfo.Normal * 10;
                        var c = this.PartsAlignmentInfo.Point - n;
                        cube3.ShapeOfLower.Center = c;
                        cube3.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                        cube3.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                        cube3.ShapeOfLower.Width = length + 30;
                        cube3.ShapeOfLower.Height = width + 30;

                        primitives.Add("Cube6", cube3);
                    }
                }
            }
            else
            {
                //プランビューの場合
                var cube1 = new Cube();
                // Unlike the other branches, this footprint slab starts at the alignment point
                // without the 10 offset. The marking is applied before the pattern change, and the
                // centre lines after it.
                cube1.Depth = 10;
                cube1.ShapeOfLower.Center = this.PartsAlignmentInfo.Point;
                cube1.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                cube1.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                cube1.ShapeOfLower.Width = length;
                cube1.ShapeOfLower.Height = width;
                primitives.Add("Cube1", cube1);

                this.SetMarking(cube1, primitives, drawingSurface);

                // ボックスまたはダクトを表示する
                if (this.IsBoxOrDuctVisible(drawingSurface))
                {
                    ///隠ぺい線かつ中心線に変更
                    foreach (var p in primitives.Values)
                    {
                        p.SetPenPattern(this.DiffuserHiddenPattern);
                    }
                }

                if (this.IsHideCenterLine(drawingSurface.ViewportID) == false)
                {
                    // The centre lines here use length by width, with no +30 margin, so they match
                    // this footprint exactly.
                    this.CreateCenterLines(length, width, primitives);
                }
            }

            return primitives;
        }

        /// <summary>
        /// Draws only the face parts and never a box or neck. It uses the property read into half
        /// as the cross size, with length along the other axis. As in the liner method, the surface
        /// is first tested for a top-down view. In side views it draws either a flat marked outline
        /// or a face body with a slab. Centre lines follow in both cases.
        /// </summary>
        private Primitives GetPrimitivesSingleLiner2(IDrawingSurface drawingSurface)
        {
            var primitives = new Primitives();

            double width = StringConvert.ToDouble(this.GetPropertyValue("ボックスの幅"));
            double length = StringConvert.ToDouble(this.GetPropertyValue("長さ"));
            double boxHeight = StringConvert.ToDouble(this.GetPropertyValue("ボックス高さ"));
            double boxtopSize = StringConvert.ToDouble(this.GetPropertyValue("ボックス横サイズ(天端)"));
            double boxsideSize = StringConvert.ToDouble(this.GetPropertyValue("ボックス高さサイズ(側面)"));
            double height_diff = StringConvert.ToDouble(this.GetPropertyValue("制気口の高さ"));
            double neck_length = StringConvert.ToDouble(this.GetPropertyValue("ネックの長さ"));

            string spice = this.GetPropertyValue("種別");
            bool boxdisp = StringConvert.ToBoolean(this.GetPropertyValue("ボックスの表示"));
            bool diffuserDisp = StringConvert.ToBoolean(this.GetPropertyValue("制気口の表示"));

            // Only half, length and boxHeight are scaled. Of these, the solids below use only half
            // and length.
            double half = StringConvert.ToDouble(this.GetPropertyValue("幅"));

            //サイズ倍率
            if (this.SingleScale != 0)//画一的サイズ変更
            {
                half = this.SingleScale * half;
                length = this.SingleScale * length;
                boxHeight = this.SingleScale * boxHeight;
            }

            //プランビューかどうかの判定
            //ダクトパーツはローカル変換を行うため、プランビューの他のオブジェクトと形状が異なるので、別途判定する
            bool isPlan = this.IsGrobalSection(drawingSurface);
            if (!isPlan)
            {
                var pwrvMatrix = drawingSurface.TransformReverseMatrix;
                var pNormal = Point.ZVector * pwrvMatrix;

                //平面図の場合
                isPlan = this.PartsAlignmentInfo.Normal.IsNear(pNormal);
            }

            if (!isPlan)
            {
                // Instead of returning early after the flat outline, this flag lets the
                // centre-line step below still run when the outline was drawn.
                bool isMarked = false;

                var pWrvMatrix2 = drawingSurface.TransformReverseMatrix;
                var pNormal2 = Point.XVector * pWrvMatrix2;

                if (!this.PartsAlignmentInfo.Normal.IsNear(pNormal2))//カームラインxz ただのカートリッジ
                {
                    var pWrvMatrix1 = drawingSurface.TransformReverseMatrix;
                    var pNormal1 = Point.YVector * pWrvMatrix1;

                    // The same axis test as in the liner method: a normal near neither surface
                    // axis gets a depth-0 outline with its marking.
                    if (!this.PartsAlignmentInfo.Normal.IsNear(pNormal1))
                    {
                        var cube1 = new Cube();
                        cube1.Depth = 0;
                        cube1.ShapeOfLower.Center = this.PartsAlignmentInfo.Point;
                        cube1.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                        cube1.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                        cube1.ShapeOfLower.Width = length;
                        cube1.ShapeOfLower.Height = half;
                        primitives.Add("Cube7", cube1);

                        this.SetMarking(cube1, primitives, drawingSurface);
                        isMarked = true;
                    }
                }

                if (!isMarked)
                {
                    var cube2 = new Cube();
                    // The sizes here are reversed compared with the liner method: the face body is
                    // 30 smaller and the slab is full size. For example, length 1000 and half 300
                    // give a 970 by 270 face and a 1000 by 300 slab.
                    cube2.Depth = height_diff;
                    cube2.ShapeOfLower.Center = this.PartsAlignmentInfo.Point;
                    cube2.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                    cube2.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                    cube2.ShapeOfLower.Width = length - 30;//制気口
                    cube2.ShapeOfLower.Height = half - 30;//制気口
                    primitives.Add("Cube5", cube2);

                    ///天井面
                    var cube1 = new Cube();
                    cube1.Depth = 10;

                    var n = this.PartsAlignmentInfo.Normal * 10;
                    var c = this.PartsAlignmentInfo.Point - n;
                    cube1.ShapeOfLower.Center = c;
                    cube1.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                    cube1.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                    cube1.ShapeOfLower.Width = length;
                    cube1.ShapeOfLower.Height = half;

                    primitives.Add("Cube6", cube1);
                }

                // In side views the centre lines need both checks to pass, and they are sized to
                // the full length by half.
                if (this.IsCenterLineDiaplay(drawingSurface))
                {
                    if (this.IsHideCenterLine(drawingSurface.ViewportID) == false)
                    {
                        this.CreateCenterLines(length, half, primitives);
                    }
                }
            }
            else
            {
                // The footprint branch matches the liner method's, with half used as the cross
                // size.
                var cube1 = new Cube();
                cube1.Depth = 10;
                cube1.ShapeOfLower.Center = this.PartsAlignmentInfo.Point;
                cube1.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
                cube1.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                cube1.ShapeOfLower.Width = length;
                cube1.ShapeOfLower.Height = half;
                primitives.Add("Cube1", cube1);

                this.SetMarking(cube1, primitives, drawingSurface);

                // ボックスまたはダクトを表示する
                if (this.IsBoxOrDuctVisible(drawingSurface))
                {
                    ///隠ぺい線かつ中心線に変更
                    foreach (var p in primitives.Values)
                    {
                        p.SetPenPattern(this.DiffuserHiddenPattern);
                    }
                }

                if (this.IsHideCenterLine(drawingSurface.ViewportID) == false)
                {
                    this.CreateCenterLines(length, half, primitives);
                }
            }

            return primitives;
        }
        /// <summary>
        /// Whether the surface is a plan drawing as a whole (the plan or floor plan), where the
        /// outlet is drawn from above whatever way its own alignment turns it.
        /// </summary>
        private bool IsGrobalSection(IDrawingSurface drawingSurface)
        {
            // A null surface counts as not a plan, and only the two listed surface types return
            // true.
            return drawingSurface != null &&
                (drawingSurface.Type == DrawingSurfaceType.Plan || drawingSurface.Type == DrawingSurfaceType.FloorPlan);
        }
    }
}
