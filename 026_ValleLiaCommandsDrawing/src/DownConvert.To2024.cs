/*
 * Prepares the current drawing to be saved in an older format. Each method either asks entities to
 * down-convert themselves, or replaces entities with plain drawing shapes and deletes the
 * originals. Charts and route information texts are replaced through ConvertToChartEntity plus
 * Grouping, or through ConvertRouteInfomationTextToGeneral. In each such method, entities are
 * collected during the scan and removed together with one DeleteEntities call after their
 * replacements have been added. The methods read and write shared command state: the drawing's
 * entities, CurrentViewport, ElectricBoardTypeSetting, ExternalReferenceSetting and
 * FrameExternalReferenceSetting.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using ExternalPropertySettings = ValleLia.Entities.Drawing.ExternalPropertySettings;
using Image = ValleLia.Entities.General.Image;
using Text = ValleLia.Entities.General.Text;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ダウンコンバートの実装
	/// </summary>
	public partial class DownConvert : ValleLia.Commands.Command
	{
        #region 2024対応ダウンコンバート系
        /// <summary>
        /// システム目的属性を2024形式に変換する。
        /// 変換対象となる要素は、以下の通りです。
        /// - Text（プレーンテキスト）
        /// - RouteInfomationText（系統情報テキスト）
        /// - Chart（グラフ）
        /// </summary>
        private void ConvertSystemPurposePropertyTo2024()
        {
            // The same one-name array goes to both the text-link conversion and the chart
            // data-link deletion, so plain texts and charts drop exactly the same property.
            string[] linkPropertieNameArray = new string[] { "Purpose.SystemPurpose" };
            //システム目的属性が存在する系統情報テキスト要素
            DbEntities systemPurposeExistsRouteInfomationTextEntities = new DbEntities();
            //システム目的属性を削除したグラフ
            List<Chart> deleteSystemPurpose_chartList = new List<Chart>();

            //図面内の全要素検索
            foreach (CommonEntity entity in get_Entities(typeof(CommonEntity)))
            {
                // The type checks run in order Text, RouteInfomationText, Chart, and an entity
                // that matches one branch is not tested against the later ones.
                if (typeof(Text).IsInstanceOfType(entity))
                {
                    //プレーンテキスト
                    ((Text)entity).ConvertTextLinkToPlaneText(linkPropertieNameArray);
                }
                else if (typeof(RouteInfomationText).IsInstanceOfType(entity))
                {
                    //系統情報テキスト
                    RouteInfomationText routeInfomationText = (RouteInfomationText)entity;

                    // Route texts are only recorded here. Their conversion happens in the second
                    // loop, after the scan of the drawing has finished.
                    if (routeInfomationText.ContainsSystemPurposeProperty2025())
                    {
                        // Despite its name, this collection also receives charts from the branch
                        // below, so the second loop checks each item for both types.
                        systemPurposeExistsRouteInfomationTextEntities.Add(routeInfomationText);
                    }
                }
                else if (typeof(Chart).IsInstanceOfType(entity))
                {
                    //グラフ
                    Chart chart = (Chart)entity;

                    // Only data-link charts are examined; any other chart is left unchanged.
                    if (chart.IsDataLinkChart())
                    {
                        //データリンク設定から属性を削除する。
                        int settingCheck = chart.DeletePropertiesFromDataLinkSetting(linkPropertieNameArray);
                        // The sign of the result picks the path. A positive result means the chart
                        // is rebuilt. A negative result means the chart is turned into plain
                        // shapes and deleted. Zero leaves the chart as it is.
                        if (settingCheck > 0)
                        {
                            //有効条件に該当した属性を削除したグラフを保持
                            deleteSystemPurpose_chartList.Add(chart);
                        }
                        else if (settingCheck < 0)
                        {
                            //有効な条件に達していないグラフの場合

                            //系統目的の属性があるので、削除対象に追加する
                            systemPurposeExistsRouteInfomationTextEntities.Add(chart);
                        }
                    }
                }

            }

            //属性を削除したグラフを再構築する
            if (deleteSystemPurpose_chartList.Count > 0)
            {
                // Charts that lost the property but are still kept are rebuilt in one call, before
                // any deletion happens.
                RebuildDataLinkCharts(deleteSystemPurpose_chartList, true);
            }

            //削除対象のエンティティ
            DbEntities deleteEntities = new DbEntities();

            //系統情報テキストのプロパティの移行
            foreach (DbEntity entity in systemPurposeExistsRouteInfomationTextEntities)
            {
                //系統情報テキスト
                RouteInfomationText routeInfomationText = entity as RouteInfomationText;
                // Each item is either a route text or a chart, and the two `as` casts let this
                // single loop handle both kinds.
                if (routeInfomationText != null)
                {
                    //変換で生成されたエンティティ
                    DbEntities convertEntities = new DbEntities();

                    //旧形式に変換
                    ConvertRouteInfomationTextToGeneral(routeInfomationText.OwnerDrawingSurface ?? CurrentViewport, routeInfomationText, convertEntities);

                    // A route text is deleted only if its conversion produced at least one entity.
                    // Otherwise the original stays in the drawing.
                    if (convertEntities.Count > 0)
                    {
                        //削除候補に追加
                        deleteEntities.Add(routeInfomationText);
                    }
                }

                //グラフ
                Chart chart = entity as Chart;
                if (chart != null)
                {
                    // Unlike route texts, a chart is always added to the delete list, whatever
                    // ConvertToChartEntity yields.
                    List<DbEntities> elementsCollect = new List<DbEntities>();
                    // ConvertToChartEntity fills the list with groups of entities. Each non-null
                    // group is added to the drawing through Grouping.
                    chart.ConvertToChartEntity(elementsCollect);
                    foreach (DbEntities element in elementsCollect)
                    {
                        // A null group adds nothing to the drawing.
                        if (element == null)
                        {
                            //削除対象
                        }
                        else
                        {
                            //図面への追加
                            Grouping(element);
                        }
                    }

                    //削除候補に追加
                    deleteEntities.Add(chart);
                }

            }
            // Route texts and charts are removed together in one call, after all their replacement
            // shapes have been grouped into the drawing.
            DeleteEntities(deleteEntities);
        }

        /// <summary>
        /// 'Purpose2024'マークを、Purpose2025から2024に戻す変換
        /// 'Purpose2024'マークで、Purpose2025に移行済みのものを2024形式に戻す。 
        /// </summary>
        private void ConvertPurposeKeepPurposeMarkTo2024()
        {
            // Each Purpose entity reverts its own Purpose2024-mark data from the 2025 form.
            foreach (Purpose entity in get_Entities(typeof(Purpose)))
            {
                entity.EntityDownConvertKeepPurposeMark2025To2024();
            }

            // Keeps this command object reachable until this point; it changes no drawing data.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// IDリンクエンティティの新しいプロパティを2024形式に変換する。
        /// </summary>
        private void ConvertNewPropertyIDLinkEntityTo2024()
        {
            //変更対象となるプロパティ
            string[] validPropertyNames = new string[]
            {
                "Chained.ChainedItemCount",
                "ElWire.ArticleMarkBackground",
                "ElWire.ArticleMarkSubscriptBackground",
                "SingleMark.DesignSymbolRotateAngle",
                "Fabricate.SystematicNumberingTypeName",
                "Route.DistanceUnderBeam",
                "Route.SearchFloorName"
            };

            //データリンク設定のプロパティを取得する
            ValueList valueList = ValleLia.Application.ValueLists["DataLinkPropertySetting"];

            //データリンク設定に非表示用に登録されているプロパティ名を取得する
            List<string> ignoreLinkPropertieNameList = new List<string>();
            // This name is added to the ignore list before any value-list entries. It is also one
            // of the names in validPropertyNames.
            ignoreLinkPropertieNameList.Add("Chained.ChainedItemCount");
            // Every entry of the DataLinkPropertySetting value list is scanned. Per the comment
            // above, the names registered for hidden items are those starting with
            // "NonPropertyItem".
            for (int i = 0; i < valueList.Count; ++i)
            {
                // Uses the single-argument string StartsWith, which compares case-sensitively.
                if (valueList[i].Name.StartsWith("NonPropertyItem"))
                {
                    ignoreLinkPropertieNameList.Add(valueList[i].Name);
                }
            }
            // The ignore list is turned into an array to match the string-array parameter of the
            // conversion call.
            string[] ignoreLinkPropertieNames = ignoreLinkPropertieNameList.ToArray();

            // The shared conversion routine receives both the target names and the names to
            // ignore.
            ConvertNewPropertyIDLinkEntity(validPropertyNames, ignoreLinkPropertieNames);
        }
        /// <summary>
        /// BLCJの各項目(PartsStemValue., PartsStemItem.)をデータリンクグラフから削除する
        /// </summary>
        private void ConvertBLCJPropertyDataLinkChartTo2024()
        {
            //変更対象となるプロパティ
            string[] valiPropertyNameHeaderArray = new string[]
            {
                "PartsStemValue.",
                "PartsStemItem."
            };

            //データリンクグラフのチェック条件に不備があるデータリンクグラフ
            DbEntities deleteElements = new DbEntities();

            //データリンクプロパティに不備があるデータリンクグラフの属性を削除する
            List<Chart> deletePropertyList = new List<Chart>();
            // Follows the same split as the system-purpose conversion: rebuild on a positive
            // result, or turn into shapes and delete on a negative one. Here properties are
            // matched through the header array rather than through a name list.
            foreach (Chart chart in get_Entities(typeof(Chart)))
            {
                //データリンクグラフの条件から削除した属性の有無チェック
                if (chart.IsDataLinkChart())
                {
                    // An empty name list is passed first, so only the header array selects which
                    // properties are removed.
                    int settingCheck = chart.DeletePropertiesFromDataLinkSetting(new List<string>(), valiPropertyNameHeaderArray);
                    // A positive result means the chart keeps valid conditions and only needs
                    // rebuilding.
                    if (settingCheck > 0)
                    {
                        //有効条件に該当した属性を削除したグラフを保持
                        deletePropertyList.Add(chart);
                    }
                    else if (settingCheck < 0)
                    {
                        //有効な条件に達していないグラフの場合
                        deleteElements.Add(chart);
                    }
                }
            }

            //データリンクグラフ
            if (deletePropertyList.Count > 0)
            {
                // Rebuilt charts stay in the drawing; only the charts in deleteElements are
                // removed below.
                RebuildDataLinkCharts(deletePropertyList, true);
            }

            //図面上から削除するグラフエンティティを保持する
            List<DbEntities> removeMarkEntitesList = new List<DbEntities>();

            //データリンクプロパティに不備があるデータリンクグラフ
            foreach (Chart chart in deleteElements.OfType<Chart>())
            {
                // The list is reused for every chart, so it is cleared first. Otherwise groups
                // from the previous chart would be added to the drawing again.
                removeMarkEntitesList.Clear();
                // The chart's content is copied into plain entity groups before the chart itself
                // is deleted.
                chart.ConvertToChartEntity(removeMarkEntitesList);
                foreach (DbEntities element in removeMarkEntitesList)
                {
                    // Null groups are skipped; only non-null groups are added to the drawing.
                    if (element == null)
                    {
                        //削除対象
                    }
                    else
                    {
                        //図面への追加
                        Grouping(element);
                    }
                }
            }


            // Removes only the charts whose conditions became invalid, after their shapes were
            // added.
            DeleteEntities(deleteElements);

        }

        /// <summary>
        /// 「分電盤注番別」文字列を含む場合で且つデータリンクチャートを図形化する。
        /// </summary>
        private void ConvertDataLinkChartByElBoardOrderTo2024()
        {
            //図形化の対象
            DbEntities deleteElements = new DbEntities();

            // A chart is selected only if it is both a data-link chart and passes
            // IsElBoardChartByElBoardOrder. A data-link chart that fails the second check stays a
            // chart.
            foreach (Chart chart in get_Entities(typeof(Chart)))
            {
                if (chart.IsDataLinkChart() && chart.IsElBoardChartByElBoardOrder())
                {
                    // Selected charts are only collected here; they are converted after the scan
                    // has finished.
                    deleteElements.Add(chart);
                }
            }


            //図面上から削除するグラフエンティティを保持する
            List<DbEntities> removeMarkEntitesList = new List<DbEntities>();

            //図形化対象のデータリンクグラフ
            foreach (Chart chart in deleteElements.OfType<Chart>())
            {
                // Cleared for each chart, so each chart's groups are added to the drawing only
                // once.
                removeMarkEntitesList.Clear();
                // Each selected chart is turned into groups of plain entities, and the non-null
                // groups are then added with Grouping.
                chart.ConvertToChartEntity(removeMarkEntitesList);
                foreach (DbEntities element in removeMarkEntitesList)
                {
                    if (element == null)
                    {
                        //削除対象
                    }
                    else
                    {
                        //図面への追加
                        Grouping(element);
                    }
                }
            }


            // All selected charts are deleted, now that their shapes are in the drawing.
            DeleteEntities(deleteElements);

        }
        #endregion

        #region 2023対応ダウンコンバート系
        /// <summary>
        /// 配線記号の添え字の縮尺を2024形式に変換する。
        /// 変換対象となる要素は、以下の通りです。
        /// - ElectricWire（配線記号）
        /// </summary>
        private void ConvertElectricWireArticleMarkScaleTo2024()
        {
            // The fully qualified name selects the Facility ElectricWire type.
            foreach (ValleLia.Entities.Facility.ElectricWire entity in get_Entities(typeof(ValleLia.Entities.Facility.ElectricWire)))
            {
                // Each wire converts its own article-mark scale; no entities are added or removed.
                entity.DownConvertArticleMarkScaleTo2024();
            }
            // Keeps this command object reachable until here; it has no effect on the drawing.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 系統情報テキストのCircuitNumber2, 3をCircuitNumberSubscript2, 3に変換する
        /// </summary>
        private void ConvertCircuitNumberSubscriptTo2024()
        {
            //回線番号用添字2 3を所有する系統情報テキスト
            List<RouteInfomationText> ownsSubscriptData = new List<RouteInfomationText>();

            // First pass: collect circuit-number texts that hold subscript 2 or 3 data. Drawing
            // them happens in a separate loop afterwards.
            foreach (RouteInfomationText entity in get_Entities(typeof(RouteInfomationText)))
            {
                // Route texts that are not circuit-number texts are skipped entirely.
                if (!entity.IsCircuitNumberText())
                {
                    continue;
                }

                //回線番号用添字2 3を所有しているか
                //回線番号用文字列属性が文字列を含んでいる且つサイズが0ではない場合
                if ((!string.IsNullOrEmpty(entity.SubString2Text) && entity.SubString2Size != 0) || (!string.IsNullOrEmpty(entity.SubString3Text) && entity.SubString3Size != 0))
                {
                    // A subscript counts only if its text is non-empty and its size is non-zero.
                    // For example, SubString2Text "A" with size 0 and an empty SubString3Text is
                    // not collected.
                    ownsSubscriptData.Add(entity);
                }
            }

            //回線番号用添字2 3を所有する系統情報テキストを描画する
            foreach (RouteInfomationText entity in ownsSubscriptData)
            {
                //回線番号用添え字の図形情報を取得
                List<Primitive> circuitNumberSubscriptPrimitiveList = entity.GetConvertCircuitNumberSubscriptPrimitiveList();

                //2023までの回線番号用添え字を図形化
                foreach (Primitive primitive in circuitNumberSubscriptPrimitiveList)
                {
                    // Each subscript primitive becomes one or more new entities. Each new entity
                    // takes the layer and viewport name of its source text, so it appears where
                    // the subscript did.
                    foreach (DbEntity d in CreateEntitiesPrimitiveBase(primitive))
                    {
                        // Only results that are Entity instances receive the layer ID.
                        Entity entity2 = d as Entity;
                        if (entity2 != null)
                        {
                            entity2.LayerID = entity.LayerID;
                        }

                        // Only results that are CommonEntity instances receive the viewport name.
                        CommonEntity commonEntity = d as CommonEntity;
                        if (commonEntity != null)
                        {
                            commonEntity.ViewportName = entity.ViewportName;
                        }
                    }
                }

                //回線番号用添え字を削除する
                entity.SubString2Format = "";
                // Once drawn as separate shapes, subscripts 2 and 3 are cleared from the text by
                // blanking their formats and setting their sizes to 0.
                entity.SubString2Size = 0;
                entity.SubString3Format = "";
                entity.SubString3Size = 0;
            }

            //回線番号用添え字2 3を所有する系統情報テキスト
            DbEntities deleteEntities = new DbEntities();
            //抽出
            foreach (RouteInfomationText entity in get_Entities(typeof(RouteInfomationText)))
            {
                //回線番号用添え字2 3を所有する系統情報テキスト
                if (entity.ContainsCircuitNumber2And3Entity())
                {
                    //削除リストに登録
                    deleteEntities.Add(entity);
                }
            }

            //回線番号を削除
            foreach (DbEntity circuitNumSubscriptEntity in deleteEntities)
            {
                // This pass covers every route text in the drawing, not only those collected
                // above. A text is selected when ContainsCircuitNumber2And3Entity is true.
                RouteInfomationText routeInfomationText = circuitNumSubscriptEntity as RouteInfomationText;
                if (routeInfomationText != null)
                {
                    // Each selected text gets its own list for the entities that its conversion
                    // creates.
                    DbEntities convertEntities = new DbEntities();

                    //回線番号を変換
                    ConvertRouteInfomationTextToGeneral(routeInfomationText.OwnerDrawingSurface ?? CurrentViewport, routeInfomationText, convertEntities);
                }
            }

            // Every selected route text is deleted after conversion, whether or not the conversion
            // produced entities.
            DeleteEntities(deleteEntities);

            // 回路情報更新のため属性を更新する
            foreach (ValleLia.Entities.Facility.ElectricBoardManagementInfo obj in get_Entities(typeof(ValleLia.Entities.Facility.ElectricBoardManagementInfo)))
            {
                // The board management info is read, edited, and then written back with
                // SetElectricBoardManagementInfo at the end of this loop.
                ValleLia.Tools.ElectricBoardManagementInfo electricBoardManagementInfo = obj.GetElectricBoardManagementInfo();

                // The command's board type setting is attached before BoardItems is walked, where
                // each item's BoardTypeSettingTypeInfo is read.
                electricBoardManagementInfo.SetReferenceBoardTypeSetting(this.ElectricBoardTypeSetting);

                foreach (ElectricBoardManagementInfoBoardItem boardItem in electricBoardManagementInfo.BoardItems)
                {
                    // 要素のエンティティ種を確認
                    ElectricBoardTypeSettingTypeInfo boardTypeSettingTypeInfo = boardItem.BoardTypeSettingTypeInfo;

                    ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo = null;
                    // If the item's board type has a secondary item for subscript 2, rows lacking
                    // a cell for that item ID get one. It is filled with the display text of the
                    // row's subscript-2 list.
                    if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript2, ref secondaryItemInfo))
                    {
                        //回線番号用添え字2
                        foreach (ElectricBoardManagementSecondaryTableRow row in boardItem.BoardManagementSecondaryTable.Rows)
                        {
                            ElectricBoardManagementSecondaryTableCell cell = null;
                            // Rows that already have a cell for this item ID keep their existing
                            // text.
                            if (!row.TryGetCell(secondaryItemInfo.ItemId, ref cell))
                            {
                                //最新情報の取得
                                row.SetCellText(secondaryItemInfo.ItemId, row.GetDisplayTextOfCircuitNumberSubscript2List());
                            }
                        }
                    }

                    ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo2 = null;
                    // Same handling for subscript 3, using its own item ID and list text.
                    if (boardTypeSettingTypeInfo.TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript3, ref secondaryItemInfo2))
                    {
                        //回線番号用添え字3
                        foreach (ElectricBoardManagementSecondaryTableRow row in boardItem.BoardManagementSecondaryTable.Rows)
                        {
                            ElectricBoardManagementSecondaryTableCell cell = null;
                            // Rows that already have a cell for the subscript-3 item keep it
                            // unchanged.
                            if (!row.TryGetCell(secondaryItemInfo2.ItemId, ref cell))
                            {
                                //最新情報の取得
                                row.SetCellText(secondaryItemInfo2.ItemId, row.GetDisplayTextOfCircuitNumberSubscript3List());
                            }
                        }
                    }
                }

                // Stores the edited info back on the entity.
                obj.SetElectricBoardManagementInfo(electricBoardManagementInfo);
            }

            //回線番号用添え字２・３の項目設定を解除
            foreach (ValleLia.Entities.Facility.ElectricBoardTypeSetting obj in get_Entities(typeof(ValleLia.Entities.Facility.ElectricBoardTypeSetting)))
            {
                // The settings are read with Get, edited, and stored with Set.
                ValleLia.Tools.ElectricBoardTypeSetting settingSet = obj.Get();
                foreach (ElectricBoardTypeSettingTypeInfo boardTypeInfo in settingSet.TypeList)
                {
                    foreach (ElectricBoardTypeSettingSecondaryItemInfo itemInfo in boardTypeInfo.SecondaryItemList)
                    {
                        // Subscript-2 and subscript-3 items are not removed from the list; only
                        // their type is changed to NoSetting.
                        if (itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript2
                            || itemInfo.ItemType == ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscript3)
                        {
                            itemInfo.ItemType = ElectricBoardTypeSettingSecondaryItemType.NoSetting;
                        }
                    }
                }

                // Writes the edited type settings back to the entity.
                obj.Set(settingSet);
            }
            // Keeps this command object reachable until this point.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 'OmitMarkType'から属性が非表示に成っている場合、戻す。
        /// </summary>
        private void ConvertOmitMarkTypeTo2024()
        {
            foreach (ValleLia.Entities.Facility.ElectricWire entity in get_Entities(typeof(ValleLia.Entities.Facility.ElectricWire)))
            {
                // Each wire handles its own OmitMarkType revert; no entities are added or removed
                // here.
                entity.DownConvertOmitMarkTypeTo2024();
            }

            // Keeps this command object reachable until here.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// PDFをPaper空間上だけに貼っていた場合、削除する
        /// </summary>
        private void ConvertPDFOnPaper2024()
        {
            DbEntities deleteEntities = new DbEntities();

            // Images are only collected during the scan; they are deleted after it.
            foreach (Image entity in get_Entities(typeof(Image)))
            {
                // An image is removed only if it has a non-empty PDFID and PaperModel is true. A
                // PDF image with PaperModel false is kept.
                if (!string.IsNullOrEmpty(entity.PDFID) && entity.PaperModel)
                {
                    deleteEntities.Add(entity);
                }
            }

            // All collected images are removed in one call.
            DeleteEntities(deleteEntities);
        }

        /// <summary>
        /// カスタムプロパティ設定の計算式のうち、先頭と同じValueを持つExpressionだけを残す
        /// </summary>
        private void ConvertCustomExpressionsPropertySettingTo2024()
        {
            // カスタムプロパティ設定エンティティ取得
            ValleLia.Entities.Drawing.CustomPropertySettings obj = FindEntity(typeof(ValleLia.Entities.Drawing.CustomPropertySettings)) as ValleLia.Entities.Drawing.CustomPropertySettings;
            // With no custom property settings entity there is nothing to convert.
            if(obj == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // カスタムプロパティ設定を読み込む
            ValleLia.Tools.CustomPropertySettings settings = obj.GetCustomPropertySettings();
            // A null settings object also ends the method without changes.
            if (settings == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // Only CustomExpressionsPropertySetting entries are rewritten; other settings pass
            // through unchanged.
            foreach (CustomPropertySetting setting in settings)
            {
                if (typeof(CustomExpressionsPropertySetting).IsInstanceOfType(setting))
                {
                    CustomExpressionsPropertySetting customExpressionPropertySetting = (CustomExpressionsPropertySetting)setting;

                    // 先頭と同じValueのExpressionだけを残す
                    List<CustomPropertyExpression> rList = new List<CustomPropertyExpression>();
                    // The reference value starts as null and is taken from the first non-empty
                    // expression.
                    string beforeValue = null;
                    CustomPropertyExpression customPropertyExpression = null;
                    for (int i = 0; i < customExpressionPropertySetting.Expressions.Count; ++i)
                    {
                        customPropertyExpression = customExpressionPropertySetting.Expressions[i];
                        // An empty expression is kept and ends the scan, so later ones are
                        // dropped. For example, values A, B, A, (empty), C give A, A, (empty).
                        if (customPropertyExpression.Count < 1)
                        {
                            // 空のExpressionは残して終了する
                            rList.Add(customPropertyExpression);
                            break;
                        }

                        // 未設定の場合は判定に使用する値を設定する
                        if(beforeValue == null)
                        {
                            // Only the first non-empty expression sets the reference value; later
                            // expressions are compared against it.
                            beforeValue = customPropertyExpression.Value;
                        }

                        // String == compares by value, so two separate strings with the same
                        // characters match.
                        if (beforeValue == customPropertyExpression.Value)
                        {
                            // 先頭の要素と値が同じ場合はリストに追加する
                            rList.Add(customPropertyExpression);
                        }
                    }

                    // リストを上書き
                    customExpressionPropertySetting.Expressions.Clear();
                    // The list is replaced in place, so the settings object holds the filtered
                    // expressions before it is stored.
                    customExpressionPropertySetting.Expressions.AddRange(rList);
                }
            }

            // エンティティに更新を反映する
            obj.SetCustomPropertySettings(settings);

            // Keeps this command object reachable until here.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 排煙区画名称を区画名称登録にそろえる
        /// </summary>
        private void ConvertSmokeExhaustAreaSettingTo2024()
        {
            // 排煙区画設定エンティティ取得
            ValleLia.Entities.Facility.SmokeExhaustAreaSetting smokeExhaustAreaSetting = FindEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
            // Without a smoke exhaust area setting entity, nothing is changed.
            if (smokeExhaustAreaSetting == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // 排煙区画情報を取得
            ValleLia.Tools.SmokeExhaustAreaSetting smokeExhaustAreas = smokeExhaustAreaSetting.Get();

            // 自動名称の区画は登録済みの名称に合わせる
            foreach (ValleLia.Tools.SmokeExhaustArea smokeExhaustArea in smokeExhaustAreas)
            {
                // Only auto-named areas are renamed; areas with a manually set name keep it.
                if(smokeExhaustArea.IsAutoName)
                {
                    // The registered area is looked up by ID in the database's SmokeExhaustAreas
                    // collection.
                    ValleLia.Tools.SmokeExhaustArea dbDicObj = Database.SmokeExhaustAreas[smokeExhaustArea.ID];
                    // When no registered area is returned, the auto name stays as it is.
                    if(dbDicObj != null)
                    {
                        smokeExhaustArea.SetName(dbDicObj.Name);
                    }
                }
            }

            // エンティティに更新を反映する
            smokeExhaustAreaSetting.Set(smokeExhaustAreas);

            // Keeps this command object reachable until here.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// DropboxをDocumentProperty2024形式にする
        /// </summary>
        private void ConvertDropboxReferenceTo2024()
        {
            // ExternalPropertySettings
            foreach (ExternalPropertySettings entity in get_Entities(typeof(ExternalPropertySettings)))
            {
                // Each ExternalPropertySettings entity does its own down-conversion.
                entity.DownConvertExternalPropertySettingsTo2024();
            }

            // DocumentSettings
            foreach (DocumentSettings entity in get_Entities(typeof(DocumentSettings)))
            {
                // Each DocumentSettings entity removes its Dropbox external document property.
                entity.DeleteDropboxExtDocProperty();
            }

            // Keeps this command object reachable until here.
            GC.KeepAlive(this);
        }
        #endregion

        #region 2021対応ダウンコンバート系
        /// <summary>
        /// ドロップボックスの外部参照設定を削除する。
        /// </summary>
        private void DeleteDropboxExternalReferenceSettings()
        {
            // Indices are collected first and removed afterwards, so the loop count is not changed
            // while scanning.
            List<int> removeIndexs = new List<int>();
            for (int i = 0; i < this.ExternalReferenceSetting.Count; ++i)
            {
                // Null items are skipped, as are items that are not Dropbox files.
                ValleLia.Tools.ExternalReferenceSetting.Item item = this.ExternalReferenceSetting.get_Item(i);
                if (item != null && item.IsDropboxFile)
                {
                    removeIndexs.Add(i);
                }
            }

            // Removal runs from the highest index down. With indices 1 and 3, removing 3 and then
            // 1 hits both intended items. Removing 1 first would shift the old item 3 to index 2.
            for (int i = removeIndexs.Count - 1; i >= 0; --i)
            {
                this.ExternalReferenceSetting.Remove(removeIndexs[i]);
            }

            // Keeps this command object reachable until here.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ドロップボックスの枠外部参照設定を削除する。
        /// </summary>
        private void DeleteDropboxFrameExternalReferenceSettings()
        {
            // The frame reference is not removed; a Dropbox frame reference is emptied instead. A
            // non-Dropbox frame reference is left untouched.
            if (this.FrameExternalReferenceSetting.IsDropboxFile)
            {
                string fileName = "";
                // The file name is cleared, and the relative-path and embed flags are then
                // switched off.
                this.FrameExternalReferenceSetting.FileName = fileName;
                this.FrameExternalReferenceSetting.RelativePath = false;
                this.FrameExternalReferenceSetting.Embed = false;
            }
        }
        #endregion

    }
}
