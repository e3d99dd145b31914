/*
 * Builds pipe unit chart layouts from two files in a temporary folder: chart attributes read from
 * XML, and drawing entities imported from the chart file. CreateChart records which layers each
 * layout viewport shows, then CreateChart_Main walks the sorted numbering keys. For each key,
 * CreateChart_MainCore spreads the block's items over the block rows of template-based layouts.
 * The first row of a key gets copies of the block's facility entities on per-block layers, with
 * dimensions and side notes, while its texts are filled from the document, block and item data.
 * The current layout info and row index pass between keys by reference, so several keys can share
 * one layout. Afterwards the viewport layer masks are rebuilt, the imported facility entities and
 * empty texts are deleted, and the first new layout is selected.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Viewport = ValleLia.Drawing.Viewport;
using Layout = ValleLia.Entities.Drawing.Layout;
using Text = ValleLia.Entities.General.Text;
using Layer = ValleLia.Drawing.Layer;
using Measure = ValleLia.Entities.General.Measure;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// Chart load command for pipe unit charts. OnInitialize must run before OnStart, because
    /// OnStart builds the chart from the folder path that OnInitialize stores.
    /// </summary>
    public class PipeUnitChartLoad : ChartLoadCommand
    {
        /// <summary>
        /// Distance from a dimension's midpoint to its text, measured along the offset direction.
        /// Most dimensions created here use this value.
        /// </summary>
        const double MeasureTextOffsetBase = 200;
        /// <summary>
        /// Used instead of the base offset for the whole-length dimension of a route that already
        /// has wedge segment dimensions. The overall dimension then sits beyond the segment
        /// dimensions, which are drawn at the base offset.
        /// </summary>
        const double MeasureTextOffsetTwice = 400;

        /// <summary>
        /// Set only when the fourth command word is "AddForeignDocument". When it is true, OnStart
        /// skips the save and purge commands.
        /// </summary>
        bool isAddForeignDocumentMode;
        /// <summary>
        /// Folder that holds ChartAttribute.xml and ChartFile.reb. CreateChart deletes it at the
        /// end unless the "FabricateTemporarySave" debug flag is on.
        /// </summary>
        string temporaryPath;

        bool isCreateNumberText;
        bool isCreateMeasure;
        bool isCreateValveText;
        bool isCreateJointText;
        bool isCreateFlangeText;
        bool isCreatePackingText;

        public PipeUnitChartLoad() : base()
        {
        }

        /// <summary>
        /// Always returns true. args must have at least two elements, because args[1] is read
        /// unconditionally. cmd is only checked for the mode word when it has four or more
        /// elements.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (cmd.Length >= 4 && cmd[3] == "AddForeignDocument")
            {
                this.isAddForeignDocumentMode = true;
            }
            this.temporaryPath = args[1];

            return true;
        }

        /// <summary>
        /// Runs the whole build in one pass. Cancelling through the progress bar only stops the key
        /// loop early, so the layouts built so far are still saved and purged before the warning
        /// appears. CommandEnd is called in every case.
        /// </summary>
        public override void OnStart()
        {
            bool isCanceled = false;
            // isCanceled becomes true only when the progress bar reports cancellation during the
            // key loop. The XML load failing does not set it.
            this.CreateChart(ref isCanceled);
            if (!this.isAddForeignDocumentMode)
            {
                // The document is saved first and purged second, both through main-form commands.
                string commandText;
                commandText = "Doc.SaveDocument";
                Application.MainForm.OnCommand(commandText);

                commandText = "Doc.Purge";
                Application.MainForm.OnCommand(commandText);
            }

            if (isCanceled)
            {
                Application.MessageBox.ShowWarning("キャンセルされました。","ユニット図");
            }

            this.CommandEnd();
        }

        public override void OnEnd()
        {
        }

        /// <summary>
        /// Returns false only when the attribute XML fails to load, before anything has been
        /// imported or changed. Every other path returns true once cleanup, layout selection and
        /// the optional temporary-folder deletion are done.
        /// </summary>
        private bool CreateChart(ref bool isCanceled)
        {
            PipeUnitChartCreateDocument chartCreateDocument = new PipeUnitChartCreateDocument();
            if (!chartCreateDocument.LoadFromXml(this.temporaryPath + "\\ChartAttribute.xml"))
            {
                return false;
            }

            string key;
            int chartBlockBottomRowCount;

            key = "UnitChartBlockRowCount";
            chartBlockBottomRowCount = this.Settings.get_Int32(key);

            DbEntities totalEntities;

            // Receives the mapping from the IDs in the chart file to the IDs of the imported
            // entities. It is later passed to CreateChart_BlockView as firstReplacedInfo, which
            // uses it to find each block's source entities.
            ReplacedInformation replacedInfo = null;
            totalEntities = this.ImportChartEntities(this.temporaryPath + "\\ChartFile.reb", ref replacedInfo);

            uint templateLayoutID = this.GetTemplateLayoutID();

            // Viewport entity ID mapped to the IDs of the layers it displays, taken before
            // generation. CreateChart_BlockView replaces the entry for every block viewport with
            // the new block layers, and the masks are rebuilt from this dictionary after
            // generation.
            Dictionary<uint, UInt32Collection> showLayerIDsByViewport = new Dictionary<uint, UInt32Collection>();
            foreach (Viewport viewport in this.Viewports.Values)
            {
                ValleLia.Entities.Drawing.Viewport layoutViewport = this.FindEntity(viewport.ViewportID) as ValleLia.Entities.Drawing.Viewport;
                // Viewports on the template layout are left out, because that layout is hidden at
                // the end. Entities that are not Drawing.Viewport instances are also skipped.
                if (layoutViewport != null && layoutViewport.LayoutID != templateLayoutID)
                {
                    UInt32Collection showLayerIDs = new UInt32Collection();
                    Mask layerMask = layoutViewport.LayerMask;
                    foreach (Layer layer in this.Layers.LayerCollection)
                    {
                        if (layerMask.get_Display(layer.ID))
                        {
                            showLayerIDs.Add(layer.ID);
                        }
                    }

                    showLayerIDsByViewport[viewport.ViewportID] = showLayerIDs;
                }
            }
            // Returns the first layout created, or 0 when there are no keys or no layout was made.
            uint resultLayoutID = this.CreateChart_Main(chartCreateDocument, replacedInfo, showLayerIDsByViewport, ref isCanceled);

            uint textLayerID = this.GetTextLayerID();
            uint measureLayerID = this.GetMeasureLayerID();
            // Rebuilds each recorded viewport's mask: a layer stays visible only if it was
            // recorded for that viewport or is the text or measure layer. Example: recorded {L1,
            // L2} with text layer T and measure layer M shows L1, L2, T and M and hides every
            // other layer.
            foreach (uint viewportID in showLayerIDsByViewport.Keys)
            {
                ValleLia.Entities.Drawing.Viewport viewport = this.FindEntity(viewportID) as ValleLia.Entities.Drawing.Viewport;
                if (viewport != null)
                {
                    UInt32Collection showLayerIDs = showLayerIDsByViewport[viewportID];
                    Mask layerMask = viewport.LayerMask;
                    foreach (Layer layer in this.Layers.LayerCollection)
                    {
                        if (!showLayerIDs.Contains(layer.ID) && layer.ID != textLayerID && layer.ID != measureLayerID)
                        {
                            layerMask.set_Display(layer.ID, false);
                        }
                        else
                        {
                            layerMask.set_Display(layer.ID, true);
                        }
                    }
                    // The changed mask is written back through the property after all layers have
                    // been set.
                    viewport.LayerMask = layerMask;
                }
            }

            //予め作成した図枠を削除しない
            DbEntities deleteEntities = new DbEntities();
            // Only imported entities that are FacilityEntity instances are removed, because the
            // block views show the copies made in CreateChart_BlockView. Imported entities of
            // other types stay.
            foreach (DbEntity totalEntity in totalEntities)
            {
                if (typeof(FacilityEntity).IsInstanceOfType(totalEntity))
                {
                    deleteEntities.Add(totalEntity);
                }
            }
            //空のテキストを削除する
            foreach (DbEntity totalEntity in this.get_Entities(typeof(Text)))
            {
                // Covers every Text in the document whose StringFormat is null or empty. This
                // includes placeholder texts that resolved to an empty value.
                if (typeof(Text).IsInstanceOfType(totalEntity) && string.IsNullOrEmpty(((Text)totalEntity).StringFormat))
                {
                    deleteEntities.Add(totalEntity);
                }
            }

            // Both groups are deleted in a single call after collection, so neither loop changes
            // the collection it is walking.
            this.DeleteEntities(deleteEntities);

            //テンプレートの図枠レイアウトを非表示にして、作成するユニット図のレイアウトを表示する
            this.GetTemplateLayout().TabHide = true;

            // Pending entity updates are flushed before the first generated layout is selected.
            this.FlushUpdateEntities();

            this.SelectLayout(resultLayoutID);

            // When the debug flag is set, the folder and its files are kept for inspection.
            if (!Application.get_Debug("FabricateTemporarySave"))
            {
                ValleLia.Application.Temporary.DeleteFolder(this.temporaryPath);
            }

            return true;
        }

        /// <summary>
        /// Steps the progress bar once per key and keeps only the first layout ID returned. The
        /// layout info and the row index survive from key to key, so a key can continue on the next
        /// free row of the layout the previous key left open. After the loop, any rows left unused
        /// on the last layout are emptied.
        /// </summary>
        uint CreateChart_Main(PipeUnitChartCreateDocument chartCreateDocument, ReplacedInformation firstReplacedInfo, Dictionary <uint, UInt32Collection> showLayerIDsByViewport, ref bool isCanceled)
        {
            ChartLoadLayoutInfo chartLayoutInfo = null;

            int chartBlockVirtualRowIndex;

            IList<NumberingKey> sortedKeys = chartCreateDocument.SortedKeys;

            string message = "ユニット図を作成中です...";
            // The progress range is 0 to the number of keys, one step per key.
            Application.ProgressBar.Start(true, message, 0, sortedKeys.Count, 1, 1000);

            uint resultLayoutID = 0;
            chartLayoutInfo = null;
            chartBlockVirtualRowIndex = 0;
            foreach (NumberingKey numberingKey in sortedKeys)
            {
                uint layoutID = this.CreateChart_MainCore(chartCreateDocument, firstReplacedInfo, numberingKey, ref chartLayoutInfo, ref chartBlockVirtualRowIndex, showLayerIDsByViewport);

                // A key that continues on an already open layout, and creates no new one, gets 0
                // from CreateChart_MainCore. So only the first real layout ID is stored.
                if (resultLayoutID == 0)
                {
                    resultLayoutID = layoutID;
                }

                // A true result from PerformStep is treated as cancellation. The key just
                // processed stays complete, and the remaining keys are skipped.
                if (Application.ProgressBar.PerformStep())
                {
                    isCanceled = true;
                    break;
                }
            }
            Application.ProgressBar.End();

            // A null value means the last key filled the final row exactly, and
            // CreateChart_MainCore already reset it, so there are no spare rows.
            if (chartLayoutInfo != null)
            {
                //チャートマージンを埋めるための余白項目や明細番号を非表示にする
                if (chartBlockVirtualRowIndex < chartLayoutInfo.BlockInfos.Count)
                {
                    // Clears every row from the first unfilled one to the end. Example: a layout
                    // with 4 rows where the keys used rows 0 and 1 leaves the index at 2, so rows
                    // 2 and 3 lose their texts and viewports.
                    for (int chartBlockRealRowIndex = chartBlockVirtualRowIndex; chartBlockRealRowIndex < chartLayoutInfo.BlockInfos.Count; chartBlockRealRowIndex++)
                    {
                        foreach (string key in chartLayoutInfo.BlockInfos[chartBlockRealRowIndex].BlockTexts.Keys)
                        {
                            // These two keys are skipped because, in rows other than row 0, their
                            // ID lists are the same list objects as row 0's. Deleting them here
                            // would delete the texts shown in row 0.
                            if (key == "**管材" || key == "**継手")
                            {
                                continue;
                            }
                            foreach (uint textEntityID in chartLayoutInfo.BlockInfos[chartBlockRealRowIndex].BlockTexts[key])
                            {
                                DbEntity textEntity = this.FindEntity(textEntityID);
                                if (textEntity != null)
                                {
                                    textEntity.Delete();
                                }
                            }
                        }
                        foreach (uint viewportEntityID in chartLayoutInfo.BlockInfos[chartBlockRealRowIndex].BlockViewports)
                        {
                            DbEntity viewportEntity = this.FindEntity(viewportEntityID);
                            if (viewportEntity != null)
                            {
                                viewportEntity.Delete();
                            }
                        }
                    }
                }
            }

            return resultLayoutID;
        }

        /// <summary>
        /// Fills one block row per loop pass. Each pass consumes as many items as
        /// CreateChart_BlockChartText fits, and moves to the next row. When the open layout runs
        /// out of rows, the layout info is set to null, so the next pass starts a new layout from
        /// the template. Only the first row of the key gets the drawing views. Returns the first
        /// layout this call created, or 0 if it only used an open layout.
        /// </summary>
        uint CreateChart_MainCore(PipeUnitChartCreateDocument chartCreateDocument, ReplacedInformation firstReplacedInfo, NumberingKey numberingKey, ref ChartLoadLayoutInfo chartLayoutInfo, ref int chartBlockSubIndex, Dictionary<uint, UInt32Collection> showLayerIDsByViewport)
        {
            uint resultLayoutID = 0;
            string sheetName = numberingKey.NameAndNumber;
            ChartCreateBlock chartCreateBlock = chartCreateDocument[numberingKey];
            int indexView = 0;
            // There is no increment clause; the index advances by the count returned from
            // CreateChart_BlockChartText. When items remain, that count is at least one. A block
            // with no items runs no pass and leaves the row index unchanged.
            for (int index = 0; index < chartCreateBlock.ItemCount; )
            {
                sheetName = numberingKey.NameAndNumber;
                // The sheet name lists the key and then each duplicate block key, joined with "、".
                // It is rebuilt every pass, so a page suffix from an earlier pass is not carried
                // over.
                foreach (NumberingKey key in chartCreateBlock.DuplicateBlockKeys)
                {
                    sheetName += "、" + key.NameAndNumber;
                }

                if (chartLayoutInfo == null)
                {
                    // indexView counts row passes, not layouts. Example: with 2 rows per layout
                    // and a key needing 3 rows, the first layout gets no suffix and the second
                    // gets "(3)".
                    if (indexView != 0)
                    {
                        sheetName += "(" + (indexView + 1).ToString() + ")";
                    }
                    uint layoutID = this.AddNewLayoutFromTemplate(sheetName);

                    if (resultLayoutID == 0)
                    {
                        resultLayoutID = layoutID;
                    }
                    // Reads the text and viewport groups of the new layout, split into
                    // layout-level texts and per-row block information.
                    chartLayoutInfo = new ChartLoadLayoutInfo(this.Database, layoutID);

                    // Every row after row 0 that lacks the "**管材" or "**継手" entry receives row 0's
                    // ID list. The list object itself is assigned, so those rows write to row 0's
                    // texts. CreateChart_BlockChartText then keeps the first value written, and
                    // the cleanup in CreateChart_Main skips these keys.
                    if (chartLayoutInfo.BlockInfos.Count >= 2)
                    {
                        var firstBlockTexts = chartLayoutInfo.BlockInfos[0].BlockTexts;
                        for (int blockRowIndex = 1; blockRowIndex < chartLayoutInfo.BlockInfos.Count; blockRowIndex++)
                        {
                            string[] blockKeys = new string[] { "**管材", "**継手" };
                            for (int index2 = 0; index2 < blockKeys.Length; index2++)
                            {
                                string blockKey = blockKeys[index2];
                                if (firstBlockTexts.ContainsKey(blockKey) && !chartLayoutInfo.BlockInfos[blockRowIndex].BlockTexts.ContainsKey(blockKey))
                                {
                                    chartLayoutInfo.BlockInfos[blockRowIndex].BlockTexts[blockKey] = firstBlockTexts[blockKey];
                                }
                            }
                        }
                    }
                    // A fresh layout always starts at its first block row.
                    chartBlockSubIndex = 0;
                }
                else if (index == 0)
                {
                    // A key that starts on an already open layout appends its sheet name to that
                    // layout's name, separated by "、".
                    Layout layout = this.FindEntity(chartLayoutInfo.LayoutID) as Layout;
                    if (layout != null)
                    {
                        layout.Name = layout.Name + "、" + sheetName;
                    }
                }


                int nowChartBlockSubIndex = chartBlockSubIndex;
                ChartLoadBlockInfo viewportBlock = chartLayoutInfo.BlockInfos[nowChartBlockSubIndex];

                // Only the first row of a key shows the copied drawing. On later rows of the same
                // key the template viewports are deleted, so the drawing is not repeated.
                if (index == 0)
                {
                    this.CreateChart_BlockView(numberingKey, chartCreateBlock, viewportBlock, firstReplacedInfo, showLayerIDsByViewport, chartCreateDocument.PipeUnitCreateOption);
                }
                else
                {
                    foreach (uint viewportID in viewportBlock.BlockViewports)
                    {
                        DbEntity viewportEntity = this.FindEntity(viewportID);
                        if (viewportEntity != null)
                        {
                            viewportEntity.Delete();
                        }
                    }
                }

                // Layout-level texts are refilled on each pass. They are looked up by placeholder
                // key, not by their current contents, so writing them again yields the same
                // values.
                this.CreateChart_DocumentChartText(numberingKey, chartCreateDocument, chartLayoutInfo);
                int itemCount = this.CreateChart_BlockChartText(numberingKey, chartCreateBlock, viewportBlock, index);
                index += itemCount;

                // Moves to the next row. When that passes the last row, both the index and the
                // layout info are reset, so the next pass or key opens a new layout.
                chartBlockSubIndex++;
                if (chartBlockSubIndex >= chartLayoutInfo.BlockInfos.Count)
                {
                    chartBlockSubIndex = 0;
                    chartLayoutInfo = null;
                }

                indexView++;
            }

            return resultLayoutID;
        }

        /// <summary>
        /// For each layout-level placeholder key, writes the resolved value into every text
        /// registered under it. Texts whose key is not recognised keep their content, and IDs that
        /// no longer resolve to a Text are skipped.
        /// </summary>
        void CreateChart_DocumentChartText(NumberingKey numberingKey, ChartCreateDocument chartCreateDocument, ChartLoadLayoutInfo chartLayoutInfo)
        {
            PipeUnitChartCreateDocument pipeUnitChartCreateDocument = (PipeUnitChartCreateDocument)chartCreateDocument;
            string textKey;
            string createText = null;
            foreach (string key in chartLayoutInfo.LayoutTexts.Keys)
            {
                textKey = key;

                foreach (uint textID in chartLayoutInfo.LayoutTexts[textKey])
                {
                    Text textEntity = this.FindEntity(textID) as Text;
                    if (textEntity == null)
                    {
                        continue;
                    }

                    createText = "";
                    if (this.CreateChart_TryGetDocumentText(textKey, pipeUnitChartCreateDocument, ref createText))
                    {
                        textEntity.StringFormat = createText;
                    }
                }
            }
        }

        /// <summary>
        /// First counts how many items, starting at offsetItemIndex, fit in one row. The count
        /// stops after UnitChartBlockRowCount visible items or at the end of the block, and hidden
        /// or non-pipe-unit items are consumed without counting. Then each text is filled: block
        /// keys directly, item keys with one line per visible item, stacked downward by the row
        /// height. Returns the number of items consumed.
        /// </summary>
        int CreateChart_BlockChartText(NumberingKey numberingKey, ChartCreateBlock chartCreateBlock, ChartLoadBlockInfo chartBlockInfo, int offsetItemIndex)
        {
            Text textEntity;
            string textKey;

            PipeUnitChartCreateBlock pipeUnitChartCreateBlock = (PipeUnitChartCreateBlock)chartCreateBlock;

            string key;
            int chartBlockBottomRowCount;

            key = "UnitChartBlockRowCount";
            chartBlockBottomRowCount = this.Settings.get_Int32(key);

            double rowHeight;

            key = "UnitChartRowHeight";
            rowHeight = this.Settings.get_Double(key);

            int chartBlockNormalRowCount = 0;
            int itemIndex = 0;

            //正規項目数を検査する
            if (0 < chartCreateBlock.ItemCount - offsetItemIndex)
            {
                // Example with a limit of 3 and items visible, hidden, visible, visible, visible:
                // the loop stops with 3 visible items counted and returns 4, so the hidden item is
                // consumed and the fifth item starts the next row.
                while (chartBlockNormalRowCount < chartBlockBottomRowCount)
                {
                    // Items that are not PipeUnitChartCreateItem become null and are consumed
                    // without adding a row.
                    PipeUnitChartCreateItem cItem = chartCreateBlock[(int)(itemIndex + offsetItemIndex)] as PipeUnitChartCreateItem;

                    if (cItem != null && !cItem.IsHideRow)
                        chartBlockNormalRowCount++;

                    itemIndex++;
                    if (itemIndex >= chartCreateBlock.ItemCount - offsetItemIndex)
                        break;
                }
            }

            string createText = null;
            PipeUnitChartCreateItem pipeUnitChartCreateItem = null;

            string itemString = null;
            foreach (string key2 in chartBlockInfo.BlockTexts.Keys)
            {
                textKey = key2;

                foreach (uint textID in chartBlockInfo.BlockTexts[textKey])
                {
                    textEntity = this.FindEntity(textID) as Text;
                    if (textEntity == null)
                    {
                        continue;
                    }

                    createText = "";

                    // Block-level keys are handled first. A key unknown at block level falls
                    // through to item-level handling.
                    if (this.CreateChart_TryGetBlockText(textKey, pipeUnitChartCreateBlock, ref createText))
                    {
                        //"管材"と"継手"は縦方向のリピートを拒絶する
                        bool isReject = false;
                        if (textKey == "**管材" || textKey == "**継手")
                        {
                            // A text that already holds something other than its own placeholder
                            // key was filled by an earlier row that shares row 0's text, so it
                            // keeps that first value.
                            if (!string.IsNullOrEmpty(textEntity.StringFormat) && textEntity.StringFormat != textKey)
                                isReject = true;
                        }
                        if (isReject == true)
                            continue;

                        textEntity.StringFormat = createText;
                    }
                    else
                    {
                        // realCount counts only the items that produced text. Hidden items, null
                        // items and keys an item does not recognise leave no gap. A key unknown at
                        // item level leaves the template text unchanged.
                        int realCount = 0;
                        for (int rowIndex = 0; rowIndex < itemIndex; rowIndex++)
                        {
                            int realIndex = rowIndex + offsetItemIndex;

                            pipeUnitChartCreateItem = chartCreateBlock[(int)realIndex] as PipeUnitChartCreateItem;
                            if (pipeUnitChartCreateItem == null)
                                continue;

                            if (pipeUnitChartCreateItem.IsHideRow)
                                continue;

                            itemString = "";
                            if (!this.CreateChart_TryGetItemText(textKey, pipeUnitChartCreateItem, ref itemString))
                                continue;

                            Text createTextEntity = textEntity;
                            if (realCount > 0)
                            {
                                // The first item writes into the template text. Each later item
                                // gets a copy of it, moved down by realCount times the row height.
                                // Example: with a row height of 5, the third item's text sits 10
                                // below the template.
                                createTextEntity = (Text)this.CreateEntity(textEntity);

                                Point createBasePoint = textEntity.BasePoint;
                                createBasePoint.Y -= realCount * rowHeight;
                                createTextEntity.BasePoint = createBasePoint;
                            }
                            createTextEntity.StringFormat = itemString;

                            realCount++;
                        }
                    }
                }
            }

            // The consumed count includes hidden and non-pipe-unit items, so the caller's next
            // offset starts right after the last item scanned.
            return itemIndex;
        }

        /// <summary>
        /// Resolves a layout-level placeholder: document name, creation date, "***"-prefixed
        /// attribute values, or other property-format keys. The "***" test comes before the general
        /// property lookup, so those keys never reach it. Returns false when the key is not
        /// recognised, and the caller then leaves the text as it is.
        /// </summary>
        bool CreateChart_TryGetDocumentText(string textKey, PipeUnitChartCreateDocument pipeUnitChartCreateDocument, ref string getText)
        {
            bool isGetText = true;
            string[] formatNames = null;
            string getValue;
            string placeholderText = null;

            getValue = null;

            if (textKey == "**図面名")
            {
                getText = pipeUnitChartCreateDocument.DocumentName;
            }
            else if (textKey == "**日付")
            {
                DateTime dateTime = pipeUnitChartCreateDocument.CreateDateTime;
                // The date uses the "yyyy年M月d日" format, with month and day not padded to two
                // digits.
                getText = dateTime.ToString("yyyy年M月d日");
            }
            else if (textKey.StartsWith("***"))
            {
                placeholderText = null;
                if (pipeUnitChartCreateDocument.TryGetAttributeValue(textKey, ref placeholderText))
                {
                    getText = placeholderText;
                }
                else
                {
                    isGetText = false;
                }
            }
            else
            {
                formatNames = null;
                // A key accepted by TryGetPropertyNameFormat but missing from the document gives
                // an empty string, which the later empty-text cleanup deletes.
                if (TemplateUtility.TryGetPropertyNameFormat(textKey, ref formatNames))
                {
                    getValue = null;
                    if (pipeUnitChartCreateDocument.TryGetPropertyValue(textKey, ref getValue))
                        getText = getValue;
                    else
                        getText = "";
                }
                else
                {
                    isGetText = false;
                }
            }

            return isGetText;
        }

        /// <summary>
        /// Resolves block-level placeholders from the block's aggregate values. Count-type values
        /// use the default double formatting, while the two weight keys use two decimals. Any other
        /// key returns false and goes on to item-level handling.
        /// </summary>
        bool CreateChart_TryGetBlockText(string textKey, PipeUnitChartCreateBlock pipeUnitChartCreateBlock, ref string getText)
        {
            bool isGetText = true;
            string additionName;

            if (textKey == "**系統名")
            {
                // Example: key "A-1" with duplicates "A-2" and "A-3" gives "A-1、A-2、A-3".
                getText = pipeUnitChartCreateBlock.BlockKey.NameAndNumber;

                foreach (NumberingKey key in pipeUnitChartCreateBlock.DuplicateBlockKeys)
                {
                    additionName = "、" + key.NameAndNumber;
                    getText = getText + additionName;
                }
            }
            else if (textKey == "**管材")
            {
                getText = pipeUnitChartCreateBlock.PipeMaterialName;
            }
            else if (textKey == "**継手")
            {
                getText = pipeUnitChartCreateBlock.FittingName;
            }
            else if (textKey == "**重複数")
            {
                // Gives "×" followed by the duplicate count plus one, so two duplicates give "×3".
                // A block without duplicates gives an empty string.
                if (pipeUnitChartCreateBlock.DuplicateBlockKeys.Count != 0)
                {
                    int createCount = pipeUnitChartCreateBlock.DuplicateBlockKeys.Count + 1;
                    getText = "×" + createCount.ToString();
                }
                else
                {
                    getText = "";
                }
            }
            else if (textKey == "**溶接DB")
            {
                double dbWeld = pipeUnitChartCreateBlock.DBWeld;
                getText = dbWeld.ToString();
            }
            else if (textKey == "**フレアDB")
            {
                double dbFlare = pipeUnitChartCreateBlock.DBFlare;
                getText = dbFlare.ToString();
            }
            else if (textKey == "**グルービングDB")
            {
                double dbGrooving = pipeUnitChartCreateBlock.DBGrooving;
                getText = dbGrooving.ToString();
            }
            else if (textKey == "**拡管DB")
            {
                double dbExpansion = pipeUnitChartCreateBlock.DBExpansion;
                getText = dbExpansion.ToString();
            }
            else if (textKey == "**ネジDB")
            {
                double dbClincher = pipeUnitChartCreateBlock.DBClincher;
                getText = dbClincher.ToString();
            }
            else if (textKey == "**ベンドDB")
            {
                double dbBend = pipeUnitChartCreateBlock.DBBend;
                getText = dbBend.ToString();
            }
            else if (textKey == "**バーリングDB")
            {
                double dbBurring = pipeUnitChartCreateBlock.DBBurring;
                getText = dbBurring.ToString();
            }
            else if (textKey == "**総重量")
            {
                double totalWeight = pipeUnitChartCreateBlock.TotalWeight;
                getText = totalWeight.ToString("0.00");
            }
            else if (textKey == "**配管重量")
            {
                double totalPipeWeight = pipeUnitChartCreateBlock.TotalPipeWeight;
                getText = totalPipeWeight.ToString("0.00");
            }
            else
            {
                isGetText = false;
            }

            return isGetText;
        }

        /// <summary>
        /// Resolves one item's value for a column placeholder. The length rounding settings are
        /// read from the application settings on each call, defaulting to 0. Unknown keys that are
        /// not property-format keys return false, so the caller skips that item for that text.
        /// </summary>
        bool CreateChart_TryGetItemText(string textKey, PipeUnitChartCreateItem pipeUnitChartCreateItem, ref string getText)
        {
            int lengthUnit;
            string key = "Fabricate.Length.Digits";

            lengthUnit = Application.Settings.GetInt32(key, 0);
            int lengthRound;

            key = "Fabricate.Length.RoundType";
            lengthRound = Application.Settings.GetInt32(key, 0);

            string[] propertyNameFormat;

            bool isGetText = true;
            if (textKey == "**No")
            {
                string no;
                // A part number of 0 shows as an empty cell rather than "0".
                if (pipeUnitChartCreateItem.PartNumber == 0)
                    no = "";
                else
                    no = pipeUnitChartCreateItem.PartNumber.ToString();

                getText = no;
            }
            else if (textKey == "**単品名")
            {
                getText = pipeUnitChartCreateItem.Name;
            }
            else if (textKey == "**単品名称-単品番号")
            {
                getText = pipeUnitChartCreateItem.IndividualName + "-" + pipeUnitChartCreateItem.IndividualNumber.ToString();
            }
            else if (textKey == "**単品名称")
            {
                getText = pipeUnitChartCreateItem.IndividualName;
            }
            else if (textKey == "**単品番号")
            {
                getText = pipeUnitChartCreateItem.IndividualNumber.ToString();
            }
            else if (textKey == "**加工名称")
            {
                getText = pipeUnitChartCreateItem.FabricateName;
            }
            else if (textKey == "**加工番号")
            {
                getText =  pipeUnitChartCreateItem.FabricateNumber.ToString();
            }
            else if (textKey == "**ユニット名称")
            {
                getText = pipeUnitChartCreateItem.UnitName;
            }
            else if (textKey == "**ユニット番号")
            {
                getText = pipeUnitChartCreateItem.UnitNumber.ToString();
            }
            else if (textKey == "**仕様・寸法")
            {
                // Route parts show their rounded total length; other parts show their
                // abbreviation.
                if (pipeUnitChartCreateItem.IsRoutePart)
                {
                    double totalLength = ChartCreateItem.RoundLength(pipeUnitChartCreateItem.TotalLength, lengthUnit, lengthRound);
                    getText = totalLength.ToString();
                }
                else
                {
                    getText = pipeUnitChartCreateItem.Abbreviation;
                }
            }
            else if (textKey == "**略号")
            {
                getText = pipeUnitChartCreateItem.Abbreviation;
            }
            else if (textKey == "**サイズ")
            {
                getText = pipeUnitChartCreateItem.SizeWithUnit;
            }
            else if (textKey == "**長さ")
            {
                double totalLength = ChartCreateItem.RoundLength(pipeUnitChartCreateItem.TotalLength, lengthUnit, lengthRound);
                getText = totalLength.ToString();
            }
            else if (textKey == "**個数")
            {
                int count = pipeUnitChartCreateItem.PartCount;
                getText = count.ToString();
            }
            else if (textKey == "**重量")
            {
                double weight = pipeUnitChartCreateItem.TotalWeight;
                getText = weight.ToString("0.00");
            }
            else if (textKey == "**備考")
            {
                getText = pipeUnitChartCreateItem.Note;
            }
            else if (textKey == "**溶接")
            {
                // The per-item lists for each fabrication type are turned into text by the shared
                // ToFabricateDBString helper.
                getText = PipeUnitChartCreateItem.ToFabricateDBString(pipeUnitChartCreateItem.DBWelds);
            }
            else if (textKey == "**フレア")
            {
                getText = PipeUnitChartCreateItem.ToFabricateDBString(pipeUnitChartCreateItem.DBFlares);
            }
            else if (textKey == "**グルービング")
            {
                getText = PipeUnitChartCreateItem.ToFabricateDBString(pipeUnitChartCreateItem.DBGroovings);
            }
            else if (textKey == "**拡管")
            {
                getText = PipeUnitChartCreateItem.ToFabricateDBString(pipeUnitChartCreateItem.DBExpansions);
            }
            else if (textKey == "**ネジ")
            {
                getText = PipeUnitChartCreateItem.ToFabricateDBString(pipeUnitChartCreateItem.DBClinchers);
            }
            else if (textKey == "**ベンド")
            {
                getText = PipeUnitChartCreateItem.ToFabricateDBString(pipeUnitChartCreateItem.DBBends);
            }
            else if (textKey == "**バーリング")
            {
                getText = PipeUnitChartCreateItem.ToFabricateDBString(pipeUnitChartCreateItem.DBBurrings);
            }
            else
            {
                propertyNameFormat = null;
                // A recognised property format that the item lacks yields an empty string and
                // still returns true, so a line is still counted for the item.
                if (TemplateUtility.TryGetPropertyNameFormat(textKey, ref propertyNameFormat))
                {
                    string getValue = null;
                    if (pipeUnitChartCreateItem.TryGetPropertyValue(textKey, ref getValue))
                        getText = getValue;
                    else
                        getText = "";
                }
                else
                {
                    isGetText = false;
                }
            }

            return isGetText;
        }

        /// <summary>
        /// Copies the block's imported facility entities and moves each copy onto a block layer.
        /// The block layer is created once per source layer and key. Each block viewport is then
        /// named, given dimensions and side notes, and fitted to the copies. The new block layers
        /// are written into the shared viewport dictionary, which CreateChart later uses to rebuild
        /// the masks.
        /// </summary>
        private void CreateChart_BlockView(NumberingKey numberingKey, ChartCreateBlock chartCreateBlock, ChartLoadBlockInfo chartBlockInfo, ReplacedInformation firstReplacedInfo, Dictionary<uint, UInt32Collection> creatingShowLayerIDsByViewport, PipeUnitChartCreateOption pipeUnitChartCreateOption)
        {
            DbEntities sourceEntities = new DbEntities();

            EntityKeySet blockKeySet = chartCreateBlock.EntityKeySet;
            foreach (EntityKey entityKey in blockKeySet)
            {
                // Keys whose file IDs were not imported map to 0 and are skipped. So are entities
                // that are not FacilityEntity instances.
                uint firstID = firstReplacedInfo.GetNewID(entityKey.EntityID);
                if (firstID == 0)
                {
                    continue;
                }

                FacilityEntity firstEntity = this.FindEntity(firstID) as FacilityEntity;
                if (firstEntity != null)
                {
                    sourceEntities.Add(firstEntity);
                }
            }

            ReplacedInformation replacedInfo = new ReplacedInformation();
            {
                ReplacedInformation copyReplacedInfo = null;
                {
                    Point basePoint = Point.Empty;
                    // copyReplacedInfo receives the mapping from each imported ID to the ID of its
                    // copy.
                    this.DoCopy(sourceEntities, basePoint, null, null, null, ref copyReplacedInfo);
                }

                List<FacilityEntity> dashLines = new List<FacilityEntity>();
                Dictionary<uint, uint> layerIDsByOtherLayerIDs = new Dictionary<uint, uint>();
                foreach (EntityKey entityKey in blockKeySet)
                {
                    uint firstID = firstReplacedInfo.GetNewID(entityKey.EntityID);
                    if (firstID == 0)
                    {
                        continue;
                    }

                    uint copyID = copyReplacedInfo.GetNewID(firstID);
                    if (copyID == 0)
                    {
                        continue;
                    }

                    // Combines the two mappings so later lookups go from the file ID straight to
                    // the copy. Example: file ID 10, imported as 120 and copied as 305, is stored
                    // as 10→305.
                    replacedInfo.SetNewID(entityKey.EntityID, copyID);

                    FacilityEntity copyEntity = this.FindEntity(copyID) as FacilityEntity;
                    if (copyEntity == null)
                    {
                        continue;
                    }

                    uint blockLayerID;
                    // The cache maps each source layer to one block layer, so copies that share a
                    // layer also share a block layer.
                    if (!layerIDsByOtherLayerIDs.TryGetValue(copyEntity.LayerID, out blockLayerID))
                    {
                        blockLayerID = this.CreateBlockLayer(copyEntity.LayerID, numberingKey);
                        layerIDsByOtherLayerIDs[copyEntity.LayerID] = blockLayerID;
                    }
                    copyEntity.LayerID = blockLayerID;

                    if (chartCreateBlock is PipeUnitChartCreateBlock)
                    {
                        // Copies whose key is in EdgeNextEntityKeySet get pen pattern 4 and are
                        // kept for the insulation step done per viewport.
                        if (((PipeUnitChartCreateBlock)chartCreateBlock).EdgeNextEntityKeySet.Contains(entityKey))
                        {
                            copyEntity.PenPattern = 4;
                            dashLines.Add(copyEntity);
                        }
                    }
                }

                // The same collection object is stored for every viewport of this block, so they
                // all end up showing the same block layers.
                UInt32Collection blockLayerIDs = new UInt32Collection();
                foreach (uint blockLayerID in layerIDsByOtherLayerIDs.Values)
                {
                    blockLayerIDs.Add(blockLayerID);
                }

                // Shared by every viewport of the block. It collects the IDs of the dimensions and
                // of the side-note texts, and each viewport's fit range later includes all of
                // them.
                UInt32Collection createdMeasureEntityIDs = new UInt32Collection();

                int indexViewport = 0;
                foreach (uint viewportEntityID in chartBlockInfo.BlockViewports)
                {
                    // Written before the entity check, so even a viewport ID that does not resolve
                    // gets the block layers as its recorded layers.
                    creatingShowLayerIDsByViewport[viewportEntityID] = blockLayerIDs;

                    ValleLia.Entities.Drawing.Viewport viewportEntity = this.FindEntity(viewportEntityID) as ValleLia.Entities.Drawing.Viewport;
                    if (viewportEntity == null)
                    {
                        continue;
                    }

                    viewportEntity.Name = numberingKey.NameAndNumber;
                    // The first viewport is named after the key alone; later ones get " (2)", "
                    // (3)" and so on.
                    if (indexViewport >= 1)
                        viewportEntity.Name = numberingKey.NameAndNumber + " (" + (indexViewport + 1) + ")";

                    Viewport viewport = this.Viewports[viewportEntityID];
                    if (viewport != null)
                    {
                        // Dimensions are created before the texts, and both go into the same ID
                        // collection.
                        if (pipeUnitChartCreateOption.IsMeasureSideNote)
                            this.CreateChart_Block_CreateMeasures(viewport, chartCreateBlock, replacedInfo, createdMeasureEntityIDs);

                        this.CreateChart_Block_CreateTexts(viewport, chartCreateBlock, replacedInfo, createdMeasureEntityIDs, pipeUnitChartCreateOption);
                    }

                    indexViewport++;
                }

                // Fitting runs in a second loop, after every viewport of the block has its
                // dimensions and texts, so each fit range covers all of them.
                foreach (uint viewportEntityID in chartBlockInfo.BlockViewports)
                {
                    ValleLia.Entities.Drawing.Viewport viewportEntity = this.FindEntity(viewportEntityID) as ValleLia.Entities.Drawing.Viewport;
                    if (viewportEntity == null)
                    {
                        continue;
                    }

                    DbEntities entities = new DbEntities();
                    foreach (ChartCreateItem chartCreateItem in chartCreateBlock)
                    {
                        foreach (EntityKey entityKey in chartCreateItem.EntityKeySet)
                        {
                            uint resultID = replacedInfo.GetNewID(entityKey.EntityID);
                            if (resultID == 0)
                            {
                                continue;
                            }

                            Entity resultEntity = this.FindEntity(resultID) as Entity;
                            if (resultEntity == null)
                            {
                                continue;
                            }

                            // When insulation display is off, each copied entity whose insulation
                            // shows in this viewport gets that viewport ID through
                            // InsulationDispViewportIDAdd. The same is done for the pen-pattern-4
                            // copies below.
                            if (!pipeUnitChartCreateOption.IsDisplayInsulation)
                            {
                                FacilityEntity facilityEntity = resultEntity as FacilityEntity;
                                if (facilityEntity != null && facilityEntity.IsInsulationDisp(viewportEntityID))
                                    facilityEntity.InsulationDispViewportIDAdd(viewportEntityID);
                            }
                            entities.Add(resultEntity);
                        }
                    }
                    foreach (uint measureID in createdMeasureEntityIDs)
                    {
                        DbEntity measureEntity = this.FindEntity(measureID);
                        if (measureEntity != null)
                        {
                            entities.Add(measureEntity);
                        }
                    }
                    if (!pipeUnitChartCreateOption.IsDisplayInsulation)
                    {
                        foreach (FacilityEntity dashLine in dashLines)
                        {
                            if (dashLine.IsInsulationDisp(viewportEntityID))
                                dashLine.InsulationDispViewportIDAdd(viewportEntityID);
                        }
                    }

                    Viewport previewViewport = this.Viewports[viewportEntityID];
                    System.Drawing.RectangleF fitRange = new System.Drawing.RectangleF();
                    // Fitting is skipped when no range can be computed. Otherwise the viewport is
                    // fitted with a 0.10 margin argument.
                    if (this.GetFitRange(entities, previewViewport, ref fitRange))
                    {
                        viewportEntity.Fit(fitRange, 0.10, true);
                    }
                }
            }
        }

        /// <summary>
        /// Creates dimensions in three passes, in this order: wedge segment dimensions for each
        /// route pipe, then one overall dimension per route pipe, then one per packing between its
        /// route ports. The wedge pass runs first so that every route ID it reports is known before
        /// the overall offsets are chosen. All new dimension IDs are appended to
        /// createdMeasureEntityIDs.
        /// </summary>
        private void CreateChart_Block_CreateMeasures(Viewport viewport, ChartCreateBlock chartCreateBlock, ReplacedInformation totalReplacedInfo, UInt32Collection createdMeasureEntityIDs)
        {
            MeasureStyleSetting measureStyleSetting = new MeasureStyleSetting();
            // Block-specific style and format settings are tried first. If they do not load, the
            // default set selected by the stored index (0 by default) is used.
            if (!measureStyleSetting.Load("Cmd.UnitChart.Measure.Style.", Application.Settings))
            {
                int styleIndex = Application.Settings.GetInt32("Default.MeasureStyleSettings.Index.Measure", 0);
                measureStyleSetting.Load("Default.MeasureStyleSettings." + styleIndex + ".", Application.Settings);
            }
            TextFormatSetting textFormater = new TextFormatSetting();
            if (!textFormater.Load("Cmd.UnitChart.Measure.Format.", Application.Settings))
            {
                int formatIndex = Application.Settings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
                textFormater.Load("Default.TextFormatSettings." + formatIndex + ".", Application.Settings);
            }

            List<uint> wedgeRouteIDs = new List<uint>();

            PipeUnitChartCreateBlock pipeUnitChartCreateBlock = (PipeUnitChartCreateBlock)chartCreateBlock;

            EntityKeySet routeKeys = new EntityKeySet();
            // Route keys are the block keys outside EdgeNextEntityKeySet. The pipes found among
            // them get dimensions; the edge entities get none.
            foreach (EntityKey blockKey in pipeUnitChartCreateBlock.EntityKeySet)
            {
                if (pipeUnitChartCreateBlock.EdgeNextEntityKeySet.Contains(blockKey))
                    continue;

                routeKeys.Add(blockKey);
            }

            foreach (EntityKey entityKey in chartCreateBlock.EntityKeySet)
            {
                uint createID = totalReplacedInfo.GetNewID(entityKey.EntityID);
                if (routeKeys.Contains(entityKey))
                {
                    Pipe createRouteEntity = this.FindEntity(createID) as Pipe;
                    if (createRouteEntity == null)
                        continue;

                    // The returned IDs are route node IDs along the pipe's straight run, not
                    // dimension IDs. They are merged without duplicates.
                    foreach (uint measureID in this.CreateMeasureForWedge(viewport, createRouteEntity, measureStyleSetting, textFormater, createdMeasureEntityIDs))
                    {
                        if (wedgeRouteIDs.Contains(measureID))
                            continue;

                        wedgeRouteIDs.Add(measureID);
                    }
                }
            }

            foreach (EntityKey entityKey in routeKeys)
            {
                uint createID = totalReplacedInfo.GetNewID(entityKey.EntityID);
                Pipe createRouteEntity = this.FindEntity(createID) as Pipe;
                if (createRouteEntity == null)
                    continue;

                // Example: a pipe whose ID was reported by the wedge pass gets its overall
                // dimension at 400; the others use 200.
                double measureTextOffset = MeasureTextOffsetBase;
                if (wedgeRouteIDs.Contains(createID))
                    measureTextOffset = MeasureTextOffsetTwice;

                Line routeMeasureLine = this.CreateChart_GetRouteMeasureLine(createRouteEntity);

                // A null result means the start and end are nearly equal or the line is parallel
                // to the view normal, so no dimension is recorded.
                Measure measureEntity = this.CreateMeasure(viewport, routeMeasureLine.S, routeMeasureLine.E, measureTextOffset, measureStyleSetting, textFormater);
                if (measureEntity != null)
                {
                    createdMeasureEntityIDs.Add(measureEntity.ID);
                }
            }

            foreach (EntityKey entityKey in chartCreateBlock.EntityKeySet)
            {
                if (pipeUnitChartCreateBlock.EdgeNextEntityKeySet.Contains(entityKey))
                {
                    continue;
                }

                uint createID = totalReplacedInfo.GetNewID(entityKey.EntityID);
                FacilityEntity createFEntity = this.FindEntity(createID) as FacilityEntity;
                if (createFEntity == null || !createFEntity.IsPacking())
                {
                    continue;
                }

                double measureTextOffset = MeasureTextOffsetBase;
                if (wedgeRouteIDs.Contains(createID))
                    measureTextOffset = MeasureTextOffsetTwice;

                // A packing without both route ports is skipped, since both port points are needed
                // for the dimension.
                if (createFEntity.get_ChainedItem(FacilityItem.RoutePortNoS) == null || createFEntity.get_ChainedItem(FacilityItem.RoutePortNoE) == null)
                    continue;

                Point pointS = createFEntity.get_ChainedItem(FacilityItem.RoutePortNoS).Point;
                Point pointE = createFEntity.get_ChainedItem(FacilityItem.RoutePortNoE).Point;
                Measure measureEntity = this.CreateMeasure(viewport, pointS, pointE, measureTextOffset, measureStyleSetting, textFormater);
                if (measureEntity != null)
                {
                    createdMeasureEntityIDs.Add(measureEntity.ID);
                }
            }

            return;
        }

        /// <summary>
        /// Loads separate formats for general side notes and for route numbers, each falling back
        /// to the default set chosen by the same "RouteInfomation" index. Then adds a text for
        /// every entity key of every item, appending the created text IDs to the supplied
        /// collection.
        /// </summary>
        private void CreateChart_Block_CreateTexts(Viewport viewport, ChartCreateBlock chartCreateBlock, ReplacedInformation totalReplacedInfo, UInt32Collection createdTextEntityIDs, PipeUnitChartCreateOption pipeUnitChartCreateOption)
        {
            TextFormatSetting textFormater = new TextFormatSetting();
            if (!textFormater.Load("Cmd.UnitChart.Text.", Application.Settings))
            {
                int textIndex = Application.Settings.GetInt32("Default.TextFormatSettings.Index.RouteInfomation", 0);
                textFormater.Load("Default.TextFormatSettings." + textIndex + ".", Application.Settings);
            }
            TextFormatSetting numberFormater = new TextFormatSetting();
            if (!numberFormater.Load("Cmd.UnitChart.Number.", Application.Settings))
            {
                int numberIndex = Application.Settings.GetInt32("Default.TextFormatSettings.Index.RouteInfomation", 0);
                numberFormater.Load("Default.TextFormatSettings." + numberIndex + ".", Application.Settings);
            }

            foreach (ChartCreateItem chartCreateItem in chartCreateBlock)
            {
                foreach (EntityKey entityKey in chartCreateItem.EntityKeySet)
                {
                    this.CreateChart_Block_CreateText(viewport, (PipeUnitChartCreateItem)chartCreateItem, entityKey, textFormater, numberFormater, totalReplacedInfo, createdTextEntityIDs, pipeUnitChartCreateOption);
                }
            }

            return;
        }

        /// <summary>
        /// A route entity gets its item's part number, drawn with the number format. Any other
        /// entity gets its "FormatedSize" parameter, but only when its type's side-note option is
        /// on. The checks run in order (valve, packing, flange, then joint that is not a pipe
        /// bend), and the first match wins. Unmatched entities get no text.
        /// </summary>
        private void CreateChart_Block_CreateText(Viewport viewport, PipeUnitChartCreateItem pipeUnitChartCreateItem, EntityKey entityKey, TextFormatSetting textFormatSetting, TextFormatSetting numberFormatSetting, ReplacedInformation totalReplacedInfo, UInt32Collection createdTextEntityIDs, PipeUnitChartCreateOption pipeUnitChartCreateOption)
        {
            uint createID = totalReplacedInfo.GetNewID(entityKey.EntityID);
            FacilityEntity findEntity = this.FindEntity(createID) as FacilityEntity;
            if (findEntity == null)
            {
                return;
            }

            Text textEntity = null;
            if (findEntity.IsRoute())
            {
                if (pipeUnitChartCreateItem != null)
                {
                    int createNumber = pipeUnitChartCreateItem.PartNumber;
                    textEntity = this.CreateText(viewport, findEntity, createNumber.ToString(), numberFormatSetting);
                }
            }
            else
            {
                string createText = "";
                findEntity.GetParameter("FormatedSize",ref createText);

                if (pipeUnitChartCreateOption.IsValveSideNote && typeof(Valve).IsInstanceOfType(findEntity))
                {
                    textEntity = this.CreateText(viewport, findEntity, createText, textFormatSetting);
                }
                else if (pipeUnitChartCreateOption.IsPackingSideNote && typeof(Packing).IsInstanceOfType(findEntity))
                {
                    textEntity = this.CreateText(viewport, findEntity, createText, textFormatSetting);
                }
                else if (pipeUnitChartCreateOption.IsFlangeSideNote && findEntity.IsFlange())
                {
                    textEntity = this.CreateText(viewport, findEntity, createText, textFormatSetting);
                }
                else if (pipeUnitChartCreateOption.IsJointSideNote && typeof(Joint).IsInstanceOfType(findEntity) && !findEntity.IsPipeBend())
                {
                    textEntity = this.CreateText(viewport, findEntity, createText, textFormatSetting);
                }
            }

            if (textEntity != null)
            {
                createdTextEntityIDs.Add(textEntity.ID);
            }

            return;
        }

        /// <summary>
        /// Starts from the pipe's centre line. The start may then move because of the parent side
        /// and the end because of the first branch. Without a container node it returns a default
        /// Line.
        /// </summary>
        private Line CreateChart_GetRouteMeasureLine(Pipe routeEntity)
        {
            ContainerNode containerNode = routeEntity.GetContainerNode();
            if (containerNode == null)
            {
                return new Line();
            }

            Line measureLine = routeEntity.CenterLines_NoFake;
            if (containerNode.Parent != null && containerNode.Parent.GetMainNode() != null && containerNode.Parent.GetMainNode().ID != 0)
            {
                ContainerNode jointEntity = containerNode.Parent.GetMainNode();
                // For a wedge joint on a route parent, the start is moved along the line's vector
                // by the distance computed from the midpoint of the parent's movement line.
                if (jointEntity.Movement.IsWedge())
                {
                    if (jointEntity.Parent != null && jointEntity.Parent.IsRoute())
                    {
                        Point tagentVecror = -measureLine.Vector;
                        Line tagentLine = jointEntity.Parent.Movement.GetLine();
                        double distance = Point.Valvavan(tagentLine.Middle - measureLine.S, tagentVecror);
                        Point distanceVector = measureLine.Vector * distance;
                        measureLine.S = measureLine.S - distanceVector;
                    }
                }
                else if (!jointEntity.IsRoute())
                {
                    // Walks up from the pipe toward the joint, stopping at the joint or the root.
                    // It also stops at a chip reached from a non-route node. isNotchOrChip records
                    // whether a notch was passed on the way.
                    bool isNotchOrChip = false;
                    ContainerNode offsetNode = containerNode;
                    ContainerNode parent = containerNode.Parent;
                    if (parent.Parent != null)
                    {
                        while (parent.ID != jointEntity.ID && (offsetNode.IsRoute() || !parent.Movement.IsChip()))
                        {
                            if (parent.Movement.IsNotch())
                                isNotchOrChip = true;

                            offsetNode = parent;
                            parent = parent.Parent;
                            if (parent.Parent == null)
                                break;
                        }
                    }

                    // The start is moved only after a notch, or when the joint is spot or proxy.
                    // It goes to the port point on the reached entity that faces the node below
                    // it, and stays put when that port number is 0.
                    if (isNotchOrChip || jointEntity.Movement.IsSpot() || jointEntity.Movement.IsProxy())
                    {
                        FacilityEntity offsetEntity = this.FindEntity(parent.ID) as FacilityEntity;
                        if (offsetEntity != null)
                        {
                            int portNo = parent.GetPortNo(offsetNode);
                            if (portNo != 0)
                            {
                                measureLine.S = offsetEntity.get_ChainedItem((short)portNo).Point;
                            }
                        }
                    }
                }
            }

            // Mirrors the parent-side logic for the end, walking through first branches instead of
            // parents.
            if (containerNode.BranchNodeCount >= 1 && containerNode.get_Branch(0) != null && containerNode.get_Branch(0).GetMainNode() != null && containerNode.get_Branch(0).GetMainNode().ID != 0)
            {
                ContainerNode jointEntity = containerNode.get_Branch(0).GetMainNode();
                if (!jointEntity.IsRoute())
                {
                    bool isNotchOrChip = false;
                    ContainerNode offsetNode = containerNode;
                    ContainerNode parent = containerNode.get_Branch(0);
                    // Nodes already visited stop the walk, so a branch chain that loops back ends
                    // the loop instead of running forever.
                    List<ContainerNode> checkOkNodes = new List<ContainerNode>();
                    checkOkNodes.Add(containerNode);
                    if (parent.BranchNodeCount >= 1)
                    {
                        while (parent.get_Branch(0) != null && parent.ID != jointEntity.ID && (offsetNode.IsRoute() || !parent.Movement.IsChip()))
                        {
                            if (checkOkNodes.Contains(parent))
                                break;
                            checkOkNodes.Add(parent);

                            if (parent.Movement.IsNotch())
                                isNotchOrChip = true;

                            offsetNode = parent;
                            parent = parent.get_Branch(0);
                            if (parent.BranchNodeCount < 1)
                                break;
                        }
                    }

                    if (isNotchOrChip || jointEntity.Movement.IsSpot() || jointEntity.Movement.IsProxy())
                    {
                        FacilityEntity offsetEntity = this.FindEntity(parent.ID) as FacilityEntity;
                        if (offsetEntity != null)
                        {
                            int portNo = parent.GetPortNo(offsetNode);
                            if (portNo != 0)
                            {
                                measureLine.E = offsetEntity.get_ChainedItem((short)portNo).Point;
                            }
                        }
                    }
                }
            }

            return measureLine;
        }

        /// <summary>
        /// Orders the distance–joint pairs by ascending distance. Equal distances compare as equal,
        /// and List.Sort does not keep the original order for them.
        /// </summary>
        private class JointListComparer : IComparer<Tuple<double, Joint>>
        {
            public int Compare(Tuple<double, Joint> x, Tuple<double, Joint> y)
            {
                double xDistance = x.Item1;

                return xDistance.CompareTo(y.Item1);
            }
        }
        /// <summary>
        /// Looks up the layer named "文字" and otherwise falls back to GetLayerID with the same name.
        /// It is used both for new side notes and when the viewport masks are rebuilt.
        /// </summary>
        private uint GetTextLayerID()
        {
            Layer textLayer = this.Layers.FindLayer("文字");
            if (textLayer == null)
            {
                return this.GetLayerID("文字");
            }

            return textLayer.ID;
        }

        private uint GetMeasureLayerID()
        {
            Layer measureLayer = this.Layers.FindLayer("寸法線");
            if (measureLayer == null)
            {
                return this.GetLayerID("寸法線");
            }

            return measureLayer.ID;
        }

        /// <summary>
        /// Creates one side-note text at the entity's base point in the viewport's current mode.
        /// Font and spacing come from the given format, and the arrow values come from the
        /// parameters with defaults 10, 3, 2 and 1.5. Route numbers get a circle decoration and
        /// other notes a box. The transparency settings decide whether the text has a background.
        /// </summary>
        private Text CreateText(Viewport viewport, FacilityEntity fent, string textValue, TextFormatSetting setting)
        {
            Text textEntity = (Text)this.CreateEntity(typeof(Text));

            textEntity.SetCommonMode(null,viewport, ModelMode.Current);

            textEntity.AutoResizeOfOffset = true;

            {
                double standardScale;
                string key = "StaticSettings.Drawing.TextStandardScale";
                standardScale = ValleLia.Application.Settings.GetDouble(key, -1.0);
                // The stored standard scale is used only for model-space texts and only when it is
                // positive. The -1 default, or a paper-space text, stores 0.
                if (textEntity.IsModel && standardScale > 0.0)
                {
                    textEntity.StandardScale = standardScale;
                }
                else
                {
                    textEntity.StandardScale = 0.0;
                }
            }

            textEntity.FontName = setting.FamilyName;
            textEntity.Bold = setting.Bold;
            textEntity.Italic = setting.Italic;
            textEntity.Size = setting.TextSize;
            textEntity.FontRatio = setting.Magnification;
            textEntity.CharVacancy = setting.Space;
            textEntity.LineVacancy = setting.LineSpace;
            textEntity.HorizontalMargin = setting.LeftRightMargin;
            textEntity.VerticalMargin = setting.TopBottomMargin;
            textEntity.HaveLine = true;

            string key2;
            key2 = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.StartEdgeMark";
            textEntity.ArrowType = (EdgeMark.Type)(short)ValleLia.Application.Parameters.GetInt32(key2, 10);

            key2 = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkLength";
            textEntity.ArrowL = (float)ValleLia.Application.Parameters.GetDouble(key2, 3);

            key2 = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkWidth";
            textEntity.ArrowW = (float)ValleLia.Application.Parameters.GetDouble(key2, 2);

            key2 = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkDiameter";
            textEntity.ArrowD = (float)ValleLia.Application.Parameters.GetDouble(key2, 1.5);

            textEntity.TextType = ValleLia.Primitives.Text.DrawingType.Normal;
            textEntity.LayerID = this.GetTextLayerID();
            if (!fent.IsRoute())
            {
                string key;
                byte status;

                key = "StaticSettings.Drawing.TextTransparence";
                if (!Application.Settings.GetBoolean(key, false))
                    status = 1;
                else
                    status = 0;

                // The background is on when the transparency setting is false or missing.
                textEntity.Background = status != 0;
                textEntity.Decoration = ValleLia.Primitives.Text.DecorationType.Box;
                textEntity.StringFormat = textValue;
            }
            else
            {
                string key;
                byte status;

                key = "StaticSettings.Drawing.NumberTransparence";
                if (!Application.Settings.GetBoolean(key, false))
                    status = 1;
                else
                    status = 0;

                textEntity.Background = status != 0;
                textEntity.Decoration = ValleLia.Primitives.Text.DecorationType.Circle;
                textEntity.StringFormat = textValue;
            }

            Point normalVector = Point.ZVector;
            textEntity.Normal = normalVector;

            Point xVectorElbow = Point.XVector;
            textEntity.Vector = xVectorElbow;

            textEntity.Placement = ValleLia.Drawing.Text.Alignment.Center;
            textEntity.BaseAlignment = ValleLia.Drawing.Text.Alignment.LeftBottom;

            if (viewport != null)
            {
                // The offset x is 10 divided by tan 30°, about 17.32, and y is ±10. That places
                // the text 30° above the X axis for route numbers and 30° below it for other
                // notes.
                double tanOffsetVectorAngle = global::System.Math.Tan(Angle.ToRadian(30.0));

                Point viewportXVector = textEntity.Vector;
                double y;
                if (fent.IsRoute())
                {
                    y = 10.0;
                }
                else
                {
                    y = -10.0;
                }
                Point offsetVector = new Point(10.0 / tanOffsetVectorAngle, y, 0.0);

                // The alignment angle is the offset angle minus the text vector's angle, wrapped
                // into the 0–360 range, so that the base alignment follows the offset direction.
                double textAlignmentAngle = Angle.Revise360(offsetVector.AngleXY() - viewportXVector.AngleXY());
                textEntity.SetBaseAlignment(textAlignmentAngle);
                textEntity.RealOffset = offsetVector;
            }

            Point createPoint = fent.BasePoint;
            textEntity.BasePoint = createPoint;

            return textEntity;
        }

        /// <summary>
        /// Dimensions a route pipe between its wedge joints. Each joint, taken in the order of the
        /// distance computed along the line, is put in the side or the middle group by the
        /// direction of its own port line. Each group becomes a chain of linked dimensions on its
        /// own side of the pipe. Returns the straight-run route node IDs only when the group that
        /// faces the readable direction has points; otherwise it returns an empty list.
        /// </summary>
        private List<uint> CreateMeasureForWedge(Viewport viewport, Pipe pipe, MeasureStyleSetting style, TextFormatSetting textFormat, UInt32Collection createdMeasureEntityIDs)
        {
            Line measureLine = this.CreateChart_GetRouteMeasureLine(pipe);
            Point lineS = measureLine.S;
            Point lineE = measureLine.E;
            if (lineS.IsNear(lineE))
            {
                return new List<uint>();
            }

            Point lineUnitVector = (lineE - lineS).UnitVector();
            //ビューポート平面に垂直方向しか扱わないので法線ベクトルのZ成分はないとみる
            bool isReverse = lineUnitVector.Y < 0.0;
            // The line direction is flipped so its Y component is never negative. isReverse keeps
            // the original direction so the chains can still run from the pipe's start to its end.
            if (isReverse)
            {
                lineUnitVector = -lineUnitVector;
            }
            Point normalVector = viewport.Normal;
            // A line parallel to the view normal is seen end-on and cannot be dimensioned in this
            // viewport.
            if (lineUnitVector.IsParallel(normalVector))
            {
                return new List<uint>();
            }

            if (pipe.ChainedItems[ValleLia.Entities.Facility.FacilityItem.RoutePortNoS] == null
                || pipe.ChainedItems[ValleLia.Entities.Facility.FacilityItem.RoutePortNoE] == null)
            {
                return new List<uint>();
            }

            DbEntities jointEntities = pipe.GetWedges();
            if (jointEntities == null || jointEntities.Count == 0)
            {
                return new List<uint>();
            }

            List<Tuple<double, Joint>> distanceJointTuples = new List<Tuple<double, Joint>>();
            foreach (DbEntity dbEntity in jointEntities)
            {
                Joint jointEntity = dbEntity as Joint;
                if (jointEntity == null
                    || jointEntity.ChainedItems[ValleLia.Entities.Facility.FacilityItem.RoutePortNoS] == null
                    || jointEntity.ChainedItems[ValleLia.Entities.Facility.FacilityItem.RoutePortNoE] == null)
                {
                    continue;
                }
                double distance = Point.Valvavan(jointEntity.BasePoint, lineUnitVector);
                Tuple<double, Joint> jointTuple = new Tuple<double, Joint>(distance, jointEntity);
                distanceJointTuples.Add(jointTuple);
            }
            // Sorting by the computed distance orders the joints along the line before they are
            // split into groups.
            distanceJointTuples.Sort(new JointListComparer());

            Matrix toPlaneMatrix = Matrix.ToPlane(normalVector, lineUnitVector);
            List<Point> sidePoints = new List<Point>();
            List<Point> middlePoints = new List<Point>();
            foreach (Tuple<double, Joint> distanceJointTuple in distanceJointTuples)
            {
                Joint jointEntity = distanceJointTuple.Item2;
                Point jointUnitVector2D = (jointEntity.get_ChainedItem(FacilityItem.RoutePortNoE).Point - jointEntity.get_ChainedItem(FacilityItem.RoutePortNoS).Point).UnitVector();
                jointUnitVector2D *= toPlaneMatrix;
                Point toMiddleVector = lineUnitVector * toPlaneMatrix;
                Point toSideVector = normalVector * toPlaneMatrix;
                Point jointBase2D = jointEntity.BasePoint;
                Point middlePoint = measureLine.Project(jointBase2D);
                // A joint whose direction in the plane is parallel to the side vector goes to the
                // side chain. So does a joint on the left of the line direction; all other joints
                // go to the middle chain. Each joint adds the projection of its base point onto
                // the dimension line.
                if (jointUnitVector2D.IsParallel(toSideVector))
                {
                    sidePoints.Add(middlePoint);
                }
                else if (!toMiddleVector.IsLeftVectorXY(jointUnitVector2D))
                {
                    middlePoints.Add(middlePoint);
                }
                else
                {
                    sidePoints.Add(middlePoint);
                }
            }

            // The line ends are added to the front and back of each non-empty chain. Example: side
            // points p1 and p2 become S, p1, p2, E and yield three dimensions.
            if (sidePoints.Count > 0)
            {
                if (isReverse)
                {
                    sidePoints.Insert(0, lineE);
                    sidePoints.Add(lineS);
                }
                else
                {
                    sidePoints.Insert(0, lineS);
                    sidePoints.Add(lineE);
                }
            }

            if (middlePoints.Count > 0)
            {
                if (isReverse)
                {
                    middlePoints.Insert(0, lineE);
                    middlePoints.Add(lineS);
                }
                else
                {
                    middlePoints.Insert(0, lineS);
                    middlePoints.Add(lineE);
                }
            }

            // Side dimensions are offset along this vector and middle dimensions along its
            // opposite, so the two chains sit on opposite sides of the pipe.
            Point offsetUnitvector = Point.Cross(normalVector, lineUnitVector);

            List<Measure> sideMeasures = new List<Measure>();
            for (int index = 1; index < sidePoints.Count; index++)
            {
                Point sidePoint1 = sidePoints[index];
                Point sidePoint0 = sidePoints[index - 1];
                Measure createSideMeasure = this.CreateMeasure(viewport, sidePoint0, sidePoint1, offsetUnitvector, MeasureTextOffsetBase, style, textFormat);
                if (createSideMeasure != null)
                {
                    sideMeasures.Add(createSideMeasure);
                    createdMeasureEntityIDs.Add(createSideMeasure.ID);
                }
            }
            if (sideMeasures.Count > 1)
            {
                // Each pair of neighbouring dimensions is linked in both directions, pairing
                // "MeasurePoint0" with "MeasurePoint1".
                for (int index = 1; index < sideMeasures.Count; index++)
                {
                    Measure sideMeasure1 = sideMeasures[index - 1];
                    Measure sideMeasure0 = sideMeasures[index];
                    string pointName1;
                    string pointName0;

                    pointName1 = "MeasurePoint0";
                    sideMeasure1.AddLink_NeighborMeasure1(sideMeasure0, pointName1);

                    pointName0 = "MeasurePoint1";
                    sideMeasure0.AddLink_NeighborMeasure0(sideMeasure1, pointName0);
                }
            }

            List<Measure> middleMeasures = new List<Measure>();
            for (int index = 1; index < middlePoints.Count; index++)
            {
                Point middlePoint1 = middlePoints[index];
                Point middlePoint0 = middlePoints[index - 1];
                Point middlePoint1Offset = -offsetUnitvector;
                Measure createMiddleMeasure = this.CreateMeasure(viewport, middlePoint0, middlePoint1, middlePoint1Offset, MeasureTextOffsetBase, style, textFormat);
                if (createMiddleMeasure != null)
                {
                    middleMeasures.Add(createMiddleMeasure);
                    createdMeasureEntityIDs.Add(createMiddleMeasure.ID);
                }
            }
            if (middleMeasures.Count > 1)
            {
                for (int index = 1; index < middleMeasures.Count; index++)
                {
                    Measure middleMeasure1 = middleMeasures[index - 1];
                    Measure middleMeasure0 = middleMeasures[index];

                    string pointName1;
                    string pointName0;

                    pointName1 = "MeasurePoint0";
                    middleMeasure1.AddLink_NeighborMeasure1(middleMeasure0, pointName1);

                    pointName0 = "MeasurePoint1";
                    middleMeasure0.AddLink_NeighborMeasure0(middleMeasure1, pointName0);
                }
            }

            Matrix matrix = viewport.TransformMatrix;

            Point normalVector2D = offsetUnitvector * matrix;

            double x = normalVector2D.X;
            double y = normalVector2D.Y;

            double tanMaxAngle = global::System.Math.Tan(Angle.ToRadian(75.0));
            // This is the same 2D test CreateMeasure uses to flip its offset. When it holds, the
            // middle chain sits on the kept side, and without middle points the pipe is not
            // reported. Otherwise the side chain is required.
            if ((x >= 0.0 && y <= 0.0)
                || (x > 0.0 && y > 0.0 && global::System.Math.Abs(x) > global::System.Math.Abs(y) * tanMaxAngle)
                || (x < 0.0 && y < 0.0 && global::System.Math.Abs(x) < global::System.Math.Abs(y) * tanMaxAngle))
            {
                // The segment dimensions are already created at this point. These returns only
                // decide whether the caller gives the pipe's overall dimension the larger offset.
                if (middlePoints.Count == 0)
                    return new List<uint>();
            }
            else
            {
                if (sidePoints.Count == 0)
                    return new List<uint>();
            }

            List<uint> createMeasureRouteIDs = new List<uint>();
            ContainerNode containerNode = pipe.GetContainerNode();
            if (containerNode != null)
            {
                // Node IDs are collected without duplicates. The caller compares them with pipe
                // IDs to choose the larger offset.
                foreach (ContainerNode containerNode2 in containerNode.GetNodes_StraightNodeWithBranchingNode())
                {
                    if (createMeasureRouteIDs.Contains(containerNode2.ID))
                        continue;

                    createMeasureRouteIDs.Add(containerNode2.ID);
                }
            }
            return createMeasureRouteIDs;
        }

        /// <summary>
        /// Picks the offset side for a dimension, then delegates to the overload that takes an
        /// explicit direction. Returns null for near-equal points or a line parallel to the view
        /// normal.
        /// </summary>
        private Measure CreateMeasure(Viewport viewport, Point pointS, Point pointE, double textOffset, MeasureStyleSetting style, TextFormatSetting textFormat)
        {
            if (pointS.IsNear(pointE))
            {
                return null;
            }

            //ビューポート平面に垂直方向しか扱わないので法線ベクトルのZ成分はないとみる
            Point unitVector = (pointE - pointS).UnitVector();
            Point normalVector = viewport.Normal;
            if (unitVector.IsParallel(normalVector))
            {
                return null;
            }

            Point offsetUnitvector = Point.Cross(unitVector, normalVector);

            Matrix matrix = viewport.TransformMatrix;

            Point normalVector2D = offsetUnitvector * matrix;

            double x = normalVector2D.X;
            double y = normalVector2D.Y;

            double tanMaxAngle = global::System.Math.Tan(Angle.ToRadian(75.0));
            // The offset is flipped when its 2D direction is in the fourth quadrant, including the
            // axes. It is also flipped in the first quadrant within 15° of +X, and in the third
            // quadrant more than 15° from −X. Example: (1, −1) flips, (1, 0.1) flips since 1 > 0.1
            // × tan 75° ≈ 0.37, and (0.1, 1) stays.
            if (x >= 0.0 && y <= 0.0)
            {
                offsetUnitvector *= -1.0;
            }
            else if (x > 0.0 && y > 0.0 )
            {
                double besideSize = global::System.Math.Abs(y) * tanMaxAngle;
                if (global::System.Math.Abs(x) > besideSize)
                {
                    offsetUnitvector *= -1.0;
                }
            }
            else if (x < 0.0 && y < 0.0 )
            {
                double besideSize = global::System.Math.Abs(y) * tanMaxAngle;
                if (global::System.Math.Abs(x) < besideSize)
                {
                    offsetUnitvector *= -1.0;
                }
            }

            return this.CreateMeasure(viewport, pointS, pointE, offsetUnitvector, textOffset, style, textFormat);
        }

        /// <summary>
        /// Builds the dimension entity. Its vector runs from S to E, and its normal is
        /// perpendicular to the line within the plane that contains the view normal. The centre is
        /// the midpoint moved by yvector times textOffset. Style, arrow and font values come from
        /// the given settings, and the entity goes on the measure layer with the pen values set to
        /// 0.
        /// </summary>
        private Measure CreateMeasure(Viewport viewport, Point pointS, Point pointE, Point yvector, double textOffset, MeasureStyleSetting style, TextFormatSetting textFormat)
        {
            if (pointS.IsNear(pointE))
            {
                return null;
            }

            //ビューポート平面に垂直方向しか扱わないので法線ベクトルのZ成分はないとみる
            Point unitVector = (pointE - pointS).UnitVector();
            Point normalVector = viewport.Normal;
            if (unitVector.IsParallel(normalVector))
            {
                return null;
            }

            Point offsetVector = Point.Cross(unitVector, normalVector);
            // Crossing the line direction with the side vector gives a direction perpendicular to
            // both. Normalised, it becomes the dimension's normal.
            Point yVector = Point.Cross(unitVector, offsetVector);
            normalVector = yVector.UnitVector();

            Measure measure = this.CreateEntity(typeof(Measure)) as Measure;
            {
                Point xVector = pointE - pointS;
                Point xUnitVector = xVector.UnitVector();
                measure.Vector = xUnitVector;
                measure.Normal = normalVector;
            }

            Point offset = yvector * textOffset;
            // Example: S (0, 0, 0), E (1000, 0, 0), yvector (0, 1, 0) and an offset of 200 give
            // the centre (500, 200, 0).
            Point centerOffset = (pointS + pointE) / 2.0 + offset;

            measure.Center = centerOffset;
            measure.DragPoint0 = pointS;
            measure.DragPoint1 = pointE;

            measure.SetCommonMode(null,viewport, ModelMode.Current);

            {
                double standardScale;
                string key = "StaticSettings.Drawing.MeasureStandardScale";
                standardScale = ValleLia.Application.Settings.GetDouble(key, -1.0);
                if (measure.IsModel && standardScale > 0.0)
                {
                    measure.StandardScale = standardScale;
                }
                else
                {
                    measure.StandardScale = 0.0;
                }
            }

            measure.FontSize = textFormat.TextSize;
            measure.FontRatio = textFormat.Magnification;
            measure.FontName = textFormat.FamilyName;
            measure.Bold = textFormat.Bold;
            measure.Italic = textFormat.Italic;
            measure.VerticalMargin = textFormat.TopBottomMargin;
            measure.CharVacancy = textFormat.Space;

            measure.ArrowTypeS = StringConvert.ToEnum<EdgeMark.Type>(style.ArrowType1);
            measure.ArrowTypeE= StringConvert.ToEnum<EdgeMark.Type>(style.ArrowType2);
            measure.ArrowL = (float)style.ArrowLength;
            measure.ArrowW= (float)style.ArrowWidth;
            measure.ArrowD = (float)style.ArrowDiameter;

            measure.DigitNumber = style.DigitNumber;

            byte commaOff;
            // The comma is turned off when the style does not show commas.
            commaOff = (byte)(!style.ShowComma ? 1 : 0);
            measure.TextCommaOff = commaOff != 0;

            {
                string key;
                key = "StaticSettings.Drawing.MeasureBillboard";
                // Billboard display defaults to true when the setting is missing.
                measure.Billboard = ValleLia.Application.Settings.GetBoolean(key, true);
            }

            {
                string key;
                byte status;
                key = "StaticSettings.Drawing.MeasureTransparence";
                if (!Application.Settings.GetBoolean(key, false))
                    status = 1;
                else
                    status = 0;

                measure.Background = status != 0;
            }

            measure.LayerID = this.GetMeasureLayerID();

            measure.PenColor = 0;
            measure.PenWidth = 0;
            measure.PenPattern = 0;

            measure.Offset = style.Offset;
            measure.Gap = style.Gap;

            return measure;
        }

        /// <summary>
        /// For texts, route information texts and dimensions, runs only when the matching setting
        /// reads -1, its default when missing. It then sets each entity's standard scale to the
        /// reciprocal of its surface's transform scale, or to 1 when there is no surface or the
        /// scale is 0. Example: a transform scale of 0.01 gives 100.
        /// </summary>
        private void UpdateStandardScaleEntities()
        {
            string key;

            //現在の尺度で文字の大きさをリセット
            key = "StaticSettings.Drawing.TextStandardScale";
            if (ValleLia.Application.Settings.GetDouble(key, -1.0) == -1.0)
            {
                foreach (Text text in this.FindEntities(typeof(Text)).Values)
                {
                    if (text.OwnerDrawingSurface != null && text.OwnerDrawingSurface.TransformScale != 0.0)
                    {
                        text.StandardScale = 1.0 / text.OwnerDrawingSurface.TransformScale;
                    }
                    else
                    {
                        text.StandardScale = 1.0;
                    }
                }
            }

            //現在の尺度で数字の大きさをリセット
            key = "StaticSettings.Drawing.NumberStandardScale";
            if (ValleLia.Application.Settings.GetDouble(key, -1.0) == -1.0)
            {
                foreach (RouteInfomationText text in this.FindEntities(typeof(RouteInfomationText)).Values)
                {
                    if (text.OwnerDrawingSurface != null && text.OwnerDrawingSurface.TransformScale != 0.0)
                    {
                        text.StandardScale = 1.0 / text.OwnerDrawingSurface.TransformScale;
                    }
                    else
                    {
                        text.StandardScale = 1.0;
                    }
                }
            }

            //現在の尺度で寸法線の大きさをリセット
            key = "StaticSettings.Drawing.MeasureStandardScale";
            if (ValleLia.Application.Settings.GetDouble(key, -1.0) == -1.0)
            {
                foreach (Measure measure in this.FindEntities(typeof(Measure)).Values)
                {
                    if (measure.OwnerDrawingSurface != null && measure.OwnerDrawingSurface.TransformScale != 0.0)
                    {
                        measure.StandardScale = 1.0 / measure.OwnerDrawingSurface.TransformScale;
                    }
                    else
                    {
                        measure.StandardScale = 1.0;
                    }
                }
            }

            return;
        }
    }
}
