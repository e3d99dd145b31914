/*
 * Runs a symbol-size editing command on the selected facility entities. OnCommandStatus and
 * OnInitialize apply the same selection check, and OnInitialize also stores the paper mode and
 * width/height mode shared by every selected entity in fields. OnStart sets the viewport field and
 * uses the two modes to pick one of four paths. Each path merges the current values of the
 * selection, marking values that differ between entities as -1, and shows a modal dialog. On OK it
 * writes the result to the selection, or to an expanded set of matching entities from the drawing,
 * then refreshes their containers and flushes the updates once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using Document = ValleLia.Drawing.Document;

namespace ValleLia.Commands.Parts {
    /// <summary>
    /// コマンド：記号サイズ（個別符号含む）
    /// 注）図面印刷時には、建築用拡大係数を考慮する必要はない。
    /// </summary>
    /// <remarks>
    /// 作成： 2015/09/03
    /// 更新： 2015/09/03
    /// </remarks>
    public class SymbolSizeEdit : Command
    {
        /// <summary> 処理対象の図面ビューポート </summary>
        private Viewport viewport;
        /// <summary> 処理対象の設計符号エンティティリスト </summary>
        private DbEntities selectEntities;
        /// <summary>対象エンティティ（基準）が用紙サイズ指定か？</summary>
        private bool isBaseEntitySinglePaperMode = false;
        /// <summary>対象エンティティ（基準）が面積サイズ指定か？</summary>
        private bool isBaseEntitySingleWHMode = false;

        /// <summary> コンストラクタ </summary>
        public SymbolSizeEdit() : base()
        {
        }

        /// <summary>
        /// 指定したエンティティに対して拡大率コマンドが編集可能の対象かどうかを確認します。
        /// </summary>
        /// <returns>拡大率の編集が可能の場合にTrue</returns>
        private static bool IsEnabledEntity(FacilityEntity fentity)
        {
            // A Chamber that is not a design symbol is refused outright. A Chamber that is a
            // design symbol passes this check and reaches the final true.
            if (fentity.IsDesignSymbol() == false && typeof(Chamber).IsInstanceOfType(fentity))
            {
                return false; // 気流到達基点で任意の向きを有する場合は、向きによって大きさが変わってしまうので拡大率操作は不可とした。
            }
            // Only non-design-symbol Diffusers are filtered here, and only when IsHood or
            // IsGallery2 reports true. Any other Diffuser and every design symbol pass on.
            if (fentity is Diffuser && fentity.IsDesignSymbol() == false)
            {
                if (fentity.IsHood() || ((Diffuser)fentity).IsGallery2())
                {
                    return false;
                }
            }
            // Every entity not caught above is accepted, whatever its type. IsEnabledCommand still
            // applies the interface check separately.
            return true;
        }

        /// <summary>
        /// 指定したエンティティに対して拡大率コマンドが編集可能の対象かどうかを確認します。
        /// </summary>
        /// <returns>拡大率の編集が可能の場合にTrue</returns>
        private static bool IsEnabledCommand(DbEntities selectEntities, ref bool isBaseEntitySinglePaperMode, ref bool isBaseEntitySingleWHMode)
        {
            // An empty selection disables the command, so OnStart never runs with nothing to edit.
            if (selectEntities.Count == 0)
            {
                return false;
            }
            // isPaperMode and isWidthMode hold the current entity's modes. The two ref parameters
            // hold the first entity's modes and are the reference that every later entity must
            // match.
            bool isPaperMode = false;
            bool isWidthMode = false;
            bool alreadyFirst = false;
            foreach (DbEntity dbEnt in selectEntities)
            {
                FacilityEntity fe = dbEnt as FacilityEntity;
                // One entity that is not a FacilityEntity rejects the whole selection, not only
                // that entity.
                if (fe == null)
                {
                    return false;
                }
                if (IsEnabledEntity(fe) == false)
                {
                    return false; // コマンドの発行を対象外とする
                }
                // Every selected entity must implement IUseSymbolRatioByViewScale, because the
                // paper-mode paths later cast to it to read and write ratio tables.
                if (fe is IUseSymbolRatioByViewScale == false)
                {
                    return false;
                }
                // Together, SinglePaperMode and EnablePropertySingleSizeAxis decide which of the
                // four OnStart paths runs, so one dialog can serve the whole selection only if all
                // entities agree on both.
                isPaperMode = fe.SinglePaperMode;
                isWidthMode = fe.EnablePropertySingleSizeAxis;
                // The first entity seeds the ref outputs, and they stay written even if a later
                // entity fails. For example, with paper mode true on the first entity and false on
                // the second, the result is false at the second entity while the outputs keep the
                // first entity's modes.
                if (alreadyFirst == false)
                {
                    isBaseEntitySinglePaperMode = isPaperMode;
                    isBaseEntitySingleWHMode = isWidthMode;
                    alreadyFirst = true;
                }
                else if (isBaseEntitySinglePaperMode != isPaperMode)
                {
                    return false;
                }
                else if (isBaseEntitySingleWHMode != isWidthMode)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 指定したエンティティに対して拡大率コマンドが編集可能の対象かどうかを確認します。
        /// </summary>
        /// <returns>拡大率の編集が可能の場合にTrue</returns>
        private static bool IsEnabledCommand(DbEntities selectEntities)
        {
            // A status check only needs the yes/no answer, so the two mode outputs go into
            // throwaway locals. The static overload has no fields to write to anyway.
            bool unused = false;
            bool p = false; 
            return IsEnabledCommand(selectEntities, ref p, ref unused);
        }

        /// <summary>
        /// 指定したエンティティに対して拡大率コマンドが編集可能の対象かどうかを確認します。
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // This is the same validation OnInitialize runs, so the command shows as enabled
            // exactly when OnInitialize would accept the same selection.
            DbEntities selectEntities = selectEntity.GetEntities();
            bool isEnabled = IsEnabledCommand(selectEntities);
            status.Enabled = isEnabled;
        }

        /// <summary>
        /// 指定したエンティティに設定されている拡大率と記号サイズを返します。
        /// ※選択されたエンティティの間の差異は明示されない。
        /// </summary>
        /// <param name="symbolScale">記号の拡大率（エンティティ間で異なる場合は-1）</param>
        /// <param name="symbolSize">記号の基準サイズ（エンティティ間で異なる場合は-1）</param>
        /// <param name="coincidenceSize">拡大率を反映した記号サイズ（エンティティ間で異なる場合は-1）</param>
        /// <param name="isSymbolSizeDisabled">記号サイズを編集できないエンティティが含まれる場合にTrue</param>
        private void GetSymbolSizeByEntities(ref double symbolScale, ref double symbolSize, ref double coincidenceSize, ref bool isSymbolSizeDisabled)
        {
            FacilityEntity fentity;
            double scale;
            double singleSymbolSize;
            double singleCoinSize;
            // -1 is the sentinel for "differs between entities". It is also what the caller gets
            // back when the selection contains no FacilityEntity at all.
            double firstSymbolScale = -1;
            double firstSymbolSize = -1;
            double firstCoinSize = -1;

            isSymbolSizeDisabled = false;

            bool alreadyFirst = false;
            foreach (DbEntity dbEnt in selectEntities)
            {
                fentity = dbEnt as FacilityEntity;
                if (fentity == null)
                {
                    continue;
                }
                // One entity that reports IsEnabledSymbolSize false is enough to set the flag for
                // the whole selection. Its values are still merged below like any other entity's.
                if (!fentity.IsEnabledSymbolSize())
                {
                    isSymbolSizeDisabled = true;
                }
                // The effective scale multiplies the factor for this viewport by the entity-wide
                // SingleScale. For example, a viewport factor of 2 and a SingleScale of 1.5 give
                // 3, so a base size of 10 gives a coincidence size of 30.
                scale = fentity.get_SingleScale(viewport.ViewportID) * fentity.SingleScale;
                singleSymbolSize = fentity.GetSymbolBaseSize();
                singleCoinSize = singleSymbolSize * scale;
                if (alreadyFirst == false)
                {
                    firstSymbolScale = scale;
                    firstSymbolSize = singleSymbolSize;
                    firstCoinSize = singleCoinSize;
                    alreadyFirst = true;
                }
                else
                {
                    // Once a value becomes -1 it stays -1, because the != -1 guard stops later
                    // comparisons against the sentinel. Scales pass scaleExDigit to
                    // Calc.IsNearValue, while sizes use its two-argument form. For scales of 3, 3
                    // and 3.5, firstSymbolScale is -1 after the third entity.
                    if (firstSymbolScale != -1 && !Calc.IsNearValue(firstSymbolScale, scale, scaleExDigit))
                    {
                        firstSymbolScale = -1;
                    }
                    if (firstSymbolSize != -1 && !Calc.IsNearValue(firstSymbolSize, singleSymbolSize))
                    {
                        firstSymbolSize = -1;
                    }
                    if (firstCoinSize != -1 && !Calc.IsNearValue(firstCoinSize, singleCoinSize))
                    {
                        firstCoinSize = -1;
                    }
                }
            }
            // The ref outputs are assigned only here, after the loop, so the caller's initial
            // values are always overwritten.
            symbolScale = firstSymbolScale;
            symbolSize = firstSymbolSize;
            coincidenceSize = firstCoinSize;

            // GC.KeepAlive keeps this command object reachable until this point. The same call
            // ends most methods of the class.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したエンティティに設定されている拡大率情報と、縮小率比率情報を取得します。
        /// ※選択されたエンティティの間の差異は明示されない。
        /// 表示モードを切り替えた場合、当該エンティティは拡大率情報を空にします。
        /// </summary>
        /// <param name="symbolScaleW">設計符号の横幅拡大率（エンティティ間で異なる場合は-1）</param>
        /// <param name="symbolScaleH">設計符号の縦幅拡大率（エンティティ間で異なる場合は-1）</param>
        private void GetSymbolSizeByEntities(ref double symbolScaleW, ref double symbolScaleH, ref double symbolSizeW, ref double symbolSizeH, ref double coincidenceSizeW, ref double coincidenceSizeH)
        {
            FacilityEntity fentity;
            double firstSymbolScaleW = -1;
            double firstSymbolScaleH = -1;
            double firstSymbolSizeW = -1;
            double firstSymbolSizeH = -1;
            double firstCoinSizeW = -1;
            double firstCoinSizeH = -1;

            bool alreadyFirst = false;
            foreach (DbEntity dbEnt in selectEntities)
            {
                fentity = dbEnt as FacilityEntity;
                if (fentity == null)
                {
                    continue;
                }
                // Each axis scale combines the entity-wide SingleScale with that axis's factor,
                // and then with the viewport factor. For example, SingleScale 2, SingleScaleW 1.5
                // and a viewport factor of 1 give a width scale of 3.
                double scaleW = fentity.SingleScale * fentity.SingleScaleW;
                double scaleH = fentity.SingleScale * fentity.SingleScaleH;
                double singleScaleW = fentity.get_SingleScale(viewport.ViewportID) * scaleW;
                double singleScaleH = fentity.get_SingleScale(viewport.ViewportID) * scaleH;
                double singleSymbolSizeW = fentity.GetSymbolBaseSizeW();
                double singleSymbolSizeH = fentity.GetSymbolBaseSizeH();
                double singleCoinSizeW = singleSymbolSizeW * singleScaleW;
                double singleCoinSizeH = singleSymbolSizeH * singleScaleH;

                // The first FacilityEntity seeds all six values, whether or not it implements
                // IUseSymbolRatioByViewScale; this overload does not check the interface.
                if (alreadyFirst == false)
                {
                    firstSymbolScaleW = singleScaleW;
                    firstSymbolScaleH = singleScaleH;
                    firstSymbolSizeW = singleSymbolSizeW;
                    firstSymbolSizeH = singleSymbolSizeH;
                    firstCoinSizeW = singleCoinSizeW;
                    firstCoinSizeH = singleCoinSizeH;
                    alreadyFirst = true;
                }
                else
                {
                    // The merge rule runs independently for each of the six values, so the width
                    // scale can agree across the selection while the height scale shows -1.
                    if (firstSymbolScaleW != -1 && !Calc.IsNearValue(firstSymbolScaleW, singleScaleW, scaleExDigit))
                    {
                        firstSymbolScaleW = -1;
                    }
                    if (firstSymbolScaleH != -1 && !Calc.IsNearValue(firstSymbolScaleH, singleScaleH, scaleExDigit))
                    {
                        firstSymbolScaleH = -1;
                    }
                    if (firstSymbolSizeW != -1 && !Calc.IsNearValue(firstSymbolSizeW, singleSymbolSizeW))
                    {
                        firstSymbolSizeW = -1;
                    }
                    if (firstSymbolSizeH != -1 && !Calc.IsNearValue(firstSymbolSizeH, singleSymbolSizeH))
                    {
                        firstSymbolSizeH = -1;
                    }
                    if (firstCoinSizeW != -1 && !Calc.IsNearValue(firstCoinSizeW, singleCoinSizeW))
                    {
                        firstCoinSizeW = -1;
                    }
                    if (firstCoinSizeH != -1 && !Calc.IsNearValue(firstCoinSizeH, singleCoinSizeH))
                    {
                        firstCoinSizeH = -1;
                    }
                }
            }
            symbolScaleW = firstSymbolScaleW;
            symbolScaleH = firstSymbolScaleH;
            symbolSizeW = firstSymbolSizeW;
            symbolSizeH = firstSymbolSizeH;
            coincidenceSizeW = firstCoinSizeW;
            coincidenceSizeH = firstCoinSizeH;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 対象エンティティの記号サイズ比率データを統合する（準備１）。
        /// </summary>
        private static void GetSymbolSizeByEntities_MergeSymbolRatioByViewScale(SymbolRatioByViewScale symbolRatioByViewScale, ref SymbolRatioByViewScale baseSymbolRatioByViewScale)
        {
            // Each bucket is merged on its own. A base value that is already negative stays as it
            // is; otherwise any difference at all sets it to -1. This comparison is exact, without
            // the Calc.IsNearValue tolerance used elsewhere. The base object is changed in place,
            // so it collects the result over all entities.
            if (baseSymbolRatioByViewScale.Ratio10 >= 0 && baseSymbolRatioByViewScale.Ratio10 != symbolRatioByViewScale.Ratio10) baseSymbolRatioByViewScale.Ratio10 = -1; 
            if (baseSymbolRatioByViewScale.Ratio20 >= 0 && baseSymbolRatioByViewScale.Ratio20 != symbolRatioByViewScale.Ratio20) baseSymbolRatioByViewScale.Ratio20 = -1; 
            if (baseSymbolRatioByViewScale.Ratio30 >= 0 && baseSymbolRatioByViewScale.Ratio30 != symbolRatioByViewScale.Ratio30) baseSymbolRatioByViewScale.Ratio30 = -1; 
            if (baseSymbolRatioByViewScale.Ratio50 >= 0 && baseSymbolRatioByViewScale.Ratio50 != symbolRatioByViewScale.Ratio50) baseSymbolRatioByViewScale.Ratio50 = -1; 
            if (baseSymbolRatioByViewScale.Ratio60 >= 0 && baseSymbolRatioByViewScale.Ratio60 != symbolRatioByViewScale.Ratio60) baseSymbolRatioByViewScale.Ratio60 = -1; 
            if (baseSymbolRatioByViewScale.Ratio100 >= 0 && baseSymbolRatioByViewScale.Ratio100 != symbolRatioByViewScale.Ratio100) baseSymbolRatioByViewScale.Ratio100 = -1; 
            if (baseSymbolRatioByViewScale.Ratio200 >= 0 && baseSymbolRatioByViewScale.Ratio200 != symbolRatioByViewScale.Ratio200) baseSymbolRatioByViewScale.Ratio200 = -1; 
            if (baseSymbolRatioByViewScale.Ratio300 >= 0 && baseSymbolRatioByViewScale.Ratio300 != symbolRatioByViewScale.Ratio300) baseSymbolRatioByViewScale.Ratio300 = -1; 
		    if (baseSymbolRatioByViewScale.Ratio400 >= 0 && baseSymbolRatioByViewScale.Ratio400 != symbolRatioByViewScale.Ratio400) baseSymbolRatioByViewScale.Ratio400 = -1; 
		    if (baseSymbolRatioByViewScale.Ratio500 >= 0 && baseSymbolRatioByViewScale.Ratio500 != symbolRatioByViewScale.Ratio500) baseSymbolRatioByViewScale.Ratio500 = -1; 
		    if (baseSymbolRatioByViewScale.Ratio600 >= 0 && baseSymbolRatioByViewScale.Ratio600 != symbolRatioByViewScale.Ratio600) baseSymbolRatioByViewScale.Ratio600 = -1; 
		    if (baseSymbolRatioByViewScale.RatioOther >= 0 && baseSymbolRatioByViewScale.RatioOther != symbolRatioByViewScale.RatioOther) baseSymbolRatioByViewScale.RatioOther = -1; 
        }

        /// <summary>
        /// 対象エンティティの記号サイズ比率データを統合する（準備２）。
        /// </summary>
        private static void GetSymbolSizeByEntities_MergeCoincidenceSizes(SymbolRatioByViewScale symbolRatioByViewScale, double symbolBaseSize, ref Dictionary<int, double> coincidenceSizes)
        {
            // Each key is a bucket ID passed to GetSymbolRatio and also serves as the dictionary
            // key, so the dialog can look up the paper size for each bucket.
            int[] sizeNames = { 10, 20, 30, 50, 60, 100, 200, 300, 400, 500, 600, 601 }; // 601はその他（RatioOther）

            foreach (int sizeId in sizeNames)
            {
                // Here ratio is the bucket ratio multiplied by the base size, so it is a size. For
                // example, a ratio of 0.5 and a base of 20 give 10.
                double ratio = symbolRatioByViewScale.GetSymbolRatio(sizeId) * symbolBaseSize;
                double cachedCrt = 0;
                // The first entity to reach a key stores its size. Later entities can only turn a
                // stored value into -1, never replace it with another number.
                if (coincidenceSizes.TryGetValue(sizeId, out cachedCrt)) // 編集前の比率データ・データが存在している場合
                {
                    // A key that is already -1 is left alone, so a mismatch found earlier is never
                    // undone by later entities that agree with each other.
                    if (cachedCrt != -1)
                    {
                        if (!Calc.IsNearValue(ratio, cachedCrt)) // 編集前の比率データと異なっている場合
                        {
                            coincidenceSizes[sizeId] = -1; // 編集前の比率データは空にします（記号によって異なる比率として再定義する）。
                        }
                    }
                }
                else
                {
                    coincidenceSizes[sizeId] = ratio;
                }
            }
        }

        /// <summary>
        /// This tolerance is passed only when scales are compared. Sizes are compared with
        /// Calc.IsNearValue's two-argument form.
        /// </summary>
        const double scaleExDigit = 0.0001; // 拡大率の比較許容差

        /// <summary>
        /// 指定したエンティティに設定されている記号サイズ比率の情報を返します。
        /// ※選択されたエンティティの間の差異は明示されない。
        /// </summary>
        /// <param name="symbolRatioByViewScale">対象エンティティの記号サイズ比率（最初に見つかったエンティティのデータに、以降のエンティティとの差異を統合したもの）</param>
        /// <param name="symbolSize">設計符号の基準サイズ（公称サイズ。選択された編集対象が単一の種類である場合に使用）</param>
        /// <param name="coincidenceSizes">対象エンティティに当該の用紙線上の記号サイズを設定します。キーはDesignSymbolExtraIndexValuesの要素に対応し、値は記号サイズ値。ただし、
        /// 編集対象間で記号サイズ比率データに差異があった場合、当該の比率については、データ未設定を意味する-1に設定する。</param>
        private void GetSymbolSizeByEntities(ref SymbolRatioByViewScale symbolRatioByViewScale, ref double symbolSize, ref Dictionary<int, double> coincidenceSizes)
        {
            FacilityEntity fentity;
            double firstSymbolSize = -1;

            SymbolRatioByViewScale firstSymbolRatioByViewScale = null;

            // The dictionary is always replaced with a new one, so whatever the caller passed in
            // is discarded. When no entity qualifies, the caller gets an empty dictionary rather
            // than null.
            coincidenceSizes = new Dictionary<int, double>();
            firstSymbolRatioByViewScale = null;

            bool alreadyFirst = false;
            foreach (DbEntity dbEnt in selectEntities)
            {
                fentity = dbEnt as FacilityEntity;
                if (fentity == null)
                {
                    continue;
                }
                // Entities without the interface are skipped quietly here, while IsEnabledCommand
                // rejects the whole selection for them. Expanded target lists are built with the
                // same interface filter.
                if (!(fentity is IUseSymbolRatioByViewScale))
                {
                    continue;
                }
                double singleScale = fentity.get_SingleScale(viewport.ViewportID);
                IUseSymbolRatioByViewScale uras = (IUseSymbolRatioByViewScale)fentity;
                // The table is scaled by SingleScale times the viewport factor, the same product
                // the scalar overload uses as its effective scale, so the dialog shows ratios in
                // the same units.
                SymbolRatioByViewScale singleSymbolRatioByViewScale = uras.SymbolRatioByViewScale.Clone();
                singleSymbolRatioByViewScale.Scale(fentity.SingleScale * singleScale); // 元データのコピーに対し、比率データに倍率を掛ける

                double singleSymbolSize = fentity.GetSymbolBaseSize();
                if (alreadyFirst == false)
                {
                    // The first entity's scaled table becomes the merge base. Later merges change
                    // this table, and it is also the object returned to the caller.
                    firstSymbolRatioByViewScale = singleSymbolRatioByViewScale;
                    firstSymbolSize = singleSymbolSize;
                    alreadyFirst = true;
                }
                else
                {
                    GetSymbolSizeByEntities_MergeSymbolRatioByViewScale(singleSymbolRatioByViewScale, ref firstSymbolRatioByViewScale);
                    // The base size uses the tolerant comparison, while the ratio buckets above
                    // use an exact one.
                    if (firstSymbolSize != -1 && !Calc.IsNearValue(firstSymbolSize, singleSymbolSize))
                    {
                        firstSymbolSize = -1;
                    }
                }
                // 用紙線上の記号サイズを統合する。
                GetSymbolSizeByEntities_MergeCoincidenceSizes(singleSymbolRatioByViewScale, singleSymbolSize, ref coincidenceSizes);
            }
            // If no entity qualifies, the table returned is null and symbolSize is -1. The empty
            // table the caller created beforehand is replaced either way.
            symbolRatioByViewScale = firstSymbolRatioByViewScale;
            symbolSize = firstSymbolSize;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したエンティティに設定されている記号サイズ比率の情報を返します。
        /// ※選択されたエンティティの間の差異は明示されない。
        /// </summary>
        /// <param name="symbolRatioByViewScaleW">対象エンティティの記号サイズ基準比率（横幅データ）</param>
        /// <param name="symbolRatioByViewScaleH">対象エンティティの記号サイズ基準比率（縦幅データ）</param>
        /// <param name="symbolSizeW">設計符号の基準サイズ（公称サイズ。選択された編集対象が単一の種類である場合に使用）</param>
        /// <param name="symbolSizeH">設計符号の基準サイズ（公称サイズ。選択された編集対象が単一の種類である場合に使用）</param>
        /// <param name="coincidenceSizesW">対象エンティティに当該の用紙線上の記号サイズを設定します。キーはDesignSymbolExtraIndexValuesの要素に対応し、値は記号サイズ値。ただし、
        /// 編集対象間で記号サイズ比率データに差異があった場合、当該の比率については、データ未設定を意味する-1に設定する。</param>
        /// <param name="coincidenceSizesH">対象エンティティに当該の用紙線上の記号サイズを設定します。キーはDesignSymbolExtraIndexValuesの要素に対応し、値は記号サイズ値。ただし、
        /// 編集対象間で記号サイズ比率データに差異があった場合、当該の比率については、データ未設定を意味する-1に設定する。</param>
        private void GetSymbolSizeByEntities(ref SymbolRatioByViewScale symbolRatioByViewScaleW, ref SymbolRatioByViewScale symbolRatioByViewScaleH, ref double symbolSizeW, ref double symbolSizeH, ref Dictionary<int, double> coincidenceSizesW, ref Dictionary<int, double> coincidenceSizesH)
        {
            FacilityEntity fentity;
            double firstSymbolSizeW = -1;
            double firstSymbolSizeH = -1;

            SymbolRatioByViewScale firstSymbolRatioByViewScaleW = null;
            SymbolRatioByViewScale firstSymbolRatioByViewScaleH = null;

            // Both dictionaries are created up front, just as in the single-axis overload, so they
            // are empty rather than null when nothing qualifies.
            coincidenceSizesW = new Dictionary<int, double>();
            coincidenceSizesH = new Dictionary<int, double>();
            firstSymbolRatioByViewScaleW = null;
            firstSymbolRatioByViewScaleH = null;

            bool alreadyFirst = false;
            foreach (DbEntity dbEnt in selectEntities)
            {
                fentity = dbEnt as FacilityEntity;
                if (fentity == null)
                {
                    continue;
                }
                IUseSymbolRatioByViewScale uras = fentity as IUseSymbolRatioByViewScale;
                if (uras == null)
                {
                    continue;
                }
                double singleScale = fentity.get_SingleScale(viewport.ViewportID);
                SymbolRatioByViewScale singleSymbolRatioByViewScaleW = uras.SymbolRatioByViewScaleW.Clone();
                // The width table is scaled by SingleScale, SingleScaleW and the viewport factor
                // together. For example, 1 × 2 × 1.5 gives 3, applied to every bucket.
                double scaleW = fentity.SingleScale * fentity.SingleScaleW;
                singleSymbolRatioByViewScaleW.Scale(scaleW * singleScale); // 元データのコピーに対し、比率データに倍率を掛ける
                double singleSymbolSizeW = fentity.GetSymbolBaseSizeW();

                SymbolRatioByViewScale singleSymbolRatioByViewScaleH = uras.SymbolRatioByViewScaleH.Clone();
                double scaleH = fentity.SingleScale * fentity.SingleScaleH;
                singleSymbolRatioByViewScaleH.Scale(scaleH * singleScale); // 元データのコピーに対し、比率データに倍率を掛ける
                double singleSymbolSizeH = fentity.GetSymbolBaseSizeH();

                // Width and height are seeded and merged separately, so one axis can show -1 for a
                // bucket while the other keeps a number.
                if (alreadyFirst == false)
                {
                    firstSymbolRatioByViewScaleW = singleSymbolRatioByViewScaleW.Clone();
                    firstSymbolRatioByViewScaleH = singleSymbolRatioByViewScaleH.Clone();
                    firstSymbolSizeW = singleSymbolSizeW;
                    firstSymbolSizeH = singleSymbolSizeH;
                    alreadyFirst = true;
                }
                else
                {
                    GetSymbolSizeByEntities_MergeSymbolRatioByViewScale(singleSymbolRatioByViewScaleW, ref firstSymbolRatioByViewScaleW);
                    if (firstSymbolSizeW != -1 && !Calc.IsNearValue(firstSymbolSizeW, singleSymbolSizeW))
                    {
                        firstSymbolSizeW = -1;
                    }
                    GetSymbolSizeByEntities_MergeSymbolRatioByViewScale(singleSymbolRatioByViewScaleH, ref firstSymbolRatioByViewScaleH);
                    if (firstSymbolSizeH != -1 && !Calc.IsNearValue(firstSymbolSizeH, singleSymbolSizeH))
                    {
                        firstSymbolSizeH = -1;
                    }
                }
                // The coincidence merge also runs for the first entity, which seeds each
                // dictionary with the first entity's sizes for every bucket.
                GetSymbolSizeByEntities_MergeCoincidenceSizes(singleSymbolRatioByViewScaleW, singleSymbolSizeW, ref coincidenceSizesW);
                GetSymbolSizeByEntities_MergeCoincidenceSizes(singleSymbolRatioByViewScaleH, singleSymbolSizeH, ref coincidenceSizesH);
            }
            // When no entity qualifies, the two tables returned are null and both sizes are -1.
            symbolRatioByViewScaleW = firstSymbolRatioByViewScaleW;
            symbolRatioByViewScaleH = firstSymbolRatioByViewScaleH;
            symbolSizeW = firstSymbolSizeW;
            symbolSizeH = firstSymbolSizeH;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 対象エンティティすべてに、記号サイズ倍率情報を設定する（個別符号以外）。
        /// </summary>
        private void SetSymbolSizeToEntity(FacilityEntity fentity, double symbolScaleW, double symbolScaleH, double manualSymbolSizeW, double manualSymbolSizeH)
        {
            // SingleScaleW and SingleScaleHに、保存された値を元に倍率を算定する
            fentity.SingleScale = 1;
            // Together with SingleScale above, every factor is reset to 1 before the new values
            // are set. If both the manual size and the ratio for an axis are negative, that axis
            // ends at 1 rather than keeping its previous scale.
            fentity.SingleScaleW = 1;
            fentity.SingleScaleH = 1;
            fentity.ClearSingleScalesEachViewport();

            // 横方向（Width方向）
            if (manualSymbolSizeW >= 0) // マニュアル寸法を指定した場合
            {
                // A manual size takes priority over a ratio and becomes a factor relative to the
                // base size of that axis: manual 30 on a base of 20 gives 1.5. A base of 0 makes
                // the double division give infinity, or NaN when the manual size is also 0.
                fentity.SingleScaleW = manualSymbolSizeW / fentity.GetSymbolBaseSizeW();
            }
            else if (symbolScaleW >= 0) // 倍率を指定した場合
            {
                // The dialog's width ratio was built from the viewport factor times SingleScale
                // times SingleScaleW. It is written back to SingleScaleW alone, with SingleScale
                // left at 1.
                fentity.SingleScaleW = symbolScaleW;
            }
            // 縦方向（Height方向）
            if (manualSymbolSizeH >= 0) // マニュアル寸法を指定した場合
            {
                fentity.SingleScaleH = manualSymbolSizeH / fentity.GetSymbolBaseSizeH();
            }
            else if (symbolScaleH >= 0) // 倍率を指定した場合
            {
                fentity.SingleScaleH = symbolScaleH;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 対象エンティティすべてに、記号サイズ倍率情報を設定する（個別符号のみ）
        /// </summary>
        private void SetSymbolSizeToEntity(FacilityEntity fentity, double symbolScale, double manualSymbolSize)
        {
            // SingleScale に、保存された値を元に倍率を算定する
            fentity.SingleScale = 1;
            // The dialog's ratio was built from the viewport factor times SingleScale. It is
            // written back below to SingleScale alone, after the per-viewport clear.
            fentity.ClearSingleScalesEachViewport();

            if (manualSymbolSize >= 0) // マニュアル寸法を指定した場合
            {
                // For example, a manual size of 15 on a base size of 10 gives a SingleScale of
                // 1.5. Negative values from the dialog mean "not set" and are skipped.
                fentity.SingleScale = manualSymbolSize / fentity.GetSymbolBaseSize();
            }
            else if (symbolScale >= 0) // 倍率を指定した場合
            {
                fentity.SingleScale = symbolScale;
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// 対象エンティティすべてに、等比設計符号基準記号線全比率情報を設定する（個別符号以外）。
        /// </summary>
        private void SetSymbolSizeToEntity(FacilityEntity fentity, SymbolRatioByViewScale symbolRatioByViewScaleW, SymbolRatioByViewScale symbolRatioByViewScaleH, double manualSymbolSizeW10, double manualSymbolSizeW20, double manualSymbolSizeW30, double manualSymbolSizeW50, double manualSymbolSizeW60, double manualSymbolSizeW100, double manualSymbolSizeW200, double manualSymbolSizeW300, double manualSymbolSizeW400, double manualSymbolSizeW500, double manualSymbolSizeW600, double manualSymbolSizeWOther, double manualSymbolSizeH10, double manualSymbolSizeH20, double manualSymbolSizeH30, double manualSymbolSizeH50, double manualSymbolSizeH60, double manualSymbolSizeH100, double manualSymbolSizeH200, double manualSymbolSizeH300, double manualSymbolSizeH400, double manualSymbolSizeH500, double manualSymbolSizeH600, double manualSymbolSizeHOther)
        {
            // Entities without the interface are left untouched, including their scale factors.
            IUseSymbolRatioByViewScale uras = fentity as IUseSymbolRatioByViewScale;
            if (uras != null)
            {
                // 横方向（Width方向）
                double viewScale = fentity.get_SingleScale(viewport.ViewportID);
                SymbolRatioByViewScale entityRatioW = uras.SymbolRatioByViewScaleW.Clone();
                entityRatioW.Scale(fentity.SingleScale * fentity.SingleScaleW * viewScale); // 元データのコピーに対し、比率データに倍率を掛ける
                SymbolRatioByViewScale mergedValueW = GetMergeSymbolRatioByViewScale(fentity.GetSymbolBaseSizeW(), entityRatioW, symbolRatioByViewScaleW, manualSymbolSizeW10, manualSymbolSizeW20, manualSymbolSizeW30, manualSymbolSizeW50, manualSymbolSizeW60, manualSymbolSizeW100, manualSymbolSizeW200, manualSymbolSizeW300, manualSymbolSizeW400, manualSymbolSizeW500, manualSymbolSizeW600, manualSymbolSizeWOther);
                // 縦方向（Height方向）
                SymbolRatioByViewScale entityRatioH = uras.SymbolRatioByViewScaleH.Clone();
                entityRatioH.Scale(fentity.SingleScale * fentity.SingleScaleH * viewScale); // 元データのコピーに対し、比率データに倍率を掛ける
                SymbolRatioByViewScale mergedValueH = GetMergeSymbolRatioByViewScale(fentity.GetSymbolBaseSizeH(), entityRatioH, symbolRatioByViewScaleH, manualSymbolSizeH10, manualSymbolSizeH20, manualSymbolSizeH30, manualSymbolSizeH50, manualSymbolSizeH60, manualSymbolSizeH100, manualSymbolSizeH200, manualSymbolSizeH300, manualSymbolSizeH400, manualSymbolSizeH500, manualSymbolSizeH600, manualSymbolSizeHOther);

                // The scaled tables are written, and only then are the factors reset below. That
                // reset must stay after the Scale calls above, which read the current factors;
                // moving it earlier would leave the old scale out of the fallback values.
                uras.SymbolRatioByViewScaleW = mergedValueW;
                uras.SymbolRatioByViewScaleH = mergedValueH;

                // 最後に倍率情報を初期化する
                fentity.SingleScale = 1;
                fentity.SingleScaleW = 1;
                fentity.SingleScaleH = 1;
                fentity.ClearSingleScalesEachViewport();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 対象エンティティすべてに、等比設計符号基準記号線全比率情報を設定する（個別符号のみ）。
        /// </summary>
        private void SetSymbolSizeToEntity(FacilityEntity fentity, SymbolRatioByViewScale symbolRatioByViewScale, double manualSymbolSize10, double manualSymbolSize20, double manualSymbolSize30, double manualSymbolSize50, double manualSymbolSize60, double manualSymbolSize100, double manualSymbolSize200, double manualSymbolSize300, double manualSymbolSize400, double manualSymbolSize500, double manualSymbolSize600, double manualSymbolSizeOther)
        {
            IUseSymbolRatioByViewScale uras = fentity as IUseSymbolRatioByViewScale;
            if (uras != null)
            {
                // 各用紙線の記号サイズを統合した結果を作成
                SymbolRatioByViewScale entityRatio = uras.SymbolRatioByViewScale.Clone();
                // This single-axis table takes SingleScale and the viewport factor but not
                // SingleScaleW, matching how the single-axis GetSymbolSizeByEntities builds the
                // dialog values.
                entityRatio.Scale(fentity.SingleScale * fentity.get_SingleScale(viewport.ViewportID)); // 元データのコピーに対し、比率データに倍率を掛ける
                SymbolRatioByViewScale mergedValue = GetMergeSymbolRatioByViewScale(fentity.GetSymbolBaseSize(), entityRatio, symbolRatioByViewScale, manualSymbolSize10, manualSymbolSize20, manualSymbolSize30, manualSymbolSize50, manualSymbolSize60, manualSymbolSize100, manualSymbolSize200, manualSymbolSize300, manualSymbolSize400, manualSymbolSize500, manualSymbolSize600, manualSymbolSizeOther);

                // The old scale now lives in the stored table, so all three factors are reset
                // below, including width and height. Otherwise the scale would be applied twice.
                uras.SymbolRatioByViewScale = mergedValue;

                // 最後に倍率情報を初期化する
                fentity.SingleScale = 1;
                fentity.SingleScaleW = 1;
                fentity.SingleScaleH = 1;
                fentity.ClearSingleScalesEachViewport();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 記号サイズ比率情報を、編集結果の値で各用紙線上の記号サイズを算定して返します。
        /// テンポラリーデータ、手動サイズ、エンティティに同等のデータがあるか、空の場合は、1記号線上のサイズから、比率データに基づき算定する。
        /// ※このデータは記号倍率（SingleScale）には混入させない。記号ファイルに存在する所定のデータだけを保管する。
        /// </summary>
        private SymbolRatioByViewScale GetMergeSymbolRatioByViewScale(double symbolBaseSize, SymbolRatioByViewScale entitySymbolRatioByViewScale, SymbolRatioByViewScale symbolRatioByViewScale, double manualSymbolSize10, double manualSymbolSize20, double manualSymbolSize30, double manualSymbolSize50, double manualSymbolSize60, double manualSymbolSize100, double manualSymbolSize200, double manualSymbolSize300, double manualSymbolSize400, double manualSymbolSize500, double manualSymbolSize600, double manualSymbolSizeOther)
        {
            // The dialog's table is the starting point. For each bucket, a manual size of 0 or
            // more wins and is stored as manual divided by base size. Otherwise a negative dialog
            // value, meaning the selection disagreed, falls back to this entity's own value. A
            // non-negative dialog value is applied to every entity alike.
            SymbolRatioByViewScale mergedValue = symbolRatioByViewScale.Clone();
            // 記号サイズ10
            if (manualSymbolSize10 >= 0) // マニュアル寸法を指定した場合
            {
                // For example, manual 10 on a base of 20 stores 0.5. With no manual size and a
                // dialog value of -1, this entity's own 0.8 is kept instead.
                mergedValue.Ratio10 = manualSymbolSize10 / symbolBaseSize;
            }
            else if (mergedValue.Ratio10 < 0) // テンポラリーデータが存在しない場合
            {
                mergedValue.Ratio10 = entitySymbolRatioByViewScale.Ratio10;
            }
            // 記号サイズ20
            if (manualSymbolSize20 >= 0) // マニュアル寸法を指定した場合
            {
                mergedValue.Ratio20 = manualSymbolSize20 / symbolBaseSize;
            }
            else if (mergedValue.Ratio20 < 0) // テンポラリーデータが存在しない場合
            {
                mergedValue.Ratio20 = entitySymbolRatioByViewScale.Ratio20;
            }
            // 記号サイズ30
            if (manualSymbolSize30 >= 0) // マニュアル寸法を指定した場合
            {
                mergedValue.Ratio30 = manualSymbolSize30 / symbolBaseSize;
            }
            else if (mergedValue.Ratio30 < 0) // テンポラリーデータが存在しない場合
            {
                mergedValue.Ratio30 = entitySymbolRatioByViewScale.Ratio30;
            }
            // 記号サイズ50
            if (manualSymbolSize50 >= 0) // マニュアル寸法を指定した場合
            {
                mergedValue.Ratio50 = manualSymbolSize50 / symbolBaseSize;
            }
            else if (mergedValue.Ratio50 < 0) // テンポラリーデータが存在しない場合
            {
                mergedValue.Ratio50 = entitySymbolRatioByViewScale.Ratio50;
            }
            // 記号サイズ60
            if (manualSymbolSize60 >= 0) // マニュアル寸法を指定した場合
            {
                mergedValue.Ratio60 = manualSymbolSize60 / symbolBaseSize;
            }
            else if (mergedValue.Ratio60 < 0) // テンポラリーデータが存在しない場合
            {
                mergedValue.Ratio60 = entitySymbolRatioByViewScale.Ratio60;
            }
            // 記号サイズ100
            if (manualSymbolSize100 >= 0) // マニュアル寸法を指定した場合
            {
                mergedValue.Ratio100 = manualSymbolSize100 / symbolBaseSize;
            }
            else if (mergedValue.Ratio100 < 0) // テンポラリーデータが存在しない場合
            {
                mergedValue.Ratio100 = entitySymbolRatioByViewScale.Ratio100;
            }
            // 記号サイズ200
            if (manualSymbolSize200 >= 0) // マニュアル寸法を指定した場合
            {
                mergedValue.Ratio200 = manualSymbolSize200 / symbolBaseSize;
            }
            else if (mergedValue.Ratio200 < 0) // テンポラリーデータが存在しない場合
            {
                mergedValue.Ratio200 = entitySymbolRatioByViewScale.Ratio200;
            }
            // 記号サイズ300
            if (manualSymbolSize300 >= 0) // マニュアル寸法を指定した場合
            {
                mergedValue.Ratio300 = manualSymbolSize300 / symbolBaseSize;
            }
            else if (mergedValue.Ratio300 < 0) // テンポラリーデータが存在しない場合
            {
                mergedValue.Ratio300 = entitySymbolRatioByViewScale.Ratio300;
            }
            // 記号サイズ400
            if (manualSymbolSize400 >= 0) // マニュアル寸法を指定した場合
            {
                mergedValue.Ratio400 = manualSymbolSize400 / symbolBaseSize;
            }
            else if (mergedValue.Ratio400 < 0) // テンポラリーデータが存在しない場合
            {
                mergedValue.Ratio400 = entitySymbolRatioByViewScale.Ratio400;
            }
            // 記号サイズ500
            if (manualSymbolSize500 >= 0) // マニュアル寸法を指定した場合
            {
                mergedValue.Ratio500 = manualSymbolSize500 / symbolBaseSize;
            }
            else if (mergedValue.Ratio500 < 0) // テンポラリーデータが存在しない場合
            {
                mergedValue.Ratio500 = entitySymbolRatioByViewScale.Ratio500;
            }
            // 記号サイズ600
            if (manualSymbolSize600 >= 0) // マニュアル寸法を指定した場合
            {
                mergedValue.Ratio600 = manualSymbolSize600 / symbolBaseSize;
            }
            else if (mergedValue.Ratio600 < 0) // テンポラリーデータが存在しない場合
            {
                mergedValue.Ratio600 = entitySymbolRatioByViewScale.Ratio600;
            }
            // 記号サイズ（その他）
            if (manualSymbolSizeOther >= 0) // マニュアル寸法を指定した場合
            {
                // The "other" bucket follows the same rules and matches key 601 in the coincidence
                // dictionaries and ManualSymbolSize601 from the dialog.
                mergedValue.RatioOther = manualSymbolSizeOther / symbolBaseSize;
            }
            else if (mergedValue.RatioOther < 0) // テンポラリーデータが存在しない場合
            {
                mergedValue.RatioOther = entitySymbolRatioByViewScale.RatioOther;
            }
            GC.KeepAlive(this);
            // The caller stores this table directly on the entity. The dialog's table is not
            // changed by this method, so each entity in the loop starts again from the same dialog
            // values.
            return mergedValue;
        }

        /// <summary>
        /// エンティティを対象にした記号要素サイズ変更用のダイアログ（用紙寸法・個別、用紙寸法・通常、面積寸法・個別、面積寸法・通常）を表示する。
        /// (1)対象は用紙寸法
        /// </summary>
        /// <returns>選択された編集対象に当該コマンドの設定を反映させる。</returns>
        private DbEntities SetSymbolEntitiesPaper(ref bool isExpandedEntity)
        {
            SymbolSizeEditDialog dlg;
            SymbolRatioByViewScale symbolRatioByViewScale = null;
            Dictionary<int, double> coincidenceSizes = null;

            // This empty table is replaced by the GetSymbolSizeByEntities call below. That call
            // reads the viewport field, which OnStart sets before choosing this path.
            symbolRatioByViewScale = new SymbolRatioByViewScale();
            double symbolSize = 0;
            coincidenceSizes = null;
            GetSymbolSizeByEntities(ref symbolRatioByViewScale, ref symbolSize, ref coincidenceSizes);

            dlg = new SymbolSizeEditDialog(CurrentViewport, symbolRatioByViewScale, symbolSize, coincidenceSizes);
            // On cancel, null goes back to OnStart, which then skips the container refresh. No
            // entity has been changed at this point.
            if (ModalDialog.Show(dlg) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return null;
            }
            DbEntities targetEntities = selectEntities;

            // Expansion adds matching entities from the whole drawing. isExpandedEntity makes
            // OnStart report the count and open the parts search on them afterwards.
            if (dlg.IsExpandSameParts) // 同種の物件を機能拡張させるか
            {
                targetEntities = GetExpandTargetEntities(selectEntities);
                isExpandedEntity = true;
            }
            // Every target gets the same dialog table and manual sizes. Differences between
            // entities survive only in buckets where the dialog table is negative and no manual
            // size was entered.
            foreach (DbEntity dbEnt in targetEntities)
            {
                FacilityEntity fentity = dbEnt as FacilityEntity;

                if (fentity == null)
                {
                    continue;
                }
                // The table and the manual sizes are read from the dialog once per entity, inside
                // the loop.
                SetSymbolSizeToEntity(fentity, dlg.GetSymbolRatioByViewScale(), dlg.ManualSymbolSize10, dlg.ManualSymbolSize20, dlg.ManualSymbolSize30, dlg.ManualSymbolSize50, dlg.ManualSymbolSize60, dlg.ManualSymbolSize100, dlg.ManualSymbolSize200, dlg.ManualSymbolSize300, dlg.ManualSymbolSize400, dlg.ManualSymbolSize500, dlg.ManualSymbolSize600, dlg.ManualSymbolSize601);
            }
            GC.KeepAlive(this);
            return targetEntities;
        }

        /// <summary>
        /// エンティティを対象にした記号要素サイズ変更用のダイアログ（用紙寸法・個別、用紙寸法・通常、面積寸法・個別、面積寸法・通常）を表示する。
        /// (2)対象は用紙寸法（横幅・縦幅指定）
        /// </summary>
        /// <returns>選択された編集対象に当該コマンドの設定を反映させる。</returns>
        private DbEntities SetSymbolEntitiesPaperWH(ref bool isExpandedEntity)
        {
            SymbolSizeEditDialog dlg;
            SymbolRatioByViewScale symbolRatioByViewScaleW = null;
            SymbolRatioByViewScale symbolRatioByViewScaleH = null;
            Dictionary<int, double> coincidenceSizesW = null;
            Dictionary<int, double> coincidenceSizesH = null;

            symbolRatioByViewScaleW = new SymbolRatioByViewScale();
            symbolRatioByViewScaleH = new SymbolRatioByViewScale();
            double symbolSizeW = 0;
            double symbolSizeH = 0;
            coincidenceSizesW = null;
            coincidenceSizesH = null;
            GetSymbolSizeByEntities(ref symbolRatioByViewScaleW, ref symbolRatioByViewScaleH, ref symbolSizeW, ref symbolSizeH, ref coincidenceSizesW, ref coincidenceSizesH);

            // The dialog receives the two merged tables, where -1 marks disagreement, together
            // with both base sizes and the per-bucket paper sizes for each axis.
            dlg = new SymbolSizeEditDialog(CurrentViewport, symbolRatioByViewScaleW, symbolRatioByViewScaleH, symbolSizeW, symbolSizeH, coincidenceSizesW, coincidenceSizesH);
            if (ModalDialog.Show(dlg) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return null;
            }
            DbEntities targetEntities = selectEntities;

            if (dlg.IsExpandSameParts) // 同種の物件を機能拡張させるか
            {
                targetEntities = GetExpandTargetEntities(selectEntities);
                isExpandedEntity = true;
            }
            foreach (DbEntity dbEnt in targetEntities)
            {
                FacilityEntity fentity = dbEnt as FacilityEntity;

                if (fentity == null)
                {
                    continue;
                }
                // The width and height arguments are passed in that order, twelve buckets each,
                // and the last of each group is the "other" bucket.
                SetSymbolSizeToEntity(fentity, dlg.GetSymbolRatioByViewScaleW(), dlg.GetSymbolRatioByViewScaleH(), dlg.ManualSymbolSizeW10, dlg.ManualSymbolSizeW20, dlg.ManualSymbolSizeW30, dlg.ManualSymbolSizeW50, dlg.ManualSymbolSizeW60, dlg.ManualSymbolSizeW100, dlg.ManualSymbolSizeW200, dlg.ManualSymbolSizeW300, dlg.ManualSymbolSizeW400, dlg.ManualSymbolSizeW500, dlg.ManualSymbolSizeW600, dlg.ManualSymbolSizeW601, dlg.ManualSymbolSizeH10, dlg.ManualSymbolSizeH20, dlg.ManualSymbolSizeH30, dlg.ManualSymbolSizeH50, dlg.ManualSymbolSizeH60, dlg.ManualSymbolSizeH100, dlg.ManualSymbolSizeH200, dlg.ManualSymbolSizeH300, dlg.ManualSymbolSizeH400, dlg.ManualSymbolSizeH500, dlg.ManualSymbolSizeH600, dlg.ManualSymbolSizeH601);
            }
            GC.KeepAlive(this);
            return targetEntities;
        }

        /// <summary>
        /// エンティティを対象にした記号要素サイズ変更用のダイアログ（用紙寸法・個別、用紙寸法・通常、面積寸法・個別、面積寸法・通常）を表示する。
        /// (3)対象はモデル寸法
        /// </summary>
        /// <returns>選択された編集対象に当該コマンドの設定を反映させる。</returns>
        private DbEntities SetSymbolEntitiesModel(ref bool isExpandedEntity)
        {
            SymbolSizeEditModelDialog dlg;
            double symbolScale = 0;
            double symbolSize = 0;
            double coincidenceSize = 0;
            bool isSymbolSizeDisabled = false;
            GetSymbolSizeByEntities(ref symbolScale, ref symbolSize, ref coincidenceSize, ref isSymbolSizeDisabled);
            dlg = new SymbolSizeEditModelDialog(symbolScale, symbolSize, coincidenceSize);
            // One entity that reported IsEnabledSymbolSize false is enough to disable size entry
            // for the whole selection, before the dialog is shown.
            if (isSymbolSizeDisabled)
            {
                dlg.SetSymbolSizeDisabled();
            }
            if (ModalDialog.Show(dlg) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return null;
            }
            DbEntities targetEntities = selectEntities;

            if (dlg.IsExpandSameParts) // 同種の物件を機能拡張させるか
            {
                targetEntities = GetExpandTargetEntities(selectEntities);
                isExpandedEntity = true;
            }
            foreach (DbEntity dbEnt in targetEntities)
            {
                FacilityEntity fentity = dbEnt as FacilityEntity;

                if (fentity == null)
                {
                    continue;
                }
                // If both dialog values are negative, SetSymbolSizeToEntity leaves SingleScale at
                // 1 after the reset and clear.
                SetSymbolSizeToEntity(fentity, dlg.Ratio, dlg.ManualSize);
            }
            GC.KeepAlive(this);
            return targetEntities;
        }

        /// <summary>
        /// エンティティを対象にした記号要素サイズ変更用のダイアログ（用紙寸法・個別、用紙寸法・通常、面積寸法・個別、面積寸法・通常）を表示する。
        /// (4)対象はモデル寸法（横幅・縦幅指定）
        /// </summary>
        /// <returns>選択された編集対象に当該コマンドの設定を反映させる。</returns>
        private DbEntities SetSymbolEntitiesModelWH(ref bool isExpandedEntity)
        {
            SymbolSizeEditModelDialog dlg;
            double symbolScaleW = 0;
            double symbolScaleH = 0;
            double symbolSizeW = 0;
            double symbolSizeH = 0;
            double coincidenceSizeW = 0;
            double coincidenceSizeH = 0;
            GetSymbolSizeByEntities(ref symbolScaleW, ref symbolScaleH, ref symbolSizeW, ref symbolSizeH, ref coincidenceSizeW, ref coincidenceSizeH);

            // The six merged values reach the dialog as they are, including any -1 markers for
            // values that differ between entities.
            dlg = new SymbolSizeEditModelDialog(symbolScaleW, symbolScaleH, symbolSizeW, symbolSizeH, coincidenceSizeW, coincidenceSizeH);
            if (ModalDialog.Show(dlg) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return null;
            }
            DbEntities targetEntities = selectEntities;

            if (dlg.IsExpandSameParts) // 同種の物件を機能拡張させるか
            {
                targetEntities = GetExpandTargetEntities(selectEntities);
                isExpandedEntity = true;
            }
            foreach (DbEntity dbEnt in targetEntities)
            {
                FacilityEntity fentity = dbEnt as FacilityEntity;

                if (fentity == null)
                {
                    continue;
                }
                // Each axis is handled independently, so a manual width can be combined with a
                // height ratio.
                SetSymbolSizeToEntity(fentity, dlg.RatioW, dlg.RatioH, dlg.ManualSizeW, dlg.ManualSizeH);
            }
            GC.KeepAlive(this);
            return targetEntities;
        }

        /// <summary>
        /// 指定したエンティティを基準にして、同じ部品で同じ記号を持つエンティティを返す。
        /// </summary>
        private DbEntities GetExpandTargetEntities(DbEntities entities)
        {
            FacilityEntity singleEntity;
            FacilityEntity entity;
            DbEntities expandedEntities;
            bool isPaperMode = false;
            bool isWHMode = false;
            bool alreadyFirst = false;

            HashSet<string> symbolKeys = new HashSet<string>();
            foreach (DbEntity dbEnt in entities)
            {
                singleEntity = dbEnt as FacilityEntity;
                if (singleEntity == null)
                {
                    continue;
                }
                // The modes come from the first FacilityEntity. OnInitialize has already required
                // every selected entity to share them.
                if (alreadyFirst == false)
                {
                    isPaperMode = singleEntity.SinglePaperMode;
                    isWHMode = singleEntity.EnablePropertySingleSizeAxis;
                    alreadyFirst = true;
                }

                // Several selected entities can give the same key; the set keeps one copy of each.
                string key = GetEntityExpandKey(singleEntity);
                if (!symbolKeys.Contains(key))
                {
                    symbolKeys.Add(key);
                }
            }

            expandedEntities = new DbEntities();
            // The original selection is added first and without filtering, so it is always part of
            // the result even if it would fail the checks below.
            expandedEntities.Add(entities); // 元のエンティティ
            foreach (DbEntity dbEntity in FindEntities(typeof(FacilityEntity)))
            {
                // Entities already in the selection are skipped by ID, so none appears twice in
                // the result.
                if (entities.Contains(dbEntity.ID)) // 重複するエンティティは除外する
                {
                    continue;
                }

                entity = dbEntity as FacilityEntity;
                if (entity == null)
                {
                    continue;
                }

                if (!(entity is IUseSymbolRatioByViewScale)) //記号の配置を操作できないもの
                {
                    continue;
                }
                // These filters apply only to candidates taken from the drawing.
                if (!entity.IsDesignSymbol() && !entity.GetPartsItem().IsSingleExist && !typeof(Cell).IsInstanceOfType(entity) && !typeof(Diffuser).IsInstanceOfType(entity)) // 常時１つしか認められていない部品以外（セル、制気口を除く）は含めない
                {
                    continue;
                }
                // Candidates must share both modes with the selection, because one dialog's values
                // are applied to all targets with a single SetSymbolSizeToEntity overload.
                if (entity.SinglePaperMode != isPaperMode)
                {
                    continue;
                }
                if (entity.EnablePropertySingleSizeAxis != isWHMode)
                {
                    continue;
                }
                string key = GetEntityExpandKey(entity);
                // Only the key decides the match, so a candidate is added when its part ID and
                // name equal those of any selected entity.
                if (symbolKeys.Contains(key))
                {
                    expandedEntities.Add(entity);
                }
            }
            GC.KeepAlive(this);
            return expandedEntities;
        }

        /// <summary>
        /// 指定したエンティティを基準にして、同じ部品で同じ記号を持つエンティティを示すキーを返す。
        /// 部品ID（設計符号の場合は設計符号の部品ID）と名称（セルの場合はセル名キー）を連結したもの。
        /// </summary>
        private string GetEntityExpandKey(FacilityEntity facilityEntity)
        {
            string partsID = null;
            // Design symbols use DesignSymbolPartsID and other entities use PartsID.FullID, so a
            // design symbol and a plain part can share a key only if these two strings are equal.
            if (facilityEntity.IsDesignSymbol())
            {
                partsID = facilityEntity.DesignSymbolPartsID;
            }
            else
            {
                partsID = facilityEntity.PartsID.FullID;
            }

            string name = null;
            // Cells read the "CellNameKey" parameter and every other entity reads "名称". When the
            // parameter is missing the name part is empty, so all nameless entities of one part
            // match each other.
            if (typeof(Cell).IsInstanceOfType(facilityEntity))
            {
                if (!facilityEntity.GetParameter("CellNameKey", ref name))
                {
                    name = ""; // Cellの場合は当該エンティティの特定の物件のKeyがないのでEmptyにする
                }
            }
            else
            {
                if (!facilityEntity.GetParameter("名称", ref name))
                {
                    name = "";
                }
            }
            // For example, parts ID "A" with name "X" gives "A|X", and with no name it gives "A|".
            string expandKey = partsID + "|" + name;
            GC.KeepAlive(this);
            return expandKey;
        }

        /// <summary> コマンドを初期化する処理 </summary>
        /// <param name="cmd">コマンド名</param>
        /// <param name="args">可変のコマンド・パラメータ</param>
        /// <returns>コマンドを実行する場合にはTrue</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            DbEntities selectEntities = selectEntity.GetEntities();
            // The field overload is used here so the two mode flags OnStart branches on are
            // stored. On failure the flags may still hold the first entity's modes, but OnStart
            // does not run.
            if (!IsEnabledCommand(selectEntities, ref isBaseEntitySinglePaperMode, ref isBaseEntitySingleWHMode))
            {
                GC.KeepAlive(this);
                return false;
            }
            // The selection is stored only when validation succeeds. Every gather, set and expand
            // method iterates this field.
            this.selectEntities = selectEntities;
            return true;
        }

        /// <summary> コマンド処理 </summary>
        public override void OnStart()
        {
            // The viewport must be set before any path runs, because the gather and set methods
            // read viewport.ViewportID.
            viewport = CurrentViewport;
            DbEntities targetEntities;
            bool isExpandedEntity = false; // 同種の物件の機能拡張した場合に表示メッセージを変える。
            // Paper mode picks the ratio-table dialogs and its absence picks the model dialogs.
            // The width/height mode then picks the two-axis variant, so four paths in all.
            if (isBaseEntitySinglePaperMode) // 用紙寸法・個別
            {
                if (isBaseEntitySingleWHMode) // 面積寸法・個別
                {
                    targetEntities = SetSymbolEntitiesPaperWH(ref isExpandedEntity);
                }
                else
                {
                    targetEntities = SetSymbolEntitiesPaper(ref isExpandedEntity);
                }
            }
            else
            {
                if (isBaseEntitySingleWHMode) // 面積寸法・個別
                {
                    targetEntities = SetSymbolEntitiesModelWH(ref isExpandedEntity);
                }
                else
                {
                    targetEntities = SetSymbolEntitiesModel(ref isExpandedEntity);
                }
            }

            // 変更したエンティティのコンテナを更新する
            if (targetEntities != null)
            {
                // Each changed entity has its container refreshed on its own, with a list that
                // holds the entity and, for a Diffuser, its connected Chamber.
                foreach (DbEntity dbEnt in targetEntities)
                {
                    FacilityEntity fentity = dbEnt as FacilityEntity;
                    if (fentity == null)
                    {
                        continue;
                    }
                    Container containter = fentity.GetContainer();
                    // Entities without a container are skipped and are not refreshed here.
                    if (containter == null)
                    {
                        continue;
                    }
                    DbEntities replaceEntities = new DbEntities();
                    replaceEntities.Add(dbEnt);

                    Diffuser diffuserEnt = dbEnt as Diffuser; // 制気口の場合は、接続されたチャンバーも対象にする
                    if (diffuserEnt != null)
                    {
                        Chamber chamber = diffuserEnt.GetConnectedBox();
                        if (chamber != null)
                        {
                            replaceEntities.Add(chamber);
                        }
                    }

                    containter.ReplacePointContainer(replaceEntities, ContainerNode.WorkFlag.Replace, true, false, false, true);
                }
                // The updates are flushed once, after every container replacement.
                FlushUpdateEntities();

                if (isExpandedEntity)
                {
                    // The count shown includes the original selection as well as the entities
                    // added by expansion.
                    List<uint> ids = new List<uint>();
                    ids.AddRange(targetEntities.ToIDArray());
                    ValleLia.Application.MessageBox.ShowInformation($"{ids.Count}点の記号サイズを変更しました。", this.Name);

                    // 変更したエンティティを部品検索に表示する。
                    string cmdName;
                    string searchKey = "[Resize symbols]";
                    ((Document)this.Document).PartsSearchPanel.SearchKey = searchKey;
                    // string.Join puts "|0|" between IDs, and the command name already ends with
                    // "|0|". IDs 5 and 7 therefore give
                    // "Cmd.Drawing.PartsSearch.EntityView|0|5|0|7".
                    string separator = "|0|"; // 0(viewport)固定
                    cmdName = "Cmd.Drawing.PartsSearch.EntityView|0|";
                    ((Document)this.Document).OnCommand(cmdName + string.Join(separator, ids));
                }
            }
            // CommandEnd runs on every path, including a cancelled dialog.
            CommandEnd();
        }
    }
}
