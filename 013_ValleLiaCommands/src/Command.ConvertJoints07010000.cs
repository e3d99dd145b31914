/*
 * Applies one-off conversions to drawing data. It corrects joint base points and container routes,
 * and rewrites port chained-item data for hard-coded joint part IDs. It also inserts parts-subset
 * names into the document's subset order, builds external-reference groups from item group names,
 * and relinks maintenance spaces and design-symbol part references. Several joint conversions
 * share one pattern: pick Joint entities whose PartsID.FullID_Original is in a fixed list, edit
 * ChainedItem data through GetChainedItem and UpdateChainedItem, then hand the affected entities
 * to Container.GetContainerEntities so each owning container can be rebuilt with ReplaceContainer.
 * The ...ForDatabaseConvert entry points run some steps only when the open mode is GoingToOpen,
 * while the composite-drawing and library-paste entry points run the same steps on newly copied
 * entities. Subset conversions load the document's PartsSubSetOrder from its settings, change it
 * and save it back.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using static ValleLia.Tools.DesignSymbolConvertTable;
using Measure = ValleLia.Entities.General.Measure;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        #region 基点の座標値の補正(07.01.00.00)

        /// <summary>
        /// 基点の座標値を補正する
        /// </summary>
        /// <param name="entities">基点を補正する対象のエンティティ</param>
        private void ConvertJointBasePoint07010000(DbEntities entities)
        {
            //滑りしろの部品IDと補正する値
            Dictionary<string, double> partsIDAndValueDic = new Dictionary<string, double>();

            #region 滑りしろ
            //滑りしろ
            partsIDAndValueDic["GUID\\2-01-01-01-001\\129\\100×50"] = 1.0;
            // Each value is a multiplier on the joint's Vector that gives the shift applied to its
            // container below, so this entry scales Vector by -0.25 and the 100×50 entry above by
            // 1.0.
            partsIDAndValueDic["GUID\\2-01-01-01-001\\165\\15×15"] = -0.25;
            partsIDAndValueDic["GUID\\2-01-01-01-001\\166\\15×15"] = -0.25;
            partsIDAndValueDic["GUID\\2-01-01-01-001\\167\\50×50"] = 0.50;

            //内ねじ付滑りしろ
            partsIDAndValueDic["GUID\\2-01-01-01-002\\129\\100×50"] = 1.0;
            partsIDAndValueDic["GUID\\2-01-01-01-002\\165\\15×15"] = -0.25;
            partsIDAndValueDic["GUID\\2-01-01-01-002\\166\\15×15"] = -0.25;
            partsIDAndValueDic["GUID\\2-01-01-01-002\\167\\50×50"] = 0.50;

            //外ねじ付滑りしろ
            partsIDAndValueDic["GUID\\2-01-01-01-003\\129\\100×50"] = 1.0;
            partsIDAndValueDic["GUID\\2-01-01-01-003\\165\\15×15"] = -0.25;

            //小口径滑りしろ
            partsIDAndValueDic["GUID\\2-01-01-01-004\\129\\100×50"] = 1.0;
            partsIDAndValueDic["GUID\\2-01-01-01-004\\165\\15×15"] = -0.25;
            #endregion

            #region 溶接式チーズ
            //溶接式チーズ
            partsIDAndValueDic["GUID\\2-01-01-04-507\\125\\75×75"] = 0.5;
            partsIDAndValueDic["GUID\\2-01-01-04-507\\125\\100×100"] = 0.5;
            #endregion

            #region 異径エルボ・異径ソケット

            //異径エルボ
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\20×13"] = -0.5;
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\25×13"] = -1.0;
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\30×20"] = -1.5;
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\30×25"] = -1.0;
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\40×20"] = -1.5;
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\40×25"] = -1.0;
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\40×30"] = -0.5;
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\50×20"] = -2.5;
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\50×25"] = -2.0;
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\50×30"] = -1.5;
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\50×40"] = -1.0;
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\60×20"] = -3.5;
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\60×25"] = -3.0;
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\60×30"] = -2.5;
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\60×40"] = -2.0;
            partsIDAndValueDic["GUID\\2-01-01-06-010\\117\\60×50"] = -2.0;

            #endregion

            #region 管端キャップ
            //管端キャップ
            partsIDAndValueDic["GUID\\2-01-01-10-001\\174\\13×13"] = -0.05;
            #endregion


            // For each joint whose original full ID is a key in the table, in this order: refresh
            // its chained-item point, drop the links that measures hold to it, then move its
            // container. Non-joints and unlisted IDs are skipped untouched.
            foreach (var item in entities)
            {
                if (!(item is Joint joint))
                    continue;

                // The match is an exact string comparison on FullID_Original, so only the listed
                // size suffixes match; for example a 15×15 entry does not match a 20×20 part in
                // the same folder.
                if (!partsIDAndValueDic.ContainsKey(joint.PartsID.FullID_Original))
                    continue;

                //改線情報を更新する
                joint.UpdateChainedItem_Point();

                //--継手に接続されている寸法を基点座標値が変わったことによる繋がりの不整合の修正-------
                #region 継手に接続されている寸法を基点座標値が変わったことによる繋がりの不整合の修正

                //継手に紐づいた寸法項目
                List<uint> linkedList = joint.GetLinkedList();
                // GetLinkedList can return null here, and then no measure is touched.
                if (linkedList != null)
                {
                    foreach (uint id in linkedList)
                    {
                        // Linked IDs that do not resolve to a Measure, whether another entity type
                        // or nothing at all, are skipped.
                        if (!(FindEntity(id) is Measure measure))
                            continue;
                        // Only the measure's linkage to this joint's ID is removed; the measure
                        // itself stays in the drawing.
                        measure.DeleteLinkageItems(joint.ID);
                    }
                }
                #endregion

                //--親（コンテナ）の基点座標値の修正-------
                #region 親（コンテナ）の基点座標値の修正
                Container container = joint.GetContainer();
                if (container != null)
                {
                    // The shift is Vector times the table value; for example the 50×20 reducing
                    // elbow entry scales Vector by -2.5. A joint with no container is left
                    // unmoved, though its chained-item point and measure links were already
                    // updated.
                    ValleLia.Math.Point vec = joint.Vector * partsIDAndValueDic[joint.PartsID.FullID_Original];

                    //CreatePortsがFalseで変更する
                    container.MoveContainerNonRoute(joint, vec);
                }
                #endregion
            }
        }
        #endregion

        #region 改線情報の更新(07.01.00.00)

        /// <summary>
        /// 改線情報を更新する
        /// </summary>
        /// <param name="entities">改線情報を更新する対象のエンティティ</param>
        private void ConvertJointChainedItem07010000(DbEntities entities)
        {
            // Three lists choose three different edits. A joint may be in more than one list, as
            // the 512 13×13 entry is in both idList0 and idList1, and then it gets each matching
            // edit in list order.
            List<string> idList0 = new List<string>();
            //曲管
            idList0.Add("GUID\\2-01-01-10-015\\102\\16×25");
            idList0.Add("GUID\\2-01-01-10-015\\477\\13×15");
            //大曲管
            idList0.Add("GUID\\2-01-01-10-015\\232\\16×20");
            idList0.Add("GUID\\2-01-01-10-015\\217\\16×20");
            //曲管
            idList0.Add("GUID\\2-01-01-10-015\\252\\13×13");
            //大曲管
            idList0.Add("GUID\\2-01-01-10-015\\259\\20×13");
            //小口径フランジ
            idList0.Add("GUID\\2-01-01-11-008\\477\\13×15");
            //ユニオン
            idList0.Add("GUID\\2-01-01-11-008\\512\\13×13");
            List<string> idList1 = new List<string>();
            //ユニオン
            idList1.Add("GUID\\2-01-01-11-008\\512\\13×13");
            List<string> idList2 = new List<string>();
            //曲管
            idList2.Add("GUID\\2-01-01-10-015\\427\\13×15");
            //大曲管
            idList2.Add("GUID\\2-01-01-10-015\\307\\20×20×13");
            //フランジ
            idList2.Add("GUID\\2-01-01-11-008\\427\\13×15");
            //小口径フランジ
            idList2.Add("GUID\\2-01-01-11-008\\644\\20×20×13");

            DbEntities containerList = new DbEntities();

            foreach (var item in entities)
            {
                if (!(item is Joint joint))
                    continue;

                // Only joints listed in at least one list are edited and collected for container
                // rebuilding.
                if (idList0.Contains(joint.PartsID.FullID_Original)
                    || idList1.Contains(joint.PartsID.FullID_Original)
                    || idList2.Contains(joint.PartsID.FullID_Original))
                {
                    //改線情報の更新
                    if (idList0.Contains(joint.PartsID.FullID_Original))
                    {
                        // The point refresh runs before any port copy below, so for a joint in
                        // both lists the copy acts on the refreshed data.
                        joint.UpdateChainedItem_Point();
                    }

                    //改線情報の更新 R1ポートのPipeTypeNameをR2ポートにも
                    if (idList1.Contains(joint.PartsID.FullID_Original))
                    {
                        // Port 1's connect, insert and pipe type names are copied onto port 2,
                        // which is then written back. If either port has no chained item, nothing
                        // is copied.
                        ChainedItem chainedItem1 = joint.GetChainedItem(1);
                        ChainedItem chainedItem2 = joint.GetChainedItem(2);

                        if (chainedItem1 != null && chainedItem2 != null)
                        {
                            chainedItem2.ConnectTypeName = chainedItem1.ConnectTypeName;
                            chainedItem2.InsertTypeName = chainedItem1.InsertTypeName;
                            chainedItem2.PipeTypeName = chainedItem1.PipeTypeName;
                            joint.UpdateChainedItem(chainedItem2);
                        }
                    }

                    //改線情報の更新 R2ポートのInsertTypeNameをメスに
                    if (idList2.Contains(joint.PartsID.FullID_Original))
                    {
                        // Port 2's insert type name is overwritten with the fixed literal and
                        // written back. A joint without a port-2 item keeps its data.
                        ChainedItem chainedItem2 = joint.GetChainedItem(2);

                        if (chainedItem2 != null)
                        {
                            chainedItem2.InsertTypeName = "メス";
                            joint.UpdateChainedItem(chainedItem2);
                        }
                    }

                    // The joint is collected even when its chained items were missing, so its
                    // container is still rebuilt.
                    containerList.Add(joint);
                }
            }
            // With no collected joints, no container lookup or rebuild happens at all.
            if (containerList.Count > 0)
            {
                // The collected entities are grouped under container IDs. An ID that no longer
                // resolves to a Container is skipped.
                Dictionary<uint, DbEntities> excList = Container.GetContainerEntities(containerList);
                foreach (uint id in excList.Keys)
                {
                    Container container = FindEntity(id) as Container;
                    if (container != null)
                    {
                        // Each container is rebuilt from its own group with both DrawJoint and
                        // DrawPort set and false as the third argument.
                        container.ReplaceContainer(excList[id], ContainerNode.WorkFlag.DrawJoint | ContainerNode.WorkFlag.DrawPort, false);
                    }
                }
            }
        }
        #endregion

        #region 改線情報のサイズを有効に変更(07.01.00.00)

        /// <summary>
        /// 改線情報のサイズを有効に変更する
        /// </summary>
        /// <param name="entities">改線情報のサイズを有効に変更する対象のエンティティ</param>
        private void ConvertJointChainedItemSize07010000(DbEntities entities)
        {
            // Only these two part IDs are converted. For each, port 2's size Value1 is set to 10,
            // and the entity on that port is gathered for rebuilding.
            List<string> idList = new List<string>();

            //曲管
            idList.Add("GUID\\2-01-01-10-015\\257\\13×10");
            //ユニオン
            idList.Add("GUID\\2-01-01-11-008\\534\\13×10");

            DbEntities containerList = new DbEntities();

            foreach (var item in entities)
            {
                if (!(item is Joint joint))
                    continue;

                if (!idList.Contains(joint.PartsID.FullID_Original))
                    continue; 

                // A joint with no port-2 chained item is skipped entirely, so neither its size nor
                // its container is touched.
                ChainedItem chainedItem2 = joint.GetChainedItem(2);

                if (chainedItem2 == null) 
                    continue;

                // Only Value1 of the size is overwritten; other size fields keep their values, and
                // UpdateChainedItem stores the change on the joint.
                chainedItem2.Size.Value1 = 10;
                joint.UpdateChainedItem(chainedItem2); 

                #region 管路を手直しする

                //管路を手直しする
                Container container = joint.GetContainer();

                if (container == null) 
                    continue;
                     
                // Unlike the method above, what gets collected is the facility entity at the
                // joint's port-2 node in its container, not the joint. A missing container, node
                // or entity skips collection, but the size change above has already been written.
                ContainerNode containerNode2 = joint.GetPortNode(2);
                if(containerNode2 == null) 
                    continue;

                FacilityEntity portEntity = container.FindFacilityEntity(containerNode2);

                if(portEntity == null)  
                    continue; 

                containerList.Add(portEntity);
                 
                #endregion
            }
            // Same grouping and rebuild as in ConvertJointChainedItem07010000, driven by the port
            // entities rather than the joints.
            if (containerList.Count > 0)
            {
                Dictionary<uint, DbEntities> excList = Container.GetContainerEntities(containerList);
                foreach (uint id in excList.Keys)
                {
                    Container container = FindEntity(id) as Container;
                    if (container != null)
                    {
                        container.ReplaceContainer(excList[id], ContainerNode.WorkFlag.DrawJoint | ContainerNode.WorkFlag.DrawPort, false);
                    }
                }
            }
        }
        #endregion

        #region 異径エルボ・異径ソケットの改線情報の入れ替え(07.01.00.00)

        /// <summary>
        /// 異径エルボ・異径ソケットの改線情報の入れ替えを行う
        /// </summary>
        /// <param name="entities">異径エルボ・異径ソケットの改線情報の入れ替えを行う対象のエンティティ</param>
        private void ConvertExchangeJointChainedItem07010000(DbEntities entities)
        {
            // For these two part IDs, the numbers of chained items 1 and 2 are swapped. The
            // joint's container node port numbering is then mirrored to match.
            List<string> idList = new List<string>();
            //異径エルボ
            idList.Add("GUID\\2-01-01-10-015\\502\\13×13");
            //異径ソケット
            idList.Add("GUID\\2-01-01-11-008\\502\\13×13");

            foreach (var item in entities)
            {
                if (!(item is Joint joint))
                    continue;

                if (!idList.Contains(joint.PartsID.FullID_Original))
                    continue;

                ChainedItem chainedItem1 = joint.GetChainedItem(1);
                ChainedItem chainedItem2 = joint.GetChainedItem(2);

                if (chainedItem1 != null && chainedItem2 != null)
                {
                    // Both items are renumbered before either update, so item 1 is stored as port
                    // 2 and item 2 as port 1. Both updates are needed to write the swap.
                    chainedItem1.No = 2;
                    chainedItem2.No = 1;
                    joint.UpdateChainedItem(chainedItem1);
                    joint.UpdateChainedItem(chainedItem2);

                    // These continues only skip the node adjustment; the chained-item swap above
                    // is already written by then.
                    Container container = joint.GetContainer();
                    if (container == null)
                        continue;

                    ContainerNode containerNode = joint.GetContainerNode();

                    if (containerNode == null)
                        continue;

                    // Example: Parent 1 with PortNo[0] 2 becomes Parent 2 with PortNo[0] 1, and
                    // the reverse pair swaps back the other way. Any other pair, such as both 1,
                    // is left as it is. Backup runs only when a swap is about to happen.
                    if (containerNode.PortNo.Parent == 1 && containerNode.PortNo[0] == 2)
                    {
                        container.Backup();

                        containerNode.PortNo.Parent = 2;
                        containerNode.PortNo[0] = 1;
                    }
                    else if (containerNode.PortNo.Parent == 2 && containerNode.PortNo[0] == 1)
                    {
                        container.Backup();

                        containerNode.PortNo.Parent = 1;
                        containerNode.PortNo[0] = 2;
                    }
                    // Movement is set for every node that reaches this point, whether or not its
                    // port numbers were swapped.
                    containerNode.Movement.Set(true);
                }
            }
        }
        #endregion

        #region 部材ツリー:セットの構成部材をフォルダの末尾に登録(07.01.00.00)

        /// <summary>
        /// 部材ツリー:セットの構成部材をフォルダの末尾に登録する
        /// </summary>
        /// <param name="documentSettings">PartsSubSetOrderを定義している対象のドキュメントSetting</param>
        private void ConvertPartsSubSet07010000_2(SettingsProvider documentSettings)
        {
            // Each key is a subset to add from the data file. Its value is the existing order
            // entry after which the new name is inserted.
            Dictionary<string, string> orderDic = new Dictionary<string, string>();
            orderDic["ステンレス管＋KKベスト"] = "ステンレス管＋パワフルジョイント";

            StringCollection partsSubSetNames = new StringCollection();
            // Collects the names already used by PartsSubSet entities, each name once, so the new
            // subset gets a free name.
            foreach (var item in FindEntities(typeof(PartsSubSet)))
            {
                if (!(item is PartsSubSet partsSubSet))
                    continue;

                if (partsSubSetNames.Contains(partsSubSet.Name) == false)
                    partsSubSetNames.Add(partsSubSet.Name);
            }

            PartsSubSetCreateItem infos = new PartsSubSetCreateItem();
            // Subset definitions come from the default local data file. A key missing there is
            // skipped at the check below, adding nothing.
            infos.Load(Application.Directories.DefaultLocalDataFiles + "PartsSubSetInfos.dat");


            PartsSubSetOrder order = new PartsSubSetOrder();
            order.Load(documentSettings);

            foreach (var key in orderDic.Keys)
            {
                if (infos.PartsSubSetInfos.Infos.ContainsKey(key) == false)
                    continue;

                // A new PartsSubSet entity is created and filled from the matching info, and its
                // Name is then used as the base for deduplication.
                PartsSubSet partsSubSet = (PartsSubSet)CreateEntity(typeof(PartsSubSet));

                partsSubSet.SetPartsSubSetInfo(infos.PartsSubSetInfos.Infos[key]);

                string name0 = partsSubSet.Name;

                int i = 2;

                // Example: if the name X is taken, the loop tries X(2), then X(3) and so on, and
                // keeps the first free one. i starts at 2, and the suffix is built from the
                // literal parentheses.
                if (partsSubSetNames.Contains(name0) == true)
                {
                    do
                    {
                        string n = "(";
                        string n2 = ")";
                        name0 = partsSubSet.Name + n + i + n2;
                        i++;
                    }
                    while (partsSubSetNames.Contains(name0) == true);
                }

                partsSubSet.Name = name0;


                // Example: with order [A, T, B] and T as the target, IndexOf gives 1 and the new
                // name goes to index 2, giving [A, T, new, B]. If T is absent, the name is
                // appended at the end.
                int index = order.IndexOf(orderDic[key]);

                if (index != -1)
                    order.Insert(index + 1, partsSubSet.Name);
                else
                    order.Add(partsSubSet.Name);
            }

            // The order is saved back to the document settings once, after all keys are handled.
            order.Save(documentSettings);
        }
        #endregion

        #region コンテナの座標値の修正(07.01.00.00)

        /// <summary>
        /// コンテナの座標値を修正する
        /// </summary>
        /// <param name="entities">コンテナの座標値を修正する対象のエンティティ</param> 
        private void ConvertContainer07010000(DbEntities entities)
        {
            // Walks the collection's Values and applies FixingErrRouteNode07010000 to every
            // Container found; other entity types are ignored.
            foreach (var item in entities.Values)
            {
                if (item is Container container)
                {
                    container.FixingErrRouteNode07010000();
                }
            }
        }
        #endregion

        #region 外部参照設定情報をグループ単位で持つように変更(08.00.00.01)
      
        /// <summary>
        /// 外部参照設定情報の実データ変換を行う
        /// </summary>
        /// <param name="openMode">データベースを開くタイプ</param> 
        private void ConvertDrawing08000001ForDatabaseConvert(DatabaseConvertOpenMode openMode)
        {
            // The open mode is not consulted; the group conversion runs in every mode.
            ConvertExternalSettingsFor08000001();
        }


        #region 外部参照情報変換メイン

        /// <summary>
        /// 外部参照設定情報の実データ変換を行う
        /// </summary>
        private void ConvertExternalSettingsFor08000001()
        {
            ExternalReferenceSetting externalSetting = Database.ExternalReferenceSetting;
            // A setting that already has at least one group is left untouched, and the database is
            // not marked dirty.
            if (externalSetting.GroupCount >= 1)
                return;

            StringCollection escapeRouteGroups = new StringCollection();

            ExternalReferenceSetting externalReferenceSetting = Database.ExternalReferenceSetting;
            // Collects distinct non-empty group names in first-seen order; items named A, empty,
            // B, A yield A then B.
            foreach (ExternalReferenceSetting.Item item in externalReferenceSetting)
            {
                if (string.IsNullOrEmpty(item.GroupName))
                    continue;

                if (escapeRouteGroups.Contains(item.GroupName) == false)
                    escapeRouteGroups.Add(item.GroupName);
            }

            foreach (string groupName in escapeRouteGroups)
            {
                // One group is added per collected name, in the collected order.
                ExternalReferenceSetting.AddGroup(groupName);
            }

            // The database is marked dirty only when this point is reached, that is when no groups
            // existed beforehand.
            Database.SetDirty(false, true);
        }

        #endregion


        #endregion

        #region 指定プロパティのマスクコピー(08.00.00.03)

        #region リリース前DB変換 ＋ 合成図面読み込み時の変換

        /// <summary>
        /// マスクコピー対象プロパティの実データ変換を行う
        /// </summary> 
        /// <param name="openMode">データベースを開くタイプ</param> 
        private void ConvertDrawing08000003ForDatabaseConvert(DatabaseConvertOpenMode openMode)
        {
            // The maintenance-space relink runs only for GoingToOpen. The design-symbol conversion
            // below runs in every mode, over all FacilityEntity entities.
            if (openMode == DatabaseConvertOpenMode.GoingToOpen)
            {
                //メンテナンススペースの連結（MaintenanceSpacePolyfaceSolid）
                ConvertMaintenanceSpacePolyfaceSolidLinkageItem08000003(FindEntities(typeof(MaintenanceSpacePolyfaceSolid)));
            }
           

            //記号の部品であることの判別に使用する プロパティ名の変更
            ConvertJointDesignSymbol08000003(FindEntities(typeof(FacilityEntity)));
        }

        #endregion

        #region 図面への逆引き

        /// <summary>
        /// マスクコピー対象プロパティの実データ変換を行う
        /// </summary> 
        /// <param name="newEntities">複製されたオブジェクトのコレクション</param>
        /// <param name="loadDatabase">合成図面または参照図面のデータベース</param> 
        private void ConvertDrawing08000003ForCompositeDrawing(DbEntities newEntities, Database loadDatabase)
        {
            // For composite or reference drawings, both steps run only on the copied entities,
            // with no open-mode check.
            ConvertMaintenanceSpacePolyfaceSolidLinkageItem08000003(newEntities);

            //記号の部品であることの判別に使用する プロパティ名の変更
            ConvertJointDesignSymbol08000003(newEntities);
        }
        #endregion

        #region ライブラリーペースト

        /// <summary> 
        /// マスクコピー対象プロパティの実データ変換を行う
        /// </summary>  
        /// <param name="newEntities">複製されたオブジェクトのコレクション</param>  
        private void ConvertDrawing08000003ForLibraryPaste(DbEntities newEntities)
        {
            // The library-paste path applies the same two steps to the pasted copies, with the
            // same unconditional order as the composite path.
            ConvertMaintenanceSpacePolyfaceSolidLinkageItem08000003(newEntities);

            //記号の部品であることの判別に使用する プロパティ名の変更
            ConvertJointDesignSymbol08000003(newEntities);
        }
        #endregion


        #region メンテナンススペースの連結（MaintenanceSpacePolyfaceSolid）
        /// <summary>
        /// メンテナンススペースの連結（MaintenanceSpacePolyfaceSolid）
        /// </summary> 
        /// <param name="entities">対象のエンティティ</param> 
        private void ConvertMaintenanceSpacePolyfaceSolidLinkageItem08000003(DbEntities entities)
        {
            // For each MaintenanceSpacePolyfaceSolid, every linkage item named MaintenanceSpace
            // whose ID resolves to an Entity is re-added through AddLinkForMaintenanceSpace. IDs
            // that resolve to nothing are skipped.
            foreach (var item in entities)
            {
                if (!(item is MaintenanceSpacePolyfaceSolid maintenanceSpacePolyfaceSolid))
                    continue;

                foreach (var linkageItem in maintenanceSpacePolyfaceSolid.GetLinkageItems())
                {
                    if (linkageItem.Name=="MaintenanceSpace")
                    {
                        Entity entity = FindEntity(linkageItem.ID) as Entity;

                        if (entity == null)
                            continue;
                        // Backup is taken before each link is re-added, so it runs once per
                        // matching linkage item, not once per solid.
                        maintenanceSpacePolyfaceSolid.Backup(true);
                        maintenanceSpacePolyfaceSolid.AddLinkForMaintenanceSpace(entity);
                    }
                }
            }
        }
         
        #endregion


        #region 記号の部品であることの判別に使用する プロパティ名の変更
        /// <summary>
        /// 記号の部品であることの判別に使用する プロパティ名の変更
        /// プロパティ名は、部品である記号を判別したイベント内でもうひとつ判別している
        /// </summary> 
        /// <param name="entities">対象のエンティティ</param> 
        private void ConvertJointDesignSymbol08000003(DbEntities entities)
        {
            // For each live design-symbol Joint, DuctJoint or Canvas, this may first remap a user
            // symbol's part ID and revision to a folder in the symbol convert table. It then
            // resolves the symbol's PartsItem, creating a user design symbol if none is found, and
            // copies the sheets used into the cache.
            foreach (var item in entities)
            {
                // Deleted entities and entities that are not design symbols are skipped, as is
                // anything that is not a FacilityEntity.
                if (!(item is FacilityEntity facilityEntity) || facilityEntity.IsStatusDelete || !facilityEntity.IsDesignSymbol())
                    continue;

                // Only Joint, DuctJoint and Canvas instances, including subclasses, go on to the
                // conversion.
                if (typeof(Joint).IsInstanceOfType(facilityEntity) == false
                    && typeof(DuctJoint).IsInstanceOfType(facilityEntity) == false
                    && typeof(Canvas).IsInstanceOfType(facilityEntity) == false)
                    continue;

                // partsID and designSymbolPartsRevID are locals that the remap below can replace.
                // The lookup after it uses whichever values are current.
                PartsID partsID = new PartsID(facilityEntity.DesignSymbolPartsID);
                string designSymbolPartsRevID = facilityEntity.DesignSymbolPartsRevID;


                if (partsID.IsSystemDesignSymbol() == false)
                {
                    // Only non-flange Joints carrying a non-system symbol are remapped, and only
                    // when the convert table lists their sheet ID and revision pair.
                    if (typeof(Joint).IsInstanceOfType(facilityEntity) && !facilityEntity.IsFlange())
                    {
                        //接続金具用

                        string sheetID = partsID.SheetID;

                        if (Application.DesignSymbolConvertTable.ContainsConvertedPartsIDAndRevIDForConvert2022JointSymbol(sheetID, designSymbolPartsRevID))
                        {
                            //図面(記号)に登録されているIDでなくても、部材ツリーの部品を使用していなければ 記号フォルダを使用する

                            //接続金具-キャップ,ソケットの記号を設定する。
                            DesignSymbolConvertTable.SheetItem sheetItem = null;

                            PartsItem partsItem = facilityEntity.GetPartsItem();

                            //フォルダ名 
                            string f = "2-07-02-01-001\\100\\ソケット";

                            // The socket folder is the default. A part whose folder full ID equals
                            // this one uses the closing-flange folder instead.
                            if (partsItem.PartsID.FolderFullID_Original == "GUID\\2-01-01-02-002\\139")            //キャップ                            
                                f = "2-07-02-01-001\\100\\閉止フランジ";

                            if (f.ToString() != "")
                            {
                                string _key = "GUID\\";

                                // Key example: a Japanese parts tree gives GUID\ plus the folder
                                // path, while any other language inserts the language enum name
                                // and a hyphen after GUID\.
                                if (partsItem.PartsID.GetPartsLanguage() != SpotPartsTreeLanguage.JP)
                                    _key += partsItem.PartsID.GetPartsLanguage().ToString() + "-";  //使用部材が外国語の場合


                                _key += f;  //フォルダ用
                                sheetItem = Application.DesignSymbolConvertTable.GetSheetIDByItemKey(_key);
                            }

                            // If the table has no sheet for the key, a new SheetItem with a fresh
                            // ID and a fixed folder name is used, so the entity still receives a
                            // sheet ID.
                            if (sheetItem == null)
                            {
                                //図面に登録されているIDでなければ「ConvertFrom2021」に入れる。
                                string _folderName = "ConvertFrom2021";

                                sheetItem = new DesignSymbolConvertTable.SheetItem(GUID.NewID, _folderName);
                            }

                            // The new part ID takes the sheet ID with the literal folder and item
                            // IDs, and the revision comes from the same sheet item.
                            partsID = new PartsID(sheetItem.SheetID, "Folder", "Item");   //上部で定義したID
                            designSymbolPartsRevID = sheetItem.RevisionID;

                            // Backup runs before both design-symbol properties are overwritten on
                            // the entity.
                            facilityEntity.Backup(true);
                            facilityEntity.DesignSymbolPartsID = partsID.FullID;
                            facilityEntity.DesignSymbolPartsRevID = designSymbolPartsRevID;
                        }
                    }
                }


                // Lookup order: system symbols come from the cached sheets; otherwise, when the
                // entity has a revision, the sheet for that revision is used; otherwise the
                // current sheets are searched by part ID.
                PartsSheets partsSheets = new PartsSheets();

                PartsItem partsItem2 = null;

                if (partsID.IsSystemDesignSymbol())
                {
                    partsItem2 = this.CachePartsSheets.GetPartsItem(partsID);
                }
                else if (!string.IsNullOrEmpty(facilityEntity.DesignSymbolPartsRevID))
                {
                    // The branch test reads the entity's own revision property, which after a
                    // remap equals designSymbolPartsRevID. The item is found by folder and item ID
                    // within that revision's sheet, and a missing sheet leaves it null.
                    PartsSheet revPartsSheet = partsSheets.GetPartsSheet(partsID.SheetID, designSymbolPartsRevID);

                    if (revPartsSheet != null)
                        partsItem2 = revPartsSheet.GetPartsItem(partsID.FolderID, partsID.ItemID);
                }
                else
                {
                    partsItem2 = partsSheets.GetPartsItem(partsID);
                }

                // When no source yields an item, a fresh PartsSheets creates a user design symbol
                // for that sheet and revision, named after the entity. In every case that
                // partsSheets instance, found or fresh, is then passed to CachePartsSheetsCopy
                // once per converted entity.
                if (partsItem2 == null)
                {
                    partsSheets = new PartsSheets();
                    PartsItem partsSheet = partsSheets.CreateUserDesignSymbol(partsID.SheetID, designSymbolPartsRevID);

                    partsSheet.ItemName = facilityEntity.DesignSymbolName;
                }


                //キャッシュシート情報をコピー
                CachePartsSheetsCopy(partsSheets);
            }
        }
        #endregion
        #endregion

        #region 不要なマスク解除名を消す (008.00.00.05)
        /// <summary>
        /// 不要なマスク解除名を消す 
        /// </summary> 
        private void ConvertDrawing08000005ForDatabaseConvert(DatabaseConvertOpenMode openMode)
        {
            // The subset conversion runs only when opening; viewport floor-mask removal runs in
            // every mode.
            if (openMode == DatabaseConvertOpenMode.GoingToOpen)
            {
                SettingsProvider documentSettings = Database.DocumentSettings;

                ConvertPartsSubSet08000005(documentSettings); 
            }

            RemoveViewportFloorMaskWithoutLayer();
        }
          

        #region 部材ツリー:セットの構成部材を変換(08.00.00.05)
        /// <summary>
        /// 部材ツリー:セットの構成部材を変換する
        /// </summary>
        /// <param name="documentSettings">PartsSubSetOrderを定義している対象のドキュメントSetting</param>
        private void ConvertPartsSubSet08000005(SettingsProvider documentSettings)
        {
            // Each key is inserted after its value, and the entries chain, since each value is the
            // key of the entry before it, so the three names follow one another after the first
            // target.
            Dictionary<string, string> orderDic = new Dictionary<string, string>();

            orderDic["消火用ポリエチレンパイプ+EF継手"] = "ガス用ポリエチレン管";
            orderDic["建築設備用ポリエチレンパイプ+EF継手"] = "消火用ポリエチレンパイプ+EF継手";
            orderDic["建築設備用ポリエチレンパイプ(受口付)+EF継手"] = "建築設備用ポリエチレンパイプ+EF継手";

            // Only the keys reach ConvertPartsSubSetFromXML, where they form the rename list.
            ConvertPartsSubSetBase(documentSettings, orderDic);  
        }

        private void ConvertPartsSubSetBase(SettingsProvider documentSettings, Dictionary<string, string> orderDic)
        {
            List<string> partsSubSetNames = new List<string>();

            // Keys are copied in the dictionary's enumeration order, which sets the order the
            // renames run in.
            foreach (var key in orderDic.Keys)
            {
                partsSubSetNames.Add(key);
            }

            // An empty dictionary stops here, so no data file is loaded and the order is neither
            // read nor saved.
            if (partsSubSetNames.Count > 0)
                ConvertPartsSubSetFromXML(documentSettings, null, partsSubSetNames, null);
        }

        private void ConvertPartsSubSetFromXML(SettingsProvider documentSettings, List<string> addPartsSubSetList, List<string> renamePartsSubSetList, List<string> updatePartsSubSetList)
        {
            // Names are collected once each from all PartsSubSet entities and shared by every
            // phase below.
            StringCollection partsSubSetNames = new StringCollection();

            DbEntities partsSubSets = FindEntities(typeof(PartsSubSet));
            foreach (var item in partsSubSets)
            {
                if (!(item is PartsSubSet partsSubSet))
                    continue;

                if (partsSubSetNames.Contains(partsSubSet.Name) == false)
                    partsSubSetNames.Add(partsSubSet.Name);
            }

            PartsSubSetCreateItem infos = new PartsSubSetCreateItem();
            // Two copies of the same data file name are loaded, one from the default local data
            // folder and one from the local data folder. The default one supplies the infos and
            // defaultOrder passed to every phase.
            infos.Load(Application.Directories.DefaultLocalDataFiles + "PartsSubSetInfos.dat");

            PartsSubSetCreateItem modelInfos = new PartsSubSetCreateItem();
            modelInfos.Load(Application.Directories.LocalDataFiles + "PartsSubSetInfos.dat");

            PartsSubSetOrder order = new PartsSubSetOrder();
            // The document order is loaded once, changed in place by each phase, and saved once at
            // the end.
            order.Load(documentSettings);

            PartsSubSetOrder defaultOrder = infos.PartsSubSetOrder;

            // The phases run in a fixed order: add, then rename, then update. A null or empty list
            // skips its phase, and only the update phase also receives the PartsSubSet entities
            // found above.
            if (addPartsSubSetList != null && addPartsSubSetList.Count > 0)
            {
                foreach (var newPartsSubSetName in addPartsSubSetList)
                {
                    ConvertPartsSubSetForSameNotAdd(newPartsSubSetName, infos, partsSubSetNames, order, defaultOrder);
                }
            }
            
            if (renamePartsSubSetList != null && renamePartsSubSetList.Count > 0)
            {
                foreach (var oldPartsSubSetName in renamePartsSubSetList)
                {
                    ConvertPartsSubSetForSameRename(oldPartsSubSetName, infos, partsSubSetNames, order, defaultOrder);
                }
            }
            
            if (updatePartsSubSetList != null && updatePartsSubSetList.Count > 0)
            {
                foreach (var updatePartsSubSetName in updatePartsSubSetList)
                {
                    ConvertPartsSubSetForSameUpdate(updatePartsSubSetName, infos, partsSubSetNames, order,
                        defaultOrder, partsSubSets);
                }
            }

            if (order != null)
                order.Save(documentSettings);
        }
        #endregion

        #endregion
    }
} 
