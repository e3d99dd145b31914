/*
 * Builds the drawing primitives for a route information text. CreateDrawEntityLink handles texts
 * linked to a route. It copies the stored text primitive, turns it to follow the linked pipe or
 * the display vectors, and pushes it off the route by the pipe radius, the frame shape or the duct
 * size, plus a margin scaled to the screen. CreateDrawEntityWithLeadLine first emits the lead
 * lines and then the text, with any automatic alignment and decorations. Both methods pass circled
 * refrigerant size names to CreateTextPrimitiveWithRefrigerantSizeNameInCircle. That method lays
 * the split lines out in a local plane, places them in the text's plane, and returns the bounds
 * that the callers use for the background fill and the underline.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Primitives;

namespace ValleLia.Entities.Facility
{
    //ルート情報テキスト
    public partial class RouteInfomationText : CommonEntity, ValleLia.Entities.IMove, ValleLia.Entities.IRotate, ValleLia.Entities.IScale, ValleLia.Entities.IReverse, ValleLia.Entities.ICreatePrimitiveList, ValleLia.Entities.IModifyOnAxis, ValleLia.Entities.IModifyPoint, ValleLia.Entities.IModifyAngle, ValleLia.Entities.IDeleteRange, ValleLia.Entities.ICopyToClipboard, ValleLia.Entities.IBaseFloorName, ValleLia.Entities.ILinkExternalEntity, ValleLia.Entities.IAddPoint, ValleLia.Entities.IDeletePoint
    {
        //ロジック
        //メソッド
        //リンク用の処理
        protected void CreateDrawEntityLink(ref PrimitiveList primitiveList, IDrawingSurface drawingSurface, ValleLia.Tools.ShadingCreateSettings createSettings)
        {
            //位置リンクでない場合は主プリミティブをそのまま使う
            if (!this.IsPositionLink())
            {
                // When the text is not a position link, the stored primitive is added as it is,
                // with no reorientation or offset; only the empty-text placeholder substitution
                // can replace it.
                var linkPrimitive = this.primitive;
                if (this.IsReplaceEmptyTextToPropertyNameInBrackets(drawingSurface))
                {
                    // The replacement result is added instead of the stored primitive, so the
                    // placeholder text appears only in the output list.
                    linkPrimitive = this.ReplaceEmptyTextToPropertyNameInBrackets(linkPrimitive, this.StringFormat);
                }
                primitiveList.Add(linkPrimitive);
                // GC.KeepAlive keeps this entity reachable until this point; the same call ends
                // every normal exit of these methods.
                System.GC.KeepAlive(this);
                return;
            }

            //リンク先位置にテキストの向きと位置を合わせる
            //primitiveのコピー
            var tempPrimitive = new ValleLia.Primitives.Text();
            // Everything below changes only this copy, so repeated calls all start from the same
            // stored primitive.
            tempPrimitive.Copy(this.primitive);

            // Stays null unless the pipe-following branch below runs; it is attached to the output
            // text at the end, so a null means no billboard information.
            ValleLia.Primitives.Text.ShadingRouteBillboardInfo sb = null; //シェーディング用の回転情報
            // Gets the direction in which the text is pushed away from the route; an empty value
            // means no push at all.
            var upVec = new ValleLia.Math.Point(); //直線に対して垂直つまり上方向ベクトル

            // The pipe-following branch needs all three conditions: no manual offset, shading
            // create settings supplied, and a pipe link. Otherwise the display-vector branch is
            // used.
            if (this.Offset.IsEmpty() && createSettings != null && IsLinkedPipe())
            {
                //ベース基準になるエンティティからベクトルを算出する
                FacilityEntity baseLinkEntity = this.GetBaseLinkEntity() as FacilityEntity;
                if (baseLinkEntity == null)
                {
                    // No base link entity means no primitive is added for this text.
                    return;
                }

                //配管属性を持つエンティティの場合はベクトルをエンティティに合わせます。
                var chi = baseLinkEntity.get_ChainedItem(1);
                // Without a chained item or its size there is nothing to measure the pipe by, so
                // no text is emitted.
                if (chi == null || chi.Size == null)
                {
                    //サイズを持っていない
                    System.GC.KeepAlive(this);
                    return;
                }

                // The text takes on the chained item's direction and normal, so it lies along the
                // pipe.
                tempPrimitive.Vector = chi.Vector; //被せる
                tempPrimitive.Normal = chi.Normal;

                //アライメントで処理方針が変わる。
                if (
                        BaseAlignment == ValleLia.Drawing.Text.Alignment.LeftBottom ||
                        BaseAlignment == ValleLia.Drawing.Text.Alignment.Bottom ||
                        BaseAlignment == ValleLia.Drawing.Text.Alignment.RightBottom
                    )
                {
                    //下揃えは上方向へずらす
                    upVec = tempPrimitive.YVector;
                }
                else if (
                        BaseAlignment == ValleLia.Drawing.Text.Alignment.LeftTop ||
                        BaseAlignment == ValleLia.Drawing.Text.Alignment.Top ||
                        BaseAlignment == ValleLia.Drawing.Text.Alignment.RightTop
                    )
                {
                    //上揃えは下方向へずらす
                    upVec = -tempPrimitive.YVector;
                }
                else
                {
                    // With a centre alignment, a single link still pushes the text upward, but two
                    // or more links leave it centred on the pipe.
                    if (this.IsLinkSingle(drawingSurface))
                    {
                        upVec = tempPrimitive.YVector;
                    }
                    else
                    {
                        //配管に2つ以上のリンクがある場合は上方向ベクトルを用いない
                        upVec = ValleLia.Math.Point.Empty;
                    }
                }

                //回転情報のShadingRouteBillboard情報を新たに生成します。
                sb = new ValleLia.Primitives.Text.ShadingRouteBillboardInfo();
                // The billboard is based on the unshifted stored point, not on the copy's shifted
                // point.
                sb.BasePoint = this.primitive.Point;

                if (upVec == ValleLia.Math.Point.Empty)
                {
                    // Centred case: the four offsets alternate between half height and half width,
                    // each plus one unit. For example, with Height 100 and Width 60, Offset1.Z and
                    // Offset3.Z are 51 and Offset2.Z and Offset4.Z are 31.
                    sb.Offset1.Z = (chi.Size.Height * 0.5) + 1;
                    sb.Offset2.Z = (chi.Size.Width * 0.5) + 1;
                    sb.Offset3.Z = (chi.Size.Height * 0.5) + 1;
                    sb.Offset4.Z = (chi.Size.Width * 0.5) + 1;
                }
                else if (chi.Size.Height != chi.Size.Width) //円形の場合は調整しない
                {
                    //文字のアライメントで処理を区別。
                    if (
                            BaseAlignment == ValleLia.Drawing.Text.Alignment.LeftTop ||
                            BaseAlignment == ValleLia.Drawing.Text.Alignment.Top ||
                            BaseAlignment == ValleLia.Drawing.Text.Alignment.RightTop
                        )
                    {
                        // Top alignment uses width minus height. With Width 200 and Height 100,
                        // Offset2.Y and Offset4.Y become 50; the other branch gives -50.
                        sb.Offset2.Y = (chi.Size.Width - chi.Size.Height) * 0.5;
                        sb.Offset4.Y = (chi.Size.Width - chi.Size.Height) * 0.5;
                    }
                    else
                    {
                        // Bottom alignments get the opposite sign of the top case, so the
                        // correction mirrors the side the text is pushed to.
                        sb.Offset2.Y = (chi.Size.Height - chi.Size.Width) * 0.5;
                        sb.Offset4.Y = (chi.Size.Height - chi.Size.Width) * 0.5;
                    }
                }
            }
            else
            {
                var vec = new ValleLia.Math.Point();
                var nor = new ValleLia.Math.Point();
                // GetDispVector fills vec and nor through ref; the initial values are only
                // placeholders.
                GetDispVector(drawingSurface, ref vec, ref nor);

                //テキストのprimitiveに法線ベクトルと主ベクトルをバインドして表面に貼り付ける
                tempPrimitive.Vector = vec;
                // Here centre alignments never shift the text, unlike the pipe branch, which
                // considers the link count.
                tempPrimitive.Normal = nor;

                //アライメントで処理方針が変わる。
                if (
                        BaseAlignment == ValleLia.Drawing.Text.Alignment.LeftBottom ||
                        BaseAlignment == ValleLia.Drawing.Text.Alignment.Bottom ||
                        BaseAlignment == ValleLia.Drawing.Text.Alignment.RightBottom
                    )
                {
                    //下揃えは上方向へずらす
                    upVec = tempPrimitive.YVector;
                }
                else if (
                        BaseAlignment == ValleLia.Drawing.Text.Alignment.LeftTop ||
                        BaseAlignment == ValleLia.Drawing.Text.Alignment.Top ||
                        BaseAlignment == ValleLia.Drawing.Text.Alignment.RightTop
                    )
                {
                    //上揃えは下方向へずらす
                    upVec = -tempPrimitive.YVector;
                }
                else
                {
                    upVec = ValleLia.Math.Point.Empty;//計算しない
                }

            }

            // This branch is used only when no create settings are given and the text has a single
            // link; every other case takes the default radius-and-shape path below.
            if (createSettings==null && this.IsLinkSingle(drawingSurface))
            {

                // The setting is read, changed and written back as a whole, the same pattern used
                // for every Setting change in this file.
                var tmpSettings = tempPrimitive.Setting;
                if (this.BaseAlignmentManualed)
                {
                    //手動設定済みならその設定に従う
                    tmpSettings.Position = this.BaseAlignment;
                }
                else
                {
                    //コネクションが一つなら中央に寄せる
                    tmpSettings.Position = ValleLia.Drawing.Text.Alignment.Bottom;

                    //上方向ベクトルを使う
                    upVec = tempPrimitive.YVector;
                }

                // If the alignment was set by hand, upVec keeps whatever the orientation branch
                // above chose; otherwise it is forced to the copy's Y vector.
                tempPrimitive.Setting = tmpSettings;
                if (this.Offset.IsEmpty())
                {
                    //オフセットが無い場合のみ処理する
                    var lineMarginPoint = upVec * (RouteInfomationText.lineMargin / drawingSurface.TransformScale);
                    // The margin is divided by TransformScale to turn a screen-sized gap into
                    // model units. For example, a margin of 2 at scale 0.5 becomes 4.
                    tempPrimitive.Point += lineMarginPoint;
                }
            }
            else
            {
                //デフォルト挙動
                //配管半径＋マージンを設ける。
                if (pipeRadius > 0) //配管半径が0なら処理しない
                {
                    if (this.Offset.IsEmpty())
                    {
                        //オフセットが無い場合のみ処理する
                        var pipeRadiusPoint = upVec * pipeRadius;
                        // The text first moves past the pipe surface and then adds the screen
                        // margin, so the gap looks the same at every zoom.
                        tempPrimitive.Point += pipeRadiusPoint;
                        // This margin is added only when pipeRadius is positive; a zero radius
                        // adds neither the radius nor the margin here.
                        var lineMarginPoint = upVec * (RouteInfomationText.lineMargin / drawingSurface.TransformScale);
                        tempPrimitive.Point += lineMarginPoint;
                    }
                }

                // The frame and duct adjustments below are added on top of any pipe-radius shift
                // already made above.
                if (this.Offset.IsEmpty())
                {
                    //オフセットが無い場合のみ処理する
                    var refEntity = this.GetBaseLinkEntity() as Entity;
                    var facilityEntity = refEntity as FacilityEntity;
                    // The framed-route path needs both a route and the frame-route interface on
                    // the same base entity; otherwise the rectangular duct check follows.
                    var iRoute = this.GetIRoute(refEntity);
                    var iFrameRoute = refEntity as IFrameRoute;

                    // The view's Z axis is turned back into model coordinates, so each parallel
                    // test below asks whether a route axis points at the viewer.
                    ValleLia.Math.Matrix refmat = drawingSurface.TransformReverseMatrix;
                    // transedZVector is that view direction expressed in model space.
                    ValleLia.Math.Point transedZVector = ValleLia.Math.Point.ZVector * refmat;

                    if (iRoute != null && iFrameRoute != null)
                    {
                        iFrameRoute.GetFrameRouteInfomationTextAlignment();
                        var iNormVec = iFrameRoute.GetFrameRouteNormal();
                        var iVecVec = iFrameRoute.GetFrameRouteVector();
                        // The cross product of the frame normal and direction gives the frame's
                        // third axis, which decides whether the width or the height faces the
                        // screen.
                        var crossVec = ValleLia.Math.Point.Cross(iNormVec, iVecVec);
                        var unitCrossVec = crossVec.UnitVector();

                        // When the frame normal points at the viewer, the visible size is the
                        // width, so the text moves by half the width plus the margin. If neither
                        // axis is parallel, no shift is made.
                        if (iNormVec.IsParallel(transedZVector))
                        {
                            //幅を適用
                            var shapeWidth = upVec * iFrameRoute.GetFrameShapeWidth() * 0.5;
                            tempPrimitive.Point += shapeWidth;
                            var lineMarginPoint = upVec * (RouteInfomationText.lineMargin / drawingSurface.TransformScale);
                            tempPrimitive.Point += lineMarginPoint;
                        }
                        else if (unitCrossVec.IsParallel(transedZVector))
                        {
                            //高さを適用
                            var shapeHeight = upVec * iFrameRoute.GetFrameShapeHeight() * 0.5;
                            // When the third axis faces the viewer, the visible size is the
                            // height, and the text moves by half of it plus the margin.
                            tempPrimitive.Point += shapeHeight;
                            var lineMarginPoint = upVec * (RouteInfomationText.lineMargin / drawingSurface.TransformScale);
                            tempPrimitive.Point += lineMarginPoint;
                        }

                    }
                    else if (facilityEntity != null && facilityEntity.get_ChainedItem(1) is FacilityItems.ChainedItem ci && ci.Size != null && ci.Size.IsRectDuctType())
                    {
                        //矩形ダクトの場合ここで処理させる。
                        if (ci.Normal.IsParallel(transedZVector))
                        {
                            //幅を適用
                            var facilityWidth = upVec * ci.Size.W * 0.5;
                            // The half-width puts the text at the duct's edge, and the screen
                            // margin is then added beyond it.
                            tempPrimitive.Point += facilityWidth;
                            var lineMarginPoint = upVec * (RouteInfomationText.lineMargin / drawingSurface.TransformScale);
                            tempPrimitive.Point += lineMarginPoint;
                        }
                        else
                        {
                            //幅じゃない場合はYベクトルがZベクトルに平行になる。
                            var liYVector = ci.YVector;
                            // If neither the normal nor the Y vector faces the viewer, the duct
                            // adds no shift.
                            if (liYVector.IsParallel(transedZVector))
                            {
                                //高さを適用
                                var facilityHeight = upVec * ci.Size.H * 0.5;
                                // The half-height puts the text at the duct's top or bottom face,
                                // seen from this view.
                                tempPrimitive.Point += facilityHeight;
                                var lineMarginPoint = upVec * (RouteInfomationText.lineMargin / drawingSurface.TransformScale);
                                tempPrimitive.Point += lineMarginPoint;
                            }
                        }
                    }
                }
            }

            // The decoration types are exclusive: cell number, blink partition, or circled
            // refrigerant size, and only the last one returns early.
            if (this.IsCellNumberText())
            {
                //セル番の装飾処理
                tempPrimitive = this.GetCellNumberTextPrimitive(tempPrimitive, drawingSurface);
            }
            else if (this.IsBlinkPartitionText())
            {
                //ブリンクパーテーションの装飾処理
                tempPrimitive = this.GetBlinkPartitionTextPrimitive(tempPrimitive, drawingSurface, createSettings);
                //ブリンクパーテーションの拡張装飾（背景、ブックマーク）
                this.CreateExtendedDecorationForBlinkPartition(primitiveList, drawingSurface, createSettings);
            }
            else if (this.ContainsRefrigerantSizeNameInCircle())
            {
                //冷媒管サイズ名を丸囲み字体に変換する処理
                //テキストを分割してprimitiveに追加する
                var textList = new List<ValleLia.Primitives.Text>();
                // The method fills textList with the split pieces and returns their combined
                // bounds, which are used only for the background fill.
                var bounds = this.CreateTextPrimitiveWithRefrigerantSizeNameInCircle(drawingSurface, tempPrimitive, textList);

                //塗りつぶし処理
                if (drawingSurface.Type != DrawingSurfaceType.Elevation && drawingSurface.Type != DrawingSurfaceType.Perspective)
                {
                    // The background primitive is built from the returned bounds and added before
                    // the text pieces.
                    var tp = this.GetBkgndRefrigerantSizeTextPrimitive(bounds);
                    tp.ShowPaint = this.Background;
                    primitiveList.Add(tp);
                }

                foreach (ValleLia.Primitives.Text text in textList)
                {
                    // Every split piece shares the same billboard information, so all pieces turn
                    // together in shading.
                    text.ShadingRouteBillboard = sb;
                    primitiveList.Add(text);
                }
                System.GC.KeepAlive(this);
                return;
            }

            //通常処理
            //文字列に記号がはいってたらチェンジする
            var setting = tempPrimitive.Setting;
            // The string is rebuilt by ReNewSlopeSymbolByViewport before the empty-text check, so
            // the symbol change applies to the normal path too.
            setting.String = this.ReNewSlopeSymbolByViewport(drawingSurface);
            tempPrimitive.Setting = setting;
            if (this.IsReplaceEmptyTextToPropertyNameInBrackets(drawingSurface))
            {
                tempPrimitive = this.ReplaceEmptyTextToPropertyNameInBrackets(tempPrimitive, this.StringFormat);
            }

            // The billboard is null unless the pipe-following branch ran.
            tempPrimitive.ShadingRouteBillboard = sb;
            primitiveList.Add(tempPrimitive);
            System.GC.KeepAlive(this);
        }
        //リード線用の描画のラッパー
        protected void CreateDrawEntityWithLeadLine(ref PrimitiveList primitiveList, IDrawingSurface drawingSurface)
        {
            // 引き出し線を追加する
            //オフセットが空でない場合かつ、リード線を持つ場合にリード線を配置する
            if (!this.Offset.IsEmpty() && this.HaveLine)
            {
                // The start point on the text is fixed here; the polyline path below can replace
                // it with the polyline's first point.
                var p = this.GetLeadLineStartPoint(drawingSurface);

                //ポリフラグが立ってる場合の処理
                if (this.Polyline)
                {
                    // skipLeadLinePrimitive only suppresses drawing the polyline; the start point
                    // still moves to the polyline's first point either way.
                    if (this.skipLeadLinePrimitive == false)
                    {
                        //ポリラインを作成
                        var polyPrimitive = new ValleLia.Primitives.Polyline();
                        polyPrimitive.SetPenColor(this.PenColor);
                        polyPrimitive.SetPenPattern(this.PenPattern);
                        polyPrimitive.SetPenWidth(this.PenWidth);
                        polyPrimitive.SetCGColor(this.CGColor);
                        polyPrimitive.Closed = false;

                        //リード線を作成
                        var addPoint = this.leadLinePoints;

                        //終端まで。
                        polyPrimitive.Points.Add(addPoint);
                        // The polyline runs from the stored lead-line points to the text's start
                        // point and is left open, so it is not closed back to its first point.
                        polyPrimitive.Points.Add(p);
                        primitiveList.Add(polyPrimitive);
                    }

                    //以降のリード線はポリラインの先頭点から引く
                    p = this.leadLinePoints[0];
                }

                //外部リード用の処理
                //探索範囲のエンティティIDの数だけループさせる
                int count = this.leadLineEntIDs.Count;
                // This loop reads externalLeadLineEntIDs with the same index, so that list needs
                // at least as many entries as leadLineEntIDs.
                for (var i = 0; i < count; i++)
                {
                    var externalLeadLineEntID = this.externalLeadLineEntIDs[i];
                    var leadLineEntID = this.leadLineEntIDs[i];

                    // Each entity pair can yield several target points, and each one gets its own
                    // line back to p.
                    var points = this.GetLeadLinePoint(externalLeadLineEntID, leadLineEntID, drawingSurface);
                    foreach (ValleLia.Math.Point point in points)
                    {
                        var leadLine = this.GetLeadLinePrimitive(point, p, drawingSurface);
                        // GetLeadLinePrimitive can return null, and those points are skipped.
                        if (leadLine != null)
                        {
                            primitiveList.Add(leadLine);
                        }
                    }
                }
            }


            //primitiveのコピー
            var primitive = new ValleLia.Primitives.Text();
            // The copy keeps this.primitive unchanged while the vectors, line flag and alignment
            // are edited below.
            primitive.Copy(this.primitive);

            // テキストは配管中心になるのでベクトルをもらう
            var vec = new ValleLia.Math.Point();
            var nor = new ValleLia.Math.Point();
            // The text is always oriented by the display vectors here; this method has no
            // pipe-following branch.
            GetDispVector(drawingSurface, ref vec, ref nor);

            //テキストのprimitiveに法線ベクトルと主ベクトルをバインドして表面に貼り付ける
            primitive.Vector = vec;
            primitive.Normal = nor;

            //リード線を表示させないためにprimitiveをカスタム
            primitive.HaveLine = false;

            // Automatic alignment applies only with auto adjustment on, no manual alignment, and a
            // lead line present.
            if (this.AutoAdjustment && this.BaseAlignmentManualed == false && this.HaveLine == true)
            {
                //自動調整が有効でマニュアル設定されていないなら自動修正する
                //リンクエンティティの情報から
                var alignment = this.GetAlignment(drawingSurface);
                var setting = this.primitive.Setting;
                setting.Position = alignment;
                // Only Position is replaced; every other setting comes from the stored primitive,
                // which matches the copy.
                primitive.Setting = setting;
            }

            //セル番の装飾を追加する
            if (this.IsCellNumberText())
            {
                //セル番の装飾処理
                primitive = this.GetCellNumberTextPrimitive(primitive, drawingSurface);
            }
            else if (this.IsCircuitNumberText())
            {
                //系統番号Text装飾処理
                primitive = this.GetCircuitNumberTextPrimitive(primitive, drawingSurface, null);

                //系統番号Textのサブ情報処理
                var subTextPrimitive1 = this.GetCircuitNumberSubTextPrimitive(primitive, drawingSurface, null, 1);
                // Sub-texts 1 to 3 are each optional; a null means that sub line is not shown.
                if (subTextPrimitive1 != null)
                {
                    primitiveList.Add(subTextPrimitive1);
                }
                var subTextPrimitive2 = this.GetCircuitNumberSubTextPrimitive(primitive, drawingSurface, null, 2);
                if (subTextPrimitive2 != null)
                {
                    primitiveList.Add(subTextPrimitive2);
                }
                var subTextPrimitive3 = this.GetCircuitNumberSubTextPrimitive(primitive, drawingSurface, null, 3);
                if (subTextPrimitive3 != null)
                {
                    primitiveList.Add(subTextPrimitive3);
                }

                //系統番号Textの拡張処理（背景・下線・ブックマーク）
                this.CreateExtendedDecoration(primitiveList, drawingSurface, null);
            }
            else if (this.IsBlinkPartitionText())
            {
                //ブリンクパーテーションの装飾処理
                primitive = this.GetBlinkPartitionTextPrimitive(primitive, drawingSurface, null);

                //ブリンクパーテーションの拡張装飾（背景、ブックマーク）
                this.CreateExtendedDecorationForBlinkPartition(primitiveList, drawingSurface, null);
            }

            //冷媒管サイズ名を丸囲み字体に変換する処理
            if (this.ContainsRefrigerantSizeNameInCircle())
            {
                //系統名文字列に丸囲み英数字を表示します。
                var textList = new List<ValleLia.Primitives.Text>();
                // Refrigerant handling runs after any decoration above, so it works on the
                // decorated primitive.
                var bounds = this.CreateTextPrimitiveWithRefrigerantSizeNameInCircle(drawingSurface, primitive, textList);
                // The pieces replace the single text; the underline and the fill are added after
                // them.
                primitiveList.AddRange(textList.ToArray());

                //リードラインとオフセットによる進行方向を求めます。
                if (this.HaveLine)
                {
                    var leadLine = new ValleLia.Math.Line();
                    var leadLineStartPoint = this.GetLeadLineStartPoint(drawingSurface);
                    leadLine.S = leadLineStartPoint;

                    var refLeadLinePoint = new ValleLia.Math.Point();
                    //S-Centerベクトルが矩形ベクトルと同じ向きのほうへ寄せる。
                    var sCenter = bounds.Center - leadLine.S;
                    // The sign of the centre's component along the bounds vector picks the
                    // direction that points from the start toward the text, so the line runs
                    // across the text.
                    if (sCenter.ComponentsOfVector(bounds.Vector) > 0)
                    {
                        refLeadLinePoint = bounds.Vector;
                    }
                    else
                    {
                        refLeadLinePoint = -bounds.Vector;
                    }

                    if (this.IsHorizontalCenterBaseAlignment()) //中央ベースアライメント
                    {
                        var halfWidth = refLeadLinePoint * bounds.Width * 0.5;
                        // With horizontal centre alignment the start sits mid-text, so it is
                        // pulled back half the width to the left edge.
                        leadLine.S -= halfWidth; //これで始点を境界線まで移動した
                    }

                    if (this.IsTopSideBaseAlignment())
                    {
                        //上ベース
                        var offsideHeightPoint = bounds.YVector.UnitVector() * bounds.Height;
                        // With top alignment the start is moved down by the full height, so the
                        // line sits under the text.
                        leadLine.S -= offsideHeightPoint;
                    }
                    else if (this.IsVerticalCenterBaseAlignment())
                    {
                        //中央ベース
                        var halfHeightPoint = bounds.YVector.UnitVector() * bounds.Height * 0.5;
                        // With vertical centre alignment only half the height is needed to reach
                        // the bottom.
                        leadLine.S -= halfHeightPoint;
                    }

                    //横方向に長さ調整を掛ける
                    //倍率指定の場合計算挙動を変更する
                    if (this.StandardScale == 0)
                    {
                        // Without a standard scale, the margin is a screen size divided by
                        // TransformScale. For example, margin 2 at scale 0.5 is 4, so width 40
                        // gives a 36-unit line.
                        var leftRightMargin = primitive.Setting.LeftRightMargin / drawingSurface.TransformScale;
                        var leadLineLengthAddPoint = refLeadLinePoint * (bounds.Width - leftRightMargin);
                        var ePoint = leadLine.S + leadLineLengthAddPoint;
                        //終点に
                        leadLine.E = ePoint;
                    }
                    else
                    {
                        //倍率指定
                        var leftRightMargin = this.StandardScale * primitive.Setting.LeftRightMargin;
                        var leadLineLengthAddPoint = refLeadLinePoint * (bounds.Width - leftRightMargin);
                        var ePoint = leadLine.S + leadLineLengthAddPoint;
                        //終点に
                        leadLine.E = ePoint;
                    }

                    var linePrimitive = new ValleLia.Primitives.Line();
                    linePrimitive.Shape = leadLine;
                    linePrimitive.PenColor = this.PenColor;
                    linePrimitive.PenPattern = this.PenPattern;
                    linePrimitive.PenWidth = this.PenWidth;
                    linePrimitive.CGColor = this.CGColor;
                    // The underline uses the entity's pen settings, the same ones as the polyline
                    // lead.
                    primitiveList.Add(linePrimitive);
                }


                //塗りつぶし処理
                if (drawingSurface.Type != DrawingSurfaceType.Elevation && drawingSurface.Type != DrawingSurfaceType.Perspective)
                {
                    // Same fill rule as the link path: no background on elevation or perspective
                    // surfaces.
                    var tp = this.GetBkgndRefrigerantSizeTextPrimitive(bounds);
                    tp.ShowPaint = this.Background;
                    primitiveList.Add(tp);
                }

            }
            else
            {
                //文字列に記号がはいってたらチェンジする
                var setting = primitive.Setting;
                // Without refrigerant circles the single text is emitted once, after the slope
                // symbol and placeholder substitutions.
                setting.String = this.ReNewSlopeSymbolByViewport(drawingSurface);
                primitive.Setting = setting; //変更を反映し

                if (this.IsReplaceEmptyTextToPropertyNameInBrackets(drawingSurface))
                {
                    primitive = this.ReplaceEmptyTextToPropertyNameInBrackets(primitive, this.StringFormat);
                }

                primitiveList.Add(primitive);
            }
            System.GC.KeepAlive(this);
        }
        //情報と派生してできたtextListを取得して、boundsを返す
        //textpieceの位置調整を行う
        protected ValleLia.Math.Rectangle CreateTextPrimitiveWithRefrigerantSizeNameInCircle(IDrawingSurface drawingSurface, ValleLia.Primitives.Text text, List<ValleLia.Primitives.Text> textList)
        {
            //テキストを行ごとに切り分ける
            //行ごとに切り分けたテキストからBoundsを算出する
            //行ごとのBoundsを結合して一つのBoundsにする。

            var marginPoint = new ValleLia.Math.Point();
            // Margins and line spacing come in two modes: divided by TransformScale when
            // StandardScale is 0, or multiplied by StandardScale otherwise.
            var lineSpace = 0.0;
            if (this.StandardScale == 0)
            {
                // Only the X component is filled, because the pieces are laid out along the local
                // X axis before being turned.
                marginPoint = ValleLia.Math.Point.XVector * (text.Setting.LeftRightMargin / drawingSurface.TransformScale);
                lineSpace = text.Setting.LineSpace / drawingSurface.TransformScale;
            }
            else
            {
                marginPoint = ValleLia.Math.Point.XVector * (this.StandardScale * text.Setting.LeftRightMargin);
                lineSpace = this.StandardScale * text.Setting.LineSpace;
            }


            //行ごとの情報リスト
            var textLineInfos = new List<TextLineInfo>();


            //テキストを改行で分割
            var joinedStrings = this.StringFormat.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < joinedStrings.Length; i++)
            {
                var joinedString = joinedStrings[i];

                var textLine = this.CreateTextLineWithRefrigerantSizeNameInCircle(drawingSurface, joinedString, marginPoint, text);
                // A line that gives no pieces is dropped and adds no height or spacing.
                if (textLine.TextInfos.Count > 0)
                {
                    textLineInfos.Add(textLine);
                }
            }

            //後ろから斜線だけのものを削除していく

            double sa = 0;
            if (this.StandardScale == 0)
            {
                // sa is the character spacing that RemoveTailHideSlopeSymbols receives when
                // trimming trailing symbols.
                sa = text.Setting.Space / drawingSurface.TransformScale;
            }
            else
            {
                sa = this.StandardScale * text.Setting.Space;
            }

            // Trimming goes backward from the last line and stops at the first line that does not
            // end in hidden slope symbols; lines emptied by trimming are removed.
            for (int i = textLineInfos.Count - 1; i >= 0; i--)
            {
                TextLineInfo textLineInfo = textLineInfos[i];
                if (textLineInfo.IsTailHideSlopeSymbols())
                {
                    //後ろから隠しながら
                    textLineInfo.RemoveTailHideSlopeSymbols(sa);
                    if (textLineInfo.TextInfos.Count == 0)
                    {
                        textLineInfos.RemoveAt(i);
                    }
                }
                else
                {
                    break;
                }
            }


            // These totals give the block size. The block is as wide as its widest line and as
            // tall as its lines plus the line spacing.
            double maxHeight = 0;
            double maxWidth = 0;

            foreach (TextLineInfo textLineInfo in textLineInfos)
            {
                //行数分だけ高さを足す
                if (maxHeight == 0)
                {
                    // Spacing is added only once the running height is non-zero. Three lines of
                    // height 10 with spacing 2 give 34.
                    maxHeight = textLineInfo.Bounds.Height + maxHeight;
                }
                else
                {
                    maxHeight = textLineInfo.Bounds.Height + lineSpace + maxHeight;
                }

                //最大横幅を算出
                maxWidth = System.Math.Max(maxWidth, textLineInfo.Bounds.Width);
            }


            var retBounds = new ValleLia.Math.Rectangle();
            var textPieceInfos = new List<TextPieceInfo>();

            // Zero lines leave default bounds and no pieces, so no margins or alignment shifts are
            // applied below.
            if (textLineInfos.Count >= 2)
            {
                retBounds.Normal = ValleLia.Math.Point.ZVector;
                retBounds.Vector = ValleLia.Math.Point.XVector;
                retBounds.Width = maxWidth;
                retBounds.Height = maxHeight;


                //行ごとの位置調整を行う
                var halfHeight = maxHeight * 0.5;
                // edges collects the bounds corners of every line, and their middle becomes the
                // block centre.
                var edges = new ValleLia.Math.PointArray();
                foreach (TextLineInfo textLineInfo in textLineInfos)
                {
                    double sideWidth = 0;
                    //幅がアライメント上位置を決める
                    if (this.IsRightSideBaseAlignment(text.Setting.Fitting))
                    {
                        //右合わせ
                        sideWidth = maxWidth - textLineInfo.Bounds.Width;
                    }
                    else if (this.IsHorizontalCenterBaseAlignment(text.Setting.Fitting))
                    {
                        //中央合わせの場合中央に寄せる
                        sideWidth = (maxWidth - textLineInfo.Bounds.Width) * 0.5;
                    }
                    else
                    {
                        //左寄せ等
                        sideWidth = 0;
                    }


                    // maxHeight shrinks after each line, so lines are stacked about the block
                    // centre. For three lines of 10 with spacing 2 (total 34, half 17), the
                    // offsets are 12, 0 and -12 along Y.
                    var downHeight = maxHeight - (textLineInfo.Bounds.Height * 0.5) - halfHeight;

                    foreach (TextPieceInfo textPieceInfo in textLineInfo.TextInfos)
                    {
                        var downPoint = textPieceInfo.Text.YVector.UnitVector() * downHeight;
                        var addPoint = textPieceInfo.Text.Vector * sideWidth + downPoint;
                        // Pieces move in their own local frame; the turn into the text's plane
                        // happens later.
                        textPieceInfo.Text.Point += addPoint;
                        textPieceInfos.Add(textPieceInfo);
                    }

                    //次の行へ進める
                    maxHeight -= (textLineInfo.Bounds.Height + lineSpace);
                    edges.Add(textLineInfo.Bounds.Edges);
                }

                //Bounds頂点の中間値を取得
                var centerPoint = edges.Middle();
                retBounds.Center = centerPoint;
            }
            else if (textLineInfos.Count == 1)
            {
                //一行だけならその矩形をそのまま使う
                textPieceInfos.AddRange(textLineInfos[0].TextInfos);
                // A single line uses its own bounds unchanged, including its centre.
                retBounds = textLineInfos[0].Bounds;
            }

            var subAddAddPoint = ValleLia.Math.Point.Empty; //サブ位置計算

            var refproperMatrix = ValleLia.Math.Matrix.Identity;
            // Margins and alignment shifts are applied only when there is at least one piece.
            if (textPieceInfos.Count > 0)
            {
                //余白を加える
                if (this.StandardScale == 0)
                {
                    // The margins are added on both sides, so each is doubled.
                    retBounds.Height = retBounds.Height + ((text.Setting.TopBottomMargin * 2) / drawingSurface.TransformScale);
                    retBounds.Width = retBounds.Width + ((text.Setting.LeftRightMargin * 2) / drawingSurface.TransformScale);
                }
                else
                {
                    retBounds.Height = retBounds.Height + (this.StandardScale * (text.Setting.TopBottomMargin * 2));
                    retBounds.Width = retBounds.Width + (this.StandardScale * (text.Setting.LeftRightMargin * 2));
                }


                // This matrix turns the layout from the local XY plane into the plane given by the
                // text's normal and direction.
                refproperMatrix = ValleLia.Math.Matrix.FromPlane(text.Normal, text.Vector);


                //TextPrimitive等に付与する座標位置調整
                var yWidthReDisp = ValleLia.Math.Point.Cross(text.Normal, text.Vector);
                // The unit cross of normal and direction is the text's up axis in world space;
                // alignment shifts are measured along it.
                var yWidthDisp = yWidthReDisp.UnitVector();

                if (this.IsTopSideBaseAlignment(text.Setting.Position))
                {
                    var halfYWidthAddPoint = yWidthDisp * retBounds.Height * 0.5;
                    // Top alignment moves the block down half its height; bottom alignment moves
                    // it up half.
                    subAddAddPoint -= halfYWidthAddPoint;
                }
                else if (this.IsBottomSideBaseAlignment(text.Setting.Position))
                {
                    var halfYWidthAddPoint = yWidthDisp * retBounds.Height * 0.5;
                    subAddAddPoint += halfYWidthAddPoint;
                }

                if (this.IsRightSideBaseAlignment(text.Setting.Position))
                {
                    var widthPoint = text.Vector * retBounds.Width;
                    // Right alignment pulls the block back its full width, and centre alignment
                    // half, so the anchor lands on the block's right edge or middle.
                    subAddAddPoint -= widthPoint;
                }
                else if (this.IsHorizontalCenterBaseAlignment(text.Setting.Position))
                {
                    var halfWidthPoint = text.Vector * retBounds.Width * 0.5;
                    subAddAddPoint -= halfWidthPoint;
                }
            }

            //textListにもたせる
            if (textList != null)
            {
                foreach (TextPieceInfo textPieceInfo in textPieceInfos)
                {
                    var tp = textPieceInfo.Text;
                    // Turning happens before translation, so the local layout offsets are turned
                    // together with the vectors.
                    tp.Vector*=refproperMatrix;
                    tp.Normal*=refproperMatrix;
                    tp.Point*=refproperMatrix;
                    var textPointAddPoint = text.Point + subAddAddPoint;
                    tp.Point+= textPointAddPoint;
                    // The piece takes the offset as a separate property rather than adding it to
                    // its point, while the bounds centre below adds it directly.
                    tp.Offset = text.Offset;

                    if (!textPieceInfo.RefrigerantSizeName)
                    {
                        // Only pieces marked as refrigerant size names keep their decoration; all
                        // others have it cleared.
                        tp.Decoration = ValleLia.Primitives.Text.DecorationType.None;
                    }

                    //アライメントを元テキストに合わせ、表示位置が変わらないよう補正する
                    var beforeEdges = new ValleLia.Math.PointArray();
                    beforeEdges.Add(tp.GetEdge(drawingSurface));
                    var beforeCenter = beforeEdges.Middle();
                    var tpSetting = tp.Setting;
                    tpSetting.Position = text.Setting.Position;
                    tpSetting.Fitting = text.Setting.Fitting;
                    tp.Setting = tpSetting;
                    var afterEdges = new ValleLia.Math.PointArray();
                    afterEdges.Add(tp.GetEdge(drawingSurface));
                    var afterCenter = afterEdges.Middle();
                    // Changing the alignment moves the text's anchor, so the piece is shifted by
                    // the change in its edge centre and stays where it was drawn.
                    tp.Point += beforeCenter - afterCenter;

                    //置換先を代入
                    textList.Add(tp);
                }
            }

            retBounds.Vector *= refproperMatrix;
            retBounds.Normal *= refproperMatrix;
            // The bounds get the same turn as the pieces, so the fill lines up with them.
            retBounds.Center *= refproperMatrix;

            var addBoundsPoint = text.Point + text.Offset + subAddAddPoint;
            // The returned bounds include the text point, the offset and the alignment shift, so
            // callers can use them directly for the fill and the underline.
            retBounds.Center += addBoundsPoint;

            System.GC.KeepAlive(this);
            return retBounds; //最後に矩形を返す
        }
    }
}
