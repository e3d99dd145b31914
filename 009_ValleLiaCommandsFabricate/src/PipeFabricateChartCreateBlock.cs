/*
 * Builds the rows of the pipe fabrication chart for one numbering key and writes them out as CSV.
 * Initialize runs the base initialization first. It then collects only the numbering items that
 * implement INumberingRoute, block by block and in each block's sorted order, and fails if there
 * are none. When the option asks for unit numbers, every route item becomes its own row with a
 * consecutive part number. Otherwise one row is built from the first route item and carries the
 * total route count. SaveToCsv then asks each pipe row to append its line.
 */
using ValleLia.Databases;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Fabricate
{
    public class PipeFabricateChartCreateBlock : ChartCreateBlock
    {
        public PipeFabricateChartCreateBlock(NumberingKey numberingKey)
            : base(numberingKey)
        { }

        /// <summary>
        /// 配管製作表項目情報を作成する
        /// </summary>
        /// <returns>配管製作表項目情報</returns>
        public override ChartCreateItem NewChartCreateItem()
        {
            // The casts in Initialize depend on this factory returning
            // PipeFabricateChartCreateItem.
            return new PipeFabricateChartCreateItem(this);
        }

        /// <summary>
        /// 配管製作表ブロック情報を初期化する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="numberingKeys">品番キーの部分集合</param>
        /// <param name="numberingBlocks">品番ブロックの一覧</param>
        /// <param name="propertyKeys">選択属性情報の一覧</param>
        /// <param name="entityTreeNodes">ツリーノードの辞書</param>
        /// <param name="option">配管製作表基本情報作成設定情報</param>
        /// <returns>配管製作表ブロック情報の初期化に成功すればtrue</returns>
        public override bool Initialize(Database database, List<NumberingKey> numberingKeys, List<NumberingBlock> numberingBlocks, IList<string> propertyKeys, EntityTreeNodes entityTreeNodes, ChartCreateOption option)
        {
            // The base initialization must succeed first; if it fails, that result is returned as
            // is and no rows are added.
            if (!base.Initialize(database, numberingKeys, numberingBlocks, propertyKeys, entityTreeNodes, option))
            {
                return false;
            }

            //品番情報の一覧を作成する
            var numberingItems = new List<NumberingItem>();
            NumberingItem firstNumberingItem = null;

            foreach (var numberingBlock in numberingBlocks)
            {
                var sortedNumberingItems = numberingBlock.GetSortedNumberingItems();
                foreach (var numberingItem in sortedNumberingItems)
                {
                    // Non-route items are skipped. Order is kept as the blocks are listed and then
                    // as each block sorts its items.
                    if (typeof(INumberingRoute).IsInstanceOfType(numberingItem))
                    {
                        // The first route item is remembered because the single-row path builds
                        // its row from this item alone.
                        if (firstNumberingItem == null)
                        {
                            firstNumberingItem = numberingItem;
                        }
                        numberingItems.Add(numberingItem);
                    }
                }
            }

            // With no route item there is nothing to chart, so the block reports failure.
            if (numberingItems.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            //ユニット番号を使用するかどうか
            var option2 = option as PipeFabricateChartCreateOption;
            // A null option, or an option of another type, takes the single-row path below.
            if (option2 != null && option2.IsUseUnitNumber)
            {
                // Part numbers start at 1 and advance only when a row initializes, so rejected
                // items leave no gaps. With three route items where the second fails, the rows get
                // part numbers 1 and 2.
                int partNumber = 1;
                foreach (var numberingItem in numberingItems)
                {
                    var items = new List<NumberingItem> { numberingItem };

                    var pipeChartCreateItem = (PipeFabricateChartCreateItem)this.NewChartCreateItem();
                    pipeChartCreateItem.PartNumber = partNumber;
                    // Each per-unit row counts exactly one item.
                    pipeChartCreateItem.Count = items.Count;
                    if (pipeChartCreateItem.Initialize(database, items, propertyKeys, entityTreeNodes))
                    {
                        this.chartCreateItems.Add(pipeChartCreateItem);
                        partNumber++;
                    }
                }
            }
            else
            {

                // Only the first route item's attributes are read, while Count records how many
                // route items were gathered. Five route items give one row with Count 5.
                var items = new List<NumberingItem> { firstNumberingItem };
                var pipeChartCreateItem = (PipeFabricateChartCreateItem)this.NewChartCreateItem();
                pipeChartCreateItem.Count = numberingItems.Count;
                // Unlike the per-unit path, a failing row here fails the whole block.
                if (!pipeChartCreateItem.Initialize(database, items, propertyKeys, entityTreeNodes))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                this.chartCreateItems.Add(pipeChartCreateItem);
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// CSVファイルに保存する
        /// </summary>
        /// <param name="doc">出力文字書式設定情報</param>
        /// <param name="propertyKeys">選択属性情報の一覧</param>
        /// <param name="isUseUnitNumber">ユニット番号を使用するか</param>
        public void SaveToCsv(CSVDocument doc, IList<string> propertyKeys, Boolean isUseUnitNumber)
        {
            // Rows of any other type are passed over without output.
            foreach (var chartCreateItem in this)
            {
                var chartCreateItem2 = chartCreateItem as PipeFabricateChartCreateItem;
                if (chartCreateItem2 != null)
                {
                    chartCreateItem2.SaveToCsv(doc, propertyKeys, isUseUnitNumber);
                }
            }

            GC.KeepAlive(this);
        }
    }
}
