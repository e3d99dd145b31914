/*
 * Rewrites the stored positions of extended chained items on facility symbols, and copies settings
 * into drawing information, as a conversion step. The entity pass handles only live facility
 * entities that implement IUseSymbolRatioByViewScale. It skips end-of-use, electric wire and
 * single-paper-mode symbols, backs up each remaining one, then recomputes each extended item's
 * point from its old point and vector. The settings conversion runs two copy steps in a fixed
 * order.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands
{
    /// <summary>
    /// コマンド機能
    /// </summary>
    public abstract partial class Command
    {
        /// <summary>
        /// 設備延伸移動情報の変換
        /// </summary>
        private void ConvertSymbolExtendChainedItems07010000(DbEntities entities)
        {
            FacilityEntity symbol;
            foreach (var o in entities)
            {
                symbol = o as FacilityEntity;
                // Entities that are not facility entities, or are flagged deleted, are skipped.
                if (symbol != null && !symbol.IsStatusDelete)
                {
                    //設備接続線の場合
                    var connectionLine = symbol as IUseSymbolRatioByViewScale;
                    if (connectionLine != null)
                    {
                        //使途終了・電線シンボル
                        if (symbol.IsEndOfUse() || symbol.IsElectricWireSymbol()) { continue; }
                        //連写用途のシンボルは対象外
                        if (symbol.SinglePaperMode) { continue; }

                        // Runs before the ChainedItems null check, so qualifying symbols with no
                        // chained items are still backed up.
                        symbol.Backup(true);//バックアップするだけで変更フラグはON

                        if (symbol.ChainedItems == null) { continue; }
                        foreach (var chainedItem in symbol.ChainedItems.Values)
                        {
                            // Only extended items are moved; other chained items keep their stored
                            // point.
                            if (!chainedItem.IsExtend()) { continue; }
                            Point point = symbol.CreateExtendChainedItemPoint(chainedItem.Point, chainedItem.Vector);
                            chainedItem.Point = point;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// 図面設定情報の変換
        /// </summary>
        private void ConvertDrawingInitialSetting07010000()
        {
            //コマンド初期値情報を図面情報へコピー
            ConvertrCommandInitialSetting07010000();
            //図面設定情報の纏め情報を図面情報へコピー
            ConvertDrawingExpressSetting07010000();
        }
    }
}
