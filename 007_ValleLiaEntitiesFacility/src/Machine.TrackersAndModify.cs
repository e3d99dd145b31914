/*
 * Provides the interactive editing and output behaviour of a machine or equipment entity. It
 * builds the drag handles (trackers) shown on a drawing surface and turns tracker drags back into
 * parameter values and base-point moves. It also applies scale and mirror transforms, produces
 * drawing primitives (including a single-depiction symbol path), tests for duplicate and
 * overlapping shapes, computes an alignment box and writes CEQ exchange rows. Most public methods
 * first branch on the kind of part: end-of-use, electric wire symbol, refrigerant pipe rack stand,
 * straight pipe cover, or old steady rest for air-conditioning equipment. The tracker names
 * created in AddModifyLengthTrackersFor... are the same strings matched in ModifyOnAxisFor..., so
 * the two sides must be changed together. Every edit calls base.Backup() before it writes any
 * parameter.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Primitives;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    #region 施設レイヤ：機械・設備クラス

    #region Machine：機械・設備
    public partial class Machine : FacilityEntity, IModifyOnAxis, IModifyRectangleEdge, IMachineParamChange, IModifyPieceRotate, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustMachine, IDesignSymbolRotateAngle
    {
        #region トラッカー

        /// <summary>
        /// トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">描画対象</param>
        /// <returns>[返値] トラッカー</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // End-of-use machines get only the base trackers, with no length handles and no
            // single-offset handle.
            if (IsEndOfUse())
            {
                return base.CreateTrackers(drawingSurface);
            }

            // Electric wire symbols build their whole tracker set separately and skip every step
            // below.
            if (IsElectricWireSymbol())
            {
                return CreateTrackers_ElectricWireSymbol(drawingSurface);
            }

            Trackers list = base.CreateTrackers(drawingSurface);
            // When the base produces no list there is nothing to add to, so null is passed on to
            // the caller.
            if (list == null)
            {
                return null;
            }

            // Adds the part-specific length handles to this same list. Only refrigerant pipe rack
            // stands and straight pipe covers add any; other parts add nothing here.
            AddModifyLengthTrackers(drawingSurface, list);

            bool single;
            Point point;
            String trackerName;
            Tracker tracker;

            // The single-offset handle is offered only when the entity can be drawn as a single
            // depiction on this surface.
            single = canSingleDepiction(drawingSurface);

            Viewport viewport;
            viewport = drawingSurface as Viewport;
            // A surface that is not a Viewport qualifies; a Viewport qualifies only when it is not
            // the viewport bar.
            if (viewport == null || !viewport.IsViewportBar)
            {
                if (single)
                {
                    Point pt2;
                    pt2 = GetSingleOffsetToModel(drawingSurface);

                    // The tracker name carries both IDs separated by a bar, e.g. layout 3 and
                    // viewport 12 give "3|12", so the command can tell which view's single offset
                    // is being dragged.
                    trackerName = String.Format("{0}|{1}", drawingSurface.LayoutID, drawingSurface.ViewportID);

                    point = this.BasePoint;
                    // The handle sits at the base point shifted by this surface's single offset,
                    // e.g. base (100,50,0) plus offset (10,0,0) gives (110,50,0).
                    point = pt2 + point;

                    tracker = CreateBasicTracker(drawingSurface, point, "Cmd.Facility.SingleOffset", trackerName);
                    if (tracker != null)
                    {
                        tracker.ClientColorNo = SystemColorNo.Tracker_Purple;
                        tracker.Type = TrackerType.Complex;
                        tracker.CursorName = "SingleOffset";
                        tracker.Mode = TrackerMode.Fix;
                    }

                    // Inserted at index 0 so that the single-offset handle comes ahead of all the
                    // base and length handles in the list.
                    list.List.Insert(0, tracker);
                }
            }

            // Keeps this instance reachable up to the return, a pattern repeated throughout this
            // class before each exit.
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// 水平方向移動トラッカーのデータ変更
        /// </summary>
        /// <param name="arg">データ変更用の引数</param>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // The checks run in a fixed order: rack stand, then straight pipe cover, then electric
            // wire symbol. Other parts ignore axis drags entirely.
            if (IsTrackerTypeForRefrigerantPipeRackStand())
            {
                ModifyOnAxisForRefrigerantPipeRackStand(arg);
            }
            else if (IsTrackerTypeForPipeCoverStraight())
            {
                // The rectangle flag decides which parameter is edited: パラメータＺ for a rectangular
                // cover, パラメータＹ for a circular one.
                ModifyOnAxisForPipeCoverStraight(PartsID.IsPipeCoverStraightRectangle(), arg);
            }
            else if(IsElectricWireSymbol())
            {
                ModifyOnAxisForElectricWireSymbol(arg);
            }
        }
        #endregion

        #region 拡大・縮小

        /// <summary>
        /// 拡大・縮小
        /// </summary>
        /// <param name="arg">拡大縮小のパラメーター</param>
        public override void Scale(ScaleArg arg)
        {
            // The backup is taken before base.Scale so that the pre-scale parameters are the ones
            // saved.
            base.Backup();

            base.Scale(arg);

            // Only when part scaling is requested is the part's own factor multiplied, e.g.
            // info.Scale 2 with arg.Scale 0.5 becomes 1. Without it only the base transform
            // applies and the part keeps its size factor.
            if (arg.PartsScale)
            {
                PartsAlignmentInfo info;
                info = base.PartsAlignmentInfo;
                info.Scale = arg.Scale * info.Scale;

                base.PartsAlignmentInfo = info;
            }
        }

        #endregion

        #region 対照移動

        /// <summary>
        /// 対照移動
        /// </summary>
        /// <param name="arg">対照移動の引数</param>
        public override void Reverse(ReverseArg arg)
        {
            // Parameters are saved before the position or orientation is touched.
            base.Backup();

            Point basePoint;
            basePoint = this.BasePoint;
            // The base point is made relative to the mirror centre while the alignment point is
            // reversed, then restored at the end. For example, base (10,0,0) with centre (4,0,0)
            // is (6,0,0) during the reversal and (10,0,0) again afterwards.
            basePoint = basePoint - arg.BasePoint;
            this.BasePoint = basePoint;

            PartsAlignmentInfo info = base.PartsAlignmentInfo;
            info.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            base.PartsAlignmentInfo = info;

            basePoint = this.BasePoint;
            basePoint = basePoint + arg.BasePoint;
            this.BasePoint = basePoint;

            // Orientation is flipped only when part reversal is requested and the entity is not an
            // electric wire symbol; otherwise only the alignment point changes.
            if (!IsElectricWireSymbol() &&  arg.PartsReverse)
            {
                Matrix matrix;
                // Stays the identity when no axis flag is set, so the vectors below are left
                // unchanged in that case.
                matrix = Matrix.Identity;

                PartsAlignmentInfo info2;
                info2 = base.PartsAlignmentInfo;

                // Each active axis toggles ReverseX and rebuilds the matrix from YVector, Normal
                // and all three flags. The matrix is overwritten each time, so the last active
                // branch supplies the one applied. ReverseX ends flipped when one or three axes
                // are set and unchanged when two are set.
                if (arg.ReverseX)
                {
                    int bit;
                    bit = (!info2.ReverseX) ? 1 : 0;
                    info2.ReverseX = (bit == 1);

                    Point p;
                    p = info2.YVector;
                    matrix = info2.GetReverseMatrix(p, info2.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }

                if (arg.ReverseY)
                {
                    int bit;
                    bit = (!info2.ReverseX) ? 1 : 0;
                    info2.ReverseX = (bit == 1);

                    Point p;
                    p = info2.YVector;
                    matrix = info2.GetReverseMatrix(p, info2.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }

                if (arg.ReverseZ)
                {
                    int bit;
                    bit = (!info2.ReverseX) ? 1 : 0;
                    info2.ReverseX = (bit == 1);

                    Point p;
                    p = info2.YVector;
                    matrix = info2.GetReverseMatrix(p, info2.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }

                // Direction and normal are both transformed by the same final matrix before the
                // info is written back.
                info2.Vector.op_MultiplicationAssignment(matrix);
                info2.Normal.op_MultiplicationAssignment(matrix);

                base.PartsAlignmentInfo = info2;
            }
        }
        #endregion

        #region 計測（スピーカーの包絡線の距離）
        /// <summary>
        /// 計測（スピーカーの包絡線の距離）
        /// </summary>
        /// <param name="arg">計測引数</param>
        /// <returns>計測を実施すれば真</returns>
        public virtual Boolean MeasureMove(MeasureArg arg)
        {
            // The speaker envelope-distance measurement is handled entirely by SpeakerMeasureMove;
            // its result is returned unchanged.
            return SpeakerMeasureMove(arg);
        }
        #endregion

        #region クリッピング交差判定
        /// <summary>
        /// クリッピング交差判定
        /// </summary>
        /// <param name="viewport">ビューポート</param>
        /// <returns>クリッピング交差があれば真</returns>
        public override Boolean IntersectsViewportClipBox(Viewport viewport)
        {
            // An electric wire symbol is tested by its vertical wire line against the clip box
            // instead of by the base shape.
            if (IsElectricWireSymbol())
            {
                Boolean isExists;
                Line line = GetVerticalElectricWireLine();
                isExists = viewport.ClipBox.Intersects(line);

                GC.KeepAlive(this);
                return isExists;
            }

            GC.KeepAlive(this);
            return base.IntersectsViewportClipBox(viewport);
        }

        #endregion

        #region プリミティブ配列の取得

        /// <summary>
        /// Shared implementation behind the public GetPrimitives. dispScale is only forwarded on
        /// the electric wire symbol path; the public overload passes -1.
        /// </summary>
        private ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, double dispScale)
        {
            // End-of-use and electric wire symbol entities have their own primitive builders and
            // bypass both paths below.
            if (IsEndOfUse())
            {
                return GetPrimitives_EndOfUse(drawingSurface);
            }

            if (IsElectricWireSymbol())
            {
                return GetPrimitives_ElectricWireSymbol(drawingSurface, dispScale);
            }

            #region 単一描画に向けて

            bool isFlow;
            isFlow = canSingleDepiction(drawingSurface);

            // The symbol path is taken for single depiction. It is also taken for dummy
            // electric-scale parts drawn in 3D model or shading model space.
            if (isFlow || ((drawingSurface.Type == DrawingSurfaceType.In3DModelSpace ||
                            drawingSurface.Type == DrawingSurfaceType.Shading3DModelSpace) &&
                           IsElectricScaleParts() && PartsID.IsDummy()))
            {
                var viewID = drawingSurface.BaseViewportID;

                Boolean isSymbol;
                isSymbol = true;

                PartsItem partsItem;
                // Prefers the design-symbol part and falls back to the real part. isSymbol records
                // which one was found, and later steps branch on it.
                partsItem = this.GetSymbolPartsItem(); //図記号

                if (partsItem == null)
                {
                    isSymbol = false;
                    partsItem = this.GetPartsItem();
                }

                if (partsItem != null)
                {
                    //パーツ図形描画
                    PartsAlignmentInfo info;

                    double electricOfCGScale;
                    // A value of -1 means no CG scale override. It becomes the reciprocal of
                    // BaseScaleOfCG only for dummy electric design symbols on a
                    // ShadingDrawingSurface in 3D model space, e.g. 50 gives 0.02. The zero check
                    // avoids dividing by zero.
                    electricOfCGScale = -1;

                    Boolean isUseElectricSymbol;

                    isUseElectricSymbol = false;

                    if (drawingSurface.Type == DrawingSurfaceType.In3DModelSpace)
                    {
                        if (this.IsElectricDesignSymbol() && this.IsDummy())
                        {
                            var shadingDrawintSurface = drawingSurface as ShadingDrawingSurface;
                            if (shadingDrawintSurface != null)
                            {
                                var scaleOfCG = shadingDrawintSurface.BaseScaleOfCG;
                                if (scaleOfCG != 0.0)
                                {
                                    electricOfCGScale = 1 / scaleOfCG;
                                    isUseElectricSymbol = true;
                                }
                            }
                        }
                    }

                    // The alignment info for single depiction is computed with the override scale,
                    // or with -1 when there is none.
                    info = GetSinglePartsAlignmentInfo(drawingSurface, electricOfCGScale);
                    Boolean isDefaultModelSpace;
                    // A design symbol is drawn with isDefaultModelSpace false, a real part with
                    // true.
                    isDefaultModelSpace = !isSymbol;

                    var primitives = partsItem.GetPrimitives(info, this.ValueParameter, drawingSurface, isDefaultModelSpace);

                    // In the CG electric-symbol case, the primitives just built are replaced by
                    // the CG-scaled symbol primitives.
                    if (isUseElectricSymbol)
                    {
                        isDefaultModelSpace = !isSymbol;
                        primitives = partsItem.GetPrimitivesElectricSymbolOfCG(info, this.ValueParameter, drawingSurface, isDefaultModelSpace);
                    }

                    ReplacementSymbolSubScriptPrimitives(info, drawingSurface, primitives);

                    // The single-depiction result is used only when it holds more than the symbol
                    // subscripts. For example, 3 primitives with SymbolSubScriptCount 3 fall
                    // through to the scaled redraw below, as does a null result.
                    if (primitives != null && primitives.Count - this.SymbolSubScriptCount > 0)
                    {
                        if (IsElectricWireHideArea(drawingSurface))
                        {
                            SetHideAreaMode(primitives);
                        }

                        // Emergency-lighting ellipses and luminaire hatching are added only for
                        // true single depiction, not in the 3D dummy case.
                        if (isFlow)
                        {
                            GetEmergencyLightingEllipsePrimitives(primitives, drawingSurface);
                        }

                        if (IsSpeaker())
                        {
                            SetSpeakerRangeCirclePrimitives(primitives,drawingSurface);
                        }


                        // Arrow marks are rescaled to the surface. On a shading surface the factor
                        // is BaseScaleOfCG / SingleBaseScale; otherwise it is TransformScale /
                        // SingleBaseScale, e.g. 0.01 / 0.02 gives 0.5. The exact type match leaves
                        // subclasses of LineArrowed unscaled.
                        foreach (Primitive prim in primitives.Values)
                        {
                            if (prim.GetType() == typeof(LineArrowed))
                            {
                                LineArrowed lineArrowed = (LineArrowed)prim;

                                var shadingDrawintSurface = drawingSurface as ShadingDrawingSurface;

                                if (shadingDrawintSurface != null)
                                {
                                    var gs = 1 / partsItem.SingleBaseScale;
                                    var scb = shadingDrawintSurface.BaseScaleOfCG;
                                    lineArrowed.MarkSize.Scale((float) (scb*gs));
                                }
                                else
                                {
                                    var gs = 1 / partsItem.SingleBaseScale;
                                    lineArrowed.MarkSize.Scale((float) (drawingSurface.TransformScale * gs));
                                }
                            }
                        }

                        if (isFlow)
                        {
                            GetLuminaireHatching(primitives);
                        }

                        return primitives;
                    }

                    // Fallback when the symbol produced nothing drawable. info itself is still
                    // what the subscript replacement below receives.
                    PartsAlignmentInfo tePartsAlignmentInfo;
                    tePartsAlignmentInfo = info;

                    // In single paper mode the part scale is multiplied by TransformScale /
                    // SingleBaseScale, e.g. 0.01 / 0.02 times 1 gives 0.5.
                    if (this.SinglePaperMode)
                    {
                        tePartsAlignmentInfo.Scale = (drawingSurface.TransformScale / this.SingleBaseScale) * tePartsAlignmentInfo.Scale;
                    }

                    // If a design symbol had been chosen, the real part is drawn instead, without
                    // value parameters. Otherwise the same part is redrawn with them. Both use
                    // isDefaultModelSpace false.
                    if (isSymbol)
                    {
                        partsItem = this.GetPartsItem();
                        primitives = partsItem.GetPrimitives(tePartsAlignmentInfo, null, drawingSurface, false);
                    }
                    else
                    {                        
                        primitives = partsItem.GetPrimitives(tePartsAlignmentInfo, this.ValueParameter, drawingSurface, false);
                    }

                    if (primitives != null)
                    {
                        // The cube cross is applied before subscript replacement and hide-area
                        // marking. A null result here falls through to the default path.
                        primitives = GetCubeCross(primitives, drawingSurface);
                        ReplacementSymbolSubScriptPrimitives(info, drawingSurface, primitives);

                        if (IsElectricWireHideArea(drawingSurface))
                        {
                            SetHideAreaMode(primitives);
                        }

                        return primitives;                        
                    }
                }
            }
            #endregion

            // The default path serves every other case, including a symbol path that produced
            // nothing at all.
            ValleLia.Primitives.Primitives betterPrimitives;
            betterPrimitives = base.GetPrimitives(drawingSurface);

            if (IsElectricWireHideArea(drawingSurface))
            {
                SetHideAreaMode(betterPrimitives);
            }

            if (IsSpeaker())
            {
                SetSpeakerRangeCirclePrimitives(betterPrimitives, drawingSurface);
            }

            return betterPrimitives;
        }

        /// <summary>
        /// プリミティブ配列の取得
        /// </summary>
        /// <param name="drawingSurface">描画対象画面</param>
        /// <returns>プリミティブ配列</returns>
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // -1 is passed for the display scale when the caller gives none.
            return this.GetPrimitives(drawingSurface, -1);
        }

        #endregion

        #region 図面交換データ
        /// <summary>
        /// 図面交換データの取得
        /// </summary>
        /// <param name="ceqFile">図面交換ファイル</param>
        /// <returns>図面交換データ</returns>
        public override String[] GetCEQFormat(CEQExportFile ceqFile)
        {
            // Entities that are not displayed export no row; the caller receives null.
            if (!IsDisplayPrimitive()) //非表示でない
            {
                return null;
            }

            #region 『機械設備図形データ』情報
            FacilityEntity.CEQDataTypeFlag dataType;
            // The data type depends on the file version. Pipe-type output uses the pipe row
            // layout; everything else uses the machine layout.
            dataType = GetCEQExportDataType(ceqFile.FileVersion);
            if (dataType == FacilityEntity.CEQDataTypeFlag.Pipe)
            {
                GC.KeepAlive(this);
                return this.GetCEQFormatPipe(ceqFile);
            }
            #endregion

            return GetCEQFormatMachine(ceqFile);
        }
        #endregion

        #region 重複チェック用の重複判定
        /// <summary>
        /// 重複チェック用の重複判定
        /// </summary>
        /// <param name="entity">対比するエンティティ</param>
        /// <returns>重複していれば真</returns>
        public override Boolean IsNearShape(Entity entity)
        {
            // End-of-use and electric wire symbol entities use their own duplicate tests.
            if (IsEndOfUse())
            {
                return IsNearShape_EndOfUse(entity);
            }

            if (IsElectricWireSymbol())
            {
                return IsNearShape_ElectricWireSymbol(entity);
            }

            Machine entity2;
            entity2 = entity as Machine;

            // Only another Machine can count as a duplicate.
            if (entity2 == null)
            {
                return false;
            }

            // The base geometric test must pass before any attributes are compared.
            if (!base.IsNearShape(entity))
            {
                return false;
            }

            // Attributes are compared only for non-architecture parts that are not old bolt holes,
            // collecting pipes, refrigerant pipe racks or pipe covers. The excluded kinds are
            // duplicates on the geometric test alone.
            if (!IsArchitecture())
            {
                if (!PartsID.IsOldBoltHole())
                {
                    if (EntityType != "Facility.Machine.CollectingPipe")
                    {
                        if (!IsRefrigerantPipeRack() && !IsPipeCover())
                        {
                            // Each attribute is compared only when at least one side has a value.
                            // Both empty counts as a match, while "A" against "" is a mismatch.
                            // The checks run in the order PartsCode, PartsSubCode, 名称, 型番, and the
                            // first mismatch returns false.
                            String partsCode1, partsCode2;
                            partsCode1 = partsCode2 = "";

                            GetParameter("PartsCode", ref partsCode1);
                            entity2.GetParameter("PartsCode", ref partsCode2);
                            if (!String.IsNullOrEmpty(partsCode1) || !String.IsNullOrEmpty(partsCode2))
                            {
                                if (partsCode1 != partsCode2)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }

                            String partsSubCode1, partsSubCode2;
                            partsSubCode1 = partsSubCode2 = "";

                            GetParameter("PartsSubCode", ref partsSubCode1);
                            entity2.GetParameter("PartsSubCode", ref partsSubCode2);
                            if (!String.IsNullOrEmpty(partsSubCode1) || !String.IsNullOrEmpty(partsSubCode2))
                            {
                                if (partsSubCode1 != partsSubCode2)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }

                            String name1, name2;
                            name1 = name2 = "";
                            GetParameter("名称", ref name1);
                            entity2.GetParameter("名称", ref name2);
                            if (!String.IsNullOrEmpty(name1) || !String.IsNullOrEmpty(name2))
                            {
                                if (name1 != name2)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }

                            String name3, name4;
                            name3 = name4 = "";
                            GetParameter("型番", ref name3);
                            entity2.GetParameter("型番", ref name4);
                            if (!String.IsNullOrEmpty(name3) || !String.IsNullOrEmpty(name4))
                            {
                                if (name3 != name4)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }
        #endregion

        #region 重なり警告用の重複判定

        /// <summary>
        /// 重なり警告用の重複判定
        /// </summary>
        /// <param name="dbEntity">判定対象のエンティティ</param>
        /// <param name="drawingSurface">描画対象</param>
        /// <returns>該当他形状と自形状とが重複していれば真</returns>
        public override Boolean IsNearShapeForOverlapEntity(DbEntity dbEntity, IDrawingSurface drawingSurface)
        {
            if (IsEndOfUse())
            {
                return IsNearShapeForOverlapEntity_EndOfUse(dbEntity, drawingSurface);
            }

            if (IsElectricWireSymbol())
            {
                return IsNearShapeForOverlapEntity_ElectricWireSymbol(dbEntity, drawingSurface);
            }

            Machine machine;
            machine = dbEntity as Machine;

            if (machine == null)
            {
                return false;
            }

            // The result is routed through an int but always equals the base test's result for a
            // Machine.
            int ret0;
            if (base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface))
            {
                ret0 = 1;
            }
            else
            {
                ret0 = 0;
            }

            return ret0 != 0;
        }

        /// <summary>
        /// 重なり警告用の重複判定
        /// </summary>
        /// <param name="dbEntity">判定対象のエンティティ</param>
        /// <returns>該当他形状と自形状とが重複していれば真</returns>
        public override Boolean IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {
            // No drawing surface is available in this overload, so null is passed.
            return this.IsNearShapeForOverlapEntity(dbEntity, null);
        }

        #endregion

        #region 矩形(１辺)の修正
        /// <summary>
        /// 矩形(１辺)の修正
        /// </summary>
        /// <param name="arg">矩形(１辺)修正用の引数</param>
        public virtual void ModifyRectangleEdge(ModifyRectangleEdgeArg arg)
        {
            // Only old steady rests for air-conditioning equipment respond; any other part returns
            // without taking a backup.
            if(!PartsID.IsOldSteadyRestForAirConditioningEquipment())
            {
                GC.KeepAlive(this);
                return;
            }

            Double xS, yS;

            // The corner name fixes the sign of each axis: left corners use xS -1 and bottom
            // corners use yS -1. Unknown names return before the backup.
            if (arg.Name == "LeftTopPointOfLower")
            {
                xS = -1; yS = 1;
            }
            else if (arg.Name == "LeftBottomPointOfLower")
            {
                xS = -1; yS = -1;
            }
            else if (arg.Name == "RightTopPointOfLower")
            {
                xS = 1; yS = 1;
            }
            else if (arg.Name == "RightBottomPointOfLower")
            {
                xS = 1; yS = -1;
            }
            else
            {
                GC.KeepAlive(this);
                return;
            }

            #region データ(パラメータ)を保存しておく
            base.Backup();
            #endregion

            #region {Vector}方向の長さ(0.01以下にはしない)
            double length1;
            // The signed drag becomes a length with a floor of 0.01. At a left corner, XValue -3
            // gives 3, while XValue 2 gives -2 and is raised to 0.01.
            length1 = System.Math.Max(arg.XValue * xS, 0.01);
            #endregion

            #region {YVector}方向の長さ(0.01以下にはしない)
            double length2;
            length2 = System.Math.Max(arg.YValue * yS, 0.01);
            #endregion

            this.GetParameterDouble("パラメータＸ");

            // The current Y and Z parameters are the old sizes that the base-point shift is
            // measured against.
            double length4;
            length4 = this.GetParameterDouble("パラメータＹ");

            double length5;
            length5 = this.GetParameterDouble("パラメータＺ");

            #region 基準点の移動
            Point vector;
            Point p1;
            Point p2;
            // The base point moves by half of each size change, signed by the corner. For example,
            // old Y 2, new length1 3 and xS 1 move it 0.5 along Vector. length1 pairs with パラメータＹ
            // and length2 with パラメータＺ.
            vector = this.YVector * ((length2 - length5) * 0.5) * yS;
            p1 = this.Vector * ((length1 - length4) * 0.5) * xS + vector;
            p2 = this.BasePoint + p1;
            this.BasePoint = p2;
            #endregion

            #region パラメータの値の変更

            // Both sizes are stored rounded to two decimals as strings: length1 as パラメータＹ and
            // length2 as パラメータＺ.
            Double length = Calc.Round(length1, 2);
            String key = "パラメータＹ";
            this.SetParameter(key, length.ToString());

            Double value = Calc.Round(length2, 2);
            String key2 = "パラメータＺ";
            this.SetParameter(key2, value.ToString());

            #endregion

            GC.KeepAlive(this);
        }
        #endregion

        #region 機械パラメータによる形状変更
        /// <summary>
        /// 機械パラメータによる形状変更
        /// </summary>
        /// <param name="arg">データ変更用の引数</param>
        public virtual void MachineParamChange(ModifyOnAxisArg arg)
        {
            // Same part guard as ModifyRectangleEdge. For other tracker names the backup is taken
            // but nothing changes.
            if(!PartsID.IsOldSteadyRestForAirConditioningEquipment())
            {
                GC.KeepAlive(this);
                return;
            }

            #region データ(パラメータ)を保存しておく
            base.Backup();
            #endregion

            #region ここで変更を行う
            double length; //長さ
            // パラメータＸ is the total width that the two anti-sway intervals must share.
            Double lengthX = this.GetParameterDouble("パラメータＸ");

            if (arg.Name == "AntiSwayInterval1")
            {
                #region アンチスウェイの間隔1
                double param2Value;
                param2Value = this.GetParameterDouble("パラメータ②"); //アンチスウェイ間隔2

                // The interval is raised to at least 0.01 and then capped at X minus the other
                // interval, e.g. X 10, interval 2 of 4 and a drag of 7 give 6. The cap is applied
                // last, so it wins when X minus the other interval is below 0.01.
                length = System.Math.Max(arg.Value, 0.01);

                double xMax; //XSIZE(最大値)
                xMax = lengthX - param2Value;

                if (length > xMax)
                {
                    length = xMax;
                }

                Double param1Length = Calc.Round(length, 2);
                String param1Key = "パラメータ①"; //アンチスウェイ間隔1
                this.SetParameter(param1Key, param1Length.ToString());
                #endregion
            }
            else if (arg.Name == "AntiSwayInterval2")
            {
                #region アンチスウェイの間隔2
                double param1Value;
                param1Value = this.GetParameterDouble("パラメータ①"); //アンチスウェイ間隔1

                // Mirror of the interval-1 rule with the roles of ① and ② swapped.
                length = System.Math.Max(arg.Value, 0.01);

                double xMax; //XSIZE(最大値)
                xMax = lengthX - param1Value;

                if (length > xMax)
                {
                    length = xMax;
                }

                Double param2Length = Calc.Round(length, 2);
                String param2Key = "パラメータ②"; // アンチスウェイ間隔2
                this.SetParameter(param2Key, param2Length.ToString());
                #endregion
            }

            #endregion

            GC.KeepAlive(this);
        }
        #endregion

        #region 放射状の回転
        /// <summary>
        /// 放射状の回転
        /// </summary>
        /// <param name="arg">放射状の回転の引数</param>
        public override void ModifyPieceRotate(ModifyPieceRotateArg arg)
        {
            // The base rotation runs first; the extra step below adds to it.
            base.ModifyPieceRotate(arg);

            // For the electric wire symbol handle, the angle stored for the current viewport is
            // increased by the drag angle and passed through Angle.Revise360 before being stored
            // back.
            if(arg.Name == "ElectricWireSymbol")
            {
                double value;
                var angle = arg.Angle;

                value = this[this.CurrentViewportID] + angle;
                this[this.CurrentViewportID] = Angle.Revise360(value);
            }
            
            GC.KeepAlive(this);
        }        
        #endregion

        #region ゾーン属性対応：ゾーン情報取得

        #region ゾーンに依存する計算が必要かどうかのチェック

        /// <summary>
        /// ゾーンに依存する計算が必要かどうかのチェック
        /// </summary>
        /// <param name="categoryName">分類名</param>
        /// <param name="isContainExternal">境界参照判定フラグで、境界線が入っていればtrue、入ていなければfalse</param>
        /// <param name="existUnsetZone">未設定のゾーンがあればtrue</param>
        /// <returns>判定リストデータ（担当しないエンティティは初期値のnull）</returns>
        public override List<String> GetDependOnZoneList(String categoryName
                                                       , Boolean isContainExternal
                                                       , ref Boolean existUnsetZone)
        {
            // Electric wire symbols collect zone dependencies themselves; all other machines use
            // the base logic.
            if(IsElectricWireSymbol())
            {
                return GetDependOnZoneList_ElectricWireSymbol(categoryName, isContainExternal, ref existUnsetZone);
            }

            return base.GetDependOnZoneList(categoryName, isContainExternal, ref existUnsetZone);
        }

        #endregion

        #region 省エネ計算対象エンティティの省エネ計算用のデータを集積するメソッド
        
        /// <summary>
        /// 省エネ計算対象エンティティの省エネ計算用のデータを集積するメソッド
        /// </summary>
        /// <param name="zoneCategoryNameList">省エネ計算対象エンティティの計算に使う分類ゾーン名が入ったリスト</param>
        /// <param name="aggregateZones">ゾーン集積クラス</param>
        /// <param name="isContainExternal">境界参照判定フラグで、境界線が入っていればtrue、入ていなければfalse</param>
        /// <param name="ignoreBendRoute">屈曲経路を無視するならtrue</param>
        /// <returns>集計値が入っているプロパティ</returns>
        public override PropertiesOnZones GetBelongZonePropertyData(List<String> zoneCategoryNameList
                                                                  , AggregateZones aggregateZones
                                                                  , Boolean isContainExternal
                                                                  , Boolean ignoreBendRoute)
        {
            // The electric wire symbol version receives no ignoreBendRoute flag.
            if(IsElectricWireSymbol())
            {
                return GetBelongZonePropertyData_ElectricWireSymbol(zoneCategoryNameList, aggregateZones, isContainExternal);
            }

            return base.GetBelongZonePropertyData(zoneCategoryNameList, aggregateZones, isContainExternal, ignoreBendRoute);
        }

        #endregion

        #endregion

        #region 図面枠の基準線

        /// <summary>
        /// 図面枠の基準線
        /// </summary>
        /// <param name="drawingSurface">描画対象</param>
        /// <returns>基準線</returns>
        public override Box GetAlignmentBoundingBox(IDrawingSurface drawingSurface)
        {
            // The box takes the machine's orientation and starts centred on the base point. That
            // centre is kept when there are no primitives.
            Box box = new Box();
            box.Normal = this.Normal;
            box.Vector = this.Vector;
            box.Center = this.BasePoint;

            ValleLia.Primitives.Primitives prims;
            // Uses the public GetPrimitives, so all of its branches (symbol, end-of-use, wire
            // symbol) shape the box.
            prims = GetPrimitives(drawingSurface);
            if (prims != null)
            {
                bool first = true;

                foreach (String key in prims.Keys)
                {

                    Primitive prim = prims[key];

                    // Text is left out unless its key starts with NotSubScriptText, and speaker
                    // range circles are left out, so labels and coverage circles do not enlarge
                    // the frame.
                    if(typeof(Text).IsInstanceOfType(prim) && !key.StartsWith("NotSubScriptText"))
                    {
                        continue;
                    }

                    if (key.StartsWith("SpeakerRangeCircle"))
                    {
                        continue;
                    }

                    Box box2 = prim.GetBoundingBox(box.Normal, box.Vector);
                    
                    // The first counted primitive moves the centre to its own centre, so the base
                    // point no longer anchors the box.
                    if (first)
                    {
                        box.Center = box2.Center;
                        first = false;
                    }

                 
                    // All eight corners of each primitive's oriented box expand the result.
                    for (int j = 0; j < 8; j++)
                    {
                        Point pt = box2.get_Edge(j);
                        box.ExpandArea(pt);
                    }
                }
            }

            GC.KeepAlive(this);
            return box;
        }

        #endregion

        #region 機械・設備基本：トラッカー
        /// <summary>
        /// 冷媒配管ラック架台用のトラッカーか判定
        /// </summary>
        /// <returns>冷媒配管ラック架台用のトラッカーならtrue、そうでないならfalse</returns>
        private Boolean IsTrackerTypeForRefrigerantPipeRackStand()
        {
            // True exactly for refrigerant pipe rack stand parts; decides both tracker creation
            // and drag handling.
            if (PartsID.IsRefrigerantPipeRackStand())
            {
                GC.KeepAlive(this);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// パイプカバー（直管）用のトラッカーか判定   
        /// </summary>
        /// <returns>パイプカバー（直管）用のトラッカーならtrue、そうでないならfalse</returns>
        private Boolean IsTrackerTypeForPipeCoverStraight()
        {
            // Covers both rectangular and circular straight pipe covers.
            if(!PartsID.IsPipeCoverStraightRectangle() && !PartsID.IsPipeCoverStraightCircle())
            {
                return false;
            }
            else
            {
                GC.KeepAlive(this);
                return true;
            }
        }

        /// <summary>
        /// トラッカーの追加
        /// </summary>
        /// <param name="drawingSurface">描画対象</param>
        /// <param name="trackers">トラッカー一覧</param>
        private void AddModifyLengthTrackers(IDrawingSurface drawingSurface, Trackers trackers)
        {
            // Rack stands are checked before pipe covers; any other part adds no length handles.
            if (IsTrackerTypeForRefrigerantPipeRackStand())
            {
                AddModifyLengthTrackersForRefrigerantPipeRackStand(PartsID, drawingSurface, trackers);
            }
            else if (IsTrackerTypeForPipeCoverStraight())
            {
                AddModifyLengthTrackersForPipeCoverStraight(PartsID.IsPipeCoverStraightRectangle(), PartsID, drawingSurface, trackers);
            }
        }

        /// <summary>
        /// トラッカーの追加（冷媒配管ラック架台）
        /// </summary>
        /// <param name="partsID">パーツID</param>
        /// <param name="drawingSurface">描画対象</param>
        /// <param name="trackers">トラッカー一覧</param>
        private void AddModifyLengthTrackersForRefrigerantPipeRackStand(PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            Tracker tracker;

            #region 変数の定義
            
            // Parameter sizes are multiplied by the part scale to get drawing-space sizes, e.g. X
            // 2 at scale 1.5 gives 3.
            Double xSize;
            xSize = base.GetParameterDouble("パラメータＸ")
                  * base.PartsAlignmentInfo.Scale; //安全のためにやっておこう
            
            Double ySize;
            ySize = base.GetParameterDouble("パラメータＹ")
                  * base.PartsAlignmentInfo.Scale; //安全のためにやっておこう
            #endregion

            #region CenterPointOfLower

            Point pt1_2, pt2_2;

            // The lower-centre handle sits on the base point, drags along -Normal and moves the
            // whole entity (Move mode).
            pt2_2 = pt1_2 = BasePoint;

            tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfLower", pt1_2, pt2_2, (-Normal));
            if (tracker != null)
            {

                tracker.Mode = TrackerMode.Move;
                trackers.Add(tracker);
            }
            #endregion

            #region RightPointOfUpper

            Double half;
            // Half the width along YVector places the side handles at the top. With base at the
            // origin, Normal (0,0,1), YVector (0,1,0), xSize 4 and ySize 3: right (0,-2,3), left
            // (0,2,3), upper centre (0,0,3).
            half = xSize * 0.5;

            Point pt1_4, pt2_4;

            pt2_4 = YVector * half;
            pt1_4 = Normal * ySize;

            Point position_4;
            position_4 = BasePoint + pt1_4 - pt2_4;

            // Named RightPointOfUpper; ModifyOnAxisForRefrigerantPipeRackStand matches this exact
            // string, and likewise for the other three handles.
            tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightPointOfUpper", position_4, position_4, (-YVector));
            if (tracker != null)
            {
                tracker.Mode = TrackerMode.Fix;
                trackers.Add(tracker);
            }

            #endregion

            #region LeftPointOfUpper

            Point pt1_3, pt2_3;

            pt1_3 = YVector * half;
            pt2_3 = Normal * ySize;

            Point position_3;
            position_3 = BasePoint + pt2_3 + pt1_3;

            tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftPointOfUpper", position_3, position_3, YVector);
            if (tracker != null)
            {
                tracker.Mode = TrackerMode.Fix;
                trackers.Add(tracker);
            }

            #endregion

            #region CenterPointOfUpper

            Point pt1_5, pt2_5;

            pt1_5 = Normal * ySize;

            pt2_5 = BasePoint + pt1_5;

            tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfUpper", pt2_5, pt2_5, Normal);
            if (tracker != null)
            {
                tracker.Mode = TrackerMode.Fix;
                trackers.Add(tracker);
            }

            #endregion

            GC.KeepAlive(this);
        }

        /// <summary>
        /// トラッカーの追加（パイプカバー（直管））
        /// </summary>
        /// <param name="isRectangle">矩形用のトラッカーならtrue</param>
        /// <param name="partsID">パーツID</param>
        /// <param name="drawingSurface">描画対象</param>
        /// <param name="trackers">トラッカー一覧</param>
        private void AddModifyLengthTrackersForPipeCoverStraight(Boolean isRectangle, PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            Tracker tracker1, tracker2;

            #region 変数の定義

            String key;
            // A rectangular cover keeps its length in パラメータＺ, a circular one in パラメータＹ; the drag
            // handler uses the same choice.
            if (isRectangle)
            {
                key = "パラメータＺ";
            }
            else
            {
                key = "パラメータＹ";
            }

            #endregion

            #region Length : Length

            #region Prepare

            Double length; //長さ

            // The stored length is multiplied by the part scale so the handle lands on the drawn
            // end.
            length = this.GetParameterDouble(key)
                   * base.PartsAlignmentInfo.Scale; //安全のためにやっておこう

            #endregion

            #region Calculation

            Point pt11, pt12;

            pt11 = this.Vector;

            // The direction is flipped when the part is mirrored in X, so the far handle follows
            // the drawn extent.
            if (PartsAlignmentInfo.ReverseX)
            {
                pt11 *= -1;
            }

            pt12 = pt11 * length;

            Point position;

            position = BasePoint + pt12;

            Point pt2;

            pt2 = BasePoint;

            // The far-end handle stays fixed in place and measures from the base point along the
            // run direction.
            tracker1 = CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightBottomPoint", position, pt2, pt11);
            if (tracker1 != null)
            {
                tracker1.Mode = TrackerMode.Fix;
                trackers.Add(tracker1);
            }

            Point pt4;

            pt4 = -pt11;

            Point pt3;

            pt3 = BasePoint;

            // The base-end handle drags opposite the run direction with the far end as its
            // reference, and moves in Move mode.
            tracker2 = CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftBottomPoint", pt3, position, pt4);
            if (tracker2 != null)
            {
                tracker2.Mode = TrackerMode.Move;
                trackers.Add(tracker2);
            }
            #endregion

            #endregion

            GC.KeepAlive(this);
        }
        #endregion

        #region 機械・設備基本：データ変更

        /// <summary>
        /// 水平方向移動トラッカー(冷媒配管ラック架台用)のデータ変更
        /// </summary>
        /// <param name="arg">データ変更用の引数</param>
        private void ModifyOnAxisForRefrigerantPipeRackStand(ModifyOnAxisArg arg)
        {
            #region Value
            Double value;

            // The drag distance is divided by the part scale to get parameter units, e.g. 3 at
            // scale 1.5 gives 2. Base-point moves use the unscaled arg.Value.
            value = arg.Value
                  / base.PartsAlignmentInfo.Scale; //安全のためにやっておこう
            #endregion

            #region Now Size
            String keyX, keyY;

            keyX = "パラメータＸ";
            keyY = "パラメータＹ";

            Double sizeX, sizeY;

            sizeX = this.GetParameterDouble(keyX);
            sizeY = this.GetParameterDouble(keyY);
            #endregion

            #region CenterPointOfLower
            // Lower centre: Y grows by the drag and the base point moves back along Normal by the
            // same drawn distance, e.g. sizeY 5 and value 2 give 7. The point moves only if
            // SetParameter reports success.
            if (arg.Name == "CenterPointOfLower")
            {
                Double length;
                length = Calc.Round(value + sizeY, 2);

                if (this.SetParameter(keyY, length.ToString()))
                {
                    Point pt1;
                    pt1 = this.Normal * (arg.Value);

                    Point position;
                    position = this.BasePoint - pt1;

                    this.BasePoint = position;
                }
            }
            #endregion

            #region RightPointOfUpper
            // Right side: X grows by the drag and the base point shifts half the drag along
            // -YVector, since the width is split about the base point.
            if (arg.Name == "RightPointOfUpper")
            {
                Double length;
                length = Calc.Round(value + sizeX, 2);

                if (this.SetParameter(keyX, length.ToString()))
                {
                    Point pt1;
                    pt1 = this.YVector * arg.Value / 2;

                    Point position;
                    position = this.BasePoint - pt1;

                    this.BasePoint = position;
                }
            }
            #endregion

            #region LeftPointOfUpper
            // Left side: same width change, with the half-drag shift along +YVector instead.
            if (arg.Name == "LeftPointOfUpper")
            {
                Double length;
                length = Calc.Round(value + sizeX, 2);

                if (this.SetParameter(keyX, length.ToString()))
                {
                    Point pt1;
                    pt1 = this.YVector * arg.Value / 2;

                    Point position;
                    position = this.BasePoint + pt1;

                    this.BasePoint = position;
                }
            }
            #endregion

            #region CenterPointOfUpper
            // Upper centre changes only Y; the base point stays where it is.
            if (arg.Name == "CenterPointOfUpper")
            {
                Double length;
                length = Calc.Round(value + sizeY, 2);

                this.SetParameter(keyY, length.ToString());

            }
            #endregion

            GC.KeepAlive(this);
        }


        /// <summary>
        /// 水平方向移動トラッカー（パイプカバー（直管））のデータ変更
        /// </summary>
        /// <param name="isRectangle">矩形用のトラッカーならtrue</param>
        /// <param name="arg">データ変更用の引数</param>
        private void ModifyOnAxisForPipeCoverStraight(Boolean isRectangle, ModifyOnAxisArg arg)
        {
            #region 変数の定義

            String key;
            if (isRectangle)
            {
                key = "パラメータＺ";
            }
            else
            {
                key = "パラメータＹ";
            }
            #endregion

            #region Now Size

            Double size;

            size = GetParameterDouble(key);

            #endregion

            #region RightBottomPoint

            if (arg.Name == "RightBottomPoint")
            {
                Double length;
                // The drag value is the new total drawn length, converted to parameter units and
                // rounded, e.g. 3.456 at scale 1 gives 3.46. The base point is not moved.
                length = Calc.Round(arg.Value / base.PartsAlignmentInfo.Scale, 2); //安全のためにパーツ尺度を参照する

                this.SetParameter(key, length.ToString());
            }
            #endregion

            #region LeftBottomPoint

            if (arg.Name == "LeftBottomPoint")
            {
                Double length;
                length = Calc.Round(arg.Value / base.PartsAlignmentInfo.Scale, 2); //安全のためにパーツ尺度を参照する

                // The base point moves only if SetParameter reports success.
                if (SetParameter(key, length.ToString()))
                {
                    Point pt1;
                    pt1 = this.Vector;

                    if (PartsAlignmentInfo.ReverseX)
                    {
                        pt1 *= -1;
                    }

                    Point position;

                    // size still holds the old length, so the base moves by the drawn length
                    // change. For example, old 2 at scale 1 and a drag to 3 shift it 1 against the
                    // run direction.
                    position = BasePoint - pt1 * (arg.Value - PartsAlignmentInfo.Scale * size);

                    this.BasePoint = position;
                }
            }
            #endregion

            GC.KeepAlive(this);
        }

        #endregion

        #region 図面交換データ

        #region 機械データ群

        private String[] GetCEQFormatPipe(CEQExportFile ceqFile)
        {
            #region 『機械設備図形データ』情報

            //なければ返る
            String[] data;
            // Starts from the base row layout; a null base row means nothing is exported.
            data = GetCEQFormatBase(ceqFile);
            if (data == null)
            {
                return null;
            }

            String[] arry;
            // The first three code values fill fields 4 to 6.
            arry = GetCEQBeCode(ceqFile);

            data[4] = arry[0];
            data[5] = arry[1];
            data[6] = arry[2];

            String s1; //単独複製
            uint viewportID;
            viewportID = ceqFile.ViewportID;

            // Field 7 is the single-duplication code for the export's viewport.
            s1 = GetCEQSingleCode(ceqFile.FileVersion, viewportID);
            data[7] = s1;

            data[8] = "0";

            // Fields 9 to 11 receive the outer dimensions, or "0" where a size does not apply.
            GetCEQPipeValveBoxSize(ref data[9], ref data[10], ref data[11]); //外形長さ情報

            // Fields 12 to 23 are always "0" and field 24 is empty for this row type.
            data[12] = "0";
            data[13] = "0";
            data[14] = "0";
            data[15] = "0";
            data[16] = "0";
            data[17] = "0";
            data[18] = "0";
            data[19] = "0";
            data[20] = "0";
            data[21] = "0";
            data[22] = "0";
            data[23] = "0";
            data[24] = "";

            #endregion
                        
            #region CEQ上部固定情報
            //data[25] : 機械方向
            //data[26] : 機械法線

            Point pt1;
            pt1 = Vector;

            // The machine's direction and normal are written in CEQ point format.
            data[25] = pt1.ToCEQString();

            pt1 = Normal;

            data[26] = pt1.ToCEQString();
            #endregion

            data[27] = GetCEQPipeValveBoxBasePoint(ceqFile);

            // Connection data is written into the row before fields 33 to 36 are set.
            SetCEQPipeConnectInfo(ceqFile, data);

            data[33] = "0";

            data[34] = GetCEQPurposeCode(ceqFile);

            data[35] = GetCEQFlowVolume();

            data[36] = "";

            return data;
        }

        private void GetCEQPipeValveBoxSize(ref String xLen, ref String yLen, ref String zLen)
        {
            //空欄には0が入る
            xLen = yLen = zLen = "0";

            if(PartsID == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // Gasoline traps, grease traps and meter boxes report width, depth and height
            // directly.
            if (PartsID.IsGasolineTrap() || PartsID.IsGreaseTrap() || PartsID.IsMeterBox())
            {
                xLen = GetParametricValue("幅");
                yLen = GetParametricValue("奥行き");
                zLen = GetParametricValue("高さ");
                return;
            }

            if (PartsID.IsValveBox())
            {
                // Folder "101" is treated as a rectangular valve box. Any other folder uses the
                // diameter for both X and Y, plus the height.
                if (PartsID.FolderID == "101") //バルブボックス基本（角形）
                {
                    xLen = GetParametricValue("幅");
                    yLen = GetParametricValue("奥行き");
                    zLen = GetParametricValue("高さ");
                    return;
                }
                else //バルブボックス基本（丸形）
                {
                    String strLen;
                    strLen = GetParametricValue("直径");

                    xLen = strLen;
                    yLen = strLen;
                    zLen = GetParametricValue("高さ");
                    return;
                }
            }

            if (PartsID.IsWateringPlugBox())
            {
                //散水栓ボックス基本（角形）または散水栓ボックス基本（角形色付き）の場合
                if (PartsID.FolderID != "103")
                {
                    xLen = GetParametricValue("幅");
                    yLen = GetParametricValue("奥行き");
                    zLen = GetParametricValue("高さ");
                    return;
                }
                else //散水栓ボックス基本（丸形）または散水栓ボックス基本（丸形色付き）の場合
                {
                    String strLen;
                    strLen = GetParametricValue("直径");

                    xLen = strLen;
                    yLen = strLen;
                    zLen = GetParametricValue("高さ");
                    return;
                }
            }

            return;
        }

        #endregion

        #endregion
    }
    #endregion


    #endregion
}
