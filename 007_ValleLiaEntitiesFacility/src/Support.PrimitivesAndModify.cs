/*
 * Builds the display, clipping, interference and editing behaviour of a support entity on top of
 * its steel-part base class. GetPrimitives starts from the base shapes and sizes each one to the
 * member size. It then drops zero-depth pieces for counters, and adds a direction label for
 * vertical-route supports in side views plus debug markers when those debug flags are on. The
 * Modify methods and MachineParamChange only route to a per-kind routine chosen from the support's
 * type flags. Scale, Reverse and MeasureMove call Backup before changing the base point, alignment
 * info or size parameters, and MeasureMove resizes the support from two named measurement points
 * and then shifts it along the measured axis.
 */
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using System.Linq;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 支持
    /// </summary>
    [Serializable]
    public partial class Support : SteelParts, IModifyOnAxis, IModifyOnPlane, IModifyRectangleEdge, IMeasure, ISupport
    {
        /// <summary>
        /// オーバーラップするのかを調べる
        /// </summary>
        /// <param name="dbEntity"></param>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity, IDrawingSurface drawingSurface)
        {
            //違うタイプ
            if (!(dbEntity is Support))
            {
                // A support is only ever matched against another support, so any other entity type
                // is rejected before the shape comparison in the base class runs.
                return false;
            }

            //形状チェック
            return base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface);
        }
        /// <summary>
        /// 部材データで異なってくる部分を作成
        /// </summary>
        /// <param name="drawingSurface"></param>
        public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // The base class supplies the generic part shapes, and every one of them is then given
            // the parametric member size before any filtering or extra shapes are added.
            Primitives.Primitives primitives = base.GetPrimitives(drawingSurface);

            //部材サイズ分の部分を作成
            foreach (var primitive in primitives.Values)
            {
                //部材サイズ設定
                SetParametricSizeToSteelPrimitive(primitive);
            }

            //カウンター
            if(IsSupportSteelCounter)
            {
                //不要になるキー
                var removeKeys = new List<string>();

                //詰めカンは幅寸法がゼロになるので消す
                foreach (var key in primitives.Keys)
                {
                    // Keys are collected here and removed in a second loop, so the collection is
                    // not modified while its own keys are being enumerated.
                    var primitive = primitives[key];
                    if (primitive is Cube cube)
                    {
                        //幅寸法ゼロ
                        if (cube.Depth == 0)
                        {
                            // A cube whose Depth is exactly zero is a filler piece that collapsed
                            // to no width for this counter, so it is dropped rather than drawn as
                            // a flat face.
                            removeKeys.Add(key);
                        }
                    }
                }

                foreach (var removeKey in removeKeys)
                {
                    primitives.Remove(removeKey);
                }
            }

            //半成品集計サーフェスの場合
            if (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.ParaPack)
            {
                //立管支持の場合
                if (IsSupportForVerticalRoute)
                {
                    // The screen's depth axis is mapped back into model space. A near-zero Z
                    // component means the viewer looks sideways, perpendicular to the drawing's Z
                    // axis, and only that view gets the direction label.
                    var transLocalZVector = Point.ZVector * drawingSurface.TransformReverseMatrix;

                    //画面の奥行きが図面のZ方向と直交する場合のみ
                    if (Calc.IsNearZero(transLocalZVector.Z))
                    {
                        //全プリミティブを囲むボックス
                        var box = new Box();
                        // The box takes the support's own Normal and Vector, so it is oriented
                        // with the support and not with the world axes.
                        box.Normal = Normal;
                        box.Vector = Vector;
                        bool first = true;
                        foreach (var primitive in primitives.Values)
                        {
                            Box primitiveBox = primitive.GetBoundingBox();
                            if (first)
                            {
                                // The first primitive's box centre seeds the union box. If there
                                // are no primitives the loop never runs and the box keeps its
                                // default state.
                                box.Center = primitiveBox.Center;
                                first = false;
                            }
                            for (int edgeIndex = 0; edgeIndex < 8; ++edgeIndex)
                            {
                                // Expanding by all eight corners of each primitive box makes the
                                // union enclose every primitive, even ones rotated relative to the
                                // support.
                                box.ExpandArea(primitiveBox.get_Edge(edgeIndex));
                            }
                        }

                        //画面上で右上になる頂点を文字の位置にする
                        double maxValue = double.MinValue;
                        Point textPoint = new Point();
                        // The corner with the largest screen X+Y is taken as the upper right. For
                        // example, corners at screen (10,5) and (3,20) score 15 and 23, so the
                        // second wins. maxValue starts at double.MinValue, so the first corner
                        // always sets a candidate.
                        for (int edgeIndex = 0; edgeIndex < 8; ++edgeIndex)
                        {
                            Point screenEdge = box.get_Edge(edgeIndex) * drawingSurface.TransformMatrix;
                            double value = screenEdge.Y + screenEdge.X;
                            if (maxValue < value)
                            {
                                maxValue = value;
                                // The model-space corner is stored, not its screen image, because
                                // the text point is given in model coordinates.
                                textPoint = box.get_Edge(edgeIndex);
                            }
                        }

                        // The label size comes from the settings with a default of 100. A
                        // configured value of zero or less switches the label off entirely.
                        double textSize = DrawingSettings.GetDouble("StaticSettings.Facility.DuctPartsTextSize", 100.0);
                        if (textSize > 0.0)
                        {
                            // The support's Y axis is projected to the screen so the label can
                            // tell which way the part faces in this view.
                            var screenYVector = YVector * drawingSurface.TransformMatrix;
                            var setting = new ValleLia.Drawing.Text.Setting();
                            setting.FamilyName = "ＭＳ ゴシック";
                            setting.Fitting = ValleLia.Drawing.Text.Alignment.Left;
                            setting.Position = ValleLia.Drawing.Text.Alignment.Center;
                            setting.Scaling = false;
                            setting.Size = textSize;
                            setting.Magnification = 1.0;

                            //勝手の向き
                            double directionX = screenYVector.X;
                            double directionZ = screenYVector.Z;
                            // The larger of the X and Z components picks the label, and a tie goes
                            // to the X branch. For example, a screen vector of (0.2, 0, -0.9) has
                            // the larger magnitude in Z and a negative sign, so it gets the
                            // far-side label.
                            if (System.Math.Abs(directionX) >= System.Math.Abs(directionZ))
                            {
                                if (directionX >= 0.0)
                                {
                                    setting.String = "右";
                                }
                                else
                                {
                                    setting.String = "左";
                                }
                            }
                            else if (directionZ >= 0.0)
                            {
                                setting.String = "手前";
                            }
                            else
                            {
                                setting.String = "奥";
                            }

                            var text = new ValleLia.Primitives.Text();
                            // Normal and Vector are the screen Z and X axes mapped back into model
                            // space, so the text faces the viewer and runs along the screen's
                            // horizontal.
                            text.Normal = Point.ZVector * drawingSurface.TransformReverseMatrix;
                            text.Vector = Point.XVector * drawingSurface.TransformReverseMatrix;
                            text.Point = textPoint;
                            text.TypeOfText = ValleLia.Primitives.Text.DrawingType.Simple;
                            text.Decoration = ValleLia.Primitives.Text.DecorationType.None;
                            text.Setting = setting;
                            text.HideShowPart = true;
                            primitives.Add("SubText", text);
                        }
                    }
                }
            }

            //インサート基準点
            if (ValleLia.Application.get_Debug("インサート基準点"))
            {
                // These screen axes are mapped to model space once, outside the loop, and shared
                // by every insert-point label.
                var transLocalXVector = Point.XVector * drawingSurface.TransformReverseMatrix;
                var transLocalZVector = Point.ZVector * drawingSurface.TransformReverseMatrix;

                //基準点を作成
                int index = 1;
                // Each insert item gets an axis marker and a name label whose keys carry a running
                // number from 1, for example "Insert(2)" and "InsertName(2)" for the second item.
                foreach (SupportInsertItem item in GetSupportInsertItems())
                {
                    //XYZAxisで目印を作成
                    var xyzAxis = new XYZAxis();
                    xyzAxis.Length = 10.0f;
                    xyzAxis.BasePoint = item.Point;
                    xyzAxis.XVector = item.XVector;
                    xyzAxis.YVector = item.YVector;
                    xyzAxis.ZVector = item.ZVector;
                    xyzAxis.AxisColorX = Color.SlateBlue;
                    xyzAxis.AxisColorY = Color.SlateBlue;
                    xyzAxis.AxisColorZ = Color.SlateBlue;
                    string XYZAxisID = ")";
                    primitives.Add("Insert(" + index + XYZAxisID, xyzAxis);

                    //ラベルを作成
                    var textMark = new TextMark();
                    textMark.BasePoint = item.Point;
                    textMark.Normal = transLocalZVector;
                    textMark.Vector = transLocalXVector;
                    // The lead line runs diagonally in the local XY plane, (1,1,0) normalised to
                    // unit length.
                    textMark.LeadLineVector = (Point.XVector + Point.YVector).UnitVector();
                    textMark.Length = 40.0;
                    textMark.Text = item.Name;
                    string TextMarkID = ")";
                    primitives.Add("InsertName(" + index + TextMarkID, textMark);

                    ++index;
                }
            }

            //配管支持点
            if (ValleLia.Application.get_Debug("配管支持点"))
            {
                // The route marker is added only when GetSupportRoutePrimitive returns one, so a
                // support without a route adds nothing.
                XYZAxisAndSize route = this.GetSupportRoutePrimitive();
                if (route != null)
                {
                    primitives.Add("SupportRoutePrimitive", route);
                }
            }

            GC.KeepAlive(this);

            return primitives;
        }
        /// <summary>
        /// ビューポートクリップボックスと交差するのか
        /// </summary>
        /// <param name="viewport"></param>
        public override bool IntersectsViewportClipBox(Viewport viewport)
        {
            if (IsSupportSteel)
            {
                //ボックスを取得(XMin,YMin,ZMin-XMax,YMax,ZMax)
                Box box = GetBoundingBox();
                // For steel supports the test uses a single face rectangle instead of the full
                // box. Its centre is pushed half the depth along box.Normal, so a box centred at
                // the origin with depth 200 and normal (0,0,1) gives a centre of (0,0,100).
                Rectangle rectangle = new Rectangle();
                Point mp = (box.Normal * (box.Depth * 0.5));
                Point point = box.Center + mp;
                rectangle.Center = point;
                rectangle.Normal = box.Vector;
                Point vec = box.YVector;
                rectangle.Vector = vec;
                // The rectangle spans the box height as its width and the box depth as its height,
                // lying in the plane whose normal is box.Vector.
                rectangle.Width = box.Height;
                rectangle.Height = box.Depth;

                //交差する
                var retBool = viewport.ClipBox.Intersects(rectangle);

                GC.KeepAlive(this);

                return retBool;
            }

            GC.KeepAlive(this);

            return base.IntersectsViewportClipBox(viewport);
        }
        /// <summary>
        /// 所属する系統による干渉検査要の部分のみを作成
        /// </summary>
        /// <param name="clearances"></param>
        /// <param name="insulation"></param>
        /// <param name="resistCover"></param>
        /// <returns></returns>
        public override InterferenceItem GetInterferenceItem(double[] clearances, bool insulation, bool resistCover)
        {
            // Only vertical brackets for ducts rebuild their own interference shapes. Every other
            // kind uses the base result.
            if(IsSupportSteelVerticalBracketForDuct)
            {
                //立管ブラケットの場合は、立管の影響も受ける。
                //パラメータＺを少しずらした形状で干渉検査を行う

                var part = GetPartsItem();
                if(part is null)
                {
                    // Without part data no shapes can be built, so the bracket takes no part in
                    // interference checks.
                    return null;
                }

                var drawingSurface = new ValleLia.Drawing.InterferenceDrawingSurface();
                InterferenceItem interferenceItem = null;

                var valueParameter = new PartsItem.ValueParameter();
                if (ValueParameter.Parameter != null)
                {
                    // The parameters are cloned so that raising パラメータＺ by 0.1 for the check leaves
                    // the entity's real parameters untouched. If there are no parameters, the
                    // default ValueParameter is used unchanged.
                    valueParameter.Parameter = ValueParameter.Parameter.Clone();
                    var z = GetParameterDouble("パラメータＺ") + 0.1;
                    valueParameter.Parameter.set_Double("パラメータＺ", z);
                }

                var par = PartsAlignmentInfo;

                // The shapes are regenerated from the part with the shifted parameters on a
                // dedicated interference surface, instead of reusing the displayed primitives.
                var primitives = part.GetPrimitives(par, valueParameter, drawingSurface);
                if (primitives != null)
                {
                    var primitiveList = new PrimitiveList();
                    foreach (Primitive primitive in primitives.Values)
                    {
                        // Only 3D primitives take part in interference. Flat annotation shapes are
                        // skipped.
                        if(!primitive.Is2D)
                        {
                            primitiveList.Add(primitive);
                        }
                    }
                    // If every generated primitive was 2D, or the part produced none, the method
                    // returns null rather than an empty item.
                    if (0 < primitiveList.Count)
                    {
                        //プリミティブ矩形の位置をクリアランス分、広げるのに使用
                        Dictionary<double, Box> clearanceBoxes = GetClearanceBoxes(primitiveList, clearances);
                        interferenceItem = new InterferenceItem(this, primitiveList, clearanceBoxes);
                    }
                }

                return interferenceItem;
            }

            return base.GetInterferenceItem(clearances, insulation, resistCover);
        }
        /// <summary>
        /// 軸上の修正
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            //吊りバンド等
            if (IsHangingBand || IsRollerHangingBand || IsStandingBand || IsFloorBand || IsAllScrewBolt)
            {
                // The kind flags are tested in this order and the first match wins. Reordering the
                // branches would change which routine handles a support that sets several flags,
                // and a support matching none is left unchanged. The band variants also receive
                // PartsID.
                ModifyOnAxisForHangingBand(arg, PartsID);
            }
            //バンド付き吊り
            else if (IsHangingBandWithSteadyRest)
            {
                ModifyOnAxisForHangingBandWithSteadyRest(arg, PartsID);
            }
            //2点吊り
            else if (IsHangingBandTwoPointHanger)
            {
                ModifyOnAxisForHangingBandTwoPointHanger(arg, PartsID);
            }
            //吊り
            else if (IsHanger || IsHangerWithSteadyRest)
            {
                ModifyOnAxisForHanger(arg);
            }
            //耐震フレーム
            else if (IsSteadyRestForAirConditioningEquipment)
            {
                ModifyOnAxisForSteadyRestForAirConditioningEquipment(arg);
            }
            //構造材：調整ブラケット
            else if (IsSupportSteelBracket || IsSupportSteelOneVerticalMember || IsSupportSteelOneVerticalMemberToBeam)
            {
                ModifyOnAxisForSupportSteelBracket(arg);
            }
            //構造材：カウンター
            else if (IsSupportSteelCounter)
            {
                ModifyOnAxisForSupportSteelCounter(arg);
            }
            //構造材：吊り用ブラケット
            else if (IsSupportSteelHangingBracket || IsSupportSteelHangingBracketToBeam)
            {
                ModifyOnAxisForSupportSteelHangingBracket(arg);
            }
            //構造材：吊りブラケット2
            else if (IsSupportSteelHangingBracket_Duct1 || IsSupportSteelHangingBracket1 || IsSupportSteelHangingBracket_Duct2 || IsSupportSteelHangingBracket2
                || IsSupportSteelHangingBracketToBeam_Duct1 || IsSupportSteelHangingBracketToBeam1 || IsSupportSteelHangingBracketToBeam_Duct2 || IsSupportSteelHangingBracketToBeam2)
            {
                ModifyOnAxisForSupportSteelHangingBracket2(arg);
            }
            //構造材：立ママ
            else if (IsSupportSteelVerticalBracket || IsSupportSteelVerticalBracketForDuct)
            {
                ModifyOnAxisForSupportSteelVerticalBracket(arg);
            }
            //構造材：鉄骨
            else if (IsSupportSteelSteel)
            {
                ModifyOnAxisForSupportSteelSteel(arg);
            }
            //構造材：立管用鉄骨from スラブ1
            else if(IsSupportSteelVerticalSteelToSlab1)
            {
                ModifyOnAxisForSupportSteelVerticalSteelToSlab1(arg);
            }
            //構造材：立管用鉄骨from スラブ2
            else if (IsSupportSteelVerticalSteelToSlab2)
            {
                ModifyOnAxisForSupportSteelVerticalSteelToSlab2(arg);
            }
            //構造材：ダクト同梱取出用立管用鉄骨from スラブ
            else if (IsSupportSteelVerticalSteelForDuctToSlab)
            {
                ModifyOnAxisForSupportSteelVerticalSteelForDuctToSlab(arg);
            }
        }
        /// <summary>
        /// 平面上の修正
        /// </summary>
        public virtual void ModifyOnPlane(ModifyOnPlaneArg arg)
        {
            //バンド付き吊り
            if (IsHangingBandWithSteadyRest)
            {
                // Only the band-with-steady-rest and hanger kinds react to plane edits, and every
                // other support ignores them.
                ModifyOnPlaneForHangingBandWithSteadyRest(arg);
            }
            else if (IsHanger || IsHangerWithSteadyRest)
            {
                ModifyOnPlaneForHanger(arg);
            }
        }
        /// <summary>
        /// 四角形の枠の修正
        /// </summary>
        public virtual void ModifyRectangleEdge(ModifyRectangleEdgeArg arg)
        {
            //耐震フレーム
            if (IsSteadyRestForAirConditioningEquipment)
            {
                // Only the seismic frame for air-conditioning equipment supports rectangle-edge
                // edits.
                ModifyRectangleEdgeForSteadyRestForAirConditioningEquipment(arg);
            }
        }
        /// <summary>
        /// マシンパラメータ変更時
        /// </summary>
        public override void MachineParamChange(ModifyOnAxisArg arg)
        {
            //耐震フレーム
            if (IsSteadyRestForAirConditioningEquipment)
            {
                // Machine-parameter changes affect only the seismic frame kind. The others keep
                // their shape.
                MachineParamChangeForSteadyRestForAirConditioningEquipment(arg);
            }
        }
        /// <summary>
        /// スケール分を設定
        /// </summary>
        /// <param name="arg"></param>
        public override void Scale(ScaleArg arg)
        {
            //元情報保存
            Backup();

            //スケール変更
            base.Scale(arg);

            //部材を1/2,2倍で連動して変更して使用したい場合に使用する
            if (arg.PartsScale)
            {
                // With PartsScale the part's own alignment scale is multiplied as well, so a part
                // at scale 1.0 scaled by 2 becomes 2.0, and a later scale of 0.5 returns it to
                // 1.0.
                var alignmentInfo = PartsAlignmentInfo;
                alignmentInfo.Scale = arg.Scale * alignmentInfo.Scale;
                PartsAlignmentInfo = alignmentInfo;
            }
        }
        /// <summary>
        /// 反転を設定
        /// </summary>
        /// <param name="arg"></param>
        public override void Reverse(ReverseArg arg)
        {
            //元情報保存
            Backup();

            //反転修正
            BasePoint -= arg.BasePoint;
            // The alignment point is reversed on the axes flagged in arg, between subtracting and
            // re-adding arg.BasePoint on the entity's base point.
            var parAlign = PartsAlignmentInfo;
            parAlign.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            PartsAlignmentInfo = parAlign;
            BasePoint += arg.BasePoint;

            //部材を反転して使用したい場合に使用する
            if(arg.PartsReverse)
            {
                // The matrix starts as identity, so when no axis flag is set the part's Vector and
                // Normal are multiplied by identity and stay as they were.
                var matrix = Matrix.Identity;
                var par = PartsAlignmentInfo;
                if (arg.ReverseX)
                {
                    par.ReverseX = !par.ReverseX;
                    matrix = par.GetReverseMatrix(par.YVector, par.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                if (arg.ReverseY)
                {
                    par.ReverseX = !par.ReverseX;
                    matrix = par.GetReverseMatrix(par.YVector, par.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                if (arg.ReverseZ)
                {
                    par.ReverseX = !par.ReverseX;
                    matrix = par.GetReverseMatrix(par.YVector, par.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                par.Vector *= matrix;
                par.Normal *= matrix;
                PartsAlignmentInfo = par;
            }
        }
        /// <summary>
        /// 測った分だけ移動
        /// </summary>
        /// <returns></returns>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            //同じ場合は拡大せずに何も変更しない
            if (arg.BasePointName == arg.MovePointName)
            {
                // Equal point names give nothing to measure, so the method returns before Backup
                // and nothing is saved or changed.
                GC.KeepAlive(this);
                return false;
            }

            //元情報保存
            Backup();

            string param = null;

            // Both named parameters must exist and hold point text. A missing one aborts with
            // false, after Backup has already run but before any parameter is changed.
            if (GetParameter(arg.BasePointName, ref param) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            Point goalPoint = Point.Parse(param);

            if (GetParameter(arg.MovePointName, ref param) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            Point movePoint = Point.Parse(param);

            var rectangle = new Rectangle();
            Box box = GetBoundingBox();
            // The rectangle is centred on the bounding-box median, which is the position the
            // resize is measured from.
            var point = box.Median;
            rectangle.Center = point;
            //吊りの場合は吊り鉄骨に合わせる
            if (IsSupportSteelHangingBracket || IsSupportSteelHangingBracketToBeam)
            {
                var steelsize = this.GetSteelSize(true);
                if (steelsize != null)
                {
                    // Hanging brackets shift the centre along Normal by half the steel height, so
                    // for H = 100 the rectangle moves 50 to line up with the hanging steel.
                    Point p = this.Normal * steelsize.H * 0.5;
                    rectangle.Center += p;
                }
            }

            //測ったもの
            string widthParamName;
            string heightParamName;

            Point vectorGroundZ = Vector;
            Point vectorGroundX = Normal;

            // The support's Normal acts as ground X and its Vector as ground Z when the argument
            // decides which axis the measurement runs along.
            var axis = arg.GetAxisType(vectorGroundX, vectorGroundZ);

            switch (axis)
            {
                //ベクタZ方向
                case MeasureArg.AxisTypes.VectorZ:
                    // Along VectorZ the width parameter must exist. The NormalY height parameter
                    // may be empty, and it is then simply not written back later.
                    widthParamName = GetParameterNameOfAxis(MeasureArg.AxisTypes.VectorZ);
                    heightParamName = GetParameterNameOfAxis(MeasureArg.AxisTypes.NormalY);
                    if (string.IsNullOrEmpty(widthParamName))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    rectangle.Normal = YVector;
                    rectangle.Vector = Vector;
                    break;

                //法線Y方向
                case MeasureArg.AxisTypes.NormalY:
                //法線X方向
                case MeasureArg.AxisTypes.NormalX:
                    // NormalY and NormalX share one rectangle. Only the parameter for the axis
                    // actually measured has to exist: width for NormalY, height for NormalX.
                    widthParamName = GetParameterNameOfAxis(MeasureArg.AxisTypes.NormalY);
                    heightParamName = GetParameterNameOfAxis(MeasureArg.AxisTypes.NormalX);
                    if (axis == MeasureArg.AxisTypes.NormalY)
                    {
                        if (string.IsNullOrEmpty(widthParamName))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                    else if (axis == MeasureArg.AxisTypes.NormalX)
                    {
                        if (string.IsNullOrEmpty(heightParamName))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                    Point vectorGroundZs = Vector;
                    rectangle.Normal = vectorGroundZs;
                    Point vectorGroundYVectorX = YVector;
                    rectangle.Vector = vectorGroundYVectorX;
                    break;
                //ベクタX方向
                case MeasureArg.AxisTypes.VectorX:
                //法線Z側 or 寸法なし
                case MeasureArg.AxisTypes.NormalZ:
                case MeasureArg.AxisTypes.None:
                // VectorX, NormalZ, None and any other axis cannot be resized through parameters,
                // so the move is refused.
                default:
                    GC.KeepAlive(this);
                    return false;
            }

            rectangle.Width = this.GetParameterDouble(widthParamName);
            rectangle.Height = GetParameterDouble(heightParamName);

            // The alignment anchor is taken before the rectangle is resized, so the same anchor
            // can be used to place the support after the resize.
            var baseAlignment = GetBasePointAlignmentByRectangle(rectangle);

            //指定された寸法分幅と高さを伸ばした矩形
            if (arg.MeasureMoveRectangle(ref rectangle, goalPoint, movePoint) == false)
            {
                // If the argument cannot fit the rectangle to the two points, false is returned
                // before any size parameter is overwritten.
                GC.KeepAlive(this);
                return false;
            }

            if (!string.IsNullOrEmpty(widthParamName))
            {
                // Sizes are rounded before being stored as text, and only parameters that have a
                // name are written.
                double width = Calc.RoundEntity(rectangle.Width);
                SetParameter(widthParamName, width.ToString());
            }
            if (!string.IsNullOrEmpty(heightParamName))
            {
                double height = Calc.RoundEntity(rectangle.Height);
                SetParameter(heightParamName, height.ToString());
            }

            //矩形の位置を基準点に合わせた移動ベクタ
            Point bpoint = BasePoint;
            // The move is the offset from the current base point to where the resized rectangle
            // puts the same anchor.
            Point move = GetAlignmentPointByRectangle(rectangle, baseAlignment) - bpoint;

            //ベクタZ方向に変更
            if (axis == MeasureArg.AxisTypes.VectorZ)
            {
                Point vectorMoveZ = Vector;
                // Each branch replaces the move with the measured axis vector times Point.Valvavan
                // of the move and that axis, so the final move always lies along the measured
                // axis. Every axis that reaches this point is one of these three.
                move = Vector * Point.Valvavan(move, vectorMoveZ);
            }
            //法線Y方向に変更
            else if (axis == MeasureArg.AxisTypes.NormalY)
            {
                Point vectorMoveY = YVector;
                move = YVector * Point.Valvavan(move, vectorMoveY);
            }
            //法線X方向に変更
            else if (axis == MeasureArg.AxisTypes.NormalX)
            {
                Point vectorMoveX = Normal;
                move = Normal * Point.Valvavan(move, vectorMoveX);
            }

            //必要な場合は移動
            if (!move.IsEmpty())
            {
                // An empty move skips the base-point assignment, so a resize that keeps the anchor
                // in place leaves BasePoint untouched.
                Point ret = BasePoint + move;
                BasePoint = ret;
            }

            GC.KeepAlive(this);
            return true;
        }
        #region -- enum --
        /// <summary>
        /// 支持タイプ
        /// </summary>
        public enum SupportAlignmentType
        {
            /// <summary>中心</summary>
            Center,
            /// <summary>外</summary>
            Edge,
            /// <summary>下面（外に合わせる）</summary>
            BottomFace = Edge,
        }
        #endregion
    }
}
