/*
 * Upgrades drawing data saved by older program versions, with a separate renaming table for parts
 * subset names. Each version step (0.800.C, 0.800.E, 0.800.F, 0.801.0, and a dispatcher for
 * pre-2023 versions up to 0x09000010) has three entry points. The DatabaseConvert entry point
 * scans the whole open database with FindEntities. The CompositeDrawing and LibraryPaste entry
 * points receive only the newly added entities. The entry points just route entity collections to
 * per-feature converters, which filter by type, skip entities that don't apply, and hand the real
 * edit to the entity, its container or the document settings. Document settings, interference
 * entities, duct edge flange scales and machine layer keys are changed only on the DatabaseConvert
 * path.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using BeamPenetrationArea = ValleLia.Entities.Architecture.BeamPenetrationArea;

namespace ValleLia.Commands
{
    /// <summary>
    /// 処理
    /// </summary>
    public abstract partial class Command
    {
        #region メンバー関数

        /// <summary>
        /// パーツサブセット名称の変換
        /// </summary>
        /// <param name="documentSettings">文書設定</param>
        private void ConvertPartsSubSet08000007(SettingsProvider documentSettings)
        {
            // Builds an old-name to new-name map for parts subsets and hands it to
            // ConvertPartsSubSetBase together with the document settings.
            Dictionary<string, string> conversionTable = new Dictionary<string, string>();

            // Most new names here are also old names in another entry, so the table moves each
            // name one step along a chain. A name must be converted once, not repeatedly: for
            // example, 雨水ハイパーRD+EF継手 becomes エスロハイパーAW高圧消火管+EF継手, and a second pass would turn
            // that into the next name in the chain. The indexer overwrites on a duplicate key, so
            // a repeated key keeps only its last value.
            conversionTable["エスロハイパーAW+EF継手"] = "建築設備用ポリエチレンパイプ(受口付)+EF継手";
            conversionTable["エスロハイパーAW(EF受口付)+EF継手"] = "エスロハイパーAW+EF継手";
            conversionTable["エスロハイパーAW(AW受口付)+EF継手"] = "エスロハイパーAW(EF受口付)+EF継手";
            conversionTable["エスロハイパーAWHP+EF継手"] = "エスロハイパーAW(AW受口付)+EF継手";
            conversionTable["エスロハイパーAWHP(受口付)+EF継手"] = "エスロハイパーAWHP+EF継手";
            conversionTable["クウチョウハイパーCH+EF継手"] = "エスロハイパーAWHP(受口付)+EF継手";
            conversionTable["クウチョウハイパーCH(受口付)+EF継手"] = "クウチョウハイパーCH+EF継手";
            conversionTable["エスロハイパーAW消火管+EF継手"] = "クウチョウハイパーCH(受口付)+EF継手";
            conversionTable["エスロハイパーAW消火管(受口付)+EF継手"] = "エスロハイパーAW消火管+EF継手";
            conversionTable["エスロハイパーAW高圧消火管+EF継手"] = "エスロハイパーAW消火管(受口付)+EF継手";
            conversionTable["雨水ハイパーRD+EF継手"] = "エスロハイパーAW高圧消火管+EF継手";

            this.ConvertPartsSubSetBase(documentSettings, conversionTable);
        }

        /// <summary>
        /// 図面データの変換 (Version : 0.800.C)
        /// </summary>
        private void ConvertDrawing0800000CForDatabaseConvert(Command.DatabaseConvertOpenMode openMode)
        {
            // Design symbols are converted before chamber insulation; the two steps touch
            // different entity types, so the order doesn't change the result. GC.KeepAlive(this)
            // only keeps this instance reachable up to that point and has no effect on the data.
            ConvertDesignSymbol0800000C(FindEntities(typeof(FacilityEntity)));
            ConvertChamberInsulation0800000C(FindEntities(typeof(Chamber)));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面データの変換 (Version : 0.800.C)
        /// </summary>
        private void ConvertDrawing0800000CForCompositeDrawing(DbEntities newEntities, Database loadDatabase)
        {
            this.ConvertDesignSymbol0800000C(newEntities);
            // Only the design symbol step is limited to the new entities. Insulation is
            // recalculated for every Chamber in the database, including ones that were already
            // there before the merge.
            this.ConvertChamberInsulation0800000C(FindEntities(typeof(Chamber)));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面データの変換 (Version : 0.800.C)
        /// </summary>
        private void ConvertDrawing0800000CForLibraryPaste(DbEntities newEntities)
        {
            this.ConvertDesignSymbol0800000C(newEntities);
            // As in the composite case, the chamber step uses FindEntities, so it covers every
            // Chamber in the database and not just the pasted ones.
            this.ConvertChamberInsulation0800000C(FindEntities(typeof(Chamber)));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図記号データ変換
        /// </summary>
        /// <param name="entities">エンティティ集合</param>
        private void ConvertDesignSymbol0800000C(DbEntities entities)
        {
            // Entities of any other type, deleted entities and facility entities that aren't
            // design symbols are left unchanged.
            foreach (DbEntity entity in entities)
            {
                if (entity is FacilityEntity item && !item.IsStatusDelete && item.IsDesignSymbol())
                {
                    // 記号プロパティをリセットする
                    item.ResetPropertyValue("記号");
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 保温厚データ変換
        /// </summary>
        /// <param name="entities">エンティティ集合</param>
        private void ConvertChamberInsulation0800000C(DbEntities entities)
        {
            // The caller is expected to pass only Chambers. A non-Chamber trips the assert in
            // debug builds and is simply skipped in release builds.
            foreach (DbEntity element in entities)
            {
                Chamber? item = element as Chamber;
                if (item == null)
                {
                    Debug.Assert(false);
                    continue;
                }

                if (item.IsStatusDelete)
                {
                    continue;
                }

                // Chambers without the insulation property enabled keep their stored thickness
                // untouched.
                if (!item.EnablePropertyInsulation)
                {
                    continue;
                }

                // 保温厚を再計算する
                // 再計算に向けて一旦値を異なる値にすることで確実に再計算させる
                double insulationBase = item.InsulationThickness;
                // The original value is restored in the very next step, so after a successful pass
                // the stored thickness is unchanged. Only the recalculation that the setter
                // performs is new.
                item.InsulationThickness = -1;
                item.InsulationThickness = insulationBase;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面データの変換 (Version : 0.800.E)
        /// </summary>
        private void ConvertDrawing0800000EForDatabaseConvert(Command.DatabaseConvertOpenMode openMode)
        {
            // The cell list step runs before the purpose step. Each step filters its own type, so
            // either step can get the whole database or only the new entities.
            this.ConvertCellList0800000E(FindEntities(typeof(CellList)));
            this.ConvertPurpose0800000E(FindEntities(typeof(Purpose)));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面データの変換 (Version : 0.800.E)
        /// </summary>
        private void ConvertDrawing0800000EForCompositeDrawing(DbEntities newEntities, Database loadDatabase)
        {
            // Unlike the database path, both steps receive only the new entities, so existing cell
            // lists and purposes are left alone.
            this.ConvertCellList0800000E(newEntities);
            this.ConvertPurpose0800000E(newEntities);
        }

        /// <summary>
        /// 図面データの変換 (Version : 0.800.E)
        /// </summary>
        private void ConvertDrawing0800000EForLibraryPaste(DbEntities newEntities)
        {
            this.ConvertCellList0800000E(newEntities);
            this.ConvertPurpose0800000E(newEntities);
        }

        /// <summary>
        /// 表項目変換
        /// </summary>
        /// <param name="entities">エンティティ集合</param>
        private void ConvertCellList0800000E(DbEntities entities)
        {
            // Entities that aren't CellList become null through the as-cast, and the ?. call skips
            // them.
            foreach (DbEntity element in entities)
            {
                CellList? cellList = element as CellList;
                cellList?.Convert0800000E();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 用途表示変換
        /// </summary>
        /// <param name="entities">エンティティ集合</param>
        private void ConvertPurpose0800000E(DbEntities entities)
        {
            foreach (DbEntity element in entities)
            {
                Purpose? purpose = element as Purpose;
                if (purpose != null)
                {
                    // The actual upgrade lives in Purpose.EntityConvert0800000E; this loop only
                    // selects the Purpose entities.
                    purpose.EntityConvert0800000E();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面データの変換 (Version : 0.800.F)
        /// </summary>
        private void ConvertDrawing0800000FForDatabaseConvert(Command.DatabaseConvertOpenMode openMode)
        {
            // The candidate set is every FacilityEntity in the database; the filtering happens in
            // ConvertDesignSymbol0800000F.
            this.ConvertDesignSymbol0800000F(FindEntities(typeof(FacilityEntity)));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面データの変換 (Version : 0.800.F)
        /// </summary>
        private void ConvertDrawing0800000FForCompositeDrawing(DbEntities newEntities, Database loadDatabase)
        {
            this.ConvertDesignSymbol0800000F(newEntities);
        }

        /// <summary>
        /// 図面データの変換 (Version : 0.800.F)
        /// </summary>
        private void ConvertDrawing0800000FForLibraryPaste(DbEntities newEntities)
        {
            this.ConvertDesignSymbol0800000F(newEntities);
        }

        /// <summary>
        /// 図記号データ変換
        /// </summary>
        /// <param name="entities">エンティティ集合</param>
        private void ConvertDesignSymbol0800000F(DbEntities entities)
        {
            // Unlike the 0.800.C pass, this pass doesn't check IsStatusDelete. It targets entities
            // that are design symbols and actually hold a DesignSymbolName property.
            foreach (DbEntity element in entities)
            {
                FacilityEntity? item = element as FacilityEntity;
                if (item == null)
                {
                    continue;
                }

                if (!item.IsDesignSymbol())
                {
                    continue;
                }

                // Without this check, ResetPropertyValue would be called on entities that lack the
                // property.
                if (!item.ContainsProperty("DesignSymbolName"))
                {
                    continue;
                }

                // バックアップを取る
                item.Backup(true);

                // 記号プロパティをリセットする
                item.ResetPropertyValue("DesignSymbolName");
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 2023年より前の図面データの変換
        /// </summary>
        /// <param name="version">バージョン</param>
        /// <param name="openMode">開くモード</param>
        private void ConvertDrawingBefore2023ForDatabaseConvert(uint version, Command.DatabaseConvertOpenMode openMode)
        {
            // The checks are independent ifs, not else-ifs, so an old drawing passes through every
            // later step in ascending order. For example, version 0x09000005 skips the first two
            // steps and runs the 0x09000007 and 0x09000010 steps, in that order.
            if (version < (uint)0x08010000)
            {
                ConvertDrawing08010000ForDatabaseConvert(openMode);
            }

            if (version < (uint)0x09000002)
            {
                ConvertDrawing09000002ForDatabaseConvert(openMode);
            }

            if (version < (uint)0x09000007)
            {
                ConvertDrawing09000007ForDatabaseConvert(openMode);
            }

            if (version < (uint)0x09000010)
            {
                ConvertDrawing09000010ForDatabaseConvert(openMode);
            }
        }

        /// <summary>
        /// 2023年より前の図面データの変換
        /// </summary>
        /// <param name="version">バージョン</param>
        /// <param name="newEntities">新しいエンティティ集合</param>
        /// <param name="loadDatabase">新しいデータベース</param>
        private void ConvertDrawingBefore2023ForCompositeDrawing(uint version, DbEntities newEntities, Database loadDatabase)
        {
            // Uses the same strict less-than gates as the database path, so a drawing already at a
            // threshold version skips that step.
            if (version < (uint)0x08010000)
            {
                this.ConvertDrawing08010000ForCompositeDrawing(newEntities, loadDatabase);
            }

            if (version < (uint)0x09000002)
            {
                ConvertDrawing09000002ForCompositeDrawing(newEntities, loadDatabase);
            }

            if (version < (uint)0x09000007)
            {
                // The 0x09000007 step is written out inline here as circle duct size conversion
                // followed by elbow pipe bend hiding, both limited to the new entities.
                this.ConvertCircleDuctSize09000007(newEntities);
                this.ConvertElPipeBendSingleHide09000007(newEntities);
            }

            // 0009000010 パーツサブセットのサブセットID付与(複合図面)
            if (version < (uint)0x09000010)
            {
                // This step takes every PartsSubSet in the database from FindEntities, not only
                // the new entities.
                this.ConvertSubsetID09000010(FindEntities(typeof(PartsSubSet)));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 2023年より前の図面データの変換
        /// </summary>
        /// <param name="version">バージョン</param>
        /// <param name="newEntities">新しいエンティティ集合</param>
        private void ConvertDrawingBefore2023ForLibraryPaste(uint version, DbEntities newEntities)
        {
            // The library paste path stops at 0x09000007; no subset ID step follows.
            if (version < (uint)0x08010000)
            {
                this.ConvertDrawing08010000ForLibraryPaste(newEntities);
            }

            if (version < (uint)0x09000002)
            {
                ConvertDrawing09000002ForLibraryPaste(newEntities);
            }

            if (version < (uint)0x09000007)
            {
                // The same two 0x09000007 conversions as in the composite path, in the same order.
                this.ConvertCircleDuctSize09000007(newEntities);
                this.ConvertElPipeBendSingleHide09000007(newEntities);
            }
        }

        /// <summary>
        /// 図面データの変換 (Version : 0.801.0)
        /// </summary>
        private void ConvertDrawing08010000ForDatabaseConvert(Command.DatabaseConvertOpenMode openMode)
        {
            // Steps run in a fixed order. The interference steps depend on openMode, and
            // DeleteNotUsedInterferenceExclude comes last, after the interference entities have
            // been rebuilt.
            ConvertPartsSubSetSetCutLength08010000(FindEntities(typeof(PartsSubSet)));
            ConvertDrawingExpressSetting08010000();
            ConvertRectDuctElbow08010000(FindEntities(typeof(DuctJoint)));
            ConvertDamper08010000(FindEntities(typeof(Damper)));
            // Zero-vector chained items, beam penetration links and sleeve links are converted
            // only when openMode is Normal; any other mode skips all three.
            if (openMode == Command.DatabaseConvertOpenMode.Normal)
            {
                ConvertZeroVectorChainedItem08010000(FindEntities(typeof(FacilityEntity)));
                ConvertInterferenceBeamPenetrationArea08010000(FindEntities(typeof(BeamPenetrationArea)));
                ConvertInterferenceSleeveReAddLinkageItem08010000();
            }
            ConvertRefrigerantSizeNameRouteInformationText08010000(FindEntities(typeof(RouteInfomationText)));
            ConvertExternalPropertySettings08010000(FindEntities(typeof(Entities.Drawing.ExternalPropertySettings)));
            ConvertBoardManagementInfo08010000(FindEntities(typeof(Entities.Facility.ElectricBoardManagementInfo)));
            ConvertBoardTypeSetting08010000(FindEntities(typeof(Entities.Facility.ElectricBoardTypeSetting)));
            ConvertEdgeFlangeSize08010000();
            ConvertMachineLayer08010000();
            ConvertDummyGetForEmergencyLightingData08010000();

            // 使用されていない干渉除外登録を削除
            DeleteNotUsedInterferenceExclude();
        }

        /// <summary>
        /// 図面データの変換 (Version : 0.801.0)
        /// </summary>
        private void ConvertDrawing08010000ForCompositeDrawing(DbEntities newEntities, Database loadDatabase)
        {
            // Runs six of the database steps on the new entities only. Settings, interference,
            // board, edge flange and layer conversions are left out here.
            ConvertPartsSubSetSetCutLength08010000(newEntities);
            this.ConvertRectDuctElbow08010000(newEntities);
            this.ConvertDamper08010000(newEntities);
            this.ConvertZeroVectorChainedItem08010000(newEntities);
            ConvertRefrigerantSizeNameRouteInformationText08010000(newEntities);
            this.ConvertExternalPropertySettings08010000(newEntities);
        }

        /// <summary>
        /// 図面データの変換 (Version : 0.801.0)
        /// </summary>
        private void ConvertDrawing08010000ForLibraryPaste(DbEntities newEntities)
        {
            // Same six steps and order as the composite drawing path.
            ConvertPartsSubSetSetCutLength08010000(newEntities);
            this.ConvertRectDuctElbow08010000(newEntities);
            this.ConvertDamper08010000(newEntities);
            this.ConvertZeroVectorChainedItem08010000(newEntities);
            ConvertRefrigerantSizeNameRouteInformationText08010000(newEntities);
            this.ConvertExternalPropertySettings08010000(newEntities);
        }

        /// <summary>
        /// パーツサブセットの切断長の変換
        /// </summary>
        /// <param name="entities">エンティティ集合</param>
        private void ConvertPartsSubSetSetCutLength08010000(DbEntities entities)
        {
            foreach (DbEntity element in entities)
            {
                PartsSubSet? item = element as PartsSubSet;
                if (item == null)
                {
                    continue;
                }
                // The cut length upgrade is done by PartsSubSet.EntityConvert08010000; this loop
                // only filters by type.
                item.EntityConvert08010000();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面表示設定の変換
        /// </summary>
        private void ConvertDrawingExpressSetting08010000()
        {
            // database must already be set. The ! operator only silences the nullable warning, so
            // a null database throws when Settings is read.
            SettingsProvider documentSettings = database!.Settings;
            GC.KeepAlive(this);
            // Writes false to this one document-level flag, whatever value it held before.
            documentSettings.set_Boolean("StaticSettings.Facility.CheckApertureDisplayOfCrossMark", false);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 角ダクトエルボのプロパティ変換
        /// </summary>
        /// <param name="entities">エンティティ集合</param>
        private void ConvertRectDuctElbow08010000(DbEntities entities)
        {
            foreach (DbEntity element in entities)
            {
                DuctJoint? item = element as DuctJoint;
                // Only elbow joints are converted. For non-elbow DuctJoints the else branch runs
                // but the assert still holds; it fails only for entities that aren't DuctJoints.
                if (item != null && item.IsElbow())
                {
                    item.ConvertElbow08010000();
                }
                else
                {
                    Debug.Assert(item != null);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ダンパーのプロパティ変換
        /// </summary>
        /// <param name="entities">エンティティ集合</param>
        private void ConvertDamper08010000(DbEntities entities)
        {
            // Groups the entities by owning container ID, so each container converts its dampers
            // in one call.
            Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(entities);
            foreach (uint containerID in containerEntities.Keys)
            {
                // A container ID that doesn't resolve to a Container is skipped, and its dampers
                // stay unconverted.
                Container? container = FindEntity(containerID) as Container;
                if (container != null)
                {
                    container.ConvertDamper08010000(containerEntities[containerID]);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// [干渉]梁貫通予定への変換
        /// </summary>
        /// <param name="entities">梁貫通予定集合</param>
        private void ConvertInterferenceBeamPenetrationArea08010000(DbEntities entities)
        {
            // 梁貫通予定を収集
            List<BeamPenetrationArea> items = new List<BeamPenetrationArea>();

            // Non-BeamPenetrationArea entries are dropped before any interference entity is
            // created.
            foreach (DbEntity element in entities)
            {
                BeamPenetrationArea? item = element as BeamPenetrationArea;
                if (item == null)
                {
                    continue;
                }
                items.Add(item);
            }

            // 梁貫通予定が存在しない
            if (items.Count == 0)
            {
                // With no beam penetration areas, no InterferenceBeamPenetrationArea is created at
                // all.
                GC.KeepAlive(this);
                return;
            }
            // A single new interference entity gathers every area as a linkage item. The key for
            // each link is the name PrmName.get_InterferenceTagets returns for the area's ID.
            InterferenceBeamPenetrationArea penetrationText = (InterferenceBeamPenetrationArea)CreateEntity(typeof(InterferenceBeamPenetrationArea));

            foreach (BeamPenetrationArea element in items)
            {
                string interferenceTagetName = PrmName.get_InterferenceTagets((int)element.ID);
                penetrationText.AddLinkageItem(interferenceTagetName, element, null, null);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// スリーブ復元の再リンク情報の変換
        /// </summary>
        private void ConvertInterferenceSleeveReAddLinkageItem08010000()
        {
            // 既存の干渉スリーブを削除する
            foreach (DbEntity element in FindEntities(typeof(InterferenceSleeve)))
            {
                // The old sleeves are removed first, so the sleeve created below is the only one
                // that holds links. Links are cleared before Delete so that no deleted sleeve
                // still refers to a live sleeve.
                InterferenceSleeve? oldSleeveText = element as InterferenceSleeve;
                if (oldSleeveText == null)
                {
                    continue;
                }

                oldSleeveText.ClearLinkageItem();
                oldSleeveText.Delete();
            }

            DbEntities? entities = FindEntities(typeof(ISleeve));
            // Only a null result returns early. An empty, non-null collection still creates a new
            // InterferenceSleeve, which then has no links.
            if (entities == null)
            {
                GC.KeepAlive(this);
                return;
            }

            InterferenceSleeve sleeveText = (InterferenceSleeve)CreateEntity(typeof(InterferenceSleeve));
            foreach (ISleeve element in entities)
            {
                // Each ISleeve is expected to be either a SleeveCylinder or a SleeveCube.
                SleeveCylinder? sleeveCylinder = element as SleeveCylinder;
                if (sleeveCylinder != null)
                {
                    string interferenceTagetName = PrmName.get_InterferenceTagets((int)sleeveCylinder.ID);
                    sleeveText.AddLinkageItem(interferenceTagetName, sleeveCylinder, null, null);
                }
                else
                {
                    // This direct cast throws InvalidCastException for any ISleeve that is neither
                    // a cylinder nor a cube.
                    SleeveCube? sleeveCube = (SleeveCube)element;
                    string interferenceTagetName = PrmName.get_InterferenceTagets((int)sleeveCube.ID);
                    sleeveText.AddLinkageItem(interferenceTagetName, sleeveCube, null, null);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// チェーンアイテムの変換
        /// </summary>
        /// <param name="entities">エンティティ集合</param>
        private void ConvertZeroVectorChainedItem08010000(DbEntities entities)
        {
            foreach (DbEntity element in entities)
            {
                FacilityEntity? entity = element as FacilityEntity;
                if (entity == null)
                {
                    continue;
                }
                // FacilityEntity.ConvertZeroVectorChainedItem08010000 does the actual conversion
                // for each facility entity.
                entity.ConvertZeroVectorChainedItem08010000();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 系統情報文字用の冷媒配管口径名変換
        /// </summary>
        /// <param name="entities">エンティティ集合</param>
        private void ConvertRefrigerantSizeNameRouteInformationText08010000(DbEntities entities)
        {
            foreach (DbEntity element in entities)
            {
                RouteInfomationText? entity = element as RouteInfomationText;
                if (entity != null)
                {
                    // Only RouteInfomationText entries are converted; all other types pass through
                    // untouched.
                    entity.ConvertRefrigerantSizeName08010000();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 外部プロパティ設定の変換
        /// </summary>
        /// <param name="entities">エンティティ集合</param>
        private void ConvertExternalPropertySettings08010000(DbEntities entities)
        {
            foreach (DbEntity element in entities)
            {
                Entities.Drawing.ExternalPropertySettings? entity = element as Entities.Drawing.ExternalPropertySettings;
                if (entity != null)
                {
                    // Each ExternalPropertySettings entity converts itself; this loop only selects
                    // them.
                    entity.ConvertExternalPropertySettings08010000();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 分電盤・制御盤設定の初期値の変換
        /// </summary>
        /// <param name="entities">エンティティ集合</param>
        private void ConvertBoardTypeSetting08010000(DbEntities entities)
        {
            foreach (DbEntity element in entities)
            {
                Entities.Facility.ElectricBoardTypeSetting? entity = element as Entities.Facility.ElectricBoardTypeSetting;
                if (entity != null)
                {
                    // The setting is read once with Get, every matching secondary item is edited,
                    // and the result is written back once with Set.
                    Tools.ElectricBoardTypeSetting setting = entity.Get();
                    foreach (ElectricBoardTypeSettingTypeInfo typeInfo in setting.TypeList)
                    {
                        foreach (ElectricBoardTypeSettingSecondaryItemInfo secondaryItem in typeInfo.SecondaryItemList)
                        {
                            // Only the Panel and ElecMachine item types are changed to None; all
                            // other item types keep their value.
                            if (secondaryItem.ItemType == ElectricBoardTypeSettingSecondaryItemType.Panel
                                || secondaryItem.ItemType == ElectricBoardTypeSettingSecondaryItemType.ElecMachine)
                            {
                                // 二次側項目の種類をなしに変更
                                secondaryItem.ItemType = ElectricBoardTypeSettingSecondaryItemType.None;
                            }
                        }
                    }
                    entity.Set(setting);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ダクト端部フランジの表示サイズの変換
        /// </summary>
        private void ConvertEdgeFlangeSize08010000()
        {
            // Without a SingleLineSetting entity, or if its Get returns null, nothing is
            // converted, including the duct joints.
            Entities.Facility.SingleLineSetting? setting = FindEntity(typeof(Entities.Facility.SingleLineSetting)) as Entities.Facility.SingleLineSetting;
            if (setting == null)
            {
                GC.KeepAlive(this);
                return;
            }
            Tools.SingleLineSetting setting2 = setting.Get();
            if (setting2 == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // スパイラルのサイズを元に端部フランジのサイズを作成
            SingleLinePurposeSymbolSize sizeSpiral = setting2.PurposeSymbolSizeSpiral;
            // Both edge flange tables are derived from the spiral table by multiplying all eleven
            // scale slots by a fixed factor. For example, a spiral value of 7 gives 15 for the
            // flange size and 2.5 for the flange distance.
            ConvertEdgeFlangeSize08010000_CopyConvertSize(setting2.PurposeSymbolSizeDuctEdgeFlangeSize, sizeSpiral, 2.142857142857143);
            ConvertEdgeFlangeSize08010000_CopyConvertSize(setting2.PurposeSymbolSizeDuctEdgeFlangeDistance, sizeSpiral, 0.35714285714285715);
            // setting2 is written back here but is also used below. The loop therefore reads the
            // newly derived edge flange distance table, not the old one.
            setting.Set(setting2);

            // ダクト継手の変換
            foreach (DbEntity element in FindEntities(typeof(DuctJoint)))
            {
                DuctJoint? item = element as DuctJoint;
                if (item == null)
                {
                    continue;
                }

                // Only edge flange and woven wire end joints are converted.
                if (!item.IsEdgeFlange() && !item.IsEdgeWovenWire())
                {
                    continue;
                }

                // バックアップを取る
                item.Backup(true);

                // 用途の取得
                Purpose? purpose = FindEntity(item.PurposeID) as Purpose;
                // A joint with no Purpose or no symbol size has already been backed up, but its
                // scales are left exactly as they were.
                if (purpose == null)
                {
                    continue;
                }

                // 継手記号のサイズを取得
                SingleLinePurposeSymbolSize? size = setting2.get_PurposeSymbolSize(purpose.JointMarkSubSet);
                if (size == null)
                {
                    continue;
                }

                // 元の縮尺を保存してリセットする
                double singleScaleBase = item.SingleScale;
                // The joint-wide scale is reset to 1.0, and its old value is folded into each
                // viewport's own scale below. For example, a base of 2 and a viewport scale of 1.5
                // give a per-viewport scale of 3.
                item.SingleScale = 1.0;

                // ビューポートごとに変換する
                foreach (Drawing.Viewport viewport in Viewports.Values)
                {
                    // 対象外のビューポートは処理しない
                    if (viewport.ID >= (uint)0x80000000)
                    {
                        // Viewports with an ID of 0x80000000 or higher are skipped and get no
                        // per-viewport scales.
                        continue;
                    }

                    // ビューポート別の縮尺を取得
                    double singleScale = item.get_SingleScale(viewport.ViewportID);
                    // The edge flange single distance scale is written only when the combined
                    // value differs from 1.0.
                    double singleScaleConvert = singleScale * singleScaleBase;
                    if (singleScaleConvert != 1.0)
                    {
                        item.set_EdgeFlangeSingleDistanceScale(viewport.ID, singleScaleConvert);
                    }

                    // When the base was already 1.0, the per-viewport scale is left as it was,
                    // because multiplying by 1.0 wouldn't change it.
                    if (singleScaleBase != 1.0)
                    {
                        // 元の縮尺を戻す
                        item.set_SingleScale(viewport.ID, singleScaleConvert);
                    }

                    // 縮尺取得
                    double displayScale = 1.0 / viewport.TransformScale;

                    // シンボルサイズの取得
                    double symbolSize = size.GetSymbolSize(displayScale);
                    double spiralSize = sizeSpiral.GetSymbolSize(displayScale);

                    // For example, a symbol size of 3 against a spiral size of 2 gives a ratio of
                    // 1.5. That ratio multiplies both the per-viewport single scale and the single
                    // distance scale.
                    if (symbolSize != spiralSize)
                    {
                        // スパイラルとの比率を縮尺に反映する
                        double scale = symbolSize / spiralSize;

                        double singleScaleNew = item.get_SingleScale(viewport.ID) * scale;
                        item.set_SingleScale(viewport.ID, singleScaleNew);

                        double edgeFlangeSingleDistanceScaleNew = item.get_EdgeFlangeSingleDistanceScale(viewport.ID) * scale;
                        item.set_EdgeFlangeSingleDistanceScale(viewport.ID, edgeFlangeSingleDistanceScaleNew);
                    }

                    // 端部フランジの間隔を縮尺に反映する
                    double lengthSpiral = setting2.PurposeSymbolSizeDuctEdgeFlangeDistance.GetSymbolSize(displayScale);
                    // For example, a flange distance of 0.25 gives an interval of 2, which doubles
                    // the edge flange distance scale. A distance of exactly 0.5 leaves the scale
                    // unchanged. A distance of 0 would make the interval infinite.
                    if (lengthSpiral != 0.5)
                    {
                        double interval = 0.5 / lengthSpiral;
                        double edgeFlangeDistanceScaleNew = item.get_EdgeFlangeDistanceScale(viewport.ID) * interval;
                        item.set_EdgeFlangeDistanceScale(viewport.ID, edgeFlangeDistanceScaleNew);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 拡大表示サイズのコピーと変換
        /// </summary>
        /// <param name="sizeDst">コピー先</param>
        /// <param name="sizeSrc">コピー元</param>
        /// <param name="scale">変換値</param>
        private void ConvertEdgeFlangeSize08010000_CopyConvertSize(SingleLinePurposeSymbolSize sizeDst, SingleLinePurposeSymbolSize sizeSrc, double scale)
        {
            // Overwrites all eleven scale slots of sizeDst with sizeSrc times the factor and
            // leaves sizeSrc unchanged. Any slot added to the type later would have to be added
            // here as well.
            sizeDst.Scale10 = sizeSrc.Scale10 * scale;
            sizeDst.Scale20 = sizeSrc.Scale20 * scale;
            sizeDst.Scale30 = sizeSrc.Scale30 * scale;
            sizeDst.Scale50 = sizeSrc.Scale50 * scale;
            sizeDst.Scale100 = sizeSrc.Scale100 * scale;
            sizeDst.Scale200 = sizeSrc.Scale200 * scale;
            sizeDst.Scale300 = sizeSrc.Scale300 * scale;
            sizeDst.Scale400 = sizeSrc.Scale400 * scale;
            sizeDst.Scale500 = sizeSrc.Scale500 * scale;
            sizeDst.Scale600 = sizeSrc.Scale600 * scale;
            sizeDst.ScaleOther = sizeSrc.ScaleOther * scale;
        }

        /// <summary>
        /// 機器レイヤーの変換 (Version : 0.801.0)
        /// </summary>
        private void ConvertMachineLayer08010000()
        {
            // 電気設備
            ConvertMachineLayer08010000_ConvertKey("電気設備", "分電盤");
            // Each call passes a group name and an item name. The same item name can appear under
            // different groups; for example, 通信・情報 appears under both 電気設備 and 電話・情報.
            ConvertMachineLayer08010000_ConvertKey("電気設備", "電灯動力盤");
            ConvertMachineLayer08010000_ConvertKey("電気設備", "制御盤");
            ConvertMachineLayer08010000_ConvertKey("電気設備", "端子盤");
            ConvertMachineLayer08010000_ConvertKey("電気設備", "受変電");
            ConvertMachineLayer08010000_ConvertKey("電気設備", "スマートメーター");
            ConvertMachineLayer08010000_ConvertKey("電気設備", "通信・情報");
            ConvertMachineLayer08010000_ConvertKey("電気設備", "非常用発電機");
            ConvertMachineLayer08010000_ConvertKey("電気設備", "盤類");

            // 照明・スイッチ類
            ConvertMachineLayer08010000_ConvertKey("照明･スイッチ類", "スイッチ");
            // These group names use a half-width middle dot (･) while the other groups use a
            // full-width one (・). Keep the strings exactly as they are when editing.
            ConvertMachineLayer08010000_ConvertKey("照明･スイッチ類", "コンセント");
            ConvertMachineLayer08010000_ConvertKey("照明･スイッチ類", "弱電コンセント");
            ConvertMachineLayer08010000_ConvertKey("照明･スイッチ類", "複合アウトレット");
            ConvertMachineLayer08010000_ConvertKey("照明･スイッチ類", "電灯");
            ConvertMachineLayer08010000_ConvertKey("照明･スイッチ類", "非常照明・誘導灯");
            ConvertMachineLayer08010000_ConvertKey("照明･スイッチ類", "リモコン・調整器");

            // 給排水
            ConvertMachineLayer08010000_ConvertKey("部材", "水栓");
            ConvertMachineLayer08010000_ConvertKey("部材", "トラップ");
            // Unlike the two entries above, which use 部材, this entry uses its own group name.
            ConvertMachineLayer08010000_ConvertKey("衛生器具", "衛生機器");

            // 動力
            ConvertMachineLayer08010000_ConvertKey("動力", "開閉器・計器");

            // 電力引込
            ConvertMachineLayer08010000_ConvertKey("電力引込", "屋外設備");

            // 防災
            ConvertMachineLayer08010000_ConvertKey("電気(自動火災報知設備)", "防災・防犯");
            // Every call in this method is unconditional, so the keys are converted in exactly the
            // order listed.
            ConvertMachineLayer08010000_ConvertKey("避雷針", "避雷設備");

            // 通信・情報
            ConvertMachineLayer08010000_ConvertKey("電話・情報", "通信・情報");
        }

        #endregion メンバー関数
    }
}
