/*
 * Converts a drawing's entities and document settings to a newer form, for a whole-database
 * convert, a composite drawing or a library paste, and builds a newline-separated list of the
 * converted categories in convertMessage. Each ForDatabaseConvert, ForCompositeDrawing or
 * ForLibraryPaste entry runs its own subset of converters. The database paths read settings from
 * database.Settings and act on entities found with FindEntities, while the composite path reads
 * loadDatabase.Settings and acts on newEntities only. ConvertT16 replaces t16 entities with new
 * ones and records old-to-new ID pairs in a UInt32PairList. It then passes that list to
 * ConvertViewportEntityMask and ConvertInterferenceExclude, which point exclusion records at the
 * new IDs.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Databases;
using ValleLia.Web;
using ValleLia.Math;
using Measure = ValleLia.Entities.General.Measure;

namespace ValleLia.Commands
{
    /// <summary>
    /// Command
    /// </summary>
    public abstract partial class Command
    {
        #region 01.04.04.01変換

        /// <summary>
        /// Rewrites one exclusion record using pairs of old ID (Key) and new ID (Value). For each
        /// internal target side whose ID equals a pair's Key, the new ID is collected, and a side
        /// with no match keeps its original ID. One new record is made for each combination of the
        /// two sides, and then the original is deleted. Example: if target1 5 maps to 11 and 12 and
        /// target2 7 has no match, the records (11,7) and (12,7) are created.
        /// </summary>
        private void ConvertInterferenceExclude(UInt32PairList list, InterferenceExclude interferenceExcludeEntity, bool setExcludeNo)
        {
            UInt32PairList.Item pair;
            uint targetEntityId;
            var setTarget1Values = new List<uint>();
            var setTarget2Values = new List<uint>();
            foreach (var key in list.List)
            {
                targetEntityId = key.Value;
                // The ID is unsigned, so this only skips a new ID of zero.
                if (targetEntityId <= 0) continue;
                var targetEntity = FindEntity(targetEntityId);
                // A pair whose new entity can't be found or is a SingleLine never redirects a
                // target.
                if (targetEntity == null || targetEntity is SingleLine)
                {
                    continue;
                }
                // Targets with a positive external ID are not compared with pair keys and keep
                // their values.
                if (interferenceExcludeEntity.Target1ExternalID <= 0)
                {
                    pair = key;
                    if (interferenceExcludeEntity.Target1EntityID == pair.Key)
                    {
                        setTarget1Values.Add(key.Value);
                    }
                }
                if (interferenceExcludeEntity.Target2ExternalID <= 0)
                {
                    pair = key;
                    if (interferenceExcludeEntity.Target2EntityID == pair.Key)
                    {
                        setTarget2Values.Add(key.Value);
                    }
                }
            }
            // When nothing matched, the original record is left in place and is not deleted.
            if (setTarget1Values.Count == 0 && setTarget2Values.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            // A side with no match falls back to the original ID, so the loops below always run at
            // least once on each side.
            if (setTarget1Values.Count == 0)
            {
                setTarget1Values.Add(interferenceExcludeEntity.Target1EntityID);
            }
            if (setTarget2Values.Count == 0)
            {
                setTarget2Values.Add(interferenceExcludeEntity.Target2EntityID);
            }
            // With setExcludeNo, the first new record reuses the original InterferenceNo and later
            // records get numbers from GetNewNoExclude. Without it, every new record gets 0.
            var firstExcludeNo = true;
            foreach (var t1 in setTarget1Values)
            {
                foreach (var t2 in setTarget2Values)
                {
                    var no = 0;
                    if (setExcludeNo)
                    {
                        if (firstExcludeNo)
                        {
                            no = interferenceExcludeEntity.InterferenceNo;
                            firstExcludeNo = false;
                        }
                        else
                        {
                            var interferencePanel = database.InterferencePanel;
                            GC.KeepAlive(this);
                            no = interferencePanel.GetNewNoExclude();
                        }
                    }
                    var newInterferenceExclude = (InterferenceExclude)CreateEntity(typeof(InterferenceExclude));
                    newInterferenceExclude.InterferenceNo = no;
                    newInterferenceExclude.Target1ExternalID = interferenceExcludeEntity.Target1ExternalID;
                    newInterferenceExclude.Target1EntityID = t1;
                    newInterferenceExclude.Target2ExternalID = interferenceExcludeEntity.Target2ExternalID;
                    newInterferenceExclude.Target2EntityID = t2;
                    // A linkage item is added only for internal sides, using the new target
                    // entity.
                    if (newInterferenceExclude.Target1ExternalID <= 0)
                    {
                        newInterferenceExclude.AddLinkageItem(PrmName.get_InterferenceTagets((int)newInterferenceExclude.Target1EntityID), newInterferenceExclude.TargetEntity1, null, null);
                    }
                    if (newInterferenceExclude.Target2ExternalID <= 0)
                    {
                        newInterferenceExclude.AddLinkageItem(PrmName.get_InterferenceTagets((int)newInterferenceExclude.Target2EntityID), newInterferenceExclude.TargetEntity2, null, null);
                    }
                    newInterferenceExclude.SetList(false);
                }
            }
            // The original is deleted only after all of its replacements exist.
            interferenceExcludeEntity.Delete();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies the single-record conversion to every InterferenceExclude in the collection and
        /// ignores other entity types.
        /// </summary>
        private void ConvertInterferenceExclude(UInt32PairList list, DbEntities interferenceExcludeEntities, bool setExcludeNo)
        {
            foreach (var item in interferenceExcludeEntities.Values)
            {
                if (!(item is InterferenceExclude ie)) continue;
                ConvertInterferenceExclude(list, ie, setExcludeNo);
            }
        }

        /// <summary>
        /// Converts all InterferenceExclude entities in the database.
        /// </summary>
        private void ConvertInterferenceExclude(UInt32PairList list, bool setExcludeNo)
        {
            var interferenceExcludeEntities = FindEntities(typeof(InterferenceExclude));
            ConvertInterferenceExclude(list, interferenceExcludeEntities,setExcludeNo);
        }

        /// <summary>
        /// Defaults to renumbering the split records. ConvertT16 calls the collection overload with
        /// false instead.
        /// </summary>
        private void ConvertInterferenceExclude(UInt32PairList list)
        {
            ConvertInterferenceExclude(list, true);
        }

        #region 01.04.04.01変換用

        /// <summary>
        /// Runs the whole-database conversion in a fixed order: measure zero display, duct mark
        /// text size, single-line settings, document settings, and then header joints only when
        /// openMode is Normal.
        /// </summary>
        private void ConvertDrawing01040401ForDatabaseConvert(DatabaseConvertOpenMode openMode, ref string convertMessage)
        {
            var mes_entities = FindEntities(typeof(Measure));
            var measureSettings = database.Settings;
            GC.KeepAlive(this);
            // The flag is the inverse of MeasureNoZero. When the setting is absent, the default
            // true gives textShowZero false.
            var textShowZero = (byte)(!measureSettings.GetBoolean("Settings.General.MeasureNoZero", true) ? 1 : 0);
            ConvertMeasureTextNoZeroDocumentToEntity(mes_entities, textShowZero != 0);
            var ducts = FindEntities(typeof(DuctJoint));
            // Damper and DodgeBeam entities join the DuctJoint list, so all three types get the
            // same mark text size.
            ducts.Add(FindEntities(typeof(Damper)));
            ducts.Add(FindEntities(typeof(DodgeBeam)));
            var ductSettings = database.Settings;
            GC.KeepAlive(this);
            // A text size of 100 is used when the setting is missing.
            ConvertDuctMarkTextSizeDocumentToEntity(ducts, ductSettings.GetDouble("StaticSettings.Facility.DuctPartsTextSize", 100), ref convertMessage);
            ConvertSingleLineSetting01040401();
            ConvertDocumentSettings01040401();
            if (openMode == DatabaseConvertOpenMode.Normal)
            {
                var tmp = FindEntities(typeof(Joint));
                ConvertPolyHeader(tmp, ref convertMessage);
            }
        }
        /// <summary>
        /// Reads the settings of the loaded database, not this command's database, and converts
        /// only the newly added entities. ConvertPolyHeader runs here regardless of open mode.
        /// </summary>
        private void ConvertDrawing01040401ForCompositeDrawing(Database loadDatabase, DbEntities newEntities, ref string convertMessage)
        {
            var textShowZono = (byte)(!loadDatabase.Settings.GetBoolean("Settings.General.MeasureNoZero", true) ? 1 : 0);
            ConvertMeasureTextNoZeroDocumentToEntity(newEntities, textShowZono != 0);
            ConvertDuctMarkTextSizeDocumentToEntity(newEntities, loadDatabase.Settings.GetDouble("StaticSettings.Facility.DuctPartsTextSize", 100), ref convertMessage);
            ConvertPolyHeader(newEntities, ref convertMessage);
        }

        /// <summary>
        /// A library paste needs only the header-joint conversion on the pasted entities.
        /// </summary>
        private void ConvertDrawing01040401ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
        {
            ConvertPolyHeader(newEntities, ref convertMessage);
        }

        /// <summary>
        /// Reads the old-format single-line settings through Load_Old and stores them in the
        /// SingleLineSetting entity. The tool class and the entity class share a name, so both are
        /// fully qualified.
        /// </summary>
        private void ConvertSingleLineSetting01040401()
        {
            var lineSetting = new ValleLia.Tools.SingleLineSetting();
            var oldSettings = database.Settings;
            GC.KeepAlive(this);
            lineSetting.Load_Old(oldSettings);
            var entity = FindEntity(typeof(ValleLia.Entities.Facility.SingleLineSetting)) as ValleLia.Entities.Facility.SingleLineSetting;
            // When no SingleLineSetting entity exists yet, one is created so that Set always has a
            // target.
            if(entity == null)
            {
                entity = CreateEntity(typeof(ValleLia.Entities.Facility.SingleLineSetting)) as ValleLia.Entities.Facility.SingleLineSetting;
            }
            entity.Set(lineSetting);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Copies several setting groups from database.Settings into the document settings entity's
        /// Settings: exchange names, layer groups, purpose order, parts subset order and different
        /// connections.
        /// </summary>
        private void ConvertDocumentSettings01040401()
        {
            var settingsEntity = GetDocumentSettingsEntity();
            var newSettings = settingsEntity.Settings;
            var exchangeNameSettings = new ExchangeNameSettings();
            var exchangeNameSource = database.Settings;
            GC.KeepAlive(this);
            exchangeNameSettings.Load(exchangeNameSource);
            exchangeNameSettings.Save(newSettings);
            var countSource = database.Settings;
            GC.KeepAlive(this);
            // The count is read from the source and written to the target before the indexed copy,
            // so indices 0 to count-1 are transferred. A count of zero copies no indexed entries.
            var exchangeNameSettingsCount = ExchangeNameSettings.GetSettingsCount(countSource);
            ExchangeNameSettings.SetSettingsCount(newSettings, exchangeNameSettingsCount);
            for (var i = 0; i < exchangeNameSettingsCount; i++)
            {
                var exchangeNameSetting = new ExchangeNameSettings();
                var itemSource = database.Settings;
                GC.KeepAlive(this);
                exchangeNameSetting.Load(i, itemSource);
                exchangeNameSetting.Save(i, newSettings);
            }
            var layerGroup = new LayerGroups();
            var layerGroupSource = database.Settings;
            GC.KeepAlive(this);
            layerGroup.Load(layerGroupSource);
            layerGroup.Save(newSettings);
            // The purpose order is built on Application.PurposeList before the stored order is
            // loaded.
            var purposeOrder = new PurposeOrder(Application.PurposeList);
            var purposeOrderSource = database.Settings;
            GC.KeepAlive(this);
            purposeOrder.Load(purposeOrderSource);
            purposeOrder.Save(newSettings);
            var sortOrder = new PartsSubSetOrder();
            var sortOrderSource = database.Settings;
            GC.KeepAlive(this);
            sortOrder.Load(sortOrderSource);
            sortOrder.Save(newSettings);
            var connections = new DifferentConnections();
            var connectionsSource = database.Settings;
            GC.KeepAlive(this);
            connections.Load(connectionsSource);
            connections.Save(newSettings);
            // The modified settings object is written back through the entity's Settings property.
            settingsEntity.Settings = newSettings;
            GC.KeepAlive(this);
        }
        #endregion
        #region 01.04.05.00変換用
        /// <summary>
        /// The t16, pipe bend, machine part and chained-item conversions run only in Normal mode.
        /// ConvertParametr always runs on every Machine and UserPart.
        /// </summary>
        private void ConvertDrawing01040500ForDatabaseConvert(DatabaseConvertOpenMode openMode, ref string convertMessage)
        {
            if (openMode == DatabaseConvertOpenMode.Normal)
            {
                ConvertT16(FindEntities(typeof(t16)), ref convertMessage);
                ConvertPipeBend(FindEntities(typeof(PipeBend)), false, ref convertMessage);
                ReplaceParts01040500(FindEntities(typeof(Machine)), ref convertMessage);
                ReplaceChainedItem01040500(FindEntities(typeof(Joint)), ref convertMessage);
            }
            var machines = new DbEntities();
            machines.Add(FindEntities(typeof(Machine)));
            machines.Add(FindEntities(typeof(UserPart)));
            ConvertParametr(machines, ref convertMessage);
        }
        /// <summary>
        /// Entities are sorted by exact runtime type, so subclasses of these types are not
        /// collected. Only the machines list goes on to ConvertParametr.
        /// </summary>
        private void ConvertDrawing01040500ForCompositeDrawing(DbEntities newEntities, ref string convertMessage)
        {
            var t16Entities = new DbEntities();
            var machines = new DbEntities();
            var bends = new DbEntities();
            foreach (var ent in newEntities.Values)
            {
                if (ent.GetType() == typeof(t16))
                {
                    t16Entities.Add(ent);
                    continue;
                }
                if (ent.GetType() == typeof(Machine) || ent.GetType() == typeof(UserPart))
                {
                    machines.Add(ent);
                    continue;
                }
                if (ent.GetType() == typeof(PipeBend))
                {
                    bends.Add(ent);
                }
            }
            ConvertParametr(machines, ref convertMessage);
        }

        /// <summary>
        /// Uses the same exact-type sorting as the composite path, and only Machine and UserPart
        /// entities are converted.
        /// </summary>
        private void ConvertDrawing01040500ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
        {
            var t16s = new DbEntities();
            var machines = new DbEntities();
            var bends = new DbEntities();
            foreach(DbEntity ent in newEntities.Values)
            {
                if(ent.GetType() == typeof(t16))
                {
                    t16s.Add(ent);
                    continue;
                }
                if(ent.GetType() == typeof(Machine) || ent.GetType() == typeof(UserPart))
                {
                    machines.Add(ent);
                    continue;
                }
                if(ent.GetType() == typeof(PipeBend))
                {
                    bends.Add(ent);
                }
            }
            ConvertParametr(machines, ref convertMessage);
        }
        /// <summary>
        /// Sets TextShowZero on every Measure in the collection. This adds nothing to
        /// convertMessage.
        /// </summary>
        private void ConvertMeasureTextNoZeroDocumentToEntity(DbEntities entities, bool textShowZero)
        {
            foreach (var item in entities.Values)
            {
                if (!(item is Measure me)) continue;
                me.TextShowZero = textShowZero;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Stores the document-level size as each matching entity's MarkTextSize parameter,
        /// formatted with double.ToString() under the current culture, so 100 becomes "100".
        /// </summary>
        private void ConvertDuctMarkTextSizeDocumentToEntity(DbEntities entities, double markTextSize, ref string convertMessage)
        {
            var conv = false;
            foreach (var item in entities.Values)
            {
                // The exact type check means subclasses of DuctJoint, Damper or DodgeBeam are left
                // unchanged.
                if (item.GetType() != typeof(DuctJoint) && item.GetType() != typeof(Damper) && item.GetType() != typeof(DodgeBeam))
                {
                    continue;
                }
                var textSize = markTextSize.ToString();
                var parameterName = "MarkTextSize";
                item.SetParameter(parameterName, textSize);
                conv = true;
            }
            // The label is added once if any entity changed. A newline goes in first only when the
            // message already has text, so it never starts with a separator.
            if (conv)
            {
                if (!string.IsNullOrEmpty(convertMessage))
                {
                    convertMessage += "\n";
                }
                convertMessage += "・ダンパー、梁巻き、エルボ、ホッパー、Ｓ管";
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Gives each Joint the EntityTypeName of its parts folder. For joints recognized as
        /// headers, it also replaces the container node's movement with an MvJunction built from
        /// alignment info and a folder property. Empty or null input returns without any message.
        /// </summary>
        private void ConvertPolyHeader(DbEntities ents, ref string convertMessage)
        {
            if (ents == null || ents.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            Joint joint;
            PartsFolder folder;
            ContainerNode node;
            Container cont;
            var result = false;

            var cacheIds = new Dictionary<string, bool>();
            foreach (var firstEnt in ents.Values)
            {
                var isHeader = false;
                folder = null;
                joint = firstEnt as Joint;
                if (joint == null) continue;
                // Joints with this exact sheet ID and either of the two folder IDs count as
                // headers, and they skip the type-name comparison below.
                if (joint.PartsSheetID == "2-01-01-10-001")
                {
                    if (joint.PartsFolderID == "105" || joint.PartsFolderID == "110")
                    {
                        isHeader = true;
                    }
                }

                if (!isHeader)
                {
                    // A cached false entry for the joint's folder full ID skips the joint.
                    if (cacheIds.ContainsKey(joint.PartsID.FolderFullID))
                    {
                        var value = cacheIds[joint.PartsID.FolderFullID];
                        if (!value) continue;
                    }
                    else
                    {
                        var cachedSheets = database.CachePartsSheets;
                        GC.KeepAlive(this);
                        folder = cachedSheets.GetPartsFolder(joint.PartsID);
                        // A non-header joint is skipped when its folder is missing or already has
                        // the joint's type name.
                        if (folder == null || folder.EntityTypeName == joint.EntityTypeName)
                        {
                            continue;
                        }
                    }
                }

                // For headers, and for non-headers found in the cache, the folder has not been
                // looked up yet.
                if (folder == null)
                {
                    var partsSheets = database.CachePartsSheets;
                    GC.KeepAlive(this);
                    folder = partsSheets.GetPartsFolder(joint.PartsID);
                }
                if (folder != null)
                {
                    joint.EntityTypeName = folder.EntityTypeName;
                }

                // Every joint that reaches this point marks the message, including a header whose
                // folder lookup returned null.
                result = true;

                // The movement is rewritten only for a header that has a folder, a positive
                // container ID, a container that is found and a node for this joint.
                if (!isHeader || folder == null) continue;
                if (joint.ContainerID <= 0) continue;
                cont = FindEntity(joint.ContainerID) as Container;
                if (cont == null) continue;
                node = cont.Nodes.Find(joint.ID);
                if (node == null) continue;
                // The container's Backup is called before the node's movement is replaced.
                cont.Backup();
                node.Movement = new MvJunction();
                var alignmentInfo = joint.PartsAlignmentInfo;
                node.Movement.Set(alignmentInfo);
                var defaultValue = "";
                var propertyName = "形状タイプ";
                // Here folder is never null, because header joints without a folder were skipped
                // above. A missing property reads as an empty string.
                node.Movement.Set(folder.GetPropertyValue(propertyName, defaultValue));
                result = true;
            }

            if (result)
            {
                if (!string.IsNullOrEmpty(convertMessage))
                {
                    convertMessage += "\n";
                }
                convertMessage += "・給水・給湯ヘッダー、給水・給湯ヘッダー継手";
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Replaces t16 entities by grouping them by container through GetContainerEntities. A
        /// container that is found converts its whole group and adds pairs to keys. Otherwise, each
        /// t16 creates its replacement through ConvertCreateEntity. Null input or an empty
        /// collection does nothing.
        /// </summary>
        private void ConvertT16(DbEntities entities, ref string convertMessage)
        {
            UInt32PairList keys = null;
            if (entities != null && entities.Count > 0)
            {
                keys = new UInt32PairList();
                var contT16s = Container.GetContainerEntities(entities);
                foreach (var boxId in contT16s.Keys)
                {
                    var container = FindEntity(boxId) as Container;
                    if (container != null)
                    {
                        container.T16ConvertContainer(contT16s[boxId], ref keys);
                        continue;
                    }
                    foreach (var ent in contT16s[boxId].Values)
                    {
                        if (!(ent is t16 templateT16)) continue;
                        var newShortPipe = templateT16.ConvertCreateEntity();
                        if (newShortPipe == null) continue;
                        // Records the old ID to new ID pair used by the mask and exclusion
                        // remapping.
                        keys.Add(templateT16.ID, newShortPipe.ID);
                    }
                }
                ConvertViewportEntityMask(keys);

                // With false, every split exclusion record gets InterferenceNo 0.
                ConvertInterferenceExclude(keys, FindEntities(typeof(InterferenceExclude)), false);

                // The label is added whenever the input was non-empty, even if no pair was
                // recorded.
                if (!string.IsNullOrEmpty(convertMessage))
                {
                    convertMessage += "\n";
                }
                convertMessage += "・t1.6短管";

                // The originals are deleted only after the masks and exclusions have been
                // redirected to the new IDs.
                foreach (var item in entities.Values)
                {
                    item.Delete();
                }
                // The collection is then brought up to date: old IDs from the pairs are removed
                // and each replacement that can be found is added.
                foreach (var key in keys.List)
                {
                    if (entities.Contains(key.Key))
                    {
                        entities.Remove(key.Key);
                    }
                    var newEntity = FindEntity(key.Value);
                    if (newEntity != null)
                    {
                        entities.Add(newEntity);
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// For each PipeBend whose chained item 1 has a size in the matching category, the current
        /// bend radii are copied into the max radii. The category is spiral duct when flex is true
        /// and bend minimum radius pipe otherwise. The database path calls this with flex false.
        /// </summary>
        private void ConvertPipeBend(DbEntities entities, bool flex, ref string convertMessage)
        {
            if (entities != null && entities.Count > 0)
            {
                var pipeBend = false;
                foreach (var item in entities.Values)
                {
                    var bend = item as PipeBend;
                    if (bend == null) continue;
                    var pipeBendChained = bend.get_ChainedItem(1);
                    if (pipeBendChained == null) continue;
                    var pipeBendSize = pipeBendChained.Size;
                    if (pipeBendSize == null) continue;
                    if (flex)
                    {
                        if (!pipeBendSize.IsSpiralDuctCategory()) continue;
                    }
                    else
                    {
                        if (!pipeBendSize.IsBendMinRadiusPipeCategory()) continue;
                    }
                    pipeBend = true;
                    // After conversion, the max radius equals the current radius.
                    bend.MaxBendRadius = bend.BendRadius;
                    bend.MaxSingleBendRadius = bend.SingleBendRadius;
                    if (flex)
                    {
                        // In flex mode only, InsulationFlag is taken from the first pipe of the
                        // parts subset when the node has a flexible route shape and that pipe
                        // exists.
                        var cont = bend.GetContainerNode();
                        if (cont != null && cont.HaveShapeFlexibleRoute())
                        {
                            var subSet = FindEntity(cont.PartsSubSetID) as PartsSubSet;
                            if (subSet != null && subSet.Pipes.Count > 0 && subSet.Pipes[0] != null)
                            {
                                bend.InsulationFlag = subSet.Pipes[0].IsNewhope();
                            }
                        }
                    }

                }
                if (pipeBend)
                {
                    if (!string.IsNullOrEmpty(convertMessage))
                    {
                        convertMessage += "\n";
                    }
                    // The flex flag picks which of the two labels is appended.
                    if (flex)
                    {
                        convertMessage += "・フレキシブルダクト(曲部)";
                    }
                    else
                    {
                        convertMessage += "・ベンド配管(曲部)";
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Calls ConvertPartsParametr on each item, treated as a PartsEntity. The label is appended
        /// when at least one call returns true.
        /// </summary>
        private void ConvertParametr(DbEntities entities, ref string convertMessage)
        {
            if (entities == null || entities.Count <= 0)
            {
                GC.KeepAlive(this);
                return;
            }
            {
                var result = false;
                foreach (var item in entities.Values)
                {
                    if (!(item as PartsEntity).ConvertPartsParametr())
                    {
                        continue;
                    }
                    result = true;
                }
                if (result)
                {
                    if (!string.IsNullOrEmpty(convertMessage))
                    {
                        convertMessage += "\n";
                    }
                    // When convertMessage already contains the text 機器、器具, only the shorter label
                    // is appended, so that text is not repeated.
                    if (!convertMessage.Contains("機器、器具"))
                    {
                        convertMessage += "・機器、器具、ユーザー部材";
                    }
                    else
                    {
                        convertMessage += "・ユーザー部材";
                    }
                }
            }
            GC.KeepAlive(this);
        }
        #endregion
        #endregion
    }
}
