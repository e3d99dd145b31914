/*
 * Builds one block of a single-pipe chart. Initialize groups the block's non-route numbering items
 * by PartsID, making one chart item per group. It also turns each route item into its own numbered
 * chart item and collects the keys of entities just beyond the block's edges, so they can be drawn
 * as dotted next-entity lines. The pipe material name and fitting name are picked up during that
 * pass. Together with the edge keys, they are written by SaveToXml and read back by LoadFromXml.
 * The DB and weight properties total values across chartCreateItems and cast every entry to
 * PipeUnitChartCreateItem, the type that NewChartCreateItem produces.
 */
using ValleLia.Commands.Common;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// The three fields below start empty and are filled only by Initialize or LoadFromXml.
    /// PipeMaterialName and FittingName stay null until one of those sets them.
    /// </summary>
    public class PipeUnitChartCreateBlock : ChartCreateBlock
    {
        /// <summary>
        /// ライン配管材料
        /// </summary>
        private string pipeMaterialName;

        /// <summary>
        /// 継ぎ手参照名
        /// </summary>
        private string fittingName;

        /// <summary>
        /// エッジの線として描画する対象
        /// </summary>
        private EntityKeySet edgeNextEntityKeySet;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PipeUnitChartCreateBlock(NumberingKey numberingKey) : base(numberingKey)
        {
            // The set is created here so the getters, Initialize and the XML methods can add to it
            // or enumerate it without a null check. No method shown replaces it afterwards.
            edgeNextEntityKeySet = new EntityKeySet();
        }

        /// <summary>
        /// 突合溶接数
        /// </summary>
        public double DBWeld
        {
            get
            {
                // Sums every value in every item's DBWelds list. With no items, or only empty
                // lists, the result is 0.0. The typed foreach throws an InvalidCastException if
                // chartCreateItems holds anything that is not a PipeUnitChartCreateItem.
                double result = 0.0;
                foreach (PipeUnitChartCreateItem pipeUnitChartCreateItem in chartCreateItems)
                {
                    foreach (double value in pipeUnitChartCreateItem.DBWelds)
                    {
                        result += value;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// フレア数
        /// </summary>
        public double DBFlare
        {
            get
            {
                // Same running double sum as DBWeld, taken over each item's DBFlares list.
                double result = 0.0;
                foreach (PipeUnitChartCreateItem pipeUnitChartCreateItem in chartCreateItems)
                {
                    foreach (double value in pipeUnitChartCreateItem.DBFlares)
                    {
                        result += value;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// 溝掘り数
        /// </summary>
        public double DBGrooving
        {
            get
            {
                // Same pattern over the DBGroovings lists. It returns 0.0 when there are no chart
                // items.
                double result = 0.0;
                foreach (PipeUnitChartCreateItem pipeUnitChartCreateItem in chartCreateItems)
                {
                    foreach (double value in pipeUnitChartCreateItem.DBGroovings)
                    {
                        result += value;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// 拡管
        /// </summary>
        public double DBExpansion
        {
            get
            {
                // Same pattern over the DBExpansions lists.
                double result = 0.0;
                foreach (PipeUnitChartCreateItem pipeUnitChartCreateItem in chartCreateItems)
                {
                    foreach (double value in pipeUnitChartCreateItem.DBExpansions)
                    {
                        result += value;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// クリンチャー
        /// </summary>
        public double DBClincher
        {
            get
            {
                // Same pattern over the DBClinchers lists.
                double result = 0.0;
                foreach (PipeUnitChartCreateItem pipeUnitChartCreateItem in chartCreateItems)
                {
                    foreach (double value in pipeUnitChartCreateItem.DBClinchers)
                    {
                        result += value;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// 溝加工曲げ
        /// </summary>
        public double DBBend
        {
            get
            {
                // Same pattern over the DBBends lists.
                double result = 0.0;
                foreach (PipeUnitChartCreateItem pipeUnitChartCreateItem in chartCreateItems)
                {
                    foreach (double value in pipeUnitChartCreateItem.DBBends)
                    {
                        result += value;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// のせ
        /// </summary>
        public double DBBurring
        {
            get
            {
                // Same pattern over the DBBurrings lists.
                double result = 0.0;
                foreach (PipeUnitChartCreateItem pipeUnitChartCreateItem in chartCreateItems)
                {
                    foreach (double value in pipeUnitChartCreateItem.DBBurrings)
                    {
                        result += value;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// 重量合計
        /// </summary>
        public double TotalWeight
        {
            get
            {
                // Adds each item's TotalWeight, whether the item came from a route or from a
                // grouped part. TotalPipeWeight below keeps only the route parts.
                double result = 0.0;
                foreach(var chartCreateItem in chartCreateItems)
                {
                    result += ((PipeUnitChartCreateItem)chartCreateItem).TotalWeight;
                }
                return result;
            }
        }

        /// <summary>
        /// パイプ系の重量合計
        /// </summary>
        public double TotalPipeWeight
        {
            get
            {
                // Only items flagged IsRoutePart contribute. For example, route items weighing
                // 12.0 and 8.0 plus a fitting of 3.0 give 20.0 here and 23.0 from TotalWeight.
                double result = 0.0;
                foreach (var chartCreateItem in chartCreateItems)
                {
                    var castItem = ((PipeUnitChartCreateItem)chartCreateItem);
                    if (castItem.IsRoutePart == true)
                    {
                        result += castItem.TotalWeight;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// ライン配管材料
        /// </summary>
        public string PipeMaterialName
        {
            get
            {
                // Null until Initialize gets a successfully initialized route item or LoadFromXml
                // reads a PipeMaterialName element.
                return pipeMaterialName;
            }
        }


        /// <summary>
        /// 継ぎ手参照名
        /// </summary>
        public string FittingName
        {
            get
            {
                // Null or empty until a joint group supplies a name in Initialize or LoadFromXml
                // reads a FittingName element.
                return fittingName;
            }
        }

        /// <summary>
        /// ブロック内に含まれているエンティティキーのセットを返す
        /// </summary>
        public override EntityKeySet EntityKeySet
        {
            get
            {
                // Adds the edge-next keys to whatever set the base class returns. Callers
                // therefore see both the block's own entities and the neighbours drawn as dotted
                // lines.
                EntityKeySet result = base.EntityKeySet;
                result.AddRange(edgeNextEntityKeySet);
                return result;
            }
        }

        /// <summary>
        /// エッジの線として描画する対象
        /// </summary>
        public EntityKeySet EdgeNextEntityKeySet
        {
            get
            {
                return edgeNextEntityKeySet;
            }
        }

        /// <summary>
        /// 新たに単管図作成アイテムを作成する
        /// </summary>
        public override ChartCreateItem NewChartCreateItem()
        {
            // The totals and Initialize cast what this returns to PipeUnitChartCreateItem, so it
            // must keep returning that type.
            return new PipeUnitChartCreateItem(this);
        }

        /// <summary>
        /// 加工用ブロック要素を初期化する
        /// </summary>
        public override bool Initialize(Database database, List<NumberingKey> numberingKeys, List<NumberingBlock> numberingBlocks, IList<string> propertyKeys, EntityTreeNodes entityTreeNodes, ChartCreateOption option)
        {
            // The base setup runs first. If it fails, none of the grouping or edge collection
            // below happens and the method returns false.
            if (!base.Initialize(database, numberingKeys, numberingBlocks, propertyKeys, entityTreeNodes, option))
            {
                return false;
            }

            // ラインごとに、エンティティキーのリストを作る！
            List<List<NumberingItem>> entitiesFromLineName = new List<List<NumberingItem>>();

            // ルート、要素を検出すること
            List<NumberingItem> routeItems = new List<NumberingItem>();
            // Each list in entitiesFromLineName holds items that share one PartsID. Lists are
            // created in the order their first item appears, across all blocks and their sorted
            // items.
            foreach (NumberingBlock numberingBlock in numberingBlocks)
            {
                // 図面に記載されているアイテムを全部舐める
                var sortedItems = numberingBlock.GetSortedNumberingItems();
                foreach (NumberingItem numberingItem in sortedItems)
                {
                    // Route items skip grouping and are turned into chart items one by one after
                    // every block has been scanned.
                    if(numberingItem is INumberingRoute)
                    {
                        routeItems.Add(numberingItem);
                        continue;
                    }
                    var entity = database.FindEntity(numberingItem.ItemKey) as FacilityEntity;

                    // 種類名が一緒の場合には、UnionAllしていく
                    bool isAdded = false;
                    // A group is matched by comparing PartsID with the group's first item, which
                    // is looked up again in the database. For example, items with PartsIDs P, Q, P
                    // in that order yield two groups, [P, P] and [Q].
                    foreach (List<NumberingItem> entityList in entitiesFromLineName)
                    {
                        var firstItemKey = entityList[0].ItemKey;
                        var firstEntity = database.FindEntity(firstItemKey) as FacilityEntity;

                        if (entity.PartsID != firstEntity.PartsID)
                        {
                            continue;
                        }

                        entityList.Add(numberingItem);
                        isAdded = true;
                        break;
                    }

                    // 種類名が一緒の物がなかった場合
                    if (!isAdded)
                    {
                        List<NumberingItem> newEntityList = new List<NumberingItem>();
                        newEntityList.Add(numberingItem);
                        entitiesFromLineName.Add(newEntityList);
                    }
                }

                // オプションが設定されているときだけ、端部矢印は必要！
                if (option != null)
                {
                    // Edge keys are gathered only when an option is given and its
                    // IsVisibleNextEntityDottedLine flag is true. Otherwise edgeNextEntityKeySet
                    // is left as it was.
                    if (option.IsVisibleNextEntityDottedLine == true)
                    {
                        // ブロック内のコネクトツリーの情報から、次エンティティのキーを追加する
                        foreach (NumberingConnectInfo numberingConnectInfo in numberingBlock.EdgeConnectInfos)
                        {
                            // Whether this is the block's first connect info decides, further
                            // down, which side of a packing is followed. The first uses the parent
                            // connection and the rest use the branch connection.
                            bool isFirstConnectInfo = numberingBlock.IsFirstConnectInfo(numberingConnectInfo);

                            EntityKey edgeNextNumberingItemKey = numberingConnectInfo.NextEntityKey;

                            // An empty next key means the edge connects to nothing, so the edge is
                            // ignored.
                            if (!edgeNextNumberingItemKey.IsEmpty)
                            {
                                var nextEntity = database.FindEntity(edgeNextNumberingItemKey) as FacilityEntity;
                                // When the next entity resolves as a FacilityEntity, the option
                                // may hide its dotted line, and then the edge is skipped. An
                                // entity that does not resolve is not filtered at this step.
                                if (nextEntity != null)
                                {
                                    if (option.IsVisibleDottedLine(nextEntity) == false)
                                    {
                                        continue;
                                    }
                                }

                                var numberingItem = default(NumberingItem);
                                EntityKey ownerEntityKey = numberingConnectInfo.OwnerEntityKey;
                                // The notch filter applies only when the owner entity has an item
                                // in this block. A non-route owner whose neighbour is a notch is
                                // dropped, while a route owner keeps even a notch neighbour.
                                if (numberingBlock.TryGetNumberingItemAtEntityKey(ownerEntityKey, ref numberingItem) == true)
                                {
                                    var edgeNextNumberingItem = NumberingUtility.CreateNumberingItem(database, edgeNextNumberingItemKey);

                                    // ルートに接続していない要素で、
                                    // 端部が、ノッチだったら、パスしておく

                                    if (!(numberingItem is INumberingRoute) &&
                                        edgeNextNumberingItem is INumberingNotch
                                        )
                                    {
                                        continue;
                                    }
                                }
                                // Any neighbour that passed the checks above is recorded, whether
                                // or not it turns out to be a packing.
                                edgeNextEntityKeySet.Add(edgeNextNumberingItemKey);

                                var edgeNextNumberingBlock = NumberingUtility.CreateNumberingItem(database, edgeNextNumberingItemKey);
                                // For a packing neighbour, the entity on its far side is added
                                // too, so the joint is drawn together with what it connects to.
                                if (edgeNextNumberingBlock != null &&
                                    edgeNextNumberingBlock is INumberingPacking)
                                {
                                    //
                                    // パッキンの場合には、継ぎ手の先も表示する
                                    //
                                    // 但し、ノッチの場合には取らない

                                    if (isFirstConnectInfo) // 親エッジ位置
                                    {
                                        NumberingConnectInfo nextConnectInfo = null;
                                        if (edgeNextNumberingBlock.TryGetParentConnectInfo(ref nextConnectInfo))
                                        {
                                            if (!nextConnectInfo.NextEntityKey.IsEmpty)
                                            {
                                                var nextNextNumberingBlock = NumberingUtility.CreateNumberingItem(database, nextConnectInfo.NextEntityKey);
                                                // The double negative reduces to 'is not a notch'. A
                                                // null result from CreateNumberingItem also passes,
                                                // so its key is still added.
                                                if (!(nextNextNumberingBlock is INumberingNotch) == true)
                                                {
                                                    edgeNextEntityKeySet.Add(nextConnectInfo.NextEntityKey);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        NumberingConnectInfo nextConnectInfo = null;
                                        if (edgeNextNumberingBlock.TryGetBranchConnectInfo(ref nextConnectInfo))
                                        {
                                            if (!nextConnectInfo.NextEntityKey.IsEmpty)
                                            {
                                                var nextNextNumberingBlock = NumberingUtility.CreateNumberingItem(database, nextConnectInfo.NextEntityKey);
                                                if (!(nextNextNumberingBlock is INumberingNotch) == true)
                                                {
                                                    edgeNextEntityKeySet.Add(nextConnectInfo.NextEntityKey);
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }

            // 単管図アイテム作成
            foreach (var entityList in entitiesFromLineName)
            {
                // Each PartsID group becomes one chart item. A group whose Initialize fails is
                // dropped without affecting the other groups.
                var chartCreateItem = (PipeUnitChartCreateItem)NewChartCreateItem();
                // 属性
                if (chartCreateItem.Initialize(database, entityList, propertyKeys, entityTreeNodes) == false)
                {
                    continue;
                }

                // 継ぎ手参照名が設定されていなければ、オブジェクトから取得する
                if (String.IsNullOrEmpty(this.fittingName))
                {
                    // Only the first group whose leading item is a NumberingPipeJointBaseItem with
                    // EnabledBlockFittingName sets the fitting name, because later groups find it
                    // already filled. A non-empty name held before this point is kept.
                    var pipeJointBase = entityList[0] as NumberingPipeJointBaseItem;
                    if (pipeJointBase != null)
                    {
                        if (pipeJointBase.EnabledBlockFittingName == true)
                        {
                            this.fittingName = chartCreateItem.Name;
                        }
                    }
                }

                chartCreateItems.Add(chartCreateItem);
            }

            // ルートと要素の検出  文字列順番に具合が悪いので、
            // 別途キーで番号を取ること
            int index = 0;
            // Route items are added after all the group items, so they come last in
            // chartCreateItems. Each is initialized on its own as a one-item list.
            foreach (NumberingItem numberingItem in routeItems)
            {
                var chartCreateItem = (PipeUnitChartCreateItem)NewChartCreateItem();
                var entityList = new List<NumberingItem>();
                entityList.Add(numberingItem);
                // 属性
                if (chartCreateItem.Initialize(database, entityList, propertyKeys, entityTreeNodes) == false)
                {
                    continue;
                }

                // The first route item that initializes successfully names the pipe material.
                // Later routes do not change it.
                if (index == 0)
                {
                    this.pipeMaterialName = chartCreateItem.Name;
                }

                // index counts only route items that initialize successfully, so part numbers run
                // without gaps. For example, with routes A, B and C where B fails, A gets number
                // 1, C gets number 2, and the material name comes from A.
                int newIndex = index + 1;
                chartCreateItem.PartNumber = newIndex;
                chartCreateItems.Add(chartCreateItem);
                index = newIndex;
            }

            return true;
        }

        /// <summary>
        /// XML構造からデータを読み込む
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <returns></returns>
        public override bool LoadFromXml(XmlElement xmlElement)
        {
            // Base fields are read first. Unknown child elements are ignored, and the three
            // elements recognised here may appear in any order.
            if (!base.LoadFromXml(xmlElement))
            {
                return false;
            }

            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                var element = node as XmlElement;
                if (element == null)
                {
                    continue;
                }

                if (element.Name == "PipeMaterialName")
                {
                    this.pipeMaterialName = element.InnerText;
                    continue;
                }

                if (element.Name == "FittingName")
                {
                    this.fittingName = element.InnerText;
                    continue;
                }

                if (element.Name == "EdgeNextEntities")
                {
                    foreach (XmlNode node1 in element.ChildNodes)
                    {
                        var element1 = node1 as XmlElement;
                        if (element1 == null)
                        {
                            continue;
                        }

                        if (element1.Name != "Entity")
                        {
                            continue;
                        }

                        // Each Entity element carries its key as ExternalID and ID attributes, the
                        // same pair that SaveToXml writes. Parsed keys are added to the existing
                        // edge set rather than replacing it.
                        var emternalID = StringConvert.ToUInt32(element1.GetAttribute("ExternalID"));
                        var entityID = StringConvert.ToUInt32(element1.GetAttribute("ID"));
                        var entityKey = new EntityKey(emternalID, entityID);
                        edgeNextEntityKeySet.Add(entityKey);
                    }
                    continue;
                }
            }

            return true;
        }

        /// <summary>
        /// XML形式でデータを出力する
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="xmlElement"></param>
        public override void SaveToXml(XmlDocument doc, XmlElement xmlElement)
        {
            // Base content is written first. PipeMaterialName, FittingName and an EdgeNextEntities
            // element with one Entity child per edge key are then appended. An empty set still
            // produces an empty EdgeNextEntities element.
            base.SaveToXml(doc, xmlElement);

            PipeUnitChartCreateItem.SaveToXml_AddElement(doc, xmlElement, "PipeMaterialName", this.pipeMaterialName);
            PipeUnitChartCreateItem.SaveToXml_AddElement(doc, xmlElement, "FittingName", this.fittingName);

            // The container and its Entity children take the parent element's namespace URI.
            var edgeNextKeysElement = doc.CreateElement("EdgeNextEntities", xmlElement.NamespaceURI);
            xmlElement.AppendChild(edgeNextKeysElement);

            foreach (EntityKey entityKey in this.edgeNextEntityKeySet)
            {
                var entityElement = doc.CreateElement("Entity", edgeNextKeysElement.NamespaceURI);
                edgeNextKeysElement.AppendChild(entityElement);

                var externalID = entityKey.ExternalID;
                entityElement.SetAttribute("ExternalID", externalID.ToString());

                var entityID = entityKey.EntityID;
                entityElement.SetAttribute("ID", entityID.ToString());
            }
        }
    }
}
