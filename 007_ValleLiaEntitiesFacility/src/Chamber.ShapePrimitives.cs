/*
 * Builds the drawing primitives for a chamber-type part and manages its connection items.
 * GetPrimitivesCube draws a plain box, and GetPrimitivesCubeLean draws a notched box whose
 * dimensions and rotation come from NotchType and NotchDirection. GetPrimitivesConnectingDuct
 * draws a tapered duct toward connection item 1, plus flange primitives when the view is
 * double-line. Each of these methods reads the shared alignment info, size and insulation fields
 * and the hatch settings in DrawingSettings, and returns a keyed Primitives collection.
 * CreateConnectingDuctChainedItem and FindChainedItemCube create or renumber connection items, and
 * both hand the result to UpdateChainedItem.
 */
using System;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Entities.FacilityItems;
using ValleLia.Shading;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 風室
    /// </summary>
    public partial class Chamber : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IModifyOnAxis
    {
        #region メソッド

        /// <summary>
        /// 接続ダクトの情報を作成する
        /// </summary>
        /// <param name="w1">幅サイズ（接続口）</param>
        /// <param name="h1">高さサイズ（接続口）</param>
        /// <param name="offsetVector">オフセットベクトル</param>
        private void CreateConnectingDuctChainedItem(double w1, double h1, Point offsetVector)
        {
            // If an entry exists at index 1, a new ChainedItem is filled from it with Copy,
            // adjusted and passed to UpdateChainedItem. Otherwise a fresh item is built and
            // stored.
            if (ChainedItems != null &&
                ChainedItems.Count > 0 && ChainedItems[1] != null)
            {
                if (ChainedItems[1] != null)
                {
                    var item = ChainedItems[1];
                    var item2 = new ChainedItem();
                    item2.Copy(item);
                    // A width or height of zero or less keeps the copied value, so a caller can
                    // pass 0 to change only one dimension.
                    if (w1 > 0)
                        item2.Size.Value1 = w1;
                    if (h1 > 0)
                        item2.Size.Value2 = h1;
                    // In both branches the item sits at the alignment point shifted by
                    // offsetVector.
                    item2.Point = this.PartsAlignmentInfo.Point + offsetVector;
                    UpdateChainedItem(item2);
                }
            }
            else
            {
                // Backup runs only on this creation path, before the collection may be replaced.
                // The update branch above never calls it.
                Backup();
                if (ChainedItems == null || ChainedItems.Count == 0)
                {
                    ChainedItems = new ChainedItems();
                }

                var item = new ChainedItem();
                item.Size = new Size();
                // The size category comes from the part's system data under the
                // connection-port-type key. It is not a fixed value.
                item.Size.Category = get_PartsSystemData("接続口種類");
                item.Size.Value1 = w1;
                item.Size.Value2 = h1;
                // The item points opposite to the part's alignment vector and uses number 1, the
                // number that get_ChainedItem(1) reads in GetPrimitivesConnectingDuct.
                item.Vector = -this.PartsAlignmentInfo.Vector;
                item.Normal = this.PartsAlignmentInfo.Normal;
                item.No = 1;
                item.Point = this.PartsAlignmentInfo.Point + offsetVector;
                item.ConnectEnd = true;
                UpdateChainedItem(item);
            }

        }

        /// <summary>
        /// 複線を指定している場合、エンド用で接続する接続ダクトを表すプリミティブを返す
        /// </summary>
        /// <param name="drawingSurface">描画対象</param>
        /// <param name="single">単線かどうか</param>
        /// <returns>プリミティブコレクションを返す</returns>
        private ValleLia.Primitives.Primitives GetPrimitivesConnectingDuct(IDrawingSurface drawingSurface, bool single)
        {
            // If there is no item 1, or it has no Size, the collection is returned empty.
            var primitives = new ValleLia.Primitives.Primitives();
            var chainedItem = get_ChainedItem(1);
            
            if (chainedItem != null && chainedItem.Size != null)
            {
                double flangeSize = 0;
                double flangeThick = 0;
                double flangeMarginSize = 0;
                bool T16flange = false;
                // In the single-line case the flange values stay 0, so no length is removed for
                // flanges and the upper face of the duct stays visible.
                if (!single)
                {
                    //複線の場合はエンド用の接続ダクトを作成
                    T16flange = true;

                    GetFlangeSize(chainedItem, ref flangeSize, ref flangeThick, ref flangeMarginSize);
                    CreateFlangePrimitiveWithT16(primitives, "Flange", chainedItem, drawingSurface);
                }

                var shape = new CubeLean();
                // The lower face starts half of WidthSize back along the port vector and half of
                // DepthSize along the part normal. It lies perpendicular to the port vector, with
                // HeightSize across and DepthSize up. The upper face takes the port's W and H, so
                // the shape tapers from the part outline to the port size.
                shape.ShapeOfLower.Center =
                    this.PartsAlignmentInfo.Point
                        - chainedItem.Vector * (WidthSize / 2)
                        + this.PartsAlignmentInfo.Normal * (DepthSize / 2);
                shape.ShapeOfLower.Normal = chainedItem.Vector;
                shape.ShapeOfLower.Vector = -chainedItem.YVector;
                shape.ShapeOfLower.Width = HeightSize;
                shape.ShapeOfLower.Height = DepthSize;
                shape.Depth = WidthSize - flangeSize;
                shape.WidthOfUpper = chainedItem.Size.W;
                shape.HeightOfUpper = chainedItem.Size.H;
                shape.HideShapeOfUpper = T16flange;
                // The straight run is the depth less one more flange, capped at WidthSize2. For
                // example, with WidthSize 500 and flange 30, the depth is 470 and the run is 440.
                // A WidthSize2 of 600 keeps 440, while a WidthSize2 of 200 gives 200.
                var straightOfLower = shape.Depth - flangeSize;
                if (straightOfLower < this.WidthSize2)
                    shape.StraightOfLower = shape.Depth - flangeSize;
                else
                    shape.StraightOfLower = this.WidthSize2;

                // Both offsets split the vector from the lower-face center to chainedItem.Project
                // of that center along the lower face's two axes. This shifts the upper face so
                // that it lines up with the port instead of staying centered.
                shape.OffsetOfXVector = (chainedItem.Project(shape.ShapeOfLower.Center) - shape.ShapeOfLower.Center).ComponentsOfVector(shape.ShapeOfLower.Vector);
                shape.OffsetOfYVector = (chainedItem.Project(shape.ShapeOfLower.Center) - shape.ShapeOfLower.Center).ComponentsOfVector(shape.ShapeOfLower.YVector);

                // The view direction is the screen Z axis mapped back through the surface's
                // reverse transform.
                var viewDirection = Point.ZVector * drawingSurface.TransformReverseMatrix;
                if (viewDirection.IsParallel(this.YVector))
                {
                    //平面図または底面図の場合で、向きが高さサイズの方向と並行している
                    shape.ShowEdgeLineOfPassAlways = true;
                }

                // When insulated, the same hatch style, pitch and width go onto the duct shape and
                // onto every primitive already collected, which are the flanges.
                if (this.InsulationThickness > 0 && IsInsulation)
                {
                    shape.HatchStyle = (short)(IsInsulationDisp(drawingSurface) ? 1 : 0);
                    shape.HatchPitch = this.DrawingSettings.GetSingle("StaticSettings.Facility.ConnectingDuctHatchPitch", 1);
                    shape.HatchWidth = this.DrawingSettings.GetInt16("StaticSettings.Facility.ConnectingDuctHatchWidth", 1);
                    foreach (var key in primitives.Keys)
                    {
                        var p = primitives[key];
                        p.SetHatchStyle((short)(IsInsulationDisp(drawingSurface) ? 1 : 0));
                        p.SetHatchPitch(this.DrawingSettings.GetSingle("StaticSettings.Facility.ConnectingDuctHatchPitch", 1));
                        p.SetHatchWidth(this.DrawingSettings.GetInt16("StaticSettings.Facility.ConnectingDuctHatchWidth", 1));
                    }

                    if (!this.canSingleDepiction(drawingSurface))
                    {
                        var shape2 = new CubeLean();
                        shape2.Copy(shape);
                        shape2.HatchStyle = 0;
                        shape2.PenPattern = this.Database.PipeCenterLine.InsulationPenPattern;
                        // For outer insulation with thickness t, each cross-section grows by 2t.
                        // The straight run grows by t, the depth grows by t plus the flange
                        // thickness, and the start moves back by t. For example, with t 25 and
                        // flange 3, a 300×200 face becomes 350×250 and a depth of 470 becomes 498.
                        if (this.InsulationType == true)
                        {
                            shape2.ShapeOfLower.Width += InsulationThickness * 2;
                            shape2.ShapeOfLower.Height += InsulationThickness * 2;
                            shape2.WidthOfUpper += InsulationThickness * 2;
                            shape2.HeightOfUpper += InsulationThickness * 2;
                            shape2.StraightOfLower = InsulationThickness + shape2.StraightOfLower;
                            shape2.StraightOfUpper += flangeThick;
                            shape2.Depth += InsulationThickness + flangeThick;
                            shape2.ShapeOfLower.Center -= shape2.ShapeOfLower.Normal * InsulationThickness;
                        }
                        else
                        {
                            // Inner insulation shrinks the copy by the same amounts only when
                            // IsShowInnerInsulation is set. Otherwise the outline keeps the duct's
                            // own dimensions and differs only in pen and hidden-line settings.
                            if (this.Database.PipeCenterLine.IsShowInnerInsulation)
                            {
                                shape2.ShapeOfLower.Width -= InsulationThickness * 2;
                                shape2.ShapeOfLower.Height -= InsulationThickness * 2;
                                shape2.WidthOfUpper -= InsulationThickness * 2;
                                shape2.HeightOfUpper -= InsulationThickness * 2;
                                shape2.StraightOfLower = shape2.StraightOfLower - InsulationThickness;
                                shape2.StraightOfUpper += flangeThick;
                                shape2.Depth = shape2.Depth + (flangeThick - InsulationThickness);
                                shape2.ShapeOfLower.Center += shape2.ShapeOfLower.Normal * InsulationThickness;
                                shape2.HL_NotHiddenInEntity = true;
                            }
                        }
                        // These pen and hidden-line settings apply to the insulation outline
                        // whichever branch ran above.
                        shape2.PenWidth = this.Database.PipeCenterLine.InsulationPenWidth;
                        shape2.NoneShowPart = false;
                        shape2.HL_NoneHideMesh = true;
                        shape2.HL_NoneCrossLineMesh = true;
                        shape2.HL_NoneHideMeshInEntity = true;
                        shape2.HL_NoneCrossLineMeshInEntity = true;

                        primitives.Add("Insulation", shape2);
                    }
                }
                else
                {
                    // Without insulation, hatching still appears when a thickness is set and
                    // insulation display is on. In this branch the flange primitives get no hatch
                    // settings.
                    shape.HatchStyle = (short)(InsulationThickness > 0 && IsInsulationDisp(drawingSurface) ? 1 : 0);
                    shape.HatchPitch = this.DrawingSettings.GetSingle("StaticSettings.Facility.ConnectingDuctHatchPitch", 1);
                    shape.HatchWidth = this.DrawingSettings.GetInt16("StaticSettings.Facility.ConnectingDuctHatchWidth", 1);
                }

                // The T16 hatch overrides the settings above on the duct and on every collected
                // primitive except the insulation outline.
                if (T16)
                {
                    SetT16Hatch(shape);

                    foreach (var key in primitives.Keys)
                    {
                        if ("Insulation" != key)
                            SetT16Hatch(primitives[key]);
                    }
                }
                // The duct shape is added after the loops above, so it receives its hatch only
                // through the direct assignments.
                primitives.Add("ConnectingDuct", shape);

                // GC.KeepAlive keeps this object reachable until the collection is complete.
                GC.KeepAlive(this);
                
                return primitives;
            }

            return primitives;
        }

        /// <summary>
        /// キューブのプリミティブを取得する
        /// </summary>
        /// <param name="drawingSurface">描画対象</param>
        /// <returns>プリミティブ集合を返す</returns>
        private ValleLia.Primitives.Primitives GetPrimitivesCube(IDrawingSurface drawingSurface)
        {
            // The value true in InsulationType means insulation on the outside, as the branches
            // below show.
            bool insulationTypeUp = true;
            
            var cube = new Cube();

            cube.HideShapeOfLower = false;
            cube.HideShapeOfUpper = false;

            //共通の属性
            cube.ShapeOfLower.Center = this.PartsAlignmentInfo.Point;
            cube.ShapeOfLower.Normal = this.PartsAlignmentInfo.Normal;
            cube.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;

            // There are three sizing paths. Parts that are neither a duct box nor a chamber use
            // their plain size with no hatch. Non-cardboard boxes and chambers follow the
            // insulation rules. Cardboard ones add the duct thickness on every side and always
            // hatch.
            if (!this.IsDuctBox() && !this.IsChamber())
            {
                cube.ShapeOfLower.Width = WidthSize;
                cube.ShapeOfLower.Height = HeightSize;
                cube.Depth = DepthSize;

                cube.HatchStyle = 0;
            }
            else if (!this.IsCardboardDuctBox() && !this.IsCardboardChamber())
            {
                if (InsulationThickness > 0 && IsInsulation)
                {
                    //インシュレーション有り
                    if (!IsOldInsulationType())
                    {
                        //インシュレーション部分は分離しない
                        cube.ShapeOfLower.Width = WidthSize;
                        cube.ShapeOfLower.Height = HeightSize;
                        cube.Depth = DepthSize;

                        cube.HatchStyle = (short)(IsInsulationDisp(drawingSurface) ? 1 : 0); //ハッチング有

                        // Duct boxes read the Box hatch keys and all other parts read the Chamber
                        // keys. The same choice repeats in each branch below.
                        if (IsDuctBox())
                        {
                            cube.HatchPitch = this.DrawingSettings.GetSingle("StaticSettings.Facility.BoxHatchPitch", 1);
                            cube.HatchWidth = this.DrawingSettings.GetInt16("StaticSettings.Facility.BoxHatchWidth", 1);
                        }
                        else
                        {
                            cube.HatchPitch = this.DrawingSettings.GetSingle("StaticSettings.Facility.ChamberHatchPitch", 1);
                            cube.HatchWidth = this.DrawingSettings.GetInt16("StaticSettings.Facility.ChamberHatchWidth", 1);
                        }
                    }
                    else
                    {
                        //インシュレーション部分は分離する
                        if (InsulationType == insulationTypeUp)
                        {
                            //外側にインシュレーションを配置する
                            //実体寸法にインシュレーションを加算
                            cube.ShapeOfLower.Width = WidthSize + InsulationThickness * 2;
                            cube.ShapeOfLower.Height = HeightSize + InsulationThickness * 2;
                            cube.Depth = DepthSize + InsulationThickness * 2;
                        }
                        else
                        {
                            //内側にインシュレーションを配置する
                            //実体寸法のまま
                            cube.ShapeOfLower.Width = WidthSize;
                            cube.ShapeOfLower.Height = HeightSize;
                            cube.Depth = DepthSize;
                        }

                        cube.HatchStyle = (short)(IsInsulationDisp(drawingSurface) ? 1 : 0); //ハッチング有
                        if (IsDuctBox())
                        {
                            cube.HatchPitch = this.DrawingSettings.GetSingle("StaticSettings.Facility.BoxHatchPitch", 1);
                            cube.HatchWidth = this.DrawingSettings.GetInt16("StaticSettings.Facility.BoxHatchWidth", 1);
                        }
                        else
                        {
                            cube.HatchPitch = this.DrawingSettings.GetSingle("StaticSettings.Facility.ChamberHatchPitch", 1);
                            cube.HatchWidth = this.DrawingSettings.GetInt16("StaticSettings.Facility.ChamberHatchWidth", 1);
                        }
                    }
                }
                else
                {
                    //インシュレーション無し
                    cube.ShapeOfLower.Width = WidthSize;
                    cube.ShapeOfLower.Height = HeightSize;
                    cube.Depth = DepthSize;

                    // With IsInsulation off, hatching can still appear when a thickness is set and
                    // insulation display is on.
                    cube.HatchStyle = (short)(InsulationThickness > 0 && IsInsulationDisp(drawingSurface) ? 1 : 0); //ハッチング
                    if (IsDuctBox())
                    {
                        cube.HatchPitch = this.DrawingSettings.GetSingle("StaticSettings.Facility.BoxHatchPitch", 1);
                        cube.HatchWidth = this.DrawingSettings.GetInt16("StaticSettings.Facility.BoxHatchWidth", 1);
                    }
                    else
                    {
                        cube.HatchPitch = this.DrawingSettings.GetSingle("StaticSettings.Facility.ChamberHatchPitch", 1);
                        cube.HatchWidth = this.DrawingSettings.GetInt16("StaticSettings.Facility.ChamberHatchWidth", 1);
                    }
                }
            }
            else
            {
                // With a duct thickness of 10, for example, a 400×300×200 part is drawn
                // 420×320×220.
                var thickness = GetDuctThickness();
                var t = thickness * 2;
                cube.ShapeOfLower.Width = WidthSize + t;
                cube.ShapeOfLower.Height = HeightSize + t;
                cube.Depth = DepthSize + t;
                cube.HatchStyle = 1; 
                if (IsDuctBox())
                {
                    cube.HatchPitch = this.DrawingSettings.GetSingle("StaticSettings.Facility.BoxHatchPitch", 1);
                    cube.HatchWidth = this.DrawingSettings.GetInt16("StaticSettings.Facility.BoxHatchWidth", 1);
                }
                else
                {
                    cube.HatchPitch = this.DrawingSettings.GetSingle("StaticSettings.Facility.ChamberHatchPitch", 1);
                    cube.HatchWidth = this.DrawingSettings.GetInt16("StaticSettings.Facility.ChamberHatchWidth", 1);
                }
            }

            // The T16 hatch replaces whichever hatch settings were chosen above.
            if (T16)
                SetT16Hatch(cube);

            ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();
            // The key depends on the part kind, tested in this order with the first match winning.
            // Anything unmatched is keyed "Chamber".
            if (IsDuctBox())
            {
                primitives.Add("Box", cube);
            }
            else if (IsElBox())
            {
                primitives.Add("ElBox", cube);
            }
            else if (IsBsUnit())
            {
                primitives.Add("BsUnit", cube);
            }
            else if (IsRefrigerantHeader())
            {
                primitives.Add("RefrigerantHeader", cube);
            }
            else if (IsSplitController())
            {
                primitives.Add("SplitController", cube);
            }
            else
            {
                primitives.Add("Chamber", cube);
            }

            //外形にインシュレーションを含まない場合のインシュレーション部分の表現
            if (this.IsMetalDuctBox() || this.IsMetalChamber())
            {
                if (InsulationThickness > 0 && IsInsulation && !canSingleDepiction(drawingSurface))
                {
                    var shape2 = new Cube();
                    shape2.Copy(cube);
                    shape2.HatchStyle = 0;
                    shape2.PenPattern = this.Database.PipeCenterLine.InsulationPenPattern;
                    if (this.InsulationType == true)
                    {
                        shape2.ShapeOfLower.Width = WidthSize + InsulationThickness * 2;
                        shape2.ShapeOfLower.Height = HeightSize + InsulationThickness * 2;
                        shape2.Depth = DepthSize + InsulationThickness * 2;
                        shape2.ShapeOfLower.Center -= shape2.ShapeOfLower.Normal * InsulationThickness;
                    }
                    else
                    {
                        // Without IsShowInnerInsulation, the outline keeps the cube's dimensions
                        // and changes only its pen and hidden-line settings.
                        if (this.Database.PipeCenterLine.IsShowInnerInsulation)
                        {
                            shape2.ShapeOfLower.Width = WidthSize - InsulationThickness * 2;
                            shape2.ShapeOfLower.Height = HeightSize - InsulationThickness * 2;
                            shape2.Depth = DepthSize - InsulationThickness * 2;
                            shape2.ShapeOfLower.Center += shape2.ShapeOfLower.Normal * InsulationThickness;
                            shape2.HL_NotHiddenInEntity = true;
                        }
                    }
                    shape2.PenWidth = this.Database.PipeCenterLine.InsulationPenWidth;
                    shape2.NoneShowPart = false;
                    shape2.HL_NoneHideMesh = true;
                    shape2.HL_NoneCrossLineMesh = true;
                    shape2.HL_NoneHideMeshInEntity = true;
                    shape2.HL_NoneCrossLineMeshInEntity = true;

                    primitives.Add("Insulation", shape2);
                }
            }

            GC.KeepAlive(this);
            
            return primitives;
        }
        
        /// <summary>
        /// キューブ（リーン）のプリミティブを取得する
        /// </summary>
        /// <param name="drawingSurface">描画対象</param>
        /// <returns>プリミティブ集合を返す</returns>
        private ValleLia.Primitives.Primitives GetPrimitivesCubeLean(IDrawingSurface drawingSurface)
        {
            // The value true in InsulationType selects outer insulation, as in GetPrimitivesCube.
            bool insulationTypeUp = true;

            double widthOfUpper = 0.0;      //切り込み部分の幅
            double widthOfLower = 0.0;      //幅
            double heightOfUpper = 0.0;     //切り込み部分のサイズ
            double heightOfLower = 0.0;     //高さ
            double depth = 0.0;             //奥行
            double straightOfLower = 0.0;   //下底の直線部分
            double hideInclination = 0.0;   //傾斜の回転角度

            double basisAngle = 0.0;    //基準角度

            // For notch types 1 and 3, S2Size and DepthSize give the notch and full heights, and
            // S1Size gives the straight run. Even directions lay HeightSize across with WidthSize
            // as depth, and odd directions swap them. A NotchType other than 1, 2 or 3 leaves
            // every dimension at 0. A NotchDirection outside 0–3 leaves the widths and the depth
            // at 0.
            if (NotchType == 1 || NotchType == 3)
            {
                heightOfUpper = S2Size;
                heightOfLower = DepthSize;
                straightOfLower = S1Size;
                if (NotchDirection == 0 || NotchDirection == 2)
                {
                    widthOfUpper = HeightSize;
                    widthOfLower = HeightSize;
                    depth = WidthSize;
                }
                else if (NotchDirection == 1 || NotchDirection == 3)
                {
                    widthOfUpper = WidthSize;
                    widthOfLower = WidthSize;
                    depth = HeightSize;
                }

                // Type 1 tilts the notch by -90 degrees and type 3 by +90 degrees. Type 2 keeps 0.
                if (NotchType == 1)
                    hideInclination = -90.0;
                else
                    hideInclination = 90.0;

                //切り込みの開始位置を決める
                basisAngle = NotchDirection * 90.0;
            }
            else if (NotchType == 2)
            {
                // For type 2 the width is always DepthSize. Even directions use S2Size against
                // HeightSize with WidthSize as depth. Odd directions use S1Size against WidthSize
                // with HeightSize as depth, and the straight run swaps to S2Size.
                widthOfUpper = DepthSize;
                widthOfLower = DepthSize;
                if (NotchDirection == 0 || NotchDirection == 2)
                {
                    heightOfUpper = S2Size;
                    heightOfLower = HeightSize;
                    depth = WidthSize;
                    straightOfLower = S1Size;
                }
                else if (NotchDirection == 1 || NotchDirection == 3)
                {
                    heightOfUpper = S1Size;
                    heightOfLower = WidthSize;
                    depth = HeightSize;
                    straightOfLower = S2Size;
                }

                //切り込みの開始位置を決める
                basisAngle = NotchDirection * 90.0;
            }

            var lean = new CubeLean();
            //ガイドライン
            lean.ShapeOfLower.Normal = -this.PartsAlignmentInfo.Vector;
            if (this.PartsAlignmentInfo.ReverseX)
            {
                //左右反転の場合
                lean.ShapeOfLower.Normal = -lean.ShapeOfLower.Normal;
                hideInclination = -hideInclination;
            }
            lean.ShapeOfLower.Vector = -Point.Cross(lean.ShapeOfLower.Normal, this.PartsAlignmentInfo.YVector);

            lean.ShapeOfLower.Center = this.PartsAlignmentInfo.Point;
            lean.WidthOfUpper = widthOfUpper;
            lean.ShapeOfLower.Width = widthOfLower;
            lean.HeightOfUpper = heightOfUpper;
            lean.ShapeOfLower.Height = heightOfLower;
            lean.Depth = depth;
            lean.StraightOfLower = straightOfLower;
            // 切り込みの下部のオフセットを設定
            lean.OffsetOfYVector = (heightOfLower - heightOfUpper) * 0.5;

            // Both matrices are built before any rotation, so the second axis is the unrotated
            // lower-face X axis. Moving to the origin first makes both rotations pivot on the
            // alignment point.
            double rotationAngle = hideInclination;
            var rotation4 = Matrix.RotationV(lean.ShapeOfLower.Normal, rotationAngle);
            var rotation5 = Matrix.RotationV(lean.ShapeOfLower.Vector, basisAngle);

            //ShapeOfLowerの中心にある実体の回転する中心にしておく
            lean.Move(-this.PartsAlignmentInfo.Point);
            lean.Rotate(rotation4);
            lean.Rotate(rotation5);
            lean.Move(this.PartsAlignmentInfo.Point);

            //リーンと元の形状の接点に合わせる
            double size = 0.0;
            // The center is then reset from the rotated normal, not moved by the rotation. It goes
            // back half the depth and up half the relevant size along the part normal. For
            // example, a depth of 600 and a size of 300 move it back 300 and up 150.
            if (NotchType == 2)
            {
                size = widthOfLower;
            }
            else
            {
                size = heightOfLower;
            }
            Point z = lean.ShapeOfLower.Normal * (lean.Depth * 0.5);
            Point y = this.PartsAlignmentInfo.Normal * (size * 0.5);
            lean.ShapeOfLower.Center = this.PartsAlignmentInfo.Point - z + y;

            // Outer insulation hatches whenever insulation display is on. Otherwise a positive
            // thickness is also required.
            if (this.InsulationType == insulationTypeUp && InsulationThickness > 0 && IsInsulation)
            {
                lean.HatchStyle = (short)(IsInsulationDisp(drawingSurface) ? 1 : 0); //ハッチング有
            }
            else
            {
                lean.HatchStyle = (short)(InsulationThickness > 0 && IsInsulationDisp(drawingSurface) ? 1 : 0);
            }

            // The notched shape always reads the Chamber hatch keys.
            lean.HatchPitch = this.DrawingSettings.GetSingle("StaticSettings.Facility.ChamberHatchPitch", 1);
            lean.HatchWidth = this.DrawingSettings.GetInt16("StaticSettings.Facility.ChamberHatchWidth", 1);

            if (T16)
                SetT16Hatch(lean);

            ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();

            primitives.Add("Chamber", lean);

            if (InsulationThickness > 0 && IsInsulation && !canSingleDepiction(drawingSurface))
            {
                var lean2 = new CubeLean();
                lean2.Copy(lean);
                lean2.HatchStyle = 0;
                lean2.PenPattern = this.Database.PipeCenterLine.InsulationPenPattern;
                var thickness = InsulationThickness * 2;
                // Here a is the slope angle of the slanted face, from its rise (full height minus
                // notch height) over its run (depth minus straight part). s1 and s2 use half of
                // the complement of a and half of a itself to place the insulation's corners on
                // that face. For example, a rise and run of 200 give 45 degrees, and with t 25
                // both s1 and s2 are about 10.4.
                var a = System.Math.Atan2(lean2.ShapeOfLower.Height - lean2.HeightOfUpper, lean2.Depth - lean2.StraightOfLower);
                var ad = (90 - Angle.ToDegree(a)) / 2;
                var ad2 = (Angle.ToDegree(a)) / 2;
                var s1 = System.Math.Tan(Angle.ToRadian(ad)) * InsulationThickness;
                var s2 = System.Math.Tan(Angle.ToRadian(ad2)) * InsulationThickness;
                if (this.InsulationType == insulationTypeUp)
                {
                    // For outer insulation, every outer dimension grows by 2t and the start moves
                    // back by t. The notch height and straight run grow by t plus s1 or s2, and
                    // the notch offset shifts by half of t minus s1. The inner branch mirrors this
                    // with subtraction.
                    lean2.ShapeOfLower.Center -= lean2.ShapeOfLower.Normal * InsulationThickness;
                    lean2.WidthOfUpper += thickness;
                    lean2.ShapeOfLower.Height += thickness;
                    lean2.ShapeOfLower.Width += thickness;

                    lean2.Depth += thickness;
                    lean2.HeightOfUpper += InsulationThickness + s1;
                    lean2.OffsetOfYVector += (InsulationThickness - s1) * 0.5;
                    lean2.StraightOfLower += (InsulationThickness + s2);
                }
                else
                {
                    // Without IsShowInnerInsulation, inner insulation leaves the copied shape
                    // unchanged apart from the pen and hidden-line settings below.
                    if (this.Database.PipeCenterLine.IsShowInnerInsulation)
                    {
                        lean2.ShapeOfLower.Center += lean2.ShapeOfLower.Normal * InsulationThickness;
                        lean2.WidthOfUpper -= thickness;
                        lean2.ShapeOfLower.Height -= thickness;
                        lean2.ShapeOfLower.Width -= thickness;

                        lean2.Depth -= thickness;
                        lean2.HeightOfUpper -= InsulationThickness + s1;
                        lean2.OffsetOfYVector -= (InsulationThickness - s1) * 0.5;
                        lean2.StraightOfLower -= (InsulationThickness + s2);

                        lean2.HL_NotHiddenInEntity = true;
                    }
                }

                //インシュレーションの表現
                lean2.PenWidth = this.Database.PipeCenterLine.InsulationPenWidth;
                lean2.NoneShowPart = false;
                lean2.HL_NoneHideMesh = true;
                lean2.HL_NoneCrossLineMesh = true;
                lean2.HL_NoneHideMeshInEntity = true;
                lean2.HL_NoneCrossLineMeshInEntity = true;

                primitives.Add("Insulation", lean2);
            }

            GC.KeepAlive(this);

            return primitives;
        }

        /// <summary>
        /// 指定方向の接続口を取得（無い場合は作成）し、新しい番号を付けて更新する
        /// </summary>
        /// <param name="point">位置ベクトル</param>
        /// <param name="vector">接続の方向</param>
        /// <returns>番号を返す</returns>
        private short FindChainedItemCube(Point point, Point vector)
        {
            // The item is fetched or created (create is true), given the next free number and
            // stored. The method returns that number, or 0 when no item could be obtained.
            var chainedItem = GetChainedItemCube(point, vector, true);
            if (chainedItem != null)
            {
                chainedItem.No = GetNewChainedItemNo();

                UpdateChainedItem(chainedItem);

                return chainedItem.No;
            }
            return 0;
        }

        /// <summary>
        /// 指定方向の接続口を生成して返す
        /// </summary>
        /// <param name="point">中心点</param>
        /// <param name="vector">接続の方向</param>
        /// <param name="create">作成するかどうか</param>
        /// <returns>接続口情報を返す</returns>
        private ChainedItem GetChainedItemCube(Point point, Point vector, bool create)
        {
            ChainedItem chainedItemChamber;
            // hideSinglePlane becomes true only if HidePlaneSingle is set, the current viewport is
            // single-line, a diffuser is connected, the viewport looks along Z, and the part
            // normal is not parallel to the requested direction.
            Box box = GetConnectableBox(vector);
            bool hideSinglePlane = false;
            if (HidePlaneSingle && IsSingle(base.CurrentViewportID))
            {
                if (GetConnectedDiffuser() != null)
                {
                    if (CurrentViewport != null)
                    {
                        var normal = Point.ZVector;
                        if (CurrentViewport.Normal.IsParallel(normal))
                        {
                            if (!base.Normal.IsParallel(vector))
                            {
                                hideSinglePlane = true;
                            }
                        }
                    }
                }
            }
            // The rectangle is passed by reference but is not used after the call.
            Rectangle boundingRectangle = new Rectangle();
            chainedItemChamber = this.GetChainedItemChamber(box, point, vector, ref boundingRectangle, create, hideSinglePlane);

            return chainedItemChamber;
        }

        #endregion

    }
}
