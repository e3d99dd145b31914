/*
 * Supports pasting by bringing setting data from a pasted drawing into the current document held
 * in this.Database. The article mark method walks every pasted article mark setting and gathers
 * the mark and material IDs used by wires, electric wires, wire-symbol machines, article mark
 * lists and wiring-management entries in loadEntities. It reduces the setting to that range,
 * remaps construction IDs, and passes the result to an overload that shares the caller's
 * replacement dictionaries. Further methods merge custom property and zone settings, realign
 * wiring materials of cable-pipe part subsets, read electric property values with defaults, and
 * filter parts-information keys.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        #region 共通処理

        /// <summary>
        /// 張り付け時に物番を設定する
        /// </summary>
        /// <param name="entities">対象物</param>
        /// <param name="replacedArticleMarkInfoID">変換対象情報</param>
        /// <param name="replacedArticleMarkGroupID">変換対象情報</param>
        ///  <param name="replacedWiringMaterialInfoID">変換対象情報</param>
        ///  <param name="replacedConstructDivisionInfoID">変換対象情報</param>
        /// <param name="loadEntities">対象物のリストをあたるための追加情報</param>
        protected uint Paste_CreateArticleMark(DbEntities entities
            , UInt32Dictionary replacedArticleMarkInfoID
            , UInt32Dictionary replacedArticleMarkGroupID
            , UInt32Dictionary replacedWiringMaterialInfoID
            , UInt32Dictionary replacedConstructDivisionInfoID
            , ValleLia.Databases.Database loadEntities)
        {
            // Stays 0 when entities holds no ArticleMarkSetting. Otherwise it takes the
            // LoadVersion of the first setting with a non-zero version, is reused for later
            // settings, and is returned to the caller.
            var loadVersion = (uint)0;

            // Find-or-create of the target document's article mark setting. Only its Groups are
            // read below, to decide whether a group referenced by pasted data already exists in
            // the target.
            var articleMarkSetting = (Entities.Facility.ArticleMarkSetting)Database.FindEntity(typeof(Entities.Facility.ArticleMarkSetting));

            if (articleMarkSetting == null)
            {
                articleMarkSetting = (Entities.Facility.ArticleMarkSetting)Database.CreateEntity(typeof(Entities.Facility.ArticleMarkSetting));
            }

            var articleMarkSettingInfo = articleMarkSetting.Get();

            // BAO の場合はここで読み込んでいる。物番リストを張り付けた場合は閉じて開けばこの処理
            var constructSetting = (Entities.Facility.ConstructDivisionSetting)Database.FindEntity(typeof(Entities.Facility.ConstructDivisionSetting));

            // Same find-or-create pattern for the target's construct division setting. Its info is
            // passed to Convert for old data and supplies the fallback construction ID further
            // down.
            if (constructSetting == null)
            {
                constructSetting = (Entities.Facility.ConstructDivisionSetting)Database.CreateEntity(typeof(Entities.Facility.ConstructDivisionSetting));
            }

            var constructSettingInfo = constructSetting.Get();

            // Declared outside the loop, so once a non-zero fallback construction ID is found it
            // is reused for every unmapped construction ID of every pasted setting in this call.
            uint emptyID = 0;

            // Only ArticleMarkSetting entities are processed; each one runs the full gather,
            // reduce and paste sequence on its own mark list.
            foreach (DbEntity ent in entities.Values)
            {
                var markListEnt = ent as Entities.Facility.ArticleMarkSetting;

                if (markListEnt != null)
                {
                    var markList = markListEnt.Get();
                    if (loadVersion == 0)
                    {
                        loadVersion = (uint)markList.LoadVersion;
                    }

                    // Data older than version 2 is converted before any lookup. For example,
                    // LoadVersion 1 gives 1 < 2 and converts, while 2 or higher skips this block.
                    // A first LoadVersion of 0 also converts, and then a later setting may set
                    // loadVersion.
                    if (loadVersion < 2)
                    {
                        // 張り付けたデータのバージョンが古い(v9.5.00.19366以前なら１である）場合は値をコンバートする。

                        var setting = new ValleLia.Tools.ArticleMarkSetting();
                        var constSetting = new ValleLia.Tools.ConstructDivisionSetting();

                        // Both default setting files are read from the application's default local
                        // data directory. Convert receives the file-loaded article mark setting
                        // together with the target document's construct division info.
                        setting.Load(Application.Directories.DefaultLocalDataFiles + "ArticleMarkSetting.dat");
                        constSetting.Load(Application.Directories.DefaultLocalDataFiles + "ConstructDivisionSetting.dat");

                        markList.Convert(setting, constructSettingInfo);
                    }

                    // These two collections gather unique IDs from all five sources below. Every
                    // Add is guarded by Contains, so each ID appears once no matter how many
                    // entities reference it.
                    var articleMarkInfoIDs = new UInt32Collection();
                    var materialInfoIDs = new UInt32Collection();

                    // 既存物に割り当てられた物番情報を取得する
                    var targetEntities = loadEntities.FindEntities(typeof(ElWire));
                    // The three wire type queries are merged into one collection so a single loop
                    // handles them. Entities that do not cast to ElWire are skipped at the null
                    // check.
                    targetEntities.Add(loadEntities.FindEntities(typeof(ElWireOfFreeType)));
                    targetEntities.Add(loadEntities.FindEntities(typeof(ElWireOfRegularType)));

                    foreach (DbEntity targetEnt in targetEntities)
                    {
                        var wire = targetEnt as ElWire;

                        // An ArticleMarkInfoID of 0 means no mark is assigned. An ID unknown to
                        // markList gives a null info and is skipped, so it adds nothing.
                        if (wire != null && wire.ArticleMarkInfoID != 0)
                        {
                            var info = markList.Infos[wire.ArticleMarkInfoID];

                            if (info != null)
                            {
                                if (!articleMarkInfoIDs.Contains(wire.ArticleMarkInfoID))
                                {
                                    articleMarkInfoIDs.Add(wire.ArticleMarkInfoID);
                                }

                                // When the target lacks the referenced group, the whole group is
                                // pulled in. For example, a wire using mark 5 in group 3, where
                                // group 3 holds marks 5 and 6, adds 5 first. The group loop then
                                // adds 6 with its materials, and 5's materials come from the loop
                                // after this block.
                                if (!articleMarkSettingInfo.Groups.Contains(info.GroupID))
                                {
                                    foreach (var _info in markList.GetInfoList(info.GroupID))
                                    {
                                        if (!articleMarkInfoIDs.Contains(_info.ID))
                                        {
                                            articleMarkInfoIDs.Add(_info.ID);

                                            foreach (var id in _info.MaterialIDs)
                                            {
                                                if (!materialInfoIDs.Contains(id))
                                                {
                                                    materialInfoIDs.Add(id);
                                                }
                                            }
                                        }

                                        // 所属内の材料もすべて対象とする
                                    }
                                }

                                // 割り当ていている線種の材料もすべて対象とする
                                foreach (var id in info.MaterialIDs)
                                {
                                    if (!materialInfoIDs.Contains(id))
                                    {
                                        materialInfoIDs.Add(id);
                                    }
                                }
                            }
                        }
                    }

                    // Electric wire entities follow the same rules as the wires above: a non-zero
                    // known mark ID, group expansion when the target lacks the group, and the
                    // mark's own materials.
                    foreach (DbEntity wireEnt in loadEntities.FindEntities(typeof(Entities.Facility.ElectricWire)))
                    {
                        var elEnt = wireEnt as Entities.Facility.ElectricWire;

                        if (elEnt != null && elEnt.ArticleMarkInfoID != 0)
                        {
                            var info = markList.Infos[elEnt.ArticleMarkInfoID];

                            if (info != null)
                            {
                                if (!articleMarkInfoIDs.Contains(elEnt.ArticleMarkInfoID))
                                {
                                    articleMarkInfoIDs.Add(elEnt.ArticleMarkInfoID);
                                }

                                if (!articleMarkSettingInfo.Groups.Contains(info.GroupID))
                                {
                                    foreach (var _info in markList.GetInfoList(info.GroupID))
                                    {
                                        if (!articleMarkInfoIDs.Contains(_info.ID))
                                        {
                                            articleMarkInfoIDs.Add(_info.ID);

                                            foreach (var id in _info.MaterialIDs)
                                            {
                                                if (!materialInfoIDs.Contains(id))
                                                {
                                                    materialInfoIDs.Add(id);
                                                }
                                            }
                                        }

                                        // 所属内の材料もすべて対象とする
                                    }
                                }

                                // 割り当ていている線種の材料もすべて対象とする
                                foreach (var id in info.MaterialIDs)
                                {
                                    if (!materialInfoIDs.Contains(id))
                                    {
                                        materialInfoIDs.Add(id);
                                    }
                                }
                            }
                        }
                    }

                    foreach (DbEntity machineTarget in loadEntities.FindEntities(typeof(Entities.Facility.Machine)))
                    {
                        var machineEnt = machineTarget as Entities.Facility.Machine;

                        // Machines count only when they are electric wire symbols with a non-zero
                        // symbol mark ID. Their mark is then handled like a wire's.
                        if (machineEnt != null && machineEnt.IsElectricWireSymbol() && machineEnt.ElectricWireSymbolArticleMarkInfoID != 0)
                        {
                            var info = markList.Infos[machineEnt.ElectricWireSymbolArticleMarkInfoID];

                            if (info != null)
                            {
                                if (!articleMarkInfoIDs.Contains(machineEnt.ElectricWireSymbolArticleMarkInfoID))
                                {
                                    articleMarkInfoIDs.Add(machineEnt.ElectricWireSymbolArticleMarkInfoID);
                                }

                                if (!articleMarkSettingInfo.Groups.Contains(info.GroupID))
                                {
                                    foreach (var _info in markList.GetInfoList(info.GroupID))
                                    {
                                        if (!articleMarkInfoIDs.Contains(_info.ID))
                                        {
                                            articleMarkInfoIDs.Add(_info.ID);

                                            foreach (var id in _info.MaterialIDs)
                                            {
                                                if (!materialInfoIDs.Contains(id))
                                                {
                                                    materialInfoIDs.Add(id);
                                                }
                                            }
                                        }

                                        // 所属内の材料もすべて対象とする
                                    }
                                }

                                // 割り当ていている線種の材料もすべて対象とする
                                foreach (var id in info.MaterialIDs)
                                {
                                    if (!materialInfoIDs.Contains(id))
                                    {
                                        materialInfoIDs.Add(id);
                                    }
                                }
                            }
                        }
                    }


                    foreach (var markListent in loadEntities.FindEntities(typeof(Entities.General.ArticleMarkList)))
                    {
                        // Starts empty, so an entity that is not an ArticleMarkList contributes
                        // nothing. The IDs of a real list follow the same rules as wire marks, and
                        // 0 entries are skipped.
                        var articleMarkIDs = new List<uint>();

                        var articleMarkListEnt = markListent as Entities.General.ArticleMarkList;
                        if (articleMarkListEnt != null)
                        {
                            articleMarkIDs = articleMarkListEnt.ArticleMarkIDs;
                        }

                        // 図面にある物番リストに割り当てられた物番情報を取得する
                        foreach (uint id in articleMarkIDs)
                        {
                            if (id != 0)
                            {
                                var info = markList.Infos[id];

                                if (info != null)
                                {
                                    if (!articleMarkInfoIDs.Contains(id))
                                    {
                                        articleMarkInfoIDs.Add(id);
                                    }

                                    if (!articleMarkSettingInfo.Groups.Contains(info.GroupID))
                                    {
                                        foreach (var _info in markList.GetInfoList(info.GroupID))
                                        {
                                            if (!articleMarkInfoIDs.Contains(_info.ID))
                                            {
                                                articleMarkInfoIDs.Add(_info.ID);

                                                foreach (var _id in _info.MaterialIDs)
                                                {
                                                    if (!materialInfoIDs.Contains(_id))
                                                    {
                                                        materialInfoIDs.Add(_id);
                                                    }
                                                }
                                            }

                                            // 所属内の材料もすべて対象とする
                                        }
                                    }

                                    // 割り当ていている線種の材料もすべて対象とする
                                    foreach (var matID in info.MaterialIDs)
                                    {
                                        if (!materialInfoIDs.Contains(matID))
                                        {
                                            materialInfoIDs.Add(matID);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // 配線材料制御も対象
                    var electricWireManagement = loadEntities.FindEntity(typeof(Entities.Facility.ElectricWireManagementInfos)) as Entities.Facility.ElectricWireManagementInfos;

                    // Wiring-management entries contribute two ways. ArticleMarkID adds the mark
                    // and, when the target lacks its group, the group's marks and materials, but
                    // not the mark's own MaterialIDs. MaterialID adds a material directly.
                    if (electricWireManagement != null)
                    {
                        foreach (var info in electricWireManagement.Get())
                        {
                            if (info.ArticleMarkID != 0)
                            {
                                var _info = markList.Infos[info.ArticleMarkID];

                                if (_info != null)
                                {
                                    if (!articleMarkInfoIDs.Contains(info.ArticleMarkID))
                                    {
                                        articleMarkInfoIDs.Add(info.ArticleMarkID);
                                    }

                                    if (!articleMarkSettingInfo.Groups.Contains(_info.GroupID))
                                    {
                                        foreach (var __info in markList.GetInfoList(_info.GroupID))
                                        {
                                            if (!articleMarkInfoIDs.Contains(__info.ID))
                                            {
                                                articleMarkInfoIDs.Add(__info.ID);

                                                foreach (var id in __info.MaterialIDs)
                                                {
                                                    if (!materialInfoIDs.Contains(id))
                                                    {
                                                        materialInfoIDs.Add(id);
                                                    }
                                                }
                                            }

                                            // 所属内の材料もすべて対象とする
                                        }
                                    }
                                }
                            }

                            // The material ID is added only when markList resolves it to a wiring
                            // material info. Unknown or zero IDs are dropped here.
                            if (info.MaterialID != 0)
                            {
                                var _info = markList.GetWiringMaterialInfo(info.MaterialID);

                                if (_info != null)
                                {
                                    if (!materialInfoIDs.Contains(info.MaterialID))
                                    {
                                        materialInfoIDs.Add(info.MaterialID);
                                    }
                                }
                            }
                        }
                    }

                    // 取得した情報を簡略化する
                    var range = markList.GetRange(articleMarkInfoIDs);

                    // 配線材料の構成材料置き換え
                    foreach (var info in range.Infos.Values)
                    {
                        // 構成ID
                        if (!replacedConstructDivisionInfoID.ContainsKey(info.ConstructionID))
                        {
                            // Construction IDs not yet in the caller's map are all sent to one
                            // fallback ID. The fallback is the first construct division info with
                            // PatternID 1, otherwise the first info's ID, and 0 when there are no
                            // infos. For example, infos 4 (pattern 2) and 7 (pattern 1) give 7,
                            // while only 4 (pattern 2) gives 4.
                            if (emptyID == 0)
                            {
                                var firstID = (uint)0;

                                foreach (var index in constructSettingInfo.Infos.Values)
                                {
                                    if (firstID == 0)
                                    {
                                        firstID = index.ID;
                                    }

                                    if (index.PatternID == 1)
                                    {
                                        emptyID = index.ID;
                                        break;
                                    }
                                }

                                if (emptyID == 0)
                                {
                                    emptyID = firstID;
                                }
                            }

                            // The mapping is written into the caller's dictionary, so later calls
                            // reuse it. Entries the caller already placed there are kept and
                            // override the fallback.
                            replacedConstructDivisionInfoID[info.ConstructionID] = emptyID;
                        }

                        // Every info in the reduced range ends up holding a target-side
                        // construction ID, whether from the map or from the fallback.
                        info.ConstructionID = replacedConstructDivisionInfoID[info.ConstructionID];
                    }

                    // 参照している材料の置き換え
                    var materialCandidate = new WiringMaterialInfos();

                    // Every collected material ID is resolved through markList and added to the
                    // candidate list, which is then attached to the range with AddMaterialLists.
                    foreach (var id in materialInfoIDs)
                    {
                        var materialInfo = markList.GetWiringMaterialInfo(id);

                        materialCandidate.Add(materialInfo);
                    }

                    range.AddMaterialLists(materialCandidate, true);

                    bool added = false;

                    // Hands the reduced range to the overload that takes a ref flag, together with
                    // the mark, group and material replacement maps. The construct division map is
                    // not passed because it was already applied to the range above.
                    this.Paste_CreateArticleMark(range, replacedArticleMarkInfoID, replacedArticleMarkGroupID, replacedWiringMaterialInfoID, ref added);
                }
            }

            // Callers receive 0 when nothing was pasted, or the version found on the pasted
            // article mark settings.
            return loadVersion;
        }

        /// <summary>
        /// カスタムプロパティ設定情報を張り付けたときの処理。
        /// </summary>
        /// <param name="settings">張り付けるカスタムプロパティ設定情報。</param>
        protected void Paste_CustomPropertySetting(ValleLia.Tools.CustomPropertySettings settings)
        {
            // Find-or-create of the drawing's custom property settings, so the merge below always
            // has a destination.
            var setting = (Entities.Drawing.CustomPropertySettings)this.Database.FindEntity(typeof(Entities.Drawing.CustomPropertySettings));

            if (setting == null)
            {
                setting = (Entities.Drawing.CustomPropertySettings)this.Database.CreateEntity(typeof(Entities.Drawing.CustomPropertySettings));
            }

            var cps = new List<string>();

            // Settings are matched by category name plus property name. A missing pair is added.
            // An existing pair with equal content is left as it is. An existing pair with
            // different content keeps the destination's value and is recorded for the error
            // report.
            var destCps = setting.GetCustomPropertySettings();
            foreach (CustomPropertySetting newCp in settings)
            {
                if (destCps.Contains(newCp.CategoryName, newCp.PropertyName))
                {
                    if (!destCps.Find(newCp.CategoryName, newCp.PropertyName).Equals(newCp))
                    {
                        // 同じものが存在するのに内容が異なるものが張り付け対象内にある
                        cps.Add(CustomPropertySetting.ToPropertyTitle(newCp.PropertyID));
                    }
                }
                else
                {
                    destCps.Add(newCp);
                }
            }

            // The merged set is written back on every call, even when no setting was added.
            setting.SetCustomPropertySettings(destCps);

            // Conflicts are reported as one header error followed by one error per conflicting
            // property title, each indented by two spaces.
            if (cps.Count > 0)
            {
                // メッセージを出力

                Application.Message.Error("下記のカスタムプロパティの読み込みができませんでした。");

                foreach (string kCP in cps)
                {
                    Application.Message.Error("  " + kCP);
                }
            }
        }

        /// <summary>
        /// 設定ゾーン情報を張り付けたときの処理。
        /// </summary>
        /// <param name="setting">張り付けるゾーン設定情報。</param>
        protected void Paste_ZoneSetting(ValleLia.Tools.ZoneSetting setting)
        {
            // Merges into the result of Clone rather than into currentSetting, so the equality
            // check below compares the merged result with the database's zone setting.
            var currentSetting = this.Database.ZoneSetting;
            var newSetting = currentSetting.Clone();

            newSetting.Marge(setting, false);

            var tartgetSetting = this.Database.ZoneSetting;

            // When the merge changes nothing, the method returns before touching the zone settings
            // entity.
            if (newSetting.Equals(tartgetSetting))
            {
                // 変わりなし
                return;
            }

            // The merged setting is stored through the zone settings entity, with the same false
            // flag as the merge.
            var ent = this.GetZoneSettingsEntity();


            ent.Set(newSetting, false);
        }

        /// <summary>
        /// 部材に設定した配線材料が失われないように制御を行う
        /// </summary>
        /// <param name="oldFacilityEntities">基になった図面の部材一覧</param>
        /// <param name="replacedInfo">置き換え前と置き換え後のID一覧</param>
        /// <param name="newEntities">先の図面で読み込んだ部材一覧</param>
        /// <param name="articleMarkSettingEnt">一意化する物番一覧</param>
        protected void Paste_ReflectWiringMaterialByPartsSubSet(
            DbEntities oldFacilityEntities
            , ReplacedInformation replacedInfo
            , DbEntities newEntities
            , Entities.Facility.ArticleMarkSetting articleMarkSettingEnt)
        {
            // 張り付けた図面の部材が持っている情報を確認する

            if (oldFacilityEntities != null && oldFacilityEntities.Count != 0 && replacedInfo != null && articleMarkSettingEnt != null)
            {
                // Nothing happens unless there are old entities, a replacement map and an article
                // mark setting whose material candidate list exists.
                var ms = articleMarkSettingEnt.Get();

                if (ms != null && ms.MaterialCandidate != null)
                {
                    // Built lazily from newEntities and then shared by every reflect call in this
                    // run. It holds only entities whose exact type is Container, so subclasses are
                    // excluded by the GetType comparison.
                    DbEntities containers = null;

                    var count = 0;

                    // Only cable-pipe part subsets from the source drawing are checked. Each is
                    // mapped through replacedInfo to its pasted copy in this.Database, and that
                    // copy must also be a cable pipe.
                    foreach (var ent in oldFacilityEntities.Values)
                    {
                        var sEver = ent as Entities.Facility.PartsSubSet;
                        if (sEver != null && sEver.IsElCablePipe())
                        {
                            // 図面内の新番が同じかもしれないので、ディクショナリから値を取得して、図面にある部材の内容を確認する

                            var newID = replacedInfo.GetNewID(sEver.ID);
                            var entity = this.Database.FindEntity(newID);
                            var pEver = entity as Entities.Facility.PartsSubSet;

                            if (pEver != null && pEver.IsElCablePipe())
                            {
                                var mat = pEver.GetWiringMaterial();

                                if (mat != null)
                                {
                                    // The pasted material is looked up by kind ID, group name and
                                    // material name. Not found: it is registered and counted.
                                    // Found but different: the part takes the registered material.
                                    // Found and equal: the source part's material is compared
                                    // next.
                                    var materialInfo = ms.MaterialCandidate.FindInfo(mat.KindID, mat.GroupName, mat.MaterialName);

                                    if (materialInfo == null)
                                    {
                                        // 組み合わせが見つからなかったので新たに登録する。

                                        mat.ID = 0;
                                        // The ID is cleared before Add, and the value Add returns
                                        // becomes the material's ID, which is then written back to
                                        // the part.
                                        mat.ID = ms.MaterialCandidate.Add(mat);

                                        pEver.SetWiringMaterial(mat);

                                        count++;
                                    }
                                    else if (!mat.Equals(materialInfo))
                                    {
                                        // 置き換える
                                        if (containers == null)
                                        {
                                            containers = new DbEntities();

                                            foreach (var ent1 in newEntities.Values)
                                            {
                                                if (ent1.GetType() == typeof(Container))
                                                {
                                                    containers.Add(ent1);
                                                }
                                            }
                                        }

                                        pEver.ReflectWiringMaterial(materialInfo, containers);
                                    }
                                    else
                                    {
                                        // The source material's ID is overwritten with the pasted
                                        // one before comparing, so any difference found cannot
                                        // come from the ID. Only then is the pasted material
                                        // reflected, with the false flag.
                                        var info = sEver.GetWiringMaterial();

                                        if (info != null)
                                        {
                                            // 変化なし

                                            info.ID = mat.ID;

                                            if (!mat.Equals(info))
                                            {
                                                // 物を置き換える
                                                if (containers == null)
                                                {
                                                    containers = new DbEntities();

                                                    foreach (var ent1 in newEntities.Values)
                                                    {
                                                        if (ent1.GetType() == typeof(Container))
                                                        {
                                                            containers.Add(ent1);
                                                        }
                                                    }
                                                }

                                                pEver.ReflectWiringMaterial(mat, false, containers);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The candidate list is written back to the setting entity only when at least
                    // one new material was registered.
                    if (count > 0)
                    {
                        articleMarkSettingEnt.Set(ms.MaterialCandidate);
                    }
                }
            }
        }

        #endregion

        #region 「受電設備をつくる」で利用参照先を変更する。

        /// <summary>
        /// 工事部材一覧から受益悼を変更するのに必要な情報をアイテムから取り出す
        /// </summary>
        /// <returns>キーと初期値一覧</returns>
        static Tuple<string, string>[] ChangeParts_GetElectricPropertyKeyAndDefaultValues(PartsItem partsItem)
        {
            // A new array of 14 key/default pairs is built on each call, so callers may modify the
            // result. Boolean defaults come from bool.ToString and are "False" or "True".
            var keyAndDefaultValues = new Tuple<string, string>[]
            {
            new Tuple<string, string>("電気_配線余長", "0"),
            new Tuple<string, string>("電気_負荷容量[VA]", "0"),
            new Tuple<string, string>("電気_負荷容量[kW]", "0"),
            new Tuple<string, string>("ElAppliances.BlinkPartition", ""),
            new Tuple<string, string>("電気_移動方法", false.ToString()),
            new Tuple<string, string>("電気_自動オフセット", true.ToString()),
            new Tuple<string, string>("UseElLoadCapacityW", false.ToString()),
            new Tuple<string, string>("UseElLoadCapacityKVA", false.ToString()),
            new Tuple<string, string>("電気_相", ""),
            new Tuple<string, string>("電気_電圧[V]", "0"),
            new Tuple<string, string>("電気_運転時の定格電流[A]", "0"),
            new Tuple<string, string>("電気_運転時の最大電流[A]", "0"),
            new Tuple<string, string>("電気_始動方式_工事区分", ""),
            new Tuple<string, string>("電気_始動方式", "")
            };

            // Order is preserved and each pair is replaced in place only when the item has the
            // property. For example, an item whose "電気_電圧[V]" value is "200" yields that pair with
            // "200", while every other key keeps its default.
            for (var index = 0; index < keyAndDefaultValues.Length; index++)
            {
                var keyAndDefault = keyAndDefaultValues[index];

                var value = (string)null;

                if (partsItem.TryGetPropertyValue(keyAndDefault.Item1, ref value))
                {
                    keyAndDefaultValues[index] = new Tuple<string, string>(keyAndDefault.Item1, value);
                }
            }

            return keyAndDefaultValues;
        }

        /// <summary>
        /// プロパティ名無いのキーかどうかを判定する。
        /// </summary>
        internal static bool IsPartsInformationKey(string key)
        {
            // Returns false for the five exact keys checked here and for any key with the
            // case-sensitive prefix "Lp_", and true for every other key, including an empty
            // string. A null key passes the equality checks and then throws at StartsWith.
            if (key == "名称" || key == "型番")
            {
                return false;
            }

            if (key == "PartsCode" || key == "PartsSubCode")
            {
                return false;
            }

            if (key == "PartsStemCode")
            {
                return false;
            }

            if (key.StartsWith("Lp_"))
            {
                // 構造部材
                return false;
            }

            return true;
        }
        #endregion
    }
}
