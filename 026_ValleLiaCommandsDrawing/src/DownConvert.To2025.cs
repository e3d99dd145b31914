/*
 * Down-converts a drawing's stored data to an earlier format, with one private method for each
 * kind of data. Every method works on the command's own entity store through get_Entities,
 * FindEntities, FindEntity and DeleteEntities. Most methods change entities in place: they read
 * settings or properties out, call a DownConvert method on them, and write them back. Where an
 * entity cannot stay as it is, it is first turned into plain text or chart entities and queued in
 * a DbEntities list. The queued originals are then deleted in one batch after the scan. Several
 * methods end with GC.KeepAlive(this).
 */
using System;
using System.Collections.Generic;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Entities.General;
using static ValleLia.Application;
using ValleLia.Entities.Drawing;

using ValleLia.Math;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using System.Reflection;
using ValleLia.Drawing;
using ExternalPropertySettings = ValleLia.Entities.Drawing.ExternalPropertySettings;

namespace ValleLia.Commands.Drawing
{
        public partial class DownConvert : Command
        {

            /// <summary>
            /// 組立図のダウンコンバート処理
            /// </summary>
        private void ConvertSubsetTo2025()
        {

            //組立図1件ずつ処理
            foreach (PartsSubSet partsSubSet in this.get_Entities(typeof(PartsSubSet)))
            {
                //コンバート処理
                partsSubSet.EntityDownConvertTo2025();

            }
        
            // Each sub-assembly converts itself. GC.KeepAlive only keeps this command object
            // reachable until the loop has finished and changes no data.
            GC.KeepAlive(this);
        }




        /// <summary>
        /// PartsIDのコンバート処理
        /// </summary>
        private void ConvertPartsIDTo2025()
        {

            //エイリアアス定義
            string target = "2-01-01-06-015";
            // The replacement sheet ID goes through GetSheetIDByLanguage with the language read
            // from the joint's current sheet ID, so the new sheet follows the joint's existing
            // language.
            string modify = "2-01-01-06-004";

            // These folder IDs act as keys and targets in the branches below. Folder 102 keeps its
            // folder; 104 goes to 109, 107 to 113, 110 to 122, 111 to 123 and 116 to 134. The
            // variable names do not match these roles: folded123, for example, is the target of
            // folder 111.
            string folded107 = "107";
            string folded123 = "123";

            string folded110 = "110";
            string folded122 = "122";

            string folded111 = "111";
            string folded113 = "113";

            string folded116 = "116";
            string folded134 = "134";

            string folded102 = "102";
            string folded109 = "109";

            // Item IDs are never changed. Only the sheet changes, plus the folder for every key
            // except 102.
            string folded104 = "104";

            // Joints with no PartsID, or whose original sheet is not target, are skipped before
            // any folder test.
            foreach (Joint entity in this.get_Entities(typeof(Joint)))
            {
                // 特定のPartsID 以外は除外 (速度向上)
                if (entity == null || entity.PartsID == null)
                {
                    continue;
                }

                //2-01-01-06-015
                if (entity.PartsID.SheetID_Original != target)
                {
                    // SheetID_Original decides whether a joint is handled, while the current
                    // SheetID is read only for its language further down.
                    continue;
                }

                // Example: a joint with original sheet target, folder 104 and item X becomes sheet
                // modify in its old language, folder 109, item X. Folders not in this chain,
                // including the target folders themselves, are left untouched.
                if (entity.PartsID.FolderID == folded102)
                {
                    // Folder 102 keeps its own folder ID, so only the sheet is replaced.
                    string itemId = entity.PartsID.ItemID;
                    string folderId = entity.PartsID.FolderID;
                    string sheetId = entity.PartsID.SheetID;

                    // ConvertPartsID receives a new PartsID built from the replaced sheet, the
                    // chosen folder and the unchanged item.
                    entity.ConvertPartsID(
                        new PartsID(
                            PartsID.GetSheetIDByLanguage(modify, PartsID.GetPartsLanguage(sheetId)),
                            folderId, itemId));

                }
                else if (entity.PartsID.FolderID == folded104)
                {

                    string itemId = entity.PartsID.ItemID;
                    string folderId = folded109;
                    string sheetId = entity.PartsID.SheetID;

                    entity.ConvertPartsID(
                        new PartsID(
                            PartsID.GetSheetIDByLanguage(modify, PartsID.GetPartsLanguage(sheetId)),
                            folderId, itemId));

                }
                else if (entity.PartsID.FolderID == folded107)
                {
                    string itemId = entity.PartsID.ItemID;
                    string folderId = folded113;
                    string sheetId = entity.PartsID.SheetID;

                    entity.ConvertPartsID(
                        new PartsID(
                            PartsID.GetSheetIDByLanguage(modify, PartsID.GetPartsLanguage(sheetId)),
                            folderId, itemId));

                }
                else if (entity.PartsID.FolderID == folded110)
                {
                    string itemId = entity.PartsID.ItemID;
                    string folderId = folded122;
                    string sheetId = entity.PartsID.SheetID;

                    entity.ConvertPartsID(
                        new PartsID(
                            PartsID.GetSheetIDByLanguage(modify, PartsID.GetPartsLanguage(sheetId)),
                            folderId, itemId));

                }
                else if (entity.PartsID.FolderID == folded111)
                {
                    string itemId = entity.PartsID.ItemID;
                    string folderId = folded123;
                    string sheetId = entity.PartsID.SheetID;

                    entity.ConvertPartsID(
                        new PartsID(
                            PartsID.GetSheetIDByLanguage(modify, PartsID.GetPartsLanguage(sheetId)),
                            folderId, itemId));

                }
                else if (entity.PartsID.FolderID == folded116)
                {
                    string itemId = entity.PartsID.ItemID;
                    string folderId = folded134;
                    string sheetId = entity.PartsID.SheetID;

                    entity.ConvertPartsID(
                        new PartsID(
                            PartsID.GetSheetIDByLanguage(modify, PartsID.GetPartsLanguage(sheetId)),
                            folderId, itemId));

                }
            }

            // Keeps the command reachable until all joints have been handled.
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Settings are converted before the per-entity properties. If the settings entity or its
        /// settings data is missing, the method returns early and no entity's properties are
        /// converted.
        /// </summary>
        private void ConvertCustomPropertySettingsTo2025()
        {
            //属性設定
            ValleLia.Entities.Drawing.CustomPropertySettings customPropertySettings = this.FindEntity(typeof(ValleLia.Entities.Drawing.CustomPropertySettings)) as ValleLia.Entities.Drawing.CustomPropertySettings;

            if (customPropertySettings == null)
            {
                //属性設定が存在しなければ終了
                GC.KeepAlive(this);
                return;
            }
            // 属性設定
            ValleLia.Tools.CustomPropertySettings settings = customPropertySettings.GetCustomPropertySettings();

            // A settings entity with no settings data also ends the method before any entity is
            // touched.
            if (settings == null)
            {
                //属性設定情報が存在しなければ終了
                GC.KeepAlive(this);
                return;
            }

            //変換
            settings.DownConvertTo2025();

            //復元
            customPropertySettings.SetCustomPropertySettings(settings);


            //属性値コンバート処理
            foreach (DbEntity dbEntity in this.FindEntities())
            {
                // Every entity in the store is visited, and those that are not an Entity or have
                // no custom properties are skipped. Properties are read, converted and handed back
                // through SetCustomProperties.
                Entity commonEntity = dbEntity as Entity;

                if (commonEntity == null)
                {
                    continue;
                }

                //属性
                CustomProperties properties = commonEntity.GetCustomProperties();

                if (properties == null)
                {
                    continue;
                }

                //ダウンコンバート処理
                properties.DownConvertTo2025();



                //属性情報を再配置
                commonEntity.SetCustomProperties(properties);

            }


            GC.KeepAlive(this);

        }


        /// <summary>
        /// RoomSpecificationカスタムプロパティ定義を 保持する
        /// </summary>
        private void ConvertRoomSpecificationCustomPropertyTo2025()
        {

            //属性設定
            DbEntity roomSpecification = this.FindEntity(typeof(RoomSpecification));

            // Only the RoomSpecification returned by FindEntity is converted. Its settings are
            // read, converted and stored back, in that order.
            if (roomSpecification == null)
            {
                //属性設定が存在しなければ終了
                GC.KeepAlive(this);
                return;
            }
            // 属性設定
            RoomSpecificationSettings settings = ((RoomSpecification)roomSpecification).GetRoomSpecificationSettings();

            //現バージョンのコンバートを実行 
            settings.DownConvertTo2025();

            //復元
            ((RoomSpecification)roomSpecification).SetRoomSpecificationSettings(settings);



            GC.KeepAlive(this);

        }


        /// <summary>
        /// テキストリンクカスタムプロパティ定義を 保持する
        /// </summary>
        private void ConvertTextLinkCustomPropertyTo2025()
        {

            // Route texts that must be replaced are collected here and converted only after the
            // scan of all entities is finished.
            List<RouteInfomationText> routeText = new List<RouteInfomationText>();

            // Holds the originals whose conversion produced entities; they are deleted together at
            // the end.
            DbEntities addDeleteEntities = new DbEntities();

            DbEntities entities = this.FindEntities();

            //ロスの多い、リストに登録するよりは ここで変換実行で 性能向上を 目指す


            foreach (DbEntity dbEntity in entities)
            {
                // Route texts are only collected here; their format string is not edited.
                if (typeof(RouteInfomationText).IsInstanceOfType(dbEntity) == true)
                {
                    //線路テキスト リンク名目定義に 任意プロパティが含まれているかをチェック
                    RouteInfomationText entity = (RouteInfomationText)dbEntity;

                    // The format string is split into components. The route text is collected as
                    // soon as one component's PropertyID starts with the custom property prefix,
                    // and break keeps it from being added twice.
                    List<StringConvert.FormatComponent> CustomNameCheck = StringConvert.DivStringFormat(entity.StringFormat);

                    for (int i = 0; i < CustomNameCheck.Count; i++)
                    {
                        if (CustomNameCheck[i].PropertyID != null)
                        {
                            if (CustomNameCheck[i].PropertyID.StartsWith("Custom.CustomProperty_"))
                            {
                                routeText.Add(entity);
                                break;
                            }
                        }

                    }
                }
                else if (typeof(ValleLia.Entities.General.Text).IsInstanceOfType(dbEntity) == true)
                {
                    //テキストリンク名目定義に 任意プロパティが含まれているかをチェック
                    bool isConvert = false;

                    ValleLia.Entities.General.Text entity = (ValleLia.Entities.General.Text)dbEntity;

                    // For a general text, every matching component loses its LinkName, not just
                    // the first. The string is rebuilt with JoinStringFormat only when at least
                    // one was changed, so untouched texts keep their exact string. Example: two
                    // custom components and one standard one give two cleared link names and one
                    // rewrite.
                    List<StringConvert.FormatComponent> CustomNameCheck = StringConvert.DivStringFormat(entity.StringFormat);

                    for (int i = 0; i < CustomNameCheck.Count; i++)
                    {
                        if (CustomNameCheck[i].PropertyID != null)
                        {
                            if (CustomNameCheck[i].PropertyID.StartsWith("Custom.CustomProperty_"))
                            {
                                //任意プロパティはリンク名は不要 
                                CustomNameCheck[i].LinkName = null;
                                isConvert = true;
                            }
                        }
                        
                    }

                    if (isConvert == true)
                    {
                        //修正値を 反映
                        entity.StringFormat = StringConvert.JoinStringFormat(CustomNameCheck);
                    }

                }
            }


            //線路テキストリストを 削除して、汎用テキストで再度出現させる
            foreach (RouteInfomationText text in routeText)
            {
       

                // Each route text gets its own output list so that its result count can be checked
                // on its own.
                DbEntities tempDbEntities = new DbEntities();

                //変換前に OwnerDrawigSurfaceを確保しておく
                IDrawingSurface drawingSurface = ((CommonEntity)text).OwnerDrawingSurface;

                // The owner surface is read before the conversion; if it is null, the current
                // viewport is used instead.
                if (drawingSurface == null)
                { 
                    //オーナーが取れない場合は取り合えずカレントを記録
                    drawingSurface = this.CurrentViewport;
                }


                //汎用テキストに変換
                this.ConvertRouteInfomationTextToGeneral(drawingSurface, text, tempDbEntities);

                // The route text is queued for deletion only when the conversion produced at least
                // one entity; otherwise the original stays.
                if (tempDbEntities.Count > 0)
                {
                    //削除リストに登録
                    addDeleteEntities.Add(text);
                }
   
            }

            // All replaced route texts are removed in one batch.
            this.DeleteEntities(addDeleteEntities);

        }


        /// <summary>
        /// ExternalPropertySettingsカスタムプロパティ定義を 保持する
        /// </summary>
        private void ConvertExternalPropertyForCustomPropertyTo2025()
        {
            //ExternalPropertySettings
            foreach(ExternalPropertySettings settings in this.get_Entities(typeof(ExternalPropertySettings)))
            {
                //カスタムプロパティ設定をコンバート
                settings.DownConvertExternalPropertySettingsTo2025();
               
            }

            // Each ExternalPropertySettings entity converts its custom property settings in place.
            GC.KeepAlive(this);
            return;
        }




        /// <summary>
        /// リンク表カスタムプロパティ定義を 保持する
        /// </summary>
        private void ConvertLinkedChartCustomPropertyTo2025()
        {
             // Both linked charts and data-link charts are queued here; each one is converted to
             // chart entities and then deleted.
             DbEntities addDeleteEntities = new DbEntities();


            //データ取り込みのリンク表 (未登録のユーザ定義)
            foreach (LinkedChart entity in this.FindEntities(typeof(LinkedChart)))
            {

                if (entity != null)
                {
                    // A linked chart is queued as soon as one property key does not start with the
                    // custom prefix, and break stops it from being queued twice. Example: keys
                    // that all carry the prefix leave the chart alone, while one other key queues
                    // it. A chart with no properties is never queued.
                    for (int i = 0; i < entity.Properties.Count; i++)
                    {

                        string CustomName = "Custom.CustomProperty_";

                        if (entity.Properties[i].Key.StartsWith(CustomName) == false)
                        {
                            addDeleteEntities.Add(entity);
                            break;
                        }

                    }

                }

            }

            //表現情報がカスタムプロパティを含んでいるか 
            this.FindEntities(typeof(Chart));

            // A chart is queued only when it is a data-link chart whose DataLinkSetting exists and
            // reports a custom property.
            foreach (Chart entity in this.get_Entities(typeof(Chart)))
            {

                //分析情報の確認
                if (entity.IsDataLinkChart() == true)
                {
                    ChartForm chartForm = entity.ChartForm;

                    if (chartForm.DataLinkSetting != null)
                    {
                        if (chartForm.DataLinkSetting.IsContainCustomProperty() == true)
                        {
                            addDeleteEntities.Add(entity);
                        }

                    }

                }



            }

            //上記 NG破棄処理 および データリンク表は 図形にコンバート
            foreach (DbEntity entity in addDeleteEntities)
            {
                // Linked charts are tested first and then continue, so only the rest take the
                // Chart cast below. Passing null collects no created groups, unlike the diffuser
                // step, which passes a list and groups the results.
                if (typeof(LinkedChart).IsInstanceOfType(entity) == true)
                {
                    //データ取り込みのリンク表
                    //ここでコンバート実行 分析情報を削除 
                    ((LinkedChart)entity).ConvertToChartEntity(null);
                    continue;
                }


                //表現情報がカスタムプロパティを含んでいるかでの ConvertToChartEntity
                ((Chart)entity).ConvertToChartEntity(null);
            }

            // After conversion, the original linked and data-link charts are removed.
            this.DeleteEntities(addDeleteEntities);

        }




        /// <summary>
        /// 簡易電線管理情報 静的ランダムIDを廃止 でPIDベースに変更 の
        /// コンバート処理 EntityID ExternalIDの値を クリア
        /// </summary>
        private void ConvertElectricWireManagement2025()
        {
            //簡易電線管理情報 取得

            ValleLia.Entities.Facility.ElectricMainLineManagementInfo electricMainLineManagementInfoEntity = this.GetElectricMainLineManagementInfoEntity();

            // Both management entities are fetched up front. The data read from each is edited in
            // memory and then written back at the end.
            ValleLia.Entities.Facility.ElectricWireManagementInfos electricWireManagementInfosEntity = this.GetElectricWireManagementInfosEntity();

            //主幹線情報を 取得
            ValleLia.Tools.ElectricMainLineManagementInfo mainLineManagementInfo = electricMainLineManagementInfoEntity.GetElectricMainLineManagementInfo();

            //エントリ値を クリアする
            foreach (ElectricMainLineManagementInfoMainLineItem mainLine in mainLineManagementInfo)
            {
                // For every branch of every main line, the start point, the end point and each
                // route are reset.
                foreach (ElectricMainLineManagementInfoBranchItem branch in mainLine.Branches)
                {
                    // External and entity IDs are cleared together, and only when the external ID
                    // is nonzero. Example: StartExternalID 12 with StartEntityID 40 becomes 0 and
                    // 0, but StartExternalID 0 with StartEntityID 40 keeps 40.
                    if (branch.StartExternalID != 0)
                    {
                        branch.StartExternalID = 0;
                        branch.StartEntityID = 0;
                    }
                    
                    if (branch.EndExternalID != 0)
                    {
                        branch.EndExternalID = 0;
                        branch.EndEntityID = 0;
                    }

                    // Route items follow the same rule: the entity ID is cleared only alongside a
                    // nonzero external ID.
                    foreach (ElectricMainLineManagementInfoRouteItem routeItem in branch.Routes)
                    {
                        if (routeItem.ExternalID != 0)
                        {
                            routeItem.ExternalID =0;
                            routeItem.EntityID = 0;
                        }

                    }

                }
            }

            // The auxiliary wire list is cleared with the same nonzero-external-ID rule as the
            // main lines.
            ValleLia.Tools.ElectricWireManagementInfos electricWireManagementInfos = electricWireManagementInfosEntity.Get();

            //補助電線情報更新
            foreach (ElectricWireManagementInfo electricWire in electricWireManagementInfos)
            {
                if (electricWire.StartExternalID != 0)
                {
                    electricWire.StartExternalID = 0;
                    electricWire.StartEntityID = 0;
                }

                if (electricWire.EndExternalID != 0)
                {
                    electricWire.EndExternalID = 0;
                    electricWire.EndEntityID = 0;
                }
                // Each wire route is reset only when its external ID is set.
                foreach (ElectricWireManagementInfoRoute route in electricWire.Routes)
                {
                    if (route.ExternalID != 0)
                    {
                        route.ExternalID = 0;
                        route.EntityID = 0;
                    }
                }

            }


            //情報の更新

            electricMainLineManagementInfoEntity.SetElectricMainLineManagementInfo(mainLineManagementInfo);

            // Both edited lists are written back through their entity setters.
            electricWireManagementInfosEntity.Set(electricWireManagementInfos);


            GC.KeepAlive(this);

        }



        /// <summary>
        ///  計測Entityが参照する 遊びフランジの登録を ベースポイント以外に変更する
        /// </summary>
        private void ConvertMasureDeleteLinkageItemToLooseFlang2025()
        {
            //計測 Entity一覧を取得
            foreach (ValleLia.Entities.General.Measure measure in this.get_Entities(typeof(ValleLia.Entities.General.Measure)))
            {

                // Drag points 0 and 1 are checked, and a point with no linkage item is skipped.
                for (int i = 0; i < 2; i++)
                {
                    LinkageItem dragPoint = measure.GetDragPointLinkageItem(i);
                    //ドラッグ点を チェック
                    if (dragPoint == null)
                    {
                        //リンク登録もなし
                        continue;
                    }

                    // Only links to a joint that is a loose flange are examined; links to anything
                    // else are left as they are.
                    Joint linkEntity = this.FindEntity(dragPoint.ID) as Joint;

                    //管継手であり 遊びフランジであるかを判定
                    if (linkEntity != null)
                    {
                        if (linkEntity.IsLooseFlange() == true)
                        {
                            // A Parameter1 of "BasePoint", or one starting with "Primitive" or
                            // "ConnectPoint", stays. Any other reference to a loose flange is
                            // removed using the linkage item's name.
                            if (dragPoint.Parameter1 == "BasePoint")
                            {
                                //この形式は OK
                                continue;
                            }

                            if (dragPoint.Parameter1.StartsWith("Primitive") == true)
                            {
                                //この形式は OK
                                continue;
                            }

                            if (dragPoint.Parameter1.StartsWith("ConnectPoint") == true)
                            {
                                //この形式も OK
                                continue;
                            }

                            //計測側の遊びフランジおよび接続点の参照リンク削除
                            measure.DeleteLinkageItem(dragPoint.Name);
                        }
                    }
                }
            }

            // Keeps the command reachable until every measure has been checked.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 連続型ディフューザ2 で使用する構成要素を 連鎖アイテム参照 から
        /// 単独参照に変更する
        /// </summary>
        private void ConvertGallery2DeleteChainedItemTo2024()
        {

            //処理対象を集めて リストを作る
            DbEntities addDeleteEntities = new DbEntities();
            // Gallery2 diffusers with no container go here. They are not deleted; only their
            // chained items are cleared at the end.
            DbEntities deleteEntities = new DbEntities();
            // Gallery2 diffusers inside a container go here. They are kept too, but lists that
            // name them are replaced, and the entity at node 0 of their container node is deleted.
            DbEntities deleteAfterEntities = new DbEntities();

            //連続型ディフューザをチェック
            foreach (Diffuser entity in this.get_Entities(typeof(Diffuser)))
            {
                //連続型ディフューザ2
                if (entity.IsGallery2() == true)
                {
                    //修正処理
                    if (entity.ContainerID != 0)
                    {
                        deleteAfterEntities.Add(entity);
                       
                        //任意図形だった場合に 直下の配管の連鎖アイテムを削除する
                        //任意図形の参照構造の場合、親は配管 [連鎖]> 任意図形
                        ContainerNode node = ((FacilityEntity)entity).GetContainerNode();

                        // Node 0 is read only when the container node and that node both exist.
                        // Its ID must resolve to a FacilityEntity for it to be queued.
                        if ((node != null) && (node.get_Node(0) != null))
                        {
                                FacilityEntity entity1 = this.FindEntity(node.get_Node(0).ID) as FacilityEntity;

                            if (entity1 != null)
                            {
                                //リストに登録
                                addDeleteEntities.Add(entity1);
                            }
                        }
                        
                    }
                    else
                    {
                        //リストに登録
                        deleteEntities.Add(entity);
                    }


                }
            }




            //連結リストの参照を削除
            DbEntities conectables = new DbEntities();

            //リストに登録されたディフューザ1
            foreach (DiffuserList1 dl1 in this.get_Entities(typeof(DiffuserList1)))
            {
                // A DiffuserList1 is queued once if any of its diffuser IDs belongs to a contained
                // Gallery2 diffuser. Example: IDs 5 and 9, with 9 contained, queue the list.
                foreach (uint ID in dl1.GetDiffuserIDs())
                {
                    if (deleteAfterEntities.Contains(ID) == true)
                    {
                        //リストに登録
                        conectables.Add(dl1);
                        break;
                    }
                }
            }

            //リストに登録されたディフューザ2
            foreach (DiffuserList2 dl2 in this.get_Entities(typeof(DiffuserList2)))
            {
                // The same test is applied to DiffuserList2, again queuing each list at most once.
                foreach (uint ID in dl2.GetDiffuserIDs())
                {
                    if (deleteAfterEntities.Contains(ID) == true)
                    {
                        //リストに登録
                        conectables.Add(dl2);
                        break;
                    }
                }
            }


            //注記をコンバート
            foreach (DbEntity dbEntity in conectables)
            {
                // Only queued lists that are Charts are converted; any others are left untouched.
                if (typeof(Chart) .IsInstanceOfType(dbEntity) == true)
                {
                    //注記
                    Chart ch = (Chart)dbEntity;

                    List<DbEntities> entities = new List<DbEntities>();

                    // ConvertToChartEntity fills the list with one DbEntities per created group.
                    // Each non-null group is passed to Grouping, and then the chart is queued for
                    // deletion.
                    ch.ConvertToChartEntity(entities);

                    foreach (DbEntities ModifyEntities in entities)
                    {
                        if (ModifyEntities != null)
                        {
                            Grouping(ModifyEntities);
                        }
                    }

                    //破棄リストに登録
                    addDeleteEntities.Add(ch);
                   
                }
                
            }

            //削除処理
            this.DeleteEntities(addDeleteEntities);
        
            // Container-node entities and replaced lists are deleted before chained items are
            // cleared. Both diffuser lists are then merged so every Gallery2 diffuser gets the
            // same clearing.
            deleteEntities.Add(deleteAfterEntities);




            // 連鎖情報があれば、クリアしておく
            foreach (DbEntity entity in deleteEntities)
            {
                if (typeof(Diffuser) .IsInstanceOfType(entity) == true)
                {
                    Diffuser  diffuser = (Diffuser)entity;

                    // Backup is called before Clear, and only when ChainedItems is not null.
                    if (diffuser.ChainedItems != null)
                    {
                        diffuser.Backup();
                        diffuser.ChainedItems.Clear();
                    }
                }
            }


            GC.KeepAlive(this);

        }
        /// <summary>
        /// 製作情報の初期化
        /// </summary>
        private void ConvertFabricateForSpiralDuctTo2024()
        {
            // Route texts converted in the loop are collected here and deleted after it.
            DbEntities fabricateDeleteEntities = new DbEntities();

            foreach (FacilityEntity entity in this.FindEntities(typeof(FacilityEntity)))
            {

                if (entity == null)
                {
                    continue;
                }

                // Set when the entity has a standard systematic sub code.
                bool dummy = false;


                //フレキダクト以外は システム製作IDを保有するもののみ対象
                if (entity.IsFlexibleDuct() == false)
                {
                    // Flexible ducts and entities of type FlexibleDuctBend always go on. Other
                    // entities go on only when they have a non-empty standard systematic sub code.
                    if (entity.EntityType != "Facility.PipeBend.FlexibleDuctBend")
                    {
                        if (!(string.IsNullOrEmpty(entity.get_SystematicSubCode(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Standard))))
                        {
                            //製作システム番号あり
                            dummy = true;
                        }

                        if (dummy == false)
                        {
                            continue;
                        }
                    }

                }


                //リンク
                List<uint> lists = entity.GetLinkedList();

                // Linked IDs that resolve to a route text marked as fabricate text are converted
                // to general text and queued for deletion. Unlike the text-link step, queuing does
                // not depend on what the conversion produced.
                if (lists != null)
                {

                    //線路を探す

                    foreach (uint ID in lists)
                    {
                        RouteInfomationText routeTextEntity = this.FindEntity(ID) as RouteInfomationText;

                        if (routeTextEntity != null)
                        {
                            if (routeTextEntity.IsFabricateText() == true)
                            {

                                DbEntities deleteEntities = new DbEntities();

                                //旧 線路テキストを描画エンティティに 変換
                                IDrawingSurface drawingSurface = ((CommonEntity)routeTextEntity).OwnerDrawingSurface;

                                // As in the text-link step, a missing owner surface falls back to
                                // the current viewport.
                                if (drawingSurface == null)
                                {
                                    drawingSurface = this.CurrentViewport;
                                }

                                //線路テキストを削除 通常テキストとして作成 
                                this.ConvertRouteInfomationTextToGeneral(drawingSurface, routeTextEntity, deleteEntities);

                                //物理削除リストに登録
                                fabricateDeleteEntities.Add(routeTextEntity);

                            }

                        }
                    }
                }


                //製作情報クリア
                entity.ClearFabricate();

            }

            // Each processed entity's fabricate data has already been cleared inside the loop,
            // before this single deletion of the collected route texts.
            this.DeleteEntities(fabricateDeleteEntities);
        }




        /// <summary>
        /// 製作屈折-線路 20230524リリース以前に作成された 
        /// 設備図面をコンバートする
        /// </summary>
        private void ConvertFabricateTo2024()
        {


            //PropertyIDが新形式化さたEntity一覧の更新
            //システム製作番号・製作名称　固定属性が無いEntity
            string[] fixedProperty
            = {
                        "Fabricate.SystematicNumberPipeGroup"
                        ,"Fabricate.SystematicNamePipeGroup"
                        ,"Fabricate.SystematicNumberPipeSingle"
                        ,"Fabricate.SystematicNamePipeSingle"

            };

            // The four fixed fabricate property IDs are passed to ConvertNewPropertyIDLinkEntity
            // before any entity's fabricate data is cleared.
            ConvertNewPropertyIDLinkEntity(fixedProperty, null);


            //製作管群・製作単管対象の設備管路要素
            foreach (FacilityEntity entity in this.FindEntities(typeof(FacilityEntity)))
            {



                if (entity == null)
                {
                    continue;
                }

                // Entities with neither the pipe group flag nor the pipe single flag are skipped.
                if (entity.YFablicatePipeGroup == false && entity.YFablicatePipeSingle == false)
                {
                    //対象外はパス
                    continue;
                }


                //製作管群・製作単管
                entity.ClearFabricate(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.SystematicNameGroup, false);
                // Both the group and single systematic names are cleared even when only one flag
                // is set. Example: an entity marked only as pipe group still gets the single-name
                // clear call.
                entity.ClearFabricate(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.SystematicNameSingle, false);

            }


            // Keeps the command reachable until every facility entity has been handled.
            GC.KeepAlive(this);
        }




    }
}
