/*
 * Keeps each facility entity's list of symbol subscript items and turns them into Text primitives
 * for drawing. Adding a subscript builds a primitive set from the design symbol (or, failing that,
 * from the parts item) and lets PartsItem place the new text against it. Other methods clear,
 * remove, reorder, reset, copy, rotate, compare and aggregate the items, and most of those that
 * change the list call Backup() first. Text sizes move between paper and model space using
 * SinglePaperMode, SymbolSubscriptPaperMode, SymbolSubscriptStandardScale and the viewport's
 * TransformScale. Positions are found by chaining plane matrices from the subscript's text plane
 * to the entity plane.
 */
#region Use directives

using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

#endregion Use directives

namespace ValleLia.Entities.Facility
    {
    /// <summary>
    /// 設備エンティティです
    /// </summary>
    /// <remarks>
    /// 設備エンティティの基底クラスです。
    /// </remarks>
    abstract public partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
        {
        #region Methods

        /// <summary>
        /// 付属サブスクリプトを追加します
        /// </summary>
        /// <param name="text">付属サブスクリプトの文字列</param>
        /// <param name="textFormat">付属サブスクリプトの文字フォーマット</param>
        /// <param name="background">付属サブスクリプトの文字背景表示のあり</param>
        /// <param name="drawingType">付属サブスクリプトの文字ビルボード処理</param>
        /// <param name="baseAlignment">付属サブスクリプトの基点揃え</param>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <returns>追加結果（追加できない場合は-1）</returns>
        public int AddSymbolSubScript(string text, TextFormatSetting textFormat, bool background, Text.DrawingType drawingType, ValleLia.Drawing.Text.Alignment baseAlignment, IDrawingSurface drawingSurface)
            {
            // No more than six subscripts are allowed; -1 tells the caller that nothing was added.
            if (SymbolSubScriptCount >= 6)
                {
                return -1;
                }

            // createMode stays true when the design symbol's parts item is found; it later decides
            // whether the fallback primitives are taken without parameters (null) or with
            // ValueParameter.
            bool createMode = true;
            Primitives.Primitives primitives = new Primitives.Primitives();
            // Gathers the symbol body's shapes, skipping Text primitives stored under subscript
            // keys, so the new subscript is placed against the body and not against earlier
            // subscript text.
            PartsItem pitm = GetSymbolPartsItem();
            if (pitm != null)
                {
                //--------------------------------------------------------
                // 設備を作る時に使った図記号の形状属性の取得
                //--------------------------------------------------------

                foreach (string key in pitm.Parts.Keys)
                    {
                    Primitive pri = pitm.Parts[key].Primitive;
                    if (typeof(Text).IsInstanceOfType(pri) && PartsItem.IsSymbolSubScriptKey(key))
                        {
                        continue;
                        }

                    primitives[key] = pitm.Parts[key].Primitive;
                    }
                }
            else
                {
                //--------------------------------------------------------
                // パッチ対策（図記号が無いIFが出現した場合は標設備のParts属性を使う）
                //--------------------------------------------------------
            
                createMode = false;

                // Falls back to the entity's own parts item; with neither item there is nothing to
                // place the text against, so -1 is returned.
                pitm = GetPartsItem();
                if (pitm == null)
                    {
                    return -1;
                    }

                // Only primitives that pass the Visible, Shade and MainPaperMode view masks are
                // used as placement references.
                Databases.Part.ViewMaskFlags dipFlags = Databases.Part.ViewMaskFlags.Visible | Databases.Part.ViewMaskFlags.Shade | Databases.Part.ViewMaskFlags.MainPaperMode;

                Primitives.Primitives srcPrimitives = pitm.GetPrimitives(dipFlags, ValueParameter);

                foreach (string key in srcPrimitives.Keys)
                    {
                    Primitive pri = srcPrimitives[key];
                    if (typeof (Text).IsInstanceOfType(pri) && PartsItem.IsSymbolSubScriptKey(key))
                        {
                        continue;
                        }

                    primitives[key] = pri;
                    }
                }

            //-----------------------------------------
            if (primitives == null || primitives.Count == 0)
                {
                PartsAlignmentInfo al = PartsAlignmentInfo;
                Point offset = GetSingleOffsetToModel(drawingSurface);
                al.Point += offset;

                //----------------------------------------------------
                // 描画属性が無い場合
                //----------------------------------------------------

                primitives = new Primitives.Primitives();

                //-----------------------
                Databases.Part.ViewMaskFlags viewMaskFlag = ViewMaskFlag;
                Primitives.Primitives npri;
                // In create mode pitm still holds the symbol parts item, so the entity's parts
                // item has to be fetched again here.
                if (createMode)
                    {
                    pitm = GetPartsItem();
                    if (pitm == null)
                        {
                        return -1;
                        }
                    npri = pitm.GetPrimitives(viewMaskFlag, null);
                    }
                else
                    {
                    npri = pitm.GetPrimitives(viewMaskFlag, ValueParameter);
                    }
                if (npri != null)
                    {
                    // When the gathered set is empty, the set that GetCubeCross builds from the
                    // parts item's primitives is used as the placement reference instead.
                    primitives = GetCubeCross(npri, drawingSurface);
                    }
                }
            //-----------------------------------------

            uint viewportID = 0;
            if (drawingSurface != null)
                {
                viewportID = drawingSurface.ViewportID;
                }

            // Existing subscripts are put back under "SymbolSubScript_" keys, numbered from 0, so
            // the new text's placement takes them into account.
            for (int i = 0; i < symbolSubScriptItems.Count; ++i)
                {
                string key = "SymbolSubScript_" + i;
                primitives[key] = symbolSubScriptItems[i].GetSubScriptPrimitive(viewportID);
                }

            // vptScale stays 1.0 when there is no viewport or its scale is zero, which keeps the
            // divisions below finite.
            double vptScale = 1.0;
            if (CurrentViewport != null && CurrentViewport.TransformScale != 0.0)
                {
                vptScale = CurrentViewport.TransformScale;
                }

            // Pre-scales the requested size for each mode pair. With single paper mode on and
            // subscript paper mode off, a size of 10 with standard scale 2 and viewport scale 0.5
            // becomes 10 × 2 × 0.5 = 10.
            if (SinglePaperMode)
                {
                if (!SymbolSubscriptPaperMode)
                    {
                    double scale = SymbolSubscriptStandardScale * vptScale;
                    textFormat.TextSize = textFormat.TextSize * scale;
                    }
                }
            else
                {
                if (SymbolSubscriptPaperMode)
                    {
                    // Model-space entity with a paper-space subscript: the size is divided by the
                    // viewport scale, and that division is undone on the created primitive below.
                    textFormat.TextSize = textFormat.TextSize * (1.0 / vptScale);
                    }
                else
                    {
                    // Model-space entity with a model-space subscript: only the standard scale is
                    // applied, so 3 with a standard scale of 2 gives 6.
                    double orgScale = textFormat.TextSize;
                    textFormat.TextSize = SymbolSubscriptStandardScale * orgScale;
                    }
                }

            Point vector = Vector;
            // Design symbols turn their direction vector about Normal by the symbol's rotation
            // angle, so the subscript plane follows the rotated symbol.
            if (IsDesignSymbol())
                {
                IDesignSymbolRotateAngle ro = this as IDesignSymbolRotateAngle;
                if (ro != null)
                    {
                    Matrix mro = Matrix.RotationV(Normal, ro.DesignSymbolRotateAngle);
                    vector *= mro;
                    }
                }
            Matrix mtx = Matrix.FromPlane(Normal, vector);
            Text pri2 = PartsItem.CreateSymbolSubScriptPrimitive(primitives, mtx, text, textFormat, background, drawingType, baseAlignment);
            // The created primitive's Setting.Size is corrected for the two mixed mode pairs,
            // multiplying by 1/vptScale or by vptScale. Setting is read, changed and written back
            // as a whole.
            if (SinglePaperMode&&!SymbolSubscriptPaperMode)
                {
                if (pri2 != null)
                    {
                    ValleLia.Drawing.Text.Setting vs = pri2.Setting;

                    vs.Size *= 1.0 / vptScale;

                    pri2.Setting = vs;
                    }
                }
            else if (!SinglePaperMode && SymbolSubscriptPaperMode)
                {
                if (pri2 != null)
                    {
                    ValleLia.Drawing.Text.Setting ss = pri2.Setting;

                    ss.Size *= vptScale;

                    pri2.Setting = ss;
                    }
                }

            // GC.KeepAlive(this) keeps the entity reachable until this point, and the same call
            // ends most methods in this class.
            GC.KeepAlive(this);
            // The finished primitive goes through the Text overload, and its result is returned
            // unchanged.
            return AddSymbolSubScript(pri2);
            }

        /// <summary>
        /// Builds the format, background, billboard and alignment choices from settings, then hands
        /// them to the full overload, which applies the six-item cap again.
        /// </summary>
        public int AddSymbolSubScript(string text, IDrawingSurface drawingSurface)
            {
            if (SymbolSubScriptCount >= 6)
                {
                return -1;
                }

            //--------------------------------
            // テキストフォーマット
            //--------------------------------

            TextFormatSetting textFormat = new TextFormatSetting();
            string pan = ".";
            string cmd = "Cmd.TextCreatePanelFormat." + "SymbolSubScript" + pan;
            // When the command's saved format cannot be loaded, a format name is read from
            // application settings (default "0") and "Default.TextFormatSettings.<name>." is
            // loaded instead.
            if (!textFormat.Load(cmd, Settings))
                {
                string def_s1 = "Default.TextFormatSettings.StringKey." + "SymbolSubScript";
                string s1 = "0";
                string sFormat = ValleLia.Application.Settings.GetString(def_s1, s1);
                string pan2 = ".";
                string defFormat = "Default.TextFormatSettings.";
                textFormat.Load(defFormat + sFormat + pan2, ValleLia.Application.Settings);
                }

            PartsItem pitem = GetPartsItem();
            // User parts in single paper mode that are not design symbols divide the text size by
            // SingleBaseScale. For example, size 8 with a base scale of 4 becomes 2.
            if (pitem != null && pitem.IsUserParts() && pitem.SinglePaperMode&&!IsDesignSymbol())
                {
                double rate = 1.0 / pitem.SingleBaseScale;
                textFormat.TextSize = textFormat.TextSize * rate;
                }

            string s4 = "Background";
            // The background display is on unless the command settings turn it off.
            bool background = Settings.GetBoolean(cmd + s4, true);

            string s5 = "Billboard";
            // A true "Billboard" setting selects ForceGDI drawing; otherwise NonGDI is used.
            Text.DrawingType drawingType = Settings.GetBoolean(cmd + s5, true) ? Text.DrawingType.ForceGDI : Text.DrawingType.NonGDI;

            string key_baseAlignment = "Cmd.Electric.SymbolSubScriptAddTextFormatPanel.BaseAlignment";
            // The base alignment comes from application settings and falls back to LeftBottom.
            ValleLia.Drawing.Text.Alignment baseAlignment = ValleLia.Application.Settings.GetEnum(key_baseAlignment, ValleLia.Drawing.Text.Alignment.LeftBottom);

            GC.KeepAlive(this);
            return AddSymbolSubScript(text, textFormat, background, drawingType, baseAlignment, drawingSurface);
            }

        /// <summary>
        /// 付属サブスクリプトをクリアします
        /// </summary>
        public void ClearSymbolSubScript()
            {
            // Backup is taken only when something will really change, so clearing an empty list
            // records nothing.
            if (symbolSubScriptItems.Count <= 0)
                {
                GC.KeepAlive(this);
                return;
                }

            Backup();
            symbolSubScriptItems.Clear();

            GC.KeepAlive(this);
            }

        /// <summary>
        /// 付属サブスクリプトを削除します
        /// </summary>
        /// <param name="index">インデックス</param>
        public void RemoveSymbolSubScript(int index)
            {
            // An index outside the range is ignored without a backup or an error.
            if (index < 0 || index >= symbolSubScriptItems.Count)
                {
                GC.KeepAlive(this);
                return;
                }

            Backup();
            symbolSubScriptItems.RemoveAt(index);

            GC.KeepAlive(this);
            }

        /// <summary>
        /// 文字フォーマットをリセットします
        /// </summary>
        public void ResetSymbolSubScript()
            {
            // Clears the list and then sets the standard scale. Single paper mode sets 0.0; a
            // viewport scale of 0.25 sets 1/0.25 = 4; a missing or zero scale sets 1.0.
            ClearSymbolSubScript();

            if (SinglePaperMode)
                {
                SymbolSubscriptStandardScale = 0.0;
                }
            else if (CurrentViewport != null && CurrentViewport.TransformScale != 0.0)
                {
                SymbolSubscriptStandardScale = 1.0 / CurrentViewport.TransformScale;
                }
            else
                {
                SymbolSubscriptStandardScale = 1.0;
                }

            // Default subscripts come from the design symbol, or else from the parts item. Each
            // one is cloned before it is added, so the source primitives are never shared.
            List<Text> srcPris = GetSubscriptPrimitives();
            if (srcPris.Count == 0)
                {
                GC.KeepAlive(this);
                return;
                }

            // 基本図記号が存在している

            foreach (Text src in srcPris)
                {
                Text dst = (Text)src.Clone();
                AddSymbolSubScript(dst);
                }
            }

        /// <summary>
        /// 付属サブスクリプトを指定したエンティティの付属サブスクリプトと同一にします
        /// </summary>
        /// <param name="sourceEntity">エンティティ</param>
        public void CopySymbolSubScripts(FacilityEntity sourceEntity)
            {
            // Replaces this entity's subscripts rather than merging them. sourceEntity must not be
            // null, because its fields are read directly, and each item is cloned so later edits
            // do not reach the source.
            Backup();

            symbolSubscriptStandardScale = sourceEntity.symbolSubscriptStandardScale;

            symbolSubScriptItems.Clear();

            foreach (SymbolSubScriptItem item in sourceEntity.symbolSubScriptItems)
                {
                symbolSubScriptItems.Add(item.Clone());
                }

            GC.KeepAlive(this);
            }

        /// <summary>
        /// 付属サブスクリプトを回転行列で回転させ、表示方法に合わせてスケールを補正します
        /// </summary>
        /// <param name="matrix">回転処理で使われる回転行列</param>
        /// <param name="paperMode">ペーパー空間属性にするかどうか</param>
        public void ReviseSymbolSubScriptByDesignSymbolEdit(Matrix matrix, bool paperMode)
            {
            // Every item is rotated. Its scale changes only when paperMode differs from
            // SinglePaperMode; when they match, the rotation alone is applied.
            foreach (SymbolSubScriptItem item in symbolSubScriptItems)
                {
                item.Rotate(matrix);
                if (SinglePaperMode && !paperMode)
                    {
                    item.ScaleToPaper(this);
                    }
                else if (!SinglePaperMode && paperMode)
                    {
                    item.ScaleToModel(this);
                    }
                }
            }

        /// <summary>
        /// Creates items from the single text primitives whose keys are subscript keys, without
        /// clearing the existing items first. It then sets the standard scale to 0.0 in single
        /// paper mode or 1.0 otherwise, and turns on the old-compatible mode used by
        /// ReplacementSymbolSubScriptPrimitives.
        /// </summary>
        public void InitializeSymbolSubScriptsForDummyEntity()
            {
            Primitives.Primitives primitives = GetSingleTextPrimitives();
            if (primitives.Count == 0)
                {
                GC.KeepAlive(this);
                return;
                }

            foreach (string key in primitives.Keys)
                {
                if (PartsItem.IsSymbolSubScriptKey(key)==false)
                    {
                    continue;
                    }

                symbolSubScriptItems.Add(new SymbolSubScriptItem(this, (Text)primitives[key]));
                }

            if (SinglePaperMode)
                {
                InitializeStandardScale(0.0);
                }
            else
                {
                InitializeStandardScale(1.0);
                }

            isSymbolSubScriptOldCompatibleMode = true;
            }

        /// <summary>
        /// Writes the field directly, with no Backup, unlike the methods that change the list.
        /// </summary>
        public void InitializeStandardScale(double value)
            {
            symbolSubscriptStandardScale = value;
            }

        /// <summary>
        /// Turns a subscript's stored offset into a model point. The offset is moved into the text
        /// plane, scaled per axis and mirrored if needed, then moved back through the subscript
        /// plane and the entity plane, and finally BasePoint and the model offset are added.
        /// </summary>
        public Point GetSymbolSubScriptPoint(int index, IDrawingSurface drawingSurface)
            {
            uint viewportID = 0;
            if (drawingSurface != null)
                {
                viewportID = drawingSurface.ViewportID;
                }

            //---------------------------------------------------------------
            // 座標オフセット値添え字のオフセット座標を取得
            //---------------------------------------------------------------

            Point point = get_SymbolSubScriptOffset(index, viewportID);

            // Expresses the offset in the plane of the subscript's own text (identity when the
            // text is missing), so the per-axis scaling below acts along the text's axes.
            Matrix partsMtx = GetSymbolMatrixToPlaneParts(index, drawingSurface);
            point *= partsMtx;

            //--------------------------------------------------------------
            // 大きさをデバイスコンテキスト倍率に依存しないサイズにするため
            // 付属サブスクリプトの座標オフセットを修正します
            //--------------------------------------------------------------
            if (drawingSurface != null)
                {
                //-------------------
                // 設備の場合
                //-------------------

                if (GetSymbolPartsItem() != null || GetPartsItem() != null)
                    {
                    // 座標値添え字のオフセット座標値を修正する
                    double resultX = point.X;
                    // Arguments 1, 2 and 3 pick the X, Y and Z scale factors, which keep the
                    // offset independent of the device scale.
                    point.X = GetSingleScaleForSubScriptOffset(drawingSurface, 1) * resultX;

                    double resultY = point.Y;
                    point.Y = GetSingleScaleForSubScriptOffset(drawingSurface, 2) * resultY;

                    double resultZ = point.Z;
                    point.Z = GetSingleScaleForSubScriptOffset(drawingSurface, 3) * resultZ;
                    }
                }

            //-------------------------------
            // X軸方向を反転させる
            //-------------------------------

            PartsAlignmentInfo pai = PartsAlignmentInfo;
            // A mirrored entity flips the X offset so the subscript stays on the mirrored side.
            if (pai.ReverseX)
                {
                point.X = -point.X;
                }

            //-------------------------------
            // 文字プリミティブ方向を向く平面上から
            // 付属サブスクリプト回転を司る平面上に修正する
            //-------------------------------

            Matrix sptMtx = GetSymbolMatrixFromPlaneParts(index, drawingSurface);
            point *= sptMtx;

            // 付属サブスクリプト回転を司る平面上から
            // 図記号本体回転を司る平面上に修正する
            Matrix entMtx = GetSymbolMatrixFromPlaneEntity(drawingSurface, true);
            // The true argument makes the entity plane use the single-plane display alignment when
            // the SinglePlaneDisp parameter is set.
            point *= entMtx;

            // 付属サブスクリプト座標を求める時の基準点を揃えるオフセット値を取得
            Point offset = GetSingleOffsetToModel(drawingSurface);
            Point retPoint = BasePoint + point + offset;

            GC.KeepAlive(this);
            return retPoint;
            }

        /// <summary>
        /// indexList gives the new order: slot i receives the item that was at indexList[i]. With
        /// three items, {2,0,1} moves the old third item to the front. Lists whose count differs
        /// from the item count, or that hold an index not below that count, leave the order
        /// unchanged.
        /// </summary>
        public void OrderSymbolSubScripts(List<int> indexList)
            {
            bool b = true;
            if (indexList.Count != SymbolSubScriptCount)
                {
                b = false;
                }

            foreach (int index in indexList)
                {
                if (index < SymbolSubScriptCount)
                    {
                    continue;
                    }

                b = false;
                break;
                }

            if (!b)
                {
                GC.KeepAlive(this);
                return;
                }

            b = false;
            // The identity order {0,1,2,…} returns early, so no backup is recorded.
            for (int i = 0; i < indexList.Count; ++i)
                {
                if (indexList[i] != i)
                    {
                    b = true;
                    break;
                    }
                }
            if (!b)
                {
                GC.KeepAlive(this);
                return;
                }

            Backup();

            // Clones are taken before the list is cleared, because the reordered list is filled
            // from them.
            List<SymbolSubScriptItem> copyItems = new List<SymbolSubScriptItem>();

            foreach (SymbolSubScriptItem item in symbolSubScriptItems)
                {
                copyItems.Add(item.Clone());
                }

            symbolSubScriptItems.Clear();

            for (int i = 0; i < indexList.Count; ++i)
                {
                int index = indexList[i];
                this.symbolSubScriptItems.Add(copyItems[index]);
                }

            GC.KeepAlive(this);
            }

        /// <summary>
        /// Two entities match only when they have the same number of subscripts and equal strings
        /// at each index. A null argument gives false.
        /// </summary>
        public bool EqualsSymbolSubscriptText(FacilityEntity fent)
            {
            if (fent == null)
                {
                return false;
                }

            if (SymbolSubScriptCount != fent.SymbolSubScriptCount)
                {
                GC.KeepAlive(this);
                return false;
                }

            for (int i = 0; i < SymbolSubScriptCount; ++i)
                {
                if (get_SymbolSubScriptText(i) != fent.get_SymbolSubScriptText(i))
                    {
                    return false;
                    }
                }

            GC.KeepAlive(this);
            return true;
            }

        /// <summary>
        /// Replaces every subscript Text primitive in the set with freshly built ones taken from
        /// this entity's items. The old-style text is appended after them only in old-compatible
        /// mode.
        /// </summary>
        protected void ReplacementSymbolSubScriptPrimitives(PartsAlignmentInfo alignmentInfo, IDrawingSurface drawingSurface, Primitives.Primitives primitives)
            {
            if (primitives != null)
                {
                // 付属サブスクリプト削除
                List<string> delKeys = new List<string>();
                // Keys are collected first and removed afterwards, so the collection is not
                // changed while its Keys are being enumerated.
                foreach (string key in primitives.Keys)
                    {
                    if (typeof(Text).IsInstanceOfType(primitives[key]) && PartsItem.IsSymbolSubScriptKey(key))
                        {
                        delKeys.Add(key);
                        }
                    }
                foreach (string delKey in delKeys)
                    {
                    primitives.Remove(delKey);
                    }

                // The count returned by the main pass becomes the starting key number for the
                // old-compatible pass, so the two passes use separate keys.
                int index = AddSymbolSubScriptPrimitivesMainMode(alignmentInfo, drawingSurface, primitives);

                // 旧互換モード時のみの処理

                if (isSymbolSubScriptOldCompatibleMode)
                    {
                    // 添え字を追加

                    index = AddSymbolSubScriptPrimitivesOldCompatibleMode(index, alignmentInfo, primitives);
                    }
                }
            }

        protected void AddSymbolSubScriptAggregateNotes(AggregateData[] aggregateDatas)
            {
            // 付属サブスクリプトの文字列を連結して注記とする

            string strCgNote = "";
            // Joins the subscript texts with a space placed before each text once the note is
            // non-empty. "A" and "B" give "A B", and an empty first text adds no leading space.
            for (int i = 0; i < SymbolSubScriptCount; ++i)
                {
                if (!string.IsNullOrEmpty(strCgNote))
                    {
                    strCgNote += " ";
                    }
                strCgNote += get_SymbolSubScriptText(i);
                }

            // 集計データに設定する

            for (int i = 0; i < aggregateDatas.Length; ++i)
                {
                // Only machine and electric aggregate data receive the note; all other types are
                // left as they are.
                AggregateData ad = aggregateDatas[i];
                AggregateDataMachine adMachine = ad as AggregateDataMachine;
                if (adMachine != null)
                    {
                    adMachine.Note = strCgNote;
                    }
                else
                    {
                    AggregateDataElectric adElectric = ad as AggregateDataElectric;
                    if (adElectric != null)
                        {
                        adElectric.Note = strCgNote;
                        }
                    }
                }

            GC.KeepAlive(this);
            }


        #endregion Methods

        #region Private Methods

        /// <summary>
        /// Adds each item's primitive under "symbol_subscript_N" (N from 0) and returns how many
        /// were added. normalScale is the surface's TransformScale, replaced by BaseScaleOfCG for
        /// electric design symbols on shading surfaces.
        /// </summary>
        private int AddSymbolSubScriptPrimitivesMainMode(PartsAlignmentInfo alignmentInfo, IDrawingSurface drawingSurface, Primitives.Primitives primitives)
            {
            // このスケールはデバイス空間上のサイズ変更に使用される
            double normalScale = 1.0;
            if (drawingSurface != null)
                {
                if (drawingSurface.TransformScale != 0.0)
                    {
                    normalScale = drawingSurface.TransformScale;
                    }

                if (drawingSurface.Type == DrawingSurfaceType.Shading && IsElectricDesignSymbol())
                    {
                    ShadingDrawingSurface shd = drawingSurface as ShadingDrawingSurface;
                    if (shd != null)
                        {
                        normalScale = shd.BaseScaleOfCG;
                        }
                    }
                }

            Text text;
            int addCount = 0;
            uint viewportID = 0;
            if (drawingSurface != null)
                {
                // The base viewport ID is used here, while the other methods use ViewportID.
                viewportID = drawingSurface.BaseViewportID;
                }
            foreach(SymbolSubScriptItem item in symbolSubScriptItems)
                {
                text = item.GetSubScriptPrimitive(viewportID);
                // Items without a primitive for this viewport are skipped and do not use up a key
                // number.
                if (text == null)
                    {
                    continue;
                    }
                alignmentInfo.MovePrimitive(text);

                //--------------------------------------------------------
                // 大きさをデバイスコンテキスト倍率に依存しないサイズにする
                //--------------------------------------------------------
                if (SinglePaperMode && EnablePropertySingleSizeAxis)
                    {
                    double scale1 = GetSymbolRatioByViewScaleW(drawingSurface) * SingleScaleW;
                    double scale2 = GetSymbolRatioByViewScaleH(drawingSurface) * SingleScaleH;
                    double nowScale = (scale1 < scale2) ? scale1 : scale2;

                    double baseScale = get_SingleScale(drawingSurface.ViewportID) * SingleScale;

                    Point p0 = text.BasePoint;
                    Point offset = -p0;
                    text.Move(offset);

                    text.Scale(nowScale / baseScale);

                    text.Move(p0);
                    }

                // When the entity and the subscript use different paper modes, the text is scaled
                // by normalScale (or its inverse) and then moved by p1 − p2, so its base point
                // stays where it was.
                if (SinglePaperMode && !SymbolSubscriptPaperMode)
                    {
                    Point p1 = text.GetBasePoint();
                    text.Scale(normalScale);
                    Point p2 = text.GetBasePoint();
                    Point move = p1 - p2;
                    text.Move(move);
                    }
                else if (!SinglePaperMode && SymbolSubscriptPaperMode)
                    {
                    Point p1 = text.GetBasePoint();
                    text.Scale(1.0 / normalScale);
                    Point p2 = text.GetBasePoint();
                    Point move = p1 - p2;
                    text.Move(move);
                    }

                primitives["symbol_subscript_" + addCount] = text;
                addCount++;
                }

            GC.KeepAlive(this);
            return addCount;
            }

        /// <summary>
        /// Appends the old-style texts after the main-mode keys and skips the first source text.
        /// The skipped text still advances the counter, so a start of 2 with three source texts
        /// writes symbol_subscript_3 and symbol_subscript_4 and returns 5.
        /// </summary>
        private int AddSymbolSubScriptPrimitivesOldCompatibleMode(int baseSymbolIndex, PartsAlignmentInfo alignmentInfo, Primitives.Primitives primitives)
            {
            int addCount = baseSymbolIndex;

            Primitives.Primitives srcPris = GetSingleTextPrimitives();
            if (srcPris.Count == 0)
                {
                GC.KeepAlive(this);
                return baseSymbolIndex;
                }

            Text text;
            bool isFirst = true;
            foreach (string key in srcPris.Keys)
                {
                if (isFirst == false)
                    {
                    text = (Text)srcPris[key].Clone();
                    alignmentInfo.MovePrimitive(text);

                    primitives["symbol_subscript_" + addCount] = text;
                    }
                else
                    {
                    isFirst = false;
                    }

                addCount++;
                }

            GC.KeepAlive(this);
            return addCount;
            }

        /// <summary>
        /// Returns null for an index outside the list.
        /// </summary>
        private Text GetSymbolSubScriptPrimitive(int index, uint viewportID)
            {
            if (index >= 0 && index < symbolSubScriptItems.Count)
                {
                Text text = symbolSubScriptItems[index].GetSubScriptPrimitive(viewportID);
                GC.KeepAlive(this);
                return text;
                }

            GC.KeepAlive(this);
            return null;
            }

        /// <summary>
        /// inFacility is true when the design symbol supplies the parts item and false when the
        /// entity's parts item is used instead. With neither, an empty set is returned.
        /// </summary>
        private Primitives.Primitives GetSingleTextPrimitives()
            {
            PartsItem pitem = null;
            bool inFacility = true;

            // 図記号から取得
            pitem = GetDesignSymbolPartsItem();
            if (pitem != null)
                {
                inFacility = true;
                }
            else
                {
                // パッチ対策（図記号が無いIFが出現した場合は標設備のProperty属性を使う）
                pitem = GetPartsItem();
                inFacility = false;
                }

            if (pitem == null)
                {
                return new Primitives.Primitives();
                }

            Primitives.Primitives retData = pitem.GetSingleTextPrimitives(inFacility);
            GC.KeepAlive(this);
            return retData;
            }

        /// <summary>
        /// Chooses the source in the same way as GetSingleTextPrimitives, but returns the subscript
        /// Text list and gives an empty list when there is no parts item.
        /// </summary>
        private List<Text> GetSubscriptPrimitives()
            {
            PartsItem pitem = null;
            bool inFacility = true;

            pitem = GetDesignSymbolPartsItem();
            if (pitem != null)
                {
                inFacility = true;
                }
            else
                {
                // パッチ対策（図記号が無いIFが出現した場合は標設備のProperty属性を使う）
                pitem = GetPartsItem();
                inFacility = false;
                }

            if (pitem == null)
                {
                return new List<Text>();
                }

            List<Text> retData = pitem.GetSubscriptPrimitives(inFacility);
            GC.KeepAlive(this);
            return retData;
            }

        /// <summary>
        /// Builds a matrix into the plane of the subscript text's Normal and Vector, and gives
        /// identity when no text exists at that index.
        /// </summary>
        private Matrix GetSymbolMatrixToPlaneParts(int index, IDrawingSurface drawingSurface)
            {
            Text text = get_SymbolSubScriptPrimitive(index);
            if (text == null)
                {
                Matrix retData = Matrix.Identity;
                GC.KeepAlive(this);
                return retData;
                }

            Matrix mtx = Matrix.ToPlane(text.Normal, text.Vector);

            GC.KeepAlive(this);
            return mtx;
            }

        private Matrix GetSymbolMatrixToPlaneEntity(IDrawingSurface drawingSurface, bool includeSinglePlaneDisp)
            {
            // str starts as null because it is passed to GetParameter by ref.
            string str = null; // GetParameter未初期化エラー対応
            IDesignSymbolRotateAngle ro;

            PartsAlignmentInfo part = PartsAlignmentInfo;
            if (includeSinglePlaneDisp)
                {
                str = null;
                // The single-plane display alignment replaces the normal one only when the
                // "SinglePlaneDisp" parameter exists and converts to true.
                if (GetParameter("SinglePlaneDisp", ref str) && StringConvert.ToBoolean(str))
                    {
                    part = GetSinglePlaneDispPartsAlignmentInfo(drawingSurface);
                    }
                }

            // 設備図記号の回転角度を考慮します。
            if (IsDesignSymbol())
                {
                ro = this as IDesignSymbolRotateAngle;
                if (ro != null)
                    {
                    // The direction vector is rotated by the design symbol's angle, matching the
                    // rotation applied when a subscript is added.
                    Matrix mro = Matrix.RotationV(part.Normal, ro.DesignSymbolRotateAngle);
                    part.Vector *= mro;
                    }
                }

            Matrix mtx = Matrix.ToPlane(part.Normal, part.Vector);

            GC.KeepAlive(this);
            return mtx;
            }

        private Matrix GetSymbolMatrixFromPlaneParts(int index, IDrawingSurface drawingSurface)
            {
            // The inverse of the text-plane matrix takes a point from the text plane back to the
            // space outside it.
            Matrix mtx = GetSymbolMatrixToPlaneParts(index, drawingSurface);
            Matrix inverse = mtx.Inverse();

            GC.KeepAlive(this);
            return inverse;
            }

        private Matrix GetSymbolMatrixFromPlaneEntity(IDrawingSurface drawingSurface, bool includeSinglePlaneDisp)
            {
            // The inverse of the entity-plane matrix takes a point from the entity plane back
            // toward model space.
            Matrix mtx = GetSymbolMatrixToPlaneEntity(drawingSurface, includeSinglePlaneDisp);
            Matrix inverse = mtx.Inverse();

            GC.KeepAlive(this);
            return inverse;
            }
        #endregion Private Methods
        }
    }
