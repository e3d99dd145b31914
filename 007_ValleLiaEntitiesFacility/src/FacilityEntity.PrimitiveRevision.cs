/*
 * Fills in the display settings of an entity's keyed primitives before drawing and decides which
 * of them are kept, replaced or dropped. A pen color, width, pattern, hatch style or CG color of 0
 * counts as unset and takes the entity's own value, and paint flags are chosen per primitive.
 * ReviseNormalPrimitives handles the ordinary set; in single paper display it rewrites joint-barb
 * primitives through ExchangeBarb, which builds replacements with the ExchangeBarb_* helpers and
 * trims them against chained items facing the viewer. ReviseInsulationPrimitives either edits the
 * given set in place or builds a new set with a derived insulation primitive per visible shape.
 * AddBasepointPrimitive appends a base point marker for normal-mode viewports, and
 * ExchangeBarbLineToFlangeLength stretches a line to a given length about its midpoint.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Line = ValleLia.Primitives.Line;
using Arc = ValleLia.Primitives.Arc;
using EllipseArc = ValleLia.Primitives.EllipseArc;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 配管図に使われるエンティティ
    /// </summary>
    public abstract partial class FacilityEntity : PartsEntity,
        IMove, IRotate, IScale, IReverse, IDeleteRange,
        IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete,
        IContainerMove,
        IRouteInfomation,
        IBaseFloorName,
        IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        /// <summary>
        /// 通常描画プリミティブを必要に応じて改変した結果のプリミティブを取得する
        /// </summary>
        /// <param name="prims">プリミティブ群</param>
        /// <param name="drawingSurface">現在の描画ビューポート</param>
        /// <param name="thisNode">当該エンティティのコンテナノード情報</param>
        /// <returns>改変したプリミティブ群</returns>
        protected Primitives.Primitives ReviseNormalPrimitives(Primitives.Primitives prims, IDrawingSurface drawingSurface, ref ContainerNode thisNode)
        {
            // A null input yields null rather than an empty set, so callers must check the result
            // before using it.
            if (prims == null)
            {
                return null;
            }

            // isSinglePaperDisplay picks the Single* pen defaults below and turns on the
            // key-prefix handling for barb and pipe primitives; isSingleWorkClear later decides
            // whether "Pipe_" primitives survive in that mode.
            bool isSinglePaperDisplay = this.canSingleDepiction(drawingSurface);
            Primitives.Primitives news = new Primitives.Primitives();
            bool isSingleWorkClear = false;
            // Clearing starts on only for non-route, non-design-symbol entities in single paper
            // mode on a surface that allows single depiction; the checks that follow may switch it
            // off and back on.
            if (isSinglePaperDisplay && !this.IsRoute() && SinglePaperMode && !this.IsDesignSymbol())
            {
                isSingleWorkClear = true;

                Matrix transformMatrix = drawingSurface.TransformMatrix;

                // If any of the alignment's three axes, mapped into view space, has a Z component
                // whose magnitude is within 0.00111 of 1, that axis points straight toward or away
                // from the viewer. For example, a Normal that maps to (0,0,-0.9995) matches, and
                // clearing is cancelled.
                if (Calc.IsNearValue(
                        System.Math.Abs((PartsAlignmentInfo.Vector * transformMatrix).Z), 1.0, 0.00111) ||
                    Calc.IsNearValue(
                        System.Math.Abs((PartsAlignmentInfo.YVector * transformMatrix).Z), 1.0, 0.00111) ||
                    Calc.IsNearValue(
                        System.Math.Abs((PartsAlignmentInfo.Normal * transformMatrix).Z), 1.0, 0.00111))
                {
                    isSingleWorkClear = false;
                }
                // Clearing is restored when a chained item points toward the viewer and
                // IsSingleEdgeSymbol accepts it. Unlike the checks above, this test keeps the sign
                // of Z, so only a transformed Z near +1 counts. The first accepted item ends the
                // search.
                if (!isSingleWorkClear && ChainedItems != null && ChainedItems.Count > 0)
                {
                    foreach (ChainedItem chainedItem in ChainedItems.Dictionary.Values)
                    {
                        if (Calc.IsNearValue((chainedItem.Vector * drawingSurface.TransformMatrix).Z, 1.0,
                                0.00111))
                        {
                            // IsSingleEdgeSymbol receives a fresh ChainedItem filled by Copy, not
                            // the entry stored in the dictionary.
                            ChainedItem tmpItem = new ChainedItem();
                            tmpItem.Copy(chainedItem);
                            if (IsSingleEdgeSymbol(tmpItem, drawingSurface, ref thisNode))
                            {
                                isSingleWorkClear = true;
                                break;
                            }
                        }
                    }
                }
            }

            bool isPurposeJointMarkSewage = IsPurposeJointMarkSewage();
            bool isFlangeLengthDisp = SingleLineSetting.FlangeDisplay;
            List<short> flangeCIList = null;
            List<short> delWeldCIList = null;
            // Flange-length handling stays on only when chained items exist and at least one of
            // the flange or weld-deletion number lists is non-empty. With both lists empty or null
            // it is switched off, and barbs skip the chain-number lookups.
            if (isFlangeLengthDisp && ChainedItems != null)
            {
                //フランジ法兰、溶接焊接
                flangeCIList = ChainedItems.GetNumbers_forFlangeConnectType();
                delWeldCIList = ChainedItems.GetNumbers_forDelWeldConnectType();
                if (flangeCIList == null || flangeCIList.Count == 0)
                {
                    if (delWeldCIList == null || delWeldCIList.Count == 0)
                    {
                        isFlangeLengthDisp = false;
                    }
                }
            }
            // This is computed once from the surface scale and is the starting hide state for
            // every "Barb_" primitive.
            bool isHideBarb = IsHideBarb(drawingSurface.TransformScale);

            // Each primitive is added once under its own key, replaced by barb primitives under
            // possibly suffixed keys, or skipped by a continue. Defaults are written into the
            // primitive objects themselves, so the input set is changed as well.
            foreach (string keyName in prims.Keys)
            {
                Primitive prim = prims[keyName];
                // Gray-painted primitives whose key IsAlwaysPaintPrimitiveSolid accepts are
                // flagged so their paint is always drawn.
                if (prim.Paint == PaintFlags.Gray && IsAlwaysPaintPrimitiveSolid(keyName))
                {
                    prim.AlwaysPaint = true;
                }
                prim.NoneHidePart = true;

                #region ペン色、線幅、パターン設定
	            //ペン色の設定
	            if (prim.GetPenColor() == 0)
	            {
	                // Only an unset color takes PenColor, so explicit per-primitive colors win.
	                // PaintArea and Hatch frames take the same color only when their own frame
	                // color is also unset.
	                prim.SetPenColor(PenColor);
                    if (prim is PaintArea paintarea)
                    {
                        //PaintAreaの枠色
                        if (paintarea.FrameColor == 0)
                        {
                            paintarea.SetFrameColor(PenColor);
                        }
                    }
                    if (prim is Hatch hatch)
                    {
                        //Hatchの枠色
                        if (hatch.FrameColor == 0)
                        {
                            hatch.SetFrameColor(PenColor);
                        }
                    }
	            }

	            //CGの色の設定
	            if (prim.GetCGColor() == 0)
	            {
	                prim.SetCGColor(CGColor);
	            }

                // In single paper display the Single* width and pattern are the defaults, and no
                // hatch defaults are applied; the else branch uses PenWidth and PenPattern and
                // also fills the hatch style.
                if (isSinglePaperDisplay)
                {
                    //ペン幅の設定
                    if (prim.GetPenWidth() == 0)
                    {
                        prim.SetPenWidth(SinglePenWidth);
                        if (prim is PaintArea paintarea)
                        {
                            //PaintAreaの枠線線幅
                            if (paintarea.FrameWidth == 0)
                            {
                                paintarea.SetFrameWidth(SinglePenWidth);
                            }
                        }
                        if (prim is Hatch hatch)
                        {
                            //Hatchの枠線線幅
                            if (hatch.FrameWidth == 0)
                            {
                                hatch.SetFrameWidth(SinglePenWidth);
                            }
                        }
                    }
                    else
                    {
                        // An explicit width is also passed to SetSystemPenWidth, the same as in
                        // the non-single branch.
                        prim.SetSystemPenWidth(prim.GetPenWidth());
                    }

                    //ペン種の設定
                    if (prim.GetPenPattern() == 0)
                    {
                        prim.SetPenPattern(SinglePenPattern);
                        if (prim is PaintArea paintarea)
                        {
                            //PaintAreaの枠線線種
                            if (paintarea.FramePattern == 0)
                            {
                                paintarea.SetFramePattern(SinglePenPattern);
                            }
                        }
                        if (prim is Hatch hatch)
                        {
                            //Hatchの枠線線種
                            if (hatch.FramePattern == 0)
                            {
                                hatch.SetFramePattern(SinglePenPattern);
                            }
                        }
                    }

                    //ソリッド描画の場合は全パーツにペイントを設定
                    if (Paint != PaintFlags.None && IsSinglePaint() && IsPaintable(drawingSurface) && !prim.HideShowPart && prim.Paint == PaintFlags.None)
                    {
                        // Paint is applied here only when IsSinglePaint also holds. A 2D shape
                        // other than an exact PaintArea takes the entity Paint only if
                        // IsReflect2dPaint allows it, while PaintArea and non-2D shapes always
                        // take it.
                        if (prim.Is2D && prim.GetType() != typeof(PaintArea))
                        {
                            //ペイントする図形
                            if (IsReflect2dPaint())
                            {
                                prim.Paint = Paint;
                            }
                        }
                        else
                        {
                            prim.Paint = Paint;
                        }
                    }

	                // Both prefix tests need at least six characters because primType2 takes six.
	                // The bare key "Pipe_" (five characters) fails this test and falls through to
	                // the generic handling below.
	                if (keyName.Length > 5)
	                {
	                    string primType = keyName.Substring(0, 5);
	                    string primType2 = keyName.Substring(0, 6);
                        if (primType.Equals("Barb_") ||
                            primType2.Equals("Barb2_"))
                        {
                            // "Barb_" primitives start from the scale-based hide state. "Barb2_"
                            // ones are never hidden by scale, and they may keep themselves when
                            // ExchangeBarb yields nothing.
                            bool isHideChain = isHideBarb;
                            // The width is captured before SetJointBarbPenWidth changes it. A
                            // flange chain item restores it, and ExchangeBarb uses it as the
                            // default width for converted arcs.
                            short penWidth = prim.GetPenWidth();
                            SetJointBarbPenWidth(prim, drawingSurface, isPurposeJointMarkSewage);
                            bool twiceBarb = false;
                            if (primType2.Equals("Barb2_"))
                            {
                                twiceBarb = true;
                                isHideChain = false;
                            }
                            if (SingleLineSetting.UseSolidLineJointBarb)
                            {
                                //実線
                                prim.SetPenPattern(1);
                            }
                            // The chain item number parsed from the key decides the outcome. A
                            // flange item is always shown at the original width, a weld-deletion
                            // item is always hidden, and any other item keeps the current state.
                            if (isFlangeLengthDisp)
                            {
                                short chainItemNo = GetBarbChainedItemNo(keyName);

                                if (flangeCIList != null && flangeCIList.Contains(chainItemNo))
                                {
                                    //フランジ法兰
                                    isHideChain = false;
                                    prim.SetPenWidth(penWidth);
                                }
                                else
                                {
                                    isHideChain = delWeldCIList != null && delWeldCIList.Contains(chainItemNo) ? true : isHideChain;
                                }
                            }

                            Primitives.Primitives newBarbPrims = null;
                            bool remove = false;
                            // ExchangeBarb always hands back a fresh set in newBarbPrims and may
                            // set remove. When isHideChain is true, arcs are turned into lines.
                            ExchangeBarb(drawingSurface, isHideChain, prim, penWidth, isPurposeJointMarkSewage,
                                ref newBarbPrims, ref remove);
                            // If nothing was produced, a "Barb2_" primitive not marked for removal
                            // is kept as itself. For other barbs the empty set means the barb is
                            // dropped from the result.
                            if (newBarbPrims == null || newBarbPrims.Count == 0)
                            {
                                if (twiceBarb && !remove)
                                {
                                    newBarbPrims = new Primitives.Primitives();
                                    newBarbPrims.Add(keyName, prim);
                                }
                            }
                            foreach (string barbKeyName in newBarbPrims.Keys)
                            {
                                // Each replacement gets SetPrimitiveDisp here, because the
                                // continue below bypasses the generic call at the end of the loop.
                                SetPrimitiveDisp(drawingSurface, newBarbPrims[barbKeyName]);
                                //新しい接合部break図形
                                string vKeyName = barbKeyName;
                                // A key already in the result gets a counter appended, starting at
                                // 0. For example, a second "Barb_3" becomes "Barb_30" and a third
                                // becomes "Barb_31"; the counter keeps climbing until a free key
                                // is found.
                                int suffix = 0;
                                while (news.Contains(vKeyName))
                                {
                                    //キー重複している場合は、キー名に番号を付加
                                    vKeyName = barbKeyName + suffix;
                                    suffix++;
                                }
                                news.Add(vKeyName, newBarbPrims[barbKeyName]);
                            }
                            // Skipping the rest of the loop means the original barb reaches the
                            // result only if it came back in the replacement set.
                            continue;
                        }
                        // "Pipe_" primitives are dropped unless clearing stayed on; the surviving
                        // ones get the joint pen width.
                        if (primType.Equals("Pipe_"))
                        {
                            if (!isSingleWorkClear)
                            {
                                continue;
                            }
                            SetJointBarbPenWidth(prim, drawingSurface);
                        }
                        // "FPipe_" never overlaps the "Pipe_" test, because its first five
                        // characters are "FPipe".
                        if (primType2.Equals("FPipe_"))
                        {
                            //上部配管
                            SetJointBarbPenWidth(prim, drawingSurface);
                            if (SingleLineSetting.UseSolidLineJointBarb)
                            {
                                //実線
                                prim.SetPenPattern(1);
                            }
                            if (prim is Arc arc)
                            {
                                // The view's Z axis is mapped back into model space with the
                                // reverse matrix. An arc is dropped when its normal is not
                                // parallel to that axis or points the same way, so only arcs whose
                                // normal faces opposite it are kept.
                                Point normal = Point.ZVector * drawingSurface.TransformReverseMatrix;
                                bool sameDirection = false;
                                if (!arc.Shape.Normal.IsParallel(normal, ref sameDirection))
                                {
                                    continue;
                                }
                                if (sameDirection)
                                {
                                    continue;
                                }
                            }
                        }
	                }

	                // Every single-mode primitive not skipped above passes through here, including
	                // the kept "Pipe_" and "FPipe_" ones and keys of five characters or fewer.
	                SetValveLayerPenWidth(prim, drawingSurface);
	            }
                else
                {
	                //ペン幅の設定
	                if (prim.GetPenWidth() == 0)
	                {
	                    // This branch mirrors the single-mode defaults but uses the entity's
	                    // ordinary PenWidth and PenPattern.
	                    prim.SetPenWidth(PenWidth);
                        if (prim is PaintArea paintarea)
                        {
                            //PaintAreaの枠線線幅
                            if (paintarea.FrameWidth == 0)
                            {
                                paintarea.SetFrameWidth(PenWidth);
                            }
                        }
                        if (prim is Hatch hatch)
                        {
                            //Hatchの枠線線幅
                            if (hatch.FrameWidth == 0)
                            {
                                hatch.SetFrameWidth(PenWidth);
                            }
                        }
	                }
	                else
	                {
	                    prim.SetSystemPenWidth(prim.GetPenWidth());
	                }

	                //ペン種の設定
	                if (prim.GetPenPattern() == 0)
	                {
	                    prim.SetPenPattern(PenPattern);
                        if (prim is PaintArea paintarea)
                        {
                            //PaintAreaの枠線線種
                            if (paintarea.FramePattern == 0)
                            {
                                paintarea.SetFramePattern(PenPattern);
                            }
                        }
                        if (prim is Hatch hatch)
                        {
                            //Hatchの枠線線種
                            if (hatch.FramePattern == 0)
                            {
                                hatch.SetFramePattern(PenPattern);
                            }
                        }
	                }

	                //ペイントが必要な場合はペイントを設定
	                if (Paint != PaintFlags.None && IsPaintable(drawingSurface) && !prim.HideShowPart && prim.Paint == PaintFlags.None)
	                {
	                    // This is the same paint rule as in single mode, without the IsSinglePaint
	                    // condition.
	                    if (prim.Is2D && prim.GetType() != typeof(PaintArea))
	                    {
	                        //ペイントする図形
	                        if (IsReflect2dPaint())
	                        {
	                            prim.Paint = Paint;
	                        }
	                    }
	                    else
	                    {
	                        prim.Paint = Paint;
	                    }
	                }

                    // Both checks compare exact types, so a PaintArea subclass or a UserPart
                    // subclass does not get hidden-line processing back here.
                    if (prim.GetType() == typeof(PaintArea) && GetType() == typeof(UserPart))
                    {
                        //物件メイン線は隠線処理を行わない
                        //主管は隠線あり
                        prim.NoneHidePart = false;
                    }

					//ハッチの設定
					if (prim.GetHatchStyle() == 0 && keyName != "sprinklerSprayWaterCircle" && keyName != "SpeakerRangeCircle")
					{
						// Hatch style, pitch and width are copied together only when the style is
						// unset. The two named keys are excluded and keep style 0.
						prim.SetHatchStyle(HatchStyle);
                        prim.SetHatchPitch(HatchPitch);
                        prim.SetHatchWidth(HatchWidth);
                    }
                }

	            #endregion

	            // SetPrimitiveDisp runs last, after the pen, paint and hatch values are final.
	            SetPrimitiveDisp(drawingSurface, prim);
	            news.Add(keyName, prim);
            }
            // GC.KeepAlive only keeps this object reachable up to this point; it has no other
            // effect.
            GC.KeepAlive(this);
            return news;
        }

        /// <summary>
        /// 断熱材用プリミティブを改変した結果のプリミティブを取得する
        /// </summary>
        /// <param name="prims">プリミティブ群</param>
        /// <param name="drawingSurface">現在の描画ビューポート</param>
        /// <param name="insulationPrims">断熱材専用のプリミティブ群</param>
        /// <returns>改変したプリミティブ群</returns>
        protected Primitives.Primitives ReviseInsulationPrimitives(Primitives.Primitives prims, IDrawingSurface drawingSurface,Primitives.Primitives insulationPrims)
        {
            // A null input yields null, matching ReviseNormalPrimitives.
            if (prims == null)
            {
                return null;
            }

            // get_PartsSystemData is called with Insulation before InsulationFlag and the
            // insulation display checks below are read.
            get_PartsSystemData(Insulation);
            
            bool hide = false;
            //強制非表示処理
            if (HideViewportIDs != null && ContainsHideAreas(drawingSurface))
            {
                hide = true;
            }

            // With InsulationFlag set, the input set is edited in place and returned as is, and no
            // insulation primitives are added.
            if(InsulationFlag)
            {

	            foreach (string keyName in prims.Keys)
	            {
		            Primitive prim = prims[keyName];
		            prim.NoneHidePart = true;

		            //レイヤ標準色
		            if (prim.GetPenColor() == 0)
		            {
			            prim.SetPenColor(PenColor);
		            }
				
		            //ペン幅
		            if (prim.GetPenWidth() == 0)
			            prim.SetPenWidth(PenWidth);
		            else
			            prim.SetSystemPenWidth(prim.GetPenWidth());

		            //ペン種
		            if (prim.GetPenPattern() == 0)
			            prim.SetPenPattern(PenPattern);

		            //ハッチの設定
		            if (prim.GetHatchStyle() == 0 && keyName != "sprinklerSprayWaterCircle" && keyName != "SpeakerRangeCircle")
		            {
			            prim.SetHatchStyle(HatchStyle);
						prim.SetHatchPitch(HatchPitch);
						prim.SetHatchWidth(HatchWidth);
					}

					//CGの色
					if (prim.GetCGColor() == 0)
					{
						prim.SetCGColor(CGColor);
					}

					// In a hidden area, paint is cleared and HideShowPart plus every HL_ exemption
					// flag is set. Otherwise, on a paintable surface, already-painted primitives
					// keep their paint, and unpainted visible ones get the entity Paint under the
					// usual 2D rule.
					if (hide)
					{
						prim.Paint = PaintFlags.None;
						prim.NoneShowPart = false;
						prim.NoneHidePart = true;
						prim.HideShowPart = true;
						prim.HL_NoneHiddenLine = true;
						prim.HL_NoneHideMesh = true;
						prim.HL_NoneGapHideMesh = true;
						prim.HL_NoneCrossLineMesh = true;
						prim.HL_NoneHideMeshInEntity = true;
						prim.HL_NoneCrossLineMeshInEntity = true;
						prim.HL_NotHiddenInEntity = true;
					}
					else if (Paint != PaintFlags.None && IsPaintable(drawingSurface))
					{
						//ペイントする図形
						if (prim.Paint != PaintFlags.None)
							prim.AlwaysPaint = true;

						//ペイントが必要な場合はペイントを設定
						if (!prim.HideShowPart && prim.Paint == PaintFlags.None)
						{
							if (prim.Is2D && prim.GetType() != typeof(PaintArea))
							{
								//ペイントする図形
								if (IsReflect2dPaint())
								{
									prim.Paint = Paint;
								}
							}
							else
							{
								prim.Paint = Paint;
							}
						}
					}
	            }
	            GC.KeepAlive(this);
	            return prims;

            }
            else
            {
	            // Otherwise a new set is built. It holds the same primitive objects, except for
	            // the clones made for insulation.
	            Primitives.Primitives news = new Primitives.Primitives();

	            foreach (string keyName in prims.Keys)
	            {
		            Primitive prim = prims[keyName];

					//ペイント済みの図形は常にペイントする
		            if (prim.Paint != PaintFlags.None)
			            prim.AlwaysPaint = true;

					//流れ方向の作図は常に作図
		            if (keyName == "flowDisp")
		            {
			            // "flowDisp" is always added with pen and CG defaults, goes through
			            // SetHideAreaMode when hidden, and gets no hatch default or insulation.
			            if (hide)
			            {
				            SetHideAreaMode(prim);
			            }
						//レイヤ標準色
						if (prim.GetPenColor() == 0)
			            {
				            prim.SetPenColor(PenColor);
			            }

			            //ペン幅
			            if (prim.GetPenWidth() == 0)
				            prim.SetPenWidth(PenWidth);
			            else
				            prim.SetSystemPenWidth(prim.GetPenWidth());

			            //ペン種
			            if (prim.GetPenPattern() == 0)
				            prim.SetPenPattern(PenPattern);

				        //CGの色
				        if (prim.GetCGColor() == 0)
				        {
					        prim.SetCGColor(CGColor);
				        }

			            news.Add(keyName, prim);
		            }
		            else if (keyName.StartsWith("SectionMark") || keyName.StartsWith("MarkArea"))
		            {
						// Section marks and mark areas, matched by key prefix, get the same
						// treatment as "flowDisp".
						if (hide)
						{
							SetHideAreaMode(prim);
						}
						//レイヤ標準色
						if (prim.GetPenColor() == 0)
						{
							prim.SetPenColor(PenColor);
						}

						//ペン幅
						if (prim.GetPenWidth() == 0)
							prim.SetPenWidth(PenWidth);
						else
							prim.SetSystemPenWidth(prim.GetPenWidth());

						//ペン種
						if (prim.GetPenPattern() == 0)
							prim.SetPenPattern(PenPattern);

						//CGの色
						if (prim.GetCGColor() == 0)
						{
							prim.SetCGColor(CGColor);
						}
						news.Add(keyName, prim);
					}
		            else
		            {
						// NoneShowPart is read before any flags change. A primitive already marked
						// not to show is left out of the result and only contributes an insulation
						// primitive.
						bool hidePart = prim.NoneShowPart; // 非表示フラグ

						prim.NoneHidePart = true;

						//レイヤ標準色
						if (prim.GetPenColor() == 0)
						{
							prim.SetPenColor(PenColor);
						}

						//ペン幅
						if (prim.GetPenWidth() == 0)
							prim.SetPenWidth(PenWidth);
						else
							prim.SetSystemPenWidth(prim.GetPenWidth());

						//ペン種
						if (prim.GetPenPattern() == 0)
							prim.SetPenPattern(PenPattern);

						//ハッチの設定
						if (prim.GetHatchStyle() == 0 && keyName != "sprinklerSprayWaterCircle" && keyName != "SpeakerRangeCircle")
						{
							prim.SetHatchStyle(HatchStyle);
							prim.SetHatchPitch(HatchPitch);
							prim.SetHatchWidth(HatchWidth);
						}

						//CGの色
						if (prim.GetCGColor() == 0)
						{
							prim.SetCGColor(CGColor);
						}

						// Hidden mode also clears AlwaysPaint, undoing the flag set at the top of
						// the loop for painted primitives.
						if (hide)
						{
							prim.Paint = PaintFlags.None;
							prim.NoneShowPart = false;
							prim.NoneHidePart = true;
							prim.HideShowPart = true;
							prim.HL_NoneHiddenLine = true;
							prim.HL_NoneHideMesh = true;
							prim.HL_NoneGapHideMesh = true;
							prim.HL_NoneCrossLineMesh = true;
							prim.HL_NoneHideMeshInEntity = true;
							prim.HL_NoneCrossLineMeshInEntity = true;
							prim.HL_NotHiddenInEntity = true;
							prim.AlwaysPaint = false;
						}
						if (!hidePart)
						{
							// When insulation is not displayed and the area is not hidden, the
							// entity Paint overwrites the primitive's paint, even an existing one,
							// and even when Paint is None.
							if (!IsDisplayInsulation() && !hide)
								prim.Paint = Paint;

			                news.Add(keyName, prim);

				            // 保温材を表示しない場合は以降の処理は不要
				            if (!IsDisplayInsulation())
				            {
					            continue;
				            }

							// The primitive already in the result keeps its settings, and the
							// insulation flags below go to the copy that feeds
							// GetInsulationPrimitive. For a part marked not to show, no clone is
							// made and the original is used.
							prim = prim.Clone();		// 元のプリミティブに保温材プロパティが影響を与えないように、複製したものに対して操作する。
						}

			            // Pipe entities skip insulation for keys starting with "fireproof"; other
			            // entities insulate every key.
			            if(IsDisplayInsulation() && (!IsPipe() || !keyName.StartsWith("fireproof")))
			            {
				            // This repeats the hide test from the top, so it holds exactly when
				            // hide is false.
				            if (HideViewportIDs == null || !ContainsHideAreas(drawingSurface))
				            {
								// 保温材は常に表示する。ただし、他機器の隠線処理をした際には隠線処理する。
								prim.NoneShowPart = false;
					            prim.HL_NoneHideMeshInEntity = true;
					            prim.HL_NoneCrossLineMeshInEntity = true;

								//非表示でない場合はペイントが必要なら設定
								if (!prim.HideShowPart && prim.Paint == PaintFlags.None)
					            {
						            if (prim.Is2D && prim.GetType() != typeof(PaintArea))
						            {
										//ペイントする図形
										if (IsReflect2dPaint())
							            {
								            prim.Paint = Paint;
							            }
						            }
						            else
						            {
							            prim.Paint = Paint;
						            }
					            }

						        // When the entity HatchStyle is 0, the copy's hatch style is
						        // cleared even if the source primitive had its own.
						        if (HatchStyle == 0)
							        prim.SetHatchStyle(0);
				            }

					        // A null insulation primitive adds nothing. Otherwise it is stored
					        // under the key plus "Insulation", for example "Body" becomes
					        // "BodyInsulation", and is also added to insulationPrims when that set
					        // is given.
					        Primitive insulationPrim = GetInsulationPrimitive(keyName, prim, drawingSurface);
						    if (insulationPrim != null)
						    {
							    news.Add(keyName + "Insulation", insulationPrim);
                                if (insulationPrims != null)
                                {
                                    insulationPrims.Add(keyName + "Insulation", insulationPrim);
                                }
						    }

				        }
					}
	            }
	            GC.KeepAlive(this);
	            return news;
            }
        }

        /// <summary>
        /// 断熱材用プリミティブを改変した結果のプリミティブを取得する
        /// </summary>
        /// <param name="prims">プリミティブ群</param>
        /// <param name="drawingSurface">現在の描画ビューポート</param>
        /// <returns>改変したプリミティブ群</returns>
        protected Primitives.Primitives ReviseInsulationPrimitives(Primitives.Primitives prims, IDrawingSurface drawingSurface)
        {
            // Passing null means no separate insulation set is collected.
            return ReviseInsulationPrimitives(prims, drawingSurface,null);
        }

        /// <summary>
        /// 基点プリミティブを描画ビューポートに合わせて作成し、プリミティブ群に登録する
        /// </summary>
        /// <param name="prims">プリミティブ群</param>
        /// <param name="drawingSurface">現在の描画ビューポート</param>
        protected void AddBasepointPrimitive(IDrawingSurface drawingSurface, Primitives.Primitives prims)
        {
            // A marker is added only in normal create-draw mode, when primitive display is on, and
            // when the surface is a Viewport that does not hide base points.
            if (drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.Normal)
            {
                return;
            }

            if(!IsDisplayPrimitive())
            {
                return;
            }

			if (!(drawingSurface is Viewport viewport) || viewport.HideBasepoint) // 基準点を表示しない
			{
				return;
			}
			// The marker is added only when the entity type's info is an EntityInfo for a machine,
			// pipe, duct or electric entity.
			if (Application.EntityInfos[EntityType] is EntityInfo ei)
            {
	            if (ei.IsMachine || ei.IsPipe || ei.IsDuct || ei.IsElectric)
                {
                    // Because && binds tighter than ||, this skips module members that are not the
                    // module base, and routes that are not modules. A module base is drawn even
                    // when it is a route.
                    if (IsModule && !IsModuleBase || !IsModule && IsRoute())
                    {
                        return;
                    }

                    // The color comes from a setting with default 1. The shape type is parsed from
                    // a setting string and falls back to PointMark.Type.Valvavan when parsing
                    // fails. The marker sits at BasePoint.
                    prims.Add("BasepointValvavan",
                        new Primitives.Point
                        {
                            PenColor = Application.Settings.GetInt16("RubberBasePointSettings.ColorNo", (short)1),
                            PenWidth = PenWidth,
                            PenPattern = PenPattern,
                            Type = Enum.TryParse<PointMark.Type>(
                                Application.Settings.GetString("RubberBasePointSettings.ShapeType", PointMark.Type.Valvavan.ToString()), out var t)
                                ? t
                                : PointMark.Type.Valvavan,
                            Location = BasePoint,
                        });
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 線変更、主管でLine を返します。
        /// </summary>
        /// <param name="prim"></param>
        /// <param name="flangLength"></param>
        /// <returns></returns>
        protected bool ExchangeBarbLineToFlangeLength(Primitive prim, double flangLength)
        {
            // Only a Line (or subclass) is changed: its length becomes flangLength about its
            // midpoint. Any other primitive is left as is and false is returned.
            if (prim is Line line)
            {
                //中央取得
                var middle = line.Shape.Middle;
                //原点へ
                var moveInv = -middle;
                // For example, with Scale working about the origin, a line from (0,0) to (4,0) has
                // middle (2,0) and becomes (-2,0)-(2,0). With flangLength 10 the factor is 2.5,
                // giving (-5,0)-(5,0), and moving back gives (-3,0)-(7,0).
                line.Shape.Move(moveInv);
                //拡大
                double factor = flangLength / line.Shape.Length();
                line.Shape.Scale(factor);
                //元に戻す
                line.Shape.Move(middle);
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// ブレークへ差し替え
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="del"></param>
        /// <param name="prim"></param>
        /// <param name="defPenWidth"></param>
        /// <param name="sewage"></param>
        /// <param name="prims"></param>
        /// <param name="remove"></param>
        protected void ExchangeBarb(IDrawingSurface drawingSurface, bool del, Primitive prim, short defPenWidth, bool sewage, ref Primitives.Primitives prims, ref bool remove)
        {
            // The output set is always replaced by a fresh one and remove starts false, so any
            // values passed in by the caller are discarded.
            prims = new Primitives.Primitives();
            remove = false;

            // The branches compare exact types, so subclasses of Line, Arc or EllipseArc reach the
            // fallback at the end unchanged.
            if (prim.GetType() == typeof(Line))
            {
                if (del)
                {
                    ChainedItem deleChainedItem = null;
                    bool isExitArc = false;
                    // The first chained item whose view-space vector is parallel to Z ends the
                    // scan. isExitArc records that such an item exists, and deleChainedItem is set
                    // only when it points toward +Z.
                    foreach (ChainedItem chainedItem in ChainedItems.Dictionary.Values)
                    {
                        if (!(chainedItem.Vector * drawingSurface.TransformMatrix).IsParallel(Point.ZVector))
                        {
                            continue;
                        }
                        if ((chainedItem.Vector * drawingSurface.TransformMatrix).IsSameDirection(Point.ZVector))
                        {
                            deleChainedItem = chainedItem;
                        }
                        isExitArc = true;
                        break;
                    }

                    Primitive arc = null;
                    ExchangeBarb_Line(drawingSurface, prim, ref prims);
                    if (prims != null && prims.Count > 0)
                    {
                        // The scan stops at the first match. Without a view-parallel item, the
                        // first generated Line is removed; with one, the first Arc is cloned for
                        // conversion.
                        foreach (var name in prims.Keys)
                        {
                            if (prims[name].GetType() == typeof(Line) && !isExitArc)
                            {
                                prims.Remove(name);
                                break;
                            }
                            if (prims[name].GetType() == typeof(Arc) && isExitArc)
                            {
                                arc = prims[name].Clone();
                                break;
                            }
                        }
                    }

                    if (isExitArc)
                    {
                        // When a view-parallel item exists, all generated primitives are
                        // discarded, and only the lines derived from the cloned arc remain.
                        prims.Clear();
                    }
                    if (arc != null)
                    {
                        // The arc gets the pre-adjustment barb width before ExchangeBarb_ArcToLine
                        // adds its lines to prims.
                        arc.SetPenWidth(defPenWidth);
                        ExchangeBarb_ArcToLine(drawingSurface, arc, ref prims);

                        if (deleChainedItem != null)
                        {
                            if (prims != null && prims.Count > 0)
                            {
                                foreach (var name in prims.Keys)
                                {
                                    if (prims[name].GetType() != typeof(Line))
                                    {
                                        continue;
                                    }
                                    Line markLine = (Line)prims[name];
                                    // When the item points toward the viewer, the first Line is
                                    // trimmed in place through its S and E endpoints, using the
                                    // arc radius, the alignment point and the item's vector.
                                    TrimLineforCircle(((Arc)arc).Shape.Radius,
                                        PartsAlignmentInfo.Point
                                        ,deleChainedItem.Vector
                                        , ref markLine.Shape.S, ref markLine.Shape.E);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When not hiding, line replacements are generated. If some chained item
                    // points toward the viewer, the first generated Arc is then trimmed.
                    ExchangeBarb_Line(drawingSurface, prim, ref prims);
                    ChainedItem upwardChainedItem = null;
                    foreach (ChainedItem chainedItem in ChainedItems.Dictionary.Values)
                    {
                        if (!(chainedItem.Vector * drawingSurface.TransformMatrix).IsSameDirection(Point.ZVector))
                        {
                            continue;
                        }
                        upwardChainedItem = chainedItem;
                        break;
                    }

                    if (upwardChainedItem != null)
                    {
                        Primitive arc = null;
                        if (prims != null && prims.Count > 0)
                        {
                            foreach (var name in prims.Keys)
                            {
                                if (prims[name].GetType() != typeof(Arc))
                                {
                                    continue;
                                }
                                arc = prims[name];
                                break;
                            }
                        }

                        if (arc != null)
                        {
                            Arc arcprim = (Arc)arc;
                            // loc lies along the item's vector at the arc center's distance from
                            // the alignment point. For example, with the point at (0,0,0), the
                            // center 5 away and a vector of (0,0,1), loc is (0,0,5).
                            Point loc = PartsAlignmentInfo.Point + upwardChainedItem.Vector * PartsAlignmentInfo.Point.Distance(arcprim.Shape.Center);
                            // TrimArcforCircle updates the arc's start and sweep angles in place,
                            // so the trimmed arc stays in prims.
                            TrimArcforCircle(arcprim.Shape, loc, upwardChainedItem.Vector
                                , ref arcprim.Shape.StartAngle
                                , ref arcprim.Shape.SweepAngle);
                        }
                    }
                }

                GC.KeepAlive(this);
                return;
            }

            if (prim.GetType() == typeof(Arc))
            {
                // ExchangeBarb_Arc may set remove. When hiding, remove is forced back to false,
                // and the first generated Arc is replaced by lines drawn at the default width.
                ExchangeBarb_Arc(drawingSurface, prim, defPenWidth, sewage, ref prims, ref remove);
                if (del)
                {
                    remove = false;
                    if (prims != null && prims.Count > 0)
                    {
                        Primitive arc = null;
                        foreach (var name in prims.Keys)
                        {
                            if (prims[name].GetType() != typeof(Arc))
                            {
                                continue;
                            }
                            arc = prims[name];
                            prims.Remove(name);
                            break;
                        }

                        if (arc != null)
                        {
                            arc.SetPenWidth(defPenWidth);
                            ExchangeBarb_ArcToLine(drawingSurface, arc, ref prims);
                        }
                    }
                }

                GC.KeepAlive(this);
                return;
            }

            if (prim.GetType() == typeof(EllipseArc))
            {
                // This mirrors the Arc case for ellipse arcs, except that remove stays false as
                // set at the top.
                this.ExchangeBarb_EllipseArc(drawingSurface, prim, defPenWidth, ref prims);
                if (del)
                {
                    if (prims != null && prims.Count > 0)
                    {
                        Primitive arc = null;
                        foreach (var name in prims.Keys)
                        {
                            if (prims[name].GetType() != typeof(EllipseArc))
                            {
                                continue;
                            }
                            arc = prims[name];
                            prims.Remove(name);
                            break;
                        }

                        if (arc != null)
                        {
                            arc.SetPenWidth(defPenWidth);
                            ExchangeBarb_EllipseArcToLine(drawingSurface, arc, ref prims);
                        }
                    }
                }
                GC.KeepAlive(this);
                return;
            }

            // Any other primitive type is returned unchanged under "BarbEx_Etc". The set is then
            // non-empty, so the caller adds it instead of dropping it.
            prims.Add("BarbEx_Etc", prim);
            GC.KeepAlive(this);
        }
    }
}
