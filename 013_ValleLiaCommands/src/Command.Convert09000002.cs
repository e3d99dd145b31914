/*
 * Brings drawings saved by older releases up to the current data format. Each group of private
 * Command methods upgrades settings and entities for one version step. Most steps have three entry
 * points: opening a whole database, loading a composite drawing, and pasting from a library. All
 * three call the same entity-level steps, the first on entities found by type across the drawing,
 * the others mostly on newly brought-in entities. Each entity step casts every DbEntity to its
 * target type, skips the rest and calls a conversion on the entity. Steps that change chained
 * items gather the changed entities, group them by container and refresh each container once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Shading;
using static ValleLia.Application;

using ValleLia.Commands;
using Viewport = ValleLia.Drawing.Viewport;
using SpotPartsTreeLanguage = ValleLia.Tools.SpotPartsTreeLanguage;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        #region Convert 25.4.1.x ⇒ 25.5.1.x
        /// <summary>
        /// Copies the four layer-panel settings for a machine from beforeKey to afterKey. When the
        /// old key has no value, the copy falls back to a default: the application's default layer
        /// names for the layer list, an empty string for the layer file, and the literal "汎用" for
        /// both division and division group. The old keys are only read, never written.
        /// </summary>
        private void ConvertMachineLayer08010000_ConvertKey(string beforeKey, string afterKey)
        {
            // The default is looked up from beforeKey, so it matches the old key rather than the
            // new one.
            string defaultLayerNames = Application.get_DefaultLayerNames(beforeKey);

            this.database.Settings.SetValue("LayerPanel.Layer.Machine." + afterKey, this.database.Settings.GetString("LayerPanel.Layer.Machine." + beforeKey, defaultLayerNames));
            this.database.Settings.SetValue("LayerPanel.LayerFile.Machine." + afterKey, this.database.Settings.GetString("LayerPanel.LayerFile.Machine." + beforeKey, ""));

            this.database.Settings.SetValue("LayerPanel.LayerDivision.Machine." + afterKey, this.database.Settings.GetString("LayerPanel.LayerDivision.Machine." + beforeKey, "汎用"));
            this.database.Settings.SetValue("LayerPanel.LayerDivisionGroup.Machine." + afterKey, this.database.Settings.GetString("LayerPanel.LayerDivisionGroup.Machine." + beforeKey, "汎用"));
        }
        /// <summary>
        /// The return value is discarded, so the loop runs only for the side effects of
        /// GetLightDistributionData on each facility entity.
        /// </summary>
        private void ConvertDummyGetForEmergencyLightingData08010000()
        {
            foreach (FacilityEntity dbEntity in this.database.get_Entities(typeof(FacilityEntity)))
            {
                dbEntity.GetLightDistributionData();
            }
        }
        #endregion

        #region Convert 25.6.1.x ⇒ 25.7.1.x
        /// <summary>
        /// openMode is not consulted; the joint and valve steps run over every joint and valve
        /// found in the drawing.
        /// </summary>
        private void ConvertDrawing09000002ForDatabaseConvert(DatabaseConvertOpenMode openMode)
        {
            this.ConvertJointChainedItem09000002(this.FindEntities(typeof(Joint)));
            this.ConvertValveChainedItem09000002(this.FindEntities(typeof(Valve)));
        }
        /// <summary>
        /// Runs the same two steps as the whole-database convert, on joints and valves found across
        /// the drawing rather than on newEntities. loadDatabase is not used.
        /// </summary>
        private void ConvertDrawing09000002ForCompositeDrawing(DbEntities newEntities, Database loadDatabase)
        {
            this.ConvertJointChainedItem09000002(this.FindEntities(typeof(Joint)));
            this.ConvertValveChainedItem09000002(this.FindEntities(typeof(Valve)));
        }
        private void ConvertDrawing09000002ForLibraryPaste(DbEntities newEntities)
        {
            this.ConvertJointChainedItem09000002(this.FindEntities(typeof(Joint)));
            this.ConvertValveChainedItem09000002(this.FindEntities(typeof(Valve)));
        }
        /// <summary>
        /// Selects joints by exact match of PartsID.FullID_Original against two lists. Joints in
        /// fullIDs1 get their chained-item points recomputed. Joints in fullIDs2 get channel 2's
        /// connect, insert and pipe type names copied from channel 1. The 147\20×15 and both 143
        /// IDs appear in both lists, so those joints get both treatments, points first.
        /// </summary>
        private void ConvertJointChainedItem09000002(DbEntities entities)
        {
            List<string> fullIDs1 = new List<string>();
            List<string> fullIDs2 = new List<string>();
            fullIDs1.Add(@"GUID\2-01-01-06-010\102\30×30");

            fullIDs1.Add(@"GUID\2-01-01-06-010\138\30×15");
            fullIDs1.Add(@"GUID\2-01-01-06-010\138\30×20");

            fullIDs1.Add(@"GUID\2-01-01-06-010\144\20×20");
            fullIDs1.Add(@"GUID\2-01-01-06-010\144\25×25");
            fullIDs1.Add(@"GUID\2-01-01-06-010\146\13×15");
            fullIDs1.Add(@"GUID\2-01-01-06-010\146\20×15");

            fullIDs1.Add(@"GUID\2-01-01-06-010\147\20×15");

            fullIDs1.Add(@"GUID\2-01-01-06-010\143\20×20");
            fullIDs1.Add(@"GUID\2-01-01-06-010\143\25×25");

            fullIDs2.Add(@"GUID\2-01-01-06-010\147\13×15");
            fullIDs2.Add(@"GUID\2-01-01-06-010\147\20×15");

            fullIDs2.Add(@"GUID\2-01-01-06-010\143\20×20");
            fullIDs2.Add(@"GUID\2-01-01-06-010\143\25×25");

            // Every matched joint is added, even when the channel copy was skipped for a missing
            // chained item, so its container still refreshes it.
            DbEntities updates = new DbEntities();
            foreach (DbEntity dbEntity in entities)
            {
                Joint entity = dbEntity as Joint;
                if (entity == null)
                {
                    continue;
                }

                // A joint whose ID is in neither list is left unchanged and never reaches the
                // container refresh.
                if (fullIDs1.Contains(entity.PartsID.FullID_Original) ||
                    fullIDs2.Contains(entity.PartsID.FullID_Original))
                {
                    if (fullIDs1.Contains(entity.PartsID.FullID_Original))
                    {
                        entity.UpdateChainedItem_Point();
                    }
                    if (fullIDs2.Contains(entity.PartsID.FullID_Original))
                    {
                        ChainedItem source = entity.GetChainedItem(1);
                        ChainedItem target = entity.GetChainedItem(2);
                        // If either channel has no chained item, the copy is skipped; the point
                        // update above has already run for joints in both lists.
                        if (source != null && target != null)
                        {
                            target.ConnectTypeName = source.ConnectTypeName;
                            target.InsertTypeName = source.InsertTypeName;
                            target.PipeTypeName = source.PipeTypeName;
                            // The edited target is written back to the joint explicitly, after all
                            // three type names have been set.
                            entity.UpdateChainedItem(target);
                        }
                    }

                    updates.Add(entity);
                }
            }

            if (updates.Count > 0)
            {
                // GetContainerEntities groups the changed entities by container ID, so each
                // container receives all of its changed members in one ReplaceContainer call.
                Dictionary<uint, DbEntities> batchUpdates = Container.GetContainerEntities(updates);
                foreach (uint containerID in batchUpdates.Keys)
                {
                    Container container = this.FindEntity(containerID) as Container;
                    // An ID that does not resolve to a Container in this drawing is skipped, and
                    // that group gets no refresh.
                    if (container == null)
                    {
                        continue;
                    }

                    // The ChainedItem work flag names the kind of change being replayed into the
                    // container.
                    container.ReplaceContainer(batchUpdates[containerID], ContainerNode.WorkFlag.ChainedItem, false);
                }
            }
        }
        /// <summary>
        /// Follows the joint step but with a single valve ID and only the point recomputation.
        /// Matched valves are grouped by container and refreshed the same way.
        /// </summary>
        private void ConvertValveChainedItem09000002(DbEntities entities)
        {
            List<string> fullIDs = new List<string>();
            fullIDs.Add(@"GUID\2-01-02-04-013\100\30×32");

            DbEntities updates = new DbEntities();
            foreach (DbEntity dbEntity in entities)
            {
                Valve entity = dbEntity as Valve;
                if (entity == null)
                {
                    continue;
                }

                if (fullIDs.Contains(entity.PartsID.FullID_Original))
                {
                    if (fullIDs.Contains(entity.PartsID.FullID_Original))
                    {
                        entity.UpdateChainedItem_Point();
                    }

                    updates.Add(entity);
                }
            }

            if (updates.Count > 0)
            {
                Dictionary<uint, DbEntities> batchUpdates = Container.GetContainerEntities(updates);
                foreach (uint containerID in batchUpdates.Keys)
                {
                    Container container = this.FindEntity(containerID) as Container;
                    if (container == null)
                    {
                        continue;
                    }

                    container.ReplaceContainer(batchUpdates[containerID], ContainerNode.WorkFlag.ChainedItem, false);
                }
            }
        }
        #endregion

        #region Convert 25.8.1.x ⇒ 25.9.1.x
        /// <summary>
        /// Whole-database form: circular-duct sizes are fixed on every Pipe and single-hide on
        /// every ElPipeBend in the drawing.
        /// </summary>
        private void ConvertDrawing09000007ForDatabaseConvert(DatabaseConvertOpenMode openMode)
        {
            this.ConvertCircleDuctSize09000007(this.FindEntities(typeof(Pipe)));
            this.ConvertElPipeBendSingleHide09000007(this.FindEntities(typeof(ElPipeBend)));
        }
        /// <summary>
        /// The composite and paste forms pass newEntities straight through; each step filters by
        /// type itself, so a mixed list is fine.
        /// </summary>
        private void ConvertDrawing09000007ForCompositeDrawing(DbEntities newEntities, Database loadDatabase)
        {
            this.ConvertCircleDuctSize09000007(newEntities);
            this.ConvertElPipeBendSingleHide09000007(newEntities);
        }
        private void ConvertDrawing09000007ForLibraryPaste(DbEntities newEntities)
        {
            this.ConvertCircleDuctSize09000007(newEntities);
            this.ConvertElPipeBendSingleHide09000007(newEntities);
        }
        /// <summary>
        /// Reduces the size of a circular duct to category and diameter only. A circle duct whose
        /// Size has a non-zero Value2 gets a fresh Size holding just its Category and Diameter. The
        /// same new size is then copied into chained items 1 and 2. Ducts with no size, or with
        /// Value2 of 0, are left as they are.
        /// </summary>
        private void ConvertCircleDuctSize09000007(DbEntities entities)
        {
            foreach (DbEntity dbEntity in entities)
            {
                Pipe entity = dbEntity as Pipe;
                if (entity == null)
                {
                    continue;
                }
                if (!entity.IsCircleDuct())
                {
                    continue;
                }
                if (entity.Size == null)
                {
                    continue;
                }
                // A Value2 of 0 means the size has no second value to drop, so the duct is
                // skipped.
                if (entity.Size.Value2 == 0)
                {
                    continue;
                }
                ValleLia.Entities.FacilityItems.Size size = new ValleLia.Entities.FacilityItems.Size();
                size.Category = entity.Size.Category;
                size.Diameter = entity.Size.Diameter;
                // Backup(true) runs before Set, so it sees the entity's pre-conversion size.
                entity.Backup(true);
                entity.Set(size);
                // Only channels 1 and 2 are visited; a channel with no chained item or no size is
                // passed over.
                for (short channel = 1; channel < 3; channel++)
                {
                    ChainedItem chainedItem = entity.GetChainedItem(channel);
                    if (chainedItem == null)
                    {
                        continue;
                    }
                    if (chainedItem.Size == null)
                    {
                        continue;
                    }
                    // Copying the new size keeps each chained item's size in step with the pipe's
                    // own size, and UpdateChainedItem stores the change on the entity.
                    chainedItem.Size.Copy(size);
                    entity.UpdateChainedItem(chainedItem);
                }
            }
        }
        /// <summary>
        /// Each ElPipeBend is converted once per viewport in this.Viewports. With no viewports,
        /// nothing changes.
        /// </summary>
        private void ConvertElPipeBendSingleHide09000007(DbEntities entities)
        {
            foreach (DbEntity dbEntity in entities)
            {
                ElPipeBend entity = dbEntity as ElPipeBend;
                if (entity == null)
                {
                    continue;
                }

                foreach (Viewport viewport in this.Viewports.Values)
                {
                    entity.ConvertSingleHide09000007(viewport);
                }
            }
        }
        #endregion

        #region Convert 25.9.2
        /// <summary>
        /// Runs only when openMode is Root. Reads Convert.xml and keeps only the version groups
        /// newer than the drawing. From those it collects the inner text of Subset, Purpose and
        /// Layer elements into nine lists, split by their PlanAdd value of NotUpdate, Rename or
        /// Update. The lists are then handed to three converters that edit the document settings.
        /// </summary>
        private void ConvertDrawingForDatabaseConvert(uint version, DatabaseConvertOpenMode openMode)
        {
            if (openMode == DatabaseConvertOpenMode.Root)
            {
                // The whole settings step is skipped when a parts subset uses the pipe language of
                // an enabled English or Chinese language pack.
                if (this.SkipConvertDifferenceLanguage())
                {
                    return;
                }

                string filePath = Application.Directories.Files + "Convert.xml";
                XmlDocument convertXmlDocument = Xml.OpenXmlDocument(filePath);
                // A missing or unreadable file, or one with no root element, ends the step with no
                // settings changed.
                if (convertXmlDocument == null)
                {
                    return;
                }

                XmlElement xmlElement = convertXmlDocument.DocumentElement;
                if (xmlElement == null)
                {
                    return;
                }

                List<string> subSetNotUpdatePlanAdds = new List<string>();
                List<string> subSetRenamePlanAdds = new List<string>();
                List<string> subSetUpdatePlanAdds = new List<string>();

                List<string> purposeNotUpdatePlanAdds = new List<string>();
                List<string> purposeRenamePlanAdds = new List<string>();
                List<string> purposeUpdatePlanAdds = new List<string>();

                List<string> layerNotUpdatePlanAdds = new List<string>();
                List<string> layerRenamePlanAdds = new List<string>();
                List<string> layerUpdatePlanAdds = new List<string>();

                foreach (XmlNode xmlNode in xmlElement.ChildNodes)
                {
                    XmlElement childElement = xmlNode as XmlElement;
                    if (childElement == null)
                    {
                        continue;
                    }
                    // A group applies only when its Version attribute is strictly greater than the
                    // drawing's version. A drawing already at that version, or newer, skips it.
                    if (version >= Math.StringConvert.GetVersion(childElement.GetAttribute("Version")))
                    {
                        continue;
                    }

                    foreach (XmlNode xmlChileNode in childElement.ChildNodes)
                    {
                        XmlElement xmlChileElement = xmlChileNode as XmlElement;
                        if (xmlChileElement == null)
                        {
                            continue;
                        }
                        // Elements with another name, or with a PlanAdd value outside the three
                        // handled ones, are ignored. Repeated entries are kept as duplicates in
                        // the lists.
                        if (xmlChileElement.Name == "Subset")
                        {
                            if (xmlChileElement.GetAttribute("PlanAdd") == "NotUpdate")
                            {
                                subSetNotUpdatePlanAdds.Add(xmlChileElement.InnerText);
                            }
                            else if (xmlChileElement.GetAttribute("PlanAdd") == "Rename")
                            {
                                subSetRenamePlanAdds.Add(xmlChileElement.InnerText);
                            }
                            else if (xmlChileElement.GetAttribute("PlanAdd") == "Update")
                            {
                                subSetUpdatePlanAdds.Add(xmlChileElement.InnerText);
                            }
                        }
                        else if (xmlChileElement.Name == "Purpose")
                        {
                            if (xmlChileElement.GetAttribute("PlanAdd") == "NotUpdate")
                            {
                                purposeNotUpdatePlanAdds.Add(xmlChileElement.InnerText);
                            }
                            else if (xmlChileElement.GetAttribute("PlanAdd") == "Rename")
                            {
                                purposeRenamePlanAdds.Add(xmlChileElement.InnerText);
                            }
                            else if (xmlChileElement.GetAttribute("PlanAdd") == "Update")
                            {
                                purposeUpdatePlanAdds.Add(xmlChileElement.InnerText);
                            }
                        }
                        else if (xmlChileElement.Name == "Layer")
                        {
                            if (xmlChileElement.GetAttribute("PlanAdd") == "NotUpdate")
                            {
                                layerNotUpdatePlanAdds.Add(xmlChileElement.InnerText);
                            }
                            else if (xmlChileElement.GetAttribute("PlanAdd") == "Rename")
                            {
                                layerRenamePlanAdds.Add(xmlChileElement.InnerText);
                            }
                            else if (xmlChileElement.GetAttribute("PlanAdd") == "Update")
                            {
                                layerUpdatePlanAdds.Add(xmlChileElement.InnerText);
                            }
                        }
                    }
                }

                // All three converters work on the same settings object, in the order subset,
                // purpose, layer. The object is then assigned back to the document settings
                // entity.
                DocumentSettings documentSettingsEntity = this.GetDocumentSettingsEntity();
                SettingsProvider settings = documentSettingsEntity.Settings;
                this.ConvertPartsSubSetFromXML(settings, subSetNotUpdatePlanAdds, subSetRenamePlanAdds, subSetUpdatePlanAdds);
                this.ConvertPurposeFromXML(settings, purposeNotUpdatePlanAdds, purposeRenamePlanAdds, purposeUpdatePlanAdds);
                this.ConvertLayerFromXML(settings, layerNotUpdatePlanAdds, layerRenamePlanAdds, layerUpdatePlanAdds);
                documentSettingsEntity.Settings = settings;
            }
        }
        /// <summary>
        /// Returns true at the first parts subset whose pipe language is English while the English
        /// pack is enabled, or Chinese while the Chinese pack is enabled. With no parts subsets, it
        /// returns false.
        /// </summary>
        private bool SkipConvertDifferenceLanguage()
        {
            Application.SpotPartsTreeLanguagePack.IsEnableLanguagePack(SpotPartsTreeLanguage.JP);
            bool englishLanguagePack = Application.SpotPartsTreeLanguagePack.IsEnableLanguagePack(SpotPartsTreeLanguage.EN);
            bool chineseLanguagePack = Application.SpotPartsTreeLanguagePack.IsEnableLanguagePack(SpotPartsTreeLanguage.CN);

            foreach (DbEntity dbEntity in this.FindEntities(typeof(PartsSubSet)))
            {
                PartsSubSet entity = dbEntity as PartsSubSet;
                if (entity == null)
                {
                    continue;
                }

                if (englishLanguagePack && entity.IsEqualPipeLanguage(SpotPartsTreeLanguage.EN))
                {
                    return true;
                }
                if (chineseLanguagePack && entity.IsEqualPipeLanguage(SpotPartsTreeLanguage.CN))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Convert 25.11.1.2
        /// <summary>
        /// Both entry points run over every parts subset found in the drawing.
        /// </summary>
        private void ConvertDrawing09000010ForDatabaseConvert(DatabaseConvertOpenMode openMode)
        {
            this.ConvertSubsetID09000010(this.FindEntities(typeof(PartsSubSet)));
        }
        private void ConvertDrawing09000010ForCompositeDrawing(DbEntities newEntities, Database loadDatabase)
        {
            this.ConvertSubsetID09000010(this.FindEntities(typeof(PartsSubSet)));
        }
        /// <summary>
        /// Loads subset definitions from PartsSubSetInfos.dat and looks up the reference subset by
        /// name. From that subset's first pipe it takes the joining method whose ToString matches
        /// targetMethodName. It adds that method to every parts subset whose name is in the fixed
        /// list below. If the reference subset, its pipes or the method is missing, the step
        /// returns before touching any entity.
        /// </summary>
        private void ConvertSubsetID09000010(DbEntities entities)
        {
            PartsSubSetInfo subSetInfo = null;

            PartsSubSetCreateItem createItem = new PartsSubSetCreateItem();
            createItem.Load(Application.Directories.DefaultLocalDataFiles + "PartsSubSetInfos.dat");

            subSetInfo = null;
            if (!createItem.PartsSubSetInfos.Infos.TryGetValue("ステンレス管＋SU継手", out subSetInfo))
            {
                return;
            }

            List<PartsSubSetPipeInfo> pipes = subSetInfo.Pipes;
            if (pipes == null || pipes.Count == 0)
            {
                return;
            }

            string targetMethodName = "差込み(ゴム輪)接合";
            PartsSubSetPipeJoiningMethodInfo targetMethodInfo = null;
            // Only Pipes[0] is searched, and the first method whose text matches is used.
            foreach (PartsSubSetPipeJoiningMethodInfo methodInfo in subSetInfo.Pipes[0].JoiningMethods)
            {
                if (methodInfo.ToString() == targetMethodName)
                {
                    targetMethodInfo = methodInfo;
                    break;
                }
            }
            if (targetMethodInfo == null)
            {
                return;
            }

            foreach (DbEntity dbEntity in entities)
            {
                PartsSubSet entity = dbEntity as PartsSubSet;
                if (entity == null)
                {
                    continue;
                }

                // The empty branches form a name whitelist: a listed name falls through to the add
                // below, and any other name reaches the final else and is skipped.
                if (entity.Name == "ステンレス管＋SU継手")
                {
                }
                else if (entity.Name == "ステンレス管＋ナイスジョイント")
                {
                }
                else if (entity.Name == "ステンレス管＋モルコジョイント")
                {
                }
                else if (entity.Name == "ステンレス管＋BKジョイント")
                {
                }
                else if (entity.Name == "ステンレス管＋BKジョイントⅡ")
                {
                }
                else if (entity.Name == "ステンレス管＋Zlok継手")
                {
                }
                else if (entity.Name == "ステンレス管＋コマ・サスフィット")
                {
                }
                else if (entity.Name == "ステンレス管＋SUSメイト")
                {
                }
                else if (entity.Name == "ステンレス管＋ストロングジョイント")
                {
                }
                else if (entity.Name == "ステンレス管＋パワフルジョイント")
                {
                }
                else if (entity.Name == "ステンレス管＋KKベスト")
                {
                }
                else
                {
                    continue;
                }

                // 配管接合方法情報を追加
                entity.AddPipeJoiningMethodForSubset(@"GUID\1-01-01-02-001\100", targetMethodName, targetMethodInfo);
            }
        }
        #endregion

        #region Convert 26.1.1.1 ⇒ 26.1.1.2
        private void ConvertDrawingBefore2024ForDatabaseConvert(uint version, DatabaseConvertOpenMode openMode)
        {
            if (version < (9 << 24) + (1 << 16) + (0 << 8) + 0)
            {
                ConvertDrawing09010000ForDatabaseConvert(openMode);
            }
            else if (version < (10 << 24) + (0 << 16) + (0 << 8) + 0)
            {
                this.ConvertDrawing09010000to0A000000ForDatabaseConvert(openMode);
            }

            if (version < (10 << 24) + (0 << 16) + (0 << 8) + 9)
            {
                this.ConvertDrawing0A000009ForDatabaseConvert(openMode);
            }
        }
        /// <summary>
        /// Unlike the database form, there is no branch for the 9.1 to 10.0 range. The 0A000009
        /// entity steps are called directly on newEntities rather than through the whole-drawing
        /// wrapper.
        /// </summary>
        private void ConvertDrawingBefore2024ForCompositeDrawing(uint version, DbEntities newEntities, Database loadDatabase)
        {
            if (version < (9 << 24) + (1 << 16) + (0 << 8) + 0)
            {
                ConvertDrawing09010000ForCompositeDrawing(newEntities, loadDatabase);
            }

            if (version < (10 << 24) + (0 << 16) + (0 << 8) + 9)
            {
                this.ConvertJoint0A000009(newEntities);
                this.ConvertCorrectSmokeExhaustRouteAirVolume0A000009(newEntities);
            }
        }
        private void ConvertDrawingBefore2024ForLibraryPaste(uint version, DbEntities newEntities)
        {
            if (version < (9 << 24) + (1 << 16) + (0 << 8) + 0)
            {
                ConvertDrawing09010000ForLibraryPaste(newEntities);
            }

            if (version < (10 << 24) + (0 << 16) + (0 << 8) + 9)
            {
                this.ConvertJoint0A000009(newEntities);
                this.ConvertCorrectSmokeExhaustRouteAirVolume0A000009(newEntities);
            }
        }
        #endregion

        #region Convert 26.1.1.x ⇒ 26.2.1.x
        /// <summary>
        /// Runs the full 9.1 upgrade on entities found by type across the drawing. Besides the
        /// entity steps, it converts subsets, refrigerant size settings, document and database
        /// settings, symbol sizes and layers. It ends by setting the room flag on the database
        /// settings.
        /// </summary>
        private void ConvertDrawing09010000ForDatabaseConvert(DatabaseConvertOpenMode openMode)
        {
            this.ConvertSubset09010000(this.FindEntities(typeof(PartsSubSet)));
            this.ConvertRefrigerantSizeSetting09010000(this.FindEntities(typeof(ValleLia.Entities.Facility.RefrigerantSizeSetting)));
            this.ConvertAronKaseiCellMark09010000(this.FindEntities(typeof(Cell)));
            this.ConvertRouteInfomationText09010000(this.FindEntities(typeof(RouteInfomationText)));
            this.ConvertACDrainFitting09010000(this.FindEntities(typeof(Joint)));
            this.ConvertDocumentSettings09010000(this.FindEntities(typeof(DocumentSettings)));
            this.ConvertDatabasesSettings09010000();
            this.ConvertSymbolSize09010000(this.FindEntities(typeof(IUseSymbolRatioByViewScale)));
            this.ConvertCellName09010000(this.FindEntities(typeof(Cell)));
            this.ConvertCellList09010000(this.FindEntities(typeof(CellList)));
            this.ConvertDamperWingsType09010000(this.FindEntities(typeof(Damper)));
            this.ConvertLayer09010000();
            this.ConvertElRackToMeasure09010000(this.FindEntities(typeof(ElRack)));
            // 天井裏の空間を抜いて部屋を計算するためのフラグを無効にする
            this.database.Settings.set_Boolean("RoomSetting.SeachCeilingSpaceOfRoom", false);
        }
        /// <summary>
        /// Only the entity-level steps run, on newEntities. The subset, refrigerant, document
        /// settings, database settings, symbol size and layer steps are left to the whole-drawing
        /// convert.
        /// </summary>
        private void ConvertDrawing09010000ForCompositeDrawing(DbEntities newEntities, Database loadDatabase)
        {
            this.ConvertAronKaseiCellMark09010000(newEntities);
            this.ConvertRouteInfomationText09010000(newEntities);
            this.ConvertACDrainFitting09010000(newEntities);

            this.ConvertCellName09010000(newEntities);
            this.ConvertCellList09010000(newEntities);
            this.ConvertDamperWingsType09010000(newEntities);

            this.ConvertElRackToMeasure09010000(newEntities);
        }
        private void ConvertDrawing09010000ForLibraryPaste(DbEntities newEntities)
        {
            this.ConvertAronKaseiCellMark09010000(newEntities);
            this.ConvertRouteInfomationText09010000(newEntities);
            this.ConvertACDrainFitting09010000(newEntities);

            this.ConvertCellName09010000(newEntities);
            this.ConvertCellList09010000(newEntities);
            this.ConvertDamperWingsType09010000(newEntities);

            this.ConvertElRackToMeasure09010000(newEntities);
        }
        /// <summary>
        /// Each parts subset converts itself through EntityConvert09010000; other types in the list
        /// are skipped.
        /// </summary>
        private void ConvertSubset09010000(DbEntities entities)
        {
            foreach (DbEntity dbEntity in entities)
            {
                PartsSubSet entity = dbEntity as PartsSubSet;
                if (entity == null)
                {
                    continue;
                }

                entity.EntityConvert09010000();
            }
        }
        /// <summary>
        /// Each refrigerant size setting converts itself through Convert2024.
        /// </summary>
        private void ConvertRefrigerantSizeSetting09010000(DbEntities entities)
        {
            foreach (DbEntity dbEntity in entities)
            {
                ValleLia.Entities.Facility.RefrigerantSizeSetting entity = dbEntity as ValleLia.Entities.Facility.RefrigerantSizeSetting;
                if (entity == null)
                {
                    continue;
                }

                entity.Convert2024();
            }
        }
        /// <summary>
        /// Every cell that reports IsPartsCell gets CellMark "Mark1", overwriting any earlier mark;
        /// other cells keep theirs.
        /// </summary>
        private void ConvertAronKaseiCellMark09010000(DbEntities entities)
        {
            foreach (DbEntity dbEntity in entities)
            {
                Cell entity = dbEntity as Cell;
                if (entity == null)
                {
                    continue;
                }

                if (!entity.IsPartsCell())
                {
                    continue;
                }
                entity.CellMark = "Mark1";
            }
        }
        /// <summary>
        /// Each route information text rewrites its own origin format.
        /// </summary>
        private void ConvertRouteInfomationText09010000(DbEntities entities)
        {
            foreach (DbEntity dbEntity in entities)
            {
                RouteInfomationText entity = dbEntity as RouteInfomationText;
                if (entity == null)
                {
                    continue;
                }

                entity.ConvertOriginFormatFrom2023();
            }
        }
        /// <summary>
        /// The up-conversion that 2023's down-conversion reverses: AC drain fittings get the AC
        /// drain pipe type, and the containers of the changed joints refresh their chains once.
        /// </summary>
        private void ConvertACDrainFitting09010000(DbEntities entities)
        {
            DbEntities converted = new DbEntities();
            foreach (DbEntity dbEntity in entities)
            {
                Joint entity = dbEntity as Joint;
                if (entity == null)
                {
                    continue;
                }

                // Only joints for which ConvertACDrainFitting returns true are collected for the
                // container refresh.
                if (entity.ConvertACDrainFitting(false))
                {
                    converted.Add(entity);
                }
            }
            if (converted.Count > 0)
            {
                Dictionary<uint, DbEntities> containerEntities = ValleLia.Entities.Facility.Container.GetContainerEntities(converted);
                foreach (uint id in containerEntities.Keys)
                {
                    ValleLia.Entities.Facility.Container container = this.FindEntity(id) as ValleLia.Entities.Facility.Container;
                    if (container != null)
                    {
                        // Each container refreshes all of its changed joints in one
                        // UpdatePipeChainedItem call.
                        container.UpdatePipeChainedItem(containerEntities[id], false);
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Calls ConvertDifferentConnections(false) on each document settings entity.
        /// </summary>
        private void ConvertDocumentSettings09010000(DbEntities entities)
        {
            foreach (DbEntity dbEntity in entities)
            {
                DocumentSettings entity = dbEntity as DocumentSettings;
                if (entity == null)
                {
                    continue;
                }

                entity.ConvertDifferentConnections(false);
            }
        }
        /// <summary>
        /// Each damper converts its own wings type.
        /// </summary>
        private void ConvertDamperWingsType09010000(DbEntities entities)
        {
            foreach (DbEntity dbEntity in entities)
            {
                Damper entity = dbEntity as Damper;
                if (entity == null)
                {
                    continue;
                }

                entity.ConvertDamperWingsType09010000();
            }
        }
        /// <summary>
        /// Each cell list converts itself through Convert09010000.
        /// </summary>
        private void ConvertCellList09010000(DbEntities entities)
        {
            foreach (DbEntity dbEntity in entities)
            {
                CellList entity = dbEntity as CellList;
                if (entity == null)
                {
                    continue;
                }

                entity.Convert09010000();
            }
        }
        /// <summary>
        /// Each ElRack converts its own measure.
        /// </summary>
        private void ConvertElRackToMeasure09010000(DbEntities entities)
        {
            foreach (DbEntity dbEntity in entities)
            {
                ElRack entity = dbEntity as ElRack;
                if (entity == null)
                {
                    continue;
                }

                entity.ConvertMeasure09010000();
            }
        }
        #endregion

        #region Convert 0A000009
        /// <summary>
        /// Opening a whole drawing runs the entity-level steps that the composite and paste
        /// versions run on newEntities, on the drawing's joints and on all its entities.
        /// </summary>
        private void ConvertDrawing0A000009ForDatabaseConvert(DatabaseConvertOpenMode openMode)
        {
            this.ConvertJoint0A000009(this.FindEntities(typeof(Joint)));
            this.ConvertCorrectSmokeExhaustRouteAirVolume0A000009(this.FindEntities());
        }
        /// <summary>
        /// Calls Convert0A000009 on each joint. Other types are ignored, so the composite and paste
        /// forms can pass newEntities unfiltered.
        /// </summary>
        private void ConvertJoint0A000009(DbEntities entities)
        {
            foreach (DbEntity dbEntity in entities)
            {
                Joint entity = dbEntity as Joint;
                if (entity == null)
                {
                    continue;
                }

                entity.Convert0A000009();
            }
        }
        #endregion
    }
}
